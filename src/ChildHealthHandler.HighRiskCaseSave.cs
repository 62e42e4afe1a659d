/*
 * Handles one save request for a child's high-risk case. After an edit-permission check, it reads
 * form fields from requst and loads the child record. It then fills the case model, optionally one
 * risk-factor model, and, when needed, a yearly tracking registration, adding one SQL statement
 * per row to sqlArray. Numeric ids from the form are turned into personnel or unit names through
 * lookups. Outcomes travel through the class fields strCode, strMsg and _json, and every path ends
 * at the single CallBackCode return that turns them into the JSON reply.
 */
using Newtonsoft.Json.Linq;
using System;
using System.Collections;
using System.Linq;
using System.Web;
using Newtonsoft.Json;
using JGeneral;
using DataModels;
namespace AppEtbj
{
    public partial class ChildHealthHandler
    {
        /// <summary>
        /// Saves one high-risk case for a child from request fields and returns a JSON status. The
        /// case is created or updated, one risk factor is added or edited unless lx is "gweza", and
        /// a tracking registration is added when the child has none for the current year. All rows are
        /// written in one batch at the end, so nothing is stored unless every step before it
        /// completes.
        /// </summary>
        public string SaveGweda()
        {
            // Any exception below lands in the catch, which returns its text as the reply message.
            // This includes bad dates, Convert.ToByte overflow, a missing gwys field and unknown
            // ids dereferenced in the factor lookups.
            try
            {
                // The operator must hold edit rights on sj_etbj_gweza. strCode and strMsg are
                // passed by ref, and when the check refuses, the method goes straight to the final
                // return with whatever values the check left.
                if (BusinessLogic.bLoginCzy.AppCheckOperator(currentOperator, "sj_etbj_gweza", "edit", ref strCode, ref strMsg))
                {
                    // Cleared after the check so that the messages set below start from empty.
                    // strCode keeps the value from the check and only becomes 200 after a
                    // successful batch.
                    strMsg = string.Empty;
                    // Statements run in the order they are added: the factor row, an update of the
                    // case, an optional registration insert, then the case insert-or-update.
                    ArrayList sqlArray = new ArrayList();
                    // Required; without it nothing is looked up and the reply carries the
                    // parameter-error message.
                    string etid = requst["etid"];
                    // Empty means a new case is created; otherwise the named case is loaded and
                    // edited.
                    string gwezaid = requst["gwezaid"];
                    // Empty means a new risk factor is added; otherwise the named factor is loaded
                    // and edited.
                    string gwyssjid = requst["gwyssjid"];
                    // The value gweza skips the risk-factor step; any other value, including a
                    // missing one, runs it.
                    string lx = requst["lx"];

                    HighRiskCase gwzaMode = new HighRiskCase();
                    // Filled and saved only when the child has no active registration for the
                    // current year.
                    ChildHighRiskRegistration gwtzMode = new ChildHighRiskRegistration();
                    ChildHighRiskCaseLog rzgwzaMode = new ChildHighRiskCaseLog();
                    ChildHighRiskFactorLog rzgwzagwysMode = new ChildHighRiskFactorLog();
                    if (!string.IsNullOrEmpty(etid))
                    {
                        // The child record supplies the birth date for the age fields and the
                        // address fields copied into a new registration; a missing record ends
                        // with the child-data error.
                        ChildRecord etModel = BusinessLogic.ChildInfoBusiness.GetModel(currentOperator.yhid,etid);
                        if (etModel != null)
                        {
                            // 高危专案
                            if (string.IsNullOrEmpty(gwezaid))
                            {
                                // A new case gets a fresh id from GetTableid for the operator's
                                // unit. The defaults mark it open (ja false), active (zt 0) and
                                // self-added, with an empty case number.
                                gwzaMode.gwezaid = JDBGeneral.JImportData.GetTableid(currentOperator.dwid);
                                gwzaMode.yhid = currentOperator.yhid;
                                gwzaMode.etid = etid;
                                gwzaMode.zabh = String.Empty;
                                gwzaMode.ja = false;
                                gwzaMode.zhg = "存在";
                                gwzaMode.zt = 0;
                                gwzaMode.dwid = currentOperator.dwid;
                                gwzaMode.cjrq = DateTime.Now;
                                gwzaMode.cjczyxm = currentOperator.xm;
                                gwzaMode.last_modified = DateTime.Now;
                                gwzaMode.ly = "自主添加";
                            }
                            else
                            {
                                // If the case is not found, gwzaMode becomes null and the
                                // case-data error message is returned.
                                gwzaMode = BusinessLogic.bSjetbjgweza.GetModel(currentOperator.yhid, gwezaid);
                                if (gwzaMode != null)
                                {
                                    gwzaMode.gxczyxm = currentOperator.xm;
                                    gwzaMode.gxrq = DateTime.Now;
                                    gwzaMode.last_modified = DateTime.Now;
                                }
                            }

                            if (gwzaMode != null)
                            {
                                // A closed case cannot be edited and gets the already-closed
                                // message. A new case always passes because ja was just set to
                                // false.
                                if (!gwzaMode.ja)
                                {
                                    // 鉴定日期
                                    if (!string.IsNullOrEmpty(requst["jdrq"]))
                                        gwzaMode.jdrq = JString.GMTToLocal(requst["jdrq"]);
                                    gwzaMode.sznl = requst["sznl"];
                                    // Age in whole years and in total months from the birth date
                                    // to jdrq. jdrq, like every date field here, keeps its
                                    // previous value when the form sends none. A result outside 0
                                    // to 255 makes Convert.ToByte throw, and the catch returns the
                                    // message.
                                    gwzaMode.nl = Convert.ToByte(BusinessLogic.ChildBasicBusiness.getYears(etModel.csrq, gwzaMode.jdrq));
                                    gwzaMode.yl = Convert.ToByte(BusinessLogic.ChildBasicBusiness.getTotalMonths(etModel.csrq, gwzaMode.jdrq));
                                    gwzaMode.wyfs = requst["wyfs"];

                                    // 鉴定医生
                                    if (!string.IsNullOrEmpty(requst["jdys"]) && IsNumberic(requst["jdys"]))
                                    {
                                        // Doctor fields share one pattern. A numeric value is
                                        // treated as a personnel id and replaced by that person's
                                        // name; if no record matches, the field is left unchanged.
                                        // Any other value, including empty, is stored exactly as
                                        // sent.
                                        if (BusinessLogic.UnitPersonnelBll.GetModel(currentOperator.yhid, requst["jdys"]) != null)
                                            gwzaMode.jdys = BusinessLogic.UnitPersonnelBll.GetModel(currentOperator.yhid, requst["jdys"]).xm;
                                    }
                                    else
                                        gwzaMode.jdys = requst["jdys"];

                                    // 鉴定单位
                                    if (!string.IsNullOrEmpty(requst["jddwid"]) && IsNumberic(requst["jddwid"]))
                                    {
                                        // Unit fields store a numeric id and fill in the unit name
                                        // when the unit exists. For this identifying unit, a
                                        // non-numeric or empty id leaves jddwid and jddwmc as they
                                        // were. The management and referral units below fall back
                                        // to the operator's unit instead.
                                        gwzaMode.jddwid = requst["jddwid"];
                                        if (BusinessLogic.bDmxtgldwdm.GetModel(currentOperator.yhid, requst["jddwid"]) != null)
                                            gwzaMode.jddwmc = BusinessLogic.bDmxtgldwdm.GetModel(currentOperator.yhid, requst["jddwid"]).mc;
                                    }

                                    gwzaMode.clcs = requst["clcs"];

                                    // 当前管理级别
                                    if (!string.IsNullOrEmpty(requst["dqgljb"]))
                                    {
                                        // Maps the level name to its code. For example, 地市州级
                                        // becomes 3, and three spellings share that code. A name
                                        // not listed leaves dqgljb unchanged, while an empty field
                                        // takes the operator's own level czyjb.
                                        switch (requst["dqgljb"])
                                        {
                                            case "全国":
                                                gwzaMode.dqgljb = 1;
                                                break;
                                            case "省级":
                                                gwzaMode.dqgljb = 2;
                                                break;
                                            case "市地州级":
                                            case "地市州级":
                                            case "市地州":
                                                gwzaMode.dqgljb = 3;
                                                break;
                                            case "区县级":
                                                gwzaMode.dqgljb = 4;
                                                break;
                                            case "乡镇级":
                                                gwzaMode.dqgljb = 5;
                                                break;
                                            case "村级":
                                                gwzaMode.dqgljb = 6;
                                                break;
                                            case "组":
                                                gwzaMode.dqgljb = 7;
                                                break;
                                            case "号":
                                                gwzaMode.dqgljb = 8;
                                                break;
                                            case "本单位":
                                                gwzaMode.dqgljb = 99;
                                                break;
                                        }

                                    }
                                    else
                                        gwzaMode.dqgljb = currentOperator.czyjb;



                                    // 管理医生
                                    if (!string.IsNullOrEmpty(requst["glys"]) && IsNumberic(requst["glys"]))
                                    {
                                        // Same id-to-name lookup as the identifying doctor.
                                        if (BusinessLogic.UnitPersonnelBll.GetModel(currentOperator.yhid, requst["glys"]) != null)
                                            gwzaMode.glys = BusinessLogic.UnitPersonnelBll.GetModel(currentOperator.yhid, requst["glys"]).xm;
                                    }
                                    else
                                        gwzaMode.glys = requst["glys"];//管理医生

                                    // 管理单位
                                    if (!string.IsNullOrEmpty(requst["dqgljgid"]) && IsNumberic(requst["dqgljgid"]))
                                    {
                                        // A numeric id is used as given, with its name looked up.
                                        // Otherwise the operator's own unit id and name become the
                                        // current management unit.
                                        gwzaMode.dqgljgid = requst["dqgljgid"];
                                        if (BusinessLogic.bDmxtgldwdm.GetModel(currentOperator.yhid, requst["dqgljgid"]) != null)
                                            gwzaMode.dqgljgmc = BusinessLogic.bDmxtgldwdm.GetModel(currentOperator.yhid, requst["dqgljgid"]).mc;//当前管理机构名称
                                    }
                                    else
                                    {
                                        gwzaMode.dqgljgid = currentOperator.dwid;
                                        gwzaMode.dqgljgmc = currentOperator.dwmc;//当前管理机构名称
                                    }

                                    // Both old_ fields receive the values just assigned, so after
                                    // this save the previous and current management level and unit
                                    // are equal.
                                    gwzaMode.old_gljb = gwzaMode.dqgljb; //上一次管理级别
                                    gwzaMode.old_gljgid = gwzaMode.dqgljgid;//上一次管理机构

                                    // The class sent here may still be raised below by the risk
                                    // factor's class.
                                    gwzaMode.gwlb = requst["gwlb"];
                                    // Replaces the 存在 default given to a new case with whatever
                                    // the form sends.
                                    gwzaMode.zhg = requst["zhg"];
                                    gwzaMode.zhg_qt = requst["zhg_qt"];

                                    // Only the exact text 是 closes the case; any other value,
                                    // including a missing one, sets ja to false. A case saved
                                    // closed is refused by the closed-case check on its next edit.
                                    if (requst["ja"] == "是")//结案
                                    {
                                        gwzaMode.ja = true;
                                    }
                                    else
                                    {
                                        gwzaMode.ja = false;
                                    }

                                    // Closing details are read only when closing. When ja is
                                    // false, any earlier jarq, jays, jayy and jadwmc values stay
                                    // on the row.
                                    if (gwzaMode.ja)
                                    {
                                        // 结案日期
                                        if (!string.IsNullOrEmpty(requst["jarq"]))
                                            gwzaMode.jarq = JString.GMTToLocal(requst["jarq"]);

                                        // 结案医生
                                        if (!string.IsNullOrEmpty(requst["jays"]) && IsNumberic(requst["jays"]))
                                        {
                                            if (BusinessLogic.UnitPersonnelBll.GetModel(currentOperator.yhid, requst["jays"]) != null)
                                                gwzaMode.jays = BusinessLogic.UnitPersonnelBll.GetModel(currentOperator.yhid, requst["jays"]).xm;
                                        }
                                        else
                                            gwzaMode.jays = requst["jays"];

                                        gwzaMode.jayy = requst["jayy"];
                                        gwzaMode.jadwmc = requst["jadwmc"];
                                    }

                                    // Any non-empty xxb value counts as true, whatever its text.
                                    if (!string.IsNullOrEmpty(requst["xxb"]))
                                    {
                                        gwzaMode.xxb = true;
                                    }
                                    else
                                    {
                                        gwzaMode.xxb = false;
                                    }

                                    if (!string.IsNullOrEmpty(requst["xxb_jdrq"]))
                                        gwzaMode.xxb_jdrq = JString.GMTToLocal(requst["xxb_jdrq"]);

                                    // 信息表建档人
                                    if (!string.IsNullOrEmpty(requst["xxb_jdczyxm"]) && IsNumberic(requst["xxb_jdczyxm"]))
                                    {
                                        if (BusinessLogic.UnitPersonnelBll.GetModel(currentOperator.yhid, requst["xxb_jdczyxm"]) != null)
                                            gwzaMode.xxb_jdczyxm = BusinessLogic.UnitPersonnelBll.GetModel(currentOperator.yhid, requst["xxb_jdczyxm"]).xm;
                                    }
                                    else
                                        gwzaMode.xxb_jdczyxm = requst["xxb_jdczyxm"];

                                    //是否转高危儿
                                    if (!string.IsNullOrEmpty(requst["zygwe_la"]))
                                    {
                                        // As with xxb, any non-empty value sets the referral flag.
                                        gwzaMode.zygwe_la = true;
                                    }
                                    else
                                    {
                                        gwzaMode.zygwe_la = false;
                                    }

                                    // 转高危儿立案日期
                                    if (!string.IsNullOrEmpty(requst["zygwe_lasj"]))
                                        gwzaMode.zygwe_lasj = JString.GMTToLocal(requst["zygwe_lasj"]);

                                    // 转高危儿立案单位
                                    if (!string.IsNullOrEmpty(requst["zygwe_ladwid"]) && IsNumberic(requst["zygwe_ladwid"]))
                                    {
                                        // A non-numeric or empty id puts the operator's unit here,
                                        // even when the referral flag is false.
                                        gwzaMode.zygwe_ladwid = requst["zygwe_ladwid"];
                                        if (BusinessLogic.bDmxtgldwdm.GetModel(currentOperator.yhid, requst["zygwe_ladwid"]) != null)
                                            gwzaMode.zygwe_ladwmc = BusinessLogic.bDmxtgldwdm.GetModel(currentOperator.yhid, requst["zygwe_ladwid"]).mc;
                                    }
                                    else
                                    {
                                        gwzaMode.zygwe_ladwid = currentOperator.dwid;
                                        gwzaMode.zygwe_ladwmc = currentOperator.dwmc;
                                    }


                                    // 转高危儿立案操作员
                                    if (!string.IsNullOrEmpty(requst["zygwe_laczy"]) && IsNumberic(requst["zygwe_laczy"]))
                                    {
                                        if (BusinessLogic.UnitPersonnelBll.GetModel(currentOperator.yhid, requst["zygwe_laczy"]) != null)
                                            gwzaMode.zygwe_laczy = BusinessLogic.UnitPersonnelBll.GetModel(currentOperator.yhid, requst["zygwe_laczy"]).xm;
                                    }
                                    else
                                        gwzaMode.zygwe_laczy = requst["zygwe_laczy"];

                                    // These referral fields are copied as sent, with no checks or
                                    // lookups.
                                    gwzaMode.zygwe_yeyid = requst["zygwe_yeyid"];
                                    gwzaMode.zygwe_yeymc = requst["zygwe_yeymc"];
                                    gwzaMode.zygwe_bjlb = requst["zygwe_bjlb"];
                                    gwzaMode.zygwe_bjmc = requst["zygwe_bjmc"];
                                    gwzaMode.zygwe_nf = requst["zygwe_nf"];
                                    gwzaMode.zygwe_jj = requst["zygwe_jj"];
                                    gwzaMode.zygwe_dyb = requst["zygwe_dyb"];
                                    gwzaMode.zygwe_dybid = requst["zygwe_dybid"];

                                    // 是否转高危儿取消立案日期
                                    if (!string.IsNullOrEmpty(requst["zygwe_qxlasj"]))
                                        gwzaMode.zygwe_qxlasj = JString.GMTToLocal(requst["zygwe_qxlasj"]);

                                    // 是否转高危儿取消立案操作人
                                    gwzaMode.zygwe_qxlaczy = requst["zygwe_qxlaczy"];
                                    gwzaMode.lrr = requst["lrr"];

                                    if (lx != "gweza")
                                    {
                                        // 新增或修改高危因素
                                        HighRiskCaseFactor gwzagwysMode = new HighRiskCaseFactor();
                                        if (string.IsNullOrEmpty(gwyssjid))
                                        {
                                            // A new factor gets a fresh id and links to the case
                                            // id, whether that case was just created or loaded. It
                                            // starts open, active and marked 存在.
                                            gwzagwysMode.sjid = JDBGeneral.JImportData.GetTableid(currentOperator.dwid);
                                            gwzagwysMode.yhid = currentOperator.yhid;
                                            gwzagwysMode.gwezaid = gwzaMode.gwezaid;

                                            // The sequence number is the largest xh among active
                                            // factors of the case named by the request's gwezaid,
                                            // plus one. For example, a maximum of 3 gives 4, and
                                            // no result gives 1. The id is quote-doubled before it
                                            // goes into the SQL literal.
                                            var xh = JDBGeneral.DbHelper.GetSingle(
                                                 "select MAX(xh) from " + JDBGeneral.DbHelper._ET + ".dbo.sj_etbj_gweza_gwys where gwezaid='" +
                                                 (gwezaid ?? string.Empty).Replace("'", "''") + "' and zt=0");
                                            if (xh != null)
                                            {
                                                // Convert.ToByte throws if the stored maximum is not
                                                // a number from 0 to 255, and the catch returns the
                                                // message.
                                                gwzagwysMode.xh = Convert.ToByte(xh);
                                                gwzagwysMode.xh += 1;
                                            }
                                            else
                                            {
                                                gwzagwysMode.xh = 1;
                                            }


                                            gwzagwysMode.ja = false;
                                            gwzagwysMode.zhg = "存在";
                                            gwzagwysMode.zt = 0;
                                            gwzagwysMode.dwid = currentOperator.dwid;
                                            gwzagwysMode.last_modified = DateTime.Now;
                                        }
                                        else
                                        {
                                            // If the factor is not found, the message set here is
                                            // overwritten by the not-yet-added message, because
                                            // gwzagwysMode is then null.
                                            gwzagwysMode = BusinessLogic.bSjetbjgwezagwys.GetModel(currentOperator.yhid, gwyssjid);
                                            if (gwzagwysMode != null)
                                            {
                                                gwzagwysMode.last_modified = DateTime.Now;
                                            }
                                            else
                                            {
                                                strMsg = "数据保存失败，当前高危因素数据错误！";
                                            }
                                        }

                                        if (gwzagwysMode != null)
                                        {
                                            // A closed factor cannot be edited. Its message is
                                            // set, and the method still goes on to the shared
                                            // steps below.
                                            if (!gwzagwysMode.ja)
                                            {
                                                gwzagwysMode.yslb = requst["yslb"];
                                                // Text containing 高危新生儿- is filed under the fixed
                                                // newborn category. The rest of the text becomes the
                                                // detail, so 高危新生儿-X stores X and ignores the form's
                                                // gwys_mx. A missing gwys field throws here.
                                                if (requst["gwys"].Contains("高危新生儿-"))
                                                {
                                                    gwzagwysMode.gwys = "新生儿高危病史(II类)";
                                                    gwzagwysMode.gwys_mx = requst["gwys"].Replace("高危新生儿-", "");
                                                }
                                                else
                                                {
                                                    gwzagwysMode.gwys = requst["gwys"];
                                                    gwzagwysMode.gwys_mx = requst["gwys_mx"];
                                                }
                                                // The class label selects the dictionary code. The
                                                // comparison uses the Roman numeral characters Ⅰ, Ⅱ
                                                // and Ⅲ, so any other label leaves zdlbdm unchanged.
                                                if (gwzagwysMode.yslb == "Ⅰ类")
                                                {
                                                    gwzagwysMode.zdlbdm = "etbj_gweza_gwys_i";
                                                }
                                                if (gwzagwysMode.yslb == "Ⅱ类")
                                                {
                                                    gwzagwysMode.zdlbdm = "etbj_gweza_gwys_ii";
                                                }
                                                if (gwzagwysMode.yslb == "Ⅲ类")
                                                {
                                                    gwzagwysMode.zdlbdm = "etbj_gweza_gwys_iii";
                                                }
                                                if (!string.IsNullOrEmpty(requst["fxsj"]))
                                                    gwzagwysMode.fxsj = JString.GMTToLocal(requst["fxsj"]);
                                                // The finding unit must be a numeric id, and an id
                                                // with no unit record throws when .mc is read. A
                                                // missing id only sets a message; the factor is
                                                // still queued.
                                                if (!string.IsNullOrEmpty(requst["fxdwid"]) && IsNumberic(requst["fxdwid"]))
                                                {
                                                    gwzagwysMode.fxdwid = requst["fxdwid"];
                                                    gwzagwysMode.fxdwmc = BusinessLogic.bDmxtgldwdm.GetModel(currentOperator.yhid, requst["fxdwid"]).mc;
                                                }
                                                else
                                                {
                                                    strMsg = "发现单位不能为空！";
                                                }

                                                // A numeric id must exist in personnel, or reading
                                                // .xm throws. A non-numeric name is stored as typed.
                                                // An empty value sets a message and leaves fxys
                                                // unchanged.
                                                if (!string.IsNullOrEmpty(requst["fxys"]) && IsNumberic(requst["fxys"]))
                                                { gwzagwysMode.fxys = BusinessLogic.UnitPersonnelBll.GetModel(currentOperator.yhid, requst["fxys"]).xm; }
                                                else
                                                {
                                                    if (string.IsNullOrEmpty(requst["fxys"]))
                                                    {
                                                        strMsg = "发现医生不能为空！";
                                                    }
                                                    else
                                                    {
                                                        gwzagwysMode.fxys = requst["fxys"];
                                                    }
                                                }
                                                // Every factor saved here is marked self-added,
                                                // including edited ones, whatever ly they had
                                                // before.
                                                gwzagwysMode.ly = "自主添加";
                                                // Any non-empty gwys_ja closes the factor, after
                                                // which the factor-closed check refuses later edits
                                                // to it.
                                                gwzagwysMode.ja = !string.IsNullOrEmpty(requst["gwys_ja"]);
                                                if (gwzagwysMode.ja)
                                                {
                                                    if (!string.IsNullOrEmpty(requst["gwys_jarq"]))
                                                    {
                                                        gwzagwysMode.jarq = JString.GMTToLocal(requst["gwys_jarq"]);
                                                    }
                                                    gwzagwysMode.jayy = requst["gwys_jayy"];
                                                    // Here the unit and doctor ids are read straight
                                                    // from their lookups, so an unknown numeric id
                                                    // throws and the catch returns the message.
                                                    if (!string.IsNullOrEmpty(requst["gwys_jadwid"]) &&
                                                        IsNumberic(requst["gwys_jadwid"]))
                                                    {
                                                        gwzagwysMode.jadwid = requst["gwys_jadwid"];
                                                        gwzagwysMode.jadwmc = BusinessLogic.bDmxtgldwdm.GetModel(currentOperator.yhid, requst["gwys_jadwid"]).mc;
                                                    }
                                                    if (!string.IsNullOrEmpty(requst["gwys_jays"]) && IsNumberic(requst["gwys_jays"]))
                                                    { gwzagwysMode.jays = BusinessLogic.UnitPersonnelBll.GetModel(currentOperator.yhid, requst["gwys_jays"]).xm; }
                                                    else
                                                    { gwzagwysMode.jays = requst["gwys_jays"]; }
                                                }

                                                gwzagwysMode.zhg = requst["gwys_zhg"];
                                                gwzagwysMode.bz = JString.ReplaceAll(requst["gwys_zhg_qt"]);

                                                // The factor statement is the first one in the
                                                // batch.
                                                sqlArray.Add(BusinessLogic.bSjetbjgwezagwys.InsertUpdateSqlForValue(gwzagwysMode));

                                                // 鉴定修改高危类别
                                                if (string.IsNullOrEmpty(gwzaMode.gwlb))
                                                {
                                                    // Escalates the case class. An empty class takes the
                                                    // factor's class, and a Ⅱ类 factor raises Ⅰ类 to Ⅱ类.
                                                    // Other pairs leave the class unchanged; for
                                                    // example, a Ⅲ类 factor does not change a Ⅰ类 case.
                                                    gwzaMode.gwlb = gwzagwysMode.yslb;
                                                }
                                                else if (gwzaMode.gwlb == "Ⅰ类" && gwzagwysMode.yslb == "Ⅱ类")
                                                {
                                                    gwzaMode.gwlb = "Ⅱ类";
                                                }

                                                // Queues an update of the case after its factor. The
                                                // insert-or-update added later is queued as well, so
                                                // on this path the case appears twice in the batch.
                                                sqlArray.Add(BusinessLogic.bSjetbjgweza.UpdateSql(gwzaMode));
                                            }
                                            else
                                            {
                                                strMsg = "数据保存失败，此因素已结案！";
                                            }
                                        }
                                        else
                                        {
                                            // Reached when an existing factor could not be loaded;
                                            // this text replaces the one set when loading failed.
                                            strMsg = "保存失败，还没有添加高危因素！";
                                        }
                                    }

                                    // Looks for the child's active open cases, with etid
                                    // quote-doubled for the filter. A match only sets a message,
                                    // and the save continues.
                                    var modelSearch = BusinessLogic.bSjetbjgweza.GetModelFilter(currentOperator.yhid,
                                        " and etid='" + etid.Replace("'", "''") + "' and zt=0 and ja=0");
                                    if (modelSearch.Count > 0)
                                    {
                                        strMsg = "该儿童已存在未结案的高危儿档案";
                                    }

                                    // 新增高危专案追踪表
                                    var gwztSj = JDBGeneral.DbHelper.GetSingle("select top 1 gwezaid from " +
                                                                               JDBGeneral.DbHelper._ET +
                                                                               ".dbo.sj_etbj_gwetz where nf='" +
                                                                               DateTime.Now.Year.ToString() + "' and etid='" + etid.Replace("'", "''") + "' and zt=0");
                                    // gwztSj holds the first gwezaid of an active registration for
                                    // this child in the current calendar year. When one is found,
                                    // no registration is added.
                                    if (gwztSj == null)
                                    {
                                        // The registration copies its ids, number and closing
                                        // state from the case as just built. gsdwid comes from the
                                        // identifying unit jddwid, glys comes from the identifying
                                        // doctor jdys, and nf is the current year as a number.
                                        gwtzMode.yhid = currentOperator.yhid;
                                        gwtzMode.sjid = JDBGeneral.JImportData.GetTableid(currentOperator.dwid);
                                        gwtzMode.gsdwid = gwzaMode.jddwid;
                                        gwtzMode.nf = DateTime.Now.Year;
                                        gwtzMode.bh = gwzaMode.zabh;//编号
                                        gwtzMode.gwezaid = gwzaMode.gwezaid;
                                        gwtzMode.etid = gwzaMode.etid;
                                        if (etModel != null)
                                        {
                                            gwtzMode.hkdz_dqid = etModel.hkdz_dqid;
                                            gwtzMode.hkdz_dqfhmc = etModel.hkdz_dqfhmc;
                                            gwtzMode.hkdz_mx = etModel.hkdz_mx;
                                            gwtzMode.jtzz_dqid = etModel.jtzz_dqid;
                                            gwtzMode.jtzz_dqfhmc = etModel.jtzz_dqfhmc;
                                            gwtzMode.jtzz_mx = etModel.jtzz_mx;
                                        }
                                        gwtzMode.glys = gwzaMode.jdys;//管理医生
                                        gwtzMode.zhg = gwzaMode.zhg;
                                        gwtzMode.ja = gwzaMode.ja;
                                        gwtzMode.jarq = gwzaMode.jarq;
                                        gwtzMode.jayy = gwzaMode.jayy;

                                        gwtzMode.zc = false;//是否转出
                                        // The registration category compares region code prefixes
                                        // of 2, 4 and 6 characters. The first three tests are one
                                        // else chain, and so are the "bswx" and "bsewx" tests; a
                                        // later match overwrites an earlier one, so the same first
                                        // 6 ends as "bxian", the same first 4 as "bswx", the same
                                        // first 2 as "bsws" and a different first 2 as "wseng",
                                        // the codes the ledger list filters on. A code shorter
                                        // than 6 characters throws, and the catch returns the
                                        // message.
                                        if (etModel.hkdz_dqid.Substring(0, 6) == currentOperator.dqid.Substring(0, 6))
                                        {
                                            gwtzMode.hklb = "bxian";
                                        }
                                        else if (etModel.hkdz_dqid.Substring(0, 2) == currentOperator.dqid.Substring(0, 2) && etModel.hkdz_dqid.Substring(0, 6) != currentOperator.dqid.Substring(0, 6))
                                        {
                                            gwtzMode.hklb = "wxian";
                                        }
                                        else if (etModel.hkdz_dqid.Substring(0, 2) == currentOperator.dqid.Substring(0, 2) && etModel.hkdz_dqid.Substring(0, 4) == currentOperator.dqid.Substring(0, 4))
                                        {
                                            gwtzMode.hklb = "bshi";
                                        }
                                        if (etModel.hkdz_dqid.Substring(0, 2) == currentOperator.dqid.Substring(0, 2) && etModel.hkdz_dqid.Substring(0, 4) != currentOperator.dqid.Substring(0, 4))
                                        {
                                            gwtzMode.hklb = "wshi";
                                        }
                                        if (etModel.hkdz_dqid.Substring(0, 2) == currentOperator.dqid.Substring(0, 2) && etModel.hkdz_dqid.Substring(0, 4) == currentOperator.dqid.Substring(0, 4) && etModel.hkdz_dqid.Substring(0, 6) != currentOperator.dqid.Substring(0, 6))
                                        {
                                            gwtzMode.hklb = "bswx";
                                        }
                                        else if (etModel.hkdz_dqid.Substring(0, 2) == currentOperator.dqid.Substring(0, 2) && etModel.hkdz_dqid.Substring(0, 6) != currentOperator.dqid.Substring(0, 6))
                                        {
                                            gwtzMode.hklb = "bsewx";
                                        }
                                        if (etModel.hkdz_dqid.Substring(0, 2) == currentOperator.dqid.Substring(0, 2) && etModel.hkdz_dqid.Substring(0, 4) != currentOperator.dqid.Substring(0, 4))
                                        {
                                            gwtzMode.hklb = "bsws";
                                        }
                                        if (etModel.hkdz_dqid.Substring(0, 2) != currentOperator.dqid.Substring(0, 2))
                                        {
                                            gwtzMode.hklb = "wseng";
                                        }

                                        // New registrations start with the flags yey, sd and js
                                        // false and zt 0, owned by the operator's unit.
                                        gwtzMode.yey = false;
                                        gwtzMode.sd = false;
                                        gwtzMode.js = false;
                                        gwtzMode.zt = 0;
                                        gwtzMode.dwid = currentOperator.dwid;
                                        sqlArray.Add(BusinessLogic.bSjetbjgwetz.AddSql(gwtzMode));
                                    }
                                    // Queued on every path that reaches this point, whether or not
                                    // the factor step added anything, so the case row is part of
                                    // every batch run below.
                                    sqlArray.Add(BusinessLogic.bSjetbjgweza.InsertUpdateSqlForValue(gwzaMode));

                                    // The batch goes to ExecuteSqlTranVal with strMsg by ref. Only
                                    // when that call returns true is the batch passed to
                                    // ExecuteSqlTran and the success reply built. On false,
                                    // strCode is unchanged and strMsg holds what the call left.
                                    if (JDBGeneral.DbHelper.ExecuteSqlTranVal(sqlArray, ref strMsg))
                                    {
                                        JDBGeneral.DbHelper.ExecuteSqlTran(sqlArray);
                                        // The reply data holds the case id, which is the newly
                                        // generated id when a case was created.
                                        _json.Append("{\"gwezaid\":\"" + gwzaMode.gwezaid + "\"}");
                                        // The status code and success text here replace any
                                        // message set by the checks above.
                                        strCode = JGeneral.StatusCode._200;
                                        strMsg = "高危专案保存成功！";
                                    }
                                }
                                else
                                {
                                    strMsg = "数据保存失败，高危专案已结案！";
                                }
                            }
                            else
                            {
                                strMsg = "数据保存失败，高危专案数据错误！";
                            }
                        }
                        else
                        {
                            strMsg = "数据保存失败，儿童基础数据错误！";
                        }
                    }
                    else
                    {
                        strMsg = "数据保存失败，参数错误！";
                    }
                }
            }
            catch (Exception ex)
            {
                // The exception text passes through ReplaceAll before it becomes the reply
                // message. strCode is not changed here, so it keeps the value the permission check
                // left.
                strMsg = JString.ReplaceAll(ex.Message);
            }

            // TrimEnd(',') drops any trailing commas from _json before it is sent as the data
            // member.
            return JString.CallBackCode(strCode, strMsg, "data", _json.ToString().TrimEnd(','));
        }
    }
}
