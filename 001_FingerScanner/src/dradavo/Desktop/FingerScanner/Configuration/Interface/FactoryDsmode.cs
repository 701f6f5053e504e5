/*
 * Picks the mode from AppConfig.IsDsServerMode: true yields a new Dsserver, and false yields a new
 * Dsclient.
 */
using dradavo.Desktop.FingerScanner.Configuration.Client;
using dradavo.Desktop.FingerScanner.Configuration.Server;

namespace dradavo.Desktop.FingerScanner.Configuration.Interface
{
    public class FactoryDsmode
    {
        public static IDsmode GetInstace()
        {
            if (AppConfig.IsDsServerMode)
                return new Dsserver();
            else
                return new Dsclient(); //xml is the default setting
        }
    }
}
