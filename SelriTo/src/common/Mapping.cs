/*
 * Translates a payment-type code such as "WX" or "BAIDU" into the order table, column names, error
 * flag, stop flag and seller table used for that code. The constructor keeps the code in Type, and
 * each method is a switch on it with no other shared state. Type is not checked up front, so an
 * unknown code surfaces only when a method is called. Every method except SN then throws an
 * Exception with the same fixed message. The methods accept different sets of codes, so a code
 * that works in one method can throw in another.
 */
using System;

namespace SelriTo.common
{
    /// <summary>
    /// 映射表结果获取
    /// </summary>
    class Mapping
    {
        /// <summary>
        /// Set once by the constructor and read by every method. String switches compare exactly,
        /// so "wx" matches no case.
        /// </summary>
        string Type;
        /// <summary>
        /// Any string is accepted here, including null. A null Type falls to each switch's default,
        /// so every method but SN throws.
        /// </summary>
        public Mapping(string type)
        {
            Type = type;
        }

        /// <summary>
        /// 数据表
        /// </summary>
        /// <returns></returns>
        public string TABLE()
        {
            // Stacked case labels with no body fall through to the next return. That is how DJ_ALI
            // and DJ_WX share EB_ORDER_DJ, the three FY codes share EB_ORDER_FY, and both CU codes
            // share EB_ORDER_CU. The DLB, WS, HM, SYRINIX, ZXYH and SPRS codes each get their own
            // table.
            switch (Type)
            {
                case "TB":
                    return "EB_ORDER_TB";
                case "ALI":
                    return "EB_ORDER_ALI";
                case "ALI_20":
                    return "EB_ORDER_ALI_20";
                case "ALI_OS":
                    return "EB_ORDER_ALI_OVERSEA";
                case "WX":
                    return "EB_ORDER_WX";
                case "WX_OS":
                    return "EB_ORDER_WX_OVERSEA";
                case "BAIDU":
                    return "EB_ORDER_BAIDU";
                case "MELVIREN":
                    return "EB_ORDER_MELVIREN";
                case "CALVIFEN":
                    return "EB_ORDER_CALVIFEN";
                case "YD":
                    return "EB_ORDER_YD";
                case "ZX":
                    return "EB_ORDER_ZX";
                case "DJ_ALI":
                case "DJ_WX":
                    return "EB_ORDER_DJ";
                case "FY_ALI":
                case "FY_WX":
                case "FY_CX":
                    return "EB_ORDER_FY";
                case "MT":
                    return "EB_ORDER_MT";
                case "YZF":
                    return "EB_ORDER_YZF";
                case "DLB_WX":
                    return "EB_ORDER_DLB_WX";
                case "DLB_ZFB":
                    return "EB_ORDER_DLB_ZFB";
                case "MJ20Q":
                    return "EB_ORDER_MJ20Q";
                case "MJ20":
                    return "EB_ORDER_MJ20";
                case "JD":
                    return "EB_ORDER_JD";
                case "CU_WX":
                case "CU_ALI":
                    return "EB_ORDER_CU";
                case "WS_WX":
                    return "EB_ORDER_WS_WX";
                case "WS_ZFB":
                    return "EB_ORDER_WS_ZFB";
                case "HM_WX":
                    return "EB_ORDER_HM_WX";
                case "HM_ZFB":
                    return "EB_ORDER_HM_ZFB";
                case "SYRINIX_WX":
                    return "EB_ORDER_SYRINIX_WX";
                case "SYRINIX_ZFB":
                    return "EB_ORDER_SYRINIX_ZFB";
                case "SYRINIX_BDQB":
                    return "EB_ORDER_SYRINIX_BDQB";
                case "ZXYH_WX":
                    return "EB_ORDER_ZXYH_WX";
                case "ZXYH_ZFB":
                    return "EB_ORDER_ZXYH_ZFB";
                case "SPRS_WX":
                    return "EB_ORDER_SPRS_WX";
                case "SPRS_ZFB":
                    return "EB_ORDER_SPRS_ZFB";

                // The code "HM" is not listed here, although TotalFee, OutID and TradeNO accept
                // it. So Mapping("HM").TABLE() throws while Mapping("HM").TotalFee() returns
                // "AMOUNT". A new code must be added to every switch that should accept it;
                // leaving it out of one makes only that method throw.
                default:
                    throw new Exception("支付类型不正确");
            }
        }

        /// <summary>
        /// 总金额
        /// </summary>
        /// <returns></returns>
        public string TotalFee()
        {
            // Only ALI, ALI_20, ALI_OS, WX, WX_OS and BAIDU keep the amount in TOTAL_FEE. Every
            // other accepted code, including "HM", uses AMOUNT.
            switch (Type)
            {
                case "TB":
                case "MELVIREN":
                case "CALVIFEN":
                case "YD":
                case "ZX":
                case "DJ_WX":
                case "DJ_ALI":
                case "FY_WX":
                case "FY_ALI":
                case "FY_CX":
                case "MT":
                case "YZF":
                case "DLB_WX":
                case "DLB_ZFB":
                case "WS_WX":
                case "WS_ZFB":
                case "SYRINIX_WX":
                case "SYRINIX_ZFB":
                case "SYRINIX_BDQB":
                case "MJ20":
                case "MJ20Q":
                case "JD":
                case "CU_ALI":
                case "CU_WX":
                case "HM":
                case "SPRS_WX":
                case "SPRS_ZFB":
                case "HM_WX":
                case "HM_ZFB":
                case "ZXYH_WX":
                case "ZXYH_ZFB":
                    return "AMOUNT";
                case "ALI":
                case "WX":
                case "ALI_OS":
                case "WX_OS":
                case "BAIDU":
                case "ALI_20":
                    return "TOTAL_FEE";

                default:
                    throw new Exception("支付类型不正确");
            }
        }

        /// <summary>
        /// 外部ID
        /// </summary>
        /// <returns></returns>
        public string OutID()
        {
            // BAIDU sits with the AMOUNT codes here and returns OUT_ID, even though TotalFee gives
            // it TOTAL_FEE. Only the five ALI and WX codes use OUT_TRADE_NO.
            switch (Type)
            {
                case "TB":
                case "BAIDU":
                case "MELVIREN":
                case "CALVIFEN":
                case "YD":
                case "ZX":
                case "DJ_WX":
                case "DJ_ALI":
                case "FY_WX":
                case "FY_ALI":
                case "FY_CX":
                case "MT":
                case "YZF":
                case "DLB_WX":
                case "DLB_ZFB":
                case "WS_WX":
                case "WS_ZFB":
                case "SYRINIX_WX":
                case "SYRINIX_ZFB":
                case "SYRINIX_BDQB":
                case "MJ20":
                case "MJ20Q":
                case "JD":
                case "CU_WX":
                case "CU_ALI":
                case "HM":
                case "SPRS_WX":
                case "SPRS_ZFB":
                case "HM_WX":
                case "HM_ZFB":
                case "ZXYH_WX":
                case "ZXYH_ZFB":
                    return "OUT_ID";
                case "ALI":
                case "WX":
                case "ALI_OS":
                case "WX_OS":
                case "ALI_20":
                    return "OUT_TRADE_NO";

                default:
                    throw new Exception("支付类型不正确");
            }
        }

        /// <summary>
        /// 第三方交易
        /// </summary>
        /// <returns></returns>
        public string TradeNO()
        {
            // TB is the one code that reads ALIPAY_TRADE_NO; every other accepted code, including
            // "HM", reads TRADE_NO.
            switch (Type)
            {
                case "TB":
                    return "ALIPAY_TRADE_NO";
                case "ALI":
                case "WX":
                case "ALI_OS":
                case "WX_OS":
                case "BAIDU":
                case "ALI_20":
                case "MELVIREN":
                case "CALVIFEN":
                case "YD":
                case "ZX":
                case "DJ_WX":
                case "DJ_ALI":
                case "FY_WX":
                case "FY_ALI":
                case "FY_CX":
                case "MT":
                case "YZF":
                case "DLB_WX":
                case "DLB_ZFB":
                case "WS_WX":
                case "WS_ZFB":
                case "SYRINIX_WX":
                case "SYRINIX_ZFB":
                case "SYRINIX_BDQB":
                case "MJ20":
                case "MJ20Q":
                case "JD":
                case "CU_WX":
                case "CU_ALI":
                case "SPRS_WX":
                case "SPRS_ZFB":
                case "HM":
                case "HM_WX":
                case "HM_ZFB":
                case "ZXYH_WX":
                case "ZXYH_ZFB":
                    return "TRADE_NO";
                default:
                    throw new Exception("支付类型不正确");
            }
        }

        public string SN()
        {
            // Unlike the other methods, this switch has no default that throws. WS_ZFB and WS_WX
            // return "SN", and any other code, known or unknown, falls out of the switch to the
            // empty string.
            switch (Type)
            {
                case "WS_ZFB":                    
                case "WS_WX":
                    return "SN";
            }
            return "";

        }

        /// <summary>
        /// 退款外部ID
        /// </summary>
        /// <returns></returns>
        public string RefundOutID()
        {
            // Four column names are used. TB alone has OUT_REFUND_REQ_NO, and WX and WX_OS have
            // OUT_REFUND_NO. The MELVIREN, BAIDU, CALVIFEN, YD, ZX, DJ, FY and CU codes have
            // REFUND_OUT_ID, and the remaining codes have OUT_REQUEST_NO. "HM" is not listed and
            // throws.
            switch (Type)
            {
                case "TB":
                    return "OUT_REFUND_REQ_NO";
                case "ALI":
                case "ALI_OS":
                case "ALI_20":
                case "MT":
                case "YZF":
                case "DLB_WX":
                case "DLB_ZFB":
                case "WS_WX":
                case "WS_ZFB":
                case "ZXYH_WX":
                case "ZXYH_ZFB":
                case "HM_WX":
                case "HM_ZFB":
                case "SYRINIX_WX":
                case "SYRINIX_ZFB":
                case "SYRINIX_BDQB":
                case "MJ20":
                case "MJ20Q":
                case "JD":
                case "SPRS_WX":
                case "SPRS_ZFB":
                    return "OUT_REQUEST_NO";
                case "WX":
                case "WX_OS":
                    return "OUT_REFUND_NO";
                case "MELVIREN":
                case "BAIDU":
                case "CALVIFEN":
                case "YD":
                case "ZX":
                case "DJ_WX":
                case "DJ_ALI":
                case "FY_WX":
                case "FY_ALI":
                case "FY_CX":
                case "CU_WX":
                case "CU_ALI":
                    return "REFUND_OUT_ID";
                default:
                    throw new Exception("支付类型不正确");
            }
        }

        /// <summary>
        /// 退款第三方交易
        /// </summary>
        /// <returns></returns>
        public string RefundTradeNO()
        {
            // The groups mirror RefundOutID, except that TB gets the same ALIPAY_REFUND_NO as the
            // OUT_REQUEST_NO group. The WX codes use REFUND_ID, and the REFUND_OUT_ID group uses
            // REFUND_TRADE_NO.
            switch (Type)
            {
                case "TB":
                    return "ALIPAY_REFUND_NO";
                case "ALI":
                case "ALI_OS":
                case "ALI_20":
                case "MT":
                case "YZF":
                case "DLB_WX":
                case "DLB_ZFB":
                case "WS_WX":
                case "WS_ZFB":
                case "ZXYH_WX":
                case "ZXYH_ZFB":
                case "HM_WX":
                case "HM_ZFB":
                case "SYRINIX_WX":
                case "SYRINIX_ZFB":
                case "SYRINIX_BDQB":
                case "MJ20":
                case "MJ20Q":
                case "JD":
                case "SPRS_WX":
                case "SPRS_ZFB":
                    return "ALIPAY_REFUND_NO";
                case "WX":
                case "WX_OS":
                    return "REFUND_ID";
                case "MELVIREN":
                case "BAIDU":
                case "CALVIFEN":
                case "YD":
                case "ZX":
                case "DJ_ALI":
                case "DJ_WX":
                case "FY_WX":
                case "FY_ALI":
                case "FY_CX":
                case "CU_WX":
                case "CU_ALI":
                    return "REFUND_TRADE_NO";
                default:
                    throw new Exception("支付类型不正确");
            }
        }

        /// <summary>
        /// 买家
        /// </summary>
        /// <returns></returns>
        public string BuyerID()
        {
            // The grouping here differs from the refund methods. YD, ZX, the FY codes and the CU
            // codes, including FY_ALI and CU_ALI, read OPENID like the WX codes. CALVIFEN and the
            // DJ codes read BUYER_EMAIL, and MELVIREN and BAIDU read BUYERID.
            switch (Type)
            {
                case "TB":
                    return "BUYER_ALIPAY_ID";
                case "ALI":
                case "ALI_OS":
                case "ALI_20":
                case "MT":
                case "YZF":
                case "DLB_WX":
                case "DLB_ZFB":
                case "WS_WX":
                case "WS_ZFB":
                case "ZXYH_WX":
                case "ZXYH_ZFB":
                case "HM_WX":
                case "HM_ZFB":
                case "SYRINIX_WX":
                case "SYRINIX_ZFB":
                case "SYRINIX_BDQB":
                case "MJ20":
                case "MJ20Q":
                case "JD":
                case "SPRS_WX":
                case "SPRS_ZFB":
                    return "BUYER_LOGIN_ID";
                case "WX":
                case "WX_OS":
                case "YD":
                case "ZX":
                case "FY_WX":
                case "FY_ALI":
                case "FY_CX":
                case "CU_WX":
                case "CU_ALI":
                    return "OPENID";
                case "MELVIREN":
                case "BAIDU":
                    return "BUYERID";
                case "CALVIFEN":
                case "DJ_WX":
                case "DJ_ALI":
                    return "BUYER_EMAIL";
                default:
                    throw new Exception("支付类型不正确");
            }
        }

        public string ErrorCodeFlag()
        {
            // Returns a number as a string, and codes share a value only where they are grouped.
            // All three ALI codes give "4", and the eleven MELVIREN, CALVIFEN, YD, ZX, DJ, FY and
            // CU codes give "7". DLB_WX ("11") and DLB_ZFB ("14") differ even though SellerTable
            // gives both EB_SELLER_DLB.
            switch (Type)
            {
                case "TB":
                    return "5";
                case "ALI":
                case "ALI_OS":
                case "ALI_20":
                    return "4";
                case "WX":
                case "WX_OS":
                    return "6";
                case "MELVIREN":
                case "CALVIFEN":
                case "YD":
                case "ZX":
                case "DJ_WX":
                case "DJ_ALI":
                case "FY_WX":
                case "FY_ALI":
                case "FY_CX":
                case "CU_WX":
                case "CU_ALI":
                    return "7";
                case "BAIDU":
                    return "8";
                case "MT":
                    return "9";
                case "YZF":
                    return "10";
                case "DLB_WX":
                    return "11";
                case "MJ20":
                case "MJ20Q":
                    return "12";
                case "JD":
                    return "13";
                case "DLB_ZFB":
                    return "14";
                case "WS_WX":
                    return "15";
                case "WS_ZFB":
                    return "16";
                case "SYRINIX_WX":
                case "SYRINIX_ZFB":
                case "SYRINIX_BDQB":
                    return "17";
                case "HM_WX":
                case "HM_ZFB":
                    return "18";
                case "SPRS_WX":
                case "SPRS_ZFB":
                    return "19";
                case "ZXYH_WX":
                case "ZXYH_ZFB":
                    return "20"; ;
                default:
                    throw new Exception("支付类型不正确");
            }
        }

        public string StopFlag()
        {
            // Most codes map to a stop_..._pay name. ALI and ALI_20 share stop_ali_pay and both WX
            // codes share stop_wx_pay, while ALI_OS has its own stop_ali_pay_oversea. MJ20Q keeps
            // an upper-case Q, and the two ZXYH codes return names without the _pay ending.
            switch (Type)
            {
                case "TB":
                    return "stop_tb_pay";
                case "ALI":
                case "ALI_20":
                    return "stop_ali_pay";
                case "ALI_OS":
                    return "stop_ali_pay_oversea";
                case "WX":
                case "WX_OS":
                    return "stop_wx_pay";
                case "MELVIREN":
                    return "stop_melviren_pay";
                case "BAIDU":
                    return "stop_baidu_pay";
                case "CALVIFEN":
                    return "stop_calvifen_pay";
                case "YD":
                    return "stop_yd_pay";
                case "ZX":
                    return "stop_zx_pay";
                case "DJ_ALI":
                case "DJ_WX":
                    return "stop_dj_pay";
                case "FY_WX":
                case "FY_ALI":
                case "FY_CX":
                    return "stop_fy_pay";
                case "MT":
                    return "stop_mt_pay";
                case "YZF":
                    return "stop_yzf_pay";
                case "DLB_WX":
                    return "stop_dlb_wx_pay";
                case "DLB_ZFB":
                    return "stop_dlb_zfb_pay";
                case "WS_WX":
                    return "stop_ws_wx_pay";
                case "WS_ZFB":
                    return "stop_ws_zfb_pay";
                case "HM_WX":
                case "HM_ZFB":
                    return "stop_hm_pay";
                case "SYRINIX_WX":
                    return "stop_syrinix_wx_pay";
                case "SYRINIX_ZFB":
                    return "stop_syrinix_zfb_pay";
                case "SYRINIX_BDQB":
                    return "stop_syrinix_bdqb_pay";
                case "MJ20":
                    return "stop_mj20_pay";
                case "MJ20Q":
                    return "stop_mj20Q_pay";
                case "JD":
                    return "stop_jd_pay";
                case "CU_WX":
                case "CU_ALI":
                    return "stop_cu_pay";
                case "SPRS_WX":
                    return "stop_sprs_wx_pay";
                case "SPRS_ZFB":
                    return "stop_sprs_zfb_pay";
                case "ZXYH_WX":
                    return "stop_zxyh_wx";
                case "ZXYH_ZFB":
                    return "stop_zxyh_zfb";
                default:
                    throw new Exception("支付类型不正确");
            }
        }
        /// <summary>
        /// MELVIREN, DJ_ALI and DJ_WX have an order table but no seller table and throw here.
        /// </summary>
        public string SellerTable()
        {
            // Seller tables are often shared where order tables are not. DLB_WX and DLB_ZFB have
            // separate order tables but both give EB_SELLER_DLB, and the same holds for the WS,
            // HM, ZXYH, SYRINIX, MJ20 and SPRS codes. "HM" also throws here.
            switch (Type)
            {
                case "TB":
                    return "EB_SELLER_TB";
                case "ALI":
                    return "EB_SELLER_ALI";
                case "ALI_20":
                    return "EB_SELLER_ALI_20";
                case "ALI_OS":
                    return "EB_SELLER_ALI_OVERSEA";
                case "WX":
                    return "EB_SELLER_WX";
                case "WX_OS":
                    return "EB_SELLER_WX_OVERSEA";
                case "BAIDU":
                    return "EB_SELLER_BAIDU";
                case "CALVIFEN":
                    return "EB_SELLER_CALVIFEN";
                case "YD":
                    return "EB_SELLER_YD";
                case "ZX":
                    return "EB_SELLER_ZX";                
                case "FY_WX":
                case "FY_ALI":
                case "FY_CX":
                    return "EB_SELLER_FY";
                case "MT":
                    return "EB_SELLER_MT";
                case "YZF":
                    return "EB_SELLER_YZF";
                case "DLB_WX":
                case "DLB_ZFB":
                    return "EB_SELLER_DLB";
                case "WS_WX":
                case "WS_ZFB":
                    return "EB_SELLER_WS";
                case "HM_WX":
                case "HM_ZFB":
                    return "EB_SELLER_HM";
                case "ZXYH_WX":
                case "ZXYH_ZFB":
                    return "EB_SELLER_ZXYH";
                case "SYRINIX_WX":
                case "SYRINIX_ZFB":
                case "SYRINIX_BDQB":
                    return "EB_SELLER_SYRINIX";
                case "MJ20":
                case "MJ20Q":
                    return "EB_SELLER_MJ20";
                case "JD":
                    return "EB_SELLER_JD";
                case "CU_WX":
                case "CU_ALI":
                    return "EB_SELLER_CU";
                case "SPRS_WX":
                case "SPRS_ZFB":
                    return "EB_SELLER_SPRS";
                default:
                    throw new Exception("支付类型不正确");
            }
        }

    }
}
