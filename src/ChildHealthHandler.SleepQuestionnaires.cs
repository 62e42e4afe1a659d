/*
 * Serves request handlers for two child questionnaires: one that searches, reads and soft-deletes
 * records in sj_etzqfz_smws_jmyyewj, and one that lists questions with their answer options, saves
 * a questionnaire with its detail rows, reads it back and soft-deletes it. Every handler reads its
 * parameters from requst, scopes lookups by currentOperator.yhid, and reports through the shared
 * _json buffer and the strCode and strMsg fields, which JString.CallBackCode wraps into the
 * returned response. A typical flow is wjList to fetch questions, smxgSave to create or update a
 * record, then smxgRead or smxgDelete using the pcid that the save returns. Errors are caught per
 * handler and turned into the message text instead of being thrown.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Web;
using System.Data;
using System.Text;
using System.Text.RegularExpressions;
using JDBGeneral;
using JGeneral;
using eroStandComm;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System.Threading.Tasks;
namespace AppEtbj
{ 
    public partial class ChildHealthHandler
    {
        #region 教委 儿童消防安全知识问卷信息填报

        /// <summary>
        /// Returns one record looked up by the operator's yhid and the pcid parameter. If no record
        /// matches, the data part of the response is an empty JSON object rather than an error.
        /// </summary>
        public string jmyyewjRead()
        {
            try
            {
                string etid = requst["etid"];
                string pcid = requst["pcid"];

                JArray array = new JArray();
                JObject Json_Item = new JObject();

                // Lookup needs both yhid and pcid, so a pcid belonging to another user's scope
                // yields null.
                DataModels.EtAppointment obj = BusinessLogic.bSjetzqfzsmwsjmyyewj.GetModel(currentOperator.yhid, pcid);



                if (obj != null)
                {
                    // Round-trips the model through JSON so the response carries every serialized
                    // property of the model.
                    Json_Item = JObject.Parse(JsonHelper.SerializeObject(obj));
                }

                // TrimEnd in the return below strips trailing commas that may be left in the
                // shared buffer.
                _json.Append(JsonHelper.SerializeObject(Json_Item));
                strCode = StatusCode._200;
                strMsg = "数据读取完成";


            }
            catch (Exception ex)
            {
                // Any exception leaves strCode unchanged and puts the cleaned exception text into
                // the message.
                strMsg = JString.ReplaceAll(ex.Message.ToString());
            }
            return JString.CallBackCode(strCode, strMsg, "data", _json.ToString().TrimEnd(','));
        }

        /// <summary>
        /// Soft-deletes one record: it only flags the row and records who deleted it and when. A
        /// missing record changes nothing and sets no message here.
        /// </summary>
        public string jmyyewjDelete()
        {
            try
            {
                string pcid = requst["pcid"];

                JArray array = new JArray();
                JObject Json_Item = new JObject();
                ArrayList listSql = new ArrayList();

                DataModels.EtAppointment obj = BusinessLogic.bSjetzqfzsmwsjmyyewj.GetModel(currentOperator.yhid, pcid);

                if (obj != null)
                {
                    // Only the unit that owns the record may delete it; other units get a refusal
                    // message and nothing is written.
                    if (obj.dwid != currentOperator.dwid)
                    {
                        strMsg = "非本单位数据不能删除";
                    }
                    else if (obj.pcwb)
                    {
                        strMsg = "已答题完毕数据不能删除";
                    }
                    else
                    {
                        // zt=1 marks the row deleted; searches filter on zt=0, so the row
                        // disappears from lists while staying in the table.
                        obj.zt = 1;
                        obj.scczyid = currentOperator.ryid;
                        obj.scczyxm = currentOperator.xm;
                        obj.scrq = DateTime.Now;
                        listSql.Add(BusinessLogic.bSjetzqfzsmwsjmyyewj.UpdateSql(obj));
                        // The statement list goes through ExecuteSqlTranVal first, and only when
                        // that returns true is it run with ExecuteSqlTran; otherwise strMsg keeps
                        // whatever ExecuteSqlTranVal wrote into it.
                        if (DbHelper.ExecuteSqlTranVal(listSql, ref strMsg))
                        {
                            DbHelper.ExecuteSqlTran(listSql);
                            strCode = StatusCode._200;
                            strMsg = "数据删除成功";
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                strMsg = JString.ReplaceAll(ex.Message.ToString());
            }
            // Delete always returns an empty array as data, whatever the outcome.
            return JString.CallBackCode(strCode, strMsg, "data", "[]");
        }

        #endregion

        #region 教委  儿童消防安全知识问卷信息查询

        /// <summary>
        /// Paged search over the records joined to child master data, gated by a browse permission
        /// check on sj_etzqfz_smws_jmyyewj. The lx parameter picks the filter set: etcx filters by
        /// one child, wjcx by name, sex, mother's name, diagnosis and date ranges.
        /// </summary>
        public string jmyyewjSearch()
        {
            try
            {
                // When the permission check fails it fills strCode and strMsg itself, and the
                // method returns that result with no data.
                if (BusinessLogic.bLoginCzy.AppCheckOperator(currentOperator, "sj_etzqfz_smws_jmyyewj", "browse", ref strCode, ref strMsg))
                {

                    string file, table;
                    StringBuilder filter = new StringBuilder();
                    // Defaults are newest first by pcsj, with pcid as the key column used by the
                    // paging query.
                    string order = "desc";
                    string sortName = "pcsj";
                    string keyName = "pcid";
                    string lx = requst["lx"];

                    DataSet ds = new DataSet();

                    #region==搜索条件和分页的判断==
                    // page and pageSize are parsed with Convert.ToInt32, so non-numeric values
                    // throw and end up as the error message.
                    if (!string.IsNullOrEmpty(requst["page"]))
                        _pageCurrent = Convert.ToInt32(requst["page"]);
                    if (!string.IsNullOrEmpty(requst["pageSize"]))
                    {
                        _pageSize = Convert.ToInt32(requst["pageSize"]);
                        // A pageSize of zero or less becomes 1500, so a client can ask for
                        // effectively one large page.
                        if (_pageSize < 1) _pageSize = 1500;
                        // Sort settings are taken from the request only when pageSize is also
                        // supplied; otherwise the defaults stay.
                        if (!string.IsNullOrEmpty(requst["sortOrder"]))
                        {
                            order = requst["sortOrder"];
                            sortName = requst["sortName"];
                        }
                    }
                    // Any sort order other than asc or desc, in any letter case, falls back to
                    // desc.
                    if (!string.Equals(order, "asc", StringComparison.OrdinalIgnoreCase) && !string.Equals(order, "desc", StringComparison.OrdinalIgnoreCase))
                        order = "desc";
                    // sortName is restricted to letters, digits, underscore and dot, for example
                    // xse.csrq; anything else such as a name with a space reverts to pcsj.
                    if (string.IsNullOrEmpty(sortName) || !Regex.IsMatch(sortName, "^[A-Za-z0-9_.]+$"))
                        sortName = "pcsj";
                    // Converts a 1-based page to an inclusive row range, for example page 3 with
                    // pageSize 20 gives rows 41 to 60. With no page given, rowStart and rowEnd
                    // keep their existing field values.
                    if (_pageCurrent > 0)
                    {
                        rowStart = (_pageCurrent - 1) * _pageSize + 1;
                        rowEnd = _pageCurrent * _pageSize;
                    }
                    // Filter text uses doubled quotes ('') around literals, so the whole filter is
                    // itself embedded inside a quoted string; every row must be live in both
                    // tables and belong to the operator's yhid.
                    filter.Append(" and tj.zt=0 and xse.zt=0 and tj.yhid=''" + currentOperator.yhid + "''");
                    #endregion

                    // etcx filters on an exact child id.
                    if (lx == "etcx")//幼儿
                    {
                        if (!string.IsNullOrEmpty(requst["etid"]))
                            filter.Append(" and xse.etid = ''" + EscapeSql(requst["etid"], 2) + "''");
                    }
                    else if (lx == "wjcx")
                    {
                        // wjcx builds name, sex and mother's name as substring matches, and
                        // diagnosis as an exact match.
                        if (!string.IsNullOrEmpty(requst["xm"]))
                            filter.Append(" and xse.xm like ''%" + EscapeSql(requst["xm"], 2) + "%''");
                        if (!string.IsNullOrEmpty(requst["xb"]))
                            filter.Append(" and xse.xb like ''%" + EscapeSql(requst["xb"], 2) + "%''");
                        if (!string.IsNullOrEmpty(requst["mq_xm"]))
                            filter.Append(" and xse.mq_xm like ''%" + EscapeSql(requst["mq_xm"], 2) + "%''");
                        if (!string.IsNullOrEmpty(requst["yszd"]))
                            filter.Append(" and tj.yszd = ''" + EscapeSql(requst["yszd"], 2) + "''");
                        //出生日期
                        if (!string.IsNullOrEmpty(requst["csrq"]))
                        {

                            // csrq is sent as "start,end"; either side may be empty. Split always
                            // yields at least one element, so the first check only guards the
                            // second index.
                            string date1 = requst["csrq"].Split(',').Length > 0 ? requst["csrq"].Split(',')[0] : "";
                            string date2 = requst["csrq"].Split(',').Length > 1 ? requst["csrq"].Split(',')[1] : "";
                            if (!string.IsNullOrEmpty(date1))
                                filter.Append(" and xse.csrq>=''" + JString.GMTToLocal(date1).ToString("yyyy-MM-dd") + "''");
                            if (!string.IsNullOrEmpty(date2))
                                filter.Append(" and xse.csrq<''" + JString.GMTToLocal(date2).AddDays(1).ToString("yyyy-MM-dd") + "''");
                        }
                        //填报时间
                        if (!string.IsNullOrEmpty(requst["pcsj"]))
                        {

                            // Same "start,end" convention as csrq, applied to the record time
                            // pcsj.
                            string date1 = requst["pcsj"].Split(',').Length > 0 ? requst["pcsj"].Split(',')[0] : "";
                            string date2 = requst["pcsj"].Split(',').Length > 1 ? requst["pcsj"].Split(',')[1] : "";
                            if (!string.IsNullOrEmpty(date1))
                                filter.Append(" and tj.pcsj>=''" + JString.GMTToLocal(date1).ToString("yyyy-MM-dd") + "''");
                            if (!string.IsNullOrEmpty(date2))
                                filter.Append(" and tj.pcsj<''" + JString.GMTToLocal(date2).AddDays(1).ToString("yyyy-MM-dd") + "''");
                        }
                    }

                    // Joins each record to its child on etid so the result can show child name,
                    // sex, birth date and parents' names next to the record columns.
                    table = DbHelper._ET + ".dbo.sj_etzqfz_smws_jmyyewj tj inner join " + DbHelper._ET + ".dbo.sj_et_xse xse on tj.etid=xse.etid";
                    file = "  xse.xm,xse.xb,xse.csrq,xse.fq_xm,xse.mq_xm,tj.* ";

                    // JGetDataSet receives key, table, columns, the inclusive row range, sort and
                    // the filter string built above.
                    ds = JImportData.JGetDataSet(keyName, table, file, rowStart, rowEnd, sortName, order, filter.ToString());
                    ds.Dispose();
                    // The dataset is converted to the grid format the client table expects.
                    _json.Append(JString.DataSetToDataGrid(ds));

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
        /// Doubles every single quote depth times, so each pass matches one level of quoting: with
        /// depth 2, O'Neil becomes O''''Neil. A null value is returned as null.
        /// </summary>
        private static string EscapeSql(string value, int depth)
        {
            if (value == null) return value;
            for (int i = 0; i < depth; i++)
                value = value.Replace("'", "''");
            return value;
        }
        #endregion

        #region ==儿童防火安全知识问卷==
        #region //列表对话框 带出题目和答案
        /// <summary>
        /// Lists the active questions of one category (lbdm plus lbmc) with their answer options
        /// and scores, for the client to render the questionnaire.
        /// </summary>
        public string wjList()
        {
            try
            {
                string lbdm = requst["lbdm"];
                string lbmc = requst["lbmc"];

                JArray arrayTm = new JArray();
                JObject obj = new JObject();
                JObject objda = new JObject();

                JArray arryda = new JArray();
                JArray arryda1 = new JArray();

                // Here the filter uses single quotes directly, so escaping depth 1 is enough; only
                // questions with zt=0 are returned.
                List<DataModels.QuestionItem> lt = BusinessLogic.bDmetzqfzsmxgwt.GetModelFilter(currentOperator.yhid, " and zt=0 and lbdm='" + EscapeSql(lbdm, 1) + "'and lbmc='" + EscapeSql(lbmc, 1) + "'  ");
                foreach (DataModels.QuestionItem model in lt)
                {
                    // Each question object carries its id, category and subcategory codes and
                    // names, standard version, sequence number, question text and two reserve
                    // fields.
                    obj = new JObject();
                    obj.Add("smxgwtid", model.smxgwtid);
                    obj.Add("lbdm", model.lbdm);
                    obj.Add("lbmc", model.lbmc);
                    obj.Add("zldm", model.zldm);
                    obj.Add("zlmc", model.zlmc);
                    obj.Add("bzbb", model.bzbb);
                    obj.Add("xh", model.xh);
                    obj.Add("wt", model.wt);
                    obj.Add("yl1", model.yl1);
                    obj.Add("yl2", model.yl2);
                    arryda1 = new JArray();
                    // Category smxgwj uses three answer options (da1 to da3); every other category
                    // uses five (da1 to da5).
                    if (lbdm == "smxgwj")
                    {
                        // Each option becomes an object with da as the answer text and df as the
                        // score for choosing it, appended in order so the list index matches the
                        // option number minus one.
                        for (int i = 0; i <= 2; i++)
                        {
                            if (i == 0)
                            {
                                objda = new JObject();
                                objda.Add("da", model.da1);
                                objda.Add("df", model.df_da1);
                                arryda1.Add(objda);
                            }
                            else if (i == 1)
                            {
                                objda = new JObject();
                                objda.Add("da", model.da2);
                                objda.Add("df", model.df_da2);
                                arryda1.Add(objda);
                            }
                            else if (i == 2)
                            {
                                objda = new JObject();
                                objda.Add("da", model.da3);
                                objda.Add("df", model.df_da3);
                                arryda1.Add(objda);
                            }
                        }
                    }
                    else
                    {
                        for (int i = 0; i <= 4; i++)
                        {
                            if (i == 0)
                            {
                                objda = new JObject();
                                objda.Add("da", model.da1);
                                objda.Add("df", model.df_da1);
                                arryda1.Add(objda);
                            }
                            else if (i == 1)
                            {
                                objda = new JObject();
                                objda.Add("da", model.da2);
                                objda.Add("df", model.df_da2);
                                arryda1.Add(objda);
                            }
                            else if (i == 2)
                            {
                                objda = new JObject();
                                objda.Add("da", model.da3);
                                objda.Add("df", model.df_da3);
                                arryda1.Add(objda);
                            }
                            else if (i == 3)
                            {
                                objda = new JObject();
                                objda.Add("da", model.da4);
                                objda.Add("df", model.df_da4);
                                arryda1.Add(objda);
                            }
                            else if (i == 4)
                            {
                                objda = new JObject();
                                objda.Add("da", model.da5);
                                objda.Add("df", model.df_da5);
                                arryda1.Add(objda);
                            }
                        }
                    }

                    // The options are attached as daList so the client gets question and answers
                    // in one object.
                    obj.Add("daList", arryda1);

                    arrayTm.Add(obj);
                }
                // The whole list is serialized at once; an empty category gives an empty array.
                _json.Append(JsonHelper.SerializeObject(arrayTm));


                strCode = StatusCode._200;
                strMsg = "数据初始化完成";
            }
            catch (Exception ex)
            {
                strMsg = JString.ReplaceAll(ex.Message.ToString());
            }
            return JString.CallBackCode(strCode, strMsg, "data", _json.ToString().TrimEnd(','));
        }
        #endregion
        #region //保存答案

        /// <summary>
        /// Creates or updates a questionnaire header and its answer rows from request parameters,
        /// writing all statements in one transaction. An empty pcid means a new record; a given
        /// pcid means update.
        /// </summary>
        public string smxgSave()
        {

            try
            {
                ArrayList listSql = new ArrayList();
                // ListRz holds statements run later in the background task, separately from the
                // main transaction.
                ArrayList ListRz = new ArrayList();
                DataModels.ChildRecord mx = new DataModels.ChildRecord();
                DataModels.Questionnaire obj = new DataModels.Questionnaire();


                DataModels.QuestionnaireDetail objmx = new DataModels.QuestionnaireDetail();


                string etid = requst["etid"];//幼儿id
                string pcid = requst["pcid"];//出题的pcid 
                bool Add = false;
                bool Add1 = false;

                if (!string.IsNullOrEmpty(pcid))
                {
                    // Existing records get fresh bbh and last_modified values, which act as the
                    // version stamp of this save.
                    Add = false;
                    obj = BusinessLogic.bSjetzqfzsmwssmxgwj.GetModel(currentOperator.yhid, pcid);
                    if (obj != null)
                    {
                        obj.bbh = DateTime.Now;
                        obj.last_modified = DateTime.Now;
                    }
                }
                else
                {
                    Add = true;
                    obj = new DataModels.Questionnaire();
                    // A new record gets an id generated for the operator's unit and is owned by
                    // that unit (dwid), which the delete check relies on.
                    obj.pcid = JImportData.GetTableid(currentOperator.dwid);
                    obj.yhid = currentOperator.yhid;
                    obj.etid = etid;
                    obj.cjczyxm = currentOperator.xm;
                    obj.dwid = currentOperator.dwid;
                    obj.bbh = DateTime.Now;
                    obj.zt = 0;
                    obj.dwid = currentOperator.dwid;
                    obj.cjrq = DateTime.Now;
                    obj.cjczyxm = currentOperator.xm;
                    obj.last_modified = DateTime.Now;

                }
                //检测时点
                obj.pcsj = requst["pcsj"] == null ? DateTime.Now : Convert.ToDateTime(requst["pcsj"]);

                //年龄
                obj.nl = requst["nl"] == null ? DefaultValue.DefaultValueForByte : Convert.ToByte(requst["nl"].ToString());
                //月龄
                obj.yl = requst["yl"] == null ? DefaultValue.DefaultValueForInt16 : Convert.ToInt32(requst["yl"].ToString());
                //所在年龄 
                obj.sznl = requst["sznl"];
                //版本
                obj.bzbb = requst["bzbb"];
                // smsj_* fields are stored as separate hour (_s) and minute (_f) bytes for the
                // three sleep time values ps, zm and pj.
                obj.smsj_ps_s = requst["smsj_ps_s"] == null ? DefaultValue.DefaultValueForByte : Convert.ToByte(requst["smsj_ps_s"].ToString());

                obj.smsj_ps_f = requst["smsj_ps_f"] == null ? DefaultValue.DefaultValueForByte : Convert.ToByte(requst["smsj_ps_f"].ToString());

                obj.smsj_zm_s = requst["smsj_zm_s"] == null ? DefaultValue.DefaultValueForByte : Convert.ToByte(requst["smsj_zm_s"].ToString());

                obj.smsj_zm_f = requst["smsj_zm_f"] == null ? DefaultValue.DefaultValueForByte : Convert.ToByte(requst["smsj_zm_f"].ToString());
                obj.smsj_pj_s = requst["smsj_pj_s"] == null ? DefaultValue.DefaultValueForByte : Convert.ToByte(requst["smsj_pj_s"].ToString());

                obj.smsj_pj_f = requst["smsj_pj_f"] == null ? DefaultValue.DefaultValueForByte : Convert.ToByte(requst["smsj_pj_f"].ToString());

                //是否页答题完成
                obj.dtwb = requst["dtwb"] == null ? false : true;
                //得分
                obj.df = requst["df"] == null ? DefaultValue.DefaultValueForInt16 : Convert.ToInt32(requst["df"].ToString());

                //评价
                obj.pj = requst["pj"];
                //其他
                obj.qt = requst["qt"];

                //预约日期
                obj.yyrq = requst["yyrq"] == null ? DefaultValue.DefaultValueForNullDate : Convert.ToDateTime(requst["yyrq"]);

                // xinqi is stored as sent with no conversion.
                obj.xinqi = requst["xinqi"];

                //检测单位
                if (!string.IsNullOrEmpty(requst["jcdwid"]) && IsNumberic(requst["jcdwid"]))
                {
                    obj.jcdwid = requst["jcdwid"];
                    obj.jcdwmc = BusinessLogic.bDmxtgldwdm.GetModel(currentOperator.yhid, requst["jcdwid"]).mc;
                }
                if (!string.IsNullOrEmpty(requst["jcysid"]))
                {
                    obj.jcysid = requst["jcysid"];
                    // The examining person's name is copied from the personnel lookup; without
                    // jcysid the current operator is recorded as examiner.
                    obj.jcys = BusinessLogic.UnitPersonnelBll.GetModel(currentOperator.yhid, requst["jcysid"]).xm;
                }
                else
                {
                    obj.jcysid = currentOperator.ryid;
                    obj.jcys = currentOperator.xm;
                }
               
                //预设诊断
                obj.yszd = requst["yszd"];
                //报告状态
                obj.bjzt = requst["bjzt"];


                #region ==保存未答完的==
                // The header statement is added first so it precedes the detail statements in the
                // transaction.
                if (Add)
                    listSql.Add(BusinessLogic.bSjetzqfzsmwssmxgwj.AddSql(obj));
                else
                    listSql.Add(BusinessLogic.bSjetzqfzsmwssmxgwj.UpdateSql(obj));

                // data is a JSON array of answer rows; each row with a non-empty mxid updates that
                // detail under this pcid, otherwise a new detail with a new id is added.
                string Data = requst["data"];
                if (!string.IsNullOrEmpty(Data))
                {
                    JArray array = (JArray)JsonConvert.DeserializeObject(Data);
                    foreach (JObject jo in array)
                    {
                        if (!string.IsNullOrEmpty(jo["mxid"].ToString()))
                        {
                            objmx = BusinessLogic.bSjetzqfzsmwssmxgwjmx.GetModel(currentOperator.yhid, jo["mxid"].ToString(), obj.pcid);
                            if (objmx != null)
                            {
                                Add1 = false;
                                // zt=0 on update revives a detail that was previously flagged
                                // inactive.
                                objmx.zt = 0;
                                objmx.last_modified = DateTime.Now;
                            }
                        }
                        else
                        {
                            Add1 = true;
                            objmx = new DataModels.QuestionnaireDetail();
                            objmx.mxid = JImportData.GetTableid(currentOperator.dwid);
                            objmx.pcid = obj.pcid;
                            objmx.yhid = currentOperator.yhid;
                            objmx.zt = 0;
                            objmx.last_modified = DateTime.Now;
                        }
                   
                        // Keys missing from the row default to an empty string or the DefaultValue
                        // placeholder; present but empty numeric values also get the placeholder.
                        objmx.smxgwtid = jo["smxgwtid"] == null ? "" : jo["smxgwtid"].ToString();
                        objmx.wt = jo["wt"] == null ? "" : jo["wt"].ToString();
                        objmx.xh = jo["xh"] == null ? DefaultValue.DefaultValueForInt : (!string.IsNullOrEmpty(jo["xh"].ToString()) ? Convert.ToInt32(jo["xh"].ToString()) : DefaultValue.DefaultValueForInt);
                        //检测类型 
                        objmx.qz_mc = jo["qz_mc"] == null ? "" : jo["qz_mc"].ToString();
                        //检测指标
                        objmx.qz_z = jo["qz_z"] == null ? DefaultValue.DefaultValueForByte : (!string.IsNullOrEmpty(jo["qz_z"].ToString()) ? Convert.ToByte(jo["qz_z"].ToString()) : DefaultValue.DefaultValueForByte);
                        //选择项
                        objmx.df = jo["df"] == null ? DefaultValue.DefaultValueForByte : (!string.IsNullOrEmpty(jo["df"].ToString()) ? Convert.ToByte(jo["df"].ToString()) : DefaultValue.DefaultValueForByte);

                        objmx.cz_czyid = jo["cz_czyid"] == null ? "" : jo["cz_czyid"].ToString();
                        objmx.czsj = jo["czsj"] == null ? DateTime.Now : Convert.ToDateTime(jo["czsj"]);
                        objmx.lbdm = jo["lbdm"] == null ? "" : jo["lbdm"].ToString();
                        // Add1 chooses between an insert and an update for this detail, mirroring
                        // Add for the header.
                        if (Add1)
                            listSql.Add(BusinessLogic.bSjetzqfzsmwssmxgwjmx.AddSql(objmx));

                        else
                            listSql.Add(BusinessLogic.bSjetzqfzsmwssmxgwjmx.UpdateSql(objmx));
                    }

                }

                #endregion

                // Statements run only when no earlier step set a message, keeping header and
                // details in one transaction.
                if (string.IsNullOrEmpty(strMsg))
                {
                    DbHelper.ExecuteSqlTran(listSql);
                    strCode = StatusCode._200;
                    strMsg = "数据保存成功";
                    // The saved header is returned so the client learns the generated pcid and
                    // sends it on later saves to update instead of insert.
                    _json.Append(JsonHelper.SerializeObject(obj));
                    //日志独立出来不要影响整体出效果
                    Task t = new Task(() =>
                    {
                        try
                        {
                            if (ListRz.Count > 0) { DbHelper.ExecuteSqlTran(ListRz); }
                        }
                        catch (Exception ex)
                        {
                            BusinessLogic.bRzexcption.WriteExcption("edit",
                               ex, currentOperator);
                        }

                    });
                    t.Start();

                }
            }
            catch (Exception ex)
            {
                strMsg = JString.ReplaceAll(ex.Message.ToString());
            }
            string json = JString.CallBackCode(strCode, strMsg, "data", _json.ToString().TrimEnd(','));
            return json;
        }
        #endregion
        #region //数据读取

        /// <summary>
        /// Returns one questionnaire header with its active answer rows, each row enriched with the
        /// option list of its question, under the key smxgMx.
        /// </summary>
        public string smxgRead()
        {
            try
            {
                string pcid = requst["pcid"];

                JArray array = new JArray();
                JObject Json_Item = new JObject();

                JArray arryMx = new JArray();
                JArray arryda = new JArray();
                JObject objJson_Item = new JObject();
                JObject objda = new JObject();
                JArray arryda1 = new JArray();
                DataModels.Questionnaire obj = BusinessLogic.bSjetzqfzsmwssmxgwj.GetModel(currentOperator.yhid, pcid);

                if (obj != null)
                {
                    Json_Item = JObject.Parse(JsonHelper.SerializeObject(obj));
                    // 查明细表数据
                    List<DataModels.QuestionnaireDetail> lsmx = BusinessLogic.bSjetzqfzsmwssmxgwjmx.GetModelFilter(currentOperator.yhid, " and zt=0 and pcid='" + obj.pcid + "'  ");
                    foreach (DataModels.QuestionnaireDetail mx in lsmx)
                    {
                        objJson_Item = new JObject();
                        // Each detail starts as its own serialized model, then gains the daList of
                        // its question.
                        objJson_Item = JObject.Parse(JsonHelper.SerializeObject(mx));
                        #region
                        // The question is looked up by the detail's smxgwtid among active
                        // questions; a detail whose question is missing or inactive gets no
                        // daList.
                        List<DataModels.QuestionItem> lt = BusinessLogic.bDmetzqfzsmxgwt.GetModelFilter(currentOperator.yhid, " and zt=0 and smxgwtid='" + mx.smxgwtid + "'  ");
                        foreach (DataModels.QuestionItem model in lt)
                        {
                            arryda1 = new JArray();
                            // Always builds three options da1 to da3, the same shape wjList uses
                            // for category smxgwj.
                            for (int i = 0; i <= 2; i++)
                            {
                                if (i == 0)
                                {
                                    objda = new JObject();
                                    objda.Add("da", model.da1);
                                    objda.Add("df", model.df_da1);
                                    arryda1.Add(objda);
                                }
                                else if (i == 1)
                                {
                                    objda = new JObject();
                                    objda.Add("da", model.da2);
                                    objda.Add("df", model.df_da2);
                                    arryda1.Add(objda);
                                }
                                else if (i == 2)
                                {
                                    objda = new JObject();
                                    objda.Add("da", model.da3);
                                    objda.Add("df", model.df_da3);
                                    arryda1.Add(objda);
                                }
                            }
                            objJson_Item.Add("daList", arryda1);

                        }
                        #endregion
                        arryMx.Add(objJson_Item);
                    }

                    // smxgMx is added only when the header exists; an unknown pcid returns an
                    // empty object.
                    Json_Item.Add("smxgMx", arryMx);
                }

                _json.Append(JsonHelper.SerializeObject(Json_Item));
                strCode = StatusCode._200;
                strMsg = "数据读取完成";


            }
            catch (Exception ex)
            {
                strMsg = JString.ReplaceAll(ex.Message.ToString());
            }
            return JString.CallBackCode(strCode, strMsg, "data", _json.ToString().TrimEnd(','));
        }

        #endregion
        #region //数据删除
        /// <summary>
        /// Soft-deletes a questionnaire header with the same rules as jmyyewjDelete, except that
        /// the finished flag checked is dtwb, which smxgSave sets.
        /// </summary>
        public string smxgDelete()
        {
            try
            {
                string pcid = requst["pcid"];

                JArray array = new JArray();
                JObject Json_Item = new JObject();
                ArrayList listSql = new ArrayList();

                DataModels.Questionnaire obj = BusinessLogic.bSjetzqfzsmwssmxgwj.GetModel(currentOperator.yhid, pcid);

                if (obj != null)
                {
                    if (obj.dwid != currentOperator.dwid)
                    {
                        strMsg = "非本单位数据不能删除";
                    }
                    else if (obj.dtwb)
                    {
                        strMsg = "已答题完毕数据不能删除";
                    }
                    else
                    {
                        // Only the header is flagged; its detail rows are left as they are, and
                        // reads start from the header, so they are no longer reached.
                        obj.zt = 1;
                        obj.scczyid = currentOperator.ryid;
                        obj.scczyxm = currentOperator.xm;
                        obj.scrq = DateTime.Now;
                        listSql.Add(BusinessLogic.bSjetzqfzsmwssmxgwj.UpdateSql(obj));
                        if (DbHelper.ExecuteSqlTranVal(listSql, ref strMsg))
                        {
                            // As in the other delete, the statements run only after
                            // ExecuteSqlTranVal returns true.
                            DbHelper.ExecuteSqlTran(listSql);
                            strCode = StatusCode._200;
                            strMsg = "数据删除成功";
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                strMsg = JString.ReplaceAll(ex.Message.ToString());
            }
            return JString.CallBackCode(strCode, strMsg, "data", "[]");
        }
        #endregion
        #endregion
    }
}
