/*
 * Answers a vision-screening query for children and returns it as a JSON callback string. After an
 * operator permission check, it turns request values into a chain of " and ..." SQL conditions. It
 * then runs one grouped query that joins the child, basic-record and screening tables and turns
 * each screening stage into its own set of columns. The grid JSON goes into the shared _json
 * buffer, and the outcome is reported through the handler's strCode and strMsg fields, which
 * JString.CallBackCode packs into the returned string.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Web;
using JGeneral;
using JDBGeneral;
using AppYcf;
using AppInterFace;
using System.Data;
using System.Text;
using System.Web.UI;
namespace AppEtbj
{
    public partial class ChildHealthHandler
    {
        /// <summary>
        /// Always returns a CallBackCode string, whether access is denied, the query succeeds or an
        /// exception is caught; only success writes rows into _json.
        /// </summary>
        public string QueryScreening()
        {
            try
            {
                // strCode and strMsg are passed by ref, so when the check fails the body is
                // skipped and the return reports whatever code and message the check left in them.
                if (BusinessLogic.bLoginCzy.AppCheckOperator(this.currentOperator, "sj_et_slsc", "browse", ref strCode, ref strMsg))
                {
                    string kh = string.Empty;
                    string flid = string.Empty;
                    string order = "desc";
                    string osrt = "jbzl.jdrq";
                    string osrtfield = "xse.etid";
                    DataSet ds = new DataSet();
                    StringBuilder strSql = new StringBuilder();
                    // The requested dqid is used only if RegionBusiness.GetModel returns a model
                    // for this operator; otherwise the value from GetDqid is used untrimmed.
                    string dqid = BusinessLogic.RegionBusiness.GetDqid(requst["dqid"]);
                    DataModels.AdminRegion model = BusinessLogic.RegionBusiness.GetModel(this.currentOperator.yhid, dqid);
                    if (model != null)
                    {
                        dqid = model.dqid;
                        // Trailing zero pairs are cut so the value works as a LIKE prefix. For
                        // example, "330000" ends in "0000" and becomes "33", while "330100" fails
                        // the first test, ends in "00" and becomes "3301". A value such as
                        // "330102" stays as it is.
                        if (dqid.Substring(dqid.Length - 4) == "0000") { dqid = model.dqid.Remove(2, dqid.Length - 2); }
                        if (dqid.Substring(dqid.Length - 2) == "00") { dqid = dqid.Remove(4, dqid.Length - 4); }
                    }
                    string gsd_dqid = BusinessLogic.RegionBusiness.GetDqid(requst["gsd_dqid"]);
                    model = BusinessLogic.RegionBusiness.GetModel(this.currentOperator.yhid, gsd_dqid);
                    if (model != null)
                    {
                        gsd_dqid = model.dqid;
                        // Same trimming as for dqid. The result is escaped right after because it
                        // is later joined into the SQL text without another EscapeSql call.
                        if (gsd_dqid.Substring(gsd_dqid.Length - 4) == "0000") { gsd_dqid = model.dqid.Remove(2, gsd_dqid.Length - 2); }
                        if (gsd_dqid.Substring(gsd_dqid.Length - 2) == "00") { gsd_dqid = gsd_dqid.Remove(4, gsd_dqid.Length - 4); }
                    }
                    gsd_dqid = EscapeSql(gsd_dqid);
                    string hkdz_dqid = BusinessLogic.RegionBusiness.GetDqid(requst["hkdz_dqid"]);
                    model = BusinessLogic.RegionBusiness.GetModel(this.currentOperator.yhid, hkdz_dqid);
                    if (model != null)
                    {
                        hkdz_dqid = model.dqid;
                        // Same trimming and escaping for hkdz_dqid, which is only used together
                        // with gsd_dqid further down.
                        if (hkdz_dqid.Substring(hkdz_dqid.Length - 4) == "0000") { hkdz_dqid = model.dqid.Remove(2, hkdz_dqid.Length - 2); }
                        if (hkdz_dqid.Substring(hkdz_dqid.Length - 2) == "00") { hkdz_dqid = hkdz_dqid.Remove(4, hkdz_dqid.Length - 4); }
                    }
                    hkdz_dqid = EscapeSql(hkdz_dqid);
                    // Every fragment starts with " and" because strSql is placed after "where
                    // 1=1". An empty or missing value adds no condition, and each value is passed
                    // through EscapeSql before it is quoted.
                    if (!string.IsNullOrEmpty(requst["kh"]))
                    {
                        strSql.Append(" and jbzl.kh='" + EscapeSql(requst["kh"]) + "' ");
                    }
                    if (!string.IsNullOrEmpty(requst["xm"]))
                    {
                        strSql.Append(" and xse.xm='" + EscapeSql(requst["xm"]) + "' ");
                    }
                    if (!string.IsNullOrEmpty(requst["xb"]))
                    {
                        strSql.Append(" and xse.xb='" + EscapeSql(requst["xb"]) + "' ");
                    }
                    if (!string.IsNullOrEmpty(requst["mq_xm"]))
                    {
                        strSql.Append(" and xse.mq_xm='" + EscapeSql(requst["mq_xm"]) + "' ");
                    }
                    if (!string.IsNullOrEmpty(requst["fq_xm"]))
                    {
                        strSql.Append(" and xse.fq_xm='" + EscapeSql(requst["fq_xm"]) + "' ");
                    }
                    if (!string.IsNullOrEmpty(requst["csrq"]))
                    {
                        // csrq is read as "start,end", and either side may be empty. The start
                        // bound is inclusive. The end bound adds one day and uses "<", so the
                        // whole end day is included: an end day D becomes "< D+1".
                        var arr_csrq = requst["csrq"].Split(',').Length >= 1 ? requst["csrq"].Split(',')[0] : "";
                        var arr_csrq1 = requst["csrq"].Split(',').Length > 1 ? requst["csrq"].Split(',')[1] : "";
                        if (!string.IsNullOrEmpty(arr_csrq))
                        {
                            strSql.Append(" and xse.csrq>='" + JString.GMTToLocal(arr_csrq).ToString("yyyy-MM-dd") + "'");
                        }
                        if (!string.IsNullOrEmpty(arr_csrq1))
                        {
                            strSql.Append(" and xse.csrq<'" + JString.GMTToLocal(arr_csrq1).AddDays(1).ToString("yyyy-MM-dd") + "'");
                        }
                    }
                    // Each case compares the first 2, 4 or 6 characters of dqid with hkdz_dqid. An
                    // unlisted or missing hklb adds nothing. Because dqid may have been trimmed to
                    // 2 or 4 characters, a case that takes more characters than dqid has makes
                    // Substring throw, and the catch reports that message.
                    string hklb = requst["hklb"];
                    switch (hklb)
                    {
                        case "县内":
                            // "县内" keeps only rows whose hkdz_dqid starts with the same six
                            // characters.
                            strSql.Append(" and xse.hkdz_dqid like '" + EscapeSql(dqid.Substring(0, 6)) + "%'");
                            break;
                        case "县外":
                            strSql.Append(" and (xse.hkdz_dqid like '" + EscapeSql(dqid.Substring(0, 2)) + "%' and xse.hkdz_dqid not like '" + EscapeSql(dqid.Substring(0, 6)) + "%') ");
                            break;
                        case "市内":
                            // The two-character test is already implied by the four-character
                            // test, so "市内" is in effect a four-character prefix match.
                            strSql.Append(" and (xse.hkdz_dqid like '" + EscapeSql(dqid.Substring(0, 2)) + "%' and xse.hkdz_dqid  like '" + EscapeSql(dqid.Substring(0, 4)) + "%') ");
                            break;
                        case "市外":
                            strSql.Append(" and (xse.hkdz_dqid like '" + EscapeSql(dqid.Substring(0, 2)) + "%' and xse.hkdz_dqid not like '" + EscapeSql(dqid.Substring(0, 4)) + "%') ");
                            break;
                        case "市内县外":
                            // "市内县外" keeps rows that share the four-character prefix but not the
                            // six-character one.
                            strSql.Append(" and (xse.hkdz_dqid like '" + EscapeSql(dqid.Substring(0, 2)) + "%' and xse.hkdz_dqid  like '" + EscapeSql(dqid.Substring(0, 4)) + "%' and xse.hkdz_dqid not  like '" + EscapeSql(dqid.Substring(0, 6)) + "%') ");
                            break;
                        case "省内县外":
                            strSql.Append(" and (xse.hkdz_dqid like '" + EscapeSql(dqid.Substring(0, 2)) + "%' and  xse.hkdz_dqid not like '" + EscapeSql(dqid.Substring(0, 6)) + "%')");
                            break;
                        case "省内市外":
                            strSql.Append(" and (xse.hkdz_dqid like '" + EscapeSql(dqid.Substring(0, 2)) + "%' and xse.hkdz_dqid not like '" + EscapeSql(dqid.Substring(0, 4)) + "%')");
                            break;
                        case "省外":
                            // "省外" keeps only rows whose first two characters differ from those of
                            // dqid.
                            strSql.Append(" and xse.hkdz_dqid not like '" + EscapeSql(dqid.Substring(0, 2)) + "%'");
                            break;
                    }
                    // jsrq is the reference date for the nl age filters below. It is normalised to
                    // yyyy-MM-dd when given and left empty otherwise.
                    string jsrq = string.Empty;
                    if (!string.IsNullOrEmpty(requst["jsrq"]))
                    {
                        jsrq = JString.GMTToLocal(requst["jsrq"]).ToString("yyyy-MM-dd");
                    }
                    if (!string.IsNullOrEmpty(requst["nl"]))
                    {
                        // DATEDIFF(YEAR, ...) counts calendar-year boundaries, not full birthdays,
                        // so a birth in December and a jsrq in the following January give 1. An nl
                        // filter with an empty jsrq makes Convert.ToDateTime throw, and the catch
                        // reports it. Unlisted nl values add nothing.
                        switch (requst["nl"])
                        {
                            case "7岁以下":
                                strSql.Append(" and DATEDIFF(YEAR,xse.csrq,'" + Convert.ToDateTime(jsrq).ToString() + "')<7 ");
                                break;
                            case "7岁及以上":
                                strSql.Append(" and DATEDIFF(YEAR,xse.csrq,'" + Convert.ToDateTime(jsrq).ToString() + "')>=7");
                                break;
                            case "6岁":
                                strSql.Append(" and DATEDIFF(YEAR,xse.csrq,'" + Convert.ToDateTime(jsrq).ToString() + "')=6");
                                break;
                        }
                    }
                    if (!string.IsNullOrEmpty(requst["tzgl"]))
                    {
                        // Any non-empty tzgl enables this filter; its value is not inspected. The
                        // correlated subquery keeps children that have at least one sj_et_tzda row
                        // with zt=0.
                        strSql.Append(" and  ( select  count(*) from   "+DbHelper._ET+".dbo.sj_et_tzda where etid=xse.etid  and zt=0  )>0");
                    }

                    // dqlx picks which column or columns must start with the trimmed dqid prefix.
                    // "or" needs any of the three, "and" needs all three, and "mq_hkdz" checks
                    // sj_et_xse_jbqk through a subquery. Any other value adds no region filter
                    // here.
                    string dqlx = requst["dqlx"];
                    switch (dqlx)
                    {
                        case "hkdz":
                            strSql.Append(" and xse.hkdz_dqid like '" + EscapeSql(dqid) + "%'");
                            break;
                        case "jtzz":
                            strSql.Append(" and xse.jtzz_dqid like '" + EscapeSql(dqid) + "%'");
                            break;
                        case "gsd":
                            strSql.Append(" and  xse.gsd_dqid like '" + EscapeSql(dqid) + "%' ");
                            break;
                        case "mq_hkdz":
                            strSql.Append(" and xse.etid in (select etid from " + DbHelper._ET + ".dbo.sj_et_xse_jbqk where zt=0 and mq_hkdz_dqid like '" + EscapeSql(dqid) + "%')");
                            break;
                        case "or":
                            strSql.Append(" and (xse.jtzz_dqid like '" + EscapeSql(dqid) + "%' or xse.hkdz_dqid like '" + EscapeSql(dqid) + "%' or xse.gsd_dqid like '" + EscapeSql(dqid) + "%')");
                            break;
                        case "and":
                            strSql.Append(" and ( xse.jtzz_dqid like '" + EscapeSql(dqid) + "%' and xse.hkdz_dqid like '" + EscapeSql(dqid) + "%' and xse.gsd_dqid like '" + EscapeSql(dqid) + "%')");
                            break;

                    }
                    // Empty or "不限" adds nothing, and so does any value other than the two matched
                    // strings.
                    if (!string.IsNullOrEmpty(requst["ja"]) && requst["ja"] != "不限")
                    {
                        if (requst["ja"] == "已结案")
                        {
                            strSql.Append(" and jbzl.ja=1");
                        }
                        else if (requst["ja"] == "未结案")
                        {
                            strSql.Append(" and jbzl.ja=0");
                        }
                    }
                    // zc follows the same rule as ja: only "已转出" and "未转出" add a condition.
                    if (!string.IsNullOrEmpty(requst["zc"]) && requst["zc"] != "不限")
                    {
                        if (requst["zc"] == "已转出")
                        {
                            strSql.Append(" and jbzl.zc=1");
                        }
                        else if (requst["zc"] == "未转出")
                        {
                            strSql.Append(" and jbzl.zc=0");
                        }
                    }
                    // The parentheses keep the optional OR on gsdwid inside a single AND term.
                    // gsdwid on its own, without jddwid, is ignored.
                    if (!string.IsNullOrEmpty(requst["jddwid"]))
                    {
                        strSql.Append("  and (jbzl.jdyyid = '" + EscapeSql(requst["jddwid"]) + "' ");
                        if (!string.IsNullOrEmpty(requst["gsdwid"]))
                        {
                            strSql.Append(" or  xse.gsdwid = '" + EscapeSql(requst["gsdwid"]) + "'");
                        }
                        strSql.Append(" )");
                    }
                    // Presence is tested on the raw request value, but the appended text uses the
                    // trimmed and escaped gsd_dqid. hkdz_dqid takes effect only when gsd_dqid is
                    // also given.
                    if (!string.IsNullOrEmpty(requst["gsd_dqid"]))
                    {
                        strSql.Append(" and (xse.gsd_dqid like '" + gsd_dqid + "%' ");
                        if (!string.IsNullOrEmpty(requst["hkdz_dqid"]))
                        {
                            strSql.Append(" or  xse.hkdz_dqid like '" + hkdz_dqid + "%' ");
                        }
                        strSql.Append(" )");
                    }
                    string strsql_1 = string.Empty;
                    // This builds a pivot: one output row per grouped child. Each MAX(case ...)
                    // column takes values only from screening rows of one stage, and MAX skips the
                    // nulls from other stages. If two rows share a stage, the larger value wins,
                    // and that stage's columns may come from different rows. The first stage
                    // matches by LIKE and the others match exactly. Stages 4岁 to 6岁 return sl_z
                    // and sl_y instead of ztqk.
                    strsql_1 += " select  xse.xm,xse.xb,xse.csrq,xse.fq_xm,xse.mq_xm,xse.lxdh,xse.sfz_hm,xse.gsdwmc,jbzl.sznl,jbzl.kh, MAX(case when slsc.pc_mc like '%出院后一周%' then slsc.rq else null end)  as sc_7t_sj,  MAX(case when slsc.pc_mc like '%出院后一周%' then slsc.ztqk else null end)  as sc_7t_zd,  MAX(case when slsc.pc_mc like '%出院后一周%' then slsc.sznl else null end)  as sc_7t_nl,  MAX(case when slsc.pc_mc='28-30天' then slsc.rq else null end)  as sc_28_30_sj,  MAX(case when slsc.pc_mc='28-30天' then slsc.ztqk else null end)  as sc_28_30_zd,  MAX(case when slsc.pc_mc='28-30天' then slsc.sznl else null end)  as sc_28_30_nl,  MAX(case when slsc.pc_mc='3月龄' then slsc.rq else null end) as sc_03_sj,  MAX(case when slsc.pc_mc='3月龄' then slsc.ztqk else null end)  as sc_03_zd,  MAX(case when slsc.pc_mc='3月龄' then slsc.sznl else null end)  as sc_03_nl,  MAX(case when slsc.pc_mc='6月龄' then slsc.rq else null end)  as sc_06_sj,  MAX(case when slsc.pc_mc='6月龄' then slsc.ztqk else null end)  as sc_06_zd,  MAX(case when slsc.pc_mc='6月龄' then slsc.sznl else null end)  as sc_06_nl,  MAX(case when slsc.pc_mc='8月龄' then slsc.rq else null end)  as sc_08_sj,  MAX(case when slsc.pc_mc='8月龄' then slsc.ztqk else null end)  as sc_08_zd,  MAX(case when slsc.pc_mc='8月龄' then slsc.sznl else null end)  as sc_08_nl,  MAX(case when slsc.pc_mc='12月龄' then slsc.rq else null end)  as sc_012_sj,  MAX(case when slsc.pc_mc='12月龄' then slsc.ztqk else null end)  as sc_012_zd,  MAX(case when slsc.pc_mc='12月龄' then slsc.sznl else null end)  as sc_012_nl,  MAX(case when slsc.pc_mc='18月龄' then slsc.rq else null end)  as sc_018_sj,  MAX(case when slsc.pc_mc='18月龄' then slsc.ztqk else null end)  as sc_018_zd,  MAX(case when slsc.pc_mc='18月龄' then slsc.sznl else null end)  as sc_018_nl,  MAX(case when slsc.pc_mc='24月龄' then slsc.rq else null end)  as sc_024_sj,  MAX(case when slsc.pc_mc='24月龄' then slsc.ztqk else null end)  as sc_024_zd,  MAX(case when slsc.pc_mc='24月龄' then slsc.sznl else null end)  as sc_024_nl,  MAX(case when slsc.pc_mc='30月龄' then slsc.rq else null end)  as sc_030_sj,  MAX(case when slsc.pc_mc='30月龄' then slsc.ztqk else null end)  as sc_030_zd,  MAX(case when slsc.pc_mc='30月龄' then slsc.sznl else null end)  as sc_030_nl,  MAX(case when slsc.pc_mc='3岁' then slsc.rq else null end)  as sc_3_sj,  MAX(case when slsc.pc_mc='3岁' then slsc.ztqk else null end)  as sc_3_zd,  MAX(case when slsc.pc_mc='3岁' then slsc.sznl else null end)  as sc_3_nl,  MAX(case when slsc.pc_mc='4岁' then slsc.rq else null end)  as sc_4_sj,  MAX(case when slsc.pc_mc='4岁' then slsc.sznl else null end)  as sc_4_nl,  MAX(case when slsc.pc_mc='4岁' then slsc.sl_z else null end)  as sc_4_slz,  MAX(case when slsc.pc_mc='4岁' then slsc.sl_y else null end)  as sc_4_sly,  MAX(case when slsc.pc_mc='5岁' then slsc.rq else null end)  as sc_5_sj,  MAX(case when slsc.pc_mc='5岁' then slsc.sznl else null end)  as sc_5_nl,  MAX(case when slsc.pc_mc='5岁' then slsc.sl_z else null end)  as sc_5_slz,  MAX(case when slsc.pc_mc='5岁' then slsc.sl_y else null end)  as sc_5_sly,  MAX(case when slsc.pc_mc='6岁' then slsc.rq else null end)  as sc_6_sj,  MAX(case when slsc.pc_mc='6岁' then slsc.sznl else null end)  as sc_6_nl,  MAX(case when slsc.pc_mc='6岁' then slsc.sl_z else null end)  as sc_6_slz,  MAX(case when slsc.pc_mc='6岁' then slsc.sl_y else null end)  as sc_6_sly ";
                    // The inner joins drop children that have no active (zt=0) basic record or
                    // screening row. The grouped columns must match the non-aggregated columns
                    // selected above.
                    strsql_1 += "  from   "+DbHelper._ET+".dbo.sj_et_xse xse     inner join "+DbHelper._ET+".dbo.sj_etbj_jbzl jbzl on jbzl.etid=xse.etid and jbzl.zt=0 and xse.zt=0  inner join "+DbHelper._ET+".dbo.sj_et_slsc slsc on slsc.etid=xse.etid and slsc.zt=0  where 1=1 " + strSql.ToString() + " group by   xse.xm,xse.xb,xse.csrq,xse.fq_xm,xse.mq_xm,xse.lxdh,xse.sfz_hm,xse.gsdwmc,jbzl.sznl,jbzl.kh  ";
                    ds = DbHelper.Query(strsql_1.ToString());
                    ds.Dispose();
                    // Only the first table of the result is converted, and the grid JSON is
                    // appended to the shared _json buffer.
                    this._json.Append(JString.DataTableToDataGrid(ds.Tables[0]));
                    // The success code and message are set only after the query and the conversion
                    // have both completed.
                    strCode = StatusCode._200;
                    strMsg = "数据获取成功";
                }

            }
            catch (Exception ex)
            {
                // strCode is left as it was, so the caller sees the earlier code together with the
                // exception text after it passes through ReplaceAll.
                this.strMsg = JString.ReplaceAll(ex.Message.ToString());
            }
            // Trailing commas are trimmed from _json before it is wrapped under the "data" key
            // with the code and message.
            return JString.CallBackCode(strCode, strMsg, "data", this._json.ToString().TrimEnd(new char[] { ',' }));
        }
    }
}
