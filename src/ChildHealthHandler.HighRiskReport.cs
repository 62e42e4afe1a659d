/*
 * Builds, reads, locks and saves a yearly child risk report from request parameters, all in one
 * handler method that branches on the request value "ff". Once the operator passes a permission
 * check, three WHERE fragments grow side by side from the same filters. SQL_GWETZ feeds the live
 * aggregate under "数据生成". SQL_BB_GWEZA reads stored rows of sj_etbj_bb_gweza under "数据查询".
 * SQL_GWEZA feeds the live aggregate under "数据统计". The "数据锁定" branch flips a stored row's sd flag,
 * and "数据保存" deserializes a JSON list and writes each record through bSjetbjbbgweza-built
 * statements. Every branch reports through the shared _json, strCode and strMsg, which
 * JString.CallBackCode packs at the end, even after an exception.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Text;
using System.Collections;
using Newtonsoft.Json;
using JGeneral;
using JDBGeneral;
using DataModels;
using BusinessLogic;

namespace AppEtbj
{
    public partial class ChildHealthHandler
    {
        /// <summary>
        /// Reads every input from requst and the operator from currentOperator, so both must be set
        /// before the call. The result text is built from strCode, strMsg and the _json buffer.
        /// This method only appends to _json, so anything already in it is returned as well.
        /// </summary>
        public string BuildReportResponse()
        {
            // Any exception thrown below lands in the single catch at the end. That includes a bad
            // date or number conversion, a database failure, Substring on a short dqid, or a null
            // model. The catch replaces strMsg, and strCode keeps whatever value it last held.
            try
            {
                string bblx = requst["bblx"];
                // bbnf and jd are escaped once here and then spliced into several quoted SQL
                // literals below, in both the filters and the scalar count queries.
                string bbnf = EscapeSql(requst["bbnf"]);
                string jd = EscapeSql(requst["jd"]);
                // rq1 and rq2 stay raw for now. When non-empty they are converted from GMT a few
                // lines down. That converted string is what enters the date filters and the
                // Convert.ToDateTime calls in the save branch.
                string rq1 = requst["rq1"];
                string rq2 = requst["rq2"];
                // tjfs is matched against "dw" and "cun". Any other value leaves sql_group and
                // sql_dw_field empty, so the aggregate query then has no group by and no dqfhmc,
                // dqid or dwid columns.
                string tjfs = requst["tjfs"];
                // ly is tested twice: against "集体" and "散居" for the source filters, and later
                // against "是" and "否" for the zc filter. One request value can take only one of
                // these paths.
                string ly = requst["ly"];
                // ja is matched against "未结案", "已结案" and, in the save branch, "不限". Any other
                // value adds no ja filter and leaves ja_dm and ja_mc as the JSON sent them.
                string ja = requst["ja"];

                // hklb selects one of the prefix filters in the switch below. An unmatched or
                // missing value adds no hkdz_dqid filter at all.
                string hklb = requst["hklb"];

                string gsdxd = requst["gsdxd"];

                // When gsd_arrdqid is empty or null, it stays so. String concatenation then turns
                // each "like '...%'" filter built from it into "like '%'", which matches every
                // non-null gsd_dqid.
                string gsd_arrdqid = requst["gsd_arrdqid"];
                if (!String.IsNullOrEmpty(gsd_arrdqid))
                {
                    // The request value goes through RegionBusiness.GetDqid before escaping. From
                    // here on, every region prefix filter and the "cun" lookup in the save branch
                    // use the returned id.
                    gsd_arrdqid = EscapeSql(RegionBusiness.GetDqid(requst["gsd_arrdqid"]));

                }
                string ff = requst["ff"];
                // Filled only for "dw" or "cun"; it is spliced between the fixed leading columns
                // and the count columns of the aggregate select.
                string sql_dw_field = string.Empty;
                if (!String.IsNullOrEmpty(rq1))
                    rq1 = JString.GMTToLocal(requst["rq1"]).ToString();
                if (!String.IsNullOrEmpty(rq2))
                    rq2 = JString.GMTToLocal(requst["rq2"]).ToString();
                // sql holds the single statement run by the query branches. SQLStringList gathers
                // the statements handed to the transactional executes in the lock and save
                // branches.
                StringBuilder sql = new StringBuilder();
                ArrayList SQLStringList = new ArrayList();
                // When the check fails, no branch runs. strCode and strMsg are left as the check
                // set them through ref, and they reach the response.
                if (bLoginCzy.AppCheckOperator(currentOperator, "sj_etbj_gwetz", "browse", ref strCode, ref strMsg))
                {
                    // Clears the message left by the check, because the save loop only writes a
                    // record while strMsg is empty or holds its own success text.
                    strMsg = string.Empty;
                    DataSet ds = new DataSet();
                    string sql_group = string.Empty;
                    // The three fragments start differently. SQL_GWETZ gets year and region now,
                    // SQL_BB_GWEZA gets only nf, and SQL_GWEZA starts empty and gets year and
                    // region only inside "数据统计".
                    StringBuilder SQL_GWETZ = new StringBuilder();
                    StringBuilder SQL_BB_GWEZA = new StringBuilder();
                    StringBuilder SQL_GWEZA = new StringBuilder();

                    SQL_GWETZ.Append(" and gwetz.nf='" + bbnf + "' and xse.gsd_dqid like '" + gsd_arrdqid + "%' ");
                    SQL_BB_GWEZA.Append(" and nf='" + bbnf + "'  ");
                    // Each date bound is applied whenever it is given.
                    if (!string.IsNullOrEmpty(rq1))
                    {
                        // Live rows are filtered on gweza.jdrq. Stored report rows are filtered on
                        // their own period: qsrq must be on or after rq1 and zzrq on or before
                        // rq2, so a stored row matches only when its whole period lies inside the
                        // request range.
                        SQL_GWETZ.Append(" and gweza.jdrq>='" + rq1 + "'");
                        SQL_BB_GWEZA.Append(" and qsrq>='" + rq1 + "'");
                        SQL_GWEZA.Append(" and gweza.jdrq>='" + rq1 + "'");
                    }
                    if (!string.IsNullOrEmpty(rq2))
                    {
                        SQL_GWETZ.Append(" and gweza.jdrq<='" + rq2 + "'");
                        SQL_BB_GWEZA.Append(" and zzrq<='" + rq2 + "'");
                        SQL_GWEZA.Append(" and gweza.jdrq<='" + rq2 + "'");
                    }
                    // Example: with "cun" the aggregate yields one row per combination of gl_jbmc,
                    // dqfhmc, gsd_dqid and gsdwid. With "dw" it yields one row per unit. Stored
                    // rows are selected by dl equal to the same value.
                    if (tjfs == "dw")
                    {
                        sql_group = "group by dwdm.gl_jbmc,dwdm.mc,xse.gsdwid";
                        SQL_BB_GWEZA.Append(" and dl='dw'");
                        // In "dw" mode gsdwid is selected as both dqid and dwid, so the result has
                        // the same column names as in "cun" mode.
                        sql_dw_field = " dwdm.mc as dqfhmc, xse.gsdwid as dqid,xse.gsdwid as dwid,";
                    }
                    else if (tjfs == "cun")
                    {
                        sql_group = "group by dwdm.gl_jbmc, xzdq.dqfhmc,xse.gsd_dqid,xse.gsdwid";
                        SQL_BB_GWEZA.Append(" and dl='cun'");
                        sql_dw_field = " xzdq.dqfhmc as dqfhmc, xse.gsd_dqid as dqid,xse.gsdwid as dwid,";
                    }
                    // For "集体", stored rows need ly='集体'. The live generation filter accepts
                    // either of two gweza.ly values. The statistics filter narrows to the single
                    // lysm value when one is supplied.
                    if (ly == "集体")
                    {
                        SQL_BB_GWEZA.Append(" and ly='集体'");
                        SQL_GWETZ.Append(" and (gweza.ly='在园体检' or gweza.ly='入园体检')");
                        if (!String.IsNullOrEmpty(requst["lysm"]))
                            SQL_GWEZA.Append(" and (gweza.ly='" + EscapeSql(requst["lysm"]) + "' )");
                        else
                            SQL_GWEZA.Append(" and (gweza.ly='在园体检' or gweza.ly='入园体检')");
                    }
                    else if (ly == "散居")
                    {
                        SQL_BB_GWEZA.Append(" and ly='散居'");
                        SQL_GWETZ.Append(" and (gweza.ly='健康体检')");
                        SQL_GWEZA.Append(" and (gweza.ly='健康体检')");
                    }
                    else
                    {
                        // With no recognised ly, stored rows are limited to ly='不限', while both
                        // live fragments keep every gweza.ly.
                        SQL_BB_GWEZA.Append(" and ly='不限'");
                    }
                    // The live fragments filter on gwetz.ja, while stored rows filter on their own
                    // ja column. Other ja values leave all three fragments unfiltered on ja.
                    if (ja == "未结案")
                    {
                        SQL_GWETZ.Append(" and gwetz.ja=0");
                        SQL_BB_GWEZA.Append(" and ja=0");
                        SQL_GWEZA.Append(" and gwetz.ja=0");
                    }
                    else if (ja == "已结案")
                    {
                        SQL_GWETZ.Append(" and gwetz.ja=1");
                        SQL_BB_GWEZA.Append(" and ja=1");
                        SQL_GWEZA.Append(" and gwetz.ja=1");
                    }
                    // Each case compares gwetz.hkdz_dqid with prefixes of currentOperator.dqid and
                    // stores the case name as hklb. Example: for dqid "330102001", Substring(0,6)
                    // is "330102", Substring(0,4) is "3301" and Substring(0,2) is "33". A dqid
                    // shorter than the prefix a case takes throws ArgumentOutOfRangeException,
                    // which the catch turns into strMsg.
                    switch (hklb)
                    {
                        // Keeps records whose hkdz_dqid starts with the operator's first 6
                        // characters; with the example above, "330102...".
                        case "bxian":
                            SQL_BB_GWEZA.Append(" and hklb='bxian'");
                            SQL_GWETZ.Append(" and gwetz.hkdz_dqid like '" + currentOperator.dqid.Substring(0, 6) + "%'");
                            SQL_GWEZA.Append(" and gwetz.hkdz_dqid like '" + currentOperator.dqid.Substring(0, 6) + "%'");
                            break;
                        // Keeps records that share the operator's first 2 characters but not the
                        // first 6; with the example, "33..." but not "330102...".
                        case "wxian":
                            SQL_BB_GWEZA.Append(" and hklb='wxian'");
                            SQL_GWETZ.Append(" and (gwetz.hkdz_dqid like '" + currentOperator.dqid.Substring(0, 2) + "%' and gwetz.hkdz_dqid not like '" + currentOperator.dqid.Substring(0, 6) + "%') ");
                            SQL_GWEZA.Append(" and (gwetz.hkdz_dqid like '" + currentOperator.dqid.Substring(0, 2) + "%' and gwetz.hkdz_dqid not like '" + currentOperator.dqid.Substring(0, 6) + "%') ");
                            break;
                        // Uses the same prefix test as "wxian"; only the hklb value written to the
                        // stored filter differs.
                        case "bsewx":
                            SQL_BB_GWEZA.Append(" and hklb='bsewx'");
                            SQL_GWETZ.Append(" and (gwetz.hkdz_dqid like '" + currentOperator.dqid.Substring(0, 2) + "%' and  gwetz.hkdz_dqid not like '" + currentOperator.dqid.Substring(0, 6) + "%')");
                            SQL_GWEZA.Append(" and (gwetz.hkdz_dqid like '" + currentOperator.dqid.Substring(0, 2) + "%' and  gwetz.hkdz_dqid not like '" + currentOperator.dqid.Substring(0, 6) + "%')");
                            break;
                        case "bshi":
                            SQL_BB_GWEZA.Append(" and hklb='bshi'");

                            // A value that passes the 4-character prefix test also passes the
                            // 2-character one, so this keeps records starting with the operator's
                            // first 4 characters, "3301..." in the example.
                            SQL_GWETZ.Append(" and (gwetz.hkdz_dqid like '" + currentOperator.dqid.Substring(0, 2) + "%' and gwetz.hkdz_dqid  like '" + currentOperator.dqid.Substring(0, 4) + "%') ");
                            SQL_GWEZA.Append(" and (gwetz.hkdz_dqid like '" + currentOperator.dqid.Substring(0, 2) + "%' and gwetz.hkdz_dqid  like '" + currentOperator.dqid.Substring(0, 4) + "%') ");
                            break;
                        case "wshi":
                            SQL_BB_GWEZA.Append(" and hklb='wshi'");
                            // Keeps records within the 2-character prefix but outside the
                            // 4-character one; with the example, "33..." but not "3301...".
                            SQL_GWETZ.Append(" and (gwetz.hkdz_dqid like '" + currentOperator.dqid.Substring(0, 2) + "%' and gwetz.hkdz_dqid not like '" + currentOperator.dqid.Substring(0, 4) + "%') ");
                            SQL_GWEZA.Append(" and (gwetz.hkdz_dqid like '" + currentOperator.dqid.Substring(0, 2) + "%' and gwetz.hkdz_dqid not like '" + currentOperator.dqid.Substring(0, 4) + "%') ");
                            break;
                        case "bswx":
                            SQL_BB_GWEZA.Append(" and hklb='bswx'");
                            // Keeps records inside the 4-character prefix but outside the
                            // 6-character one; with the example, "3301..." but not "330102...".
                            SQL_GWETZ.Append(" and (gwetz.hkdz_dqid like '" + currentOperator.dqid.Substring(0, 2) + "%' and gwetz.hkdz_dqid  like '" + currentOperator.dqid.Substring(0, 4) + "%' and gwetz.hkdz_dqid not  like '" + currentOperator.dqid.Substring(0, 6) + "%') ");
                            SQL_GWEZA.Append(" and (gwetz.hkdz_dqid like '" + currentOperator.dqid.Substring(0, 2) + "%' and gwetz.hkdz_dqid  like '" + currentOperator.dqid.Substring(0, 4) + "%' and gwetz.hkdz_dqid not  like '" + currentOperator.dqid.Substring(0, 6) + "%') ");
                            break;
                        case "bsws":
                            SQL_BB_GWEZA.Append(" and hklb='bsws'");
                            // "bsws" takes records that share the first 2 characters but not the
                            // first 4.
                            SQL_GWETZ.Append(" and (gwetz.hkdz_dqid like '" + currentOperator.dqid.Substring(0, 2) + "%' and gwetz.hkdz_dqid not like '" + currentOperator.dqid.Substring(0, 4) + "%')");
                            SQL_GWEZA.Append(" and (gwetz.hkdz_dqid like '" + currentOperator.dqid.Substring(0, 2) + "%' and gwetz.hkdz_dqid not like '" + currentOperator.dqid.Substring(0, 4) + "%')");
                            break;
                        case "wseng":
                            SQL_BB_GWEZA.Append(" and hklb='wseng'");
                            // Keeps records outside the operator's 2-character prefix. A null
                            // hkdz_dqid fails every LIKE and NOT LIKE test in this switch, so such
                            // rows are dropped whenever a case applies.
                            SQL_GWETZ.Append(" and gwetz.hkdz_dqid not like '" + currentOperator.dqid.Substring(0, 2) + "%'");
                            SQL_GWEZA.Append(" and gwetz.hkdz_dqid not like '" + currentOperator.dqid.Substring(0, 2) + "%'");
                            break;
                    }
                    if (!string.IsNullOrEmpty(gsdxd))
                    {
                        // Only the generation fragment gets this length bound on xse.gsd_dqid; the
                        // stored and statistics fragments ignore gsdxd.
                        if (gsdxd.Contains("归属到村"))
                        {
                            SQL_GWETZ.Append(" and len(xse.gsd_dqid)>=12");
                        }
                    }
                    // Adds the zc filter to the generation fragment only. It applies when ly is
                    // "是" or "否", which then skips both source filters above.
                    if (ly == "是")
                    {
                        SQL_GWETZ.Append(" and gwetz.zc=1");
                    }
                    else if (ly == "否")
                    {
                        SQL_GWETZ.Append(" and gwetz.zc=0");
                    }
                    // Only the generation fragment carries this nl bound; the statistics branch
                    // runs SQL_GWEZA, which has none.
                    SQL_GWETZ.Append(" and gweza.nl<6 ");//年龄6岁以下的儿童
                    // Generation first runs three scalar counts against the live tables. It then
                    // embeds them as constants in a grouped aggregate, so every output row repeats
                    // the same zs, ygrs, gls and gll.
                    if (ff == "数据生成")
                    {
                        int xzs = 0;
                        // Counts distinct gwezaid with zt=0 in both tables, where year(jdrq)
                        // equals bbnf and gsd_dqid has the region prefix. A null result leaves xzs
                        // at 0.
                        object obj = DbHelper.GetSingle(@"select count(distinct a.gwezaid) from " + DbHelper._ET + ".dbo.sj_etbj_gweza a inner join " + DbHelper._ET + @".dbo.sj_et_xse b
                                            on a.etid=b.etid  where a.zt=0 and b.zt=0 and year(a.jdrq)='" + bbnf + "' and b.gsd_dqid like '" + gsd_arrdqid + "%'");
                        if (obj != null)
                        {
                            xzs = Convert.ToInt32(obj.ToString());
                        }
                        int ygrs = 0;

                        // The count becomes ygrs, the divisor of gll below.
                        object obj_ygrs = DbHelper.GetSingle(@"select count(distinct a.gwezaid) from " + DbHelper._ET + ".dbo.sj_etbj_gweza a inner join " + DbHelper._ET + @".dbo.sj_et_xse b
                                            on a.etid=b.etid  where a.zt=0 and b.zt=0 and year(a.jdrq)='" + bbnf + "' and b.gsd_dqid like '" + gsd_arrdqid + "%'");
                        if (obj_ygrs != null)
                        {
                            ygrs = Convert.ToInt32(obj_ygrs.ToString());
                        }
                        // Forcing 0 to 1 keeps the gll division from dividing by zero. Example: no
                        // matching rows gives ygrs 1, and gll is then 100 times gls.
                        if (ygrs == 0)
                        {
                            ygrs = 1;
                        }
                        int gls = 0;

                        // gls counts distinct gwezaid in sj_etbj_gwetz by its nf column rather
                        // than by a date year, under the same region prefix.
                        object obj_gls = DbHelper.GetSingle(@"select count(distinct a.gwezaid) from " + DbHelper._ET + ".dbo.sj_etbj_gwetz a inner join " + DbHelper._ET + @".dbo.sj_et_xse b
                                            on a.etid=b.etid  where a.zt=0 and b.zt=0 and nf='" + bbnf + "' and b.gsd_dqid like '" + gsd_arrdqid + "%'");
                        if (obj_gls != null)
                        {
                            gls = Convert.ToInt32(obj_gls.ToString());
                        }

                        // sjid is selected as an empty string, so generated rows carry no stored
                        // id. When they are saved back, the save branch takes the lookup path
                        // keyed by period and region.
                        sql.Append(" select '' as  sjid, dwdm.gl_jbmc as dqgljb," + sql_dw_field);
                        // The scalar xzs becomes column zs, while column xzs is recomputed per
                        // group as the count of distinct gweza.etid.
                        sql.Append(" " + xzs + " as zs,");
                        sql.Append(" count(distinct gweza.etid ) as xzs, ");
                        // jas and the ls_ sums count joined rows, not children. The left join to
                        // gwys can repeat a gweza row, so one record with three gwys rows adds
                        // three to jas when ja=1.
                        sql.Append(" sum(case when gweza.ja=1 then 1 else 0 end) as jas, ");

                        sql.Append(" " + ygrs + " as ygrs,");
                        sql.Append(" " + gls + "  as gls,");
                        // gll is a percentage rounded to 2 places. Example: gls 3 and ygrs 8 give
                        // ROUND(100.0*3/8, 2) = 37.5.
                        sql.Append(" ROUND(100.0 * CAST( " + gls + " AS FLOAT) / CAST( " + ygrs + "  AS FLOAT),2) as gll  , ");

                        // Each ls_ column adds 1 per joined row whose gwys text contains the
                        // listed substring, so one row can count in several columns. In this
                        // branch ls_zc also counts rows with xse.csqk_zc=1.
                        sql.Append("sum(case when (gwys like '%早产%' or  xse.csqk_zc=1) then 1 else 0 end) as ls_zc,");
                        sql.Append("sum(case when gwys like '%低出生体重儿%' then 1 else 0 end) as ls_csdtz,");
                        sql.Append("sum(case when (gwys like '%窒息%' or gwys like '%羊水吸入%') then 1 else 0 end) as ls_zx,");
                        sql.Append("sum(case when gwys like '%呼吸道感染%' then 1 else 0 end) as ls_fxdgr,");
                        sql.Append("sum(case when gwys like '%肺炎%' then 1 else 0 end) as ls_fy,");
                        sql.Append("sum(case when gwys like '%腹泻%' then 1 else 0 end) as ls_fffx,");
                        sql.Append("sum(case when gwys like '%先心病%' then 1 else 0 end) as ls_xxb,");
                        sql.Append("sum(case when gwys like '%其他先天畸形%' then 1 else 0 end) as ls_xtjx,");

                        sql.Append("sum(case when gwys like '%佝偻病活动期%' then 1 else 0 end) as ls_hdqglb,");
                        sql.Append("sum(case when gwys like '%佝偻病恢复期%' then 1 else 0 end) as ls_hfqglb,");

                        // The two anemia columns match different substrings, while ls_qt further
                        // down excludes the shorter "贫血", which covers both.
                        sql.Append("sum(case when gwys like '%轻度贫血%' then 1 else 0 end) as ls_qdpx,");
                        sql.Append("sum(case when gwys like '%中重度贫血%' then 1 else 0 end) as ls_zzdpx,");

                        sql.Append("sum(case when gwys like '%低体重%' then 1 else 0 end) as ls_yybl_dtz,");
                        sql.Append("sum(case when gwys like '%消瘦%' then 1 else 0 end) as ls_yybl_xs,");
                        sql.Append("sum(case when gwys like '%严重慢性影响不良%' then 1 else 0 end) as ls_yybl_yzyybl,");
                        sql.Append("sum(case when gwys like '%生长迟缓%' then 1 else 0 end) as ls_yybl_szch, ");
                        // ls_zls counts every row with non-null gwys. Because one row can count in
                        // several ls_ columns, their sum can exceed ls_zls.
                        sql.Append("sum(case when gwys  is not null then 1 else 0 end) as ls_zls, ");
                        // ls_qt counts rows whose gwys contains none of the listed substrings. A
                        // null gwys makes every NOT LIKE unknown, so rows without gwys are not
                        // counted here.
                        sql.Append("sum(case when gwys not like '%早产%'  and gwys  not like '%低出生体重儿%'  and gwys  not like '%窒息%'  and gwys  not like '%羊水吸入%' and gwys  not like '%呼吸道感染%' and gwys  not like '%肺炎%' and gwys  not like '%腹泻%'  and gwys  not like '%先心病%'   and gwys  not like '%其他先天畸形%'  and gwys  not like '%佝偻病活动期%'  and gwys  not like '%佝偻病恢复期%'  and gwys  not like '%贫血%'  and gwys  not like '%低体重%'  and gwys  not like '%消瘦%'      and gwys  not like '%严重慢性影响不良%'      and gwys  not like '%生长迟缓%'   then 1 else 0 end) as ls_qt ");

                        // The gweza join keeps its zt tests in the ON clause. The later inner join
                        // on gweza.dwid and the WHERE tests on gweza columns then drop any row
                        // where gweza found no match.
                        sql.Append(@" from " + DbHelper._ET + ".dbo.sj_et_xse xse inner join   "
                                           + DbHelper._ET + @".dbo.sj_etbj_gwetz  gwetz on xse.etid=gwetz.etid and xse.zt=0 left join "
                                                                                                    + DbHelper._ET + @".dbo.sj_etbj_gweza gweza on gwetz.gwezaid=gweza.gwezaid and gwetz.zt=0 and gweza.zt=0 left join "
                                                                                                                                                              + DbHelper._ET + ".dbo.sj_etbj_gweza_gwys gwys on gwys.gwezaid=gweza.gwezaid and gwys.zt=0 ");
                        // gsd_dqid must match an xzdq row with zt=0, and gweza.dwid must match a
                        // dwdm row with zt=0, or the record is left out of every group.
                        sql.Append(" inner join " + DbHelper._DM + ".dbo.dm_xtgl_xzdq xzdq on xzdq.dqid=xse.gsd_dqid and xzdq.zt=0 ");
                        sql.Append(" inner join " + DbHelper._DM + ".dbo.dm_xtgl_dwdm dwdm on dwdm.dwid=gweza.dwid and dwdm.zt=0 ");
                        // The "1=1" lets every fragment begin with " and ", whichever filters were
                        // added.
                        sql.Append(@" where 1=1 " + SQL_GWETZ.ToString() + " " + sql_group + " ");
                        ds = DbHelper.Query(sql.ToString());
                        ds.Dispose();
                        // Only the first table is converted. JString.DataTableToDataGrid turns it
                        // into grid text that is appended to _json, which the return statement
                        // sends as "data".
                        _json.Append(JString.DataTableToDataGrid(ds.Tables[0]));
                        strCode = StatusCode._200;
                        strMsg = "数据生成成功！";
                    }
                    else if (ff == "数据查询")
                    {
                        // An empty jd selects stored rows whose yf is null; otherwise yf must
                        // equal jd.
                        if (string.IsNullOrEmpty(jd))
                            SQL_BB_GWEZA.Append(" and yf is null ");
                        else
                            SQL_BB_GWEZA.Append(" and yf='" + jd + "'");
                        SQL_BB_GWEZA.Append(" and bblx='" + EscapeSql(bblx) + "'");
                        // Stored rows with a null gll are returned as 0. sd and sd_czyxm are
                        // included so the caller can see each row's lock state.
                        sql.Append(" select case when gll is null then 0 else gll  end as gll,");
                        sql.Append(" sjid,yhid,dqfhmc,sjjb as dqgljb,sd,sd_czyxm,zs,xzs,jas,gls,ls_zc,ls_csdtz,ls_zx,ls_fxdgr,ls_fy,ls_fffx,ls_xxb,ls_xtjx,");
                        sql.Append(" ls_hdqglb,ls_hfqglb,ls_qdpx,ls_zzdpx,ls_yybl_dtz,ls_yybl_xs,ls_yybl_yzyybl,ls_yybl_szch,ls_qt,ls_zls ");
                        // This branch reads saved report rows only and does not touch the live
                        // tables.
                        sql.Append(" from " + DbHelper._ET + ".dbo.sj_etbj_bb_gweza ");
                        sql.Append(" where 1=1 " + SQL_BB_GWEZA.ToString());
                        ds = DbHelper.Query(sql.ToString());
                        ds.Dispose();
                        _json.Append(JString.DataTableToDataGrid(ds.Tables[0]));
                        strCode = StatusCode._200;
                        strMsg = "数据查询成功！";
                    }
                    else if (ff == "数据锁定")
                    {
                        // The row is fetched by the operator's yhid and the request sjid. When
                        // none is found, nothing is written and strMsg stays empty.
                        HealthReportRecord sj_Etbj_Bb_Gweza = bSjetbjbbgweza.GetModel(currentOperator.yhid, requst["sjid"]);
                        if (sj_Etbj_Bb_Gweza != null)
                        {
                            // The flag is toggled. A locked row is unlocked and its sd_czyxm
                            // cleared, and an unlocked row is locked with the operator's xm
                            // recorded.
                            if (sj_Etbj_Bb_Gweza.sd)
                            {
                                sj_Etbj_Bb_Gweza.sd = false;
                                sj_Etbj_Bb_Gweza.sd_czyxm = null;
                            }
                            else
                            {
                                sj_Etbj_Bb_Gweza.sd = true;
                                sj_Etbj_Bb_Gweza.sd_czyxm = currentOperator.xm;
                            }
                            // Success code and message are set only when ExecuteSqlTranVal returns
                            // true; otherwise strMsg holds whatever that call set through ref.
                            SQLStringList.Add(bSjetbjbbgweza.UpdateSql(sj_Etbj_Bb_Gweza));
                            if (DbHelper.ExecuteSqlTranVal(SQLStringList, ref strMsg))
                            {
                                DbHelper.ExecuteSqlTran(SQLStringList);
                                strCode = StatusCode._200;
                                strMsg = "数据锁定/解锁成功";
                            }
                        }
                    }
                    else if (ff == "数据保存")
                    {
                        // data is expected to be a JSON array of HealthReportRecord objects.
                        string data = requst["data"];
                        if (!String.IsNullOrEmpty(data))
                        {
                            // Malformed JSON throws into the catch. The literal "null" yields a
                            // null list, and the foreach then throws a NullReferenceException,
                            // also caught.
                            List<HealthReportRecord> list_sj_Etbj_Bb_Gwezas = JsonConvert.DeserializeObject<List<HealthReportRecord>>(data);
                            foreach (HealthReportRecord sj_Etbj_Bb_Gweza in list_sj_Etbj_Bb_Gwezas)
                            {
                                // A record with an sjid updates that stored row. A record without
                                // one is matched to an existing row by period, type and region, or
                                // gets a new id.
                                if (!String.IsNullOrEmpty(sj_Etbj_Bb_Gweza.sjid))
                                {
                                    // A GetModel result of null makes the sd test throw, so an
                                    // unknown sjid ends the whole request in the catch.
                                    HealthReportRecord sj_Etbj_Bb_Gweza_update = bSjetbjbbgweza.GetModel(currentOperator.yhid, sj_Etbj_Bb_Gweza.sjid);
                                    // For an unlocked stored row, the key, period, region and
                                    // metadata fields are copied from the stored row over the JSON
                                    // values. Only fields not assigned here, such as the counts,
                                    // keep what the client sent.
                                    if (!sj_Etbj_Bb_Gweza_update.sd)
                                    {
                                        sj_Etbj_Bb_Gweza.yhid = currentOperator.yhid;
                                        sj_Etbj_Bb_Gweza.bblx = sj_Etbj_Bb_Gweza_update.bblx;
                                        sj_Etbj_Bb_Gweza.hklb = sj_Etbj_Bb_Gweza_update.hklb;
                                        sj_Etbj_Bb_Gweza.nf = sj_Etbj_Bb_Gweza_update.nf;
                                        sj_Etbj_Bb_Gweza.yf = sj_Etbj_Bb_Gweza_update.yf;
                                        sj_Etbj_Bb_Gweza.qsrq = sj_Etbj_Bb_Gweza_update.qsrq;
                                        sj_Etbj_Bb_Gweza.zzrq = sj_Etbj_Bb_Gweza_update.zzrq;

                                        sj_Etbj_Bb_Gweza.dl = sj_Etbj_Bb_Gweza_update.dl;
                                        sj_Etbj_Bb_Gweza.ja_dm = sj_Etbj_Bb_Gweza_update.ja_dm;
                                        sj_Etbj_Bb_Gweza.ja_mc = sj_Etbj_Bb_Gweza_update.ja_mc;
                                        sj_Etbj_Bb_Gweza.xzdqid = sj_Etbj_Bb_Gweza_update.xzdqid;
                                        sj_Etbj_Bb_Gweza.dqid = sj_Etbj_Bb_Gweza_update.dqid;
                                        sj_Etbj_Bb_Gweza.dqmc = sj_Etbj_Bb_Gweza_update.dqmc;
                                        sj_Etbj_Bb_Gweza.dqfhjc = sj_Etbj_Bb_Gweza_update.dqfhjc;
                                        sj_Etbj_Bb_Gweza.dqfhmc = sj_Etbj_Bb_Gweza_update.dqfhmc;
                                        sj_Etbj_Bb_Gweza.sjjb = sj_Etbj_Bb_Gweza_update.sjjb;
                                        sj_Etbj_Bb_Gweza.sjjbmc = sj_Etbj_Bb_Gweza_update.sjjbmc;
                                        sj_Etbj_Bb_Gweza.sd = false;
                                        sj_Etbj_Bb_Gweza.sd_czyxm = string.Empty;
                                        sj_Etbj_Bb_Gweza.last_modified = DateTime.Now;

                                        sj_Etbj_Bb_Gweza.dwid = sj_Etbj_Bb_Gweza_update.dwid;
                                        sj_Etbj_Bb_Gweza.zt = sj_Etbj_Bb_Gweza_update.zt;

                                        sj_Etbj_Bb_Gweza.cjczyxm = currentOperator.xm;
                                        sj_Etbj_Bb_Gweza.gxczyxm = currentOperator.xm;
                                        sj_Etbj_Bb_Gweza.gxrq = DateTime.Now;
                                        sj_Etbj_Bb_Gweza.ly = sj_Etbj_Bb_Gweza_update.ly;
                                        sj_Etbj_Bb_Gweza.fw = sj_Etbj_Bb_Gweza_update.fw;
                                        sj_Etbj_Bb_Gweza.jxdntzgl = sj_Etbj_Bb_Gweza_update.jxdntzgl;
                                    }
                                    else if (sj_Etbj_Bb_Gweza_update.sd && !String.IsNullOrEmpty(requst["sd"]))
                                    {
                                        sj_Etbj_Bb_Gweza.yhid = currentOperator.yhid;
                                        sj_Etbj_Bb_Gweza.bblx = sj_Etbj_Bb_Gweza_update.bblx;
                                        sj_Etbj_Bb_Gweza.hklb = sj_Etbj_Bb_Gweza_update.hklb;
                                        sj_Etbj_Bb_Gweza.nf = sj_Etbj_Bb_Gweza_update.nf;
                                        sj_Etbj_Bb_Gweza.yf = sj_Etbj_Bb_Gweza_update.yf;
                                        sj_Etbj_Bb_Gweza.qsrq = sj_Etbj_Bb_Gweza_update.qsrq;
                                        sj_Etbj_Bb_Gweza.zzrq = sj_Etbj_Bb_Gweza_update.zzrq;

                                        sj_Etbj_Bb_Gweza.dl = sj_Etbj_Bb_Gweza_update.dl;
                                        sj_Etbj_Bb_Gweza.ja_dm = sj_Etbj_Bb_Gweza_update.ja_dm;
                                        sj_Etbj_Bb_Gweza.ja_mc = sj_Etbj_Bb_Gweza_update.ja_mc;
                                        sj_Etbj_Bb_Gweza.xzdqid = sj_Etbj_Bb_Gweza_update.xzdqid;
                                        sj_Etbj_Bb_Gweza.dqid = sj_Etbj_Bb_Gweza_update.dqid;
                                        sj_Etbj_Bb_Gweza.dqmc = sj_Etbj_Bb_Gweza_update.dqmc;
                                        sj_Etbj_Bb_Gweza.dqfhjc = sj_Etbj_Bb_Gweza_update.dqfhjc;
                                        sj_Etbj_Bb_Gweza.dqfhmc = sj_Etbj_Bb_Gweza_update.dqfhmc;
                                        sj_Etbj_Bb_Gweza.sjjb = sj_Etbj_Bb_Gweza_update.sjjb;
                                        sj_Etbj_Bb_Gweza.sjjbmc = sj_Etbj_Bb_Gweza_update.sjjbmc;
                                        sj_Etbj_Bb_Gweza.sd = false;
                                        sj_Etbj_Bb_Gweza.sd_czyxm = string.Empty;
                                        sj_Etbj_Bb_Gweza.last_modified = DateTime.Now;

                                        sj_Etbj_Bb_Gweza.dwid = sj_Etbj_Bb_Gweza_update.dwid;
                                        sj_Etbj_Bb_Gweza.zt = sj_Etbj_Bb_Gweza_update.zt;

                                        sj_Etbj_Bb_Gweza.cjczyxm = currentOperator.xm;
                                        sj_Etbj_Bb_Gweza.gxczyxm = currentOperator.xm;
                                        sj_Etbj_Bb_Gweza.gxrq = DateTime.Now;
                                        sj_Etbj_Bb_Gweza.ly = sj_Etbj_Bb_Gweza_update.ly;
                                        sj_Etbj_Bb_Gweza.fw = sj_Etbj_Bb_Gweza_update.fw;
                                        sj_Etbj_Bb_Gweza.jxdntzgl = sj_Etbj_Bb_Gweza_update.jxdntzgl;
                                    }
                                    else
                                    {
                                        // Setting this message blocks this record. Since strMsg is
                                        // then neither empty nor the success text, it also blocks
                                        // every later record in the list.
                                        strMsg = "已锁定数据,为选择覆盖锁定时，不能更改";
                                    }
                                }
                                else
                                {
                                    // The stored row is looked up by dqid: the escaped region id
                                    // in "cun" mode, or the operator's dwid in "dw" mode.
                                    string where_sql = String.Empty;
                                    if (tjfs == "cun")
                                    {
                                        where_sql = " dqid='" + gsd_arrdqid + "'";
                                    }
                                    else if (tjfs == "dw")
                                    {
                                        where_sql = " dqid='" + currentOperator.dwid + "'";
                                    }
                                    object obj;
                                    // For bblx "nbb" the lookup needs yf null whatever jd holds.
                                    // Example: bblx "nbb" with jd "3" still matches the yearly
                                    // row. Other types need yf equal to jd.
                                    if (bblx == "nbb")
                                        obj = JDBGeneral.DbHelper.GetSingle("select top 1 sjid from " + DbHelper._ET + ".dbo.sj_etbj_bb_gweza where " + where_sql + " and bblx='" + EscapeSql(bblx) + "' and nf='" + bbnf + "'  and yf is null  and dl='" + EscapeSql(tjfs) + "' and zt=0");
                                    else
                                        obj = JDBGeneral.DbHelper.GetSingle("select top 1 sjid from " + DbHelper._ET + ".dbo.sj_etbj_bb_gweza where " + where_sql + " and bblx='" + EscapeSql(bblx) + "' and nf='" + bbnf + "' and yf='" + jd + "'   and dl='" + EscapeSql(tjfs) + "' and zt=0");
                                    // A found row lends its sjid, so the later insert-or-update
                                    // statement targets it. When none is found, a new sjid is
                                    // generated below.
                                    if (obj != null)
                                    {
                                        HealthReportRecord sj_Etbj_Bb_Gweza_update = bSjetbjbbgweza.GetModel(currentOperator.yhid, obj.ToString());
                                        // This test and the one below form one chain. When the
                                        // stored row is locked and "sd" is absent, the record is
                                        // refused with a message.
                                        if (!sj_Etbj_Bb_Gweza_update.sd)
                                        {
                                            sj_Etbj_Bb_Gweza.yhid = currentOperator.yhid;
                                            sj_Etbj_Bb_Gweza.sjid = sj_Etbj_Bb_Gweza_update.sjid;
                                            sj_Etbj_Bb_Gweza.bblx = sj_Etbj_Bb_Gweza_update.bblx;
                                            sj_Etbj_Bb_Gweza.hklb = sj_Etbj_Bb_Gweza_update.hklb;
                                            // gls comes from the request, not the JSON. A missing
                                            // value gives 0, and a non-numeric one throws into the
                                            // catch.
                                            sj_Etbj_Bb_Gweza.gls = requst["gls"] == null ? 0 : Convert.ToInt32(requst["gls"]);
                                            sj_Etbj_Bb_Gweza.nf = requst["bbnf"];
                                            sj_Etbj_Bb_Gweza.yf = requst["jd"];
                                            // Convert.ToDateTime returns DateTime.MinValue for a
                                            // null string and throws for an empty one. A missing
                                            // rq1 or rq2 therefore gives MinValue when null, but
                                            // fails when sent empty.
                                            sj_Etbj_Bb_Gweza.qsrq = Convert.ToDateTime(rq1);
                                            sj_Etbj_Bb_Gweza.zzrq = Convert.ToDateTime(rq2);
                                            sj_Etbj_Bb_Gweza.dl = sj_Etbj_Bb_Gweza_update.dl;
                                            if (tjfs == "cun")
                                            {
                                                // The region is looked up by the dqid the JSON
                                                // record carried. Both dqfhjc and dqfhmc receive the
                                                // region's dqfhmc. When no region is found, the JSON
                                                // values stay.
                                                var dm_xtgl_xzdq = RegionBusiness.GetModel(currentOperator.yhid, sj_Etbj_Bb_Gweza.dqid);
                                                if (dm_xtgl_xzdq != null)
                                                {
                                                    sj_Etbj_Bb_Gweza.dqid = dm_xtgl_xzdq.dqid;
                                                    sj_Etbj_Bb_Gweza.xzdqid = dm_xtgl_xzdq.xzdqid;
                                                    sj_Etbj_Bb_Gweza.dqmc = dm_xtgl_xzdq.dqmc;
                                                    sj_Etbj_Bb_Gweza.dqfhjc = dm_xtgl_xzdq.dqfhmc;
                                                    sj_Etbj_Bb_Gweza.dqfhmc = dm_xtgl_xzdq.dqfhmc;
                                                }

                                            }
                                            else if (tjfs == "dw")
                                            {
                                                // The lookup uses the JSON dwid before the
                                                // assignment further down replaces dwid with the
                                                // operator's unit. Moving that assignment above this
                                                // lookup would change which unit is found.
                                                var dm_xtgl_dwdm = bDmxtgldwdm.GetModel(currentOperator.yhid, sj_Etbj_Bb_Gweza.dwid);
                                                if (dm_xtgl_dwdm != null)
                                                {
                                                    sj_Etbj_Bb_Gweza.dqid = dm_xtgl_dwdm.dwid;
                                                    sj_Etbj_Bb_Gweza.xzdqid = dm_xtgl_dwdm.dwid;
                                                    sj_Etbj_Bb_Gweza.dqmc = dm_xtgl_dwdm.mc;
                                                    sj_Etbj_Bb_Gweza.dqfhjc = dm_xtgl_dwdm.mc;
                                                    sj_Etbj_Bb_Gweza.dqfhmc = dm_xtgl_dwdm.mc;
                                                }

                                            }
                                            // ja maps to ja_dm 1, 0 or 2 for "已结案", "未结案" or "不限".
                                            // Any other ja leaves the JSON values.
                                            if (ja == "已结案")
                                            {
                                                sj_Etbj_Bb_Gweza.ja_dm = 1;
                                                sj_Etbj_Bb_Gweza.ja_mc = "已结案";
                                            }
                                            else if (ja == "未结案")
                                            {
                                                sj_Etbj_Bb_Gweza.ja_dm = 0;
                                                sj_Etbj_Bb_Gweza.ja_mc = "未结案";
                                            }
                                            else if (ja == "不限")
                                            {
                                                sj_Etbj_Bb_Gweza.ja_dm = 2;
                                                sj_Etbj_Bb_Gweza.ja_mc = "不限";
                                            }
                                            // Level, zt, unit, ly and fw are set from the operator
                                            // and the request. sd is not assigned here, so the
                                            // JSON value of sd is what gets written.
                                            sj_Etbj_Bb_Gweza.sjjb = currentOperator.czyjb;
                                            sj_Etbj_Bb_Gweza.sjjbmc = currentOperator.czyjbmc;
                                            sj_Etbj_Bb_Gweza.zt = 0;
                                            sj_Etbj_Bb_Gweza.dwid = currentOperator.dwid;
                                            sj_Etbj_Bb_Gweza.last_modified = DateTime.Now;

                                            sj_Etbj_Bb_Gweza.ly = requst["ly"];
                                            sj_Etbj_Bb_Gweza.fw = "不限";
                                        }
                                        else if (sj_Etbj_Bb_Gweza_update.sd && !String.IsNullOrEmpty(requst["sd"]))
                                        {
                                            // Same overwrites as the unlocked branch above,
                                            // reached only when the stored row is locked and "sd"
                                            // is non-empty. sd is again left as the JSON sent it.
                                            sj_Etbj_Bb_Gweza.yhid = currentOperator.yhid;
                                            sj_Etbj_Bb_Gweza.sjid = sj_Etbj_Bb_Gweza_update.sjid;
                                            sj_Etbj_Bb_Gweza.bblx = sj_Etbj_Bb_Gweza_update.bblx;
                                            sj_Etbj_Bb_Gweza.hklb = sj_Etbj_Bb_Gweza_update.hklb;
                                            sj_Etbj_Bb_Gweza.gls = requst["gls"] == null ? 0 : Convert.ToInt32(requst["gls"]);
                                            sj_Etbj_Bb_Gweza.nf = requst["bbnf"];
                                            sj_Etbj_Bb_Gweza.yf = requst["jd"];
                                            sj_Etbj_Bb_Gweza.qsrq = Convert.ToDateTime(rq1);
                                            sj_Etbj_Bb_Gweza.zzrq = Convert.ToDateTime(rq2);
                                            sj_Etbj_Bb_Gweza.dl = sj_Etbj_Bb_Gweza_update.dl;

                                            if (ja == "已结案")
                                            {
                                                sj_Etbj_Bb_Gweza.ja_dm = 1;
                                                sj_Etbj_Bb_Gweza.ja_mc = "已结案";
                                            }
                                            else if (ja == "未结案")
                                            {
                                                sj_Etbj_Bb_Gweza.ja_dm = 0;
                                                sj_Etbj_Bb_Gweza.ja_mc = "未结案";
                                            }
                                            else if (ja == "不限")
                                            {
                                                sj_Etbj_Bb_Gweza.ja_dm = 2;
                                                sj_Etbj_Bb_Gweza.ja_mc = "不限";
                                            }

                                            if (tjfs == "cun")
                                            {
                                                var dm_xtgl_xzdq = RegionBusiness.GetModel(currentOperator.yhid, sj_Etbj_Bb_Gweza.dqid);
                                                if (dm_xtgl_xzdq != null)
                                                {
                                                    sj_Etbj_Bb_Gweza.dqid = dm_xtgl_xzdq.dqid;
                                                    sj_Etbj_Bb_Gweza.xzdqid = dm_xtgl_xzdq.xzdqid;
                                                    sj_Etbj_Bb_Gweza.dqmc = dm_xtgl_xzdq.dqmc;
                                                    sj_Etbj_Bb_Gweza.dqfhjc = dm_xtgl_xzdq.dqfhmc;
                                                    sj_Etbj_Bb_Gweza.dqfhmc = dm_xtgl_xzdq.dqfhmc;
                                                }

                                            }
                                            else if (tjfs == "dw")
                                            {
                                                var dm_xtgl_dwdm = bDmxtgldwdm.GetModel(currentOperator.yhid, sj_Etbj_Bb_Gweza.dwid);
                                                if (dm_xtgl_dwdm != null)
                                                {
                                                    sj_Etbj_Bb_Gweza.dqid = dm_xtgl_dwdm.dwid;
                                                    sj_Etbj_Bb_Gweza.xzdqid = dm_xtgl_dwdm.dwid;
                                                    sj_Etbj_Bb_Gweza.dqmc = dm_xtgl_dwdm.mc;
                                                    sj_Etbj_Bb_Gweza.dqfhjc = dm_xtgl_dwdm.mc;
                                                    sj_Etbj_Bb_Gweza.dqfhmc = dm_xtgl_dwdm.mc;
                                                }

                                            }
                                            sj_Etbj_Bb_Gweza.sjjb = currentOperator.czyjb;
                                            sj_Etbj_Bb_Gweza.sjjbmc = currentOperator.czyjbmc;
                                            sj_Etbj_Bb_Gweza.zt = 0;
                                            sj_Etbj_Bb_Gweza.dwid = currentOperator.dwid;
                                            sj_Etbj_Bb_Gweza.last_modified = DateTime.Now;
                                            sj_Etbj_Bb_Gweza.ly = requst["ly"];
                                            sj_Etbj_Bb_Gweza.fw = "不限";
                                        }
                                        else
                                        {
                                            strMsg = "已锁定数据,为选择覆盖锁定时，不能更改";
                                        }
                                    }
                                    else
                                    {
                                        // With no matching stored row, a new sjid comes from
                                        // JImportData.GetTableid for the operator's unit. bblx,
                                        // hklb and dl come from the request rather than from a
                                        // stored row.
                                        sj_Etbj_Bb_Gweza.yhid = currentOperator.yhid;
                                        sj_Etbj_Bb_Gweza.sjid = JImportData.GetTableid(currentOperator.dwid);
                                        sj_Etbj_Bb_Gweza.bblx = bblx;
                                        sj_Etbj_Bb_Gweza.hklb = hklb;
                                        sj_Etbj_Bb_Gweza.gls = requst["gls"] == null ? 0 : Convert.ToInt32(requst["gls"]);
                                        sj_Etbj_Bb_Gweza.nf = requst["bbnf"];
                                        sj_Etbj_Bb_Gweza.yf = requst["jd"];
                                        sj_Etbj_Bb_Gweza.qsrq = Convert.ToDateTime(rq1);
                                        sj_Etbj_Bb_Gweza.zzrq = Convert.ToDateTime(rq2);
                                        sj_Etbj_Bb_Gweza.dl = tjfs;
                                        if (ja == "已结案")
                                        {
                                            sj_Etbj_Bb_Gweza.ja_dm = 1;
                                            sj_Etbj_Bb_Gweza.ja_mc = "已结案";
                                        }
                                        else if (ja == "未结案")
                                        {
                                            sj_Etbj_Bb_Gweza.ja_dm = 0;
                                            sj_Etbj_Bb_Gweza.ja_mc = "未结案";
                                        }
                                        else if (ja == "不限")
                                        {
                                            sj_Etbj_Bb_Gweza.ja_dm = 2;
                                            sj_Etbj_Bb_Gweza.ja_mc = "不限";
                                        }

                                        if (tjfs == "cun")
                                        {
                                            var dm_xtgl_xzdq = RegionBusiness.GetModel(currentOperator.yhid, sj_Etbj_Bb_Gweza.dqid);
                                            if (dm_xtgl_xzdq != null)
                                            {
                                                sj_Etbj_Bb_Gweza.dqid = dm_xtgl_xzdq.dqid;
                                                sj_Etbj_Bb_Gweza.xzdqid = dm_xtgl_xzdq.xzdqid;
                                                sj_Etbj_Bb_Gweza.dqmc = dm_xtgl_xzdq.dqmc;
                                                sj_Etbj_Bb_Gweza.dqfhjc = dm_xtgl_xzdq.dqfhmc;
                                                sj_Etbj_Bb_Gweza.dqfhmc = dm_xtgl_xzdq.dqfhmc;
                                            }

                                        }
                                        else if (tjfs == "dw")
                                        {
                                            var dm_xtgl_dwdm = bDmxtgldwdm.GetModel(currentOperator.yhid, sj_Etbj_Bb_Gweza.dwid);
                                            if (dm_xtgl_dwdm != null)
                                            {
                                                sj_Etbj_Bb_Gweza.dqid = dm_xtgl_dwdm.dwid;
                                                sj_Etbj_Bb_Gweza.xzdqid = dm_xtgl_dwdm.dwid;
                                                sj_Etbj_Bb_Gweza.dqmc = dm_xtgl_dwdm.mc;
                                                sj_Etbj_Bb_Gweza.dqfhjc = dm_xtgl_dwdm.mc;
                                                sj_Etbj_Bb_Gweza.dqfhmc = dm_xtgl_dwdm.mc;
                                            }

                                        }
                                        sj_Etbj_Bb_Gweza.sjjb = currentOperator.czyjb;
                                        sj_Etbj_Bb_Gweza.sjjbmc = currentOperator.czyjbmc;
                                        sj_Etbj_Bb_Gweza.zt = 0;
                                        sj_Etbj_Bb_Gweza.dwid = currentOperator.dwid;
                                        sj_Etbj_Bb_Gweza.last_modified = DateTime.Now;
                                        sj_Etbj_Bb_Gweza.ly = requst["ly"];
                                        sj_Etbj_Bb_Gweza.fw = "不限";
                                    }
                                }
                                // Saving runs only while strMsg is empty or holds the previous
                                // record's success message. SQLStringList is not
                                // cleared between records, so it holds statements from every
                                // earlier record as well.
                                if (String.IsNullOrEmpty(strMsg) || strMsg == "数据保存成功")
                                {
                                    SQLStringList.Add(bSjetbjbbgweza.InsertUpdateSqlForValue(sj_Etbj_Bb_Gweza));
                                    // The transactional execute runs over the whole accumulated
                                    // list. When ExecuteSqlTranVal fails, the message it sets
                                    // replaces the success text and so stops every remaining
                                    // record.
                                    if (DbHelper.ExecuteSqlTranVal(SQLStringList, ref strMsg))
                                    {
                                        DbHelper.ExecuteSqlTran(SQLStringList);
                                        strMsg = "数据保存成功";
                                        strCode = StatusCode._200;
                                    }
                                }
                            }
                        }
                        else
                        {
                            // An empty or missing data value writes nothing and returns this
                            // message with strCode unchanged.
                            strMsg = "数据保存失败，数据错误！";
                        }
                    }
                    else if (ff == "数据统计")
                    {
                        // Year and region are added to the statistics fragment only here. With
                        // tjfs "dw" the prefix is taken from gsdwid, and is skipped if gsdwid is
                        // empty. Any other non-empty tjfs uses the region id. An empty tjfs adds
                        // neither.
                        if (!String.IsNullOrEmpty(requst["tjfs"]))
                        {
                            if (requst["tjfs"] == "dw")
                            {
                                if (!string.IsNullOrEmpty(requst["gsdwid"]))
                                {
                                    SQL_GWEZA.Append(" and gwetz.nf='" + bbnf + "' and xse.gsdwid like '" + EscapeSql(requst["gsdwid"]) + "%' ");
                                }
                            }
                            else
                            {
                                SQL_GWEZA.Append(" and gwetz.nf='" + bbnf + "' and xse.gsd_dqid like '" + gsd_arrdqid + "%' ");
                            }
                        }
                        // The three scalar counts repeat the generation branch's queries, so zs,
                        // ygrs, gls and gll follow the same rules, including ygrs becoming 1 on
                        // zero.
                        int xzs = 0;
                        object obj = DbHelper.GetSingle(@"select count(distinct a.gwezaid) from " + DbHelper._ET + ".dbo.sj_etbj_gweza a inner join " + DbHelper._ET + @".dbo.sj_et_xse b
                                            on a.etid=b.etid  where a.zt=0 and b.zt=0 and year(a.jdrq)='" + bbnf + "' and b.gsd_dqid like '" + gsd_arrdqid + "%'");
                        if (obj != null)
                        {
                            xzs = Convert.ToInt32(obj.ToString());
                        }
                        int ygrs = 0;

                        object obj_ygrs = DbHelper.GetSingle(@"select count(distinct a.gwezaid) from " + DbHelper._ET + ".dbo.sj_etbj_gweza a inner join " + DbHelper._ET + @".dbo.sj_et_xse b
                                            on a.etid=b.etid  where a.zt=0 and b.zt=0 and year(a.jdrq)='" + bbnf + "' and b.gsd_dqid like '" + gsd_arrdqid + "%'");
                        if (obj_ygrs != null)
                        {
                            ygrs = Convert.ToInt32(obj_ygrs.ToString());
                        }
                        if (ygrs == 0)
                        {
                            ygrs = 1;
                        }
                        int gls = 0;

                        object obj_gls = DbHelper.GetSingle(@"select count(distinct a.gwezaid) from " + DbHelper._ET + ".dbo.sj_etbj_gwetz a inner join " + DbHelper._ET + @".dbo.sj_et_xse b
                                            on a.etid=b.etid  where a.zt=0 and b.zt=0 and nf='" + bbnf + "' and b.gsd_dqid like '" + gsd_arrdqid + "%'");
                        if (obj_gls != null)
                        {
                            gls = Convert.ToInt32(obj_gls.ToString());
                        }

                        sql.Append(" select '' as  sjid, dwdm.gl_jbmc as dqgljb," + sql_dw_field);

                        sql.Append(" " + xzs + " as zs,");
                        sql.Append(" count(distinct gweza.etid ) as xzs, ");
                        sql.Append(" sum(case when gweza.ja=1 then 1 else 0 end) as jas, ");

                        sql.Append(" " + ygrs + " as ygrs,");
                        sql.Append(" " + gls + "  as gls,");
                        sql.Append(" ROUND(100.0 * CAST( " + gls + " AS FLOAT) / CAST( " + ygrs + "  AS FLOAT),2) as gll  , ");

                        // Unlike the generation branch, ls_zc here matches only the gwys text,
                        // without the xse.csqk_zc test.
                        sql.Append("sum(case when gwys like '%早产%' then 1 else 0 end) as ls_zc,");
                        sql.Append("sum(case when gwys like '%低出生体重儿%' then 1 else 0 end) as ls_csdtz,");
                        sql.Append("sum(case when (gwys like '%窒息%' or gwys like '%羊水吸入%') then 1 else 0 end) as ls_zx,");
                        sql.Append("sum(case when gwys like '%呼吸道感染%' then 1 else 0 end) as ls_fxdgr,");
                        sql.Append("sum(case when gwys like '%肺炎%' then 1 else 0 end) as ls_fy,");
                        sql.Append("sum(case when gwys like '%腹泻%' then 1 else 0 end) as ls_fffx,");
                        sql.Append("sum(case when gwys like '%先心病%' then 1 else 0 end) as ls_xxb,");
                        sql.Append("sum(case when gwys like '%其他先天畸形%' then 1 else 0 end) as ls_xtjx,");

                        sql.Append("sum(case when gwys like '%佝偻病活动期%' then 1 else 0 end) as ls_hdqglb,");
                        sql.Append("sum(case when gwys like '%佝偻病恢复期%' then 1 else 0 end) as ls_hfqglb,");

                        sql.Append("sum(case when gwys like '%轻度贫血%' then 1 else 0 end) as ls_qdpx,");
                        sql.Append("sum(case when gwys like '%中重度贫血%' then 1 else 0 end) as ls_zzdpx,");

                        sql.Append("sum(case when gwys like '%低体重%' then 1 else 0 end) as ls_yybl_dtz,");
                        sql.Append("sum(case when gwys like '%消瘦%' then 1 else 0 end) as ls_yybl_xs,");
                        sql.Append("sum(case when gwys like '%严重慢性影响不良%' then 1 else 0 end) as ls_yybl_yzyybl,");
                        sql.Append("sum(case when gwys like '%生长迟缓%' then 1 else 0 end) as ls_yybl_szch, ");
                        sql.Append("sum(case when gwys  is not null then 1 else 0 end) as ls_zls, ");
                        sql.Append("sum(case when gwys not like '%早产%'  and gwys  not like '%低出生体重儿%'  and gwys  not like '%窒息%'  and gwys  not like '%羊水吸入%' and gwys  not like '%呼吸道感染%' and gwys  not like '%肺炎%' and gwys  not like '%腹泻%'  and gwys  not like '%先心病%'   and gwys  not like '%其他先天畸形%'  and gwys  not like '%佝偻病活动期%'  and gwys  not like '%佝偻病恢复期%'  and gwys  not like '%贫血%'  and gwys  not like '%低体重%'  and gwys  not like '%消瘦%'      and gwys  not like '%严重慢性影响不良%'      and gwys  not like '%生长迟缓%'   then 1 else 0 end) as ls_qt ");

                        sql.Append(@" from " + DbHelper._ET + ".dbo.sj_et_xse xse inner join   "
                                           + DbHelper._ET + @".dbo.sj_etbj_gwetz  gwetz on xse.etid=gwetz.etid and xse.zt=0 left join "
                                                                                                    + DbHelper._ET + @".dbo.sj_etbj_gweza gweza on gwetz.gwezaid=gweza.gwezaid and gwetz.zt=0 and gweza.zt=0 left join "
                                                                                                                                                              + DbHelper._ET + ".dbo.sj_etbj_gweza_gwys gwys on gwys.gwezaid=gweza.gwezaid and gwys.zt=0 ");
                        sql.Append(" inner join " + DbHelper._DM + ".dbo.dm_xtgl_xzdq xzdq on xzdq.dqid=xse.gsd_dqid and xzdq.zt=0 ");
                        sql.Append(" inner join " + DbHelper._DM + ".dbo.dm_xtgl_dwdm dwdm on dwdm.dwid=gweza.dwid and dwdm.zt=0 ");
                        // SQL_GWEZA has no nl bound and no gsdxd length bound, but it may carry
                        // the single lysm source value.
                        sql.Append(@" where 1=1 " + SQL_GWEZA.ToString() + " " + sql_group + " ");
                        ds = DbHelper.Query(sql.ToString());
                        ds.Dispose();
                        _json.Append(JString.DataTableToDataGrid(ds.Tables[0]));

                        strCode = StatusCode._200;
                        strMsg = "数据生成成功！";
                    }
                    else
                    {
                        // An ff value matching no branch returns this message and an unchanged
                        // _json.
                        strMsg = "数据获取失败，未指定查询类型！";
                    }
                }
            }
            catch (Exception ex)
            {
                // The exception message goes through JString.ReplaceAll before it becomes strMsg.
                strMsg = JString.ReplaceAll(ex.Message);
            }
            // TrimEnd strips any trailing commas from the _json text before it is packed as
            // "data".
            return JString.CallBackCode(strCode, strMsg, "data", _json.ToString().TrimEnd(','));
        }

    }
}
