/*
 * Serves child-health list, duplicate-check and report requests, plus one bulk update, all through
 * the partial class's shared request state. Each public method first checks the operator's
 * permission with bLoginCzy.AppCheckOperator. It then builds SQL text from the requst values, runs
 * it through DbHelper or JImportData.JGetDataSet, and wraps the result with JString.CallBackCode.
 * The paged methods write the shared fields _pageCurrent, _pageSize, rowStart and rowEnd and
 * append their grid JSON to the shared _json buffer. strCode and strMsg carry the status out of
 * both the permission check and any caught exception. SqlText, SqlSortName and SqlSortOrder at the
 * end escape quotes and limit the sort input before either reaches the SQL text.
 */
using System;
using System.Web;
using System.Text;
using System.Text.RegularExpressions;
using System.Data;
using System.Collections;
using Newtonsoft.Json.Linq;
using Newtonsoft.Json;
using DataModels;
using BusinessLogic;
using JGeneral;
using JDBGeneral;

namespace AppEtbj
{
    public partial class ChildHealthHandler
    {
        /// <summary>
        /// 建档儿童列表及持卡儿童列表
        /// </summary>
        /// <returns></returns>
        public string GetAssessmentLists()
        {
        
        // Two result sets come back under "jdList" and "fxList"; if the permission check fails
        // neither is added and the data part is the empty object "{}".
        JObject jobject = new JObject();
           
            try
            {
                // When the check returns false nothing is queried, and the response carries
                // whatever strCode and strMsg values the check left behind.
                if (bLoginCzy.AppCheckOperator(currentOperator, "sj_et_xse", "browse", ref strCode, ref strMsg))
                {
                    // screen filters the archived-children query on jbzl.jdrq and screen2 filters
                    // the card-holder query on kxx.fkrq, so the same request dates limit each list
                    // by its own date column.
                    StringBuilder screen = new StringBuilder();
                    StringBuilder screen2 = new StringBuilder();
                    if (!string.IsNullOrEmpty(requst["rq1"]))
                    {
                        screen.Append(" and jbzl.jdrq>='" + JString.GMTToLocal(requst["rq1"]).ToString("yyyy-MM-dd") + "'");
                        screen2.Append(" and kxx.fkrq>='" + JString.GMTToLocal(requst["rq1"]).ToString("yyyy-MM-dd") + "'");
                    }
                    if (!string.IsNullOrEmpty(requst["rq2"]))
                    {
                        // The end date is made inclusive by adding one day and using <, so for a
                        // chosen end day D every record before the start of D+1 matches, whatever
                        // its time of day.
                        screen.Append(" and  jbzl.jdrq<'" + JString.GMTToLocal(requst["rq2"]).AddDays(1).ToString("yyyy-MM-dd") + "'");
                        screen2.Append(" and  kxx.fkrq<'" + JString.GMTToLocal(requst["rq2"]).AddDays(1).ToString("yyyy-MM-dd") + "'");

                    }
                    if (!string.IsNullOrEmpty(requst["fwdwid"])) //建档单位
                    {
                        // fwdwid narrows both lists by jbzl.jdyyid; SqlText doubles any quote in
                        // it before it is wrapped in single quotes.
                        screen.Append(" and jbzl.jdyyid = '" + SqlText(requst["fwdwid"]) + "'");
                        screen2.Append(" and jbzl.jdyyid = '" + SqlText(requst["fwdwid"]) + "'");
                    }

                    StringBuilder sb_etwdj = new StringBuilder();//建档儿童
                    StringBuilder sb_etdj = new StringBuilder();//持卡儿童
                    // The archived list requires jbzl.jd=1 and takes only the first 100 matching
                    // rows; with no ORDER BY, which 100 come back is left to the database when
                    // more match.
                    sb_etwdj.Append("select top 100 jbzl.jdrq,jbzl.jdyy,jbzl.jdys,jbzl.kh,xse.*");
                    sb_etwdj.Append(" from  "+DbHelper._ET+".dbo.sj_et_xse xse inner join "+DbHelper._ET+".dbo.sj_etbj_jbzl jbzl on xse.etid=jbzl.etid and jbzl.zt=0 " +
                        "and xse.zt=0    and jbzl.jd=1 where 1=1 "+screen.ToString()+" ");

                    // The card-holder list needs a live sj_ty_kxx row matched on grid and does not
                    // require jbzl.jd=1; a child with several live card rows or several live jbzl
                    // rows appears once per combination, within the same 100-row cap.
                    sb_etdj.Append("select  top 100 xse.*,kxx.kh,kxx.fkrq,kxx.fkdwmc ");
                    sb_etdj.Append("  from  " + DbHelper._ET+".dbo.sj_et_xse xse inner join "+DbHelper._ET+".dbo.sj_etbj_jbzl jbzl on xse.etid=jbzl.etid and jbzl.zt=0 " +
                       " inner join "+DbHelper._ET+".dbo.sj_ty_kxx kxx on xse.grid=kxx.grid and kxx.zt=0 and xse.zt=0  where 1=1 " + screen2.ToString() + "");

                    //建档儿童
                    JArray jdList = DbHelper.QueryArr(sb_etwdj.ToString());
                    //持卡儿童
                    JArray fxList = DbHelper.QueryArr(sb_etdj.ToString());

                    jobject.Add("jdList", jdList);
                    jobject.Add("fxList", fxList);
                    strCode = StatusCode._200;
                    strMsg = "数据获取成功";
                }
            }

            catch (Exception ex)
            {
                // Only the exception message is kept; strCode is not set here, so the response
                // carries whatever code it already held.
                strMsg = JString.ReplaceAll(ex.Message.ToString());
            }
            return JString.CallBackCode(strCode, strMsg, "data", jobject.ToString());
        }




        /// <summary>
        /// 出现身份证号码相同
        /// </summary>
        /// <returns></returns>
        public string GetDuplicateIdNumbers()
        {

            // Lists children whose sfz_hm value occurs on more than one sj_et_xse row, paged by
            // JGetDataSet on xse.etid.
            try
            {
                if (bLoginCzy.AppCheckOperator(currentOperator, "sj_et_xse", "browse", ref strCode, ref strMsg))//验证操作权限
                {
                    string fields = string.Empty;//字段名称
                    string tables = string.Empty;//表
                    string sortOrder = "desc";
                    string sortName = "xse.csrq";
                    string pKey = "xse.etid";
                    DataSet ds = new DataSet();
                    
                    StringBuilder screen = new StringBuilder();//初始化一次即可
                    if (!string.IsNullOrEmpty(requst["page"]))
                    {
                        // Convert.ToInt32 throws on non-numeric text; the catch below turns that
                        // into the returned message.
                        _pageCurrent = Convert.ToInt32(requst["page"]);
                    }
                    if (!string.IsNullOrEmpty(requst["pageSize"]))
                    {
                        _pageSize = Convert.ToInt32(requst["pageSize"]);
                        // A pageSize below 1 falls back to 1500. Sort inputs are read only when
                        // pageSize is present, so without it the order stays xse.csrq desc.
                        if (_pageSize < 1) { _pageSize = 1500; }
                        if (!string.IsNullOrEmpty(requst["sortOrder"]))
                        {
                            sortOrder = SqlSortOrder(requst["sortOrder"], sortOrder);
                            sortName = SqlSortName(requst["sortName"], sortName);
                        }
                    }
                    if (_pageCurrent > 0)
                    {
                        // Example: page=3 with pageSize=20 gives rowStart 41 and rowEnd 60. If
                        // _pageCurrent is not above zero, rowStart and rowEnd keep the values the
                        // shared fields already held.
                        rowStart = (_pageCurrent - 1) * _pageSize + 1;
                        rowEnd = _pageCurrent * _pageSize;
                    }

                    string dqid = requst["dqid"];//地区

                    if (!string.IsNullOrEmpty(dqid))
                    {
                        // The region id is normalised by RegionBusiness.GetDqid and looked up for
                        // the current user; if GetModel returns null the region filter is dropped
                        // rather than matching nothing.
                        dqid = RegionBusiness.GetDqid(requst["dqid"]);

                        AdminRegion model_dq = RegionBusiness.GetModel(currentOperator.yhid, dqid);


                        if (model_dq!=null)
                        {
                            string screen_id = JString.ShorDqid(model_dq.dqid);
                            // Every filter sent to JGetDataSet in this class uses doubled quotes
                            // and a second SqlText pass, while GetAssessmentLists and
                            // GetHealthCheckReport run their SQL directly with single quotes and
                            // one pass; fragments must not be moved between the two styles. The
                            // LIKE matches every gsd_dqid that begins with the prefix
                            // JString.ShorDqid returns.
                            screen.Append(" and xse.gsd_dqid like ''" + screen_id + "%''");
                        }
                       
                    }


                    if (!string.IsNullOrEmpty(requst["rq1"]))
                    {
                        // The birth-date window uses the same inclusive end-day rule as above,
                        // applied to xse.csrq.
                        screen.Append(" and xse.csrq>=''" + JString.GMTToLocal(requst["rq1"]).ToString("yyyy-MM-dd") + "''");
                    }
                    if (!string.IsNullOrEmpty(requst["rq2"]))
                    {
                        screen.Append(" and xse.csrq<''" + JString.GMTToLocal(requst["rq2"]).AddDays(1).ToString("yyyy-MM-dd") + "''");

                    }
                    if (!string.IsNullOrEmpty(requst["xm"]))
                    {
                        // Example of the double escaping: a'b becomes a''b after the first SqlText
                        // and a''''b after the second.
                        screen.Append(" and xse.xm=''" + SqlText(SqlText(requst["xm"])) + "''");
                    }
                    if (!string.IsNullOrEmpty(requst["mq_xm"]))
                    {
                        screen.Append(" and xse.mq_xm=''" + SqlText(SqlText(requst["mq_xm"])) + "''");
                    }

                    if (!string.IsNullOrEmpty(requst["sfz_hm"]))
                    {
                        screen.Append(" and xse.sfz_hm=''" + SqlText(SqlText(requst["sfz_hm"])) + "''");
                    }
                  

                    // The subquery counts sfz_hm over all sj_et_xse rows whatever their zt.
                    // Because IN never matches null, children without an ID number are not listed
                    // even though many of them share a null value.
                    screen.Append( " and sfz_hm IN (SELECT sfz_hm FROM "+DbHelper._ET+".dbo.sj_et_xse  GROUP BY sfz_hm HAVING COUNT(*) > 1 )");

                    // Left joins keep children without a live jbqk or jbzl row, in which case kh
                    // comes back null.
                    tables = " "+DbHelper._ET+".dbo.sj_et_xse xse " +
                    "    left join "+DbHelper._ET+".dbo.sj_et_xse_jbqk jbqk on jbqk.etid=xse.etid and jbqk.zt=0 " +
                    "left  join "+DbHelper._ET+".dbo.sj_etbj_jbzl jbzl on jbzl.etid=xse.etid and jbzl.zt=0";
                    fields = " xse.*,jbzl.kh ";

                    ds = JImportData.JGetDataSet(pKey, tables, fields, rowStart, rowEnd, sortName,sortOrder, screen.ToString());
                    ds.Dispose();
                   
                    
                  
                        // _json is the shared buffer; the trailing comma is trimmed from its end
                        // when the response is built.
                        _json.Append((JString.DataSetToDataGrid(ds)));
                    

                    strCode = StatusCode._200;
                    strMsg = "数据获取成功";
                }
            }
            catch (Exception ex)
            {
                strMsg = JString.ReplaceAll(ex.Message.ToString());
            }
            return JString.CallBackCode(strCode, strMsg, "data", _json.ToString().TrimEnd(','));
        }


        /// <summary>
        /// 基线身份证号码补充
        /// </summary>
        /// <returns></returns>
        public string GetIdNumberRecords()
        {

            try
            {
                // Paging, sorting and the gsd_dqid region filter follow GetDuplicateIdNumbers; the
                // extra filters below pick out children with missing identity data.
                if (bLoginCzy.AppCheckOperator(currentOperator, "sj_et_xse", "browse", ref strCode, ref strMsg))//验证操作权限
                {
                    string fields = string.Empty;//字段名称
                    string tables = string.Empty;//表
                    string sortOrder = "desc";
                    string sortName = "xse.csrq";
                    string pKey = "xse.etid";
                    DataSet ds = new DataSet();

                    StringBuilder screen = new StringBuilder();//初始化一次即可
                    if (!string.IsNullOrEmpty(requst["page"]))
                    {
                        _pageCurrent = Convert.ToInt32(requst["page"]);
                    }
                    if (!string.IsNullOrEmpty(requst["pageSize"]))
                    {
                        _pageSize = Convert.ToInt32(requst["pageSize"]);
                        if (_pageSize < 1) { _pageSize = 1500; }
                        if (!string.IsNullOrEmpty(requst["sortOrder"]))
                        {
                            sortOrder = SqlSortOrder(requst["sortOrder"], sortOrder);
                            sortName = SqlSortName(requst["sortName"], sortName);
                        }
                    }
                    if (_pageCurrent > 0)
                    {
                        rowStart = (_pageCurrent - 1) * _pageSize + 1;
                        rowEnd = _pageCurrent * _pageSize;
                    }

                    string dqid = requst["dqid"];//地区

                    if (!string.IsNullOrEmpty(dqid))
                    {
                        dqid = RegionBusiness.GetDqid(requst["dqid"]);

                        AdminRegion model_dq = RegionBusiness.GetModel(currentOperator.yhid, dqid);


                        if (model_dq != null)
                        {
                            string screen_id = JString.ShorDqid(model_dq.dqid);
                            screen.Append(" and xse.gsd_dqid like ''" + screen_id + "%''");
                        }

                    }


                    if (!string.IsNullOrEmpty(requst["rq1"]))
                    {
                        screen.Append(" and xse.csrq>=''" + JString.GMTToLocal(requst["rq1"]).ToString("yyyy-MM-dd") + "''");
                    }
                    if (!string.IsNullOrEmpty(requst["rq2"]))
                    {
                        screen.Append(" and xse.csrq<''" + JString.GMTToLocal(requst["rq2"]).AddDays(1).ToString("yyyy-MM-dd") + "''");

                    }
                    if (!string.IsNullOrEmpty(requst["lh"])) //落户状态
                    {
                        // Only the two exact labels map to xse.lh 0 or 1; any other non-empty
                        // value adds no condition.
                        if(requst["lh"] == "未落户")
                            screen.Append(" and xse.lh=0");
                        else if(requst["lh"] == "已落户")
                            screen.Append(" and xse.lh=1");

                    }

                    if (!string.IsNullOrEmpty(requst["xm"]))
                    {
                        screen.Append(" and xse.xm=''" + SqlText(SqlText(requst["xm"])) + "''");
                    }
                    if (!string.IsNullOrEmpty(requst["mq_xm"]))
                    {
                        screen.Append(" and xse.mq_xm=''" + SqlText(SqlText(requst["mq_xm"])) + "''");
                    }

                    if (!string.IsNullOrEmpty(requst["sfz_hms"]))
                    {
                        // The ID number is read from the sfz_hms request key, yet it is compared
                        // against xse.sfz_hm.
                        screen.Append(" and xse.sfz_hm=''" + SqlText(SqlText(requst["sfz_hms"])) + "''");
                    }
                    if (!string.IsNullOrEmpty(requst["kh"]))
                    {
                        // jbzl.kh can be tested here because the table list below inner-joins jbzl
                        // for every row.
                        screen.Append(" and jbzl.kh=''" + SqlText(SqlText(requst["kh"])) +"''");
                    }

                    if (!string.IsNullOrEmpty(requst["tzgl"]))
                    {
                        // Any non-empty tzgl value keeps only children with a live tzda row; the
                        // value itself is not inspected, unlike the labels GetHealthCheckReport
                        // expects.
                        screen.Append(" and tzda.etid is not null");
                    }

                    if (!string.IsNullOrEmpty(requst["zrys"]))
                    {
                        // zrys also tests tzda, so setting it alone already excludes children
                        // without a live tzda row.
                        screen.Append("  and tzda.zrys=''"+SqlText(SqlText(requst["zrys"]))+"''");
                    }

                    string hkdz_dqid = requst["hkdz_dqid"];//户口地址地区
                    if (!string.IsNullOrEmpty(hkdz_dqid))
                    {
                        // The dqid variable is reused for the household-address region, which is
                        // matched against hkdz_dqid; both region filters can apply at once.
                        dqid = RegionBusiness.GetDqid(hkdz_dqid);

                        AdminRegion model_dq = RegionBusiness.GetModel(currentOperator.yhid, dqid);


                        if (model_dq != null)
                        {
                            string screen_id = JString.ShorDqid(model_dq.dqid);
                            screen.Append(" and xse.hkdz_dqid like ''" + screen_id + "%''");
                        }

                    }

                    // The three empty-field flags act on presence only and test IS NULL, so a
                    // column holding an empty string does not count as empty.
                    if (!string.IsNullOrEmpty(requst["cszm_bh_empty"]))
                    {
                        screen.Append(" and xse.cszm_bh is null ");
                    }

                    if (!string.IsNullOrEmpty(requst["sfz_hm_empty"]))
                    {
                        screen.Append(" and xse.sfz_hm is null ");
                    }

                    if (!string.IsNullOrEmpty(requst["jhr_sfz_empty"]))
                    {
                        // All three guardian ID columns must be null; a single filled one excludes
                        // the child.
                        screen.Append(" and (xse.mq_sfz_hm is null and xse.fq_sfz_hm is null  " +
                           " and xse.jhr_sfz_hm is null ) ");
                    }


                    // Unlike GetDuplicateIdNumbers, jbzl is inner-joined here, so only children
                    // with a live jbzl row are returned; tzda is left-joined so the tzgl and zrys
                    // filters have a table to test.
                    tables = " " + DbHelper._ET + ".dbo.sj_et_xse xse " +
                    "    left join " + DbHelper._ET + ".dbo.sj_et_xse_jbqk jbqk on jbqk.etid=xse.etid and jbqk.zt=0 " +
                    "inner  join " + DbHelper._ET + ".dbo.sj_etbj_jbzl jbzl on jbzl.etid=xse.etid and jbzl.zt=0 " +
                    "left join " + DbHelper._ET + ".dbo.sj_et_tzda tzda on tzda.etid=xse.etid and tzda.zt=0";
                    fields = " xse.*,jbzl.kh ";

                    ds = JImportData.JGetDataSet(pKey, tables, fields, rowStart, rowEnd, sortName, sortOrder, screen.ToString());
                    ds.Dispose();



                    _json.Append((JString.DataSetToDataGrid(ds)));


                    strCode = StatusCode._200;
                    strMsg = "数据获取成功";
                }
            }
            catch (Exception ex)
            {
                strMsg = JString.ReplaceAll(ex.Message.ToString());
            }
            return JString.CallBackCode(strCode, strMsg, "data", _json.ToString().TrimEnd(','));
        }

        /// <summary>
        /// Saves edited identity fields for a batch of children taken from the JSON array in
        /// requst["data"]; it requires edit rather than browse permission on sj_et_xse.
        /// </summary>
        public string sfzhmbc_save()
        {
            try
            {
                if (bLoginCzy.AppCheckOperator(currentOperator, "sj_et_xse", "edit", ref strCode, ref strMsg))//验证操作权限
                {
                    ArrayList arrSql = new ArrayList();
                    string str_data = requst["data"];
                    // JArray.Parse throws on malformed text, and the catch reports the parse
                    // message with nothing written.
                    JArray jsonData = JArray.Parse(str_data);
                    for (int i = 0; i < jsonData.Count; i++)
                    {
                        JObject jObject = JObject.Parse(jsonData[i].ToString());

                        // A missing etid key makes jObject["etid"] null, so ToString throws and
                        // the whole batch ends before any statement runs; an element with an empty
                        // etid is just skipped.
                        if (!string.IsNullOrEmpty(jObject["etid"].ToString()))
                        {
                            // Records that ChildInfoBusiness.GetModel cannot find for the
                            // operator's yhid are skipped without any message.
                            ChildRecord sj_et_xse_model = ChildInfoBusiness.GetModel(currentOperator.yhid, jObject["etid"].ToString());
                            if (sj_et_xse_model != null)
                            {
                                // Only the text true or True sets lh; any other value, including
                                // 1, clears it.
                                if (jObject["lh"].ToString() == "true" || jObject["lh"].ToString() == "True")
                                {
                                    sj_et_xse_model.lh = true;

                                }
                                else
                                {
                                    sj_et_xse_model.lh = false;
                                }
                                // Each of these keys must be present, and their values replace the
                                // stored ones outright, so an empty string in the request
                                // overwrites a stored number.
                                sj_et_xse_model.sfz_hm = jObject["sfz_hm"].ToString();
                                sj_et_xse_model.mq_sfz_hm = jObject["mq_sfz_hm"].ToString();
                                sj_et_xse_model.fq_sfz_hm = jObject["fq_sfz_hm"].ToString();
                                sj_et_xse_model.jhr_sfz_hm = jObject["jhr_sfz_hm"].ToString();
                                sj_et_xse_model.cszm_bh = jObject["cszm_bh"].ToString(); //修改出生证明编号

                                // Statements are only collected in the loop, so all edited records
                                // go to the database together below.
                                arrSql.Add(ChildInfoBusiness.UpdateSql(sj_et_xse_model));
                            }
                        }
                    }

                    // ExecuteSqlTranVal gets the batch and strMsg by reference; only when it
                    // returns true is ExecuteSqlTran called and success reported. Otherwise strMsg
                    // keeps what ExecuteSqlTranVal left. An empty array still reaches this call
                    // with an empty list.
                    if (DbHelper.ExecuteSqlTranVal(arrSql, ref strMsg))//执行事务内修改
                    {
                        DbHelper.ExecuteSqlTran(arrSql);//执行SQL语句
                        strCode = StatusCode._200;
                        strMsg = "数据保存成功";
                    }
                }
            }
            catch (Exception ex)
            {
                strMsg = JString.ReplaceAll(ex.Message.ToString());
            }
            // This method appends nothing to _json, so the data part is whatever the shared buffer
            // already held.
            return JString.CallBackCode(strCode, strMsg, "data", _json.ToString().TrimEnd(','));
        }

        /// <summary>
        /// 筛查结果简要统计
        /// </summary>
        /// <returns></returns>
        public string GetHealthCheckReport()
        {
           
            try
            {
                // Builds one list of check and screening events per child from three SELECTs
                // joined by UNION, executed directly through DbHelper.Query.
                if (bLoginCzy.AppCheckOperator(currentOperator, "sj_et_xse", "browse", ref strCode, ref strMsg))//验证操作权限
                {
                    string fields = string.Empty;//字段名称
                    string tables = string.Empty;//表
                    string sortOrder = "desc";
                    string sortName = "xse.csrq";
                    string pKey = "xse.etid";
                    DataSet ds = new DataSet();

                    StringBuilder screen = new StringBuilder();//初始化一次即可
                    // Each UNION branch joins a different event table, so its filters are kept
                    // apart: jk_screen goes only to the jkjc branch, et_screen only to the ettj
                    // branch and sl_screen only to the slsc branch, while screen and tz_screen go
                    // to all three.
                    StringBuilder jk_screen = new StringBuilder();//初始化一次即可
                    StringBuilder et_screen = new StringBuilder();//初始化一次即可
                    StringBuilder sl_screen = new StringBuilder();//初始化一次即可
                    StringBuilder tz_screen = new StringBuilder();//初始化一次即可

                    StringBuilder sb_data = new StringBuilder();
                    if (!string.IsNullOrEmpty(requst["page"]))
                    {
                        _pageCurrent = Convert.ToInt32(requst["page"]);
                    }
                    if (!string.IsNullOrEmpty(requst["pageSize"]))
                    {
                        _pageSize = Convert.ToInt32(requst["pageSize"]);
                        if (_pageSize < 1) { _pageSize = 1500; }
                        if (!string.IsNullOrEmpty(requst["sortOrder"]))
                        {
                            sortOrder = SqlSortOrder(requst["sortOrder"], sortOrder);
                            sortName = SqlSortName(requst["sortName"], sortName);
                        }
                    }
                    if (_pageCurrent > 0)
                    {
                        rowStart = (_pageCurrent - 1) * _pageSize + 1;
                        rowEnd = _pageCurrent * _pageSize;
                    }

                    string dqid = requst["dqid"];//地区

                    if (!string.IsNullOrEmpty(dqid))
                    {
                        dqid = RegionBusiness.GetDqid(requst["dqid"]);

                        AdminRegion model_dq = RegionBusiness.GetModel(currentOperator.yhid, dqid);


                        if (model_dq != null)
                        {
                            string screen_id = JString.ShorDqid(model_dq.dqid);
                            // Single quotes and one SqlText pass are used here because this SQL
                            // runs as written.
                            screen.Append(" and xse.gsd_dqid like '" + screen_id + "%'");
                        }

                    }


                    if (!string.IsNullOrEmpty(requst["rq1"]))
                    {
                        screen.Append(" and xse.csrq>='" + JString.GMTToLocal(requst["rq1"]).ToString("yyyy-MM-dd") + "'");
                    }
                    if (!string.IsNullOrEmpty(requst["rq2"]))
                    {
                        screen.Append(" and xse.csrq<'" + JString.GMTToLocal(requst["rq2"]).AddDays(1).ToString("yyyy-MM-dd") + "'");

                    }
                    //姓名
                    if (!string.IsNullOrEmpty(requst["xm"])) 
                    {
                        screen.Append(" and xse.xm='" + SqlText(requst["xm"]) + "'");
                    }
                    if (!string.IsNullOrEmpty(requst["mq_xm"])) 
                    {
                        screen.Append(" and xse.mq_xm='" + SqlText(requst["mq_xm"]) + "'");
                    }

                    //归属单位
                    if (!string.IsNullOrEmpty(requst["gsdwid"])) 
                    {
                        screen.Append(" and xse.gsdwid='" + SqlText(requst["gsdwid"]) + "'");
                    }

                    //年份
                    if (!string.IsNullOrEmpty(requst["nf"]))
                    {
                        // The year is tested on each branch's own date column. A left-joined child
                        // with no event row has a null date, so year() is null and that child
                        // drops out of the branch once nf is set.
                        jk_screen.Append("  and year(jkjc.rq)='" + SqlText(requst["nf"]) + "'");
                        et_screen.Append(" and year(ettj.tjrq)='" + SqlText(requst["nf"]) + "'");
                        sl_screen.Append(" and year(slsc.rq)='" + SqlText(requst["nf"]) + "'");
                    }
                   
                    
                    //是否开展体检
                     if (!string.IsNullOrEmpty(requst["tjgl"])) 
                     {
                      
                             // 是 keeps rows with a joined jkjc or ettj record; 否 keeps children
                             // with none, whose left-joined columns are null. tjgl leaves the slsc
                             // branch untouched, so it still returns rows.
                             if (requst["tjgl"] == "是")
                             {
                                 jk_screen.Append("  and jkjc.tjid is not  null ");
                                 et_screen.Append("  and ettj.sjid is not  null ");
                             }
                             else if (requst["tjgl"] == "否")
                             {
                                 jk_screen.Append("  and jkjc.tjid is null ");
                                 et_screen.Append("  and ettj.sjid is null ");
                             }
                       
                     }
                     //是否开展筛查
                     if (!string.IsNullOrEmpty(requst["ybj"])) 
                     {
                         // ybj narrows only the slsc branch; the jkjc and ettj branches are
                         // unaffected.
                         if (requst["ybj"] == "是")
                         {
                            sl_screen.Append("  and slsc.scid is not  null ");
                         }
                         else if (requst["ybj"] == "否")
                         {
                             sl_screen.Append("  and slsc.scid is null ");
                         }

                     }
                     if (!string.IsNullOrEmpty(requst["tzgl"])) 
                     {
                         // Four exact labels map to tzda conditions: not included, included and
                         // open (ja=0), included and closed (ja=1), or included regardless. Any
                         // other value adds nothing.
                         if (requst["tzgl"] == "未纳入")
                         {
                             tz_screen.Append("  and tzda.etid is   null ");
                         }
                         else if (requst["tzgl"] == "已纳入在管（未结案）")
                         {
                             tz_screen.Append("  and tzda.etid is not  null  and tzda.ja=0 ");
                         }
                         else if(requst["tzgl"] == "已纳入结案")
                         {
                             tz_screen.Append("  and tzda.etid is not  null  and tzda.ja=1 ");
                         }
                         else if(requst["tzgl"] == "已纳入（不限）")
                         {
                             tz_screen.Append("  and tzda.etid is not  null ");
                         }
                      
                     }
                     // UNION needs matching columns, so all three branches return the same list in
                     // the same order and pad the other tables' columns with null; the first
                     // branch labels its rows with the fixed text 健康体检 as tjlb.
                     sb_data.Append("select  xse.xm,xse.xb,xse.csrq,xse.mq_xm,xse.hkdz_dqfhmc,xse.hkdz_mx,xse.gsd_dqfhmc,jbzl.jdyy,  ");
                     sb_data.Append(" jkjc.rq as tjrq ,'健康体检' as tjlb,jkjc.jcdwmc, null as sl_rq,null as sl_sclb,null as sl_jcjg,tzda.lrgldwmc as tzdw,tzda.nf as tznf   from  ");
                     sb_data.Append(""+DbHelper._ET+".dbo.sj_et_xse xse " +
                   " left join "+DbHelper._ET+".dbo.sj_et_xse_jbqk jbqk on jbqk.etid=xse.etid and jbqk.zt=0  ");
                     sb_data.Append(" inner  join "+DbHelper._ET+".dbo.sj_etbj_jbzl jbzl on jbzl.etid=xse.etid and jbzl.zt=0 and jbzl.jd=1");
                     sb_data.Append(" left  join "+DbHelper._ET+".dbo.sj_et_tzda tzda on tzda.etid=xse.etid and tzda.zt=0 ");
                     sb_data.Append(" left  join "+DbHelper._ET+".dbo.sj_etbj_jkjc jkjc on jkjc.etid=xse.etid and jkjc.zt=0 where 1=1  " + tz_screen.ToString() + " " + jk_screen.ToString() + " " + screen.ToString() + " ");
                     // UNION rather than UNION ALL merges identical rows, so a child with no ettj
                     // and no slsc events gets two all-null event rows from those branches that
                     // collapse into one.
                     sb_data.Append(" union  ");
                     sb_data.Append("select  xse.xm,xse.xb,xse.csrq,xse.mq_xm,xse.hkdz_dqfhmc,xse.hkdz_mx,xse.gsd_dqfhmc,jbzl.jdyy,  ");
                     sb_data.Append(" ettj.tjrq  as tjrq ,ettj.tjlb as tjlb, ettj.jcdwmc as jcdwmc, null as sl_rq,null as sl_sclb,null  as sl_jcjg,tzda.lrgldwmc as tzdw,tzda.nf as tznf  from  ");
                     sb_data.Append(""+DbHelper._ET+".dbo.sj_et_xse xse " +
                   " left join "+DbHelper._ET+".dbo.sj_et_xse_jbqk jbqk on jbqk.etid=xse.etid and jbqk.zt=0  ");
                    sb_data.Append(" inner  join "+DbHelper._ET+".dbo.sj_etbj_jbzl jbzl on jbzl.etid=xse.etid and jbzl.zt=0 and jbzl.jd=1");
                     sb_data.Append(" left  join "+DbHelper._ET+".dbo.sj_et_tzda tzda on tzda.etid=xse.etid and tzda.zt=0 ");
                     sb_data.Append(" left  join "+DbHelper._ET+".dbo.sj_jtet_kb_ettj ettj on ettj.etid=xse.etid and ettj.zt=0 where 1=1 "+tz_screen.ToString()+"  " + et_screen.ToString() + " " + screen.ToString() + " ");
                     sb_data.Append(" union  ");
                     sb_data.Append("select  xse.xm,xse.xb,xse.csrq,xse.mq_xm,xse.hkdz_dqfhmc,xse.hkdz_mx,xse.gsd_dqfhmc,jbzl.jdyy,  ");
                     sb_data.Append(" null  as tjrq ,null as tjlb,null as jcdwmc, slsc.rq as sl_rq,slsc.sjmc as sl_sclb,slsc.jcjg as sl_jcjg, tzda.lrgldwmc as tzdw,tzda.nf as tznf   from  ");
                     sb_data.Append(""+DbHelper._ET+".dbo.sj_et_xse xse " +
                   " left join "+DbHelper._ET+".dbo.sj_et_xse_jbqk jbqk on jbqk.etid=xse.etid and jbqk.zt=0  ");
                    sb_data.Append(" inner  join "+DbHelper._ET+".dbo.sj_etbj_jbzl jbzl on jbzl.etid=xse.etid and jbzl.zt=0 and jbzl.jd=1");
                     sb_data.Append(" left  join "+DbHelper._ET+".dbo.sj_et_tzda tzda on tzda.etid=xse.etid and tzda.zt=0 ");
                     sb_data.Append(" left  join "+DbHelper._ET+".dbo.sj_et_slsc slsc on slsc.etid=xse.etid and slsc.zt=0 where 1=1 "+tz_screen.ToString()+"  " + sl_screen.ToString() + " " + screen.ToString() + " ");

                    ds = DbHelper.Query(sb_data.ToString());
                    ds.Dispose();

                    // An empty result is written by hand as total 0 with rows set to the string
                    // "[]", instead of going through DataSetToDataGrid.
                    if (ds.Tables[0].Rows.Count > 0)
                    {
                        _json.Append((JString.DataSetToDataGrid(ds)));
                    }
                    else
                    {
                        _json.AppendFormat("{{\"total\":\"{0}\",\"rows\":\"{1}\"}}", 0, "[]");
                    }


                    strCode = StatusCode._200;
                    strMsg = "数据获取成功";
                }
            }
            catch (Exception ex)
            {
                strMsg = JString.ReplaceAll(ex.Message.ToString());
            }
            return JString.CallBackCode(strCode, strMsg, "data", _json.ToString().TrimEnd(','));
        }
        //重复的特殊管理档案
        public string GetArchiveRecords()
        {
            try
            {
                // Permission is checked against sj_et_tzda rather than sj_et_xse.
                if (bLoginCzy.AppCheckOperator(currentOperator, "sj_et_tzda", "browse", ref strCode, ref strMsg))//验证操作权限
                {
                    string fields = string.Empty;//字段名称
                    string tables = string.Empty;//表
                    string sortOrder = "desc";
                    string sortName = "xse.csrq";
                    string pKey = "xse.etid";
                    DataSet ds = new DataSet();

                    StringBuilder screen = new StringBuilder();//初始化一次即可
                    if (!string.IsNullOrEmpty(requst["page"]))
                    {
                        _pageCurrent = Convert.ToInt32(requst["page"]);
                    }
                    if (!string.IsNullOrEmpty(requst["pageSize"]))
                    {
                        _pageSize = Convert.ToInt32(requst["pageSize"]);
                        if (_pageSize < 1) { _pageSize = 1500; }
                        if (!string.IsNullOrEmpty(requst["sortOrder"]))
                        {
                            sortOrder = SqlSortOrder(requst["sortOrder"], sortOrder);
                            sortName = SqlSortName(requst["sortName"], sortName);
                        }
                    }
                    if (_pageCurrent > 0)
                    {
                        rowStart = (_pageCurrent - 1) * _pageSize + 1;
                        rowEnd = _pageCurrent * _pageSize;
                    }

                    string dqid = requst["dqid"];//地区

                    if (!string.IsNullOrEmpty(dqid))
                    {
                        dqid = RegionBusiness.GetDqid(requst["dqid"]);

                        AdminRegion model_dq = RegionBusiness.GetModel(currentOperator.yhid, dqid);


                        if (model_dq != null)
                        {
                            string screen_id = JString.ShorDqid(model_dq.dqid);
                            screen.Append(" and xse.gsd_dqid like ''" + screen_id + "%''");
                        }

                    }

                    if (!string.IsNullOrEmpty(requst["xm"]))
                    {
                        screen.Append(" and xse.xm=''" + SqlText(SqlText(requst["xm"])) + "''");
                    }
                    if (!string.IsNullOrEmpty(requst["mq_xm"]))
                    {
                        screen.Append(" and xse.mq_xm=''" + SqlText(SqlText(requst["mq_xm"])) + "''");
                    }

                    // The subquery counts tzda rows per etid whatever their zt. The inner join
                    // then returns one row per live tzda record, so a child with two live records
                    // appears twice, each with its own lrgldwmc and nf.
                    screen.Append(" and tzda.etid IN (SELECT etid FROM " + DbHelper._ET + ".dbo.sj_et_tzda  GROUP BY etid HAVING COUNT(*) > 1 )");

                    // Only children with a live tzda row are considered, and there is no
                    // birth-date filter in this list.
                    tables = " " + DbHelper._ET + ".dbo.sj_et_xse xse " +
                    "    inner join " + DbHelper._ET + ".dbo.sj_et_tzda tzda on tzda.etid=xse.etid and tzda.zt=0";
                    fields = " xse.*,tzda.lrgldwmc,tzda.nf  ";

                    ds = JImportData.JGetDataSet(pKey, tables, fields, rowStart, rowEnd, sortName, sortOrder, screen.ToString());
                    ds.Dispose();



                    _json.Append((JString.DataSetToDataGrid(ds)));


                    strCode = StatusCode._200;
                    strMsg = "数据获取成功";
                }
            }
            catch (Exception ex)
            {
                strMsg = JString.ReplaceAll(ex.Message.ToString());
            }
            return JString.CallBackCode(strCode, strMsg, "data", _json.ToString().TrimEnd(','));
        }

        /// <summary>
        /// 转义SQL字符串中的单引号
        /// </summary>
        private static string SqlText(string value)
        {
            // Doubles each single quote so the value can sit inside a quoted SQL literal, e.g. a'b
            // becomes a''b; null stays null.
            return value == null ? null : value.Replace("'", "''");
        }

        /// <summary>
        /// 排序字段只允许字母、数字、下划线和点
        /// </summary>
        private static string SqlSortName(string value, string defaultName)
        {
            // Example: xse.csrq passes, while "csrq desc" fails on the space, and an empty value
            // also returns defaultName. Only the characters are checked, not whether the column
            // exists.
            if (string.IsNullOrEmpty(value) || !Regex.IsMatch(value, "^[A-Za-z0-9_.]+$"))
            {
                return defaultName;
            }
            return value;
        }

        /// <summary>
        /// 排序方向只允许asc或desc
        /// </summary>
        private static string SqlSortOrder(string value, string defaultOrder)
        {
            // The comparison ignores case, and the value is returned as given, so ASC stays ASC.
            // Null or any other text, such as down, returns defaultOrder.
            if (string.Equals(value, "asc", StringComparison.OrdinalIgnoreCase) || string.Equals(value, "desc", StringComparison.OrdinalIgnoreCase))
            {
                return value;
            }
            return defaultOrder;
        }
    }
}
