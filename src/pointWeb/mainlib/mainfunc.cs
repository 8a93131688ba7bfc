/*
 * Reads and copies point-of-sale data in MySQL for the web pages. All methods go through Query,
 * which opens its own connection from the NEWPMSEntities connection string on each call, binds
 * arguments as @p0, @p1 and so on, and returns one mapped value per row, so no connection or state
 * is shared between calls. NEWPOS_POSKEY copies one register's keys between tables and reports
 * errors in a ServiceResultStatus instead of throwing.
 */
using System;
using System.Collections.Generic;
using System.Configuration;
using System.Data;
using System.Linq;
using dblib;
using MySqlConnector;

namespace mainlib
{
    public class mainfunc
    {
        // Runs sql with @p0, @p1... bound to args; one result a row.
        internal static List<T> Query<T>(string sql, Func<IDataRecord, T> row, params object[] args)
        {
            List<T> list = new List<T>();
            using (MySqlConnection cn = new MySqlConnection(ConfigurationManager.ConnectionStrings["NEWPMSEntities"].ConnectionString))
            using (MySqlCommand cmd = new MySqlCommand(sql, cn))
            {
                // Binding is by position, so args[0] fills every @p0 in the text, as
                // NEWPOS_POSKEY's statements use.
                for (int i = 0; i < args.Length; i++) cmd.Parameters.AddWithValue("@p" + i, args[i]);
                cn.Open();
                using (MySqlDataReader r = cmd.ExecuteReader())
                    while (r.Read()) list.Add(row(r));
            }
            return list;
        }

        public int CheckUserMenu(string userId, string menuId) =>
            Query("select count(*) from SYS_usermenu where USER_ID = @p0 and MENU_ID = @p1", r => r.GetInt32(0), userId, menuId)[0];

        /// <summary>
        /// A user that is not found gives "" through ??, and a NULL column gives "" through
        /// ISDBNULLT, since DBNull converts to an empty string.
        /// </summary>
        public string GetUserNO_STORE(string userId) =>
            Query("select NO_STORE from SYS_user where USER_ID = @p0", r => ISDBNULLT(r[0]), userId).FirstOrDefault() ?? "";

        /// <summary>
        /// Unlike GetUserNO_STORE, a missing user or a NULL column gives null here.
        /// </summary>
        public string GetUserNO_STORE_HQ(string userId) =>
            Query("select NO_STORE_HQ from SYS_user where USER_ID = @p0", r => r[0] as string, userId).FirstOrDefault();

        public string ISDBNULLT(object value) => Convert.ToString(value);

        public cPOS_NM_STORE GetPOS_NM_STORE(cPOS_NM_STORE store)
        {
            store.NM_STORE = Query("select NM_STORE from POS_storedat where NO_STORE = @p0", r => ISDBNULLT(r[0]), store.NO_STORE).FirstOrDefault() ?? "";
            return store;
        }

        public ServiceResultStatus NEWPOS_POSKEY(string ECR_NO)
        {
            ServiceResultStatus result = new ServiceResultStatus();
            try
            {
                if (Query("select count(*) from POS_poskey where ECR_NO = @p0", r => r.GetInt32(0), ECR_NO)[0] == 0)
                    throw new Exception("收銀機 " + ECR_NO + " 沒有按鍵資料，同步失敗。");
                Query("start transaction; delete from NEWPOS_POSKEY where ECR_NO = @p0; insert into NEWPOS_POSKEY select * from POS_poskey where ECR_NO = @p0; commit;", r => 0, ECR_NO);
            }
            catch (Exception ex)
            {
                result.ServiceStatus = 1;
                result.ServiceMessage = ex.Message;
            }
            return result;
        }
    }
}
