/*
 * Gives the same kinds of table and column lookups as Mapping, but only for the ALI_OS code, and
 * points at the EB_ORDER_ALI_TOPUP_OVERSEA and EB_SELLER_ALI_TOPUP_OVERSEA tables. Every method
 * throws an Exception with a fixed message for any other code. Its column names match Mapping's
 * ALI_OS entries except BuyerID, and it has no SN or StopFlag method.
 */
using System;

namespace SelriTo.common
{
    /// <summary>
    /// 映射表结果获取
    /// </summary>
    class Mapping_Topup
    {
        /// <summary>
        /// Read by every switch. Matching is exact, so "ali_os" or null throws in each method.
        /// </summary>
        string Type;
        public Mapping_Topup(string type)
        {
            Type = type;
        }

        /// <summary>
        /// 数据表
        /// </summary>
        /// <returns></returns>
        public string TABLE()
        {
            switch (Type)
            {
                case "ALI_OS":
                    return "EB_ORDER_ALI_TOPUP_OVERSEA";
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
            // TOTAL_FEE here, OUT_TRADE_NO, TRADE_NO, OUT_REQUEST_NO and ALIPAY_REFUND_NO below
            // are the same names Mapping returns for ALI_OS.
            switch (Type)
            {
                case "ALI_OS":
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
            switch (Type)
            {
                case "ALI_OS":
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
            switch (Type)
            {
                case "ALI_OS":
                    return "TRADE_NO";
                default:
                    throw new Exception("支付类型不正确");
            }
        }




        /// <summary>
        /// 退款外部ID
        /// </summary>
        /// <returns></returns>
        public string RefundOutID()
        {
            switch (Type)
            {
                case "ALI_OS":
                    return "OUT_REQUEST_NO";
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
            switch (Type)
            {
                case "ALI_OS":
                    return "ALIPAY_REFUND_NO";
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
            switch (Type)
            {
                // Mapping returns BUYER_LOGIN_ID for ALI_OS, so code handling both kinds of order
                // must ask the matching object for this column.
                case "ALI_OS":
                    return "BUYER_USER_ID";
                default:
                    throw new Exception("支付类型不正确");
            }
        }


        public string ErrorCodeFlag()
        {
            switch (Type)
            {
                // Same "4" that Mapping gives ALI_OS, so both kinds of ALI_OS order carry one
                // error flag.
                case "ALI_OS":
                    return "4";
                default:
                    throw new Exception("支付类型不正确");
            }
        }



        public string SellerTable()
        {
            switch (Type)
            {
                case "ALI_OS":
                    return "EB_SELLER_ALI_TOPUP_OVERSEA";
                default:
                    throw new Exception("支付类型不正确");
            }
        }

    }
}
