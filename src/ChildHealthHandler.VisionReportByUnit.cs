/*
 * Builds and maintains a per-unit statistics report over child records, and serves every request
 * for it from one handler. The handler reads its filters from requst and checks the operator's
 * browse right on sj_etbj_bb_slsc. Then, by the type and ff parameters, it counts live records per
 * unit, reads saved report rows back, toggles their lock, saves edited or generated rows, or lists
 * per-child detail. Each filter is written into up to three WHERE builders (live tables, saved
 * rows for 数据查询, saved rows for the 数据统计 view), so a new filter usually belongs in all three. Live
 * counts come back with an empty sjid, which the save branch uses to find or create the matching
 * saved row. State is shared through the class fields requst, currentOperator, strCode, strMsg and
 * _json, and every outcome, exceptions included, leaves through the one CallBackCode return.
 */
using DataModels;
using Newtonsoft.Json.Linq;
using System;
using System.Data;
using System.Text;
using System.Collections;
using System.Web;
using dbComm = BusinessLogic;
using AppComm = AppInterFace;
using staComm = JGeneral;
using hitCare = eroStandComm;
using JGeneral;
using JDBGeneral;
using eroStandComm;

namespace AppEtbj
{
    public partial class ChildHealthHandler
    {
        /// <summary>
        /// Returns the JSON envelope from CallBackCode. strCode is set to 200 only inside a branch
        /// that finished its work; a failed permission check, an unknown ff or an exception leaves
        /// strCode as it stood and puts the reason in strMsg.
        /// </summary>
        public string BuildReportResponse2()
        {
            // Any exception below, from a bad region code, malformed JSON or a non-numeric field,
            // is caught at the end and becomes the returned message; no batched SQL is run in that
            // case, since execution comes last in each branch.
            try
            {
                string gsdxd = requst["gsdxd"];//公示地域
                string tjfs = requst["tjfs"];//统计方式(公示地，调整地)
                string ja = requst["ja"];//结案
                string zc = requst["zc"];//转出
                string bblx = requst["bblx"];//报表类型
                string bbnf = requst["bbnf"];//报表年份
                string yf = requst["yf"];//月份
                string rq1 = requst["rq1"];//起始日期
                string rq2 = requst["rq2"];//结束日期
                string hklb = requst["hklb"];//户口类别
                string sjly = requst["sjly"];//数据来源
                string tjlx = requst["tjlx"];//统计类型
                string nlms = requst["nlms"];//年龄描述
                string gsd_arrdqid = requst["gsd_arrdqid"];//公示地地区
                string fwly = requst["fwly"];//服务来源
                string zbmc = requst["zbmc"];//指标名称
                string hzfs = requst["hzfs"];//汇总方式
                // strbuilder holds the single SELECT a query branch sends; _sqlarry collects one
                // statement per edited row for the lock and save branches, which run as one batch.
                StringBuilder strbuilder = new StringBuilder();
                ArrayList _sqlarry = new ArrayList();
                string strWhere = string.Empty;
                string strWhere1 = string.Empty;
                // _sb_where filters the joined live tables through their aliases (slsc, tzda,
                // xse). _sb_where1 filters saved rows for the 数据查询 read-back. _sb_where2 filters
                // saved rows for the 数据统计 view. They share most conditions but differ in column
                // names.
                StringBuilder _sb_where = new StringBuilder();
                StringBuilder _sb_where1 = new StringBuilder();
                StringBuilder _sb_where2 = new StringBuilder();
                // Cleared here because the save branch refuses to run its batch when any message
                // is present, including the region-level prompts set further down.
                strMsg = string.Empty;
                DataSet _mydataset = new DataSet();
                // Annual report types force the month to "0". The query filters therefore ask for
                // yf='0', new saved rows store "0", and the save lookup drops its month condition
                // for these two types.
                if (bblx == "nbb" || bblx == "khnbb")
                {
                    yf = "0";
                }
                // The code passed on is whatever GetDqid returns for the raw request value; the
                // trimming below relies on it being at least four characters.
                if (!string.IsNullOrEmpty(gsd_arrdqid))
                {
                    gsd_arrdqid = dbComm.RegionBusiness.GetDqid(requst["gsd_arrdqid"]);
                }
                // The residence categories below compare against the full code.
                string hklb_dqid = gsd_arrdqid;
                // Trailing zeros are trimmed so the code becomes a LIKE prefix. For example,
                // "330000" loses everything after two characters and becomes "33". "330100" fails
                // the first test, passes the second, and becomes "3301". A code shorter than four
                // characters, or a missing one, throws here and ends in the catch.
                if (gsd_arrdqid.Substring(gsd_arrdqid.Length - 4) == "0000")
                {
                    gsd_arrdqid = gsd_arrdqid.Remove(2, gsd_arrdqid.Length - 2);
                }
                if (gsd_arrdqid.Substring(gsd_arrdqid.Length - 2) == "00")
                {
                    gsd_arrdqid = gsd_arrdqid.Remove(4, gsd_arrdqid.Length - 4);
                }
                // type picks the report mode and ff the action within it; both are matched against
                // fixed Chinese literals further down.
                string type = requst["type"];
                string funname = requst["ff"];
                // Both dates are turned into local-time text. That text is pasted into the date
                // conditions and parsed again with Convert.ToDateTime when a new saved row is
                // created.
                if (!string.IsNullOrEmpty(rq1))
                    rq1 = JString.GMTToLocal(requst["rq1"]).ToString();
                if (!string.IsNullOrEmpty(rq2))
                    rq2 = JString.GMTToLocal(requst["rq2"]).ToString();
                // The right checked is "browse" on sj_etbj_bb_slsc, and it guards every action,
                // writes included. When it fails no branch runs, and the reply carries whatever
                // strCode and strMsg the check left.
                if (dbComm.bLoginCzy.AppCheckOperator(currentOperator, "sj_etbj_bb_slsc", "browse", ref strCode, ref strMsg))
                {
                    // The report year limits the live records by the year of slsc.rq and the saved
                    // rows by their stored nf.
                    _sb_where.Append(" and year(slsc.rq)='" + EscapeSqlText(bbnf) + "' ");
                    _sb_where1.Append(" and nf='" + EscapeSqlText(bbnf) + "'  ");
                    _sb_where2.Append(" and nf='" + EscapeSqlText(bbnf) + "'  ");
                    // Live records are limited by their own rq date. Saved rows are limited by the
                    // tjsj1/tjsj2 range stored when they were created, so a saved row matches only
                    // if its stored range lies inside the requested one.
                    if (!string.IsNullOrEmpty(rq1))
                    {
                        _sb_where.Append(@" and slsc.rq>='" + rq1 + "'");
                        _sb_where1.Append(@" and tjsj1>='" + rq1 + "'");
                        _sb_where2.Append(@" and tjsj1>='" + rq1 + "'");

                    }
                    if (!string.IsNullOrEmpty(rq2))
                    {
                        _sb_where.Append(@" and slsc.rq<='" + rq2 + "'");
                        _sb_where1.Append(@" and tjsj2<='" + rq2 + "'");
                        _sb_where2.Append(@" and tjsj2<='" + rq2 + "'");
                    }
                    // tjfs limits saved rows to those stored with the same dl value, which the
                    // save branch writes from tjfs. The gsdw choice also adds the start-date
                    // condition to _sb_where2 a second time; the live query has no counterpart.
                    if (tjfs == "gsdw")
                    {
                        strWhere1 = "group by xse.gsdwid";
                        _sb_where1.Append(" and dl='gsdw'");
                        _sb_where2.Append(" and tjsj1>='" + rq1 + "'");
                        _sb_where2.Append(" and dl='gsdw'");
                    }
                    else if (tjfs == "tzdw")
                    {
                        _sb_where1.Append(" and dl='tzdw'");
                        _sb_where2.Append(" and dl='tzdw'");
                    }
                    // Live records keep ja as 0/1 in tzda, while saved rows store the chosen label
                    // as text. "不限" therefore filters only saved rows, and any other value adds no
                    // condition anywhere.
                    if (ja == "未结案")
                    {
                        _sb_where.Append(@" and tzda.ja=0");
                        _sb_where1.Append(@" and ja='未结案'");
                        _sb_where2.Append(@" and ja='未结案'");
                    }
                    else if (ja == "已结案")
                    {
                        _sb_where.Append(@" and tzda.ja=1");
                        _sb_where1.Append(@" and ja='已结案'");
                        _sb_where2.Append(@" and ja='已结案'");
                    }
                    else if (ja == "不限")
                    {
                        _sb_where1.Append(@" and ja='不限'");
                        _sb_where2.Append(@" and ja='不限'");
                    }
                    // Same pattern as ja: a 0/1 flag on the live tzda row, the label text on saved
                    // rows, and "不限" touching saved rows only.
                    if (zc == "已转出")
                    {
                        _sb_where.Append(@" and tzda.zc=1");
                        _sb_where1.Append(@" and zc='已转出'");
                        _sb_where2.Append(@" and zc='已转出'");
                    }
                    else if (zc == "未转出")
                    {
                        _sb_where.Append(@" and tzda.zc=0");
                        _sb_where1.Append(@" and zc='未转出'");
                        _sb_where2.Append(@" and zc='未转出'");
                    }
                    else if (zc == "不限")
                    {
                        _sb_where1.Append(@" and zc='不限'");
                        _sb_where2.Append(@" and zc='不限'");
                    }
                    // tzzt limits only the live records, by tzda.ly. It is neither stored nor
                    // filtered on saved rows, so the read-back cannot tell two reports apart that
                    // differ only in it.
                    if (!string.IsNullOrEmpty(requst["tzzt"]))
                    {
                        if (requst["tzzt"] != "不限")
                            _sb_where.Append(@" and tzda.ly='" + EscapeSqlText(requst["tzzt"]) + "'");
                    }

                    // Each residence category stores its own hklb on saved rows, and compares
                    // prefixes of the child's hkdz_dqid with prefixes of the full selected code.
                    // For a selected code "330102…", the prefixes are "33", "3301" and "330102";
                    // each needs the code to have at least as many characters as the prefix it
                    // cuts.
                    switch (hklb)
                    {
                        // Keeps children whose residence code shares the first six characters,
                        // e.g. anything starting "330102".
                        case "bxian":
                            {
                                _sb_where1.Append(@" and hklb='bxian'");
                                _sb_where2.Append(@" and hklb='bxian'");
                                _sb_where.Append(" and xse.hkdz_dqid like '" + EscapeSqlText(hklb_dqid.Substring(0, 6)) + "%'");
                                break;
                            }
                        // Same first two characters but different first six: starts "33" but not
                        // "330102".
                        case "wxian":
                            {
                                _sb_where1.Append(@" and hklb='wxian'");
                                _sb_where2.Append(@" and hklb='wxian'");
                                _sb_where.Append(" and (xse.hkdz_dqid like '" + EscapeSqlText(hklb_dqid.Substring(0, 2)) + "%' and xse.hkdz_dqid not like '" + EscapeSqlText(hklb_dqid.Substring(0, 6)) + "%') ");
                                break;
                            }
                        // Builds the same live condition as wxian; the two differ only in the hklb
                        // text stored and matched on saved rows.
                        case "bsewx":
                            {
                                _sb_where1.Append(@" and hklb='bsewx'");
                                _sb_where2.Append(@" and hklb='bsewx'");
                                _sb_where.Append(" and (xse.hkdz_dqid like '" + EscapeSqlText(hklb_dqid.Substring(0, 2)) + "%' and  xse.hkdz_dqid not like '" + EscapeSqlText(hklb_dqid.Substring(0, 6)) + "%')");
                                break;
                            }
                        // Excludes every child whose residence code starts with the selected
                        // code's first two characters.
                        case "wseng":
                            {
                                _sb_where1.Append(@" and hklb='wseng'");
                                _sb_where2.Append(@" and hklb='wseng'");
                                _sb_where.Append(" and xse.hkdz_dqid not like '" + EscapeSqlText(hklb_dqid.Substring(0, 2)) + "%'");
                                break;
                            }
                        // The first-four match already implies the first-two match, so this keeps
                        // every code starting e.g. "3301".
                        case "bshi":
                            {
                                _sb_where1.Append(@" and hklb='bshi'");
                                _sb_where2.Append(@" and hklb='bshi'");
                                _sb_where.Append(" and (xse.hkdz_dqid like '" + EscapeSqlText(hklb_dqid.Substring(0, 2)) + "%' and xse.hkdz_dqid  like '" + EscapeSqlText(hklb_dqid.Substring(0, 4)) + "%') ");
                                break;
                            }
                        // Same first two but different first four: starts "33" but not "3301".
                        case "wshi":
                            {
                                _sb_where1.Append(@" and hklb='wshi'");
                                _sb_where2.Append(@" and hklb='wshi'");
                                _sb_where.Append(" and (xse.hkdz_dqid like '" + EscapeSqlText(hklb_dqid.Substring(0, 2)) + "%' and xse.hkdz_dqid not like '" + EscapeSqlText(hklb_dqid.Substring(0, 4)) + "%') ");
                                break;
                            }
                        // Same first four but different first six: starts "3301" but not "330102".
                        case "bswx":
                            {
                                _sb_where1.Append(@" and hklb='bswx'");
                                _sb_where2.Append(@" and hklb='bswx'");
                                _sb_where.Append(" and (xse.hkdz_dqid like '" + EscapeSqlText(hklb_dqid.Substring(0, 2)) + "%' and xse.hkdz_dqid  like '" + EscapeSqlText(hklb_dqid.Substring(0, 4)) + "%') and xse.hkdz_dqid not  like '" + EscapeSqlText(hklb_dqid.Substring(0, 6)) + "%' ");
                                break;
                            }
                        // Builds the same live condition as wshi; only the stored hklb text
                        // differs.
                        case "bsws":
                            {
                                _sb_where1.Append(@" and hklb='bsws'");
                                _sb_where2.Append(@" and hklb='bsws'");
                                _sb_where.Append(" and (xse.hkdz_dqid like '" + EscapeSqlText(hklb_dqid.Substring(0, 2)) + "%' and xse.hkdz_dqid not like '" + EscapeSqlText(hklb_dqid.Substring(0, 4)) + "%')");
                                break;
                            }
                        // No live residence filter. Saved rows are matched as 'all', the same
                        // value a new row stores at model.hklb when hklb is "不限".
                        case "不限":
                            {
                                _sb_where1.Append(@" and hklb='all'");
                                _sb_where2.Append(@" and hklb='all'");
                                break;
                            }
                        // An unknown or missing category adds no condition to any of the three
                        // filters.
                        default:
                            break;
                    }
                    // Data source affects saved rows only; the live counts ignore it.
                    if (sjly == "jbda")
                    {
                        _sb_where1.Append(@" and sjly='jbda'");
                        _sb_where2.Append(@" and sjly='jbda'");
                    }
                    else if (sjly == "tzda")
                    {
                        _sb_where1.Append(@" and sjly='tzda'");
                        _sb_where2.Append(@" and sjly='tzda'");

                    }
                    // Looked up with the trimmed code. Its dqid replaces the trimmed code only
                    // when the tjlx level check below passes.
                    AdminRegion xzdqmodel = dbComm.RegionBusiness.GetModel(currentOperator.yhid, gsd_arrdqid);
                    // The level checks compare the trimmed code's length with 6, 9 and 12
                    // characters. When a check fails, only the message is set: the query still
                    // runs with the short prefix, and the message blocks the save branch at its
                    // final check.
                    if (tjlx == "xian")
                    {
                        if (gsd_arrdqid.Length < 6)
                        {
                            strMsg = "请选择对应的区县";

                        }
                        else
                        {
                            // Replaces the trimmed prefix with the model's code, so the LIKE below
                            // starts from that region.
                            gsd_arrdqid = xzdqmodel.dqid;
                        }
                    }
                    if (tjlx == "xiang")
                    {
                        if (gsd_arrdqid.Length < 9)
                        {
                            strMsg = "请选择对应的乡镇";

                        }
                        else
                        {
                            gsd_arrdqid = xzdqmodel.dqid;
                        }
                    }
                    if (tjlx == "cun")
                    {
                        if (gsd_arrdqid.Length < 12)
                        {
                            strMsg = "请选择对应的村级";

                        }
                        else
                        {
                            gsd_arrdqid = xzdqmodel.dqid;
                        }
                    }

                    // The region prefix ends all three filters. Live records match on the child's
                    // gsd_dqid; saved rows match on the dqid stored when they were created.
                    _sb_where.Append("  and xse.gsd_dqid like '" + EscapeSqlText(gsd_arrdqid) + "%' ");
                    _sb_where1.Append(" and dqid like '" + EscapeSqlText(gsd_arrdqid) + "%' ");
                    _sb_where2.Append(" and dqid like '" + EscapeSqlText(gsd_arrdqid) + "%' ");
                    // Only the literal "按儿童实际年龄" becomes "sjnl"; any other value, a missing one
                    // included, becomes "tznf". The value is thus never empty, and both saved-row
                    // filters always get an nlms condition.
                    if(nlms=="按儿童实际年龄")
                    {
                        nlms = "sjnl";
                    }
                    else
                    {
                        nlms = "tznf";
                    }
                    if (!string.IsNullOrEmpty(nlms))
                    {
                         
                        _sb_where1.Append(" and nlms ='" + nlms + "' ");
                        _sb_where2.Append(" and nlms ='" + nlms + "' ");
                    }

                    // "不限" is stored and filtered as "all". An empty or missing fwly adds no
                    // condition, and a new saved row then stores the empty value.
                    if (fwly == "不限")
                    {
                        fwly = "all";
                    }
                    if (!string.IsNullOrEmpty(fwly))
                    {
                        _sb_where1.Append(" and fwly ='" + EscapeSqlText(fwly) + "' ");
                        _sb_where2.Append(" and fwly ='" + EscapeSqlText(fwly) + "' ");
                    }
                    string xqdw = requst["xqdw"];
                    string qxdw = requst["qxdw"];
                    // xqdw must be JSON array text, because it is parsed unconditionally; qxdw is
                    // parsed only when it is non-empty.
                    JArray xqdwOption = JArray.Parse(xqdw);
                    string xqdw_strwhere = string.Empty;
                    string qxdw_strwhere = string.Empty;
                    // Both unit lists feed one IN list, which is written twice: against xse.gsdwid
                    // for the live tables and against yyid for saved rows. For example, xqdw
                    // [{"value":"A"},{"value":"B"}] and qxdw [{"value":"C"}] give " and xse.gsdwid
                    // in ('A','B','C')" and " and yyid in ('A','B','C')". When both arrays are
                    // empty, both strings stay empty and no unit filter applies.
                    if (xqdwOption.Count > 0 || (!string.IsNullOrEmpty(qxdw) && JArray.Parse(qxdw).Count > 0))
                    {
                        xqdw_strwhere += " and xse.gsdwid in (";
                        qxdw_strwhere += " and yyid in (";
                        for (int i = 0; i < xqdwOption.Count; i++)
                        {
                            JObject jsonstr = JObject.Parse(xqdwOption[i].ToString());
                            if (!string.IsNullOrEmpty(jsonstr["value"].ToString()))
                            {
                                // Entries with an empty value are skipped, so only the entry at
                                // index 0 is written without a leading comma.
                                if (i == 0)
                                {
                                    xqdw_strwhere += "'" + EscapeSqlText(jsonstr["value"].ToString()) + "'";
                                    qxdw_strwhere += "'" + EscapeSqlText(jsonstr["value"].ToString()) + "'";
                                }
                                else
                                {
                                    xqdw_strwhere += ",'" + EscapeSqlText(jsonstr["value"].ToString()) + "'";
                                    qxdw_strwhere += ",'" + EscapeSqlText(jsonstr["value"].ToString()) + "'";
                                }
                            }
                        }
                        // Reached when xqdw has entries, or when qxdw is non-empty and non-empty
                        // as an array; in the first case this parse still needs qxdw to be array
                        // text.
                        JArray qxdwOption = JArray.Parse(qxdw);
                        if (qxdwOption.Count > 0)
                        {
                            for (int j = 0; j < qxdwOption.Count; j++)
                            {
                                JObject jsonstr1 = JObject.Parse(qxdwOption[j].ToString());
                                if (!string.IsNullOrEmpty(jsonstr1["value"].ToString()))
                                {
                                    // A qxdw entry goes first in the list only when xqdw
                                    // contributed nothing, so its first item takes no comma.
                                    if (j == 0 && xqdwOption.Count == 0)
                                    {
                                        xqdw_strwhere += "'" + EscapeSqlText(jsonstr1["value"].ToString()) + "'";
                                        qxdw_strwhere += "'" + EscapeSqlText(jsonstr1["value"].ToString()) + "'";
                                    }
                                    else
                                    {
                                        xqdw_strwhere += ",'" + EscapeSqlText(jsonstr1["value"].ToString()) + "'";
                                        qxdw_strwhere += ",'" + EscapeSqlText(jsonstr1["value"].ToString()) + "'";
                                    }
                                }
                            }
                        }
                        // Closes both lists only when they were opened, so both strings stay
                        // either empty or complete.
                        xqdw_strwhere += ")";
                        qxdw_strwhere += ")";
                    }
                    // 数据生成 groups the four actions that create, read back, lock and save report
                    // rows; 数据统计 and 明细 only read.
                    if (type == "数据生成")
                    {
                        if (funname == "数据查询")
                        {
                            // Report type and month are added only here and in the 数据统计 view, so
                            // the same _sb_where1 is never reused with a different type.
                            _sb_where1.Append(" and bblx='" + EscapeSqlText(bblx) + "'");
                            if (!string.IsNullOrEmpty(yf))
                            {
                                 
                                _sb_where1.Append(" and yf='" + EscapeSqlText(yf) + "'");
                            }
                            // xh numbers the rows of each sjid newest first by cjrq, so a client
                            // can pick xh=1 when one sjid has several rows.
                            strbuilder.Append(@" select ROW_NUMBER() OVER (PARTITION BY sjid ORDER BY cjrq DESC) as xh,");
                            strbuilder.Append(@" sjid,yhid,nf,yf,yyid,yymc,glzt,ja,zc,nlms,sjly,fwly,ets06,ets6,jcs06,");
                            // The rate columns are read as 0 when null, so the grid never receives
                            // nulls for them.
                            strbuilder.Append(@" case when jcl06 is null then 0 else jcl06 end as jcl06,");
                            strbuilder.Append(@" case when jcl6 is null then 0 else jcl6 end as jcl6,");
                            strbuilder.Append(@" case when bll6 is null then 0 else bll6 end as bll6,");
                            strbuilder.Append(@" case when ycl06 is null then 0 else ycl06 end as ycl06,");
                            strbuilder.Append(@" case when zzl06 is null then 0 else zzl06 end as zzl06,");
                            strbuilder.Append(@" jcs6,bls6,sd,sdsj,sd_czyxm,js,ycs06,zzs06,dzjds ");
                            strbuilder.Append(@" from " + DbHelper._ET + ".dbo.sj_etbj_bb_slsc ");
                            // The qxdw-based yyid list applies here; the xqdw condition is written
                            // for the live query.
                            strbuilder.Append(@" where 1=1 " + _sb_where1.ToString() + qxdw_strwhere);
                            _mydataset = DbHelper.Query(strbuilder.ToString());
                            _mydataset.Dispose();
                            // The grid JSON is appended to _json, which this method does not
                            // clear; the trailing comma is trimmed only at the return.
                            _json.Append(staComm.JString.DataTableToDataGrid(_mydataset.Tables[0]));
                            strCode = staComm.StatusCode._200;
                            strMsg = "数据查询成功！";

                        }
                        else if (funname == "数据统计")
                        {
                            // The outer query sums over groups of the inner result. The inner
                            // query already returns one row per unit, so each outer group is
                            // exactly one inner row.
                            strbuilder.Append(@" select a.nf,getdate() as cjrq,a.sjid,a.yyid,a.yymc,a.xh,sum(a.ets06) as ets06 ,sum(a.dzjds) as dzjds ,sum(a.jcs06) as jcs06 ");
                            strbuilder.Append(@"  ,sum(a.ycs06) as ycs06   ,sum(a.zzs06) as zzs06   ,sum(a.ets6) as ets6  ,sum(a.jcs6) as jcs6 ,sum(a.bls6) as bls6     from ( ");
                            // Each unit row carries an empty sjid. The save branch treats an empty
                            // sjid as "find or create the saved row for this yyid". xh numbers
                            // units by dwid.
                            strbuilder.Append(@" select  '" + EscapeSqlText(bbnf) + "' as nf,   '' as  sjid,dwdm.dwid as yyid,dwdm.mc as yymc,ROW_NUMBER() OVER (ORDER BY dwdm.dwid) as xh,");
                            // Every count is of distinct etid values, so a child with several
                            // screening rows is counted once per column.
                            strbuilder.Append(@" count(distinct xse.etid) as ets06  ,");
                            strbuilder.Append(@" count(distinct case when jbzl.jd=1 then jbzl.etid end) as dzjds  ,");
                            strbuilder.Append(@" count( distinct case when slsc.scid is not null then jbzl.etid end ) as jcs06  ,");
                            strbuilder.Append(@" count( distinct case when slsc.zdjg='异常' then jbzl.etid end ) as ycs06  ,");
                            strbuilder.Append(@" count(distinct case when slsc.zz='有' then jbzl.etid end ) as zzs06  ,");
                            strbuilder.Append(@" count(distinct case when jbzl.nl=6 then  jbzl.etid end) as ets6  ,");
                            strbuilder.Append(@" count(distinct case when jbzl.nl=6  and slsc.scid is not null then  jbzl.etid end) as jcs6  ,");
                            // bls6 counts children with any record whose two sl_z/sl_y values
                            // differ by at least 2: values 5 and 3 count, 5 and 4 do not. Unlike
                            // ets6 and jcs6, it does not test nl=6.
                            strbuilder.Append(@" count(distinct case when ABS(sl_z-sl_y)>=2  then  jbzl.etid end) as bls6 ");

                            strbuilder.Append(@" from " + DbHelper._ET + ".dbo.sj_et_xse xse ");
                            // The inner joins drop any child missing a jbzl, tzda or slsc row with
                            // zt=0, so only children with at least one screening record reach the
                            // counts.
                            strbuilder.Append(@" inner join " + DbHelper._ET + ".dbo.sj_etbj_jbzl jbzl on xse.etid=jbzl.etid and jbzl.zt=0 and xse.zt=0 ");
                            strbuilder.Append(@" inner join " + DbHelper._ET + ".dbo.sj_et_tzda tzda on xse.etid=tzda.etid and tzda.zt=0 and xse.zt=0 ");
                            strbuilder.Append(@" inner join  " + DbHelper._ET + ".dbo.sj_et_slsc slsc on slsc.etid=xse.etid and slsc.zt=0 ");
                            // The region join is limited to the operator's yhid in the WHERE
                            // below, so counts cover only regions visible to that user.
                            strbuilder.Append(@" inner join  " + DbHelper._DM + ".dbo.dm_xtgl_xzdq xzdq on xzdq.dqid=xse.gsd_dqid and xzdq.zt=0 ");
                            strbuilder.Append(@" inner join  " + DbHelper._DM + ".dbo.dm_xtgl_dwdm dwdm on dwdm.dwid=xse.gsdwid and dwdm.zt=0 ");

                            // The inner query groups by unit id and name; the unit filter here is
                            // the gsdwid form of the list.
                            strbuilder.Append(@" where 1=1 and xzdq.yhid='" + currentOperator.yhid + "' " + _sb_where.ToString() + "" + xqdw_strwhere + " group  by dwdm.dwid,dwdm.mc");
                            strbuilder.Append(@" ) as a  group by a.nf,a.sjid,a.yyid,a.yymc,a.xh ");
                            _mydataset = DbHelper.Query(strbuilder.ToString());
                            _mydataset.Dispose();
                            _json.Append(staComm.JString.DataTableToDataGrid(_mydataset.Tables[0]));
                            strCode = staComm.StatusCode._200;
                            strMsg = "数据统计成功！";
                        }
                        else if (funname == "数据锁定")
                        {
                            // data is a JSON array of rows; each non-empty sjid toggles that row's
                            // lock.
                            string data = requst["data"];
                            JArray dataOption = JArray.Parse(data);
                            for (int i = 0; i < dataOption.Count; i++)
                            {
                                JObject jsonstr = JObject.Parse(dataOption[i].ToString());
                                if (!string.IsNullOrEmpty(jsonstr["sjid"].ToString()))
                                {
                                    // The row is read fresh for each entry. A missing row or an
                                    // empty sjid is skipped without a message.
                                    ChildHealthRecord model = dbComm.ChildHealthRecordService.GetModel(currentOperator.yhid, jsonstr["sjid"].ToString());
                                    if (model != null)
                                    {
                                        // A locked row becomes unlocked and an unlocked row
                                        // becomes locked, so sending the same selection twice
                                        // restores the original state.
                                        if (model.sd)
                                        {
                                            model.sd = false;
                                            model.sd_czyxm = null;
                                            // Unlocking clears the operator name and sets the lock
                                            // time to the library's null-date default instead of
                                            // null.
                                            model.sdsj = hitCare.DefaultValue.DefaultValueForNullDate;
                                        }
                                        else
                                        {
                                            model.sd = true;
                                            model.sdsj = DateTime.Now;
                                            model.sd_czyxm = currentOperator.xm;
                                        }
                                        // The statements are only collected here; nothing is
                                        // written until the whole batch is checked below.
                                        _sqlarry.Add(dbComm.ChildHealthRecordService.UpdateSql(model));
                                    }
                                }
                            }
                            // The batch is executed only when ExecuteSqlTranVal returns true;
                            // otherwise strMsg keeps what that call put into it and strCode is
                            // left unchanged.
                            if (DbHelper.ExecuteSqlTranVal(_sqlarry, ref strMsg))
                            {
                                JDBGeneral.DbHelper.ExecuteSqlTran(_sqlarry);
                                strCode = staComm.StatusCode._200;
                                strMsg = "数据锁定/解锁成功";
                            }

                        }
                        else if (funname == "数据保存")
                        {
                            // Each element is one grid row: an existing saved row when sjid is
                            // present, otherwise a freshly generated unit row that carries its
                            // yyid and yymc.
                            string data = requst["data"];
                            JArray dataOption = JArray.Parse(data);
                            for (int i = 0; i < dataOption.Count; i++)
                            {
                                JObject jsonstr = JObject.Parse(dataOption[i].ToString());
                                // A non-empty sjid means the client is editing a saved row, and
                                // the numeric columns are overwritten from the JSON.
                                if (!string.IsNullOrEmpty(jsonstr["sjid"].ToString()))
                                {
                                    ChildHealthRecord model = dbComm.ChildHealthRecordService.GetModel(currentOperator.yhid, jsonstr["sjid"].ToString());
                                    // A locked row is not changed, and the message it sets stops
                                    // the whole batch at the final check, so one locked row
                                    // prevents saving every other row sent with it.
                                    if (!model.sd)
                                    {
                                        // Only keys present in the JSON object are copied, so
                                        // absent columns keep their stored value. A key that is
                                        // present with non-numeric or empty text makes Convert
                                        // throw, and the catch reports it before any SQL runs.
                                        if (jsonstr["ets06"] != null)
                                            model.ets06 = Convert.ToInt32(jsonstr["ets06"].ToString());
                                        if (jsonstr["ets6"] != null)
                                            model.ets6 = Convert.ToInt32(jsonstr["ets6"].ToString());
                                        if (jsonstr["jcs06"] != null)
                                            model.jcs06 = Convert.ToInt32(jsonstr["jcs06"].ToString());
                                        if (jsonstr["jcl06"] != null)
                                            model.jcl06 = Convert.ToDecimal(jsonstr["jcl06"].ToString());
                                        if (jsonstr["jcl6"] != null)
                                            model.jcl6 = Convert.ToDecimal(jsonstr["jcl6"].ToString());
                                        if (jsonstr["bll6"] != null)
                                            model.bll6 = Convert.ToDecimal(jsonstr["bll6"].ToString());
                                        if (jsonstr["ycl06"] != null)
                                            model.ycl06 = Convert.ToDecimal(jsonstr["ycl06"].ToString());
                                        if (jsonstr["zzl06"] != null)
                                            model.zzl06 = Convert.ToDecimal(jsonstr["zzl06"].ToString());
                                        if (jsonstr["jcs6"] != null)
                                            model.jcs6 = Convert.ToInt32(jsonstr["jcs6"].ToString());
                                        if (jsonstr["bls6"] != null)
                                            model.bls6 = Convert.ToInt32(jsonstr["bls6"].ToString());
                                        if (jsonstr["dzjds"] != null)
                                            model.dzjds = Convert.ToInt32(jsonstr["dzjds"].ToString());
                                        if (jsonstr["zzs06"] != null)
                                            model.zzs06 = Convert.ToInt32(jsonstr["zzs06"].ToString());
                                        if (jsonstr["ycs06"] != null)
                                            model.ycs06 = Convert.ToInt32(jsonstr["ycs06"].ToString());
                                       
                                        // The statement comes from InsertUpdateSqlForValue, which
                                        // is given the whole model, including fields that were not
                                        // changed.
                                        _sqlarry.Add(dbComm.ChildHealthRecordService.InsertUpdateSqlForValue(model));

                                    }
                                    else
                                    {
                                        // The loop keeps going after this, but the collected
                                        // statements are discarded by the check on strMsg after
                                        // the loop.
                                        strMsg = "已锁定数据,不能更改";
                                    }
                                }
                                else
                                {
                                    // An empty sjid comes from the generated statistics rows. The
                                    // code looks for a saved row with the same unit, report type,
                                    // year, month and dl, so that saving twice updates that row
                                    // instead of adding another.
                                    string yfsql = string.Empty;
                                    // Annual types are matched without a month condition, so any
                                    // month value stored on such a row still matches.
                                    if (bblx != "khnbb" && bblx != "nbb")
                                    {
                                        yfsql = " and yf='" + EscapeSqlText(yf) + "'";
                                    }
                                    // Only the first match is used. jsonstr must carry yyid,
                                    // because its ToString is called unconditionally.
                                    object objsjid = DbHelper.GetSingle(@"select top 1 sjid from " + DbHelper._ET + ".dbo.sj_etbj_bb_slsc where yyid='" + EscapeSqlText(jsonstr["yyid"].ToString()) + "' and bblx='" + EscapeSqlText(bblx) + "' and nf='" + EscapeSqlText(bbnf) + "'" + yfsql + " and dl='" + EscapeSqlText(tjfs) + "' and zt=0");
                                    if (objsjid != null)
                                    {
                                        ChildHealthRecord model = dbComm.ChildHealthRecordService.GetModel(currentOperator.yhid, objsjid.ToString());
                                        // Unlike the sjid path, a locked row found by lookup is
                                        // skipped silently, with no message, and the other rows
                                        // still save.
                                        if (!model.sd)
                                        {
                                            if (jsonstr["ets06"] != null)
                                                model.ets06 = Convert.ToInt32(jsonstr["ets06"].ToString());
                                            if (jsonstr["ets6"] != null)
                                                model.ets6 = Convert.ToInt32(jsonstr["ets6"].ToString());
                                            if (jsonstr["jcs06"] != null)
                                                model.jcs06 = Convert.ToInt32(jsonstr["jcs06"].ToString());
                                            if (jsonstr["jcl06"] != null)
                                                model.jcl06 = Convert.ToDecimal(jsonstr["jcl06"].ToString());
                                            if (jsonstr["jcl6"] != null)
                                                model.jcl6 = Convert.ToDecimal(jsonstr["jcl6"].ToString());
                                            if (jsonstr["bll6"] != null)
                                                model.bll6 = Convert.ToDecimal(jsonstr["bll6"].ToString());
                                            if (jsonstr["ycl06"] != null)
                                                model.ycl06 = Convert.ToDecimal(jsonstr["ycl06"].ToString());
                                            if (jsonstr["zzl06"] != null)
                                                model.zzl06 = Convert.ToDecimal(jsonstr["zzl06"].ToString());
                                            if (jsonstr["jcs6"] != null)
                                                model.jcs6 = Convert.ToInt32(jsonstr["jcs6"].ToString());
                                            if (jsonstr["bls6"] != null)
                                                model.bls6 = Convert.ToInt32(jsonstr["bls6"].ToString());
                                            if (jsonstr["dzjds"] != null)
                                                model.dzjds = Convert.ToInt32(jsonstr["dzjds"].ToString());
                                            if (jsonstr["zzs06"] != null)
                                                model.zzs06 = Convert.ToInt32(jsonstr["zzs06"].ToString());
                                            if (jsonstr["ycs06"] != null)
                                                model.ycs06 = Convert.ToInt32(jsonstr["ycs06"].ToString());
                                         
                                            _sqlarry.Add(dbComm.ChildHealthRecordService.InsertUpdateSqlForValue(model));

                                        }
                                    }
                                    else
                                    {
                                        // No saved row exists yet for this unit and period, so a
                                        // new one is built. Every filter value the read-back
                                        // matches on (dl, bblx, nf, yf, dqid, hklb, ja, zc, nlms,
                                        // sjly, fwly, tjsj1/tjsj2) comes from this request, so the
                                        // same filters find it again.
                                        ChildHealthRecord model = new ChildHealthRecord();
                                        model.yhid = currentOperator.yhid;
                                        // The new key comes from GetTableid with the operator's
                                        // unit id.
                                        model.sjid = JImportData.GetTableid(currentOperator.dwid);
                                        model.bblx = bblx;
                                        model.dqid = gsd_arrdqid;
                                        // Stored as 'all' for "不限", so the read-back filter
                                        // hklb='all' matches it.
                                        model.hklb = hklb == "不限" ? "all" : hklb;
                                        model.dl = tjfs;
                                        model.bblx = bblx;
                                        model.dqid = gsd_arrdqid;
                                        model.nf = bbnf;
                                        model.yf = yf;
                                        model.yyid = jsonstr["yyid"].ToString();
                                        model.yymc = jsonstr["yymc"].ToString();
                                        // The stored range is later compared with tjsj1>= and
                                        // tjsj2<=. An empty date leaves the field at the model's
                                        // default.
                                        if (!string.IsNullOrEmpty(rq1))
                                            model.tjsj1 = Convert.ToDateTime(rq1);
                                        if (!string.IsNullOrEmpty(rq2))
                                            model.tjsj2 = Convert.ToDateTime(rq2);
                                        // gsdxd is always stored as "all", whatever the request
                                        // sent.
                                        model.gsdxd = "all";
                                        model.ja = ja;
                                        model.zc = zc;
                                        // These are the converted values: nlms is "sjnl" or
                                        // "tznf", and fwly is "all" for "不限". ja and zc are stored
                                        // as their raw labels, which is the form the text filters
                                        // compare against.
                                        model.nlms = nlms;
                                        model.sjly = sjly;
                                        model.fwly = fwly;
                                        model.dwid = currentOperator.dwid;
                                        model.zt = 0;
                                        model.cjrq = DateTime.Now;
                                        model.cjczyxm = currentOperator.xm;
                                        // The same present-key copy as for edits; a generated row
                                        // normally carries every count column from the statistics
                                        // query.
                                        if (jsonstr["ets06"] != null)
                                            model.ets06 = Convert.ToInt32(jsonstr["ets06"].ToString());
                                        if (jsonstr["ets6"] != null)
                                            model.ets6 = Convert.ToInt32(jsonstr["ets6"].ToString());
                                        if (jsonstr["jcs06"] != null)
                                            model.jcs06 = Convert.ToInt32(jsonstr["jcs06"].ToString());
                                        if (jsonstr["jcl06"] != null)
                                            model.jcl06 = Convert.ToDecimal(jsonstr["jcl06"].ToString());
                                        if (jsonstr["jcl6"] != null)
                                            model.jcl6 = Convert.ToDecimal(jsonstr["jcl6"].ToString());
                                        if (jsonstr["bll6"] != null)
                                            model.bll6 = Convert.ToDecimal(jsonstr["bll6"].ToString());
                                        if (jsonstr["ycl06"] != null)
                                            model.ycl06 = Convert.ToDecimal(jsonstr["ycl06"].ToString());
                                        if (jsonstr["zzl06"] != null)
                                            model.zzl06 = Convert.ToDecimal(jsonstr["zzl06"].ToString());
                                        if (jsonstr["jcs6"] != null)
                                            model.jcs6 = Convert.ToInt32(jsonstr["jcs6"].ToString());
                                        if (jsonstr["bls6"] != null)
                                            model.bls6 = Convert.ToInt32(jsonstr["bls6"].ToString());
                                        if (jsonstr["dzjds"] != null)
                                            model.dzjds = Convert.ToInt32(jsonstr["dzjds"].ToString());
                                        if (jsonstr["zzs06"] != null)
                                            model.zzs06 = Convert.ToInt32(jsonstr["zzs06"].ToString());
                                        if (jsonstr["ycs06"] != null)
                                            model.ycs06 = Convert.ToInt32(jsonstr["ycs06"].ToString());
                                        
                                        // A new row is added unconditionally, because a row that
                                        // does not exist yet cannot be locked.
                                        _sqlarry.Add(dbComm.ChildHealthRecordService.InsertUpdateSqlForValue(model));
                                    }
                                }
                            }
                            // Any earlier message blocks the save: a locked row, a region-level
                            // prompt, or text left by the permission check.
                            if (string.IsNullOrEmpty(strMsg))
                            {
                                // As with locking, the batch is executed only when
                                // ExecuteSqlTranVal succeeds.
                                if (DbHelper.ExecuteSqlTranVal(_sqlarry, ref strMsg))
                                {
                                    JDBGeneral.DbHelper.ExecuteSqlTran(_sqlarry);
                                    strMsg = "数据保存成功";
                                    strCode = staComm.StatusCode._200;

                                }
                            }
                        }
                    }
                    else if (type == "数据统计")
                    {
                        // Reads saved rows for display, not live counts; hzfs changes only the
                        // name column and the sort order.
                        if (funname == "数据统计")
                        {
                            string ordersql = string.Empty;
                            string dqsql = string.Empty;
                            // The name comes from fun_pub_getdqmc applied to a prefix of the row's
                            // dqid: 6 characters for xian, 9 for xiang and 12 for cun.
                            if (hzfs == "xian")
                            {
                                dqsql = " "+DbHelper._DM+".dbo.fun_pub_getdqmc(left(slsc.dqid,6)) as yymc, ";
                                ordersql = " order  by left(slsc.dqid,6)";

                            }
                            if (hzfs == "xiang")
                            {
                                dqsql = " " + DbHelper._DM + ".dbo.fun_pub_getdqmc(left(slsc.dqid,9)) as yymc,";
                                ordersql = " order by left(slsc.dqid,9)";

                            }
                            if (hzfs == "cun")
                            {
                                dqsql = " " + DbHelper._DM + ".dbo.fun_pub_getdqmc(left(slsc.dqid,12)) as yymc, ";
                                ordersql = " order by left(slsc.dqid,12)";

                            }
                            // With dw, the name comes from fun_pub_getdwmc on the row's unit id,
                            // and rows are ordered by that id.
                            if (hzfs == "dw")
                            {
                                dqsql = " " + DbHelper._DM + ".dbo.fun_pub_getdwmc(slsc.yyid) as yymc,  ";
                                ordersql = " order by slsc.yyid";

                            }
                            // Type and month go on _sb_where2 here. With yf forced to "0" for
                            // annual types, those reports match only rows stored with month "0".
                            _sb_where2.Append(" and bblx='" + EscapeSqlText(bblx) + "'");
                            if (!string.IsNullOrEmpty(yf))
                            {
                              
                                _sb_where2.Append(" and yf='" + EscapeSqlText(yf) + "'");
                            }
                            // When hzfs matches none of the four values, dqsql is empty, so no
                            // yymc column is produced and no ORDER BY is added.
                            strbuilder.Append(@" select " + dqsql + " slsc.nf,");
                            strbuilder.Append(@" sjid,yhid,slsc.nf,slsc.yf,slsc.yyid,glzt,slsc.ja,slsc.zc,nlms,slsc.sjly,fwly,ets06,ets6,jcs06,");
                            strbuilder.Append(@" case when jcl06 is null then 0 else jcl06 end as jcl06,");
                            strbuilder.Append(@" case when jcl6 is null then 0 else jcl6 end as jcl6,");
                            strbuilder.Append(@" case when bll6 is null then 0 else bll6 end as bll6,");
                            strbuilder.Append(@" case when ycl06 is null then 0 else ycl06 end as ycl06,");
                            strbuilder.Append(@" case when zzl06 is null then 0 else zzl06 end as zzl06,");
                            strbuilder.Append(@" jcs6,bls6,slsc.sd,slsc.sdsj,slsc.sd_czyxm,slsc.js,ycs06,zzs06,dzjds ");
                            strbuilder.Append(@" from " + DbHelper._ET + ".dbo.sj_etbj_bb_slsc slsc   ");
                            // No GROUP BY is used, so every saved row is returned as its own line,
                            // however coarse the hzfs level.
                            strbuilder.Append(@" where 1=1 " + _sb_where2.ToString() + "" + qxdw_strwhere + " " + ordersql);
                            _mydataset = DbHelper.Query(strbuilder.ToString());
                            _mydataset.Dispose();
                            _json.Append(staComm.JString.DataTableToDataGrid(_mydataset.Tables[0]));
                            strCode = staComm.StatusCode._200;
                            strMsg = "数据查询成功！";

                        }
                    }
                    
                    else if(type=="明细")
                    {
                        // Lists one line per joined child and screening record matching the live
                        // filters, for checking what the counts were built from.
                        if (funname == "明细")
                        {

                            strbuilder.Append(@" select ");
                            // sl_z and sl_y are the two values compared by the bls6 count in the
                            // statistics query.
                            strbuilder.Append(@" xse.xm,xse.xb,xse.csrq,xse.mq_xm,tzda.nf,slsc.sjmc, slsc.rq, slsc.sl_ff,sl_z,sl_y,xse.gsdwmc ");
                            strbuilder.Append(@" from " + DbHelper._ET + ".dbo.sj_et_xse xse ");
                            strbuilder.Append(@" inner join " + DbHelper._ET + ".dbo.sj_etbj_jbzl jbzl on xse.etid=jbzl.etid and jbzl.zt=0 and xse.zt=0 ");
                            strbuilder.Append(@" inner join " + DbHelper._ET + ".dbo.sj_et_tzda tzda on xse.etid=tzda.etid and tzda.zt=0 and xse.zt=0 ");
                            strbuilder.Append(@" inner join  " + DbHelper._ET + ".dbo.sj_et_slsc slsc on slsc.etid=xse.etid and slsc.zt=0 ");
                            // Limited by the child's own yhid rather than the region table's, and
                            // by the gsdwid form of the unit list.
                            strbuilder.Append(@" where 1=1 and xse.yhid='" + currentOperator.yhid + "' " + _sb_where.ToString() + "" + xqdw_strwhere + " ");
                            _mydataset = DbHelper.Query(strbuilder.ToString());
                            _mydataset.Dispose();
                            _json.Append(staComm.JString.DataTableToDataGrid(_mydataset.Tables[0]));
                            strCode = staComm.StatusCode._200;
                            strMsg = "数据查询成功！";

                        }
                    }
                    else

                    {
                        // Reached only for an unknown type. A known type with an unknown ff falls
                        // through without changing strCode or strMsg.
                        strMsg = "数据获取失败，未指定查询类型！";
                    }
                }
            }
            catch (Exception osee)
            {
                // The exception text goes through ReplaceAll before it becomes the message;
                // strCode keeps its earlier value.
                strMsg = staComm.JString.ReplaceAll(osee.Message);
            }

            // The trailing comma left by the appended grid JSON is trimmed before _json is wrapped
            // under the "data" key.
            return staComm.JString.CallBackCode(strCode, strMsg, "data", _json.ToString().TrimEnd(','));

        }
        
    }
}
