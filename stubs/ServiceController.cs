// Stand-in for System.ServiceProcess of the .NET Framework, which Mono does not implement off Windows: just what
// src/ServiceHelper.cs calls. A service is the file $STANDIN_STATE/services/<name>, holding "<start type> <status>".
using System.ComponentModel;
using System.IO;
using System.Threading;

namespace System.ServiceProcess
{
    public enum ServiceControllerStatus { Stopped = 1, Running = 4 }

    public enum ServiceStartMode { Boot = 0, System = 1, Automatic = 2, Manual = 3, Disabled = 4 }

    public class ServiceController : IDisposable
    {
        private readonly string path;

        public ServiceController(string name)
        {
            path = Path.Combine(Environment.GetEnvironmentVariable("STANDIN_STATE") ?? ".", "services", name);
        }

        public ServiceControllerStatus Status
        {
            // The stub reads the file on each access, whereas the .NET class caches Status until
            // Refresh is called.
            get { return (ServiceControllerStatus)int.Parse(Read()[1]); }
        }

        public void Start()
        {
            // Starting a service that is already running just rewrites the file here; the .NET
            // class throws InvalidOperationException.
            File.WriteAllText(path, Read()[0] + " " + (int)ServiceControllerStatus.Running);
        }

        public void Stop()
        {
            File.WriteAllText(path, Read()[0] + " " + (int)ServiceControllerStatus.Stopped);
        }

        public void WaitForStatus(ServiceControllerStatus desiredStatus, TimeSpan timeout)
        {
            DateTime end = DateTime.UtcNow + timeout;
            while (Status != desiredStatus)
            {
                if (DateTime.UtcNow > end)
                    throw new TimeoutException("Time out has expired and the operation has not been completed.");
                Thread.Sleep(100);
            }
        }

        public void Dispose()
        {
        }

        private string[] Read()
        {
            if (!File.Exists(path))
                throw new InvalidOperationException("Cannot open service " + Path.GetFileName(path) + ".", new Win32Exception(1060));
            return File.ReadAllText(path).Split();
        }
    }
}
