/*
 * Queries and controls Windows services, opening and disposing a fresh ServiceController or
 * NativeServiceManager on each call, so no state is kept between calls. Each operation except
 * Exists runs inside ExcWrap. ExcWrap turns a "service does not exist" failure into a
 * ServiceNotExistsException and lets every other exception propagate unchanged. Exists builds on
 * this by probing IsRunning and catching that typed exception.
 */
using System;
using System.ComponentModel;
using System.ServiceProcess;

namespace VeltaNo
{
    public static class ServiceHelper
    {
        /// <summary>
        /// Captures the delegate's result in a closure so both overloads share the single exception
        /// filter below.
        /// </summary>
        private static T ExcWrap<T>(string serviceName, Func<T> action)
        {
            var ret = default(T);
            ExcWrap(serviceName, () => { ret = action(); });
            return ret;
        }

        private static void ExcWrap(string serviceName, Action action)
        {
            try
            {
                action();
            }
            catch (Exception e) when ((e.InnerException as Win32Exception)?.NativeErrorCode == 1060) // not exists
            {
                // Only an inner Win32Exception with native code 1060 is translated; a
                // Win32Exception thrown directly, or any other code, passes through untouched.
                throw new ServiceNotExistsException(serviceName);
            }
        }

        public static bool Exists(string serviceName)
        {
            try
            {
                // The result is discarded; only whether the lookup throws matters, and exceptions
                // other than ServiceNotExistsException escape to the caller.
                IsRunning(serviceName);
                return true;
            }
            catch (ServiceNotExistsException)
            {
                return false;
            }
        }

        public static bool IsRunning(string serviceName)
        {
            return ExcWrap(serviceName, () =>
            {
                using (var sc = new ServiceController(serviceName))
                {
                    return sc.Status == ServiceControllerStatus.Running;
                }
            });
        }

        public static ServiceControllerStatus GetStatus(string serviceName)
        {
            return ExcWrap(serviceName, () =>
            {
                using (var sc = new ServiceController(serviceName))
                {
                    return sc.Status;
                }
            });
        }

        public static void Restart(string serviceName, int timeoutMilliseconds = 5000)
        {
            ExcWrap(serviceName, () =>
            {
                var to = TimeSpan.FromMilliseconds(timeoutMilliseconds);
                using (var sc = new ServiceController(serviceName))
                {
                    // If the service does not reach Stopped within the timeout, WaitForStatus
                    // throws and Start is never attempted.
                    if (sc.Status != ServiceControllerStatus.Stopped)
                    {
                        sc.Stop();
                        sc.WaitForStatus(ServiceControllerStatus.Stopped, to);
                    }
                    // The timeout applies separately to stopping and to starting, so the 5000 ms
                    // default can add up to a 10 s wait.
                    sc.Start();
                    sc.WaitForStatus(ServiceControllerStatus.Running, to);
                }
            });
        }

        public static ServiceStartMode GetStartMode(string serviceName)
        {
            return ExcWrap(serviceName, () =>
            {
                using (var mgr = new NativeServiceManager(serviceName, true))
                {
                    return mgr.GetStartMode();
                }
            });
        }

        public static void ChangeStartMode(string serviceName, ServiceStartMode mode)
        {
            ExcWrap(serviceName, () =>
            {
                using (var mgr = new NativeServiceManager(serviceName, false))
                {
                    mgr.ChangeStartMode(mode);
                }
            });
        }
    }

    /// <summary>
    /// Carries the service name separately from the message so callers can tell which lookup
    /// failed.
    /// </summary>
    public class ServiceNotExistsException : Exception
    {
        public string ServiceName { get; protected set; }

        public ServiceNotExistsException(string serviceName)
            : base(string.Format("Service '{0}' does not exist.", serviceName))
        {
            ServiceName = serviceName;
        }

    }
}
