/*
 * Handles one child's records of three kinds: medication-stop follow-up, basic information and
 * follow-up visits. Parameters come from requst and replies go out through JString.CallBackCode.
 * Each Init method reads the first active (zt=0) record for the child id etid, turns it into a
 * JObject and adds name, sex, birth date, mother's name and jsyy from the child record. Each Save
 * method checks rights, builds a new record or loads the one named by sjid, copies request fields
 * onto it and runs the generated SQL. The delete methods and CloseCase flag rows instead of
 * removing them. All of them share strCode, strMsg and _json, and a non-empty strMsg blocks both
 * the write and the success reply.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Security.Cryptography;
using System.Web;
using JDBGeneral;
using JGeneral;
using DataModels;
using BusinessLogic;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace AppEtbj
{
    public partial class ChildHealthHandler
    {
        #region 学生_儿童停药随访
        /// <summary>
        /// 儿童停药随访页面默认值初始化
        /// </summary>
        public string chd_zqtysInit()
        {
            try
            {
                string etid = requst["etid"];
                string sjid = requst["sjid"];
                // Starts empty so the reply is still an object when the child has no active
                // record. The filter built next doubles each single quote so that an etid such as
                // a'b becomes 'a''b' inside the SQL literal.
                JObject sjetxxbzqs = new JObject();
                //有值加载数据
                List<sj_et_xxb_zqs> sj_et_xxb_zqslist = bSjetxxbzqs.GetModelFilter(currentOperator.yhid, "and zt=0 and etid='" + (etid ?? string.Empty).Replace("'", "''") + "'");
                // The lookup goes by etid alone, so whichever active record the filter returns
                // first is the one shown.
                if (sj_et_xxb_zqslist.Count > 0)
                {
                    // Round-trips through JSON text so the record's properties become JObject
                    // members that the child fields can be added to.
                    sjetxxbzqs = JObject.Parse(JsonHelper.SerializeObject(sj_et_xxb_zqslist[0]));
                }
                //加载学生儿童基本信息
                ChildRecord sj_et_xse = ChildInfoBusiness.GetModel(currentOperator.yhid, etid);
                // JObject.Add throws when a name is already present, so these five names must not
                // also come from the serialized record. Such an exception would land in the catch
                // and become the reply message.
                if (sj_et_xse != null)
                {
                    sjetxxbzqs.Add("xm", sj_et_xse.xm);
                    sjetxxbzqs.Add("xb", sj_et_xse.xb);
                    sjetxxbzqs.Add("csrq", sj_et_xse.csrq);
                    sjetxxbzqs.Add("mq_xm", sj_et_xse.mq_xm);
                    sjetxxbzqs.Add("jsyy", sj_et_xse.jsyy);
                }
                // strMsg is a shared handler field, so anything that set it earlier in the request
                // suppresses both the 200 code and the data payload.
                if (string.IsNullOrEmpty(strMsg))
                {
                    strCode = StatusCode._200;
                    strMsg = "数据读取成功";
                    _json.Append(JsonHelper.SerializeObject(sjetxxbzqs));
                }
            }
            catch (Exception ex)
            {
                // The exception text goes into strMsg after JString.ReplaceAll. strCode keeps
                // whatever value it had, so the caller gets the message without the 200 code.
                strMsg = JString.ReplaceAll(ex.Message.ToString());
            }
            // TrimEnd strips trailing commas from the accumulated JSON. After a failure _json
            // holds only what was appended before the exception.
            return JString.CallBackCode(strCode, strMsg, "data", _json.ToString().TrimEnd(','));
        }
        /// <summary>
        /// 保存儿童停药信息
        /// </summary>
        public string chd_zqsSave()
        {
            try
            {
                // AppCheckOperator decides whether the operator may add to this table, and its ref
                // arguments let it set strCode and strMsg. When it returns false, nothing is read
                // or saved and those values are returned as they are.
                if (bLoginCzy.AppCheckOperator(currentOperator, "sj_et_xxb_zqs", "add", ref strCode, ref strMsg))
                {
                    ArrayList sqllist = new ArrayList();
                    string etid = requst["etid"];
                    string sjid = requst["sjid"];
                    ChildRecord sj_et_xse = ChildInfoBusiness.GetModel(currentOperator.yhid, etid);//学生儿童基本情况表
                    ChildBasicInfo ssjetbjjbzl = ChildBasicBusiness.GetModel(currentOperator.yhid, etid);//业务基本资料表
                    ChildBasicCondition ssjetxsejbqk = new DataModels.ChildBasicCondition();//学生儿童基本状况
                    sj_et_xxb_zqs ssjetxxbzqs = new sj_et_xxb_zqs();
                    // A blank or whitespace-only sjid means a new record; any other value must
                    // name an existing record.
                    bool isnull = string.IsNullOrWhiteSpace(sjid);//是否是保存,是为TRUE
                    // A missing etid only records the message and processing continues. The SQL is
                    // still built but never run, because the transaction below requires an empty
                    // strMsg.
                    if (string.IsNullOrEmpty(etid)) { strMsg = "请先选择一个儿童"; }

                    //新增或者编辑
                    if (isnull)
                    {
                        // New ids come from JImportData.GetTableid, keyed by the operator's dwid.
                        // Owner, unit, status, creation time and creator name are stamped here,
                        // and no request field overrides them.
                        ssjetxxbzqs.sjid = JImportData.GetTableid(currentOperator.dwid);
                        ssjetxxbzqs.etid = etid;
                        ssjetxxbzqs.yhid = currentOperator.yhid;
                        ssjetxxbzqs.dwid = currentOperator.dwid;
                        ssjetxxbzqs.zt = 0;
                        ssjetxxbzqs.cjrq = DateTime.Now;
                        ssjetxxbzqs.cjczyxm = currentOperator.xm;
                    }
                    else
                    {
                        // Editing loads by sjid within the operator's yhid scope. zt is reset to 0
                        // so an edited record is active again, and the update time and editor name
                        // are stamped.
                        ssjetxxbzqs = bSjetxxbzqs.GetModel(currentOperator.yhid, sjid);
                        if (ssjetxxbzqs == null)
                        {
                            strMsg = "数据保存失败，数据发生错误";
                        }
                        else
                        {
                            ssjetxxbzqs.zt = 0;
                            ssjetxxbzqs.gxrq = DateTime.Now;
                            ssjetxxbzqs.gxczyxm = currentOperator.xm;
                        }
                    }
                    //基本信息
                    ssjetxxbzqs.ywlb = requst["ywlb"] == null ? ssjetxxbzqs.ywlb : requst["ywlb"].ToString();
                    // Text fields follow one rule: an absent parameter keeps the stored value,
                    // while a parameter that is present but empty overwrites the value with an
                    // empty string.
                    ssjetxxbzqs.mqxm = requst["mqxm"] == null ? ssjetxxbzqs.mqxm : requst["mqxm"].ToString();
                    // Numeric and date fields are skipped when the parameter is absent or empty,
                    // so the request cannot clear them. Convert.ToByte accepts 0 to 255. mqnl "32"
                    // stores 32, "300" throws OverflowException and "32.5" throws FormatException,
                    // and both exceptions are caught below and returned as the message.
                    if (!String.IsNullOrEmpty(requst["mqnl"])) ssjetxxbzqs.mqnl = requst["mqnl"] == null ? ssjetxxbzqs.mqnl : Convert.ToByte(requst["mqnl"].ToString());
                    ssjetxxbzqs.zyblh = requst["zyblh"] == null ? ssjetxxbzqs.zyblh : requst["zyblh"].ToString();
                    ssjetxxbzqs.zych = requst["zych"] == null ? ssjetxxbzqs.zych : requst["zych"].ToString();
                    ssjetxxbzqs.jhrqm = requst["jhrqm"] == null ? ssjetxxbzqs.jhrqm : requst["jhrqm"].ToString();
                    ssjetxxbzqs.jhrgx = requst["jhrgx"] == null ? ssjetxxbzqs.jhrgx : requst["jhrgx"].ToString();
                    // Dates use the same guard, so an empty qzrq leaves the earlier date in place;
                    // otherwise JString.GMTToLocal converts the posted text.
                    if (!String.IsNullOrEmpty(requst["qzrq"])) ssjetxxbzqs.qzrq = requst["qzrq"] == null ? ssjetxxbzqs.qzrq : JString.GMTToLocal(requst["qzrq"].ToString());
                    ssjetxxbzqs.sznl = requst["sznl"] == null ? ssjetxxbzqs.sznl : requst["sznl"].ToString();
                    ssjetxxbzqs.qsfs = requst["qsfs"] == null ? ssjetxxbzqs.qsfs : requst["qsfs"].ToString();
                    ssjetxxbzqs.sfty = requst["sfty"] == null ? ssjetxxbzqs.sfty : requst["sfty"].ToString();
                    ssjetxxbzqs.gzr = requst["gzr"] == null ? ssjetxxbzqs.gzr : requst["gzr"].ToString();
                    ssjetxxbzqs.gzfs = requst["gzfs"] == null ? ssjetxxbzqs.gzfs : requst["gzfs"].ToString();
                    ssjetxxbzqs.gzzt = requst["gzzt"] == null ? ssjetxxbzqs.gzzt : requst["gzzt"].ToString();
                    if (!String.IsNullOrEmpty(requst["gzrq"])) ssjetxxbzqs.gzrq = requst["gzrq"] == null ? ssjetxxbzqs.gzrq : JString.GMTToLocal(requst["gzrq"].ToString());
                    // The unit id is taken only when IsNumberic accepts it, and the unit name mc
                    // is then copied from the bDmxtgldwdm lookup. If the lookup finds nothing, the
                    // new id is saved while the old name stays. A non-numeric or empty gzdwid
                    // leaves both fields untouched.
                    if (!String.IsNullOrEmpty(requst["gzdwid"]) && IsNumberic(requst["gzdwid"]))
                    {
                        ssjetxxbzqs.gzdwid = requst["gzdwid"];
                        if (bDmxtgldwdm.GetModel(currentOperator.yhid, requst["gzdwid"]) != null) ssjetxxbzqs.gzdwmc = bDmxtgldwdm.GetModel(currentOperator.yhid, requst["gzdwid"]).mc;
                    }
                    // Any non-empty dy value sets the flag to true, and nothing here sets it back
                    // to false. dyrq is read only while the flag is being set.
                    if (!String.IsNullOrEmpty(requst["dy"]))
                    {
                        ssjetxxbzqs.dy = true;
                        ssjetxxbzqs.dyrq = requst["dyrq"] == null ? ssjetxxbzqs.dyrq : JString.GMTToLocal(requst["dyrq"].ToString());
                    }
                    //保存儿童停药信息
                    sqllist.Add(bSjetxxbzqs.InsertUpdateSqlForValue(ssjetxxbzqs));

                    //事务处理
                    if (string.IsNullOrEmpty(strMsg))
                    {
                        // The list holds the single statement built above, and it runs only when
                        // no earlier step set strMsg. The saved object, including a newly
                        // generated sjid, is then echoed back as data.
                        DbHelper.ExecuteSqlTran(sqllist);
                        strCode = StatusCode._200;
                        strMsg = "数据保存成功";
                        _json.Append(JsonHelper.SerializeObject(ssjetxxbzqs));
                    }
                }
            }
            catch (Exception ex)
            {
                strMsg = JString.ReplaceAll(ex.Message.ToString());
            }
            return JString.CallBackCode(strCode, strMsg, "data", _json.ToString().TrimEnd(','));
        }
        /// <summary>
        /// 删除儿童停药信息
        /// </summary>
        public string chd_zqtysDelete()
        {
            try
            {
                // Deleting needs the delete right on the same table that the save checks for add.
                if (bLoginCzy.AppCheckOperator(currentOperator, "sj_et_xxb_zqs", "delete", ref strCode, ref strMsg))
                {
                    // Clears any text the permission check left, so the checks that follow start
                    // from an empty message.
                    strMsg = string.Empty;
                    string etid = requst["etid"];
                    string sjid = requst["sjid"];
                    // The row is found by sjid alone; without an sjid the request is rejected as a
                    // parameter error.
                    if (!string.IsNullOrEmpty(sjid))
                    {
                        sj_et_xxb_zqs m = bSjetxxbzqs.GetModel(currentOperator.yhid, sjid);
                        if (m != null)
                        {
                            ArrayList sqllist = new ArrayList();
                            // Soft delete: zt=1 hides the row from the zt=0 filters used by the
                            // Init methods. The deleter's name and the time stay on the row.
                            m.zt = 1;//数据注销
                            m.scczyxm = currentOperator.xm;
                            m.scrq = DateTime.Now;
                            sqllist.Add(bSjetxxbzqs.UpdateSql(m));
                            //事务提交
                            if (DbHelper.ExecuteSqlTranVal(sqllist, ref strMsg))
                            {
                                // Reached only when ExecuteSqlTranVal returns true. On false, its
                                // ref argument lets it supply the message that becomes the reply.
                                DbHelper.ExecuteSqlTran(sqllist);
                                strCode = StatusCode._200;
                                strMsg = "数据删除成功";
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
            // Delete replies always carry an empty array as data, whether the delete succeeded or
            // not.
            return JString.CallBackCode(strCode, strMsg, "data", "[]");
        }
        #endregion

        #region 学生_基本资料
        /// <summary>
        /// 页面默认值初始化
        /// </summary>
        public string chd_jbzlInit()
        {
            try
            {
                string etid = requst["etid"];
                string sjid = requst["sjid"];
                JObject sjetxxbjbzl = new JObject();
                //有值加载数据
                List<sj_et_xxb_jbzl> sjetxxbjbzlList = bSjetxxbjbzl.GetModelFilter(currentOperator.yhid, "and zt=0 and etid='" + (etid ?? string.Empty).Replace("'", "''") + "'");
                // Infant records for the same child are fetched with the same escaped filter; only
                // whether any exist is used below.
                List<InfantRecord> sjetxxbyexxList = bSjetxxbyexx.GetModelFilter(currentOperator.yhid, "and zt=0 and etid='" + (etid ?? string.Empty).Replace("'", "''") + "'");
                if (sjetxxbjbzlList.Count > 0)
                {
                    sjetxxbjbzl = JObject.Parse(JsonHelper.SerializeObject(sjetxxbjbzlList[0]));
                }
                //加载学生儿童基本信息
                ChildRecord sj_et_xse = ChildInfoBusiness.GetModel(currentOperator.yhid, etid);
                if (sj_et_xse != null)
                {
                    sjetxxbjbzl.Add("xm", sj_et_xse.xm);
                    sjetxxbjbzl.Add("xb", sj_et_xse.xb);
                    sjetxxbjbzl.Add("csrq", sj_et_xse.csrq);
                    sjetxxbjbzl.Add("mq_xm", sj_et_xse.mq_xm);
                    sjetxxbjbzl.Add("jsyy", sj_et_xse.jsyy);
                }
                // Adds yexx=true only when at least one active infant record exists. Otherwise the
                // key is absent from the reply rather than false.
                if (sjetxxbyexxList.Count > 0)
                {
                    sjetxxbjbzl.Add("yexx", true);
                }
                if (string.IsNullOrEmpty(strMsg))
                {
                    strCode = StatusCode._200;
                    strMsg = "数据读取成功";
                    _json.Append(JsonHelper.SerializeObject(sjetxxbjbzl));
                }
            }
            catch (Exception ex)
            {
                strMsg = JString.ReplaceAll(ex.Message.ToString());
            }
            return JString.CallBackCode(strCode, strMsg, "data", _json.ToString().TrimEnd(','));
        }
        /// <summary>
        /// 保存基本资料
        /// </summary>
        public string chd_jbzlSave()
        {
            try
            {
                // Uses the same create-or-edit flow as the medication-stop save, with rights
                // checked against the basic-information table.
                if (bLoginCzy.AppCheckOperator(currentOperator, "sj_et_xxb_jbzl", "add", ref strCode, ref strMsg))
                {
                    ArrayList sqllist = new ArrayList();
                    string etid = requst["etid"];
                    string sjid = requst["sjid"];
                    ChildRecord sj_et_xse = ChildInfoBusiness.GetModel(currentOperator.yhid, etid);//学生儿童基本情况表
                    ChildBasicInfo ssjetbjjbzl = ChildBasicBusiness.GetModel(currentOperator.yhid, etid);//业务基本资料表
                    ChildBasicCondition ssjetxsejbqk = new DataModels.ChildBasicCondition();//学生儿童基本状况
                    sj_et_xxb_jbzl ssjetxxbjbzl = new sj_et_xxb_jbzl();
                    bool isnull = string.IsNullOrWhiteSpace(sjid);//是否是保存,是为TRUE
                    if (string.IsNullOrEmpty(etid)) { strMsg = "请先选择一个儿童"; }

                    //新增或者编辑
                    if (isnull)
                    {
                        ssjetxxbjbzl.sjid = JImportData.GetTableid(currentOperator.dwid);
                        ssjetxxbjbzl.etid = etid;
                        ssjetxxbjbzl.yhid = currentOperator.yhid;
                        ssjetxxbjbzl.dwid = currentOperator.dwid;
                        ssjetxxbjbzl.zt = 0;
                        ssjetxxbjbzl.cjrq = DateTime.Now;
                        ssjetxxbjbzl.cjczyxm = currentOperator.xm;
                        // last_modified is stamped on both create and edit, while gxrq and gxczyxm
                        // are set only on edit.
                        ssjetxxbjbzl.last_modified = DateTime.Now;
                    }
                    else
                    {
                        ssjetxxbjbzl = bSjetxxbjbzl.GetModel(currentOperator.yhid, sjid);
                        if (ssjetxxbjbzl == null)
                        {
                            strMsg = "数据保存失败，数据发生错误";
                        }
                        else
                        {
                            ssjetxxbjbzl.zt = 0;
                            ssjetxxbjbzl.gxrq = DateTime.Now;
                            ssjetxxbjbzl.gxczyxm = currentOperator.xm;
                            ssjetxxbjbzl.last_modified = DateTime.Now;
                        }
                    }
                    //基本信息
                    ssjetxxbjbzl.sjmc = requst["sjmc"] == null ? ssjetxxbjbzl.sjmc : requst["sjmc"].ToString();
                    // An empty or absent jdrq keeps the earlier date.
                    if (!String.IsNullOrEmpty(requst["jdrq"])) ssjetxxbjbzl.jdrq = requst["jdrq"] == null ? ssjetxxbjbzl.jdrq : JString.GMTToLocal(requst["jdrq"].ToString());
                    ssjetxxbjbzl.sznl = requst["sznl"] == null ? ssjetxxbjbzl.sznl : requst["sznl"].ToString();
                    if (!String.IsNullOrEmpty(requst["nl"])) ssjetxxbjbzl.nl = requst["nl"] == null ? ssjetxxbjbzl.nl : Convert.ToByte(requst["nl"].ToString());
                    if (!String.IsNullOrEmpty(requst["yl"])) ssjetxxbjbzl.yl = requst["yl"] == null ? ssjetxxbjbzl.yl : Convert.ToByte(requst["yl"].ToString());
                    // Convert.ToByte followed by a cast to decimal limits this field to whole
                    // numbers from 0 to 255. "97" stores 97, while "97.5" throws FormatException
                    // and ends in the catch.
                    if (!String.IsNullOrEmpty(requst["xxb_xybhd_ysz"])) ssjetxxbjbzl.xxb_xybhd_ysz = requst["xxb_xybhd_ysz"] == null ? ssjetxxbjbzl.xxb_xybhd_ysz : (decimal)Convert.ToByte(requst["xxb_xybhd_ysz"].ToString());
                    if (!String.IsNullOrEmpty(requst["xxb_xybhd_yxz"])) ssjetxxbjbzl.xxb_xybhd_yxz = requst["xxb_xybhd_yxz"] == null ? ssjetxxbjbzl.xxb_xybhd_yxz : (decimal)Convert.ToByte(requst["xxb_xybhd_yxz"].ToString());
                    ssjetxxbjbzl.xybhd_jg = requst["xybhd_jg"] == null ? ssjetxxbjbzl.xybhd_jg : requst["xybhd_jg"].ToString();
                    ssjetxxbjbzl.xxb_xzcc = requst["xxb_xzcc"] == null ? ssjetxxbjbzl.xxb_xzcc : requst["xxb_xzcc"].ToString();
                    ssjetxxbjbzl.xxb_xzcc_ts = requst["xxb_xzcc_ts"] == null ? ssjetxxbjbzl.xxb_xzcc_ts : requst["xxb_xzcc_ts"].ToString();
                    ssjetxxbjbzl.sfjl = requst["sfjl"] == null ? ssjetxxbjbzl.sfjl : requst["sfjl"].ToString();
                    ssjetxxbjbzl.zd_dqd = requst["zd_dqd"] == null ? ssjetxxbjbzl.zd_dqd : requst["zd_dqd"].ToString();
                    ssjetxxbjbzl.zd_qtdqd = requst["zd_qtdqd"] == null ? ssjetxxbjbzl.zd_qtdqd : requst["zd_qtdqd"].ToString();
                    ssjetxxbjbzl.zd_qd = requst["zd_qd"] == null ? ssjetxxbjbzl.zd_qd : requst["zd_qd"].ToString();
                    ssjetxxbjbzl.zd_qtqd = requst["zd_qtqd"] == null ? ssjetxxbjbzl.zd_qtqd : requst["zd_qtqd"].ToString();
                    ssjetxxbjbzl.lrr = requst["lrr"] == null ? ssjetxxbjbzl.lrr : requst["lrr"].ToString();
                    // A numeric jdys is treated as a staff id and replaced by that person's name
                    // from UnitPersonnelBll; if no one matches, jdys keeps its old value. Any
                    // other value is stored as given, so a missing parameter also overwrites the
                    // field instead of keeping it.
                    if (!String.IsNullOrEmpty(requst["jdys"]) && IsNumberic(requst["jdys"]))
                    {
                        if (UnitPersonnelBll.GetModel(currentOperator.yhid, requst["jdys"]) != null)
                            if (UnitPersonnelBll.GetModel(currentOperator.yhid, requst["jdys"]) != null)
                                ssjetxxbjbzl.jdys = UnitPersonnelBll.GetModel(currentOperator.yhid, requst["jdys"]).xm;
                    }
                    else
                    {
                        ssjetxxbjbzl.jdys = requst["jdys"];
                    }
                    // The unit id follows the same rule as the other unit fields: numeric ids are
                    // stored, and the name is copied only when bDmxtgldwdm finds the unit.
                    if (!String.IsNullOrEmpty(requst["jddwid"]) && IsNumberic(requst["jddwid"]))
                    {
                        ssjetxxbjbzl.jddwid = requst["jddwid"];
                        if (bDmxtgldwdm.GetModel(currentOperator.yhid, requst["jddwid"]) != null) ssjetxxbjbzl.jddwmc = bDmxtgldwdm.GetModel(currentOperator.yhid, requst["jddwid"]).mc;
                    }
                    // Closing fields are written only when ja is posted non-empty, and the flag is
                    // never cleared here. jays follows the same staff-id-or-text rule as jdys.
                    if (!String.IsNullOrEmpty(requst["ja"]))
                    {
                        ssjetxxbjbzl.ja = true;
                        ssjetxxbjbzl.jasj = requst["jasj"] == null ? ssjetxxbjbzl.jasj : JString.GMTToLocal(requst["jasj"].ToString());
                        ssjetxxbjbzl.jayy = requst["jayy"] == null ? ssjetxxbjbzl.jayy : requst["jayy"].ToString();
                        if (!String.IsNullOrEmpty(requst["jays"]) && IsNumberic(requst["jays"]))
                        {
                            if (UnitPersonnelBll.GetModel(currentOperator.yhid, requst["jays"]) != null)
                                ssjetxxbjbzl.jays = UnitPersonnelBll.GetModel(currentOperator.yhid, requst["jays"]).xm;
                        }
                        else
                        {
                            ssjetxxbjbzl.jays = requst["jays"];
                        }
                        if (!String.IsNullOrEmpty(requst["jadwid"]) && IsNumberic(requst["jadwid"]))
                        {
                            ssjetxxbjbzl.jadwid = requst["jadwid"];
                            if (bDmxtgldwdm.GetModel(currentOperator.yhid, requst["jadwid"]) != null) ssjetxxbjbzl.jadwmc = bDmxtgldwdm.GetModel(currentOperator.yhid, requst["jadwid"]).mc;
                        }
                    }
                    ssjetxxbjbzl.ly = requst["ly"] == null ? ssjetxxbjbzl.ly : requst["ly"].ToString();
                    // The diagnosing unit is stored only for a numeric id, and its name only when
                    // the lookup succeeds.
                    if (!String.IsNullOrEmpty(requst["zdyyid"]) && IsNumberic(requst["zdyyid"]))
                    {
                        ssjetxxbjbzl.zdyyid = requst["zdyyid"];
                        if (bDmxtgldwdm.GetModel(currentOperator.yhid, requst["zdyyid"]) != null) ssjetxxbjbzl.zdyymc = bDmxtgldwdm.GetModel(currentOperator.yhid, requst["zdyyid"]).mc;
                    }
                    // Assigned without a guard, so this field is overwritten even when the
                    // parameter is not posted.
                    ssjetxxbjbzl.zdyy_wdyy = requst["zdyy_wdyy"];
                    //保存基本资料
                    sqllist.Add(bSjetxxbjbzl.InsertUpdateSqlForValue(ssjetxxbjbzl));

                    //事务处理
                    if (string.IsNullOrEmpty(strMsg))
                    {
                        // Runs the statement only if no step set strMsg, then returns the saved
                        // record as data.
                        DbHelper.ExecuteSqlTran(sqllist);
                        strCode = StatusCode._200;
                        strMsg = "数据保存成功";
                        _json.Append(JsonHelper.SerializeObject(ssjetxxbjbzl));
                    }
                }
            }
            catch (Exception ex)
            {
                strMsg = JString.ReplaceAll(ex.Message.ToString());
            }
            return JString.CallBackCode(strCode, strMsg, "data", _json.ToString().TrimEnd(','));
        }
        /// <summary>
        /// 删除儿童基本资料信息
        /// </summary>
        public string chd_jbzlDelete()
        {
            try
            {
                // Works like the medication-stop delete, but against the basic-information table.
                if (bLoginCzy.AppCheckOperator(currentOperator, "sj_et_xxb_jbzl", "delete", ref strCode, ref strMsg))
                {
                    strMsg = string.Empty;
                    string etid = requst["etid"];
                    string sjid = requst["sjid"];
                    if (!string.IsNullOrEmpty(sjid))
                    {
                        sj_et_xxb_jbzl m = bSjetxxbjbzl.GetModel(currentOperator.yhid, sjid);
                        if (m != null)
                        {
                            ArrayList sqllist = new ArrayList();
                            // Soft delete as above. CloseCase works on the same rows but sets the
                            // ja fields instead of zt.
                            m.zt = 1;//数据注销
                            m.scczyxm = currentOperator.xm;
                            m.scrq = DateTime.Now;
                            sqllist.Add(bSjetxxbjbzl.UpdateSql(m));
                            //事务提交
                            if (DbHelper.ExecuteSqlTranVal(sqllist, ref strMsg))
                            {
                                DbHelper.ExecuteSqlTran(sqllist);
                                strCode = StatusCode._200;
                                strMsg = "数据删除成功";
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
        /// 儿童基本情况结案
        /// </summary>
        /// <returns></returns>
        public string CloseCase()
        {
            try
            {
                // Closing a case uses the delete right on the basic-information table, not a
                // separate permission.
                if (bLoginCzy.AppCheckOperator(currentOperator, "sj_et_xxb_jbzl", "delete", ref strCode, ref strMsg))
                {
                    strMsg = string.Empty;
                    string etid = requst["etid"];
                    string sjid = requst["sjid"];
                    if (!string.IsNullOrEmpty(sjid))
                    {
                        sj_et_xxb_jbzl m = bSjetxxbjbzl.GetModel(currentOperator.yhid, sjid);
                        if (m != null)
                        {
                            ArrayList sqllist = new ArrayList();
                            // A record already flagged ja is refused, so a second call never
                            // overwrites the first closing time, operator and unit.
                            if (m.ja)
                            {
                                strMsg = "已结案数据不能再次结案";
                            }
                            else
                            {
                                // The closing time, operator and unit come from the current
                                // operator and the clock, not from the request. Only the reason
                                // jayy is taken from the request, and it is stored as posted.
                                m.ja = true;
                                m.jasj = DateTime.Now;
                                m.jays = currentOperator.xm;
                                m.jadwid = currentOperator.dwid;
                                m.jadwmc = currentOperator.dwmc;
                                m.jayy = requst["jayy"];
                                sqllist.Add(bSjetxxbjbzl.UpdateSql(m));
                                //事务提交
                                if (DbHelper.ExecuteSqlTranVal(sqllist, ref strMsg))
                                {
                                    // Gets the 200 code and success text only when
                                    // ExecuteSqlTranVal accepts the update.
                                    DbHelper.ExecuteSqlTran(sqllist);
                                    strCode = StatusCode._200;
                                    strMsg = "数据结案成功";
                                }
                            }
                        }
                        else
                        {
                            strMsg = "数据结案失败，数据错误！";
                        }
                    }
                    else
                    {
                        strMsg = "数据结案失败，参数错误";
                    }
                }
            }
            catch (Exception ex)
            {
                strMsg = JString.ReplaceAll(ex.Message);
            }
            // Like the delete replies, the closing reply always carries an empty array as data.
            return JString.CallBackCode(strCode, strMsg, "data", "[]");
        }
        #endregion
        #region 学生_随访
        /// <summary>
        /// 页面默认值初始化
        /// </summary>
        public string chd_sfbInit()
        {
            try
            {
                string etid = requst["etid"];
                string sjid = requst["sjid"];
                JObject sjetxxbsfb = new JObject();
                //有值加载数据
                List<ScreeningRecord3> sjetxxbsfbList = bSjetxxbsfb.GetModelFilter(currentOperator.yhid, "and zt=0 and etid='" + (etid ?? string.Empty).Replace("'", "''") + "'");
                // If the child has several active follow-ups, the one that GetModelFilter returns
                // first is loaded.
                if (sjetxxbsfbList.Count > 0)
                {
                    sjetxxbsfb = JObject.Parse(JsonHelper.SerializeObject(sjetxxbsfbList[0]));
                }
                //加载学生儿童基本信息
                ChildRecord sj_et_xse = ChildInfoBusiness.GetModel(currentOperator.yhid, etid);
                if (sj_et_xse != null)
                {
                    sjetxxbsfb.Add("xm", sj_et_xse.xm);
                    sjetxxbsfb.Add("xb", sj_et_xse.xb);
                    sjetxxbsfb.Add("csrq", sj_et_xse.csrq);
                    sjetxxbsfb.Add("mq_xm", sj_et_xse.mq_xm);
                    sjetxxbsfb.Add("jsyy", sj_et_xse.jsyy);
                }
                if (string.IsNullOrEmpty(strMsg))
                {
                    strCode = StatusCode._200;
                    strMsg = "数据读取成功";
                    _json.Append(JsonHelper.SerializeObject(sjetxxbsfb));
                }
            }
            catch (Exception ex)
            {
                strMsg = JString.ReplaceAll(ex.Message.ToString());
            }
            return JString.CallBackCode(strCode, strMsg, "data", _json.ToString().TrimEnd(','));
        }
        /// <summary>
        /// 保存儿童随访
        /// </summary>
        public string chd_sfbSave()
        {
            try
            {
                // Follow-up saves check the add right on their own table before any field is read.
                if (bLoginCzy.AppCheckOperator(currentOperator, "sj_et_xxb_sfb", "add", ref strCode, ref strMsg))
                {
                    ArrayList sqllist = new ArrayList();
                    string etid = requst["etid"];
                    string sjid = requst["sjid"];
                    ChildRecord sj_et_xse = ChildInfoBusiness.GetModel(currentOperator.yhid, etid);//学生儿童基本情况表
                    ChildBasicInfo ssjetbjjbzl = ChildBasicBusiness.GetModel(currentOperator.yhid, etid);//业务基本资料表
                    ChildBasicCondition ssjetxsejbqk = new DataModels.ChildBasicCondition();//学生儿童基本状况
                    ScreeningRecord3 ssjetxxbsfb = new ScreeningRecord3();
                    bool isnull = string.IsNullOrWhiteSpace(sjid);//是否是保存,是为TRUE
                    if (string.IsNullOrEmpty(etid)) { strMsg = "请先选择一个儿童"; }

                    //新增或者编辑
                    if (isnull)
                    {
                        ssjetxxbsfb.sjid = JImportData.GetTableid(currentOperator.dwid);
                        ssjetxxbsfb.etid = etid;
                        ssjetxxbsfb.yhid = currentOperator.yhid;
                        ssjetxxbsfb.dwid = currentOperator.dwid;
                        ssjetxxbsfb.zt = 0;
                        ssjetxxbsfb.cjrq = DateTime.Now;
                        // last_modified is stamped here on create only. An edit sets gxrq and
                        // gxczyxm and leaves last_modified as loaded.
                        ssjetxxbsfb.last_modified = DateTime.Now;
                        ssjetxxbsfb.cjczyxm = currentOperator.xm;
                    }
                    else
                    {
                        ssjetxxbsfb = bSjetxxbsfb.GetModel(currentOperator.yhid, sjid);
                        if (ssjetxxbsfb == null)
                        {
                            strMsg = "数据保存失败，数据发生错误";
                        }
                        else
                        {
                            ssjetxxbsfb.zt = 0;
                            ssjetxxbsfb.gxrq = DateTime.Now;
                            ssjetxxbsfb.gxczyxm = currentOperator.xm;
                        }
                    }
                    //基本信息
                    ssjetxxbsfb.sfsj = requst["sfsj"] == null ? ssjetxxbsfb.sfsj : JString.GMTToLocal(requst["sfsj"].ToString());
                    ssjetxxbsfb.sznl = requst["sznl"] == null ? ssjetxxbsfb.sznl : requst["sznl"].ToString();
                    if (!String.IsNullOrEmpty(requst["nl"])) ssjetxxbsfb.nl = requst["nl"] == null ? ssjetxxbsfb.nl : Convert.ToByte(requst["nl"].ToString());
                    if (!String.IsNullOrEmpty(requst["yl"])) ssjetxxbsfb.yl = requst["yl"] == null ? ssjetxxbsfb.yl : Convert.ToByte(requst["yl"].ToString());
                    ssjetxxbsfb.ywlx = requst["ywlx"] == null ? ssjetxxbsfb.ywlx : requst["ywlx"].ToString();
                    ssjetxxbsfb.ywid = requst["ywid"] == null ? ssjetxxbsfb.ywid : requst["ywid"].ToString();
                    // Weight and height use Convert.ToDecimal, so values like "12.5" are accepted,
                    // unlike the byte-converted fields. Parsing follows the server's current
                    // culture.
                    if (!String.IsNullOrEmpty(requst["tz"])) ssjetxxbsfb.tz = requst["tz"] == null ? ssjetxxbsfb.tz : Convert.ToDecimal(requst["tz"].ToString());
                    ssjetxxbsfb.tz_lcpj1 = requst["tz_lcpj1"] == null ? ssjetxxbsfb.tz_lcpj1 : requst["tz_lcpj1"].ToString();
                    ssjetxxbsfb.tz_lcpj6 = requst["tz_lcpj6"] == null ? ssjetxxbsfb.tz_lcpj6 : requst["tz_lcpj6"].ToString();
                    if (!String.IsNullOrEmpty(requst["sc"])) ssjetxxbsfb.sc = requst["sc"] == null ? ssjetxxbsfb.sc : Convert.ToDecimal(requst["sc"].ToString());
                    ssjetxxbsfb.sc_lcpj1 = requst["sc_lcpj1"] == null ? ssjetxxbsfb.sc_lcpj1 : requst["sc_lcpj1"].ToString();
                    ssjetxxbsfb.sc_lcpj6 = requst["sc_lcpj6"] == null ? ssjetxxbsfb.sc_lcpj6 : requst["sc_lcpj6"].ToString();
                    ssjetxxbsfb.sgtz_lcpj1 = requst["sgtz_lcpj1"] == null ? ssjetxxbsfb.sgtz_lcpj1 : requst["sgtz_lcpj1"].ToString();
                    ssjetxxbsfb.sgtz_lcpj6 = requst["sgtz_lcpj6"] == null ? ssjetxxbsfb.sgtz_lcpj6 : requst["sgtz_lcpj6"].ToString();
                    ssjetxxbsfb.xxb_xztz_jl = requst["xxb_xztz_jl"] == null ? ssjetxxbsfb.xxb_xztz_jl : requst["xxb_xztz_jl"].ToString();
                    // Converts through a byte as in the basic-information save, so only whole
                    // numbers from 0 to 255 get through.
                    if (!String.IsNullOrEmpty(requst["xxb_xybhd_ysz"])) ssjetxxbsfb.xxb_xybhd_ysz = requst["xxb_xybhd_ysz"] == null ? ssjetxxbsfb.xxb_xybhd_ysz : (decimal)Convert.ToByte(requst["xxb_xybhd_ysz"].ToString());
                    if (!String.IsNullOrEmpty(requst["xxb_xybhd_yxz"])) ssjetxxbsfb.xxb_xybhd_yxz = requst["xxb_xybhd_yxz"] == null ? ssjetxxbsfb.xxb_xybhd_yxz : (decimal)Convert.ToByte(requst["xxb_xybhd_yxz"].ToString());
                    ssjetxxbsfb.xybhd_jg = requst["xybhd_jg"] == null ? ssjetxxbsfb.xybhd_jg : requst["xybhd_jg"].ToString();
                    ssjetxxbsfb.xxb_xzcc = requst["xxb_xzcc"] == null ? ssjetxxbsfb.xxb_xzcc : requst["xxb_xzcc"].ToString();
                    ssjetxxbsfb.xxb_xzcc_ts = requst["xxb_xzcc_ts"] == null ? ssjetxxbsfb.xxb_xzcc_ts : requst["xxb_xzcc_ts"].ToString();
                    ssjetxxbsfb.sfqk = requst["sfqk"] == null ? ssjetxxbsfb.sfqk : requst["sfqk"].ToString();
                    ssjetxxbsfb.sflx = requst["sflx"] == null ? ssjetxxbsfb.sflx : requst["sflx"].ToString();
                    ssjetxxbsfb.ssfs = requst["ssfs"] == null ? ssjetxxbsfb.ssfs : requst["ssfs"].ToString();
                    ssjetxxbsfb.ssjg = requst["ssjg"] == null ? ssjetxxbsfb.ssjg : requst["ssjg"].ToString();
                    ssjetxxbsfb.swyy = requst["swyy"] == null ? ssjetxxbsfb.swyy : requst["swyy"].ToString();
                    // A numeric sfys is looked up as a staff id and replaced by the name, and it
                    // stays unchanged when no one matches. Any other value, even a missing one, is
                    // written as given.
                    if (!String.IsNullOrEmpty(requst["sfys"]) && IsNumberic(requst["sfys"]))
                    {
                        if (UnitPersonnelBll.GetModel(currentOperator.yhid, requst["sfys"]) != null) ssjetxxbsfb.sfys = UnitPersonnelBll.GetModel(currentOperator.yhid, requst["sfys"]).xm;
                    }
                    else
                    {
                        ssjetxxbsfb.sfys = requst["sfys"];
                    }
                    if (!String.IsNullOrEmpty(requst["sfdwid"]) && IsNumberic(requst["sfdwid"]))
                    {
                        ssjetxxbsfb.sfdwid = requst["sfdwid"];
                        if (bDmxtgldwdm.GetModel(currentOperator.yhid, requst["sfdwid"]) != null) ssjetxxbsfb.sfdwmc = bDmxtgldwdm.GetModel(currentOperator.yhid, requst["sfdwid"]).mc;
                    }
                    ssjetxxbsfb.lrr = requst["lrr"] == null ? ssjetxxbsfb.lrr : requst["lrr"].ToString();
                    ssjetxxbsfb.yyrq = requst["yyrq"] == null ? ssjetxxbsfb.yyrq : JString.GMTToLocal(requst["yyrq"].ToString());
                    ssjetxxbsfb.yyrq_xinq = requst["yyrq_xinq"] == null ? ssjetxxbsfb.yyrq_xinq : requst["yyrq_xinq"].ToString();
                    ssjetxxbsfb.yyys = requst["yyys"] == null ? ssjetxxbsfb.yyys : requst["yyys"].ToString();
                    // A non-empty zz sets the flag and reads the transfer date. zz_zrjgmc is
                    // assigned directly, so it is written even when it is not posted.
                    if (!String.IsNullOrEmpty(requst["zz"]))
                    {
                        ssjetxxbsfb.zz = true;
                        ssjetxxbsfb.zz_zcsj = requst["zz_zcsj"] == null ? ssjetxxbsfb.zz_zcsj : JString.GMTToLocal(requst["zz_zcsj"].ToString());
                        ssjetxxbsfb.zz_zrjgmc = requst["zz_zrjgmc"];
                    }
                    //保存随访信息
                    sqllist.Add(bSjetxxbsfb.InsertUpdateSqlForValue(ssjetxxbsfb));

                    //事务处理
                    if (string.IsNullOrEmpty(strMsg))
                    {
                        // The statement runs only when strMsg is still empty, and the saved
                        // follow-up is then returned as data.
                        DbHelper.ExecuteSqlTran(sqllist);
                        strCode = StatusCode._200;
                        strMsg = "数据保存成功";
                        _json.Append(JsonHelper.SerializeObject(ssjetxxbsfb));
                    }
                }
            }
            catch (Exception ex)
            {
                strMsg = JString.ReplaceAll(ex.Message.ToString());
            }
            // Returns the shared code and message, with whatever data was appended before any
            // failure.
            return JString.CallBackCode(strCode, strMsg, "data", _json.ToString().TrimEnd(','));
        }
        #endregion
    }
}
