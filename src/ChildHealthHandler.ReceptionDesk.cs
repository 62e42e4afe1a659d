/*
 * Turns request parameters into SQL filter text, picks a table expression and column list by the
 * lx parameter, and fetches one page of rows through JImportData.JGetDataSet. Two filter builders
 * run side by side: sbs collects every filter for the main query, while sbs2 repeats only the
 * identity, date, zc and unit filters for the extra view merged into jzet_list. Paging and sort
 * values are read first into the class fields _pageCurrent, _pageSize, rowStart and rowEnd, which
 * every query call then uses. Some list types run two queries and merge their rows into one
 * DataSet, which is written into the shared _json builder and wrapped with strCode and strMsg by
 * JString.CallBackCode.
 */
using System;
using System.Linq;
using System.Web;
using System.Text;
using System.Data.SqlClient;
using System.Data;
using Newtonsoft.Json.Linq;
using JGeneral;
using JDBGeneral;
using DataModels;
using BusinessLogic;
using eroStandComm;
using AppYcf;
using System.Text.RegularExpressions;

namespace AppEtbj
{
    /// <summary>
    /// 接待台
    /// </summary>
    public partial class ChildHealthHandler
    {

        #region 以下全部为高危儿接待
        /// <summary>
        /// 查询高危儿
        /// </summary>
        /// <returns></returns>
        public string jzetListSearch()
        {
            // Any exception stops the rest of the method; its message goes into strMsg, and the
            // response is still built at the end from whatever _json holds by then.
            try
            {

                // The query runs only if the operator passes the browse check on sj_etbj_jbzl. If
                // the check fails, strCode and strMsg are filled through the ref arguments and
                // nothing is added to _json, so the caller gets that code with empty data.
                if (BusinessLogic.bLoginCzy.AppCheckOperator(currentOperator, "sj_etbj_jbzl", "browse", ref strCode, ref strMsg))
                {

                    // lx chooses the list type: which tables are joined, which columns come back
                    // and which extra filters are added. Each branch below tests one value of it.
                    string lx = requst["lx"];

                    #region 查询
                    string fields = string.Empty;
                    string table = string.Empty;
                    string where = string.Empty;

                    // ds is filled only by the optional second jzet_list query, ds2 only by the
                    // home-visit half of zkb_sf, and ds3 holds the rows that are returned.
                    DataSet ds = new DataSet();
                    DataSet ds2 = new DataSet();
                    // Defaults: newest birth date first (csrq desc), with patientid as the key
                    // column. Lists built on sj_et_xse replace both further down.
                    string fieldOrder = "desc";
                    string ziduan = "csrq";
                    string patientid = "patientid";
                    DataSet ds3 = new DataSet();
                    // When page is absent, _pageCurrent keeps whatever value the field already
                    // holds.
                    if (!string.IsNullOrEmpty(requst["page"]))
                    {
                        _pageCurrent = Convert.ToInt32(requst["page"]);
                    }
                    // Sorting is read only inside this block, so a sortOrder sent without pageSize
                    // is ignored.
                    if (!string.IsNullOrEmpty(requst["pageSize"]))
                    {
                        _pageSize = Convert.ToInt32(requst["pageSize"]);
                        // A pageSize of zero or below falls back to 1500 rows per page.
                        if (_pageSize < 1)
                        {
                            _pageSize = 1500;
                        }
                        // Both sort values are accepted only as a pair: the order must be asc or
                        // desc in any case, and the name must be made of word characters and dots.
                        // Otherwise the csrq desc default stays.
                        if (!string.IsNullOrEmpty(requst["sortOrder"]) && Regex.IsMatch(requst["sortOrder"], "^(?i)(asc|desc)$") && Regex.IsMatch(requst["sortName"] ?? "", @"^[\w.]+$"))
                        {
                            fieldOrder = requst["sortOrder"];
                            ziduan = requst["sortName"];
                        }
                    }
                    // The row window is 1-based and inclusive at both ends. If _pageCurrent is 0
                    // or below, rowStart and rowEnd keep their earlier field values.
                    if (_pageCurrent > 0)
                    {
                        // Example: page 3 with pageSize 20 gives rowStart (3-1)*20+1 = 41 and
                        // rowEnd 3*20 = 60.
                        rowStart = (_pageCurrent - 1) * _pageSize + 1;
                        rowEnd = _pageCurrent * _pageSize;
                    }

                    // Every filter begins with " and " and writes each literal quote as two
                    // quotes. New filters added to either builder must follow the same form so
                    // they join the existing clause text.
                    StringBuilder sbs = new StringBuilder();
                    StringBuilder sbs2 = new StringBuilder();




                    // The identity, card number and name filters are substring matches, with % on
                    // both sides of the escaped value.
                    if (!string.IsNullOrEmpty(requst["sfz_hm"]))
                    {
                        sbs.Append(" and sfz_hm like ''%" + EscapeSqlValue(requst["sfz_hm"]) + "%''");
                        sbs2.Append(" and sfz_hm like ''%" + EscapeSqlValue(requst["sfz_hm"]) + "%''");
                    }
                    if (!string.IsNullOrEmpty(requst["jzkh"]))
                    {
                        sbs.Append(" and jzkh like ''%" + EscapeSqlValue(requst["jzkh"]) + "%''");
                        sbs2.Append(" and jzkh like ''%" + EscapeSqlValue(requst["jzkh"]) + "%''");

                    }
                    if (!string.IsNullOrEmpty(requst["xm"]))
                    {
                        sbs.Append(" and xm like ''%" + EscapeSqlValue(requst["xm"]) + "%''");
                        sbs2.Append(" and xm like ''%" + EscapeSqlValue(requst["xm"]) + "%''");
                    }


                    // ghrq holds "start,end", and either part may be empty. A value with no comma
                    // gives a start date only.
                    if (!string.IsNullOrEmpty(requst["ghrq"]))
                    {
                        // Split is called again for each part. A missing second part leaves jsrq
                        // empty, so no upper bound is added.
                        string ksrq = requst["ghrq"].Split(',').Length > 0 ? requst["ghrq"].Split(',')[0] : "";
                        string jsrq = requst["ghrq"].Split(',').Length > 1 ? requst["ghrq"].Split(',')[1] : "";
                        if (!string.IsNullOrEmpty(ksrq))
                        {
                            // Both bounds are converted from GMT to local time and cut to the day.
                            // The start day is inclusive.
                            sbs.Append(" and ghrq>=''" + JString.GMTToLocal(ksrq).ToString("yyyy-MM-dd") + "''");
                            sbs2.Append(" and ghrq>=''" + JString.GMTToLocal(ksrq).ToString("yyyy-MM-dd") + "''");
                        }
                        if (!string.IsNullOrEmpty(jsrq))
                        {
                            // The upper bound is the day after the end date with a strict <, so a
                            // record at any time on the end day still matches. Example: end day D
                            // gives ghrq < D+1.
                            sbs.Append(" and ghrq<''" + JString.GMTToLocal(jsrq).AddDays(1).ToString("yyyy-MM-dd") + "''");
                            sbs2.Append(" and ghrq<''" + JString.GMTToLocal(jsrq).AddDays(1).ToString("yyyy-MM-dd") + "''");
                        }
                    }
                    // The literal 全部 means no zc filter. Any other value must match zc exactly.
                    if (!string.IsNullOrEmpty(requst["zc"]))
                    {
                        if (requst["zc"] != "全部")
                        {
                            sbs.Append(" and zc = ''" + EscapeSqlValue(requst["zc"]) + "''");
                            sbs2.Append(" and zc = ''" + EscapeSqlValue(requst["zc"]) + "''");
                        }

                    }

                    #region
                    // The main filter names the column as jbzl.dwid because several table
                    // expressions also join dm_xtgl_dwdm, which has its own dwid. sbs2 is only run
                    // against the view joined to the image table, so it uses the bare name.
                    if (!string.IsNullOrEmpty(requst["jdyyid"]))
                    {
                        sbs.Append(" and jbzl.dwid = ''" + EscapeSqlValue(requst["jdyyid"]) + "''  ");
                        sbs2.Append(" and dwid = ''" + EscapeSqlValue(requst["jdyyid"]) + "''   ");
                    }

                    // From here on, region filters go into sbs only, so the merged second
                    // jzet_list query is not limited by region.
                    string dqid = RegionBusiness.GetDqid(requst["dqid"]);
                    string dqlx = requst["dqlx"];

                    // The region is looked up for the current operator. When a model comes back,
                    // the prefix comes from the model's dqid; otherwise it comes from the dqid
                    // taken from the request.
                    AdminRegion model1 = BusinessLogic.RegionBusiness.GetModel(currentOperator.yhid, dqid);
                    if (model1 != null)
                    {
                        string shortid = JString.ShorDqid(model1.dqid);
                        // The prefix filter uses LIKE 'prefix%', so a shortid S matches every
                        // region code that starts with S. Any dqlx other than hkdz or jtzz adds no
                        // region filter.
                        switch (dqlx)
                        {
                            case "hkdz":
                                sbs.Append(" and hkdz_dqid like ''" + shortid + "%''");
                                break;
                            case "jtzz":
                                sbs.Append(" and jtzz_dqid like ''" + shortid + "%''");
                                break;
                            default:
                                break;

                        }
                    }
                    else
                    {
                        // When no region model is found, the filter falls on mq_hkdz_dqid instead,
                        // whatever dqlx holds.
                        string shortid = JString.ShorDqid(dqid);
                        sbs.Append(" and mq_hkdz_dqid like ''" + EscapeSqlValue(shortid) + "%''");
                    }


                    #endregion


                    // This first chain only sets fields, table and extra filters for each lx. Most
                    // of the queries run in the second chain that starts below.
                    if (lx == "jzet_list")
                    {
                        // The gwe filter is added only for jzet_list and yjdet_list, and only to
                        // sbs, so the merged view query ignores it.
                        if (!string.IsNullOrEmpty(requst["gwe"]))
                        {
                            if (requst["gwe"] != "全部")
                            {
                                sbs.Append(" and gwe = ''" + EscapeSqlValue(requst["gwe"]) + "''");
                            }

                        }
                        // The view already exposes the counters jtfscs, sfcs and jkjccs. The left
                        // join to sj_photo_img adds the photo URL as img without dropping children
                        // who have no photo.
                        fields = "patientid,gwezaid,zaid,ja,jbzl.grid, img.httpurl as img,xm,xb,jzkh,jzid,sfz_hm,nl,lxdh, csrq, hkdz_dqfhmc as hkdz, ghrq , ghksmc as ghks, ghys,jd,jtfscs,sfcs,jkjccs,gwe,gwys ";
                        // The photo join keeps only rows with img.zt=0 and dyb sj_fybj_grxx, keyed
                        // by patientid.
                        table = DbHelper._ET + ".dbo.vw_et_mzgzt_add jbzl  left join " + DbHelper._PH + ".dbo.sj_photo_img img  on img.dybid=jbzl.patientid and img.zt=0 and img.dyb=''sj_fybj_grxx'' ";
                    }
                    else if (lx == "yjdet_list")
                    {
                        if (!string.IsNullOrEmpty(requst["gwe"]))
                        {
                            if (requst["gwe"] != "全部")
                            {
                                sbs.Append(" and gwe = ''" + EscapeSqlValue(requst["gwe"]) + "''");
                            }

                        }
                        // jd is accepted both as the text 已建档 and as the flag 1, since either may
                        // be stored.
                        sbs.Append(" and (jd = ''已建档'' or jd=''1'')");
                        fields = "zcjl.zcjlid,patientid,ja,jbzl.grid,gwezaid,zaid,img.httpurl as img, xm,xb,jzkh,jzid,sfz_hm,nl,lxdh, csrq, hkdz_dqfhmc as hkdz, ghrq , ghksmc as ghks, ghys,jd,jtfscs,sfcs,jkjccs,gwe,gwys ";
                        table = DbHelper._ET + ".dbo.vw_et_mzgzt_add jbzl left join " + DbHelper._ET + ".dbo.sj_etbj_zcjl zcjl on zcjl.etid=jbzl.patientid and zcjl.zt=0   left join " + DbHelper._PH + ".dbo.sj_photo_img img  on img.dybid=jbzl.patientid and img.zt=0 and img.dyb=''sj_fybj_grxx''";
                    }
                    else if (lx == "dsfet_list")
                    {
                        // This list keeps only filed children (jd=1) whose child and base records
                        // both have zt=0.
                        sbs.Append(" and ( jbzl.jd=1) ");
                        sbs.Append(" and  xse.zt=0 and jbzl.zt=0 ");
                        // Each derived table numbers rows per gwezaid. sfjl joins only rowid 1,
                        // which is the follow-up with the latest sfrq, so yyrq in the output is
                        // the appointment from the latest follow-up.
                        table = @" " + DbHelper._ET + ".dbo.sj_et_xse xse     inner join " + DbHelper._ET + ".dbo.sj_etbj_jbzl jbzl on jbzl.etid=xse.etid  inner join (select row_number() over (PARTITION by gwezaid order by cjrq desc) as rowid,gwezaid,etid,zt from " + DbHelper._ET + ".dbo.sj_etbj_gweza where zt=0) as gweza on xse.etid=gweza.etid and gweza.zt=0  left join  (select row_number() over (PARTITION by gwezaid order by sfrq desc) as rowid,gwezaid,yyrq from " + DbHelper._ET + ".dbo.sj_etbj_gweza_sfjl where zt=0 ) as sfjl  on sfjl.gwezaid=gweza.gwezaid   and  sfjl.rowid=1      inner join " + DbHelper._DM + @".dbo.dm_xtgl_dwdm dwdm on jbzl.dwid = dwdm.dwid  and dwdm.zt=0 left join " + DbHelper._PH + ".dbo.sj_photo_img img  on img.dybid=jbzl.etid and img.zt=0 and img.dyb=''sj_fybj_grxx''";

                        // sfcs counts the live follow-ups of this gwezaid. gwys joins the live
                        // factor texts with ';' through FOR XML PATH, after removing the <gwys>
                        // tag text.
                        fields = @" xse.etid as patientid,xse.grid,jbzl.ja,gweza.gwezaid,img.httpurl as img,xse.xm,xse.sfz_hm,jbzl.nl,xse.lxdh,convert(varchar,xse.csrq,23) as csrq,xse.fq_xm,xse.lxdh_fq ,xse.mq_xm, xse.lxdh_mq, jbzl.sznl as sznl, sfjl.yyrq as yyrq,( select  count(sjid)  from   " + DbHelper._ET + ".dbo.sj_etbj_gweza_sfjl where gwezaid=gweza.gwezaid  and zt=0) as sfcs,isnull(xse.hkdz_dqfhmc,'''')+isnull(xse.hkdz_mx,'''') as hkdz, isnull(xse.jtzz_dqfhmc,'''')+isnull(xse.jtzz_mx,'''') as jtzz, ( select replace(gwys,''<gwys>'','''')+'';''  from   " + DbHelper._ET + ".dbo.sj_etbj_gweza_gwys where gwezaid=gweza.gwezaid  and zt=0 FOR XML PATH('''')) as gwys ,  convert(varchar,jbzl.jdrq,23) as jdrq,jbzl.jdys,jbzl.jdyy,(select COUNT(sjid) from " + DbHelper._ET + ".dbo.sj_et_jtfs jtfs where zt=0 and  etid=xse.etid ) as jtfscs,(select COUNT(tjid) from " + DbHelper._ET + ".dbo.sj_etbj_jkjc jkjc where zt = 0 and  etid = xse.etid) as jkjccs";
                        // These assignments replace any sortName taken from the request, so lists
                        // built on sj_et_xse always sort by jbzl.jdrq, and only the order
                        // direction from the request still applies.
                        ziduan = "jbzl.jdrq";
                        patientid = "xse.etid";
                    }
                    else if (lx == "djtfs_list")
                    {
                        sbs.Append(" and  xse.zt=0 and jbzl.zt=0 ");
                        // The derived jtfs table keeps only each child's home visit with the
                        // latest fsrq (rowid 1). Its yy_rq is shown as yyrq.
                        table = @" " + DbHelper._ET + ".dbo.sj_et_xse xse     inner join " + DbHelper._ET + ".dbo.sj_etbj_jbzl jbzl on jbzl.etid=xse.etid  left join  (select row_number() over (PARTITION by etid order by fsrq desc) as rowid,etid,yy_rq from " + DbHelper._ET + ".dbo.sj_et_jtfs where zt=0 ) as jtfs  on jtfs.etid=xse.etid  and  jtfs.rowid=1    inner join " + DbHelper._DM + ".dbo.dm_xtgl_dwdm dwdm on jbzl.dwid = dwdm.dwid  and dwdm.zt=0 left join " + DbHelper._PH + ".dbo.sj_photo_img img  on img.dybid=jbzl.etid and img.zt=0 and img.dyb=''sj_fybj_grxx''";


                        // gwezaid is returned as an empty string so the columns line up with the
                        // other lists. gwe is 是 when the child has at least one open (ja=0), live
                        // sj_etbj_gweza record, and 否 otherwise.
                        fields = @" xse.etid as patientid,xse.grid,jbzl.ja,'''' as gwezaid,img.httpurl as img,xse.xm,xse.sfz_hm,jbzl.nl,xse.lxdh,convert(varchar,xse.csrq,23) as csrq,xse.fq_xm,xse.lxdh_fq ,xse.mq_xm, xse.lxdh_mq, jtfs.yy_rq as yyrq, isnull(xse.hkdz_dqfhmc,'''')+isnull(xse.hkdz_mx,'''') as hkdz, isnull(xse.jtzz_dqfhmc,'''')+isnull(xse.jtzz_mx,'''') as jtzz, case when ( select count(gwezaid) from " + DbHelper._ET + ".dbo.sj_etbj_gweza where ja=0 and zt=0 and etid=xse.etid )>0  then ''是'' else ''否'' end as gwe, convert(varchar,jbzl.jdrq,23) as jdrq,jbzl.jdys,jbzl.jdyy,(select COUNT(sjid) from " + DbHelper._ET + ".dbo.sj_et_jtfs jtfs where zt=0 and  etid=xse.etid ) as jtfscs,(select COUNT(tjid) from " + DbHelper._ET + ".dbo.sj_etbj_jkjc jkjc where zt = 0 and  etid = xse.etid) as jkjccs";
                        ziduan = "jbzl.jdrq";
                        patientid = "xse.etid";
                    }
                    else if (lx == "xygwe_list")
                    {
                        sbs.Append(" and  xse.zt=0 and jbzl.zt=0 ");
                        // The inner joins to sj_etbj_gweza and sj_etbj_za_gwe (zae.zt=0) keep only
                        // children who have rows in both. Here sfjl picks the follow-up with the
                        // latest yyrq, not the latest sfrq.
                        table = @" " + DbHelper._ET + ".dbo.sj_et_xse xse    inner join " + DbHelper._ET + ".dbo.sj_etbj_jbzl jbzl on jbzl.etid=xse.etid inner join " + DbHelper._ET + ".dbo.sj_etbj_gweza gweza on xse.etid=gweza.etid  left join  (select row_number() over (PARTITION by gwezaid order by yyrq desc) as rowid,gwezaid,yyrq from " + DbHelper._ET + ".dbo.sj_etbj_gweza_sfjl  where zt=0 ) as sfjl  on sfjl.gwezaid=gweza.gwezaid  and  sfjl.rowid=1  inner join " + DbHelper._DM + ".dbo.dm_xtgl_dwdm dwdm on jbzl.dwid = dwdm.dwid   and dwdm.zt=0 inner join " + DbHelper._ET + ".dbo.sj_etbj_za_gwe zae on xse.etid = zae.etid and zae.zt=0 left join " + DbHelper._PH + ".dbo.sj_photo_img img  on img.dybid=jbzl.etid and img.zt=0 and img.dyb=''sj_fybj_grxx''";

                        // This list returns neither grid nor the visit and check counters, unlike
                        // dsfet_list.
                        fields = @" xse.etid as patientid,jbzl.ja,gweza.gwezaid,zae.zaid,img.httpurl as img,xse.xm,xse.sfz_hm,jbzl.nl,xse.lxdh,convert(varchar,xse.csrq,23) as csrq,xse.fq_xm,xse.lxdh_fq ,xse.mq_xm, xse.lxdh_mq, jbzl.sznl as sznl, sfjl.yyrq   as yyrq,isnull(xse.hkdz_dqfhmc,'''')+isnull(xse.hkdz_mx,'''') as hkdz, isnull(xse.jtzz_dqfhmc,'''')+isnull(xse.jtzz_mx,'''') as jtzz, ( select replace(gwys,''<gwys>'','''')+'';''  from   " + DbHelper._ET + ".dbo.sj_etbj_gweza_gwys where gwezaid=gweza.gwezaid and   zt=0 FOR XML PATH('''')) as gwys , case when ( select count(gwezaid) from " + DbHelper._ET + ".dbo.sj_etbj_gweza where ja=0 and zt=0 and etid=xse.etid )>0  then ''是'' else ''否'' end as gwe, convert(varchar,jbzl.jdrq,23) as jdrq,jbzl.jdys,jbzl.jdyy ";
                        ziduan = "jbzl.jdrq";
                        patientid = "xse.etid";
                    }
                    else if (lx == "zget_list")
                    {
                        sbs.Append(" and  xse.zt=0 and jbzl.zt=0 ");
                        // jkjc keeps each child's health check with the latest non-null yyrq. sfjl
                        // keeps each case's follow-up with the latest non-null yyrq. The unit join
                        // also needs dwdm.dwid to equal xse.gsdwid.
                        table = @" " + DbHelper._ET + ".dbo.sj_et_xse xse   left join (select row_number() over (PARTITION by etid order by yyrq desc) as rowid,etid,yyrq,sznl from  " + DbHelper._ET + ".dbo.sj_etbj_jkjc  where zt=0 and yyrq is not null) as jkjc    on xse.etid=jkjc.etid and jkjc.rowid=1 and xse.zt=0  inner join " + DbHelper._ET + ".dbo.sj_etbj_jbzl jbzl on jbzl.etid=xse.etid   left join " + DbHelper._ET + ".dbo.sj_etbj_gweza gweza on xse.etid=gweza.etid and gweza.zt=0  left join  (select row_number() over (PARTITION by gwezaid order by yyrq desc) as rowid,gwezaid,yyrq from " + DbHelper._ET + ".dbo.sj_etbj_gweza_sfjl where zt=0) as sfjl  on sfjl.gwezaid=gweza.gwezaid  and  sfjl.rowid=1 and sfjl.yyrq is not null  inner join " + DbHelper._DM + ".dbo.dm_xtgl_dwdm dwdm on jbzl.dwid = dwdm.dwid  and dwdm.dwid=xse.gsdwid and dwdm.zt=0 left join " + DbHelper._PH + ".dbo.sj_photo_img img  on img.dybid=jbzl.etid and img.zt=0 and img.dyb=''sj_fybj_grxx''";


                        // yyrq takes jkjc.yyrq when there is no follow-up date, and otherwise the
                        // later of the two dates. sfcs adds the follow-up count and the
                        // health-check count.
                        fields = @" xse.etid as patientid,xse.grid,jbzl.ja,gweza.gwezaid,img.httpurl as img,xse.xm,xse.xb,xse.sfz_hm,jbzl.nl,xse.lxdh,convert(varchar,xse.csrq,23) as csrq,xse.fq_xm,xse.lxdh_fq ,xse.mq_xm, xse.lxdh_mq, jkjc.sznl as sznl,case when sfjl.yyrq is null  then  jkjc.yyrq  when  sfjl.yyrq is not null     and jkjc.yyrq >sfjl.yyrq then jkjc.yyrq when   sfjl.yyrq is not null  and  jkjc.yyrq <sfjl.yyrq  then sfjl.yyrq  end as yyrq,( select  count(sjid)  from   " + DbHelper._ET + ".dbo.sj_etbj_gweza_sfjl where gwezaid=gweza.gwezaid  and zt=0)+( select  count(tjid)  from   " + DbHelper._ET + ".dbo.sj_etbj_jkjc where etid=xse.etid  and zt=0) as sfcs,isnull(xse.hkdz_dqfhmc,'''')+isnull(xse.hkdz_mx,'''') as hkdz, isnull(xse.jtzz_dqfhmc,'''')+isnull(xse.jtzz_mx,'''') as jtzz, ( select replace(gwys,''<gwys>'','''')+'';''  from   " + DbHelper._ET + ".dbo.sj_etbj_gweza_gwys where gwezaid=gweza.gwezaid  and zt=0 FOR XML PATH('''')) as gwys , case when ( select count(gwezaid) from " + DbHelper._ET + ".dbo.sj_etbj_gweza where ja=0 and zt=0 and etid=xse.etid )>0  then ''是'' else ''否'' end as gwe, convert(varchar,jbzl.jdrq,23) as jdrq,jbzl.jdys,jbzl.jdyy,(select COUNT(sjid) from " + DbHelper._ET + ".dbo.sj_et_jtfs jtfs where zt=0 and  etid=xse.etid ) as jtfscs,(select COUNT(tjid) from " + DbHelper._ET + ".dbo.sj_etbj_jkjc jkjc where zt = 0 and  etid = xse.etid) as jkjccs";
                        ziduan = "jbzl.jdrq";
                        patientid = "xse.etid";

                    }
                    else if (lx == "zzgl_list")
                    {
                        sbs.Append(" and  xse.zt=0 and jbzl.zt=0 ");
                        // Only children with a transfer record (sj_etbj_gweza_zzd) appear. The
                        // unit join has no zt condition here.
                        table = @" " + DbHelper._ET + ".dbo.sj_et_xse xse  inner join " + DbHelper._ET + ".dbo.sj_etbj_jbzl jbzl on jbzl.etid=xse.etid inner join " + DbHelper._ET + ".dbo.sj_etbj_gweza gweza on jbzl.etid=gweza.etid  inner join " + DbHelper._ET + ".dbo.sj_etbj_gweza_zzd  zzd on zzd.gwezaid=gweza.gwezaid   inner join " + DbHelper._DM + ".dbo.dm_xtgl_dwdm dwdm on jbzl.dwid = dwdm.dwid  left join " + DbHelper._PH + ".dbo.sj_photo_img img  on img.dybid=jbzl.etid and img.zt=0 and img.dyb=''sj_fybj_grxx''";


                        fields = @" xse.etid  as patientid,xse.grid,zzd.sjid,gweza.gwezaid,dwdm.dwid,img.httpurl as img, xse.xm,xse.xb,convert(varchar,xse.csrq,23) as csrq, xse.lxdh,convert(varchar,gweza.jdrq,23)as jdrq,gweza.ly,gweza.jddwmc as ladw,gweza.dqgljgmc as gljg, ( select replace(gwys,''<gwys>'','''')+'';''  from   " + DbHelper._ET + ".dbo.sj_etbj_gweza_gwys where gwezaid=gweza.gwezaid  and zt=0 FOR XML PATH('''')) as gwys , zzd.zr_jgid, gweza.zhg as zg, case when  gweza.ja=0 then ''未结案''  when  gweza.ja=1 then ''已结案'' end as ja, convert(varchar,zzd.zcrq,23) as zcsj,zzd.zc_gljgmc as zcdw, case when zzd.zr_qr=0 then ''否'' when zzd.zr_qr=1 then ''是'' end as sh,convert(varchar,zzd.zr_shsj,23) as shsj, case when  zzd.zr_qr=1 then  zzd.zr_jgmc else '''' end as shdw,  case when zzd.zr_js=0 then ''否'' when zzd.zr_js=1 then ''是'' end as jz,convert(varchar,zzd.zr_jsrq,23) as jzsj,  case when zzd.zh=0 then ''否'' when zzd.zh=1 then ''是'' end as zh,convert(varchar,zzd.zh_rq,23) as zhsj,case when zzd.zzdja=0 then ''否'' when zzd.zzdja=1 then ''是'' end as zzgljs, gweza.clcs, isnull(xse.hkdz_dqfhmc,'''')+isnull(xse.hkdz_mx,'''') as hkdz, isnull(xse.jtzz_dqfhmc,'''')+isnull(xse.jtzz_mx,'''') as jtzz";

                        ziduan = "jbzl.jdrq";
                        patientid = "xse.etid";

                    }

                    else if (lx == "zkb_djz")
                    {
                        // The undone-check list keeps filed cases that are still open and have no
                        // live health-check record.
                        sbs.Append(" and (jd = ''已建档'' or jd=''1'') and (ja = ''未结案'' or ja=''0'')");
                        // The correlated count uses jbzl.patientid, the view's child id.
                        sbs.Append(" and (select count(*) from " + DbHelper._ET + ".dbo.sj_etbj_jkjc where etid=jbzl.patientid and zt=0)=0 ");
                        fields = "zcjl.zcjlid,patientid,gwezaid,zaid,jbzl.grid,ja, img.httpurl as img,xm,xb,jzkh,jzid,sfz_hm,nl,lxdh, csrq, hkdz_dqfhmc as hkdz, ghrq , ghksmc as ghks, ghys,jd,jtfscs,sfcs,jkjccs,gwe,gwys ";
                        table = DbHelper._ET + ".dbo.vw_et_mzgzt_add jbzl left join " + DbHelper._ET + ".dbo.sj_etbj_zcjl zcjl on zcjl.etid=jbzl.patientid and zcjl.zt=0   left join " + DbHelper._PH + ".dbo.sj_photo_img img  on img.dybid=jbzl.patientid and img.zt=0 and img.dyb=''sj_fybj_grxx''";
                        // No branch of the second chain matches zkb_djz, so its final else runs
                        // the same query again with the same arguments and overwrites ds3.
                        ds3 = JDBGeneral.JImportData.JGetDataSet(patientid, table, fields, rowStart, rowEnd, ziduan, fieldOrder, sbs.ToString());

                    }
                    else if (lx == "zkb_yjz")
                    {
                        sbs.Append(" and (jd = ''已建档'' or jd=''1'')  ");
                        // The done-check list keeps filed cases with at least one live health
                        // check, whether or not the case is closed.
                        sbs.Append(" and (select count(*) from " + DbHelper._ET + ".dbo.sj_etbj_jkjc where etid=jbzl.patientid and zt=0)>0 ");
                        fields = " zcjl.zcjlid,patientid,gwezaid,zaid,jbzl.grid,ja, img.httpurl as img,xm,xb,jzkh,jzid,sfz_hm,nl,lxdh, csrq, hkdz_dqfhmc as hkdz, ghrq , ghksmc as ghks, ghys,jd,jtfscs,sfcs,jkjccs,gwe,gwys ";
                        table = DbHelper._ET + ".dbo.vw_et_mzgzt_add jbzl left join " + DbHelper._ET + ".dbo.sj_etbj_zcjl zcjl on zcjl.etid=jbzl.patientid and zcjl.zt=0   left join " + DbHelper._PH + ".dbo.sj_photo_img img  on img.dybid=jbzl.patientid and img.zt=0 and img.dyb=''sj_fybj_grxx''";
                        ds3 = JDBGeneral.JImportData.JGetDataSet(patientid, table, fields, rowStart, rowEnd, ziduan, fieldOrder, sbs.ToString());
                    }

                    // Second chain: adds the remaining per-list filters and runs each query.
                    // jzet_list, yjdet_list, zkb_djz, zkb_yjz and any other lx reach the final
                    // else.
                    if (lx == "zzgl_list")
                    {
                        // For zzgl_list, the clause from zzglWhere() is used instead of sbs, so
                        // none of the request filters built above apply.
                        ds3 = JDBGeneral.JImportData.JGetDataSet(patientid, table, fields, rowStart, rowEnd, ziduan, fieldOrder, zzglWhere());

                    }
                    else if (lx == "dsfet_list")
                    {
                        // Keeps a case if it has no live follow-up, or if the latest follow-up by
                        // sfrq has a non-null yyrq. Because AND binds tighter than OR, the next
                        // condition applies only to the second option.
                        sbs.Append(" and ((select count(*) from " + DbHelper._ET + ".dbo.sj_etbj_gweza_sfjl where zt=0 and gwezaid=gweza.gwezaid  )=0");
                        sbs.Append(" or ((select top 1 yyrq from " + DbHelper._ET + ".dbo.sj_etbj_gweza_sfjl where zt=0 and gwezaid=gweza.gwezaid  order by sfrq desc) is not null)");
                        // Style 120 cut to 10 characters compares dates by day only. The case
                        // stays when the appointed day of the latest follow-up equals no
                        // follow-up's sfrq day. Example: an appointment on day D with follow-ups
                        // only on earlier days is kept.
                        sbs.Append("  and (select top 1  convert(varchar(10),yyrq ,120) from " + DbHelper._ET + ".dbo.sj_etbj_gweza_sfjl where zt=0 and gwezaid=gweza.gwezaid  order by sfrq desc) not in (select  convert(varchar(10),sfrq ,120)  from " + DbHelper._ET + ".dbo.sj_etbj_gweza_sfjl where zt=0 and gwezaid=gweza.gwezaid ) )");

                        ds3 = JDBGeneral.JImportData.JGetDataSet(patientid, table, fields, rowStart, rowEnd, ziduan, fieldOrder, sbs.ToString());

                    }
                    else if (lx == "djtfs_list")
                    {
                        // Same rule as dsfet_list, but applied to home visits: yy_rq is the
                        // appointed day and fsrq the visit day, ordered by fsrq.
                        sbs.Append(" and ((select count(*) from  " + DbHelper._ET + ".dbo.sj_et_jtfs where zt=0 and etid=xse.etid  )=0 ");
                        sbs.Append(" or ((select top 1 yy_rq from  " + DbHelper._ET + ".dbo.sj_et_jtfs where zt=0 and etid=xse.etid  order by fsrq desc) is not null)");
                        sbs.Append(" and (select top 1  convert(varchar(10),yy_rq ,120) from  " + DbHelper._ET + ".dbo.sj_et_jtfs where zt=0 and etid=xse.etid  order by fsrq desc) not in (select  convert(varchar(10),fsrq ,120)  from  " + DbHelper._ET + ".dbo.sj_et_jtfs where zt=0 and etid=xse.etid ) )");

                        ds3 = JDBGeneral.JImportData.JGetDataSet(patientid, table, fields, rowStart, rowEnd, ziduan, fieldOrder, sbs.ToString());

                    }
                    else if (lx == "zget_list")
                    {
                        // Besides filed status, the child must be under 7 by nl, and ja and zc
                        // must each be null or different from 1.
                        sbs.Append(" and jbzl.jd=1  and jbzl.nl<7  and (jbzl.ja is null or jbzl.ja!=1) and (jbzl.zc is null or jbzl.zc!=1)");
                        ds3 = JDBGeneral.JImportData.JGetDataSet(patientid, table, fields, rowStart, rowEnd, ziduan, fieldOrder, sbs.ToString());

                    }
                    else if (lx == "xygwe_list")
                    {
                        // xygwe_list adds nothing beyond the joins and the shared filters.
                        ds3 = JDBGeneral.JImportData.JGetDataSet(patientid, table, fields, rowStart, rowEnd, ziduan, fieldOrder, sbs.ToString());
                    }
                    else if (lx == "zkb_sf")
                    {
                        // Both halves keep live records, as djtfs_list does; sbs3 adds the
                        // follow-up half's filed-only filter of dsfet_list, and sbs4 stays empty.
                        sbs.Append(" and  xse.zt=0 and jbzl.zt=0 ");
                        // sbs3 is applied only to the follow-up query. Both halves still share
                        // sbs, including the region and unit filters.
                        StringBuilder sbs3 = new System.Text.StringBuilder();
                        sbs3.Append(" and ( jbzl.jd=1) ");

                        table = @" " + DbHelper._ET + ".dbo.sj_et_xse xse     inner join " + DbHelper._ET + ".dbo.sj_etbj_jbzl jbzl on jbzl.etid=xse.etid  inner join (select row_number() over (PARTITION by gwezaid order by cjrq desc) as rowid,gwezaid,etid,zt from " + DbHelper._ET + ".dbo.sj_etbj_gweza where zt=0) as gweza on xse.etid=gweza.etid and gweza.zt=0  left join  (select row_number() over (PARTITION by gwezaid order by sfrq desc) as rowid,gwezaid,yyrq from " + DbHelper._ET + ".dbo.sj_etbj_gweza_sfjl where zt=0 ) as sfjl  on sfjl.gwezaid=gweza.gwezaid   and  sfjl.rowid=1      inner join " + DbHelper._DM + ".dbo.dm_xtgl_dwdm dwdm on jbzl.dwid = dwdm.dwid  and dwdm.zt=0 left join " + DbHelper._PH + ".dbo.sj_photo_img img  on img.dybid=jbzl.etid and img.zt=0 and img.dyb=''sj_fybj_grxx''";


                        fields = @" xse.etid as patientid,xse.grid,jbzl.ja,''高危儿随访'' as sflx,'''' as sjid,  gweza.gwezaid,img.httpurl as img,xse.xm,xse.sfz_hm,jbzl.nl,xse.lxdh,convert(varchar,xse.csrq,23) as csrq,xse.fq_xm,xse.lxdh_fq ,xse.mq_xm, xse.lxdh_mq, jbzl.sznl as sznl, sfjl.yyrq as yyrq,( select  count(sjid)  from   " + DbHelper._ET + ".dbo.sj_etbj_gweza_sfjl where gwezaid=gweza.gwezaid  and zt=0) as sfcs,isnull(xse.hkdz_dqfhmc,'''')+isnull(xse.hkdz_mx,'''') as hkdz, isnull(xse.jtzz_dqfhmc,'''')+isnull(xse.jtzz_mx,'''') as jtzz, ( select replace(gwys,''<gwys>'','''')+'';''  from   " + DbHelper._ET + ".dbo.sj_etbj_gweza_gwys where gwezaid=gweza.gwezaid  and zt=0 FOR XML PATH('''')) as gwys ,  convert(varchar,jbzl.jdrq,23) as jdrq,jbzl.jdys,jbzl.jdyy,(select COUNT(sjid) from " + DbHelper._ET + ".dbo.sj_et_jtfs jtfs where zt=0 and  etid=xse.etid ) as jtfscs,(select COUNT(tjid) from " + DbHelper._ET + ".dbo.sj_etbj_jkjc jkjc where zt = 0 and  etid = xse.etid) as jkjccs";
                        ziduan = "jbzl.jdrq";
                        patientid = "xse.etid";
                        // The first half tags its rows sflx 高危儿随访 and leaves sjid empty. The
                        // second half tags them 家庭访视 and fills sjid while leaving gwezaid empty,
                        // so both can share one grid.
                        ds3 = JDBGeneral.JImportData.JGetDataSet(patientid, table, fields, rowStart, rowEnd, ziduan, fieldOrder, sbs.ToString() + sbs3.ToString());

                        #region 家庭随访
                        StringBuilder sbs4 = new System.Text.StringBuilder();


                        // This table expression is the one used by djtfs_list, plus sjid from the
                        // latest home visit so each row can point to it.
                        string table2 = @" " + DbHelper._ET + ".dbo.sj_et_xse xse     inner join " + DbHelper._ET + ".dbo.sj_etbj_jbzl jbzl on jbzl.etid=xse.etid  left join  (select row_number() over (PARTITION by etid order by fsrq desc) as rowid,etid,sjid,yy_rq from " + DbHelper._ET + ".dbo.sj_et_jtfs where zt=0 ) as jtfs  on jtfs.etid=xse.etid  and  jtfs.rowid=1    inner join " + DbHelper._DM + ".dbo.dm_xtgl_dwdm dwdm on jbzl.dwid = dwdm.dwid  and dwdm.zt=0 left join " + DbHelper._PH + ".dbo.sj_photo_img img  on img.dybid=jbzl.etid and img.zt=0 and img.dyb=''sj_fybj_grxx''";

                        // The column list matches the first half's column names in the shared
                        // columns, so the merge below lines rows up by name.
                        string fields2 = @" xse.etid as patientid,xse.grid,jbzl.ja,''家庭访视'' as sflx,jtfs.sjid as sjid,'''' as gwezaid,img.httpurl as img,xse.xm,xse.sfz_hm,jbzl.nl,xse.lxdh,convert(varchar,xse.csrq,23) as csrq,xse.fq_xm,xse.lxdh_fq ,xse.mq_xm, xse.lxdh_mq, jtfs.yy_rq as yyrq, isnull(xse.hkdz_dqfhmc,'''')+isnull(xse.hkdz_mx,'''') as hkdz, isnull(xse.jtzz_dqfhmc,'''')+isnull(xse.jtzz_mx,'''') as jtzz, case when ( select count(gwezaid) from " + DbHelper._ET + ".dbo.sj_etbj_gweza where ja=0 and zt=0 and etid=xse.etid )>0  then ''是'' else ''否'' end as gwe, convert(varchar,jbzl.jdrq,23) as jdrq,jbzl.jdys,jbzl.jdyy,(select COUNT(sjid) from " + DbHelper._ET + ".dbo.sj_et_jtfs jtfs where zt=0 and  etid=xse.etid ) as jtfscs,(select COUNT(tjid) from " + DbHelper._ET + ".dbo.sj_etbj_jkjc jkjc where zt = 0 and  etid = xse.etid) as jkjccs";
                        string ziduan2 = "jbzl.jdrq";
                        string patientid2 = "xse.etid";
                        // Both halves use the same rowStart and rowEnd, so one page can hold up to
                        // twice pageSize rows. With pageSize 20 that is up to 40.
                        ds2 = JDBGeneral.JImportData.JGetDataSet(patientid2, table2, fields2, rowStart, rowEnd, ziduan2, fieldOrder, sbs.ToString() + sbs4.ToString());

                        // The home-visit rows are merged into ds3, which is the set that gets
                        // returned.
                        ds3.Merge(ds2);
                        #endregion
                    }
                    else
                    {
                        // Default path: the query uses sbs with whatever table and fields the
                        // first chain chose.
                        ds3 = JDBGeneral.JImportData.JGetDataSet(patientid, table, fields, rowStart, rowEnd, ziduan, fieldOrder, sbs.ToString());

                    }
                    // ds3 is still read afterwards by Merge and DataSetToDataGrid.
                    ds3.Dispose();

                    #region  2020/08/19
                    // For jzet_list only, system setting 302003 for the current operator can add
                    // rows from a second view.
                    if (lx == "jzet_list")
                    {
                        // When the setting is missing (null), no extra query runs.
                        SystemSetting m = BusinessLogic.bDmxtglxtsz.GetModel("302003", currentOperator.yhid);
                        if (m != null)
                        {
                            // Only the exact strings True and true turn the extra query on. Other
                            // spellings leave it off.
                            if (m.dqz == "True" || m.dqz == "true")
                            {
                                table = DbHelper._ET + ".dbo.vw_et_mzgzt_hs jbzl  left join " + DbHelper._PH + ".dbo.sj_photo_img img  on img.dybid=jbzl.patientid and img.zt=0 and img.dyb=''sj_fybj_grxx'' ";
                                fields = "patientid,gwezaid,zaid,ja,jbzl.grid, img.httpurl as img,xm,xb,jzkh,jzid,sfz_hm,nl,lxdh, csrq, hkdz_dqfhmc as hkdz, ghrq , ghksmc as ghks, ghys,jd,jtfscs,sfcs,jkjccs,gwe,gwys ";

                                // This query uses sbs2, so only the identity, date, zc and unit
                                // filters apply. The region and gwe filters are not applied to
                                // these rows.
                                ds = JDBGeneral.JImportData.JGetDataSet(patientid, table, fields, rowStart, rowEnd, ziduan, fieldOrder, sbs2.ToString());
                                ds.Dispose();


                                // The view's rows are merged into ds3 with the same column list,
                                // using the same row window as the main query.
                                ds3.Merge(ds);
                            }
                        }

                    }
                    #endregion
                    // The result is appended to the shared _json builder, so whatever _json
                    // already holds comes before this grid in the response.
                    _json.Append(JGeneral.JString.DataSetToDataGrid(ds3));
                    strCode = StatusCode._200;
                    strMsg = "数据获取成功";
                    #endregion

                }
            }
            catch (Exception ex)
            {
                // On an exception, strCode keeps whatever value it had before the error, and only
                // the message text changes.
                strMsg = JString.ReplaceAll(ex.Message.ToString());
            }
            // Trailing commas are trimmed from the collected JSON before it is wrapped as the data
            // part of the reply with strCode and strMsg.
            return JString.CallBackCode(strCode, strMsg, "data", _json.ToString().TrimEnd(','));
        }

        #endregion


    }
}
