/*
 * Serves two paged, filtered record queries for a child-health handler. Each method checks the
 * current operator's browse permission on one table, turns request parameters into an SQL where
 * clause, and fetches one page of joined rows. Both read request values from requst and write
 * paging state into the shared fields _pageCurrent, _pageSize, rowStart and rowEnd. They collect
 * their output in _json, strCode and strMsg, then return it through JString.CallBackCode. When the
 * permission check passes, the where clause always ends up restricted to xse rows with zt=0 and
 * the operator's yhid, and the requested sort direction passes through SafeSortOrder.
 */
using DataModels;
using JDBGeneral;
using JGeneral;
using System;
using BusinessLogic;
using System.Text;
using System.Data;
using System.Web;
using Newtonsoft.Json;
using System.Linq;

namespace AppEtbj
{
    public partial class ChildHealthHandler
    {
        /// <summary>
        /// 知情同意书记录查询
        /// </summary>
        /// <returns></returns>
        public string QueryZqsRecords()
        {
            // Everything below runs inside one try, so a failure still returns a CallBackCode
            // response instead of throwing to the caller. Examples are a non-numeric page value in
            // Convert.ToInt32 or an operator dqid shorter than six characters in Substring.
            try
            {
                // A query is built only when the operator holds browse rights on sj_et_xxb_zqs.
                // Otherwise strCode and strMsg keep whatever AppCheckOperator wrote through its
                // ref parameters, and the method returns that with the current _json.
                if (bLoginCzy.AppCheckOperator(currentOperator, "sj_et_xxb_zqs", "browse", ref strCode, ref strMsg))
                {
                    string strFields = string.Empty;
                    string strFrom = string.Empty;
                    // These are the defaults when the request gives no valid sort: newest qzrq
                    // first. keyFieldName is handed to JGetDataSet together with the row window.
                    string strSortOrder = "desc";
                    string strSortName = "zqs.qzrq";
                    string keyFieldName = "zqs.sjid";
                    DataSet ds = new DataSet();
                    StringBuilder strWhere = new StringBuilder();
                    // page and pageSize update shared class fields, so an absent value leaves the
                    // value the instance already holds in place.
                    if (!string.IsNullOrEmpty(requst["page"]))
                    {
                        _pageCurrent = Convert.ToInt32(requst["page"]);
                    }
                    if (!string.IsNullOrEmpty(requst["pageSize"]))
                    {
                        _pageSize = Convert.ToInt32(requst["pageSize"]);
                        // A zero or negative page size is replaced by 1500 rows instead of
                        // producing an empty or inverted window.
                        if (_pageSize < 1) _pageSize = 1500;
                        // Sort settings are read only when pageSize is also present. A request
                        // that sends sortOrder without pageSize keeps the qzrq desc default.
                        if (!string.IsNullOrEmpty(requst["sortOrder"]))
                        {
                            // SafeSortOrder passes the request value through only if it is asc or
                            // desc in any letter case; anything else falls back to desc. The sort
                            // name goes through SafeSortName in the same step.
                            strSortOrder = SafeSortOrder(requst["sortOrder"], strSortOrder);
                            strSortName = SafeSortName(requst["sortName"], strSortName);
                        }
                    }
                    // Converts the 1-based page into an inclusive row window: page 3 with pageSize
                    // 20 gives rowStart 41 and rowEnd 60. With page 0 or below, rowStart and
                    // rowEnd keep their earlier values.
                    if (_pageCurrent > 0)
                    {
                        rowStart = ((_pageCurrent - 1) * _pageSize) + 1;
                        rowEnd = _pageCurrent * _pageSize;
                    }
                    // qzrq carries a comma-separated range of start and end, and either side may
                    // be empty. A value starting with a comma sets only an upper bound, and a
                    // value without a comma sets only a lower bound.
                    if (!string.IsNullOrEmpty(requst["qzrq"]))
                    {
                        string ksrq = requst["qzrq"].Split(',').Length > 0 ? requst["qzrq"].Split(',')[0] : "";
                        string jsrq = requst["qzrq"].Split(',').Length > 1 ? requst["qzrq"].Split(',')[1] : "";
                        // Each bound is converted with GMTToLocal and reduced to a yyyy-MM-dd date
                        // string before it is placed in the clause.
                        if (!string.IsNullOrEmpty(ksrq)) strWhere.Append(" and zqs.qzrq>='" + JString.GMTToLocal(ksrq).ToString("yyyy-MM-dd") + "'");
                        if (!string.IsNullOrEmpty(jsrq))
                        {
                            DateTime dtime = JString.GMTToLocal(jsrq);
                            // The end date is moved forward one day and compared with <. Every
                            // time on the chosen end day is still included, while the next day is
                            // not.
                            dtime = dtime.AddDays(1);
                            strWhere.Append(" and zqs.qzrq<'" + dtime.ToString("yyyy-MM-dd") + "'");
                        }
                    }
                    // Birth-date range on the xse side, parsed the same way as qzrq, with an
                    // inclusive end day.
                    if (!string.IsNullOrEmpty(requst["csrq"]))
                    {
                        string ksrq = requst["csrq"].Split(',').Length > 0 ? requst["csrq"].Split(',')[0] : "";
                        string jsrq = requst["csrq"].Split(',').Length > 1 ? requst["csrq"].Split(',')[1] : "";
                        if (!string.IsNullOrEmpty(ksrq)) strWhere.Append(" and xse.csrq>='" + JString.GMTToLocal(ksrq).ToString("yyyy-MM-dd") + "'");
                        if (!string.IsNullOrEmpty(jsrq))
                        {
                            DateTime dtime = JString.GMTToLocal(jsrq);
                            dtime = dtime.AddDays(1);
                            strWhere.Append(" and xse.csrq<'" + dtime.ToString("yyyy-MM-dd") + "'");
                        }
                    }
                    // Exact-match text filters. Each one is applied only when its parameter is
                    // non-empty, and the value passes through SqlLiteral before being quoted.
                    if (!string.IsNullOrEmpty(requst["xm"]))
                    {
                        strWhere.Append(" and xse.xm='" + SqlLiteral(requst["xm"]) + "'");
                    }
                    if (!string.IsNullOrEmpty(requst["xb"]))
                    {
                        strWhere.Append(" and xse.xb='" + SqlLiteral(requst["xb"]) + "'");
                    }
                    if (!string.IsNullOrEmpty(requst["fq_xm"]))
                    {
                        strWhere.Append(" and xse.fq_xm='" + SqlLiteral(requst["fq_xm"]) + "'");
                    }
                    if (!string.IsNullOrEmpty(requst["mq_xm"]))
                    {
                        strWhere.Append(" and xse.mq_xm='" + SqlLiteral(requst["mq_xm"]) + "'");
                    }
                    if (!string.IsNullOrEmpty(requst["fmfs"]))
                    {
                        strWhere.Append(" and xse.fmfs='" + SqlLiteral(requst["fmfs"]) + "'");
                    }
                    if (!string.IsNullOrEmpty(requst["gzr"]))
                    {
                        strWhere.Append(" and zqs.gzr='" + SqlLiteral(requst["gzr"]) + "'");
                    }
                    if (!string.IsNullOrEmpty(requst["jhrqm"]))
                    {
                        strWhere.Append(" and zqs.jhrqm='" + SqlLiteral(requst["jhrqm"]) + "'");
                    }   
                    if (!string.IsNullOrEmpty(requst["sfty"]))
                    {
                        // The value 不限 adds no clause, so it leaves sfty unrestricted.
                        if (requst["sfty"] != "不限") strWhere.Append(" and zqs.sfty='" + SqlLiteral(requst["sfty"]) + "'");
                    }
                    // hklb chooses a filter on xse.hkdz_dqid built from the first 2, 4 and 6
                    // characters of the operator's own dqid. For an operator dqid starting 123456,
                    // 县外 keeps codes starting 12 but not 123456. A missing or unknown hklb adds
                    // nothing.
                    switch (requst["hklb"])
                    {
                        case "县内":
                            strWhere.Append(" and xse.hkdz_dqid like '" + currentOperator.dqid.Substring(0, 6) + "%'");
                            break;
                        case "县外":
                            // Keeps codes inside the operator's 2-character prefix but outside the
                            // 6-character one.
                            strWhere.Append(" and (xse.hkdz_dqid like '" + currentOperator.dqid.Substring(0, 2) + "%' and xse.hkdz_dqid not like '" + currentOperator.dqid.Substring(0, 6) + "%') ");
                            break;
                        case "市内":
                            // The 2-character test is implied by the 4-character one, so this
                            // keeps codes sharing the operator's first four characters.
                            strWhere.Append(" and (xse.hkdz_dqid like '" + currentOperator.dqid.Substring(0, 2) + "%' and xse.hkdz_dqid  like '" + currentOperator.dqid.Substring(0, 4) + "%') ");
                            break;
                        case "市外":
                            // Keeps codes inside the 2-character prefix but outside the
                            // 4-character one, the same condition the 省内市外 case builds below.
                            strWhere.Append(" and (xse.hkdz_dqid like '" + currentOperator.dqid.Substring(0, 2) + "%' and xse.hkdz_dqid not like '" + currentOperator.dqid.Substring(0, 4) + "%') ");
                            break;
                        case "省外":
                            // Excludes every code that shares the operator's 2-character prefix.
                            strWhere.Append(" and xse.hkdz_dqid not like '" + currentOperator.dqid.Substring(0, 2) + "%'");
                            break;
                        case "市内县外":
                            // Keeps codes inside the 4-character prefix but outside the
                            // 6-character one.
                            strWhere.Append(" and (xse.hkdz_dqid like '" + currentOperator.dqid.Substring(0, 2) + "%' and xse.hkdz_dqid  like '" + currentOperator.dqid.Substring(0, 4) + "%' and xse.hkdz_dqid not  like '" + currentOperator.dqid.Substring(0, 6) + "%') ");
                            break;
                        case "省内县外":
                            // Builds the same condition as the 县外 case.
                            strWhere.Append(" and (xse.hkdz_dqid like '" + currentOperator.dqid.Substring(0, 2) + "%' and  xse.hkdz_dqid not like '" + currentOperator.dqid.Substring(0, 6) + "%')");
                            break;
                        case "省内市外":
                            // This class accepts any code in the same 2-character area outside the
                            // operator's 4-character area.
                            strWhere.Append(" and (xse.hkdz_dqid like '" + currentOperator.dqid.Substring(0, 2) + "%' and xse.hkdz_dqid not like '" + currentOperator.dqid.Substring(0, 4) + "%')");
                            break;
                    }

                    // dqid is normalised by ShorDqid and passed through SqlLiteral before any dqlx
                    // branch uses it as a LIKE prefix.
                    string dqid = SqlLiteral(JString.ShorDqid(requst["dqid"]));
                    string dqlx = requst["dqlx"];
                    // This is appended on every request that reaches this point, whatever other
                    // filters were given, so only xse rows with zt=0 and the operator's yhid can
                    // be returned.
                    strWhere.Append(" and  xse.zt=0  and xse.yhid='" + currentOperator.yhid + "' ");
                    // dqlx chooses which area column the dqid prefix is matched against. A missing
                    // or unrecognised dqlx adds no area filter, even when dqid is set.
                    switch (dqlx)
                    {
                        case "hkdz":
                            strWhere.Append(" and xse.hkdz_dqid like '" + dqid + "%'");
                            break;
                        case "jtzz":
                            strWhere.Append(" and xse.jtzz_dqid like '" + dqid + "%'");
                            break;
                        case "gsd":
                            strWhere.Append(" and xse.gsd_dqid like '" + dqid + "%'");
                            break;
                        case "mq_hkdz":
                            // Matches children whose sj_et_xse_jbqk row with zt=0 has mq_hkdz_dqid
                            // under the prefix. It uses an IN subquery on etid rather than a join,
                            // so several matching jbqk rows do not repeat a child.
                            strWhere.Append(" and xse.etid in (select etid from " + DbHelper._ET + ".dbo.sj_et_xse_jbqk where zt=0 and mq_hkdz_dqid like '" + dqid + "%')");
                            break;
                        case "or":
                            // or accepts a match on either address column, while the and case
                            // below requires both.
                            strWhere.Append(" and (  xse.jtzz_dqid like '" + dqid + "%' or xse.hkdz_dqid like '" + dqid + "%')");
                            break;
                        case "and":
                            strWhere.Append(" and ( xse.jtzz_dqid like '" + dqid + "%' and xse.hkdz_dqid like '" + dqid + "%')");
                            break;
                    }
                    // The unit filter is grouped in parentheses, so with both jddwid and gsdwid a
                    // row matches on either unit. gsdwid alone has no effect, because it is only
                    // read inside this branch.
                    if (!string.IsNullOrEmpty(requst["jddwid"]))
                    {
                        strWhere.Append(" and ( jbzl.jddwid = '" + SqlLiteral(requst["jddwid"]) + "'");
                        if (!string.IsNullOrEmpty(requst["gsdwid"]))
                        {
                            strWhere.Append(" or  xse.gsdwid = '" + SqlLiteral(requst["gsdwid"]) + "'");
                        }
                        strWhere.Append(")");
                    }
                    // Area codes use the same grouping: gsd_dqid is an exact match, ORed with
                    // hkdz_dqid when that is also given. hkdz_dqid without gsd_dqid adds nothing.
                    if (!string.IsNullOrEmpty(requst["gsd_dqid"]))
                    {
                        strWhere.Append(" and ( xse.gsd_dqid = '" + SqlLiteral(requst["gsd_dqid"]) + "'");
                        if (!string.IsNullOrEmpty(requst["hkdz_dqid"]))
                        {
                            strWhere.Append(" or  xse.hkdz_dqid = '" + SqlLiteral(requst["hkdz_dqid"]) + "'");
                        }
                        strWhere.Append(")");
                    }
                    // The inner joins keep only children that have both a zqs row and a jbzl row
                    // with zt=0. The jbzl alias is needed by the jddwid filter above.
                    strFrom = " " + DbHelper._ET + ".dbo.sj_et_xse xse    inner join " + DbHelper._ET + ".dbo.sj_et_xxb_zqs zqs  on xse.etid=zqs.etid and zqs.zt=0 inner join " + DbHelper._ET + ".dbo.sj_et_xxb_jbzl jbzl  on jbzl.etid=zqs.etid and jbzl.zt=0";
                    strFields = "xse.xm ,xse.xb,xse.fq_xm,xse.mq_xm,xse.jsyy,zqs.*";
                    // JGetDataSet receives the where clause as built, which begins with " and". It
                    // returns the rows between rowStart and rowEnd, ordered by strSortName and
                    // strSortOrder.
                    ds = JImportData.JGetDataSet(keyFieldName, strFrom, strFields, rowStart, rowEnd, strSortName, strSortOrder, strWhere.ToString());
                    ds.Dispose();
                   
                    // The grid JSON is appended to the shared _json buffer, and the return
                    // statement trims trailing commas from it.
                    _json.Append(JString.DataSetToDataGrid(ds));
                    // strCode and strMsg are set to success only after the fetch and conversion,
                    // so an exception in either step leaves them unset by this branch.
                    strCode = StatusCode._200;
                    strMsg = "数据获取成功";
                }
            }
            catch (Exception ex)
            {
                // On any exception, the message passed through ReplaceAll becomes strMsg. strCode
                // is not changed here, so it keeps the value from the permission check or earlier.
                strMsg = JString.ReplaceAll(ex.Message.ToString());
            }
            // Both paths end here, and data is whatever _json holds with trailing commas removed.
            return JString.CallBackCode(strCode, strMsg, "data", _json.ToString().TrimEnd(','));
        }

        /// <summary>
        /// 筛查记录查询
        /// </summary>
        /// <returns></returns>
        public string QueryScjlRecords()
        {
            // Follows the same steps as QueryZqsRecords with sj_et_xxb_scjl in place of the zqs
            // table: permission check, paging, where clause, one page of joined rows, then a
            // CallBackCode response.
            try
            {
                // Browse permission is checked on sj_et_xxb_scjl, and a refusal returns the code
                // and message AppCheckOperator set.
                if (bLoginCzy.AppCheckOperator(currentOperator, "sj_et_xxb_scjl", "browse", ref strCode, ref strMsg))
                {
                    string strFields = string.Empty;
                    string strFrom = string.Empty;
                    string strSortOrder = "desc";
                    // The default order is newest scsj first, keyed on scjl.sjid.
                    string strSortName = "scjl.scsj";
                    string keyFieldName = "scjl.sjid";
                    DataSet ds = new DataSet();
                    StringBuilder strWhere = new StringBuilder();
                    if (!string.IsNullOrEmpty(requst["page"]))
                    {
                        _pageCurrent = Convert.ToInt32(requst["page"]);
                    }
                    if (!string.IsNullOrEmpty(requst["pageSize"]))
                    {
                        _pageSize = Convert.ToInt32(requst["pageSize"]);
                        // The same 1500-row fallback applies to a page size below 1.
                        if (_pageSize < 1) _pageSize = 1500;
                        if (!string.IsNullOrEmpty(requst["sortOrder"]))
                        {
                            strSortOrder = SafeSortOrder(requst["sortOrder"], strSortOrder);
                            strSortName = SafeSortName(requst["sortName"], strSortName);
                        }
                    }
                    if (_pageCurrent > 0)
                    {
                        // Same inclusive window, so page 1 with pageSize 1500 gives rows 1 to
                        // 1500.
                        rowStart = ((_pageCurrent - 1) * _pageSize) + 1;
                        rowEnd = _pageCurrent * _pageSize;
                    }
                    // The scsj range includes the whole end day through the AddDays(1) and <
                    // comparison.
                    if (!string.IsNullOrEmpty(requst["scsj"]))
                    {
                        string ksrq = requst["scsj"].Split(',').Length > 0 ? requst["scsj"].Split(',')[0] : "";
                        string jsrq = requst["scsj"].Split(',').Length > 1 ? requst["scsj"].Split(',')[1] : "";
                        if (!string.IsNullOrEmpty(ksrq)) strWhere.Append(" and scjl.scsj>='" + JString.GMTToLocal(ksrq).ToString("yyyy-MM-dd") + "'");
                        if (!string.IsNullOrEmpty(jsrq))
                        {
                            DateTime dtime = JString.GMTToLocal(jsrq);
                            dtime = dtime.AddDays(1);
                            strWhere.Append(" and scjl.scsj<'" + dtime.ToString("yyyy-MM-dd") + "'");
                        }
                    }
                    if (!string.IsNullOrEmpty(requst["csrq"]))
                    {
                        string ksrq = requst["csrq"].Split(',').Length > 0 ? requst["csrq"].Split(',')[0] : "";
                        string jsrq = requst["csrq"].Split(',').Length > 1 ? requst["csrq"].Split(',')[1] : "";
                        if (!string.IsNullOrEmpty(ksrq)) strWhere.Append(" and xse.csrq>='" + JString.GMTToLocal(ksrq).ToString("yyyy-MM-dd") + "'");
                        if (!string.IsNullOrEmpty(jsrq))
                        {
                            DateTime dtime = JString.GMTToLocal(jsrq);
                            dtime = dtime.AddDays(1);
                            strWhere.Append(" and xse.csrq<'" + dtime.ToString("yyyy-MM-dd") + "'");
                        }
                    }
                    if (!string.IsNullOrEmpty(requst["xm"]))
                    {
                        strWhere.Append(" and xse.xm='" + SqlLiteral(requst["xm"]) + "'");
                    }
                    if (!string.IsNullOrEmpty(requst["xb"]))
                    {
                        strWhere.Append(" and xse.xb='" + SqlLiteral(requst["xb"]) + "'");
                    }
                    if (!string.IsNullOrEmpty(requst["fq_xm"]))
                    {
                        strWhere.Append(" and xse.fq_xm='" + SqlLiteral(requst["fq_xm"]) + "'");
                    }
                    if (!string.IsNullOrEmpty(requst["mq_xm"]))
                    {
                        strWhere.Append(" and xse.mq_xm='" + SqlLiteral(requst["mq_xm"]) + "'");
                    }
                    // scjg is an exact match on the scjl row.
                    if (!string.IsNullOrEmpty(requst["scjg"]))
                    {
                        strWhere.Append(" and scjl.scjg='" + SqlLiteral(requst["scjg"]) + "'");
                    }
                    // Uses the same hklb prefix classes as QueryZqsRecords, based on the
                    // operator's dqid.
                    switch (requst["hklb"])
                    {
                        case "县内":
                            strWhere.Append(" and xse.hkdz_dqid like '" + currentOperator.dqid.Substring(0, 6) + "%'");
                            break;
                        case "县外":
                            strWhere.Append(" and (xse.hkdz_dqid like '" + currentOperator.dqid.Substring(0, 2) + "%' and xse.hkdz_dqid not like '" + currentOperator.dqid.Substring(0, 6) + "%') ");
                            break;
                        case "市内":
                            strWhere.Append(" and (xse.hkdz_dqid like '" + currentOperator.dqid.Substring(0, 2) + "%' and xse.hkdz_dqid  like '" + currentOperator.dqid.Substring(0, 4) + "%') ");
                            break;
                        case "市外":
                            strWhere.Append(" and (xse.hkdz_dqid like '" + currentOperator.dqid.Substring(0, 2) + "%' and xse.hkdz_dqid not like '" + currentOperator.dqid.Substring(0, 4) + "%') ");
                            break;
                        case "省外":
                            strWhere.Append(" and xse.hkdz_dqid not like '" + currentOperator.dqid.Substring(0, 2) + "%'");
                            break;
                        case "市内县外":
                            strWhere.Append(" and (xse.hkdz_dqid like '" + currentOperator.dqid.Substring(0, 2) + "%' and xse.hkdz_dqid  like '" + currentOperator.dqid.Substring(0, 4) + "%' and xse.hkdz_dqid not  like '" + currentOperator.dqid.Substring(0, 6) + "%') ");
                            break;
                        case "省内县外":
                            strWhere.Append(" and (xse.hkdz_dqid like '" + currentOperator.dqid.Substring(0, 2) + "%' and  xse.hkdz_dqid not like '" + currentOperator.dqid.Substring(0, 6) + "%')");
                            break;
                        case "省内市外":
                            strWhere.Append(" and (xse.hkdz_dqid like '" + currentOperator.dqid.Substring(0, 2) + "%' and xse.hkdz_dqid not like '" + currentOperator.dqid.Substring(0, 4) + "%')");
                            break;
                    }

                    string dqid = SqlLiteral(JString.ShorDqid(requst["dqid"]));
                    string dqlx = requst["dqlx"];
                    // Adds the unconditional zt=0 and yhid restriction on xse.
                    strWhere.Append(" and  xse.zt=0  and xse.yhid='" + currentOperator.yhid + "' ");
                    switch (dqlx)
                    {
                        case "hkdz":
                            strWhere.Append(" and xse.hkdz_dqid like '" + dqid + "%'");
                            break;
                        case "jtzz":
                            strWhere.Append(" and xse.jtzz_dqid like '" + dqid + "%'");
                            break;
                        case "gsd":
                            strWhere.Append(" and xse.gsd_dqid like '" + dqid + "%'");
                            break;
                        case "mq_hkdz":
                            strWhere.Append(" and xse.etid in (select etid from " + DbHelper._ET + ".dbo.sj_et_xse_jbqk where zt=0 and mq_hkdz_dqid like '" + dqid + "%')");
                            break;
                        case "or":
                            strWhere.Append(" and (  xse.jtzz_dqid like '" + dqid + "%' or xse.hkdz_dqid like '" + dqid + "%')");
                            break;
                        case "and":
                            strWhere.Append(" and ( xse.jtzz_dqid like '" + dqid + "%' and xse.hkdz_dqid like '" + dqid + "%')");
                            break;
                    }
                    // The unit group is keyed on jsyyid. gsdwid and scdwid widen the match with
                    // OR, but only when jsyyid is present; jddwid is not read here.
                    if (!string.IsNullOrEmpty(requst["jsyyid"]))
                    {
                        strWhere.Append(" and ( xse.jsyyid = '" + SqlLiteral(requst["jsyyid"]) + "'");
                        if (!string.IsNullOrEmpty(requst["gsdwid"]))
                        {
                            strWhere.Append(" or  xse.gsdwid = '" + SqlLiteral(requst["gsdwid"]) + "'");
                        }
                        if (!string.IsNullOrEmpty(requst["scdwid"]))
                        {
                            strWhere.Append(" or  scjl.scdwid = '" + SqlLiteral(requst["scdwid"]) + "'");
                        }
                        strWhere.Append(")");
                    }
                    if (!string.IsNullOrEmpty(requst["gsd_dqid"]))
                    {
                        strWhere.Append(" and ( xse.gsd_dqid = '" + SqlLiteral(requst["gsd_dqid"]) + "'");
                        if (!string.IsNullOrEmpty(requst["hkdz_dqid"]))
                        {
                            strWhere.Append(" or  xse.hkdz_dqid = '" + SqlLiteral(requst["hkdz_dqid"]) + "'");
                        }
                        strWhere.Append(")");
                    }
                    // Both scjl and jbzl must have a zt=0 row for the child. jbzl is joined even
                    // though no filter here refers to it, so children without such a row are left
                    // out.
                    strFrom = " " + DbHelper._ET + ".dbo.sj_et_xse xse    inner join " + DbHelper._ET + ".dbo.sj_et_xxb_scjl scjl  on scjl.etid=xse.etid and scjl.zt=0 inner join " + DbHelper._ET + ".dbo.sj_et_xxb_jbzl jbzl  on jbzl.etid=scjl.etid and jbzl.zt=0";
                    strFields = "xse.xm ,xse.xb,xse.fq_xm,xse.mq_xm,xse.jsyy,scjl.*";
                    ds = JImportData.JGetDataSet(keyFieldName, strFrom, strFields, rowStart, rowEnd, strSortName, strSortOrder, strWhere.ToString());
                    ds.Dispose();

                    // The result is appended to the shared _json buffer, which is trimmed on
                    // return.
                    _json.Append(JString.DataSetToDataGrid(ds));
                    strCode = StatusCode._200;
                    strMsg = "数据获取成功";
                }
            }
            catch (Exception ex)
            {
                // The exception message goes into strMsg, and strCode is left unchanged.
                strMsg = JString.ReplaceAll(ex.Message.ToString());
            }
            return JString.CallBackCode(strCode, strMsg, "data", _json.ToString().TrimEnd(','));
        }

        /// <summary>
        /// 只允许asc或desc作为排序方式
        /// </summary>
        private static string SafeSortOrder(string value, string fallback)
        {
            // The comparison ignores case, but the original value is returned, so "ASC" comes back
            // as "ASC". Null or any other text, such as "asc;", returns fallback, which itself is
            // returned without a check.
            if (string.Equals(value, "asc", StringComparison.OrdinalIgnoreCase) || string.Equals(value, "desc", StringComparison.OrdinalIgnoreCase))
            {
                return value;
            }
            return fallback;
        }

    }
}
