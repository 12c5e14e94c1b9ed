/*
 * Data contract for one condition-detail record whose members are all strings, exposed to
 * DataContract serialization through the DataMember attributes.
 */
using System.Runtime.Serialization;
namespace Model {
    /// <summary>
    /// IsReference = true keeps object identity, so an instance reached twice in one graph is
    /// written once and referred to by id.
    /// </summary>
    [DataContract(IsReference = true)]
    public class EB_CONDITION_DETAIL
	{
        [DataMember]
		public virtual string EB_ID {get;set;}
        [DataMember]
		public virtual string EB_NAME {get;set;}
        [DataMember]
		public virtual string EB_PARENT_ID {get;set;}
        [DataMember]
		public virtual string EB_TYPE {get;set;}
        [DataMember]
		public virtual string EB_FIELD {get;set;}
        [DataMember]
		public virtual string EB_VALUE {get;set;}
        [DataMember]
		public virtual string EB_TREM {get;set;}
        [DataMember]
		public virtual string EB_LOGIC {get;set;}
        [DataMember]
		public virtual string EB_ATTTYPE {get;set;}
        [DataMember]
		public virtual string EB_CONDITION_ID {get;set;}
	
	}
		

}
