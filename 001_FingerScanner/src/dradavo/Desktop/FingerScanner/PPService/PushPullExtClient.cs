namespace dradavo.Desktop.FingerScanner.PPService {
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    public class PushPullExtClient : System.ServiceModel.ClientBase<IPushPullExt>, IPushPullExt {

        public PushPullExtClient() {
        }

        public PushPullExtClient(string endpointConfigurationName) :
                base(endpointConfigurationName) {
        }

        public PushPullExtClient(string endpointConfigurationName, string remoteAddress) :
                base(endpointConfigurationName, remoteAddress) {
        }

        public PushPullExtClient(string endpointConfigurationName, System.ServiceModel.EndpointAddress remoteAddress) :
                base(endpointConfigurationName, remoteAddress) {
        }

        public PushPullExtClient(System.ServiceModel.Channels.Binding binding, System.ServiceModel.EndpointAddress remoteAddress) :
                base(binding, remoteAddress) {
        }

        public string GetClientInfo() {
            return base.Channel.GetClientInfo();
        }

        public System.Collections.Generic.List<int> GetTemplateIDs(int readerId, PushPullSyncSettings templateConfig, ref bool IsClearExistingTemplates, BioType type) {
            return base.Channel.GetTemplateIDs(readerId, templateConfig, ref IsClearExistingTemplates, type);
        }

        public bool ForceSync(int readerId) {
            return base.Channel.ForceSync(readerId);
        }

        public int GetTemplateIDsCount(int readerId, PushPullSyncSettings templateConfig, ref bool IsClearExistingTemplates, BioType type) {
            return base.Channel.GetTemplateIDsCount(readerId, templateConfig, ref IsClearExistingTemplates, type);
        }

        public System.Collections.Generic.List<Template> GetTemplatesBioData(System.Collections.Generic.List<int> contactBioDataIDs, BioType type) {
            return base.Channel.GetTemplatesBioData(contactBioDataIDs, type);
        }

        public PushTemplateStatusRecord PushTemplateToDatabase(Template template, byte[] templateData, int readerId) {
            return base.Channel.PushTemplateToDatabase(template, templateData, readerId);
        }

        public System.Collections.Generic.List<Template> GetAllTemplates(int readerId, PushPullSyncSettings templateConfig, ref bool IsClearExistingTemplates) {
            return base.Channel.GetAllTemplates(readerId, templateConfig, ref IsClearExistingTemplates);
        }

        public System.DateTime GetReaderLastSyncDate(int readerId) {
            return base.Channel.GetReaderLastSyncDate(readerId);
        }

        public bool UpdateReaderLastSyncDate(int readerId, Template template) {
            return base.Channel.UpdateReaderLastSyncDate(readerId, template);
        }

        public bool UpdateReaderTemplateTotal(int readerId, int total) {
            return base.Channel.UpdateReaderTemplateTotal(readerId, total);
        }

        public System.Collections.Generic.List<Template> GetTemplatesToRemoveFromReader(int readerId) {
            return base.Channel.GetTemplatesToRemoveFromReader(readerId);
        }

        public int SetTemplatesToUpdate(System.Collections.Generic.List<Template> list, int readerid) {
            return base.Channel.SetTemplatesToUpdate(list, readerid);
        }

        public bool SetDsVersion(int readerid, string version) {
            return base.Channel.SetDsVersion(readerid, version);
        }

        public ReaderUnit GetReaderUnit(int readerID) {
            return base.Channel.GetReaderUnit(readerID);
        }

        public System.DateTime GetUtcDateTime() {
            return base.Channel.GetUtcDateTime();
        }

        public System.Collections.Generic.List<Template> GetAllTemplatesWithBiotype(int readerId, PushPullSyncSettings templateConfig, ref bool IsClearExistingTemplates, BioType biodatatype) {
            return base.Channel.GetAllTemplatesWithBiotype(readerId, templateConfig, ref IsClearExistingTemplates, biodatatype);
        }

        public byte[] GetTemplateByReaderId(string templateId, int fingerIndex, BioType biodataType, int readerid) {
            return base.Channel.GetTemplateByReaderId(templateId, fingerIndex, biodataType, readerid);
        }

        public System.Collections.Generic.List<Template> GetTemplatesToRemoveFromReaderWithBiotype(int readerId, BioType biotype) {
            return base.Channel.GetTemplatesToRemoveFromReaderWithBiotype(readerId, biotype);
        }

        public int ArchiveTemplateListFromReaderWithBiotype(System.Collections.Generic.List<Template> list, int readerid, BioType biotype) {
            return base.Channel.ArchiveTemplateListFromReaderWithBiotype(list, readerid, biotype);
        }

        public EmployeeRecord GetEmployeeRecord(string templateid) {
            return base.Channel.GetEmployeeRecord(templateid);
        }

        public System.Collections.Generic.List<int> GetDirIDs(int readerId) {
            return base.Channel.GetDirIDs(readerId);
        }

        public System.Collections.Generic.List<Template> GetDirTemplates(System.Collections.Generic.List<int> dirIDsList, int readerId, BioType bioType) {
            return base.Channel.GetDirTemplates(dirIDsList, readerId, bioType);
        }

        public void UpdateReader(bool isLogSyncDate, bool isLogSyncSuccessDate, string logSyncStatus, int readerid) {
            base.Channel.UpdateReader(isLogSyncDate, isLogSyncSuccessDate, logSyncStatus, readerid);
        }

        public void UpdateLastConfigdateReader(int readerid) {
            base.Channel.UpdateLastConfigdateReader(readerid);
        }

        public System.Nullable<System.DateTime> GetLastconfigDateReader(int readerid) {
            return base.Channel.GetLastconfigDateReader(readerid);
        }

        public System.Collections.Generic.List<string> GetReaderList(int orderby) {
            return base.Channel.GetReaderList(orderby);
        }

        public string CrossCheck_Reader_Org_Donseedid(int readerid, string donseedId) {
            return base.Channel.CrossCheck_Reader_Org_Donseedid(readerid, donseedId);
        }

        public void LogSupportTicket(string ticketId, string ticketType, string status, System.DateTime statusDate, string exceptionDomain, string exceptionMessage, string exceptionDescription) {
            base.Channel.LogSupportTicket(ticketId, ticketType, status, statusDate, exceptionDomain, exceptionMessage, exceptionDescription);
        }
    }
}
