// Stand-in for the workforce server: the operations of IPushPullExt and IServiceMain, doing their
// work on the in-memory WorkforceData. Written from the program's calls: what each result means
// to its caller is in PPCommands, PerformPushPull, TemplateManager, ReaderData, Dsserver, MainForm.
using System;
using System.Collections.Generic;
using System.Linq;
using System.ServiceModel;
using dradavo.Desktop.FingerScanner.PPService;
using dradavo.Desktop.FingerScanner.TimelogService;

namespace WorkforceServer
{
    /// <summary>
    /// One instance serves every call. The "Key" address header that PushPullWebservice adds is
    /// neither needed nor read (Mono's client does not send it): the reader id is a parameter.
    /// </summary>
    [ServiceBehavior(InstanceContextMode = InstanceContextMode.Single, ConcurrencyMode = ConcurrencyMode.Multiple,
        AddressFilterMode = AddressFilterMode.Any, IncludeExceptionDetailInFaults = true)]
    public class WorkforceService : IPushPullExt, IServiceMain
    {
        readonly WorkforceData data;

        public WorkforceService(WorkforceData data)
        {
            this.data = data ?? throw new ArgumentNullException(nameof(data));
        }

        /// <summary>Receives one line per call; null for silence.</summary>
        public Action<string> Log { get; set; }

        T Do<T>(string call, Func<T> work)
        {
            T result;
            lock (data.SyncRoot)
                result = work();
            Log?.Invoke(string.Format("{0:HH:mm:ss} {1} -> {2}", DateTime.Now, call, Describe(result)));
            return result;
        }

        void Do(string call, Action work) => Do<object>(call, () => { work(); return "done"; });

        static string Describe(object result) =>
            result == null ? "null"
            : result is System.Collections.ICollection c ? c.Count + " item(s)"
            : result is byte[] b ? b.Length + " byte(s)"
            : result is PushTemplateStatusRecord s ? s.PushStatus + "/" + s.ErrorType
            : result is TimelogResult t ? t.IsSuccess + " " + t.Message
            : result.ToString();

        // ---- selections ----

        bool InReaderDirs(ReaderEntry reader, uint employeeId)
        {
            var employee = data.FindEmployee(employeeId);
            return employee?.DirId != null && reader.DirIds.Contains(employee.DirId.Value);
        }

        /// <summary>
        /// The templates a reader should hold: of employees in its dirs, active, not archived, of
        /// the bio type (None: any), oldest update first, so the last one handed out carries the
        /// date UpdateReaderLastSyncDate moves to. For PullNewTemplate only those updated after
        /// the reader's last sync date, unless the reader is forced. A forced reader reports
        /// clear = true; taking the list (resetFlag) resets the flag, as the caller then clears
        /// the reader and its export folder and loads everything again.
        /// </summary>
        List<TemplateEntry> ReaderTemplates(int readerId, PushPullSyncSettings setting, ref bool clear, BioType type, bool resetFlag)
        {
            var reader = data.FindReader(readerId);
            clear = reader != null && reader.ForceSync;
            if (reader == null)
                return new List<TemplateEntry>();
            DateTime? since = clear || setting == PushPullSyncSettings.PullAllTemplate ? null : reader.LastSyncDate;
            if (resetFlag)
                reader.ForceSync = false;
            return data.Templates
                .Where(t => !t.Archived && (type == BioType.None || t.BioType == type) && (since == null || t.Updated > since))
                .Where(t => InReaderDirs(reader, t.EmployeeId) && data.FindEmployee(t.EmployeeId).Active)
                .OrderBy(t => t.Updated).ThenBy(t => t.RecordId)
                .ToList();
        }

        /// <summary>The contract's Template; the bytes only when asked for.</summary>
        Template ToContract(TemplateEntry t, bool withData)
        {
            var employee = data.FindEmployee(t.EmployeeId);
            return new Template
            {
                TemplateId = t.EmployeeId,
                FingerIndex = t.FingerIndex,
                BioDataType = t.BioType,
                BioData = withData ? t.Data : null,
                FirstName = employee?.FirstName,
                LastName = employee?.LastName,
            };
        }

        static BioType TypeOf(Template template, BioType given) => given != BioType.None ? given : template.BioDataType;

        TemplateEntry FindTemplate(uint employeeId, int fingerIndex, BioType type, bool includeArchived) =>
            data.Templates.Where(t => t.EmployeeId == employeeId && t.FingerIndex == fingerIndex && t.BioType == type && (includeArchived || !t.Archived))
                .OrderByDescending(t => !t.Archived).ThenByDescending(t => t.Updated).FirstOrDefault();

        /// <summary>Templates of the reader's dirs that are archived or whose employee is inactive.</summary>
        List<Template> ToRemove(int readerId, BioType type)
        {
            var reader = data.FindReader(readerId);
            if (reader == null)
                return new List<Template>();
            bool Current(TemplateEntry t) => !t.Archived && data.FindEmployee(t.EmployeeId).Active;
            var inDirs = data.Templates.Where(t => (type == BioType.None || t.BioType == type) && InReaderDirs(reader, t.EmployeeId)).ToList();
            return inDirs.Where(t => !Current(t))
                .Where(t => !inDirs.Any(o => Current(o) && o.EmployeeId == t.EmployeeId && o.FingerIndex == t.FingerIndex && o.BioType == t.BioType))
                .GroupBy(t => new { t.EmployeeId, t.FingerIndex, t.BioType }).Select(g => g.First())
                .OrderBy(t => t.Updated).Select(t => ToContract(t, false)).ToList();
        }

        // ---- IPushPullExt ----

        public string GetClientInfo() => Do("GetClientInfo", () => "Workforce server stand-in");

        public List<int> GetTemplateIDs(int readerId, PushPullSyncSettings templateConfig, ref bool IsClearExistingTemplates, BioType type)
        {
            bool clear = false;
            var ids = Do($"GetTemplateIDs({readerId}, {templateConfig}, {type})",
                () => ReaderTemplates(readerId, templateConfig, ref clear, type, true).Select(t => t.RecordId).ToList());
            IsClearExistingTemplates = clear;
            return ids;
        }

        public int GetTemplateIDsCount(int readerId, PushPullSyncSettings templateConfig, ref bool IsClearExistingTemplates, BioType type)
        {
            bool clear = false;
            int count = Do($"GetTemplateIDsCount({readerId}, {templateConfig}, {type})",
                () => ReaderTemplates(readerId, templateConfig, ref clear, type, false).Count);
            IsClearExistingTemplates = clear;
            return count;
        }

        public List<Template> GetAllTemplatesWithBiotype(int readerId, PushPullSyncSettings templateConfig, ref bool IsClearExistingTemplates, BioType biodatatype)
        {
            bool clear = false;
            var list = Do($"GetAllTemplatesWithBiotype({readerId}, {templateConfig}, {biodatatype})",
                () => ReaderTemplates(readerId, templateConfig, ref clear, biodatatype, true).Select(t => ToContract(t, false)).ToList());
            IsClearExistingTemplates = clear;
            return list;
        }

        public List<Template> GetAllTemplates(int readerId, PushPullSyncSettings templateConfig, ref bool IsClearExistingTemplates) =>
            GetAllTemplatesWithBiotype(readerId, templateConfig, ref IsClearExistingTemplates, BioType.None);

        /// <summary>Bytes and names for the given record ids, in the order asked.</summary>
        public List<Template> GetTemplatesBioData(List<int> contactBioDataIDs, BioType type) =>
            Do($"GetTemplatesBioData({contactBioDataIDs?.Count ?? 0} ids, {type})", () => (contactBioDataIDs ?? new List<int>())
                .Select(id => data.Templates.FirstOrDefault(t => t.RecordId == id && (type == BioType.None || t.BioType == type)))
                .Where(t => t != null).Select(t => ToContract(t, true)).ToList());

        /// <summary>The bytes of the employee's current template for that finger; null if none.</summary>
        public byte[] GetTemplateByReaderId(string templateId, int fingerIndex, BioType biodataType, int readerid) =>
            Do($"GetTemplateByReaderId({templateId}_{fingerIndex}, {biodataType}, {readerid})",
                () => uint.TryParse(templateId, out uint id) ? FindTemplate(id, fingerIndex, biodataType, false)?.Data : null);

        /// <summary>
        /// Stores (adds or replaces) a template enrolled on a reader. The error types follow
        /// PerformPushPull.PushServerTemplates: InvalidIDNumber, TemplateInactive and
        /// TemplateHaveNoOrg are final there (file disabled, removed from the reader), the reader
        /// errors leave the file to be pushed again.
        /// </summary>
        public PushTemplateStatusRecord PushTemplateToDatabase(Template template, byte[] templateData, int readerId) =>
            Do($"PushTemplateToDatabase({template?.TemplateId}_{template?.FingerIndex}, {templateData?.Length ?? 0} bytes, {readerId})", () =>
            {
                PushTemplateStatusRecord Error(ErrorTypes type, string text) =>
                    new PushTemplateStatusRecord { PushStatus = Status.Failed, ErrorType = type, ErrorDescription = text };

                var reader = data.FindReader(readerId);
                if (reader == null)
                    return Error(ErrorTypes.ReaderInactiveOrNotFound, $"Reader {readerId} not found");
                if (reader.DirIds.Count == 0)
                    return Error(ErrorTypes.ReaderHaveNoOrg, $"Reader {readerId} has no organisation");
                if (template == null)
                    return Error(ErrorTypes.InvalidIDNumber, "No template");
                var employee = data.FindEmployee(template.TemplateId);
                if (employee == null)
                    return Error(ErrorTypes.InvalidIDNumber, $"Employee {template.TemplateId} not found");
                if (!employee.Active)
                    return Error(ErrorTypes.TemplateInactive, $"Employee {template.TemplateId} is inactive");
                if (employee.DirId == null)
                    return Error(ErrorTypes.TemplateHaveNoOrg, $"Employee {template.TemplateId} has no organisation");
                if (templateData == null || templateData.Length == 0)
                    return Error(ErrorTypes.AddRecordError, "Empty template data");

                var stored = FindTemplate(template.TemplateId, template.FingerIndex, template.BioDataType, true);
                if (stored == null)
                {
                    stored = new TemplateEntry
                    {
                        RecordId = data.Templates.Count == 0 ? 1 : data.Templates.Max(t => t.RecordId) + 1,
                        EmployeeId = template.TemplateId,
                        FingerIndex = template.FingerIndex,
                        BioType = template.BioDataType,
                    };
                    data.Templates.Add(stored);
                }
                stored.Data = templateData;
                stored.Archived = false;
                stored.Updated = DateTime.Now;
                return new PushTemplateStatusRecord { PushStatus = Status.Success, ErrorType = ErrorTypes.None };
            });

        public bool ForceSync(int readerId) => Do($"ForceSync({readerId})", () => data.FindReader(readerId)?.ForceSync ?? false);

        public DateTime GetReaderLastSyncDate(int readerId) =>
            Do($"GetReaderLastSyncDate({readerId})", () => data.FindReader(readerId)?.LastSyncDate ?? DateTime.MinValue);

        /// <summary>
        /// Moves the reader's last sync date forward to the given template's update time (now, if
        /// the server has no such template); it never moves back.
        /// </summary>
        public bool UpdateReaderLastSyncDate(int readerId, Template template) =>
            Do($"UpdateReaderLastSyncDate({readerId}, {template?.TemplateId}_{template?.FingerIndex})", () =>
            {
                var reader = data.FindReader(readerId);
                if (reader == null)
                    return false;
                var stored = template == null ? null : FindTemplate(template.TemplateId, template.FingerIndex, template.BioDataType, true);
                DateTime date = stored?.Updated ?? DateTime.Now;
                if (reader.LastSyncDate == null || date > reader.LastSyncDate)
                    reader.LastSyncDate = date;
                return true;
            });

        public bool UpdateReaderTemplateTotal(int readerId, int total) => Do($"UpdateReaderTemplateTotal({readerId}, {total})", () =>
        {
            var reader = data.FindReader(readerId);
            if (reader != null)
                reader.TemplateTotal = total;
            return reader != null;
        });

        public List<Template> GetTemplatesToRemoveFromReader(int readerId) =>
            Do($"GetTemplatesToRemoveFromReader({readerId})", () => ToRemove(readerId, BioType.None));

        public List<Template> GetTemplatesToRemoveFromReaderWithBiotype(int readerId, BioType biotype) =>
            Do($"GetTemplatesToRemoveFromReaderWithBiotype({readerId}, {biotype})", () => ToRemove(readerId, biotype));

        /// <summary>No caller in the program: marks the listed templates updated now, so readers pulling new templates get them again.</summary>
        public int SetTemplatesToUpdate(List<Template> list, int readerid) => Do($"SetTemplatesToUpdate({list?.Count ?? 0}, {readerid})", () =>
        {
            int count = 0;
            foreach (var item in list ?? new List<Template>())
            {
                var stored = FindTemplate(item.TemplateId, item.FingerIndex, item.BioDataType, false);
                if (stored != null)
                {
                    stored.Updated = DateTime.Now;
                    count++;
                }
            }
            return count;
        });

        /// <summary>Archives the listed templates (those no longer on the reader) of the reader's dirs; returns how many.</summary>
        public int ArchiveTemplateListFromReaderWithBiotype(List<Template> list, int readerid, BioType biotype) =>
            Do($"ArchiveTemplateListFromReaderWithBiotype({list?.Count ?? 0}, {readerid}, {biotype})", () =>
            {
                var reader = data.FindReader(readerid);
                if (reader == null || list == null)
                    return 0;
                int count = 0;
                foreach (var item in list)
                {
                    var stored = FindTemplate(item.TemplateId, item.FingerIndex, TypeOf(item, biotype), false);
                    if (stored != null && InReaderDirs(reader, stored.EmployeeId))
                    {
                        stored.Archived = true;
                        stored.Updated = DateTime.Now;
                        count++;
                    }
                }
                return count;
            });

        public bool SetDsVersion(int readerid, string version) => Do($"SetDsVersion({readerid}, {version})", () =>
        {
            var reader = data.FindReader(readerid);
            if (reader != null)
                reader.DsVersion = version;
            return reader != null;
        });

        public ReaderUnit GetReaderUnit(int readerID) => Do($"GetReaderUnit({readerID})", () =>
        {
            var reader = data.FindReader(readerID);
            return reader == null ? null : new ReaderUnit { UnitID = reader.UnitId, PushPullSyncFreqMinutes = reader.PushPullSyncFreqMinutes };
        });

        public DateTime GetUtcDateTime() => Do("GetUtcDateTime", () => DateTime.UtcNow);

        public EmployeeRecord GetEmployeeRecord(string templateid) => Do($"GetEmployeeRecord({templateid})", () =>
        {
            var employee = uint.TryParse(templateid, out uint id) ? data.FindEmployee(id) : null;
            return employee == null ? null : new EmployeeRecord { FirstName = employee.FirstName, LastName = employee.LastName };
        });

        public List<int> GetDirIDs(int readerId) => Do($"GetDirIDs({readerId})", () => data.FindReader(readerId)?.DirIds.ToList() ?? new List<int>());

        /// <summary>
        /// PerformPushPull.GetDirStatus passes the dir ids it saved last time: the current
        /// templates of those dirs that the reader is no longer associated with, to remove.
        /// </summary>
        public List<Template> GetDirTemplates(List<int> dirIDsList, int readerId, BioType bioType) =>
            Do($"GetDirTemplates([{string.Join(",", dirIDsList ?? new List<int>())}], {readerId}, {bioType})", () =>
            {
                var reader = data.FindReader(readerId);
                var dropped = (dirIDsList ?? new List<int>()).Where(d => reader == null || !reader.DirIds.Contains(d)).ToList();
                return data.Templates
                    .Where(t => !t.Archived && (bioType == BioType.None || t.BioType == bioType))
                    .Where(t => data.FindEmployee(t.EmployeeId)?.DirId is int dir && dropped.Contains(dir))
                    .Select(t => ToContract(t, false)).ToList();
            });

        /// <summary>Heartbeat: the dates of the flags set are stamped now.</summary>
        public void UpdateReader(bool isLogSyncDate, bool isLogSyncSuccessDate, string logSyncStatus, int readerid) =>
            Do($"UpdateReader({isLogSyncDate}, {isLogSyncSuccessDate}, {logSyncStatus}, {readerid})", () =>
            {
                var reader = data.FindReader(readerid);
                if (reader == null)
                    return;
                DateTime now = DateTime.Now;
                reader.LastHeartbeat = now;
                if (isLogSyncDate)
                    reader.LastLogSyncDate = now;
                if (isLogSyncSuccessDate)
                    reader.LastLogSyncSuccessDate = now;
                reader.LogSyncStatus = logSyncStatus;
            });

        public void UpdateLastConfigdateReader(int readerid) => Do($"UpdateLastConfigdateReader({readerid})", () =>
        {
            var reader = data.FindReader(readerid);
            if (reader != null)
                reader.LastConfigDate = DateTime.Now;
        });

        public DateTime? GetLastconfigDateReader(int readerid) => Do($"GetLastconfigDateReader({readerid})", () => data.FindReader(readerid)?.LastConfigDate);

        /// <summary>The readers' Scanner elements; orderby 1: never configured first, then oldest config first.</summary>
        public List<string> GetReaderList(int orderby) => Do($"GetReaderList({orderby})", () =>
            (orderby == 1 ? data.Readers.OrderBy(r => r.LastConfigDate ?? DateTime.MinValue) : data.Readers.AsEnumerable())
                .Select(r => r.ScannerXml).ToList());

        /// <summary>No caller in the program (PPCommands.ValidateDonseedid is unused): "OK" when the employee is active in one of the reader's dirs, else why not.</summary>
        public string CrossCheck_Reader_Org_Donseedid(int readerid, string donseedId) => Do($"CrossCheck_Reader_Org_Donseedid({readerid}, {donseedId})", () =>
        {
            var reader = data.FindReader(readerid);
            var employee = uint.TryParse(donseedId, out uint id) ? data.FindEmployee(id) : null;
            if (reader == null)
                return $"Reader {readerid} not found";
            if (employee == null)
                return $"Employee {donseedId} not found";
            if (!InReaderDirs(reader, employee.Id))
                return $"Employee {donseedId} is not in an organisation of reader {readerid}";
            return employee.Active ? "OK" : $"Employee {donseedId} is inactive";
        });

        public void LogSupportTicket(string ticketId, string ticketType, string status, DateTime statusDate, string exceptionDomain, string exceptionMessage, string exceptionDescription) =>
            Do($"LogSupportTicket({ticketId}, {ticketType}, {status})", () => data.SupportTickets.Add(new SupportTicketEntry
            {
                TicketId = ticketId, TicketType = ticketType, Status = status, StatusDate = statusDate,
                ExceptionDomain = exceptionDomain, ExceptionMessage = exceptionMessage, ExceptionDescription = exceptionDescription,
            }));

        // ---- IServiceMain ----

        /// <summary>Stores the log under its name (a second upload of the same name replaces it); an empty log is refused.</summary>
        public TimelogResult UploadTimelog(string log_name, string log) => Do($"UploadTimelog({log_name}, {log?.Length ?? 0} chars)", () =>
        {
            if (string.IsNullOrEmpty(log_name))
                return new TimelogResult { IsSuccess = false, Message = "No log name" };
            if (string.IsNullOrWhiteSpace(log))
                return new TimelogResult { IsSuccess = false, Message = "Empty log refused" };
            data.Timelogs[log_name] = log;
            return new TimelogResult { IsSuccess = true, Message = $"Stored {log_name}" };
        });

        /// <summary>No caller in the program: the number of logs held.</summary>
        public int InsertTimelogDWP2() => Do("InsertTimelogDWP2", () => data.Timelogs.Count);
    }
}
