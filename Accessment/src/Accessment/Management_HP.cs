/*
 * Maintains the scoring catalogue that inspections use: management types per industry, items per
 * type and options per item. The write methods pass a single object and an operation straight to
 * common.BaseAction. The read methods return rows mapped through ConvertTable, and item lists come
 * back with each item's options attached. GetOption takes the caller's DataAccess rather than
 * opening its own, so it can share an open connection.
 */
using System.Collections.Generic;
using System.Data;
using System.Linq;

namespace Accessment
{
    public class Management_HP
    {
        public void ManagementTypeAction(EB_MANAGEMENT_TYPE obj, OperationEnum op)
        {
            common.BaseAction<EB_MANAGEMENT_TYPE>(obj, op);
        }

        public void ManagementItemAction(EB_MANAGEMENT_ITEM obj, OperationEnum op)
        {
            common.BaseAction<EB_MANAGEMENT_ITEM>(obj, op);
        }

        public void ItemOptionAction(EB_ITEM_OPTION obj, OperationEnum op)
        {
            common.BaseAction<EB_ITEM_OPTION>(obj, op);
        }

        /// <summary>
        /// Without an argument returns every type; with one, only the types of that industry.
        /// </summary>
        public List<EB_MANAGEMENT_TYPE> GetManagementType(string EB_INDUSTRY_ID = null)
        {
            string sql = "select * from EB_MANAGEMENT_TYPE where 1= 1 " + (EB_INDUSTRY_ID == null ? "" : " and EB_INDUSTRY_ID = " + common.parsetext(EB_INDUSTRY_ID));
            return common.BaseQuery<EB_MANAGEMENT_TYPE>(sql);
        }

        public List<EB_MANAGEMENT_ITEM> GetManagementItem(string EB_TYPE_ID)
        {
            using (DataAccess ds = new DataAccess())
            {
                DataTable dt;
                // Reads every option in the catalogue once and then matches them to items in
                // memory, which costs one query for all items instead of one per item.
                dt = ds.GetTable("select * from EB_ITEM_OPTION");
                List<XF_ITEMOPTION> l_op = ConvertTable.ToList<XF_ITEMOPTION>(dt);
                dt = ds.GetTable("select * from EB_MANAGEMENT_ITEM where EB_TYPE_ID = " + ds.parsetext(EB_TYPE_ID));
                return ConvertTable.ToList<EB_MANAGEMENT_ITEM>(dt, item =>
                {
                    // An item without options gets an empty list rather than null.
                    item.l_option = l_op.Where(o => o.EB_ITEM_ID == item.EB_ITEM_ID).ToList();
                    return item;
                });
            }
        }

        /// <summary>
        /// Uses the caller's connection and does not dispose it; the caller owns its lifetime.
        /// </summary>
        public List<XF_ITEMOPTION> GetOption(string EB_ITEM_ID, DataAccess ds)
        {
            DataTable dt = ds.GetTable("select * from EB_ITEM_OPTION where EB_ITEM_ID = " + ds.parsetext(EB_ITEM_ID));
            return ConvertTable.ToList<XF_ITEMOPTION>(dt);
        }

        /// <summary>
        /// Returns a list, which is empty when no option has that ID.
        /// </summary>
        public List<EB_ITEM_OPTION> GetOptionByID(string EB_OPTION_ID)
        {
            using (DataAccess ds = new DataAccess())
            {
                DataTable dt = ds.GetTable("select * from EB_ITEM_OPTION where EB_OPTION_ID = " + ds.parsetext(EB_OPTION_ID));
                return ConvertTable.ToList<EB_ITEM_OPTION>(dt);
            }
        }

        public List<EB_MANAGEMENT_ITEM> test()
        {
            using (DataAccess ds = new DataAccess())
            {
                DataTable dt;
                dt = ds.GetTable("select * from EB_ITEM_OPTION where EB_ITEM_ID = ");
                List<XF_ITEMOPTION> l_op = ConvertTable.ToList<XF_ITEMOPTION>(dt);
                // Uses a fixed type ID, builds the item list into a local variable, and the method
                // then returns null.
                dt = ds.GetTable("select * from EB_MANAGEMENT_ITEM where EB_TYPE_ID = 'ind01_type01'");
                List<EB_MANAGEMENT_ITEM> l_item = ConvertTable.ToList<EB_MANAGEMENT_ITEM>(dt, item =>
                {
                    item.l_option = l_op.Where(o => o.EB_ITEM_ID == item.EB_ITEM_ID).ToList();
                    return item;
                });
            }
            return null;
        }
    }
}
