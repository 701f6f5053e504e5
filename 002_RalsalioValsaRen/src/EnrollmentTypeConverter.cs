/*
 * Maps a consolidation flag to an enrollment type, true to Complete and false to Light; the
 * reverse direction throws NotSupportedException.
 */
using System;
using Ralsalio.ValsaRen.Maci;

namespace Ralsalio.ValsaRen
{
    internal class EnrollmentTypeConverter : IConverter<Boolean, EnrollmentType>
    {
        public EnrollmentType Convert(bool from)
        {
            return from ? EnrollmentType.Complete : EnrollmentType.Light;
        }

        public bool ReverseConvert(EnrollmentType to)
        {
            throw new NotSupportedException();
        }
    }
}
