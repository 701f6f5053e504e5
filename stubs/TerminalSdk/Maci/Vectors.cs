// Stand-in for the vendor's terminal SDK (Ralsalio.ValsaRen.Maci), written from the call sites in
// 001_FingerScanner and 002_RalsalioValsaRen. Only what those callers use is declared.
using System;
using System.Collections;
using System.Collections.Generic;

namespace Ralsalio.ValsaRen.Maci
{
    /// <summary>
    /// A growable list of bytes.
    /// </summary>
    public class ByteVector : IEnumerable<byte>
    {
        private readonly List<byte> items = new List<byte>();

        public ByteVector()
        {
        }

        internal ByteVector(byte[] bytes)
        {
            if (bytes != null)
            {
                items.AddRange(bytes);
            }
        }

        public int Count
        {
            get { return items.Count; }
        }

        public void Add(byte value)
        {
            items.Add(value);
        }

        /// <summary>
        /// Copies every byte into the array, from its start. The array must be large enough.
        /// </summary>
        public void CopyTo(byte[] array)
        {
            if (array == null)
            {
                throw new ArgumentNullException("array");
            }
            if (array.Length < items.Count)
            {
                throw new ArgumentException(String.Format("The array holds {0} bytes, the vector {1}.", array.Length, items.Count));
            }
            items.CopyTo(array);
        }

        internal byte[] ToBytes()
        {
            return items.ToArray();
        }

        public IEnumerator<byte> GetEnumerator()
        {
            return items.GetEnumerator();
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return GetEnumerator();
        }
    }

    /// <summary>
    /// A growable list of strings.
    /// </summary>
    public class StringVector : IEnumerable<string>
    {
        private readonly List<string> items = new List<string>();

        public void Add(string value)
        {
            items.Add(value);
        }

        public void Clear()
        {
            items.Clear();
        }

        internal int Size
        {
            get { return items.Count; }
        }

        internal bool Contains(string value)
        {
            return items.Contains(value);
        }

        public IEnumerator<string> GetEnumerator()
        {
            return items.GetEnumerator();
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return GetEnumerator();
        }
    }
}
