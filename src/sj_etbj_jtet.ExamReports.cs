/*
 * Serves three report endpoints over child examination records: one builds per-record print
 * payloads, and two return paged lists built from request filters. Each public method first passes
 * the operator, a function code and an action to bLoginCzy.AppCheckOperator. Only when that
 * returns true does it read values from requst, append JSON to the shared _json buffer and set
 * strCode and strMsg to success. The list methods turn request parameters into a chain of " and
 * ..." clauses and compute rowStart and rowEnd from the paging fields. They then pass tables,
 * column list, row range, sort and filter to JImportData.JGetDataSet. Every method returns through
 * JString.CallBackCode, and a caught exception only replaces strMsg with the cleaned exception
 * message.
 */
using DataModels;
using JGeneral;
using JDBGeneral;
using System;
using System.Collections.Generic;
using System.Data;
using System.Collections;
using System.Globalization;
using Newtonsoft.Json;
using eroStandComm;
using System.Linq;
using System.Text;
using System.Web;
using BusinessLogic;
using Newtonsoft.Json.Linq;

namespace AppEtbj {
    public partial class sj_etbj_jtet {

        /// <summary>
        /// 常规体检报告打印页面获取数据
        /// </summary>
        /// <returns></returns>
        public string tjbgdPrint() {
            try {
                // When the permission check fails, AppCheckOperator fills strCode and strMsg
                // through the ref arguments, and the method returns them with an empty data
                // payload.
                if (bLoginCzy.AppCheckOperator(currentOperator, "sj_jtet_tjfx_tjbgd", "print", ref strCode, ref strMsg)) {
                    ArrayList arrayList = new ArrayList();
                    // The "data" parameter is a JSON array of sj_jtet_kb_ettj objects; only their
                    // sjid and etid members are read below. An empty or missing value skips
                    // everything, so strCode keeps whatever the permission check left in it.
                    string bh = requst["data"];
                    if (!string.IsNullOrEmpty(bh)) {
                        // Deserialization errors land in the catch block, so a malformed array
                        // yields the exception text as the message instead of a partial list.
                        List<sj_jtet_kb_ettj> wheres = JsonConvert.DeserializeObject<List<sj_jtet_kb_ettj>>(bh);
                        foreach (sj_jtet_kb_ettj item in wheres) {
                            if (!String.IsNullOrEmpty(item.sjid)) {
                                // Each record is loaded by sjid under the operator's yhid; entries
                                // with an empty sjid are skipped silently, and entries whose
                                // lookup returns null add nothing to the output.
                                var model = ChildExamService.GetModel(currentOperator.yhid, item.sjid);
                                var stuModel = ChildInfoBusiness.GetModel(currentOperator.yhid, item.etid);
                                // One JObject per found record is appended in request order, so
                                // the printed array keeps the caller's ordering. Records that are
                                // not found leave no placeholder.
                                if (model != null) {
                                    JObject jobj = new JObject();
                                    jobj.Add("tjlb", model.tjlb);
                                    jobj.Add("xm", model.xm);
                                    jobj.Add("xb", model.xb);
                                    jobj.Add("csrq", model.csrq);
                                    jobj.Add("sznl", model.sznl);
                                    jobj.Add("yeymc", model.yeymc);
                                    jobj.Add("bj", model.bj);
                                    // The boolean bxhj is rendered as the text "是" when true and
                                    // "否" when false, instead of a JSON boolean.
                                    if (model.bxhj) jobj.Add("bxhj", "是"); else jobj.Add("bxhj", "否");
                                    jobj.Add("gms", model.gms);
                                    jobj.Add("jws", model.jws);
                                    jobj.Add("tz", model.tz);
                                    jobj.Add("tz_lcpj1", model.tz_lcpj1);
                                    jobj.Add("sc", model.sc);
                                    jobj.Add("sc_lcpj1", model.sc_lcpj1);
                                    jobj.Add("sgtz_lcpj1", model.sgtz_lcpj1);
                                    jobj.Add("tgfypj", model.tgfypj);
                                    // DefaultValue.DefaultValueForByte marks an unset byte field,
                                    // so an unset value is sent as an empty string rather than as
                                    // the sentinel number. The same pattern follows for decimal
                                    // and int fields with their matching sentinels.
                                    if (model.wg_kq_ys != DefaultValue.DefaultValueForByte) jobj.Add("ys", model.wg_kq_ys); else jobj.Add("ys", "");
                                    if (model.qc != DefaultValue.DefaultValueForByte) jobj.Add("qcs", model.qc); else jobj.Add("qcs", "");
                                    // Left and right values are checked separately, so one side
                                    // can be blank while the other shows a number.
                                    if (model.wg_yan_sl_zuo != DefaultValue.DefaultValueForDecimal) jobj.Add("slz", model.wg_yan_sl_zuo); else jobj.Add("slz", "");
                                    if (model.wg_yan_sl_you != DefaultValue.DefaultValueForDecimal) jobj.Add("sly", model.wg_yan_sl_you); else jobj.Add("sly", "");
                                    jobj.Add("xf", model.nk_xf);
                                    jobj.Add("xz", model.nk_xing);
                                    jobj.Add("fb", model.nk_fb);
                                    jobj.Add("glb_tz", model.glb_tz);
                                    // xss uses the int sentinel while the neighbouring lab values
                                    // use the decimal sentinel, so each check must match the
                                    // field's declared type.
                                    if (model.xss != DefaultValue.DefaultValueForInt) jobj.Add("xss", model.xss); else jobj.Add("xss", "");
                                    jobj.Add("xss_pj", model.xss_pj);
                                    if (model.tong != DefaultValue.DefaultValueForDecimal) jobj.Add("tong", model.tong); else jobj.Add("tong", "");
                                    jobj.Add("tong_pj", model.tong_pj);
                                    if (model.xing != DefaultValue.DefaultValueForDecimal) jobj.Add("xing", model.xing); else jobj.Add("xing", "");
                                    jobj.Add("xing_pj", model.xing_pj);
                                    if (model.gai != DefaultValue.DefaultValueForDecimal) jobj.Add("gai", model.gai); else jobj.Add("gai", "");
                                    jobj.Add("gai_pj", model.gai_pj);
                                    if (model.mei != DefaultValue.DefaultValueForDecimal) jobj.Add("mei", model.mei); else jobj.Add("mei", "");
                                    jobj.Add("mei_pj", model.mei_pj);
                                    if (model.tie != DefaultValue.DefaultValueForDecimal) jobj.Add("tie", model.tie); else jobj.Add("tie", "");
                                    jobj.Add("tie_pj", model.tie_pj);
                                    jobj.Add("ygbmkt", model.ygbmkt);
                                    jobj.Add("ygbmkt_pj", model.ygbmkt_pj);
                                    jobj.Add("ygbmky", model.ygbmky);
                                    jobj.Add("ygbmky_pj", model.ygbmky_pj);
                                    jobj.Add("jcjg", model.jcjg);
                                    jobj.Add("ysyj", model.ysjl);
                                    jobj.Add("tjrq", model.tjrq);
                                    // bjzd is first passed through JString.ReplaceAll, then each
                                    // "|" separator becomes an HTML line break. For example, "a|b"
                                    // becomes "a<br/>b" for the print page.
                                    jobj.Add("bjzd", JString.ReplaceAll(model.bjzd).Replace("|", "<br/>"));
                                    jobj.Add("dwmc", model.jcdwmc);
                                    arrayList.Add(jobj);
                                }
                            }
                        }

                        // Success is reported even when no record was found, in which case the
                        // data payload is an empty JSON array.
                        strCode = StatusCode._200;
                        strMsg = "数据读取成功";
                        var svalues = arrayList.ToArray();
                        // The ArrayList is turned into an object array before serialization so
                        // JsonHelper writes a plain JSON array of the built objects.
                        _json.Append(JsonHelper.SerializeObject(svalues));
                    }
                }
            } catch (Exception ex) {
                // Only the message is replaced here; strCode keeps its earlier value, which is the
                // permission check's code, or 200 if the failure came after it was set.
                strMsg = JString.ReplaceAll(ex.Message.ToString());
            }
            // _json is a shared field; whatever it holds at this point, including text appended
            // earlier in the same instance, becomes the "data" value.
            return JString.CallBackCode(strCode, strMsg, "data", _json.ToString());
        }

        /// <summary>
        /// 常规体检报告查询
        /// </summary>
        /// <returns></returns>
        public string tjbgdSearch() {
            try {
                // The list uses the same function code as the print endpoint but with the "browse"
                // action, so the two permissions are checked separately.
                if (bLoginCzy.AppCheckOperator(currentOperator, "sj_jtet_tjfx_tjbgd", "browse", ref strCode, ref strMsg)) {
                    string tables = string.Empty, pk = string.Empty, ordertype = "asc", orderfield = "ettj.tjrq";
                    DataSet dt = new DataSet();
                    #region  排序，分页
                    // Paging example: page=3 with pageSize=20 gives rowStart 41 and rowEnd 60. A
                    // non-numeric page or pageSize makes Convert.ToInt32 throw into the catch
                    // block.
                    if (!string.IsNullOrEmpty(requst["page"])) {
                        _pageCurrent = Convert.ToInt32(requst["page"]);
                    }
                    if (!string.IsNullOrEmpty(requst["pageSize"])) {
                        _pageSize = Convert.ToInt32(requst["pageSize"]);
                        // A zero or negative page size is replaced by 1500 instead of being
                        // rejected.
                        if (_pageSize < 1) {
                            _pageSize = 1500;
                        }
                        // Caller sorting is read only when pageSize was sent. Both the direction
                        // and the column name must pass their checks, otherwise the default
                        // ascending sort on ettj.tjrq stays.
                        if (!string.IsNullOrEmpty(requst["sortOrder"]) && IsSafeSortOrder(requst["sortOrder"]) && IsSafeSqlName(requst["sortName"])) {
                            ordertype = requst["sortOrder"];
                            orderfield = requst["sortName"];
                        }
                    }
                    // With no positive page number, rowStart and rowEnd keep whatever values the
                    // fields already hold.
                    if (_pageCurrent > 0) {
                        rowStart = (_pageCurrent - 1) * _pageSize + 1;
                        rowEnd = _pageCurrent * _pageSize;
                    }
                    #endregion

                    StringBuilder strWhere = new StringBuilder();

                    // tjrq is "start,end"; either half may be empty. For example, ",X" filters
                    // only the upper bound and "X" only the lower one. Both halves go through
                    // JString.GMTToLocal and are cut to the date part.
                    if (!string.IsNullOrEmpty(requst["tjrq"])) {
                        string strStartTjrq = requst["tjrq"].Split(',').Length >= 1 ? requst["tjrq"].Split(',')[0] : "";
                        string strEndTjrq = requst["tjrq"].Split(',').Length > 1 ? requst["tjrq"].Split(',')[1] : "";
                        if (!string.IsNullOrEmpty(strStartTjrq)) {
                            DateTime cs = JString.GMTToLocal(strStartTjrq);
                            strWhere.Append($" and ettj.tjrq>='{cs.ToString("yyyy-MM-dd")}'");
                        }
                        if (!string.IsNullOrEmpty(strEndTjrq)) {
                            DateTime cs = JString.GMTToLocal(strEndTjrq);
                            // The end date is moved forward one day and compared with "<". Any
                            // time of day on the chosen last day is then included: end day D
                            // becomes tjrq < D+1.
                            cs = cs.AddDays(1);
                            strWhere.Append($" and ettj.tjrq<'{cs.ToString("yyyy-MM-dd")}'");
                        }
                    }
                    // Any non-empty value other than "是" filters on bxhj = 0, not only the
                    // opposite text.
                    if (!string.IsNullOrEmpty(requst["bxhj"])) {
                        if (requst["bxhj"] == "是") {
                            strWhere.Append(" and bxhj =1");
                        } else {
                            strWhere.Append(" and bxhj =0");
                        }
                    }
                    if (!string.IsNullOrEmpty(requst["tjlb"])) {
                        strWhere.Append($" and tjlb = '{EscapeSqlLiteral(requst["tjlb"])}'");
                    }
                    if (!string.IsNullOrEmpty(requst["nl1"])) {
                        // The age bounds are converted to int inside SQL, so a non-numeric value
                        // fails when the query runs, not here.
                        strWhere.Append($" and  ettj.nl>= convert(int,'{EscapeSqlLiteral(requst["nl1"])}')");
                    }
                    if (!string.IsNullOrEmpty(requst["nl2"])) {
                        strWhere.Append($" and ettj.nl<= convert(int,'{EscapeSqlLiteral(requst["nl2"])}')");
                    }
                    if (!string.IsNullOrEmpty(requst["xm"])) {
                        strWhere.Append($" and xse.xm = '{EscapeSqlLiteral(requst["xm"])}'");
                    }
                    if (!string.IsNullOrEmpty(requst["yeyid"])) {
                        strWhere.Append($" and ettj.yeyid = '{EscapeSqlLiteral(requst["yeyid"])}'");
                    }
                    if (!string.IsNullOrEmpty(requst["bjmc"])) {
                        strWhere.Append($" and ettj.bjmc = '{EscapeSqlLiteral(requst["bjmc"])}'");
                    }
                    if (!string.IsNullOrEmpty(requst["bjlb"])) {
                        strWhere.Append($" and ettj.bjlb = '{EscapeSqlLiteral(requst["bjlb"])}'");
                    }
                    if (!string.IsNullOrEmpty(requst["nf"])) {
                        strWhere.Append($" and ettj.nf = '{EscapeSqlLiteral(requst["nf"])}'");
                    }
                    if (!string.IsNullOrEmpty(requst["jj"])) {
                        strWhere.Append($" and ettj.jj = '{EscapeSqlLiteral(requst["jj"])}'");
                    }
                    if (!string.IsNullOrEmpty(requst["zxxx"])) {
                        strWhere.Append($" and yey.gsdwid_zxxx = '{EscapeSqlLiteral(requst["zxxx"])}'");
                    }
                    if (!string.IsNullOrEmpty(requst["sy"])) {
                        // These has/has-not filters search the free-text jcjg column for a keyword
                        // with LIKE. Only the exact values "有" and "无" add a clause; any other
                        // value adds nothing.
                        if (requst["sy"] == "有") strWhere.Append($" and jcjg like '%沙眼%'");
                        else if (requst["sy"] == "无") strWhere.Append($" and jcjg not  like '%沙眼%'");
                    }
                    if (!string.IsNullOrEmpty(requst["qc"])) {
                        if (requst["qc"] == "有") strWhere.Append($" and jcjg like '%龋齿%'");
                        else if (requst["qc"] == "无") strWhere.Append($" and jcjg not  like '%龋齿%'");
                    }
                    if (!string.IsNullOrEmpty(requst["feip"])) {
                        if (requst["feip"] == "有") strWhere.Append($" and jcjg like '%肥胖%'");
                        else if (requst["feip"] == "无") strWhere.Append($" and jcjg not  like '%肥胖%'");
                    }
                    if (!string.IsNullOrEmpty(requst["hyjc_vd_jg"])) {
                        strWhere.Append($" and hyjc_vd_jg = '{EscapeSqlLiteral(requst["hyjc_vd_jg"])}'");

                    }
                    // The region is resolved through RegionBusiness.GetDqid and then shortened so
                    // trailing zero groups act as a prefix for LIKE.
                    string dqid = requst["dqid"];
                    if (!string.IsNullOrEmpty(dqid)) {
                        dqid = RegionBusiness.GetDqid(requst["dqid"]);
                        // Code ending in "0000" keeps only its first two characters, e.g. "110000"
                        // becomes "11". A resolved code shorter than four characters makes
                        // Substring throw into the catch block.
                        if (dqid.Substring(dqid.Length - 4) == "0000") {
                            dqid = dqid.Remove(2, dqid.Length - 2);
                        }
                        // After the first trim, a code ending in "00" keeps its first four
                        // characters, e.g. "110100" becomes "1101". "11" from the previous step is
                        // left unchanged.
                        if (dqid.Substring(dqid.Length - 2) == "00") {
                            dqid = dqid.Remove(4, dqid.Length - 4);
                        }
                        // The trimmed code plus "%" matches every kindergarten whose gsd_dqid
                        // starts with it.
                        strWhere.Append($" and yey.gsd_dqid like '{EscapeSqlLiteral(dqid)}%'");
                    }
                    if (!string.IsNullOrEmpty(requst["px"])) {
                        if (requst["px"] == "有") strWhere.Append($" and jcjg like '%贫血%'");
                        else if (requst["px"] == "无") strWhere.Append($" and jcjg not  like '%贫血%'");
                    }
                    if (!string.IsNullOrEmpty(requst["yybl"])) {
                        if (requst["yybl"] == "有") strWhere.Append($" and jcjg like '%营养不良%'");
                        else if (requst["yybl"] == "无") strWhere.Append($" and jcjg not  like '%营养不良%'");
                    }
                    // Parent-name filters are substring matches, unlike xm, which must match
                    // exactly.
                    if (!string.IsNullOrEmpty(requst["fq_xm"])) {
                        strWhere.Append($" and xse.fq_xm like '%{EscapeSqlLiteral(requst["fq_xm"])}%'");
                    }
                    if (!string.IsNullOrEmpty(requst["mq_xm"])) {
                        strWhere.Append($" and xse.mq_xm like '%{EscapeSqlLiteral(requst["mq_xm"])}%'");
                    }
                    if (!string.IsNullOrEmpty(requst["kh"])) {
                        strWhere.Append($" and kh='{EscapeSqlLiteral(requst["kh"])}'");
                    }
                    if (!string.IsNullOrEmpty(requst["kh"])) {
                        strWhere.Append($" and kh='{EscapeSqlLiteral(requst["kh"])}'");
                    }
                    if (!string.IsNullOrEmpty(requst["jcdwid"])) {
                        strWhere.Append($" and  ettj.jcdwid= '{EscapeSqlLiteral(requst["jcdwid"])}'");
                    }
                    //按输入的地区编码范围 查询出学生列表
                    if (!string.IsNullOrEmpty(requst["tj_dqid"])) {
                        // If a region model exists for the resolved code, its own dqid sets both
                        // the prefix length and the value; otherwise the resolved code is used as
                        // is. With code "1101", left(yey_dqid,4) must equal "1101".
                        string xtdq = RegionBusiness.GetDqid(requst["tj_dqid"]);
                        var xzmodel = RegionBusiness.GetModel(currentOperator.yhid, xtdq);
                        if (xzmodel != null) {
                            strWhere.Append($" and left(yey_dqid,{xzmodel.dqid.Length.ToString()}) = '{EscapeSqlLiteral(xzmodel.dqid)}'");
                        } else {
                            strWhere.Append($" and left(yey_dqid,{xtdq.Length.ToString()}) = '{EscapeSqlLiteral(xtdq)}'");
                        }
                    }

                    // The inner join to xse keeps only exam rows whose child record has zt=0. The
                    // left joins keep exam rows even without card, kindergarten or class rows,
                    // leaving those columns null. The filter clauses above rely on the aliases
                    // ettj, xse, kxx, yey and bj defined here.
                    tables = $" {DbHelper._ET}.dbo.sj_jtet_kb_ettj ettj " +
                        $"inner join {DbHelper._ET}.dbo.sj_et_xse xse on xse.etid=ettj.etid and xse.zt=0 " +
                        $"left join {DbHelper._ET}.dbo.sj_fybj_kxx kxx on kxx.zt=0 and kxx.grid=xse.grid " +
                        $"left join {DbHelper._ET}.dbo.sj_jtet_yey yey on yey.yeyid=ettj.yeyid and yey.zt=0 " +
                        $"left join {DbHelper._ET}.dbo.sj_jtet_bj bj on bj.bjid=ettj.bjid and bj.yeyid=ettj.yeyid and bj.zt=0 ";
                    // pk holds the selected column list. Style 23 in CONVERT renders dates as
                    // yyyy-mm-dd text, and the renamed columns such as tz_pj1 are the names the
                    // grid receives.
                    pk = $" ettj.sjid,convert(varchar,ettj.tjrq,23) as jcsj,ettj.yeymc,ettj.bjmc,ettj.bjlb,ettj.tjlb,ettj.xm,ettj.xb,convert(varchar,ettj.csrq,23) as csrq,ettj.nl,ettj.sznl,ettj.tz,ettj.tz_lcpj2 as tz_pj2,ettj.tz_lcpj1 as tz_pj1,ettj.tz_lcpj6 as tz_pj6,ettj.sc,ettj.sc_lcpj2 as sc_pj2,ettj.sc_lcpj1 as sc_pj1,ettj.sc_lcpj6 as sc_pj6,ettj.sgtz_lcpj2 as sgtz_pj2,ettj.sgtz_lcpj1 as sgtz_pj1,ettj.sgtz_lcpj6 as sgtz_pj6,ettj.xss,ettj.jcdwmc,ettj.jcys_zj,ettj.jbsj,ettj.qdsj ";

                    #region 获取实例并输出
                    // ettj.sjid is passed as the key column, with the computed row range, the
                    // sort, and the filter text that starts with " and ".
                    dt = JImportData.JGetDataSet("ettj.sjid", tables, pk, rowStart, rowEnd, orderfield, ordertype, strWhere.ToString());
                    dt.Dispose();
                    // DataSetToDataGrid output is appended to _json, and a trailing comma is
                    // trimmed when the response is built.
                    _json.Append(JString.DataSetToDataGrid(dt));
                    strCode = StatusCode._200;
                    strMsg = "数据获取成功";
                    #endregion
                }
            } catch (Exception ex) {
                strMsg = JString.ReplaceAll(ex.Message.ToString());
            }
            // Trailing commas are removed from the accumulated JSON before it is wrapped as the
            // "data" value.
            return JString.CallBackCode(strCode, strMsg, "data", _json.ToString().TrimEnd(','));
        }
        /// <summary>
        /// Builds a filter string for the same exam query shape. It names ettj, xse, bj and kxx, so
        /// the FROM list it is combined with must define those aliases, as the table list in
        /// tjbgdSearch does. Whitespace-only values are treated as absent here.
        /// </summary>
        private string tjbgdWhere() {
            StringBuilder strWhere = new StringBuilder();
            string tjrq = requst["tjrq"];
            string csrq = requst["csrq"];
            string bxhj = requst["bxhj"];
            string tjlb = requst["tjlb"];
            string nl1 = requst["nl1"];
            string nl2 = requst["nl2"];
            string xm = requst["xm"];
            string yeyid = requst["yeyid"];
            string bjlb = requst["bjlb"];
            string bh = requst["bh"];
            string xb = requst["xb"];
            string fq_xm = requst["fq_xm"];
            string mq_xm = requst["mq_xm"];
            string jbqk = requst["jbqk"];
            string qdqk = requst["qdqk"];
            string kh = requst["kh"];
            string nf = requst["nf"];
            string jj = requst["jj"];
            string jcdwid = requst["jcdwid"];

            // The result always starts with the ettj.zt=0 condition, so it is never empty and
            // every added clause continues the " and " chain.
            strWhere.Append(" and ettj.zt=0 ");
            if (!string.IsNullOrWhiteSpace(tjrq)) {
                string strStartTjrq = requst["tjrq"].Split(',').Length >= 1 ? requst["tjrq"].Split(',')[0] : "";
                string strEndTjrq = requst["tjrq"].Split(',').Length > 1 ? requst["tjrq"].Split(',')[1] : "";
                if (!string.IsNullOrEmpty(strStartTjrq)) {
                    DateTime cs = JString.GMTToLocal(strStartTjrq);
                    strWhere.Append($" and ettj.tjrq>='{cs.ToString("yyyy-MM-dd")}'");
                }
                if (!string.IsNullOrEmpty(strEndTjrq)) {
                    DateTime cs = JString.GMTToLocal(strEndTjrq);
                    cs = cs.AddDays(1);
                    strWhere.Append($" and ettj.tjrq<'{cs.ToString("yyyy-MM-dd")}'");
                }
            }
            // csrq uses the same "start,end" format and next-day upper bound as tjrq.
            if (!string.IsNullOrWhiteSpace(csrq)) {

                string strStartsRQ = requst["csrq"].Split(',').Length >= 1 ? requst["csrq"].Split(',')[0] : "";
                string strEndsRQ = requst["csrq"].Split(',').Length > 1 ? requst["csrq"].Split(',')[1] : "";
                if (!string.IsNullOrEmpty(strStartsRQ)) {
                    DateTime cs = JString.GMTToLocal(strStartsRQ);
                    strWhere.Append($" and ettj.csrq>='{cs.ToString("yyyy-MM-dd")}'");
                }
                if (!string.IsNullOrEmpty(strEndsRQ)) {
                    DateTime cs = JString.GMTToLocal(strEndsRQ);
                    cs = cs.AddDays(1);
                    strWhere.Append($" and ettj.csrq<'{cs.ToString("yyyy-MM-dd")}'");
                }
            }
            // Only the exact values "是" and "否" filter; any other bxhj value adds no clause.
            if (bxhj == "是") {
                strWhere.Append($"  and ettj.bxhj=1  ");
            } else if (bxhj == "否") {
                strWhere.Append($"  and ettj.bxhj=0  ");
            }
            if (!string.IsNullOrWhiteSpace(tjlb)) {
                strWhere.Append($" and ettj.tjlb='{EscapeSqlLiteral(tjlb)}' ");
            }
            // The lower age bound is added only when it is at least 0.1, so "0" means no lower
            // limit. It is written with InvariantCulture so the decimal point is always "." in
            // SQL. Non-numeric text makes Convert.ToDecimal throw.
            if (!string.IsNullOrWhiteSpace(nl1) && Convert.ToDecimal(nl1) >= 0.1M) {
                strWhere.Append($"  and ettj.nl>={Convert.ToDecimal(nl1).ToString(CultureInfo.InvariantCulture)}");
            }
            // The upper age bound is converted in SQL as decimal(18,4) instead of in C#, so bad
            // text fails when the query runs.
            if (!string.IsNullOrWhiteSpace(nl2)) {
                strWhere.Append($"  and ettj.nl<=convert(decimal(18,4),'{EscapeSqlLiteral(nl2)}')");
            }
            if (!string.IsNullOrWhiteSpace(xm)) {
                strWhere.Append($" and ettj.xm like '%{EscapeSqlLiteral(xm)}%'");
            }
            if (!string.IsNullOrWhiteSpace(yeyid)) {
                strWhere.Append($" and ettj.yeyid = '{EscapeSqlLiteral(yeyid)}'");
            }
            if (!string.IsNullOrWhiteSpace(bjlb)) {
                strWhere.Append($" and  ettj.bjlb = '{EscapeSqlLiteral(bjlb)}'");
            }
            if (!string.IsNullOrWhiteSpace(bh)) {
                strWhere.Append($" and bj.bh = '{EscapeSqlLiteral(bh)}'");
            }
            if (!string.IsNullOrWhiteSpace(xb)) {
                strWhere.Append($" and ettj.xb='{EscapeSqlLiteral(xb)}'");
            }
            if (!string.IsNullOrWhiteSpace(fq_xm)) {
                strWhere.Append($" and xse.fq_xm like '%{EscapeSqlLiteral(fq_xm)}%'");
            }
            if (!string.IsNullOrWhiteSpace(mq_xm)) {
                strWhere.Append($" and xse.mq_xm like '%{EscapeSqlLiteral(mq_xm)}%'");
            }
            // Same region prefix rule as tj_dqid in tjbgdSearch, but it is applied to the child's
            // own gsd_dqid.
            if (!string.IsNullOrEmpty(requst["gsd_dqid"])) {
                string dqid = RegionBusiness.GetDqid(requst["gsd_dqid"]);
                var xzmodel = RegionBusiness.GetModel(currentOperator.yhid, dqid);
                if (xzmodel != null) {
                    strWhere.Append($" and left(xse.gsd_dqid," + xzmodel.dqid.Length.ToString() + ") = '" + EscapeSqlLiteral(xzmodel.dqid) + "'");
                } else {
                    strWhere.Append($" and left(xse.gsd_dqid," + dqid.Length.ToString() + ") = '" + EscapeSqlLiteral(dqid) + "'");
                }
            }
            if (!string.IsNullOrWhiteSpace(jbqk)) {
                strWhere.Append($" and jbsj like '%{EscapeSqlLiteral(jbqk)}%'");
            }
            if (!string.IsNullOrWhiteSpace(qdqk)) {
                strWhere.Append($" and qdsj like '%{EscapeSqlLiteral(qdqk)}%'");
            }
            if (!string.IsNullOrWhiteSpace(kh)) {
                // The card number is matched as a substring through the kxx join; tjbgdSearch
                // compares kh exactly.
                strWhere.Append($" and kxx.kh like '%{EscapeSqlLiteral(kh)}%'");
            }
            if (!string.IsNullOrEmpty(nf)) {
                strWhere.Append($" and  ettj.nf= '{EscapeSqlLiteral(nf)}'");
            }
            if (!string.IsNullOrEmpty(jj)) {
                strWhere.Append($" and  ettj.jj= '{EscapeSqlLiteral(jj)}'");
            }
            if (!string.IsNullOrEmpty(jcdwid)) {
                strWhere.Append($" and  ettj.jcdwid= '{EscapeSqlLiteral(jcdwid)}'");
            }

            // The caller appends this text directly after its own WHERE base, so it must keep the
            // leading " and ".
            return strWhere.ToString();
        }



        /// <summary>
        /// 体检统计表
        /// </summary>
        /// <returns></returns>
        public string tjtjbSearch() {
            try {
                // The statistics list has its own function code and defaults to newest exam date
                // first.
                if (bLoginCzy.AppCheckOperator(currentOperator, "sj_jtet_tjfx_tjtjb", "browse", ref strCode, ref strMsg)) {
                    string tables = string.Empty, pk = string.Empty, keyfield = "sjid", ordertype = "desc", orderfield = "tjrq";
                    DataSet dt = new DataSet();
                    #region  排序，分页
                    if (!string.IsNullOrEmpty(requst["page"])) {
                        _pageCurrent = Convert.ToInt32(requst["page"]);
                    }
                    if (!string.IsNullOrEmpty(requst["pageSize"])) {
                        _pageSize = Convert.ToInt32(requst["pageSize"]);
                        if (_pageSize < 1) {
                            _pageSize = 1500;
                        }
                        if (!string.IsNullOrEmpty(requst["sortOrder"]) && IsSafeSortOrder(requst["sortOrder"]) && IsSafeSqlName(requst["sortName"])) {
                            ordertype = requst["sortOrder"];
                            orderfield = requst["sortName"];
                        }
                    }
                    if (_pageCurrent > 0) {
                        rowStart = (_pageCurrent - 1) * _pageSize + 1;
                        rowEnd = _pageCurrent * _pageSize;
                    }
                    #endregion
                    // strWhere first holds the tjlb request value; it is overwritten with the full
                    // filter text once the clauses are assembled.
                    string strWhere = requst["tjlb"];
                    string where = string.Empty, byWhere = string.Empty;
                    string strGroupByWhere = string.Empty;
                    // tjtjbWhere fills both out strings. Only where is used below, and the later
                    // clauses are appended to it.
                    tjtjbWhere(out byWhere, out where);
                    // "有" keeps rows that have a joined slsc record and "无" keeps rows without
                    // one. Both tests depend on the left join to slsc in the table list chosen
                    // below.
                    if (requst["ybjsj"] == "有") {
                        where += " and slsc.scid is not null  ";
                    }
                    if (requst["ybjsj"] == "无") {
                        where += " and slsc.scid is  null  ";
                    }
                    if (!string.IsNullOrEmpty(strWhere))
                        where = where + $" and jtet.tjlb = '{EscapeSqlLiteral(strWhere)}'";
                    // sjfw selects the table shape. With no value, the all-exams shape is used,
                    // the same as "所有体检".
                    if (!string.IsNullOrEmpty(requst["sjfw"])) {
                        if (requst["sjfw"] == "最后一次体检") {
                            // row_number partitions exams by etid, newest tjrq first, and rowid=1
                            // keeps one latest exam per child. Here slsc is joined by child etid
                            // rather than by exam sjid.
                            tables = $"{DbHelper._ET}.dbo.sj_et_xse xse left join {DbHelper._ET}.dbo.sj_et_slsc slsc on xse.etid=slsc.etid and slsc.zt=0  " +
                                $"inner join  (select row_number() over (PARTITION by etid order by tjrq desc) as rowid,* from {DbHelper._ET}.dbo.sj_jtet_kb_ettj where zt=0 ) as jtet  on xse.etid=jtet.etid and  jtet.rowid=1   ";
                        } else if (requst["sjfw"] == "所有体检") {
                            // Every exam row is kept, and slsc rows are linked through dybid to
                            // the specific exam's sjid.
                            tables = $"{DbHelper._ET}.dbo.sj_jtet_kb_ettj jtet " +
                                $"inner join {DbHelper._ET}.dbo.sj_et_xse xse on xse.etid=jtet.etid " +
                                $"left join {DbHelper._ET}.dbo.sj_et_slsc slsc on jtet.sjid=slsc.dybid and slsc.zt=0";
                        }

                    } else {
                        // Same join as the "所有体检" branch, used when sjfw is absent.
                        tables = $"{DbHelper._ET}.dbo.sj_jtet_kb_ettj jtet " +
                            $"inner join {DbHelper._ET}.dbo.sj_et_xse xse on xse.etid=jtet.etid " +
                            $"left join {DbHelper._ET}.dbo.sj_et_slsc slsc on jtet.sjid=slsc.dybid and slsc.zt=0";
                    }
                    // Unprefixed columns such as qc, tjrq and jcjg-related fields resolve against
                    // whichever joined table owns them, so a column added to both sides would
                    // become ambiguous.
                    pk = $" qc,xss,xss_pj,jtet.jcjg,qd_pd,qd_qt,qd_qt_mx,sjid,jtet.etid,jtet.xm,jtet.xb,CONVERT(varchar, jtet.csrq, 23) as csrq,CONVERT(varchar, tjrq, 23) as tjrq,jtet.sznl,jtet.sc,jtet.nl,jtet.yl,jtet.tz,tz_lcpj1,tz_lcpj2,tz_lcpj6,sc_lcpj1,sc_lcpj2,sc_lcpj6,sgtz_lcpj1,sgtz_lcpj2,sgtz_lcpj6,jbsj,qdsj,jcdwmc,jcys_zj,tjlb,jtet.yeymc,jtet.bjmc";
                    // From here strWhere carries the combined filter, including the ybjsj and tjlb
                    // clauses.
                    strWhere = where;

                    if (!string.IsNullOrEmpty(requst["pxfs"])) {
                        if (requst["pxfs"] == "按年龄") {
                            // The chosen arrangement sets the sort fields for the rows. Any
                            // unlisted pxfs value keeps the sort fields already set.
                            orderfield = "jtet.nl";
                        }
                        if (requst["pxfs"] == "按幼儿园+班级") {
                            orderfield = "jtet.yeymc,jtet.bjmc";
                        }
                        if (requst["pxfs"] == "按幼儿园+班级+年龄") {
                            orderfield = "jtet.yeymc,jtet.bjmc,jtet.nl";
                        }
                    }
                    // keyfield "sjid" and the possibly overridden orderfield go to the same paging
                    // call as the other list. strGroupByWhere stays empty, so only the filter text
                    // is passed.
                    dt = JImportData.JGetDataSet(keyfield, tables, pk, rowStart, rowEnd, orderfield, ordertype, strWhere + strGroupByWhere);

                    dt.Dispose();
                    _json.Append(JString.DataSetToDataGrid(dt));
                    strCode = StatusCode._200;
                    strMsg = "数据获取成功";
                }
            } catch (Exception ex) {
                strMsg = JString.ReplaceAll(ex.Message.ToString());
            }
            // The response is wrapped the same way as tjbgdSearch, with trailing commas trimmed
            // from the grid JSON.
            return JString.CallBackCode(strCode, strMsg, "data", _json.ToString().TrimEnd(','));
        }

        /// <summary>
        /// 转义SQL字符串中的单引号
        /// </summary>
        private static string EscapeSqlLiteral(string value) {
            // Doubles each single quote so the value stays inside a quoted SQL literal, e.g. a'b
            // becomes a''b. Null is returned as null, so the interpolated text becomes empty.
            return value == null ? value : value.Replace("'", "''");
        }

        /// <summary>
        /// 排序字段只允许字母、数字、下划线和点
        /// </summary>
        private static bool IsSafeSqlName(string value) {
            // Accepts a name only if it is non-empty and every character is a letter, digit,
            // underscore or dot. "ettj.tjrq" passes, "tjrq desc" fails on the space, and null or
            // empty fails. char.IsLetterOrDigit also admits non-Latin letters.
            return !string.IsNullOrEmpty(value) && value.All(c => char.IsLetterOrDigit(c) || c == '_' || c == '.');
        }
    }
}
