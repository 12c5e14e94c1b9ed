/*
 * Serializable result holding a QR code string, an order number and a picture URL, each as a plain
 * string property.
 */
using System;

namespace SelriTo
{
    [Serializable]
    public class melviren_qrcoderesult
    {
        private string _qrcode;
        public string qrcode
        {
            get { return _qrcode; }
            set { _qrcode = value; }
        }
        private string _out_id;
        public string out_id
        {
            get { return _out_id; }
            set { _out_id = value; }
        }
        /// <summary>
        /// picurl and qrcode are independent here; setting one never fills the other.
        /// </summary>
        private string _picurl;
        public string picurl
        {
            get { return _picurl; }
            set { _picurl = value; }
        }
    }
}
