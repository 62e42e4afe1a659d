/*
 * Reads, builds and soft-deletes child health checkup records, together with the screening record
 * and exam status record linked to each checkup. readJkjc gathers the child's profile, optional
 * visit report data and the stored checkup into one JObject. It turns sentinel defaults into
 * blanks, and falls back to preset "normal" form values when there is no checkup. WriteModelSlsc
 * fills a screening entity from request fields. It reuses the live row tied to the checkup (dyb
 * 'sj_etbj_jkjc', dybid = tjid) or starts a new one. JkjcDelete marks the checkup, its status row
 * and its screening row zt=1 in one transaction. All three share the handler's requst,
 * currentOperator, strCode, strMsg and _json, and an empty strMsg is what marks success.
 */
using DataModels;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Web;
using Newtonsoft.Json.Linq;
using JGeneral;
using eroStandComm;
using Newtonsoft.Json;
using JDBGeneral;
using System.Threading.Tasks;
using BusinessLogic;

namespace AppEtbj
{
    public partial class ChildHealthHandler
    {
        /// <summary>
        /// 转义SQL字符串中的单引号
        /// </summary>
        /// <param name="value"></param>
        /// <returns></returns>
        private static string EscapeSqlLiteral(string value)
        {
            // Doubles every single quote so the value can sit inside a quoted SQL literal, for
            // example a'b becomes a''b. A null input comes back as null.
            return value == null ? null : value.Replace("'", "''");
        }

        /// <summary>
        /// 生成实体
        /// </summary>
        /// <param name="jkjc"></param>
        /// <returns></returns>
        private ScreeningRecord WriteModelSlsc(HealthCheckup jkjc)
        {
            // The screening row is found through its link to the checkup: source table name plus
            // checkup id and child id, among active rows (zt=0). Taking top 1 means only one
            // linked row is ever used.
            ScreeningRecord model = null;
            object obj = DbHelper.GetSingle("select top 1 scid from " + DbHelper._ET + ".dbo.sj_et_slsc where zt=0 and dyb='sj_etbj_jkjc' and dybid='" + jkjc.tjid + "' and etid='" + jkjc.etid + "' ");
            //可能是编辑数据
            if (obj != null)
            {
                // A row id was found, so this is an edit of the existing screening record.
                model = HearingScreeningService.GetModel(currentOperator.yhid, obj.ToString());
            }
            if (model != null)
            {
                // On edit the row is fetched again and only the updater name and update times are
                // stamped. Creator, creation date and the link fields keep their stored values.
                model = HearingScreeningService.GetModel(currentOperator.yhid, obj.ToString());
                model.gxczyxm = currentOperator.xm;
                model.gxrq = DateTime.Now;
                model.last_modified = DateTime.Now;
            }
            else
            {
                // A new screening record gets a table id generated for the operator's unit. It is
                // linked back to the checkup through dyb/dybid and starts active (zt=0).
                model = new ScreeningRecord();
                model.scid = JImportData.GetTableid(currentOperator.dwid);
                model.yhid = currentOperator.yhid;
                model.sjmc = "健康体检";
                model.dyb = "sj_etbj_jkjc";
                model.dybid = jkjc.tjid;
                model.etid = jkjc.etid;
                model.cjczyxm = currentOperator.xm;
                model.last_modified = DateTime.Now;
                model.zt = 0;
                model.dwid = currentOperator.dwid;
                model.zz = "无";
                model.cjrq = DateTime.Now;
            }
            // Form fields are copied onto the record whether it was loaded or newly created, so an
            // edit overwrites each field listed here with what the request sent, including nulls.
            if (model != null)
            {
                model.sznl = requst["scsznl"];
                if (!String.IsNullOrEmpty(requst["scrq"]))
                    model.rq = JString.GMTToLocal(requst["scrq"]);
                model.nl = jkjc.nl;
                model.yl = (short)jkjc.yl;
                model.pc_mc = requst["pc_mc"];
                // The batch number is resolved from the batch name in the active, enabled batch
                // table. The name goes through EscapeSqlLiteral because it comes straight from the
                // request.
                object scpc = DbHelper.GetSingle("select pc from " + DbHelper._ET + ".dbo.bz_et_slsc_pcdy where pcmc='" + EscapeSqlLiteral(model.pc_mc) + "' and zt=0 and ty=0");
                if (scpc != null)
                {
                    model.pc = Convert.ToByte(scpc.ToString());
                }
                else
                {
                    // With no matching batch name, the raw scpc value is used. Convert.ToByte
                    // gives 0 for null and throws for text that is not a number or is above 255.
                    // No try block sits here, so the exception reaches the caller.
                    model.pc = Convert.ToByte(requst["scpc"]);
                }
                // A numeric scys is treated as a personnel id and replaced by that person's name.
                // Any other text is stored as typed.
                if (!string.IsNullOrEmpty(requst["scys"]) && IsNumberic(requst["scys"]))
                {
                    model.jcys = UnitPersonnelBll.GetModel(currentOperator.yhid, requst["scys"]).xm;
                }
                else
                    model.jcys = requst["scys"];
                // Same rule for the unit: a numeric scdw is looked up and replaced by the unit
                // name, and other text is stored as is.
                if (!string.IsNullOrEmpty(requst["scdw"]) && IsNumberic(requst["scdw"]))
                {
                    model.jcjg = bDmxtgldwdm.GetModel(currentOperator.yhid, requst["scdw"]).mc;
                }
                else
                    model.jcjg = requst["scdw"];
                model.yanl = requst["yanl"];
                model.yanl_yc = requst["yanl_yc"];
                model.jm = requst["jm"];
                model.jm_yc = requst["jm_yc"];
                model.jiaom = requst["jiaom"];
                model.jiaom_yc = requst["jiaom_yc"];
                model.tk = requst["tk"];
                model.tk_yc = requst["tk_yc"];
                model.sl_ff = requst["sl_ff"];
                model.sl_sm = requst["sl_sm"];
                // Left and right vision values are set only when posted. On an edit, a blank field
                // keeps the stored number.
                if (!String.IsNullOrEmpty(requst["sl_z"]))
                    model.sl_z = Convert.ToDecimal(requst["sl_z"]);
                if (!String.IsNullOrEmpty(requst["sl_y"]))
                    model.sl_y = Convert.ToDecimal(requst["sl_y"]);
                // Exactly one of the three vision result flags is set, chosen by substring tests
                // in this order, and the first match wins. A value containing both "未见异常" and
                // another phrase sets only sljg_zc. When nothing matches, the flags keep their
                // prior values.
                if (requst["sljcjg"].IndexOf("未见异常") > -1)
                {
                    model.sljg_zc = true;
                    model.sljg_js = false;
                    model.sljg_lh = false;
                }
                else if (requst["sljcjg"].IndexOf("国际标准视力表") > -1)
                {
                    model.sljg_zc = false;
                    model.sljg_js = true;
                    model.sljg_lh = false;
                }
                else if (requst["sljcjg"].IndexOf("两眼视力相差两行及以上") > -1)
                {
                    model.sljg_zc = false;
                    model.sljg_js = false;
                    model.sljg_lh = true;
                }
                model.gzfy = requst["gzfy"];
                model.gzfy_yc = requst["gzfy_yc"];
                model.swmjy = requst["swmjy"];
                model.swmjy_yc = requst["swmjy_yc"];
                model.smfs = requst["smfs"];
                model.smfs_yc = requst["smfs_yc"];
                model.hqsy = requst["hqsy"];
                model.hqsy_yc = requst["hqsy_yc"];
                model.swxw = requst["swxw"];
                model.swxw_yc = requst["swxw_yc"];
                model.ywjc = requst["ywjc"];
                model.ywjc_yc = requst["ywjc_yc"];
                model.yqyd = requst["yqyd"];
                model.yqyd_yc = requst["yqyd_yc"];
                model.lccl = requst["lccl"];
                model.lccl_mx = requst["lccl_mx"];
                model.zdjg = requst["zdjg"];
                model.zdjg_mx = requst["zdjg_mx"];
                model.xxcjfs = requst["xxcjfs"];
            }
            // Nothing is written to the database here; the entity is only built and returned.
            return model;
        }

        /// <summary>
        /// 读取基础体检信息
        /// </summary>
        /// <returns></returns>
        public string readJkjc()
        {
            // Every failure below is caught and its message stored in strMsg, so the method always
            // answers through CallBackCode.
            try
            {
                string etid = requst["etid"];
                string jkjcid = requst["tjid"];
                string lx = requst["lx"];
                //判断儿童信息是否存在
                object objxse = DbHelper.GetSingle("select top 1 etid from " + DbHelper._ET + ".dbo.sj_et_xse where etid='" + EscapeSqlLiteral(requst["etid"]) + "' and zt=0 ");
                // data collects every output property. Keys added later must not already exist,
                // because JObject.Add throws on duplicates.
                JObject data = new JObject();

                // The child record is loaded even when the existence check above failed. In that
                // case only the visit report data can reach the output.
                ChildRecord fw = ChildInfoBusiness.GetModel(currentOperator.yhid, etid);
                string jzid = requst["jzid"];
                string sjid = requst["sjid"];
                string grid = requst["grid"];
                string ghid = requst["ghid"];
                string jzkh = requst["jzkh"];
                if (fw != null)
                {
                    ChildBasicCondition jbqk = bSjetxsejbqk.GetModel(etid, currentOperator.yhid);
                    ChildBasicInfo jbzl = ChildBasicBusiness.GetModel(currentOperator.yhid, etid);
                    // Visit and person records are looked up from request ids. Report data is
                    // added only when the visit record exists.
                    VisitRecord jzmodel = bSjfybjjzjl.GetModel(currentOperator.yhid, jzid);
                    MaternalPersonInfo grmodel = bSjfybjgrxx.GetModel(currentOperator.yhid, fw.grid);
                    if (jzmodel != null)
                    {
                        // The order report fields are merged at the top level of data, while the
                        // survey report goes under its own "wybg" key.
                        JObject obj = AppYcf.OrderRecordService.yzBgdObj(currentOperator, grmodel, jzmodel, "jzid", jzid, jzkh);
                        data.Merge(obj);
                        JObject obj2 = new JObject();
                        AppYcf.ParentVisitSurveyReport wbgregisterrecord = new AppYcf.ParentVisitSurveyReport(requst, currentOperator);
                        obj2 = wbgregisterrecord.wybgdObj(grmodel, jzmodel, jzid, jzkh);
                        data.Add("wybg", obj2);
                    }
                }

                // Profile and checkup fields are added only when an active child row exists and
                // the child model loaded.
                if (objxse != null)
                {
                    if (fw != null)
                    {
                        data.Add("etid", fw.etid);
                        data.Add("xm", fw.xm);
                        data.Add("xb", fw.xb);
                        data.Add("csrq", fw.csrq);
                        data.Add("sfz_lx", "身份证号码");
                        data.Add("sfz_hm", fw.sfz_hm);
                        data.Add("hkdz_arrdqid", fw.hkdz_arrdqid);
                        data.Add("jtzz_arrdqid", fw.jtzz_arrdqid);
                        data.Add("gsdwid", fw.gsdwid);
                        data.Add("fq_xm", fw.fq_xm);
                        data.Add("lxdh_fq", fw.lxdh_fq);
                        data.Add("fq_csrq", fw.fq_csrq);
                        data.Add("mq_xm", fw.mq_xm);
                        data.Add("lxdh_mq", fw.lxdh_mq);
                        data.Add("mq_csrq", fw.mq_csrq);
                        // Gestational age is joined as weeks+days, for example yz 39 and yz2 3
                        // give "39+3".
                        data.Add("csyz", fw.yz + "+" + fw.yz2+"");//出生孕周
                        data.Add("yqgw", fw.yq_gw);
                        data.Add("yq_hb", fw.yq_hb); 
                        data.Add("jsyy", fw.jsyy);
                        data.Add("zx", fw.zx);
                        data.Add("aspf_cs", fw.aspf_cs);
                        data.Add("aspf_c5", fw.aspf_ch5);
                        data.Add("cssc", fw.sc);
                        data.Add("cstz", fw.tz);
                        // Parent occupations and tlsc are added only when the basic condition
                        // record exists.
                        ChildBasicCondition jbqkModel = bSjetxsejbqk.GetModel(etid, currentOperator.yhid);
                        if (jbqkModel != null)
                        {
                            data.Add("fq_zy", jbqkModel.fq_zy);
                            data.Add("mq_zy", jbqkModel.mq_zy);
                            data.Add("tlsc", jbqkModel.tlsc);
                        }
                        //表中存在数据
                        object objjbzl = DbHelper.GetSingle("select top 1 etid from " + DbHelper._ET + ".dbo.sj_etbj_jbzl where etid='" + EscapeSqlLiteral(requst["etid"]) + "' and zt=0  and jd=1");
                        // "已建档" is reported only when an active basic info row has jd=1; otherwise
                        // "未建档".
                        if (objjbzl != null)
                        {
                            data.Add("jd", "已建档");
                        }
                        else
                        {
                            data.Add("jd", "未建档");
                        }
                        // Any lx other than "add" tries to load a stored checkup. "add" goes
                        // straight to the blank form defaults in the else branch.
                        if (lx != "add")
                        {
                            // With no tjid posted, some active checkup of the child is chosen by
                            // top 1 without ORDER BY, so which one is picked is left to the
                            // database.
                            if (String.IsNullOrEmpty(jkjcid))
                            {
                                object jkjcidmax = DbHelper.GetSingle("select top 1 tjid from " + DbHelper._ET + ".dbo.sj_etbj_jkjc where zt=0 and  etid='" + EscapeSqlLiteral(requst["etid"]) + "'  ");
                                if (jkjcidmax != null)
                                {
                                    jkjcid = jkjcidmax.ToString();
                                }
                            }

                            // If no checkup matches (including an empty id), the else branch
                            // supplies form defaults instead.
                            HealthCheckup jkjc = ChildCheckBusiness.GetModel(currentOperator.yhid, jkjcid);
                            if (jkjc != null)
                            {
                                // The whole checkup is serialized and merged in. Each numeric
                                // field below is then removed and re-added, since Add would throw
                                // on the merged key. A value equal to the type's default sentinel
                                // is sent as "" so the form shows a blank: a tz equal to
                                // DefaultValueForDecimal becomes "".
                                data.Merge(JObject.Parse(JsonHelper.SerializeObject(jkjc)));
                                // The doctor's diagnosis is also exposed under yszdcl.
                                data.Add("yszdcl", jkjc.yszd);
                                data.Remove("tz");
                                if (jkjc.tz == DefaultValue.DefaultValueForDecimal)
                                {
                                    data.Add("tz", "");
                                }
                                else
                                    data.Add("tz", jkjc.tz);
                                data.Remove("sc");
                                if (jkjc.sc == DefaultValue.DefaultValueForDecimal)
                                {
                                    data.Add("sc", "");
                                }
                                else
                                    data.Add("sc", jkjc.sc);
                                data.Remove("tw");
                                if (jkjc.tw == DefaultValue.DefaultValueForDecimal)
                                {
                                    data.Add("tw", "");
                                }
                                else
                                    data.Add("tw", jkjc.tw);
                                data.Remove("qx_dx1");
                                if (jkjc.qx_dx1 == DefaultValue.DefaultValueForDecimal)
                                {
                                    data.Add("qx_dx1", "");
                                }
                                else
                                    data.Add("qx_dx1", jkjc.qx_dx1);
                                data.Remove("qx_dx2");
                                if (jkjc.qx_dx2 == DefaultValue.DefaultValueForDecimal)
                                {
                                    data.Add("qx_dx2", "");
                                }
                                else
                                    data.Add("qx_dx2", jkjc.qx_dx2);
                                data.Remove("ys");
                                if (jkjc.ys == DefaultValue.DefaultValueForByte)
                                {
                                    data.Add("ys", "");
                                }
                                else
                                    data.Add("ys", jkjc.ys);
                                data.Remove("qc");
                                if (jkjc.qc == DefaultValue.DefaultValueForByte)
                                {
                                    data.Add("qc", "");
                                }
                                else
                                    data.Add("qc", jkjc.qc);
                                data.Remove("hyjc_vd");
                                if (jkjc.hyjc_vd == DefaultValue.DefaultValueForDecimal)
                                {
                                    data.Add("hyjc_vd", "");
                                }
                                else
                                    data.Add("hyjc_vd", jkjc.hyjc_vd);
                                data.Remove("wssd");
                                if (jkjc.wssd == DefaultValue.DefaultValueForInt)
                                {
                                    data.Add("wssd", "");
                                }
                                else
                                    data.Add("wssd", jkjc.wssd);
                                data.Remove("cnl");
                                if (jkjc.cnl == DefaultValue.DefaultValueForInt)
                                {
                                    data.Add("cnl", "");
                                }
                                else
                                    data.Add("cnl", jkjc.cnl);
                                data.Remove("hwhd");
                                if (jkjc.hwhd == DefaultValue.DefaultValueForDecimal)
                                {
                                    data.Add("hwhd", "");
                                }
                                else
                                    data.Add("hwhd", jkjc.hwhd);
                                // The three count fields use "0" rather than "" for the sentinel,
                                // so the client always gets a number for them.
                                data.Remove("hb_fy_cs");
                                if (jkjc.hb_fy_cs == DefaultValue.DefaultValueForByte)
                                {
                                    data.Add("hb_fy_cs", "0");
                                }
                                else
                                    data.Add("hb_fy_cs", jkjc.hb_fy_cs);
                                data.Remove("hb_fx_cs");
                                if (jkjc.hb_fx_cs == DefaultValue.DefaultValueForByte)
                                {
                                    data.Add("hb_fx_cs", "0");
                                }
                                else
                                    data.Add("hb_fx_cs", jkjc.hb_fx_cs);
                                data.Remove("hb_ws_cs");
                                if (jkjc.hb_ws_cs == DefaultValue.DefaultValueForByte)
                                {
                                    data.Add("hb_ws_cs", "0");
                                }
                                else
                                    data.Add("hb_ws_cs", jkjc.hb_ws_cs);
                                data.Remove("xss");
                                // xss is blanked for the smallint sentinel and also for one fixed
                                // value.
                                if (jkjc.xss == DefaultValue.DefaultValueForSmallInt || jkjc.xss == -18428)
                                {
                                    data.Add("xss", "");
                                }
                                else
                                    data.Add("xss", jkjc.xss);
                                data.Remove("fzjc_hxbjs");
                                if (jkjc.fzjc_hxbjs == DefaultValue.DefaultValueForDecimal)
                                {
                                    data.Add("fzjc_hxbjs", "");
                                }
                                else
                                    data.Add("fzjc_hxbjs", jkjc.fzjc_hxbjs);
                                data.Remove("fzjc_hxbyj");
                                if (jkjc.fzjc_hxbyj == DefaultValue.DefaultValueForDecimal)
                                {
                                    data.Add("fzjc_hxbyj", "");
                                }
                                else
                                    data.Add("fzjc_hxbyj", jkjc.fzjc_hxbyj);
                                // The exam status record for this checkup is merged last. With
                                // Json.NET's default merge, its non-null same-named properties
                                // replace earlier values.
                                ExamStatus tjwyzt = bSjetbjtjwyzt.GetModel(currentOperator.yhid, jkjc.tjid);
                                if (tjwyzt != null)
                                {
                                    data.Merge(JObject.Parse(JsonHelper.SerializeObject(tjwyzt)));
                                }
                                // Same lookup as WriteModelSlsc uses, so read and write agree on
                                // which screening row belongs to this checkup.
                                object objScid = DbHelper.GetSingle("select top 1 scid from " + DbHelper._ET + ".dbo.sj_et_slsc where zt=0 and dyb='sj_etbj_jkjc' and dybid='" + jkjc.tjid + "' and etid='" + jkjc.etid + "' ");
                                if (objScid != null)
                                {
                                    ScreeningRecord model = HearingScreeningService.GetModel(currentOperator.yhid, objScid.ToString());
                                    if (model != null)
                                    {
                                        // slscdata carries the screening record as a JSON string,
                                        // not a nested object. If the id was found but the model
                                        // did not load, no slscdata key is added.
                                        data.Add("slscdata", JsonHelper.SerializeObject(model));
                                        data.Add("scys", model.jcys);
                                        data.Add("scdw", model.jcjg);
                                        data.Add("scsznl", model.sznl);
                                    }
                                }
                                else
                                {
                                    data.Add("slscdata", "{}");
                                }
                            }
                            else
                            {
                                //添加默认值
                                data.Add("ms", "红润");
                                // Preset normal findings for a child with no stored checkup.
                                // Unlike the "add" branch, this branch adds no slscdata key.
                                data.Add("pf", "未见异常");
                                data.Add("qx", "正常");
                                data.Add("jbbk", "无");
                                data.Add("tj_lb", "无");
                                data.Add("ywg", "未见异常");
                                data.Add("ewg", "未见异常");
                                data.Add("tl_z", "通过");
                                data.Add("bi", "未见异常");
                                data.Add("yan_btt", "未见异常");
                                data.Add("kq", "未见异常");
                                data.Add("xf", "未见异常");
                                data.Add("fb", "未见异常");
                                data.Add("jb", "脱落");
                                data.Add("sz", "未见异常");
                                data.Add("glb_zz", "无");
                                data.Add("glb_tz", "无");
                                data.Add("gmszq", "未见异常");
                                data.Add("xtxkgjsc", "未见异常");
                                data.Add("yanl", "未见异常");
                                data.Add("yanl_y", "未见异常");
                                data.Add("yq_z", "未见异常");
                                data.Add("yq_y", "未见异常");
                                data.Add("jm", "未见异常");
                                data.Add("jm_y", "未见异常");
                                data.Add("jiaom", "未见异常");
                                data.Add("jiaom_y", "未见异常");
                                data.Add("tk", "未见异常");
                                data.Add("tk_y", "未见异常");
                                data.Add("swxw", "未见异常");
                                data.Add("ywjc", "未见异常");
                                data.Add("dyzz_z", "未见异常");
                                data.Add("smfs", "未见异常");
                                data.Add("hqsy", "未见异常");
                                data.Add("hgfs_z", "未见异常");
                                data.Add("hgfs_y", "未见异常");
                                data.Add("dyzz_y", "未见异常");
                            }
                        }
                        else
                        {
                            // Add mode: an empty screening object plus the same preset normal
                            // findings.
                            data.Add("slscdata", "{}");
                            data.Add("ms", "红润");
                            data.Add("pf", "未见异常");
                            data.Add("qx", "正常");
                            data.Add("jbbk", "无");
                            data.Add("tj_lb", "无");
                            data.Add("ywg", "未见异常");
                            data.Add("ewg", "未见异常");
                            data.Add("tl_z", "通过");
                            data.Add("bi", "未见异常");
                            data.Add("yan_btt", "未见异常");
                            data.Add("kq", "未见异常");
                            data.Add("xf", "未见异常");
                            data.Add("fb", "未见异常");
                            data.Add("jb", "脱落");
                            data.Add("sz", "未见异常");
                            data.Add("glb_zz", "无");
                            data.Add("glb_tz", "无");
                            data.Add("gmszq", "未见异常");
                            data.Add("xtxkgjsc", "未见异常");
                            data.Add("yanl", "未见异常");
                            data.Add("yanl_y", "未见异常");
                            data.Add("yq_z", "未见异常");
                            data.Add("yq_y", "未见异常");
                            data.Add("jm", "未见异常");
                            data.Add("jm_y", "未见异常");
                            data.Add("jiaom", "未见异常");
                            data.Add("jiaom_y", "未见异常");
                            data.Add("tk", "未见异常");
                            data.Add("tk_y", "未见异常");
                            data.Add("swxw", "未见异常");
                            data.Add("ywjc", "未见异常");
                            data.Add("dyzz_z", "未见异常");
                            data.Add("smfs", "未见异常");
                            data.Add("hqsy", "未见异常");
                            data.Add("hgfs_z", "未见异常");
                            data.Add("hgfs_y", "未见异常");
                            data.Add("dyzz_y", "未见异常");
                        }
                    }
                }

                //返回值
                if (String.IsNullOrEmpty(strMsg))
                {
                    // Success is reported only if nothing set strMsg, and only then is the data
                    // appended to _json.
                    strCode = StatusCode._200;
                    strMsg = "数据读取成功";
                    _json.Append(JsonHelper.SerializeObject(data));
                }
            }
            catch (Exception e)
            {
                // The exception text becomes the message, and _json is left without data.
                strMsg = e.Message.ToString().ReplaceAll();
            }
            // Trailing commas in _json are trimmed before it is wrapped with the code and message.
            return JString.CallBackCode(strCode, strMsg, "data", _json.ToString().TrimEnd(','));
        }

        /// <summary>
        /// 删除体检数据
        /// </summary>
        /// <returns></returns>
        public string JkjcDelete()
        {
            // Listsql collects every update so they run in one transaction. ListRz is handed to
            // the background task, which runs it only when it holds entries.
            ArrayList Listsql = new ArrayList();
            ArrayList ListRz = new ArrayList();
            ChildBasicInfo model_jbzl = ChildBasicBusiness.GetModel(currentOperator.yhid, requst["etid"]);
            HealthCheckup jkjcModel = ChildCheckBusiness.GetModel(currentOperator.yhid, requst["tjid"]);
            // A child marked closed (ja) or transferred out (zc) blocks deletion before the
            // checkup or permissions are checked.
            if (model_jbzl != null && (model_jbzl.ja || model_jbzl.zc))
            {
                strMsg = "数据保存失败，儿童已结案或转出，不可操作其他业务";
            }
            else
            {
                if (jkjcModel != null)
                {
                    // The permission check takes strCode and strMsg by reference. When it returns
                    // false, nothing inside runs and the response carries what it set.
                    if (bLoginCzy.AppCheckOperator(currentOperator, "sj_etbj_jkjc", "delete", ref strCode, ref strMsg))
                    {
                        //判断权限

                        if (jkjcModel.dwid != currentOperator.dwid)
                        {
                            // Deletion is allowed only for the operator's own unit and only for
                            // rows whose jcysid equals the operator's ryid. Either mismatch sets a
                            // message and queues no updates.
                            strMsg = "非本单位数据不能删除";
                        }
                        else if (jkjcModel.jcysid != currentOperator.ryid)
                        {
                            strMsg = "非当前操作员录入数据不能删除";
                        }
                        else
                        {
                            // This is a soft delete: the row stays, marked zt=1 with the deleting
                            // operator and time.
                            jkjcModel.zt = 1;
                            jkjcModel.scczyid = currentOperator.ryid;
                            jkjcModel.scczyxm = currentOperator.xm;
                            jkjcModel.scrq = DateTime.Now;
                            jkjcModel.last_modified = DateTime.Now;
                            Listsql.Add(ChildCheckBusiness.UpdateSql(jkjcModel));
                            // The exam status row is found by the tjid from the request and, when
                            // present, is soft-deleted in the same transaction.
                            ExamStatus model_wyzt = bSjetbjtjwyzt.GetModel(currentOperator.yhid, requst["tjid"]);
                            if (model_wyzt != null)
                            {
                                model_wyzt.zt = 1;
                                model_wyzt.scczyid = currentOperator.ryid;
                                model_wyzt.scczyxm = currentOperator.xm;
                                model_wyzt.scrq = DateTime.Now;
                                model_wyzt.last_modified = DateTime.Now;
                                Listsql.Add(bSjetbjtjwyzt.UpdateSql(model_wyzt));
                            }
                            // The linked screening row is located with the same query used when
                            // saving, then soft-deleted alongside the checkup.
                            object objScid = DbHelper.GetSingle("select top 1 scid from " + DbHelper._ET + ".dbo.sj_et_slsc where zt=0 and dyb='sj_etbj_jkjc' and dybid='" + jkjcModel.tjid + "' and etid='" + jkjcModel.etid + "' ");
                            if (objScid != null)
                            {
                                ScreeningRecord slscmodel = HearingScreeningService.GetModel(currentOperator.yhid, objScid.ToString());
                                if (slscmodel != null)
                                {
                                    slscmodel.zt = 1;
                                    slscmodel.scczyid = currentOperator.ryid;
                                    slscmodel.scczyxm = currentOperator.xm;
                                    slscmodel.scrq = DateTime.Now;
                                    slscmodel.last_modified = DateTime.Now;
                                    Listsql.Add(HearingScreeningService.UpdateSql(slscmodel));
                                }
                            }
                        }
                        //返回值
                        if (String.IsNullOrEmpty(strMsg))
                        {
                            // Runs only when every check passed. All queued updates commit or fail
                            // together, and an exception here is not caught in this method.
                            DbHelper.ExecuteSqlTran(Listsql);
                            strCode = StatusCode._200;
                            strMsg = "数据删除成功";
                            //操作记录
                            Task t = new Task(() =>
                            {
                                // Log statements run on a separately started Task that is not
                                // awaited, so the response does not wait for them. Its errors are
                                // written through bRzexcption and never reach strMsg.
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
                            //启动任务
                            t.Start();
                        }
                    }
                }
                else
                {
                    // No checkup matched the posted tjid, so nothing is changed.
                    strMsg = "没有找到对应的健康检查数据";
                }
            }
            // Returns the code and message set above; a delete adds nothing to _json.
            return JString.CallBackCode(strCode, strMsg, "data", _json.ToString().TrimEnd(','));
        }
    }
}
