namespace dradavo.Desktop.FingerScanner.TimelogService {
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    [System.ServiceModel.ServiceContractAttribute(ConfigurationName="TimelogService.IServiceMain")]
    public interface IServiceMain {
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IServiceMain/InsertTimelogDWP2", ReplyAction="http://tempuri.org/IServiceMain/InsertTimelogDWP2Response")]
        int InsertTimelogDWP2();
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IServiceMain/UploadTimelog", ReplyAction="http://tempuri.org/IServiceMain/UploadTimelogResponse")]
        TimelogResult UploadTimelog(string log_name, string log);
    }
}
