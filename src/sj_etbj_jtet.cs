/*
 * Serves web requests for kindergarten health-check and enrolment data. Request fields are turned
 * into SQL that runs through the JImportData and DbHelper helpers, and each result is wrapped by
 * JString.CallBackCode. Every public method reads its inputs from requst, uses currentOperator,
 * and leaves its outcome in the shared strCode, strMsg and _json fields before building the reply.
 * The four list methods share one paging recipe that turns page and pageSize into an inclusive row
 * window. The save, delete, toggle and transfer methods load models through BusinessLogic, change
 * fields and run the SQL the models produce. Status, message, payload and paging are all fields,
 * so a second call on the same instance starts from the first call's values.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.Web;
using System.Data;
using System.Collections;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using JGeneral;
using JDBGeneral;
using DataModels;

namespace AppEtbj
{
    public partial class sj_etbj_jtet
    {
        //操作员
        loginCzy currentOperator;
        /// <summary>
        /// The request every method reads its parameters from. A missing key yields null, which the
        /// IsNullOrEmpty checks treat as "no filter".
        /// </summary>
        HttpRequest requst;

        /// <summary>
        /// Reply state shared by all methods. strCode starts as the 400 code set in the constructor
        /// and becomes 200 only on success. strMsg carries the success text or the caught exception
        /// message. _json collects the payload that CallBackCode returns, after any trailing comma
        /// is trimmed.
        /// </summary>
        String strCode = String.Empty;
        String strMsg = String.Empty;
        StringBuilder _json = new StringBuilder();

        /// <summary>
        /// Paging state. With the defaults of page 1 and size 1500, the list methods compute rows 1
        /// to 1500. rowStart and rowEnd keep 1 and 20 only when page is zero or negative, because
        /// the window is then not recomputed.
        /// </summary>
        int _pageCurrent = 1;
        int _pageSize = 1500;
        int rowStart = 1;
        int rowEnd = 20;
        int userLevel = 4;
        /// <summary>
        /// Sets the 400 code first, so a method that stops early or throws reports failure. The
        /// operator comes from the passed session object when there is one; otherwise it is loaded
        /// from the czyid and czy_ksid request values. Every method later reads yhid, dwid, dqid_xq
        /// or xm from it.
        /// </summary>
        public sj_etbj_jtet(HttpRequest res, Object _Czy)
        {
            requst = res;
            strCode = StatusCode._400;
            strMsg = string.Empty;

            if (_Czy != null)
            {
                currentOperator = (loginCzy)_Czy;
            }
            else
            {
                currentOperator = BusinessLogic.bLoginCzy.LoadCzy(requst["czyid"], requst["czy_ksid"]);
            }
        }
        /// <summary>
        /// SQL 字符串值转义
        /// </summary>
        private static string SqlEscape(string value)
        {
            // Null passes through unchanged. Each single quote becomes two, so O'Neil becomes
            // O''Neil, which SQL reads back as one literal quote inside a quoted value.
            return value == null ? null : value.Replace("'", "''");
        }
        /// <summary>
        /// 分页查询条件中的字符串值转义（条件本身再次嵌入字符串）
        /// </summary>
        private static string SqlEscapePaged(string value)
        {
            // Doubles twice because, as the summary says, these conditions are placed inside
            // another quoted string. O'Neil becomes O''''Neil, which the outer literal turns back
            // into O''Neil and the inner one into O'Neil.
            return SqlEscape(SqlEscape(value));
        }
        /// <summary>
        /// 排序方向校验
        /// </summary>
        private static string SafeSortOrder(string value, string fallback)
        {
            // An empty or null value is returned as is, not replaced by the fallback. The callers
            // only reach here after checking that sortOrder is non-empty.
            if (string.IsNullOrEmpty(value))
            {
                return value;
            }
            // Case is ignored, so "DESC" is kept as given. Any other word, such as "down", yields
            // the fallback.
            if (value.Equals("asc", StringComparison.OrdinalIgnoreCase) || value.Equals("desc", StringComparison.OrdinalIgnoreCase))
            {
                return value;
            }
            return fallback;
        }
        /// <summary>
        /// 排序字段校验
        /// </summary>
        private static string SafeSortName(string value, string fallback)
        {
            // Empty or null passes through as is. The list methods do not check sortName before
            // calling this, so a request with sortOrder but no sortName passes that empty value
            // on.
            if (string.IsNullOrEmpty(value))
            {
                return value;
            }
            // Accepts only letters, digits, underscores and dots. "ettj.tjrq" is kept, while "tjrq
            // desc" falls back because of the space. char.IsLetterOrDigit also accepts non-Latin
            // letters.
            foreach (char c in value)
            {
                if (!(char.IsLetterOrDigit(c) || c == '_' || c == '.'))
                {
                    return fallback;
                }
            }
            return value;
        }
        /// <summary>
        /// 根据机构+幼儿名称检索
        /// 入园体检 在园体检 班级转入/转出
        /// </summary>
        /// <returns></returns>
        public String tjjlSearch()
        {
            #region 入园体检登记检索
            // Any failure, such as a non-numeric page that makes Convert.ToInt32 throw, lands in
            // the catch. The code then stays 400 and the exception text becomes the message.
            try
            {
                // 检查是否有数据读取权限
                if (BusinessLogic.bLoginCzy.AppCheckOperator(currentOperator, "sj_etbj_jtet_rytj", "browse", ref strCode, ref strMsg))
                {
                    // This only runs when the browse check passes; otherwise the reply carries
                    // whatever code and message AppCheckOperator wrote through its ref arguments.
                    // lb is the exam category placed into the inner join condition below.
                    string lx = requst["lx"];
                    string lb = requst["lb"];
                    String _field = String.Empty;
                    String _table = String.Empty;
                    String _order = String.Empty;
                    String _where = String.Empty;
                    DataSet ds = new DataSet();

                    // The default order is newest exam date first, because JGetDataSet is always
                    // given a sort column and direction.
                    String sortOrder = "desc";//通用loaddata需要排序
                    String sortName = "ettj.tjrq";

                    //记录名
                    string _id = "xse.etid";

                    #region *****页面字段整理*****
                    DataSet dsreslt = new DataSet();

                    if (!string.IsNullOrEmpty(requst["page"]))
                    {
                        _pageCurrent = Convert.ToInt32(requst["page"]);
                    }
                    // sortOrder and sortName are only read when pageSize is also sent. A request
                    // with sortOrder alone keeps the default order.
                    if (!string.IsNullOrEmpty(requst["pageSize"]))
                    {
                        _pageSize = Convert.ToInt32(requst["pageSize"]);
                        // Zero or negative sizes fall back to 1500. A size so large that page
                        // times size exceeds the int range would overflow in the window arithmetic
                        // below.
                        if (_pageSize < 1)
                        {
                            _pageSize = 1500;
                        }
                        if (!string.IsNullOrEmpty(requst["sortOrder"]))
                        {
                            sortOrder = SafeSortOrder(requst["sortOrder"], sortOrder);
                            sortName = SafeSortName(requst["sortName"], sortName);
                        }
                    }

                    if (_pageCurrent > 0)
                    {
                        // Inclusive 1-based row window: page 3 with size 20 gives rows 41 to 60.
                        rowStart = (_pageCurrent - 1) * _pageSize + 1;
                        rowEnd = _pageCurrent * _pageSize;
                    }

                    //根据机构按 本级和下级）
                    _table = @" " + DbHelper._ET + ".dbo.sj_et_xse xse  left join "+ DbHelper._ET + ".dbo.sj_etbj_jbzl jbzl on jbzl.etid=xse.etid and jbzl.zt=0 and xse.zt=0 "
                        + " inner join "+ DbHelper._ET + ".dbo.sj_jtet_kb_ettj ettj on jbzl.etid=ettj.etid and ettj.zt=0  and  ettj.tjlb=''" + SqlEscapePaged(lb) + "''" +
                         @"  left join " + DbHelper._ET + @".dbo.sj_jtet_yey yey on yey.yeyid = ettj.yeyid and yey.zt = 0 and yey.gsd_dqid like ''" + currentOperator.dqid_xq + "%'' inner join " + DbHelper._DM + ".dbo.dm_xtgl_dwdm dwdm on jbzl.dwid = dwdm.dwid and dwdm.zt=0 ";
                    // The source above joins child, basic record, exam and kindergarten rows,
                    // keeps kindergartens whose gsd_dqid starts with the operator's dqid_xq, and
                    // keeps exams of category lb. These fields format dates with SQL Server
                    // convert style 23 (yyyy-mm-dd) and alias sznl as nl.
                    _field = @"ettj.sjid,ettj.etid,convert(varchar,tjrq,23) as tjrq,jbzl.kh,ettj.xm,ettj.xb,convert(varchar,ettj.csrq,23) as csrq,ettj.sznl as nl,
                    ettj.tz,ettj.tz_lcpj1,tz_lcpj2,ettj.tz_lcpj6,ettj.sc,ettj.sc_lcpj1,sc_lcpj2,ettj.sc_lcpj6,
                    ettj.sgtz_lcpj1,sgtz_lcpj2,ettj.sgtz_lcpj6,tgfypj,jbsj,qdsj,CONVERT(varchar,ettj.cjrq,23) as lrrq ";
                    #endregion
                    // The row key xse.etid, the window, the order and the filter from tjcxWhere go
                    // to JGetDataSet together. Each clause of the filter starts with " and", so an
                    // empty filter adds no condition.
                    dsreslt = JImportData.JGetDataSet(_id, _table, _field, rowStart, rowEnd, sortName, sortOrder, tjcxWhere());
                    // Dispose on an in-memory DataSet does not clear its tables, so the
                    // serialization on the next line still sees the rows.
                    dsreslt.Dispose();
                    _json.Append(JString.DataSetToDataGrid(dsreslt));
                    strCode = StatusCode._200;
                    strMsg = "数据获取成功";
                }
            }
            catch (Exception ex)
            {
                // ReplaceAll is applied to the exception text before it goes into the reply, and
                // the code stays 400.
                strMsg = JString.ReplaceAll(ex.Message.ToString());
            }
            #endregion
            return JString.CallBackCode(strCode, strMsg, "data", _json.ToString().TrimEnd(','));
        }
        /// <summary>
        /// Builds the exam filter from optional request fields. Each value is doubled twice by
        /// SqlEscapePaged, and an absent field adds nothing, so a request with none of them returns
        /// an empty string.
        /// </summary>
        private string tjcxWhere()
        {
            StringBuilder _where = new StringBuilder();
            if (!string.IsNullOrEmpty(requst["etid"]))
            {
                _where.Append(" and ettj.etid = ''" + SqlEscapePaged(requst["etid"]) + "''");
            }
            if (!string.IsNullOrEmpty(requst["nf"]))
            {
                _where.Append(" and ettj.nf = ''" + SqlEscapePaged(requst["nf"]) + "''");
            }
            // Only these two exact category names add a tjlb clause here. Any other lb value
            // relies on the join condition in tjjlSearch alone.
            if (requst["lb"]== "入园体检")
            {
                _where.Append(" and ettj.tjlb=''入园体检''");
            }
            else if (requst["lb"] == "在园体检")
            {
                _where.Append(" and ettj.tjlb=''在园体检''");
            }
            if (!string.IsNullOrEmpty(requst["yeyid"]))
            {
                _where.Append(" and ettj.yeyid=''" + SqlEscapePaged(requst["yeyid"]) + "''");
            }
            if (!string.IsNullOrEmpty(requst["xb"]))
            {
                _where.Append(" and ettj.xb= ''" + SqlEscapePaged(requst["xb"]) + "''");
            }
            if (!string.IsNullOrEmpty(requst["kh"]))
            {
                _where.Append(" and jbzl.kh= ''" + SqlEscapePaged(requst["kh"]) + "''");
            }
            if (!string.IsNullOrEmpty(requst["tjrq"]))
            {
                // tjrq holds "begin,end", and either side may be empty. "a," sets only a lower
                // bound, and ",b" sets only an upper bound.
                string _sbegin = requst["tjrq"].Split(',').Length > 0 ? requst["tjrq"].Split(',')[0] : "";
                string _send = requst["tjrq"].Split(',').Length > 1 ? requst["tjrq"].Split(',')[1] : "";
                if (!String.IsNullOrEmpty(_sbegin))
                {
                    // Each bound goes through GMTToLocal, and the begin day is inclusive.
                    _where.Append(" and ettj.tjrq>=''" + JString.GMTToLocal(_sbegin).ToString("yyyy-MM-dd") + "''");
                }
                if (!String.IsNullOrEmpty(_send))
                {
                    // The end day is made inclusive by comparing below the next midnight. An end
                    // day D becomes tjrq < D+1, which keeps times later on D.
                    _where.Append(" and ettj.tjrq<''" + JString.GMTToLocal(_send).AddDays(1).ToString("yyyy-MM-dd") + "''");
                }
            }

            if (!string.IsNullOrEmpty(requst["xm"]))
            {
                // The name filters, including the mother's and father's names below, match the
                // text anywhere in the column through like %...%.
                _where.Append(" and ettj.xm like ''%" + SqlEscapePaged(requst["xm"]) + "%''");
            }
            if (!string.IsNullOrEmpty(requst["mq_xm"]))
            {
                _where.Append(" and xse.mq_xm like ''%" + SqlEscapePaged(requst["mq_xm"]) + "%''");
            }
            if (!string.IsNullOrEmpty(requst["fq_xm"]))
            {
                _where.Append(" and xse.fq_xm like ''%" + SqlEscapePaged(requst["fq_xm"]) + "%''");
            }
            return _where.ToString();
        }
        /// <summary>
        /// 幼儿园列表
        /// </summary>
        /// <returns></returns>
        public String yeyList()
        {
            // Lists live kindergartens (zt=0) in ascending yeyid order, limited to a region prefix
            // and optionally to one year nf.
            try
            {
                String _field = String.Empty;
                String _table = String.Empty;
                String _tabNames = "yeyid";
                DataSet ds = new DataSet();

                String sortOrder = "asc";
                String sortName = "yeyid";

                #region *****页面字段整理*****
                if (!string.IsNullOrEmpty(requst["page"]))
                {
                    _pageCurrent = Convert.ToInt32(requst["page"]);
                }
                if (!string.IsNullOrEmpty(requst["pageSize"]))
                {
                    _pageSize = Convert.ToInt32(requst["pageSize"]);
                    if (_pageSize < 1)
                    {
                        _pageSize = 1500;
                    }
                    if (!string.IsNullOrEmpty(requst["sortOrder"]))
                    {
                        sortOrder = SafeSortOrder(requst["sortOrder"], sortOrder);
                        sortName = SafeSortName(requst["sortName"], sortName);
                    }
                }

                // Same window rule as tjjlSearch: page 2 with size 50 gives rows 51 to 100.
                if (_pageCurrent > 0)
                {
                    rowStart = (_pageCurrent - 1) * _pageSize + 1;
                    rowEnd = _pageCurrent * _pageSize;
                }
                StringBuilder _where = new StringBuilder();
                _where.Append(" and zt=0");
                // The region comes from gsd_dqid through JString.GetDqid when that field is sent;
                // otherwise it comes from the operator's dqid_xq.
                if (!string.IsNullOrEmpty(requst["gsd_dqid"]))
                {
                    string dqid = JString.GetDqid(requst["gsd_dqid"]);
                    // A code ending in "00" has those two digits dropped, so the like prefix also
                    // covers codes beneath it: "123400" becomes like '1234%', while "123456" stays
                    // like '123456%'. A code shorter than two characters makes Substring throw,
                    // and the catch reports it.
                    if (dqid.Substring((dqid.Length - 2), 2) == "00")
                    {
                        _where.Append(" and gsd_dqid like ''" + SqlEscapePaged(dqid.Substring(0, dqid.Length - 2)) + "%''");
                    }
                    else
                    {
                        _where.Append(" and gsd_dqid like ''" + SqlEscapePaged(dqid) + "%''");
                    }
                }
                else
                {
                    //根据机构按 本级和下级）
                    if (currentOperator.dqid_xq.Substring((currentOperator.dqid_xq.Length - 2), 2) == "00")
                    {
                        // Same trimming applied to the operator's own region, giving this level
                        // and the levels beneath it.
                        _where.Append(" and gsd_dqid like ''" + currentOperator.dqid_xq.Substring(0, currentOperator.dqid_xq.Length - 2) + "%''");
                    }
                    else
                    {
                        _where.Append(" and gsd_dqid like ''" + currentOperator.dqid_xq + "%''");
                    }

                }
                if (!string.IsNullOrEmpty(requst["nf"]))
                {
                    _where.Append(" and nf=''" + SqlEscapePaged(requst["nf"]) + "''");
                }
                // Returns all columns of sj_jtet_yey, keyed by yeyid for paging.
                _field = @"*";
                _table = DbHelper._ET + ".dbo.sj_jtet_yey";
                #endregion
                ds = JImportData.JGetDataSet(_tabNames, _table, _field, rowStart, rowEnd, sortName, sortOrder, _where.ToString());
                ds.Dispose();
                _json.Append(JString.DataSetToDataGrid(ds));
                strCode = StatusCode._200;
                strMsg = "数据获取成功";
            }
            catch (Exception ex)
            {
                strMsg = JString.ReplaceAll(ex.Message.ToString());
            }
            return JString.CallBackCode(strCode, strMsg, "data", _json.ToString().TrimEnd(','));
        }
        /// <summary>
        /// 班级类型
        /// </summary>
        /// <returns></returns>
        public String bjlxList()
        {
            // Lists the classes of one kindergarten ordered by bjid, optionally narrowed by year
            // nf and by the kxj value matched against column jj.
            try
            {
                String _field = String.Empty;
                String _table = String.Empty;
                String _tabNames = "bjid";
                DataSet ds = new DataSet();

                String sortOrder = "asc";
                String sortName = "bjid";

                #region *****页面字段整理*****
                if (!string.IsNullOrEmpty(requst["page"]))
                {
                    _pageCurrent = Convert.ToInt32(requst["page"]);
                }
                if (!string.IsNullOrEmpty(requst["pageSize"]))
                {
                    _pageSize = Convert.ToInt32(requst["pageSize"]);
                    if (_pageSize < 1)
                    {
                        _pageSize = 1500;
                    }
                    if (!string.IsNullOrEmpty(requst["sortOrder"]))
                    {
                        sortOrder = SafeSortOrder(requst["sortOrder"], sortOrder);
                        sortName = SafeSortName(requst["sortName"], sortName);
                    }
                }

                if (_pageCurrent > 0)
                {
                    rowStart = (_pageCurrent - 1) * _pageSize + 1;
                    rowEnd = _pageCurrent * _pageSize;
                }
                StringBuilder _where = new StringBuilder();
                // Added even when yeyid is absent. A null value concatenates as empty, so the
                // filter then compares against an empty string.
                _where.Append(" and yeyid = ''" + SqlEscapePaged(requst["yeyid"]) + "''");
                if (!string.IsNullOrEmpty(requst["nf"]))
                {
                    _where.Append(" and nf = ''" + SqlEscapePaged(requst["nf"]) +"''");
                }
                if (!string.IsNullOrEmpty(requst["kxj"]))
                {
                    _where.Append(" and jj = ''" + SqlEscapePaged(requst["kxj"]) + "''");
                }
                _field = @"*";
                _table = DbHelper._ET+".dbo.sj_jtet_bj";
                #endregion
                ds = JImportData.JGetDataSet(_tabNames, _table, _field, rowStart, rowEnd, sortName, sortOrder, _where.ToString());
                ds.Dispose();
                _json.Append(JString.DataSetToDataGrid(ds));
                strCode = StatusCode._200;
                strMsg = "数据获取成功";
            }
            catch (Exception ex)
            {
                strMsg = JString.ReplaceAll(ex.Message.ToString());
            }
            return JString.CallBackCode(strCode, strMsg, "data", _json.ToString().TrimEnd(','));
        }
        /// <summary>
        /// 班级停用/启用
        /// </summary>
        /// <returns></returns>
        public String ToggleClassStatus()
        {
            // Finds the class by the operator's yhid, bjid, nf and jj, and sets its disabled flag.
            // Type "ty" sets ty to true and "qy" sets it to false; both stamp tysj with the
            // current time and clear tyyy. Any other type leaves the loaded values as they are,
            // yet the update is still built and run.
            try
            {
                String _field = String.Empty;
                String _table = String.Empty;
                ArrayList al = new ArrayList();
                DataSet ds = new DataSet();
                sj_jtet_bj model = new DataModels.sj_jtet_bj();
                string bjid = requst["bjid"];
                string nf = requst["nf"];
                string jj = requst["jj"];
                string _type = requst["type"];

                model = BusinessLogic.bSjjtetbj.GetModel(currentOperator.yhid, bjid, nf, jj);

                if (model != null)
                {
                    if (_type == "ty")
                    {
                        model.ty = true;
                        model.tysj = DateTime.Now;
                        model.tyyy = "";
                    }
                    else if (_type == "qy")
                    {
                        model.ty = false;
                        model.tysj = DateTime.Now;
                        model.tyyy = "";
                    }
                }
                // UpdateSql yields one statement, which is put in a list so ExecuteSqlTran can run
                // it.
                al.Add(BusinessLogic.bSjjtetbj.UpdateSql(model));
                // strMsg is still empty unless something earlier set it, so the statement runs and
                // the updated model is returned as JSON.
                if (string.IsNullOrEmpty(strMsg))
                {
                    DbHelper.ExecuteSqlTran(al);
                    strCode = StatusCode._200;
                    strMsg = "数据操作成功";
                    _json.Append(JsonHelper.SerializeObject(model));
                }
            }
            catch (Exception ex)
            {
                strMsg = JString.ReplaceAll(ex.Message.ToString());
            }
            return JString.CallBackCode(strCode, strMsg, "data", _json.ToString().TrimEnd(','));
        }
        /// <summary>
        /// 学籍信息保存
        /// </summary>
        /// <returns></returns>
        public String xjxxSave()
        {
            // Saves one enrolment record. An existing row is reused when xjid is sent and a live
            // row matches the child, class, year, term and jj; otherwise a new record is built.
            // Either way the request fields then overwrite the model, and one insert-or-update
            // statement runs.
            ArrayList al = new ArrayList();
            sj_jtet_xj model = new sj_jtet_xj();
            string xjid = requst["xjid"];
            string etid = requst["etid"];
            string bjid = requst["bjid"];
            string nf = requst["nf"];
            string jj = requst["jj"];
            string xq = requst["xq"];
            // Cleared so that the later IsNullOrEmpty check reflects only this call.
            strMsg = string.Empty;
            bool addFlag = true;
            string _sql = string.Empty;
            try
            {
                if (!string.IsNullOrEmpty(xjid))
                {
                    // The match uses etid, bjid, nf, xq and jj rather than xjid itself. Quotes are
                    // doubled only once because this SQL goes straight to GetSingle, not through
                    // the paging helper.
                    object oj = DbHelper.GetSingle(@"select xjid from " + DbHelper._ET + ".dbo.sj_jtet_xj where zt=0 and etid='" + SqlEscape(etid) + "' and bjid='" + SqlEscape(bjid) + "' and nf='" + SqlEscape(nf) + "' and xq='" + SqlEscape(xq) + "' and jj='" + SqlEscape(jj) + @"'    ");
                    if (oj != null)
                    {
                        // A row was found, so the full model is loaded by the matched id and the
                        // method switches to update mode.
                        model = BusinessLogic.bSjjtetxj.GetModel(currentOperator.yhid, Convert.ToString(oj));
                        addFlag = false;
                    }
                }
                if (addFlag)
                {
                    model = new sj_jtet_xj();
                    // A new record gets its id from GetTableid for the operator's unit. It is
                    // stamped with creator name, creation time, bbh and last_modified, and zt 0,
                    // which the queries treat as live.
                    model.xjid = JImportData.GetTableid(currentOperator.dwid);
                    model.yhid = currentOperator.yhid;
                    model.etid = etid;
                    model.zt = 0;
                    model.cjrq = DateTime.Now;
                    model.cjczyxm = currentOperator.xm;
                    model.bbh = DateTime.Now;
                    model.last_modified = DateTime.Now;
                    model.dwid = currentOperator.dwid;
                }
                else
                {
                    // An existing record keeps its creation fields; only last_modified moves.
                    model.last_modified = DateTime.Now;
                }

                model.xm = requst["xm"];
                model.xb = requst["xb"];
                // Age is the whole years from the csrq birth date (after GMTToLocal) to now,
                // computed by getYears. Convert.ToByte throws for results outside 0 to 255, and a
                // missing or bad csrq also throws; both end in the catch.
                model.nl = Convert.ToByte(BusinessLogic.ChildBasicBusiness.getYears(Convert.ToDateTime(JString.GMTToLocal(requst["csrq"])), DateTime.Now));
                model.bjid = requst["bjid"];
                // The entry dates rysj and rbsj are only set when sent, so an update without them
                // keeps the stored dates.
                if(!string.IsNullOrEmpty(requst["rysj"]))
                {
                    model.rysj = JString.GMTToLocal(requst["rysj"]);
                }
                model.rylx = requst["rylx"];
                if (!string.IsNullOrEmpty(requst["rbsj"]))
                {
                    model.rbsj = JString.GMTToLocal(requst["rbsj"]);
                }
                model.rblx = requst["rblx"];
                model.nf = requst["nf"];
                model.xq = requst["xq"];
                model.jj = requst["jj"];
                model.bjxh = requst["bjxh"];
                model.jhr = requst["jhr"];
                model.jhr_gx = requst["jhr_gx"];
                model.jhr_lxdh = requst["jhr_lxdh"];
                // zc false marks the enrolment as not transferred out; zyzbSave sets this flag to
                // true.
                model.zc = false;
                model.zc = false;

                if (string.IsNullOrEmpty(strMsg))
                {
                    _sql = BusinessLogic.bSjjtetxj.InsertUpdateSqlForValue(model);
                    // ExecuteSql returns the affected row count, and any positive count counts as
                    // success.
                    if (DbHelper.ExecuteSql(_sql) > 0)
                    {
                        strCode = JGeneral.StatusCode._200;
                        strMsg = "数据提交成功!";
                        bjid = model.bjid;
                    }
                    else
                    {
                        strMsg = "数据提交失败！";
                    }
                }
            }
            catch (Exception ex)
            {
                // Carriage returns, tabs and newlines become spaces, so the message stays on one
                // line. It is appended to any message already set.
                strMsg = strMsg + ex.Message.ToString().Replace('\r', ' ').Replace('\t', ' ').Replace('\n', ' ');
            }
            // This method never appends to _json, so the data part is "[]".
            return JString.CallBackCode(strCode, strMsg, "data", "[" + _json.ToString() + "]");
        }
        /// <summary>
        /// 学籍信息删除
        /// </summary>
        /// <returns></returns>
        public String xjxxDelete()
        {
            try
            {
                // 检查是否有删除权限
                if (BusinessLogic.bLoginCzy.AppCheckOperator(currentOperator, "sj_jtet_xj", "delete", ref strCode, ref strMsg))
                {
                    // Clears any message AppCheckOperator may have written, so the later steps see
                    // only this method's outcome.
                    strMsg = String.Empty;
                    string p_a11 = requst["etid"];
                    string p_id = requst["xjid"];
                    string p_lb = requst["lb"];

                    if (!string.IsNullOrEmpty(p_id))
                    {
                        sj_jtet_xj model = BusinessLogic.bSjjtetxj.GetModel(currentOperator.yhid, p_id);
                        if(model != null)
                        {
                            // Only records whose dwid equals the operator's unit may be removed.
                            if (model.dwid != currentOperator.dwid)
                            {
                                strMsg = "非本单位数据不能删除！";
                            }
                            else
                            {
                                ArrayList al = new ArrayList();
                                // Deletion is soft: zt 1 marks the row removed, and the join
                                // conditions in xjxxList and the match in xjxxSave only take zt=0.
                                model.zt =1;
                                al.Add(BusinessLogic.bSjjtetxj.UpdateSql(model));
                                // The list first goes to ExecuteSqlTranVal, which can set strMsg
                                // through its ref argument. Only when that returns true is the
                                // same list run through ExecuteSqlTran and success reported.
                                if (DbHelper.ExecuteSqlTranVal(al, ref strMsg))
                                {
                                    DbHelper.ExecuteSqlTran(al);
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
            // Always returns an empty array as data; the outcome is carried by the code and
            // message.
            return JString.CallBackCode(strCode, strMsg, "data", "[]");
        }
        /// <summary>
        /// 单条数据读取
        /// </summary>
        /// <returns></returns>
        public String xjxxRead()
        {
            try
            {
                // Combines the child record found by etid and the enrolment found by xjid into one
                // JSON object, with enrolment and class fields added on top. A missing child
                // record leaves the object empty before those fields are added. A missing
                // enrolment returns only the child fields.
                string xjid = requst["xjid"];
                string etid = requst["etid"];
                JObject jobj = new JObject();
                DataModels.sj_jtet_xj sjxj = BusinessLogic.bSjjtetxj.GetModel(currentOperator.yhid,xjid);
                DataModels.ChildRecord sjxse = BusinessLogic.ChildInfoBusiness.GetModel(currentOperator.yhid,etid);
                if (sjxse != null)
                {
                    jobj = JObject.Parse(JsonHelper.SerializeObject(sjxse));
                }
                if(sjxj != null)
                {
                    // JObject.Add throws on a property name that already exists, so the guardian
                    // fields from the child record are removed before the enrolment's values are
                    // added. Any other added key that is already present would throw and be
                    // reported by the catch.
                    jobj.Remove("jhr");
                    jobj.Remove("jhr_gx");
                    jobj.Remove("jhr_lxdh");
                    
                    jobj.Add("xjid", sjxj.xjid);
                    jobj.Add("bjid", sjxj.bjid);
                    jobj.Add("bjxh", sjxj.bjxh);
                    jobj.Add("rysj", sjxj.rysj);
                    jobj.Add("rylx", sjxj.rylx);
                    jobj.Add("rbsj", sjxj.rbsj);
                    jobj.Add("rblx", sjxj.rblx);
                    jobj.Add("jhr", sjxj.jhr);
                    jobj.Add("jhr_gx", sjxj.jhr_gx);
                    jobj.Add("jhr_lxdh", sjxj.jhr_lxdh);

                    //幼儿园班级名称
                    sj_jtet_bj bjmodel = BusinessLogic.bSjjtetbj.GetModel(currentOperator.yhid, sjxj.bjid, sjxj.nf, sjxj.jj);
                    // The class is looked up by the enrolment's bjid, nf and jj. The kindergarten
                    // name mc is only added when that kindergarten is found, while lb, bjmc, nf
                    // and jj come from the class itself.
                    if (bjmodel!=null)
                    {
                        sj_jtet_yey yeymodel = BusinessLogic.bSjjtetyey.GetModel(currentOperator.yhid, bjmodel.yeyid);
                        if (yeymodel != null)
                            jobj.Add("mc", yeymodel.mc);
                        jobj.Add("lb", bjmodel.lb);
                        jobj.Add("bjmc", bjmodel.mc);
                        jobj.Add("nf", bjmodel.nf);
                        jobj.Add("jj", bjmodel.jj);
                    }
                }
                if (string.IsNullOrEmpty(strMsg))
                {
                    strCode = StatusCode._200;
                    strMsg = "数据读取成功";
                    // The combined object is serialized as a single JSON object, not an array.
                    _json.Append(JsonHelper.SerializeObject(jobj));
                }
            }
            catch (Exception ex)
            {
                strMsg = JString.ReplaceAll(ex.Message.ToString());
            }
            return JString.CallBackCode(strCode, strMsg, "data", _json.ToString().TrimEnd(','));
        }
        /// <summary>
        /// 学籍列表
        /// </summary>
        /// <returns></returns>
        public String xjxxList()
        {
            // Lists enrolment rows (all xj columns) newest entry date first, optionally for one
            // class. The inner joins keep only rows whose child, basic record with jd=1,
            // enrolment, class and kindergarten are all live, so an enrolment pointing at a
            // removed class does not appear.
            try
            {
                // 检查是否有数据读取权限
                if (BusinessLogic.bLoginCzy.AppCheckOperator(currentOperator, "sj_jtet_xj", "browse", ref strCode, ref strMsg))
                {
                    String _field = String.Empty;
                    String _table = String.Empty;
                    String _order = String.Empty;
                    String _where = String.Empty;
                    DataSet ds = new DataSet();
                    String sortOrder = "desc";//通用loaddata需要排序
                    String sortName = "xj.rysj";
                    String _tabNames = "xj.xjid";

                    #region *****页面字段整理*****
                    DataSet dsreslt = new DataSet();

                    if (!string.IsNullOrEmpty(requst["page"]))
                    {
                        _pageCurrent = Convert.ToInt32(requst["page"]);
                    }
                    if (!string.IsNullOrEmpty(requst["pageSize"]))
                    {
                        _pageSize = Convert.ToInt32(requst["pageSize"]);
                        if (_pageSize < 1)
                        {
                            _pageSize = 1500;
                        }
                        if (!string.IsNullOrEmpty(requst["sortOrder"]))
                        {
                            sortOrder = SafeSortOrder(requst["sortOrder"], sortOrder);
                            sortName = SafeSortName(requst["sortName"], sortName);
                        }
                    }

                    if (_pageCurrent > 0)
                    {
                        rowStart = (_pageCurrent - 1) * _pageSize + 1;
                        rowEnd = _pageCurrent * _pageSize;
                    }
                    StringBuilder _xj_where = new StringBuilder();
                    if (!string.IsNullOrEmpty(requst["bjid"]))
                    {
                        _xj_where.Append(" and xj.bjid = ''" + SqlEscapePaged(requst["bjid"]) + "''");
                    }
                    _field = @"xj.*  ";
                    _table = DbHelper._ET + @".dbo.sj_et_xse xse inner join "+DbHelper._ET+@".dbo.sj_etbj_jbzl jbzl on jbzl.etid=xse.etid and jbzl.zt=0 and xse.zt=0 and jbzl.jd=1  
                    inner join "+DbHelper._ET+ @".dbo.sj_jtet_xj xj on xj.etid=xse.etid and xj.zt=0  
                    inner join "+DbHelper._ET+ @".dbo.sj_jtet_bj bj on bj.bjid=xj.bjid and bj.zt=0  
                    inner join "+DbHelper._ET+ @".dbo.sj_jtet_yey yey on yey.yeyid=bj.yeyid and yey.zt=0  ";
                    #endregion
                    ds = JImportData.JGetDataSet(_tabNames, _table, _field, rowStart, rowEnd, sortName, sortOrder, _xj_where.ToString());
                    ds.Dispose();
                    _json.Append(JString.DataSetToDataGrid(ds));
                    strCode = StatusCode._200;
                    strMsg = "数据获取成功";
                }
            }
            catch (Exception ex)
            {
                strMsg = JString.ReplaceAll(ex.Message.ToString());
            }

            return JString.CallBackCode(strCode, strMsg, "data", _json.ToString().TrimEnd(','));
        }
        /// <summary>
        /// 转园转出班级合并操作
        /// </summary>
        /// <returns></returns>
        public String zyzbSave()
        {
            // Handles transfers by type. "转园" creates an enrolment in a class of another
            // kindergarten and flags the current one. "转出" only flags the current enrolment. The
            // statements are collected in tran_al and run as one list at the end.
            ArrayList al = new ArrayList();
            sj_jtet_xj model = new sj_jtet_xj();
            DataModels.sj_jtet_xj xjmodel = new sj_jtet_xj();
            sj_jtet_bj bjmodel = new sj_jtet_bj();
            string xjid = requst["xjid"];
            string etid = requst["etid"];
            string _type = requst["type"];
            ArrayList tran_al = new ArrayList();
            strMsg = string.Empty;
            try
            {
                //班级转移处理
                model = BusinessLogic.bSjjtetxj.GetModel(currentOperator.yhid, xjid);

                if(_type== "转园")
                {
                    if (model != null)
                    {
                        //1.先确定转园班级的学籍信息
                        object obj= DbHelper.GetSingle("select top 1 bjid from "+DbHelper._ET+@".dbo.sj_jtet_bj where zt=0 and yeyid='" + SqlEscape(requst["zr_yeyid"]) + "' and nf='" + SqlEscape(requst["zr_nf"]) + "' and jj='" + SqlEscape(requst["zr_jj"]) + "' and lb='" + SqlEscape(requst["zr_bjmc"]) + "' and bh='" + SqlEscape(requst["zr_bjbh"]) + "'  ");
                        //转园班级确定转入班级信息
                        if(obj != null)
                        {
                            bjmodel = BusinessLogic.bSjjtetbj.GetModel(currentOperator.yhid, obj.ToString(), requst["zr_nf"], requst["zr_jj"]);
                            // The new enrolment starts from a fresh load of the current record. It
                            // then gets a new xjid from GetTableid, the target class, the current
                            // time for both entry dates, the target year and jj, the class's term
                            // xq, and new creation stamps.
                            xjmodel = BusinessLogic.bSjjtetxj.GetModel(currentOperator.yhid, xjid);
                            xjmodel.xjid = JImportData.GetTableid(currentOperator.dwid);
                            xjmodel.yhid = currentOperator.yhid;
                            xjmodel.etid = etid; ;
                            xjmodel.zt = 0;
                            xjmodel.bjid = obj.ToString();
                            xjmodel.rysj = DateTime.Now;
                            xjmodel.rylx = "转园入园";
                            xjmodel.rbsj = DateTime.Now;
                            xjmodel.rblx = "新生入园";
                            xjmodel.nf = requst["zr_nf"];
                            if (bjmodel != null)
                                xjmodel.xq = bjmodel.xq;
                            xjmodel.jj = requst["zr_jj"];
                            xjmodel.cjrq = DateTime.Now;
                            xjmodel.cjczyxm = currentOperator.xm;
                            xjmodel.bbh = DateTime.Now;
                            xjmodel.last_modified = DateTime.Now;
                            xjmodel.dwid = currentOperator.dwid;

                            // The old enrolment keeps its zt, so it stays live. It is flagged as
                            // transferred out with the operator's name, the time and the reason.
                            model.zc = true;
                            model.zcczyxm = currentOperator.xm;
                            model.zcsj = DateTime.Now;
                            model.zcyy = "转园";

                            // The new record's statement goes first, then the old record's update,
                            // both in the same list.
                            tran_al.Add(BusinessLogic.bSjjtetxj.InsertUpdateSqlForValue(xjmodel));

                            tran_al.Add(BusinessLogic.bSjjtetxj.InsertUpdateSqlForValue(model));
                        }
                        else
                        {
                            strMsg = "未找到对应年份幼儿园班级转园失败";
                        }
                    }
                }

                if (_type == "转出")
                {
                    if (model != null)
                    {
                        // Moving away only flags the current enrolment; no new enrolment is
                        // created.
                        model.zc = true;
                        model.zcczyxm = currentOperator.xm;
                        model.zcsj = DateTime.Now;
                        model.zcyy = "转入外地幼儿园";
                        tran_al.Add(BusinessLogic.bSjjtetxj.InsertUpdateSqlForValue(model));
                    }
                }

                if (_type == "班级合并")
                {
                    if (model != null)
                    {
                        
                    }
                }

                // A refused move leaves strMsg set, so the database is not touched.
                if (string.IsNullOrEmpty(strMsg))
                {
                    // Same two-step run as in xjxxDelete: ExecuteSqlTranVal first, then
                    // ExecuteSqlTran only after it returns true.
                    if (DbHelper.ExecuteSqlTranVal(tran_al, ref strMsg))
                    {
                        DbHelper.ExecuteSqlTran(tran_al);
                        strCode = JGeneral.StatusCode._200;
                        strMsg = "数据提交成功";
                    }
                    else
                    {
                        strMsg = "数据提交失败！";
                    }
                }
            }
            catch (Exception ex)
            {
                // Line breaks and tabs are flattened to spaces and appended after any message
                // already set, as in xjxxSave.
                strMsg = strMsg + ex.Message.ToString().Replace('\r', ' ').Replace('\t', ' ').Replace('\n', ' ');
            }
            return JString.CallBackCode(strCode, strMsg, "data", "[" + _json.ToString() + "]");
        }
    }
}
