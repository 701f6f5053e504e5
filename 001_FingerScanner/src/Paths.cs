/*
 * Builds folder paths for each scanner's template files and for the transaction log folders.
 * Template paths start from an unexpanded %appdata% root chosen by path() and are expanded with
 * Environment.ExpandEnvironmentVariables before being returned. Transaction log paths are appended
 * to AppConfig.InstallationPath as-is. CreateDirectory makes the template subfolders that the
 * other methods only name.
 */
using System;
using System.IO;
using static dradavo.Desktop.FingerScanner.BLL.General.Writelog;

/// <summary>
/// Contains paths to the template folders of each scanner and to the transaction log folders. Also creates the template folders if neccessary
/// </summary>
public class Paths
{
  

    public static Boolean CreateDirectory(string scannerId)
    {
        // path() reads InstallationPath before the try block, so a missing key throws to the
        // caller instead of returning false.
        string pathUser = path(scannerId) + @"\New";
        pathUser = Environment.ExpandEnvironmentVariables(pathUser);

        string pathExport = path(scannerId) + @"\Exported";
        pathExport = Environment.ExpandEnvironmentVariables(pathExport);

        string pathDisabled = path(scannerId) + @"\Disabled";
        pathDisabled = Environment.ExpandEnvironmentVariables(pathDisabled);

        string pathFailed = path(scannerId) + @"\Failed";
        pathFailed = Environment.ExpandEnvironmentVariables(pathFailed);

        string pathReader = path(scannerId) + @"\Reader";
        pathReader = Environment.ExpandEnvironmentVariables(pathReader);

        try
        {
            // Directory.CreateDirectory also creates missing parents, so the Templates and scanner
            // folders appear along with the first subfolder.
            if (!Directory.Exists(pathUser))
                Directory.CreateDirectory(pathUser);

            if (!Directory.Exists(pathExport))
                Directory.CreateDirectory(pathExport);

            if (!Directory.Exists(pathDisabled))
                Directory.CreateDirectory(pathDisabled);

            if (!Directory.Exists(pathFailed))
                Directory.CreateDirectory(pathFailed);

            // Reader is created only when mock services are enabled. Reading that flag throws on a
            // missing key, and the catch turns that into false.
            if (!Directory.Exists(pathReader) && AppConfig.EnableMockServices)
                Directory.CreateDirectory(pathReader);
        }
        catch (Exception ex)
        {
            // Any failure is logged and reported as false, and folders created before it remain in
            // place.
            Log.add_log(ex.ToString());
            return false;
        }

        return true;
    }

    /// <summary>
    /// Unexpanded path whose root depends on whether InstallationPath contains "2.5". For example,
    /// id "7" becomes %appdata%\Syrovex2.5\Templates\7. Callers must expand it before use.
    /// </summary>
    private static string path(string id)
    {
        string appName = "Syrovex";
        // Contains is a case-sensitive substring test, so "2.5" anywhere in the path, as in
        // "12.50", selects the Syrovex2.5 root.
        if (AppConfig.InstallationPath.Contains("2.5"))
            appName = "Syrovex2.5";

        return @"%appdata%\"+appName+@"\Templates\"+id;
    }

    public  static string New(string scannerId)
    {
        // The returned folder paths end with a backslash so a file name can be appended directly;
        // GetScannerfolderPath returns the scanner folder without one.
        string pathUser = path(scannerId) + @"\New\";
        pathUser = Environment.ExpandEnvironmentVariables(pathUser);

        return pathUser;
    }
    public static string Reader(string scannerId)
    {
        string pathReader = path(scannerId) + @"\Reader\";
        pathReader = Environment.ExpandEnvironmentVariables(pathReader);

        return pathReader;
    }

    public static string Disabled(string scannerId)
    {
        string pathDisabled = path(scannerId) + @"\Disabled\";
        pathDisabled = Environment.ExpandEnvironmentVariables(pathDisabled);

        return pathDisabled;
    }

    public static string Failed(string scannerId)
    {
        string pathFailed = path(scannerId) + @"\Failed\";
        pathFailed = Environment.ExpandEnvironmentVariables(pathFailed);

        return pathFailed;
    }

    public  static string Export(string scannerId)
    {
        string pathExport = path(scannerId) + @"\Exported\";
        pathExport = Environment.ExpandEnvironmentVariables(pathExport);

        return pathExport;
    }

    public static string GetScannerfolderPath(string scannerId)
    {
        return Environment.ExpandEnvironmentVariables(path(scannerId));
    }

    public static string Outbox()
    {
        // No separator is inserted, so InstallationPath must end with a backslash: "D:\X\" gives
        // "D:\X\TransactionLogs\Outbox\". These paths are not passed through
        // ExpandEnvironmentVariables.
        return AppConfig.InstallationPath + @"TransactionLogs\Outbox\";
    }

    public static string Daily()
    {
        return AppConfig.InstallationPath + @"TransactionLogs\Daily\";
    }

    public static string Success()
    {
        return AppConfig.InstallationPath + @"TransactionLogs\Success\";
    }

    public static string GetAppPath()
    {
        return AppConfig.InstallationPath;
    }

}
