/*
 * Translates between SecurityLevel and EnrollmentSecurityLevel. Recommended and Paranoid map to
 * the member of the same name in each direction, and any other value becomes Default. A round trip
 * therefore keeps only those two values and Default, and neither method throws.
 */
using System;
using Ralsalio.RalsalioAcquisition;

namespace Ralsalio.ValsaRen
{
    internal class EnrollmentSecurityLevelConverter : IConverter<SecurityLevel, EnrollmentSecurityLevel>
    {
        public EnrollmentSecurityLevel Convert(SecurityLevel from)
        {
            switch (from)
            {
                case SecurityLevel.Recommended:
                    return EnrollmentSecurityLevel.Recommended;

                case SecurityLevel.Paranoid:
                    return EnrollmentSecurityLevel.Paranoid;
            }

            // Covers Default itself as well as every unlisted level.
            return EnrollmentSecurityLevel.Default;
        }

        public SecurityLevel ReverseConvert(EnrollmentSecurityLevel to)
        {
            switch (to)
            {
                case EnrollmentSecurityLevel.Recommended:
                    return SecurityLevel.Recommended;

                case EnrollmentSecurityLevel.Paranoid:
                    return SecurityLevel.Paranoid;
            }
            return SecurityLevel.Default;
        }
    }
}
