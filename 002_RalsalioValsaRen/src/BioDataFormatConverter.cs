/*
 * Translates between the acquisition-side TemplateFormat and the Maci BioDataFormat in both
 * directions, one case per value. Convert and ReverseConvert hold the same seven pairs in mirror
 * image, so a round trip returns the starting value for each of them; for example ISO19794_4 goes
 * to ISO_1_2 and back to ISO19794_4. A value with no case, such as an unnamed number cast to
 * either enum, reaches the throw because there is no default branch.
 */
using System;
using Ralsalio.RalsalioAcquisition;
using Ralsalio.ValsaRen.Maci;

namespace Ralsalio.ValsaRen
{
    internal class BioDataFormatConverter : IConverter<TemplateFormat, BioDataFormat>
    {
        public BioDataFormat Convert(TemplateFormat from)
        {
            switch (from)
            {
                case TemplateFormat.SAFRBioAPIJPEG2K:
                    return BioDataFormat.JPEG2K;

                case TemplateFormat.SAFRBioAPIGenericHeader:
                    return BioDataFormat.Generic;

                case TemplateFormat.ISO19794_2:
                    return BioDataFormat.ISO_1_1;

                case TemplateFormat.ISO19794_4:
                    return BioDataFormat.ISO_1_2;

                case TemplateFormat.ANSI_INCITS_381:
                    return BioDataFormat.ISO_1_3;

                case TemplateFormat.RAW:
                    return BioDataFormat.RAW;
                
                case TemplateFormat.JailInfantFullFrame:
                    return BioDataFormat.RAW_JAIL_IFF;
            }
            
            // Reached only when no case returned a value. The message carries the rejected value
            // so the caller can see which format had no pair.
            throw new InvalidParameterException(String.Format("Unresolved value {0}", from));
        }

        public TemplateFormat ReverseConvert(BioDataFormat to)
        {
            switch (to)
            {
                case BioDataFormat.JPEG2K:
                    return TemplateFormat.SAFRBioAPIJPEG2K;

                case BioDataFormat.Generic:
                    return TemplateFormat.SAFRBioAPIGenericHeader;

                case BioDataFormat.ISO_1_1:
                    return TemplateFormat.ISO19794_2;

                case BioDataFormat.ISO_1_2:
                    return TemplateFormat.ISO19794_4;

                case BioDataFormat.ISO_1_3:
                    return TemplateFormat.ANSI_INCITS_381;

                case BioDataFormat.RAW:
                    return TemplateFormat.RAW;
                
                case BioDataFormat.RAW_JAIL_IFF:
                   return TemplateFormat.JailInfantFullFrame; 
            }
            
            // A member added to either enum needs a case here and a matching case in Convert, or
            // that direction throws for it.
            throw new InvalidParameterException(String.Format("Unresolved value {0}", to));
        }
    }
}
