using System;
using System.Collections.Generic;
using System.Configuration;
using System.IO;
using dradavo.Desktop.FingerScanner.Configuration;

namespace FingerScanner.Tests
{
    /// <summary>
    /// A fresh folder for one test: the current directory (transaction logs), %appdata% (template
    /// folders) and the terminal and 4G reader stand-ins' state. Settings changed through it are
    /// put back on Dispose.
    /// </summary>
    public sealed class Workspace : IDisposable
    {
        public string Root { get; }
        public string TerminalDir { get { return Path.Combine(Root, "terminals"); } }
        public string VSeriesDir { get { return Path.Combine(Root, "vseries"); } }
        private readonly string oldDirectory = Environment.CurrentDirectory;
        private readonly Dictionary<string, string> oldSettings = new Dictionary<string, string>();

        public Workspace()
        {
            Root = Path.Combine(Path.GetTempPath(), "fingerscanner-tests", Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(Root);
            Environment.CurrentDirectory = Root;
            Environment.SetEnvironmentVariable("appdata", Path.Combine(Root, "appdata"));
            Environment.SetEnvironmentVariable("MACI_TERMINAL_DIR", TerminalDir);
            Environment.SetEnvironmentVariable("VSERIES_STATE_DIR", VSeriesDir);
            Directory.CreateDirectory(Paths.Outbox());
            Directory.CreateDirectory(Paths.Daily());
            Directory.CreateDirectory(Paths.Success());
        }

        /// <summary>
        /// Saves an appSettings value the way the program does, keeping the old one for Dispose.
        /// </summary>
        public void Set(string key, object value)
        {
            if (!oldSettings.ContainsKey(key))
                oldSettings[key] = ConfigurationManager.AppSettings[key];
            UpdateAppConfig.SaveText(key, value);
        }

        public void Dispose()
        {
            foreach (var setting in oldSettings)
                UpdateAppConfig.SaveText(setting.Key, setting.Value);
            Environment.CurrentDirectory = oldDirectory;
            try { Directory.Delete(Root, true); } catch (IOException) { }
        }
    }
}
