/*
 * Request handlers for child health screening and test records, each reading its parameters from
 * requst and answering with a JString.CallBackCode envelope built from the shared fields strCode,
 * strMsg and _json. Most handlers first call bLoginCzy.AppCheckOperator, which writes strCode and
 * strMsg by ref, and reset strMsg only after it passes; a failed check leaves its values as the
 * response. Grid and tree handlers build SQL text and append rows to _json. Deletes are soft: they
 * set zt to 1 and rely on zt=0 filters in the reads. The save handler gathers a header record and
 * its detail rows into one SQL list and runs them as a single transaction.
 */
using System;
using System.Data;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using System.Web.UI.HtmlControls;
using System.Collections;
using System.Collections.Generic;
using System.Text;
using System.Threading.Tasks;
using DataModels;
using BusinessLogic;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using JGeneral;
using JDBGeneral;
using eroStandComm;
/// <summary>
///ChildHealthHandler 儿童保健处理类
/// </summary>

namespace AppEtbj
{
    public partial class ChildHealthHandler
    {
        /// <summary>
        /// Soft-deletes one detail row named by request "sjid". The row must exist for the current
        /// user and belong to the operator's own unit (dwid). The response data is always an empty
        /// array, whatever the outcome.
        /// </summary>
        public string xseDdstMxDelete()
        {
            try
            {
                // When the check fails, nothing in the block runs, and the code and message
                // written by AppCheckOperator are what the caller receives.
                if (bLoginCzy.AppCheckOperator(this.currentOperator, "sj_etzqfz_ddstmx", "delete", ref strCode, ref strMsg))//设定删除权限
                {
                    strMsg = string.Empty;
                    String sjid = requst["sjid"];
                    if (!string.IsNullOrEmpty(sjid))
                    {
                        DataModels.ScreeningItem mx = bSjetzqfzddstmx.GetModel(sjid, currentOperator.yhid);
                        if (mx != null)
                        {
                            // The unit check compares the row's dwid with the operator's dwid, so
                            // an operator of another unit gets a message instead of a delete even
                            // when the row is found.
                            if (mx.dwid == currentOperator.dwid)
                            {
                                ArrayList Sqls = new ArrayList();

                                // zt=1 marks the row deleted; the reads in this file select only
                                // zt=0 rows, so the row drops out of them while staying in the
                                // table.
                                mx.zt = 1;

                                Sqls.Add(bSjetzqfzddstmx.UpdateSql(mx));

                                // The success code and message are set only when ExecuteSqlTranVal
                                // returns true, after the same list has been passed to
                                // ExecuteSqlTran. Otherwise the response carries whatever
                                // ExecuteSqlTranVal left in strMsg.
                                if (DbHelper.ExecuteSqlTranVal(Sqls, ref strMsg))
                                {
                                    DbHelper.ExecuteSqlTran(Sqls);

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
        /// Returns a page of screening records joined with child (xse) and jbzl data, filtered by
        /// optional request fields. Rows are sorted by rq, newest first.
        /// </summary>
        public string xseDdstGrid()
        {
            try
            {
                if (bLoginCzy.AppCheckOperator(currentOperator, "sj_etzqfz_ddst", "browse", ref strCode, ref strMsg))//设定访问权限
                {
                    strMsg = string.Empty;
                    string _table = string.Empty;//查询的表名称
                    string _fields = string.Empty;//查询的字段
                    StringBuilder _wheres = new StringBuilder();//查询条件
                    string etid = requst["etid"];//儿童id
                    string type = requst["type"];//请求类型
                    if (!string.IsNullOrEmpty(requst["page"]))
                    {
                        // A non-numeric "page" makes Convert.ToInt32 throw; the catch below turns
                        // the exception message into strMsg.
                        _pageCurrent = Convert.ToInt32(requst["page"]);//获取客户端发送的当前页数
                    }
                    // With a page size of 10, page 3 gives rowStart 21 and rowEnd 30. When page is
                    // missing or not positive, rowStart and rowEnd keep their existing values.
                    if (_pageCurrent > 0)
                    {
                        rowStart = (_pageCurrent - 1) * _pageSize + 1;//开始位置
                        rowEnd = (_pageCurrent) * _pageSize;//结束位置
                    }
                    DataSet GridSet = new DataSet();

                    // "rq" is a "begin,end" pair, and either side may be empty: ",X" sets only an
                    // end bound, and "X" alone sets only a start bound.
                    if (!string.IsNullOrEmpty(requst["rq"]))//日期区间
                    {
                        // Split always yields at least one element, so the first guard always
                        // passes and only the second one can fall back to "".
                        string rqBegin = requst["rq"].Split(',').Length > 0 ? requst["rq"].Split(',')[0] : "";
                        string rqEnd = requst["rq"].Split(',').Length > 1 ? requst["rq"].Split(',')[1] : "";
                        if (!string.IsNullOrEmpty(rqBegin))//存在开始日期
                        {
                            _wheres.Append(" and ddst.rq>=''" + JString.GMTToLocal(rqBegin).ToString("yyyy-MM-dd") + "''");
                        }
                        if (!string.IsNullOrEmpty(rqEnd))//存在结束日期
                        {
                            // The end bound is exclusive, with one day added, so records made at
                            // any time on the end day still match.
                            _wheres.Append(" and ddst.rq<''" + JString.GMTToLocal(rqEnd).AddDays(1).ToString("yyyy-MM-dd") + "''");
                        }
                    }

                    if (!string.IsNullOrEmpty(requst["xm"]))//儿童姓名
                    {
                        // Here values sit inside doubled quotes and each input quote becomes four
                        // quotes. That is one more level of quote escaping than the direct queries
                        // in the tree methods, which double a quote only once.
                        _wheres.Append(" and xse.xm=''" + requst["xm"].Replace("'", "''''") + "''");
                    }

                    if (!string.IsNullOrEmpty(requst["mq_xm"]))//母亲姓名
                    {
                        _wheres.Append(" and xse.mq_xm=''" + requst["mq_xm"].Replace("'", "''''") + "''");
                    }

                    if (!string.IsNullOrEmpty(requst["csrq"]))//出生日期区间
                    {
                        string csrqBegin = requst["csrq"].Split(',').Length > 0 ? requst["csrq"].Split(',')[0] : "";
                        string csrqEnd = requst["csrq"].Split(',').Length > 1 ? requst["csrq"].Split(',')[1] : "";
                        if (!string.IsNullOrEmpty(csrqBegin))//存在开始日期
                        {
                            _wheres.Append(" and xse.csrq>=''" + JString.GMTToLocal(csrqBegin).ToString("yyyy-MM-dd") + "''");
                        }
                        if (!string.IsNullOrEmpty(csrqEnd))//存在结束日期
                        {
                            _wheres.Append(" and xse.csrq<''" + JString.GMTToLocal(csrqEnd).AddDays(1).ToString("yyyy-MM-dd") + "''");
                        }
                    }

                    // pcjl is written without a table alias, so it must resolve to a single column
                    // among the joined tables.
                    if (!string.IsNullOrEmpty(requst["pcjl"]))
                    {
                        _wheres.Append(" and pcjl=''" + requst["pcjl"].Replace("'", "''''") + "'' ");
                    }

                    if (!string.IsNullOrEmpty(requst["etid"]))//儿童id
                    {
                        // This filter reads requst["etid"] directly, not the etid variable; both
                        // come from the same request value.
                        _wheres.Append(" and ddst.etid=''" + requst["etid"].Replace("'", "''''") + "'' ");
                    }


                    // For type "查询", row_number partitioned by etid and ordered by rq desc keeps
                    // only rowid=1, the latest non-deleted record per child. Any other type
                    // returns every non-deleted record. Both forms join jbzl with zt=0, so a child
                    // without an active jbzl row yields no records.
                    if (type == "查询")
                    {
                        _table = "(select row_number() over (PARTITION by etid order by rq desc) as rowid,* from "
                            + DbHelper._ET + ".dbo.sj_etzqfz_ddst where zt=0 ) as ddst "
                            + " inner join " + DbHelper._ET + ".dbo.sj_et_xse xse on ddst.etid=xse.etid and ddst.rowid=1 "
                            + " inner join " + DbHelper._ET + ".dbo.sj_etbj_jbzl jbzl on jbzl.etid=xse.etid and jbzl.zt=0 ";
                    }
                    else
                        _table = DbHelper._ET + ".dbo.sj_etzqfz_ddst ddst inner join " + DbHelper._ET + ".dbo.sj_et_xse xse on ddst.etid=xse.etid and ddst.zt=0 "
                            + " inner join " + DbHelper._ET + ".dbo.sj_etbj_jbzl jbzl on jbzl.etid=xse.etid and jbzl.zt=0  ";
                    // ddst.* comes last, after the child and jbzl columns, so the record's own
                    // columns follow the joined ones in each row.
                    _fields = "xse.xm,xse.xb,xse.mq_xm,xse.fq_xm,xse.jtzz_dqfhmc,xse.jtzz_mx,jbzl.zc,xse.ebyy,ddst.* ";

                    // ddst.pcid, the table expression, the field list, the row window, the sort
                    // (rq descending) and the filter text all go to JGetDataSet, which returns the
                    // page as a DataSet.
                    GridSet = JImportData.JGetDataSet("ddst.pcid", _table, _fields, rowStart, rowEnd, "rq", "desc", _wheres.ToString());
                    GridSet.Dispose();//释放
                    // An empty page appends "[]", so the data field is always a JSON array.
                    if (GridSet.Tables[0].Rows.Count > 0)
                    {
                        _json.Append(JString.DataTableToDataGrid(GridSet.Tables[0], 0, GridSet.Tables[0].Rows.Count));
                    }
                    else
                    {
                        _json.Append("[]");
                    }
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
        /// Returns one screening record (request "pcid") merged with the child's details (request
        /// "etid") and its non-deleted detail rows. The method does no permission check.
        /// </summary>
        public string xsesDdstRead()
        {
            JObject json = new JObject();
            try
            {
                string etid = requst["etid"];
                string pcid = requst["pcid"];
                DataModels.ScreeningRecord4 model = new DataModels.ScreeningRecord4();
                DataModels.ScreeningItem mxModel = new DataModels.ScreeningItem();
                DataModels.ChildRecord xseModel = new DataModels.ChildRecord();
                // jbzlModel is used only as a gate: zc and kh are added only when a jbzl row
                // exists.
                DataModels.ChildBasicInfo jbzlModel = BusinessLogic.ChildBasicBusiness.GetModel(currentOperator.yhid, etid);
                model = bSjetzqfzddst.GetModel(currentOperator.yhid, pcid);
                if (model != null)
                {
                    // Serialising the model and merging it makes every record property a top-level
                    // key of the response object.
                    json.Merge(JObject.Parse(JsonHelper.SerializeObject(model)));
                }
                xseModel = ChildInfoBusiness.GetModel(currentOperator.yhid, etid);
                if (xseModel != null)
                {
                    // The existing etid is removed first because JObject.Add throws on a key that
                    // is already present; the remaining Adds also require the record not to carry
                    // those keys.
                    json.Remove("etid");
                    json.Add("etid", xseModel.etid);
                    json.Add("xm", xseModel.xm);
                    json.Add("xb", xseModel.xb);
                    json.Add("mz", xseModel.mz);
                    json.Add("csrq", xseModel.csrq);
                    json.Add("jkda_bh", xseModel.jkda_bh);
                    json.Add("sfz_hm", xseModel.sfz_hm);
                    json.Add("cszm_bh", xseModel.cszm_bh);
                    json.Add("jtzz_dqfhmc", xseModel.jtzz_dqfhmc);
                    json.Add("jtzz_mx", xseModel.jtzz_mx);
                    json.Add("fq_xm", xseModel.fq_xm);
                    json.Add("lxdh_fq", xseModel.lxdh_fq);
                    json.Add("mq_xm", xseModel.mq_xm);
                    json.Add("lxdh_mq", xseModel.lxdh_mq);
                    if (jbzlModel != null)
                    {
                        // zc is taken from the child's csqk_zc, not from jbzl, and is sent as 是 or
                        // 否; a null value also gives 否.
                        json.Add("zc", xseModel.csqk_zc==true?"是":"否");
                        json.Add("kh", jbzlModel.kh);

                    }
                }

                List<DataModels.ScreeningItem> mxList = new List<DataModels.ScreeningItem>();
                // The filter is appended after the other query conditions. pcid has its single
                // quotes doubled, and a null pcid becomes an empty string, so no detail rows
                // match.
                mxList = bSjetzqfzddstmx.GetModelFilter(currentOperator.yhid, " and pcid='" + (pcid ?? "").Replace("'", "''") + "' and zt=0");
                if (mxList.Count > 0)
                {
                    json.Add("ddstmxList", JArray.Parse(Newtonsoft.Json.JsonConvert.SerializeObject(mxList)));
                }
                else
                {
                    // An empty list adds the text "[]" as a string value, while a non-empty list
                    // adds a real JSON array.
                    json.Add("ddstmxList", "[]");
                }
                // strMsg is not cleared in this method, so the success response and data are
                // produced only when strMsg is already empty on entry.
                if (String.IsNullOrEmpty(strMsg))
                {
                    strCode = StatusCode._200;
                    strMsg = "数据读取成功";
                    _json.Append(JsonHelper.SerializeObject(json));
                }
            }
            catch (Exception ex)
            {
                strMsg = JString.ReplaceAll(ex.Message.ToString());
            }
            return JString.CallBackCode(strCode, strMsg, "data", _json.ToString().TrimEnd(','));
        }
        /// <summary>
        /// Builds a two-level tree from bz_et_xlbzd: one node per distinct yl, with that yl's items
        /// as children. The JSON is written by hand with AppendFormat.
        /// </summary>
        public string bzxlbTree()
        {
            try
            {
                if (bLoginCzy.AppCheckOperator(currentOperator, "sj_etzqfz_pcxm", "browse", ref strCode, ref strMsg))
                {
                    StringBuilder div = new StringBuilder();
                    strMsg = string.Empty;
                    StringBuilder _wheres = new StringBuilder();
                    string etid = requst["etid"];

                    JArray model = DbHelper.QueryArr("select distinct yl from " + DbHelper._ET + ".dbo.bz_et_xlbzd where zt=0");
                    foreach (JToken item in model)
                    {
                        // Doubled braces in the format become literal braces. A yl of A with two
                        // items gives {"yl":"A","children":[{...},{...}]}, and each node is
                        // followed by a comma that is trimmed afterwards.
                        div.AppendFormat("{{\"yl\":\"{0}\",\"children\":{1}}},", item["yl"], "[" + bzxlbChildren(item["yl"].ToString()) + "]");
                    }
                    _json.Append("[" + div.ToString().TrimEnd(',') + "]");
                    div.Clear();
                    strCode = StatusCode._200;
                    strMsg = "数据获取成功";
                }
            }
            catch (Exception)
            {
            }
            return JString.CallBackCode(strCode, strMsg, "data", _json.ToString().TrimEnd(','));
        }
        /// <summary>
        /// Returns the comma-separated item objects for one yl, without surrounding brackets; the
        /// caller adds them. The permission check runs again for each group and writes to the
        /// shared strCode and strMsg fields, and the caller then overwrites both with its success
        /// values.
        /// </summary>
        string bzxlbChildren(string yl)
        {
            StringBuilder div = new StringBuilder();
            if (bLoginCzy.AppCheckOperator(currentOperator, "sj_etzqfz_pcxm", "browse", ref strCode, ref strMsg))
            {
                strMsg = string.Empty;
                StringBuilder _wheres = new StringBuilder();
                string etid = requst["etid"];

                // The yl value has its single quotes doubled, and a null yl becomes empty.
                JArray model = DbHelper.QueryArr("select *from " + DbHelper._ET + ".dbo.bz_et_xlbzd where zt=0 and yl='" + (yl ?? "").Replace("'", "''") + "'");
                foreach (JToken item in model)
                {
                    // The values are inserted as they are stored. fs is written without quotes, so
                    // it appears in the JSON as a bare value.
                    div.AppendFormat("{{\"yl\":\"{0}\",\"sjid\":\"{1}\",\"xmmc\":\"{2}\",\"xmlr\":\"{3}\",\"fs\":{4}}},",
                        item["yl"], item["sjid"], item["xmmc"], item["xmlr"], item["fs"]);
                }
                strCode = StatusCode._200;
                strMsg = "数据获取成功";
            }
            return div.ToString().TrimEnd(',');
        }
        /// <summary>
        /// Builds a tree from dm_etzqfz_exlb_bjzd for the yl in the request: one node per distinct
        /// lb, with its entries as children. The method does no permission check.
        /// </summary>
        public string bjzdTree()
        {
            try
            {
                StringBuilder div = new StringBuilder();
                strMsg = string.Empty;
                StringBuilder _wheres = new StringBuilder();
                string yl = requst["yl"];

                // A missing yl becomes an empty string, so only rows whose yl is empty would
                // match.
                JArray model = DbHelper.QueryArr("select distinct lb from " + DbHelper._ET + ".dbo.dm_etzqfz_exlb_bjzd where zt=0 and yl='" + (yl ?? "").Replace("'", "''") + "'");
                foreach (JToken item in model)
                {
                    // bjzdChildren receives both lb and yl, so children are limited to the same yl
                    // as their parent node.
                    div.AppendFormat("{{\"lb\":\"{0}\",\"children\":{1}}},", item["lb"], "[" + bjzdChildren(item["lb"].ToString(),yl) + "]");
                }
                _json.Append("[" + div.ToString().TrimEnd(',') + "]");
                div.Clear();
                strCode = StatusCode._200;
                strMsg = "数据获取成功";
            }
            catch (Exception ex)
            {
                strMsg = ex.Message;
            }
            return JString.CallBackCode(strCode, strMsg, "data", _json.ToString().TrimEnd(','));
        }
        /// <summary>
        /// Returns the comma-separated entry objects for one lb and yl pair, without brackets. zd
        /// has all newlines, spaces, tabs and carriage returns removed before it is quoted, so "a
        /// b\nc" is emitted as "abc".
        /// </summary>
        string bjzdChildren(string lb,string yl)
        {
            StringBuilder div = new StringBuilder();
           
                strMsg = string.Empty;
                StringBuilder _wheres = new StringBuilder();
                string etid = requst["etid"];

                JArray model = DbHelper.QueryArr("select *from " + DbHelper._ET + ".dbo.dm_etzqfz_exlb_bjzd where zt=0 and lb='" + (lb ?? "").Replace("'", "''") + "' and yl='"+(yl ?? "").Replace("'", "''")+"'");
                foreach (JToken item in model)
                {
                    div.AppendFormat("{{\"xh\":\"{0}\",\"sjid\":\"{1}\",\"lb\":\"{2}\",\"zd\":\"{3}\"}},",
                        item["xh"], item["sjid"], item["lb"], item["zd"].ToString().Replace("\n", "").Replace(" ", "").Replace("\t", "").Replace("\r", ""));
                }
                // These assignments overwrite the shared strCode and strMsg fields, and bjzdTree
                // later sets them again.
                strCode = StatusCode._200;
                strMsg = "数据获取成功";
            return div.ToString().TrimEnd(',');
        }
        /// <summary>
        /// 保存测验记录及明细
        /// </summary>
        public string zlcyjdetSave()
        {
            // Saves a test record header (rwzc) together with its detail rows. An empty "pcid"
            // creates a new header; otherwise the existing header is loaded and updated. Every
            // statement goes into one list that is run as a single transaction.
            try
            {
                // The "add" permission is required for both creating and updating.
                if (bLoginCzy.AppCheckOperator(currentOperator, "sj_etzqfz_rwzc", "add", ref strCode, ref strMsg))//验证权限
                {
                    ArrayList Sqls = new ArrayList();
                    ArrayList ListRz = new ArrayList();
                    DataModels.TaskRecord model = new DataModels.TaskRecord();
                    DataModels.TaskItem mx = new DataModels.TaskItem();
                    DataModels.ChildRecord xseModel = new DataModels.ChildRecord();
                    string pcid = requst["pcid"];
                    string etid = requst["etid"];
                    // The child record is loaded before branching because zlcyJdetWriteModel
                    // copies its etid, name, sex and birth date into the header and derives ages
                    // from the birth date.
                    xseModel = ChildInfoBusiness.GetModel(currentOperator.yhid, etid);
                    bool isAdd = false;
                    if (!string.IsNullOrEmpty(requst["pcid"]))
                    {
                        isAdd = false;
                        model = bSjetzqfzrwzc.GetModel(currentOperator.yhid, pcid);
                        if (model != null)
                        {
                            model.last_modified = DateTime.Now;
                        }
                    }
                    else
                    {
                        isAdd = true;
                        model = new DataModels.TaskRecord();
                        // A new header gets its id from GetTableid for the operator's unit, and
                        // new detail rows below take that same pcid.
                        model.pcid = JImportData.GetTableid(currentOperator.dwid);
                        model.yhid = currentOperator.yhid;
                        model.etid = requst["etid"];
                        model.cjczyxm = currentOperator.xm;
                        model.dwid = currentOperator.dwid;
                        model.last_modified = DateTime.Now;
                        model.zt = 0;

                        model.dwid = currentOperator.dwid;
                        model.cjrq = DateTime.Now;
                    }
                    zlcyJdetWriteModel(model, xseModel);
                    //保存多条记录
                    string data = requst["data"];
                    // "data" must be a JSON array. Each element must carry the keys sjid, th and
                    // z1 to z6 with _da and _df; a missing key makes the indexer return null,
                    // ToString throws, and the whole save stops before any SQL runs.
                    JArray Array = (JArray)JsonConvert.DeserializeObject(data);
                    foreach (JToken item in Array)
                    {
                        // A non-empty sjid updates an existing detail row, and an sjid with no
                        // matching row is skipped. An empty sjid creates a new row under the
                        // header.
                        if (!string.IsNullOrEmpty(item["sjid"].ToString()))
                        {
                            mx = bSjetzqfzrwzcmx.GetModel(currentOperator.yhid, item["sjid"].ToString());
                            if (mx != null)
                            {
                                // Convert.ToByte accepts only 0 to 255; larger, negative or
                                // non-numeric values throw. An empty answer or score leaves the
                                // field as it was on an update, or at its default on a new row.
                                mx.th = Convert.ToByte(item["th"]);
                                if (!string.IsNullOrEmpty(item["z1_da"].ToString()))
                                    mx.z1_da = Convert.ToByte(item["z1_da"].ToString());
                                if (!string.IsNullOrEmpty(item["z1_df"].ToString()))
                                    mx.z1_df = Convert.ToByte(item["z1_df"].ToString());
                                if (!string.IsNullOrEmpty(item["z2_da"].ToString()))
                                    mx.z2_da = Convert.ToByte(item["z2_da"].ToString());
                                if (!string.IsNullOrEmpty(item["z2_df"].ToString()))
                                    mx.z2_df = Convert.ToByte(item["z2_df"].ToString());
                                if (!string.IsNullOrEmpty(item["z3_da"].ToString()))
                                    mx.z3_da = Convert.ToByte(item["z3_da"].ToString());
                                if (!string.IsNullOrEmpty(item["z3_df"].ToString()))
                                    mx.z3_df = Convert.ToByte(item["z3_df"].ToString());
                                if (!string.IsNullOrEmpty(item["z4_da"].ToString()))
                                    mx.z4_da = Convert.ToByte(item["z4_da"].ToString());
                                if (!string.IsNullOrEmpty(item["z4_df"].ToString()))
                                    mx.z4_df = Convert.ToByte(item["z4_df"].ToString());
                                if (!string.IsNullOrEmpty(item["z5_da"].ToString()))
                                    mx.z5_da = Convert.ToByte(item["z5_da"].ToString());
                                if (!string.IsNullOrEmpty(item["z5_df"].ToString()))
                                    mx.z5_df = Convert.ToByte(item["z5_df"].ToString());
                                if (!string.IsNullOrEmpty(item["z6_da"].ToString()))
                                    mx.z6_da = Convert.ToByte(item["z6_da"].ToString());
                                if (!string.IsNullOrEmpty(item["z6_df"].ToString()))
                                    mx.z6_df = Convert.ToByte(item["z6_df"].ToString());
                                mx.zt = 0;
                                Sqls.Add(bSjetzqfzrwzcmx.UpdateSql(mx));
                            }
                        }
                        else
                        {
                            mx = new DataModels.TaskItem();
                            mx.sjid = JImportData.GetTableid(currentOperator.dwid);
                            mx.yhid = currentOperator.yhid;
                            mx.pcid = model.pcid;
                            mx.dwid = currentOperator.dwid;
                            mx.zt = 0;
                            mx.th = Convert.ToByte(item["th"]);
                            if (!string.IsNullOrEmpty(item["z1_da"].ToString()))
                                mx.z1_da = Convert.ToByte(item["z1_da"].ToString());
                            if (!string.IsNullOrEmpty(item["z1_df"].ToString()))
                                mx.z1_df = Convert.ToByte(item["z1_df"].ToString());
                            if (!string.IsNullOrEmpty(item["z2_da"].ToString()))
                                mx.z2_da = Convert.ToByte(item["z2_da"].ToString());
                            if (!string.IsNullOrEmpty(item["z2_df"].ToString()))
                                mx.z2_df = Convert.ToByte(item["z2_df"].ToString());
                            if (!string.IsNullOrEmpty(item["z3_da"].ToString()))
                                mx.z3_da = Convert.ToByte(item["z3_da"].ToString());
                            if (!string.IsNullOrEmpty(item["z3_df"].ToString()))
                                mx.z3_df = Convert.ToByte(item["z3_df"].ToString());
                            if (!string.IsNullOrEmpty(item["z4_da"].ToString()))
                                mx.z4_da = Convert.ToByte(item["z4_da"].ToString());
                            if (!string.IsNullOrEmpty(item["z4_df"].ToString()))
                                mx.z4_df = Convert.ToByte(item["z4_df"].ToString());
                            if (!string.IsNullOrEmpty(item["z5_da"].ToString()))
                                mx.z5_da = Convert.ToByte(item["z5_da"].ToString());
                            if (!string.IsNullOrEmpty(item["z5_df"].ToString()))
                                mx.z5_df = Convert.ToByte(item["z5_df"].ToString());
                            if (!string.IsNullOrEmpty(item["z6_da"].ToString()))
                                mx.z6_da = Convert.ToByte(item["z6_da"].ToString());
                            if (!string.IsNullOrEmpty(item["z6_df"].ToString()))
                                mx.z6_df = Convert.ToByte(item["z6_df"].ToString());
                            // New detail rows are added to the same statement list, so they are
                            // written in the same transaction as the header.
                            Sqls.Add(bSjetzqfzrwzcmx.AddSql(mx));
                        }
                    }
                    // The header statement is appended after all detail statements, so the insert
                    // or update of the header runs last in the transaction.
                    if (isAdd)
                    {
                        Sqls.Add(bSjetzqfzrwzc.AddSql(model));
                    }
                    else
                    {
                        Sqls.Add(bSjetzqfzrwzc.UpdateSql(model));
                    }
                    // strMsg is not cleared after the permission check in this method, so the save
                    // runs only if AppCheckOperator left strMsg empty.
                    if (String.IsNullOrEmpty(strMsg))
                    {
                        DbHelper.ExecuteSqlTran(Sqls);
                        strCode = StatusCode._200;
                        strMsg = "数据保存成功";

                        // The ListRz statements run on a separate task started after the main
                        // transaction, so the response does not wait for them. Their exceptions
                        // are logged through bRzexcption.WriteExcption and never reach the caller.
                        Task Task1 = new Task(() =>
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

                                bRzexcption.WriteExcption("edit", ex, currentOperator);
                            }
                        });
                        Task1.Start();
                    }
                    else
                    {
                        // This branch is the only one in the method that sets an explicit failure
                        // code.
                        strCode = StatusCode._400;
                        strMsg = "数据保存失败！";
                    }


                }
            }
            catch (Exception ex)
            {
                strMsg = JString.ReplaceAll(ex.Message.ToString());
            }
            string result = JString.CallBackCode(strCode, strMsg, "data", _json.ToString().TrimEnd(','));
            return result;    //返回成功信息
        }
        /// <summary>
        /// 数据转换
        /// </summary>
        /// <param name="model"></param>
        /// <returns></returns>
        public DataModels.TaskRecord zlcyJdetWriteModel(DataModels.TaskRecord model, DataModels.ChildRecord xse)
        {
            // Without "rq", model.rq keeps its loaded value on an update or its default on a new
            // header, and the ages computed below use that value.
            if (!string.IsNullOrEmpty(requst["rq"])) model.rq = JString.GMTToLocal(requst["rq"]);//日期
            // Without "nl", the age is derived from the birth date and rq through getYears and
            // must fit in a byte.
            if (!string.IsNullOrEmpty(requst["nl"])) model.nl = Convert.ToByte(requst["nl"]); else model.nl =Convert.ToByte(ChildBasicBusiness.getYears(xse.csrq,model.rq));//年龄
            // Without "yl", the month age comes from getMonths through Convert.ToInt16, while a
            // supplied yl goes through Convert.ToByte and is limited to 0 to 255.
            if (!string.IsNullOrEmpty(requst["yl"])) model.yl = Convert.ToByte(requst["yl"]); else model.yl = Convert.ToInt16(ChildBasicBusiness.getMonths(xse.csrq, model.rq));//月龄
            // Without "sznl", the value is taken from ChildBasicBusiness.SZNL for the birth date
            // and rq.
            if (!string.IsNullOrEmpty(requst["sznl"])) model.sznl = requst["sznl"]; else model.sznl = ChildBasicBusiness.SZNL(xse.csrq, model.rq);
            model.dl = requst["dl"]; model.xl = requst["xl"];
            model.etid = xse.etid; 
            model.xm = xse.xm;
            model.xb = xse.xb;
            model.csrq = xse.csrq;
            // A value that IsNumberic accepts is treated as a unit id: pcdwid is stored and the
            // unit name is looked up. Any other value is stored as the name itself, and pcdwid is
            // left unchanged.
            if (!string.IsNullOrEmpty(requst["pcdw"])&&IsNumberic(requst["pcdw"]))
            {
                model.pcdwid = requst["pcdw"]; model.pcdw = bDmxtgldwdm.GetModel(currentOperator.yhid, requst["pcdw"]).mc;
            }
            else
            {
                model.pcdw = requst["pcdw"];
            }
            // A numeric pcys is looked up as a personnel id, and only that person's xm is stored;
            // any other value is stored as given.
            if (!string.IsNullOrEmpty(requst["pcys"]) && IsNumberic(requst["pcys"]))
            {
                model.pcys = UnitPersonnelBll.GetModel(currentOperator.yhid, requst["pcys"]).xm;
            }
            else 
            { 
                model.pcys = requst["pcys"]; 
            }
            model.ys = requst["ys"];
            if (!string.IsNullOrEmpty(requst["kssj"])) model.kssj = JString.GMTToLocal(requst["kssj"]);
            if (!string.IsNullOrEmpty(requst["jssj"])) model.jssj = JString.GMTToLocal(requst["jssj"]);
            if (!string.IsNullOrEmpty(requst["zf"])) model.zf = Convert.ToByte(requst["zf"]);
            model.iq = requst["iq"];
            if (!string.IsNullOrEmpty(requst["bfdj"])) model.bfdj = Convert.ToDecimal(requst["bfdj"]);
            model.iq = requst["iq"];
            if (!string.IsNullOrEmpty(requst["zldj"])) model.zldj = Convert.ToByte(requst["zldj"]);
            model.zlpj = requst["zlpj"];
            model.bz = requst["bz"];
            return model;
        }
        /// <summary>
        /// 删除测验记录
        /// </summary>
        /// <returns></returns>
        public string zlcyjdetDelete()
        {
            // Soft-deletes a test record header named by request "pcid", with the same unit check
            // and transaction steps as xseDdstMxDelete. Only the header gets zt=1, and its detail
            // rows are left as they are.
            try
            {
                if (bLoginCzy.AppCheckOperator(this.currentOperator, "sj_etzqfz_rwzc", "delete", ref strCode, ref strMsg))//设定删除权限
                {
                    strMsg = string.Empty;
                    String sjid = requst["pcid"];
                    if (!string.IsNullOrEmpty(sjid))
                    {
                        DataModels.TaskRecord model = bSjetzqfzrwzc.GetModel(currentOperator.yhid, sjid);
                        if (model != null)
                        {
                            // The delete goes ahead only when the header's dwid equals the
                            // operator's dwid; otherwise a message is returned.
                            if (model.dwid == currentOperator.dwid)
                            {
                                ArrayList Sqls = new ArrayList();

                                model.zt = 1;

                                Sqls.Add(bSjetzqfzrwzc.UpdateSql(model));

                                if (DbHelper.ExecuteSqlTranVal(Sqls, ref strMsg))
                                {
                                    DbHelper.ExecuteSqlTran(Sqls);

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

    }
}
