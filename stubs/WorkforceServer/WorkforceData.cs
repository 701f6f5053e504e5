// Stand-in for the workforce server: the data it holds (readers, employees, templates, uploaded
// time logs, support tickets), loaded from one seed file and then kept in memory only.
// Written from the program's calls (PPCommands, PerformPushPull, ReaderData, Dsserver, MainForm).
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Xml.Linq;
using dradavo.Desktop.FingerScanner.PPService;

namespace WorkforceServer
{
    /// <summary>A reader as the server knows it; Id is the ScannerID of its Scanner element.</summary>
    public class ReaderEntry
    {
        public int Id { get; set; }
        /// <summary>The reader's &lt;Scanner&gt; element as GetReaderList hands it out.</summary>
        public string ScannerXml { get; set; }
        public string UnitId { get; set; } = string.Empty;
        public int PushPullSyncFreqMinutes { get; set; }
        public List<int> DirIds { get; set; } = new List<int>();
        public DateTime? LastSyncDate { get; set; }
        public DateTime? LastConfigDate { get; set; }
        public string DsVersion { get; set; }
        public int TemplateTotal { get; set; }
        /// <summary>Reported by ForceSync; handed out (and reset) by the next template list call.</summary>
        public bool ForceSync { get; set; }
        // Heartbeat (UpdateReader).
        public DateTime? LastLogSyncDate { get; set; }
        public DateTime? LastLogSyncSuccessDate { get; set; }
        public string LogSyncStatus { get; set; }
        public DateTime? LastHeartbeat { get; set; }
    }

    public class EmployeeEntry
    {
        public uint Id { get; set; }
        public string FirstName { get; set; }
        public string LastName { get; set; }
        public bool Active { get; set; } = true;
        /// <summary>The employee's dir (organisation); null means none.</summary>
        public int? DirId { get; set; }
    }

    /// <summary>One biometric record (contact bio data); EmployeeId is the program's TemplateId.</summary>
    public class TemplateEntry
    {
        public int RecordId { get; set; }
        public uint EmployeeId { get; set; }
        public int FingerIndex { get; set; }
        public BioType BioType { get; set; }
        public byte[] Data { get; set; }
        public DateTime Updated { get; set; }
        public bool Archived { get; set; }
    }

    public class SupportTicketEntry
    {
        public string TicketId { get; set; }
        public string TicketType { get; set; }
        public string Status { get; set; }
        public DateTime StatusDate { get; set; }
        public string ExceptionDomain { get; set; }
        public string ExceptionMessage { get; set; }
        public string ExceptionDescription { get; set; }
    }

    /// <summary>
    /// Everything the server holds. The service locks SyncRoot around each operation; a test
    /// reading the lists while the program runs can take the same lock.
    /// </summary>
    public class WorkforceData
    {
        public object SyncRoot { get; } = new object();
        public List<ReaderEntry> Readers { get; } = new List<ReaderEntry>();
        public List<EmployeeEntry> Employees { get; } = new List<EmployeeEntry>();
        public List<TemplateEntry> Templates { get; } = new List<TemplateEntry>();
        /// <summary>Uploaded time logs by file name.</summary>
        public Dictionary<string, string> Timelogs { get; } = new Dictionary<string, string>();
        public List<SupportTicketEntry> SupportTickets { get; } = new List<SupportTicketEntry>();

        public ReaderEntry FindReader(int id) => Readers.FirstOrDefault(r => r.Id == id);
        public EmployeeEntry FindEmployee(uint id) => Employees.FirstOrDefault(e => e.Id == id);

        /// <summary>Reads a seed file (format: see the README / sample-seed.xml).</summary>
        public static WorkforceData Load(string path) => FromXml(XDocument.Load(path).Root);

        public static WorkforceData FromXml(XElement root)
        {
            var data = new WorkforceData();
            foreach (var r in root.Elements("Reader"))
            {
                var scanner = r.Element("Scanner") ?? throw new FormatException("Reader without <Scanner> element");
                data.Readers.Add(new ReaderEntry
                {
                    Id = int.Parse(((string)scanner.Element("ScannerID") ?? "").Trim(), CultureInfo.InvariantCulture),
                    ScannerXml = scanner.ToString(SaveOptions.DisableFormatting),
                    UnitId = (string)r.Attribute("UnitId") ?? string.Empty,
                    PushPullSyncFreqMinutes = (int?)r.Attribute("PushPullSyncFreqMinutes") ?? 0,
                    DirIds = ((string)r.Attribute("DirIds") ?? "")
                        .Split(new[] { ',', ' ' }, StringSplitOptions.RemoveEmptyEntries)
                        .Select(s => int.Parse(s, CultureInfo.InvariantCulture)).ToList(),
                    LastSyncDate = Date(r, "LastSyncDate"),
                    LastConfigDate = Date(r, "LastConfigDate"),
                    DsVersion = (string)r.Attribute("DsVersion"),
                    TemplateTotal = (int?)r.Attribute("TemplateTotal") ?? 0,
                    ForceSync = (bool?)r.Attribute("ForceSync") ?? false,
                    LastLogSyncDate = Date(r, "LastLogSyncDate"),
                    LastLogSyncSuccessDate = Date(r, "LastLogSyncSuccessDate"),
                    LogSyncStatus = (string)r.Attribute("LogSyncStatus"),
                });
            }
            foreach (var e in root.Elements("Employee"))
            {
                data.Employees.Add(new EmployeeEntry
                {
                    Id = (uint)e.Attribute("Id"),
                    FirstName = (string)e.Attribute("FirstName"),
                    LastName = (string)e.Attribute("LastName"),
                    Active = (bool?)e.Attribute("Active") ?? true,
                    DirId = string.IsNullOrEmpty((string)e.Attribute("DirId")) ? (int?)null : (int)e.Attribute("DirId"),
                });
            }
            foreach (var t in root.Elements("Template"))
            {
                data.Templates.Add(new TemplateEntry
                {
                    RecordId = (int)t.Attribute("RecordId"),
                    EmployeeId = (uint)t.Attribute("EmployeeId"),
                    FingerIndex = (int?)t.Attribute("FingerIndex") ?? 0,
                    BioType = (BioType)Enum.Parse(typeof(BioType), (string)t.Attribute("BioType"), true),
                    Data = Convert.FromBase64String(t.Value.Trim()),
                    Updated = Date(t, "Updated") ?? DateTime.Now,
                    Archived = (bool?)t.Attribute("Archived") ?? false,
                });
            }
            foreach (var l in root.Elements("Timelog"))
                data.Timelogs[(string)l.Attribute("Name")] = l.Value;
            foreach (var s in root.Elements("SupportTicket"))
            {
                data.SupportTickets.Add(new SupportTicketEntry
                {
                    TicketId = (string)s.Attribute("TicketId"),
                    TicketType = (string)s.Attribute("TicketType"),
                    Status = (string)s.Attribute("Status"),
                    StatusDate = Date(s, "StatusDate") ?? DateTime.MinValue,
                    ExceptionDomain = (string)s.Attribute("ExceptionDomain"),
                    ExceptionMessage = (string)s.Attribute("ExceptionMessage"),
                    ExceptionDescription = (string)s.Attribute("ExceptionDescription"),
                });
            }
            return data;
        }

        /// <summary>An empty or missing attribute is no date; otherwise an invariant date/time text.</summary>
        static DateTime? Date(XElement element, string name)
        {
            string text = (string)element.Attribute(name);
            return string.IsNullOrWhiteSpace(text) ? (DateTime?)null : DateTime.Parse(text, CultureInfo.InvariantCulture);
        }
    }
}
