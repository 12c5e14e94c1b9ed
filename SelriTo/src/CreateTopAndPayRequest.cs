/*
 * Plain data classes: two request envelopes, each pairing a RequestHeader with its own parameter
 * object, and a result holder whose four values are all strings.
 */
using System;
using System.Web.Script.Serialization;
namespace SelriTo
{
    [Serializable]
    public class PrecreateRequest
    {
        public RequestHeader Header { get; set; }
        public precreate_param RequestParam { get; set; }
    }

  
    [Serializable]
    public class precreate_result
    {
        public string OutID { get; set; }
        public string QRCode { get; set; }
        public string PicUrl { get; set; }
        public string ExtResult { get; set; }
    }
	[Serializable]
    public class CreateAndPayRequest
    {
        public RequestHeader Header { get; set; }
        public createandpay_param RequestParam { get; set; }
    }
}
