/*
 * Holds response values as string properties: a base class carries an error code and message, and
 * three subclasses each add a single identifier, outno or orderid; nothing here parses or checks
 * them.
 */
using System;

namespace SelriTo.MeiTuan
{
    public class Rsp_base
    {
        private String _err_code;//错误码
        private String _err_str;//错误信息

        public string err_code
        {
            get { return _err_code; }
            set { _err_code = value; }
        }

        public string err_str
        {
            get { return _err_str; }
            set { _err_str = value; }
        }
    }


    

    /// <summary>
    /// Adds outno to the inherited error fields, while orderQueryRsp and orderRefundRsp add orderid
    /// instead.
    /// </summary>
    public class micropayRsp : Rsp_base
    {
        private String _outno;

        public string outno
        {
            get { return _outno; }
            set { _outno = value; }
        }
    }

    public class detail
    {
    }

    public class orderQueryRsp : Rsp_base
    {
        private String _orderid;

        public string orderid
        {
            get { return _orderid; }
            set { _orderid = value; }
        }
    }
    public class orderRefundRsp : Rsp_base
    {
        private String _orderid;

        public string orderid
        {
            get { return _orderid; }
            set { _orderid = value; }
        }
    }
}
