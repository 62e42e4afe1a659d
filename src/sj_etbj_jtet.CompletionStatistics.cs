/*
 * Builds two statistics replies for the kindergarten child-health module from request parameters.
 * The first is a summary per kindergarten and age band of examination findings; the second is a
 * paged list of records showing vision-screening status. Each public method first passes an
 * operator permission check. It then turns request values into SQL filter text appended to a fixed
 * query, runs it through the JDBGeneral helpers, appends the resulting grid to the shared _json
 * buffer and packs strCode, strMsg and that buffer through CallBackCode. Both methods depend on
 * class state set outside this file: requst, currentOperator, strCode, strMsg, _json and the
 * paging fields.
 */
using System;
using System.Data;
using System.Web;
using JGeneral;
using System.Collections.Generic;

namespace AppEtbj
{
    public partial class sj_etbj_jtet
    {
        /// <summary>
        /// Doubles every single quote so the value can sit inside a single-quoted SQL literal, e.g.
        /// a'b becomes a''b. A null value stays null, and concatenating null into a string adds
        /// nothing.
        /// </summary>
        private static string SqlText(string value)
        {
            return value == null ? null : value.Replace("'", "''");
        }

        /// <summary>
        /// Deletes every single quote instead of doubling it, e.g. a'b becomes ab.
        /// QueryVisionHealth uses it for values placed between doubled quotes, where a quote left
        /// in the value would sit at the wrong nesting level. A null value stays null.
        /// </summary>
        private static string SqlNestedText(string value)
        {
            return value == null ? null : value.Replace("'", string.Empty);
        }

        #region///计划完成率统计

        /// <summary>
        /// Returns the completion-rate summary as a CallBackCode string. Control runs through the
        /// permission check, then a date range from the report type, then filter text gathered into
        /// sjxx7, then the aggregate query, which runs only when ff is 生成. On success strCode
        /// becomes StatusCode._200 and the grid rows are appended to _json. On an exception the
        /// message replaces strMsg and strCode keeps whatever value it held before.
        /// </summary>
        public string BuildSummaryGrid()
        {           
            try
            {
                string field = string.Empty;
                string orders = string.Empty;
                string wheres = string.Empty;

                string czlx = requst["ff"]; 
                string bblx = requst["bblx"];
                string nf = requst["nf"];
                string tjyf = requst["tjyf"];                
                string sjly = requst["sjly"];
                string hklb = requst["hklb"];
                string lb = requst["lb"];

                string sjxx12 = string.Empty;

                // strCode and strMsg are passed by ref, so if the check fails nothing below runs
                // and the reply carries whatever the check left in them. On success strMsg is
                // cleared so that only this method's own message is returned.
                if (BusinessLogic.bLoginCzy.AppCheckOperator(currentOperator, "sj_jtet_tjfx_jbqdb", "browse", ref strCode, ref strMsg))
                {
                    strMsg = string.Empty;
                    DataSet ds = new DataSet();
                    string sjxx3= string.Empty;
                    string sjxx4= string.Empty;
                    string sjxx5= string.Empty;
                    string sjxx6= string.Empty;
                    string sjxx7= string.Empty;
                    string sjxx10= string.Empty;
                    string sjxx11= string.Empty;
                    string title = string.Empty;

                    #region///报表类型

                    // Each report type yields a half-open range: sjxx10 is the first day included
                    // and sjxx11 the first day excluded, because the filter later uses tjrq >=
                    // sjxx10 and tjrq < sjxx11. For nbb with nf = N the range is N-01-01 up to
                    // (N+1)-01-01. A non-numeric nf makes Convert.ToInt32 throw, and the catch
                    // reports the message.
                    if (bblx == "nbb")//年报表
                    {
                        title = "年报表";
                        int ss1 = Convert.ToInt32(nf);                                    
                        sjxx10 = ss1.ToString() + "-01-01";
                        ss1 =   (Convert.ToInt32(nf) + 1);
                        sjxx11 = ss1.ToString() + "-01-01";

                    }
                    else if (bblx == "bnbb")
                    {
                        title = "半年报表";
                        // bnbb = 1 selects the first half, ending before N-06-21. Any other value,
                        // including a missing one, selects N-06-21 up to the first day of the next
                        // year.
                        if (requst["bnbb"] == "1")
                        {
                            int ss1 = Convert.ToInt32(nf);
                            sjxx10 = ss1.ToString() + "-01-01";
                            ss1 = Convert.ToInt32(nf);
                            sjxx11 = ss1.ToString() + "-06-21";
                        }
                        else
                        {
                            int ss1 = Convert.ToInt32(nf);
                            sjxx10 = ss1.ToString() + "-06-21";
                            ss1 = (Convert.ToInt32(nf) + 1);
                            sjxx11 = ss1.ToString() + "-01-01";
                        }                        
                    }
                    else if (bblx == "jbb")
                    {
                        title = "季报表";

                        // Quarters split at the 21st of March, June and September, and the fourth
                        // quarter ends at the first day of the next year. A tjjd outside 1 to 4
                        // leaves both bounds as empty strings.
                        if (requst["tjjd"] == "1")
                        {
                            int ss1 = Convert.ToInt32(nf);
                            sjxx10 = ss1.ToString() + "-01-01";
                            ss1 = Convert.ToInt32(nf);
                            sjxx11 = ss1.ToString() + "-03-21";
                        }
                        else if (requst["tjjd"] == "2")
                        {
                            int ss1 = Convert.ToInt32(nf);
                            sjxx10 = ss1.ToString() + "-03-21";
                            ss1 = Convert.ToInt32(nf);
                            sjxx11 = ss1.ToString() + "-06-21";
                        }
                        else if (requst["tjjd"] == "3")
                        {
                            int ss1 = Convert.ToInt32(nf);
                            sjxx10 = ss1.ToString() + "-06-21";
                            ss1 = Convert.ToInt32(nf);
                            sjxx11 = ss1.ToString() + "-09-21";
                        }
                        else if (requst["tjjd"] == "4")
                        {
                            int ss1 = Convert.ToInt32(nf);
                            sjxx10 = ss1.ToString() + "-09-21";
                            ss1 = (Convert.ToInt32(nf) + 1);
                            sjxx11 = ss1.ToString() + "-01-01";
                        }
                    }
                    else if (bblx == "ybb")
                    {
                        title = "月报表";

                        // tjyf is used as typed, so month 3 gives the text N-3-01, which
                        // Convert.ToDateTime parses. AddMonths then moves to the first day of the
                        // next month, formatted as yyyy-MM-dd. With tjyf = 12 the upper bound
                        // rolls into the next year, (N+1)-01-01.
                        int ss1 = Convert.ToInt32(nf);
                        sjxx10 = ss1.ToString() + "-" + tjyf + "-01";
                        DateTime aa = Convert.ToDateTime(sjxx10);
                        aa = aa.AddMonths(1);
                        sjxx11 = aa.ToString("yyyy-MM-dd"); 
                        
                    }
                    else
                    {
                        // Any other report type takes a free range from rq1 and rq2, converted by
                        // GMTToLocal and spliced in through ToString. A missing parameter leaves
                        // that bound empty.
                        sjxx10 = requst["rq1"] != null ? JGeneral.JString.GMTToLocal(requst["rq1"]).ToString() : "";
                        sjxx11 = requst["rq2"] != null ? JGeneral.JString.GMTToLocal(requst["rq2"]).ToString() : "";
                    }

                    #endregion

                    #region///条件

                    // The date range takes effect only here, together with the examination-type
                    // filter. When sjly is empty, no tjrq condition is added and records of every
                    // date are counted.
                    if (!string.IsNullOrEmpty(sjly))
                        sjxx7 += "   and jkjc.tjlb='" + SqlText(sjly) + "' and (tjrq>='" + sjxx10 + "')and(tjrq<'" + sjxx11 + "') ";

                    if (!string.IsNullOrEmpty(requst["nf"]))
                    {
                        // The bj conditions test the class rows, which are joined by kindergarten
                        // id and not by child. They therefore keep kindergartens that have at
                        // least one matching active class; a child's own class is never compared.
                        sjxx7 += "   and bj.nf='" + SqlText(requst["nf"]) + "' ";
                    }

                    if (!string.IsNullOrEmpty(requst["jj"]))
                    {
                        sjxx7 += "   and bj.jj='" + SqlText(requst["jj"]) + "' ";
                    }
                    if (!string.IsNullOrEmpty(requst["yeyid"]))
                    {
                        sjxx7 += "   and bj.yeyid='" + SqlText(requst["yeyid"]) + "' ";
                    }
                    if (!string.IsNullOrEmpty(requst["bjlb"]))
                    {
                        sjxx7 += "   and bj.lb='" + SqlText(requst["bjlb"]) + "' ";
                    }
                    if (!string.IsNullOrEmpty(requst["bjmc"]))
                    {
                        sjxx7 += "   and bj.mc='" + SqlText(requst["bjmc"]) + "' ";
                    }


                    #region 户口类型
                    
                    // Restricts children by household region code, comparing xse.hkdz_dqid with
                    // the 2-, 4- and 6-character prefixes of the operator's dqid. A hklb that
                    // matches no case adds no condition. Cases that take a 6-character prefix
                    // throw ArgumentOutOfRangeException when dqid is shorter, and that exception
                    // ends in the catch.
                    switch (hklb)
                    {
                        #region 县

                        case "县内":
                            // Keeps only codes that start with the operator's full 6-character
                            // prefix.
                            sjxx7 += " and xse.hkdz_dqid like '" + currentOperator.dqid.Substring(0, 6) + "%'";
                            break;

                        case "县外":
                            sjxx7 += " and (xse.hkdz_dqid like '" + currentOperator.dqid.Substring(0, 2) + "%' and xse.hkdz_dqid not like '" + currentOperator.dqid.Substring(0,
                                      6) + "%') ";
                            break;

                        #endregion
                         #region 市

                        // Matching both the 2- and 4-character prefixes is the same as matching
                        // the 4-character one alone, since the longer prefix starts with the
                        // shorter.
                        case "市内":
                            sjxx7 += " and (xse.hkdz_dqid like '" + currentOperator.dqid.Substring(0, 2) + "%' and xse.hkdz_dqid  like '" +
                                      currentOperator.dqid.Substring(0, 4) + "%') ";
                            break;

                        case "市外":
                            sjxx7 += " and (xse.hkdz_dqid like '" + currentOperator.dqid.Substring(0, 2) + "%' and xse.hkdz_dqid not like '" + currentOperator.dqid.Substring(0,
                                      4) + "%') ";
                            break;

                        #endregion
                        #region 省

                        // Keeps only codes outside the operator's 2-character prefix.
                        case "省外":
                            sjxx7 += " and xse.hkdz_dqid not like '" + currentOperator.dqid.Substring(0, 2) + "%'";
                            break;

                        #endregion

                        #region 市县结合

                        // Keeps codes inside the operator's 4-character prefix but outside the
                        // 6-character one. For a dqid starting 123456, codes starting 1234 pass
                        // unless they also start with 123456.
                        case "市内县外":
                            sjxx7 += " and (xse.hkdz_dqid like '" + currentOperator.dqid.Substring(0, 2) + "%' and xse.hkdz_dqid  like '" + currentOperator.dqid.Substring(
                                      0, 4) +
                                     "%' and xse.hkdz_dqid not  like '" + currentOperator.dqid.Substring(0, 6) + "%') ";
                            break;

                        #endregion

                        #region 省市结合

                        // Keeps codes inside the 2-character prefix but outside the 6-character
                        // one, so it covers both the 市内县外 set and the codes outside the
                        // 4-character prefix.
                        case "省内县外":
                            sjxx7 += " and (xse.hkdz_dqid like '" + currentOperator.dqid.Substring(0, 2) + "%' and  xse.hkdz_dqid not like '" +
                                      currentOperator.dqid.Substring(0, 6) + "%')";
                            break;

                        case "省内市外":
                            // This matches the operator's province outside the operator's city.
                            sjxx7 += " and (xse.hkdz_dqid like '" + currentOperator.dqid.Substring(0,
                                      2) +
                                        "%' and xse.hkdz_dqid not like '" + currentOperator.dqid.Substring(0, 4) + "%')";
                            break;

                        #endregion
                    }

                    #endregion

                    #endregion
                    #region///生成
                                         
                    // Only ff = 生成 runs the query; any other value returns the message below with
                    // no rows.
                    if (czlx == "生成")
                    {
                        // Two-level aggregate. The inner query groups by kindergarten name and
                        // exact age nl, counting distinct children per condition. The distinct
                        // counts absorb the duplicate rows that appear because bj joins every
                        // active class of the kindergarten. ss buckets ages into 0-2, 3-4 and 5-6,
                        // and ages above 6 get a null band. The outer query sums the inner counts
                        // per band and kindergarten, so a child recorded at two ages in one band
                        // is counted once per age. sjjbmc is the same literal in every row, so
                        // grouping on it splits nothing.
                        string sql = " select   a.ss,a.mc,sum(a.yjrs) as yjrs,sum(a.sjrs) as sjrs "
                                     + " ,sum(a.hbet) as hbet  "
                                     + " ,sum(a.jket) as jket,sum(a.hbls) as hbls,sum(a.qd_rs) as qd_rs "
                                     + " ,sum(a.qd_ls) as qd_ls  "
                                     + " ,sum(a.cxrs) as cxrs "
                                     + " ,sum(a.tz_jzs) as tz_jzs "
                                     + " ,sum(a.tz_pj_3sd) as tz_pj_3sd,sum(a.tz_pj_2sd) as tz_pj_2sd, sum(a.tz_pj_1sd) as tz_pj_1sd "
                                     + " ,sum(a.tz_pj_jz) as tz_pj_jz "
                                     + " ,sum(a.tz_pj1sd) as tz_pj1sd,sum(a.tz_pj2sd) as tz_pj2sd,sum(a.tz_pj3sd) as tz_pj3sd"
                                     
                                     + " ,sum(a.sc_jzs) as sc_jzs "
                                     + " ,sum(a.sc_pj_3sd) as sc_pj_3sd "
                                     + " ,sum(a.sc_pj_2sd) as sc_pj_2sd "
                                     + " ,sum(a.sc_pj_1sd) as sc_pj_1sd "
                                     + " ,sum(a.sc_pj_jz) as sc_pj_jz "
                                     + " ,sum(a.sc_pj1sd) as sc_pj1sd "
                                     + " ,sum(a.sc_pj2sd) as sc_pj2sd , "
                                     + " sum(a.sc_pj3sd) as sc_pj3sd "
                                     
                                     + " ,sum(a.sgtz_jzs) as sgtz_jzs"
                                     + " ,sum(a.sgtz_pj_3sd) as sgtz_pj_3sd "
                                     + " ,sum(a.sgtz_pj_2sd) as sgtz_pj_2sd "
                                     + " ,sum(a.sgtz_pj_1sd) as sgtz_pj_1sd "
                                     + " ,sum(a.sgtz_pj_jz) as sgtz_pj_jz "
                                     + " ,sum(a.sgtz_pj1sd) as sgtz_pj1sd "
                                     + " ,sum(a.sgtz_pj2sd) as sgtz_pj2sd "
                                     + " ,sum(a.sgtz_pj3sd) as sgtz_pj3sd "
        
                                     + " , "
                                     + " sum(a.hb_glbhdq) as hb_glbhdq "
                                     + " ,sum(a.hb_glbhfq) as hb_glbhfq"
                                     + ",sum(a.hb_px_qd) as hb_px_qd"
                                     + ",sum(a.hb_px_zd) as hb_px_zd"
                                     + ",sum(a.hb_px_zhd) as hb_px_zhd "

                                     + ",sum(a.hb_hxd_fy) as hb_hxd_fy "
                                     + ",sum(a.hb_hxd_zy) as hb_hxd_zy "
                                     + ",sum(a.hb_hxd_sg) as hb_hxd_sg "

                                     + ",sum(a.hb_xhd_fx) as hb_xhd_fx "
                                     + ",sum(a.hb_xhd_qt) as hb_xhd_qt "

                                     + ", sum(a.hb_pfb) as hb_pfb "

                                     + ",sum(a.hb_wssqf) as hb_wssqf "

                                     + ",sum(a.hb_yb_sy) as hb_yb_sy "

                                     + ",sum(a.hb_yb_qt) as hb_yb_qt "

                                     + ",sum(a.hb_fp_qd) as hb_fp_qd "

                                     + ",sum(a.hb_fp_zd) as hb_fp_zd "

                                     + ",sum(a.hb_fp_zhd) as hb_fp_zhd "

                                     + ",sum(a.hb_xxg) as  hb_xxg"
                                     + ",sum(a.hb_bc) as hb_bc"
                                     + ",sum(a.hb_jx) as hb_jx "

                                     + ", sum(a.hb_xs) as hb_xs "

                                     + ",sum(a.hb_rs) as hb_rs "

                                     + ",sum(a.hb_qt) as hb_qt "
                                     + ",sum(a.hb_yybl_dtz) as hb_yybl_dtz "
                                     + ",sum(a.hb_yybl_szch) as hb_yybl_szch "
                                     + ",sum(a.hb_yybl_xs) as hb_yybl_xs "
                                     + ",sum(a.hb_yybl_yzyybl) as hb_yybl_yzyybl "
                                     + ",sum(a.hb_yybl) as hb_yybl "
                                 
                                     + ",sum(a.qd_glbhyz) as qd_glbhyz "
                                     + ",sum(a.qd_qc) as qd_qc "
                                     + ", sum(a.qd_bf) as qd_bf "
                                     + ",sum(a.qd_bqty) as qd_bqty "
                                     + ",sum(a.qd_sq) as qd_sq "
                                     + ",sum(a.qd_dts) as qd_dts "
                                     + ",sum(a.qd_jmy) as qd_jmy "
                                     + ",sum(a.qd_dzz) as qd_dzz "
                                     + ",sum(a.qd_dep) as qd_dep "
                                     + ",sum(a.qd_fh) as qd_fh "
                                     + ",sum(a.qd_gwwj) as qd_gwwj "
                                     + ",sum(a.qd_bj) as qd_bj "
                                     + ",sum(a.qd_qt) as qd_qt"
                                     
                                     +" ,round((sum(a.hbrs) * 1.0 /sum(a.sjrs)) * 100, 2) as hbl"
                                     +",round((sum(a.pxrs) * 1.0 /sum(a.sjrs)) * 100, 2) as pxl"
                                     +",round((sum(a.glbrs) * 1.0 /sum(a.sjrs)) * 100, 2) as gll"
                                     +",round((sum(a.qcrs) * 1.0 /sum(a.sjrs)) * 100, 2) as qcl"
                                     +",round((sum(a.fprs) * 1.0 /sum(a.sjrs)) * 100, 2) as fpl"
                                     +",round((sum(a.yyblrs) * 1.0 /sum(a.sjrs)) * 100, 2) as yybll"
                                     
                                     + ",round((sum(a.sjrs) * 1.0 /sum(a.yjrs)) * 100, 2) as sjl  "
                                     + " from ( "
                                     + "select yey.mc,  "
                                     + "case when jkjc.nl< 3 then '0-2' when jkjc.nl> 2 and jkjc.nl< 5 then '3-4' when jkjc.nl> 4 and jkjc.nl< 7 then '5-6' end as ss,"
                                     + "count(distinct xse.etid) as yjrs, "
                                     + "count(distinct xse.etid) as sjrs,"
                                     
                                     + "count(distinct case when ISNULL(jkjc.jbsj, '无') <> '无' and ISNULL(jkjc.jbsj, '无；') <> '无；' and "
                                     + " ISNULL(jkjc.jbsj, '无') <> '超重；' then xse.etid "
                                     +" end) as hbet,"
                                     + "count(distinct case  when ISNULL(jkjc.jbsj, '无') = '无' or ISNULL(jkjc.jbsj, '无；') = '无；'  or "
                                     + " ISNULL(jkjc.jbsj, '无') = '超重；' then xse.etid "
                                     + " end) as jket,"                                           
                                     + "count(distinct case when hb_w = '1' then xse.etid "
                                     + " end) as hbls,"


                                     + "count(distinct case when ISNULL(qdsj, '无') <> '无' and ISNULL(qdsj, '无；') <> '无；'"
                                     + "then xse.etid "
                                     + " end) as qd_rs,"
                                     
                                     +"'" + currentOperator.czyjbmc + "' as sjjbmc,"
                                     
                                     +"count(distinct case when ISNULL(qd_pd, '') != '' then xse.etid "
                                     + " end) as qd_ls, "
                                     
                                     +"count(distinct case when ISNULL(xss, 0) > 0 "
                                     + " then xse.etid end) as cxrs, "

                                     + "count(distinct case when tz_lcpj2 = '均上' then xse.etid end) as tz_jzs,"
                                     + "count(distinct case when tz_lcpj1 = '-3sd' then xse.etid end) as tz_pj_3sd,"
                                     + "count(distinct case when tz_lcpj1 = '-2sd' then xse.etid "
                                     + " end) as tz_pj_2sd,"
                                     + "count(distinct case when tz_lcpj1 = '-1sd' then xse.etid "
                                     + " end) as tz_pj_1sd,"
                                     + "count(distinct case when tz_lcpj1 = '均值' then xse.etid "
                                     + " end) as tz_pj_jz,"
                                      + "count(distinct  case when tz_lcpj1 = '+1sd' then xse.etid "
                                      + " end) as tz_pj1sd,"
                                     + "count(distinct case when tz_lcpj1 = '+2sd' then xse.etid "
                                     + " end) as tz_pj2sd,"
                                     + "count(distinct case when tz_lcpj1 = '+3sd' then xse.etid "
                                     + " end) as tz_pj3sd,"

                                     + "count(distinct case when sc_lcpj2 = '均上' then xse.etid "
                                     + " end) as sc_jzs,"
                                     + "count(distinct case when sc_lcpj1 = '-3sd' then xse.etid"
                                     + " end) as sc_pj_3sd,"
                                     + "count(distinct case when sc_lcpj1 = '-2sd' then xse.etid "
                                     + " end) as sc_pj_2sd,"
                                     + "count(distinct case when sc_lcpj1 = '-1sd' then xse.etid"
                                     + " end) as sc_pj_1sd,"
                                     + "count(distinct case when sc_lcpj1 = '均值' then xse.etid"
                                      + " end) as sc_pj_jz,"
                                     + "count(distinct case when sc_lcpj1 = '+1sd' then xse.etid "
                                     + " end) as sc_pj1sd,"
                                     + "count(distinct case when sc_lcpj1 = '+2sd' then xse.etid "
                                     + " end) as sc_pj2sd,"
                                     + "count(distinct case when sc_lcpj1 = '+3sd' then xse.etid "
                                     + " end) as sc_pj3sd,"
                                     
                                     + "count(distinct case when sgtz_lcpj2 = '均上' then xse.etid "
                                     + " end) as sgtz_jzs,"
                                     + "count(distinct case when sgtz_lcpj1 = '-3sd' then xse.etid "
                                     + " end) as sgtz_pj_3sd,"
                                     + "count(distinct case when sgtz_lcpj1 = '-2sd' then xse.etid "
                                     + " end) as sgtz_pj_2sd,"
                                     + "count(distinct case when sgtz_lcpj1 = '-1sd' then xse.etid "
                                     + " end) as sgtz_pj_1sd,"
                                     + "count(distinct case when sgtz_lcpj1 = '均值' then xse.etid "
                                     + " end) as sgtz_pj_jz,"
                                     + "count(distinct case when sgtz_lcpj1 = '+1sd' then xse.etid "
                                     + " end) as sgtz_pj1sd,"
                                     + "count(distinct case when sgtz_lcpj1 = '+2sd' then xse.etid "
                                     + " end) as sgtz_pj2sd,"
                                     + "count(distinct case when sgtz_lcpj1 = '+3sd' then xse.etid "
                                     + " end) as sgtz_pj3sd,"
                                     
                                     + "count(distinct case when CHARINDEX('佝偻病活动期', jbsj) > 0 "
                                      + "then xse.etid "
                                     + " end) as hb_glbhdq,"
                                     + "count(distinct case when CHARINDEX('佝偻病恢复期', jbsj) > 0 "
                                     + "then xse.etid "
                                     + " end) as hb_glbhfq,"
                                     + "count(distinct case when CHARINDEX('轻度贫血', jbsj) > 0 "
                                     + "then xse.etid "
                                     + " end) as hb_px_qd,"
                                        ////中度贫血
                                     +"count(distinct case when CHARINDEX('中度贫血', jbsj) > 0 "
                                     + "then xse.etid "
                                     + " end) as hb_px_zd,"
                                     + "count(distinct case when CHARINDEX('重度贫血', jbsj) > 0 "
                                     + "then xse.etid "
                                     + " end) as hb_px_zhd,"

                                     + "count(distinct case when CHARINDEX('肺炎', jbsj) > 0 "
                                     + "then xse.etid "
                                     + " end) as hb_hxd_fy,"
                                     + "count(distinct case when CHARINDEX('支炎', jbsj) > 0 "
                                     + "then xse.etid "
                                     + " end) as hb_hxd_zy,"
                                     + "count(distinct case when CHARINDEX('上感', jbsj) > 0 "
                                     + "then xse.etid "
                                     + " end) as hb_hxd_sg,"

                                     + "count(distinct case when CHARINDEX('腹泻', jbsj) > 0 "
                                     + "then xse.etid "
                                     + " end) as hb_xhd_fx,"
                                     + "count(distinct case when CHARINDEX('其它消化道', jbsj) > 0 "
                                     + "then xse.etid "
                                     + " end) as hb_xhd_qt,"

                                     + "count(distinct case when CHARINDEX('皮肤病', jbsj) > 0 "
                                     + "then xse.etid "
                                     + " end) as hb_pfb,"

                                     + "count(distinct case when CHARINDEX('维生素缺乏', jbsj) > 0 "
                                     + "then xse.etid "
                                     + " end) as hb_wssqf,"

                                     + "count(distinct case when CHARINDEX('砂眼', jbsj) > 0 "
                                     + "then xse.etid "
                                     + " end) as hb_yb_sy,"
                                     + "count(distinct case when CHARINDEX('其它眼病', jbsj) > 0 "
                                     + "then xse.etid "
                                     + " end) as hb_yb_qt,"

                                        //轻度肥胖
                                     + "count(distinct case when CHARINDEX('轻度肥胖', jbsj) > 0 "
                                     + "then xse.etid "
                                     + " end) as hb_fp_qd,"
                                     + "count(distinct case when CHARINDEX('中度肥胖', jbsj) > 0 "
                                     + "then xse.etid "
                                     + " end) as hb_fp_zd,"
                                     + "count(distinct case when CHARINDEX('重度肥胖', jbsj) > 0 "
                                     + "then xse.etid "
                                     + " end) as hb_fp_zhd,"
                                        //心血管疾病
                                     + "count(distinct case when CHARINDEX('心血管疾病', jbsj) > 0 "
                                     + "then xse.etid "
                                     + " end) as hb_xxg,"
                                     + "count(distinct case when CHARINDEX('暴齿', jbsj) > 0 "
                                     + "then xse.etid "
                                     + " end) as hb_bc,"
                                     + "count(distinct case when CHARINDEX('先天畸形', jbsj) > 0 "
                                     + "then xse.etid "
                                     + " end) as hb_jx,"

                                     + "count(distinct case when CHARINDEX('斜视', jbsj) > 0 "
                                     + "then xse.etid "
                                     + " end) as hb_xs,"
                                     + "count(distinct case when CHARINDEX('弱视', jbsj) > 0 "
                                     + "then xse.etid "
                                     + " end) as hb_rs,"

                                     + "count(distinct case when jb_qt = '1' "
                                     + "then xse.etid "
                                     + " end) as hb_qt,"
                                     + "count(distinct case when CHARINDEX('低体重', jbsj) > 0 "
                                     + "then xse.etid "
                                     + " end) as hb_yybl_dtz,"
                                     + "count(distinct case when CHARINDEX('生长迟缓', jbsj) > 0 "
                                     + "then xse.etid "
                                     + " end) as hb_yybl_szch,"
                                     + "count(distinct case when CHARINDEX('消瘦', jbsj) > 0 "
                                     + "then xse.etid "
                                     + " end) as hb_yybl_xs,"
                                     + "count(distinct case when CHARINDEX('严重营养不良', jbsj) > 0 "
                                     + "then xse.etid "
                                     + " end) as hb_yybl_yzyybl ,"
                                     + "count(distinct case when CHARINDEX('营养不良', jbsj) > 0  or CHARINDEX('低体重', jbsj) > 0 or CHARINDEX('生长迟缓', jbsj) > 0  or CHARINDEX('消瘦', jbsj) > 0 "
                                     + "then xse.etid "
                                     + " end) as hb_yybl,"

                                     + "count(distinct case when CHARINDEX('佝偻病后遗症', qdsj) > 0 "
                                     + "then xse.etid "
                                     + " end) as qd_glbhyz,"

                                     + "count(distinct case when CHARINDEX('龋齿', qdsj) > 0 "
                                     + "then xse.etid "
                                     + " end) as qd_qc,"
                                     + "count(distinct case when CHARINDEX('扁肥', qdsj) > 0 "
                                     + "then xse.etid "
                                     + " end) as qd_bf,"
                                     + "count(distinct case when CHARINDEX('鼻前庭炎', qdsj) > 0 "
                                     + "then xse.etid "
                                     + " end) as qd_bqty,"
                                     + "count(distinct case when CHARINDEX('疝气', qdsj) > 0 "
                                     + "then xse.etid "
                                     + " end) as qd_sq,"
                                     + "count(distinct case when CHARINDEX('地图舌', qdsj) > 0 "
                                     + "then xse.etid "
                                     + " end) as qd_dts,"
                                     + "count(distinct case when CHARINDEX('结膜炎', qdsj) > 0 "
                                     + "then xse.etid "
                                     + " end) as qd_jmy,"
                                     + "count(distinct case when CHARINDEX('多指趾', qdsj) > 0 "
                                     + "then xse.etid "
                                     + " end) as qd_dzz,"
                                     + "count(distinct case when CHARINDEX('对耳屏', qdsj) > 0 "
                                     + "then xse.etid "
                                     + " end) as qd_dep,"
                                     + "count(distinct case when CHARINDEX('反颌', qdsj) > 0 "
                                     + "then xse.etid "
                                     + " end) as qd_fh,"
                                     + "count(distinct case when CHARINDEX('睾丸未降', qdsj) > 0 "
                                     + "then xse.etid "
                                     + " end) as qd_gwwj,"
                                     + "count(distinct case when CHARINDEX('包茎', qdsj) > 0 "
                                     + "then xse.etid "
                                     + " end) as qd_bj,"
                                     + "count(distinct case when qd_qt = '1' "
                                     + "then xse.etid "
                                     + " end) as qd_qt,"

                                     + "count(distinct case when hb_w = '1' "
                                     + "then xse.etid "
                                     + " end) as hbrs,"
                                     + "count(distinct case when CHARINDEX('贫血', jbsj) > 0 "
                                     + "then xse.etid "
                                     + " end) as pxrs,"
                                     + "count(distinct case when CHARINDEX('佝偻', jbsj) > 0 "
                                     + "then xse.etid "
                                     + " end) as glbrs,"
                                     + "count(distinct case when CHARINDEX('龋齿', qdsj) > 0 "
                                     + "then xse.etid "
                                     + " end) as qcrs,"
                                     + "count(distinct case when CHARINDEX('肥胖', jbsj) > 0 "
                                     + "then xse.etid "
                                     + " end) as fprs,"
                                     + "count(distinct case when CHARINDEX('营养不良', jbsj) > 0 "
                                     + "then xse.etid "
                                     + " end) as yyblrs "
   

                                     + "  from "+ JDBGeneral.DbHelper._ET + ".dbo. sj_jtet_kb_ettj jkjc inner join  " 
                                     + JDBGeneral.DbHelper._ET + ".dbo.sj_et_xse xse on xse.etid = jkjc.etid inner join  "
                                     + JDBGeneral.DbHelper._ET + ".dbo.sj_jtet_yey yey on yey.yeyid = jkjc.yeyid  "
                                     + "  inner join  "+ JDBGeneral.DbHelper._ET + ".dbo.sj_jtet_bj bj on bj.yeyid = yey.yeyid and bj.zt=0 "
                                     +"inner join " + JDBGeneral.DbHelper._DM + ".dbo.dm_xtgl_xzdq xzdq on xzdq.dqid = xse.gsd_dqid "
                                     + " where xse.zt = 0 and jkjc.zt = 0 and xzdq.zt = 0 and  jkjc.zt=0 "+ sjxx3 + sjxx7 + " group by yey.mc,jkjc.nl "
                                     + " ) as a group by  a.ss,a.mc,a.sjjbmc " ; 
                        // A null jbsj counts toward jket, because ISNULL turns it into 无.
                        // CHARINDEX tests are substring matches: 贫血 matches all three anemia
                        // grades, so pxrs covers all of them, and 营养不良 also matches 严重营养不良. Each
                        // rate is sum(x) * 1.0 / sum(sjrs) * 100, rounded to 2 places. The * 1.0
                        // avoids integer division, so 3 of 40 gives 7.5 and not 0. yjrs and sjrs
                        // use the same expression, so sjl is 100 in every row.
                        ds = JDBGeneral.DbHelper.Query(sql);
                        ds.Dispose();
                        // The first table of the DataSet holds the result rows.
                        // DataTableToDataGrid converts them and they are appended to _json, and
                        // the final return trims a trailing comma from that buffer.
                        _json.Append(JGeneral.JString.DataTableToDataGrid(ds.Tables[0]));
                        strCode = JGeneral.StatusCode._200;
                        strMsg = "数据生成成功！";
                    }                       
                    else
                    {
                        // strCode is not set here, so the reply carries whatever value it held
                        // before.
                        strMsg = "数据获取失败，未指定查询类型！";
                    }


                    #endregion            

                }

            }//try

            catch (Exception ex)
            {
                // Any exception raised in the try block ends here, for example from a bad year or
                // month, a short dqid or the query call. The message goes through ReplaceAll and
                // is returned as strMsg.
                strMsg = JGeneral.JString.ReplaceAll(ex.Message);
            }

            // Reached on every path, including a failed permission check, so the reply always
            // carries strCode, strMsg and whatever _json holds.
            return JGeneral.JString.CallBackCode(strCode, strMsg, "data", _json.ToString().TrimEnd(','));
        }

        #endregion

        #region 视力检查及转诊情况查询
        /// <summary>
        /// Returns one page of examination records with vision-screening columns, filtered by
        /// request values. The where text is built with doubled quotes and handed to JGetDataSet
        /// together with the from clause, the column list, the row window and a descending tjrq
        /// sort.
        /// </summary>
        public string QueryVisionHealth()
        {
            try
            {
            string field = string.Empty;
            string orders = string.Empty;
            string wheres = string.Empty;

            string czlx = requst["ff"]; //操作类型
            string nf = requst["nf"];
            string zbmc = requst["zbmc"];
            string jj = requst["jj"];
            string nl1 = requst["nl1"];
            string nl2 = requst["nl2"];
            string yey_gsdqid = requst["yey_gsdqid"];
            string yeyid = requst["yeyid"];
            string ly = requst["ly"];

            // 幼儿园地区代码
            if (!string.IsNullOrEmpty(yey_gsdqid))
            {
                // GetDeqid's region code is cut at trailing zero groups so it can serve as a LIKE
                // prefix: 120000 becomes 12, 120100 becomes 1201, and 120101 is kept whole. The
                // value must be at least four characters long, or Substring throws.
                yey_gsdqid = BusinessLogic.RegionBusiness.GetDqid(requst["yey_gsdqid"]);
                if (yey_gsdqid.Substring(yey_gsdqid.Length - 4) == "0000")
                {
                    yey_gsdqid = yey_gsdqid.Remove(2, yey_gsdqid.Length - 2);
                }
                if (yey_gsdqid.Substring(yey_gsdqid.Length - 2) =="00")
                {
                    yey_gsdqid = yey_gsdqid.Remove(4, yey_gsdqid.Length - 4);
                }               
            }
           


            // The same ref-based permission gate as the summary, here for the sj_et_slsc screen.
            if (BusinessLogic.bLoginCzy.AppCheckOperator(currentOperator, "sj_et_slsc", "browse", ref strCode, ref strMsg))
            {
                strMsg = string.Empty;

                // A page parameter replaces the current page. Non-numeric text throws, and the
                // catch reports it.
                if (!string.IsNullOrEmpty(requst["page"]))
                {
                    _pageCurrent = Convert.ToInt32(requst["page"]);
                }

                if (_pageCurrent > 0)
                {
                    // Sets a 1-based inclusive row window: page 3 with a page size of 20 gives
                    // rows 41 to 60. When the page is 0 or less, rowStart and rowEnd keep the
                    // values they already had.
                    rowStart = (_pageCurrent - 1) * _pageSize + 1;
                    rowEnd = _pageCurrent * _pageSize;
                }

                DataSet ds = new DataSet();
                string sjxx1 = string.Empty;
                string sjxx2 = string.Empty;
                string sjxx3 = string.Empty;
                string sjxx4 = string.Empty;
                string sjxx5= string.Empty;
                string sjxx6 = string.Empty;
                string sjxx7= string.Empty;

                // Every literal in this where text, and in the column list below, is wrapped in
                // doubled quotes. The text therefore forms valid SQL only once it sits inside a
                // quoted string where each pair stands for one quote. Request values here go
                // through SqlNestedText, which leaves no quote in them.
                sjxx3 += "   and jkjc.zt=0 and xse.zt=0 and yey.zt=0 ";

                if (!string.IsNullOrEmpty(ly))
                {
                    // The source filter applies only for the two listed examination types. Any
                    // other ly is ignored, so only those two fixed values are ever inserted.
                    if (ly == "在园体检" || ly == "入园体检")
                        sjxx3 += "   and jkjc.tjlb=''" + ly + "'' ";
                }

                if (!string.IsNullOrEmpty(requst["nf"]))
                {
                    sjxx3 += "   and jkjc.nf=''" + SqlNestedText(requst["nf"]) + "'' ";
                }

                if (!string.IsNullOrEmpty(requst["jj"]))
                {
                    sjxx3 += "   and jkjc.jj=''" + SqlNestedText(requst["jj"]) + "'' ";
                }
                if (!string.IsNullOrEmpty(requst["yeyid"]))
                {
                    sjxx3 += "   and jkjc.yeyid=''" + SqlNestedText(requst["yeyid"]) + "'' ";
                }              
                if (!string.IsNullOrEmpty(nl1))
                {
                    // Ages are parsed and printed back as integers, so only integer text reaches
                    // the SQL. Both bounds are inclusive: nl1 = 3 and nl2 = 5 keep ages 3, 4 and
                    // 5.
                    sjxx3 += "   and jkjc.nl>=" + Convert.ToInt32(nl1).ToString()+" ";
                }
                if (!string.IsNullOrEmpty(nl2))
                {
                    sjxx3 += "   and jkjc.nl<=" + Convert.ToInt32(nl2).ToString()+" ";
                }

                if (!string.IsNullOrEmpty(yey_gsdqid))
                {
                    // Prefix match on the kindergarten's region code, using the trimmed value from
                    // above.
                    sjxx3 += "   and yey.gsd_dqid like ''"+ yey_gsdqid + "%'' ";
                }
     

                if (!string.IsNullOrEmpty(zbmc))            
                {       
                    // Each indicator narrows the list to exactly age 4 or 6 by jkjc.nl, and to
                    // records with or without a linked screening. A zbmc that matches no case adds
                    // nothing.
                    switch (zbmc)
                    {
                        case "视力已查（满4岁）":
                            sjxx3 += "   and slsc.scid is not null and jkjc.nl=4 ";
                            break;
                        case "视力已查（满6岁）":
                            sjxx3 += "   and slsc.scid is not null and jkjc.nl=6";
                            break;
                        case "视力不良（满4岁）":
                            // Poor vision means either eye below 1 on 国际标准对数表, or either eye below
                            // 5 on 标准对数视力表. Left 0.8 and right 1.0 on the first chart counts. A
                            // screening recorded under any other chart name never counts.
                            sjxx3 += "   and slsc.scid is not null and jkjc.nl=4 and ((slsc.sl_ff=''国际标准对数表'' and (sl_z<1  or sl_y<1) ) or (slsc.sl_ff=''标准对数视力表'' and (sl_z<5  or sl_y<5) ) )";
                            break;
                        case "视力不良（满6岁）":
                            sjxx3 += "   and slsc.scid is not null and jkjc.nl=6 and  ((slsc.sl_ff=''国际标准对数表'' and (sl_z<1  or sl_y<1) ) or (slsc.sl_ff=''标准对数视力表'' and (sl_z<5  or sl_y<5) )) ";
                            break;
                        case "视力未查（满4岁）":
                            sjxx3 += "   and slsc.scid is  null and jkjc.nl=4 ";
                            break;
                        case "视力未查（满6岁）":
                            sjxx3 += "   and slsc.scid is  null and jkjc.nl=6";
                            break;
                    }


                }
               


                // The left join keeps records that have no screening, with their slsc columns
                // null; the 未查 indicators and the × marks rely on that. Only screenings with zt =
                // 0 are joined.
                sjxx4 = JDBGeneral.DbHelper._ET + ".dbo.sj_jtet_kb_ettj jkjc  " +
                    "inner join "+ JDBGeneral.DbHelper._ET + ".dbo.sj_et_xse xse on xse.etid=jkjc.etid  " +
                    " inner join "+ JDBGeneral.DbHelper._ET + ".dbo.sj_jtet_yey yey on yey.yeyid=jkjc.yeyid " +
              " left join "+ JDBGeneral.DbHelper._ET + ".dbo.sj_et_slsc slsc on slsc.dybid=jkjc.sjid and slsc.zt=0 "
                                    +" ";
                // ybj marks whether any screening is linked. m4s and m6s test slsc.nl, the
                // screening's own age, and not jkjc.nl, so they show × when no screening exists.
                // The poor-vision columns repeat the criteria of the zbmc cases and give an empty
                // mark otherwise.
                sjxx5 = "yey.mc,jkjc.bjmc,xse.xm,xse.xb,jkjc.tjlb,jkjc.tjrq,jkjc.sznl,case when slsc.scid is not null then ''√'' else ''×'' end as ybj,slsc.sl_ff,slsc.sl_z,slsc.sl_y, " +
                         "case when slsc.nl=4 then ''√'' else ''×'' end as m4s,  (case when slsc.scid is not null and slsc.nl=4 and ((slsc.sl_ff=''国际标准对数表'' and (sl_z<1  or sl_y<1) ) or (slsc.sl_ff=''标准对数视力表'' and (sl_z<5  or sl_y<5) ) ) then ''√'' else '''' end ) as   m4s_slbl,   "+
                              "case when slsc.nl=6 then ''√'' else ''×'' end as m6s,  (case when slsc.scid is not null and slsc.nl=6 and ((slsc.sl_ff=''国际标准对数表'' and (sl_z<1  or sl_y<1) ) or (slsc.sl_ff=''标准对数视力表'' and (sl_z<5  or sl_y<5) ) ) then ''√'' else '''' end ) as   m6s_slbl  "
                         +"";
              

                // Arguments as passed: jkjc.sjid as key column, the from and column texts, the row
                // window, tjrq with desc as the sort, and the where text.
                ds = JDBGeneral.JImportData.JGetDataSet("jkjc.sjid", sjxx4, sjxx5, rowStart, rowEnd, "tjrq", "desc", sjxx3);
                ds.Dispose();
                // Converts every row of the returned table, from index 0 to its row count, and
                // appends the result to _json.
                _json.Append(JGeneral.JString.DataTableToDataGrid(ds.Tables[0], 0, ds.Tables[0].Rows.Count));
                strCode = JGeneral.StatusCode._200;
                strMsg = "数据获取成功";

            }


            }

            catch (Exception ex)
            {
                // Any exception in the try block ends here, such as one from a bad page number, a
                // bad age or a short region code. Its filtered message becomes strMsg, and strCode
                // keeps its previous value.
                strMsg = JGeneral.JString.ReplaceAll(ex.Message);
            }

            // Reached on every path, including a failed permission check.
            return JGeneral.JString.CallBackCode(strCode, strMsg, "data", _json.ToString().TrimEnd(','));
        }
        #endregion
    }
}
