/*
 * Builds the JSON answer for one child's record, looked up by the etid request value and scoped to
 * the current operator's yhid. When an active child row exists, it merges several business models
 * into one JObject and swaps sentinel default values for empty strings. It also adds derived ages,
 * a household-location class, the assigned doctors and a photo url. When no such row exists, it
 * copies a few identity fields from two registration views instead. The shared strCode, strMsg and
 * _json fields carry the outcome: success data is stored only while strMsg is still empty, and
 * JString.CallBackCode wraps what they hold at the end.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Web;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using JDBGeneral;
using JGeneral;
using System.Data;
using Newtonsoft.Json.Converters;
using eroStandComm;
using DataModels;

namespace AppEtbj
{
    /// <summary>
    /// 儿童保健建档接口
    /// </summary>
    public partial class ChildHealthHandler
    {
        /// <summary>
        /// 读取儿童基本资料
        /// </summary>
        /// <returns></returns>
        public string jbzlRead()
        {
            // Every database and model call below sits inside this try, so any exception, whether
            // from a query or from string handling, becomes the message at the catch instead of
            // leaving the handler.
            try
            {
                // etid is kept unescaped for the BusinessLogic GetModel calls; only the SQL text
                // built in this method uses the escaped copy made next.
                var etid = requst["etid"];
                // Doubling each single quote lets the value sit inside the quoted string literals
                // of the hand-built SQL, so a'b becomes a''b; a missing etid becomes an empty
                // string first.
                var etidSql = (etid ?? string.Empty).Replace("'", "''");

                // Only a row with zt=0 counts; when none is found, res is null and the method goes
                // to the registration-view branch near the end.
                var res = DbHelper.GetSingle($"select top 1 etid from {DbHelper._ET}.dbo.sj_et_xse where etid='{etidSql}' and zt=0 ");
                // Starts empty; each branch below fills it either by Merge or by a Remove followed
                // by an Add.
                JObject result = new JObject();
                // A non-null res only proves that an active row exists; the models below are still
                // fetched per operator and can each come back null.
                if (res != null)
                {
                    //获取儿童基础信息
                    ChildRecord modeljczl = BusinessLogic.ChildInfoBusiness.GetModel(currentOperator.yhid, etid);
                    // With no ChildRecord (the row belongs to another yhid), the else branch has no
                    // grid to look up, so it answers an empty csrq and the photo url only.
                    if (modeljczl != null)
                    {
                        //获取基本情况
                        ChildBasicCondition model = BusinessLogic.bSjetxsejbqk.GetModel(etid, currentOperator.yhid);
                        // Without a basic-condition model, result stays empty at this point and
                        // the later merges and adds supply all its keys.
                        if (model != null)
                        {
                            //删除死亡时间、死亡地址、死亡原因字段
                            result = JObject.Parse(JsonHelper.SerializeObject(model));
                            result.Remove("zg_swsj");
                            result.Remove("zg_swdd");
                            result.Remove("zg_swyy");
                            // JObject.Merge with default settings copies the ChildRecord
                            // properties over same-named ones from the basic condition, except
                            // that null values do not overwrite; so for a shared key with a value,
                            // ChildRecord wins.
                            result.Merge(JObject.Parse(JsonHelper.SerializeObject(modeljczl)));
                            // JObject.Add throws when the key already exists, so each Remove
                            // before an Add is needed; together they replace the serialized value
                            // with either "" or the raw value.
                            result.Remove("sycmr_xzsj");
                            // DefaultValueForNullDate marks "no date" in the model and is sent as
                            // an empty string so the client shows a blank field. The same
                            // sentinel-to-blank pattern repeats for the fields below, with the
                            // sentinel chosen by the field's type: int, byte, smallint, decimal or
                            // date.
                            if (model.sycmr_xzsj == DefaultValue.DefaultValueForNullDate)
                            {
                                result.Add("sycmr_xzsj", "");
                            }
                            else
                            {
                                result.Add("sycmr_xzsj", model.sycmr_xzsj);
                            }
                            result.Remove("yq_nl");
                            if (model.yq_nl == DefaultValue.DefaultValueForInt)
                            {
                                result.Add("yq_nl", "");
                            }
                            else
                            {
                                result.Add("yq_nl", model.yq_nl);
                            }

                        }
                        //获取基本资料
                        ChildBasicInfo modeljbzl = BusinessLogic.ChildBasicBusiness.GetModel(currentOperator.yhid, etid);
                        // The ages, household class, yz2 and the two decimal yl fields are written
                        // only when basic info exists; without it the response lacks those keys.
                        if (modeljbzl != null)
                        {
                            result.Merge(JObject.Parse(JsonHelper.SerializeObject(modeljbzl)));
                            // jdnl is computed from birth date to jdrq, and sznl from birth date
                            // to now, by the same SZNL helper; yl is the month count
                            // getTotalMonths returns from birth to now.
                            string jdnl = BusinessLogic.ChildBasicBusiness.SZNL(modeljczl.csrq, modeljbzl.jdrq);
                            // jdnl is added without a Remove, so it must not already be a key of
                            // the merged objects, or Add throws and the catch takes over.
                            result.Add("jdnl", jdnl);
                            result.Remove("sznl");
                            string sznl = BusinessLogic.ChildBasicBusiness.SZNL(modeljczl.csrq, DateTime.Now);
                            result.Add("sznl", sznl);
                            result.Remove("yl");
                            int yl = BusinessLogic.ChildBasicBusiness.getTotalMonths(modeljczl.csrq, DateTime.Now);
                            result.Add("yl", yl);
                            // Classifies the household address by how many leading characters of
                            // its region id match the operator's dqid: six gives 县内, four gives
                            // 市内县外, two gives 省内市外, otherwise 省外. For example hkdz_dqid 330102
                            // against dqid 330106 differ within six characters but share 3301,
                            // giving 市内县外. The four branches cover every case, so hjfl is always
                            // set when the id is non-empty.
                            if (!string.IsNullOrEmpty(modeljczl.hkdz_dqid))
                            {
                                if (modeljczl.hkdz_dqid.Substring(0, 6) == currentOperator.dqid.Substring(0, 6))
                                {
                                    modeljczl.hjfl = "县内";
                                }
                                else if (modeljczl.hkdz_dqid.Substring(0, 6) != currentOperator.dqid.Substring(0, 6) && modeljczl.hkdz_dqid.Substring(0, 4) == currentOperator.dqid.Substring(0, 4))
                                {
                                    modeljczl.hjfl = "市内县外"; ;
                                }
                                else if (modeljczl.hkdz_dqid.Substring(0, 4) != currentOperator.dqid.Substring(0, 4) && modeljczl.hkdz_dqid.Substring(0, 2) == currentOperator.dqid.Substring(0, 2))
                                {
                                    modeljczl.hjfl = "省内市外";
                                }
                                else if (modeljczl.hkdz_dqid.Substring(0, 2) != currentOperator.dqid.Substring(0, 2))
                                {
                                    modeljczl.hjfl = "省外";
                                }
                            }
                            else
                            {
                                // A null or empty household region id is treated as 县内.
                                modeljczl.hjfl = "县内";
                            }
                            // hjfl is first stored on the model object and then copied into
                            // result; the model is not serialized again, so the copy here is what
                            // reaches the client.
                            result.Remove("hjfl");
                            result.Add("hjfl", modeljczl.hjfl);

                            result.Remove("yz2");

                            // yz2 comes from ChildRecord, yet it is emitted only inside this
                            // basic-info block.
                            if (modeljczl.yz2 == DefaultValue.DefaultValueForByte)
                            {
                                result.Add("yz2", "");
                            }
                            else
                            {
                                result.Add("yz2", modeljczl.yz2);
                            }
                            result.Remove("dnsj_yl");
                            // The two yl values use the decimal sentinel; a match is sent as "".
                            if (modeljbzl.dnsj_yl == DefaultValue.DefaultValueForDecimal)
                            {
                                result.Add("dnsj_yl", "");
                            }
                            else
                            {
                                result.Add("dnsj_yl", modeljbzl.dnsj_yl);
                            }
                            result.Remove("fstjsj_yl");
                            if (modeljbzl.fstjsj_yl == DefaultValue.DefaultValueForDecimal)
                            {
                                result.Add("fstjsj_yl", "");
                            }
                            else
                            {
                                result.Add("fstjsj_yl", modeljbzl.fstjsj_yl);
                            }

                        }

                        //获取母亲孕产史
                        object sjid = DbHelper.GetSingle($"select top 1 sjid from {DbHelper._ET}.dbo.sj_fnbj_ycs_al where dybid='{etidSql}' and dyb='sj_et_xse' and zt=0 ");
                        if (sjid != null)
                        {
                            InfantScreeningCase model1 = BusinessLogic.bSjfnbjycsal.GetModel(currentOperator.yhid, sjid.ToString());
                            if (model1 != null)
                            {
                                // Each count is written under a ycs_ prefix, which keeps these
                                // mother's-history values apart from the child's own yc and cc
                                // keys written further down; the byte sentinel becomes "".
                                if (model1.yc == DefaultValue.DefaultValueForByte)
                                {
                                    result.Add("ycs_yc", "");
                                }
                                else
                                {
                                    result.Add("ycs_yc", model1.yc);
                                }
                                if (model1.cc == DefaultValue.DefaultValueForByte)
                                {
                                    result.Add("ycs_cc", "");
                                }
                                else
                                {
                                    result.Add("ycs_cc", model1.cc);
                                }
                                if (model1.zrlc == DefaultValue.DefaultValueForByte)
                                {
                                    result.Add("ycs_zrlc", "");
                                }
                                else
                                {
                                    result.Add("ycs_zrlc", model1.zrlc);
                                }
                                if (model1.rglc == DefaultValue.DefaultValueForByte)
                                {
                                    result.Add("ycs_rglc", "");
                                }
                                else
                                {
                                    result.Add("ycs_rglc", model1.rglc);
                                }
                                if (model1.zqyc == DefaultValue.DefaultValueForByte)
                                {
                                    result.Add("ycs_zqyc", "");
                                }
                                else
                                {
                                    result.Add("ycs_zqyc", model1.zqyc);
                                }
                                if (model1.zc == DefaultValue.DefaultValueForByte)
                                {
                                    result.Add("ycs_zc", "");
                                }
                                else
                                {
                                    result.Add("ycs_zc", model1.zc);
                                }
                                if (model1.zrc == DefaultValue.DefaultValueForByte)
                                {
                                    result.Add("ycs_zrc", "");
                                }
                                else
                                {
                                    result.Add("ycs_zrc", model1.zrc);
                                }
                                if (model1.ydzc == DefaultValue.DefaultValueForByte)
                                {
                                    result.Add("ycs_ydzc", "");
                                }
                                else
                                {
                                    result.Add("ycs_ydzc", model1.ydzc);
                                }
                                if (model1.pgc == DefaultValue.DefaultValueForByte)
                                {
                                    result.Add("ycs_pgc", "");
                                }
                                else
                                {
                                    result.Add("ycs_pgc", model1.pgc);
                                }
                                if (model1.st == DefaultValue.DefaultValueForByte)
                                {
                                    result.Add("ycs_st", "");
                                }
                                else
                                {
                                    result.Add("ycs_st", model1.st);
                                }
                                if (model1.sc == DefaultValue.DefaultValueForByte)
                                {
                                    result.Add("ycs_sc", "");
                                }
                                else
                                {
                                    result.Add("ycs_sc", model1.sc);
                                }
                                if (model1.qxe == DefaultValue.DefaultValueForByte)
                                {
                                    result.Add("ycs_qxe", "");
                                }
                                else
                                {
                                    result.Add("ycs_qxe", model1.qxe);
                                }

                                // qc_fmrq and qc_rszzrq are strings here, so the check looks for a
                                // placeholder date text inside them instead of comparing with a
                                // DefaultValue constant; a match is sent as "".
                                if (model1.qc_fmrq.Contains("1840/6/28"))
                                {
                                    result.Add("qc_fmrq", "");
                                }
                                else
                                {
                                    result.Add("qc_fmrq", model1.qc_fmrq);
                                }
                                if (model1.qc_rszzrq.Contains("1840/6/28"))
                                {
                                    result.Add("qc_rszzrq", "");
                                }
                                else
                                {
                                    result.Add("qc_rszzrq", model1.qc_rszzrq);
                                }
                                // These four values are passed through as they are, with no
                                // sentinel check.
                                result.Add("qc_rszzfs", model1.qc_rszzfs);
                                result.Add("rshbz", model1.rshbz);
                                result.Add("rsbfz", model1.rsbfz);

                                result.Add("qtycycs", model1.qtycycs);
                            }

                        }

                        // From here on the fields depend only on ChildRecord, so they are written
                        // whether or not the basic condition or the basic info was found.
                        result.Remove("sc");
                        if (modeljczl.sc == DefaultValue.DefaultValueForDecimal)
                        {
                            result.Add("sc", "");
                        }
                        else
                        {
                            result.Add("sc", modeljczl.sc);
                        }

                        result.Remove("tz");
                        if (modeljczl.tz == DefaultValue.DefaultValueForDecimal)
                        {
                            result.Add("tz", "");
                        }
                        else
                        {
                            result.Add("tz", modeljczl.tz);
                        }

                        result.Remove("yc");
                        if (modeljczl.yc == DefaultValue.DefaultValueForByte)
                        {
                            result.Add("yc", "");
                        }
                        else
                        {
                            result.Add("yc", modeljczl.yc);
                        }

                        result.Remove("cc");
                        if (modeljczl.cc == DefaultValue.DefaultValueForByte)
                        {
                            result.Add("cc", "");
                        }
                        else
                        {
                            result.Add("cc", modeljczl.cc);
                        }
                        result.Remove("ts");
                        if (modeljczl.ts == DefaultValue.DefaultValueForSmallInt)
                        {
                            result.Add("ts", "");
                        }
                        else
                        {
                            result.Add("ts", modeljczl.ts);
                        }
                        result.Remove("aspf_cs");
                        if (modeljczl.aspf_cs == DefaultValue.DefaultValueForByte)
                        {
                            result.Add("aspf_cs", "");
                        }
                        else
                        {
                            result.Add("aspf_cs", modeljczl.aspf_cs);
                        }
                        result.Remove("aspf_ch5");
                        if (modeljczl.aspf_ch5 == DefaultValue.DefaultValueForByte)
                        {
                            result.Add("aspf_ch5", "");
                        }
                        else
                        {
                            result.Add("aspf_ch5", modeljczl.aspf_ch5);
                        }
                        result.Remove("aspf_ch10");
                        if (modeljczl.aspf_ch10 == DefaultValue.DefaultValueForByte)
                        {
                            result.Add("aspf_ch10", "");
                        }
                        else
                        {
                            result.Add("aspf_ch10", modeljczl.aspf_ch10);
                        }
                        result.Remove("fq_nl");
                        if (modeljczl.fq_nl == DefaultValue.DefaultValueForInt)
                        {
                            result.Add("fq_nl", "");
                        }
                        else
                        {
                            result.Add("fq_nl", modeljczl.fq_nl);
                        }
                        result.Remove("fq_sg");
                        if (modeljczl.fq_sg == DefaultValue.DefaultValueForDecimal)
                        {
                            result.Add("fq_sg", "");
                        }
                        else
                        {
                            result.Add("fq_sg", modeljczl.fq_sg);
                        }
                        result.Remove("mq_nl");
                        if (modeljczl.mq_nl == DefaultValue.DefaultValueForByte)
                        {
                            result.Add("mq_nl", "");
                        }
                        else
                        {
                            result.Add("mq_nl", modeljczl.mq_nl);
                        }
                        result.Remove("mq_sg");
                        if (modeljczl.mq_sg == DefaultValue.DefaultValueForDecimal)
                        {
                            result.Add("mq_sg", "");
                        }
                        else
                        {
                            result.Add("mq_sg", modeljczl.mq_sg);
                        }
                        result.Remove("csrq");
                        if (modeljczl.csrq == DefaultValue.DefaultValueForNullDate)
                        {
                            result.Add("csrq", "");
                        }
                        else
                        {
                            result.Add("csrq", modeljczl.csrq);
                        }
                        // zcrq and jarq come from basic info, so that model is null-checked again
                        // before they are written.
                        if (modeljbzl != null)
                        {
                            result.Remove("zcrq");
                            if (modeljbzl.zcrq == DefaultValue.DefaultValueForNullDate)
                            {
                                result.Add("zcrq", DefaultValue.DefaultValueForNullDate);
                            }
                            else
                            {
                                result.Add("zcrq", modeljbzl.zcrq);
                            }
                            result.Remove("jarq");
                            if (modeljbzl.jarq == DefaultValue.DefaultValueForNullDate)
                            {
                                result.Add("jarq", "");
                            }
                            else
                            {
                                result.Add("jarq", modeljbzl.jarq);
                            }
                        }

                        result.Remove("fq_csrq");
                        if (modeljczl.fq_csrq == DefaultValue.DefaultValueForNullDate)
                        {
                            result.Add("fq_csrq", "");
                        }
                        else
                        {
                            result.Add("fq_csrq", modeljczl.fq_csrq);
                        }
                        result.Remove("mq_csrq");
                        if (modeljczl.mq_csrq == DefaultValue.DefaultValueForNullDate)
                        {
                            result.Add("mq_csrq", "");
                        }
                        else
                        {
                            result.Add("mq_csrq", modeljczl.mq_csrq);
                        }
                        //查询对应归属医师集合
                        DataTable dt = DbHelper.Query(@"select gwys from  " + DbHelper._ET + @".dbo.sj_et_xse xse 
inner join " + DbHelper._ET + @".dbo.sj_etbj_gweza gweza on xse.etid=gweza.etid and gweza.zt=0 
 inner join " + DbHelper._ET + @".dbo.sj_etbj_gweza_gwys gwys on gwys.gwezaid=gweza.gwezaid  and gwys.zt=0
where xse.etid='" + etidSql + "' and xse.zt=0 ").Tables[0];
                        // Each value is followed by a comma, so rows A and B give "A,B," and no
                        // rows give ""; the trailing comma stays in this value, since the TrimEnd
                        // at the end works only on the end of the whole serialized text.
                        string gwys = string.Empty;
                        foreach (DataRow dr in dt.Rows)
                        {
                            gwys += dr["gwys"].ToString() + ",";
                        }
                        // gwys is always added in this branch, even when it is an empty string.
                        result.Add("gwys", gwys);
                    }
                    else
                    {
                        //获取个人信息
                        MaternalPersonInfo modelgrxx = modeljczl == null ? null : BusinessLogic.bSjfybjgrxx.GetModel(currentOperator.yhid, modeljczl.grid);
                        if (modelgrxx != null)
                        {
                            result.Merge(JObject.Parse(JsonHelper.SerializeObject(modelgrxx)));
                        }
                        result.Remove("csrq");
                        if (modeljczl == null || modeljczl.csrq == DefaultValue.DefaultValueForNullDate)
                        {
                            result.Add("csrq", "");
                        }
                        else
                        {
                            result.Add("csrq", modelgrxx.csrq);
                        }
                    }
                    //获取儿童影像资料
                    sj_photo_img img = BusinessLogic.bSjphotoimg.GetModel(currentOperator.yhid, "sj_et_xse", etid);
                    if (img != null)
                    {
                        result.Add("httpurl", img.httpurl);
                    }
                    else
                    {
                        img = BusinessLogic.bSjphotoimg.GetModel(currentOperator.yhid, "sj_etbj_jbzl", etid);
                        if (img != null)
                        {
                            result.Add("httpurl", img.httpurl);
                        }
                        else
                            result.Add("httpurl", "");
                    }
                }
                else
                {
                    //从挂号系统获取数据
                    DataTable dt = DbHelper.Query($@"select patientid,xm,xb,jzkh,jzid,mz,sfz_hm,nl,lxdh,csrq,gj,ghrq,ghksmc as ghks,ghys from {DbHelper._ET}.dbo.vw_et_mzgzt_hs  where patientid='{etidSql}'").Tables[0];
                    if (dt.Rows.Count > 0)
                    {
                        result.Add("xm", dt.Rows[0]["xm"].ToString());
                        result.Add("gj", dt.Rows[0]["gj"].ToString());
                        result.Add("mz", dt.Rows[0]["mz"].ToString());
                        result.Add("xb", dt.Rows[0]["xb"].ToString());
                        result.Add("sfz_hm", dt.Rows[0]["sfz_hm"].ToString());
                        result.Add("lxdh", dt.Rows[0]["lxdh"].ToString());
                        result.Add("csrq", dt.Rows[0]["csrq"].ToString());
                    }
                    else
                    {
                        //从当前登记未结算数据
                        dt = DbHelper.Query($@"select patientid,xm,xb,jzkh,jzid,mz,sfz_hm,nl,lxdh,csrq,gj,ghrq,ghksmc as ghks,ghys from {DbHelper._ET}.dbo.vw_et_mzgzt_add  where patientid='{etidSql}'").Tables[0];
                        // When the first view has no row, the same seven fields are taken from
                        // vw_et_mzgzt_add; if neither view has a row, result carries only the img
                        // key.
                        if (dt.Rows.Count > 0)
                        {
                            result.Add("xm", dt.Rows[0]["xm"].ToString());
                            result.Add("gj", dt.Rows[0]["gj"].ToString());
                            result.Add("mz", dt.Rows[0]["mz"].ToString());
                            result.Add("xb", dt.Rows[0]["xb"].ToString());
                            result.Add("sfz_hm", dt.Rows[0]["sfz_hm"].ToString());
                            result.Add("lxdh", dt.Rows[0]["lxdh"].ToString());
                            result.Add("csrq", dt.Rows[0]["csrq"].ToString());
                        }

                    }
                    // This branch answers the photo under the key img with an empty value, while
                    // the record branch uses httpurl.
                    result.Add("img", "");
                }
                // strMsg is shared handler state; only while nothing has set it are the code set
                // to 200, the message set and the object appended to _json, otherwise none of
                // these change here.
                if (string.IsNullOrEmpty(strMsg))
                {
                    strCode = StatusCode._200;
                    strMsg = "数据读取成功";
                    _json.Append(JsonHelper.SerializeObject(result));
                }
            }
            catch (Exception ex)
            {
                // The exception text becomes the message; strCode is not set here, so it keeps
                // whatever value it held before this call.
                strMsg = JString.ReplaceAll(ex.Message.ToString());
            }

            // TrimEnd strips commas only from the end of the accumulated _json text; CallBackCode
            // receives the code, the message, the key name data and that text.
            return JString.CallBackCode(strCode, strMsg, "data", _json.ToString().TrimEnd(','));
        }
    }
}
