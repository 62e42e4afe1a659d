/*
 * Handles the requests behind an annual basic-situation report of physical exams for children in
 * kindergartens. QueryReport either computes fresh per-kindergarten, per-age-band statistics from
 * exam records ("sc") or reads previously saved report rows ("cx"). SaveReport writes posted rows
 * back, inserting new ones and updating unlocked ones. LockReport flips the lock flag of each
 * posted row, and updateJbqdSingle changes one statistic column of one row in a separate report
 * table. Every method checks the operator's permission first, reads its input from requst, reports
 * through the shared strCode, strMsg and _json members, and ends with JString.CallBackCode.
 */
using System;
using System.Collections.Generic;
using System.Collections;
using System.Linq;
using System.Text.RegularExpressions;
using System.Web;
using JGeneral;
using JDBGeneral;
using System.Data;
using eroStandComm;
using BusinessLogic;
using DataModels;
using Newtonsoft.Json;
using System.Globalization;


namespace AppEtbj
{   
    /// <summary>
    /// 机构儿童体格检查报表
    /// </summary>
    public partial class sj_etbj_jtet
    {
        /// <summary>
        /// 机构儿童-基本情况表查询
        /// </summary>
        public string QueryReport()
        {
            // Any exception, including ones from Substring, date parsing or the database, lands in
            // the catch below, which turns it into strMsg; strCode then keeps whatever value it
            // already had.
            try
            {
                string filed = string.Empty;
                string tableName = string.Empty;
                string where = string.Empty;
                // "sc" generates statistics from raw exam data, "cx" reads saved report rows, and
                // any other value, including a missing one, gets the "no query type" message.
                string czlx = requst["ff"];
                // A missing year becomes an empty string, and single quotes are doubled because
                // the value is pasted into SQL string literals in both branches.
                string nf = (requst["nf"] ?? string.Empty).Replace("'", "''");
                // Only the two exact values "在园体检" and "入园体检" add an exam-type and year filter;
                // any other value leaves both exam type and year unfiltered in the "sc" query.
                string sjly = (requst["sjly"] ?? string.Empty).Replace("'", "''");
                //合并户籍类型可以筛选|bxian：本县|wxian：外县|bshi：本市|wshi：外市|bshiwx：本属市外乡|bswx:本省外乡|bsws:本省外市|ws:外省
                string hblx = (requst["hklb"] ?? string.Empty).Replace("'", "''");
                // Only the two exact age labels below narrow the rows; any other value keeps all
                // ages and leaves onlyNl at "0".
                string lb = requst["nl"];
                // onlyNl ends up in every generated row as column nld: "0" for all ages, "6" for
                // under seven, "7" for seven and over.
                string onlyNl ="0";
                // strCode and strMsg go to the permission check by reference. When it returns
                // false, the method skips to the final return with whatever those two then hold.
                if (BusinessLogic.bLoginCzy.AppCheckOperator(currentOperator, "sj_jtet_tjfx_jbqdb", "browse", ref strCode, ref strMsg))
                {
                    // Clears any text the permission check left behind, so a later non-empty
                    // strMsg can only come from this method.
                    strMsg = string.Empty;
                    DataSet ds = new DataSet();
                    // selectField1 collects the extra conditions for the "cx" branch, which reads
                    // the saved table and not the joined exam tables.
                    string selectField1 = string.Empty;
                    //按时间类型查询
                    if (sjly == "在园体检")
                    {
                        where += "   and jkjc.tjlb='在园体检' and year(tjrq)='" + nf + "' ";
                    }
                    else if (sjly == "入园体检")
                    {
                        where += "   and jkjc.tjlb='入园体检'  and year(tjrq)='" + nf + "' ";
                    }
                    //儿童年龄
                    if (lb == "7岁以下儿童")
                    {
                        where += " and jkjc.nl<7";                        
                        // Under-seven rows are also the only ones the ss age-band CASE in the
                        // generated query can classify. For nl of 7 or more it has no matching
                        // branch, so ss comes out NULL.
                        onlyNl = "6";
                    }else if(lb =="7岁及以上儿童"){
                        where += "and jkjc.nl>=7";
                        // Marks the seven-and-over selection in the generated nld column.
                        onlyNl= "7";
                    }
                    // The requested region id is resolved first, and then looked up for the
                    // current operator's user id. The lookup's dqid, not the request's, becomes
                    // the prefix used in the filters.
                    string dwdqid = BusinessLogic.RegionBusiness.GetDqid(requst["dqid"]);
                    // dqdwmodel decides whether any region or household-origin filter is applied
                    // at all.
                    AdminRegion dqdwmodel = BusinessLogic.RegionBusiness.GetModel(currentOperator.yhid, dwdqid);
                    // When the lookup returns null, neither the region prefix nor the hklb
                    // household filter is added, so both branches run without them.
                    if (dqdwmodel != null)
                    {
                        // An empty dqid skips the region prefix but still lets the household
                        // filter below run.
                        if (!string.IsNullOrEmpty(dqdwmodel.dqid))
                        {
                            // dwdqid is cut back to a shorter prefix so that LIKE 'prefix%'
                            // matches every code beneath it. A code shorter than four characters
                            // makes Substring throw, which the catch reports.
                            dwdqid = dqdwmodel.dqid;
                            // Trailing zeros decide the prefix length: "330000" keeps "33",
                            // "330100" keeps "3301", and a code ending in neither pattern is used
                            // whole.
                            if (dwdqid.Substring(dwdqid.Length - 4) == "0000")
                            {
                                // Remove(2, Length-2) keeps only the first two characters.
                                dwdqid = dqdwmodel.dqid.Remove(2, dwdqid.Length - 2);
                            }
                            else if (dwdqid.Substring(dqdwmodel.dqid.Length - 2) == "00")
                            {
                                // Remove(4, Length-4) keeps only the first four characters.
                                dwdqid = dwdqid.Remove(4, dwdqid.Length - 4);
                            }
                            where += " and ( xse.gsd_dqid like '" + dwdqid + "%') and ( yey.gsd_dqid like '" + dwdqid + "%')";
                            // The saved table stores the kindergarten's region as yey_gsd_dqid, so
                            // the same prefix is applied to that column for "cx".
                            selectField1 += " and ( yey_gsd_dqid like '" + dwdqid + "%')";
                        }

                        // Each household category compares the child's household-address code
                        // against the first 2, 4 or 6 characters of the operator's own dqid. For
                        // example, "bshi" with an operator dqid beginning "3301" adds hkdz_dqid
                        // like '3301%'. "wxian" and "bswx" build the same condition. An unknown or
                        // empty value adds nothing, and a dqid shorter than six characters makes
                        // Substring throw.
                        if (requst["hklb"] == "bxian")
                        {
                            //户口
                            where += " and xse.hkdz_dqid like '" + currentOperator.dqid.Substring(0, 6) + "%' ";
                        }
                        else if (requst["hklb"] == "wxian")
                        {
                            where += " and xse.hkdz_dqid like '" + currentOperator.dqid.Substring(0, 2) + "%' and xse.hkdz_dqid not like '" + currentOperator.dqid.Substring(0, 6) + "%' ";
                        }
                        else if (requst["hklb"] == "bshi")
                        {
                            where += " and xse.hkdz_dqid like '" + currentOperator.dqid.Substring(0, 4) + "%' ";
                        }
                        else if (requst["hklb"] == "wshi")
                        {
                            where += " and xse.hkdz_dqid like '" + currentOperator.dqid.Substring(0, 2) + "%' and xse.hkdz_dqid not like '" + currentOperator.dqid.Substring(0, 4) + "%' ";
                        }
                        else if (requst["hklb"] == "bshiwx")
                        {
                            where += " and xse.hkdz_dqid like '" + currentOperator.dqid.Substring(0, 4) + "%' and xse.hkdz_dqid not like '" + currentOperator.dqid.Substring(0, 6) + "%' ";
                        }
                        else if (requst["hklb"] == "bswx")
                        {
                            where += " and xse.hkdz_dqid like '" + currentOperator.dqid.Substring(0, 2) + "%' and xse.hkdz_dqid not like '" + currentOperator.dqid.Substring(0, 6) + "%' ";
                        }
                        else if (requst["hklb"] == "bsws")
                        {
                            where += " and xse.hkdz_dqid like '" + currentOperator.dqid.Substring(0, 2) + "%' and xse.hkdz_dqid not like '" + currentOperator.dqid.Substring(0, 4) + "%' ";
                        }
                        else if (requst["hklb"] == "ws")
                        {
                            where += " and xse.hkdz_dqid not like '" + currentOperator.dqid.Substring(0, 2) + "%' ";
                        }
                    }
                    // The inner query groups by kindergarten and exact age nl, so each
                    // count(distinct) is per kindergarten per age. The outer query then sums those
                    // counts into the ss age bands.
                    string cjFiled = " group by yey.yeyid,yey.gsd_dqid,yey.gsd_dqfhmc,yey.mc,jkjc.nl ";
                    #region 生成数据
                    // This branch only reads. Its result is returned as grid data and is not
                    // written to the report table here.
                    if (czlx == "sc")
                    {
                        // Inner query: every count(distinct case … then xse.etid end) counts
                        // children in a kindergarten-and-age group whose exam row matches a grade
                        // value or contains a keyword in jbsj or qdsj (CHARINDEX > 0). nf, hklb,
                        // tjlb, nld and sjjbmc are constants, so the outer GROUP BY carries them
                        // through. Outer query: sums the counts per band and computes rates as
                        // percentages to two decimals. The * 1.0 avoids integer division; for
                        // example, hbrs 5 and sjrs 200 give round(0.025*100,2) = 2.5. yjrs and
                        // sjrs are the same count, so sjl is 100 whenever rows exist.
                        string cxhb = "select   a.ss,a.nf,a.hklb,a.tjlb,a.nld,a.yeyid,a.yey_gsd_dqid,a.yey_gsd_dqfhmc,a.yey_mc,a.sjjbmc,"
                                       + "sum(a.yjrs) as yjrs,"
                                       + "sum(a.sjrs) as sjrs "
                                       + ",sum(a.hbet) as hbet "
                                       + " ,sum(a.jket) as jket,sum(a.hbls) as hbls"
                                       + ",sum(a.qd_rs) as qd_rs "
                                       + ",sum(a.qd_ls) as qd_ls "
                                       + " ,sum(a.cxrs) as cxrs "
                                       + ",sum(a.tz_jzs) as tz_jzs,"
                                       + "sum(a.tz_pj_3sd) as tz_pj_3sd,"
                                       + "sum(a.tz_pj_2sd) as tz_pj_2sd,"
                                       + "sum(a.tz_pj_1sd) as tz_pj_1sd "
                                       + ",sum(a.tz_pj_jz) as tz_pj_jz "
                                       + ",sum(a.tz_pj1sd) as tz_pj1sd,"
                                       + "sum(a.tz_pj2sd) as tz_pj2sd,"
                                       + "sum(a.tz_pj3sd) as tz_pj3sd,"
                                       + "sum(a.sc_jzs) as sc_jzs "
                                       + ",sum(a.sc_pj_3sd) as sc_pj_3sd "
                                       + ",sum(a.sc_pj_2sd) as sc_pj_2sd "
                                       + ",sum(a.sc_pj_1sd) as sc_pj_1sd "
                                       + ",sum(a.sc_pj_jz) as sc_pj_jz "
                                       + ",sum(a.sc_pj1sd) as sc_pj1sd "
                                       + ",sum(a.sc_pj2sd) as sc_pj2sd "
                                       + ", sum(a.sc_pj3sd) as sc_pj3sd "
                                       + ",sum(a.sgtz_jzs) as sgtz_jzs,"
                                       + "sum(a.sgtz_pj_3sd) as sgtz_pj_3sd "
                                       + ",sum(a.sgtz_pj_2sd) as sgtz_pj_2sd "
                                       + ",sum(a.sgtz_pj_1sd) as sgtz_pj_1sd "
                                       + ",sum(a.sgtz_pj_jz) as sgtz_pj_jz "
                                       + ",sum(a.sgtz_pj1sd) as sgtz_pj1sd "
                                       + ",sum(a.sgtz_pj2sd) as sgtz_pj2sd "
                                       + ",sum(a.sgtz_pj3sd) as sgtz_pj3sd "
                                       //疾病问题//
                                       + ", sum(a.hb_glbhdq) as hb_glbhdq "
                                       + ",sum(a.hb_glbhfq) as hb_glbhfq"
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
                                       //营养不良分类统计

                                       + ",sum(a.hb_yybl_dtz) as hb_yybl_dtz "
                                       + ",sum(a.hb_yybl_szch) as hb_yybl_szch "
                                       + ",sum(a.hb_yybl_xs) as hb_yybl_xs "
                                       + ",sum(a.hb_yybl_yzyybl) as hb_yybl_yzyybl "
                                       + ",sum(a.hb_yybl) as hb_yybl "
                                       //齲齒|後遺症|扁肥|鼻前庭|疝氣|地圖舌|結膜炎|多指(趾)|對耳屏|反頜|睾丸未降|包莖                                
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
                                       + ",sum(a.qd_qt) as qd_qt,"
                                       + "round((sum(a.hbrs) * 1.0 /sum(a.sjrs)) * 100, 2) as hbl,"
                                       + "round((sum(a.pxrs) * 1.0 /sum(a.sjrs)) * 100, 2) as pxl, "
                                       + " round((sum(a.glbrs) * 1.0 /sum(a.sjrs)) * 100, 2) as gll,"
                                       + "round((sum(a.qcrs) * 1.0 /sum(a.sjrs)) * 100, 2) as qcl,"
                                       + "round((sum(a.fprs) * 1.0 /sum(a.sjrs)) * 100, 2) as fpl, "
                                       + "round((sum(a.yyblrs) * 1.0 /sum(a.sjrs)) * 100, 2) as yybll,"
                                       + "round((sum(a.sjrs) * 1.0 /sum(a.yjrs)) * 100, 2) as sjl   "
                                       + " from ( select "
                                       + "case when jkjc.nl< 3 then '0-2' when jkjc.nl> 2 and jkjc.nl< 5 then '3-4' when jkjc.nl> 4 and jkjc.nl< 7 then '5-6' end as ss,"
                                        + "'" + nf + "' as nf,"
                                        + "'" + hblx + "' as hklb,"
                                        + "'" + sjly + "' as tjlb,"
                                        + "'" + onlyNl + "' as nld,"
                                        //幼儿园代码//
                                        + "yey.yeyid as yeyid,"
                                        + "yey.gsd_dqid as yey_gsd_dqid,"
                                        + "yey.gsd_dqfhmc as yey_gsd_dqfhmc,"
                                        + "yey.mc as yey_mc,"
                                        + "count(distinct xse.etid) as yjrs, "
                                        + "count(distinct xse.etid) as sjrs,"

                                        + "count(distinct case when ISNULL(jkjc.jbsj, '无') <> '无' and ISNULL(jkjc.jbsj, '无；') <> '无；' and  ISNULL(jkjc.jbsj, '无') <> '超重；' then xse.etid  end) as hbet,"
                                        + "count(distinct case when ISNULL(jkjc.jbsj, '无') = '无' or ISNULL(jkjc.jbsj, '无；') = '无；'  or  ISNULL(jkjc.jbsj, '无') = '超重；' then xse.etid  end) as jket,"
                                        + "count(distinct case when hb_w = '1' then xse.etid  end) as hbls,"

                                        + "count(distinct case when ISNULL(qdsj, '无') <> '无' and ISNULL(qdsj, '无；') <> '无；'then xse.etid  end) as qd_rs,"
                                        + "'" + currentOperator.czyjbmc + "' as sjjbmc,"
                                        + "count(distinct case when ISNULL(qd_pd, '') != '' then xse.etid  end) as qd_ls, "
                                        + "count(distinct case when ISNULL(xss, 0) > 0  then xse.etid  end) as cxrs,"
                                        + "count(distinct case when tz_lcpj2 = '均上' then xse.etid end) as tz_jzs,"
                                        + "count(distinct case when tz_lcpj1 = '-3sd' then xse.etid end) as tz_pj_3sd,"
                                        + "count(distinct case when tz_lcpj1 = '-2sd' then xse.etid  end) as tz_pj_2sd,"
                                        + "count(distinct case when tz_lcpj1 = '-1sd' then xse.etid  end) as tz_pj_1sd, "
                                        + "count(distinct case when tz_lcpj1 = '均值' then xse.etid  end) as tz_pj_jz,"
                                        + "count(distinct  case when tz_lcpj1 = '+1sd' then xse.etid  end) as tz_pj1sd,"
                                        + "count(distinct case when tz_lcpj1 = '+2sd' then xse.etid  end) as tz_pj2sd,"
                                        + "count(distinct case when tz_lcpj1 = '+3sd' then xse.etid  end) as tz_pj3sd,"
                                        + "count(distinct case when sc_lcpj2 = '均上' then xse.etid  end) as sc_jzs,"
                                        + "count(distinct case when sc_lcpj1 = '-3sd' then xse.etid  end) as sc_pj_3sd,"
                                        + "count(distinct case when sc_lcpj1 = '-2sd' then xse.etid  end) as sc_pj_2sd,"
                                        + "count(distinct case when sc_lcpj1 = '-1sd' then xse.etid  end) as sc_pj_1sd,"
                                        + "count(distinct case when sc_lcpj1 = '均值' then xse.etid  end) as sc_pj_jz,"
                                        + "count(distinct case when sc_lcpj1 = '+1sd' then xse.etid  end) as sc_pj1sd,"
                                        + "count(distinct case when sc_lcpj1 = '+2sd' then xse.etid  end) as sc_pj2sd,"
                                        + "count(distinct case when sc_lcpj1 = '+3sd' then xse.etid  end) as sc_pj3sd,"
                                        + "count(distinct case when sgtz_lcpj2 = '均上' then xse.etid  end) as sgtz_jzs,"
                                        + "count(distinct case when sgtz_lcpj1 = '-3sd' then xse.etid  end) as sgtz_pj_3sd,"
                                        + "count(distinct case when sgtz_lcpj1 = '-2sd' then xse.etid  end) as sgtz_pj_2sd,"
                                        + "count(distinct case when sgtz_lcpj1 = '-1sd' then xse.etid  end) as sgtz_pj_1sd,"
                                        + "count(distinct case when sgtz_lcpj1 = '均值' then xse.etid  end) as sgtz_pj_jz,"
                                        + "count(distinct case when sgtz_lcpj1 = '+1sd' then xse.etid  end) as sgtz_pj1sd,"
                                        + "count(distinct case when sgtz_lcpj1 = '+2sd' then xse.etid  end) as sgtz_pj2sd,"
                                        + "count(distinct case when sgtz_lcpj1 = '+3sd' then xse.etid  end) as sgtz_pj3sd,"
                                        //疾病问题统计
                                        + "count(distinct case when CHARINDEX('佝偻病活动期', jbsj) > 0 then xse.etid  end) as hb_glbhdq,"
                                        + "count(distinct case when CHARINDEX('佝偻病恢复期', jbsj) > 0 then xse.etid  end) as hb_glbhfq,"
                                        + "count(distinct case when CHARINDEX('轻度贫血', jbsj) > 0 then xse.etid  end) as hb_px_qd,"
                                        + "count(distinct case when CHARINDEX('中度贫血', jbsj) > 0 then xse.etid  end) as hb_px_zd,"
                                        + "count(distinct case when CHARINDEX('重度贫血', jbsj) > 0 then xse.etid  end) as hb_px_zhd,"
                                        + "count(distinct case when CHARINDEX('肺炎', jbsj) > 0 then xse.etid  end) as hb_hxd_fy,"
                                        + "count(distinct case when CHARINDEX('支炎', jbsj) > 0 then xse.etid  end) as hb_hxd_zy,"
                                        + "count(distinct case when CHARINDEX('上感', jbsj) > 0 then xse.etid  end) as hb_hxd_sg,"
                                        + "count(distinct case when CHARINDEX('腹泻', jbsj) > 0 then xse.etid  end) as hb_xhd_fx,"
                                        + "count(distinct case when CHARINDEX('其它消化道', jbsj) > 0 then xse.etid  end) as hb_xhd_qt,"
                                        + "count(distinct case when CHARINDEX('皮肤病', jbsj) > 0 then xse.etid  end) as hb_pfb,"
                                        + "count(distinct case when CHARINDEX('维生素缺乏', jbsj) > 0 then xse.etid  end) as hb_wssqf,"
                                        + "count(distinct case when CHARINDEX('砂眼', jbsj) > 0 then xse.etid  end) as hb_yb_sy,"
                                        + "count(distinct case when CHARINDEX('其它眼病', jbsj) > 0 then xse.etid  end) as hb_yb_qt,"
                                        + "count(distinct case when CHARINDEX('轻度肥胖', jbsj) > 0 then xse.etid  end) as hb_fp_qd,"
                                        + "count(distinct case when CHARINDEX('中度肥胖', jbsj) > 0 then xse.etid  end) as hb_fp_zd,"
                                        + "count(distinct case when CHARINDEX('重度肥胖', jbsj) > 0 then xse.etid  end) as hb_fp_zhd,"
                                        + "count(distinct case when CHARINDEX('心血管疾病', jbsj) > 0 then xse.etid  end) as hb_xxg,"
                                        + "count(distinct case when CHARINDEX('暴齿', jbsj) > 0 then xse.etid  end) as hb_bc,"
                                        + "count(distinct case when CHARINDEX('先天畸形', jbsj) > 0 then xse.etid  end) as hb_jx,"
                                        + "count(distinct case when CHARINDEX('斜视', jbsj) > 0 then xse.etid  end) as hb_xs,"
                                        + "count(distinct case when CHARINDEX('弱视', jbsj) > 0 then xse.etid  end) as hb_rs,"
                                        + "count(distinct case when jb_qt = '1' then xse.etid  end) as hb_qt, "
                                        //营养不良分类
                                        + "count(distinct case when CHARINDEX('低体重', jbsj) > 0 then xse.etid  end) as hb_yybl_dtz,"
                                        + "count(distinct case when CHARINDEX('生长迟缓', jbsj) > 0 then xse.etid  end) as hb_yybl_szch,"
                                        + "count(distinct case when CHARINDEX('消瘦', jbsj) > 0 then xse.etid  end) as hb_yybl_xs,"
                                        + "count(distinct case when CHARINDEX('严重营养不良', jbsj) > 0 then xse.etid  end) as hb_yybl_yzyybl ,count(distinct case when CHARINDEX('营养不良', jbsj) > 0 or CHARINDEX('低体重', jbsj) > 0 or CHARINDEX('生长迟缓', jbsj) > 0 or CHARINDEX('消瘦', jbsj) > 0  then xse.etid  end) as hb_yybl,"
                                        //躯体疾病统计                               
                                        + "count(distinct case when CHARINDEX('佝偻病后遗症', qdsj) > 0 then xse.etid  end) as qd_glbhyz,"
                                        + "count(distinct case when CHARINDEX('龋齿', qdsj) > 0 then xse.etid  end) as qd_qc,"
                                        + "count(distinct case when CHARINDEX('扁肥', qdsj) > 0 then xse.etid  end) as qd_bf,"
                                        + "count(distinct case when CHARINDEX('鼻前庭炎', qdsj) > 0 then xse.etid  end) as qd_bqty,"
                                        + "count(distinct case when CHARINDEX('疝气', qdsj) > 0 then xse.etid  end) as qd_sq,"
                                        + "count(distinct case when CHARINDEX('地图舌', qdsj) > 0 then xse.etid  end) as qd_dts,"
                                        + "count(distinct case when CHARINDEX('结膜炎', qdsj) > 0 then xse.etid  end) as qd_jmy,"
                                        + "count(distinct case when CHARINDEX('多指趾', qdsj) > 0 then xse.etid  end) as qd_dzz,"
                                        + "count(distinct case when CHARINDEX('对耳屏', qdsj) > 0 then xse.etid  end) as qd_dep,"
                                        + "count(distinct case when CHARINDEX('反颌', qdsj) > 0 then xse.etid  end) as qd_fh,"
                                        + "count(distinct case when CHARINDEX('睾丸未降', qdsj) > 0 then xse.etid  end) as qd_gwwj,"    
                                        + "count(distinct case when CHARINDEX('包茎', qdsj) > 0 then xse.etid  end) as qd_bj,"
                                          + "count(distinct case when qd_qt = '1' then xse.etid  end) as qd_qt, "
                        //中间环节
                        + "count(distinct case when hb_w = '1' then xse.etid  end) as hbrs, count(distinct case when CHARINDEX('贫血', jbsj) > 0 then xse.etid  end) as pxrs, "
                        + " count(distinct case when CHARINDEX('佝偻', jbsj) > 0 then xse.etid  end) as glbrs, count(distinct case when CHARINDEX('龋齿', qdsj) > 0 then xse.etid  end) as qcrs, "
                        + " count(distinct case when CHARINDEX('肥胖', jbsj) > 0 then xse.etid  end) as fprs, count(distinct case when CHARINDEX('营养不良', jbsj) > 0 then xse.etid  end) as yyblrs "
                        + "  from " + DbHelper._ET + ".dbo. sj_jtet_kb_ettj jkjc "
                        + " inner join  " + DbHelper._ET + ".dbo.sj_et_xse xse on xse.etid = jkjc.etid "
                        + " inner join  " + DbHelper._ET + ".dbo.sj_jtet_yey yey on yey.yeyid = jkjc.yeyid and yey.zt=0 "
                        + " inner join  " + DbHelper._ET + ".dbo.sj_etbj_jbzl jbzl on jbzl.etid = xse.etid "
                        + "inner join " + DbHelper._DM + ".dbo.dm_xtgl_xzdq xzdq on xzdq.dqid = xse.gsd_dqid "
                        + " where xse.zt = 0 and jkjc.zt = 0 and xzdq.zt = 0 and jkjc.zt=0  " + where + "  " + cjFiled + ") as a group by  "
                                 + "a.ss,a.nf,"
                                 + "a.hklb,a.tjlb,a.nld,"
                                 + "a.yeyid,a.yey_gsd_dqid,a.yey_gsd_dqfhmc,"
                                 + "a.yey_mc,a.sjjbmc ";
                        // Runs the whole generated statement in one call; its result set becomes
                        // Tables[0].
                        ds = DbHelper.Query(cxhb);
                        // Disposing a DataSet does not clear its tables, so Tables[0] is still
                        // readable on the next line.
                        ds.Dispose();
                        // Results are appended to the shared _json buffer; the final return strips
                        // a trailing comma from it.
                        _json.Append(JString.DataTableToDataGrid(ds.Tables[0]));
                        // Success is reported even when the query returns no rows; the grid is
                        // then simply empty.
                        strCode = StatusCode._200;
                        strMsg = "数据生成成功！";
                    }
                    #endregion 生成数据

                    #region 查询数据
                    else if (czlx == "cx")
                    {                      
                        //表1
                        filed += " row_number() over (order by qsrq) as xh,sjid,nf,hklb,tjlb,nld,xian_sx,yeyid,yey_gsd_dqid,yey_gsd_dqfhmc,yey_mc,sx,ss,yjrs,sjrs,sjl,"
                                + "tz_jzs,"
                                + "tz_pj_3sd,tz_pj_2sd,tz_pj_1sd,tz_pj_jz,tz_pj1sd,tz_pj2sd,tz_pj3sd,sc_jzs,"
                                + "sc_pj_3sd,sc_pj_2sd,sc_pj_1sd,sc_pj_jz,sc_pj1sd,sc_pj2sd,sc_pj3sd,sgtz_jzs,sgtz_pj_3sd,"
                                + "sgtz_pj_2sd,sgtz_pj_1sd,sgtz_pj_jz,sgtz_pj1sd,sgtz_pj2sd,sgtz_pj3sd,";
                        //疾病库
                        filed += "jket,hbet,hbls,hb_glbhdq,hb_glbhfq,hb_px_qd,hb_px_zd,hb_px_zhd,hb_hxd_fy,hb_hxd_zy,hb_hxd_sg,hb_xhd_fx,hb_xhd_qt,"
                                 + "hb_pfb,hb_wssqf,hb_yb_sy,hb_yb_qt,hb_fp_qd,hb_fp_zd,hb_fp_zhd,hb_xxg,hb_bc,hb_jx,hb_xs,hb_rs,hb_qt,"
                                 + "hb_yybl,hb_yybl_dtz,hb_yybl_szch,hb_yybl_xs,hb_yybl_yzyybl,hb_bz,";
                        // Column names here must exist in the saved table, and they mirror the
                        // aliases produced by the "sc" query plus saved-only fields such as sjid,
                        // bz and sd.
                        filed += "qd_rs,qd_ls,qd_glbhyz,qd_qc,qd_bf,qd_bqty,qd_sq,qd_dts,qd_jmy,qd_dzz,qd_dep,qd_fh,qd_gwwj,qd_bj,qd_qt,";
                         // The last column has no trailing comma because " from " follows
                         // directly; sd is the lock flag that SaveReport and LockReport check.
                         filed += "cxrs,hbl,pxl,qcl,fpl,gll,yybll,bz,sjjb,sjjbmc,sd ";
                        // Reads the table that SaveReport writes to, using the same
                        // sj_jtet_bb_jbqdnbb model.
                        tableName = DbHelper._ET + ".dbo.sj_jtet_bb_jbqdnbb bb ";
                        // selectField1 may already hold the region prefix condition from above.
                        // Household category is added only when one was sent.
                        if (!string.IsNullOrEmpty(hblx))
                        {
                            // Only the household category and year are filtered here, so saved
                            // rows of every exam type and age category for that year come back
                            // together.
                            selectField1 += " and (hklb='" + hblx + "')";
                        }
                        // With no year, saved rows for all years are returned.
                        if (!string.IsNullOrEmpty(nf))
                        {
                            // nf had its quotes doubled at the start, so it is pasted as a literal
                            // as-is.
                            selectField1 += " and (nf='" + nf + "')";
                        }
                        // "where 1=1" lets every collected condition start with " and". xh numbers
                        // rows by ascending qsrq while the rows come back in descending qsrq
                        // order, so xh counts down.
                        string cxxx = "select " + filed + " from " + tableName + " "
                                + "where 1=1" + selectField1 + " order by qsrq desc ";
                        // Same read-dispose-serialize sequence as the "sc" branch.
                        ds = DbHelper.Query(cxxx);
                        ds.Dispose();
                        _json.Append(JString.DataTableToDataGrid(ds.Tables[0]));
                        strCode = StatusCode._200;
                        // As with generation, an empty result still counts as success.
                        strMsg = "数据查询成功！";
                    }
                    #endregion 查询数据
                    else
                    {
                        // strCode is not changed here, so it keeps the value left by the
                        // permission check.
                        strMsg = "数据获取失败，未指定查询类型！";
                    }
                }
            }
            catch (Exception ex)
            {
                // Only the exception message, passed through JString.ReplaceAll, reaches the
                // response.
                strMsg = JString.ReplaceAll(ex.Message);
            }
            // All outcomes share this single return; _json is empty unless a query branch appended
            // to it.
            return JString.CallBackCode(strCode, strMsg, "data", _json.ToString().TrimEnd(','));
        }
        /// <summary>
        /// 机构儿童-基本情况表保存
        /// </summary>
        public string SaveReport()
        {
            // Saving requires the "edit" right on the same function that QueryReport checks for
            // "browse".
            try
            {
                // On a failed check, the else below overwrites the message from the check with a
                // fixed "parameter error" text.
                if (BusinessLogic.bLoginCzy.AppCheckOperator(currentOperator, "sj_jtet_tjfx_jbqdb", "edit", ref strCode, ref strMsg))
                {
                    strMsg = string.Empty;
                    // parmData collects one SQL statement per saved row, and all of them are
                    // executed together in one transaction after the loop.
                    var parmData = new ArrayList();
                    // The year from the request overrides the posted nf on every row written, both
                    // new and updated.
                    string nf = requst["nf"];
                    // Only the exact value "是" allows existing rows to be overwritten; new rows
                    // are inserted regardless.
                    string sjlx = requst["fg"];
                    // data must be a JSON array of report rows, typically ones produced by the
                    // "sc" branch of QueryReport.
                    string data = requst["data"];
                    if (!string.IsNullOrEmpty(data))
                    {
                        // A body of "null" deserializes to null and makes the foreach throw, which
                        // the catch reports; no statement runs in that case.
                        List<sj_jtet_bb_jbqdnbb> dataMode = JsonConvert.DeserializeObject<List<sj_jtet_bb_jbqdnbb>>(data);
                        foreach (var model in dataMode)
                        {
                            // A row without sjid is new. The server assigns its id and overwrites
                            // ownership, period and status fields, so client values for those are
                            // ignored.
                            if (string.IsNullOrEmpty(model.sjid))
                            {
                                model.yhid = currentOperator.yhid;
                                // The new id comes from JImportData.GetTableid for the operator's
                                // unit id.
                                model.sjid = JImportData.GetTableid(currentOperator.dwid);
                                // Household category comes from the request, not from the posted
                                // row.
                                model.hklb = requst["hklb"];
                                model.xian_sx = 0;
                                model.sx = 0;
                                model.nf = nf;
                                model.bxxkz = 2;
                                model.sjjb = currentOperator.czyjb;
                                model.sjjbmc = currentOperator.czyjbmc;
                                model.zt = 0;
                                model.dwid = currentOperator.dwid;
                                model.last_modified = DateTime.Now;            
                                // The year must form a parseable date as nf-01-01; otherwise
                                // Convert.ToDateTime throws before anything is executed.
                                model.qsrq = Convert.ToDateTime(nf + "-01-01");
                                // qsrq and zzrq span the whole calendar year; qsrq is also the
                                // sort key in the "cx" listing.
                                model.zzrq = Convert.ToDateTime(nf + "-12-31");
                                // New rows start as not closed (ja_dm 0 with name "未结案").
                                model.ja_dm = 0;
                                model.ja_mc ="未结案";
                                // InsertUpdateSqlForValue turns the model into a statement that is
                                // only queued here.
                                parmData.Add(bSjjtetbbjbqdnbb.InsertUpdateSqlForValue(model));
                            }
                            else
                            {
                                // Reloads the stored row to check its lock flag. If no row is
                                // found, the null model makes the next line throw, and the whole
                                // save is abandoned.
                                sj_jtet_bb_jbqdnbb model2 =bSjjtetbbjbqdnbb.GetModel(currentOperator.yhid, model.sjid);
                                // Locked rows, or any existing row when "fg" is not "是", are
                                // skipped without a message; the statistics in the posted row are
                                // kept otherwise.
                                if (model2.sd==false && sjlx=="是")
                                {
                                    // The ownership, status, closing and period fields are copied
                                    // from the stored row, so a posted row cannot change them.
                                    model.yhid = currentOperator.yhid;
                                    model.dwid = model2.dwid;
                                    model.zt = model2.zt;
                                    model.ja_dm = model2.ja_dm;
                                    model.ja_mc = model2.ja_mc;
                                    model.qsrq = model2.qsrq;
                                    model.zzrq = model2.zzrq;
                                    model.hklb = model2.hklb;                                    
                                    model.bxxkz = model2.bxxkz;
                                    // Saving always leaves the row unlocked and clears the lock
                                    // operator name.
                                    model.sd = false;
                                    model.sd_czyxm = string.Empty;
                                    model.last_modified = DateTime.Now;
                                    // An update also moves the row to the requested year without
                                    // changing qsrq and zzrq, which stay as stored.
                                    model.nf = nf;
                                    parmData.Add(bSjjtetbbjbqdnbb.InsertUpdateSqlForValue(model));
                                }
                            }
                        }
                        // strMsg was cleared after the permission check and the loop sets no
                        // message, so this passes whenever the loop completes.
                        if (string.IsNullOrEmpty(strMsg))
                        {
                            // Runs every queued statement together; with an empty list it still
                            // reports success.
                            DbHelper.ExecuteSqlTran(parmData);
                            strMsg = "数据保存成功";
                            strCode = StatusCode._200;
                        }
                    }
                    else
                    {
                        // An empty data parameter ends here with no statement run.
                        strMsg = "数据保存失败，数据错误！";
                    }
                }
                else
                {
                    // Reached when the edit permission check fails.
                    strMsg = "数据保存失败，参数错误！";
                }
            }
            catch (Exception ex)
            {

                strMsg = JString.ReplaceAll(ex.Message);
            }
            return JString.CallBackCode(strCode, strMsg, "data", _json.ToString().TrimEnd(','));
        }
        /// <summary>
        /// 机构儿童-基本情况表锁定解锁按钮
        /// </summary>
        public string LockReport()
        {
            // Toggles the lock flag sd of each posted row. Locked rows are what SaveReport refuses
            // to overwrite.
            try
            {
                // Locking and unlocking need the same "edit" right as saving.
                if (BusinessLogic.bLoginCzy.AppCheckOperator(currentOperator, "sj_jtet_tjfx_jbqdb", "edit", ref strCode, ref strMsg))
                {
                    strMsg = string.Empty;
                    // parmData is created once and shared by every row processed in the loop.
                    var parmData = new ArrayList();
                    // Only sjid is used from each posted row; the stored row supplies all other
                    // values.
                    var data = requst["data"];

                    if (!string.IsNullOrEmpty(data))
                    {
                        // As in SaveReport, a "null" body throws in the loop and is reported by
                        // the catch.
                        List<sj_jtet_bb_jbqdnbb> dataMode = JsonConvert.DeserializeObject<List<sj_jtet_bb_jbqdnbb>>(data);
                        // This placeholder is replaced by the stored row on every iteration that
                        // has an sjid.
                        sj_jtet_bb_jbqdnbb model = new sj_jtet_bb_jbqdnbb();
                        foreach (var model1 in dataMode)
                        {
                            // strMsg is reassigned for each row, so after several rows the
                            // response shows the outcome of the last one.
                            if (!string.IsNullOrEmpty(model1.sjid))
                            {
                                // Reloading the stored row means a posted row cannot change any
                                // column besides sd and yhid through this call.
                                model = bSjjtetbbjbqdnbb.GetModel(currentOperator.yhid, model1.sjid);
                                if (model != null)
                                {
                                    // Locked rows are unlocked and unlocked rows are locked, so
                                    // posting the same row twice restores its original state.
                                    if (model.sd)
                                    {
                                        model.yhid = currentOperator.yhid; 
                                        model.sd = false;                                       
                                        // UpdateSql builds an update from the full stored model
                                        // with only sd and yhid changed.
                                        parmData.Add(bSjjtetbbjbqdnbb.UpdateSql(model));
                                        //进行解锁
                                        if(DbHelper.ExecuteSqlTranVal(parmData, ref strMsg))
                                        {
                                            // ExecuteSqlTranVal receives strMsg by reference
                                            // first; the batch runs with ExecuteSqlTran only when
                                            // that call returns true.
                                            DbHelper.ExecuteSqlTran(parmData);
                                            // strCode becomes 200 after any successful row and is
                                            // not reset by a later row that fails.
                                            strMsg = "数据解锁成功";
                                            strCode = StatusCode._200;
                                        }
                                    }
                                    else
                                    {
                                        // Locking follows the same steps as unlocking, with sd set
                                        // to true.
                                        model.yhid = currentOperator.yhid;
                                        model.sd = true;
                                        parmData.Add(bSjjtetbbjbqdnbb.UpdateSql(model));                                       
                                        //进行锁定
                                        if (DbHelper.ExecuteSqlTranVal(parmData, ref strMsg))
                                        {
                                            // Same two-step execution as the unlock branch.
                                            DbHelper.ExecuteSqlTran(parmData);
                                            strMsg = "数据锁定成功";
                                            strCode = StatusCode._200;
                                        }
                                    }                                  
                                }
                                else
                                {
                                    // A sjid with no stored row is reported but does not stop the
                                    // loop.
                                    strMsg = "未找到对应的数据";
                                }
                            }
                            else
                            {
                                // A posted row with no sjid is reported but does not stop the
                                // loop.
                                strMsg = "未选择锁定的数据";
                            }
                        }
                    }
                    else
                    {
                        // Reached when no data parameter was sent.
                        strMsg = "数据保存失败，数据错误！";
                    }
                }
                else
                {
                    // Reached when the edit permission check fails.
                    strMsg = "数据保存失败，参数错误！";
                }
            }
            catch (Exception ex)
            {

                // Exceptions from deserialization, lookup or execution end the loop at that row.
                strMsg = JString.ReplaceAll(ex.Message);
            }
            return JString.CallBackCode(strCode, strMsg, "data", _json.ToString().TrimEnd(','));
        }
        /// <summary>
        /// Writes one value into one column of one unlocked row of the sj_etbj_bb_jbqd table. It
        /// uses its own permission key and model, separate from the three methods above.
        /// </summary>
        public string updateJbqdSingle()
        {
            try
            {
                // A failed check returns at once; here _json is not trimmed, unlike in the other
                // methods.
                if (!BusinessLogic.bLoginCzy.AppCheckOperator(currentOperator, "sj_etbj_bb_jbqd", "edit", ref strCode, ref strMsg))
                {
                    // strCode and strMsg come straight from the permission check.
                    return JString.CallBackCode(strCode, strMsg, "data", _json.ToString());
                }
                // The new instance is replaced by the stored row once sjid, column and value pass
                // validation.
                ReportRecord2 model = new ReportRecord2();
                var column = requst["column"]; var value = requst["value"]; var sjid = requst["sjid"];
                // updateSql stays empty unless every check passes. column must wholly match the
                // pattern: a prefix hb, qd, sc, sgtz or tz plus "_" and lowercase letters, digits
                // or underscores, or one of the listed names. So "tz_pj_3sd" passes, while "sd",
                // "zt" or "TZ_X" fail. column is pasted into the statement as an identifier, and
                // this pattern is what restricts it.
                var updateSql = string.Empty;
                //只能修改报表的统计列，不能修改锁定、状态与归属列
                if (!string.IsNullOrEmpty(sjid) && !string.IsNullOrEmpty(column) && Regex.IsMatch(column, "^((hb|qd|sc|sgtz|tz)_[a-z0-9_]+|bz|cxrs|fpl|gll|hbet|hbl|hbls|jket|pxl|qcl|sjl|sjrs|yjrs|yybll)$") && !string.IsNullOrEmpty(value))
                {
                    // The row is looked up for the current operator's user id; a null result
                    // leaves updateSql empty and sets no message.
                    model = bSjetbjbbjbqd.GetModel(currentOperator.yhid, sjid);
                    if (model != null)
                    {
                        // Locked rows are refused here, the same rule SaveReport applies to
                        // sj_jtet_bb_jbqdnbb rows.
                        if (model.sd == false)
                        {
                            decimal number;
                            // A value that parses as a decimal with an optional sign and a point,
                            // under the invariant culture, is inserted unquoted: "-12.5" stays
                            // -12.5. Anything else, such as "1,200" or "1e3", is quoted with its
                            // single quotes doubled.
                            string sqlValue = decimal.TryParse(value, NumberStyles.AllowLeadingSign | NumberStyles.AllowDecimalPoint, CultureInfo.InvariantCulture, out number) ? value : "'" + value.Replace("'", "''") + "'";
                            // Only rows with zt=0 are updated, and sjid has its quotes doubled
                            // because it is pasted into the literal.
                            updateSql = "update  " + DbHelper._ET + ".dbo.sj_etbj_bb_jbqd  set " + column + "=" + sqlValue + " where sjid='" + sjid.Replace("'", "''") + "' and zt=0 ";
                        }
                        else
                        {
                            // No statement is built for a locked row, so only this message is
                            // returned.
                            strMsg = "已锁定数据不能修改!";
                        }
                    }
                }
                else
                {
                    // Covers a missing sjid or value and a column name rejected by the pattern.
                    strMsg = "数据修改失败";
                }
                // An empty updateSql means a check failed or no row was found, and nothing is
                // executed.
                if (!string.IsNullOrEmpty(updateSql))
                {
                    // Success is reported without checking how many rows the update changed.
                    DbHelper.ExecuteSql(updateSql);
                    strMsg = "数据保存成功";
                    strCode = StatusCode._200;
                }
            }
            catch (Exception ex)
            {
                // Database errors, such as a well-formed column name that does not exist, end here
                // as the message.
                strMsg = JString.ReplaceAll(ex.Message.ToString());
            }
            // Like the early return, this response does not trim _json, which this method never
            // fills.
            return JString.CallBackCode(strCode, strMsg, "data", _json.ToString());
        }

    }
}
