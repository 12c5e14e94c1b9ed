/*
 * Plain serializable data holders for payment-related records: order and refund results for the
 * WeChat and Baidu wallet channels, a request header, and the input and output shapes of precreate
 * and create-and-pay calls. Every value is a string kept in a private field behind a get/set pair
 * that neither converts nor checks it, so fields never set read back as null. The two response
 * classes each create their Header when constructed and leave Result null until a caller assigns
 * it. Amount, date and status text passes through unchanged, so callers must parse it themselves.
 */
using System;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Security.Cryptography;
using Newtonsoft.Json;
using Aop.Api;
using System.Management;
using Top.Api;
using Top.Api.Request;
using Top.Api.Response;
using System.ServiceModel;
using System.ServiceModel.Description;
using System.Xml.Serialization;
namespace SelriTo
{
    /// <summary>
    /// Holds one WeChat Pay transaction, either a sale or a refund. Sale rows use trade_no and
    /// out_trade_no, and refund rows add refund_id and out_refund_no. The class has no constructor
    /// logic, so a new instance has every field null.
    /// </summary>
    [Serializable]
    public class wx_orderresult
    {
        /// <summary>
        /// The openid property reads and writes this field, so it holds the user's openid despite
        /// its name. Renaming it would change what the binary [Serializable] formatter writes.
        /// </summary>
        private String transid;
        /// <summary>
        /// Per the property comment this amount is in fen, so the string "1250" means 12.50 in the
        /// fee_type currency. Nothing here converts or validates it.
        /// </summary>
        private String _total_fee;
        private String _fee_type;
        private String _couponfee;
        private String _actualfee;
        private String _trade_no;
        private String _out_trade_no;
        private String _refund_id;
        private String _out_refund_no;
        /// <summary>
        /// The valid values appear only in the property comment. Any string can be stored, so
        /// callers that branch on txtype must handle unexpected values themselves.
        /// </summary>
        private String _txtype;
        private String _status;
        private String _txdate;
        private String _officialdate;

        /// <summary>
        /// 微信用户 openid
        /// </summary>
        public String openid { get { return transid; } set { transid = value; } }
        /// <summary>
        /// 订单总金额，单位为“分”。                                          
        /// </summary>
        public String total_fee { get { return _total_fee; } set { _total_fee = value; } }
        /// <summary>
        /// 货币类型，符合ISO 4217标准的三位字母代码，默认人民币为：CNY
        /// </summary>
        public String fee_type { get { return _fee_type; } set { _fee_type = value; } }
        /// <summary>
        /// “代金券”金额
        /// </summary>
        public String couponfee { get { return _couponfee; } set { _couponfee = value; } }
        /// <summary>
        /// 实付金额
        /// </summary>
        public String actualfee { get { return _actualfee; } set { _actualfee = value; } }

        /// <summary>
        /// 微信支付生成的订单号码
        /// </summary>
        public String trade_no { get { return _trade_no; } set { _trade_no = value; } }

        /// <summary>
        /// 商户系统的订单号
        /// </summary>
        public String out_trade_no { get { return _out_trade_no; } set { _out_trade_no = value; } }
        /// <summary>
        ///微信退单号码
        /// </summary>
        public String refund_id { get { return _refund_id; } set { _refund_id = value; } }
        /// <summary>
        /// 第三方平台的退款订单ID
        /// </summary>
        public String out_refund_no { get { return _out_refund_no; } set { _out_refund_no = value; } }
        /// <summary>
        /// TXTYPE=”SALE”  
        ///TXTYPE=”REFUND” 
        ///TXTYPE=”CANCEL”
         ///TXTYPE=”VOID” 
        /// </summary>
        public String txtype { get { return _txtype; } set { _txtype = value; } }
      
        /// <summary>
        /// 支付的状态
        /// </summary>
        public String status { get { return _status; } set { _status = value; } }
        /// <summary>
        /// 支付的时间
        /// </summary>
        public String txdate { get { return _txdate; } set { _txdate = value; } }
        /// <summary>
        /// 账单的日期
        /// </summary>
        public String officialdate { get { return _officialdate; } set { _officialdate = value; } }

    }

    /// <summary>
    /// Holds one Baidu wallet transaction with the same role as wx_orderresult, but its field names
    /// differ: out_id matches out_trade_no, and the refund_* pair matches refund_id and
    /// out_refund_no. Code that handles both channels must map fields by meaning, not by name.
    /// </summary>
    [Serializable]
    public class baidu_orderresult
    {
        private String _total_fee;
        private String _coupon_fee;
        private String _actual_fee;
        private String _fee_type;
        private String _trade_no;
        private String _out_id;
        /// <summary>
        /// This and refund_out_id are only meaningful on refund rows. On a sale row they stay null
        /// unless a caller sets them.
        /// </summary>
        private String _refund_trade_no;
        private String _refund_out_id;
        /// <summary>
        /// This is free text like the WeChat txtype, and the listed SALE, REFUND, CANCEL and VOID
        /// values are not enforced.
        /// </summary>
        private String _txtype;
        private String _status;
        private String _txdate;
        private String _officialdate;

        /// <summary>
        /// 总订单金额
        /// </summary>
        public String total_fee { get { return _total_fee; } set { _total_fee = value; } }
        /// <summary>
        /// 坐扣金额
        /// </summary>
        public String coupon_fee { get { return _coupon_fee; } set { _coupon_fee = value; } }
        /// <summary>
        /// 实收金额         
        /// </summary>
        public String actual_fee { get { return _actual_fee; } set { _actual_fee = value; } }
        /// <summary>
        /// 百度钱包返回的交易币种
        /// </summary>
        public String fee_type { get { return _fee_type; } set { _fee_type = value; } }

        /// <summary>
        /// 下单时 百度钱包返回的订单id
        /// </summary>
        public String trade_no { get { return _trade_no; } set { _trade_no = value; } }
        /// <summary>
        /// 商户系统的订单
        /// </summary>
        public String out_id { get { return _out_id; } set { _out_id = value; } }
        /// <summary>
        /// 退款时 百度钱包返回的订单id
        /// </summary>
        public String refund_trade_no { get { return _refund_trade_no; } set { _refund_trade_no = value; } }
        /// <summary>
        /// 商户系统的退款交易号
        /// </summary>
        public String refund_out_id { get { return _refund_out_id; } set { _refund_out_id = value; } }
        /// <summary>
        /// TXTYPE=”SALE”  
        ///TXTYPE=”REFUND” 
        ///TXTYPE=”CANCEL”
         ///TXTYPE=”VOID” 
        /// </summary>
        public String txtype { get { return _txtype; } set { _txtype = value; } }
      
        /// <summary>
        /// 支付的状态
        /// </summary>
        public String status { get { return _status; } set { _status = value; } }
        /// <summary>
        /// 支付的时间
        /// </summary>
        public String txdate { get { return _txdate; } set { _txdate = value; } }
        /// <summary>
        /// 账单的日期
        /// </summary>
        public String officialdate { get { return _officialdate; } set { _officialdate = value; } }

    }


    /// <summary>
    /// Identifies the mall, store, till and cashier that send a request, along with credentials and
    /// options. Every field starts null except TerminalType, which defaults to "0". Per its
    /// comment, "0" is PC, "1" is iOS, "2" is Android and "3" is a pad.
    /// </summary>
    [Serializable]
    public class RequestHeader
    {
        private String txdate;
        private String mallid;
        private String storecode;
        private String bsstorecode;
        private String tillid;
        private String cashierno;
        private String crc;
        private String type;
        private String key;
        private String accountmode;
        private String sellerid;
        private String token;
        private String errlanguage;
        private String extparam;


        /// <summary>
        /// TXDate is kept as text, and no date format is checked.
        /// </summary>
        public String TXDate { get { return txdate; } set { txdate = value; } }
        public String MallID { get { return mallid; } set { mallid = value; } }
        public String StoreCode { get { return storecode; } set { storecode = value; } }
        public String BSStoreCode { get { return bsstorecode; } set { bsstorecode = value; } }
        public String TillID { get { return tillid; } set { tillid = value; } }
        public String CashierNO { get { return cashierno; } set { cashierno = value; } }
        public String CRC { get { return crc; } set { crc = value; } }
        public String Type { get { return type; } set { type = value; } }
        public String Key { get { return key; } set { key = value; } }
        public String AccountMode { get { return accountmode; } set { accountmode = value; } }
        public String SellerID { get { return sellerid; } set { sellerid = value; } }
        public String Token { get { return token; } set { token = value; } }
        public String ErrLanguage { get { return errlanguage; } set { errlanguage = value; } }
        public String ExtParam { get { return extparam; } set { extparam = value; } }

        //0   PC 端
        //1   ios 手机
        //2   android 手机
        //3   PAD pad
        public String TerminalType = "0";
    }


    /// <summary>
    /// Pairs a precreate_result with a ResponseHeader. Header is created when the response is
    /// built, so a new instance has a non-null Header but a null Result until one is assigned.
    /// </summary>
    [Serializable]
    public class PrecreateResponse  
    {
        private precreate_result result;
        public precreate_result Result { get { return result; } set { result = value; } }
        /// <summary>
        /// This is a public field rather than a property. Assigning null here removes the default
        /// header that the initializer provides.
        /// </summary>
        public ResponseHeader Header = new ResponseHeader();
    }

    /// <summary>
    /// Carries the inputs for a precreate call: the merchant order id, the amount, a subject and
    /// extra parameters.
    /// </summary>
    [Serializable]
    public class precreate_param
    {

        private String outid;
        private String totalfee;
        private String subject;
        private String extparam;

        /// <summary>
        /// The amount set through TotalFee is in fen, per its comment, so 9.90 must be passed as
        /// "990". No conversion happens here.
        /// </summary>
        public String OutID { get { return outid; } set { outid = value; } }
        /// <summary>
        /// 单位是 分
        /// </summary>
        public String TotalFee { get { return totalfee; } set { totalfee = value; } }
        public String Subject { get { return subject; } set { subject = value; } }
        public String ExtParam { get { return extparam; } set { extparam = value; } }

    }

    /// <summary>
    /// Has the same shape as PrecreateResponse but carries an OrderResult instead of a
    /// precreate_result.
    /// </summary>
    [Serializable]
    public class CreateAndPayResponse  
    {
        private OrderResult result;
        public OrderResult Result { get { return result; } set { result = value; } }
        /// <summary>
        /// The header is created eagerly here as well, so only Result needs assigning before the
        /// response is returned.
        /// </summary>
        public ResponseHeader Header = new ResponseHeader();
    }

}
