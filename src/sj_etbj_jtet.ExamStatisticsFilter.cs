/*
 * Derives the statistics where clause from tjbgdWhere by plain text replacement. ettj. becomes
 * jtet., and bj.bh and kxx.kh become correlated subqueries in the _ET database; byWhere is always
 * empty.
 */
using JDBGeneral;

namespace AppEtbj
{
    public partial class sj_etbj_jtet
    {
        /// <summary>
        /// 体检统计表的查询条件：条件同体检报告单（tjbgdWhere），体检表的别名为 jtet，班级号与卡号取自子查询；排序由调用处按 pxfs 给出
        /// </summary>
        private void tjtjbWhere(out string byWhere, out string where)
        {
            // The kxx subquery refers to xse.grid, so the caller's query must contain a table
            // aliased xse.
            byWhere = string.Empty;
            where = tjbgdWhere().Replace("ettj.", "jtet.")
                .Replace("bj.bh", "(select bj.bh from " + DbHelper._ET + ".dbo.sj_jtet_bj bj where bj.bjid=jtet.bjid and bj.zt=0)")
                .Replace("kxx.kh", "(select max(kxx.kh) from " + DbHelper._ET + ".dbo.sj_fybj_kxx kxx where kxx.grid=xse.grid and kxx.zt=0)");
        }
    }
}
