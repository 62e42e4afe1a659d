/*
 * Handles sending card records from one unit to another, plus three paged lookups. Every method
 * reads its input from requst and reports through the shared strCode, strMsg and _json fields. A
 * dispatch starts with xkdsSave, which writes a header and one detail row per card. The receiving
 * unit then accepts it with xkdsAccept or sends cards back with xkdsBack, and the sender can
 * withdraw it with xkdsDelete. Each of these write methods checks the operator's right with
 * bLoginCzy.AppCheckOperator, runs its collected statements through DbHelper.ExecuteSqlTran, and
 * then writes log entries in a background task. dslistSearch, yxeList and yxeListSearch build
 * where-clause text and pass it, with the page bounds in rowStart and rowEnd, to
 * JImportData.JGetDataSet.
 */
using JDBGeneral;
using DataModels;
using JGeneral;
using Newtonsoft.Json;
using AppInterFace;
using BusinessLogic;
using eroStandComm;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Data;
using System.Text;
using System.Text.RegularExpressions;
using System.Threading.Tasks;
using System.Web;

namespace AppEtbj
{
    public partial class sj_etbj_xsesc : XsescInterFace
    {
        /// <summary>
        /// Creates a new dispatch header from request fields and a detail row for every card in the
        /// rows JSON array. When a field is absent, the header falls back to the operator's own
        /// person and unit. The header and detail statements run only when no validation message
        /// was set, and the response then carries the serialized header.
        /// </summary>
        public string xkdsSave()
        {
            // Any exception lands in the catch below and becomes strMsg, while strCode keeps
            // whatever value it had. This includes a non-numeric ds_xkzs and a missing or
            // unparsable rows value.
            try
            {
                // list holds the data statements that run together; listRz holds the log
                // statements that run later in the background.
                ArrayList list = new ArrayList();
                ArrayList listRz = new ArrayList();
                // strCode and strMsg are passed by ref so the check can set the reply; when it
                // returns false the method goes straight to building the response.
                if (bLoginCzy.AppCheckOperator(currentOperator, "sj_xsesc_xkds", "add", ref strCode, ref strMsg))
                {
                    sj_xsesc_xkds model = new sj_xsesc_xkds();
                    sj_xsesc_xkds_mx model_mx = new sj_xsesc_xkds_mx();
                    model.yhid = currentOperator.yhid;
                    // The new dsid comes from JImportData.GetTableid keyed by the operator's dwid,
                    // and the detail rows below copy it so they belong to this header.
                    model.dsid = JImportData.GetTableid(currentOperator.dwid);
                    // dsrq is converted with JString.GMTToLocal when sent; otherwise it keeps the
                    // new model's default value.
                    model.dsrq = requst["dsrq"] == null ? model.dsrq : JString.GMTToLocal(requst["dsrq"]);
                    model.dslx = "递送";
                    model.ds_ysid = requst["ds_ysid"] == null ? currentOperator.ryid : Convert.ToString(requst["ds_ysid"]);
                    // ds_ys follows ds_ysid. It is the operator's own xm when no id is sent,
                    // otherwise the xm of the record UnitPersonnelBll.GetModel returns for that
                    // id. The unit name on the next line uses the same pattern through
                    // bDmxtgldwdm.GetModel.
                    model.ds_ys = requst["ds_ysid"] == null ? currentOperator.xm : UnitPersonnelBll.GetModel(currentOperator.yhid, model.ds_ysid).xm;
                    model.ds_dwid = requst["ds_dwid"] == null ? currentOperator.dwid : Convert.ToString(requst["ds_dwid"]); //递送单位号     
                    model.ds_dwmc = requst["ds_dwid"] == null ? currentOperator.dwmc : bDmxtgldwdm.GetModel(currentOperator.yhid, model.ds_dwid).mc; //递送单位名称       
                    model.ds_ys_lxdh = requst["ds_ys_lxdh"]; //递送人电话       
                    // ds_xkzs is parsed only when sent; a non-numeric value throws and the outer
                    // catch returns its message.
                    if (!string.IsNullOrEmpty(requst["ds_xkzs"]))
                    {
                        model.ds_xkzs = Convert.ToInt32(requst["ds_xkzs"]); //卡数量       
                    }
                    // Generates ds_dsdh when the new header carries none.
                    if (string.IsNullOrEmpty(model.ds_dsdh))
                    {
                        string date_y = DateTime.Now.ToString("yyyy");
                        string date_m = DateTime.Now.ToString("MM");
                        string date_d = DateTime.Now.ToString("dd");
                        // The + 1 here is string concatenation, not addition. The seed number is
                        // the two-digit year, month and day followed by the character 1: seven
                        // digits, with the six-digit yyMMdd prefix first.
                        string a_num = date_y.Substring(date_y.Length - 2, 2) + date_m + date_d + 1;
                        // Finds the largest numeric ds_dsdh that starts with today's yyMMdd
                        // prefix. If that stored maximum ends in 7, the new number is the same
                        // digits ending in 8.
                        object mm = DbHelper.GetSingle("select max(CAST(ds_dsdh as bigint)) as num from " + DbHelper._FN + ".dbo.sj_xsesc_xkds where ds_dsdh like '" + date_y.Substring(date_y.Length - 2, 2) + date_m + date_d + "%'");
                        // A result that converts to zero or less means no number exists yet under
                        // today's prefix, so the seeded prefix-plus-1 value is used.
                        if (Convert.ToInt64(mm) > 0)
                        {
                            long length = Convert.ToInt64(mm);
                            length++;
                            a_num = length.ToString();
                            model.ds_dsdh = a_num;
                        }
                        else
                        {
                            model.ds_dsdh = a_num;
                        }
                    }
                    // The receiving unit uses the same fallback as the sending unit: the
                    // operator's own dwid and dwmc when js_dwid is absent.
                    model.js_dwid = requst["js_dwid"] == null ? currentOperator.dwid : Convert.ToString(requst["js_dwid"]); //接收单位号     
                    model.js_dwmc = requst["js_dwid"] == null ? currentOperator.dwmc : bDmxtgldwdm.GetModel(currentOperator.yhid, model.js_dwid).mc; //接收单位名称          
                    // A new dispatch starts unreceived: receiver fields are cleared, js_sj gets
                    // DefaultValue.DefaultValueForNullDate rather than null, and js_status is
                    // "递送中". xkdsAccept, xkdsBack and xkdsDelete later overwrite these fields.
                    model.js = false; //接收状态       
                    model.js_ys = null; //接收人    
                    model.js_ysid = null; //接收人ID    
                    model.js_sj = DefaultValue.DefaultValueForNullDate; //接收时间      
                    model.js_status = "递送中"; //接收状态     
                    model.js_bzsm = null; //接收备注 
                    model.dwid = currentOperator.dwid;
                    model.zt = 0;
                    model.last_modified = DateTime.Now;
                    //获取引用卡列表
                    List<BloodCardRow> sqlPatientList = JsonConvert.DeserializeObject<List<BloodCardRow>>(requst["rows"]);
                    // One model_mx instance is reused for every card, and each AddSql result is
                    // added to list inside the loop. After the loop, model_mx holds the last
                    // card's values, which is what the detail log entry below records. An empty
                    // rows array adds no detail statements, but the header is still saved.
                    foreach (var item in sqlPatientList)
                    {
                        model_mx.yhid = currentOperator.yhid;
                        model_mx.dsid = model.dsid;
                        model_mx.xkid = item.EnrollmentId;
                        model_mx.dwid = currentOperator.dwid;
                        model_mx.zt = 0;
                        model_mx.last_modified = DateTime.Now;
                        list.Add(bSjxsescxkdsmx.AddSql(model_mx));
                    }
                    // Each check assigns to strMsg rather than appending, so when several fail
                    // only the last message set is returned. The final check requires the
                    // request's ds_dwid to equal the operator's dwid.
                    if (string.IsNullOrEmpty(requst["ds_dwid"]))
                    {
                        strMsg = "递送单位不能为空;";
                    }
                    if (string.IsNullOrEmpty(requst["dsrq"]))
                    {
                        strMsg = "递送日期不能为空;";
                    }
                    if (string.IsNullOrEmpty(requst["ds_ysid"]))
                    {
                        strMsg = "递送人不能为空";
                    }
                    if (string.IsNullOrEmpty(requst["ds_ys_lxdh"]))
                    {
                        strMsg = "递送人电话不能为空";
                    } 
                    if (currentOperator.dwid != requst["ds_dwid"])
                    {
                        strMsg = "非本单位数据不能操作！";
                    }
                    // The header statement is appended after the detail statements, and all of
                    // them are passed together to ExecuteSqlTran.
                    if (string.IsNullOrEmpty(strMsg))
                    {
                        list.Add(bSjxsescxkds.AddSql(model));
                        listRz.Add(bRzsjxsescxkds.WrieteRzSql(model, currentOperator, "add", "血卡递送新增"));
                        listRz.Add(bRzsjxsescxkdsmx.WrieteRzSql(model_mx, currentOperator, "add", "血卡递送明细新增"));
                        DbHelper.ExecuteSqlTran(list);
                        strCode = StatusCode._200;
                        strMsg = "数据提交成功";
                        _json.Append(JsonHelper.SerializeObject(model));
                        // Logs are written in a background task after the main statements have
                        // run, so a log failure cannot change the reply and is recorded through
                        // bRzexcption.WriteExcption instead. The task is not awaited, so the
                        // response can be returned before the logs are written.
                        Task task = new Task(() =>
                        {
                            try
                            {
                                if (listRz.Count > 0)
                                {
                                    DbHelper.ExecuteSqlTran(listRz);
                                }
                            }
                            catch (Exception ex)
                            {
                                bRzexcption.WriteExcption("xkdsSaveCallBack", ex, currentOperator);
                            }
                        });
                        task.Start();
                    }
                }
            }
            catch (Exception ex)
            {
                strMsg = JString.ReplaceAll(ex.Message.ToString());
            }
            // The reply wraps strCode, strMsg and the _json text, with trailing commas trimmed,
            // under the data key.
            string _jsonStr = JString.CallBackCode(strCode, strMsg, "data", _json.ToString().TrimEnd(','));
            return _jsonStr;
        }
        /// <summary>
        /// Withdraws a dispatch by setting its header's js_status to "撤销" and filling the receiver
        /// fields with the withdrawing operator; no rows are removed and detail rows are not
        /// touched. Only an operator of the sending unit whose ryid equals ds_ysid may do this.
        /// There is no try/catch here, so exceptions from the lookup or the statements reach the
        /// caller.
        /// </summary>
        public string xkdsDelete()
        {
            ArrayList remark = new ArrayList();
            ArrayList ListRz = new ArrayList();
            string ywid = requst["dsid"];
            // A missing dsid returns a message without running the permission check.
            if (string.IsNullOrEmpty(ywid))
            {
                strMsg = "没有找到对应的递送血卡";
            }
            else
            {
                if (bLoginCzy.AppCheckOperator(currentOperator, "sj_xsesc_xkds", "delete", ref strCode, ref strMsg))
                {
                    sj_xsesc_xkds smdjModel = bSjxsescxkds.GetModel(currentOperator.yhid, ywid);
                    if (smdjModel != null)
                    {
                        // The checks run in order: a different sending unit is reported first,
                        // then a different sending person.
                        if (smdjModel.ds_dwid != currentOperator.dwid)
                        {
                            strMsg = "非递送单位数据不能撤销";
                        }
                        else if (smdjModel.ds_ysid != currentOperator.ryid)
                        {
                            strMsg = "非当前操作员递送数据不能撤销";
                        }
                        else
                        {
                            smdjModel.js_sj = DateTime.Now;
                            smdjModel.js_status = "撤销";
                            smdjModel.js_ys = currentOperator.xm;
                            smdjModel.js_ysid = currentOperator.ryid;
                            smdjModel.js_bzsm = requst["js_bzsm"];
                            smdjModel.last_modified = DateTime.Now;
                            remark.Add(bSjxsescxkds.UpdateSql(smdjModel));
                            ListRz.Add(bRzsjxsescxkds.WrieteRzSql(smdjModel, currentOperator, "delete ", "血卡递送撤销"));
                        }
                        // strMsg is tested again, so a message from either check above, or one
                        // left by the permission check, skips the update.
                        if (string.IsNullOrEmpty(strMsg))
                        {
                            DbHelper.ExecuteSqlTran(remark);
                            strCode = StatusCode._200;
                            strMsg = "数据撤销成功";
                            // The log write runs in the background; a failure is recorded under
                            // the name "delete" and does not change the reply.
                            Task task = new Task(() =>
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
                                    bRzexcption.WriteExcption("delete", ex, currentOperator);
                                }
                            });
                            task.Start();
                        }
                    }
                    else
                    {
                        strMsg = "没有找到对应的递送单";
                    }
                }
            }
            return JString.CallBackCode(strCode, strMsg, "data", _json.ToString().TrimEnd(','));
        }

        /// <summary>
        /// Sends some cards of a received dispatch back to the unit that sent it. The original
        /// header is marked "驳回" and its ds_xkzs is reduced by the number of returned rows. A new
        /// header is created from the current unit back to the original sending unit, with one
        /// detail row per returned card. The method is guarded by the add right on sj_xsesc_xkds.
        /// </summary>
        public string xkdsBack()
        {
            try
            {
                ArrayList list = new ArrayList();
                ArrayList listRz = new ArrayList();
                if (bLoginCzy.AppCheckOperator(currentOperator, "sj_xsesc_xkds", "add", ref strCode, ref strMsg))
                {
                    string dsid = requst["dsid"];
                    sj_xsesc_xkds model = new sj_xsesc_xkds();
                    sj_xsesc_xkds model_add = new sj_xsesc_xkds();
                    sj_xsesc_xkds_mx model_mx = new sj_xsesc_xkds_mx();
                    //获取引用卡列表
                    List<BloodCardRow> sqlPatientList = JsonConvert.DeserializeObject<List<BloodCardRow>>(requst["rows"]);
                    // GetModel replaces the blank model created above; if no header matches,
                    // nothing is built and the unit checks below are skipped.
                    model = bSjxsescxkds.GetModel(currentOperator.yhid, dsid);
                    if (model != null)
                    {
                        model.js = true;
                        model.js_ys = currentOperator.xm;
                        model.js_ysid = currentOperator.ryid;
                        model.js_sj = DateTime.Now;
                        model.dslx = "驳回";
                        model.js_status = "驳回";
                        model.js_bzsm = requst["js_bzsm"];
                        model.zt = 0;
                        model.last_modified = DateTime.Now;
                        // For example, a header with ds_xkzs 10 and 3 rows sent back keeps 7, and
                        // the new header below gets 3.
                        model.ds_xkzs = model.ds_xkzs - sqlPatientList.Count;
                        list.Add(bSjxsescxkds.UpdateSql(model));

                        model_add.yhid = currentOperator.yhid;
                        model_add.dsid = JImportData.GetTableid(currentOperator.dwid);
                        model_add.dsrq = DateTime.Now;
                        model_add.dslx = "递送";
                        model_add.ds_ysid = currentOperator.ryid;
                        model_add.ds_ys = currentOperator.xm;
                        model_add.ds_dwid = currentOperator.dwid; 
                        model_add.ds_dwmc = currentOperator.dwmc;
                        model_add.ds_ys_lxdh = currentOperator.lxdh;
                        model_add.ds_xkzs = sqlPatientList.Count;
                        // The new header reuses the original ds_dsdh instead of generating one.
                        // Its js_dwid and js_dwmc take the original sender, so the returned
                        // dispatch travels back to that unit.
                        model_add.ds_dsdh =model.ds_dsdh;  
                        model_add.js_dwid = model.ds_dwid; 
                        model_add.js_dwmc = model.ds_dwmc;
                        model_add.js = false; //接收状态       
                        model_add.js_ys = null; //接收人    
                        model_add.js_ysid = null; //接收人ID    
                        model_add.js_sj = DefaultValue.DefaultValueForNullDate; //接收时间      
                        model_add.js_status = "递送中"; //接收状态     
                        model_add.js_bzsm = null; //接收备注 
                        model_add.bzsm = "驳回血卡"; //备注 
                        model_add.dwid = currentOperator.dwid;
                        model_add.zt = 0;
                        model_add.last_modified = DateTime.Now;
                        list.Add(bSjxsescxkds.AddSql(model_add));

                        // Detail rows point at the new header's dsid, so the returned cards are
                        // listed under the new dispatch. As in xkdsSave, a single model_mx is
                        // reused and holds the last card afterward.
                        foreach (var item in sqlPatientList)
                        {
                            model_mx.yhid = currentOperator.yhid;
                            model_mx.dsid = model_add.dsid;
                            model_mx.xkid = item.EnrollmentId;
                            model_mx.dwid = currentOperator.dwid;
                            model_mx.zt = 0;
                            model_mx.last_modified = DateTime.Now;
                            list.Add(bSjxsescxkdsmx.AddSql(model_mx));
                        }
                        //不允许操作自己单位添加的数据
                        if (model.ds_dwid == currentOperator.dwid)
                        {
                            strMsg = "本单位递送数据不能回退！";
                        }
                        else if (model.js_dwid != currentOperator.dwid)
                        {
                            strMsg = "非接收单位数据不能回退！";
                        }
                    }
                    if (string.IsNullOrEmpty(strMsg))
                    {
                        // Three log entries are queued: the new header, the updated original, and
                        // the last detail row.
                        listRz.Add(bRzsjxsescxkds.WrieteRzSql(model_add, currentOperator, "add", "血卡递送新增"));
                        listRz.Add(bRzsjxsescxkds.WrieteRzSql(model, currentOperator, "update", "血卡递送更新"));
                        listRz.Add(bRzsjxsescxkdsmx.WrieteRzSql(model_mx, currentOperator, "add", "血卡递送明细新增"));
                        DbHelper.ExecuteSqlTran(list);
                        strCode = StatusCode._200;
                        strMsg = "数据提交成功";
                        // The response carries the updated original header, not the newly created
                        // one.
                        _json.Append(JsonHelper.SerializeObject(model));
                        Task task = new Task(() =>
                        {
                            try
                            {
                                if (listRz.Count > 0)
                                {
                                    DbHelper.ExecuteSqlTran(listRz);
                                }
                            }
                            catch (Exception ex)
                            {
                                bRzexcption.WriteExcption("xkdsSaveCallBack", ex, currentOperator);
                            }
                        });
                        task.Start();
                    }
                }
            }
            catch (Exception ex)
            {
                strMsg = JString.ReplaceAll(ex.Message.ToString());
            }
            string _jsonStr = JString.CallBackCode(strCode, strMsg, "data", _json.ToString().TrimEnd(','));
            return _jsonStr;
        }
        /// <summary>
        /// Lists the sj_xsesc_cxk rows whose xkid appears among the detail rows (zt=0) of the
        /// dispatch named by dsid. Results are paged and sorted, by cxsj descending unless the
        /// request says otherwise.
        /// </summary>
        public string dslistSearch()
        {
            try
            {
                if (bLoginCzy.AppCheckOperator(currentOperator, "sj_xsesc_cxk", "browse", ref strCode, ref strMsg))
                {
                    string tableName = string.Empty;
                    string strSql = string.Empty;
                    // Single quotes are stripped from dsid because it is spliced into the where
                    // text below.
                    string dsid = (requst["dsid"] ?? string.Empty).Replace("'", string.Empty);
                    DataSet dataSet = new DataSet();
                    // sortName carries the direction and sortOrder the column. Further down, the
                    // request's sortOrder value goes into sortName and its sortName value into
                    // sortOrder.
                    string sortName = "desc";
                    string sortOrder = "cxsj";
                    string pkid = "xkid";
                    DataSet ds = new DataSet();
                    #region 分页信息
                    if (!string.IsNullOrEmpty(requst["page"]))
                    {
                        _pageCurrent = Convert.ToInt32(requst["page"]);
                    }
                    // Sort settings are read only when pageSize is sent, and a pageSize below 1
                    // becomes 1500.
                    if (!string.IsNullOrEmpty(requst["pageSize"]))
                    {
                        _pageSize = Convert.ToInt32(requst["pageSize"]);
                        if (_pageSize < 1)
                        {
                            _pageSize = 1500;
                        }
                        if (!string.IsNullOrEmpty(requst["sortOrder"]))
                        {
                            sortName = requst["sortOrder"];
                            sortOrder = requst["sortName"];
                            // Any direction other than asc, compared case-insensitively, becomes
                            // desc. A column name containing anything besides letters, digits,
                            // underscores and dots falls back to cxsj.
                            if (!string.Equals(sortName, "asc", StringComparison.OrdinalIgnoreCase))
                            {
                                sortName = "desc";
                            }
                            if (sortOrder != null && !Regex.IsMatch(sortOrder, @"^[A-Za-z0-9_\.]+$"))
                            {
                                sortOrder = "cxsj";
                            }
                        }
                    }
                    // Row bounds are 1-based and inclusive: page 3 with pageSize 20 gives rowStart
                    // 41 and rowEnd 60. When page is absent or not positive, rowStart and rowEnd
                    // keep their existing values.
                    if (_pageCurrent > 0)
                    {
                        rowStart = (_pageCurrent - 1) * _pageSize + 1;
                        rowEnd = _pageCurrent * _pageSize;
                    }
                    #endregion

                    
                    StringBuilder strWhere = new StringBuilder(); //查询条件 
                    StringBuilder dsWhere = new StringBuilder(); 

                    // Doubled single quotes are T-SQL's escape for a quote inside a string
                    // literal, so this clause is written to sit inside a quoted SQL string, where
                    // it reduces to dsid='...'.
                    strWhere.Append(" and xkid in (select xkid from " + DbHelper._FN + ".dbo.sj_xsesc_xkds_mx where zt=0 and dsid=''" + dsid + "'' " + ") ");
                    tableName = "    " + DbHelper._FN + ".dbo.sj_xsesc_cxk ";
                    strSql = "  * ";
                    ds = JImportData.JGetDataSet(pkid, tableName, strSql, rowStart, rowEnd, sortOrder, sortName, strWhere.ToString());
                    // Disposing a DataSet does not clear its tables, so the conversion on the next
                    // line still reads the fetched rows.
                    ds.Dispose();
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
        /// Accepts a dispatch by marking its header received by the current operator, with dslx and
        /// js_status set to "接收". The sending unit cannot accept its own dispatch, and only the
        /// unit named in js_dwid can. The method is guarded by the edit right.
        /// </summary>
        public string xkdsAccept()
        {
            try
            {
                ArrayList list = new ArrayList();
                ArrayList listRz = new ArrayList();
                if (bLoginCzy.AppCheckOperator(currentOperator, "sj_xsesc_xkds", "edit", ref strCode, ref strMsg))
                {
                    string dsid = requst["dsid"];
                    sj_xsesc_xkds model = new sj_xsesc_xkds();
                    model = bSjxsescxkds.GetModel(currentOperator.yhid, dsid);
                    if (model != null)
                    {
                        model.js = true;
                        model.js_ys = currentOperator.xm;
                        model.js_ysid = currentOperator.ryid;
                        model.js_sj = DateTime.Now;
                        model.dslx = "接收";
                        model.js_status = "接收";
                        model.js_bzsm = requst["js_bzsm"];
                        model.zt = 0;
                        model.last_modified = DateTime.Now;
                        // The update is queued before the unit checks, but a failing check leaves
                        // it unrun because list is executed only when strMsg is empty.
                        list.Add(bSjxsescxkds.UpdateSql(model));
                        //不允许操作自己单位添加的数据
                        if (model.ds_dwid == currentOperator.dwid)
                        {
                            strMsg = "本单位递送数据不能接收！";
                        }
                        else if (model.js_dwid != currentOperator.dwid)
                        {
                            strMsg = "非接收单位数据不能接收！";
                        }
                    }
                    if (string.IsNullOrEmpty(strMsg))
                    {
                        listRz.Add(bRzsjxsescxkds.WrieteRzSql(model, currentOperator, "update", "血卡递送更新"));
                        DbHelper.ExecuteSqlTran(list);
                        strCode = StatusCode._200;
                        strMsg = "数据提交成功";
                        _json.Append(JsonHelper.SerializeObject(model));
                        Task task = new Task(() =>
                        {
                            try
                            {
                                if (listRz.Count > 0)
                                {
                                    DbHelper.ExecuteSqlTran(listRz);
                                }
                            }
                            catch (Exception ex)
                            {
                                bRzexcption.WriteExcption("xkdsSaveCallBack", ex, currentOperator);
                            }
                        });
                        task.Start();
                    }
                }
            }
            catch (Exception ex)
            {
                strMsg = JString.ReplaceAll(ex.Message.ToString());
            }
            string _jsonStr = JString.CallBackCode(strCode, strMsg, "data", _json.ToString().TrimEnd(','));
            return _jsonStr;
        }

        /// <summary>
        /// Pages sj_xsesc_yxeza rows with zt=0 for the operator's dwid. With lx "yxeList" it
        /// returns every row of one etid. Otherwise it keeps only the newest row per etid by jdrq,
        /// optionally filtered by xm. For lx "dsf" it also drops rows whose zaid matches the xkid
        /// of an sj_xsesc_sfdj record with zt=0.
        /// </summary>
        public string yxeList()
        {
            try
            {
                if (bLoginCzy.AppCheckOperator(currentOperator, "sj_xsesc_yxeza", "browse", ref strCode, ref strMsg))
                {
                    string tableName = string.Empty;
                    string strSql = string.Empty;
                    string order = string.Empty;
                    string unio = string.Empty;
                    DataSet dataSet = new DataSet();
                    string lx = requst["lx"];
                    string sortName = "desc";
                    string sortOrder = "jdrq";
                    string pkid = "etid";
                    string etid = (requst["etid"] ?? string.Empty).Replace("'", string.Empty);
                    
                    DataSet ds = new DataSet();
                    #region 分页信息
                    if (!string.IsNullOrEmpty(requst["page"]))
                    {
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
                            sortName = requst["sortOrder"];
                            sortOrder = requst["sortName"];
                            if (!string.Equals(sortName, "asc", StringComparison.OrdinalIgnoreCase))
                            {
                                sortName = "desc";
                            }
                        }
                    }
                    if (_pageCurrent > 0)
                    {
                        rowStart = (_pageCurrent - 1) * _pageSize + 1;
                        rowEnd = _pageCurrent * _pageSize;
                    }
                    #endregion

                    #region 查询条件
                    StringBuilder strWhere = new StringBuilder(); //查询条件 
                    StringBuilder dsWhere = new StringBuilder();
                    strWhere.Append(" and zt=0 ");//过滤查询汇总数据
                    // The unit filter comes from currentOperator, not from the request, so results
                    // are limited to the operator's own dwid.
                    strWhere.Append(" and dwid=''" + currentOperator.dwid + "'' ");
                    if (lx == "yxeList")
                    {
                        strWhere.Append(" and etid=''" + etid + "'' ");
                        tableName = "  " + DbHelper._FN + ".dbo.sj_xsesc_yxeza yxeza ";
                        // xh numbers the rows in jdrq-descending order, computed in the select
                        // list apart from the paging sort.
                        strSql = "  row_number() over(order by jdrq desc) as xh,* ";
                        sortOrder = "yxeza.jdrq";
                        pkid = "yxeza.zaid";
                    }
                    else
                    {
                        if (!string.IsNullOrEmpty(requst["xm"]))
                        {
                            // xm is matched as a substring, with single quotes removed before it
                            // is spliced in.
                            strWhere.Append(" and xm like''%" + requst["xm"].Replace("'", string.Empty) + "%'' ");
                        }
                        if (lx == "dsf")
                        {
                            strWhere.Append(" and (select count(*) from " + DbHelper._FN + ".dbo.sj_xsesc_sfdj where zt=0 and xkid=yxeza.zaid )=0 "); 
                        }
                        // rowid=1 keeps the newest row in each etid partition of the derived table
                        // below, which row_number numbers by jdrq descending.
                        strWhere.Append(" and yxeza.rowid=1 ");
                        tableName = "   (select row_number() over (PARTITION by etid order by jdrq desc) as rowid,* from " + DbHelper._FN + ".dbo.sj_xsesc_yxeza) yxeza";
                        strSql = "  row_number() over(order by jdrq desc) as xh,* ";
                        sortOrder = "yxeza.jdrq";
                        pkid = "yxeza.etid";
                    }
                    #endregion 查询条件
                    ds = JImportData.JGetDataSet(pkid, tableName, strSql, rowStart, rowEnd, sortOrder, sortName, strWhere.ToString());
                    ds.Dispose();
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
        /// Returns the sj_xsesc_yxeza rows of one etid with zt=0. Instead of all columns, it
        /// selects a fixed set with dates formatted and status text computed in SQL.
        /// </summary>
        public string yxeListSearch()
        {
            try
            {
                if (bLoginCzy.AppCheckOperator(currentOperator, "sj_xsesc_yxeza", "browse", ref strCode, ref strMsg))
                {
                    string tableName = string.Empty;
                    string strSql = string.Empty;
                    string order = string.Empty;
                    string unio = string.Empty;
                    DataSet dataSet = new DataSet();
                    string etid = (requst["etid"] ?? string.Empty).Replace("'", string.Empty);
                    string sortName = "desc";
                    string sortOrder = "jdrq";
                    string pkid = "zaid";
                    
                    DataSet ds = new DataSet();
                    #region 分页信息
                    if (!string.IsNullOrEmpty(requst["page"]))
                    {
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
                            sortName = requst["sortOrder"];
                            sortOrder = requst["sortName"];
                            if (!string.Equals(sortName, "asc", StringComparison.OrdinalIgnoreCase))
                            {
                                sortName = "desc";
                            }
                        }
                    }
                    if (_pageCurrent > 0)
                    {
                        rowStart = (_pageCurrent - 1) * _pageSize + 1;
                        rowEnd = _pageCurrent * _pageSize;
                    }
                    #endregion

                    #region 查询条件
                    StringBuilder strWhere = new StringBuilder(); //查询条件 
                    StringBuilder dsWhere = new StringBuilder();

                    strWhere.Append(" and zt=0 ");//过滤查询汇总数据
                    strWhere.Append(" and etid=''" + etid + "'' ");
                    tableName = "    " + DbHelper._FN + ".dbo.sj_xsesc_yxeza yxeza ";
                    // Style 23 in convert gives yyyy-mm-dd text. The CASE for dqzt tests fc=0
                    // before zl=0, so a row with both zero shows "待复查". zlqk depends on zl alone.
                    strSql = "  row_number() over(order by jdrq desc) as xh,zaid,etid,xm,xb,convert(varchar,csrq,23) as csrq,csyz2,cstz,convert(varchar,jdrq,23) as jdrq,pku_jg, case when ja=1 then ''是'' else ''否'' end as jazt,case when fc=0 then ''待复查'' when zl=0 then ''待治疗'' else ''管理中'' end as dqzt,case  when zl=0 then ''待治疗''  else ''已治疗'' end as zlqk,jcjl ";
                    sortOrder = "yxeza.jdrq";
                    pkid = "yxeza.zaid";
                    #endregion 查询条件
                    ds = JImportData.JGetDataSet(pkid, tableName, strSql, rowStart, rowEnd, sortOrder, sortName, strWhere.ToString());
                    ds.Dispose();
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

    }
}
