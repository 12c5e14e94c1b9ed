namespace SelriTo.melviren_service {
    using System;
    
    
    [System.ServiceModel.ServiceContractAttribute(Namespace="http://mall.example/soap/ReqApi", ConfigurationName="melviren_service.ReqApiPortType")]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    public interface ReqApiPortType {
        
        // CODEGEN:generating message contract since the wrapper name (ReqApi) of message ReqApiRequest does not match the default value (ReqApi)
        [System.ServiceModel.OperationContractAttribute(Action="http://mall.example/ssl_interface/pay_cashier.php/ReqApi", ReplyAction="*")]
        [System.ServiceModel.XmlSerializerFormatAttribute(Style=System.ServiceModel.OperationFormatStyle.Rpc, SupportFaults=true, Use=System.ServiceModel.OperationFormatUse.Encoded)]
        SelriTo.melviren_service.ReqApiResponse ReqApi(SelriTo.melviren_service.ReqApiRequest request);
    }
}
