/*
 * Fills data objects from request values and from a health-check record, and serves one paged
 * query. WriteModelSljk copies form fields onto a ScreeningRecord and derives the ages from the
 * child's csrq and the screening date. WriteGwysModel and the two WriteModel overloads read
 * findings from a sj_jtet_kb_ettj and build a HighRiskCase with its factors, or a list of
 * CaseRecords. Where an open row already exists in the database they reuse it rather than create
 * one, and getZabh numbers new case records. jstjSearch checks permission, reads paging and
 * sorting, builds its filter through jstjWhere and returns JSON. They share the requst values,
 * currentOperator, strCode, strMsg, _json and the paging fields.
 */
using DataModels;
using BusinessLogic;

using eroStandComm;
using JDBGeneral;

using JGeneral;
using System;
using System.Collections.Generic;

using System.Data;

using System.Text;
using System.Web;

namespace AppEtbj
{
    public partial class sj_etbj_jtet
    {
        /// <summary>
        /// 写视力筛查实体
        /// </summary>
        /// <param name="slsc"></param>
        /// <param name="etid"></param>
        /// <returns></returns>
        private ScreeningRecord WriteModelSljk(ScreeningRecord slsc, string etid)
        {
            // The new ChildRecord is replaced at once by the loaded one; only its csrq is read
            // below, to derive the three age values.
            ChildRecord xse = new ChildRecord();
            xse = ChildInfoBusiness.GetModel(currentOperator.yhid, etid);
            // rq is overwritten only when scrq is sent; otherwise the caller's rq stays. It must
            // be set before the age lines, because they compute from slsc.rq.
            if (!string.IsNullOrEmpty(requst["scrq"])) slsc.rq = JString.GMTToLocal(requst["scrq"]);

            slsc.sznl = ChildBasicBusiness.SZNL(xse.csrq, slsc.rq);
            // Convert.ToByte and Convert.ToInt16 throw OverflowException when the years or months
            // fall outside byte or short range, so the whole fill fails there.
            slsc.nl = Convert.ToByte(ChildBasicBusiness.getYears(xse.csrq, slsc.rq));
            slsc.yl = Convert.ToInt16(ChildBasicBusiness.getMonths(xse.csrq, slsc.rq));
            slsc.pc_mc = requst["pc_mc"];
            slsc.sl_ff = requst["sl_ff"];
            // Each name maps to a fixed pc code. Two names share code 1 and two share code 2. An
            // empty name skips the switch, and an unknown name leaves pc at whatever value slsc
            // already had.
            if (!string.IsNullOrEmpty(slsc.pc_mc))
            {
                switch (slsc.pc_mc)
                {
                    case "无":
                        slsc.pc = 0;
                        break;
                    case "出院后一周":
                        slsc.pc = 1;
                        break;
                    case "新生儿家庭访视":
                        slsc.pc = 1;
                        break;
                    case "28-30天":
                        slsc.pc = 2;
                        break;
                    case "满月健康管理":
                        slsc.pc = 2;
                        break;
                    case "3月龄":
                        slsc.pc = 3;
                        break;
                    case "6月龄":
                        slsc.pc = 4;
                        break;
                    case "8月龄":
                        slsc.pc = 5;
                        break;
                    case "12月龄":
                        slsc.pc = 6;
                        break;
                    case "18月龄":
                        slsc.pc = 7;
                        break;
                    case "24月龄":
                        slsc.pc = 8;
                        break;
                    case "30月龄":
                        slsc.pc = 9;
                        break;
                    case "3岁":
                        slsc.pc = 10;
                        break;
                    case "4岁":
                        slsc.pc = 11;
                        break;
                    case "5岁":
                        slsc.pc = 12;
                        break;
                    case "6岁":
                        slsc.pc = 13;
                        break;
                }
            }
            slsc.ztqk = requst["ztqk"];
            // A numeric scys is treated as an id and replaced by that person's xm. Any other text
            // is stored as typed. The scdw block below does the same with the unit's mc.
            if (!string.IsNullOrEmpty(requst["scys"]) && IsNumberic(requst["scys"]))
            {
                slsc.jcys = UnitPersonnelBll.GetModel(currentOperator.yhid, requst["scys"]).xm;
            }
            else { slsc.jcys = requst["scys"]; }
            if (!string.IsNullOrEmpty(requst["scdw"]) && IsNumberic(requst["scdw"]))
            {
                slsc.jcjg = bDmxtgldwdm.GetModel(currentOperator.yhid, requst["scdw"]).mc;
            }
            else { slsc.jcjg = requst["scdw"]; }
            // The value and its two companion fields are written only when sl_z is sent, so an
            // absent eye keeps the values slsc came in with. Non-numeric text makes
            // Convert.ToDecimal throw FormatException.
            if (!string.IsNullOrEmpty(requst["sl_z"]))
            {
                slsc.sl_z = Convert.ToDecimal(requst["sl_z"]);
                slsc.sl_z_jg = requst["sl_z_jg"];
                slsc.sl_z_yc = requst["sl_z_yc"];
            }
            if (!string.IsNullOrEmpty(requst["sl_y"]))
            {
                slsc.sl_y = Convert.ToDecimal(requst["sl_y"]);
                slsc.sl_y_jg = requst["sl_y_jg"];
                slsc.sl_y_yc = requst["sl_y_yc"];
            }
            // A missing or empty main finding becomes "未见异常". The matching _yc, _y and _y_yc
            // fields are copied as they are and may stay null. The same pattern repeats for jm,
            // yq, jiaom, tk and gm.
            slsc.yanl = (requst["yanl"] == null || requst["yanl"] == "") ? "未见异常" : requst["yanl"];
            slsc.yanl_yc = requst["yanl_yc"];
            slsc.yanl_y = requst["yanl_y"];
            slsc.yanl_y_yc = requst["yanl_y_yc"];
            slsc.jm = (requst["jm"] == null || requst["jm"] == "") ? "未见异常" : requst["jm"];
            slsc.jm_yc = requst["jm_yc"];
            slsc.jm_y = requst["jm_y"];
            slsc.jm_y_yc = requst["jm_y_yc"];
            slsc.yq_z = (requst["yq_z"] == null || requst["yq_z"] == "") ? "未见异常" : requst["yq_z"];
            slsc.yq_z_yc = requst["yq_z_yc"];
            slsc.yq_y = (requst["yq_y"] == null || requst["yq_y"] == "") ? "未见异常" : requst["yq_y"];
            slsc.yq_y_yc = requst["yq_y_yc"];
            slsc.jiaom = (requst["jiaom"] == null || requst["jiaom"] == "") ? "未见异常" : requst["jiaom"];
            slsc.jiaom_yc = requst["jiaom_yc"];
            slsc.jiaom_y = requst["jiaom_y"];
            slsc.jiaom_y_yc = requst["jiaom_y_yc"];
            slsc.tk = (requst["tk"] == null || requst["tk"] == "") ? "未见异常" : requst["tk"];
            slsc.tk_yc = requst["tk_yc"];
            slsc.tk_y = requst["tk_y"];
            slsc.tk_y_yc = requst["tk_y_yc"];
            slsc.gm_z = (requst["gm_z"] == null || requst["gm_z"] == "") ? "未见异常" : requst["gm_z"];
            slsc.gm_z_yc = requst["gm_z_yc"];
            slsc.gm_y = (requst["gm_y"] == null || requst["gm_y"] == "") ? "未见异常" : requst["gm_y"];
            slsc.gm_y_yc = requst["gm_y_yc"];
            // The ybgw and gzfy fields get no default; null passes straight through.
            slsc.ybgw_zc = requst["ybgw_zc"];
            slsc.ybgw_zc_yc = requst["ybgw_zc_yc"];
            slsc.ybgw_icu = requst["ybgw_icu"];
            slsc.ybgw_icu_yc = requst["ybgw_icu_yc"];
            slsc.ybgw_ybjzs = requst["ybgw_ybjzs"];
            slsc.ybgw_ybjzs_yc = requst["ybgw_ybjzs_yc"];
            slsc.ybgw_gngr = requst["ybgw_gngr"];
            slsc.ybgw_gngr_yc = requst["ybgw_gngr_yc"];
            slsc.ybgw_lmjx = requst["ybgw_lmjx"];
            slsc.ybgw_lmjx_yc = requst["ybgw_lmjx_yc"];
            slsc.ybgw_ybqk = requst["ybgw_ybqk"];
            slsc.ybgw_ybqk_yc = requst["ybgw_ybqk_yc"];
            slsc.gzfy = requst["gzfy"];
            slsc.gzfy_yc = requst["gzfy_yc"];
            slsc.gzfy_y = requst["gzfy_y"];
            slsc.gzfy_y_yc = requst["gzfy_y_yc"];
            // An empty or missing numeric field is stored as DefaultValue.DefaultValueForDecimal
            // rather than sent to Convert.ToDecimal, which would throw on "".
            slsc.qgsc_zs = (requst["qgsc_zs"] == null || requst["qgsc_zs"] == "") ? DefaultValue.DefaultValueForDecimal : Convert.ToDecimal(requst["qgsc_zs"]);
            slsc.qgsc_zc = (requst["qgsc_zc"] == null || requst["qgsc_zc"] == "") ? DefaultValue.DefaultValueForDecimal : Convert.ToDecimal(requst["qgsc_zc"]);
            slsc.qgsc_za = (requst["qgsc_za"] == null || requst["qgsc_za"] == "") ? DefaultValue.DefaultValueForDecimal : Convert.ToDecimal(requst["qgsc_za"]);
            slsc.qgsc_se_z = (requst["qgsc_se_z"] == null || requst["qgsc_se_z"] == "") ? DefaultValue.DefaultValueForDecimal : Convert.ToDecimal(requst["qgsc_se_z"]);
            // Null and empty both end as "" here. The later fields that test only for null reach
            // the same result, since Convert.ToString("") is "".
            slsc.qgsc_z = (requst["qgsc_z"] == null || requst["qgsc_z"] == "") ? "" : Convert.ToString(requst["qgsc_z"]);
            slsc.qgsc_z_yc = (requst["qgsc_z_yc"] == null || requst["qgsc_z_yc"] == "") ? "" : Convert.ToString(requst["qgsc_z_yc"]);
            slsc.qgsc_ys = (requst["qgsc_ys"] == null || requst["qgsc_ys"] == "") ? DefaultValue.DefaultValueForDecimal : Convert.ToDecimal(requst["qgsc_ys"]);
            slsc.qgsc_yc = (requst["qgsc_yc"] == null || requst["qgsc_yc"] == "") ? DefaultValue.DefaultValueForDecimal : Convert.ToDecimal(requst["qgsc_yc"]);
            slsc.qgsc_ya = (requst["qgsc_ya"] == null || requst["qgsc_ya"] == "") ? DefaultValue.DefaultValueForDecimal : Convert.ToDecimal(requst["qgsc_ya"]);
            slsc.qgsc_se_y = (requst["qgsc_se_y"] == null || requst["qgsc_se_y"] == "") ? DefaultValue.DefaultValueForDecimal : Convert.ToDecimal(requst["qgsc_se_y"]);
            slsc.qgsc_y = (requst["qgsc_y"] == null) ? "" : Convert.ToString(requst["qgsc_y"]);
            slsc.qgsc_y_yc = (requst["qgsc_y_yc"] == null) ? "" : Convert.ToString(requst["qgsc_y_yc"]);

            slsc.qgsc_jl = (requst["qgsc_jl"] == null) ? "" : Convert.ToString(requst["qgsc_jl"]);
            slsc.qgsc_zd = (requst["qgsc_zd"] == null) ? "" : Convert.ToString(requst["qgsc_zd"]);
            slsc.yszd = requst["yszd"];
            slsc.lccl = requst["lccl"];
            slsc.lccl_mx = requst["lccl_mx"];
            slsc.xxcjfs = requst["xxcjfs"];

            // Any non-empty yzz value counts as true. Only then are the zz_ fields read; otherwise
            // they keep their incoming values.
            if (!string.IsNullOrEmpty(requst["yzz"])) slsc.yzz = true; else slsc.yzz = false;
            if (slsc.yzz)
            {

                slsc.zz_zcys = requst["zz_zcys"];
                // An empty zz_zcsj keeps the time slsc already holds instead of parsing.
                slsc.zz_zcsj = (requst["zz_zcsj"] == null || requst["zz_zcsj"] == "") ? slsc.zz_zcsj:   JString.GMTToLocal(requst["zz_zcsj"]);
                slsc.zz_zrjgid = requst["zz_zrjgid"];
                // The unit is looked up twice. zz_zrjgmc is set only when a unit is found;
                // otherwise it keeps its prior value while zz_zrjgid still takes the request
                // value.
                if (bDmxtgldwdm.GetModel(currentOperator.yhid, requst["zz_zrjgid"]) != null)
                    slsc.zz_zrjgmc = bDmxtgldwdm.GetModel(currentOperator.yhid, requst["zz_zrjgid"]).mc;
                slsc.zz_yy = requst["zz_yy"];
            }
            slsc.jkzd = requst["jkzd"];
            return slsc;
        }

        /// <summary>
        /// 评估反馈I类工作
        /// </summary>
        /// <param name="list"></param>
        /// <param name="_ettj"></param>
        /// <param name="gwedaExist"></param>
        private HighRiskCase WriteGwysModel(List<HighRiskCaseFactor> list, sj_jtet_kb_ettj _ettj, out bool gwedaExist)
        {
            // When an open case already exists, this model is returned unfilled and gwedaExist is
            // true, so the caller must read the flag before using it. The new factors then point
            // at the existing gwezaid.
            HighRiskCase model = new HighRiskCase();
            gwedaExist = false;
            // The list is cleared first, so afterwards it holds only the factors built by this
            // call.
            list.Clear();
            string gwys = string.Empty;
            // Malnutrition and obesity are checked in both jbsj and tgfypj. Low weight, stunting
            // and wasting are checked only in tgfypj. The rest are checked only in jbsj.
            if (_ettj.jbsj.Contains("营养不良") || _ettj.tgfypj.Contains("营养不良"))
            {
                gwys += "营养不良,";
            }
            if (_ettj.tgfypj.Contains("低体重"))
            {
                gwys += "低体重,";
            }
            if (_ettj.tgfypj.Contains("生长迟缓"))
            {
                gwys += "生长迟缓,";
            }
            if (_ettj.tgfypj.Contains("消瘦"))
            {
                gwys += "消瘦,";
            }
            if (_ettj.jbsj.Contains("肥胖") || _ettj.tgfypj.Contains("肥胖"))
            {
                gwys += "肥胖,";
            }
            if (_ettj.jbsj.Contains("佝偻病"))
            {
                gwys += "佝偻病,";
            }
            if (_ettj.jbsj.Contains("贫血"))
            {
                // For anemia the text of xss_pj itself is added, not a fixed label.
                gwys += _ettj.xss_pj + ",";
            }
            if (_ettj.jbsj.Contains("先天畸形"))
            {
                gwys += "先天畸形,";
            }
            if (_ettj.jbsj.Contains("心血管疾病"))
            {
                gwys += "心血管疾病,";
            }
            // The trailing comma is removed so Split gives no empty tail. For example, "营养不良,肥胖,"
            // becomes "营养不良,肥胖", which splits into two factors.
            gwys = gwys.TrimEnd(',');

            if (!string.IsNullOrEmpty(gwys))
            {
                string gwezaid = string.Empty;
                // This finds the child's first case with zt=0 and ja=0. With none, a new case is
                // filled below. The quotes are stripped from etid before it is placed in the SQL
                // text.
                Object gwedaobj = DbHelper.GetSingle("select top 1 gwezaid from " + DbHelper._ET + ".dbo.sj_etbj_gweza where etid='" + StripQuotes(_ettj.etid) + "' and zt=0 and ja=0");
                if (gwedaobj != null)
                {
                    gwedaExist = true;
                    gwezaid = gwedaobj.ToString();
                }
                if (!gwedaExist)
                {
                    // The new id is also copied into gwezaid, so the factors built below link to
                    // the new case just as they link to an existing one.
                    model.gwezaid = JImportData.GetTableid(currentOperator.dwid);
                    model.yhid = currentOperator.yhid;
                    model.etid = _ettj.etid;
                    model.zabh = string.Empty;
                    model.ly = _ettj.tjlb;
                    model.jdrq = _ettj.tjrq;
                    model.nl = _ettj.nl;
                    model.yl = _ettj.yl;
                    model.sznl = _ettj.sznl;
                    model.zdpd = true;
                    model.gwlb = "I类";
                    model.dyb = "sj_jtet_kb_ettj";
                    model.dybid = _ettj.sjid;
                    model.jddwid = currentOperator.dwid;
                    model.jddwmc = currentOperator.dwmc;
                    model.jdys = currentOperator.xm;
                    model.zhg = "存在";
                    model.zg = false;
                    model.ja = false;
                    model.dqgljb = currentOperator.czyjb;
                    model.dqgljgid = currentOperator.dwid;
                    model.dqgljgmc = currentOperator.dwmc;
                    model.old_gljb = currentOperator.czyjb;
                    model.old_gljgid = currentOperator.dwid;
                    model.glys = currentOperator.xm;
                    model.zt = 0;
                    model.dwid = currentOperator.dwid;
                    model.cjrq = DateTime.Now;
                    model.cjczyxm = currentOperator.xm;
                    model.last_modified = DateTime.Now;
                    gwezaid = model.gwezaid;
                }
                string gws = string.Empty;
                byte xh = 1;
                // Only for an existing case are the factors already present and the highest xh
                // read; a new case starts numbering at 1 with nothing to skip.
                if (gwedaExist)
                {
                    object gwobj = DbHelper.GetSingle("select " + DbHelper._ET + ".dbo.[etbj_getgwys_exists]('" + StripQuotes(_ettj.etid) + "')");
                    if (gwobj != null)
                    {
                        // The leading full-width comma lets each factor be matched as "，" plus its
                        // name. The first name is covered by this prefix; later names match only
                        // if the function's result separates them with the same full-width comma.
                        gws = "，" + gwobj.ToString();
                    }
                    gwobj = DbHelper.GetSingle("select MAX(xh) from " + DbHelper._ET + ".dbo.sj_etbj_gweza_gwys where gwezaid='" + gwezaid + "' and zt=0");
                    if (gwobj != null)
                    {
                        // Numbering continues after the highest xh of the active factors. For
                        // example, a max of 3 gives new factors 4, 5 and so on.
                        xh = Convert.ToByte(gwobj);
                        xh++;
                    }
                }
                string[] gwyss = gwys.Split(',');

                foreach (string str in gwyss)
                {
                    // A factor already recorded on the open case is skipped. On a new case gws is
                    // empty, so every factor is added.
                    if (!gws.Contains("，" + str))
                    {
                        HighRiskCaseFactor b = new HighRiskCaseFactor();
                        b.sjid = JImportData.GetTableid(currentOperator.dwid);
                        b.yhid = currentOperator.yhid;
                        b.gwezaid = gwezaid;
                        // Post-increment: this factor gets the current number and the next one
                        // gets the number after it.
                        b.xh = xh++;
                        b.yslb = "I类";
                        b.gwys = str;
                        b.fxsj = _ettj.tjrq;
                        b.fxdwid = _ettj.jcdwid;
                        b.fxdwmc = _ettj.jcdwmc;
                        b.fxys = _ettj.jcys_zj;
                        b.ly = _ettj.tjlb;
                        b.dyb = "sj_jtet_kb_ettj";
                        b.dybid = _ettj.sjid;
                        b.ja = false;
                        b.zhg = "存在";
                        b.zt = 0;
                        b.dwid = currentOperator.dwid;
                        b.last_modified = DateTime.Now;
                        list.Add(b);
                    }
                }
            }
            return model;
        }

        /// <summary>
        /// 写模型数据
        /// </summary>
        /// <param name="list"></param>
        /// <param name="ettj"></param>
        private void WriteModel(List<CaseRecord> list, sj_jtet_kb_ettj ettj)
        {
            // The list is rebuilt on each call. At most one record per lb is added, because each
            // condition below fires once.
            list.Clear();
            string zays = string.Empty;
            CaseRecord zaes = new CaseRecord();
            // Malnutrition, low weight, stunting and wasting are merged into one "yybl" record,
            // with "；" separating the names. For example, malnutrition plus wasting gives
            // "营养不良；消瘦；".
            if (ettj.jbsj.Contains("营养不良") || ettj.tgfypj.Contains("营养不良"))
            {
                zays += "营养不良；";
            }
            if (ettj.jbsj.Contains("低体重"))
            {
                zays += "低体重；";
            }
            if (ettj.jbsj.Contains("生长迟缓"))
            {
                zays += "生长迟缓；";
            }
            if (ettj.jbsj.Contains("消瘦"))
            {
                zays += "消瘦；";
            }

            if (!string.IsNullOrEmpty(zays))
            {

                zaes = WriteModel("yybl", zays, ettj);
                if (zaes != null) list.Add(zaes);
            }
            //肥胖
            if (ettj.jbsj.Contains("肥胖") || ettj.tgfypj.Contains("肥胖"))
            {
                zays = "肥胖";
                zaes = WriteModel("fpe", zays, ettj);
                if (zaes != null) list.Add(zaes);
            }
            //佝偻病
            if (ettj.jbsj.Contains("佝偻病"))
            {
                zays = "佝偻病";
                zaes = WriteModel("glb", zays, ettj);
                if (zaes != null) list.Add(zaes);
            }
            //贫血
            if (ettj.xss_pj.Contains("贫血"))
            {
                zays = ettj.xss_pj;
                zaes = WriteModel("px", zays, ettj);
                if (zaes != null) list.Add(zaes);
            }
            // The two jxe branches are mutually exclusive, so a child with both conditions gets a
            // single "jxe" record reading "先天畸形；心血管疾病".
            if (ettj.jbsj.Contains("先天畸形"))
            {
                zays = "先天畸形";
                if (ettj.jbsj.Contains("心血管疾病"))
                {
                    zays += "；心血管疾病";
                }
                zaes = WriteModel("jxe", zays, ettj);
                if (zaes != null) list.Add(zaes);
            }
            if (ettj.jbsj.Contains("心血管疾病") && !ettj.jbsj.Contains("先天畸形"))
            {
                zays = "心血管疾病";
                zaes = WriteModel("jxe", zays, ettj);
                if (zaes != null) list.Add(zaes);
            }
        }
        /// <summary>
        /// 写模型数据
        /// </summary>
        private CaseRecord WriteModel(string lb, string zays, sj_jtet_kb_ettj ettj)
        {
            // null comes back when lb or zays is empty; the caller above adds only non-null
            // results.
            CaseRecord zae = null;
            if (!string.IsNullOrEmpty(lb) && !string.IsNullOrEmpty(zays))
            {
                // The lookup is by child and lb, limited to rows with zt=0 and ja=0, so each kind
                // of case is reused while it stays open.
                Object zaobj = DbHelper.GetSingle("select top 1 zaid from " + DbHelper._ET + ".dbo.sj_etbj_zae where etid='" + StripQuotes(ettj.etid) + "' and lb='" + lb + "' and zt=0 and ja=0");
                if (zaobj != null)
                {
                    // For an existing case, only the update fields, jqid and tb_ysc are refreshed
                    // here; the record keeps its original number and other data.
                    zae = bSjetbjzae.GetModel(currentOperator.yhid, zaobj.ToString());
                    zae.gxczyxm = currentOperator.xm;
                    zae.gxrq = DateTime.Now;
                    zae.last_modified = DateTime.Now;
                    zae.jqid = ettj.jqid;
                    zae.tb_ysc = false;
                }
                else
                {
                    zae = new CaseRecord();
                    ChildRecord xse = ChildInfoBusiness.GetModel(currentOperator.yhid, ettj.etid);
                    zae.zaid = JImportData.GetTableid(currentOperator.dwid);
                    zae.yhid = currentOperator.yhid;
                    zae.etid = ettj.etid;
                    // A new case gets its number from getZabh, using the prefix that getCHN
                    // returns for lb.
                    zae.zabh = getZabh(DbHelper._ET + ".dbo.sj_etbj_zae", getCHN(lb, true));
                    zae.ly = ettj.tjlb;
                    zae.bxhj = requst["bxhj"];
                    zae.jdrq = DateTime.Now;
                    zae.nl = ettj.nl;
                    zae.yl = (short)ettj.yl;
                    zae.sznl = ettj.sznl;
                    zae.zdpd = true;
                    zae.tjid = ettj.sjid;
                    zae.jdyyid = ettj.jcdwid;
                    zae.jdyymc = ettj.jcdwmc;
                    zae.jdys = ettj.jcys_zj;
                    zae.lb = lb;
                    zae.lbmc = getCHN(lb, false);
                    zae.zt = 0;
                    zae.dwid = currentOperator.dwid;
                    zae.last_modified = DateTime.Now;
                }
                // Both paths overwrite the finding text and the height and weight from the latest
                // check.
                zae.zays = zays;
                zae.sg = ettj.sc;
                zae.tz = ettj.tz;

            }
            return zae;
        }

        /// <summary>
        /// 获取自编码
        /// </summary>
        /// <returns></returns>
        private string getZabh(string tablename, string lb)
        {
            Object obj = null;
            string zt = string.Empty;
            // The highest number is taken among those starting with the prefix lb + unit id +
            // current year, so the count restarts for each prefix and year.
            obj = DbHelper.GetSingle("select max(zabh) from " + tablename + " where zabh like '" + lb + currentOperator.dwid + DateTime.Now.Year.ToString() + "%'");
            if (obj != null)
            {
                int obLength = Convert.ToString(obj).Length;
                // The last four characters are read as the counter. For example, a max of P0041 (P
                // being the prefix) gives P0042.
                string caozuoyuan = Convert.ToString(obj).Substring(Convert.ToString(obj).Length - 4, 4);
                int sjx_yhid = Convert.ToInt32(caozuoyuan);
                string sjx_md5 = string.Empty;
                sjx_yhid++;
                sjx_md5 = sjx_yhid.ToString().PadLeft(4, '0');
                zt = lb + currentOperator.dwid + DateTime.Now.Year.ToString() + sjx_md5;
            }
            else
            {
                // When no number with this prefix exists yet, the count starts at 0001.
                zt = lb + currentOperator.dwid + DateTime.Now.Year.ToString() + "0001";
            }
            return zt;
        }

        #region 健康体检体测结果数据
        /// <summary>
        /// 健康体检查询
        /// </summary>
        public string jstjSearch()
        {
            try
            {
                // All work is done only when the operator has browse rights. Otherwise nothing is
                // queried, and the reply carries whatever strCode and strMsg hold after the check.
                if (bLoginCzy.AppCheckOperator(currentOperator, "sj_etbj_jtet_jstj", "browse", ref strCode, ref strMsg))
                {
                    string _columns = string.Empty;
                    string _tablename = string.Empty;
                    string _tablenametotal = string.Empty;
                    string _searchwhere = string.Empty;
                    DataSet _totalds = new DataSet();
                    /* MyGridView组件远程访问 */
                    string _searchorder = "desc";
                    string _sort = "tj.tjrq";
                    /* 确定主表主键 */
                    string _primarykey = "tj.sjid";
                    DataSet _ds = new DataSet();
                    if (!string.IsNullOrEmpty(requst["page"]))
                    {
                        // When page is absent, the current value of _pageCurrent is used.
                        _pageCurrent = Convert.ToInt32(requst["page"]);
                    }
                    if (!string.IsNullOrEmpty(requst["pageSize"]))
                    {
                        _pageSize = Convert.ToInt32(requst["pageSize"]);
                        if (_pageSize < 1)
                        {
                            // A page size below 1 is replaced by 1500 rows.
                            _pageSize = 1500;
                        }
                        // Sorting is read only when pageSize was also sent. The direction and the
                        // field are each kept only if they pass their own check; otherwise the
                        // defaults desc and tj.tjrq remain.
                        if (!string.IsNullOrEmpty(requst["sortOrder"]))
                        {
                            _searchorder = IsSafeSortOrder(requst["sortOrder"]) ? requst["sortOrder"] : _searchorder;
                            _sort = IsSafeSortName(requst["sortName"]) ? requst["sortName"] : _sort;
                        }
                    }
                    /* 计算分页行号 */
                    if (_pageCurrent > 0)
                    {
                        // For example, page 3 of size 20 gives rows 41 to 60. With page 0 or
                        // below, rowStart and rowEnd keep their earlier values.
                        rowStart = (_pageCurrent - 1) * _pageSize + 1;
                        rowEnd = _pageCurrent * _pageSize;
                    }
                    // The inner join drops check rows that have no matching yey row, and the
                    // filter requires both rows to have zt=0.
                    _tablename = DbHelper._ET + ".dbo.sj_jtet_jstj tj inner join "
                                                        + DbHelper._ET + ".dbo.sj_jtet_yey yey on yey.yeyid=tj.yeyid";
                    _columns = "  tj.nf,tj.nl,tj.yeybm , tj.tjbh,tj.sjid,tj.yeymc,tj.xm,tj.xb,CONVERT(varchar(100), tj.csrq, 23) as csrq,CONVERT(varchar(100), tj.tjrq, 23) as tjrq,tj.tjyy,tj.czyxm";

                    _ds = JImportData.JGetDataSet(_primarykey, _tablename, _columns, rowStart, rowEnd, _sort, _searchorder, jstjWhere());
                    _ds.Dispose();
                    _json.Append(JString.DataSetToDataGrid(_ds));
                    strCode = StatusCode._200;
                    strMsg = "数据获取成功";
                }
            }
            catch (Exception ex)
            {
                // Only the message changes on an error; strCode keeps its earlier value, and any
                // text already in _json is still returned.
                strMsg = JString.ReplaceAll(ex.Message.ToString());
            }
            // The trailing comma is trimmed from the collected JSON before it is wrapped under the
            // key "data".
            return JString.CallBackCode(strCode, strMsg, "data", _json.ToString().TrimEnd(','));
        }

        /// <summary>
        /// 健康体检查询条件
        /// </summary>
        /// <returns></returns>
        private string jstjWhere()
        {
            StringBuilder _where = new StringBuilder();
            // Every clause starts with " and ", and new clauses should keep that form.
            _where.Append(" and tj.zt=0 and yey.zt=0");
            if (!string.IsNullOrEmpty(requst["xm"]))
            {//姓名
                // Literals in this filter use doubled single quotes, unlike the single-quoted
                // queries above; added conditions need the same form. Quotes are stripped from
                // user text first.
                _where.Append(" and tj.xm like ''%" + StripQuotes(requst["xm"]) + "%''");
            }
            if (!string.IsNullOrEmpty(requst["tjrq"]))
            {//体检日期
                // The range is sent as "start,end", and either half may be empty. For example,
                // ",X" sets only an upper bound.
                string _jckssj = (requst["tjrq"].Split(',').Length) > 0 ? requst["tjrq"].Split(',')[0] : "";
                string _jcjssj = (requst["tjrq"].Split(',').Length) > 1 ? requst["tjrq"].Split(',')[1] : "";
                if (!string.IsNullOrEmpty(_jckssj))
                {
                    _where.Append(" and tj.tjrq>=''" + JGeneral.JString.GMTToLocal(_jckssj).ToString("yyyy-MM-dd") + "''");
                }
                if (!string.IsNullOrEmpty(_jcjssj))
                {
                    // The end is exclusive at the next day, so tjrq < X+1 includes every time on
                    // the end day X itself.
                    _where.Append(" and tj.tjrq<''" + JGeneral.JString.GMTToLocal(_jcjssj).AddDays(1).ToString("yyyy-MM-dd") + "''");
                }
            }
            if (!string.IsNullOrEmpty(requst["nf"]))
            {//年度
                _where.Append(" and tj.nf=''" + StripQuotes(requst["nf"]) + "''");
            }
            if (!string.IsNullOrEmpty(requst["csrq"]))
            {//出生日期
                string _jckssj = (requst["csrq"].Split(',').Length) > 0 ? requst["csrq"].Split(',')[0] : "";
                string _jcjssj = (requst["csrq"].Split(',').Length) > 1 ? requst["csrq"].Split(',')[1] : "";
                if (!string.IsNullOrEmpty(_jckssj))
                {
                    _where.Append(" and tj.csrq>=''" + JGeneral.JString.GMTToLocal(_jckssj).ToString("yyyy-MM-dd") + "''");
                }
                if (!string.IsNullOrEmpty(_jcjssj))
                {
                    _where.Append(" and tj.csrq<''" + JGeneral.JString.GMTToLocal(_jcjssj).AddDays(1).ToString("yyyy-MM-dd") + "''");
                }
            }
            if (!string.IsNullOrEmpty(requst["yeyid"]))
            {//幼儿园
                _where.Append(" and tj.yeyid=''" + StripQuotes(requst["yeyid"]) + "''");
            }
            if (!string.IsNullOrEmpty(requst["xb"]))
            {//性别
                _where.Append(" and tj.xb=''" + StripQuotes(requst["xb"]) + "''");
            }
            if (!string.IsNullOrEmpty(requst["lrys"]))//录入医生
            {
                _where.Append(" and tj.czyid=''" + StripQuotes(requst["lrys"]) + "''");
            }
            if (!string.IsNullOrEmpty(requst["gsd_dqid"]))
            {//归属地
                // The code is first passed through GetDqid. When a region is found its dqid is
                // used as the prefix, otherwise the derived code is. The like match then takes
                // every gsd_dqid that starts with that prefix.
                string jc_dq = RegionBusiness.GetDqid(requst["gsd_dqid"]);

                AdminRegion model = RegionBusiness.GetModel(currentOperator.yhid, jc_dq);
                if (model != null)
                {
                    _where.Append(" and yey.gsd_dqid like ''" + StripQuotes(model.dqid) + "%''");
                }
                else
                {
                    _where.Append(" and yey.gsd_dqid like ''" + StripQuotes(jc_dq) + "%''");
                }
            }
            return _where.ToString();
        }
        #endregion

        /// <summary>
        /// 去除单引号
        /// </summary>
        private static string StripQuotes(string value)
        {
            // Every single quote is removed, not escaped, so O'Neil becomes ONeil. null is
            // returned unchanged.
            return value == null ? value : value.Replace("'", "");
        }

        /// <summary>
        /// 排序方向校验
        /// </summary>
        private static bool IsSafeSortOrder(string order)
        {
            // Only asc or desc is accepted, in any letter case; "DESC" passes and null fails.
            return string.Equals(order, "asc", StringComparison.OrdinalIgnoreCase)
                || string.Equals(order, "desc", StringComparison.OrdinalIgnoreCase);
        }

        /// <summary>
        /// 排序字段校验
        /// </summary>
        private static bool IsSafeSortName(string name)
        {
            // Null or empty fails. Only letters, digits, underscore and dot pass, so "tj.tjrq" is
            // accepted but "tjrq desc" fails on the space.
            if (string.IsNullOrEmpty(name)) return false;
            foreach (char c in name)
            {
                if (!char.IsLetterOrDigit(c) && c != '_' && c != '.') return false;
            }
            return true;
        }

    }
}
