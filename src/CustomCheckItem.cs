/*
 * Wraps caller-supplied delegates as a check item, forwarding Check and Fix to them unchanged.
 */
using System;
using System.ServiceProcess;
using Microsoft.Win32;

namespace VeltaNo
{
    public class CustomCheckItem : CheckItem
    {
        public Func<CheckResult> Checker { get; protected set; }
        public Action Fixer { get; protected set; }

        public CustomCheckItem(string name, Func<CheckResult> checker, FixMode fixMode = FixMode.CannotFix, Action fixer = null)
            : base(name, fixMode)
        {
            Checker = checker;
            Fixer = fixer;
        }

        public override CheckResult Check()
        {
            return Checker.Invoke();
        }

        /// <summary>
        /// Invokes the fixer given at construction; it defaults to null, so one must be supplied
        /// before Fix is called.
        /// </summary>
        public override void Fix()
        {
            Fixer.Invoke();
        }
    }
}
