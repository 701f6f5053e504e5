/*
 * Translates an integer setting to AdvancedSecurityLevelsCompatibility and back: 0 is Disabled and
 * 1 is Enabled. Any other input falls back to the disabled side without throwing.
 */
using System;
using Ralsalio.ValsaRen.Maci;

namespace Ralsalio.ValsaRen
{
    internal class SecurityLevelCompatibilityConverter : IConverter<Int32, AdvancedSecurityLevelsCompatibility>
    {
        public AdvancedSecurityLevelsCompatibility Convert(Int32 from)
        {
            switch (from)
            {
                case 0:
                    return AdvancedSecurityLevelsCompatibility.Disabled;

                case 1:
                    return AdvancedSecurityLevelsCompatibility.Enabled;
            }

            // For example, 2 or -1 gives Disabled, and ReverseConvert then returns 0, so only 0
            // and 1 survive a round trip.
            return AdvancedSecurityLevelsCompatibility.Disabled;
        }

        public Int32 ReverseConvert(AdvancedSecurityLevelsCompatibility to)
        {
            switch (to)
            {
                case AdvancedSecurityLevelsCompatibility.Disabled:
                    return 0;

                case AdvancedSecurityLevelsCompatibility.Enabled:
                    return 1;
            }

            return 0;
        }
    }
}
