/*
 * Serves list, read, save and delete requests for gesell records (list and read only) and for
 * AdhdScreening headers with their AdhdItem rows. Every method reads its parameters from requst,
 * takes the user id, unit and name from currentOperator, appends its payload to the shared _json
 * builder and ends with CallBackCode, which wraps strCode, strMsg and the data. The list methods
 * build a filter string of conditions that each start with and, then hand it with a joined table
 * expression to JImportData.JGetDataSet for one page of rows. ddzSave calls ddzWriteModel to copy
 * header fields from the request, then queues item and header statements into one list that
 * DbHelper.ExecuteSqlTran commits together. Any exception is caught, and its message, passed
 * through ReplaceAll, becomes strMsg.
 */
using DataModels;
using BusinessLogic;
using JDBGeneral;
using JGeneral;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Text;
using System.Threading.Tasks;
using System.Web;
using static JGeneral.JString;
using static JDBGeneral.JCzyqx;

namespace AppEtbj
{
    public partial class ChildHealthHandler
    {
        /// <summary>
        /// Returns one page of gesell rows joined with the child record (xse) and the active
        /// basic-info row (jbzl.zt=0), newest rq first. A child with no active jbzl row is left out
        /// by the inner join.
        /// </summary>
        public string gesellGrid()
        {
            try
            {
                // The browse right on sj_etzqfz_gesell gates the whole query. When the check
                // fails, strCode and strMsg keep whatever AppCheckOperator set, and no data is
                // appended.
                if (bLoginCzy.AppCheckOperator(currentOperator, "sj_etzqfz_gesell", "browse", ref strCode, ref strMsg))
                {
                    strMsg = string.Empty;
                    string strTable = string.Empty;
                    string strColumn = string.Empty;
                    StringBuilder sbFilter = new StringBuilder();

                    if (!string.IsNullOrEmpty(requst["page"]))
                    {
                        _pageCurrent = Convert.ToInt32(requst["page"]);
                    }
                    // Page numbers are 1-based and map to an inclusive row window. With a page
                    // size of 20, page 3 gives rowStart 41 and rowEnd 60. When _pageCurrent is not
                    // above zero, rowStart and rowEnd keep their current values.
                    if (_pageCurrent > 0)
                    {
                        rowStart = (_pageCurrent - 1) * _pageSize + 1;
                        rowEnd = _pageCurrent * _pageSize;
                    }
                    DataSet ds = new DataSet();
                    if (!string.IsNullOrEmpty(requst["csrq"]))
                    {
                        // The range arrives as start,end. Split always yields at least one
                        // element, so time1 is the text before the first comma, and time2 is empty
                        // when there is no comma. Either side may be left blank for an open range.
                        string time1 = (requst["csrq"].Split(',').Length > 0 ? requst["csrq"].Split(',')[0] : "");
                        string time2 = (requst["csrq"].Split(',').Length > 1 ? requst["csrq"].Split(',')[1] : "");
                        if (!string.IsNullOrEmpty(time1))
                        {
                            sbFilter.Append(" and xse.csrq>='" + JString.GMTToLocal(time1).ToString("yyyy-MM-dd") + "'");
                        }
                        if (!string.IsNullOrEmpty(time2))
                        {
                            // The end bound is the next day with a strict less-than, so every time
                            // on the chosen end day matches: an end of day D becomes csrq < D+1.
                            sbFilter.Append(" and xse.csrq<'" + JString.GMTToLocal(time2).AddDays(1).ToString("yyyy-MM-dd") + "'");
                        }
                    }
                    // The rq range follows the same start,end parsing and the same inclusive
                    // end-day rule as csrq.
                    if (!string.IsNullOrEmpty(requst["rq"]))
                    {
                        string time1 = (requst["rq"].Split(',').Length > 0 ? requst["rq"].Split(',')[0] : "");
                        string time2 = (requst["rq"].Split(',').Length > 1 ? requst["rq"].Split(',')[1] : "");
                        if (!string.IsNullOrEmpty(time1))
                        {
                            sbFilter.Append(" and gesell.rq>='" + JString.GMTToLocal(time1).ToString("yyyy-MM-dd") + "'");
                        }
                        if (!string.IsNullOrEmpty(time2))
                        {
                            sbFilter.Append(" and gesell.rq<'" + JString.GMTToLocal(time2).AddDays(1).ToString("yyyy-MM-dd") + "'");
                        }
                    }
                    if (!string.IsNullOrEmpty(requst["xm"]))
                    {
                        // These text filters are exact equality matches on the value after
                        // EscapeSqlText.
                        sbFilter.Append(" and xse.xm='" + EscapeSqlText(requst["xm"]) + "'");
                    }
                    if (!string.IsNullOrEmpty(requst["xb"]))
                    {
                        sbFilter.Append(" and xse.xb='" + EscapeSqlText(requst["xb"]) + "'");
                    }
                    if (!string.IsNullOrEmpty(requst["mq_xm"]))
                    {
                        sbFilter.Append(" and xse.mq_xm='" + EscapeSqlText(requst["mq_xm"]) + "'");
                    }
                    if (!string.IsNullOrEmpty(requst["wb"]))
                    {
                        // Only the two literal values map to wb=1 and wb=0; any other non-empty
                        // value adds no condition.
                        if (requst["wb"] == "是")
                            sbFilter.Append(" and gesell.wb=1 ");
                        else if (requst["wb"] == "否")
                            sbFilter.Append(" and gesell.wb=0 ");
                    }

                    if (!string.IsNullOrEmpty(requst["etid"]))
                    {
                        sbFilter.Append(" and xse.etid='" + EscapeSqlText(requst["etid"]) + "' ");
                    }
                    // The filter conditions refer to the aliases gesell, xse and jbzl, so these
                    // must match the aliases declared in this table expression.
                    strTable = DbHelper._ET + ".dbo.sj_etzqfz_gesell gesell " +
                        "inner join " + DbHelper._ET + ".dbo.sj_et_xse xse on gesell.etid=xse.etid " +
                        " inner join " + DbHelper._ET + ".dbo.sj_etbj_jbzl jbzl on jbzl.etid=xse.etid and jbzl.zt=0 ";
                    strColumn = "xse.xm,xse.xb,xse.mq_xm,xse.fq_xm,jbzl.zc,gesell.* ";
                    // Rows come back sorted on rq descending within the rowStart..rowEnd window,
                    // and the filter string is passed exactly as built.
                    ds = JImportData.JGetDataSet("gesell.pcid", strTable, strColumn, rowStart, rowEnd, "rq", "desc", sbFilter.ToString());
                    ds.Dispose();
                    // DataTableToDataGrid converts every returned row of the first table, index 0
                    // through Rows.Count, into the grid payload.
                    _json.Append(JString.DataTableToDataGrid(ds.Tables[0], 0, ds.Tables[0].Rows.Count));
                    this.strCode = StatusCode._200;
                    this.strMsg = "数据获取成功";
                }
            }
            catch (Exception ex)
            {
                strMsg = ReplaceAll(ex.Message);
            }
            // Trailing commas are trimmed from _json before wrapping. On failure _json may be
            // empty, and strMsg then carries the reason.
            return CallBackCode(strCode, strMsg, "data", _json.ToString().TrimEnd(','));
        }


        /// <summary>
        /// Builds one JSON object for a gesell record: header fields looked up by pcid, its active
        /// sd and mx rows as arrays, then the child's details looked up by etid. This method makes
        /// no permission check, unlike gesellGrid.
        /// </summary>
        public string gesellRead()
        {
            JObject json = new JObject();
            try
            {
                string etid = requst["etid"];
                string pcid = requst["pcid"];
                sj_etzqfz_gesell model = new sj_etzqfz_gesell();
                sj_etzqfz_gesell_mx modelmx = new sj_etzqfz_gesell_mx();
                sj_etzqfz_gesell_sd modelsd = new sj_etzqfz_gesell_sd();
                ChildRecord modelxse = new ChildRecord();
                // etid and pcid are read independently; nothing checks that the record named by
                // pcid belongs to the child named by etid.
                ChildBasicInfo modeljbzl = ChildBasicBusiness.GetModel(currentOperator.yhid, etid);
                model = BusinessLogic.bSjetzqfzgesell.GetModel(currentOperator.yhid, pcid);
                if (model != null)
                {
                    // Merge copies every serialized header property, so a later Add must not
                    // repeat a key that is already present.
                    json.Merge(JObject.Parse(JsonHelper.SerializeObject(model)));
                }

                List<sj_etzqfz_gesell_sd> listsd = BusinessLogic.bSjetzqfzgesellsd.GetModelFilter(currentOperator.yhid, " and  pcid='" + EscapeSqlText(pcid) + "' and zt=0");
                // Each detail list is added only when it has rows, so gesellSdList and
                // gesellMxList are absent, not empty, when nothing matches.
                if (listsd.Count > 0)
                {
                    json.Add("gesellSdList", JArray.Parse(JsonConvert.SerializeObject(listsd)));
                }
                List<sj_etzqfz_gesell_mx> listmx = BusinessLogic.bSjetzqfzgesellmx.GetModelFilter(currentOperator.yhid, " and  pcid='" + EscapeSqlText(pcid) + "' and zt=0");
                if (listmx.Count > 0)
                {
                    json.Add("gesellMxList", JArray.Parse(JsonConvert.SerializeObject(listmx)));
                }

                modelxse = ChildInfoBusiness.GetModel(currentOperator.yhid, etid);
                if (modelxse != null)
                {
                    // JObject.Add throws on an existing key, so the header's etid and sznl are
                    // removed before the child's values take their place.
                    json.Remove("etid");
                    json.Remove("sznl");
                    json.Add("etid", modelxse.etid);
                    json.Add("xm", modelxse.xm);
                    json.Add("xb", modelxse.xb);
                    json.Add("mz", modelxse.mz);
                    json.Add("csrq", modelxse.csrq);
                    json.Add("jkda_bh", modelxse.jkda_bh);
                    json.Add("sfz_hm", modelxse.sfz_hm);
                    json.Add("cszm_bh", modelxse.cszm_bh);
                    json.Add("jtzz_dqfhmc", modelxse.jtzz_dqfhmc);
                    json.Add("jtzz_mx", modelxse.jtzz_mx);
                    json.Add("fq_xm", modelxse.fq_xm);
                    json.Add("lxdh_fq", modelxse.lxdh_fq);
                    json.Add("mq_xm", modelxse.mq_xm);
                    json.Add("lxdh_mq", modelxse.lxdh_mq);
                    // sznl here is the child's age today, computed from the birth date to
                    // DateTime.Now, not the age on the record's test date.
                    json.Add("sznl", ChildBasicBusiness.SZNL(modelxse.csrq, DateTime.Now));
                    if (modeljbzl != null)
                    {
                        // The indexer overwrites any zc already merged from the header. The value
                        // comes from the child record's csqk_zc flag but is written only when a
                        // jbzl row exists.
                        json["zc"] = modelxse.csqk_zc ? "是" : "否";
                        json.Add("kh", modeljbzl.kh);
                    }

                }

                // The response body is appended only while strMsg is empty; an exception jumps to
                // the catch and skips this step.
                if (string.IsNullOrEmpty(strMsg))
                {
                    strCode = StatusCode._200;
                    strMsg = "数据读取成功";
                    _json.Append(JsonHelper.SerializeObject(json));
                }
            }
            catch (Exception ex)
            {
                strMsg = ReplaceAll(ex.Message.ToString());
            }
            return CallBackCode(strCode, strMsg, "data", _json.ToString().TrimEnd(','));
        }

        /// <summary>
        /// Saves one AdhdScreening header and its item rows in a single transaction. The add right
        /// on sj_etzqfz_pcxm gates both inserting and updating.
        /// </summary>
        public string ddzSave()
        {
            
            try
            {
                if (bLoginCzy.AppCheckOperator(currentOperator, "sj_etzqfz_pcxm", "add", ref strCode, ref strMsg)) { 
                
                    ArrayList ListIn = new ArrayList();
                    ArrayList ListRz = new ArrayList();

                    AdhdScreening modelpcxm = new AdhdScreening();
                    AdhdItem modelpcmx = new AdhdItem();
                    ChildRecord modelxse = new ChildRecord();
                    string pcid = requst["pcid"];
                    string etid = requst["etid"];
                    modelxse = BusinessLogic.ChildInfoBusiness.GetModel(currentOperator.yhid, etid);

                    // A non-empty pcid means update, and the loaded header gets fresh modification
                    // stamps. If no header matches, modelpcxm stays null and ddzWriteModel throws,
                    // so the catch reports the message and nothing is saved.
                    bool isAdd = false;
                    if (!string.IsNullOrEmpty(requst["pcid"]))
                    {
                        isAdd = false;
                        modelpcxm = BusinessLogic.bSjetzqfzpcxm.GetModel(currentOperator.yhid, pcid);
                        if (modelpcxm != null)
                        {
                            modelpcxm.last_modified = DateTime.Now;
                            modelpcxm.gxczyxm = currentOperator.xm;
                            modelpcxm.gxrq = DateTime.Now;
                        }

                    }
                    else
                    {
                        isAdd = true;
                        modelpcxm = new AdhdScreening();
                        // A new header gets an id from GetTableid for the operator's unit, and the
                        // same id is later copied into every new item row's pcid.
                        modelpcxm.pcid = JImportData.GetTableid(currentOperator.dwid);
                        modelpcxm.yhid = currentOperator.yhid;
                        modelpcxm.etid = requst["etid"];
                        modelpcxm.cjczyxm = currentOperator.xm;
                        modelpcxm.dwid = currentOperator.dwid;
                        modelpcxm.last_modified = DateTime.Now;
                        modelpcxm.zt = 0;
                        modelpcxm.dwid = currentOperator.dwid;
                        modelpcxm.cjrq = DateTime.Now;
                    }
                    // ddzWriteModel changes modelpcxm in place. modelxse must be non-null, because
                    // its birth date drives the age fields.
                    ddzWriteModel(modelpcxm,modelxse);

                    string data = requst["data"];
                    // data must be a JSON array of item objects. Missing data or a value that is
                    // not an array makes the loop throw before any SQL runs.
                    var mxlist = JsonConvert.DeserializeObject(data) as JArray;

                    foreach (JObject m in mxlist)
                    {
                        // An item with an sjid key updates that stored row, and an sjid that
                        // matches no row is skipped without error. Items without the key become
                        // new rows.
                        if (m["sjid"] != null) //修改
                        {
                            modelpcmx = BusinessLogic.bSjetzqfzpcmx.GetModel(currentOperator.yhid, m["sjid"].ToString());
                            if (modelpcmx != null)
                            {

                                modelpcmx.pcdm = "etzqfz_xwpd_ddz";
                                // xh goes through Int16, so values outside -32768..32767 throw,
                                // and pf goes through Byte, so it must be 0..255. Either failure
                                // aborts the whole save, because the transaction has not run yet.
                                modelpcmx.xh = (int)Convert.ToInt16(m["xh"]);
                                modelpcmx.mc = m["mc"].ToString();
                                modelpcmx.jg = m["jg"].ToString();
                                // ypc marks the item as answered whenever jg has any text.
                                if (!string.IsNullOrEmpty(modelpcmx.jg))
                                    modelpcmx.ypc = true;
                                else
                                    modelpcmx.ypc = false;
                                modelpcmx.jl = "";
                                // The jg, mc and pf keys must exist because ToString is called on
                                // them directly. An empty pf leaves the score unchanged on update
                                // and unset on insert.
                                if (!string.IsNullOrEmpty(m["pf"].ToString()))
                                {
                                    modelpcmx.pf = Convert.ToByte(m["pf"]);
                                }
                                modelpcmx.last_modified = DateTime.Now;
                                modelpcmx.zt = 0;
                                modelpcmx.bbh = DateTime.Now;
                                ListIn.Add(bSjetzqfzpcmx.UpdateSql(modelpcmx));
                            }

                        }
                        else
                        {
                            modelpcmx = new AdhdItem();
                            modelpcmx.sjid = JImportData.GetTableid(currentOperator.dwid);
                            modelpcmx.yhid = currentOperator.yhid;
                            modelpcmx.pcid = modelpcxm.pcid;
                            modelpcmx.dwid = currentOperator.dwid;
                            modelpcmx.pcdm = "etzqfz_xwpd_ddz";
                            modelpcmx.xh = (int)Convert.ToInt16(m["xh"]);
                            modelpcmx.mc = m["mc"].ToString();
                            modelpcmx.jg = m["jg"].ToString();
                            if (!string.IsNullOrEmpty(modelpcmx.jg))
                                modelpcmx.ypc = true;
                            else
                                modelpcmx.ypc = false;
                            modelpcmx.jl = "";
                            if (!string.IsNullOrEmpty(m["pf"].ToString()))
                            {
                                modelpcmx.pf = Convert.ToByte(m["pf"]);
                            }
                            modelpcmx.last_modified = DateTime.Now;
                            modelpcmx.zt = 0;
                            modelpcmx.bbh = DateTime.Now;

                            ListIn.Add(bSjetzqfzpcmx.AddSql(modelpcmx));
                        }
                    }

                    // The header statement is queued after all item statements, and ExecuteSqlTran
                    // runs the whole list as one transaction.
                    if (isAdd)
                    {
                        ListIn.Add(bSjetzqfzpcxm.AddSql(modelpcxm));
                    }
                    else
                    {
                        ListIn.Add(bSjetzqfzpcxm.UpdateSql(modelpcxm));
                    }
                    // The commit runs only when strMsg is empty at this point. Unlike the grid and
                    // delete methods, ddzSave does not clear strMsg after the permission check, so
                    // it relies on the value AppCheckOperator leaves.
                    if (string.IsNullOrEmpty(strMsg))
                    {
                        DbHelper.ExecuteSqlTran(ListIn);
                        strCode = StatusCode._200;
                        strMsg = "数据保存成功";
                        // Statements in ListRz run on a separately started task after the main
                        // commit. Exceptions there are passed to WriteExcption and never reach the
                        // response.
                        System.Threading.Tasks.Task taskrz = new System.Threading.Tasks.Task(() =>
                        {
                            try
                            {

                                if (ListRz.Count > 0)
                                {
                                    DbHelper.ExecuteSqlTran(ListRz);
                                }
                            }
                            catch (Exception ichui)
                            {
                                bRzexcption.WriteExcption("edit", ichui, currentOperator);
                            }
                        });
                        taskrz.Start();
                    }
                    else
                    {
                        strCode = StatusCode._400;
                        strMsg = "数据保存失败！";
                    }
            }
            }
            catch (Exception ex)
            {
                strMsg = ReplaceAll(ex.Message.ToString());
            }
            string _str = CallBackCode(strCode, strMsg, "data", _json.ToString().TrimEnd(','));
           return _str;
        }


    /// <summary>
    /// Copies header fields from the request into pcxm and returns the same instance. Age fields
    /// are measured from xse.csrq to pcxm.rq, so rq is set first. On update with no rq parameter,
    /// the stored rq is used.
    /// </summary>
    public AdhdScreening ddzWriteModel(AdhdScreening pcxm,ChildRecord xse)
    {

            if (!string.IsNullOrEmpty(requst["rq"]))
                pcxm.rq = JString.GMTToLocal(requst["rq"]);
            if (!string.IsNullOrEmpty(requst["sznl"]))
                pcxm.sznl = requst["sznl"];
            else
                pcxm.sznl = ChildBasicBusiness.SZNL(xse.csrq,pcxm.rq);
            // nl holds whole years and yl holds months between birth and screening date, as
            // getYears and getMonths compute them.
            pcxm.nl = Convert.ToByte(ChildBasicBusiness.getYears(xse.csrq, pcxm.rq));
            pcxm.yl = (int)Convert.ToInt16(ChildBasicBusiness.getMonths(xse.csrq, pcxm.rq));
            if (!string.IsNullOrEmpty(requst["nl_jztl_yl"]))
                pcxm.nl_jztl_yl = Convert.ToInt32(requst["nl_jztl_yl"]);
            pcxm.nl_jztl_sznl = requst["nl_jztl_sznl"];
            pcxm.pcmc = requst["pcmc"];
            pcxm.pcdm = requst["pcdm"];
            // A known pcmc overrides the submitted pcdm, so the code is one of the two values
            // ddzGrid lists by default; any other name keeps the submitted pcdm.
            if (pcxm.pcmc== "儿童多动症Conners简明问卷（ASQ）")
                pcxm.pcdm = "etzqfz_xwpd_ddz_asq";
            if (pcxm.pcmc == "4～16岁儿童多动症行为量表（CBCL）")
                pcxm.pcdm = "etzqfz_xwpd_ddz_cbcl";
            // A numeric pcys is treated as a personnel id and replaced by that person's name. The
            // lookup must find a row, or the .xm access throws. Non-numeric text is stored as
            // given.
            if (!string.IsNullOrEmpty(requst["pcys"]) && IsNumberic(requst["pcys"]))
            {
                pcxm.pcys = UnitPersonnelBll.GetModel(currentOperator.yhid, requst["pcys"]).xm;
            }
            else
            {
                pcxm.pcys = requst["pcys"];
            }


            // The unit can arrive as pcdw or pcdwid. Example: pcdw=12 with no pcdwid stores id 12
            // and its looked-up name. pcdw=12 with pcdwid=34 ends with id 34 and the name for 34,
            // because the pcdwid block runs second. Non-numeric pcdwid text replaces pcdw and
            // leaves pcdwid unchanged.
            if (!string.IsNullOrEmpty(requst["pcdw"]) && IsNumberic(requst["pcdw"]))
            {
                pcxm.pcdwid = requst["pcdw"];
                pcxm.pcdw = bDmxtgldwdm.GetModel(currentOperator.yhid, requst["pcdw"]).mc;
            }
            else
            {
                pcxm.pcdw = requst["pcdw"];
            }
            if (!string.IsNullOrEmpty(requst["pcdwid"]) && IsNumberic(requst["pcdwid"]))
            {
                pcxm.pcdwid = requst["pcdwid"];
                pcxm.pcdw = bDmxtgldwdm.GetModel(currentOperator.yhid, requst["pcdwid"]).mc;
            }
            else if (!string.IsNullOrEmpty(requst["pcdwid"]))
            {
                pcxm.pcdw = requst["pcdwid"];
            }


            // zjf is parsed as decimal, and an empty value leaves the stored total unchanged.
            if (!string.IsNullOrEmpty(requst["zjf"]))
                pcxm.zjf = Convert.ToDecimal(requst["zjf"]);
            pcxm.pcjl = requst["pcjl"];
            pcxm.zdjy = requst["zdjy"];
            pcxm.pcjg = requst["pcjg"];
            pcxm.ycqk = requst["ycqk"];
            pcxm.bz = requst["bz"];
            if (!string.IsNullOrEmpty(requst["yyrq"]))
                pcxm.yyrq = JString.GMTToLocal(requst["yyrq"]);

            // yyys follows the same id-to-name rule as pcys.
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

        /// <summary>
        /// Soft-deletes a header by setting zt to 1; its item rows are not touched here. Only a
        /// record whose dwid equals the operator's unit may be deleted.
        /// </summary>
        public string ddzDelete()
        {
            
            try
            {
                if (bLoginCzy.AppCheckOperator(currentOperator, "sj_etzqfz_pcxm", "delete", ref strCode, ref strMsg))
                {
                    strMsg = string.Empty;
                    string pcid = requst["pcid"];
                 
                    if (!string.IsNullOrEmpty(pcid))
                    {

                        var model = BusinessLogic.bSjetzqfzpcxm.GetModel(currentOperator.yhid, pcid);
                        if (model != null)
                        {
                            if (model.dwid == currentOperator.dwid)
                            {
                                ArrayList sqlList = new ArrayList();
                                model.zt = 1;
                                sqlList.Add(bSjetzqfzpcxm.UpdateSql(model));
                                // ExecuteSqlTranVal is called first, with strMsg by reference.
                                // ExecuteSqlTran runs the same list only when it returns true;
                                // otherwise strMsg holds its message and success is not reported.
                                if (DbHelper.ExecuteSqlTranVal(sqlList, ref strMsg))
                                {
                                    DbHelper.ExecuteSqlTran(sqlList);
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

            // Delete always returns an empty data array, whatever the outcome.
            return CallBackCode(strCode, strMsg, "data", "[]");
        }


        /// <summary>
        /// Lists screening headers with child and basic-info columns. type=查询 returns only each
        /// child's latest header; any other value returns every active header.
        /// </summary>
        public string ddzGrid()
        {
            try
            {
                if (bLoginCzy.AppCheckOperator(currentOperator, "sj_etzqfz_pcxm", "browse", ref strCode, ref strMsg))
                {
                    strMsg = string.Empty;
                    string strTable = string.Empty;
                    string strColumn = string.Empty;
                    StringBuilder sbFilter = new StringBuilder();
                    string type = requst["type"];
                    if (!string.IsNullOrEmpty(requst["page"]))
                    {
                        _pageCurrent = Convert.ToInt32(requst["page"]);
                    }
                    if (_pageCurrent > 0)
                    {
                        rowStart = (_pageCurrent - 1) * _pageSize + 1;
                        rowEnd = _pageCurrent * _pageSize;
                    }
                    DataSet ds = new DataSet();


                    if (!string.IsNullOrEmpty(requst["rq"]))
                    {
                        string time1 = (requst["rq"].Split(',').Length > 0 ? requst["rq"].Split(',')[0] : "");
                        string time2 = (requst["rq"].Split(',').Length > 1 ? requst["rq"].Split(',')[1] : "");
                        if (!string.IsNullOrEmpty(time1))
                        {
                            sbFilter.Append(" and pcxm.rq>='" + JString.GMTToLocal(time1).ToString("yyyy-MM-dd") + "'");
                        }
                        if (!string.IsNullOrEmpty(time2))
                        {
                            sbFilter.Append(" and pcxm.rq<'" + JString.GMTToLocal(time2).AddDays(1).ToString("yyyy-MM-dd") + "'");
                        }
                    }
                    if (!string.IsNullOrEmpty(requst["xm"]))
                    {
                        sbFilter.Append(" and xse.xm='" + EscapeSqlText(requst["xm"]) + "'");
                    }
                    if (!string.IsNullOrEmpty(requst["xb"]))
                    {
                        sbFilter.Append(" and xse.xb='" + EscapeSqlText(requst["xb"]) + "'");
                    }
                    if (!string.IsNullOrEmpty(requst["mq_xm"]))
                    {
                        sbFilter.Append(" and xse.mq_xm='" + EscapeSqlText(requst["mq_xm"]) + "'");
                    }
                    if (!string.IsNullOrEmpty(requst["csrq"]))
                    {
                        string time1 = (requst["csrq"].Split(',').Length > 0 ? requst["csrq"].Split(',')[0] : "");
                        string time2 = (requst["csrq"].Split(',').Length > 1 ? requst["csrq"].Split(',')[1] : "");
                        if (!string.IsNullOrEmpty(time1))
                        {
                            sbFilter.Append(" and xse.csrq>='" + JString.GMTToLocal(time1).ToString("yyyy-MM-dd") + "'");
                        }
                        if (!string.IsNullOrEmpty(time2))
                        {
                            sbFilter.Append(" and xse.csrq<'" + JString.GMTToLocal(time2).AddDays(1).ToString("yyyy-MM-dd") + "'");
                        }
                    }
                   
                    // pcjl, pcmc and pcdm are left unqualified in the filter. pcmc is a contains
                    // match; the others are exact.
                    if (!string.IsNullOrEmpty(requst["pcjl"]))
                    {
                        sbFilter.Append(" and pcjl='" + EscapeSqlText(requst["pcjl"]) + "' ");
                    }
                    
                    if (!string.IsNullOrEmpty(requst["pcmc"]))
                    {
                        sbFilter.Append(" and pcmc like '%" + EscapeSqlText(requst["pcmc"]) + "%' ");
                    }
                    // Without pcdm, the list is limited to the ASQ and CBCL codes that
                    // ddzWriteModel assigns.
                    if (!string.IsNullOrEmpty(requst["pcdm"]))
                    {
                        sbFilter.Append(" and pcdm = '" + EscapeSqlText(requst["pcdm"]) + "' ");
                    }
                    else
                        sbFilter.Append(" and (pcdm='etzqfz_xwpd_ddz_cbcl' or pcdm='etzqfz_xwpd_ddz_asq' )");
                    sbFilter.Append(" and pcxm.zt=0 ");

                    if (!string.IsNullOrEmpty(requst["etid"]))
                    {
                        sbFilter.Append(" and xse.etid='" + EscapeSqlText(requst["etid"])+"'");
                    }
                    // row_number, partitioned by etid and ordered by rq descending, numbers each
                    // child's active headers newest first, and the join on rowid=1 keeps one per
                    // child. The pcdm restriction is repeated inside the subquery, so the latest
                    // header is chosen among the matching codes only.
                    if (type == "查询")
                    {
                        strTable = "(select row_number() over (PARTITION by etid order by rq desc) as rowid,* from "+DbHelper._ET + ".dbo.sj_etzqfz_pcxm where zt=0 " + (!string.IsNullOrEmpty(requst["pcdm"]) ? "and pcdm = '" + EscapeSqlText(requst["pcdm"]) + "' " : "and (pcdm='etzqfz_xwpd_ddz_cbcl' or pcdm='etzqfz_xwpd_ddz_asq' )") + ") as pcxm  " +
                             "inner join " + DbHelper._ET + ".dbo.sj_et_xse xse on pcxm.etid=xse.etid and pcxm.rowid=1 " +
                             "inner join " + DbHelper._ET + ".dbo.sj_etbj_jbzl jbzl on jbzl.etid=xse.etid and jbzl.zt=0 ";
                    }
                    else
                    strTable = DbHelper._ET + ".dbo.sj_etzqfz_pcxm pcxm " +
                        "inner join " + DbHelper._ET + ".dbo.sj_et_xse xse on pcxm.etid=xse.etid and pcxm.zt=0 "+
                        " inner join " + DbHelper._ET + ".dbo.sj_etbj_jbzl jbzl on jbzl.etid=xse.etid and jbzl.zt=0 ";
                    strColumn = "xse.xm,xse.xb,xse.mq_xm,xse.fq_xm,xse.jtzz_dqfhmc,xse.jtzz_mx,jbzl.zc,xse.ebyy,pcxm.* ";
                  
                    ds = JImportData.JGetDataSet("pcxm.pcid", strTable, strColumn, rowStart, rowEnd, "rq", "desc", sbFilter.ToString());
                    ds.Dispose();

                    _json.Append(JString.DataTableToDataGrid(ds.Tables[0], 0, ds.Tables[0].Rows.Count));
                    this.strCode = StatusCode._200;
                    this.strMsg = "数据获取成功";
                }

            }
            catch (Exception ex)
            {
                strMsg = JString.ReplaceAll(ex.Message);
            }
            return CallBackCode(strCode, strMsg, "data", _json.ToString().TrimEnd(','));
        }
      
        /// <summary>
        /// Assembles the same shape as gesellRead, but for an AdhdScreening header, with its active
        /// items ordered by xh under pcxm_mxList.
        /// </summary>
        public string ddzRead()
        {
            JObject json = new JObject();
            try
            {
                string etid = requst["etid"];
                string pcid = requst["pcid"];
                AdhdScreening modelpcxm = new AdhdScreening();
                ChildRecord modelxse = new ChildRecord();
                ChildBasicInfo modeljbzl = ChildBasicBusiness.GetModel(currentOperator.yhid, etid);
                modelpcxm = BusinessLogic.bSjetzqfzpcxm.GetModel(currentOperator.yhid, pcid);
                if (modelpcxm != null)
                {
                    json.Merge(JObject.Parse(JsonHelper.SerializeObject(modelpcxm)));
                }

                List<AdhdItem> list = BusinessLogic.bSjetzqfzpcmx.GetModelFilter(currentOperator.yhid, "   and zt=0 and pcid='" + EscapeSqlText(pcid) + "' order by xh asc ");
                if (list.Count > 0)
                {

                    json.Add("pcxm_mxList", JArray.Parse(JsonConvert.SerializeObject(list)));
                }
                else
                {
                    // With no items, the key holds the text [] as a string value rather than an
                    // empty JSON array.
                    json.Add("pcxm_mxList", "[]");
                }
                modelxse = ChildInfoBusiness.GetModel(currentOperator.yhid, etid);
                if (modelxse != null)
                {
                    json.Remove("etid");
                    json.Remove("sznl");
                    json.Add("etid", modelxse.etid);
                    json.Add("xm", modelxse.xm);
                    json.Add("xb", modelxse.xb);
                    json.Add("mz", modelxse.mz);
                    json.Add("csrq", modelxse.csrq);
                    json.Add("jkda_bh", modelxse.jkda_bh);
                    json.Add("sfz_hm", modelxse.sfz_hm);
                    json.Add("cszm_bh", modelxse.cszm_bh);
                    json.Add("jtzz_dqfhmc", modelxse.jtzz_dqfhmc);
                    json.Add("jtzz_mx", modelxse.jtzz_mx);
                    json.Add("fq_xm", modelxse.fq_xm);
                    json.Add("lxdh_fq", modelxse.lxdh_fq);
                    json.Add("mq_xm", modelxse.mq_xm);
                    json.Add("lxdh_mq", modelxse.lxdh_mq);
                    json.Add("sznl", ChildBasicBusiness.SZNL(modelxse.csrq, DateTime.Now));
                    if (modeljbzl != null)
                    {
                        // zc is added here rather than set, so it must not already come from the
                        // merged header. zc and kh are written only when a jbzl row exists.
                        json.Add("zc", modelxse.csqk_zc ? "是" : "否");
                        json.Add("kh", modeljbzl.kh);
                    }

                }
                if (string.IsNullOrEmpty(strMsg))
                {
                    strCode = StatusCode._200;
                    strMsg = "数据读取成功";
                    _json.Append(JsonHelper.SerializeObject(json));
                }
            }
            catch (Exception ex)
            {
                strMsg = JString.ReplaceAll(ex.Message.ToString());
            }
            return CallBackCode(strCode, strMsg, "data", _json.ToString().TrimEnd(','));
        }

    }
}
