/*
 * Handles saving, soft-deleting and searching sj_xsesc_sfdj records, closing sj_xsesc_yxeza cases,
 * and paged searches over three database views. Each public method reads its input from requst and
 * checks the operator's permission through bLoginCzy.AppCheckOperator. Validation problems go into
 * the shared strMsg, and the write methods touch the database only while strMsg stays empty.
 * Writes are collected as SQL statements and run in one transaction by DbHelper.ExecuteSqlTran,
 * and the matching log statements run afterwards on a background task. Searches build a WHERE
 * fragment and pass it to JImportData.JGetDataSet with page bounds and a checked sort, and each
 * public method ends by handing strCode, strMsg and _json to JString.CallBackCode.
 */
using eroStandComm;
using JDBGeneral;
using JGeneral;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Data;
using System.Data.SqlClient;
using System.Text;
using System.Text.RegularExpressions;
using System.Web;
using System.Web.SessionState;
using System.Data.OleDb;
using BusinessLogic;
using AppInterFace;
using System.Threading.Tasks;
using DataModels;

namespace AppEtbj
{
    public partial class sj_etbj_xsesc : XsescInterFace
    {
        #region 阳性儿随访记录

        //随访记录回执
        public string yxeSfjlSaveCallBack()
        {
            // Any exception thrown below is caught at the end of the method. Its message becomes
            // strMsg, and a response is still built from whatever strCode holds at that point.
            try
            {
                // The method runs in add mode when no sfid is sent and in edit mode otherwise. In
                // edit mode, oldSfysid keeps the visitor stored before this request.
                bool isAdd = false;
                string oldSfysid = null;

                string sfid = requst["sfid"];
                string zaid = requst["zaid"];
                string lx = requst["lx"];
                
                // A missing zaid sets a message but does not stop the method. The message blocks
                // the final write only if no later assignment to strMsg replaces it.
                if (string.IsNullOrEmpty(zaid))
                {
                    strMsg = "没有找到该儿童的专案信息;";
                }
                if (string.IsNullOrEmpty(sfid))
                {
                    isAdd = true;
                }
                // list collects the data statements that run together in one transaction. ListRz
                // collects log statements that run later on a separate task.
                ArrayList list = new ArrayList();
                ArrayList ListRz = new ArrayList();
               
                sj_xsesc_sfdj model = new sj_xsesc_sfdj();

               
                sj_xsesc_cxk cxk = new sj_xsesc_cxk();
                sj_xsesc_yxeza modelsfja = new sj_xsesc_yxeza();//专案表

                // The permission operation is derived from isAdd, so adding and editing are
                // checked against different rights on sj_xsesc_yxeza.
                string czfs = JString.boolToCzfs(isAdd);
                //查询请求的数据对象类别是否存在
                if (bLoginCzy.AppCheckOperator(currentOperator, "sj_xsesc_yxeza", czfs, ref strCode, ref strMsg))
                {
                    if (isAdd)
                    {
                        // A new record gets a fresh id from GetTableid for the operator's dwid. It
                        // is linked to the case through xkid = zaid.
                        model = new sj_xsesc_sfdj();
                        model.yhid = currentOperator.yhid;
                        model.sfid = JDBGeneral.JImportData.GetTableid(currentOperator.dwid);
                        model.xkid = zaid;
                    }
                    else
                    {
                        // The stored record is loaded first so that any field the request does not
                        // send keeps its saved value. sfysid is copied before the request
                        // overwrites it on the next lines.
                        model = bSjxsescsfdj.GetModel(currentOperator.yhid, sfid);
                        oldSfysid = model.sfysid;
                    }
                    model.sflx = requst["sflx"];   //随访类别
                    model.sffs = requst["sffs"];   //随访方式
                    model.sfqk = requst["sfqk"];   //随访情况
                    model.sfsm = requst["sfsm"];   //随访说明
                    model.bzsm = requst["bzsm"];   //备注说明

                    // When the request names a unit, its name comes from the code lookup.
                    // Otherwise both the unit name and the unit id default to the operator's own
                    // unit.
                    if (!string.IsNullOrEmpty(requst["sfyyid"]))
                    {
                        model.sfyy = bDmxtgldwdm.GetModel(currentOperator.yhid, requst["sfyyid"]).mc;
                        model.sfyyid = requst["sfyyid"];
                    }
                    else
                    {
                        model.sfyy = currentOperator.dwmc;
                        model.sfyyid = currentOperator.dwid;
                    }
                    // The default applies only when the key is absent (null). An empty value stays
                    // empty, takes the else branch below and is then rejected by the visitor
                    // check.
                    model.sfysid = requst["sfysid"] == null ? currentOperator.ryid : Convert.ToString(requst["sfysid"]);//随访人员
                    if (!string.IsNullOrEmpty(model.sfysid))
                    {
                        // If the looked-up person has no name, the operator's name is used
                        // instead. The lookup is made twice with the same arguments.
                        model.sfys = UnitPersonnelBll.GetModel(currentOperator.yhid, model.sfysid).xm == null ? currentOperator.xm : UnitPersonnelBll.GetModel(currentOperator.yhid, model.sfysid).xm;
                    }
                    else
                    {
                        model.sfys = currentOperator.xm;
                    }
                    // An absent date keeps the current value. For a new record that is the model's
                    // initial value, which the DefaultValueForNullDate check below can then
                    // reject.
                    model.sfrq = requst["sfrq"] == null ? model.sfrq : JString.GMTToLocal(requst["sfrq"]);
                    model.yyrq = requst["yyrq"] == null ? model.yyrq : JString.GMTToLocal(requst["yyrq"]);

                    if (isAdd)
                    {
                        // dwid is set only on add. On edit the stored unit is kept, and the unit
                        // ownership check further down compares against it.
                        model.dwid = currentOperator.dwid;
                    }
                    model.last_modified = System.DateTime.Now;
                    // zt = 0 marks a live record. yxeSfjlDelete sets it to 1 instead of removing
                    // the row.
                    model.zt = 0;//记录表的状态

                    //专案表
                    modelsfja = bSjxsescyxeza.GetModel(currentOperator.yhid, zaid);
                    // The case update is queued before validation runs. It is executed only
                    // together with the record in the final transaction, so a rejected request
                    // changes neither.
                    if (modelsfja != null)
                    {
                        // Only the exact value "是" sets fc to true. Any other value, including an
                        // absent key, sets it to false, so every save rewrites this flag.
                        if (requst["sffc"] == "是")
                        {
                            modelsfja.fc = true;
                        }
                        else
                        {
                            modelsfja.fc = false;
                        }
                        modelsfja.fc_fcsj = requst["fc_fcsj"] == null ? modelsfja.fc_fcsj : JString.GMTToLocal(requst["fc_fcsj"]);
                        // The unit name is assigned directly, so an absent key stores null. The
                        // date above, by contrast, keeps its old value when its key is absent.
                        modelsfja.fc_fcdwmc = requst["fc_fcdwmc"];

                        if (requst["sfzl"] == "是")
                        {
                            modelsfja.zl = true;
                        }
                        else
                        {
                            modelsfja.zl = false;
                        }
                        modelsfja.zl_kssj = requst["zl_kssj"] == null ? modelsfja.zl_kssj : JString.GMTToLocal(requst["zl_kssj"]);
                        modelsfja.zl_dwmc = requst["zl_dwmc"];

                        list.Add(bSjxsescyxeza.UpdateSql(modelsfja));
                    }

                    // Each check simply overwrites strMsg, so when several fail, only the last
                    // failing one is reported. The ownership and duplicate checks further down
                    // override all of these.
                    if (string.IsNullOrEmpty(model.sfyyid))
                    {
                        strMsg = "随访机构不能为空;";
                    }
                    if (string.IsNullOrEmpty(model.sfysid))
                    {
                        strMsg = "随访人不能为空";
                    }
                    if (model.sfrq == DefaultValue.DefaultValueForNullDate)
                    {
                        strMsg = "随访日期不能为空";
                    }
                    if (string.IsNullOrEmpty(model.sflx))
                    {
                        strMsg = "随访类型不能为空";
                    }
                    if (string.IsNullOrEmpty(model.sffs))
                    {
                        strMsg = "随访方式不能为空";
                    }
                    if (string.IsNullOrEmpty(model.sfqk))
                    {
                        strMsg = "随访情况不能为空";
                    }
                    // The request is rejected when sfrq is now or later. A date parsed to midnight
                    // of today is earlier than Now and passes, while any later day fails.
                    if (DateTime.Compare(DateTime.Now, model.sfrq) <= 0)
                    {
                        strMsg = "检查日期不能大于当前日期!";
                    }

                    // An edit is accepted only from the same unit and the same person recorded as
                    // visitor. The visitor stored on the record before this request is used for
                    // the comparison.
                    if (!isAdd)//修改状态
                    {
                        if (currentOperator.dwid != model.dwid)
                        {
                            strMsg = "非本单位数据不能修改！";
                        }
                        if (currentOperator.ryid != oldSfysid)
                        {
                            strMsg = "非当前操作员录入数据不能更改！";
                        }
                    }
                    else
                    {
                        // Runs on add only. It looks for a record of the same case (xkid) and the
                        // same sflx on the same calendar day, comparing the first 10 characters of
                        // style-120 text, which is yyyy-mm-dd. SqlText doubles the quotes because
                        // this filter is a single-level literal.
                        List<sj_xsesc_sfdj> sfdjList = bSjxsescsfdj.GetModelFilter(currentOperator.yhid, "  and convert(varchar(10),sfrq,120)= convert(varchar(10),'" + model.sfrq.ToString("yyyy-MM-dd") + "',120)" + " and xkid='" + SqlText(model.xkid) + "' and sflx='" + SqlText(model.sflx) + "'");
                        if (sfdjList.Count > 0)
                        {
                            strMsg = "该日已有相同随访记录的类型存在 !";
                        }
                    }
                    
                    // Nothing is written unless every check above left strMsg empty.
                    if (string.IsNullOrEmpty(strMsg))
                    {
                        if (isAdd)
                        {
                            list.Add(bSjxsescsfdj.AddSql(model));
                            ListRz.Add(bRzsjxsescsfdj.WrieteRzSql(model, currentOperator, "add", "阳性儿随访登记新增"));
                        }
                        else
                        {
                            list.Add(bSjxsescsfdj.UpdateSql(model));
                            ListRz.Add(bRzsjxsescsfdj.WrieteRzSql(model, currentOperator, "edit", "阳性儿随访登记修改"));
                        }
                        // The data transaction runs synchronously, so success is reported only
                        // after it returns. If it throws, the catch replaces strMsg and strCode is
                        // not set to 200.
                        DbHelper.ExecuteSqlTran(list);
                        strCode = StatusCode._200;
                        strMsg = "数据提交成功";
                        _json.Append(JsonHelper.SerializeObject(model));
                        list = new ArrayList();
                        // The log statements run on a started Task that the method does not wait
                        // for. A log failure never changes the response and is only written
                        // through WriteExcption under the name "sfdjSaveCallBack".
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
                                bRzexcption.WriteExcption("sfdjSaveCallBack", ex, currentOperator);//写入错误日志
                            }
                        });
                        task.Start();

                    }

                }

            }
            catch (Exception ex)
            {
                // ReplaceAll is applied to the exception text before it is returned as the
                // message.
                strMsg = JString.ReplaceAll(ex.Message.ToString());
            }
            // The data part is _json with any trailing commas removed.
            string kbci = JString.CallBackCode(strCode, strMsg, "data", _json.ToString().TrimEnd(new char[] { ',' }));
            return kbci;
        }

        //随访删除
        public string yxeSfjlDelete()
        {
            // This method has no try block, so an exception from the lookup or the transaction
            // leaves the method instead of becoming strMsg.
            ArrayList list = new ArrayList();
            ArrayList ListRz = new ArrayList();
            string sfid = requst["sfid"];
            if (string.IsNullOrEmpty(sfid))
            {
                strMsg = "没有找到对应的随访记录";
            }
            else
            {
                // The permission is checked only when a sfid was sent.
                if (bLoginCzy.AppCheckOperator(currentOperator, "sj_xsesc_yxeza", "delete", ref strCode, ref strMsg))
                {
                    // The record is loaded again by requst["sfid"], which is the same value as
                    // sfid above.
                    sj_xsesc_sfdj deleModel = bSjxsescsfdj.GetModel(currentOperator.yhid, requst["sfid"]);
                    if (deleModel != null)
                    {
                        // Unit ownership is checked before person ownership. Because of the
                        // else-if, only the first mismatch is reported and nothing is queued.
                        if (deleModel.dwid != currentOperator.dwid)
                        {
                            strMsg = "非本单位数据不能删除";
                        }
                        else if (deleModel.sfysid != currentOperator.ryid)
                        {
                            strMsg = "非当前操作员录入数据不能删除";
                        }
                        else
                        {
                            // The log statement is built before zt and last_modified are changed
                            // on the same model object.
                            ListRz.Add(bRzsjxsescsfdj.WrieteRzSql(deleModel, currentOperator, "delete ", "阳性儿随访记录删除"));
                            // The delete is a soft delete. zt becomes 1 and the row is updated,
                            // not removed.
                            deleModel.zt = 1;
                            deleModel.last_modified = System.DateTime.Now;
                            list.Add(bSjxsescsfdj.UpdateSql(deleModel));
                        }
                        // The transaction runs only when both ownership checks passed. A not-found
                        // record sets strMsg in the else branch further down instead.
                        if (string.IsNullOrEmpty(strMsg))
                        {
                            DbHelper.ExecuteSqlTran(list);
                            strCode = StatusCode._200;
                            strMsg = "数据删除成功";
                            // As in the save, the log statements run on a started Task. Failures
                            // are written under the name "delete".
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
                                    bRzexcption.WriteExcption("delete", ex, currentOperator); //写入错误日志
                                }
                            });
                            task.Start();
                        }
                    }
                    else
                    {
                        strMsg = "没有找到对应的随访记录";
                    }
                }
            }

            // Nothing is appended to _json in this method, so the data part carries whatever the
            // buffer already holds.
            return JString.CallBackCode(strCode, strMsg, "data", _json.ToString().TrimEnd(new char[] { ',' }));
        }

        //阳性儿专案结案
        public string CloseCase()
        {
            try
            {
                // Closing a case needs the edit right on sj_xsesc_yxeza. Without it none of the
                // steps below run.
                if (bLoginCzy.AppCheckOperator(currentOperator, "sj_xsesc_yxeza", "edit", ref strCode, ref strMsg))
                {
                    ArrayList list = new ArrayList();
                    ArrayList ListRz = new ArrayList();
                    sj_xsesc_yxeza model = new sj_xsesc_yxeza();
                    string zaid = requst["zaid"];
                    if (string.IsNullOrEmpty(zaid))
                    {
                        strMsg = "没有找到对应的阳性专案儿";
                    }
                    else
                    {
                        model = bSjxsescyxeza.GetModel(currentOperator.yhid, zaid);
                        if (model != null)
                        {
                            // A case that is already closed (ja true) is rejected, so closing can
                            // happen only once.
                            if (model.ja)
                            {
                                strMsg = "该数据已结案，不能操作!";
                            }
                            else
                            {
                                model.ja = true;//是否结案
                                model.ja_yy = requst["ja_yy"];//结案原因
                                // ja_dwid is stored as sent. When it is empty, only ja_dwmc is
                                // filled, with the operator's unit name, and ja_dwid stays empty.
                                model.ja_dwid = requst["ja_dwid"];

                                if (!string.IsNullOrEmpty(model.ja_dwid))
                                {
                                    model.ja_dwmc = bDmxtgldwdm.GetModel(currentOperator.yhid, model.ja_dwid).mc;
                                }
                                else
                                {
                                    model.ja_dwmc = currentOperator.dwmc;
                                }

                                // As with the unit, an empty ja_ysid leaves the id empty and fills
                                // only the name from the operator. A given id takes the name
                                // straight from the lookup with no null fallback.
                                model.ja_ysid = requst["ja_ysid"];
                                if (!string.IsNullOrEmpty(model.ja_ysid))
                                {
                                    model.ja_ys = UnitPersonnelBll.GetModel(currentOperator.yhid, model.ja_ysid).xm;
                                }
                                else
                                {
                                    model.ja_ys = currentOperator.xm;
                                }

                                // An absent ja_sj keeps the value already stored on the case.
                                model.ja_sj = requst["ja_sj"] == null ? model.ja_sj : JString.GMTToLocal(requst["ja_sj"]);//结案时间
                            }
                        }
                        else
                        {
                            strMsg = "没有找到对应的阳性专案儿";
                        }
                    }
                    // strMsg is empty here only when zaid was given, the case exists and it was
                    // still open, so model is always the loaded case when this block runs.
                    if (string.IsNullOrEmpty(strMsg))
                    {

                        list.Add(bSjxsescyxeza.UpdateSql(model));

                        // The log entry is written with the operation "add" even though the case
                        // is updated.
                        ListRz.Add(bRzsjxsescyxeza.WrieteRzSql(model, currentOperator, "add", "阳性儿专案结案"));

                        DbHelper.ExecuteSqlTran(list);
                        strCode = StatusCode._200;
                        strMsg = "数据提交成功";
                        _json.Append(JGeneral.JsonHelper.SerializeObject(model));
                        list = new ArrayList();
                        // The log statements run on a started Task. Failures are written under the
                        // name "yxezaJaCallBack".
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
                                bRzexcption.WriteExcption("yxezaJaCallBack", ex, currentOperator);//写入错误日志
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
            string a = JString.CallBackCode(strCode, strMsg, "data", _json.ToString().TrimEnd(new char[] { ',' }));
            return a;
        }

        #endregion

        #region 阳性儿筛查卡

        //阳性儿筛查卡查询
        public string cxkSearch()
        {
            try
            {
                // Search rights are checked on sj_xsesc_cxk here, while the other searches check
                // sj_xsesc_yxeza.
                if (bLoginCzy.AppCheckOperator(currentOperator, "sj_xsesc_cxk", "browse", ref strCode, ref strMsg))
                {
                    string strWhere = string.Empty;
                    string strFrom = string.Empty;
                    DataSet ds = new DataSet();
                    // The default sort is sybh ascending. keyField is the key column handed to
                    // JGetDataSet.
                    string sortOrder = "asc";
                    string sortName = "sybh";

                    string keyField = "xkid";
                    DataSet da = new DataSet();

                    // Convert.ToInt32 throws on non-numeric text, and the catch then turns that
                    // into strMsg. _pageCurrent, _pageSize, rowStart and rowEnd are fields set
                    // outside this method when not given here.
                    if (!string.IsNullOrEmpty(requst["page"]))
                    {
                        _pageCurrent = Convert.ToInt32(requst["page"]);
                    }
                    // A page size below 1 becomes 1500. Sort values are read only when pageSize is
                    // sent, and sortName only when sortOrder is also sent.
                    if (!string.IsNullOrEmpty(requst["pageSize"]))
                    {
                        _pageSize = Convert.ToInt32(requst["pageSize"]);
                        if (_pageSize < 1)
                        {
                            _pageSize = 1500;
                        }
                        if (!string.IsNullOrEmpty(requst["sortOrder"]))
                        {
                            sortOrder = SafeSortOrder(requst["sortOrder"], sortOrder);
                            sortName = SafeSortName(requst["sortName"], sortName);
                        }
                    }

                    // For example, page 3 with a page size of 20 gives rows 41 to 60. A page of 0
                    // or less leaves rowStart and rowEnd as they were.
                    if (_pageCurrent > 0)
                    {
                        rowStart = (_pageCurrent - 1) * _pageSize + 1;
                        rowEnd = _pageCurrent * _pageSize;
                    }
                    StringBuilder sqlWhere = new StringBuilder();
                    StringBuilder strsqlWhere = new StringBuilder();
                    // cxsj holds "start,end", and either part may be empty to leave that side
                    // open. Each literal is written with doubled quotes because the whole fragment
                    // is placed inside another SQL string literal.
                    if (!string.IsNullOrEmpty(requst["cxsj"]))
                    {
                        string cxj = requst["cxsj"].Split(',').Length > 0 ? requst["cxsj"].Split(',')[0] : "";
                        string cxj2 = requst["cxsj"].Split(',').Length > 1 ? requst["cxsj"].Split(',')[1] : "";
                        if (!string.IsNullOrEmpty(cxj))
                        {
                            // For operators whose dqid contains 1509, the range is applied to sybh
                            // instead of cxsj. The date becomes yyyyMMdd, Substring(2) drops the
                            // first two digits to give yyMMdd, and "001" is appended to form a
                            // string lower bound.
                            if (currentOperator.dqid.Contains("1509"))
                            {
                                string xx = JGeneral.JString.GMTToLocal(cxj).ToString("yyyy-MM-dd").Replace("-", "");
                                sqlWhere.Append(" and sybh >= ''" + xx.Substring(2) + "001''");
                            }
                            else
                            {
                                sqlWhere.Append(" and cxsj>=''" + JGeneral.JString.GMTToLocal(cxj).ToString("yyyy-MM-dd") + "''");
                            }
                        }
                        if (!string.IsNullOrEmpty(cxj2))
                        {
                            if (currentOperator.dqid.Contains("1509"))
                            {
                                // The upper bound is the day after the end date with 000 appended,
                                // compared with "<". It therefore covers every sample number of
                                // the end date itself, and nothing of the next day's range.
                                string xx = JGeneral.JString.GMTToLocal(cxj2).AddDays(1).ToString("yyyy-MM-dd").Replace("-", "");
                                sqlWhere.Append(" and sybh < ''" + xx.Substring(2) + "000''");
                            }
                            else
                            {
                                // The end date is exclusive of the next day, so the whole end day
                                // is included whatever the time of the stored cxsj.
                                sqlWhere.Append(" and cxsj<''" + JGeneral.JString.GMTToLocal(cxj2).AddDays(1).ToString("yyyy-MM-dd") + "''");
                            }
                        }
                    }
                    if (!string.IsNullOrEmpty(requst["xklx"]))
                    {
                        // NestedSqlText turns each quote into four, which matches the doubled
                        // quotes around every value in this fragment.
                        sqlWhere.Append(" and xklx =''" + NestedSqlText(requst["xklx"]) + "'' ");
                    }

                    if (!string.IsNullOrEmpty(requst["cxdwid"]))
                    {
                        sqlWhere.Append(" and cxdwid =''" + NestedSqlText(requst["cxdwid"]) + "'' ");
                    }

                    if (!string.IsNullOrEmpty(requst["xm"]))
                    {
                        sqlWhere.Append(" and xm like ''%" + NestedSqlText(requst["xm"]) + "%'' ");
                    }

                    if (!string.IsNullOrEmpty(requst["pku_jg"]))
                    {
                        sqlWhere.Append(" and pku_jg =''" + NestedSqlText(requst["pku_jg"]) + "'' ");
                    }

                    if (!string.IsNullOrEmpty(requst["ch_jg"]))
                    {
                        sqlWhere.Append(" and ch_jg =''" + NestedSqlText(requst["ch_jg"]) + "'' ");
                    }

                    if (!string.IsNullOrEmpty(requst["g6pd_jg"]))
                    {
                        sqlWhere.Append(" and g6pd_jg =''" + NestedSqlText(requst["g6pd_jg"]) + "'' ");
                    }
                    if (!string.IsNullOrEmpty(requst["cah_jg"]))
                    {
                        sqlWhere.Append(" and cah_jg =''" + NestedSqlText(requst["cah_jg"]) + "'' ");
                    }

                    // Results are always limited to the operator's own unit (dwid).
                    sqlWhere.Append(" and dwid=''" + NestedSqlText(currentOperator.dwid) + "'' ");

                    //儿童居住地（户籍所在地、常住点所在地）
                    string cxdqid = BusinessLogic.RegionBusiness.GetDqid(requst["cx_dqid"]);
                    // When the region lookup finds a record, its dqid replaces the parsed one. The
                    // filter is a prefix match on jtzz_dqid, so a region also matches every id
                    // that starts with it, and an empty id leaves only "%".
                    AdminRegion modelXzDqVal = BusinessLogic.RegionBusiness.GetModel(currentOperator.yhid, cxdqid);
                    if (modelXzDqVal != null)
                    {
                        cxdqid = modelXzDqVal.dqid;
                    }
                    sqlWhere.Append(" and jtzz_dqid like  ''" + NestedSqlText(cxdqid) + "%'' ");

                    // The search runs against the view vw_sj_xsesc_cxkcx in the database named by
                    // DbHelper._FN. All of the view's columns are selected.
                    strFrom = "    " + DbHelper._FN + ".dbo.vw_sj_xsesc_cxkcx  ";
                    strWhere = "  * ";
                    da = JImportData.JGetDataSet(keyField, strFrom, strWhere, rowStart, rowEnd, sortName, sortOrder, sqlWhere.ToString());
                    da.Dispose();
                    // The DataSet is turned into grid JSON by DataSetToDataGrid and appended to
                    // the shared _json buffer.
                    _json.Append(JString.DataSetToDataGrid(da));
                    strCode = StatusCode._200;
                    strMsg = "数据获取成功";
                }
            }
            catch (Exception ex)
            {
                strMsg = JString.ReplaceAll(ex.Message.ToString());
            }
            string kbci = JString.CallBackCode(strCode, strMsg, "data", _json.ToString().TrimEnd(new char[] { ',' }));
            return kbci;
        }
        #endregion


        #region 阳性儿专案

        //阳性儿专案查询

        public string yxeSearch()
        {
            try
            {
                if (bLoginCzy.AppCheckOperator(currentOperator, "sj_xsesc_yxeza", "browse", ref strCode, ref strMsg))
                {
                    string strWhere = string.Empty;
                    string strFrom = string.Empty;
                    DataSet ds = new DataSet();
                    // This search sorts by jdrq descending by default and is keyed on zaid. Paging
                    // follows the same rules as cxkSearch.
                    string sortOrder = "desc";
                    string sortName = "jdrq";

                    string keyField = "zaid";
                    DataSet da = new DataSet();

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
                            sortOrder = SafeSortOrder(requst["sortOrder"], sortOrder);
                            sortName = SafeSortName(requst["sortName"], sortName);
                        }
                    }

                    if (_pageCurrent > 0)
                    {
                        rowStart = (_pageCurrent - 1) * _pageSize + 1;
                        rowEnd = _pageCurrent * _pageSize;
                    }
                    StringBuilder sqlWhere = new StringBuilder();
                    StringBuilder strsqlWhere = new StringBuilder();

                    string dqlx = requst["dqlx"];
                    // dqid is escaped before the switch and is not checked for empty, so an empty
                    // id turns each chosen pattern into "%".
                    string dqid = NestedSqlText(BusinessLogic.RegionBusiness.GetDqid(requst["dqid"]));
                    // "jtzz" and "cxdz" filter on one address region, "and" requires both to match
                    // the prefix and "or" either one. Any other dqlx adds no region filter.
                    switch (dqlx)
                    {
                        case "jtzz":
                            sqlWhere.Append(" and jtzz_dqid like ''" + dqid + "%'' ");
                            break;
                        case "cxdz":
                            sqlWhere.Append(" and cxdz_dqid like ''" + dqid + "%'' ");
                            break;
                        case "and":
                            sqlWhere.Append(" and cxdz_dqid like ''" + dqid + "%''  and jtzz_dqid like ''" + dqid + "%'' ");
                            break;
                        case "or":
                            sqlWhere.Append(" and (cxdz_dqid like ''" + dqid + "%'' or jtzz_dqid like ''" + dqid + "%'') ");
                            break;
                    }

                    string jglx = requst["jglx"];
                    string dwid = NestedSqlText(requst["dwid"]);
                    // jglx picks which unit column must equal dwid. Any other value adds no unit
                    // filter, and no filter on the operator's own unit is added in this method.
                    switch (jglx)
                    {
                        case "cxdwid":
                            sqlWhere.Append(" and cxdwid = ''" + dwid + "'' ");
                            break;
                        case "jddwid":
                            sqlWhere.Append(" and jddwid = ''" + dwid + "'' ");
                            break;
                    }

                    // Date ranges use the same "start,end" form as in cxkSearch, with an exclusive
                    // next-day upper bound.
                    if (!string.IsNullOrEmpty(requst["cxsj"]))
                    {
                        string cxj = requst["cxsj"].Split(',').Length > 0 ? requst["cxsj"].Split(',')[0] : "";
                        string cxj2 = requst["cxsj"].Split(',').Length > 1 ? requst["cxsj"].Split(',')[1] : "";
                        if (!string.IsNullOrEmpty(cxj))
                        {
                            sqlWhere.Append(" and cxsj>=''" + JGeneral.JString.GMTToLocal(cxj).ToString("yyyy-MM-dd") + "''");
                        }
                        if (!string.IsNullOrEmpty(cxj2))
                        {
                            sqlWhere.Append(" and cxsj<''" + JGeneral.JString.GMTToLocal(cxj2).AddDays(1).ToString("yyyy-MM-dd") + "''");
                        }
                    }

                    if (!string.IsNullOrEmpty(requst["jdrq"]))
                    {
                        string cxj = requst["jdrq"].Split(',').Length > 0 ? requst["jdrq"].Split(',')[0] : "";
                        string cxj2 = requst["jdrq"].Split(',').Length > 1 ? requst["jdrq"].Split(',')[1] : "";
                        if (!string.IsNullOrEmpty(cxj))
                        {
                            sqlWhere.Append(" and jdrq>=''" + JGeneral.JString.GMTToLocal(cxj).ToString("yyyy-MM-dd") + "''");
                        }
                        if (!string.IsNullOrEmpty(cxj2))
                        {
                            sqlWhere.Append(" and jdrq<''" + JGeneral.JString.GMTToLocal(cxj2).AddDays(1).ToString("yyyy-MM-dd") + "''");
                        }
                    }
                    if (!string.IsNullOrEmpty(requst["fcqk"]))
                    {
                        sqlWhere.Append(" and fcqk =''" + NestedSqlText(requst["fcqk"]) + "'' ");
                    }

                    if (!string.IsNullOrEmpty(requst["xm"]))
                    {
                        sqlWhere.Append(" and xm like ''%" + NestedSqlText(requst["xm"]) + "%'' ");
                    }

                    if (!string.IsNullOrEmpty(requst["pku_jg"]))
                    {
                        sqlWhere.Append(" and pku_jg =''" + NestedSqlText(requst["pku_jg"]) + "'' ");
                    }

                    if (!string.IsNullOrEmpty(requst["ch_jg"]))
                    {
                        sqlWhere.Append(" and ch_jg =''" + NestedSqlText(requst["ch_jg"]) + "'' ");
                    }

                    if (!string.IsNullOrEmpty(requst["g6pd_jg"]))
                    {
                        sqlWhere.Append(" and g6pd_jg =''" + NestedSqlText(requst["g6pd_jg"]) + "'' ");
                    }
                    if (!string.IsNullOrEmpty(requst["cah_jg"]))
                    {
                        sqlWhere.Append(" and cah_jg =''" + NestedSqlText(requst["cah_jg"]) + "'' ");
                    }
                    // The results come from the view vw_sj_xsesc_yxecx.
                    strFrom = "    " + DbHelper._FN + ".dbo.vw_sj_xsesc_yxecx  ";
                    strWhere = "  * ";
                    da = JImportData.JGetDataSet(keyField, strFrom, strWhere, rowStart, rowEnd, sortName, sortOrder, sqlWhere.ToString());
                    da.Dispose();
                    _json.Append(JString.DataSetToDataGrid(da));
                    strCode = StatusCode._200;
                    strMsg = "数据获取成功";
                }
            }
            catch (Exception ex)
            {
                strMsg = JString.ReplaceAll(ex.Message.ToString());
            }
            string kbci = JString.CallBackCode(strCode, strMsg, "data", _json.ToString().TrimEnd(new char[] { ',' }));
            return kbci;
        }
        #endregion

        #region 阳性儿随访记录

        //阳性儿随访记录查询
        public string sfdjSearch()
        {
            try
            {
                if (bLoginCzy.AppCheckOperator(currentOperator, "sj_xsesc_yxeza", "browse", ref strCode, ref strMsg))
                {
                    string strWhere = string.Empty;
                    string strFrom = string.Empty;
                    DataSet ds = new DataSet();
                    // lx does not filter rows. It chooses which view is queried further down.
                    string lx = requst["lx"];
                    string sortOrder = "desc";
                    string sortName = "sfrq";

                    string keyField = "sfid";
                    DataSet da = new DataSet();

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
                            sortOrder = SafeSortOrder(requst["sortOrder"], sortOrder);
                            sortName = SafeSortName(requst["sortName"], sortName);
                        }
                    }

                    if (_pageCurrent > 0)
                    {
                        rowStart = (_pageCurrent - 1) * _pageSize + 1;
                        rowEnd = _pageCurrent * _pageSize;
                    }
                    StringBuilder sqlWhere = new StringBuilder();
                    StringBuilder strsqlWhere = new StringBuilder();

                    string dqlx = requst["dqlx"];
                    string dqid = BusinessLogic.RegionBusiness.GetDqid(requst["dqid"]);

                    // Unlike yxeSearch, the region filter is skipped entirely when no dqid is
                    // resolved.
                    if (!string.IsNullOrEmpty(dqid))
                    {
                        dqid = NestedSqlText(dqid);
                        switch (dqlx)
                        {
                            case "jtzz":
                                sqlWhere.Append(" and jtzz_dqid like ''" + dqid + "%'' ");
                                break;
                            case "cxdz":
                                sqlWhere.Append(" and cxdz_dqid like ''" + dqid + "%'' ");
                                break;
                            case "and":
                                sqlWhere.Append(" and cxdz_dqid like ''" + dqid + "%''  and jtzz_dqid like ''" + dqid + "%'' ");
                                break;
                            case "or":
                                sqlWhere.Append(" and (cxdz_dqid like ''" + dqid + "%'' or jtzz_dqid like ''" + dqid + "%'') ");
                                break;
                        }
                    }

                    if (!string.IsNullOrEmpty(requst["sfyyid"]))
                    {
                        sqlWhere.Append(" and sfyyid = ''" + NestedSqlText(requst["sfyyid"]) + "'' ");
                    }
                    // sfrq and jdrq are filtered as "start,end" ranges, each end inclusive through
                    // that whole day.
                    if (!string.IsNullOrEmpty(requst["sfrq"]))
                    {
                        string cxj = requst["sfrq"].Split(',').Length > 0 ? requst["sfrq"].Split(',')[0] : "";
                        string cxj2 = requst["sfrq"].Split(',').Length > 1 ? requst["sfrq"].Split(',')[1] : "";
                        if (!string.IsNullOrEmpty(cxj))
                        {
                            sqlWhere.Append(" and sfrq>=''" + JGeneral.JString.GMTToLocal(cxj).ToString("yyyy-MM-dd") + "''");
                        }
                        if (!string.IsNullOrEmpty(cxj2))
                        {
                            sqlWhere.Append(" and sfrq<''" + JGeneral.JString.GMTToLocal(cxj2).AddDays(1).ToString("yyyy-MM-dd") + "''");
                        }
                    }

                    if (!string.IsNullOrEmpty(requst["jdrq"]))
                    {
                        string cxj = requst["jdrq"].Split(',').Length > 0 ? requst["jdrq"].Split(',')[0] : "";
                        string cxj2 = requst["jdrq"].Split(',').Length > 1 ? requst["jdrq"].Split(',')[1] : "";
                        if (!string.IsNullOrEmpty(cxj))
                        {
                            sqlWhere.Append(" and jdrq>=''" + JGeneral.JString.GMTToLocal(cxj).ToString("yyyy-MM-dd") + "''");
                        }
                        if (!string.IsNullOrEmpty(cxj2))
                        {
                            sqlWhere.Append(" and jdrq<''" + JGeneral.JString.GMTToLocal(cxj2).AddDays(1).ToString("yyyy-MM-dd") + "''");
                        }
                    }
                    if (!string.IsNullOrEmpty(requst["xm"]))
                    {
                        sqlWhere.Append(" and xm like ''%" + NestedSqlText(requst["xm"]) + "%'' ");
                    }

                    if (!string.IsNullOrEmpty(requst["pku_jg"]))
                    {
                        sqlWhere.Append(" and pku_jg =''" + NestedSqlText(requst["pku_jg"]) + "'' ");
                    }

                    if (!string.IsNullOrEmpty(requst["ch_jg"]))
                    {
                        sqlWhere.Append(" and ch_jg =''" + NestedSqlText(requst["ch_jg"]) + "'' ");
                    }

                    if (!string.IsNullOrEmpty(requst["g6pd_jg"]))
                    {
                        sqlWhere.Append(" and g6pd_jg =''" + NestedSqlText(requst["g6pd_jg"]) + "'' ");
                    }
                    if (!string.IsNullOrEmpty(requst["cah_jg"]))
                    {
                        sqlWhere.Append(" and cah_jg =''" + NestedSqlText(requst["cah_jg"]) + "'' ");
                    }

                    // "sfdj" and "yxesfdj" select between two views. Any other lx leaves strFrom
                    // empty.
                    if (lx == "sfdj")
                    {
                        strFrom = "    " + DbHelper._FN + ".dbo.vw_sj_xsesc_sfdjcx ";
                    }
                    else if (lx == "yxesfdj")
                    {
                        strFrom = "    " + DbHelper._FN + ".dbo.vw_sj_xsesc_yxesfdjcx ";
                    }

                    strWhere = "  * ";
                    da = JImportData.JGetDataSet(keyField, strFrom, strWhere, rowStart, rowEnd, sortName, sortOrder, sqlWhere.ToString());
                    da.Dispose();
                    _json.Append(JString.DataSetToDataGrid(da));
                    strCode = StatusCode._200;
                    strMsg = "数据获取成功";
                }
            }
            catch (Exception ex)
            {
                strMsg = JString.ReplaceAll(ex.Message.ToString());
            }
            string kbci = JString.CallBackCode(strCode, strMsg, "data", _json.ToString().TrimEnd(new char[] { ',' }));
            return kbci;
        }
        #endregion

        //单层 SQL 字符串字面量转义
        private static string SqlText(string value)
        {
            // Doubles each single quote for a value placed once inside a SQL literal, for example
            // O'x becomes O''x. Null is returned unchanged.
            return value == null ? null : value.Replace("'", "''");
        }

        //嵌套在动态 SQL 字面量中的字符串转义
        private static string NestedSqlText(string value)
        {
            // Each single quote becomes four, for a value inside a literal that is itself inside
            // another literal. O'x becomes O''''x and is read back as O'x after both levels are
            // unquoted. Null is returned unchanged.
            return value == null ? null : value.Replace("'", "''''");
        }

        private static string SafeSortOrder(string value, string fallback)
        {
            // Accepts asc or desc in any letter case and returns the text as sent, so DESC stays
            // DESC. Null or any other text yields the fallback.
            if (string.Equals(value, "asc", StringComparison.OrdinalIgnoreCase) || string.Equals(value, "desc", StringComparison.OrdinalIgnoreCase))
            {
                return value;
            }
            return fallback;
        }

        private static string SafeSortName(string value, string fallback)
        {
            // Accepts only a single identifier that starts with a letter or underscore and
            // continues with letters, digits or underscores. For example, jdrq passes, while "jdrq
            // desc" fails on the space and yields the fallback.
            if (!string.IsNullOrEmpty(value) && Regex.IsMatch(value, @"^[A-Za-z_][A-Za-z0-9_]*$"))
            {
                return value;
            }
            return fallback;
        }
    }
}
