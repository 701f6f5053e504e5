/*
 * Saves appSettings changes to the executable's configuration file and applies a reader's device
 * settings. Each UpdateAppConfig method writes one existing key and saves. It then refreshes the
 * cached section so later reads see the new value, and refreshes MonoConfiguration. TryUpdate
 * opens the reader, applies its settings in sequence, records the configuration date on the server
 * and always closes the connection.
 */
namespace dradavo.Desktop.FingerScanner.Configuration
{
    using System;
    using System.Configuration;
    using dradavo.Desktop.FingerScanner.BLL.General;
    using dradavo.Desktop.FingerScanner.BLL.PushPull;
    using dradavo.Desktop.FingerScanner.BLL.Abstract;
    using dradavo.Desktop.FingerScanner.BLL.Scanners;

    public class UpdateAppConfig
    {
        public static void SaveBoolean(string key, bool value)
        {
            Configuration c = ConfigurationManager.OpenExeConfiguration(ConfigurationUserLevel.None);
            // The key must already exist in appSettings; the indexer yields null for an unknown
            // key, so setting Value then throws.
            c.AppSettings.Settings[key].Value = value.ToString();
            c.Save(ConfigurationSaveMode.Modified);
            ConfigurationManager.RefreshSection(c.AppSettings.SectionInformation.Name);
            MonoConfiguration.Refresh();
        }
        public static void SaveInteger(string key, object value)
        {           
            // Parses numeric strings and rounds fractional numbers to the nearest even integer,
            // e.g. 2.5 becomes 2 and 3.5 becomes 4.
            int tempInteger = Convert.ToInt32(value);
            Configuration config = ConfigurationManager.OpenExeConfiguration(ConfigurationUserLevel.None);
            config.AppSettings.Settings[key].Value = tempInteger.ToString();
            config.Save(ConfigurationSaveMode.Modified);
            ConfigurationManager.RefreshSection(config.AppSettings.SectionInformation.Name);
            MonoConfiguration.Refresh();
        }
        public static void SaveText(string key, object value)
        {
            Configuration c = ConfigurationManager.OpenExeConfiguration(ConfigurationUserLevel.None);
            c.AppSettings.Settings[key].Value = value.ToString();
            c.Save(ConfigurationSaveMode.Modified);
            ConfigurationManager.RefreshSection(c.AppSettings.SectionInformation.Name);
            MonoConfiguration.Refresh();
        }
    }

    static class UpdateReaderConfigs
    {
        internal static void TryUpdate(Scanner scanner, PPCommands readerConfig)
        {
            ReaderData reader = new ReaderData(scanner);            
            try
            {
                Writelog.Log.add_log(string.Format("Reader {0} (Reader Id {1}) setting up configurations.", reader.GetReaderData().UnitID, scanner.currentReader.ScannerIDString));
                scanner.OpenConnection();
                // Settings are applied only on a live connection; otherwise a connection error is
                // logged and the server's configuration date stays unchanged.
                if (scanner.currentReader.IsConnectionLive)
                {

                    // Any exception in these steps skips the date update below, so the reader
                    // still counts as due on the next interval check.
                    reader.SetAdminPin();
                    reader.SetPhotoAttendanceConfig();
                    reader.SetBiometricConfigs();
                    reader.SetTimeAttendanceConfig();
                    reader.SyncDeviceDatetimeWithServer();

                    //Update Config Date
                    readerConfig.UpdateLastConfigdate(scanner.currentReader.ScannerIDInteger);
                    Writelog.Log.add_log("Configuration setup complete.");
                }
                else
                {
                    Writelog.Log.add_log("Connection Error.");
                }
            }
            catch (Exception ex)
            {
                Writelog.Log.add_log("Error occured. Check your network or internet connection Or Active Reader Or Valid ID " + ex.Message);
            }
            finally
            {
                // This runs on every path, failures included, so the connection is always
                // released.
                scanner.CloseConnection();
            }
        }
    }
}
