/*
 * Builds a child checkup statistics report and returns it as a JSON callback string. It either
 * aggregates raw checkup records on the fly or reads rows already stored in a report table.
 * BuildReportJson reads every filter from the request, checks the operator's browse right, turns
 * the report type and year into a half-open date range, and narrows rows by the operator's region,
 * household category and case status. It then branches on ff: "sc" runs a large grouped
 * COUNT(DISTINCT) query over checkup records, and "cx" filters the stored report table. Both paths
 * append grid text to the shared _json builder and set strCode and strMsg, which the final
 * CallBackCode call packs into the response; StripQuotes serves only the "cx" path.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Data;
using System.Web;
using AppYcf;
using JDBGeneral;
using BusinessLogic;
using DataModels;
using eroStandComm;
using System.Web.SessionState;
using JGeneral;
using AppInterFace;
using Newtonsoft.Json.Linq;
using Newtonsoft.Json;

namespace AppEtbj
{
    public partial class ChildHealthHandler
    {
        /// <summary>
        /// Returns a callback string built from strCode, strMsg and whatever _json holds. Every
        /// exception raised inside the try block is caught and its message becomes strMsg, so
        /// callers always get a callback string rather than an exception from the query work. If
        /// the browse check fails, no query runs and the strCode and strMsg that the check set
        /// through ref are returned. An ff other than "sc" or "cx" only sets an error message, and
        /// strCode keeps the value the check gave it.
        /// </summary>
        public string BuildReportJson()
        {
            try
            {
                // tableName and field are filled only in the "cx" path, and there only for the
                // accepted sjly values. where collects the region, household and case filters that
                // both branches of the "sc" query share, each clause beginning with " and".
                string tableName = string.Empty;
                string field = string.Empty;
                string where = string.Empty;

                string ff = requst["ff"];//查询方法
                string px = requst["px"]; //顺序
                string bblx = requst["bblx"];//表类型（年报表，半年报表，季报表，月报表）
                string bbnf = requst["bbnf"];//年份
                string bbyf = requst["bbyf"];//月份
                string order = requst["order"];
                string dqid = requst["dqid"];
                string sjly = requst["sjly"];//来源
                string hklb = requst["hklb"];
                string lb = requst["lb"];
                string tjfs = requst["tjfs"];
                string ja = requst["ja"];//结案
                string fg = requst["fg"];

                // Exactly one of the ff branches fills sql; the "cx" branch also rewrites the
                // finished text in place with Replace before running it.
                StringBuilder sql = new StringBuilder();

                // The operator must hold browse right on this statistics module. AppCheckOperator
                // reports its outcome through the ref strCode and strMsg, and the method returns
                // those values unchanged when the check fails.
                if (bLoginCzy.AppCheckOperator(currentOperator, "sj_etbj_tjfx_jbqd", "browse", ref strCode, ref strMsg))
                {
                    // The check's message is cleared; every later path, including the catch block,
                    // sets its own.
                    strMsg = string.Empty;

                    DataSet ds = new DataSet();
                    // whereStr filters the first branch of the "sc" query by rq, and zytjwhereStr
                    // filters the union branch by tjrq. Both also keep only nl below 7, which
                    // means the ss CASE further down always finds a band for a non-null age.
                    string whereStr = string.Empty;
                    string zytjwhereStr = string.Empty;
                    // mc is the report label that the "sc" query writes as a literal into every
                    // row's bblx column; an unknown bblx leaves it unset.
                    string mc = string.Empty;
                    string ksrq = string.Empty;
                    string jsrq = string.Empty;

                    // Each report type yields a half-open range: the queries test >= ksrq and <
                    // jsrq, so one period's end equals the next period's start and a record dated
                    // on that boundary is counted only in the later period. For a yearly report of
                    // year Y the range runs from Y-01-01 up to but not including (Y+1)-01-01.
                    // Convert.ToInt32 throws on a non-numeric bbnf, and that ends in the catch
                    // block.
                    if (bblx == "nbb")
                    {
                        mc = "年报表";
                        ksrq = Convert.ToInt32(bbnf).ToString() + "-01-01";
                        jsrq = (Convert.ToInt32(bbnf) + 1).ToString() + "-01-01";
                    }
                    else if (bblx == "bnbb")
                    {
                        mc = "半年报表";
                        // The half is chosen by the "bnbb" request key: "1" picks the first half,
                        // and any other value, including a missing one, picks the second.
                        if (requst["bnbb"] == "1")
                        {
                            ksrq = Convert.ToInt32(bbnf).ToString() + "-01-01";
                            jsrq = Convert.ToInt32(bbnf).ToString() + "-06-21";
                        }
                        else
                        {
                            ksrq = Convert.ToInt32(bbnf).ToString() + "-06-21";
                            jsrq = (Convert.ToInt32(bbnf) + 1).ToString() + "-01-01";
                        }
                    }
                    else if (bblx == "jbb")
                    {
                        mc = "季报表";
                        // The quarter comes from "tjjd". A value other than "1" to "4" matches no
                        // branch and leaves ksrq and jsrq unset for this report type.
                        if (requst["tjjd"] == "1")
                        {
                            ksrq = Convert.ToInt32(bbnf).ToString() + "-01-01";
                            jsrq = Convert.ToInt32(bbnf).ToString() + "-03-21";
                        }
                        else if (requst["tjjd"] == "2")
                        {
                            ksrq = Convert.ToInt32(bbnf).ToString() + "-03-21";
                            jsrq = Convert.ToInt32(bbnf).ToString() + "-06-21";
                        }
                        else if (requst["tjjd"] == "3")
                        {
                            ksrq = Convert.ToInt32(bbnf).ToString() + "-06-21";
                            jsrq = Convert.ToInt32(bbnf).ToString() + "-09-21";
                        }
                        else if (requst["tjjd"] == "4")
                        {
                            ksrq = Convert.ToInt32(bbnf).ToString() + "-09-21";
                            jsrq = (Convert.ToInt32(bbnf) + 1).ToString() + "-01-01";
                        }

                    }
                    else if (bblx == "ybb")
                    {
                        mc = "月报表";
                        // bbyf is inserted as given, so a month of "3" gives ksrq "Y-3-01".
                        // Convert.ToDateTime parses that, AddMonths(1) moves to the first of the
                        // next month, and the "yyyy-MM-dd" format yields "Y-04-01" as jsrq. A
                        // December month rolls into January of the following year through
                        // AddMonths. Only jsrq is zero-padded; ksrq keeps bbyf's own form.
                        ksrq = Convert.ToInt32(bbnf).ToString() + "-" + bbyf + "-01";
                        DateTime ksrqDate = Convert.ToDateTime(ksrq);
                        ksrqDate = ksrqDate.AddMonths(1);
                        jsrq = ksrqDate.ToString("yyyy-MM-dd");
                    }

                    if (sjly == "jkjc_zytj")
                    {
                        // For this source the union branch is filtered through zytjwhereStr on
                        // the tjrq column, and the first branch through whereStr on the rq
                        // column.
                        zytjwhereStr += " and jkjc.nl<7 and (tjrq>='" + ksrq + "')and(tjrq<'" + jsrq + "')";
                        whereStr += " and jkjc.nl<7 and (rq>='" + ksrq + "')and(rq<'" + jsrq + "')";
                    }
                    else
                    {
                        // Other sources use only the rq filter. zytjwhereStr stays empty and no
                        // union branch is added below.
                        whereStr += " and jkjc.nl<7 and (rq>='" + ksrq + "')and(rq<'" + jsrq + "')";
                    }

                    // dq starts from the region derived from the request's dqid, and GetModel
                    // looks it up for the current operator's yhid. A null result skips every
                    // region, household and case filter in this block, leaving where empty; it
                    // also skips the xzdqid filter in the "cx" path.
                    string dq = BusinessLogic.RegionBusiness.GetDqid(requst["dqid"]);
                    AdminRegion xzdqList = BusinessLogic.RegionBusiness.GetModel(currentOperator.yhid, dq);

                    if (xzdqList != null)
                    {
                        // dq is replaced by the model's dqid and then shortened to its significant
                        // prefix, so the LIKE below reaches every sub-region. A dqid of "110000"
                        // ends in "0000" and becomes "11". A dqid shorter than four characters
                        // makes Substring throw, which ends in the catch block.
                        dq = xzdqList.dqid;

                        //处理省-市-区输出为空的问题
                        if (dq.Substring(dq.Length - 4) == "0000")
                        {
                            dq = xzdqList.dqid.Remove(2, dq.Length - 2);
                        }
                        // A dqid with two trailing zeros but not four, such as "110100", becomes
                        // "1101". A value already cut to two characters normally passes this test
                        // unchanged, because its last two characters are the whole prefix.
                        if (dq.Substring(dq.Length - 2) == "00")
                        {
                            dq = dq.Remove(4, dq.Length - 4);
                        }



                        where += string.IsNullOrEmpty(dq) ? "" : " and gsd_dqid like '" + dq  + "%'";

                        // hklb chooses which household-address regions (hkdz_dqid) are kept, using
                        // prefixes of length 2, 4 and 6 of the model's full dqid. A "like" keeps
                        // ids inside a prefix, and a "not like" removes ids inside a narrower one:
                        // "wxian" keeps ids sharing the first two characters but not the first
                        // six. These prefixes use xzdqList.dqid rather than the trimmed dq, and
                        // the six-character cases need it to be at least six characters long. Any
                        // other value, including a missing one, adds no household filter.
                        if (requst["hklb"] == "bxian")
                        {
                            where += " and xse.hkdz_dqid like '" + xzdqList.dqid.Substring(0, 6) + "%' ";
                        }
                        else if (requst["hklb"] == "wxian")
                        {
                            where += " and xse.hkdz_dqid like '" + xzdqList.dqid.Substring(0, 2) + "%' and xse.hkdz_dqid not like '" + xzdqList.dqid.Substring(0, 6) + "%' ";
                        }
                        else if (requst["hklb"] == "bshi")
                        {
                            where += " and xse.hkdz_dqid like '" + xzdqList.dqid.Substring(0, 4) + "%' ";
                        }
                        else if (requst["hklb"] == "wshi")
                        {
                            where += " and xse.hkdz_dqid like '" + xzdqList.dqid.Substring(0, 2) + "%' and xse.hkdz_dqid not like '" + xzdqList.dqid.Substring(0, 4) + "%' ";
                        }
                        else if (requst["hklb"] == "bshiwx")
                        {
                            where += " and xse.hkdz_dqid like '" + xzdqList.dqid.Substring(0, 4) + "%' and xse.hkdz_dqid not like '" + xzdqList.dqid.Substring(0, 6) + "%' ";
                        }
                        else if (requst["hklb"] == "bswx")
                        {
                            where += " and xse.hkdz_dqid like '" + xzdqList.dqid.Substring(0, 2) + "%' and xse.hkdz_dqid not like '" + xzdqList.dqid.Substring(0, 6) + "%' ";
                        }
                        else if (requst["hklb"] == "bsws")
                        {
                            where += " and xse.hkdz_dqid like '" + xzdqList.dqid.Substring(0, 2) + "%' and xse.hkdz_dqid not like '" + xzdqList.dqid.Substring(0, 4) + "%' ";
                        }
                        else if (requst["hklb"] == "ws")
                        {
                            where += " and xse.hkdz_dqid not like '" + xzdqList.dqid.Substring(0, 2) + "%' ";
                        }

                        // ja is matched against these two literal values only. Any other value
                        // leaves the case status unfiltered in the "sc" query.
                        if (ja == "已结案")
                        {
                            where += " and jbzl.ja=1";
                        }
                        if (ja == "未结案")
                        {
                            where += " and jbzl.ja=0";
                        }
                    }




                    #region  获取分组类型                
                    // dq_cols supplies the dqmc, dqid and xzdqid columns that the outer "sc" query
                    // groups by, and group_cols supplies the matching inner grouping. The "sc"
                    // query therefore needs tjfs to be "dq" or "dw"; with both strings empty, the
                    // derived table has no dqmc, dqid or xzdqid columns for the outer query to
                    // read.
                    string dq_cols = string.Empty;
                    string group_cols = string.Empty;
                    if (requst["tjfs"] == "dq")
                    {
                        dq_cols = " xse.gsd_dqfhmc as dqmc,xse.gsd_dqid as dqid,xse.gsd_dqid as xzdqid, ";
                        // The inner grouping includes jkjc.nl, not the ss band. Each inner row
                        // therefore covers one age year, and the outer query merges those rows
                        // into bands.
                        group_cols = " group by jkjc.nl,xse.gsd_dqfhmc ,xse.gsd_dqid ";
                    }

                    if (requst["tjfs"] == "dw")
                    {
                        // For "dw", the unit name and id fill dqmc and dqid, while xzdqid still
                        // carries the region id. The region id is also added to the grouping, so a
                        // unit whose children span several regions yields one row per region.
                        dq_cols = " xse.gsdwmc as dqmc,xse.gsdwid  as dqid, xse.gsd_dqid  as xzdqid, ";
                        group_cols = " group by jkjc.nl,xse.gsdwmc,xse.gsdwid ,xse.gsd_dqid ";
                    }

                    #endregion

                    if (ff == "sc")
                    {
                        // The outer query sums the counts of the derived table a. That table holds
                        // one row per age year per group and, for "jkjc_zytj", a further set of
                        // rows from the union branch. Grouping on ss, dqmc, dqid, xzdqid, bblx and
                        // sjjbmc merges them: ages 3 and 4 both carry ss "3-4" and collapse into
                        // one output row. A child counted in an age-3 row and an age-4 row, or in
                        // both union branches, adds once for each row to the summed totals.
                        sql.Append(" select  a.ss,a.dqmc,a.dqid,a.xzdqid,a.bblx,a.sjjbmc,sum(a.yjrs) as yjrs,sum(a.sjrs) as sjrs ,sum(a.hbet) as hbet  ,sum(a.jket) as jket,sum(a.hbls) as hbls,sum(a.qd_rs) as qd_rs ,sum(a.qd_ls) as qd_ls  ,sum(a.cxrs) as cxrs ,sum(a.tz_jzs) as tz_jzs ,sum(a.tz_pj_3sd) as tz_pj_3sd,sum(a.tz_pj_2sd) as tz_pj_2sd, ");
                        sql.Append("sum(a.tz_pj_1sd) as tz_pj_1sd ,sum(a.tz_pj_jz) as tz_pj_jz ,sum(a.tz_pj1sd) as tz_pj1sd,sum(a.tz_pj2sd) as tz_pj2sd,sum(a.tz_pj3sd) as tz_pj3sd,sum(a.sc_jzs) as sc_jzs ,sum(a.sc_pj_3sd) as sc_pj_3sd ,sum(a.sc_pj_2sd) as sc_pj_2sd ,sum(a.sc_pj_1sd) as sc_pj_1sd ,sum(a.sc_pj_jz) as sc_pj_jz ,sum(a.sc_pj1sd) as sc_pj1sd ,sum(a.sc_pj2sd) as sc_pj2sd , ");
                        sql.Append("sum(a.sc_pj3sd) as sc_pj3sd ,sum(a.sgtz_jzs) as sgtz_jzs,sum(a.sgtz_pj_3sd) as sgtz_pj_3sd ,sum(a.sgtz_pj_2sd) as sgtz_pj_2sd ,sum(a.sgtz_pj_1sd) as sgtz_pj_1sd ,sum(a.sgtz_pj_jz) as sgtz_pj_jz ,sum(a.sgtz_pj1sd) as sgtz_pj1sd ,sum(a.sgtz_pj2sd) as sgtz_pj2sd ,sum(a.sgtz_pj3sd) as sgtz_pj3sd , ");
                        sql.Append("sum(a.hb_glbhdq) as hb_glbhdq ,sum(a.hb_glbhfq) as hb_glbhfq,sum(a.hb_px_qd) as hb_px_qd,sum(a.hb_px_zd) as hb_px_zd,sum(a.hb_px_zhd) as hb_px_zhd ,sum(a.hb_hxd_fy) as hb_hxd_fy ,sum(a.hb_hxd_zy) as hb_hxd_zy ,sum(a.hb_hxd_sg) as hb_hxd_sg ,sum(a.hb_xhd_fx) as hb_xhd_fx ,sum(a.hb_xhd_qt) as hb_xhd_qt , ");
                        sql.Append("sum(a.hb_pfb) as hb_pfb ,sum(a.hb_wssqf) as hb_wssqf ,sum(a.hb_yb_sy) as hb_yb_sy ,sum(a.hb_yb_qt) as hb_yb_qt ,sum(a.hb_fp_qd) as hb_fp_qd ,sum(a.hb_fp_zd) as hb_fp_zd ,sum(a.hb_fp_zhd) as hb_fp_zhd ,sum(a.hb_xxg) as  hb_xxg,sum(a.hb_bc) as hb_bc,sum(a.hb_jx) as hb_jx , ");
                        sql.Append("sum(a.hb_xs) as hb_xs ,sum(a.hb_rs) as hb_rs ,sum(a.hb_qt) as hb_qt ,sum(a.hb_yybl_dtz) as hb_yybl_dtz ,sum(a.hb_yybl_szch) as hb_yybl_szch ,sum(a.hb_yybl_xs) as hb_yybl_xs ,sum(a.hb_yybl_yzyybl) as hb_yybl_yzyybl ,sum(a.hb_yybl) as hb_yybl ,sum(a.qd_glbhyz) as qd_glbhyz ,sum(a.qd_qc) as qd_qc , ");
                        sql.Append("sum(a.qd_bf) as qd_bf ,sum(a.qd_bqty) as qd_bqty ,sum(a.qd_sq) as qd_sq ,sum(a.qd_dts) as qd_dts ,sum(a.qd_jmy) as qd_jmy ,sum(a.qd_dzz) as qd_dzz ,sum(a.qd_dep) as qd_dep ,sum(a.qd_fh) as qd_fh ,sum(a.qd_gwwj) as qd_gwwj ,sum(a.qd_bj) as qd_bj ,sum(a.qd_qt) as qd_qt, ");
                        // Each rate divides two summed counts. Multiplying by 1.0 forces decimal
                        // division instead of integer division, and the ratio is scaled to a
                        // percentage rounded to two places. For hbrs 3 and sjrs 40, 3*1.0/40 is
                        // 0.075, giving hbl 7.5. Every inner row holds at least one joined child,
                        // so sjrs and yjrs are at least 1 and the divisors are never zero.
                        sql.Append("round((sum(a.hbrs) * 1.0 /sum(a.sjrs)) * 100, 2) as hbl,round((sum(a.pxrs) * 1.0 /sum(a.sjrs)) * 100, 2) as pxl,  ");
                        sql.Append("round((sum(a.glbrs) * 1.0 /sum(a.sjrs)) * 100, 2) as gll,round((sum(a.qcrs) * 1.0 /sum(a.sjrs)) * 100, 2) as qcl,");
                        sql.Append("round((sum(a.fprs) * 1.0 /sum(a.sjrs)) * 100, 2) as fpl, round((sum(a.yyblrs) * 1.0 /sum(a.sjrs)) * 100, 2) as yybll,");
                        sql.Append("round((sum(a.sjrs) * 1.0 /sum(a.yjrs)) * 100, 2) as sjl ");
                        sql.Append(" from ( select ");
                        sql.Append(" " + dq_cols + "");
                        // mc and the operator's czyjbmc are written into the SQL as text literals.
                        // Every row of one request therefore carries the same bblx and sjjbmc, and
                        // grouping on them does not split rows.
                        sql.Append("'" + mc + "' as bblx,");
                        // ss bands the age into nl 0-2, 3-4 and 5-6. The nl<7 filter makes the
                        // last band the top one, and since the first test is only nl<3, a negative
                        // nl would also land in the first band.
                        sql.Append(" case when jkjc.nl< 3 then '0-2' when jkjc.nl> 2 and jkjc.nl< 5 then '3-4' when jkjc.nl> 4 and jkjc.nl< 7 then '5-6' end as ss,");
                        // Each COUNT(DISTINCT CASE ... THEN xse.etid END) counts distinct children
                        // that meet the condition. A non-matching row yields NULL, which COUNT
                        // ignores, and a child with several matching checkups in the same inner
                        // group counts once.
                        sql.Append("count(distinct xse.etid) as yjrs,");//应检查人数
                        sql.Append(" count(distinct xse.etid) as sjrs,");//实际检查人数
                        // hbet and jket test complementary conditions on jbsj. A null jbsj becomes
                        // the default text through ISNULL, fails the hbet test and passes the jket
                        // test, and any non-null value passes exactly one of the two. A child with
                        // several checkups in the group can still appear in both counts.
                        sql.Append("count(distinct case when ISNULL(jkjc.jbsj, '无') <> '无' and ISNULL(jkjc.jbsj, '无；') <> '无；' and  ISNULL(jkjc.jbsj, '无') <> '超重；' then xse.etid  end) as hbet,");//患病儿童
                        sql.Append("count(distinct case when ISNULL(jkjc.jbsj, '无') = '无' or ISNULL(jkjc.jbsj, '无；') = '无；'  or  ISNULL(jkjc.jbsj, '无') = '超重；' then xse.etid  end) as jket,");//健康儿童
                        sql.Append("count(distinct case when hb_w = 1 then xse.etid  end) as hbls,");//患病例数
                        sql.Append("count(distinct case when ISNULL(qdsj, '无') <> '无' and ISNULL(qdsj, '无；') <> '无；'then xse.etid  end) as qd_rs,");//缺陷人数
                        sql.Append("'" + currentOperator.czyjbmc + "' as sjjbmc,");//数据级别：县市
                        // ISNULL treats a null qd_pd like empty text, so only children whose qd_pd
                        // has some text are counted.
                        sql.Append("count(distinct case when ISNULL(qd_pd, '') != '' then xse.etid  end) as qd_ls,");//缺陷例数
                        sql.Append(" count(distinct case when ISNULL(xss, 0) > 0  then xse.etid  end) as cxrs,");
                        // The growth columns count exact labels in tz_lcpj1, sc_lcpj1 and
                        // sgtz_lcpj1, one column per label, plus a *_jzs column from the matching
                        // lcpj2 field. A value outside these labels is counted in none of the
                        // columns.
                        sql.Append("count(distinct case when tz_lcpj2 = '均上' then xse.etid end) as tz_jzs,");
                        sql.Append("count(distinct case when tz_lcpj1 = '-3sd' then xse.etid end) as tz_pj_3sd,");
                        sql.Append("count(distinct case when tz_lcpj1 = '-2sd' then xse.etid  end) as tz_pj_2sd,");
                        sql.Append("count(distinct case when tz_lcpj1 = '-1sd' then xse.etid  end) as tz_pj_1sd,");
                        sql.Append(" count(distinct case when tz_lcpj1 = '均值' then xse.etid  end) as tz_pj_jz,");
                        sql.Append("count(distinct  case when tz_lcpj1 = '+1sd' then xse.etid  end) as tz_pj1sd,");
                        sql.Append("count(distinct case when tz_lcpj1 = '+2sd' then xse.etid  end) as tz_pj2sd,");
                        sql.Append("count(distinct case when tz_lcpj1 = '+3sd' then xse.etid  end) as tz_pj3sd,");
                        sql.Append("count(distinct case when sc_lcpj2 = '均上' then xse.etid  end) as sc_jzs,");
                        sql.Append("count(distinct case when sc_lcpj1 = '-3sd' then xse.etid  end) as sc_pj_3sd,");
                        sql.Append("count(distinct case when sc_lcpj1 = '-2sd' then xse.etid  end) as sc_pj_2sd,");
                        sql.Append("count(distinct case when sc_lcpj1 = '-1sd' then xse.etid  end) as sc_pj_1sd,");
                        sql.Append("count(distinct case when sc_lcpj1 = '均值' then xse.etid  end) as sc_pj_jz,");
                        sql.Append("count(distinct case when sc_lcpj1 = '+1sd' then xse.etid  end) as sc_pj1sd,");
                        sql.Append("count(distinct case when sc_lcpj1 = '+2sd' then xse.etid  end) as sc_pj2sd,");
                        sql.Append("count(distinct case when sc_lcpj1 = '+3sd' then xse.etid  end) as sc_pj3sd,");
                        sql.Append("count(distinct case when sgtz_lcpj2 = '均上' then xse.etid  end) as sgtz_jzs,");
                        sql.Append("count(distinct case when sgtz_lcpj1 = '-3sd' then xse.etid  end) as sgtz_pj_3sd,");
                        sql.Append("count(distinct case when sgtz_lcpj1 = '-2sd' then xse.etid  end) as sgtz_pj_2sd,");
                        sql.Append("count(distinct case when sgtz_lcpj1 = '-1sd' then xse.etid  end) as sgtz_pj_1sd,");
                        sql.Append("count(distinct case when sgtz_lcpj1 = '均值' then xse.etid  end) as sgtz_pj_jz,");
                        sql.Append("count(distinct case when sgtz_lcpj1 = '+1sd' then xse.etid  end) as sgtz_pj1sd,");
                        sql.Append("count(distinct case when sgtz_lcpj1 = '+2sd' then xse.etid  end) as sgtz_pj2sd,");
                        sql.Append("count(distinct case when sgtz_lcpj1 = '+3sd' then xse.etid  end) as sgtz_pj3sd,");
                        // Disease columns use CHARINDEX on the free text jbsj, so each one counts
                        // a child when its term appears anywhere in that text, and one jbsj can
                        // feed several columns. Shorter terms also match inside longer ones: the
                        // term tested for pxrs is contained in each of the terms for hb_px_qd,
                        // hb_px_zd and hb_px_zhd, and the term for yyblrs is contained in the one
                        // for hb_yybl_yzyybl.
                        sql.Append("count(distinct case when CHARINDEX('佝偻病活动期', jbsj) > 0 then xse.etid  end) as hb_glbhdq,");
                        sql.Append("count(distinct case when CHARINDEX('佝偻病恢复期', jbsj) > 0 then xse.etid  end) as hb_glbhfq,");
                        sql.Append("count(distinct case when CHARINDEX('轻度贫血', jbsj) > 0 then xse.etid  end) as hb_px_qd,");
                        sql.Append("count(distinct case when CHARINDEX('中度贫血', jbsj) > 0 then xse.etid  end) as hb_px_zd,");
                        sql.Append("count(distinct case when CHARINDEX('重度贫血', jbsj) > 0 then xse.etid  end) as hb_px_zhd,");
                        sql.Append("count(distinct case when CHARINDEX('肺炎', jbsj) > 0 then xse.etid  end) as hb_hxd_fy,");
                        sql.Append("count(distinct case when CHARINDEX('支炎', jbsj) > 0 then xse.etid  end) as hb_hxd_zy,");
                        sql.Append("count(distinct case when CHARINDEX('上感', jbsj) > 0 then xse.etid  end) as hb_hxd_sg,");
                        sql.Append("count(distinct case when CHARINDEX('腹泻', jbsj) > 0 then xse.etid  end) as hb_xhd_fx,");
                        sql.Append("count(distinct case when CHARINDEX('其它消化道', jbsj) > 0 then xse.etid  end) as hb_xhd_qt,");
                        sql.Append("count(distinct case when CHARINDEX('皮肤病', jbsj) > 0 then xse.etid  end) as hb_pfb,");
                        sql.Append("count(distinct case when CHARINDEX('维生素缺乏', jbsj) > 0 then xse.etid  end) as hb_wssqf,");
                        sql.Append("count(distinct case when CHARINDEX('砂眼', jbsj) > 0 then xse.etid  end) as hb_yb_sy,");
                        sql.Append("count(distinct case when CHARINDEX('其它眼病', jbsj) > 0 then xse.etid  end) as hb_yb_qt,");
                        sql.Append("count(distinct case when CHARINDEX('轻度肥胖', jbsj) > 0 then xse.etid  end) as hb_fp_qd,");
                        sql.Append("count(distinct case when CHARINDEX('中度肥胖', jbsj) > 0 then xse.etid  end) as hb_fp_zd,");
                        sql.Append("count(distinct case when CHARINDEX('重度肥胖', jbsj) > 0 then xse.etid  end) as hb_fp_zhd,");
                        sql.Append("count(distinct case when CHARINDEX('心血管疾病', jbsj) > 0 then xse.etid  end) as hb_xxg,");
                        sql.Append("count(distinct case when CHARINDEX('暴齿', jbsj) > 0 then xse.etid  end) as hb_bc,");
                        sql.Append("count(distinct case when CHARINDEX('先天畸形', jbsj) > 0 then xse.etid  end) as hb_jx,");
                        sql.Append("count(distinct case when CHARINDEX('斜视', jbsj) > 0 then xse.etid  end) as hb_xs,");
                        sql.Append("count(distinct case when CHARINDEX('弱视', jbsj) > 0 then xse.etid  end) as hb_rs,");
                        sql.Append("count(distinct case when jb_qt = '1' then xse.etid  end) as hb_qt, ");
                        sql.Append("count(distinct case when CHARINDEX('低体重', jbsj) > 0 then xse.etid  end) as hb_yybl_dtz,");
                        sql.Append("count(distinct case when CHARINDEX('生长迟缓', jbsj) > 0 then xse.etid  end) as hb_yybl_szch,");
                        sql.Append("count(distinct case when CHARINDEX('消瘦', jbsj) > 0 then xse.etid  end) as hb_yybl_xs,");
                        sql.Append("count(distinct case when CHARINDEX('严重营养不良', jbsj) > 0 then xse.etid  end) as hb_yybl_yzyybl ,");
                        // hb_yybl ORs four substrings, so a child whose jbsj contains several of
                        // them still counts once. yyblrs further down tests only the first of the
                        // four.
                        sql.Append("count(distinct case when CHARINDEX('营养不良', jbsj) > 0 or CHARINDEX('低体重', jbsj) > 0 or CHARINDEX('生长迟缓', jbsj) > 0 or CHARINDEX('消瘦', jbsj) > 0  then xse.etid  end) as hb_yybl,");
                        // The defect counts match against qdsj, and so does the qcrs rate column
                        // below.
                        sql.Append("count(distinct case when CHARINDEX('佝偻病后遗症', qdsj) > 0 then xse.etid  end) as qd_glbhyz,");
                        sql.Append("count(distinct case when CHARINDEX('龋齿', qdsj) > 0 then xse.etid  end) as qd_qc,");
                        sql.Append("count(distinct case when CHARINDEX('扁肥', qdsj) > 0 then xse.etid  end) as qd_bf,");
                        sql.Append("count(distinct case when CHARINDEX('鼻前庭炎', qdsj) > 0 then xse.etid  end) as qd_bqty,");
                        sql.Append("count(distinct case when CHARINDEX('疝气', qdsj) > 0 then xse.etid  end) as qd_sq,");
                        sql.Append("count(distinct case when CHARINDEX('地图舌', qdsj) > 0 then xse.etid  end) as qd_dts,");
                        sql.Append("count(distinct case when CHARINDEX('结膜炎', qdsj) > 0 then xse.etid  end) as qd_jmy,");
                        sql.Append("count(distinct case when CHARINDEX('多指趾', qdsj) > 0 then xse.etid  end) as qd_dzz,");
                        sql.Append("count(distinct case when CHARINDEX('对耳屏', qdsj) > 0 then xse.etid  end) as qd_dep,");
                        sql.Append("count(distinct case when CHARINDEX('反颌', qdsj) > 0 then xse.etid  end) as qd_fh,");
                        sql.Append("count(distinct case when CHARINDEX('睾丸未降', qdsj) > 0 then xse.etid  end) as qd_gwwj,");
                        sql.Append("count(distinct case when CHARINDEX('包茎', qdsj) > 0 then xse.etid  end) as qd_bj,");
                        // hb_qt and qd_qt come from the jb_qt and qd_qt flag columns rather than
                        // from text matches.
                        sql.Append("count(distinct case when qd_qt = '1' then xse.etid  end) as qd_qt,");
                        // The last six inner columns are not shown directly; the outer query uses
                        // them only as numerators of the rates.
                        sql.Append("count(distinct case when hb_w = '1' then xse.etid  end) as hbrs, ");
                        sql.Append("count(distinct case when CHARINDEX('贫血', jbsj) > 0 then xse.etid  end) as pxrs, ");
                        sql.Append("count(distinct case when CHARINDEX('佝偻', jbsj) > 0 then xse.etid  end) as glbrs, ");
                        sql.Append("count(distinct case when CHARINDEX('龋齿', qdsj) > 0 then xse.etid  end) as qcrs, ");
                        sql.Append("count(distinct case when CHARINDEX('肥胖', jbsj) > 0 then xse.etid  end) as fprs, ");
                        sql.Append("count(distinct case when CHARINDEX('营养不良', jbsj) > 0 then xse.etid  end) as yyblrs  ");
                        // Each inner branch joins its checkup rows to sj_et_xse by etid, then to
                        // sj_etbj_jbzl, which the jbzl.ja filter reads, and to the region table on
                        // gsd_dqid. Inner joins drop any checkup whose child has no matching row
                        // in any of these tables. The database names come from DbHelper._ET and
                        // _DM.
                        sql.Append(" from " + JDBGeneral.DbHelper._ET + ".dbo. sj_etbj_jkjc jkjc inner join   " + JDBGeneral.DbHelper._ET + ".dbo.sj_et_xse xse on xse.etid = jkjc.etid");
                        sql.Append("  inner join   " + JDBGeneral.DbHelper._ET + ".dbo.sj_etbj_jbzl jbzl on jbzl.etid = xse.etid  inner join " + JDBGeneral.DbHelper._DM + ".dbo.dm_xtgl_xzdq xzdq on xzdq.dqid = xse.gsd_dqid");
                        // Only rows whose zt is 0 in xse, jkjc and xzdq pass. where and whereStr
                        // are appended as built, and each begins with " and" whenever it is not
                        // empty.
                        sql.Append("  where xse.zt = 0 and jkjc.zt = 0 and xzdq.zt = 0 and jkjc.zt=0  " + where + " " + whereStr + " ");
                        sql.Append(" " + group_cols + "");

                        // For "jkjc_zytj", the same column list is repeated over sj_jtet_kb_ettj,
                        // aliased jkjc so the shared expressions and filters bind to it. UNION ALL
                        // keeps matching rows from both tables instead of deduplicating them.
                        // UNION ALL pairs columns by position, so both column lists must keep the
                        // same order and count.
                        if (sjly == "jkjc_zytj")
                        {
                            sql.Append(" union all select   " + dq_cols + "");
                            sql.Append("'" + mc + "' as bblx,");
                            sql.Append(" case when jkjc.nl< 3 then '0-2' when jkjc.nl> 2 and jkjc.nl< 5 then '3-4' when jkjc.nl> 4 and jkjc.nl< 7 then '5-6' end as ss,");
                            sql.Append("count(distinct xse.etid) as yjrs,");//应检查人数
                            sql.Append(" count(distinct xse.etid) as sjrs,");//实际检查人数
                            sql.Append("count(distinct case when ISNULL(jkjc.jbsj, '无') <> '无' and ISNULL(jkjc.jbsj, '无；') <> '无；' and  ISNULL(jkjc.jbsj, '无') <> '超重；' then xse.etid  end) as hbet,");//患病儿童
                            sql.Append("count(distinct case when ISNULL(jkjc.jbsj, '无') = '无' or ISNULL(jkjc.jbsj, '无；') = '无；'  or  ISNULL(jkjc.jbsj, '无') = '超重；' then xse.etid  end) as jket,");//健康儿童
                            sql.Append("count(distinct case when hb_w = 1 then xse.etid  end) as hbls,");//患病例数
                            sql.Append("count(distinct case when ISNULL(qdsj, '无') <> '无' and ISNULL(qdsj, '无；') <> '无；'then xse.etid  end) as qd_rs,");//缺陷人数
                            sql.Append("'" + currentOperator.czyjbmc + "' as sjjbmc,");//数据级别：县市
                            sql.Append("count(distinct case when ISNULL(qd_pd, '') != '' then xse.etid  end) as qd_ls,");//缺陷例数
                            sql.Append(" count(distinct case when ISNULL(xss, 0) > 0  then xse.etid  end) as cxrs,");
                            sql.Append("count(distinct case when tz_lcpj2 = '均上' then xse.etid end) as tz_jzs,");
                            sql.Append("count(distinct case when tz_lcpj1 = '-3sd' then xse.etid end) as tz_pj_3sd,");
                            sql.Append("count(distinct case when tz_lcpj1 = '-2sd' then xse.etid  end) as tz_pj_2sd,");
                            sql.Append("count(distinct case when tz_lcpj1 = '-1sd' then xse.etid  end) as tz_pj_1sd,");
                            sql.Append(" count(distinct case when tz_lcpj1 = '均值' then xse.etid  end) as tz_pj_jz,");
                            sql.Append("count(distinct  case when tz_lcpj1 = '+1sd' then xse.etid  end) as tz_pj1sd,");
                            sql.Append("count(distinct case when tz_lcpj1 = '+2sd' then xse.etid  end) as tz_pj2sd,");
                            sql.Append("count(distinct case when tz_lcpj1 = '+3sd' then xse.etid  end) as tz_pj3sd,");
                            sql.Append("count(distinct case when sc_lcpj2 = '均上' then xse.etid  end) as sc_jzs,");
                            sql.Append("count(distinct case when sc_lcpj1 = '-3sd' then xse.etid  end) as sc_pj_3sd,");
                            sql.Append("count(distinct case when sc_lcpj1 = '-2sd' then xse.etid  end) as sc_pj_2sd,");
                            sql.Append("count(distinct case when sc_lcpj1 = '-1sd' then xse.etid  end) as sc_pj_1sd,");
                            sql.Append("count(distinct case when sc_lcpj1 = '均值' then xse.etid  end) as sc_pj_jz,");
                            sql.Append("count(distinct case when sc_lcpj1 = '+1sd' then xse.etid  end) as sc_pj1sd,");
                            sql.Append("count(distinct case when sc_lcpj1 = '+2sd' then xse.etid  end) as sc_pj2sd,");
                            sql.Append("count(distinct case when sc_lcpj1 = '+3sd' then xse.etid  end) as sc_pj3sd,");
                            sql.Append("count(distinct case when sgtz_lcpj2 = '均上' then xse.etid  end) as sgtz_jzs,");
                            sql.Append("count(distinct case when sgtz_lcpj1 = '-3sd' then xse.etid  end) as sgtz_pj_3sd,");
                            sql.Append("count(distinct case when sgtz_lcpj1 = '-2sd' then xse.etid  end) as sgtz_pj_2sd,");
                            sql.Append("count(distinct case when sgtz_lcpj1 = '-1sd' then xse.etid  end) as sgtz_pj_1sd,");
                            sql.Append("count(distinct case when sgtz_lcpj1 = '均值' then xse.etid  end) as sgtz_pj_jz,");
                            sql.Append("count(distinct case when sgtz_lcpj1 = '+1sd' then xse.etid  end) as sgtz_pj1sd,");
                            sql.Append("count(distinct case when sgtz_lcpj1 = '+2sd' then xse.etid  end) as sgtz_pj2sd,");
                            sql.Append("count(distinct case when sgtz_lcpj1 = '+3sd' then xse.etid  end) as sgtz_pj3sd,");
                            sql.Append("count(distinct case when CHARINDEX('佝偻病活动期', jbsj) > 0 then xse.etid  end) as hb_glbhdq,");
                            sql.Append("count(distinct case when CHARINDEX('佝偻病恢复期', jbsj) > 0 then xse.etid  end) as hb_glbhfq,");
                            sql.Append("count(distinct case when CHARINDEX('轻度贫血', jbsj) > 0 then xse.etid  end) as hb_px_qd,");
                            sql.Append("count(distinct case when CHARINDEX('中度贫血', jbsj) > 0 then xse.etid  end) as hb_px_zd,");
                            sql.Append("count(distinct case when CHARINDEX('重度贫血', jbsj) > 0 then xse.etid  end) as hb_px_zhd,");
                            sql.Append("count(distinct case when CHARINDEX('肺炎', jbsj) > 0 then xse.etid  end) as hb_hxd_fy,");
                            sql.Append("count(distinct case when CHARINDEX('支炎', jbsj) > 0 then xse.etid  end) as hb_hxd_zy,");
                            sql.Append("count(distinct case when CHARINDEX('上感', jbsj) > 0 then xse.etid  end) as hb_hxd_sg,");
                            sql.Append("count(distinct case when CHARINDEX('腹泻', jbsj) > 0 then xse.etid  end) as hb_xhd_fx,");
                            sql.Append("count(distinct case when CHARINDEX('其它消化道', jbsj) > 0 then xse.etid  end) as hb_xhd_qt,");
                            sql.Append("count(distinct case when CHARINDEX('皮肤病', jbsj) > 0 then xse.etid  end) as hb_pfb,");
                            sql.Append("count(distinct case when CHARINDEX('维生素缺乏', jbsj) > 0 then xse.etid  end) as hb_wssqf,");
                            sql.Append("count(distinct case when CHARINDEX('砂眼', jbsj) > 0 then xse.etid  end) as hb_yb_sy,");
                            sql.Append("count(distinct case when CHARINDEX('其它眼病', jbsj) > 0 then xse.etid  end) as hb_yb_qt,");
                            sql.Append("count(distinct case when CHARINDEX('轻度肥胖', jbsj) > 0 then xse.etid  end) as hb_fp_qd,");
                            sql.Append("count(distinct case when CHARINDEX('中度肥胖', jbsj) > 0 then xse.etid  end) as hb_fp_zd,");
                            sql.Append("count(distinct case when CHARINDEX('重度肥胖', jbsj) > 0 then xse.etid  end) as hb_fp_zhd,");
                            sql.Append("count(distinct case when CHARINDEX('心血管疾病', jbsj) > 0 then xse.etid  end) as hb_xxg,");
                            sql.Append("count(distinct case when CHARINDEX('暴齿', jbsj) > 0 then xse.etid  end) as hb_bc,");
                            sql.Append("count(distinct case when CHARINDEX('先天畸形', jbsj) > 0 then xse.etid  end) as hb_jx,");
                            sql.Append("count(distinct case when CHARINDEX('斜视', jbsj) > 0 then xse.etid  end) as hb_xs,");
                            sql.Append("count(distinct case when CHARINDEX('弱视', jbsj) > 0 then xse.etid  end) as hb_rs,");
                            sql.Append("count(distinct case when jb_qt = '1' then xse.etid  end) as hb_qt, ");
                            sql.Append("count(distinct case when CHARINDEX('低体重', jbsj) > 0 then xse.etid  end) as hb_yybl_dtz,");
                            sql.Append("count(distinct case when CHARINDEX('生长迟缓', jbsj) > 0 then xse.etid  end) as hb_yybl_szch,");
                            sql.Append("count(distinct case when CHARINDEX('消瘦', jbsj) > 0 then xse.etid  end) as hb_yybl_xs,");
                            sql.Append("count(distinct case when CHARINDEX('严重营养不良', jbsj) > 0 then xse.etid  end) as hb_yybl_yzyybl ,");
                            sql.Append("count(distinct case when CHARINDEX('营养不良', jbsj) > 0 or CHARINDEX('低体重', jbsj) > 0 or CHARINDEX('生长迟缓', jbsj) > 0 or CHARINDEX('消瘦', jbsj) > 0  then xse.etid  end) as hb_yybl,");
                            sql.Append("count(distinct case when CHARINDEX('佝偻病后遗症', qdsj) > 0 then xse.etid  end) as qd_glbhyz,");
                            sql.Append("count(distinct case when CHARINDEX('龋齿', qdsj) > 0 then xse.etid  end) as qd_qc,");
                            sql.Append("count(distinct case when CHARINDEX('扁肥', qdsj) > 0 then xse.etid  end) as qd_bf,");
                            sql.Append("count(distinct case when CHARINDEX('鼻前庭炎', qdsj) > 0 then xse.etid  end) as qd_bqty,");
                            sql.Append("count(distinct case when CHARINDEX('疝气', qdsj) > 0 then xse.etid  end) as qd_sq,");
                            sql.Append("count(distinct case when CHARINDEX('地图舌', qdsj) > 0 then xse.etid  end) as qd_dts,");
                            sql.Append("count(distinct case when CHARINDEX('结膜炎', qdsj) > 0 then xse.etid  end) as qd_jmy,");
                            sql.Append("count(distinct case when CHARINDEX('多指趾', qdsj) > 0 then xse.etid  end) as qd_dzz,");
                            sql.Append("count(distinct case when CHARINDEX('对耳屏', qdsj) > 0 then xse.etid  end) as qd_dep,");
                            sql.Append("count(distinct case when CHARINDEX('反颌', qdsj) > 0 then xse.etid  end) as qd_fh,");
                            sql.Append("count(distinct case when CHARINDEX('睾丸未降', qdsj) > 0 then xse.etid  end) as qd_gwwj,");
                            sql.Append("count(distinct case when CHARINDEX('包茎', qdsj) > 0 then xse.etid  end) as qd_bj,");
                            sql.Append("count(distinct case when qd_qt = '1' then xse.etid  end) as qd_qt,");
                            sql.Append("count(distinct case when hb_w = '1' then xse.etid  end) as hbrs, ");
                            sql.Append("count(distinct case when CHARINDEX('贫血', jbsj) > 0 then xse.etid  end) as pxrs, ");
                            sql.Append("count(distinct case when CHARINDEX('佝偻', jbsj) > 0 then xse.etid  end) as glbrs, ");
                            sql.Append("count(distinct case when CHARINDEX('龋齿', qdsj) > 0 then xse.etid  end) as qcrs, ");
                            sql.Append("count(distinct case when CHARINDEX('肥胖', jbsj) > 0 then xse.etid  end) as fprs, ");
                            sql.Append("count(distinct case when CHARINDEX('营养不良', jbsj) > 0 then xse.etid  end) as yyblrs  ");
                            sql.Append(" from " + JDBGeneral.DbHelper._ET + ".dbo. sj_jtet_kb_ettj jkjc inner join   " + JDBGeneral.DbHelper._ET + ".dbo.sj_et_xse xse on xse.etid = jkjc.etid");
                            sql.Append("  inner join   " + JDBGeneral.DbHelper._ET + ".dbo.sj_etbj_jbzl jbzl on jbzl.etid = xse.etid  inner join " + JDBGeneral.DbHelper._DM + ".dbo.dm_xtgl_xzdq xzdq on xzdq.dqid = xse.gsd_dqid");
                            // This branch appends zytjwhereStr after where, in place of whereStr,
                            // so its dates are tested on tjrq.
                            sql.Append("  where xse.zt = 0 and jkjc.zt = 0 and xzdq.zt = 0 and jkjc.zt=0  " + where + zytjwhereStr + " ");
                            sql.Append(" " + group_cols + "   ");
                        }

                        // Closing the derived table here groups the union rows, when present,
                        // together with the first branch's rows in the outer aggregation.
                        sql.Append("  ) as a group by  a.ss,a.dqmc,a.dqid,a.xzdqid,a.bblx,a.sjjbmc ");


                        // DataTableToDataGrid turns the first result table into grid text that is
                        // appended to _json. The final CallBackCode call receives that text with
                        // trailing commas trimmed.
                        ds = JDBGeneral.DbHelper.Query(sql.ToString());
                        ds.Dispose();
                        _json.Append(JGeneral.JString.DataTableToDataGrid(ds.Tables[0]));
                        strCode = JGeneral.StatusCode._200;
                        strMsg = "数据生成成功！";
                    }
                    else if (ff == "cx")
                    {
                        // fit collects filters on the stored report table. Quoted values are
                        // written between doubled quotes and passed through StripQuotes, and the
                        // Replace after the statement is complete collapses each doubled pair into
                        // one quote.
                        string fit = string.Empty;

                        // When the request says "不限", the household filter compares hklb with
                        // "all".
                        if (hklb == "不限")
                        {
                            hklb = "all";
                        }

                        fit += " and (nf=''" + StripQuotes(bbnf) + "'')";

                        // yf is compared with the period number for monthly, quarterly and
                        // half-year reports, taken from bbyf, tjjd and bnbb respectively, and with
                        // 0 for yearly ones; "khnbb" is filtered as "nbb". Any other bblx adds no
                        // yf filter and is compared with bblx as given.
                        if (bblx == "ybb")
                        {
                            bblx = "ybb";
                            // A bbyf of "3" adds " and (yf=''3'')", which the later Replace turns
                            // into " and (yf='3')".
                            fit += " and (yf=''" + StripQuotes(requst["bbyf"]) + "'')";
                        }
                        else if (bblx == "jbb")
                        {
                            bblx = "jbb";
                            fit += " and (yf=''" + StripQuotes(requst["tjjd"]) + "'')";
                        }
                        else if (bblx == "bnbb")
                        {
                            bblx = "bnbb";
                            fit += " and (yf=''" + StripQuotes(requst["bnbb"]) + "'')";
                        }
                        else if (bblx == "nbb" || bblx == "khnbb")
                        {
                            bblx = "nbb";
                            fit += " and (yf=''0'')";
                        }

                        fit += " and (bblx=''" + StripQuotes(bblx) + "'')";

                        // ywlb is filtered only when a specific source is given; "不限" or an empty
                        // sjly leaves it open.
                        if (sjly != "不限" && !string.IsNullOrEmpty(sjly))
                        {
                            fit += " and (ywlb=''" + StripQuotes(sjly) + "'')";
                        }

                        fit += " and (hklb=''" + StripQuotes(hklb) + "'')";
                        // The region filter reuses dq as trimmed above, so a dqid ending in "0000"
                        // gives a two-character prefix here as well. The clause is skipped when no
                        // region model was found.
                        if (xzdqList != null)
                        {
                            fit += " and xzdqid like '" + dq + "%'";
                        }

                        // lb narrows only_cun to 1 for "cun" and to 0 for "bxd"; any other value
                        // adds no such filter.
                        if (lb == "cun")
                        {
                            fit += " and only_cun=1";
                        }
                        else if (lb == "bxd")
                        {
                            fit += " and only_cun=0";
                        }

                        // Every value except "dw" selects the "dq" rows.
                        if (tjfs == "dw")
                        {
                            fit += " and dl=''dw''";
                        }
                        else
                        {
                            fit += " and dl=''dq''";
                        }
                        // Any non-empty ja is compared with ja_mc, not only the two values tested
                        // in the "sc" path.
                        if (!string.IsNullOrEmpty(ja))
                        {
                            fit += " and ja_mc=''" + StripQuotes(ja) + "''";
                        }
                        // The column list and table name are set for these two sources and when no
                        // source is chosen. For any other sjly they stay empty.
                        if (sjly == "jkjc" || sjly == "jkjc_zytj" || sjly == "不限" || string.IsNullOrEmpty(sjly))
                        {
                            // field maps the stored bblx codes back to display labels and renames
                            // dqfhmc to mc; the other columns are read as stored.
                            field = " sjid,case bblx when 'nbb' then '年报表' when 'bnbb' then '半年报表' when 'jbb' then '季报表' when 'ybb' then '月报表' end as bblx,nf,yf,xzdqid,dqid,dqmc,dqfhjc,dqfhmc as mc,ss,yjrs,sjrs,sjl,tz_jzs,tz_pj_3sd,tz_pj_2sd,tz_pj_1sd,tz_pj_jz,tz_pj1sd,tz_pj2sd,tz_pj3sd,sc_jzs,sc_pj_3sd,sc_pj_2sd,sc_pj_1sd,sc_pj_jz,sc_pj1sd,sc_pj2sd,sc_pj3sd,sgtz_jzs,sgtz_pj_3sd,sgtz_pj_2sd,sgtz_pj_1sd,sgtz_pj_jz,sgtz_pj1sd,sgtz_pj2sd,sgtz_pj3sd,";
                            field += "jket,hbet,hbls,hb_glbhdq,hb_glbhfq,hb_px_qd,hb_px_zd,hb_px_zhd,hb_hxd_fy,hb_hxd_zy,hb_hxd_sg,hb_xhd_fx,hb_xhd_qt,hb_pfb,hb_wssqf,hb_yb_sy,hb_yb_qt,hb_fp_qd,hb_fp_zd,hb_fp_zhd,hb_xxg,hb_bc,hb_jx,hb_xs,hb_rs,hb_qt,hb_yybl,hb_yybl_dtz,hb_yybl_szch,hb_yybl_xs,hb_yybl_yzyybl,hb_bz,";
                            field += "qd_rs,qd_ls,qd_glbhyz,qd_qc,qd_bf,qd_bqty,qd_sq,qd_dts,qd_jmy,qd_dzz,qd_dep,qd_fh,qd_gwwj,qd_bj,qd_qt,";
                            field += "cxrs,hbl,pxl,qcl,fpl,gll,yybll,bz,sjjb,sjjbmc,sd ";
                            tableName = JDBGeneral.DbHelper._ET + ".dbo.sj_etbj_bb_jbqd bb ";
                        }

                        // "where 1=1" lets fit begin with " and" without a special case, and rows
                        // come back newest first by qsrq.
                        sql.Append("select " + field + " from " + tableName + "  where 1=1 " + fit + " order by qsrq desc ");
                        // Replace runs over the whole statement. The field list and table name
                        // contain only single quotes, so only the doubled delimiters in fit
                        // change: " and (bblx=''jbb'')" becomes " and (bblx='jbb')".
                        sql.Replace("''", "'");
                        ds = JDBGeneral.DbHelper.Query(sql.ToString());
                        ds.Dispose();
                        _json.Append(JGeneral.JString.DataTableToDataGrid(ds.Tables[0]));
                        strCode = JGeneral.StatusCode._200;
                        strMsg = "数据查询成功！";
                    }
                    else
                    {
                        strMsg = "数据获取失败，未指定查询类型！";
                    }
                    // Both successful branches and the unknown-ff case return from here, inside
                    // the permission block. TrimEnd(',') removes any trailing commas left on
                    // _json.
                    return JGeneral.JString.CallBackCode(strCode, strMsg, "data", _json.ToString().TrimEnd(','));
                }
            }
            catch (Exception ex)
            {
                // The exception message is passed through ReplaceAll before it becomes strMsg, and
                // strCode keeps whatever value it had when the exception was raised.
                strMsg = JGeneral.JString.ReplaceAll(ex.Message);
            }

            // Reached only after a failed permission check or a caught exception.
            return JGeneral.JString.CallBackCode(strCode, strMsg, "data", _json.ToString().TrimEnd(','));
        }

        /// <summary>
        /// Removes every single quote from the value, so the only quotes in fit are the doubled
        /// delimiters the caller writes, which the later Replace collapses. A null value is
        /// returned as null, and concatenating it into fit adds no text.
        /// </summary>
        private static string StripQuotes(string value)
        {
            return value == null ? null : value.Replace("'", "");
        }
    }
}
