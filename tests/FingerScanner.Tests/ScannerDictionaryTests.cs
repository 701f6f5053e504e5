/*
 * Checks how ScannerDictionary.Load builds its shared scanner set from reader XML. In client mode
 * the XML comes from a local Scanners.config; in server mode it comes from readers held by a
 * WorkforceServerHost run inside the test. Each test sets workspace keys first, then writes or
 * serves the readers, calls Load, and reads the result back through ScannerDictionary.Get. Reader
 * builds one Scanner element per reader, so each case differs only in id, type and TA mode, plus
 * single edits made with Replace.
 */
using System.IO;
using dradavo.Desktop.FingerScanner.Configuration;
using dradavo.Desktop.FingerScanner.Configuration.Client;
using dradavo.Desktop.FingerScanner.Configuration.Interface;
using WorkforceServer;
using dradavo.Desktop.FingerScanner.BLL.Scanners;
using Xunit;

namespace FingerScanner.Tests
{
    public class ScannerDictionaryTests
    {
        /// <summary>
        /// Passing null for taMode leaves the EnableTAFKeys element out entirely, which is
        /// different from passing "Off". For example, Reader("4", "5G", null) gives a Scanner
        /// element that has no TA mode.
        /// </summary>
        private static string Reader(string id, string type, string taMode)
        {
            return "<Scanner><ScannerID>" + id + "</ScannerID><ScannerType>" + type + "</ScannerType><IpAddress>127.0.0.1</IpAddress><Port>11010</Port>"
                + "<ConnectionMethod>Ethernet</ConnectionMethod>" + (taMode == null ? "" : "<EnableTAFKeys>" + taMode + "</EnableTAFKeys>")
                + "<PhotoAttendance>Off</PhotoAttendance><AdminPin>1234</AdminPin><ReaderConfigUpdateIntervalInHours>24</ReaderConfigUpdateIntervalInHours></Scanner>";
        }

        [Fact]
        public void ClientModeLoadsOneScannerPerReaderOfItsKindAndLeavesOutAReaderWithoutTaMode()
        {
            using (var ws = new Workspace())
            {
                // ScannerId is cleared before Load so that the DefaultScannerId checked at the end
                // is the one Load sets.
                ws.Set(AppconfigKeys.ScannerId, "");
                ws.Set(AppconfigKeys.EnableMockServices, "true");
                // The four readers are 5G with TA On and a FaceDetection attribute, 4G with Off,
                // Mock with Off, and 5G with no TA element. Only the last one is expected to be
                // dropped, which leaves three scanners.
                File.WriteAllText("Scanners.config", "<ScannerList>" + Reader("1", "5G", "On").Replace("<PhotoAttendance>", "<PhotoAttendance FaceDetection=\"1\">") + Reader("2", "4G", "Off")
                    + Reader("3", "Mock", "Off") + Reader("4", "5G", null) + "</ScannerList>");

                ScannerDictionary.Load(new Dsclient(), false);

                var scanners = ScannerDictionary.Get();
                Assert.Equal(3, scanners.Count);
                Assert.IsType<Scanner5G>(scanners["1"]);
                Assert.IsType<Scanner4G>(scanners["2"]);
                Assert.IsType<ScannerMock>(scanners["3"]);
                // A TA mode of "On" is expected to load as 1.
                Assert.Equal(1, ScannerDictionary.Get("1").TaModeInt);
                Assert.Equal("1", ScannerDictionary.Get("1").PhotoAttendance.FaceDetectionValue);
                // Load is expected to create the reader folders, and the test probes one of them
                // for reader 2 and another for reader 3.
                Assert.True(Directory.Exists(Paths.Export("2")));
                Assert.True(Directory.Exists(Paths.Reader("3")));
                Assert.Equal("3", AppConfig.DefaultScannerId);
            }
        }

        [Fact]
        public void ServerModeLoadsTheServersReadersLeavingOut4GAndIncompleteOnes()
        {
            using (var ws = new Workspace())
            using (var server = new WorkforceServerHost())
            {
                ws.Set(AppconfigKeys.ScannerId, "");
                ws.Set(AppconfigKeys.DsServerMode, "true");
                var data = new WorkforceData();
                // In server mode, reader 1 has no TA element but is still kept, with TaModeInt 0.
                // Client mode does the opposite and drops such a reader.
                data.Readers.Add(new ReaderEntry { Id = 1, ScannerXml = Reader("1", "5G", null) });
                data.Readers.Add(new ReaderEntry { Id = 2, ScannerXml = Reader("2", "4G", "Off") });
                // Removing IpAddress makes reader 3 incomplete. The test expects it to be dropped
                // even though its TA mode is On.
                data.Readers.Add(new ReaderEntry { Id = 3, ScannerXml = Reader("3", "5G", "On").Replace("<IpAddress>127.0.0.1</IpAddress>", "") });
                server.Start(WorkforceServerHost.DefaultBaseAddress, data);

                ScannerDictionary.Load(FactoryDsmode.GetInstace(), false);

                var scanners = ScannerDictionary.Get();
                Assert.Equal(new[] { "1" }, scanners.Keys);
                Assert.IsType<Scanner5G>(scanners["1"]);
                Assert.Equal(0, ScannerDictionary.Get("1").TaModeInt);
            }
        }
    }
}
