/*
 * Data contract carrying one XF_MALLID string, serialized with reference preservation.
 */
using System.Runtime.Serialization;
namespace Model {
    [DataContract(IsReference = true)]
    public class XF_BSMALLID
	{
        [DataMember]
		public virtual string XF_MALLID {get;set;}
	}
}
