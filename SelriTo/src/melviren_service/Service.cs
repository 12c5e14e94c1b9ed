namespace SelriTo.melviren_service {
    using System.Diagnostics;
    
    
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    [System.ServiceModel.MessageContractAttribute(WrapperName="ReqApi", WrapperNamespace="", IsWrapped=true)]
    [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
    public class ReqApiRequest {
        
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="", Order=0)]
        public string req_type;
        
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="", Order=1)]
        public string req_param;
        
        public ReqApiRequest() {
        }
        
        public ReqApiRequest(string req_type, string req_param) {
            this.req_type = req_type;
            this.req_param = req_param;
        }
    }

    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    [System.ServiceModel.MessageContractAttribute(WrapperName="ReqApiResponse", WrapperNamespace="", IsWrapped=true)]
    [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
    public class ReqApiResponse {
        
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="", Order=0)]
        public string @return;
        
        public ReqApiResponse() {
        }
        
        public ReqApiResponse(string @return) {
            this.@return = @return;
        }
    }

    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    public class ReqApiPortTypeClient : System.ServiceModel.ClientBase<ReqApiPortType>, ReqApiPortType {

        public ReqApiPortTypeClient() {
        }
        
        public ReqApiPortTypeClient(string endpointConfigurationName) : 
                base(endpointConfigurationName) {
        }
        
        public ReqApiPortTypeClient(string endpointConfigurationName, string remoteAddress) : 
                base(endpointConfigurationName, remoteAddress) {
        }
        
        public ReqApiPortTypeClient(string endpointConfigurationName, System.ServiceModel.EndpointAddress remoteAddress) : 
                base(endpointConfigurationName, remoteAddress) {
        }
        
        public ReqApiPortTypeClient(System.ServiceModel.Channels.Binding binding, System.ServiceModel.EndpointAddress remoteAddress) : 
                base(binding, remoteAddress) {
        }
        
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        SelriTo.melviren_service.ReqApiResponse SelriTo.melviren_service.ReqApiPortType.ReqApi(SelriTo.melviren_service.ReqApiRequest request) {
            return base.Channel.ReqApi(request);
        }
        
        public string ReqApi(string req_type, string req_param) {
            SelriTo.melviren_service.ReqApiRequest inValue = new SelriTo.melviren_service.ReqApiRequest();
            inValue.req_type = req_type;
            inValue.req_param = req_param;
            SelriTo.melviren_service.ReqApiResponse retVal = ((SelriTo.melviren_service.ReqApiPortType)(this)).ReqApi(inValue);
            return retVal.@return;
        }
    }


}
