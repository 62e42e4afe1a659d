/*
 * Builds three summary reports over card records, each as one aggregate SQL query with one row per
 * collecting unit (cxdwid), and returns the rows as JSON. Each method first passes a permission
 * check. It then reads filters from the shared requst collection and builds the statement in
 * separate parts: where-conditions, an optional leading dqmc label column, the aggregate columns
 * and the group clause. The result table goes into the shared _json buffer. Both success and
 * failure end in JString.CallBackCode, using the shared strCode and strMsg fields.
 */
using BusinessLogic;
using JDBGeneral;
using System;
using System.Data;
using System.Linq;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Data.OleDb;
using System.Text;
using JGeneral;
using System.Web.SessionState;
using DataModels;

namespace AppEtbj
{
    public partial class sj_etbj_xsesc : AppInterFace.XsescInterFace
    {
        /// <summary>
        /// Doubles each single quote so a request value can be placed between quotes in the SQL
        /// text, e.g. O'Neil becomes O''Neil. A null input comes back as null.
        /// </summary>
        private static string SqlLiteral(string value)
        {
            return value == null ? null : value.Replace("'", "''");
        }

        #region 新生儿筛查统计分析相关
        /// <summary>
        /// 应用程序接口，干血斑建库情况统计表
        /// </summary>
        /// <returns></returns>
        public string QueryCardStatistics()
        {
            try
            {
                // strCode and strMsg are passed by ref, so when this check fails, the query is
                // skipped and the response carries whatever the check left in them.
                if (bLoginCzy.AppCheckOperator(currentOperator, "sj_xsesc_cxk", "total", ref strCode, ref strMsg))
                {
                    // strSql collects conditions that each begin with " and ". strzd holds the
                    // optional dqmc column and ends with a comma, so it can come before count(*).
                    // strwh becomes the full statement.
                    StringBuilder strSql = new StringBuilder();
                    StringBuilder strGp = new StringBuilder();
                    StringBuilder strwh = new StringBuilder();
                    StringBuilder strzd = new StringBuilder();
                    string strdqid = SqlLiteral(RegionBusiness.GetDqid(requst["dqid"]));
                    // The unit filter is added here whatever tjlx is.
                    if (!string.IsNullOrEmpty(requst["cxdwid"]))
                        strSql.Append(" and cxdwid = '" + SqlLiteral(requst["cxdwid"]) + "' ");
                    // rqlb chooses which date column the cxsj range filters. Any other value, or
                    // none, adds no date filter.
                    switch (requst["rqlb"])
                    {
                        case "cxsj":
                            if (!string.IsNullOrEmpty(requst["cxsj"]))
                            {
                                // cxsj has the form "start,end", and either part may be empty. A
                                // value with no comma gives only a lower bound.
                                string str_bgrq = requst["cxsj"].Split(',').Length == 0 ? "" : requst["cxsj"].Split(',')[0];
                                string str_ebgrq = requst["cxsj"].Split(',').Length > 1 ? requst["cxsj"].Split(',')[1] : "";

                                if (!string.IsNullOrEmpty(str_bgrq))
                                {
                                    strSql.Append(" and cxsj>='" + JString.GMTToLocal(str_bgrq).ToString("yyyy-MM-dd") + "'");
                                }
                                if (!string.IsNullOrEmpty(str_ebgrq))
                                {
                                    // The end bound is the day after the end date, so the whole
                                    // end day counts: an end day D becomes cxsj < D+1, and a time
                                    // late on D still matches.
                                    strSql.Append(" and cxsj<'" + JString.GMTToLocal(str_ebgrq).AddDays(1).ToString("yyyy-MM-dd") + "'");
                                }
                            }
                            break;
                        case "syrq":
                            // The syrq case filters the shsj column, but it still reads its range
                            // from the cxsj parameter.
                            if (!string.IsNullOrEmpty(requst["cxsj"]))
                            {
                                string str_bgrq = requst["cxsj"].Split(',').Length == 0 ? "" : requst["cxsj"].Split(',')[0];
                                string str_ebgrq = requst["cxsj"].Split(',').Length > 1 ? requst["cxsj"].Split(',')[1] : "";

                                if (!string.IsNullOrEmpty(str_bgrq))
                                {
                                    strSql.Append(" and shsj>='" + JString.GMTToLocal(str_bgrq).ToString("yyyy-MM-dd") + "'");
                                }
                                if (!string.IsNullOrEmpty(str_ebgrq))
                                {
                                    strSql.Append(" and shsj<'" + JString.GMTToLocal(str_ebgrq).AddDays(1).ToString("yyyy-MM-dd") + "'");
                                }
                            }
                            break;
                        default: break;
                    }
                    // tjlx sets the dqmc label and any extra filters. A missing or unknown value
                    // adds neither, so the rows then have no dqmc column.
                    string tjlx = requst["tjlx"];
                    if (!string.IsNullOrEmpty(tjlx))
                    {
                        switch (tjlx)
                        {
                            case "jg":
                                if (!string.IsNullOrEmpty(requst["cxdwid"]))
                                {
                                    strSql.Append(" and cxdwid = '" + SqlLiteral(requst["cxdwid"]) + "' ");
                                    // Because of the unit filter, only one group remains, and dqmc
                                    // is that unit's name.
                                    strzd.Append(DbHelper._DM + ".dbo.fun_pub_getdwmc('" + SqlLiteral(requst["cxdwid"]) + "') as dqmc,");
                                }
                                break;
                            case "dz":
                                if (!string.IsNullOrEmpty(strdqid))
                                {
                                    // This is a prefix match on the unit's region id. A strdqid of
                                    // "12" keeps units whose dqid is "1234" but not "2123".
                                    strSql.Append(" and (select top 1 dqid from " + DbHelper._DM + ".dbo.dm_xtgl_dwdm where zt=0 and dwid=cxdwid) like '" + strdqid + "%' ");
                                    // The label is the name for strdqid itself. It is the same on
                                    // every unit row.
                                    strzd.Append(DbHelper._DM + ".dbo.fun_pub_getdqfhmc('" + strdqid + "') as dqmc,");
                                }
                                break;
                            case "jgdz":
                                if (!string.IsNullOrEmpty(strdqid))
                                {
                                    strSql.Append(" and (select top 1 dqid from " + DbHelper._DM + ".dbo.dm_xtgl_dwdm where zt=0 and dwid=cxdwid) like '" + strdqid + "%' ");
                                    if (!string.IsNullOrEmpty(requst["cxdwid"]))
                                        strSql.Append(" and cxdwid = '" + SqlLiteral(requst["cxdwid"]) + "' ");
                                    strzd.Append(DbHelper._DM + ".dbo.fun_pub_getdqfhmc('" + strdqid + "') as dqmc,");
                                }
                                break;
                            default: break;
                        }
                    }

                    // There is one output row per unit. Each group holds at least one row, so the
                    // COUNT(*) denominators below are never zero.
                    strGp.Append(" group by cxdwid ");
                    strwh.Append("select   " + strzd.ToString() + " ");
                    strwh.Append("count(*) as xkzs,(select top 1 xzdqid from " + DbHelper._DM + ".dbo.dm_xtgl_dwdm where zt=0 and dwid=cxdwid) as dqid, ");
                    // Each share is count/total*100, kept to two decimals. Both sides are
                    // converted to decimal before dividing, because integer division would give 0.
                    // For example, 3 初采 cards out of 8 gives 37.50.
                    strwh.Append("sum(case when xklx='初采' then 1 else 0 end)  as cc,convert(decimal(18,2),convert(decimal(18,2),sum(case when xklx='初采' then 1 else 0 end)) /convert(decimal(18,2),COUNT(*))*100) as cczb, ");
                    strwh.Append("sum(case when xklx='不合格重采' then 1 else 0 end)  as bhgcc,convert(decimal(18,2),convert(decimal(18,2),sum(case when xklx='不合格重采' then 1 else 0 end)) /convert(decimal(18,2),COUNT(*))*100) as bhgcczb, ");
                    strwh.Append("sum(case when xklx='重测复查' then 1 else 0 end)  as ccfc,convert(decimal(18,2),convert(decimal(18,2),sum(case when xklx='重测复查' then 1 else 0 end)) /convert(decimal(18,2),COUNT(*))*100) as ccfczb, ");
                    strwh.Append("sum(case when xklx='阳性复查' then 1 else 0 end)  as yxfc,convert(decimal(18,2),convert(decimal(18,2),sum(case when xklx='阳性复查' then 1 else 0 end)) /convert(decimal(18,2),COUNT(*))*100) as yxfczb, ");
                    strwh.Append("sum(case when xklx='重采' then 1 else 0 end)  as congc,convert(decimal(18,2),convert(decimal(18,2),sum(case when xklx='重采' then 1 else 0 end)) /convert(decimal(18,2),COUNT(*))*100) as congczb,");
                    strwh.Append("sum(case when xklx='复采' then 1 else 0 end)  as fc,convert(decimal(18,2),convert(decimal(18,2),sum(case when xklx='复采' then 1 else 0 end)) /convert(decimal(18,2),COUNT(*))*100) as fczb");
                    // The left join keeps cards that have no active syxk row. Cards with a null
                    // cxdwid are excluded before grouping.
                    strwh.Append("  from  " + DbHelper._FN + ".dbo.sj_xsesc_cxk cxk left join " + DbHelper._FN + ".dbo.sj_xsesc_syxk syxk on syxk.xkid=cxk.xkid and syxk.zt=0  where cxk.zt=0  and cxdwid is not null " + strSql.ToString() + strGp.ToString());

                    DataTable dt = DbHelper.Query(strwh.ToString()).Tables[0];
                    // The grid JSON is appended to the shared _json buffer, which the return
                    // statement trims of trailing commas.
                    dt.Dispose(); _json.Append(JString.DataTableToDataGrid(dt));

                    strCode = StatusCode._200; strMsg = "数据获取成功";
                }
            }
            catch (Exception ex)
            {
                // Only the message is set here. strCode keeps the value it had before the
                // exception.
                strMsg = JString.ReplaceAll(ex.Message.ToString());
            }
            return JString.CallBackCode(strCode, strMsg, "data", _json.ToString().TrimEnd(','));
        }
        /// <summary>
        /// 应用程序接口，筛查卡不合格情况统计表
        /// </summary>
        /// <returns></returns>
        public string QueryRejectedCardStatistics()
        {
            try
            {
                if (bLoginCzy.AppCheckOperator(currentOperator, "sj_xsesc_cxk", "total", ref strCode, ref strMsg))
                {
                    StringBuilder strSql = new StringBuilder();
                    StringBuilder strGp = new StringBuilder();
                    StringBuilder strwh = new StringBuilder();
                    StringBuilder strzd = new StringBuilder();
                    // This region filter uses the unit's xzdqid and applies only when dqid is
                    // supplied.
                    if (!string.IsNullOrEmpty(requst["dqid"]))
                    {
                        string strdqid = SqlLiteral(RegionBusiness.GetDqid(requst["dqid"]));
                        strSql.Append(" and (select top 1 xzdqid from " + DbHelper._DM + ".dbo.dm_xtgl_dwdm where zt=0 and dwid= cxk.cxdwid) like '" + strdqid + "%' ");
                    }
                    if (!string.IsNullOrEmpty(requst["cxdwid"]))
                    {
                        // The unit filter is independent of tjlx in this report.
                        strSql.Append(" and cxk.cxdwid = '" + SqlLiteral(requst["cxdwid"]) + "' ");
                    }
                    if (!string.IsNullOrEmpty(requst["sysj"]))
                    {
                        // The range filters syxk.shsj. Cards with no matching syxk row have a null
                        // shsj, which fails both comparisons, so any date range drops them.
                        string str_bgrq = requst["sysj"].Split(',').Length == 0 ? "" : requst["sysj"].Split(',')[0];
                        string str_ebgrq = requst["sysj"].Split(',').Length > 1 ? requst["sysj"].Split(',')[1] : "";

                        if (!string.IsNullOrEmpty(str_bgrq))
                        {
                            strSql.Append(" and syxk.shsj>='" + JString.GMTToLocal(str_bgrq).ToString("yyyy-MM-dd") + "'");
                        }
                        if (!string.IsNullOrEmpty(str_ebgrq))
                        {
                            strSql.Append(" and syxk.shsj<'" + JString.GMTToLocal(str_ebgrq).AddDays(1).ToString("yyyy-MM-dd") + "'");
                        }
                    }
                    string tjlx = requst["tjlx"];

                    if (!string.IsNullOrEmpty(tjlx))
                    {
                        // In this report tjlx only picks the label, not a filter. shi, xian and
                        // xiang name each unit by a leading part of its xzdqid (4, 6 or 9
                        // characters, and shi adds '00'). jg, unknown values and a missing tjlx
                        // all fall back to the unit's own name.
                        switch (tjlx)
                        {
                            case "shi":
                                strzd.Append(DbHelper._DM + ".dbo.fun_pub_getdqfhmc((select top 1 left(xzdqid,4)+'00' from " + DbHelper._DM + ".dbo.dm_xtgl_dwdm where zt=0 and dwid=cxk.cxdwid)) as dqmc,");
                                break;
                            case "xian":
                                strzd.Append(DbHelper._DM + ".dbo.fun_pub_getdqfhmc((select top 1 left(xzdqid,6) from " + DbHelper._DM + ".dbo.dm_xtgl_dwdm where zt=0 and dwid=cxk.cxdwid)) as dqmc,");
                                break;
                            case "xiang":
                                strzd.Append(DbHelper._DM + ".dbo.fun_pub_getdqfhmc((select top 1 left(xzdqid,9) from " + DbHelper._DM + ".dbo.dm_xtgl_dwdm where zt=0 and dwid=cxk.cxdwid)) as dqmc,");
                                break;
                            case "jg":
                                strzd.Append(DbHelper._DM + ".dbo.fun_pub_getdwmc(cxk.cxdwid) as dqmc,");
                                break;
                            default:
                                strzd.Append(DbHelper._DM + ".dbo.fun_pub_getdwmc(cxk.cxdwid) as dqmc,");
                                break;
                        }
                    }
                    else
                    {
                        strzd.Append(DbHelper._DM + ".dbo.fun_pub_getdwmc(cxk.cxdwid) as dqmc,");
                    }

                    strGp.Append(" group by cxk.cxdwid ");
                    strwh.Append("select   " + strzd.ToString() + " ");
                    // dqid is the first active xzdqid found for the unit.
                    strwh.Append("count(*) as xkzs,(select top 1 xzdqid from " + DbHelper._DM + ".dbo.dm_xtgl_dwdm where zt=0 and dwid=cxk.cxdwid) as dqid, ");
                    // A card counts as rejected when bhgyy is non-null. xkhgl counts the null
                    // case, so bhgzb and xkhgl add up to 100 per unit. For example, 2 rejected out
                    // of 10 gives 20.00 and 80.00.
                    strwh.Append("sum(case when bhgyy  is not null then 1 else 0 end) as bhgzs,convert(decimal(18,2),convert(decimal(18,2),sum(case when bhgyy  is not null then 1 else 0 end)) /convert(decimal(18,2),COUNT(*))*100) as bhgzb, ");
                    strwh.Append("convert(decimal(18,2),convert(decimal(18,2),sum(case when bhgyy  is  null then 1 else 0 end)) /convert(decimal(18,2),COUNT(*))*100) as xkhgl, ");
                    // xkths needs clfs to be exactly '退回'. xkcc on the next line matches '重采'
                    // anywhere in clfs and gets no percentage.
                    strwh.Append("sum(case when clfs='退回' then 1 else 0 end) as xkths,convert(decimal(18,2),convert(decimal(18,2),sum(case when clfs='退回' then 1 else 0 end)) /convert(decimal(18,2),COUNT(*))*100) as xkthl, ");
                    strwh.Append("sum(case when clfs like '%重采%' then 1 else 0 end) as xkcc, ");
                    // Each reason is matched as a substring of bhgyy. A card whose bhgyy holds
                    // several reasons adds to each matching column, so azb1..azb8 can sum to more
                    // than bhgzs.
                    strwh.Append("sum(case when bhgyy like '%采血卡信息不全%' then 1 else 0 end)  as azb1,convert(decimal(18,2),convert(decimal(18,2),sum(case when  bhgyy like '%采血卡信息不全%' then 1 else 0 end)) /convert(decimal(18,2),COUNT(*))*100) as zb1,");
                    strwh.Append("sum(case when bhgyy like '%早产儿，低体重儿提前采血采血卡圆孔重复滴血%' then 1 else 0 end)  as azb2,convert(decimal(18,2),convert(decimal(18,2),sum(case when bhgyy like '%早产儿，低体重儿提前采血采血卡圆孔重复滴血%' then 1 else 0 end)) /convert(decimal(18,2),COUNT(*))*100) as zb2,");
                    // This pattern is contained in the reason text of zb2, so every card counted
                    // in azb2 is also counted in azb3.
                    strwh.Append("sum(case when bhgyy like '%采血卡圆孔重复滴血%' then 1 else 0 end)  as azb3,convert(decimal(18,2),convert(decimal(18,2),sum(case when bhgyy like '%采血卡圆孔重复滴血%' then 1 else 0 end)) /convert(decimal(18,2),COUNT(*))*100) as zb3,");
                    strwh.Append("sum(case when bhgyy like '%血滴有凝固%' then 1 else 0 end)  as azb4,convert(decimal(18,2),convert(decimal(18,2),sum(case when bhgyy like '%血滴有凝固%' then 1 else 0 end)) /convert(decimal(18,2),COUNT(*))*100) as zb4,");
                    strwh.Append("sum(case when bhgyy like '%每个血斑小于规定直径%' then 1 else 0 end)  as azb5,convert(decimal(18,2),convert(decimal(18,2),sum(case when bhgyy like '%每个血斑小于规定直径%' then 1 else 0 end)) /convert(decimal(18,2),COUNT(*))*100) as zb5,");
                    strwh.Append("sum(case when bhgyy like '%血滴未两面全部渗透%' then 1 else 0 end)  as azb6,convert(decimal(18,2),convert(decimal(18,2),sum(case when bhgyy like '%血滴未两面全部渗透%' then 1 else 0 end)) /convert(decimal(18,2),COUNT(*))*100) as zb6,");
                    strwh.Append("sum(case when bhgyy like '%血标本有磨损、破坏%' then 1 else 0 end)  as azb7,convert(decimal(18,2),convert(decimal(18,2),sum(case when bhgyy like '%血标本有磨损、破坏%' then 1 else 0 end)) /convert(decimal(18,2),COUNT(*))*100) as zb7,");
                    strwh.Append("sum(case when bhgyy like '%血标本被污染%' then 1 else 0 end)  as azb8,convert(decimal(18,2),convert(decimal(18,2),sum(case when bhgyy like '%血标本被污染%' then 1 else 0 end)) /convert(decimal(18,2),COUNT(*))*100) as zb8");
                    // Both joins are left joins on xkid. A card appears once for each matching
                    // pair of active syxk and bhgxk rows, and COUNT(*) counts those joined rows.
                    strwh.Append("  from  " + DbHelper._FN + ".dbo.sj_xsesc_cxk cxk left join " + DbHelper._FN + ".dbo.sj_xsesc_syxk syxk on syxk.xkid=cxk.xkid and syxk.zt=0  left join " + DbHelper._FN + ".dbo.sj_xsesc_bhgxk bhgxk on bhgxk.xkid=cxk.xkid and bhgxk.zt=0  where cxk.zt=0   " + strSql.ToString() + strGp.ToString());

                    DataTable dt = DbHelper.Query(strwh.ToString()).Tables[0];
                    dt.Dispose(); _json.Append(JString.DataTableToDataGrid(dt));

                    strCode = StatusCode._200; strMsg = "数据获取成功";
                }
            }
            catch (Exception ex)
            {
                strMsg = JString.ReplaceAll(ex.Message.ToString());
            }
            return JString.CallBackCode(strCode, strMsg, "data", _json.ToString().TrimEnd(','));
        }
        /// <summary>
        /// 应用程序接口，可疑阳性召回情况统计表
        /// </summary>
        /// <returns></returns>
        public string QueryUsableResultStatistics()
        {
            try
            {
                if (bLoginCzy.AppCheckOperator(currentOperator, "sj_xsesc_cxk", "total", ref strCode, ref strMsg))
                {
                    StringBuilder strSql = new StringBuilder();
                    StringBuilder strGp = new StringBuilder();
                    StringBuilder strwh = new StringBuilder();
                    StringBuilder strzd = new StringBuilder();

                    // qzsj has the same "start,end" form, and its end day is inclusive through the
                    // next-day bound.
                    if (!string.IsNullOrEmpty(requst["qzsj"]))
                    {
                        string str_bgrq = requst["qzsj"].Split(',').Length == 0 ? "" : requst["qzsj"].Split(',')[0];
                        string str_ebgrq = requst["qzsj"].Split(',').Length > 1 ? requst["qzsj"].Split(',')[1] : "";

                        if (!string.IsNullOrEmpty(str_bgrq))
                        {
                            strSql.Append(" and kyyx_qzsj>='" + JString.GMTToLocal(str_bgrq).ToString("yyyy-MM-dd") + "'");
                        }
                        if (!string.IsNullOrEmpty(str_ebgrq))
                        {
                            strSql.Append(" and kyyx_qzsj<'" + JString.GMTToLocal(str_ebgrq).AddDays(1).ToString("yyyy-MM-dd") + "'");
                        }
                    }
                    string tjlx = requst["tjlx"];
                    // strdqid is used only by the dq and jgdq cases.
                    string strdqid = SqlLiteral(RegionBusiness.GetDqid(requst["dqid"]));
                    if (!string.IsNullOrEmpty(tjlx))
                    {
                        switch (tjlx)
                        {
                            case "jg":
                                // In this report the unit filter is applied only through tjlx jg
                                // or jgdq, or when tjlx is missing. Other tjlx values ignore
                                // cxdwid.
                                if (!string.IsNullOrEmpty(requst["cxdwid"]))
                                {
                                    strSql.Append(" and cxdwid = '" + SqlLiteral(requst["cxdwid"]) + "' ");
                                    strzd.Append(DbHelper._DM + ".dbo.fun_pub_getdwmc('" + SqlLiteral(requst["cxdwid"]) + "') as dqmc,");
                                }
                                break;
                            case "dq":
                                if (!string.IsNullOrEmpty(strdqid))
                                {
                                    // The region match uses the unit's dqid column by prefix, the
                                    // same way as in the card statistics report.
                                    strSql.Append(" and (select top 1 dqid from " + DbHelper._DM + ".dbo.dm_xtgl_dwdm where zt=0 and dwid=cxdwid) like '" + strdqid + "%' ");
                                    strzd.Append(DbHelper._DM + ".dbo.fun_pub_getdqfhmc('" + strdqid + "') as dqmc,");
                                }
                                break;
                            case "jgdq":
                                if (!string.IsNullOrEmpty(strdqid))
                                {
                                    strSql.Append(" and (select top 1 dqid from " + DbHelper._DM + ".dbo.dm_xtgl_dwdm where zt=0 and dwid=cxdwid) like '" + strdqid + "%' ");
                                    if (!string.IsNullOrEmpty(requst["cxdwid"]))
                                        strSql.Append(" and cxdwid = '" + SqlLiteral(requst["cxdwid"]) + "' ");
                                    strzd.Append(DbHelper._DM + ".dbo.fun_pub_getdqfhmc('" + strdqid + "') as dqmc,");
                                }
                                break;
                            default: break;
                        }
                    }
                    else
                    {
                        // With no tjlx, the unit filter and its name label are added only when
                        // cxdwid is given. Otherwise every unit is listed with no dqmc column.
                        if (!string.IsNullOrEmpty(requst["cxdwid"]))
                        {
                            strSql.Append(" and cxdwid = '" + SqlLiteral(requst["cxdwid"]) + "' ");
                            strzd.Append(DbHelper._DM + ".dbo.fun_pub_getdwmc('" + SqlLiteral(requst["cxdwid"]) + "') as dqmc,");
                        }
                    }
                    strGp.Append(" group by cxdwid ");
                    strwh.Append("select   " + strzd.ToString() + " ");
                    // The total counts distinct etid values, but the numerators below sum rows. If
                    // one etid has several qualifying rows, each row adds to the numerator, and a
                    // share can then go above 100.
                    strwh.Append("count(distinct etid) as sczs,(select top 1 xzdqid from " + DbHelper._DM + ".dbo.dm_xtgl_dwdm where zt=0 and dwid=cxdwid) as dqid, ");
                    strwh.Append("sum(case when kyyx=1 then 1 else 0 end)  as kyyxes,convert(decimal(18,2),convert(decimal(18,2),sum(case when kyyx=1 then 1 else 0 end)) /convert(decimal(18,2),COUNT(distinct etid))*100) as kyyxezb, ");
                    // Recalled-and-found needs zh=1 with zh_suc=1, and lost needs zh=1 with
                    // zh_suc=0. Rows with zh=1 and a null zh_suc are counted by neither.
                    strwh.Append("sum(case when zh=1 and zh_suc=1 then 1 else 0 end)  as zhrs,convert(decimal(18,2),convert(decimal(18,2),sum(case when zh=1 and zh_suc=1 then 1 else 0 end)) /convert(decimal(18,2),COUNT(distinct etid))*100) as zhrszb,");
                    strwh.Append("sum(case when zh=1 and zh_suc=0  then 1 else 0 end)  as lsrs,convert(decimal(18,2),convert(decimal(18,2),sum(case when  zh=1 and zh_suc=0 then 1 else 0 end)) /convert(decimal(18,2),COUNT(distinct etid))*100) as lsrszb");
                    // This report reads only the card table, with no joins, so its counts are not
                    // multiplied by related rows.
                    strwh.Append("  from  " + DbHelper._FN + ".dbo.sj_xsesc_cxk where zt=0  and cxdwid is not null " + strSql.ToString() + strGp.ToString() + " ");
                    DataTable dt = DbHelper.Query(strwh.ToString()).Tables[0];
                    dt.Dispose(); _json.Append(JString.DataTableToDataGrid(dt));

                    strCode = StatusCode._200; strMsg = "数据获取成功";
                }
            }
            catch (Exception ex)
            {
                strMsg = JString.ReplaceAll(ex.Message.ToString());
            }
            return JString.CallBackCode(strCode, strMsg, "data", _json.ToString().TrimEnd(','));
        }
        #endregion
    }    
}
