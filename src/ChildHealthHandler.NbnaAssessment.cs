/*
 * Answers web requests for nutrition analysis reports and for the NBNA newborn 20-item behavioural
 * neurological assessment, reading parameters from requst and replying through
 * JString.CallBackCode with strCode, strMsg and whatever JSON was appended to _json. The report
 * methods build SQL filters or load report models, then assemble a JObject payload. The NBNA
 * methods save, soft-delete, page through and read a screening header stored in sj_etzqfz_pcxm
 * with pcdm etzqfz_sjxt_nbna, together with its item rows. Saving calls pcxmWriteModel to fill the
 * header from the request, then runs item and header SQL as one transaction. Each method treats an
 * empty strMsg as meaning nothing failed, so strMsg, strCode and _json are handler-level state
 * shared by these steps.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Text;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.SessionState;
using System.Reflection;
using System.Threading.Tasks;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using JGeneral;
using JDBGeneral;
using DataModels;
using BusinessLogic;
namespace AppEtbj
{
    public partial class ChildHealthHandler
    {
        # region 验证是否为数字
        //验证是否为数字
        public bool IsNumeric(string input)
        {
            // Checks every character with Char.IsDigit, which also accepts non-ASCII Unicode
            // decimal digits. An empty string has no characters and so returns true, and a null
            // input throws. The callers in pcxmWriteModel test IsNullOrEmpty first. For example,
            // "1024" returns true and "12a" returns false at the 'a'.
            foreach (var t in input)
            {
                if (!Char.IsDigit(t))
                    return false;
            }
            return true;
        }

        #endregion

        #region 营养分析报告查询
        /// <summary>
        /// 营养分析报告查询
        /// </summary>
        public string GetAnalysisReportList()
        {
            // Builds an AND-only filter from the optional request fields, joins three tables and
            // returns every matching row under the key zbList.
            JObject zbjson = new JObject();
            string dqid = requst["dqid"];
            string dwid = requst["dwid"];
            try
            {
                StringBuilder strwhere = new StringBuilder();
                NutritionReportIndicator sj_yyfx_fxbg_zb = new NutritionReportIndicator();
                if (!string.IsNullOrEmpty(requst["xm"]))
                {
                    // The name filter is a substring match: the escaped value is wrapped in % on
                    // both sides of a LIKE.
                    strwhere.Append(" and ssdc.mc like '%" + EscapeSqlLiteral(requst["xm"]) + "%' ");
                }
                //起始日期查询
                if (!string.IsNullOrEmpty(requst["qsrq"]))
                {
                    // Dates arrive in GMT text form and are converted to local time, then cut to
                    // yyyy-MM-dd. Any time of day is dropped, so the lower bound starts at
                    // midnight of that local day.
                    strwhere.Append(" and yyfx.qsrq>='" + JString.GMTToLocal(requst["qsrq"]).ToString("yyyy-MM-dd") + "'");
                }
                //终止日期查询
                if (!string.IsNullOrEmpty(requst["zzrq"]))
                {
                    // The end bound uses <= on a date-only literal. Against a datetime column this
                    // only matches rows at midnight of the end day or earlier. It does not widen
                    // to the whole day the way the fxrq and grid filters do.
                    strwhere.Append(" and yyfx.zzrq<='" + JString.GMTToLocal(requst["zzrq"]).ToString("yyyy-MM-dd") + "'");
                }
                //分析日期查询
                if (!string.IsNullOrEmpty(requst["fxrq"]))
                {
                    // A single analysis date becomes a one-day half-open range: fxrq on day D
                    // gives >= D and < D+1, so any time within day D matches.
                    strwhere.Append(" and yyfx.fxrq>='" + JString.GMTToLocal(requst["fxrq"]).ToString("yyyy-MM-dd") + "'");
                    strwhere.Append(" and yyfx.fxrq<'" + JString.GMTToLocal(requst["fxrq"]).AddDays(1).ToString("yyyy-MM-dd") + "'");
                }
                if (!string.IsNullOrEmpty(requst["ts"]))
                {
                    strwhere.Append(" and yyfx.ts='" + EscapeSqlLiteral(requst["ts"]) + "' ");
                }
                //分析方法查询
                if (!string.IsNullOrEmpty(requst["fxff"]))
                {
                    strwhere.Append(" and ssdc.fxff='" + EscapeSqlLiteral(requst["fxff"]) + "' ");
                }
                if (!string.IsNullOrEmpty(requst["cxmc"]))
                {
                    strwhere.Append(" and ssdc.cxmc='" + EscapeSqlLiteral(requst["cxmc"]) + "' ");
                }
                //单位查询
                if (!string.IsNullOrEmpty(requst["dwid"]))
                {
                    // This filters on the survey row's unit. The join below links units through
                    // the indicator row's dwid.
                    strwhere.Append(" and ssdc.dwid='" + EscapeSqlLiteral(requst["dwid"]) + "' ");
                }
                // The where clause starts with 1=1 so every appended filter can begin with " and
                // ". Only rows whose zt is 0 in all three tables are returned.
                string sql = "select ssdc.mc,ssdc.fbt,ssdc.fxff,dwdm.dqid, yyfx.* "
                            + @"from " + JDBGeneral.DbHelper._ET + @".dbo.sj_yyfx_ssdc ssdc inner join " + JDBGeneral.DbHelper._ET + @".dbo.sj_yyfx_fxbg_zb yyfx on ssdc.ssdcid=yyfx.ssdcid
                                inner join " + JDBGeneral.DbHelper._DM + @".dbo.dm_xtgl_dwdm dwdm on dwdm.dwid=yyfx.dwid
                                where 1=1 and dwdm.zt=0 and ssdc.zt=0 and yyfx.zt=0 " + strwhere.ToString();
                var list = DbHelper.QueryArr(sql);

                zbjson.Add("zbList", list);
                // Output is written only if no earlier step put a message in strMsg. If strMsg is
                // already set, the response carries that message and an empty data part.
                if (string.IsNullOrEmpty(strMsg))
                {
                    strCode = StatusCode._200;
                    strMsg = "数据读取成功";
                    _json.Append(JsonHelper.SerializeObject(zbjson));
                }

            }
            catch (Exception ex)
            {
                // Any exception is reported to the client by putting its cleaned message into
                // strMsg. strCode is left as it was, and _json gets nothing from this call.
                strMsg = JGeneral.JString.ReplaceAll(ex.Message.ToString());

            }
            // TrimEnd(',') strips a trailing comma from the accumulated _json before it is wrapped
            // in the callback envelope.
            return JGeneral.JString.CallBackCode(strCode, strMsg, "data", _json.ToString().TrimEnd(','));
        }
        #endregion

        #region 营养分析报告查看
        /// <summary>
        /// 营养分析报告查看
        /// </summary>
        public string GetAnalysisReportView()
        {
            JObject zbjson = new JObject();
            try
            {
                string yyfxid = requst["yyfxid"];
                StringBuilder strwhere = new StringBuilder();
                NutritionReportIndicator model = new NutritionReportIndicator();
                ChildSurvey sj_yyfx_ssdc = new ChildSurvey();
                // Loads the report by yyfxid. If the report is not found, an empty object is still
                // returned with status 200.
                model = bSjyyfxfxbgzb.GetModel(currentOperator.yhid, yyfxid);
                if (model != null)
                {
                    // The survey row is needed later: its cxmc and szn select the recommended-food
                    // list.
                    sj_yyfx_ssdc = bSjyyfxssdc.GetModel(currentOperator.yhid, model.ssdcid);
                    // Starts from the serialized report itself, so all its properties become
                    // top-level keys, and then adds the child lists next to them.
                    zbjson = JObject.Parse(JsonHelper.SerializeObject(model));
                    // Each child list is filtered to live rows (zt=0) belonging to this yyfxid.
                    List<NutritionEvaluation> yypjlist = bSjyyfxfxbgyypj.GetModelFilter(currentOperator.yhid, "   and zt=0 and yyfxid='" + EscapeSqlLiteral(yyfxid) + "' ");
                    if (yypjlist.Count > 0)
                    {
                        zbjson.Add("yypjList", JArray.Parse(JsonConvert.SerializeObject(yypjlist)));
                    }
                    else
                    {
                        // When there are no rows, the key gets the string "[]" rather than a JSON
                        // array token. Clients therefore see a quoted string in the empty case.
                        zbjson.Add("yypjList", @"[]");
                    }
                    List<FoodConsumptionSummary> swxhfnlist = bSjyyfxfxbgswxhfn.GetModelFilter(currentOperator.yhid, "   and zt=0 and yyfxid='" + EscapeSqlLiteral(yyfxid) + "' ");
                    if (swxhfnlist.Count > 0)
                    {
                        // The food consumption list is published under the key swfhList, which
                        // differs from the variable name swxhfnlist.
                        zbjson.Add("swfhList", JArray.Parse(JsonConvert.SerializeObject(swxhfnlist)));
                    }
                    else
                    {
                        zbjson.Add("swfhList", @"[]");
                    }
                    List<EnergySourceReport> nllylist = bSjyyfxfxbgnlly.GetModelFilter(currentOperator.yhid, "   and zt=0 and yyfxid='" + EscapeSqlLiteral(yyfxid) + "' ");
                    if (nllylist.Count > 0)
                    {
                        zbjson.Add("nllyList", JArray.Parse(JsonConvert.SerializeObject(nllylist)));
                    }
                    else
                    {
                        zbjson.Add("nllyList", @"[]");
                    }
                    List<ProteinSourceReport> dbzlylist = bSjyyfxfxbgdbzly.GetModelFilter(currentOperator.yhid, "   and zt=0 and yyfxid='" + EscapeSqlLiteral(yyfxid) + "' ");
                    if (dbzlylist.Count > 0)
                    {
                        zbjson.Add("dbzlyList", JArray.Parse(JsonConvert.SerializeObject(dbzlylist)));
                    }
                    else
                    {
                        zbjson.Add("dbzlyList", @"[]");
                    }
                    List<EnergyDistribution> nlfblist = bSjyyfxfxbgnlfb.GetModelFilter(currentOperator.yhid, "   and zt=0 and yyfxid='" + EscapeSqlLiteral(yyfxid) + "' ");
                    if (nlfblist.Count > 0)
                    {
                        zbjson.Add("cbnlfbList", JArray.Parse(JsonConvert.SerializeObject(nlfblist)));
                    }
                    else
                    {
                        zbjson.Add("cbnlfbList", @"[]");
                    }
                    // The recommendations are not tied to the report. They are matched on the
                    // survey's cxmc and its szn, which is compared as text against Qsnl.
                    List<NutritionRecommendation> tjsplist = bDmyyfxyhdy.GetModelFilter(currentOperator.yhid, " and zt=0  and Cxmc='" + EscapeSqlLiteral(sj_yyfx_ssdc.cxmc) + "' and Qsnl='" + EscapeSqlLiteral(sj_yyfx_ssdc.szn.ToString()) + "' ");
                    if (tjsplist.Count > 0)
                    {
                        zbjson.Add("tjspList", JArray.Parse(JsonConvert.SerializeObject(tjsplist)));
                    }
                    else
                    {
                        zbjson.Add("tjspList", @"[]");
                    }


                }
                if (string.IsNullOrEmpty(strMsg))
                {
                    strCode = StatusCode._200;
                    strMsg = "数据读取成功";
                    _json.Append(JsonHelper.SerializeObject(zbjson));
                }

            }
            catch (Exception ex)
            {
                strMsg = JGeneral.JString.ReplaceAll(ex.Message.ToString());

            }
            return JGeneral.JString.CallBackCode(strCode, strMsg, "data", _json.ToString().TrimEnd(','));

        }

        #endregion

        #region 新生儿20项行为神经评定（NBNA）

        #region 新生儿20项行为神经评定（NBNA）保存 

        /// <summary>
        /// 新生儿20项行为神经评定（NBNA）保存
        /// </summary>
        /// <returns></returns>
        public string xsesjSave()
        {
            try
            {
                // Continues only if the operator holds add rights on sj_etzqfz_pcxm.
                // AppCheckOperator can write strCode and strMsg through its ref parameters.
                if (bLoginCzy.AppCheckOperator(currentOperator, "sj_etzqfz_pcxm", "add", ref strCode, ref strMsg))
                {

                    ArrayList items = new ArrayList();
                    ArrayList ListRz = new ArrayList();      //日志文件
                    AdhdScreening sj_etzqfz_pcxm = new AdhdScreening();
                    AdhdItem sj_etzqfz_pcmx = new AdhdItem();
                    sj_etzqfz_sjxt_nbna_pcmx sj_etzqfz_sjxt_nbna_pcmx = new sj_etzqfz_sjxt_nbna_pcmx();
                    ChildRecord xse = new ChildRecord();
                    string pcid = requst["pcid"];                  //筛查id
                    string etid = requst["etid"];                  //儿童id
                    xse = ChildInfoBusiness.GetModel(currentOperator.yhid, etid);       //儿童
                    // flag records whether the header is new. It decides below between AddSql and
                    // UpdateSql for the header.
                    bool flag = false;                             //是否新增
                    #region  保存筛查项目
                    // A non-empty pcid means an existing header is edited: it is loaded and only
                    // its modification stamps are refreshed here. The rest comes from
                    // pcxmWriteModel.
                    if (!string.IsNullOrEmpty(requst["pcid"]))
                    {
                        flag = false;
                        sj_etzqfz_pcxm = bSjetzqfzpcxm.GetModel(currentOperator.yhid, pcid);//筛查项目
                        if (sj_etzqfz_pcxm != null)
                        {
                            sj_etzqfz_pcxm.last_modified = DateTime.Now;
                            sj_etzqfz_pcxm.gxczyxm = currentOperator.xm;
                            sj_etzqfz_pcxm.gxrq = DateTime.Now;
                        }
                    }
                    else
                    {
                        // With no pcid a new header is built. It gets a fresh id from
                        // JImportData.GetTableid for the operator's unit, the fixed NBNA code and
                        // name, and zt 0 so that list and read queries see it.
                        flag = true;
                        sj_etzqfz_pcxm = new AdhdScreening();       //筛查项目
                        sj_etzqfz_pcxm.pcid = JImportData.GetTableid(currentOperator.dwid);//筛查id
                        sj_etzqfz_pcxm.yhid = currentOperator.yhid;                        //用户id
                        sj_etzqfz_pcxm.etid = requst["etid"];//儿童id
                        sj_etzqfz_pcxm.pcdm = "etzqfz_sjxt_nbna";       //筛查代码
                        sj_etzqfz_pcxm.pcmc = "新生儿20项行为神经评定（NBNA）";                    //筛查名字
                        sj_etzqfz_pcxm.cjczyxm = currentOperator.xm;  //添加人
                        sj_etzqfz_pcxm.dwid = currentOperator.dwid;//单位id
                        sj_etzqfz_pcxm.last_modified = DateTime.Now;
                        sj_etzqfz_pcxm.zt = 0;
                        sj_etzqfz_pcxm.dwid = currentOperator.dwid;
                        sj_etzqfz_pcxm.cjrq = DateTime.Now;
                    }
                    // Applies the shared request fields (dates, ages, results, doctor and unit) to
                    // the header. This happens for both the new and the existing case.
                    pcxmWriteModel(sj_etzqfz_pcxm, xse);
                    #endregion
                    #region 保存模型 

                    string data = requst["data"];
                    // data must be a JSON array of item objects. Each element is either an update
                    // (non-empty sjid) or an insert (empty sjid).
                    JArray childrenArray = (JArray)JsonConvert.DeserializeObject(data);
                    foreach (JToken info in childrenArray)
                    {
                        // An existing item is updated only if its sjid still resolves. An unknown
                        // sjid produces no SQL at all, and the element is skipped.
                        if (!string.IsNullOrEmpty(info["sjid"].ToString()))
                        {
                            sj_etzqfz_sjxt_nbna_pcmx = bSjetzqfzsjxtnbnapcmx.GetModel(currentOperator.yhid, info["sjid"].ToString());
                            if (sj_etzqfz_sjxt_nbna_pcmx != null)
                            {
                                sj_etzqfz_sjxt_nbna_pcmx.xh = Convert.ToInt16(info["xh"]);
                                sj_etzqfz_sjxt_nbna_pcmx.dm = info["dm"].ToString();
                                sj_etzqfz_sjxt_nbna_pcmx.lb = info["lb"].ToString();
                                sj_etzqfz_sjxt_nbna_pcmx.mc = info["mc"].ToString();
                                // The (bool?) cast maps a missing, null or false ypc to false.
                                // Only a JSON true gives true.
                                sj_etzqfz_sjxt_nbna_pcmx.ypc = (bool?)info["ypc"] == true;
                                sj_etzqfz_sjxt_nbna_pcmx.jg = info["jg"].ToString();
                                // pf is set only when a score is supplied, otherwise the model
                                // keeps its prior value. Convert.ToByte throws for values outside
                                // 0 to 255, and that aborts the whole save.
                                if (!string.IsNullOrEmpty(info["pf"].ToString()))
                                    sj_etzqfz_sjxt_nbna_pcmx.pf = Convert.ToByte(info["pf"]);
                                // A missing bz key gives an empty string, but a JSON null gives
                                // whatever ToString returns for a null token.
                                sj_etzqfz_sjxt_nbna_pcmx.bz = info["bz"] == null ? "" : info["bz"].ToString();
                                sj_etzqfz_sjxt_nbna_pcmx.last_modified = DateTime.Now;
                                sj_etzqfz_sjxt_nbna_pcmx.zt = 0;
                                sj_etzqfz_sjxt_nbna_pcmx.bbh = DateTime.Now;
                                items.Add(bSjetzqfzsjxtnbnapcmx.UpdateSql(sj_etzqfz_sjxt_nbna_pcmx));
                            }
                        }
                        else
                        {
                            // New items get their own id and are attached to the header's pcid.
                            // For a new header, that pcid was generated above in this same
                            // request.
                            sj_etzqfz_sjxt_nbna_pcmx = new sj_etzqfz_sjxt_nbna_pcmx();
                            sj_etzqfz_sjxt_nbna_pcmx.sjid = JImportData.GetTableid(currentOperator.dwid);       //明细id
                            sj_etzqfz_sjxt_nbna_pcmx.yhid = currentOperator.yhid;
                            sj_etzqfz_sjxt_nbna_pcmx.pcid = sj_etzqfz_pcxm.pcid;          //筛查id
                            sj_etzqfz_sjxt_nbna_pcmx.dwid = currentOperator.dwid;
                            sj_etzqfz_sjxt_nbna_pcmx.xh = Convert.ToInt16(info["xh"]);
                            sj_etzqfz_sjxt_nbna_pcmx.dm = info["dm"].ToString();
                            sj_etzqfz_sjxt_nbna_pcmx.lb = info["lb"].ToString();
                            sj_etzqfz_sjxt_nbna_pcmx.mc = info["mc"].ToString();
                            sj_etzqfz_sjxt_nbna_pcmx.ypc = (bool?)info["ypc"] == true;
                            sj_etzqfz_sjxt_nbna_pcmx.jg = info["jg"].ToString();
                            if (!string.IsNullOrEmpty(info["pf"].ToString()))
                                sj_etzqfz_sjxt_nbna_pcmx.pf = Convert.ToByte(info["pf"]);
                            sj_etzqfz_sjxt_nbna_pcmx.bz = info["bz"] == null ? "" : info["bz"].ToString();
                            sj_etzqfz_sjxt_nbna_pcmx.last_modified = DateTime.Now;
                            sj_etzqfz_sjxt_nbna_pcmx.zt = 0;
                            sj_etzqfz_sjxt_nbna_pcmx.bbh = DateTime.Now;
                            items.Add(bSjetzqfzsjxtnbnapcmx.AddSql(sj_etzqfz_sjxt_nbna_pcmx));
                        }
                    }
                    #endregion 保存模型
                    #region 执行保存
                    // Header SQL is queued after all item SQL. All of it runs in one transaction,
                    // so either every statement applies or none does.
                    if (flag)
                    {
                        items.Add(bSjetzqfzpcxm.AddSql(sj_etzqfz_pcxm));
                    }
                    else
                    {
                        items.Add(bSjetzqfzpcxm.UpdateSql(sj_etzqfz_pcxm));
                    }

                    // A message set by AppCheckOperator or another step turns the whole save into
                    // a 400 failure without touching the database.
                    if (string.IsNullOrEmpty(strMsg))
                    {
                        DbHelper.ExecuteSqlTran(items);
                        strCode = StatusCode._200;
                        strMsg = "数据保存成功";
                        #region 操作日志
                        // The log batch runs on a background task after the main transaction has
                        // been committed. A failure there is written to the exception log and does
                        // not change the response already decided.
                        Task ParentTask = new Task(() =>
                        {
                            try
                            {
                                if (ListRz.Count > 0)
                                {
                                    DbHelper.ExecuteSqlTran(ListRz);
                                }
                            }
                            catch (Exception ex)
                            {
                                bRzexcption.WriteExcption(MethodInfo.GetCurrentMethod().Name, ex, currentOperator);
                            }
                        }
                        );
                        ParentTask.Start();
                        #endregion
                    }
                    else
                    {
                        // Only this branch sets status 400 explicitly. Exceptions leave strCode
                        // unchanged and report through strMsg alone.
                        strCode = StatusCode._400;
                        strMsg = "数据保存失败！";
                    }
                    #endregion
                }

            }
            catch (Exception ex)
            {
                strMsg = JGeneral.JString.ReplaceAll(ex.Message.ToString());
            }
            string strjson = JGeneral.JString.CallBackCode(strCode, strMsg, "data", _json.ToString().TrimEnd(','));

            return strjson;
        }
        #endregion 新生儿20项行为神经评定（NBNA）保存

        #region 新生儿20项行为神经评定（NBNA）删除

        /// <summary>
        /// 新生儿20项行为神经评定（NBNA）删除
        /// </summary>
        /// <returns></returns>
        public string xsesjDelete()
        {
            try
            {
                // Requires delete rights. strMsg is cleared afterwards, so only messages from this
                // method decide the reply.
                if (bLoginCzy.AppCheckOperator(currentOperator, "sj_etzqfz_pcxm", "delete", ref strCode, ref strMsg))
                {
                    strMsg = string.Empty;
                    string pcid = requst["pcid"];
                    if (!string.IsNullOrEmpty(pcid))
                    {
                        AdhdScreening pcxm = bSjetzqfzpcxm.GetModel(currentOperator.yhid, pcid);
                        if (pcxm != null)
                        {
                            // Only the unit that owns the header may delete it. Other units get a
                            // message, and no SQL is run.
                            if (pcxm.dwid == currentOperator.dwid)
                            {
                                ArrayList items = new ArrayList();
                                #region 保存筛查项目
                                // Deletion is soft: the header's zt goes to 1, which hides it from
                                // the zt=0 filters in the grid and read queries. Its item rows are
                                // left unchanged.
                                pcxm.zt = 1;
                                items.Add(bSjetzqfzpcxm.UpdateSql(pcxm));
                                #endregion
                                // ExecuteSqlTranVal is asked first and can fill strMsg. The batch
                                // is run through ExecuteSqlTran only when it returns true.
                                if (DbHelper.ExecuteSqlTranVal(items, ref strMsg))
                                {
                                    DbHelper.ExecuteSqlTran(items);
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
                strMsg = JGeneral.JString.ReplaceAll(ex.Message);
            }
            // The data part is always an empty array. Success or failure shows only in strCode and
            // strMsg.
            return JGeneral.JString.CallBackCode(strCode, strMsg, "data", "[]");
        }
        #endregion 新生儿20项行为神经评定（NBNA）删除

        #region 新生儿20项行为神经评定（NBNA）数据网格

        /// <summary>
        /// 新生儿20项行为神经评定（NBNA）数据网格
        /// </summary>
        /// <returns></returns>
        public string xsesjGrid()
        {
            try
            {
                if (bLoginCzy.AppCheckOperator(currentOperator, "sj_etzqfz_pcxm", "browse", ref strCode, ref strMsg))
                {
                    strMsg = string.Empty;
                    string fields = string.Empty;
                    string join = string.Empty;
                    StringBuilder sWhere = new StringBuilder();
                    string etid = requst["etid"];
                    string type = requst["type"];
                    if (!string.IsNullOrEmpty(requst["page"]))
                    {
                        // page is 1-based. When it is absent, _pageCurrent keeps its existing
                        // value.
                        _pageCurrent = Convert.ToInt32(requst["page"]);
                    }
                    if (_pageCurrent > 0)
                    {
                        // Converts the page into an inclusive row window: page 3 with _pageSize 10
                        // gives rowStart 21 and rowEnd 30. A page of 0 or less leaves rowStart and
                        // rowEnd as they were.
                        rowStart = (_pageCurrent - 1) * _pageSize + 1;
                        rowEnd = (_pageCurrent) * _pageSize;
                    }
                    DataSet dataSet = new DataSet();
                    if (!string.IsNullOrEmpty(requst["rq"]))
                    {
                        // rq is "start,end". Either side may be empty, so "start," sets only the
                        // lower bound and ",end" sets only the upper bound.
                        var strStart = requst["rq"].Split(',').Length > 0 ? requst["rq"].Split(',')[0] : "";
                        var strEnd = requst["rq"].Split(',').Length > 1 ? requst["rq"].Split(',')[1] : "";

                        if (!string.IsNullOrEmpty(strStart))
                        {
                            sWhere.Append(@" and pcxm.rq>='" + JString.GMTToLocal(strStart).ToString("yyyy-MM-dd") + "'");
                        }

                        if (!string.IsNullOrEmpty(strEnd))
                        {
                            // The end date is made exclusive on the next day, so records at any
                            // time on the end day are included.
                            sWhere.Append(@" and pcxm.rq<'" + JString.GMTToLocal(strEnd).AddDays(1).ToString("yyyy-MM-dd") + "'");
                        }
                    }
                    if (!string.IsNullOrEmpty(requst["xm"]))
                    {
                        sWhere.Append(@" and xse.xm like '%" + EscapeSqlLiteral(requst["xm"]) + "%'");
                    }
                    if (!string.IsNullOrEmpty(requst["xb"]))
                    {
                        sWhere.Append(@" and xse.xb='" + EscapeSqlLiteral(requst["xb"]) + "'");
                    }
                    if (!string.IsNullOrEmpty(requst["mq_xm"]))
                    {
                        sWhere.Append(@" and xse.mq_xm like  '%" + EscapeSqlLiteral(requst["mq_xm"]) + "%'");
                    }
                    if (!string.IsNullOrEmpty(requst["csrq"]))
                    {
                        var strStart = requst["csrq"].Split(',').Length > 0 ? requst["csrq"].Split(',')[0] : "";
                        var strEnd = requst["csrq"].Split(',').Length > 1 ? requst["csrq"].Split(',')[1] : "";

                        if (!string.IsNullOrEmpty(strStart))
                        {
                            sWhere.Append(@" and xse.csrq>='" + JString.GMTToLocal(strStart).ToString("yyyy-MM-dd") + "'");
                        }

                        if (!string.IsNullOrEmpty(strEnd))
                        {
                            sWhere.Append(@" and xse.csrq<'" + JString.GMTToLocal(strEnd).AddDays(1).ToString("yyyy-MM-dd") + "'");
                        }
                    }
                    if (!string.IsNullOrEmpty(requst["pcjl"]))
                    {
                        // pcjl is unqualified and resolves against the joined tables' columns.
                        sWhere.Append(@" and pcjl='" + EscapeSqlLiteral(requst["pcjl"]) + "' ");
                    }
                    if (!string.IsNullOrEmpty(requst["etid"]))
                    {
                        sWhere.Append(@" and xse.etid='" + EscapeSqlLiteral(requst["etid"]) + "'");
                    }
                    // This filter is always added, so the grid only ever lists NBNA headers
                    // whatever other filters are sent.
                    sWhere.Append(@" and pcxm.pcdm='etzqfz_sjxt_nbna'");
                    // type "查询" lists every live NBNA header. Any other value numbers each child's
                    // headers by rq descending with ROW_NUMBER and keeps rowid 1, which is the
                    // latest screening per child. Both forms require a live sj_etbj_jbzl row for
                    // the child.
                    if (type == "查询")
                    {
                        join = @DbHelper._ET + @".dbo.sj_etzqfz_pcxm pcxm " + @"inner join " + JDBGeneral.DbHelper._ET + @".dbo.sj_et_xse xse on pcxm.etid=xse.etid and pcxm.zt=0 
                                                                                                                          inner join " + JDBGeneral.DbHelper._ET + @".dbo.sj_etbj_jbzl jbzl on jbzl.etid=xse.etid and jbzl.zt=0 ";
                    }
                    else
                        join = @" (select row_number() over (PARTITION by etid order by rq desc) as rowid,* from "
                               + DbHelper._ET + @".dbo.sj_etzqfz_pcxm where zt=0 and pcdm='etzqfz_sjxt_nbna' ) as pcxm " +
                        @" inner join " + DbHelper._ET + @".dbo.sj_et_xse xse on pcxm.etid=xse.etid and pcxm.rowid=1 " +
                        @" inner join " + DbHelper._ET + @".dbo.sj_etbj_jbzl jbzl on jbzl.etid=xse.etid and jbzl.zt=0 ";
                    // Child and basic-info columns are listed before pcxm.*, so every header
                    // column is returned along with the names, address and zc.
                    fields = "xse.xm,xse.xb,xse.mq_xm,xse.fq_xm,xse.jtzz_dqfhmc,xse.jtzz_mx,jbzl.zc,pcxm.* ";
                    // JImportData.JGetDataSet is handed the key column, join, fields, row window,
                    // sort on rq descending and the built where clause. Its first table is
                    // serialized into _json.
                    dataSet = JImportData.JGetDataSet("pcxm.pcid", join, fields, rowStart, rowEnd,
                                                        "rq", "desc", sWhere.ToString());
                    dataSet.Dispose();
                    _json.Append(JsonHelper.SerializeObject(dataSet.Tables[0]));
                    strCode = StatusCode._200;
                    strMsg = "数据获取成功";
                }
            }
            catch (Exception ex)
            {
                strMsg = JGeneral.JString.ReplaceAll(ex.Message);
            }
            return JGeneral.JString.CallBackCode(strCode, strMsg, "data", _json.ToString().TrimEnd(','));
        }
        #endregion 新生儿20项行为神经评定（NBNA）数据网格

        #region 新生儿20项行为神经评定（NBNA）数据读取

        /// <summary>
        /// 新生儿20项行为神经评定（NBNA）数据读取
        /// </summary>
        public string xsesjRead()
        {
            JObject zbjson = new JObject();
            try
            {
                string etid = requst["etid"];
                string pcid = requst["pcid"];
                AdhdScreening sj_etzqfz_pcxm = new AdhdScreening();
                ChildRecord sj_et_xse = new ChildRecord();
                // The basic-info row is fetched up front. Later it only gates whether zc and kh
                // are added.
                ChildBasicInfo sj_etbj_jbzl = ChildBasicBusiness.GetModel(currentOperator.yhid, etid);
                sj_etzqfz_pcxm = bSjetzqfzpcxm.GetModel(currentOperator.yhid, pcid);
                if (sj_etzqfz_pcxm != null)
                {
                    // Header fields are copied one by one rather than serialized. The key pcdwid
                    // carries the header's pcdw value, the unit name when pcxmWriteModel resolved
                    // one, not its id field.
                    zbjson.Add("pcid", pcid); zbjson.Add("etid", etid); zbjson.Add("tjid", sj_etzqfz_pcxm.tjid); zbjson.Add("rq", sj_etzqfz_pcxm.rq);
                    zbjson.Add("nl", sj_etzqfz_pcxm.nl); zbjson.Add("yl", sj_etzqfz_pcxm.yl); zbjson.Add("sznl", sj_etzqfz_pcxm.sznl);
                    zbjson.Add("nl_jztl_yl", sj_etzqfz_pcxm.nl_jztl_yl); zbjson.Add("nl_jztl_sznl", sj_etzqfz_pcxm.nl_jztl_sznl);
                    zbjson.Add("pcdm", sj_etzqfz_pcxm.pcdm); zbjson.Add("pcmc", sj_etzqfz_pcxm.pcmc);
                    zbjson.Add("pcjl", sj_etzqfz_pcxm.pcjl); zbjson.Add("zdjy", sj_etzqfz_pcxm.zdjy);
                    zbjson.Add("pcjg", sj_etzqfz_pcxm.pcjg); zbjson.Add("ycqk", sj_etzqfz_pcxm.ycqk); zbjson.Add("pcdwid", sj_etzqfz_pcxm.pcdw);
                    zbjson.Add("pcys", sj_etzqfz_pcxm.pcys); zbjson.Add("bz", sj_etzqfz_pcxm.bz);
                    zbjson.Add("yyrq", sj_etzqfz_pcxm.yyrq); zbjson.Add("cjrq", sj_etzqfz_pcxm.cjrq);
                    zbjson.Add("cjczyxm", sj_etzqfz_pcxm.cjczyxm); zbjson.Add("zjf", sj_etzqfz_pcxm.zjf);
                }
                // Items are read whether or not the header was found, and are returned in xh order
                // so the client sees them in item sequence.
                List<sj_etzqfz_sjxt_nbna_pcmx> nbna_pcmxmodellist = bSjetzqfzsjxtnbnapcmx.GetModelFilter(currentOperator.yhid, "   and zt=0 and pcid='" + EscapeSqlLiteral(pcid) + "' order by xh asc ");
                if (nbna_pcmxmodellist.Count > 0)
                {
                    zbjson.Add("nbna_pcmx", JArray.Parse(JsonConvert.SerializeObject(nbna_pcmxmodellist)));
                }
                else
                {
                    zbjson.Add("nbna_pcmx", @"[]");
                }

                // Child details are merged over the header fields.
                sj_et_xse = ChildInfoBusiness.GetModel(currentOperator.yhid, etid);
                if (sj_et_xse != null)
                {
                    // JObject.Add throws on a duplicate key, so etid and sznl are removed first.
                    // If the header was missing, those keys do not exist and Remove simply does
                    // nothing.
                    zbjson.Remove("etid");
                    zbjson.Remove("sznl");
                    // The etid from the child record replaces the one taken from the request.
                    zbjson.Add("etid", sj_et_xse.etid);
                    zbjson.Add("xm", sj_et_xse.xm);
                    zbjson.Add("xb", sj_et_xse.xb);
                    zbjson.Add("mz", sj_et_xse.mz);
                    zbjson.Add("csrq", sj_et_xse.csrq);
                    zbjson.Add("jkda_bh", sj_et_xse.jkda_bh);
                    zbjson.Add("sfz_hm", sj_et_xse.sfz_hm);
                    zbjson.Add("cszm_bh", sj_et_xse.cszm_bh);
                    zbjson.Add("jtzz_dqfhmc", sj_et_xse.jtzz_dqfhmc);
                    zbjson.Add("jtzz_mx", sj_et_xse.jtzz_mx);
                    zbjson.Add("fq_xm", sj_et_xse.fq_xm);
                    zbjson.Add("lxdh_fq", sj_et_xse.lxdh_fq);
                    zbjson.Add("mq_xm", sj_et_xse.mq_xm);
                    zbjson.Add("lxdh_mq", sj_et_xse.lxdh_mq);
                    // sznl is recalculated from the birth date to now, replacing the header's
                    // stored age at screening time.
                    zbjson.Add("sznl", ChildBasicBusiness.SZNL(sj_et_xse.csrq, DateTime.Now));    //换算实足月龄
                    if (sj_etbj_jbzl != null)
                    {
                        // zc comes from the child record's csqk_zc flag shown as 是 or 否. It is
                        // added only when the basic-info row exists, which is also the source of
                        // kh.
                        zbjson.Add("zc", sj_et_xse.csqk_zc ? "是" : "否");
                        zbjson.Add("kh", sj_etbj_jbzl.kh);
                    }
                }
                if (string.IsNullOrEmpty(strMsg))
                {
                    strCode = StatusCode._200;
                    strMsg = "数据读取成功";
                    _json.Append(JsonHelper.SerializeObject(zbjson));
                }

            }
            catch (Exception ex)
            {
                strMsg = JGeneral.JString.ReplaceAll(ex.Message.ToString());

            }
            return JGeneral.JString.CallBackCode(strCode, strMsg, "data", _json.ToString().TrimEnd(','));
        }

        #endregion

        # region 数据模型写入方法

        /// <summary>
        /// 筛查项目模型方法
        /// </summary>
        /// <param name="pcxm"></param>
        /// <param name="xse"></param>
        /// <returns></returns>
        public AdhdScreening pcxmWriteModel(AdhdScreening pcxm, ChildRecord xse)
        {
            // rq is overwritten only when sent. Otherwise an existing header keeps its stored
            // screening date, and the ages below are derived from that date.
            if (!string.IsNullOrEmpty(requst["rq"])) pcxm.rq = JString.GMTToLocal(requst["rq"]);
            // Age at screening in three forms, all measured from the child's birth date to
            // pcxm.rq. nl must fit a byte and yl an Int16, and Convert throws otherwise.
            pcxm.sznl = ChildBasicBusiness.SZNL(xse.csrq, pcxm.rq);
            pcxm.nl = Convert.ToByte(ChildBasicBusiness.getYears(xse.csrq, pcxm.rq));
            pcxm.yl = Convert.ToInt16(ChildBasicBusiness.getMonths(xse.csrq, pcxm.rq));
            if (!string.IsNullOrEmpty(requst["nl_jztl_yl"])) pcxm.nl_jztl_yl = Convert.ToInt32(requst["nl_jztl_yl"]);
            pcxm.nl_jztl_sznl = requst["nl_jztl_sznl"];
            pcxm.pcjl = requst["pcjl"];
            // A purely numeric pcys is treated as a personnel id and replaced by that person's
            // name. Any other non-empty text is stored as typed, and an empty value is stored as
            // is.
            if (!(string.IsNullOrEmpty(requst["pcys"])) && IsNumeric(requst["pcys"]))
            {
                pcxm.pcys = UnitPersonnelBll.GetModel(currentOperator.yhid, requst["pcys"]).xm;
            }
            else
            {
                pcxm.pcys = requst["pcys"];
            }
            // A numeric pcdw is treated as a unit id: the id goes to pcdwid and the unit name to
            // pcdw. Free text only sets pcdw and leaves pcdwid unchanged.
            if (!(string.IsNullOrEmpty(requst["pcdw"])) && IsNumeric(requst["pcdw"]))
            {
                pcxm.pcdwid = requst["pcdw"];
                pcxm.pcdw = bDmxtgldwdm.GetModel(currentOperator.yhid, requst["pcdw"]).mc;
            }
            else
            {
                pcxm.pcdw = requst["pcdw"];
            }
            // zjf and the other optional numbers are parsed only when present, so an empty field
            // keeps the model's previous value. Text fields such as zdjy and bz are overwritten
            // even when empty.
            if (!string.IsNullOrEmpty(requst["zjf"])) pcxm.zjf = Convert.ToDecimal(requst["zjf"]);
            pcxm.pcjl = requst["pcjl"];
            pcxm.zdjy = requst["zdjy"];
            pcxm.pcjg = requst["pcjg"];
            pcxm.ycqk = requst["ycqk"];
            pcxm.bz = requst["bz"];
            if (!string.IsNullOrEmpty(requst["yyrq"])) pcxm.yyrq = JString.GMTToLocal(requst["yyrq"]);
            // yyys follows the same rule as pcys: a numeric id becomes the person's name, and any
            // other value is stored as sent.
            if (!(string.IsNullOrEmpty(requst["yyys"])) && IsNumeric(requst["yyys"]))
            {
                pcxm.yyys = UnitPersonnelBll.GetModel(currentOperator.yhid, requst["yyys"]).xm;
            }
            else
            {
                pcxm.yyys = requst["yyys"];
            }
            return pcxm;
        }
        #endregion 数据模型写入方法
        #endregion
    }
}
