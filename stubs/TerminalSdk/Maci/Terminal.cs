// Stand-in for the vendor's terminal SDK (Ralsalio.ValsaRen.Maci), written from the call sites in
// 001_FingerScanner and 002_RalsalioValsaRen. Only what those callers use is declared.
using System;
using System.IO;
using System.Net;
using System.Text;

namespace Ralsalio.ValsaRen.Maci
{
    /// <summary>
    /// How to reach a terminal.
    /// </summary>
    public abstract class ConnectionParameters
    {
    }

    /// <summary>
    /// A terminal reached by its IP address and TCP port.
    /// </summary>
    public class TcpConnectionParameters : ConnectionParameters
    {
        private readonly string ipAddress;
        private readonly ushort port;

        public TcpConnectionParameters(string ipAddress, ushort port)
        {
            if (ipAddress == null)
            {
                throw new MaciArgumentException("No terminal address given.");
            }
            this.ipAddress = ipAddress.Trim();
            this.port = port;
        }

        internal string IpAddress
        {
            get { return ipAddress; }
        }

        internal ushort Port
        {
            get { return port; }
        }
    }

    public interface ITerminal
    {
        void Connect(ConnectionParameters parameters, ApplicationProtocol protocol);

        IBioManager CreateBioManager();
    }

    /// <summary>
    /// A terminal. The stand-in opens no network connection: a terminal's state lives in one plain
    /// text file per address, "ADDRESS_PORT.txt" (':' of an IPv6 address written as '-') in the
    /// folder named by the environment variable MACI_TERMINAL_DIR, or "terminals" under the
    /// current directory when it is not set. Connect reads the file (no file: an empty terminal);
    /// every proxy call reads it again if it is there, so hand edits and other connections to the
    /// same address are seen, and every change writes it back. A terminal that is never connected
    /// is an empty terminal in memory and writes nothing.
    /// </summary>
    public class Terminal : ITerminal, IDisposable
    {
        private const string DirectoryVariable = "MACI_TERMINAL_DIR";

        // One lock for every terminal file of the process.
        private static readonly object FileLock = new object();

        private TerminalState state = new TerminalState();
        private string filePath;
        private string address = "(not connected)";
        private bool disposed;
        private int timeoutInMs = 15000;

        public Terminal()
        {
        }

        /// <summary>
        /// Binds this terminal to the address's state file and reads it. An address that is not an
        /// IP address cannot be reached (CommunicationException).
        /// </summary>
        public void Connect(ConnectionParameters parameters, ApplicationProtocol protocol)
        {
            CheckNotDisposed();
            TcpConnectionParameters tcp = parameters as TcpConnectionParameters;
            if (tcp == null)
            {
                throw new MaciArgumentException("Only TCP connection parameters are supported.");
            }
            IPAddress ip;
            if (!IPAddress.TryParse(tcp.IpAddress, out ip))
            {
                throw new CommunicationException(String.Format("Cannot reach terminal '{0}:{1}': not an IP address.", tcp.IpAddress, tcp.Port));
            }

            string folder = Environment.GetEnvironmentVariable(DirectoryVariable);
            if (String.IsNullOrEmpty(folder))
            {
                folder = Path.Combine(Directory.GetCurrentDirectory(), "terminals");
            }
            string name = String.Format("{0}_{1}.txt", tcp.IpAddress.Replace(':', '-'), tcp.Port);
            lock (FileLock)
            {
                filePath = Path.Combine(folder, name);
                address = String.Format("{0}:{1}", tcp.IpAddress, tcp.Port);
                state = new TerminalState();
                Reload();
            }
        }

        /// <summary>
        /// Kept for the callers; the stand-in answers at once, so it never waits that long.
        /// </summary>
        public void SetTimeoutInMs(int timeout)
        {
            timeoutInMs = timeout;
        }

        /// <summary>
        /// The terminal has one user database, number 0.
        /// </summary>
        public DatabaseProxy CreateDatabaseProxy(uint database)
        {
            CheckNotDisposed();
            if (database != 0)
            {
                throw new MaciArgumentException(String.Format("Terminal has no database {0}.", database));
            }
            return new DatabaseProxy(this);
        }

        public ConfigProxy CreateConfigProxy()
        {
            CheckNotDisposed();
            return new ConfigProxy(this);
        }

        public LogProxy CreateLogProxy()
        {
            CheckNotDisposed();
            return new LogProxy(this);
        }

        public KeyManagementSystem CreateKeyManagementSystem()
        {
            CheckNotDisposed();
            return new KeyManagementSystem(this);
        }

        public IBioManager CreateBioManager()
        {
            CheckNotDisposed();
            return new BioManager();
        }

        public void Dispose()
        {
            disposed = true;
        }

        internal bool IsUsable
        {
            get { return !disposed; }
        }

        /// <summary>
        /// Runs a reading operation on the terminal's current state.
        /// </summary>
        internal T Read<T>(Func<TerminalState, T> operation)
        {
            lock (FileLock)
            {
                CheckNotDisposed();
                Reload();
                return operation(state);
            }
        }

        /// <summary>
        /// Runs a changing operation on the terminal's current state and writes the state back. An
        /// operation that throws writes nothing.
        /// </summary>
        internal T Change<T>(Func<TerminalState, T> operation)
        {
            lock (FileLock)
            {
                CheckNotDisposed();
                Reload();
                T result = operation(state);
                Save();
                return result;
            }
        }

        private void Reload()
        {
            if (filePath != null && File.Exists(filePath))
            {
                state = TerminalState.Parse(File.ReadAllText(filePath, Encoding.UTF8), filePath);
            }
        }

        private void Save()
        {
            if (filePath == null)
            {
                return;
            }
            string folder = Path.GetDirectoryName(filePath);
            if (!String.IsNullOrEmpty(folder))
            {
                Directory.CreateDirectory(folder);
            }
            File.WriteAllText(filePath, state.ToText(address), new UTF8Encoding(false));
        }

        private void CheckNotDisposed()
        {
            if (disposed)
            {
                throw new CommunicationException("The terminal connection is closed.");
            }
        }
    }
}
