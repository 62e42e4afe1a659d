/*
 * Builds a health-exam dashboard summary for kindergartens. It reads filters from the request and
 * checks that the operator has browse permission. It then runs one grouped SQL aggregate over exam
 * records joined to child, kindergarten and vision-screening tables. Per kindergarten or per
 * class, it counts all children and screened children, and for ages 4 and 6 the screened and
 * below-threshold counts. The result is appended to the shared _json buffer as grid JSON and
 * returned with strCode and strMsg through CallBackCode.
 */
using System;
using System.Web;
using System.Text;
using System.Data;
using JGeneral;
using JDBGeneral;
using BusinessLogic;

namespace AppEtbj
{
    public partial class sj_etbj_jtet
    {
        // 家庭-看板-体检
        public string GetHealthExamReport()
        {
            try
            {
                string str_ff = string.Empty; string dd = string.Empty; string bh = string.Empty;
                string ff = requst["ff"];
                string nf = requst["nf"];
                string jj = requst["jj"];
                string nl1 = requst["nl1"];
                string nl2 = requst["nl2"];
                string tjfs = requst["tjfs"];
                string gsdqid = requst["yey_gsdqid"];
                string yeyid = requst["yeyid"];
                string bb = requst["ly"];

                if (!string.IsNullOrEmpty(gsdqid))
                {
                    // The region code is cut down to a prefix so the later LIKE matches every
                    // sub-region beneath it: "110000" becomes "11" and "110100" becomes "1101".
                    gsdqid = RegionBusiness.GetDqid(requst["yey_gsdqid"]);
                    if (gsdqid.Substring(gsdqid.Length - 4) == "0000")
                    {
                        gsdqid = gsdqid.Remove(2, gsdqid.Length - 2);
                    }
                    if (gsdqid.Substring(gsdqid.Length - 2) == "00")
                    {
                        gsdqid = gsdqid.Remove(4, gsdqid.Length - 4);
                    }
                }
                StringBuilder sbField = new StringBuilder();
                // If the check fails, strCode and strMsg come back set by reference and are
                // returned as they are, without running the query.
                if (bLoginCzy.AppCheckOperator(currentOperator, "sj_jtet_kb_ettj", "browse", ref strCode, ref strMsg))
                {
                    strMsg = "";
                    if (!string.IsNullOrEmpty(requst["page"]))
                        _pageCurrent = Convert.ToInt32(requst["page"]);
                    // Page bounds are 1-based and inclusive: page 3 with a page size of 10 gives
                    // rows 21 to 30. Without a page parameter, _pageCurrent keeps whatever value
                    // it already had.
                    if (_pageCurrent > 0)
                    {
                        rowStart = (_pageCurrent - 1) * _pageSize + 1;
                        rowEnd = _pageCurrent * _pageSize;
                    }

                    DataSet ds = new DataSet();

                    string s14_fields = string.Empty;
                    string attpath = string.Empty;

                    string s2_condi1 = string.Empty;
                    string s3_condi2 = string.Empty;
                    string s4_begin_position = string.Empty;
                    string s4_over_position = string.Empty;
                    string s1_strSort = string.Empty;
                    string br1 = string.Empty;

                    //公共条件

                    s2_condi1 += "   and jkjc.zt=0 and xse.zt=0 and yey.zt=0 ";
                    // Only the two listed exam categories add a filter. Any other ly value is
                    // ignored, so records of every category are counted.
                    if (!string.IsNullOrEmpty(bb)) {
                        if (bb == "在园体检" || bb == "入园体检") s2_condi1 += "   and jkjc.tjlb='" + bb + "' ";
                    }
                    if (!string.IsNullOrEmpty(requst["nf"]))
                    {
                        // Single quotes are doubled so the value stays inside the SQL string
                        // literal.
                        s2_condi1 += "   and jkjc.nf='" + requst["nf"].Replace("'", "''") + "' ";

                    }
                    if (!string.IsNullOrEmpty(requst["jj"]))
                    {
                        s2_condi1 += "   and jkjc.jj='" + requst["jj"].Replace("'", "''") + "' ";
                    }
                    if (!string.IsNullOrEmpty(requst["yeyid"]))
                    {
                        s2_condi1 += "   and jkjc.yeyid='" + requst["yeyid"].Replace("'", "''") + "' ";
                    }
                    if (!string.IsNullOrEmpty(requst["bjlb"]))
                    {
                    }
                    if (!string.IsNullOrEmpty(requst["bjmc"]))
                    {
                    }
                    if (!string.IsNullOrEmpty(gsdqid))
                    {
                        // The trailing % turns this into a prefix match on the kindergarten's
                        // region code.
                        s2_condi1 += "   and yey.gsd_dqid like '"+ gsdqid.Replace("'", "''") +"%' ";
                    }
                    if (!string.IsNullOrEmpty(nl1))
                    {
                        // Convert.ToInt32 throws on non-numeric input, and the catch below turns
                        // that into the returned message.
                        s2_condi1 += "   and jkjc.nl>=" + Convert.ToInt32(nl1).ToString() + " ";
                    }
                    if (!string.IsNullOrEmpty(nl2))
                    {
                        s2_condi1 += "   and jkjc.nl<=" + Convert.ToInt32(nl2).ToString() + " ";
                    }
                    // tjfs chooses the leading columns and the matching GROUP BY. With no tjfs,
                    // the grouping falls back to per class.
                    if (!String.IsNullOrEmpty(tjfs))
                    {
                        if (tjfs == "按幼儿园")
                        {
                            sbField.Append(" select yey.bm,yey.mc, ");
                            br1 = " group by yey.bm,yey.mc ";
                        }
                        if (tjfs == "按班级")
                        {
                            sbField.Append(" select yey.bm,yey.mc,jkjc.bjmc, ");
                            br1 = " group by yey.bm,yey.mc,jkjc.bjmc ";
                        }
                    }
                    else
                    {
                        sbField.Append("select yey.bm,yey.mc,jkjc.bjmc, ");
                        br1 = " group by yey.bm,yey.mc,jkjc.bjmc ";
                    }


                    // ybjs counts distinct children with at least one screening row from the left
                    // join. Children without a screening still count in ets.
                    sbField.Append(@" count(jkjc.etid) as ets,count(distinct case when slsc.scid is not null then slsc.etid end  ) as ybjs, ");
                    sbField.Append(" count(distinct case when jkjc.nl=4 then jkjc.etid end  ) as m4srs, ");
                    sbField.Append(" count(distinct case when jkjc.nl=4 and  slsc.scid is not null then jkjc.etid end  ) as m4s_slscrs, ");
                    // A child aged 4 counts as below threshold when either eye is under 1 on the
                    // first chart type or under 5 on the second. The age-6 column further down
                    // applies the same rule.
                    sbField.Append(" count(distinct case when jkjc.nl=4 and ((slsc.sl_ff='国际标准对数表' and (sl_z<1  or sl_y<1) ) or (slsc.sl_ff='标准对数视力表' and (sl_z<5  or sl_y<5) ) ) then jkjc.etid end  ) as m4s_slblrs, ");
                    sbField.Append(" count(distinct case when jkjc.nl=6 then jkjc.etid end  ) as m6srs, ");
                    sbField.Append(" count(distinct case when jkjc.nl=6 and  slsc.scid is not null then jkjc.etid end  ) as m6s_slscrs, ");
                    sbField.Append(" count(distinct case when jkjc.nl=6 and ((slsc.sl_ff='国际标准对数表' and (sl_z<1  or sl_y<1) ) or (slsc.sl_ff='标准对数视力表' and (sl_z<5  or sl_y<5) ) ) then jkjc.etid end  ) as m6s_slblrs ");
                    sbField.Append(" from    " + DbHelper._ET + ".dbo.sj_jtet_kb_ettj jkjc  inner join " + DbHelper._ET + ".dbo.sj_et_xse xse on xse.etid = jkjc.etid    ");
                    // slsc.zt=0 sits in the join condition rather than in WHERE, so exam records
                    // with no active screening survive with null screening columns.
                    sbField.Append("  inner join " + DbHelper._ET + ".dbo.sj_jtet_yey yey on yey.yeyid=jkjc.yeyid  left join " + DbHelper._ET + ".dbo.sj_et_slsc slsc on slsc.dybid=jkjc.sjid and slsc.zt=0 ");
                    // "where 1=1" lets every collected condition begin with "and".
                    sbField.Append(" where 1=1 " + s2_condi1 + "  " + br1 + " ");
                    ds = DbHelper.Query(sbField.ToString());
                    ds.Dispose();
                    _json.Append(JString.DataTableToDataGrid(ds.Tables[0]));
                    strCode = StatusCode._200;


                    strCode = StatusCode._200;
                    strMsg = "数据获取成功";
                }
            }
            catch (Exception ex)
            {
                strMsg = JString.ReplaceAll(ex.Message);
            }
            // The trailing comma is trimmed from the accumulated JSON. This return also runs after
            // an exception, carrying the exception message.
            return JString.CallBackCode(strCode, strMsg, "data", _json.ToString().TrimEnd(','));
        }

    }
}
