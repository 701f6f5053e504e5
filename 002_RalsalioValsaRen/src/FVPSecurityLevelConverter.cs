/*
 * Translates between SecurityLevel and FVPSecurityLevel. Recommended and Paranoid map by name in
 * both directions, and every other value, Default included, becomes Default.
 */
using System;
using Ralsalio.ValsaRen.Maci;
using Ralsalio.RalsalioAcquisition;

namespace Ralsalio.ValsaRen
{
    internal class FVPSecurityLevelConverter : IConverter<SecurityLevel, FVPSecurityLevel>
    {
        public FVPSecurityLevel Convert(SecurityLevel from)
        {
            switch (from)
            {
                case SecurityLevel.Recommended:
                    return FVPSecurityLevel.Recommended;

                case SecurityLevel.Paranoid:
                    return FVPSecurityLevel.Paranoid;
            }

            return FVPSecurityLevel.Default;
        }

        public SecurityLevel ReverseConvert(FVPSecurityLevel to)
        {
            switch (to)
            {
                case FVPSecurityLevel.Recommended:
                    return SecurityLevel.Recommended;

                case FVPSecurityLevel.Paranoid:
                    return SecurityLevel.Paranoid;
            }
            return SecurityLevel.Default;
        }
    }
}
