/*
 * Handles the developmental-screening actions of the child health handler: a paged exam-list grid,
 * a single exam-list read, saving a screening batch with its item rows, saving one item, listing
 * reference items for an age, a category/item tree for charts, and soft-deleting a batch. Every
 * public method reads its inputs from the shared requst collection. It writes its payload into the
 * shared _json buffer and its status into the shared strCode and strMsg fields. It then returns
 * JString.CallBackCode built from those three. Saves gather SQL statements in an ArrayList and run
 * them in one ExecuteSqlTran call, and xseDdstSave fills the batch through ddstWriteModel before
 * queueing item statements.
 */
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

namespace AppEtbj
{
    public partial class ChildHealthHandler
    {
        #region  职工父类体检结果通知书（婴幼儿）
        /// <summary>
        /// Returns one page of exam-list entries joined to the child record (xse) and basic info
        /// (jbzl), narrowed by whichever optional request filters are present, as a data-grid JSON
        /// string.
        /// </summary>
        public string xsesjExlbGrid()
        {
            // json数据对象
            try
            {
                // AppCheckOperator sets strCode and strMsg by reference. When it returns false the
                // whole body is skipped, and the callback carries whatever status it set with an
                // unchanged _json.
                if (BusinessLogic.bLoginCzy.AppCheckOperator(currentOperator, "sj_etzqfz_sjxt_exlb", "browse", ref strCode, ref strMsg))
                {
                    strMsg = string.Empty;
                    string strListField = string.Empty;
                    string strListTableName = string.Empty;
                    StringBuilder strWhere = new StringBuilder();
                    // With no page parameter, _pageCurrent keeps the value the shared field
                    // already holds.
                    if (!string.IsNullOrEmpty(requst["page"]))
                    {
                        _pageCurrent = Convert.ToInt32(requst["page"]); //页码
                    }
                    // The row window is 1-based and inclusive. For example, page 3 with _pageSize
                    // 20 gives rowStart 41 and rowEnd 60. A page of 0 or less leaves rowStart and
                    // rowEnd at their previous values.
                    if (_pageCurrent > 0)
                    {
                        rowStart = (_pageCurrent - 1) * _pageSize + 1; //取行1
                        rowEnd = _pageCurrent * _pageSize;    //取行2
                    }

                    DataSet LogDs = new DataSet();
                    string strFlag = requst["type"];
                    if (!string.IsNullOrEmpty(requst["rq"]))
                    {
                        // rq is "start,end" and either side may be blank. "a," yields only a lower
                        // bound, ",b" only an upper bound, and a value with no comma splits to one
                        // element, so rq2 becomes "".
                        string rq1 = requst["rq"].Split(',').Length > 0 ? requst["rq"].Split(',')[0] : "";
                        string rq2 = requst["rq"].Split(',').Length > 1 ? requst["rq"].Split(',')[1] : "";
                        if (!string.IsNullOrEmpty(rq1))
                            strWhere.Append(" and exlb.rq>='" + JGeneral.JString.GMTToLocal(rq1).ToString("yyyy-MM-dd") + "'");
                        // The upper bound is the day after the chosen end date, compared with
                        // strict "<", so the whole end day is included. An end of the 5th becomes
                        // "< the 6th".
                        if (!string.IsNullOrEmpty(rq2))
                            strWhere.Append(" and exlb.rq<'" + JGeneral.JString.GMTToLocal(rq2).AddDays(1).ToString("yyyy-MM-dd") + "'");
                    }
                    if (!string.IsNullOrEmpty(requst["xm"]))
                    {
                        // Single quotes in the name are doubled so the value stays inside its SQL
                        // string literal. The same escaping is applied to each text filter below.
                        strWhere.Append(" and xse.xm='" + requst["xm"].Replace("'", "''") + "'");
                    }
                    if (!string.IsNullOrEmpty(requst["xb"]))
                    {
                        strWhere.Append(" and xse.xb='" + requst["xb"].Replace("'", "''") + "'");
                    }
                    if (!string.IsNullOrEmpty(requst["mq_xm"]))
                    {
                        strWhere.Append(" and xse.mq_xm='" + requst["mq_xm"].Replace("'", "''") + "'");
                    }
                    // The birth-date filter parses "start,end" the same way as rq, with the same
                    // next-day exclusive upper bound.
                    if (!string.IsNullOrEmpty(requst["csrq"]))
                    {
                        string csrq1 = requst["csrq"].Split(',').Length > 0 ? requst["csrq"].Split(',')[0] : "";
                        string csrq2 = requst["csrq"].Split(',').Length > 1 ? requst["csrq"].Split(',')[1] : "";
                        if (!string.IsNullOrEmpty(csrq1))
                            strWhere.Append(" and xse.csrq>='" + JGeneral.JString.GMTToLocal(csrq1).ToString("yyyy-MM-dd") + "'");
                        if (!string.IsNullOrEmpty(csrq2))
                            strWhere.Append(" and xse.csrq<'" + JGeneral.JString.GMTToLocal(csrq2).AddDays(1).ToString("yyyy-MM-dd") + "'");
                    }
                    if (!string.IsNullOrEmpty(requst["pj_zl"]))
                    {
                        strWhere.Append(" and pj_zl='" + requst["pj_zl"].Replace("'", "''") + "' ");
                    }
                    if (!string.IsNullOrEmpty(requst["pj_dj"]))
                    {
                        strWhere.Append(" and pj_dj='" + requst["pj_dj"].Replace("'", "''") + "' ");
                    }
                    if (!string.IsNullOrEmpty(requst["etid"]))
                    {
                        strWhere.Append(" and xse.etid='" + requst["etid"].Replace("'", "''") + "'");
                    }
                    // When type is 查询, a derived table numbers each child's entries with zt=0 by
                    // rq descending and keeps rowid=1, so each child appears once with its latest
                    // entry. Any other type lists every entry with zt=0. Both forms require a
                    // basic-info row with zt=0.
                    if (strFlag == "查询")   //查询时每个对象只取最近一条
                        strListTableName = "(select row_number() over (PARTITION by etid order by rq desc) as rowid,* from " + JDBGeneral.DbHelper._ET
                            + ".dbo.sj_etzqfz_sjxt_exlb where zt=0 ) as exlb  inner join " + JDBGeneral.DbHelper._ET + ".dbo.sj_et_xse xse on exlb.etid=xse.etid and exlb.rowid=1 " +
                            " inner join " + JDBGeneral.DbHelper._ET + ".dbo.sj_etbj_jbzl jbzl on jbzl.etid=xse.etid and jbzl.zt=0 ";
                    else strListTableName = JDBGeneral.DbHelper._ET + ".dbo.sj_etzqfz_sjxt_exlb exlb inner join " + JDBGeneral.DbHelper._ET + ".dbo.sj_et_xse xse on exlb.etid=xse.etid and exlb.zt=0 " +
                        " inner join " + JDBGeneral.DbHelper._ET + ".dbo.sj_etbj_jbzl jbzl on jbzl.etid=xse.etid and jbzl.zt=0 ";
                    // exlb.* comes last, so entry columns follow the child's name, sex, parents,
                    // address and jbzl.zc.
                    strListField = "xse.xm,xse.xb,xse.mq_xm,xse.fq_xm,xse.jtzz_dqfhmc,xse.jtzz_mx,jbzl.zc,xse.csrq,exlb.* ";
                    // The key column exlb.pcid, the row window above, sorting by rq descending and
                    // the where text go to JGetDataSet. Each filter was appended starting with "
                    // and ", and the text is empty when no filter is given.
                    LogDs = JDBGeneral.JImportData.JGetDataSet("exlb.pcid", strListTableName, strListField, rowStart, rowEnd, "rq",
                             "desc", strWhere.ToString());
                    LogDs.Dispose();
                    // All rows of the returned table (index 0 to Rows.Count) are converted into
                    // grid JSON.
                    _json.Append(JGeneral.JString.DataTableToDataGrid(LogDs.Tables[0], 0, LogDs.Tables[0].Rows.Count));
                    strCode = JGeneral.StatusCode._200;
                    strMsg = "数据获取成功";
                }
            }
            catch (Exception ex)
            {
                strMsg = JGeneral.JString.ReplaceAll(ex.Message);
            }
            // TrimEnd(',') drops trailing commas left in the shared buffer before it is wrapped in
            // the callback envelope.
            return JGeneral.JString.CallBackCode(strCode, strMsg, "data", _json.ToString().TrimEnd(','));
        }

        /// <summary>
        /// Builds one JSON object for an exam entry (looked up by pcid) overlaid with the child's
        /// record (looked up by etid) and two basic-info fields. Unlike the grid, it does no
        /// AppCheckOperator call.
        /// </summary>
        public string xsesjExlbRead()
        {
            JObject myJson = new JObject();
            try
            {
                string etid = requst["etid"];  //对象编号
                string pcid = requst["pcid"];//筛查批次号 
                //体检列表单条信息
                DataModels.ExamListEntry mSjetxttz = new DataModels.ExamListEntry();
                //对象信息
                DataModels.ChildRecord mSjretxse = new DataModels.ChildRecord();
                //基本资料
                DataModels.ChildBasicInfo mSjetbjjbzl = BusinessLogic.ChildBasicBusiness.GetModel(currentOperator.yhid, etid);

                // The entry is loaded by pcid only. A null result leaves myJson without entry
                // fields, but child fields can still be added below.
                mSjetxttz = BusinessLogic.bSjetzqfzsjxtexlb.GetModel(currentOperator.yhid, pcid);//读取单条数据
                if (mSjetxttz != null)
                {
                    //merge
                    myJson.Merge(JObject.Parse(JGeneral.JsonHelper.SerializeObject(mSjetxttz)));
                    // Numeric fields holding DefaultValueForDecimal are removed, so the client
                    // sees the property as absent instead of receiving the default value.
                    if (mSjetxttz.dyd_zl == eroStandComm.DefaultValue.DefaultValueForDecimal) myJson.Remove("dyd_zl");
                    if (mSjetxttz.jxdz_zl == eroStandComm.DefaultValue.DefaultValueForDecimal) myJson.Remove("jxdz_zl");
                    if ((decimal)mSjetxttz.nl_jztl_yl == eroStandComm.DefaultValue.DefaultValueForDecimal) myJson.Remove("nl_jztl_yl");
                    if (mSjetxttz.rzsp_zl == eroStandComm.DefaultValue.DefaultValueForDecimal) myJson.Remove("rzsp_zl");
                    if (mSjetxttz.sjxw_zl == eroStandComm.DefaultValue.DefaultValueForDecimal) myJson.Remove("sjxw_zl");
                    if (mSjetxttz.sg == eroStandComm.DefaultValue.DefaultValueForDecimal) myJson.Remove("sg");
                    if (mSjetxttz.yy_zl == eroStandComm.DefaultValue.DefaultValueForDecimal) myJson.Remove("yy_zl");
                }
                mSjretxse = BusinessLogic.ChildInfoBusiness.GetModel(currentOperator.yhid, etid);
                if (mSjretxse != null)
                {
                    // JObject.Add throws when a property name already exists, so etid and sznl,
                    // which the merged entry may carry, are removed before being re-added from the
                    // child record.
                    myJson.Remove("etid");
                    myJson.Remove("sznl");
                    myJson.Add("etid", mSjretxse.etid);
                    myJson.Add("xm", mSjretxse.xm);
                    myJson.Add("xb", mSjretxse.xb);
                    myJson.Add("mz", mSjretxse.mz);
                    myJson.Add("csrq", mSjretxse.csrq);
                    myJson.Add("jkda_bh", mSjretxse.jkda_bh);
                    myJson.Add("sfz_hm", mSjretxse.sfz_hm);
                    myJson.Add("cszm_bh", mSjretxse.cszm_bh);
                    myJson.Add("jtzz_dqfhmc", mSjretxse.jtzz_dqfhmc);
                    myJson.Add("jtzz_mx", mSjretxse.jtzz_mx);
                    myJson.Add("fq_xm", mSjretxse.fq_xm);
                    myJson.Add("lxdh_fq", mSjretxse.lxdh_fq);
                    myJson.Add("mq_xm", mSjretxse.mq_xm);
                    myJson.Add("lxdh_mq", mSjretxse.lxdh_mq);
                    // sznl is recomputed from the birth date and DateTime.Now, so it gives the
                    // child's age today rather than at the exam date.
                    myJson.Add("sznl", BusinessLogic.ChildBasicBusiness.SZNL(mSjretxse.csrq, DateTime.Now));
                    if (mSjetbjjbzl != null)
                    {
                        // zc is taken from the child record's csqk_zc as 是 or 否. Both it and kh
                        // are added only when the basic-info record exists.
                        myJson.Add("zc", mSjretxse.csqk_zc == true ? "是" : "否");
                        myJson.Add("kh", mSjetbjjbzl.kh);

                    }
                }
                // Success is reported only if strMsg is still empty. Nothing in this method sets
                // it before this point, so the outcome depends on the shared field's prior value.
                if (string.IsNullOrEmpty(strMsg))
                {
                    strCode = JGeneral.StatusCode._200;
                    strMsg = "数据读取成功";
                    _json.Append(JGeneral.JsonHelper.SerializeObject(myJson));
                }
            }
            catch (Exception ex)
            {
                // An exception's cleaned message becomes strMsg, while strCode keeps whatever
                // value it already had.
                strMsg = JGeneral.JString.ReplaceAll(ex.Message.ToString());
            }
            return JGeneral.JString.CallBackCode(strCode, strMsg, "data", _json.ToString().TrimEnd(','));
        }
        #endregion

        #region 追蹤管理-发育测量管理
        /// <summary>
        /// 儿童发育测量保存
        /// </summary>
        /// <returns></returns>
        public string xseDdstSave()
        {
            try
            {
                // Requires "add" rights on sj_etzqfz_ddst. Editing an existing batch also goes
                // through this same add permission.
                if (BusinessLogic.bLoginCzy.AppCheckOperator(currentOperator, "sj_etzqfz_ddst", "add", ref strCode, ref strMsg))
                {
                    ArrayList list = new ArrayList();
                    ArrayList ListRz = new ArrayList();
                    DataModels.ScreeningRecord4 mSjetzqfzddst = new DataModels.ScreeningRecord4();
                    DataModels.ScreeningItem mSjetzqfzddstmx = new DataModels.ScreeningItem();
                    DataModels.ChildRecord mSjetxse = new DataModels.ChildRecord();
                    string pcid = requst["pcid"];
                    string etid = requst["etid"];
                    // The child record supplies the birth date that ddstWriteModel uses to derive
                    // ages when they are not sent.
                    mSjetxse = BusinessLogic.ChildInfoBusiness.GetModel(currentOperator.yhid, etid);
                    bool Add = false;
                    // A non-empty pcid means an edit: the stored batch is loaded and only
                    // last_modified is stamped before ddstWriteModel overwrites the request-driven
                    // fields.
                    if (!string.IsNullOrEmpty(requst["pcid"]))
                    {
                        Add = false;
                        mSjetzqfzddst = BusinessLogic.bSjetzqfzddst.GetModel(currentOperator.yhid, pcid);
                        if (mSjetzqfzddst != null)
                        {
                            mSjetzqfzddst.last_modified = DateTime.Now;
                        }
                    }
                    else
                    {
                        Add = true;
                        mSjetzqfzddst = new DataModels.ScreeningRecord4();
                        // A new batch gets a fresh pcid from GetTableid for the operator's unit.
                        // Item rows created below reference this pcid.
                        mSjetzqfzddst.pcid = JDBGeneral.JImportData.GetTableid(currentOperator.dwid);
                        mSjetzqfzddst.yhid = currentOperator.yhid;
                        mSjetzqfzddst.etid = requst["etid"];
                        mSjetzqfzddst.cjczyxm = currentOperator.xm;
                        mSjetzqfzddst.dwid = currentOperator.dwid;
                        mSjetzqfzddst.last_modified = DateTime.Now;
                        mSjetzqfzddst.zt = 0;
                        mSjetzqfzddst.dwid = currentOperator.dwid;
                        mSjetzqfzddst.cjrq = DateTime.Now; ;
                    }
                    //数据赋值
                    ddstWriteModel(mSjetzqfzddst, mSjetxse);
                    // data is a JSON array of item rows. A row with a non-empty sjid updates that
                    // stored item, and a row with an empty sjid becomes a new item under this
                    // batch.
                    string data = requst["data"];
                    JArray jarr = (JArray)JsonConvert.DeserializeObject(data);
                    foreach (var j in jarr)
                    {
                        if (!string.IsNullOrEmpty(j["sjid"].ToString()))
                        {
                            mSjetzqfzddstmx = BusinessLogic.bSjetzqfzddstmx.GetModel(j["sjid"].ToString(),currentOperator.yhid);
                            // An sjid that does not resolve to a stored item is skipped, and no
                            // statement is queued for it.
                            if (mSjetzqfzddstmx != null)
                            {
                                mSjetzqfzddstmx.xh = Convert.ToInt16(j["xh"]);
                                mSjetzqfzddstmx.lbdm = j["lbdm"].ToString();
                                mSjetzqfzddstmx.lbmc = j["lbmc"].ToString();
                                mSjetzqfzddstmx.mc = j["mc"].ToString();

                                // tg25 and tg90 are changed only when the row supplies non-empty
                                // text. Otherwise the stored values stay.
                                if (!string.IsNullOrEmpty(j["tg25"].ToString()))
                                    mSjetzqfzddstmx.tg25 = Convert.ToDecimal(j["tg25"].ToString());
                                if (!string.IsNullOrEmpty(j["tg90"].ToString()))
                                    mSjetzqfzddstmx.tg90 = Convert.ToDecimal(j["tg90"].ToString());
                                if (j["pcjg"] != null)
                                    mSjetzqfzddstmx.pcjg = j["pcjg"].ToString();
                                if (j["jgdm"] != null)
                                    mSjetzqfzddstmx.jgdm = j["jgdm"].ToString();
                                if (j["fych"] != null)
                                {
                                    // fych becomes true only for the exact text "True" or "true".
                                    // A missing key or any other value stores false.
                                    if (j["fych"].ToString() == "True" || j["fych"].ToString() == "true") mSjetzqfzddstmx.fych = true;
                                    else mSjetzqfzddstmx.fych = false;
                                }
                                else mSjetzqfzddstmx.fych = false;
                                mSjetzqfzddstmx.zt = 0;
                                mSjetzqfzddstmx.bbh = DateTime.Now;
                                list.Add(BusinessLogic.bSjetzqfzddstmx.UpdateSql(mSjetzqfzddstmx));
                            }
                        }
                        else
                        {
                               
                            mSjetzqfzddstmx = new DataModels.ScreeningItem();
                            // Each new item gets its own id from GetTableid and inherits the
                            // batch's pcid, which works for both a new and an existing batch.
                            mSjetzqfzddstmx.sjid= JDBGeneral.JImportData.GetTableid(currentOperator.dwid);
                            mSjetzqfzddstmx.yhid = currentOperator.yhid;
                            mSjetzqfzddstmx.pcid = mSjetzqfzddst.pcid;
                            mSjetzqfzddstmx.dwid = currentOperator.dwid;
                            mSjetzqfzddstmx.xh = Convert.ToInt16(j["xh"]);
                            mSjetzqfzddstmx.lbdm = j["lbdm"].ToString();
                            mSjetzqfzddstmx.lbmc = j["lbmc"].ToString();
                            mSjetzqfzddstmx.mc = j["mc"].ToString();
                            if (!string.IsNullOrEmpty(j["tg25"].ToString()))
                                mSjetzqfzddstmx.tg25 = Convert.ToDecimal(j["tg25"].ToString());
                            if (!string.IsNullOrEmpty(j["tg90"].ToString()))
                                mSjetzqfzddstmx.tg90 = Convert.ToDecimal(j["tg90"].ToString());
                            if (j["pcjg"] != null)
                                mSjetzqfzddstmx.pcjg = j["pcjg"].ToString();
                            if (j["jgdm"] != null)
                                mSjetzqfzddstmx.jgdm = j["jgdm"].ToString();
                            if (j["fych"] != null)
                            {
                                if (j["fych"].ToString() == "True" || j["fych"].ToString() == "true") mSjetzqfzddstmx.fych = true;
                                else mSjetzqfzddstmx.fych = false;
                            }
                            else mSjetzqfzddstmx.fych = false;
                            mSjetzqfzddstmx.zt = 0;
                            mSjetzqfzddstmx.bbh = DateTime.Now;
                            list.Add(BusinessLogic.bSjetzqfzddstmx.AddSql(mSjetzqfzddstmx));
                        }
                    }

                    // The batch statement is queued after all item statements. The whole list then
                    // runs in one ExecuteSqlTran call.
                    if (Add)
                    {
                        list.Add(BusinessLogic.bSjetzqfzddst.AddSql(mSjetzqfzddst));
                    }
                    else
                    {
                        list.Add(BusinessLogic.bSjetzqfzddst.UpdateSql(mSjetzqfzddst));
                    }

                    // Statements run only while strMsg is empty. Otherwise nothing is executed and
                    // the response reports code 400 with a failure message.
                    if (string.IsNullOrEmpty(strMsg))
                    {
                        JDBGeneral.DbHelper.ExecuteSqlTran(list);
                        strCode = JGeneral.StatusCode._200;
                        // The response data is the serialized batch, including a newly generated
                        // pcid when one was created.
                        _json.Append(JGeneral.JsonHelper.SerializeObject(mSjetzqfzddst));
                        strMsg = "数据保存成功";
                        Task t1 = new Task(() =>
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
                                BusinessLogic.bRzexcption.WriteExcption("edit", ex, currentOperator);
                            }
                        });
                        t1.Start();
                    }
                    else
                    {
                        strCode = JGeneral.StatusCode._400;
                        strMsg = "数据保存失败！";
                    }
                }
            }
            catch (Exception ex)
            {
                // Errors from parsing data, converting fields or executing SQL land here. strMsg
                // gets the cleaned message and strCode keeps its existing value.
                strMsg = JGeneral.JString.ReplaceAll(ex.Message.ToString());
            }
            string callBackStr = JGeneral.JString.CallBackCode(strCode, strMsg, "data", _json.ToString().TrimEnd(','));
            return callBackStr;

        }

        /// <summary>
        /// 儿童测量模型
        /// </summary>
        /// <param name="ddst"></param>
        /// <param name="xse"></param>
        /// <returns></returns>
        public DataModels.ScreeningRecord4 ddstWriteModel(DataModels.ScreeningRecord4 ddst, DataModels.ChildRecord xse)
        {
            // rq is replaced only when supplied. On an edit without rq, the stored date stays and
            // the ages below are derived from it.
            if (!string.IsNullOrEmpty(requst["rq"]))
                ddst.rq = JGeneral.JString.GMTToLocal(requst["rq"]);//儿童发育测量日期
            // Without an explicit nl, the age in whole years is computed from the birth date to rq
            // and narrowed to a byte.
            if (!string.IsNullOrEmpty(requst["nl"]))//年龄
                ddst.nl = Convert.ToByte(requst["nl"]);
            else ddst.nl = Convert.ToByte(BusinessLogic.ChildBasicBusiness.getYears(xse.csrq, ddst.rq));
            //月龄
            if (!string.IsNullOrEmpty(requst["yl"]))//月龄
                ddst.yl = Convert.ToByte(requst["yl"]);
            else ddst.yl = Convert.ToInt16(BusinessLogic.ChildBasicBusiness.getMonths(xse.csrq, ddst.rq));
            // Without yl_d, the value falls back to whole months between birth date and rq, the
            // same figure as yl.
            if (!string.IsNullOrEmpty(requst["yl_d"]))//月龄
                ddst.yl_d = Convert.ToDecimal(requst["yl_d"]);
            else ddst.yl_d = Convert.ToInt16(BusinessLogic.ChildBasicBusiness.getMonths(xse.csrq, ddst.rq));
            // sznl is the age as text. When it is not sent, it is computed by SZNL from birth date
            // to rq, and ddstXmList can later parse this text.
            if (!string.IsNullOrEmpty(requst["sznl"]))
                ddst.sznl = requst["sznl"];
            else ddst.sznl = BusinessLogic.ChildBasicBusiness.SZNL(xse.csrq, ddst.rq);
            if (!string.IsNullOrEmpty(requst["nl_jztl_yl"]))
                ddst.nl_jztl_yl = Convert.ToInt32(requst["nl_jztl_yl"]);
            // nl_jztl_sznl, and below pcjl, zdjy, bz and yyrq_xq, are always overwritten. They
            // become null when the request leaves them out.
            ddst.nl_jztl_sznl = requst["nl_jztl_sznl"];
            // When IsNumberic accepts pcdw, it is taken as a unit id: the id goes to pcdwid and
            // the unit's name to pcdw. Otherwise pcdw stores the text as given and pcdwid is not
            // changed.
            if (!string.IsNullOrEmpty(requst["pcdw"]) && IsNumberic(requst["pcdw"]))
            {
                ddst.pcdwid = requst["pcdw"];
                ddst.pcdw = BusinessLogic.bDmxtgldwdm.GetModel(currentOperator.yhid, requst["pcdw"]).mc;
            }
            else
            {
                ddst.pcdw = requst["pcdw"];
            }
            // A numeric pcys is looked up as a staff id and only that person's name is stored.
            // Other values are stored as given.
            if (!string.IsNullOrEmpty(requst["pcys"]) && IsNumberic(requst["pcys"]))
            {
                ddst.pcys = BusinessLogic.UnitPersonnelBll.GetModel(currentOperator.yhid, requst["pcys"]).xm;
            }
            else
            {
                ddst.pcys = requst["pcys"];
            }
            ddst.pcjl = requst["pcjl"];
            ddst.zdjy = requst["zdjy"];
            ddst.bz = requst["bz"];
            if (!string.IsNullOrEmpty(requst["yyrq"]))
                ddst.yyrq = JGeneral.JString.GMTToLocal(requst["yyrq"]);
            ddst.yyrq_xq = requst["yyrq_xq"];


            // yyys follows the same rule as pcys: a numeric value is resolved to a staff name.
            if (!string.IsNullOrEmpty(requst["yyys"]) && IsNumberic(requst["yyys"]))
            {
                ddst.yyys = BusinessLogic.UnitPersonnelBll.GetModel(currentOperator.yhid, requst["yyys"]).xm;
            }
            else
            {
                ddst.yyys = requst["yyys"];
            }
            // The same instance passed in is mutated and returned. xseDdstSave relies on the
            // mutation and ignores the return value.
            return ddst;
        }
        /// <summary>
        /// 儿童发育测量项目保存
        /// </summary>
        /// <returns></returns>
        public string xseDdstXmSave()
        {
            try
            {
                // Requires "add" rights on sj_etzqfz_ddstmx for both creating and updating a
                // single item.
                if (BusinessLogic.bLoginCzy.AppCheckOperator(currentOperator, "sj_etzqfz_ddstmx", "add", ref strCode, ref strMsg))
                {
                    ArrayList list = new ArrayList();
                    ArrayList ListRz = new ArrayList();
                    DataModels.ScreeningRecord4 mSjetzqfzddst = new DataModels.ScreeningRecord4();
                    DataModels.ScreeningItem mSjetzqfzddstmx = new DataModels.ScreeningItem();
                    DataModels.ChildRecord mSjetxse = new DataModels.ChildRecord();

                    string pcid = requst["pcid"];
                    string sjid = requst["sjid"];
                    bool Add = false;
                    // A given sjid loads the stored item and resets zt to 0. That is the opposite
                    // of the 1 that the delete action writes at batch level.
                    if (!string.IsNullOrEmpty(sjid))
                    {
                        Add = false;
                        mSjetzqfzddstmx = BusinessLogic.bSjetzqfzddstmx.GetModel(sjid,currentOperator.yhid);
                        if (mSjetzqfzddstmx != null)
                        {
                            mSjetzqfzddstmx.zt = 0;
                            mSjetzqfzddstmx.last_modified = DateTime.Now;
                            mSjetzqfzddstmx.bbh = DateTime.Now;
                        }
                    }
                    else
                    {
                        Add = true;
                        mSjetzqfzddstmx = new DataModels.ScreeningItem();
                            mSjetzqfzddstmx.sjid = JDBGeneral.JImportData.GetTableid(currentOperator.dwid);
                        mSjetzqfzddstmx.yhid = currentOperator.yhid;
                        // A new item is attached to the pcid from the request, which is used as
                        // given.
                        mSjetzqfzddstmx.pcid = pcid;
                        mSjetzqfzddstmx.dwid = currentOperator.dwid;
                        mSjetzqfzddstmx.zt = 0;
                        mSjetzqfzddstmx.last_modified = DateTime.Now;

                        mSjetzqfzddstmx.bbh = DateTime.Now;
                    }

                    // lbdm, lbmc and mc are always overwritten and become null when absent.
                    mSjetzqfzddstmx.lbdm = requst["lbdm"];
                    mSjetzqfzddstmx.lbmc = requst["lbmc"];
                    mSjetzqfzddstmx.mc = requst["mc"];
                    // These fields are only checked for presence, not emptiness. An empty xh, tg25
                    // or tg90 makes Convert throw FormatException, which the catch turns into the
                    // message.
                    if (requst["xh"] != null)
                        mSjetzqfzddstmx.xh = Convert.ToInt32(requst["xh"].ToString());
                    if (requst["tg25"] != null)
                        mSjetzqfzddstmx.tg25 = Convert.ToDecimal(requst["tg25"].ToString());
                    if (requst["tg90"] != null)
                        mSjetzqfzddstmx.tg90 = Convert.ToDecimal(requst["tg90"].ToString());
                    if (requst["pcjg"] != null)
                        mSjetzqfzddstmx.pcjg = requst["pcjg"].ToString();
                    if (requst["jgdm"] != null)
                        mSjetzqfzddstmx.jgdm = requst["jgdm"].ToString();
                    if (requst["fych"] != null)
                    {
                        // fych uses the same "True"/"true" rule as the batch save. Anything else,
                        // or a missing value, stores false.
                        if (requst["fych"].ToString() == "True" || requst["fych"].ToString() == "true") mSjetzqfzddstmx.fych = true;
                        else mSjetzqfzddstmx.fych = false;
                    }
                    else mSjetzqfzddstmx.fych = false;

                    if (Add)
                    {
                        list.Add(BusinessLogic.bSjetzqfzddstmx.AddSql(mSjetzqfzddstmx));
                    }
                    else
                    {
                        list.Add(BusinessLogic.bSjetzqfzddstmx.UpdateSql(mSjetzqfzddstmx));
                    }

                    if (string.IsNullOrEmpty(strMsg))
                    {
                        JDBGeneral.DbHelper.ExecuteSqlTran(list);
                        strCode = JGeneral.StatusCode._200;
                        // The response data is the saved item, including a newly generated sjid.
                        _json.Append(JGeneral.JsonHelper.SerializeObject(mSjetzqfzddstmx));
                        strMsg = "数据保存成功";
                        Task t1 = new Task(() =>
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
                                BusinessLogic.bRzexcption.WriteExcption("edit", ex, currentOperator);
                            }
                        });
                        t1.Start();
                    }
                    else
                    {
                        strCode = JGeneral.StatusCode._400;
                        strMsg = "数据保存失败！";
                    }
                }
            }
            catch (Exception ex)
            {
                strMsg = JGeneral.JString.ReplaceAll(ex.Message.ToString());
            }
            string callBackStr = JGeneral.JString.CallBackCode(strCode, strMsg, "data", _json.ToString().TrimEnd(','));
            return callBackStr;
        }

        /// <summary>
        /// 儿童发育检查项目列表_理想结果输出
        /// </summary>
        /// <returns></returns>
        public string ddstXmList()
        {
            try
            {
                strMsg = string.Empty;
                // type selects the query. "月龄" matches by age across all categories, and any other
                // value filters by the category lbmc.
                string strFlag = requst["type"];
                string lbmc = requst["lbmc"];
                string year = requst["year"];
                string month = requst["month"];
                string day = requst["day"];
                // jyxyl enables the age limit only when it is exactly "true".
                bool jyx = requst["jyxyl"] == "true" ? true : false;
                string sznl = requst["sznl"];
                DataTable dt = new DataTable();
                JArray array = new JArray();
                // The pattern matches every gap between two characters, so sznl splits into single
                // characters. For example, "2岁3个月5天" becomes 2,岁,3,个,月,5,天.
                string[] temArr = System.Text.RegularExpressions.Regex.Split(sznl, "(?<!^)(?!$)");
                for (int i = 0; i < temArr.Length; i++)
                {
                    // When the second character is 岁, the first character is the year. A month is
                    // read as one digit when 个 is at index 3, or as two digits when 个 is at index
                    // 4. The day is read at index 5, or at indexes 5–6, when followed by 天.
                    if (temArr.Length >= 2 && temArr[1] == "岁")
                    {
                        year = temArr[0];
                        if (temArr.Length >= 4 && temArr[3] == "个")
                        {
                            month = temArr[2];
                        }
                        if (temArr.Length >= 5 && temArr[4] == "个")
                        {
                            month = temArr[2] + temArr[3];
                        }
                        if (temArr.Length >= 7 && temArr[6] == "天")
                        {
                            day = temArr[5];
                        }
                        if (temArr.Length >= 8 && temArr[7] == "天")
                        {
                            day = temArr[5] + temArr[6];
                        }
                    }
                    else if (temArr.Length >= 2 && temArr[1] == "个")
                    {
                        month = temArr[0];
                        if (temArr.Length >= 5 && temArr[4] == "天")
                        {
                            day = temArr[3];
                        }
                        if (temArr.Length >= 6 && temArr[5] == "天")
                        {
                            day = temArr[3] + temArr[4];
                        }
                    }
                    else if (temArr.Length >= 2 && temArr[1] == "天")
                    {
                        day = temArr[0];
                    }
                    else if (temArr.Length >= 3 && temArr[2] == "天")
                    {
                        day = temArr[0] + temArr[1];
                    }

                }
                // The age is expressed in months, with days counted as 1/30 of a month. For
                // "2岁3个月5天": 2×12 + 3 + 5/30 ≈ 27.17.
                double yl =0;
                if (!string.IsNullOrEmpty(year))
                {
                    yl = Convert.ToInt32(year) * 12;
                }
                if (!string.IsNullOrEmpty(month))
                {
                    yl += Convert.ToInt32(month);
                }
                if (!string.IsNullOrEmpty(day))
                {
                    yl +=  double.Parse(day)/30;
                }
                string safeLbmc = lbmc == null ? null : lbmc.Replace("'", "''");
                // For type 月龄, every item whose yl1–yl2 range contains the age is returned, across
                // all categories, for the operator's yhid.
                if (strFlag == "月龄")
                    dt = JDBGeneral.DbHelper.Query("select  '' as sjid,lbdm,lbmc,xh,mc,ddstbz,tg25,tg75,tg90,xw,hs,ls,pcsj,pcyl,yl1,yl2,pcsj_dw,xmmc from " + JDBGeneral.DbHelper._ET
                        + ".dbo.dm_etzqfz_ddstcm where zt=0 and yhid ='" + currentOperator.yhid + "' and '" + yl.ToString() + "' between yl1 and yl2 ").Tables[0];
                else
                {
                    // With jyxyl, items are limited to the category whose range contains the age
                    // and whose tg25 is at most the age. Without it, the whole category is
                    // returned regardless of age.
                    if (jyx)
                    {
                        // Every row carries an empty sjid, so when these rows are posted back
                        // through xseDdstSave they take the new-item branch.
                        dt = JDBGeneral.DbHelper.Query("select '' as sjid,lbdm,lbmc,xh,mc,ddstbz,tg25,tg75,tg90,xw,hs,ls,pcsj,pcyl,yl1,yl2,pcsj_dw,xmmc from " + JDBGeneral.DbHelper._ET
                            + ".dbo.dm_etzqfz_ddstcm  where zt=0 and yhid ='" + currentOperator.yhid + "' and lbmc='" + safeLbmc + "'  and '" + yl.ToString() + "' between yl1 and yl2 and tg25<='" + yl.ToString() + "'").Tables[0];
                    }
                    else
                        dt = JDBGeneral.DbHelper.Query("select '' as sjid,lbdm,lbmc,xh,mc,ddstbz,tg25,tg75,tg90,xw,hs,ls,pcsj,pcyl,yl1,yl2,pcsj_dw,xmmc from " + JDBGeneral.DbHelper._ET
                            + ".dbo.dm_etzqfz_ddstcm  where zt=0 and yhid ='" + currentOperator.yhid + "'  and lbmc='" + safeLbmc + "'").Tables[0];
                }
                // No matching rows yields the literal "[]". Otherwise the table is serialized and
                // re-parsed into a JArray before being appended.
                if (dt.Rows.Count > 0)
                {
                    array = JArray.Parse(JGeneral.JsonHelper.SerializeObject(dt));
                    _json.Append(array);
                }
                else
                {
                    _json.Append("[]");
                }
                strCode = JGeneral.StatusCode._200;
                strMsg = "数据获取成功";

            }
            catch (Exception ex)
            {
                strMsg = JGeneral.JString.ReplaceAll(ex.Message);
            }
            return JGeneral.JString.CallBackCode(strCode, strMsg, "data", _json.ToString().TrimEnd(','));
        }
        /// <summary>
        /// 儿童发育评估指标预览
        /// </summary>
        /// <returns></returns>
        public string dfzbChart()
        {
            try
            {
                StringBuilder _jsonChild = new StringBuilder();
                strMsg = string.Empty;
                // Category names are taken from all reference items with zt=0, without a yhid
                // filter. Each name is then expanded by dfzChildren.
                JArray array = JDBGeneral.DbHelper.QueryArr("select distinct lbmc from " + JDBGeneral.DbHelper._ET
                            + ".dbo.dm_etzqfz_ddstcm where zt=0 ");
                foreach (var j in array)
                {
                    // Each category becomes a text object {"lbmc":…,"children":[…]}. The brackets
                    // around the children are added here because dfzChildren returns bare
                    // comma-joined objects.
                    _jsonChild.AppendFormat("{{\"lbmc\":\"{0}\",\"children\":{1}}},", j["lbmc"].ToString(), "[" + dfzChildren(j["lbmc"].ToString()) + "]");
                }
                // The trailing comma is trimmed, and the list is wrapped as a JSON array in the
                // shared buffer.
                _json.Append("[" + _jsonChild.ToString().TrimEnd(',') + "]");
                _jsonChild.Clear();
                strCode = JGeneral.StatusCode._200;
                strMsg = "数据获取成功";
            }
            catch (Exception ex)
            {
                strMsg = ex.Message;
            }
            return JGeneral.JString.CallBackCode(strCode, strMsg, "data", _json.ToString().TrimEnd(','));
        }

        /// <summary>
        /// Returns the items of one category as comma-joined JSON objects without brackets, or ""
        /// when none exist. It also clears strMsg and then sets strCode and strMsg to success,
        /// overwriting the shared status.
        /// </summary>
        private string dfzChildren(string lbmc)
        {
            StringBuilder _jsonChild = new StringBuilder();
            strMsg = string.Empty;
            JArray array = JDBGeneral.DbHelper.QueryArr("select *from " + JDBGeneral.DbHelper._ET
                        + ".dbo.dm_etzqfz_ddstcm where zt=0 and lbmc='" + (lbmc == null ? null : lbmc.Replace("'", "''")) + "'");
            foreach (var j in array)
            {
                // Line breaks, tabs, carriage returns and spaces are stripped from mc. Every
                // value, including the numeric tg25, tg75 and tg90, is emitted as a JSON string.
                _jsonChild.AppendFormat("{{\"xh\":\"{0}\",\"mc\":\"{1}\",\"tg25\":\"{2}\",\"tg75\":\"{3}\",\"tg90\":\"{4}\"}},",
                    j["xh"].ToString(), j["mc"].ToString().Replace("\n", "").Replace(" ", "").Replace("\t", "").Replace("\r", ""), j["tg25"].ToString(), j["tg75"].ToString(), j["tg90"].ToString());
            }
            strCode = JGeneral.StatusCode._200;
            strMsg = "数据获取成功";
            return _jsonChild.ToString().TrimEnd(',');
        }
        /// <summary>
        /// 儿童发育测量删除
        /// </summary>
        /// <returns></returns>
        public string xseDdstDelete()
        {
            try
            {
                // Requires "delete" rights on sj_etzqfz_ddst. strMsg is cleared afterwards, so
                // each failure branch below sets its own message.
                if (BusinessLogic.bLoginCzy.AppCheckOperator(currentOperator, "sj_etzqfz_ddst", "delete", ref strCode, ref strMsg))
                {
                    strMsg = string.Empty;
                    string pcid = requst["pcid"];
                    if (!string.IsNullOrEmpty(pcid))
                    {
                        DataModels.ScreeningRecord4 mSjetzqfzddst = BusinessLogic.bSjetzqfzddst.GetModel(currentOperator.yhid, pcid);
                        if (mSjetzqfzddst != null)
                        {
                            // Only a batch recorded under the operator's own unit (dwid) can be
                            // deleted. Other batches get a refusal message.
                            if (mSjetzqfzddst.dwid == currentOperator.dwid)
                            {
                                ArrayList list = new ArrayList();
                                // Deletion is soft: zt becomes 1 through an update statement, and
                                // the row stays in the table. The list and read queries only
                                // select rows with zt=0.
                                mSjetzqfzddst.zt = 1;
                                list.Add(BusinessLogic.bSjetzqfzddst.UpdateSql(mSjetzqfzddst));
                                // ExecuteSqlTranVal receives the statement list with strMsg by
                                // reference, and the success code and message are set only when it
                                // returns true.
                                if (JDBGeneral.DbHelper.ExecuteSqlTranVal(list, ref strMsg))
                                {
                                    JDBGeneral.DbHelper.ExecuteSqlTran(list);
                                    strCode = JGeneral.StatusCode._200;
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
                strMsg = JGeneral.JString.ReplaceAll(ex.Message);
            }
            // The data part is always an empty array, and only strCode and strMsg tell the caller
            // the outcome.
            return JGeneral.JString.CallBackCode(strCode, strMsg, "data", "[]");
        }
        #endregion
    }
}
