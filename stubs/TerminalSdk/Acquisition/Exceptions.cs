// Stand-in for the vendor's acquisition toolkit interface (Ralsalio.RalsalioAcquisition), written
// from the call sites in 002_RalsalioValsaRen. Only the constructors the callers use are declared.
using System;

namespace Ralsalio.RalsalioAcquisition
{
    public class MethodNotImplementedException : Exception
    {
        public MethodNotImplementedException()
            : base("The method is not implemented.")
        {
        }
    }

    public class NULLParameterException : Exception
    {
        public NULLParameterException()
            : base("A required parameter is missing.")
        {
        }

        public NULLParameterException(string message)
            : base(message)
        {
        }
    }

    public class InvalidParameterException : Exception
    {
        public InvalidParameterException()
            : base("A parameter is not valid.")
        {
        }

        public InvalidParameterException(string message)
            : base(message)
        {
        }
    }

    public class CommunicationException : Exception
    {
        public CommunicationException(string message)
            : base(message)
        {
        }
    }

    public class LicenseException : Exception
    {
        public LicenseException(string message)
            : base(message)
        {
        }
    }

    public class TimeoutException : Exception
    {
        public TimeoutException(string message)
            : base(message)
        {
        }
    }

    public class VerificationException : Exception
    {
        public VerificationException(string message)
            : base(message)
        {
        }
    }

    public class EnrollmentException : Exception
    {
        public EnrollmentException(string message)
            : base(message)
        {
        }
    }

    public class UnknownException : Exception
    {
        public UnknownException(string message)
            : base(message)
        {
        }
    }
}
