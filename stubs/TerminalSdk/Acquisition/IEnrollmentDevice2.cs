// Stand-in for the vendor's acquisition toolkit interface (Ralsalio.RalsalioAcquisition), written
// from the call sites in 002_RalsalioValsaRen: the public members of its MaciDevice that take no
// terminal types, less its own callbacks (On*Handler) and simulation helpers (Fire*).
using System;

namespace Ralsalio.RalsalioAcquisition
{
    /// <summary>
    /// A device that enrols a finger and verifies a finger against a template.
    /// </summary>
    public interface IEnrollmentDevice2
    {
        void CancelAcquisition();

        VerifyResult CaptureVerify(byte[] i_x_ReferenceTemplate);

        EnrollmentResult Enroll();

        String GetActiveDevice();

        void SetActiveDevice(String i_ActiveDeviceIdentifier);

        CoderAlgorithm GetCoderAlgorithm();

        void SetCoderAlgorithm(CoderAlgorithm i_CoderAlgorithm);

        String[] GetConnectedDevice();

        String[] GetConnectedDevices();

        Boolean GetConsolidation();

        void SetConsolidation(Boolean i_Consolidation);

        IntPtr GetDisplayHandle();

        void SetDisplayHandle(IntPtr i_Handle);

        EnrollmentSecurityLevel GetEnrollmentSecurityLevel();

        void SetEnrollmentSecurityLevel(EnrollmentSecurityLevel i_EnrollmentSecurityLevel);

        SecurityLevel GetSecurityLevel();

        void SetSecurityLevel(SecurityLevel i_SecurityLevel);

        Boolean GetJuvenileMode();

        void SetJuvenileMode(Boolean i_JuvenileMode);

        /// <summary>
        /// Obsolete: the same as GetLiveQualityThreshold.
        /// </summary>
        Int32 GetQualityThreshold();

        Int32 GetLiveQualityThreshold();

        void SetLiveQualityThreshold(Int32 i_QualityThreshold);

        Int32 GetSecurityLevelCompatibility();

        void SetSecurityLevelCompatibility(Int32 i_SecurityLevelCompatibility);

        TemplateFormat GetTemplateFormat();

        void SetTemplateFormat(TemplateFormat i_TemplateFormat);

        UInt16 GetTimeout();

        void SetTimeout(UInt16 i_Timeout);

        void RegisterEnrollmentEvent(EnrollmentEventHandler i_EnrollmentEvent);

        void RegisterFingerEvent(FingerEventHandler i_FingerEvent);

        void RegisterImageEvent(ImageEventHandler i_ImageEvent);

        void RegisterQualityEvent(QualityEventHandler i_QualityEvent);

        void UnregisterEnrollmentEvent(EnrollmentEventHandler i_EnrollmentEvent);

        void UnregisterFingerEvent(FingerEventHandler i_FingerEvent);

        void UnregisterImageEvent(ImageEventHandler i_ImageEvent);

        void UnregisterQualityEvent(QualityEventHandler i_QualityEvent);

        event FingerEventHandler FingerEvent;

        event EnrollmentEventHandler EnrollmentEvent;

        event QualityEventHandler QualityEvent;

        event ImageEventHandler ImageEvent;
    }
}
