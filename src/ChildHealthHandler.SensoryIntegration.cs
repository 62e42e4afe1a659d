/*
 * Serves the child-health questionnaire requests of the partial ChildHealthHandler. It does paged
 * searches over two questionnaire tables joined to the child table, saves a header record together
 * with its JSON-supplied detail rows in one transaction, reads a header back with its details and
 * each detail's five answer options, and soft-deletes a header. Every method reads input from the
 * shared `requst` and the identity from `currentOperator`. Each method records its outcome in the
 * shared `strCode`, `strMsg` and `_json` fields, and all of them end by wrapping those fields with
 * CallBackCode. The two search methods share the paging fields `_pageCurrent`, `_pageSize`,
 * `rowStart` and `rowEnd`.
 */
using System;
using System.Data;
using System.Web;
using System.Collections.Generic;
using System.Threading.Tasks;
using System.Text;
using System.Collections;
using JGeneral;
using DataModels;
using BusinessLogic;
namespace AppEtbj
{
    public partial class ChildHealthHandler
    {
        #region 问卷查询
        /// <summary>
        /// 问卷---数据获取
        /// </summary>
        /// <returns></returns>
        public string smxgSearch()
        {
            // The browse-right check on the sj_etzqfz_smws_smxgwj function runs first. It receives
            // `strCode` and `strMsg` by reference, so whatever it sets in them is what the caller
            // gets back when the query is skipped.
            try
            {
                // 参数定义
                if (bLoginCzy.AppCheckOperator(currentOperator, "sj_etzqfz_smws_smxgwj", "browse", ref strCode, ref strMsg))
                {
                    // The defaults page on the `pcid` key column and sort by `pcsj` descending. A
                    // request only changes these through `sortOrder` and `sortName` below.
                    string returnStr = string.Empty;
                    string Table = string.Empty;
                    StringBuilder wheretj = new StringBuilder();
                    string Order = "desc";
                    string idOrderName = "pcsj";
                    string idName = "pcid";
                    // 查询类型：wjcx：问卷查询；etcx：儿童查询
                    string lx = requst["lx"];
                    System.Data.DataSet ds = new DataSet();
                    // 分页操作
                    if (!string.IsNullOrEmpty(requst["page"]))
                    {
                        // A non-numeric `page` makes Convert.ToInt32 throw. The catch then returns
                        // the exception text, and no query is run.
                        _pageCurrent = Convert.ToInt32(requst["page"]);
                    }
                    if (!string.IsNullOrEmpty(requst["pageSize"]))
                    {
                        // A `pageSize` of zero or a negative value is replaced with 1500, so the
                        // row range below never collapses to nothing.
                        _pageSize = Convert.ToInt32(requst["pageSize"]);
                        if (_pageSize < 1)
                        {
                            _pageSize = 1500;
                        }
                        // The sort parameters are only read when `pageSize` is also supplied. A
                        // request that sends `sortOrder` without `pageSize` keeps the default
                        // sort.
                        if (!string.IsNullOrEmpty(requst["sortOrder"]))
                        {
                            // Only the values asc and desc can reach the query. Any `sortOrder`
                            // other than a case-insensitive "asc" becomes "desc". The sort column
                            // goes through SafeSortName, with the current default given as its
                            // fallback argument.
                            Order = requst["sortOrder"].Equals("asc", StringComparison.OrdinalIgnoreCase) ? "asc" : "desc";
                            idOrderName = SafeSortName(requst["sortName"], idOrderName);
                        }
                    }
                    if (_pageCurrent > 0)
                    {
                        // The page number is turned into an inclusive 1-based row range. For
                        // example, page 3 with pageSize 20 gives rowStart 41 and rowEnd 60. When
                        // page is 0 or absent, the range keeps its previous values.
                        rowStart = (_pageCurrent - 1) * _pageSize + 1;
                        rowEnd = _pageCurrent * _pageSize;
                    }
                    // The base filter keeps only rows with zt=0 in both the questionnaire table
                    // and the child table, limited to the operator's `yhid`. Literals in this
                    // where text are wrapped in doubled single quotes, unlike the single-quoted
                    // filters in llfzRead. Any condition added here must follow the same form.
                    wheretj.Append(" and tj.zt=0 and xse.zt=0 and tj.yhid=''" + currentOperator.yhid + "''");
                    // When lx is "etcx", only the child id narrows the result. When it is "wjcx",
                    // the name, sex, mother, doctor and date filters apply. Any other value of lx
                    // leaves just the base filter.
                    if (lx == "etcx")
                    {
                        if (!string.IsNullOrEmpty(requst["etid"]))
                        {
                            // Every value taken from the request passes through StripQuotes before
                            // it is concatenated into the where text.
                            wheretj.Append(" and xse.etid = ''" + StripQuotes(requst["etid"]) + "''");
                        }
                    }
                    else if (lx == "wjcx")
                    {
                        if (!string.IsNullOrEmpty(requst["xm"]))
                        {
                            // The name, sex and mother-name filters are substring matches using
                            // like '%value%'. The doctor filter below uses an exact match instead.
                            wheretj.Append(" and xse.xm like ''%" + StripQuotes(requst["xm"]) + "%''");
                        }
                        if (!string.IsNullOrEmpty(requst["xb"]))
                        {
                            wheretj.Append(" and xse.xb like ''%" + StripQuotes(requst["xb"]) + "%''");
                        }
                        if (!string.IsNullOrEmpty(requst["mq_xm"]))
                        {
                            wheretj.Append(" and xse.mq_xm like ''%" + StripQuotes(requst["mq_xm"]) + "%''");
                        }
                        // 监测医生
                        if (!string.IsNullOrEmpty(requst["yszd"]))
                        {
                            wheretj.Append(" and tj.yszd = ''" + StripQuotes(requst["yszd"]) + "''");
                        }
                        // 出生日期
                        if (!string.IsNullOrEmpty(requst["csrq"]))
                        {
                            // The `csrq` parameter is a comma-separated pair of start and end
                            // dates. A value with no comma gives only a start bound. A value
                            // beginning with a comma gives only an end bound.
                            string StartTime = requst["csrq"].Split(',').Length > 0 ? requst["csrq"].Split(',')[0] : "";
                            string EndTime = requst["csrq"].Split(',').Length > 1 ? requst["csrq"].Split(',')[1] : "";
                            if (!string.IsNullOrEmpty(StartTime))
                            {
                                // Each bound is passed through GMTToLocal and cut to a yyyy-MM-dd
                                // day, so any time of day sent by the client is dropped.
                                wheretj.Append(" and xse.csrq>=''" + JGeneral.JString.GMTToLocal(StartTime).ToString("yyyy-MM-dd") + "''");
                            }
                            if (!string.IsNullOrEmpty(EndTime))
                            {
                                // The end day is moved forward by one day and compared with "<".
                                // This means every record on the end day itself is still included,
                                // whatever its time.
                                wheretj.Append(" and xse.csrq<''" + JGeneral.JString.GMTToLocal(EndTime).AddDays(1).ToString("yyyy-MM-dd") + "''");
                            }
                        }
                        // 监测日期
                        if (!string.IsNullOrEmpty(requst["pcsj"]))
                        {
                            // The screening-date range on `tj.pcsj` is parsed the same way as the
                            // birth-date range: start inclusive, end day included through the
                            // next-day "<" bound.
                            string StartTime = requst["pcsj"].Split(',').Length > 0 ? requst["pcsj"].Split(',')[0] : "";
                            string EndTime = requst["pcsj"].Split(',').Length > 1 ? requst["pcsj"].Split(',')[1] : "";
                            if (!string.IsNullOrEmpty(StartTime))
                            {
                                wheretj.Append(" and tj.pcsj>=''" + JGeneral.JString.GMTToLocal(StartTime).ToString("yyyy-MM-dd") + "''");
                            }
                            if (!string.IsNullOrEmpty(EndTime))
                            {
                                wheretj.Append(" and tj.pcsj<''" + JGeneral.JString.GMTToLocal(EndTime).AddDays(1).ToString("yyyy-MM-dd") + "''");
                            }
                        }
                    }
                    // The questionnaire rows are inner-joined to the child table on `etid`. A
                    // questionnaire whose child row is missing, or whose child has a nonzero zt,
                    // is therefore not returned.
                    Table = JDBGeneral.DbHelper._ET + ".dbo.sj_etzqfz_smws_smxgwj tj inner join " + JDBGeneral.DbHelper._ET + ".dbo.sj_et_xse xse on tj.etid=xse.etid";
                    returnStr = "  xse.xm,xse.xb,xse.csrq,xse.fq_xm,xse.mq_xm,tj.* ";
                    // The child's name, sex, birth date and parents' names come ahead of all
                    // questionnaire columns. JGetDataSet receives the key column, the row range,
                    // the sort and the assembled where text.
                    ds = JDBGeneral.JImportData.JGetDataSet(idName, Table, returnStr, rowStart, rowEnd, idOrderName, Order, wheretj.ToString());
                    ds.Dispose();
                    // The dataset is converted to data-grid JSON and appended to the shared
                    // `_json` buffer. A trailing comma is trimmed from that buffer when the
                    // response is built.
                    _json.Append(JGeneral.JString.DataSetToDataGrid(ds));
                    strCode = JGeneral.StatusCode._200;
                    strMsg = "数据获取成功";
                }
            }
            catch (System.Exception ex)
            {
                // Any exception ends the method here. Its message, passed through ReplaceAll,
                // becomes `strMsg`, and `strCode` keeps whatever value it held before.
                strMsg = JString.ReplaceAll(ex.Message.ToString());
            }
            return JGeneral.JString.CallBackCode(strCode, strMsg, "data", _json.ToString().TrimEnd(','));
        }
        #endregion
        #region 垒分增问卷
        /// <summary>
        /// 垒分增问卷-保存
        /// </summary>
        /// <returns></returns>
        public string SaveRecord()
        {
            // The method builds one list of SQL statements, header first and then one statement
            // per detail item, and executes the whole list in a single transaction only at the
            // end. If any step throws before then, nothing is written.
            try
            {
                // `ListSql` holds the statements for the main transaction. `ListRz` is handed to
                // the background task further down, which only runs it when it has entries.
                System.Collections.ArrayList ListSql = new ArrayList();
                System.Collections.ArrayList ListRz = new ArrayList();
                ChildRecord XSEModel = new ChildRecord();
                GroupRecord Model = new GroupRecord();
                QuestionnaireDetail Model_mx = new QuestionnaireDetail();
                string strEtid = requst["etid"];
                string strPcid = requst["pcid"];
                bool IsInsert = false, IsInsert_mx = false;
                // A non-empty `pcid` means the existing header is edited; an empty or absent one
                // means a new header is created. If GetModel finds no row, the field assignments
                // below throw on the null model and the catch reports the message.
                if (!String.IsNullOrEmpty(strPcid))
                {
                    IsInsert = false;
                    // The lookup is scoped by the operator's `yhid`. Only `bbh` and
                    // `last_modified` are refreshed here; the creation fields stay as stored.
                    Model = BusinessLogic.bSjetzqfzgjth.GetModel(currentOperator.yhid, strPcid);
                    if (Model != null)
                    {
                        Model.bbh = System.DateTime.Now;
                        Model.last_modified = System.DateTime.Now;
                    }
                }
                else
                {
                    IsInsert = true;
                    Model = new GroupRecord();
                    // A new header gets an id from GetTableid for the operator's unit. It also
                    // gets the creator, the unit, status zt=0 and the current time as its creation
                    // and version stamps.
                    Model.pcid = JDBGeneral.JImportData.GetTableid(currentOperator.dwid);
                    Model.yhid = currentOperator.yhid;
                    Model.etid = strEtid;
                    Model.cjczyxm = currentOperator.xm;
                    Model.dwid = currentOperator.dwid;
                    Model.bbh = System.DateTime.Now;
                    Model.zt = 0;
                    Model.dwid = currentOperator.dwid;
                    Model.cjrq = System.DateTime.Now;
                    Model.cjczyxm = currentOperator.xm;
                    Model.last_modified = System.DateTime.Now;

                }
                // An absent `pcsj` defaults to now. A value that is present but empty or not a
                // date makes Convert.ToDateTime throw.
                Model.pcsj = requst["pcsj"] == null ? DateTime.Now : Convert.ToDateTime(requst["pcsj"]);
                // `nl` is converted to a byte, so a value outside 0–255 or a non-number throws.
                // Unlike the score fields below, an empty `nl` or `yl` is not replaced by the
                // default and also throws.
                Model.nl = requst["nl"] == null ? eroStandComm.DefaultValue.DefaultValueForByte : Convert.ToByte(requst["nl"].ToString());
                Model.yl = requst["yl"] == null ? eroStandComm.DefaultValue.DefaultValueForInt16 : Convert.ToInt32(requst["yl"].ToString());
                Model.sznl = requst["sznl"];
                Model.bzbb = requst["bzbb"];
                // `dtwb` becomes true whenever the parameter is present, whatever its value. Even
                // "false" or an empty string counts as true. Only its absence gives false.
                // llfzDelete refuses to delete a record when this flag is set.
                Model.dtwb = requst["dtwb"] == null ? false : true;
                // Every score field follows one rule. A missing or empty value takes
                // DefaultValueForInt16; otherwise the value is parsed as Int32. For example,
                // qtgl_bzf "12" gives 12, while "" gives the default. A non-numeric value throws.
                Model.qtgl_bzf = requst["qtgl_bzf"] == null ? eroStandComm.DefaultValue.DefaultValueForInt16 : string.IsNullOrEmpty(requst["qtgl_bzf"]) ? eroStandComm.DefaultValue.DefaultValueForInt16 : Convert.ToInt32(requst["qtgl_bzf"].ToString());
                Model.qtgl_ysf = requst["qtgl_ysf"] == null ? eroStandComm.DefaultValue.DefaultValueForInt16 : string.IsNullOrEmpty(requst["qtgl_ysf"]) ? eroStandComm.DefaultValue.DefaultValueForInt16 : Convert.ToInt32(requst["qtgl_ysf"].ToString());
                Model.cjfy_bzf = requst["cjfy_bzf"] == null ? eroStandComm.DefaultValue.DefaultValueForInt16 : string.IsNullOrEmpty(requst["cjfy_bzf"]) ? eroStandComm.DefaultValue.DefaultValueForInt16 : Convert.ToInt32(requst["cjfy_bzf"].ToString());
                Model.cjfy_ysf = requst["cjfy_ysf"] == null ? eroStandComm.DefaultValue.DefaultValueForInt16 : string.IsNullOrEmpty(requst["cjfy_ysf"]) ? eroStandComm.DefaultValue.DefaultValueForInt16 : Convert.ToInt32(requst["cjfy_ysf"].ToString());
                Model.btg_bzf = requst["btg_bzf"] == null ? eroStandComm.DefaultValue.DefaultValueForInt16 : string.IsNullOrEmpty(requst["btg_bzf"]) ? eroStandComm.DefaultValue.DefaultValueForInt16 : Convert.ToInt32(requst["btg_bzf"].ToString());
                Model.btg_ysf = requst["btg_ysf"] == null ? eroStandComm.DefaultValue.DefaultValueForInt16 : string.IsNullOrEmpty(requst["btg_ysf"]) ? eroStandComm.DefaultValue.DefaultValueForInt16 : Convert.ToInt32(requst["btg_ysf"].ToString());
                Model.xxnl_bzf = requst["xxnl_bzf"] == null ? eroStandComm.DefaultValue.DefaultValueForInt16 : string.IsNullOrEmpty(requst["xxnl_bzf"]) ? eroStandComm.DefaultValue.DefaultValueForInt16 : Convert.ToInt32(requst["xxnl_bzf"].ToString());
                Model.xxnl_ysf = requst["xxnl_ysf"] == null ? eroStandComm.DefaultValue.DefaultValueForInt16 : string.IsNullOrEmpty(requst["xxnl_ysf"]) ? eroStandComm.DefaultValue.DefaultValueForInt16 : Convert.ToInt32(requst["xxnl_ysf"].ToString());
                // These lines check the same empty-or-missing condition in the reverse order and
                // produce the same results as the fields above.
                Model.dlet_bzf = requst["dlet_bzf"] == null ? eroStandComm.DefaultValue.DefaultValueForInt16 : !string.IsNullOrEmpty(requst["dlet_bzf"]) ? Convert.ToInt32(requst["dlet_bzf"].ToString()) : eroStandComm.DefaultValue.DefaultValueForInt16;
                Model.dlet_ysf = requst["dlet_ysf"] == null ? eroStandComm.DefaultValue.DefaultValueForInt16 : !string.IsNullOrEmpty(requst["dlet_ysf"]) ? Convert.ToInt32(requst["dlet_ysf"].ToString()) : eroStandComm.DefaultValue.DefaultValueForInt16;
                Model.zf_bzf = requst["zf_bzf"] == null ? eroStandComm.DefaultValue.DefaultValueForInt16 : !string.IsNullOrEmpty(requst["zf_bzf"]) ? Convert.ToInt32(requst["zf_bzf"].ToString()) : eroStandComm.DefaultValue.DefaultValueForInt16;
                Model.zf_ysf = requst["zf_ysf"] == null ? eroStandComm.DefaultValue.DefaultValueForInt16 : !string.IsNullOrEmpty(requst["zf_ysf"]) ? Convert.ToInt32(requst["zf_ysf"].ToString()) : eroStandComm.DefaultValue.DefaultValueForInt16;
                // The five evaluation texts are stored as empty strings when absent, while `qt`,
                // `xinqi`, `yszd` and `bjzt` are stored exactly as received, including null.
                Model.pj_qtgl = requst["pj_qtgl"] == null ? "" : requst["pj_qtgl"];
                Model.pj_cjfy = requst["pj_cjfy"] == null ? "" : requst["pj_cjfy"];
                Model.pj_btg = requst["pj_btg"] == null ? "" : requst["pj_btg"];
                Model.pj_xxnl = requst["pj_xxnl"] == null ? "" : requst["pj_xxnl"];
                Model.pj_dlet = requst["pj_dlet"] == null ? "" : requst["pj_dlet"];
                Model.qt = requst["qt"];
                // A missing `yyrq` takes DefaultValueForNullDate. A present but empty value makes
                // Convert.ToDateTime throw.
                Model.yyrq = requst["yyrq"] == null ? eroStandComm.DefaultValue.DefaultValueForNullDate : Convert.ToDateTime(requst["yyrq"]);
                Model.xinqi = requst["xinqi"];
                // The monitoring unit is only set when `jcdwid` is non-empty and passes
                // IsNumberic. Its name is then looked up by id, and a lookup that returns no model
                // throws. Otherwise the header keeps its stored unit, or none for a new record.
                if (!string.IsNullOrEmpty(requst["jcdwid"]) && IsNumberic(requst["jcdwid"]))
                {
                    Model.jcdwid = requst["jcdwid"];
                    Model.jcdwmc = bDmxtgldwdm.GetModel(currentOperator.yhid, requst["jcdwid"]).mc;
                }
                // A given `jcysid` has the doctor's name looked up from the personnel data.
                // Without one, the current operator is recorded as the monitoring doctor.
                if (!string.IsNullOrEmpty(requst["jcysid"]))
                {
                    Model.jcysid = requst["jcysid"];
                    Model.jcys = UnitPersonnelBll.GetModel(currentOperator.yhid, requst["jcysid"]).xm;
                }
                else
                {
                    Model.jcysid = currentOperator.ryid;
                    Model.jcys = currentOperator.xm;
                }
                Model.yszd = requst["yszd"];
                Model.bjzt = requst["bjzt"];

                // The header statement is added before any detail statement. This puts the header
                // ahead of its details within the single transaction.
                if (IsInsert)
                {
                    ListSql.Add(bSjetzqfzgjth.AddSql(Model));

                }
                else
                {
                    ListSql.Add(bSjetzqfzgjth.UpdateSql(Model));

                }
                // 问卷明细{smxgwtid:'',wt:'',xh:'',qz_mc:'',qz_z:'',df:'',cz_czyid:'',czsj:'',lbdm:'',}
                string datastr = requst["data"];
                if (!string.IsNullOrEmpty(datastr))
                {
                    // The `data` parameter must be a JSON array of objects shaped like the sample
                    // above. A JSON object or a scalar makes the cast throw, and so does an array
                    // element that is not an object.
                    Newtonsoft.Json.Linq.JArray detaildinjson = (Newtonsoft.Json.Linq.JArray)Newtonsoft.Json.JsonConvert.DeserializeObject(datastr);
                    foreach (Newtonsoft.Json.Linq.JObject Jsonitem in detaildinjson)
                    {
                        // Each item must carry an `mxid` key, since a missing key makes ToString
                        // throw on null. A non-empty `mxid` updates an existing detail, and an
                        // empty one creates a new detail.
                        if (!string.IsNullOrEmpty(Jsonitem["mxid"].ToString()))
                        {
                            // The existing detail is looked up by both its id and this header's
                            // `pcid`. An update resets the detail's `zt` to 0.
                            Model_mx = BusinessLogic.bSjetzqfzsmwssmxgwjmx.GetModel(currentOperator.yhid, Jsonitem["mxid"].ToString(), Model.pcid);
                            if (Model_mx != null)
                            {
                                IsInsert_mx = false;
                                Model_mx.zt = 0;
                                Model_mx.last_modified = System.DateTime.Now;
                            }
                        }
                        else
                        {
                            // A new detail gets its own GetTableid id and is linked to the header
                            // through `Model.pcid`. This is why the header id must be set before
                            // the loop runs.
                            IsInsert_mx = true;
                            Model_mx = new QuestionnaireDetail();
                            Model_mx.mxid = JDBGeneral.JImportData.GetTableid(currentOperator.dwid);
                            Model_mx.pcid = Model.pcid;
                            Model_mx.yhid = currentOperator.yhid;
                            Model_mx.zt = 0;
                            Model_mx.last_modified = System.DateTime.Now;
                        }
                        Model_mx.smxgwtid = Jsonitem["smxgwtid"] == null ? "" : Jsonitem["smxgwtid"].ToString();
                        Model_mx.wt = Jsonitem["wt"] == null ? "" : Jsonitem["wt"].ToString();
                        // `xh`, `qz_z` and `df` are only assigned when present and non-empty.
                        // Otherwise an updated detail keeps its stored value and a new one keeps
                        // the model's default.
                        if (Jsonitem["xh"] != null)
                        {
                            if (!string.IsNullOrEmpty(Jsonitem["xh"].ToString()))
                            {
                                Model_mx.xh = Convert.ToInt32(Jsonitem["xh"].ToString());
                            }
                        }
                        Model_mx.qz_mc = Jsonitem["qz_mc"] == null ? "" : Jsonitem["qz_mc"].ToString();
                        if (Jsonitem["qz_z"] != null)
                        {
                            if (!string.IsNullOrEmpty(Jsonitem["qz_z"].ToString()))
                            {
                                // `qz_z` and `df` are parsed as bytes, so a value outside 0–255 or
                                // a non-number throws. The whole save is then abandoned before the
                                // transaction runs.
                                Model_mx.qz_z = Convert.ToByte(Jsonitem["qz_z"].ToString());
                            }
                        }
                        if (Jsonitem["df"] != null)
                        {
                            if (!string.IsNullOrEmpty(Jsonitem["df"].ToString()))
                            {
                                Model_mx.df = Convert.ToByte(Jsonitem["df"].ToString());
                            }
                        }
                        Model_mx.cz_czyid = Jsonitem["cz_czyid"] == null ? "" : Jsonitem["cz_czyid"].ToString();
                        // A missing `czsj` takes the current time; a present value is converted
                        // with Convert.ToDateTime.
                        Model_mx.czsj = Jsonitem["czsj"] == null ? System.DateTime.Now : Convert.ToDateTime(Jsonitem["czsj"]);
                        Model_mx.lbdm = Jsonitem["lbdm"] == null ? "" : Jsonitem["lbdm"].ToString();
                        // Which statement is built depends on the insert flag chosen for this
                        // item, and it is appended after the header and the earlier items.
                        if (IsInsert_mx)
                        {
                            ListSql.Add(bSjetzqfzsmwssmxgwjmx.AddSql(Model_mx));
                        }
                        else
                        {
                            ListSql.Add(bSjetzqfzsmwssmxgwjmx.UpdateSql(Model_mx));
                        }
                    }

                }


                // The save only proceeds when `strMsg` is still empty. A message already present
                // in this shared field stops the write and is returned as the response.
                if (string.IsNullOrEmpty(strMsg))
                {
                    // 执行保存
                    JDBGeneral.DbHelper.ExecuteSqlTran(ListSql);
                    strCode = JGeneral.StatusCode._200;
                    strMsg = "数据保存成功";
                    // The response carries the saved header serialized as JSON. For a new record
                    // this includes the `pcid` generated above.
                    _json.Append(JGeneral.JsonHelper.SerializeObject(Model));

                    // 日志
                    var temp = new Task((() =>
                    {
                        try
                        {
                            // The log statements run on a separate task after the response path
                            // continues. A failure there is only written through WriteExcption and
                            // does not change the result of the save.
                            if (ListRz.Count > 0)
                            {
                                JDBGeneral.DbHelper.ExecuteSqlTran(ListRz);
                            }
                        }
                        catch (Exception ex1)
                        {
                            // The exception is logged with the "edit" action and the current
                            // operator.
                            bRzexcption.WriteExcption("edit", ex1, currentOperator);
                        }
                    }));
                    // The task is started without being awaited, so the method returns without
                    // waiting for it.
                    temp.Start();
                }
            }
            catch (System.Exception ex)
            {
                strMsg = JString.ReplaceAll(ex.Message.ToString());
            }
            // Both the success path and the catch end here, with any trailing comma trimmed from
            // the `_json` buffer.
            string s = JGeneral.JString.CallBackCode(strCode, strMsg, "data", _json.ToString().TrimEnd(','));

            return s;
        }
        /// <summary>
        /// 垒分增问卷-读取
        /// </summary>
        /// <returns></returns>
        public string llfzRead()
        {
            try
            {
                // With no header found for `pcid`, the response data is an empty JSON object. The
                // status is still set to 200.
                string strPcid = requst["pcid"];
                Newtonsoft.Json.Linq.JArray daArray = new Newtonsoft.Json.Linq.JArray();
                Newtonsoft.Json.Linq.JObject json = new Newtonsoft.Json.Linq.JObject();
                Newtonsoft.Json.Linq.JArray daArray1 = new Newtonsoft.Json.Linq.JArray();
                Newtonsoft.Json.Linq.JArray daArray2 = new Newtonsoft.Json.Linq.JArray();
                Newtonsoft.Json.Linq.JObject json1 = new Newtonsoft.Json.Linq.JObject();
                Newtonsoft.Json.Linq.JObject json22 = new Newtonsoft.Json.Linq.JObject();
                Newtonsoft.Json.Linq.JArray daArraymx = new Newtonsoft.Json.Linq.JArray();
                GroupRecord Model = bSjetzqfzgjth.GetModel(currentOperator.yhid, strPcid);
                if (Model != null)
                {
                    // The header's own fields become the top level of the returned object. Its
                    // details are added under the `smxgMx` key.
                    json = Newtonsoft.Json.Linq.JObject.Parse(JGeneral.JsonHelper.SerializeObject(Model));
                    // Only active details (zt=0) of this header are read. The `pcid` is escaped
                    // with EscapeSqlLiteral because this filter uses single-quoted literals.
                    List<QuestionnaireDetail> ListModel_mx = bSjetzqfzsmwssmxgwjmx.GetModelFilter(currentOperator.yhid, " and zt=0 and pcid='" + EscapeSqlLiteral(Model.pcid) + "'  ");
                    foreach (QuestionnaireDetail item_mx in ListModel_mx)
                    {
                        json22 = new Newtonsoft.Json.Linq.JObject();
                        json22 = Newtonsoft.Json.Linq.JObject.Parse(JGeneral.JsonHelper.SerializeObject(item_mx));
                        // Each detail's question definition is looked up by `smxgwtid`. If none
                        // matches, that detail is returned without a `daList`.
                        List<QuestionItem> ListModel_smxgwt = bDmetzqfzsmxgwt.GetModelFilter(currentOperator.yhid, " and zt=0 and smxgwtid='" + EscapeSqlLiteral(item_mx.smxgwtid) + "'  ");
                        foreach (QuestionItem item_smxgwt in ListModel_smxgwt)
                        {
                            // The answer options are rebuilt for each matching question. A second
                            // matching question would make the later Add of "daList" throw,
                            // because a JObject key can be added only once.
                            daArray1 = new Newtonsoft.Json.Linq.JArray();
                            // The loop runs i from 0 to 4 and turns the question's `da1`–`da5` and
                            // `df_da1`–`df_da5` into five {da, df} objects in that order. For
                            // example, i=2 adds {da: da3, df: df_da3}.
                            for (int i = 0; i <= 4; i++)
                            {
                                if (i == 0)
                                {
                                    json1 = new Newtonsoft.Json.Linq.JObject();
                                    json1.Add("da", item_smxgwt.da1);
                                    json1.Add("df", item_smxgwt.df_da1);
                                    daArray1.Add(json1);
                                }
                                else if (i == 1)
                                {
                                    json1 = new Newtonsoft.Json.Linq.JObject();
                                    json1.Add("da", item_smxgwt.da2);
                                    json1.Add("df", item_smxgwt.df_da2);
                                    daArray1.Add(json1);
                                }
                                else if (i == 2)
                                {
                                    json1 = new Newtonsoft.Json.Linq.JObject();
                                    json1.Add("da", item_smxgwt.da3);
                                    json1.Add("df", item_smxgwt.df_da3);
                                    daArray1.Add(json1);

                                }
                                else if (i == 3)
                                {
                                    json1 = new Newtonsoft.Json.Linq.JObject();
                                    json1.Add("da", item_smxgwt.da4);
                                    json1.Add("df", item_smxgwt.df_da4);
                                    daArray1.Add(json1);
                                }
                                else if (i == 4)
                                {
                                    json1 = new Newtonsoft.Json.Linq.JObject();
                                    json1.Add("da", item_smxgwt.da5);
                                    json1.Add("df", item_smxgwt.df_da5);
                                    daArray1.Add(json1);
                                }

                            }
                            json22.Add("daList", daArray1);
                        }
                        // Details are added to the array in the order GetModelFilter returned
                        // them.
                        daArraymx.Add(json22);
                    }
                    json.Add("smxgMx", daArraymx);
                }
                // The whole object, with header fields plus `smxgMx`, is serialized into the
                // shared `_json` buffer.
                _json.Append(JGeneral.JsonHelper.SerializeObject(json));
                strCode = JGeneral.StatusCode._200;
                strMsg = "数据读取完成";

            }
            catch (System.Exception ex)
            {
                strMsg = JString.ReplaceAll(ex.Message.ToString());
            }
            return JGeneral.JString.CallBackCode(strCode, strMsg, "data", _json.ToString().TrimEnd(','));
        }
        /// <summary>
        /// 垒分增问卷-删除
        /// </summary>
        /// <returns></returns>
        public string llfzDelete()
        {
            try
            {
                string strPcid = requst["pcid"];
                Newtonsoft.Json.Linq.JArray daArray = new Newtonsoft.Json.Linq.JArray();
                Newtonsoft.Json.Linq.JObject json = new Newtonsoft.Json.Linq.JObject();
                ArrayList ListSql = new ArrayList();
                // The header is looked up by `pcid` within the operator's `yhid`. If nothing is
                // found, no message or code is set here.
                GroupRecord Model = bSjetzqfzgjth.GetModel(currentOperator.yhid, strPcid);
                if (Model != null)
                {
                    // Only the unit that owns the record may delete it, and a record with `dtwb`
                    // set can never be deleted. Each of these cases returns its own message.
                    if (Model.dwid != currentOperator.dwid)
                    {
                        strMsg = "非本单位数据不能删除";
                    }
                    else if (Model.dtwb)
                    {
                        strMsg = "已答题完毕数据不能删除";
                    }
                    else
                    {
                        // Deletion is a soft delete. The status is set to 1 and the deleting
                        // person, name and time are recorded, and the row is written back through
                        // an update statement.
                        Model.zt = 1;
                        Model.scczyid = currentOperator.ryid;
                        Model.scczyxm = currentOperator.xm;
                        Model.scrq = System.DateTime.Now;
                        ListSql.Add(bSjetzqfzgjth.UpdateSql(Model));
                        // ExecuteSqlTranVal receives `strMsg` by reference. Only when it returns
                        // true are the success code and message set.
                        if (JDBGeneral.DbHelper.ExecuteSqlTranVal(ListSql, ref strMsg))
                        {
                            JDBGeneral.DbHelper.ExecuteSqlTran(ListSql);
                            strCode = JGeneral.StatusCode._200;
                            strMsg = "数据删除成功";
                        }
                    }

                }
            }
            catch (System.Exception ex)
            {
                strMsg = JString.ReplaceAll(ex.Message.ToString());
            }
            // The data part of the response is an empty array whatever the outcome.
            return JGeneral.JString.CallBackCode(strCode, strMsg, "data", "[]");
        }
        /// <summary>
        /// 垒分增问卷-数据获取
        /// </summary>
        /// <returns></returns>
        public string llfzSearch()
        {
            // This method uses the same paging, sorting, lx switch and date-range rules as
            // smxgSearch. It differs in the sj_etzqfz_gjth browse right and table, so a change to
            // the filter logic has to be made in both methods.
            try
            {
                // 参数定义
                if (bLoginCzy.AppCheckOperator(currentOperator, "sj_etzqfz_gjth", "browse", ref strCode, ref strMsg))
                {
                    string returnStr = string.Empty;
                    string Table = string.Empty;
                    StringBuilder wheretj = new StringBuilder();
                    string Order = "desc";
                    string idOrderName = "pcsj";
                    string idName = "pcid";
                    // 查询类型：wjcx：问卷查询；etcx：儿童查询
                    string lx = requst["lx"];
                    System.Data.DataSet ds = new DataSet();
                    // 分页操作
                    if (!string.IsNullOrEmpty(requst["page"]))
                    {
                        // The page and pageSize handling matches smxgSearch: a pageSize below 1
                        // becomes 1500, and sort parameters are read only when pageSize is given.
                        _pageCurrent = Convert.ToInt32(requst["page"]);
                    }
                    if (!string.IsNullOrEmpty(requst["pageSize"]))
                    {
                        _pageSize = Convert.ToInt32(requst["pageSize"]);
                        if (_pageSize < 1)
                        {
                            _pageSize = 1500;
                        }
                        if (!string.IsNullOrEmpty(requst["sortOrder"]))
                        {
                            Order = requst["sortOrder"].Equals("asc", StringComparison.OrdinalIgnoreCase) ? "asc" : "desc";
                            idOrderName = SafeSortName(requst["sortName"], idOrderName);
                        }
                    }
                    if (_pageCurrent > 0)
                    {
                        rowStart = (_pageCurrent - 1) * _pageSize + 1;
                        rowEnd = _pageCurrent * _pageSize;
                    }

                    // The base filter requires zt=0 in both tables and the operator's `yhid`, with
                    // doubled single quotes around the literal as in smxgSearch.
                    wheretj.Append(" and tj.zt=0 and xse.zt=0 and tj.yhid=''" + currentOperator.yhid + "''");
                    if (lx == "etcx")
                    {
                        if (!string.IsNullOrEmpty(requst["etid"]))
                        {
                            wheretj.Append(" and xse.etid = ''" + StripQuotes(requst["etid"]) + "''");
                        }
                    }
                    else if (lx == "wjcx")
                    {
                        if (!string.IsNullOrEmpty(requst["xm"]))
                        {
                            wheretj.Append(" and xse.xm like ''%" + StripQuotes(requst["xm"]) + "%''");
                        }
                        if (!string.IsNullOrEmpty(requst["xb"]))
                        {
                            wheretj.Append(" and xse.xb like ''%" + StripQuotes(requst["xb"]) + "%''");
                        }
                        if (!string.IsNullOrEmpty(requst["mq_xm"]))
                        {
                            wheretj.Append(" and xse.mq_xm like ''%" + StripQuotes(requst["mq_xm"]) + "%''");
                        }
                        // 监测医生
                        if (!string.IsNullOrEmpty(requst["yszd"]))
                        {
                            wheretj.Append(" and tj.yszd = ''" + StripQuotes(requst["yszd"]) + "''");
                        }
                        // 出生日期
                        if (!string.IsNullOrEmpty(requst["csrq"]))
                        {
                            string StartTime = requst["csrq"].Split(',').Length > 0 ? requst["csrq"].Split(',')[0] : "";
                            string EndTime = requst["csrq"].Split(',').Length > 1 ? requst["csrq"].Split(',')[1] : "";
                            if (!string.IsNullOrEmpty(StartTime))
                            {
                                // The birth-date bounds work as in smxgSearch, with the end day
                                // included through a next-day "<" comparison.
                                wheretj.Append(" and xse.csrq>=''" + JGeneral.JString.GMTToLocal(StartTime).ToString("yyyy-MM-dd") + "''");
                            }
                            if (!string.IsNullOrEmpty(EndTime))
                            {
                                wheretj.Append(" and xse.csrq<''" + JGeneral.JString.GMTToLocal(EndTime).AddDays(1).ToString("yyyy-MM-dd") + "''");
                            }
                        }

                        // 监测日期
                        if (!string.IsNullOrEmpty(requst["pcsj"]))
                        {
                            string StartTime = requst["pcsj"].Split(',').Length > 0 ? requst["pcsj"].Split(',')[0] : "";
                            string EndTime = requst["pcsj"].Split(',').Length > 1 ? requst["pcsj"].Split(',')[1] : "";
                            if (!string.IsNullOrEmpty(StartTime))
                            {
                                wheretj.Append(" and tj.pcsj>=''" + JGeneral.JString.GMTToLocal(StartTime).ToString("yyyy-MM-dd") + "''");
                            }
                            if (!string.IsNullOrEmpty(EndTime))
                            {
                                wheretj.Append(" and tj.pcsj<''" + JGeneral.JString.GMTToLocal(EndTime).AddDays(1).ToString("yyyy-MM-dd") + "''");
                            }
                        }
                    }
                    // The group table is inner-joined to the child table on `etid`, so rows whose
                    // child is missing or inactive drop out.
                    Table = JDBGeneral.DbHelper._ET + ".dbo.sj_etzqfz_gjth tj inner join " + JDBGeneral.DbHelper._ET + ".dbo.sj_et_xse xse on tj.etid=xse.etid";
                    returnStr = "  xse.xm,xse.xb,xse.csrq,xse.fq_xm,xse.mq_xm,tj.* ";
                    // The rows are returned in the same data-grid form, with child columns before
                    // all columns of the group table.
                    ds = JDBGeneral.JImportData.JGetDataSet(idName, Table, returnStr, rowStart, rowEnd, idOrderName, Order, wheretj.ToString());
                    ds.Dispose();
                    _json.Append(JGeneral.JString.DataSetToDataGrid(ds));
                    strCode = JGeneral.StatusCode._200;
                    strMsg = "数据获取成功";
                }
            }
            catch (System.Exception ex)
            {
                strMsg = JString.ReplaceAll(ex.Message.ToString());
            }
            return JGeneral.JString.CallBackCode(strCode, strMsg, "data", _json.ToString().TrimEnd(','));
        }
        #endregion
    }
}
