/*
 * Plain data holder pairing a success flag with an error code and message.
 */
namespace SelriTo.YiZhiFu
{
    public class Rsp_base
    {
        public bool success { get; set; }
        public string errorCode { get; set; }
        public string errorMsg { get; set; }
    }
}
