/*
 * Serves screening-list and dashboard requests by reading values from the HTTP request, building
 * SQL text from them, running it through the JDBGeneral helpers and turning the result tables into
 * JSON. The constructor sets the status to 400 and resolves the current operator. Each public
 * method then appends its payload to the shared _json buffer, sets strCode and strMsg on success,
 * and returns everything through JGeneral.JString.CallBackCode. Because _json and the paging
 * fields live on the instance, calling two methods on one object would merge both payloads into
 * the second response.
 */
using AppInterFace;
using DataModels;
using Newtonsoft.Json;
using System;
using System.Data;
using System.Text;
using System.Text.RegularExpressions;
using System.Web;

namespace AppEtbj
{
    public partial class sj_etbj_xsesc : XsescInterFace
    {
        /// <summary>
        /// The status starts at 400, so any method that throws or fails its permission check
        /// reports 400 unless it reaches its own success step. A supplied operator object is cast
        /// straight to loginCzy; when it is null, the operator is loaded from the request's czyid
        /// and czy_ksid values.
        /// </summary>
        public sj_etbj_xsesc(HttpRequest res, object _Czy)
        {
            requst = res;
            strCode = JGeneral.StatusCode._400;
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
        /// Doubles every single quote so the value can sit inside one single-quoted SQL literal,
        /// e.g. O'Neil becomes O''Neil; null stays null.
        /// </summary>
        private static string EscapeSql(string value)
        {
            return value == null ? null : value.Replace("'", "''");
        }

        /// <summary>
        /// Quadruples single quotes for values placed in filter text that is itself quoted once
        /// more, e.g. a'b becomes a''''b, which reads as a''b after the first unquoting and as a'b
        /// after the second.
        /// </summary>
        private static string EscapeNestedSql(string value)
        {
            return value == null ? null : value.Replace("'", "''''");
        }

        /// <summary>
        /// Accepts only asc or desc in any letter case; null or any other text returns false, so
        /// the caller keeps its default order.
        /// </summary>
        private static bool IsSortOrder(string value)
        {
            return string.Equals(value, "asc", StringComparison.OrdinalIgnoreCase) || string.Equals(value, "desc", StringComparison.OrdinalIgnoreCase);
        }

        /// <summary>
        /// Allows a bare identifier or one dotted pair such as cxk.sybh; values such as "sybh
        /// desc", "a.b.c" or an empty string fail, so the caller keeps its default column.
        /// </summary>
        private static bool IsSortColumn(string value)
        {
            return !string.IsNullOrEmpty(value) && Regex.IsMatch(value, @"^[A-Za-z_][A-Za-z0-9_]*(\.[A-Za-z_][A-Za-z0-9_]*)?$");
        }

        /// <summary>
        /// Runs the proc_xsesc_swzx procedure with the type, the operator's unit id, both dates and
        /// the operator's person id, then shapes the JSON by type.
        /// </summary>
        public string swzxDataLoad()
        {
            try
            {
                // The type value selects both the procedure's result and the JSON shape built
                // further down.
                string s = requst["type"];
                string empty = currentOperator.dwid;
                string s2 = string.Empty;
                string s3 = string.Empty;
                if (!string.IsNullOrEmpty(requst["rq1"]))
                {
                    s2 = requst["rq1"];
                }
                // The end date is moved one day forward and formatted yyyy-MM-dd; text that
                // Convert.ToDateTime cannot parse throws, and the catch below leaves the status at
                // 400.
                if (!string.IsNullOrEmpty(requst["rq2"]))
                {
                    var d = Convert.ToDateTime(requst["rq2"]);
                    d = d.AddDays(1.0);
                    s3 = d.ToString("yyyy-MM-dd");
                }
                // Arguments are positional in the exec text, so their order must match the
                // procedure's parameter list.
                DataSet dataSet = JDBGeneral.DbHelper.Query(string.Concat(new string[]
                {
                    "exec ",
                    JDBGeneral.DbHelper._FN,
                    ".dbo.proc_xsesc_swzx '",
                    EscapeSql(s),
                    "','",
                    empty,
                    "','",
                    EscapeSql(s2),
                    "','",
                    s3,
                    "','",
                    currentOperator.ryid,
                    "'"
                }));
                dataSet.Dispose();
                var stringBuilder = new StringBuilder();
                // datatatol yields one object of four counts, linechart yields chart arrays,
                // tzxxdata yields two serialized tables, and any other type yields a grid of the
                // first table.
                if (!(s == "datatatol"))
                {
                    if (!(s == "linechart"))
                    {
                        if (!(s == "tzxxdata"))
                        {
                            _json.Append(JGeneral.JString.DataTableToDataGrid(dataSet.Tables[0]));
                        }
                        else
                        {
                            var stringBuilder2 = new StringBuilder();
                            var stringBuilder3 = new StringBuilder();
                            // An empty table is written as [] so the tipsdata and msgdata members
                            // are always valid JSON arrays.
                            if (dataSet.Tables[0].Rows.Count > 0)
                            {
                                stringBuilder2.Append(JGeneral.JsonHelper.SerializeObject(dataSet.Tables[0]));
                            }
                            else
                            {
                                stringBuilder2.Append("[]");
                            }
                            if (dataSet.Tables[1].Rows.Count > 0)
                            {
                                stringBuilder3.Append(JGeneral.JsonHelper.SerializeObject(dataSet.Tables[1]));
                            }
                            else
                            {
                                stringBuilder3.Append("[]");
                            }
                            // Each payload ends with a comma; the TrimEnd in the return statement
                            // removes the last one.
                            _json.AppendFormat("{{\"tipsdata\":{0},\"msgdata\":{1}}},", new object[]
                            {
                                stringBuilder2.ToString().TrimEnd(new char[]{ ',' }),
                                stringBuilder3.ToString().TrimEnd(new char[]{ ',' })
                            });
                        }
                    }
                    else
                    {
                        var num = 0;
                        var num2 = 0;
                        var num3 = 0;
                        var num4 = 0;
                        var stringBuilder4 = new StringBuilder();
                        var stringBuilder5 = new StringBuilder();
                        var stringBuilder6 = new StringBuilder();
                        // Each row adds four series entries sharing one month label, built from yf
                        // plus a suffix, so three rows give twelve entries; only the first entry
                        // of each row carries a stroke colour.
                        foreach (DataRow dataRow in dataSet.Tables[0].Rows)
                        {
                            stringBuilder.AppendFormat("{{\"month\":\"{0}\",\"name\":\"{1}\",\"value\":{2},\"stroke\":\"{3}\"}},", new object[]
                            {
                                dataRow["yf"].ToString() + "月",
                                "血卡采集数",
                                dataRow["xkcjs"],
                                "#ff223c"
                            });
                            stringBuilder.AppendFormat("{{\"month\":\"{0}\",\"name\":\"{1}\",\"value\":{2}}},", dataRow["yf"].ToString() + "月", "可疑阳性儿数", dataRow["kyyxes"]);
                            stringBuilder.AppendFormat("{{\"month\":\"{0}\",\"name\":\"{1}\",\"value\":{2}}},", dataRow["yf"].ToString() + "月", "阳性儿数", dataRow["yxes"]);
                            stringBuilder.AppendFormat("{{\"month\":\"{0}\",\"name\":\"{1}\",\"value\":{2}}},", dataRow["yf"].ToString() + "月", "随访人次", dataRow["sfrc"]);
                            num += Convert.ToInt32(dataRow["xkcjs"]);
                            num2 += Convert.ToInt32(dataRow["kyyxes"]);
                            num3 += Convert.ToInt32(dataRow["yxes"]);
                            num4 += Convert.ToInt32(dataRow["sfrc"]);
                        }
                        // The line entries are comma-terminated, so the last comma is trimmed
                        // before the brackets are added.
                        _json.AppendFormat("{{\"linedata\":{0},\"pieone\":{1},\"pietwo\":{2},\"piethree\":{3}}},", new object[]
                        {
                            "[" + stringBuilder.ToString().TrimEnd(new char[]{ ',' }) + "]",
                            "[" + stringBuilder4.ToString().TrimEnd(new char[]{ ',' }) + "]",
                            "[" + stringBuilder5.ToString().TrimEnd(new char[]{ ',' }) + "]",
                            "[" + stringBuilder6.ToString().TrimEnd(new char[]{ ',' }) + "]"
                        });
                    }
                }
                else
                {
                    // Only the first row is read; with no rows, each count is written as "0" so
                    // the object keeps the same four members.
                    if (dataSet.Tables[0].Rows.Count > 0)
                    {
                        stringBuilder.Append(JGeneral.JString.ModelToJson("dcxks", dataSet.Tables[0].Rows[0]["dcxks"].ToString(), ""));
                        stringBuilder.Append(JGeneral.JString.ModelToJson("xkbhs", dataSet.Tables[0].Rows[0]["xkbhs"].ToString(), ""));
                        stringBuilder.Append(JGeneral.JString.ModelToJson("dfcs", dataSet.Tables[0].Rows[0]["dfcs"].ToString(), ""));
                        stringBuilder.Append(JGeneral.JString.ModelToJson("dsfs", dataSet.Tables[0].Rows[0]["dsfs"].ToString(), ""));
                    }
                    else
                    {
                        stringBuilder.Append(JGeneral.JString.ModelToJson("dcxks", "0", ""));
                        stringBuilder.Append(JGeneral.JString.ModelToJson("xkbhs", "0", ""));
                        stringBuilder.Append(JGeneral.JString.ModelToJson("dfcs", "0", ""));
                        stringBuilder.Append(JGeneral.JString.ModelToJson("dsfs", "0", ""));
                    }
                    // The trailing comma is trimmed from the joined pieces before they are wrapped
                    // in braces.
                    _json.Append("{" + stringBuilder.ToString().TrimEnd(new char[]{ ',' }) + "},");
                }
                // Success is recorded only after every step above has finished without throwing.
                strCode = JGeneral.StatusCode._200;
                strMsg = "数据获取成功";
            }
            catch (Exception ex)
            {
                // The exception text is passed through ReplaceAll into the message while the
                // status keeps its earlier value.
                strMsg = JGeneral.JString.ReplaceAll(ex.Message.ToString());
            }
            return JGeneral.JString.CallBackCode(strCode, strMsg, "data", _json.ToString().TrimEnd(new char[]{ ',' }));
        }

        /// <summary>
        /// Lists children for one of two views chosen by lx, after checking browse rights on
        /// sj_xsesc_cxk; strCode and strMsg are passed by reference so the check can set its own
        /// result.
        /// </summary>
        public string cxkListSearch()
        {
            try
            {
                if (BusinessLogic.bLoginCzy.AppCheckOperator(currentOperator, "sj_xsesc_cxk", "browse", ref strCode, ref strMsg))
                {
                    var s = requst["lx"];
                    var text = string.Empty;
                    var text2 = string.Empty;
                    var sortOrder = "asc";
                    var sortName = "sybh";
                    var sortName2 = "etid";
                    var pDataSet = new DataSet{};
                    // A non-numeric page value throws in Convert.ToInt32 and ends in the catch.
                    if (!string.IsNullOrEmpty(requst["page"]))
                    {
                        _pageCurrent = Convert.ToInt32(requst["page"]);
                    }
                    // A size below 1 falls back to 1500. Sort values are read only when pageSize
                    // is present, and sortName is checked only when sortOrder is non-empty;
                    // invalid values are ignored.
                    if (!string.IsNullOrEmpty(requst["pageSize"]))
                    {
                        _pageSize = Convert.ToInt32(requst["pageSize"]);
                        if (_pageSize < 1)
                        {
                            _pageSize = 1500;
                        }
                        if (!string.IsNullOrEmpty(requst["sortOrder"]))
                        {
                            if (IsSortOrder(requst["sortOrder"]))
                            {
                                sortOrder = requst["sortOrder"];
                            }
                            if (IsSortColumn(requst["sortName"]))
                            {
                                sortName = requst["sortName"];
                            }
                        }
                    }
                    // With no page or pageSize, the defaults of page 1 and size 100000 give rows 1
                    // to 100000; page 3 with size 20 gives rows 41 to 60. A page of 0 or less
                    // keeps rowStart 1 and rowEnd 20.
                    if (_pageCurrent > 0)
                    {
                        rowStart = (_pageCurrent - 1) * _pageSize + 1;
                        rowEnd = _pageCurrent * _pageSize;
                    }
                    var stringBuilder = new StringBuilder();
                    if (s == "ycxet")
                    {
                        // This derived table numbers each child's records newest cxsj first, and
                        // the later filter cxk.rowid=1 keeps only the latest record per etid.
                        text2 = " (select row_number() over (PARTITION by etid order by cxsj desc) as rowid,* from " + JDBGeneral.DbHelper._FN + ".dbo.sj_xsesc_cxk  where zt=0 ) as cxk ";
                        text = "  row_number() over(order by sybh asc) as xh,cxk.etid,cxk.xm,cxk.xb,cxk.csrq as csrq,cxk.csyz,cxk.cstz as cstz,  cxk.xklx  as cxzt, ";
                        // Quotes in these fragments are doubled, the same nesting level that
                        // EscapeNestedSql produces for user values.
                        text += "case when cxk.kyyx=1 then ''可疑阳性儿'' when cxk.qzyx=1 then ''确诊阳性儿''   else '''' end as jbqk  ";
                        // Both known views overwrite any sort the client sent; other lx values
                        // keep the client sort but leave the table and column text empty.
                        sortOrder = "asc";
                        sortName = "cxk.sybh";
                        sortName2 = "cxk.etid";
                    }
                    else if (s == "dcxet")
                    {
                        text2 = " " + JDBGeneral.DbHelper._FN + ".dbo.sj_ycf_ck_xsedj xsedj ";
                        text = "  row_number() over(order by cssj desc) as xh,xsedj.etid,xsedj.xm,xsedj.xb,xsedj.cssj as csrq,xsedj.csyz,xsedj.tz as cstz, ''待采血'' as cxzt ";
                        sortOrder = "desc";
                        sortName = "xsedj.cssj";
                        sortName2 = "xsedj.etid";
                    }
                    // Every filter fragment starts with " and ", so the pieces can be joined in
                    // any order after a base condition.
                    if (s == "dcxet")
                    {
                        if (!string.IsNullOrEmpty(requst["xm"]))
                        {
                            stringBuilder.Append(" and xsedj.xm like ''%" + EscapeNestedSql(requst["xm"]) + "%''");
                        }
                        // Children who already have an active (zt=0) record in sj_xsesc_cxk are
                        // left out of the waiting list.
                        stringBuilder.Append(" and xsedj.etid not in( select  etid  from " + JDBGeneral.DbHelper._FN + ".dbo.sj_xsesc_cxk  where  zt=0) ");
                        stringBuilder.Append(" and xsedj.zt=0 ");
                    }
                    else if (s == "ycxet")
                    {
                        // Style 120 cut to ten characters gives yyyy-mm-dd text, which sorts like
                        // a date, so only records with cxsj on today or later remain.
                        stringBuilder.Append(" and CONVERT(varchar(10),cxsj,120)>=CONVERT(varchar(10),getdate(),120) ");
                        if (!string.IsNullOrEmpty(requst["xm"]))
                        {
                            stringBuilder.Append(" and cxk.xm like ''%" + EscapeNestedSql(requst["xm"]) + "%'' ");
                        }
                        // Keeps the latest record per child and drops xklx values that contain
                        // either quoted text.
                        stringBuilder.Append(" and cxk.rowid=1 and xklx not like''%延期%'' and xklx not like ''%拒绝%''  ");
                        // Records whose xkid appears in vw_sj_xsesc_syxk with a matching shzt are
                        // excluded.
                        stringBuilder.Append(" and cxk.xkid not in ( select  xkid  from " + JDBGeneral.DbHelper._FN + ".dbo.vw_sj_xsesc_syxk  where shzt like ''%已审核%'')  ");
                    }
                    // Passes the key column, source, select list, row window, sort and filter text
                    // to the shared paging query.
                    pDataSet = JDBGeneral.JImportData.JGetDataSet(sortName2, text2, text, rowStart, rowEnd, sortName, sortOrder, stringBuilder.ToString());
                    pDataSet.Dispose();
                    _json.Append(JGeneral.JString.DataSetToDataGrid(pDataSet));
                    strCode = JGeneral.StatusCode._200;
                    strMsg = "数据获取成功";
                }
            }
            catch (Exception ex)
            {
                strMsg = JGeneral.JString.ReplaceAll(ex.Message.ToString());
            }
            return JGeneral.JString.CallBackCode(strCode, strMsg, "data", _json.ToString().TrimEnd(new char[]{ ',' }));
        }

        /// <summary>
        /// Lists all active records of one child, given by etid, using the same permission check
        /// and paging rules as cxkListSearch.
        /// </summary>
        public string cxjlListSearch()
        {
            try
            {
                if (BusinessLogic.bLoginCzy.AppCheckOperator(currentOperator, "sj_xsesc_cxk", "browse", ref strCode, ref strMsg))
                {
                    var s = requst["etid"];
                    var text = string.Empty;
                    var text2 = string.Empty;
                    var sortOrder = "asc";
                    // The sort default here is the unqualified sybh; it changes only when the
                    // client sends a valid sortOrder and sortName with pageSize.
                    var sortName = "sybh";
                    var sortName2 = "etid";
                    var pDataSet = new DataSet{};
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
                            if (IsSortOrder(requst["sortOrder"]))
                            {
                                sortOrder = requst["sortOrder"];
                            }
                            if (IsSortColumn(requst["sortName"]))
                            {
                                sortName = requst["sortName"];
                            }
                        }
                    }
                    if (_pageCurrent > 0)
                    {
                        rowStart = (_pageCurrent - 1) * _pageSize + 1;
                        rowEnd = _pageCurrent * _pageSize;
                    }
                    var stringBuilder = new StringBuilder();
                    stringBuilder.Append(" and cxk.zt=0 ");
                    // The child id goes inside doubled quotes, so it is escaped to the nested
                    // level.
                    stringBuilder.Append(" and cxk.etid=''" + EscapeNestedSql(s) + "'' ");
                    text2 = "    " + JDBGeneral.DbHelper._FN + ".dbo.sj_xsesc_cxk cxk";
                    // Style 23 converts cxsj and csrq to yyyy-mm-dd text before they reach the
                    // grid.
                    text = "  row_number() over(order by cxsj desc) as xh,cxk.etid,cxk.xm,cxk.xb,convert(varchar,cxsj,23) as cxsj, convert(varchar,csrq,23) as csrq, cxk.xklx  as cxzt,cxk.cstz,cxk.csyz as csyz, cxk.xkid  as xkid, ";
                    text += "case when cxk.kyyx=1 then ''可疑阳性儿'' when cxk.qzyx=1 then ''确诊阳性儿''   else '''' end as jbqk,cxk.cxdwid,cxk.cxdwmc,cxk.cxysid,cxk.cxys  ";
                    sortName2 = "cxk.etid";
                    pDataSet = JDBGeneral.JImportData.JGetDataSet(sortName2, text2, text, rowStart, rowEnd, sortName, sortOrder, stringBuilder.ToString());
                    pDataSet.Dispose();
                    _json.Append(JGeneral.JString.DataSetToDataGrid(pDataSet));
                    strCode = JGeneral.StatusCode._200;
                    strMsg = "数据获取成功";
                }
            }
            catch (Exception ex)
            {
                strMsg = JGeneral.JString.ReplaceAll(ex.Message.ToString());
            }
            return JGeneral.JString.CallBackCode(strCode, strMsg, "data", _json.ToString().TrimEnd(new char[]{ ',' }));
        }

        /// <summary>
        /// Loads default form values for one child by joining the birth record, the newborn record
        /// and the mother's personal record on ckid and grid, using active rows only.
        /// </summary>
        public string etJbzlInit()
        {
            try
            {
                var s = requst["etid"];
                var jobject = new Newtonsoft.Json.Linq.JObject{};
                // top 1 keeps a single row when the joins match more than one; the etid is escaped
                // to a single quote level because it sits in a literal quoted once.
                DataSet dataSet = JDBGeneral.DbHelper.Query("select top 1 grxx.xm as mq_xm,xsedj.xm as etxm,xsedj.cssj,xsedj.xb,grxx.jtzz_dqfhmc,tz,jtzz_arrdqid,jtzz_dqid,jtzz_mx  from " + JDBGeneral.DbHelper._FN + ".dbo.sj_ycf_ck_fmdj fmdj  inner join " + JDBGeneral.DbHelper._FN + ".dbo.sj_ycf_ck_xsedj xsedj on xsedj.ckid=fmdj.ckid  inner join " + JDBGeneral.DbHelper._FN + ".dbo.sj_fybj_grxx grxx on grxx.grid = fmdj.grid where fmdj.zt=0 and xsedj.zt=0 and grxx.zt=0 and xsedj.etid='" + EscapeSql(s) + "'");
                dataSet.Dispose();
                // Columns are renamed for the form, e.g. etxm to xm, cssj to csrq and tz to cstz;
                // when no row matches, no fields are added and the object stays empty.
                if (dataSet.Tables[0].Rows.Count > 0)
                {
                    jobject.Add("xm", dataSet.Tables[0].Rows[0]["etxm"].ToString());
                    jobject.Add("mq_xm", dataSet.Tables[0].Rows[0]["mq_xm"].ToString());
                    jobject.Add("csrq", dataSet.Tables[0].Rows[0]["cssj"].ToString());
                    jobject.Add("xb", dataSet.Tables[0].Rows[0]["xb"].ToString());
                    jobject.Add("cstz", dataSet.Tables[0].Rows[0]["tz"].ToString());
                    jobject.Add("jtzz_dqfhmc", dataSet.Tables[0].Rows[0]["jtzz_dqfhmc"].ToString());
                    jobject.Add("jtzz_arrdqid", dataSet.Tables[0].Rows[0]["jtzz_arrdqid"].ToString());
                    jobject.Add("jtzz_dqid", dataSet.Tables[0].Rows[0]["jtzz_dqid"].ToString());
                    jobject.Add("jtzz_mx", dataSet.Tables[0].Rows[0]["jtzz_mx"].ToString());
                    // The operator's person id and unit id and the current time fill the recorder,
                    // date and unit fields of the form.
                    jobject.Add("yqcx_djrid", currentOperator.ryid);
                    jobject.Add("jjcx_djrid", currentOperator.ryid);
                    jobject.Add("jjcx_djrq", DateTime.Now);
                    jobject.Add("yqcx_djrq", DateTime.Now);
                    jobject.Add("yqcx_yyrq", DateTime.Now);
                    jobject.Add("yqcx_yydwid", currentOperator.dwid);
                }
                if (string.IsNullOrEmpty(strMsg))
                {
                    strCode = JGeneral.StatusCode._200;
                    strMsg = "数据读取成功";
                    // An empty JObject serializes as {}, so a child with no match still gets a 200
                    // response with an empty object.
                    _json.Append(JGeneral.JsonHelper.SerializeObject(jobject));
                }
            }
            catch (Exception ex)
            {
                strMsg = JGeneral.JString.ReplaceAll(ex.Message.ToString());
            }
            return JGeneral.JString.CallBackCode(strCode, strMsg, "data", _json.ToString().TrimEnd(new char[]{ ',' }));
        }

        /// <summary>
        /// Set once in the constructor and read by every method for ids and permission checks.
        /// </summary>
        private loginCzy currentOperator;

        private HttpRequest requst;

        /// <summary>
        /// Holds the status returned in the envelope; the constructor sets it to 400 and each
        /// method sets 200 on success.
        /// </summary>
        private string strCode = string.Empty;

        private string strMsg = string.Empty;

        /// <summary>
        /// Every method appends its payload here, ending with a comma; the trailing comma is
        /// trimmed when the response is built.
        /// </summary>
        private StringBuilder _json = new StringBuilder();

        /// <summary>
        /// The page number; together with _pageSize it sets rowStart and rowEnd whenever it is
        /// above zero.
        /// </summary>
        private int _pageCurrent = 1;

        /// <summary>
        /// The large default returns effectively all rows when the client sends no pageSize.
        /// </summary>
        private int _pageSize = 100000;

        /// <summary>
        /// Default row window, used only when the page number is zero or negative.
        /// </summary>
        private int rowStart = 1;

        private int rowEnd = 20;

        private int userLevel = 4;
    }
}
