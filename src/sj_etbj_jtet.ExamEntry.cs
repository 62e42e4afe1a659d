/*
 * Saves a child's exam record from posted form values and returns a callback string built from the
 * shared strCode, strMsg and _json fields of the partial class. After an operator permission check
 * and a child lookup, one of two paths runs. When lb is "gweza", a high-risk case and its factors
 * are built from an already saved exam record and written with an update of that record. For any
 * other lb, the exam record is created or loaded, filled field by field from requst (one layout
 * for "入园体检", another for everything else), linked to a screening record, checked by ettjSaveVal
 * and written as one SQL list. That list may also gain a new high-risk case when the saved text
 * matches listed conditions. Every step reads requst and currentOperator, and all failures are
 * reported through strMsg rather than by throwing.
 */
using System;
using System.Collections;
using System.Collections.Concurrent;
using System.Collections.Generic;
using eroStandComm;

namespace AppEtbj
{
    public partial class sj_etbj_jtet
    {

        #region 保存数据
        /// <summary>
        /// 保存数据
        /// </summary>
        public string tjsjSave()
        {
            // The whole body sits inside one try block, so any exception thrown here ends up in
            // the catch below. That covers a failed Convert on a posted value, a byte overflow, or
            // a lookup result that is dereferenced. The method still returns a callback string in
            // that case; it does not rethrow.
            try
            {
                // Nothing below runs unless AppCheckOperator returns true. When it returns false,
                // strCode and strMsg keep whatever that call wrote through its ref parameters, and
                // those values are what the final return line reports.
                if (BusinessLogic.bLoginCzy.AppCheckOperator(currentOperator, "sj_etbj_jtet_rytj", "browse", ref strCode, ref strMsg))
                {
                    // lb picks the path. The value "gweza" builds a high-risk case from an
                    // existing exam. "入园体检" fills the entry-exam layout. Every other value goes to
                    // the second layout, and that includes null and an empty string.
                    string lb = requst["lb"];
                    bool isNew = false;
                    // sjid names an existing exam record. In the "gweza" path it is required. In
                    // the save path an empty sjid means a new record is created.
                    string sjid = requst["sjid"];
                    string etid = requst["etid"];
                    // etid is checked first because both paths need the child's record. A missing
                    // etid only sets the message, and strCode stays as the permission check left
                    // it.
                    if (string.IsNullOrEmpty(etid))
                    {
                        strMsg = "数据提交失败，未指定儿童！";
                    }
                    else
                    {
                        // The child record is read under the operator's yhid. Its csrq, cxfl and
                        // lddl are copied into the exam record later, so a null result has to stop
                        // the request here.
                        DataModels.ChildRecord model = BusinessLogic.ChildInfoBusiness.GetModel(currentOperator.yhid, etid);
                        if (model == null)
                        {
                            strMsg = "数据提交失败，儿童数据错误！";
                        }
                        else
                        {
                            //填写高危
                            if (lb == "gweza")
                            {
                                // The "gweza" path never creates an exam record. It needs the sjid
                                // of one that is already saved, and it fails with a message when
                                // sjid is empty.
                                if (!string.IsNullOrEmpty(sjid))
                                { 
                                    // This path loads the exam record by yhid and sjid. That
                                    // record feeds WriteGwysModel and WriteModel, and it is then
                                    // written back through UpdateSql at the end of the list.
                                    DataModels.sj_jtet_kb_ettj tjmodel = BusinessLogic.ChildExamService.GetModel(currentOperator.yhid, sjid);
                                    if (tjmodel != null)
                                    {
                                        // sqlList collects the statements in order.
                                        // ExecuteSqlTranVal and ExecuteSqlTran both receive this
                                        // same list below.
                                        ArrayList sqlList = new ArrayList();
                                        string ver = requst["ver"];

                                        List<DataModels.CaseRecord> thzae = new List<DataModels.CaseRecord>();

                                        DataModels.HighRiskCase thgweza = new DataModels.HighRiskCase();
                                        List<DataModels.HighRiskCaseFactor> thgwezagwys = new List<DataModels.HighRiskCaseFactor>();

                                        bool saveOk = false;

                                        // WriteGwysModel fills the thgwezagwys factor list and
                                        // returns the case object. The return value may be null,
                                        // and the line below reads it that way.
                                        thgweza = WriteGwysModel(thgwezagwys, tjmodel, out saveOk);

                                        // The exam record's gwe flag follows whether a case object
                                        // came back. A null return sets it to false and any
                                        // non-null return sets it to true, whatever the case's own
                                        // fields hold.
                                        tjmodel.gwe = thgweza == null ? false : true;


                                        // WriteModel fills thzae with CaseRecord rows taken from
                                        // the exam record. Each row becomes one insert-or-update
                                        // statement in the loop below, ahead of the case
                                        // statements.
                                        WriteModel(thzae, tjmodel);

                                        for (int i = 0; i < thzae.Count; i++)
                                        {
                                            sqlList.Add(BusinessLogic.bSjetbjzae.InsertUpdateSqlForValue(thzae[i]));
                                        }

                                        // The case and its factor rows are written only when the
                                        // case object exists and carries a gwezaid. With no id,
                                        // the factors in thgwezagwys are left out as well, even if
                                        // the list is not empty.
                                        if (thgweza != null && !string.IsNullOrEmpty(thgweza.gwezaid))
                                        {
                                            sqlList.Add(BusinessLogic.bSjetbjgweza.InsertUpdateSqlForValue(thgweza));
                                            for (int i = 0; i < thgwezagwys.Count; i++)
                                            {
                                                sqlList.Add(BusinessLogic.bSjetbjgwezagwys.InsertUpdateSqlForValue(thgwezagwys[i]));
                                            }
                                        }
                                        // The exam update is always the last statement in the
                                        // list. It comes after every CaseRecord, case and factor
                                        // statement.
                                        sqlList.Add(BusinessLogic.ChildExamService.UpdateSql(tjmodel));

                                        // The list is first passed to ExecuteSqlTranVal, which may
                                        // set strMsg through its ref argument. Only when that
                                        // returns true is the same list run by ExecuteSqlTran and
                                        // the success code set. On a false result, strMsg holds
                                        // whatever ExecuteSqlTranVal wrote.
                                        if (JDBGeneral.DbHelper.ExecuteSqlTranVal(sqlList, ref strMsg))
                                        {
                                            JDBGeneral.DbHelper.ExecuteSqlTran(sqlList);
                                            strMsg = "高危专案生成成功";
                                            strCode = JGeneral.StatusCode._200;
                                        }

                                    }
                                    else
                                    {
                                        // The posted sjid matched no exam record for this yhid, so
                                        // no statements are built or run.
                                        strMsg = "高危专案提交失败，检查数据不存在";
                                    }
                                }
                                else
                                {
                                    strMsg = "高危专案建立失败，未指定对应的检查数据！";
                                }
                            }
                            else
                            {
                                // The save path also needs the child's basic record. A missing
                                // record, or one whose ja flag is set, stops the save before any
                                // exam data is read from the request.
                                DataModels.ChildBasicInfo jbmodel = BusinessLogic.ChildBasicBusiness.GetModel(currentOperator.yhid, etid);
                                if (jbmodel == null)
                                {
                                    strMsg = "数据提交失败，儿童未建档！";
                                }
                                else if (jbmodel.ja)
                                {
                                    strMsg = "数据提交失败，儿童已结案！";
                                }
                                else
                                {
                                    // isNew decides between building a fresh record and loading a
                                    // stored one. It also goes into ettjSaveVal, so the check can
                                    // treat inserts and updates differently.
                                    isNew = string.IsNullOrEmpty(sjid);
                                    // haveData stays false only when an existing sjid fails to
                                    // load. In that case the message is set and no SQL is built.
                                    bool haveData = false;
                                    ArrayList sqlList = new ArrayList();
                                    // This instance is used only for new records. When sjid is
                                    // given, it is replaced by the record loaded from storage, so
                                    // fields the form does not post keep their stored values.
                                    DataModels.sj_jtet_kb_ettj tjmodel = new DataModels.sj_jtet_kb_ettj();

                                    // This placeholder is always replaced before use, either by a
                                    // lookup result or by a new record built further down.
                                    DataModels.ScreeningRecord scmodel = new DataModels.ScreeningRecord();


                                    if (isNew)
                                    {
                                        // A new exam record gets its id from GetTableid keyed on
                                        // the operator's dwid. Its owner, unit and timestamps come
                                        // from currentOperator and the clock, not from the
                                        // request.
                                        tjmodel.sjid = JDBGeneral.JImportData.GetTableid(currentOperator.dwid);
                                        tjmodel.etid = model.etid;
                                        tjmodel.yhid = currentOperator.yhid;
                                        tjmodel.cjrq = DateTime.Now;
                                        // New records start with zt set to 0. The bjxh and
                                        // high-risk queries below filter on zt=0.
                                        tjmodel.zt = 0;
                                        tjmodel.dwid = currentOperator.dwid;
                                        tjmodel.bbh = DateTime.Now; //获取版本号
                                        tjmodel.last_modified = DateTime.Now;

                                        // A new record starts with gwe false. In the entry layout
                                        // gwe is not touched again, while the other layout
                                        // overwrites it from the request.
                                        tjmodel.gwe = false;

                                        haveData = true;
                                    }
                                    else
                                    {
                                        // The existing record is loaded and only last_modified is
                                        // refreshed here. Every other field is overwritten by the
                                        // layout below only where that layout assigns it.
                                        tjmodel = BusinessLogic.ChildExamService.GetModel(currentOperator.yhid, sjid);
                                        if (tjmodel != null)
                                        {
                                            tjmodel.last_modified = DateTime.Now;
                                            haveData = true;
                                        }
                                        else
                                        {
                                            strMsg = "数据提交失败，体检数据错误！";
                                        }
                                    }

                                    // Everything from here to the end runs only when an exam
                                    // record is in hand, whether new or loaded.
                                    if (haveData)
                                    {
                                        // dborg and scRows are set after the layout branch. Both
                                        // depend on lb and on the final sjid.
                                        string dborg;
                                        List<DataModels.ScreeningRecord> scRows;

                                        // Only the exact string "入园体检" picks the entry layout. Any
                                        // other lb reaching this point fills the second layout and
                                        // stores tjlb as "在园体检".
                                        if (lb == "入园体检")
                                        {
                                            #region 评价  入园体检
                                                // tjlb and xq are fixed by the branch rather than
                                                // posted. tjlb is later copied into the screening
                                                // record's sjmc and into the high-risk case's ly.
                                                tjmodel.tjlb = "入园体检";

                                                tjmodel.xq = "上学期";

                                                // An empty tjrq stores the null-date default. The
                                                // age fields below are computed from that default
                                                // too, so their result depends on how getYears and
                                                // getTotalMonths handle it.
                                                if (!string.IsNullOrEmpty(requst["tjrq"]))
                                                {
                                                    tjmodel.tjrq = JGeneral.JString.GMTToLocal(requst["tjrq"]);
                                                }
                                                else
                                                    tjmodel.tjrq = eroStandComm.DefaultValue.DefaultValueForNullDate;

                                                // bxhj is true only when the posted value is exactly
                                                // "是". Any other text, or a missing key, gives
                                                // false.
                                                tjmodel.bxhj = requst["bxhj"] == "是" ? true : false;
                                                tjmodel.nf = requst["nf"];
                                                tjmodel.jj = requst["jj"];
                                                tjmodel.yeyid = requst["yeyid"];
                                                // bj becomes true whenever the key is present in the
                                                // request, even with an empty value. The other
                                                // layout requires a non-empty value instead.
                                                tjmodel.bj = requst["bj"] == null ? false : true;

                                                // The kindergarten name and region fields are filled
                                                // from yeyid. An empty yeyid clears all five fields.
                                                if (!string.IsNullOrEmpty(tjmodel.yeyid))
                                                {
                                                    DataModels.sj_jtet_yey yeymodel = BusinessLogic.bSjjtetyey.GetModel(currentOperator.yhid, tjmodel.yeyid);
                                                    // When yeyid is given but matches no record, none of
                                                    // the five fields is assigned. A new record keeps
                                                    // its defaults, and a loaded record keeps its stored
                                                    // values.
                                                    if (yeymodel != null)
                                                    {
                                                        tjmodel.yeymc = yeymodel.mc;
                                                        tjmodel.yey_dqid = yeymodel.gsd_dqid;
                                                        // The region is read from the kindergarten's own
                                                        // gsd_dqid. When it is found, its xian, xiang and
                                                        // cun are copied, and the posted address fields are
                                                        // ignored.
                                                        DataModels.AdminRegion dqmodel = BusinessLogic.RegionBusiness.GetModel(currentOperator.yhid, yeymodel.gsd_dqid);
                                                        if (dqmodel != null)
                                                        {
                                                            tjmodel.yey_xian = dqmodel.xian;
                                                            tjmodel.yey_xiang = dqmodel.xiang;
                                                            tjmodel.yey_cun = dqmodel.cun;
                                                        }
                                                        else
                                                        {
                                                            // When the region lookup fails, the address parts
                                                            // are taken from the posted xian, xiang and cun.
                                                            // Both arms of this test assign the same three
                                                            // fields.
                                                            if (lb == "入园体检")
                                                            {
                                                                tjmodel.yey_xian = requst["xian"];
                                                                tjmodel.yey_xiang = requst["xiang"];
                                                                tjmodel.yey_cun = requst["cun"];
                                                            }
                                                            else
                                                            {
                                                                tjmodel.yey_xian = requst["xian"];
                                                                tjmodel.yey_xiang = requst["xiang"];
                                                                tjmodel.yey_cun = requst["cun"];
                                                            }
                                                        }
                                                    }
                                                }
                                                else
                                                {
                                                    tjmodel.yeymc = string.Empty;
                                                    tjmodel.yey_dqid = string.Empty;
                                                    tjmodel.yey_xian = string.Empty;
                                                    tjmodel.yey_xiang = string.Empty;
                                                    tjmodel.yey_cun = string.Empty;
                                                }

                                                tjmodel.xm = requst["xm"];
                                                tjmodel.xb = requst["xb"];
                                                if (!string.IsNullOrEmpty(requst["csrq"]))
                                                {
                                                    tjmodel.csrq = JGeneral.JString.GMTToLocal(requst["csrq"]);
                                                }
                                                else
                                                    tjmodel.csrq = eroStandComm.DefaultValue.DefaultValueForNullDate;


                                                // cxfl and lddl come from the stored child record,
                                                // not from the request, so a form cannot change
                                                // them.
                                                tjmodel.cxfl = model.cxfl;

                                                tjmodel.lddl = model.lddl;

                                                // Age is taken from the stored child's csrq, not the
                                                // posted csrq assigned above, measured up to tjrq.
                                                // Convert.ToByte throws on values above 255 or below
                                                // 0, and the catch block turns that into the
                                                // returned message. For example, a birth date two
                                                // years and three months before tjrq should give nl
                                                // 2 and yl 27, if getYears and getTotalMonths count
                                                // whole years and months.
                                                tjmodel.nl = Convert.ToByte(BusinessLogic.ChildBasicBusiness.getYears(model.csrq, tjmodel.tjrq));
                                                tjmodel.yl = Convert.ToByte(BusinessLogic.ChildBasicBusiness.getTotalMonths(model.csrq, tjmodel.tjrq));
                                                tjmodel.sznl = BusinessLogic.ChildBasicBusiness.SZNL(model.csrq, tjmodel.tjrq);

                                                tjmodel.jws = requst["jws"];
                                                tjmodel.gms = requst["gms"];


                                                // tz is overwritten only when a value is posted.
                                                // When the field is absent, a loaded record keeps
                                                // its stored weight. Text that is not a decimal
                                                // throws and ends the request through the catch.
                                                if (!string.IsNullOrEmpty(requst["tz"]))
                                                    tjmodel.tz = Convert.ToDecimal(requst["tz"]);
                                                tjmodel.tz_lcpj1 = requst["tz_lcpj1"];
                                                tjmodel.tz_lcpj2 = requst["tz_lcpj2"];
                                                tjmodel.tz_lcpj6 = requst["tz_lcpj6"];

                                                // sc follows the same rule as tz. It is assigned
                                                // only when posted, and a non-numeric value throws.
                                                if (!string.IsNullOrEmpty(requst["sc"]))
                                                    tjmodel.sc = Convert.ToDecimal(requst["sc"]);
                                                tjmodel.sc_lcpj1 = requst["sc_lcpj1"];
                                                tjmodel.sc_lcpj2 = requst["sc_lcpj2"];
                                                tjmodel.sc_lcpj6 = requst["sc_lcpj6"];

                                                tjmodel.sgtz_lcpj1 = requst["sgtz_lcpj1"];
                                                tjmodel.sgtz_lcpj2 = requst["sgtz_lcpj2"];
                                                tjmodel.sgtz_lcpj6 = requst["sgtz_lcpj6"];

                                                tjmodel.tgfypj = requst["tgfypj"];

                                                tjmodel.pf = requst["pf"];
                                                tjmodel.pf_yc = requst["pf_yc"];
                                                tjmodel.wg_yan_zuo = requst["wg_yan_zuo"];
                                                tjmodel.wg_yan_you = requst["wg_yan_you"];

                                                // Each eye's value is optional and is parsed as a
                                                // decimal when present. An absent value leaves the
                                                // previous figure on a loaded record.
                                                if (!string.IsNullOrEmpty(requst["wg_yan_sl_zuo"]))
                                                    tjmodel.wg_yan_sl_zuo = Convert.ToDecimal(requst["wg_yan_sl_zuo"]);

                                                if (!string.IsNullOrEmpty(requst["wg_yan_sl_you"]))
                                                    tjmodel.wg_yan_sl_you = Convert.ToDecimal(requst["wg_yan_sl_you"]);

                                                tjmodel.wg_er_zuo = requst["wg_er_zuo"];
                                                tjmodel.wg_er_you = requst["wg_er_you"];

                                                // wg_kq_ys and qc are parsed as bytes. A posted
                                                // number outside 0 to 255 throws an overflow
                                                // exception, which the outer catch reports.
                                                if (!string.IsNullOrEmpty(requst["wg_kq_ys"]))
                                                    tjmodel.wg_kq_ys = Convert.ToByte(requst["wg_kq_ys"]);
                                                if (!string.IsNullOrEmpty(requst["qc"]))
                                                    tjmodel.qc = Convert.ToByte(requst["qc"]);
                                                tjmodel.nk_tl = requst["nk_tl"];
                                                tjmodel.nk_xk = requst["nk_xk"];
                                                tjmodel.jzsz = requst["jzsz"];
                                                tjmodel.wg_yanbtt = requst["wg_yanbtt"];
                                                tjmodel.nk_xf = requst["nk_xf"];
                                                tjmodel.nk_gp = requst["nk_gp"];
                                                tjmodel.wszq = requst["wszq"];
                                                tjmodel.glb_tz = requst["glb_tz"];
                                                // jb_pd is built from up to eight posted fields in a
                                                // fixed order. Each non-empty value is followed by a
                                                // comma. For example, yb "x", glb "y" and every
                                                // other field empty give "x,y,".
                                                string jb_pd = string.Empty;
                                                if (!string.IsNullOrEmpty(requst["yb"]))
                                                    jb_pd += requst["yb"] + ",";
                                                if (!string.IsNullOrEmpty(requst["xhd"]))
                                                    jb_pd += requst["xhd"] + ",";
                                                if (!string.IsNullOrEmpty(requst["glb"]))
                                                    jb_pd += requst["glb"] + ",";
                                                if (!string.IsNullOrEmpty(requst["hxd"]))
                                                    jb_pd += requst["hxd"] + ",";
                                                if (!string.IsNullOrEmpty(requst["fp"]))
                                                    jb_pd += requst["fp"] + ",";
                                                if (!string.IsNullOrEmpty(requst["px"]))
                                                    jb_pd += requst["px"] + ",";
                                                if (!string.IsNullOrEmpty(requst["yybl"]))
                                                    jb_pd += requst["yybl"] + ",";

                                                // Only the entry layout appends jb_jx to jb_pd. The
                                                // other layout stops after yybl.
                                                if (!string.IsNullOrEmpty(requst["jb_jx"]))
                                                    jb_pd += requst["jb_jx"] + ",";

                                                tjmodel.jb_pd = jb_pd;

                                                tjmodel.jb_qt_mx = requst["jb_qt_mx"];
                                                // jb_qt is derived rather than posted. It is true
                                                // exactly when jb_qt_mx has text.
                                                if (!string.IsNullOrEmpty(requst["jb_qt_mx"])) //是否存在其他的情况
                                                {
                                                    tjmodel.jb_qt = true;
                                                }
                                                else
                                                { tjmodel.jb_qt = false; }
                                                // jbsj joins jb_xz, jb_pd and jb_qt_mx with no
                                                // separator. jb_xz is never assigned in this method,
                                                // so it holds whatever the record already had, and a
                                                // null part adds nothing. For example, jb_xz null,
                                                // jb_pd "x," and jb_qt_mx "y" give "x,y". The gwys
                                                // checks after the save search this text.
                                                tjmodel.jbsj = tjmodel.jb_xz + tjmodel.jb_pd + tjmodel.jb_qt_mx;
                                                tjmodel.qd_pd = requst["qd_pd"];
                                                tjmodel.qd_qt_mx = requst["qd_qt_mx"];
                                                if (!string.IsNullOrEmpty(requst["qd_qt_mx"])) //是否存在其他的情况
                                                {
                                                    tjmodel.qd_qt = true;
                                                }
                                                else
                                                { tjmodel.qd_qt = false; }
                                                // qdsj uses a different order from jbsj: qd_pd comes
                                                // first, then qd_xz, then qd_qt_mx. qd_xz is also
                                                // never assigned here.
                                                tjmodel.qdsj = tjmodel.qd_pd + tjmodel.qd_xz + tjmodel.qd_qt_mx;
                                                // In the entry layout, an absent xss resets the
                                                // field to the int default. The other layout leaves
                                                // the old value in place instead.
                                                if (!string.IsNullOrEmpty(requst["xss"]))
                                                    tjmodel.xss = Convert.ToInt32(requst["xss"]);
                                                else tjmodel.xss = DefaultValue.DefaultValueForInt;
                                                tjmodel.xss_pj = requst["xss_pj"];
                                                //辅助检查 fzjc
                                                if (!string.IsNullOrEmpty(requst["fzjc_basajszym"]))
                                                    tjmodel.fzjc_basajszym = Convert.ToDecimal(requst["fzjc_basajszym"]);
                                                else tjmodel.fzjc_basajszym = DefaultValue.DefaultValueForDecimal;
                                                tjmodel.fzjc_basajszym_pj = requst["fzjc_basajszym_pj"];
                                                if (!string.IsNullOrEmpty(requst["fzjc_xcg_hxbjs"]))
                                                    tjmodel.fzjc_xcg_hxbjs = Convert.ToDecimal(requst["fzjc_xcg_hxbjs"]);
                                                else tjmodel.fzjc_xcg_hxbjs = DefaultValue.DefaultValueForDecimal;
                                                tjmodel.fzjc_xcg_hxbjs_pj = requst["fzjc_xcg_hxbjs_pj"];
                                                if (!string.IsNullOrEmpty(requst["fzjc_xcg_hxbyj"]))
                                                    tjmodel.fzjc_xcg_hxbyj = Convert.ToDecimal(requst["fzjc_xcg_hxbyj"]);
                                                else tjmodel.fzjc_xcg_hxbyj = DefaultValue.DefaultValueForDecimal;
                                                tjmodel.fzjc_xcg_hxbyj_pj = requst["fzjc_xcg_hxbyj_pj"];
                                                if (!string.IsNullOrEmpty(requst["xqcdz"]))
                                                    tjmodel.xqcdz = Convert.ToDecimal(requst["xqcdz"]);
                                                else tjmodel.xqcdz = DefaultValue.DefaultValueForDecimal;
                                                //化验检查-其他
                                                tjmodel.hyjc_qt_mx = requst["hyjc_qt_mx"];
                                                // hyjc_qt is derived from hyjc_qt_mx having text,
                                                // the same way as jb_qt and qd_qt.
                                                if (!string.IsNullOrEmpty(tjmodel.hyjc_qt_mx))
                                                {
                                                    tjmodel.hyjc_qt = true;
                                                }
                                                else
                                                {
                                                    tjmodel.hyjc_qt = false;
                                                }
                                                tjmodel.xqcdz_pj = requst["xqcdz_pj"];
                                                if (!string.IsNullOrEmpty(requst["tong"]))
                                                    tjmodel.tong = Convert.ToDecimal(requst["tong"]);
                                                else tjmodel.tong = DefaultValue.DefaultValueForDecimal;
                                                tjmodel.tong_pj = requst["tong_pj"];
                                                if (!string.IsNullOrEmpty(requst["xing"]))
                                                    tjmodel.xing = Convert.ToDecimal(requst["xing"]);
                                                else tjmodel.xing = DefaultValue.DefaultValueForDecimal;
                                                tjmodel.xing_pj = requst["xing_pj"];
                                                if (!string.IsNullOrEmpty(requst["gai"]))
                                                    tjmodel.gai = Convert.ToDecimal(requst["gai"]);
                                                else tjmodel.gai = DefaultValue.DefaultValueForDecimal;
                                                tjmodel.gai_pj = requst["gai_pj"];
                                                if (!string.IsNullOrEmpty(requst["mei"]))
                                                    tjmodel.mei = Convert.ToDecimal(requst["mei"]);
                                                else tjmodel.mei = DefaultValue.DefaultValueForDecimal;
                                                tjmodel.mei_pj = requst["mei_pj"];
                                                if (!string.IsNullOrEmpty(requst["tie"]))
                                                    tjmodel.tie = Convert.ToDecimal(requst["tie"]);
                                                else tjmodel.tie = DefaultValue.DefaultValueForDecimal;
                                                tjmodel.tie_pj = requst["tie_pj"];
                                                tjmodel.ygbmky = requst["ygbmky"];
                                                tjmodel.ygbmky_pj = requst["ygbmky_pj"];
                                                tjmodel.ygbmkt = requst["ygbmkt"];
                                                tjmodel.ygbmkt_pj = requst["ygbmkt_pj"];

                                                tjmodel.hb_qt_mx = requst["hb_qt_mx"];
                                                tjmodel.jcjg = requst["jcjg"];
                                                tjmodel.ysjl = requst["ysjl"];
                                                // jcdwid and jcdwmc are set only when the posted id
                                                // passes IsNumberic. Otherwise both keep their
                                                // previous values, and the unit name comes from the
                                                // bDmxtgldwdm record rather than from the form.
                                                if (!string.IsNullOrEmpty(requst["jcdwid"]) && IsNumberic(requst["jcdwid"]))
                                                {
                                                    tjmodel.jcdwid = requst["jcdwid"];
                                                    tjmodel.jcdwmc = BusinessLogic.bDmxtgldwdm.GetModel(currentOperator.yhid, requst["jcdwid"]).mc;
                                                }
                                                // A numeric jcys_zj is treated as a personnel id and
                                                // replaced by that person's xm. Any non-numeric
                                                // text, including an empty value, is stored as
                                                // posted.
                                                if (!string.IsNullOrEmpty(requst["jcys_zj"]) && IsNumberic(requst["jcys_zj"]))
                                                {
                                                    tjmodel.jcys_zj = BusinessLogic.UnitPersonnelBll.GetModel(currentOperator.yhid, requst["jcys_zj"]).xm;
                                                }
                                                else
                                                {
                                                    tjmodel.jcys_zj = requst["jcys_zj"];
                                                }

                                                // bjzd is the only free-text field in this layout
                                                // passed through ReplaceAll before storage. The
                                                // outer catch uses the same helper on exception
                                                // messages.
                                                tjmodel.bjzd = JGeneral.JString.ReplaceAll(requst["bjzd"]);
                                                // An empty yyrq stores the null-date default, as
                                                // with tjrq and csrq.
                                                if (!string.IsNullOrEmpty(requst["yyrq"]))
                                                {
                                                    tjmodel.yyrq = JGeneral.JString.GMTToLocal(requst["yyrq"]);
                                                }
                                                else
                                                    tjmodel.yyrq = eroStandComm.DefaultValue.DefaultValueForNullDate;
                                                tjmodel.xinqi = requst["xinqi"];
                                                tjmodel.nk_fb = requst["nk_fb"];
                                                tjmodel.wg_er_tlsc = requst["wg_er_tlsc"];


                                                // hb_w is set from key presence, like bj. This
                                                // layout can turn it off, while the other layout
                                                // only ever sets it to true.
                                                tjmodel.hb_w = requst["hb_w"] == null ? false : true;
                                                // Each count field is parsed as a byte, and its flag
                                                // follows from it. For example, "0" gives hb_fy
                                                // false and "3" gives true. When the count is not
                                                // posted, both the count and its flag keep their
                                                // previous values.
                                                if (!string.IsNullOrEmpty(requst["hb_fy_cs"]))
                                                {
                                                    tjmodel.hb_fy_cs = Convert.ToByte(requst["hb_fy_cs"]);
                                                    tjmodel.hb_fy = tjmodel.hb_fy_cs > 0;
                                                }
                                                if (!string.IsNullOrEmpty(requst["hb_fx_cs"]))
                                                {
                                                    tjmodel.hb_fx_cs = Convert.ToByte(requst["hb_fx_cs"]);
                                                    tjmodel.hb_fx = tjmodel.hb_fx_cs > 0;
                                                }
                                                if (!string.IsNullOrEmpty(requst["hb_ws_cs"]))
                                                {
                                                    tjmodel.hb_ws_cs = Convert.ToByte(requst["hb_ws_cs"]);
                                                    tjmodel.hb_ws = tjmodel.hb_ws_cs > 0;
                                                }

                                                tjmodel.hb_qt_mx = requst["hb_qt_mx"];
                                                // hb_qt is true exactly when hb_qt_mx has text.
                                                // hb_qt_mx is reassigned with the same posted value
                                                // just above.
                                                tjmodel.hb_qt = string.IsNullOrEmpty(tjmodel.hb_qt_mx) ? false : true;
                                                tjmodel.fypg = requst["fypg"];
                                                tjmodel.fypg_mx = requst["fypg_mx"];
                                                tjmodel.zz = requst["zz"];
                                                tjmodel.zz_yy = requst["zz_yy"];
                                                tjmodel.zz_jgks = requst["zz_jgks"];
                                                tjmodel.zdlr = requst["zdlr"];
                                            #endregion
                                        }
                                        else
                                        {
                                            #region 评价 在园体检
                                                // This branch stores tjlb as "在园体检" for every lb
                                                // other than "入园体检", and xq is fixed as in the entry
                                                // layout.
                                                tjmodel.tjlb = "在园体检";
                                                tjmodel.xq = "上学期";

                                                if (!string.IsNullOrEmpty(requst["tjrq"]))
                                                {
                                                    tjmodel.tjrq = JGeneral.JString.GMTToLocal(requst["tjrq"]);
                                                }
                                                else
                                                    tjmodel.tjrq = eroStandComm.DefaultValue.DefaultValueForNullDate;
                                                tjmodel.bxhj = requst["bxhj"] == "是" ? true : false;
                                                tjmodel.nf = requst["nf"];
                                                tjmodel.jj = requst["jj"];
                                                tjmodel.yeyid = requst["yeyid"];

                                                // Unlike the entry layout, a failed region lookup
                                                // here leaves xian, xiang and cun unassigned.
                                                // Nothing falls back to the posted address fields.
                                                if (!string.IsNullOrEmpty(tjmodel.yeyid))
                                                {
                                                    DataModels.sj_jtet_yey yeymodel = BusinessLogic.bSjjtetyey.GetModel(currentOperator.yhid, tjmodel.yeyid);
                                                    if (yeymodel != null)
                                                    {
                                                        tjmodel.yeymc = yeymodel.mc;
                                                        tjmodel.yey_dqid = yeymodel.gsd_dqid;
                                                        DataModels.AdminRegion dqmodel = BusinessLogic.RegionBusiness.GetModel(currentOperator.yhid, yeymodel.gsd_dqid);
                                                        if (dqmodel != null)
                                                        {
                                                            tjmodel.yey_xian = dqmodel.xian;
                                                            tjmodel.yey_xiang = dqmodel.xiang;
                                                            tjmodel.yey_cun = dqmodel.cun;
                                                        }
                                                    }
                                                }
                                                else
                                                {
                                                    tjmodel.yeymc = string.Empty;
                                                    tjmodel.yey_dqid = string.Empty;
                                                    tjmodel.yey_xian = string.Empty;
                                                    tjmodel.yey_xiang = string.Empty;
                                                    tjmodel.yey_cun = string.Empty;
                                                }

                                                // bj is only ever set to true here. A loaded record
                                                // that already has bj set keeps it even when the
                                                // field is not posted.
                                                if (!string.IsNullOrEmpty(requst["bj"]))
                                                {
                                                    tjmodel.bj = true;
                                                }
                                                tjmodel.bjlx = requst["bjlx"];
                                                tjmodel.bjmc = requst["bjmc"];
                                                // The class is looked up by its id (posted in bjmc),
                                                // year and season (nf, jj). When no class matches, the
                                                // class fields and sequence number are not updated.
                                                DataModels.sj_jtet_bj bjmodel = BusinessLogic.bSjjtetbj.GetModel(currentOperator.yhid, requst["bjmc"], tjmodel.nf, tjmodel.jj);
                                                if (bjmodel != null)
                                                {
                                                    tjmodel.bjlb = bjmodel.lb;
                                                    tjmodel.bjbm = bjmodel.bh;
                                                    tjmodel.bjid = bjmodel.bjid;
                                                    tjmodel.bjmc = bjmodel.mc;
                                                    // The next bjxh is the numeric maximum over live
                                                    // rows in the same bjid, with single quotes doubled
                                                    // so the id stays inside the SQL literal. The query
                                                    // does not exclude the current sjid, so re-saving a
                                                    // stored record in this class counts its own number.
                                                    // It then receives the next one.
                                                    object objMax = JDBGeneral.DbHelper.GetSingle("select max(cast(bjxh as int)) from " + JDBGeneral.DbHelper._ET + ".dbo.sj_jtet_kb_ettj where zt=0 and bjid='" + (tjmodel.bjid ?? string.Empty).Replace("'", "''") + "'");


                                                    if (objMax != null)
                                                    {
                                                        // Takes the numeric maximum plus one, padded to two
                                                        // digits. A maximum of 7 gives "08", and the very
                                                        // first entry gets "01".
                                                        tjmodel.bjxh = (Convert.ToInt32(objMax) + 1).ToString("00");
                                                    }
                                                    else
                                                    {
                                                        tjmodel.bjxh = "01";
                                                    }
                                                }

                                                tjmodel.xm = requst["xm"];
                                                tjmodel.xb = requst["xb"];
                                                if (!string.IsNullOrEmpty(requst["csrq"]))
                                                {
                                                    tjmodel.csrq = JGeneral.JString.GMTToLocal(requst["csrq"]);
                                                }
                                                else
                                                    tjmodel.csrq = eroStandComm.DefaultValue.DefaultValueForNullDate;

                                                // As in the entry layout, cxfl and lddl come from
                                                // the stored child record rather than from the
                                                // request.
                                                tjmodel.cxfl = model.cxfl;
                                                tjmodel.lddl = model.lddl;

                                                // Age is again computed from the stored child's
                                                // csrq. A value outside the byte range throws, and
                                                // the catch reports it.
                                                tjmodel.nl = Convert.ToByte(BusinessLogic.ChildBasicBusiness.getYears(model.csrq, tjmodel.tjrq));
                                                tjmodel.yl = Convert.ToByte(BusinessLogic.ChildBasicBusiness.getTotalMonths(model.csrq, tjmodel.tjrq));
                                                tjmodel.sznl = BusinessLogic.ChildBasicBusiness.SZNL(model.csrq, tjmodel.tjrq);

                                                // tz and sc are optional here as well, and each is
                                                // parsed only when present.
                                                if (!string.IsNullOrEmpty(requst["tz"]))
                                                    tjmodel.tz = Convert.ToDecimal(requst["tz"]);
                                                tjmodel.tz_lcpj1 = requst["tz_lcpj1"];
                                                tjmodel.tz_lcpj2 = requst["tz_lcpj2"];
                                                tjmodel.tz_lcpj6 = requst["tz_lcpj6"];
                                                if (!string.IsNullOrEmpty(requst["sc"]))
                                                    tjmodel.sc = Convert.ToDecimal(requst["sc"]);
                                                tjmodel.sc_lcpj1 = requst["sc_lcpj1"];
                                                tjmodel.sc_lcpj2 = requst["sc_lcpj2"];
                                                tjmodel.sc_lcpj6 = requst["sc_lcpj6"];

                                                tjmodel.sgtz_lcpj1 = requst["sgtz_lcpj1"];
                                                tjmodel.sgtz_lcpj2 = requst["sgtz_lcpj2"];
                                                tjmodel.sgtz_lcpj6 = requst["sgtz_lcpj6"];

                                                tjmodel.tgfypj = requst["tgfypj"];
                                                // ms, jbbk, wg_yan_ywg, wg_er_ewg, wg_bi, bt and
                                                // their detail fields are filled only in this
                                                // layout. The entry layout does not assign them.
                                                tjmodel.ms = requst["ms"];
                                                tjmodel.ms_qt = requst["ms_qt"];

                                                tjmodel.pf = requst["pf"];
                                                tjmodel.pf_yc = requst["pf_yc"];
                                                tjmodel.jbbk = requst["jbbk"];
                                                tjmodel.jbbk_mx = requst["jbbk_mx"];

                                                tjmodel.wg_yan_ywg = requst["wg_yan_ywg"];

                                                tjmodel.wg_er_ewg = requst["wg_er_ewg"];
                                                tjmodel.wg_yan_slsc = requst["wg_yan_slsc"];
                                                tjmodel.wg_er_tlsc = requst["wg_er_tlsc"];

                                                // Eye values are parsed as decimals only when
                                                // posted, the same as in the entry layout.
                                                if (!string.IsNullOrEmpty(requst["wg_yan_sl_zuo"]))
                                                    tjmodel.wg_yan_sl_zuo = Convert.ToDecimal(requst["wg_yan_sl_zuo"]);

                                                if (!string.IsNullOrEmpty(requst["wg_yan_sl_you"]))
                                                    tjmodel.wg_yan_sl_you = Convert.ToDecimal(requst["wg_yan_sl_you"]);


                                                tjmodel.wg_bi = requst["wg_bi"];
                                                tjmodel.wg_bi_yc = requst["wg_bi_yc"];
                                                tjmodel.wg_yanbtt = requst["wg_yanbtt"];
                                                // Byte parsing of wg_kq_ys and qc throws on text
                                                // that is not a number between 0 and 255.
                                                if (!string.IsNullOrEmpty(requst["wg_kq_ys"]))
                                                    tjmodel.wg_kq_ys = Convert.ToByte(requst["wg_kq_ys"]);
                                                if (!string.IsNullOrEmpty(requst["qc"]))
                                                    tjmodel.qc = Convert.ToByte(requst["qc"]);

                                                tjmodel.nk_xing = requst["nk_xing"];
                                                tjmodel.nk_fei = requst["nk_fei"];
                                                tjmodel.nk_fb = requst["nk_fb"];
                                                tjmodel.nk_fb_yc = requst["nk_fb_yc"];

                                                tjmodel.jzsz = requst["jzsz"];

                                                tjmodel.jzsz_yc = requst["jzsz_yc"];
                                                tjmodel.bt = requst["bt"];
                                                tjmodel.bt_yc = requst["bt_yc"];

                                                tjmodel.wszq = requst["wszq"];

                                                if (!string.IsNullOrEmpty(requst["yyrq"]))
                                                {
                                                    tjmodel.yyrq = JGeneral.JString.GMTToLocal(requst["yyrq"]);
                                                }
                                                else
                                                    tjmodel.yyrq = eroStandComm.DefaultValue.DefaultValueForNullDate;
                                                tjmodel.xinqi = requst["xinqi"];

                                                tjmodel.glb_tz = requst["glb_tz"];

                                                // This jb_pd omits jb_jx, so the same posted fields
                                                // can give a shorter list than in the entry layout.
                                                // For example, yb "x" and jb_jx "z" give "x," here
                                                // but "x,z," there.
                                                string jb_pd = string.Empty;
                                                if (!string.IsNullOrEmpty(requst["yb"]))
                                                    jb_pd += requst["yb"] + ",";
                                                if (!string.IsNullOrEmpty(requst["xhd"]))
                                                    jb_pd += requst["xhd"] + ",";
                                                if (!string.IsNullOrEmpty(requst["glb"]))
                                                    jb_pd += requst["glb"] + ",";
                                                if (!string.IsNullOrEmpty(requst["hxd"]))
                                                    jb_pd += requst["hxd"] + ",";
                                                if (!string.IsNullOrEmpty(requst["fp"]))
                                                    jb_pd += requst["fp"] + ",";
                                                if (!string.IsNullOrEmpty(requst["px"]))
                                                    jb_pd += requst["px"] + ",";
                                                if (!string.IsNullOrEmpty(requst["yybl"]))
                                                    jb_pd += requst["yybl"] + ",";
                                                tjmodel.jb_pd = jb_pd;

                                                // Only jb_qt_mx is copied here. jb_qt is not derived
                                                // from it in this layout, so the flag keeps its
                                                // previous value.
                                                tjmodel.jb_qt_mx = requst["jb_qt_mx"];

                                                // jbsj is joined the same way as in the entry
                                                // layout, with jb_xz first and no separator between
                                                // the parts.
                                                tjmodel.jbsj = tjmodel.jb_xz + tjmodel.jb_pd + tjmodel.jb_qt_mx;

                                                tjmodel.qd_pd = requst["qd_pd"];

                                                // As with jb_qt, qd_qt is not recomputed in this
                                                // layout. Only the detail text and qdsj change.
                                                tjmodel.qd_qt_mx = requst["qd_qt_mx"];
                                                tjmodel.qdsj = tjmodel.qd_pd + tjmodel.qd_xz + tjmodel.qd_qt_mx;
                                                // Unlike the entry layout, an absent xss and absent
                                                // lab values here keep their previous stored values
                                                // instead of resetting to defaults.
                                                if (!string.IsNullOrEmpty(requst["xss"]))
                                                    tjmodel.xss = Convert.ToInt32(requst["xss"]);
                                                tjmodel.xss_pj = requst["xss_pj"];
                                                if (!string.IsNullOrEmpty(requst["fzjc_xcg_hxbjs"]))
                                                    tjmodel.fzjc_xcg_hxbjs = Convert.ToDecimal(requst["fzjc_xcg_hxbjs"]);
                                                tjmodel.fzjc_xcg_hxbjs_pj = requst["fzjc_xcg_hxbjs_pj"];
                                                if (!string.IsNullOrEmpty(requst["fzjc_xcg_hxbyj"]))
                                                    tjmodel.fzjc_xcg_hxbyj = Convert.ToDecimal(requst["fzjc_xcg_hxbyj"]);
                                                tjmodel.fzjc_xcg_hxbyj_pj = requst["fzjc_xcg_hxbyj_pj"];
                                                if (!string.IsNullOrEmpty(requst["fzjc_basajszym"]))
                                                    tjmodel.fzjc_basajszym = Convert.ToDecimal(requst["fzjc_basajszym"]);
                                                tjmodel.fzjc_basajszym_pj = requst["fzjc_basajszym_pj"];
                                                if (!string.IsNullOrEmpty(requst["xqcdz"]))
                                                    tjmodel.xqcdz = Convert.ToDecimal(requst["xqcdz"]);
                                                tjmodel.xqcdz_pj = requst["xqcdz_pj"];
                                                if (!string.IsNullOrEmpty(requst["tong"]))
                                                    tjmodel.tong = Convert.ToDecimal(requst["tong"]);
                                                tjmodel.tong_pj = requst["tong_pj"];
                                                if (!string.IsNullOrEmpty(requst["xing"]))
                                                    tjmodel.xing = Convert.ToDecimal(requst["xing"]);
                                                tjmodel.xing_pj = requst["xing_pj"];
                                                if (!string.IsNullOrEmpty(requst["gai"]))
                                                    tjmodel.gai = Convert.ToDecimal(requst["gai"]);
                                                tjmodel.gai_pj = requst["gai_pj"];
                                                if (!string.IsNullOrEmpty(requst["mei"]))
                                                    tjmodel.mei = Convert.ToDecimal(requst["mei"]);
                                                tjmodel.mei_pj = requst["mei_pj"];
                                                if (!string.IsNullOrEmpty(requst["tie"]))
                                                    tjmodel.tie = Convert.ToDecimal(requst["tie"]);
                                                tjmodel.tie_pj = requst["tie_pj"];
                                                tjmodel.ygbmky = requst["ygbmky"];
                                                tjmodel.ygbmky_pj = requst["ygbmky_pj"];
                                                tjmodel.ygbmkt = requst["ygbmkt"];
                                                tjmodel.ygbmkt_pj = requst["ygbmkt_pj"];

                                                tjmodel.hb_qt_mx = requst["hb_qt_mx"];

                                                // An empty hwhd resets to the decimal default. A
                                                // posted value is parsed as a byte.
                                                if (!string.IsNullOrEmpty(requst["hwhd"]))
                                                {
                                                    tjmodel.hwhd = Convert.ToByte(requst["hwhd"]);
                                                }
                                                else
                                                    tjmodel.hwhd = DefaultValue.DefaultValueForDecimal;
                                                // In this layout gwe is set from key presence in the
                                                // request, and a form that omits the key clears it.
                                                // The high-risk checks after the save do not read
                                                // this flag.
                                                tjmodel.gwe = requst["gwe"] == null ? false : true;

                                                // gwe_lasj is parsed from the posted text, or set to
                                                // the null-date default when empty.
                                                tjmodel.gwe_laczy = requst["gwe_laczy"];
                                                if (!string.IsNullOrEmpty(requst["gwe_lasj"]))
                                                {
                                                    tjmodel.gwe_lasj = JGeneral.JString.GMTToLocal(requst["gwe_lasj"]);
                                                }
                                                else
                                                    tjmodel.gwe_lasj = eroStandComm.DefaultValue.DefaultValueForNullDate;

                                                tjmodel.jcjg = requst["jcjg"];
                                                tjmodel.ysjl = requst["ysjl"];
                                                // The unit id and name follow the same numeric test
                                                // as in the entry layout.
                                                if (!string.IsNullOrEmpty(requst["jcdwid"]) && IsNumberic(requst["jcdwid"]))
                                                {
                                                    tjmodel.jcdwid = requst["jcdwid"];
                                                    tjmodel.jcdwmc = BusinessLogic.bDmxtgldwdm.GetModel(currentOperator.yhid, requst["jcdwid"]).mc;
                                                }
                                                // A numeric jcys_zj that matches no person leaves
                                                // the field unchanged. In the entry layout that case
                                                // dereferences the lookup result directly.
                                                if (!string.IsNullOrEmpty(requst["jcys_zj"]) && IsNumberic(requst["jcys_zj"]))
                                                {
                                                    if (BusinessLogic.UnitPersonnelBll.GetModel(currentOperator.yhid, requst["jcys_zj"]) != null)
                                                        tjmodel.jcys_zj = BusinessLogic.UnitPersonnelBll.GetModel(currentOperator.yhid, requst["jcys_zj"]).xm;
                                                }
                                                else
                                                {
                                                    tjmodel.jcys_zj = requst["jcys_zj"];
                                                }
                                                // lrr is resolved like jcys_zj. A numeric id becomes
                                                // the person's xm when found, and other text is
                                                // stored as posted.
                                                if (!string.IsNullOrEmpty(requst["lrr"]) && IsNumberic(requst["lrr"]))
                                                {
                                                    if (BusinessLogic.UnitPersonnelBll.GetModel(currentOperator.yhid, requst["lrr"]) != null)
                                                        tjmodel.lrr = BusinessLogic.UnitPersonnelBll.GetModel(currentOperator.yhid, requst["lrr"]).xm;
                                                }
                                                else
                                                {
                                                    tjmodel.lrr = requst["lrr"];
                                                }

                                                // bjzd goes through ReplaceAll in this layout too.
                                                tjmodel.bjzd = JGeneral.JString.ReplaceAll(requst["bjzd"]);
                                                tjmodel.nk_xk = requst["nk_xk"];
                                                tjmodel.tgjc_qt = requst["tgjc_qt"];

                                                // hb_w here only turns on, from a non-empty value.
                                                // It never turns off.
                                                if (!string.IsNullOrEmpty(requst["hb_w"]))
                                                {
                                                    tjmodel.hb_w = true;
                                                }
                                                // The count and flag pairs follow the same rule as
                                                // the entry layout. A posted "0" clears the flag,
                                                // and an absent count keeps the previous pair.
                                                if (!string.IsNullOrEmpty(requst["hb_fy_cs"]))
                                                {
                                                    tjmodel.hb_fy_cs = Convert.ToByte(requst["hb_fy_cs"]);
                                                    tjmodel.hb_fy = tjmodel.hb_fy_cs > 0;
                                                }
                                                if (!string.IsNullOrEmpty(requst["hb_fx_cs"]))
                                                {
                                                    tjmodel.hb_fx_cs = Convert.ToByte(requst["hb_fx_cs"]);
                                                    tjmodel.hb_fx = tjmodel.hb_fx_cs > 0;
                                                }
                                                if (!string.IsNullOrEmpty(requst["hb_ws_cs"]))
                                                {
                                                    tjmodel.hb_ws_cs = Convert.ToByte(requst["hb_ws_cs"]);
                                                    tjmodel.hb_ws = tjmodel.hb_ws_cs > 0;
                                                }

                                                tjmodel.hb_qt_mx = requst["hb_qt_mx"];
                                                // hb_qt is derived from hb_qt_mx having text, as in
                                                // the entry layout.
                                                tjmodel.hb_qt = string.IsNullOrEmpty(tjmodel.hb_qt_mx) ? false : true;
                                                tjmodel.fypg = requst["fypg"];
                                                tjmodel.fypg_mx = requst["fypg_mx"];
                                                tjmodel.zz = requst["zz"];
                                                tjmodel.zz_yy = requst["zz_yy"];
                                                tjmodel.zz_jgks = requst["zz_jgks"];
                                                tjmodel.zdlr = requst["zdlr"];
                                            #endregion
                                        }

                                        // dborg names the table the screening record points back
                                        // to, and it depends only on lb. Together with the exam's
                                        // sjid, it is the key used to find an existing screening
                                        // record.
                                        dborg = lb == "入园体检" ? "sj_jtet_ryjc" : "sj_jtet_zyjc";
                                        // Screening rows are looked up by dyb and dybid, with
                                        // single quotes in sjid doubled. For a new exam no row can
                                        // match yet, so a new screening record is built below.
                                        scRows = BusinessLogic.HearingScreeningService.GetModelFilter(currentOperator.yhid, " and dyb='" + dborg + "' and dybid='" + (tjmodel.sjid ?? string.Empty).Replace("'", "''") + "'");
                                        if (scRows.Count > 0)
                                        {
                                            // Only the first matching row's scid is used. The full
                                            // record is then reloaded by that id.
                                            scmodel = BusinessLogic.HearingScreeningService.GetModel(currentOperator.yhid, scRows[0].scid);
                                        }
                                        else
                                        {
                                            scmodel = null;
                                        }
                                        // scmodel is null here when no row matched or when the
                                        // reload by scid found nothing. Either way a fresh record
                                        // tied to this exam is built.
                                        if (scmodel == null)
                                        {
                                            // A new screening record gets its own id from
                                            // GetTableid. It is tied to the exam through dyb and
                                            // dybid and starts with sljg_zc true and the other two
                                            // sljg flags false.
                                            scmodel = new DataModels.ScreeningRecord();
                                            scmodel.scid = JDBGeneral.JImportData.GetTableid(currentOperator.dwid);
                                            scmodel.yhid = currentOperator.yhid;
                                            scmodel.sjmc = tjmodel.tjlb;
                                            scmodel.dyb = dborg;
                                            scmodel.dybid = tjmodel.sjid;
                                            scmodel.etid = tjmodel.etid;
                                            scmodel.sljg_zc = true;
                                            scmodel.sljg_js = false;
                                            scmodel.sljg_lh = false;
                                            scmodel.bzfw = false;
                                            scmodel.zt = 0;
                                            scmodel.dwid = tjmodel.dwid;
                                            scmodel.cjrq = DateTime.Now;
                                            scmodel.cjczyxm = currentOperator.xm;
                                            // jqid is copied from cjjqid on a just-created object,
                                            // so it takes whatever default that property has.
                                            scmodel.jqid = scmodel.cjjqid;
                                            scmodel.last_modified = DateTime.Now;
                                            scmodel.zz = "无";
                                        }
                                        else
                                        {
                                            // An existing screening record keeps its creation
                                            // fields. Only the updater name and the update and
                                            // modified times change.
                                            scmodel.gxczyxm = currentOperator.xm;
                                            scmodel.gxrq = DateTime.Now;
                                            scmodel.last_modified = DateTime.Now;
                                        }
                                        // The screening record is written only when pc_mc is
                                        // posted, and WriteModelSljk fills it before its SQL is
                                        // built. Without pc_mc the exam is still saved. The
                                        // message set below is replaced if the save reaches the
                                        // success step.
                                        if (!string.IsNullOrEmpty(requst["pc_mc"]))
                                        {
                                            WriteModelSljk(scmodel, tjmodel.etid);
                                            sqlList.Add(BusinessLogic.HearingScreeningService.InsertUpdateSqlForValue(scmodel));
                                        }
                                        else
                                        {
                                            strMsg = "没有选择频次名称";
                                        }
                                        // ettjSaveVal returns an empty string when the record may
                                        // be saved, and otherwise returns the reason. It is called
                                        // again in the else branch to get that text for strMsg.
                                        if (string.IsNullOrEmpty(ettjSaveVal(isNew, tjmodel)))
                                        {
                                            // The exam statement is added after the screening
                                            // statement, so the list holds either one or two
                                            // statements at the first execution step.
                                            sqlList.Add(BusinessLogic.ChildExamService.InsertUpdateSqlForValue(tjmodel));



                                            // ExecuteSqlTranVal receives the list as it stands.
                                            // The high-risk statements added further down are only
                                            // passed to ExecuteSqlTran. When it returns false,
                                            // strMsg holds what it reported and strCode is not set
                                            // to success.
                                            if (JDBGeneral.DbHelper.ExecuteSqlTranVal(sqlList, ref strMsg))
                                            {
                                                //是否存在高危儿(提交生成高危儿的情况)

                                                string gwys = string.Empty;

                                                // gwys is built only when both jbsj and tgfypj have
                                                // text. If either one is empty, no conditions are
                                                // collected and no high-risk case is created.
                                                if (!string.IsNullOrEmpty(tjmodel.jbsj) && !string.IsNullOrEmpty(tjmodel.tgfypj))
                                                {
                                                    // Each match appends a label and a comma, in the
                                                    // order of these checks. For example, tgfypj
                                                    // containing "低体重" and jbsj containing "肥胖," give
                                                    // "低体重,肥胖," before trimming.
                                                    if (tjmodel.jbsj.Contains("营养不良") || tjmodel.tgfypj.Contains("营养不良"))
                                                    {
                                                        gwys += "营养不良,";
                                                    }
                                                    if (tjmodel.tgfypj.Contains("低体重"))
                                                    {
                                                        gwys += "低体重,";
                                                    }
                                                    if (tjmodel.tgfypj.Contains("生长迟缓"))
                                                    {
                                                        gwys += "生长迟缓,";
                                                    }
                                                    if (tjmodel.tgfypj.Contains("消瘦"))
                                                    {
                                                        gwys += "消瘦,";
                                                    }
                                                    if (tjmodel.jbsj.Contains("肥胖") || tjmodel.tgfypj.Contains("肥胖"))
                                                    {
                                                        gwys += "肥胖,";
                                                    }
                                                    if (tjmodel.jbsj.Contains("佝偻病"))
                                                    {
                                                        gwys += "佝偻病,";
                                                    }
                                                    // When jbsj contains "贫血", the text appended is the
                                                    // record's xss_pj, not a fixed label. An empty
                                                    // xss_pj adds just a comma.
                                                    if (tjmodel.jbsj.Contains("贫血"))
                                                    {
                                                        gwys += tjmodel.xss_pj + ",";
                                                    }
                                                    if (tjmodel.jbsj.Contains("先天畸形"))
                                                    {
                                                        gwys += "先天畸形,";
                                                    }
                                                    if (tjmodel.jbsj.Contains("心血管疾病"))
                                                    {
                                                        gwys += "心血管疾病,";
                                                    }
                                                }
                                                // The trailing comma is trimmed, so "低体重,肥胖,"
                                                // becomes "低体重,肥胖". When every label is empty, only
                                                // commas were added, and the result is empty.
                                                gwys = gwys.TrimEnd(',');

                                                // A new case is considered only when at least one
                                                // condition matched.
                                                if (!string.IsNullOrEmpty(gwys))
                                                {
                                                    // A child may have only one open case. Any row with
                                                    // zt=0 and ja=0 for this etid blocks a new one, and
                                                    // the etid has single quotes doubled.
                                                    List<DataModels.HighRiskCase> ett_gwezalist = BusinessLogic.bSjetbjgweza.GetModelFilter(currentOperator.yhid, " and etid='" + (tjmodel.etid ?? string.Empty).Replace("'", "''") + "' and zt=0 and ja=0");//该儿童已存在未结案的高危儿
                                                    if (ett_gwezalist.Count > 0)
                                                    {
                                                        // This message is overwritten by the success message
                                                        // below. The caller still sees the matched
                                                        // conditions in the gwys value of the returned JSON,
                                                        // but no new case is written.
                                                        strMsg = "该儿童已存在未结案的高危儿档案";
                                                    }
                                                    else
                                                    {
                                                        DataModels.HighRiskCase cm_gwezamodel = new DataModels.HighRiskCase();

                                                        DataModels.ChildHighRiskRegistration cm_gwetzmodel = new DataModels.ChildHighRiskRegistration();

                                                        // The new case gets a fresh id. It points back to
                                                        // the exam through dyb "sj_jtet_kb_ettj" and dybid,
                                                        // and its ly copies the exam's tjlb.
                                                        cm_gwezamodel.gwezaid = JDBGeneral.JImportData.GetTableid(currentOperator.dwid);
                                                        cm_gwezamodel.yhid = currentOperator.yhid;
                                                        cm_gwezamodel.etid = tjmodel.etid;
                                                        cm_gwezamodel.zabh = string.Empty;
                                                        cm_gwezamodel.ja = false;
                                                        cm_gwezamodel.zhg = "存在";
                                                        cm_gwezamodel.zt = 0;
                                                        cm_gwezamodel.dwid = currentOperator.dwid;
                                                        cm_gwezamodel.cjrq = DateTime.Now;
                                                        cm_gwezamodel.cjczyxm = currentOperator.xm;
                                                        cm_gwezamodel.last_modified = DateTime.Now;

                                                        cm_gwezamodel.ly = tjmodel.tjlb;
                                                        cm_gwezamodel.dyb = "sj_jtet_kb_ettj";
                                                        cm_gwezamodel.dybid = tjmodel.sjid;

                                                        cm_gwezamodel.gwlb = "不限";
                                                        cm_gwezamodel.zygwe_la = true;
                                                        cm_gwezamodel.zygwe_laczy = currentOperator.xm;
                                                        cm_gwezamodel.zygwe_ladwid = currentOperator.dwid;
                                                        cm_gwezamodel.zygwe_ladwmc = currentOperator.dwmc;
                                                        // The kindergarten, year, season and class fields
                                                        // are copied from the exam record as this save left
                                                        // them. In the entry layout the class fields are not
                                                        // filled by this method.
                                                        cm_gwezamodel.zygwe_yeyid = tjmodel.yeyid;
                                                        cm_gwezamodel.zygwe_yeymc = tjmodel.yeymc;
                                                        cm_gwezamodel.zygwe_lasj = DateTime.Now;
                                                        cm_gwezamodel.zygwe_nf = tjmodel.nf;
                                                        cm_gwezamodel.zygwe_bjlb = tjmodel.bjlb;
                                                        cm_gwezamodel.zygwe_bjmc = tjmodel.bjmc;
                                                        cm_gwezamodel.zygwe_jj = tjmodel.jj;
                                                        // jdrq uses the exam date, and the age fields reuse
                                                        // the values computed from the stored birth date
                                                        // above.
                                                        cm_gwezamodel.jdrq = tjmodel.tjrq;
                                                        cm_gwezamodel.sznl = tjmodel.sznl;
                                                        cm_gwezamodel.nl = tjmodel.nl;
                                                        cm_gwezamodel.yl = tjmodel.yl;
                                                        cm_gwezamodel.wyfs = string.Empty;
                                                        cm_gwezamodel.jdys = currentOperator.xm;
                                                        cm_gwezamodel.jddwid = currentOperator.dwid;
                                                        cm_gwezamodel.jddwmc = currentOperator.dwmc;
                                                        // clcs is the only case field read directly from the
                                                        // request. It may be null when the form does not
                                                        // post it.
                                                        cm_gwezamodel.clcs = requst["clcs"];
                                                        cm_gwezamodel.dqgljb = currentOperator.czyjb;
                                                        cm_gwezamodel.glys = currentOperator.xm;
                                                        cm_gwezamodel.dqgljgmc = currentOperator.dwmc;
                                                        cm_gwezamodel.dqgljgid = currentOperator.dwid;
                                                        // The old_ fields start equal to the current
                                                        // management level and unit, because the case is
                                                        // new.
                                                        cm_gwezamodel.old_gljb = cm_gwezamodel.dqgljb;
                                                        cm_gwezamodel.old_gljgid = cm_gwezamodel.dqgljgid;

                                                        cm_gwezamodel.zhg = "存在";
                                                        cm_gwezamodel.zhg_qt = string.Empty;
                                                        cm_gwezamodel.ja = false;
                                                        cm_gwezamodel.xxb = false;
                                                        cm_gwezamodel.lrr = currentOperator.xm;

                                                        // The case statement is added after the exam
                                                        // statement, so the case row is written after the
                                                        // exam it points to.
                                                        sqlList.Add(BusinessLogic.bSjetbjgweza.InsertUpdateSqlForValue(cm_gwezamodel));

                                                        // One factor row holds all matched conditions
                                                        // together in gwys, linked to the new case by
                                                        // gwezaid.
                                                        DataModels.HighRiskCaseFactor cm_gwezagwysmodel = new DataModels.HighRiskCaseFactor();
                                                        cm_gwezagwysmodel.sjid = JDBGeneral.JImportData.GetTableid(currentOperator.dwid);
                                                        cm_gwezagwysmodel.yhid = currentOperator.yhid;
                                                        cm_gwezagwysmodel.gwezaid = cm_gwezamodel.gwezaid;


                                                        // The factor number is the current maximum xh for
                                                        // this case plus one, or 1 when the query returns
                                                        // null. Convert.ToByte throws if the maximum is 255,
                                                        // and the catch reports it.
                                                        object objMax = JDBGeneral.DbHelper.GetSingle("select MAX(xh) from " + JDBGeneral.DbHelper._ET + ".dbo.sj_etbj_gweza_gwys where gwezaid='" + (cm_gwezamodel.gwezaid ?? string.Empty).Replace("'", "''") + "' and zt=0");
                                                        if (objMax != null)
                                                        {
                                                            cm_gwezagwysmodel.xh = Convert.ToByte(objMax);
                                                            cm_gwezagwysmodel.xh += 1;
                                                        }
                                                        else
                                                        {
                                                            cm_gwezagwysmodel.xh = Convert.ToByte(1);
                                                        }

                                                        cm_gwezagwysmodel.ja = false;
                                                        cm_gwezagwysmodel.zhg = "存在";
                                                        cm_gwezagwysmodel.zt = 0;
                                                        cm_gwezagwysmodel.dwid = currentOperator.dwid;
                                                        cm_gwezagwysmodel.last_modified = DateTime.Now;

                                                        // The factor's gwys is the trimmed, comma-separated
                                                        // list built above.
                                                        cm_gwezagwysmodel.gwys = gwys;
                                                        cm_gwezagwysmodel.yslb = "不限";
                                                        cm_gwezagwysmodel.fxsj = DateTime.Now;
                                                        cm_gwezagwysmodel.fxdwid = currentOperator.dwid;
                                                        cm_gwezagwysmodel.fxdwmc = currentOperator.dwmc;
                                                        cm_gwezagwysmodel.fxys = currentOperator.xm;
                                                        cm_gwezagwysmodel.ly = "健康检查";

                                                        sqlList.Add(BusinessLogic.bSjetbjgwezagwys.InsertUpdateSqlForValue(cm_gwezagwysmodel));
                                                    }
                                                }


                                                // ExecuteSqlTran runs the full list: the screening
                                                // statement if any, the exam statement, and any case
                                                // and factor statements added after the first
                                                // execution step.
                                                JDBGeneral.DbHelper.ExecuteSqlTran(sqlList);
                                                // Success is reported even when a new case was
                                                // blocked by an open one. strMsg is set after that
                                                // branch, so any earlier message is replaced.
                                                strCode = JGeneral.StatusCode._200;
                                                strMsg = "检查数据保存成功！";
                                                // The data part carries the exam's sjid and the
                                                // trimmed gwys, formatted into JSON without escaping
                                                // either value.
                                                _json.AppendFormat("{{\"sjid\":\"{0}\",\"gwys\":\"{1}\"}}", tjmodel.sjid, gwys);





                                            }
                                        }
                                        else
                                        {
                                            // ettjSaveVal is called a second time to get the
                                            // reason text. No statement in sqlList is run on this
                                            // path.
                                            strMsg = ettjSaveVal(isNew, tjmodel);
                                        }


                                    }

                                }
                            }
                        }
                    }





                }
            }
            catch (Exception ex)
            {
                // An exception only replaces strMsg, after passing it through ReplaceAll. strCode
                // keeps whatever value it held at the point of failure.
                strMsg = JGeneral.JString.ReplaceAll(ex.Message.ToString());
            }
            // Every path ends here. _json has trailing commas trimmed and is passed as the "data"
            // part, and it stays empty unless the save path reached its success step.
            return JGeneral.JString.CallBackCode(strCode, strMsg, "data", _json.ToString().TrimEnd(','));
        }
        #endregion
    }
}
