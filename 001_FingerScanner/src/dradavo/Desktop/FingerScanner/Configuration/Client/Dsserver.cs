/*
 * Server-mode IDsmode, which gets readers and pushes their settings through PPCommands.
 * GetAllReaders requests the reader list, ordered by configuration when asked, and wraps the
 * returned fragments in a ScannerList root, so callers query it with the same XPath as the
 * client's file. UpdateReaderConfig uses the server's last-configured date to decide whether a
 * reader is due, then runs the configuration push and reports the application version.
 */
using dradavo.Desktop.FingerScanner.BLL.Abstract;
using System.Windows.Forms;
using dradavo.Desktop.FingerScanner.BLL.PushPull;
using System.Collections.Generic;
using System.Text;
using dradavo.Desktop.FingerScanner.BLL.General;
using System;
using dradavo.Desktop.FingerScanner.Configuration.Server;
using System.Xml;

namespace dradavo.Desktop.FingerScanner.Configuration.Client
{
    public class Dsserver:IDsmode
    {
        public void SetDsmode(Panel panelTop,Panel panelLeft, Panel panelContent1, Panel panelContent2, Panel panelContent3, Label lblDsmode)
        {
            lblDsmode.Text = "Server Mode";
            panelLeft.Hide();
        }

        public XmlNodeList GetAllReaders(bool sortByConfig)
        {
            List<string> readerList = new List<string>();
            StringBuilder sb = new StringBuilder();
            XmlDocument xdoc = new XmlDocument();
            PPCommands cmd = new PPCommands(null);
            try
            {
                if (sortByConfig)
                {
                    readerList = cmd.GetReaderList(1);
                }
                else
                {
                    readerList = cmd.GetReaderList(0);
                }
               
                // Each returned string is appended as-is, so together they must form well-formed
                // XML for LoadXml to succeed.
                sb.Append("<ScannerList>");
                foreach (string line in readerList)
                    sb.Append(line);
                sb.Append("</ScannerList>");

                xdoc.LoadXml(sb.ToString());
            }
            catch (Exception ex)
            {
                Writelog.Log.add_log(ex.ToString());
                // The error is logged, then rethrown, so callers still see the failure.
                throw ex;
            }
            finally
            {
                cmd = null;
            }

            return xdoc.SelectNodes("/ScannerList/Scanner");
        }




        public void UpdateReaderConfig(Scanner scanner)
        {
            PPCommands cmd = null;
            try
            {
                cmd = new PPCommands(scanner.currentReader.ScannerIDString);
                DateTime? lastConfigured = cmd.GetReaderLastconfigdate(scanner.currentReader.ScannerIDInteger);
                DateTime now = DateTime.Now;
                // A reader with no recorded date is updated at once; otherwise elapsed hours are
                // compared with its interval, e.g. configured 30 hours ago with an interval of 24
                // gives 30 >= 24, so it is updated.
                if (lastConfigured != null)
                {
                    double diff = (now.Subtract(lastConfigured.Value).TotalHours);
                    if (diff >= scanner.currentReader.ReaderConfigUpdateInterval)
                    {
                        UpdateReaderConfigs.TryUpdate(scanner, cmd);
                        // This runs even if the push failed, because TryUpdate logs and swallows
                        // its own errors.
                        cmd.UpdateDsVersionOnServer(scanner.currentReader.ScannerIDInteger, AppConfig.ApplicationVersion);
                    }
                }
                else
                {
                    UpdateReaderConfigs.TryUpdate(scanner, cmd);
                    cmd.UpdateDsVersionOnServer(scanner.currentReader.ScannerIDInteger, AppConfig.ApplicationVersion);
                }
            }
            catch (Exception ex)
            {
                // Errors are logged and not rethrown, so the exception never reaches the caller.
                Writelog.Log.add_log(ex.ToString());
            }
            finally
            {
                cmd = null;
            }
        }
    }
}
