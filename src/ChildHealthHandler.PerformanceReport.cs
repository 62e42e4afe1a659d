/*
 * Serves the child-health performance report endpoint. It reads filter values from the request,
 * checks the operator's browse right on sj_etbj_bb_jxgl, and builds three families of SQL filter
 * clauses. The type and ff values then pick one action: list stored report rows, compute fresh
 * per-facility counts from the child tables, toggle the lock flag on stored rows, save edited
 * rows, or list stored rows by region or facility for statistics. Generated rows come back with an
 * empty sjid, and the save action uses that to find or create the stored row. Results and messages
 * leave through the strCode, strMsg and _json fields, wrapped by JString.CallBackCode.
 */
using DataModels;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System;
using System.Collections;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Data;
using System.Web;
using System.Text;
using System.Data.SqlClient;
using System.Data.OleDb;
using System.Linq;
using System.Data.Common;
using System.Web.Configuration;
using eroStandComm;
using JDBGeneral;
using BusinessLogic;
using JGeneral;
using AppYcf;

namespace AppEtbj
{
    /// <summary>
    /// 儿童保健报表管理
    /// </summary>
    public partial class ChildHealthHandler
    {
        /// <summary>
        /// 儿童保健绩效报表：查询、生成、锁定、保存与统计
        /// </summary>
        /// <returns></returns>
        public string ProcessReportRequest2()
        {
            try
            {
                // Doubles each single quote so a value can sit inside a SQL string literal, e.g.
                // O'Brien becomes O''Brien. A null stays null, and concatenating null into a
                // clause yields an empty literal such as nf=''.
                Func<string, string> sqlText = value => value == null ? null : value.Replace("'", "''");
                string bblx = requst["bblx"];//报表类型
                string bbnf = requst["bbnf"];//报表年份
                string bbyf = requst["yf"];//报表月份
                string strrq1 = requst["rq1"];//开始日期
                string strrq2 = requst["rq2"];//结束日期
                string gsd_arrdqid = requst["gsd_arrdqid"];//归属地
                string tjlx = requst["tjfs"];//tjfs
                string hklb = requst["hklb"];//hklb
                string etlb = requst["etlb"];//etlb
                string etfw = requst["etfw"];//etfw
                string hzfs = requst["hzfs"];//hzfs
                string tjlx1 = requst["tjlx"];//tjlx
                string type = requst["type"];//type
                string ff = requst["ff"];//ff

                StringBuilder strSql = new StringBuilder();

                var strarr = new ArrayList();
                StringBuilder strwhere1 = new StringBuilder();
                StringBuilder strwhere = new StringBuilder();
                // Cleared here because the save action later treats an empty strMsg as leave to
                // queue the first item's SQL.
                strMsg = string.Empty;
                DataSet ds = new DataSet();
                // The raw region id is replaced by what RegionBusiness.GetDqid returns, and the
                // later GetModel calls look the region up with this converted id. An empty value
                // is passed on unchanged.
                if (!string.IsNullOrEmpty(gsd_arrdqid))
                {
                    gsd_arrdqid = BusinessLogic.RegionBusiness.GetDqid(requst["gsd_arrdqid"]);
                }
                // The start and end dates are converted by JString.GMTToLocal and kept as strings.
                // They go straight into SQL literals below and are parsed again with
                // Convert.ToDateTime when saving.
                if (!string.IsNullOrEmpty(strrq1))
                    strrq1 = JString.GMTToLocal(requst["rq1"]).ToString();
                if (!string.IsNullOrEmpty(strrq2))
                    strrq2 = JString.GMTToLocal(requst["rq2"]).ToString();
                // strwhere2 filters the live child tables and goes into the generation query's
                // WHERE clause. Each strwhere2_* variant carries the same date range for one
                // left-joined table and is placed in that join's ON clause.
                var strwhere2 = new StringBuilder();//最终审核时间
                var strwhere2_jtfs = new StringBuilder();//最终审核时间
                var strwhere2_jkjc = new StringBuilder();//最终审核时间
                var strwhere2_ettj = new StringBuilder();//最终审核时间
                var strwhere2_slsc = new StringBuilder();//最终审核时间
                // When the check fails, no clause is built and nothing is appended to _json.
                // strCode and strMsg keep whatever AppCheckOperator wrote through its ref
                // parameters.
                if (BusinessLogic.bLoginCzy.AppCheckOperator(currentOperator, "sj_etbj_bb_jxgl", "browse", ref strCode, ref strMsg))
                {
                    // strwhere1 filters sj_etbj_bb_jxgl by bare column names for the stored-row
                    // listing. strwhere uses the jxgl and xzdq aliases of the statistics query and
                    // also limits rows to regions tied to the current operator's yhid.
                    strwhere1.Append(" and nf='" + sqlText(bbnf) + "' ");
                    strwhere.Append(" and jxgl.nf='" + sqlText(bbnf) + "' and xzdq.yhid='" + currentOperator.yhid + "'");
                    if (!string.IsNullOrEmpty(bbyf))
                    {
                        strwhere1.Append(" and yf='" + sqlText(bbyf) + "'");
                        strwhere.Append(" and yf='" + sqlText(bbyf) + "'");
                    }
                    if (!string.IsNullOrEmpty(strrq1))
                    {
                        strwhere2.Append(" and jbzl.jdrq>='" + strrq1 + "'");
                        // Putting the date bound in the left join's ON clause instead of WHERE
                        // keeps a child who has no record in the range. The joined columns are
                        // then null, and that child simply adds nothing to that count.
                        strwhere2_jtfs.Append(" and jtfs.fsrq>='" + strrq1 + "'");
                        strwhere2_jkjc.Append(" and jkjc.rq>='" + strrq1 + "'");
                        strwhere2_ettj.Append(" and ettj.tjrq>='" + strrq1 + "'");
                        strwhere2_slsc.Append(" and slsc.rq>='" + strrq1 + "'");
                    }
                    if (!string.IsNullOrEmpty(strrq2))
                    {
                        strwhere2.Append(" and jbzl.jdrq<='" + strrq2 + "'");
                        strwhere2_jtfs.Append(" and jtfs.fsrq<='" + strrq2 + "'");
                        strwhere2_jkjc.Append(" and jkjc.rq<='" + strrq2 + "'");
                        strwhere2_ettj.Append(" and ettj.tjrq<='" + strrq2 + "'");
                        strwhere2_slsc.Append(" and slsc.rq<='" + strrq2 + "'");
                    }
                    // With "cun", rows are limited to children whose gsd_dqid starts with the full
                    // dqid of the selected region. When GetModel finds no region, no region filter
                    // is added at all.
                    if (tjlx == "cun")//按全村汇总
                    {
                        var xzdqModel = BusinessLogic.RegionBusiness.GetModel(currentOperator.yhid, gsd_arrdqid);
                        if (xzdqModel != null)
                        {
                            strwhere2.Append("  and xse.gsd_dqid like '" + xzdqModel.dqid + "%' ");
                        }
                    }
                    else//按医院|托幼
                    {
                        if (!string.IsNullOrEmpty(requst["xqdw"]))
                        {
                            // Each id is escaped and quoted, so "a,b" becomes ('a','b'). The list
                            // filters the generation query by xse.gsdwid and the stored-row
                            // listing by yyid, but not the statistics query.
                            string[] strgsdwid = requst["xqdw"].Split(',');
                            string strgsdwidIn = "('" + string.Join("','", strgsdwid.Select(id => sqlText(id))) + "')";
                            strwhere2.Append(" and xse.gsdwid in " + strgsdwidIn);
                            strwhere1.Append(" and yyid in " + strgsdwidIn);
                        }
                    }
                    // Each level matches xzdq.dqid by a prefix of the selected region's dqid: 6
                    // characters for "xian", 9 for "xiang", 12 for "cun". A dqid shorter than the
                    // prefix makes Substring throw, which ends in the outer catch.
                    if (!string.IsNullOrEmpty(tjlx1))
                    {
                        var xzdqModel = BusinessLogic.RegionBusiness.GetModel(currentOperator.yhid, gsd_arrdqid);
                        if (xzdqModel != null)
                        {
                            if (tjlx1 == "xian")//县统计
                            {
                                strwhere.Append(" and  xzdq.dqid like '" + xzdqModel.dqid.Substring(0, 6) + "%'");
                            }
                            if (tjlx1 == "xiang")//乡统计
                            {
                                strwhere.Append(" and  xzdq.dqid like '" + xzdqModel.dqid.Substring(0, 9) + "%'");
                            }
                            if (tjlx1 == "cun")//村统计
                            {
                                strwhere.Append(" and  xzdq.dqid like '" + xzdqModel.dqid.Substring(0, 12) + "%'");
                            }
                        }
                    }
                    // Each hklb value stores its own code in both stored-row filters. Except for
                    // "all", it also limits the live query by comparing the child's hkdz_dqid
                    // prefix with the operator's dqid. For dqid 123456789012, "bxian" adds like
                    // '123456%' and "wseng" adds not like '12%'. An unlisted value adds no filter
                    // anywhere.
                    switch (hklb)
                    {
                        case "all"://全市
                            strwhere1.Append(" and hklb='all'");
                            strwhere.Append(" and hklb='all'");
                            break;
                        case "bxian"://本县学生
                            strwhere1.Append(" and hklb='bxian'");
                            strwhere.Append(" and hklb='bxian'");
                            strwhere2.Append(" and xse.hkdz_dqid like '" + currentOperator.dqid.Substring(0, 6) + "%'");
                            break;
                        case "wxian"://外县学生
                            strwhere1.Append(" and hklb='wxian'");
                            strwhere.Append(" and hklb='wxian'");
                            // "wxian" and "bsewx" add the same address condition here and differ
                            // only in the hklb code written to the stored-row filters. "wshi" and
                            // "bsws" likewise match each other.
                            strwhere2.Append(" and (xse.hkdz_dqid like '" + currentOperator.dqid.Substring(0, 2) + "%' and xse.hkdz_dqid not like '" + currentOperator.dqid.Substring(0, 6) + "%') ");
                            break;
                        case "bsewx"://本省外县学生
                            strwhere1.Append(" and hklb='bsewx'");
                            strwhere.Append(" and hklb='bsewx'");
                            strwhere2.Append(" and (xse.hkdz_dqid like '" + currentOperator.dqid.Substring(0, 2) + "%' and  xse.hkdz_dqid not like '" + currentOperator.dqid.Substring(0, 6) + "%')");
                            break;
                        case "wseng"://外省学生
                            strwhere1.Append(" and hklb='wseng'");
                            strwhere.Append(" and hklb='wseng'");
                            strwhere2.Append(" and xse.hkdz_dqid not like '" + currentOperator.dqid.Substring(0, 2) + "%'");
                            break;
                        case "bshi"://本市学生
                            strwhere1.Append(" and hklb='bshi'");
                            strwhere.Append(" and hklb='bshi'");
                            // The 4-character prefix already implies the 2-character one, so
                            // "bshi" in effect matches hkdz_dqid by its first 4 characters. "bswx"
                            // further excludes the operator's 6-character prefix.
                            strwhere2.Append(" and (xse.hkdz_dqid like '" + currentOperator.dqid.Substring(0, 2) + "%' and xse.hkdz_dqid  like '" + currentOperator.dqid.Substring(0, 4) + "%') ");
                            break;
                        case "wshi"://外市学生
                            strwhere1.Append(" and hklb='wshi'");
                            strwhere.Append(" and hklb='wshi'");
                            strwhere2.Append(" and (xse.hkdz_dqid like '" + currentOperator.dqid.Substring(0, 2) + "%' and xse.hkdz_dqid not like '" + currentOperator.dqid.Substring(0, 4) + "%') ");
                            break;
                        case "bswx"://本市外县学生
                            strwhere1.Append(" and hklb='bswx'");
                            strwhere.Append(" and hklb='bswx'");
                            strwhere2.Append(" and (xse.hkdz_dqid like '" + currentOperator.dqid.Substring(0, 2) + "%' and xse.hkdz_dqid  like '" + currentOperator.dqid.Substring(0, 4) + "%' and xse.hkdz_dqid not  like '" + currentOperator.dqid.Substring(0, 6) + "%') ");
                            break;
                        case "bsws"://本市外市学生
                            strwhere1.Append(" and hklb='bsws'");
                            strwhere.Append(" and hklb='bsws'");
                            strwhere2.Append(" and (xse.hkdz_dqid like '" + currentOperator.dqid.Substring(0, 2) + "%' and xse.hkdz_dqid not like '" + currentOperator.dqid.Substring(0, 4) + "%')");
                            break;
                    }

                    // These age filters on jbzl.yl and jbzl.nl apply only to the generation query.
                    // Any other etfw value leaves age unfiltered.
                    if (etfw == "ye0")//0岁
                    {
                        strwhere2.Append(" and jbzl.yl=0");
                    }
                    else if (etfw == "ye12")//1、2岁
                    {
                        strwhere2.Append(" and (jbzl.nl=1  or jbzl.nl=2)");
                    }
                    else if (etfw == "ye02")//0-2岁
                    {
                        strwhere2.Append(" and (jbzl.nl<=2 and jbzl.yl>0)");
                    }
                    else if (etfw == "jt36")//3-6岁
                    {
                        strwhere2.Append(" and (jbzl.nl>=3  and jbzl.nl<=6)");
                    }
                    else if (etfw == "7s")//7岁以下
                    {
                        strwhere2.Append(" and ( jbzl.nl<=6)");
                    }

                    // Only two types do any work: "数据生成" with ff 数据查询, 数据生成, 数据锁定 or 数据保存, and
                    // "数据统计" with ff 数据统计. A known type with an unknown ff returns no data, with
                    // whatever strCode and strMsg hold at that point.
                    if (type == "数据生成")
                    {
                        if (ff == "数据查询")
                        {
                            // The report-type filter is added only for this listing, so the other
                            // actions never filter on bblx in a WHERE clause.
                            strwhere1.Append(" and bblx='" + sqlText(bblx) + "'");
                            // xh numbers the rows sharing one sjid from newest cjrq down, so the
                            // latest version of each report row gets 1. All versions are still
                            // returned.
                            strSql.Append(" select ROW_NUMBER() OVER (PARTITION BY sjid ORDER BY cjrq DESC) as xh,sd,");
                            strSql.Append(" sjid,yhid,yyid,yymc,tjlx,bblx,dl,ly,hklb,etlb,fwsj1,fwsj2,cjrq,nf,yf,");
                            strSql.Append(" jk_rs,jd_rs,jkjc_rs,xsefs_rs,ybj_rs,ryjc_rs,zyjc_rs,tzcp_rs ");
                            strSql.Append(" from " + DbHelper._ET + ".dbo.sj_etbj_bb_jxgl ");
                            strSql.Append(" where 1=1 " + strwhere1.ToString());
                            ds = DbHelper.Query(strSql.ToString());
                            ds.Dispose();
                            _json.Append(JString.DataTableToDataGrid(ds.Tables[0]));
                            strCode = StatusCode._200;
                            strMsg = "数据查询成功！";
                        }
                        else if (ff == "数据生成")
                        {
                            // The year, hklb and etlb from the request are echoed as constant
                            // columns, and sjid is an empty literal. A saved generated row
                            // therefore takes the no-sjid path of the save action and is matched
                            // to a stored row by facility, hklb, bblx, year and month.
                            strSql.Append(" select distinct  '" + sqlText(bbnf) + "' as nf,  '" + sqlText(hklb) + "' as hklb,'" + sqlText(etlb) + "' as etlb,    '' as  sjid,dwdm.dwid as yyid,dwdm.mc as yymc,ROW_NUMBER() OVER (ORDER BY dwdm.dwid) as xh,");
                            // Each count is of distinct child ids because the left joins multiply
                            // rows. A child with 3 home visits and 2 health checks appears in 6
                            // joined rows but adds 1 to xsefs_rs and 1 to jkjc_rs.
                            strSql.Append(" count(distinct case when jbzl.kh is not null and jbzl.kh!='未发卡' then jbzl.etid end ) as jk_rs  ,");
                            strSql.Append(" count(distinct case when jbzl.jd =1 then jbzl.etid end ) as jd_rs  ,");
                            strSql.Append(" count(distinct case when jkjc.tjid is not null then jkjc.etid end ) as jkjc_rs  ,");
                            strSql.Append(" count(distinct case when jtfs.sjid is not null then jtfs.etid end ) as xsefs_rs  ,");
                            strSql.Append(" count(distinct case when slsc.scid is not null then slsc.etid end ) as ybj_rs  ,");
                            // The two ettj counts come from the same join and differ only by tjlb,
                            // so one child can count in both.
                            strSql.Append(" count(distinct case when ettj.sjid is not null and ettj.tjlb='入园体检' then ettj.etid end ) as ryjc_rs  ,");
                            strSql.Append(" count(distinct case when ettj.sjid is not null and ettj.tjlb='在园体检' then ettj.etid end ) as zyjc_rs  ,");
                            // tzcp_rs is fixed at 0, so the result carries the same count columns
                            // as a stored report row.
                            strSql.Append(" 0 as tzcp_rs ");
                            strSql.Append(" from " + DbHelper._ET + ".dbo.sj_et_xse xse ");
                            // The inner joins require an active basic record, an active region and
                            // an active facility for each child. A child missing any of them drops
                            // out of every count.
                            strSql.Append(" inner join " + DbHelper._ET + ".dbo.sj_etbj_jbzl jbzl on xse.etid=jbzl.etid and jbzl.zt=0 and xse.zt=0 ");
                            strSql.Append(" left join " + DbHelper._ET + ".dbo.sj_et_jtfs jtfs on xse.etid=jtfs.etid and jtfs.zt=0 and xse.zt=0 " + strwhere2_jtfs.ToString() + " ");
                            strSql.Append(" left join " + DbHelper._ET + ".dbo.sj_etbj_jkjc jkjc on xse.etid=jkjc.etid and jkjc.zt=0 and xse.zt=0 " + strwhere2_jkjc.ToString());
                            strSql.Append(" left join " + DbHelper._ET + ".dbo.sj_jtet_kb_ettj ettj on xse.etid=ettj.etid and ettj.zt=0 and xse.zt=0" + strwhere2_ettj.ToString() + " ");
                            strSql.Append(" left join  " + DbHelper._ET + ".dbo.sj_et_slsc slsc on slsc.etid=xse.etid and slsc.zt=0" + strwhere2_slsc.ToString() + " ");
                            strSql.Append(" inner join  " + DbHelper._DM + ".dbo.dm_xtgl_xzdq xzdq on xzdq.dqid=xse.gsd_dqid and xzdq.zt=0 ");
                            strSql.Append(" inner join  " + DbHelper._DM + ".dbo.dm_xtgl_dwdm dwdm on dwdm.dwid=xse.gsdwid and dwdm.zt=0 ");
                            // One result row per facility; xh numbers the facility rows.
                            strSql.Append(" where 1=1 " + strwhere2.ToString() + " group  by dwdm.dwid,dwdm.mc ");
                            ds = DbHelper.Query(strSql.ToString());
                            ds.Dispose();
                            _json.Append(JString.DataTableToDataGrid(ds.Tables[0]));
                            strCode = StatusCode._200;
                            strMsg = "数据统计成功！";
                        }
                        else if (ff == "数据锁定")
                        {
                            // The client sends a JSON array of objects. Each element with a
                            // nonempty sjid that resolves to a stored row has its lock state
                            // flipped. An element without an sjid key makes d["sjid"].ToString()
                            // throw, ending the whole request in the catch.
                            string strdata = requst["data"];
                            JArray dataout = JArray.Parse(strdata);
                            for (var j = 0; j < dataout.Count; j++)
                            {
                                JObject d = JObject.Parse(dataout[j].ToString());
                                if (!string.IsNullOrEmpty(d["sjid"].ToString()))
                                {
                                    var sj_etbj_bb_jxgl = BusinessLogic.ReportRecordDal.GetModel(currentOperator.yhid, d["sjid"].ToString());
                                    if (sj_etbj_bb_jxgl != null)
                                    {
                                        // Unlocking resets the lock operator, level and time to
                                        // default values. Locking stamps the current time and the
                                        // operator's ryid and czyjb.
                                        if (sj_etbj_bb_jxgl.sd)
                                        {
                                            sj_etbj_bb_jxgl.sd = false;
                                            sj_etbj_bb_jxgl.sdczyid = null;
                                            sj_etbj_bb_jxgl.sdczyjb = DefaultValue.DefaultValueForByte;
                                            sj_etbj_bb_jxgl.sdsj = DefaultValue.DefaultValueForNullDate;
                                        }
                                        else
                                        {
                                            sj_etbj_bb_jxgl.sd = true;
                                            sj_etbj_bb_jxgl.sdsj = DateTime.Now;
                                            sj_etbj_bb_jxgl.sdczyid = currentOperator.ryid;
                                            sj_etbj_bb_jxgl.sdczyjb = currentOperator.czyjb;
                                        }
                                        // Update statements are collected first and run together
                                        // after the loop, so skipped elements add nothing to the
                                        // batch.
                                        strarr.Add(BusinessLogic.ReportRecordDal.UpdateSql(sj_etbj_bb_jxgl));
                                    }

                                }
                            }
                            // Success is reported only when ExecuteSqlTranVal returns true.
                            // Otherwise strCode is not set here, and strMsg keeps what that call
                            // left in it through ref.
                            if (DbHelper.ExecuteSqlTranVal(strarr, ref strMsg))
                            {
                                DbHelper.ExecuteSqlTran(strarr);
                                strCode = StatusCode._200;
                                strMsg = "数据锁定/解锁成功";
                            }
                        }
                        else if (ff == "数据保存")
                        {
                            string strdata = requst["data"];//保存的数据
                            if (!string.IsNullOrEmpty(strdata))
                            {
                                // The counts in each ReportRecord3 come from the client grid. The
                                // identity and audit fields are refilled below from the stored row
                                // or from the request.
                                List<ReportRecord3> list = JsonConvert.DeserializeObject<List<ReportRecord3>>(strdata);
                                foreach (var x in list)
                                {
                                    if (!string.IsNullOrEmpty(x.sjid))
                                    {
                                        var sj_etbj_bb_jxgl = BusinessLogic.ReportRecordDal.GetModel(currentOperator.yhid, x.sjid);
                                        // A null GetModel result makes this property read throw,
                                        // which ends the request in the outer catch. An unlocked
                                        // stored row is overwritten in place and keeps its sjid,
                                        // facility and period.
                                        if (!sj_etbj_bb_jxgl.sd)
                                        {
                                            x.yhid = currentOperator.yhid;
                                            x.sjid = sj_etbj_bb_jxgl.sjid;
                                            x.yyid = sj_etbj_bb_jxgl.yyid;
                                            x.yymc = sj_etbj_bb_jxgl.yymc;
                                            x.bblx = sj_etbj_bb_jxgl.bblx;
                                            x.hklb = sj_etbj_bb_jxgl.hklb;
                                            x.dl = sj_etbj_bb_jxgl.dl;
                                            x.bblx = sj_etbj_bb_jxgl.bblx;
                                            x.nf = sj_etbj_bb_jxgl.nf;
                                            x.yf = sj_etbj_bb_jxgl.yf;
                                            // Convert.ToDateTime returns DateTime.MinValue for a
                                            // null string but throws on an empty one, so an empty
                                            // date string ends the request in the outer catch.
                                            x.fwsj1 = Convert.ToDateTime(strrq1);
                                            x.fwsj2 = Convert.ToDateTime(strrq2);
                                            x.dwid = currentOperator.dwid;
                                            x.zt = 0;
                                            x.cjrq = DateTime.Now;
                                            x.cjczyxm = currentOperator.xm;
                                            x.ly = sj_etbj_bb_jxgl.ly;
                                            x.tjlx = sj_etbj_bb_jxgl.tjlx;
                                            x.etlb = sj_etbj_bb_jxgl.etlb;
                                        }
                                        else if (sj_etbj_bb_jxgl.sd && !string.IsNullOrEmpty(requst["sd"]))
                                        {
                                            // A locked row is overwritten only when the request
                                            // carries a nonempty sd value. The fields set are the
                                            // same as for an unlocked row.
                                            x.yhid = currentOperator.yhid;
                                            x.sjid = sj_etbj_bb_jxgl.sjid;
                                            x.yyid = sj_etbj_bb_jxgl.yyid;
                                            x.yymc = sj_etbj_bb_jxgl.yymc;
                                            x.bblx = sj_etbj_bb_jxgl.bblx;
                                            x.hklb = sj_etbj_bb_jxgl.hklb;
                                            x.dl = sj_etbj_bb_jxgl.dl;
                                            x.bblx = sj_etbj_bb_jxgl.bblx;
                                            x.nf = sj_etbj_bb_jxgl.nf;
                                            x.yf = sj_etbj_bb_jxgl.yf;
                                            x.fwsj1 = Convert.ToDateTime(strrq1);
                                            x.fwsj2 = Convert.ToDateTime(strrq2);
                                            x.dwid = currentOperator.dwid;
                                            x.zt = 0;
                                            x.cjrq = DateTime.Now;
                                            x.cjczyxm = currentOperator.xm;
                                            x.ly = sj_etbj_bb_jxgl.ly;
                                            x.tjlx = sj_etbj_bb_jxgl.tjlx;
                                            x.etlb = sj_etbj_bb_jxgl.etlb;
                                        }
                                        else
                                        {
                                            strMsg = "已锁定数据,为选择覆盖锁定时，不能更改";
                                        }
                                    }
                                    else
                                    {
                                        // Without an sjid, the row is matched to the first active
                                        // stored etbj row with the same facility, hklb, report
                                        // type, year and month. Only the facility comes from the
                                        // item itself; the other values come from the request.
                                        var loop = DbHelper.GetSingle("select top 1 sjid from " + DbHelper._ET + ".dbo.sj_etbj_bb_jxgl where yyid='" + sqlText(x.yyid) + "' and hklb='" + sqlText(hklb) + "' and bblx='" + sqlText(bblx) + "' and nf='" + sqlText(bbnf) + "' and yf='" + sqlText(bbyf) + "' and dl='etbj' and zt=0");
                                        if (loop != null)
                                        {
                                            var sj_etbj_bb_jxgl = BusinessLogic.ReportRecordDal.GetModel(currentOperator.yhid, loop.ToString());
                                            // A matched unlocked row keeps its stored sjid, so the
                                            // insert-update below targets that existing record
                                            // instead of creating a second one.
                                            if (!sj_etbj_bb_jxgl.sd)
                                            {
                                                x.yhid = currentOperator.yhid;
                                                x.sjid = sj_etbj_bb_jxgl.sjid;
                                                x.bblx = sj_etbj_bb_jxgl.bblx;
                                                x.hklb = sj_etbj_bb_jxgl.hklb;
                                                x.dl = sj_etbj_bb_jxgl.dl;
                                                x.bblx = sj_etbj_bb_jxgl.bblx;
                                                x.ly = sj_etbj_bb_jxgl.ly;
                                                x.tjlx = sj_etbj_bb_jxgl.tjlx;
                                                x.nf = sj_etbj_bb_jxgl.nf;
                                                x.yf = sj_etbj_bb_jxgl.yf;
                                                x.fwsj1 = Convert.ToDateTime(strrq1);
                                                x.fwsj2 = Convert.ToDateTime(strrq2);
                                                x.yyid = sj_etbj_bb_jxgl.yyid;
                                                x.yymc = sj_etbj_bb_jxgl.yymc;
                                                x.dwid = currentOperator.dwid;
                                                x.zt = 0;
                                                x.cjrq = DateTime.Now;
                                                x.cjczyxm = currentOperator.xm;
                                                x.etlb = sj_etbj_bb_jxgl.etlb;
                                            }
                                            // A matched locked row without the sd flag leaves x as
                                            // sent, with its empty sjid, and sets no refusal
                                            // message, unlike the sjid path above.
                                            if (sj_etbj_bb_jxgl.sd && !string.IsNullOrEmpty(requst["sd"]))
                                            {
                                                x.yhid = currentOperator.yhid;
                                                x.sjid = sj_etbj_bb_jxgl.sjid;
                                                x.bblx = sj_etbj_bb_jxgl.bblx;
                                                x.hklb = sj_etbj_bb_jxgl.hklb;
                                                x.dl = sj_etbj_bb_jxgl.dl;
                                                x.bblx = sj_etbj_bb_jxgl.bblx;
                                                x.ly = sj_etbj_bb_jxgl.ly;
                                                x.tjlx = sj_etbj_bb_jxgl.tjlx;
                                                x.nf = sj_etbj_bb_jxgl.nf;
                                                x.yf = sj_etbj_bb_jxgl.yf;
                                                x.fwsj1 = Convert.ToDateTime(strrq1);
                                                x.fwsj2 = Convert.ToDateTime(strrq2);
                                                x.yyid = sj_etbj_bb_jxgl.yyid;
                                                x.yymc = sj_etbj_bb_jxgl.yymc;
                                                x.dwid = currentOperator.dwid;
                                                x.zt = 0;
                                                x.cjrq = DateTime.Now;
                                                x.cjczyxm = currentOperator.xm;
                                                x.etlb = sj_etbj_bb_jxgl.etlb;
                                            }
                                        }
                                        else
                                        {
                                            // When no stored row matches, a new sjid comes from
                                            // JImportData.GetTableid for the operator's unit, and
                                            // the period and categories come from the request.
                                            // yyid and yymc stay as the client sent them.
                                            x.yhid = currentOperator.yhid;
                                            x.sjid = JImportData.GetTableid(currentOperator.dwid);
                                            x.bblx = bblx;
                                            x.hklb = hklb;
                                            x.dl = "etbj";
                                            x.bblx = bblx;
                                            x.nf = bbnf;
                                            x.yf = bbyf;
                                            x.fwsj1 = Convert.ToDateTime(strrq1);
                                            x.fwsj2 = Convert.ToDateTime(strrq2);
                                            x.dwid = currentOperator.dwid;
                                            x.zt = 0;
                                            x.cjrq = DateTime.Now;
                                            x.cjczyxm = currentOperator.xm;
                                            x.ly = "sj_ywsj";
                                            x.tjlx = "dw";
                                            x.etlb = etlb;
                                        }
                                    }
                                    // A strMsg other than the previous item's success message
                                    // means the locked-row branch refused this item. Its SQL is
                                    // then never added, and the refusal also blocks every later
                                    // item in the same request.
                                    if (string.IsNullOrEmpty(strMsg) || strMsg == "数据保存成功")
                                    {
                                        // strarr is not cleared between items, so each item's
                                        // batch also holds the statements of all earlier items.
                                        // With two items, the second pass submits two statements.
                                        strarr.Add(BusinessLogic.ReportRecordDal.InsertUpdateSqlForValue(x));

                                        if (DbHelper.ExecuteSqlTranVal(strarr, ref strMsg))
                                        {
                                            DbHelper.ExecuteSqlTran(strarr);
                                            strMsg = "数据保存成功";
                                            strCode = StatusCode._200;
                                        }
                                    }

                                }

                            }
                            else
                            {
                                strMsg = "数据保存失败，数据错误！";
                            }
                        }

                    }
                    else if (type == "数据统计")
                    {
                        if (ff == "数据统计")
                        {
                            // strSelect adds a name column for the chosen level, and strGroup
                            // holds only an ORDER BY. An unknown hzfs leaves both empty, giving no
                            // name column and no ordering.
                            string strGroup = string.Empty;
                            string strSelect = string.Empty;
                            if (hzfs == "xian")
                            {
                                // fun_pub_getdqmc receives the first 6, 9 or 12 characters of the
                                // region id for "xian", "xiang" and "cun". The name column gets no
                                // alias.
                                strSelect = " " + DbHelper._DM + ".dbo.fun_pub_getdqmc(left(xzdq.dqid,6)),";
                                strGroup = "order by left(xzdq.dqid,6)";
                            }
                            if (hzfs == "xiang")
                            {
                                strSelect = " " + DbHelper._DM + ".dbo.fun_pub_getdqmc(left(xzdq.dqid,9)),";
                                strGroup = "order by left(xzdq.dqid,9)";
                            }
                            if (hzfs == "cun")
                            {
                                strSelect = " " + DbHelper._DM + ".dbo.fun_pub_getdqmc(left(xzdq.dqid,12)),";
                                strGroup = "order by left(xzdq.dqid,12)";
                            }
                            if (hzfs == "dw")
                            {
                                strSelect = " " + DbHelper._DM + ".dbo.fun_pub_getdwmc(dwdm.dwid),";
                                strGroup = "order by dwdm.dwid";
                            }
                            // As in the listing, xh restarts at 1 for each sjid, counting down
                            // from the newest cjrq. There is no GROUP BY, so every stored row
                            // matching strwhere comes back with all its columns.
                            strSql.Append(" select   " + strSelect + "  ROW_NUMBER() OVER (PARTITION BY jxgl.sjid ORDER BY jxgl.cjrq DESC) as xh,");
                            strSql.Append(" jxgl.* ");
                            // Stored rows reach their region through the facility: jxgl.yyid joins
                            // dwdm, and dwdm.dqid joins xzdq, whose yhid is filtered in strwhere.
                            strSql.Append(" from " + DbHelper._ET + ".dbo.sj_etbj_bb_jxgl jxgl inner join " + DbHelper._DM + ".dbo.dm_xtgl_dwdm dwdm on dwdm.dwid=jxgl.yyid and dwdm.zt=0  ");
                            strSql.Append(" inner join " + DbHelper._DM + ".dbo.dm_xtgl_xzdq  xzdq on xzdq.dqid=dwdm.dqid and xzdq.zt=0  ");
                            strSql.Append(" where 1=1 " + strwhere.ToString() + " " + strGroup);
                            ds = DbHelper.Query(strSql.ToString());
                            ds.Dispose();
                            _json.Append(JString.DataTableToDataGrid(ds.Tables[0]));
                            strCode = StatusCode._200;
                            strMsg = "数据查询成功！";

                        }

                    }
                    else
                    {
                        // Reached for any type other than the two handled values. strCode is not
                        // changed here.
                        strMsg = "数据获取失败，未指定查询类型！";
                    }
                }
            }
            catch (Exception ex)
            {
                // Any exception from parsing, type conversion or the database ends here. Only the
                // processed message is kept, and strCode is whatever it was when the error
                // occurred.
                strMsg = JString.ReplaceAll(ex.Message);
            }
            // Trailing commas are trimmed from the accumulated JSON before it is wrapped with the
            // status code and message under the key "data".
            return JString.CallBackCode(strCode, strMsg, "data", _json.ToString().TrimEnd(','));
        }
    }
}
