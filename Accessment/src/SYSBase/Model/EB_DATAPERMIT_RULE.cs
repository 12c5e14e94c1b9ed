/*
 * Holds one data-permission rule as four string properties over private fields. IsReference=true
 * makes the DataContract serializer keep object identity, writing a shared instance once and
 * referencing it afterwards. Only the DataMember-marked properties are serialized, and subclasses
 * can override the virtual properties.
 */
namespace SYSBase.Model
{
	using System.Runtime.Serialization;
	
	///<summary>数据权限规则定义表</summary>
	[DataContract(IsReference=true)]
	public class EB_DATAPERMIT_RULE
	{
	    /// <summary>
	    /// The lengths given in the property comments are not enforced here; any string or null can
	    /// be stored.
	    /// </summary>
	    private string _eb_permit_code;
	    private string _eb_rule_text;
	    private string _eb_contralid;
	    private string _eb_rule_code;
		
		///<summary>
		///数据权限编码
		///数据类型:string(40)
		///</summary>
        [DataMember]
		public virtual string EB_PERMIT_CODE
		{
		    get{return this._eb_permit_code;}
		    set{this._eb_permit_code=value;}
			
		}
		
		///<summary>
		///规则描述
		///数据类型:string(256)
		///</summary>
        [DataMember]
		public virtual string EB_RULE_TEXT
		{
		    get{return this._eb_rule_text;}
		    set{this._eb_rule_text=value;}
			
		}
		
		///<summary>
		///控件ID
		///数据类型:string(40)
		///</summary>
        [DataMember]
		public virtual string EB_CONTRALID
		{
		    get{return this._eb_contralid;}
		    set{this._eb_contralid=value;}
			
		}
		
		///<summary>
		///权限规则编码
		///数据类型:string(40)
		///</summary>
        [DataMember]
		public virtual string EB_RULE_CODE
		{
		    get{return this._eb_rule_code;}
		    set{this._eb_rule_code=value;}
			
		}
		
	}	
}
