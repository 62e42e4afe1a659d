/*
 * Builds two paged list queries over joined child records and returns each result as a JSON
 * callback string. Each public method reads request values from requst, sets the shared paging
 * fields _pageCurrent, _pageSize, rowStart and rowEnd, and appends " and ..." fragments to a WHERE
 * text. It then passes key, join text, field list, row range, sort and WHERE to
 * JImportData.JGetDataSet. JString.DataSetToDataGrid turns the DataSet into _json, and
 * JString.CallBackCode wraps that with strCode and strMsg. Both methods accept a sort from the
 * request only after IsSafeSortOptionalColumn approves it.
 */
using DataModels;
using BusinessLogic;
using JDBGeneral;
using JGeneral;
using System;
using System.Data;
using System.Dynamic;
using System.Text;
using System.Text.RegularExpressions;
using System.Web;

namespace AppEtbj
{
    public partial class ChildHealthHandler
    {
        /// <summary>
        /// Lists sj_et_slsc rows that have a non-empty zz_zrjgmc, each paired with any sj_et_slsc
        /// row whose zz_fid points back to it (aliased slscjz). Filters on dates, card, name,
        /// region, unit and the linked row's state are added from request values that are present.
        /// </summary>
        public String GetConsultGridJson()
        {
            try
            {
                StringBuilder stbWhere = new StringBuilder();
                String strField = string.Empty;
                string strTable = string.Empty;
                // Default sort is slsc.rq descending, keyed on slsc.scid; the request can override
                // only the sort order and column.
                string strOrder = "desc";
                string strSortName = "slsc.rq";
                string strKey = "slsc.scid";
                DataSet Ds = new DataSet();
                #region  页码初始化
                // _pageCurrent and _pageSize are fields of the partial class, so when a parameter
                // is absent the value already in the field is used.
                if (!string.IsNullOrEmpty(requst["page"]))
                {
                    _pageCurrent = Convert.ToInt32(requst["page"]);
                }
                if (!string.IsNullOrEmpty(requst["pageSize"]))
                {
                    _pageSize = Convert.ToInt32(requst["pageSize"]);
                    // Zero or negative page sizes are replaced by 1500 rather than rejected.
                    if (_pageSize < 1)
                    {
                        _pageSize = 1500;
                    }
                    // The sort order and name from the request are only read when pageSize is also
                    // sent. Both are adopted together, and only if IsSafeSortOptionalColumn
                    // accepts them.
                    if (!string.IsNullOrEmpty(requst["sortOrder"]) && IsSafeSortOptionalColumn(requst["sortOrder"], requst["sortName"]))
                    {
                        strOrder = requst["sortOrder"];
                        strSortName = requst["sortName"];
                    }

                }
                // Rows are numbered from 1: page 3 with size 20 gives rowStart 41 and rowEnd 60.
                // With page 0 or below, rowStart and rowEnd keep their earlier values.
                if (_pageCurrent > 0)
                {
                    rowStart = (_pageCurrent - 1) * _pageSize + 1;
                    rowEnd = _pageCurrent * _pageSize;
                }
                #endregion

                #region   
                string dqid = "", dqlx = "";
                // The range arrives as "start,end", and either side may be empty. Each present
                // side is converted by JString.GMTToLocal and cut to yyyy-MM-dd.
                if (!string.IsNullOrEmpty(requst["zz_zcsj"]))
                {
                    string start_zcrq = requst["zz_zcsj"].Split(',').Length > 0 ? requst["zz_zcsj"].Split(',')[0] : "";
                    string end_zcrq = requst["zz_zcsj"].Split(',').Length > 1 ? requst["zz_zcsj"].Split(',')[1] : "";
                    if (!string.IsNullOrEmpty(start_zcrq))
                    {
                        // Values are wrapped in doubled single quotes, which read as one quote
                        // only when this WHERE text sits inside another quoted SQL string. Any new
                        // fragment must keep them doubled and begin with " and".
                        stbWhere.Append(" and slsc.zz_zcsj>=''" + JString.GMTToLocal(start_zcrq).ToString("yyyy-MM-dd") + "''");
                    }
                    if (!string.IsNullOrEmpty(end_zcrq))
                    {
                        // The end bound is the next day with a strict less-than, so the whole end
                        // day is included even when the column holds a time.
                        stbWhere.Append(" and slsc.zz_zcsj<''" + JString.GMTToLocal(end_zcrq).AddDays(1).ToString("yyyy-MM-dd") + "''");
                    }

                }
                if (!string.IsNullOrEmpty(requst["zz_qxsj"]))
                {
                    string start_qxsj = requst["zz_qxsj"].Split(',').Length > 0 ? requst["zz_qxsj"].Split(',')[0] : "";
                    string end_qxsj = requst["zz_qxsj"].Split(',').Length > 1 ? requst["zz_qxsj"].Split(',')[1] : "";
                    if (!string.IsNullOrEmpty(start_qxsj))
                    {
                        // slscjz comes from a left join, so a condition on its columns in WHERE
                        // keeps only rows that have a linked row; a null value fails the
                        // comparison.
                        stbWhere.Append(" and slscjz.zz_qxsj>=''" + JString.GMTToLocal(start_qxsj).ToString("yyyy-MM-dd") + "''");
                    }
                    if (!string.IsNullOrEmpty(end_qxsj))
                    {
                        stbWhere.Append(" and slscjz.zz_qxsj<''" + JString.GMTToLocal(end_qxsj).AddDays(1).ToString("yyyy-MM-dd") + "''");
                    }

                }
                if (!string.IsNullOrEmpty(requst["kh"]))
                {
                    // Free text from the request goes through SqlTextNested before being placed
                    // between the doubled quotes.
                    stbWhere.Append(" and jbzl.kh=''" + SqlTextNested(requst["kh"].ToString()) + "''");
                }
                if (!string.IsNullOrEmpty(requst["xm"]))
                {
                    stbWhere.Append(" and xse.xm=''" + SqlTextNested(requst["xm"].ToString()) + "''");
                }
                dqid = requst["dqid"];
                dqlx = requst["dqlx"];
                if (!string.IsNullOrEmpty(dqid))
                {
                    // The request region id is first passed through RegionBusiness.GetDqid and
                    // then looked up for the current operator's yhid.
                    dqid = RegionBusiness.GetDqid(requst["dqid"]);
                    AdminRegion xtgl_xzdq = RegionBusiness.GetModel(currentOperator.yhid, dqid);
                    // If no region is returned, or dqlx matches no case below, no region condition
                    // is added at all.
                    if (xtgl_xzdq != null)
                    {
                        string str_dqid = JString.ShorDqid(xtgl_xzdq.dqid);
                        // Each case matches a prefix of the region id from JString.ShorDqid
                        // against one address column with LIKE 'prefix%'.
                        switch (dqlx)
                        {
                            case "户口地":
                                stbWhere.Append(" and xse.hkdz_dqid like ''" + str_dqid + "%''");
                                break;
                            case "现住址":
                                stbWhere.Append(" and  xse.jtzz_dqid like ''" + str_dqid + "%''");
                                break;
                            case "管辖属地":
                                stbWhere.Append(" and  xse.gsd_dqid like ''" + str_dqid + "%''");
                                break;
                            case "母亲户口地":
                                stbWhere.Append(" and  jbqk.mq_hkdz_dqid like ''" + str_dqid + "%''");
                                break;
                            case "以上都是":
                                // "以上都是" requires both hkdz_dqid and jtzz_dqid to match; "以上皆可"
                                // below accepts either one.
                                stbWhere.Append(" and ( xse.hkdz_dqid like ''" + str_dqid + "%'' and xse.jtzz_dqid like ''" + str_dqid + "%'' )");
                                break;
                            case "以上皆可":
                                stbWhere.Append(" and ( xse.hkdz_dqid like ''" + str_dqid + "%'' or xse.jtzz_dqid like ''" + str_dqid + "%'' )");
                                break;
                        }
                    }

                }
                if (!string.IsNullOrEmpty(requst["dwid"]))
                {
                    stbWhere.Append(" and slsc.dwid=''" + SqlTextNested(requst["dwid"].ToString()) + "''");
                }
                if (!string.IsNullOrEmpty(requst["jzlx"]))
                {
                    // Only the two listed values filter on zz_qxzz (1 or 0); any other non-empty
                    // value adds nothing.
                    if (requst["jzlx"] == "已接诊")
                        stbWhere.Append(" and slscjz.zz_qxzz=1");
                    else if (requst["jzlx"] == "待接诊")
                        stbWhere.Append(" and slscjz.zz_qxzz=0");
                }
                if (!string.IsNullOrEmpty(requst["jzdwid"]))
                {
                    stbWhere.Append(" and slscjz.dwid=''" + SqlTextNested(requst["jzdwid"].ToString()) + "''");
                }
                // isnull with an empty default makes null and empty zz_zrjgmc both fail, so only
                // rows with a value are listed.
                stbWhere.Append(" and isnull(slsc.zz_zrjgmc,'''')!='''' ");
                // The inner joins keep only children that have jbqk, jbzl and slsc rows with zt=0.
                // The left self-join links each slsc row to the rows whose zz_fid equals its scid.
                strTable = "  " + DbHelper._ET + @".dbo.sj_et_xse xse " +
                            @" inner join " + DbHelper._ET + @".dbo.sj_et_xse_jbqk jbqk on xse.etid=jbqk.etid and jbqk.zt=0 " +
                            @"  inner join " + DbHelper._ET + @".dbo.sj_etbj_jbzl jbzl on jbzl.etid=xse.etid  and jbzl.zt=0 " +
                            @"  inner join " + DbHelper._ET + @".dbo.sj_et_slsc slsc on slsc.etid=xse.etid  and slsc.zt=0 " +
                            @"  left join " + DbHelper._ET + @".dbo.sj_et_slsc slscjz on slscjz.zz_fid=slsc.scid and slscjz.zt=0 ";
                // The linked row's zz_jg, zz_qxsj and scid are aliased jz_jg, jz_sj and jzid so
                // they don't collide with the slsc.* columns. Style 23 in convert gives csrq as
                // yyyy-mm-dd.
                strField = "slscjz.zz_jg as jz_jg,slscjz.zz_qxsj as jz_sj, " +
                                " slscjz.scid as jzid,xse.xm,convert(varchar,xse.csrq,23) as csrq,xse.xb,slsc.*";

                #endregion

                // rowStart and rowEnd bound the page and strSortName with strOrder give the order;
                // the WHERE text is passed as built here.
                Ds = JImportData.JGetDataSet(strKey, strTable, strField, rowStart, rowEnd, strSortName, strOrder, stbWhere.ToString());
                Ds.Dispose();
                _json.Append(JString.DataSetToDataGrid(Ds));
                strCode = StatusCode._200;
                strMsg = "数据获取成功";
            }
            catch (Exception exp)
            {
                // Any exception, including a failed Convert.ToInt32 on page or pageSize, leaves
                // strCode unchanged and returns the message cleaned by JString.ReplaceAll.
                strMsg = JString.ReplaceAll(exp.Message);
            }

            // A trailing comma in _json is trimmed before wrapping, and _json is a shared field,
            // so anything already in it is returned too.
            return JString.CallBackCode(strCode, strMsg, "data", _json.ToString().TrimEnd(','));

        }

        /// <summary>
        /// Lists sj_et_slsc rows joined to the child and its base records, with an optional match
        /// against sj_et_tzda. Paging and sorting work as in GetConsultGridJson, with a wider set
        /// of filters.
        /// </summary>
        public String sljkGrid()
        {
            try
            {
                StringBuilder stbWhere = new StringBuilder();
                String strField = string.Empty;
                string strTable = string.Empty;
                string strOrder = "desc";
                string strSortName = "slsc.rq";
                string strKey = "slsc.scid";
                DataSet Ds = new DataSet();
                #region  页码初始化
                // The paging and sort block matches GetConsultGridJson: the same 1500 fallback,
                // and sort values are read only together with pageSize.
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
                    if (!string.IsNullOrEmpty(requst["sortOrder"]) && IsSafeSortOptionalColumn(requst["sortOrder"], requst["sortName"]))
                    {
                        strOrder = requst["sortOrder"];
                        strSortName = requst["sortName"];
                    }

                }
                if (_pageCurrent > 0)
                {
                    rowStart = (_pageCurrent - 1) * _pageSize + 1;
                    rowEnd = _pageCurrent * _pageSize;
                }
                #endregion

                #region  添加查询
                if (!string.IsNullOrEmpty(requst["kh"]))
                {
                    stbWhere.Append(" and jbzl.kh=''" + SqlTextNested(requst["kh"].ToString()) + "''");
                }
                if (!string.IsNullOrEmpty(requst["xm"]))
                {
                    stbWhere.Append(" and xse.xm=''" + SqlTextNested(requst["xm"].ToString()) + "''");
                }
                if (!string.IsNullOrEmpty(requst["ywmc"]))
                {
                    // The ywmc request value filters the sjmc column.
                    stbWhere.Append(" and slsc.sjmc=''" + SqlTextNested(requst["ywmc"].ToString()) + "''");
                }
                if (!string.IsNullOrEmpty(requst["xb"]))
                {
                    stbWhere.Append(" and xse.xb=''" + SqlTextNested(requst["xb"].ToString()) + "''");
                }
                string hklb = requst["hklb"];
                // hklb compares hkdz_dqid with prefixes of the operator's own dqid, 2, 4 or 6
                // characters long. Any other value, or none, adds no condition.
                switch (hklb)
                {
                    case "县内":
                        // Substring throws if currentOperator.dqid is shorter than the prefix
                        // length; the catch then returns that message instead of data.
                        stbWhere.Append(" and xse.hkdz_dqid like ''" + currentOperator.dqid.Substring(0, 6) + "%''");
                        break;
                    case "县外":
                        stbWhere.Append(" and (xse.hkdz_dqid like ''" + currentOperator.dqid.Substring(0, 2) + "%'' and xse.hkdz_dqid not like ''" + currentOperator.dqid.Substring(0, 6) + "%'') ");
                        break;
                    case "市内":
                        stbWhere.Append(" and (xse.hkdz_dqid like ''" + currentOperator.dqid.Substring(0, 2) + "%'' and xse.hkdz_dqid  like ''" + currentOperator.dqid.Substring(0, 4) + "%'') ");
                        break;
                    case "市外":
                        stbWhere.Append(" and (xse.hkdz_dqid like ''" + currentOperator.dqid.Substring(0, 2) + "%'' and xse.hkdz_dqid not like ''" + currentOperator.dqid.Substring(0, 4) + "%'') ");
                        break;
                    case "省外":
                        stbWhere.Append(" and xse.hkdz_dqid not like ''" + currentOperator.dqid.Substring(0, 2) + "%''");
                        break;
                    case "市内县外":
                        // Matches the 2- and 4-character prefixes while excluding the 6-character
                        // one.
                        stbWhere.Append(" and (xse.hkdz_dqid like ''" + currentOperator.dqid.Substring(0, 2) + "%''"
                                            + " and xse.hkdz_dqid  like ''" + currentOperator.dqid.Substring(0, 4) + "%'' and xse.hkdz_dqid not  like ''" + currentOperator.dqid.Substring(0, 6) + "%'') ");
                        break;
                    case "省内县外":
                        // Matches the 2-character prefix while excluding the 6-character one.
                        stbWhere.Append(" and (xse.hkdz_dqid like ''" + currentOperator.dqid.Substring(0, 2) + "%''"
                                           + " and  xse.hkdz_dqid not like ''" + currentOperator.dqid.Substring(0, 6) + "%'')");
                        break;
                    // This case matches the operator's 2-character prefix outside its
                    // 4-character one.
                    case "省内市外":
                        stbWhere.Append(" and (xse.hkdz_dqid like ''" + currentOperator.dqid.Substring(0, 2) + "%''"
                                           + " and xse.hkdz_dqid not like ''" + currentOperator.dqid.Substring(0, 4) + "%'')");
                        break;
                    default:
                        break;
                }
                if (!string.IsNullOrEmpty(requst["fq_xm"]))
                {
                    stbWhere.Append(" and xse.fq_xm=''" + SqlTextNested(requst["fq_xm"].ToString()) + "''");
                }
                if (!string.IsNullOrEmpty(requst["mq_xm"]))
                {
                    stbWhere.Append(" and xse.mq_xm=''" + SqlTextNested(requst["mq_xm"].ToString()) + "''");
                }
                if (!string.IsNullOrEmpty(requst["rq"]))
                {
                    string start_rq = requst["rq"].Split(',').Length > 0 ? requst["rq"].Split(',')[0] : "";
                    string end_rq = requst["rq"].Split(',').Length > 1 ? requst["rq"].Split(',')[1] : "";
                    if (!string.IsNullOrEmpty(start_rq))
                    {
                        stbWhere.Append(" and slsc.rq>=''" + JString.GMTToLocal(start_rq).ToString("yyyy-MM-dd") + "''");
                    }
                    if (!string.IsNullOrEmpty(end_rq))
                    {
                        stbWhere.Append(" and slsc.rq<''" + JString.GMTToLocal(end_rq).AddDays(1).ToString("yyyy-MM-dd") + "''");
                    }
                }
                if (!string.IsNullOrEmpty(requst["nl"]))
                {
                    // Only these three labels filter nl; "4-6岁" includes both 4 and 6, and any
                    // other value adds nothing.
                    if (requst["nl"] == "7岁以下")
                        stbWhere.Append(" and slsc.nl<7");
                    else if (requst["nl"] == "7岁及以上")
                        stbWhere.Append(" and slsc.nl>=7");
                    else if (requst["nl"] == "4-6岁")
                        stbWhere.Append(" and slsc.nl>=4  and slsc.nl<=6");
                }
                if (!string.IsNullOrEmpty(requst["tzgl"]))
                {
                    // Any non-empty tzgl keeps only children with a matching tzda row, since tzda
                    // is left-joined and is null otherwise.
                    stbWhere.Append(" and tzda.etid is not null");
                }
                string dqid = "", dqlx = "";
                dqid = requst["dqid"];
                dqlx = requst["dqlx"];
                // The region lookup and dqlx cases behave as in GetConsultGridJson.
                if (!string.IsNullOrEmpty(dqid))
                {
                    dqid = RegionBusiness.GetDqid(requst["dqid"]);
                    AdminRegion xtgl_xzdq = RegionBusiness.GetModel(currentOperator.yhid, dqid);
                    if (xtgl_xzdq != null)
                    {
                        string str_dqid = JString.ShorDqid(xtgl_xzdq.dqid);
                        switch (dqlx)
                        {
                            case "户口地":
                                stbWhere.Append(" and xse.hkdz_dqid like ''" + str_dqid + "%''");
                                break;
                            case "现住址":
                                stbWhere.Append(" and  xse.jtzz_dqid like ''" + str_dqid + "%''");
                                break;
                            case "管辖属地":
                                stbWhere.Append(" and  xse.gsd_dqid like ''" + str_dqid + "%''");
                                break;
                            case "母亲户口地":
                                stbWhere.Append(" and  jbqk.mq_hkdz_dqid like ''" + str_dqid + "%''");
                                break;

                            case "以上都是":
                                stbWhere.Append(" and ( xse.hkdz_dqid like ''" + str_dqid + "%'' and xse.jtzz_dqid like ''" + str_dqid + "%'' )");
                                break;
                            case "以上皆可":
                                stbWhere.Append(" and ( xse.hkdz_dqid like ''" + str_dqid + "%'' or xse.jtzz_dqid like ''" + str_dqid + "%'' )");
                                break;
                        }
                    }
                }
                if (!string.IsNullOrEmpty(requst["ja"]))
                {
                    // ja and zc each accept two labels mapping to 0 or 1; other values add
                    // nothing.
                    if (requst["ja"] == "未结案")
                        stbWhere.Append(" and jbzl.ja=0");
                    if (requst["ja"] == "已结案")
                        stbWhere.Append(" and jbzl.ja=1");
                }
                if (!string.IsNullOrEmpty(requst["zc"]))
                {
                    if (requst["zc"] == "已转出")
                        stbWhere.Append(" and slsc.yzz=1");
                    if (requst["zc"] == "未转出")
                        stbWhere.Append(" and slsc.yzz=0");
                }
                if (!string.IsNullOrEmpty(requst["6s_sc"]))
                {
                    // Any non-empty 6s_sc value restricts the list to nl equal to 6, whatever that
                    // value is.
                    stbWhere.Append(" and slsc.nl=6");
                }
                if (!string.IsNullOrEmpty(requst["jcdwid"]))
                {
                    stbWhere.Append(" and ( slsc.dwid = ''" + SqlTextNested(requst["jcdwid"]) + "'')");
                }
                if (!string.IsNullOrEmpty(requst["jddwid"]))
                {
                    // The parenthesis opened here is always closed below. gsdwid is OR-ed in only
                    // when jddwid is present, so gsdwid alone filters nothing.
                    stbWhere.Append(" and ( jbzl.jdyyid = ''" + SqlTextNested(requst["jddwid"]) + "''");

                    if (!string.IsNullOrEmpty(requst["gsdwid"]))
                    {
                        stbWhere.Append(" or  xse.gsdwid = ''" + SqlTextNested(requst["gsdwid"]) + "''");
                    }
                    stbWhere.Append(")");
                }
                if (!string.IsNullOrEmpty(requst["gsd_dqid"]))
                {
                    // As with jddwid, hkdz_dqid joins as an alternative only inside the gsd_dqid
                    // group and is ignored on its own.
                    stbWhere.Append(" and ( xse.gsd_dqid = ''" + SqlTextNested(requst["gsd_dqid"]) + "''");

                    if (!string.IsNullOrEmpty(requst["hkdz_dqid"]))
                    {
                        stbWhere.Append(" or  xse.hkdz_dqid = ''" + SqlTextNested(requst["hkdz_dqid"]) + "''");
                    }
                    stbWhere.Append(")");
                }

                #endregion

                // The tzda left join only serves the tzgl filter; no tzda column is selected.
                strTable = " " + DbHelper._ET + @".dbo.sj_et_xse xse " +
                            @"  inner join " + DbHelper._ET + @".dbo.sj_et_xse_jbqk jbqk on xse.etid=jbqk.etid and jbqk.zt=0 " +
                            @"  inner join " + DbHelper._ET + @".dbo.sj_etbj_jbzl jbzl on jbzl.etid=xse.etid  and jbzl.zt=0 " +
                            @"  inner join " + DbHelper._ET + @".dbo.sj_et_slsc slsc on slsc.etid=xse.etid  and slsc.zt=0 " +
                            @"  left join " + DbHelper._ET + @".dbo.sj_et_tzda tzda on tzda.etid=xse.etid and tzda.zt=0 ";
                strField = " xse.xm,xse.xb,xse.csrq,xse.mq_xm,slsc.*";

                // The result is built and wrapped the same way as in GetConsultGridJson, and the
                // same catch handles failures.
                Ds = JImportData.JGetDataSet(strKey, strTable, strField, rowStart, rowEnd, strSortName, strOrder, stbWhere.ToString());
                Ds.Dispose();
                _json.Append(JString.DataSetToDataGrid(Ds));
                strCode = StatusCode._200;
                strMsg = "数据获取成功";
            }
            catch (Exception exp)
            {
                strMsg = JString.ReplaceAll(exp.Message);
            }

            return JString.CallBackCode(strCode, strMsg, "data", _json.ToString().TrimEnd(','));

        }

        /// <summary>
        /// Accepts only "asc" or "desc" in any letter case, and a column name made solely of
        /// letters, digits, underscore and dot. For example "xse.csrq" passes but "rq desc" fails
        /// on the space. A null name passes, while a null or other order fails.
        /// </summary>
        private static bool IsSafeSortOptionalColumn(string sortOrder, string sortName)
        {
            bool orderOk = string.Equals(sortOrder, "asc", StringComparison.OrdinalIgnoreCase)
                           || string.Equals(sortOrder, "desc", StringComparison.OrdinalIgnoreCase);
            bool nameOk = sortName == null || Regex.IsMatch(sortName, @"^[A-Za-z0-9_.]+$");
            return orderOk && nameOk;
        }

    }
}
