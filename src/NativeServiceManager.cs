/*
 * Holds native handles to the service control manager and to one named service, used to read and
 * change that service's start type. The constructor opens both handles, with access chosen by
 * queryOnly; GetStartMode reads the configuration through a fixed buffer, and ChangeStartMode
 * alters only the start type. ChangeStartMode needs an instance built with queryOnly false,
 * because only then is change-config access requested. Dispose closes both handles and zeroes
 * them, so calling it more than once closes nothing twice.
 */
using System;
using System.Runtime.InteropServices;
using System.ServiceProcess;
using System.ComponentModel;

namespace VeltaNo
{
    public class NativeServiceManager : IDisposable
    {
        /// <summary>
        /// Opened by the constructor and zeroed by Dispose; valid only between the two.
        /// </summary>
        public IntPtr ServiceHandle { get; private set; }

        private IntPtr scManagerHandle;

        public NativeServiceManager(string serviceName, bool queryOnly)
        {
            // Null machine and database names select the local machine's default services
            // database.
            scManagerHandle = WinApi.OpenSCManager(null, null, queryOnly ? WinApi.ServiceQueryConfig : WinApi.ScManagerAllAccess);
            if (scManagerHandle == IntPtr.Zero)
                throw new ExternalException("Could not open Service Manager!");

            ServiceHandle = WinApi.OpenService(scManagerHandle, serviceName, queryOnly ? WinApi.ServiceQueryConfig : WinApi.ServiceQueryConfig | WinApi.ServiceChangeConfig);
            if (ServiceHandle == IntPtr.Zero)
                throw new ExternalException("Could not open Service!");
        }

        /// <summary>
        /// Reads the error left by the last native call, which works because ChangeServiceConfig is
        /// declared with SetLastError; it must run before any other native call can overwrite that
        /// error.
        /// </summary>
        void ThrowLastError()
        {
            int errorCode = Marshal.GetLastWin32Error();
            Win32Exception win32Ex = new Win32Exception(errorCode);
            throw new ExternalException("Could not change service start type: " + win32Ex.Message, win32Ex);
        }

        private WinApi.QueryServiceConfigStruct QueryServiceConfig()
        {
            // A fixed 4096-byte buffer holds the structure plus the strings it points to;
            // bytesNeeded is not used, so a configuration needing more space makes the query fail
            // and throw.
            IntPtr pointer = Marshal.AllocHGlobal(4096);
            try
            {
                UInt32 bytesNeeded;
                bool queryResult = WinApi.QueryServiceConfig(ServiceHandle, pointer, 4096, out bytesNeeded);
                if (!queryResult)
                    throw new Exception("Could not query service status!");

                WinApi.QueryServiceConfigStruct config = new WinApi.QueryServiceConfigStruct();
                // The string fields are marshaled into managed strings here, before the buffer is
                // freed in finally.
                Marshal.PtrToStructure(pointer, config);
                return config;
            }
            finally
            {
                if (pointer != IntPtr.Zero)
                    Marshal.FreeHGlobal(pointer);
            }
        }

        public ServiceStartMode GetStartMode()
        {
            // Cast directly, since ServiceStartMode uses the same numbers as the native start
            // type.
            return (ServiceStartMode)QueryServiceConfig().StartType;
        }

        public void ChangeStartMode(ServiceStartMode mode)
        {
            // ServiceNoChange for type and error control, plus null for every string and for the
            // tag pointer, leaves those settings as they are, so only the start type changes.
            bool result = WinApi.ChangeServiceConfig(
                ServiceHandle, 
                WinApi.ServiceNoChange, 
                (uint)mode, 
                WinApi.ServiceNoChange, 
                null, 
                null, 
                IntPtr.Zero, 
                null, 
                null, 
                null, 
                null);
            if (!result)
                ThrowLastError();
        }

        public void Dispose()
        {
            if (ServiceHandle != IntPtr.Zero)
                WinApi.CloseServiceHandle(ServiceHandle);
            ServiceHandle = IntPtr.Zero;
            if (scManagerHandle != IntPtr.Zero)
                WinApi.CloseServiceHandle(scManagerHandle);
            scManagerHandle = IntPtr.Zero;
        }

        class WinApi
        {
            /// <summary>
            /// Access rights and the no-change marker passed to the service APIs below.
            /// </summary>
            public const uint ServiceNoChange = 0xFFFFFFFF;
            public const uint ServiceQueryConfig = 0x00000001;
            public const uint ServiceChangeConfig = 0x00000002;
            public const uint ScManagerAllAccess = 0x000F003F;

            [DllImport("advapi32.dll", CharSet = CharSet.Unicode, SetLastError = true)]
            public static extern bool ChangeServiceConfig(
                IntPtr hService,
                uint nServiceType,
                uint nStartType,
                uint nErrorControl,
                string lpBinaryPathName,
                string lpLoadOrderGroup,
                IntPtr lpdwTagId,
                [In] char[] lpDependencies,
                string lpServiceStartName,
                string lpPassword,
                string lpDisplayName);

            [DllImport("advapi32.dll", CharSet = CharSet.Auto, SetLastError = true)]
            public static extern IntPtr OpenService(IntPtr hSCManager, string lpServiceName, uint dwDesiredAccess);

            [DllImport("advapi32.dll", EntryPoint = "OpenSCManagerW", ExactSpelling = true, CharSet = CharSet.Unicode, SetLastError = true)]
            public static extern IntPtr OpenSCManager(string machineName, string databaseName, uint dwAccess);

            [DllImport("advapi32.dll")]
            public static extern int CloseServiceHandle(IntPtr hSCObject);

            /// <summary>
            /// Field order and types must match the native configuration structure that
            /// QueryServiceConfig writes, because it is read sequentially from the buffer.
            /// </summary>
            [StructLayout(LayoutKind.Sequential)]
            public class QueryServiceConfigStruct
            {
                [MarshalAs(UnmanagedType.U4)]
                public UInt32 ServiceType = 0;
                [MarshalAs(UnmanagedType.U4)]
                public UInt32 StartType = 0;
                [MarshalAs(UnmanagedType.U4)]
                public UInt32 ErrorControl = 0;
                [MarshalAs(UnmanagedType.LPWStr)]
                public String BinaryPathName = null;
                [MarshalAs(UnmanagedType.LPWStr)]
                public String LoadOrderGroup = null;
                [MarshalAs(UnmanagedType.U4)]
                public UInt32 TagID = 0;
                [MarshalAs(UnmanagedType.LPWStr)]
                public String Dependencies = null;
                [MarshalAs(UnmanagedType.LPWStr)]
                public String ServiceStartName = null;
                [MarshalAs(UnmanagedType.LPWStr)]
                public String DisplayName = null;
            };

            [DllImport("advapi32.dll", CharSet = CharSet.Unicode, SetLastError = true)]
            public static extern bool QueryServiceConfig(
                IntPtr hService,
                IntPtr intPtrQueryConfig,
                UInt32 cbBufSize,
                out UInt32 pcbBytesNeeded);
        }
    }
}
