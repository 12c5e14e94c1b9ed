/*
 * Response header kept in public fields; a new instance starts with ErrorCode "100" and empty
 * strings rather than nulls.
 */
using System;
namespace SelriTo
{
    [Serializable]
    public class ResponseHeader
    {
        public string ErrorCode = "100";
        public string ErrorMSG = "";
        public string ResObj = "";
        public string CRC = "";
        public string Alert = "";
        public string PostObj = "";
        public string ResDateTime = "";
    }
}
