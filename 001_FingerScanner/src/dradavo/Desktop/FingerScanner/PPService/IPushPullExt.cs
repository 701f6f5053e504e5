namespace dradavo.Desktop.FingerScanner.PPService {
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    [System.ServiceModel.ServiceContractAttribute(ConfigurationName="PPService.IPushPullExt")]
    public interface IPushPullExt {
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IPushPullExt/GetClientInfo", ReplyAction="http://tempuri.org/IPushPullExt/GetClientInfoResponse")]
        string GetClientInfo();
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IPushPullExt/GetTemplateIDs", ReplyAction="http://tempuri.org/IPushPullExt/GetTemplateIDsResponse")]
        System.Collections.Generic.List<int> GetTemplateIDs(int readerId, PushPullSyncSettings templateConfig, ref bool IsClearExistingTemplates, BioType type);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IPushPullExt/ForceSync", ReplyAction="http://tempuri.org/IPushPullExt/ForceSyncResponse")]
        bool ForceSync(int readerId);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IPushPullExt/GetTemplateIDsCount", ReplyAction="http://tempuri.org/IPushPullExt/GetTemplateIDsCountResponse")]
        int GetTemplateIDsCount(int readerId, PushPullSyncSettings templateConfig, ref bool IsClearExistingTemplates, BioType type);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IPushPullExt/GetTemplatesBioData", ReplyAction="http://tempuri.org/IPushPullExt/GetTemplatesBioDataResponse")]
        System.Collections.Generic.List<Template> GetTemplatesBioData(System.Collections.Generic.List<int> contactBioDataIDs, BioType type);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IPushPullExt/PushTemplateToDatabase", ReplyAction="http://tempuri.org/IPushPullExt/PushTemplateToDatabaseResponse")]
        PushTemplateStatusRecord PushTemplateToDatabase(Template template, byte[] templateData, int readerId);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IPushPullExt/GetAllTemplates", ReplyAction="http://tempuri.org/IPushPullExt/GetAllTemplatesResponse")]
        System.Collections.Generic.List<Template> GetAllTemplates(int readerId, PushPullSyncSettings templateConfig, ref bool IsClearExistingTemplates);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IPushPullExt/GetReaderLastSyncDate", ReplyAction="http://tempuri.org/IPushPullExt/GetReaderLastSyncDateResponse")]
        System.DateTime GetReaderLastSyncDate(int readerId);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IPushPullExt/UpdateReaderLastSyncDate", ReplyAction="http://tempuri.org/IPushPullExt/UpdateReaderLastSyncDateResponse")]
        bool UpdateReaderLastSyncDate(int readerId, Template template);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IPushPullExt/UpdateReaderTemplateTotal", ReplyAction="http://tempuri.org/IPushPullExt/UpdateReaderTemplateTotalResponse")]
        bool UpdateReaderTemplateTotal(int readerId, int total);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IPushPullExt/GetTemplatesToRemoveFromReader", ReplyAction="http://tempuri.org/IPushPullExt/GetTemplatesToRemoveFromReaderResponse")]
        System.Collections.Generic.List<Template> GetTemplatesToRemoveFromReader(int readerId);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IPushPullExt/SetTemplatesToUpdate", ReplyAction="http://tempuri.org/IPushPullExt/SetTemplatesToUpdateResponse")]
        int SetTemplatesToUpdate(System.Collections.Generic.List<Template> list, int readerid);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IPushPullExt/SetDsVersion", ReplyAction="http://tempuri.org/IPushPullExt/SetDsVersionResponse")]
        bool SetDsVersion(int readerid, string version);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IPushPullExt/GetReaderUnit", ReplyAction="http://tempuri.org/IPushPullExt/GetReaderUnitResponse")]
        ReaderUnit GetReaderUnit(int readerID);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IPushPullExt/GetUtcDateTime", ReplyAction="http://tempuri.org/IPushPullExt/GetUtcDateTimeResponse")]
        System.DateTime GetUtcDateTime();
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IPushPullExt/GetAllTemplatesWithBiotype", ReplyAction="http://tempuri.org/IPushPullExt/GetAllTemplatesWithBiotypeResponse")]
        System.Collections.Generic.List<Template> GetAllTemplatesWithBiotype(int readerId, PushPullSyncSettings templateConfig, ref bool IsClearExistingTemplates, BioType biodatatype);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IPushPullExt/GetTemplateByReaderId", ReplyAction="http://tempuri.org/IPushPullExt/GetTemplateByReaderIdResponse")]
        byte[] GetTemplateByReaderId(string templateId, int fingerIndex, BioType biodataType, int readerid);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IPushPullExt/GetTemplatesToRemoveFromReaderWithBiotype", ReplyAction="http://tempuri.org/IPushPullExt/GetTemplatesToRemoveFromReaderWithBiotypeResponse")]
        System.Collections.Generic.List<Template> GetTemplatesToRemoveFromReaderWithBiotype(int readerId, BioType biotype);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IPushPullExt/ArchiveTemplateListFromReaderWithBiotype", ReplyAction="http://tempuri.org/IPushPullExt/ArchiveTemplateListFromReaderWithBiotypeResponse")]
        int ArchiveTemplateListFromReaderWithBiotype(System.Collections.Generic.List<Template> list, int readerid, BioType biotype);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IPushPullExt/GetEmployeeRecord", ReplyAction="http://tempuri.org/IPushPullExt/GetEmployeeRecordResponse")]
        EmployeeRecord GetEmployeeRecord(string templateid);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IPushPullExt/GetDirIDs", ReplyAction="http://tempuri.org/IPushPullExt/GetDirIDsResponse")]
        System.Collections.Generic.List<int> GetDirIDs(int readerId);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IPushPullExt/GetDirTemplates", ReplyAction="http://tempuri.org/IPushPullExt/GetDirTemplatesResponse")]
        System.Collections.Generic.List<Template> GetDirTemplates(System.Collections.Generic.List<int> dirIDsList, int readerId, BioType bioType);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IPushPullExt/UpdateReader", ReplyAction="http://tempuri.org/IPushPullExt/UpdateReaderResponse")]
        void UpdateReader(bool isLogSyncDate, bool isLogSyncSuccessDate, string logSyncStatus, int readerid);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IPushPullExt/UpdateLastConfigdateReader", ReplyAction="http://tempuri.org/IPushPullExt/UpdateLastConfigdateReaderResponse")]
        void UpdateLastConfigdateReader(int readerid);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IPushPullExt/GetLastconfigDateReader", ReplyAction="http://tempuri.org/IPushPullExt/GetLastconfigDateReaderResponse")]
        System.Nullable<System.DateTime> GetLastconfigDateReader(int readerid);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IPushPullExt/GetReaderList", ReplyAction="http://tempuri.org/IPushPullExt/GetReaderListResponse")]
        System.Collections.Generic.List<string> GetReaderList(int orderby);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IPushPullExt/CrossCheck_Reader_Org_Donseedid", ReplyAction="http://tempuri.org/IPushPullExt/CrossCheck_Reader_Org_DonseedidResponse")]
        string CrossCheck_Reader_Org_Donseedid(int readerid, string donseedId);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IPushPullExt/LogSupportTicket", ReplyAction="http://tempuri.org/IPushPullExt/LogSupportTicketResponse")]
        void LogSupportTicket(string ticketId, string ticketType, string status, System.DateTime statusDate, string exceptionDomain, string exceptionMessage, string exceptionDescription);
    }
}
