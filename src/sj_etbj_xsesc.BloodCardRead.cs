/*
 * Serves two read requests that each build one JObject from request parameters, database lookups
 * and fixed defaults, then return it through JString.CallBackCode under the "data" key.
 * ReadScreeningInfo either prefills a new sj_xsesc_cxk entry (lx = "init") or loads an existing
 * one by xkid, filling in the linked mother and father person records. The prefill tries three
 * sources in turn: an open record for the etid, an open record matching name, birth day and sex,
 * and finally the bSjycfckxsedj record for the etid. readsyjg reports the test status and measured
 * values for one record. Both methods read requst and currentOperator and write strCode, strMsg
 * and _json, none of which are declared here: data is appended only while strMsg is empty, and any
 * exception becomes strMsg.
 */
using System;
using System.Collections.Generic;

using AppYcf;

using DataModels;
using BusinessLogic;

using eroStandComm;
using JDBGeneral;
using JGeneral;

using System.Web;

using AppInterFace;

using Newtonsoft.Json.Linq;

namespace AppEtbj
{
    public partial class sj_etbj_xsesc : XsescInterFace
    {
        /// <summary>
        /// Returns a callback string whose data is one JSON object describing a record and its two
        /// linked persons. The value of lx selects the mode: "init" prefills a new entry, and any
        /// other value loads the record named by xkid. Newtonsoft's JObject.Add throws on a key
        /// that already exists, so each branch writes each key once. A clash would reach the outer
        /// catch and come back as the error message.
        /// </summary>
        public string ReadScreeningInfo()
        {
            try
            {
                String etbh = requst["etid"];
                String xkid = requst["xkid"];
                String lx = requst["lx"];

                JObject json = new JObject();

                // These empty instances are replaced by the GetModel results below, so the later
                // null checks test the lookup results, not these objects.
                MaternalPersonInfo grxx = new MaternalPersonInfo();
                FatherInfo grxx_ar = new FatherInfo();

                if (lx == "init")
                {
                    // Fetched with the same etid before any branching, but only read in prefill
                    // path 3, where neither an open record nor a name was found.
                    sj_ycf_ck_xsedj ycf_ck_xse = bSjycfckxsedj.GetModel(currentOperator.yhid, etbh);
                    // Finds an open record (zt=0) for this etid. The query takes a single row with
                    // no ordering, and the id it returns drives prefill path 1.
                    object sh = DbHelper.GetSingle("select top 1 xkid from " + DbHelper._FN + ".dbo.sj_xsesc_cxk where zt=0 and etid='" + EscapeSqlLiteral(etbh) + "'");
                    // The next number is one past the maximum over the whole table, whatever the
                    // zt value. For example, a maximum of 1057 yields "1058" for both sybh and
                    // xkbh. A result that is not numeric makes Convert.ToInt32 throw into the
                    // outer catch.
                    object o2 = DbHelper.GetSingle("select max(sybh) from " + DbHelper._FN + ".dbo.sj_xsesc_cxk  ");
                    if (o2 != null)
                    {
                        json.Add("sybh", Convert.ToString(Convert.ToInt32(o2.ToString()) + 1));
                        json.Add("xkbh", Convert.ToString(Convert.ToInt32(o2.ToString()) + 1));
                    }

                    // Prefill path 1: an open record already exists for this etid.
                    if (sh != null)
                    {
                        sj_xsesc_cxk model = bSjxsesccxk.GetModel(currentOperator.yhid, sh.ToString());
                        if (model != null)
                        {
                            // Mother and father are looked up separately by the grid ids stored on
                            // the record. Either may be missing, and each falls back to its own
                            // defaults.
                            grxx = bSjfybjgrxx.GetModel(currentOperator.yhid, model.mq_grid);
                            grxx_ar = bSjfybjgrxxar.GetModel(currentOperator.yhid, model.fq_grid);
                            if (grxx != null)
                            {
                                json.Add("mq_xm", grxx.xm);
                                json.Add("mq_sfz_hm", grxx.sfz_hm);
                                json.Add("mq_csrq", grxx.csrq);
                                // The null-date sentinel means there is no birth date, so age is
                                // sent as an empty string. Otherwise the years come from getYears,
                                // and Convert.ToByte throws for a result outside 0–255, which the
                                // catch reports as an error.
                                if (grxx.csrq != DefaultValue.DefaultValueForNullDate)
                                {
                                    json.Add("mq_nl", Convert.ToByte(ChildBasicBusiness.getYears(grxx.csrq, DateTime.Now)));
                                }
                                else
                                    json.Add("mq_nl", "");

                                // The phone field is sent empty rather than read from the person
                                // record.
                                json.Add("mq_lxdh", "");
                                json.Add("mq_gj", grxx.gj);
                                json.Add("mq_mz", grxx.mz);
                                json.Add("mq_whcd", grxx.whcd);
                                json.Add("mq_hkdz_arrdqid", grxx.hkdz_arrdqid);
                                json.Add("mq_hkdz_mx", grxx.hkdz_mx);
                                json.Add("mq_jtzz_arrdqid", grxx.jtzz_arrdqid);
                                json.Add("mq_jtzz_mx", grxx.jtzz_mx);
                            }
                            else
                            {
                                // Without a mother record only mq_csrq and the two fixed defaults
                                // for mq_gj and mq_mz are sent. The other mq_ keys stay absent.
                                json.Add("mq_csrq", "");
                                json.Add("mq_gj", "中国");
                                json.Add("mq_mz", "汉族");
                            }

                            if (grxx_ar != null)
                            {
                                json.Add("fq_xm", grxx_ar.xm);
                                json.Add("fq_sfz_hm", grxx_ar.sfz_hm);
                                json.Add("fq_csrq", grxx_ar.csrq);
                                if (grxx_ar.csrq != DefaultValue.DefaultValueForNullDate)
                                {
                                    json.Add("fq_nl", Convert.ToByte(ChildBasicBusiness.getYears(grxx_ar.csrq, DateTime.Now)));
                                }
                                else
                                    json.Add("fq_nl", "");
                                json.Add("fq_lxdh", "");
                                json.Add("fq_gj", grxx_ar.gj);
                                json.Add("fq_mz", grxx_ar.mz);
                                json.Add("fq_whcd", grxx_ar.whcd);
                                json.Add("fq_hkdz_arrdqid", grxx_ar.hkdz_arrdqid);
                                json.Add("fq_hkdz_mx", grxx_ar.hkdz_mx);
                                json.Add("fq_jtzz_arrdqid", grxx_ar.jtzz_arrdqid);
                                json.Add("fq_jtzz_mx", grxx_ar.jtzz_mx);
                            }
                            else
                            {
                                json.Add("fq_csrq", "");
                                json.Add("fq_gj", "中国");
                                json.Add("fq_mz", "汉族");
                            }

                            // xklx is blank and fmfs is a constant. The child's own fields are
                            // copied from the open record.
                            json.Add("xklx", "");
                            json.Add("fmfs", "顺产(自然分娩)");
                            json.Add("xm", model.xm);
                            json.Add("xb", model.xb);
                            json.Add("csrq", model.csrq);
                            // The decimal and int sentinels mark unset measurements. They become
                            // empty strings so the client never sees the placeholder number.
                            if (model.cstz != DefaultValue.DefaultValueForDecimal)
                            {
                                json.Add("cstz", model.cstz);
                            }
                            else
                                json.Add("cstz", "");
                            if (model.csyz2 != DefaultValue.DefaultValueForInt)
                            {
                                json.Add("csyz2", model.csyz2);
                            }
                            else
                                json.Add("csyz2", "");
                            json.Add("csyz", model.csyz);
                            json.Add("mqjk", model.mqjk);
                            // Anything other than true maps to 否.
                            json.Add("czn", model.czn == true ? "是" : "否");
                            json.Add("fylx", model.fylx);
                            // xbgs and xbdx are constants wherever init mode sets them.
                            json.Add("xbgs", "3");
                            json.Add("xbdx", "6-8mm");
                        }
                        else
                        {
                            // The id pointed to a record that could not be loaded. The same person
                            // defaults are sent, and no child fields are added.
                            json.Add("mq_csrq", "");
                            json.Add("mq_gj", "中国");
                            json.Add("mq_mz", "汉族");
                            json.Add("fq_csrq", "");
                            json.Add("fq_gj", "中国");
                            json.Add("fq_mz", "汉族");
                        }
                    }
                    else
                    {
                        // Prefill path 2: there is no open record for this etid, so search by the
                        // name, birth date and sex the client sent.
                        if (!string.IsNullOrEmpty(requst["xm"]))
                        {
                            // The client's birth date is converted from GMT to local time before
                            // it is compared.
                            DateTime csrq = JString.GMTToLocal(requst["csrq"]);
                            string sssp = requst["xb"];

                            // Matches on the calendar day only, comparing year, month and day
                            // separately, and only among open records. When several rows match,
                            // the newest by cxsj wins. Name and sex pass through EscapeSqlLiteral
                            // before being spliced into the SQL text.
                            object sh2 = DbHelper.GetSingle("select top 1 xkid from " + DbHelper._FN + ".dbo.sj_xsesc_cxk where zt=0 and xm='" + EscapeSqlLiteral(requst["xm"]) + "' and year(csrq)=year('" + csrq.ToString() + "') and month(csrq)=month('" + csrq.ToString() + "') and day(csrq)=day('" + csrq.ToString() + "') and xb='" + EscapeSqlLiteral(sssp) + "' order by cxsj desc");
                            // If nothing matches, this path adds no person or child keys at all.
                            // The payload then holds only the sequence numbers and the operator
                            // fields added after the branches.
                            if (sh2 != null)
                            {
                                sj_xsesc_cxk _model = bSjxsesccxk.GetModel(currentOperator.yhid, sh2.ToString());
                                if (_model != null)
                                {
                                    // Same person mapping as path 1.
                                    grxx = bSjfybjgrxx.GetModel(currentOperator.yhid, _model.mq_grid);
                                    grxx_ar = bSjfybjgrxxar.GetModel(currentOperator.yhid, _model.fq_grid);
                                    if (grxx != null)
                                    {
                                        json.Add("mq_xm", grxx.xm);
                                        json.Add("mq_sfz_hm", grxx.sfz_hm);
                                        json.Add("mq_csrq", grxx.csrq);
                                        if (grxx.csrq != DefaultValue.DefaultValueForNullDate)
                                        {
                                            json.Add("mq_nl", Convert.ToByte(ChildBasicBusiness.getYears(grxx.csrq, DateTime.Now)));
                                        }
                                        else
                                            json.Add("mq_nl", "");

                                        json.Add("mq_lxdh", "");
                                        json.Add("mq_gj", grxx.gj);
                                        json.Add("mq_mz", grxx.mz);
                                        json.Add("mq_whcd", grxx.whcd);
                                        json.Add("mq_hkdz_arrdqid", grxx.hkdz_arrdqid);
                                        json.Add("mq_hkdz_mx", grxx.hkdz_mx);
                                        json.Add("mq_jtzz_arrdqid", grxx.jtzz_arrdqid);
                                        json.Add("mq_jtzz_mx", grxx.jtzz_mx);
                                    }
                                    else
                                    {
                                        json.Add("mq_csrq", "");
                                        json.Add("mq_gj", "中国");
                                        json.Add("mq_mz", "汉族");
                                    }

                                    if (grxx_ar != null)
                                    {
                                        json.Add("fq_xm", grxx_ar.xm);
                                        json.Add("fq_sfz_hm", grxx_ar.sfz_hm);
                                        json.Add("fq_csrq", grxx_ar.csrq);
                                        if (grxx_ar.csrq != DefaultValue.DefaultValueForNullDate)
                                        {
                                            json.Add("fq_nl", Convert.ToByte(ChildBasicBusiness.getYears(grxx_ar.csrq, DateTime.Now)));
                                        }
                                        else
                                            json.Add("fq_nl", "");
                                        json.Add("fq_lxdh", "");
                                        json.Add("fq_gj", grxx_ar.gj);
                                        json.Add("fq_mz", grxx_ar.mz);
                                        json.Add("fq_whcd", grxx_ar.whcd);
                                        json.Add("fq_hkdz_arrdqid", grxx_ar.hkdz_arrdqid);
                                        json.Add("fq_hkdz_mx", grxx_ar.hkdz_mx);
                                        json.Add("fq_jtzz_arrdqid", grxx_ar.jtzz_arrdqid);
                                        json.Add("fq_jtzz_mx", grxx_ar.jtzz_mx);
                                    }
                                    else
                                    {
                                        json.Add("fq_csrq", "");
                                        json.Add("fq_gj", "中国");
                                        json.Add("fq_mz", "汉族");
                                    }


                                    // Unlike path 1, etid is added here. Path 1 would already have
                                    // found an open record carrying the requested etid, so the
                                    // matched record's own etid differs from the request and is
                                    // sent back.
                                    json.Add("xklx", "");
                                    json.Add("fmfs", "顺产(自然分娩)");
                                    json.Add("etid", _model.etid);
                                    json.Add("xm", _model.xm);
                                    json.Add("xb", _model.xb);
                                    json.Add("csrq", _model.csrq);
                                    if (_model.cstz != DefaultValue.DefaultValueForDecimal)
                                    {
                                        json.Add("cstz", _model.cstz);
                                    }
                                    else
                                        json.Add("cstz", "");
                                    if (_model.csyz2 != DefaultValue.DefaultValueForInt)
                                    {
                                        json.Add("csyz2", _model.csyz2);
                                    }
                                    else
                                        json.Add("csyz2", "");
                                    json.Add("csyz", _model.csyz);
                                    json.Add("mqjk", _model.mqjk);
                                    json.Add("czn", _model.czn == true ? "是" : "否");
                                    json.Add("fylx", _model.fylx);
                                    json.Add("xbgs", "3");
                                    json.Add("xbdx", "6-8mm");
                                }
                                else
                                {
                                    json.Add("mq_csrq", "");
                                    json.Add("mq_gj", "中国");
                                    json.Add("mq_mz", "汉族");
                                    json.Add("fq_csrq", "");
                                    json.Add("fq_gj", "中国");
                                    json.Add("fq_mz", "汉族");
                                }
                            }
                        }
                        else
                        {
                            // Prefill path 3: there is no open record and no name, so start from
                            // blank persons with the fixed nationality and ethnicity defaults.
                            json.Add("mq_csrq", "");
                            json.Add("mq_gj", "中国");
                            json.Add("mq_mz", "汉族");
                            json.Add("fq_csrq", "");
                            json.Add("fq_gj", "中国");
                            json.Add("fq_mz", "汉族");

                            // With the record fetched at the start, the child fields are copied
                            // from it. Its birth time and weight come from cssj and tz. The
                            // remaining fields get fixed defaults.
                            if (ycf_ck_xse != null)
                            {
                                json.Add("xklx", "初采");
                                json.Add("fmfs", "顺产(自然分娩)");
                                json.Add("xm", ycf_ck_xse.xm);
                                json.Add("csrq", ycf_ck_xse.cssj);
                                json.Add("xb", ycf_ck_xse.xb);
                                if (ycf_ck_xse.tz != DefaultValue.DefaultValueForDecimal)
                                {
                                    json.Add("cstz", ycf_ck_xse.tz);
                                }
                                else
                                    json.Add("cstz", "");
                                if (ycf_ck_xse.csyz2 != DefaultValue.DefaultValueForInt)
                                {
                                    json.Add("csyz2", ycf_ck_xse.csyz2);
                                }
                                else
                                    json.Add("csyz2", "");
                                json.Add("csyz", ycf_ck_xse.csyz);
                                json.Add("mqjk", "无");
                                json.Add("czn", "是");
                                json.Add("fylx", "免费");
                                json.Add("xbgs", "3");
                                json.Add("xbdx", "6-8mm");
                            }
                            else {
                                // No source record: only the fixed defaults are sent, and name,
                                // sex, birth date and measurements stay absent.
                                json.Add("xklx", "初采");
                                json.Add("fmfs", "顺产(自然分娩)");
                                json.Add("mqjk", "无");
                                json.Add("czn", "是");
                                json.Add("fylx", "免费");
                                json.Add("xbgs", "3");
                                json.Add("xbdx", "6-8mm");
                            }
                        }
                    }
                    // Every init-mode payload stamps the current operator's dwid and ryid and the
                    // server's current time into cxdwid, cxysid and cxsj.
                    json.Add("cxdwid", currentOperator.dwid);
                    json.Add("cxysid", currentOperator.ryid);
                    json.Add("cxsj", DateTime.Now);
                }
                else
                {
                    // Load mode fetches the record by xkid. Unlike init mode, a missing mother or
                    // father gets no default keys here.
                    sj_xsesc_cxk model = bSjxsesccxk.GetModel(currentOperator.yhid, xkid);
                    if (model != null)
                    {
                        grxx = bSjfybjgrxx.GetModel(currentOperator.yhid, model.mq_grid);
                        grxx_ar = bSjfybjgrxxar.GetModel(currentOperator.yhid, model.fq_grid);
                        if (grxx != null)
                        {
                            json.Add("mq_xm", grxx.xm);
                            json.Add("mq_sfz_hm", grxx.sfz_hm);
                            json.Add("mq_csrq", grxx.csrq);
                            if (grxx.csrq != DefaultValue.DefaultValueForNullDate)
                            {
                                json.Add("mq_nl", Convert.ToByte(ChildBasicBusiness.getYears(grxx.csrq, DateTime.Now)));
                            }
                            else
                                json.Add("mq_nl", "");

                            json.Add("mq_lxdh", "");
                            json.Add("mq_gj", grxx.gj);
                            json.Add("mq_mz", grxx.mz);
                            json.Add("mq_whcd", grxx.whcd);
                            json.Add("mq_hkdz_arrdqid", grxx.hkdz_arrdqid);
                            json.Add("mq_hkdz_mx", grxx.hkdz_mx);
                            json.Add("mq_jtzz_arrdqid", grxx.jtzz_arrdqid);
                            json.Add("mq_jtzz_mx", grxx.jtzz_mx);
                        }

                        if (grxx_ar != null)
                        {
                            json.Add("fq_xm", grxx_ar.xm);
                            json.Add("fq_sfz_hm", grxx_ar.sfz_hm);
                            json.Add("fq_csrq", grxx_ar.csrq);
                            if (grxx_ar.csrq != DefaultValue.DefaultValueForNullDate)
                            {
                                json.Add("fq_nl", Convert.ToByte(ChildBasicBusiness.getYears(grxx_ar.csrq, DateTime.Now)));
                            }
                            else
                                json.Add("fq_nl", "");
                            json.Add("fq_lxdh", "");
                            json.Add("fq_gj", grxx_ar.gj);
                            json.Add("fq_mz", grxx_ar.mz);
                            json.Add("fq_whcd", grxx_ar.whcd);
                            json.Add("fq_hkdz_arrdqid", grxx_ar.hkdz_arrdqid);
                            json.Add("fq_hkdz_mx", grxx_ar.hkdz_mx);
                            json.Add("fq_jtzz_arrdqid", grxx_ar.jtzz_arrdqid);
                            json.Add("fq_jtzz_mx", grxx_ar.jtzz_mx);
                        }

                        // Merges every serialized property of the record into the object, so keys
                        // that collide with the person fields above take the record's values. The
                        // Remove/Add pairs that follow swap raw values for display forms. Each
                        // Remove is required because Add would throw on a key the merge already
                        // created.
                        json.Merge(JObject.Parse(JsonHelper.SerializeObject(model)));
                        // mqjk and czn are removed now and re-added further down as text labels.
                        json.Remove("mqjk");
                        json.Remove("czn");
                        json.Remove("fyje");
                        // fyje, cstz and csyz2 follow the sentinel rule: an unset value becomes an
                        // empty string, and a set value is re-added unchanged.
                        if (model.fyje != DefaultValue.DefaultValueForDecimal)
                        {
                            json.Add("fyje", model.fyje);
                        }
                        else
                            json.Add("fyje", "");
                        json.Remove("cstz");
                        if (model.cstz != DefaultValue.DefaultValueForDecimal)
                        {
                            json.Add("cstz", model.cstz);
                        }
                        else
                            json.Add("cstz", "");
                        json.Remove("csyz2");
                        if (model.csyz2 != DefaultValue.DefaultValueForInt)
                        {
                            json.Add("csyz2", model.csyz2);
                        }
                        else
                            json.Add("csyz2", "");
                        // mqjk becomes 有 when true and 无 otherwise. czn below maps to 是 and 否 the
                        // same way.
                        if (model.mqjk == true)
                        {
                            json.Add("mqjk", "有");
                        }
                        else
                        {
                            json.Add("mqjk", "无");
                        }
                        if (model.czn == true)
                        {
                            json.Add("czn", "是");
                        }
                        else
                        {
                            json.Add("czn", "否");
                        }
                        // Open rows for this xkid are fetched by appending a condition to the
                        // filter text. Only the first row returned is copied, so any further
                        // matches are ignored.
                        List<UnqualifiedRecord> bhgmodels = bSjxsescbhgxk.GetModelFilter(currentOperator.yhid, " and zt=0 and xkid='" + EscapeSqlLiteral(xkid) + "'");
                        if (bhgmodels.Count > 0)
                        {
                            json.Add("djid", bhgmodels[0].djid);
                            json.Add("bhgyy", bhgmodels[0].bhgyy);
                            json.Add("clfs", bhgmodels[0].clfs);
                            json.Add("djdwid", bhgmodels[0].djdwid);
                            json.Add("djysid", bhgmodels[0].djysid);
                            json.Add("djrq", bhgmodels[0].djrq);
                        }
                    }else
                    {
                        // The xkid is unknown, so an empty form is returned with init-style
                        // defaults and the operator stamps. xbdx is not set in this path.
                        json.Add("xklx", "初采");
                        json.Add("xm", "");
                        json.Add("xb", "");
                        json.Add("csrq", "");
                        json.Add("csyz", "");
                        json.Add("csyz2", "");
                        json.Add("cstz", "");
                        json.Add("mq_csrq", "");
                        json.Add("fq_csrq", "");
                        json.Add("mq_gj", "中国");
                        json.Add("mq_mz", "汉族");
                        json.Add("fq_gj", "中国");
                        json.Add("fq_mz", "汉族");
                        json.Add("mqjk", "无");
                        json.Add("czn", "是");
                        json.Add("fylx", "免费");
                        json.Add("xbgs", "3");
                        json.Add("cxdwid", currentOperator.dwid);
                        json.Add("cxysid", currentOperator.ryid);
                        json.Add("cxsj", DateTime.Now);
                    }

                }

                // strMsg is not local: data is appended and success reported only if nothing set a
                // message before or during this call. After an exception strCode keeps its earlier
                // value and _json is left unchanged.
                if (string.IsNullOrEmpty(strMsg))
                {
                    strCode = StatusCode._200;
                    strMsg = "数据读取成功";
                    _json.Append(JsonHelper.SerializeObject(json));
                }
            }
            catch (Exception e)
            {
                // The exception text goes through JString.ReplaceAll before it becomes the message
                // returned to the caller.
                strMsg = JString.ReplaceAll(e.Message.ToString());
            }
            // Trailing commas are stripped from the accumulated _json before it is wrapped under
            // the data key.
            return JString.CallBackCode(strCode, strMsg, "data", _json.ToString().TrimEnd(new char[] { ',' }));
        }

        /// <summary>
        /// Reports the test status and measured values for the record named by xkid. If the xkid is
        /// unknown the object stays empty but is still returned with the success code.
        /// </summary>
        public string readsyjg()
        {
            try
            {
                String etbh = requst["etid"];
                String xkid = requst["xkid"];

                JObject json = new JObject();

                sj_xsesc_cxk model = bSjxsesccxk.GetModel(currentOperator.yhid, xkid);
                if (model != null)
                {
                    // xkzt carries the record's xklx value, and xkwz is always blank.
                    json.Add("xkzt", model.xklx);
                    json.Add("sybh", model.sybh);
                    json.Add("xkwz", "");

                    // Any sj_xsesc_syxk row for this xkid counts here, whatever its zt. The unit
                    // lookup further down only considers zt=0 rows.
                    object sh = DbHelper.GetSingle("select top 1 syid from " + DbHelper._FN + ".dbo.sj_xsesc_syxk where xkid='" + EscapeSqlLiteral(xkid) + "'");
                    // The tested label needs both a non-empty jcjl and a matching row. A row
                    // without jcjl still reports 未实验.
                    if (!string.IsNullOrEmpty(model.jcjl))
                    {
                        if (sh != null)
                        {
                            json.Add("syzt", "已实验");
                        }
                        else
                            json.Add("syzt", "未实验");
                    }
                    else
                        json.Add("syzt", "未实验");

                    // Result fields are added only when jcjl is present. Otherwise the object
                    // holds just xkzt, sybh, xkwz and syzt.
                    if (!string.IsNullOrEmpty(model.jcjl))
                    {
                        json.Add("sfsh", "是");
                        // qzyx takes priority over kyyx. When both are true, Add first writes
                        // 可疑阳性儿 and the indexer then overwrites it with 确诊阳性儿. The indexer is used
                        // because a second Add of shjg would throw. When both are false the result
                        // is 正常.
                        if (model.kyyx == true)
                        {
                            json.Add("shjg", "可疑阳性儿");
                        }
                        if (model.qzyx == true)
                        {
                            json["shjg"] = "确诊阳性儿";
                        }
                        if (model.qzyx == false && model.kyyx == false)
                        {
                            json.Add("shjg", "正常");
                        }
                        // Each of pku, ch, g6pd and cah is sent as an empty string when it holds
                        // the decimal sentinel. Its _jg companion is always passed through as
                        // stored.
                        if (model.pku != DefaultValue.DefaultValueForDecimal)
                        {
                            json.Add("pku", model.pku);
                        }
                        else
                        {
                            json.Add("pku", "");
                        }
                        json.Add("pku_jg", model.pku_jg);
                        if (model.ch != DefaultValue.DefaultValueForDecimal)
                        {
                            json.Add("ch", model.ch);
                        }
                        else
                        {
                            json.Add("ch", "");
                        }
                        json.Add("ch_jg", model.ch_jg);
                        if (model.g6pd != DefaultValue.DefaultValueForDecimal)
                        {
                            json.Add("g6pd", model.g6pd);
                        }
                        else
                        {
                            json.Add("g6pd", "");
                        }
                        json.Add("g6pd_jg", model.g6pd_jg);
                        if (model.cah != DefaultValue.DefaultValueForDecimal)
                        {
                            json.Add("cah", model.cah);
                        }
                        else
                        {
                            json.Add("cah", "");
                        }
                        json.Add("cah_jg", model.cah_jg);


                        // The testing unit comes from an open syxk row for this xkid. If there is
                        // none, the current operator's unit name is used instead.
                        object sh2 = DbHelper.GetSingle("select top 1 dwid from " + DbHelper._FN + ".dbo.sj_xsesc_syxk where zt=0 and xkid='" + EscapeSqlLiteral(xkid) + "'");
                        if (sh2 != null)
                        {
                            // If GetModel returns null for this unit id, reading mc throws, and
                            // the catch returns the exception message instead of data.
                            string dwmc2 = bDmxtgldwdm.GetModel(currentOperator.yhid, sh2.ToString()).mc;
                            json.Add("sydw", dwmc2);
                        }
                        else
                        {
                            json.Add("sydw", currentOperator.dwmc);
                        }
                    }

                }

                // Same completion rule as ReadScreeningInfo: success is reported only while strMsg
                // is still empty.
                if (string.IsNullOrEmpty(strMsg))
                {
                    strCode = StatusCode._200;
                    strMsg = "数据读取成功";
                    _json.Append(JsonHelper.SerializeObject(json));
                }
            }
            catch (Exception e)
            {
                // As above, the exception text passes through JString.ReplaceAll and replaces any
                // data.
                strMsg = JString.ReplaceAll(e.Message.ToString());
            }
            return JString.CallBackCode(strCode, strMsg, "data", _json.ToString().TrimEnd(new char[] { ',' }));
        }
    }
}
