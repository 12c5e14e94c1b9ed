namespace SelriTo.JalmeLin {
    using System;
    
    
    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("wsdl", "4.0.30319.1")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlType(AnonymousType=true)]
    public partial class mPayResponse : object, System.ComponentModel.INotifyPropertyChanged {
        
        private string mPayResultField;
        
        /// <remarks/>
        public string mPayResult {
            get {
                return this.mPayResultField;
            }
            set {
                this.mPayResultField = value;
                this.RaisePropertyChanged("mPayResult");
            }
        }
    }
    
    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("wsdl", "4.0.30319.1")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlType(AnonymousType=true)]
    public partial class CheckPayResultResponse : object, System.ComponentModel.INotifyPropertyChanged {
        
        private string checkPayResultField;
        
        /// <remarks/>
        public string checkPayResult {
            get {
                return this.checkPayResultField;
            }
            set {
                this.checkPayResultField = value;
                this.RaisePropertyChanged("checkPayResult");
            }
        }
    }
    
    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("wsdl", "4.0.30319.1")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlType(AnonymousType=true)]
    public partial class CheckPayResultByOrgDocResponse : object, System.ComponentModel.INotifyPropertyChanged {
        
        private string checkPayResultByOrgDocField;
        
        /// <remarks/>
        public string checkPayResultByOrgDoc {
            get {
                return this.checkPayResultByOrgDocField;
            }
            set {
                this.checkPayResultByOrgDocField = value;
                this.RaisePropertyChanged("checkPayResultByOrgDoc");
            }
        }
    }
}

#pragma warning restore 1591

namespace SelriTo.JalmeLin {
    using System;
    
    
    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("wsdl", "4.0.30319.1")]
    public delegate void mPayCompletedEventHandler(object sender, mPayCompletedEventArgs e);
    
    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("wsdl", "4.0.30319.1")]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    public partial class mPayCompletedEventArgs : System.ComponentModel.AsyncCompletedEventArgs {
        
        private object[] results;
        
        internal mPayCompletedEventArgs(object[] results, System.Exception exception, bool cancelled, object userState) : 
                base(exception, cancelled, userState) {
            this.results = results;
        }
        
        /// <remarks/>
        public mPayResponse Result {
            get {
                this.RaiseExceptionIfNecessary();
                return ((mPayResponse)(this.results[0]));
            }
        }
    }
    
    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("wsdl", "4.0.30319.1")]
    public delegate void CheckPayResultCompletedEventHandler(object sender, CheckPayResultCompletedEventArgs e);
    
    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("wsdl", "4.0.30319.1")]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    public partial class CheckPayResultCompletedEventArgs : System.ComponentModel.AsyncCompletedEventArgs {
        
        private object[] results;
        
        internal CheckPayResultCompletedEventArgs(object[] results, System.Exception exception, bool cancelled, object userState) : 
                base(exception, cancelled, userState) {
            this.results = results;
        }
        
        /// <remarks/>
        public CheckPayResultResponse Result {
            get {
                this.RaiseExceptionIfNecessary();
                return ((CheckPayResultResponse)(this.results[0]));
            }
        }
    }
    
    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("wsdl", "4.0.30319.1")]
    public delegate void CheckPayResultByOrgDocCompletedEventHandler(object sender, CheckPayResultByOrgDocCompletedEventArgs e);
    
    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("wsdl", "4.0.30319.1")]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    public partial class CheckPayResultByOrgDocCompletedEventArgs : System.ComponentModel.AsyncCompletedEventArgs {
        
        private object[] results;
        
        internal CheckPayResultByOrgDocCompletedEventArgs(object[] results, System.Exception exception, bool cancelled, object userState) : 
                base(exception, cancelled, userState) {
            this.results = results;
        }
        
        /// <remarks/>
        public CheckPayResultByOrgDocResponse Result {
            get {
                this.RaiseExceptionIfNecessary();
                return ((CheckPayResultByOrgDocResponse)(this.results[0]));
            }
        }
    }
}

#pragma warning restore 1591
