/*
 * Holds one logged action's type, status and acting user id.
 */
using Ralsalio.ValsaRen.Maci;

public class LogEvents
{

    public LogAction ActionType { get; set; }
    public OperationLogStatus Status { get; set; }
    public string UserId { get; set; }

}
