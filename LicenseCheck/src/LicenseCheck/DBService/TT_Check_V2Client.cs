using System.CodeDom.Compiler;
using System.ComponentModel;
using System.Diagnostics;
using System.ServiceModel;
using System.ServiceModel.Channels;

namespace LicenseCheck.DBService {
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    public class TT_Check_V2Client : System.ServiceModel.ClientBase<LicenseCheck.DBService.ITT_Check_V2>, LicenseCheck.DBService.ITT_Check_V2 {
        
        public TT_Check_V2Client() {
        }
        
        public TT_Check_V2Client(string endpointConfigurationName) : 
                base(endpointConfigurationName) {
        }
        
        public TT_Check_V2Client(string endpointConfigurationName, string remoteAddress) : 
                base(endpointConfigurationName, remoteAddress) {
        }
        
        public TT_Check_V2Client(string endpointConfigurationName, System.ServiceModel.EndpointAddress remoteAddress) : 
                base(endpointConfigurationName, remoteAddress) {
        }
        
        public TT_Check_V2Client(System.ServiceModel.Channels.Binding binding, System.ServiceModel.EndpointAddress remoteAddress) : 
                base(binding, remoteAddress) {
        }
        
        public bool UpData(byte[] bytes, string License) {
            return base.Channel.UpData(bytes,License);
        }
        
        public string CheckTime() {
            return base.Channel.CheckTime();
        }
    }
}
