/*
 * Serves one part of the collective-children module: an enrollment ledger query with paging and
 * filters, a lookup list for a dropdown, reading the physical-exam form, and soft-deleting an exam
 * record. Each public method reads its inputs from the request collection `requst` and uses the
 * operator in `currentOperator`. Results go into the shared `strCode`, `strMsg` and `_json`
 * fields, and `JString.CallBackCode` wraps those into the reply string. Filter values are spliced
 * into SQL text, so the quote escaping in `EscapeNestedSql` and in the inline `Replace` calls has
 * to stay matched to how each string is quoted.
 */
using JDBGeneral;
using System;
using DataModels;
using BusinessLogic;
using JGeneral;
using System.Collections;
using System.Text;
using System.Text.RegularExpressions;
using System.Web;
using System.Data;
using eroStandComm;
using Newtonsoft.Json.Linq;
using Newtonsoft.Json;

namespace AppEtbj
{
    public partial class sj_etbj_jtet
    {
        #region 100-集体儿童学籍
        /// <summary>
        /// 学籍台账查询
        /// </summary>
        /// <returns></returns>
        public string QueryStudentRecords()
        {
            try
            {
                // Work runs only when the operator holds browse rights on `sj_jtet_xj`. If the
                // check fails, nothing here sets a message, so the reply carries whatever
                // `strCode` and `strMsg` the check wrote back by ref.
                if (bLoginCzy.AppCheckOperator(currentOperator, "sj_jtet_xj", "browse", ref strCode, ref strMsg))
                {
                    string selectLield = string.Empty;
                    string tableName = string.Empty;
                    // Despite its name, `where` holds the sort direction and is passed to
                    // `JGetDataSet` in that role. It starts as "desc" and is replaced only by an
                    // "asc" or "desc" value from the request, in any letter case.
                    string where = "desc";
                    string sort = "xj.rysj";
                    string pk = "xj.xjid";
                    DataSet dt = new DataSet();

                    //获取分页参数
                    if (!string.IsNullOrEmpty(requst["page"]))
                    {
                        // A non-numeric `page` makes `Convert.ToInt32` throw. The catch block
                        // below then returns the exception message instead of data.
                        _pageCurrent = Convert.ToInt32(requst["page"]);
                    }

                    //排序
                    if (!string.IsNullOrEmpty(requst["pageSize"]))
                    {
                        _pageSize = Convert.ToInt32(requst["pageSize"]);
                        if (_pageSize < 1)
                        {
                            // A `pageSize` of zero or less is replaced by 1500, so a bad value
                            // still gives one large page instead of an empty one.
                            _pageSize = 1500;
                        }
                        // The sort parameters are read only inside the `pageSize` branch. A
                        // request that sends `sortOrder` without `pageSize` keeps the default sort
                        // of `xj.rysj` descending.
                        if (!string.IsNullOrEmpty(requst["sortOrder"]))
                        {
                            string sortOrder = requst["sortOrder"];
                            string sortName = requst["sortName"];
                            if (string.Equals(sortOrder, "asc", StringComparison.OrdinalIgnoreCase) || string.Equals(sortOrder, "desc", StringComparison.OrdinalIgnoreCase))
                                where = sortOrder;
                            // The column name is used only if it contains just letters, digits,
                            // underscores and dots. Anything else, such as a space or a quote,
                            // leaves `sort` at its default.
                            if (sortName != null && Regex.IsMatch(sortName, @"^[A-Za-z0-9_.]+$"))
                                sort = sortName;
                        }
                    }

                    //设置分页参数
                    if (_pageCurrent > 0)
                    {
                        // Row numbers start at 1 and both ends are inclusive. For example, page 3
                        // with a page size of 20 gives `rowStart` = (3-1)*20+1 = 41 and `rowEnd` =
                        // 3*20 = 60. When `_pageCurrent` is not above 0, `rowStart` and `rowEnd`
                        // keep their earlier values.
                        rowStart = (_pageCurrent - 1) * _pageSize + 1;
                        rowEnd = _pageCurrent * _pageSize;
                    }

                    // Each filter adds an " and …" clause only when its request field is
                    // non-empty. An empty request therefore gives an empty condition, and every
                    // row that passes the join filters is returned.
                    StringBuilder strCondition = new StringBuilder("");

                    if (!string.IsNullOrEmpty(requst["nf"]))
                    {
                        // Values are wrapped in doubled quotes, and request values pass through
                        // `EscapeNestedSql`, because the condition is written as text to be
                        // embedded in another quoted SQL string. The quoting here and the escaping
                        // in `EscapeNestedSql` must change together.
                        strCondition.Append(" and xj.nf = ''" + EscapeNestedSql(requst["nf"]) + "''");
                    }
                    if (!string.IsNullOrEmpty(requst["jj"]))
                    {
                        strCondition.Append(" and xj.jj = ''" + EscapeNestedSql(requst["jj"]) + "''");
                    }
                    if (!string.IsNullOrEmpty(requst["bxhj"]))
                    {
                        // "是" keeps children whose `hkdz_dqid` starts with the first six
                        // characters of the operator's `dqid`, and "否" keeps those whose
                        // `hkdz_dqid` does not. Any other value adds no clause. If the operator's
                        // `dqid` is shorter than six characters, `Substring` throws and the catch
                        // returns that message.
                        if (requst["bxhj"] == "是")
                            strCondition.Append(" and xse.hkdz_dqid like ''" + currentOperator.dqid.Substring(0, 6) + "%''");
                        else if (requst["bxhj"] == "否")
                        {
                            strCondition.Append(" and xse.hkdz_dqid not like ''" + currentOperator.dqid.Substring(0, 6) + "%''");
                        }
                    }
                    if (!string.IsNullOrEmpty(requst["rylx"]))
                    {
                        strCondition.Append(" and xj.rylx = ''" + EscapeNestedSql(requst["rylx"]) + "''");
                    }
                    if (!string.IsNullOrEmpty(requst["nl1"]))
                    {
                        // The age bounds are quoted, so the database compares them to `jbzl.nl`
                        // using its own type rules. `nl1` and `nl2` can be given on their own or
                        // together.
                        strCondition.Append(" and jbzl.nl>=''" + EscapeNestedSql(requst["nl1"]) + "'' ");
                    }
                    if (!string.IsNullOrEmpty(requst["nl2"]))
                    {
                        strCondition.Append(" and jbzl.nl<=''" + EscapeNestedSql(requst["nl2"]) + "'' ");
                    }
                    if (!string.IsNullOrEmpty(requst["xm"]))
                    {
                        strCondition.Append(" and xse.xm = ''" + EscapeNestedSql(requst["xm"]) + "''");
                    }
                    if (!string.IsNullOrEmpty(requst["xb"]))
                    {
                        strCondition.Append(" and xse.xb = ''" + EscapeNestedSql(requst["xb"]) + "''");
                    }
                    if (!string.IsNullOrEmpty(requst["yeyid"]))
                    {
                        strCondition.Append(" and yey.yeyid = ''" + EscapeNestedSql(requst["yeyid"]) + "''");
                    }
                    if (!string.IsNullOrEmpty(requst["bjmc"]))
                    {
                        strCondition.Append(" and bj.mc = ''" + EscapeNestedSql(requst["bjmc"]) + "''");
                    }
                    if (!string.IsNullOrEmpty(requst["bjbh"]))
                    {
                        strCondition.Append(" and bj.bh = ''" + EscapeNestedSql(requst["bjbh"]) + "''");
                    }
                    if (!string.IsNullOrEmpty(requst["fq_xm"]))
                    {
                        strCondition.Append(" and xse.fq_xm = ''" + EscapeNestedSql(requst["fq_xm"]) + "''");
                    }
                    if (!string.IsNullOrEmpty(requst["mq_xm"]))
                    {
                        strCondition.Append(" and xse.mq_xm = ''" + EscapeNestedSql(requst["mq_xm"]) + "''");
                    }
                    if (!string.IsNullOrEmpty(requst["yey_arrdqid"]))
                    {
                        // `yey_arrdqid` is first turned into a region id by
                        // `RegionBusiness.GetDqid`. The trailing % makes this a prefix match, so
                        // kindergartens in any sub-region of that id are included.
                        string Yeydqid = RegionBusiness.GetDqid(requst["yey_arrdqid"]);
                        strCondition.Append(" and yey.gsd_dqid like ''" + EscapeNestedSql(Yeydqid) + "%''");
                    }
                    if (!string.IsNullOrEmpty(requst["zcyy"]))
                    {
                        strCondition.Append(" and xj.zcyy = ''" + EscapeNestedSql(requst["zcyy"]) + "''");
                    }
                    if (!string.IsNullOrEmpty(requst["kh"]))
                    {
                        strCondition.Append(" and jbzl.kh = ''" + EscapeNestedSql(requst["kh"]) + "''");
                    }

                    if (!string.IsNullOrEmpty(requst["zcsj"]))
                    {
                        // `zcsj` is read as "start,end", and either part may be empty. Each part
                        // goes through `JString.GMTToLocal` and is cut to a date. The end bound is
                        // moved one day later and compared with <, so records anywhere on the end
                        // day are kept.
                        string start_time = requst["zcsj"].Split(',').Length > 0 ? requst["zcsj"].Split(',')[0] : "";
                        string end_time = requst["zcsj"].Split(',').Length > 1 ? requst["zcsj"].Split(',')[1] : "";
                        if (!string.IsNullOrEmpty(start_time))
                            strCondition.Append(" and xj.zcsj>=''" + JString.GMTToLocal(start_time).ToString("yyyy-MM-dd") + "''");
                        if (!string.IsNullOrEmpty(end_time))
                            strCondition.Append(" and xj.zcsj<''" + JString.GMTToLocal(end_time).AddDays(1).ToString("yyyy-MM-dd") + "''");
                    }
                    if (!string.IsNullOrEmpty(requst["gsd_arrdqid"]))
                    {
                        string Etdqid = RegionBusiness.GetDqid(requst["gsd_arrdqid"]);
                        // The region prefix opens a parenthesised OR group. The registered-address
                        // region and `gsdwid` join it as alternatives only when `gsd_arrdqid` is
                        // given, and on their own they add no filter. The closing parenthesis must
                        // always be appended, or the condition is left unbalanced.
                        strCondition.Append(" and ( xse.gsd_dqid  like  ''" + EscapeNestedSql(Etdqid) + "%''");
                        if (!string.IsNullOrEmpty(requst["hkdz_arrdqid"]))
                        {
                            string hkdzdqid = RegionBusiness.GetDqid(requst["hkdz_arrdqid"]);
                            strCondition.Append(" or  xse.hkdz_dqid like ''" + EscapeNestedSql(hkdzdqid) + "%''");
                        }
                        if (!string.IsNullOrEmpty(requst["gsdwid"]))
                        {
                            strCondition.Append(" or  xse.gsdwid = ''" + EscapeNestedSql(requst["gsdwid"]) + "''");
                        }
                        strCondition.Append(" )");
                    }


                    // Returns every ledger column plus card number, age, kindergarten, class and
                    // birth and ID fields. `bj.mc` is aliased to `bjmc` so it does not clash with
                    // `yey.mc`.
                    selectLield = "xj.*,jbzl.kh,jbzl.sznl,yey.mc,bj.bm,bj.lb,bj.mc as bjmc,xse.csrq,xse.sfz_hm,yey.yeyid  ";
                    // The inner joins keep only rows whose status `zt` is 0 in all five tables,
                    // and only basic-info rows with `jd=1`. A child missing from any of these
                    // tables is left out of the ledger.
                    tableName = DbHelper._ET + ".dbo.sj_et_xse xse " +
                                         " inner join " + DbHelper._ET + ".dbo.sj_etbj_jbzl jbzl on jbzl.etid=xse.etid and jbzl.zt=0 and xse.zt=0 and jbzl.jd=1 " +
                                         " inner join " + DbHelper._ET + ".dbo.sj_jtet_xj xj on xj.etid=xse.etid and xj.zt=0 " +
                                         " inner join " + DbHelper._ET + ".dbo.sj_jtet_bj bj on bj.bjid=xj.bjid and bj.zt=0 " +
                                         " inner join " + DbHelper._ET + ".dbo.sj_jtet_yey yey on yey.yeyid=bj.yeyid and yey.zt=0 ";
                    // `pk`, `sort`, `where` (the direction) and the row range are passed to the
                    // shared paging helper. The filter clauses go in as the last argument.
                    dt = JImportData.JGetDataSet(pk, tableName, selectLield, rowStart, rowEnd, sort, where, strCondition.ToString());
                    dt.Dispose();

                    // The result is appended to `_json` as grid data, and only then are the
                    // success code and message set.
                    _json.Append(JString.DataSetToDataGrid(dt));
                    strCode = StatusCode._200;
                    strMsg = "数据获取成功";
                }
            }
            catch (Exception ex)
            {
                // On any exception, the message is passed through `JString.ReplaceAll` and
                // returned in `strMsg`, while `strCode` keeps the value it already had.
                strMsg = JString.ReplaceAll(ex.Message.ToString());
            }
            // Trailing commas are trimmed from `_json` before it is placed under the "data" key of
            // the reply.
            return JString.CallBackCode(strCode, strMsg, "data", _json.ToString().TrimEnd(','));
        }

        /// <summary>
        /// 转义嵌套在动态SQL字符串中的值
        /// </summary>
        private static string EscapeNestedSql(string value)
        {
            // Each single quote becomes four, matching the two levels of quoting used in the
            // condition text. For example, "a'b" becomes "a''''b". A null value is passed back
            // unchanged.
            return value == null ? value : value.Replace("'", "''''");
        }
        #endregion

        #region 109-公共下拉框
        public string zxxxList()
        {
            try
            {
                DataSet ds1 = new DataSet();
                // Builds value/text pairs from the `dm_zxxx` code table, keeping only rows whose
                // `zt` is 0. No permission check is done first.
                ds1 = DbHelper.Query("select zxxxid as value,mc as text from " + DbHelper._ET + ".dbo.dm_zxxx where zt=0");
                ds1.Dispose();
                _json.Append(JString.DataTableToDataGrid(ds1.Tables[0]));
                strCode = StatusCode._200;
                strMsg = "数据获取成功！";
            }
            catch (Exception ex)
            {
                strMsg = JString.ReplaceAll(ex.Message);
            }
            return JString.CallBackCode(strCode, strMsg, "data", _json.ToString().TrimEnd(','));
        }
        #endregion

        #region 110-体检数据
        /// <summary>
        /// 体检数据读取
        /// </summary>
        /// <returns></returns>
        public string tjsjRead()
        {
            try
            {
                string lb = requst["lb"];
                string etid = requst["etid"];
                string sjid = requst["sjid"];

                JObject dataJson = new JObject();
                // The child must be found for `etid` before anything is filled in. If no child is
                // found, `dataJson` stays empty and the reply's data is an empty object.
                ChildRecord etxxmodel = ChildInfoBusiness.GetModel(currentOperator.yhid, etid);
                if (etxxmodel != null)
                {
                    // The exam record is fetched by `sjid` alone. A found record fills the form
                    // from saved data; otherwise the else branch builds default values for a new
                    // exam.
                    sj_jtet_kb_ettj tjmodel = ChildExamService.GetModel(currentOperator.yhid, sjid);
                    if (tjmodel != null)
                    {
                        // The model is round-tripped through JSON so that single properties can be
                        // removed and re-added.
                        dataJson = JObject.Parse(JsonHelper.SerializeObject(tjmodel));
                        // `scrq` is left out of the reply.
                        dataJson.Remove("scrq");

                        //左眼视力
                        dataJson.Remove("wg_yan_sl_zuo");
                        // Numeric fields that still hold the library's "no value" sentinel are
                        // sent as an empty string, so the form shows a blank instead of the
                        // sentinel. The old property is removed first because `JObject.Add` throws
                        // when the name already exists.
                        if (tjmodel.wg_yan_sl_zuo != DefaultValue.DefaultValueForDecimal) dataJson.Add("wg_yan_sl_zuo", (decimal)tjmodel.wg_yan_sl_zuo); else dataJson.Add("wg_yan_sl_zuo", "");
                        //右眼视力
                        dataJson.Remove("wg_yan_sl_you");
                        if (tjmodel.wg_yan_sl_you != DefaultValue.DefaultValueForDecimal) dataJson.Add("wg_yan_sl_you", (decimal)tjmodel.wg_yan_sl_you); else dataJson.Add("wg_yan_sl_you", "");
                        dataJson.Remove("wg_kq_ys");
                        // The byte and int fields below follow the same pattern, each checked
                        // against the sentinel for its own type.
                        if (tjmodel.wg_kq_ys != DefaultValue.DefaultValueForByte) dataJson.Add("wg_kq_ys", (byte)tjmodel.wg_kq_ys); else dataJson.Add("wg_kq_ys", "");
                        dataJson.Remove("qc");
                        if (tjmodel.qc != DefaultValue.DefaultValueForByte) dataJson.Add("qc", (byte)tjmodel.qc); else dataJson.Add("qc", "");
                        dataJson.Remove("xss");
                        if (tjmodel.xss != DefaultValue.DefaultValueForInt) dataJson.Add("xss", (int)tjmodel.xss); else dataJson.Add("xss", "");
                        dataJson.Remove("fzjc_xcg_hxbjs");
                        if (tjmodel.fzjc_xcg_hxbjs != DefaultValue.DefaultValueForDecimal) dataJson.Add("fzjc_xcg_hxbjs", (decimal)tjmodel.fzjc_xcg_hxbjs); else dataJson.Add("fzjc_xcg_hxbjs", "");
                        dataJson.Remove("fzjc_xcg_hxbyj");
                        if (tjmodel.fzjc_xcg_hxbyj != DefaultValue.DefaultValueForDecimal) dataJson.Add("fzjc_xcg_hxbyj", (decimal)tjmodel.fzjc_xcg_hxbyj); else dataJson.Add("fzjc_xcg_hxbyj", "");
                        dataJson.Remove("fzjc_basajszym");
                        if (tjmodel.fzjc_basajszym != DefaultValue.DefaultValueForDecimal) dataJson.Add("fzjc_basajszym", (decimal)tjmodel.fzjc_basajszym); else dataJson.Add("fzjc_basajszym", "");
                        dataJson.Remove("xqcdz");
                        if (tjmodel.xqcdz != DefaultValue.DefaultValueForDecimal) dataJson.Add("xqcdz", (decimal)tjmodel.xqcdz); else dataJson.Add("xqcdz", "");
                        //血清铜
                        dataJson.Remove("tong");
                        if (tjmodel.tong != DefaultValue.DefaultValueForDecimal) dataJson.Add("tong", (decimal)tjmodel.tong); else dataJson.Add("tong", "");
                        //血清锌

                        dataJson.Remove("xing");
                        if (tjmodel.xing != DefaultValue.DefaultValueForDecimal) dataJson.Add("xing", (decimal)tjmodel.xing); else dataJson.Add("xing", "");
                        //血清钙
                        dataJson.Remove("gai");
                        if (tjmodel.gai != DefaultValue.DefaultValueForDecimal) dataJson.Add("gai", (decimal)tjmodel.gai); else dataJson.Add("gai", "");
                        //镁
                        dataJson.Remove("mei");
                        if (tjmodel.mei != DefaultValue.DefaultValueForDecimal) dataJson.Add("mei", (decimal)tjmodel.mei); else dataJson.Add("mei", "");
                        //铁
                        dataJson.Remove("tie");
                        if (tjmodel.tie != DefaultValue.DefaultValueForDecimal) dataJson.Add("tie", (decimal)tjmodel.tie); else dataJson.Add("tie", "");
                        dataJson.Remove("hwhd");
                        if (tjmodel.hwhd != DefaultValue.DefaultValueForDecimal) dataJson.Add("hwhd", (decimal)tjmodel.hwhd); else dataJson.Add("hwhd", "");
                        dataJson.Remove("hb_fy_cs");
                        if (tjmodel.hb_fy_cs != DefaultValue.DefaultValueForByte) dataJson.Add("hb_fy_cs", (byte)tjmodel.hb_fy_cs); else dataJson.Add("hb_fy_cs", "");
                        dataJson.Remove("hb_fx_cs");
                        if (tjmodel.hb_fx_cs != DefaultValue.DefaultValueForByte) dataJson.Add("hb_fx_cs", (byte)tjmodel.hb_fx_cs); else dataJson.Add("hb_fx_cs", "");
                        dataJson.Remove("hb_ws_cs");
                        if (tjmodel.hb_ws_cs != DefaultValue.DefaultValueForByte) dataJson.Add("hb_ws_cs", (byte)tjmodel.hb_ws_cs); else dataJson.Add("hb_ws_cs", "");

                        // The screening table name depends on the exam type: "入园体检" uses
                        // `sj_jtet_ryjc`, and every other value, including null, uses
                        // `sj_jtet_zyjc`.
                        string dyb = (lb == "入园体检" ? "sj_jtet_ryjc" : "sj_jtet_zyjc");

                        // Finds a screening row linked to this exam and child. `sjid` and `etid`
                        // have their quotes doubled, and a null value becomes an empty string.
                        // `top 1` has no ORDER BY, so if several rows match, any one of them may
                        // be returned.
                        Object scidobj = DbHelper.GetSingle("select top 1 scid from " + DbHelper._ET + ".dbo.sj_et_slsc where zt=0 and dyb='" + dyb + "' and dybid='" + (sjid ?? string.Empty).Replace("'", "''") + "' and etid='" + (etid ?? string.Empty).Replace("'", "''") + "' ");
                        if (scidobj != null)
                        {
                            ScreeningRecord scmodel = HearingScreeningService.GetModel(currentOperator.yhid, scidobj.ToString());
                            if (scmodel != null)
                            {
                                // `slscdata` holds the screening record as a JSON string rather
                                // than a nested object. The screening fields below are also copied
                                // to the top level, with the same sentinel-to-blank rule as the
                                // exam fields.
                                dataJson.Add("slscdata", JsonHelper.SerializeObject(scmodel));
                                dataJson.Remove("qgsc_se_z");
                                if (scmodel.qgsc_se_z != DefaultValue.DefaultValueForDecimal) dataJson.Add("qgsc_se_z", (decimal)scmodel.qgsc_se_z); else dataJson.Add("qgsc_se_z", "");
                                dataJson.Remove("qgsc_se_y");
                                if (scmodel.qgsc_se_y != DefaultValue.DefaultValueForDecimal) dataJson.Add("qgsc_se_y", (decimal)scmodel.qgsc_se_y); else dataJson.Add("qgsc_se_y", "");
                                dataJson.Remove("qgsc_zs");
                                if (scmodel.qgsc_zs != DefaultValue.DefaultValueForDecimal) dataJson.Add("qgsc_zs", (decimal)scmodel.qgsc_zs); else dataJson.Add("qgsc_zs", "");
                                dataJson.Remove("qgsc_ys");
                                if (scmodel.qgsc_ys != DefaultValue.DefaultValueForDecimal) dataJson.Add("qgsc_ys", (decimal)scmodel.qgsc_ys); else dataJson.Add("qgsc_ys", "");
                                dataJson.Remove("qgsc_zc");
                                if (scmodel.qgsc_zc != DefaultValue.DefaultValueForDecimal) dataJson.Add("qgsc_zc", (decimal)scmodel.qgsc_zc); else dataJson.Add("qgsc_zc", "");
                                dataJson.Remove("qgsc_yc");
                                if (scmodel.qgsc_yc != DefaultValue.DefaultValueForDecimal) dataJson.Add("qgsc_yc", (decimal)scmodel.qgsc_yc); else dataJson.Add("qgsc_yc", "");
                                dataJson.Remove("qgsc_za");
                                if (scmodel.qgsc_za != DefaultValue.DefaultValueForDecimal) dataJson.Add("qgsc_za", (decimal)scmodel.qgsc_za); else dataJson.Add("qgsc_za", "");
                                dataJson.Remove("qgsc_ya");
                                if (scmodel.qgsc_ya != DefaultValue.DefaultValueForDecimal) dataJson.Add("qgsc_ya", (decimal)scmodel.qgsc_ya); else dataJson.Add("qgsc_ya", "");
                            }
                        }
                        else
                        {
                            // When no screening row exists, `slscdata` is the string "{}". If a
                            // row id is found but its model is not, no `slscdata` key is added.
                            dataJson.Add("slscdata", "{}");
                        }
                    }
                    else
                    {
                        //默认数据
                        dataJson.Add("tjrq", DateTime.Now);
                        // Defaults for a new exam: today's date, the current year, and the
                        // registered-household flag set to "是".
                        dataJson.Add("bxhj", "是");
                        dataJson.Add("nf", DateTime.Now.Year);
                        // Months 1 to 5 map to "春季" (spring) and months 6 to 12 to "秋季" (autumn).
                        // For example, May gives spring and June gives autumn.
                        dataJson.Add("jj", DateTime.Now.Month < 6 ? "春季" : "秋季");

                        // County, township, village and region id come from the child's own
                        // region. They are left out if that region cannot be loaded.
                        AdminRegion region = RegionBusiness.GetModel(currentOperator.yhid, etxxmodel.gsd_dqid);
                        if (region != null)
                        {
                            dataJson.Add("xian", region.xian);
                            dataJson.Add("xiang", region.xiang);
                            dataJson.Add("cun", region.cun);
                            dataJson.Add("gsd_dqid", region.dqid);
                        }

                        dataJson.Add("xm", etxxmodel.xm);
                        dataJson.Add("xb", etxxmodel.xb);
                        dataJson.Add("csrq", etxxmodel.csrq);
                        dataJson.Add("lxdh", etxxmodel.lxdh);
                        dataJson.Add("mq_xm", etxxmodel.mq_xm);
                        // Findings are filled in as normal ("未见异常"), with "无" or "合格" where those
                        // are the expected default. The user only has to edit the findings that
                        // are abnormal.
                        dataJson.Add("pf", "未见异常");
                        dataJson.Add("wg_yan_zuo", "未见异常");
                        dataJson.Add("wg_yan_you", "未见异常");
                        dataJson.Add("wg_er_zuo", "未见异常");
                        dataJson.Add("wg_er_you", "未见异常");
                        dataJson.Add("nk_tl", "未见异常");
                        dataJson.Add("nk_xk", "未见异常");
                        dataJson.Add("jzsz", "未见异常");
                        dataJson.Add("wg_yanbtt", "未见异常");
                        dataJson.Add("nk_xf", "未见异常");
                        dataJson.Add("nk_gp", "未见异常");
                        dataJson.Add("wszq", "未见异常");
                        dataJson.Add("glb_tz", "无");
                        dataJson.Add("nk_fb", "未见异常");
                        dataJson.Add("wg_er_tlsc", "未见异常");
                        dataJson.Add("jcjg", "未见异常");
                        dataJson.Add("ysjl", "合格");
                        dataJson.Add("lccl", "无");
                        dataJson.Add("ztqk", "未见异常");
                        dataJson.Add("qc", "0");
                        dataJson.Add("ms", "红润");
                        dataJson.Add("jbbk", "未见异常");
                        dataJson.Add("wg_bi", "未见异常");
                        dataJson.Add("bt", "未见异常");

                        // The guidance text is read from `dm_jtet_bjzd` using a fixed key. It is
                        // added only when a row is found.
                        Object bjzdobj = DbHelper.GetSingle("select top 1 lr from  " + DbHelper._ET + ".dbo.dm_jtet_bjzd where sjid='501'");
                        if (bjzdobj != null)
                        {
                            dataJson.Add("bjzd", bjzdobj.ToString());
                        }
                        dataJson.Add("yanl", "未见异常");
                        dataJson.Add("yanl_y", "未见异常");
                        dataJson.Add("yq_z", "未见异常");
                        dataJson.Add("yq_y", "未见异常");
                        dataJson.Add("jm", "未见异常");
                        dataJson.Add("jm_y", "未见异常");
                        dataJson.Add("jiaom", "未见异常");
                        dataJson.Add("jiaom_y", "未见异常");
                        dataJson.Add("tk", "未见异常");
                        dataJson.Add("tk_y", "未见异常");
                        dataJson.Add("swxw", "未见异常");
                        dataJson.Add("ywjc", "未见异常");
                        dataJson.Add("dyzz_z", "未见异常");
                        dataJson.Add("smfs", "未见异常");
                        dataJson.Add("hqsy", "未见异常");
                        dataJson.Add("hgfs_z", "未见异常");
                        dataJson.Add("hgfs_y", "未见异常");
                        dataJson.Add("dyzz_y", "未见异常");
                    }

                }


                // Success is reported only if nothing has set `strMsg`. Nothing in this block
                // writes to `strMsg`, so this depends on its value when the method starts.
                if (string.IsNullOrEmpty(strMsg))
                {
                    strCode = StatusCode._200;
                    strMsg = "数据读取成功";
                    _json.Append(JsonHelper.SerializeObject(dataJson));
                }
            }
            catch (Exception ex)
            {
                strMsg = JString.ReplaceAll(ex.Message.ToString());
            }
            return JString.CallBackCode(strCode, strMsg, "data", _json.ToString().TrimEnd(','));
        }

        #endregion

        #region 118-体检资料删除
        /// <summary>
        /// 体检资料删除
        /// </summary>
        /// <returns></returns>
        public string DeleteTjzl()
        {
            try
            {
                // Deletion needs the delete right on `sj_etbj_jtet_rytj`. If that check fails, the
                // reply uses the code and message it returned by ref.
                if (bLoginCzy.AppCheckOperator(currentOperator, "sj_etbj_jtet_rytj", "delete", ref strCode, ref strMsg))
                {
                    // Clears the message so that the checks below start from an empty message.
                    strMsg = string.Empty;
                    string etid = requst["etid"];
                    string sjid = requst["sjid"];
                    string lb = requst["lb"];
                    // `etid` must be non-empty, even though the record itself is looked up by
                    // `sjid`.
                    if (!string.IsNullOrEmpty(etid))
                    {
                        sj_jtet_kb_ettj tjmodel = ChildExamService.GetModel(currentOperator.yhid, sjid);
                        if (tjmodel != null)
                        {
                            // Only records whose `dwid` matches the operator's unit can be
                            // deleted. For any other record the method only sets a refusal
                            // message.
                            if (tjmodel.dwid != currentOperator.dwid)
                                strMsg = "非本单位数据不能删除！";
                            else
                            {
                                ArrayList sqlList = new ArrayList();
                                // The delete is a soft delete: `zt` is set to 1 and the record is
                                // updated, not removed. A log statement is queued with it, so the
                                // two are meant to run as one list.
                                tjmodel.zt = 1;
                                sqlList.Add(ChildExamService.UpdateSql(tjmodel));
                                sqlList.Add(bRzsjjtetkbettj.WrieteRzSql(tjmodel, currentOperator, "delete", lb + "体检信息删除"));
                                // The success code and message are set only when
                                // `ExecuteSqlTranVal` returns true. In that case the same list is
                                // then passed to `ExecuteSqlTran`. Otherwise `strMsg` holds
                                // whatever `ExecuteSqlTranVal` wrote by ref.
                                if (DbHelper.ExecuteSqlTranVal(sqlList, ref strMsg))
                                {
                                    DbHelper.ExecuteSqlTran(sqlList);
                                    strCode = StatusCode._200;
                                    strMsg = "数据删除成功";
                                }
                            }
                        }
                        else
                        {
                            strMsg = "数据删除失败，数据错误！";
                        }
                    }
                    else
                        strMsg = "数据删除失败，参数错误";

                }
            }
            catch (Exception ex)
            {
                strMsg = JString.ReplaceAll(ex.Message);
            }
            // The delete reply always carries an empty array as its data. Callers learn the
            // outcome only from the code and the message.
            return JString.CallBackCode(strCode, strMsg, "data", "[]");
        }
        #endregion
    }
}
