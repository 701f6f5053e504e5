/*
 * Gives the rest of the program one static entry point for enum translations between the Maci
 * terminal types and the acquisition types. Each method forwards to one shared converter instance,
 * calling Convert for one direction and ReverseConvert for the other. The throwing, defaulting and
 * collapsing rules of each converter therefore pass straight through to callers. Callers need no
 * setup, because the static constructor builds all ten instances before any member is first used.
 */
using System;
using Ralsalio.ValsaRen.Maci;
using Ralsalio.RalsalioAcquisition;

namespace Ralsalio.ValsaRen
{
    internal static class Converter
    {
        /// <summary>
        /// None of the ten converter classes holds fields, so one instance of each serves every
        /// call.
        /// </summary>
        private static BioDataTypeConverter bio_type_converter;
        private static BioDataFormatConverter bio_format_converter;
        private static EnrollmentTypeConverter enroll_type_converter;
        private static BiometricCoderConverter bio_coder_converter;
        private static FFDSecurityLevelConverter FFD_security_level_converter;
        private static FVPSecurityLevelConverter FVP_security_level_converter;
        private static SecurityLevelCompatibilityConverter security_level_compatibility_converter;
        private static BiometricStatusConverter bio_status_converter;
        private static EnrollmentSecurityLevelConverter enrollment_security_level_converter;
        private static FingerEventStatusConverter finger_event_status_converter;

        /// <summary>
        /// The runtime runs this once, before the first call to any method below, so the fields are
        /// never null when a method reads them.
        /// </summary>
        static Converter()
        {
            bio_type_converter = new BioDataTypeConverter();
            bio_format_converter = new BioDataFormatConverter();
            enroll_type_converter = new EnrollmentTypeConverter();
            bio_coder_converter = new BiometricCoderConverter();
            FFD_security_level_converter = new FFDSecurityLevelConverter();
            FVP_security_level_converter = new FVPSecurityLevelConverter();
            security_level_compatibility_converter = new SecurityLevelCompatibilityConverter();
            bio_status_converter = new BiometricStatusConverter();
            enrollment_security_level_converter = new EnrollmentSecurityLevelConverter();
            finger_event_status_converter = new FingerEventStatusConverter();
        }

        public static EnrollmentType ToEnrollmentType(bool consolidation)
        {
            return enroll_type_converter.Convert(consolidation);
        }

        public static BioDataType ToBioDataType(TemplateFormat templateFormat)
        {
            return bio_type_converter.Convert(templateFormat);
        }

        /// <summary>
        /// Throws InvalidParameterException for a TemplateFormat with no pair. ToTemplateFormat
        /// below is its exact inverse over the seven paired values.
        /// </summary>
        public static BioDataFormat ToBioDataFormat(TemplateFormat templateFormat)
        {
            return bio_format_converter.Convert(templateFormat);
        }

        public static TemplateFormat ToTemplateFormat(BioDataFormat bioDataFormat)
        {
            return bio_format_converter.ReverseConvert(bioDataFormat);
        }

        public static BiometricCoder ToBiometricCoder(bool juvenileMode)
        {
            return bio_coder_converter.Convert(juvenileMode);
        }

        /// <summary>
        /// Recommended and Paranoid pass through, and any other SecurityLevel becomes Default. The
        /// FVP and enrollment variants below follow the same rule.
        /// </summary>
        public static FFDSecurityLevel ToFFDSecurityLevel(SecurityLevel securityLevel)
        {
            return FFD_security_level_converter.Convert(securityLevel);
        }

        public static FVPSecurityLevel ToFVPSecurityLevel(SecurityLevel securityLevel)
        {
            return FVP_security_level_converter.Convert(securityLevel);
        }

        public static EnrollmentSecurityLevel ToEnrollmentSecurityLevel(SecurityLevel securityLevel)
        {
            return enrollment_security_level_converter.Convert(securityLevel);
        }
        
        /// <summary>
        /// 0 gives Disabled, 1 gives Enabled, and any other integer, such as 2, also gives
        /// Disabled.
        /// </summary>
        public static AdvancedSecurityLevelsCompatibility ToSecurityLevelCompatibility(Int32 securityLevelcompatibility)
        {
            return security_level_compatibility_converter.Convert(securityLevelcompatibility);
        }
        
        /// <summary>
        /// Unlike ToTemplateFormat, these reverse methods never throw: an unmatched level returns
        /// SecurityLevel.Default.
        /// </summary>
        public static SecurityLevel ToSecurityLevel(FFDSecurityLevel securityLevel)
        {
            return FFD_security_level_converter.ReverseConvert(securityLevel);
        }

        public static SecurityLevel ToSecurityLevel(FVPSecurityLevel securityLevel)
        {
            return FVP_security_level_converter.ReverseConvert(securityLevel);
        }

        public static SecurityLevel ToSecurityLevel(EnrollmentSecurityLevel securityLevel)
        {
            return enrollment_security_level_converter.ReverseConvert(securityLevel);
        }
        
        /// <summary>
        /// Returns 1 only for Enabled. Disabled and any unnamed value give 0, so
        /// ToInt(ToSecurityLevelCompatibility(7)) is 0.
        /// </summary>
        public static int ToInt(AdvancedSecurityLevelsCompatibility securityLevelCompatibility)
        {
            return security_level_compatibility_converter.ReverseConvert(securityLevelCompatibility);
        }

        /// <summary>
        /// Goes through ReverseConvert because the forward direction of that converter throws.
        /// Unmatched statuses come back as RALSALIO_INVALID_ARG.
        /// </summary>
        public static ErrorCodes ToErrorCodes(BiometricStatus status)
        {
            return bio_status_converter.ReverseConvert(status);
        }

        /// <summary>
        /// Maps by member name. Values outside the twelve named cases, Undefined among them, return
        /// the acquisition Undefined.
        /// </summary>
        public static Ralsalio.RalsalioAcquisition.FingerEventStatus
            ToRalsalioAcquisitionFingerEventStatus(Ralsalio.ValsaRen.Maci.FingerEventStatus status)
        {
            return finger_event_status_converter.Convert(status);
        }

        /// <summary>
        /// Converts in the toolkit-to-terminal direction.
        /// </summary>
        public static Ralsalio.ValsaRen.Maci.FingerEventStatus ToMaciFingerEventStatus(
            Ralsalio.RalsalioAcquisition.FingerEventStatus status)
        {
            return finger_event_status_converter.ReverseConvert(status);
        }
    }
}
