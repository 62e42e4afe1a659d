/*
 * Builds and runs the paged query behind the high-risk child follow-up record list, after checking
 * that the current operator may browse sj_etbj_gweza_sfjl. QueryExamFollowUps reads filters from
 * the shared requst collection and turns each one that is present into a SQL condition appended to
 * one StringBuilder. It passes that text, with a fixed join and column list, to
 * JImportData.JGetDataSet. Paging and sorting come from page, pageSize, sortOrder and sortName,
 * kept in the class fields _pageCurrent, _pageSize, rowStart and rowEnd, and sortName is first
 * screened by SafeSortNameAscii. The result grid is appended to the shared _json buffer and
 * returned with strCode and strMsg in one callback string.
 */
using BusinessLogic;
using DataModels;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Web;
using System.Data;
using System.Text;
using System.Text.RegularExpressions;
using System.Data.SqlClient;
using JDBGeneral;
using JGeneral;


namespace AppEtbj
{
    public partial class ChildHealthHandler
    {
        #region 高危儿随访

        /// <summary>
        /// 高危儿随访记录列表
        /// </summary>
        /// <returns></returns>
        public string QueryExamFollowUps()
        {
            // Any exception lands in the catch below, including Convert failures on page, pageSize
            // or yeyid, and a Substring call on a region id that is too short. There strMsg is
            // replaced by the exception text, while strCode keeps whatever value it held before.
            try
            {
                // When the check fails the whole body is skipped. The strCode and strMsg values
                // that the check wrote through ref are returned with _json left unchanged.
                if (bLoginCzy.AppCheckOperator(currentOperator, "sj_etbj_gweza_sfjl", "browse", ref strCode, ref strMsg))
                {
                    string strTempleID = string.Empty;
                    string FROM = string.Empty;
                    // With no usable sort parameters the list is ordered by jbzl.jdrq, newest
                    // first.
                    string order = "desc"; string sort = "jbzl.jdrq";
                    string GUID = "xse.etid";
                    DataSet ds = new DataSet();
                    // Every fragment appended here starts with " and" or " or", so the finished
                    // text is built to follow an existing condition rather than to stand alone.
                    StringBuilder strWhere = new StringBuilder();

                    if (!String.IsNullOrEmpty(requst["page"]))
                    {
                        // Convert.ToInt32 throws on non-numeric text, which ends the request in
                        // the catch block. When page is absent, _pageCurrent keeps its current
                        // field value.
                        _pageCurrent = Convert.ToInt32(requst["page"]);
                    }
                    if (!String.IsNullOrEmpty(requst["pageSize"]))
                    {
                        _pageSize = Convert.ToInt32(requst["pageSize"]);
                        // A zero or negative page size is treated as a request for up to 1500 rows
                        // per page.
                        if (_pageSize < 1) { _pageSize = 1500; }
                        // sortOrder and sortName are read only when pageSize is also supplied. Any
                        // sortOrder other than "asc", in any letter case, gives "desc".
                        if (!String.IsNullOrEmpty(requst["sortOrder"]))
                        {
                            order = string.Equals(requst["sortOrder"], "asc", StringComparison.OrdinalIgnoreCase) ? "asc" : "desc";
                            // The requested column name is checked against a whitelist pattern
                            // before it is used, because it becomes part of the ORDER BY text.
                            sort = SafeSortNameAscii(requst["sortName"], sort);
                        }
                    }

                    // 获取当前分页 如果为空 定位全部
                    if (_pageCurrent > 0)
                    {
                        // Rows are numbered from 1, so page 3 with a page size of 20 gives
                        // rowStart 41 and rowEnd 60.
                        rowStart = (_pageCurrent - 1) * _pageSize + 1;
                        rowEnd = _pageCurrent * _pageSize;
                    }

                    //检查日期
                    if (!string.IsNullOrEmpty(requst["sfrq"]))
                    {
                        // sfrq holds "from,to". A single value sets only the lower bound, and a
                        // value such as ",to" sets only the upper bound.
                        string sfrq1 = requst["sfrq"].Split(',').Length > 0 ? requst["sfrq"].Split(',')[0] : "";
                        string sfrq2 = requst["sfrq"].Split(',').Length > 1 ? requst["sfrq"].Split(',')[1] : "";


                        if (!string.IsNullOrEmpty(sfrq1))
                        {
                            // Quotes are written doubled (''), which is the T-SQL escape for a
                            // quote inside a string literal, so these fragments are meant to be
                            // embedded in quoted SQL text.
                            strWhere.Append(" and sfjl.rq>=''" + JString.GMTToLocal(sfrq1).ToString("yyyy-MM-dd") + "''");
                        }

                        if (!string.IsNullOrEmpty(sfrq2))
                        {
                            // The end date is moved forward one day and compared with <, so every
                            // record on the end date itself is included whatever its time of day.
                            strWhere.Append(" and sfjl.rq<''" + JString.GMTToLocal(sfrq2).AddDays(1).ToString("yyyy-MM-dd") + "''");
                        }

                    }
                    //检查方式
                    if (!string.IsNullOrEmpty(requst["sffs"]))
                    {
                        // Free-text values pass through SqlValue before they are placed between
                        // quotes.
                        strWhere.Append(" and sfjl.sffs=''" + SqlValue(requst["sffs"]) + "'' ");
                    }

                    //新生儿卡号
                    if (!string.IsNullOrEmpty(requst["kh"]))
                    {
                        strWhere.Append(" and jbzl.kh=''" + SqlValue(requst["kh"]) + "'' ");
                    }

                    //基本情况
                    if (!string.IsNullOrEmpty(requst["xm"]))
                    {
                        strWhere.Append(" and xse.xm=''" + SqlValue(requst["xm"]) + "'' ");
                    }

                    if (!string.IsNullOrEmpty(requst["xb"]))
                    {
                        strWhere.Append(" and xse.xb=''" + SqlValue(requst["xb"]) + "'' ");
                    }
                    if (!string.IsNullOrEmpty(requst["mq_xm"]))
                    {
                        strWhere.Append(" and xse.mq_xm=''" + SqlValue(requst["mq_xm"]) + "'' ");
                    }
                    if (!string.IsNullOrEmpty(requst["fq_xm"]))
                    {
                        strWhere.Append(" and xse.fq_xm=''" + SqlValue(requst["fq_xm"]) + "'' ");
                    }

                    if (!string.IsNullOrEmpty(requst["csrq"]))
                    {
                        string csrq1 = requst["csrq"].Split(',').Length > 0 ? requst["csrq"].Split(',')[0] : "";
                        string csrq2 = requst["csrq"].Split(',').Length > 1 ? requst["csrq"].Split(',')[1] : "";


                        if (!string.IsNullOrEmpty(csrq1))
                        {
                            // Birth date uses the same "from,to" split and the same exclusive
                            // next-day upper bound as sfrq.
                            strWhere.Append(" and xse.csrq>=''" + JString.GMTToLocal(csrq1).ToString("yyyy-MM-dd") + "''");
                        }

                        if (!string.IsNullOrEmpty(csrq2))
                        {
                            strWhere.Append(" and xse.csrq<''" + JString.GMTToLocal(csrq2).AddDays(1).ToString("yyyy-MM-dd") + "''");
                        }

                    }
                    if (!string.IsNullOrEmpty(requst["hjfl"]))
                    {
                        // "不限" means no restriction, so nothing is appended for it.
                        if (requst["hjfl"] != "不限") strWhere.Append(" and xse.hjfl=''" + SqlValue(requst["hjfl"]) + "'' ");
                    }
                   //户籍类别
                    string hklb = requst["hklb"];
                    // Each case compares the child's hkdz_dqid with prefixes of length 2, 4 and 6
                    // taken from the operator's own dqid. A missing or unlisted hklb value adds no
                    // condition.
                    switch (hklb)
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
                        case "省内县外":
                            strWhere.Append(" and (xse.hkdz_dqid like ''" + currentOperator.dqid.Substring(0, 2) + "%'' and  xse.hkdz_dqid not like ''" + currentOperator.dqid.Substring(0, 6) + "%'')");
                            break;
                        case "省内市外":
                            strWhere.Append(" and (xse.hkdz_dqid like ''" + currentOperator.dqid.Substring(0, 2) + "%'' and xse.hkdz_dqid not like ''" + currentOperator.dqid.Substring(0, 4) + "%'')");
                            break;
                        case "市内县外":
                            strWhere.Append(" and (xse.hkdz_dqid like ''" + currentOperator.dqid.Substring(0, 2) + "%'' and xse.hkdz_dqid  like ''" + currentOperator.dqid.Substring(0, 4) + "%'' and xse.hkdz_dqid not  like ''" + currentOperator.dqid.Substring(0, 6) + "%'') ");
                            break;
                        case "省外":
                            strWhere.Append(" and xse.hkdz_dqid not like ''" + currentOperator.dqid.Substring(0, 2) + "%''");
                            break;
                       
                    }
                    //随访医生
                    if (!string.IsNullOrEmpty(requst["sfys"]))
                    {
                        strWhere.Append(" and sfjl.sfys=''" + SqlValue(requst["sfys"]) + "'' ");
                    }

                    //年龄
                    if (!string.IsNullOrEmpty(requst["nl"]))
                    {
                        // The bands use jbzl.nl. "1-3岁" covers nl 1 and 2 but not 3, and any
                        // unlisted value adds nothing.
                        switch (requst["nl"])
                        {
                            case "1岁":
                                strWhere.Append(" and jbzl.nl=1 ");
                                break;
                            case "1-3岁":
                                strWhere.Append(" and jbzl.nl>=1 and jbzl.nl<3 ");
                                break;
                            case "3岁":
                                strWhere.Append(" and jbzl.nl=3");
                                break;
                            case "7岁":
                                strWhere.Append(" and jbzl.nl=7");
                                break;
                            case "7岁以上":
                                strWhere.Append(" and jbzl.nl>7");
                                break;
                        }
                    }

                    //地区ID
                    string dqid = requst["dqid"];
                    if (!string.IsNullOrEmpty(dqid))
                    {
                        dqid = RegionBusiness.GetDqid(requst["dqid"]);
                        // The resolved id is cut to a shorter prefix so that the LIKE below
                        // matches a whole group of ids. For example 370000 ends in 0000 and
                        // becomes 37, and 370100 ends in 00 and becomes 3701.
                        if (dqid.Substring(dqid.Length - 4) == "0000")
                        {
                            dqid = dqid.Remove(2, dqid.Length - 2);
                        }
                        if (dqid.Substring(dqid.Length - 2) == "00")
                        {
                            dqid = dqid.Remove(4, dqid.Length - 4);
                        }

                    }
                    string dqlx = requst["dqlx"];
                    // If dqid was not sent, it is null here and concatenates as empty, so the
                    // chosen case becomes LIKE '%'. That matches every non-null value in the
                    // column.
                    switch (dqlx)
                    {
                        case "hkdz":
                            strWhere.Append(" and xse.hkdz_dqid like ''" + dqid + "%''");
                            break;
                        case "jtzz":
                            strWhere.Append(" and xse.jtzz_dqid like ''" + dqid + "%''");
                            break;
                        case "gsd":
                            strWhere.Append(" and xse.gsd_dqid like ''" + dqid + "%''");
                            break;
                        case "mq_hkdz":
                            // This filters on the mother's registered address region, using the
                            // open (zt=0) rows of sj_et_xse_jbqk.
                            strWhere.Append(" and xse.etid in (select etid from " + DbHelper._ET + ".dbo.sj_et_xse_jbqk where zt=0 and mq_hkdz_dqid like ''" + dqid + "%'')");
                            break;
                        case "or":
                            // "or" keeps a child when any of the unit region, home address region
                            // or registered address region matches. "and" requires all three to
                            // match.
                            strWhere.Append(" and (dwdm.dqid like ''" + dqid + "%'' or xse.jtzz_dqid like ''" + dqid + "%'' or xse.hkdz_dqid like ''" + dqid + "%'')");
                            break;
                        case "and":
                            strWhere.Append(" and (dwdm.dqid like ''" + dqid + "%'' and xse.jtzz_dqid like ''" + dqid + "%'' and xse.hkdz_dqid like ''" + dqid + "%'')");
                            break;
                    }
                    //高危类别
                    if (!string.IsNullOrEmpty(requst["gwlb"]))
                    {
                        strWhere.Append(" and gweza.gwlb= ''" + SqlValue(requst["gwlb"]) + "'' ");
                    }

                    //上次检查结果
                    if (!string.IsNullOrEmpty(requst["zhg"])&& requst["zhg"]!="不限")
                    {
                        strWhere.Append(" and gweza.zhg=''" + SqlValue(requst["zhg"]) + "''");
                    }

                    //结案
                    if (!string.IsNullOrEmpty(requst["ja"])&& requst["ja"] != "不限")
                    {
                        // Only "已结案" (ja=1) and "未结案" (ja=0) add a condition, and any other value
                        // is ignored.
                        if (requst["ja"] == "已结案") strWhere.Append(" and gweza.ja=1"); else if (requst["ja"] == "未结案") strWhere.Append(" and gweza.ja=0");
                    }

                    //转诊
                    if (!string.IsNullOrEmpty(requst["zz"]))
                    {
                        if (requst["zz"] != "不限")
                        {
                            if (requst["zz"] == "未转诊")
                            {
                                // zzd is LEFT JOINed, so a record with no open referral row has a
                                // null zzd.sjid. That is what this filter relies on.
                                strWhere.Append(" and zzd.sjid is null ");
                            }
                            else if (requst["zz"] == "转诊(所有)")
                            {
                                strWhere.Append(" and zzd.sjid is not  null ");
                            }
                            else if (requst["zz"] == "转诊(未转回)")
                            {
                                // Both referral-return options require zzd.zr_js=1 and differ only
                                // in zh, which is 0 for one and 1 for the other.
                                strWhere.Append(" and zzd.zr_js=1 and zh=0");
                            }
                            else if (requst["zz"] == "转诊(已转回)")
                            {
                                strWhere.Append(" and zzd.zr_js=1 and zh=1");
                            }
                        }
                            
                    }
                    //本单位建档
                    if (!string.IsNullOrEmpty(requst["bdwjd"]))
                    {
                        // Any non-empty bdwjd value limits results to records whose jdyyid equals
                        // the operator's own dwid.
                        strWhere.Append(" and jbzl.jdyyid=''" + currentOperator.dwid + "'' ");
                    }
                    //跟进提醒
                    if (!string.IsNullOrEmpty(requst["tzgl"]))
                    {
                        // Keeps only records that have at least one open (zt=0) row in
                        // sj_etbj_gwetz.
                        strWhere.Append(" and  ( select  count(*) from   " + DbHelper._ET + ".dbo.sj_etbj_gwetz where gwezaid=gweza.gwezaid  and zt=0  )>0");
                    }


                    //高危等级
                    if (!string.IsNullOrEmpty(requst["dqgljb"]))
                    {
                        // Only these three labels add a condition, each mapped to a fixed dqgljb
                        // value. Any other value adds nothing.
                        if (requst["dqgljb"] == "乡级") strWhere.Append(" and gweza.dqgljb=5 ");
                        if (requst["dqgljb"] == "县级") strWhere.Append(" and gweza.dqgljb=4 ");
                        if (requst["dqgljb"] == "市级") strWhere.Append(" and gweza.dqgljb=3 ");
                    }

                    //高危因素
                    if (!string.IsNullOrEmpty(requst["gwys"]))
                    {
                        // Matches the risk-factor text of any open gwys row as a substring, so a
                        // partial name also matches.
                        strWhere.Append(" and exists ( select  gwys from   " + DbHelper._ET + ".dbo.sj_etbj_gweza_gwys where gwezaid=gweza.gwezaid  and zt=0  and gwys like ''%" + SqlValue(requst["gwys"]) + "%'' ) ");
                    }
                    //处理措施
                    if (!string.IsNullOrEmpty(requst["clcs"]))
                    {
                        strWhere.Append(" and gweza.clcs= ''" + SqlValue(requst["clcs"]) + "'' ");
                    }

                    //查询范围
                    if (!string.IsNullOrEmpty(requst["daly"]))
                    {
                        // "散居" and "集体" are expanded to fixed ly values, and any other value is
                        // matched against ly directly.
                        if (requst["daly"] == "散居")
                        {
                            strWhere.Append(" and gweza.ly=''健康体检'' ");
                        }
                        else if (requst["daly"] == "集体")
                        {
                            strWhere.Append(" and (gweza.ly=''在园体检'' or gweza.ly=''入园体检'' ) ");
                        }
                        else
                        {
                            strWhere.Append(" and gweza.ly=''" + SqlValue(requst["daly"]) + "'' ");
                        }
                    }
                    if (!string.IsNullOrEmpty(requst["zyet"]))
                    {
                        if (!string.IsNullOrEmpty(requst["yeyid"]))
                        {
                            // This applies only when both zyet and yeyid are sent. yeyid is
                            // converted to Int64, so non-numeric text throws and ends in the catch
                            // block.
                            strWhere.Append(" and  (select top 1 yeyid from " + DbHelper._ET + ".dbo.sj_jtet_kb_ettj where sjid=gweza.dybid and gweza.ly=''在园体检'' and zt=0 ) = " + Convert.ToInt64(requst["yeyid"]));

                        }
                    }

                    if (!string.IsNullOrEmpty(requst["glys"]))
                    {
                        strWhere.Append(" and gweza.glys =''" + SqlValue(requst["glys"]) + "'' ");
                    }
                    if (!string.IsNullOrEmpty(requst["sfdwid"]))
                    {
                        // This opens a parenthesised OR group. The ")" is appended after the
                        // jddwid block below, under the same condition.
                        strWhere.Append(" and ( sfjl.sfdwid = ''" + SqlValue(requst["sfdwid"]) + "''");

                    }
                    

                    if (!string.IsNullOrEmpty(requst["jddwid"]))
                    {
                        if (!string.IsNullOrEmpty(requst["gsdwid"]))
                        {
                            strWhere.Append(" or  xse.gsdwid = ''" + SqlValue(requst["gsdwid"]) + "''");
                        }
                        if (!string.IsNullOrEmpty(requst["dqgljgid"]))
                        {
                            strWhere.Append(" or  gweza.dqgljgid = ''" + SqlValue(requst["dqgljgid"]) + "''");
                        }
                    }
                    // Closes the group opened under sfdwid. gsdwid and dqgljgid are OR-ed into
                    // that group only when jddwid and they are present.
                    if (!string.IsNullOrEmpty(requst["sfdwid"])) strWhere.Append(")");
                    if (!string.IsNullOrEmpty(requst["gsd_dqid"]))
                    {
                        // Uses the same prefix shortening as dqid above. The parenthesised group
                        // opened with gsd_dqid is closed after the optional hkdz_dqid and
                        // jtzz_dqid alternatives.
                        string gsd_dqid = RegionBusiness.GetDqid(requst["gsd_dqid"]);
                        if (gsd_dqid.Substring(gsd_dqid.Length - 4) == "0000")
                        {
                            gsd_dqid = gsd_dqid.Remove(2, gsd_dqid.Length - 2);
                        }
                        if (gsd_dqid.Substring(gsd_dqid.Length - 2) == "00")
                        {
                            gsd_dqid = gsd_dqid.Remove(4, gsd_dqid.Length - 4);
                        }
                        strWhere.Append(" and ( xse.gsd_dqid like ''" + gsd_dqid + "%''");
                        if (!string.IsNullOrEmpty(requst["hkdz_dqid"]))
                        {
                            string hkdz_dqid = RegionBusiness.GetDqid(requst["hkdz_dqid"]);
                            if (hkdz_dqid.Substring(hkdz_dqid.Length - 4) == "0000")
                            {
                                hkdz_dqid = hkdz_dqid.Remove(2, hkdz_dqid.Length - 2);
                            }
                            if (hkdz_dqid.Substring(hkdz_dqid.Length - 2) == "00")
                            {
                                hkdz_dqid = hkdz_dqid.Remove(4, hkdz_dqid.Length - 4);
                            }
                            strWhere.Append(" or  xse.hkdz_dqid like ''" + hkdz_dqid + "%''");
                        }
                        if (!string.IsNullOrEmpty(requst["jtzz_dqid"]))
                        {
                            string jtzz_dqid = RegionBusiness.GetDqid(requst["jtzz_dqid"]);
                            if (jtzz_dqid.Substring(jtzz_dqid.Length - 4) == "0000")
                            {
                                jtzz_dqid = jtzz_dqid.Remove(2, jtzz_dqid.Length - 2);
                            }
                            if (jtzz_dqid.Substring(jtzz_dqid.Length - 2) == "00")
                            {
                                jtzz_dqid = jtzz_dqid.Remove(4, jtzz_dqid.Length - 4);
                            }
                            // This alternative tests jbzl.jtzz_dqid, while the others in the group
                            // test columns of xse.
                            strWhere.Append(" or  jbzl.jtzz_dqid like ''" + jtzz_dqid + "%''");
                        }
                        strWhere.Append(")");
                    }


                    // strTempleID holds the table-and-join text. Each inner join keeps only open
                    // (zt=0) rows, and the join to sfjl yields one result row per open follow-up
                    // record. zzd is left-joined so that records without a referral still appear.
                    strTempleID = " " + DbHelper._ET + ".dbo.sj_et_xse xse "
                     + "    inner join " + DbHelper._ET + ".dbo.sj_etbj_jbzl jbzl on jbzl.etid=xse.etid"
                     + " inner join " + DbHelper._ET + ".dbo.sj_etbj_gweza gweza on xse.etid=gweza.etid and gweza.zt=0 "
                        + " inner join " + DbHelper._ET + ".dbo.sj_etbj_gweza_sfjl sfjl on sfjl.gwezaid = gweza.gwezaid and sfjl.zt=0"
                    + " left join " + DbHelper._ET + ".dbo.sj_etbj_gweza_zzd zzd on zzd.gwezaid = gweza.gwezaid and zzd.zt=0"
                    + " inner join " + DbHelper._DM + ".dbo.dm_xtgl_dwdm dwdm on gweza.dwid = dwdm.dwid and dwdm.zt=0";
                    // FROM holds the select column list. ja and xxb are turned into 是/否 text, and
                    // the follow-up fields come from sfjl.
                    FROM = "  xse.xm,xse.xb,xse.csrq,xse.fq_xm,xse.mq_xm,xse.lxdh,xse.hjfl,gweza.jdrq,jbzl.kh,"
                    + "case when gweza.ja=1 then ''是'' else ''否'' end as ja,"
                    + " ( select replace(gwys,''<gwys>'','''')+'';''  from   " + DbHelper._ET + ".dbo.sj_etbj_gweza_gwys where gwezaid=gweza.gwezaid  and zt=0 FOR XML PATH('''')) as gwys,"
                    + "sfjl.rq as sfrq ,sfjl.sffs,sfjl.sznl as sfnl,"
                    + " case when  gweza.xxb=1 then ''是'' else ''否'' end as xxbsf,"
                    + "sfjl.zhg,sfjl.sfys,sfjl.sfdwmc,sfjl.fwdx";
                    // JGetDataSet receives the GUID column, the join text, the column list, the
                    // row window, the sort and the assembled condition text.
                    ds = JDBGeneral.JImportData.JGetDataSet(GUID, strTempleID, FROM, rowStart, rowEnd, sort, order, strWhere.ToString());
                    ds.Dispose();
                    // The grid text is appended to the shared _json buffer, which is later
                    // returned as the data part of the callback.
                    _json.Append(JGeneral.JString.DataSetToDataGrid(ds));
                    strCode = StatusCode._200;
                    strMsg = "数据获取成功";
                }
            }

            catch (Exception ex)
            {
                // ReplaceAll is applied to the exception message before it is sent back to the
                // caller.
                strMsg = JGeneral.JString.ReplaceAll(ex.Message.ToString());
            }
            // A trailing comma is removed from the buffered JSON before it is wrapped with the
            // status code and message.
            return JGeneral.JString.CallBackCode(strCode, strMsg, "data", _json.ToString().TrimEnd(','));

        }

        /// <summary>
        /// 排序字段只允许字母、数字、下划线和点
        /// </summary>
        private static string SafeSortNameAscii(string name, string fallback)
        {
            // Null or empty input is returned as it is, and fallback is not substituted for it.
            if (string.IsNullOrEmpty(name)) return name;
            // Only letters, digits, underscores and dots pass, so "sfjl.rq" is kept while "rq
            // desc" contains a space and is replaced by the fallback.
            return Regex.IsMatch(name, @"^[A-Za-z0-9_.]+$") ? name : fallback;
        }
        #endregion
    }
}
