/*
 * Builds a concrete Scanner from a configuration string. GetType maps the exact, case-sensitive
 * values "4G", "5G" and "Mock" to a ScannerType, and the switch creates the matching class. Any
 * other value, including null or "4g", maps to ScannerType.None and gives null, so callers must
 * check the result before use.
 */
namespace dradavo.Desktop.FingerScanner.BLL.Scanners
{
    using dradavo.Desktop.FingerScanner.BLL.Abstract;
    using dradavo.Desktop.FingerScanner.BLL.Common;

    /// <summary>
    /// Scanner factory.
    /// </summary>
    public static class Factory
    {
        /// <summary>
        /// Create a scanner instance by mode.
        /// </summary>
        /// <param name="scanner_ref">mode(4G, 5G, Null)</param>
        /// <returns>Instance of the scanner.</returns>
        public static Scanner GetScannerInstance(string scanner_ref)
        {
            Scanner scanner = null;
            ScannerType scannerType = GetType(scanner_ref);
            switch (scannerType)
            {
                case ScannerType.M4G:
                    scanner = new Scanner4G();
                    break;
                case ScannerType.MA5G:
                    scanner = new Scanner5G();
                    break;
                case ScannerType.Mock:
                    scanner = new ScannerMock();
                    break;
                // Reached for ScannerType.None and any enum value without its own case.
                default:
                    scanner = null;
                    break;
            }
            return scanner;
        }

        /// <summary>
        /// Get the scanner type by given string.
        /// </summary>
        /// <param name="scanner"></param>
        /// <returns></returns>
        private static ScannerType GetType(string scanner)
        {
            // The ifs are independent and compare exactly, so at most one can match. Without a
            // match the value stays None.
            ScannerType s_ref = ScannerType.None;
            if (scanner == "4G")
                s_ref = ScannerType.M4G;
            if (scanner == "5G")
                s_ref = ScannerType.MA5G;
            if (scanner == "Mock")
                s_ref = ScannerType.Mock;
            return s_ref;
        }
    }
}
