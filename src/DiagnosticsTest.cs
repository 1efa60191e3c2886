/*
 * Enumerations for a check's outcome and for whether it can be repaired, and with which rights.
 */
using System.Net.NetworkInformation;
using System.Net.Sockets;
using System.Security.Principal;
using System.ServiceProcess;

namespace VeltaNo
{
    public enum CheckSuccess
    {
        InfoOnly = 0, Success = 1, Fail = 2
    }

    public enum FixMode { CannotFix = 0, UserModeFix = 1, AdminModeFix = 2 }
}
