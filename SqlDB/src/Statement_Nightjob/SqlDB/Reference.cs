namespace Statement_Nightjob.SqlDB {
    using System.Runtime.Serialization;
    using System;
    
    
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Runtime.Serialization", "4.0.0.0")]
    [System.Runtime.Serialization.DataContractAttribute(Name="LimitInfo", Namespace="http://schemas.datacontract.org/2004/07/SqlDBOperation")]
    [System.SerializableAttribute()]
    public partial class LimitInfo : object, System.Runtime.Serialization.IExtensibleDataObject, System.ComponentModel.INotifyPropertyChanged {
        
        [System.NonSerializedAttribute()]
        private System.Runtime.Serialization.ExtensionDataObject extensionDataField;
        
        [System.Runtime.Serialization.OptionalFieldAttribute()]
        private int AllTotalRecordSumField;
        
        [System.Runtime.Serialization.OptionalFieldAttribute()]
        private Statement_Nightjob.SqlDB.dsParams[] MyArrayParamsField;
        
        [System.Runtime.Serialization.OptionalFieldAttribute()]
        private int PageIndexField;
        
        [System.Runtime.Serialization.OptionalFieldAttribute()]
        private int PageLimitField;
        
        [global::System.ComponentModel.BrowsableAttribute(false)]
        public System.Runtime.Serialization.ExtensionDataObject ExtensionData {
            get {
                return this.extensionDataField;
            }
            set {
                this.extensionDataField = value;
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public int AllTotalRecordSum {
            get {
                return this.AllTotalRecordSumField;
            }
            set {
                if ((this.AllTotalRecordSumField.Equals(value) != true)) {
                    this.AllTotalRecordSumField = value;
                    this.RaisePropertyChanged("AllTotalRecordSum");
                }
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public Statement_Nightjob.SqlDB.dsParams[] MyArrayParams {
            get {
                return this.MyArrayParamsField;
            }
            set {
                if ((object.ReferenceEquals(this.MyArrayParamsField, value) != true)) {
                    this.MyArrayParamsField = value;
                    this.RaisePropertyChanged("MyArrayParams");
                }
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public int PageIndex {
            get {
                return this.PageIndexField;
            }
            set {
                if ((this.PageIndexField.Equals(value) != true)) {
                    this.PageIndexField = value;
                    this.RaisePropertyChanged("PageIndex");
                }
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public int PageLimit {
            get {
                return this.PageLimitField;
            }
            set {
                if ((this.PageLimitField.Equals(value) != true)) {
                    this.PageLimitField = value;
                    this.RaisePropertyChanged("PageLimit");
                }
            }
        }
        
        public event System.ComponentModel.PropertyChangedEventHandler PropertyChanged;
        
        protected void RaisePropertyChanged(string propertyName) {
            System.ComponentModel.PropertyChangedEventHandler propertyChanged = this.PropertyChanged;
            if ((propertyChanged != null)) {
                propertyChanged(this, new System.ComponentModel.PropertyChangedEventArgs(propertyName));
            }
        }
    }
    
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Runtime.Serialization", "4.0.0.0")]
    [System.Runtime.Serialization.DataContractAttribute(Name="dsParams", Namespace="http://schemas.datacontract.org/2004/07/SqlDBOperation")]
    [System.SerializableAttribute()]
    public partial class dsParams : object, System.Runtime.Serialization.IExtensibleDataObject, System.ComponentModel.INotifyPropertyChanged {
        
        [System.NonSerializedAttribute()]
        private System.Runtime.Serialization.ExtensionDataObject extensionDataField;
        
        [System.Runtime.Serialization.OptionalFieldAttribute()]
        private string paramsnameField;
        
        [System.Runtime.Serialization.OptionalFieldAttribute()]
        private string paramsvalueField;
        
        [global::System.ComponentModel.BrowsableAttribute(false)]
        public System.Runtime.Serialization.ExtensionDataObject ExtensionData {
            get {
                return this.extensionDataField;
            }
            set {
                this.extensionDataField = value;
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public string paramsname {
            get {
                return this.paramsnameField;
            }
            set {
                if ((object.ReferenceEquals(this.paramsnameField, value) != true)) {
                    this.paramsnameField = value;
                    this.RaisePropertyChanged("paramsname");
                }
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public string paramsvalue {
            get {
                return this.paramsvalueField;
            }
            set {
                if ((object.ReferenceEquals(this.paramsvalueField, value) != true)) {
                    this.paramsvalueField = value;
                    this.RaisePropertyChanged("paramsvalue");
                }
            }
        }
        
        public event System.ComponentModel.PropertyChangedEventHandler PropertyChanged;
        
        protected void RaisePropertyChanged(string propertyName) {
            System.ComponentModel.PropertyChangedEventHandler propertyChanged = this.PropertyChanged;
            if ((propertyChanged != null)) {
                propertyChanged(this, new System.ComponentModel.PropertyChangedEventArgs(propertyName));
            }
        }
    }
}

[System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
[System.ServiceModel.ServiceContractAttribute(ConfigurationName="SqlDB.ISqlDB")]
public interface ISqlDB {
    
    [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/ISqlDB/GetXmlTable", ReplyAction="http://tempuri.org/ISqlDB/GetXmlTableResponse")]
    System.Data.DataTable GetXmlTable(string sqlstring, Statement_Nightjob.SqlDB.dsParams[] l_dp, Statement_Nightjob.SqlDB.LimitInfo limit, string imsbranch, out string strxml);
}

[System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
public interface ISqlDBChannel : ISqlDB, System.ServiceModel.IClientChannel {
}

[System.Diagnostics.DebuggerStepThroughAttribute()]
[System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
public partial class SqlDBClient : System.ServiceModel.ClientBase<ISqlDB>, ISqlDB {
    
    public SqlDBClient() {
    }
    
    public SqlDBClient(string endpointConfigurationName) : 
            base(endpointConfigurationName) {
    }
    
    public SqlDBClient(string endpointConfigurationName, string remoteAddress) : 
            base(endpointConfigurationName, remoteAddress) {
    }
    
    public SqlDBClient(string endpointConfigurationName, System.ServiceModel.EndpointAddress remoteAddress) : 
            base(endpointConfigurationName, remoteAddress) {
    }
    
    public SqlDBClient(System.ServiceModel.Channels.Binding binding, System.ServiceModel.EndpointAddress remoteAddress) : 
            base(binding, remoteAddress) {
    }
    
    public System.Data.DataTable GetXmlTable(string sqlstring, Statement_Nightjob.SqlDB.dsParams[] l_dp, Statement_Nightjob.SqlDB.LimitInfo limit, string imsbranch, out string strxml) {
        return base.Channel.GetXmlTable(sqlstring, l_dp, limit, imsbranch, out strxml);
    }
}
