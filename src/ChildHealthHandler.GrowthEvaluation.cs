/*
 * Builds two JSON responses for a child health record, both returned through
 * JGeneral.JString.CallBackCode using the class-level requst, currentOperator, _json, strCode and
 * strMsg members. GetDevelopmentGuidance loads the child and turns the check date into an age
 * label and an age band. It then queries five guidance tables for rows matching either label,
 * appends fixed guidance rows, and groups all rows into a two-level tree. SubmitAssessment loads
 * the child, works out age in months (optionally counted from the expected due date) and
 * dispatches on lb to an evaluator. Each evaluator calls a ChildBasicBusiness rating routine,
 * fills empty ratings with 正常, writes strCode or strMsg directly and folds its flags into the
 * running summary tgfypj; SubmitAssessment then reads strMsg to decide whether the call succeeded.
 */
using System;

namespace AppEtbj
{
    public partial class ChildHealthHandler
    {
        /// <summary>
        /// 读取判断科目。
        /// <param name="lb">科目</param>
        /// <param name="etid">儿童编号</param>
        /// <param name="jcsj">检查日期</param>
        /// </summary>
        /// <returns>判断科目</returns>
        public string GetDevelopmentGuidance()
        {
            //科目
            string lb = requst["lb"];
            //检查日期
            string jcsj = requst["jcsj"];
            //儿童编号
            string etId = requst["etid"];

            // Both the check date and the child id are required; otherwise the else branch returns
            // an empty list with a message. jcsj goes through Convert.ToDateTime at each use with
            // no try block here, so an unparseable date throws out of this method.
            if (!string.IsNullOrEmpty(jcsj) && !string.IsNullOrEmpty(etId))
            {

                // Extra SQL condition appended after "where 1=1" in each of the five selects; it
                // stays empty until the age labels are built below.
                string strwhere = "";
                // The lookup is scoped by the current operator's yhid. A null result leaves both
                // age labels empty, so the query then matches only rows whose sm is an empty
                // string.
                DataModels.ChildRecord etModel = BusinessLogic.ChildInfoBusiness.GetModel(currentOperator.yhid, etId);

                // nl holds the years-and-months label and yuelingsr the month-band label; a
                // guidance row is picked when its sm column equals either one.
                string nl = "";
                string yuelingsr = "";

                //动态获取诊断科目数据（判断指导科目）
                if (lb == "jktj")
                {
                    if (etModel != null)
                    {
                        //年
                        int nian = BusinessLogic.ChildBasicBusiness.getYears(etModel.csrq, Convert.ToDateTime(jcsj));
                        //月
                        int yue = BusinessLogic.ChildBasicBusiness.getMonths(etModel.csrq, Convert.ToDateTime(jcsj));
                        // Year and month parts are added separately so a zero part is left out:
                        // nian=2, yue=0 gives "2岁"; nian=0, yue=5 gives "5个月"; nian=1, yue=3 gives
                        // "1岁3个月".
                        if (nian != 0)
                        {
                            nl = nian.ToString() + "岁";

                        }
                        if (yue != 0)
                        {
                            nl = nl + yue.ToString() + "个月";
                        }
                        // Under one full month both parts are zero, so "0个月" is used and nl is
                        // never empty once the child is found.
                        if (nian == 0 && yue == 0)
                        {
                            nl = "0个月";
                        }


                        //月龄
                        int totalMonths = BusinessLogic.ChildBasicBusiness.getTotalMonths(etModel.csrq, Convert.ToDateTime(jcsj));
                        // Under a year the band is two months wide, starting at the even month at
                        // or below the age: totalMonths=7 gives mod=1 and the label "〖年龄:6━8月〗".
                        if (totalMonths < 12)
                        {
                            int mod = totalMonths % 2;
                            yuelingsr = "〖年龄:" + (totalMonths - mod).ToString() + "━" + (totalMonths + 2 - mod).ToString() + "月〗";
                        }
                        else if (totalMonths >= 12 && totalMonths < 24)
                        {
                            // From 12 to 23 months the band is three months wide: totalMonths=14
                            // gives mod=2 and "〖年龄:12━15月〗".
                            int mod = totalMonths % 3;
                            yuelingsr = "〖年龄:" + (totalMonths - mod).ToString() + "━" + (totalMonths + 3 - mod).ToString() + "月〗";
                        }
                        else if (totalMonths >= 24)
                        {
                            // From 24 months on the band is six months wide: both 30 and 33 give
                            // "〖年龄:30━36月〗".
                            int mod = totalMonths % 6;
                            yuelingsr = "〖年龄:" + (totalMonths - mod).ToString() + "━" + (totalMonths + 6 - mod).ToString() + "月〗";
                        }
                    }

                    // SQL gives AND precedence over OR, so "1=1 and sm='…' or sm='…'" selects rows
                    // whose sm equals either the age label or the band label.
                    strwhere = strwhere + " and sm ='" + nl + "' or sm='" + yuelingsr + "'";

                    //获取诊断数据
                    string sqlZd = "select bzzdid,bzzdmxid+'_dz' as id,xh,zd,sm,'动作方面' as lb from " + JDBGeneral.DbHelper._ET + ".dbo.bz_et_bzzd_dz where 1=1 " + strwhere;
                    sqlZd += " union all";
                    sqlZd += " select bzzdid,bzzdmxid+'_yy' as id,xh,zd,sm,'语言方面' as lb from " + JDBGeneral.DbHelper._ET + ".dbo.bz_et_bzzd_yy where 1=1 " + strwhere;
                    sqlZd += " union all";
                    sqlZd += " select bzzdid,bzzdmxid+'_hj' as id,xh,zd,sm,'环境方面' as lb from " + JDBGeneral.DbHelper._ET + ".dbo.bz_et_bzzd_hj where 1=1 " + strwhere;
                    sqlZd += " union all";
                    sqlZd += " select bzzdid,bzzdmxid+'_ss' as id,xh,zd,sm,'膳食方面' as lb from " + JDBGeneral.DbHelper._ET + ".dbo.bz_et_bzzd_ss where 1=1 " + strwhere;
                    sqlZd += " union all";
                    sqlZd += " select bzzdid,bzzdmxid+'_hl' as id,xh,zd,sm,'护理方面' as lb from " + JDBGeneral.DbHelper._ET + ".dbo.bz_et_bzzd_hl where 1=1 " + strwhere;
                    // Sorting by lb then xh keeps each table's rows together, which the grouping
                    // loop needs because it starts a new group only when the suffix differs from
                    // the previous row's.
                    sqlZd += " order by lb,xh asc";


                    System.Data.DataTable dtZdLb = JDBGeneral.DbHelper.Query(sqlZd).Tables[0];
                    dtZdLb.Dispose();

                    // Fixed rows are added after the sorted query rows, so they always come last.
                    // All of these share bzzdid "998" and the "_zd" suffix and so form a single
                    // group.
                    System.Data.DataRow dr = dtZdLb.NewRow();

                    dr["bzzdid"] = "998";
                    dr["id"] = "99900001_zd";
                    dr["xh"] = "1";
                    dr["zd"] = "转院或转科";
                    dr["sm"] = "";
                    dr["lb"] = "指导、处理方案";
                    dtZdLb.Rows.Add(dr);


                    dr = dtZdLb.NewRow();
                    dr["bzzdid"] = "998";
                    dr["id"] = "99800002_zd";
                    dr["xh"] = "2";
                    dr["zd"] = "注射vitd3";
                    dr["sm"] = "";
                    dr["lb"] = "指导、处理方案";
                    dtZdLb.Rows.Add(dr);


                    dr = dtZdLb.NewRow();
                    dr["bzzdid"] = "998";
                    dr["id"] = "99800003_zd";
                    dr["xh"] = "3";
                    dr["zd"] = "服鱼肝油";
                    dr["sm"] = "";
                    dr["lb"] = "指导、处理方案";
                    dtZdLb.Rows.Add(dr);


                    dr = dtZdLb.NewRow();
                    dr["bzzdid"] = "998";
                    dr["id"] = "99800004_zd";
                    dr["xh"] = "4";
                    dr["zd"] = "补钙剂";
                    dr["sm"] = "";
                    dr["lb"] = "指导、处理方案";
                    dtZdLb.Rows.Add(dr);


                    dr = dtZdLb.NewRow();
                    dr["bzzdid"] = "998";
                    dr["id"] = "99800005_zd";
                    dr["xh"] = "5";
                    dr["zd"] = "补铁剂";
                    dr["sm"] = "";
                    dr["lb"] = "指导、处理方案";
                    dtZdLb.Rows.Add(dr);


                    dr = dtZdLb.NewRow();
                    dr["bzzdid"] = "998";
                    dr["id"] = "99800006_zd";
                    dr["xh"] = "6";
                    dr["zd"] = "膳食调整";
                    dr["sm"] = "";
                    dr["lb"] = "指导、处理方案";
                    dtZdLb.Rows.Add(dr);


                    dr = dtZdLb.NewRow();
                    dr["bzzdid"] = "998";
                    dr["id"] = "99800007_zd";
                    dr["xh"] = "7";
                    dr["zd"] = "维生素";
                    dr["sm"] = "";
                    dr["lb"] = "指导、处理方案";
                    dtZdLb.Rows.Add(dr);


                    dr = dtZdLb.NewRow();
                    dr["bzzdid"] = "998";
                    dr["id"] = "99800008_zd";
                    dr["xh"] = "8";
                    dr["zd"] = "对症处理";
                    dr["sm"] = "";
                    dr["lb"] = "指导、处理方案";
                    dtZdLb.Rows.Add(dr);

                    dr = dtZdLb.NewRow();
                    dr["bzzdid"] = "998";
                    dr["id"] = "99800009_zd";
                    dr["xh"] = "9";
                    dr["zd"] = "户外活动";
                    dr["sm"] = "";
                    dr["lb"] = "指导、处理方案";
                    dtZdLb.Rows.Add(dr);

                    //常规指导
                    dr = dtZdLb.NewRow();
                    // Routine-advice rows use bzzdid "999" and the "_cg" suffix and form the final
                    // group.
                    dr["bzzdid"] = "999";
                    dr["id"] = "99900001_cg";
                    dr["xh"] = "1";
                    dr["zd"] = "有问题随时就诊";
                    dr["sm"] = "";
                    dr["lb"] = "常规指导";
                    dtZdLb.Rows.Add(dr);


                    dr = dtZdLb.NewRow();
                    dr["bzzdid"] = "999";
                    dr["id"] = "99900002_cg";
                    dr["xh"] = "2";
                    dr["zd"] = "半月随访";
                    dr["sm"] = "";
                    dr["lb"] = "常规指导";
                    dtZdLb.Rows.Add(dr);


                    dr = dtZdLb.NewRow();
                    dr["bzzdid"] = "999";
                    dr["id"] = "99900003_cg";
                    dr["xh"] = "3";
                    dr["zd"] = "音乐、语言、抚触训练";
                    dr["sm"] = "";
                    dr["lb"] = "常规指导";
                    dtZdLb.Rows.Add(dr);


                    dr = dtZdLb.NewRow();
                    dr["bzzdid"] = "999";
                    dr["id"] = "99900004_cg";
                    dr["xh"] = "4";
                    dr["zd"] = "每日随访黄疸至正常";
                    dr["sm"] = "";
                    dr["lb"] = "常规指导";
                    dtZdLb.Rows.Add(dr);

                    // lastlb holds the suffix of the group that is currently open. jsonzd collects
                    // that group's child nodes, while parent nodes are written straight into the
                    // class-level _json.
                    string lastlb = string.Empty;
                    System.Text.StringBuilder jsonzd = new System.Text.StringBuilder();

                    foreach (System.Data.DataRow drzd in dtZdLb.Rows)
                    {
                        // The group key is the text after the first '_' of id; an id without '_'
                        // would throw IndexOutOfRangeException here. Every id built above has one.
                        if (lastlb != drzd["id"].ToString().Split('_')[1])
                        {
                            //处理下一种科目的诊断
                            if (!string.IsNullOrEmpty(lastlb))
                            {
                                // Closing the previous group: the last child's trailing comma is
                                // trimmed, the children array and parent object are closed, and a
                                // comma separates it from the next parent. Nothing is open for the
                                // first group, so this is skipped then.
                                _json.Append(jsonzd.ToString().TrimEnd(',') + "]},");
                                jsonzd.Clear();

                            }

                            lastlb = drzd["id"].ToString().Split('_')[1];
                            // Parent node: bzzdid and key are both the suffix (e.g. "dz"), xh is
                            // "0", and title and lb take the category label of the group's first
                            // row. Doubled braces in the format string emit literal braces.
                            _json.AppendFormat("{{\"bzzdid\":\"{0}\",\"key\":\"{1}\",\"xh\":\"{2}\",\"title\":\"{3}\",\"lb\":\"{4}\",\"state\":\"{5}\",\"children\":[", lastlb, lastlb, "0", drzd["lb"].ToString(), drzd["lb"].ToString(), "open");
                        }
                        // Leaf node: key is the full suffixed id, so rows from different tables
                        // stay distinct even if their bzzdmxid values repeat; CRLF is stripped
                        // from zd and children is an empty array.
                        jsonzd.AppendFormat("{{\"bzzdid\":\"{0}\",\"key\":\"{1}\",\"xh\":\"{2}\",\"title\":\"{3}\",\"lb\":\"{4}\",\"state\":\"{5}\",\"children\":[]}},", drzd["bzzdid"].ToString(), drzd["id"].ToString(), drzd["xh"].ToString(), drzd["zd"].ToString().Replace("\r\n", ""), drzd["lb"].ToString(), "open");
                    }
                    // Closes the last open group. The loop always runs because thirteen fixed rows
                    // are appended, so a group is always open at this point.
                    _json.Append(jsonzd.ToString().TrimEnd(',') + "]}");
                    jsonzd.Clear();
                }

                // Status 200 is also set when lb is not "jktj"; in that case nothing is appended
                // and the data field is an empty array.
                strCode = JGeneral.StatusCode._200;
            }
            else
            {
                // strCode is left as it was, so only strMsg signals the missing input.
                _json.Append("[]");
                strMsg = "未指定儿童或检查日期";
            }

            // Parent objects are wrapped in array brackets after trimming any trailing comma, e.g.
            // [{"key":"dz",…,"children":[…]},{"key":"zd",…}].
            return JGeneral.JString.CallBackCode(strCode, strMsg, "data", "[" + _json.ToString().TrimEnd(',') + "]");
        }

        /// <summary>
        /// 体格评价。
        /// <param name="f">评价日期</param>
        /// <param name="type">评价类型 yypj（营养评价）</param>
        /// <param name="etid">儿童id</param>
        /// <param name="h">身高</param>
        /// <param name="w">体重</param>
        /// <param name="tw">头围</param>
        /// <param name="xss">血色素</param>
        /// <param name="lb">指标类型。sc/sg:身高;tz:体重;touw/tw:头围;xss:血色素</param>
        /// <returns>体格评价内容</returns>
        public string SubmitAssessment()
        {
            // f is the measurement date. It is read twice: through GMTToLocal for the age
            // calculation, and through Convert.ToDateTime for the dates passed to the evaluators.
            string f = requst["f"];
            string etid = requst["etid"];
            string type = requst["type"];
            // A missing etid or a blank f leaves _json, strCode and strMsg untouched, so the
            // response carries whatever those already held.
            if (string.IsNullOrEmpty(etid))
            {
            }
            else
            {
                if (string.IsNullOrWhiteSpace(f))
                {
                }
                else
                {
                    // Exceptions from conversions, lookups and evaluators land in the catch below;
                    // the message is passed through ReplaceAll into strMsg, and _json stays
                    // without a result.
                    try
                    {
                        DataModels.ChildRecord etModel = BusinessLogic.ChildInfoBusiness.GetModel(currentOperator.yhid, etid);
                        // An unknown child appends nothing and sets no message.
                        if (etModel != null)
                        {
                            string etbj_etxb = etModel.xb;
                            DateTime csrq = etModel.csrq;
                            Newtonsoft.Json.Linq.JObject result;
                            DateTime fsrq = JGeneral.JString.GMTToLocal(f);
                            // lb picks the indicator. ff, lcf and bff go to the evaluators as
                            // standard, level and follow-up scheme, fypj is the running summary
                            // they merge into, and xssff is used only for hemoglobin.
                            string lb = requst["lb"];
                            string ff = requst["ff"];
                            string lcf = requst["lcf"];
                            string bff = requst["bff"];
                            string xssff = requst["xssff"];
                            string tgfypj = requst["fypj"];

                            // Age in whole months from birth to the measurement date.
                            // Convert.ToByte throws OverflowException for values outside 0–255,
                            // such as a measurement dated before birth, and the catch reports it
                            // through strMsg.
                            string etbj_ynys = Convert.ToByte(BusinessLogic.ChildBasicBusiness.getTotalMonths(csrq, fsrq)).ToString();

                            // cs marks a child whose expected due date is later than the birth
                            // date.
                            bool cs = false;

                            if (etModel.csqk_ycq > csrq)
                            {
                                cs = true;
                            }

                            // For such a child, the setting fetched with code "302001" for this
                            // operator and unit decides the age basis. Only the exact string
                            // "True" switches to months counted from the due date: born two months
                            // early and measured six months after birth gives 4 instead of 6.
                            if (cs)
                            {
                                //获取早产儿矫正日期是否转换年龄
                                var btnEtbjZfbjz = BusinessLogic.bDmxtglxtszlocal.getDqz(currentOperator.yhid, currentOperator.dwid, "302001");
                                if (!string.IsNullOrEmpty(btnEtbjZfbjz))
                                {
                                    if (btnEtbjZfbjz == "True")
                                    {
                                        etbj_ynys = Convert.ToByte(BusinessLogic.ChildBasicBusiness.getTotalMonths(etModel.csqk_ycq, fsrq)).ToString();
                                        if (Convert.ToByte(etbj_ynys) < 0)
                                        {
                                            etbj_ynys = "0";
                                        }
                                    }
                                }
                            }


                            // The default is an empty object, so an unrecognised lb serialises as
                            // "{}".
                            result = new Newtonsoft.Json.Linq.JObject();
                            // "sc" and "sg" both mean height. When both h and w are present the
                            // combined evaluator runs, and type "yypj" selects its nutrition
                            // variant; otherwise height is rated alone.
                            if (lb == "sc" || lb == "sg")
                            {
                                string h = requst["h"];
                                string w = requst["w"];
                                if (!string.IsNullOrWhiteSpace(h) && !string.IsNullOrWhiteSpace(w))
                                {
                                    if (type == "yypj")
                                    {
                                        //营养状况评价
                                        result = EvaluateHeightWeightAlternateAssessment(etbj_ynys, h, w, etbj_etxb, csrq, Convert.ToDateTime(f), ff, lcf, bff, tgfypj);
                                    }
                                    else
                                        result = EvaluateHeightWeightAssessment(etbj_ynys, h, w, etbj_etxb, csrq, Convert.ToDateTime(f), ff, lcf, bff, tgfypj);
                                }
                                else
                                {
                                    // Only h is used here. An empty h fails decimal parsing inside
                                    // the evaluator, which records the error in strMsg.
                                    result = EvaluateHeightAssessment(etbj_ynys, h, etbj_etxb, csrq, Convert.ToDateTime(f), ff, lcf, bff, tgfypj);
                                }
                            }
                            else if (lb == "tz")
                            {
                                // Weight follows the same combination rule as height, so with both
                                // measurements present "tz" and "sc" give the same output.
                                string h = requst["h"];
                                string w = requst["w"];
                                if (!string.IsNullOrWhiteSpace(h) && !string.IsNullOrWhiteSpace(w))
                                {
                                    if (type == "yypj")
                                    {
                                        result = EvaluateHeightWeightAlternateAssessment(etbj_ynys, h, w, etbj_etxb, csrq, Convert.ToDateTime(f), ff, lcf, bff, tgfypj);
                                    }
                                    else
                                        result = EvaluateHeightWeightAssessment(etbj_ynys, h, w, etbj_etxb, csrq, Convert.ToDateTime(f), ff, lcf, bff, tgfypj);
                                }
                                else
                                {
                                    // Weight alone, from w.
                                    result = EvaluateWeightAssessment(etbj_ynys, w, etbj_etxb, csrq, Convert.ToDateTime(f), ff, lcf, bff, tgfypj);
                                }
                            }
                            else if (lb == "touw" || lb == "tw")
                            {
                                // Head circumference is read from the "tw" request key, and the
                                // standard is fixed to "WHO2006" rather than taken from ff.
                                result = EvaluateTemperatureAssessment(requst["tw"], etbj_etxb, csrq, Convert.ToDateTime(f), "WHO2006");
                            }
                            else if (lb == "xss")
                            {
                                // Convert.ToBoolean accepts "True" or "False" in any case and maps
                                // null to false; any other text throws FormatException, which the
                                // catch below reports.
                                result = EvaluateHemoglobin(requst["xss"], csrq, Convert.ToDateTime(f), Convert.ToBoolean(xssff), tgfypj);
                            }
                            // The evaluators set strMsg on failure, so an empty strMsg here means
                            // success. The result is appended either way, so partial ratings reach
                            // the client together with an error message.
                            if (string.IsNullOrEmpty(strMsg))
                            {
                                _json.Append(JGeneral.JsonHelper.SerializeObject(result));
                                strCode = JGeneral.StatusCode._200;
                                strMsg = "数据读取成功";
                            }
                            else
                            {
                                _json.Append(JGeneral.JsonHelper.SerializeObject(result));
                            }
                        }

                    }
                    catch (Exception e)
                    {
                        strMsg = JGeneral.JString.ReplaceAll(e.Message);
                    }
                }
            }

            // data is the serialised result object, or empty when nothing was appended.
            return JGeneral.JString.CallBackCode(strCode, strMsg, "data", _json.ToString().TrimEnd(','));


        }

        /// <summary>
        /// 身高评价
        /// </summary>
        /// <param name="yl">月龄</param>
        /// <param name="sg">身高</param>
        /// <param name="xb">性别 1、2</param>
        /// <param name="csrq">出生日期</param>
        /// <param name="fsrq">测量日期</param>
        /// <param name="etbj_dzbpjff">评价标准</param>
        /// <param name="etbj_pjbz_lcf">评价层级</param>
        /// <param name="etbj_pjbz_bff">随访方案</param>
        /// <param name="fypj">总的体格发育评价</param>
        /// <returns></returns>
        Newtonsoft.Json.Linq.JObject EvaluateHeightAssessment(string yl, string sg, string xb, DateTime csrq,
            DateTime fsrq, string etbj_dzbpjff, string etbj_pjbz_lcf, string etbj_pjbz_bff, string fypj)
        {
            // pj_sg fills four rating levels, a flag string (sc_lcpj6) and sc_ffbz. The flag
            // string only drives the summary merge; sc_ffbz is what is returned under the sc_lcpj6
            // key.
            string sc_lcpj1 = string.Empty, sc_lcpj2 = string.Empty, sc_lcpj3 = string.Empty, sc_lcpj4 = string.Empty, sc_lcpj6 = string.Empty, sc_ffbz = string.Empty;
            Newtonsoft.Json.Linq.JObject obj = new Newtonsoft.Json.Linq.JObject();
            try
            {
                // sg is parsed as a decimal first, so bad text throws into the catch. A false
                // return means the routine rejected the input and produces the error message
                // below.
                if (BusinessLogic.ChildBasicBusiness.pj_sg(yl, etbj_pjbz_lcf, etbj_pjbz_bff, xb, Convert.ToDecimal(sg), csrq, fsrq, ref sc_lcpj1, ref sc_lcpj2, ref sc_lcpj3, ref sc_lcpj4, ref sc_lcpj6, ref sc_ffbz))
                {
                    // Blank ratings become 正常 only on success; on failure they stay empty.
                    if (string.IsNullOrEmpty(sc_lcpj1)) sc_lcpj1 = "正常";
                    if (string.IsNullOrEmpty(sc_lcpj2)) sc_lcpj2 = "正常";
                    if (string.IsNullOrEmpty(sc_lcpj3)) sc_lcpj3 = "正常";
                    if (string.IsNullOrEmpty(sc_lcpj4)) sc_lcpj4 = "正常";
                    strCode = JGeneral.StatusCode._200;
                }
                else
                {
                    strMsg = "评价出错，请检查输入数据是否有误";
                }
            }
            catch (Exception e)
            {
                strMsg = JGeneral.JString.ReplaceAll(e.Message);
            }

            //处理调用结果统一返回
            if (fypj.Contains("生长迟缓"))
            {
                // fypj is a list of tags, each ending in a comma. The 生长迟缓 tag is removed and then
                // added back only if this evaluation flags it, so repeated evaluations do not
                // duplicate it and a cleared condition drops it: "低体重,生长迟缓," with no flag becomes
                // "低体重,". fypj must not be null, because Contains on null throws outside the try
                // and ends in SubmitAssessment's catch.
                fypj = fypj.Replace("生长迟缓,", "");
            }
            if (sc_lcpj6.Contains("生长迟缓"))
            {
                fypj += "生长迟缓,";
            }
            // An empty summary becomes 正常. Otherwise 正常 is removed from any mixed summary, e.g.
            // "正常生长迟缓," becomes "生长迟缓,".
            if (string.IsNullOrEmpty(fypj))
            {
                fypj = "正常";
            }
            else
            {
                if (fypj != "正常")
                    fypj = fypj.Replace("正常", "");
            }
            // Returned keys mirror the rating slots; tgfypj carries the merged summary back for
            // the next evaluation.
            obj.Add("sc_lcpj1", sc_lcpj1);
            obj.Add("sc_lcpj2", sc_lcpj2);
            obj.Add("sc_lcpj3", sc_lcpj3);
            obj.Add("sc_lcpj4", sc_lcpj4);
            obj.Add("sc_lcpj6", sc_ffbz);
            obj.Add("tgfypj", fypj);
            return obj;
        }
        /// <summary>
        /// 体重评价
        /// </summary>
        /// <param name="yl">月龄</param>
        /// <param name="tz">体重</param>
        /// <param name="xb">性别 1、2</param>
        /// <param name="csrq">出生日期</param>
        /// <param name="fsrq">测量日期</param>
        /// <param name="etbj_dzbpjff">评价标准</param>
        /// <param name="etbj_pjbz_lcf">评价层级</param>
        /// <param name="etbj_pjbz_bff">随访方案</param>
        /// <param name="fypj">总的体格发育评价</param>
        /// <returns></returns>
        Newtonsoft.Json.Linq.JObject EvaluateWeightAssessment(string yl, string tz, string xb, DateTime csrq,
            DateTime fsrq, string etbj_dzbpjff, string etbj_pjbz_lcf, string etbj_pjbz_bff, string fypj)
        {

            // Mirrors the height evaluator using pj_tz, with tz_lcpj6 driving the summary merge
            // and tz_ffbz returned under the tz_lcpj6 key.
            string tz_lcpj1 = string.Empty, tz_lcpj2 = string.Empty, tz_lcpj3 = string.Empty, tz_lcpj4 = string.Empty, tz_lcpj6 = string.Empty, tz_ffbz = string.Empty;
            Newtonsoft.Json.Linq.JObject obj = new Newtonsoft.Json.Linq.JObject();
            try
            {
                if (BusinessLogic.ChildBasicBusiness.pj_tz(yl, etbj_pjbz_lcf, etbj_pjbz_bff, xb, Convert.ToDecimal(tz), csrq, fsrq, ref tz_lcpj1, ref tz_lcpj2, ref tz_lcpj3, ref tz_lcpj4, ref tz_lcpj6, ref tz_ffbz))
                {
                    // As with height, ratings default to 正常 only when pj_tz succeeds.
                    if (string.IsNullOrEmpty(tz_lcpj1)) tz_lcpj1 = "正常";
                    if (string.IsNullOrEmpty(tz_lcpj2)) tz_lcpj2 = "正常";
                    if (string.IsNullOrEmpty(tz_lcpj3)) tz_lcpj3 = "正常";
                    if (string.IsNullOrEmpty(tz_lcpj4)) tz_lcpj4 = "正常";
                    strCode = JGeneral.StatusCode._200;
                }
                else
                {
                    strMsg = "评价出错，请检查数据输入是否有误";
                }

            }
            catch (Exception e)
            {
                strMsg = JGeneral.JString.ReplaceAll(e.Message);
            }

            //处理调用结果统一返回
            if (fypj.Contains("低体重"))
            {
                // Only the 低体重 tag is managed here; other tags already in fypj pass through
                // unchanged.
                fypj = fypj.Replace("低体重,", "");
            }
            if (tz_lcpj6.Contains("低体重"))
            {
                fypj += "低体重,";
            }
            // Same normalisation as the height evaluator: empty becomes 正常, and 正常 is stripped
            // from a mixed summary.
            if (string.IsNullOrEmpty(fypj))
            {
                fypj = "正常";

            }
            else
            {
                if (fypj != "正常")
                    fypj = fypj.Replace("正常", "");
            }
            obj.Add("tz_lcpj1", tz_lcpj1);
            obj.Add("tz_lcpj2", tz_lcpj2);
            obj.Add("tz_lcpj3", tz_lcpj3);
            obj.Add("tz_lcpj4", tz_lcpj4);
            obj.Add("tz_lcpj6", tz_ffbz);
            obj.Add("tgfypj", fypj);
            return obj;
        }
        /// <summary>
        /// 身高体重评价
        /// </summary>
        /// <param name="yl">月龄</param>
        /// <param name="sg">身高</param>
        /// <param name="tz">体重</param>
        /// <param name="xb">性别 1、2</param>
        /// <param name="csrq">出生日期</param>
        /// <param name="fsrq">测量日期</param>
        /// <param name="etbj_dzbpjff">评价标准</param>
        /// <param name="etbj_pjbz_lcf">评价层级</param>
        /// <param name="etbj_pjbz_bff">随访方案</param>
        /// <param name="fypj">总的体格发育评价</param>
        /// <returns></returns>
        Newtonsoft.Json.Linq.JObject EvaluateHeightWeightAssessment(string yl, string sg, string tz, string xb, DateTime csrq, DateTime fsrq,
            string etbj_dzbpjff, string etbj_pjbz_lcf, string etbj_pjbz_bff, string fypj)
        {
            // Each check writes its flags into its own _ck variable. These are concatenated into
            // sc_lcpj6, which from then on stands for the flags of all three checks.
            string sc_lcpj1 = string.Empty, sc_lcpj2 = string.Empty, sc_lcpj3 = string.Empty, sc_lcpj4 = string.Empty, sc_lcpj6 = string.Empty, sc_ffbz = string.Empty;
            string tz_lcpj1 = string.Empty, tz_lcpj2 = string.Empty, tz_lcpj3 = string.Empty, tz_lcpj4 = string.Empty, tz_ffbz = string.Empty;
            string sgtz_lcpj1 = string.Empty, sgtz_lcpj2 = string.Empty, sgtz_ffbz = string.Empty;
            string lb = string.Empty;

            string sc_lcpj6_ck = string.Empty, tz_lcpj6_ck = string.Empty, sgtz_lcpj6_ck = string.Empty;
            Newtonsoft.Json.Linq.JObject obj = new Newtonsoft.Json.Linq.JObject();
            try
            {
                // Each single check runs only when its value is present. A check that returns
                // false leaves its ratings empty and, unlike the single evaluators, sets no
                // strMsg.
                if (!string.IsNullOrEmpty(sg))
                {
                    if (BusinessLogic.ChildBasicBusiness.pj_sg(yl, etbj_pjbz_lcf, etbj_pjbz_bff, xb, Convert.ToDecimal(sg), csrq, fsrq, ref sc_lcpj1, ref sc_lcpj2, ref sc_lcpj3, ref sc_lcpj4, ref sc_lcpj6_ck, ref sc_ffbz))
                    {
                        if (string.IsNullOrEmpty(sc_lcpj1)) sc_lcpj1 = "正常";
                        if (string.IsNullOrEmpty(sc_lcpj2)) sc_lcpj2 = "正常";
                        if (string.IsNullOrEmpty(sc_lcpj3)) sc_lcpj3 = "正常";
                        if (string.IsNullOrEmpty(sc_lcpj4)) sc_lcpj4 = "正常";
                    }
                    lb = "sg";
                }
                if (!string.IsNullOrEmpty(tz))
                {
                    if (BusinessLogic.ChildBasicBusiness.pj_tz(yl, etbj_pjbz_lcf, etbj_pjbz_bff, xb, Convert.ToDecimal(tz), csrq, fsrq, ref tz_lcpj1, ref tz_lcpj2, ref tz_lcpj3, ref tz_lcpj4, ref tz_lcpj6_ck, ref tz_ffbz))
                    {
                        if (string.IsNullOrEmpty(tz_lcpj1)) tz_lcpj1 = "正常";
                        if (string.IsNullOrEmpty(tz_lcpj2)) tz_lcpj2 = "正常";
                        if (string.IsNullOrEmpty(tz_lcpj3)) tz_lcpj3 = "正常";
                        if (string.IsNullOrEmpty(tz_lcpj4)) tz_lcpj4 = "正常";
                    }
                    lb = "tz";
                }
                // The combined height-for-weight check needs both values; pj_sgtz takes no
                // follow-up scheme argument.
                if (!string.IsNullOrEmpty(sg) && !string.IsNullOrEmpty(tz))
                {
                    if (BusinessLogic.ChildBasicBusiness.pj_sgtz(yl, etbj_pjbz_lcf, xb, Convert.ToDecimal(sg), Convert.ToDecimal(tz), csrq, fsrq, ref sgtz_lcpj1, ref sgtz_lcpj2, ref sgtz_lcpj6_ck, ref sgtz_ffbz))
                    {
                        if (string.IsNullOrEmpty(sgtz_lcpj1)) sgtz_lcpj1 = "正常";
                        if (string.IsNullOrEmpty(sgtz_lcpj2)) sgtz_lcpj2 = "正常";
                    }
                    lb = "sgtz";
                }
                // Example: height flags "生长迟缓；" and weight flags "消瘦；" give "生长迟缓；消瘦；" before the
                // severe rule is applied.
                sc_lcpj6 = sc_lcpj6_ck + tz_lcpj6_ck + sgtz_lcpj6_ck;

                //处理调用结果统一返回
                if (fypj.Contains("生长迟缓"))
                {
                    // First pass over the incoming summary. 严重营养不良 is handled only here, so a
                    // stale tag is dropped before the rule below may add it again.
                    fypj = fypj.Replace("生长迟缓,", "");
                }
                if (fypj.Contains("消瘦"))
                {
                    fypj = fypj.Replace("消瘦,", "");
                }
                if (fypj.Contains("严重营养不良"))
                {
                    fypj = fypj.Replace("严重营养不良,", "");
                }


                // When the height flags contain "生长迟缓；" and the weight flags contain "消瘦；"
                // (full-width semicolons), 严重营养不良 is added to both the flag string and the
                // summary.
                if (sc_lcpj6_ck.IndexOf("生长迟缓；")>=0 && tz_lcpj6_ck.IndexOf("消瘦；") >= 0)
                {
                    sc_lcpj6 += "严重营养不良；";
                    fypj += "严重营养不良,";
                }

                // When no check flagged anything, the flag string becomes 正常. That string holds no
                // tag, so the second pass removes every tag without adding any.
                if (string.IsNullOrEmpty(sc_lcpj6))
                    sc_lcpj6 = "正常";


                // A successful combined check already fills 正常, so "无对应标准" appears only when that
                // check was skipped or returned false.
                if (string.IsNullOrEmpty(sgtz_lcpj1))
                {
                    sgtz_lcpj1 = "无对应标准";
                }
                if (string.IsNullOrEmpty(sgtz_lcpj2))
                {
                    sgtz_lcpj2 = "无对应标准";
                }

                strCode = JGeneral.StatusCode._200;
            }
            catch (Exception e)
            {
                strMsg = JGeneral.JString.ReplaceAll(e.Message);
            }
            //处理调用结果统一返回
            if (fypj.Contains("生长迟缓"))
            {
                // Second pass, run even after an exception: the seven growth tags are removed, and
                // each is added back below if the combined flag string contains it. Tag order in
                // the result is fixed by the order of these checks, not by the incoming summary.
                fypj = fypj.Replace("生长迟缓,", "");
            }
            if (fypj.Contains("低体重"))
            {
                fypj = fypj.Replace("低体重,", "");
            }
            if (fypj.Contains("消瘦"))
            {
                fypj = fypj.Replace("消瘦,", "");
            }
            if (fypj.Contains("超重"))
            {
                fypj = fypj.Replace("超重,", "");
            }
            if (fypj.Contains("轻度肥胖"))
            {
                fypj = fypj.Replace("轻度肥胖,", "");
            }
            if (fypj.Contains("中度肥胖"))
            {
                fypj = fypj.Replace("中度肥胖,", "");
            }
            if (fypj.Contains("重度肥胖"))
            {
                fypj = fypj.Replace("重度肥胖,", "");
            }

            // Continuing the example, an empty incoming summary ends as "严重营养不良,生长迟缓,消瘦,", because
            // the severe tag survives the second pass.
            if (sc_lcpj6.Contains("生长迟缓"))
            {
                fypj += "生长迟缓,";
            }
            if (sc_lcpj6.Contains("低体重"))
            {
                fypj += "低体重,";
            }
            if (sc_lcpj6.Contains("消瘦"))
            {
                fypj += "消瘦,";
            }
            if (sc_lcpj6.Contains("超重"))
            {
                fypj += "超重,";
            }
            if (sc_lcpj6.Contains("轻度肥胖"))
            {
                fypj += "轻度肥胖,";
            }
            if (sc_lcpj6.Contains("中度肥胖"))
            {
                fypj += "中度肥胖,";
            }
            if (sc_lcpj6.Contains("重度肥胖"))
            {
                fypj += "重度肥胖,";
            }
            // Same final normalisation as the single evaluators.
            if (string.IsNullOrEmpty(fypj))
            {
                fypj = "正常";
            }
            else
            {
                if (fypj != "正常")
                    fypj = fypj.Replace("正常", "");
            }

            // Each *_lcpj6 key carries the matching ffbz output, while the flag strings only shape
            // tgfypj.
            obj.Add("sc_lcpj1", sc_lcpj1);
            obj.Add("sc_lcpj2", sc_lcpj2);
            obj.Add("sc_lcpj3", sc_lcpj3);
            obj.Add("sc_lcpj4", sc_lcpj4);
            obj.Add("sc_lcpj6", sc_ffbz);
            obj.Add("tz_lcpj1", tz_lcpj1);
            obj.Add("tz_lcpj2", tz_lcpj2);
            obj.Add("tz_lcpj3", tz_lcpj3);
            obj.Add("tz_lcpj4", tz_lcpj4);
            obj.Add("tz_lcpj6", tz_ffbz);
            obj.Add("sgtz_lcpj1", sgtz_lcpj1);
            obj.Add("sgtz_lcpj2", sgtz_lcpj2);
            obj.Add("sgtz_lcpj6", sgtz_ffbz);
            obj.Add("tgfypj", fypj);

            fypj = fypj.Replace("正常", "");
            return obj;
        }
        /// <summary>
        /// 身高体重营养评价
        /// </summary>
        /// <param name="yl">月龄</param>
        /// <param name="sg">身高</param>
        /// <param name="tz">体重</param>
        /// <param name="xb">性别 1、2</param>
        /// <param name="csrq">出生日期</param>
        /// <param name="fsrq">测量日期</param>
        /// <param name="etbj_dzbpjff">评价标准</param>
        /// <param name="etbj_pjbz_lcf">评价层级</param>
        /// <param name="etbj_pjbz_bff">随访方案</param>
        /// <param name="fypj">总的体格发育评价</param>
        /// <returns></returns>
        Newtonsoft.Json.Linq.JObject EvaluateHeightWeightAlternateAssessment(string yl, string sg, string tz, string xb, DateTime csrq, DateTime fsrq,
            string etbj_dzbpjff, string etbj_pjbz_lcf, string etbj_pjbz_bff, string fypj)
        {
            // Same layout as the standard combined evaluator, but here the summary is driven by
            // the combined nutrition check alone.
            string sc_lcpj1 = string.Empty, sc_lcpj2 = string.Empty, sc_lcpj3 = string.Empty, sc_lcpj4 = string.Empty, sc_lcpj6 = string.Empty, sc_ffbz = string.Empty;
            string tz_lcpj1 = string.Empty, tz_lcpj2 = string.Empty, tz_lcpj3 = string.Empty, tz_lcpj4 = string.Empty, tz_lcpj6 = string.Empty, tz_ffbz = string.Empty;
            string sgtz_lcpj1 = string.Empty, sgtz_lcpj2 = string.Empty, sgtz_ffbz = string.Empty, sgtz_lcpj6 = string.Empty;
            string lb = string.Empty;
            string sc_lcpj6_ck = string.Empty;

            Newtonsoft.Json.Linq.JObject obj = new Newtonsoft.Json.Linq.JObject();
            try
            {
                if (!string.IsNullOrEmpty(sg))
                {
                    // Single height and weight ratings are still filled and returned, but their
                    // flag outputs never reach the summary.
                    if (BusinessLogic.ChildBasicBusiness.pj_sg(yl, etbj_pjbz_lcf, etbj_pjbz_bff, xb, Convert.ToDecimal(sg), csrq, fsrq, ref sc_lcpj1, ref sc_lcpj2, ref sc_lcpj3, ref sc_lcpj4, ref sc_lcpj6_ck, ref sc_ffbz))
                    {
                        if (string.IsNullOrEmpty(sc_lcpj1)) sc_lcpj1 = "正常";
                        if (string.IsNullOrEmpty(sc_lcpj2)) sc_lcpj2 = "正常";
                        if (string.IsNullOrEmpty(sc_lcpj3)) sc_lcpj3 = "正常";
                        if (string.IsNullOrEmpty(sc_lcpj4)) sc_lcpj4 = "正常";
                    }
                    lb = "sg";
                }
                if (!string.IsNullOrEmpty(tz))
                {
                    if (BusinessLogic.ChildBasicBusiness.pj_tz(yl, etbj_pjbz_lcf, etbj_pjbz_bff, xb, Convert.ToDecimal(tz), csrq, fsrq, ref tz_lcpj1, ref tz_lcpj2, ref tz_lcpj3, ref tz_lcpj4, ref tz_lcpj6, ref tz_ffbz))
                    {
                        if (string.IsNullOrEmpty(tz_lcpj1)) tz_lcpj1 = "正常";
                        if (string.IsNullOrEmpty(tz_lcpj2)) tz_lcpj2 = "正常";
                        if (string.IsNullOrEmpty(tz_lcpj3)) tz_lcpj3 = "正常";
                        if (string.IsNullOrEmpty(tz_lcpj4)) tz_lcpj4 = "正常";
                    }
                    lb = "tz";
                }
                if (!string.IsNullOrEmpty(sg) && !string.IsNullOrEmpty(tz))
                {
                    // pj_sgtz_yypj is the nutrition variant of the combined check, and it writes
                    // its flags straight into sgtz_lcpj6.
                    if (BusinessLogic.ChildBasicBusiness.pj_sgtz_yypj(yl, etbj_pjbz_lcf, xb, Convert.ToDecimal(sg), Convert.ToDecimal(tz), csrq, fsrq, ref sgtz_lcpj1, ref sgtz_lcpj2, ref sgtz_lcpj6, ref sgtz_ffbz))
                    {
                        if (string.IsNullOrEmpty(sgtz_lcpj1)) sgtz_lcpj1 = "正常";
                        if (string.IsNullOrEmpty(sgtz_lcpj2)) sgtz_lcpj2 = "正常";
                    }
                    lb = "sgtz";
                }
                // Only the combined check's flags drive the summary. If either value is missing,
                // sgtz_lcpj6 stays empty and the seven tags are stripped with none added back.
                // There is no severe-malnutrition rule and no "无对应标准" default in this variant.
                sc_lcpj6 = sgtz_lcpj6;
                strCode = JGeneral.StatusCode._200;
            }
            catch (Exception e)
            {
                strMsg = JGeneral.JString.ReplaceAll(e.Message);
            }
            //处理调用结果统一返回
            if (fypj.Contains("生长迟缓"))
            {
                // Same remove-then-re-add merge as the standard combined evaluator, keyed on the
                // combined nutrition flags.
                fypj = fypj.Replace("生长迟缓,", "");
            }
            if (fypj.Contains("低体重"))
            {
                fypj = fypj.Replace("低体重,", "");
            }
            if (fypj.Contains("消瘦"))
            {
                fypj = fypj.Replace("消瘦,", "");
            }
            if (fypj.Contains("超重"))
            {
                fypj = fypj.Replace("超重,", "");
            }
            if (fypj.Contains("轻度肥胖"))
            {
                fypj = fypj.Replace("轻度肥胖,", "");
            }
            if (fypj.Contains("中度肥胖"))
            {
                fypj = fypj.Replace("中度肥胖,", "");
            }
            if (fypj.Contains("重度肥胖"))
            {
                fypj = fypj.Replace("重度肥胖,", "");
            }

            if (sc_lcpj6.Contains("生长迟缓"))
            {
                fypj += "生长迟缓,";
            }
            if (sc_lcpj6.Contains("低体重"))
            {
                fypj += "低体重,";
            }
            if (sc_lcpj6.Contains("消瘦"))
            {
                fypj += "消瘦,";
            }
            if (sc_lcpj6.Contains("超重"))
            {
                fypj += "超重,";
            }
            if (sc_lcpj6.Contains("轻度肥胖"))
            {
                fypj += "轻度肥胖,";
            }
            if (sc_lcpj6.Contains("中度肥胖"))
            {
                fypj += "中度肥胖,";
            }
            if (sc_lcpj6.Contains("重度肥胖"))
            {
                fypj += "重度肥胖,";
            }
            // Empty becomes 正常; otherwise 正常 is stripped from a mixed summary.
            if (string.IsNullOrEmpty(fypj))
            {
                fypj = "正常";
            }
            else
            {
                if (fypj != "正常")
                    fypj = fypj.Replace("正常", "");
            }
            // The output keys match the standard combined evaluator, so the client reads either
            // result the same way.
            obj.Add("sc_lcpj1", sc_lcpj1);
            obj.Add("sc_lcpj2", sc_lcpj2);
            obj.Add("sc_lcpj3", sc_lcpj3);
            obj.Add("sc_lcpj4", sc_lcpj4);
            obj.Add("sc_lcpj6", sc_ffbz);
            obj.Add("tz_lcpj1", tz_lcpj1);
            obj.Add("tz_lcpj2", tz_lcpj2);
            obj.Add("tz_lcpj3", tz_lcpj3);
            obj.Add("tz_lcpj4", tz_lcpj4);
            obj.Add("tz_lcpj6", tz_ffbz);
            obj.Add("sgtz_lcpj1", sgtz_lcpj1);
            obj.Add("sgtz_lcpj2", sgtz_lcpj2);
            obj.Add("sgtz_lcpj6", sgtz_ffbz);
            obj.Add("tgfypj", fypj);
            return obj;
        }
        /// <summary>
        /// 头围评价
        /// </summary>
        /// <param name="tw">头围</param>
        /// <param name="xb">性别 1、2</param>
        /// <param name="csrq">出生日期</param>
        /// <param name="fsrq">测量日期</param>
        /// <param name="etbj_who">评价标准</param>
        /// <returns></returns>
        Newtonsoft.Json.Linq.JObject EvaluateTemperatureAssessment(string tw, string xb, DateTime csrq, DateTime fsrq, string etbj_who)
        {
            // Rates head circumference against the standard named by etbj_who; the only output is
            // a single rating.
            string tw_lcpj1 = string.Empty;
            Newtonsoft.Json.Linq.JObject obj = new Newtonsoft.Json.Linq.JObject();
            try
            {
                // tw is parsed as a decimal, so bad text throws into the catch. A false return
                // sets neither strCode nor strMsg and leaves twpj empty.
                if (BusinessLogic.ChildBasicBusiness.pj_tw(etbj_who, xb, Convert.ToDecimal(tw), csrq, fsrq, ref tw_lcpj1))
                {
                    if (string.IsNullOrEmpty(tw_lcpj1)) tw_lcpj1 = "正常";
                    strCode = JGeneral.StatusCode._200;
                }
            }
            catch (Exception e)
            {
                strMsg = JGeneral.JString.ReplaceAll(e.Message);
            }
            // The head rating does not touch the tgfypj summary.
            obj.Add("twpj", tw_lcpj1);
            return obj;
        }
    }
}
