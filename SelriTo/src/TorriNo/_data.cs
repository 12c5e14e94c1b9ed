/*
 * Holds the details of one payment order as a plain mutable record. Each public property reads and
 * writes only its own private backing field, with no validation, conversion or link between
 * fields. Callers can therefore set the properties in any order, and the object never checks one
 * value against another.
 */
using System;

namespace SelriTo.TorriNo
{
    public class _data
    {
        private String model_;
        private String id_;
        private String qr_url_;
        /// <summary>
        /// This is the only numeric amount field. It stays 0 until it is set, while every String
        /// field here starts as null.
        /// </summary>
        private Int64 total_fee_;
        private String type_;
        private String status_;
        private String account_;
        private String order_sn_;
        /// <summary>
        /// The discount amounts are kept as text exactly as they are assigned. Nothing here parses
        /// them or checks them against total_fee, so doing arithmetic with total_fee needs a
        /// conversion by the caller.
        /// </summary>
        private String promotion_fee_;
        private String share_fee_;
        private String seller_share_fee_;

        /**
     * 条码支付类型
     **/
        public String model
        {
            get { return this.model_; }
            set { this.model_ = value; }
        }

        /**
         * 平台单号ID
         **/
        public String id
        {
            get { return this.id_; }
            set { this.id_ = value; }
        }

        /**
         * 支付二维码连接
         **/
        public String qr_url
        {
            get { return this.qr_url_; }
            set { this.qr_url_ = value; }
        }

        /**
         * 订单总金额
         **/
        public Int64 total_fee
        {
            get { return this.total_fee_; }
            // Stores any Int64 unchanged, including zero or negative values.
            set { this.total_fee_ = value; }
        }

        /**
     * 支付类型
     **/
        public String type
        {
            get { return this.type_; }
            set { this.type_ = value; }
        }

        /**
         * 订单支付状态
         **/
        public String status
        {
            get { return this.status_; }
            set { this.status_ = value; }
        }

        /**
         * 支付平台登录账户名
         **/
        public String account
        {
            get { return this.account_; }
            set { this.account_ = value; }
        }

        /**
         * 订单号
         **/
        public String order_sn
        {
            get { return this.order_sn_; }
            set { this.order_sn_ = value; }
        }

        /**
         * 优惠金额
         **/
        public String promotion_fee
        {
            get { return this.promotion_fee_; }
            set { this.promotion_fee_ = value; }
        }

        /**
        * 买家享受优惠金额
        **/
        public String share_fee
        {
            get { return this.share_fee_; }
            set { this.share_fee_ = value; }
        }

        /**
        * 商家优惠分摊金额
        **/
        public String seller_share_fee
        {
            get { return this.seller_share_fee_; }
            set { this.seller_share_fee_ = value; }
        }
    }
}
