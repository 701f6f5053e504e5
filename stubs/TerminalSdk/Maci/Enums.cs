// Stand-in for the vendor's terminal SDK (Ralsalio.ValsaRen.Maci), written from the call sites in
// 001_FingerScanner and 002_RalsalioValsaRen. Only the members the callers name are declared;
// the numbers are the stand-in's own.
namespace Ralsalio.ValsaRen.Maci
{
    /// <summary>
    /// The application protocol spoken over a connection.
    /// </summary>
    public enum ApplicationProtocol
    {
        PRACTICE,
        Tcp,
        Ethernet
    }

    /// <summary>
    /// Transport names accepted in an active-device string (upper case, as the callers parse them).
    /// </summary>
    public enum TransportProtocol
    {
        TCP
    }

    /// <summary>
    /// 0 is a template: the callers build templates with (BioDataType)0.
    /// </summary>
    public enum BioDataType
    {
        Template = 0,
        Image = 1
    }

    /// <summary>
    /// Formats of bio data. Callers also cast other numbers to it (204 is the terminal's own
    /// template format), and those are kept as they are. No named format is 0, because a stored
    /// format of 0 means "not set" to 001.
    /// </summary>
    public enum BioDataFormat
    {
        JPEG2K = 1,
        Generic = 2,
        ISO_1_1 = 3,
        ISO_1_2 = 4,
        ISO_1_3 = 5,
        RAW = 6,
        RAW_JAIL_IFF = 7
    }

    /// <summary>
    /// Which finger a bio data belongs to. The callers only cast it to and from numbers.
    /// </summary>
    public enum BioDataIdentifier
    {
    }

    /// <summary>
    /// Asked for when adding a user: do not accept a template already held by another user. The
    /// stand-in keeps the setting on the record but does not act on it.
    /// </summary>
    public enum DuplicateTemplateDetection
    {
        Activate = 1
    }

    public enum UserAccessFaceAuthRuleType
    {
        DMC_CONTROL_CHECK_USER_ACCESS_RULE_OR = 1
    }

    /// <summary>
    /// Status of an operation or of one item of it. Success, SUCCESS and IDC_STATUS_SUCCESS are one
    /// value: callers test AddUsers results against IDC_STATUS_SUCCESS, other results against
    /// Success, and a fresh StatusSet (no failures) must pass both. IDC_STATUS_FAILED is not named
    /// by the callers: it is what a failed item holds, and the global status when every item failed.
    /// </summary>
    public enum StatusValue
    {
        Success = 0,
        SUCCESS = 0,
        IDC_STATUS_SUCCESS = 0,
        WARNING = 1,
        IDC_STATUS_PART_FALIED = 2,
        IDC_STATUS_FAILED = 3
    }

    /// <summary>
    /// Status of a transaction-log entry. Success is 1, like a 4G reader's success status, so both
    /// kinds of reader write 1 in the log's Status column. Other values are kept as numbers.
    /// </summary>
    public enum OperationLogStatus
    {
        Success = 1
    }

    /// <summary>
    /// What a transaction-log entry records.
    /// </summary>
    public enum LogAction
    {
        UserAuthentication = 0,
        AdministrationMenuLogIn = 1,
        AdministrationMenuLogOut = 2,
        UpdateUsers = 3
    }

    // Biometrics

    public enum ImageCompressionAlgorithm
    {
        NO_COMPRESSION = 0
    }

    public enum FingerEventStatus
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

    public enum BiometricStatus
    {
        ImageAborted,
        OK,
        NoFingerDetected,
        FingerDetected,
        MoveUp,
        MoveDown,
        MoveLeft,
        MoveRight,
        QualityConcern,
        Success
    }

    /// <summary>
    /// Complete enrolment takes three captures of the finger, light enrolment one.
    /// </summary>
    public enum EnrollmentType
    {
        Complete,
        Light
    }

    public enum BiometricCoder
    {
        Standard,
        Juvenile
    }

    public enum FFDSecurityLevel
    {
        Default,
        Recommended,
        Paranoid
    }

    public enum FVPSecurityLevel
    {
        Default,
        Recommended,
        Paranoid
    }

    public enum AdvancedSecurityLevelsCompatibility
    {
        Disabled = 0,
        Enabled = 1
    }

    public enum ReturnMatchingScore
    {
        YES = 1
    }

    public enum ExportFingerprintQuality
    {
        IN_ENROLLMENT = 1
    }

    public enum FingerprintLatentDetection
    {
        INACTIVE = 0
    }
}
