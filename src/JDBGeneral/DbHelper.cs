/*
 * Wraps ADO.NET for the rest of the back end. A provider factory and a connection string are read
 * once from the ConnectionString entry in config, and they build every connection, command,
 * parameter and adapter. Each public call opens its own connection through Open, builds its
 * command with Command, and disposes both before it returns, so no connection or transaction spans
 * two calls. Lists of statements run in one transaction: ExecuteSqlTran commits it, and
 * ExecuteSqlTranVal always rolls it back.
 */
using System;
using System.Collections;
using System.Configuration;
using System.Data;
using System.Data.Common;
using Newtonsoft.Json.Linq;

namespace JDBGeneral
{
    /// <summary>
    /// 数据库访问：连接串与提供程序取 Web.config 的 ConnectionString，库名取 appSettings
    /// </summary>
    public static class DbHelper
    {
        /// <summary>
        /// Database names from appSettings, which callers join into SQL text as prefixes such as
        /// _ET + ".dbo.table"; a missing key gives null.
        /// </summary>
        public static readonly string _ET = ConfigurationManager.AppSettings["_ET"];
        public static readonly string _DM = ConfigurationManager.AppSettings["_DM"];
        public static readonly string _FN = ConfigurationManager.AppSettings["_FN"];
        public static readonly string _PH = ConfigurationManager.AppSettings["_PH"];
        public static readonly string _WX = ConfigurationManager.AppSettings["_WX"];

        /// <summary>
        /// Read once when the class is first used. If the ConnectionString entry is missing,
        /// Setting is null and the type initializer throws, so every member of DbHelper then fails.
        /// </summary>
        private static readonly ConnectionStringSettings Setting = ConfigurationManager.ConnectionStrings["ConnectionString"];
        private static readonly DbProviderFactory Factory = DbProviderFactories.GetFactory(Setting.ProviderName);

        /// <summary>
        /// Returns a connection that is already open; the caller owns it and must dispose it.
        /// </summary>
        public static DbConnection Open()
        {
            DbConnection conn = Factory.CreateConnection();
            conn.ConnectionString = Setting.ConnectionString;
            conn.Open();
            return conn;
        }

        /// <summary>
        /// 执行查询，每个结果集一个表
        /// </summary>
        public static DataSet Query(string sql, params DbParameter[] parameters)
        {
            using (DbConnection conn = Open())
            using (DbCommand cmd = Command(conn, sql, parameters))
            {
                // Fill adds one DataTable per result set, so a batch of two selects, as
                // JGetDataSet sends, gives Tables[0] and Tables[1].
                DbDataAdapter adapter = Factory.CreateDataAdapter();
                adapter.SelectCommand = cmd;
                DataSet ds = new DataSet();
                adapter.Fill(ds);
                return ds;
            }
        }

        /// <summary>
        /// 执行查询，每行一个 json 对象
        /// </summary>
        public static JArray QueryArr(string sql)
        {
            // Sends no parameters. Only the first table becomes the array, with each row an object
            // keyed by column name; no result set gives an empty array.
            DataSet ds = Query(sql);
            return ds.Tables.Count == 0 ? new JArray() : JArray.FromObject(ds.Tables[0]);
        }

        /// <summary>
        /// 第一行第一列；无结果或为空时返回 null
        /// </summary>
        public static object GetSingle(string sql, params DbParameter[] parameters)
        {
            using (DbConnection conn = Open())
            using (DbCommand cmd = Command(conn, sql, parameters))
            {
                // ExecuteScalar gives null when no row comes back and DBNull when the first column
                // is SQL NULL; both reach the caller as null.
                object obj = cmd.ExecuteScalar();
                return obj == null || obj is DBNull ? null : obj;
            }
        }

        /// <summary>
        /// 执行语句，返回影响的行数
        /// </summary>
        public static int ExecuteSql(string sql, params DbParameter[] parameters)
        {
            using (DbConnection conn = Open())
            using (DbCommand cmd = Command(conn, sql, parameters))
            {
                return cmd.ExecuteNonQuery();
            }
        }

        /// <summary>
        /// 在一个事务中执行多条语句，出错时回滚并抛出
        /// </summary>
        public static int ExecuteSqlTran(ArrayList sqlList)
        {
            return RunTran(sqlList, true);
        }

        /// <summary>
        /// 试执行多条语句后回滚，检查能否执行；出错时 msg 得到错误信息
        /// </summary>
        public static bool ExecuteSqlTranVal(ArrayList sqlList, ref string msg)
        {
            try
            {
                RunTran(sqlList, false);
                return true;
            }
            catch (Exception ex)
            {
                // On success msg keeps the value the caller passed in.
                msg = ex.Message;
                return false;
            }
        }

        /// <summary>
        /// Runs every non-blank entry on one connection and one transaction and returns the sum of
        /// affected rows. If a statement throws, the transaction is disposed without Commit, which
        /// rolls it back, and the exception propagates.
        /// </summary>
        private static int RunTran(IList sqlList, bool commit)
        {
            int count = 0;
            using (DbConnection conn = Open())
            using (DbTransaction tran = conn.BeginTransaction())
            {
                foreach (object sql in sqlList)
                {
                    // Null and whitespace-only entries are skipped; any other object is executed
                    // as its ToString text.
                    if (sql == null || string.IsNullOrWhiteSpace(sql.ToString())) continue;
                    using (DbCommand cmd = Command(conn, sql.ToString()))
                    {
                        cmd.Transaction = tran;
                        count += cmd.ExecuteNonQuery();
                    }
                }
                // With commit false, the effects are undone even when every statement succeeded,
                // so the returned count only reports what would have changed.
                if (commit) tran.Commit(); else tran.Rollback();
            }
            return count;
        }

        /// <summary>
        /// 命令参数
        /// </summary>
        public static DbParameter Parameter(string name, object value)
        {
            DbParameter p = Factory.CreateParameter();
            p.ParameterName = name;
            // ADO.NET providers treat a null Value as a parameter that was not supplied, so null
            // is turned into DBNull.Value to send SQL NULL.
            p.Value = value ?? DBNull.Value;
            return p;
        }

        private static DbCommand Command(DbConnection conn, string sql, params DbParameter[] parameters)
        {
            DbCommand cmd = conn.CreateCommand();
            cmd.CommandText = sql;
            // Parameters are added as given, so their names must match the placeholders written in
            // sql.
            foreach (DbParameter p in parameters) cmd.Parameters.Add(p);
            return cmd;
        }
    }
}
