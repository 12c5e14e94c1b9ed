/*
 * Data contract for a saved pickup condition; IsReference = true makes the serializer keep object
 * identity, so a shared instance is written once and then referenced.
 */
using System.Runtime.Serialization;
namespace Model {
    [DataContract(IsReference = true)]
    public class EB_CONDITION
	{
        [DataMember]
		public virtual string EB_ID {get;set;}
        [DataMember]
		public virtual string EB_MODULE {get;set;}
        [DataMember]
		public virtual string EB_JSON {get;set;}
        [DataMember]
		public virtual string EB_ISDEFAULT {get;set;}
        [DataMember]
		public virtual string EB_ISDATARULE {get;set;}
        [DataMember]
		public virtual string EB_LASTMODIFYBY {get;set;}
	}
}
