/*
 * Four plain response holders, each keeping its values in private fields exposed through get/set
 * properties with no validation, conversion or defaults of their own. The status field on each is
 * an int whose documented success value is 0, the same value a new instance starts with. So a
 * status that was never assigned reads as success. The other fields start as null. Every class
 * carries status and msg; the others add order_sn, buyer_email, imgUrl, order_type and total_fee
 * as the reply requires.
 */
using System.Web;
using System.Security.Cryptography;
using Corelib;
using System.Web.Script.Serialization;
using System.Data.OleDb;
using System.Data.SqlClient;
using System.Web.Configuration;
using System.Runtime.Remoting.Services;
using Aop.Api.Response;
using System.Net.Security;
using System.Security.Cryptography.X509Certificates;

namespace SelriTo.CALVIFEN
{
    /// <summary>
    /// Reply to a request for a payment QR code: status and msg, plus the order number and the
    /// address of the code image to show.
    /// </summary>
    public class createPaymentQrcodeRsp
    {
        /// <summary>
        /// 处理状态：0：成功
        /// </summary>
        private int _status;

        /// <summary>
        /// 提示消息
        /// </summary>
        private string _msg;

        /// <summary>
        /// 网速售单号
        /// </summary>
        private string _order_sn;

        /// <summary>
        /// 二维码图片地址
        /// </summary>
        private string _imgUrl;

        /// <summary>
        /// Check this value rather than msg, since 0 alone marks success, and a fresh object
        /// already holds 0 before anything is assigned.
        /// </summary>
        public int status
        {
            get { return _status; }
            set { _status = value; }
        }

        public string msg
        {
            get { return _msg; }
            set { _msg = value; }
        }

        public string order_sn
        {
            get { return _order_sn; }
            set { _order_sn = value; }
        }

        public string imgUrl
        {
            get { return _imgUrl; }
            set { _imgUrl = value; }
        }
    }

    /// <summary>
    /// Reply to a scan of the QR code: same status and msg, plus the order number and the buyer
    /// account that scanned it.
    /// </summary>
    public class scanQrcodeRsp
    {
        /// <summary>
        /// 处理状态：0：成功
        /// </summary>
        private int _status;

        /// <summary>
        /// 提示消息
        /// </summary>
        private string _msg;

        /// <summary>
        /// 网速售单号
        /// </summary>
        private string _order_sn;

        /// <summary>
        /// 买家账号
        /// </summary>
        private string _buyer_email;

        public int status
        {
            get { return _status; }
            set { _status = value; }
        }

        public string msg
        {
            get { return _msg; }
            set { _msg = value; }
        }

        public string order_sn
        {
            get { return _order_sn; }
            set { _order_sn = value; }
        }

        public string buyer_email
        {
            get { return _buyer_email; }
            set { _buyer_email = value; }
        }
    }

    /// <summary>
    /// 订单查询响应对象
    /// </summary>
    public class queryOrderRep
    {
        /// <summary>
        /// 处理状态：0：成功
        /// </summary>
        private int _status;

        /// <summary>
        /// 提示消息
        /// </summary>
        private string _msg;

        /// <summary>
        /// 买家账号
        /// </summary>
        private string _buyer_email;

        /// <summary>
        /// 网速售单号
        /// </summary>
        private string _order_sn;

        /// <summary>
        /// 订单类型
        /// </summary>
        private string _order_type;

        /// <summary>
        /// 订单金额
        /// </summary>
        private string _total_fee;

        /// <summary>
        /// Amounts here are strings (total_fee), so callers must parse them; nothing in this class
        /// checks their format.
        /// </summary>
        public int status
        {
            get { return _status; }
            set { _status = value; }
        }

        public string msg
        {
            get { return _msg; }
            set { _msg = value; }
        }

        public string buyer_email
        {
            get { return _buyer_email; }
            set { _buyer_email = value; }
        }

        public string order_sn
        {
            get { return _order_sn; }
            set { _order_sn = value; }
        }

        public string order_type
        {
            get { return _order_type; }
            set { _order_type = value; }
        }

        public string total_fee
        {
            get { return _total_fee; }
            set { _total_fee = value; }
        }
    }

    /// <summary>
    /// Cancel reply with only status and msg, so a caller learns nothing beyond success or failure
    /// and the message text.
    /// </summary>
    public class qrcodeOrderCancleRsp
    {
        /// <summary>
        /// 处理状态：0：成功
        /// </summary>
        private int _status;

        /// <summary>
        /// 提示消息
        /// </summary>
        private string _msg;

        public int status
        {
            get { return _status; }
            set { _status = value; }
        }

        public string msg
        {
            get { return _msg; }
            set { _msg = value; }
        }
    }
}
