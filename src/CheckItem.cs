/*
 * Abstract base for a named check that produces a CheckResult and may repair what it finds;
 * FixMode tells callers whether and how a fix can run.
 */
using System.ServiceProcess;
using Microsoft.Win32;

namespace VeltaNo
{
    public abstract class CheckItem
    {
        public abstract CheckResult Check();

        public string Name { get; protected set; }
        public string State { get; protected set; }
        public FixMode FixMode { get; protected set; }

        protected CheckItem(string name, FixMode fixMode = FixMode.CannotFix)
        {
            Name = name;
            FixMode = fixMode;
        }

        public abstract void Fix();
    }
}
