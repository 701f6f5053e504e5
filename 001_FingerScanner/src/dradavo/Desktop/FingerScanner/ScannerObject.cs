/*
 * Holds one reader's settings as text and number properties, together with the live connection
 * objects used while it is open. A 4G reader is reached through the IntPtr in Terminal4GComms. A
 * 5G reader is reached through a Terminal and its database, config and log proxies. TaModeInt is
 * the only computed member.
 */
using System;
using dradavo.Desktop.FingerScanner.Configuration;
using Ralsalio.ValsaRen.Maci;

namespace dradavo.Desktop.FingerScanner
{
    /// <summary>
    /// The settings of one configured reader and the live handles of its connection.
    /// </summary>
    public class ScannerObject
    {
        public string ConnectionMethod { get; set; }
        public string ComPort { get; set; }
        public string NetworkID { get; set; }
        public string IpAddress { get; set; }
        public string Subnet { get; set; }
        public string Port { get; set; }
        public int ScannerIDInteger { get; set; }
        public string ScannerIDString { get; set; }
        public string ScannerModel { get; set; }
        public string ReaderName { get; set; }
        public string TaModeString { get; set; }

        /// <summary>
        /// Case-insensitive: "On" gives 1, "Off" gives 0, anything else -1, like PhotoAttendanceModeInt.
        /// </summary>
        public int TaModeInt
        {
            // Compares lower-cased text, so "ON" and "On" both give 1. A TaModeString of null
            // throws here.
            get
            {
                if (TaModeString.ToLower().Equals("on")) return 1;
                else if (TaModeString.ToLower().Equals("off")) return 0;
                else return -1;
            }
        }
        public PhotoAttendanceConfig PhotoAttendance { get; set; }
        public string AQthreshold { get; set; }
        public string GSthreshold { get; set; }
        public string BioMatchingStrategy { get; set; }
        public string AdminPin { get; set; }
        public int ReaderConfigUpdateInterval { get; set; }

        /// <summary>
        /// The connection fields are separate from the configured settings and are meant to change
        /// while the reader is in use.
        /// </summary>
        public bool IsConnectionLive { get; set; }
        public IntPtr Terminal4GComms { get; set; }
        public Terminal Terminal5GComms { get; set; }
        public DatabaseProxy DatabaseProxy5G { get; set; }
        public ConfigProxy ConfigProxy5G { get; set; }
        public ILogProxy LogProxy5G { get; set; }
    }
}
