/*
 * Loads a logged-in operator and answers two access questions about them. LoadCzy fills loginCzy
 * from the operator, unit, area and department rows, including czyjb and dqid_xq, which checkGxdw
 * later relies on. AppCheckOperator looks up a permission row by czyid. Both checks return false
 * for a null operator, so a failed load leads to refusal rather than an exception.
 */
using System.Data;
using System.Linq;
using DataModels;
using JDBGeneral;
using JGeneral;

namespace BusinessLogic
{
    /// <summary>
    /// 数据操作方式（权限）
    /// </summary>
    public enum DataOperational
    {
        browse, add, edit, delete, print, audition, total
    }

    /// <summary>
    /// 登录操作员：读取操作员、检查操作权限与管辖单位
    /// </summary>
    public static class bLoginCzy
    {
        /// <summary>
        /// Indexed by czyjb. Slot 0 is empty, so levels 1 to 8 map to names.
        /// </summary>
        private static readonly string[] JbMc = { "", "全国", "省级", "市级", "县级", "乡级", "村级", "组", "号" };

        /// <summary>
        /// 按操作员id与科室id读取操作员及其单位、地区；没有时为 null
        /// </summary>
        public static loginCzy LoadCzy(string czyid, string ksid)
        {
            // The inner join drops operators whose dwid has no unit row, and zt=0 drops operators
            // with any other zt. The left joins leave the area and department columns null when
            // there is no match, and ks matches only when ksid belongs to the operator's own unit.
            DataTable dt = DbHelper.Query("select czy.czyid,czy.yhid,czy.dwid,czy.xm,czy.mc,czy.ryid,czy.lxdh,dw.mc as dwmc,dw.gl_jb as czyjb,dw.dqid,dw.dqid_xq,dq.dqfhmc,ks.ksid,ks.mc as ksmc"
                + " from " + DbHelper._DM + ".dbo.dm_xtgl_czy czy inner join " + DbHelper._DM + ".dbo.dm_xtgl_dwdm dw on dw.dwid=czy.dwid"
                + " left join " + DbHelper._DM + ".dbo.dm_xtgl_xzdq dq on dq.dqid=dw.dqid"
                + " left join " + DbHelper._DM + ".dbo.dm_xtgl_dwdm_bmks ks on ks.dwid=czy.dwid and ks.ksid=@ksid"
                + " where czy.czyid=@czyid and czy.zt=0",
                DbHelper.Parameter("@czyid", czyid), DbHelper.Parameter("@ksid", ksid)).Tables[0];
            if (dt.Rows.Count == 0) return null;
            loginCzy czy = ModelMap.ToModel<loginCzy>(dt.Rows[0]);
            // A czyjb of 99 gives "本单位" and 3 gives "市级". Zero, negative values and any other
            // value from 9 up give "".
            czy.czyjbmc = czy.czyjb == 99 ? "本单位" : czy.czyjb > 0 && czy.czyjb < JbMc.Length ? JbMc[czy.czyjb] : "";
            return czy;
        }

        /// <summary>
        /// 检查操作员对表（功能）的操作权限；无权限时返回 false 并给出状态码与信息
        /// </summary>
        public static bool AppCheckOperator(loginCzy czy, string bm, string czfs, ref string strCode, ref string strMsg)
        {
            if (czy == null)
            {
                strCode = StatusCode._400;
                strMsg = "操作员不存在或登录已超时";
                return false;
            }
            // All three values must match exactly, and duplicate permission rows still count as
            // one grant.
            object n = DbHelper.GetSingle("select count(*) from " + DbHelper._DM + ".dbo.dm_xtgl_czyqx where czyid=@czyid and bm=@bm and czfs=@czfs",
                DbHelper.Parameter("@czyid", czy.czyid), DbHelper.Parameter("@bm", bm), DbHelper.Parameter("@czfs", czfs));
            if (System.Convert.ToInt32(n) > 0) return true;
            strCode = StatusCode._400;
            strMsg = "没有" + bm + "的" + czfs + "权限";
            return false;
        }

        /// <summary>
        /// 单位是否为操作员的本单位或其辖区内的下级单位
        /// </summary>
        public static bool checkGxdw(loginCzy czy, string dwid)
        {
            if (czy == null || string.IsNullOrEmpty(dwid)) return false;
            // The operator's own unit passes without a query.
            if (dwid == czy.dwid) return true;
            // Worked case: an operator with czyjb 4 passes a unit whose gl_jb is 5 and whose dqid
            // starts with the shortened dqid_xq. A unit with gl_jb 4 or less fails even inside
            // that area.
            object n = DbHelper.GetSingle("select count(*) from " + DbHelper._DM + ".dbo.dm_xtgl_dwdm where dwid=@dwid and gl_jb>@jb and dqid like @dqid",
                DbHelper.Parameter("@dwid", dwid), DbHelper.Parameter("@jb", czy.czyjb), DbHelper.Parameter("@dqid", JString.ShorDqid(czy.dqid_xq) + "%"));
            return System.Convert.ToInt32(n) > 0;
        }
    }
}
