/*
 * Pairs a check's outcome with the value it observed, which may be null.
 */
using System.ServiceProcess;
using Microsoft.Win32;

namespace VeltaNo
{
    public class CheckResult
    {
        public CheckSuccess Success { get; protected set; }
        public object Value { get; protected set; }

        public CheckResult(CheckSuccess success, object value = null)
        {
            Success = success;
            Value = value;
        }

        /// <summary>
        /// Maps true to Success and false to Fail, so this overload never yields InfoOnly.
        /// </summary>
        public CheckResult(bool success, object value = null)
            : this(success ? CheckSuccess.Success : CheckSuccess.Fail, value)
        {
        }
    }
}
