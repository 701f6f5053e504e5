/*
 * Contract that returns a scanner's transaction log as one string.
 */
namespace dradavo.Desktop.FingerScanner.BLL.Timelog
{
    public interface IScannerTimeLog
    {
        string GetTransactionLog(ScannerObject scanner);
    }
}
