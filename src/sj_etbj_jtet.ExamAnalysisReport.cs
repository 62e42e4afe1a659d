/*
 * Builds health-examination statistics for a web request. It reads filters from requst, checks
 * that currentOperator may browse sj_jtet_kb_ettj, and turns the filters into one where fragment
 * that every report query shares. The type value then picks a single report. That report's SQL
 * joins jkjc with xse and yey, and in most reports also with slsc, runs through DbHelper.QueryArr,
 * and is stored under a report-specific key in a JObject. The class-level strCode and strMsg,
 * together with that object, are packed by JString.CallBackCode into the returned string. Any
 * exception ends up in the message instead of propagating.
 */
using AppInterFace;
using AppYcf;
using BusinessLogic;
using JDBGeneral;
using JGeneral;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System;
using System.Linq;
using System.Text;
using System.Web;

namespace AppEtbj
{
    public partial class sj_etbj_jtet
    {
        /// <summary>
        /// Every path returns the CallBackCode string: success, a refused permission check, or a
        /// caught exception. Because strCode and strMsg are class-level, the code returned after a
        /// failure is whatever strCode held at that moment.
        /// </summary>
        public string yeytjfxbg()
        {
            // Collects the results. At most one key is added per call, chosen by type, so an
            // unknown or empty type leaves this object empty.
            JObject data = new JObject();
            try
            {
                // nl1 and nl2 bound jkjc.nl inclusively. Convert.ToInt32 turns them into integers
                // further down, so a non-numeric value throws, and the catch block returns its
                // message.
                var nl1 = requst["nl1"];
                var nl2 = requst["nl2"];
                var yey_gsdqid = requst["yey_gsdqid"];
                var ly = requst["ly"];//体检类别
                // type must equal one of the case labels exactly, character for character, to
                // produce any data.
                var type = requst["type"];
          
               
                // One builder holds the whole statement for the chosen report. Each case appends
                // all of its union branches in order, so nothing else may be written to it before
                // the switch.
                StringBuilder sbCaption = new StringBuilder();
                //统计
                if (bLoginCzy.AppCheckOperator(currentOperator, "sj_jtet_kb_ettj", "browse", ref strCode, ref strMsg))
                {
                    // Reached only when AppCheckOperator approves. Otherwise the method returns
                    // with strCode and strMsg as that call left them, and data stays empty. The
                    // base fragment keeps only rows whose zt is 0 in jkjc, xse and yey, and every
                    // fragment starts with "and" so it can follow the "where 1=1" of each query.
                    strMsg = string.Empty;
                    //where条件                  
                    string where = string.Empty;
                    where += "   and jkjc.zt=0 and xse.zt=0 and yey.zt=0 ";

                    //类型
                    if (!string.IsNullOrEmpty(ly)) {
                        // ly is compared against the two accepted category values instead of being
                        // escaped. Any other value adds no category filter, so all categories are
                        // counted.
                        if (ly == "在园体检" || ly == "入园体检")
                            where = where + "   and jkjc.tjlb='"+ly+"' ";
                    }

                    // String filters double each single quote before embedding, so O'x becomes
                    // 'O''x' and the literal stays closed. Each filter is an exact equality match.
                    if (!string.IsNullOrEmpty(requst["nf"]))
                    {
                        where = where + "   and jkjc.nf='" + requst["nf"].Replace("'", "''") + "' ";
                    }
                    if (!string.IsNullOrEmpty(requst["jj"]))
                    {
                        where = where + "   and jkjc.jj='" + requst["jj"].Replace("'", "''") + "' ";
                    }
                    if (!string.IsNullOrEmpty(requst["yeyid"]))
                    {
                        where = where + "   and jkjc.yeyid='" + requst["yeyid"].Replace("'", "''") + "' ";
                    }
                    if (!string.IsNullOrEmpty(requst["tjrq"]))
                    {    
                        // tjrq is a comma-separated start,end pair, converted from GMT to local
                        // time by JString.GMTToLocal. Either side may be empty: ",X" sets only an
                        // upper bound, and a value without a comma sets only a lower bound.
                        string[] createTime = requst["tjrq"].Split(',');
                        string createStart = createTime.Length > 0 ? createTime[0] : "";
                        string createEnd = createTime.Length > 1 ? createTime[1] : "";
                        if (!string.IsNullOrEmpty(createStart))
                        {
                            where += " and jkjc.tjrq>='" + JString.GMTToLocal(createStart).ToString("yyyy-MM-dd") + "'";
                        }
                        // The upper bound is exclusive and one day past the chosen end day. An end
                        // day D gives tjrq < D+1 at midnight, so records at any time on day D are
                        // included.
                        if (!string.IsNullOrEmpty(createEnd))
                        {
                            where += " and jkjc.tjrq<'" + JString.GMTToLocal(createEnd).AddDays(1).ToString("yyyy-MM-dd") + "'";
                        }
                    }
                    if (!string.IsNullOrEmpty(requst["xb"]))
                    {
                        where = where + "   and xse.xb='" + requst["xb"].Replace("'", "''") + "' ";
                    }
                    if (!string.IsNullOrEmpty(requst["bjlb"]))
                    {
                        where = where + "   and jkjc.bjlb='" + requst["bjlb"].Replace("'", "''") + "' ";
                    }
                    if (!string.IsNullOrEmpty(requst["bjmc"]))
                    {
                        where = where + "   and jkjc.bjmc='" + requst["bjmc"].Replace("'", "''") + "' ";
                    }
                    // The emptiness test uses the raw request value, but the filter uses the id
                    // that RegionBusiness.GetDqid maps it to. The trailing % makes it a prefix
                    // match, so ids that begin with the mapped id are included. A null result
                    // becomes '%', which matches every non-null gsd_dqid.
                    if (!string.IsNullOrEmpty(yey_gsdqid))
                    {
                        yey_gsdqid = RegionBusiness.GetDqid(requst["yey_gsdqid"]);
                        where = where + "   and yey.gsd_dqid like '" + (yey_gsdqid ?? string.Empty).Replace("'", "''") + "%' ";
                    }
                    // The value is converted to int before concatenation, so only a number reaches
                    // the SQL. With nl1=3 and nl2=5, ages 3, 4 and 5 are kept.
                    if (!string.IsNullOrEmpty(nl1))
                    {
                        where = where + "   and jkjc.nl>=" + Convert.ToInt32(nl1) + " ";
                    }
                    if (!string.IsNullOrEmpty(nl2))
                    {
                        where = where + "   and jkjc.nl<=" + Convert.ToInt32(nl2) + " ";
                    }

                    // Four of the reports union one row per sex (xh 1 and 2) with a total row (xh
                    // 3). Each branch repeats the same joins and where fragment, so all rows count
                    // the same population. The final order by xh sorts the whole union, and since
                    // xh differs per branch, union never merges the rows.
                    switch (type) {
                        // Vision report, limited by nl>4 to ages 5 and up. A child counts as
                        // checked with any matching slsc row, as normal when both eyes are at or
                        // above the chart's threshold, and as poor when either eye is below it.
                        case "5岁以上儿童健康检查视力统计表":
                            sbCaption.Append(" select  '男' as xb,1 as xh, ");
                            // count(distinct etid) counts each child once, even when several exam
                            // rows or several slsc rows match that child.
                            sbCaption.Append(" count(distinct case when xse.xb='男' and jkjc.nl>4 and slsc.scid is not null then jkjc.etid end  ) as slsc_jcrs, ");
                            // The threshold is 1 on 国际标准对数表 and 5 on 标准对数视力表. For example,
                            // sl_z=5.0 and sl_y=4.9 on the latter is poor. A reading with any
                            // other sl_ff counts as checked but as neither normal nor poor.
                            sbCaption.Append(" count(distinct case when  xse.xb='男' and jkjc.nl>4 and ((slsc.sl_ff='国际标准对数表' and (sl_z>=1  and sl_y>=1) ) or (slsc.sl_ff='标准对数视力表' and (sl_z>=5  and sl_y>=5) ) ) then jkjc.etid end  ) as slsc_zcrs, ");
                            sbCaption.Append(" count(distinct case when  xse.xb='男' and jkjc.nl>4 and ((slsc.sl_ff='国际标准对数表' and (sl_z<1  or sl_y<1) ) or (slsc.sl_ff='标准对数视力表' and (sl_z<5  or sl_y<5) ) ) then jkjc.etid end  ) as slsc_slblrs  ");
                            // The inner joins drop exam rows with no matching xse or yey row. The
                            // left join keeps exam rows without an slsc row, and their slsc
                            // columns are then null.
                            sbCaption.Append(" from    " + DbHelper._ET + ".dbo.sj_jtet_kb_ettj jkjc  inner join " + DbHelper._ET + ".dbo.sj_et_xse xse on xse.etid = jkjc.etid    ");
                            // slsc rows join on dybid = jkjc.sjid and only with slsc.zt=0. A
                            // record whose slsc rows all have another zt therefore counts as
                            // unchecked.
                            sbCaption.Append("  inner join " + DbHelper._ET + ".dbo.sj_jtet_yey yey on yey.yeyid=jkjc.yeyid  left join " + DbHelper._ET + ".dbo.sj_et_slsc slsc on slsc.dybid=jkjc.sjid and slsc.zt=0 ");
                            sbCaption.Append(" where 1=1 " + where + "   ");
                            sbCaption.Append(" union  ");
                            sbCaption.Append(" select  '女' as xb, 2 as xh,");
                            sbCaption.Append(" count(distinct case when xse.xb='女' and jkjc.nl>4 and slsc.scid is not null then jkjc.etid end  ) as slsc_jcrs, ");
                            sbCaption.Append(" count(distinct case when  xse.xb='女' and jkjc.nl>4 and ((slsc.sl_ff='国际标准对数表' and (sl_z>=1  and sl_y>=1) ) or (slsc.sl_ff='标准对数视力表' and (sl_z>=5  and sl_y>=5) ) ) then jkjc.etid end  ) as slsc_zcrs, ");
                            sbCaption.Append(" count(distinct case when  xse.xb='女' and jkjc.nl>4 and ((slsc.sl_ff='国际标准对数表' and (sl_z<1  or sl_y<1) ) or (slsc.sl_ff='标准对数视力表' and (sl_z<5  or sl_y<5) ) ) then jkjc.etid end  ) as slsc_slblrs  ");
                            sbCaption.Append(" from    " + DbHelper._ET + ".dbo.sj_jtet_kb_ettj jkjc  inner join " + DbHelper._ET + ".dbo.sj_et_xse xse on xse.etid = jkjc.etid    ");
                            sbCaption.Append("  inner join " + DbHelper._ET + ".dbo.sj_jtet_yey yey on yey.yeyid=jkjc.yeyid  left join " + DbHelper._ET + ".dbo.sj_et_slsc slsc on slsc.dybid=jkjc.sjid and slsc.zt=0 ");
                            sbCaption.Append(" where 1=1 " + where + "   ");
                            sbCaption.Append(" union  ");
                            sbCaption.Append(" select  '合计' as xb,3 as xh, ");
                            // The total row has no sex condition, so children whose xb is neither
                            // value or is null are included here but in neither sex row.
                            sbCaption.Append(" count(distinct case when jkjc.nl>4 and slsc.scid is not null then jkjc.etid end  ) as slsc_jcrs, ");
                            sbCaption.Append(" count(distinct case when jkjc.nl>4 and ((slsc.sl_ff='国际标准对数表' and (sl_z>=1  and sl_y>=1) ) or (slsc.sl_ff='标准对数视力表' and (sl_z>=5  and sl_y>=5) ) ) then jkjc.etid end  ) as slsc_zcrs, ");
                            sbCaption.Append(" count(distinct case when jkjc.nl>4 and ((slsc.sl_ff='国际标准对数表' and (sl_z<1  or sl_y<1) ) or (slsc.sl_ff='标准对数视力表' and (sl_z<5  or sl_y<5) ) ) then jkjc.etid end  ) as slsc_slblrs  ");
                            sbCaption.Append(" from    " + DbHelper._ET + ".dbo.sj_jtet_kb_ettj jkjc  inner join " + DbHelper._ET + ".dbo.sj_et_xse xse on xse.etid = jkjc.etid    ");
                            sbCaption.Append("  inner join " + DbHelper._ET + ".dbo.sj_jtet_yey yey on yey.yeyid=jkjc.yeyid  left join " + DbHelper._ET + ".dbo.sj_et_slsc slsc on slsc.dybid=jkjc.sjid and slsc.zt=0 ");
                            sbCaption.Append(" where 1=1 " + where + " order by xh asc   ");

                            // QueryArr returns the rows as a JArray stored under slblList. Each
                            // report uses its own key, so a caller must know which key belongs to
                            // which type.
                            JArray tableslbl = DbHelper.QueryArr(sbCaption.ToString());
                            data.Add("slblList", tableslbl);
                            break;
                        // Caries report. jcrs counts every examined child of that sex at any age,
                        // while the qcrs columns split children whose jcjg contains 龋齿 by nl from
                        // 2 to 6. A child aged 0, 1 or over 6 with caries is counted in jcrs but
                        // in no qcrs column.
                        case "0～6岁儿童健康检查龋齿统计表":
                            sbCaption.Append(" select  '男' as xb, 1 as xh,");
                            sbCaption.Append(" count(distinct case when xse.xb='男' then jkjc.etid end  ) as jcrs, ");
                            // Each column de-duplicates only within itself. A child with caries
                            // recorded at both nl 3 and nl 4 is counted once in qcrs_3 and once in
                            // qcrs_4.
                            sbCaption.Append(" count(distinct case when xse.xb='男' and jkjc.nl=2 and jkjc.jcjg like '%龋齿%' then jkjc.etid end  ) as qcrs_2, ");
                            sbCaption.Append(" count(distinct case when xse.xb='男' and jkjc.nl=3 and jkjc.jcjg like '%龋齿%' then jkjc.etid end  ) as qcrs_3, ");
                            sbCaption.Append(" count(distinct case when xse.xb='男' and jkjc.nl=4 and jkjc.jcjg like '%龋齿%' then jkjc.etid end  ) as qcrs_4, ");
                            sbCaption.Append(" count(distinct case when xse.xb='男' and jkjc.nl=5 and jkjc.jcjg like '%龋齿%' then jkjc.etid end  ) as qcrs_5, ");
                            sbCaption.Append(" count(distinct case when xse.xb='男' and jkjc.nl=6 and jkjc.jcjg like '%龋齿%' then jkjc.etid end  ) as qcrs_6 ");
                            sbCaption.Append(" from    " + DbHelper._ET + ".dbo.sj_jtet_kb_ettj jkjc  inner join " + DbHelper._ET + ".dbo.sj_et_xse xse on xse.etid = jkjc.etid    ");
                            sbCaption.Append("  inner join " + DbHelper._ET + ".dbo.sj_jtet_yey yey on yey.yeyid=jkjc.yeyid  left join " + DbHelper._ET + ".dbo.sj_et_slsc slsc on slsc.dybid=jkjc.sjid and slsc.zt=0 ");
                            sbCaption.Append(" where 1=1 " + where + "   ");
                            sbCaption.Append(" union  ");
                            sbCaption.Append(" select  '女' as xb, 2 as xh,");
                            sbCaption.Append(" count(distinct case when xse.xb='女' then jkjc.etid end  ) as jcrs, ");
                            sbCaption.Append(" count(distinct case when xse.xb='女' and jkjc.nl=2 and jkjc.jcjg like '%龋齿%' then jkjc.etid end  ) as qcrs_2, ");
                            sbCaption.Append(" count(distinct case when xse.xb='女' and jkjc.nl=3 and jkjc.jcjg like '%龋齿%' then jkjc.etid end  ) as qcrs_3, ");
                            sbCaption.Append(" count(distinct case when xse.xb='女' and jkjc.nl=4 and jkjc.jcjg like '%龋齿%' then jkjc.etid end  ) as qcrs_4, ");
                            sbCaption.Append(" count(distinct case when xse.xb='女' and jkjc.nl=5 and jkjc.jcjg like '%龋齿%' then jkjc.etid end  ) as qcrs_5, ");
                            sbCaption.Append(" count(distinct case when xse.xb='女' and jkjc.nl=6 and jkjc.jcjg like '%龋齿%' then jkjc.etid end  ) as qcrs_6 ");
                            sbCaption.Append(" from    " + DbHelper._ET + ".dbo.sj_jtet_kb_ettj jkjc  inner join " + DbHelper._ET + ".dbo.sj_et_xse xse on xse.etid = jkjc.etid    ");
                            sbCaption.Append("  inner join " + DbHelper._ET + ".dbo.sj_jtet_yey yey on yey.yeyid=jkjc.yeyid  left join " + DbHelper._ET + ".dbo.sj_et_slsc slsc on slsc.dybid=jkjc.sjid and slsc.zt=0 ");
                            sbCaption.Append(" where 1=1 " + where + "   ");
                            sbCaption.Append(" union  ");
                            sbCaption.Append(" select  '合计' as xb, 3 as xh,");
                            // The total counts distinct children with no sex condition, so it can
                            // exceed the sum of the two sex rows when xb holds another value or
                            // null.
                            sbCaption.Append(" count(distinct  jkjc.etid ) as jcrs, ");
                            sbCaption.Append(" count(distinct case when jkjc.nl=2 and jkjc.jcjg like '%龋齿%' then jkjc.etid end  ) as qcrs_2, ");
                            sbCaption.Append(" count(distinct case when jkjc.nl=3 and jkjc.jcjg like '%龋齿%' then jkjc.etid end  ) as qcrs_3, ");
                            sbCaption.Append(" count(distinct case when jkjc.nl=4 and jkjc.jcjg like '%龋齿%' then jkjc.etid end  ) as qcrs_4, ");
                            sbCaption.Append(" count(distinct case when jkjc.nl=5 and jkjc.jcjg like '%龋齿%' then jkjc.etid end  ) as qcrs_5, ");
                            sbCaption.Append(" count(distinct case when jkjc.nl=6 and jkjc.jcjg like '%龋齿%' then jkjc.etid end  ) as qcrs_6 ");
                            sbCaption.Append(" from    " + DbHelper._ET + ".dbo.sj_jtet_kb_ettj jkjc  inner join " + DbHelper._ET + ".dbo.sj_et_xse xse on xse.etid = jkjc.etid    ");
                            sbCaption.Append("  inner join " + DbHelper._ET + ".dbo.sj_jtet_yey yey on yey.yeyid=jkjc.yeyid  left join " + DbHelper._ET + ".dbo.sj_et_slsc slsc on slsc.dybid=jkjc.sjid and slsc.zt=0 ");
                            sbCaption.Append(" where 1=1 " + where + " order by xh asc   ");

                            JArray tableqc = DbHelper.QueryArr(sbCaption.ToString());
                            data.Add("qclist", tableqc);
                            break;
                        // Disease report: one row, with no sex split and no slsc join. Each column
                        // counts children whose jcjg contains that condition's text, so one child
                        // can appear in several columns.
                        case "0～6岁儿童健康检查疾病统计表":
                            sbCaption.Append(" select  ");
                            sbCaption.Append(" count(distinct jkjc.etid) as jcrs, ");
                            sbCaption.Append(" count(distinct case when  jkjc.jcjg like '%贫血%' then jkjc.etid end  ) as pxrs, ");
                            sbCaption.Append(" count(distinct case when  jkjc.jcjg like '%营养不良%' then jkjc.etid end  ) as yxblrs, ");
                            sbCaption.Append(" count(distinct case when  jkjc.jcjg like '%视力不良%' then jkjc.etid end  ) as slblrs, ");
                            sbCaption.Append(" count(distinct case when  jkjc.jcjg like '%超重%' then jkjc.etid end  ) as czrs, ");
                            sbCaption.Append(" count(distinct case when  jkjc.jcjg like '%肥胖%' then jkjc.etid end  ) as fprs, ");
                            sbCaption.Append(" count(distinct case when  jkjc.jcjg like '%龋齿%' then jkjc.etid end  ) as qcrs, ");
                            sbCaption.Append(" count(distinct case when  jkjc.jcjg like '%呼吸道感染%' then jkjc.etid end  ) as hxdgrrs, ");
                            sbCaption.Append(" count(distinct case when  jkjc.jcjg like '%支气管炎%' then jkjc.etid end  ) as zqgyrs, ");
                            sbCaption.Append(" count(distinct case when  jkjc.jcjg like '%沙眼%' then jkjc.etid end  ) as syrs, ");
                            // 包茎 is counted only from nl 3 upward, while the other columns here
                            // ignore age.
                            sbCaption.Append(" count(distinct case when  jkjc.nl>=3 and jkjc.jcjg like '%包茎%' then jkjc.etid end  ) as bjrs, ");
                            sbCaption.Append(" count(distinct case when  jkjc.jcjg like '%包皮过长%' then jkjc.etid end  ) as bpgcrs, ");
                            sbCaption.Append(" count(distinct case when  jkjc.jcjg like '%先天性心脏病%' then jkjc.etid end  ) as xtxzbrs, ");
                            sbCaption.Append(" count(distinct case when  jkjc.jcjg like '%X型腿%' then jkjc.etid end  ) as xtuirs, ");
                            sbCaption.Append(" count(distinct case when  jkjc.jcjg like '%O型腿%' then jkjc.etid end  ) as otuirs, ");
                            sbCaption.Append(" count(distinct case when  jkjc.jcjg like '%鸡胸%' then jkjc.etid end  ) as jxrs, ");
                            sbCaption.Append(" count(distinct case when  jkjc.jcjg like '%漏斗胸%' then jkjc.etid end  ) as ldxrs ");
                            sbCaption.Append(" from    " + DbHelper._ET + ".dbo.sj_jtet_kb_ettj jkjc  inner join " + DbHelper._ET + ".dbo.sj_et_xse xse on xse.etid = jkjc.etid    ");
                            sbCaption.Append("  inner join " + DbHelper._ET + ".dbo.sj_jtet_yey yey on yey.yeyid=jkjc.yeyid  ");
                            sbCaption.Append(" where 1=1 " + where + "   ");

                            JArray tablejbqd = DbHelper.QueryArr(sbCaption.ToString());
                            data.Add("jbqdList", tablejbqd);
                            break;
                        // Summary report: one aggregate row that combines headcounts, growth
                        // ratings, and counts for the main conditions.
                        case "健康检查分析报告":
                            sbCaption.Append(" select  ");
                            sbCaption.Append(" count( distinct xse.etid) as yjrs,count(distinct jkjc.etid   ) as sjrs, ");
                            // nrs and vrs split children by xb. Children with any other xb are
                            // included in the headcounts but in neither split.
                            sbCaption.Append(" count(distinct case when xse.xb='男' then xse.etid end  ) as nrs,  count(distinct case when xse.xb='女' then xse.etid end  ) as vrs,");
                            sbCaption.Append(" count(distinct case when jkjc.tz_lcpj2='均上' then jkjc.etid end  ) as tzpjs_s, ");
                            sbCaption.Append(" count(distinct case when jkjc.sc_lcpj2='均上' then jkjc.etid end  ) as sgpjs_s, ");
                            // In this summary, as in the disease table, the patterns have a
                            // leading %. So a condition is counted wherever it appears in jcjg.
                            // For example, '贫血,龋齿' counts for both anaemia and decay.
                            sbCaption.Append(" count(distinct case when jkjc.jcjg like '%营养不良%' then jkjc.etid end  ) as yyblrs, ");
                            // tzzws_2 counts only children under 6, and it relies on tz_lcpj1
                            // being -2sd rather than on the jcjg text.
                            sbCaption.Append(" count(distinct case when jkjc.nl<6 and  jkjc.tz_lcpj1='-2sd' then jkjc.etid end  ) as tzzws_2, ");
                            sbCaption.Append(" count(distinct case when jkjc.jcjg like '%肥胖%' then jkjc.etid end  ) as fprs, ");
                            sbCaption.Append(" count(distinct case when jkjc.jcjg like '%贫血%' then jkjc.etid end  ) as pxrs, ");
                            // Poor vision reuses the vision report's chart thresholds but without
                            // its nl>4 limit. Children of any age with a poor slsc reading are
                            // counted here.
                            sbCaption.Append(" count(distinct case when ((slsc.sl_ff='国际标准对数表' and (sl_z<1  or sl_y<1) ) or (slsc.sl_ff='标准对数视力表' and (sl_z<5  or sl_y<5) ) ) then jkjc.etid end  ) as slblrs, ");
                            sbCaption.Append(" count(distinct case when jkjc.jcjg like '%龋齿%' then jkjc.etid end  ) as qcrs  ");
                            sbCaption.Append(" from    " + DbHelper._ET + ".dbo.sj_jtet_kb_ettj jkjc  inner join " + DbHelper._ET + ".dbo.sj_et_xse xse on xse.etid = jkjc.etid    ");
                            sbCaption.Append("  inner join " + DbHelper._ET + ".dbo.sj_jtet_yey yey on yey.yeyid=jkjc.yeyid  left join " + DbHelper._ET + ".dbo.sj_et_slsc slsc on slsc.dybid=jkjc.sjid and slsc.zt=0 ");
                            sbCaption.Append(" where 1=1 " + where + "   ");
                            // One aggregate row is returned and stored under jkjcfxbg.
                            JArray tablejkjcfxbg = DbHelper.QueryArr(sbCaption.ToString());
                            data.Add("jkjcfxbg", tablejkjcfxbg);
                            break;
                        // Rating report. jcrs02 covers nl 0 to 2 and jcrs36 covers nl 3 to 6. A
                        // child aged 7 or more is in neither of those columns, yet still counts in
                        // the 均上 and 均下 columns, which have no age limit.
                        case "0～6岁儿童健康检查体检评价统计表":
                            sbCaption.Append(" select  '男' as xb, 1 as xh, ");
                            sbCaption.Append(" count(distinct case when xse.xb='男' and jkjc.nl<3 then jkjc.etid end  ) as jcrs02, ");
                            sbCaption.Append(" count(distinct case when xse.xb='男' and jkjc.nl>2 and jkjc.nl<7 then jkjc.etid end  ) as jcrs36, ");
                            // Rating columns need an exact match on tz_lcpj2 or sc_lcpj2. Any
                            // other rating value falls into none of the four columns.
                            sbCaption.Append(" count(distinct case when xse.xb='男' and  jkjc.tz_lcpj2='均上' then jkjc.etid end  ) as tz_pjs_s, ");
                            sbCaption.Append(" count(distinct case when xse.xb='男' and  jkjc.tz_lcpj2='均下' then jkjc.etid end  ) as tz_pjs_x, ");
                            sbCaption.Append(" count(distinct case when xse.xb='男' and  jkjc.sc_lcpj2='均上' then jkjc.etid end  ) as sg_pjs_s, ");
                            sbCaption.Append(" count(distinct case when xse.xb='男' and  jkjc.sc_lcpj2='均下' then jkjc.etid end  ) as sg_pjs_x ");
                            sbCaption.Append(" from    " + DbHelper._ET + ".dbo.sj_jtet_kb_ettj jkjc  inner join " + DbHelper._ET + ".dbo.sj_et_xse xse on xse.etid = jkjc.etid    ");
                            sbCaption.Append("  inner join " + DbHelper._ET + ".dbo.sj_jtet_yey yey on yey.yeyid=jkjc.yeyid  left join " + DbHelper._ET + ".dbo.sj_et_slsc slsc on slsc.dybid=jkjc.sjid and slsc.zt=0 ");
                            sbCaption.Append(" where 1=1 " + where + "   ");
                            sbCaption.Append(" union  ");
                            sbCaption.Append(" select  '女' as xb, 2 as xh,");
                            sbCaption.Append(" count(distinct case when xse.xb='女' and jkjc.nl<3 then jkjc.etid end  ) as jcrs02, ");
                            sbCaption.Append(" count(distinct case when xse.xb='女' and jkjc.nl>2 and jkjc.nl<7 then jkjc.etid end  ) as jcrs36, ");
                            sbCaption.Append(" count(distinct case when xse.xb='女' and  jkjc.tz_lcpj2='均上' then jkjc.etid end  ) as tz_pjs_s, ");
                            sbCaption.Append(" count(distinct case when xse.xb='女' and  jkjc.tz_lcpj2='均下' then jkjc.etid end  ) as tz_pjs_x, ");
                            sbCaption.Append(" count(distinct case when xse.xb='女' and  jkjc.sc_lcpj2='均上' then jkjc.etid end  ) as sg_pjs_s, ");
                            sbCaption.Append(" count(distinct case when xse.xb='女' and  jkjc.sc_lcpj2='均下' then jkjc.etid end  ) as sg_pjs_x ");
                            sbCaption.Append(" from    " + DbHelper._ET + ".dbo.sj_jtet_kb_ettj jkjc  inner join " + DbHelper._ET + ".dbo.sj_et_xse xse on xse.etid = jkjc.etid    ");
                            sbCaption.Append("  inner join " + DbHelper._ET + ".dbo.sj_jtet_yey yey on yey.yeyid=jkjc.yeyid  left join " + DbHelper._ET + ".dbo.sj_et_slsc slsc on slsc.dybid=jkjc.sjid and slsc.zt=0 ");
                            sbCaption.Append(" where 1=1 " + where + "   ");
                            sbCaption.Append(" union  ");
                            sbCaption.Append(" select  '合计' as xb, 3 as xh,");
                            sbCaption.Append(" count(distinct case when jkjc.nl<3 then jkjc.etid end  ) as jcrs02, ");
                            sbCaption.Append(" count(distinct case when jkjc.nl>2 and jkjc.nl<7 then jkjc.etid end  ) as jcrs36, ");
                            sbCaption.Append(" count(distinct case when jkjc.tz_lcpj2='均上' then jkjc.etid end  ) as tz_pjs_s, ");
                            sbCaption.Append(" count(distinct case when jkjc.tz_lcpj2='均下' then jkjc.etid end  ) as tz_pjs_x, ");
                            sbCaption.Append(" count(distinct case when jkjc.sc_lcpj2='均上' then jkjc.etid end  ) as sg_pjs_s, ");
                            sbCaption.Append(" count(distinct case when jkjc.sc_lcpj2='均下' then jkjc.etid end  ) as sg_pjs_x ");
                            sbCaption.Append(" from    " + DbHelper._ET + ".dbo.sj_jtet_kb_ettj jkjc  inner join " + DbHelper._ET + ".dbo.sj_et_xse xse on xse.etid = jkjc.etid    ");
                            sbCaption.Append("  inner join " + DbHelper._ET + ".dbo.sj_jtet_yey yey on yey.yeyid=jkjc.yeyid  left join " + DbHelper._ET + ".dbo.sj_et_slsc slsc on slsc.dybid=jkjc.sjid and slsc.zt=0 ");
                            sbCaption.Append(" where 1=1 " + where + "  order by xh asc  ");

                            JArray tablejktjb06 = DbHelper.QueryArr(sbCaption.ToString());
                            data.Add("jktjb06", tablejktjb06);
                            break;
                        case "0～6岁儿童健康检查血色素统计表":
                            sbCaption.Append(" select  '男' as xb,1 as xh, ");
                            // Only a non-null xss counts as checked. A null xss also fails every
                            // band comparison, so that child appears in no column.
                            sbCaption.Append(" count(distinct case when xse.xb='男' and jkjc.xss is not null then jkjc.etid end  ) as xss_jcrs, ");
                            // Haemoglobin bands for boys: 120 to 165 counts as normal. Each lower
                            // band includes its lower edge, so 90 and 60 fall in the mild and
                            // moderate bands, while a value above 165 falls in no band.
                            sbCaption.Append(" count(distinct case when xse.xb='男' and jkjc.xss<=165 and jkjc.xss>=120 then jkjc.etid end  ) as xss_zcrs, ");
                            // The boys' mild band runs from 90 up to below 120. A boy with 112 is
                            // counted here, while a girl with 112 is normal.
                            sbCaption.Append(" count(distinct case when xse.xb='男' and jkjc.xss<120 and jkjc.xss>=90 then jkjc.etid end  ) as xss_qdpxrs, ");
                            sbCaption.Append(" count(distinct case when xse.xb='男' and jkjc.xss<90 and jkjc.xss>=60 then jkjc.etid end  ) as xss_zdpxrs, ");
                            sbCaption.Append(" count(distinct case when xse.xb='男' and jkjc.xss<60 then jkjc.etid end  ) as xss_zhdpxrs ");
                            sbCaption.Append(" from    " + DbHelper._ET + ".dbo.sj_jtet_kb_ettj jkjc  inner join " + DbHelper._ET + ".dbo.sj_et_xse xse on xse.etid = jkjc.etid    ");
                            sbCaption.Append("  inner join " + DbHelper._ET + ".dbo.sj_jtet_yey yey on yey.yeyid=jkjc.yeyid  left join " + DbHelper._ET + ".dbo.sj_et_slsc slsc on slsc.dybid=jkjc.sjid and slsc.zt=0 ");
                            sbCaption.Append(" where 1=1 " + where + "   ");
                            sbCaption.Append(" union  ");
                            sbCaption.Append(" select  '女' as xb,2 as xh, ");
                            sbCaption.Append(" count(distinct case when xse.xb='女' and jkjc.xss is not null then jkjc.etid end  ) as xss_jcrs, ");
                            // The normal band for girls is 110 to 150, and the total row below
                            // applies the girls' bands to girls and the boys' bands to everyone
                            // else.
                            sbCaption.Append(" count(distinct case when xse.xb='女' and jkjc.xss<=150 and jkjc.xss>=110 then jkjc.etid end  ) as xss_zcrs, ");
                            // The girls' mild band runs from 90 up to below 110, so it is narrower
                            // than the boys' band.
                            sbCaption.Append(" count(distinct case when xse.xb='女' and jkjc.xss<110 and jkjc.xss>=90 then jkjc.etid end  ) as xss_qdpxrs, ");
                            sbCaption.Append(" count(distinct case when xse.xb='女' and jkjc.xss<90 and jkjc.xss>=60 then jkjc.etid end  ) as xss_zdpxrs, ");
                            sbCaption.Append(" count(distinct case when xse.xb='女' and jkjc.xss<60 then jkjc.etid end  ) as xss_zhdpxrs ");
                            sbCaption.Append(" from    " + DbHelper._ET + ".dbo.sj_jtet_kb_ettj jkjc  inner join " + DbHelper._ET + ".dbo.sj_et_xse xse on xse.etid = jkjc.etid    ");
                            sbCaption.Append("  inner join " + DbHelper._ET + ".dbo.sj_jtet_yey yey on yey.yeyid=jkjc.yeyid  left join " + DbHelper._ET + ".dbo.sj_et_slsc slsc on slsc.dybid=jkjc.sjid and slsc.zt=0 ");
                            sbCaption.Append(" where 1=1 " + where + "   ");
                            sbCaption.Append(" union  ");
                            sbCaption.Append(" select  '合计' as xb,3 as xh, ");
                            sbCaption.Append(" count(distinct case when jkjc.xss is not null then jkjc.etid end  ) as xss_jcrs, ");
                            // The total row uses the 110–150 normal band for girls and the 120–165
                            // band for everyone else. For example, a girl with 115 counts as
                            // normal both in her own row and in the total.
                            sbCaption.Append(" count(distinct case when (xse.xb='女' and jkjc.xss<=150 and jkjc.xss>=110) or (isnull(xse.xb,'')<>'女' and jkjc.xss<=165 and jkjc.xss>=120) then jkjc.etid end  ) as xss_zcrs, ");
                            sbCaption.Append(" count(distinct case when (xse.xb='女' and jkjc.xss<110 and jkjc.xss>=90) or (isnull(xse.xb,'')<>'女' and jkjc.xss<120 and jkjc.xss>=90) then jkjc.etid end  ) as xss_qdpxrs, ");
                            // The moderate and severe bands are the same for both sexes, so the
                            // total row needs no sex test for them.
                            sbCaption.Append(" count(distinct case when jkjc.xss<90 and jkjc.xss>=60 then jkjc.etid end  ) as xss_zdpxrs, ");
                            sbCaption.Append(" count(distinct case when jkjc.xss<60 then jkjc.etid end  ) as xss_zhdpxrs ");
                            sbCaption.Append(" from    " + DbHelper._ET + ".dbo.sj_jtet_kb_ettj jkjc  inner join " + DbHelper._ET + ".dbo.sj_et_xse xse on xse.etid = jkjc.etid    ");
                            sbCaption.Append("  inner join " + DbHelper._ET + ".dbo.sj_jtet_yey yey on yey.yeyid=jkjc.yeyid  left join " + DbHelper._ET + ".dbo.sj_et_slsc slsc on slsc.dybid=jkjc.sjid and slsc.zt=0 ");
                            sbCaption.Append(" where 1=1 " + where + "   order by xh asc  ");
                            // Three rows are returned, ordered by xh, and stored under xsspj.
                            JArray tablexsspj = DbHelper.QueryArr(sbCaption.ToString());
                            data.Add("xsspj", tablexsspj);
                            break;
                        // Name list instead of counts: one row per matching exam record whose jcjg
                        // contains 发育迟缓. Each row has the child's details and the four qgsc fields
                        // from the left-joined slsc row, which are null when there is none.
                        case "体弱儿童范畴及特殊病例名单":
                            sbCaption.Append(" select  ");
                            // There is no distinct or grouping. A child with several matching
                            // records, or several slsc rows for one record, appears several times.
                            sbCaption.Append(" yey.mc,jkjc.bjmc,xse.xm,xse.xb,jkjc.sznl,jkjc.sc,jkjc.tz,slsc.qgsc_zs,slsc.qgsc_zc,slsc.qgsc_ys,slsc.qgsc_yc,jkjc.jcjg,xse.lxdh ");
                            sbCaption.Append(" from    " + DbHelper._ET + ".dbo.sj_jtet_kb_ettj jkjc  inner join " + DbHelper._ET + ".dbo.sj_et_xse xse on xse.etid = jkjc.etid    ");
                            sbCaption.Append("  inner join " + DbHelper._ET + ".dbo.sj_jtet_yey yey on yey.yeyid=jkjc.yeyid  left join " + DbHelper._ET + ".dbo.sj_et_slsc slsc on slsc.dybid=jkjc.sjid and slsc.zt=0 ");
                            // The extra condition follows the shared fragment, so the request's
                            // filters still apply to this list.
                            sbCaption.Append(" where 1=1 " + where + " and jkjc.jcjg like '%发育迟缓%'   ");

                            JArray tretjbList = DbHelper.QueryArr(sbCaption.ToString());
                            data.Add("tretjbList", tretjbList);
                            break;
                    }
                    // Success is reported even when type matched no case, and data is then
                    // serialized as an empty object.
                    strCode = StatusCode._200;
                    strMsg = "数据获取成功";
                }
            }
            catch (Exception ex)
            {
                // strCode is not changed here, so it keeps its value from before the failure. The
                // exception message passes through JString.ReplaceAll before being returned.
                strMsg = JString.ReplaceAll(ex.Message);
            }
            // data.ToString() passes the results as JSON text, which CallBackCode packs under the
            // name data together with the code and message.
            return JString.CallBackCode(strCode, strMsg, "data",data.ToString());
        }
    }
}
