/*
 * Lists, creates and advances referral records for high-risk infant cases (HighRiskCase and
 * InfantReferral models). The listing path parses paging and sort fields, has zzglWhere turn
 * request fields into SQL filter text, and returns the joined child, case, unit and referral rows
 * as grid data. The other public methods offer candidate receiving units, open a referral that
 * hands the case to another unit, and move an existing referral through review, reception and
 * return. They share the class-level request, operator, _json, strCode and strMsg fields, and each
 * ends in JString.CallBackCode, so exceptions inside the try become the returned message. The
 * steps must come in order: SaveZzgl with zzlx "zz", then zzAuciton with "sh", "jz" and "zh", each
 * checking the flags set by the step before.
 */
using JDBGeneral;
using JGeneral;
using System;
using System.Collections;
using System.Data;
using System.Text;
using System.Text.RegularExpressions;
using System.Web;

namespace AppEtbj
{
    /// <summary>
    /// 档案管理
    /// </summary>
    public partial class ChildHealthHandler
    {
        /// <summary>
        /// 高危儿转诊管理列表
        /// </summary>
        public string gweZzjlList()
        {
            try
            {
                // AppCheckOperator receives strCode and strMsg by reference; when it returns false
                // no query runs, and the method returns whatever those two fields hold.
                if (BusinessLogic.bLoginCzy.AppCheckOperator(currentOperator, "sj_etbj_gweza_zzd", "browse", ref strCode, ref strMsg))
                {
                    string zd = string.Empty;
                    string bd = string.Empty;
                    // Default ordering is jbzl.jdrq descending; only the sortOrder branch below
                    // can replace it.
                    string px = "desc";
                    string sx = "jbzl.jdrq";
                    string biao = "xse.etid";
                    DataSet ds = new DataSet();
                    // _pageCurrent and _pageSize are class fields, so an absent page or pageSize
                    // keeps the earlier value. A non-numeric value makes Convert.ToInt32 throw,
                    // and the catch reports its message.
                    if (!string.IsNullOrEmpty((string)requst["page"]))
                    {
                        _pageCurrent = Convert.ToInt32(requst["page"]);
                    }
                    if (!string.IsNullOrEmpty((string)requst["pageSize"]))
                    {
                        _pageSize = Convert.ToInt32(requst["pageSize"]);
                        // Zero or negative sizes become 1500 rows, not an empty page.
                        if (_pageSize < 1)
                        {
                            _pageSize = 1500;
                        }
                        // Sort fields are read only when pageSize is also present. Any sortOrder
                        // that lowercases to asc (for example ASC) gives asc, and everything else
                        // gives desc.
                        if (!string.IsNullOrEmpty((string)requst["sortOrder"]))
                        {
                            px = requst["sortOrder"];
                            sx = requst["sortName"];
                            px = px.ToLower() == "asc" ? "asc" : "desc";
                            // sortName must consist only of letters, digits, underscore and dot.
                            // For example zzd.zcrq passes, while a missing name or one containing
                            // a space or comma falls back to jbzl.jdrq.
                            if (sx == null || !Regex.IsMatch(sx, @"^[A-Za-z0-9_.]+$"))
                            {
                                sx = "jbzl.jdrq";
                            }
                        }
                    }
                    // Row bounds are 1-based and inclusive: page 3 with size 20 gives rowStart 41
                    // and rowEnd 60. A page of zero or less leaves rowStart and rowEnd at their
                    // earlier values.
                    if (_pageCurrent > 0)
                    {
                        rowStart = ((_pageCurrent - 1) * _pageSize) + 1;
                        rowEnd = _pageCurrent * _pageSize;
                    }
                    // Every join is inner except the photo join, so a row needs matching xse,
                    // jbzl, gweza, zzd and dwdm rows, while a child without a zt=0 photo still
                    // appears with img null. Literals here use doubled quotes, unlike the
                    // single-quoted SQL sent straight to DbHelper in the other methods; new
                    // fragments must keep this style.
                    bd = " " + DbHelper._ET + ".dbo.sj_et_xse xse " +
                         " inner join " + DbHelper._ET + ".dbo.sj_etbj_jbzl jbzl on jbzl.etid=xse.etid " +
                         " inner join " + DbHelper._ET + ".dbo.sj_etbj_gweza gweza on jbzl.etid=gweza.etid " +
                         " inner join " + DbHelper._ET + ".dbo.sj_etbj_gweza_zzd  zzd on zzd.gwezaid=gweza.gwezaid  " +
                         "  inner join " + DbHelper._DM + ".dbo.dm_xtgl_dwdm dwdm on jbzl.dwid = dwdm.dwid " +
                         " left join " + DbHelper._PH + ".dbo.sj_photo_img img " +
                         " on img.dybid=jbzl.etid and img.zt=0 and img.dyb=''sj_fybj_grxx''";
                    // The CASE expressions turn flag columns into display text: ja 0/1 becomes
                    // 未结案/已结案, and zr_qr, zr_js, zh and zzdja become 否/是, with any other value
                    // giving NULL. shdw shows the receiving unit name only when zr_qr is 1.
                    zd = " gweza.sznl,gweza.jarq,   xse.etid  as etid,xse.grid,zzd.sjid,gweza.gwezaid,dwdm.dwid,img.httpurl as img, xse.xm,xse.xb,convert(varchar,xse.csrq,23) as csrq, xse.lxdh," +
                        " convert(varchar,gweza.jdrq,23)as jdrq,gweza.ly,gweza.jddwmc as ladw,gweza.dqgljgmc as gljg," +
                        " ( select replace(gwys,''<gwys>'','''')+'';''  from   " + DbHelper._ET + ".dbo.sj_etbj_gweza_gwys where gwezaid=gweza.gwezaid  and zt=0 FOR XML PATH('''')) as gwys " +
                        " , zzd.zr_jgid, gweza.zhg as zg," +
                        "   case when " +
                        "  gweza.ja=0 then ''未结案'' " +
                        "  when " +
                        "  gweza.ja=1 then ''已结案'' end as ja," +
                        "  convert(varchar,zzd.zcrq,23) as zcsj,zzd.zc_gljgmc as zcdw, " +
                        "  case when " +
                        " zzd.zr_qr=0 then ''否'' " +
                        " when zzd.zr_qr=1 then  ''是'' " +
                        " end as sh," +
                        " convert(varchar,zzd.zr_shsj,23) as shsj,zzd.zr_shyj as shyj, " +
                        " case when " +
                        " zzd.zr_qr=1 then  zzd.zr_jgmc " +
                        " else '''' end as shdw, " +
                        " case when zzd.zr_js=0 then ''否'' " +
                        " when zzd.zr_js=1 then ''是'' " +
                        " end as jz,convert(varchar,zzd.zr_jsrq,23) as jzsj, " +
                        " case when zzd.zh=0 then ''否'' " +
                        " when zzd.zh=1 then ''是'' " +
                        " end as zh,convert(varchar,zzd.zh_rq,23) as zhsj,case when zzd.zzdja=0 then ''否'' " +
                        "     when zzd.zzdja=1 then ''是'' " +
                        "  end as zzgljs," +
                        "  gweza.clcs," +
                        "  isnull(xse.hkdz_dqfhmc,'''')+isnull(xse.hkdz_mx,'''') as hkdz," +
                        "  isnull(xse.jtzz_dqfhmc,'''')+isnull(xse.jtzz_mx,'''') as jtzz";
                    // zzglWhere runs inside the try, so an exception while building filters is
                    // reported through strMsg just like a query failure.
                    ds = JImportData.JGetDataSet(biao, bd, zd, rowStart, rowEnd, sx, px, zzglWhere());

                    ds.Dispose();
                    // The grid text goes into the shared _json builder; the TrimEnd at the return
                    // drops a trailing comma, if one is present.
                    _json.Append(JString.DataSetToDataGrid(ds));
                    strCode = StatusCode._200;
                    strMsg = "数据获取成功";
                }
            }
            catch (Exception ex)
            {
                strMsg = JString.ReplaceAll(ex.Message.ToString());
            }
            return JString.CallBackCode(strCode, strMsg, "data", _json.ToString().TrimEnd(','));
        }

        /// <summary>
        /// Returns the request value with every apostrophe removed (a'b becomes ab), or null when
        /// the key is absent.
        /// </summary>
        private string RequestSqlValue(string key)
        {
            string value = requst[key];
            return value == null ? null : value.Replace("'", "");
        }

        /// <summary>
        /// Each piece starts with " and", so pieces combine in any order, and empty or absent
        /// fields add nothing. Free-text values pass through RequestSqlValue; dates are
        /// re-formatted from parsed values, and region prefixes come from the operator.
        /// </summary>
        private string zzglWhere()
        {
            StringBuilder sb = new StringBuilder();
            DateTime jt;

            // Ranges arrive as "start,end", and either side may be empty. The end bound is
            // exclusive and one day later: an end of day D gives jdrq < D+1, which keeps all of
            // day D. A value without a comma sets only the start bound.
            if (!string.IsNullOrEmpty((string)requst["jdrq"]))
            {
                string[] str2 = requst["jdrq"].Split(',');
                string jdrqks = str2.Length > 0 ? str2[0] : "";
                string jdrqjs = str2.Length > 1 ? str2[1] : "";
                if (!string.IsNullOrEmpty(jdrqks))
                {
                    jt = JString.GMTToLocal(jdrqks);
                    sb.Append(" and jbzl.jdrq>=''" + jt.ToString("yyyy-MM-dd") + "''");
                }
                if (!string.IsNullOrEmpty(jdrqjs))
                {
                    jt = JString.GMTToLocal(jdrqjs);
                    jt = jt.AddDays(1);
                    sb.Append(" and jbzl.jdrq<''" + jt.ToString("yyyy-MM-dd") + "''");
                }
            }
            if (!string.IsNullOrEmpty((string)requst["kh"]))
            {
                sb.Append(" and jbzl.kh=''" + RequestSqlValue("kh") + "''");
            }
            if (!string.IsNullOrEmpty((string)requst["xm"]))
            {
                sb.Append(" and xse.xm=''" + RequestSqlValue("xm") + "''");
            }
            if (!string.IsNullOrEmpty((string)requst["xb"]))
            {
                sb.Append(" and xse.xb=''" + RequestSqlValue("xb") + "''");
            }
            if (!string.IsNullOrEmpty((string)requst["mq_xm"]))
            {
                sb.Append(" and xse.mq_xm=''" + RequestSqlValue("mq_xm") + "''");
            }
            if (!string.IsNullOrEmpty((string)requst["fq_xm"]))
            {
                sb.Append(" and xse.fq_xm=''" + RequestSqlValue("fq_xm") + "''");
            }
            if (!string.IsNullOrEmpty((string)requst["csrq"]))
            {
                // Same "start,end" scheme as jdrq, applied to the child's csrq.
                string[] str = requst["csrq"].Split(',');
                string csrqks = str.Length > 0 ? str[0] : "";
                string csrqjs = str.Length > 1 ? str[1] : "";
                if (!string.IsNullOrEmpty(csrqks))
                {
                    jt = JString.GMTToLocal(csrqks);
                    sb.Append(" and xse.csrq>=''" + jt.ToString("yyyy-MM-dd") + "''");
                }
                if (!string.IsNullOrEmpty(csrqjs))
                {
                    jt = JString.GMTToLocal(csrqjs);
                    jt = jt.AddDays(1);
                    sb.Append(" and xse.csrq<''" + jt.ToString("yyyy-MM-dd") + "''");
                }
            }
            if (!string.IsNullOrEmpty((string)requst["fmfs"]))
            {
                sb.Append(" and xse.fmfs=''" + RequestSqlValue("fmfs") + "''");
            }
            // 不限 means no restriction and adds nothing; zhg, ja, zh and zzdja below use the same
            // convention.
            if (!string.IsNullOrEmpty(requst["hjfl"]) && (string)requst["hjfl"] != "不限")
            {
                sb.Append(" and xse.hjfl=''" + RequestSqlValue("hjfl") + "''");
            }

            // hklb compares hkdz_dqid with the first two, four or six characters of the operator's
            // dqid. Substring(0, 6) throws when dqid is shorter than six characters, and that
            // reaches the caller's catch. An unrecognised or missing hklb adds nothing.
            string hks = (string)requst["hklb"];


            switch (hks)
            {
                case "县内":
                    sb.Append(" and xse.hkdz_dqid like ''" + currentOperator.dqid.Substring(0, 6) + "%''");
                    break;
                case "县外":
                    // 县外 keeps ids that share the first two characters but not the first six.
                    sb.Append(" and (xse.hkdz_dqid like ''" + currentOperator.dqid.Substring(0, 2) + "%'' and xse.hkdz_dqid not like ''" + currentOperator.dqid.Substring(0, 6) + "%'') ");
                    break;
                case "市内":
                    // 市内 keeps ids that share the first four characters.
                    sb.Append(" and (xse.hkdz_dqid like ''" + currentOperator.dqid.Substring(0, 2) + "%'' and xse.hkdz_dqid  like ''" + currentOperator.dqid.Substring(0, 4) + "%'') ");
                    break;
                case "市外":
                    sb.Append(" and (xse.hkdz_dqid like ''" + currentOperator.dqid.Substring(0, 2) + "%'' and xse.hkdz_dqid not like ''" + currentOperator.dqid.Substring(0, 4) + "%'') ");
                    break;
                case "省外":
                    sb.Append(" and xse.hkdz_dqid not like ''" + currentOperator.dqid.Substring(0, 2) + "%''");
                    break;
                case "市内县外":
                    // 市内县外 keeps ids that share the first four characters but not the first six.
                    sb.Append(" and (xse.hkdz_dqid like ''" + currentOperator.dqid.Substring(0, 2) + "%'' and xse.hkdz_dqid  like ''" + currentOperator.dqid.Substring(0, 4) + "%'' and xse.hkdz_dqid not  like ''" + currentOperator.dqid.Substring(0, 6) + "%'') ");
                    break;
                case "省内县外":
                    sb.Append(" and (xse.hkdz_dqid like ''" + currentOperator.dqid.Substring(0, 2) + "%'' and  xse.hkdz_dqid not like ''" + currentOperator.dqid.Substring(0, 6) + "%'')");
                    break;
                case "省内市外":
                    sb.Append(" and (xse.hkdz_dqid like ''" + currentOperator.dqid.Substring(0, 2) + "%'' and xse.hkdz_dqid not like ''" + currentOperator.dqid.Substring(0, 4) + "%'')");
                    break;
            }
            if (!string.IsNullOrEmpty((string)requst["jdys"]))
            {
                sb.Append(" and jbzl.jdys=''" + RequestSqlValue("jdys") + "''");
            }
            // Only the five listed labels filter jbzl.nl. 1-3岁 is half-open, matching 1 and 2 but
            // not 3, and any other label adds nothing.
            if (!string.IsNullOrEmpty((string)requst["nl"]))
            {
                switch (requst["nl"])
                {
                    case "1岁":
                        sb.Append(" and jbzl.nl=1 ");
                        break;
                    case "1-3岁":
                        sb.Append(" and jbzl.nl>=1 and jbzl.nl<3 ");
                        break;
                    case "3岁":
                        sb.Append(" and jbzl.nl=3");
                        break;
                    case "7岁":
                        sb.Append(" and jbzl.nl=7");
                        break;
                    case "7岁以上":
                        sb.Append(" and jbzl.nl>7");
                        break;
                }

            }
            // The shortened dqid serves as a LIKE prefix in the dqlx switch below; an unknown or
            // missing dqlx leaves it unused.
            string dqid = JString.ShorDqid(RequestSqlValue("dqid"));
            string dqlx = (string)requst["dqlx"];
            // Always appended: only zt=0 xse, jbzl and zzd rows with the operator's yhid are
            // listed, whatever else was requested.
            sb.Append(" and  xse.zt=0 and jbzl.zt=0 and zzd.zt=0 and xse.yhid=''" + currentOperator.yhid + "'' ");
            if (!string.IsNullOrEmpty((string)requst["dwid"]))
            {
                sb.Append(" and dwdm.dwid=''" + RequestSqlValue("dwid") + "''");
            }

            switch (dqlx)
            {
                case "hkdz":
                    sb.Append(" and xse.hkdz_dqid like ''" + dqid + "%''");
                    break;
                case "jtzz":
                    sb.Append(" and xse.jtzz_dqid like ''" + dqid + "%''");
                    break;
                case "gsd":
                    sb.Append(" and xse.gsd_dqid like ''" + dqid + "%''");
                    break;
                case "mq_hkdz":
                    sb.Append(" and xse.etid in (select etid from " + DbHelper._ET + ".dbo.sj_et_xse_jbqk where zt=0 and mq_hkdz_dqid like ''" + dqid + "%'')");
                    break;
                // "or" matches when the unit region, home region or hkdz region starts with dqid;
                // "and" requires all three to match.
                case "or":
                    sb.Append(" and (dwdm.dqid like ''" + dqid + "%'' or xse.jtzz_dqid like ''" + dqid + "%'' or xse.hkdz_dqid like ''" + dqid + "%'')");
                    break;
                case "and":
                    sb.Append(" and (dwdm.dqid like ''" + dqid + "%'' and xse.jtzz_dqid like ''" + dqid + "%'' and xse.hkdz_dqid like ''" + dqid + "%'')");
                    break;
            }
            if (!string.IsNullOrEmpty((string)requst["gwlb"]))
            {
                sb.Append(" and gweza.gwlb= ''" + RequestSqlValue("gwlb") + "'' ");
            }
            if (!string.IsNullOrEmpty((string)requst["zhg"]) && (string)requst["zhg"] != "不限")
            {
                sb.Append(" and gweza.zhg=''" + RequestSqlValue("zhg") + "''");
            }
            if (!string.IsNullOrEmpty((string)requst["ja"]) && (string)requst["ja"] != "不限")
            {
                if ((string)requst["ja"] == "已结案")
                    sb.Append(" and gweza.ja=1");
                else if ((string)requst["ja"] == "未结案")
                    sb.Append(" and gweza.ja=0");
            }
            // Only the presence of bdwzc counts; its value is ignored, and the filter uses the
            // operator's dwid as the sending unit.
            if (!string.IsNullOrEmpty((string)requst["bdwzc"]))
            {
                sb.Append(" and zzd.zc_gljgid=''" + currentOperator.dwid + "'' ");
            }
            if (!string.IsNullOrEmpty((string)requst["tzgl"]))
            {
                // Keeps cases with at least one zt=0 sj_etbj_gwetz row; as with bdwzc, the tzgl
                // value is ignored.
                sb.Append(" and  ( select  count(*) from   " + DbHelper._ET + ".dbo.sj_etbj_gwetz where gwezaid=gweza.gwezaid  and zt=0  )>0");
            }
            if (!string.IsNullOrEmpty((string)requst["dqgljb"]))
            {
                // The level labels map to dqgljb codes 5, 4 and 3. SaveZzgl lowers dqgljb by one
                // per referral, so a case referred from code 5 is afterwards found under 4.
                if ((string)requst["dqgljb"] == "乡级") sb.Append(" and gweza.dqgljb=5 ");
                if ((string)requst["dqgljb"] == "县级") sb.Append(" and gweza.dqgljb=4 ");
                if ((string)requst["dqgljb"] == "市级") sb.Append(" and gweza.dqgljb=3 ");

            }
            if (!string.IsNullOrEmpty((string)requst["gwys"]))
            {
                // Substring search: a gwys value abc matches any case with a zt=0 gwys row
                // containing abc.
                sb.Append(" and exists ( select  gwys from   " + DbHelper._ET + ".dbo.sj_etbj_gweza_gwys where gwezaid=gweza.gwezaid  and zt=0  and gwys like " +
                    "''%" + RequestSqlValue("gwys") + "%'' ) ");
            }
            if (!string.IsNullOrEmpty((string)requst["zcrq"]))
            {
                string[] zcrqs = requst["zcrq"].Split(',');
                string qks = zcrqs.Length > 0 ? zcrqs[0] : "";
                string jts = zcrqs.Length > 1 ? zcrqs[1] : "";
                if (!string.IsNullOrEmpty(qks))
                {

                    jt = JString.GMTToLocal(qks);
                    sb.Append(" and zzd.zcrq>=''" + jt.ToString("yyyy-MM-dd") + "''");
                }
                if (!string.IsNullOrEmpty(jts))
                {
                    jt = JString.GMTToLocal(jts);
                    jt = jt.AddDays(1);
                    sb.Append(" and zzd.zcrq<''" + jt.ToString("yyyy-MM-dd") + "''");
                }
            }
            if (!string.IsNullOrEmpty((string)requst["zh"]) && (string)requst["zh"] != "不限")
            {
                // Any value other than 是 or 不限 filters zh=0, so 否 and an unexpected string give
                // the same result; zzdja below behaves the same way.
                if ((string)requst["zh"] == "是")
                    sb.Append(" and zzd.zh=1");
                else
                    sb.Append(" and zzd.zh=0");
            }
            if (!string.IsNullOrEmpty((string)requst["zzdja"]) && (string)requst["zzdja"] != "不限")
            {
                if ((string)requst["zzdja"] == "是")
                {
                    sb.Append(" and zzd.zzdja=1");
                }
                else
                    sb.Append(" and zzd.zzdja=0");

            }
            if (!string.IsNullOrEmpty((string)requst["zr_jgid"]))
            {

                sb.Append(" and zzd.zr_jgid=''" + RequestSqlValue("zr_jgid") + "''");

            }
            if (!string.IsNullOrEmpty((string)requst["jddwid"]))
            {
                // The OR group opens on jdyyid and closes after the optional alternatives. gsdwid
                // and jsyyid widen it only when jddwid is present and are ignored otherwise.
                sb.Append(" and ( jbzl.jdyyid = ''" + RequestSqlValue("jddwid") + "''");
                if (!string.IsNullOrEmpty((string)requst["gsdwid"]))
                {
                    sb.Append(" or  xse.gsdwid = ''" + RequestSqlValue("gsdwid") + "''");
                }
                if (!string.IsNullOrEmpty((string)requst["jsyyid"]))
                {
                    sb.Append(" or  xse.jsyyid = ''" + RequestSqlValue("jsyyid") + "''");
                }
                sb.Append(")");
            }
            if (!string.IsNullOrEmpty((string)requst["gsd_dqid"]))
            {
                // Same pattern as jddwid: hkdz_dqid and jtzz_dqid count only when gsd_dqid is
                // given, and the jtzz alternative tests jbzl rather than xse.
                sb.Append(" and ( xse.gsd_dqid = ''" + RequestSqlValue("gsd_dqid") + "''");
                if (!string.IsNullOrEmpty((string)requst["hkdz_dqid"]))
                {
                    sb.Append(" or  xse.hkdz_dqid = ''" + RequestSqlValue("hkdz_dqid") + "''");
                }
                if (!string.IsNullOrEmpty((string)requst["jtzz_dqid"]))
                {
                    sb.Append(" or  jbzl.jtzz_dqid = ''" + RequestSqlValue("jtzz_dqid") + "''");
                }
                sb.Append(")");

            }

            return sb.ToString();
        }

        /// <summary>
        /// 获取转诊单位
        /// </summary>
        public string GetZzdw()
        {
            try
            {
                DataSet ds = new DataSet();
                string zzlx = (string)requst["zzlx"];
                // Reads gl_jb for the operator's own unit through its dqid and dwid. No matching
                // zt=0 row yields null and leads to the else branch.
                object jb = DbHelper.GetSingle("select gl_jb  from " + DbHelper._DM + ".dbo.dm_xtgl_xzdq xzdq inner join " + DbHelper._DM + ".dbo.dm_xtgl_dwdm dwdm" +
                    " on dwdm.dqid=xzdq.dqid where  dwdm.dqid = '" + currentOperator.dqid + "' and  dwdm.dwid = '" + currentOperator.dwid + "'   and  dwdm.zt=0 and xzdq.zt=0");
                if (jb != null)
                {
                    int gl_jb = currentOperator.czyjb;
                    // For zz, the offered level is one below the operator unit's gl_jb (gl_jb 5
                    // gives 4), matching the decrement SaveZzgl applies to dqgljb. Other zzlx
                    // values use the operator's czyjb, and a non-numeric gl_jb makes Convert
                    // throw.
                    if (zzlx == "zz")
                    {
                        gl_jb = Convert.ToInt32(jb.ToString()) - 1;
                    }
                    else
                    {
                        gl_jb = currentOperator.czyjb;
                    }
                    // Only units with gl=1 and zt=0 unit and region rows are offered, with dwid as
                    // the value and mc as the text.
                    ds = DbHelper.Query("select dwid as value,mc as text from " + DbHelper._DM + ".dbo.dm_xtgl_xzdq xzdq inner join " + DbHelper._DM + ".dbo.dm_xtgl_dwdm dwdm" +
                        " on dwdm.dqid=xzdq.dqid where  dwdm.gl_jb ='" + gl_jb.ToString() + "'" +
                        " and xzdq.zt = 0 and dwdm.zt = 0 and dwdm.gl = 1");

                    ds.Dispose();
                    foreach (DataRow dr in ds.Tables[0].Rows)
                    {
                        // Each row becomes a text/value object followed by a comma. The return
                        // strips the last comma and adds the brackets, giving [] when nothing
                        // matched.
                        _json.AppendFormat("{{\"text\":\"{0}\",\"value\":\"{1}\"}},", dr["text"].ToString(), dr["value"].ToString());
                    }
                    strCode = StatusCode._200;
                    strMsg = "数据获取成功";
                }
                else
                {
                    // A missing lookup still reports 200, together with an explanatory message and
                    // an empty array.
                    strCode = StatusCode._200;
                    strMsg = "没有获取到对应的接收单位";
                }
            }
            catch (Exception ex)
            {
                strMsg = JString.ReplaceAll(ex.Message);
            }
            return JString.CallBackCode(strCode, strMsg, "data", "[" + _json.ToString().TrimEnd(',') + "]");
        }

        /// <summary>
        /// 转诊保存
        /// </summary>  
        public string SaveZzgl()
        {
            try
            {
                string etid = (string)requst["etid"];
                string gwezaid = (string)requst["gwezaid"];
                string zzlx = (string)requst["zzlx"];//zz转诊
                // Fetches the case using the operator's yhid; null leads to the 高危儿档案不存在 message.
                DataModels.HighRiskCase gweza = BusinessLogic.bSjetbjgweza.GetModel(currentOperator.yhid, gwezaid);
                if (gweza != null)
                {
                    DataModels.InfantReferral zzd = null;
                    bool flag = false;
                    // An open referral is a zt=0 row with zzdja=0. This check comes before the
                    // unit check, so an open referral blocks a new one even for the managing unit.
                    object idobj = DbHelper.GetSingle("select sjid from " + DbHelper._ET + ".dbo.sj_etbj_gweza_zzd where zt=0 and gwezaid='" + gweza.gwezaid + "' and zzdja=0");
                    if (idobj != null)
                    {
                        zzd = BusinessLogic.bSjetbjgwezazzd.GetModel(currentOperator.yhid, idobj.ToString());
                        // With an open referral, flag stays false for every zzlx, so nothing is
                        // written; only zz gets an explanatory message.
                        if (zzlx == "zz")
                        {
                            strMsg = "当前高危儿已进行了转诊操作，不允许再次转诊";
                        }
                    }
                    else if (currentOperator.dwid != gweza.dqgljgid)
                    {
                        strMsg = "当前高危儿不是本单位管理，不允许转诊";
                    }
                    else
                    {
                        if (zzlx == "zz")
                        {
                            // A new referral starts with all four stage flags false; zzAuciton
                            // sets zr_qr, zr_js and zh in that order, and may set zzdja on return.
                            zzd = new DataModels.InfantReferral();
                            zzd.sjid = JImportData.GetTableid(currentOperator.dwid);
                            zzd.yhid = currentOperator.yhid;
                            zzd.gwezaid = gweza.gwezaid;
                            zzd.zr_qr = false; //1已接收 0未接收
                            zzd.zr_js = false; //1已经诊 0程序默认未接诊
                            zzd.zzdja = false;  //1已结案
                            zzd.zh = false; //1已转回0未转回
                            zzd.zt = 0;
                            zzd.dwid = currentOperator.dwid;
                            zzd.cjrq = DateTime.Now;
                            zzd.cjczyxm = currentOperator.xm;
                            zzd.last_modified = DateTime.Now;
                            if (!string.IsNullOrEmpty((string)requst["zcrq"]))
                            {
                                zzd.zcrq = JString.GMTToLocal((string)requst["zcrq"]);
                            }
                            // zr_jgid comes straight from the request. An id with no unit record
                            // stores the operator's own unit name as zr_jgmc, and an empty id
                            // leaves zr_jgmc unset.
                            zzd.zr_jgid = (string)requst["zr_jgid"];
                            if (!string.IsNullOrEmpty(zzd.zr_jgid))
                            {
                                DataModels.OrgUnit jgmodel = BusinessLogic.bDmxtgldwdm.GetModel(currentOperator.yhid, zzd.zr_jgid);
                                if (jgmodel != null)
                                {
                                    zzd.zr_jgmc = jgmodel.mc;
                                }
                                else
                                {
                                    zzd.zr_jgmc = currentOperator.dwmc;
                                }
                            }
                            // The sending side is copied from the case's current manager before
                            // the case is reassigned below.
                            zzd.zc_gljgid = gweza.dqgljgid;
                            zzd.zc_gljgmc = gweza.dqgljgmc;
                            zzd.zc_zz = JString.ReplaceAll((string)requst["zc_zz"]);
                            zzd.zc_xbs = JString.ReplaceAll((string)requst["zc_xbs"]);
                            zzd.zc_jws = JString.ReplaceAll((string)requst["zc_jws"]);
                            zzd.zc_zljg = JString.ReplaceAll((string)requst["zc_zljg"]);
                            zzd.bz = (string)requst["bz"];
                            zzd.zzys = (string)requst["zzys"];
                            // zzys arrives as a staff id and is replaced by that person's name, or
                            // by the operator's name when no staff record matches, so the stored
                            // field holds a name.
                            DataModels.StaffDictionary rymodel = BusinessLogic.UnitPersonnelBll.GetModel(currentOperator.yhid, zzd.zzys);
                            if (rymodel != null)
                            {
                                zzd.zzys = rymodel.xm;
                            }
                            else
                            {
                                zzd.zzys = currentOperator.xm;
                            }

                            flag = true;
                            // Management moves to the receiving unit: dqgljb drops by one (5
                            // becomes 4), and dqgljgid and dqgljgmc now name the receiving unit.
                            gweza.dqgljb--;
                            gweza.dqgljgid = zzd.zr_jgid;
                            gweza.dqgljgmc = zzd.zr_jgmc;
                        }
                        else
                        {
                            strMsg = "操作无效，请选择本单位管理档案进行转诊";
                        }

                    }
                    if (flag)
                    {
                        // The case update, the referral row and a log entry are handed to DbHelper
                        // as one list. ExecuteSqlTran runs only when ExecuteSqlTranVal returns
                        // true; on false, strMsg holds what ExecuteSqlTranVal set.
                        ArrayList sqlis = new ArrayList();
                        sqlis.Add(BusinessLogic.bSjetbjgweza.InsertUpdateSqlForValue(gweza));
                        sqlis.Add(BusinessLogic.bSjetbjgwezazzd.InsertUpdateSqlForValue(zzd));
                        sqlis.Add(BusinessLogic.bRzsjetbjgwezazzd.WrieteRzSql(zzd, currentOperator, "add ", "转诊"));
                        if (DbHelper.ExecuteSqlTranVal(sqlis, ref strMsg))
                        {
                            DbHelper.ExecuteSqlTran(sqlis);
                            strCode = StatusCode._200;
                            strMsg = "数据保存成功";
                        }
                    }
                }
                else
                {
                    strMsg = "高危儿档案不存在";
                }
            }
            catch (Exception ex)
            {
                strMsg = JString.ReplaceAll(ex.Message);
            }
            return JString.CallBackCode(strCode, strMsg, "data", _json.ToString().TrimEnd(','));
        }
        /// <summary>
        /// 转诊接收
        /// </summary>  
        public string zzAuciton()
        {
            try
            {
                // czlx selects the step: sh, jz or zh. Any other value, or an sjid with no record,
                // saves nothing and leaves strMsg untouched by this method.
                string gwezaid = (string)requst["gwezaid"];
                string czlx = (string)requst["czlx"];//sh审核jz接诊zh转回
                string sjid = (string)requst["sjid"];
                DataModels.HighRiskCase gweza = BusinessLogic.bSjetbjgweza.GetModel(currentOperator.yhid, gwezaid);
                if (gweza != null)
                {
                    DataModels.InfantReferral zzd = BusinessLogic.bSjetbjgwezazzd.GetModel(currentOperator.yhid, sjid);
                    bool flag = false;
                    if (zzd != null)
                    {
                        if (czlx == "sh")
                        {
                            // sh is allowed once and only for the receiving unit. zr_qr turns true
                            // only when the request carries a non-empty zr_qr; without it, flag
                            // stays false and nothing is saved, with no message.
                            if (!zzd.zr_qr)
                            {
                                if (zzd.zr_jgid == currentOperator.dwid)
                                {
                                    if (!string.IsNullOrEmpty((string)requst["zr_qr"]))
                                    {
                                        zzd.zr_qr = true;
                                    }
                                    if (zzd.zr_qr)
                                    {
                                        if (!string.IsNullOrEmpty((string)requst["zr_shsj"]))
                                        {
                                            zzd.zr_shsj = JString.GMTToLocal((string)requst["zr_shsj"]);
                                        }
                                        zzd.zr_shys = (string)requst["zr_shys"];
                                        // Same id-to-name resolution as zzys in SaveZzgl: a staff
                                        // id becomes the person's name, with the operator's name
                                        // as fallback.
                                        DataModels.StaffDictionary rymodel = BusinessLogic.UnitPersonnelBll.GetModel(currentOperator.yhid, zzd.zr_shys);
                                        if (rymodel != null)
                                        {
                                            zzd.zr_shys = rymodel.xm;
                                        }
                                        else
                                        {
                                            zzd.zr_shys = currentOperator.xm;
                                        }
                                        zzd.zr_shyj = (string)requst["zr_shyj"];
                                        zzd.zr_jjyy = (string)requst["zr_jjyy"];
                                        flag = true;
                                    }
                                }
                                else
                                {
                                    strMsg = "本单位非转入机构，不允许审核！";
                                }
                            }
                            else
                            {
                                strMsg = "已审核数据，不允许审核！";
                            }
                        }
                        else if (czlx == "jz")
                        {
                            // jz needs a reviewed referral. If it was already received (zr_js
                            // true), nothing is saved and no message is set.
                            if (zzd.zr_qr)
                            {
                                if (!zzd.zr_js)
                                {
                                    if (zzd.zr_jgid == currentOperator.dwid)
                                    {
                                        // As with sh, a missing or empty zr_js field leaves the
                                        // flag false, and the step saves nothing.
                                        if (!string.IsNullOrEmpty((string)requst["zr_js"]))
                                        {
                                            zzd.zr_js = true;
                                        }
                                        if (zzd.zr_js)
                                        {
                                            if (!string.IsNullOrEmpty((string)requst["zr_jsrq"]))
                                            {
                                                zzd.zr_jsrq = JString.GMTToLocal((string)requst["zr_jsrq"]);
                                            }
                                            zzd.zr_jsys = (string)requst["zr_jsys"];
                                            DataModels.StaffDictionary rymodel = BusinessLogic.UnitPersonnelBll.GetModel(currentOperator.yhid, zzd.zr_jsys);
                                            if (rymodel != null)
                                            {
                                                zzd.zr_jsys = rymodel.xm;
                                            }
                                            else
                                            {
                                                zzd.zr_jsys = currentOperator.xm;
                                            }
                                            zzd.zr_jzys = (string)requst["zr_jzys"];
                                            flag = true;
                                        }
                                    }
                                    else
                                    {
                                        strMsg = "本单位非转入机构，不允许接诊！";
                                    }
                                }
                            }
                            else
                            {
                                strMsg = "高危儿未审核，不允许接诊！";
                            }
                        }
                        else if (czlx == "zh")
                        {
                            // zh needs reception first and, like the other steps, must come from
                            // the receiving unit. A referral already returned is left unchanged,
                            // with no message.
                            if (zzd.zr_js)
                            {
                                if (zzd.zr_jgid == currentOperator.dwid)
                                {
                                    if (!zzd.zh)
                                    {
                                        if (!string.IsNullOrEmpty((string)requst["zh"]))
                                        {
                                            zzd.zh = true;
                                        }
                                        if (zzd.zh)
                                        {
                                            if (!string.IsNullOrEmpty((string)requst["zh_rq"]))
                                            {
                                                zzd.zh_rq = JString.GMTToLocal((string)requst["zh_rq"]);
                                            }
                                            zzd.zh_jcjg = JString.ReplaceAll((string)requst["zh_jcjg"]);
                                            // The return target is the sending unit recorded when
                                            // the referral was created, not a value from the
                                            // request.
                                            zzd.zh_jgid = zzd.zc_gljgid;
                                            zzd.zh_jgmc = zzd.zc_gljgmc;
                                            zzd.zh_zdjg = JString.ReplaceAll((string)requst["zh_zdjg"]);
                                            zzd.zh_zlkfjy = JString.ReplaceAll((string)requst["zh_zlkfjy"]);
                                            zzd.zh_zybah = (string)requst["zh_zybah"];
                                            zzd.zh_zzys = (string)requst["zh_zzys"];
                                            // Only the exact text 是 closes the referral, recording
                                            // the current time and the operator's unit. A closed
                                            // referral no longer matches the open-referral check
                                            // in SaveZzgl.
                                            if ((string)requst["zzdja"] == "是")
                                            {
                                                zzd.zzdja = true;
                                                zzd.zzdja_rq = DateTime.Now;
                                                zzd.zzdja_jgid = currentOperator.dwid;
                                                zzd.zzdja_jgmc = currentOperator.dwmc;
                                            }

                                            DataModels.StaffDictionary rymodel = BusinessLogic.UnitPersonnelBll.GetModel(currentOperator.yhid, zzd.zh_zzys);
                                            if (rymodel != null)
                                            {
                                                zzd.zh_zzys = rymodel.xm;
                                            }
                                            else
                                            {
                                                zzd.zh_zzys = currentOperator.xm;
                                            }
                                            flag = true;
                                        }
                                    }
                                }
                                else
                                {
                                    strMsg = "本单位非转入机构，不允许转回！";
                                }
                            }
                            else
                            {
                                strMsg = "高危儿未接诊，不允许转回！";
                            }
                        }
                    }
                    if (flag)
                    {
                        ArrayList sqlis = new ArrayList();
                        // gweza is written back as loaded, because none of the three steps changes
                        // it, so dqgljgid stays at the receiving unit set by SaveZzgl. Unlike
                        // SaveZzgl, no log entry is added.
                        sqlis.Add(BusinessLogic.bSjetbjgweza.InsertUpdateSqlForValue(gweza));
                        sqlis.Add(BusinessLogic.bSjetbjgwezazzd.InsertUpdateSqlForValue(zzd));
                        if (DbHelper.ExecuteSqlTranVal(sqlis, ref strMsg))
                        {
                            DbHelper.ExecuteSqlTran(sqlis);
                            strCode = StatusCode._200;
                            strMsg = "数据保存成功";
                        }
                    }
                }
                else
                {
                    strMsg = "高危儿档案不存在";
                }
            }
            catch (Exception ex)
            {
                strMsg = JString.ReplaceAll(ex.Message);
            }
            return JString.CallBackCode(strCode, strMsg, "data", _json.ToString().TrimEnd(','));
        }
    }
}
