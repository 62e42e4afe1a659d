/*
 * Serves child-health endpoints of ChildHealthHandler: three read methods that filter children and
 * two write methods that merge two child cards or move a newborn-visit record onto a filed child.
 * Each public method first checks the current operator's right on a table through
 * bLoginCzy.AppCheckOperator. It then reads parameters from the shared requst collection and
 * reports through the shared strCode and strMsg fields, which JString.CallBackCode wraps together
 * with a data payload. The read methods build WHERE fragments by string concatenation, pass free
 * text through SqlValue, and share the paging fields _pageCurrent, _pageSize, rowStart and rowEnd.
 * The write methods collect update statements in an ArrayList and run them as one batch only when
 * no validation message was set.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Text;
using System.Text.RegularExpressions;
using System.Web;
using System.Collections;
using System.Web.SessionState;

using JGeneral;
using DataModels;
using BusinessLogic;

using Newtonsoft.Json;
using JDBGeneral;
using Newtonsoft.Json.Linq;



namespace AppEtbj
{
    public partial class ChildHealthHandler
    {

        /// <summary>
        /// 去除拼接到 SQL 中的值里的单引号
        /// </summary>
        private static string SqlValue(string value)
        {
            // Strips every single quote rather than escaping it, so input a'b is matched as ab;
            // null passes through as null.
            return value == null ? null : value.Replace("'", "");
        }

        /// <summary>
        /// 排序字段须为列名（可带表别名）
        /// </summary>
        private static bool IsSortColumn(string name)
        {
            // Accepts a bare identifier or alias.column, such as "csrq" or "xse.csrq". Null,
            // empty, or anything with spaces, commas, brackets or a second dot fails, so "xse.csrq
            // desc" is rejected.
            return !string.IsNullOrEmpty(name)
                && Regex.IsMatch(name, @"^[A-Za-z_][A-Za-z0-9_]*(\.[A-Za-z_][A-Za-z0-9_]*)?$");
        }

        /// <summary>
        /// Returns one page of children who have active (zt=0) rows in xse, jbqk, jbzl and ettj,
        /// filtered by request fields, as data-grid JSON built from JImportData.JGetDataSet.
        /// </summary>
        public string ryzyJdet()
        {
            try
            {
                // When the browse check on sj_jtet_kb_ettj fails, the whole body is skipped and
                // the reply carries whatever AppCheckOperator left in strCode and strMsg through
                // its ref arguments.
                if (BusinessLogic.bLoginCzy.AppCheckOperator(currentOperator, "sj_jtet_kb_ettj", "browse", ref strCode, ref strMsg))
                {
                    string fields = string.Empty;
                    string from = string.Empty;

                    // Defaults are newest birth date first, with xse.etid passed to JGetDataSet as
                    // the key column.
                    string sortOrder = "desc";
                    string sortName = "xse.csrq";
                    string key = "xse.etid";
                    DataSet dsRows = new DataSet();

                    if (!string.IsNullOrEmpty(requst["page"]))
                    {
                        // Convert.ToInt32 throws on non-numeric text, and the catch below turns
                        // that into strMsg.
                        _pageCurrent = Convert.ToInt32(requst["page"]);
                    }


                    if (!string.IsNullOrEmpty(requst["pageSize"]))
                    {
                        _pageSize = Convert.ToInt32(requst["pageSize"]);
                        // A page size of zero or less falls back to 1500 rows.
                        if (_pageSize < 1)
                        {
                            _pageSize = 1500;

                        }

                        // Sort parameters are read only inside the pageSize branch, and sortName
                        // only when sortOrder is also sent. Any order other than a trimmed,
                        // case-insensitive "asc" becomes "desc", and a sortName that fails
                        // IsSortColumn keeps xse.csrq.
                        if (!string.IsNullOrEmpty(requst["sortOrder"]))
                        {
                            sortOrder = string.Equals(requst["sortOrder"].Trim(), "asc", StringComparison.OrdinalIgnoreCase) ? "asc" : "desc";
                            if (IsSortColumn(requst["sortName"]))
                            {
                                sortName = requst["sortName"];
                            }
                        }
                    }

                    // Row bounds are 1-based and inclusive: page 3 with pageSize 20 gives rowStart
                    // 41 and rowEnd 60. When page is absent or not positive, rowStart and rowEnd
                    // keep the values already held in those fields.
                    if (_pageCurrent > 0)
                    {
                        rowStart = (_pageCurrent - 1) * _pageSize + 1;
                        rowEnd = _pageCurrent * _pageSize;

                    }



                    // Each condition starts with " and " so the text can follow an existing WHERE.
                    // Values here are wrapped in doubled single quotes, unlike the fragments in
                    // jdetYwjdet and GetNewbornVisits, which go straight into query text. New
                    // conditions added here follow the doubled quoting.
                    StringBuilder DtsCmdWhere = new StringBuilder();
                    if (!string.IsNullOrEmpty(requst["jdrq1"]))
                    {
                        // Dates go through GMTToLocal and are re-formatted as yyyy-MM-dd, so only
                        // the day part takes part in the comparison.
                        DtsCmdWhere.Append(" and jbzl.jdrq>=''" + requst["jdrq1"].GMTToLocal().ToString("yyyy-MM-dd") + "''");
                    }
                    if (!string.IsNullOrEmpty(requst["jdrq2"]))
                    {
                        // The upper bound is the next day and is exclusive: an end day D becomes
                        // jdrq < D+1, which keeps every time of day D. The csrq pair below works
                        // the same way.
                        DtsCmdWhere.Append(" and  jbzl.jdrq<''" + requst["jdrq2"].GMTToLocal().AddDays(1).ToString("yyyy-MM-dd") + "''");
                    }
                    if (!string.IsNullOrEmpty(requst["csrq1"]))
                    {
                        DtsCmdWhere.Append(" and xse.csrq>=''" + requst["csrq1"].GMTToLocal().ToString("yyyy-MM-dd") + "''");
                    }
                    if (!string.IsNullOrEmpty(requst["csrq2"]))
                    {
                        DtsCmdWhere.Append(" and  xse.csrq<''" + requst["csrq2"].GMTToLocal().AddDays(1).ToString("yyyy-MM-dd") + "''");
                    }
                    if (!string.IsNullOrEmpty(requst["xm"]))
                    {
                        // xm, xb, kh, bjzh and jdys are substring matches, with % on both sides of
                        // the value.
                        DtsCmdWhere.Append(" and xse.xm like ''%" + SqlValue(requst["xm"]) + "%''");
                    }

                    if (!string.IsNullOrEmpty(requst["xb"]))
                    {
                        DtsCmdWhere.Append(" and xse.xb like ''%" + SqlValue(requst["xb"]) + "%''");
                    }

                    if (!string.IsNullOrEmpty(requst["kh"]))
                    {
                        DtsCmdWhere.Append(" and jbzl.kh like ''%" + SqlValue(requst["kh"]) + "%''");
                    }

                    if (!string.IsNullOrEmpty(requst["bjzh"]))
                    {
                        DtsCmdWhere.Append(" and jbzl.bjzh like ''%" + SqlValue(requst["bjzh"]) + "%''");

                    }


                    if (!string.IsNullOrEmpty(requst["jdys"]))
                    {
                        DtsCmdWhere.Append(" and jbzl.jdys like ''%" + SqlValue(requst["jdys"]) + "%''");
                    }

                    string tjlb = string.Empty;
                    // Only the two exact texts set tjlb. Any other non-empty jdyany still appends
                    // the clause, with tjlb left empty.
                    if (!string.IsNullOrEmpty(requst["jdyany"]))
                    {

                        if (requst["jdyany"] == "在园体检")
                        {
                            tjlb = "在园体检";
                        }
                        if (requst["jdyany"] == "入园体检")
                        {
                            tjlb = "入园体检";
                        }

                        DtsCmdWhere.Append(" and ettj.tjlb=''" + tjlb + "''");

                    }


                    string dqid = requst["dqid"];
                    string dqlx = requst["dqlx"];
                    // The region filter runs only when dqid is sent. GetDqid and GetModel resolve
                    // it for the current operator's yhid, and when no region model comes back no
                    // clause is added.
                    if (!string.IsNullOrEmpty(dqid))
                    {

                        dqid = RegionBusiness.GetDqid(requst["dqid"]);

                        AdminRegion modelxzdq = RegionBusiness.GetModel(currentOperator.yhid, dqid);
                        if (modelxzdq != null)
                        {
                            // The shortened code is used as a prefix, so each LIKE below matches
                            // every code that starts with it.
                            dqid = modelxzdq.dqid.ShorDqid();

                            // dqlx picks the column: hkdz, jtzz, gsdz and mqhkdz each test one
                            // column. "and" needs both hkdz_dqid and jtzz_dqid to start with the
                            // prefix, and "or" needs either one. Any other value adds nothing.
                            switch (dqlx)
                            {
                                case "hkdz":
                                    DtsCmdWhere.Append(" and xse.hkdz_dqid like ''" + dqid + "%''");
                                    break;
                                case "jtzz":
                                    DtsCmdWhere.Append(" and xse.jtzz_dqid like ''" + dqid + "%''");
                                    break;
                                case "gsdz":
                                    DtsCmdWhere.Append(" and xse.gsd_dqid like ''" + dqid + "%''");
                                    break;
                                case "mqhkdz":
                                    DtsCmdWhere.Append(" and jbqk.mq_hkdz_dqid like ''" + dqid + "%''");
                                    break;
                                case "and":
                                    DtsCmdWhere.Append(" and (xse.hkdz_dqid like ''" + dqid + "%'' and xse.jtzz_dqid like ''" + dqid + "%'' )");
                                    break;
                                case "or":
                                    DtsCmdWhere.Append(" and (xse.hkdz_dqid like ''" + dqid + "%'' or xse.jtzz_dqid like ''" + dqid + "%'' )");
                                    break;
                            }
                        }
                    }


                    // hjfl "是" keeps rows whose hjfl is 户籍 and "非" keeps 非户籍. Other values add no
                    // clause.
                    if (!string.IsNullOrEmpty(requst["hjfl"]))
                    {
                        if (requst["hjfl"] == "是")
                        {
                            DtsCmdWhere.Append(" and xse.hjfl=''户籍''");
                        }
                        else if (requst["hjfl"] == "非")
                        {
                            DtsCmdWhere.Append(" and xse.hjfl=''非户籍''");
                        }
                    }

                    // hklb cuts dqid to its first 9, 6, 4 or 2 characters and matches hkdz_dqid by
                    // that prefix, so a shorter cut matches more codes. dqid here is the shortened
                    // code when the region block above resolved one, and otherwise the raw request
                    // value.
                    switch (requst["hklb"])
                    {
                        case "本乡":
                            DtsCmdWhere.Append(" and xse.hkdz_dqid like ''" + SqlValue(dqid.Substring(0, 9)) + "%''");
                            break;
                        case "本县":
                            DtsCmdWhere.Append(" and xse.hkdz_dqid like ''" + SqlValue(dqid.Substring(0, 6)) + "%''");
                            break;
                        case "本市":
                            DtsCmdWhere.Append(" and xse.hkdz_dqid like ''" + SqlValue(dqid.Substring(0, 4)) + "%''");
                            break;
                        case "本省":
                            DtsCmdWhere.Append(" and xse.hkdz_dqid like ''" + SqlValue(dqid.Substring(0, 2)) + "%''  ");
                            break;
                    }

                    // Parent names are exact matches, unlike the substring match on xm above.
                    if (!string.IsNullOrEmpty(requst["mq_xm"]))
                    {
                        DtsCmdWhere.Append(" and xse.mq_xm = ''" + SqlValue(requst["mq_xm"]) + "''");
                    }

                    if (!string.IsNullOrEmpty(requst["fq_xm"]))
                    {
                        DtsCmdWhere.Append(" and xse.fq_xm = ''" + SqlValue(requst["fq_xm"]) + "''");
                    }


                    #region 建档单位 接生医院 出生医院
                    // jddwid opens a parenthesised OR group that ebyyid and jsyyid can only join,
                    // so they are ignored when jddwid is empty. For example, jddwid A with jsyyid
                    // B yields "and (jbzl.jdyyid = A or xse.jsyyid = B)".
                    if (!string.IsNullOrEmpty(requst["jddwid"]))
                    {
                        DtsCmdWhere.Append(" and (jbzl.jdyyid = ''" + SqlValue(requst["jddwid"]) + "''");
                        if (!string.IsNullOrEmpty(requst["ebyyid"]))
                        {
                            DtsCmdWhere.Append(" or  xse.ebyyid = ''" + SqlValue(requst["ebyyid"]) + "''");
                        }

                        if (!string.IsNullOrEmpty(requst["jsyyid"]))
                        {
                            DtsCmdWhere.Append(" or  xse.jsyyid = ''" + SqlValue(requst["jsyyid"]) + "''");
                        }
                        DtsCmdWhere.Append(")");
                    }

                    #endregion

                    #region 工商地  hkdz
                    // The same pattern applies here: hkdz_dqid is OR-ed with gsd_dqid and is used
                    // only when gsd_dqid is sent. Both are exact matches, not prefixes.
                    if (!string.IsNullOrEmpty(requst["gsd_dqid"]))
                    {
                        DtsCmdWhere.Append(" and ( xse.gsd_dqid = ''" + SqlValue(requst["gsd_dqid"]) + "''");
                        if (!string.IsNullOrEmpty(requst["hkdz_dqid"]))
                        {
                            DtsCmdWhere.Append(" or xse. hkdz_dqid = ''" + SqlValue(requst["hkdz_dqid"]) + "''");
                        }
                        DtsCmdWhere.Append(")");
                    }
                    #endregion

                    // Returns all xse columns plus the filing, exam and birthplace columns from
                    // the other three aliases.
                    fields = " xse.*,jbzl.jdrq,jbzl.jdys,jbzl.jdyy,ettj.tjrq,ettj.sznl,ettj.tjlb,ettj.yeymc,ettj.jcys_zj,jbqk.csd_dqfhmc,jbqk.csd_mx";
                    // All four joins are inner and require zt=0, so a child appears only with
                    // active rows in every table. The child appears once per combination of
                    // matching rows; for example, two active ettj rows give two lines.
                    from = DbHelper._ET + ".dbo.sj_et_xse xse " +
                        " inner join " + DbHelper._ET + ".dbo.sj_et_xse_jbqk jbqk on xse.etid=jbqk.etid and jbqk.zt=0 " +
                        " inner join " + DbHelper._ET + ".dbo.sj_etbj_jbzl jbzl on xse.etid=jbzl.etid and jbzl.zt=0 and xse.zt=0 " +
                        " inner join " + DbHelper._ET + ".dbo.sj_jtet_kb_ettj ettj on xse.etid=ettj.etid and ettj.zt=0 ";



                    // JGetDataSet receives the key, the FROM text, the field list, the row bounds,
                    // the sort and the WHERE fragment as separate arguments.
                    dsRows = JImportData.JGetDataSet(key, from, fields, rowStart, rowEnd, sortName, sortOrder, DtsCmdWhere.ToString());


                    dsRows.Dispose();
                    // The grid JSON is appended to the shared _json builder, which is what the
                    // return statement sends as data.
                    _json.Append(JGeneral.JString.DataSetToDataGrid(dsRows));

                    strCode = StatusCode._200;
                    strMsg = "数据获取成功";
                }
            }
            catch (Exception ee)
            {
                // Only strMsg changes on an error; strCode keeps the value it held before.
                strMsg = ee.Message.ToString().ReplaceAll();

            }


            // A trailing comma is trimmed from _json before it is wrapped with the code and
            // message.
            return JGeneral.JString.CallBackCode(strCode, strMsg, "data", _json.ToString().TrimEnd(','));


        }


        /// <summary>
        /// Returns two lists for the same filters. yjdList holds up to 100 children whose jbzl row
        /// has jd=1. wjdList holds up to 100 children whose jbzl row has jd=0, joined to their
        /// active jkjc rows.
        /// </summary>
        public string jdetYwjdet()
        {

            JObject rejdetDataList = new JObject();

            try
            {
                // This method needs browse rights on sj_et_xse; on failure the reply carries what
                // AppCheckOperator set.
                if (BusinessLogic.bLoginCzy.AppCheckOperator(currentOperator, "sj_et_xse", "browse", ref strCode, ref strMsg))
                {
                    // Paging is parsed as in ryzyJdet, but each query below is capped with top 100
                    // instead.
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
                    }
                    if (_pageCurrent > 0)
                    {
                        rowStart = (_pageCurrent - 1) * _pageSize + 1;
                        rowEnd = _pageCurrent * _pageSize;
                    }

                    //数据范围

                    StringBuilder DtsCmdWhere = new StringBuilder();
                    // DtsCmdWhere goes into both queries, but dtsCmdWhere goes only into the
                    // second, which is the only one that joins the jkjc alias.
                    StringBuilder dtsCmdWhere = new StringBuilder();

                    //工商地
                    string dqid = requst["dqid"];
                    // Unlike ryzyJdet, the region lookup runs even when no dqid is sent. Whatever
                    // GetDqid returns is looked up, and a found region limits both lists to
                    // gsd_dqid codes that start with its shortened dqid.
                    dqid = RegionBusiness.GetDqid(requst["dqid"]);

                    AdminRegion modelxzdq = RegionBusiness.GetModel(currentOperator.yhid, dqid);
                    if (modelxzdq != null)
                    {
                        string mastergsd_dqid = modelxzdq.dqid.ShorDqid();
                        // Quotes here are single because this fragment is concatenated straight
                        // into the query text.
                        DtsCmdWhere.Append(" and xse.gsd_dqid like '" + mastergsd_dqid + "%'");
                    }

                    if (!string.IsNullOrEmpty(requst["rq1"]))
                    {
                        DtsCmdWhere.Append(" and xse.csrq>='" + requst["rq1"].GMTToLocal().ToString("yyyy-MM-dd") + "'");
                    }
                    if (!string.IsNullOrEmpty(requst["rq2"]))
                    {
                        DtsCmdWhere.Append(" and  xse.csrq<'" + requst["rq2"].GMTToLocal().AddDays(1).ToString("yyyy-MM-dd") + "'");
                    }


                    // Any non-empty xmmhpp turns the name filter into a substring LIKE; otherwise
                    // xm must match exactly.
                    if (!string.IsNullOrEmpty(requst["xmmhpp"]))
                    {
                        if (!string.IsNullOrEmpty(requst["xm"]))
                        {
                            DtsCmdWhere.Append(" and xse.xm like '%" + SqlValue(requst["xm"]) + "%'");
                        }
                    }
                    else
                    {
                        if (!string.IsNullOrEmpty(requst["xm"]))
                        {
                            DtsCmdWhere.Append(" and xse.xm = '" + SqlValue(requst["xm"]) + "'");
                        }
                    }

                    if (!string.IsNullOrEmpty(requst["mq_xm"]))
                    {
                        DtsCmdWhere.Append(" and xse.mq_xm = '" + SqlValue(requst["mq_xm"]) + "'");
                    }

                    if (!string.IsNullOrEmpty(requst["xb"]))
                    {
                        DtsCmdWhere.Append(" and xse.xb like '%" + SqlValue(requst["xb"]) + "%'");
                    }



                    // jddwid goes into DtsCmdWhere, so it filters both lists through jbzl.jdyyid.
                    if (!string.IsNullOrEmpty(requst["jddwid"]))
                    {
                        DtsCmdWhere.Append(" and jbzl.jdyyid = '" + SqlValue(requst["jddwid"]) + "'");
                    }

                    if (!string.IsNullOrEmpty(requst["jcdwid"]))
                    {
                        dtsCmdWhere.Append(" and jkjc.jcdwid = '" + SqlValue(requst["jcdwid"]) + "'");
                    }



                    // Neither query has an ORDER BY, so which 100 rows come back is left to the
                    // database.
                    StringBuilder sbyjd = new StringBuilder();
                    StringBuilder sbwjd = new StringBuilder();

                    // The first query selects jd=1 children, with the filing date, unit and kh
                    // taken from jbzl ahead of xse.*.
                    sbyjd.Append("select top 100 jbzl.jdrq,jbzl.jdyy,jbzl.kh,xse.*");
                    sbyjd.Append(" from  " + DbHelper._ET + ".dbo.sj_et_xse xse inner join " + DbHelper._ET + ".dbo.sj_etbj_jbzl jbzl " +
                        "on xse.etid=jbzl.etid and jbzl.zt=0 and xse.zt=0 and jbzl.jd=1 " + " where 1=1 " + DtsCmdWhere + "  ");

                    // The second query selects jd=0 children, once per active jkjc row, with
                    // jkjc.rq renamed jcrq.
                    sbwjd.Append("select top 100  jkjc.tjid, jkjc.rq as jcrq,jkjc.jcdwmc,jkjc.jcys,jkjc.jcjg,jkjc.tgfypj,xse.*");
                    sbwjd.Append("  from  " + DbHelper._ET + ".dbo.sj_et_xse xse inner join " + DbHelper._ET + ".dbo.sj_etbj_jbzl jbzl " +
                        "on xse.etid=jbzl.etid and jbzl.zt=0 and xse.zt=0 and jbzl.jd=0 " +
                        " inner join " + DbHelper._ET + ".dbo.sj_etbj_jkjc jkjc on xse.etid=jkjc.etid and jkjc.zt=0 " +
                        " where 1=1 " + DtsCmdWhere + " " + dtsCmdWhere + "  ");


                    // dayList holds the jd=1 result and weekList the jd=0 result; they are
                    // returned under yjdList and wjdList.
                    JArray dayList = DbHelper.QueryArr(sbyjd.ToString());
                    JArray weekList = DbHelper.QueryArr(sbwjd.ToString());

                    rejdetDataList.Add("yjdList", dayList);
                    rejdetDataList.Add("wjdList", weekList);


                    strCode = StatusCode._200;
                    strMsg = "数据获取成功";
                }
            }
            catch (Exception ee)
            {
                strMsg = ee.Message.ToString().ReplaceAll();

            }


            // data is the text of the JSON object with both arrays. If the method fails before
            // they are added, data is "{}".
            return JGeneral.JString.CallBackCode(strCode, strMsg, "data", rejdetDataList.ToString());


        }


        /// <summary>
        /// 合并两张儿童卡（合并卡的数据转入保留卡）
        /// </summary>
        /// <returns></returns>
        public string MergeChildCards()
        {
            try
            {
                // Merging needs edit rights on sj_et_xse; on failure nothing is queued or run.
                if (BusinessLogic.bLoginCzy.AppCheckOperator(currentOperator, "sj_et_xse", "edit", ref strCode, ref strMsg))
                {


                    // Statements are queued in order and nothing is written until the end. The
                    // merged card's zt=1 marks come first, followed by the re-pointing of its
                    // dependent records.
                    ArrayList Sqllist = new ArrayList();


                    //保留卡 儿童etid
                    string blketid = requst["blketid"];
                    // blkgrid is written only into the grid field of moved checkup and home-visit
                    // records.
                    string blkgrid = requst["blkgrid"];

                    //合并删除卡 儿童etid
                    string hbketid = requst["hbketid"];

                    // Both models for the merged card are loaded with the operator's yhid before
                    // either id is validated.
                    ChildRecord modelHbkets = ChildInfoBusiness.GetModel(currentOperator.yhid, hbketid);
                    ChildBasicInfo modelhbkjbzl = ChildBasicBusiness.GetModel(currentOperator.yhid, hbketid);

                    if (!string.IsNullOrEmpty(blketid))
                    {
                        if (!string.IsNullOrEmpty(hbketid))
                        {
                            if (modelHbkets != null)
                            {
                                // Marking is skipped when both ids are equal, so a card is not
                                // flagged as merged into itself. The re-pointing loops below still
                                // run in that case and rewrite etid to the same value.
                                if (blketid != hbketid)
                                {
                                    // zt=1 takes the card out of every zt=0 query in this file.
                                    // scczyxm stores the operator name followed by 被合并, and scrq
                                    // stores the current time.
                                    modelHbkets.zt = 1;
                                    modelHbkets.scczyxm = currentOperator.xm + "被合并";
                                    modelHbkets.scrq = DateTime.Now;
                                    Sqllist.Add(ChildInfoBusiness.InsertUpdateSqlForValue(modelHbkets));
                                }
                            }

                            // The jbzl-side model is marked the same way, independently of whether
                            // the xse-side model was found.
                            if (modelhbkjbzl != null)
                            {
                                if (blketid != hbketid)
                                {
                                    modelhbkjbzl.zt = 1;
                                    modelhbkjbzl.scczyxm = currentOperator.xm + "被合并";
                                    modelhbkjbzl.scrq = DateTime.Now;
                                    Sqllist.Add(ChildBasicBusiness.InsertUpdateSqlForValue(modelhbkjbzl));
                                }
                            }

                            // Quotes are stripped once here and the result is reused in all four
                            // record filters below.
                            string hbketidSql = SqlValue(hbketid);

                            //健康检查 儿童ET表  
                            #region 健康检查 儿童ET表  
                            List<HealthCheckup> modelJkjcList = ChildCheckBusiness.GetModelFilter(currentOperator.yhid, " and etid='" + hbketidSql + "'");
                            // Each checkup found under the merged etid is moved to the kept card
                            // by rewriting etid and grid, then queued as an update.
                            foreach (HealthCheckup endModel in modelJkjcList)
                            {
                                endModel.etid = blketid;
                                endModel.grid = blkgrid;
                                Sqllist.Add(ChildCheckBusiness.InsertUpdateSqlForValue(endModel));
                            }

                            //家庭访视 儿童ET表  
                            List<HomeVisitRecord> modelJtfsList = FamilyFeedingService.GetModelFilter(currentOperator.yhid, " and etid='" + hbketidSql + "'");
                            // Home-visit records are moved the same way, with both etid and grid
                            // rewritten.
                            foreach (HomeVisitRecord endModel in modelJtfsList)
                            {
                                endModel.etid = blketid;
                                endModel.grid = blkgrid;
                                Sqllist.Add(FamilyFeedingService.InsertUpdateSqlForValue(endModel));
                            }

                            //筛查 儿童ET表  
                            List<ScreeningRecord> modelslscList = HearingScreeningService.GetModelFilter(currentOperator.yhid, " and etid='" + hbketidSql + "'");
                            // Screening records get only etid rewritten; their grid stays as
                            // loaded.
                            foreach (ScreeningRecord endModel in modelslscList)
                            {
                                endModel.etid = blketid;
                                Sqllist.Add(HearingScreeningService.InsertUpdateSqlForValue(endModel));
                            }

                            //入园体检 儿童ET表  
                            List<sj_jtet_kb_ettj> modelettjList = ChildExamService.GetModelFilter(currentOperator.yhid, " and etid='" + hbketidSql + "'");
                            // Exam records likewise get only etid rewritten.
                            foreach (sj_jtet_kb_ettj endModel in modelettjList)
                            {
                                endModel.etid = blketid;
                                Sqllist.Add(ChildExamService.InsertUpdateSqlForValue(endModel));
                            }



                            #endregion

                        }
                        else
                        {
                            // This message is set when hbketid is missing, which leaves the queue
                            // empty and blocks the write below.
                            strMsg = "未找到合并卡的儿童ID";
                        }
                    }
                    else
                    {
                        // blketid is checked first, so when it is missing hbketid is not examined
                        // at all.
                        strMsg = "未找到保留卡的儿童ID";
                    }

                    // The batch runs only when strMsg is still empty at this point. Either
                    // validation message above, or any text already held in the shared field,
                    // stops the write.
                    if (string.IsNullOrEmpty(strMsg))
                    {
                        // ExecuteSqlTranVal gets the whole list and may write a message into
                        // strMsg. Only when it returns true is the same list passed to
                        // ExecuteSqlTran and success reported.
                        if (DbHelper.ExecuteSqlTranVal(Sqllist, ref strMsg))
                        {
                            DbHelper.ExecuteSqlTran(Sqllist);
                            strMsg = "数据合并成功";
                            strCode = StatusCode._200;
                        }
                    }
                }
            }
            catch (Exception er)
            {
                // On an exception only strMsg is replaced, and strCode keeps its earlier value.
                strMsg = er.Message.ReplaceAll();
            }

            // This method adds nothing to _json, so data is whatever the shared builder already
            // holds.
            return JGeneral.JString.CallBackCode(strCode, strMsg, "data", _json.ToString().TrimEnd(','));

        }

        /// <summary>
        /// 查询新生儿访视与建档儿童映射信息
        /// </summary>
        /// <returns></returns>
        public string GetNewbornVisits()
        {

            // This method returns two lists. yjdList holds up to 100 children with an active jbzl
            // row where jd=1. wjdList holds up to 100 children with an active sj_ycf_ck_xsedj row
            // in the _FN database.
            JObject rejdetDataList = new JObject();
            try
            {
                // This method needs browse rights on sj_et_xse, as in jdetYwjdet.
                if (BusinessLogic.bLoginCzy.AppCheckOperator(currentOperator, "sj_et_xse", "browse", ref strCode, ref strMsg))
                {
                    // Paging is parsed as elsewhere, but both queries are capped at top 100 rows.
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
                    }

                    if (_pageCurrent > 0)
                    {
                        rowStart = (_pageCurrent - 1) * _pageSize + 1;
                        rowEnd = _pageCurrent * _pageSize;

                    }



                    StringBuilder DtsCmdWhere = new StringBuilder();
                    // Here dtsCmdWhere carries only the jddwid filter and goes only into the first
                    // query. The second query left-joins jbzl and receives DtsCmdWhere alone.
                    StringBuilder dtsCmdWhere = new StringBuilder();

                    //工商地
                    string dqid = requst["dqid"];

                    // The region lookup runs even without a dqid, as in jdetYwjdet, and a found
                    // region adds a gsd_dqid prefix filter to both lists.
                    dqid = RegionBusiness.GetDqid(requst["dqid"]);

                    AdminRegion modelxzdq = RegionBusiness.GetModel(currentOperator.yhid, dqid);
                    if (modelxzdq != null)
                    {
                        string mastergsd_dqid = modelxzdq.dqid.ShorDqid();
                        DtsCmdWhere.Append(" and xse.gsd_dqid like '" + mastergsd_dqid + "%'");
                    }

                    if (!string.IsNullOrEmpty(requst["rq1"]))
                    {
                        DtsCmdWhere.Append(" and xse.csrq>='" + requst["rq1"].GMTToLocal().ToString("yyyy-MM-dd") + "'");
                    }
                    if (!string.IsNullOrEmpty(requst["rq2"]))
                    {
                        DtsCmdWhere.Append(" and  xse.csrq<'" + requst["rq2"].GMTToLocal().AddDays(1).ToString("yyyy-MM-dd") + "'");
                    }


                    // The name rule is the same as in jdetYwjdet: any xmmhpp value means a
                    // substring match, otherwise xm must match exactly.
                    if (!string.IsNullOrEmpty(requst["xmmhpp"]))
                    {
                        if (!string.IsNullOrEmpty(requst["xm"]))
                        {
                            DtsCmdWhere.Append(" and xse.xm like '%" + SqlValue(requst["xm"]) + "%'");
                        }
                    }
                    else
                    {
                        if (!string.IsNullOrEmpty(requst["xm"]))
                        {
                            DtsCmdWhere.Append(" and xse.xm = '" + SqlValue(requst["xm"]) + "'");
                        }
                    }

                    if (!string.IsNullOrEmpty(requst["mq_xm"]))
                    {
                        DtsCmdWhere.Append(" and xse.mq_xm = '" + SqlValue(requst["mq_xm"]) + "'");
                    }

                    if (!string.IsNullOrEmpty(requst["xb"]))
                    {
                        DtsCmdWhere.Append(" and xse.xb like '%" + SqlValue(requst["xb"]) + "%'");
                    }

                    // jddwid lands in the first query only, as a filter on jbzl.jdyyid.
                    if (!string.IsNullOrEmpty(requst["jddwid"]))
                    {
                        dtsCmdWhere.Append(" and jbzl.jdyyid = '" + SqlValue(requst["jddwid"]) + "'");
                    }

                    // jsyyid is an exact match on xse and sits in DtsCmdWhere, so it filters both
                    // lists.
                    if (!string.IsNullOrEmpty(requst["jsyyid"]))
                    {
                        DtsCmdWhere.Append(" and xse.jsyyid = '" + SqlValue(requst["jsyyid"]) + "'");
                    }




                    StringBuilder sbyjd = new StringBuilder();
                    StringBuilder sbwjd = new StringBuilder();

                    // The first list needs an active jbqk row and an active jbzl row with jd=1.
                    sbyjd.Append("select top 100 jbzl.jdrq,jbzl.jdyy,jbzl.kh,jbqk.csd_dqfhmc,xse.* ");

                    // Because xsedj is left-joined, its ON conditions decide only whether xsedj
                    // rows attach. They remove no xse rows, and no xsedj column is selected.
                    sbyjd.Append(" from  " + DbHelper._ET + ".dbo.sj_et_xse xse left join   " + DbHelper._FN + ".dbo.sj_ycf_ck_xsedj xsedj" +
                        " on xsedj.etid=xse.etid and xsedj.zt=0 and isnull(xsedj.etid,'')=''" + //新生儿访视建档关联
                        " inner join   " + DbHelper._ET + ".dbo.sj_et_xse_jbqk jbqk on jbqk.etid=xse.etid and jbqk.zt=0 " +
                        " inner join   " + DbHelper._ET + ".dbo.sj_etbj_jbzl jbzl on xse.etid=jbzl.etid and jbzl.zt=0 and jbzl.jd=1" +
                        " where 1=1 " + DtsCmdWhere + " " + dtsCmdWhere + " ");


                    sbwjd.Append("select  top 100 jbzl.jdrq,jbzl.jdyy,jbzl.kh, jbqk.csd_dqfhmc,xse.* ");


                    // In the second list, the inner join on xsedj keeps only children with an
                    // active row there. jbzl is left-joined, so a child whose jbzl row fails the
                    // ON conditions stays in the list with null jdrq, jdyy and kh.
                    sbwjd.Append("  from  " + DbHelper._ET + ".dbo.sj_et_xse xse inner join   " + DbHelper._FN + ".dbo.sj_ycf_ck_xsedj xsedj" +
                        " on xsedj.etid=xse.etid and xsedj.zt=0 " + //新生儿访视建档关联
                        " inner join   " + DbHelper._ET + ".dbo.sj_et_xse_jbqk jbqk on jbqk.etid=xse.etid and jbqk.zt=0" +
                        " left join " + DbHelper._ET + ".dbo.sj_etbj_jbzl jbzl on xse.etid=jbzl.etid and jbzl.zt=0 and xse.zt=0 and (jbzl.jd=0 or isnull(jbzl.etid,'')='') " +
                        " where 1=1 " + DtsCmdWhere + " ");





                    // dayList is the first query's result and weekList the second's; they are
                    // returned as yjdList and wjdList.
                    JArray dayList = DbHelper.QueryArr(sbyjd.ToString());
                    JArray weekList = DbHelper.QueryArr(sbwjd.ToString());

                    rejdetDataList.Add("yjdList", dayList);
                    rejdetDataList.Add("wjdList", weekList);


                    strCode = StatusCode._200;
                    strMsg = "数据获取成功";
                }
            }
            catch (Exception ee)
            {
                strMsg = ee.Message.ToString().ReplaceAll();

            }


            // data is the text of the JSON object with both arrays, or "{}" if the method failed
            // before they were added.
            return JGeneral.JString.CallBackCode(strCode, strMsg, "data", rejdetDataList.ToString());

        }


        /// <summary>
        /// 新生儿访视建档映射 （映射新生儿访视）
        /// </summary>
        /// <returns></returns>
        public string MapNewbornToChild()
        {
            try
            {
                // Mapping needs edit rights on sj_et_xse; on failure nothing is queued.
                if (BusinessLogic.bLoginCzy.AppCheckOperator(currentOperator, "sj_et_xse", "edit", ref strCode, ref strMsg))
                {

                    // The list holds at most the single update built below.
                    ArrayList Sqllist = new ArrayList();


                    //建档儿童ET表
                    string jdEtid = requst["jdEtid"];

                    //新生儿访视 儿童ET表
                    string xseEtid = requst["xseEtid"];


                    // The xse record is loaded with the operator's yhid before either id is
                    // checked.
                    ChildRecord modelxse = ChildInfoBusiness.GetModel(currentOperator.yhid, xseEtid);


                    if (!string.IsNullOrEmpty(xseEtid))
                    {
                        if (!string.IsNullOrEmpty(jdEtid))
                        {
                            // The loaded record takes jdEtid as its etid, and the update is built
                            // from that changed model. No other table is touched here.
                            modelxse.etid = jdEtid;
                            Sqllist.Add(ChildInfoBusiness.InsertUpdateSqlForValue(modelxse));
                        }
                        else
                        {
                            strMsg = "未找到建档儿童信息";
                        }
                    }
                    else
                    {
                        // xseEtid is checked first, so a missing xseEtid reports this message and
                        // jdEtid is not examined.
                        strMsg = "未找到新生儿信息";
                    }



                    // Gating is the same as in MergeChildCards: the batch runs only with an empty
                    // strMsg, and success is reported only when ExecuteSqlTranVal returns true.
                    if (string.IsNullOrEmpty(strMsg))
                    {
                        if (DbHelper.ExecuteSqlTranVal(Sqllist, ref strMsg))
                        {
                            DbHelper.ExecuteSqlTran(Sqllist);
                            strMsg = "数据映射成功";
                            strCode = StatusCode._200;
                        }
                    }
                }
            }
            catch (Exception er)
            {
                // On an exception only strMsg is replaced.
                strMsg = er.Message.ReplaceAll();
            }

            // _json is not written here, so data is whatever the shared builder already holds.
            return JGeneral.JString.CallBackCode(strCode, strMsg, "data", _json.ToString().TrimEnd(','));

        }

    }

}
