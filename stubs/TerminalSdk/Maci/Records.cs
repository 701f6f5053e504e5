// Stand-in for the vendor's terminal SDK (Ralsalio.ValsaRen.Maci), written from the call sites in
// 001_FingerScanner and 002_RalsalioValsaRen. Only what those callers use is declared.
using System;
using System.Collections.Generic;

namespace Ralsalio.ValsaRen.Maci
{
    /// <summary>
    /// One biometric item: the bytes, whether they are a template or an image, their format, the
    /// finger they belong to and a quality (0 to 100; 0 when not known).
    /// </summary>
    public class BioData
    {
        private ByteVector data = new ByteVector();
        private BioDataType type = BioDataType.Template;
        private BioDataFormat format;
        private BioDataIdentifier identifier;
        private int quality;

        public BioData()
        {
        }

        public BioData(ByteVector data, BioDataType type, BioDataFormat format, BioDataIdentifier identifier)
        {
            this.data = new ByteVector(data == null ? null : data.ToBytes());
            this.type = type;
            this.format = format;
            this.identifier = identifier;
        }

        public void SetBioData(byte[] data, BioDataType type, BioDataFormat format)
        {
            this.data = new ByteVector(data);
            this.type = type;
            this.format = format;
        }

        public BioDataFormat GetFormat()
        {
            return format;
        }

        public int GetQuality()
        {
            return quality;
        }

        /// <summary>
        /// The bio data's own byte list (not a copy).
        /// </summary>
        public ByteVector GetData()
        {
            return data;
        }

        public BioDataIdentifier GetIdentifier()
        {
            return identifier;
        }

        internal BioDataType DataType
        {
            get { return type; }
        }

        internal void SetQuality(int value)
        {
            quality = value;
        }

        internal BioData Copy()
        {
            BioData copy = new BioData(data, type, format, identifier);
            copy.quality = quality;
            return copy;
        }
    }

    /// <summary>
    /// The parts of a user record that can be set through the interface.
    /// </summary>
    public interface IRecord
    {
        void SetRecordId(string id);

        void SetUserDataField(string name, byte[] value);

        void SetNoCheckOnTemplate(DuplicateTemplateDetection detection);

        void AddBioData(BioData bioData);
    }

    /// <summary>
    /// A user: an id, named user-data fields (bytes) in the order they were first set, and a list
    /// of bio data.
    /// </summary>
    public class Record : IRecord
    {
        private string id = "";
        private readonly List<KeyValuePair<string, ByteVector>> fields = new List<KeyValuePair<string, ByteVector>>();
        private readonly List<BioData> bioDataList = new List<BioData>();
        // Kept as set; the stand-in does not act on it.
        private DuplicateTemplateDetection duplicateDetection;

        public Record()
        {
        }

        public Record(string id)
        {
            SetRecordId(id);
        }

        public void SetRecordId(string id)
        {
            this.id = id ?? "";
        }

        public string GetRecordId()
        {
            return id;
        }

        public void SetUserDataField(string name, byte[] value)
        {
            if (value == null)
            {
                throw new MaciArgumentException(String.Format("No value given for user data field '{0}'.", name));
            }
            SetField(name, new ByteVector(value));
        }

        public void SetUserDataField(string name, ByteVector value)
        {
            if (value == null)
            {
                throw new MaciArgumentException(String.Format("No value given for user data field '{0}'.", name));
            }
            SetField(name, new ByteVector(value.ToBytes()));
        }

        /// <summary>
        /// The field's bytes; a field the record does not hold is an error.
        /// </summary>
        public ByteVector GetUserDataField(string name)
        {
            int index = FindField(name);
            if (index < 0)
            {
                throw new MaciArgumentException(String.Format("Record '{0}' has no user data field '{1}'.", id, name));
            }
            return fields[index].Value;
        }

        public void SetNoCheckOnTemplate(DuplicateTemplateDetection detection)
        {
            duplicateDetection = detection;
        }

        /// <summary>
        /// Adds the bio data as given; a null entry is kept and refused when the record is stored.
        /// </summary>
        public void AddBioData(BioData bioData)
        {
            bioDataList.Add(bioData);
        }

        public uint GetBioDataListSize()
        {
            return (uint)bioDataList.Count;
        }

        public BioData GetBioData(uint index)
        {
            if (index >= bioDataList.Count)
            {
                throw new MaciArgumentException(String.Format("Record '{0}' has {1} bio data, no index {2}.", id, bioDataList.Count, index));
            }
            return bioDataList[(int)index];
        }

        internal IEnumerable<KeyValuePair<string, ByteVector>> Fields
        {
            get { return fields; }
        }

        internal List<BioData> BioDataList
        {
            get { return bioDataList; }
        }

        /// <summary>
        /// A deep copy; with bio data or with the user-data fields only.
        /// </summary>
        internal Record Copy(bool withBioData)
        {
            Record copy = new Record(id);
            copy.duplicateDetection = duplicateDetection;
            copy.CopyContentFrom(this, withBioData);
            return copy;
        }

        /// <summary>
        /// Replaces this record's fields (and bio data) with copies of the other's.
        /// </summary>
        internal void CopyContentFrom(Record other, bool withBioData)
        {
            fields.Clear();
            foreach (KeyValuePair<string, ByteVector> field in other.fields)
            {
                fields.Add(new KeyValuePair<string, ByteVector>(field.Key, new ByteVector(field.Value.ToBytes())));
            }
            bioDataList.Clear();
            if (withBioData)
            {
                foreach (BioData bioData in other.bioDataList)
                {
                    bioDataList.Add(bioData == null ? null : bioData.Copy());
                }
            }
        }

        private void SetField(string name, ByteVector value)
        {
            if (String.IsNullOrEmpty(name))
            {
                throw new MaciArgumentException("A user data field needs a name.");
            }
            int index = FindField(name);
            KeyValuePair<string, ByteVector> field = new KeyValuePair<string, ByteVector>(name, value);
            if (index < 0)
            {
                fields.Add(field);
            }
            else
            {
                fields[index] = field;
            }
        }

        private int FindField(string name)
        {
            return fields.FindIndex(field => field.Key == name);
        }
    }

    /// <summary>
    /// An ordered list of records.
    /// </summary>
    public class RecordSet
    {
        private readonly List<Record> records = new List<Record>();

        public void Add(Record record)
        {
            records.Add(record);
        }

        public int Count()
        {
            return records.Count;
        }

        public void Clear()
        {
            records.Clear();
        }

        public RecordSetIterator Iterator()
        {
            return new RecordSetIterator(records);
        }

        internal List<Record> Records
        {
            get { return records; }
        }
    }

    /// <summary>
    /// Walks a record set in order.
    /// </summary>
    public class RecordSetIterator
    {
        private readonly List<Record> records;
        private int position;

        internal RecordSetIterator(List<Record> records)
        {
            this.records = records;
        }

        public bool HasNext()
        {
            return position < records.Count;
        }

        public Record Next()
        {
            if (!HasNext())
            {
                throw new InvalidOperationException("The iterator has no more records.");
            }
            return records[position++];
        }
    }

    /// <summary>
    /// How the terminal lets a user in. Serialize gives three bytes: a 16-bit little-endian set of
    /// flags (bit 0 allow bio substitution, 1 control check finger bio, 2 control check PIN,
    /// 3 reference check smart card, 4 reference check terminal, 5 trigger check contactless,
    /// 6 trigger check external port, 7 trigger check finger bio, 8 trigger check keyboard),
    /// then the face authentication rule type.
    /// </summary>
    public class Ma5gUserAccessRule
    {
        private ushort flags;
        private UserAccessFaceAuthRuleType faceAuthRule;

        public void SetAllowBioSubstitution(bool value)
        {
            SetFlag(0, value);
        }

        public void SetControlCheckFingerBioControl(bool value)
        {
            SetFlag(1, value);
        }

        public void SetControlCheckPinControl(bool value)
        {
            SetFlag(2, value);
        }

        public void SetReferenceCheckSmartCard(bool value)
        {
            SetFlag(3, value);
        }

        public void SetReferenceCheckTerminal(bool value)
        {
            SetFlag(4, value);
        }

        public void SetTriggerCheckContactless(bool value)
        {
            SetFlag(5, value);
        }

        public void SetTriggerCheckExternalPort(bool value)
        {
            SetFlag(6, value);
        }

        public void SetTriggerCheckFingerBio(bool value)
        {
            SetFlag(7, value);
        }

        public void SetTriggerCheckKeyboard(bool value)
        {
            SetFlag(8, value);
        }

        public void SetControlCheckUserAccessFaceAuthRule(UserAccessFaceAuthRuleType rule)
        {
            faceAuthRule = rule;
        }

        public ByteVector Serialize()
        {
            return new ByteVector(new byte[] { (byte)(flags & 0xFF), (byte)(flags >> 8), (byte)faceAuthRule });
        }

        private void SetFlag(int bit, bool value)
        {
            if (value)
            {
                flags = (ushort)(flags | (1 << bit));
            }
            else
            {
                flags = (ushort)(flags & ~(1 << bit));
            }
        }
    }
}
