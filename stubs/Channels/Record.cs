// Stand-in for the payment channels' servers: the one record of orders and refunds that every channel file keeps,
// in memory. An order is unpaid until the buyer pays it (pay.ashx, Record.Pay); a number the buyer pays before any
// order has it is kept, and the order opened with it later is paid at once.
using System;
using System.Collections.Generic;
using System.Linq;

namespace Channels
{
    public class Refund
    {
        public string No, Id;
        public long Fee;
        public DateTime Time = DateTime.Now;
    }

    public class Order
    {
        public string Channel, No, TradeNo, Buyer;
        public long Fee;
        public bool Paid, Closed;
        public DateTime Time = DateTime.Now, PaidTime;
        /// <summary>What else a channel keeps of the order (subject, type, QR code, ...).</summary>
        public Dictionary<string, string> Extra = new Dictionary<string, string>();
        public List<Refund> Refunds = new List<Refund>();

        public long Refunded { get { return Refunds.Sum(r => r.Fee); } }
    }

    public static class Record
    {
        public static readonly object Sync = new object();
        static readonly Dictionary<string, Order> orders = new Dictionary<string, Order>();
        static readonly HashSet<string> prepaid = new HashSet<string>();
        static long counter = DateTime.Now.Ticks % 100000000;

        static string Key(string channel, string no)
        {
            return channel + "|" + no;
        }

        /// <summary>A number of the channel's own (prefix + date + counter).</summary>
        public static string NewId(string prefix)
        {
            lock (Sync) return prefix + DateTime.Now.ToString("yyyyMMdd") + (++counter).ToString("D12");
        }

        /// <summary>The order of that number, opened unpaid if new (paid at once if the buyer paid it before).</summary>
        public static Order Open(string channel, string no, long fee)
        {
            lock (Sync)
            {
                Order o = Find(channel, no);
                if (o != null) return o;
                o = new Order { Channel = channel, No = no, Fee = fee, TradeNo = NewId("T") };
                orders[Key(channel, no)] = o;
                if (prepaid.Remove(Key(channel, no))) MarkPaid(o);
                return o;
            }
        }

        /// <summary>The order whose number or channel trade number this is, or null.</summary>
        public static Order Find(string channel, string number)
        {
            lock (Sync)
            {
                Order o;
                if (string.IsNullOrEmpty(number)) return null;
                if (orders.TryGetValue(Key(channel, number), out o)) return o;
                return orders.Values.FirstOrDefault(x => x.Channel == channel && x.TradeNo == number);
            }
        }

        /// <summary>The refund of that refund number or id, with its order, or null.</summary>
        public static Refund FindRefund(string channel, string number, out Order order)
        {
            lock (Sync)
            {
                foreach (Order o in orders.Values.Where(x => x.Channel == channel))
                {
                    Refund r = o.Refunds.FirstOrDefault(x => x.No == number || x.Id == number);
                    if (r != null && !string.IsNullOrEmpty(number))
                    {
                        order = o;
                        return r;
                    }
                }
                order = null;
                return null;
            }
        }

        /// <summary>
        /// Refunds part of a paid order: the refund of that number if there is one of the same fee, else a new one.
        /// Answers null and the refund, or why not ("NOTPAID", "AMOUNT" where the fee is not positive, more than is
        /// left, or not the fee of the refund that already has that number).
        /// </summary>
        public static string AddRefund(Order o, string refundNo, long fee, out Refund refund)
        {
            lock (Sync)
            {
                refund = o.Refunds.FirstOrDefault(r => r.No == refundNo);
                if (refund != null) return refund.Fee == fee ? null : "AMOUNT";
                if (!o.Paid) return "NOTPAID";
                if (fee <= 0 || o.Refunded + fee > o.Fee) return "AMOUNT";
                refund = new Refund { No = refundNo, Id = NewId("R"), Fee = fee };
                o.Refunds.Add(refund);
                return null;
            }
        }

        /// <summary>The buyer pays: an unpaid order is paid; a number not yet ordered is kept for the order to come.</summary>
        public static string Pay(string channel, string no)
        {
            if (string.IsNullOrEmpty(channel) || string.IsNullOrEmpty(no)) return "FAIL channel and order are needed";
            lock (Sync)
            {
                Order o = Find(channel, no);
                if (o == null)
                {
                    prepaid.Add(Key(channel, no));
                    return "PREPAID " + no;
                }
                if (o.Paid || o.Closed) return "FAIL " + (o.Paid ? "PAID" : "CLOSED");
                MarkPaid(o);
                return "PAID " + o.TradeNo;
            }
        }

        static void MarkPaid(Order o)
        {
            o.Paid = true;
            o.PaidTime = DateTime.Now;
            o.Buyer = "buyer" + o.TradeNo.Substring(o.TradeNo.Length - 6) + "@stub.example";
        }
    }
}
