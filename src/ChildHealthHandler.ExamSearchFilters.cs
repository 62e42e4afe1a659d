/*
 * Builds SQL WHERE fragments for child health-exam statistics from request parameters. It produces
 * one string for scattered-living children, one for kindergarten children, and one of conditions
 * common to both. Each fragment is a run of " and ..." clauses meant to follow an existing WHERE.
 * Literals are written with doubled quotes because the text sits inside a quoted SQL string that
 * is run dynamically. The common string is appended to both group strings at the end, so the
 * caller uses sjetSql and jtetSql directly.
 */
using DataModels;
using JDBGeneral;
using JGeneral;
using System;
using System.Globalization;
using System.Web;
using System.Web.SessionState;

namespace AppEtbj
{
    public partial class ChildHealthHandler
    {
        /// <summary>
        /// 统计班级体检where条件
        /// </summary>
        /// <param name="sjetSql">散居儿童条件</param>
        /// <param name="jtetSql">集体儿童条件</param>
        /// <param name="pubSql">公共条件</param>
        private void BuildWhereClauses(out string sjetSql, out string jtetSql, out string pubSql)
        {
            // All three outputs start empty, so a group whose block is skipped returns only the
            // common conditions added at the end.
            sjetSql = string.Empty; jtetSql = string.Empty; pubSql = string.Empty;
            // tjlb selects which group blocks run: empty runs both, otherwise its text is matched
            // by substring below.
            string tjlb = requst["tjlb"];
            decimal nl;
            #region 公共条件
            string dqid = requst["gsd_dqid"];//档案地区

            if (!string.IsNullOrEmpty(dqid))
            {
                // The raw region parameter is resolved to a region code, then trailing zero groups
                // are trimmed so the LIKE prefix covers a whole province or city.
                dqid = BusinessLogic.RegionBusiness.GetDqid(requst["gsd_dqid"]);
                if (!string.IsNullOrEmpty(dqid))
                {
                    // Example: 330000 ends in 0000 and becomes 33, and 33 then fails the 00 test;
                    // 330100 fails the first test, ends in 00 and becomes 3301; a code ending in
                    // neither stays whole.
                    if (dqid.Substring(dqid.Length - 4) == "0000")
                    {
                        dqid = dqid.Remove(2, dqid.Length - 2);
                    }
                    if (dqid.Substring(dqid.Length - 2) == "00")
                    {
                        dqid = dqid.Remove(4, dqid.Length - 4);
                    }
                    // Once the outer dynamic string is parsed, '' here is a single quote, so the
                    // clause becomes xse.gsd_dqid like '3301%'.
                    pubSql += " and xse.gsd_dqid like ''" + EscapeNestedSql(dqid) + "%''";
                }
            }
            if (!string.IsNullOrEmpty(requst["xm"])) pubSql += " and xse.xm like ''%" + EscapeNestedSql(requst["xm"]) + "%''";
            if (!string.IsNullOrEmpty(requst["xb"])) pubSql += " and xse.xb=''" + EscapeNestedSql(requst["xb"]) + "''";
            if (!string.IsNullOrEmpty(requst["mq_xm"])) pubSql += " and mq_xm like ''%" + EscapeNestedSql(requst["mq_xm"]) + "%''";
            if (!string.IsNullOrEmpty(requst["fq_xm"])) pubSql += " and fq_xm like ''%" + EscapeNestedSql(requst["fq_xm"]) + "%''";
            if (!string.IsNullOrEmpty(requst["jbqk"])) pubSql += " and jbsj like ''%" + EscapeNestedSql(requst["jbqk"]) + "%''";
            if (!string.IsNullOrEmpty(requst["qdqk"])) pubSql += " and  qdsj like ''%" + EscapeNestedSql(requst["qdqk"]) + "%'' ";

            if (!string.IsNullOrEmpty(requst["csrq"]))
            {
                // csrq carries "start,end" and either side may be empty, giving an open range; a
                // value without a comma sets only the start.
                string ksrq = requst["csrq"].Split(',').Length > 0 ? requst["csrq"].Split(',')[0] : "";
                string jsrq = requst["csrq"].Split(',').Length > 1 ? requst["csrq"].Split(',')[1] : "";
                if (!string.IsNullOrEmpty(ksrq))
                    pubSql += " and xse.csrq>=''" + JString.GMTToLocal(ksrq).ToString("yyyy-MM-dd") + "''";
                // The end date is moved one day forward and compared with <, so records on the end
                // day itself, at any time of day, are included.
                if (!string.IsNullOrEmpty(jsrq))
                    pubSql += " and xse.csrq<''" + JString.GMTToLocal(jsrq).AddDays(1).ToString("yyyy-MM-dd") + "''";
            }
            if (!string.IsNullOrEmpty(requst["lb"]))
            {
                // lb keeps only children with at least one active (zt=0) row in sj_etbj_jbzl whose
                // jd flag is 1 or 0; any other lb value adds nothing.
                if (requst["lb"] == "建档儿童健康体检") pubSql += " and (select count(*) from " + DbHelper._ET + ".dbo.sj_etbj_jbzl where zt=0 and etid=xse.etid and jd=1 )>0 ";
                if (requst["lb"] == "未建档儿童健康体检") pubSql += " and (select count(*) from " + DbHelper._ET + ".dbo.sj_etbj_jbzl where zt=0 and etid=xse.etid and jd=0 )>0 ";
            }
            if (!string.IsNullOrEmpty(requst["tzgl"]))
            {
                // tzgl only has to be non-empty; its value is not read.
                pubSql += " and  ( select  count(*) from   " + DbHelper._ET + ".dbo.sj_et_tzda where etid=xse.etid  and zt=0  )>0";
            }
            if (!string.IsNullOrEmpty(requst["zrys"]))
            {
                pubSql += " and  ( select  count(*) from   " + DbHelper._ET + ".dbo.sj_et_tzda where etid=xse.etid and zt=0  and zrys=''" + EscapeNestedSql(requst["zrys"]) + "'' )>0";
            }
            #endregion
            #region 散居参检数据
            if (string.IsNullOrEmpty(tjlb) || tjlb.Contains("散居儿童健康检查"))
            {
                sjetSql += " and xse.zt=0 and jkjc.zt=0";
                if (!string.IsNullOrEmpty(requst["bxhj"]))
                {
                    if (requst["bxhj"] == "是")
                    {
                        // For scattered children, bxhj compares the child's archive region with
                        // the first six characters of the current operator's region code, not with
                        // a stored flag as in the kindergarten block.
                        sjetSql += " and xse.gsd_dqid like ''" + currentOperator.dqid.Substring(0, 6) + "%''";
                    }
                    else if (requst["bxhj"] == "否")
                    {
                        sjetSql += " and xse.gsd_dqid not like ''" + currentOperator.dqid.Substring(0, 6) + "%''";
                    }
                }
                if (!string.IsNullOrEmpty(requst["jcdwid"])) sjetSql += " and jkjc.jcdwid=''" + EscapeNestedSql(requst["jcdwid"]) + "''";
                if (!string.IsNullOrEmpty(requst["tjrq"]))
                {
                    string ksrq = requst["tjrq"].Split(',').Length > 0 ? requst["tjrq"].Split(',')[0] : "";
                    string jsrq = requst["tjrq"].Split(',').Length > 1 ? requst["tjrq"].Split(',')[1] : "";
                    if (!string.IsNullOrEmpty(ksrq))
                        sjetSql += " and jkjc.rq>=''" + JString.GMTToLocal(ksrq).ToString("yyyy-MM-dd") + "''";
                    if (!string.IsNullOrEmpty(jsrq))
                        sjetSql += " and jkjc.rq<''" + JString.GMTToLocal(jsrq).AddDays(1).ToString("yyyy-MM-dd") + "''";
                }
                // "不限" and any value other than 是 or 否 leave telephone follow-up unfiltered.
                if (!string.IsNullOrEmpty(requst["dhsf"]) && requst["dhsf"] != "不限")
                {
                    if (requst["dhsf"] == "是")
                    {
                        sjetSql += " and jkjc.dhsf=1";
                    }
                    else if (requst["dhsf"] == "否")
                    {
                        sjetSql += " and jkjc.dhsf=0";
                    }
                }
                // nld accepts "all" (no filter), the ranges 0-6 and ≥7, or a single number parsed
                // with invariant culture, so "3.5" gives jkjc.nl=3.5; unparseable text adds no
                // clause.
                if (!string.IsNullOrEmpty(requst["nld"]))
                {
                    if (requst["nld"] == "all") { }
                    else if (requst["nld"] == "0-6") sjetSql += " and jkjc.nl>=0 and jkjc.nl<=6";
                    else if (requst["nld"] == "≥7") sjetSql += " and jkjc.nl>=7";
                    else if (decimal.TryParse(requst["nld"], NumberStyles.Number, CultureInfo.InvariantCulture, out nl)) sjetSql += " and jkjc.nl=" + nl.ToString(CultureInfo.InvariantCulture);
                }
                if (!string.IsNullOrEmpty(requst["jcys_zj"])) sjetSql += " and jkjc.jcysid=''" + EscapeNestedSql(requst["jcys_zj"]) + "''";
            }
            #endregion
            #region 在园参检数据
            // The kindergarten block runs for empty tjlb or any text containing 在园 or 入园; here the
            // same date range filters jkjc.tjrq rather than jkjc.rq.
            if (string.IsNullOrEmpty(tjlb) || tjlb.Contains("在园") || tjlb.Contains("入园"))
            {
                jtetSql += " and xse.zt=0 and jkjc.zt=0";
                if (!string.IsNullOrEmpty(requst["tjrq"]))
                {
                    string ksrq = requst["tjrq"].Split(',').Length > 0 ? requst["tjrq"].Split(',')[0] : "";
                    string jsrq = requst["tjrq"].Split(',').Length > 1 ? requst["tjrq"].Split(',')[1] : "";
                    if (!string.IsNullOrEmpty(ksrq))
                        jtetSql += " and jkjc.tjrq>=''" + JString.GMTToLocal(ksrq).ToString("yyyy-MM-dd") + "''";
                    if (!string.IsNullOrEmpty(jsrq))
                        jtetSql += " and jkjc.tjrq<''" + JString.GMTToLocal(jsrq).AddDays(1).ToString("yyyy-MM-dd") + "''";
                }
                // An exact category narrows jkjc.tjlb to that value; any other tjlb reaching this
                // block, including empty, allows both categories.
                if (tjlb == "入园体检")
                {
                    jtetSql += " and jkjc.tjlb=''入园体检''";
                }
                else if (tjlb == "在园体检")
                {
                    jtetSql += " and jkjc.tjlb=''在园体检''";
                }
                else
                {
                    jtetSql += "and (jkjc.tjlb=''入园体检''or jkjc.tjlb=''在园体检'') ";
                }
                if (!string.IsNullOrEmpty(requst["xm"])) jtetSql += " and jkjc.xm like ''%" + EscapeNestedSql(requst["xm"]) + "%''";
                if (!string.IsNullOrEmpty(requst["bxhj"]))
                {
                    if (requst["bxhj"] == "是")
                    {
                        jtetSql += " and jkjc.bxhj=1";
                    }
                    else if (requst["bxhj"] == "否")
                    {
                        jtetSql += " and jkjc.bxhj=0";
                    }
                }
                if (!string.IsNullOrEmpty(requst["jcdwid"])) jtetSql += " and jkjc.jcdwid= ''" + EscapeNestedSql(requst["jcdwid"]) + "''";
                // The kindergarten region is resolved and shortened with JString.ShorDqid before
                // it is used as a LIKE prefix.
                if (!string.IsNullOrEmpty(requst["yey_dqid"])) jtetSql += " and jkjc.yey_dqid like ''" + EscapeNestedSql(JString.ShorDqid(BusinessLogic.RegionBusiness.GetDqid(requst["yey_dqid"]))) + "%''";
                if (!string.IsNullOrEmpty(requst["jbqk"])) pubSql += " and jbsj like ''%" + EscapeNestedSql(requst["jbqk"]) + "%''";
                if (!string.IsNullOrEmpty(requst["qdqk"])) pubSql += " and qdsj like ''%" + EscapeNestedSql(requst["qdqk"]) + "%''";
                if (!string.IsNullOrEmpty(requst["xq"])) jtetSql += " and jkjc.nf=''" + EscapeNestedSql(requst["xq"]) + "''";
                if (!string.IsNullOrEmpty(requst["xj"])) jtetSql += " and jkjc.jj=''" + EscapeNestedSql(requst["xj"]) + "''";
                if (!string.IsNullOrEmpty(requst["yeyid"])) jtetSql += " and jkjc.yeyid=''" + EscapeNestedSql(requst["yeyid"]) + "''";
                if (!string.IsNullOrEmpty(requst["gsdwid_zxxx"])) jtetSql += " and yey.gsdwid_zxxx=''" + EscapeNestedSql(requst["gsdwid_zxxx"]) + "''";
                if (!string.IsNullOrEmpty(requst["bjmc"])) jtetSql += " and jkjc.bjmc=''" + EscapeNestedSql(requst["bjmc"]) + "''";
                if (!string.IsNullOrEmpty(requst["bh"])) jtetSql += " and jkjc.bjlb=''" + EscapeNestedSql(requst["bh"]) + "''";
                if (!string.IsNullOrEmpty(requst["nld"]))
                {
                    if (requst["nld"] == "all") { }
                    else if (requst["nld"] == "0-6") jtetSql += " and jkjc.nl>=0 and jkjc.nl<=6";
                    else if (requst["nld"] == "≥7") jtetSql += " and jkjc.nl>=7";
                    else if (decimal.TryParse(requst["nld"], NumberStyles.Number, CultureInfo.InvariantCulture, out nl)) jtetSql += " and jkjc.nl=" + nl.ToString(CultureInfo.InvariantCulture);
                }
                if (!string.IsNullOrEmpty(requst["jcys_zj"]))
                {
                    // The examining-doctor id is looked up as a staff record for the current
                    // operator, and the match uses the staff name md.xm against jkjc.jcys_zj; if
                    // no record is found, the filter is dropped.
                    StaffDictionary md = BusinessLogic.UnitPersonnelBll.GetModel(currentOperator.yhid, requst["jcys_zj"]);
                    if (md != null) jtetSql += " and jkjc.jcys_zj=''" + EscapeNestedSql(md.xm) + "''";
                }
            }
            #endregion
            // cz goes into both group strings whatever tjlb is, matching 超重 anywhere in the result
            // text jkjc.jcjg.
            if (!string.IsNullOrEmpty(requst["cz"]))
            {
                if (requst["cz"] == "是")
                {
                    sjetSql += " and jkjc.jcjg like ''%超重%''";
                    jtetSql += " and jkjc.jcjg like ''%超重%''";
                }
                if (requst["cz"] == "否")
                {
                    sjetSql += " and jkjc.jcjg not like ''%超重%''";
                    jtetSql += " and jkjc.jcjg not like ''%超重%''";
                }
            }
            // ybjsj tests whether a row joined under the alias slsc exists, so it is added only to
            // the kindergarten string.
            if (requst["ybjsj"] == "有")
            {
                jtetSql += " and slsc.scid is not null  ";
            }
            if (requst["ybjsj"] == "无")
            {
                jtetSql += " and slsc.scid is  null  ";
            }
            // Because pubSql is appended last, every condition added to it reaches both strings,
            // including those added inside the kindergarten block.
            jtetSql += pubSql; sjetSql += pubSql;
        }

        /// <summary>
        /// 转义嵌入动态SQL字符串中的值
        /// </summary>
        private static string EscapeNestedSql(string value)
        {
            // Each single quote becomes four: parsing the outer dynamic string reduces them to
            // two, which the inner literal reads as one quote, so a'b becomes a''''b. Null is
            // returned as null.
            return value == null ? null : value.Replace("'", "''''");
        }
    }
}
