using System.Configuration;
using System.Reflection;

namespace dradavo.Desktop.FingerScanner.Configuration
{
    /// <summary>
    /// Under Mono, ConfigurationManager.RefreshSection does nothing and appSettings keep coming from
    /// the configuration read at start. Dropping that cached configuration makes the next read load
    /// the saved file, which is what RefreshSection does on the .NET Framework.
    /// </summary>
    static class MonoConfiguration
    {
        internal static void Refresh()
        {
            var configSystem = typeof(ConfigurationManager).GetField("configSystem", BindingFlags.Static | BindingFlags.NonPublic)?.GetValue(null);
            configSystem?.GetType().GetField("cfg", BindingFlags.Instance | BindingFlags.NonPublic)?.SetValue(configSystem, null);
        }
    }
}
