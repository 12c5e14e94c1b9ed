/*
 * Records inspection rounds (one per date), each store's result for a round and the per-item
 * answers behind that result, and reads them back. A round's ID is its date as yyyyMMdd, and
 * detail rows tie a round, a store, an item and a chosen option together. StoreAccessCreate
 * depends on call order: every detail row for that store and round must already be saved through
 * AccessDetailCreate, because it compares the saved answer count with the number of items
 * configured for the store's industry. Writes go through common.BaseAction and reads go through
 * common.BaseQuery or DataAccess with ConvertTable.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using Newtonsoft.Json.Linq;

namespace Accessment
{
    public class Accessment_HP
    {
        /// <summary>
        /// Builds one round per input string and creates them all in a single BaseAction call after
        /// the loop, so an unparseable date makes Convert.ToDateTime throw before anything is
        /// saved.
        /// </summary>
        public void SetAccessment(List<string> datestrs)
        {
            List<EB_ACCESSMENT> l_Ac = new List<EB_ACCESSMENT>();
            for (int i = 0; i < datestrs.Count; i++)
            {
                DateTime date = Convert.ToDateTime(datestrs[i]);
                // The ID keeps only the calendar day, so "2014-11-03 12:10" gives "20141103", and
                // two inputs on the same day produce the same ID.
                EB_ACCESSMENT obj = new EB_ACCESSMENT() { EB_ACCESS_ID = date.ToString("yyyyMMdd"), EB_DESC = date.ToString("yyyy-MM-dd") + "巡检", EB_ACCESS_DATE = date, EB_CREATE_DATE = DateTime.Now };
                l_Ac.Add(obj);
            }
            common.BaseAction<EB_ACCESSMENT>(l_Ac, OperationEnum.Create);
        }

        public void AccessmentAction(EB_ACCESSMENT obj, OperationEnum op)
        {
            common.BaseAction<EB_ACCESSMENT>(obj, op);
        }

        /// <summary>
        /// Parses a store result from JSON, fills in its total from the saved answers, then creates
        /// it; it returns true or throws.
        /// </summary>
        public bool StoreAccessCreate(string request)
        {
            EB_STORE_ACCESS ac = Transform.JsonToObject<EB_STORE_ACCESS>(request);
            using (DataAccess ds = new DataAccess())
	        {
                // Counts the answers expected for the store by following store to industry,
                // industry to management types, and types to items.
                int count = Convert.ToInt32(ds.GetStringValue(" select count(1) from EB_STORE a inner join EB_MANAGEMENT_TYPE b on a.EB_INDUSTRY_ID = b.EB_INDUSTRY_ID inner join EB_MANAGEMENT_ITEM c on b.EB_TYPE_ID = c.EB_TYPE_ID where a.EB_STORE_ID = " + ds.parsetext(ac.EB_STORE_ID)));
                // Sums the option scores of this store's answers for the round; the left join
                // keeps an answer whose option row is missing, so it still counts toward THECOUNT
                // but adds no score.
                DataTable dt = ds.GetTable("select sum(b.EB_SCORE) as SCORE,count(1) as THECOUNT from EB_STORE_ACCESS_DETAIL a left join EB_ITEM_OPTION b on a.EB_OPTION_ID = b.EB_OPTION_ID where a.EB_ACCESS_ID = " + ds.parsetext(ac.EB_ACCESS_ID) + " and a.EB_STORE_ID = " + ds.parsetext(ac.EB_STORE_ID));
                // An aggregate query without GROUP BY returns one row, so this branch normally
                // runs; if it did not, EB_TOTAL would keep whatever value the JSON carried.
                if (dt.Rows.Count>0)
                {
                    // With 12 configured items and 11 saved answers the counts differ and nothing
                    // is created; more answers than items is rejected the same way.
                    if (Convert.ToInt32(dt.Rows[0]["THECOUNT"]) == count)
                    {
                        // Scores are added to a base of 100, so negative option scores act as
                        // deductions; for example, options of -3 and -2 give 95. With no scored
                        // answer SCORE is DBNull and the total stays 100.
                        ac.EB_TOTAL = 100 + (dt.Rows[0]["SCORE"] == DBNull.Value ? 0 : Convert.ToDecimal(dt.Rows[0]["SCORE"]));
                    }
                    else
                    {
                        throw new Exception("当日未完成所有巡检项目！");
                    }
                }
	        }
            // Runs after the using block has closed its connection; BaseAction handles its own
            // data access.
            common.BaseAction<EB_STORE_ACCESS>(ac, OperationEnum.Create);
            return true;
        }

        /// <summary>
        /// Creates a batch of detail rows from a JSON array in one call.
        /// </summary>
        public bool AccessDetailCreate(string request)
        { 
            List<EB_STORE_ACCESS_DETAIL> l_dl = Transform.JsonToList<EB_STORE_ACCESS_DETAIL>(request);
            common.BaseAction<EB_STORE_ACCESS_DETAIL>(l_dl, OperationEnum.Create);
            return true;
        }

        /// <summary>
        /// Updates a batch of detail rows from a JSON array in one call; matching rows is left to
        /// BaseAction.
        /// </summary>
        public bool AccessDetailUpdate(string request)
        { 
            List<EB_STORE_ACCESS_DETAIL> l_dl = Transform.JsonToList<EB_STORE_ACCESS_DETAIL>(request);
            common.BaseAction<EB_STORE_ACCESS_DETAIL>(l_dl, OperationEnum.Update);
            return true;
        }

        /// <summary>
        /// Without an argument returns every round; with one, only the round with that ID.
        /// </summary>
        public List<EB_ACCESSMENT> GetAccessment(string EB_ACCESS_ID = null)
        {
            string sql = "select * from EB_ACCESSMENT where 1 = 1 " + (EB_ACCESS_ID == null ? "" : " and EB_ACCESS_ID = " + common.parsetext(EB_ACCESS_ID));
            return common.BaseQuery<EB_ACCESSMENT>(sql);
        }

        public List<EB_STORE_ACCESS_EXT> GetStoreAccess(string EB_ACCESS_ID)
        {
            // The inner join adds the store's description as EB_STORE_DESC and drops results whose
            // store has no EB_STORE row.
            string sql = "select a.*,b.EB_DESC as EB_STORE_DESC from EB_STORE_ACCESS a inner join EB_STORE b on a.EB_STORE_ID = b.EB_STORE_ID where a.EB_ACCESS_ID = " + common.parsetext(EB_ACCESS_ID);
            return common.BaseQuery<EB_STORE_ACCESS_EXT>(sql);
        }

        public List<EB_STORE_ACCESS_DETAIL> GetAccessDetail(string request)
        { 
            EB_STORE_ACCESS_DETAIL detail = Transform.JsonToObject<EB_STORE_ACCESS_DETAIL>(request);
            // Only the round and store fields of the parsed object are used as filters, through
            // common.parseparam.
            string sql = "select * from EB_STORE_ACCESS_DETAIL where 1 = 1 " + common.parseparam("EB_ACCESS_ID", detail.EB_ACCESS_ID) + common.parseparam("EB_STORE_ID", detail.EB_STORE_ID);
            return common.BaseQuery<EB_STORE_ACCESS_DETAIL>(sql);
        }

        public List<EB_STORE_ACCESS_DETAIL> GetAccessDetailByKey(string request)
        {
            EB_STORE_ACCESS_DETAIL detail = Transform.JsonToObject<EB_STORE_ACCESS_DETAIL>(request);
            // Adds the item to the round and store filter, which narrows the result to one item's
            // answers.
            string sql = "select * from EB_STORE_ACCESS_DETAIL where 1 = 1 " + common.parseparam("EB_ACCESS_ID", detail.EB_ACCESS_ID) + common.parseparam("EB_STORE_ID", detail.EB_STORE_ID) + common.parseparam("EB_ITEM_ID", detail.EB_ITEM_ID);
            return common.BaseQuery<EB_STORE_ACCESS_DETAIL>(sql);
        }

        /// <summary>
        /// 按门店和日期获取当前打分表的项目检查项内容
        /// </summary>
        /// <param name="obj"></param>
        /// <returns></returns>
        public List<EB_MANAGEMENT_ITEM> GetItemOption(XF_ITEMOPTION obj)
        {
            using (DataAccess ds = new DataAccess())
            {
                DataTable dt;
                // Loads every answer for the store and round in one query, so each item's answers
                // can be attached in memory without a query per item.
                List<XF_ITEMOPTION> l_op = ConvertTable.ToList<XF_ITEMOPTION>(ds.GetTable("select * from EB_STORE_ACCESS_DETAIL where EB_ACCESS_ID = " + common.parsetext(obj.EB_ACCESS_ID) + " and EB_STORE_ID = " + common.parsetext(obj.EB_STORE_ID)));
                // Returns only items of the requested type that have an answer; the join yields
                // one row per answer, so an item answered twice appears twice.
                dt = ds.GetTable("select a.* from EB_MANAGEMENT_ITEM a inner join EB_STORE_ACCESS_DETAIL b on a.EB_ITEM_ID = b.EB_ITEM_ID where b.EB_ACCESS_ID = " + common.parsetext(obj.EB_ACCESS_ID) + " and b.EB_STORE_ID = " + common.parsetext(obj.EB_STORE_ID) + " and a.EB_TYPE_ID = " + common.parsetext(obj.EB_TYPE_ID));
                //得到项目列表 和对应项目下的子项目列表
                return ConvertTable.ToList<EB_MANAGEMENT_ITEM>(dt, item => {
                                        // Here l_option holds the store's saved answers for the
                                        // item, not the item's catalogue of options.
                                        item.l_option = l_op.Where(o => o.EB_ITEM_ID == item.EB_ITEM_ID).ToList();
                                        return item;
                                    });
            }
        }

        public object GetComboManagenentItem(string request)
        {
            // Pairs the type's full item list, with every available option, against the items
            // already answered and their answers. Management_HP opens its own connection for the
            // first list, so the result comes from two separate reads.
            XF_ITEMOPTION obj = Transform.JsonToObject<XF_ITEMOPTION>(request);
            Management_HP mg = new Management_HP();
            dynamic data = new { 
                l_item = mg.GetManagementItem(obj.EB_TYPE_ID),
                l_detail = GetItemOption(obj)
            };
            return data;
        }
    }
}
