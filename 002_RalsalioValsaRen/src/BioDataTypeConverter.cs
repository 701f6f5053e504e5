/*
 * Classifies a TemplateFormat as image or template data: JailInfantFullFrame gives Image, and
 * every other value, unnamed ones included, falls through to Template. The reverse direction
 * throws NotSupportedException.
 */
using System;
using Ralsalio.RalsalioAcquisition;
using Ralsalio.ValsaRen.Maci;

namespace Ralsalio.ValsaRen
{
    internal class BioDataTypeConverter : IConverter<TemplateFormat, BioDataType>
    {
        public BioDataType Convert(TemplateFormat from)
        {
            switch (from)
            {
                case TemplateFormat.JailInfantFullFrame:
                    return BioDataType.Image;
            }
            
            return BioDataType.Template;
        }

        public TemplateFormat ReverseConvert(BioDataType to)
        {
            throw new NotSupportedException();
        }
    }
}
