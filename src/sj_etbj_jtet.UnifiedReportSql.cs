/*
 * Builds the text of SQL SELECT statements for yearly statistical reports, one shape per report
 * type chosen by lx, and returns it for the caller to run. Before any value is spliced into the
 * text, EscapeSql doubles the single quotes in the string inputs. The first three report types
 * return one row per kindergarten in the region: the B1 and B2 rows are built from the
 * kindergarten's own columns, while the F1 rows also carry region-wide yearly totals. The B3 type
 * instead counts per-child exam records, one kept exam per child, and adds them up per
 * kindergarten. setsumsql_b3 returns an empty string.
 */
using System;
using System.Data.SqlClient;
using System.Web;
using DataModels;
using Newtonsoft.Json;
using JDBGeneral;
using AppInterFace;
namespace AppEtbj
{
    public partial class sj_etbj_jtet
    {
        #region  获取统一
        /// <summary>
        /// 获取统计表报基本情况语句
        /// </summary>
        /// <param name="nf">年份</param>
        /// <param name="rq1">年初如2022/01/01</param>
        /// <param name="rq2">年尾如2023/01/01</param>
        /// <param name="dqid">地区id</param>
        /// <param name="yeyids">不需要获取的集体，yeyid以逗号拼接，格式："1,2,3"</param>
        /// <param name="lx">类型：tysqtmx-统一上报腾退明细；tyyjbqk-统一摸底登记表(B1统计表)；gzrypxqk-工作人员培训情况(B2统计表)；wsbjqzqk-卫生保健情况总情况(B3统计表）</param>
        /// <returns></returns>
        private string gettynbbsql_jbqk(string nf, string rq1, string rq2,string dqid,string dqfhmc, string yeyids,string lx)
        {
            // These replacements must run before any concatenation, because each value is later
            // placed inside a quoted SQL literal; for example O'Neil becomes O''Neil. A null input
            // stays null, and C# concatenation turns null into an empty string, so it appears in
            // the SQL as ''.
            nf = EscapeSql(nf);
            rq1 = EscapeSql(rq1);
            rq2 = EscapeSql(rq2);
            dqid = EscapeSql(dqid);
            yeyids = EscapeSql(yeyids);
            // The text is appended to piece by piece, so an lx value that matches no case returns
            // this empty string unchanged.
            string sql = string.Empty;
            switch(lx)
            {
                // The F1 detail gives one row per kindergarten. The yearly child totals from
                // sj_etbj_bb_jbqd in its subqueries do not depend on the kindergarten, so every
                // row carries the same region-wide figures.
                case "tysqtmx"://统一上报腾退明细（F1统计表）

                    sql += " select  distinct  '" + nf + "' as nf,xzdq.dqid as xiang_dqid,xzdq.dqfhmc as xiang_dqfhmc,'" + dqid + "' as xian_dqid,yey.yeyid,yey.gsd_dqid as yey_gsd_dqid,yey.gsd_dqfhmc as yey_gsd_dqfhmc,mc as yey_mc";
                    // czyjb is spliced in without quotes, so it enters the SQL as a bare
                    // expression, while czyjbmc is placed inside a quoted literal.
                    sql += "," + currentOperator.czyjb + " as sjjb,'" + currentOperator.czyjbmc + "' as sjjbmc";

                    // isnull around the sum gives 0 when no row matches year nf with zt=0,
                    // hklb='all' and the given ywlb.
                    sql += ",(select isnull(sum(yjrs),0) from "+DbHelper._ET+ ".dbo.sj_etbj_bb_jbqd where zt=0 and nf='" + nf + "' and hklb='all' and ywlb='在园体检') as jbqk_ets_zs ";

                    // When no row matches the 0-2 band, the sum is null, isnull turns it into an
                    // empty value, and the column comes out as 0. Otherwise the same subquery runs
                    // a second time to return the real sum. The 3-4 and 5-6 bands below follow the
                    // same pattern.
                    sql += ", case when  isnull((select sum(yjrs) from " +DbHelper._ET+ ".dbo.sj_etbj_bb_jbqd where  zt=0 and nf='" + nf + "' and ss='0-2' and hklb='all' and ywlb='在园体检'  ),'')='' then 0 ";
                    sql += " else (select  sum(yjrs)  from " + DbHelper._ET + ".dbo.sj_etbj_bb_jbqd where  zt=0 and nf='" + nf + "' and ss='0-2' and hklb='all' and ywlb='在园体检'  ) end  as jbqk_ets_02";


                    sql += ", case when  isnull((select sum(yjrs) from " + DbHelper._ET+ ".dbo.sj_etbj_bb_jbqd where zt=0 and nf='" + nf + "' and ss='3-4' and hklb='all' and ywlb='在园体检'  ),'')='' then 0 ";
                    sql += " else (select sum(yjrs) from " + DbHelper._ET + ".dbo.sj_etbj_bb_jbqd where zt=0 and nf='" + nf + "' and ss='3-4' and hklb='all' and ywlb='在园体检'  ) end  as jbqk_ets_34";

                    sql += ", case when  isnull((select sum(yjrs) from " + DbHelper._ET + ".dbo.sj_etbj_bb_jbqd where  zt=0 and nf='" + nf + "' and ss='5-6' and hklb='all' and ywlb='在园体检'  ),'')='' then 0 ";
                    sql += " else (select sum(yjrs) from " + DbHelper._ET + ".dbo.sj_etbj_bb_jbqd where  zt=0 and nf='" + nf + "' and ss='5-6' and hklb='all' and ywlb='在园体检'  ) end  as jbqk_ets_56";

                    // This column covers the 3-4 and 5-6 bands together, so it equals jbqk_ets_34
                    // plus jbqk_ets_56; for example 40 and 35 give 75.
                    sql += ",(select isnull(sum(yjrs),0) from " + DbHelper._ET + ".dbo.sj_etbj_bb_jbqd where zt=0 and nf='" + nf + "' and ((ss='3-4')or(ss='5-6')) and hklb='all' and ywlb='在园体检' )  as jbqk_ets_36";

                    // Any null or empty staff count is reported as 0. jbqk_bjry_bjys adds bjys_zz
                    // and bjys_jz after each null is treated as 0, so 2 and null give 2.
                    sql += ", case when isnull(bans,'')='' then 0 else  bans end  as jbqk_bs,  case when isnull(rs_zgzs,'')='' then 0 else  rs_zgzs  end as jbqk_zgzs, case when isnull(rs_yz,'')='' then 0 else  rs_yz end as jbqk_yz, case when isnull(rs_js,'')='' then 0 else rs_js end as jbqk_bjry_js, case when isnull(rs_byy,'')='' then 0 else rs_byy end as jbqk_bjry_byy ,isnull(bjys_zz,0)+isnull(bjys_jz,0) as  jbqk_bjry_bjys";
                    sql += ",case when isnull(rs_bjy,'')='' then 0 else rs_bjy end  as jbqk_bjry_bjy,case when isnull(rs_csy,'')='' then 0 else rs_csy end  as jbqk_csy,case when isnull(rs_qt,'')='' then 0 else rs_qt end as jbqk_qt,case when isnull(pjnl,'')='' then 0 else  pjnl end  as jbqk_pjnl, case when isnull(rs_whcd_bk,'')='' then 0 else  rs_whcd_bk end   as jbqk_bk,case when isnull(rs_whcd_dz,'')='' then 0 else  rs_whcd_dz end   as jbqk_dz, case when isnull(rs_whcd_gz,'')='' then 0 else  rs_whcd_gz end  as jbqk_gz, case when isnull(rs_whcd_cz,'')='' then 0 else  rs_whcd_cz end  as jbqk_cz,0 as jbqk_ybjrs";
                    // These are fixed placeholder columns, zero or null, so the row carries the
                    // full set of report columns.
                    sql += ",0 as jbqk_tlbjrs,0 as jbqk_kqbjrs, null as jbqk_sd_czyxm";

                    // The like filter takes the region together with every region whose id starts
                    // with dqid; for example dqid 3201 also matches 320102. The comma join keeps
                    // only kindergartens whose gsd_dqid exists in dm_xtgl_xzdq.
                    sql += " from "+DbHelper._ET+ ".dbo.sj_jtet_yey yey ,"+DbHelper._DM+ ".dbo.dm_xtgl_xzdq xzdq where yey.zt=0  and gsd_dqid like  '" + dqid + "%' and yey.gsd_dqid=xzdq.dqid ";
                    
                    // A yeyids value of "1,2,3" becomes not in ('1','2','3'). A null or empty
                    // value adds no filter.
                    if (!string.IsNullOrEmpty(yeyids))
                    {
                        sql += " and yeyid not in ('" + yeyids.Replace(",", "','") + "')";
                    }
                    break;
                case "tyyjbqk"://统一摸底登记表（B1统计表）

                    sql += " select distinct '" + nf + "' as nf,xzdq.dqid as xiang_dqid,xzdq.dqfhmc as xiang_dqfhmc,'" + dqid + "' as xian_dqid,yey.yeyid,yey.gsd_dqid as yey_gsd_dqid,yey.gsd_dqfhmc as yey_gsd_dqfhmc,mc as yey_mc";
                    sql += "," + currentOperator.czyjb + " as sjjb,'" + currentOperator.czyjbmc + "' as sjjbmc";

                    // Each ownership value becomes a 0/1 flag. An xz value other than the two
                    // listed gives 0 in both flags.
                    sql += ", case when xz='公立' then 1  else 0 end as b1_xz_gl,case when xz='私立' then 1 else 0 end as b1_xz_sl";
                    
                    // A null or empty bjys_zz or bjys_jz is reported as 0. dz is turned into an
                    // empty string when null.
                    sql += ",yey.jb as b1_jb,cast(wsbjhgdw as tinyint) as b1_wsbjhgdw,ISNULL(dz,'') as b1_xxdz,frdb as b1_frdb,lxdh as b1_lxdh,   case when isnull(bjys_zz ,'')!=''  then bjys_zz else 0 end  as b1_bjys_zz,  case when isnull(bjys_jz ,'')!=''  then bjys_jz else 0 end  as b1_bjys_jz";
                    // These three flags split bjsmj at 12: a value of 15 sets hg, 8 sets bhg, and
                    // 0 or null sets w. A negative value sets none of them.
                    sql += ",case when bjsmj>=12 then 1 else 0 end as b1_bjsmj_hg,case when bjsmj<12 and bjsmj>0 then 1 else 0 end as b1_bjsmj_bhg,case when bjsmj=0 or bjsmj is null then 1 else 0 end as b1_bjsmj_w";
                    sql += ",cast (bjssbqq as tinyint) as b1_bjssbqq,wsbjtzs as b1_wsbjtzs,sqtb as b1_sqtb,cast (wsbjzdjq as tinyint) as b1_wsbjzdjq, null as b1_sd_czyxm ";
                    sql += " from " + DbHelper._ET + ".dbo.sj_jtet_yey yey ," + DbHelper._DM + ".dbo.dm_xtgl_xzdq xzdq where yey.zt=0  and gsd_dqid like  '" + dqid + "%' and yey.gsd_dqid=xzdq.dqid ";
                    if (!string.IsNullOrEmpty(yeyids))
                    {
                        sql += " and yeyid not in ('" + yeyids.Replace(",", "','") + "')";
                    }
                    break;
                // The B2 rows copy the training fields from the kindergarten row under b2_
                // aliases.
                case "gzrypxqk"://工作人员培训情况（B2统计表）

                    sql += " select distinct '" + nf + "' as nf,xzdq.dqid as xiang_dqid,xzdq.dqfhmc as xiang_dqfhmc,'" + dqid + "' as xian_dqid,yey.yeyid,yey.gsd_dqid as yey_gsd_dqid,yey.gsd_dqfhmc as yey_gsd_dqfhmc,mc as yey_mc";
                    sql += "," + currentOperator.czyjb + " as sjjb,'" + currentOperator.czyjbmc + "' as sjjbmc";
                    sql += ",bjys_xm as b2_bjys_xm,bjys_xb as b2_bjys_xb,bjys_gznx as b2_bjys_gznx,bjys_sgpxsj as b2_bjys_sgpxsj,bjys_zc as b2_bjys_zc,bjy_xm as b2_bjy_xm,bjy_xb as b2_bjy_xb,bjy_xb as b2_bjy_xb,bjy_gznx as b2_bjy_gznx";
                    sql += ",bjy_sgpxsj as b2_bjy_sgpxsj,bjy_zc as b2_bjy_zc";
                    // The leading tab is only whitespace in the SQL. A null or empty trained-staff
                    // count is reported as 0.
                    sql += "\t,case when isnull(rs_byy_sgpxz,'')!='' then  rs_byy_sgpxz else 0 end  as b2_byy_sgzs ,case when isnull(rs_csy_sgpxz,'')!='' then  rs_csy_sgpxz else 0 end  as b2_csy_sgzs";

                    // These columns keep their stored names, with no b2_ alias.
                    sql += ",jbqk_bjry_bjys_pxzwgq ,jbqk_bjry_bjys_pxzgq ,jbqk_bjry_bjys_wpx ,jbqk_bjry_bjy_pxzwgq ,jbqk_bjry_bjy_pxzgq ,jbqk_bjry_bjy_wpx,jbqk_lb";

                    sql += " from " + DbHelper._ET + ".dbo.sj_jtet_yey yey ," + DbHelper._DM + ".dbo.dm_xtgl_xzdq xzdq where yey.zt=0  and gsd_dqid like  '" + dqid + "%' and yey.gsd_dqid=xzdq.dqid ";
                    if (!string.IsNullOrEmpty(yeyids))
                    {
                        sql += " and yeyid not in ('" + yeyids.Replace(",", "','") + "')";
                    }
                    break;
                // The B3 query has an outer query that groups the per-exam rows of jtet_ettj by
                // yeyid. Each inner 0/1 flag becomes a count through SUM, and COUNT(*) is the
                // number of exam rows kept for that kindergarten.
                case "wsbjqzqk"://卫生保健情况总情况（B3统计表）
                    sql += " select distinct '" + nf + "' as nf,yeyid ";
                    sql += "," + currentOperator.czyjb + " as sjjb,'" + currentOperator.czyjbmc + "' as sjjbmc";

                    sql += " ,0 as b3_xrys,0 as b3_rytjs,0 as b3_rytjl ,0 as b3_dqtj_yjrs ,COUNT(*) as b3_dqtj_sjrs,0 as  b3_dqtj_tjl ,0 as  b3_dqtj_sjrs_all";
                    // The jbqk totals are the same on every inner row, so they are also listed in
                    // the group by to keep them in the output.
                    sql += " ,jbqk_ets_zs,jbqk_ets_02,jbqk_ets_34,jbqk_ets_56";//基本情况、各年龄段情况 
                    sql += " ,0 as b3_tzjc_rs,0 as b3_tzjc_yx,0 as b3_tzjc_lh ,0 as b3_tzjc_hg ,0 as  b3_tzjc_bhg";//体质检测情况列表
                    sql += ", isnull(SUM(jket),0) as b3_jkrs,isnull(SUM(tz_jzs) ,0) as b3_tz_js,isnull(SUM(tz_2sd) ,0)   as b3_tz_2sd,isnull(SUM(sc_jzs),0) as b3_sc_js,isnull(sum(sc_2sd),0)  as b3_sc_2sd ";
                    sql += " ,isnull(SUM(sgtz_jzs),0) as b3_sgtz_js,isnull(SUM(sgtz_2sd),0) as b3_sgtz_2sd,isnull(SUM(sgtz_pj2sd),0) as b3_sgtz2sd,isnull(SUM(hbet),0) as b3_hbzrs,isnull(SUM(hb_yybl),0) as b3_yybl_rs";
                    sql += " ,isnull(SUM(hb_fpe),0) as b3_fpe_rs,isnull(SUM(hb_glb),0) as b3_glb_rs,isnull(sum(hb_px),0) as b3_px_rs,isnull(SUM(qd_qc),0) as b3_qc_rs,isnull(SUM(clrs),0) as b3_clrs";
                    sql += " ,isnull(SUM(px_cxrs),0) as b3_px_cxrs,isnull(SUM(px_11g),0) as b3_px_11g,isnull(SUM(px_9g),0) as b3_px_9g,isnull(SUM(glb_02),0) as b3_glb_02,isnull(SUM(yybl_dtz),0) as b3_yybl_dtz";
                    sql += " ,isnull(SUM(yybl_szch),0) as b3_yybl_szch,isnull(SUM(yybl_xs),0) as b3_yybl_xs, isnull(sum(fpe_qd),0) as b3_fpe_qd,isnull(sum(fpe_zzd),0) as b3_fpe_zzd";
                    sql += " from";
                    // The derived table jtet_ettj holds one row per kept exam, with the 0/1 flags
                    // that the outer query adds up.
                    sql += " (select  ettj.yeyid,ettj.etid,ettj.tjrq,ettj.yeymc,ettj.nl,ettj.xm";
                    sql += ",(select isnull(sum(yjrs),0) from " + DbHelper._ET + ".dbo.sj_etbj_bb_jbqd where  zt=0 and nf='" + nf + "' and hklb='all' and ywlb='在园体检') as jbqk_ets_zs ";
                    sql += ", case when  isnull((select sum(yjrs) from " + DbHelper._ET + ".dbo.sj_etbj_bb_jbqd where  zt=0 and nf='" + nf + "' and ss='0-2' and hklb='all' and ywlb='在园体检'  ),'')='' then 0 ";
                    sql += " else (select  sum(yjrs)  from " + DbHelper._ET + ".dbo.sj_etbj_bb_jbqd where  zt=0 and nf='" + nf + "' and ss='0-2' and hklb='all' and ywlb='在园体检'  ) end  as jbqk_ets_02";
                    sql += ", case when  isnull((select sum(yjrs) from " + DbHelper._ET + ".dbo.sj_etbj_bb_jbqd where zt=0 and nf='" + nf + "' and ss='3-4' and hklb='all' and ywlb='在园体检'  ),'')='' then 0 ";
                    sql += " else (select sum(yjrs) from " + DbHelper._ET + ".dbo.sj_etbj_bb_jbqd where  zt=0 and nf='" + nf + "' and ss='3-4' and hklb='all' and ywlb='在园体检'  ) end  as jbqk_ets_34";
                    sql += ", case when  isnull((select sum(yjrs) from " + DbHelper._ET + ".dbo.sj_etbj_bb_jbqd where  zt=0 and nf='" + nf + "' and ss='5-6' and hklb='all' and ywlb='在园体检'  ),'')='' then 0 ";
                    sql += " else (select sum(yjrs) from " + DbHelper._ET + ".dbo.sj_etbj_bb_jbqd where  zt=0 and nf='" + nf + "' and ss='5-6' and hklb='all' and ywlb='在园体检'  ) end  as jbqk_ets_56";
                    // hbet is 1 unless jbsj is null, '无', '无；' or '超重；'. jket below is its exact
                    // complement; for example jbsj '贫血；' gives hbet 1 and jket 0.
                    sql += ",case when ISNULL(ettj.jbsj,'无')<>'无' and ISNULL(ettj.jbsj,'无；')<>'无；' and  ISNULL(ettj.jbsj,'无')<>'超重；' then 1 else 0 end as hbet";//恒幼体检不合格人数
                    
                    // Each lcpj flag matches exact grading strings. tz, sc and sgtz are counted
                    // separately, and sgtz alone also gets the +2sd/+3sd flag.
                    sql += " ,case when tz_lcpj2='均上' then 1 else 0 end as tz_jzs";
                    sql += " ,case when (tz_lcpj1='-3sd')or(tz_lcpj1='-2sd') then 1 else 0 end as tz_2sd";
                    sql += " ,case when sc_lcpj2='均上' then 1 else 0 end as sc_jzs";
                    sql += " ,case when (sc_lcpj1='-3sd')or(sc_lcpj1='-2sd') then 1 else 0 end as sc_2sd";
                    sql += " ,case when sgtz_lcpj2='均上' then 1 else 0 end as sgtz_jzs";
                    sql += " ,case when (sgtz_lcpj1='-3sd')or(sgtz_lcpj1='-2sd') then 1 else 0 end as sgtz_2sd";
                    sql += " ,case when (sgtz_lcpj1='+2sd')or(sgtz_lcpj1='+3sd') then 1 else 0 end as sgtz_pj2sd";
                    
                    sql += ",case when ISNULL(ettj.jbsj,'无')='无' or ISNULL(ettj.jbsj,'无；')='无；'  or  ISNULL(ettj.jbsj,'无')='超重；' then 1 else 0 end as jket ";//恒幼体检合格人数
                    // CHARINDEX matches substrings, so a jbsj that contains several of these terms
                    // still adds only 1 to hb_yybl.
                    sql += "  ,case when CHARINDEX('营养不良',jbsj)>0 or CHARINDEX('低体重',jbsj)>0 or CHARINDEX('生长迟缓',jbsj)>0 or CHARINDEX('消瘦',jbsj)>0  then 1 else 0 end as hb_yybl";//营养不良人数	
                    sql += " ,case when CHARINDEX('肥胖',jbsj)>0 then 1 else 0 end as hb_fpe";//肥胖人数
                    sql += " ,0 as hbls,case when CHARINDEX('佝偻',jbsj)>0 then 1 else 0 end as hb_glb";//佝偻人数
                    sql += " ,case when CHARINDEX('贫血',jbsj)>0 then 1 else 0 end as hb_px";//贫血人数
                    sql += " ,case when CHARINDEX('龋齿',qdsj)>0 then 1 else 0 end as qd_qc,case when nl>6 then 1 else 0 end as clrs";//龋齿人数,6岁以上人数
                    // Any xss above 0 counts in px_cxrs. Values of 11 or more count only here,
                    // because the banded columns below stop at 11.
                    sql += ",case when ISNULL(xss,0)>0 then 1 else 0 end as px_cxrs ";
                    // xss values from 9 up to below 11 are counted, so a value of exactly 9 falls
                    // here and not in px_9g.
                    sql += ",case when (ISNULL(xss,0)<11)and(ISNULL(xss,0)>=9) then 1 else 0 end as px_11g";//11g人数
                    // This flag counts xss above 0 and below 9; for example 8.5 is counted here.
                    sql += ",case when (ISNULL(xss,0)<9)and(ISNULL(xss,0)>0) then 1 else 0 end as px_9g";//9g人数
                    sql += ",case when nl<3 then 1 else 0 end as glb_02";
                    sql += ",case when CHARINDEX('低体重',isnull(jbsj,''))>0 then 1 else 0 end as yybl_dtz";//低体重人数
                    sql += ",case when CHARINDEX('生长迟缓',ISNULL(jbsj,''))>0 then 1 else 0 end as yybl_szch";//生长迟缓人数
                    sql += ",case when CHARINDEX('消瘦',ISNULL(jbsj,''))>0 then 1 else 0 end as yybl_xs";//消瘦人数
                    // The moderate and severe terms below are counted together in fpe_zzd, apart
                    // from this mild-obesity count.
                    sql += ",case when CHARINDEX('轻度肥胖',ISNULL(jbsj,''))>0 then 1 else 0 end as fpe_qd";//轻度肥胖人数
                    sql += ",case when CHARINDEX('中度肥胖',ISNULL(jbsj,''))>0 or CHARINDEX('重度肥胖',ISNULL(jbsj,''))>0 then 1 else 0 end as fpe_zzd";//中度和重度肥胖人数
                    // The inner join drops exam rows whose yeyid has no kindergarten row.
                    sql += " from " + DbHelper._ET + ".dbo.sj_jtet_kb_ettj ettj inner join " + DbHelper._ET + ".dbo.sj_jtet_yey yey on ettj.yeyid=yey.yeyid";
                    // The date range is half-open, so rq1 2022/01/01 and rq2 2023/01/01 cover
                    // exactly the year 2022.
                    sql += " where tjlb='在园体检' and ettj.zt=0 and tjrq>='" + rq1 +"' and tjrq<'" + rq2+ "' and yey.gsd_dqid like '" + dqid + "%'";
                    sql += " and ettj.nl<7";
                    // Exams with an empty etid are all kept. For each non-empty etid, only one
                    // exam is kept: the one whose sjid is selected by the nested subqueries below.
                    sql += " and ((ISNULL(etid,'')='') or ((ISNULL(etid,'')<>'')and(";
                    sql += " ettj.sjid in";
                    sql += " (";
                    sql += " select MIN(sjid)";
                    sql += " from (";
                    // jcid groups together the exam rows that share a child and a timestamp.
                    // MIN(sjid) per jcid keeps a single row when a child has two records with the
                    // same timestamp.
                    sql += " select sjid,etid+RTRIM(convert(varchar(100),tjrq,120)) as jcid from " + DbHelper._ET + ".dbo.sj_jtet_kb_ettj  where zt=0 and nl<7 ";
                    sql += " and (tjlb='在园体检')";
                    sql += "  and ISNULL(etid,'')<>'' and  isnull(etid,'')+' '+RTRIM(convert(varchar(100),tjrq,120)) in";
                    sql += " (";
                    // Style 120 renders tjrq as yyyy-mm-dd hh:mi:ss, so for each etid the smallest
                    // string is the earliest exam in range. For example, exams on 2022-03-01 and
                    // 2022-09-01 keep only the March one.
                    sql += " select MIN(isnull(etid,'')+' '+rtrim(CONVERT(varchar(100),tjrq,120))) ";
                    sql += " from " + DbHelper._ET + ".dbo.sj_jtet_kb_ettj ettj inner join " + DbHelper._ET + ".dbo.sj_jtet_yey yey on ettj.yeyid=yey.yeyid";
                    sql += " where tjlb='在园体检' and ettj.zt=0 and tjrq>='" + rq1 + "' and tjrq<'" + rq2 + "' and yey.gsd_dqid like '" + dqid + "%' and ettj.nl<7";
                    sql += " group by etid";
                    sql += " )";
                    sql += ") ettj group by jcid";
                    sql += "))))";
                    sql += " ) jtet_ettj";
                    // The exclusion list is applied to the derived table before grouping, so
                    // excluded kindergartens produce no B3 row.
                    if (!string.IsNullOrEmpty(yeyids))
                    {
                        sql += " where yeyid not in ('" + yeyids.Replace(",", "','") + "')";
                    }
                    sql += " group by yeyid,jbqk_ets_zs,jbqk_ets_02,jbqk_ets_34,jbqk_ets_56";//基本情况、各年龄段情况 
                    
                  
                    break;
            }
            return sql;
        }

        /// <summary>
        /// Doubles every single quote so the value can sit inside a T-SQL string literal. A null
        /// value is returned as null.
        /// </summary>
        private static string EscapeSql(string value)
        {
            return value == null ? null : value.Replace("'", "''");
        }

        #endregion

        #region 体检
        /// <summary>
        /// 获取SQL语句sum函数条件语句
        /// </summary>
        /// <param name="nf"></param>
        /// <param name="rq1"></param>
        /// <param name="rq2"></param>
        /// <param name="dqid"></param>
        /// <param name="yeyids"></param>
        /// <returns></returns>
        private string setsumsql_b3(string nf, string rq1, string rq2, string dqid, string yeyids)
        {
            // No parameter is read, so the method returns an empty string for any input.
            string sql = string.Empty;
          
            return sql;
        }

        #endregion
    }
}
