/*
 * Saves, reads and deletes follow-up visit records of a high-risk child case, taking form fields
 * from requst and replying through JString.CallBackCode with the shared strCode, strMsg and _json
 * members of the partial class. SaveSfjl checks edit permission and the child's and case's closed
 * flags. It builds a FollowUpRecord from the posted fields, validates it with gwesfSaveVal, and
 * runs the insert or update statement in a transaction. readSfjl assembles one JObject from the
 * child's record plus a follow-up, a health check or an appointment notice, chosen by lx.
 * gwsfDelete marks a follow-up or appointment as deleted by setting zt to 1 and running an update
 * statement.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using BusinessLogic;
using System.Text;
using System.Web;
using Newtonsoft.Json;
using System.Data.SqlClient;
using eroStandComm;
using JGeneral;
using JDBGeneral;
using System.Threading.Tasks;
using AppInterFace;
using Newtonsoft.Json.Linq;
using DataModels;

namespace AppEtbj
{
    public partial class ChildHealthHandler
    {
        /// <summary>
        /// Creates a follow-up record when sjid is empty, or loads and overwrites the stored one
        /// when sjid is given. The case is the posted gwezaid, or the child's newest active case
        /// when gwezaid is absent. Both branches run the same field mapping and validation. A
        /// refusal leaves its text in strMsg and strCode unchanged, so the caller sees the message
        /// without the 200 code.
        /// </summary>
        public string SaveSfjl()
        {
            // Conversion failures and null lookups inside the mapping throw here, and the catch
            // turns the exception message into the reply instead of letting it escape.
            try
            {
                // The resource key and the "edit" action decide the permission; strCode and strMsg
                // go by ref so the check can fill them when it refuses, and then nothing below
                // runs.
                if (bLoginCzy.AppCheckOperator(currentOperator, "sj_etbj_gweza_sfjl", "edit", ref strCode, ref strMsg))
                {
                    // sjid is the record id (empty means insert), etid the child id, and gwezaid
                    // the case id, which may be empty and then gets resolved from the database.
                    string strid = requst["sjid"];
                    string etid = requst["etid"];
                    string gwezaid = requst["gwezaid"];
                    // All statements for this save collect here so they run together in a single
                    // ExecuteSqlTran call.
                    ArrayList listsql = new ArrayList();
                    // Cleared so the later IsNullOrEmpty test on the validation result is not
                    // confused by text left from the permission check.
                    strMsg = string.Empty;
                    //本次随访
                    if (!string.IsNullOrEmpty(etid))
                    {
                        // jbmodel supplies the closed flag ja, and jcmodel supplies the birth date
                        // csrq used for the age fields; both are read by etid.
                        ChildBasicInfo jbmodel = ChildBasicBusiness.GetModel(currentOperator.yhid, etid);
                        ChildRecord jcmodel = ChildInfoBusiness.GetModel(currentOperator.yhid, etid);
                        // With an explicit case id the posted case is used as given; the else
                        // branch further down finds the newest active case instead and repeats the
                        // same steps.
                        if (!string.IsNullOrEmpty(gwezaid))
                        {
                            HighRiskCase gwezamodel = bSjetbjgweza.GetModel(currentOperator.yhid, gwezaid);
                            if (jbmodel != null)
                            {
                                // A closed child is checked before the case, so a child closed on
                                // both levels gets the child-level message.
                                if (jbmodel.ja)
                                {
                                    strMsg = "数据保存失败，该儿童已结案！";
                                }
                                else if (gwezamodel.ja)
                                {
                                    strMsg = "数据保存失败，该儿童高危专案已结案！";
                                }
                                else
                                {

                                // Starts as a fresh object for the insert path; on the update path
                                // it is replaced by the stored record, which can be null if sjid
                                // matches nothing.
                                FollowUpRecord model = new FollowUpRecord();
                                //新增
                                bool bl = string.IsNullOrEmpty(strid);
                                // New records get an id from GetTableid for the operator's unit,
                                // the current user, the resolved case id, zt 0 (active) and
                                // creation and modification times of now.
                                if (bl)
                                {
                                    model.sjid = JDBGeneral.JImportData.GetTableid(currentOperator.dwid);
                                    model.yhid = currentOperator.yhid;
                                    model.gwezaid = gwezaid;
                                    model.cjrq = DateTime.Now;
                                    model.zt = 0;
                                    model.dwid = currentOperator.dwid;
                                    model.last_modified = DateTime.Now;
                                    model.sjmc="高危儿随访";
                                }
                                else
                                {
                                    //修改
                                        model = bSjetbjgwezasfjl.GetModel(currentOperator.yhid, strid);
                                    // Only when the stored record exists are the updater name and
                                    // update times stamped; the field mapping below is skipped for
                                    // a null record.
                                    if (model != null)
                                    {
                                        model.gxczyxm = currentOperator.xm;
                                        model.gxrq = DateTime.Now;
                                        model.last_modified = DateTime.Now;
                                    }
                                }
                                if (model != null)
                                {

                                    // An absent visit date keeps the record's existing rq, so on
                                    // update the stored date is kept and the ages below are
                                    // recomputed from it.
                                    if (!string.IsNullOrEmpty(requst["rq"]))
                                    {
                                        model.rq = JString.GMTToLocal(requst["rq"]);
                                    }
                                    // Age in years and total months are derived from the birth
                                    // date and the visit date; Convert.ToByte throws for values
                                    // outside 0–255, which ends in the catch with that message.
                                    model.nl = Convert.ToByte(ChildBasicBusiness.getYears(jcmodel.csrq, model.rq));
                                    model.yl = Convert.ToByte(ChildBasicBusiness.getTotalMonths(jcmodel.csrq, model.rq));
                                    model.sznl = requst["sznl"];
                                    // The visit unit is taken only when the value is numeric, and
                                    // its display name mc is looked up by that id; a non-numeric
                                    // value is ignored and the previous unit stays.
                                    if (!string.IsNullOrEmpty(requst["sfdwid"]))
                                    {
                                        if (IsNumberic(requst["sfdwid"]))
                                        {
                                            model.sfdwid = requst["sfdwid"];
                                            model.sfdwmc = bDmxtgldwdm.GetModel(currentOperator.yhid, requst["sfdwid"]).mc;
                                        }
                                    }
                                    // A numeric value is treated as a staff id and replaced by
                                    // that person's name xm, anything else is stored as typed;
                                    // gwsfDelete later compares this stored name with the
                                    // operator's name.
                                    if (!string.IsNullOrEmpty(requst["sfys"]))
                                    {
                                        if (IsNumberic(requst["sfys"]))
                                        {
                                            model.sfys = UnitPersonnelBll.GetModel(currentOperator.yhid, requst["sfys"]).xm;
                                        }
                                        else
                                        {
                                            model.sfys = requst["sfys"];
                                        }
                                    }
                                   
                                    // Weight is written only when a value is posted, so a blank
                                    // field on update keeps the stored weight; a non-numeric value
                                    // makes Convert.ToDecimal throw.
                                    if (!string.IsNullOrEmpty(requst["tz"]))
                                    {
                                        model.tz = Convert.ToDecimal(requst["tz"]);
                                    }
                                    // The evaluation strings are copied as sent, so a missing
                                    // field becomes null and overwrites any stored value on
                                    // update.
                                    model.tz_lcpj1 = requst["tz_lcpj1"];
                                    model.tz_lcpj6 = requst["tz_lcpj6"];
                                    if (!string.IsNullOrEmpty(requst["sc"]))
                                    {
                                        model.sc = Convert.ToDecimal(requst["sc"]);
                                    }
                                    model.sc_lcpj1 = requst["sc_lcpj1"];
                                    model.sc_lcpj6 = requst["sc_lcpj6"];
                                    model.sgtz_lcpj1 = requst["sgtz_lcpj1"];
                                    model.sgtz_lcpj6 = requst["sgtz_lcpj6"];
                                    // xss goes through Convert.ToByte, so only whole numbers from
                                    // 0 to 255 are accepted.
                                    if (!string.IsNullOrEmpty(requst["xss"]))
                                    {
                                        model.xss = Convert.ToByte(requst["xss"]);
                                    }
                                    model.xss_pj = requst["xss_pj"];
                                    
                                    model.sffs = requst["sffs"];
                                    // The title set for new records is replaced here by the posted
                                    // sjmc, which is null when the form does not send it.
                                    model.sjmc = requst["sjmc"];
                                    // The entering person is set only on insert; gwesfSaveVal
                                    // later requires it to equal the operator's ryid before an
                                    // update is allowed.
                                    if (bl)
                                    {
                                        model.lrr = requst["lrr"];
                                    }
                                   
                                    // Each checkbox flag is true for any non-empty value and false
                                    // when the field is missing or empty, so the form must post
                                    // every ticked box on each save or an update clears it.
                                    if (!string.IsNullOrEmpty(requst["za_yybl"]))
                                    {
                                        model.za_yybl = true;
                                    }
                                    else
                                    {
                                        model.za_yybl = false;
                                    }
                                    if (!string.IsNullOrEmpty(requst["za_yybl"]))
                                    {
                                        model.za_yybl = true;
                                    }
                                    else
                                    {
                                        model.za_yybl = false;
                                    }
                                    if (!string.IsNullOrEmpty(requst["za_fpe"]))
                                    {
                                        model.za_fpe = true;
                                    }
                                    else
                                    {
                                        model.za_fpe = false;
                                    }
                                    if (!string.IsNullOrEmpty(requst["za_px"]))
                                    {
                                        model.za_px = true;
                                    }
                                    else
                                    {
                                        model.za_px = false;
                                    }
                                    if (!string.IsNullOrEmpty(requst["za_glb"]))
                                    {
                                        model.za_glb = true;
                                    }
                                    else
                                    {
                                        model.za_glb = false;
                                    }
                                    // The free-text note passes through JString.ReplaceAll, the
                                    // same helper that prepares exception messages for the reply.
                                    model.sfjl = JString.ReplaceAll(requst["sfjl"]);
                                    if (!string.IsNullOrEmpty(requst["za_xxb"]))
                                    {
                                        model.za_xxb = true;
                                    }
                                    else
                                    {
                                        model.za_xxb = false;
                                    }
                                    if (!string.IsNullOrEmpty(requst["xxb_xztz"]))
                                    {
                                        model.xxb_xztz = true;
                                    }
                                    else
                                    {
                                        model.xxb_xztz = false;
                                    }
                                    // The conclusion text is copied as sent; the two decimal
                                    // values below are written only when posted, like weight.
                                    model.xxb_xztz_jl = requst["xxb_xztz_jl"];
                                    if (!string.IsNullOrEmpty(requst["xxb_xxbhd_ysz"]))
                                    {
                                        model.xxb_xxbhd_ysz = Convert.ToDecimal(requst["xxb_xxbhd_ysz"]);
                                    }
                                    if (!string.IsNullOrEmpty(requst["xxb_xxbhd_yxz"]))
                                    {
                                        model.xxb_xxbhd_yxz = Convert.ToDecimal(requst["xxb_xxbhd_yxz"]);
                                    }
                                    model.xxb_xzcc = requst["xxb_xzcc"];
                                    if (!string.IsNullOrEmpty(requst["xxb_hgxdc"]))
                                    {
                                        model.xxb_hgxdc =true;
                                    }
                                    else
                                    {
                                        model.xxb_hgxdc = false;
                                    }
                                    model.za_bjzd = requst["za_bjzd"];
                                    model.zdjy = requst["zdjy"];
                                    model.jbzd = requst["jbzd"];
                                    model.zhg = requst["zhg"];
                                    model.zhg_qt = requst["zhg_qt"];
                                    // The appointment date is written only when sent and is
                                    // checked by gwesfSaveVal to lie after the current time.
                                    if (!string.IsNullOrEmpty(requst["yyrq"]))
                                    {
                                        model.yyrq = JString.GMTToLocal(requst["yyrq"]);
                                    }
                                    model.yyrq_xingq = requst["yyrq_xingq"];
                                    // Resolved like sfys: a numeric value is looked up as a staff
                                    // id and stored as that person's name.
                                    if (!string.IsNullOrEmpty(requst["yyys"]))
                                    {
                                        if (IsNumberic(requst["yyys"]))
                                        {
                                            model.yyys = UnitPersonnelBll.GetModel(currentOperator.yhid, requst["yyys"]).xm;
                                        }
                                        else
                                        {
                                            model.yyys = requst["yyys"];
                                        }
                                    }
                                }
                                // The statement is built before validation but executed only when
                                // gwesfSaveVal returns no message, so a failed check writes
                                // nothing.
                                listsql.Add(bSjetbjgwezasfjl.InsertUpdateSqlForValue(model));

                                // Replaces strMsg with the validation result; an empty string
                                // means every rule passed.
                                strMsg = gwesfSaveVal(bl, model);

                                if (string.IsNullOrEmpty(strMsg))
                                {
                                    // Runs the collected statements in one transaction.
                                    DbHelper.ExecuteSqlTran(listsql);

                                    // Returns the record id so the client can send it back as
                                    // sjid, which switches the next save to the update path.
                                    _json.Append("{\"sjid\":\"" + model.sjid + "\"}");

                                    strCode = StatusCode._200;
                                    strMsg = "随访数据保存成功";
                                }

                                }
                            }
                            else
                            {
                                // Reached when the child has no basic record; nothing is saved.
                                strMsg = "未找到该儿童的基本资料";
                            }
                        }
                        else
                        {
                            // Picks the child's newest active case (zt 0, latest jdrq first);
                            // EscapeSql is applied to the posted etid before it is placed in the
                            // query text.
                            object objgweza = DbHelper.GetSingle("select top 1 gwezaid from " + DbHelper._ET + ".dbo.sj_etbj_gweza where etid='" + EscapeSql(requst["etid"]) + "' and zt=0  order by jdrq desc");
                            // With no active case for the child, none of the branches below run
                            // and strMsg stays empty.
                            if (objgweza != null)
                            {
                                // From here the flow matches the branch with an explicit case id,
                                // using the found id instead.
                                gwezaid = objgweza.ToString();
                                HighRiskCase gwezamodel = bSjetbjgweza.GetModel(currentOperator.yhid, gwezaid);
                                if (jbmodel != null)
                                {
                                    if (jbmodel.ja)
                                    {
                                        strMsg = "数据保存失败，该儿童已结案！";
                                    }
                                    else if (gwezamodel.ja)
                                    {
                                        strMsg = "数据保存失败，该儿童高危专案已结案！";
                                    }
                                    else
                                    {
                                        // New or loaded record as above; on insert it is tied to
                                        // the case found by the query.
                                        FollowUpRecord model = new FollowUpRecord();
                                        //新增
                                        bool bl = string.IsNullOrEmpty(strid);
                                        if (bl)
                                        {
                                            model.sjid = JDBGeneral.JImportData.GetTableid(currentOperator.dwid);
                                            model.yhid = currentOperator.yhid;
                                            model.gwezaid = gwezaid;
                                            model.cjrq = DateTime.Now;
                                            model.zt = 0;
                                            model.dwid = currentOperator.dwid;
                                            model.last_modified = DateTime.Now;
                                            model.sjmc = "高危儿随访";
                                        }
                                        else
                                        {
                                            //修改
                                            model = bSjetbjgwezasfjl.GetModel(currentOperator.yhid, strid);
                                            if (model != null)
                                            {
                                                model.gxczyxm = currentOperator.xm;
                                                model.gxrq = DateTime.Now;
                                                model.last_modified = DateTime.Now;
                                            }
                                        }
                                        if (model != null)
                                        {

                                            if (!string.IsNullOrEmpty(requst["rq"]))
                                            {
                                                model.rq = JString.GMTToLocal(requst["rq"]);
                                            }
                                            // Ages again come from the stored birth date and the
                                            // visit date and share the same 0–255 byte limit.
                                            model.nl = Convert.ToByte(ChildBasicBusiness.getYears(jcmodel.csrq, model.rq));
                                            model.yl = Convert.ToByte(ChildBasicBusiness.getTotalMonths(jcmodel.csrq, model.rq));
                                            model.sznl = requst["sznl"];
                                            if (!string.IsNullOrEmpty(requst["sfdwid"]))
                                            {
                                                if (IsNumberic(requst["sfdwid"]))
                                                {
                                                    model.sfdwid = requst["sfdwid"];
                                                    model.sfdwmc = bDmxtgldwdm.GetModel(currentOperator.yhid, requst["sfdwid"]).mc;
                                                }
                                            }
                                            if (!string.IsNullOrEmpty(requst["sfys"]))
                                            {
                                                if (IsNumberic(requst["sfys"]))
                                                {
                                                    model.sfys = UnitPersonnelBll.GetModel(currentOperator.yhid, requst["sfys"]).xm;
                                                }
                                                else
                                                {
                                                    model.sfys = requst["sfys"];
                                                }
                                            }

                                            if (!string.IsNullOrEmpty(requst["tz"]))
                                            {
                                                model.tz = Convert.ToDecimal(requst["tz"]);
                                            }
                                            model.tz_lcpj1 = requst["tz_lcpj1"];
                                            model.tz_lcpj6 = requst["tz_lcpj6"];
                                            if (!string.IsNullOrEmpty(requst["sc"]))
                                            {
                                                model.sc = Convert.ToDecimal(requst["sc"]);
                                            }
                                            model.sc_lcpj1 = requst["sc_lcpj1"];
                                            model.sc_lcpj6 = requst["sc_lcpj6"];
                                            model.sgtz_lcpj1 = requst["sgtz_lcpj1"];
                                            model.sgtz_lcpj6 = requst["sgtz_lcpj6"];
                                            if (!string.IsNullOrEmpty(requst["xss"]))
                                            {
                                                model.xss = Convert.ToByte(requst["xss"]);
                                            }
                                            model.xss_pj = requst["xss_pj"];

                                            model.sffs = requst["sffs"];
                                            model.sjmc = requst["sjmc"];
                                            if (bl)
                                            {
                                                model.lrr = requst["lrr"];
                                            }

                                            // Checkbox flags follow the same rule: any non-empty
                                            // value means true.
                                            if (!string.IsNullOrEmpty(requst["za_yybl"]))
                                            {
                                                model.za_yybl = true;
                                            }
                                            else
                                            {
                                                model.za_yybl = false;
                                            }
                                            if (!string.IsNullOrEmpty(requst["za_fpe"]))
                                            {
                                                model.za_fpe = true;
                                            }
                                            else
                                            {
                                                model.za_fpe = false;
                                            }
                                            if (!string.IsNullOrEmpty(requst["za_px"]))
                                            {
                                                model.za_px = true;
                                            }
                                            else
                                            {
                                                model.za_px = false;
                                            }
                                            if (!string.IsNullOrEmpty(requst["za_glb"]))
                                            {
                                                model.za_glb = true;
                                            }
                                            else
                                            {
                                                model.za_glb = false;
                                            }
                                            model.sfjl = JString.ReplaceAll(requst["sfjl"]);
                                            if (!string.IsNullOrEmpty(requst["za_xxb"]))
                                            {
                                                model.za_xxb = true;
                                            }
                                            else
                                            {
                                                model.za_xxb = false;
                                            }
                                            if (!string.IsNullOrEmpty(requst["xxb_xztz"]))
                                            {
                                                model.xxb_xztz = true;
                                            }
                                            else
                                            {
                                                model.xxb_xztz = false;
                                            }
                                            model.xxb_xztz_jl = requst["xxb_xztz_jl"];
                                            if (!string.IsNullOrEmpty(requst["xxb_xxbhd_ysz"]))
                                            {
                                                model.xxb_xxbhd_ysz = Convert.ToDecimal(requst["xxb_xxbhd_ysz"]);
                                            }
                                            if (!string.IsNullOrEmpty(requst["xxb_xxbhd_yxz"]))
                                            {
                                                model.xxb_xxbhd_yxz = Convert.ToDecimal(requst["xxb_xxbhd_yxz"]);
                                            }
                                            model.xxb_xzcc = requst["xxb_xzcc"];
                                            if (!string.IsNullOrEmpty(requst["xxb_hgxdc"]))
                                            {
                                                model.xxb_hgxdc = true;
                                            }
                                            else
                                            {
                                                model.xxb_hgxdc = false;
                                            }
                                            model.za_bjzd = requst["za_bjzd"];
                                            model.zdjy = requst["zdjy"];
                                            model.jbzd = requst["jbzd"];
                                            model.zhg = requst["zhg"];
                                            model.zhg_qt = requst["zhg_qt"];
                                            if (!string.IsNullOrEmpty(requst["yyrq"]))
                                            {
                                                model.yyrq = JString.GMTToLocal(requst["yyrq"]);
                                            }
                                            model.yyrq_xingq = requst["yyrq_xingq"];
                                            if (!string.IsNullOrEmpty(requst["yyys"]))
                                            {
                                                if (IsNumberic(requst["yyys"]))
                                                {
                                                    model.yyys = UnitPersonnelBll.GetModel(currentOperator.yhid, requst["yyys"]).xm;
                                                }
                                                else
                                                {
                                                    model.yyys = requst["yyys"];
                                                }
                                            }
                                        }
                                        // As in the first branch, the statement only runs if
                                        // validation below returns no message.
                                        listsql.Add(bSjetbjgwezasfjl.InsertUpdateSqlForValue(model));

                                        // Validation applies the same date, duplicate and
                                        // ownership rules as the first branch.
                                        strMsg = gwesfSaveVal(bl, model);

                                        if (string.IsNullOrEmpty(strMsg))
                                        {
                                            DbHelper.ExecuteSqlTran(listsql);

                                            _json.Append("{\"sjid\":\"" + model.sjid + "\"}");

                                            strCode = StatusCode._200;
                                            strMsg = "随访数据保存成功";
                                        }
                                    }
                                }
                                else
                                {
                                    strMsg = "未找到该儿童的基本资料";
                                }
                            }
                        }
                    }
                    else{
                              // Without a child id no save is attempted.
                              strMsg = "数据保存失败，数据错误！";
                    }

                }
            }
            catch (Exception ex)
            {
                // The exception text is passed through ReplaceAll and returned with whatever code
                // was set before the failure.
                strMsg = JString.ReplaceAll(ex.Message);
            }
            // Trailing commas are trimmed from the collected JSON before it is wrapped in the
            // reply under the "data" key.
            return JString.CallBackCode(strCode, strMsg, "data", _json.ToString().TrimEnd(','));
        }

        /// <summary>
        /// Returns the concatenated error messages for a follow-up record, or an empty string when
        /// all checks pass; b is true for a new record. Messages are appended with no separator, so
        /// a future visit date combined with a past appointment yields both texts joined.
        /// </summary>
        private string gwesfSaveVal(bool b, FollowUpRecord model)
        {
            StringBuilder sbstr = new StringBuilder();
            // DateTime.Compare returns a negative value when now is earlier than rq, meaning the
            // visit date lies in the future, which is rejected.
            if (DateTime.Compare(DateTime.Now, model.rq) < 0)
            {
                sbstr.Append("随访日期不能大于当前日期!");
            }

            // The appointment date is checked only when it differs from the null-date value, so a
            // record without an appointment passes.
            if (model.yyrq != DefaultValue.DefaultValueForNullDate)
            {
                // A positive comparison means the appointment is already before the current
                // moment.
                if (DateTime.Compare(DateTime.Now, model.yyrq) > 0)
                {
                    sbstr.Append("预约日期不能小于当前日期!");
                }

                // Equality here means the same tick as DateTime.Now, not the same calendar day.
                if (DateTime.Compare(DateTime.Now, model.yyrq) == 0)
                {
                    sbstr.Append("预约日期不能等于当前日期!");
                }
            }
            // The duplicate-day check applies only to inserts, and only once the date checks have
            // passed.
            if (b)
            {
                if (string.IsNullOrEmpty(sbstr.ToString()))
                {
                    //相同日期重复随访登记检验
                    List<FollowUpRecord> list = bSjetbjgwezasfjl.GetModelFilter(currentOperator.yhid, " and gwezaid='" + EscapeSql(model.gwezaid) + "'   and  convert(varchar(10),rq,120)=convert(varchar(10),'" + model.rq.ToString("yyyy-MM-dd", System.Globalization.CultureInfo.InvariantCulture) + "',120) and zt=0");
                    // Both sides are reduced to yyyy-MM-dd through style 120, so any other active
                    // record of the same case on the same calendar day blocks the insert, whatever
                    // its time of day.
                    if (list.Count > 0)
                    {
                        sbstr.Append("该儿童当日已有随访记录存在!");
                    }
                }
            }
            // Updates must pass two ownership checks: the record's unit must be one the operator
            // may edit, and lrr must equal the operator's ryid.
            if (!b)
            {
                if (!bLoginCzy.checkGxdw(currentOperator, model.dwid))
                {
                    sbstr.Append("非本单位(辖区单位)数据不能修改");
                }
                if (model.lrr != currentOperator.ryid)
                {
                    sbstr.Append("非当前操作员录入数据不能修改");
                }

            }
           

            // Callers treat any non-empty result as a refusal and show it as the reply message.
            return sbstr.ToString();
        }

        /// <summary>
        /// Builds the form data for one child: demographic and parent fields, then one record type
        /// chosen by lx. The record types are the follow-up "gwesf", the health check "jkjc", or an
        /// appointment notice for any other value. When the record is not found, default values for
        /// a new entry are filled in instead.
        /// </summary>
        public string readSfjl()
        {
            try
            {
                string etid = requst["etid"];
                string sjid = requst["sjid"];
                string lx = requst["lx"];
                // The child must have an active row in sj_et_xse; without it, and without a
                // matching jcmodel, the reply is an empty JSON object with the success code.
                object obj = DbHelper.GetSingle("select top 1 etid from " + DbHelper._ET + ".dbo.sj_et_xse where etid='" + EscapeSql(requst["etid"]) + "' and zt=0 ");
                var json = new Newtonsoft.Json.Linq.JObject();
                ChildRecord jcmodel = ChildInfoBusiness.GetModel(currentOperator.yhid, etid);
                //基本信息
                if (obj != null)
                {
                    if (jcmodel != null)
                    {
                        json.Add("etid", jcmodel.etid);
                        json.Add("xm", jcmodel.xm);
                        json.Add("xb", jcmodel.xb);
                        json.Add("csrq", jcmodel.csrq);
                        // The ID type is a constant label, not read from the record.
                        json.Add("sfz_lx", "身份证号码");
                        json.Add("sfz_hm", jcmodel.sfz_hm);
                        json.Add("hkdz_arrdqid", jcmodel.hkdz_arrdqid);
                        json.Add("jtzz_arrdqid", jcmodel.jtzz_arrdqid);
                        json.Add("gsdwid", jcmodel.gsdwid);
                        json.Add("fq_xm", jcmodel.fq_xm);
                        json.Add("lxdh_fq", jcmodel.lxdh_fq);
                        // Parent birth dates equal to the null-date value are left out rather than
                        // sent as that value; yc and cc below follow the same rule with the byte
                        // value.
                        if (jcmodel.fq_csrq != DefaultValue.DefaultValueForNullDate)
                            json.Add("fq_csrq", jcmodel.fq_csrq);
                        json.Add("mq_xm", jcmodel.mq_xm);
                        json.Add("lxdh_mq", jcmodel.lxdh_mq);
                        if (jcmodel.mq_csrq!=DefaultValue.DefaultValueForNullDate)
                            json.Add("mq_csrq", jcmodel.mq_csrq);
                        json.Add("lxdh", jcmodel.lxdh);
                        json.Add("xsesc_sm", jcmodel.xsesc_sm);
                        json.Add("csqk", jcmodel.csqk);
                        json.Add("hjfl", jcmodel.hjfl);
                        json.Add("jsyy", jcmodel.jsyy);
                        json.Add("zx", jcmodel.zx);
                        if (jcmodel.yc != DefaultValue.DefaultValueForByte)
                            json.Add("yc", jcmodel.yc);
                        if (jcmodel.cc != DefaultValue.DefaultValueForByte)
                            json.Add("cc", jcmodel.cc);
                        json.Add("fmfs", jcmodel.fmfs);
                        // Parent occupations and tlsc come from a separate condition record and
                        // are added only when it exists.
                        ChildBasicCondition jcqkmodel = bSjetxsejbqk.GetModel(etid, currentOperator.yhid);
                        if (jcqkmodel != null)
                        {
                            json.Add("fq_zy", jcqkmodel.fq_zy);
                            json.Add("mq_zy", jcqkmodel.mq_zy);
                            json.Add("tlsc", jcqkmodel.tlsc);
                        }
                        // The archive label depends on whether an active sj_etbj_jbzl row with jd
                        // = 1 exists for the child.
                        object objjb = DbHelper.GetSingle("select top 1 etid from " + DbHelper._ET + ".dbo.sj_etbj_jbzl where etid='" + EscapeSql(requst["etid"]) + "' and zt=0  and jd=1");
                        if (objjb != null)
                        {
                            json.Add("jd", "已建档");
                        }
                        else
                        {
                            json.Add("jd", "未建档");
                        }
                        //随访
                        if (lx == "gwesf")
                        {
                            FollowUpRecord model = bSjetbjgwezasfjl.GetModel(currentOperator.yhid, sjid);
                            if (model != null)
                            {
                                // The serialized record is merged into the object, so record
                                // properties with the same names as the child fields above replace
                                // them.
                                json.Merge(JObject.Parse(JsonHelper.SerializeObject(model)));
                                // Each numeric field is removed and re-added so a value equal to
                                // its default sentinel is sent as an empty string instead of the
                                // number.
                                json.Remove("tz");
                                if (model.tz != DefaultValue.DefaultValueForDecimal)
                                    json.Add("tz", model.tz);
                                else
                                    json.Add("tz", "");

                                json.Remove("sc");
                                if (model.sc != DefaultValue.DefaultValueForDecimal)
                                    json.Add("sc", model.sc);
                                else
                                    json.Add("sc", "");

                                json.Remove("xss");
                                // xss is compared with the int sentinel although it is written as
                                // a byte in SaveSfjl.
                                if (model.xss != DefaultValue.DefaultValueForInt)
                                    json.Add("xss", model.xss);
                                else
                                    json.Add("xss", "");

                                json.Remove("xxb_xxbhd_ysz");
                                if (model.xxb_xxbhd_ysz != DefaultValue.DefaultValueForDecimal)
                                    json.Add("xxb_xxbhd_ysz", model.xxb_xxbhd_ysz);
                                else
                                    json.Add("xxb_xxbhd_ysz", "");

                                json.Remove("xxb_xxbhd_yxz");
                                if (model.xxb_xxbhd_yxz != DefaultValue.DefaultValueForDecimal)
                                    json.Add("xxb_xxbhd_yxz", model.xxb_xxbhd_yxz);
                                else
                                    json.Add("xxb_xxbhd_yxz", "");
                            }
                            else
                            {
                                //默认值
                                json.Add("sfrq", DateTime.Now);
                                // Defaults for a new follow-up: the operator's unit and personnel
                                // id, visit type, guidance text and a preset value for yq_hb.
                                json.Add("sfdwid", currentOperator.dwid);
                                json.Add("sfys", currentOperator.ryid);
                                json.Add("sffs", "门诊");
                                json.Add("zdjy", "合理膳食,生长发育,疾病预防,预防伤害,口腔保健,其他：中医指导");
                                json.Add("yq_hb", "无");
                            }
                        }
                        //健康检查
                        else if(lx == "jkjc")
                        {
                            // The health-check branch reads by the same sjid and maps the check's
                            // date, unit and doctor onto the follow-up names sfrq, sfdwid and
                            // sfys.
                            HealthCheckup model = ChildCheckBusiness.GetModel(currentOperator.yhid, sjid);
                            if (model != null)
                            {
                                json.Add("sfrq", model.rq);
                                json.Add("sfdwid", model.jcdwid);
                                json.Add("sfys", model.jcys);
                                // Merged after sfrq, sfdwid and sfys are added, so same-named
                                // properties of the check can overwrite them.
                                json.Merge(JObject.Parse(JsonHelper.SerializeObject(model)));
                                json.Remove("tz");
                                if (model.tz != DefaultValue.DefaultValueForDecimal)
                                    json.Add("tz", model.tz);
                                else
                                    json.Add("tz", "");

                                json.Remove("sc");
                                if (model.sc != DefaultValue.DefaultValueForDecimal)
                                    json.Add("sc", model.sc);
                                else
                                    json.Add("sc", "");
                                json.Remove("xss");
                                if (model.xss != DefaultValue.DefaultValueForInt)
                                    json.Add("xss", model.xss);
                                else
                                    json.Add("xss", "");
                            }
                            else
                            {
                                //默认值
                                json.Add("sfrq", DateTime.Now);
                                json.Add("sfdwid", currentOperator.dwid);
                                json.Add("sfys", currentOperator.ryid);
                                json.Add("sffs", "门诊");
                                json.Add("zdjy", "合理膳食,生长发育,疾病预防,预防伤害,口腔保健,其他：中医指导");
                                json.Add("yq_hb", "无");
                            }
                        }
                        else
                        {
                            // Any lx other than the two above reads an appointment notice, and its
                            // tz property is dropped from the merged result.
                            AppointmentNotice model = bSjetbjyytz.GetModel(currentOperator.yhid, sjid);
                            if (model != null)
                            {
                                json.Merge(JObject.Parse(JsonHelper.SerializeObject(model)));
                                json.Remove("tz");
                            }
                            else
                            {
                                //默认值
                                json.Add("sfrq", DateTime.Now);
                                json.Add("sfdwid", currentOperator.dwid);
                                json.Add("sfys", currentOperator.ryid);
                                json.Add("sffs", "门诊");
                                json.Add("zdjy", "合理膳食,生长发育,疾病预防,预防伤害,口腔保健,其他：中医指导");
                                json.Add("yq_hb", "无");
                            }
                        }

                    }
                }
                // Success is reported when no earlier step left a message, including when nothing
                // was found.
                if (string.IsNullOrEmpty(strMsg))
                {
                    strCode = StatusCode._200;
                    strMsg = "数据读取成功";
                    // The whole object is serialized once into _json, which CallBackCode wraps
                    // under "data".
                    _json.Append(JsonHelper.SerializeObject(json));
                }
            }
            catch (Exception ex)
            {
                // A failure keeps the previous strCode and returns only the exception message.
                strMsg = JString.ReplaceAll(ex.Message.ToString());
            }
            return JString.CallBackCode(strCode, strMsg, "data", _json.ToString().TrimEnd(','));
        }
        /// <summary>
        /// Marks one follow-up or appointment record as deleted by setting zt to 1 and recording
        /// who deleted it and when. Health checks are refused. This method has no try/catch, so
        /// exceptions from lookups or the transaction reach its caller.
        /// </summary>
        public string gwsfDelete()
        {
            ArrayList listsql = new ArrayList();
            ArrayList ListRz = new ArrayList();
            // Both the child and the follow-up record are loaded before any check; model is null
            // when sjid belongs to an appointment notice.
            ChildBasicInfo jbmodel = ChildBasicBusiness.GetModel(currentOperator.yhid, requst["etid"]);
            FollowUpRecord model = bSjetbjgwezasfjl.GetModel(currentOperator.yhid, requst["sjid"]);
            string lx = requst["lx"];
            // A child that is closed (ja) or transferred out (zc) blocks deletion before the
            // permission check runs.
            if (jbmodel != null && (jbmodel.ja || jbmodel.zc))
            {
                strMsg = "儿童档案已转出活结案，不能删除";
            }
            else
            {
                // Same permission resource as saving, with the "delete" action.
                if (bLoginCzy.AppCheckOperator(currentOperator, "sj_etbj_gweza_sfjl", "delete", ref strCode, ref strMsg))
                {
                    //删除
                    if (model != null && model.dwid != currentOperator.dwid)
                    {
                        // Unit ownership is compared directly with the operator's dwid, unlike the
                        // wider checkGxdw rule used for updates.
                        strMsg = "非本单位数据不能删除";
                    }
                    // The stored sfys is the doctor's name as written by SaveSfjl, so only the
                    // operator whose name matches may delete.
                    if (model != null && model.sfys != currentOperator.xm)
                    {
                        strMsg = "非当前操作员录入数据不能删除";
                    }
                    else if (lx == "gwesf" && model == null)
                    {
                        // For lx "gwesf" the record must exist.
                        strMsg = "数据删除失败，未找到该数据";
                    }
                    else if(lx=="jkjc")
                    {
                        // Health checks are never deleted through this method.
                        strMsg = "健康检查数据不允许删除";
                    }
                    else if(lx == "gwesf")
                    {
                        // Soft delete: zt 1 plus the deleter's id, name and time, written with an
                        // update statement; zt 0 is the active filter used by the queries
                        // elsewhere in this class.
                        model.zt = 1;
                        model.scczyid = currentOperator.ryid;
                        model.scczyxm = currentOperator.xm;
                        model.scrq = DateTime.Now;
                        model.last_modified = DateTime.Now;

                        listsql.Add(bSjetbjgwezasfjl.UpdateSql(model));
                    }
                    else
                    {
                        // Any other lx is treated as an appointment notice and loaded by the same
                        // sjid.
                        AppointmentNotice yymodel = bSjetbjyytz.GetModel(currentOperator.yhid, requst["sjid"]);
                        if (yymodel == null)
                        {
                            strMsg = "数据删除失败，未找到该数据";
                        }
                        else
                        {
                            yymodel.zt = 1;
                            yymodel.scczyid = currentOperator.ryid;
                            yymodel.scczyxm = currentOperator.xm;
                            yymodel.scrq = DateTime.Now;
                            yymodel.last_modified = DateTime.Now;

                            listsql.Add(bSjetbjyytz.UpdateSql(yymodel));
                        }
                    }

                    // Only when no check left a message is the transaction run and success
                    // reported.
                    if (string.IsNullOrEmpty(strMsg))
                    {
                        DbHelper.ExecuteSqlTran(listsql);

                        strCode = StatusCode._200;
                        strMsg = "数据删除成功";

                        // Statements in ListRz run on a background task after the reply is
                        // prepared; errors there are written through bRzexcption and do not change
                        // the result.
                        Task tasktest = new Task(() =>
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
                        tasktest.Start();
                    }
                }
            }

            // The reply carries the code and message set above and whatever _json holds.
            return JString.CallBackCode(strCode, strMsg, "data", _json.ToString().TrimEnd(','));
        }
    }
}
