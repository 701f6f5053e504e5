/*
 * Builds a static map from scanner id to Scanner using the reader XML nodes that IDsmode supplies,
 * and serves lookups from it. Load rebuilds the map: each node is copied into a ScannerObject,
 * checked, turned into a Scanner by Factory according to its model, and given its working folders.
 * In DS server mode, readers missing connection settings or of model "4G" are skipped, and the
 * rest get defaults for empty settings. An error on one reader is logged and the loop goes on with
 * the next. Until Load runs, the map is null.
 */
using dradavo.Desktop.FingerScanner;
using dradavo.Desktop.FingerScanner.BLL.Abstract;
using static dradavo.Desktop.FingerScanner.BLL.General.Writelog;
using dradavo.Desktop.FingerScanner.BLL.Scanners;
using dradavo.Desktop.FingerScanner.Configuration;
using dradavo.Desktop.FingerScanner.Configuration.Server;
using System;
using System.Collections.Generic;
using System.Xml;

//Holds the configured readers by their scanner id
public class ScannerDictionary
{
    /// <summary>
    /// Shared by all callers and replaced wholesale on each Load, so a map obtained from Get()
    /// before a reload still holds the old entries.
    /// </summary>
    private static Dictionary<string, Scanner> scanners = null;

    private ScannerDictionary()
    {
    }

    /// <summary>
    /// Returns null before the first Load.
    /// </summary>
    public static Dictionary<string, Scanner> Get()
    {
        return scanners;
    }

    /// <summary>
    /// Returns the ScannerObject of the stored Scanner. An unknown id throws KeyNotFoundException,
    /// and before Load the null map throws NullReferenceException.
    /// </summary>
    public static ScannerObject Get(string scannerid)
    {
        if (string.IsNullOrEmpty(scannerid)) throw new Exception("Scanner id is empty.");
        return scanners[scannerid].currentReader;
    }

    /// <summary>
    /// The per-reader try keeps one bad node from stopping the others, while the outer try catches
    /// failures in GetAllReaders itself. sortByConfig is passed straight through to it.
    /// </summary>
    public static void Load(IDsmode dsmode, bool sortByConfig)
    {
        Clear();
        scanners = new Dictionary<string, Scanner>();
        // Tracks the reader being processed for the error logs. It is set only after the node
        // passes SetDefault, so earlier failures log an empty or null id.
        string currentScannerId = string.Empty;
        try
        {
            XmlNodeList readerNodes = dsmode.GetAllReaders(sortByConfig);
            foreach (XmlNode readerNode in readerNodes)
            {
                try
                {
                    ScannerObject scannerObject = new ScannerObject();
                    SetScannerProperties(readerNode, scannerObject);

                    //In DS server mode skip readers with incomplete configuration
                    if (AppConfig.IsDsServerMode)
                    {
                        // A false result drops the reader with no log entry.
                        if (!SetDefault(scannerObject))
                            continue;
                    }

                    currentScannerId = scannerObject.ScannerIDString;
                    // Outside DS server mode these checks are the only guard. An exception here
                    // lands in the per-reader catch, and the reader is not added.
                    if (string.IsNullOrEmpty(scannerObject.ScannerIDString)) throw new Exception("Scanner id is empty.");
                    if (string.IsNullOrEmpty(scannerObject.TaModeString))
                        throw new Exception(string.Format("Error code:{0}. Configuration not found for TA Mode in Scanner.Config", scannerObject.TaModeString));

                    Log.add_log(string.Format("TA mode config is {0} for scanner id {1} ", scannerObject.TaModeString, scannerObject.ScannerIDString));

                    // Factory receives the raw ScannerType text from the config.
                    Scanner scanner = Factory.GetScannerInstance(scannerObject.ScannerModel);
                    scanner.currentReader = scannerObject;
                    // Overwritten for each reader, so it ends as the id of the last reader to
                    // reach this line.
                    AppConfig.DefaultScannerId = scanner.currentReader.ScannerIDString;
                    // A duplicate id makes Add throw: the first reader with that id is kept and
                    // the error is logged.
                    scanners.Add(scannerObject.ScannerIDString, scanner);

                    // A failed folder creation is logged, but the reader stays registered.
                    if (!Paths.CreateDirectory(scannerObject.ScannerIDString))
                        Log.add_log("Error creating directory for Reader Id:" + scannerObject.ScannerIDString);
                }
                catch (Exception ex)
                {
                    Log.add_log(string.Format("Error occured with reader id:{0}\r\n{1}", currentScannerId, ex.ToString()));
                }
                finally
                {
                    // Reset so that an error on the next node is not logged under this reader's
                    // id.
                    currentScannerId = null;
                }
            }
        }
        catch (Exception ex)
        {
            Log.add_log(string.Format("Error occured with reader id:{0}\r\n{1}", currentScannerId, ex.ToString()));
        }
    }

    /// <summary>
    /// Returns false when the IP, port, model or id is empty, or when the model is "4G". Otherwise
    /// it fills each empty optional setting with a fixed default and returns true.
    /// ReaderConfigUpdateInterval treats 0 as unset, so an explicit 0 in the config also becomes
    /// 24.
    /// </summary>
    private static bool SetDefault(ScannerObject scannerProperties)
    {
        bool hasRequiredSettings = !string.IsNullOrEmpty(scannerProperties.IpAddress)
            && !string.IsNullOrEmpty(scannerProperties.Port)
            && !string.IsNullOrEmpty(scannerProperties.ScannerModel)
            && !string.IsNullOrEmpty(scannerProperties.ScannerIDString);

        if (!hasRequiredSettings || scannerProperties.ScannerModel == "4G") return false;

        if (string.IsNullOrEmpty(scannerProperties.AQthreshold)) scannerProperties.AQthreshold = "60";
        if (string.IsNullOrEmpty(scannerProperties.AdminPin)) scannerProperties.AdminPin = "1234";
        if (string.IsNullOrEmpty(scannerProperties.BioMatchingStrategy)) scannerProperties.BioMatchingStrategy = "2";
        if (string.IsNullOrEmpty(scannerProperties.ConnectionMethod)) scannerProperties.ConnectionMethod = "Ethernet";
        if (string.IsNullOrEmpty(scannerProperties.TaModeString)) scannerProperties.TaModeString = "Off";
        if (string.IsNullOrEmpty(scannerProperties.GSthreshold)) scannerProperties.GSthreshold = "3";
        if (scannerProperties.ReaderConfigUpdateInterval == 0) scannerProperties.ReaderConfigUpdateInterval = 24;
        if (string.IsNullOrEmpty(scannerProperties.Subnet)) scannerProperties.Subnet = "255.255.255.0";
        // PhotoAttendance is null here only when the XML had no PhotoAttendance element.
        if (scannerProperties.PhotoAttendance == null)
        {
            scannerProperties.PhotoAttendance = new PhotoAttendanceConfig();
            scannerProperties.PhotoAttendance.SetPhotoAttendaceDefault("None", "0", "0");
        }
        return true;
    }

    private static void Clear()
    {
        scanners = null;
    }

    /// <summary>
    /// Copies each recognised child element into the ScannerObject. Unknown elements are ignored,
    /// and a later duplicate element overwrites an earlier one.
    /// </summary>
    public static void SetScannerProperties(XmlNode configNode, ScannerObject scanner)
    {
        for (int i = 0; i < configNode.ChildNodes.Count; i++)
        {
            XmlNode node = configNode.ChildNodes[i];
            switch (node.Name)
            {
                case "ConnectionMethod":
                    scanner.ConnectionMethod = node.InnerText;
                    break;
                case "ComPort":
                    scanner.ComPort = node.InnerText;
                    break;
                case "NetworkID":
                    scanner.NetworkID = node.InnerText;
                    break;
                case "IpAddress":
                    scanner.IpAddress = node.InnerText;
                    break;
                case "Subnet":
                    scanner.Subnet = node.InnerText;
                    break;
                case "Port":
                    scanner.Port = node.InnerText;
                    break;
                case "ScannerID":
                    int scannerId;
                    // A non-numeric id leaves ScannerIDInteger at 0, while ScannerIDString keeps
                    // the raw text, which Load uses as the dictionary key.
                    int.TryParse(node.InnerText, out scannerId);
                    scanner.ScannerIDInteger = scannerId;
                    scanner.ScannerIDString = node.InnerText;
                    break;
                case "ScannerType":
                    scanner.ScannerModel = node.InnerText;
                    break;
                case "EnableTAFKeys":
                    scanner.TaModeString = node.InnerText;
                    break;
                // A later PhotoAttendance element replaces the whole object, dropping any
                // UserPhotoPolicy or FaceDetection already applied.
                case "PhotoAttendance":
                    scanner.PhotoAttendance = new PhotoAttendanceConfig();
                    scanner.PhotoAttendance.SetPhotoAttendace(node);
                    break;
                // Applied only if a PhotoAttendance element came earlier in document order;
                // otherwise the value is lost.
                case "UserPhotoPolicy":
                    if (scanner.PhotoAttendance != null)
                        scanner.PhotoAttendance.UserPhotoPolicy = node.InnerText;
                    break;
                // Follows the same ordering rule as UserPhotoPolicy.
                case "FaceDetection":
                    if (scanner.PhotoAttendance != null)
                        scanner.PhotoAttendance.FaceDetectionValue = node.InnerText;
                    break;
                case "AcquisitionQualityThreshold":
                    scanner.AQthreshold = node.InnerText;
                    break;
                case "GlobalSecurityThreshold":
                    scanner.GSthreshold = node.InnerText;
                    break;
                case "BiometricMatchingStrategy":
                    scanner.BioMatchingStrategy = node.InnerText;
                    break;
                case "AdminPin":
                    scanner.AdminPin = node.InnerText;
                    break;
                case "ReaderConfigUpdateIntervalInHours":
                    // Convert.ToInt32 throws FormatException on non-numeric or empty text. Inside
                    // Load, this rejects the whole reader through the per-reader catch.
                    scanner.ReaderConfigUpdateInterval = Convert.ToInt32(node.InnerText);
                    break;
            }
        }
    }
}
