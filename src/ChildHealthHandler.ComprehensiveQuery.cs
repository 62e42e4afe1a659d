/*
 * Grades a child's hemoglobin value and merges that grade into an existing list of findings. It
 * also looks up growth-reference rows by sex, age in months, height and reference set, returning
 * each row as a hand-built JSON string. Two paged grid queries, one for the disease dictionary and
 * one multi-purpose query whose shape is chosen by the request field lx, read request values,
 * build SQL fragments and hand them to JImportData.JGetDataSet. Status and message travel through
 * the shared members strCode and strMsg, which each public instance method sets before
 * JString.CallBackCode packs them into the response.
 */
using JGeneral;
using JDBGeneral;
using DataModels;
using BusinessLogic;
using Newtonsoft.Json;
using System;
using System.Web;
using System.Data;
using System.Text;
namespace AppEtbj
{
    /// <summary>
    /// 儿保计算
    /// </summary>
    public partial class ChildHealthHandler
    {
        /// <summary>
        /// 血色素评价
        /// </summary>
        /// <param name="xss">血色素值</param>
        /// <param name="csrq">出生日期</param>
        /// <param name="dqrq">当前日期</param>
        /// <param name="etbj_kind_xsspj">true 血红蛋白 false 血色素</param>
        /// <param name="fypj">已有的辅药评价</param>
        /// <returns>xssdj,fypj</returns>
        public Newtonsoft.Json.Linq.JObject EvaluateHemoglobin(string xss, DateTime csrq, DateTime dqrq, bool etbj_kind_xsspj,string fypj)
        {
            // xssdj stays empty when xss is empty or cannot be parsed, so no anemia grade is
            // appended further down and the result carries an empty xss_pj.
            string xssdj = string.Empty;
            string fypj_xss = string.Empty;
            Newtonsoft.Json.Linq.JObject result = new Newtonsoft.Json.Linq.JObject();
            try
            {
                if (!string.IsNullOrEmpty(xss))
                {
                    // The grade comes from pj_xss, with etbj_kind_xsspj choosing which measure is
                    // graded. Convert.ToDecimal throws FormatException for non-numeric text; the
                    // catch below turns that into strMsg, and strCode is then not set to 200.
                    xssdj = ChildBasicBusiness.pj_xss(etbj_kind_xsspj, Convert.ToDecimal(xss), csrq, dqrq);

                    if (xssdj == "正常")
                    {
                        fypj_xss = "未见异常";
                    }
                    else
                    {
                        fypj_xss = xssdj;
                    }
                    // strCode and strMsg are class members, not part of the returned JObject, so a
                    // caller must read them to know whether xss_pj is a real grade.
                    strCode = StatusCode._200;
                }

                else
                {
                    strMsg = "评价出错，请输入血色素（血红蛋白）值！";
                }
            }
            catch (Exception ex)
            {
                strMsg = JString.ReplaceAll(ex.Message);
            }

            // This cleanup runs outside the try, even after a failed grading, and fypj must not be
            // null or Contains throws outside any catch. Earlier anemia entries and the normal
            // marker are stripped before the new grade is appended, so re-evaluating replaces the
            // old grade instead of adding a second one. Only comma-terminated entries match, so an
            // entry written without its trailing comma stays.
            if (fypj.Contains("轻度贫血"))
            {
                fypj = fypj.Replace("轻度贫血,", "");
            }
            if (fypj.Contains("中度贫血"))
            {
                fypj = fypj.Replace("中度贫血,", "");
            }

            if (fypj.Contains("重度贫血"))
            {
                fypj = fypj.Replace("重度贫血,", "");
            }

            if (fypj.Contains("正常"))
            {
                fypj = fypj.Replace("正常,", "");
            }

            // Example: fypj "正常,佝偻病," with xssdj "中度贫血" loses "正常," and becomes "佝偻病,", then
            // "佝偻病,中度贫血,". A grade of "正常" appends nothing.
            if (xssdj == "轻度贫血")
            {
                fypj += "轻度贫血,";
            }

            if (xssdj == "中度贫血")
            {
                fypj += "中度贫血,";
            }

            // The very severe grade is stored under the severe entry, so the findings list keeps
            // at most three anemia wordings.
            if (xssdj == "重度贫血" || xssdj == "极重度贫血")
            {
                fypj += "重度贫血,";
            }

            // When every entry was removed, for example fypj "轻度贫血," with a normal grade, the list
            // becomes "正常". Otherwise any leftover normal marker without a comma is removed, so
            // real findings are never listed next to it.
            if (string.IsNullOrEmpty(fypj))
            {
                fypj = "正常";
            }
            else
            {
                if (fypj != "正常")
                    fypj = fypj.Replace("正常", "");
            }
            // xss_pj carries the raw grade, including "极重度贫血", while tgfypj carries the merged
            // findings list.
            result.Add("xss_pj", xssdj);
            result.Add("tgfypj", fypj);
            return result;
        }

        /// <summary>
        /// Gate for a client-supplied sort column: it passes only when the name is non-empty and
        /// every character is a letter, digit, underscore or dot. char.IsLetterOrDigit also accepts
        /// non-Latin letters. Example: "dl.last_modified" passes, while "etid desc" fails on the
        /// space, so the caller keeps its default column.
        /// </summary>
        private static bool IsLetterDigitSortColumn(string name)
        {
            if (string.IsNullOrEmpty(name)) return false;
            foreach (char c in name)
            {
                if (!(char.IsLetterOrDigit(c) || c == '_' || c == '.')) return false;
            }
            return true;
        }

        /// <summary>
        /// Matches "asc" or "desc" ignoring case. Callers trim the value first, so " DESC " is
        /// accepted.
        /// </summary>
        private static bool IsSortDirection(string order)
        {
            return string.Equals(order, "asc", StringComparison.OrdinalIgnoreCase)
                || string.Equals(order, "desc", StringComparison.OrdinalIgnoreCase);
        }

        /// <summary>
        /// Returns height reference values for one sex and reference set at the child's exact age
        /// in months. The result is a JSON string with seven keys, each empty when no row matches.
        /// </summary>
        public static string GetScBz(string etbj_pjbz_lcf, string sXb, DateTime dCsrq, DateTime dDqrq)
        {
            string sg3sd = string.Empty, sg2sd = string.Empty, sgsd = string.Empty, sg_pjz = string.Empty, sg_sd = string.Empty,
                 sg_2sd = string.Empty, sg_3sd = string.Empty;
            int DateSpan;
            // The age is whole months from birth date to the evaluation date, and it must equal a
            // yl value in the table; no nearest-row lookup is done here.
            DateSpan = ChildBasicBusiness.getTotalMonths(dCsrq, dDqrq);
            // Text values pass through EscapeSqlText before being embedded; the month count is an
            // int and goes in directly.
            DataSet ds = DbHelper.Query("select * from " + DbHelper._ET + ".dbo.bz_et_nlsg where xb = '" + EscapeSqlText(sXb) + "'  and  yl = " + DateSpan
                    + "  and  dl='" + EscapeSqlText(etbj_pjbz_lcf) + "'");
            if (ds.Tables[0].Rows.Count > 0)
            {
                // Key mapping: names with an underscore after sg take the et_N columns and names
                // without it take etN, for example sg_2sd from et_2 and sg2sd from et2. A DBNull
                // column makes Convert.ToDecimal throw, and nothing here catches it.
                sg_sd = Convert.ToDecimal(ds.Tables[0].Rows[0]["et_1"]).ToString("f2");
                sgsd = Convert.ToDecimal(ds.Tables[0].Rows[0]["et1"]).ToString("f2");
                sg_2sd = Convert.ToDecimal(ds.Tables[0].Rows[0]["et_2"]).ToString("f2");
                sg2sd = Convert.ToDecimal(ds.Tables[0].Rows[0]["et2"]).ToString("f2");
                sg_pjz = Convert.ToDecimal(ds.Tables[0].Rows[0]["pjz"]).ToString("f2");
                sg_3sd = Convert.ToDecimal(ds.Tables[0].Rows[0]["et_3"]).ToString("f2");
                sg3sd = Convert.ToDecimal(ds.Tables[0].Rows[0]["et3"]).ToString("f2");
            }

            ds.Dispose();
            // The JSON is concatenated by hand, so every value is a quoted string formatted with
            // two decimals, for example "12.30".
            string str = "{\"sg_3sd\":\"" + sg_3sd + "\",\"sg_2sd\":\"" + sg_2sd + "\",\"sg_sd\":\"" + sg_sd + "\",\"sg_pjz\":\"" + sg_pjz + "\",\"sgsd\":\"" + sgsd + "\",\"sg2sd\":\"" + sg2sd + "\",\"sg3sd\":\"" + sg3sd + "\"}";
            return str;
        }

        /// <summary>
        /// Same lookup as GetScBz against the weight table, with exact month match, the same
        /// et_N/etN mapping, two decimals and tz-prefixed keys.
        /// </summary>
        public static string GetTzBz(string etbj_pjbz_lcf, string sXb, DateTime dCsrq, DateTime dDqrq)
        {
            string tz3sd = string.Empty, tz2sd = string.Empty, tzsd = string.Empty, tz_pjz = string.Empty, tz_sd = string.Empty,
               tz_2sd = string.Empty, tz_3sd = string.Empty;
            int DateSpan;
            DateSpan = ChildBasicBusiness.getTotalMonths(dCsrq, dDqrq);
            DataSet ds = DbHelper.Query("select * from " + DbHelper._ET + ".dbo.bz_et_nltz where xb = '" + EscapeSqlText(sXb) + "'  and  yl = " + DateSpan
                 + "  and  dl='" + EscapeSqlText(etbj_pjbz_lcf) + "'");
            if (ds.Tables[0].Rows.Count > 0)
            {
                tz_sd = Convert.ToDecimal(ds.Tables[0].Rows[0]["et_1"]).ToString("f2");
                tzsd = Convert.ToDecimal(ds.Tables[0].Rows[0]["et1"]).ToString("f2");
                tz_2sd = Convert.ToDecimal(ds.Tables[0].Rows[0]["et_2"]).ToString("f2");
                tz2sd = Convert.ToDecimal(ds.Tables[0].Rows[0]["et2"]).ToString("f2");
                tz_pjz = Convert.ToDecimal(ds.Tables[0].Rows[0]["pjz"]).ToString("f2");
                tz_3sd = Convert.ToDecimal(ds.Tables[0].Rows[0]["et_3"]).ToString("f2");
                tz3sd = Convert.ToDecimal(ds.Tables[0].Rows[0]["et3"]).ToString("f2");
            }
            ds.Dispose();
            string str = "{\"tz_3sd\":\"" + tz_3sd + "\",\"tz_2sd\":\"" + tz_2sd + "\",\"tz_sd\":\"" + tz_sd + "\",\"tz_pjz\":\"" + tz_pjz + "\",\"tzsd\":\"" + tzsd + "\",\"tz2sd\":\"" + tz2sd + "\",\"tz3sd\":\"" + tz3sd + "\"}";
            return str;
        }

        /// <summary>
        /// Returns weight-for-height reference values for a given height, sex and reference set.
        /// The keys repeat the column names and the values have one decimal.
        /// </summary>
        public static string GetSgtzBz(string etbj_pjbz_lcf, string sXb, decimal sg)
        {
            string sd1 = string.Empty, sd2 = string.Empty, sd3 = string.Empty, sdpjz = string.Empty, sd_1 = string.Empty,
                sd_2 = string.Empty, sd_3 = string.Empty;
            // sg is compared with an equals sign, so the height must match a stored value exactly.
            // For example, 85.5 finds nothing if the table only holds whole centimetres.
            DataSet ds = DbHelper.Query("select  et_3,et_2,et_1,pjz,et1,et2,et3 from " + DbHelper._ET + ".dbo.bz_et_sgtz where dl='" + EscapeSqlText(etbj_pjbz_lcf) + "' and xb='" + EscapeSqlText(sXb) + "' and sg=" + sg.ToString());

            // If several rows match, the loop keeps the values of the last one. If none match,
            // every value stays an empty string.
            foreach (DataRow dr in ds.Tables[0].Rows)
            {
                sd_3 = Convert.ToDecimal(dr["et_3"]).ToString("f1");
                sd_2 = Convert.ToDecimal(dr["et_2"]).ToString("f1");
                sd_1 = Convert.ToDecimal(dr["et_1"]).ToString("f1");
                sdpjz = Convert.ToDecimal(dr["pjz"]).ToString("f1");
                sd1 = Convert.ToDecimal(dr["et1"]).ToString("f1");
                sd2 = Convert.ToDecimal(dr["et2"]).ToString("f1");
                sd3 = Convert.ToDecimal(dr["et3"]).ToString("f1");
            }

            ds.Dispose();
            string str = "{\"et_3\":\"" + sd_3 + "\",\"et_2\":\"" + sd_2 + "\",\"et_1\":\"" + sd_1 + "\",\"pjz\":\"" + sdpjz + "\",\"et1\":\"" + sd1 + "\",\"et2\":\"" + sd2 + "\",\"et3\":\"" + sd3 + "\"}";
            return str;
        }

        /// <summary>
        /// Returns head-circumference reference values. Unlike the height and weight lookups, it
        /// takes the nearest table age at or below the child's age instead of requiring an exact
        /// match.
        /// </summary>
        public static string GetTwBz(string etbj_who, string sXb, DateTime dCsrq, DateTime dDqrq)
        {
            string sd1 = string.Empty, sd2 = string.Empty, sd3 = string.Empty, sdpjz = string.Empty, sg_1 = string.Empty,
                sg_2 = string.Empty, sg_3 = string.Empty;
            int daysCount;
            // Despite its name, daysCount holds the month count from getTotalMonths, the same unit
            // as the yl column.
            daysCount = ChildBasicBusiness.getTotalMonths(dCsrq, dDqrq);
            // The subquery picks the largest yl not above the child's age for this set and sex.
            // Example: at 15 months with rows at 12 and 18, the 12-month row is returned. A child
            // younger than the smallest yl gets no row and empty values.
            DataSet ds = DbHelper.Query("select * from " + DbHelper._ET + ".dbo.bz_et_nltw where dl='" + EscapeSqlText(etbj_who) + "' and (xb='" + EscapeSqlText(sXb) + "') and " +
                "(yl in (select  max(yl) from " + DbHelper._ET + ".dbo.bz_et_nltw " +
                " where (dl='" + EscapeSqlText(etbj_who) + "') and (xb='" + EscapeSqlText(sXb) + "') and (yl<=" + daysCount + ")))"
                );

            if (ds.Tables[0].Rows.Count > 0)
            {
                sg_1 = Convert.ToDecimal(ds.Tables[0].Rows[0]["et_1"]).ToString("f2");
                sd1 = Convert.ToDecimal(ds.Tables[0].Rows[0]["et1"]).ToString("f2");
                sg_2 = Convert.ToDecimal(ds.Tables[0].Rows[0]["et_2"]).ToString("f2");

                sd2 = Convert.ToDecimal(ds.Tables[0].Rows[0]["et2"]).ToString("f2");
                sdpjz = Convert.ToDecimal(ds.Tables[0].Rows[0]["pjz"]).ToString("f2");
                sg_3 = Convert.ToDecimal(ds.Tables[0].Rows[0]["et_3"]).ToString("f2");
                sd3 = Convert.ToDecimal(ds.Tables[0].Rows[0]["et3"]).ToString("f2");

            }


            // The keys are tw-prefixed, with the same et_N/etN mapping as the height lookup.
            string str = "{\"tw_3sd\":\"" + sg_3 + "\",\"tw_2sd\":\"" + sg_2 + "\",\"tw_sd\":\"" + sg_1 + "\",\"tw_pjz\":\"" + sdpjz + "\"" + ",\"twsd\":\"" + sd1 + "\",\"tw2sd\":\"" + sd2 + "\",\"tw3sd\":\"" + sd3 + "\"}";
            return str;
        }

        /// <summary>
        /// 疾病类别及名称查询
        /// </summary>
        /// <returns></returns>
        public string QueryBasicDictionary()
        {
            try
            {
                // AppCheckOperator checks browse rights on this module and fills strCode and
                // strMsg through ref. When it fails, the response is built from whatever it left
                // in them.
                if (bLoginCzy.AppCheckOperator(currentOperator, "dm_jbzd_jbdl", "browse", ref strCode, ref strMsg))
                {
                    string listField = string.Empty, innerJoinSQL = string.Empty, orderFiled = "asc", sortName = "dl.last_modified", primaryKeyField = "dl.lbid";
                    DataSet ds_djie = new DataSet();
                    StringBuilder whereStr = new StringBuilder();

                    // page and pageSize update the shared paging members. An unparsable number
                    // throws and ends up in strMsg through the catch.
                    if (!String.IsNullOrEmpty(requst["page"]))
                    {
                        _pageCurrent = Convert.ToInt32(requst["page"]);
                    }

                    if (!String.IsNullOrEmpty(requst["pageSize"]))
                    {
                        _pageSize = Convert.ToInt32(requst["pageSize"]);

                        // A page size below 1 falls back to 1500 rows instead of producing an
                        // empty or negative range.
                        if (_pageSize < 1)
                        {
                            _pageSize = 1500;
                        }

                        // Sort parameters are read only when pageSize is present. Each value is
                        // taken only if it passes its check, otherwise the default ascending sort
                        // by dl.last_modified stays.
                        if (!String.IsNullOrEmpty(requst["sortOrder"]))
                        {
                            string order = requst["sortOrder"].Trim();
                            if (IsSortDirection(order))
                            {
                                orderFiled = order;
                            }
                            string column = requst["sortName"];
                            if (IsLetterDigitSortColumn(column))
                            {
                                sortName = column;
                            }
                        }
                    }

                    // Example: page 3 with pageSize 20 gives rows 41 to 60. With page 0 or no
                    // page, rowStart and rowEnd keep their previous member values.
                    if (_pageCurrent > 0)
                    {
                        rowStart = (_pageCurrent - 1) * _pageSize + 1;
                        rowEnd = _pageCurrent * _pageSize;
                    }

                    // The fragment marks its literals with doubled quotes, like the other
                    // fragments handed to JGetDataSet, so it is written to sit inside one more
                    // level of quoting. A quote in the value is quadrupled to survive both levels.
                    if (!String.IsNullOrEmpty(requst["dm"]))
                    {
                        whereStr.Append("and dl.dm=''" + requst["dm"].Replace("'", "''''") + "''");
                    }

                    if (!String.IsNullOrEmpty(requst["lbid"]))
                    {
                        whereStr.Append("and dl.lbid=''" + requst["lbid"].Replace("'", "''''") + "''");
                    }


                    // Only active rows (zt=0) from both the category and item tables are joined,
                    // giving one row per item with its category code, name and id.
                    innerJoinSQL = " " + DbHelper._ET + ".dbo.dm_jbzd_jbdl dl inner join " + DbHelper._ET + ".dbo.dm_jbzd_jbxm xm on dl.lbid=xm.lbid and dl.zt=0  and xm.zt=0    ";
                    listField = " dl.dm as dl_dm,dl.mc as dl_mc,dl.lbid as dl_lbid, xm.*";


                    // dl.lbid is passed as the key column together with the row range, sort and
                    // filter. The resulting tables are serialised into the shared _json buffer.
                    ds_djie = JImportData.JGetDataSet(primaryKeyField, innerJoinSQL, listField, rowStart, rowEnd, sortName, orderFiled, whereStr.ToString());
                    ds_djie.Dispose();
                    _json.Append(JString.DataSetToDataGrid(ds_djie));
                    strCode = StatusCode._200;
                    strMsg = "数据获取成功";
                }
            }
            catch (Exception ex)
            {
                strMsg = JString.ReplaceAll(ex.Message.ToString());
            }
            // Trailing commas are trimmed from the buffered JSON before it is wrapped with the
            // status code and message.
            return JString.CallBackCode(strCode, strMsg, "data", _json.ToString().TrimEnd(','));
        }
        /// <summary>
        /// 综合查询
        /// </summary>
        /// <returns></returns>
        public string QueryComprehensiveGrid()
        {
            try
            {
                // Uses the same rights check and paging rules as QueryBasicDictionary, but under
                // its own module code.
                if (bLoginCzy.AppCheckOperator(currentOperator, "sj_etbj_jbzl_cx", "browse", ref strCode, ref strMsg))
                {
                    string listField_ = string.Empty;
                    string innerJoinSQL_ = string.Empty;
                    string orderFiled = "asc";
                    string sortName = "xse.etid";
                    // lx chooses both the joined tables and the column list below. zhcxWhere
                    // builds the matching filter from the same value.
                    string type = requst["lx"];

                    if (!String.IsNullOrEmpty(requst["page"]))
                    {
                        _pageCurrent = Convert.ToInt32(requst["page"]);
                    }

                    if (!String.IsNullOrEmpty(requst["pageSize"]))
                    {
                        _pageSize = Convert.ToInt32(requst["pageSize"]);

                        if (_pageSize < 1)
                        {
                            _pageSize = 1500;
                        }

                        if (!String.IsNullOrEmpty(requst["sortOrder"]))
                        {
                            string order = requst["sortOrder"].Trim();
                            if (IsSortDirection(order))
                            {
                                orderFiled = order;
                            }
                            string column = requst["sortName"];
                            if (IsLetterDigitSortColumn(column))
                            {
                                sortName = column;
                            }
                        }
                    }

                    if (_pageCurrent > 0)
                    {
                        rowStart = (_pageCurrent - 1) * _pageSize + 1;
                        rowEnd = _pageCurrent * _pageSize;
                    }

                    // Every fragment uses doubled quotes for literals, for example ''是'', for the
                    // same extra quoting level as the where text.
                    switch (type)
                    {
                        // jbzl: one row per child joined to the basic-file record, with dates
                        // formatted by style 23 as yyyy-mm-dd.
                        case "jbzl":
                            listField_ = "xse.etid,CONVERT(varchar(100),csrq, 23) as csrq, cfts,isnull(ts,'''') as ts,xm,xb,cxfl,hkfl,yz,sc,tz,fmfs,mq_xm,fq_xm,lxdh,gsd_dqfhmc,gsdwmc,jsyy,jsys";
                            innerJoinSQL_ = DbHelper._ET + ".dbo.sj_et_xse xse inner join " + DbHelper._ET + ".dbo.sj_etbj_jbzl jbzl on jbzl.etid=xse.etid";
                            break;
                        // jtfs: row_number partitioned by child and ordered by fsrq descending
                        // keeps only each child's latest home visit. fszt shows 是 when the child
                        // has an active basic-file record, and the paired evaluation columns are
                        // joined with a comma.
                        case "jtfs":
                            listField_ = "jtfs.sjid,xse.etid,case when jtfs.etid in (select etid from " + DbHelper._ET + ".dbo.sj_etbj_jbzl where zt=0 ) then ''是'' else ''否'' end as fszt,xse.xm,xse.xb,xse.mq_xm as mqxm,CONVERT(VARCHAR,xse.csrq,23) AS csrq,jtfs.tz,jtfs.tz_lcpj1+'',''+jtfs.tz_lcpj2 as tzpj,jtfs.sc,jtfs.sc_lcpj1+'',''+jtfs.sc_lcpj2 as scpj,jtfs.sgtz_lcpj1+'',''+jtfs.sgtz_lcpj2 as sgtzpj,convert(varchar,jtfs.fsrq,23) as fsrq,fsys";
                            innerJoinSQL_ = DbHelper._ET + ".dbo.sj_et_xse xse left join " + DbHelper._ET + ".dbo.sj_etbj_jbzl jbzl on jbzl.etid=xse.etid " +
                                "and jbzl.etid=xse.etid and jbzl.zt=0 " +
                                "inner join   (select row_number() over (PARTITION by etid order by fsrq desc) as rowid,fsrq,etid,sjid,tz,tz_lcpj1,tz_lcpj2,sc,sc_lcpj1,sc_lcpj2,sgtz_lcpj1,sgtz_lcpj2,fsys from " + DbHelper._ET + ".dbo.sj_et_jtfs where zt=0) as  jtfs on jtfs.etid=xse.etid and jtfs.rowid=1" +
                                " inner join " + DbHelper._DM + ".dbo.dm_xtgl_dwdm dwdm on xse.dwid=dwdm.dwid inner join " + DbHelper._DM + ".dbo.dm_xtgl_xzdq xzdq on dwdm.xzdqid=xzdq.xzdqid ";
                            break;
                        // jkjc: one row per health-check record, so a child appears once per
                        // check. Value and evaluation are shown together, such as
                        // weight/evaluation.
                        case "jkjc":
                            innerJoinSQL_ = DbHelper._ET + ".dbo.sj_etbj_jkjc jkjc inner join " + DbHelper._ET + ".dbo.sj_et_xse xse on xse.etid=jkjc.etid and xse.zt=0 " +
                                "inner join " + DbHelper._ET + ".dbo.sj_etbj_jbzl jbzl on jbzl.etid=jkjc.etid and jbzl.zt=0 ";
                            listField_ = " xse.xm,xse.xb,jkjc.tjid,xse.etid,convert(varchar,jkjc.rq,23) as rq,jkjc.sznl as nl,convert(varchar,jkjc.yyrq,23) as yyrq,convert(varchar,jkjc.tz)+''/''+jkjc.tz_lcpj1 as tz,convert(varchar,jkjc.sc)+''/''+jkjc.sc_lcpj1 as sc,jkjc.sgtz_lcpj1,jkjc.tgfypj,convert(varchar,jkjc.xss)+''/''+jkjc.xss_pj as xss,jkjc.fypg,jkjc.jcdwmc,jkjc.jcys,jkjc.jcjg ";
                            break;
                        // yytz: the child's latest check with an appointment date and the latest
                        // follow-up of its case record are each picked with row_number. Only
                        // children with an active appointment record row are kept.
                        case "yytz":
                            innerJoinSQL_ = " " + DbHelper._ET + ".dbo.sj_et_xse xse " +
                              "  left join (select row_number() over (PARTITION by etid order by yyrq desc) as rowid,etid,yyrq,sznl,rq,jcdwmc,jcys from " +
                              DbHelper._ET + ".dbo.sj_etbj_jkjc  where zt=0 and yyrq is not null) as jkjc " +
                              "   on xse.etid=jkjc.etid and xse.zt=0 and jkjc.rowid=1 " +
                              "inner join " +
                              DbHelper._ET + ".dbo.sj_etbj_jbzl jbzl on jbzl.etid=xse.etid " +
                              "left join " +
                              DbHelper._ET + ".dbo.sj_etbj_gweza gweza on xse.etid=gweza.etid and gweza.zt=0 " +
                              " left join (select row_number() over (PARTITION by gwezaid order by yyrq desc) as rowid,gwezaid,yyrq,sfrq,sfdwmc,sfys from " + DbHelper._ET + ".dbo.sj_etbj_gweza_sfjl where zt=0) as sfjl " +
                              " on sfjl.gwezaid=gweza.gwezaid  and  sfjl.rowid=1 and sfjl.yyrq is not null " +
                              "inner join " +
                              DbHelper._ET + ".dbo.sj_fybj_yytz yytz on xse.grid = yytz.daid and yytz.zt=0" +
                              " inner join " +
                              DbHelper._DM + ".dbo.dm_xtgl_dwdm dwdm on yytz.dwid = dwdm.dwid and dwdm.zt=0";
                            // Each CASE takes the newer of the check date and the follow-up date,
                            // with unit and doctor from the same source. When both dates are
                            // equal, or the check date is null while a follow-up exists, no branch
                            // matches and the column is NULL.
                            listField_ = " xse.xm,xse.xb,xse.lxdh,convert(varchar,xse.csrq,23) as csrq,case when sfjl.sfrq is null  then " +
                                " jkjc.rq " +
                                " when  sfjl.sfrq is not null     and jkjc.rq >sfjl.sfrq then jkjc.rq " +
                                "when   sfjl.sfrq is not null  and  jkjc.rq <sfjl.sfrq  then sfjl.sfrq " +

                                " end as rq, " +
                                " case when sfjl.sfrq is null  then " +
                                " jkjc.jcdwmc " +
                                " when  sfjl.sfrq is not null     and jkjc.rq >sfjl.sfrq then jkjc.jcdwmc " +
                                "when   sfjl.sfrq is not null  and  jkjc.rq <sfjl.sfrq  then sfjl.sfdwmc " +

                                " end as jcdwmc, " +
                                " case when sfjl.sfrq is null  then " +
                                " jkjc.jcys " +
                                " when  sfjl.sfrq is not null     and jkjc.rq >sfjl.sfrq then jkjc.jcys " +
                                "when   sfjl.sfrq is not null  and  jkjc.rq <sfjl.sfrq  then sfjl.sfys " +

                                " end as jcys,yytz.yyrq,yytz.yyrq_xqi,yytz.yyfl as yylb,dwdm.mc as yydw";
                            break;
                        // zeacx: register rows joined to the child without status filters.
                        case "zeacx":
                            innerJoinSQL_ = DbHelper._ET + ".dbo.sj_etbj_zae zae inner join " + DbHelper._ET + ".dbo.sj_et_xse xse on zae.etid=xse.etid ";
                            listField_ = " xse.xm,zae.zaid,zae.etid,zae.zabh,zae.ly,zae.bxhj,CONVERT(varchar(100), zae.jdrq, 23) as jdrq,zae.jdyymc,zae.lbmc,zae.zays,zae.sg,zae.tz,zae.lyfs,fq_tz,mq_tz";
                            break;
                        // zaefz: one row per active follow-up of an active register entry.
                        case "zaefz":
                            innerJoinSQL_ = DbHelper._ET + ".dbo.sj_etbj_za_gwe zae inner join " + DbHelper._ET + ".dbo.sj_et_xse xse on zae.etid=xse.etid " +
                                " and xse.zt=0 and zae.zt=0 " +
                                " inner join " + DbHelper._ET + ".dbo.sj_etbj_za_gwefz zaefz on zaefz.zaid=zae.zaid and zaefz.zt=0 ";
                            listField_ = " xse.xm,zae.zaid,zae.etid,zae.zabh,CONVERT(varchar(100), zaefz.fzrq, 23) as fzrq,zaefz.sznl,CONVERT(varchar(100), zaefz.yyrq, 23) as yyrq,convert(varchar,zaefz.tz)+''/''+zaefz.tz_lcpj1 as tz,convert(varchar,zaefz.sc)+''/''+zaefz.sc_lcpj1 as sc, zaefz.sgtz_lcpj1 as sgtzpj,fzdwmc,fzys ";
                            break;
                        // gweda: children with an active case record, plus their latest
                        // appointment from checks and from follow-ups.
                        case "gweda":
                            innerJoinSQL_ = " " + DbHelper._ET + ".dbo.sj_et_xse xse " +
                               "  left join (select row_number() over (PARTITION by etid order by yyrq desc) as rowid,etid,yyrq,sznl,jcdwmc from " +
                               DbHelper._ET + ".dbo.sj_etbj_jkjc  where zt=0 and yyrq is not null) as jkjc " +
                               "   on xse.etid=jkjc.etid and xse.zt=0 and jkjc.rowid=1 " +
                               "inner join " +
                               DbHelper._ET + ".dbo.sj_etbj_jbzl jbzl on jbzl.etid=xse.etid " +
                               "inner join " +
                               DbHelper._ET + ".dbo.sj_etbj_gweza gweza on xse.etid=gweza.etid and gweza.zt=0 " +
                               " left join (select row_number() over (PARTITION by gwezaid order by yyrq desc) as rowid,gwezaid,yyrq,sfdwmc from " + DbHelper._ET + ".dbo.sj_etbj_gweza_sfjl where zt=0) as sfjl " +
                               " on sfjl.gwezaid=gweza.gwezaid  and  sfjl.rowid=1 and sfjl.yyrq is not null " +
                               "inner join " +
                               DbHelper._DM + ".dbo.dm_xtgl_dwdm dwdm on jbzl.dwid = dwdm.dwid and dwdm.zt=0";
                            // yyrq and sfdwmc take the later of the two appointment sources. FOR
                            // XML PATH('') joins the case's active gwys entries with semicolons
                            // after removing the gwys tag text. ja of '0' shows 否 and any other
                            // value shows 是.
                            listField_ = "xse.xm,xse.xb,xse.lxdh,xse.tz as cstz,convert(varchar,xse.csrq,23) as csrq," +
                                "xse.fq_xm,xse.lxdh_fq ,xse.mq_xm, xse.lxdh_mq," +
                                " jkjc.sznl as sznl," +
                                "case when sfjl.yyrq is null  then " +
                                " jkjc.yyrq " +
                                " when  sfjl.yyrq is not null     and jkjc.yyrq >sfjl.yyrq then jkjc.yyrq " +
                                "when   sfjl.yyrq is not null  and  jkjc.yyrq <sfjl.yyrq  then sfjl.yyrq " +

                                " end as yyrq, " +
                                " case when sfjl.yyrq is null  then " +
                                " jkjc.jcdwmc " +
                                " when  sfjl.yyrq is not null     and jkjc.yyrq >sfjl.yyrq then jkjc.jcdwmc " +
                                "when   sfjl.yyrq is not null  and  jkjc.yyrq <sfjl.yyrq  then sfjl.sfdwmc " +

                                " end as sfdwmc,   isnull(xse.hkdz_dqfhmc,'''')+isnull(xse.hkdz_mx,'''') as hkdz, isnull(xse.jtzz_dqfhmc,'''')+isnull(xse.jtzz_mx,'''') as jtzz, " +
                                "( select replace(gwys,''<gwys>'','''')+'';''  from   " + DbHelper._ET + ".dbo.sj_etbj_gweza_gwys where gwezaid=gweza.gwezaid  and zt=0 FOR XML PATH('''')) as gwys , " +
                                "gweza.clcs,gweza.zhg,case when gweza.ja=''0'' then ''否'' else ''是''  end as ja, convert(varchar,gweza.jarq,23) as jarq,gweza.glys,gweza.bz,jbzl.kh,gweza.jddwmc as ladwmc,gweza.jdys as lays,gweza.dqgljb,gweza.dqgljgmc,gweza.ly";
                            break;
                        // gweSf: the follow-up join is inner, so only cases whose latest follow-up
                        // has an appointment date appear, one row each.
                        case "gweSf":
                            innerJoinSQL_ = " " + DbHelper._ET + ".dbo.sj_et_xse xse " +
                               "  left join (select row_number() over (PARTITION by etid order by yyrq desc) as rowid,etid,yyrq,sznl,jcdwmc from " +
                               DbHelper._ET + ".dbo.sj_etbj_jkjc  where zt=0 and yyrq is not null) as jkjc " +
                               "   on xse.etid=jkjc.etid and xse.zt=0 and jkjc.rowid=1 " +
                               "inner join " +
                               DbHelper._ET + ".dbo.sj_etbj_jbzl jbzl on jbzl.etid=xse.etid " +
                               "inner join " +
                               DbHelper._ET + ".dbo.sj_etbj_gweza gweza on xse.etid=gweza.etid and gweza.zt=0 " +
                               " inner join  (select row_number() over (PARTITION by gwezaid order by yyrq desc) as rowid,gwezaid,yyrq,sfdwmc,sznl,sfrq,sffs,sfys,sjmc,zhg,jbzd   from " + DbHelper._ET + ".dbo.sj_etbj_gweza_sfjl where zt=0) as sfjl " +
                               " on sfjl.gwezaid=gweza.gwezaid  and  sfjl.rowid=1 and sfjl.yyrq is not null " +
                               "inner join " +
                               DbHelper._DM + ".dbo.dm_xtgl_dwdm dwdm on jbzl.dwid = dwdm.dwid and dwdm.zt=0";
                            listField_ = "xse.xm,xse.xb,xse.lxdh,convert(varchar,xse.csrq,23) as csrq," +
                                "xse.fq_xm,xse.lxdh_fq ,xse.mq_xm, xse.lxdh_mq," +
                                " sfjl.sznl as sznl,  xse.hjfl, convert(varchar,gweza.jdrq,23) as larq, jbzl.kh,  sfjl.zhg,case when gweza.ja=''0'' then ''否'' else ''是''  end as ja, convert(varchar,sfjl.sfrq,23) as sfrq,sfjl.sjmc as sflb,sfjl.sffs,sfjl.sfys,sfjl.jbzd,sfjl.sfdwmc";
                            break;
                        // An unknown lx leaves both the table and column text empty, and they are
                        // still passed to JGetDataSet.
                        default:
                            break;
                    }

                    // Every lx uses xse.etid as the key column, with the default sort also on
                    // xse.etid.
                    DataSet ds_djie = JImportData.JGetDataSet("xse.etid", innerJoinSQL_, listField_, rowStart, rowEnd, sortName, orderFiled, zhcxWhere(type));
                    ds_djie.Dispose();
                    _json.Append(JString.DataSetToDataGrid(ds_djie));
                    strCode = StatusCode._200;
                    strMsg = "数据获取成功";
                }

            }
            catch (Exception ex)
            {
                strMsg = JString.ReplaceAll(ex.Message.ToString());
            }
            // The response has the same shape as the dictionary query: status, message and the
            // grid JSON under data.
            return JString.CallBackCode(strCode, strMsg, "data", _json.ToString().TrimEnd(','));
        }
    }
}
