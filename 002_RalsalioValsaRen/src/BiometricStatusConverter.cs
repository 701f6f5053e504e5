/*
 * Maps a Maci BiometricStatus to the acquisition ErrorCodes. It works only in the reverse
 * direction, because Convert throws NotSupportedException.
 */
using Ralsalio.ValsaRen.Maci;
using Ralsalio.RalsalioAcquisition;
using System;

namespace Ralsalio.ValsaRen
{
    internal class BiometricStatusConverter : IConverter<ErrorCodes, BiometricStatus>
    {
        public BiometricStatus Convert(ErrorCodes from)
        {
            throw new NotSupportedException();
        }

        public ErrorCodes ReverseConvert(BiometricStatus to)
        {
            // Several statuses collapse onto one code: OK, Success and the placement and move
            // hints all give RALSALIO_OK, so the status cannot be recovered from the code.
            // ImageAborted becomes a refused command.
            switch (to)
            {
                case BiometricStatus.ImageAborted:
                    return ErrorCodes.RALSALIO_INT_CMD_REFUSED;
                case BiometricStatus.OK:
                case BiometricStatus.NoFingerDetected:
                case BiometricStatus.FingerDetected:
                case BiometricStatus.MoveUp:
                case BiometricStatus.MoveDown:
                case BiometricStatus.MoveLeft:
                case BiometricStatus.MoveRight:
                    return ErrorCodes.RALSALIO_OK;
                case BiometricStatus.QualityConcern:
                    return ErrorCodes.RALSALIO_QUALITY_CONCERN;
                case BiometricStatus.Success:
                    return ErrorCodes.RALSALIO_OK;
                // Any status without a case, unnamed numeric values included, is reported as an
                // invalid argument instead of being thrown.
                default:
                    return ErrorCodes.RALSALIO_INVALID_ARG;
            }
        }
    }
}
