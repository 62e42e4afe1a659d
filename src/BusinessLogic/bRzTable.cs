/*
 * Builds change-log and exception-log inserts. Each bRz subclass names its table and key column in
 * its constructor, and one instance per subclass, held in Map, supplies those names to the static
 * methods. WrieteRzSql only returns SQL text, for callers that batch statements, while WrieteRz
 * executes it at once. Exception logging uses parameters and swallows its own failures.
 */
using System;
using DataModels;
using JDBGeneral;
using Newtonsoft.Json;

namespace BusinessLogic
{
    /// <summary>
    /// 数据变更日志：各 bRz* 类在构造函数中给出所记的表和主键，日志行写入 rz_sjbg
    /// </summary>
    public abstract class bRzTable<TSelf, T> where TSelf : bRzTable<TSelf, T>, new() where T : class
    {
        /// <summary>
        /// Static fields belong to each closed generic type, so every bRz subclass gets its own
        /// Map, created once on first use.
        /// </summary>
        private static readonly TSelf Map = new TSelf();
        protected readonly string Table, Key;

        protected bRzTable(string table, string key)
        {
            Table = table;
            Key = key;
        }

        /// <summary>
        /// 日志插入语句：记录变更前的整行数据、操作方式与说明
        /// </summary>
        public static string WrieteRzSql(T model, loginCzy czy, string czfs, string czsm)
        {
            return RzSql(model, czy.yhid, czy.dwid, czy.czyid, czy.xm, czfs, czsm);
        }

        protected static string RzSql(T model, string yhid, string dwid, string czyid, string czyxm, string czfs, string czsm)
        {
            // Values are inlined through Text rather than bound as parameters. The key value comes
            // from typeof(T).GetField(Map.Key), so a key name that is not a public field of T
            // leaves GetField null and the GetValue call then throws. sjnr holds the whole model
            // passed in, serialized as JSON.
            return "insert into " + DbHelper._ET + ".dbo.rz_sjbg (rzid,yhid,dwid,bm,zjid,czfs,czsm,sjnr,czyid,czyxm,czsj) values ("
                + string.Join(",", Text(JImportData.GetTableid(dwid)), Text(yhid), Text(dwid), Text(Map.Table),
                    Text(Convert.ToString(typeof(T).GetField(Map.Key).GetValue(model))), Text((czfs ?? "").Trim()), Text(czsm),
                    Text(JsonConvert.SerializeObject(model)), Text(czyid), Text(czyxm), "getdate()") + ")";
        }

        public static void WrieteRz(T model, loginCzy czy, string czfs, string czsm)
        {
            DbHelper.ExecuteSql(WrieteRzSql(model, czy, czfs, czsm));
        }

        private static string Text(string value)
        {
            // A null value becomes the bare keyword null; otherwise single quotes are doubled, so
            // a'b becomes N'a''b'.
            return value == null ? "null" : "N'" + value.Replace("'", "''") + "'";
        }
    }

    /// <summary>
    /// 异常日志
    /// </summary>
    public static class bRzexcption
    {
        public static void WriteExcption(string czmc, Exception ex, loginCzy czy)
        {
            try
            {
                DbHelper.ExecuteSql("insert into " + DbHelper._ET + ".dbo.rz_excption (czmc,ycxx,ycnr,czyid,czyxm,dwid,czsj) values (@czmc,@ycxx,@ycnr,@czyid,@czyxm,@dwid,getdate())",
                    DbHelper.Parameter("@czmc", czmc), DbHelper.Parameter("@ycxx", ex.Message), DbHelper.Parameter("@ycnr", ex.ToString()),
                    DbHelper.Parameter("@czyid", czy == null ? null : czy.czyid), DbHelper.Parameter("@czyxm", czy == null ? null : czy.xm),
                    DbHelper.Parameter("@dwid", czy == null ? null : czy.dwid));
            }
            catch (Exception)
            {
                // 写日志失败不影响原操作的返回
            }
        }
    }
}
