// Stand-in for the vendor's terminal SDK (Ralsalio.ValsaRen.Maci), written from the call sites in
// 001_FingerScanner and 002_RalsalioValsaRen. Only what those callers use is declared.
using System;
using System.Collections.Generic;

namespace Ralsalio.ValsaRen.Maci
{
    /// <summary>
    /// The terminal's user database. Records go in and come out as copies, so changing a record
    /// after a call changes nothing on the terminal.
    /// </summary>
    public class DatabaseProxy : IDisposable
    {
        private readonly Terminal terminal;
        private bool disposed;

        internal DatabaseProxy(Terminal terminal)
        {
            this.terminal = terminal;
        }

        public bool IsValid()
        {
            return !disposed && terminal.IsUsable;
        }

        /// <summary>
        /// Removes every user.
        /// </summary>
        public void EraseDatabase()
        {
            Change(state =>
            {
                state.Users.Clear();
                return 0;
            });
        }

        /// <summary>
        /// The users from the given position on (0: all), each with its id and user-data fields
        /// but no bio data.
        /// </summary>
        public RecordSet RetrieveAllPublicFields(uint offset)
        {
            return Read(state =>
            {
                RecordSet records = new RecordSet();
                for (int i = (int)Math.Min(offset, (uint)state.Users.Count); i < state.Users.Count; i++)
                {
                    records.Add(state.Users[i].Copy(false));
                }
                return records;
            });
        }

        /// <summary>
        /// Fills each given record, found by its id, with that user's fields and bio data. An id the
        /// terminal does not hold is a failed item (identifier: the id).
        /// </summary>
        public StatusSet RetrieveUsers(RecordSet records)
        {
            if (records == null)
            {
                throw new MaciArgumentException("No record set given.");
            }
            return Read(state =>
            {
                StatusSet status = new StatusSet(records.Count());
                foreach (Record record in records.Records)
                {
                    Record user = record == null ? null : state.FindUser(record.GetRecordId());
                    if (user == null)
                    {
                        status.AddError(record == null ? "" : record.GetRecordId());
                        continue;
                    }
                    record.CopyContentFrom(user, true);
                }
                return status;
            });
        }

        /// <summary>
        /// Removes the users with the given ids. An id the terminal does not hold is a failed item.
        /// </summary>
        public StatusSet RemoveUsers(StringVector ids)
        {
            if (ids == null)
            {
                throw new MaciArgumentException("No id list given.");
            }
            return Change(state =>
            {
                StatusSet status = new StatusSet(ids.Size);
                foreach (string id in ids)
                {
                    Record user = state.FindUser(id);
                    if (user == null)
                    {
                        status.AddError(id);
                        continue;
                    }
                    state.Users.Remove(user);
                }
                return status;
            });
        }

        /// <summary>
        /// Stores each record, replacing the user of the same id or adding it at the end. A record
        /// without an id, or with a missing (null) bio data, is refused as a failed item; the
        /// others are stored.
        /// </summary>
        public StatusSet AddUsers(RecordSet records)
        {
            if (records == null)
            {
                throw new MaciArgumentException("No record set given.");
            }
            return Change(state =>
            {
                StatusSet status = new StatusSet(records.Count());
                foreach (Record record in records.Records)
                {
                    if (record == null || String.IsNullOrEmpty(record.GetRecordId()) || record.BioDataList.Contains(null))
                    {
                        status.AddError(record == null ? "" : record.GetRecordId());
                        continue;
                    }
                    Record copy = record.Copy(true);
                    int index = state.Users.FindIndex(user => user.GetRecordId() == copy.GetRecordId());
                    if (index < 0)
                    {
                        state.Users.Add(copy);
                    }
                    else
                    {
                        state.Users[index] = copy;
                    }
                }
                return status;
            });
        }

        /// <summary>
        /// The number of users stored.
        /// </summary>
        public uint GetUsedRecords()
        {
            return Read(state => (uint)state.Users.Count);
        }

        public void Dispose()
        {
            disposed = true;
        }

        private T Read<T>(Func<TerminalState, T> operation)
        {
            CheckNotDisposed();
            return terminal.Read(operation);
        }

        private T Change<T>(Func<TerminalState, T> operation)
        {
            CheckNotDisposed();
            return terminal.Change(operation);
        }

        private void CheckNotDisposed()
        {
            if (disposed)
            {
                throw new CommunicationException("The database proxy is disposed.");
            }
        }
    }
}
