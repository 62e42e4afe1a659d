/*
 * Scores a child's temperament assessment across nine dimensions and lists guidance items, as two
 * request handlers that share the ChildHealthHandler state (requst, strCode, strMsg, _json).
 * ScoreAssessment compares each dimension's score with the mean in a standard record loaded by
 * lbid and labels it high, low or middle. It turns the results for dimensions v2 to v6 into five
 * flags that choose a temperament type. It has two paths: when a stored assessment exists for
 * pcid, it takes scores from a stored procedure and writes them back to the database; otherwise it
 * averages answers posted as JSON in the data field and returns them without saving.
 * GetCriteriaList reads the guidance table, filtered by optional wd and lb values, and both
 * methods return their payload through JString.CallBackCode.
 */
using System;
using System.Data;
using System.Linq;
using System.Text;
using System.Web;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using JGeneral;
using JDBGeneral;
namespace AppEtbj
{
    /// <summary>
    /// 儿童发展评估系统数据搜集网络版
    /// </summary>
    public partial class ChildHealthHandler
    {
        /// <summary>
        /// 算前征评分
        /// </summary>
        /// <returns></returns>
        public string ScoreAssessment()
        {
            try
            {
                // AppCheckOperator sets strCode and strMsg through ref; when it refuses, nothing
                // below runs and those values, with whatever _json holds, become the response.
                if (BusinessLogic.bLoginCzy.AppCheckOperator(this.currentOperator, "dm_etzqfz_pcffdm", "browse", ref strCode, ref strMsg))
                {
                    // Clears any message left by the permission check, so only this method's
                    // outcome is reported.
                    strMsg = string.Empty;
                    // obj collects results only on the JSON path; the database path leaves it
                    // empty.
                    JObject obj = new JObject();
                    // pcid picks a stored assessment and lbid the standard template; either may be
                    // missing, and that decides which branch below runs.
                    string pcId = requst["pcid"];
                    string lbId = requst["lbid"];
                    DataModels.PersonAssessment ent = new DataModels.PersonAssessment();
                    // When ent is null or pcid is empty, the JSON path further down is taken
                    // instead of the database path.
                    ent = BusinessLogic.bSjetzqfzrgcyqzlb.GetModel(this.currentOperator.yhid, pcId);
                    // Five temperament flags: v1 through v5 hold the outcome of dimensions v2
                    // through v6 in turn. Each is 0 when the score is above the standard mean, 1
                    // when below, and stays -1 on a tie, so a tie never satisfies the all-1 or
                    // all-0 types.
                    int v1 = -1, v2 = -1, v3 = -1, v4 = -1, v5 = -1;//判断脾气类型，-1为中等
                    DataModels.AssessmentStandard ent2 = new DataModels.AssessmentStandard();
                    // ent2 holds the per-dimension means v1_pjz to v9_pjz that every score is
                    // compared against.
                    ent2 = BusinessLogic.bDmetzqfzqzcm.GetModel(this.currentOperator.yhid, lbId);
                    // A missing standard is flagged here, but control still falls through; the
                    // final else then replaces this message with its own 400 text.
                    if (ent2 == null)//不存在 返回400
                    {
                        strCode = JGeneral.StatusCode._400;
                        strMsg = "未找到对应的标准模版";
                    }
                    // Database path: needs a stored assessment, a standard and a non-empty pcid.
                    if (ent != null && ent2 != null && !string.IsNullOrEmpty(pcId))
                    {
                        // The stored procedure returns the dimension scores for pcid in columns v1
                        // to v9; single quotes are doubled so the id stays inside the SQL string
                        // literal.
                        DataSet ds = JDBGeneral.DbHelper.Query("exec " + DbHelper._ET + ".dbo.proc_qzcppf '" + pcId.Replace("'", "''") + "'");
                        ds.Dispose();
                        // Each row overwrites the same fields on ent, so with several rows the
                        // last row's values are saved. A dimension that ties in a later row leaves
                        // the flag from an earlier row unchanged.
                        foreach (DataRow row in ds.Tables[0].Rows)
                        {
                            // Each dimension stores its raw score in vN_jg and a label in vN_jl:
                            // above the mean gives the high label, below gives the low label, and
                            // equal gives 中等. For example, a v1 of 12.5 against a mean of 10
                            // stores 12.5 and 高【偏高】.
                            if (row["v1"] != null)
                            {
                                ent.v1_jg = Convert.ToDecimal(row["v1"]);
                                if (Convert.ToDecimal(row["v1"]) > Convert.ToDecimal(ent2.v1_pjz))
                                    ent.v1_jl = "高【偏高】";
                                else if (Convert.ToDecimal(row["v1"]) < Convert.ToDecimal(ent2.v1_pjz))
                                    ent.v1_jl = "低【偏低】";
                                else ent.v1_jl = "中等";
                            }
                            // From this dimension up to v6, the comparison also sets a temperament
                            // flag shifted down by one: v2 drives flag v1, v3 drives flag v2, and
                            // so on until v6 drives flag v5.
                            if (row["v2"] != null)
                            {
                                ent.v2_jg = Convert.ToDecimal(row["v2"]);
                                if (Convert.ToDecimal(row["v2"]) > Convert.ToDecimal(ent2.v2_pjz))
                                {
                                    ent.v2_jl = "无节律【偏高】";
                                    v1 = 0;
                                }
                                else if (Convert.ToDecimal(row["v2"]) < Convert.ToDecimal(ent2.v2_pjz))
                                {
                                    ent.v2_jl = "很节律【偏低】";
                                    v1 = 1;
                                }
                                else ent.v2_jl = "中等";
                            }
                            if (row["v3"] != null)
                            {
                                ent.v3_jg = Convert.ToDecimal(row["v3"]);
                                if (Convert.ToDecimal(row["v3"]) > Convert.ToDecimal(ent2.v3_pjz))
                                {
                                    ent.v3_jl = "退缩【偏高】";
                                    v2 = 0;
                                }
                                else if (Convert.ToDecimal(row["v3"]) < Convert.ToDecimal(ent2.v3_pjz))
                                {
                                    ent.v3_jl = "接触【偏低】";
                                    v2 = 1;
                                }
                                else ent.v3_jl = "中等";
                            }
                            if (row["v4"] != null)
                            {
                                ent.v4_jg = Convert.ToDecimal(row["v4"]);
                                if (Convert.ToDecimal(row["v4"]) > Convert.ToDecimal(ent2.v4_pjz))
                                {
                                    ent.v4_jl = "慢【偏高】";
                                    v3 = 0;
                                }
                                else if (Convert.ToDecimal(row["v4"]) < Convert.ToDecimal(ent2.v4_pjz))
                                {
                                    ent.v4_jl = "易适应【偏低】";
                                    v3 = 1;
                                }
                                else ent.v4_jl = "中等";
                            }
                            if (row["v5"] != null)
                            {
                                ent.v5_jg = Convert.ToDecimal(row["v5"]);
                                if (Convert.ToDecimal(row["v5"]) > Convert.ToDecimal(ent2.v5_pjz))
                                {
                                    ent.v5_jl = "强烈【偏高】";
                                    v4 = 0;
                                }
                                else if (Convert.ToDecimal(row["v5"]) < Convert.ToDecimal(ent2.v5_pjz))
                                {
                                    ent.v5_jl = "温和【偏低】";
                                    v4 = 1;
                                }
                                else ent.v5_jl = "中等";
                            }
                            // v6 is the last dimension that feeds a flag; v7 to v9 get only a
                            // score and a label.
                            if (row["v6"] != null)
                            {
                                ent.v6_jg = Convert.ToDecimal(row["v6"]);
                                if (Convert.ToDecimal(row["v6"]) > Convert.ToDecimal(ent2.v6_pjz))
                                {
                                    ent.v6_jl = "消极【偏高】";
                                    v5 = 0;
                                }
                                else if (Convert.ToDecimal(row["v6"]) < Convert.ToDecimal(ent2.v6_pjz))
                                {
                                    ent.v6_jl = "积极【偏低】";
                                    v5 = 1;
                                }
                                else ent.v6_jl = "中等";
                            }
                            if (row["v7"] != null)
                            {
                                ent.v7_jg = Convert.ToDecimal(row["v7"]);
                                if (Convert.ToDecimal(row["v7"]) > Convert.ToDecimal(ent2.v7_pjz))
                                    ent.v7_jl = "不持久【偏高】";
                                else if (Convert.ToDecimal(row["v7"]) < Convert.ToDecimal(ent2.v7_pjz))
                                    ent.v7_jl = "持久【偏低】";
                                else ent.v7_jl = "中等";
                            }
                            if (row["v8"] != null)
                            {
                                ent.v8_jg = Convert.ToDecimal(row["v8"]);
                                if (Convert.ToDecimal(row["v8"]) > Convert.ToDecimal(ent2.v8_pjz))
                                    ent.v8_jl = "不易转移【偏高】";
                                else if (Convert.ToDecimal(row["v8"]) < Convert.ToDecimal(ent2.v8_pjz))
                                    ent.v8_jl = "已转移【偏低】";
                                else ent.v8_jl = "中等";
                            }
                            if (row["v9"] != null)
                            {
                                ent.v9_jg = Convert.ToDecimal(row["v9"]);
                                if (Convert.ToDecimal(row["v9"]) > Convert.ToDecimal(ent2.v9_pjz))
                                    ent.v9_jl = " 低阈值【偏高】";
                                else if (Convert.ToDecimal(row["v9"]) < Convert.ToDecimal(ent2.v9_pjz))
                                    ent.v9_jl = "低阈值【偏低】";
                                else ent.v9_jl = "中等";
                            }
                            // wb is set true for each row processed; if the procedure returns no
                            // rows, it is not touched here.
                            ent.wb = true;
                        }
                        //计算脾气类型
                        if (ent.v1_jl != null && ent.v2_jl != null && ent.v3_jl != null && ent.v4_jl != null && ent.v5_jl != null && ent.v6_jl != null && ent.v7_jl != null && ent.v8_jl != null && ent.v9_jl != null)
                        {
                            // The type is computed only when all nine labels on ent are non-null,
                            // whether the loop set them or they were already loaded. The branches
                            // are checked in order and the first match wins.
                            if (v1 == 1 && v2 == 1 && v3 == 1 && v4 == 1 && v5 == 1)
                            {
                                ent.qzlx = "平易型";
                            }
                            else if (v1 == 0 && v2 == 0 && v3 == 0 && v4 == 0 && v5 == 0)
                            {
                                // Every flagged dimension was above its mean.
                                ent.qzlx = "麻烦性";
                            }
                            else if (v2 == 0 && v3 == 0 && v4 == 1 && v5 == 0)
                            {
                                // Flag v1 is not checked here, so flags -1,0,0,1,0 skip the first
                                // two branches and still land on 发动缓慢型.
                                ent.qzlx = "发动缓慢型";
                            }
                            else if (v4 == 1)
                            {
                                // Reached whenever flag v4 is 1 (dimension v5 below its mean) and
                                // no earlier branch matched; for example, flags 1,1,0,1,1 land
                                // here.
                                ent.qzlx = "中间偏麻烦型";
                            }
                            else
                            {
                                // Every remaining combination, meaning any in which flag v4 is 0
                                // or -1 and neither of the first two branches matched.
                                ent.qzlx = "中间偏容易型";
                            }
                        }
                        else
                        {
                            // An incomplete label set is saved with an empty type.
                            ent.qzlx = "";
                        }
                        // Saves ent, including the scores, labels, wb and qzlx set above, through
                        // the SQL that UpdateSql builds from it; nothing is added to _json on this
                        // path.
                        DbHelper.ExecuteSql(BusinessLogic.bSjetzqfzrgcyqzlb.UpdateSql(ent));
                        strCode = JGeneral.StatusCode._200;
                        strMsg = "数据评测成功";
                    }
                    else if (ent2 != null)
                    {
                        // JSON path: taken when a standard exists but no stored assessment was
                        // found or pcid is empty. data is read as an array of answer items
                        // carrying dm, pf and bsy.
                        string data = requst["data"];//接受评测的json数据

                        // A null data makes the parse throw, an empty one gives null that fails at
                        // the foreach, and a non-array payload fails the cast; each case ends in
                        // the catch below.
                        JArray ja = (JArray)JsonConvert.DeserializeObject(data);//json序列化成JArray
                        // For each dimension, vNfz counts the answers used and vNfz_n sums their
                        // pf values; both are decimal, so the later division keeps fractions.
                        decimal v1fz = 0, v1fz_n = 0, v2fz = 0, v2fz_n = 0, v3fz = 0, v3fz_n = 0;//9维度考试分值
                        decimal v4fz = 0, v4fz_n = 0, v5fz = 0, v5fz_n = 0, v6fz = 0, v6fz_n = 0;
                        decimal v7fz = 0, v7fz_n = 0, v8fz = 0, v8fz_n = 0, v9fz = 0, v9fz_n = 0;
                        // An item counts only when dm names a dimension, pf is non-empty and bsy's
                        // text is not exactly true. A missing dm, pf or bsy property, or a pf that
                        // is not an integer, throws and ends in the catch.
                        foreach (JToken item in ja)//遍历JArray取值
                        {
                            // Each dm is tested against all nine names independently; an item
                            // whose dm matches none of them is ignored.
                            if (item["dm"].ToString() == "v1")//取v1值
                            {
                                if (!string.IsNullOrEmpty(item["pf"].ToString()))
                                {
                                    if (item["bsy"].ToString() != "true")
                                    {
                                        ++v1fz;
                                        v1fz_n += Convert.ToInt32(item["pf"].ToString());
                                    }
                                }
                            }
                            if (item["dm"].ToString() == "v2")
                            {
                                if (!string.IsNullOrEmpty(item["pf"].ToString()))
                                {
                                    if (item["bsy"].ToString() != "true")
                                    {
                                        ++v2fz;
                                        v2fz_n += Convert.ToInt32(item["pf"].ToString());
                                    }
                                }
                            }
                            if (item["dm"].ToString() == "v3")
                            {
                                if (!string.IsNullOrEmpty(item["pf"].ToString()))
                                {
                                    if (item["bsy"].ToString() != "true")
                                    {
                                        ++v3fz;
                                        v3fz_n += Convert.ToInt32(item["pf"].ToString());
                                    }
                                }
                            }
                            if (item["dm"].ToString() == "v4")
                            {
                                if (!string.IsNullOrEmpty(item["pf"].ToString()))
                                {
                                    if (item["bsy"].ToString() != "true")
                                    {
                                        ++v4fz;
                                        v4fz_n += Convert.ToInt32(item["pf"].ToString());
                                    }
                                }
                            }
                            if (item["dm"].ToString() == "v5")
                            {
                                if (!string.IsNullOrEmpty(item["pf"].ToString()))
                                {
                                    if (item["bsy"].ToString() != "true")
                                    {
                                        ++v5fz;
                                        v5fz_n += Convert.ToInt32(item["pf"].ToString());
                                    }
                                }
                            }
                            if (item["dm"].ToString() == "v6")
                            {
                                if (!string.IsNullOrEmpty(item["pf"].ToString()))
                                {
                                    if (item["bsy"].ToString() != "true")
                                    {
                                        ++v6fz;
                                        v6fz_n += Convert.ToInt32(item["pf"].ToString());
                                    }
                                }
                            }
                            if (item["dm"].ToString() == "v7")
                            {
                                if (!string.IsNullOrEmpty(item["pf"].ToString()))
                                {
                                    if (item["bsy"].ToString() != "true")
                                    {
                                        ++v7fz;
                                        v7fz_n += Convert.ToInt32(item["pf"].ToString());
                                    }
                                }
                            }
                            if (item["dm"].ToString() == "v8")
                            {
                                if (!string.IsNullOrEmpty(item["pf"].ToString()))
                                {
                                    if (item["bsy"].ToString() != "true")
                                    {
                                        ++v8fz;
                                        v8fz_n += Convert.ToInt32(item["pf"].ToString());
                                    }
                                }
                            }
                            if (item["dm"].ToString() == "v9")
                            {
                                if (!string.IsNullOrEmpty(item["pf"].ToString()))
                                {
                                    if (item["bsy"].ToString() != "true")
                                    {
                                        ++v9fz;
                                        v9fz_n += Convert.ToInt32(item["pf"].ToString());
                                    }
                                }
                            }
                        }
                        //计算分值
                        if (v1fz > 0)
                        {
                            // Average = sum / count, rounded to two decimals with decimal
                            // Math.Round's default to-even rounding. The count > 0 guard avoids
                            // dividing by zero and leaves a dimension with no usable answers out
                            // of obj entirely. Example: pf 3, 4 and 5, plus a fourth item with bsy
                            // true, give a count of 3 and a sum of 12, so the average is 4.00;
                            // against a mean of 3.5 this adds v1_jg 4.00 and v1_jl 高【偏高】.
                            decimal v1Score = Math.Round(v1fz_n / v1fz, 2);//值保留小数点2位
                            obj.Add("v1_jg", v1Score);
                            if (v1Score > Convert.ToDecimal(ent2.v1_pjz))
                                obj.Add("v1_jl", "高【偏高】");
                            else if (v1Score < Convert.ToDecimal(ent2.v1_pjz))
                                obj.Add("v1_jl", "低【偏低】");
                            else obj.Add("v1_jl", "中等");
                        }
                        // Dimensions v2 to v6 set the same shifted flags as the database path, so
                        // both paths classify the same way.
                        if (v2fz > 0)
                        {
                            decimal v2Score = Math.Round(v2fz_n / v2fz, 2);
                            obj.Add("v2_jg", v2Score);
                            if (v2Score > Convert.ToDecimal(ent2.v2_pjz))
                            {
                                obj.Add("v2_jl", "无节律【偏高】");
                                v1 = 0;
                            }
                            else if (v2Score < Convert.ToDecimal(ent2.v2_pjz))
                            {
                                obj.Add("v2_jl", "很节律【偏低】");
                                v1 = 1;
                            }
                            else
                                obj.Add("v2_jl", "中等");
                        }
                        if (v3fz > 0)
                        {
                            decimal v3Score = Math.Round(v3fz_n / v3fz, 2);//值保留小数点2位
                            obj.Add("v3_jg", v3Score);
                            if (v3Score > Convert.ToDecimal(ent2.v3_pjz))
                            {
                                obj.Add("v3_jl", "退缩【偏高】");
                                v2 = 0;
                            }
                            else if (v3Score < Convert.ToDecimal(ent2.v3_pjz))
                            {
                                obj.Add("v3_jl", "接触【偏低】");
                                v2 = 1;
                            }
                            else
                                obj.Add("v3_jl", "中等");
                        }
                        if (v4fz > 0)
                        {
                            decimal v4Score = Math.Round(v4fz_n / v4fz, 2);
                            obj.Add("v4_jg", v4Score);
                            if (v4Score > Convert.ToDecimal(ent2.v4_pjz))
                            {
                                obj.Add("v4_jl", "慢【偏高】");
                                v3 = 0;
                            }
                            else if (v4Score < Convert.ToDecimal(ent2.v4_pjz))
                            {
                                obj.Add("v4_jl", "易适应【偏低】");
                                v3 = 1;
                            }
                            else
                                obj.Add("v4_jl", "中等");
                        }
                        if (v5fz > 0)
                        {
                            decimal v5Score = Math.Round(v5fz_n / v5fz, 2);
                            obj.Add("v5_jg", v5Score);
                            if (v5Score > Convert.ToDecimal(ent2.v5_pjz))
                            {
                                obj.Add("v5_jl", "强烈【偏高】");
                                v4 = 0;
                            }
                            else if (v5Score < Convert.ToDecimal(ent2.v5_pjz))
                            {
                                obj.Add("v5_jl", "温和【偏低】");
                                v4 = 1;
                            }
                            else
                                obj.Add("v5_jl", "中等");
                        }
                        if (v6fz > 0)
                        {
                            // v6 here is a local score, separate from the flags v1 to v5; the same
                            // holds for v7 to v9 below.
                            decimal v6 = Math.Round(v6fz_n / v6fz, 2);
                            obj.Add("v6_jg", v6);
                            if (v6 > Convert.ToDecimal(ent2.v6_pjz))
                            {
                                obj.Add("v6_jl", "消极【偏高】");
                                v5 = 0;
                            }
                            else if (v6 < Convert.ToDecimal(ent2.v6_pjz))
                            {
                                obj.Add("v6_jl", "积极【偏低】");
                                v5 = 1;
                            }
                            else
                                obj.Add("v6_jl", "中等");
                        }
                        if (v7fz > 0)
                        {
                            decimal v7 = Math.Round(v7fz_n / v7fz, 2);
                            obj.Add("v7_jg", v7);
                            if (v7 > Convert.ToDecimal(ent2.v7_pjz))
                                obj.Add("v7_jl", "不持久【偏高】");
                            else if (v7 < Convert.ToDecimal(ent2.v7_pjz))
                                obj.Add("v7_jl", "持久【偏低】");
                            else
                                obj.Add("v7_jl", "中等");
                        }
                        if (v8fz > 0)
                        {
                            decimal v8 = Math.Round(v8fz_n / v8fz, 2);
                            obj.Add("v8_jg", v8);
                            if (v8 > Convert.ToDecimal(ent2.v8_pjz))
                                obj.Add("v8_jl", "不易转移【偏高】");
                            else if (v8 < Convert.ToDecimal(ent2.v8_pjz))
                                obj.Add("v8_jl", "已转移【偏低】");
                            else
                                obj.Add("v8_jl", "中等");
                        }
                        if (v9fz > 0)
                        {
                            decimal v9 = Math.Round(v9fz_n / v9fz, 2);
                            obj.Add("v9_jg", v9);
                            if (v9 > Convert.ToDecimal(ent2.v9_pjz))
                                obj.Add("v9_jl", " 低阈值【偏高】");
                            else if (v9 < Convert.ToDecimal(ent2.v9_pjz))
                                obj.Add("v9_jl", "低阈值【偏低】");
                            else
                                obj.Add("v9_jl", "中等");
                        }
                        //计算脾气类型
                        if (v1 == 1 && v2 == 1 && v3 == 1 && v4 == 1 && v5 == 1)
                        {
                            // Unlike the database path, the type is always added here, even when
                            // some dimensions had no answers; their flags stay -1. With no answers
                            // at all, every branch fails and the result is 中间偏容易型.
                            obj.Add("qzlx", "平易型");
                        }
                        else if (v1 == 0 && v2 == 0 && v3 == 0 && v4 == 0 && v5 == 0)
                        {
                            obj.Add("qzlx", "麻烦性");
                        }
                        else if (v2 == 0 && v3 == 0 && v4 == 1 && v5 == 0)
                        {
                            obj.Add("qzlx", "发动缓慢型");
                        }
                        else if (v4 == 1)
                        {
                            obj.Add("qzlx", "中间偏麻烦型");
                        }
                        else
                        {
                            obj.Add("qzlx", "中间偏容易型");
                        }
                        // obj holds only the keys computed above plus qzlx, and it is returned to
                        // the caller rather than saved.
                        _json.Append(JsonHelper.SerializeObject(obj));
                        strCode = JGeneral.StatusCode._200;
                        strMsg = "评测完成";
                    }
                    else
                    {
                        // Reached only when no standard was found for lbid.
                        strCode = JGeneral.StatusCode._400;
                        strMsg = "未找到评测模板";
                    }

                }
            }
            catch (Exception ex)
            {
                // strCode is not changed here, so the response keeps whatever code was set before
                // the exception, together with the exception message passed through
                // JString.ReplaceAll.
                strMsg = JString.ReplaceAll(ex.Message);
            }
            // Trailing commas are trimmed from the accumulated _json before it is wrapped with the
            // code and message under the data key.
            return JGeneral.JString.CallBackCode(strCode, strMsg, "data", this._json.ToString().TrimEnd(','));
        }
        /// <summary>
        /// 儿童情征不适宜指导项目列表
        /// </summary>
        /// <returns></returns>
        public string GetCriteriaList()
        {
            try
            {
                // Requires browse permission on the guidance table; on refusal, the strCode and
                // strMsg from the check are returned.
                if (BusinessLogic.bLoginCzy.AppCheckOperator(this.currentOperator, "dm_etzqfz_bjzd_qzlb", "browse", ref strCode, ref strMsg))
                {
                    strMsg = string.Empty;
                    StringBuilder sb = new StringBuilder();
                    // wd and lb are optional filters joined with AND to the base condition zt=0. A
                    // missing or empty value adds no filter, and single quotes are doubled to keep
                    // each value inside its SQL literal.
                    if (!string.IsNullOrEmpty(requst["wd"]))
                    {
                        sb.Append(" and wd='" + requst["wd"].Replace("'", "''") + "'");
                    }
                    if (!string.IsNullOrEmpty(requst["lb"]))
                    {
                        sb.Append(" and lb='" + requst["lb"].Replace("'", "''") + "'");
                    }
                    // With no filters, this returns every row whose zt is 0.
                    string sql = "select *from " + DbHelper._ET + ".dbo.dm_etzqfz_bjzd_qzlb where zt=0 " + sb.ToString();
                    JArray arr = DbHelper.QueryArr(sql.ToString());//json序列化成JArray
                    // QueryArr turns the result rows into a JArray, which is serialized into _json
                    // as the payload.
                    _json.Append(JGeneral.JsonHelper.SerializeObject(arr));
                    strCode = JGeneral.StatusCode._200;
                    strMsg = "数据获取成功";
                }
            }
            catch (Exception ex)
            {
                // As in ScoreAssessment, only the message changes; strCode keeps its earlier
                // value.
                strMsg = JString.ReplaceAll(ex.Message);
            }
            // Wrapped the same way as the ScoreAssessment response, with trailing commas trimmed
            // from _json.
            return JGeneral.JString.CallBackCode(strCode, strMsg, "data", this._json.ToString().TrimEnd(','));
        }
    }
}
