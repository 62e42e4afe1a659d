/*
 * Serves a paged list of children joined with their sj_et_slsc records, and the saving and reading
 * of ChildSurvey records together with their MealRecord, MealDiner and MealSurvey rows. Every
 * public method reads its input from the shared requst object and acts as currentOperator. Each
 * one writes its outcome into the strCode and strMsg fields, and into _json when it returns data,
 * then returns them packed by JString.CallBackCode. The list query builds a where text from
 * doubled-quote fragments escaped by EscapeNestedSqlText and hands it to JImportData.JGetDataSet
 * for paging. The two save methods queue each insert, update and delete in an ArrayList, check for
 * duplicates and unit ownership, and only then run the whole list through DbHelper.ExecuteSqlTran
 * as one transaction.
 */
using DataModels;
using BusinessLogic;
using JDBGeneral;
using JGeneral;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System.Data;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Data.SqlClient;
using System.Text;
using System.Text.RegularExpressions;
using System.Web;
using System.Threading.Tasks;

namespace AppEtbj

{
    public partial class ChildHealthHandler
    {
        /// <summary>
        /// 查询视力筛查数据
        /// </summary>
        /// <returns></returns>
        public string GetSurveyGrid()
        {
            try
            {
                // AppCheckOperator gates on the browse right for sj_et_slsc. When it refuses, it
                // fills strCode and strMsg by ref, and the method goes straight to the callback
                // without adding to _json.
                if (bLoginCzy.AppCheckOperator(currentOperator, "sj_et_slsc", "browse", ref strCode, ref strMsg))
                {
                    string columns = string.Empty;
                    string tablename = string.Empty;
                    // The default order is jbzl.jdrq descending. Request values replace these
                    // defaults only after the checks below.
                    string sortorder = "desc";
                    string sortname = "jbzl.jdrq";
                    string dbname = "xse.etid";
                    System.Data.DataSet ds = new System.Data.DataSet();
                    // strWhere collects " and ..." fragments. Each filter below adds one only when
                    // its request value is present, so with no filters the text stays empty.
                    StringBuilder strWhere = new StringBuilder();

                    //判断页码和大小
                    if (!string.IsNullOrEmpty(requst["page"]))
                    {
                        // Pages are counted from 1. Convert.ToInt32 throws on non-numeric text,
                        // which ends in the catch.
                        _pageCurrent = Convert.ToInt32(requst["page"]);
                    }
                    if (!string.IsNullOrEmpty(requst["pageSize"]))
                    {
                        _pageSize = Convert.ToInt32(requst["pageSize"]);
                        // A pageSize of 0 or below falls back to 1500 rows.
                        if (_pageSize < 1)
                            _pageSize = 1500;
                        // Sorting is read only when pageSize is also sent. Without pageSize, the
                        // defaults stay.
                        if (!string.IsNullOrEmpty(requst["sortOrder"]))
                        {
                            sortorder = requst["sortOrder"];
                            sortname = requst["sortName"];
                            // sortOrder is reduced to exactly asc or desc. sortName must consist
                            // only of letters, digits, underscores and dots: slsc.rq passes, but
                            // "rq desc" with a space falls back to jbzl.jdrq. This way only a
                            // plain column name reaches JGetDataSet.
                            if (!string.Equals(sortorder, "asc", StringComparison.OrdinalIgnoreCase))
                                sortorder = "desc";
                            if (string.IsNullOrEmpty(sortname) || !Regex.IsMatch(sortname, @"^[A-Za-z0-9_\.]+$"))
                                sortname = "jbzl.jdrq";
                        }
                    }
                    // When page is absent or 0, rowStart and rowEnd keep whatever values those
                    // fields already hold.
                    if (_pageCurrent > 0)
                    {
                        // The row window is inclusive and starts at 1. For example, page 3 with
                        // size 20 gives rows 41 to 60.
                        rowStart = (_pageCurrent - 1) * _pageSize + 1;
                        rowEnd = _pageCurrent * _pageSize;
                    }
                    //查询条件
                    if (!string.IsNullOrEmpty(requst["kh"]))
                    {
                        // Each value sits between doubled quotes and goes through
                        // EscapeNestedSqlText, because the where text is embedded in one more
                        // quoted string level. A plain single quote here would end that outer
                        // literal.
                        strWhere.Append(" and jbzl.kh=''" + EscapeNestedSqlText(requst["kh"]) + "'' ");
                    }
                    if (!string.IsNullOrEmpty(requst["xm"]))
                    {
                        strWhere.Append(" and xse.xm=''" + EscapeNestedSqlText(requst["xm"]) + "'' ");
                    }
                    if (!string.IsNullOrEmpty(requst["xb"]))
                    {
                        strWhere.Append(" and xse.xb=''" + EscapeNestedSqlText(requst["xb"]) + "'' ");
                    }
                    if (!string.IsNullOrEmpty(requst["mq_xm"]))
                    {
                        strWhere.Append(" and xse.mq_xm=''" + EscapeNestedSqlText(requst["mq_xm"]) + "'' ");
                    }
                    if (!string.IsNullOrEmpty(requst["fq_xm"]))
                    {
                        strWhere.Append(" and xse.fq_xm=''" + EscapeNestedSqlText(requst["fq_xm"]) + "'' ");
                    }
                    if (!string.IsNullOrEmpty(requst["sjmc"]))
                    {
                        // 不限 means no restriction on sjmc, so it adds nothing.
                        if (requst["sjmc"] != "不限")
                            strWhere.Append(" and  slsc.sjmc=''" + EscapeNestedSqlText(requst["sjmc"]) + "'' ");
                    }

                    //开始结束时间
                    if (!string.IsNullOrEmpty(requst["rq"]))
                    {
                        // rq carries "start,end". Split always yields at least one element, so
                        // kssj is the part before the comma, and jssj is empty when there is no
                        // comma. Either side may be empty, which leaves that bound open.
                        string kssj = requst["rq"].Split(',').Length > 0 ? requst["rq"].Split(',')[0] : "";
                        string jssj = requst["rq"].Split(',').Length > 1 ? requst["rq"].Split(',')[1] : "";
                        if (!string.IsNullOrEmpty(kssj))
                        {
                            // GMT input is turned into local yyyy-MM-dd text, so only the day is
                            // compared.
                            strWhere.Append(" and slsc.rq>=''" + JString.GMTToLocal(kssj).ToString("yyyy-MM-dd") + "''");
                        }
                        if (!string.IsNullOrEmpty(jssj))
                        {
                            // The end bound adds one day and uses <, so records at any time on the
                            // end date itself are included.
                            strWhere.Append(" and slsc.rq<''" + JString.GMTToLocal(jssj).AddDays(1).ToString("yyyy-MM-dd") +
               "''");
                        }
                    }

                    //获取码表的地区
                    string v_dqid = requst["dqid"];
                    if (!string.IsNullOrEmpty(v_dqid))
                    {
                        // GetDqid maps the requested region to a code, which is then cut to a
                        // prefix for LIKE matching. A code ending in 0000 keeps its first 2
                        // characters (120000 gives 12), one ending in 00 keeps its first 4 (123400
                        // gives 1234), and any other code stays whole.
                        v_dqid = RegionBusiness.GetDqid(requst["dqid"]);
                        if (v_dqid.Substring(v_dqid.Length - 4) == "0000")
                        {
                            v_dqid = v_dqid.Remove(2, v_dqid.Length - 2);
                        }
                        if (v_dqid.Substring(v_dqid.Length - 2) == "00")
                        {
                            v_dqid = v_dqid.Remove(4, v_dqid.Length - 4);
                        }
                    }
                    // This also runs when no dqid was sent. A null stays null and concatenates as
                    // empty text, so a dqlx filter below becomes like '%' and matches any non-null
                    // region.
                    v_dqid = EscapeNestedSqlText(v_dqid);
                    //花名册
                    string Hklb = requst["hklb"];
                    // hklb compares the child's hkdz_dqid with prefixes of length 2, 4 and 6 taken
                    // from the operator's own dqid. Cases that take 6 characters make Substring
                    // throw into the catch when the operator's dqid is shorter. A missing or
                    // unknown hklb adds nothing.
                    switch (Hklb)
                    {
                        // Keeps children with the same 6-character prefix as the operator.
                        case "bxian":
                            strWhere.Append(" and xse.hkdz_dqid like ''" + currentOperator.dqid.Substring(0, 6) + "%''");
                            break;
                        // Keeps children with the same 2-character prefix but a different
                        // 6-character prefix.
                        case "wxian":
                            strWhere.Append(" and (xse.hkdz_dqid like ''" + currentOperator.dqid.Substring(0, 2) + "%'' and xse.hkdz_dqid not like ''" + currentOperator.dqid.Substring(0, 6) + "%'') ");
                            break;
                        // Builds the same condition as wxian.
                        case "bsewx":
                            strWhere.Append(" and (xse.hkdz_dqid like ''" + currentOperator.dqid.Substring(0, 2) + "%'' and  xse.hkdz_dqid not like ''" + currentOperator.dqid.Substring(0, 6) + "%'')");
                            break;
                        // Keeps children outside the operator's 2-character prefix.
                        case "wseng":
                            strWhere.Append(" and xse.hkdz_dqid not like ''" + currentOperator.dqid.Substring(0, 2) + "%''");
                            break;
                        // A match on 4 characters already implies the match on 2, so in effect
                        // this tests only the 4-character prefix.
                        case "bshi":
                            strWhere.Append(" and (xse.hkdz_dqid like ''" + currentOperator.dqid.Substring(0, 2) + "%'' and xse.hkdz_dqid  like ''" + currentOperator.dqid.Substring(0, 4) + "%'') ");
                            break;
                        // Keeps children with the same 2-character prefix but a different
                        // 4-character prefix.
                        case "wshi":
                            strWhere.Append(" and (xse.hkdz_dqid like ''" + currentOperator.dqid.Substring(0, 2) + "%'' and xse.hkdz_dqid not like ''" + currentOperator.dqid.Substring(0, 4) + "%'') ");
                            break;
                        // Keeps children with the same 4-character prefix but a different
                        // 6-character prefix.
                        case "bswx":
                            strWhere.Append(" and (xse.hkdz_dqid like ''" + currentOperator.dqid.Substring(0, 2) + "%'' and xse.hkdz_dqid  like ''" + currentOperator.dqid.Substring(0, 4) + "%'' and xse.hkdz_dqid not  like ''" + currentOperator.dqid.Substring(0, 6) + "%'') ");
                            break;
                        // Builds the same condition as wshi.
                        case "bsws":
                            strWhere.Append(" and (xse.hkdz_dqid like ''" + currentOperator.dqid.Substring(0, 2) + "%'' and xse.hkdz_dqid not like ''" + currentOperator.dqid.Substring(0, 4) + "%'')");
                            break;
                    }

                    // tjrq is the reference date for the age filters. It stays empty when jsrq is
                    // not sent, and then Convert.ToDateTime throws inside any nl case, ending the
                    // request in the catch.
                    string tjrq = string.Empty;
                    if (!string.IsNullOrEmpty(requst["jsrq"]))
                    {
                        tjrq = JString.GMTToLocal(requst["jsrq"]).ToString("yyyy-MM-dd");
                    }
                    if (!string.IsNullOrEmpty(requst["nl"]))
                    {
                        // DATEDIFF(YEAR, ...) counts calendar-year boundaries between csrq and
                        // tjrq, not completed birthdays: a child born in December counts as 1 in
                        // January. The DateTime is inserted through its default ToString. An
                        // unknown nl value adds nothing.
                        switch (requst["nl"])
                        {
                            case "7岁以下":
                                strWhere.Append(" and DATEDIFF(YEAR,xse.csrq,''" + Convert.ToDateTime(tjrq) + "'')<7 ");
                                break;
                            case "7岁及以上":
                                strWhere.Append(" and DATEDIFF(YEAR,xse.csrq,''" + Convert.ToDateTime(tjrq) + "'')>=7");
                                break;
                            case "6岁":
                                strWhere.Append(" and DATEDIFF(YEAR,xse.csrq,''" + Convert.ToDateTime(tjrq) + "'')=6");
                                break;
                        }
                    }

                    // Any non-empty tzgl keeps only children with at least one sj_et_tzda row
                    // whose zt is 0.
                    if (!string.IsNullOrEmpty(requst["tzgl"]))
                    {
                        strWhere.Append(" and  ( select  count(*) from   " + DbHelper._ET + ".dbo.sj_et_tzda where etid=xse.etid  and zt=0  )>0");
                    }
                    // dqlx picks which region field of the child must start with the v_dqid
                    // prefix. mq_hkdz looks the prefix up in sj_et_xse_jbqk instead, while or and
                    // and test jtzz_dqid and hkdz_dqid together. An unknown dqlx adds nothing.
                    string dqlb = requst["dqlx"];
                    switch (dqlb)
                    {
                        case "hkdz":
                            strWhere.Append(" and xse.hkdz_dqid like ''" + v_dqid + "%''");
                            break;
                        case "jtzz":
                            strWhere.Append(" and xse.jtzz_dqid like ''" + v_dqid + "%''");
                            break;
                        case "gsd":
                            strWhere.Append(" and xse.gsd_dqid like ''" + v_dqid + "%''");
                            break;
                        case "mq_hkdz":
                            strWhere.Append(" and xse.etid in (select etid from " + DbHelper._ET + ".dbo.sj_et_xse_jbqk where zt=0 and mq_hkdz_dqid like ''" + v_dqid + "%'')");
                            break;
                        case "or":
                            strWhere.Append(" and (xse.jtzz_dqid like ''" + v_dqid + "%'' or xse.hkdz_dqid like ''" + v_dqid + "%'')");
                            break;
                        case "and":
                            strWhere.Append(" and ( xse.jtzz_dqid like ''" + v_dqid + "%'' and xse.hkdz_dqid like ''" + v_dqid + "%'')");
                            break;
                    }
                    // ja and zc act only on the two words listed for each. 不限 or any other value
                    // adds no condition.
                    if (!string.IsNullOrEmpty(requst["ja"]) && requst["ja"] != "不限")
                    {
                        if (requst["ja"] == "已结案")
                            strWhere.Append(" and jbzl.ja=1");
                        else if (requst["ja"] == "未结案")
                            strWhere.Append(" and jbzl.ja=0");

                    }
                    if (!string.IsNullOrEmpty(requst["zc"]) && requst["zc"] != "不限")
                    {
                        if (requst["zc"] == "已转出")
                            strWhere.Append(" and jbzl.zc=1");
                        else if (requst["zc"] == "未转出")
                            strWhere.Append(" and jbzl.zc=0");

                    }
                    // Any non-empty j6set restricts the list to jbzl.nl = 6, whatever the value
                    // sent.
                    if (!string.IsNullOrEmpty(requst["j6set"]))
                    {
                        strWhere.Append(" and  jbzl.nl=6 ");
                    }
                    // Opens a bracket matching gsdwid, or slsc.dwid against jcdwid. The inner test
                    // repeats the outer one, so both parts are always written and the bracket
                    // always closes. A missing jcdwid escapes to null and becomes slsc.dwid = ''.
                    if (!string.IsNullOrEmpty(requst["gsdwid"]))
                    {
                        if (!string.IsNullOrEmpty(requst["gsdwid"]))
                        {
                            strWhere.Append(" and ( xse.gsdwid = ''" + EscapeNestedSqlText(requst["gsdwid"]) + "''");
                        }
                        strWhere.Append("  or  slsc.dwid = ''" + EscapeNestedSqlText(requst["jcdwid"]) + "''   )");
                    }
                    if (!string.IsNullOrEmpty(requst["gsd_dqid"]))
                    {
                        // gsd_dqid gets the same prefix cut as dqid above.
                        string v_gsd_dqid = requst["gsd_dqid"];
                        if (!string.IsNullOrEmpty(v_gsd_dqid))
                        {
                            v_gsd_dqid = RegionBusiness.GetDqid(requst["gsd_dqid"]);
                            if (v_gsd_dqid.Substring(v_gsd_dqid.Length - 4) == "0000")
                            {
                                v_gsd_dqid = v_gsd_dqid.Remove(2, v_gsd_dqid.Length - 2);
                            }
                            if (v_gsd_dqid.Substring(v_gsd_dqid.Length - 2) == "00")
                            {
                                v_gsd_dqid = v_gsd_dqid.Remove(4, v_gsd_dqid.Length - 4);
                            }
                        }

                        strWhere.Append(" and ( xse.gsd_dqid  like ''" + EscapeNestedSqlText(v_gsd_dqid) + "%''");
                        // When hkdz_dqid is sent, it is ANDed inside the same bracket, so both
                        // region prefixes must match.
                        if (!string.IsNullOrEmpty(requst["hkdz_dqid"]))
                        {
                            string v_hkdz_dqid = requst["hkdz_dqid"];
                            if (!string.IsNullOrEmpty(v_hkdz_dqid))
                            {
                                v_hkdz_dqid = RegionBusiness.GetDqid(requst["hkdz_dqid"]);
                                if (v_hkdz_dqid.Substring(v_hkdz_dqid.Length - 4) == "0000")
                                {
                                    v_hkdz_dqid = v_hkdz_dqid.Remove(2, v_hkdz_dqid.Length - 2);
                                }
                                if (v_hkdz_dqid.Substring(v_hkdz_dqid.Length - 2) == "00")
                                {
                                    v_hkdz_dqid = v_hkdz_dqid.Remove(4, v_hkdz_dqid.Length - 4);
                                }
                            }
                            strWhere.Append(" and xse.hkdz_dqid  like ''" + EscapeNestedSqlText(v_hkdz_dqid) + "%''");
                        }
                        // Closes the bracket opened for gsd_dqid.
                        strWhere.Append(" )");
                    }



                    // The inner joins keep only children that have a jbzl row and at least one
                    // sj_et_slsc row with zt = 0. A child appears once for each such sj_et_slsc
                    // row.
                    tablename = " " + DbHelper._ET + ".dbo.sj_et_xse xse     inner join " + DbHelper._ET + ".dbo.sj_etbj_jbzl jbzl on jbzl.etid=xse.etid and jbzl.zt=0 and xse.zt=0 " +
                                " inner join " + DbHelper._ET + ".dbo.sj_et_slsc slsc on slsc.etid=xse.etid and slsc.zt=0 ";

                    // slsc.* adds every column of the sj_et_slsc record after the child columns.
                    columns = "xse.xm,xse.xb,xse.csrq,xse.fq_xm,xse.mq_xm,xse.lxdh,xse.sfz_hm,xse.gsdwmc,jbzl.kh,slsc.*";

                    // Receives the row window, the checked sort and the accumulated where text.
                    ds = JImportData.JGetDataSet(dbname, tablename, columns, rowStart, rowEnd, sortname, sortorder, strWhere.ToString());

                    ds.Dispose();
                    // DataSetToDataGrid renders the rows into _json. The callback later trims a
                    // trailing comma from it.
                    _json.Append(JString.DataSetToDataGrid(ds));
                    strCode = StatusCode._200;
                    strMsg = "数据获取成功";
                }

            }
            catch (Exception ex)
            {
                // Only the message is kept, and strCode keeps its earlier value.
                strMsg = JString.ReplaceAll(ex.Message.ToString());

            }
            return JString.CallBackCode(strCode, strMsg, "data", _json.ToString().TrimEnd(','));

        }
        /// <summary>
        /// 儿童膳食调查保存
        /// </summary>
        /// <returns></returns>
        public string xwffxSave()
        {
            try
            {
                // The add right on sj_yyfx_ssdc is required for both new and existing surveys.
                if (bLoginCzy.AppCheckOperator(currentOperator, "sj_yyfx_ssdc", "add", ref strCode, ref strMsg))
                {
                    // listSql collects every statement for one transaction. ListRz holds
                    // statements that run afterwards on a separate task.
                    ArrayList listSql = new ArrayList();
                    ArrayList ListRz = new ArrayList();
                    ChildSurvey v_ssdcModal = new ChildSurvey();
                    MealRecord v_jcdjModel = new MealRecord();
                    MealSurvey v_swModel = new MealSurvey();
                    ChildRecord v_xseModal = new ChildRecord();



                    string v_ssdcid = requst["ssdcid"];
                    string v_etid = requst["etid"];
                    //获取儿童档案信息
                    v_xseModal = ChildInfoBusiness.GetModel(currentOperator.yhid, v_etid);

                    // sign is true for a new survey. It selects AddSql or UpdateSql and decides
                    // which check runs later.
                    bool sign = false;
                    //保存儿童膳食调查表

                    if (!string.IsNullOrEmpty(requst["ssdcid"]))
                    {
                        sign = false;
                        // The survey is looked up within the operator's yhid. If none is found,
                        // v_ssdcModal stays null, and a later use of it throws into the catch.
                        v_ssdcModal = bSjyyfxssdc.GetModel(currentOperator.yhid, v_ssdcid);
                        if (v_ssdcModal != null)
                        {
                            // bbh takes the current time on every save.
                            v_ssdcModal.bbh = DateTime.Now;
                            v_ssdcModal.gxczyxm = currentOperator.xm;
                            v_ssdcModal.gxrq = DateTime.Now;
                        }
                    }
                    else
                    {
                        sign = true;
                        v_ssdcModal = new ChildSurvey();
                        // GetTableid issues the new key before anything is written, so the meal
                        // records below can point to it within the same transaction.
                        v_ssdcModal.ssdcid = JImportData.GetTableid(currentOperator.dwid);
                        v_ssdcModal.yhid = currentOperator.yhid;
                        v_ssdcModal.cjczyxm = currentOperator.xm;
                        v_ssdcModal.dwid = currentOperator.dwid;
                        v_ssdcModal.bbh = DateTime.Now;
                        v_ssdcModal.zt = 0;
                        v_ssdcModal.dwid = currentOperator.dwid;
                        v_ssdcModal.cjrq = DateTime.Now;
                        v_ssdcModal.cjczyid = currentOperator.ryid;
                        v_ssdcModal.cjczyxm = currentOperator.xm;
                    }
                    //调用封装数据方法
                    ssdjWriteModel(v_ssdcModal, v_xseModal);
                    // data is a JSON array of meal record objects. Each object needs a jcdjid key,
                    // empty for a new record, because a missing key makes ToString throw on null.
                    string jsonarra = requst["data"];
                    if (!string.IsNullOrEmpty(jsonarra))
                    {
                        // The cast fails if data is not an array, and foreach fails on any element
                        // that is not an object. Both failures end in the catch.
                        JArray ar = (JArray)JsonConvert.DeserializeObject(jsonarra);
                        foreach (JObject jo in ar)
                        {
                            if(!string.IsNullOrEmpty(jo["jcdjid"].ToString()))
                            {
                                //已存在的记录
                                v_jcdjModel = bSjyyfxjcdj.GetModel(currentOperator.yhid, jo["jcdjid"].ToString());
                                // An id that no longer resolves is skipped without any message.
                                if (v_jcdjModel != null)
                                {
                                    v_jcdjModel.gxrq = DateTime.Now;
                                    // zt is set to 0, the value the queries in this class filter
                                    // on.
                                    v_jcdjModel.zt = 0;
                                    v_jcdjModel.gxczyxm = currentOperator.xm;
                                    jcdjWriteModel(v_jcdjModel,v_xseModal,jo);
                                    listSql.Add(bSjyyfxjcdj.UpdateSql(v_jcdjModel));
                                }
                            }
                            else
                            {
                                v_jcdjModel = new MealRecord();
                                v_jcdjModel.jcdjid = JImportData.GetTableid(currentOperator.dwid);
                                // A new meal record points to this survey's ssdcid, which is
                                // already assigned even when the survey itself is new.
                                v_jcdjModel.ssdcid = v_ssdcModal.ssdcid;
                                v_jcdjModel.yhid = currentOperator.yhid;
                                v_jcdjModel.dwid = currentOperator.dwid;
                                v_jcdjModel.cjrq = DateTime.Now;
                                v_jcdjModel.cjczyxm = currentOperator.xm;
                                v_jcdjModel.cjczyid = currentOperator.ryid;
                                v_jcdjModel.zt = 0;
                                v_jcdjModel.bbh = DateTime.Now;
                                jcdjWriteModel(v_jcdjModel, v_xseModal, jo);
                                listSql.Add(bSjyyfxjcdj.AddSql(v_jcdjModel));
                            }
                        }
                    }

                    // A new survey counts as a duplicate when a stored one has the same ry, lb,
                    // cxmc, fxff and mc and the same calendar day of rq. These fields are read
                    // after ssdjWriteModel has run on the model. Style 120 turns rq into
                    // yyyy-mm-dd text, so only the day is compared.
                    if (sign && string.IsNullOrEmpty(strMsg.ToString()))
                    {
                        List<ChildSurvey> ls_ssdc = bSjyyfxssdc.GetModelFilter(currentOperator.yhid, @"   and ry='"+EscapeSqlText(v_ssdcModal.ry)+"'   and lb='"+EscapeSqlText(v_ssdcModal.lb)+"'   and cxmc='"+EscapeSqlText(v_ssdcModal.cxmc)+ "'    and fxff='" + EscapeSqlText(v_ssdcModal.fxff) + "'  and mc='" + EscapeSqlText(v_ssdcModal.mc) + "' and convert(varchar(10),rq,120)='"+ v_ssdcModal.rq.ToString("yyyy-MM-dd")+ "'");
                        if (ls_ssdc.Count > 0)
                        {
                            strCode = StatusCode._400;
                            strMsg = "该当日已目标膳食调查记录!";
                        }



                    }
                    else
                    {
                        // An existing survey may only be changed by the unit that owns it,
                        // compared by dwid.
                        if (v_ssdcModal.dwid != currentOperator.dwid)
                        {
                            strCode = StatusCode._400;
                            strMsg = "非本单位数据不能修改";
                        }
                    }

                    // The survey statement is queued after the meal record statements, still
                    // within the same transaction.
                    if (sign)
                    {
                        listSql.Add(bSjyyfxssdc.AddSql(v_ssdcModal));

                    }
                    else
                    {
                        listSql.Add(bSjyyfxssdc.UpdateSql(v_ssdcModal));

                    }
                    // Nothing is written unless strMsg is still empty, so a message from the
                    // duplicate check or the unit check stops the whole list.
                    if (string.IsNullOrEmpty(strMsg))
                    {
                        // If ExecuteSqlTran throws, the exception reaches the catch and no success
                        // code is set.
                        DbHelper.ExecuteSqlTran(listSql);
                        strCode = StatusCode._200;
                        strMsg = "数据保存成功";
                        // The saved survey, including a newly issued ssdcid, is returned as data.
                        _json.Append(JsonHelper.SerializeObject(v_ssdcModal));

                        // Queued log statements run on a separate task, concurrently with the
                        // reply. Failures there are written through bRzexcption and do not change
                        // the result.
                        Task task = new Task(() =>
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
                                bRzexcption.WriteExcption("edit", ex, currentOperator);
                            }
                        });
                        task.Start();
                    }
                }
            }
            catch (Exception ex)
            {
                strMsg = JString.ReplaceAll(ex.Message.ToString());
            }
            string callback = JString.CallBackCode(strCode, strMsg, "data", _json.ToString().TrimEnd(','));
            return callback;

        }

        /// <summary>
        /// 儿童膳食调查读取
        /// </summary>
        /// <returns></returns>
        public string ssdjRead()
        {
            // Starts as an empty object, and only a found survey replaces it.
            JObject jsonObject = new JObject();

            try
            {
                string v_etid = requst["etid"];
                string v_ssdcid = requst["ssdcid"];
                ChildSurvey v_ssdcModal = new ChildSurvey();
                // The survey is looked up by ssdcid within the operator's yhid.
                v_ssdcModal = bSjyyfxssdc.GetModel(currentOperator.yhid, v_ssdcid);
                if (v_ssdcModal != null)
                {

                    // Round-trips the model through JSON into a JObject, which is serialized again
                    // into _json.
                    jsonObject = JObject.Parse(JsonHelper.SerializeObject(v_ssdcModal));
                }
                else
                {
                    // A missing survey leaves strCode as it was and sends only this message.
                    strMsg = "没有找到对应的儿童膳食调查数据";
                }
                if (string.IsNullOrEmpty(strMsg))
                {
                    strCode = StatusCode._200;
                    strMsg = "数据读取成功";
                    _json.Append(JsonHelper.SerializeObject(jsonObject));
                }

            }
            catch (Exception ex)
            {
                strMsg = JString.ReplaceAll(ex.Message.ToString());
            }
            return JString.CallBackCode(strCode, strMsg, "data", _json.ToString().TrimEnd(','));
        }
        public string jcdjSave()
        {
            try
            {
                // The add right on sj_yyfx_jcdj is required.
                if (bLoginCzy.AppCheckOperator(currentOperator, "sj_yyfx_jcdj", "add", ref strCode, ref strMsg))
                {
                    ArrayList listSql = new ArrayList();
                    ArrayList ListRz = new ArrayList();
                    ChildSurvey v_ssdcModal = new ChildSurvey();
                    MealRecord v_jcdjModel = new MealRecord();
                    MealSurvey v_swModel = new MealSurvey();
                    MealDiner v_jcrsmodel = new MealDiner();




                    string v_ssdcid = requst["ssdcid"];
                    string v_jcdjid = requst["jcdjid"];

                    string v_lb = requst["lb"];
                    string v_ry = requst["ry"];
                    string v_fxff = requst["fxff"];
                    string v_fxlb = requst["fxlb"];

                    // sign marks a new meal record, and signSw marks a new food item within the
                    // data loop.
                    bool sign = false;
                    bool signSw = false;

                    //保存儿童膳食调查表
                    v_ssdcModal = bSjyyfxssdc.GetModel(currentOperator.yhid, v_ssdcid);
                    // The parent survey loaded just above supplies szn in the gtfx branch. When it
                    // is missing, that branch throws into the catch.
                    if (!string.IsNullOrEmpty(requst["jcdjid"]))
                    {
                        sign = false;
                        // An unknown jcdjid leaves v_jcdjModel null, and the next field assignment
                        // throws into the catch.
                        v_jcdjModel = bSjyyfxjcdj.GetModel(currentOperator.yhid, v_jcdjid);
                        if (v_jcdjModel != null)
                        {
                            v_jcdjModel.bbh = DateTime.Now;
                            v_jcdjModel.gxczyxm = currentOperator.xm;
                            v_jcdjModel.gxrq = DateTime.Now;
                        }
                    }
                    else
                    {
                        sign = true;
                        v_jcdjModel = new MealRecord();
                        // A new meal record gets its key before the diner and food rows are built,
                        // since those rows refer to it.
                        v_jcdjModel.jcdjid = JImportData.GetTableid(currentOperator.dwid);
                        v_jcdjModel.ssdcid = v_ssdcid;
                        v_jcdjModel.yhid = currentOperator.yhid;
                        v_jcdjModel.cjczyxm = currentOperator.xm;
                        v_jcdjModel.dwid = currentOperator.dwid;
                        v_jcdjModel.bbh = DateTime.Now;
                        v_jcdjModel.zt = 0;
                        v_jcdjModel.dwid = currentOperator.dwid;
                        v_jcdjModel.cjrq = DateTime.Now;
                        v_jcdjModel.cjczyid = currentOperator.ryid;
                        v_jcdjModel.cjczyxm = currentOperator.xm;
                    }
                    
                    // rq is taken only when sent, converted to local time by GMTToLocal. The text
                    // fields below default to empty strings when absent.
                    if (requst["rq"] != null)
                        v_jcdjModel.rq = JString.GMTToLocal(requst["rq"].ToString());
                    v_jcdjModel.xqi = requst["xqi"] == null ? "" : requst["xqi"].ToString();
                    v_jcdjModel.zc = requst["zc"] == null ? "" : requst["zc"].ToString();
                    v_jcdjModel.zhc = requst["zhc"] == null ? "" : requst["zhc"].ToString();
                    v_jcdjModel.wc = requst["wc"] == null ? "" : requst["wc"].ToString();
                    v_jcdjModel.dx = requst["dx"] == null ? "" : requst["dx"].ToString();
                    // sctx is written as 00000 on every save.
                    v_jcdjModel.sctx = "00000";
                    //如果是供天法就餐日数为4
                    if (v_fxlb == "gtfx")
                    {
                        // Diner rows are replaced, not merged. The delete is queued first, so
                        // within the transaction it removes all old rows for this jcdjid before
                        // the new inserts.
                        listSql.Add("delete from "+DbHelper._ET+ ".dbo.sj_yyfx_jcrs where jcdjid='"+ EscapeSqlText(v_jcdjModel.jcdjid) +"'");
                        // This branch writes exactly four diner rows, one per meal name, each with
                        // rs 1 and nl taken from the survey's szn.
                        string[] str_cb = { "早餐", "午餐", "晚餐", "点心" };
                        for (int i1 = 0; i1 < str_cb.Length; i1++)
                        {
                            v_jcrsmodel = new MealDiner();
                            v_jcrsmodel.jcdjrsid = JImportData.GetTableid(currentOperator.dwid);
                            v_jcrsmodel.jcdjid = v_jcdjModel.jcdjid;
                            v_jcrsmodel.yhid = currentOperator.yhid;
                            v_jcrsmodel.lb = requst["lb"];
                            v_jcrsmodel.ry = requst["ry"];
                            v_jcrsmodel.cb = str_cb[i1];
                            v_jcrsmodel.nl = (double)v_ssdcModal.szn;
                            v_jcrsmodel.rs = 1;
                            v_jcrsmodel.cjczyxm = currentOperator.xm;
                            v_jcrsmodel.dwid = currentOperator.dwid;
                            v_jcrsmodel.bbh = DateTime.Now;
                            v_jcrsmodel.zt = 0;
                            v_jcrsmodel.dwid = currentOperator.dwid;
                            v_jcrsmodel.cjrq = DateTime.Now;
                            v_jcrsmodel.cjczyid = currentOperator.ryid;
                            v_jcrsmodel.cjczyxm = currentOperator.xm;
                            listSql.Add(bSjyyfxjcrs.AddSql(v_jcrsmodel));
                        }
                    }
                    //如果是多种方法就餐人数由参数获取
                    else
                    {
                        // Applies the same replace-then-insert step for every fxlb other than
                        // gtfx.
                        listSql.Add("delete from "+DbHelper._ET+ ".dbo.sj_yyfx_jcrs where jcdjid='" + EscapeSqlText(v_jcdjModel.jcdjid) + "'");
                        // jcrsData holds a JSON list of MealDiner objects. A missing value or a
                        // JSON null ends in the catch.
                        string json = requst["jcrsData"];
                        List<MealDiner> ls_jcrs = JsonConvert.DeserializeObject<List<MealDiner>>(json);

                        foreach (MealDiner ls in ls_jcrs)
                        {
                            v_jcrsmodel = new MealDiner();
                            v_jcrsmodel.jcdjrsid = JImportData.GetTableid(currentOperator.dwid);
                            v_jcrsmodel.jcdjid = v_jcdjModel.jcdjid;
                            v_jcrsmodel.yhid = currentOperator.yhid;
                            v_jcrsmodel.lb = requst["lb"];
                            // Each row keeps its own ry when it is non-empty and otherwise takes
                            // the request's ry. lb always comes from the request.
                            v_jcrsmodel.ry = (ls.ry != null && ls.ry != "") ? ls.ry : requst["ry"];
                            v_jcrsmodel.cb = ls.cb;
                            v_jcrsmodel.nl = ls.nl;
                            v_jcrsmodel.rs = ls.rs;
                            v_jcrsmodel.cjczyxm = currentOperator.xm;
                            v_jcrsmodel.dwid = currentOperator.dwid;
                            v_jcrsmodel.bbh = DateTime.Now;
                            v_jcrsmodel.zt = 0;
                            v_jcrsmodel.dwid = currentOperator.dwid;
                            v_jcrsmodel.cjrq = DateTime.Now;
                            v_jcrsmodel.cjczyid = currentOperator.ryid;
                            v_jcrsmodel.cjczyxm = currentOperator.xm;
                            listSql.Add(bSjyyfxjcrs.AddSql(v_jcrsmodel));
                        }

                    }

                    // data is a JSON array of food items belonging to this meal record.
                    string jsonarra = requst["data"];
                    if (!string.IsNullOrEmpty(jsonarra))
                    {
                        JArray ar = (JArray)JsonConvert.DeserializeObject(jsonarra);
                        foreach (JObject jo in ar)
                        {
                            // A jcswid that resolves to a stored item updates that item. A jcswid
                            // that does not resolve, or no jcswid key at all, creates a new item
                            // with a freshly issued key instead of the one sent.
                            if (jo["jcswid"] != null)
                            {
                                v_swModel = bSjyyfxsw.GetModel(currentOperator.yhid, jo["jcswid"].ToString());
                                if (v_swModel != null)
                                {
                                    // An updated item keeps its stored jcdjid, so this save does
                                    // not move it to another meal record.
                                    signSw = false;
                                    v_swModel.bbh = DateTime.Now;
                                    v_swModel.gxrq = DateTime.Now;
                                }
                                else
                                {
                                    signSw = true;
                                    v_swModel = new MealSurvey();
                                    v_swModel.jcswid = JImportData.GetTableid(currentOperator.dwid);
                                    v_swModel.jcdjid = v_jcdjModel.jcdjid;
                                    v_swModel.yhid = currentOperator.yhid;
                                    v_swModel.cjczyxm = currentOperator.xm;
                                    v_swModel.dwid = currentOperator.dwid;
                                    v_swModel.bbh = DateTime.Now;
                                    v_swModel.zt = 0;
                                    v_swModel.dwid = currentOperator.dwid;
                                    v_swModel.cjrq = DateTime.Now;
                                    v_swModel.cjczyid = currentOperator.ryid;
                                    v_swModel.cjczyxm = currentOperator.xm;
                                }
                            }
                            else
                            {
                                signSw = true;
                                v_swModel = new MealSurvey();
                                v_swModel.jcswid = JImportData.GetTableid(currentOperator.dwid);
                                v_swModel.jcdjid = v_jcdjModel.jcdjid;
                                v_swModel.yhid = currentOperator.yhid;
                                v_swModel.cjczyxm = currentOperator.xm;
                                v_swModel.dwid = currentOperator.dwid;
                                v_swModel.bbh = DateTime.Now;
                                v_swModel.zt = 0;
                                v_swModel.dwid = currentOperator.dwid;
                                v_swModel.cjrq = DateTime.Now;
                                v_swModel.cjczyid = currentOperator.ryid;
                                v_swModel.cjczyxm = currentOperator.xm;
                            }

                            v_swModel.cb = jo["cb"] == null ? "不限" : jo["cb"].ToString();
                            v_swModel.cm = jo["cm"] == null ? "不限" : jo["cm"].ToString();
                            v_swModel.swid = jo["swid"] == null ? "" : jo["swid"].ToString();
                            v_swModel.swmc = jo["swmc"] == null ? "" : jo["swmc"].ToString();
                            v_swModel.sz = jo["sz"] == null ? 0 : Convert.ToDouble(jo["sz"].ToString());
                            v_swModel.shz = jo["shz"] == null ? 0 : Convert.ToDouble(jo["shz"].ToString());
                            v_swModel.syz = jo["syz"] == null ? 0 : Convert.ToDouble(jo["syz"].ToString());
                            // fh is set to false on every save of an item.
                            v_swModel.fh = false;
                            v_swModel.scsz = jo["scsz"] == null ? 0 : Convert.ToDouble(jo["scsz"].ToString());
                            if (signSw)
                            {
                                listSql.Add(bSjyyfxsw.AddSql(v_swModel));
                            }
                            else
                            {
                                listSql.Add(bSjyyfxsw.UpdateSql(v_swModel));
                            }
                        }
                    }

                    // A new meal record is rejected when a record with zt = 0 already exists for
                    // the same ssdcid on the same day. Style 23 formats rq as yyyy-mm-dd for that
                    // day comparison.
                    if (sign && string.IsNullOrEmpty(strMsg.ToString()))
                    {
                        List<MealRecord> ls = bSjyyfxjcdj.GetModelFilter(currentOperator.yhid, " and zt=0 and ssdcid='" + EscapeSqlText(v_jcdjModel.ssdcid) + "' and CONVERT(varchar, rq, 23)='" + v_jcdjModel.rq.ToString("yyyy-MM-dd") + "'");
                        if (ls.Count > 0)
                        {
                            strMsg = "该日已有就餐记录存在";
                        }
                    }
                    else
                    {
                        // An existing meal record may only be changed by the unit that owns it.
                        if (v_jcdjModel.dwid != currentOperator.dwid)
                        {
                            strMsg = "非本单位数据不能修改";
                        }
                    }
                    // The meal record statement goes last, after the diner delete, the diner
                    // inserts and the food items.
                    if (sign)
                    {
                        listSql.Add(bSjyyfxjcdj.AddSql(v_jcdjModel));
                    }
                    else
                    {
                        listSql.Add(bSjyyfxjcdj.UpdateSql(v_jcdjModel));
                    }
                    // Any message from the checks above produces a 400 reply, and none of the
                    // queued statements run.
                    if (string.IsNullOrEmpty(strMsg))
                    {
                        // No data part is added here, so a successful reply carries only the code
                        // and the message.
                        DbHelper.ExecuteSqlTran(listSql);
                        strCode = StatusCode._200;
                        strMsg = "数据保存成功";

                        // Runs ListRz on a separate task, with the same error handling as in
                        // xwffxSave.
                        Task task = new Task(() =>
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
                                bRzexcption.WriteExcption("edit", ex, currentOperator);
                            }
                        });
                        task.Start();
                    }
                    else
                    {
                        strCode = StatusCode._400;
                    }
                }
            }
            catch (Exception ex)
            {
                strMsg = JString.ReplaceAll(ex.Message.ToString());
            }
            string callback = JString.CallBackCode(strCode, strMsg, "data", _json.ToString().TrimEnd(','));
            return callback;

        }

        /// <summary>
        /// 转义嵌套在SQL字符串中的条件文本的单引号
        /// </summary>
        private static string EscapeNestedSqlText(string value)
        {
            // Each single quote becomes four, because the text is unquoted twice. For example, a'b
            // becomes a''''b, which reads as a''b inside the outer literal and as a'b inside the
            // inner one. A null value passes through unchanged.
            return value == null ? null : value.Replace("'", "''''");
        }
    }
}
