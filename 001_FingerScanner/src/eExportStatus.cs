/// <summary>
/// Export status written in the Status column of a 4G transaction log line.
/// </summary>
public enum eExportStatus
{
    Failed = 0,
    Success = 1
}
