/*
 * Reports SUCCESS from every GetGlobalStatus call and holds nothing, so Dispose has nothing to
 * release.
 */
namespace dradavo.Desktop.FingerScanner.BLL.Scanners
{
    using Ralsalio.ValsaRen.Maci;

    public class NewStatusSet : IStatusSet
    {
        public void Dispose()
        {
        }

        public StatusValue GetGlobalStatus()
        {
            return StatusValue.SUCCESS;
        }
    }
}
