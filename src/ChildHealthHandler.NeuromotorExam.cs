/*
 * Handles app requests for two child screening forms. The first is a 20-item neuromotor checklist
 * for infants under one year, stored as one header row plus detail rows. The second is a
 * communication-skills form stored as a single row. Each public method checks the operator's
 * permission for a table and action, reads parameters from requst, builds SQL through business
 * objects and runs it with DbHelper. Results go into the shared strCode and strMsg fields, and any
 * payload is appended to _json. Saves insert when pcid is absent and update when it is present.
 * Deletes set zt to 1, and the list and detail queries filter on zt=0.
 */
using System;
using System.Data;
using System.Linq;
using BusinessLogic;
using DataModels;
using System.Collections;
using JGeneral;
using JDBGeneral;
using System.Collections.Generic;
using System.Text;
using System.Web;
using Newtonsoft.Json.Linq;
using Newtonsoft.Json;
using System.Threading.Tasks;

namespace AppEtbj
{
    /// <summary>
    /// eTbj体检数据处理业务类
    /// </summary>
    public partial class ChildHealthHandler
    {
        /// <summary>
        /// 新生儿0-1岁儿童神经运动20项因素检查表-添加/修改
        /// </summary>
        public string xsesj20xSave()
        {
            // Any exception ends up as its message text in strMsg. The response at the end is
            // still built from whatever strCode holds at that point.
            try
            {
                // On refusal, AppCheckOperator fills strCode and strMsg through ref and the whole
                // body is skipped, so the response carries its verdict.
                if (bLoginCzy.AppCheckOperator(currentOperator, "sj_etzqfz_pcxm", "add", ref strCode, ref strMsg))
                {   
                    // Command gathers every statement for one transaction: detail rows are added
                    // in the loop and the header statement is appended after them.
                    ArrayList Command = new ArrayList();
                    // ListRz is executed later in a background task, and only if it holds any
                    // statements.
                    ArrayList ListRz = new ArrayList();
                    AdhdScreening Modelpcxm = new AdhdScreening();
                    AdhdItem Modelpcmx = new AdhdItem();
                    MotorItemDetail Modelpimx = new MotorItemDetail();
                    ChildRecord Modelxse = new ChildRecord();
                    string pcid = requst["pcid"];
                    string etid = requst["etid"];
                    // The child record is handed to pcxmWriteModel together with the header model.
                    Modelxse = ChildInfoBusiness.GetModel(currentOperator.yhid, etid);
                    bool isnew = false;

                    // A supplied pcid means edit. The existing header is loaded within the
                    // operator's yhid and stamped with the modifier's name and the current time.
                    // No pcid means a new header is created with a fresh id.
                    if (!string.IsNullOrEmpty(requst["pcid"]))
                    {
                        isnew = false;
                        Modelpcxm = bSjetzqfzpcxm.GetModel(currentOperator.yhid, pcid);
                        if (Modelpcxm != null)
                        {
                            Modelpcxm.last_modified = DateTime.Now;
                            Modelpcxm.gxczyxm = currentOperator.xm;
                            Modelpcxm.gxrq = DateTime.Now;
                        }
                    }
                    else
                    {
                        isnew = true;
                        Modelpcxm = new AdhdScreening();
                        // The new id is generated before the detail loop because new detail rows
                        // copy Modelpcxm.pcid as their link to this header.
                        Modelpcxm.pcid = JImportData.GetTableid(currentOperator.dwid);
                        Modelpcxm.yhid = currentOperator.yhid;
                        Modelpcxm.etid = requst["etid"];
                        // This form code is the same literal that xsesj20xGrid filters on, so
                        // changing it here would hide new records from that list.
                        Modelpcxm.pcdm = "etzqfz_sjxt_20x";
                        Modelpcxm.pcmc = "0～1岁儿童神经运动20项检查（52项简化法）";
                        Modelpcxm.cjczyxm = currentOperator.xm;
                        Modelpcxm.dwid = currentOperator.dwid;
                        Modelpcxm.last_modified = DateTime.Now;
                        // zt 0 marks the record active; the delete methods set it to 1.
                        Modelpcxm.zt = (byte)0;
                        Modelpcxm.dwid = currentOperator.dwid;
                        Modelpcxm.cjrq = DateTime.Now;
                    }
                    
                    // The header gets its request fields here, before its INSERT or UPDATE
                    // statement is generated below.
                    pcxmWriteModel(Modelpcxm, Modelxse);

                    //神经运动20项-明细
                    string sj20xData = requst["data"];
                    // data must be a JSON array. Each row is read by the keys sjid, xh, dm, mc,
                    // ypc, jg, jl and ycqk, and bz may be omitted. Malformed input throws and is
                    // reported through the outer catch.
                    var _20x_formdata = (JArray)JsonConvert.DeserializeObject(sj20xData);
                    foreach (var row in _20x_formdata)
                    {
                        // A non-empty sjid updates that existing detail row. An sjid whose row
                        // cannot be found adds no statement for that row. An empty sjid creates a
                        // new row under this header.
                        if (!string.IsNullOrEmpty(row["sjid"].ToString()))
                        {
                            Modelpimx = bSjetzqfzsjxt20xmx.GetModel(currentOperator.yhid, row["sjid"].ToString());
                            if (Modelpimx != null)
                            {
                                Modelpimx.xh = Convert.ToInt16(row["xh"]);
                                Modelpimx.dm = row["dm"].ToString();
                                Modelpimx.mc = row["mc"].ToString();
                                // The nullable cast turns a missing or null ypc into false. Only
                                // an explicit true stores true.
                                Modelpimx.ypc = (bool?)row["ypc"] == true;
                                Modelpimx.jg = row["jg"].ToString();
                                Modelpimx.jl = row["jl"].ToString();
                                Modelpimx.ycqk = row["ycqk"].ToString();
                                // When the bz key is absent, the indexer returns null, so an empty
                                // string is stored instead.
                                Modelpimx.bz = row["bz"] == null ? "" : row["bz"].ToString();
                                Modelpimx.last_modified = DateTime.Now;
                                // Every saved detail is set active again and gets bbh restamped
                                // with the current time, whether it was updated or newly added.
                                Modelpimx.zt = (byte)0;
                                Modelpimx.bbh = DateTime.Now;
                                Command.Add(bSjetzqfzsjxt20xmx.UpdateSql(Modelpimx));
                            }
                        }
                        else
                        {
                            Modelpimx = new MotorItemDetail();
                            // Each new detail gets its own generated id and inherits pcid, yhid
                            // and dwid from the header and operator.
                            Modelpimx.sjid = JImportData.GetTableid(currentOperator.dwid);
                            Modelpimx.yhid = currentOperator.yhid;
                            Modelpimx.pcid = Modelpcxm.pcid;
                            Modelpimx.dwid = currentOperator.dwid;
                            Modelpimx.xh = Convert.ToInt16(row["xh"]);
                            Modelpimx.dm = row["dm"].ToString();
                            Modelpimx.mc = row["mc"].ToString();
                            Modelpimx.ypc = (bool?)row["ypc"] == true;
                            Modelpimx.jg = row["jg"].ToString();
                            Modelpimx.jl = row["jl"].ToString();
                            Modelpimx.ycqk = row["ycqk"].ToString();
                            Modelpimx.bz = row["bz"] == null ? "" : row["bz"].ToString();
                            Modelpimx.last_modified = DateTime.Now;
                            Modelpimx.zt = (byte)0;
                            Modelpimx.bbh = DateTime.Now;
                            Command.Add(bSjetzqfzsjxt20xmx.AddSql(Modelpimx));
                        }
                    }

                    // The header statement is added after all details, so it runs last inside the
                    // same transaction.
                    if (isnew) { Command.Add(bSjetzqfzpcxm.AddSql(Modelpcxm)); }
                    else { Command.Add(bSjetzqfzpcxm.UpdateSql(Modelpcxm)); }
                    // The database is touched only while strMsg is still empty. Otherwise the
                    // response reports code 400 and a save-failure message.
                    if (string.IsNullOrEmpty(strMsg))
                    { 
                        // All collected statements run as one transaction. The 200 code is set
                        // only after it returns; if it throws, the catch replaces strMsg with the
                        // error text.
                        DbHelper.ExecuteSqlTran(Command); 
                        strCode = JGeneral.StatusCode._200; strMsg = "数据保存成功"; 
                        // The background task runs after the response values are set. Its failures
                        // are logged through bRzexcption under "edit" and never reach the caller.
                        Task t = new Task(() =>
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
                        t.Start();
                    }
                    else { strCode = JGeneral.StatusCode._400; strMsg = "数据保存失败！"; }
                }    
            }
            catch (Exception ex) { strMsg = JString.ReplaceAll(ex.Message.ToString()); }
            // The save adds nothing to _json, so the data part is whatever the builder already
            // holds, with trailing commas trimmed.
            string json = JString.CallBackCode(strCode, strMsg, "data", _json.ToString().TrimEnd(new char[] { ',' }));
            return json;
        }

        /// <summary>
        /// 新生儿0-1岁儿童神经运动20项因素检查表-删除
        /// </summary>
        /// <returns></returns>
        public string xsesj20xDelete()
        {
            try
            {
                // The delete right is checked on the same header table the save uses.
                if (bLoginCzy.AppCheckOperator(currentOperator, "sj_etzqfz_pcxm", "delete", ref strCode, ref strMsg))
                {
                    // strMsg is cleared so that only messages from the steps below decide the
                    // reply.
                    strMsg = string.Empty; string pcid = requst["pcid"];
                    if (!String.IsNullOrEmpty(pcid))
                    {
                        AdhdScreening Model = new AdhdScreening();
                        Model = bSjetzqfzpcxm.GetModel(currentOperator.yhid, pcid);
                        
                        if (Model != null)
                        {
                            // Only records whose dwid matches the operator's dwid may be removed.
                            // Any other record gets a refusal message and strCode is left as it
                            // was.
                            if (Model.dwid == currentOperator.dwid)
                            {
                                ArrayList Command = new ArrayList();
                                // This is a soft delete: the header stays in the table with zt 1,
                                // and its detail rows are not changed.
                                Model.zt = (byte)1;
                                Command.Add(bSjetzqfzpcxm.UpdateSql(Model));
                                // ExecuteSqlTranVal reports success as a bool and puts any message
                                // into strMsg. Only on true is the transaction run and code 200
                                // set.
                                if (DbHelper.ExecuteSqlTranVal(Command, ref strMsg))
                                {
                                    DbHelper.ExecuteSqlTran(Command);
                                    strCode = JGeneral.StatusCode._200;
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
            catch (Exception ex) { strMsg = ex.Message.ReplaceAll(); }
            // The data part is always an empty JSON array, whatever the outcome.
            return JString.CallBackCode(strCode, strMsg, "data", "[]");
        }

        /// <summary>
        /// 新生儿0-1岁儿童神经运动20项因素检查表-列表
        /// </summary>  
        public string xsesj20xGrid()
        {
            try
            {
                if (bLoginCzy.AppCheckOperator(currentOperator, "sj_etzqfz_pcxm", "browse", ref strCode, ref strMsg))
                {
                    strMsg = string.Empty;
                    string dataFiler = string.Empty;
                    string dataField = string.Empty;
                    string types = requst["type"];//区分查询还是更新
                    StringBuilder builder = new StringBuilder();
                    // page sets _pageCurrent, which converts to a 1-based inclusive row range. For
                    // example, page 3 with _pageSize 10 gives rowStart 21 and rowEnd 30. Without a
                    // positive page, rowStart and rowEnd keep their previous values.
                    if (!String.IsNullOrEmpty(requst["page"]))
                    {
                        _pageCurrent = Convert.ToInt32(requst["page"]);
                    }
                    if (_pageCurrent > 0)
                    {
                        rowStart = ((_pageCurrent - 1) * _pageSize) + 1;
                        rowEnd = (_pageCurrent) * _pageSize;
                    }
                    DataSet ds = new DataSet();

                    // rq is "start,end" and either side may be empty, so ",X" sets only an upper
                    // bound. The start is compared inclusively at day precision. The end is moved
                    // forward one day and compared exclusively, so records on the end date itself
                    // are included.
                    if (!string.IsNullOrEmpty(requst["rq"]))
                    {
                        string rq1 = requst["rq"].Split(new char[] { ',' }).Length >= 1 ? requst["rq"].Split(new char[] { ',' })[0] : "";
                        string rq2 = requst["rq"].Split(new char[] { ',' }).Length > 1 ? requst["rq"].Split(new char[] { ',' })[1] : "";
                        if (!string.IsNullOrEmpty(rq1))
                        {
                            // Literals are written with doubled single quotes, the same form used
                            // for the form code in dataFiler. User-supplied values have single
                            // quotes stripped before being concatenated.
                            builder.Append(" and pcxm.rq>=''" + rq1.GMTToLocal().ToString("yyyy-MM-dd") + "''");
                        }
                        if (!string.IsNullOrEmpty(rq2))
                        {
                            builder.Append(" and pcxm.rq<''" + rq2.GMTToLocal().AddDays(1).ToString("yyyy-MM-dd") + "''");
                        }
                    }
                    if (!string.IsNullOrEmpty(requst["xm"]))
                    {
                        builder.Append(" and xse.xm=''" + requst["xm"].Replace("'", "") + "''");
                    }
                    if (!string.IsNullOrEmpty(requst["xb"]))
                    {
                        builder.Append(" and xse.xb=''" + requst["xb"].Replace("'", "") + "''");
                    }
                    if (!string.IsNullOrEmpty(requst["mq_xm"]))
                    {
                        builder.Append(" and xse.mq_xm=''" + requst["mq_xm"].Replace("'", "") + "''");
                    }
                    if (!string.IsNullOrEmpty(requst["csrq"]))
                    {
                        // Birth-date range on xse.csrq, split and bounded the same way as rq
                        // above.
                        string rq1 = requst["csrq"].Split(new char[] { ',' }).Length >= 1 ? requst["csrq"].Split(new char[] { ',' })[0] : "";
                        string rq2 = requst["csrq"].Split(new char[] { ',' }).Length > 1 ? requst["csrq"].Split(new char[] { ',' })[1] : "";
                        if (!string.IsNullOrEmpty(rq1))
                        {
                            builder.Append(" and xse.csrq>=''" + rq1.GMTToLocal().ToString("yyyy-MM-dd") + "''");
                        }
                        if (!string.IsNullOrEmpty(rq2))
                        {
                            builder.Append(" and xse.csrq<''" + rq2.GMTToLocal().AddDays(1).ToString("yyyy-MM-dd") + "''");
                        }
                    }
                    // pcjl is left unqualified, unlike the other filter columns.
                    if (!string.IsNullOrEmpty(requst["pcjl"]))
                    {
                        builder.Append(" and pcjl=''" + requst["pcjl"].Replace("'", "") + "'' ");
                    }
                    if (!String.IsNullOrEmpty(requst["etid"])) { builder.Append(" and xse.etid=''" + requst["etid"].Replace("'", "") + "''"); }
                    // Whatever else is filtered, only records of this form code are returned.
                    builder.Append(" and pcxm.pcdm=''etzqfz_sjxt_20x''");

                    // With type "查询", row_number partitions active records by etid, newest rq
                    // first, and keeps rowid 1. That gives one row per child: the child's latest
                    // record. Any other type lists every active record. Both branches join only
                    // active jbzl rows.
                    if (types == "查询")
                    {
                        dataFiler = "(select row_number() over (PARTITION by etid order by rq desc) as rowid,* from " + DbHelper._ET + ".dbo.sj_etzqfz_pcxm where zt=0 and pcdm=''etzqfz_sjxt_20x'' ) as pcxm " +
                                      " inner join " + DbHelper._ET + ".dbo.sj_et_xse xse on pcxm.etid=xse.etid and pcxm.rowid=1 " +
                                  " inner join " + DbHelper._ET + ".dbo.sj_etbj_jbzl jbzl on jbzl.etid=xse.etid and jbzl.zt=0 ";
                    }
                    else dataFiler = DbHelper._ET + ".dbo.sj_etzqfz_pcxm pcxm inner join " + DbHelper._ET + ".dbo.sj_et_xse xse on pcxm.etid=xse.etid and pcxm.zt=0 " +
                                    " inner join " + DbHelper._ET + ".dbo.sj_etbj_jbzl jbzl on jbzl.etid=xse.etid and jbzl.zt=0 ";

                    // The child columns and jbzl.zc are returned next to every header column.
                    dataField = "xse.xm,xse.xb,xse.mq_xm,xse.fq_xm,xse.jtzz_dqfhmc,xse.jtzz_mx,jbzl.zc,pcxm.* ";
                    // JGetDataSet receives pcxm.pcid as key, the page bounds, rq descending as
                    // order and the accumulated filter text.
                    ds = JImportData.JGetDataSet("pcxm.pcid", dataFiler, dataField, rowStart, rowEnd, "rq", "desc", builder.ToString());
                    ds.Dispose();
                    // Every row of the first table is converted to grid JSON and appended to
                    // _json.
                    _json.Append(JString.DataTableToDataGrid(ds.Tables[0], 0, ds.Tables[0].Rows.Count));
                    strCode = JGeneral.StatusCode._200;
                    strMsg = "数据获取成功";
                }
            }
            catch (Exception ex) { strMsg = ex.Message.ReplaceAll(); }
            return JString.CallBackCode(strCode, strMsg, "data", _json.ToString().TrimEnd(new char[] { ',' }));
        }

        /// <summary>
        /// 新生儿0-1岁儿童神经运动20项因素检查表-检出单打印
        /// </summary>  
        public string xsesj20xRead()
        {
            JObject jarray = new JObject();
            try
            {
                // Unlike the other methods, a permission refusal returns at once with the code and
                // message set by the check.
                if (!bLoginCzy.AppCheckOperator(currentOperator, "sj_etzqfz_pcxm", "browse", ref strCode, ref strMsg))
                {
                    return JString.CallBackCode(strCode, strMsg, "data", _json.ToString().TrimEnd(new char[] { ',' }));
                }
                string etid = requst["etid"];
                string pcid = requst["pcid"];
                AdhdScreening pcxm = new AdhdScreening();
                ChildRecord etxse = new ChildRecord();
                // jbzl is loaded up front. It is used only at the end, to decide whether zc and kh
                // are added.
                ChildBasicInfo jbzl = ChildBasicBusiness.GetModel(currentOperator.yhid, etid);

                // Header fields are added only when the header exists. Without it, the reply still
                // carries the detail list and child fields.
                pcxm = bSjetzqfzpcxm.GetModel(currentOperator.yhid, pcid);
                if (pcxm != null)
                {
                    jarray.Add("pcid", pcid);
                    jarray.Add("etid", etid);
                    jarray.Add("tjid", pcxm.tjid);
                    jarray.Add("rq", pcxm.rq);
                    jarray.Add("nl", pcxm.nl);
                    jarray.Add("yl", pcxm.yl);
                    jarray.Add("sznl", pcxm.sznl);
                    jarray.Add("nl_jztl_yl", pcxm.nl_jztl_yl);
                    jarray.Add("nl_jztl_sznl", pcxm.nl_jztl_sznl);
                    jarray.Add("pcdm", pcxm.pcdm);
                    jarray.Add("pcmc", pcxm.pcmc);
                    jarray.Add("pcjl", pcxm.pcjl);
                    jarray.Add("zdjy", pcxm.zdjy);
                    jarray.Add("pcjg", pcxm.pcjg);
                    jarray.Add("ycqk", pcxm.ycqk);
                    jarray.Add("pcdwid", pcxm.pcdw);
                    jarray.Add("pcys", pcxm.pcys);
                    jarray.Add("bz", pcxm.bz);
                    jarray.Add("cjrq", pcxm.cjrq);
                    jarray.Add("cjczyxm", pcxm.cjczyxm);
                    jarray.Add("zjf", pcxm.zjf);
                    jarray.Add("yyrq", pcxm.yyrq);
                    jarray.Add("yyys", pcxm.yyys);
                }
                //神经运动20X明细
                List<MotorItemDetail> _20xlist = bSjetzqfzsjxt20xmx.GetModelFilter(currentOperator.yhid, "  and zt=0 and pcid='" + (pcid ?? "").Replace("'", "") + "' order by xh asc ");
                if (_20xlist.Count > 0)
                {
                    // Serializing and reparsing turns the list into a nested JSON array. When the
                    // list is empty, the value is the string "[]".
                    jarray.Add("sj20x_pcmx", JArray.Parse(JsonConvert.SerializeObject(_20xlist)));
                }
                else
                {
                    jarray.Add("sj20x_pcmx", "[]");
                }

                etxse = ChildInfoBusiness.GetModel(currentOperator.yhid, etid);
                if (etxse != null)
                {
                    // JObject.Add throws on an existing key, so etid and sznl are removed before
                    // being re-added. The child's etid replaces the requested one, and sznl is
                    // recalculated from birth date to today rather than taken from the header.
                    jarray.Remove("etid");
                    jarray.Remove("sznl");
                    jarray.Add("etid", etxse.etid);
                    jarray.Add("xm", etxse.xm);
                    jarray.Add("xb", etxse.xb);
                    jarray.Add("mz", etxse.mz);
                    jarray.Add("csrq", etxse.csrq);
                    jarray.Add("jkda_bh", etxse.jkda_bh);
                    jarray.Add("sfz_hm", etxse.sfz_hm);
                    jarray.Add("cszm_bh", etxse.cszm_bh);
                    jarray.Add("jtzz_dqfhmc", etxse.jtzz_dqfhmc);
                    jarray.Add("jtzz_mx", etxse.jtzz_mx);
                    jarray.Add("fq_xm", etxse.fq_xm);
                    jarray.Add("lxdh_fq", etxse.lxdh_fq);
                    jarray.Add("mq_xm", etxse.mq_xm);
                    jarray.Add("lxdh_mq", etxse.lxdh_mq);
                    jarray.Add("sznl", ChildBasicBusiness.SZNL(etxse.csrq, DateTime.Now));
                    if (jbzl != null)
                    {
                        // zc is read from the child record's csqk_zc and shown as "是" or "否". It
                        // is added, together with jbzl.kh, only when basic info exists.
                        jarray.Add("zc", etxse.csqk_zc ? "是" : "否");
                        jarray.Add("kh", jbzl.kh);
                    }
                }
                // The assembled object is serialized into _json and success is reported only if no
                // message was set along the way.
                if (string.IsNullOrEmpty(strMsg))
                {
                    strCode = JGeneral.StatusCode._200;
                    strMsg = "数据读取成功";
                    _json.Append(JsonHelper.SerializeObject(jarray));
                }
            }
            catch (Exception ex) { strMsg = JString.ReplaceAll(ex.Message.ToString()); }
            return JString.CallBackCode(strCode, strMsg, "data", _json.ToString().TrimEnd(new char[] { ',' }));
        }

        /// <summary>
        /// 新生儿0-1岁儿童交流技能检查表-添加/修改
        /// </summary>
        public string xsesjExlbSave()
        {
            try
            {
                // Rights are checked on the communication-skills table, separately from the
                // neuromotor form.
                if (bLoginCzy.AppCheckOperator(currentOperator, "sj_etzqfz_sjxt_exlb", "add", ref strCode, ref strMsg))
                {
                    ArrayList Command = new ArrayList();
                    ArrayList ListRz = new ArrayList();
                    ExamListEntry Modellb = new ExamListEntry();
                    ChildRecord Modelxse = new ChildRecord();
                    string pcid = requst["pcid"];
                    string etid = requst["etid"];
                    Modelxse = ChildInfoBusiness.GetModel(currentOperator.yhid, etid);
                    bool isnew = false;

                    // Same insert-or-update rule as the neuromotor save. A new record here gets no
                    // pcdm or pcmc.
                    if (!string.IsNullOrEmpty(requst["pcid"]))
                    {
                        isnew = false;
                        Modellb = bSjetzqfzsjxtexlb.GetModel(currentOperator.yhid, pcid);
                        if (Modellb != null)
                        {
                            Modellb.last_modified = DateTime.Now;
                            Modellb.gxczyxm = currentOperator.xm;
                            Modellb.gxrq = DateTime.Now;
                        }
                    }
                    else
                    {
                        isnew = true;
                        Modellb = new ExamListEntry();
                        Modellb.pcid = JImportData.GetTableid(currentOperator.dwid);
                        Modellb.yhid = currentOperator.yhid;
                        Modellb.etid = requst["etid"];
                        Modellb.cjczyxm = currentOperator.xm;
                        Modellb.dwid = currentOperator.dwid;
                        Modellb.last_modified = DateTime.Now;
                        Modellb.zt = (byte)0;
                        Modellb.dwid = currentOperator.dwid;
                        Modellb.cjrq = DateTime.Now;
                    }

                    // All request fields are copied by etlbWriteModel. This form has no detail
                    // rows, so a single statement is built.
                    etlbWriteModel(Modellb, Modelxse);
                    if (isnew) { Command.Add(bSjetzqfzsjxtexlb.AddSql(Modellb)); }
                    else { Command.Add(bSjetzqfzsjxtexlb.UpdateSql(Modellb)); }
                    // As in the neuromotor save, the statement runs only while strMsg is empty,
                    // and ListRz is processed afterwards in a background task.
                    if (string.IsNullOrEmpty(strMsg))
                    {
                        DbHelper.ExecuteSqlTran(Command);
                        strCode = JGeneral.StatusCode._200; strMsg = "数据保存成功";
                        Task t = new Task(() =>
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
                        t.Start();
                    }
                    else { strCode = JGeneral.StatusCode._400; strMsg = "数据保存失败！"; }
                }
            }
            catch (Exception ex) { strMsg = JString.ReplaceAll(ex.Message.ToString()); }
            string json = JString.CallBackCode(strCode, strMsg, "data", _json.ToString().TrimEnd(new char[] { ',' }));
            return json;
        }

        /// <summary>
        /// Copies request fields onto etlb and returns the same instance. xse supplies the birth
        /// date used when age fields are not sent. It must run before the SQL is generated, because
        /// the caller builds the statement from this model.
        /// </summary>
        public ExamListEntry etlbWriteModel(ExamListEntry etlb, ChildRecord xse)
        {
            // Every save, new or edited, records version 2.
            etlb.ver = 2;
            // rq is replaced only when sent; otherwise an edited record keeps its stored date. The
            // age fallbacks below measure from etlb.rq, so they need it to hold a value.
            if (!string.IsNullOrEmpty(requst["rq"])) etlb.rq = requst["rq"].GMTToLocal();
            // nl is taken from the request, or else computed as whole years between birth and rq.
            if (!string.IsNullOrEmpty(requst["nl"])) etlb.nl = Convert.ToByte(requst["nl"]);
            else etlb.nl = Convert.ToByte(ChildBasicBusiness.getYears(xse.csrq, etlb.rq));
            // yl and yl2 fall back to the same month count between birth and rq. Request values go
            // through Convert.ToByte.
            if (!string.IsNullOrEmpty(requst["yl"])) etlb.yl = Convert.ToByte(requst["yl"]);
            else etlb.yl = Convert.ToInt16(ChildBasicBusiness.getMonths(xse.csrq, (DateTime)etlb.rq));
            if (!string.IsNullOrEmpty(requst["yl2"])) etlb.yl2 = Convert.ToByte(requst["yl2"]);
            else etlb.yl2 = Convert.ToInt16(ChildBasicBusiness.getMonths(xse.csrq, (DateTime)etlb.rq));
            // sznl falls back to the age text that ChildBasicBusiness.SZNL computes from birth
            // date and rq.
            if (!string.IsNullOrEmpty(requst["sznl"])) etlb.sznl = requst["sznl"];
            else etlb.sznl = ChildBasicBusiness.SZNL(xse.csrq, (DateTime)etlb.rq);
            if (!string.IsNullOrEmpty(requst["nl_jztl_yl"])) etlb.nl_jztl_yl = Convert.ToInt32(requst["nl_jztl_yl"]);
            // Assigned unconditionally, so a missing parameter clears any stored value.
            etlb.nl_jztl_sznl = requst["nl_jztl_sznl"];
            if (!string.IsNullOrEmpty(requst["zcyl"])) etlb.zcyl = Convert.ToByte(requst["zcyl"]);

            // A numeric pcys is treated as a personnel id and replaced by that person's xm. Any
            // other text is stored as written.
            if (!string.IsNullOrEmpty(requst["pcys"]) && IsNumberic(requst["pcys"]))
            {
                etlb.pcys = UnitPersonnelBll.GetModel(currentOperator.yhid, requst["pcys"]).xm;
            }
            else
            {
                etlb.pcys = requst["pcys"];
            }
            // A numeric pcdw is kept as pcdwid and its name looked up for pcdw. Otherwise only
            // pcdw is set and pcdwid stays unchanged.
            if (!string.IsNullOrEmpty(requst["pcdw"]) && IsNumberic(requst["pcdw"]))
            {
                etlb.pcdwid = requst["pcdw"];
                etlb.pcdw = bDmxtgldwdm.GetModel(currentOperator.yhid, requst["pcdw"]).mc;
            }
            else
            {
                etlb.pcdw = requst["pcdw"];
            }
            
            // Measurements are set only when sent. A non-numeric value makes Convert throw, and
            // the caller's catch reports it.
            if (!string.IsNullOrEmpty(requst["sg"])) etlb.sg = Convert.ToDecimal(requst["sg"]);
            if (!string.IsNullOrEmpty(requst["tz"])) etlb.tz = Convert.ToDecimal(requst["tz"]);
            if (!string.IsNullOrEmpty(requst["dyd_zl"])) etlb.dyd_zl = Convert.ToDecimal(requst["dyd_zl"]);
            if (!string.IsNullOrEmpty(requst["dyd_fys"])) etlb.dyd_fys = Convert.ToInt16(requst["dyd_fys"]);
            if (!string.IsNullOrEmpty(requst["jxdz_zl"])) etlb.jxdz_zl = Convert.ToDecimal(requst["jxdz_zl"]);
            if (!string.IsNullOrEmpty(requst["jxdz_fys"])) etlb.jxdz_fys = Convert.ToInt16(requst["jxdz_fys"]);
            if (!string.IsNullOrEmpty(requst["rzsp_zl"])) etlb.rzsp_zl = Convert.ToDecimal(requst["rzsp_zl"]);
            if (!string.IsNullOrEmpty(requst["rzsp_fys"])) etlb.rzsp_fys = Convert.ToInt16(requst["rzsp_fys"]);
            if (!string.IsNullOrEmpty(requst["yy_zl"])) etlb.yy_zl = Convert.ToDecimal(requst["yy_zl"]);
            if (!string.IsNullOrEmpty(requst["yy_fys"])) etlb.yy_fys = Convert.ToInt16(requst["yy_fys"]);
            if (!string.IsNullOrEmpty(requst["sjxw_zl"])) etlb.sjxw_zl = Convert.ToDecimal(requst["sjxw_zl"]);
            if (!string.IsNullOrEmpty(requst["sjxw_fys"])) etlb.sjxw_fys = Convert.ToInt16(requst["sjxw_fys"]);
            if (!string.IsNullOrEmpty(requst["zl"])) etlb.zl = Convert.ToDecimal(requst["zl"]);
            if (!string.IsNullOrEmpty(requst["fys"])) etlb.fys = Convert.ToInt16(requst["fys"]);
            
            // pj_zl and pj_dj keep their stored values unless sent.
            if (!string.IsNullOrEmpty(requst["pj_zl"])) etlb.pj_zl = requst["pj_zl"];
            if (!string.IsNullOrEmpty(requst["pj_dj"])) etlb.pj_dj = requst["pj_dj"];
            // zdjy and bz are always assigned, so an omitted parameter clears them; bjzd and dt
            // below behave the same way.
            etlb.zdjy = requst["zdjy"];
            etlb.bz = requst["bz"];
            if (!string.IsNullOrEmpty(requst["yyrq"])) etlb.yyrq = requst["yyrq"].GMTToLocal();
            // Same id-or-text rule as pcys.
            if (!string.IsNullOrEmpty(requst["yyys"]) && IsNumberic(requst["yyys"]))
            {
                etlb.yyys = UnitPersonnelBll.GetModel(currentOperator.yhid, requst["yyys"]).xm;
            }
            else
            {
                etlb.yyys = requst["yyys"];
            }

            etlb.bjzd = requst["bjzd"];
            etlb.dt = requst["dt"];

            return etlb;
        }

        /// <summary>
        /// 新生儿0-1岁儿童交流技能检查表-删除
        /// </summary>
        /// <returns></returns>
        public string xsesjExlbDelete()
        {
            try
            {
                // The delete right is checked on the communication-skills table.
                if (bLoginCzy.AppCheckOperator(currentOperator, "sj_etzqfz_sjxt_exlb", "delete", ref strCode, ref strMsg))
                {
                    strMsg = string.Empty; string pcid = requst["pcid"];
                    if (!String.IsNullOrEmpty(pcid))
                    {
                        ExamListEntry Model = new ExamListEntry();
                        Model = bSjetzqfzsjxtexlb.GetModel(currentOperator.yhid, pcid);

                        if (Model != null)
                        {
                            // As in the neuromotor delete, only records of the operator's own unit
                            // may be removed.
                            if (Model.dwid == currentOperator.dwid)
                            {
                                ArrayList Command = new ArrayList();
                                // Soft delete: zt becomes 1 and the row stays in the table.
                                Model.zt = (byte)1;
                                Command.Add(bSjetzqfzsjxtexlb.UpdateSql(Model));
                                // The transaction runs only when ExecuteSqlTranVal returns true.
                                // Otherwise its message stays in strMsg.
                                if (DbHelper.ExecuteSqlTranVal(Command, ref strMsg))
                                {
                                    DbHelper.ExecuteSqlTran(Command);
                                    strCode = JGeneral.StatusCode._200;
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
            catch (Exception ex) { strMsg = ex.Message.ReplaceAll(); }
            // The data part is always an empty JSON array.
            return JString.CallBackCode(strCode, strMsg, "data", "[]");
        }
    }
}
