/*
 * Binds kindergarten models to their tables: each class passes its base a table name and key
 * column, the bTable ones also DbHelper._ET, and names itself as the first type argument. The only
 * added logic is bSjjtetbj.GetModel, a single-row lookup by bj, nf and jj.
 */
using System.Linq;
using JDBGeneral;
using DataModels;

namespace BusinessLogic
{
    /// <summary>
    /// 中心学校代码 dm_zxxx
    /// </summary>
    public class bDmzxxx : bTable<bDmzxxx, dm_zxxx>
    {
        public bDmzxxx() : base(DbHelper._ET, "dm_zxxx", "zxxxid") { }
    }

    /// <summary>
    /// 幼儿园班级 sj_jtet_bj
    /// </summary>
    public class bSjjtetbj : bTable<bSjjtetbj, sj_jtet_bj>
    {
        public bSjjtetbj() : base(DbHelper._ET, "sj_jtet_bj", "bjid") { }

        /// <summary>
        /// 按班级id、年份和季节（nf、jj）取一个班级；找不到时为 null
        /// </summary>
        public static sj_jtet_bj GetModel(string yhid, string bj, string nf, string jj)
        {
            // A null or empty bj returns null before any query is built; nf and jj are passed on
            // as given, so the caller has to supply them.
            if (string.IsNullOrEmpty(bj))
            {
                return null;
            }
            // Select is called from a static method, so it is a static member inherited from
            // bTable; the three values go in as named parameters rather than into the condition
            // text, and FirstOrDefault turns no match into null.
            return Select(yhid, " and bjid=@bj and nf=@nf and jj=@jj",
                DbHelper.Parameter("@bj", bj), DbHelper.Parameter("@nf", nf), DbHelper.Parameter("@jj", jj)).FirstOrDefault();
        }
    }

    /// <summary>
    /// 托幼机构教职工健康体检 sj_jtet_jstj
    /// </summary>
    public class bSjjtetjstj : bTable<bSjjtetjstj, sj_jtet_jstj>
    {
        public bSjjtetjstj() : base(DbHelper._ET, "sj_jtet_jstj", "sjid") { }
    }

    /// <summary>
    /// 幼儿园儿童学籍 sj_jtet_xj
    /// </summary>
    public class bSjjtetxj : bTable<bSjjtetxj, sj_jtet_xj>
    {
        public bSjjtetxj() : base(DbHelper._ET, "sj_jtet_xj", "xjid") { }
    }

    /// <summary>
    /// 幼儿园儿童体检日志
    /// </summary>
    public class bRzsjjtetkbettj : bRzTable<bRzsjjtetkbettj, sj_jtet_kb_ettj>
    {
        public bRzsjjtetkbettj() : base("sj_jtet_kb_ettj", "sjid") { }
    }

    /// <summary>
    /// 托幼机构（幼儿园）日志
    /// </summary>
    public class bRzsjjtetyey : bRzTable<bRzsjjtetyey, sj_jtet_yey>
    {
        public bRzsjjtetyey() : base("sj_jtet_yey", "yeyid") { }
    }
}
