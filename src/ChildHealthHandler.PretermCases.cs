/*
 * Handles child-health requests. Each method reads form values from requst, checks the current
 * operator's rights with bLoginCzy.AppCheckOperator, and replies through JString.CallBackCode
 * using the shared strCode, strMsg and _json buffer. MergeLedgerUnits moves open ledger records
 * from a closed unit to the unit that absorbs it. SaveXyGweda creates or updates a case and, when
 * the screening result is a high-risk filing, also writes the linked high-risk case and its factor
 * row. DeleteXyGwedaZa soft-deletes a case and removes its dependent rows, and getxygweZaid and
 * readXygwexx return a case id or the child's data merged with the case. The save and merge paths
 * collect SQL strings in an ArrayList and run them together through DbHelper.ExecuteSqlTran only
 * while strMsg is still empty, so any step that sets strMsg stops the write.
 */
using DataModels;
using BusinessLogic;
using eroStandComm;
using JDBGeneral;
using JGeneral;
using Newtonsoft.Json.Linq;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Web;

namespace AppEtbj
{
    /// <summary>
    /// 儿童保健接口
    /// </summary>
    public partial class ChildHealthHandler
    {
        #region 业务数据台账信息

        /// <summary>
        /// 台账合并
        /// </summary>
        /// <returns></returns>
        public string MergeLedgerUnits()
        {
            // Any exception's message, passed through JString.ReplaceAll, becomes the reply text,
            // and strCode keeps whatever the permission check left in it.
            try
            {
                // The edit right on "sj_et_tzda" is required. strCode and strMsg are passed by
                // reference so the check can set them. When it fails, the method goes straight to
                // the reply.
                if (bLoginCzy.AppCheckOperator(currentOperator, "sj_et_tzda", DataOperational.edit.ToString(),
                                  ref strCode, ref strMsg))
                {
                    // Collects one update statement per moved record so that all of them run in a
                    // single transaction call at the end.
                    ArrayList sqlList = new ArrayList();


                    // By the messages below, tzdwid is the unit that absorbs the records and
                    // gttzdwid is the unit being closed.
                    string tzdwid = requst["tzdwid"];
                    string gttzdwid = requst["gttzdwid"];
                    // These checks only set strMsg and do not return, so the queries below still
                    // run with an empty id. When both ids are missing, the second message is the
                    // one returned because it is assigned later.
                    if (string.IsNullOrEmpty(tzdwid))
                    {
                        strMsg = "请选择并入台账单位";
                    }

                    if (string.IsNullOrEmpty(gttzdwid))
                    {
                        strMsg = "请选择被关停台账单位";
                    }

                    ChildRegister models = new ChildRegister();
                    // Single quotes are doubled and null becomes an empty string before the id
                    // goes into the filter. Only records of that unit with zt=0 and ja=0 are
                    // fetched, first for the closing unit and then for the receiving one.
                    var tzdatzlist = bSjettzda.GetModelFilter(currentOperator.yhid, " and gsdwid='" + (gttzdwid ?? string.Empty).Replace("'", "''") + "' and zt=0 and ja=0");
                    var tzdatzlist2 = bSjettzda.GetModelFilter(currentOperator.yhid, " and gsdwid='" + (tzdwid ?? string.Empty).Replace("'", "''") + "' and zt=0 and ja=0");
                    // Either unit having no open records counts as closed, but only when no
                    // earlier message exists. For example, if the closing unit has 3 open records
                    // and the receiving unit has none, this message is set and the loop below does
                    // not run.
                    if (string.IsNullOrEmpty(strMsg) && (tzdatzlist.Count == 0 || tzdatzlist2.Count == 0))
                    {
                        strMsg = "台账单位已被关停";
                    }

                    //将台账单位为关停台账单位的病人台账单位更新为合并的并入台账单位
                    for (int i = 0; i < tzdatzlist.Count && tzdatzlist2.Count > 0; i++)
                    {
                        // The loop needs at least one receiving-unit record, because that record
                        // supplies the target unit name and id. Each closing-unit record is
                        // reloaded by etid through GetModel rather than taken from the filtered
                        // list.
                        models = bSjettzda.GetModel(currentOperator.yhid, tzdatzlist[i].etid);

                        if (models != null)
                        {
                            // The target name and id always come from the first receiving-unit
                            // record returned by the filter.
                            models.lrgldwmc = tzdatzlist2[0].lrgldwmc;
                            models.gsdwid = tzdatzlist2[0].gsdwid;
                            // Setting ja with a date and reason means a moved record no longer
                            // matches the ja=0 filter. A repeated merge therefore does not pick it
                            // up again.
                            models.ja = true;
                            models.jarq = DateTime.Now;
                            models.jayy = "关停并转处理";

                            // The statement is only queued here. Nothing is written until the
                            // transaction call below.
                            sqlList.Add(bSjettzda.InsertUpdateSqlForValue(models));
                        }
                    }


                    // Any validation message set above blocks the write. Without one, sqlList
                    // holds one statement per closing-unit record that GetModel found.
                    if (string.IsNullOrEmpty(strMsg))
                    {
                        // ExecuteSqlTranVal receives strMsg by reference. Only when it returns
                        // true is the same list run by ExecuteSqlTran and success reported;
                        // otherwise strCode keeps the value from the permission check.
                        if (DbHelper.ExecuteSqlTranVal(sqlList, ref strMsg))
                        {
                            DbHelper.ExecuteSqlTran(sqlList);
                            strMsg = "数据合并成功";
                            strCode = StatusCode._200;
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                // The exception text is cleaned by JString.ReplaceAll before it goes into the
                // reply.
                strMsg = JString.ReplaceAll(ex.Message);
            }
            // This method appends nothing to _json, so the data part carries whatever the shared
            // buffer holds, with a trailing comma trimmed.
            return JString.CallBackCode(strCode, strMsg, "data",
                _json.ToString().TrimEnd(','));
        }
        #endregion

        #region 专案管理

        /// <summary>
        /// 获取儿童专案
        /// </summary>
        /// <returns></returns>
        public string getxygweZaid()
        {
            // Same pattern as the other handlers: a browse check, one query, then a reply built
            // from the shared fields.
            try {
                // Needs the browse right on "sj_etbj_za_gwe". On failure, the check's own code and
                // message are returned.
                if (bLoginCzy.AppCheckOperator(currentOperator, "sj_etbj_za_gwe", DataOperational.browse.ToString(), ref strCode, ref strMsg))   
                {
                    string etid = requst["etid"];

                    // Fetches the child's case rows with zt=0. Quotes in etid are doubled and a
                    // null etid becomes an empty string.
                    var gweZaList = bSjetbjzagwe.GetModelFilter(currentOperator.yhid, " and etid='" + (etid ?? string.Empty).Replace("'", "''") + "' and zt=0 ");

                    // Only the first row's zaid is returned, as an object followed by a comma that
                    // the final TrimEnd removes. With no rows, data is empty but the code is still
                    // 200.
                    if (gweZaList.Count > 0){
                        _json.AppendFormat("{{\"zaid\":\"{0}\"}},", gweZaList[0].zaid);
                    }

                    // Success is reported whether or not a case was found.
                    strCode = StatusCode._200;
                    strMsg = "数据获取成功";
                }
            }
            catch (Exception ex){
                strMsg = JString.ReplaceAll(ex.Message);
            }
            return JString.CallBackCode(strCode, strMsg, "data",
                _json.ToString().TrimEnd(','));
        }

        /// <summary>
        /// 缺陷报告卡保存
        /// </summary>
        /// <returns></returns>
        public string SaveXyGweda()
        {
            // The permission check, case building and final save all run inside this try. An
            // exception anywhere, including a failed number or date conversion, ends with its
            // message as the reply.
            try {
                // JString.boolToCzfs derives the operation kind from whether zaid is missing, so a
                // request without zaid is checked as a different operation from one that carries
                // it.
                if (bLoginCzy.AppCheckOperator(currentOperator, "sj_etbj_za_gwe", JString.boolToCzfs(string.IsNullOrEmpty(requst["zaid"])), ref strCode, ref strMsg))
                {
                    // The permission check's message is cleared so that an empty strMsg later
                    // means no validation step failed.
                    strMsg = string.Empty;
                    ArrayList sqlList = new ArrayList();
                    string etid = requst["etid"];
                    // A present zaid means an existing case is edited; an absent one means a new
                    // case is created.
                    string zaid = requst["zaid"]; //存在传zaid

                    // Records whether this request creates the case. Only edits are checked
                    // against an already closed case further down.
                    bool addCase = false;
                    // Without etid, nothing is built and the message at the matching else is
                    // returned.
                    if (!string.IsNullOrEmpty(etid))
                    {
                        // The child record supplies the birth date used for all age calculations.
                        // A null result leads to the failure message near the end.
                        var etsEt = ChildInfoBusiness.GetModel(currentOperator.yhid, etid);

                        // models is the case itself, gweza the linked high-risk case and gweyszd
                        // its factor row. Each starts as a new object and is replaced by a loaded
                        // record where one exists.
                        var models = new HighRiskCase2();
                        //如果实体为空则创建
                        var gweza = new HighRiskCase();
                        // A fresh factor object is kept ready so it can be filled when no matching
                        // factor row exists.
                        var gweyszd = new HighRiskCaseFactor();
                        if (etsEt != null)
                        {
                            #region 专案管理[高危儿童]
                            #region 创建随访信息、新建还是编辑
                            // Create path: a new id comes from JImportData.GetTableid for the
                            // operator's unit, and the case number is "危" followed by
                            // JString.GetRandom(10).
                            if (string.IsNullOrEmpty(zaid))
                            {
                                models.zaid = JImportData.GetTableid(currentOperator.dwid);
                                models.zabh = "危" + JString.GetRandom(10);
                                models.yhid = currentOperator.yhid;
                                models.etid = etid;
                                models.zt = 0;
                                models.dwid = currentOperator.dwid;
                                models.cjrq = DateTime.Now;
                                models.cjczyxm = currentOperator.xm;
                                models.last_modified = DateTime.Now;
                                // Checks whether the child already has an open high-risk case
                                // (zt=0, ja=0). Only when none exists is gweza prepared, reusing
                                // the new case's id and number so the two records share one key.
                                var gwezas = bSjetbjgweza.GetModelFilter(currentOperator.yhid, " and zt=0 and etid='" + etid.Replace("'", "''") + "' and ja=0");
                                if (gwezas.Count == 0)
                                {
                                    gweza.yhid = currentOperator.yhid;
                                    gweza.gwezaid = models.zaid;
                                    gweza.zabh = models.zabh;
                                    gweza.etid = etid;
                                    gweza.zt = 0;
                                    gweza.dwid = currentOperator.dwid;
                                    gweza.cjrq = DateTime.Now;
                                    gweza.cjczyxm = currentOperator.xm;
                                    gweza.last_modified = DateTime.Now;
                                }
                                // The new-case flag skips the closed-case check below.
                                addCase = true;
                            }
                            else
                            {
                                // Edit path: the case and the high-risk case are both loaded with
                                // the same zaid, which matches how the create path gives them one
                                // shared id.
                                models = bSjetbjzagwe.GetModel(currentOperator.yhid, zaid);
                                models.gxczyxm = currentOperator.xm;
                                models.gxrq = DateTime.Now;
                                models.last_modified = DateTime.Now;

                                // gweza can be null here when no high-risk case was stored under
                                // this id. The null check in the filing branch covers that.
                                gweza = bSjetbjgweza.GetModel(currentOperator.yhid, zaid);
                                addCase = false;
                            }
                            #endregion



                            #region 同步数据到高危儿童专案
                            // Editing a closed case sets a failure message. The rest still runs,
                            // but any non-empty strMsg blocks the save, even if a later step
                            // replaces the text.
                            if (!addCase)
                            {
                                if (models.ja)
                                {
                                    strMsg = "数据保存失败，高危专案已结案！";
                                }
                            }
                            // Only the exact value "有" sets blxhd; any other value, including a
                            // missing one, clears it.
                            models.blxhd = requst["blx_hd"] == "有" ? true : false;
                            // Each count is parsed only when sent, so an edit keeps the stored
                            // value for fields left blank.
                            if (!string.IsNullOrEmpty(requst["hd_shts"]))
                                models.hd_shts = Convert.ToInt32(requst["hd_shts"]);

                            if (!string.IsNullOrEmpty(requst["hd_jsts"]))
                                models.hd_jsts = Convert.ToInt32(requst["hd_jsts"]);

                            if (!string.IsNullOrEmpty(requst["hd_zts"]))
                                models.hd_zts = Convert.ToInt32(requst["hd_zts"]);


                            // The screening time is converted with the GMTToLocal extension. sznl
                            // is then computed from the birth date and scsj, using the stored or
                            // default scsj when none is sent.
                            if (!string.IsNullOrEmpty(requst["scsj"]))
                                models.scsj = requst["scsj"].GMTToLocal();
                            models.sznl = ChildBasicBusiness.SZNL(etsEt.csrq, models.scsj);
                            models.jztl_sznl = requst["jztl_sznl"];

                            // A unit is taken only when its id passes IsNumberic. Its display name
                            // is then looked up through bDmxtgldwdm.
                            if (!string.IsNullOrEmpty(requst["scdwid"]) && IsNumberic(requst["scdwid"])) {
                                models.scdwid = requst["scdwid"];
                                models.scdwmc = bDmxtgldwdm.GetModel(currentOperator.yhid, requst["scdwid"]).mc;
                            }

                            // A numeric value is treated as a staff id and replaced by that
                            // person's name. Any other text is stored as typed.
                            if (!string.IsNullOrEmpty(requst["scys"]) && IsNumberic(requst["scys"])) {
                                models.scys = UnitPersonnelBll.GetModel(currentOperator.yhid, requst["scys"]).xm;
                            }
                            else
                            {
                                models.scys = requst["scys"];
                            }

                            // Stored as sent, including null when the field is absent.
                            models.bscsr = requst["bscsr"];

                            


                            //症状项目
                            var lybsc_zz = requst["lybsc_zz"];
                            // Symptoms arrive as one text field, and each flag is set by whether
                            // its phrase appears in it. For example, "哺乳困难,喜打挺" sets zqyc_prkl and
                            // zqyc_xdt and clears the rest. When the field is empty, all flags
                            // keep their previous values.
                            if (!string.IsNullOrEmpty(lybsc_zz))
                            {
                                models.zqyc_prkl = lybsc_zz.IndexOf("哺乳困难") > -1 ? true : false;
                                models.zqyc_zfyds = lybsc_zz.IndexOf("自发运动少") > -1 ? true : false;
                                models.zqyc_ztycyl = lybsc_zz.IndexOf("肢体异常用力") > -1 ? true : false;
                                models.zqyc_xdt = lybsc_zz.IndexOf("喜打挺") > -1 ? true : false;
                                models.zqyc_jnfz = lybsc_zz.IndexOf("痉挛发作") > -1 ? true : false;
                                models.zqyc_45ybzw = lybsc_zz.IndexOf("4-5个月不抓物体") > -1 ? true : false;
                                models.zqyc_6ybxt = lybsc_zz.IndexOf("6个月口眼不协调") > -1 ? true : false;
                                models.zqyc_yczssm = lybsc_zz.IndexOf("异常姿势") > -1 ? true : false;
                                models.zqyc_smyc = lybsc_zz.IndexOf("睡眠过多过少") > -1 ? true : false;
                                models.zqyc_qt = lybsc_zz.IndexOf("其他") > -1 ? true : false;
                            }

                            // The risk-factor texts are stored as sent, so a missing field stores
                            // null over any previous value.
                            models.gwys_cq = requst["gwys_cq"];
                            models.gwys_cs = requst["gwys_cs"];
                            models.gwys_ch = requst["gwys_ch"];
                            models.gwys_qt = requst["gwys_qt"];
                            //体格检查-身长
                            models.lybsc_stjc_sfy = requst["lybsc_stjc_sfy"];
                            // Each _yc flag is true only for the exact value "是". Any other value,
                            // or a missing field, stores false.
                            models.lybsc_stjc_sfy_yc = requst["lybsc_stjc_sfy_yc"] == "是";

                            //体格检查-体重
                            models.lybsc_stjc_tfy = requst["lybsc_stjc_tfy"];
                            models.lybsc_stjc_tfy_yc = requst["lybsc_stjc_tfy_yc"] == "是";

                            models.lybsc_stjc_rlfy = requst["lybsc_stjc_rlfy"];
                            models.lybsc_stjc_rlfy_yc = requst["lybsc_stjc_rlfy_yc"] == "是";


                            //运动能力-抬头
                            models.lybsc_yww_lqtt = requst["lybsc_yww_lqtt"];
                            models.lybsc_yww_lqtt_yc = requst["lybsc_yww_lqtt_yc"] == "是";

                            //伏卧位抬头
                            models.lybsc_fww_tt = requst["lybsc_fww_tt"];
                            models.lybsc_fww_tt_yc = requst["lybsc_fww_tt_yc"] == "是";

                            //伏卧位四肢支撑
                            models.lybsc_fww_szzc = requst["lybsc_fww_szzc"];
                            models.lybsc_fww_szzc_yc = requst["lybsc_fww_szzc_yc"] == "是";

                            //运动能力-坐
                            models.lybsc_jzl_zsz = requst["lybsc_jzl_zsz"];
                            models.lybsc_jzl_zsz_yc = requst["lybsc_jzl_zsz_yc"] == "是";

                            //运动能力-独站
                            models.lybsc_jzl_ysz = requst["lybsc_jzl_ysz"];
                            models.lybsc_jzl_ysz_yc = requst["lybsc_jzl_ysz_yc"] == "是";

                            //运动能力-坐站
                            models.lybsc_jzl_zxz = requst["lybsc_jzl_zxz"];
                            models.lybsc_jzl_zxz_yc = requst["lybsc_jzl_zxz_yc"] == "是";

                            //运动能力-翻身
                            models.lybsc_jzl_yxz = requst["lybsc_jzl_yxz"];
                            models.lybsc_jzl_yxz_yc = requst["lybsc_jzl_yxz_yc"] == "是";

                            //异常姿势
                            models.lybsc_yczs = requst["lybsc_yczs"];
                            models.lybsc_yczs_yc = requst["lybsc_yczs_yc"] == "是";



                            //其他
                            models.lybsc_qt = requst["lybsc_qt"];


                            //存在量表时
                            models.lybsc_cl = requst["lybsc_cl"];
                            //存在量表时
                            models.lybsc_clcs = requst["lybsc_clcs"];

                            // The auxiliary-exam and diagnosis texts are overwritten on every
                            // save, including with null when not sent.
                            models.fzjc = requst["fzjc"];

                            models.zd = requst["zd"];

                            // gwejd is true only for the exact text "高危儿立案". readXygwexx maps it
                            // back to the same text.
                            models.gwejd = requst["gwejd"] == "高危儿立案" ? true : false;

                            // The grade name is stored as sent, and the level below only when
                            // present.
                            models.gwfj_mc = requst["gwfj_mc"];
                            
                            // The level must parse as a byte. A value outside 0–255 or one that is
                            // not a number makes Convert.ToByte throw, and the request ends in the
                            // catch.
                            if (!string.IsNullOrEmpty(requst["gwfj_jb"]))
                            {
                                models.gwfj_jb = Convert.ToByte(requst["gwfj_jb"]);
                            }

                            // zhg drives both the factor row's outcome field and the "解除" branches
                            // below.
                            models.zhg = requst["zhg"];
                            //专案信息

                            if (!string.IsNullOrEmpty(requst["jdrq"]))
                            {
                                // Years and total months from birth to the filing date are stored
                                // as bytes. A count above 255 makes Convert.ToByte throw.
                                models.jdrq = requst["jdrq"].GMTToLocal();
                                models.nl = Convert.ToByte(
                                    ChildBasicBusiness.getYears(etsEt.csrq, models.jdrq));
                                models.yl = Convert.ToByte(
                                    ChildBasicBusiness.getTotalMonths(etsEt.csrq, models.jdrq));
                            }
                            else
                            {
                                // Without a filing date, nl and yl are not set and this message
                                // blocks the save.
                                strMsg = "请先填写立案日期！";
                            }


                            // The filing unit must be a numeric id. Its name is looked up and
                            // stored beside it.
                            if (!string.IsNullOrEmpty(requst["jddwid"]) && IsNumberic(requst["jddwid"]))
                            {
                                models.jddwid = requst["jddwid"];
                                models.jddwmc = bDmxtgldwdm.GetModel(currentOperator.yhid, requst["jddwid"]).mc;
                            }
                            else
                            {
                                strMsg = "请先填写立案单位！";
                            }

                            // The filing doctor can be a staff id, which is resolved to a name, or
                            // free text.
                            if (!string.IsNullOrEmpty(requst["jdys"]) && IsNumberic(requst["jdys"])) {
                                models.jdys = UnitPersonnelBll.GetModel(currentOperator.yhid, requst["jdys"]).xm;
                            }
                            else
                            {
                                models.jdys = requst["jdys"];
                            }

                            // An empty doctor name, from a missing field or a staff record without
                            // a name, blocks the save.
                            if (string.IsNullOrEmpty(models.jdys))
                            {
                                strMsg = "请先填写立案医生！";
                            }

                            //筛查为高危儿时创建高危儿童随访和异常随访
                            if (requst["gwejd"] == "高危儿立案")
                            {
                                // An open high-risk case for the child decides the branch. If one
                                // exists, only a factor row is attached to it; otherwise the
                                // high-risk case itself is written together with a factor row.
                                var gwezas = bSjetbjgweza.GetModelFilter(currentOperator.yhid, " and zt=0 and etid='" + etid.Replace("'", "''") + "' and ja=0");
                                if (gwezas.Count > 0)
                                {
                                    // GetSingle returns the sjid of the first open factor row
                                    // under that case whose gwys contains the screening phrase and
                                    // whose yslb matches, or null when there is none.
                                    var gwef = DbHelper.GetSingle(
                                        "select top 1 sjid from " + DbHelper._ET + ".dbo.sj_etbj_gweza_gwys   where gwezaid='" +
                                        gwezas[0].gwezaid + "' and gwys like '%神经心理发育筛查(高危儿筛查)异常%' " +
                                        "and yslb='神经心理发育'   and zt=0 ");

                                    if (gwef == null)
                                    {
                                        // A new factor row gets its own id, sequence 1, and links
                                        // back to this case through dyb and dybid.
                                        gweyszd.sjid = JImportData.GetTableid(currentOperator.dwid);
                                        gweyszd.gwezaid = gwezas[0].gwezaid;
                                        gweyszd.yhid = currentOperator.yhid;
                                        gweyszd.xh = 1;
                                        gweyszd.zdlbdm = "sj_etbj_za_gwe";
                                        gweyszd.yslb = "神经心理发育";
                                        gweyszd.gwys = "神经心理发育筛查(高危儿筛查)异常";
                                        gweyszd.gwys_mx = requst["gwys"];
                                        gweyszd.fxsj = models.jdrq;
                                        gweyszd.fxdwid = currentOperator.dwid;
                                        gweyszd.fxdwmc = currentOperator.dwmc;
                                        gweyszd.fxys = currentOperator.xm;
                                        gweyszd.ly = "狭义高危儿筛查";
                                        gweyszd.dyb = "sj_etbj_za_gwe";
                                        gweyszd.dybid = models.zaid;
                                        gweyszd.ja = false;
                                        gweyszd.zhg = models.zhg;
                                        gweyszd.zt = 0;
                                        gweyszd.dwid = currentOperator.dwid;
                                        gweyszd.last_modified = DateTime.Now;
                                    }
                                    else
                                    {
                                        // An existing factor row is reloaded and only
                                        // last_modified changes, so its gwys_mx and other stored
                                        // fields stay as they were.
                                        gweyszd = bSjetbjgwezagwys.GetModel(currentOperator.yhid, gwef.ToString());
                                        gweyszd.last_modified = DateTime.Now;
                                    }

                                    // When the outcome is "解除" and a factor row existed, that row
                                    // is reloaded and marked zt=1 with the deletion date and
                                    // operator. If none existed, the new row built above is saved
                                    // unchanged with zt 0.
                                    if (models.zhg == "解除")
                                    {
                                        if (gwef != null)
                                        {
                                            gweyszd = bSjetbjgwezagwys.GetModel(currentOperator.yhid, gwef.ToString());
                                            if (gweyszd != null)
                                            {
                                                gweyszd.zt = 1;
                                                gweyszd.scrq = DateTime.Now;
                                                gweyszd.scczyid = currentOperator.ryid;
                                                gweyszd.scczyxm = currentOperator.xm;
                                                gweyszd.dwid = currentOperator.dwid;
                                                gweyszd.last_modified = DateTime.Now;
                                            }
                                        }
                                    }

                                    // The factor statement is queued ahead of the case statement,
                                    // which is added last.
                                    if (gweyszd != null)
                                        sqlList.Add(bSjetbjgwezagwys.InsertUpdateSqlForValue(gweyszd));
                                }
                                else
                                {
                                    // gweza is null only when the edit path found no high-risk
                                    // case under zaid. In that case nothing is written for it
                                    // here.
                                    if (gweza != null)
                                    {
                                        #region 儿童问题开始
                                        // Filing fields are copied from models. The zg and ja
                                        // fields are copied before they are read from this request
                                        // further down, so gweza gets the values models held
                                        // before that step, which are defaults for a new case.
                                        gweza.ly = "高危儿筛查病历";
                                        gweza.jdrq = models.jdrq;
                                        gweza.nl = models.nl;
                                        gweza.yl = (byte)models.yl;
                                        gweza.sznl = models.sznl;
                                        gweza.zdpd = false;
                                        gweza.gwlb = models.gwfj_mc;
                                        gweza.dyb = "sj_etbj_za_gwe";
                                        gweza.dybid = models.zaid;
                                        gweza.jddwid = models.jddwid;
                                        gweza.jddwmc = models.jddwmc;
                                        gweza.jdys = models.jdys;
                                        gweza.zhg = models.zhg;
                                        gweza.zhg_qt = null;
                                        gweza.zg = models.zg;
                                        gweza.zgrq = models.zgrq;
                                        gweza.zgdwmc = models.zgdwmc;
                                        gweza.zgys = models.zgys;
                                        gweza.zgyy = models.zgyy;
                                        gweza.ja = models.ja;
                                        gweza.jarq = models.jarq;
                                        gweza.jadwmc = models.jadwmc;
                                        gweza.jays = models.jays;
                                        gweza.jayy = models.jayy;
                                        // The current and previous management level and
                                        // organisation are both set to the current operator's, and
                                        // glys to the operator's name.
                                        gweza.dqgljb = currentOperator.czyjb;
                                        gweza.dqgljgid = currentOperator.dwid;
                                        gweza.dqgljgmc = currentOperator.dwmc;
                                        gweza.old_gljb = currentOperator.czyjb;
                                        gweza.old_gljgid = currentOperator.dwid;
                                        gweza.glys = currentOperator.xm;
                                        gweza.clcs = models.lybsc_cl;
                                        gweza.bz = null;
                                        gweza.dwid = currentOperator.dwid;
                                        // The creation and update fields are set on every save
                                        // that passes through this branch, not only on the first.
                                        gweza.cjrq = DateTime.Now;
                                        gweza.cjczyxm = currentOperator.xm;
                                        gweza.gxrq = DateTime.Now;
                                        gweza.gxczyxm = currentOperator.xm;
                                        gweza.last_modified = DateTime.Now;
                                        gweza.wyfs = null;

                                        // Queued before the factor row that refers to it.
                                        sqlList.Add(bSjetbjgweza.InsertUpdateSqlForValue(gweza));
                                        #endregion
                                    }

                                    // Searches by models.zaid, because in this branch the
                                    // high-risk case written above uses the case's own id.
                                    var gwef = DbHelper.GetSingle(
                                        "select top 1 sjid from " + DbHelper._ET +
                                        ".dbo.sj_etbj_gweza_gwys   where gwezaid='" + models.zaid +
                                        "' and gwys like '%神经心理发育筛查(高危儿筛查)异常%' and yslb='神经心理发育' " +
                                        "  and zt=0 ");


                                    if (gwef == null)
                                    {
                                        // Built like the factor row in the other branch, except
                                        // that gwezaid is the case's own id.
                                        gweyszd.sjid = JImportData.GetTableid(currentOperator.dwid);
                                        gweyszd.gwezaid = models.zaid;
                                        gweyszd.yhid = currentOperator.yhid;
                                        gweyszd.xh = 1;
                                        gweyszd.zdlbdm = "sj_etbj_za_gwe";
                                        gweyszd.yslb = "神经心理发育";
                                        gweyszd.gwys = "神经心理发育筛查(高危儿筛查)异常";
                                        gweyszd.gwys_mx = requst["gwys"];

                                        gweyszd.fxsj = models.jdrq;
                                        gweyszd.fxdwid = currentOperator.dwid;
                                        gweyszd.fxdwmc = currentOperator.dwmc;
                                        gweyszd.fxys = currentOperator.xm;
                                        gweyszd.ly = "狭义高危儿筛查";
                                        gweyszd.dyb = "sj_etbj_za_gwe";
                                        gweyszd.dybid = models.zaid;
                                        gweyszd.ja = false;
                                        gweyszd.zhg = models.zhg;
                                        gweyszd.zt = 0;
                                        gweyszd.dwid = currentOperator.dwid;
                                        gweyszd.last_modified = DateTime.Now;
                                    }
                                    else
                                    {
                                        // As in the other branch, only last_modified changes on an
                                        // existing row.
                                        gweyszd = bSjetbjgwezagwys.GetModel(currentOperator.yhid, gwef.ToString());
                                        gweyszd.last_modified = DateTime.Now;
                                    }

                                    // Same "解除" handling as above: an existing row is marked zt=1,
                                    // while a new row is saved as built.
                                    if (models.zhg == "解除")
                                    {
                                        if (gwef != null)
                                        {
                                            gweyszd = bSjetbjgwezagwys.GetModel(currentOperator.yhid, gwef.ToString());
                                            if (gweyszd != null)
                                            {
                                                gweyszd.zt = 1;
                                                gweyszd.scrq = DateTime.Now;
                                                gweyszd.scczyid = currentOperator.ryid;
                                                gweyszd.scczyxm = currentOperator.xm;
                                                gweyszd.dwid = currentOperator.dwid;
                                                gweyszd.last_modified = DateTime.Now;
                                            }
                                        }
                                    }

                                    // gweyszd is null only if GetModel found no row for the sjid
                                    // returned above.
                                    if (gweyszd != null)
                                        sqlList.Add(bSjetbjgwezagwys.InsertUpdateSqlForValue(gweyszd));
                                }
                            }


                            // Any non-empty zg value sets the transfer flag. Nothing here clears
                            // it, so a stored true stays true.
                            if (!string.IsNullOrEmpty(requst["zg"]))
                                models.zg = true;
                            // Transfer details are read only while the flag is set. The unit and
                            // doctor each accept an id, which is resolved to a name, or free text.
                            if (models.zg)
                            {
                                if (!string.IsNullOrEmpty(requst["zgrq"]))
                                {
                                    models.zgrq = requst["zgrq"].GMTToLocal();
                                }

                                if (!string.IsNullOrEmpty(requst["zgdwmc"]) && IsNumberic(requst["zgdwmc"])) {
                                    models.zgdwmc = bDmxtgldwdm.GetModel(currentOperator.yhid, requst["zgdwmc"]).mc;
                                }
                                else
                                {
                                    models.zgdwmc = requst["zgdwmc"];
                                }

                                if (!string.IsNullOrEmpty(requst["zgys"]) && IsNumberic(requst["zgys"])) {
                                    models.zgys = UnitPersonnelBll.GetModel(currentOperator.yhid, requst["zgys"]).xm;
                                }
                                else
                                {
                                    models.zgys = requst["zgys"];
                                }
                                models.zgyy = requst["zgyy"];
                            }

                            // Any non-empty ja value closes the case and reads the closing date,
                            // unit, doctor and reason. A later edit of this case then hits the
                            // closed-case message near the top.
                            if (!string.IsNullOrEmpty(requst["ja"]))
                            {
                                models.ja = true;

                                if (models.ja)
                                {
                                    if (!string.IsNullOrEmpty(requst["jarq"]))
                                    {
                                        models.jarq = requst["jarq"].GMTToLocal();
                                    }

                                    // A numeric value is treated as a unit id and replaced by the
                                    // unit name; other text is kept as typed.
                                    if (!string.IsNullOrEmpty(requst["jadwmc"]) && IsNumberic(requst["jadwmc"])) {
                                        models.jadwmc = bDmxtgldwdm.GetModel(currentOperator.yhid, requst["jadwmc"]).mc;
                                    }
                                    else
                                    {
                                        models.jadwmc = requst["jadwmc"];
                                    }

                                    if (!string.IsNullOrEmpty(requst["jays"]) && IsNumberic(requst["jays"])) {
                                        models.jays = UnitPersonnelBll.GetModel(currentOperator.yhid, requst["jays"]).xm;
                                    }
                                    else
                                    {
                                        models.jays = requst["jays"];
                                    }
                                    models.jayy = requst["jayy"];
                                }
                            }
                            #endregion
                        }
                        else
                        {
                            // A child id that loads no record blocks the save, although the case
                            // statement is still queued below.
                            strMsg = "数据保存失败，儿童基础数据错误！";
                        }

                        // The case statement is always added last, but the list runs only when
                        // strMsg is empty.
                        sqlList.Add(bSjetbjzagwe.InsertUpdateSqlForValue(models));

                        // On success the new or existing zaid is returned, so the caller can send
                        // it on the next save to edit instead of create.
                        if (string.IsNullOrEmpty(strMsg))
                        {
                            DbHelper.ExecuteSqlTran(sqlList);
                            _json.Append("{\"zaid\":\"" + models.zaid + "\"}");//返回
                            strCode = StatusCode._200;
                            strMsg = "高危专案保存成功！";
                        }
                            
                        
                        #endregion
                        
                    }
                    else
                    {
                        // Reached when etid is missing.
                        strMsg = "数据保存失败，儿童基础数据错误！";
                    }
                }
                else
                {
                    // Reached when the permission check fails. The check's own message is replaced
                    // by this parameter error.
                    strMsg = "数据保存失败，参数错误！";
                }
            }
            catch (Exception ex)
            {
                // Covers failed conversions, failed lookups and database errors alike.
                strMsg = JString.ReplaceAll(ex.Message);
            }
            // The _json buffer holds the zaid object only after a successful save.
            return JString.CallBackCode(strCode, strMsg, "data",
                _json.ToString().TrimEnd(','));
        }



        /// <summary>
        /// 高危儿童专案删除
        /// </summary>
        /// <returns>code</returns>
        public string DeleteXyGwedaZa()
        {
            // Any exception's message, cleaned by JString.ReplaceAll, becomes the reply text.
            try
            {
                // Needs the delete right on "sj_etbj_za_gwe".
                if (bLoginCzy.AppCheckOperator(currentOperator, "sj_etbj_za_gwe", DataOperational.delete.ToString(), ref strCode,
                    ref strMsg))
                {
                    // The permission check's message is cleared so that only the outcomes below
                    // set it.
                    strMsg = string.Empty;
                    string zaid = requst["zaid"];

                    if (!string.IsNullOrEmpty(zaid))
                    {
                        // A missing case leads to the data-error message.
                        var model = bSjetbjzagwe.GetModel(currentOperator.yhid, zaid);
                        if (model != null)
                        {
                            // A closed case cannot be deleted, and a case created under another
                            // unit cannot either. The closed check runs first.
                            if (model.ja)
                            {
                                strMsg = "已结案的专案不能删除！";
                            }
                            else if (model.dwid != currentOperator.dwid)
                            {
                                strMsg = "非本单位数据不能删除！";
                            }
                            else
                            {
                                var sqlList = new ArrayList();
                                // The case itself is soft-deleted by setting zt=1. Its factor
                                // rows, matched by gwezaid because that id equals the case id, and
                                // its sj_etbj_za_gwefz rows are removed outright in the same list.
                                model.zt = 1;
                                sqlList.Add(bSjetbjzagwe.UpdateSql(model));
                                //级联删除分组对应的gwys
                                sqlList.Add(" delete from " + DbHelper._ET + ".dbo.sj_etbj_gweza_gwys where gwezaid='" +
                                                    model.zaid + "' ");
                                //级联删除分组对应的fzbb
                                sqlList.Add(" delete from " + DbHelper._ET + ".dbo.sj_etbj_za_gwefz where zaid='" +
                                                    model.zaid + "' ");

                                // As in the merge, ExecuteSqlTranVal must return true before the
                                // list is run by ExecuteSqlTran and success is reported.
                                if (DbHelper.ExecuteSqlTranVal(sqlList, ref strMsg))
                                {
                                    DbHelper.ExecuteSqlTran(sqlList);
                                    strCode = StatusCode._200;
                                    strMsg = "数据删除成功";
                                }
                            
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
            // Data is always an empty array, so callers only get the code and message.
            return JString.CallBackCode(strCode, strMsg, "data", "[]");
        }

      
        
        #endregion

        #region 高危儿电子病历

        /// <summary>
        /// 查询并返回儿童相关的高危儿童电子病历
        /// </summary>
        /// <returns>儿童基础信息与专案信息合并后的数据</returns>
        public string readXygwexx()
        {
            // Any exception's message is returned with whatever the shared buffer holds.
            try
            {
                // Returns at once when the browse check fails, with the check's code and message.
                if (!bLoginCzy.AppCheckOperator(currentOperator, "sj_etbj_za_gwe", "browse", ref strCode, ref strMsg))
                {
                    return JString.CallBackCode(strCode, strMsg, "data", _json.ToString().TrimEnd(','));
                }
                //专案读取
                string eid = requst["etid"];
                // Selects the case to merge into the child's data.
                string zaid = requst["zaid"];

                // Confirms that an active child row with this etid exists in sj_et_xse. Quotes are
                // doubled and a null etid becomes an empty string.
                object psql =
                    DbHelper.GetSingle("select top 1 etid from " + DbHelper._ET + ".dbo.sj_et_xse where etid='" +
                                       (requst["etid"] ?? string.Empty).Replace("'", "''") +
                                       "' and zt=0 ");

                // Collects the reply. It stays empty when the child is not found.
                JObject jObject = new JObject();

                // The child is loaded by the raw etid. Its fields are used only when the existence
                // check above also found it.
                var set = ChildInfoBusiness.GetModel(currentOperator.yhid, eid);
                if (psql != null)
                {
                    if (set != null)
                    {
                        // The child's basic, family and birth fields are copied under the names
                        // the client expects, such as yqgw for yq_gw.
                        jObject.Add("etid", set.etid);
                        jObject.Add("xm", set.xm);
                        jObject.Add("xb", set.xb);
                        jObject.Add("csrq", set.csrq);
                        jObject.Add("hjfl", set.hjfl);
                        jObject.Add("hkdz_arrdqid", set.hkdz_arrdqid);
                        jObject.Add("jtzz_arrdqid", set.jtzz_arrdqid);
                        jObject.Add("gsdwid", set.gsdwid);
                        jObject.Add("fq_xm", set.fq_xm);
                        jObject.Add("mq_xm", set.mq_xm);
                        jObject.Add("yqgw", set.yq_gw);
                        jObject.Add("yq_hb", set.yq_hb);
                        jObject.Add("jsyy", set.jsyy);
                        // Optional numbers are added only when they differ from the DefaultValue
                        // sentinel, so an unset value appears as a missing key rather than the
                        // sentinel. For example, cc left at DefaultValueForByte produces no "cc"
                        // key.
                        if(set.yc !=DefaultValue.DefaultValueForByte)
                            jObject.Add("yc", set.yc);
                        if (set.cc != DefaultValue.DefaultValueForByte)
                            jObject.Add("cc", set.cc);

                        jObject.Add("fmfs", set.fmfs);
                        jObject.Add("lxdh", set.lxdh);
                        jObject.Add("csqk", set.csqk);
                        jObject.Add("xsesc_sm", set.xsesc_sm);
                        // The birth weight goes out as cstz, and the gestational-age value as zc.
                        if (set.tz != DefaultValue.DefaultValueForDecimal) 
                            jObject.Add("cstz", set.tz);
                        if (set.mq_nl != DefaultValue.DefaultValueForByte) 
                            jObject.Add("mq_nl", set.mq_nl);
                        jObject.Add("zc", set.csqk_zc);


                        // When no case matches zaid, the reply carries only the child's fields.
                        var model = bSjetbjzagwe.GetModel(currentOperator.yhid, zaid);
                        if (model != null)
                        {

                            // Every serialized case property is merged into the child object.
                            // Where names coincide, such as etid, the case's non-null value
                            // replaces the child's, and with Json.NET's default merge settings
                            // null case values are skipped.
                            jObject.Merge(
                                JObject.Parse((JGeneral.JsonHelper.SerializeObject(
                                    model)))); //将两个Jobject 对象合并

                            // Each count is removed and re-added so that the DefaultValueForInt
                            // sentinel becomes an empty string. For example, an unset hd_shts is
                            // returned as "".
                            jObject.Remove("hd_shts");
                            if (model.hd_shts != DefaultValue.DefaultValueForInt)
                                jObject.Add("hd_shts",model.hd_shts);
                            else
                                jObject.Add("hd_shts","");

                            jObject.Remove("hd_jsts");
                            if (model.hd_jsts != DefaultValue.DefaultValueForInt)
                                jObject.Add("hd_jsts", model.hd_jsts);
                            else
                                jObject.Add("hd_jsts", "");

                            jObject.Remove("hd_zts");
                            if (model.hd_zts != DefaultValue.DefaultValueForInt)
                                jObject.Add("hd_zts", model.hd_zts);
                            else
                                jObject.Add("hd_zts", "");

                            // The boolean is turned back into the screening text that SaveXyGweda
                            // compares against: true gives "高危儿立案", false gives "不予立案".
                            jObject.Remove("gwejd");
                            if (model.gwejd)
                            {
                                jObject.Add("gwejd", "高危儿立案");
                            }
                            else
                            {
                                jObject.Add("gwejd", "不予立案");
                            }

                            // Removed from the reply, so symptoms go back only as the individual
                            // flags.
                            jObject.Remove("lybsc_zz");

                        }
                    }
                }

                // Success is reported whenever strMsg is empty, even if neither the child nor the
                // case was found. In that case data is an empty object.
                if (string.IsNullOrEmpty(strMsg))
                {
                    strCode = StatusCode._200;
                    strMsg = "数据读取成功";
                    _json.Append(JsonHelper.SerializeObject(jObject));
                }
            }
            catch (Exception ex)
            {
                // The exception text replaces any earlier message.
                strMsg = JString.ReplaceAll(ex.Message.ToString());
            }

            // On success the buffer holds the serialized merged object.
            return JString.CallBackCode(strCode, strMsg, "data",
                _json.ToString().TrimEnd(','));
        }

        #endregion
    }
}
