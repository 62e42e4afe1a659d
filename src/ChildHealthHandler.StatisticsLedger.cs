/*
 * Builds a filtered, sorted and paged grid of child statistics-ledger rows from the request's
 * query parameters and returns it as a JSON callback string. BuildRecordGrid first checks the
 * operator's browse permission, then turns the page values into a row window and each filter
 * parameter into an " and ..." fragment appended to one where-clause builder. The finished clause,
 * window and sort go to JImportData.JGetDataSet against a view picked by cxlb. The two private
 * helpers clean the text values and the sort column name before they are joined into that SQL
 * text.
 */
using System;
using System.Data;
using System.Text;
using System.Web;
using DataModels;
using JDBGeneral;
using JGeneral;
using Newtonsoft.Json;
using eroStandComm;
using BusinessLogic;

namespace AppEtbj
{
    public partial class ChildHealthHandler
    {
        #region   儿童统计台账管理
        /// <summary>
        /// Returns the callback text from JString.CallBackCode in every case; strCode and strMsg
        /// come from the permission check, the success branch or the exception handler.
        /// </summary>
        public string BuildRecordGrid()
        {
            try
            {

                // When the check fails no query runs, and the reply carries whatever code and
                // message the check wrote through its ref arguments.
                if (bLoginCzy.AppCheckOperator(currentOperator, "sj_et_tzda", "browse", ref strCode, ref strMsg))
                {
                    string columnstr = string.Empty;
                    string tabname = string.Empty;
                    // Defaults give newest birth date first (csrq desc) when the request sends no
                    // sort.
                    string orderBy = "desc";
                    string sortName = "csrq";
                    string tabBase = "etid";
                    DataSet ds = new DataSet();
                    StringBuilder swhere = new StringBuilder();

                    string cxlb = requst["cxlb"];

                    #region  分页
                    if (!string.IsNullOrEmpty(requst["page"]))
                    {
                        _pageCurrent = Convert.ToInt32(requst["page"]);
                    }

                    if (!string.IsNullOrEmpty(requst["pageSize"]))
                    {
                        _pageSize = Convert.ToInt32(requst["pageSize"]);

                        // A zero or negative pageSize falls back to 1500 rows per page.
                        if (_pageSize < 1)
                        {
                            _pageSize = 1500;
                        }

                        // Sort options are read only inside the pageSize branch, so a request
                        // without pageSize keeps csrq desc even if it sends sortOrder and
                        // sortName.
                        if (!string.IsNullOrEmpty(requst["sortOrder"]))
                        {
                            // Any sortOrder other than a case-insensitive "asc" becomes "desc".
                            orderBy = string.Equals(requst["sortOrder"], "asc", StringComparison.OrdinalIgnoreCase) ? "asc" : "desc";

                            sortName = SafeSortNameNoDot(requst["sortName"]);

                        }
                    }

                    // Example: page=3, pageSize=20 gives rowStart=41 and rowEnd=60; with page 0 or
                    // absent, rowStart and rowEnd keep their current field values.
                    if (_pageCurrent > 0)
                    {
                        rowStart = (_pageCurrent - 1) * _pageSize + 1;
                        rowEnd = _pageCurrent * _pageSize;
                    }

                    #endregion

                    #region   取值
                    if (!string.IsNullOrEmpty(requst["csrq"]))
                    {
                        // csrq holds "start,end"; the start is the first comma part, and the end
                        // is the second part only when one exists.
                        string cjriq = requst["csrq"].Split(',').Length > 0 ? requst["csrq"].Split(',')[0] : "";
                        string cjrqjz = requst["csrq"].Split(',').Length > 1 ? requst["csrq"].Split(',')[1] : "";
                        if (!string.IsNullOrEmpty(cjriq))
                        {
                            swhere.Append(" and csrq>=''" + JGeneral.JString.GMTToLocal(cjriq).ToString("yyyy-MM-dd") + "''");
                        }
                        if (!string.IsNullOrEmpty(cjrqjz))
                        {
                            // The end day is moved forward one day and compared with "<", so every
                            // row on the end date itself is included.
                            swhere.Append(" and csrq<''" + JGeneral.JString.GMTToLocal(cjrqjz).AddDays(1).ToString("yyyy-MM-dd") + "''");
                        }
                    }

                    if (!string.IsNullOrEmpty(requst["kh"]))
                    {
                        // Each text literal is wrapped in doubled single quotes, the form a quote
                        // takes inside a SQL string literal, and SafeSqlValue strips any quotes
                        // from the request value.
                        swhere.Append("" + " and kh=''" + SafeSqlValue(requst["kh"]) + "'' ");
                    }

                    if (!string.IsNullOrEmpty(requst["xm"]))
                    {
                        swhere.Append("" + " and xm=''" + SafeSqlValue(requst["xm"]) + "'' ");
                    }


                    if (!string.IsNullOrEmpty(requst["xb"]))
                    {
                        swhere.Append("" + " and xb=''" + SafeSqlValue(requst["xb"]) + "'' ");
                    }

                    if (!string.IsNullOrEmpty(requst["mq_xm"]))
                    {
                        swhere.Append("" + " and mq_xm=''" + SafeSqlValue(requst["mq_xm"]) + "'' ");
                    }

                    if (!string.IsNullOrEmpty(requst["fq_xm"]))
                    {
                        swhere.Append("" + " and fq_xm=''" + SafeSqlValue(requst["fq_xm"]) + "'' ");
                    }


                    if (!string.IsNullOrEmpty(requst["gsdwid"]))
                    {
                        swhere.Append("" + " and gsdwid=''" + SafeSqlValue(requst["gsdwid"]) + "'' ");
                    }

                    if (!string.IsNullOrEmpty(requst["ja"]))
                    {
                        // Only the two exact labels add a ja condition; any other value adds
                        // nothing.
                        if (requst["ja"] == "已结案") swhere.Append(" and ja=1 ");
                        if (requst["ja"] == "未结案") swhere.Append(" and ja=0 ");
                    }



                    string hklb = requst["hklb"];
                    if (!string.IsNullOrEmpty(hklb))
                    {
                        // Each case compares the household region hkdz_dqid with prefixes of
                        // length 2, 4 or 6 of the operator's own dqid, so that dqid must have at
                        // least six characters; "不限" and unknown values add no condition.
                        switch (hklb)
                        {
                            case "县内": swhere.Append(" and hkdz_dqid like ''" + currentOperator.dqid.Substring(0, 6) + "%''"); break;
                            case "县外": swhere.Append(" and (hkdz_dqid like ''" + currentOperator.dqid.Substring(0, 2) + "%'' and hkdz_dqid not like ''" + currentOperator.dqid.Substring(0, 6) + "%'') "); break;
                            case "市内": swhere.Append(" and (hkdz_dqid like ''" + currentOperator.dqid.Substring(0, 2) + "%'' and hkdz_dqid  like ''" + currentOperator.dqid.Substring(0, 4) + "%'') "); break;
                            case "市外": swhere.Append(" and (hkdz_dqid like ''" + currentOperator.dqid.Substring(0, 2) + "%'' and hkdz_dqid not like ''" + currentOperator.dqid.Substring(0, 4) + "%'') "); break;
                            case "省外": swhere.Append(" and hkdz_dqid not like ''" + currentOperator.dqid.Substring(0, 2) + "%''"); break;
                            case "市内县外": swhere.Append(" and (hkdz_dqid like ''" + currentOperator.dqid.Substring(0, 2) + "%'' and hkdz_dqid  like ''" + currentOperator.dqid.Substring(0, 4) + "%'' and hkdz_dqid not  like ''" + currentOperator.dqid.Substring(0, 6) + "%'') "); break;
                            case "省内县外": swhere.Append(" and (hkdz_dqid like ''" + currentOperator.dqid.Substring(0, 2) + "%'' and  hkdz_dqid not like ''" + currentOperator.dqid.Substring(0, 6) + "%'')"); break;
                            case "省内市外": swhere.Append(" and (hkdz_dqid like ''" + currentOperator.dqid.Substring(0, 2) + "%'' and hkdz_dqid not like ''" + currentOperator.dqid.Substring(0, 4) + "%'')"); break;
                            case "不限": break;
                        }
                    }


                    StringBuilder str_and = new StringBuilder();

                    // dqid is first shortened with ShorDqid only to test for emptiness; when
                    // non-empty it is replaced by RegionBusiness.GetDqid of the raw request value
                    // with quotes removed.
                    string dqid = JString.ShorDqid(requst["dqid"]);
                    if (!string.IsNullOrEmpty(dqid))
                    {
                        dqid = SafeSqlValue(RegionBusiness.GetDqid(requst["dqid"]));
                    }

                   
                    

                    string strdqid = requst["dqlx"];
                    if (!string.IsNullOrEmpty(strdqid))
                    {
                        // When dqid stayed empty, each pattern below becomes '%', which in SQL
                        // matches any non-null value in that column.
                        switch (strdqid)
                        {                          
                            case "户口地":
                                swhere.Append(" and hkdz_dqid like ''" + dqid + "%''");
                                break;
                            case "现住址":
                                swhere.Append(" and jtzz_dqid like ''" + dqid + "%''");
                                break;
                            case "管辖属地":
                                swhere.Append(" and gsd_dqid like ''" + dqid + "%''");
                                break;
                            case "以上皆可":
                                // Matches when any one of the listed region columns starts with
                                // dqid.
                                swhere.Append(" and ( fq_hkdz_dqid like ''" + dqid + "%'' or mq_hkdz_dqid like ''" + dqid + "%'' or hkdz_dqid like ''" + dqid + "%'' or dqid like ''" + dqid + "%'' or jtzz_dqid like ''"+ dqid + "%'' or hkdz_dqid like ''" + dqid + "%'')");
                                break;
                            case "以上都是":
                                // Matches only when every listed region column starts with dqid.
                                swhere.Append(" and ( fq_hkdz_dqid like ''" + dqid + "%'' and mq_hkdz_dqid like ''" + dqid + "%'' and hkdz_dqid like ''" + dqid + "%'' and dqid like ''" + dqid + "%'' and jtzz_dqid like ''" + dqid + "%'' and hkdz_dqid like ''" + dqid + "%'')");
                                break;
                            case "归属单位":
                                // Uses the operator's dwid as the prefix, not the requested
                                // region.
                                swhere.Append(" and gsdwid like ''" + currentOperator.dwid + "%''");
                                break;
                           
                            case "母亲户口地址":
                                swhere.Append(" and mq_hkdz_dqid like ''" + dqid + "%''");
                                break;
                            case "父亲户口地址":
                                swhere.Append(" and fq_hkdz_dqid like ''" + dqid + "%''");
                                break;
                        }
                    }

                    // 归属到村级
                    if (!string.IsNullOrEmpty(requst["gsd_xd"]))
                    {
                        if (requst["gsd_xd"] == "只统计归属到村级")
                        {
                            // Keeps only rows whose gsd_dqid is exactly 12 characters long; any
                            // other gsd_xd value adds nothing.
                            swhere.Append(" and len(gsd_dqid)=12 ");
                        }
                    }


                    string tznl = requst["tznl"];
                    if (!string.IsNullOrEmpty(tznl))
                    {
                        switch (tznl)
                        {
                            // "0~6" selects ages below 7, and "7+" selects 7 and up; unlisted
                            // values add no age filter.
                            case "0~6": swhere.Append(" and nl<7 "); break;
                            case "0": swhere.Append(" and nl=0 "); break;
                            case "1": swhere.Append(" and nl=1 "); break;
                            case "2": swhere.Append(" and nl=2 "); break;
                            case "3": swhere.Append(" and nl=3 "); break;
                            case "4": swhere.Append(" and nl=4 "); break;
                            case "5": swhere.Append(" and nl=5 "); break;
                            case "6": swhere.Append(" and nl=6 "); break;
                            case "7+": swhere.Append(" and nl>=7 "); break;
                        }
                    }

                    if (!string.IsNullOrEmpty(requst["delete"]))
                    {
                        // Values other than the two labels leave deleted and live rows both
                        // included.
                        if (requst["delete"] == "未删除")
                        {
                            swhere.Append("   and zt=0");
                        }
                        else if (requst["delete"] == "已删除")
                        {
                            swhere.Append("   and zt=1");
                        }
                    }

                    if (!string.IsNullOrEmpty(requst["glzt"]))
                    {
                        if (requst["glzt"] != "不限")
                        {
                            // Any glzt value other than "不限" and "已管理" filters to "未管理".
                            if (requst["glzt"] == "已管理")
                            {
                                swhere.Append(" and glzt=''已管理''");
                            }
                            else
                            {
                                swhere.Append(" and glzt=''未管理''");
                            }
                        }

                    }
                    if (!string.IsNullOrEmpty(requst["gldt"]))
                    {
                        if (requst["gldt"] != "不限")
                        {
                            // "在管" requires a non-null lrgldwmc; any other value except "不限" is
                            // matched literally against ly.
                            if (requst["gldt"] == "在管")
                            {
                                swhere.Append(" and lrgldwmc is not null");
                            }
                            else
                            {
                                swhere.Append(" and ly=''" + SafeSqlValue(requst["gldt"]) + "''");
                            }
                        }
                    }
                    if (!string.IsNullOrEmpty(requst["tznf"]))
                    {
                        if (requst["tznf"] != "不限") swhere.Append(" and nf=''" + SafeSqlValue(requst["tznf"]) + "'' ");
                    }


                    string tzlb = requst["tzlb"];
                    if (!string.IsNullOrEmpty(tzlb))
                    {
                        if (tzlb != "不限")
                        {
                            // The tzlb request value is compared with the hklb column.
                            swhere.Append(" and hklb=''" + SafeSqlValue(requst["tzlb"]) + "'' ");
                        }

                    }
                    string dqhj = requst["dqhj"];
                    if (!string.IsNullOrEmpty(dqhj))
                    {
                        // Repeats four of the hklb scopes; when both hklb and dqhj are sent their
                        // conditions are ANDed together.
                        switch (dqhj)
                        {
                            case "县内": swhere.Append(" and hkdz_dqid like ''" + currentOperator.dqid.Substring(0, 6) + "%''"); break;
                            case "市内县外": swhere.Append(" and (hkdz_dqid like ''" + currentOperator.dqid.Substring(0, 2) + "%'' and hkdz_dqid  like ''" + currentOperator.dqid.Substring(0, 4) + "%'' and hkdz_dqid not  like ''" + currentOperator.dqid.Substring(0, 6) + "%'') "); break;
                            case "省内市外": swhere.Append(" and (hkdz_dqid like ''" + currentOperator.dqid.Substring(0, 2) + "%'' and hkdz_dqid not like ''" + currentOperator.dqid.Substring(0, 4) + "%'')"); break;
                            case "省外": swhere.Append(" and hkdz_dqid not like ''" + currentOperator.dqid.Substring(0, 2) + "%''"); break;
                        }
                    }

                    if (!string.IsNullOrEmpty(requst["zrys"]))
                    {
                        swhere.Append(" and zrys=''" + SafeSqlValue(requst["zrys"]) + "'' ");
                    }
                    #endregion

                    // cxlb picks the view; any other value leaves tabname empty.
                    if (cxlb == "tzcx")
                    {
                        tabname = DbHelper._ET + ".dbo.vw_et_tzda ";
                    }
                    else if (cxlb == "xxcx")
                    {
                        tabname = DbHelper._ET + ".dbo.vw_et_tzda_jbzl ";
                    }



                    columnstr = "*";
                    // Passes the key column etid, the view, all columns, the row window, the sort
                    // and the whole accumulated where text in one call.
                    ds = JImportData.JGetDataSet(tabBase, tabname, columnstr, rowStart, rowEnd, sortName, orderBy, swhere.ToString());
                    ds.Dispose();
                    // The grid text is appended to _json, and any trailing comma is trimmed when
                    // the reply is built.
                    _json.Append(JString.DataSetToDataGrid(ds));
                    strCode = StatusCode._200;
                    strMsg = "数据获取成功";
                }
            }
            catch (Exception ex)
            {
                // The exception message goes through ReplaceAll into strMsg while strCode keeps
                // its earlier value.
                strMsg = JGeneral.JString.ReplaceAll(ex.Message.ToString());
            }
            return JString.CallBackCode(strCode, strMsg, "data", _json.ToString().TrimEnd(','));
        }
        #endregion

        /// <summary>
        /// Removes every single quote from the value, so "O'Neil" becomes "ONeil"; null stays null.
        /// </summary>
        private static string SafeSqlValue(string value)
        {
            return value == null ? null : value.Replace("'", "");
        }

        /// <summary>
        /// Returns the name unchanged only when every character is a letter, digit or underscore,
        /// and "csrq" otherwise; "birth.date" becomes "csrq". Null returns null and an empty string
        /// comes back empty because the loop never runs. char.IsLetterOrDigit also accepts
        /// non-Latin letters such as Chinese characters.
        /// </summary>
        private static string SafeSortNameNoDot(string value)
        {
            if (value == null)
            {
                return null;
            }
            foreach (char c in value)
            {
                if (!char.IsLetterOrDigit(c) && c != '_')
                {
                    return "csrq";
                }
            }
            return value;
        }
    }
}
