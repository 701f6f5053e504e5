// Stand-in for the vendor's acquisition toolkit interface (Ralsalio.RalsalioAcquisition), written
// from the call sites in 002_RalsalioValsaRen. Only what the callers use is declared.
namespace Ralsalio.RalsalioAcquisition
{
    /// <summary>
    /// A finger placed (or other finger event), as a FingerEventStatus value.
    /// </summary>
    public delegate void FingerEventHandler(short status);

    /// <summary>
    /// An enrolment capture is done (its number).
    /// </summary>
    public delegate void EnrollmentEventHandler(int capture);

    public delegate void QualityEventHandler(byte quality);

    /// <summary>
    /// An 8-bit grayscale image with square pixels: its bytes, size and resolution.
    /// </summary>
    public delegate void ImageEventHandler(byte[] image, int width, int height, int resolution);

    public class VerifyResult
    {
        public ErrorCodes Status { get; set; }

        public int MatchingScore { get; set; }

        public int AuthenticationScore { get; set; }
    }

    public class EnrollmentResult
    {
        public ErrorCodes Status { get; set; }

        public TemplateFormat TemplateFormat { get; set; }

        public byte TemplateQuality { get; set; }

        public byte[] Template { get; set; }
    }
}
