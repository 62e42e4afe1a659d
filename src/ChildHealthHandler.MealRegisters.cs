/*
 * Serves the handler actions for a meal survey feature: saving one sw entry, marking ssdc, jcdj
 * and sw rows with zt = 1, and returning lists and detail objects as JSON. Each action reads its
 * parameters from requst, builds SQL text through the b* business objects, runs it through
 * DbHelper, and reports through the shared strCode, strMsg and _json members, which
 * JString.CallBackCode wraps into the response string. The write actions and the two grid actions
 * first call bLoginCzy.AppCheckOperator with a permission key and an action name. The records
 * nest: ssdc rows own jcdj rows through ssdcid, and jcdj rows own sw and jcrs rows through jcdjid.
 */
using JDBGeneral;
using BusinessLogic;
using DataModels;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Threading.Tasks;
using System.Web;
using JGeneral;
using System.Data;
using Newtonsoft.Json.Linq;

namespace AppEtbj
{
    public partial class ChildHealthHandler
    {
        public string swdjSave()
        {
            try
            {
                // strCode and strMsg are passed by ref so the check can fill them. When it returns
                // false the whole body is skipped and whatever those two hold goes into the
                // response.
                if (bLoginCzy.AppCheckOperator(currentOperator, "sj_yyfx_sw", "add", ref strCode, ref strMsg))
                {
                    ArrayList sqlList = new ArrayList();
                    // Statements collected here run on a background task after the main save, and
                    // only when the list is not empty.
                    ArrayList ListRz = new ArrayList();
                    MealSurvey model = new MealSurvey();
                    ChildSurvey modelSsdc = new ChildSurvey();
                    string swid=requst["swid"];
                    string jcdjid = requst["jcdjid"];
                    string jcswid = requst["jcswid"];
                    string ssdcid = requst["ssdcid"];
                    string lb = requst["lb"];
                    string fxff = requst["fxff"];
                    bool isadd = false;
                    modelSsdc = bSjyyfxssdc.GetModel(currentOperator.yhid, ssdcid);
                    // An empty string counts as absent here, so a blank jcswid takes the insert
                    // path and creates a new row rather than failing.
                    if (!string.IsNullOrEmpty(requst["jcswid"]))
                    {
                        isadd = false;
                        model = bSjyyfxsw.GetModel(currentOperator.yhid, jcswid);
                        if (model != null)
                        {
                            if (model.dwid != currentOperator.dwid)
                            {
                                strMsg = "非本单位数据不能修改！";
                            }
                            // Every update restamps both bbh and gxrq with the current time. The
                            // creation fields set in the insert branch are left as they were
                            // stored.
                            model.bbh = DateTime.Now;
                            model.gxrq = DateTime.Now;
                        }
                    }
                    else
                    {
                        isadd = true;
                        model = new MealSurvey();
                        // The new jcswid key is generated from the operator's dwid before any
                        // field from the request is applied.
                        model.jcswid = JDBGeneral.JImportData.GetTableid(currentOperator.dwid);
                        model.jcdjid = jcdjid;
                        model.yhid = currentOperator.yhid;
                        model.cjczyxm = currentOperator.xm;
                        model.dwid = currentOperator.dwid;
                        model.bbh = DateTime.Now;
                        // New rows start at zt = 0, the value every list query in this file
                        // filters on, so the row shows up in MealSurveyGrid at once.
                        model.zt = 0;
                        model.dwid = currentOperator.dwid;
                        model.cjrq = DateTime.Now;
                        model.cjczyid = currentOperator.ryid;
                        model.cjczyxm = currentOperator.xm;
                    }
                    model.cb = requst["cb"]==null ? "不限" : requst["cb"].ToString();
                    model.cm = requst["cm"]==null ? "不限" : requst["cm"].ToString();
                    model.swid = requst["swid"]==null ? "" : requst["swid"].ToString();
                    model.swmc = requst["swmc"]==null ? "" : requst["swmc"].ToString();
                    model.sz = requst["sz"]==null ? 0 : Convert.ToDouble(requst["sz"].ToString());
                    model.shz = requst["shz"]==null ? 0 : Convert.ToDouble(requst["shz"].ToString());
                    model.syz = requst["syz"]==null ? 0 : Convert.ToDouble(requst["syz"].ToString());
                    // The comparison is exact and case-sensitive. Only the text "True" gives true;
                    // "true", "1" or a missing fh all give false.
                    model.fh = (requst["fh"] == "True" ? 1 : 0) == 1;
                    model.scsz = requst["scsz"]==null ? 0 : Convert.ToDouble(requst["scsz"].ToString());

                    if (isadd)
                    {
                        sqlList.Add(bSjyyfxsw.AddSql(model));
                    }
                    else
                    {
                        sqlList.Add(bSjyyfxsw.UpdateSql(model));
                    }

                    // This test relies on strMsg being empty at this point. Any earlier message,
                    // including the dwid one, turns the save into the failure branch.
                    if (string.IsNullOrEmpty(strMsg))
                    {
                        // The success code and message are set only after the transaction returns.
                        // If it throws, the catch leaves strCode untouched and reports the
                        // exception text.
                        DbHelper.ExecuteSqlTran(sqlList);
                        strCode = StatusCode._200;
                        strMsg = "数据保存成功";

                        // The task is created and started but never awaited, so the response is
                        // returned without waiting for it. Its exceptions are logged through
                        // bRzexcption under "edit" and never reach the caller.
                        Task ex = new Task(() =>
                        {
                            try
                            {
                                if (ListRz.Count > 0)
                                {
                                    DbHelper.ExecuteSqlTran(ListRz);
                                }
                            }
                            catch (System.Exception e)
                            {
                                bRzexcption.WriteExcption("edit", e, currentOperator);
                            }
                        }
                        );
                        
                        ex.Start();

                    }
                    else
                    {
                        // The earlier message, such as the dwid one, is overwritten here, so the
                        // response carries only this generic failure text with code 400.
                        strCode = StatusCode._400;
                        strMsg = "数据保存失败！";
                    }
                }
            }
            catch (System.Exception ex)
            {
                // Only strMsg changes on an exception. strCode keeps whatever value it held when
                // the exception was raised.
                strMsg = JString.ReplaceAll(ex.Message.ToString());
            }
            // The trailing comma is trimmed from _json. This method appends nothing to _json
            // itself, so the data part is whatever the shared builder already holds.
            string sJson = JString.CallBackCode(strCode, strMsg, "data", _json.ToString().TrimEnd(','));
            return sJson;
        }

        /// <summary>
        /// Marks one ssdc row with zt = 1, stamping scrq, scczyxm and scczyid. It also sets zt = 1
        /// on all its jcdj rows that still have zt = 0. All updates go into one statement list, so
        /// parent and children change together.
        /// </summary>
        public string xwffxDelete()
        {
            try
            {
                if (bLoginCzy.AppCheckOperator(currentOperator, "sj_yyfx_ssdc", "delete", ref strCode, ref strMsg))
                {
                    // Clears any text the permission check left, so the returned message comes
                    // only from the branches below. The failure branches set only strMsg; strCode
                    // keeps the value the permission call gave it.
                    strMsg = string.Empty;
                    string ssdcid = requst["ssdcid"];
                    if (!string.IsNullOrEmpty(ssdcid))
                    {

                        ChildSurvey model = bSjyyfxssdc.GetModel(currentOperator.yhid, ssdcid);
                        if (model != null)
                        {
                            // A row may be changed only by an operator whose dwid matches the
                            // row's dwid. A mismatch produces a message and no statement.
                            if (model.dwid == currentOperator.dwid)
                            {
                                ArrayList sqlList = new ArrayList();
                                model.zt = 1;
                                model.scrq = DateTime.Now;
                                model.scczyxm = currentOperator.xm;
                                model.scczyid = currentOperator.ryid;
                                sqlList.Add(bSjyyfxssdc.UpdateSql(model));
                                // The ssdcid placed in this filter comes from the stored record,
                                // not straight from the request. The text is appended to the
                                // business object's own conditions, and children already at zt = 1
                                // are not loaded again.
                                List<MealRecord> listJcdj = bSjyyfxjcdj.GetModelFilter(currentOperator.yhid, " and zt=0 and ssdcid='" + model.ssdcid + "'");
                                // Each child gets its own update statement. For example, a parent
                                // with three live jcdj rows yields four statements in sqlList: the
                                // parent first, then the three children.
                                foreach (MealRecord item in listJcdj) {
                                    item.zt = 1;
                                    sqlList.Add(bSjyyfxjcdj.UpdateSql(item));
                                }
                                // ExecuteSqlTranVal is called first with strMsg by ref. Only when
                                // it returns true is the list passed to ExecuteSqlTran and success
                                // reported. When it returns false, strMsg holds whatever it set
                                // and strCode is not set to 200.
                                if (DbHelper.ExecuteSqlTranVal(sqlList, ref strMsg))
                                {
                                    DbHelper.ExecuteSqlTran(sqlList);
                                    strCode = StatusCode._200;
                                    strMsg = "数据删除成功";
                                }
                            }
                            else
                            {
                                strMsg = "非本单位数据不能删除！";
                            }
                        }
                        else
                        {
                            strMsg = "数据删除失败，数据错误！";
                        }
                    }
                    else
                    {
                        strMsg = "数据删除失败，参数错误";
                    }

                }
            }
            catch (Exception ex)
            {
                strMsg = JString.ReplaceAll(ex.Message);
            }
            return JString.CallBackCode(strCode, strMsg, "data", "[]");
        }
        /// <summary>
        /// Marks one MealRecord with zt = 1 using the same permission, dwid and validation pattern
        /// as xwffxDelete. No deletion stamps are written, and no sw or jcrs rows linked by jcdjid
        /// are touched.
        /// </summary>
        public string jcdjDelete()
        {
            try
            {
                if (bLoginCzy.AppCheckOperator(currentOperator, "sj_yyfx_jcdj", "delete", ref strCode, ref strMsg))
                {
                    strMsg = string.Empty;
                    // The local named ssdcid holds the jcdjid parameter; the lookup and the empty
                    // check both use it.
                    string ssdcid = requst["jcdjid"];
                    if (!string.IsNullOrEmpty(ssdcid))
                    {

                        MealRecord model = bSjyyfxjcdj.GetModel(currentOperator.yhid, ssdcid);
                        if (model != null)
                        {
                            if (model.dwid == currentOperator.dwid)
                            {
                                ArrayList sqlList = new ArrayList();
                                model.zt = 1;
                                sqlList.Add(bSjyyfxjcdj.UpdateSql(model));
                                // Same two-step call order as in xwffxDelete: the
                                // ExecuteSqlTranVal result gates the ExecuteSqlTran call and the
                                // success code.
                                if (DbHelper.ExecuteSqlTranVal(sqlList, ref strMsg))
                                {
                                    DbHelper.ExecuteSqlTran(sqlList);
                                    strCode = StatusCode._200;
                                    strMsg = "数据删除成功";
                                }
                            }
                            else
                            {
                                strMsg = "非本单位数据不能删除！";
                            }
                        }
                        else
                        {
                            strMsg = "数据删除失败，数据错误！";
                        }
                    }
                    else
                    {
                        strMsg = "数据删除失败，参数错误";
                    }

                }
            }
            catch (Exception ex)
            {
                strMsg = JString.ReplaceAll(ex.Message);
            }
            return JString.CallBackCode(strCode, strMsg, "data", "[]");
        }
        /// <summary>
        /// Marks one MealSurvey row, found by jcswid, with zt = 1. It follows the same permission,
        /// dwid and two-step execution pattern as the other delete actions, and writes no deletion
        /// stamps.
        /// </summary>
        public string swdjDelete()
        {
            try
            {
                if (bLoginCzy.AppCheckOperator(currentOperator, "sj_yyfx_sw", "delete", ref strCode, ref strMsg))
                {
                    strMsg = string.Empty;
                    string jcswid = requst["jcswid"];
                    if (!string.IsNullOrEmpty(jcswid))
                    {

                        MealSurvey model = bSjyyfxsw.GetModel(currentOperator.yhid, jcswid);
                        if (model != null)
                        {
                            if (model.dwid == currentOperator.dwid)
                            {
                                ArrayList sqlList = new ArrayList();
                                model.zt = 1;
                                
                                sqlList.Add(bSjyyfxsw.UpdateSql(model));
                                if (DbHelper.ExecuteSqlTranVal(sqlList, ref strMsg))
                                {
                                    DbHelper.ExecuteSqlTran(sqlList);
                                    strCode = StatusCode._200;
                                    strMsg = "数据删除成功";
                                }
                            }
                            else
                            {
                                strMsg = "非本单位数据不能删除！";
                            }
                        }
                        else
                        {
                            strMsg = "数据删除失败，数据错误！";
                        }
                    }
                    else
                    {
                        strMsg = "数据删除失败，参数错误";
                    }

                }
            }
            catch (Exception ex)
            {
                strMsg = JString.ReplaceAll(ex.Message);
            }
            return JString.CallBackCode(strCode, strMsg, "data", "[]");
        }
        public string ChildSurveyGrid()
        {
            try
            {
                if (bLoginCzy.AppCheckOperator(currentOperator, "sj_yyfx_ssdc", "browse", ref strCode, ref strMsg))
                {
                    strMsg = string.Empty;
                    string sTableName = string.Empty;
                    string sFliter = string.Empty;
                    StringBuilder sbFilter = new StringBuilder();
                    StringBuilder sbfilter1 = new StringBuilder();
                    StringBuilder sbfilter2 = new StringBuilder();
                    StringBuilder mixfilter = new StringBuilder();
                    string etid=requst["etid"];
                    string stype = requst["type"];
                    string lb = requst["lb"];
                    string fxff = requst["fxff"];
                    string cxmc = requst["cxmc"];
                    string ry=requst["ry"];
                    // Without a page parameter, _pageCurrent keeps its prior value. A non-numeric
                    // page throws in Convert.ToInt32 and is reported through the catch.
                    if (!string.IsNullOrEmpty(requst["page"]))
                    {
                        _pageCurrent = Convert.ToInt32(requst["page"]);
                    }
                    // Example: page 3 with a _pageSize of 20 gives rowStart 41 and rowEnd 60. When
                    // _pageCurrent is 0 or less, rowStart and rowEnd keep whatever they held
                    // before.
                    if (_pageCurrent > 0)
                    {
                        rowStart = ((_pageCurrent - 1) * _pageSize) + 1;
                        rowEnd = _pageCurrent * _pageSize;
                    }
                    DataSet ds = new DataSet();

                    if (!string.IsNullOrEmpty(requst["rq"]))
                    {
                        if ((stype == "查询" && cxmc != "et") || stype != "查询")
                        {
                            // rq is read as "start,end". Split always returns at least one
                            // element, so the first part always exists but may be empty. For
                            // example ",X" applies only the upper bound.
                            string firstrq = requst["rq"].Split(',').Length > 0 ? requst["rq"].Split(',')[0] : "";
                            string secondrq = requst["rq"].Split(',').Length > 1 ? requst["rq"].Split(',')[1] : "";
                            if (!string.IsNullOrEmpty(firstrq))
                            {
                                mixfilter.Append(" and ssdc.rq>=''" + JString.GMTToLocal(firstrq).ToString("yyyy-MM-dd") + "''");
                            }
                            if (!string.IsNullOrEmpty(secondrq))
                            {
                                // Adding one day and using a strict less-than makes the end date
                                // inclusive. An end date D gives rq < D+1, which keeps every row
                                // timed on day D.
                                mixfilter.Append(" and ssdc.rq<''" + JString.GMTToLocal(secondrq).AddDays(1).ToString("yyyy-MM-dd") + "''");
                            }
                        }
                    }


                    // xm and mc both filter ssdc.mc with LIKE. When both are given, both
                    // conditions must match. Single quotes are removed from every value before it
                    // is placed in the text.
                    if (!string.IsNullOrEmpty(requst["xm"]))
                    {
                        sbFilter.Append(" and ssdc.mc like ''%" + requst["xm"].Replace("'", "") + "%''");
                    }
                    if (!string.IsNullOrEmpty(requst["mc"]))
                    {
                        sbFilter.Append(" and ssdc.mc like ''%" + requst["mc"].Replace("'", "") + "%''");
                    }
                    if (!string.IsNullOrEmpty(requst["xb"]))
                    {
                        sbFilter.Append(" and ssdc.xb=''" + requst["xb"].Replace("'", "") + "''");
                    }
                    if (!string.IsNullOrEmpty(requst["ry"]))
                    {
                        sbFilter.Append(" and ssdc.ry=''" + requst["ry"].Replace("'", "") + "''");
                    }
                    if (!string.IsNullOrEmpty(requst["szn"]))
                    {
                        sbFilter.Append(" and ssdc.szn=''" + requst["szn"].Replace("'", "") + "'' ");
                    }
                    if (!string.IsNullOrEmpty(requst["szy"]))
                    {
                        sbFilter.Append(" and ssdc.szy=''" + requst["szy"].Replace("'", "") + "'' ");
                    }
                    if (!string.IsNullOrEmpty(requst["etid"]))
                    {
                        sbFilter.Append(" and ssdc.etid=''" + requst["etid"].Replace("'", "") + "''");
                    }
                    if (!string.IsNullOrEmpty(requst["lb"]))
                    {
                        sbFilter.Append(" and ssdc.lb like ''%" + requst["lb"].Replace("'", "") + "%''");
                    }
                    if (!string.IsNullOrEmpty(requst["fxff"]))
                    {
                        sbFilter.Append(" and ssdc.fxff like ''%" + requst["fxff"].Replace("'", "") + "%''");
                    }
                    if (!string.IsNullOrEmpty(requst["cxmc"]))
                    {
                        sbFilter.Append(" and ssdc.cxmc=''" + requst["cxmc"].Replace("'", "") + "''");
                    }
                    // Only null skips this block, so an empty dqid is still passed to GetDqid.
                    // When the resolved region has a dqid, the code is cut to a prefix and matched
                    // with LIKE against dwdm.dqid.
                    if (requst["dqid"] != null)
                    {
                        string typeFuzzy = BusinessLogic.RegionBusiness.GetDqid(requst["dqid"]);
                        AdminRegion model = RegionBusiness.GetModel(currentOperator.yhid, typeFuzzy);
                        if (model != null)
                        {
                            if (!string.IsNullOrEmpty(model.dqid))
                            {
                                typeFuzzy = model.dqid;
                                // Example: a six-character code ending in "0000" becomes its first
                                // two characters, one ending in "00" becomes its first four, and
                                // any other code is used whole. A code shorter than four
                                // characters makes Substring throw.
                                if (typeFuzzy.Substring(typeFuzzy.Length - 4) == "0000")//如果为全0
                                {
                                    typeFuzzy = model.dqid.Remove(2, typeFuzzy.Length - 2);//只保留前两位，后两位为0
                                }
                                else if (typeFuzzy.Substring(model.dqid.Length - 2) == "00")//如果为0结尾
                                {
                                    typeFuzzy = typeFuzzy.Remove(4, typeFuzzy.Length - 4);//只保留前四位，后两位为0
                                }
                                sbfilter2.Append(" and dwdm.dqid like ''" + typeFuzzy + "%''");
                            }
                        }
                    }
                    if (!string.IsNullOrEmpty(requst["dwid"]))
                    {
                        sbfilter2.Append(" and ssdc.dwid = ''" + requst["dwid"].Replace("'", "") + "''");
                    }
                    string orderBytype = string.Empty;
                    // Three query shapes are chosen here. Type 查询 with cxmc et reads the
                    // vw_ssdc_gtetcx view ordered by csrq. Type 查询 with any other cxmc keeps the
                    // latest row per mc. Any other type reads the ssdc table directly with zt = 0.
                    // The last two add sznl, fxwb and yyfxid through the left join to the zb
                    // table.
                    if (stype == "查询")
                    {
                        if (cxmc == "et")
                        {
                            sTableName = DbHelper._ET + ".dbo.vw_ssdc_gtetcx ssdc inner join " + DbHelper._DM + ".dbo.dm_xtgl_dwdm dwdm on ssdc.dwid=dwdm.dwid and dwdm.zt=0 ";
                            
                            sFliter = "ssdc.*";
                            orderBytype = "csrq";
                        }
                        else
                        {
                            // row_number is partitioned by mc and ordered by rq descending. rowid
                            // = 1 therefore keeps, for each mc, only the row with the latest rq.
                            sbfilter1.Append(" and ssdc.rowid=1");
                            sTableName = "(select row_number() over (PARTITION by mc order by rq desc) as rowid,* from " + DbHelper._ET + ".dbo.sj_yyfx_ssdc ssdc where zt=0 " + sbFilter + " ) " +
                               "as ssdc inner join " + DbHelper._DM + ".dbo.dm_xtgl_dwdm dwdm on ssdc.dwid=dwdm.dwid and dwdm.zt=0 " +
                                " left join  " + DbHelper._ET + ".dbo.sj_yyfx_fxbg_zb zb on zb.ssdcid=ssdc.ssdcid and zb.zt=0 " +
                              " ";
                            // fxwb is 1 when a zt = 0 zb row exists for the ssdcid and 0
                            // otherwise. yyfxid is null in the 0 case.
                            sFliter = "ssdc.*," + DbHelper._ET + ".dbo.fun_sznl(ssdc.csrq,getdate(),''2'') as sznl,case when zb.yyfxid is not null then 1 else 0 end as fxwb,zb.yyfxid ";
                            orderBytype = "rq";
                        }
                    }
                    else
                    {
                        orderBytype = "rq";
                        // zt = 0 is added only on this path. The et view branch adds no zt
                        // condition of its own.
                        sbFilter.Append(" and ssdc.zt=0");
                        sTableName =   DbHelper._ET + ".dbo.sj_yyfx_ssdc ssdc inner join " + DbHelper._DM + ".dbo.dm_xtgl_dwdm dwdm on ssdc.dwid=dwdm.dwid and dwdm.zt=0 " + 
                                " left join  " + DbHelper._ET + ".dbo.sj_yyfx_fxbg_zb zb on zb.ssdcid=ssdc.ssdcid and zb.zt=0 ";
                        sFliter = "ssdc.*," + DbHelper._ET + ".dbo.fun_sznl(ssdc.csrq,getdate(),''2'') as sznl,case when zb.yyfxid is not null then 1 else 0 end as fxwb,zb.yyfxid ";
                    }
                    ds = JImportData.JGetDataSet("ssdc.ssdcid", sTableName, sFliter, rowStart, rowEnd, orderBytype, "desc", sbFilter.ToString() + sbfilter1.ToString() + sbfilter2.ToString() + mixfilter.ToString());
                    ds.Dispose();
                    // Rows from index 0 to the table's row count are converted, so every row the
                    // paging call returned goes into _json.
                    _json.Append(JString.DataTableToDataGrid(ds.Tables[0], 0, ds.Tables[0].Rows.Count));
                    strCode = StatusCode._200;
                    strMsg = "数据获取成功";

                }
            }
            catch (Exception ex)
            {
                strMsg = JString.ReplaceAll(ex.Message);
            }
            return JString.CallBackCode(strCode, strMsg, "data", _json.ToString().TrimEnd(','));
        }
        /// <summary>
        /// Builds one nested object for an ssdc row: its own fields, an fxwb flag, and a jcdjList
        /// where each jcdj carries its jcrsList. It adds sfz_hm and lxdh when the etid parameter
        /// resolves to a ChildRecord.
        /// </summary>
        public string MealRegistrationGrid()
        {
            JObject jObject = new JObject();
            try
            {
                // Returns at once on a failed permission check. This matches the nested-if form of
                // the other actions: the response carries the codes the check set.
                if (!bLoginCzy.AppCheckOperator(currentOperator, "sj_yyfx_ssdc", "browse", ref strCode, ref strMsg))
                {
                    return JString.CallBackCode(strCode, strMsg, "data", _json.ToString().TrimEnd(','));
                }
                string etid = requst["etid"];
                string ssdcid = requst["ssdcid"];
                ChildSurvey model = new ChildSurvey();
                MealRecord jcdj= new MealRecord();
                MealSurvey sw = new MealSurvey();
                ChildRecord xse = new ChildRecord();
                // The ChildRecord is looked up by etid independently of the ssdc row. When it is
                // null, the sfz_hm and lxdh keys are simply omitted.
                xse = ChildInfoBusiness.GetModel(currentOperator.yhid, etid);
                model = bSjyyfxssdc.GetModel(currentOperator.yhid, ssdcid);
                if (model!=null)
                {
                    jObject = JObject.Parse(JsonHelper.SerializeObject(model));
                    // fxwb is true as soon as any zt = 0 row in the zb table carries this ssdcid,
                    // whatever the number of such rows.
                    List<NutritionReportIndicator> zb = bSjyyfxfxbgzb.GetModelFilter(currentOperator.yhid, " and zt=0 and ssdcid='" + model.ssdcid + "'");
                    if (zb.Count > 0)
                    {
                        jObject.Add("fxwb", true);
                    }else
                        jObject.Add("fxwb",false);
                    List<MealRecord> jcdjlist = bSjyyfxjcdj.GetModelFilter(currentOperator.yhid, "   and zt=0 and ssdcid='" + model.ssdcid + "' ");
                    if (jcdjlist.Count > 0)
                    {
                        JObject jObject2 = new JObject();
                        JArray jArray = new JArray();
                        foreach (MealRecord item in jcdjlist)
                        {
                            // Each listed jcdj is loaded again by its jcdjid before it is
                            // serialized. Its zt = 0 jcrs rows are then attached under jcrsList.
                            jcdj = bSjyyfxjcdj.GetModel(currentOperator.yhid, item.jcdjid);
                            jObject2=JObject.Parse(JsonHelper.SerializeObject(jcdj));
                            List<MealDiner> list = bSjyyfxjcrs.GetModelFilter(currentOperator.yhid, "   and zt=0 and jcdjid='" + item.jcdjid + "' ");
                            jObject2.Add("jcrsList", JArray.Parse(Newtonsoft.Json.JsonConvert.SerializeObject(list)));
                            jArray.Add(jObject2);
                        }
                        jObject.Add("jcdjList", jArray);
                    }
                    else
                    {
                        // With no jcdj rows, the key holds the string "[]" rather than an empty
                        // array, so clients must accept either a string or an array for jcdjList.
                        jObject.Add("jcdjList", "[]");
                    }
                    if (xse!=null)
                    {
                        jObject.Add("sfz_hm",xse.sfz_hm);
                        jObject.Add("lxdh", xse.lxdh);
                    }
                }
                else
                {
                    // Only strMsg is set here. strCode is not changed and nothing is appended to
                    // _json.
                    strMsg = "没有找到对应的询问法数据";
                }



                // Success is reported, and the object serialized into _json, only when no earlier
                // step left text in strMsg.
                if (string.IsNullOrEmpty(strMsg))
                {
                    strCode = StatusCode._200;
                    strMsg = "数据读取成功";
                    _json.Append(JsonHelper.SerializeObject(jObject));
                }
            }
            catch (Exception ex)
            {
                strMsg = JString.ReplaceAll(ex.Message.ToString());
            }
            return JString.CallBackCode(strCode, strMsg, "data", _json.ToString().TrimEnd(','));
        }
        /// <summary>
        /// Loads one MealRecord by jcdjid and returns its serialized fields as a single object. A
        /// missing row produces a message and no data.
        /// </summary>
        public string ReadMealRegistration()
        {
            JObject jObject = new JObject();
            try
            {
                string etid = requst["etid"];
                string jcdjid = requst["jcdjid"];
                MealRecord model = new MealRecord();
                model = bSjyyfxjcdj.GetModel(currentOperator.yhid, jcdjid);
                if (model != null)
                {
                    jObject = JObject.Parse(JsonHelper.SerializeObject(model));
                }
                else
                {
                    strMsg = "没有找到对应的儿童就餐登记数据";
                }


                if (string.IsNullOrEmpty(strMsg))
                {
                    strCode = StatusCode._200;
                    strMsg = "数据读取成功";
                    _json.Append(JsonHelper.SerializeObject(jObject));
                }
            }
            catch (Exception ex)
            {
                strMsg = JString.ReplaceAll(ex.Message.ToString());
            }
            return JString.CallBackCode(strCode, strMsg, "data", _json.ToString().TrimEnd(','));
        }
        /// <summary>
        /// Confirms the jcdj row exists, then returns its zt = 0 MealSurvey rows under swdjList.
        /// These are the rows swdjSave writes with that jcdjid.
        /// </summary>
        public string MealSurveyGrid()
        {
            JObject jObject = new JObject();
            try
            {
                string etid = requst["etid"];
                string jcdjid = requst["jcdjid"];
                MealRecord model = new MealRecord();
                MealSurvey sw = new MealSurvey();
                model = bSjyyfxjcdj.GetModel(currentOperator.yhid, jcdjid);
                if (model != null)
                {
                    List<MealSurvey> list = bSjyyfxsw.GetModelFilter(currentOperator.yhid, "   and zt=0 and jcdjid='" + model.jcdjid + "' ");
                    if (list.Count > 0)
                    {
                        jObject.Add("swdjList", JArray.Parse(Newtonsoft.Json.JsonConvert.SerializeObject(list)));
                    }
                    else
                    {
                        // As in MealRegistrationGrid, an empty result is stored as the string "[]"
                        // rather than an empty array.
                        jObject.Add("swdjList", "[]");
                    }
                }
                else
                {
                    strMsg = "没有找到对应的儿童就餐登记数据";
                }


                if (string.IsNullOrEmpty(strMsg))
                {
                    strCode = StatusCode._200;
                    strMsg = "数据读取成功";
                    _json.Append(JsonHelper.SerializeObject(jObject));
                }
            }
            catch (Exception ex)
            {
                strMsg = JString.ReplaceAll(ex.Message.ToString());
            }
            return JString.CallBackCode(strCode, strMsg, "data", _json.ToString().TrimEnd(','));
        }

        /// <summary>
        /// Pivots the zt = 0 MealDiner rows of one jcdj into four row objects, one for each cb
        /// literal matched below. Each matching diner becomes a key built from "rs" and its nl
        /// and/or ry, with rs as the value.
        /// </summary>
        public string jcrsGrid()
        {
            JObject jObject = new JObject();
            try
            {
                string jcdjid = requst["jcdjid"];
                MealRecord model = new MealRecord();
                MealDiner jcrs = new MealDiner();
                model = bSjyyfxjcdj.GetModel(currentOperator.yhid, jcdjid);
                //jObject人员数据
                JArray jArray= new JArray();
                JObject jObjectZC = new JObject();
                jObjectZC.Add("cb", "早餐");
                JObject jObjectWC = new JObject();
                jObjectWC.Add("cb", "午餐");
                JObject jObjectWAC = new JObject();
                jObjectWAC.Add("cb", "晚餐");
                JObject jObjectDX = new JObject();
                jObjectDX.Add("cb", "点心");

                if (model != null)
                {
                    // A diner row is used only when its nl equals one of these values. Rows with
                    // any other nl are skipped. The values are distinct, so each row matches at
                    // most once.
                    double[] nl = { 1, 2, 3, 4, 5, 6, 7, 8, 9, 10, 11, 12, 13, 14, 15, 16, 17, 18, 20, 45, 60 };
                    // The filter text ends with an ORDER BY clause. Any text appended after this
                    // string would follow that clause.
                    List<MealDiner> list = bSjyyfxjcrs.GetModelFilter(currentOperator.yhid, "   and zt=0 and jcdjid='" + model.jcdjid + "' order by cb asc ");
                    foreach (MealDiner item in list)
                    {
                        // Within each cb block, lb picks the key form. 青年 gives "rs" + ry, 老年
                        // gives "rs" + nl + ry, and any other lb gives "rs" + nl. For example, nl
                        // 3 with another lb gives "rs3".
                        if (item.cb == "早餐")
                        {
                            if (item.lb == "青年")
                            {
                                for (int i = 0; i < nl.Length; i++)
                                {
                                    if (item.nl == Convert.ToDouble(nl[i]))
                                    {
                                        // JObject.Add throws when the key already exists. Two
                                        // diner rows with the same cb that produce the same key
                                        // therefore end the action through the catch, with the
                                        // exception text in strMsg.
                                        jObjectZC.Add("rs" + item.ry, item.rs);
                                    }
                                }
                            }
                            else if (item.lb == "老年")
                            {
                                for (int i = 0; i < nl.Length; i++)
                                {
                                    if (item.nl == Convert.ToDouble(nl[i]))
                                    {
                                        jObjectZC.Add("rs" + item.nl.ToString() + item.ry, item.rs);
                                    }
                                }

                            }else
                                for (int i = 0; i < nl.Length; i++)
                                {
                                    if (item.nl == Convert.ToDouble(nl[i]))
                                    {
                                        jObjectZC.Add("rs" +Convert.ToString(nl[i]), item.rs);
                                    }
                                }
                        }


                        // Same key rules as the first block, writing into the second object. cb
                        // values other than the four literals are ignored.
                        if (item.cb == "午餐")
                        {
                            if (item.lb == "青年")
                            {
                                for (int i = 0; i < nl.Length; i++)
                                {
                                    if (item.nl == Convert.ToDouble(nl[i]))
                                    {
                                        jObjectWC.Add("rs" + item.ry, item.rs);
                                    }
                                }
                            }
                            else if (item.lb == "老年")
                            {
                                for (int i = 0; i < nl.Length; i++)
                                {
                                    if (item.nl == Convert.ToDouble(nl[i]))
                                    {
                                        jObjectWC.Add("rs" + item.nl.ToString() + item.ry, item.rs);
                                    }
                                }

                            }
                            else
                            {
                                for (int i = 0; i < nl.Length; i++)
                                {
                                    if (item.nl == Convert.ToDouble(nl[i]))
                                    {
                                        jObjectWC.Add("rs" + Convert.ToString(nl[i]), item.rs);
                                    }
                                }
                            }
                        }


                        // Same key rules again, writing into the third object.
                        if (item.cb == "晚餐")
                        {
                            if (item.lb == "青年")
                            {
                                for (int i = 0; i < nl.Length; i++)
                                {
                                    if (item.nl == Convert.ToDouble(nl[i]))
                                    {
                                        jObjectWAC.Add("rs" + item.ry, item.rs);
                                    }
                                }
                            }
                            else if (item.lb == "老年")
                            {
                                for (int i = 0; i < nl.Length; i++)
                                {
                                    if (item.nl == Convert.ToDouble(nl[i]))
                                    {
                                        jObjectWAC.Add("rs" + item.nl.ToString() + item.ry, item.rs);
                                    }
                                }

                            }
                            else
                            {
                                for (int i = 0; i < nl.Length; i++)
                                {
                                    if (item.nl == Convert.ToDouble(nl[i]))
                                    {
                                        jObjectWAC.Add("rs" + Convert.ToString(nl[i]), item.rs);
                                    }
                                }
                            }
                        }


                        // Same key rules again, writing into the fourth object.
                        if (item.cb == "点心")
                        {
                            if (item.lb == "青年")
                            {
                                for (int i = 0; i < nl.Length; i++)
                                {
                                    if (item.nl == Convert.ToDouble(nl[i]))
                                    {
                                        jObjectDX.Add("rs" + item.ry, item.rs);
                                    }
                                }
                            }
                            else if (item.lb == "老年")
                            {
                                for (int i = 0; i < nl.Length; i++)
                                {
                                    if (item.nl == Convert.ToDouble(nl[i]))
                                    {
                                        jObjectDX.Add("rs" + item.nl.ToString() + item.ry, item.rs);
                                    }
                                }

                            }
                            else
                            {
                                for (int i = 0; i < nl.Length; i++)
                                {
                                    if (item.nl == Convert.ToDouble(nl[i]))
                                    {
                                        jObjectDX.Add("rs" + Convert.ToString(nl[i]), item.rs);
                                    }
                                }
                            }
                        }
                    }
                    // The fixed order of these four adds decides the row order the client
                    // receives.
                    jArray.Add(jObjectZC);
                    jArray.Add(jObjectWC);
                    jArray.Add(jObjectWAC);
                    jArray.Add(jObjectDX);

                    jObject.Add("jcrsArr", jArray);






                }
                else
                {
                    // Only strMsg is set. No jcrsArr is produced, and _json is left unchanged.
                    strMsg = "没有找到对应的儿童就餐登记数据";
                }


                if (string.IsNullOrEmpty(strMsg))
                {
                    strCode = StatusCode._200;
                    strMsg = "数据读取成功";
                    _json.Append(JsonHelper.SerializeObject(jObject));
                }
            }
            catch (Exception ex)
            {
                strMsg = JString.ReplaceAll(ex.Message.ToString());
            }
            // The response carries _json with any trailing comma trimmed, along with the current
            // strCode and strMsg.
            return JString.CallBackCode(strCode, strMsg, "data", _json.ToString().TrimEnd(','));
        }
    }
}
