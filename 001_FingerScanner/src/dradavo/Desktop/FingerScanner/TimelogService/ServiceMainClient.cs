namespace dradavo.Desktop.FingerScanner.TimelogService {
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    public class ServiceMainClient : System.ServiceModel.ClientBase<IServiceMain>, IServiceMain {

        public ServiceMainClient() {
        }

        public ServiceMainClient(string endpointConfigurationName) :
                base(endpointConfigurationName) {
        }

        public ServiceMainClient(string endpointConfigurationName, string remoteAddress) :
                base(endpointConfigurationName, remoteAddress) {
        }

        public ServiceMainClient(string endpointConfigurationName, System.ServiceModel.EndpointAddress remoteAddress) :
                base(endpointConfigurationName, remoteAddress) {
        }

        public ServiceMainClient(System.ServiceModel.Channels.Binding binding, System.ServiceModel.EndpointAddress remoteAddress) :
                base(binding, remoteAddress) {
        }

        public int InsertTimelogDWP2() {
            return base.Channel.InsertTimelogDWP2();
        }

        public TimelogResult UploadTimelog(string log_name, string log) {
            return base.Channel.UploadTimelog(log_name, log);
        }
    }
}
