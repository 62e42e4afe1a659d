/*
 * Serves four paged, permission-checked lists for a child-health handler: children without a
 * pending slsc record, an operator's own child records, appointment notices, and health-check
 * results. Each public method follows the same pipeline. It checks the operator's browse right on
 * one table, reads paging and sort values from requst into the shared _pageCurrent, _pageSize,
 * rowStart and rowEnd fields, builds SQL where-fragments from request values, and passes key,
 * from-clause, column list, row window, sort and filter to JImportData.JGetDataSet. The DataSet is
 * appended as grid JSON to the shared _json builder, and strCode/strMsg are set and wrapped by
 * JString.CallBackCode.
 */
using AppInterFace;
using DataModels;
using BusinessLogic;
using JDBGeneral;
using JGeneral;
using System;
using System.Data;
using System.Text;
using System.Text.RegularExpressions;
using System.Web;

namespace AppEtbj
{
    public partial class ChildHealthHandler
    {
        /// <summary>
        /// Doubles quoting twice, so one apostrophe in the value becomes four. The where-fragments
        /// wrap every literal in two quotes, so the assembled clause sits inside another quoted
        /// string. Each level of unquoting halves the quotes: four become two at the outer level
        /// and one inside the inner literal. A null value passes through as null.
        /// </summary>
        private static string SqlTextNested(string value)
        {
            return value == null ? null : value.Replace("'", "''''");
        }

        /// <summary>
        /// Accepts only "asc" or "desc" in any letter case and returns the value with its case
        /// unchanged. Anything else, including null, yields the caller's default.
        /// </summary>
        private static string SortDirection(string value, string fallback)
        {
            if (string.Equals(value, "asc", StringComparison.OrdinalIgnoreCase) || string.Equals(value, "desc", StringComparison.OrdinalIgnoreCase))
            {
                return value;
            }
            return fallback;
        }

        /// <summary>
        /// Allows a sort column only if it is a single word, or a word, a dot and a word. For
        /// example, "xse.csrq" passes, while "csrq desc" or "a.b.c" fall back to the default
        /// column.
        /// </summary>
        private static string SortField(string value, string fallback)
        {
            // Regex.IsMatch throws on a null input, which is why the null test comes first.
            return value != null && Regex.IsMatch(value, @"^\w+(\.\w+)?$") ? value : fallback;
        }

        #region  获取要家访的儿童列表
        /// <summary>
        /// Lists children joined to their sj_et_slsc rows and keeps only those with no active slsc
        /// row that has an scid. The result is filtered by organisation prefix, year, name and
        /// responsible doctor.
        /// </summary>
        public string QueryUnscheduledStudents()
        {
            try
            {
                // Does nothing unless the operator has browse rights on sj_et_slsc. In that case
                // strCode and strMsg are whatever AppCheckOperator set through its ref parameters,
                // and _json stays as it was.
                if (bLoginCzy.AppCheckOperator(this.currentOperator, "sj_et_slsc", "browse", ref strCode, ref strMsg))
                {
                    string str2 = string.Empty;
                    string orderStr = string.Empty;
                    string sortOrder = "desc";
                    string fields = "xse.csrq";
                    string tableKey = "xse.etid";
                    DataSet dataset = new DataSet();

                    StringBuilder sbWhere = new StringBuilder();
                    
                    #region 分页参数
                    // A page value that is not numeric makes Convert.ToInt32 throw; the catch
                    // block then returns the exception text.
                    if (!string.IsNullOrEmpty(requst["page"]))
                    {
                        this._pageCurrent = Convert.ToInt32(requst["page"]);
                    }
                    if (!string.IsNullOrEmpty(requst["pageSize"]))
                    {
                        this._pageSize = Convert.ToInt32(requst["pageSize"]);
                        // A zero or negative page size becomes 1500 rows.
                        if (this._pageSize < 1)
                        {
                            this._pageSize = 1500;
                        }
                        // Client sorting is read only when pageSize is also sent; otherwise the
                        // method's default column and direction (descending) apply.
                        if (!string.IsNullOrEmpty(requst["sortOrder"]))
                        {
                            sortOrder = SortDirection(requst["sortOrder"], sortOrder);
                            fields = SortField(requst["sortName"], fields);
                        }
                    }
                    if (this._pageCurrent > 0)
                    {
                        // Converts the 1-based page into an inclusive row window. For example,
                        // page 3 with pageSize 20 gives rowStart 41 and rowEnd 60. If page is
                        // absent, rowStart and rowEnd keep their previous field values.
                        this.rowStart = (_pageCurrent - 1) * this._pageSize + 1;
                        this.rowEnd = this._pageCurrent * this._pageSize;
                    }
                    #endregion 分页参数

                    #region 查询参数
                    // Prefix match, so a unit id also returns every unit whose id starts with it.
                    if (!string.IsNullOrEmpty(requst["gsdwid"]))
                    {
                        sbWhere.Append(" and xse.gsdwid like ''" + SqlTextNested(requst["gsdwid"]) +"%''");
                    }
                    if (!string.IsNullOrEmpty(requst["nf"]))
                    {
                        sbWhere.Append(" and year(slsc.rq)=''" + SqlTextNested(requst["nf"]) + "''");
                    }
                    if (!string.IsNullOrEmpty(requst["xm"]))
                    {
                        sbWhere.Append(" and xse.xm=''" + SqlTextNested(requst["xm"]) + "''");
                    }
                    if (!string.IsNullOrEmpty(requst["zrys"]))
                    {
                        sbWhere.Append(" and slsc.jcys=''" + SqlTextNested(requst["zrys"]) + "''");
                    }
                    // Because the slsc join carries slsc.zt=0 in its ON clause, a child whose only
                    // slsc rows have another zt still has scid null and is listed.
                    sbWhere.Append(" and slsc.scid is null");//只查询待提交的儿童
                    #endregion 查询参数



                    #region 组织分页查询JSON串

                    // From-clause without the FROM keyword; DbHelper._ET supplies the database
                    // name so tables are addressed as db.dbo.table.
                    orderStr = " " + DbHelper._ET + ".dbo.sj_et_xse xse     left join " + DbHelper._ET + ".dbo.sj_et_slsc slsc on slsc.etid=xse.etid and  slsc.zt=0";

                    str2 = @" xse.* ";

                    // Arguments are key column, from-clause, select list, inclusive row window,
                    // sort column, sort direction and where text. Each fragment starts with " and
                    // ", so the text is appended after a base condition.
                    dataset = JImportData.JGetDataSet(tableKey, orderStr, str2, this.rowStart, this.rowEnd, fields, sortOrder, sbWhere.ToString());
                    dataset.Dispose();

                    this._json.Append(JString.DataSetToDataGrid(dataset));
                    #endregion JSON
                    this.strCode = StatusCode._200;
                    this.strMsg = "数据获取成功";
                }
            }
            catch (Exception ex)
            {
                // strCode is not touched here, so the response carries whatever code was set
                // before the failure, together with the cleaned message.
                this.strMsg = JString.ReplaceAll(ex.Message.ToString());
            }
            // TrimEnd strips any trailing commas left in the shared JSON builder before it is
            // wrapped under the "data" key.
            return JString.CallBackCode(this.strCode, this.strMsg, "data", this._json.ToString().TrimEnd(new char[] { ',' }));
        }
        #endregion 获取要家访的儿童列表


        #region  获取待家访的学生儿童
        /// <summary>
        /// Lists active child records (xse.zt=0) that belong to the current operator's yhid. The
        /// records are joined to their basic-info and archive rows and filtered by region, archive
        /// number, personal data, birth range, archive state and age.
        /// </summary>
        public string QueryStudentRecords()
        {
            try
            {
                if (bLoginCzy.AppCheckOperator(this.currentOperator, "sj_et_xse", "browse", ref strCode, ref strMsg))
                {
                    string str2 = string.Empty;
                    string orderStr = string.Empty;
                    string sortOrder = "desc";
                    string fields = "xse.csrq";
                    string tableKey = "xse.etid";
                    DataSet dataset = new DataSet();

                    StringBuilder sbWhere = new StringBuilder();
                    #region 分页参数
                    if (!string.IsNullOrEmpty(requst["page"]))
                    {
                        this._pageCurrent = Convert.ToInt32(requst["page"]);
                    }
                    if (!string.IsNullOrEmpty(requst["pageSize"]))
                    {
                        this._pageSize = Convert.ToInt32(requst["pageSize"]);
                        if (this._pageSize < 1)
                        {
                            this._pageSize = 1500;
                        }
                        if (!string.IsNullOrEmpty(requst["sortOrder"]))
                        {
                            sortOrder = SortDirection(requst["sortOrder"], sortOrder);
                            fields = SortField(requst["sortName"], fields);
                        }
                    }
                    if (this._pageCurrent > 0)
                    {
                        this.rowStart = (_pageCurrent - 1) * this._pageSize + 1;
                        this.rowEnd = this._pageCurrent * this._pageSize;
                    }
                    #endregion 分页参数

                    #region 查询参数
                    // Region prefix used by every dqlx branch below; it is escaped once here, so
                    // the branches concatenate it directly.
                    string strFilter = SqlTextNested(JString.ShorDqid(requst["dqid"]));//查询条件中的地区
                    string strdqlx = requst["dqlx"];//查询地区类型

                    sbWhere.Append(" and  xse.zt=0  and xse.yhid=''" + currentOperator.yhid + "'' ");

                    //地区
                    switch (strdqlx)
                    {
                        // dqlx picks which address column the region prefix applies to. "or"
                        // matches either family or registered address, and "and" requires both. A
                        // missing or unknown value adds no region filter.
                        case "hkdz":
                            sbWhere.Append(" and xse.hkdz_dqid like ''" + strFilter + "%''");
                            break;
                        case "jtzz":
                            sbWhere.Append(" and xse.jtzz_dqid like ''" + strFilter + "%''");
                            break;
                        case "gsd":
                            sbWhere.Append(" and xse.gsd_dqid like ''" + strFilter + "%''");
                            break;
                        case "mq_hkdz":
                            sbWhere.Append(" and jbqk.mq_hkdz_dqid like ''" + strFilter + "%''");
                            break;
                        case "or":
                            sbWhere.Append(" and (  xse.jtzz_dqid like ''" + strFilter + "%'' or xse.hkdz_dqid like ''" + strFilter + "%'')");
                            break;
                        case "and":
                            sbWhere.Append(" and ( xse.jtzz_dqid like ''" + strFilter + "%'' and xse.hkdz_dqid like ''" + strFilter + "%'')");
                            break;
                    }
                    //档案号
                    if (!string.IsNullOrEmpty(requst["kh"]))
                    {
                        sbWhere.Append(" and jbzl.kh=''" + SqlTextNested(requst["kh"]) + "''");
                    }

                    //姓名
                    if (!string.IsNullOrEmpty(requst["xm"]))
                    {
                        sbWhere.Append(" and xse.xm=''" + SqlTextNested(requst["xm"]) + "''");
                    }
                    //性别
                    if (!string.IsNullOrEmpty(requst["xb"]))
                    {
                        sbWhere.Append(" and xse.xb=''" + SqlTextNested(requst["xb"]) + "''");
                    }
                    if (!string.IsNullOrEmpty(requst["jsyyid"]))
                    {
                        sbWhere.Append(" and xse.jsyyid = ''" + SqlTextNested(requst["jsyyid"]) + "''");
                    }
                    //出生日期
                    if (!string.IsNullOrEmpty(requst["csrq"]))
                    {
                        // csrq is "start,end" and either side may be empty. Split always returns
                        // at least one element, so the first test always holds and the first part
                        // becomes the start.
                        string strcsrq1 = requst["csrq"].Split(',').Length >= 1 ? requst["csrq"].Split(',')[0] : "";
                        string strcsrq2 = requst["csrq"].Split(',').Length > 1 ? requst["csrq"].Split(',')[1] : "";
                        // The start date is converted by GMTToLocal and compared as an inclusive
                        // date with no time part.
                        if (!string.IsNullOrEmpty(strcsrq1)) sbWhere.Append(" and xse.csrq>=''" + JString.GMTToLocal(strcsrq1).ToString("yyyy-MM-dd") + "''");
                        if (!string.IsNullOrEmpty(strcsrq2))
                        {
                            // The end bound is moved to the next day and compared with "<", so
                            // births at any time on the chosen end day are included. For example,
                            // an end day D produces csrq < D+1.
                            DateTime dt = JString.GMTToLocal(strcsrq2);
                            dt = dt.AddDays(1);
                            sbWhere.Append(" and xse.csrq<''" + dt.ToString("yyyy-MM-dd") + "''");
                        }
                    }
                    //母亲姓名
                    if (!string.IsNullOrEmpty(requst["mq_xm"]))
                    {
                        sbWhere.Append(" and xse.mq_xm = ''" + SqlTextNested(requst["mq_xm"]) + "''");
                    }

                    //查询范围
                    if (!string.IsNullOrEmpty(requst["xsefw"]))
                    {
                        // Only the two exact values add a filter; any other xsefw value leaves
                        // archive state unrestricted.
                        if (requst["xsefw"] == "已建档") sbWhere.Append(" and jbzl.jd=1");
                        else if (requst["xsefw"] == "未建档") sbWhere.Append(" and jbzl.jd=0");

                    }

                    //42天
                    if (!string.IsNullOrEmpty(requst["42t"]))
                    {
                        // Any non-empty value restricts to children more than 41 whole days since
                        // birth, that is, at least 42 days old.
                        sbWhere.Append(" and DATEDIFF(DAY,xse.csrq,GETDATE())>41");

                    }

                    //排序
                    if (!string.IsNullOrEmpty(requst["sx"]))
                    {
                        // These fixed column lists replace both the default and any client
                        // sortName. Any other sx value leaves the sort unchanged.
                        if (requst["sx"] == "1") fields = "csrq,gsd_dqid";
                        if (requst["sx"] == "2") fields = "gsd_dqid,csrq";
                    }


                    #endregion 查询参数

                    #region 组织分页查询JSON串

                    // dwdm is an inner join on an active unit, so child rows whose dwid has no
                    // active unit row are dropped. jbqk and jbzl are left joins, so their columns
                    // may be null.
                    orderStr = " " + DbHelper._ET + ".dbo.sj_et_xse xse     left join " + DbHelper._ET + ".dbo.sj_et_xse_jbqk jbqk on jbqk.etid=xse.etid and jbqk.zt=0 left join " + DbHelper._ET + ".dbo.sj_etbj_jbzl jbzl on jbzl.etid=xse.etid and jbzl.zt=0 inner join " + DbHelper._DM + ".dbo.dm_xtgl_dwdm dwdm on xse.dwid = dwdm.dwid and dwdm.zt=0";

                    str2 = @" xse.*,jbzl.jd,jbzl.jdrq,jbzl.jdyy,jbzl.bjzh,jbzl.kh,jbzl.nl,jbzl.yl,jbzl.sznl,jbqk.mq_hkdz_dqfhmc ";

                    dataset = JImportData.JGetDataSet(tableKey, orderStr, str2, this.rowStart, this.rowEnd, fields, sortOrder, sbWhere.ToString());
                    dataset.Dispose();

                    this._json.Append(JString.DataSetToDataGrid(dataset));
                    #endregion JSON
                    this.strCode = StatusCode._200;
                    this.strMsg = "数据获取成功";
                }
            }
            catch (Exception ex)
            {
                this.strMsg = JString.ReplaceAll(ex.Message.ToString());
            }
            return JString.CallBackCode(this.strCode, this.strMsg, "data", this._json.ToString().TrimEnd(new char[] { ',' }));
        }
        #endregion 获取待家访的学生儿童


        #region  查询预约通知信息
        /// <summary>
        /// Lists appointment notices (yytz), one row per active notice joined to its child. Filters
        /// include appointment date range, child name, category, a window of days around now, due
        /// today, overdue, closed, founding unit and region prefixes.
        /// </summary>
        public string QueryAppointmentNotices()
        {
            try
            {
                if (bLoginCzy.AppCheckOperator(this.currentOperator, "sj_etbj_yytz", "browse", ref strCode, ref strMsg))
                {
                    string str2 = string.Empty;
                    string orderStr = string.Empty;
                    string sortOrder = "desc";
                    string fields = "xse.csrq";
                    string tableKey = "xse.etid";
                    DataSet dataset = new DataSet();
                    StringBuilder sbWhere = new StringBuilder();

                    #region 分页参数
                    if (!string.IsNullOrEmpty(requst["page"]))
                    {
                        this._pageCurrent = Convert.ToInt32(requst["page"]);
                    }
                    if (!string.IsNullOrEmpty(requst["pageSize"]))
                    {
                        this._pageSize = Convert.ToInt32(requst["pageSize"]);
                        if (this._pageSize < 1)
                        {
                            this._pageSize = 1500;
                        }
                        if (!string.IsNullOrEmpty(requst["sortOrder"]))
                        {
                            sortOrder = SortDirection(requst["sortOrder"], sortOrder);
                            fields = SortField(requst["sortName"], fields);
                        }
                    }
                    if (this._pageCurrent > 0)
                    {
                        this.rowStart = (_pageCurrent - 1) * this._pageSize + 1;
                        this.rowEnd = this._pageCurrent * this._pageSize;
                    }
                    #endregion 分页参数

                    #region 查询参数
                    //预约日期
                    if (!string.IsNullOrEmpty(requst["yyrq"]))
                    {
                        // Same "start,end" handling as the birth-date filter: the start is
                        // inclusive and the end is moved one day forward and compared with "<".
                        string stryyrq1 = requst["yyrq"].Split(',').Length >= 1 ? requst["yyrq"].Split(',')[0] : "";
                        string stryyrq2 = requst["yyrq"].Split(',').Length > 1 ? requst["yyrq"].Split(',')[1] : "";
                        if (!string.IsNullOrEmpty(stryyrq1)) sbWhere.Append(" and yytz.yyrq>=''" + JString.GMTToLocal(stryyrq1).ToString("yyyy-MM-dd") + "''");
                        if (!string.IsNullOrEmpty(stryyrq2))
                        {
                            DateTime dt = JString.GMTToLocal(stryyrq2);
                            dt = dt.AddDays(1);
                            sbWhere.Append(" and yytz.yyrq<''" + dt.ToString("yyyy-MM-dd") + "''");
                        }
                    }
                    //儿童姓名
                    if (!string.IsNullOrEmpty(requst["xm"]))
                    {
                        sbWhere.Append(" and xse.xm = ''" + SqlTextNested(requst["xm"]) + "''");
                    }
                    if (!string.IsNullOrEmpty(requst["lbmc"]))
                    {
                        sbWhere.Append(" and yytz.lbmc = ''" + SqlTextNested(requst["lbmc"]) + "''");
                    }

                    // qtts and htts are day counts before and after now that Convert.ToInt16 must
                    // parse. For example, qtts=7 and htts=3 keep yyrq from 7 days ago up to 3 days
                    // ahead. Non-numeric or out-of-range input throws and ends in the catch block.
                    if (!string.IsNullOrEmpty(requst["qtts"]))
                    {
                        sbWhere.Append(" and yytz.yyrq>=dateadd(day,-"+ Convert.ToInt16(requst["qtts"]).ToString() + ",getdate())");
                    }

                    if (!string.IsNullOrEmpty(requst["htts"]))
                    {
                        sbWhere.Append(" and yytz.yyrq<=dateadd(day," + Convert.ToInt16(requst["htts"]).ToString() + ",getdate())");
                    }

                    // The flags ydd, ygq and ygb act on presence alone: any non-empty value adds
                    // its condition.
                    if (!string.IsNullOrEmpty(requst["ydd"]))
                    {
                        sbWhere.Append(" and DATEDIFF(DAY,yytz.yyrq,GETDATE())=0");
                    }

                    if (!string.IsNullOrEmpty(requst["ygq"]))
                    {
                        sbWhere.Append(" and yytz.yyrq<getdate()");
                    }
                    if (!string.IsNullOrEmpty(requst["ygb"]))
                    {
                        sbWhere.Append(" and yytz.gb=1");
                    }

                    //归属地
                    string m_gsd_dqid = RegionBusiness.GetDqid(requst["gsd_dqid"]);
                    // If GetModel returns a region with a dqid for this operator, that dqid
                    // replaces the requested one and is then shortened to a prefix.
                    AdminRegion xzdq_model = RegionBusiness.GetModel(currentOperator.yhid, m_gsd_dqid);
                    if (xzdq_model != null)
                    {
                        if (!string.IsNullOrEmpty(xzdq_model.dqid))
                        {
                            //为控制每个人员的行政地区查询范围，将地区0去掉
                            m_gsd_dqid = xzdq_model.dqid;
                            // Strips trailing zero levels so the value can serve as a LIKE prefix.
                            // For example, "120000" ends in "0000" and becomes "12", and "120100"
                            // ends in "00" and becomes "1201".
                            if (m_gsd_dqid.Substring(m_gsd_dqid.Length - 4) == "0000")
                            {
                                m_gsd_dqid = m_gsd_dqid.Remove(2, m_gsd_dqid.Length - 2);
                            }
                            // This test runs on the already shortened value, so a two-character
                            // prefix from the step above is checked again against "00".
                            if (m_gsd_dqid.Substring(m_gsd_dqid.Length - 2) == "00")
                            {
                                m_gsd_dqid = m_gsd_dqid.Remove(4, m_gsd_dqid.Length - 4);
                            }
                        }
                    }

                    //户口所在地
                    string m_hkdz_dqid = RegionBusiness.GetDqid(requst["hkdz_dqid"]);
                    // Applies the same lookup and zero-stripping to the household-registration
                    // region.
                    AdminRegion xzdq_model_hkdz = RegionBusiness.GetModel(currentOperator.yhid, m_hkdz_dqid);
                    if (xzdq_model_hkdz != null)
                    {
                        if (!string.IsNullOrEmpty(xzdq_model_hkdz.dqid))
                        {
                            //为控制每个人员的行政地区查询范围，将地区0去掉
                            m_hkdz_dqid = xzdq_model_hkdz.dqid;
                            if (m_hkdz_dqid.Substring(m_hkdz_dqid.Length - 4) == "0000")
                            {
                                m_hkdz_dqid = m_hkdz_dqid.Remove(2, m_hkdz_dqid.Length - 2);
                            }
                            if (m_hkdz_dqid.Substring(m_hkdz_dqid.Length - 2) == "00")
                            {
                                m_hkdz_dqid = m_hkdz_dqid.Remove(4, m_hkdz_dqid.Length - 4);
                            }
                        }
                    }
                    //建档单位
                    if (!string.IsNullOrEmpty(requst["jddwid"]))
                    {
                        // Matches the founding hospital, or, when gsdwid is also sent, the owning
                        // unit. Both are inside one parenthesis so the OR does not escape the
                        // surrounding ANDs.
                        sbWhere.Append(" and (jbzl.jdyyid = ''" + SqlTextNested(requst["jddwid"]) + "''");
                        if (!string.IsNullOrEmpty(requst["gsdwid"]))
                        { sbWhere.Append(" or  xse.gsdwid = ''" + SqlTextNested(requst["gsdwid"]) + "''"); }
                        sbWhere.Append(")");
                    }
                    //归属地
                    if (!string.IsNullOrEmpty(requst["gsd_dqid"]))
                    {
                        // The household-region prefix is applied only when gsd_dqid is also
                        // present, and it is ANDed inside the same parenthesis.
                        sbWhere.Append(" and (xse.gsd_dqid like ''" + SqlTextNested(m_gsd_dqid) + "%''");
                        if (!string.IsNullOrEmpty(requst["hkdz_dqid"]))
                        { sbWhere.Append(" and xse.hkdz_dqid like ''" + SqlTextNested(m_hkdz_dqid) + "%''"); }
                        sbWhere.Append(")");
                    }
                    #endregion 查询参数

                    #region 组织分页查询JSON串
                    // yytz is an inner join, so only children with an active notice appear, and a
                    // child with several active notices appears once per notice.
                    orderStr = " " + DbHelper._ET + ".dbo.sj_et_xse xse     left join " + DbHelper._ET + ".dbo.sj_et_xse_jbqk jbqk on jbqk.etid=xse.etid and jbqk.zt=0 left join " + DbHelper._ET + ".dbo.sj_etbj_jbzl jbzl on jbzl.etid=xse.etid and jbzl.zt=0 inner join " + DbHelper._ET + ".dbo.sj_etbj_yytz yytz on yytz.etid=xse.etid and yytz.zt=0 inner join " + DbHelper._DM + ".dbo.dm_xtgl_dwdm dwdm on xse.dwid = dwdm.dwid and dwdm.zt=0";
                    str2 = @"xse.fq_xm,xse.mq_xm,xse.jtzz_dqfhmc,yytz.*";

                    dataset = JImportData.JGetDataSet(tableKey, orderStr, str2, this.rowStart, this.rowEnd, fields, sortOrder, sbWhere.ToString());
                    dataset.Dispose();

                    this._json.Append(JString.DataSetToDataGrid(dataset));
                    #endregion JSON
                    this.strCode = StatusCode._200;
                    this.strMsg = "数据获取成功";
                }
            }
            catch (Exception ex)
            {
                this.strMsg = JString.ReplaceAll(ex.Message.ToString());
            }
            return JString.CallBackCode(this.strCode, this.strMsg, "data", this._json.ToString().TrimEnd(new char[] { ',' }));
        }
        #endregion 查询预约通知信息


        #region 体检通数据查询
        /// <summary>
        /// Lists health-check results either from both sources combined or from one. The sources
        /// are scattered-child checks in sj_etbj_jkjc and kindergarten checks in sj_jtet_kb_ettj.
        /// Each result is joined to its child and to slsc through dybid.
        /// </summary>
        public string tjtjbSearch()
        {
            try
            {
                if (bLoginCzy.AppCheckOperator(this.currentOperator, "sj_jtet_tjfx_tjtjb", "browse", ref strCode, ref strMsg))
                {
                    string str2 = string.Empty;
                    string orderStr = string.Empty;
                    // The paging key defaults to sjid, the common id name both sources expose; the
                    // single-table jkjc branch switches it to tjid.
                    string ordertype = "sjid";
                    string sortOrder = "desc";
                    string fields = "tjrq";
                    DataSet dataset = new DataSet();

                    #region 分页参数
                    if (!string.IsNullOrEmpty(requst["page"]))
                    {
                        this._pageCurrent = Convert.ToInt32(requst["page"]);
                    }
                    if (!string.IsNullOrEmpty(requst["pageSize"]))
                    {
                        this._pageSize = Convert.ToInt32(requst["pageSize"]);
                        if (this._pageSize < 1)
                        {
                            this._pageSize = 1500;
                        }
                        if (!string.IsNullOrEmpty(requst["sortOrder"]))
                        {
                            sortOrder = SortDirection(requst["sortOrder"], sortOrder);
                            fields = SortField(requst["sortName"], fields);
                        }
                    }
                    if (this._pageCurrent > 0)
                    {
                        this.rowStart = (_pageCurrent - 1) * this._pageSize + 1;
                        this.rowEnd = this._pageCurrent * this._pageSize;
                    }
                    #endregion 分页参数

                    #region 查询参数

                    string tjlb = requst["tjlb"];//散居儿童+在园体检
                    string strwherezh = string.Empty;
                    string strwheresj = string.Empty;
                    string strwheretjzld = string.Empty;
                    string strwhere = string.Empty;
                    // Supplies three where-fragments: one for the jkjc source, one for the kb_ettj
                    // source, and one shared filter appended to either.
                    BuildWhereClauses(out strwheresj, out strwherezh, out strwheretjzld);

                    // An empty tjlb or the combined label selects the UNION of both tables.
                    if (string.IsNullOrEmpty(tjlb) || tjlb== "散居儿童+在园体检")//两个表汇总
                    {
                        // Each branch of the UNION applies its own fragments inside the subquery,
                        // and the columns are renamed to one shape. For example, tjid becomes
                        // sjid, rq becomes tjrq and jcys becomes jcys_zj, while the jkjc side gets
                        // a constant tjlb label and empty yeymc and bjmc. The result is wrapped as
                        // derived table a.
                        orderStr = @"
(SELECT    sjid,jkjc.etid, qc,xss,xss_pj,jkjc.jcjg,qgsc_zs,qgsc_zc,qgsc_ys,qgsc_yc,qgsc_jl,jkjc.xm,jkjc.xb,CONVERT(varchar, jkjc.csrq, 23) as csrq,CONVERT(varchar, tjrq, 23) as tjrq,jkjc.sznl,jkjc.nl,jkjc.yl,jkjc.sc,jkjc.tz,tz_lcpj1,tz_lcpj2,tz_lcpj6,sc_lcpj1,sc_lcpj2,sc_lcpj6,sgtz_lcpj1,sgtz_lcpj2,sgtz_lcpj6,jbsj,qdsj,jcdwmc,jcys_zj,tjlb,jkjc.yeymc,jkjc.bjmc  FROM " + DbHelper._ET + ".dbo.sj_jtet_kb_ettj jkjc inner join " + DbHelper._ET + ".dbo.sj_et_xse xse on xse.etid=jkjc.etid left join " + DbHelper._ET + ".dbo.sj_et_slsc slsc on jkjc.sjid=slsc.dybid and slsc.zt=0    where 1=1 " + strwherezh + strwheretjzld +
@" UNION
SELECT tjid as sjid,jkjc.etid,    qc,xss,xss_pj,jkjc.jcjg, qgsc_zs,qgsc_zc,qgsc_ys,qgsc_yc, qgsc_jl,xm,xb,CONVERT(varchar, csrq, 23) as csrq,CONVERT(varchar, jkjc.rq, 23) as tjrq,jkjc.sznl,jkjc.nl,jkjc.yl,jkjc.sc,jkjc.tz,tz_lcpj1,tz_lcpj2,tz_lcpj6,sc_lcpj1,sc_lcpj2,sc_lcpj6,sgtz_lcpj1,sgtz_lcpj2,sgtz_lcpj6,jbsj,qdsj,jkjc.jcdwmc,jkjc.jcys as jcys_zj,''散居儿童健康检查'' as tjlb,'''' as yeymc,'''' as bjmc  FROM " + DbHelper._ET + ".dbo.sj_etbj_jkjc jkjc inner join " + DbHelper._ET + ".dbo.sj_et_xse xse on xse.etid=jkjc.etid left join " + DbHelper._ET + ".dbo.sj_et_slsc slsc on jkjc.tjid=slsc.dybid and slsc.zt=0 where 1=1 " + strwheresj + strwheretjzld + ") as a";
                        // strwhere stays empty on this path because all filters already sit inside
                        // the union branches.
                        str2 = "*";
                    }
                    else//一个表状态
                    {
                        if (tjlb == "散居儿童健康检查")
                        {
                            // Only scattered-child checks from sj_etbj_jkjc are used, with the
                            // same column aliases as the union branch.
                            orderStr = DbHelper._ET + ".dbo.sj_etbj_jkjc jkjc inner join " + DbHelper._ET + ".dbo.sj_et_xse xse on xse.etid=jkjc.etid left join " + DbHelper._ET + ".dbo.sj_et_slsc slsc on jkjc.tjid=slsc.dybid and slsc.zt=0";
                            str2 = @"tjid as sjid,jkjc.etid,qc,xss,xss_pj,jkjc.jcjg,qgsc_zs,qgsc_zc,qgsc_ys,qgsc_yc,qgsc_jl,  xm,xb,CONVERT(varchar, csrq, 23) as csrq,CONVERT(varchar, jkjc.rq, 23) as tjrq,jkjc.sznl,jkjc.nl,jkjc.yl,jkjc.sc,jkjc.tz,tz_lcpj1,tz_lcpj2,tz_lcpj6,sc_lcpj1,sc_lcpj2,sc_lcpj6,sgtz_lcpj1,sgtz_lcpj2,sgtz_lcpj6,jbsj,qdsj,jkjc.jcdwmc,jkjc.jcys as jcys_zj,''散居儿童健康检查'' as tjlb,'''' as yeymc,'''' as bjmc";
                            strwhere = strwhere + strwheresj + strwheretjzld;
                            ordertype = "tjid";
                            // This fixed date column replaces both the default and any client
                            // sortName, since jkjc has rq rather than tjrq.
                            fields = "jkjc.rq";
                        }
                        else
                        {
                            // Any other tjlb is treated as a report type stored in kb_ettj.tjlb
                            // and is added as an exact-match filter.
                            strwherezh = strwherezh + " and jkjc.tjlb = ''" + SqlTextNested(tjlb) + "''";//查询是哪个类型的体检报告
                            if (!string.IsNullOrEmpty(requst["sjfw"]))
                            {
                                if (requst["sjfw"] == "最后一次体检")
                                {
                                    // row_number partitioned by etid and ordered by tjrq
                                    // descending numbers each child's active checks from newest.
                                    // Keeping rowid=1 leaves only the latest check per child, and
                                    // the tjlb filter is then applied to that row.
                                    orderStr = DbHelper._ET + ".dbo.sj_et_xse xse   inner join  (select row_number() over (PARTITION by etid order by tjrq desc) as rowid,* from " + DbHelper._ET + ".dbo.sj_jtet_kb_ettj where zt=0 ) as jkjc  on xse.etid=jkjc.etid and  jkjc.rowid=1   left join " + DbHelper._ET + ".dbo.sj_et_slsc slsc on jkjc.sjid=slsc.dybid and slsc.zt=0";
                                }
                                else if (requst["sjfw"] == "所有体检")
                                {
                                    // With "所有体检", or with no sjfw at all, every check row is
                                    // returned. Any other sjfw value leaves orderStr empty.
                                    orderStr = DbHelper._ET + ".dbo.sj_jtet_kb_ettj jkjc inner join " + DbHelper._ET + ".dbo.sj_et_xse xse on xse.etid=jkjc.etid left join " + DbHelper._ET + ".dbo.sj_et_slsc slsc on jkjc.sjid=slsc.dybid and slsc.zt=0";
                                }
                            }
                            else
                            {
                                orderStr = DbHelper._ET + ".dbo.sj_jtet_kb_ettj jkjc inner join " + DbHelper._ET + ".dbo.sj_et_xse xse on xse.etid=jkjc.etid left join " + DbHelper._ET + ".dbo.sj_et_slsc slsc on jkjc.sjid=slsc.dybid and slsc.zt=0";
                            }
                            str2 = @"sjid,jkjc.etid,jkjc.xm,jkjc.xb,CONVERT(varchar, jkjc.csrq, 23) as csrq,CONVERT(varchar, tjrq, 23) as tjrq,jkjc.sznl,jkjc.sc,jkjc.nl,jkjc.yl,jkjc.tz,tz_lcpj1,tz_lcpj2,tz_lcpj6,sc_lcpj1,sc_lcpj2,sc_lcpj6,sgtz_lcpj1,sgtz_lcpj2,sgtz_lcpj6,jbsj,qdsj,jcdwmc,jcys_zj,tjlb,jkjc.yeymc,jkjc.bjmc";
                            // Combines the tjlb condition added above with the shared fragment.
                            strwhere = strwherezh + strwheretjzld;
                        }
                    }

                    #endregion 查询参数

                    #region 组织分页查询JSON串
                    // ordertype serves as the paging key here instead of the tableKey used by the
                    // other methods.
                    dataset = JImportData.JGetDataSet(ordertype, orderStr, str2, this.rowStart, this.rowEnd, fields, sortOrder, strwhere); 
                    dataset.Dispose();

                    this._json.Append(JString.DataSetToDataGrid(dataset));
                    #endregion JSON
                    this.strCode = StatusCode._200;
                    this.strMsg = "数据获取成功";
                }
            }
            catch (Exception ex)
            {
                this.strMsg = JString.ReplaceAll(ex.Message.ToString());
            }
            return JString.CallBackCode(this.strCode, this.strMsg, "data", this._json.ToString().TrimEnd(new char[] { ',' }));
        }
        #endregion 体检通数据查询
    }
}
