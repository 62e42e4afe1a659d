/*
 * Handles follow-up records and lab screening results tied to a child's blood card, and fills
 * mother and father person models from the current request. Endpoints read form values from requst
 * and write their outcome into the shared strCode, strMsg and _json fields, which
 * JString.CallBackCode turns into the returned string. The list, save and delete endpoints first
 * check the operator's permission for a module through bLoginCzy.AppCheckOperator. Writes are
 * collected as SQL statements and committed together with DbHelper.ExecuteSqlTran, while matching
 * log statements go into a second list that runs afterwards on a background task, so a logging
 * failure is recorded through bRzexcption and does not change the response. Validation works by
 * setting strMsg: a non-empty message stops the commit, and the father helper must run after the
 * mother helper because it copies her grid.
 */
using eroStandComm;
using JGeneral;
using JDBGeneral;
using BusinessLogic;
using DataModels;
using Newtonsoft.Json.Linq;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Text;
using System.Text.RegularExpressions;
using System.Web;
using System.Threading.Tasks;

namespace AppEtbj
{
    public partial class sj_etbj_xsesc : AppInterFace.XsescInterFace
    {
        #region noun

        /// <summary>
        /// 母亲个人信息实体类属性赋值
        /// </summary>
        /// <param name="model"></param>
        /// <returns></returns>
        public MaternalPersonInfo grxxFybjWriteModel(MaternalPersonInfo model, string _grid)
        {

            // Reuses the caller's grid when one is passed; otherwise a new id is generated from
            // the operator's unit id through JImportData.GetTableid.
            if (!string.IsNullOrEmpty(_grid))
            {
                model.grid = _grid;
            }
            else
            {
                model.grid = JImportData.GetTableid(currentOperator.dwid);
            }
            model.yhid = currentOperator.yhid;

            // Fields read straight from requst become null when the key is absent; only the
            // address fields below keep the model's previous values in that case.
            model.xm = requst["mq_xm"];
            model.xb = "女";
            model.sfz_lx = "居民身份证";
            model.sfz_hm = requst["mq_sfz_hm"];
            // The check below treats DefaultValue.DefaultValueForNullDate as meaning no usable
            // birth date was entered, and only then falls back to the ID number.
            model.csrq = JString.GMTToLocal(requst["mq_csrq"]);
            //妈妈的出生日期优先输入的出生日期，输入的出生日期不正确的情况下取妈妈的身份证号来获取
            if ((model.csrq == DefaultValue.DefaultValueForNullDate) && !string.IsNullOrEmpty(model.sfz_hm))
            {
                try
                {
                    // On an 18-character resident ID the birth date sits at characters 7 to 14 as
                    // yyyyMMdd, so a number whose characters 7 to 14 are 19900315 gives
                    // 1990-03-15. A shorter number or an impossible date throws, and the empty
                    // catch leaves csrq at the null-date default.
                    string _nfs = model.sfz_hm.Substring(6, 4);
                    string _yfs = model.sfz_hm.Substring(10, 2);
                    string _rqs = model.sfz_hm.Substring(12, 2);
                    model.csrq = Convert.ToDateTime(_nfs + "-" + _yfs + "-" + _rqs);
                }
                catch (Exception) { }
            }
            model.mz = requst["mq_mz"];
            model.whcd = requst["mq_whcd"];
            model.gj = requst["mq_gj"];
            // When mq_hkdz_arrdqid is absent, the model's stored hkdz_dqid is passed to
            // RegionBusiness.GetDqid instead of request input.
            string _arrdqsj = requst["mq_hkdz_arrdqid"] == null ? model.hkdz_dqid : Convert.ToString(requst["mq_hkdz_arrdqid"]);
            string _dqid = RegionBusiness.GetDqid(_arrdqsj);
            AdminRegion _dqfhd = RegionBusiness.GetModel(currentOperator.yhid, _dqid);
            // If no region matches for this yhid, the three hkdz region fields keep whatever the
            // model already held.
            if (_dqfhd != null)
            {
                model.hkdz_arrdqid = _dqfhd.arrdqid;
                model.hkdz_dqid = _dqfhd.dqid;
                model.hkdz_dqfhmc = _dqfhd.dqfhmc;
            }
            // An absent key keeps the existing detail text, but an empty string from the form
            // overwrites it, because only null is tested.
            model.hkdz_mx = requst["mq_hkdz_mx"] == null ? model.hkdz_mx : Convert.ToString(requst["mq_hkdz_mx"]);
            // The residence address follows the same lookup and fallback rules as the household
            // address above, using the jtzz fields and mq_jtzz keys.
            string _jzarrdqsj = requst["mq_jtzz_arrdqid"]== null ? model.jtzz_dqid : Convert.ToString(requst["mq_jtzz_arrdqid"]);
            _dqid = RegionBusiness.GetDqid(_jzarrdqsj);
            _dqfhd = RegionBusiness.GetModel(currentOperator.yhid, _dqid);
            if (_dqfhd != null)
            {
                model.jtzz_arrdqid = _dqfhd.arrdqid;
                model.jtzz_dqid = _dqfhd.dqid;
                model.jtzz_dqfhmc = _dqfhd.dqfhmc;
            }
            model.jtzz_mx = requst["mq_jtzz_mx"] == null ? model.jtzz_mx : Convert.ToString(requst["mq_jtzz_mx"]);
            // zt is set to 0, the value the queries in this class use to select active rows, along
            // with a fixed remark and the current modification time.
            model.zt = 0;
            model.bz = "儿童采血卡登记建档";
            model.last_modified = DateTime.Now;

            return model;
        }
        /// <summary>
        /// 丈夫个人信息实体类属性赋值
        /// </summary>
        /// <param name="model"></param>
        /// <returns></returns>
        public FatherInfo grxxarWriteModel(FatherInfo model, string _grid, MaternalPersonInfo fngrxx)
        {

            // Same grid rule as the mother helper: keep the passed grid, otherwise generate a new
            // id.
            if (!string.IsNullOrEmpty(_grid))
            {
                model.grid = _grid;
            }
            else
            {
                model.grid = JImportData.GetTableid(currentOperator.dwid);
            }
            // Links the father to the mother through her grid, so grxxFybjWriteModel must have
            // assigned it first; a null fngrxx throws here.
            model.fn_grid = fngrxx.grid;
            model.fn_gx = "夫妻";
            model.yhid = currentOperator.yhid;

            // The remaining assignments mirror the mother helper, using fq_ request keys and a
            // fixed male sex.
            model.xm = requst["fq_xm"];
            model.xb = "男";
            model.sfz_lx = "居民身份证";
            model.sfz_hm = requst["fq_sfz_hm"];
            model.csrq = JString.GMTToLocal(requst["fq_csrq"]);
            //丈夫的出生日期优先输入的出生日期，输入的出生日期不正确的情况下取丈夫的身份证号来获取
            if ((model.csrq == DefaultValue.DefaultValueForNullDate) && !string.IsNullOrEmpty(model.sfz_hm))
            {
                try
                {
                    // Same ID-card birth-date extraction as for the mother: characters 7 to 14 as
                    // yyyyMMdd, with any error swallowed and csrq left at the null-date default.
                    string _nfs = model.sfz_hm.Substring(6, 4);
                    string _yfs = model.sfz_hm.Substring(10, 2);
                    string _rqs = model.sfz_hm.Substring(12, 2);
                    model.csrq = Convert.ToDateTime(_nfs + "-" + _yfs + "-" + _rqs);
                }
                catch (Exception) { }
            }
            model.mz = requst["fq_mz"];
            model.whcd = requst["fq_whcd"];
            model.gj = requst["fq_gj"];
            // Address lookups use the fq_ keys and fall back to the model's stored values exactly
            // as in grxxFybjWriteModel.
            string _arrdqsj = requst["fq_hkdz_arrdqid"] == null ? model.hkdz_dqid : Convert.ToString(requst["fq_hkdz_arrdqid"]);
            string _dqid = RegionBusiness.GetDqid(_arrdqsj);
            AdminRegion _dqfhd = RegionBusiness.GetModel(currentOperator.yhid, _dqid);
            if (_dqfhd != null)
            {
                model.hkdz_arrdqid = _dqfhd.arrdqid;
                model.hkdz_dqid = _dqfhd.dqid;
                model.hkdz_dqfhmc = _dqfhd.dqfhmc;
            }
            model.hkdz_mx = requst["fq_hkdz_mx"] == null ? model.hkdz_mx : Convert.ToString(requst["fq_hkdz_mx"]);
            string _jzarrdqsj = requst["fq_jtzz_arrdqid"] == null ? model.jtzz_dqid : Convert.ToString(requst["fq_jtzz_arrdqid"]);
            _dqid = RegionBusiness.GetDqid(_jzarrdqsj);
            _dqfhd = RegionBusiness.GetModel(currentOperator.yhid, _dqid);
            if (_dqfhd != null)
            {
                model.jtzz_arrdqid = _dqfhd.arrdqid;
                model.jtzz_dqid = _dqfhd.dqid;
                model.jtzz_dqfhmc = _dqfhd.dqfhmc;
            }
            model.jtzz_mx = requst["fq_jtzz_mx"] == null ? model.jtzz_mx : Convert.ToString(requst["fq_jtzz_mx"]);
            // Marks the row active with the same fixed remark and current modification time as the
            // mother record.
            model.zt = 0;
            model.bz = "儿童采血卡登记建档";
            model.last_modified = DateTime.Now;

            return model;
        }

        /// <summary>
        /// 获取随访记录
        /// </summary>
        public string ReadFollowUpRecord()
        {
            try
            {
                // lx equal to "init" asks for a blank form; any other value loads the record named
                // by sfid.
                string _sfid = requst["sfid"];
                string _lx = requst["lx"];

                JObject _jobject = new JObject();
                // A blank form is pre-filled with the operator's unit id as sfyyid, person id as
                // sfysid and the current time as sfrq.
                if (_lx == "init")
                {
                    _jobject.Add("sfyyid", currentOperator.dwid);
                    _jobject.Add("sfysid", currentOperator.ryid);
                    _jobject.Add("sfrq", DateTime.Now);
                }
                else
                {
                    // A record that cannot be found falls back to the same defaults as "init"
                    // rather than producing an error message.
                    sj_xsesc_sfdj _model = bSjxsescsfdj.GetModel(currentOperator.yhid, _sfid);
                    if (_model!=null)
                    {
                        // The record is serialized and parsed back into a JObject so its
                        // properties can be merged into the response object.
                        _jobject.Merge(JObject.Parse(JsonHelper.SerializeObject(_model)));
                    }else
                    {
                        _jobject.Add("sfyyid", currentOperator.dwid);
                        _jobject.Add("sfysid", currentOperator.ryid);
                        _jobject.Add("sfrq", DateTime.Now);
                    }
                }
                // Data is appended only while strMsg is still empty; a message already set on this
                // instance leaves strCode unchanged and sends no data.
                if (string.IsNullOrEmpty(strMsg))
                {
                    strCode = StatusCode._200;
                    strMsg = "数据读取成功";
                    _json.Append(JsonHelper.SerializeObject(_jobject));
                }
            }
            catch (Exception ex)
            {
                // An exception becomes the response message after JString.ReplaceAll, and strCode
                // keeps whatever value it had.
                strMsg = JString.ReplaceAll(ex.Message.ToString());
            }
            // The trailing comma is trimmed from the accumulated JSON before it is wrapped with
            // the code and message.
            string result = JString.CallBackCode(strCode, strMsg, "data", _json.ToString().TrimEnd(','));
            return result;
        }

        /// <summary>
        /// 获取随访记录列表
        /// </summary>
        public string sfjlListSearch()
        {
            try
            {
                // Requires browse permission on the sj_xsesc_cxk module; on refusal
                // AppCheckOperator fills strCode and strMsg and nothing is queried.
                if (bLoginCzy.AppCheckOperator(currentOperator, "sj_xsesc_cxk", "browse", ref strCode, ref strMsg))
                {
                    string _xkid = requst["xkid"];
                    string _Filed = string.Empty;
                    string _FromTable = string.Empty;

                    #region 设置参数
                    string _sortOrder = "desc";
                    string _sortName = "sfrq";
                    string _mid = "sfid";
                    DataSet _indexSet1 = new DataSet();

                    // Page number and size are stored in shared fields, so values not given in the
                    // request keep what those fields already held.
                    if (!string.IsNullOrEmpty(requst["page"]))
                    {
                        _pageCurrent = Convert.ToInt32(requst["page"]);
                    }
                    if (!string.IsNullOrEmpty(requst["pageSize"]))
                    {
                        _pageSize = Convert.ToInt32(requst["pageSize"]);
                        // A page size below 1 is replaced with 1500.
                        if (_pageSize < 1)
                        {
                            _pageSize = 1500;
                        }
                        // Sort parameters are read only when pageSize is also supplied, and
                        // sortOrder is reduced to either asc or desc.
                        if (!string.IsNullOrEmpty(requst["sortOrder"]))
                        {
                            _sortOrder = string.Equals(requst["sortOrder"], "asc", StringComparison.OrdinalIgnoreCase) ? "asc" : "desc";
                            _sortName = requst["sortName"];
                        }
                    }

                    ///以下计算分页参数
                    if (_pageCurrent > 0)
                    {
                        // Converts the 1-based page into an inclusive row range: page 3 with size
                        // 20 gives rows 41 to 60. With page 0 or less, rowStart and rowEnd keep
                        // their previous values.
                        rowStart = (_pageCurrent - 1) * _pageSize + 1;
                        rowEnd = _pageCurrent * _pageSize;
                    }
                    StringBuilder ymCondition = new StringBuilder();
                    #endregion
                    // Only rows with zt=0 are listed; sfjlDelete sets zt to 1 instead of removing
                    // the row.
                    ymCondition.Append(" and sfdj.zt=0 ");//过滤有效数据

                    // Quotes in this condition are written doubled and a quote inside xkid becomes
                    // four; the other conditions passed to JImportData.JGetDataSet in this class
                    // use the same doubled form, while GetModelFilter conditions use plain
                    // quoting.
                    ymCondition.Append(" and sfdj.xkid=''" + (_xkid ?? string.Empty).Replace("'", "''''") + "'' ");

                    #region 构建建SQL语句

                    _FromTable = "    " + DbHelper._FN + ".dbo.sj_xsesc_sfdj sfdj";

                    // xh numbers the rows by sfrq descending, and sfrq is returned through SQL
                    // Server convert style 23, which is yyyy-mm-dd.
                    _Filed = "  row_number() over(order by sfrq desc) as xh,xkid,sfid,sfqk,convert(varchar,sfrq,23) as sfrq,sffs,sflx ";
                    // These assignments replace any sort name taken from the request and qualify
                    // the sort and key columns with the sfdj alias.
                    _sortName = "sfdj.sfrq";
                    _mid = "sfdj.sfid";

                    // JGetDataSet receives the key column, source, field list, row range, sort and
                    // condition, and the resulting page is appended through
                    // JString.DataSetToDataGrid.
                    _indexSet1 = JImportData.JGetDataSet(_mid, _FromTable, _Filed, rowStart, rowEnd, _sortName, _sortOrder, ymCondition.ToString());
                    _indexSet1.Dispose();
                    _json.Append(JString.DataSetToDataGrid(_indexSet1));
                    
                    strCode = StatusCode._200;
                    strMsg = "数据获取成功";
                    #endregion
                  
                }

            }
            catch (Exception ex)
            {
                strMsg = JString.ReplaceAll((ex).Message.ToString());
            }
            string result = JString.CallBackCode(strCode, strMsg, "data", _json.ToString().TrimEnd(','));
            return result;
        }

        /// <summary>
        /// 随访登记保存
        /// </summary>
        public string sfjlSaveCallBack()
        {
            try
            {
                // An empty sfid means a new follow-up record; otherwise the existing record is
                // edited.
                bool isAdd;
                //是否增加 true:增加 false：编辑
                isAdd = false;
                string _sfid = requst["sfid"];
                string _xkid = requst["xkid"];
                string _lx = requst["lx"];

                // A missing xkid sets a message but processing continues, and a non-empty strMsg
                // at the commit check stops the save.
                if (string.IsNullOrEmpty(_xkid))
                {
                    strMsg = "没有找到该儿童的血卡记录;";
                }
                if (string.IsNullOrEmpty(_sfid))
                {
                    isAdd = true;
                }

                ArrayList SqlList = new ArrayList();
                ArrayList ListRz = new ArrayList();
                sj_xsesc_sfdj _model = new sj_xsesc_sfdj();
                sj_xsesc_cxk _model_xk = new sj_xsesc_cxk();
                string _ydwid = null;
                string _ysfysid = null;

                // The permission action comes from isAdd through JString.boolToCzfs, so the
                // checked action depends on whether this is an add or an edit.
                string _czfs = JString.boolToCzfs(isAdd);
                if (bLoginCzy.AppCheckOperator(currentOperator, "sj_xsesc_cxk", _czfs, ref strCode, ref strMsg))
                {
                    if (isAdd)
                    {
                        // A new record gets its id from JImportData.GetTableid and is tied to the
                        // blood card by xkid.
                        _model = new sj_xsesc_sfdj();
                        _model.yhid = currentOperator.yhid;
                        _model.sfid = JImportData.GetTableid(currentOperator.dwid);
                        _model.xkid = _xkid;
                    }
                    else
                    {
                        // On edit, the stored unit and recorder ids are saved before the form
                        // overwrites them, for the ownership checks below; a record that is not
                        // found makes the next line throw, which the outer catch turns into the
                        // response message.
                        _model = bSjxsescsfdj.GetModel(currentOperator.yhid, _sfid);
                        _ydwid = _model.dwid;
                        _ysfysid = _model.sfysid;
                    }

                    _model.sflx = requst["sflx"];
                    _model.sffs = requst["sffs"];
                    _model.sfqk = requst["sfqk"];
                    _model.sfsm = requst["sfsm"];
                    _model.bzsm = requst["bzsm"];
                    // When sfyyid is supplied, the unit name is looked up through bDmxtgldwdm;
                    // otherwise the operator's own unit name and id are used.
                    if (!string.IsNullOrEmpty(requst["sfyyid"]))
                    {
                        _model.sfyy = bDmxtgldwdm.GetModel(currentOperator.yhid, requst["sfyyid"]).mc;
                        _model.sfyyid = requst["sfyyid"];
                    }
                    else
                    {
                        _model.sfyy = currentOperator.dwmc;
                        _model.sfyyid = currentOperator.dwid;
                    }
                    // sfysid defaults to the operator's ryid only when the key is absent; the name
                    // comes from UnitPersonnelBll, falling back to the operator's name when the
                    // looked-up xm is null.
                    _model.sfysid = requst["sfysid"] == null ? currentOperator.ryid : Convert.ToString(requst["sfysid"]);
                    if (!string.IsNullOrEmpty(_model.sfysid))
                    {
                        _model.sfys = UnitPersonnelBll.GetModel(currentOperator.yhid, requst["sfysid"]).xm == null ? currentOperator.xm : UnitPersonnelBll.GetModel(currentOperator.yhid, requst["sfysid"]).xm;
                    }
                    else
                    {
                        _model.sfys = currentOperator.xm;
                    }
                    // Absent date keys keep the model's existing value instead of clearing it.
                    _model.sfrq = requst["sfrq"] == null ? _model.sfrq : JString.GMTToLocal(requst["sfrq"]);
                    _model.yyrq = requst["yyrq"] == null ?_model.yyrq : JString.GMTToLocal(requst["yyrq"]);

                    // dwid is always overwritten with the operator's unit; on edit the ownership
                    // check compares against the earlier value kept in _ydwid.
                    _model.dwid = currentOperator.dwid;
                    _model.last_modified = DateTime.Now;
                    _model.zt = 0;

                    // With lx equal to "zhdj" the blood card is flagged through zh, zh_djsj,
                    // zh_dyb and zh_dybid so it points at this follow-up record. Its update goes
                    // into the same SqlList and commits or fails together with the follow-up
                    // record, and it is skipped if the card is not found.
                    if (_lx=="zhdj")
                    {
                        _model_xk = bSjxsesccxk.GetModel(currentOperator.yhid, _xkid);
                        if (_model_xk!=null)
                        {
                            _model_xk.zh = true;
                            _model_xk.zh_djsj = requst["sfrq"] == null ? _model.sfrq : JString.GMTToLocal(requst["sfrq"]);
                            _model_xk.zh_dyb = "sj_xsesc_sfdj";
                            _model_xk.zh_dybid = _model.sfid;
                            SqlList.Add(bSjxsesccxk.UpdateSql(_model_xk));
                            ListRz.Add(bRzsjxsesccxk.WrieteRzSql(_model_xk, currentOperator,"update","采血卡更新"));
                        }
                    }
                    
                    // Each failed check overwrites strMsg, so only the last failing message in
                    // this sequence is returned, though any one failure blocks the save.
                    if (string.IsNullOrEmpty(_model.sfyyid))
                    {
                        strMsg = "随访机构不能为空;";
                    }
                    if (string.IsNullOrEmpty(_model.sfysid))
                    {
                        strMsg = "随访人不能为空";
                    }
                    if (_model.sfrq== DefaultValue.DefaultValueForNullDate)
                    {
                        strMsg = "随访日期不能为空";
                    }
                    if (string.IsNullOrEmpty(_model.sflx))
                    {
                        strMsg = "随访类型不能为空";
                    }
                    if (string.IsNullOrEmpty(_model.sffs))
                    {
                        strMsg = "随访方式不能为空";
                    }
                    if (string.IsNullOrEmpty(_model.sfqk))
                    {
                        strMsg = "随访情况不能为空";
                    }
                    // sfrq must be strictly earlier than the current time; a value equal to or
                    // after now is rejected.
                    if (!(DateTime.Compare(DateTime.Now, _model.sfrq) > 0))
                    {
                        strMsg = "检查日期不能大于当前日期!";
                    }
                    // yyrq is optional: the null-date default passes, and any other value must not
                    // be earlier than now.
                    if (_model.yyrq != DefaultValue.DefaultValueForNullDate && DateTime.Compare(DateTime.Now, _model.yyrq) > 0)
                    {
                        strMsg = "预约日期不能小于当前日期!";
                    }
                    // Edits are limited to the operator's own unit and to the recorder stored on
                    // the record, compared against the values captured before the form was
                    // applied.
                    if (!isAdd)
                    {
                        //检查单位权限-不允许修改非本单位数据
                        if (currentOperator.dwid != _ydwid)
                        {
                            strMsg = "非本单位数据不能修改！";
                        }
                        if (currentOperator.ryid != _ysfysid)
                        {
                            strMsg = "非当前操作员录入数据不能更改！";
                        }
                    }else
                    {
                        // A new record is rejected when one already exists for the same xkid and
                        // sflx on the same calendar day, comparing sfrq by its yyyy-MM-dd part,
                        // with quotes in values doubled for the SQL literal. Edits skip this
                        // check.
                        List<sj_xsesc_sfdj> _modelList = bSjxsescsfdj.GetModelFilter(currentOperator.yhid, "  and convert(varchar(10),sfrq,120)= convert(varchar(10),'" + _model.sfrq.ToString("yyyy-MM-dd") + "',120) and xkid='" + (_model.xkid ?? string.Empty).Replace("'", "''") + "' and sflx='" + (_model.sflx ?? string.Empty).Replace("'", "''") + "'");
                        if (_modelList.Count>0)
                        {
                            strMsg = "该日已有相同随访记录的类型存在 !";
                        }
                    }
                    // Only an empty strMsg lets the SQL run; the add or update statement is
                    // appended after any blood-card update already in SqlList.
                    if (string.IsNullOrEmpty(strMsg))
                    {
                        if (isAdd)
                        {
                            SqlList.Add(bSjxsescsfdj.AddSql(_model));
                            ListRz.Add(bRzsjxsescsfdj.WrieteRzSql(_model, currentOperator, "add", "随访登记新增"));
                        }
                        else {
                            SqlList.Add(bSjxsescsfdj.UpdateSql(_model));
                            ListRz.Add(bRzsjxsescsfdj.WrieteRzSql(_model, currentOperator, "edit", "随访登记修改"));
                        }
                       
                        // The main statements run as one transaction; an exception here reaches
                        // the outer catch before strCode is set to 200.
                        JDBGeneral.DbHelper.ExecuteSqlTran(SqlList);
                        strCode = StatusCode._200;
                        strMsg = "数据提交成功";
                        // The saved model, including the new sfid on add, is returned as the
                        // response data.
                        _json.Append(JsonHelper.SerializeObject(_model));

                        #region 写操作日志
                        SqlList = new ArrayList();
                        // Log statements run on a separate task after the main commit; failures
                        // there are written through bRzexcption and do not alter the result
                        // already set.
                        Task task = new Task(() =>
                        {
                            try
                            {
                                if (ListRz.Count > 0)
                                    DbHelper.ExecuteSqlTran(ListRz);
                            }
                            catch (Exception ex)
                            {
                                bRzexcption.WriteExcption("sfdjSaveCallBack", ex, currentOperator);
                            }
                        });
                        task.Start();
                        #endregion
                    }
                }
            }
            catch (Exception ex)
            {
                strMsg = JString.ReplaceAll(ex.Message.ToString());
            }
            string result = JString.CallBackCode(strCode, strMsg, "data", _json.ToString().TrimEnd(','));
            return result;
        }

        /// <summary>
        /// 随访记录删除
        /// </summary>
        public string sfjlDelete()
        {
            // This method has no try/catch, so an exception from a lookup or the transaction
            // propagates to the caller instead of becoming strMsg.
            ArrayList SqlList = new ArrayList();
            ArrayList ListRz = new ArrayList();
            string _sfid = requst["sfid"];
            if (string.IsNullOrEmpty(_sfid))
            {
                strMsg = "没有找到对应的随访记录";
            }
            else
            {
                // Requires delete permission on the sj_xsesc_cxk module.
                if (bLoginCzy.AppCheckOperator(currentOperator, "sj_xsesc_cxk", "delete", ref strCode, ref strMsg))
                {
                    sj_xsesc_sfdj model = bSjxsescsfdj.GetModel(currentOperator.yhid, requst["sfid"]);

                    if (model!=null)
                    {
                        // Only the unit that owns the record and the person stored as sfysid may
                        // delete it; each case sets its own message.
                        if (model.dwid!=currentOperator.dwid)
                        {
                            strMsg = "非本单位数据不能删除";
                        }
                        else if (model.sfysid != currentOperator.ryid)
                        {
                            strMsg = "非当前操作员录入数据不能删除";
                        }
                        else
                        {
                            // The log statement is built before zt and last_modified are changed.
                            ListRz.Add(bRzsjxsescsfdj.WrieteRzSql(model, currentOperator, "delete ", "随访记录删除"));
                            // Deletion is logical: zt is set to 1 and the row is updated, so list
                            // queries filtering on zt=0 no longer show it.
                            model.zt = 1;
                            model.last_modified = DateTime.Now;
                            SqlList.Add(bSjxsescsfdj.UpdateSql(model));
                        }
                        if (string.IsNullOrEmpty(strMsg))
                        {
                            // Runs only when no ownership message was set; the log list then runs
                            // on a background task as in the save method.
                            JDBGeneral.DbHelper.ExecuteSqlTran(SqlList);
                            strCode = StatusCode._200;
                            strMsg = "数据删除成功";

                            #region 写操作日志

                            Task task = new Task(() =>
                            {
                                try
                                {
                                    if (ListRz.Count > 0)
                                        DbHelper.ExecuteSqlTran(ListRz);
                                }
                                catch (Exception ex)
                                {
                                    bRzexcption.WriteExcption("delete", ex, currentOperator);
                                }
                            });
                            task.Start();
                            #endregion

                        }
                    }else
                    {
                        strMsg = "没有找到对应的随访记录";
                    }
                }

            }

            string result = JString.CallBackCode(strCode, strMsg, "data", _json.ToString().TrimEnd(','));
            return result;
        }

        /// <summary>
        /// 筛检血卡检测数据列表
        /// </summary>
        public string syxkSearch()
        {
            try
            {
                // Requires browse permission on the sj_xsesc_syxk module.
                if (bLoginCzy.AppCheckOperator(currentOperator, "sj_xsesc_syxk", "browse", ref strCode, ref strMsg))
                {
                    string _lx = requst["lx"];
                    string _Filed = string.Empty;
                    string _FromTable = string.Empty;

                    #region 设置参数
                    // Defaults to sorting by sybh ascending with etid as key column; a requested
                    // sortName is accepted only if it consists of letters, digits, underscores and
                    // dots.
                    string _sortOrder = "asc";
                    string _sortName = "sybh";
                    string _mid = "etid";
                    DataSet _indexSet1 = new DataSet();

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
                            _sortOrder = string.Equals(requst["sortOrder"], "asc", StringComparison.OrdinalIgnoreCase) ? "asc" : "desc";
                            if (!string.IsNullOrEmpty(requst["sortName"]) && Regex.IsMatch(requst["sortName"], "^[A-Za-z0-9_.]+$"))
                                _sortName = requst["sortName"];
                        }
                    }

                    ///以下计算分页参数
                    if (_pageCurrent > 0)
                    {
                        // Same 1-based row range as the follow-up list: page 2 with size 50 gives
                        // rows 51 to 100.
                        rowStart = (_pageCurrent - 1) * _pageSize + 1;
                        rowEnd = _pageCurrent * _pageSize;
                    }
                    // Conditions use the doubled-quote form; lx "pcgl" limits rows to those with
                    // no batch number, and a quote inside a pch filter value becomes four.
                    StringBuilder _strCondition = new StringBuilder();
                    #endregion
                    //获取批次为空的数据
                    if (_lx == "pcgl") { _strCondition.Append(" and isnull(pch,'''')=''''"); }
                    //按批次号筛选
                    if (!string.IsNullOrEmpty(requst["pch"]))
                        _strCondition.Append(" and pch=''" + requst["pch"].Replace("'", "''''") + "''");

                    // Any non-empty lx also adds a review filter: "ysh" keeps rows whose shzt
                    // starts with 已审核, and every other value, including "pcgl", keeps rows
                    // starting with 未审核.
                    if (!string.IsNullOrEmpty(_lx))
                    {

                        if (_lx == "ysh") { _strCondition.Append(" and shzt like ''已审核%''"); }
                        else { _strCondition.Append(" and shzt like ''未审核%''"); }
                    }

                    #region 构建建SQL语句

                    // Reads all columns from the view vw_sj_xsesc_syxk.
                    _FromTable = " " + DbHelper._FN + ".dbo.vw_sj_xsesc_syxk ";
                    _Filed = "*";
                    _indexSet1 = JImportData.JGetDataSet(_mid, _FromTable, _Filed, rowStart, rowEnd,  _sortName, _sortOrder, _strCondition.ToString());
                    _indexSet1.Dispose();
                    _json.Append(JString.DataSetToDataGrid(_indexSet1));
                    strCode = StatusCode._200;
                    strMsg = "数据获取成功";
                    #endregion
                }

            }
            catch (Exception ex)
            {
                strMsg = JString.ReplaceAll(ex.Message.ToString());
            }
            string result = JString.CallBackCode(strCode, strMsg, "data", _json.ToString().TrimEnd(','));
            return result;
        }

 
        /// <summary>
        /// 保存实验筛检血卡信息
        /// </summary>
        /// <returns></returns>
        public string syxkSave()
        {
            try
            {
                // Checks the edit action from boolToCzfs(false) on sj_xsesc_syxk; on refusal it
                // returns at once with the code and message set by AppCheckOperator.
                if (!bLoginCzy.AppCheckOperator(currentOperator, "sj_xsesc_syxk", JString.boolToCzfs(false), ref strCode, ref strMsg))
                {
                    return JString.CallBackCode(strCode, strMsg, "data", _json.ToString());
                }
                sj_xsesc_syxk _model_sy = new sj_xsesc_syxk();
                string _data = requst["data"];
                string _lx = requst["lx"];
                string _pch = requst["pch"];
                ArrayList SqlList = new ArrayList();
                ArrayList ListRz = new ArrayList();
                // lx "pcsc" clears a batch: each record with this pch and zt=0 has pch set to
                // null, with one log entry per record, and an empty match list commits nothing.
                if (_lx == "pcsc")
                {
                    List<sj_xsesc_syxk> _modelList = bSjxsescsyxk.GetModelFilter(currentOperator.yhid, " and pch='" + (_pch ?? string.Empty).Replace("'", "''") + "' and zt=0");
                    if (_modelList.Count > 0)
                    {
                        foreach (sj_xsesc_syxk _syxk in _modelList)
                        {
                            ListRz.Add(bRzsjxsescsyxk.WrieteRzSql(_syxk,currentOperator,"delete","实验血卡清空批次"));
                            _syxk.pch = null;
                            _syxk.last_modified = DateTime.Now;
                            SqlList.Add(bSjxsescsyxk.UpdateSql(_syxk));
                        }
                    }
                }
                else
                {
                    // Otherwise data holds a JSON array of BloodCardRecord entries, each matched
                    // to a stored record by ScreeningId.
                    List<BloodCardRecord> _xsescSyxk = JsonHelper.DeserializeJsonToList<BloodCardRecord>(_data);
                    foreach (BloodCardRecord _syxk in _xsescSyxk)
                    {
                        // A reviewed entry sets strMsg, and because the commit needs an empty
                        // strMsg, one reviewed entry in the array cancels the update of every
                        // entry.
                        if (_syxk.ReviewStatus != "已审核")
                        {
                            _model_sy = bSjxsescsyxk.GetModel(currentOperator.yhid, _syxk.ScreeningId);
                            // Entries whose ScreeningId finds no record are skipped without a
                            // message.
                            if (_model_sy != null)
                            {
                                // Empty result strings store DefaultValue.DefaultValueForDecimal;
                                // a non-numeric string makes Convert.ToDecimal throw, so nothing
                                // is committed and the exception text is returned.
                                if (!string.IsNullOrEmpty(_syxk.G6pdResult)) { _model_sy.g6pd = Convert.ToDecimal(_syxk.G6pdResult); } else { _model_sy.g6pd = DefaultValue.DefaultValueForDecimal; }
                                _model_sy.g6pd_jg = _syxk.G6pdJudgement;
                                if (!string.IsNullOrEmpty(_syxk.PkuResult)) { _model_sy.pku = Convert.ToDecimal(_syxk.PkuResult); } else { _model_sy.pku = DefaultValue.DefaultValueForDecimal; }
                                _model_sy.pku_jg = _syxk.PkuJudgement;
                                if (!string.IsNullOrEmpty(_syxk.ChResult)) { _model_sy.ch = Convert.ToDecimal(_syxk.ChResult); } else { _model_sy.ch = DefaultValue.DefaultValueForDecimal; }
                                _model_sy.ch_jg = _syxk.ChJudgement;
                                if (!string.IsNullOrEmpty(_syxk.CahResult)) { _model_sy.cah = Convert.ToDecimal(_syxk.CahResult); } else { _model_sy.cah = DefaultValue.DefaultValueForDecimal; }
                                _model_sy.cah_jg = _syxk.CahJudgement;
                                _model_sy.jcjl = _syxk.DetectionLevel;
                                // One statement per record goes into SqlList, and all of them run
                                // in a single transaction below.
                                SqlList.Add(bSjxsescsyxk.InsertUpdateSqlForValue(_model_sy));
                                ListRz.Add(bRzsjxsescsyxk.WrieteRzSql(_model_sy, currentOperator,"update","实验血卡数据更新"));
                            }
                        }
                        else
                            strMsg = "已审核数据不能修改!";
                    }
                }
                // The commit and the background log task run only if no entry set a message.
                if (string.IsNullOrEmpty(strMsg))
                {
                    DbHelper.ExecuteSqlTran(SqlList);
                    strMsg = "数据操作成功";
                    strCode = StatusCode._200;
                    SqlList = new ArrayList();
                    #region 写操作日志

                    Task task = new Task(() =>
                    {
                        try
                        {
                            if (ListRz.Count > 0)
                                DbHelper.ExecuteSqlTran(ListRz);
                        }
                        catch (Exception ex)
                        {
                            bRzexcption.WriteExcption("syxkSaveCallBack", ex, currentOperator);
                        }
                    });
                    task.Start();
                    #endregion

                }
            }
            catch (Exception ex)
            {
                strMsg = JString.ReplaceAll(ex.Message.ToString());
            }
            string result = JString.CallBackCode(strCode, strMsg, "data", _json.ToString());
            return result;
        }

        /// <summary>
        /// 实验血卡列表
        /// </summary>
        /// <param name="_syxk"></param>
        /// <param name="xkid"></param>
        /// <param name="_sybh"></param>
        /// <returns></returns>
        public sj_xsesc_syxk addSyxkList(sj_xsesc_syxk _syxk, string xkid,string _sybh)
        {
            // Builds a new lab record for the blood card xkid with a fresh syid, no batch number,
            // empty results and no reviewer.
            _syxk = new sj_xsesc_syxk();
            _syxk.yhid = currentOperator.yhid;
            _syxk.syid = JImportData.GetTableid(currentOperator.dwid);
            _syxk.xkid = xkid;
            _syxk.pch = null;
            _syxk.bh = _sybh;
            // ph is bh without its first six characters, so a bh of ABCDEF0123 gives 0123; a bh of
            // exactly six characters gives an empty ph, a shorter one throws
            // ArgumentOutOfRangeException and a null one throws NullReferenceException.
            _syxk.ph = _sybh.Substring(6, _sybh.Length - 6);
            // Result values start at DefaultValue.DefaultValueForDecimal, the same value syxkSave
            // stores for an empty result.
            _syxk.pku = DefaultValue.DefaultValueForDecimal;
            _syxk.pku_jg = null;
            _syxk.ch = DefaultValue.DefaultValueForDecimal;
            _syxk.ch_jg =null;
            _syxk.g6pd = DefaultValue.DefaultValueForDecimal;
            _syxk.g6pd_jg =null;
            _syxk.cah =  DefaultValue.DefaultValueForDecimal;
            _syxk.cah_jg = null;
            _syxk.syyx =false;
            _syxk.shysid = null;
            _syxk.shys = null;
            // shsj gets the null-date default and zt is 0, so the record is active with no review
            // time.
            _syxk.shsj = DefaultValue.DefaultValueForNullDate;
            _syxk.zt = 0;
            _syxk.dwid = currentOperator.dwid;
            _syxk.last_modified = DateTime.Now;

            return _syxk;
        }

        #endregion
    }
}
