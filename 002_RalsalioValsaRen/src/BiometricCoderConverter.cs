/*
 * Maps a juvenile-mode flag to a coder choice, true to Juvenile and false to Standard; the reverse
 * direction throws NotSupportedException.
 */
using Ralsalio.ValsaRen.Maci;
using System;

namespace Ralsalio.ValsaRen
{
    internal class BiometricCoderConverter : IConverter<Boolean, BiometricCoder>
    {
        public BiometricCoder Convert(bool from)
        {
            return from ? BiometricCoder.Juvenile : BiometricCoder.Standard;
        }

        public bool ReverseConvert(BiometricCoder to)
        {
            throw new NotSupportedException();
        }
    }
}
