/*
 * Serves request handlers for child health records. One handler builds an opening view that
 * gathers a child's identity, archive status, order report and survey report. The others load,
 * save, soft-delete and search infant information, first-diagnosis records and screening records.
 * Every handler reads form values from requst, scopes lookups by currentOperator's yhid or dwid,
 * and reports through the shared strCode, strMsg and _json fields, which CallBackCode wraps into
 * the response. Save handlers either create a record with fresh ids or reload and patch an
 * existing one, then add one SQL statement to a list and run it as a transaction only while strMsg
 * is still empty. Delete handlers set zt=1 on a row instead of removing it, and the filtered reads
 * keep only zt=0.
 */
using System;
using System.Collections.Generic;
using System.Runtime.CompilerServices;
using System.Data;
using System.Collections;
using System.Linq;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System.Web;
using JGeneral;
using JDBGeneral;
using DataModels;
using BusinessLogic;
namespace AppEtbj
{
    public partial class ChildHealthHandler
    {
        /// <summary>
        /// Builds the opening payload for a visit. The top level holds child identity, archive
        /// status and the merged order report, "wybg" holds the survey report, "yszd" is an empty
        /// object, and "editObj" carries the identifiers the client needs to edit the visit.
        /// </summary>
        public string etJkjcInit()
        {
            try
            {
                var Jo = new JObject();
                var Jo1 = new JObject();
                var jyJArry = new JArray();
                var yszd = new JObject();
                var jzeditJson = new JObject();
                String jzid = requst["jzid"];
                String sjid = requst["sjid"];
                String grid = requst["grid"];
                String ghid = requst["ghid"];
                String jzkh = requst["jzkh"];
                // A request without etid falls back to patientid, so both parameter names reach
                // the same lookups below.
                String etid = requst["etid"]==null?requst["patientid"]: requst["etid"];
                Jo.Add("etid", etid);
                Jo.Add("csrq", requst["csrq"]);
                // The child record may be null; in that case hkdz_arrdqid is left out of the
                // payload and sfz_hm is sent as an empty string.
                ChildRecord et_model = BusinessLogic.ChildInfoBusiness.GetModel(currentOperator.yhid, etid);
                if (et_model != null)
                {
                    Jo.Add("hkdz_arrdqid", et_model.hkdz_arrdqid);
                }
                string icbmz = string.IsNullOrEmpty(requst["clid"]) ? requst["tgcl"] : requst["clid"];
                ChildBasicCondition Xsejbqk = BusinessLogic.bSjetxsejbqk.GetModel(etid, currentOperator.yhid);
                ChildBasicInfo Etbjjbzl = BusinessLogic.ChildBasicBusiness.GetModel(currentOperator.yhid, etid);
                HealthCheckup Etbjjkjc= BusinessLogic.ChildCheckBusiness.GetModel(currentOperator.yhid, etid);
                VisitRecord Fybjjzjl = BusinessLogic.bSjfybjjzjl.GetModel(currentOperator.yhid, jzid);
                MaternalPersonInfo Fybjgrxx = BusinessLogic.bSjfybjgrxx.GetModel(currentOperator.yhid, grid);
                jzeditJson.Add("grid", grid);
                jzeditJson.Add("etid", etid);
                jzeditJson.Add("daid", etid);
                jzeditJson.Add("jzid", jzid);
                jzeditJson.Add("jzkh", jzkh);
                jzeditJson.Add("ghid", ghid);
                jzeditJson.Add("sjid", sjid);
                // ckdj is sent as false from this handler.
                jzeditJson.Add("ckdj", false);
                // jd reports whether basic archive info exists: "已建档" when ChildBasicInfo was
                // found, "未建档" otherwise.
                Jo.Add("jd", Etbjjbzl != null ? "已建档" : "未建档");
                jzeditJson.Add("sfz_hm", et_model != null ? et_model.sfz_hm : "");
  
                // patientid is added to editObj only when both the basic info and its linked card
                // (looked up by kxxid within the operator's unit) are found.
                if (Etbjjbzl != null)
                {
                    MaternalCardInfo Fybjkxx = BusinessLogic.bSjfybjkxx.GetModel(currentOperator.yhid, Etbjjbzl.kxxid, currentOperator.dwid);
                    if (Fybjkxx != null)
                    {
                        jzeditJson.Add("patientid", Fybjkxx.patientid);
                    }
                  
                }
                // The order report is merged into Jo rather than nested, so its keys land at the
                // top level; with Newtonsoft's default merge, scalar keys that Jo already holds
                // take the incoming values and new keys are appended.
                JObject yzjyJson = AppYcf.OrderRecordService.yzBgdObj(currentOperator, Fybjgrxx, Fybjjzjl, "jzid", jzid, jzkh);
                Jo.Merge(yzjyJson);
                JObject wybgJson = new JObject(); ;
                AppYcf.ParentVisitSurveyReport wybg = new AppYcf.ParentVisitSurveyReport(requst, currentOperator);
                wybgJson = wybg.wybgdObj(Fybjgrxx, Fybjjzjl, jzid, jzkh);
                // JObject.Add throws when the key already exists, so if the merged report
                // contained wybg, yszd or editObj, the handler would fall into the catch and
                // return that exception's message.
                Jo.Add("wybg", wybgJson);
                Jo.Add("yszd", yszd);
                Jo.Add("editObj", jzeditJson);
                strCode = StatusCode._200;
                strMsg = "数据提交成功";
                // _json is a shared buffer; the return trims trailing commas from it before
                // wrapping.
                _json.Append(JsonHelper.SerializeObject(Jo));
            }
            catch (Exception ex)
            {
                // The exception text, passed through ReplaceAll, becomes the message, and strCode
                // is left as it was.
                strMsg = ex.Message.ToString().ReplaceAll();
            }
            return strCode.CallBackCode(strMsg, "data", _json.ToString().TrimEnd(','));
        }

        //婴儿信息
        public string chd_yexxInit()
        {
            // Loads the first active infant record whose etid matches; the filter uses etid alone,
            // so when several active rows match, the one returned is whichever GetModelFilter
            // lists first.
            try
            {
                String etid = requst["etid"];
                String yeid = requst["yeid"];
                JObject Jo = new JObject();
                // Single quotes in etid are doubled before it is spliced into the filter, and a
                // null etid becomes an empty string; for example, O'Neil is sent as
                // etid='O''Neil'.
                List<InfantRecord> yexxModel = BusinessLogic.bSjetxxbyexx.GetModelFilter(currentOperator.yhid,"and zt=0 and etid='" + (etid ?? string.Empty).Replace("'", "''") + "'");
                // With no match, Jo stays an empty object and the client still receives a 200 with
                // "{}".
                if (yexxModel.Count > 0)
                {
                    Jo = JObject.Parse(JsonHelper.SerializeObject(yexxModel[0]));
                }
                
                // Success is set only when nothing earlier has written to strMsg.
                if (string.IsNullOrEmpty(strMsg))
                {
                    strCode = StatusCode._200;
                    strMsg = "数据读取成功";
                    _json.Append(JsonHelper.SerializeObject(Jo));
                }
            }
            catch (Exception ex)
            {
                strMsg = ex.Message.ToString().ReplaceAll();
            }
            return strCode.CallBackCode(strMsg, "data", _json.ToString().TrimEnd(','));
        }
        //提交婴儿信息
        public string chd_yexxSave()
        {
            // Creates or updates an infant record. The permission check on sj_et_xxb_yexx with
            // action add gates the whole save; strCode and strMsg are passed by ref so the check
            // can fill them in when it refuses.
            try
            {
                if (bLoginCzy.AppCheckOperator(currentOperator, "sj_et_xxb_yexx", "add", ref strCode, ref strMsg))
                {
                    ArrayList Sqllist = new ArrayList();
                    string etid = requst["etid"];
                    string yeid = requst["yeid"];
                    ChildRecord Etl = BusinessLogic.ChildInfoBusiness.GetModel(currentOperator.yhid, etid);
                    ChildBasicInfo Etbjjbzl = BusinessLogic.ChildBasicBusiness.GetModel(currentOperator.yhid, etid);
                    ChildBasicCondition Xsejbqk = new ChildBasicCondition();
                    InfantRecord yexx = new InfantRecord();
                    // A blank or whitespace yeid means a new record; any other value is treated as
                    // the id of a stored one.
                    Boolean boolAdd = string.IsNullOrWhiteSpace(yeid);
                    if (boolAdd)
                    {
                        // When the request has no etid, the new record receives a freshly
                        // generated id as its etid instead of one taken from the request.
                        yexx.etid = requst["etid"]==null? JImportData.GetTableid(currentOperator.dwid): requst["etid"];
                        yexx.yeid = JImportData.GetTableid(currentOperator.dwid);
                        yexx.yhid = currentOperator.yhid;
                        yexx.dwid = currentOperator.dwid;
                        yexx.last_modified = DateTime.Now;
                        yexx.zt = 0;
                        yexx.cjrq = DateTime.Now;
                        yexx.cjczyxm = currentOperator.xm;
                    }
                    else
                    {
                        // On the edit path the stored record is reloaded and only its audit fields
                        // are stamped; a missing record sets strMsg, which later blocks the write.
                        yexx = BusinessLogic.bSjetxxbyexx.GetModel(currentOperator.yhid, yeid);
                        if (yexx == null)
                        {
                            strMsg = "数据保存失败，访视数据发生错误";
                        }
                        else
                        {
                            yexx.gxczyxm = currentOperator.xm;
                            yexx.gxrq = DateTime.Now;
                            yexx.last_modified = DateTime.Now;
                            yexx.zt = 0;
                        }
                    }
                    // For these text fields, a missing key keeps the stored value, while a key
                    // that is present, even an empty one, overwrites it.
                    yexx.xm = requst["xm"] == null ? yexx.xm : requst["xm"].ToString();
                    yexx.sznl = requst["sznl"] == null ? yexx.sznl : requst["sznl"].ToString();
                    // tsqk is handled differently: a missing or empty value stores "无", so the
                    // field is never saved blank.
                    if (!string.IsNullOrEmpty(requst["tsqk"]))
                    {
                        yexx.tsqk = requst["tsqk"].ToString();
                    }
                    else
                        yexx.tsqk = "无";
                    // Dates arrive as GMT strings and are converted with GMTToLocal before
                    // storage.
                    yexx.csrq = requst["csrq"] == null ? yexx.csrq : requst["csrq"].ToString().GMTToLocal();
                    yexx.djsj = requst["djsj"] == null ? yexx.djsj : requst["djsj"].ToString().GMTToLocal();
                    // Numeric fields change only when a non-empty value is sent. Convert.ToByte
                    // throws on text or on anything above 255, for example "300", and the catch
                    // returns that message without saving.
                    if (!string.IsNullOrEmpty(requst["yz2"]))
                    {
                        yexx.yz2 = requst["yz2"] == null ? yexx.yz2 : Convert.ToByte(requst["yz2"].ToString());
                    }
                    if (!string.IsNullOrEmpty(requst["tz"]))
                    {
                        yexx.tz = requst["tz"] == null ? yexx.tz : Convert.ToDecimal(requst["tz"].ToString());
                    }
                    yexx.zyh = requst["zyh"] == null ? yexx.zyh : requst["zyh"].ToString();
                    yexx.lxr1 = requst["lxr1"] == null ? yexx.lxr1 : requst["lxr1"].ToString();
                    yexx.lxr1_dh = requst["lxr1_dh"] == null ? yexx.lxr1_dh : requst["lxr1_dh"].ToString();
                    yexx.lxr2 = requst["lxr2"] == null ? yexx.lxr2 : requst["lxr2"].ToString();
                    yexx.lxr2_dh = requst["lxr2_dh"] == null ? yexx.lxr2_dh : requst["lxr2_dh"].ToString();
                    yexx.lxr3 = requst["lxr3"] == null ? yexx.lxr3 : requst["lxr3"].ToString();
                    yexx.lxr3_dh = requst["lxr3_dh"] == null ? yexx.lxr3_dh : requst["lxr3_dh"].ToString();


                    //故意这样写的 几个地址都设置的相同的值，后期不用动代码
                    String dqid = BusinessLogic.RegionBusiness.GetDqid(requst["jtzz_dqid"] == null ? Etl?.jtzz_dqid : Convert.ToString(requst["jtzz_dqid"]));
                    AdminRegion model = BusinessLogic.RegionBusiness.GetModel(currentOperator.yhid, dqid);
                    if (model != null)
                    {
                        yexx.jtzz_arrdqid = model.arrdqid;
                        yexx.jtzz_dqid = model.dqid;
                        yexx.jtzz_dqfhmc = model.dqfhmc;
                    }
                    yexx.jtzz_mx = requst["jtzz_mx"] == null ? Etl?.jtzz_mx : Convert.ToString(requst["jtzz_mx"]);

                    // hkdz_dqid is resolved the same way, and when a region is found its values
                    // are written into the same jtzz fields, so this second lookup takes
                    // precedence whenever it succeeds.
                    String dqidHkdz = BusinessLogic.RegionBusiness.GetDqid(requst["hkdz_dqid"] == null ? Etl?.hkdz_dqid : Convert.ToString(requst["hkdz_dqid"]));
                    model = BusinessLogic.RegionBusiness.GetModel(currentOperator.yhid, dqidHkdz);
                    if (model != null)
                    {
                        yexx.jtzz_arrdqid = model.arrdqid;
                        yexx.jtzz_dqid = model.dqid;
                        yexx.jtzz_dqfhmc = model.dqfhmc;
                    }
                    // These flags are only ever set to true: any non-empty value turns them on,
                    // and omitting them leaves the stored value in place, so this save cannot
                    // clear them.
                    if (!string.IsNullOrEmpty(requst["cqcsxxbqz"]))
                    {
                        yexx.cqcsxxbqz = true;
                    }
                    if (!string.IsNullOrEmpty(requst["qszqtys"]))
                    {
                        yexx.qszqtys = true;
                    }
                    // A numeric djys is taken as a personnel id and replaced by that person's
                    // name; if the lookup fails, the field keeps its previous value. A non-numeric
                    // value, including an empty or missing one, is stored exactly as sent.
                    if (!string.IsNullOrEmpty(requst["djys"]) && IsNumberic(requst["djys"]))
                    {
                        if (UnitPersonnelBll.GetModel(currentOperator.yhid, requst["djys"]) != null)
                            yexx.djys = UnitPersonnelBll.GetModel(currentOperator.yhid, requst["djys"]).xm;
                    }
                    else
                    {
                        yexx.djys = requst["djys"];
                    }
                    // djdwid is stored only when it is numeric, and djdwmc is filled from the unit
                    // code table when that id is found there.
                    if (!string.IsNullOrEmpty(requst["djdwid"]) && IsNumberic(requst["djdwid"]))
                    {
                        yexx.djdwid = requst["djdwid"];
                        if (bDmxtgldwdm.GetModel(currentOperator.yhid, requst["djdwid"]) != null)
                            yexx.djdwmc = bDmxtgldwdm.GetModel(currentOperator.yhid, requst["djdwid"]).mc;
                    }
                    // InsertUpdateSqlForValue yields a single statement for both new and existing
                    // records. It is built even when strMsg is already set, but it runs only when
                    // strMsg is empty.
                    Sqllist.Add(bSjetxxbyexx.InsertUpdateSqlForValue(yexx));
                    if (string.IsNullOrEmpty(strMsg))
                    {
                        DbHelper.ExecuteSqlTran(Sqllist);
                        strCode = StatusCode._200;
                        strMsg = "数据保存成功";
                        // The saved record, including any generated ids, is echoed back so the
                        // client can keep yeid for later edits.
                        _json.Append(JsonHelper.SerializeObject(yexx));
                    }
                    else
                    {
                        strMsg = strMsg;
                    }

                }
            }
            catch (Exception ex)
            {
                strMsg = ex.Message.ToString().ReplaceAll();
            }
            return strCode.CallBackCode(strMsg, "data", _json.ToString().TrimEnd(','));
        }

        //婴儿信息删除
        public string chd_yexxDelete()
        {
            // Soft-deletes an infant record after the delete permission check on sj_et_xxb_yexx.
            try
            {
                if (bLoginCzy.AppCheckOperator(currentOperator, "sj_et_xxb_yexx", "delete", ref strCode, ref strMsg))
                {
                    // Clears whatever the permission check left in strMsg, so the messages below
                    // start from empty.
                    strMsg = string.Empty;
                    string etid = requst["etid"];
                    string yeid = requst["yeid"];
                    // The guard requires etid, while the record itself is fetched by yeid.
                    if (!string.IsNullOrEmpty(etid))
                    {
                        InfantRecord yexx = bSjetxxbyexx.GetModel(currentOperator.yhid,yeid);

                        if (yexx != null)
                        {
                            ArrayList Sqllist = new ArrayList();
                            // zt=1 marks the row as deleted, which hides it from the zt=0 filters
                            // in the init and search handlers; the deleter's name, id and time are
                            // recorded with it.
                            yexx.zt = 1;
                            yexx.scczyxm = currentOperator.xm;
                            yexx.scczyid = currentOperator.ryid;
                            yexx.scrq = System.DateTime.Now;
                            Sqllist.Add(bSjetxxbyexx.UpdateSql(yexx));
                            // ExecuteSqlTranVal must return true before the list is run through
                            // ExecuteSqlTran and success is reported; otherwise strMsg holds
                            // whatever that call wrote into it.
                            if (DbHelper.ExecuteSqlTranVal(Sqllist, ref strMsg))
                            {
                                DbHelper.ExecuteSqlTran(Sqllist);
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
                strMsg = ex.Message.ToString().ReplaceAll();
            }
            // Delete responses always carry "[]" as data, whatever the outcome.
            return strCode.CallBackCode(strMsg, "data", "[]");
        }

        //首诊信息
        public string chd_zdInit()
        {
            // Loads the first active diagnosis record for etid, using the same quote doubling as
            // the infant lookup, then adds xm, xb, csrq, mq_xm and jsyy from the child record.
            try
            {
                string etid = requst["etid"];
                string sjid = requst["sjid"];
                JObject Jo = new JObject();
                List<DiagnosisRecord> zdModel = BusinessLogic.bSjetxxbzdjl.GetModelFilter(currentOperator.yhid, "and zt=0 and etid='" + (etid ?? string.Empty).Replace("'", "''") + "'");
                // With no diagnosis found, Jo starts empty and may carry only the child fields.
                if (zdModel.Count > 0)
                {
                    Jo = JObject.Parse(JsonHelper.SerializeObject(zdModel[0]));
                }
                ChildRecord et = ChildInfoBusiness.GetModel(currentOperator.yhid,etid);
                // JObject.Add throws if the serialized diagnosis already contains one of these
                // keys, which sends the handler to the catch; when no child record exists, the
                // payload holds only the diagnosis fields.
                if(et!=null)
                {
                    Jo.Add("xm", et.xm);
                    Jo.Add("xb", et.xb);
                    Jo.Add("csrq", et.csrq);
                    Jo.Add("mq_xm", et.mq_xm);
                    Jo.Add("jsyy", et.jsyy);
                }
                
                if (string.IsNullOrEmpty(strMsg))
                {
                    strCode = StatusCode._200;
                    strMsg = "数据读取成功";
                    _json.Append(JsonHelper.SerializeObject(Jo));
                }
            }
            catch (Exception ex)
            {
                strMsg = ex.Message.ToString().ReplaceAll();
            }
            return strCode.CallBackCode(strMsg, "data", _json.ToString().TrimEnd(','));
        }
        //提交首诊信息
        public string chd_zdSave()
        {
            // Creates or updates a diagnosis record keyed by sjid, following the same
            // permission-gated, patch-then-write flow as the infant save.
            try
            {
                if (bLoginCzy.AppCheckOperator(currentOperator, "sj_et_xxb_zdjl", "add", ref strCode, ref strMsg))
                {
                    ArrayList Sqllist = new ArrayList();
                    string etid = requst["etid"];
                    string sjid = requst["sjid"];
                    ChildRecord Etl = BusinessLogic.ChildInfoBusiness.GetModel(currentOperator.yhid, etid);
                    ChildBasicInfo Etbjjbzl = BusinessLogic.ChildBasicBusiness.GetModel(currentOperator.yhid, etid);
                    ChildBasicCondition Xsejbqk = new ChildBasicCondition();
                    DiagnosisRecord zdjl = new DiagnosisRecord();
                    Boolean boolAdd = string.IsNullOrWhiteSpace(sjid);
                    // A missing etid only records a message; the record is still assembled, but
                    // the later strMsg check prevents the write.
                    if (string.IsNullOrEmpty(etid))
                    {
                        strMsg = "请先选择一个儿童";
                    }
                    if (boolAdd)
                    {
                        // A new diagnosis row gets an sjid generated for the operator's unit and
                        // is linked to the given etid.
                        zdjl.sjid = JImportData.GetTableid(currentOperator.dwid);
                        zdjl.etid = etid;
                        zdjl.yhid = currentOperator.yhid;
                        zdjl.dwid = currentOperator.dwid;
                        zdjl.last_modified = DateTime.Now;
                        zdjl.zt = 0;
                        zdjl.cjrq = DateTime.Now;
                        zdjl.cjczyxm = currentOperator.xm;
                    }
                    else
                    {
                        // An update stamps only last_modified and zt, whereas the infant save also
                        // records the updater's name and time.
                        zdjl = BusinessLogic.bSjetxxbzdjl.GetModel(currentOperator.yhid, sjid);
                        if (zdjl == null)
                        {
                            strMsg = "数据保存失败，访视数据发生错误";
                        }
                        else
                        {
                            zdjl.last_modified = DateTime.Now;
                            zdjl.zt = 0;
                        }
                    }
                    // Every text field here follows the rule that a missing key keeps the stored
                    // value and a present key overwrites it; zdsj is also converted from GMT.
                    zdjl.zdsj = requst["zdsj"] == null ? zdjl.zdsj : requst["zdsj"].ToString().GMTToLocal();
                    zdjl.sznl = requst["sznl"] == null ? zdjl.sznl : requst["sznl"].ToString();
                    zdjl.xzcc_qk = requst["xzcc_qk"] == null ? zdjl.xzcc_qk : requst["xzcc_qk"].ToString();
                    zdjl.xzcc_ts = requst["xzcc_ts"] == null ? zdjl.xzcc_ts : requst["xzcc_ts"].ToString();
                    zdjl.zdxx = requst["zdxx"] == null ? zdjl.zdxx : requst["zdxx"].ToString();
                    zdjl.zdjg = requst["zdjg"] == null ? zdjl.zdjg : requst["zdjg"].ToString();
                    zdjl.zd_qz = requst["zd_qz"] == null ? zdjl.zd_qz : requst["zd_qz"].ToString();
                    zdjl.zd_qtqz = requst["zd_qtqz"] == null ? zdjl.zd_qtqz : requst["zd_qtqz"].ToString();
                    zdjl.zd_dqz = requst["zd_dqz"] == null ? zdjl.zd_dqz : requst["zd_dqz"].ToString();
                    zdjl.zd_qtdqz = requst["zd_qtdqz"] == null ? zdjl.zd_qtdqz : requst["zd_qtdqz"].ToString();

                    // Once zz is true, this handler cannot reset it to false.
                    if (!string.IsNullOrEmpty(requst["zz"]))
                    {
                        zdjl.zz = true;
                    }
                    // Follows the same personnel-id-to-name rule as djys; non-numeric input is
                    // stored as sent.
                    if (!string.IsNullOrEmpty(requst["zdys"]) && IsNumberic(requst["zdys"]))
                    {
                        if (UnitPersonnelBll.GetModel(currentOperator.yhid, requst["zdys"]) != null)
                            zdjl.zdys = UnitPersonnelBll.GetModel(currentOperator.yhid, requst["zdys"]).xm;
                    }
                    else
                    {
                        zdjl.zdys = requst["zdys"];
                    }
                    // The unit id and its looked-up name are set only for numeric input.
                    if (!string.IsNullOrEmpty(requst["zddwid"]) && IsNumberic(requst["zddwid"]))
                    {
                        zdjl.zddwid = requst["zddwid"];
                        if (bDmxtgldwdm.GetModel(currentOperator.yhid, requst["zddwid"]) != null)
                            zdjl.zddwmc = bDmxtgldwdm.GetModel(currentOperator.yhid, requst["zddwid"]).mc;
                    }
                    // The statement runs as a transaction only if neither the etid check nor the
                    // reload has set a message.
                    Sqllist.Add(bSjetxxbzdjl.InsertUpdateSqlForValue(zdjl));
                    if (string.IsNullOrEmpty(strMsg))
                    {
                        DbHelper.ExecuteSqlTran(Sqllist);
                        strCode = StatusCode._200;
                        strMsg = "数据保存成功";
                        _json.Append(JsonHelper.SerializeObject(zdjl));
                    }
                    else
                    {
                        strMsg = strMsg;
                    }

                }
            }
            catch (Exception ex)
            {
                strMsg = ex.Message.ToString().ReplaceAll();
            }
            return strCode.CallBackCode(strMsg, "data", _json.ToString().TrimEnd(','));
        }
        //首诊删除
        public string chd_zdDelete()
        {
            // Soft-deletes a diagnosis record by sjid; here the guard checks the same id that is
            // used for the lookup.
            try
            {
                if (bLoginCzy.AppCheckOperator(currentOperator, "sj_et_xxb_zdjl", "delete", ref strCode, ref strMsg))
                {
                    strMsg = string.Empty;
                    string etid = requst["etid"];
                    string sjid = requst["sjid"];
                    if (!string.IsNullOrEmpty(sjid))
                    {
                        DiagnosisRecord zdjl = bSjetxxbzdjl.GetModel(currentOperator.yhid, sjid);

                        if (zdjl != null)
                        {
                            ArrayList Sqllist = new ArrayList();
                            // Applies the same zt=1 soft delete and deleter audit fields as the
                            // infant delete.
                            zdjl.zt = 1;
                            zdjl.scczyxm = currentOperator.xm;
                            zdjl.scczyid = currentOperator.ryid;
                            zdjl.scrq = System.DateTime.Now;
                            Sqllist.Add(bSjetxxbzdjl.UpdateSql(zdjl));
                            // Success is reported only after ExecuteSqlTranVal returns true.
                            if (DbHelper.ExecuteSqlTranVal(Sqllist, ref strMsg))
                            {
                                DbHelper.ExecuteSqlTran(Sqllist);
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
                strMsg = ex.Message.ToString().ReplaceAll();
            }
            return strCode.CallBackCode(strMsg, "data", "[]");
        }

        //筛查记录
        public string chd_scInit()
        {
            // Loads one screening record directly by sjid, without the zt=0 filter used by the
            // other init handlers, so the record's zt is returned exactly as stored.
            try
            {
                string etid = requst["etid"];
                string sjid = requst["sjid"];
                JObject Jo = new JObject();
                ScreeningRecord2 sc = BusinessLogic.bSjetxxbscjl.GetModel(currentOperator.yhid, sjid);
                if (sc != null)
                {
                    Jo = JObject.Parse(JsonHelper.SerializeObject(sc));
                }
                // With no match, the data is "{}".
                if (string.IsNullOrEmpty(strMsg))
                {
                    strCode = StatusCode._200;
                    strMsg = "数据读取成功";
                    _json.Append(JsonHelper.SerializeObject(Jo));
                }
            }
            catch (Exception ex)
            {
                strMsg = ex.Message.ToString().ReplaceAll();
            }
            return strCode.CallBackCode(strMsg, "data", _json.ToString().TrimEnd(','));
        }
        //提交筛查记录
        public string chd_scSave()
        {
            // Creates or updates a screening record keyed by sjid, following the same gate, patch
            // and conditional write as the diagnosis save.
            try
            {
                if (bLoginCzy.AppCheckOperator(currentOperator, "sj_et_xxb_scjl", "add", ref strCode, ref strMsg))
                {
                    ArrayList Sqllist = new ArrayList();
                    string etid = requst["etid"];
                    string sjid = requst["sjid"];
                    ChildRecord Etl = BusinessLogic.ChildInfoBusiness.GetModel(currentOperator.yhid, etid);
                    ChildBasicInfo Etbjjbzl = BusinessLogic.ChildBasicBusiness.GetModel(currentOperator.yhid, etid);
                    ChildBasicCondition Xsejbqk = new ChildBasicCondition();
                    ScreeningRecord2 sc = new ScreeningRecord2();
                    Boolean boolAdd = string.IsNullOrWhiteSpace(sjid);
                    // A missing etid sets the message but does not stop the record from being
                    // assembled.
                    if (string.IsNullOrEmpty(etid))
                    {
                        strMsg = "请先选择一个儿童";
                    }
                    if (boolAdd)
                    {
                        sc.sjid = JImportData.GetTableid(currentOperator.dwid);
                        sc.etid = etid;
                        sc.yhid = currentOperator.yhid;
                        sc.dwid = currentOperator.dwid;
                        sc.last_modified = DateTime.Now;
                        sc.zt = 0;
                        sc.cjrq = DateTime.Now;
                        sc.cjczyxm = currentOperator.xm;
                    }
                    else
                    {
                        sc = BusinessLogic.bSjetxxbscjl.GetModel(currentOperator.yhid, sjid);
                        if (sc == null)
                        {
                            strMsg = "数据保存失败，数据发生错误";
                        }
                        else
                        {
                            sc.last_modified = DateTime.Now;
                            sc.zt = 0;
                        }
                    }
                    // scsj changes only when a non-empty value arrives, so an empty string cannot
                    // clear it, unlike sznl and xztz below.
                    if (!string.IsNullOrEmpty(requst["scsj"])) 
                        sc.scsj = requst["scsj"] == null ? sc.scsj : requst["scsj"].ToString().GMTToLocal();
                    sc.sznl = requst["sznl"] == null ? sc.sznl : requst["sznl"].ToString();
                    sc.xztz = requst["xztz"] == null ? sc.xztz : requst["xztz"].ToString();
                    // These are decimal fields, each changed only by a non-empty value; a
                    // non-numeric entry makes Convert.ToDecimal throw, and the save returns that
                    // message.
                    if (!string.IsNullOrEmpty(requst["xybhd_ysz"]))
                        sc.xybhd_ysz = requst["xybhd_ysz"] == null ? sc.xybhd_ysz : Convert.ToDecimal(requst["xybhd_ysz"].ToString());
                    if (!string.IsNullOrEmpty(requst["xybhd_yxz"]))
                        sc.xybhd_yxz = requst["xybhd_yxz"] == null ? sc.xybhd_yxz : Convert.ToDecimal(requst["xybhd_yxz"].ToString());
                    if (!string.IsNullOrEmpty(requst["xybhd_ysz_fc"]))
                        sc.xybhd_ysz_fc = requst["xybhd_ysz_fc"] == null ? sc.xybhd_ysz_fc : Convert.ToDecimal(requst["xybhd_ysz_fc"].ToString());
                    if (!string.IsNullOrEmpty(requst["xybhd_yxz_fc"]))
                        sc.xybhd_yxz_fc = requst["xybhd_yxz_fc"] == null ? sc.xybhd_yxz_fc : Convert.ToDecimal(requst["xybhd_yxz_fc"].ToString());
                    // xybhd_fcrq is likewise replaced only by a non-empty GMT date.
                    if (!string.IsNullOrEmpty(requst["xybhd_fcrq"]))
                        sc.xybhd_fcrq = requst["xybhd_fcrq"] == null ? sc.xybhd_fcrq : requst["xybhd_fcrq"].ToString().GMTToLocal();
                    sc.xybhd_jg = requst["xybhd_jg"] == null ? sc.xybhd_jg : requst["xybhd_jg"].ToString();
                    sc.scjg = requst["scjg"] == null ? sc.scjg : requst["scjg"].ToString();

                    // This handler only ever sets zz to true.
                    if (!string.IsNullOrEmpty(requst["zz"]))
                    {
                        sc.zz = true;
                    }
                    // scys follows the personnel rule: a numeric id becomes a name, and anything
                    // else is stored as sent.
                    if (!string.IsNullOrEmpty(requst["scys"]) && IsNumberic(requst["scys"]))
                    {
                        if (UnitPersonnelBll.GetModel(currentOperator.yhid, requst["scys"]) != null)
                            sc.scys = UnitPersonnelBll.GetModel(currentOperator.yhid, requst["scys"]).xm;
                    }
                    else
                    {
                        sc.scys = requst["scys"];
                    }
                    if (!string.IsNullOrEmpty(requst["scdwid"]) && IsNumberic(requst["scdwid"]))
                    {
                        sc.scdwid = requst["scdwid"];
                        if (bDmxtgldwdm.GetModel(currentOperator.yhid, requst["scdwid"]) != null)
                            sc.scdwmc = bDmxtgldwdm.GetModel(currentOperator.yhid, requst["scdwid"]).mc;
                    }
                    // The statement is built unconditionally and executed only when strMsg is
                    // empty.
                    Sqllist.Add(bSjetxxbscjl.InsertUpdateSqlForValue(sc));
                    if (string.IsNullOrEmpty(strMsg))
                    {
                        DbHelper.ExecuteSqlTran(Sqllist);
                        strCode = StatusCode._200;
                        strMsg = "数据保存成功";
                        // The response echoes the saved record, including any newly generated
                        // sjid.
                        _json.Append(JsonHelper.SerializeObject(sc));
                    }
                    else
                    {
                        strMsg = strMsg;
                    }

                }
            }
            catch (Exception ex)
            {
                strMsg = ex.Message.ToString().ReplaceAll();
            }
            return strCode.CallBackCode(strMsg, "data", _json.ToString().TrimEnd(','));
        }

        //筛查记录删除
        public string chd_scjlDelete()
        {
            // Soft-deletes a screening record by sjid after the delete permission check on
            // sj_et_xxb_scjl.
            try
            {
                if (bLoginCzy.AppCheckOperator(currentOperator, "sj_et_xxb_scjl", "delete", ref strCode, ref strMsg))
                {
                    strMsg = string.Empty;
                    string etid = requst["etid"];
                    string sjid = requst["sjid"];
                    if (!string.IsNullOrEmpty(sjid))
                    {
                        ScreeningRecord2 sc = bSjetxxbscjl.GetModel(currentOperator.yhid, sjid);

                        if (sc != null)
                        {
                            ArrayList Sqllist = new ArrayList();
                            // zt=1 hides the row from chd_scjlSearch, whose filter keeps only
                            // zt=0.
                            sc.zt = 1;
                            sc.scczyxm = currentOperator.xm;
                            sc.scczyid = currentOperator.ryid;
                            sc.scrq = System.DateTime.Now;
                            Sqllist.Add(bSjetxxbscjl.UpdateSql(sc));
                            // Success is reported only after ExecuteSqlTranVal returns true.
                            if (DbHelper.ExecuteSqlTranVal(Sqllist, ref strMsg))
                            {
                                DbHelper.ExecuteSqlTran(Sqllist);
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
                strMsg = ex.Message.ToString().ReplaceAll();
            }
            return strCode.CallBackCode(strMsg, "data", "[]");
        }
        //搜索筛查记录
        public string chd_scjlSearch()
        {
            // Returns one page of active screening records for a child as grid JSON, gated by the
            // browse permission.
            try
            {
                if (bLoginCzy.AppCheckOperator(currentOperator, "sj_et_xxb_scjl", "browse", ref strCode, ref strMsg))
                {
                    String strWhere = String.Empty;
                    String strOrder = String.Empty;
                    string etid = requst["etid"];
                    DataSet dsResult = new DataSet();
                    // The defaults are primary key sjid and ordering by scsj, newest first.
                    String _S = "desc";
                    String _F = "scsj";
                    String PK = "sjid";
                    DataSet ds = new DataSet();

                    // page and pageSize go through Convert.ToInt32, so non-numeric text throws and
                    // is reported through the catch.
                    if (!string.IsNullOrEmpty(requst["page"]))
                    {
                        _pageCurrent = Convert.ToInt32(requst["page"]);
                    }
                    if (!string.IsNullOrEmpty(requst["pageSize"]))
                    {
                        _pageSize = Convert.ToInt32(requst["pageSize"]);
                        // A pageSize below 1, for example 0 or -5, becomes 1500.
                        if (_pageSize < 1)
                        {
                            _pageSize = 1500;
                        }
                        // Sort settings are read only inside the pageSize branch. sortOrder must
                        // be asc or desc in any letter case, and sortName must consist only of
                        // letters, digits, underscores and dots, because both are passed on as
                        // text for ordering. Without pageSize, the defaults stay.
                        if (!string.IsNullOrEmpty(requst["sortOrder"])
                            && (string.Equals(requst["sortOrder"], "asc", StringComparison.OrdinalIgnoreCase) || string.Equals(requst["sortOrder"], "desc", StringComparison.OrdinalIgnoreCase))
                            && System.Text.RegularExpressions.Regex.IsMatch(requst["sortName"] ?? string.Empty, "^[A-Za-z0-9_\\.]+$"))
                        {
                            _S = requst["sortOrder"];
                            _F = requst["sortName"];
                        }
                    }
                    // Row bounds are 1-based and inclusive; for example, page 3 with pageSize 20
                    // gives rowStart 41 and rowEnd 60. When _pageCurrent is not positive, rowStart
                    // and rowEnd keep their current values.
                    if (_pageCurrent > 0)
                    {
                        rowStart = (_pageCurrent - 1) * _pageSize + 1;
                        rowEnd = _pageCurrent * _pageSize;
                    }
                    // The table name is prefixed with the database name from DbHelper._ET and
                    // aliased as scjl.
                    String _T = DbHelper._ET + ".dbo.sj_et_xxb_scjl scjl ";
                    String _M = " *";
                    // The filter wraps etid in doubled quotes, and each quote inside etid becomes
                    // four, keeping the value at the same escaping depth as its delimiters; for
                    // example, O'Neil is sent as etid=''O''''Neil''.
                    ds = JImportData.JGetDataSet(PK, _T, _M, rowStart, rowEnd, _F, _S, " and zt=0 and etid=''" + (etid ?? string.Empty).Replace("'", "''''") + "''");
                    ds.Dispose();
                    // DataSetToDataGrid turns the result set into the grid JSON appended to _json.
                    _json.Append(ds.DataSetToDataGrid());
                    strCode = StatusCode._200;
                    strMsg = "数据获取成功";
                }
            }
            catch (Exception ex)
            {
                strMsg = ex.Message.ToString().ReplaceAll();
            }
            return strCode.CallBackCode(strMsg, "data", _json.ToString().TrimEnd(','));
        }
    }
}
