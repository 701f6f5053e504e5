// Stand-in for the vendor's acquisition toolkit interface (Ralsalio.RalsalioAcquisition), written
// from the call sites in 002_RalsalioValsaRen. Only the members the callers name are declared;
// the numbers are the stand-in's own.
namespace Ralsalio.RalsalioAcquisition
{
    /// <summary>
    /// OK and RALSALIO_OK are one value: 002 reports success as RALSALIO_OK and tests for OK.
    /// </summary>
    public enum ErrorCodes
    {
        OK = 0,
        RALSALIO_OK = 0,
        RALSALIO_INT_CMD_REFUSED = 1,
        RALSALIO_QUALITY_CONCERN = 2,
        RALSALIO_INVALID_ARG = 3
    }

    public enum CoderAlgorithm
    {
        OBBEMEX
    }

    public enum SecurityLevel
    {
        FAR_005,
        Recommended,
        Paranoid,
        Default
    }

    public enum EnrollmentSecurityLevel
    {
        Recommended,
        Paranoid,
        Default
    }

    public enum TemplateFormat
    {
        NONE,
        MINEX,
        SAFRBioAPIJPEG2K,
        SAFRBioAPIGenericHeader,
        ISO19794_2,
        ISO19794_4,
        ANSI_INCITS_381,
        RAW,
        JailInfantFullFrame
    }

    /// <summary>
    /// The same members as the terminal's finger event status; handlers get it as a short.
    /// </summary>
    public enum FingerEventStatus : short
    {
        Error,
        Ok,
        Abort,
        Timeout,
        FetchImageFailed,
        ImageQualityConcern,
        ImageAvailable,
        Removed,
        Placed,
        LatentPlaceAccepted,
        LatentPlaceRejected,
        LatentLiftingAccepted,
        Undefined
    }
}
