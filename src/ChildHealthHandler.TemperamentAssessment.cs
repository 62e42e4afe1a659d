/*
 * Handles requests that read, page, save, soft-delete and list assessment records
 * (AssessmentRecord and PersonAssessment) along with their detail rows. Each public handler first
 * checks the current operator's right on a table and action. It then reads parameters from requst
 * and leaves its outcome in the shared strCode, strMsg and _json, which JString.CallBackCode turns
 * into the returned string. Saves collect insert and update statements in a list and run them as
 * one transaction. Deletes set zt to 1 instead of removing rows, and reads and lists filter on
 * zt=0. Every handler catches its exceptions and reports the message through strMsg.
 */
using AppInterFace;
using JGeneral;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Data;
using System.Text;
using System.Threading.Tasks;
using System.Web;
using System.Web.Script.Serialization;
using System.Web.SessionState;
using DataModels;
using JDBGeneral;
using System.Linq;
namespace AppEtbj
{
    public partial class ChildHealthHandler
    {
        /// <summary>
        /// Builds one JSON object for an AssessmentRecord: the record's own properties, its active
        /// detail rows under pcxm_mxList, and then child fields from ChildRecord and ChildBasicInfo
        /// looked up by etid.
        /// </summary>
        public string shllRead()
        {
            JObject jobject = new JObject();
            try
            {
                // On a failed permission check it returns at once, with whatever strCode and
                // strMsg AppCheckOperator filled in and an empty data part.
                if (!BusinessLogic.bLoginCzy.AppCheckOperator(currentOperator, "sj_etzqfz_xwpd_sm", "browse", ref strCode, ref strMsg))
                {
                    return JString.CallBackCode(strCode, strMsg, "data", _json.ToString().TrimEnd(','));
                }
                string etid = requst["etid"];
                string pcid = requst["pcid"];
                AssessmentRecord model = new AssessmentRecord();
                ChildRecord xse = new ChildRecord();
                // jbzl is fetched up front but only decides, further down, whether zc and kh are
                // added.
                ChildBasicInfo jbzl = BusinessLogic.ChildBasicBusiness.GetModel(currentOperator.yhid, etid);
                model = BusinessLogic.bSjetzqfzxwpdsm.GetModel(currentOperator.yhid, pcid);
                if (model != null)
                {
                    // Merging the serialized record makes its properties top-level keys. When no
                    // record matches pcid, the object stays empty and the method still goes on to
                    // add details and child data.
                    jobject.Merge(JObject.Parse(JsonHelper.SerializeObject(model)));
                }
                // Only detail rows with zt=0 that belong to this pcid are read, ordered by xh
                // ascending. pcid is escaped before being placed in the filter text.
                List<AssessmentDetail> listMx = BusinessLogic.bSjetzqfzxwpdsmmx.GetModelFilter(currentOperator.yhid, "   and zt=0 and pcid='" + EscapeSqlText(pcid) + "' order by xh asc ");
                if (listMx.Count > 0)
                {
                    jobject.Add("pcxm_mxList", JArray.Parse(Newtonsoft.Json.JsonConvert.SerializeObject(listMx)));
                }
                else
                {
                    // With no rows, the value is the JSON string "[]" rather than an empty array,
                    // so clients receive a different JSON type in this case.
                    jobject.Add("pcxm_mxList", "[]");
                }

                xse = BusinessLogic.ChildInfoBusiness.GetModel(currentOperator.yhid, etid);
                if (xse != null)
                {
                    // JObject.Add throws when the name already exists. etid and sznl may already
                    // come from the merged record, so they are removed first and replaced with the
                    // child's values.
                    jobject.Remove("etid");
                    jobject.Remove("sznl");
                    jobject.Add("etid", xse.etid);
                    jobject.Add("xm", xse.xm);
                    jobject.Add("xb", xse.xb);
                    jobject.Add("mz", xse.mz);
                    jobject.Add("csrq", xse.csrq);
                    jobject.Add("jkda_bh", xse.jkda_bh);
                    jobject.Add("sfz_hm", xse.sfz_hm);
                    jobject.Add("cszm_bh", xse.cszm_bh);
                    jobject.Add("jtzz_dqfhmc", xse.jtzz_dqfhmc);
                    jobject.Add("jtzz_mx", xse.jtzz_mx);
                    jobject.Add("fq_xm", xse.fq_xm);
                    jobject.Add("lxdh_fq", xse.lxdh_fq);
                    jobject.Add("mq_xm", xse.mq_xm);
                    jobject.Add("lxdh_mq", xse.lxdh_mq);
                    // sznl is recomputed from the birth date up to the current time, not up to the
                    // record's own date.
                    jobject.Add("sznl", BusinessLogic.ChildBasicBusiness.SZNL(xse.csrq, DateTime.Now));
                    if (jbzl != null)
                    {
                        // zc comes from the child record's csqk_zc flag, but it is written only
                        // when a ChildBasicInfo row also exists. kh comes from that row.
                        jobject.Add("zc", xse.csqk_zc ? "是" : "否");
                        jobject.Add("kh", jbzl.kh);

                    }

                }

                // The success code and the JSON payload are set only when nothing has put a
                // message into strMsg.
                if (string.IsNullOrEmpty(strMsg))
                {
                    strCode = StatusCode._200;
                    strMsg = "数据读取成功";
                    _json.Append(JsonHelper.SerializeObject(jobject));
                }
            }
            catch (Exception ex)
            {
                // Any exception ends here. Its message, passed through JString.ReplaceAll, becomes
                // strMsg, and strCode keeps its earlier value.
                strMsg = JString.ReplaceAll(ex.Message.ToString());
            }
            return JString.CallBackCode(strCode, strMsg, "data", _json.ToString().TrimEnd(','));
        }
        /// <summary>
        /// Returns one page of rows from the dm_etzqfz_shshnl table, with optional fz and yl1
        /// filters.
        /// </summary>
        public string shllxmList()
        {
            try
            {


                if (BusinessLogic.bLoginCzy.AppCheckOperator(currentOperator, "dm_etzqfz_shshnl", "browse", ref strCode, ref strMsg))
                {
                    // strMsg is cleared after a passing permission check, so any later message
                    // comes only from this method.
                    strMsg = string.Empty;
                    string tableNames = string.Empty;
                    string headers = string.Empty;
                    StringBuilder sbWhere = new StringBuilder();
                    if (!string.IsNullOrEmpty(requst["page"]))
                    {
                        // A page value that is not numeric makes Convert.ToInt32 throw, which
                        // lands in the catch. With no page parameter, the existing _pageCurrent is
                        // used.
                        _pageCurrent = Convert.ToInt32(requst["page"]);
                    }
                    if (_pageCurrent > 0)
                    {
                        // Rows are numbered from 1. For example, page 3 with a _pageSize of 20
                        // gives rowStart 41 and rowEnd 60.
                        rowStart = (_pageCurrent - 1) * _pageSize + 1;
                        rowEnd = _pageCurrent * _pageSize;
                    }
                    DataSet dsData = new DataSet();
                    if (!string.IsNullOrEmpty(requst["fz"]))
                    {
                        sbWhere.Append(" and fz='" + EscapeSqlText(requst["fz"]) + "'");
                    }
                    if (!string.IsNullOrEmpty(requst["yl1"]))
                    {
                        // The requested value must lie inside each row's inclusive yl1..yl2 range,
                        // because SQL BETWEEN includes both ends.
                        sbWhere.Append(" and '" + EscapeSqlText(requst["yl1"]) + "'  BETWEEN yl1 and yl2");
                    }
                    tableNames = DbHelper._ET + ".dbo.dm_etzqfz_shshnl";
                    headers = "* ";

                    // Rows are keyed on sjid and sorted by xh descending, and only rows rowStart
                    // through rowEnd are returned.
                    dsData = JImportData.JGetDataSet("sjid", tableNames, headers, rowStart, rowEnd, "xh", "desc", sbWhere.ToString());
                    dsData.Dispose();
                    // The whole returned table is converted, since paging has already been applied
                    // in the query.
                    _json.Append(JString.DataTableToDataGrid(dsData.Tables[0], 0, dsData.Tables[0].Rows.Count));
                    strCode = StatusCode._200;
                    strMsg = "数据获取成功";
                }
            }
            catch (Exception ex)
            {
                strMsg = JString.ReplaceAll(ex.Message);

            }
            return JString.CallBackCode(strCode, strMsg, "data", _json.ToString().TrimEnd(','));
        }
        /// <summary>
        /// Inserts or updates one PersonAssessment and its detail rows from the request, then runs
        /// every statement in a single transaction.
        /// </summary>
        public string qzcpSave()
        {
            try
            {
                if (BusinessLogic.bLoginCzy.AppCheckOperator(currentOperator, "sj_etzqfz_rgcy_qzlb", "add", ref strCode, ref strMsg))
                {

                    ArrayList sqls = new ArrayList();
                    ArrayList ListRz = new ArrayList();
                    PersonAssessment qzcp = new PersonAssessment();
                    sj_etzqfz_rgcy_qzlbmx qzcpmx = new sj_etzqfz_rgcy_qzlbmx();
                    ChildRecord xse = new ChildRecord();
                    string pcid = requst["pcid"];
                    string etid = requst["etid"];
                        // The child record is loaded before either branch because qzcpWriteModel
                        // reads its birth date and xb.
                        xse = BusinessLogic.ChildInfoBusiness.GetModel(currentOperator.yhid, etid);
                    bool blAdd = false;
                    //普查项目新增或修改
                    if (!string.IsNullOrEmpty(requst["pcid"]))
                    {
                        blAdd = false;
                        qzcp = BusinessLogic.bSjetzqfzrgcyqzlb.GetModel(currentOperator.yhid, pcid);
                        if (qzcp != null)
                        {
                            // A record from another unit only sets strMsg here. The statements are
                            // still built, but the strMsg check before execution then skips the
                            // transaction and reports failure.
                            if (qzcp.dwid != currentOperator.dwid)
                            {
                                strMsg = "非本单位数据不能修改！";
                            }
                            qzcp.last_modified = DateTime.Now;
                        }
                    }
                    else
                    {
                        blAdd = true;
                        qzcp = new PersonAssessment();
                        // A new record gets its pcid before the detail loop runs, because every
                        // new detail row copies qzcp.pcid.
                        qzcp.pcid = JImportData.GetTableid(currentOperator.dwid);
                        qzcp.yhid = currentOperator.yhid;
                        qzcp.etid = requst["etid"];
                        qzcp.cjczyxm = currentOperator.xm;
                        qzcp.dwid = currentOperator.dwid;
                        qzcp.last_modified = DateTime.Now;
                        qzcp.bbh = DateTime.Now;
                        qzcp.zt = 0;
                        qzcp.dwid = currentOperator.dwid;
                        qzcp.cjrq = DateTime.Now;
                    }
                     

                  // qzcpWriteModel changes qzcp in place, so its return value is not needed here.
                  qzcpWriteModel(qzcp, xse);
                  //遍历子表数据
                    string data = requst["data"];
                    // data must be a JSON array. A missing or non-array value makes the parse or
                    // the cast throw, which ends in the outer catch.
                    var array = (JArray)JsonConvert.DeserializeObject(data);
                   foreach (JToken mx in array)
                    {
                        // A row that carries sjid updates an existing detail row. A row without
                        // sjid is inserted as a new one.
                        if (mx["sjid"] != null)
                        {
                            qzcpmx = BusinessLogic.bSjetzqfzrgcyqzlbmx.GetModel(currentOperator.yhid, mx["sjid"].ToString());
                            // When no detail row matches the given sjid, that entry is skipped
                            // without a message.
                            if (qzcpmx != null)
                            {
                                // Each entry must carry xh, dm, mc, bsy, jg and pf keys. A missing
                                // key returns null and ToString throws. xh and pf must fit a byte
                                // (0 to 255), or Convert.ToByte throws.
                                if (!string.IsNullOrEmpty(mx["xh"].ToString())) { qzcpmx.xh = Convert.ToByte(mx["xh"]); }
                                 // lb is used when present; otherwise the value comes from lbdm.
                                 qzcpmx.lbdm = mx["lb"] == null ? mx["lbdm"].ToString() : mx["lb"].ToString();
                                qzcpmx.dm = mx["dm"].ToString();
                                qzcpmx.mc = mx["mc"].ToString();
                                // Only the strings true or True set bsy to true. Any other
                                // non-empty text sets false, and an empty value leaves bsy
                                // unchanged.
                                if (!string.IsNullOrEmpty(mx["bsy"].ToString())) { if (mx["bsy"].ToString() == "true" || mx["bsy"].ToString() == "True") qzcpmx.bsy = true; else qzcpmx.bsy = false; }
                                qzcpmx.jg = mx["jg"].ToString();
                                if (!string.IsNullOrEmpty(mx["pf"].ToString())) { qzcpmx.pf = Convert.ToByte(mx["pf"]); }
                                qzcpmx.zt = 0;
                                qzcpmx.dwid = currentOperator.dwid;
                                qzcpmx.bbh = DateTime.Now;
                                qzcpmx.last_modified = DateTime.Now;
                                sqls.Add(BusinessLogic.bSjetzqfzrgcyqzlbmx.UpdateSql(qzcpmx));

                            }

                        }
                        else
                        {
                            // A new detail row gets its own id from GetTableid and is tied to the
                            // parent through qzcp.pcid.
                            qzcpmx = new sj_etzqfz_rgcy_qzlbmx();
                            qzcpmx.sjid = JImportData.GetTableid(currentOperator.dwid);
                            qzcpmx.yhid = currentOperator.yhid;
                            qzcpmx.pcid = qzcp.pcid;
                            if (!string.IsNullOrEmpty(mx["xh"].ToString())) { qzcpmx.xh = Convert.ToByte(mx["xh"]); }
                            qzcpmx.lbdm = mx["lb"] == null? mx["lbdm"].ToString(): mx["lb"].ToString();
                            qzcpmx.dm = mx["dm"].ToString();
                            qzcpmx.mc = mx["mc"].ToString();
                            if (!string.IsNullOrEmpty(mx["bsy"].ToString())) { if (mx["bsy"].ToString() == "true" || mx["bsy"].ToString() == "True") qzcpmx.bsy = true; else qzcpmx.bsy = false; }
                            qzcpmx.jg = mx["jg"].ToString();                     
                            if (!string.IsNullOrEmpty(mx["pf"].ToString())) { qzcpmx.pf = Convert.ToByte(mx["pf"]); } 
                            qzcpmx.zt = 0;
                            qzcpmx.dwid = currentOperator.dwid;
                            qzcpmx.bbh = DateTime.Now;
                            qzcpmx.last_modified = DateTime.Now;
                            sqls.Add(BusinessLogic.bSjetzqfzrgcyqzlbmx.AddSql(qzcpmx));
                        }

                    }
                   //写入主表;
                    if (blAdd)
                    {
                        // The parent statement is appended after the detail statements, and
                        // ExecuteSqlTran runs the whole list as one batch.
                        sqls.Add(BusinessLogic.bSjetzqfzrgcyqzlb.AddSql(qzcp));
                    }
                    else
                    {
                        sqls.Add(BusinessLogic.bSjetzqfzrgcyqzlb.UpdateSql(qzcp));
                    }
                    if (string.IsNullOrEmpty(strMsg))
                    {
                        DbHelper.ExecuteSqlTran(sqls);
                        strCode = StatusCode._200;
                        strMsg = "数据保存成功";
                        //写入日志
                        Task TaskRz = new Task(() =>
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
                                BusinessLogic.bRzexcption.WriteExcption("edit", ex, currentOperator);
                            }
                        });
                        // The log task is started and not awaited, so the response does not wait
                        // for it. Its failures go to bRzexcption instead of to the caller.
                        TaskRz.Start();
                    }
                    else
                    {
                        // This path is reached when an earlier step, such as the unit check, put a
                        // message in strMsg. That message is replaced with a generic failure text
                        // and code 400.
                        strCode = StatusCode._400;
                        strMsg = "数据保存失败！";
                    }
                }
            }
            catch (Exception ex)
            {
                strMsg = JString.ReplaceAll(ex.Message.ToString());
            }

            string str = JString.CallBackCode(strCode, strMsg, "data", _json.ToString().TrimEnd(','));
            return str;

        }
        /// <summary>
        /// Copies request fields onto the given PersonAssessment and fills in derived age values,
        /// using xse for the birth date and xb. It returns the same instance it was given.
        /// </summary>
        public PersonAssessment qzcpWriteModel(PersonAssessment pcxm, ChildRecord xse)
        {
            // rq is set first because the nl, sznl and yl fallbacks below are computed from
            // pcxm.rq.
            if (!string.IsNullOrEmpty(requst["rq"])) pcxm.rq = JString.GMTToLocal(requst["rq"]);
            // When nl, sznl or yl are absent, they are derived from the child's birth date up to
            // rq. A null csrq makes the cast throw.
            if (!string.IsNullOrEmpty(requst["nl"])) pcxm.nl = Convert.ToByte(requst["nl"]); else pcxm.nl = Convert.ToByte(BusinessLogic.ChildBasicBusiness.getYears((DateTime)xse.csrq, pcxm.rq));
            if (!string.IsNullOrEmpty(requst["sznl"])) pcxm.sznl = requst["sznl"]; else pcxm.sznl = BusinessLogic.ChildBasicBusiness.SZNL((DateTime)xse.csrq, pcxm.rq);
            if (!string.IsNullOrEmpty(requst["yl"])) pcxm.yl = Convert.ToInt32(requst["yl"]); else pcxm.yl = Convert.ToInt32(BusinessLogic.ChildBasicBusiness.getMonths((DateTime)xse.csrq, pcxm.rq));
            if (!string.IsNullOrEmpty(requst["nl_jztl_sznl"])) pcxm.nl_jztl_sznl = requst["nl_jztl_sznl"]; 
            if (!string.IsNullOrEmpty(requst["nl_jztl_yl"])) pcxm.nl_jztl_yl = Convert.ToInt32(requst["nl_jztl_yl"]);
            // Fields assigned without an IsNullOrEmpty guard take null when the parameter is
            // absent, which clears any value stored on an edited record.
            pcxm.scnl = requst["scnl"];
            pcxm.xb = xse.xb;
            pcxm.lbdm = requst["lbdm"];
            pcxm.lbmc = requst["lbmc"];
            // lbdm selects a fixed yl1..yl2 pair. For example, qzlby3_7 gives 37 and 95 and
            // qzlby8_12 gives 96 and 144. qzlbm5_11 and any unlisted code get 0 and 0.
            if (pcxm.lbdm == "qzlby1_3")
            { pcxm.yl1 = 12; pcxm.yl2 = 36; }
            else if (pcxm.lbdm == "qzlbm5_11")
            { pcxm.yl1 = 0; pcxm.yl2 = 0; }
            else if (pcxm.lbdm == "qzlbm1_4")
            { pcxm.yl1 = 1; pcxm.yl2 = 4; }
            else if (pcxm.lbdm == "qzlby8_12")
            { pcxm.yl1 = 96; pcxm.yl2 = 144; }
            else if (pcxm.lbdm == "qzlby3_7")
            { pcxm.yl1 = 37; pcxm.yl2 = 95; }
            else
            {
                pcxm.yl1 = 0;
                pcxm.yl2 = 0;
            }
            // A numeric pcys is taken as a personnel id and replaced with that person's name.
            // Non-numeric text is stored as given. A numeric id with no match makes .xm throw.
            if (!string.IsNullOrEmpty(requst["pcys"]) && IsNumberic(requst["pcys"]))
            {
                pcxm.pcys = BusinessLogic.UnitPersonnelBll.GetModel(currentOperator.yhid, requst["pcys"]).xm;
            }
            else
            { 
                pcxm.pcys = requst["pcys"];
            }
            // A numeric pcdwid is stored and its unit name is looked up into pcdw. Otherwise the
            // raw text goes into pcdw and pcdwid keeps its previous value.
            if (!string.IsNullOrEmpty(requst["pcdwid"]) && IsNumberic(requst["pcdwid"]))
            {
                pcxm.pcdwid =  requst["pcdwid"];
                pcxm.pcdw = BusinessLogic.bDmxtgldwdm.GetModel(currentOperator.yhid, requst["pcdwid"]).mc;
            }
            else
            {
                pcxm.pcdw = requst["pcdwid"];
            }
            if (!string.IsNullOrEmpty(requst["sg"])) pcxm.sg = Convert.ToDecimal(requst["sg"]);
            if (!string.IsNullOrEmpty(requst["tz"])) pcxm.tz = Convert.ToDecimal(requst["tz"]); 
            // Each vN_jg is parsed as a decimal only when present, while each matching vN_jl text
            // is always overwritten.
            if (!string.IsNullOrEmpty(requst["v1_jg"])) pcxm.v1_jg = Convert.ToDecimal(requst["v1_jg"]);
            pcxm.v1_jl = requst["v1_jl"];
            if (!string.IsNullOrEmpty(requst["v2_jg"])) pcxm.v2_jg = Convert.ToDecimal(requst["v2_jg"]);
            pcxm.v2_jl = requst["v2_jl"];
            if (!string.IsNullOrEmpty(requst["v3_jg"])) pcxm.v3_jg = Convert.ToDecimal(requst["v3_jg"]);
            pcxm.v3_jl = requst["v3_jl"];
            if (!string.IsNullOrEmpty(requst["v4_jg"])) pcxm.v4_jg = Convert.ToDecimal(requst["v4_jg"]);
            pcxm.v4_jl = requst["v4_jl"];
            if (!string.IsNullOrEmpty(requst["v5_jg"])) pcxm.v5_jg = Convert.ToDecimal(requst["v5_jg"]);
            pcxm.v5_jl = requst["v5_jl"];
            if (!string.IsNullOrEmpty(requst["v6_jg"])) pcxm.v6_jg = Convert.ToDecimal(requst["v6_jg"]);
            pcxm.v6_jl = requst["v6_jl"];
            if (!string.IsNullOrEmpty(requst["v7_jg"])) pcxm.v7_jg = Convert.ToDecimal(requst["v7_jg"]);
            pcxm.v7_jl = requst["v7_jl"];
            if (!string.IsNullOrEmpty(requst["v8_jg"])) pcxm.v8_jg = Convert.ToDecimal(requst["v8_jg"]);
            pcxm.v8_jl = requst["v8_jl"];
            if (!string.IsNullOrEmpty(requst["v9_jg"])) pcxm.v9_jg = Convert.ToDecimal(requst["v9_jg"]);
            pcxm.v9_jl = requst["v9_jl"];
            // wb follows the same rule as bsy: only true or True give true, other non-empty text
            // gives false, and empty leaves it unchanged.
            if (!string.IsNullOrEmpty(requst["wb"])) {if (requst["wb"].ToString() == "true" || requst["wb"].ToString() == "True") pcxm.wb = true; else pcxm.wb = false; }
            pcxm.qzlx = requst["qzlx"];
            pcxm.zdjy = requst["zdjy"];
            pcxm.bz = requst["bz"];
            if (!string.IsNullOrEmpty(requst["yyrq"])) pcxm.yyrq = JString.GMTToLocal(requst["yyrq"]);
            // yyys is resolved the same way as pcys: numeric values become a personnel name and
            // other text is kept.
            if (!string.IsNullOrEmpty(requst["yyys"]) && IsNumberic(requst["yyys"]))
            {
                pcxm.yyys = BusinessLogic.UnitPersonnelBll.GetModel(currentOperator.yhid, requst["yyys"]).xm;
            }
            else
            {
                pcxm.yyys = requst["yyys"];
            }
            return pcxm;
        }

        /// <summary>
        /// Soft-deletes one PersonAssessment by pcid, provided it belongs to the operator's unit.
        /// </summary>
        public string qzcpDelete()
        {
            try
            {
                if (BusinessLogic.bLoginCzy.AppCheckOperator(currentOperator, "sj_etzqfz_rgcy_qzlb", "delete", ref strCode, ref strMsg))
                {
                    strMsg = string.Empty;
                    string pcid = requst["pcid"];
                    if (!string.IsNullOrEmpty(pcid))
                    {
                        PersonAssessment qzcp = BusinessLogic.bSjetzqfzrgcyqzlb.GetModel(currentOperator.yhid, pcid);
                        if (qzcp != null)
                        {
                            // Only records whose dwid matches the operator's unit may be deleted.
                            // Others get a refusal message and no statement is run.
                            if (qzcp.dwid == currentOperator.dwid)
                            {
                                ArrayList sql = new ArrayList();
                                // The row is kept. zt=1 hides it from the zt=0 filters used by the
                                // reads and lists, and the deleting operator and time are
                                // recorded.
                                qzcp.zt = 1;
                                qzcp.scczyxm = currentOperator.xm;
                                qzcp.scrq = DateTime.Now;
                                sql.Add(BusinessLogic.bSjetzqfzrgcyqzlb.UpdateSql(qzcp));
                                // The batch is executed only when ExecuteSqlTranVal returns true.
                                // When it returns false, strMsg holds whatever that call set and
                                // strCode is left unchanged.
                                if (DbHelper.ExecuteSqlTranVal(sql, ref strMsg))
                                {
                                    DbHelper.ExecuteSqlTran(sql);
                                    strCode = StatusCode._200;
                                    strMsg = "数据删除成功";
                                }
                            }
                            else
                            {
                                strMsg = "非本单位数据不能删除！";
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
            // The data part is always an empty array, whatever the outcome.
            return JString.CallBackCode(strCode, strMsg, "data", "[]");
        }
        /// <summary>
        /// Returns one page of active PersonAssessment rows joined with child fields, filtered by
        /// optional date, name, sex, mother, birth date, type, result and etid parameters.
        /// </summary>
        public string GetScreeningGrid()
        {
            try
            {

                if (BusinessLogic.bLoginCzy.AppCheckOperator(currentOperator, "sj_etzqfz_rgcy_qzlb", "browse", ref strCode, ref strMsg))
                {
                    strMsg = string.Empty;
                    string tableNames = string.Empty;
                    string headers = string.Empty;
                    StringBuilder sbWhere = new StringBuilder();
                    if (!string.IsNullOrEmpty(requst["page"]))
                    {
                        _pageCurrent = Convert.ToInt32(requst["page"]);
                    }
                    if (_pageCurrent > 0)
                    {
                        rowStart = (_pageCurrent - 1) * _pageSize + 1;
                        rowEnd = _pageCurrent * _pageSize;
                    }
                    DataSet dsData = new DataSet();
                    // Only records that have not been soft-deleted are listed.
                    sbWhere.Append(" and qzcp.zt=0 ");
                    if (!string.IsNullOrEmpty(requst["rq"]))
                    {
                        // rq is given as "start,end", and either part may be empty to leave that
                        // side of the range open.
                        string ksrq = requst["rq"].Split(',').Length >= 1 ? requst["rq"].Split(',')[0] : "";
                        string jzrq = requst["rq"].Split(',').Length > 1 ? requst["rq"].Split(',')[1] : "";
                        if (!string.IsNullOrEmpty(ksrq))
                        {
                            sbWhere.Append(" and qzcp.rq>=''" + JString.GMTToLocal(ksrq).ToString("yyyy-MM-dd") + "''");
                        }
                        if (!string.IsNullOrEmpty(jzrq))
                        {
                            // The end bound adds one day and uses a strict less-than, so the
                            // entire end date is included, whatever its time of day.
                            sbWhere.Append(" and qzcp.rq<''" + JString.GMTToLocal(jzrq).AddDays(1).ToString("yyyy-MM-dd") + "''");
                        }
                    }
                    if (!string.IsNullOrEmpty(requst["xm"]))
                    {
                        // Filters in this method wrap values in doubled quotes and escape them
                        // twice. A new filter added here should follow the same form as its
                        // neighbours.
                        sbWhere.Append(" and xse.xm=''" + EscapeSqlText(EscapeSqlText(requst["xm"])) + "''");
                    }
                    if (!string.IsNullOrEmpty(requst["xb"]))
                    {
                        sbWhere.Append(" and xse.xb=''" + EscapeSqlText(EscapeSqlText(requst["xb"])) + "''");
                    }
                    if (!string.IsNullOrEmpty(requst["mq_xm"]))// 母亲姓名   
                    {
                        sbWhere.Append(" and xse.mq_xm=''" + EscapeSqlText(EscapeSqlText(requst["mq_xm"])) + "''");
                    }
                    if (!string.IsNullOrEmpty(requst["csrq"])) // 出生日期  
                    {
                        string ksrq = requst["csrq"].Split(',').Length >= 1 ? requst["csrq"].Split(',')[0] : "";
                        string jzrq = requst["csrq"].Split(',').Length > 1 ? requst["csrq"].Split(',')[1] : "";
                        if (!string.IsNullOrEmpty(ksrq))
                        {
                            sbWhere.Append(" and xse.csrq>=''" + JString.GMTToLocal(ksrq).ToString("yyyy-MM-dd") + "''");
                        }
                        if (!string.IsNullOrEmpty(jzrq))
                        {
                            sbWhere.Append(" and xse.csrq<''" + JString.GMTToLocal(jzrq).AddDays(1).ToString("yyyy-MM-dd") + "''");
                        }
                    }
                    if (!string.IsNullOrEmpty(requst["qzlx"]))
                    {
                        // qzlx and pgjg are not qualified with a table alias, so each must exist
                        // in only one of the joined tables, or SQL reports an ambiguous column.
                        sbWhere.Append(" and qzlx=''" + EscapeSqlText(EscapeSqlText(requst["qzlx"])) + "'' ");
                    }
                    if (!string.IsNullOrEmpty(requst["pgjg"]))
                    {
                        sbWhere.Append(" and pgjg=''" + EscapeSqlText(EscapeSqlText(requst["pgjg"])) + "'' ");
                    }
                    if (!string.IsNullOrEmpty(requst["etid"]))
                    {
                        sbWhere.Append(" and xse.etid=''" + EscapeSqlText(EscapeSqlText(requst["etid"])) + "'' ");
                    }
                    // The inner joins drop any record whose child has no ChildRecord row or no
                    // ChildBasicInfo row with zt=0.
                    tableNames = DbHelper._ET + ".dbo.sj_etzqfz_rgcy_qzlb qzcp inner join " + DbHelper._ET + ".dbo.sj_et_xse xse on qzcp.etid=xse.etid " +
                        " inner join "+ DbHelper._ET + ".dbo.sj_etbj_jbzl jbzl on jbzl.etid=xse.etid and jbzl.zt=0 ";
                    headers = @"xse.xm,xse.mq_xm,xse.fq_xm,xse.csrq,
                                xse.jtzz_dqfhmc,xse.jtzz_mx,
                                xse.hkdz_dqfhmc,xse.lxdh,jbzl.zc,
                                qzcp.* ";

                    // Rows are keyed on qzcp.pcid and sorted by rq descending, and only rows
                    // rowStart through rowEnd are returned.
                    dsData = JImportData.JGetDataSet("qzcp.pcid", tableNames, headers, rowStart, rowEnd, "rq", "desc", sbWhere.ToString());
                    dsData.Dispose();
                    _json.Append(JString.DataTableToDataGrid(dsData.Tables[0], 0, dsData.Tables[0].Rows.Count));
                    strCode = StatusCode._200;
                    strMsg = "数据获取成功";
                }
            }
            catch (Exception ex)
            {
                strMsg = JString.ReplaceAll(ex.Message);

            }
            return JString.CallBackCode(strCode, strMsg, "data", _json.ToString().TrimEnd(','));
        }

        /// <summary>
        /// Works like shllRead, but for a PersonAssessment and its detail rows. It merges the
        /// record, adds pcxm_mxList, and then overlays child fields.
        /// </summary>
        public string qzcpRead()
        {
            JObject jobject = new JObject();
            try
            {
                if (!BusinessLogic.bLoginCzy.AppCheckOperator(currentOperator, "sj_etzqfz_rgcy_qzlb", "browse", ref strCode, ref strMsg))
                {
                    return JString.CallBackCode(strCode, strMsg, "data", _json.ToString().TrimEnd(','));
                }
                string etid = requst["etid"];
                string pcid = requst["pcid"];
                PersonAssessment model = new PersonAssessment();
                ChildRecord xse = new ChildRecord();
                ChildBasicInfo jbzl = BusinessLogic.ChildBasicBusiness.GetModel(currentOperator.yhid, etid);
                model = BusinessLogic.bSjetzqfzrgcyqzlb.GetModel(currentOperator.yhid, pcid);
                if (model != null)
                {
                    jobject.Merge(JObject.Parse(JsonHelper.SerializeObject(model)));
                }
                List<sj_etzqfz_rgcy_qzlbmx> listMx = BusinessLogic.bSjetzqfzrgcyqzlbmx.GetModelFilter(currentOperator.yhid, "   and zt=0 and pcid='" + EscapeSqlText(pcid) + "' order by xh asc ");
                if (listMx.Count > 0)
                {
                    jobject.Add("pcxm_mxList", JArray.Parse(Newtonsoft.Json.JsonConvert.SerializeObject(listMx)));
                }
                else
                {
                    jobject.Add("pcxm_mxList", "[]");
                }

                xse = BusinessLogic.ChildInfoBusiness.GetModel(currentOperator.yhid, etid);
                if (xse != null)
                {
                    jobject.Remove("etid");
                    jobject.Remove("sznl");
                    jobject.Add("etid", xse.etid);
                    jobject.Add("xm", xse.xm);
                    // The serialized PersonAssessment can already hold xb, since qzcpWriteModel
                    // sets it. The indexer overwrites that value, where Add would throw on the
                    // duplicate name.
                    jobject["xb"] = xse.xb;
                    jobject.Add("mz", xse.mz);
                    jobject.Add("csrq", xse.csrq);
                    jobject.Add("jkda_bh", xse.jkda_bh);
                    jobject.Add("sfz_hm", xse.sfz_hm);
                    jobject.Add("cszm_bh", xse.cszm_bh);
                    jobject.Add("jtzz_dqfhmc", xse.jtzz_dqfhmc);
                    jobject.Add("jtzz_mx", xse.jtzz_mx);
                    jobject.Add("fq_xm", xse.fq_xm);
                    jobject.Add("lxdh_fq", xse.lxdh_fq);
                    jobject.Add("mq_xm", xse.mq_xm);
                    jobject.Add("lxdh_mq", xse.lxdh_mq);
                    // As in shllRead, sznl here is measured from the birth date to the current
                    // time, replacing the stored value.
                    jobject.Add("sznl", BusinessLogic.ChildBasicBusiness.SZNL(xse.csrq, DateTime.Now));
                    if (jbzl != null)
                    {
                        jobject.Add("zc", xse.csqk_zc ? "是" : "否");
                        jobject.Add("kh", jbzl.kh);

                    }

                }

                if (string.IsNullOrEmpty(strMsg))
                {
                    strCode = StatusCode._200;
                    strMsg = "数据读取成功";
                    _json.Append(JsonHelper.SerializeObject(jobject));
                }
            }
            catch (Exception ex)
            {
                strMsg = JString.ReplaceAll(ex.Message.ToString());
            }
            return JString.CallBackCode(strCode, strMsg, "data", _json.ToString().TrimEnd(','));
        }

    }
}
