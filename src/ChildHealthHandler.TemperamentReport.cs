/*
 * Serves two operator-checked JSON endpoints of the child health handler: a temperament assessment
 * report and a paged grid of method codes. Both read request values from requst and check
 * permission through AppCheckOperator. Each writes its data into the shared _json buffer, reports
 * status through the shared strCode and strMsg fields, and wraps the result with
 * JString.CallBackCode. The report runs two SQL queries and business-model lookups, compares the
 * assessment record with its scoring standard dimension by dimension, and appends each matching
 * remark text to one string. The grid builds a WHERE fragment and passes it, with paging bounds
 * and sort settings, to JImportData.JGetDataSet. Any exception is caught and only its cleaned
 * message is returned.
 */
using System;
using System.Linq;
using System.Web;
using System.Data;
using System.Text;
using System.Web.SessionState;

using Newtonsoft.Json.Linq;
using JGeneral;
using JDBGeneral;
using JObject = Newtonsoft.Json.Linq.JObject;
using JProperty = Newtonsoft.Json.Linq.JProperty;

namespace AppEtbj
{
    public partial class ChildHealthHandler
    {
        /// <summary>
        /// 获取气质测评报告数据
        /// </summary>
        /// <returns></returns>
        public String printQzcp()
        {
            // Builds a JObject with up to four properties in this order: jbxx (child and
            // assessment rows for pcid), pjz (standard values for lbid), bjzd (concatenated remark
            // text) and bzsm (the remark stored under key 1005). The last two are added only when
            // an assessment model is found for pcid; otherwise the reply still carries jbxx and
            // pjz. If the permission check fails, nothing is appended here, and the return carries
            // whatever strCode and strMsg the check set by reference.
            try
            {
                // The check is keyed on the assessment table name and the browse action. strCode
                // and strMsg are filled by reference, so a refusal still yields a callback.
                if (BusinessLogic.bLoginCzy.AppCheckOperator(currentOperator, "sj_etzqfz_rgcy_qzlb", "browse", ref strCode, ref strMsg))
                {
                    // Cleared so that a message left by the permission check does not reach a
                    // successful reply.
                    strMsg = string.Empty;
                    // Each property name is added once. JObject.Add throws on a duplicate name, so
                    // any new property needs its own key.
                    JObject jJson = new JObject();

                    // All three values may be null. pcid and lbid become empty strings before
                    // quoting, and a null type falls into the non-pcbg branch below.
                    string pcid = requst["pcid"];
                    string lbid = requst["lbid"];
                    string type = requst["type"];
                    DataModels.PersonAssessment mc_qzlb = new DataModels.PersonAssessment();

                    StringBuilder _sql = new StringBuilder();
                    // Joins each assessment row to its child record by etid and keeps only rows
                    // where both zt columns are 0. The CASE maps csqk_zc = 1 to one label and
                    // every other value, including null, to the other.
                    _sql.Append("select xse.xm,xse.xb,xse.csrq,case when xse.csqk_zc=1 then '是' else '否' end as zc,qzlx,lbmc,qzlb.*   ");
                    _sql.Append("from " + DbHelper._ET + ".dbo.sj_etzqfz_rgcy_qzlb qzlb ");
                    _sql.Append("inner join  " + DbHelper._ET + ".dbo.sj_et_xse xse on qzlb.etid=xse.etid  ");
                    _sql.Append("where qzlb.zt=0 and xse.zt=0    ");
                    // Single quotes are doubled so the value stays inside its SQL string literal.
                    // A missing pcid becomes '' and matches no row.
                    _sql.Append("and qzlb.pcid='" + (pcid ?? string.Empty).Replace("'", "''") + "' ");
                    // QueryArr returns the rows as a JArray, so jbxx is an array even when only
                    // one record matches.
                    JArray jsonbgbw = DbHelper.QueryArr(_sql.ToString());
                    jJson.Add(new JProperty("jbxx", jsonbgbw));

                    StringBuilder _sql2 = new StringBuilder();
                    // Only the nine average columns are selected. The same standard is loaded
                    // again below as mc_pjz for the comparisons, keyed on the same lbid.
                    _sql2.Append("select v1_pjz,v2_pjz,v3_pjz,v4_pjz,v5_pjz,v6_pjz,v7_pjz,v8_pjz,v9_pjz  ");
                    _sql2.Append("from " + DbHelper._ET + ".dbo.dm_etzqfz_qzcm where zt=0 and  lbid='" + (lbid ?? string.Empty).Replace("'", "''") + "' ");
                    JArray jsonlist = DbHelper.QueryArr(_sql2.ToString());
                    jJson.Add(new JProperty("pjz", jsonlist));

                    // The assessment model and the standard are loaded separately from the SQL
                    // above, keyed on the same pcid and lbid and passed the operator's yhid.
                    mc_qzlb = BusinessLogic.bSjetzqfzrgcyqzlb.GetModel(currentOperator.yhid, pcid);
                    DataModels.AssessmentStandard mc_pjz = new DataModels.AssessmentStandard();
                    mc_pjz = BusinessLogic.bDmetzqfzqzcm.GetModel(currentOperator.yhid, lbid);
                    DataModels.QualityRemarkItem mc_bjzd = new DataModels.QualityRemarkItem();

                    // Collects one line per matched remark, each shaped as 【label】：text followed
                    // by CRLF. The lines come in a fixed order: temperament type first, then
                    // dimensions 1 to 9.
                    string bjzd_ms = string.Empty;
                    // If no model is returned for pcid, neither bjzd nor bzsm is added. If mc_pjz
                    // or a remark lookup comes back null, reading its fields throws, and the catch
                    // reports that message instead.
                    if (mc_qzlb != null)
                    {
                        // The pcbg branch appends only bjzd. Every other type value, including
                        // null, also appends bjzd_ex after it.
                        if (type == "pcbg")//普测报告
                        {
                            // The type checks are separate ifs, but qzlx holds one value, so at
                            // most one of them adds a line. An unrecognised type adds none.
                            if (mc_qzlb.qzlx == "平易型")
                            {
                                mc_bjzd = BusinessLogic.bDmetzqfzbjzdqzlb.GetModel(currentOperator.yhid, "1001");
                                bjzd_ms = bjzd_ms + "【平易型】：" + mc_bjzd.bjzd + "\r\n";
                            }

                            if (mc_qzlb.qzlx == "麻烦性")
                            {
                                mc_bjzd = BusinessLogic.bDmetzqfzbjzdqzlb.GetModel(currentOperator.yhid, "1002");
                                bjzd_ms = bjzd_ms + "【麻烦性】：" + mc_bjzd.bjzd + "\r\n";
                            }

                            if (mc_qzlb.qzlx == "发动缓慢型")
                            {
                                mc_bjzd = BusinessLogic.bDmetzqfzbjzdqzlb.GetModel(currentOperator.yhid, "1003");
                                bjzd_ms = bjzd_ms + "【发动缓慢型】：" + mc_bjzd.bjzd + "\r\n";
                            }

                            // The two intermediate types share remark 1004, so the label comes
                            // from qzlx rather than a literal, which keeps the two apart in the
                            // text.
                            if (mc_qzlb.qzlx == "中间偏麻烦型" || mc_qzlb.qzlx == "中间偏容易型")
                            {
                                mc_bjzd = BusinessLogic.bDmetzqfzbjzdqzlb.GetModel(currentOperator.yhid, "1004");
                                bjzd_ms = bjzd_ms + "【" + mc_qzlb.qzlx + "】：" + mc_bjzd.bjzd + "\r\n";
                            }

                            // Each dimension score is compared with its standard: a higher score
                            // uses the key ending 01, a lower one the key ending 02, and an equal
                            // score adds nothing. Example: v1_jg 3.2 against v1_pjz 2.8 gives 3.2
                            // > 2.8, so remark 200101 is fetched and a line labelled with v1_jl is
                            // appended; the < test below then fails.
                            if (mc_qzlb.v1_jg > Convert.ToDecimal(mc_pjz.v1_pjz))
                            {
                                mc_bjzd = BusinessLogic.bDmetzqfzbjzdqzlb.GetModel(currentOperator.yhid, "200101");
                                bjzd_ms = bjzd_ms + "【" + mc_qzlb.v1_jl + "】：" + mc_bjzd.bjzd + "\r\n";
                            }
                            // The test is strictly less-than, so a score exactly on the standard
                            // matches neither this branch nor the one above.
                            if (mc_qzlb.v1_jg < Convert.ToDecimal(mc_pjz.v1_pjz))
                            {
                                mc_bjzd = BusinessLogic.bDmetzqfzbjzdqzlb.GetModel(currentOperator.yhid, "200102");
                                bjzd_ms = bjzd_ms + "【" + mc_qzlb.v1_jl + "】：" + mc_bjzd.bjzd + "\r\n";
                            }

                            // Dimensions 2 to 9 repeat the dimension 1 pattern. The middle digits
                            // of each remark key follow the dimension, and the label comes from
                            // that dimension's jl field.
                            if (mc_qzlb.v2_jg > Convert.ToDecimal(mc_pjz.v2_pjz))
                            {
                                mc_bjzd = BusinessLogic.bDmetzqfzbjzdqzlb.GetModel(currentOperator.yhid, "200201");
                                bjzd_ms = bjzd_ms + "【" + mc_qzlb.v2_jl + "】：" + mc_bjzd.bjzd + "\r\n";
                            }
                            if (mc_qzlb.v2_jg < Convert.ToDecimal(mc_pjz.v2_pjz))
                            {
                                mc_bjzd = BusinessLogic.bDmetzqfzbjzdqzlb.GetModel(currentOperator.yhid, "200202");
                                bjzd_ms = bjzd_ms + "【" + mc_qzlb.v2_jl + "】：" + mc_bjzd.bjzd + "\r\n";
                            }

                            if (mc_qzlb.v3_jg > Convert.ToDecimal(mc_pjz.v3_pjz))
                            {
                                mc_bjzd = BusinessLogic.bDmetzqfzbjzdqzlb.GetModel(currentOperator.yhid, "200301");
                                bjzd_ms = bjzd_ms + "【" + mc_qzlb.v3_jl + "】：" + mc_bjzd.bjzd + "\r\n";
                            }
                            if (mc_qzlb.v3_jg < Convert.ToDecimal(mc_pjz.v3_pjz))
                            {
                                mc_bjzd = BusinessLogic.bDmetzqfzbjzdqzlb.GetModel(currentOperator.yhid, "200302");
                                bjzd_ms = bjzd_ms + "【" + mc_qzlb.v3_jl + "】：" + mc_bjzd.bjzd + "\r\n";
                            }

                            if (mc_qzlb.v4_jg > Convert.ToDecimal(mc_pjz.v4_pjz))
                            {
                                mc_bjzd = BusinessLogic.bDmetzqfzbjzdqzlb.GetModel(currentOperator.yhid, "200401");
                                bjzd_ms = bjzd_ms + "【" + mc_qzlb.v4_jl + "】：" + mc_bjzd.bjzd + "\r\n";
                            }
                            if (mc_qzlb.v4_jg < Convert.ToDecimal(mc_pjz.v4_pjz))
                            {
                                mc_bjzd = BusinessLogic.bDmetzqfzbjzdqzlb.GetModel(currentOperator.yhid, "200402");
                                bjzd_ms = bjzd_ms + "【" + mc_qzlb.v4_jl + "】：" + mc_bjzd.bjzd + "\r\n";
                            }

                            if (mc_qzlb.v5_jg > Convert.ToDecimal(mc_pjz.v5_pjz))
                            {
                                mc_bjzd = BusinessLogic.bDmetzqfzbjzdqzlb.GetModel(currentOperator.yhid, "200501");
                                bjzd_ms = bjzd_ms + "【" + mc_qzlb.v5_jl + "】：" + mc_bjzd.bjzd + "\r\n";
                            }
                            if (mc_qzlb.v5_jg < Convert.ToDecimal(mc_pjz.v5_pjz))
                            {
                                mc_bjzd = BusinessLogic.bDmetzqfzbjzdqzlb.GetModel(currentOperator.yhid, "200502");
                                bjzd_ms = bjzd_ms + "【" + mc_qzlb.v5_jl + "】：" + mc_bjzd.bjzd + "\r\n";
                            }

                            if (mc_qzlb.v6_jg > Convert.ToDecimal(mc_pjz.v6_pjz))
                            {
                                mc_bjzd = BusinessLogic.bDmetzqfzbjzdqzlb.GetModel(currentOperator.yhid, "200601");
                                bjzd_ms = bjzd_ms + "【" + mc_qzlb.v6_jl + "】：" + mc_bjzd.bjzd + "\r\n";
                            }
                            if (mc_qzlb.v6_jg < Convert.ToDecimal(mc_pjz.v6_pjz))
                            {
                                mc_bjzd = BusinessLogic.bDmetzqfzbjzdqzlb.GetModel(currentOperator.yhid, "200602");
                                bjzd_ms = bjzd_ms + "【" + mc_qzlb.v6_jl + "】：" + mc_bjzd.bjzd + "\r\n";
                            }

                            if (mc_qzlb.v7_jg > Convert.ToDecimal(mc_pjz.v7_pjz))
                            {
                                mc_bjzd = BusinessLogic.bDmetzqfzbjzdqzlb.GetModel(currentOperator.yhid, "200701");
                                bjzd_ms = bjzd_ms + "【" + mc_qzlb.v7_jl + "】：" + mc_bjzd.bjzd + "\r\n";
                            }
                            if (mc_qzlb.v7_jg < Convert.ToDecimal(mc_pjz.v7_pjz))
                            {
                                mc_bjzd = BusinessLogic.bDmetzqfzbjzdqzlb.GetModel(currentOperator.yhid, "200702");
                                bjzd_ms = bjzd_ms + "【" + mc_qzlb.v7_jl + "】：" + mc_bjzd.bjzd + "\r\n";
                            }

                            if (mc_qzlb.v8_jg > Convert.ToDecimal(mc_pjz.v8_pjz))
                            {
                                mc_bjzd = BusinessLogic.bDmetzqfzbjzdqzlb.GetModel(currentOperator.yhid, "200801");
                                bjzd_ms = bjzd_ms + "【" + mc_qzlb.v8_jl + "】：" + mc_bjzd.bjzd + "\r\n";
                            }
                            if (mc_qzlb.v8_jg < Convert.ToDecimal(mc_pjz.v8_pjz))
                            {
                                mc_bjzd = BusinessLogic.bDmetzqfzbjzdqzlb.GetModel(currentOperator.yhid, "200802");
                                bjzd_ms = bjzd_ms + "【" + mc_qzlb.v8_jl + "】：" + mc_bjzd.bjzd + "\r\n";
                            }

                            if (mc_qzlb.v9_jg > Convert.ToDecimal(mc_pjz.v9_pjz))
                            {
                                mc_bjzd = BusinessLogic.bDmetzqfzbjzdqzlb.GetModel(currentOperator.yhid, "200901");
                                bjzd_ms = bjzd_ms + "【" + mc_qzlb.v9_jl + "】：" + mc_bjzd.bjzd + "\r\n";
                            }
                            if (mc_qzlb.v9_jg < Convert.ToDecimal(mc_pjz.v9_pjz))
                            {
                                mc_bjzd = BusinessLogic.bDmetzqfzbjzdqzlb.GetModel(currentOperator.yhid, "200902");
                                bjzd_ms = bjzd_ms + "【" + mc_qzlb.v9_jl + "】：" + mc_bjzd.bjzd + "\r\n";
                            }
                        }
                        else
                        {
                            // Uses the same selection rules as the pcbg branch. The only
                            // difference is the extension text appended after each remark.
                            if (mc_qzlb.qzlx == "平易型")
                            {
                                mc_bjzd = BusinessLogic.bDmetzqfzbjzdqzlb.GetModel(currentOperator.yhid, "1001");
                                // A null bjzd_ex contributes nothing to the line, so the result
                                // then matches the pcbg wording.
                                bjzd_ms = bjzd_ms + "【平易型】：" + mc_bjzd.bjzd + (mc_bjzd.bjzd_ex == null ? "" : mc_bjzd.bjzd_ex) + "\r\n";
                            }

                            if (mc_qzlb.qzlx == "麻烦性")
                            {
                                mc_bjzd = BusinessLogic.bDmetzqfzbjzdqzlb.GetModel(currentOperator.yhid, "1002");
                                bjzd_ms = bjzd_ms + "【麻烦性】：" + mc_bjzd.bjzd + (mc_bjzd.bjzd_ex == null ? "" : mc_bjzd.bjzd_ex) + "\r\n";
                            }

                            if (mc_qzlb.qzlx == "发动缓慢型")
                            {
                                mc_bjzd = BusinessLogic.bDmetzqfzbjzdqzlb.GetModel(currentOperator.yhid, "1003");
                                bjzd_ms = bjzd_ms + "【发动缓慢型】：" + mc_bjzd.bjzd + (mc_bjzd.bjzd_ex == null ? "" : mc_bjzd.bjzd_ex) + "\r\n";
                            }

                            if (mc_qzlb.qzlx == "中间偏麻烦型" || mc_qzlb.qzlx == "中间偏容易型")
                            {
                                mc_bjzd = BusinessLogic.bDmetzqfzbjzdqzlb.GetModel(currentOperator.yhid, "1004");
                                bjzd_ms = bjzd_ms + "【" + mc_qzlb.qzlx + "】：" + mc_bjzd.bjzd + (mc_bjzd.bjzd_ex == null ? "" : mc_bjzd.bjzd_ex) + "\r\n";
                            }

                            // Follows the same comparison rules as above: strictly greater picks
                            // the 01 key, strictly less picks the 02 key, and an equal score adds
                            // no line.
                            if (mc_qzlb.v1_jg > Convert.ToDecimal(mc_pjz.v1_pjz))
                            {
                                mc_bjzd = BusinessLogic.bDmetzqfzbjzdqzlb.GetModel(currentOperator.yhid, "200101");
                                bjzd_ms = bjzd_ms + "【" + mc_qzlb.v1_jl + "】：" + mc_bjzd.bjzd + (mc_bjzd.bjzd_ex == null ? "" : mc_bjzd.bjzd_ex) + "\r\n";
                            }
                            if (mc_qzlb.v1_jg < Convert.ToDecimal(mc_pjz.v1_pjz))
                            {
                                mc_bjzd = BusinessLogic.bDmetzqfzbjzdqzlb.GetModel(currentOperator.yhid, "200102");
                                bjzd_ms = bjzd_ms + "【" + mc_qzlb.v1_jl + "】：" + mc_bjzd.bjzd + (mc_bjzd.bjzd_ex == null ? "" : mc_bjzd.bjzd_ex) + "\r\n";
                            }

                            if (mc_qzlb.v2_jg > Convert.ToDecimal(mc_pjz.v2_pjz))
                            {
                                mc_bjzd = BusinessLogic.bDmetzqfzbjzdqzlb.GetModel(currentOperator.yhid, "200201");
                                bjzd_ms = bjzd_ms + "【" + mc_qzlb.v2_jl + "】：" + mc_bjzd.bjzd + (mc_bjzd.bjzd_ex == null ? "" : mc_bjzd.bjzd_ex) + "\r\n";
                            }
                            if (mc_qzlb.v2_jg < Convert.ToDecimal(mc_pjz.v2_pjz))
                            {
                                mc_bjzd = BusinessLogic.bDmetzqfzbjzdqzlb.GetModel(currentOperator.yhid, "200202");
                                bjzd_ms = bjzd_ms + "【" + mc_qzlb.v2_jl + "】：" + mc_bjzd.bjzd + (mc_bjzd.bjzd_ex == null ? "" : mc_bjzd.bjzd_ex) + "\r\n";
                            }

                            if (mc_qzlb.v3_jg > Convert.ToDecimal(mc_pjz.v3_pjz))
                            {
                                mc_bjzd = BusinessLogic.bDmetzqfzbjzdqzlb.GetModel(currentOperator.yhid, "200301");
                                bjzd_ms = bjzd_ms + "【" + mc_qzlb.v3_jl + "】：" + mc_bjzd.bjzd + (mc_bjzd.bjzd_ex == null ? "" : mc_bjzd.bjzd_ex) + "\r\n";
                            }
                            if (mc_qzlb.v3_jg < Convert.ToDecimal(mc_pjz.v3_pjz))
                            {
                                mc_bjzd = BusinessLogic.bDmetzqfzbjzdqzlb.GetModel(currentOperator.yhid, "200302");
                                bjzd_ms = bjzd_ms + "【" + mc_qzlb.v3_jl + "】：" + mc_bjzd.bjzd + (mc_bjzd.bjzd_ex == null ? "" : mc_bjzd.bjzd_ex) + "\r\n";
                            }

                            if (mc_qzlb.v4_jg > Convert.ToDecimal(mc_pjz.v4_pjz))
                            {
                                mc_bjzd = BusinessLogic.bDmetzqfzbjzdqzlb.GetModel(currentOperator.yhid, "200401");
                                bjzd_ms = bjzd_ms + "【" + mc_qzlb.v4_jl + "】：" + mc_bjzd.bjzd + (mc_bjzd.bjzd_ex == null ? "" : mc_bjzd.bjzd_ex) + "\r\n";
                            }
                            if (mc_qzlb.v4_jg < Convert.ToDecimal(mc_pjz.v4_pjz))
                            {
                                mc_bjzd = BusinessLogic.bDmetzqfzbjzdqzlb.GetModel(currentOperator.yhid, "200402");
                                bjzd_ms = bjzd_ms + "【" + mc_qzlb.v4_jl + "】：" + mc_bjzd.bjzd + (mc_bjzd.bjzd_ex == null ? "" : mc_bjzd.bjzd_ex) + "\r\n";
                            }

                            if (mc_qzlb.v5_jg > Convert.ToDecimal(mc_pjz.v5_pjz))
                            {
                                mc_bjzd = BusinessLogic.bDmetzqfzbjzdqzlb.GetModel(currentOperator.yhid, "200501");
                                bjzd_ms = bjzd_ms + "【" + mc_qzlb.v5_jl + "】：" + mc_bjzd.bjzd + (mc_bjzd.bjzd_ex == null ? "" : mc_bjzd.bjzd_ex) + "\r\n";
                            }
                            if (mc_qzlb.v5_jg < Convert.ToDecimal(mc_pjz.v5_pjz))
                            {
                                mc_bjzd = BusinessLogic.bDmetzqfzbjzdqzlb.GetModel(currentOperator.yhid, "200502");
                                bjzd_ms = bjzd_ms + "【" + mc_qzlb.v5_jl + "】：" + mc_bjzd.bjzd + (mc_bjzd.bjzd_ex == null ? "" : mc_bjzd.bjzd_ex) + "\r\n";
                            }

                            if (mc_qzlb.v6_jg > Convert.ToDecimal(mc_pjz.v6_pjz))
                            {
                                mc_bjzd = BusinessLogic.bDmetzqfzbjzdqzlb.GetModel(currentOperator.yhid, "200601");
                                bjzd_ms = bjzd_ms + "【" + mc_qzlb.v6_jl + "】：" + mc_bjzd.bjzd + (mc_bjzd.bjzd_ex == null ? "" : mc_bjzd.bjzd_ex) + "\r\n";
                            }
                            if (mc_qzlb.v6_jg < Convert.ToDecimal(mc_pjz.v6_pjz))
                            {
                                mc_bjzd = BusinessLogic.bDmetzqfzbjzdqzlb.GetModel(currentOperator.yhid, "200602");
                                bjzd_ms = bjzd_ms + "【" + mc_qzlb.v6_jl + "】：" + mc_bjzd.bjzd + (mc_bjzd.bjzd_ex == null ? "" : mc_bjzd.bjzd_ex) + "\r\n";
                            }

                            if (mc_qzlb.v7_jg > Convert.ToDecimal(mc_pjz.v7_pjz))
                            {
                                mc_bjzd = BusinessLogic.bDmetzqfzbjzdqzlb.GetModel(currentOperator.yhid, "200701");
                                bjzd_ms = bjzd_ms + "【" + mc_qzlb.v7_jl + "】：" + mc_bjzd.bjzd + (mc_bjzd.bjzd_ex == null ? "" : mc_bjzd.bjzd_ex) + "\r\n";
                            }
                            if (mc_qzlb.v7_jg < Convert.ToDecimal(mc_pjz.v7_pjz))
                            {
                                mc_bjzd = BusinessLogic.bDmetzqfzbjzdqzlb.GetModel(currentOperator.yhid, "200702");
                                bjzd_ms = bjzd_ms + "【" + mc_qzlb.v7_jl + "】：" + mc_bjzd.bjzd + (mc_bjzd.bjzd_ex == null ? "" : mc_bjzd.bjzd_ex) + "\r\n";
                            }

                            if (mc_qzlb.v8_jg > Convert.ToDecimal(mc_pjz.v8_pjz))
                            {
                                mc_bjzd = BusinessLogic.bDmetzqfzbjzdqzlb.GetModel(currentOperator.yhid, "200801");
                                bjzd_ms = bjzd_ms + "【" + mc_qzlb.v8_jl + "】：" + mc_bjzd.bjzd + (mc_bjzd.bjzd_ex == null ? "" : mc_bjzd.bjzd_ex) + "\r\n";
                            }
                            if (mc_qzlb.v8_jg < Convert.ToDecimal(mc_pjz.v8_pjz))
                            {
                                mc_bjzd = BusinessLogic.bDmetzqfzbjzdqzlb.GetModel(currentOperator.yhid, "200802");
                                bjzd_ms = bjzd_ms + "【" + mc_qzlb.v8_jl + "】：" + mc_bjzd.bjzd + (mc_bjzd.bjzd_ex == null ? "" : mc_bjzd.bjzd_ex) + "\r\n";
                            }

                            if (mc_qzlb.v9_jg > Convert.ToDecimal(mc_pjz.v9_pjz))
                            {
                                mc_bjzd = BusinessLogic.bDmetzqfzbjzdqzlb.GetModel(currentOperator.yhid, "200901");
                                bjzd_ms = bjzd_ms + "【" + mc_qzlb.v9_jl + "】：" + mc_bjzd.bjzd + (mc_bjzd.bjzd_ex == null ? "" : mc_bjzd.bjzd_ex) + "\r\n";
                            }
                            if (mc_qzlb.v9_jg < Convert.ToDecimal(mc_pjz.v9_pjz))
                            {
                                mc_bjzd = BusinessLogic.bDmetzqfzbjzdqzlb.GetModel(currentOperator.yhid, "200902");
                                bjzd_ms = bjzd_ms + "【" + mc_qzlb.v9_jl + "】：" + mc_bjzd.bjzd + (mc_bjzd.bjzd_ex == null ? "" : mc_bjzd.bjzd_ex) + "\r\n";
                            }

                        }



                        // Added after both branches, so bjzd is present whenever a model was
                        // found. It is an empty string when no rule matched.
                        jJson.Add(new JProperty("bjzd", bjzd_ms));

                        // Remark 1005 is fetched regardless of type or scores and returned as
                        // bzsm, using only its bjzd text.
                        mc_bjzd = BusinessLogic.bDmetzqfzbjzdqzlb.GetModel(currentOperator.yhid, "1005");
                        jJson.Add(new JProperty("bzsm", mc_bjzd.bjzd));

                    }

                    // The serialized object is appended to the shared buffer, and CallBackCode
                    // later receives the whole buffer text.
                    _json.Append(JsonHelper.SerializeObject(jJson));
                    strCode = StatusCode._200;
                    strMsg = "数据获取成功";




                }
            }
            catch (Exception ex)
            {
                // The exception message passes through JString.ReplaceAll before it is returned.
                // strCode keeps whatever value it held when the exception was thrown.
                strMsg = JString.ReplaceAll(ex.Message);
            }
            // Trailing commas are trimmed from the buffer text before it is placed under the data
            // key.
            return JString.CallBackCode(strCode, strMsg, "data", _json.ToString().TrimEnd(','));
        }


        /// <summary>
        /// 方法代码分页列表
        /// </summary>
        /// <returns></returns>
        public String GetDispatchCodeGrid()
        {
            // Returns one page of the method code table, filtered by optional mc and lb values and
            // ordered by xh ascending, with xmid passed as the key column. Permission failure,
            // paging and error handling follow the same shared-field pattern as printQzcp.
            try
            {
                // Permission is checked against the method code table with the browse action. On
                // refusal, the ref outputs are returned as the check set them.
                if (BusinessLogic.bLoginCzy.AppCheckOperator(currentOperator, "dm_etzqfz_pcffdm", "browse", ref strCode, ref strMsg))
                {
                    strMsg = string.Empty;
                    string tableL = string.Empty;
                    string fields = string.Empty;

                    StringBuilder _where = new StringBuilder();
                    // Without a page value, the _pageCurrent already held is kept. A non-numeric
                    // value makes Convert.ToInt32 throw, and the catch turns that into an error
                    // message.
                    if (!String.IsNullOrEmpty(requst["page"]))
                    {
                        _pageCurrent = Convert.ToInt32(requst["page"]);
                    }
                    // Rows are numbered from 1. Example: with page 3 and a _pageSize of 20,
                    // rowStart is 41 and rowEnd is 60. A page of 0 or less leaves rowStart and
                    // rowEnd at their earlier values.
                    if (_pageCurrent > 0)
                    {
                        rowStart = (_pageCurrent - 1) * _pageSize + 1;
                        rowEnd = _pageCurrent * _pageSize;
                    }
                    DataSet ds = new DataSet();

                    // Values are enclosed in doubled quotes, and each embedded quote becomes four,
                    // one quoting level deeper than the literals in printQzcp. Each condition
                    // starts with and, and this text is exactly what JGetDataSet receives.
                    if (!String.IsNullOrEmpty(requst["mc"]))
                    {
                        _where.Append(" and mc=''" + requst["mc"].Replace("'", "''''") + "''");
                    }
                    if (!String.IsNullOrEmpty(requst["lb"]))
                    {
                        // The lb value is matched against either fldm or lb, so one request value
                        // filters on both columns.
                        _where.Append(" and (fldm=''" + requst["lb"].Replace("'", "''''") + "'' or lb=''" + requst["lb"].Replace("'", "''''") + "'')");
                    }

                    // Every column is selected. tableL carries the database prefix from
                    // DbHelper._ET, like the queries in printQzcp.
                    tableL = DbHelper._ET + ".dbo.dm_etzqfz_pcffdm";
                    fields = "* ";

                    // Paging bounds, sort column and direction, and the WHERE fragment are passed
                    // by position; the inline comments name each argument.
                    ds = JImportData.JGetDataSet(
                        "xmid", //主键Id
                        tableL, //表名
                        fields, //数据段
                        rowStart, //页面赋值参数
                        rowEnd, //页面赋值参数
                        "xh", //排序列名
                        "asc", //排序规则
                        _where.ToString()//搜索条件
                        );
                    //查询后记得释放内存
                    ds.Dispose();
                    // The first table holds the page rows. All of them, from index 0 to its row
                    // count, are converted to grid JSON and appended to _json.
                    _json.Append(JString.DataTableToDataGrid(ds.Tables[0], 0, ds.Tables[0].Rows.Count));
                    strCode = StatusCode._200;
                    strMsg = "数据获取成功";
                }
            }
            catch (Exception ex)
            {
                // As in printQzcp, only the cleaned message is kept, and strCode is not reset
                // here.
                strMsg = JString.ReplaceAll(ex.Message);
            }
            // Uses the same reply wrapper and comma trimming as printQzcp.
            return JString.CallBackCode(strCode, strMsg, "data", _json.ToString().TrimEnd(','));
        }



    }


}
