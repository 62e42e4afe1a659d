/*
 * Serves requests for task records in sj_etzqfz_rwzc, their detail rows through bSjetzqfzrwzcmx,
 * and yearly records through bSjetzqfzzlcyetznfz, and each returns a string built by
 * JString.CallBackCode. Each public handler except zlcyQtryWriteModel first asks
 * bLoginCzy.AppCheckOperator for a browse, add or delete right. It then reads form values from the
 * shared requst collection and writes its outcome into the shared strCode, strMsg and _json
 * fields. The grid methods build a condition string and a row window and pass both to
 * JImportData.JGetDataSet, while the read methods merge record, child and detail data into one
 * JObject. The save methods collect SQL statements in a list and run them only after every value
 * has been converted, so a conversion error writes nothing.
 */
using System;
using JDBGeneral;
using JGeneral;
using System.Data.SqlClient;
using System.Collections;
using System.Text;
using System.Data;
using System.Web;
using Newtonsoft.Json.Linq;
using System.Collections.Generic;
using Newtonsoft.Json;
using BusinessLogic;
using DataModels;
using AppInterFace;
using System.Threading.Tasks;


namespace AppEtbj
{
    public partial class ChildHealthHandler
    {
        /// <summary>
        /// 体检人员造良查验登记列表
        /// </summary>
        /// <returns></returns>
        public string zlcyJdetGrid()
        {
            // Any exception, including a non-numeric page or an unparsable date, is caught below
            // and its cleaned message becomes strMsg, so the caller always receives a CallBackCode
            // string.
            try
            {
                // Without the browse right nothing is queried, and strCode and strMsg go back
                // exactly as AppCheckOperator left them.
                if (bLoginCzy.AppCheckOperator(currentOperator, "sj_etzqfz_rwzc", "browse", ref strCode, ref strMsg))
                {
                    // Cleared so that a message left by the permission check does not travel back
                    // with a successful result.
                    strMsg = string.Empty;

                    string strTableName = string.Empty;//数据来源
                    string strFields = string.Empty; //显示字段
                    StringBuilder strCondition = new StringBuilder();//条件
                    strCondition.Clear();
                    // page is 1-based, and an absent or empty value leaves _pageCurrent at
                    // whatever it already held.
                    if (!string.IsNullOrEmpty(requst["page"]))
                    {
                        _pageCurrent = Convert.ToInt32(requst["page"]);
                    }
                    // Example: page 3 with a _pageSize of 20 gives rowStart 41 and rowEnd 60. A
                    // page of 0 or less keeps the previous rowStart and rowEnd.
                    if (_pageCurrent > 0)
                    {
                        rowStart = (_pageCurrent - 1) * _pageSize + 1;
                        rowEnd = _pageCurrent * _pageSize;

                    }



                    DataSet objTable = new DataSet();
                    // rq holds a start and an end date separated by a comma, and either side may
                    // be empty.
                    if (!string.IsNullOrEmpty(requst["rq"]))
                    {
                        // Split always returns at least one element, so the first test always
                        // passes, and an rq with no comma sets only the lower bound.
                        string strKsrq = requst["rq"].Split(',').Length > 0 ? requst["rq"].Split(',')[0] : "";
                        string strJsrq = requst["rq"].Split(',').Length > 1 ? requst["rq"].Split(',')[1] : "";
                        if (!string.IsNullOrEmpty(strKsrq))
                        {
                            // Every value in this condition string is wrapped in doubled single
                            // quotes, and any clause added here should use the same form to match
                            // the rest of the text JGetDataSet receives.
                            strCondition.Append(" and rwzc.rq>=''" + JString.GMTToLocal(strKsrq).ToString("yyyy-MM-dd") + "''");
                        }
                        if (!string.IsNullOrEmpty(strJsrq))
                        {
                            // The end date is moved one day on and compared with a strict
                            // less-than, so a record at any time on the end day is included.
                            strCondition.Append(" and rwzc.rq<''" + JString.GMTToLocal(strJsrq).AddDays(1).ToString("yyyy-MM-dd") + "''");
                        }
                    }
                    if (!string.IsNullOrEmpty(requst["xm"]))
                    {
                        // Name and sex are matched against the child table xse, while the
                        // remaining filters apply to rwzc columns, and each text value passes
                        // through StripQuotes first.
                        strCondition.Append(" and xse.xm=''" + StripQuotes(requst["xm"]) + "''");
                    }
                    if (!string.IsNullOrEmpty(requst["xb"]))
                    {
                        strCondition.Append(" and xse.xb=''" + StripQuotes(requst["xb"]) + "''");
                    }
                    if (!string.IsNullOrEmpty(requst["dl"]))
                    {
                        strCondition.Append(" and rwzc.dl=''" + StripQuotes(requst["dl"]) + "''");
                    }
                    if (!string.IsNullOrEmpty(requst["zlpj"]))
                    {
                        strCondition.Append(" and rwzc.zlpj=''" + StripQuotes(requst["zlpj"]) + "''");
                    }
                    if (!string.IsNullOrEmpty(requst["whcd"]))
                    {
                        strCondition.Append(" and rwzc.whcd=''" + StripQuotes(requst["whcd"]) + "'' ");
                    }
                    if (!string.IsNullOrEmpty(requst["zy"]))
                    {
                        strCondition.Append(" and rwzc.zy=''" + StripQuotes(requst["zy"]) + "'' ");
                    }
                    // The inner joins drop any rwzc row whose etid has no xse child or no jbzl row
                    // with zt=0, so such records never show in this grid.
                    strTableName = DbHelper._ET + ".dbo.sj_etzqfz_rwzc rwzc inner join " + DbHelper._ET + ".dbo.sj_et_xse xse on rwzc.etid=xse.etid " +
                        " inner join " + DbHelper._ET + ".dbo.sj_etbj_jbzl jbzl on jbzl.etid=xse.etid and jbzl.zt=0 ";
                    // The child's name, sex, parents' names and jbzl.zc come ahead of all rwzc
                    // columns.
                    strFields = "xse.xm,xse.xb,xse.mq_xm,xse.fq_xm,jbzl.zc,rwzc.* ";

                    // Rows are keyed by rwzc.pcid, sorted by rq in descending order, and limited
                    // to the rowStart to rowEnd window computed above.
                    objTable = JImportData.JGetDataSet("rwzc.pcid", strTableName, strFields, rowStart, rowEnd, "rq", "desc", strCondition.ToString());
                    objTable.Dispose();
                    // Every row returned for the page is converted, from index 0 up to the table's
                    // row count.
                    _json.Append(JString.DataTableToDataGrid(objTable.Tables[0], 0, objTable.Tables[0].Rows.Count));
                    strCode = StatusCode._200;
                    strMsg = "数据获取成功";
                }
            }
            catch (System.Exception err)
            {
                //写入错误日志
                strMsg = JString.ReplaceAll(err.Message);
            }
            // TrimEnd drops a trailing comma from _json, which is still empty on failure paths.
            return JString.CallBackCode(strCode, strMsg, "data", _json.ToString().TrimEnd(','));
        }
        /// <summary>
        /// 体检人员造良查验登记获取
        /// </summary>
        /// <returns></returns>
        public string zlcyJdetRead()
        {
            // Builds one flat JSON object from the task record, the child record and the detail
            // rows, located by the pcid and etid sent in the request.
            JObject obj = new JObject();
            try
            {
                // A missing right returns at once here rather than falling through, carrying
                // whatever _json already holds.
                if (!bLoginCzy.AppCheckOperator(currentOperator, "sj_etzqfz_rwzc", "browse", ref strCode, ref strMsg))
                {
                    return JString.CallBackCode(strCode, strMsg, "data", _json.ToString().TrimEnd(','));
                }
                string strEtid = requst["etid"];
                string strPcid = requst["pcid"];
                TaskRecord jdModel = new TaskRecord();
                ChildRecord xseModel = new ChildRecord();
                // jbzlModel only decides, further down, whether zc and kh are added.
                ChildBasicInfo jbzlModel = ChildBasicBusiness.GetModel(currentOperator.yhid, strEtid);

                jdModel = bSjetzqfzrwzc.GetModel(currentOperator.yhid, strPcid);
                if (jdModel != null)
                {
                    // The task record's properties form the base of the object; if pcid matches
                    // nothing, the object starts empty and still receives child and detail data.
                    obj.Merge(JObject.Parse(JsonHelper.SerializeObject(jdModel)));
                }
                xseModel = ChildInfoBusiness.GetModel(currentOperator.yhid, strEtid);
                if (xseModel != null)
                {
                    // JObject.Add rejects a property name that already exists, so the etid and
                    // sznl taken from the task record are removed first, while the indexer
                    // assignments below simply overwrite xm, xb and csrq.
                    obj.Remove("etid");
                    obj.Remove("sznl");
                    obj.Add("etid", xseModel.etid);
                    obj["xm"] = xseModel.xm;
                    obj["xb"] = xseModel.xb;
                    obj.Add("mz", xseModel.mz);
                    obj["csrq"] = xseModel.csrq;
                    obj.Add("jkda_bh", xseModel.jkda_bh);
                    obj.Add("sfz_hm", xseModel.sfz_hm);
                    obj.Add("cszm_bh", xseModel.cszm_bh);
                    obj.Add("jtzz_dqfhmc", xseModel.jtzz_dqfhmc);
                    obj.Add("jtzz_mx", xseModel.jtzz_mx);
                    obj.Add("fq_xm", xseModel.fq_xm);
                    obj.Add("lxdh_fq", xseModel.lxdh_fq);
                    obj.Add("mq_xm", xseModel.mq_xm);
                    obj.Add("lxdh_mq", xseModel.lxdh_mq);
                    // sznl is recalculated from the birth date and the current time, so it
                    // reflects the child's age today rather than the value stored with the task.
                    obj.Add("sznl", ChildBasicBusiness.SZNL(xseModel.csrq, DateTime.Now));
                    if (jbzlModel != null)
                    {
                        // zc comes from the child record's csqk_zc flag, shown as 是 or 否, yet both
                        // it and kh are added only when a jbzl row exists for etid.
                        obj.Add("zc", xseModel.csqk_zc ? "是" : "否");
                        obj.Add("kh", jbzlModel.kh);
                    }
                }
                // Only detail rows with zt=0 are listed; this filter uses plain single quotes,
                // unlike the grid conditions.
                List<TaskItem> listmx = bSjetzqfzrwzcmx.GetModelFilter(currentOperator.yhid, " and pcid='" + StripQuotes(strPcid) + "' and zt=0");
                if (listmx.Count > 0)
                {
                    // The list is stored as a serialized string property, so the client has to
                    // parse it a second time.
                    obj.Add("rwzcmxList", JsonHelper.SerializeObject(listmx));//查验登记明细
                }
                // A message set earlier, for instance by the permission check, keeps the success
                // code and the data from being set.
                if (string.IsNullOrEmpty(strMsg))
                {
                    strCode = StatusCode._200;
                    strMsg = "数据读取成功";
                    _json.Append(JsonHelper.SerializeObject(obj));
                }
            }
            catch (System.Exception err)
            {

                //写入错误日志
                strMsg = JString.ReplaceAll(err.Message.ToString());
            }
            return JString.CallBackCode(strCode, strMsg, "data", _json.ToString().TrimEnd(','));
        }
        /// <summary>
        /// 弃体列表保存
        /// </summary>
        /// <returns></returns>
        public string zlcyQtrySave()
        {
            try
            {
                if (bLoginCzy.AppCheckOperator(currentOperator, "sj_etzqfz_rwzc", "add", ref strCode, ref strMsg))
                {
                    // listSql collects the detail statements first and the header statement last,
                    // and nothing reaches the database until the loop has converted every value.
                    ArrayList listSql = new ArrayList();
                    // ListRz is passed to the background log task after saving, and that task runs
                    // the list only when it holds statements.
                    ArrayList ListRz = new ArrayList();
                    TaskRecord model = new TaskRecord();
                    TaskItem model2 = new TaskItem();
                    ChildRecord model3 = new ChildRecord();

                    string strPcid = requst["pcid"]; //查验登记id

                    bool isadd = false;
                    // A pcid in the request means edit: the stored record is loaded and only
                    // last_modified is stamped before the form values are copied. If no record
                    // matches, model is null, the write below throws, and the caught message is
                    // returned with no SQL run.
                    if (!string.IsNullOrEmpty(requst["pcid"]))
                    { //修改
                        isadd = false;
                        model = bSjetzqfzrwzc.GetModel(currentOperator.yhid, strPcid);
                        if (model != null)
                        {
                            model.last_modified = DateTime.Now;
                        }
                    }
                    else
                    { //新增
                        isadd = true;
                        model = new TaskRecord();
                        // A new record gets an id from JImportData.GetTableid for the operator's
                        // unit. The detail rows below reuse this pcid as their link, so it must be
                        // set before the loop.
                        model.pcid = JImportData.GetTableid(currentOperator.dwid);
                        model.yhid = currentOperator.yhid;
                        model.etid = null;
                        model.cjczyxm = currentOperator.xm;
                        model.dwid = currentOperator.dwid;
                        model.last_modified = DateTime.Now;
                        model.zt = 0;
                        model.dwid = currentOperator.dwid;
                        model.cjrq = DateTime.Now;
                    }
                    // Copies the form fields onto model in place; the reference it returns is the
                    // same object.
                    zlcyQtryWriteModel(model);//传递model

                    // data must be a JSON array of detail rows. Any other shape makes the cast
                    // fail, and the save stops with that message.
                    string strJSON2 = requst["data"];
                    JArray array = (JArray)JsonConvert.DeserializeObject(strJSON2);
                    //明细
                    foreach (JToken temp in array)
                    {
                        //修改
                        if (!string.IsNullOrEmpty(temp["sjid"].ToString()))
                        {
                            // A non-empty sjid marks an existing detail row to update, and an
                            // empty one adds a new row. If sjid matches no row, GetModel yields
                            // null and that entry is skipped.
                            model2 = bSjetzqfzrwzcmx.GetModel(currentOperator.yhid, temp["sjid"].ToString());
                            if (model2 != null)
                            {
                                // th is always converted. Each z1 to z6 pair of da and df is set
                                // only when its text is non-empty, so a blank keeps the loaded
                                // value. Convert.ToByte accepts only 0 to 255, and a value outside
                                // that range or non-numeric text throws and aborts the whole save.
                                model2.th = Convert.ToByte(temp["th"]);
                                if (!string.IsNullOrEmpty(temp["z1_da"].ToString())) model2.z1_da = Convert.ToByte(temp["z1_da"].ToString());
                                if (!string.IsNullOrEmpty(temp["z1_df"].ToString())) model2.z1_df = Convert.ToByte(temp["z1_df"].ToString());


                                if (!string.IsNullOrEmpty(temp["z2_da"].ToString())) model2.z2_da = Convert.ToByte(temp["z2_da"].ToString());
                                if (!string.IsNullOrEmpty(temp["z2_df"].ToString())) model2.z2_df = Convert.ToByte(temp["z2_df"].ToString());

                                if (!string.IsNullOrEmpty(temp["z3_da"].ToString())) model2.z3_da = Convert.ToByte(temp["z3_da"].ToString());
                                if (!string.IsNullOrEmpty(temp["z3_df"].ToString())) model2.z3_df = Convert.ToByte(temp["z3_df"].ToString());

                                if (!string.IsNullOrEmpty(temp["z4_da"].ToString())) model2.z4_da = Convert.ToByte(temp["z4_da"].ToString());
                                if (!string.IsNullOrEmpty(temp["z4_df"].ToString())) model2.z4_df = Convert.ToByte(temp["z4_df"].ToString());

                                if (!string.IsNullOrEmpty(temp["z5_da"].ToString())) model2.z5_da = Convert.ToByte(temp["z5_da"].ToString());
                                if (!string.IsNullOrEmpty(temp["z5_df"].ToString())) model2.z5_df = Convert.ToByte(temp["z5_df"].ToString());

                                if (!string.IsNullOrEmpty(temp["z6_da"].ToString())) model2.z6_da = Convert.ToByte(temp["z6_da"].ToString());
                                if (!string.IsNullOrEmpty(temp["z6_df"].ToString())) model2.z6_df = Convert.ToByte(temp["z6_df"].ToString());

                                // zt 0 keeps the row visible to the zt=0 detail filters used by
                                // the read methods.
                                model2.zt = 0;
                                listSql.Add(bSjetzqfzrwzcmx.UpdateSql(model2));

                            }
                        }
                        //添加
                        else
                        {
                            model2 = new TaskItem();
                            // Each new row gets its own id from GetTableid and is tied to the
                            // header through model.pcid; its z fields follow the same conversion
                            // rules as the edit path.
                            model2.sjid = JImportData.GetTableid(currentOperator.dwid);
                            model2.yhid = currentOperator.yhid;
                            model2.pcid = model.pcid;
                            model2.dwid = currentOperator.dwid;
                            model2.zt = 0;

                            model2.th = Convert.ToByte(temp["th"]);
                            if (!string.IsNullOrEmpty(temp["z1_da"].ToString())) model2.z1_da = Convert.ToByte(temp["z1_da"].ToString());
                            if (!string.IsNullOrEmpty(temp["z1_df"].ToString())) model2.z1_df = Convert.ToByte(temp["z1_df"].ToString());


                            if (!string.IsNullOrEmpty(temp["z2_da"].ToString())) model2.z2_da = Convert.ToByte(temp["z2_da"].ToString());
                            if (!string.IsNullOrEmpty(temp["z2_df"].ToString())) model2.z2_df = Convert.ToByte(temp["z2_df"].ToString());

                            if (!string.IsNullOrEmpty(temp["z3_da"].ToString())) model2.z3_da = Convert.ToByte(temp["z3_da"].ToString());
                            if (!string.IsNullOrEmpty(temp["z3_df"].ToString())) model2.z3_df = Convert.ToByte(temp["z3_df"].ToString());

                            if (!string.IsNullOrEmpty(temp["z4_da"].ToString())) model2.z4_da = Convert.ToByte(temp["z4_da"].ToString());
                            if (!string.IsNullOrEmpty(temp["z4_df"].ToString())) model2.z4_df = Convert.ToByte(temp["z4_df"].ToString());

                            if (!string.IsNullOrEmpty(temp["z5_da"].ToString())) model2.z5_da = Convert.ToByte(temp["z5_da"].ToString());
                            if (!string.IsNullOrEmpty(temp["z5_df"].ToString())) model2.z5_df = Convert.ToByte(temp["z5_df"].ToString());

                            if (!string.IsNullOrEmpty(temp["z6_da"].ToString())) model2.z6_da = Convert.ToByte(temp["z6_da"].ToString());
                            if (!string.IsNullOrEmpty(temp["z6_df"].ToString())) model2.z6_df = Convert.ToByte(temp["z6_df"].ToString());
                            listSql.Add(bSjetzqfzrwzcmx.AddSql(model2));

                        }

                    }
                    //添加编辑
                    if (isadd)
                    {
                        // The header statement goes in after every detail statement, so it is the
                        // last one in the list.
                        listSql.Add(bSjetzqfzrwzc.AddSql(model));
                    }
                    else
                    {
                        listSql.Add(bSjetzqfzrwzc.UpdateSql(model));
                    }

                    // If strMsg still holds a message, for example one from the permission check,
                    // the request takes the 400 branch without touching the database.
                    if (string.IsNullOrEmpty(strMsg))
                    {
                        // All collected statements go to DbHelper.ExecuteSqlTran in one call, and
                        // any exception it raises is caught by the outer handler and reported
                        // through strMsg.
                        DbHelper.ExecuteSqlTran(listSql);
                        strCode = StatusCode._200;
                        strMsg = "数据保存成功";
                        //判断如果是修改错误日志，则写入操作日志
                        Task t = new Task(() =>
                        {
                            // The log write runs on its own task. Its failures are recorded
                            // through bRzexcption.WriteExcption and never change the result
                            // returned here.
                            try
                            {
                                if (ListRz.Count > 0)
                                {
                                    DbHelper.ExecuteSqlTran(ListRz);
                                }
                            }
                            catch (System.Exception ex)
                            {
                                bRzexcption.WriteExcption("edit", ex, currentOperator);
                            }
                        });
                        // The task is started and not awaited, so the method may return while the
                        // task is still running.
                        t.Start();

                    }
                    else
                    {
                        strCode = StatusCode._400;
                        strMsg = "数据保存失败！";
                    }
                }
            }
            catch (System.Exception err)
            {
                //写入错误日志
                strMsg = JString.ReplaceAll(err.Message.ToString());

            }
            string str1 = JString.CallBackCode(strCode, strMsg, "data", _json.ToString().TrimEnd(','));
            return str1;
        }

        /// <summary>
        /// 弃体列表model
        /// </summary>
        /// <returns></returns>
        public TaskRecord zlcyQtryWriteModel(TaskRecord model)
        {
            // Text fields are always overwritten with whatever requst holds for them, while dates
            // and numbers change only when their value is non-empty, so on edit those keep their
            // stored values.
            model.xm = requst["xm"];
            model.xb = requst["xb"];
            // csrq and rq must be set before nl, yl and sznl, because those three fall back to
            // values derived from both dates.
            if (!string.IsNullOrEmpty(requst["csrq"])) model.csrq = JString.GMTToLocal(requst["csrq"]);
            model.whcd = requst["whcd"];
            model.zy = requst["zy"];
            model.dwmc = requst["dwmc"];
            if (!string.IsNullOrEmpty(requst["rq"])) model.rq = JString.GMTToLocal(requst["rq"]);
            // Without nl, the age in whole years comes from getYears over csrq and rq. yl falls
            // back to getMonths in the same way, and sznl to SZNL. A year count above 255 makes
            // Convert.ToByte throw.
            if (!string.IsNullOrEmpty(requst["nl"])) model.nl = Convert.ToByte(requst["nl"]); else model.nl = Convert.ToByte(ChildBasicBusiness.getYears(model.csrq, model.rq));
            if (!string.IsNullOrEmpty(requst["yl"])) model.yl = Convert.ToByte(requst["yl"]); else model.yl = Convert.ToInt16(ChildBasicBusiness.getMonths(model.csrq, model.rq));
            if (!string.IsNullOrEmpty(requst["sznl"])) model.sznl = requst["sznl"]; else model.sznl = ChildBasicBusiness.SZNL(model.csrq, model.rq);
            model.dl = requst["dl"];
            model.xl = requst["xl"];
            // A numeric pcdw is treated as a unit id: the id goes into pcdwid and the unit name
            // from bDmxtgldwdm fills pcdw. Any other text is stored as the name itself, and pcdwid
            // is left as it was.
            if (!string.IsNullOrEmpty(requst["pcdw"]) && IsNumberic(requst["pcdw"]))
            {
                model.pcdwid = requst["pcdw"];
                model.pcdw = bDmxtgldwdm.GetModel(currentOperator.yhid, requst["pcdw"]).mc;
            }
            else
            {
                model.pcdw = requst["pcdw"];
            }
            // A numeric pcys is looked up through UnitPersonnelBll and only the person's xm is
            // stored; any other text is stored as given.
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
            // zf and zldj are bytes and bfdj is a decimal; non-numeric text throws, and the
            // calling save catches the exception.
            if (!string.IsNullOrEmpty(requst["zf"])) model.zf = Convert.ToByte(requst["zf"]);
            model.iq = requst["iq"];
            if (!string.IsNullOrEmpty(requst["bfdj"])) model.bfdj = Convert.ToDecimal(requst["bfdj"]);
            model.iq = requst["iq"];
            if (!string.IsNullOrEmpty(requst["zldj"])) model.zldj = Convert.ToByte(requst["zldj"]);
            model.zlpj = requst["zlpj"];
            model.bz = requst["bz"];

            // The same instance that was passed in is returned, already modified.
            return model;

        }

        /// <summary>
        /// 弃体列表删除
        /// </summary>
        /// <returns></returns>
        public string zlcyQtryDelete()
        {
            // The response always carries an empty array as data, so only strCode and strMsg tell
            // success from failure.
            try
            {
                if (bLoginCzy.AppCheckOperator(currentOperator, "sj_etzqfz_rwzc", "delete", ref strCode, ref strMsg))
                {
                    strMsg = string.Empty;

                    string strPcid = requst["pcid"];//表单id
                    if (!string.IsNullOrEmpty(strPcid))
                    {
                        // Deletion is soft: zt becomes 1 and the row stays in sj_etzqfz_rwzc, and
                        // this statement leaves its detail rows untouched.
                        TaskRecord model = bSjetzqfzrwzc.GetModel(currentOperator.yhid, strPcid);
                        if (model != null)
                        {
                            // Only records created under the operator's own unit may be deleted.
                            if (model.dwid == currentOperator.dwid)
                            {
                                ArrayList listSql = new ArrayList();
                                model.zt = 1;
                                listSql.Add(bSjetzqfzrwzc.UpdateSql(model));//删除表单
                                // ExecuteSqlTranVal has to return true before ExecuteSqlTran runs
                                // the same list. When it returns false it fills strMsg, and
                                // strCode keeps whatever value it already had.
                                if (DbHelper.ExecuteSqlTranVal(listSql, ref strMsg) == true)
                                {
                                    DbHelper.ExecuteSqlTran(listSql);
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
            catch (System.Exception err)
            {
                //写入错误日志
                strMsg = JString.ReplaceAll(err.Message);
            }
            return JString.CallBackCode(strCode, strMsg, "data", "[]");
        }

        /// <summary>
        /// 备查名单查询
        /// </summary>
        /// <returns></returns>
        public string GetTaskGrid()
        {
            // Paging, dates and filters work as in zlcyJdetGrid, but xm and xb are matched against
            // rwzc columns and no join is made, so records with no linked child appear too.
            try
            {
                if (bLoginCzy.AppCheckOperator(currentOperator, "sj_etzqfz_rwzc", "browse", ref strCode, ref strMsg))
                {
                    strMsg = string.Empty;

                    string strTableName = string.Empty;//数据来源
                    string strFields = string.Empty; //显示字段
                    StringBuilder strCondition = new StringBuilder();//条件
                    strCondition.Clear();
                    if (!string.IsNullOrEmpty(requst["page"]))
                    {
                        _pageCurrent = Convert.ToInt32(requst["page"]);
                    }
                    if (_pageCurrent > 0)
                    {
                        rowStart = (_pageCurrent - 1) * _pageSize + 1;
                        rowEnd = _pageCurrent * _pageSize;

                    }

                    DataSet objTable = new DataSet();
                    if (!string.IsNullOrEmpty(requst["rq"]))
                    {
                        string strKsrq = requst["rq"].Split(',').Length > 0 ? requst["rq"].Split(',')[0] : "";
                        string strJsrq = requst["rq"].Split(',').Length > 1 ? requst["rq"].Split(',')[1] : "";
                        if (!string.IsNullOrEmpty(strKsrq))
                        {
                            strCondition.Append(" and rwzc.rq>=''" + JString.GMTToLocal(strKsrq).ToString("yyyy-MM-dd") + "''");
                        }
                        if (!string.IsNullOrEmpty(strJsrq))
                        {
                            strCondition.Append(" and rwzc.rq<''" + JString.GMTToLocal(strJsrq).AddDays(1).ToString("yyyy-MM-dd") + "''");
                        }
                    }
                    if (!string.IsNullOrEmpty(requst["xm"]))
                    {
                        strCondition.Append(" and rwzc.xm=''" + StripQuotes(requst["xm"]) + "''");
                    }
                    if (!string.IsNullOrEmpty(requst["xb"]))
                    {
                        strCondition.Append(" and rwzc.xb=''" + StripQuotes(requst["xb"]) + "''");
                    }
                    if (!string.IsNullOrEmpty(requst["dl"]))
                    {
                        strCondition.Append(" and rwzc.dl=''" + StripQuotes(requst["dl"]) + "''");
                    }
                    if (!string.IsNullOrEmpty(requst["zlpj"]))
                    {
                        strCondition.Append(" and rwzc.zlpj=''" + StripQuotes(requst["zlpj"]) + "''");
                    }
                    if (!string.IsNullOrEmpty(requst["whcd"]))
                    {
                        strCondition.Append(" and rwzc.whcd=''" + StripQuotes(requst["whcd"]) + "'' ");
                    }
                    if (!string.IsNullOrEmpty(requst["zy"]))
                    {
                        strCondition.Append(" and rwzc.zy=''" + StripQuotes(requst["zy"]) + "'' ");
                    }
                    // Only the task table is read and all of its columns are returned; no zt
                    // condition is added, so rows of every zt value come back.
                    strTableName = DbHelper._ET + ".dbo.sj_etzqfz_rwzc rwzc ";
                    strFields = "* ";

                    objTable = JImportData.JGetDataSet("rwzc.pcid", strTableName, strFields, rowStart, rowEnd, "rq", "desc", strCondition.ToString());
                    objTable.Dispose();
                    _json.Append(JString.DataTableToDataGrid(objTable.Tables[0], 0, objTable.Tables[0].Rows.Count));
                    strCode = StatusCode._200;
                    strMsg = "数据获取成功";
                }
            }
            catch (System.Exception err)
            {
                //写入错误日志
                strMsg = JString.ReplaceAll(err.Message);
            }
            return JString.CallBackCode(strCode, strMsg, "data", _json.ToString().TrimEnd(','));
        }
        /// <summary>
        /// 备查名单获取
        /// </summary>
        /// <returns></returns>
        public string zlcyQtryRead()
        {
            // Returns the task record and its zt=0 detail rows without child data, since records
            // saved by zlcyQtrySave carry their own xm, xb and csrq.
            JObject obj = new JObject();
            try
            {
                if (!bLoginCzy.AppCheckOperator(currentOperator, "sj_etzqfz_rwzc", "browse", ref strCode, ref strMsg))
                {
                    return JString.CallBackCode(strCode, strMsg, "data", _json.ToString().TrimEnd(','));
                }
                string strPcid = requst["pcid"];
                TaskRecord model = new TaskRecord();
                model = bSjetzqfzrwzc.GetModel(currentOperator.yhid, strPcid);
                if (model != null)
                {
                    obj.Merge(JObject.Parse(JsonHelper.SerializeObject(model)));
                }
                // Details are matched by pcid alone. An empty result adds no rwzcmxList property,
                // so the client must treat that property as optional.
                List<TaskItem> listmx = bSjetzqfzrwzcmx.GetModelFilter(currentOperator.yhid, " and pcid='" + StripQuotes(strPcid) + "' and zt=0");
                if (listmx.Count > 0)
                {
                    obj.Add("rwzcmxList", JsonHelper.SerializeObject(listmx));//查验登记明细
                }
                if (string.IsNullOrEmpty(strMsg))
                {
                    strCode = StatusCode._200;
                    strMsg = "数据读取成功";
                    _json.Append(JsonHelper.SerializeObject(obj));
                }
            }
            catch (System.Exception err)
            {

                //写入错误日志
                strMsg = JString.ReplaceAll(err.Message.ToString());
            }
            return JString.CallBackCode(strCode, strMsg, "data", _json.ToString().TrimEnd(','));
        }
        /// <summary>
        /// 体检人员体测查验记录保存
        /// </summary>
        public string SaveYearlyList()
        {
            // Checks a separate right, on sj_etzqfz_zlcy_etznfz, and saves a single YearlyRecord
            // with no detail rows, following the same collect-then-execute order as zlcyQtrySave.
            try
            {
                if (bLoginCzy.AppCheckOperator(currentOperator, "sj_etzqfz_zlcy_etznfz", "add", ref strCode, ref strMsg))
                {

                    ArrayList listSql = new ArrayList();
                    ArrayList ListRz = new ArrayList();
                    YearlyRecord model = new YearlyRecord();
                    ChildRecord xseModel = new ChildRecord();

                    string strPcid = requst["pcid"];
                    string strEtid = requst["etid"];
                    // The child record for etid is loaded before the branch and is passed to
                    // znfzlbWriteModel on both the add and the edit path.
                    xseModel = ChildInfoBusiness.GetModel(currentOperator.yhid, strEtid);
                    bool isadd = false;
                    if (!string.IsNullOrEmpty(requst["pcid"]))
                    {
                        //修改
                        isadd = false;
                        // On edit, gxczyxm and gxrq record who made the update and when, in
                        // addition to last_modified.
                        model = bSjetzqfzzlcyetznfz.GetModel(currentOperator.yhid, strPcid);
                        if (model != null)
                        {
                            model.last_modified = DateTime.Now;
                            model.gxczyxm = currentOperator.xm;
                            model.gxrq = DateTime.Now;
                        }
                    }
                    else
                    {
                        //新增
                        isadd = true;
                        model = new YearlyRecord();
                        model.pcid = JImportData.GetTableid(currentOperator.dwid);
                        model.yhid = currentOperator.yhid;
                        // A new yearly record takes etid from the request, unlike a new task
                        // record in zlcyQtrySave, whose etid is set to null.
                        model.etid = requst["etid"];
                        model.cjczyxm = currentOperator.xm;
                        model.dwid = currentOperator.dwid;
                        model.last_modified = DateTime.Now;
                        model.zt = 0;
                        model.dwid = currentOperator.dwid;
                        model.cjrq = DateTime.Now;


                    }

                    //赋值
                    znfzlbWriteModel(model, xseModel);
                    //添加编辑
                    if (isadd)
                    {
                        listSql.Add(bSjetzqfzzlcyetznfz.AddSql(model));
                    }
                    else
                    {
                        listSql.Add(bSjetzqfzzlcyetznfz.UpdateSql(model));
                    }

                    // A leftover message, such as one from the permission check, sends the request
                    // down the 400 branch without any statement being run.
                    if (string.IsNullOrEmpty(strMsg))
                    {
                        DbHelper.ExecuteSqlTran(listSql);
                        strCode = StatusCode._200;
                        strMsg = "数据保存成功";
                        //判断如果是修改错误日志，则写入操作日志
                        Task t = new Task(() =>
                        {
                            // ListRz holds no statements at this point unless code added above
                            // fills it, so this task normally does nothing.
                            try
                            {
                                if (ListRz.Count > 0)
                                {
                                    DbHelper.ExecuteSqlTran(ListRz);
                                }
                            }
                            catch (System.Exception ex)
                            {
                                bRzexcption.WriteExcption("edit", ex, currentOperator);
                            }
                        });
                        t.Start();

                    }
                    else
                    {
                        strCode = StatusCode._400;
                        strMsg = "数据保存失败！";
                    }
                }
            }
            catch (System.Exception err)
            {
                //写入错误日志
                strMsg = JString.ReplaceAll(err.Message.ToString());

            }
            string str1 = JString.CallBackCode(strCode, strMsg, "data", _json.ToString().TrimEnd(','));
            return str1;
        }

    }
}
