/*
 * Reads the transaction log from a 4G reader through ReaderLog, built with AppConfig.EraseLog, the
 * TA mode and a Ralsalio4GCommand. It returns the path ReaderLog produced, or a "FAILED:" string
 * on error. ReaderLog's resources are always released in finally.
 */
namespace dradavo.Desktop.FingerScanner.BLL.Scanners
{
    using General;
    using System;
    using Timelog;

    /// <summary>
    /// TimeLog 4G
    /// </summary>
    public class TimeLogBehaviour4G : IScannerTimeLog
    {
        public string GetTransactionLog(ScannerObject scanner)
        {
            ReaderLog readerLog = new ReaderLog(AppConfig.EraseLog, scanner.TaModeInt, scanner, new Ralsalio4GCommand(scanner));
            string filepath = string.Empty;
            try
            {
                filepath = readerLog.GetTransactionLog();
            }
            catch (Exception e)
            {
                Writelog.Log.add_log("Connecting to Clock....FAILED - " + e.Message);
                // filepath is still empty when GetTransactionLog threw, so the result is just
                // "FAILED:", and callers detect failure by that prefix.
                return "FAILED:" + filepath;
            }
            finally
            {
                readerLog.CleanUpResources();
                readerLog = null;
            }
            return filepath;
        }
    }
}
