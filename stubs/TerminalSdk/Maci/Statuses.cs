// Stand-in for the vendor's terminal SDK (Ralsalio.ValsaRen.Maci), written from the call sites in
// 001_FingerScanner and 002_RalsalioValsaRen. Only what those callers use is declared.
using System;
using System.Collections.Generic;

namespace Ralsalio.ValsaRen.Maci
{
    /// <summary>
    /// What every status set offers.
    /// </summary>
    public interface IStatusSet : IDisposable
    {
        StatusValue GetGlobalStatus();
    }

    /// <summary>
    /// The outcome of an operation over several items. It holds one Status for each item that did
    /// not succeed (none when all went well). The global status is Success when no item failed,
    /// WARNING when there are only warnings, IDC_STATUS_FAILED when every item of the operation
    /// failed and IDC_STATUS_PART_FALIED when some did.
    /// </summary>
    public class StatusSet : IStatusSet
    {
        private readonly List<Status> statuses = new List<Status>();
        private readonly int itemCount;

        public StatusSet()
        {
        }

        /// <summary>
        /// A set for an operation over the given number of items.
        /// </summary>
        internal StatusSet(int itemCount)
        {
            this.itemCount = itemCount;
        }

        public StatusValue GetGlobalStatus()
        {
            int errors = statuses.FindAll(status => status.IsError()).Count;
            if (errors == 0)
            {
                return statuses.Count == 0 ? StatusValue.Success : StatusValue.WARNING;
            }
            return errors >= itemCount ? StatusValue.IDC_STATUS_FAILED : StatusValue.IDC_STATUS_PART_FALIED;
        }

        public StatusSetIterator Iterator()
        {
            return new StatusSetIterator(statuses);
        }

        public void Dispose()
        {
        }

        internal void AddError(string identifier)
        {
            statuses.Add(new Status(identifier, StatusValue.IDC_STATUS_FAILED));
        }
    }

    /// <summary>
    /// Walks the statuses of a set in order.
    /// </summary>
    public class StatusSetIterator
    {
        private readonly List<Status> statuses;
        private int position;

        internal StatusSetIterator(List<Status> statuses)
        {
            this.statuses = statuses;
        }

        public bool HasNext()
        {
            return position < statuses.Count;
        }

        public Status Next()
        {
            if (!HasNext())
            {
                throw new InvalidOperationException("The iterator has no more statuses.");
            }
            return statuses[position++];
        }
    }

    /// <summary>
    /// The status of one item: its identifier (for users, the record id) and value.
    /// </summary>
    public class Status
    {
        private readonly string identifier;
        private readonly StatusValue value;

        internal Status(string identifier, StatusValue value)
        {
            this.identifier = identifier ?? "";
            this.value = value;
        }

        public string GetIdentifier()
        {
            return identifier;
        }

        public StatusValue GetValue()
        {
            return value;
        }

        public bool IsWarning()
        {
            return value == StatusValue.WARNING;
        }

        public bool IsError()
        {
            return value == StatusValue.IDC_STATUS_PART_FALIED || value == StatusValue.IDC_STATUS_FAILED;
        }
    }
}
