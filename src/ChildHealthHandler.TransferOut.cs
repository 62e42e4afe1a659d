/*
 * Three request handlers on the partial ChildHealthHandler class: one loads a transfer-out form,
 * one records or cancels a transfer-out, and one saves a home visit. Each reads form values
 * through requst, scopes lookups by currentOperator.yhid, and reports through the shared strCode,
 * strMsg and _json fields, which JString.CallBackCode wraps into the response string. An empty
 * strMsg is used as the "no error so far" signal. The save methods queue SQL statements in an
 * ArrayList and run them together through DbHelper.ExecuteSqlTran, so the record changes succeed
 * or fail as one unit.
 */
using System;
using System.Collections;
using System.Web;
using Newtonsoft.Json.Linq;
using JGeneral;
using JDBGeneral;
using BusinessLogic;
using eroStandComm;
using DataModels;
using System.Threading.Tasks;

namespace AppEtbj
{
    /// <summary>
    /// 基层服务相关
    /// </summary>
    public partial class ChildHealthHandler
    {
        /// <summary>
        /// 转出相关
        /// </summary>
        /// <returns></returns>
        public string readZcgl()
        {
            try
            {
                // The child is looked up by the request's etid, limited to the current operator's
                // yhid.
                var etid = requst["etid"];
                var model = BusinessLogic.ChildInfoBusiness.GetModel(currentOperator.yhid, etid);
                var json = new Newtonsoft.Json.Linq.JObject();
                // When no child is found, json stays an empty JObject, and it is still serialized
                // below if strMsg is empty.
                if (model != null)
                {
                    json.Add("etid", model.etid);
                    json.Add("xm", model.xm);
                    json.Add("xb", model.xb);
                    json.Add("csrq", model.csrq);
                    json.Add("hkdz_arrdqid", model.hkdz_arrdqid);
                    json.Add("jtzz_arrdqid", model.jtzz_arrdqid);
                    json.Add("gsd_arrdqid", model.gsd_arrdqid);
                    json.Add("gsdwid", model.gsdwid);
                    json.Add("fq_xm", model.fq_xm);
                    json.Add("mq_xm", model.mq_xm);
                    json.Add("lxdh", model.lxdh);

                    // zcysid and zcdwid come from the logged-in operator, not from the child
                    // record, so the form opens with the current person and unit filled in.
                    json.Add("zcysid", currentOperator.ryid);
                    json.Add("zcdwid", currentOperator.dwid);
                }
                // Data is returned only when no message is already set; otherwise _json is left as
                // it was and the existing strCode and strMsg are returned.
                if (string.IsNullOrEmpty(strMsg))
                {
                    strCode = StatusCode._200;
                    strMsg = "数据获取成功！";
                    _json.Append(JsonHelper.SerializeObject(json));
                }
            }
            catch (Exception Exc)
            {
                // Only the message is set on failure; strCode keeps whatever value it already had.
                strMsg = JString.ReplaceAll(Exc.Message.ToString());
            }
            // TrimEnd removes trailing commas from the accumulated _json before it is embedded
            // under "data".
            return JString.CallBackCode(strCode, strMsg, "data", _json.ToString().TrimEnd(','));
        }

        /// <summary>
        /// 转出保存
        /// </summary>
        /// <returns></returns>
        public string zcSave()
        {
            try
            {
                // The operator needs edit rights on sj_etbj_zcjl; AppCheckOperator can write
                // strCode and strMsg by ref, and a false result goes to the else branch, which
                // replaces the message.
                if (bLoginCzy.AppCheckOperator(currentOperator, "sj_etbj_zcjl", "edit", ref strCode, ref strMsg))
                {
                    // This clears any message the permission check left behind, so only this
                    // method's outcomes are reported.
                    strMsg = string.Empty;
                    // sqlAl collects the statements for the single transaction below, and listRz
                    // is run separately in a background task, only when it has entries.
                    ArrayList sqlAl = new ArrayList();
                    ArrayList listRz = new ArrayList();
                    var etid = requst["etid"];
                    var zcjlid = requst["zcjlid"];
                    var lx = requst["lx"];

                    Newtonsoft.Json.Linq.JObject json = new Newtonsoft.Json.Linq.JObject();
                    ChildTransferOutRecord zcjlModel = new ChildTransferOutRecord();
                    ChildBasicInfo jbzlModel = new ChildBasicInfo();
                    // jbzlModel may be null; both branches update it only when it was found.
                    jbzlModel = ChildBasicBusiness.GetModel(currentOperator.yhid, etid);

                    // Only the exact value "zc" records a transfer-out; any other lx, including a
                    // missing one, takes the cancel path.
                    if (lx == "zc")
                        #region 转出
                    {
                        //转出登记
                        zcjlModel = new ChildTransferOutRecord();
                        zcjlModel.yhid = currentOperator.yhid;
                        // The new record id is generated from the operator's dwid.
                        zcjlModel.zcjlid = JImportData.GetTableid(currentOperator.dwid);
                        zcjlModel.etid = requst["etid"];
                        zcjlModel.dyb = "sj_etbj_jbzl";
                        // Without a zc_arrdqid in the request, the fresh model's own default is
                        // used; the region is then resolved to a dqid and looked up, and a region
                        // that is not found means nothing is queued and no success message is set.
                        var sjarrdqid = requst["zc_arrdqid"] == null ? zcjlModel.zc_arrdqid : Convert.ToString(requst["zc_arrdqid"]);
                        var zc_dqid = BusinessLogic.RegionBusiness.GetDqid(sjarrdqid);
                        var dqmodel = BusinessLogic.RegionBusiness.GetModel(currentOperator.yhid, zc_dqid);
                        if (dqmodel != null)
                        {
                            zcjlModel.zc_arrdqid = dqmodel.arrdqid;
                            zcjlModel.zc_dqid = dqmodel.dqid;
                            zcjlModel.zc_dqfhmc = dqmodel.dqfhmc;
                            // A missing zcrq keeps the model's default; a supplied one is
                            // converted with GMTToLocal.
                            zcjlModel.zcrq = requst["zcrq"] == null ? zcjlModel.zcrq : JString.GMTToLocal(requst["zcrq"]);
                            zcjlModel.zcyy = requst["zcyy"];
                            // If zcysid is present but empty, zcysid is stored as empty and zcys
                            // keeps its default; if it is absent, the current operator becomes the
                            // person responsible.
                            if (requst["zcysid"] != null)
                            {
                                zcjlModel.zcysid = requst["zcysid"];
                                zcjlModel.zcys = string.IsNullOrEmpty(requst["zcysid"]) ? zcjlModel.zcys : BusinessLogic.UnitPersonnelBll.GetModel(currentOperator.yhid, requst["zcysid"]).xm;
                            }
                            else
                            {
                                zcjlModel.zcysid = currentOperator.ryid;
                                zcjlModel.zcys = currentOperator.xm;
                            }
                            // The unit comes from the request's zcdwid, not from the operator.
                            zcjlModel.dwid = requst["zcdwid"];

                            // zt 0 marks the record as active; the cancel path sets it to 1
                            // instead of deleting it.
                            zcjlModel.zt = 0;
                            zcjlModel.last_modified = DateTime.Now;
                            sqlAl.Add(BusinessLogic.bSjetbjzcjl.AddSql(zcjlModel));

                            // The success text is set before the transaction runs; if
                            // ExecuteSqlTran throws, the catch block overwrites it with a 400
                            // result.
                            strCode = StatusCode._200;
                            strMsg = "数据转出成功！";

                            #region 修改基本资料中的信息
                            if (jbzlModel != null)
                            {
                                jbzlModel.zcyy = requst["zcyy"];
                                // The same zcrq rule as the record is used, so both rows get the
                                // same date.
                                jbzlModel.zcrq = requst["zcrq"] == null ? zcjlModel.zcrq : JString.GMTToLocal(requst["zcrq"]);
                                jbzlModel.zc = false;
                                jbzlModel.ja = false;
                                jbzlModel.jarq = DateTime.Now;
                                jbzlModel.jayy = "档案转出";
                                // The unit name is looked up only when zcdwid is non-empty;
                                // otherwise jadw keeps its loaded value.
                                if (!string.IsNullOrEmpty(requst["zcdwid"]))
                                {
                                    jbzlModel.jadw = BusinessLogic.bDmxtgldwdm.GetModel(currentOperator.yhid, requst["zcdwid"]).mc;
                                }
                                if (!string.IsNullOrEmpty(requst["zcysid"]))
                                {
                                    jbzlModel.jays = string.IsNullOrEmpty(requst["zcysid"]) ? zcjlModel.zcys : BusinessLogic.UnitPersonnelBll.GetModel(currentOperator.yhid, requst["zcysid"]).xm;
                                }

                                // The basic-info update is queued after the record insert, so both
                                // go into the same transaction.
                                sqlAl.Add(BusinessLogic.ChildBasicBusiness.UpdateSql(jbzlModel));
                            }
                            #endregion
                        }
                    }
                    #endregion

                    else
                        #region 取消

                    {
                        // Cancelling needs a zcjlid; without one only the message is set and the
                        // transaction runs with an empty list.
                        if (string.IsNullOrEmpty(zcjlid))
                        {
                            strMsg = "没有找到对应的转出记录!";
                        }
                        else
                        {
                            zcjlModel = bSjetbjzcjl.GetModel(currentOperator.yhid, zcjlid);
                            // A missing record is skipped silently, but the basic info below is
                            // still reset.
                            if (zcjlModel != null)
                            {
                                zcjlModel.zt = 1;
                                zcjlModel.last_modified = DateTime.Now;
                                sqlAl.Add(bSjetbjzcjl.UpdateSql(zcjlModel));
                            }

                            #region 修改基本资料中的信息
                            if (jbzlModel != null)
                            {
                                jbzlModel.zcyy = null;
                                // Cleared dates use DefaultValueForNullDate rather than null.
                                jbzlModel.zcrq = DefaultValue.DefaultValueForNullDate;
                                jbzlModel.zc = false;
                                jbzlModel.ja = false;
                                jbzlModel.jarq = DefaultValue.DefaultValueForNullDate;
                                jbzlModel.jayy = null;
                                jbzlModel.jadw = null;
                                jbzlModel.jays = null;

                                // Success on the cancel path depends only on the basic info being
                                // found.
                                strCode = StatusCode._200;
                                strMsg = "取消成功！";
                                sqlAl.Add(ChildBasicBusiness.UpdateSql(jbzlModel));
                            }
                            #endregion
                        }
                    }
                    #endregion

                    // All queued statements run in one transaction; an exception goes to the outer
                    // catch and becomes a 400.
                    DbHelper.ExecuteSqlTran(sqlAl);

                    // The task starts after the main transaction and is not awaited, so the
                    // response does not wait for it; its exceptions are logged under "jbzlZc" with
                    // the current operator instead of reaching the caller.
                    var task = new Task(() =>
                    {
                        try
                        {
                            if (listRz.Count > 0)
                                DbHelper.ExecuteSqlTran(listRz);
                        }
                        catch (Exception ex)
                        {
                            bRzexcption.WriteExcption("jbzlZc", ex, currentOperator);
                        }
                    });
                    task.Start();
                }
                else
                {
                    // The permission check failed: its message is replaced, and the strCode it set
                    // is kept.
                    strMsg = "数据保存失败，参数错误！";
                }
            }
            catch (Exception Exc)
            {
                // This catch is the only place in the method that sets a 400 code.
                strCode = StatusCode._400;
                strMsg = JString.ReplaceAll(Exc.Message);
            }
            var ds = JString.CallBackCode(strCode, strMsg, "data", _json.ToString().TrimEnd(','));
            return ds;
        }
        #region 家庭访视
        public string JtfsSave()
        {
            try
            {
                // The operator needs add rights on sj_et_jtfs; there is no else branch, so a
                // failed check returns whatever code and message AppCheckOperator set.
                if (bLoginCzy.AppCheckOperator(currentOperator, "sj_et_jtfs", "add", ref strCode, ref strMsg))
                {
                    ArrayList sqlAl = new ArrayList();
                    var etid = requst["etid"];
                    // scid from the request can be replaced below by an existing screening row
                    // that matches this visit.
                    var scid = requst["scid"];
                    //儿童基本资料
                    ChildRecord xseModel = BusinessLogic.ChildInfoBusiness.GetModel(currentOperator.yhid, etid);
                    ChildBasicInfo jbzlModel = BusinessLogic.ChildBasicBusiness.GetModel(currentOperator.yhid, etid);

                    HomeVisitRecord jtModel = new HomeVisitRecord();
                    HomeVisitLog jtRzModel = new HomeVisitLog();

                    ScreeningRecord slModel = new ScreeningRecord();
                    ScreeningAuditLog slRzModel = new ScreeningAuditLog();

                    ChildBasicCondition qkModel = new ChildBasicCondition();
                    //更新base主表
                    bool isAdd = false;
                    bool savePh = false;//是否保存筛查信息
                    // Both child records must exist, and a child whose ja or zc flag is set cannot
                    // get a visit.
                    if (jbzlModel == null || xseModel == null)
                    {
                        strMsg = "数据保存失败，儿童基本资料数据错误";
                    }
                    else if (jbzlModel.ja || jbzlModel.zc)
                    {
                        strMsg = "数据保存失败，儿童已结案或转出，不可操作其他业务";
                    }
                    else
                    {
                        // A blank or whitespace sjid means a new visit; any other value loads the
                        // existing visit for update.
                        bool isInsert = string.IsNullOrWhiteSpace(requst["sjid"]);
                        if (isInsert)
                        {
                            //新增
                            jtModel.sjid = JImportData.GetTableid(currentOperator.dwid);

                            jtModel.yhid = currentOperator.yhid;
                            jtModel.etid = etid;
                            jtModel.yhid = currentOperator.yhid; ;
                            jtModel.grid = xseModel.grid;


                            jtModel.cjczyid = currentOperator.czyid;
                            jtModel.cjczyxm = currentOperator.xm;
                            jtModel.cjrq = DateTime.Now;

                            jtModel.dwid = currentOperator.dwid;
                            jtModel.zt = 0;
                            jtModel.last_modified = DateTime.Now;

                            // The ownership fields are filled from the operator only when the
                            // visit is created.
                            jtModel.gsdwid = currentOperator.dwid;
                            jtModel.gsdwmc = currentOperator.dwmc;
                            jtModel.gsd_dqid = currentOperator.dqid;
                            jtModel.gsd_dqfhmc = currentOperator.dqfhmc;
                            isAdd = true;
                        }
                        else
                        {
                            jtModel = BusinessLogic.FamilyFeedingService.GetModel(currentOperator.yhid, requst["sjid"]);
                            if (jtModel == null)
                            {
                                strMsg = "数据保存失败，访视数据发生错误";
                            }
                            else
                            {
                                // Updates record only who changed the visit and when; the creator
                                // fields stay as they were.
                                jtModel.gxczyxm = currentOperator.xm;
                                jtModel.gxrq = DateTime.Now;
                                jtModel.last_modified = DateTime.Now;
                            }
                            isAdd = false;
                        }
                        // The child record is loaded again, and each field below is overwritten
                        // only when the request carries that key; a missing key keeps the stored
                        // value.
                        xseModel = BusinessLogic.ChildInfoBusiness.GetModel(currentOperator.yhid, requst["etid"]);
                        if (xseModel != null)
                        {
                            xseModel.fq_xm = requst["fq_xm"] == null ? xseModel.fq_xm : requst["fq_xm"].ToString();
                            xseModel.fq_csrq = requst["fq_csrq"] == null ? xseModel.fq_csrq : JString.GMTToLocal(requst["fq_csrq"].ToString());
                            xseModel.lxdh_fq = requst["lxdh_fq"] == null ? xseModel.lxdh_fq : requst["lxdh_fq"].ToString();
                            xseModel.mq_xm = requst["mq_xm"] == null ? xseModel.mq_xm : requst["mq_xm"].ToString();
                            xseModel.mq_csrq = requst["mq_csrq"] == null ? xseModel.mq_csrq : JString.GMTToLocal(requst["mq_csrq"].ToString());
                            xseModel.lxdh_mq = requst["lxdh_mq"] == null ? xseModel.lxdh_mq : requst["lxdh_mq"].ToString();
                            xseModel.yq_gw = requst["yq_gw"] == null ? xseModel.yq_gw : requst["yq_gw"].ToString();
                            xseModel.zx = requst["zx"] == null ? xseModel.zx : Convert.ToString(requst["zx"]);
                            // Both byte fields are converted only when non-empty; a non-numeric
                            // value or one above 255 makes Convert.ToByte throw, which the outer
                            // catch reports.
                            if (!string.IsNullOrEmpty(requst["aspf_cs"]))
                            {
                                xseModel.aspf_cs = requst["aspf_cs"] == null ? xseModel.aspf_cs : Convert.ToByte(requst["aspf_cs"]);
                            }
                            if (!string.IsNullOrEmpty(requst["aspf_ch5"]))
                            {
                                xseModel.aspf_ch5 = requst["aspf_ch5"] == null ? xseModel.aspf_ch5 : Convert.ToByte(requst["aspf_ch5"]);
                            }
                            // qxe is true only when jx is exactly "有"; a missing jx sets it to
                            // false.
                            xseModel.qxe = requst["jx"] == "有";
                            xseModel.sc = requst["cssc"] == null ? xseModel.sc : Convert.ToDecimal(requst["cssc"]);
                            xseModel.tz = requst["cstz"] == null ? xseModel.tz : Convert.ToDecimal(requst["cstz"]);
                            // Unlike the other fields, a missing csqk clears the value to an empty
                            // string.
                            xseModel.csqk = requst["csqk"] == null ? "" : Convert.ToString(requst["csqk"]);
                        }
                        jtfsWriteModel(xseModel, jtModel);//把页面表单的数据进行赋值
                        //如果没有错误，保存
                        if (string.IsNullOrEmpty(strMsg))
                        {
                            // Validation runs only when no earlier error was recorded; a non-empty
                            // result blocks the save below.
                            strMsg = jtfsVal(isAdd, xseModel, jtModel);
                        }
                        //问题与指导情况
                        qkModel = BusinessLogic.bSjetxsejbqk.GetModel(jtModel.etid, currentOperator.yhid);
                        if (qkModel == null) qkModel = new ChildBasicCondition();
                        qkModel.tlsc = jtModel.tlsc;
                        qkModel.fq_zy = requst["fq_zy"] == null ? qkModel.fq_zy : requst["fq_zy"].ToString();
                        qkModel.mq_zy = requst["mq_zy"] == null ? qkModel.mq_zy : requst["mq_zy"].ToString();
                        // Each flag is a substring test on jbsc, so a missing jbsc turns every
                        // flag off; for example, "甲低,其他" sets jbsc_jd and jbsc_qtdxb and clears
                        // the other three.
                        qkModel.jbsc_wjx = (requst["jbsc"] ?? "").Contains("未进行");
                        qkModel.jbsc_jd = (requst["jbsc"] ?? "").Contains("甲低");
                        qkModel.jbsc_qtdxb = (requst["jbsc"] ?? "").Contains("其他");
                        qkModel.jbsc_yx = (requst["jbsc"] ?? "").Contains("检查均阴性");
                        qkModel.jbsc_bbtnz = (requst["jbsc"] ?? "").Contains("苯丙酮尿症");
                        qkModel.yq_hb = requst["yqhb"] == null ? "" : Convert.ToString(requst["yqhb"]);
                        qkModel.sycmr = jtModel.wyfs;
                        // The name of the other condition is read only when the "其他" flag is set.
                        if (qkModel.jbsc_qtdxb)
                        {
                            qkModel.jbsc_qtdxb_mc = requst["jbsc_qtdxb_mc"] == null ? qkModel.jbsc_qtdxb_mc : requst["jbsc_qtdxb_mc"].ToString();
                        }

                        ////采档情况
                        if (!string.IsNullOrEmpty(requst["pc_mc"]))
                        {
                            var isInsertSl = false;
                            // The query looks for an active screening row tied to this visit with
                            // the same pc_mc, doubling single quotes in pc_mc; a match overrides
                            // the request's scid.
                            var ph = JDBGeneral.DbHelper.GetSingle(
                                $"select top 1 scid from {DbHelper._ET}.dbo.sj_et_slsc where zt=0 and dyb='sj_et_jtfs' and dybid='{jtModel.sjid}' and pc_mc='{requst["pc_mc"].Replace("'", "''")}' ");
                            if (ph != null) scid = ph.ToString();
                            // A new screening row is created only when neither the query nor the
                            // request gave a scid.
                            if (string.IsNullOrEmpty(scid))
                            {
                                //新增
                                isInsertSl = true;
                                slModel = new ScreeningRecord();
                                slModel.scid = JImportData.GetTableid(currentOperator.dwid);
                                slModel.yhid = currentOperator.yhid;
                                slModel.sjmc = "家庭访视";
                                slModel.dyb = "sj_et_jtfs";
                                slModel.dybid = jtModel.sjid;
                                slModel.etid = jtModel.etid;
                                slModel.cjczyxm = currentOperator.xm;
                                slModel.last_modified = DateTime.Now;
                                slModel.zt = 0;
                                slModel.dwid = currentOperator.dwid;
                                //上传情况
                                slModel.zz = "无";
                                slModel.cjrq = DateTime.Now;
                                // WriteModelSljk fills the screening fields for this child and
                                // returns the model used here.
                                slModel = WriteModelSljk(slModel, jtModel.etid);
                            }
                            else
                            {
                                slModel = BusinessLogic.HearingScreeningService.GetModel(currentOperator.yhid, scid);
                                slModel.last_modified = DateTime.Now;
                                WriteModelSljk(slModel, jtModel.etid);
                            }
                            // The same insert-or-update call covers both new and existing
                            // screening rows.
                            sqlAl.Add(HearingScreeningService.InsertUpdateSqlForValue(slModel));
                        }
                    }
                    // These statements are queued even after a validation failure, but they run
                    // only when strMsg is still empty.
                    sqlAl.Add(BusinessLogic.FamilyFeedingService.InsertUpdateSqlForValue(jtModel));
                    sqlAl.Add(BusinessLogic.ChildInfoBusiness.InsertUpdateSqlForValue(xseModel));
                    sqlAl.Add(BusinessLogic.bSjetxsejbqk.InsertUpdateSqlForValue(qkModel));

                    if (string.IsNullOrEmpty(strMsg))
                    {
                        DbHelper.ExecuteSqlTran(sqlAl);
                        strCode = StatusCode._200;
                        strMsg = "数据保存成功";
                        // The saved visit is returned in _json, so a newly created visit's sjid
                        // reaches the caller.
                        _json.Append(JsonHelper.SerializeObject(jtModel));
                    }
                    else
                    {
                        strMsg = strMsg;
                    }
                }
            }
            catch (Exception ex)
            {
                // The exception text becomes the message, and strCode keeps its earlier value.
                strMsg = JString.ReplaceAll(ex.Message.ToString());
            }

            // Every path ends here with the shared code, message and any data built above.
            return JString.CallBackCode(strCode, strMsg, "data", _json.ToString().TrimEnd(','));
        }

        #endregion
    }
}
