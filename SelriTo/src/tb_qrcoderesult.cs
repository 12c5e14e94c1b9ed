/*
 * Holds qrcode, out_id and picurl strings. Its property names differ from those of
 * ali_qrcoderesult, and the two share no base type, so code handling both must map them
 * separately.
 */
using System;

namespace SelriTo
{
    [Serializable]
    public class tb_qrcoderesult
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

        private string _picurl;
        public string picurl
        {
            get { return _picurl; }
            set { _picurl = value; }
        }
    }
}
