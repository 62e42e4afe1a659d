/*
 * Builds two paged, filtered grid listings for child records and returns each as a callback
 * string. Each public method checks the current operator's browse right on one table, reads
 * paging, sort and filter values from requst, and appends conditions to a WHERE fragment. It then
 * passes the key column, table list, field list, row range and sort to JImportData.JGetDataSet.
 * The DataSet is turned into grid text on the shared _json buffer, and CallBackCode wraps that
 * text with strCode and strMsg. Both methods use class fields (_pageCurrent, _pageSize, rowStart,
 * rowEnd, currentOperator) and call IsSafeIdentifierSort before accepting a caller-chosen sort.
 */
using System;
using System.Linq;
using System.Text;
using System.Text.RegularExpressions;
using System.Data;
using System.Web;
using JGeneral;
using JDBGeneral;
using DataModels;

namespace AppEtbj
{  /// <summary>
   /// 业务
   /// </summary>
    public partial class ChildHealthHandler
    {
        /// <summary>
        /// 转诊&转案信息表
        /// </summary>
        /// <returns></returns>
        public string GetZdjlGrid()
        {

            // Any exception below is caught at the end of the method, and only its message is
            // kept. Examples are a non-numeric page, an unparsable date or an operator dqid too
            // short for Substring. strCode is left as it was, so the caller still gets a normal
            // callback string.
            try
            {
                // The permission check receives strCode and strMsg by ref. When it returns false,
                // no query runs and _json stays as it is, so those two values make up the
                // response.
                if (BusinessLogic.bLoginCzy.AppCheckOperator(currentOperator, "sj_et_xxb_zdjl", "browse", ref strCode, ref strMsg))
                {

                    String _fields = String.Empty;
                    String _tables = String.Empty;
                    // Default sort is newest zdjl.zdsj first. It is replaced only when the request
                    // passes both a page size and a sort that IsSafeIdentifierSort accepts.
                    String _orderBy = "desc";
                    String _sortName = "zdjl.zdsj";
                    // Key column handed to JGetDataSet along with the row range.
                    String _sjids = "zdjl.sjid";
                    DataSet ds = new DataSet();
                    StringBuilder _SqlWhere = new StringBuilder();

                    //指定页
                    if (!String.IsNullOrEmpty(requst["page"]))
                    {
                        _pageCurrent = Convert.ToInt32(requst["page"]);
                    }
                    //指定每页的记录数
                    if (!String.IsNullOrEmpty(requst["pageSize"]))
                    {
                        // A page size of zero or less is turned into 1500 rather than rejected.
                        _pageSize = Convert.ToInt32(requst["pageSize"]);
                        if (_pageSize < 1) _pageSize = 1500;
                        // The sort is read only inside the pageSize branch, so a request that
                        // sends sortOrder without pageSize keeps the default sort.
                        if (!String.IsNullOrEmpty(requst["sortOrder"]) && IsSafeIdentifierSort(requst["sortOrder"], requst["sortName"]))
                        {
                            _orderBy = requst["sortOrder"];
                            _sortName = requst["sortName"];
                        }
                    }
                    //显示一个范围时，使用
                    if (_pageCurrent > 0)
                    {
                        // Converts a 1-based page into an inclusive row range. For example, page 3
                        // with size 20 gives rows 41 to 60. When page is missing or not positive,
                        // rowStart and rowEnd keep whatever values the fields already hold.
                        rowStart = (_pageCurrent - 1) * _pageSize + 1;
                        rowEnd = _pageCurrent * _pageSize;
                    }

                    String _kssj = String.Empty;
                    String _jzsj = String.Empty;
                    if (!String.IsNullOrEmpty(requst["zdsj"]))
                    {
                        // The range arrives as "start,end". Split always returns at least one
                        // element, so the start is always taken. A value with no comma, or with
                        // nothing after the comma, yields only a lower bound.
                        _kssj = requst["zdsj"].Split(',').Length > 0 ? requst["zdsj"].Split(',')[0] : "";
                        _jzsj = requst["zdsj"].Split(',').Length > 1 ? requst["zdsj"].Split(',')[1] : "";
                        // Request dates go through GMTToLocal and are cut to the day. Literals
                        // here and below sit between doubled single quotes.
                        if (!String.IsNullOrEmpty(_kssj))
                            _SqlWhere.Append(" and zdjl.zdsj>=''" + JString.GMTToLocal(_kssj).ToString("yyyy-MM-dd") + "''");
                        // The end day is moved forward one day and compared with a strict
                        // less-than. A range ending on day D therefore includes every time on D
                        // but nothing on D+1.
                        if (!String.IsNullOrEmpty(_jzsj))
                            _SqlWhere.Append(" and zdjl.zdsj<''" + JString.GMTToLocal(_jzsj).AddDays(1).ToString("yyyy-MM-dd") + "''");
                    }
                    if (!String.IsNullOrEmpty(requst["csrq"]))
                    {
                        _kssj = requst["csrq"].Split(',').Length > 0 ? requst["csrq"].Split(',')[0] : "";
                        _jzsj = requst["csrq"].Split(',').Length > 1 ? requst["csrq"].Split(',')[1] : "";
                        if (!String.IsNullOrEmpty(_kssj))
                            _SqlWhere.Append(" and xse.csrq>=''" + JString.GMTToLocal(_kssj).ToString("yyyy-MM-dd") + "''");
                        if (!String.IsNullOrEmpty(_jzsj))
                            _SqlWhere.Append(" and xse.csrq<''" + JString.GMTToLocal(_jzsj).AddDays(1).ToString("yyyy-MM-dd") + "''");
                    }
                    if (!String.IsNullOrEmpty(requst["xm"]))
                    {
                        // Text filters are exact matches. Each request value passes through
                        // SqlTextNested before it goes between the quotes.
                        _SqlWhere.Append(" and xse.xm=''" + SqlTextNested(requst["xm"]) + "''");
                    }
                    if (!String.IsNullOrEmpty(requst["xb"]))
                    {
                        _SqlWhere.Append(" and xse.xb=''" + SqlTextNested(requst["xb"]) + "''");
                    }
                    if (!String.IsNullOrEmpty(requst["fq_xm"]))
                    {
                        _SqlWhere.Append(" and xse.fq_xm=''" + SqlTextNested(requst["fq_xm"]) + "''");
                    }
                    if (!String.IsNullOrEmpty(requst["mq_xm"]))
                    {
                        _SqlWhere.Append(" and xse.mq_xm=''" + SqlTextNested(requst["mq_xm"]) + "''");
                    }
                    if (!String.IsNullOrEmpty(requst["zdjg"]))
                    {
                        _SqlWhere.Append(" and zdjl.zdjg=''" + SqlTextNested(requst["zdjg"]) + "''");
                    }

                   
                    // hklb compares the child's hkdz_dqid with prefixes of the operator's own dqid
                    // of length 2, 4 and 6. A missing or unlisted value adds no condition. Cases
                    // that take a 6-character prefix throw when dqid is shorter, and the catch
                    // reports it.
                    switch (requst["hklb"])
                    {
                        case "县内":
                            // In-county means sharing the operator's first 6 characters.
                            _SqlWhere.Append(" and xse.hkdz_dqid like ''" + currentOperator.dqid.Substring(0, 6) + "%''");
                            break;
                        case "县外":
                            // Same 2-character prefix but a different 6-character prefix. This
                            // yields the same condition as 省内县外 below.
                            _SqlWhere.Append(" and (xse.hkdz_dqid like ''" + currentOperator.dqid.Substring(0, 2) + "%'' and xse.hkdz_dqid not like ''" + currentOperator.dqid.Substring(0, 6) + "%'') ");
                            break;
                        case "市内":
                            // The 4-character prefix already implies the 2-character one, so this
                            // matches the same rows as the 4-character test alone. 市内 yields the
                            // same condition as that test, and 市外 yields the same condition as
                            // 省内市外.
                            _SqlWhere.Append(" and (xse.hkdz_dqid like ''" + currentOperator.dqid.Substring(0, 2) + "%'' and xse.hkdz_dqid  like ''" + currentOperator.dqid.Substring(0, 4) + "%'') ");
                            break;
                        case "市外":
                            _SqlWhere.Append(" and (xse.hkdz_dqid like ''" + currentOperator.dqid.Substring(0, 2) + "%'' and xse.hkdz_dqid not like ''" + currentOperator.dqid.Substring(0, 4) + "%'') ");
                            break;
                        case "市内县外":
                            _SqlWhere.Append(" and (xse.hkdz_dqid like ''" + currentOperator.dqid.Substring(0, 2) + "%'' and xse.hkdz_dqid  like ''" + currentOperator.dqid.Substring(0, 4) + "%'' and xse.hkdz_dqid not  like ''" + currentOperator.dqid.Substring(0, 6) + "%'') ");
                            break;
                        case "省外":
                            // Only the 2-character prefix is tested here, so dqid needs at least 2
                            // characters for this case.
                            _SqlWhere.Append(" and xse.hkdz_dqid not like ''" + currentOperator.dqid.Substring(0, 2) + "%''");
                            break;
                        case "省内县外":
                            _SqlWhere.Append(" and (xse.hkdz_dqid like ''" + currentOperator.dqid.Substring(0, 2) + "%'' and  xse.hkdz_dqid not like ''" + currentOperator.dqid.Substring(0, 6) + "%'')");
                            break;
                        case "省内市外":
                            _SqlWhere.Append(" and (xse.hkdz_dqid like ''" + currentOperator.dqid.Substring(0, 2) + "%'' and xse.hkdz_dqid not like ''" + currentOperator.dqid.Substring(0, 4) + "%'')");
                            break;
                    }
                  
                
            
                    //指定区域
                    String _dqguid = SqlTextNested(JString.ShorDqid(requst["dqid"]));
                    String _dqfieldName = requst["dqlx"];
                    // These two conditions are added on every call, whatever filters came in. They
                    // restrict results to xse rows with zt=0 that carry the operator's yhid.
                    _SqlWhere.Append(" and  xse.zt=0  and xse.yhid=''" + currentOperator.yhid + "'' ");
                    // dqlx picks which location column or columns the shortened dqid is
                    // prefix-matched against. Any other value, including none, adds no location
                    // condition, although _dqguid is still computed.
                    switch (_dqfieldName)
                    {
                        case "hkdz":
                            _SqlWhere.Append(" and xse.hkdz_dqid like ''" + _dqguid + "%''");
                            break;
                        case "jtzz":
                            _SqlWhere.Append(" and xse.jtzz_dqid like ''" + _dqguid + "%''");
                            break;
                        case "gsd":
                            _SqlWhere.Append(" and xse.gsd_dqid like ''" + _dqguid + "%''");
                            break;
                        case "mq_hkdz":
                            // The mother's hkdz location lives in a separate table, so it is
                            // matched through an etid subquery on rows with zt=0.
                            _SqlWhere.Append(" and xse.etid in (select etid from " + JDBGeneral.DbHelper._ET + ".dbo.sj_et_xse_jbqk where zt=0 and mq_hkdz_dqid like ''" + _dqguid + "%'')");
                            break;
                        case "or":
                            _SqlWhere.Append(" and (  xse.jtzz_dqid like ''" + _dqguid + "%'' or xse.hkdz_dqid like ''" + _dqguid + "%'')");
                            break;
                        case "and":
                            _SqlWhere.Append(" and ( xse.jtzz_dqid like ''" + _dqguid + "%'' and xse.hkdz_dqid like ''" + _dqguid + "%'')");
                            break;
                    }

                    // Opens a parenthesised OR group only when jsyyid is present. gsdwid and
                    // zddwid just add alternatives inside it and are ignored when jsyyid is
                    // absent. For example, jsyyid=A with zddwid=B keeps rows where xse.jsyyid is A
                    // or zdjl.zddwid is B.
                    if (!String.IsNullOrEmpty(requst["jsyyid"]))
                    {
                        _SqlWhere.Append(" and ( xse.jsyyid = ''" + SqlTextNested(requst["jsyyid"]) + "''");
                        if (!String.IsNullOrEmpty(requst["gsdwid"]))
                        {
                            _SqlWhere.Append(" or  xse.gsdwid = ''" + SqlTextNested(requst["gsdwid"]) + "''");
                        }
                        if (!String.IsNullOrEmpty(requst["zddwid"]))
                        {
                            _SqlWhere.Append(" or  zdjl.zddwid = ''" + SqlTextNested(requst["zddwid"]) + "''");
                        }
                        _SqlWhere.Append(")");
                    }
                    // Same pattern: hkdz_dqid only widens a gsd_dqid match and is ignored on its
                    // own.
                    if (!String.IsNullOrEmpty(requst["gsd_dqid"]))
                    {
                        _SqlWhere.Append(" and ( xse.gsd_dqid = ''" + SqlTextNested(requst["gsd_dqid"]) + "''");
                        if (!String.IsNullOrEmpty(requst["hkdz_dqid"]))
                        {
                            _SqlWhere.Append(" or  xse.hkdz_dqid = ''" + SqlTextNested(requst["hkdz_dqid"]) + "''");
                        }
                        _SqlWhere.Append(")");
                    }
                     // Inner joins keep a child only when it has both a zdjl row and a jbzl row
                     // with zt=0. A child with several such rows appears once per combination.
                     _tables = String.Concat(" ", JDBGeneral.DbHelper._ET, ".dbo.sj_et_xse xse    inner join ", JDBGeneral.DbHelper._ET, ".dbo.sj_et_xxb_zdjl zdjl  on zdjl.etid=xse.etid and zdjl.zt=0 inner join " , JDBGeneral.DbHelper._ET, ".dbo.sj_et_xxb_jbzl jbzl  on jbzl.etid=zdjl.etid and jbzl.zt=0");
                     // Returns a few xse columns plus every zdjl column. Sort names are not
                     // checked against this list, only against the identifier pattern.
                     _fields = "xse.xm ,xse.xb,xse.fq_xm,xse.mq_xm,xse.jsyy,zdjl.*";
                    ds = JDBGeneral.JImportData.JGetDataSet(_sjids, _tables, _fields, rowStart, rowEnd, _sortName, _orderBy, _SqlWhere.ToString());
                    ds.Dispose();
                    // Grid text is appended to the shared _json buffer. The final return trims a
                    // trailing comma from it.
                    _json.Append(JGeneral.JString.DataSetToDataGrid(ds));
                    strCode = JGeneral.StatusCode._200;
                    strMsg = "数据获取成功";
                }

            }
            catch (Exception ex)
            {
                // ReplaceAll is applied to the exception message before it becomes strMsg in the
                // response.
                strMsg = JGeneral.JString.ReplaceAll(ex.Message.ToString());
            }
            //调用处理函数
            return JGeneral.JString.CallBackCode(strCode, strMsg, "data", _json.ToString().TrimEnd(','));
        }

        /// <summary>
        /// 结案个案信息表
        /// </summary>
        /// <returns></returns>
        public string GetJbzlGrid()
        {

            try
            {
                // Same flow as GetZdjlGrid, but the browse right is checked on sj_et_xxb_jbzl. The
                // default sort is newest jbzl.jdrq first.
                if (BusinessLogic.bLoginCzy.AppCheckOperator(currentOperator, "sj_et_xxb_jbzl", "browse", ref strCode, ref strMsg))
                {

                    String _fields = String.Empty;
                    String _tables = String.Empty;
                    String _orderBy = "desc";
                    String _sortName = "jbzl.jdrq";
                    String _sjids = "jbzl.sjid";
                    DataSet ds = new DataSet();
                    StringBuilder _SqlWhere = new StringBuilder();

                    //指定页
                    if (!String.IsNullOrEmpty(requst["page"]))
                    {
                        _pageCurrent = Convert.ToInt32(requst["page"]);
                    }
                    //指定每页的记录数
                    if (!String.IsNullOrEmpty(requst["pageSize"]))
                    {
                        _pageSize = Convert.ToInt32(requst["pageSize"]);
                        if (_pageSize < 1) _pageSize = 1500;
                        if (!String.IsNullOrEmpty(requst["sortOrder"]) && IsSafeIdentifierSort(requst["sortOrder"], requst["sortName"]))
                        {
                            _orderBy = requst["sortOrder"];
                            _sortName = requst["sortName"];
                        }
                    }
                    //显示一个范围时，使用
                    if (_pageCurrent > 0)
                    {
                        rowStart = (_pageCurrent - 1) * _pageSize + 1;
                        rowEnd = _pageCurrent * _pageSize;
                    }

                    String _kssj = String.Empty;
                    String _jzsj = String.Empty;
                    // The jdrq range uses the same "start,end" and next-day upper bound rule as
                    // zdsj above.
                    if (!String.IsNullOrEmpty(requst["jdrq"]))
                    {
                        _kssj = requst["jdrq"].Split(',').Length > 0 ? requst["jdrq"].Split(',')[0] : "";
                        _jzsj = requst["jdrq"].Split(',').Length > 1 ? requst["jdrq"].Split(',')[1] : "";
                        if (!String.IsNullOrEmpty(_kssj))
                            _SqlWhere.Append(" and jbzl.jdrq>=''" + JString.GMTToLocal(_kssj).ToString("yyyy-MM-dd") + "''");
                        if (!String.IsNullOrEmpty(_jzsj))
                            _SqlWhere.Append(" and jbzl.jdrq<''" + JString.GMTToLocal(_jzsj).AddDays(1).ToString("yyyy-MM-dd") + "''");
                    }
                    if (!String.IsNullOrEmpty(requst["csrq"]))
                    {
                        _kssj = requst["csrq"].Split(',').Length > 0 ? requst["csrq"].Split(',')[0] : "";
                        _jzsj = requst["csrq"].Split(',').Length > 1 ? requst["csrq"].Split(',')[1] : "";
                        if (!String.IsNullOrEmpty(_kssj))
                            _SqlWhere.Append(" and xse.csrq>=''" + JString.GMTToLocal(_kssj).ToString("yyyy-MM-dd") + "''");
                        if (!String.IsNullOrEmpty(_jzsj))
                            _SqlWhere.Append(" and xse.csrq<''" + JString.GMTToLocal(_jzsj).AddDays(1).ToString("yyyy-MM-dd") + "''");
                    }
                    if (!String.IsNullOrEmpty(requst["xm"]))
                    {
                        _SqlWhere.Append(" and xse.xm=''" + SqlTextNested(requst["xm"]) + "''");
                    }
                    if (!String.IsNullOrEmpty(requst["xb"]))
                    {
                        _SqlWhere.Append(" and xse.xb=''" + SqlTextNested(requst["xb"]) + "''");
                    }
                    if (!String.IsNullOrEmpty(requst["fq_xm"]))
                    {
                        _SqlWhere.Append(" and xse.fq_xm=''" + SqlTextNested(requst["fq_xm"]) + "''");
                    }
                    if (!String.IsNullOrEmpty(requst["mq_xm"]))
                    {
                        _SqlWhere.Append(" and xse.mq_xm=''" + SqlTextNested(requst["mq_xm"]) + "''");
                    }
                    if (!String.IsNullOrEmpty(requst["fmfs"]))
                    {
                        _SqlWhere.Append(" and xse.fmfs=''" + SqlTextNested(requst["fmfs"]) + "''");
                    }

                    switch (requst["hklb"])
                    {
                        case "县内":
                            _SqlWhere.Append(" and xse.hkdz_dqid like ''" + currentOperator.dqid.Substring(0, 6) + "%''");
                            break;
                        case "县外":
                            _SqlWhere.Append(" and (xse.hkdz_dqid like ''" + currentOperator.dqid.Substring(0, 2) + "%'' and xse.hkdz_dqid not like ''" + currentOperator.dqid.Substring(0, 6) + "%'') ");
                            break;
                        case "市内":
                            _SqlWhere.Append(" and (xse.hkdz_dqid like ''" + currentOperator.dqid.Substring(0, 2) + "%'' and xse.hkdz_dqid  like ''" + currentOperator.dqid.Substring(0, 4) + "%'') ");
                            break;
                        case "市外":
                            _SqlWhere.Append(" and (xse.hkdz_dqid like ''" + currentOperator.dqid.Substring(0, 2) + "%'' and xse.hkdz_dqid not like ''" + currentOperator.dqid.Substring(0, 4) + "%'') ");
                            break;
                        case "市内县外":
                            _SqlWhere.Append(" and (xse.hkdz_dqid like ''" + currentOperator.dqid.Substring(0, 2) + "%'' and xse.hkdz_dqid  like ''" + currentOperator.dqid.Substring(0, 4) + "%'' and xse.hkdz_dqid not  like ''" + currentOperator.dqid.Substring(0, 6) + "%'') ");
                            break;
                        case "省外":
                            _SqlWhere.Append(" and xse.hkdz_dqid not like ''" + currentOperator.dqid.Substring(0, 2) + "%''");
                            break;
                        case "省内县外":
                            _SqlWhere.Append(" and (xse.hkdz_dqid like ''" + currentOperator.dqid.Substring(0, 2) + "%'' and  xse.hkdz_dqid not like ''" + currentOperator.dqid.Substring(0, 6) + "%'')");
                            break;
                        case "省内市外":
                            _SqlWhere.Append(" and (xse.hkdz_dqid like ''" + currentOperator.dqid.Substring(0, 2) + "%'' and xse.hkdz_dqid not like ''" + currentOperator.dqid.Substring(0, 4) + "%'')");
                            break;
                    }
                    if (!String.IsNullOrEmpty(requst["jdys"]))
                    {
                        _SqlWhere.Append(" and jbzl.jdys=''" + SqlTextNested(requst["jdys"]) + "''");
                    }
                    if (!String.IsNullOrEmpty(requst["nl"]))
                    {
                        // Age buckets compare jbzl.nl. 1-3岁 is half-open, so nl=1 matches both 1岁
                        // and 1-3岁, while nl=3 matches only 3岁. Ages 4 to 6 have no bucket of
                        // their own, and an unlisted value adds nothing.
                        switch (requst["nl"])
                        {
                            case "1岁":
                                _SqlWhere.Append(" and jbzl.nl=1 ");
                                break;
                            case "1-3岁":
                                _SqlWhere.Append(" and jbzl.nl>=1 and jbzl.nl<3 ");
                                break;
                            case "3岁":
                                _SqlWhere.Append(" and jbzl.nl=3");
                                break;
                            case "7岁":
                                _SqlWhere.Append(" and jbzl.nl=7");
                                break;
                            case "7岁以上":
                                _SqlWhere.Append(" and jbzl.nl>7");
                                break;
                        }
                    }
                    //指定区域
                    String _dqguid = SqlTextNested(JString.ShorDqid(requst["dqid"]));
                    String _dqfieldName = requst["dqlx"];
                    _SqlWhere.Append(" and  xse.zt=0  and xse.yhid=''" + currentOperator.yhid + "'' ");
                    switch (_dqfieldName)
                    {
                        case "hkdz":
                            _SqlWhere.Append(" and xse.hkdz_dqid like ''" + _dqguid + "%''");
                            break;
                        case "jtzz":
                            _SqlWhere.Append(" and xse.jtzz_dqid like ''" + _dqguid + "%''");
                            break;
                        case "gsd":
                            _SqlWhere.Append(" and xse.gsd_dqid like ''" + _dqguid + "%''");
                            break;
                        case "mq_hkdz":
                            _SqlWhere.Append(" and xse.etid in (select etid from " + JDBGeneral.DbHelper._ET + ".dbo.sj_et_xse_jbqk where zt=0 and mq_hkdz_dqid like ''" + _dqguid + "%'')");
                            break;
                        case "or":
                            _SqlWhere.Append(" and (  xse.jtzz_dqid like ''" + _dqguid + "%'' or xse.hkdz_dqid like ''" + _dqguid + "%'')");
                            break;
                        case "and":
                            _SqlWhere.Append(" and ( xse.jtzz_dqid like ''" + _dqguid + "%'' and xse.hkdz_dqid like ''" + _dqguid + "%'')");
                            break;
                    }
                    // An empty ja or 不限 leaves closure status unfiltered. 已结案 maps to ja=1, 未结案 to
                    // ja=0, and any other text adds nothing.
                    if (!String.IsNullOrEmpty(requst["ja"])&&requst["ja"]!="不限")
                    {
                        if (requst["ja"] == "已结案")
                            _SqlWhere.Append(" and jbzl.ja=1");
                        else if (requst["ja"]=="未结案")_SqlWhere.Append(" and jbzl.ja=0");
                    }
                        // jbzlEt is left-joined, so a child without a matching jbzlEt row has a
                        // null yeyid. Such a child is dropped whenever this filter is given.
                        if (!String.IsNullOrEmpty(requst["yeyid"]))
                    {
                        _SqlWhere.Append(" and jbzlEt.yeyid=''" + SqlTextNested(requst["yeyid"]) + "''");
                    }
                    if (!String.IsNullOrEmpty(requst["jddwid"]))
                    {
                        // OR group on the unit columns, opened only by jddwid. gsdwid compares
                        // against xse.gsdwid, and gldwid is compared with the same jbzl.jddwid
                        // column as jddwid. For example, jddwid=A with gldwid=B keeps rows where
                        // jbzl.jddwid is A or B.
                        _SqlWhere.Append(" and ( jbzl.jddwid = ''" + SqlTextNested(requst["jddwid"]) + "''");
                        if (!String.IsNullOrEmpty(requst["gsdwid"]))
                        {
                            _SqlWhere.Append(" or  xse.gsdwid = ''" + SqlTextNested(requst["gsdwid"]) + "''");
                        }
                        if (!String.IsNullOrEmpty(requst["gldwid"]))
                        {
                            _SqlWhere.Append(" or  jbzl.jddwid = ''" + SqlTextNested(requst["gldwid"]) + "''");
                        }
                        {
                            // The bare braces only scope the append. The group is always closed
                            // once jddwid opened it.
                            _SqlWhere.Append(")");
                        }
                    }
                    if (!String.IsNullOrEmpty(requst["gsd_dqid"]))
                    {
                        _SqlWhere.Append(" and ( xse.gsd_dqid = ''" + SqlTextNested(requst["gsd_dqid"]) + "''");
                        if (!String.IsNullOrEmpty(requst["hkdz_dqid"]))
                        {
                            _SqlWhere.Append(" or  xse.hkdz_dqid = ''" + SqlTextNested(requst["hkdz_dqid"]) + "''");
                        }
                        {
                            _SqlWhere.Append(")");
                        }
                    }
                    // xse is left-joined to jbzlEt and inner-joined to jbzl. A child therefore
                    // needs a jbzl row with zt=0 but may lack a jbzlEt row.
                    _tables = String.Concat(" ", JDBGeneral.DbHelper._ET, ".dbo.sj_et_xse xse    left join ", JDBGeneral.DbHelper._ET, ".dbo.sj_etbj_jbzl jbzlEt  on jbzlEt.etid=xse.etid and jbzlEt.zt=0 inner join ", JDBGeneral.DbHelper._ET, ".dbo.sj_et_xxb_jbzl jbzl  on jbzl.etid=xse.etid and jbzl.zt=0");
                    // Only jbzlEt columns are returned. For a child with no jbzlEt match, every
                    // returned column is null even though the row counts toward the page.
                    _fields = "jbzlEt.*";
                    ds = JDBGeneral.JImportData.JGetDataSet(_sjids, _tables, _fields, rowStart, rowEnd, _sortName, _orderBy, _SqlWhere.ToString());
                    ds.Dispose();
                    _json.Append(JGeneral.JString.DataSetToDataGrid(ds));
                    strCode = JGeneral.StatusCode._200;
                    strMsg = "数据获取成功";
                }

            }
            catch (Exception ex)
            {
                strMsg = JGeneral.JString.ReplaceAll(ex.Message.ToString());
            }
            //调用处理函数
            return JGeneral.JString.CallBackCode(strCode, strMsg, "data", _json.ToString().TrimEnd(','));
        }

        /// <summary>
        /// Gatekeeper for caller-supplied sort values, since both are placed into the query as
        /// text. Null for either argument gives false.
        /// </summary>
        private static bool IsSafeIdentifierSort(string sortOrder, string sortName)
        {
            if (sortOrder == null || sortName == null) return false;
            string order = sortOrder.Trim().ToLowerInvariant();
            // The order is trimmed and compared case-insensitively against asc and desc. The
            // callers then store the untrimmed request value. The name must start with a letter or
            // underscore and contain only letters, digits, underscores and dots. "zdjl.zdsj"
            // passes, while "zdsj desc" fails on the space.
            return (order == "asc" || order == "desc") && Regex.IsMatch(sortName, "^[A-Za-z_][A-Za-z0-9_.]*$");
        }
    }
}
