/*
 * Admin right levels, with Error as -1 and no rights as 0.
 */
namespace dradavo.Desktop.FingerScanner.BLL.PushPull.TemplateLogic
{
    public enum UserRights
    {
        Error = -1,
        NoAdminRights = 0,
        DatabaseAdmin = 1,
        FullAdmin = 2,
        LimitedDatabaseAdmin = 3
    }
}
