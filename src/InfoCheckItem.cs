/*
 * A check that only reports information: its result is always InfoOnly with whatever the delegate
 * returns, and Fix does nothing.
 */
using System;
using System.ServiceProcess;
using Microsoft.Win32;

namespace VeltaNo
{
    public class InfoCheckItem : CheckItem
    {
        public Func<object> Checker { get; protected set; }

        public InfoCheckItem(string name, Func<object> checker)
            : base(name)
        {
            Checker = checker;
        }

        public override CheckResult Check()
        {
            return new CheckResult(CheckSuccess.InfoOnly, Checker());
        }

        public override void Fix()
        {
            return;
        }
    }
}
