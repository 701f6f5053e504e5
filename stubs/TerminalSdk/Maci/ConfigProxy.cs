// Stand-in for the vendor's terminal SDK (Ralsalio.ValsaRen.Maci), written from the call sites in
// 001_FingerScanner and 002_RalsalioValsaRen. Only what those callers use is declared.
using System;

namespace Ralsalio.ValsaRen.Maci
{
    /// <summary>
    /// The terminal's registry parameters and clock.
    /// </summary>
    public class ConfigProxy : IDisposable
    {
        private readonly Terminal terminal;
        private bool disposed;

        internal ConfigProxy(Terminal terminal)
        {
            this.terminal = terminal;
        }

        /// <summary>
        /// Adds every registry parameter of the terminal to the given set.
        /// </summary>
        public StatusSet RetrieveAllRegistryKeys(ParameterSet parameters)
        {
            if (parameters == null)
            {
                throw new MaciArgumentException("No parameter set given.");
            }
            CheckNotDisposed();
            return terminal.Read(state =>
            {
                foreach (Parameter parameter in state.Parameters.Parameters)
                {
                    parameters.Add(new Parameter(parameter.Key, parameter.Value));
                }
                return new StatusSet(state.Parameters.Parameters.Count);
            });
        }

        /// <summary>
        /// Stores every parameter of the set, replacing a key's old value. A parameter with no key,
        /// a key with '=' or a line break, or no value is a failed item (identifier: the key).
        /// </summary>
        public StatusSet SendParameterSet(ParameterSet parameters)
        {
            if (parameters == null)
            {
                throw new MaciArgumentException("No parameter set given.");
            }
            CheckNotDisposed();
            return terminal.Change(state =>
            {
                StatusSet status = new StatusSet(parameters.Parameters.Count);
                foreach (Parameter parameter in parameters.Parameters)
                {
                    if (String.IsNullOrWhiteSpace(parameter.Key) || parameter.Key.IndexOfAny(new[] { '=', '\n', '\r', '[', '#' }) >= 0 ||
                        parameter.Value == null || parameter.Value.IndexOfAny(new[] { '\n', '\r' }) >= 0)
                    {
                        status.AddError(parameter.Key);
                        continue;
                    }
                    state.Parameters.Add(new Parameter(parameter.Key.Trim(), parameter.Value.Trim()));
                }
                return status;
            });
        }

        public DateTimeSettings RetrieveLocalDateTimeSettings()
        {
            CheckNotDisposed();
            return terminal.Read(state =>
            {
                DateTimeSettings settings = new DateTimeSettings();
                settings.SetDateTime(DateTimeSettings.ToText(state.Now()));
                return settings;
            });
        }

        /// <summary>
        /// Sets the terminal's clock; it runs on from that time.
        /// </summary>
        public void UpdateLocalDateTimeSettings(DateTimeSettings settings)
        {
            DateTime value;
            if (settings == null || !DateTimeSettings.TryParse(settings.GetDateTime(), out value))
            {
                throw new MaciArgumentException("No date and time set in the settings.");
            }
            CheckNotDisposed();
            terminal.Change(state =>
            {
                state.SetClock(value);
                return 0;
            });
        }

        public void Dispose()
        {
            disposed = true;
        }

        private void CheckNotDisposed()
        {
            if (disposed)
            {
                throw new CommunicationException("The config proxy is disposed.");
            }
        }
    }
}
