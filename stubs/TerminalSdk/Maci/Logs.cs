// Stand-in for the vendor's terminal SDK (Ralsalio.ValsaRen.Maci), written from the call sites in
// 001_FingerScanner and 002_RalsalioValsaRen. Only what those callers use is declared.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Text;

namespace Ralsalio.ValsaRen.Maci
{
    /// <summary>
    /// The terminal's transaction log.
    /// </summary>
    public interface ILogProxy : IDisposable
    {
        /// <summary>
        /// The names of the fields a log entry can carry.
        /// </summary>
        StringVector GetAvailableLogFields();

        /// <summary>
        /// The entries the criteria select, with the named fields filled.
        /// </summary>
        LogInterpreter RetrieveLogs(Criteria criteria, StringVector fields);

        /// <summary>
        /// Removes every entry.
        /// </summary>
        void EraseLog();
    }

    public class LogProxy : ILogProxy
    {
        internal static readonly string[] FieldNames =
        {
            "user_id", "action_status", "action", "date", "match_biometric_id", "matching_score", "pressed_key", "picture"
        };

        private readonly Terminal terminal;
        private bool disposed;

        internal LogProxy(Terminal terminal)
        {
            this.terminal = terminal;
        }

        public StringVector GetAvailableLogFields()
        {
            CheckNotDisposed();
            StringVector fields = new StringVector();
            foreach (string name in FieldNames)
            {
                fields.Add(name);
            }
            return fields;
        }

        /// <summary>
        /// The entries, in log order, whose date falls within the criteria; a field not named in
        /// fields is left empty (0, "" or no bytes) in the entries returned.
        /// </summary>
        public LogInterpreter RetrieveLogs(Criteria criteria, StringVector fields)
        {
            if (criteria == null || fields == null)
            {
                throw new MaciArgumentException("No criteria or field list given.");
            }
            CheckNotDisposed();
            return terminal.Read(state =>
            {
                List<LogEntry> entries = new List<LogEntry>();
                foreach (Ma5gTransactionLogEntry entry in state.Logs)
                {
                    DateTime date;
                    if (DateTimeSettings.TryParse(entry.GetDate(), out date) && criteria.Selects(date))
                    {
                        entries.Add(entry.Copy(fields));
                    }
                }
                return new LogInterpreter(entries);
            });
        }

        public void EraseLog()
        {
            CheckNotDisposed();
            terminal.Change(state =>
            {
                state.Logs.Clear();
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
                throw new CommunicationException("The log proxy is disposed.");
            }
        }
    }

    /// <summary>
    /// Which log entries to retrieve: a first and a last day, both included. A date is given as
    /// year, month and day in that order with any separators ("2016-01-01", "2016/01/01",
    /// "2016.01.01" or "20160101"). Without a first or last day the range is open on that side.
    /// </summary>
    public class Criteria
    {
        private DateTime? from;
        private DateTime? to;

        public void SetDateFrom(string date)
        {
            from = ParseDay(date);
        }

        public void SetDateTo(string date)
        {
            to = ParseDay(date);
        }

        internal bool Selects(DateTime date)
        {
            return (from == null || date >= from.Value) && (to == null || date < to.Value.AddDays(1));
        }

        private static DateTime ParseDay(string date)
        {
            StringBuilder digits = new StringBuilder();
            foreach (char c in date ?? "")
            {
                if (c >= '0' && c <= '9')
                {
                    digits.Append(c);
                }
            }
            DateTime day;
            if (digits.Length != 8 ||
                !DateTime.TryParseExact(digits.ToString(), "yyyyMMdd", CultureInfo.InvariantCulture, DateTimeStyles.None, out day))
            {
                throw new MaciArgumentException(String.Format("'{0}' is not a day given as year, month and day.", date));
            }
            return day;
        }
    }

    /// <summary>
    /// The entries a log retrieval gave.
    /// </summary>
    public class LogInterpreter
    {
        private readonly List<LogEntry> entries;

        internal LogInterpreter(List<LogEntry> entries)
        {
            this.entries = entries;
        }

        public LogIterator Iterator()
        {
            return new LogIterator(entries);
        }
    }

    /// <summary>
    /// Walks retrieved log entries in order.
    /// </summary>
    public class LogIterator
    {
        private readonly List<LogEntry> entries;
        private int position;

        internal LogIterator(List<LogEntry> entries)
        {
            this.entries = entries;
        }

        public bool HasNext()
        {
            return position < entries.Count;
        }

        public LogEntry Next()
        {
            if (!HasNext())
            {
                throw new InvalidOperationException("The iterator has no more log entries.");
            }
            return entries[position++];
        }
    }

    /// <summary>
    /// A log entry of any kind; a terminal's transaction log holds Ma5gTransactionLogEntry ones.
    /// </summary>
    public abstract class LogEntry
    {
    }

    /// <summary>
    /// One transaction: who (user id, empty when none), what (action) with which outcome, when
    /// ("yyyyMMddTHHmmss", terminal time), the matched biometric and its score, the key pressed
    /// and the photo taken (bytes, may be none).
    /// </summary>
    public class Ma5gTransactionLogEntry : LogEntry
    {
        internal string UserId = "";
        internal OperationLogStatus ActionStatus = OperationLogStatus.Success;
        internal LogAction Action = LogAction.UserAuthentication;
        internal string Date;
        internal int MatchBiometricId;
        internal int MatchingScore;
        internal uint PressedKey;
        internal byte[] Picture = new byte[0];

        internal Ma5gTransactionLogEntry()
        {
        }

        public string GetUserId()
        {
            return UserId;
        }

        public OperationLogStatus GetActionStatus()
        {
            return ActionStatus;
        }

        public LogAction GetAction()
        {
            return Action;
        }

        public string GetDate()
        {
            return Date;
        }

        public int GetMatchBiometricId()
        {
            return MatchBiometricId;
        }

        public int GetMatchingScore()
        {
            return MatchingScore;
        }

        public uint GetPressedKey()
        {
            return PressedKey;
        }

        public ByteVector GetPicture()
        {
            return new ByteVector(Picture);
        }

        /// <summary>
        /// A copy holding only the named fields.
        /// </summary>
        internal Ma5gTransactionLogEntry Copy(StringVector fields)
        {
            Ma5gTransactionLogEntry copy = new Ma5gTransactionLogEntry();
            copy.UserId = fields.Contains("user_id") ? UserId : "";
            copy.ActionStatus = fields.Contains("action_status") ? ActionStatus : default(OperationLogStatus);
            copy.Action = fields.Contains("action") ? Action : default(LogAction);
            copy.Date = fields.Contains("date") ? Date : "";
            copy.MatchBiometricId = fields.Contains("match_biometric_id") ? MatchBiometricId : 0;
            copy.MatchingScore = fields.Contains("matching_score") ? MatchingScore : 0;
            copy.PressedKey = fields.Contains("pressed_key") ? PressedKey : 0;
            copy.Picture = fields.Contains("picture") ? (byte[])Picture.Clone() : new byte[0];
            return copy;
        }
    }
}
