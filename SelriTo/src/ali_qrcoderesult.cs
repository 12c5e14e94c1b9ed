/*
 * Holds what an ali precreate returns: out_trade_no, qr_code and pic_url, each a plain string
 * property. Because the type is [Serializable], binary serialization stores its private fields, so
 * renaming them changes the stored shape.
 */
using System;

namespace SelriTo
{
    //支付宝预下单返回结果
    [Serializable]
    public class ali_qrcoderesult
    {
        private string _out_trade_no;
        public string out_trade_no
        {
            get { return _out_trade_no; }
            set { _out_trade_no = value; }
        }


        private string _qr_code;
        public string qr_code
        {
            get { return _qr_code; }
            set { _qr_code = value; }
        }


        private string _pic_url;
        public string pic_url
        {
            get { return _pic_url; }
            set { _pic_url = value; }
        }        
    }    
}
