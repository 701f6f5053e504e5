/*
 * Translates between SecurityLevel and FFDSecurityLevel with the same rule as the FVP and
 * enrollment converters. Recommended and Paranoid keep their name, and any other value in either
 * direction becomes Default.
 */
using System;
using Ralsalio.ValsaRen.Maci;
using Ralsalio.RalsalioAcquisition;

namespace Ralsalio.ValsaRen
{
    internal class FFDSecurityLevelConverter : IConverter<SecurityLevel, FFDSecurityLevel>
    {
        public FFDSecurityLevel Convert(SecurityLevel from)
        {
            switch (from)
            {
                case SecurityLevel.Recommended:
                    return FFDSecurityLevel.Recommended;

                case SecurityLevel.Paranoid:
                    return FFDSecurityLevel.Paranoid;
            }

            return FFDSecurityLevel.Default;
        }

        public SecurityLevel ReverseConvert(FFDSecurityLevel to)
        {
            switch (to)
            {
                case FFDSecurityLevel.Recommended:
                    return SecurityLevel.Recommended;

                case FFDSecurityLevel.Paranoid:
                    return SecurityLevel.Paranoid;
            }
            // Neither method throws, so an unnamed FFDSecurityLevel reads back as
            // SecurityLevel.Default without any error.
            return SecurityLevel.Default;
        }
    }
}
