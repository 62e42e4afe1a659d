/*
 * Handles screening-card requests. Each public method reads parameters from `requst`, works
 * through DbHelper or BusinessLogic, appends JSON text to the shared `_json` builder, sets
 * `strCode` and `strMsg`, and returns them wrapped by JString.CallBackCode. GetScreeningStatistics
 * builds one grouped aggregate query per unit. xjtzPrint gathers child details and one signature
 * entry per requested code. photoSave turns a posted image into a URL and stores it through
 * photoWriteModel. synAddress reports one of two settings. `strCode` is set to 200 only after a
 * success path completes; exceptions inside each try block become `strMsg` instead.
 */
using AppInterFace;
using System;
using System.Data;
using System.Data.SqlClient;
using System.Linq;
using System.Runtime.Serialization;
using System.Text;
using System.Text.RegularExpressions;
using JDBGeneral;
using JGeneral;
using System.Web;
using Newtonsoft.Json.Linq;

namespace AppEtbj
{
    /// <summary>
    /// 筛查卡类
    /// </summary>
    public partial class sj_etbj_xsesc : XsescInterFace
    {
        /// <summary>
        /// Holds one card's identifiers plus a result and judgement string for each of four tests
        /// (Pku, Ch, G6pd, Cah), with every value kept as a string.
        /// </summary>
        private class BloodCardRecord
        {
            [DataMemberAttribute()]
            public string UserId { get; set; }
            [DataMemberAttribute()]
            public string ScreeningId { get; set; }
            [DataMemberAttribute()]
            public string EnrollmentId { get; set; }
            [DataMemberAttribute()]
            public string BatchNo { get; set; }
            [DataMemberAttribute()]
            public string LotNumber { get; set; }
            [DataMemberAttribute()]
            public string Code { get; set; }
            [DataMemberAttribute()]
            public string ChildId { get; set; }
            [DataMemberAttribute()]
            public string PkuResult { get; set; }
            [DataMemberAttribute()]
            public string PkuJudgement { get; set; }
            [DataMemberAttribute()]
            public string ChResult { get; set; }
            [DataMemberAttribute()]
            public string ChJudgement { get; set; }
            [DataMemberAttribute()]
            public string G6pdResult { get; set; }
            [DataMemberAttribute()]
            public string G6pdJudgement { get; set; }
            [DataMemberAttribute()]
            public string CahResult { get; set; }
            [DataMemberAttribute()]
            public string CahJudgement { get; set; }
            [DataMemberAttribute()]
            public string DetectionLevel { get; set; }
            [DataMemberAttribute()]
            public string ReviewStatus { get; set; }

        }
        /// <summary>
        /// Carries only the identifier fields and review status, without the test results of
        /// BloodCardRecord.
        /// </summary>
        private class BatchRecord
        {
            [DataMemberAttribute()]
            public string UserId { get; set; }
            [DataMemberAttribute()]
            public string ScreeningId { get; set; }
            [DataMemberAttribute()]
            public string EnrollmentId { get; set; }
            [DataMemberAttribute()]
            public string BatchNo { get; set; }
            [DataMemberAttribute()]
            public string ChildId { get; set; }
            [DataMemberAttribute()]
            public string ReviewStatus { get; set; }
        }
        /// <summary>
        /// Pairs a user id with an enrollment id.
        /// </summary>
        private class BloodCardRow
        {
            [DataMemberAttribute()]
            public string UserId { get; set; }
            [DataMemberAttribute()]
            public string EnrollmentId { get; set; }
        }

        /// <summary>
        /// 转义SQL字符串中的单引号
        /// </summary>
        private static string EscapeSqlLiteral(string value)
        {
            // Doubling each single quote keeps the value inside a '...' SQL literal, so O'Neil
            // becomes O''Neil. Null passes through, and concatenating null adds nothing, so a null
            // dqid turns the region filter into like '%'.
            return value == null ? null : value.Replace("'", "''");
        }

        #region 二筛评估统计分析

        /// <summary>
        /// Returns one row per jdyyid from sj_xsesc_yxeza, with counts of positive screening and
        /// confirmation results, recall and treatment counts, and follow-up totals. Each count also
        /// comes as a percentage of the distinct zaid count in that row.
        /// </summary>
        public string GetScreeningStatistics()
        {

            try
            {
                // On a failed permission check, nothing is appended, and `strCode`/`strMsg` keep
                // whatever AppCheckOperator wrote through its ref parameters.
                if (BusinessLogic.bLoginCzy.AppCheckOperator(currentOperator, "sj_xsesc_yxeza", "total", ref strCode, ref strMsg))
                {
                    DataSet ds = new DataSet();
                    StringBuilder swhere = new StringBuilder();
                    StringBuilder sgroup = new StringBuilder();
                    StringBuilder sid = new StringBuilder();
                    StringBuilder sSql = new StringBuilder();
                    string dqid = BusinessLogic.RegionBusiness.GetDqid(requst["dqid"]);
                    // Limits rows to units whose xzdqid, looked up with dwid = jdyyid, starts with
                    // the region id: dqid 4201 keeps a unit at 420102… and drops one at 4202….
                    swhere.Append(" and (select top 1 xzdqid from " + DbHelper._DM + ".dbo.dm_xtgl_dwdm where zt=0 and dwid=jdyyid) like '" + EscapeSqlLiteral(dqid) + "%' ");
                    if (!string.IsNullOrEmpty(requst["jdyyid"]))
                    {
                        swhere.Append(" and jdyyid = '" + EscapeSqlLiteral(requst["jdyyid"]) + "' ");
                    }
                    // jdrq is read as "begin,end". Either side may be empty, so "a," sets only a
                    // lower bound and ",b" sets only an upper bound.
                    if (!string.IsNullOrEmpty(requst["jdrq"]))
                    {
                        // 表示时间段作为查询条件
                        string strbegin = (requst["jdrq"].Split(',').Length > 0 ? requst["jdrq"].Split(',')[0] : "");
                        // Split always returns at least one element, so the begin test above
                        // always passes; a value without a comma leaves strend empty.
                        string strend = (requst["jdrq"].Split(',').Length > 1 ? requst["jdrq"].Split(',')[1] : "");
                        if (!string.IsNullOrEmpty(strbegin))
                        {
                            swhere.Append(" and jdrq>='" + JString.GMTToLocal(strbegin).ToString("yyyy-MM-dd") + "'");
                        }
                        if (!string.IsNullOrEmpty(strend))
                        {
                            // Adding one day and using < makes the end day inclusive: an end day D
                            // becomes jdrq < D+1, which still takes records from late on D.
                            swhere.Append(" and jdrq<'" + JString.GMTToLocal(strend).AddDays(1).ToString("yyyy-MM-dd") + "'");
                        }
                    }
                    string tjlx = requst["tjlx"];
                    if (!string.IsNullOrEmpty(tjlx))
                    {
                        // tjlx only picks the label column dqmc. shi takes the first 4 characters
                        // of xzdqid plus '00', xian the first 6, xiang the first 9, and jg the
                        // unit name. Any other value adds no dqmc column at all.
                        switch (tjlx)
                        {
                            case "shi": sid.Append(DbHelper._DM + ".dbo.fun_pub_getdqfhmc((select top 1 left(xzdqid,4)+'00' from " + DbHelper._DM + ".dbo.dm_xtgl_dwdm where zt=0 and dwid=jdyyid)) as dqmc,"); break;
                            case "xian": sid.Append(DbHelper._DM + ".dbo.fun_pub_getdqfhmc((select top 1 left(xzdqid,6) from " + DbHelper._DM + ".dbo.dm_xtgl_dwdm where zt=0 and dwid=jdyyid)) as dqmc,"); break;
                            case "xiang": sid.Append(DbHelper._DM + ".dbo.fun_pub_getdqfhmc((select top 1 left(xzdqid,9) from " + DbHelper._DM + ".dbo.dm_xtgl_dwdm where zt=0 and dwid=jdyyid)) as dqmc,"); break;
                            case "jg": sid.Append(DbHelper._DM + ".dbo.fun_pub_getdwmc(jdyyid) as dqmc,"); break;
                            default: break;
                        }
                    }
                    else {
                        // With no tjlx, rows are labelled by unit name, as with jg.
                        sid.Append(DbHelper._DM + ".dbo.fun_pub_getdwmc(jdyyid) as dqmc,");
                    }
                    // Grouping is always by jdyyid, whatever tjlx is. Two units in the same area
                    // therefore give two rows that share a dqmc value rather than one merged row.
                    sgroup.Append(" group by jdyyid ");
                    sSql.Append("select   " + sid.ToString() + " ");
                    // count(distinct zaid) is the denominator for every percentage. Each ratio is
                    // cast to decimal(18,2) before dividing and then multiplied by 100, so 3
                    // positives among 200 children gives 1.50.
                    sSql.Append("count(distinct zaid) as yxezs,  SUM(case when pku_jg = '阳性' and jcjl='初筛阳性' then 1 else 0 end) as pku, ");
                    sSql.Append("convert(decimal(18, 2), convert(decimal(18, 2), sum(case when pku_jg = '阳性' and jcjl='初筛阳性' then 1 else 0 end)) / convert(decimal(18, 2), COUNT(distinct zaid)) * 100) as pkuZb, ");
                    sSql.Append("SUM(case when pku_jg = '阳性' and jcjl='确诊阳性' then 1 else 0 end) as pku_qz, ");
                    sSql.Append("convert(decimal(18, 2), convert(decimal(18, 2), sum(case when pku_jg = '阳性' and jcjl='确诊阳性' then 1 else 0 end)) / convert(decimal(18, 2), COUNT(distinct zaid)) * 100) as pkuqz_zb, ");
                    sSql.Append(" SUM(case when ch_jg = '阳性' and jcjl='初筛阳性' then 1 else 0 end) as ch, ");
                    sSql.Append("convert(decimal(18, 2), convert(decimal(18, 2), sum(case when ch_jg = '阳性' and jcjl='初筛阳性' then 1 else 0 end)) / convert(decimal(18, 2), COUNT(distinct zaid)) * 100) as chZb, ");
                    sSql.Append(" SUM(case when ch_jg = '阳性' and jcjl='确诊阳性' then 1 else 0 end) as ch_qz, ");
                    sSql.Append("convert(decimal(18, 2), convert(decimal(18, 2), sum(case when ch_jg = '阳性' and jcjl='确诊阳性' then 1 else 0 end)) / convert(decimal(18, 2), COUNT(distinct zaid)) * 100) as chqz_zb, ");
                    sSql.Append("SUM(case when g6pd_jg = '阳性'and jcjl='初筛阳性'  then 1 else 0 end) as g6pd, ");
                    // Unlike pku, ch and g6pd, the cah count does not check jcjl, so it counts any
                    // positive cah_jg.
                    sSql.Append("SUM(case when cah_jg = '阳性' then 1 else 0 end) as cah, ");
                    sSql.Append(" SUM(case when fc = 1  then 1 else 0 end) as fczs, ");
                    sSql.Append("convert(decimal(18, 2), convert(decimal(18, 2), sum(case when fc = 1 then 1 else 0 end)) / convert(decimal(18, 2), COUNT(distinct zaid)) * 100) as fczszb, ");
                    // Counts distinct zaid with fc = 1 and fc_fcsj within one month before the
                    // database's current time, so the figure changes from day to day for the same
                    // data.
                    sSql.Append(" COUNT(distinct case when fc = 1 and fc_fcsj >= dateadd(month, -1, getdate()) then zaid end) as fczs1, ");
                    sSql.Append("convert(decimal(18, 2), convert(decimal(18, 2), COUNT(distinct case when fc = 1 and fc_fcsj >= dateadd(month, -1, getdate()) then zaid end)) / convert(decimal(18, 2), COUNT(distinct zaid)) * 100) as fczs1zb, ");
                    sSql.Append(" SUM(case when zl = 1  then 1 else 0 end) as zlzs, ");
                    sSql.Append(" convert(decimal(18, 2), convert(decimal(18, 2), sum(case when zl = 1 then 1 else 0 end)) / convert(decimal(18, 2), COUNT(distinct zaid)) * 100) as zlzszb, ");
                    // The treatment window also tests fc_fcsj, here reaching two months back from
                    // getdate().
                    sSql.Append(" COUNT(distinct case when zl = 1 and fc_fcsj >= dateadd(month, -2, getdate()) then zaid end) as zlzs2, ");
                    sSql.Append("convert(decimal(18, 2), convert(decimal(18, 2), COUNT(distinct case when zl = 1 and fc_fcsj >= dateadd(month, -2, getdate()) then zaid end)) / convert(decimal(18, 2), COUNT(distinct zaid)) * 100) as zlzs2zb, ");
                    // The joined subquery holds one row per xkid, so the join does not duplicate
                    // yxeza rows. Children with no follow-up get null, which isnull turns into 0.
                    sSql.Append(" SUM(isnull(sf.sfcs, 0)) as sfrc, ");
                    sSql.Append(" convert(decimal(18, 2), convert(decimal(18, 2), SUM(isnull(sf.sfcs, 0))  / convert(decimal(18, 2), COUNT(distinct zaid)) * 100)) as sfrczb ");
                    // Only rows with zt = 0 and a non-null jdyyid are counted. Follow-ups count
                    // only sfdj rows with zt = 0 and sflx '阳性儿随访', matched on xkid = zaid.
                    sSql.Append("  from  " + DbHelper._FN + ".dbo.sj_xsesc_yxeza left join (select sfdj.xkid, COUNT (*) as sfcs from  " + DbHelper._FN + ".dbo.sj_xsesc_sfdj sfdj where sfdj.zt=0 and sflx='阳性儿随访' group by sfdj.xkid) sf on sf.xkid=zaid where zt=0  and jdyyid is not null " + swhere.ToString() + sgroup.ToString());

                    DataTable DtAll = DbHelper.Query(sSql.ToString()).Tables[0];

                    DtAll.Dispose();
                    // DataTableToDataGrid renders the result table, and that text becomes the data
                    // part of the response.
                    _json.Append(JString.DataTableToDataGrid(DtAll));
                    strCode = StatusCode._200;
                    strMsg = "数据获取成功";
                }
            }
            catch (Exception ex)
            {
                // Only the message changes here, so `strCode` keeps its value from before the
                // failure.
                strMsg = JString.ReplaceAll(ex.Message.ToString());
            }
            // TrimEnd removes the trailing commas that handlers add after each JSON fragment.
            return JString.CallBackCode(strCode, strMsg, "data", _json.ToString().TrimEnd(','));
        }
        #endregion

        #region 新筛卡片单项打印
        /// <summary>
        /// 新筛卡片单项打印
        /// </summary>
        /// <returns></returns>
        public string xjtzPrint()
        {
            try
            {
                JArray ja = new JArray();
                JObject jo = new JObject();
                JObject signJo = new JObject();
                // etid identifies the child. type is a comma-separated list of service codes, and
                // each code gets its own signature entry.
                string etid = requst["etid"];
                string xkid = requst["xkid"];
                string type = requst["type"];
                {
                    // Without etid, no query runs and only the message is set.
                    if (string.IsNullOrEmpty(etid))
                    {
                        strMsg = "没有找到对应的儿童数据";
                    }
                    else if (type.Split(',').Length > 0)
                    {
                        // Joins the delivery, newborn and personal-record tables to get the
                        // mother's name, child's name, birth time, sex and address for etid. Only
                        // rows with zt = 0 in all three tables qualify, and top 1 has no order.
                        DataSet ds = DbHelper.Query("select top 1 grxx.xm as mq_xm,xsedj.xm as etxm,xsedj.cssj,xsedj.xb,grxx.jtzz_dqfhmc  from " + DbHelper._FN + ".dbo.sj_ycf_ck_fmdj fmdj "
                            + " inner join " + DbHelper._FN + ".dbo.sj_ycf_ck_xsedj xsedj on xsedj.ckid=fmdj.ckid "
                            + " inner join " + DbHelper._FN + ".dbo.sj_fybj_grxx grxx on grxx.grid = fmdj.grid "
                            + " where fmdj.zt=0 and xsedj.zt=0 and grxx.zt=0 and xsedj.etid='" + EscapeSqlLiteral(etid) + "'");

                        ds.Dispose();
                        // When no row matches, the child fields are left out, but the signature
                        // entries below are still built and the call still reports success.
                        if (ds.Tables[0].Rows.Count > 0)
                        {
                            jo.Add("etxm", ds.Tables[0].Rows[0]["etxm"].ToString());
                            jo.Add("mq_xm", ds.Tables[0].Rows[0]["mq_xm"].ToString());
                            jo.Add("csrq", ds.Tables[0].Rows[0]["cssj"].ToString());
                            jo.Add("xb", ds.Tables[0].Rows[0]["xb"].ToString());
                            jo.Add("jtzz_dqfhmc", ds.Tables[0].Rows[0]["jtzz_dqfhmc"].ToString());
                        }
                        //返回对应的卡片签名
                        string[] types = type.Split(',');
                        // A null type throws at the Split above and lands in the catch. A repeated
                        // code such as "a,a" makes JObject.Add throw on the duplicate key, and
                        // that also ends in the catch.
                        foreach (var fwdm in types)
                        {
                            JObject oneSignJo = new JObject();
                            var listSignImg = BusinessLogic.bSjsignimg.GetModelFilter(currentOperator.yhid, " and daid='" + EscapeSqlLiteral(etid) + "' and fwdm='" + EscapeSqlLiteral(fwdm) + "' order by last_modified desc");
                            // The filter sorts by last_modified descending, so element 0 is the
                            // newest signature image for this child and code.
                            if (listSignImg.Count > 0)
                            {
                                var model = listSignImg[0];
                                oneSignJo.Add("sign", model.txsm);
                                oneSignJo.Add("fwrq", model.fwrq);
                                oneSignJo.Add("fwys", model.cjr);
                                oneSignJo.Add("dwmc", model.fwyymc);
                                signJo.Add(fwdm, oneSignJo);
                            }
                            else
                            {
                                // With no stored signature, a placeholder is returned: an empty
                                // image, the current time, and the operator's own name and unit.
                                // The print layout then always finds all four fields.
                                oneSignJo.Add("sign", "");
                                oneSignJo.Add("fwrq", DateTime.Now);
                                oneSignJo.Add("fwys", currentOperator.xm);
                                oneSignJo.Add("dwmc", currentOperator.dwmc);
                                signJo.Add(fwdm, oneSignJo);
                            }
                        }
                        // signObj is keyed by each service code in request order and holds sign,
                        // fwrq, fwys and dwmc.
                        jo.Add("signObj", signJo);
                        _json.Append(JsonHelper.SerializeObject(jo));
                        strCode = StatusCode._200;
                        strMsg = "数据获取成功";
                    }
                    else {
                        strMsg = "打印分类不明确";
                    }
                }
            }
            catch (Exception ex)
            {
                strMsg = JString.ReplaceAll(ex.Message.ToString());
            }
            return JString.CallBackCode(strCode, strMsg, "data", _json.ToString().TrimEnd(','));
        }
        #endregion

        #region 新筛上传头像
        /// <summary>
        /// 封装headimg对象，如果存在则修改，不存在则添加。
        /// </summary>
        /// <param name="add">true则表示为新增，false表示为修改</param>
        public DataModels.sj_photo_img photoWriteModel(string dyb, string dybid, string url, string img, out bool add)
        {
            // add must start false because it is an out parameter; it turns true only when no
            // record exists.
            add = false;
            // Records are looked up by the operator's yhid together with dyb and dybid, so each
            // operator, table and record id has at most one photo row through this path.
            DataModels.sj_photo_img model = BusinessLogic.bSjphotoimg.GetModel(currentOperator.yhid, dyb, dybid);
            if (model == null)
            {
                // A new record gets the owner keys and zt = 0. The caller must then Add it,
                // because this method never saves anything.
                model = new DataModels.sj_photo_img();
                model.yhid = currentOperator.yhid;
                model.dyb = dyb;
                model.dybid = dybid;
                model.zt = (byte)0;
                add = true;
            }
            // Both new and existing records get the fresh timestamp, URL and image text, so an
            // update replaces the previous photo.
            model.last_modified = DateTime.Now;
            model.httpurl = url;
            model.imgbase = img;
            return model;
        }
        /// <summary>
        /// 上传头像信息
        /// </summary>
        /// <returns></returns>
        public string photoSave()
        {
            try
            {
                var dyb = requst["dyb"];
                var dybid = requst["dybid"];
                var img = requst["img"];

                // Confirms that dybid is an existing etid before storing anything. The returned
                // etid is used as the record id from here on.
                var dajson = DbHelper.GetSingle("select top 1 etid from " + DbHelper._FN + ".dbo.sj_ycf_ck_xsedj where etid='" + EscapeSqlLiteral(dybid) + "'");
                if (dajson != null)
                {
                    // The posted base64 image is handed to JString.Base64toHttpUrl, and the URL it
                    // returns is what gets stored and sent back.
                    var httpurl = JString.Base64toHttpUrl(requst, img, dajson.ToString(), "YXJC");

                    DataModels.sj_photo_img model = new DataModels.sj_photo_img();
                    bool add = false;
                    // An empty string is passed as the image text, so the stored record keeps the
                    // URL and clears imgbase.
                    var nmodel = photoWriteModel(dyb, dajson.ToString(), httpurl, "", out add);
                    if (add)
                    {
                        BusinessLogic.bSjphotoimg.Add(nmodel);
                    }
                    else
                    {
                        // This re-read record is the one the edit log entry below is written from.
                        model = BusinessLogic.bSjphotoimg.GetModel(currentOperator.yhid, dyb, dajson.ToString());
                        BusinessLogic.bSjphotoimg.Update(nmodel);
                    }

                    // The response data is {"url": …}; the trailing comma is trimmed before
                    // returning.
                    _json.AppendFormat("{{\"url\":\"{0}\"}},", httpurl);
                    strCode = StatusCode._200;
                    strMsg = "图像提交成功";

                    // Logging runs after the success status is set, and any failure in it is
                    // swallowed, so a logging error never changes the response.
                    try
                    {
                        if (add)
                        {
                            BusinessLogic.bRzsjphotoimg.WrieteRz(nmodel, currentOperator, "add", strMsg);
                        }
                        else
                        {
                            BusinessLogic.bRzsjphotoimg.WrieteRz(model, currentOperator, "edit", strMsg);
                        }
                    }
                    catch (Exception)
                    {
                    }

                }
                else
                {
                    // When etid is not found, nothing is written and `strCode` stays unset by this
                    // method.
                    strMsg = "没有知道对应的儿童信息";
                }
            }
            catch (Exception ex)
            {
                strMsg = JString.ReplaceAll(ex.Message.ToString());
            }
            return JString.CallBackCode(strCode, strMsg, "data", _json.ToString().TrimEnd(','));
        }
        #endregion

        /// <summary>
        /// 判断数字
        /// </summary>
        /// <param name="value"></param>
        /// <returns></returns>
        bool IsNumberic(string value)
        {
            // Accepts an optional sign, digits, at most one dot, then digits: "-12.5" and ".5"
            // match, "1.2.3" does not. The pattern also matches an empty string, a lone sign or a
            // lone dot, and a null value makes Regex.IsMatch throw.
            return Regex.IsMatch(value, @"^[+-]?\d*[.]?\d*$");
        }

        /// <summary>
        /// 1.6.4.12.同步免疫地址
        /// </summary>
        /// <returns>1.免疫两区支持;2.免疫拼音码支持</returns>
        public string synAddress()
        {
            try
            {
                // type picks the setting code: "address" reads 30104 and "pybm" reads 30105.
                var pzType= requst["type"];
                if (pzType == "address")
                {
                    var model = BusinessLogic.bDmxtglxtsz.GetModel("30104", currentOperator.yhid);
                    if (model != null)
                    {
                        // Only the text True or true counts as on. Any other value, or a missing
                        // setting, appends no data.
                        if (model.dqz == "True" || model.dqz == "true")
                        {
                            _json.AppendFormat("{{\"dqz\":\"{0}\"}},", "true");
                        }
                    }
                }
                else if (pzType == "pybm")
                {
                    var model = BusinessLogic.bDmxtglxtsz.GetModel("30105", currentOperator.yhid);
                    if (model != null)
                    {
                        if (model.dqz == "True" || model.dqz == "true")
                        {
                            _json.AppendFormat("{{\"dqz\":\"{0}\"}},", "true");
                        }
                    }
                }
                // Success is reported even when nothing was appended, including for an unknown
                // type, so callers get empty data rather than an error.
                strCode = StatusCode._200;
                strMsg = "配置获取成功!";
            }
            catch (Exception ex)
            {
                // Exceptions from the settings lookup leave only their message, passed through
                // JString.ReplaceAll.
                strMsg = JString.ReplaceAll(ex.Message.ToString());
            }
            return JString.CallBackCode(strCode, strMsg, "data", _json.ToString().TrimEnd(','));
        }
    }
}
