/*
 * Tests one registry value with a predicate and, when a fixer is given, rewrites it. The
 * constructor splits a path such as HKLM\Software\App\Level into hive, key and value name; Check
 * reads the value, and Fix writes a replacement only when the check fails.
 */
using System;
using System.Linq;
using System.ServiceProcess;
using Microsoft.Win32;

namespace VeltaNo
{
    public class RegistryCheckItem : CheckItem
    {
        public string RegistryKey { get; protected set; }
        public string KeyName { get; protected set; }
        public string ValueName { get; protected set; }
        public RegistryHive Hive { get; protected set; }
        /// <summary>
        /// Any hive other than LocalMachine maps to HKEY_CURRENT_USER; the constructor only ever
        /// sets these two.
        /// </summary>
        public string KeyNameWithHive { get { return String.Format("{0}\\{1}", Hive == RegistryHive.LocalMachine ? "HKEY_LOCAL_MACHINE" : "HKEY_CURRENT_USER", KeyName); } }

        public Func<object, bool> Checker;
        public Func<object, object> Fixer;

        public RegistryCheckItem(string name, string registryKey, Func<object, bool> checker, Func<object, object> fixer = null)
            : base(name)
        {
            RegistryKey = registryKey;
            Checker = checker;
            Fixer = fixer;

            string[] registryKeyParts = RegistryKey.Split("\\");
            // A path needs at least a hive and a value name; with exactly two parts, as in
            // HKCU\Level, KeyName is empty.
            if (registryKeyParts.Length <= 1)
                throw new Exception(String.Format("Invalid registry key ('{0}')!", registryKey));

            if (registryKeyParts[0] == "HKLM" || registryKeyParts[0] == "HKEY_LOCAL_MACHINE")
                Hive = RegistryHive.LocalMachine;
            else if (registryKeyParts[0] == "HKCU" || registryKeyParts[0] == "HKEY_CURRENT_USER")
                Hive = RegistryHive.CurrentUser;
            else
                throw new Exception(String.Format("Unsupported Registry Hive ('{0}')!", registryKeyParts[0]));

            // A fix under HKEY_CURRENT_USER is marked as user mode, and one under
            // HKEY_LOCAL_MACHINE as admin mode.
            FixMode = fixer == null ? FixMode.CannotFix : Hive == RegistryHive.CurrentUser ? FixMode.UserModeFix : FixMode.AdminModeFix;

            ValueName = registryKeyParts.Last();
            // The middle parts form the key: for HKLM\Software\App\Level, Skip(1).Take(2) gives
            // Software\App.
            KeyName = String.Join("\\", registryKeyParts.Skip(1).Take(registryKeyParts.Length - 2).ToArray());
        }

        public override CheckResult Check()
        {
            // A missing key or value yields null here, so the checker receives null in that case.
            object value = Registry.GetValue(KeyNameWithHive, ValueName, null);
            bool success = Checker(value);
            return new CheckResult(success, value);
        }

        public override void Fix()
        {
            // Re-reads the value so the fixer starts from the current one; a passing check leaves
            // the registry untouched.
            CheckResult result = Check();
            if (result.Success == CheckSuccess.Fail)
            {
                object newValue = Fixer(result.Value);
                Registry.SetValue(KeyNameWithHive, ValueName, newValue);
            }
        }
    }
}
