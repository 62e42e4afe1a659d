/*
 * Builds two paged, filtered list queries over child records and returns each one as a JSON grid
 * wrapped with a status code and a message. Each public method first asks
 * bLoginCzy.AppCheckOperator for browse rights on its table. It then reads paging, sort and filter
 * values from requst and appends SQL conditions to a where builder. Finally it passes key, table
 * join, fields, row window, sort and where text to JImportData.JGetDataSet. The fields
 * _pageCurrent, _pageSize, rowStart, rowEnd and _json belong to the instance, so values set in one
 * call stay for the next. Both methods run request text through the two private helpers before it
 * reaches the where text.
 */
using System;
using System.Data;
using System.Web;
using JDBGeneral;
using JGeneral;
using BusinessLogic;
using DataModels;
using System.Text;
using System.Text.RegularExpressions;
using System.Linq;
using Newtonsoft.Json;

namespace AppEtbj
{
    public partial class ChildHealthHandler
    {
        /// <summary>
        /// Prepares a filter value for the where text. Every literal there is delimited by two
        /// apostrophes, so the value sits one quoting level deeper than plain SQL. Each apostrophe
        /// in the value becomes four to stay at that depth, so O'Hara becomes O''''Hara. A null
        /// value comes back as null.
        /// </summary>
        private static string EscapeWhereValue(string value)
        {
            return value == null ? value : value.Replace("'", "''''");
        }

        /// <summary>
        /// Returns true only when sortOrder is "asc" or "desc" in any letter case, and sortName is
        /// null, empty, or made only of ASCII letters, digits, underscores and dots, such as
        /// "sfb.sfsj". A name holding spaces, commas, brackets or quotes is refused, and so is any
        /// other direction word.
        /// </summary>
        private static bool IsSafeSortClause(string sortOrder, string sortName)
        {
            if (!string.Equals(sortOrder, "asc", StringComparison.OrdinalIgnoreCase)
                && !string.Equals(sortOrder, "desc", StringComparison.OrdinalIgnoreCase))
            {
                return false;
            }
            // A null or empty name passes this test, so only a non-empty name is checked against
            // the pattern.
            return string.IsNullOrEmpty(sortName) || Regex.IsMatch(sortName, @"^[A-Za-z0-9_\.]+$");
        }

        #region 登记管理报告单

        /// <summary>
        /// Returns one page of report rows from the hgxdc table, joined to the child and jbzl
        /// tables and limited to the current operator's own records. If the rights check fails,
        /// strCode and strMsg keep what AppCheckOperator wrote and no data is added. If any step
        /// throws, strMsg takes the exception text and strCode is not changed here.
        /// </summary>
        public string QueryHgxdcList()
        {
            try
            {
                // The rights check fills strCode and strMsg by reference, and only a true result
                // runs the query.
                if (bLoginCzy.AppCheckOperator(currentOperator, "sj_et_xxb_hgxdc", "browse", ref this.strCode, ref this.strMsg) == true)
                {
                    // The defaults sort newest dcrq first, and sjid is the key column handed to
                    // the pager.
                    string strField = string.Empty,
                     strTable = string.Empty,
                     strOrder = "desc",
                     strRowName = "hgxdc.dcrq",
                     strKey = "hgxdc.sjid";
                    DataSet ds = new DataSet();
                    StringBuilder strWhere = new StringBuilder();
                    // A non-numeric page or pageSize makes Convert.ToInt32 throw, and the catch
                    // below turns that into the returned message.
                    if (!string.IsNullOrEmpty(requst["page"]))
                    {
                        _pageCurrent = Convert.ToInt32(requst["page"]);
                    }
                    if (!string.IsNullOrEmpty(requst["pageSize"]))
                    {
                        _pageSize = Convert.ToInt32(requst["pageSize"]);
                        // A pageSize of 0 or below is replaced by 1500 rather than rejected.
                        if (_pageSize < 1)
                        {
                            _pageSize = 1500;
                        }
                        // Sort values are read only when pageSize is also supplied. A rejected
                        // pair leaves both defaults in place, so a client direction is never mixed
                        // with the default column.
                        if (!string.IsNullOrEmpty(requst["sortOrder"]) && IsSafeSortClause(requst["sortOrder"], requst["sortName"]))
                        {
                            strOrder = requst["sortOrder"];
                            strRowName = requst["sortName"];
                        }
                    }
                    //记录行数
                    if (_pageCurrent > 0)
                    {
                        // The window is one-based and inclusive: page 3 with size 20 gives rows 41
                        // to 60. A page of 0 or no page leaves rowStart and rowEnd at whatever the
                        // fields already held.
                        rowStart = (_pageCurrent - 1) * _pageSize + 1;
                        rowEnd = (_pageCurrent) * _pageSize;
                    }


                    if (!string.IsNullOrEmpty(requst["dcrq"]))
                    {
                        // The value is "from,to". A value without a comma gives only a lower
                        // bound, and ",to" gives only an upper bound. Split always returns at
                        // least one element, so the first length test always holds.
                        string  dcrq1 = requst["dcrq"].Split(',').Length>0 ? requst["dcrq"].Split(',')[0] : "" ;
                        string  dcrq2 = requst["dcrq"].Split(',').Length>1 ? requst["dcrq"].Split(',')[1] : "" ;
                        if(!string.IsNullOrEmpty(dcrq1))
                        {
                            // The lower bound is inclusive and uses only the date part after
                            // JString.GMTToLocal converts it.
                            strWhere.Append(" and hgxdc.dcrq>=''" + JString.GMTToLocal(dcrq1).ToString("yyyy-MM-dd") + "''");
                        } 
                        if(!string.IsNullOrEmpty(dcrq2))
                        {
                            // The upper bound moves one day forward with a strict less-than, so
                            // the whole end day is kept. An end on the 10th becomes "before the
                            // 11th", which still matches rows timed late on the 10th.
                            strWhere.Append(" and hgxdc.dcrq<''" + JString.GMTToLocal(dcrq2).AddDays(1).ToString("yyyy-MM-dd") + "''");
                        }
                       
                    }
                   
                    // Birth date csrq uses the same from,to rule as dcrq, applied to the child
                    // table.
                    if (!string.IsNullOrEmpty(requst["csrq"]))
                    {
                         string  csrq1 = requst["csrq"].Split(',').Length>0 ? requst["csrq"].Split(',')[0] : "" ;
                        string  csrq2 = requst["csrq"].Split(',').Length>1 ? requst["csrq"].Split(',')[1] : "" ;
                        if(!string.IsNullOrEmpty(csrq1))
                        {
                            strWhere.Append(" and xse.csrq>=''" + JString.GMTToLocal(csrq1).ToString("yyyy-MM-dd") + "''");
                        } 
                        if(!string.IsNullOrEmpty(csrq2))
                        {
                            strWhere.Append(" and xse.csrq<''" + JString.GMTToLocal(csrq2).AddDays(1).ToString("yyyy-MM-dd") + "''");
                        }

                    }
                    // Each of these is an exact-match filter on one column, and the value is
                    // escaped before it is inserted.
                    if (!string.IsNullOrEmpty(requst["xm"]))
                    {
                        strWhere.Append(" and xse.xm=''" + EscapeWhereValue(requst["xm"]) + "''");
                    }
                    if (!string.IsNullOrEmpty(requst["xb"]))
                    {
                        strWhere.Append(" and xse.xb=''" + EscapeWhereValue(requst["xb"]) + "''");
                    }
                    if (!string.IsNullOrEmpty(requst["fq_xm"]))
                    {
                        strWhere.Append(" and xse.fq_xm=''" + EscapeWhereValue(requst["fq_xm"]) + "''");
                    }
                    if (!string.IsNullOrEmpty(requst["mq_xm"]))
                    {
                        strWhere.Append(" and xse.mq_xm=''" + EscapeWhereValue(requst["mq_xm"]) + "''");
                    }
                    if (!string.IsNullOrEmpty(requst["fmfs"]))
                    {
                        strWhere.Append(" and xse.fmfs=''" + EscapeWhereValue(requst["fmfs"]) + "''");
                    }
                    if (!string.IsNullOrEmpty(requst["dcys"]))
                    {
                        strWhere.Append(" and hgxdc.dcys=''" + EscapeWhereValue(requst["dcys"]) + "''");
                    }
                    // Compares the registered-address code xse.hkdz_dqid with the first 2, 4 or 6
                    // characters of the operator's own dqid. A missing or unlisted value adds no
                    // condition. A dqid shorter than the prefix a case needs makes Substring
                    // throw, which ends in the catch.
                    string strhklb = requst["hklb"];
                    switch (strhklb)
                    {
                        case "县内":
                            // With an operator dqid of 123456…, this keeps only codes beginning
                            // 123456.
                            strWhere.Append(" and xse.hkdz_dqid like ''" + currentOperator.dqid.Substring(0, 6) + "%''");
                            break;
                        case "县外":
                            // Keeps codes that share the 2-character prefix but not the
                            // 6-character one, so rows from the operator's own 6-character area
                            // are left out.
                            strWhere.Append(" and (xse.hkdz_dqid like ''" + currentOperator.dqid.Substring(0, 2) + "%'' and xse.hkdz_dqid not like ''" + currentOperator.dqid.Substring(0, 6) + "%'') ");
                            break;
                        case "市内":
                            strWhere.Append(" and (xse.hkdz_dqid like ''" + currentOperator.dqid.Substring(0, 2) + "%'' and xse.hkdz_dqid  like ''" + currentOperator.dqid.Substring(0, 4) + "%'') ");
                            break;
                        case "市外":
                            strWhere.Append(" and (xse.hkdz_dqid like ''" + currentOperator.dqid.Substring(0, 2) + "%'' and xse.hkdz_dqid not like ''" + currentOperator.dqid.Substring(0, 4) + "%'') ");
                            break;
                        case "省外":
                            strWhere.Append(" and xse.hkdz_dqid not like ''" + currentOperator.dqid.Substring(0, 2) + "%''");
                            break;
                        case "市内县外":
                            // Three conditions together: the 2-character and 4-character prefixes
                            // must match and the 6-character prefix must not.
                            strWhere.Append(" and (xse.hkdz_dqid like ''" + currentOperator.dqid.Substring(0, 2) + "%'' and xse.hkdz_dqid  like ''" + currentOperator.dqid.Substring(0, 4) + "%'' and xse.hkdz_dqid not  like ''" + currentOperator.dqid.Substring(0, 6) + "%'') ");
                            break;
                        case "省内县外":
                            strWhere.Append(" and (xse.hkdz_dqid like ''" + currentOperator.dqid.Substring(0, 2) + "%'' and  xse.hkdz_dqid not like ''" + currentOperator.dqid.Substring(0, 6) + "%'')");
                            break;
                        case "省内市外":
                            strWhere.Append(" and (xse.hkdz_dqid like ''" + currentOperator.dqid.Substring(0, 2) + "%'' and xse.hkdz_dqid not like ''" + currentOperator.dqid.Substring(0, 4) + "%'')");
                            break;
                    }
                    if (!string.IsNullOrEmpty(requst["jdys"]))
                    {
                        strWhere.Append(" and jbzl.jdys=''" + EscapeWhereValue(requst["jdys"]) + "''");
                    }
                    // Selects five child columns plus every column of the report row.
                    strField = "xse.xm ,xse.xb,xse.fq_xm,xse.mq_xm,xse.jsyy,hgxdc.*";
                    // The dqid parameter is shortened by JString.ShorDqid and then escaped, and
                    // the result serves as a prefix in the dqlx filters below.
                    string strdqbm = EscapeWhereValue(JString.ShorDqid(requst["dqid"]));
                    string strdqlx = requst["dqlx"];
                    // Always appended, whatever other filters are set: only active child rows
                    // (zt=0) whose yhid equals the operator's yhid.
                    strWhere.Append(" and  xse.zt=0  and xse.yhid=''" + currentOperator.yhid + "'' ");
                    // dqlx picks which address column must start with the region code. "or"
                    // accepts a match on either jtzz or hkdz, and "and" needs both. A missing or
                    // unknown value adds no region filter.
                    switch (strdqlx)
                    {
                        case "hkdz":
                            strWhere.Append(" and xse.hkdz_dqid like ''" + strdqbm + "%''");
                            break;
                        case "jtzz":
                            strWhere.Append(" and xse.jtzz_dqid like ''" + strdqbm + "%''");
                            break;
                        case "gsd":
                            strWhere.Append(" and xse.gsd_dqid like ''" + strdqbm + "%''");
                            break;
                        case "mq_hkdz":
                            // Instead of a column on xse, this keeps children whose etid appears
                            // among active sj_et_xse_jbqk rows with a matching mq_hkdz_dqid.
                            strWhere.Append(" and xse.etid in (select etid from " + DbHelper._ET + ".dbo.sj_et_xse_jbqk where zt=0 and mq_hkdz_dqid like ''" + strdqbm + "%'')");
                            break;
                        case "or":
                            strWhere.Append(" and (  xse.jtzz_dqid like ''" + strdqbm + "%'' or xse.hkdz_dqid like ''" + strdqbm + "%'')");
                            break;
                        case "and":
                            strWhere.Append(" and ( xse.jtzz_dqid like ''" + strdqbm + "%'' and xse.hkdz_dqid like ''" + strdqbm + "%'')");
                            break;
                    }
                    // jddwid opens a bracketed OR group that gsdwid and gldwid can only widen.
                    // Without jddwid, those two values are ignored. The closing bracket appended
                    // after them must stay paired with this one.
                    if (!string.IsNullOrEmpty(requst["jddwid"]))
                    {
                        strWhere.Append(" and ( jbzl.jddwid = ''" + EscapeWhereValue(requst["jddwid"]) + "''");
                        if (!string.IsNullOrEmpty(requst["gsdwid"]))
                        {
                            strWhere.Append(" or  xse.gsdwid = ''" + EscapeWhereValue(requst["gsdwid"]) + "''");
                        }
                        if (!string.IsNullOrEmpty(requst["gldwid"]))
                        {
                            // gldwid is compared with jbzl.jddwid, the same column jddwid is
                            // tested against.
                            strWhere.Append(" or  jbzl.jddwid = ''" + EscapeWhereValue(requst["gldwid"]) + "''");
                        }
                        strWhere.Append(")");
                    }
                    // gsd_dqid opens the same kind of OR group, and hkdz_dqid joins it only when
                    // gsd_dqid is present.
                    if (!string.IsNullOrEmpty(requst["gsd_dqid"]))
                    {
                        strWhere.Append(" and ( xse.gsd_dqid = ''" + EscapeWhereValue(requst["gsd_dqid"]) + "''");
                        if (!string.IsNullOrEmpty(requst["hkdz_dqid"]))
                        {
                            strWhere.Append(" or  xse.hkdz_dqid = ''" + EscapeWhereValue(requst["hkdz_dqid"]) + "''");
                        }
                        strWhere.Append(")");
                    }
                    // Inner joins mean a child appears only if it has an active jbzl row and an
                    // active hgxdc row. A child with several active reports appears once per
                    // report.
                    strTable = " " + DbHelper._ET + ".dbo.sj_et_xse xse" +
                  "    inner join " + DbHelper._ET + ".dbo.sj_et_xxb_jbzl jbzl " +
                  " on jbzl.etid=xse.etid and jbzl.zt=0" +
                  " inner join " + DbHelper._ET + ".dbo.sj_et_xxb_hgxdc hgxdc " +
                  " on hgxdc.etid=jbzl.etid and hgxdc.zt=0";
                    //数据查询
                    ds = JImportData.JGetDataSet(strKey, strTable, strField, rowStart, rowEnd, strRowName, strOrder, strWhere.ToString());
                    ds.Dispose();
                    // The grid JSON is added to the instance's _json, after anything already in
                    // it.
                    _json.Append(JString.DataSetToDataGrid(ds));
                    strCode = StatusCode._200;
                    strMsg = "数据获取成功";
                }
            }
            catch (Exception ex)
            {
                // The exception text goes through JString.ReplaceAll into strMsg, and the partial
                // data in _json is still returned.
                strMsg = JString.ReplaceAll(ex.Message.ToString());
            }
            // Trailing commas are trimmed from the accumulated JSON before it is wrapped with the
            // code and message.
            return JString.CallBackCode(strCode, strMsg, "data", _json.ToString().TrimEnd(','));
        }
        #endregion

        #region 登记管理随访

        /// <summary>
        /// Returns one page of follow-up rows from the sfb table in the same steps as
        /// QueryHgxdcList. It adds an age-bucket filter, follow-up status and outcome filters, and
        /// a left-joined record that some filters test.
        /// </summary>
        public string QuerySfList()
        {
            try
            {
                // Rights are checked against the follow-up table, and strCode and strMsg come back
                // by reference as in the report query.
                if (bLoginCzy.AppCheckOperator(currentOperator, "sj_et_xxb_sfb", "browse", ref this.strCode, ref this.strMsg) == true)
                {
                    // The defaults sort newest sfsj first, and sfb.sjid is the pager key.
                    string strField = string.Empty,
                     strTable = string.Empty,
                     strOrder = "desc",
                     strRowName = "sfb.sfsj",
                     strKey = "sfb.sjid";
                    DataSet ds = new DataSet();
                    StringBuilder strWhere = new StringBuilder();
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
                        // As above, a sort is taken only when pageSize is supplied and both values
                        // pass the sort check.
                        if (!string.IsNullOrEmpty(requst["sortOrder"]) && IsSafeSortClause(requst["sortOrder"], requst["sortName"]))
                        {
                            strOrder = requst["sortOrder"];
                            strRowName = requst["sortName"];
                        }
                    }
                    //记录行数
                    if (_pageCurrent > 0 )
                    {
                        // Same one-based window: page 2 with size 50 gives rows 51 to 100.
                        rowStart = (_pageCurrent - 1) * _pageSize + 1;
                        rowEnd = (_pageCurrent) * _pageSize;
                    }


                    // The follow-up date sfsj uses the same from,to rule, with the end day kept
                    // whole by adding one day.
                    if (!string.IsNullOrEmpty(requst["sfsj"]))
                    {
                         string  sfsj1 = requst["sfsj"].Split(',').Length>0 ? requst["sfsj"].Split(',')[0] : "" ;
                        string  sfsj2 = requst["sfsj"].Split(',').Length>1 ? requst["sfsj"].Split(',')[1] : "" ;
                        if(!string.IsNullOrEmpty(sfsj1))
                        {
                            strWhere.Append(" and sfb.sfsj>=''" + JString.GMTToLocal(sfsj1).ToString("yyyy-MM-dd") + "''");
                        } 
                        if(!string.IsNullOrEmpty(sfsj2))
                        {
                            strWhere.Append(" and sfb.sfsj<''" + JString.GMTToLocal(sfsj2).AddDays(1).ToString("yyyy-MM-dd") + "''");
                        }
                        
                    }
                    if (!string.IsNullOrEmpty(requst["csrq"]))
                    {
                        string  csrq1 = requst["csrq"].Split(',').Length>0 ? requst["csrq"].Split(',')[0] : "" ;
                        string  csrq2 = requst["csrq"].Split(',').Length>1 ? requst["csrq"].Split(',')[1] : "" ;
                        if(!string.IsNullOrEmpty(csrq1))
                        {
                            strWhere.Append(" and xse.csrq>=''" + JString.GMTToLocal(csrq1).ToString("yyyy-MM-dd") + "''");
                        } 
                        if(!string.IsNullOrEmpty(csrq2))
                        {
                            strWhere.Append(" and xse.csrq<''" + JString.GMTToLocal(csrq2).AddDays(1).ToString("yyyy-MM-dd") + "''");
                        }
                       
                    }
                    if (!string.IsNullOrEmpty(requst["xm"]))
                    {
                        strWhere.Append(" and xse.xm=''" + EscapeWhereValue(requst["xm"]) + "''");
                    }
                    if (!string.IsNullOrEmpty(requst["xb"]))
                    {
                        strWhere.Append(" and xse.xb=''" + EscapeWhereValue(requst["xb"]) + "''");
                    }
                    if (!string.IsNullOrEmpty(requst["fq_xm"]))
                    {
                        strWhere.Append(" and xse.fq_xm=''" + EscapeWhereValue(requst["fq_xm"]) + "''");
                    }
                    if (!string.IsNullOrEmpty(requst["mq_xm"]))
                    {
                        strWhere.Append(" and xse.mq_xm=''" + EscapeWhereValue(requst["mq_xm"]) + "''");
                    }
                    // hjfl and sfys are exact-match filters, escaped like the others.
                    if (!string.IsNullOrEmpty(requst["hjfl"]))
                    {
                        strWhere.Append(" and xse.hjfl=''" + EscapeWhereValue(requst["hjfl"]) + "''");
                    }
                    if (!string.IsNullOrEmpty(requst["sfys"]))
                    {
                        strWhere.Append(" and sfb.sfys=''" + EscapeWhereValue(requst["sfys"]) + "''");
                    }
                    if (!string.IsNullOrEmpty(requst["nl"]))
                    {
                        // Maps the age label to a condition on sfb.nl. "1-3岁" means 1 up to but
                        // not including 3, so age 2 matches and age 3 does not. Ages 4 to 6 and
                        // ages under 1 have no label, and an unknown label adds nothing.
                        switch (requst["nl"])
                        {
                            case "1岁":
                                strWhere.Append(" and sfb.nl=1 ");
                                break;
                            case "1-3岁":
                                strWhere.Append(" and sfb.nl>=1 and sfb.nl<3 ");
                                break;
                            case "3岁":
                                strWhere.Append(" and sfb.nl=3");
                                break;
                            case "7岁":
                                strWhere.Append(" and sfb.nl=7");
                                break;
                            case "7岁以上":
                                strWhere.Append(" and sfb.nl>7");
                                break;
                        }
                    }
                    // The same hklb prefix filters as in the report query, using the operator's
                    // dqid.
                    string strhklb = requst["hklb"];
                    switch (strhklb)
                    {
                        case "县内":
                            strWhere.Append(" and xse.hkdz_dqid like ''" + currentOperator.dqid.Substring(0, 6) + "%''");
                            break;
                        case "县外":
                            strWhere.Append(" and (xse.hkdz_dqid like ''" + currentOperator.dqid.Substring(0, 2) + "%'' and xse.hkdz_dqid not like ''" + currentOperator.dqid.Substring(0, 6) + "%'') ");
                            break;
                        case "市内":
                            strWhere.Append(" and (xse.hkdz_dqid like ''" + currentOperator.dqid.Substring(0, 2) + "%'' and xse.hkdz_dqid  like ''" + currentOperator.dqid.Substring(0, 4) + "%'') ");
                            break;
                        case "市外":
                            strWhere.Append(" and (xse.hkdz_dqid like ''" + currentOperator.dqid.Substring(0, 2) + "%'' and xse.hkdz_dqid not like ''" + currentOperator.dqid.Substring(0, 4) + "%'') ");
                            break;
                        case "省外":
                            strWhere.Append(" and xse.hkdz_dqid not like ''" + currentOperator.dqid.Substring(0, 2) + "%''");
                            break;
                        case "市内县外":
                            strWhere.Append(" and (xse.hkdz_dqid like ''" + currentOperator.dqid.Substring(0, 2) + "%'' and xse.hkdz_dqid  like ''" + currentOperator.dqid.Substring(0, 4) + "%'' and xse.hkdz_dqid not  like ''" + currentOperator.dqid.Substring(0, 6) + "%'') ");
                            break;
                        case "省内县外":
                            strWhere.Append(" and (xse.hkdz_dqid like ''" + currentOperator.dqid.Substring(0, 2) + "%'' and  xse.hkdz_dqid not like ''" + currentOperator.dqid.Substring(0, 6) + "%'')");
                            break;
                        case "省内市外":
                            strWhere.Append(" and (xse.hkdz_dqid like ''" + currentOperator.dqid.Substring(0, 2) + "%'' and xse.hkdz_dqid not like ''" + currentOperator.dqid.Substring(0, 4) + "%'')");
                            break;
                    }
                    // Selects the five child columns plus every column of the follow-up row.
                    strField = "xse.xm ,xse.xb,xse.fq_xm,xse.mq_xm,xse.jsyy,sfb.*";
                    string strdqbm = EscapeWhereValue(JString.ShorDqid(requst["dqid"]));
                    string strdqlx = requst["dqlx"];
                    // The active-row and owner condition is always added here as well.
                    strWhere.Append(" and  xse.zt=0  and xse.yhid=''" + currentOperator.yhid + "'' ");
                    switch (strdqlx)
                    {
                        case "hkdz":
                            strWhere.Append(" and xse.hkdz_dqid like ''" + strdqbm + "%''");
                            break;
                        case "jtzz":
                            strWhere.Append(" and xse.jtzz_dqid like ''" + strdqbm + "%''");
                            break;
                        case "gsd":
                            strWhere.Append(" and xse.gsd_dqid like ''" + strdqbm + "%''");
                            break;
                        case "mq_hkdz":
                            strWhere.Append(" and xse.etid in (select etid from " + DbHelper._ET + ".dbo.sj_et_xse_jbqk where zt=0 and mq_hkdz_dqid like ''" + strdqbm + "%'')");
                            break;
                        case "or":
                            strWhere.Append(" and (  xse.jtzz_dqid like ''" + strdqbm + "%'' or xse.hkdz_dqid like ''" + strdqbm + "%'')");
                            break;
                        case "and":
                            strWhere.Append(" and ( xse.jtzz_dqid like ''" + strdqbm + "%'' and xse.hkdz_dqid like ''" + strdqbm + "%'')");
                            break;
                    }

                    // "不限" works like an empty value and adds no condition, and the same holds for
                    // sfjg and jdet below.
                    if (!string.IsNullOrEmpty(requst["sfqk"])&& requst["sfqk"]!= "不限")
                    {
                        strWhere.Append(" and sfb.sfqk=''" + EscapeWhereValue(requst["sfqk"]) + "''");
                    }
                    if (!string.IsNullOrEmpty(requst["sfjg"])&& requst["sfjg"]!= "不限")
                    {
                        strWhere.Append(" and sfb.sfjg=''" + EscapeWhereValue(requst["sfjg"]) + "''");
                    }
                      // yeyid tests the left-joined jbzlEt row. Children with no such row have
                      // nulls there, so setting this filter drops them.
                      if (!string.IsNullOrEmpty(requst["yeyid"]))
                    {
                        strWhere.Append(" and jbzlEt.yeyid=''" + EscapeWhereValue(requst["yeyid"]) + "''");
                    }
                     // "是" maps to jd=1 and "否" to jd=0. Any other value adds nothing, and like
                     // yeyid this drops children with no jbzlEt row.
                     if (!string.IsNullOrEmpty(requst["jdet"])&& requst["jdet"]!= "不限")
                    {
                         if(requst["jdet"]=="是")
                         strWhere.Append(" and jbzlEt.jd=1");
                          else if(requst["jdet"]=="否")
                         strWhere.Append(" and jbzlEt.jd=0");
                    }
                    // sfdwid opens an OR group that gsdwid can widen. Unlike the report query,
                    // gldwid is not read here.
                    if (!string.IsNullOrEmpty(requst["sfdwid"]))
                    {
                        strWhere.Append(" and ( sfb.sfdwid = ''" + EscapeWhereValue(requst["sfdwid"]) + "''");
                        if (!string.IsNullOrEmpty(requst["gsdwid"]))
                        {
                            strWhere.Append(" or  xse.gsdwid = ''" + EscapeWhereValue(requst["gsdwid"]) + "''");
                        }
                        strWhere.Append(")");
                    }
                     // The gsd_dqid and hkdz_dqid group follows the same rule as in the report
                     // query.
                     if (!string.IsNullOrEmpty(requst["gsd_dqid"]))
                    {
                        strWhere.Append(" and ( xse.gsd_dqid = ''" + EscapeWhereValue(requst["gsd_dqid"]) + "''");
                        if (!string.IsNullOrEmpty(requst["hkdz_dqid"]))
                        {
                            strWhere.Append(" or  xse.hkdz_dqid = ''" + EscapeWhereValue(requst["hkdz_dqid"]) + "''");
                        }
                        strWhere.Append(")");
                    }

                    // The left join keeps follow-ups whose child has no active jbzlEt row. The
                    // inner joins still need an active jbzl row and an active sfb row, so a child
                    // with several follow-ups appears once for each.
                    strTable = " " + DbHelper._ET + ".dbo.sj_et_xse xse" +
                   "    left join " + DbHelper._ET + ".dbo.sj_etbj_jbzl jbzlEt " +
                   " on jbzlEt.etid=xse.etid and jbzlEt.zt=0" +
                   " inner join " + DbHelper._ET + ".dbo.sj_et_xxb_jbzl jbzl " +
                   " on jbzl.etid=xse.etid and jbzl.zt=0" +
                   " inner join " + DbHelper._ET + ".dbo.sj_et_xxb_sfb sfb " +
                   " on sfb.etid=jbzl.etid and sfb.zt=0";
                    //数据查询
                    ds = JImportData.JGetDataSet(strKey, strTable, strField, rowStart, rowEnd, strRowName, strOrder, strWhere.ToString());
                    ds.Dispose();
                    // The grid JSON joins whatever _json already holds, and the code and message
                    // mark success.
                    _json.Append(JString.DataSetToDataGrid(ds));
                    strCode = StatusCode._200;
                    strMsg = "数据获取成功";
                }
            }
            catch (Exception ex)
            {
                // On failure strMsg takes the processed exception text, and strCode is not set
                // here.
                strMsg = JString.ReplaceAll(ex.Message.ToString());
            }
            return JString.CallBackCode(strCode, strMsg, "data", _json.ToString().TrimEnd(','));
        }
        #endregion
    }
}
