/*
 * Builds and runs paged child-record searches, and reissues a child's card, as partial members of
 * ChildHealthHandler that read request parameters from requst and report through strCode, strMsg
 * and the shared _json buffer. SearchChildren checks browse rights and turns the paging and sort
 * parameters into rowStart, rowEnd and sort settings. It then appends a filter clause to a WHERE
 * fragment for each non-empty parameter, and the lx value picks the view or joined table set and
 * may add clauses of its own. The fragment, sort and row window go to JImportData.JGetDataSet, and
 * the result is serialized into _json. EscapeSqlValue, SafeSortOrder and SafeSortName normalise
 * user text before it enters that SQL text, while ReissueCard checks edit rights, validates the
 * child and card number, and writes a new card row and the child's updated card link in one
 * transaction.
 */
using JDBGeneral;
using JGeneral;
using System;
using System.Collections;
using System.Data;
using System.Text;
using System.Web;

namespace AppEtbj
{
    public partial class ChildHealthHandler
    {
        #region
        /// <summary>
        /// 查询相关
        /// </summary>
        public string SearchChildren()
        {
            // Any exception thrown inside the try is caught below, and its message comes back in
            // the returned string instead of propagating.
            try
            {
                // Requires browse permission on sj_etbj_jbzl. strCode and strMsg are passed by
                // ref, and when the check fails nothing is queried and the method returns whatever
                // those two hold.
                if (BusinessLogic.bLoginCzy.AppCheckOperator(currentOperator, "sj_etbj_jbzl", "browse", ref strCode, ref strMsg))
                {
                    // lx selects the query variant in the switch further down: skcx, fhcx, zhskcx,
                    // xsecx, zdcx or wjdetcx. Any other value, including a missing one, leaves
                    // column and table as empty strings.
                    string lx = requst["lx"];//使用范围
                    string column = string.Empty;
                    string table = string.Empty;
                    // The defaults sort descending by csrq, with etid passed as the first argument
                    // to JGetDataSet. The wjdetcx case later replaces both names with xse-prefixed
                    // ones.
                    string ascOrDesc = "desc";
                    string fileName = "csrq";
                    string sortColumn = "etid";
                    DataSet ds = new DataSet();

                    #region 分页处理
                    // If page is absent, _pageCurrent keeps the value the field already held, and
                    // rowStart and rowEnd also keep theirs when it is not positive.
                    // Convert.ToInt32 throws on non-numeric text, and the catch reports that as
                    // the message.
                    if (!string.IsNullOrEmpty(requst["page"]))
                    {
                        _pageCurrent = Convert.ToInt32(requst["page"]);
                    }
                    if (!string.IsNullOrEmpty(requst["pageSize"]))
                    {
                        _pageSize = Convert.ToInt32(requst["pageSize"]);
                        // A zero or negative page size falls back to 1500 rows per page.
                        if (_pageSize < 1)
                        {
                            _pageSize = 1500;
                        }
                        // Sort parameters are read only when pageSize is also sent. SafeSortOrder
                        // maps anything other than asc to desc, and SafeSortName passes an empty
                        // or null sortName through unchanged, so a request with sortOrder but no
                        // sortName clears fileName.
                        if (!string.IsNullOrEmpty(requst["sortOrder"]))
                        {
                            ascOrDesc = SafeSortOrder(requst["sortOrder"]);
                            fileName = SafeSortName(requst["sortName"]);
                        }
                    }
                    // Converts the 1-based page into an inclusive row window. For example, page 3
                    // with pageSize 20 gives rowStart 41 and rowEnd 60.
                    if (_pageCurrent > 0)
                    {
                        rowStart = ((_pageCurrent - 1) * _pageSize) + 1;
                        rowEnd = _pageCurrent * _pageSize;
                    }
                    #endregion


                    // strbWhere collects clauses for every lx except wjdetcx, and strbWherejd
                    // collects the table-prefixed clauses that only wjdetcx sends. Every clause
                    // starts with " and ", and string literals are written with doubled quotes
                    // ('') throughout, which is why EscapeSqlValue turns a single quote into four.
                    StringBuilder strbWhere = new StringBuilder();
                    StringBuilder strbWherejd = new StringBuilder();

                    // The text filters here are substring matches (LIKE '%value%'), unlike the
                    // exact matches on mq_xm, fq_xm and the similar fields further down.
                    if (!string.IsNullOrEmpty(requst["cszm_bh"]))
                    {
                        strbWhere.Append(" and cszm_bh like ''%" + EscapeSqlValue(requst["cszm_bh"]) + "%''");
                    }
                    if (!string.IsNullOrEmpty(requst["kh"]))
                    {
                        strbWhere.Append(" and kh like ''%" + EscapeSqlValue(requst["kh"]) + "%''");
                    }
                    if (!string.IsNullOrEmpty(requst["sfz_hm"]))
                    {
                        strbWhere.Append(" and sfz_hm like ''%" + EscapeSqlValue(requst["sfz_hm"]) + "%''");
                    }
                    if (!string.IsNullOrEmpty(requst["xm"]))
                    {
                        strbWhere.Append(" and xm like ''%" + EscapeSqlValue(requst["xm"]) + "%''");
                    }
                    if (!string.IsNullOrEmpty(requst["xb"]))
                    {
                        strbWhere.Append(" and xb like ''%" + EscapeSqlValue(requst["xb"]) + "%''");
                    }
                    if (!string.IsNullOrEmpty(requst["jdrq"]))
                    {
                        // Range parameters come as "start,end". Split always yields at least one
                        // element, so a value without a comma gives only a lower bound, and a
                        // leading comma gives only an upper bound.
                        string date1 = requst["jdrq"].Split(',').Length > 0 ? requst["jdrq"].Split(',')[0] : "";
                        string date2 = requst["jdrq"].Split(',').Length > 1 ? requst["jdrq"].Split(',')[1] : "";
                        if (!string.IsNullOrEmpty(date1))
                        {
                            // The lower bound is inclusive; GMTToLocal converts the sent value and
                            // only its date part is kept.
                            strbWhere.Append(" and jdrq>=''" + JString.GMTToLocal(date1).ToString("yyyy-MM-dd") + "''");
                        }
                        if (!string.IsNullOrEmpty(date2))
                        {
                            // The upper bound is "less than the end day plus one day", so records
                            // dated on the end day itself are included whatever their time of day:
                            // an end day D becomes jdrq < D+1.
                            strbWhere.Append(" and jdrq<''" + JString.GMTToLocal(date2).AddDays(1).ToString("yyyy-MM-dd") + "''");
                        }
                    }
                    // Uses the same start,end handling as jdrq, applied to csrq.
                    if (!string.IsNullOrEmpty(requst["csrq"]))
                    {
                        string csrq_min = requst["csrq"].Split(',').Length > 0 ? requst["csrq"].Split(',')[0] : "";
                        string csrq_max = requst["csrq"].Split(',').Length > 1 ? requst["csrq"].Split(',')[1] : "";
                        if (!string.IsNullOrEmpty(csrq_min))
                        {
                            strbWhere.Append(" and csrq>=''" + JString.GMTToLocal(csrq_min).ToString("yyyy-MM-dd") + "''");
                        }
                        if (!string.IsNullOrEmpty(csrq_max))
                        {
                            strbWhere.Append(" and csrq<''" + JString.GMTToLocal(csrq_max).AddDays(1).ToString("yyyy-MM-dd") + "''");
                        }
                    }
                    // gssd filters on the length of gsd_dqid. cun keeps ids of 12 or more
                    // characters, and xz keeps ids of 9 or fewer characters or null/empty ones; bx
                    // and unknown values add nothing.
                    string gssd = requst["gssd"];
                    if (!string.IsNullOrEmpty(gssd))
                    {
                        switch (gssd)
                        {
                            case "bx":
                                break;
                            case "cun":
                                strbWhere.Append(" and len(gsd_dqid)>=12");
                                break;
                            case "xz":
                                strbWhere.Append(" and (len(gsd_dqid)<=9  or isnull(gsd_dqid,'''')=''''  )");
                                break;
                        }
                    }
                    // gsdw works like gssd but tests the level columns instead; only cun and xz
                    // add a clause.
                    string gsdw = requst["gsdw"];
                    if (!string.IsNullOrEmpty(gsdw))
                    {
                        switch (gsdw)
                        {
                            case "bx":
                                break;
                            case "cun":
                                strbWhere.Append(" and gl_jb>=6");
                                break;
                            case "xz":
                                strbWhere.Append(" and (gljb<=9  or isnull(gljb,'''')=''''  )");
                                break;
                        }
                    }
                    // Only the two exact labels add an equality on tzgl; 不限 and any other value
                    // leave the rows unfiltered.
                    string tzgl = requst["tzgl"];
                    if (!string.IsNullOrEmpty(tzgl))
                    {
                        switch (tzgl)
                        {
                            case "不限":
                                break;
                            case "已管理":
                                strbWhere.Append(" and tzgl=''已管理''");
                                break;
                            case "未管理":
                                strbWhere.Append(" and tzgl=''未管理''");
                                break;
                            default:
                                break;
                        }
                    }
                    if (!string.IsNullOrEmpty(requst["fmfs"]))
                    {
                        strbWhere.Append(" and fmfs like ''%" + EscapeSqlValue(requst["fmfs"]) + "%''");
                    }
                    // dqlx decides which address column the region applies to, and it is used only
                    // when dqid is given.
                    string dqid = requst["dqid"];
                    string dqlx = requst["dqlx"];
                    if (!string.IsNullOrEmpty(dqid))
                    {

                        // The raw dqid is normalised by GetDqid and then resolved for the current
                        // user. If GetModel returns null, the region filter is skipped silently
                        // rather than failing.
                        dqid = BusinessLogic.RegionBusiness.GetDqid(requst["dqid"]);
                        DataModels.AdminRegion model = BusinessLogic.RegionBusiness.GetModel(currentOperator.yhid, dqid);
                        if (model != null)
                        {
                            // The ShorDqid of the resolved id becomes a prefix, so each clause
                            // matches that region and every id beneath it (LIKE 'prefix%'). 以上都是
                            // requires both the household and home addresses to match, while 以上皆可
                            // accepts either one.
                            string dq = EscapeSqlValue(JString.ShorDqid(model.dqid));
                            switch (dqlx)
                            {
                                case "户口地址":
                                    strbWhere.Append(" and hkdz_dqid like ''" + dq + "%''");
                                    break;
                                case "家庭住址":
                                    strbWhere.Append(" and jtzz_dqid like ''" + dq + "%''");
                                    break;
                                case "管辖属地":
                                    strbWhere.Append(" and gsd_dqid like ''" + dq + "%''");
                                    break;
                                case "母亲户口地":
                                    strbWhere.Append(" and mq_hkdz_dqid like ''" + dq + "%''");
                                    break;
                                case "以上都是":
                                    strbWhere.Append(" and (hkdz_dqid like ''" + dq + "%'' and jtzz_dqid like ''" + dq + "%'' )");
                                    break;
                                case "以上皆可":
                                    strbWhere.Append(" and (hkdz_dqid like ''" + dq + "%'' or jtzz_dqid like ''" + dq + "%'' )");
                                    break;
                                default:
                                    break;
                            }
                        }
                    }
                    // These fields are exact matches, not substring matches.
                    if (!string.IsNullOrEmpty(requst["hklb"]))
                    {
                        strbWhere.Append(" and hklb = ''" + EscapeSqlValue(requst["hklb"]) + "''");
                    }

                    if (!string.IsNullOrEmpty(requst["mq_xm"]))
                    {
                        strbWhere.Append(" and mq_xm = ''" + EscapeSqlValue(requst["mq_xm"]) + "''");
                    }
                    if (!string.IsNullOrEmpty(requst["fq_xm"]))
                    {
                        strbWhere.Append(" and fq_xm = ''" + EscapeSqlValue(requst["fq_xm"]) + "''");
                    }
                    if (!string.IsNullOrEmpty(requst["jdysid"]))
                    {
                        strbWhere.Append(" and jdysid = ''" + EscapeSqlValue(requst["jdysid"]) + "''");
                    }
                    // For ja and zc, the label 不限 means no filter; any other value is compared
                    // literally with the column.
                    if (!string.IsNullOrEmpty(requst["ja"]))
                    {
                        if (requst["ja"] != "不限")
                        {
                            strbWhere.Append(" and ja = ''" + EscapeSqlValue(requst["ja"]) + "''");
                        }
                    }
                    if (!string.IsNullOrEmpty(requst["zc"]))
                    {
                        if (requst["zc"] != "不限")
                        {
                            strbWhere.Append(" and zc = ''" + EscapeSqlValue(requst["zc"]) + "''");
                        }
                    }
                    // Only the two age labels add a condition on nl; any other value is ignored.
                    if (!string.IsNullOrEmpty(requst["nl"]))
                    {
                        if (requst["nl"] != "不限")
                        {
                            if (requst["nl"] == "7岁以下")
                            {
                                strbWhere.Append(" and nl <7");
                            }
                            if (requst["nl"] == "7岁及以上")
                            {
                                strbWhere.Append(" and nl>=7");
                            }
                        }
                    }

                    // jddwid opens a parenthesised OR group that gsdwid and jsyyid can join;
                    // without jddwid, those two are not used here. For example, jddwid=A with
                    // jsyyid=B appends " and (jddwid = ''A'' or  jsyyid = ''B'')".
                    if (!string.IsNullOrEmpty(requst["jddwid"]))
                    {
                        strbWhere.Append(" and (jddwid = ''" + EscapeSqlValue(requst["jddwid"]) + "''");
                        if (!string.IsNullOrEmpty(requst["gsdwid"]))
                        {
                            strbWhere.Append(" or  gsdwid = ''" + EscapeSqlValue(requst["gsdwid"]) + "''");

                        }
                        if (!string.IsNullOrEmpty(requst["jsyyid"]))
                        {
                            strbWhere.Append(" or  jsyyid = ''" + EscapeSqlValue(requst["jsyyid"]) + "''");

                        }
                        strbWhere.Append(")");
                    }

                    // Follows the same OR-group pattern, keyed by gsd_dqid and optionally widened
                    // to hkdz_dqid and jdd_dqid, all compared by exact equality.
                    if (!string.IsNullOrEmpty(requst["gsd_dqid"]))
                    {
                        strbWhere.Append(" and (gsd_dqid = ''" + EscapeSqlValue(requst["gsd_dqid"]) + "''");
                        if (!string.IsNullOrEmpty(requst["hkdz_dqid"]))
                        {
                            strbWhere.Append(" or  hkdz_dqid = ''" + EscapeSqlValue(requst["hkdz_dqid"]) + "''");

                        }
                        if (!string.IsNullOrEmpty(requst["jdd_dqid"]))
                        {
                            strbWhere.Append(" or  jdd_dqid = ''" + EscapeSqlValue(requst["jdd_dqid"]) + "''");

                        }
                        strbWhere.Append(")");
                    }


                    // Each case sets the column list and source passed to JGetDataSet and may add
                    // clauses. Every case except wjdetcx reads a view in the DbHelper._ET database
                    // and sends strbWhere.
                    switch (lx)
                    {
                        case "skcx":
                            // skcx can pin a single child by exact etid, on top of the common
                            // filters.
                            if (!string.IsNullOrEmpty(requst["etid"]))
                            {
                                strbWhere.Append(" and etid = ''" + EscapeSqlValue(requst["etid"]) + "''");
                            }
                            column = " *";
                            table = DbHelper._ET + ".dbo.vw_et_jbzl";
                            break;
                        case "fhcx":
                            // jbdwjd acts as a flag here: any non-empty value restricts rows to
                            // the operator's own unit, and the value itself is not used.
                            if (!string.IsNullOrEmpty(requst["jbdwjd"]))
                            {
                                strbWhere.Append(" and jddwid = ''" + currentOperator.dwid + "''");
                            }
                            column = " *";
                            table = DbHelper._ET + ".dbo.vw_et_jbzl";
                            break;
                        case "zhskcx":
                            // sklx chooses which column the exact value is matched against: tm and
                            // znk both use kh, and sfz uses sfz_hm. An unrecognised sklx adds
                            // nothing.
                            if (!string.IsNullOrEmpty(requst["sklx"]))
                            {
                                if (requst["sklx"] == "tm")
                                {
                                    strbWhere.Append(" and kh = ''" + EscapeSqlValue(requst["value"]) + "''");
                                }
                                if (requst["sklx"] == "sfz")
                                {
                                    strbWhere.Append(" and sfz_hm = ''" + EscapeSqlValue(requst["value"]) + "''");
                                }
                                if (requst["sklx"] == "znk")
                                {
                                    strbWhere.Append(" and kh = ''" + EscapeSqlValue(requst["value"]) + "''");
                                }
                            }
                            column = " *";
                            table = DbHelper._ET + ".dbo.vw_et_jbzl";


                            break;
                        case "xsecx":
                            // xsecx reads vw_et_xse. Its jsyyid substring filter is added
                            // alongside any jsyyid clause already placed in the jddwid OR group,
                            // and day is a flag: any non-empty value adds day >= 42.
                            if (!string.IsNullOrEmpty(requst["jsyyid"]))
                            {
                                strbWhere.Append(" and jsyyid like ''%" + EscapeSqlValue(requst["jsyyid"]) + "%''");
                            }
                            if (!string.IsNullOrEmpty(requst["day"]))
                            {
                                strbWhere.Append(" and day >= 42");
                            }
                            column = " *";
                            table = DbHelper._ET + ".dbo.vw_et_xse";
                            break;
                        case "zdcx":
                            // zdcx reads vw_et_zdcx and adds its own zcrq start,end range, handled
                            // like jdrq, plus substring filters on the four zq_ and zh_ columns.
                            if (!string.IsNullOrEmpty(requst["zdyy"]))
                            {
                                strbWhere.Append(" and zdyy like ''%" + EscapeSqlValue(requst["zdyy"]) + "%''");
                            }
                            if (!string.IsNullOrEmpty(requst["zcrq"]))
                            {
                                string date1 = requst["zcrq"].Split(',').Length > 0 ? requst["zcrq"].Split(',')[0] : "";
                                string date2 = requst["zcrq"].Split(',').Length > 1 ? requst["zcrq"].Split(',')[1] : "";
                                if (!string.IsNullOrEmpty(date1))
                                {
                                    strbWhere.Append(" and zcrq>=''" + JString.GMTToLocal(date1).ToString("yyyy-MM-dd") + "''");
                                }
                                if (!string.IsNullOrEmpty(date2))
                                {
                                    strbWhere.Append(" and zcrq<''" + JString.GMTToLocal(date2).AddDays(1).ToString("yyyy-MM-dd") + "''");
                                }
                            }
                            if (!string.IsNullOrEmpty(requst["zq_gsd_dqid"]))
                            {
                                strbWhere.Append(" and zq_gsd_dqid like ''%" + EscapeSqlValue(requst["zq_gsd_dqid"]) + "%''");
                            }
                            if (!string.IsNullOrEmpty(requst["zq_gsdwid"]))
                            {
                                strbWhere.Append(" and zq_gsdwid like ''%" + EscapeSqlValue(requst["zq_gsdwid"]) + "%''");
                            }
                            if (!string.IsNullOrEmpty(requst["zh_gsd_dqid"]))
                            {
                                strbWhere.Append(" and zh_gsd_dqid like ''%" + EscapeSqlValue(requst["zh_gsd_dqid"]) + "%''");
                            }
                            if (!string.IsNullOrEmpty(requst["zh_gsdwid"]))
                            {
                                strbWhere.Append(" and zh_gsdwid like ''%" + EscapeSqlValue(requst["zh_gsdwid"]) + "%''");
                            }
                            column = " *";
                            table = DbHelper._ET + ".dbo.vw_et_zdcx";
                            break;
                        // wjdetcx joins several tables, so the sort and key columns are prefixed
                        // with xse to keep them unambiguous, which overrides any sortName sent in
                        // the request. Its filters go to strbWherejd, so none of the clauses built
                        // into strbWhere above are sent for this case.
                        case "wjdetcx":
                            fileName = "xse.csrq";
                            sortColumn = "xse.etid";
                            // str holds the tzgl conditions. They are appended to the end of the
                            // table text, after the tzda join's own conditions, rather than to the
                            // WHERE fragment.
                            StringBuilder str = new StringBuilder();
                            if (!string.IsNullOrEmpty(requst["jbdwjd"]))
                            {
                                // As in fhcx, jbdwjd is a flag that limits results to the
                                // operator's unit, here through jbzl.jdyyid.
                                strbWherejd.Append(" and jbzl.jdyyid = ''" + currentOperator.dwid + "''");
                            }
                            if (!string.IsNullOrEmpty(requst["jdrq"]))
                            {
                                string date1 = requst["jdrq"].Split(',').Length > 0 ? requst["jdrq"].Split(',')[0] : "";
                                string date2 = requst["jdrq"].Split(',').Length > 1 ? requst["jdrq"].Split(',')[1] : "";
                                if (!string.IsNullOrEmpty(date1))
                                {
                                    strbWherejd.Append(" and jbzl.jdrq>=''" + JString.GMTToLocal(date1).ToString("yyyy-MM-dd") + "''");
                                }
                                if (!string.IsNullOrEmpty(date2))
                                {
                                    strbWherejd.Append(" and jbzl.jdrq<''" + JString.GMTToLocal(date2).AddDays(1).ToString("yyyy-MM-dd") + "''");
                                }
                            }


                            // Unlike the common filters, these wjdetcx text filters use exact
                            // equality on prefixed columns.
                            if (!string.IsNullOrEmpty(requst["cszm_bh"]))
                            {
                                strbWherejd.Append(" and xse.cszm_bh = ''" + EscapeSqlValue(requst["cszm_bh"]) + "''");
                            }
                            if (!string.IsNullOrEmpty(requst["kh"]))
                            {
                                strbWherejd.Append(" and jbzl.kh = ''" + EscapeSqlValue(requst["kh"]) + "''");
                            }
                            if (!string.IsNullOrEmpty(requst["xm"]))
                            {
                                strbWherejd.Append(" and xse.xm = ''" + EscapeSqlValue(requst["xm"]) + "''");
                            }
                            if (!string.IsNullOrEmpty(requst["xb"]))
                            {
                                strbWherejd.Append(" and xse.xb = ''" + EscapeSqlValue(requst["xb"]) + "''");
                            }
                            if (!string.IsNullOrEmpty(requst["csrq"]))
                            {
                                string csrq_min = requst["csrq"].Split(',').Length > 0 ? requst["csrq"].Split(',')[0] : "";
                                string csrq_max = requst["csrq"].Split(',').Length > 1 ? requst["csrq"].Split(',')[1] : "";
                                if (!string.IsNullOrEmpty(csrq_min))
                                {
                                    strbWherejd.Append(" and xse.csrq>=''" + JString.GMTToLocal(csrq_min).ToString("yyyy-MM-dd") + "''");
                                }
                                if (!string.IsNullOrEmpty(csrq_max))
                                {
                                    strbWherejd.Append(" and xse.csrq<''" + JString.GMTToLocal(csrq_max).AddDays(1).ToString("yyyy-MM-dd") + "''");
                                }
                            }
                           // gxsd uses Chinese labels with the same length thresholds as gssd, 12
                           // and 9, but has no null/empty branch.
                           if(!string.IsNullOrEmpty(requst["gxsd"]))
                            {
                                if (requst["gxsd"] == "村级及以下")strbWherejd.Append(" and len(xse.gsd_dqid)>=12");
                                if (requst["gxsd"] == "乡镇及以上") strbWherejd.Append(" and len(xse.gsd_dqid)<=9");

                            }

                            if (!string.IsNullOrEmpty(requst["tzgl"]))
                            {
                                if (requst["tzgl"] == "未管理") str.Append(" and tzda.etid is null ");
                                if (requst["tzgl"] == "已管理") str.Append(" and tzda.etid is not null ");
                            }
                            if (!string.IsNullOrEmpty(requst["fmfs"]))
                            {
                                strbWherejd.Append(" and xse.fmfs = ''" + EscapeSqlValue(requst["fmfs"]) + "''");
                            }
                            string dqidjd = requst["dqid"];
                            string dqlxj = requst["dqlx"];
                            // Uses the same region resolution as above, but the labels differ
                            // (户口地, 现住址), and 母亲户口地 reads from the jbqk join; an unknown label
                            // adds nothing.
                            if (!string.IsNullOrEmpty(dqidjd))
                            {

                                dqidjd = BusinessLogic.RegionBusiness.GetDqid(requst["dqid"]);
                                DataModels.AdminRegion model = BusinessLogic.RegionBusiness.GetModel(currentOperator.yhid, dqidjd);
                                if (model != null)
                                {
                                    string dq = EscapeSqlValue(JString.ShorDqid(model.dqid));
                                    switch (dqlxj)
                                    {
                                        case "户口地":
                                            strbWherejd.Append(" and xse.hkdz_dqid like ''" + dq + "%''");
                                            break;
                                        case "现住址":
                                            strbWherejd.Append(" and  xse.jtzz_dqid like ''" + dq + "%''");
                                            break;
                                        case "管辖属地":
                                            strbWherejd.Append(" and  xse.gsd_dqid like ''" + dq + "%''");
                                            break;
                                        case "母亲户口地":
                                            strbWherejd.Append(" and  jbqk.mq_hkdz_dqid like ''" + dq + "%''");
                                            break;
                                        case "以上都是":
                                            strbWherejd.Append(" and ( xse.hkdz_dqid like ''" + dq + "%'' and xse.jtzz_dqid like ''" + dq + "%'' )");
                                            break;
                                        case "以上皆可":
                                            strbWherejd.Append(" and ( xse.hkdz_dqid like ''" + dq + "%'' or xse.jtzz_dqid like ''" + dq + "%'' )");
                                            break;
                                    }
                                }
                            }
                            // hklb compares the household address id with 2-, 4- or 6-character
                            // prefixes of the operator's own dqid, so that dqid must be at least
                            // six characters long for the cases that take six; otherwise Substring
                            // throws and the catch returns its message. 省内 adds nothing. For
                            // example, 县外 with an operator dqid beginning 123456 keeps ids that
                            // start with 12 but not with 123456.
                            if (!string.IsNullOrEmpty(requst["hklb"]))
                            {
                                string hklb = requst["hklb"];
                                switch (hklb)
                                {
                                    case "县内":
                                        strbWherejd.Append(" and xse.hkdz_dqid like ''" + currentOperator.dqid.Substring(0, 6) + "%''");
                                        break;
                                    case "县外":
                                        strbWherejd.Append(" and (xse.hkdz_dqid like ''" + currentOperator.dqid.Substring(0, 2) + "%'' and xse.hkdz_dqid not like ''" + currentOperator.dqid.Substring(0, 6) + "%'') ");
                                        break;
                                    case "市内":
                                        strbWherejd.Append(" and (xse.hkdz_dqid like ''" + currentOperator.dqid.Substring(0, 2) + "%'' and xse.hkdz_dqid  like ''" + currentOperator.dqid.Substring(0, 4) + "%'') ");
                                        break;
                                    case "市外":
                                        strbWherejd.Append(" and (xse.hkdz_dqid like ''" + currentOperator.dqid.Substring(0, 2) + "%'' and xse.hkdz_dqid not like ''" + currentOperator.dqid.Substring(0, 4) + "%'') ");
                                        break;
                                    case "省内":
                                        break;
                                    case "省外":
                                        strbWherejd.Append(" and xse.hkdz_dqid not like ''" + currentOperator.dqid.Substring(0, 2) + "%''");
                                        break;
                                    case "市内县外":
                                        strbWherejd.Append(" and (xse.hkdz_dqid like ''" + currentOperator.dqid.Substring(0, 2) + "%'' and xse.hkdz_dqid  like ''" + currentOperator.dqid.Substring(0, 4) + "%'' and xse.hkdz_dqid not  like ''" + currentOperator.dqid.Substring(0, 6) + "%'') ");
                                        break;
                                    case "省内县外":
                                        strbWherejd.Append(" and (xse.hkdz_dqid like ''" + currentOperator.dqid.Substring(0, 2) + "%'' and  xse.hkdz_dqid not like ''" + currentOperator.dqid.Substring(0, 6) + "%'')");
                                        break;
                                    case "省内市外":
                                        strbWherejd.Append(" and (xse.hkdz_dqid like ''" + currentOperator.dqid.Substring(0, 2) + "%'' and xse.hkdz_dqid not like ''" + currentOperator.dqid.Substring(0, 4) + "%'')");
                                        break;
                                    default:
                                        break;
                                }
                            }




                            if (!string.IsNullOrEmpty(requst["mq_xm"]))
                            {
                                strbWherejd.Append(" and xse.mq_xm = ''" + EscapeSqlValue(requst["mq_xm"]) + "''");
                            }
                            if (!string.IsNullOrEmpty(requst["fq_xm"]))
                            {
                                strbWherejd.Append(" and xse.fq_xm = ''" + EscapeSqlValue(requst["fq_xm"]) + "''");
                            }
                            if (!string.IsNullOrEmpty(requst["jdysid"]))
                            {
                                strbWherejd.Append(" and jbzl.jdysid = ''" + EscapeSqlValue(requst["jdysid"]) + "''");
                            }
                            // ja and zc map their labels to 0 or 1 on the jbzl columns; any other
                            // label adds nothing.
                            if (!string.IsNullOrEmpty(requst["ja"]))
                            {
                                if (requst["ja"] == "未结案") strbWherejd.Append(" and jbzl.ja = 0");
                                if (requst["ja"] == "已结案") strbWherejd.Append(" and jbzl.ja = 1");

                            }
                            if (!string.IsNullOrEmpty(requst["zc"]))
                            {
                                if (requst["zc"] == "未转出") strbWherejd.Append(" and jbzl.zc = 0");
                                if (requst["zc"] == "已转出") strbWherejd.Append(" and jbzl.zc = 1");

                            }
                            if (!string.IsNullOrEmpty(requst["nl"]))
                            {
                                if (requst["nl"] == "7岁以下") strbWherejd.Append(" and jbzl.nl<7");
                                else if (requst["nl"] == "7岁及以上") strbWherejd.Append(" and jbzl.nl>=7");
                            }


                            // Follows the same OR-group pattern as before, but jddwid is compared
                            // with jbzl.jdyyid.
                            if (!string.IsNullOrEmpty(requst["jddwid"]))
                            {
                                strbWherejd.Append(" and ( jbzl.jdyyid = ''" + EscapeSqlValue(requst["jddwid"]) + "''");
                                if (!string.IsNullOrEmpty(requst["gsdwid"]))
                                {
                                    strbWherejd.Append(" or  xse.gsdwid = ''" + EscapeSqlValue(requst["gsdwid"]) + "''");
                                }
                                if (!string.IsNullOrEmpty(requst["jsyyid"]))
                                {
                                    strbWherejd.Append(" or  xse.jsyyid = ''" + EscapeSqlValue(requst["jsyyid"]) + "''");
                                }
                                strbWherejd.Append(")");
                            }

                            // Each id in this group is passed through GetDqid before it is escaped
                            // and compared, unlike the earlier gsd_dqid group, which compares the
                            // raw values.
                            if (!string.IsNullOrEmpty(requst["gsd_arrdqid"]))
                            {
                                strbWherejd.Append(" and ( xse.gsd_dqid = ''" + EscapeSqlValue(BusinessLogic.RegionBusiness.GetDqid(requst["gsd_arrdqid"])) + "''");
                                if (!string.IsNullOrEmpty(requst["hkdz_dqid"]))
                                {
                                    strbWherejd.Append(" or  xse.hkdz_dqid = ''" + EscapeSqlValue(BusinessLogic.RegionBusiness.GetDqid(requst["hkdz_dqid"])) + "''");

                                }
                                if (!string.IsNullOrEmpty(requst["jtzz_dqid"]))
                                {
                                    strbWherejd.Append(" or  jbzl.jtzz_dqid = ''" + EscapeSqlValue(BusinessLogic.RegionBusiness.GetDqid(requst["jtzz_dqid"])) + "''");

                                }
                                strbWherejd.Append(")");
                            }

                            // Selects every xse column plus columns from the joined tables.
                            // jbzl.sznl is returned as jdnl, and sznl is computed by fun_sznl from
                            // csrq and the current date.
                            column = "xse.*,jbzl.kh,jbzl.sznl as jdnl,  " + DbHelper._ET + ".dbo.fun_sznl(xse.csrq,getdate(),''2'') as sznl,jbzl.jdys,jbzl.jdyy,jbzl.jdrq,jbqk.csd_dqfhmc,xj.bjxh,xj.jhr_lxdh,xj.xjid  ";
                            // The inner join keeps only children that have a jbzl row with zt=0
                            // and jd=1 and an xse row with zt=0. xj, jbqk and tzda are left joins,
                            // so their columns are null when no matching row with zt=0 exists.
                            table = DbHelper._ET + ".dbo.sj_et_xse xse inner join " + DbHelper._ET + ".dbo.sj_etbj_jbzl jbzl on jbzl.etid=xse.etid and jbzl.zt=0 and xse.zt=0 and jbzl.jd=1   left join " + DbHelper._ET + ".dbo.sj_jtet_xj xj on xj.etid=xse.etid and xj.zt=0   left join " + DbHelper._ET + ".dbo.sj_et_xse_jbqk jbqk on jbqk.etid=xse.etid and jbqk.zt=0 left join " + DbHelper._ET + ".dbo.sj_et_tzda tzda on tzda.etid=xse.etid and tzda.zt=0  " + str.ToString() + " ";
                            break;
                        default:
                            break;
                    }
                    // The yeyjc type appends to strbWhere only, so it affects every lx except
                    // wjdetcx.
                    if(requst["type"] == "yeyjc")
                    {
                        strbWhere.Append(" and DATEDIFF(YEAR,jdrq,GETDATE()) >=3");
                    }
                    // Picks the WHERE fragment by lx; whatever the other builder collected is not
                    // used.
                    if (lx == "wjdetcx")
                    {
                        ds = JImportData.JGetDataSet(sortColumn, table, column, rowStart, rowEnd, fileName, ascOrDesc, strbWherejd.ToString());
                    }
                    else
                        ds = JImportData.JGetDataSet(sortColumn, table, column, rowStart, rowEnd, fileName, ascOrDesc, strbWhere.ToString());
                    ds.Dispose();
                    // The grid text is appended to _json, and the trailing commas are trimmed only
                    // when the response is built.
                    _json.Append(JString.DataSetToDataGrid(ds));
                    strCode = StatusCode._200;
                    strMsg = "数据获取成功";

                }
            }
            catch (Exception e)
            {
                // strCode keeps whatever value it had, and the exception message, passed through
                // JString.ReplaceAll, becomes strMsg.
                strMsg = JString.ReplaceAll(e.Message.ToString());
            }

            // Both the success and failure paths end here: trailing commas are removed from the
            // accumulated _json before it is wrapped together with strCode and strMsg.
            return JString.CallBackCode(strCode, strMsg, "data", _json.ToString().TrimEnd(','));
        }
        #endregion

        /// <summary>
        /// Turns each single quote into four to match the doubled-quote literals used when the
        /// WHERE text is built; for example, a'b becomes a''''b. Null and empty values are returned
        /// unchanged.
        /// </summary>
        private static string EscapeSqlValue(string value)
        {
            if (string.IsNullOrEmpty(value))
            {
                return value;
            }
            return value.Replace("'", "''''");
        }

        /// <summary>
        /// Returns exactly asc or desc, so only these two words are passed on as the sort
        /// direction. Case is ignored, so ASC maps to asc, and anything else, including null, maps
        /// to desc.
        /// </summary>
        private static string SafeSortOrder(string value)
        {
            return string.Equals(value, "asc", StringComparison.OrdinalIgnoreCase) ? "asc" : "desc";
        }

        /// <summary>
        /// Accepts a sort name made only of letters, digits, underscores and dots, such as
        /// xse.csrq; any other character makes the whole name fall back to csrq.
        /// char.IsLetterOrDigit accepts any Unicode letter, not only ASCII, and a null or empty
        /// value is returned as is.
        /// </summary>
        private static string SafeSortName(string value)
        {
            if (string.IsNullOrEmpty(value))
            {
                return value;
            }
            foreach (char c in value)
            {
                if (!char.IsLetterOrDigit(c) && c != '_' && c != '.')
                {
                    return "csrq";
                }
            }
            return value;
        }

        /// <summary>
        /// Reissues a card for one child. It needs edit permission on sj_etbj_jbzl, an etid, a
        /// non-empty kh, and a child whose ja and zc flags are both false. It builds a card row,
        /// points the child's kxxid and kh at it, runs both statements through ExecuteSqlTran, and
        /// serializes the updated child into _json.
        /// </summary>
        public string ReissueCard()
        {
            try
            {
                if (BusinessLogic.bLoginCzy.AppCheckOperator(currentOperator, "sj_etbj_jbzl", "edit", ref strCode, ref strMsg))
                {
                    // list collects the SQL statements for one transaction; nothing is written
                    // until every check has passed.
                    ArrayList list = new ArrayList();
                    string etid = requst["etid"];
                    string kh = requst["kh"];
                    DataModels.MaternalCardInfo kxx = new DataModels.MaternalCardInfo();
                    // The child is loaded before kh is checked, so the lookup happens even when
                    // the request is then rejected for a missing card number.
                    DataModels.ChildBasicInfo jbzl = BusinessLogic.ChildBasicBusiness.GetModel(currentOperator.yhid, etid);
                    if (string.IsNullOrEmpty(kh))
                    {
                        strMsg = "未找到卡号!";
                    }
                    else
                    {
                        if (jbzl != null)
                        {
                            // Either flag blocks the reissue; the message is the only result, and
                            // nothing is written.
                            if (jbzl.ja || jbzl.zc)
                            {
                                strMsg = "补卡失败，儿童已结案或转出，不可操作其他业务";
                            }
                            else
                            {
                                kxx = new DataModels.MaternalCardInfo();
                                kxx.yhid = currentOperator.yhid;
                                // A new card id is generated from the operator's unit, and the
                                // card is linked to the child through both grid and patientid.
                                kxx.kxxid = JImportData.GetTableid(currentOperator.dwid);
                                kxx.grid = jbzl.etid;
                                kxx.patientid = jbzl.etid;
                                kxx.rylb = "et";
                                kxx.klx = "xttmk";
                                kxx.kh = requst["kh"];
                                kxx.fkdwid = currentOperator.dwid;
                                kxx.fkdwmc = currentOperator.dwmc;
                                kxx.fkr = currentOperator.xm;
                                kxx.fkrq = DateTime.Now;
                                kxx.zxk = false;
                                kxx.zt = 0;
                                kxx.dwid = currentOperator.dwid;
                                kxx.last_modified = DateTime.Now;
                                // The card statement is added first, then the child update that
                                // refers to the new kxxid, so both are executed in the same
                                // ExecuteSqlTran call.
                                list.Add(BusinessLogic.bSjfybjkxx.InsertUpdateSqlForValue(kxx));
                                jbzl.kxxid = kxx.kxxid;
                                jbzl.kh = kxx.kh;
                                list.Add(BusinessLogic.ChildBasicBusiness.InsertUpdateSqlForValue(jbzl));
                            }
                        }
                        else
                        {
                            strMsg = "补卡失败，未找到儿童信息";
                        }
                    }
                    // Success is decided by strMsg still being empty here. Every rejection branch
                    // above sets it, so only a fully built list reaches ExecuteSqlTran, and a
                    // message left behind by the permission check also prevents any write.
                    if (string.IsNullOrEmpty(strMsg))
                    {
                        // If the transaction throws, the success code and message are skipped, and
                        // the catch reports the exception instead.
                        DbHelper.ExecuteSqlTran(list);
                        strCode = StatusCode._200;
                        strMsg = "补卡成功";
                        // Returns the child record carrying its new kxxid and kh.
                        _json.Append(JsonHelper.SerializeObject(jbzl));
                    }

                }
            }
            catch (Exception e)
            {
                strMsg = JString.ReplaceAll(e.Message.ToString());
            }

            return JString.CallBackCode(strCode, strMsg, "data", _json.ToString().TrimEnd(','));
        }
    }

}
