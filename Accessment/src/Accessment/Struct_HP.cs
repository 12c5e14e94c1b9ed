/*
 * Supplies mall structure lookups: floors with the stores on each floor, stores by floor and the
 * list of industries, plus login through SYSBase. GetFloor makes one store query per floor over a
 * single connection by handing its DataAccess to the GetStore overload that takes one. The other
 * GetStore overload opens its own connection for single-floor calls.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using SYSBase.Model;

namespace Accessment
{
    public class Struct_HP
    {
        /// <summary>
        /// 得到楼层和楼层下对应门店列表
        /// </summary>
        /// <returns></returns>
        public List<EB_FLOOR> GetFloor(string text)
        {
            // Returns an empty list when EB_FLOOR has no rows.
            List<EB_FLOOR> l_floor = new List<EB_FLOOR>();
            using (DataAccess ds = new DataAccess())
            {
                DataTable dt = ds.GetTable("select * from EB_FLOOR");
                for (int i = 0; i < dt.Rows.Count; i++)
                {
                    // Runs a store query for each floor row on the same open connection, so N
                    // floors cost N+1 queries.
                    EB_FLOOR floor = new EB_FLOOR() { EB_FLOOR_ID = dt.Rows[i]["EB_FLOOR_ID"].ToString(), EB_DESC = dt.Rows[i]["EB_DESC"].ToString(), l_store = GetStore(ds, dt.Rows[i]["EB_FLOOR_ID"].ToString()) };
                    l_floor.Add(floor);
                }
            }
            return l_floor;
        }

        /// <summary>
        /// 得到每个楼层下对应的门店列表
        /// </summary>
        /// <param name="ds"></param>
        /// <param name="EB_FLOOR_ID"></param>
        /// <returns></returns>
        public List<EB_STORE> GetStore(DataAccess ds, string EB_FLOOR_ID)
        {
            // Does not open or dispose a connection; the caller's DataAccess must stay open for
            // the call.
            DataTable dt = ds.GetTable("select * from EB_STORE where EB_FLOOR_ID = " + ds.parsetext(EB_FLOOR_ID));
            return ConvertTable.ToList<EB_STORE>(dt);
        }

        public List<EB_STORE> GetStore(string EB_FLOOR_ID)
        {
            using (DataAccess ds = new DataAccess())
            {
                // Disposing the connection after the call is safe because ConvertTable has already
                // turned the table into a list.
                return GetStore(ds, EB_FLOOR_ID);
            }
        }

        /// <summary>
        /// 登录接口
        /// </summary>
        /// <param name="lp"></param>
        /// <returns></returns>
        public UserInfo Login(LoginParam lp)
        {
            // SYSBase returns null when the code and password do not match, and that is turned
            // into an exception here.
            UserInfo loginUser = SYSBase.DAL.Logincs.loginBySql(lp.usercode, lp.pwd);
            if (loginUser == null)
            {
                throw new Exception("用户名或密码不正确");
            }

            return loginUser;
        }

        public List<EB_INDUSTRY> GetIndustry()
        {
            using(DataAccess ds = new DataAccess())
            {
                DataTable dt = ds.GetTable("select * from EB_INDUSTRY");
                // Returns every industry without filtering.
                return ConvertTable.ToList<EB_INDUSTRY>(dt);
            }
        }
    }
}
