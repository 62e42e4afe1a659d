/*
 * Handles clinic-visit requests for the current operator: saving a visit with its order lines,
 * soft-deleting a visit, and building JSON for request-form printing, order reports and the visit
 * screen's initial data. Every public entry point reads its inputs from requst and checks or
 * stamps them against currentOperator. Each one reports through the shared strCode, strMsg and
 * _json fields, which JString.CallBackCode wraps into the returned text. A save runs
 * jzjlSaveCallBack, then jzjlSave, then jzjlWriteModel, then validation, and only then the SQL
 * batch, so every write waits until all checks have passed.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Data;
using System.Text;
using System.Web;
using DataModels;
using AppYcf;
using BusinessLogic;
using JDBGeneral;
using JGeneral;
using Newtonsoft.Json.Linq;
using System.Threading.Tasks;

namespace AppEtbj
{
    public partial class ChildHealthHandler
    {
        #region  医生接诊
        /// <summary>
        /// Adds a visit when jzid is absent and edits one when it is present, checking the
        /// operator's permission for the matching operation first. Validation messages are written
        /// into strMsg, and the SQL batch runs only while strMsg is still empty. On success the
        /// saved visit model is serialized into _json. Any exception is turned into strMsg, so the
        /// caller always gets a callback string rather than an exception.
        /// </summary>
        public string jzjlSaveCallBack()
        {
            try
            {
                bool blAdd = true;
                string jzid = requst["jzid"];
                // An empty or missing jzid means a new record; any non-empty value switches to
                // edit mode and to the stored-record checks below.
                if (!string.IsNullOrEmpty(jzid))
                {
                    blAdd = false;
                }
                ArrayList list = new ArrayList();
                ArrayList ListRz = new ArrayList();
                string czfs = JString.boolToCzfs(blAdd);
                if (bLoginCzy.AppCheckOperator(currentOperator, "sj_ycf_jzjl", czfs, ref strCode, ref strMsg))
                {
                    VisitRecord modelJzjl = new VisitRecord();
                    VisitRecord _jzjl = null;
                    OrderRecordService sj_Yzjl = new OrderRecordService(requst, currentOperator);
                    string dyb = requst["dyb"];
                    string daid = string.IsNullOrEmpty(requst["daid"]) ? "未建档" : requst["daid"];
                    string dybid = requst["dybid"];
                    modelJzjl.dybid = dybid;
                    // Builds the model from the stored record, or from a new one, with request
                    // values laid over it. That replaces the instance created above, along with
                    // anything already set on it.
                    modelJzjl = jzjlSave(dyb, dybid, requst["grid"], daid);
                    if (!blAdd)
                    {
                        // Used only by the doctor-ownership check, so an edit is rejected when the
                        // stored record belongs to another doctor even if the request names the
                        // operator.
                        _jzjl = bSjfybjjzjl.GetModel(currentOperator.yhid, requst["jzid"]);
                    }
                    else
                    {
                        // A new visit number is the prefix followed by six date digits and a
                        // four-digit counter. If the highest number stored for today's prefix is
                        // prefix+0007, the next one is prefix+0008. If no such number is returned,
                        // the sequence starts at prefix+0001.
                        string strML = "302"+DateTime.Now.ToString("yyMMdd");
                        // 查询数据库表，获取账号最大值
                        object obj = DbHelper.GetSingle("select MAX(CONVERT(bigint,jzdh)) as num from " + DbHelper._ET + ".dbo.sj_fybj_jzjl where zt=0 and jzdh like '" + strML + "%'");
                        if (obj != null)
                        {
                            long num = Convert.ToInt64(obj);
                            num++;
                            modelJzjl.jzdh = num.ToString();
                        }
                        else
                        {
                            modelJzjl.jzdh = strML + "0001";
                        }
                    }
                    List<OrderRecord> listYzjl = new List<OrderRecord>();
                    List<OrderRecord> listYzjlRz = new List<OrderRecord>();
                    if (!string.IsNullOrEmpty(requst["list"])){
                        // Order lines are built before validation because they need the visit's
                        // jzid and jzdh. This is why the number has to be assigned first. The
                        // listYzjlRz argument is filled by reference.
                        listYzjl = sj_Yzjl.yzjlSave(modelJzjl.jzid, modelJzjl.jzdh, requst["list"], requst["yz_zxsj"], ref listYzjlRz);
                    }
                    // The checks form one else-if chain, so only the first failing rule sets
                    // strMsg. The messages, in order, are: card number empty, name empty, visit
                    // type empty, chief complaint empty, current history empty, record from
                    // another unit, visit date in the future, and record from another doctor.
                    if (string.IsNullOrEmpty(modelJzjl.jzkh)){
                        strMsg = "就诊卡号不能为空";
                    }
                    else if (string.IsNullOrEmpty(requst["xm"])){
                        strMsg = "姓名不能为空";
                    }
                    else if (string.IsNullOrEmpty(modelJzjl.jzlb)){
                        strMsg = "就诊不能为空";
                    }
                    else if (string.IsNullOrEmpty(modelJzjl.zssm)){
                        strMsg = "主诉不能为空";
                    }
                    else if (string.IsNullOrEmpty(modelJzjl.bssm)){
                        strMsg = "当前病史不能为空";
                    }
                    else if (modelJzjl.dwid != currentOperator.dwid){
                        strMsg = "非单位数据不能修改";
                    }
                    else if (DateTime.Compare(modelJzjl.jzrq, DateTime.Now) > 0){
                        strMsg = "就诊日期不能大于当前日期";
                    }
                    else if (modelJzjl.jzysid != currentOperator.ryid || (_jzjl != null && _jzjl.jzysid != currentOperator.ryid)){
                        strMsg = "非本人就诊数据不能修改";
                    }
                    if (!blAdd){
                        // A completed visit can still be saved as long as the request carries at
                        // least one order line. Without any, the edit is refused, and this message
                        // overrides any message set by the chain above.
                        if (modelJzjl.process == "已完成" && listYzjl.Count < 1){
                            strMsg = "当前就诊进度已完成,不能修改";
                        }
                    }
                    // Order-line SQL is queued before the visit's own insert or update, and all of
                    // it goes to a single ExecuteSqlTran call.
                    if (string.IsNullOrEmpty(strMsg)){
                        foreach (OrderRecord item in listYzjl){
                            bool blyzAdd = true;
                            if (blyzAdd)
                            {
                                list.Add(bSjfybjyzjl.InsertUpdateSqlForValue(item));
                            }
                        }
                    }
                    if (string.IsNullOrEmpty(strMsg)){
                        if (blAdd){
                            list.Add(bSjfybjjzjl.AddSql(modelJzjl));
                        }
                        else{
                            list.Add(bSjfybjjzjl.UpdateSql(modelJzjl));
                        }
                        // The order lines and the visit row are submitted together in one call, so
                        // a failure there goes to the catch block before any success status is
                        // set.
                        DbHelper.ExecuteSqlTran(list);
                        strCode = StatusCode._200;
                        strMsg = "数据提交成功";
                        _json.Append(JsonHelper.SerializeObject(modelJzjl));
                        // The list is reset after execution so the visit statements are not reused
                        // by anything queued later.
                        list = new ArrayList();
                        // Log writes run on a background task after the response has been decided.
                        // Their exceptions are recorded through bRzexcption and never change
                        // strCode or strMsg.
                        Task task = new Task(() =>
                        {
                            try
                            {
                                if (listYzjlRz.Count > 0)
                                {
                                    foreach (OrderRecord item in listYzjlRz)
                                    {
                                    }
                                }
                                if (ListRz.Count > 0)
                                {
                                    DbHelper.ExecuteSqlTran(ListRz);
                                }
                            }
                            catch (Exception excepiton)
                            {
                                bRzexcption.WriteExcption("jzjlSaveCallBack", excepiton, currentOperator);
                            }
                        });
                        task.Start();
                    }
                }
            }
            catch (Exception ex)
            {
                // An exception leaves strCode as it was and replaces strMsg with the cleaned
                // exception text.
                strMsg = JString.ReplaceAll(ex.Message.ToString());
            }
            string callBackText = JString.CallBackCode(strCode, strMsg, "data", _json.ToString().TrimEnd(','));
            return callBackText;
        }
        /// <summary>
        /// 获取就诊记录
        /// </summary>
        /// <returns></returns>
        public VisitRecord jzjlSave(string dyb,string dybid,string grid,string daid)
        {
            VisitRecord modelJzjl = new VisitRecord();
            // The lookup is keyed by the request's jzid. When it finds no record, a new model is
            // seeded with the operator's user, unit and a new table id, and zt 0.
            modelJzjl = bSjfybjjzjl.GetModel(currentOperator.yhid, requst["jzid"]);
            if (modelJzjl == null)
            {
                modelJzjl = new VisitRecord();
                modelJzjl.yhid = currentOperator.yhid;
                modelJzjl.jzid = JImportData.GetTableid(currentOperator.dwid);
                modelJzjl.dwid = currentOperator.dwid;
                modelJzjl.zt = 0;
                modelJzjl.dyb = dyb;
                modelJzjl.dybid = dybid;
                modelJzjl.grid = grid;
                modelJzjl.daid = daid;
                modelJzjl.patientid = requst["patientid"];
                modelJzjl.ghid = requst["ghid"];
                // mkid and process keep any value the request sends. When the key is absent, mkid
                // defaults to "302" and process defaults to "就诊中", because process is always empty
                // on a freshly created model.
                modelJzjl.mkid = requst["mkid"] == null ? "302" : requst["mkid"];
                modelJzjl.process = requst["process"] == null ? string.IsNullOrEmpty(modelJzjl.process) ? "就诊中" : modelJzjl.process : Convert.ToString(requst["process"]);
                
            }
            jzjlWriteModel(modelJzjl);
            return modelJzjl;
        }
        #endregion
        /// <summary>
        /// Lays request values over the model field by field. A key that is absent (null) keeps the
        /// current value, while an empty string overwrites it. The hospital fields always come from
        /// the operator's unit, and last_modified is always reset to the current time.
        /// </summary>
        public void jzjlWriteModel(VisitRecord model)
        {
            model.jzkh = requst["jzkh"] == null ? model.jzkh : Convert.ToString(requst["jzkh"]);
            model.jzrq = requst["jzrq"] == null ? model.jzrq : JString.GMTToLocal(requst["jzrq"]);
            model.jzlb = requst["jzlb"] == null ? model.jzlb : Convert.ToString(requst["jzlb"]);
            model.jzyy = currentOperator.dwmc;
            model.jzyyid = currentOperator.dwid;
            // The doctor id defaults to the operator. Its display name is looked up in the unit
            // personnel dictionary, and the operator's own name is used when no entry is found.
            model.jzysid = requst["jzysid"] == null ? currentOperator.ryid : Convert.ToString(requst["jzysid"]);
            StaffDictionary modelRyDm = UnitPersonnelBll.GetModel(currentOperator.yhid, model.jzysid);
            if (modelRyDm != null)
            {
                model.jzys = modelRyDm.xm;
            }
            else
            {
                model.jzys = currentOperator.xm;
            }
            // The department follows the same pattern: the requested or operator ksid is looked up
            // within the operator's unit, and the operator's ksmc is the fallback.
            model.jzksid = requst["jzksid"] == null ? currentOperator.ksid : Convert.ToString(requst["jzksid"]);
            DepartmentDictionary modelBmKs = bDmxtgldwdmbmks.GetModel(currentOperator.yhid, model.jzksid,currentOperator.dwid);
            if (modelBmKs != null)
            {
                model.jzksmc = modelBmKs.mc;
            }
            else
            {
                model.jzksmc = currentOperator.ksmc;
            }
            model.zssm = requst["zssm"] == null ? model.zssm : Convert.ToString(requst["zssm"]);
            // When the request omits bssm and the model has none, it becomes "无", so a new visit
            // never fails the history-empty check for lack of that field.
            model.bssm = requst["bssm"] == null ? string.IsNullOrEmpty(model.bssm) ? "无" : model.bssm : Convert.ToString(requst["bssm"]);
            model.cbzd = requst["cbzd"] == null ? model.cbzd : Convert.ToString(requst["cbzd"]);
            // Both flags are true exactly when no order list was posted, and false whenever one
            // was.
            model.wxyz = string.IsNullOrEmpty(requst["list"]) ? true : false;
            model.wxcf = string.IsNullOrEmpty(requst["list"]) ? true : false;
            model.last_modified = System.DateTime.Now;

        }
        /// <summary>
        /// Soft-deletes a visit and its order lines by setting zt to 1 and updating last_modified.
        /// The checks run in order: the record must exist, the operator must have delete
        /// permission, and the record must be from the same unit, by the same doctor, and not
        /// "已完成".
        /// </summary>
        public string jzjlDelete()
        {
            ArrayList list = new ArrayList();
            ArrayList ListRz = new ArrayList();
            VisitRecord _jzjl = bSjfybjjzjl.GetModel(currentOperator.yhid, requst["jzid"]);
            if (_jzjl != null)
            {
                if (bLoginCzy.AppCheckOperator(currentOperator, "sj_ycf_jzjl", "delete", ref strCode, ref strMsg))
                {
                    if (_jzjl.dwid != currentOperator.dwid)
                    {
                        strMsg = "非本单位数据不能删除";
                    }
                    else if (_jzjl.jzysid != currentOperator.ryid)
                    {
                        strMsg = "非本人提交的就诊信息不能删除";
                    }
                    else if (_jzjl.process == "已完成")
                    {
                        strMsg = "已完结就诊记录不能删除";
                    }
                    else
                    {
                        _jzjl.zt = 1;
                        _jzjl.last_modified = System.DateTime.Now;
                        list.Add(bSjfybjjzjl.UpdateSql(_jzjl));
                        // Order lines are loaded by the visit's jzid. Their updates are queued
                        // only so they can commit together with the visit update.
                        List<OrderRecord> listYzjl = bSjfybjyzjl.GetModelFilter(currentOperator.yhid, " and jzid='" + _jzjl.jzid + "'");
                        if (listYzjl.Count > 0)
                        {
                            foreach (OrderRecord item in listYzjl)
                            {
                                item.zt = 1;
                                item.last_modified = System.DateTime.Now;
                                list.Add(bSjfybjyzjl.UpdateSql(item));
                                // The first order that is "已缴费" or "已完成" stops the loop and sets
                                // strMsg. Because strMsg is then not empty, nothing queued is
                                // executed, and the whole delete is refused.
                                if (item.process == "已缴费" || item.process == "已完成")
                                {
                                    strMsg = "本次就诊已有医嘱是" + item.process + ",不能删除";
                                    break;
                                }
                            }
                        }
                    }
                    // strMsg may also carry a permission or ownership message from above, and any
                    // non-empty value skips the writes.
                    if (string.IsNullOrEmpty(strMsg))
                    {
                        DbHelper.ExecuteSqlTran(list);
                        strCode = StatusCode._200;
                        strMsg = "数据删除成功";
                        Task task = new Task(() =>
                        {
                            try
                            {
                                if (ListRz.Count > 0)
                                {
                                    DbHelper.ExecuteSqlTran(ListRz);
                                }
                            }
                            catch (Exception excepiton)
                            {
                                bRzexcption.WriteExcption("jzjlDelete", excepiton, currentOperator);
                            }
                        });
                        task.Start();
                    }
                }
            }
            else
            {
                strMsg = "没有找到对应的就诊记录";
            }
            string callBackText = JString.CallBackCode(strCode, strMsg, "data", _json.ToString().TrimEnd(','));
            return callBackText;
        }
        /// <summary>
        /// 预约获取单子打印
        /// </summary>
        /// <returns></returns>
        public string yzPrintView()
        {
            try
            {
                string jzid = requst["jzid"];
                // Single quotes in jzid are doubled before the value is embedded in the SQL string
                // literals below.
                string sqlJzid = (jzid ?? string.Empty).Replace("'", "''");
                string type = requst["type"];
                string xm = requst["xm"];
                string xb = requst["xb"];
                string nl = requst["nl"];
                string csrq = requst["csrq"];
                // Each distinct order category for the visit is handled once. Categories other
                // than the two handled cases produce no form.
                DataTable fl = DbHelper.Query("select distinct yzfl from "+DbHelper._ET+ ".dbo.vw_fybj_yzjl where jzid='" + sqlJzid + "'").Tables[0];
                JObject item = new JObject();
                JObject _jzjl = new JObject();
                JArray arr = new JArray();
                DataTable dtRow = new DataTable();
                VisitRecord jzjl = bSjfybjjzjl.GetModel(currentOperator.yhid, jzid);
                if (jzjl != null)
                {
                    _jzjl = JObject.Parse(JsonHelper.SerializeObject(jzjl));
                    int days = 0;
                    string fourteenday = string.Empty;
                    // The age text is recomputed from csrq only when the visit has a grid;
                    // otherwise the nl sent in the request is used as is. An unparsable csrq
                    // throws, and the catch turns that into strMsg.
                    if (!string.IsNullOrEmpty(jzjl.grid))
                    {
                        JString.GetYzNlYl("nl", Convert.ToDateTime(csrq), DateTime.Now, ref nl, ref days, ref fourteenday);
                    }
                    _jzjl.Add("xm", xm);
                    _jzjl.Add("xb", xb);
                    _jzjl.Add("nl", nl);
                    foreach (DataRow row in fl.Rows)
                    {
                        string yzfl = row["yzfl"].ToString();
                        StringBuilder sb = new StringBuilder();
                        switch (yzfl)
                        {
                            case "化验":
                                item = new JObject();
                                item.Add("type", yzfl);
                                dtRow = DbHelper.Query("select * from " + DbHelper._ET+ ".dbo.vw_fybj_yzjl_sqd where jzid='" + sqlJzid + "' and yzfl='化验' order by xh asc").Tables[0];
                                foreach (DataRow r in dtRow.Rows)
                                {
                                    // Items are joined with a full-width comma, and the trailing
                                    // one is trimmed, so items A and B give "A，B".
                                    sb.Append(r["mc"]?.ToString()+"，");
                                }
                                item.Add("sqxm", sb.ToString().TrimEnd('，'));
                                item.Add("title", "化验检查申请单");
                                item.Add("wxts", "");
                                item.Merge(_jzjl);
                                arr.Add(item);
                                break;
                            case "影像":
                                dtRow = DbHelper.Query("select * from " + DbHelper._ET + ".dbo.vw_fybj_yzjl_sqd where jzid='" + sqlJzid + "' and yzfl='影像' order by xh asc").Tables[0];
                                foreach (DataRow r in dtRow.Rows)
                                {
                                    item = new JObject();
                                    item.Add("type", yzfl);
                                    item.Add("sqxm", r["mc"].ToString());
                                    item.Add("title", r["mc"]?.ToString() + "申请单");
                                    StringBuilder wxts = new StringBuilder();
                                    // The tips read as location, then "|", then the cleaned note.
                                    // With an empty note, "检查地点：R|" is trimmed to "检查地点：R".
                                    // TrimStart has no effect here, because the text always begins
                                    // with the location label.
                                    wxts.Append("检查地点：" + r["jcdd"]?.ToString() + "|");
                                    wxts.Append(JString.ReplaceAll(r["bzsm"].ToString()));
                                    item.Add("wxts", wxts.ToString().TrimEnd('|').TrimStart('|'));
                                    // Merge copies the visit fields into each form object after
                                    // the form-specific keys have been set.
                                    item.Merge(_jzjl);
                                    arr.Add(item);
                                }
                                break;
                            default:
                                break;
                        }
                        
                    }
                    fl.Dispose();
                    dtRow.Dispose();
                    strCode = JGeneral.StatusCode._200;
                    strMsg = "数据读取成功";
                    _json.Append(JsonHelper.SerializeObject(arr));
                }
                else
                {
                    strMsg = "没有找到对应的就诊信息";
                }
            }
            catch (Exception ex)
            {
                strMsg = JString.ReplaceAll(ex.Message.ToString());
            }
            string callBackText = JString.CallBackCode(strCode, strMsg, "data", _json.ToString().TrimEnd(','));
            return callBackText;
        }
        /// <summary>
        /// 医嘱报告单
        /// </summary>
        /// <returns></returns>
        public string yzBgdPrintView()
        {
            string daid = requst["daid"];
            string _jzid = requst["jzid"];
            string _jzkh = requst["jzkh"];
            string _lx = requst["type"];
            string ckxm = requst["xm"];
            string ckxb = requst["xb"];
            string cknl = requst["nl"];
            string ckcsrq = requst["csrq"];

            VisitRecord _jzjl = bSjfybjjzjl.GetModel(currentOperator.yhid, _jzid);
            // A missing visit is passed through as null. BuildOrderReportObject then uses the
            // current time for the age and the operator's department instead.
            JObject item = BuildOrderReportObject(Convert.ToDateTime(ckcsrq), ckxm, ckxb, cknl, _jzjl, _jzid, _jzkh, _lx);
           
            AppYcf.ParentVisitSurveyReport bg = new AppYcf.ParentVisitSurveyReport(requst, currentOperator);
            _json.Append(JsonHelper.SerializeObject(item));
            strCode = JGeneral.StatusCode._200;
            strMsg = "数据读取成功";
            return JString.CallBackCode(strCode, strMsg, "data", _json.ToString().TrimEnd(','));
        }
        /// <summary>
        /// Produces an object with two arrays: hyjc holds lab reports and yxjc holds imaging
        /// reports, each taken from the report view rows for the visit. Every entry copies the view
        /// row and adds name, age, sex, card number, title and department. The age is computed
        /// against the visit date, or against now when there is no visit.
        /// </summary>
        public JObject BuildOrderReportObject(DateTime csrq, string xm, string xb, string nl, VisitRecord _jzjl, string _jzid, string _jzkh, string _lx)
        {
            int days = 0;
            string fourt = "";
            JObject jsonObj = new JObject();
            JArray jsonArr = new JArray();
            JArray yxjcJsonArr = new JArray();
            string _xm = xm;
            string _xb = xb;
            string _nl = nl;
            string sqlJzid = (_jzid ?? string.Empty).Replace("'", "''");
            JString.GetYzNlYl("nl", csrq, _jzjl == null ? System.DateTime.Now : _jzjl.jzrq, ref _nl, ref days, ref fourt);
            List<OrderReportView> listYzjlBgd = bVwfybjyzjlbgd.GetModelFilter(currentOperator.yhid, " and jzid='" + sqlJzid + "'");
            List<OrderRecord> listYzjl;
            foreach (OrderReportView item in listYzjlBgd)
            {
                switch (item.yzfl)
                {
                    case "化验":
                        JObject jsonObj1 = new JObject();
                        jsonObj1 = JObject.Parse(JsonHelper.SerializeObject(item));
                        jsonObj1.Add("xm", _xm);
                        jsonObj1.Add("nl", _nl);
                        jsonObj1.Add("xb", _xb);
                        jsonObj1.Add("kh", _jzkh);
                        jsonObj1.Add("title", item.yzmc);
                        jsonObj1.Add("jzksmc", _jzjl == null ? currentOperator.ksmc : _jzjl.jzksmc);
                        JArray jsonArr1 = new JArray();
                        // Completed lab orders show their actual results. Any other state shows
                        // the order's dictionary detail items ordered by xh, so the form lists
                        // what will be tested.
                        if (item.process == "已完成")
                        {
                            List<LabResultView> listYzHyjc = bVwfybjyzjlhyjg.GetModelFilter(currentOperator.yhid, " and yzid='" + item.yzid + "'");
                            jsonArr1 = JArray.Parse(JsonHelper.SerializeObject(listYzHyjc));
                        }
                        else
                        {
                            List<OrderItemDictionary> listYzMx = bDmxtglyzdmmx.GetModelFilter(currentOperator.yhid, " and yzid='" + item.yzid + "' order by xh asc");
                            jsonArr1 = JArray.Parse(JsonHelper.SerializeObject(listYzMx));
                        }
                        jsonObj1.Add("dataSource", jsonArr1);
                        jsonArr.Add(jsonObj1);
                        break;
                    case "影像":
                        JObject jsonObj2 = new JObject();
                        jsonObj2 = JObject.Parse(JsonHelper.SerializeObject(item));
                        jsonObj2.Add("xm", _xm);
                        jsonObj2.Add("nl", _nl);
                        jsonObj2.Add("xb", _xb);
                        jsonObj2.Add("kh", _jzkh);
                        jsonObj2.Add("title", item.yzmc);
                        jsonObj2.Add("jzksmc", _jzjl == null ? currentOperator.ksmc : _jzjl.jzksmc);
                        if (item.process == "已完成")
                        {
                            // The query sorts by img descending, so when several exam records
                            // exist, one that has images is the one used below.
                            List<ImagingExamRecord> listYxjc = bSjfybjyzjlyxjc.GetModelFilter(currentOperator.yhid, " and yzid='" + item.yzid + "' and jzid='" + item.jzid + "' and yxlr is not null order by img desc");
                            // If an order is completed but has no exam record with yxlr, neither
                            // the findings nor the httpurl keys are added to its entry.
                            if (listYxjc.Count > 0)
                            {
                                jsonObj2.Add("yxlr", listYxjc[0].yxlr);
                                jsonObj2.Add("yxjl", listYxjc[0].yxjl);
                                jsonObj2.Add("zxys", listYxjc[0].zxys);
                                jsonObj2.Add("zxsj", listYxjc[0].zxsj);
                                jsonObj2.Add("shys", listYxjc[0].shys);
                                jsonObj2.Add("shsj", listYxjc[0].shsj);
                                jsonObj2.Add("jglx", listYxjc[0].jglx);
                                jsonObj2.Add("yxjg", listYxjc[0].yxjg);
                                if (listYxjc[0].img)
                                {
                                    List<ImagingImageRecord> listYxjcYx = bSjfybjyzjlyxjcyx.GetModelFilter(currentOperator.yhid, " and yxid='" + listYxjc[0].yxid + "'");
                                    // At most two image URLs are exposed. A missing image gives an
                                    // empty string, so with one image httpurl2 is "".
                                    jsonObj2.Add("httpurl1", listYxjcYx.Count > 0 ? listYxjcYx[0].img : "");
                                    jsonObj2.Add("httpurl2", listYxjcYx.Count > 1 ? listYxjcYx[1].img : "");
                                }
                                else
                                {
                                    jsonObj2.Add("httpurl1", string.Empty);
                                    jsonObj2.Add("httpurl2", string.Empty);
                                }
                            }
                        }
                        else
                        {
                            jsonObj2.Add("httpurl1", string.Empty);
                            jsonObj2.Add("httpurl2", string.Empty);
                        }
                        yxjcJsonArr.Add(jsonObj2);
                        break;
                    default:
                        break;
                }

            }
            listYzjl = bSjfybjyzjl.GetModelFilter(currentOperator.yhid, " and jzid='" + sqlJzid + "' order by xh asc");
            jsonObj.Add("hyjc", jsonArr);
            jsonObj.Add("yxjc", yxjcJsonArr);
            return jsonObj;
        }
        /// <summary>
        /// 初始化就诊信息
        /// </summary>
        /// <returns></returns>
        public string jzjlInit()
        {
            try
            {
                JObject item = new JObject();
                JObject menuandbg = new JObject();
                JArray menuJarr = new JArray();
                JObject yszdJO = new JObject();
                string jzid = requst["jzid"];
                string grid = requst["grid"];
                string _jzkh = requst["jzkh"];
                VisitRecord _jzjl = bSjfybjjzjl.GetModel(currentOperator.yhid, jzid);
                MaternalPersonInfo _grxx = bSjfybjgrxx.GetModel(currentOperator.yhid, grid);

                item.Add("jd", requst["jd"]);
                yszdJO.Add("etid", requst["etid"]);
                item.Add("etid", requst["etid"]);
                item.Add("csrq", requst["csrq"]);
                item.Add("hkdz_arrdqid", requst["hkdz"]);

                // 医嘱检查
                JObject bgd = OrderRecordService.yzBgdObj(currentOperator, _grxx, _jzjl, "jzid",jzid, _jzkh);
                // Merge puts the order report's keys directly on the top-level object instead of
                // nesting them.
                item.Merge(bgd);
                // 外院检查报告
                JObject wybg = new JObject();
                AppYcf.ParentVisitSurveyReport bg = new AppYcf.ParentVisitSurveyReport(requst, currentOperator);
                wybg = bg.wybgdObj(_grxx, _jzjl, jzid, _jzkh);
                item.Add("wybg", wybg);

                // An existing visit supplies the diagnosis date, doctors and conclusion. Without
                // one, the block defaults to now, the operator's ryid and ksid, and an empty
                // diagnosis. In both cases yz is 0.
                if (_jzjl != null)
                {
                    yszdJO.Add("zdrq",_jzjl.jzrq);
                    yszdJO.Add("yz",0);
                    yszdJO.Add("zdysid", _jzjl.zdysid);
                    yszdJO.Add("zdksid", _jzjl.zdksid);
                    yszdJO.Add("yszd", _jzjl.zdjl);
                }
                else
                {
                    yszdJO.Add("zdrq", System.DateTime.Now);
                    yszdJO.Add("yz", 0);
                    yszdJO.Add("zdysid", currentOperator.ryid);
                    yszdJO.Add("zdksid", currentOperator.ksid);
                    yszdJO.Add("yszd", "");
                }
                item.Add("yszd", yszdJO);

                strCode = JGeneral.StatusCode._200;
                strMsg = "数据提交成功";
                _json.Append(JsonHelper.SerializeObject(item));
            }
            catch (Exception ex)
            {
                strMsg = JString.ReplaceAll(ex.Message.ToString());
            }
            return JString.CallBackCode(strCode, strMsg, "data", _json.ToString().TrimEnd(','));
        }
    }
}
