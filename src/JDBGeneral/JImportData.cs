/*
 * Builds new key strings from a unit id, the clock and a shared counter. It also runs paged
 * queries whose two result sets, the page rows and then the total count, feed
 * JString.DataSetToDataGrid. JCzyqx only forwards two calls to JString.
 */
using System;
using System.Data;
using System.Threading;

namespace JDBGeneral
{
    /// <summary>
    /// 主键生成与分页查询
    /// </summary>
    public static class JImportData
    {
        /// <summary>
        /// Shared by all threads and changed only through Interlocked.
        /// </summary>
        private static int sequence;

        /// <summary>
        /// 新主键：单位id + 时间 + 序号
        /// </summary>
        public static string GetTableid(string dwid)
        {
            // The result is dwid, then 15 digits of local time down to milliseconds, then the
            // counter modulo 1000. Two ids made in the same millisecond therefore differ unless
            // 1000 calls fall between them.
            int n = Interlocked.Increment(ref sequence) % 1000;
            return dwid + DateTime.Now.ToString("yyMMddHHmmssfff") + n.ToString("000");
        }

        /// <summary>
        /// 分页查询：第一个表为 rowStart 到 rowEnd 行（从1起），第二个表为总数。
        /// table、fields、where 按嵌套在引号中的文本传入（引号成对），这里还原一层
        /// </summary>
        public static DataSet JGetDataSet(string key, string table, string fields, int rowStart, int rowEnd, string sortName, string sortOrder, string where)
        {
            table = Unquote(table);
            fields = Unquote(fields);
            where = Unquote(where);
            // Without sortName the rows are ordered by key alone; offset/fetch cannot run without
            // an order by.
            string order = string.IsNullOrEmpty(sortName) ? key : sortName + " " + sortOrder;
            // Example: rowStart 11 and rowEnd 20 give offset 10 rows fetch next 10 rows. Because
            // where follows "where 1=1", it must be empty or start with "and".
            string sql = "select " + fields + " from " + table + " where 1=1 " + where
                + " order by " + order + " offset " + (rowStart - 1) + " rows fetch next " + (rowEnd - rowStart + 1) + " rows only;"
                + " select count(*) from (select 1 as n from " + table + " where 1=1 " + where + ") as t";
            return DbHelper.Query(sql);
        }

        /// <summary>
        /// 成对的引号还原为一个；文本中有单个引号时原样使用
        /// </summary>
        private static string Unquote(string text)
        {
            // The regex finds any run of quotes of odd length. For example, a=''x'' becomes a='x',
            // while a='x' is returned unchanged.
            if (string.IsNullOrEmpty(text) || System.Text.RegularExpressions.Regex.IsMatch(text, "(?<!')'('')*(?!')")) return text;
            return text.Replace("''", "'");
        }
    }

    /// <summary>
    /// 以 using static 引入的公共方法（ChildHealthHandler.AdhdScreening 直接调用 CallBackCode、ReplaceAll）
    /// </summary>
    public static class JCzyqx
    {
        public static string CallBackCode(string code, string msg, string name, string data)
        {
            return JGeneral.JString.CallBackCode(code, msg, name, data);
        }

        public static string ReplaceAll(string text)
        {
            return JGeneral.JString.ReplaceAll(text);
        }
    }
}
