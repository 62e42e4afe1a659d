/*
 * Builds the JSON behind a high-risk infant case form and runs the paged, filtered search over
 * such cases, both as methods of the shared handler. readZzgl reads the child record, merges in
 * the case record and, when a live referral exists, adds referral, receipt and return fields.
 * QueryRecords checks browse permission, turns request parameters into a SQL filter string with
 * doubled quotes, and hands it, the join, the column list, the paging window and the sort to
 * JImportData.JGetDataSet. Both methods report through the shared strCode, strMsg and _json fields
 * and return them wrapped by JString.CallBackCode. The private helpers escape filter values and
 * check the sort parameters taken from the request.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.Text.RegularExpressions;
using System.Web;
using System.Data;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using JGeneral;
using JDBGeneral;

namespace AppEtbj
{
    public partial class ChildHealthHandler
    {
        /// <summary>
        /// 界面数据载入
        /// </summary>
        /// <returns></returns>
        public string readZzgl()
        {
            try
            {
                // The three ids come from the request and may be null or empty. The business
                // lookups decide what a missing id yields, and a null model just leaves its fields
                // out.
                string strEtid = requst["etid"];
                string strSjid = requst["sjid"];
                string strGwezaid = requst["gwezaid"];
                // Every later section is nested under this check, so when no child record is found
                // the response is an empty JSON object rather than an error.
                DataModels.ChildRecord m1 = BusinessLogic.ChildInfoBusiness.GetModel(currentOperator.yhid, strEtid);
                JObject jo = new JObject();
                if (m1 != null)
                {
                    jo.Add("etid", m1.etid);
                    jo.Add("xm", m1.xm);
                    jo.Add("xb", m1.xb);
                    jo.Add("csrq", m1.csrq);
                    jo.Add("hjfl", m1.hjfl);
                    jo.Add("hkdz_arrdqid", m1.hkdz_arrdqid);
                    jo.Add("jtzz_arrdqid", m1.jtzz_arrdqid);
                    jo.Add("gsdwid", m1.gsdwid);
                    jo.Add("fq_xm", m1.fq_xm);
                    jo.Add("mq_xm", m1.mq_xm);
                    jo.Add("yqgw", m1.yq_gw);
                    jo.Add("yq_hb", m1.yq_hb);
                    jo.Add("jsyy", m1.jsyy);
                    // Birth order fields are added only when they differ from the byte default
                    // sentinel, so the client sees the key missing instead of the sentinel value.
                    if (m1.yc != eroStandComm.DefaultValue.DefaultValueForByte) jo.Add("yc", m1.yc);
                    if (m1.cc != eroStandComm.DefaultValue.DefaultValueForByte) jo.Add("cc", m1.cc);
                    jo.Add("fmfs", m1.fmfs);
                    jo.Add("lxdh", m1.lxdh);

                    DataModels.HighRiskCase m2 = BusinessLogic.bSjetbjgweza.GetModel(currentOperator.yhid, strGwezaid);
                    if (m2 != null)
                    {
                        // The case record is serialized and merged in as a whole, so its property
                        // names become keys beside the child fields and need no listing here.
                        jo.Merge(JObject.Parse(JsonHelper.SerializeObject(m2)));
                    }
                    // The case id is escaped before it goes inside the quoted literal. Only a live
                    // referral (zt=0) of this case counts, and the scalar result is its sjid.
                    object objSjid = DbHelper.GetSingle("select sjid from " + DbHelper._ET + ".dbo.sj_etbj_gweza_zzd where zt=0 and gwezaid='" + EscapeSqlLiteral(strGwezaid) + "'");
                    if (objSjid != null)
                    {
                        // The sjid found by the query above is used to load the full referral
                        // model, which supplies every zc_, zr_ and zh_ field added below.
                        DataModels.InfantReferral m = BusinessLogic.bSjetbjgwezazzd.GetModel(currentOperator.yhid, objSjid.ToString());
                        if (m != null)
                        {
                            jo.Add("zcrq", m.zcrq);
                            jo.Add("zr_jgid", m.zr_jgid);
                            jo.Add("zc_gljgid", m.zc_gljgid);
                            jo.Add("zc_zz", m.zc_zz);
                            jo.Add("zc_xbs", m.zc_xbs);
                            jo.Add("zc_jws", m.zc_jws);
                            jo.Add("zc_zljg", m.zc_zljg);
                            jo.Add("zzys", m.zzys);
                            #region 转诊

                            //  是否转诊
                            if (m.zr_qr)
                            {
                                // Boolean flags go out as the display strings 是 or 否 so the form's
                                // checkbox binding can use them directly.
                                jo.Add("zr_qr", "是");  //checkbox
                            }
                            else jo.Add("zr_qr", "否");
                            #region 转诊-审核
                            // zzlx records how far the referral has got. It is zzjz once the
                            // referral is confirmed, replaced by zzzh once it is received, and
                            // stays unset when a referral row exists but zr_qr is false.
                            if (m.zr_qr)
                            {
                                jo.Add("zr_shsj", m.zr_shsj);
                                jo.Add("zr_shys", m.zr_shys);
                                jo.Add("zr_shyj", m.zr_shyj);
                                jo.Add("zr_jjyy", m.zr_jjyy);

                                jo.Add("zzlx", "zzjz");
                            }
                            #endregion 

                            #region 转诊-接收
                            if (m.zr_js)
                            {
                                // Inside this block zr_js is already true, so the inner test
                                // always takes the 是 branch.
                                if (m.zr_js)
                                {
                                    jo.Add("zr_js", "是");  //checkbox
                                }
                                else jo.Add("zr_js", "否");

                                jo.Add("zr_jsrq", m.zr_jsrq);
                                jo.Add("zr_jsys", m.zr_jsys);
                                // JObject.Add throws when the key already exists, so the earlier
                                // zzlx value is removed before the new one is added.
                                jo.Remove("zzlx");
                                jo.Add("zzlx", "zzzh");
                            }
                            #endregion 

                            #region 转诊-转回
                            // The return section is independent of the receipt section and is
                            // driven only by m.zh.
                            if (m.zh)
                            {
                                jo.Add("zh_rq", m.zh_rq);
                                jo.Add("zh_jgid", m.zh_jgid);
                                // The key was added in the outbound section above. It must be
                                // removed first because JObject.Add rejects duplicate keys.
                                jo.Remove("zc_gljgid");
                                jo.Add("zc_gljgid", m.zc_gljgid);
                                jo.Add("zh_zybah", m.zh_zybah);
                                jo.Add("zh_zzys", m.zh_zzys);
                                jo.Add("zh_zdjg", m.zh_zdjg);
                                jo.Add("zh_jcjg", m.zh_jcjg);
                                if (m.zzdja)
                                {
                                    jo.Add("zzdja", "是");  //checkbox
                                }
                                else jo.Add("zzdja", "否");
                                jo.Add("zh_zlkfjy", m.zh_zlkfjy);
                            }
                            #endregion

                            #endregion
                        }
                    }
                    else
                    {
                        // No live referral row was found, so zzlx is set to zz to show that no
                        // referral exists yet.
                        jo.Add("zzlx", "zz");
                    }

                }
                // strMsg is a shared handler field. The data is serialized and success reported
                // only while no message has already been set for this request.
                if (string.IsNullOrEmpty(strMsg))
                {
                    strCode = StatusCode._200;
                    strMsg = "数据读取成功";
                    _json.Append(JsonHelper.SerializeObject(jo));
                }
            }
            catch (Exception ex)
            {
                // Any exception drops the data and turns its message into strMsg through
                // JString.ReplaceAll; strCode keeps whatever value it already had.
                strMsg = JString.ReplaceAll(ex.Message.ToString());
            }
            // Trailing commas are trimmed from the shared buffer before it is wrapped with the
            // code and message under the data key.
            return JString.CallBackCode(strCode, strMsg, "data",
  _json.ToString().TrimEnd(new Char[] { ',' })
);
        }
        public string QueryRecords()
        {
            try
            {
                // AppCheckOperator fills strCode and strMsg through ref when browse permission on
                // sj_etbj_gweza is refused, and nothing is queried in that case.
                if (BusinessLogic.bLoginCzy.AppCheckOperator(currentOperator, "sj_etbj_gweza", "browse", ref strCode, ref strMsg))
                {
                    string column = string.Empty;
                    string tables = string.Empty;
                    // The defaults sort by newest child-record creation date, and JoinID names the
                    // key column that JGetDataSet receives for the joined query.
                    string sortOrder = "desc";
                    string sortName = "jbzl.jdrq";
                    string JoinID = "xse.etid";
                    DataSet ds = new DataSet();
                    StringBuilder sbWhere = new StringBuilder();
                    if (!string.IsNullOrEmpty(requst["page"]))
                    {
                        _pageCurrent = Convert.ToInt32(requst["page"]);
                    }
                    // The sort parameters are only looked at when pageSize is sent. Without
                    // pageSize the default sort and the current _pageSize are kept.
                    if (!string.IsNullOrEmpty(requst["pageSize"]))
                    {
                        _pageSize = Convert.ToInt32(requst["pageSize"]);
                        if (_pageSize < 1)
                        {
                            // A zero or negative page size falls back to 1500 rows, which in
                            // practice means one large page.
                            _pageSize = 1500;
                        }
                        // The sort comes from the request only when both values pass the checks
                        // below, because they are put into the SQL text rather than escaped as
                        // literals.
                        if (!string.IsNullOrEmpty(requst["sortOrder"]) && IsSafeSortOrder(requst["sortOrder"]) && IsSafeSortName(requst["sortName"]))
                        {
                            sortOrder = requst["sortOrder"];
                            sortName = requst["sortName"];
                        }

                    }
                    // A 1-based page becomes an inclusive row window, e.g. page 3 with size 20
                    // gives rows (3-1)*20+1 = 41 to 3*20 = 60. For page 0 or less, rowStart and
                    // rowEnd keep their field values.
                    if (_pageCurrent > 0)
                    {
                        rowStart = (_pageCurrent - 1) * _pageSize + 1;
                        rowEnd = _pageCurrent * _pageSize;
                    }
                    string strSort1 = string.Empty, strSort2 = string.Empty;
                    // 创建日期
                    if (!string.IsNullOrEmpty(requst["jdrq"]))
                    {
                        // Date ranges arrive as "start,end" with either part allowed to be empty.
                        // With no comma only the lower bound applies.
                        strSort1 = requst["jdrq"].Split(',').Length > 0 ? requst["jdrq"].Split(',')[0] : "";
                        strSort2 = requst["jdrq"].Split(',').Length > 1 ? requst["jdrq"].Split(',')[1] : "";
                        if (!string.IsNullOrEmpty(strSort1))
                        {
                            // Filter values are wrapped in doubled quotes ('') because the whole
                            // where string sits inside another quoted SQL literal.
                            sbWhere.Append(" and jbzl.jdrq>=''" + JString.GMTToLocal(strSort1).ToString("yyyy-MM-dd") + "''");
                        }
                        if (!string.IsNullOrEmpty(strSort2))
                        {
                            // The end date is pushed one day forward and compared with <, so
                            // records from any time on the end day are still included.
                            sbWhere.Append(" and jbzl.jdrq<''" + JString.GMTToLocal(strSort2).AddDays(1).ToString("yyyy-MM-dd") + "''");
                        }
                    }
                    #region  nl_5
                    if (!string.IsNullOrEmpty(requst["nl_5"]))
                    {
                        // Any non-empty nl_5 value turns the filter on, whatever its content.
                        sbWhere.Append(" and jbzl.nl<5 ");
                    }
                    #endregion
                    // 填写日期
                    if (!string.IsNullOrEmpty(requst["tjsd"]))
                    {
                        strSort1 = requst["tjsd"].Split(',').Length > 0 ? requst["tjsd"].Split(',')[0] : "";
                        strSort2 = requst["tjsd"].Split(',').Length > 1 ? requst["tjsd"].Split(',')[1] : "";
                        if (!string.IsNullOrEmpty(strSort1))
                        {
                            // This range works like the one above but tests the case's own jdrq
                            // rather than the child record's.
                            sbWhere.Append(" and gweza.jdrq>=''" + JString.GMTToLocal(strSort1).ToString("yyyy-MM-dd") + "''");
                        }
                        if (!string.IsNullOrEmpty(strSort2))
                        {
                            sbWhere.Append(" and gweza.jdrq<''" + JString.GMTToLocal(strSort2).AddDays(1).ToString("yyyy-MM-dd") + "''");
                        }
                    }
                    // 卡号
                    if (!string.IsNullOrEmpty(requst["kh"]))
                    {
                        // Free-text values go through EscapeNestedSqlLiteral because they sit two
                        // quoting levels deep, as the doubled quotes show.
                        sbWhere.Append(" and jbzl.kh=''" + EscapeNestedSqlLiteral(requst["kh"]) + "''");
                    }

                    #region xm
                    if (!string.IsNullOrEmpty(requst["xm"]))
                    {
                        sbWhere.Append(" and xse.xm=''" + EscapeNestedSqlLiteral(requst["xm"]) + "''");
                    }
                    #endregion

                    #region xb
                    if (!string.IsNullOrEmpty(requst["xb"]))
                    {
                        sbWhere.Append(" and xse.xb=''" + EscapeNestedSqlLiteral(requst["xb"]) + "''");
                    }
                    #endregion

                    #region mq_xm
                    if (!string.IsNullOrEmpty(requst["mq_xm"]))
                    {
                        sbWhere.Append(" and xse.mq_xm=''" + EscapeNestedSqlLiteral(requst["mq_xm"]) + "''");
                    }
                    #endregion

                    #region fq_xm
                    if (!string.IsNullOrEmpty(requst["fq_xm"]))
                    {
                        sbWhere.Append(" and xse.fq_xm=''" + EscapeNestedSqlLiteral(requst["fq_xm"]) + "''");
                    }
                    #endregion

                    #region csrq
                    if (!string.IsNullOrEmpty(requst["csrq"]))
                    {
                        strSort1 = requst["csrq"].Split(',').Length > 0 ? requst["csrq"].Split(',')[0] : "";
                        strSort2 = requst["csrq"].Split(',').Length > 1 ? requst["csrq"].Split(',')[1] : "";
                        if (!string.IsNullOrEmpty(strSort1))
                        {
                            sbWhere.Append(" and xse.csrq>=''" + JString.GMTToLocal(strSort1).ToString("yyyy-MM-dd") + "''");
                        }
                        if (!string.IsNullOrEmpty(strSort2))
                        {
                            sbWhere.Append(" and xse.csrq<''" + JString.GMTToLocal(strSort2).AddDays(1).ToString("yyyy-MM-dd") + "''");
                        }
                    }
                    #endregion

                    #region fmfs
                    if (!string.IsNullOrEmpty(requst["fmfs"]))
                    {
                        sbWhere.Append(" and xse.fmfs=''" + EscapeNestedSqlLiteral(requst["fmfs"]) + "''");
                    }
                    #endregion

                    #region hklb  
                    // The household registration filters compare xse.hkdz_dqid against 2-, 4- and
                    // 6-character prefixes of the operator's dqid. Each case calls Substring,
                    // which throws when dqid is shorter than the prefix, and the catch below turns
                    // that into strMsg.
                    strSort1 = requst["hklb"];
                    //   省外，省内市外，省内县外，市内县外，市内，市外，县内，县外
                    switch (strSort1)
                    {
                        case "省外":
                            sbWhere.Append(" and xse.hkdz_dqid not like ''" + currentOperator.dqid.Substring(0, 2) + "%''");
                            break;
                        case "省内市外":
                            // This case matches the same 2-character prefix with a different
                            // 4-character prefix.
                            sbWhere.Append(" and (xse.hkdz_dqid like ''" + currentOperator.dqid.Substring(0, 2) + "%'' and xse.hkdz_dqid not like ''" + currentOperator.dqid.Substring(0, 4) + "%'')");
                            break;
                        case "省内县外":
                            // Same 2-character prefix but a different 6-character prefix, so the
                            // record is in the wider area yet outside the operator's 6-character
                            // one.
                            sbWhere.Append(" and (xse.hkdz_dqid like ''" + currentOperator.dqid.Substring(0, 2) + "%'' and  xse.hkdz_dqid not like ''" + currentOperator.dqid.Substring(0, 6) + "%'')");
                            break;
                        case "市内县外":
                            // All three levels are tested here: 2 and 4 characters match, 6
                            // characters differ.
                            sbWhere.Append(" and (xse.hkdz_dqid like ''" + currentOperator.dqid.Substring(0, 2) + "%'' and xse.hkdz_dqid  like ''" + currentOperator.dqid.Substring(0, 4) + "%'' and xse.hkdz_dqid not  like ''" + currentOperator.dqid.Substring(0, 6) + "%'') ");
                            break;
                        case "市内":
                            sbWhere.Append(" and (xse.hkdz_dqid like ''" + currentOperator.dqid.Substring(0, 2) + "%'' and xse.hkdz_dqid  like ''" + currentOperator.dqid.Substring(0, 4) + "%'') ");
                            break;
                        case "市外":
                            sbWhere.Append(" and (xse.hkdz_dqid like ''" + currentOperator.dqid.Substring(0, 2) + "%'' and xse.hkdz_dqid not like ''" + currentOperator.dqid.Substring(0, 4) + "%'') ");
                            break;
                        case "县内":
                            // Only the 6-character prefix is checked, because a match on it also
                            // means a match on the shorter prefixes.
                            sbWhere.Append(" and xse.hkdz_dqid like ''" + currentOperator.dqid.Substring(0, 6) + "%''");
                            break;
                        case "县外":
                            // This is the same condition as the 省内县外 case above.
                            sbWhere.Append(" and (xse.hkdz_dqid like ''" + currentOperator.dqid.Substring(0, 2) + "%'' and xse.hkdz_dqid not like ''" + currentOperator.dqid.Substring(0, 6) + "%'') ");
                            break;

                        default:
                            break;
                    }

                    #endregion

                    #region jdys
                    if (!string.IsNullOrEmpty(requst["jdys"]))
                    {
                        sbWhere.Append(" and jbzl.jdys = ''" + EscapeNestedSqlLiteral(requst["jdys"]) + "''");
                    }
                    #endregion

                    #region nl--年龄
                    if (!string.IsNullOrEmpty(requst["nl"]))
                    {
                        // Age bands are exact labels, and an unknown label adds no condition. 1-3岁
                        // means 1 <= nl < 3, so age 3 is caught only by the 3岁 label.
                        switch (requst["nl"])
                        {
                            case "1岁":
                                sbWhere.Append(" and jbzl.nl=1 ");
                                break;
                            case "1-3岁":
                                sbWhere.Append(" and jbzl.nl>=1 and jbzl.nl<3 ");
                                break;
                            case "3岁":
                                sbWhere.Append(" and jbzl.nl=3");
                                break;
                            case "7岁":
                                sbWhere.Append(" and jbzl.nl=7");
                                break;
                            case "7岁以上":
                                sbWhere.Append(" and jbzl.nl>7");
                                break;

                            default:
                                break;
                        }
                    }
                    #endregion

                    // dqid is shortened by JString.ShorDqid and escaped once here, then
                    // prefix-matched with % below against the column chosen by dqlx.
                    strSort2 = EscapeNestedSqlLiteral(JString.ShorDqid(requst["dqid"]));
                    strSort1 = requst["dqlx"];
                    // This condition is added on every request, so results are always limited to
                    // live child and record rows that belong to the operator's yhid.
                    sbWhere.Append(" and  xse.zt=0 and jbzl.zt=0  and xse.yhid=''" + currentOperator.yhid + "'' ");
                    #region 所在地区
                    if (!string.IsNullOrEmpty(requst["dwid"]))
                    {
                        sbWhere.Append(" and dwdm.dwid=''" + EscapeNestedSqlLiteral(requst["dwid"]) + "''");
                    }
                    // dqlx chooses which area column the prefix applies to. or accepts a match on
                    // any of unit, home or registration area, and requires all three.
                    switch (strSort1)
                    {
                        case "hkdz":
                            sbWhere.Append(" and xse.hkdz_dqid like ''" + strSort2 + "%''");
                            break;
                        case "jtzz":
                            sbWhere.Append(" and xse.jtzz_dqid like ''" + strSort2 + "%''");
                            break;
                        case "gsd":
                            sbWhere.Append(" and xse.gsd_dqid like ''" + strSort2 + "%''");
                            break;
                        case "mq_hkdz":
                            // The mother's registration area is kept in a separate table, so it is
                            // matched through an etid subquery over that table's live rows.
                            sbWhere.Append(" and xse.etid in (select etid from " + DbHelper._ET + ".dbo.sj_et_xse_jbqk where zt=0 and mq_hkdz_dqid like ''" + strSort2 + "%'')");
                            break;
                        case "or":
                            sbWhere.Append(" and (dwdm.dqid like ''" + strSort2 + "%'' or xse.jtzz_dqid like ''" + strSort2 + "%'' or xse.hkdz_dqid like ''" + strSort2 + "%'')");
                            break;
                        case "and":
                            sbWhere.Append(" and (dwdm.dqid like ''" + strSort2 + "%'' and xse.jtzz_dqid like ''" + strSort2 + "%'' and xse.hkdz_dqid like ''" + strSort2 + "%'')");
                            break;
                        default:
                            break;
                    }
                    #endregion
                    if (!string.IsNullOrEmpty(requst["gwlb"]))
                    {
                        sbWhere.Append(" and gweza.gwlb= ''" + EscapeNestedSqlLiteral(requst["gwlb"]) + "'' ");
                    }
                    // 不限 means no restriction, as with ja and zz below.
                    if (!string.IsNullOrEmpty(requst["zhg"]) && requst["zhg"] != "不限")
                    {
                        sbWhere.Append(" and gweza.zhg=''" + EscapeNestedSqlLiteral(requst["zhg"]) + "''");
                    }
                    if (!string.IsNullOrEmpty(requst["ja"]) && requst["ja"] != "不限")
                    {
                        // Values other than 已结案 and 未结案 add nothing. Also, the gweza join below
                        // already keeps only ja=0, so 已结案 matches no rows.
                        if (requst["ja"] == "已结案") sbWhere.Append(" and gweza.ja=1");
                        else if (requst["ja"] == "未结案") sbWhere.Append(" and gweza.ja=0");
                    }
                    // These conditions rely on the left join to zzd. A null zzd.sjid means the
                    // case has no live referral row.
                    if (!string.IsNullOrEmpty(requst["zz"]))
                    {
                        if (requst["zz"] != "不限")
                        {
                            if (requst["zz"] == "未转诊")
                            {
                                sbWhere.Append(" and zzd.sjid is null ");

                            }
                            else if (requst["zz"] == "转诊(所有)")
                            {
                                sbWhere.Append(" and zzd.sjid is not  null ");
                            }
                            else if (requst["zz"] == "转诊(未转回)")
                            {
                                sbWhere.Append(" and zzd.zr_js=1 and zh=0");
                            }
                            else if (requst["zz"] == "转诊(已转回)")
                            {
                                sbWhere.Append(" and zzd.zr_js=1 and zh=1");
                            }
                        }
                    }
                    if (!string.IsNullOrEmpty(requst["bdwjd"]))
                    {
                        // The value of bdwjd does not matter. Any non-empty value limits results
                        // to records whose jdyyid is the operator's own unit.
                        sbWhere.Append(" and jbzl.jdyyid=''" + currentOperator.dwid + "'' ");
                    }

                    if (!string.IsNullOrEmpty(requst["tzgl"]))
                    {
                        // Keeps only cases that have at least one live row in sj_etbj_gwetz.
                        sbWhere.Append(" and  ( select  count(*) from   " + DbHelper._ET + ".dbo.sj_etbj_gwetz where gwezaid=gweza.gwezaid  and zt=0  )>0");
                    }
                    if (!string.IsNullOrEmpty(requst["dqgljb"]))
                    {
                        // The level labels map to the stored codes 乡级=5, 县级=4, 市级=3, and any other
                        // value adds nothing.
                        if (requst["dqgljb"] == "乡级") sbWhere.Append(" and gweza.dqgljb=5 ");
                        if (requst["dqgljb"] == "县级") sbWhere.Append(" and gweza.dqgljb=4 ");
                        if (requst["dqgljb"] == "市级") sbWhere.Append(" and gweza.dqgljb=3 ");
                    }
                    if (!string.IsNullOrEmpty(requst["gwys"]))
                    {

                        // Matches when any live factor of the case contains the text.
                        sbWhere.Append(" and exists ( select  gwys from   " + DbHelper._ET + ".dbo.sj_etbj_gweza_gwys where gwezaid=gweza.gwezaid  and zt=0  and gwys like ''%" + EscapeNestedSqlLiteral(requst["gwys"]) + "%'' ) ");

                    }
                    if (!string.IsNullOrEmpty(requst["daly_sm"])) sbWhere.Append(" and gweza.ly=''" + EscapeNestedSqlLiteral(requst["daly_sm"]) + "'' ");
                    if (!string.IsNullOrEmpty(requst["zyet"]))
                    {
                        // Both zyet and yeyid must be present. The kindergarten id is read from
                        // the newest-first exam row that the case's dybid points to, and only for
                        // cases whose source is 在园体检.
                        if (!string.IsNullOrEmpty(requst["yeyid"]))
                        {
                            sbWhere.Append(" and  (select top 1 yeyid from " + DbHelper._ET + ".dbo.sj_jtet_kb_ettj where sjid=gweza.dybid and gweza.ly=''在园体检'' and zt=0 )  like  ''%" + EscapeNestedSqlLiteral(requst["yeyid"]) + "%''");
                        }
                    }
                    if (!string.IsNullOrEmpty(requst["xxb"]))
                    {
                        sbWhere.Append(" and gweza.xxb=1 ");
                    }

                    if (!string.IsNullOrEmpty(requst["ladwid"]))
                    {
                        sbWhere.Append(" and ( gweza.jddwid = ''" + EscapeNestedSqlLiteral(requst["ladwid"]) + "'')");
                    }
                    if (!string.IsNullOrEmpty(requst["jddwid"]))
                    {
                        // This opens a bracketed OR group. The optional gsdwid and dqgljgid
                        // alternatives join it, and the bracket is closed after them whatever was
                        // added.
                        sbWhere.Append(" and ( jbzl.jdyyid = ''" + EscapeNestedSqlLiteral(requst["jddwid"]) + "''");
                        if (!string.IsNullOrEmpty(requst["gsdwid"]))
                        {
                            sbWhere.Append(" or  xse.gsdwid = ''" + EscapeNestedSqlLiteral(requst["gsdwid"]) + "''");
                        }
                        if (!string.IsNullOrEmpty(requst["dqgljgid"]))
                        {
                            sbWhere.Append(" or  gweza.dqgljgid = ''" + EscapeNestedSqlLiteral(requst["dqgljgid"]) + "''");
                        }
                        sbWhere.Append(")");
                    }
                    if (!string.IsNullOrEmpty(requst["gsd_dqid"]))
                    {
                        // The same bracket pattern as above, where any of the three area ids given
                        // can match.
                        sbWhere.Append(" and ( xse.gsd_dqid = ''" + EscapeNestedSqlLiteral(requst["gsd_dqid"]) + "''");
                        if (!string.IsNullOrEmpty(requst["hkdz_dqid"]))
                        {
                            sbWhere.Append(" or  xse.hkdz_dqid = ''" + EscapeNestedSqlLiteral(requst["hkdz_dqid"]) + "''");
                        }
                        if (!string.IsNullOrEmpty(requst["jtzz_dqid"]))
                        {
                            sbWhere.Append(" or  jbzl.jtzz_dqid = ''" + EscapeNestedSqlLiteral(requst["jtzz_dqid"]) + "''");
                        }
                        sbWhere.Append(")");
                    }
                    // Only open, live cases come through, because gweza.zt=0 and gweza.ja=0 are
                    // join conditions. Referral and follow-up data are left joins, so cases
                    // without them still appear with nulls. A child whose record unit has no live
                    // row in dwdm is dropped.
                    tables = " " + DbHelper._ET + ".dbo.sj_et_xse xse " +
     " inner join " + DbHelper._ET + ".dbo.sj_etbj_jbzl jbzl on jbzl.etid=xse.etid " +
     " inner join " + DbHelper._ET + ".dbo.sj_etbj_gweza gweza on xse.etid=gweza.etid and gweza.zt=0 and gweza.ja=0  " +
     " left join " + DbHelper._ET + ".dbo.sj_etbj_gweza_zzd zzd on zzd.gwezaid = gweza.gwezaid and zzd.zt=0 " +
     " left join " +
     "  (select row_number() over (PARTITION by gwezaid order by yyrq desc) as rowid,gwezaid,yyrq,rq,sfdwmc from  " + DbHelper._ET + ".dbo.sj_etbj_gweza_sfjl where zt=0) as sfjl " +
     "  on sfjl.gwezaid=gweza.gwezaid  and  sfjl.rowid=1 and sfjl.yyrq is not null " +
     " inner join " + DbHelper._DM + ".dbo.dm_xtgl_dwdm dwdm on jbzl.dwid = dwdm.dwid and dwdm.zt=0   ";
                    // Risk factors are joined into one ";"-separated string through FOR XML PATH
                    // with the <gwys> wrapper text removed. ja is shown as 否 or 是, and dates are
                    // formatted with style 23.
                    column = "gweza.gwezaid,xse.etid,xse.xm,xse.xb,xse.lxdh,xse.hjfl,xse.yc,xse.cc,gweza.wyfs, xse.fmfs,xse.jsyy,   xse.tz as cstz,convert(varchar,xse.csrq,23) as csrq,xse.fq_xm,xse.lxdh_fq ,xse.mq_xm, xse.lxdh_mq, jbzl.sznl as sznl,sfjl.rq as sfrq, sfjl.sfdwmc,   isnull(xse.hkdz_dqfhmc,'''')+isnull(xse.hkdz_mx,'''') as hkdz, isnull(xse.jtzz_dqfhmc,'''')+isnull(xse.jtzz_mx,'''') as jtzz, ( select replace(gwys,''<gwys>'','''')+'';''  from   " + DbHelper._ET + ".dbo.sj_etbj_gweza_gwys where gwezaid=gweza.gwezaid  and zt=0 FOR XML PATH('''')) as gwys ,"
     + " gweza.clcs,gweza.zhg,case when gweza.ja=''0'' then ''否'' else ''是''  end as ja, convert(varchar,gweza.jarq,23) as jarq,gweza.glys,gweza.bz,jbzl.kh,gweza.jddwmc as ladwmc,gweza.jdys as lays,gweza.jdrq as larq,gweza.nl as lanl,gweza.dqgljb,gweza.dqgljgmc,gweza.ly";
                    // JGetDataSet receives the join text, columns, the row window worked out
                    // above, the sort and the filter, and returns the requested page.
                    ds = JImportData.JGetDataSet(JoinID, tables, column, rowStart, rowEnd, sortName, sortOrder, sbWhere.ToString());
                    ds.Dispose();
                    // The data set is turned into grid JSON and added to the shared buffer that
                    // CallBackCode wraps.
                    _json.Append(JString.DataSetToDataGrid(ds));
                    strCode = StatusCode._200;
                    strMsg = "数据获取成功";
                }
            }
            catch (Exception ex)
            {
                // Any failure, including a Convert.ToInt32 error on page or pageSize or a
                // Substring error on a short dqid, ends up as the message with no data.
                strMsg = JString.ReplaceAll(ex.Message.ToString());
            }
            return JString.CallBackCode(strCode, strMsg, "data",
                                _json.ToString().TrimEnd(new Char[] { ',' })
    );

        }

        /// <summary>
        /// Applies EscapeSqlLiteral twice, once for each level of quoting implied by the doubled
        /// quotes that wrap these values.
        /// </summary>
        private static string EscapeNestedSqlLiteral(string value)
        {
            return EscapeSqlLiteral(EscapeSqlLiteral(value));
        }

        /// <summary>
        /// Only asc or desc in any letter case passes, so sortOrder can go into the SQL text
        /// directly.
        /// </summary>
        private static bool IsSafeSortOrder(string value)
        {
            return string.Equals(value, "asc", StringComparison.OrdinalIgnoreCase)
                || string.Equals(value, "desc", StringComparison.OrdinalIgnoreCase);
        }

        /// <summary>
        /// Letters, digits, underscore and dot are allowed, so jbzl.jdrq passes but any value with
        /// a space or quote fails. A null or empty value also counts as acceptable.
        /// </summary>
        private static bool IsSafeSortName(string value)
        {
            return string.IsNullOrEmpty(value) || Regex.IsMatch(value, @"^[A-Za-z0-9_.]+$");
        }
    }  
}
