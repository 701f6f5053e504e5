/*
 * Maps each numeric access level to its display name, building a new dictionary on every call.
 */
namespace dradavo.Desktop.FingerScanner.BLL.Scanners
{ 
    using System.Collections.Generic;

    /// <summary>
    /// Encapsulates access levels for Ralsalio Sigma fingerprint device.
    /// </summary>
    public static class SigmaAccessLevels
    {
        public static Dictionary<int, string> Get()
        {
            // Holds keys 0 to 3 only, so indexing with any other level throws
            // KeyNotFoundException.
            Dictionary<int, string> dict = new Dictionary<int, string>();
            dict.Add(2, "Full Admin");
            dict.Add(1, "Database Admin");
            dict.Add(3, "Limited Database Admin");
            dict.Add(0, "No Admin rights");
            return dict;
        }
    }
}
