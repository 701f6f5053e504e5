/*
 * Scanner kinds, with None as zero and a Mock entry alongside M4G and MA5G.
 */
namespace dradavo.Desktop.FingerScanner.BLL.Common
{
    public enum ScannerType
    {   
        None=0,
        M4G =1,
        MA5G = 2,
        Mock = 3
     
    }
}
