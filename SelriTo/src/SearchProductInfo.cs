/*
 * Plain data shapes for a payment exchange: a search result list with its count, a QR-code result,
 * an error envelope wrapping one order record, an access token and an order query. Apart from
 * recordcount, the list and the nested order_info, every property is a string, so amounts, states
 * and timestamps must be parsed by whoever reads them. No type here has logic, so any checks on
 * these values live in the code that fills or reads them.
 */
using System;
using System.Collections.Generic;
namespace SelriTo 
{
    [Serializable]
    public class wx_searchresult
    {
        public int recordcount { get; set; }
        /// <summary>
        /// recordcount is set on its own; nothing here keeps it equal to l_orderresult.Count, and
        /// the list stays null until assigned.
        /// </summary>
        public List<wx_orderresult> l_orderresult { get; set; }
    }

    [Serializable]
    public class wx_qrcoderesult
    {
        public string out_trade_no { get; set; }   //订单号
        public string qr_code { get; set; }        //生成的二维码
        public string pic_url { get; set; }        //生成的图片的路径
    }

    [Serializable]
    public class  wx_json
    {
        /// <summary>
        /// errcode is a string, so the success value noted beside it is matched as the text "0",
        /// not the number 0.
        /// </summary>
        public string errcode { get; set; }//':<错误code>, //0为正常其他为错误
        public string errmsg { get; set; } //':<错误信息>,收到错误消息描述
        /// <summary>
        /// order_info stays null until set, for example when a payload carries no order.
        /// </summary>
        public wx_json_order order_info { get; set; }
    }

    [Serializable]
    public class wx_json_order
    {
        public string ret_code { get; set; } //状态码
        public string ret_msg { get; set; }//消息
        public string input_charst { get; set; } //字符编码
        /// <summary>
        /// trade_state is text too, so its success value is likewise compared as "0".
        /// </summary>
        public string trade_state { get; set; }     //交易状态 0：成功
        public string trade_mode { get; set; }     //交易模式
        public string partner { get; set; }         //商户号
        public string bank_type { get; set; }       //银行类型
        public string bank_billno { get; set; }     //银行订单号
        /// <summary>
        /// total_fee, product_fee, transport_fee, discount and rmb_total_fee are strings with no
        /// unit or scale fixed here; parse them before any arithmetic.
        /// </summary>
        public string total_fee { get; set; }       //总金额
        public string fee_type { get; set; }       //币种
        public string transaction_id { get; set; }//微信支付订单
        public string out_trade_no { get; set; }//商家的订单号
        public string is_split { get; set; }     //是否分账，ture为分账
        public string is_refund { get; set; }    //是否退款，false为未退款，true为已退款
        public string attach { get; set; }        //原样返回自定义字段
        public string time_end { get; set; }      //销账：月月日时分秒
        public string transport_fee { get; set; }  //物流费用
        public string product_fee { get; set; }   //商品费用
        public string discount { get; set; }      //折扣
        public string rmb_total_fee { get; set; } //订单折合人民币的金额
    }

    [Serializable]
    public class wx_json_token
    {
        public string access_token { get; set; }
        /// <summary>
        /// expires_in is held as a string, so working out an expiry time means parsing it first.
        /// </summary>
        public string expires_in { get; set; }   //过期时间
    }

    [Serializable]
    public class wx_json_query
    {
        public string appid { get; set; }
        public string package { get; set; }   //储存订单信息$orderquery_json
        public string timestamp { get; set; }  //时间戳，和订单中的时间戳一样
        public string app_signature { get; set; }
        public string sign_method { get; set; }
    }
    
}
