/*
 * Serves the high-risk child case pages: two list queries and one save. Both lists follow the same
 * path: check the operator's browse right, turn optional request fields into a where text, fetch
 * one page through JImportData.JGetDataSet, then turn the table into grid JSON wrapped by
 * JString.CallBackCode. SaveGweza reads one checkup and collects insert and update statements for
 * case records, the high-risk case, its factors, the checkup and, if needed, a yearly
 * registration, then runs them as one transaction. All three share the partial class's request,
 * operator, paging, strCode, strMsg and _json fields, so the last values written to them are what
 * get returned.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Web;
using System.Data;
using BusinessLogic;
using DataModels;
using JGeneral;
using JDBGeneral;
using System.Collections;

namespace AppEtbj
{
    public partial class ChildHealthHandler
    {
        /// <summary>
        /// Lists high-risk cases, each joined with the child, the child's active base record and
        /// only that case's newest active follow-up, filtered by optional request fields and paged.
        /// </summary>
        public string GetHighRiskCaseList()
        {
            // Any exception here, including a page value that is not a number, ends up as the
            // message text while strCode keeps its earlier value.
            try
            {
                // When the browse right is refused nothing is queried, and the reply carries
                // whatever strCode and strMsg that call left.
                if (bLoginCzy.AppCheckOperator(currentOperator, "sj_etbj_za_gwe", "browse", ref strCode, ref strMsg))
                { 
                    strMsg = string.Empty;
                    string _table = string.Empty, _field = string.Empty;
                    StringBuilder _where = new StringBuilder();
                    if (!string.IsNullOrEmpty(requst["page"])) {
                        // Convert.ToInt32 throws on text that is not a number, which the catch
                        // turns into the message.
                        _pageCurrent = Convert.ToInt32(requst["page"]);
                    }
                    // A page of 0 or less leaves rowStart and rowEnd as they were. Example with
                    // _pageSize 20: page 3 gives rows 41 to 60.
                    if (_pageCurrent > 0)
                    {
                        rowStart = (_pageCurrent - 1) * _pageSize + 1;
                        rowEnd = _pageCurrent * _pageSize;
                    }
                    DataSet ds = new DataSet();
                    if (!string.IsNullOrEmpty(requst["csrq"]))//出生日期
                    {
                        // The range comes as "from,to". Split always returns at least one part, so
                        // "from" alone sets only a lower bound and ",to" sets only an upper bound.
                        string csrq1 = requst["csrq"].Split(',').Length > 0 ? requst["csrq"].Split(',')[0] : "";
                        string csrq2 = requst["csrq"].Split(',').Length > 1 ? requst["csrq"].Split(',')[1] : "";
                        if (!string.IsNullOrEmpty(csrq1))
                        {
                            // Only the date part of the converted local time is kept, so the lower
                            // bound starts at midnight of that day.
                            _where.Append(" and xse.csrq>=''" + JString.GMTToLocal(csrq1).ToString("yyyy-MM-dd") + "''");
                        }
                        if (!string.IsNullOrEmpty(csrq2))
                        {
                            // The upper bound is the day after the end date and is exclusive, so
                            // records at any time on the end day still match.
                            _where.Append(" and xse.csrq<''" + JString.GMTToLocal(csrq2).AddDays(1).ToString("yyyy-MM-dd") + "''");
                        }
                    }

                    if (!string.IsNullOrEmpty(requst["xm"]))//姓名
                    {
                        // Name is a substring match. Only quotes are escaped, so % or _ typed in
                        // the value also act as LIKE wildcards.
                        _where.Append(" and xse.xm like ''%" + QuoteInnerLiteral(requst["xm"]) + "%''");
                    }

                    if (!string.IsNullOrEmpty(requst["xb"]))//性别
                    {
                        _where.Append(" and xse.xb=''" + QuoteInnerLiteral(requst["xb"]) + "''");
                    }
                    if (!string.IsNullOrEmpty(requst["mq_xm"]))//母亲姓名
                    {
                        _where.Append(" and xse.mq_xm=''" + QuoteInnerLiteral(requst["mq_xm"]) + "''");
                    }
                    if (!string.IsNullOrEmpty(requst["jdrq"]))//鉴定日期
                    {
                        string jdrq1 = requst["jdrq"].Split(',').Length > 0 ? requst["jdrq"].Split(',')[0] : "";
                        string jdrq2 = requst["jdrq"].Split(',').Length > 1 ? requst["jdrq"].Split(',')[1] : "";
                        if (!string.IsNullOrEmpty(jdrq1))
                        {
                            _where.Append(" and zae.jdrq>=''" + JString.GMTToLocal(jdrq1).ToString("yyyy-MM-dd") + "''");
                        }
                        if (!string.IsNullOrEmpty(jdrq2))
                        {
                            _where.Append(" and zae.jdrq<''" + JString.GMTToLocal(jdrq2).AddDays(1).ToString("yyyy-MM-dd") + "''");
                        }
                    }
                    if (!string.IsNullOrEmpty(requst["gwejd"]))//高危鉴定
                    {
                        // Only these two exact labels filter. Any other non-empty value adds no
                        // condition.
                        if (requst["gwejd"] == "高危儿立案")
                            _where.Append(" and gwejd=1 ");
                        else if (requst["gwejd"] == "不予立案")
                            _where.Append(" and gwejd=0");
                    }
                    if (!string.IsNullOrEmpty(requst["zhg"]))//转归
                    {
                        _where.Append(" and zae.zhg=''" + QuoteInnerLiteral(requst["zhg"]) + "''");
                    }

                    if (!string.IsNullOrEmpty(requst["ja"]))//结案
                    {
                        // Closed status maps "是" to 1 and "否" to 0. Other values are ignored.
                        if (requst["ja"] == "是")
                            _where.Append(" and zae.ja=1");
                        else if(requst["ja"] == "否")
                            _where.Append(" and zae.ja=0");
                    }

                    if (!string.IsNullOrEmpty(requst["gwys"]))//高危因素
                    {
                        string gwys = QuoteInnerLiteral(requst["gwys"]);
                        // The factor is tested against four factor columns joined by OR. No % is
                        // added, so the match is on the whole value unless the value itself holds
                        // wildcards.
                        _where.Append(@" and ( gwys_ch like ''"+ gwys + @"'' or  gwys_cq like ''" + gwys + @"'' or  gwys_cs like ''" + gwys + @"''or  gwys_qt like ''" + gwys + @"''  )     ");
                    }

                    // The derived table numbers each case's active follow-ups from the newest fzrq
                    // down. Joining on rowid=1 keeps one row per case, and because it is an inner
                    // join, a case without an active follow-up is left out.
                    _table = DbHelper._ET + @".dbo.sj_etbj_za_gwe zae inner join " + DbHelper._ET + @".dbo.sj_et_xse xse on zae.etid=xse.etid  inner join " + DbHelper._ET + @".dbo.sj_etbj_jbzl jbzl on jbzl.etid=xse.etid and jbzl.zt=0  inner join  (select row_number() over (PARTITION by zaid order by fzrq desc) as rowid,fzdwmc,fzrq,zaid   from " + DbHelper._ET + @".dbo.sj_etbj_za_gwefz where zt=0 ) as gwefz  on gwefz.zaid=zae.zaid and  gwefz.rowid=1   ";
                    _field = "xse.xm,xse.xb,xse.mq_xm,xse.csrq,xse.lxdh, gwefz.fzrq as fzrq,gwefz.fzdwmc as fzdwmc,jbzl.kh,xse.jtzz_dqfhmc,zae.* ";
                    // Passes the key column, the joined tables, the columns, the row window, the
                    // sort by zae.jdrq descending and the accumulated where text.
                    ds = JImportData.JGetDataSet("zae.zaid",_table, _field, rowStart, rowEnd, "zae.jdrq", "desc", _where.ToString());

                    ds.Dispose();
                    // The whole fetched page is turned into grid JSON and appended to the shared
                    // _json buffer.
                    _json.Append(JString.DataTableToDataGrid(ds.Tables[0], 0, ds.Tables[0].Rows.Count));
                    strCode = StatusCode._200;
                    strMsg = "数据获取成功";
                }
            }
            catch (Exception ex)
            {
                strMsg = JString.ReplaceAll(ex.Message);
            }
            // Trailing commas left by the JSON building are trimmed before the reply is wrapped.
            return JString.CallBackCode(strCode, strMsg, "data", _json.ToString().TrimEnd(','));
        }


        /// <summary>
        /// Lists follow-ups of high-risk cases with child, base record and registration data. Every
        /// active follow-up row is returned unless the caller asks for the newest one only.
        /// </summary>
        public string GetHighRiskFollowUpList()
        {
            try
            {
                // Uses the follow-up table's browse right. A refusal skips the query and returns
                // the codes that check set.
                if (bLoginCzy.AppCheckOperator(currentOperator, "sj_etbj_za_gwefz", "browse", ref strCode, ref strMsg))
                { 
                    strMsg = string.Empty;
                    string _table = string.Empty, _field = string.Empty;
                    StringBuilder _where = new StringBuilder();
                    if (!string.IsNullOrEmpty(requst["page"]))
                    {
                        _pageCurrent = Convert.ToInt32(requst["page"]);
                    }
                    if (_pageCurrent > 0)
                    {
                        // Same window arithmetic as the case list: page n covers rows
                        // (n-1)*_pageSize+1 through n*_pageSize.
                        rowStart = (_pageCurrent - 1) * _pageSize + 1;
                        rowEnd = _pageCurrent * _pageSize;
                    }
                    DataSet ds = new DataSet();
                    if (!string.IsNullOrEmpty(requst["fzrq"]))//发证日期
                    {
                        string fzrq1 = requst["fzrq"].Split(',').Length > 0 ? requst["fzrq"].Split(',')[0] : "";
                        string fzrq2 = requst["fzrq"].Split(',').Length > 1 ? requst["fzrq"].Split(',')[1] : "";
                        if (!string.IsNullOrEmpty(fzrq1))
                        {
                            // Follow-up date range, lower bound inclusive from the first part of
                            // "from,to".
                            _where.Append(" and gwefz.fzrq>=''" + JString.GMTToLocal(fzrq1).ToString("yyyy-MM-dd") + "''");
                        }
                        if (!string.IsNullOrEmpty(fzrq2))
                        {
                            // The exclusive bound one day past the end date keeps the whole end
                            // day.
                            _where.Append(" and gwefz.fzrq<''" + JString.GMTToLocal(fzrq2).AddDays(1).ToString("yyyy-MM-dd") + "''");
                        }
                    }
                    if (!string.IsNullOrEmpty(requst["csrq"]))//出生日期
                    {
                        string csrq1 = requst["csrq"].Split(',').Length > 0 ? requst["csrq"].Split(',')[0] : "";
                        string csrq2 = requst["csrq"].Split(',').Length > 1 ? requst["csrq"].Split(',')[1] : "";
                        if (!string.IsNullOrEmpty(csrq1))
                        {
                            _where.Append(" and xse.csrq>=''" + JString.GMTToLocal(csrq1).ToString("yyyy-MM-dd") + "''");
                        }
                        if (!string.IsNullOrEmpty(csrq2))
                        {
                            _where.Append(" and xse.csrq<''" + JString.GMTToLocal(csrq2).AddDays(1).ToString("yyyy-MM-dd") + "''");
                        }
                    }

                    if (!string.IsNullOrEmpty(requst["xm"]))//姓名
                    {

                        // Unlike the case list, the name here must match exactly.
                        _where.Append(" and xse.xm=''" + QuoteInnerLiteral(requst["xm"]) + "''");
                    }

                    if (!string.IsNullOrEmpty(requst["xb"]))//性别
                    {

                        _where.Append(" and xse.xb=''" + QuoteInnerLiteral(requst["xb"]) + "''");
                    }
                    if (!string.IsNullOrEmpty(requst["mq_xm"]))//母亲姓名
                    {
                        _where.Append(" and xse.mq_xm=''" + QuoteInnerLiteral(requst["mq_xm"]) + "''");
                    }
                    if (!string.IsNullOrEmpty(requst["fq_xm"]))//父亲姓名
                    {
                        _where.Append(" and xse.fq_xm=''" + QuoteInnerLiteral(requst["fq_xm"]) + "''");
                    }
                    if (!string.IsNullOrEmpty(requst["kh"]))//病例卡号
                    {
                        _where.Append(" and jbzl.kh=''" + QuoteInnerLiteral(requst["kh"]) + "''");
                    }
                    string hjfl = requst["hjfl"];
                    // "不限" is treated as no filter.
                    if (!string.IsNullOrEmpty(hjfl) && hjfl != "不限")//户籍分类
                    {
                        _where.Append(" and xse.hjfl=''" + QuoteInnerLiteral(requst["hjfl"]) + "''");
                    }
                    if (!string.IsNullOrEmpty(requst["hklb"]))//户籍类别
                    {
                        // Compares the child's household code with prefixes of the operator's dqid
                        // of length 2, 4 and 6, which the labels pair with province, city and
                        // county. A dqid shorter than 6 characters throws, and the catch reports
                        // it.
                        switch (requst["hklb"])
                        {
                            case "县内":
                                _where.Append(" and xse.hkdz_dqid like ''" + currentOperator.dqid.Substring(0, 6) + "%''");
                                break;
                            case "县外":
                                _where.Append(" and (xse.hkdz_dqid like ''" + currentOperator.dqid.Substring(0, 2) + "%'' and xse.hkdz_dqid not like ''" + currentOperator.dqid.Substring(0, 6) + "%'') ");
                                break;
                            case "市内":
                                _where.Append(" and (xse.hkdz_dqid like ''" + currentOperator.dqid.Substring(0, 2) + "%'' and xse.hkdz_dqid  like ''" + currentOperator.dqid.Substring(0, 4) + "%'') ");
                                break;
                            case "市外":
                                _where.Append(" and (xse.hkdz_dqid like ''" + currentOperator.dqid.Substring(0, 2) + "%'' and xse.hkdz_dqid not like ''" + currentOperator.dqid.Substring(0, 4) + "%'') ");
                                break;
                            case "省内":
                                // Adds no condition, so all rows pass.
                                break;
                            case "省外":
                                _where.Append(" and xse.hkdz_dqid not like ''" + currentOperator.dqid.Substring(0, 2) + "%''");
                                break;
                            case "市内县外":
                                // Same city but a different county: the 2- and 4-character
                                // prefixes match and the 6-character one does not.
                                _where.Append(" and (xse.hkdz_dqid like ''" + currentOperator.dqid.Substring(0, 2) + "%'' and xse.hkdz_dqid  like ''" + currentOperator.dqid.Substring(0, 4) + "%'' and xse.hkdz_dqid not  like ''" + currentOperator.dqid.Substring(0, 6) + "%'') ");
                                break;
                            case "省内县外":
                                _where.Append(" and (xse.hkdz_dqid like ''" + currentOperator.dqid.Substring(0, 2) + "%'' and  xse.hkdz_dqid not like ''" + currentOperator.dqid.Substring(0, 6) + "%'')");
                                break;
                            case "省内市外":
                                _where.Append(" and (xse.hkdz_dqid like ''" + currentOperator.dqid.Substring(0, 2) + "%'' and xse.hkdz_dqid not like ''" + currentOperator.dqid.Substring(0, 4) + "%'')");
                                break;
                        }


                    }
                    if (!string.IsNullOrEmpty(requst["fzys"])  && IsNumberic(requst["fzys"]))//诊断医师
                    {
                        // A numeric doctor id is looked up as a staff member, and the filter then
                        // uses that person's name, since fzys holds names. An id with no staff
                        // record adds no filter.
                        if (UnitPersonnelBll.GetModel(currentOperator.yhid, requst["fzys"]) != null)
                        {
                            _where.Append(" and gwefz.fzys=''" + QuoteInnerLiteral(UnitPersonnelBll.GetModel(currentOperator.yhid, requst["fzys"]).xm) + "''");
                        }
                    }
                    if (!string.IsNullOrEmpty(requst["gsdwid"]))//隶属单位
                    {
                        _where.Append(" and gwefz.gsdwid=''" + QuoteInnerLiteral(requst["gsdwid"]) + "''");
                    }
                    if (!string.IsNullOrEmpty(requst["nl"]))//年龄
                    {
                        switch (requst["nl"])
                        {
                            // Age buckets: "1-3岁" is 1 inclusive to 3 exclusive, and "7岁以上" is
                            // strictly above 7. Unknown labels add nothing.
                            case "1岁":
                                _where.Append(" and jbzl.nl=1 ");
                                break;
                            case "1-3岁":
                                _where.Append(" and jbzl.nl>=1 and jbzl.nl<3 ");
                                break;
                            case "3岁":
                                _where.Append(" and jbzl.nl=3 ");
                                break;
                            case "7岁":
                                _where.Append(" and jbzl.nl=7 ");
                                break;
                            case "7岁以上":
                                _where.Append(" and jbzl.nl>7 ");
                                break;

                        }
                    }

                    //备查情况
                    string address = string.Empty;
                    // The region filter needs both a region type and a region code. Either one
                    // alone is ignored.
                    if (!string.IsNullOrEmpty(requst["dqlx"]))
                    {
                        if (!string.IsNullOrEmpty(requst["dqid"]))
                        {
                            address = JString.ShorDqid(requst["dqid"]);
                            address = RegionBusiness.GetDqid(address);
                            // The code is cut to a prefix so LIKE matches every sub-region.
                            // Example: 120000 ends in 0000 and becomes 12. 120100 ends only in 00
                            // and becomes 1201. A code shorter than 4 characters makes Substring
                            // throw.
                            if (address.Substring(address.Length - 4) == "0000")
                            {
                                // After this cut the next test sees a 2-character value, which
                                // ends in 00 only if that prefix does.
                                address = address.Remove(2, address.Length - 2);
                            }
                            if (address.Substring(address.Length - 2) == "00")
                            {
                                address = address.Remove(4, address.Length - 4);
                            }
                            address = QuoteInnerLiteral(address);
                            switch (requst["dqlx"])
                            {
                                case "户口地":
                                    _where.Append(" and xse.hkdz_dqid like ''" + address + "%''");
                                    break;
                                case "现住址":
                                    _where.Append(" and xse.jtzz_dqid like ''" + address + "%''");
                                    break;
                                case "管辖属地":
                                    _where.Append(" and xse.gsd_dqid like ''" + address + "%''");
                                    break;
                                // "以上都可" matches when any one of the three address codes starts
                                // with the prefix. "以上都是" needs all three to match.
                                case "以上都可":
                                    _where.Append(" and (xse.gsd_dqid like ''" + address + "%'' or xse.jtzz_dqid like ''" + address + "%'' or xse.hkdz_dqid like ''" + address + "%'')");
                                    break;
                                case "以上都是":
                                    _where.Append(" and (xse.gsd_dqid like ''" + address + "%'' and xse.jtzz_dqid like ''" + address + "%'' and xse.hkdz_dqid like ''" + address + "%'')");
                                    break;
                                case "母亲户口地址":
                                    // The mother's household address comes from a separate table,
                                    // read through a subquery limited to zt=0 rows.
                                    _where.Append(" and xse.etid in (select etid from " + DbHelper._ET + ".dbo.sj_et_xse_jbqk where zt=0 and mq_hkdz_dqid like ''" + address + "%'')");
                                    break;
                                case "归属单位":
                                    // Filters on the same column as "管辖属地".
                                    _where.Append(" and xse.gsd_dqid like ''" + address + "%''");
                                    break;
                            }
                        }
                    }
                    if (!string.IsNullOrEmpty(requst["gwfj_mc"]))
                    {
                        _where.Append(" and zae.gwfj_mc= ''" + QuoteInnerLiteral(requst["gwfj_mc"]) + "'' ");
                    }
                    if (!string.IsNullOrEmpty(requst["zhg"]))//转归
                    {
                        _where.Append(" and zae.zhg=''" + QuoteInnerLiteral(requst["zhg"]) + "''");
                    }
                    if (!string.IsNullOrEmpty(requst["ja"]))//结案
                    {
                        if (requst["ja"] == "是")
                            _where.Append(" and zae.ja=1");
                        else if (requst["ja"] == "否")
                            _where.Append(" and zae.ja=0");
                    }

                    if (!string.IsNullOrEmpty(requst["sjfw"]))//是否是最后一次
                    {
                        if (requst["sjfw"] == "最后一次随访")
                        {
                            // The follow-up join here has no rowid filter, so this line is what
                            // limits the list to each case's newest active follow-up.
                            _where.Append(" and gwefz.rowid=1");
                        }
                    }
                    if (!string.IsNullOrEmpty(requst["bdwjd"]))//是否本单位鉴定
                    {
                        if (requst["bdwjd"] == "是")
                            _where.Append(" and zae.jddwid=''" + currentOperator.dwid + "'' ");
                    }

                    if (!string.IsNullOrEmpty(requst["tzgl"]))//是否停止管理
                    {
                        if (requst["tzgl"] == "是")
                            _where.Append(" and gwetz.sjid is not null");
                    }
                    if (!string.IsNullOrEmpty(requst["fzdwid"]))//发证单位
                    {
                        _where.Append(" and gwefz.fzdwid=''" + QuoteInnerLiteral(requst["fzdwid"]) + "''");
                    }

                    if (!string.IsNullOrEmpty(requst["jddwid"]))//鉴定单位
                    {
                        _where.Append(" and zae.jddwid=''" + QuoteInnerLiteral(requst["jddwid"]) + "''");
                    }
                    string gsd_dqid = requst["gsd_dqid"];
                    if (!string.IsNullOrEmpty(gsd_dqid))//归属单位
                    {
                        // Same trimming as the region filter above, without ShorDqid. The
                        // emptiness check keeps an empty result from adding a bare "%" match.
                        gsd_dqid = RegionBusiness.GetDqid(gsd_dqid);
                        if (gsd_dqid.Substring(gsd_dqid.Length - 4) == "0000")
                        {
                            gsd_dqid = gsd_dqid.Remove(2, gsd_dqid.Length - 2);
                        }
                        if (gsd_dqid.Substring(gsd_dqid.Length - 2) == "00")
                        {
                            gsd_dqid = gsd_dqid.Remove(4, gsd_dqid.Length - 4);
                        }
                        if (!string.IsNullOrEmpty(gsd_dqid)){
                            _where.Append(" and xse.gsd_dqid like ''" + QuoteInnerLiteral(gsd_dqid) + "%''");
                        }
                    }
                    string hkdz_dqid = requst["hkdz_dqid"];
				    if (!string.IsNullOrEmpty(hkdz_dqid))//户口地址
                    {
					    // Household code filter, trimmed the same way to a 2- or 4-character
					    // prefix when it ends in zeros.
					    hkdz_dqid=RegionBusiness.GetDqid(hkdz_dqid);
                        if (hkdz_dqid.Substring(hkdz_dqid.Length - 4) == "0000"){
                            hkdz_dqid = hkdz_dqid.Remove(2, hkdz_dqid.Length - 2);
                        }
                        if (hkdz_dqid.Substring(hkdz_dqid.Length - 2) == "00"){
						    hkdz_dqid = hkdz_dqid.Remove(4, hkdz_dqid.Length - 4);
					    }
					if (!string.IsNullOrEmpty(hkdz_dqid)){
						    _where.Append(" and xse.hkdz_dqid like ''" + QuoteInnerLiteral(hkdz_dqid) + "%''");
					    }
				    }	

                    _table = DbHelper._ET + @".dbo.sj_etbj_za_gwe zae inner join " + DbHelper._ET + @".dbo.sj_et_xse xse on zae.etid=xse.etid inner join " + DbHelper._ET + @".dbo.sj_etbj_jbzl jbzl on jbzl.etid=xse.etid and jbzl.zt=0left join " + DbHelper._ET + @".dbo.sj_etbj_gwetz gwetz on gwetz.etid=xse.etid and gwetz.zt=0 inner join  (select row_number() over (PARTITION by zaid order by fzrq desc) as rowid,* from " + DbHelper._ET + @".dbo.sj_etbj_za_gwefz where zt=0 ) as gwefz  on gwefz.zaid=zae.zaid    ";
                    // fznl and fzdwmc are aliases taken from the follow-up row, and zae.* brings
                    // every case column.
                    _field = "xse.xm,xse.xb,xse.csrq,xse.mq_xm,xse.fq_xm,xse.lxdh,xse.hjfl,jbzl.kh,gwefz.sznl as fznl, gwefz.fzrq as fzrq,gwefz.fzys,gwefz.fzdwmc as fzdwmc,zae.* ";
                    ds = JImportData.JGetDataSet("zae.zaid", _table, _field, rowStart, rowEnd, "zae.jdrq", "desc", _where.ToString());

                    // The reply is built the same way as in the case list, so the client can read
                    // both with the same grid format.
                    ds.Dispose();
                    _json.Append(JString.DataTableToDataGrid(ds.Tables[0], 0, ds.Tables[0].Rows.Count));
                    strCode = StatusCode._200;
                    strMsg = "数据获取成功";
                }
            }
            catch (Exception ex)
            {
                strMsg = JString.ReplaceAll(ex.Message);
            }
            return JString.CallBackCode(strCode, strMsg, "data", _json.ToString().TrimEnd(','));
        }

        /// <summary>
        /// Builds a high-risk case from one checkup (tjid) and collects all of its statements into
        /// one list run as a transaction. When the child has no registration yet for the current year, it
        /// also adds a yearly management registration.
        /// </summary>
        public string SaveGweza()
        {
            try {
                ArrayList list = new ArrayList();
                string tj_id = requst["tjid"];//体检ID
                bool isgwe = false;
                HealthCheckup jc;
                ChildHighRiskRegistration gwetz = new ChildHighRiskRegistration();
                ChildRecord xse = new ChildRecord();
                List<CaseRecord> zae=new List<CaseRecord>();
                HighRiskCase _mode = new HighRiskCase();
                List<HighRiskCaseFactor> _gwysmode = new List<HighRiskCaseFactor>();
                if (string.IsNullOrEmpty(tj_id))
                {
                    // An empty tjid returns an empty string, not a callback reply.
                    return "";

                }
                // A missing checkup skips all writes and reports the failure message below.
                jc = ChildCheckBusiness.GetModel(currentOperator.yhid, tj_id);
                if (jc!=null) {
                    xse = ChildInfoBusiness.GetModel(currentOperator.yhid, jc.etid);
                    // Fills _gwysmode with factor rows and returns the case. Its gwezaid decides
                    // below whether the case and factors are written.
                    _mode = WriteGwysModel(_gwysmode,jc,out isgwe);
                    // Fills zae with case records built from the checkup. One statement is queued
                    // for each.
                    WriteModel(zae, jc);
                    for (int i = 0; i < zae.Count; i++) { 
                        list.Add(bSjetbjzae.InsertUpdateSqlForValue(zae[i]));
                    }
                    // Without a case id, only the case records and the checkup update are saved.
                    if (!string.IsNullOrEmpty(_mode.gwezaid))
                    {
                        list.Add(bSjetbjgweza.InsertUpdateSqlForValue(_mode));
                        for (int i = 0; i < _gwysmode.Count; i++)
                        {
                            list.Add(bSjetbjgwezagwys.InsertUpdateSqlForValue(_gwysmode[i]));
                        }
                    }

                    // The checkup update is queued after the case statements, so it commits or
                    // fails with them.
                    list.Add(ChildCheckBusiness.UpdateSql(jc));
                    // The check covers the current calendar year with zt=0 for this child. Once
                    // the child has such a row, no registration is added.
                    var obj = DbHelper.GetSingle("select top 1 gwezaid from " + DbHelper._ET + ".dbo.sj_etbj_gwetz where nf='" + DateTime.Now.Year.ToString() + "' and etid='" + jc.etid.Replace("'", "''") + "' and zt=0");
                    if (obj == null)
                    {//创建管理日志
                        gwetz.yhid = currentOperator.yhid;
                        // The new registration id comes from GetTableid keyed by the operator's
                        // unit.
                        gwetz.sjid = JImportData.GetTableid(currentOperator.dwid);
                        // The registration copies its unit, number, doctor and closing fields from
                        // the case built above.
                        gwetz.gsdwid = _mode.jddwid;
                        gwetz.nf = DateTime.Now.Year;
                        gwetz.bh = _mode.zabh;
                        gwetz.gwezaid = _mode.gwezaid;
                        gwetz.etid = _mode.etid;
                        // Address fields are copied only when the child record was found.
                        if (xse!=null)
                        {
                            gwetz.hkdz_dqid = xse.hkdz_dqid;
                            gwetz.hkdz_dqfhmc = xse.hkdz_dqfhmc;
                            gwetz.hkdz_mx = xse.hkdz_mx;
                            gwetz.jtzz_dqid = xse.jtzz_dqid;
                            gwetz.jtzz_dqfhmc = xse.jtzz_dqfhmc;
                            gwetz.jtzz_mx = xse.jtzz_mx;
                        }
                        gwetz.glys = _mode.jdys;
                        gwetz.zhg = _mode.zhg;
                        gwetz.ja = _mode.ja;
                        gwetz.jarq = _mode.jarq;
                        gwetz.jayy = _mode.jayy;
                        gwetz.zc = false;
                        // The hklb checks run in order; the first three are one else chain, and so
                        // are the bswx and bsewx checks. A later match overwrites an earlier one,
                        // so the same county ends as bxian, the
                        // same city as bswx, the same province as bsws and a different province
                        // as wseng, the codes the ledger list filters on. Reordering these checks
                        // changes the stored category.
                        if (xse.hkdz_dqid.Substring(0,6)==currentOperator.dqid.Substring(0,6))
                        {
                            // Same 6-character prefix: none of the later tests can match, so bxian
                            // stays.
                            gwetz.hklb = "bxian";
                        }
                        else if (xse.hkdz_dqid.Substring(0, 2) == currentOperator.dqid.Substring(0, 2) && xse.hkdz_dqid.Substring(0,6) != currentOperator.dqid.Substring(0, 6) )
                        {
                            // Only a start value. Every child in the same province with a
                            // different county also meets a later test, which overwrites it.
                            gwetz.hklb = "wxian";
                        }
                        else if (xse.hkdz_dqid.Substring(0, 2) == currentOperator.dqid.Substring(0, 2) && xse.hkdz_dqid.Substring(0,4)==currentOperator.dqid.Substring(0,4))
                        {
                            gwetz.hklb = "bshi";
                        }
                        if (xse.hkdz_dqid.Substring(0, 2) == currentOperator.dqid.Substring(0, 2) && xse.hkdz_dqid.Substring(0,4)!=currentOperator.dqid.Substring(0, 4))
                        {
                            gwetz.hklb = "wshi";
                        }
                        if (xse.hkdz_dqid.Substring(0, 2) == currentOperator.dqid.Substring(0, 2) && xse.hkdz_dqid.Substring(0, 4) == currentOperator.dqid.Substring(0, 4) && xse.hkdz_dqid.Substring(0, 6) != currentOperator.dqid.Substring(0, 6))
                        {
                            // Same city, different county: wxian, then bswx, and the later tests
                            // leave it.
                            gwetz.hklb = "bswx";
                        }
                        else if (xse.hkdz_dqid.Substring(0, 2) == currentOperator.dqid.Substring(0, 2) && xse.hkdz_dqid.Substring(0,6)!=currentOperator.dqid.Substring(0, 6))
                        {
                            gwetz.hklb = "bsewx";
                        }
                        if (xse.hkdz_dqid.Substring(0, 2) == currentOperator.dqid.Substring(0, 2) && xse.hkdz_dqid.Substring(0,4)!=currentOperator.dqid.Substring(0, 4) )
                        {
                            // Same province, different city: wxian, then wshi, then bsewx, and
                            // finally bsws.
                            gwetz.hklb = "bsws";
                        }
                        if (xse.hkdz_dqid.Substring(0, 2) != currentOperator.dqid.Substring(0, 2))
                        {
                            // A different 2-character prefix fails every earlier test, so only
                            // this one sets the value.
                            gwetz.hklb = "wseng";
                        }
                        // New registrations start with these flags off and zt 0, the state the
                        // yearly check above looks for.
                        gwetz.yey = false;
                        gwetz.sd = false;
                        gwetz.js = false;
                        gwetz.zt = 0;
                        gwetz.dwid=currentOperator.dwid;
                        list.Add(bSjetbjgwetz.AddSql(gwetz));
                    }

                    // ExecuteSqlTran runs only when this call returns true. Otherwise strMsg holds
                    // what this call wrote, and strCode is left unchanged.
                    if (DbHelper.ExecuteSqlTranVal(list, ref strMsg)) {
                        DbHelper.ExecuteSqlTran(list);
                        strMsg = "高危专案生成成功";
                        strCode = StatusCode._200;
                    }
                }
                else {
                    strMsg = "高危专案提交失败，检查数据不存在";
                }

            } catch (Exception ex) {
                strMsg = JString.ReplaceAll(ex.Message);
            }
            // Every path that reaches here returns an empty data array. Only the code and message
            // differ.
            return JString.CallBackCode(strCode, strMsg, "data", "[]");
        }

        // Values inside the ''...'' literals of the where text are written with the same doubling as the delimiters.
        private static string QuoteInnerLiteral(string value)
        {
            // Null passes through as null. A value like a'b becomes a''''b, so the doubled-quote
            // where text ends up with the same nesting as its delimiters.
            return value == null ? null : value.Replace("'", "''''");
        }
    }
}
