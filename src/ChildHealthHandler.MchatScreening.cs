/*
 * Serves the requests for one child assessment record type: a norm-table score lookup, then save,
 * read, soft delete, paged search and a print payload. Every public method reads its inputs from
 * requst and scopes data by currentOperator.yhid. Each one writes its outcome into the shared
 * strCode, strMsg and _json fields and returns them through JString.CallBackCode. Exceptions are
 * caught and only their message is reported. SaveAssessment builds the main record through
 * gdzXdWriteModel and stamps it with pcdm 'm-chat', which is the value gdzXdSearch filters on.
 * gdzxdRead returns that record with its detail rows and their answer options.
 */
using JGeneral;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Data;
using System.Globalization;
using System.Text;
using System.Web;
using System.Web.UI.WebControls;
using JDBGeneral;
using System.Threading.Tasks;
using BusinessLogic;
using DataModels;
namespace AppEtbj
{
    #region 临时表单自评问卷接口函数
    /// <summary>
    /// 临时表单自评问卷接口函数
    /// </summary>
    public partial class ChildHealthHandler
    {
        #region AJAX判断感觉统合失调程度方法
        /// <summary>
        /// AJAX判断感觉统合失调程度方法
        /// </summary>
        /// <returns></returns>
        public string AnalyzeEvaluation()
        {
            // Converts four submitted raw totals (qtgl, cjfy, btg, xxnl) into standard scores and
            // a rating. For each one it looks up a norm row that covers the child's age in months.
            // The four blocks are identical apart from the column they match, so any change to the
            // bands must be made in all four.
            try
            {
                // yl goes through decimal with the invariant culture so the SQL text always uses
                // '.' as the separator. A value that is not a number throws FormatException, and
                // the catch reports it as strMsg.
                string yl = Convert.ToDecimal(requst["yl"], CultureInfo.InvariantCulture).ToString(CultureInfo.InvariantCulture);//月龄
                JObject rtn = new JObject();
                string qtgl_zf = (requst["qtgl_zf"] ?? "").Replace("'", "''");
                // Matches active rows whose yl1..yl2 range contains the age and whose raw-score
                // column equals the submitted total. The total is compared as a quoted literal
                // with its quotes doubled. Only the first matching row is used.
                List<dm_etzqfz_gjthcm> rtnQTGL = bDmetzqfzgjthcm.GetModelFilter(currentOperator.yhid, " and zt=0 and " + yl + "  BETWEEN yl1 and yl2 and qtgl_ysf='" + qtgl_zf + "' ");
                if (rtnQTGL.Count > 0)
                {
                    rtn.Add("qtgl_ysf", rtnQTGL[0].qtgl_ysf);
                    rtn.Add("qtgl_bzf", rtnQTGL[0].bzf);
                    // The rating bands on bzf are 30 to 40, 20 to 29 and below 20. For example,
                    // bzf 35 gives "轻度失调" and bzf 18 gives "重度失调". A bzf above 40 falls in no
                    // band, so no pj_qtgl key is added at all.
                    if (rtnQTGL[0].bzf >= 30 && rtnQTGL[0].bzf <= 40)//轻度
                    {
                        rtn.Add("pj_qtgl", "轻度失调");
                    }
                    if (rtnQTGL[0].bzf >= 20 && rtnQTGL[0].bzf < 30)//中度
                    {
                        rtn.Add("pj_qtgl", "中度失调");
                    }
                    if (rtnQTGL[0].bzf < 20)//重度
                    {
                        rtn.Add("pj_qtgl", "重度失调");
                    }
                }
                else
                {
                    // When no norm row matches (unknown total or an age outside every range),
                    // zeros and an empty rating are returned, so the client always receives all
                    // three keys.
                    rtn.Add("qtgl_ysf", 0);
                    rtn.Add("qtgl_bzf", 0);
                    rtn.Add("pj_qtgl", "");
                }
                string cjfy_zf = (requst["cjfy_zf"] ?? "").Replace("'", "''");
                List<dm_etzqfz_gjthcm> rtnCJFY = bDmetzqfzgjthcm.GetModelFilter(currentOperator.yhid, " and zt=0 and " + yl + "  BETWEEN yl1 and yl2 and cjfy_ysf='" + cjfy_zf + "' ");
                if (rtnCJFY.Count > 0)
                {
                    rtn.Add("cjfy_ysf", rtnCJFY[0].cjfy_ysf);
                    rtn.Add("cjfy_bzf", rtnCJFY[0].bzf);
                    if (rtnCJFY[0].bzf >= 30 && rtnCJFY[0].bzf <= 40)//轻度
                    {
                        rtn.Add("pj_cjfy", "轻度失调");
                    }
                    if (rtnCJFY[0].bzf >= 20 && rtnCJFY[0].bzf < 30)//中度
                    {
                        rtn.Add("pj_cjfy", "中度失调");
                    }
                    if (rtnCJFY[0].bzf < 20)//重度
                    {
                        rtn.Add("pj_cjfy", "重度失调");
                    }
                }
                else
                {
                    rtn.Add("cjfy_ysf", 0);
                    rtn.Add("cjfy_bzf", 0);
                    rtn.Add("pj_cjfy", "");
                }
                string btg_zf = (requst["btg_zf"] ?? "").Replace("'", "''");
                List<dm_etzqfz_gjthcm> rtnBTG = bDmetzqfzgjthcm.GetModelFilter(currentOperator.yhid, " and zt=0 and " + yl + "  BETWEEN yl1 and yl2 and btg_ysf='" + btg_zf + "' ");
                if (rtnBTG.Count > 0)
                {
                    rtn.Add("btg_ysf", rtnBTG[0].btg_ysf);
                    rtn.Add("btg_bzf", rtnBTG[0].bzf);
                    if (rtnBTG[0].bzf >= 30 && rtnBTG[0].bzf <= 40)//轻度
                    {
                        rtn.Add("pj_btg", "轻度失调");
                    }
                    if (rtnBTG[0].bzf >= 20 && rtnBTG[0].bzf < 30)//中度
                    {
                        rtn.Add("pj_btg", "中度失调");
                    }
                    if (rtnBTG[0].bzf < 20)//重度
                    {
                        rtn.Add("pj_btg", "重度失调");
                    }
                }
                else
                {
                    rtn.Add("btg_ysf", 0);
                    rtn.Add("btg_bzf", 0);
                    rtn.Add("pj_btg", "");
                }
                //学习能力
                string xxnl_zf = (requst["xxnl_zf"] ?? "").Replace("'", "''");
                List<dm_etzqfz_gjthcm> rtnXXNL = bDmetzqfzgjthcm.GetModelFilter(currentOperator.yhid, " and zt=0 and " + yl + "  BETWEEN yl1 and yl2 and xxnl_ysf='" + xxnl_zf + "' ");
                if (rtnXXNL.Count > 0)
                {
                    rtn.Add("xxnl_ysf", rtnXXNL[0].xxnl_ysf);
                    rtn.Add("xxnl_bzf", rtnXXNL[0].bzf);
                    if (rtnXXNL[0].bzf >= 30 && rtnXXNL[0].bzf <= 40)//轻度
                    {
                        rtn.Add("pj_xxnl", "轻度失调");
                    }
                    if (rtnXXNL[0].bzf >= 20 && rtnXXNL[0].bzf < 30)//中度
                    {
                        rtn.Add("pj_xxnl", "中度失调");
                    }
                    if (rtnXXNL[0].bzf < 20)//重度
                    {
                        rtn.Add("pj_xxnl", "重度失调");
                    }
                }
                else
                {
                    rtn.Add("xxnl_ysf", 0);
                    rtn.Add("xxnl_bzf", 0);
                    rtn.Add("pj_xxnl", "");
                }
                // The four results share one JObject. This works because each scale uses distinct
                // key names, so Add never meets a duplicate.
                _json.Append(JGeneral.JsonHelper.SerializeObject(rtn));
                strCode = JGeneral.StatusCode._200;
                strMsg = "数据分析完成";
            }
            catch (Exception ex)
            {

                strMsg = JString.ReplaceAll(ex.Message.ToString());
            }
            // Trailing commas are trimmed from _json before it is wrapped. On the catch path _json
            // may be empty, and strCode keeps whatever value it held before the call.
            return JString.CallBackCode(strCode, strMsg, "data", _json.ToString().TrimEnd(new char[] { ',' }));

        }
        #endregion

        #region 保存 io
        /// <summary>
        /// 保存
        /// </summary>
        /// <returns></returns>
        public string SaveAssessment()
        {
            // Saves one assessment. It either creates or updates the main record, then does the
            // same for each detail row in the data array. The main record is written first so that
            // new detail rows can take its pcid.
            try
            {
                ArrayList ArrayListSql = new ArrayList();
                ArrayList ListRz = new ArrayList();
                ChildRecord etModel = new ChildRecord();
                sj_etzqfz_xwpd_gdz pcxmModel = new sj_etzqfz_xwpd_gdz();
                QuestionnaireDetail mxModel = new QuestionnaireDetail();
                string etid = requst["etid"];
                string pcid = requst["pcid"];
                etModel = ChildInfoBusiness.GetModel(currentOperator.yhid, etid);
                bool isCreat = false;
                bool isCreatMx = false;

                // A non-empty pcid means update. Only the timestamps are touched here, and the
                // other fields are overwritten by gdzXdWriteModel. If the lookup returns null, the
                // call below fails and the catch reports the message.
                if (!string.IsNullOrEmpty(pcid))
                {
                    isCreat = false;
                    pcxmModel = bSjetzqfzxwpdgdz.GetModel(currentOperator.yhid, pcid);
                    if (pcxmModel != null)
                    {
                        pcxmModel.bbh = DateTime.Now;
                        pcxmModel.last_modified = DateTime.Now;
                    }
                }
                else
                {
                    isCreat = true;
                    pcxmModel = new sj_etzqfz_xwpd_gdz();
                    // New records get an id from GetTableid keyed by the operator's unit. That id
                    // is then reused as pcid by every new detail row in this request.
                    pcxmModel.pcid = JDBGeneral.JImportData.GetTableid(currentOperator.dwid);
                    pcxmModel.yhid = currentOperator.yhid;
                    pcxmModel.etid = etid;
                    pcxmModel.cjczyxm = currentOperator.xm;
                    pcxmModel.dwid = currentOperator.dwid;
                    pcxmModel.bbh = DateTime.Now;
                    pcxmModel.zt = 0;
                    pcxmModel.dwid = currentOperator.dwid;
                    pcxmModel.cjrq = DateTime.Now;
                    pcxmModel.cjczyxm = currentOperator.xm;
                    pcxmModel.last_modified = DateTime.Now;
                }
                //===评测主表
                pcxmModel = gdzXdWriteModel(pcxmModel, etModel);
                // isCreat decides between insert SQL and update SQL. The statements are only
                // collected here and nothing runs until ExecuteSqlTran further down.
                if (isCreat)
                    ArrayListSql.Add(bSjetzqfzxwpdgdz.AddSql(pcxmModel));
                else
                    ArrayListSql.Add(bSjetzqfzxwpdgdz.UpdateSql(pcxmModel));

                //===明细
                string strmxJson = requst["data"];
                // data is a JSON array of detail objects. An empty or missing value skips the
                // detail step, so only the main record is saved.
                if (!string.IsNullOrEmpty(strmxJson))
                {
                    JArray array = (JArray)JsonConvert.DeserializeObject(strmxJson);
                    foreach (JObject fj in array)
                    {
                        // A detail object with an mxid is an existing row and gets updated. One
                        // with an empty mxid is new and gets an id and the current pcid.
                        if (!string.IsNullOrEmpty(fj["mxid"].ToString()))//新增 的mxid 新创建的没有分配　添加
                        {
                            // The lookup uses both mxid and the main record's pcid. A detail id
                            // that belongs to another assessment therefore does not load a row
                            // here.
                            mxModel = bSjetzqfzsmwssmxgwjmx.GetModel(currentOperator.yhid, fj["mxid"].ToString(), pcxmModel.pcid);
                            if (mxModel != null)
                            {
                                isCreatMx = false;
                                mxModel.zt = 0;
                                mxModel.last_modified = DateTime.Now;
                            }
                        }
                        else
                        {
                            isCreatMx = true;
                            mxModel = new QuestionnaireDetail();
                            mxModel.mxid = JDBGeneral.JImportData.GetTableid(currentOperator.dwid);
                            mxModel.pcid = pcxmModel.pcid;
                            mxModel.yhid = currentOperator.yhid;
                            mxModel.zt = 0;
                            mxModel.last_modified = DateTime.Now;
                        }


                        mxModel.smxgwtid = fj["smxgwtid"] == null ? "" : fj["smxgwtid"].ToString();
                        mxModel.wt = fj["wt"] == null ? "" : fj["wt"].ToString();
                        // xh, qz_z and df are only assigned when present and non-empty, so an
                        // update keeps the stored value when the client leaves them out. The
                        // string fields fall back to "" instead.
                        if (fj["xh"] != null)
                            if (!string.IsNullOrEmpty(fj["xh"].ToString()))
                                mxModel.xh = Convert.ToInt32(fj["xh"].ToString());
                        mxModel.qz_mc = fj["qz_mc"] == null ? "" : fj["qz_mc"].ToString();
                        // qz_z and df go through Convert.ToByte, so only whole values from 0 to
                        // 255 are accepted. Anything else throws, and the whole save is abandoned
                        // before any SQL runs.
                        if (fj["qz_z"] != null)
                            if (!string.IsNullOrEmpty(fj["qz_z"].ToString()))
                                mxModel.qz_z = Convert.ToByte(fj["qz_z"].ToString());
                        if (fj["df"] != null)
                            if (!string.IsNullOrEmpty(fj["df"].ToString()))
                                mxModel.df = Convert.ToByte(fj["df"].ToString());
                        mxModel.cz_czyid = fj["cz_czyid"] == null ? "" : fj["cz_czyid"].ToString();
                        // A missing czsj is stamped with the server's current time.
                        mxModel.czsj = fj["czsj"] == null ? DateTime.Now : Convert.ToDateTime(fj["czsj"]);
                        mxModel.lbdm = fj["lbdm"] == null ? "" : fj["lbdm"].ToString();


                        if (isCreatMx)
                            ArrayListSql.Add(bSjetzqfzsmwssmxgwjmx.AddSql(mxModel));
                        else
                            ArrayListSql.Add(bSjetzqfzsmwssmxgwjmx.UpdateSql(mxModel));
                    }

                }
                // Nothing above this point in this method sets strMsg, so this check depends on
                // the value it held when the request started.
                if (string.IsNullOrEmpty(strMsg))
                {
                    // The main record's SQL and all detail SQL are passed to ExecuteSqlTran as one
                    // list, in the order they were added.
                    JDBGeneral.DbHelper.ExecuteSqlTran(ArrayListSql);
                    strCode = JGeneral.StatusCode._200;
                    strMsg = "数据保存成功";
                    // The saved main record is returned so a client that created it learns the
                    // generated pcid for later updates.
                    _json.Append(JGeneral.JsonHelper.SerializeObject(pcxmModel));

                    // Any statements queued in ListRz run on a background task after the response
                    // is built. A failure there cannot reach the response, so it is only logged
                    // through WriteExcption under "edit".
                    System.Threading.Tasks.Task taskpcjl = new System.Threading.Tasks.Task(() =>
                    {
                        try
                        {
                            if (ListRz.Count > 0)
                            {
                                JDBGeneral.DbHelper.ExecuteSqlTran(ListRz);
                            }
                        }
                        catch (Exception ex)
                        {
                            bRzexcption.WriteExcption("edit", ex, currentOperator);
                        }
                    }

                    );
                    taskpcjl.Start();

                }

            }
            catch (Exception ex)
            {
                strMsg = JString.ReplaceAll(ex.Message.ToString());

            }
            string result = JString.CallBackCode(strCode, strMsg, "data", _json.ToString().TrimEnd(new char[] { ',' }));
            return result;
        }
        /// <summary>
        /// 评测数据组装
        /// </summary>
        /// <returns></returns>
        public sj_etzqfz_xwpd_gdz gdzXdWriteModel(sj_etzqfz_xwpd_gdz pcxm, ChildRecord xse)
        {
            // Copies the request's form fields onto the main record and derives the age fields. It
            // returns the same instance it was given. rq is only replaced when supplied, so an
            // update keeps its stored date.
            if (!string.IsNullOrEmpty(requst["rq"]))
                pcxm.rq = JString.GMTToLocal(requst["rq"]);

            // sznl, nl (whole years, as a byte) and yl (months, as Int16) are all computed from
            // the child's birth date csrq up to the assessment date rq. They are therefore
            // recomputed on every save.
            pcxm.sznl = ChildBasicBusiness.SZNL(xse.csrq, pcxm.rq);
            pcxm.nl = Convert.ToByte(ChildBasicBusiness.getYears(xse.csrq, pcxm.rq));
            pcxm.yl = Convert.ToInt16(ChildBasicBusiness.getMonths(xse.csrq, pcxm.rq));

            if (!string.IsNullOrEmpty(requst["nl_jztl_yl"]))
                pcxm.nl_jztl_yl = Convert.ToInt32(requst["nl_jztl_yl"]);

            pcxm.nl_jztl_sznl = requst["nl_jztl_sznl"];
            // The name and code are fixed for this record type. gdzXdSearch only returns rows
            // whose pcdm is 'm-chat'.
            pcxm.pcmc = "孤独症量表(M-CHAT)";
            pcxm.pcdm = "m-chat";

            // Empty score fields are stored as 0, not left at their previous value. A non-numeric
            // value throws and aborts the save.
            pcxm.jf_gj = string.IsNullOrEmpty(requst["jf_gj"]) ? 0 : Convert.ToInt32(requst["jf_gj"]);
            pcxm.jf_jw = string.IsNullOrEmpty(requst["jf_jw"]) ? 0 : Convert.ToInt32(requst["jf_jw"]);
            pcxm.jf_yd = string.IsNullOrEmpty(requst["jf_yd"]) ? 0 : Convert.ToInt32(requst["jf_yd"]);
            pcxm.jf_yy = string.IsNullOrEmpty(requst["jf_yy"]) ? 0 : Convert.ToInt32(requst["jf_yy"]);
            pcxm.jf_zg = string.IsNullOrEmpty(requst["jf_zg"]) ? 0 : Convert.ToInt32(requst["jf_zg"]);
            pcxm.zjf = string.IsNullOrEmpty(requst["zjf"]) ? 0 : Convert.ToInt32(requst["zjf"]);

            // When pcys passes IsNumberic it is treated as a personnel id and replaced by that
            // person's name xm. Otherwise the text is stored as given.
            if (!string.IsNullOrEmpty(requst["pcys"]) && IsNumberic(requst["pcys"]))
            {
                pcxm.pcys = UnitPersonnelBll.GetModel(currentOperator.yhid, requst["pcys"]).xm;
            }
            else
            {
                pcxm.pcys = requst["pcys"];
            }

            // A pcdw that passes IsNumberic is stored as pcdwid, and the unit's name mc is stored
            // in pcdw. Otherwise the text goes straight into pcdw.
            if (!string.IsNullOrEmpty(requst["pcdw"]) && IsNumberic(requst["pcdw"]))
            {
                pcxm.pcdwid = requst["pcdw"];
                pcxm.pcdw = bDmxtgldwdm.GetModel(currentOperator.yhid, requst["pcdw"]).mc;
            }
            else
            {
                pcxm.pcdw = requst["pcdw"];
            }

            // pcdwid is checked after pcdw, so when both are sent pcdwid decides the final pcdw
            // and pcdwid values.
            if (!string.IsNullOrEmpty(requst["pcdwid"]) && IsNumberic(requst["pcdwid"]))
            {
                pcxm.pcdwid = requst["pcdwid"];
                pcxm.pcdw = bDmxtgldwdm.GetModel(currentOperator.yhid, requst["pcdwid"]).mc;
            }
            else if (!string.IsNullOrEmpty(requst["pcdwid"]))
            {
                // A non-numeric pcdwid overwrites only the display name. pcdwid keeps whatever
                // value it already had.
                pcxm.pcdw = requst["pcdwid"];
            }            
            
            if (!string.IsNullOrEmpty(requst["zjf"]))
                pcxm.zjf = Convert.ToInt16(requst["zjf"]);
            pcxm.pcjl = requst["pcjl"];
            pcxm.zdjy = requst["zdjy"];
            pcxm.bz = requst["bz"];
            if (!string.IsNullOrEmpty(requst["yyrq"]))
                pcxm.yyrq = JString.GMTToLocal(requst["yyrq"]);
            // yyys follows the same rule as pcys: a value IsNumberic accepts becomes that person's
            // name, and anything else is stored as given.
            if (!string.IsNullOrEmpty(requst["yyys"]) && IsNumberic(requst["yyys"]))
            {
                pcxm.yyys = UnitPersonnelBll.GetModel(currentOperator.yhid, requst["yyys"]).xm;
            }
            else
            {
                pcxm.yyys = requst["yyys"];
            }
            return pcxm;

        }
        #endregion

        #region read jd

        /// <summary>
        /// 读取 评测
        /// </summary>
        /// <returns></returns>
        public string gdzxdRead()
        {
            // Builds the read response in three levels: the main record, then its active detail
            // rows as smxgMx, and for each detail its five answer options as daList.
            try
            {
                string pcid = requst["pcid"];
                JObject childrenJson = new JObject();
                JObject childrenArrayJson = new JObject();
                JArray childrenArrayLast = new JArray();
                JArray daKouList = new JArray();
                JObject daKouJson = new JObject();
                sj_etzqfz_xwpd_gdz mzxdjmzpcpjb = bSjetzqfzxwpdgdz.GetModel(currentOperator.yhid, pcid);
                // An unknown pcid still returns status 200, with an empty object.
                if (mzxdjmzpcpjb != null)
                {
                    childrenJson = JObject.Parse(JGeneral.JsonHelper.SerializeObject(mzxdjmzpcpjb));
                    // Detail rows are filtered by the loaded record's own pcid and by zt=0, so
                    // soft-deleted details are left out.
                    List<QuestionnaireDetail> rtn = bSjetzqfzsmwssmxgwjmx.GetModelFilter(currentOperator.yhid, " and zt=0 and pcid='" + mzxdjmzpcpjb.pcid + "'  ");
                    foreach (var item in rtn)
                    {
                        childrenArrayJson = new JObject();
                        childrenArrayJson = JObject.Parse(JGeneral.JsonHelper.SerializeObject(item));
                        // The question definition is looked up by the detail's smxgwtid. It
                        // supplies the answer texts da1..da5 and their scores df_da1..df_da5.
                        List<QuestionItem> rtnMx = bDmetzqfzsmxgwt.GetModelFilter(currentOperator.yhid, " and zt=0 and smxgwtid='" + item.smxgwtid + "'  ");
                        foreach (var itemMx in rtnMx)
                        {

                            // daList is rebuilt for each question row. A detail with no matching
                            // question row therefore has no daList key at all.
                            daKouList = new JArray();
                            // j runs from 0 to 4, and each value selects exactly one branch. The
                            // result is always five entries in da1..da5 order, even when some
                            // answers are empty.
                            for (int j = 0; j <= 4; j++)
                            {

                                if (j == 0)
                                {
                                    daKouJson = new JObject();
                                    daKouJson.Add("da", itemMx.da1);
                                    daKouJson.Add("df", itemMx.df_da1);
                                    daKouList.Add(daKouJson);
                                }
                                else
                                  if (j == 1)
                                {
                                    daKouJson = new JObject();
                                    daKouJson.Add("da", itemMx.da2);
                                    daKouJson.Add("df", itemMx.df_da2);
                                    daKouList.Add(daKouJson);
                                }
                                else
                                      if (j == 2)
                                {
                                    daKouJson = new JObject();
                                    daKouJson.Add("da", itemMx.da3);
                                    daKouJson.Add("df", itemMx.df_da3);
                                    daKouList.Add(daKouJson);
                                }
                                else
                                      if (j == 3)
                                {
                                    daKouJson = new JObject();
                                    daKouJson.Add("da", itemMx.da4);
                                    daKouJson.Add("df", itemMx.df_da4);
                                    daKouList.Add(daKouJson);
                                }
                                else
                                      if (j == 4)
                                {
                                    daKouJson = new JObject();
                                    daKouJson.Add("da", itemMx.da5);
                                    daKouJson.Add("df", itemMx.df_da5);
                                    daKouList.Add(daKouJson);
                                }

                            }
                            // Each smxgwtid is expected to match at most one question row. A
                            // second row would Add daList again, which JObject.Add rejects with an
                            // exception.
                            childrenArrayJson.Add("daList", daKouList);
                        }
                        childrenArrayLast.Add(childrenArrayJson);
                    }
                    // smxgMx is added even when there are no details, in which case it is an empty
                    // array.
                    childrenJson.Add("smxgMx", childrenArrayLast);
                }
                _json.Append(JGeneral.JsonHelper.SerializeObject(childrenJson));
                strCode = JGeneral.StatusCode._200;
                strMsg = "数据读取完成";
            }
            catch (Exception ex)
            {
                strMsg = JString.ReplaceAll(ex.Message.ToString());

            }
            return JString.CallBackCode(strCode, strMsg, "data", _json.ToString().TrimEnd(new char[] { ',' }));

        }
        #endregion

        #region delete

        /// <summary>
        /// 评测删除应用
        /// </summary>
        /// <returns></returns>
        public string gdzxdDelete()
        {
            // Soft-deletes an assessment by setting zt=1 and recording who deleted it and when.
            // The row is kept, and the zt=0 filters elsewhere hide it. An unknown pcid leaves
            // strCode and strMsg unchanged.
            try
            {
                string pcid = requst["pcid"];
                ArrayList sqlList = new ArrayList();
                sj_etzqfz_xwpd_gdz mzxdjmzpcpjb = bSjetzqfzxwpdgdz.GetModel(currentOperator.yhid, pcid);
                if (mzxdjmzpcpjb != null)
                {
                    // Only the unit that owns the record may delete it. The comparison is between
                    // the record's dwid and the operator's dwid.
                    if (mzxdjmzpcpjb.dwid != currentOperator.dwid)
                    {
                        strMsg = "非本单位数据不能删除";
                    }
                    else if (!string.IsNullOrEmpty(mzxdjmzpcpjb.pcjl))
                    {
                        // Once a conclusion pcjl has been recorded, the record can no longer be
                        // deleted.
                        strMsg = "已答题完毕数据不能删除";
                    }
                    else
                    {
                        // Setting zt=1 is what removes the record from gdzxdRead's detail query,
                        // from gdzXdSearch and from norm-style filters that use zt=0.
                        mzxdjmzpcpjb.zt = 1;
                        mzxdjmzpcpjb.scczyxm = currentOperator.xm;
                        mzxdjmzpcpjb.scrq = DateTime.Now;
                        sqlList.Add(bSjetzqfzxwpdgdz.UpdateSql(mzxdjmzpcpjb));
                        // ExecuteSqlTranVal must return true before the same list is run through
                        // ExecuteSqlTran. When it returns false, its message in strMsg becomes the
                        // response.
                        if (JDBGeneral.DbHelper.ExecuteSqlTranVal(sqlList, ref strMsg))
                        {
                            JDBGeneral.DbHelper.ExecuteSqlTran(sqlList);
                            strCode = JGeneral.StatusCode._200;
                            strMsg = "数据删除成功";
                        }

                    }

                }

            }
            catch (Exception ex)
            {
                strMsg = JString.ReplaceAll(ex.Message.ToString());

            }
            // The data part of the response is always an empty array, whatever the outcome.
            return JString.CallBackCode(strCode, strMsg, "data", "[]");

        }
        #endregion
        #region 查询方法

        /// <summary>
        /// 查询
        /// </summary>
        public string gdzXdSearch()
        {
            // Runs a paged, sorted search over assessments joined to the child table. Results are
            // filtered either by child (lx "etcx") or by form fields (lx "wjcx"). Any other lx
            // applies only the common filter.
            try
            {
                // The browse permission on sj_etzqfz_xwpd_gdz is checked first. When it fails,
                // AppCheckOperator fills strCode and strMsg, and no data is returned.
                if (bLoginCzy.AppCheckOperator(currentOperator, "sj_etzqfz_xwpd_gdz", "browse", ref strCode, ref strMsg))
                {
                    string strFields = string.Empty;
                    string from = string.Empty;
                    StringBuilder strWhere = new StringBuilder();
                    string sortOrder = "desc";
                    string sortName = "rq";
                    string keyid = "pcid";
                    string lx = requst["lx"];
                    DataSet dataReader = new DataSet();

                    #region 确定分页数

                    //如果通过GET传入当前页码参
                    if (!string.IsNullOrEmpty(requst["page"]))
                    {
                        // page and pageSize overwrite the shared paging fields. When they are
                        // absent, the values already held by those fields are used.
                        _pageCurrent = Convert.ToInt32(requst["page"]);
                    }

                    //如果通过GET传入当前页码条数
                    if (!string.IsNullOrEmpty(requst["pageSize"]))
                    {
                        _pageSize = Convert.ToInt32(requst["pageSize"]);
                        // A pageSize below 1, such as 0, becomes 1500 instead of giving an empty
                        // page.
                        if (_pageSize < 1)
                        {
                            _pageSize = 1500;
                        }
                        // Sort parameters are only read when pageSize is also sent. sortOrder must
                        // be asc or desc in any case, and is stored in lower case.
                        if (!string.IsNullOrEmpty(requst["sortOrder"]))
                        {
                            string reqSortOrder = requst["sortOrder"].Trim();
                            if (string.Equals(reqSortOrder, "asc", StringComparison.OrdinalIgnoreCase) || string.Equals(reqSortOrder, "desc", StringComparison.OrdinalIgnoreCase))
                            {
                                sortOrder = reqSortOrder.ToLowerInvariant();
                            }
                            string reqSortName = requst["sortName"];
                            // sortName is spliced into the query, so it is only taken when
                            // IsSortColumnName accepts it. Otherwise the default rq is kept.
                            if (IsSortColumnName(reqSortName))
                            {
                                sortName = reqSortName;
                            }
                        }

                    }

                    // This converts to 1-based inclusive row bounds. For example, page 3 with size
                    // 20 gives rows 41 to 60. A page of 0 or less leaves rowStart and rowEnd as
                    // they were.
                    if (_pageCurrent > 0)
                    {
                        rowStart = (_pageCurrent - 1) * _pageSize + 1;
                        rowEnd = _pageCurrent * _pageSize;
                    }

                    #endregion
                    //开始拼接sql
                    //公共部分
                    strWhere.Append(" and tj.zt=0 and xse.zt=0 and tj.yhid=''" + currentOperator.yhid + "'' and pcdm=''m-chat'' ");

                    //儿童查询
                    if (lx == "etcx")
                    {
                        if (!string.IsNullOrEmpty(requst["etid"]))
                        {
                            // Quotes in this where text are one level deeper than in the other
                            // methods. Values are wrapped in '' and a quote inside a value becomes
                            // ''''. New conditions must keep that same level.
                            strWhere.Append(" and xse.etid = ''" + requst["etid"].Replace("'", "''''") + "''");
                        }
                    }
                    else
                     if (lx == "wjcx")
                    {

                        if (!string.IsNullOrEmpty(requst["xm"]))
                        {
                            // Name, sex and mother's name match as substrings through like
                            // '%...%', while pcjl must match exactly.
                            strWhere.Append(" and xse.xm like ''%" + requst["xm"].Replace("'", "''''") + "%''");
                        }
                        if (!string.IsNullOrEmpty(requst["xb"]))
                        {
                            strWhere.Append(" and xse.xb like ''%" + requst["xb"].Replace("'", "''''") + "%''");
                        }
                        if (!string.IsNullOrEmpty(requst["mq_xm"]))
                        {
                            strWhere.Append(" and xse.mq_xm like ''%" + requst["mq_xm"].Replace("'", "''''") + "%''");
                        }
                        if (!string.IsNullOrEmpty(requst["pcjl"]))
                        {
                            strWhere.Append(" and tj.pcjl = ''" + requst["pcjl"].Replace("'", "''''") + "''");
                        }
                        if (!string.IsNullOrEmpty(requst["csrq"]))
                        {
                            // csrq arrives as "start,end", and either side may be empty. For
                            // example, ",2020-05-31" applies only the upper bound.
                            string date = requst["csrq"].Split(',').Length > 0 ? requst["csrq"].Split(',')[0] : "";
                            string date1 = requst["csrq"].Split(',').Length > 1 ? requst["csrq"].Split(',')[1] : "";
                            if (!string.IsNullOrEmpty(date))
                            {
                                strWhere.Append(" and xse.csrq>=''" + JString.GMTToLocal(date).ToString("yyyy-MM-dd") + "''");
                            }

                            if (!string.IsNullOrEmpty(date1))
                            {
                                // The end date is moved forward one day and compared with <. A
                                // range ending on the 31st therefore includes every time on that
                                // day.
                                date1 = JString.GMTToLocal(date1).AddDays(1).ToString("yyyy-MM-dd");
                                strWhere.Append(" and xse.csrq<''" + date1 + "''");
                            }
                        }
                        if (!string.IsNullOrEmpty(requst["rq"]))
                        {
                            string date = requst["rq"].Split(',').Length > 0 ? requst["rq"].Split(',')[0] : "";
                            string date1 = requst["rq"].Split(',').Length > 1 ? requst["rq"].Split(',')[1] : "";
                            if (!string.IsNullOrEmpty(date))
                            {
                                strWhere.Append(" and tj.rq>=''" + JString.GMTToLocal(date).ToString("yyyy-MM-dd") + "''");
                            }
                            if (!string.IsNullOrEmpty(date1))
                            {
                                date1 = JString.GMTToLocal(date1).AddDays(1).ToString("yyyy-MM-dd");
                                strWhere.Append(" and tj.rq<''" + date1 + "''");
                            }
                        }


                    }

                    // tj is the assessment table and xse is the child table, both in the database
                    // named by DbHelper._ET. The inner join drops assessments whose child row is
                    // missing, and the where text requires both to be active.
                    from = JDBGeneral.DbHelper._ET + ".dbo.sj_etzqfz_xwpd_gdz tj inner join " + JDBGeneral.DbHelper._ET + ".dbo.sj_et_xse xse on tj.etid=xse.etid";
                    strFields = "  xse.xm,xse.xb,xse.csrq,xse.fq_xm,xse.mq_xm,tj.* ";

                    //调用通用查询方法
                    dataReader = JDBGeneral.JImportData.JGetDataSet(keyid, from, strFields, rowStart, rowEnd, sortName, sortOrder, strWhere.ToString());
                    // Disposing a DataSet does not clear its tables, so it can still be converted
                    // to the grid JSON below.
                    dataReader.Dispose();

                    //写入Json
                    _json.Append(JGeneral.JString.DataSetToDataGrid(dataReader));

                    strCode = JGeneral.StatusCode._200;
                    strMsg = "数据获取成功";

                }


            }
            catch (Exception ex)
            {

                strMsg = JString.ReplaceAll(ex.Message.ToString());

            }
            return JString.CallBackCode(strCode, strMsg, "data", _json.ToString().TrimEnd(new char[] { ',' }));

        }

        /// <summary>
        /// Accepts only letters, digits, '_' and '.'. So "tj.rq" passes, while "rq desc" fails
        /// because of the space, and null or empty fails too.
        /// </summary>
        private static bool IsSortColumnName(string name)
        {
            if (string.IsNullOrEmpty(name))
                return false;
            foreach (char c in name)
            {
                if (!char.IsLetterOrDigit(c) && c != '_' && c != '.')
                    return false;
            }
            return true;
        }


        #endregion

        #region jbzl 基本档案表
        #region 打印  儿童基本档案
        /// <summary>
        /// 打印  
        /// 
        /// </summary>
        /// <returns></returns>
        public string jbzlPrint()
        {
            // Builds one flat print object for a child by merging three records that share the
            // etid: basic information, then the child record, then basic condition. Without print
            // permission, _json stays empty and data is blank.
            try
            {
                JObject JPrint = new JObject();
                if (bLoginCzy.AppCheckOperator(currentOperator, "sj_etbj_jbzl", "print", ref strCode, ref strMsg))
                {
                    string etid = requst["etid"];
                    ChildBasicInfo JbXx = ChildBasicBusiness.GetModel(currentOperator.yhid, etid);
                    if (JbXx != null)
                    {
                        // The basic-information row is first confirmed by GetModel and then
                        // fetched again by etid. The response is built from the first row of that
                        // filtered list.
                        List<ChildBasicInfo> JbzlXx = ChildBasicBusiness.GetModelFilter(currentOperator.yhid, " and etid='" + JbXx.etid + "'");
                        if (JbzlXx.Count > 0)
                        {
                            JPrint = JObject.Parse(JGeneral.JsonHelper.SerializeObject(JbzlXx[0]));
                            List<ChildRecord> yhXse = ChildInfoBusiness.GetModelFilter(currentOperator.yhid, " and etid='" + JbXx.etid + "'");
                            if (yhXse.Count > 0)
                            {
                                // With Merge's default settings, a same-named property from a
                                // later record replaces the earlier value, but a null in the later
                                // record does not overwrite it.
                                JPrint.Merge(JObject.Parse(JGeneral.JsonHelper.SerializeObject(yhXse[0])));
                            }
                            List<ChildBasicCondition> etJbjbqk = bSjetxsejbqk.GetModelFilter(currentOperator.yhid, " and etid='" + JbXx.etid + "'");
                            if (etJbjbqk.Count > 0)
                            {
                                JPrint.Merge(JObject.Parse(JGeneral.JsonHelper.SerializeObject(etJbjbqk[0])));
                            }

                            strCode = StatusCode._200;
                            strMsg = "数据读取成功";
                        }
                        else
                        {
                            strMsg = "没有找到对应的儿童基本资料数据";
                        }
                    }
                    else
                    {
                        strMsg = "没有找到对应的数据";
                    }
                    // The object is appended even when nothing was found, so data is then an empty
                    // object next to the not-found message.
                    _json.Append(JGeneral.JsonHelper.SerializeObject(JPrint));

                }
            }
            catch (Exception ex)
            {
                strMsg = JString.ReplaceAll(ex.Message.ToString());
            }
            // Unlike the other methods, _json is returned here without the trailing-comma trim.
            return JString.CallBackCode(strCode, strMsg, "data", _json.ToString());
        }
        #endregion
        #endregion

    }
    #endregion

}
