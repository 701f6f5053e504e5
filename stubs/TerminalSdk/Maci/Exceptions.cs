// Stand-in for the vendor's terminal SDK (Ralsalio.ValsaRen.Maci), written from the call sites in
// 001_FingerScanner and 002_RalsalioValsaRen. Only what those callers use is declared.
using System;

namespace Ralsalio.ValsaRen.Maci
{
    /// <summary>
    /// Base of every error the terminal SDK raises.
    /// </summary>
    public class MaciException : Exception
    {
        public MaciException(string message)
            : base(message)
        {
        }
    }

    /// <summary>
    /// The terminal cannot be reached, or the connection is not usable (not connected, disposed).
    /// </summary>
    public class CommunicationException : MaciException
    {
        public CommunicationException(string message)
            : base(message)
        {
        }
    }

    /// <summary>
    /// A licence needed by the operation is missing. The stand-in never raises it.
    /// </summary>
    public class LicenceException : MaciException
    {
        public LicenceException(string message)
            : base(message)
        {
        }
    }

    /// <summary>
    /// The operation did not finish in time (for a capture: no finger was placed).
    /// </summary>
    public class OperationTimeoutException : MaciException
    {
        public OperationTimeoutException(string message)
            : base(message)
        {
        }
    }

    /// <summary>
    /// An argument was refused: a bad value, an unknown key or field, a wrong password.
    /// </summary>
    public class MaciArgumentException : MaciException
    {
        public MaciArgumentException(string message)
            : base(message)
        {
        }
    }
}
