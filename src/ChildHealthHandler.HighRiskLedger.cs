/*
 * Serves three request handlers: two paged list queries over sj_et_xse rows joined with
 * sj_etbj_gweza and sj_etbj_gwetz rows, and one action that adds, cancels, lock-toggles or edits a
 * sj_etbj_gwetz ledger row. Each reads its parameters from requst and checks the operator's
 * permission first. Each reports through the shared strCode, strMsg and _json members and returns
 * the JString.CallBackCode envelope, even after a caught exception. The list methods turn paging
 * and sort parameters into rowStart, rowEnd and a checked sort, build the table, field and WHERE
 * text, and pass them to JImportData.JGetDataSet. The action method queues at most one statement
 * and runs it only if no rule rejected the request.
 */
using System;
using System.Collections;
using System.Linq;
using System.Text;
using System.Text.RegularExpressions;
using System.Web;
using eroStandComm;
using System.Data;
using Newtonsoft.Json;
using JGeneral;
using JDBGeneral;
using BusinessLogic;
using DataModels;

namespace AppEtbj
{
    /// <summary>
    /// 助力儿童摸底调查
    /// </summary>
    public partial class ChildHealthHandler{
        #region 干围儿童清单列表
        /// <summary>
        /// 干围儿童清单列表
        /// </summary>
        public string GetRecordList()
        {
            // Any exception in this block, such as a non-numeric page value that Convert.ToInt32
            // rejects, is caught below; its message goes into strMsg and the envelope is still
            // returned.
            try
            {
                //1.判断该用户操作sj_etbj_jbzl权限
                if (bLoginCzy.AppCheckOperator(currentOperator, "sj_etbj_jbzl", "browse", ref strCode, ref strMsg))
                {
                    // lx is read but not used in the query that follows.
                    string lx = requst["lx"];
                    string strField = string.Empty;
                    string tables = string.Empty;
                    string SortOrder = "desc";
                    // Default sort is xse.csrq descending, keyed on xse.etid; these stand unless
                    // the request supplies valid overrides.
                    string sortName = "xse.csrq";
                    string IdFieldName = "xse.etid";


                    DataSet ds = new DataSet();


                    /*----------列表控件查询相关内容--开始--*/
                    #region 页数定义
                    if (!string.IsNullOrEmpty(requst["page"]))
                    {
                        // _pageCurrent is a shared member, so if page is absent it keeps whatever
                        // value it already holds.
                        _pageCurrent = Convert.ToInt32(requst["page"]);//datagrid插件回发过来的页数信息
                    }
                    if (!string.IsNullOrEmpty(requst["pageSize"]))
                    {
                        _pageSize = Convert.ToInt32(requst["pageSize"]);//datagrid插件回发过来的分页大小信息
                        // Zero or negative page sizes fall back to 1500 rows, so a pageSize of 0
                        // returns up to 1500 rows instead of none.
                        if (_pageSize < 1)
                        {
                            _pageSize = 1500; //如果小于1则默认为1500行
                        }
                        // Sort parameters are only read when pageSize is also present, because
                        // this check sits inside the pageSize branch.
                        if (!string.IsNullOrEmpty(requst["sortOrder"]))
                        {
                            SortOrder = SortDirection(requst["sortOrder"]);//datagrid插件回发过来的分页排序方式 desc为倒序 asc为正序
                            sortName = SortFieldOrDefault(requst["sortName"], sortName);  //datagrid插件回发过来的分页排序字段
                        }
                    }
                    // Converts a 1-based page into an inclusive row range, e.g. page 3 with
                    // pageSize 20 gives rowStart 41 and rowEnd 60; when the page is 0 or less,
                    // rowStart and rowEnd keep their earlier values.
                    if (_pageCurrent > 0)
                    {
                        rowStart = ((_pageCurrent - 1) * _pageSize) + 1;
                        rowEnd = _pageCurrent * _pageSize;
                    }
                    #endregion 页数定义

                    #region 查询条件
                    // Every clause starts with " and " and every literal uses doubled single
                    // quotes, the T-SQL escape inside a string literal, so the text is built to be
                    // embedded in a quoted statement. The fixed yhid clause below limits rows to
                    // the operator's yhid.
                    StringBuilder where = new StringBuilder();
                    string gsd_arrdqid = requst["gsd_arrdqid"];
                    string dqlx = requst["dqlx"];
                    where.Append(" and xse.yhid = ''" + currentOperator.yhid + "''");
                    // The region value is passed through RegionBusiness.GetDqid and then looked up
                    // for the operator's yhid. Only a region that is found adds a prefix LIKE on
                    // xse.gsd_dqid; an unknown one adds no region filter.
                    if (!string.IsNullOrEmpty(gsd_arrdqid))
                    {
                        gsd_arrdqid = RegionBusiness.GetDqid(requst["gsd_arrdqid"]);

                        AdminRegion dq = RegionBusiness.GetModel(currentOperator.yhid, gsd_arrdqid);
                        if (dq != null)
                        {
                            where.Append(" and xse.gsd_dqid like ''" + dq.dqid + "%''");
                        }
                    }
                    // Only the value 已管 adds a condition: it requires a joined gwetz row whose nf
                    // equals bbnf. Any other glzt value leaves the list unfiltered.
                    if (!string.IsNullOrEmpty(requst["glzt"]))
                    {
                        if (requst["glzt"] == "已管")
                        {
                            where.Append(" and gwetz.etid is not null and gwetz.nf=''" + SqlTextNested(requst["bbnf"]) + "''");
                        }
                    }
                    #endregion

                    #region 限定查询字段
                    // tzgl is 1 when a live gwetz row joined and 0 otherwise. The gwys subquery
                    // joins the zt=0 gwys values of the row's gwezaid into one string, each
                    // followed by a semicolon, by way of FOR XML PATH('').
                    strField = "xse.*,gweza.jdrq,gweza.sznl,gweza.clcs,gweza.zhg,gweza.ja,gweza.jarq,gweza.ly,"
                    + "case when gwetz.etid is not null then 1 else 0 end as tzgl,"
                    + " ( select replace(gwys,''<gwys>'','''')+'';''  from   " + DbHelper._ET + ".dbo.sj_etbj_gweza_gwys where gwezaid=gweza.gwezaid  and zt=0 FOR XML PATH('''')) as gwys";
                    #endregion

                    #region 构建联接表
                    // Both joins are left joins restricted to zt=0 rows, so a child with no live
                    // gweza or gwetz row still appears, with null columns.
                    tables = DbHelper._ET + ".dbo.sj_et_xse xse " +
     "left join " + DbHelper._ET + ".dbo.sj_etbj_gweza  gweza on xse.etid=gweza.etid and gweza.zt=0 " +
     " left join " + DbHelper._ET + ".dbo.sj_etbj_gwetz  gwetz on xse.etid=gwetz.etid and gwetz.zt=0     ";
                    #endregion

                    // JGetDataSet receives the key column, table expression, field list, row
                    // range, sort and WHERE text; the resulting DataSet is turned into the
                    // datagrid JSON below.
                    ds = JImportData.JGetDataSet(IdFieldName, tables, strField,
                        rowStart, rowEnd, sortName, SortOrder, where.ToString());
                    ds.Dispose();
                    //将datatable结果合成json对象
                    _json.Append(JString.DataSetToDataGrid(ds));
                    // Success code and message are set only after the query and JSON conversion
                    // finish; on a permission failure AppCheckOperator has already set them
                    // through its ref arguments.
                    strCode = StatusCode._200;
                    strMsg = "数据获取成功";

                }
            }
            catch (Exception err)
            {
                // strCode is not reset here, so the envelope carries whatever code was last set
                // alongside the exception message.
                strMsg = JString.ReplaceAll(err.Message.ToString());
            }
            //输出json
            return JString.CallBackCode(strCode, strMsg, "data", _json.ToString().TrimEnd(','));
        }
        #endregion 助力儿童和家庭清单列表

        #region 未纳入管理的干围儿童清单列表
        /// <summary>
        /// 未纳入管理的干围儿童清单列表
        /// </summary>
        public string GetManagedList()
        {
            // Same paging, sorting and error handling as GetRecordList, with the permission
            // checked against sj_etbj_gweza and a default sort of jbzl.jdrq descending.
            try
            {
                //1.判断该用户操作sj_etbj_gweza权限
                if (bLoginCzy.AppCheckOperator(currentOperator, "sj_etbj_gweza", "browse", ref strCode, ref strMsg))
                {
                    string strField = string.Empty;
                    string tables = string.Empty;
                    string SortOrder = "desc";
                    string sortName = "jbzl.jdrq";
                    string IdFieldName = "xse.etid";


                    DataSet ds = new DataSet();


                    /*----------列表控件查询相关内容--开始--*/
                    #region 页数定义
                    if (!string.IsNullOrEmpty(requst["page"]))
                    {
                        _pageCurrent = Convert.ToInt32(requst["page"]);//datagrid插件回发过来的页数信息
                    }
                    if (!string.IsNullOrEmpty(requst["pageSize"]))
                    {
                        _pageSize = Convert.ToInt32(requst["pageSize"]);//datagrid插件回发过来的分页大小信息
                        if (_pageSize < 1)
                        {
                            _pageSize = 1500; //如果小于1则默认为1500行
                        }
                        if (!string.IsNullOrEmpty(requst["sortOrder"]))
                        {
                            SortOrder = SortDirection(requst["sortOrder"]);//datagrid插件回发过来的分页排序方式 desc为倒序 asc为正序
                            sortName = SortFieldOrDefault(requst["sortName"], sortName);  //datagrid插件回发过来的分页排序字段
                        }
                    }
                    if (_pageCurrent > 0)
                    {
                        rowStart = ((_pageCurrent - 1) * _pageSize) + 1;
                        rowEnd = _pageCurrent * _pageSize;
                    }
                    #endregion 页数定义

                    #region 查询条件
                    StringBuilder where = new StringBuilder();
                    // where1 is appended to the ON clause of the djtz left join, not to WHERE. Its
                    // filters therefore never drop children; rows that fail them simply get null
                    // djtz columns.
                    StringBuilder where1 = new StringBuilder();//台账表联接条件
                    where.Append(" and xse.yhid = ''" + currentOperator.yhid + "''");

                    // csrq holds "from,to". The lower bound is inclusive, and the upper bound is
                    // moved one day later and made exclusive, so a child born at any time on the
                    // end day is still included.
                    if (!string.IsNullOrEmpty(requst["csrq"]))
                    {
                        string csrqh = requst["csrq"].Split(',').Length > 0 ? requst["csrq"].Split(',')[0] : "";
                        string csrqm = requst["csrq"].Split(',').Length > 1 ? requst["csrq"].Split(',')[1] : "";
                        if (!string.IsNullOrEmpty(csrqh)) { where.Append(" and xse.csrq>=''" + JString.GMTToLocal(csrqh).ToString("yyyy-MM-dd") + "''"); }
                        if (!string.IsNullOrEmpty(csrqm)) { where.Append(" and xse.csrq<''" + JString.GMTToLocal(csrqm).AddDays(1).ToString("yyyy-MM-dd") + "''"); }
                    }
                    // Equality filters on card number, name, sex and parents' names; each value
                    // passes through SqlTextNested before it is placed between the doubled quotes.
                    if (!string.IsNullOrEmpty(requst["kh"])) { where.Append(" and jbzl.kh=''" + SqlTextNested(requst["kh"]) + "'' "); }
                    if (!string.IsNullOrEmpty(requst["xm"])) { where.Append(" and xse.xm=''" + SqlTextNested(requst["xm"]) + "'' "); }
                    if (!string.IsNullOrEmpty(requst["xb"])) { where.Append(" and xse.xb=''" + SqlTextNested(requst["xb"]) + "'' "); }
                    if (!string.IsNullOrEmpty(requst["mq_xm"])) { where.Append(" and xse.mq_xm=''" + SqlTextNested(requst["mq_xm"]) + "'' "); }
                    if (!string.IsNullOrEmpty(requst["fq_xm"])) { where.Append(" and xse.fq_xm=''" + SqlTextNested(requst["fq_xm"]) + "'' "); }

                    // Joined as an ON condition, so a gsdwid that does not match leaves the child
                    // listed, with no ledger data.
                    if (!string.IsNullOrEmpty(requst["gsdwid"])) { where1.Append(" and djtz.gsdwid=''" + SqlTextNested(requst["gsdwid"]) + "'' "); }
                    if (!string.IsNullOrEmpty(requst["ja"]))
                    {
                        if (requst["ja"] == "已结案") where1.Append(" and djtz.ja=1 ");
                        if (requst["ja"] == "未结案") where1.Append(" and djtz.ja=0 ");
                    }
                    // Region scope compares djtz.hkdz_dqid against 2-, 4- and 6-character prefixes
                    // of the operator's dqid. 不限 and unknown labels add nothing. A dqid shorter
                    // than 6 characters makes Substring throw, which the catch reports.
                    if (!string.IsNullOrEmpty(requst["hklb"]))
                    {
                        string hklx = requst["hklb"];
                        switch (hklx)
                        {
                            case "不限": break;
                            case "县内": where1.Append(" and djtz.hkdz_dqid like ''" + currentOperator.dqid.Substring(0, 6) + "%''"); break;
                            case "县外": where1.Append(" and (djtz.hkdz_dqid like ''" + currentOperator.dqid.Substring(0, 2) + "%'' and djtz.hkdz_dqid not like ''" + currentOperator.dqid.Substring(0, 6) + "%'') "); break;
                            case "市内": where1.Append(" and (djtz.hkdz_dqid like ''" + currentOperator.dqid.Substring(0, 2) + "%'' and djtz.hkdz_dqid  like ''" + currentOperator.dqid.Substring(0, 4) + "%'') "); break;
                            case "市内县外": where1.Append(" and (djtz.hkdz_dqid like ''" + currentOperator.dqid.Substring(0, 2) + "%'' and djtz.hkdz_dqid  like ''" + currentOperator.dqid.Substring(0, 4) + "%'' and djtz.hkdz_dqid not  like ''" + currentOperator.dqid.Substring(0, 6) + "%'') "); break;
                            case "市外": where1.Append(" and (djtz.hkdz_dqid like ''" + currentOperator.dqid.Substring(0, 2) + "%'' and djtz.hkdz_dqid not like ''" + currentOperator.dqid.Substring(0, 4) + "%'') "); break;
                            case "省内县外": where1.Append(" and (djtz.hkdz_dqid like ''" + currentOperator.dqid.Substring(0, 2) + "%'' and  djtz.hkdz_dqid not like ''" + currentOperator.dqid.Substring(0, 6) + "%'')"); break;
                            case "省内市外": where1.Append(" and (djtz.hkdz_dqid like ''" + currentOperator.dqid.Substring(0, 2) + "%'' and djtz.hkdz_dqid not like ''" + currentOperator.dqid.Substring(0, 4) + "%'')"); break;
                            case "省外": where1.Append(" and djtz.hkdz_dqid not like ''" + currentOperator.dqid.Substring(0, 2) + "%''"); break;
                        }
                    }
                    // Only the exact label 只统计归属到村级 restricts rows to gweza.dqgljb=6.
                    if (!string.IsNullOrEmpty(requst["gsd_xd"]))
                    {
                        if (requst["gsd_xd"] == "只统计归属到村级")
                        {
                            where.Append(" and gweza.dqgljb=6 ");
                        }
                    }
                    // Maps each age label to a comparison on gweza.nl; labels that are not listed
                    // add no age filter.
                    if (!string.IsNullOrEmpty(requst["tznl"]))
                    {
                        string nl = requst["tznl"];
                        switch (nl)
                        {
                            case "5岁以下": where.Append(" and gweza.nl<5 "); break;
                            case "0岁": where.Append(" and gweza.nl=0 "); break;
                            case "1岁": where.Append(" and gweza.nl=1 "); break;
                            case "2岁": where.Append(" and gweza.nl=2 "); break;
                            case "3岁": where.Append(" and gweza.nl=3 "); break;
                            case "4岁": where.Append(" and gweza.nl=4 "); break;
                            case "5岁": where.Append(" and gweza.nl=5 "); break;
                            case "6岁": where.Append(" and gweza.nl=6 "); break;
                            case "7岁以下": where.Append(" and gweza.nl<7 "); break;
                            case "7岁以上": where.Append(" and gweza.nl>7 "); break;
                        }
                    }
                    if (!string.IsNullOrEmpty(requst["gwys"]))
                    {
                        // Reuses the same concatenated gwys subquery as the field list and keeps
                        // rows whose string contains the requested text anywhere.
                        if (requst["gwys"] != "不限") where.Append(@" and ( select replace(gwys,''<gwys>'','''')+'';''  from   " + DbHelper._ET + ".dbo.sj_etbj_gweza_gwys where gwezaid=gweza.gwezaid  and zt=0 FOR XML PATH('''')) like ''%" + SqlTextNested(requst["gwys"]) + "%''");
                    }
                    if (!string.IsNullOrEmpty(requst["tznf"]))
                    {
                        // Unlike the other djtz filters, this one goes into WHERE, so it removes
                        // children with no matching ledger row.
                        if (requst["tznf"] != "不限") where.Append(" and djtz.nf=''" + SqlTextNested(requst["tznf"]) + "'' ");
                    }
                    // A null or unlisted tzlb matches no case and adds nothing; each listed label
                    // becomes a fixed hklb code in the join condition.
                    string tzlb = requst["tzlb"];  //台账户籍类别
                    switch (tzlb)
                    {
                        case "县内": where1.Append(" and djtz.hklb=''bxian''"); break;
                        case "市内县外": where1.Append(" and djtz.hklb=''bswx''"); break;
                        case "省内市外": where1.Append(" and djtz.hklb=''bsws''"); break;
                        case "省外": where1.Append(" and djtz.hklb=''wseng''"); break;
                    }
                    // 散居 and 集体 map to fixed gweza.ly values; other values are ignored.
                    if (!string.IsNullOrEmpty(requst["daly"]))
                    {
                        if (requst["daly"] == "散居") { where.Append(" and gweza.ly=''健康体检'' "); }
                        if (requst["daly"] == "集体") { where.Append(" and (gweza.ly=''在园体检'' or gweza.ly=''入园体检'' ) "); }
                    }
                    if (!string.IsNullOrEmpty(requst["jdys"])) { where.Append(" and gweza.jdys=''" + SqlTextNested(requst["jdys"]) + "'' "); }
                    if (!string.IsNullOrEmpty(requst["zc"]))
                    {
                        // 是 and 否 select zc 1 or 0; any other value adds nothing.
                        if (requst["zc"] == "是") where1.Append(" and djtz.zc = 1"); else if (requst["zc"] == "否") where1.Append(" and djtz.zc = 0");
                    }
                    if (!string.IsNullOrEmpty(requst["pc_cfgl"]))
                    {
                        // Any non-empty pc_cfgl limits ledger rows to etids that have more than
                        // one sj_etbj_gwetz row, counting rows of every zt.
                        where1.Append(" and djtz.etid IN (SELECT etid FROM " + DbHelper._ET + ".dbo.sj_etbj_gwetz" + "  GROUP BY etid HAVING COUNT(*) > 1 )");
                    }
                    #endregion 查询条件

                    #region 限定查询字段
                    // Pulls gweza, xse and jbzl columns, two concatenated subquery strings (gwys
                    // and gwys_mx), and dagljl columns. It also pulls every djtz column, two of
                    // which are aliased with a tz_ prefix.
                    strField = "gweza.jdrq, gweza.ja as za_ja,gweza.jddwmc,gweza.gwlb,gweza.jdys,gweza.sznl,xse.tz,xse.sc,"
                        + " xse.gsd_dqfhmc,xse.gsdwmc, "
                    + "  xse.xm,xse.xb,xse.csrq,xse.fq_xm,xse.mq_xm,xse.lxdh,xse.hjfl,"
                    + " jbzl.kh, "
                    + " ( select replace(gwys,''<gwys>'','''')+'';''  from   " + DbHelper._ET + ".dbo.sj_etbj_gweza_gwys where gwezaid=gweza.gwezaid  and zt=0 FOR XML PATH('''')) as gwys, "
                    + " ( select replace(gwys_mx,''<gwys_mx>'','''')+'';''  from   " + DbHelper._ET + ".dbo.sj_etbj_gweza_gwys where gwezaid=gweza.gwezaid  and zt=0 FOR XML PATH('''')) as gwys_mx,"
                    + "dagljl.jsrq,dagljl.zh_gsd_dqfhmc,"
                    + "dagljl.zcrq as zq_zcrq, "
                    + "djtz.hkdz_dqfhmc as tz_hkdz_dqfhmc,djtz.jtzz_dqfhmc as tz_jtzz_dqfhmc,"
                    + "djtz.*";
                    // jbzl and gweza are inner joins, so only children that have a jbzl row and a
                    // gweza row with zt=0 are listed; djtz and dagljl are optional left joins.
                    tables = " " + DbHelper._ET + ".dbo.sj_et_xse xse inner join " + DbHelper._ET + ".dbo.sj_etbj_jbzl jbzl on jbzl.etid=xse.etid " +
         "inner join " + DbHelper._ET + ".dbo.sj_etbj_gweza gweza on xse.etid=gweza.etid and gweza.zt=0 " +
         " left join " + DbHelper._ET + ".dbo.sj_etbj_gwetz djtz on djtz.gwezaid = gweza.gwezaid and djtz.zt=0 " + where1.ToString() + " " +
         "left join " + DbHelper._ET + ".dbo.sj_etbj_dagljl dagljl on dagljl.etid = xse.etid and dagljl.zt=0";

                    #endregion

                    // Built and returned the same way as in GetRecordList; the WHERE text and
                    // table expression carry all the filters gathered above.
                    ds = JImportData.JGetDataSet(IdFieldName, tables, strField,
                        rowStart, rowEnd, sortName, SortOrder, where.ToString());
                    ds.Dispose();
                    //将datatable结果合成json对象
                    _json.Append(JString.DataSetToDataGrid(ds));
                    strCode = StatusCode._200;
                    strMsg = "数据获取成功";

                }
            }
            catch (Exception err)
            {
                strMsg = JString.ReplaceAll(err.Message.ToString());
            }
            //输出json
            return JString.CallBackCode(strCode, strMsg, "data", _json.ToString().TrimEnd(','));
        }
        #endregion 助力儿童和家庭清单列表

        /// <summary>
        /// 排序方式只允许asc或desc
        /// </summary>
        private static string SortDirection(string value)
        {
            // Anything other than a case-insensitive "asc", including null or empty, becomes
            // "desc".
            return string.Equals(value, "asc", StringComparison.OrdinalIgnoreCase) ? "asc" : "desc";
        }

        /// <summary>
        /// 排序字段只允许字段名
        /// </summary>
        private static string SortFieldOrDefault(string value, string defaultValue)
        {
            // Accepts only letters, digits, underscores and dots, so "xse.csrq" passes but "csrq
            // desc" or an empty value falls back to defaultValue.
            return !string.IsNullOrEmpty(value) && Regex.IsMatch(value, @"^[A-Za-z0-9_.]+$") ? value : defaultValue;
        }

        #region 干预台账操作
        /// <summary>
        /// czlx chooses the action: lrgl adds a ledger row, qxgl cancels it, sd toggles its lock
        /// and save edits its fields. Any other value queues nothing.
        /// </summary>
        public string gwetzAciton()
        {
            try
            {
                string etid = requst["etid"];
                string sjid = requst["sjid"];

                string czlx = requst["czlx"];
                string hklb = requst["hklb"];
                // The permission action depends on whether czlx is lrgl, mapped through
                // JString.boolToCzfs. On failure the method returns at once with the codes
                // AppCheckOperator set.
                if (!bLoginCzy.AppCheckOperator(currentOperator, "sj_etbj_gwetz", JString.boolToCzfs(czlx == "lrgl"), ref strCode, ref strMsg))
                {
                    return JString.CallBackCode(strCode, strMsg, "data", _json.ToString().TrimEnd(','));
                }

                // Collects the statements to run together in one DbHelper.ExecuteSqlTran call;
                // each path below adds at most one.
                ArrayList sqllist = new ArrayList();
                // The ledger row is found by sjid, while the jbzl and xse rows are found by etid;
                // all three lookups are scoped to the operator's yhid.
                ChildHighRiskRegistration model = bSjetbjgwetz.GetModel(currentOperator.yhid, sjid);//查询台账信息
                ChildBasicInfo jbzl = ChildBasicBusiness.GetModel(currentOperator.yhid, etid);//查询儿童信息
                ChildRecord xse = ChildInfoBusiness.GetModel(currentOperator.yhid, etid);//查询儿童信息
                // Turns the Chinese region label into the hklb code stored on new rows; a label
                // that is not listed is stored unchanged.
                switch (hklb)
                {
                    case "不限": hklb = "all"; break;
                    case "县内": hklb = "bxian"; break;
                    case "县外": hklb = "wxian"; break;
                    case "市内": hklb = "bshi"; break;
                    case "市外": hklb = "wshi"; break;
                    case "市内县外": hklb = "bswx"; break;
                    case "省内县外": hklb = "bsewx"; break;
                    case "省内市外": hklb = "bsws"; break;
                    case "省外": hklb = "wseng"; break;
                }
                // With no xse row, nothing is queued and strMsg stays empty, so the request still
                // ends with the success code and message.
                if (xse != null)
                {
                    if (czlx == "lrgl")//将助力儿童纳入工作台账
                    {
                        // A ledger row found by sjid blocks a new entry.
                        if (model != null)
                        {
                            strMsg = "该儿童已纳入管理，不能重复管理";
                        }
                        else
                        {
                            // The child's gsdwid must equal the operator's dwid; an empty gsdwid
                            // is rejected too.
                            if (string.IsNullOrEmpty(xse.gsdwid) || xse.gsdwid != currentOperator.dwid)
                            {
                                strMsg = "该儿童没有归属到贵单位，不能纳入贵单位台账";
                            }
                            else 
                            {
                                model = new ChildHighRiskRegistration();
                                // A new sjid is generated from the operator's dwid; bh, gwezaid
                                // and zhg come straight from the request.
                                model.sjid = JImportData.GetTableid(currentOperator.dwid);
                                model.yhid = xse.yhid;
                                model.gsdwid = currentOperator.dwid;
                                model.bh = requst["zabh"];
                                model.gwezaid = requst["gwezaid"];
                                model.etid = xse.etid;
                                // nf is the current calendar year; GetRecordList's 已管 filter
                                // compares it with bbnf.
                                model.nf = DateTime.Now.Year;
                                model.dwid = currentOperator.dwid;
                                // ja and zc are copied from the jbzl row. If no jbzl row exists,
                                // this dereference throws and the catch reports the message.
                                model.ja = jbzl.ja;
                                model.zc = jbzl.zc;
                                model.sd = false;
                                model.hklb = hklb;
                                model.hkdz_dqid = xse.hkdz_dqid;
                                model.hkdz_dqfhmc = xse.hkdz_dqfhmc;
                                model.hkdz_mx = xse.hkdz_mx;
                                model.jtzz_dqid = xse.jtzz_dqid;
                                model.jtzz_dqfhmc = xse.jtzz_dqfhmc;
                                model.jtzz_mx = xse.jtzz_mx;

                                model.glys = currentOperator.xm;
                                model.zhg = requst["zhg"];
                                // zt=0 marks the row as live; every join in the list queries
                                // requires zt=0.
                                model.zt = 0;
                                model.dwid = currentOperator.dwid;

                                sqllist.Add(bSjetbjgwetz.InsertUpdateSqlForValue(model));
                            }
                               
                        }
                    }
                    else if (czlx == "qxgl")//将助力儿童取消工作台账
                    {
                        // A missing ledger row adds no message and no statement, which ends in
                        // success.
                        if (model != null)
                        {
                            if (model.gsdwid != currentOperator.dwid)
                            {
                                strMsg = "该儿童没有归属到贵单位，不能取消";
                            }
                            else
                            {
                                // Cancelling sets zt=1 instead of deleting, so the row drops out
                                // of every zt=0 join in the list queries.
                                model.zt = 1;
                                sqllist.Add(bSjetbjgwetz.InsertUpdateSqlForValue(model));
                            }
                        }
                    }
                    else if (czlx == "sd")
                    {
                        if (model != null)
                        {
                            if (model.gsdwid != currentOperator.dwid) strMsg = "该儿童没有归属到贵单位，不能锁定";
                            else
                            {
                                // Each call flips the lock. Unlocking also sets js and records who
                                // released it and when, while locking records the operator's name,
                                // level and time; fields from the earlier state are not cleared.
                                if (model.sd)
                                {
                                    model.sd = false;
                                    model.js = true;
                                    model.jsczyxm = currentOperator.xm;
                                    model.jssj = DateTime.Now;
                                }
                                else
                                {
                                    model.sd = true;
                                    model.sdczyxm = currentOperator.xm;
                                    model.sdczyjb = currentOperator.czyjb;
                                    model.sdsj = DateTime.Now;
                                }
                                sqllist.Add(bSjetbjgwetz.InsertUpdateSqlForValue(model));
                            }                          
                        }
                    }
                    else if (czlx == "save")
                    {
                        // Edits are allowed only to the owning unit and only while the row is
                        // unlocked; a locked row gets its own message.
                        if (model != null)
                        {
                            if (model.gsdwid != currentOperator.dwid)
                            {
                                strMsg = "该儿童没有归属到贵单位，不能更改";
                            }
                            else if (!model.sd)
                            {
                                // Any non-empty ja value sets ja to true, whatever its text. No
                                // path here sets it back to false.
                                if (!string.IsNullOrEmpty(requst["ja"]))
                                {
                                    model.ja = true;
                                    // An empty date is stored as
                                    // DefaultValue.DefaultValueForNullDate instead of null.
                                    if (!string.IsNullOrEmpty(requst["jarq"])) { model.jarq = JString.GMTToLocal(requst["jarq"]); } else { model.jarq = DefaultValue.DefaultValueForNullDate; }
                                    model.jayy = requst["jayy"];
                                }
                                // yey is handled the same way as ja. yeymc is updated only when
                                // the yeyid lookup finds a record and otherwise keeps its earlier
                                // value.
                                if (!string.IsNullOrEmpty(requst["yey"]))
                                {
                                    model.yey = true;
                                    if (!string.IsNullOrEmpty(requst["rysj"])) { model.rysj = JString.GMTToLocal(requst["rysj"]); } else { model.rysj = DefaultValue.DefaultValueForNullDate; }
                                    model.yeyid = requst["yeyid"];
                                    sj_jtet_yey yey = bSjjtetyey.GetModel(currentOperator.yhid, model.yeyid);
                                    if (yey != null)
                                    {
                                        model.yeymc = yey.mc;
                                    }
                                }
                                sqllist.Add(bSjetbjgwetz.InsertUpdateSqlForValue(model));
                            }
                            else
                            {
                                strMsg = "已经锁定数据不能更改!";
                            }
                        }
                    }
                }

                // Every rejection above sets strMsg, so the transaction runs only while it is
                // still empty; an empty sqllist also reaches this point and reports success.
                if (string.IsNullOrEmpty(strMsg))
                {
                    DbHelper.ExecuteSqlTran(sqllist);
                    strCode = StatusCode._200;
                    strMsg = "数据处理成功";
                }

            }
            catch (Exception err)
            {
                // Exceptions from lookups, date parsing or the transaction leave strCode as last
                // set and put the message into strMsg.
                strMsg = JString.ReplaceAll(err.Message);
            }
            //输出json
            return JString.CallBackCode(strCode, strMsg, "data", _json.ToString().TrimEnd(','));
        }
        #endregion
    }

}
