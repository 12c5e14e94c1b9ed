/*
 * WCF contract of two operations: UpData takes bytes and a License string and returns bool;
 * CheckTime returns a string.
 */
namespace LicenseCheck.DBService {
    [System.ServiceModel.ServiceContractAttribute(ConfigurationName="DBService.ITT_Check_V2")]
    public interface ITT_Check_V2 {
        
        [System.ServiceModel.OperationContractAttribute()]
        bool UpData(byte[] bytes, string License);
        
        [System.ServiceModel.OperationContractAttribute()]
        string CheckTime();
    }
}
