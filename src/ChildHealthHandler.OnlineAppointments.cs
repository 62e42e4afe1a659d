/*
 * Request handlers for the online appointment and home-visit features. Each one reads values from
 * `requst` and `currentOperator`, loads data through the business classes or raw SQL run by
 * `DbHelper`, and writes JSON into the `_json` buffer. They also set the `strCode` and `strMsg`
 * fields and return `JString.CallBackCode(strCode, strMsg, "data", _json)`. Every handler catches
 * any exception and turns its message into `strMsg`, so failures still come back as a normal
 * response. Handlers that emit one object with a trailing comma rely on `TrimEnd(',')` at return.
 * Filter text taken from the request is passed through `SafeSql` before it is placed in quoted SQL
 * literals.
 */
using JGeneral;
using JDBGeneral;
using DataModels;
using BusinessLogic;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Web;
using System.Text.RegularExpressions;
using System.Collections;
using System.Threading.Tasks;
using Newtonsoft.Json.Linq;
namespace AppEtbj
{
    public partial class ChildHealthHandler
    {
        /// <summary>
        /// 家庭访视数据打印
        /// </summary>
        /// <returns></returns>
        public string jtfsPrint()
        {
            // Builds one flat JObject for printing by serializing several records and merging them
            // in a fixed order: basic info, child record, basic condition, then the home-visit
            // record. With Newtonsoft's default merge, a later record's non-null property replaces
            // an earlier one of the same name, so on a name clash the home-visit value wins.
            try
            {
                JObject jObj = new JObject();
                // `strCode` and `strMsg` are passed by ref, so when the check fails the response
                // carries the values it set and `_json` stays empty.
                if (bLoginCzy.AppCheckOperator(currentOperator, "sj_et_jtfs", "print", ref strCode, ref strMsg))
                {
                    // Both models are loaded up front, and the home-visit record may be null even
                    // when the child is found. The two cases are handled separately below.
                    ChildBasicInfo jbzlModels = ChildBasicBusiness.GetModel(currentOperator.yhid, requst["etid"]);
                    HomeVisitRecord jtfMode = FamilyFeedingService.GetModel(currentOperator.yhid, requst["sjid"]);

                    if (jbzlModels != null)
                    {
                        // Re-queries by the loaded model's etid and uses only the first row of
                        // each list. Lists that come back empty are skipped without an error.
                        List<ChildBasicInfo> dtbj = ChildBasicBusiness.GetModelFilter(currentOperator.yhid, " and etid='" + jbzlModels.etid + "'");
                        if (dtbj.Count > 0)
                        {
                            jObj = JObject.Parse(JsonHelper.SerializeObject(dtbj[0]));

                            List<ChildRecord> dt = ChildInfoBusiness.GetModelFilter(currentOperator.yhid, " and etid='" + jbzlModels.etid + "'");
                            if (dt.Count > 0)
                            {
                                jObj.Merge(JObject.Parse(JsonHelper.SerializeObject(dt[0])));
                            }
                            List<ChildBasicCondition> ddt = bSjetxsejbqk.GetModelFilter(currentOperator.yhid, " and etid='" + jbzlModels.etid + "'");
                            if (ddt.Count > 0)
                            {
                                jObj.Merge(JObject.Parse(JsonHelper.SerializeObject(ddt[0])));
                            }
                            // `strCode` becomes 200 here even if the home-visit record is missing
                            // later. In that case the message is replaced but the code stays 200.
                            strCode = StatusCode._200;
                            strMsg = "数据读取成功";
                        }
                        else
                        {
                            strMsg = "没有找到对应的儿童基本资料数据";
                        }
                        // `zd` is removed before merging because the default merge ignores null
                        // values. Without the removal, a child record's `zd` would survive
                        // whenever the visit record's `zd` is null.
                        if (jtfMode != null)
                        {
                            //// 删除jtfs.zd
                            jObj.Remove("zd");
                            List<HomeVisitRecord> djtfs = FamilyFeedingService.GetModelFilter(currentOperator.yhid, " and sjid='" + jtfMode.sjid + "'");
                            // Indexes the first row directly. If the filter returns no rows, the
                            // exception is caught and its message becomes `strMsg`.
                            jObj.Merge(JObject.Parse(JsonHelper.SerializeObject(djtfs[0])));
                        }
                        else
                        {
                            strMsg = "没有找到对应的儿童家庭访视数据";
                        }
                    }
                    else
                    {
                        strMsg = "没有找到对应的数据";
                    }
                    // Appended whenever the permission check passes, so a missing child yields
                    // "{}" as data.
                    _json.Append(JsonHelper.SerializeObject(jObj));
                }
            }
            catch (Exception ex)
            {
                strMsg = JString.ReplaceAll(ex.Message.ToString());
            }
            return JString.CallBackCode(strCode, strMsg, "data", _json.ToString());
        }


        /// <summary>
        /// Doubles each single quote so the value can sit inside a T-SQL string literal, for
        /// example "O'B" becomes "O''B". Null is returned as null, and concatenating null into a
        /// string adds nothing.
        /// </summary>
        private static string SafeSql(string value)
        {
            return value == null ? null : value.Replace("'", "''");
        }

        /// <summary>
        /// 获取开关standcomm配置
        /// </summary>
        /// <returns></returns>
        public string enablePanel()
        {
            // Emits {"dqz":"true"} only when setting "302002" exists and its value is exactly
            // "True" or "true". Any other value, or a missing setting, returns an empty data
            // string, while the code is still 200.
            try
            {
                SystemSetting dq = BusinessLogic.bDmxtglxtsz.GetModel("302002", currentOperator.yhid);
                if (dq != null)
                {
                    if (dq.dqz == "True" || dq.dqz == "true")
                    {
                        _json.AppendFormat("{{\"dqz\":\"{0}\"}},", "true");
                    }
                } 
                strCode = StatusCode._200;
                strMsg = "配置获取成功!";
            }
            catch (Exception ex)
            {
                strMsg = JString.ReplaceAll(ex.Message.ToString());
            }
            return JString.CallBackCode(strCode, strMsg, "data", _json.ToString().TrimEnd(','));
        }
        /// <summary>
        /// 获取绑定用户的openid
        /// </summary>
        /// <returns></returns>
        public string getOpenID()
        {
            try
            {
                JArray jArr = new JArray();
                // Returns distinct openid rows from the bind table in the `_WX` database, limited
                // to zt=0 and the three listed dyb values. The array is serialized as-is, even
                // when empty.
                jArr = DbHelper.QueryArr("select distinct  openid from " + DbHelper._WX + ".dbo.sj_userinfo_bind where zt=0 and (dyb='sj_et_xse' or  dyb='sj_etbj_jbzl' or  dyb='sj_ycf_jbzl') ");
                _json.Append(JsonHelper.SerializeObject(jArr));
                strCode = StatusCode._200;
                strMsg = "配置获取成功!";
            }
            catch (Exception ex)
            {
                strMsg = JString.ReplaceAll(ex.Message.ToString());
            }
            return JString.CallBackCode(strCode, strMsg, "data", _json.ToString().TrimEnd(','));
        }


        /// <summary>
        ///  获取中心预约项目
        /// </summary>
        /// <returns></returns>
        public string getYyxm ()
        {
            try
            {
                JArray jArr = new JArray();
                // Returns every column of the active (zt=0) appointment-item rows in the `_DM`
                // database, with no operator filter.
                jArr = DbHelper.QueryArr("select * from " + DbHelper._DM + ".dbo.dm_xtgl_zxyyxm where zt=0 ");
                _json.Append(JsonHelper.SerializeObject(jArr));
                strCode = StatusCode._200;
                strMsg = "配置获取成功!";
            }
            catch (Exception ex)
            {
                strMsg = JString.ReplaceAll(ex.Message.ToString());
            }
            return JString.CallBackCode(strCode, strMsg, "data", _json.ToString().TrimEnd(','));
        }

        #region 亲属预约收费 

        /// <summary>
        /// 保存家长qq预约项目费用
        /// </summary>
        /// <returns></returns>
        public string ttyyxmSave()
        {

            // Parses the posted `data` JSON array and turns each element into one insert or update
            // statement. The statements are collected in `listRz` and executed together
            // afterwards. An element with a non-empty `sjid` updates that stored row; an element
            // without one creates a new row with a fresh id and the request's yyid and fwxmid.
            try
            {
                ArrayList listRz = new ArrayList();
                ArrayList ListRz = new ArrayList();
                ChildRecord dt = new ChildRecord();
                sj_user_zxyy_xmmx_person ttyy = new sj_user_zxyy_xmmx_person();
               
                string etid = requst["etid"];
                string sjid = requst["sjid"];
                string yeyid = requst["yeyid"];
                string yeymc = requst["yeymc"];
                string bjlb = requst["bjlb"];
                string bjmc = requst["bjmc"];
                string rows = requst["rows"];
            
                string yyid = requst["yyid"];
                string fwxmid = requst["fwxmid"];
                string data = requst["data"].ToString();
                bool addFlag = false;

                if (!string.IsNullOrEmpty(data))
                {
                    JArray xmmclist = (JArray)Newtonsoft.Json.JsonConvert.DeserializeObject(data);
                    foreach (JObject jo in xmmclist)
                    {
                        // Each element must contain `sjid`, `xmid`, `xmmc`, `fylx` and `unit`
                        // keys. A missing key makes `ToString` throw on null, and the whole save
                        // stops before any SQL runs.
                        if (!string.IsNullOrEmpty(jo["sjid"].ToString()))
                        {
                            addFlag = false;
                            ttyy = bSjuserzxyyxmmxperson.GetModel(currentOperator.yhid, jo["sjid"].ToString());
                            // If no stored row matches, `ttyy` stays null and the field
                            // assignments below throw. That exception is caught, so nothing in the
                            // batch is executed.
                            if (ttyy != null)
                            {
                                ttyy.zt = 0;
                                ttyy.last_modified = System.DateTime.Now;

                            }
                        }
                        else
                        {
                            addFlag = true;
                            ttyy = new sj_user_zxyy_xmmx_person();
                            // The new id comes from `JImportData.GetTableid` using the operator's
                            // dwid, and ownership is set to the operator's yhid.
                            ttyy.sjid = JImportData.GetTableid(currentOperator.dwid);
                            ttyy.yhid = currentOperator.yhid;
                            ttyy.yyid = yyid;
                            ttyy.fwxmid = fwxmid;
                            ttyy.last_modified = DateTime.Now;
                        }
                        // These fields are overwritten on every element, so for an update the
                        // posted values replace the stored ones.
                        ttyy.xmid = jo["xmid"].ToString();
                        ttyy.xmmc = jo["xmmc"].ToString();
                        ttyy.fylx = jo["fylx"].ToString();
                        // `je` changes only when a non-empty value is posted, otherwise an update
                        // keeps the stored amount. A non-numeric string makes `Convert.ToDecimal`
                        // throw and aborts the save.
                        if (jo["je"] != null)
                        {
                            if (!string.IsNullOrEmpty(jo["je"].ToString()))
                                ttyy.je = Convert.ToDecimal(jo["je"].ToString());
                        }
                        ttyy.unit = jo["unit"].ToString();
                        // Any non-empty value sets the flag to true, including "false" or "0". The
                        // flag is never set to false here, so a stored true is kept when the key
                        // is absent.
                        if (jo["bcxm"] != null)
                        {
                            if (!string.IsNullOrEmpty(jo["bcxm"].ToString()))
                                ttyy.bcxm = true;
                        }
                        if (jo["gxxm"] != null)
                        {
                            if (!string.IsNullOrEmpty(jo["gxxm"].ToString()))
                                ttyy.gxxm = true;
                        }

                        // The status is forced to 0 for every element, and a missing `bz` becomes
                        // an empty string.
                        ttyy.zt = 0;
                        ttyy.bz = jo["bz"] == null ? "" : jo["bz"].ToString();
                        // Only the generated SQL is collected here. Nothing is written until every
                        // element has been processed without an exception.
                        if (addFlag)
                        {
                            listRz.Add(BusinessLogic.bSjuserzxyyxmmxperson.AddSql(ttyy));
                        }
                        else
                        {
                            listRz.Add(BusinessLogic.bSjuserzxyyxmmxperson.UpdateSql(ttyy));
                        }
                    }
                }
               
                // Executes the batch only while `strMsg` is still empty; this method assigns it
                // nowhere before this point.
                if (string.IsNullOrEmpty(strMsg))
                {
                    // 批量执行
                    DbHelper.ExecuteSqlTran(listRz);
                    strCode = StatusCode._200;
                    strMsg = "数据保存成功";
                    // Serializes only the last element processed, or the initial empty object when
                    // `data` is empty.
                    _json.Append(JsonHelper.SerializeObject(ttyy));

                    // Runs on a separate task so the response does not wait for it. Its exceptions
                    // are written through `bRzexcption.WriteExcption` with the current operator
                    // and never reach `strMsg`.
                    Task demwo = new Task(delegate
                    {
                        try
                        {
                            if (ListRz.Count > 0)
                            {
                                // 批量执行
                                DbHelper.ExecuteSqlTran(ListRz);
                            }
                        }
                        catch (Exception ex)
                        {
                            // 添加日志
                            BusinessLogic.bRzexcption.WriteExcption("edit", ex, currentOperator);
                        }
                    });
                    demwo.Start();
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
        /// 当天预约消息分布
        /// </summary>
        /// <returns></returns>
        public string getAllyyxxList()
        {
            // Lists one day's appointments for one kindergarten, attaching each group's item rows,
            // and totals the male and female counts. Appointment rows without a matching group
            // record are skipped and not counted.
            try
            {

                string yeyid = requst["yeyid"]; // 幼儿园ID
                string yyrq = requst["yyrq"]; // 预约日期
                sj_user_zxyy_ttxx ttModel = new sj_user_zxyy_ttxx(); // 亲属预约团体信息表
                sj_user_zxyy_xmmx xmmxModels = new sj_user_zxyy_xmmx();//  亲属预约项目明细表

                JObject jsXmmx = new JObject();
                JObject rsJson = new JObject();

                JArray jarrayXmmx = new JArray();
                JArray jArr = new JArray();
    
                // `Convert.ToDateTime` throws on a missing or unparseable `yyrq`, which ends in
                // the catch. Style 23 converts `rq` to yyyy-mm-dd, so only the date part is
                // compared.
                jArr
                    = JDBGeneral.DbHelper.QueryArr("select  yyid,dybid,dyb,groupmc from " + DbHelper._WX + ".dbo.sj_user_zxyy  where zt=0 and yhid='" + currentOperator.yhid + "'  and groupid='" + SafeSql(yeyid) + "' and convert(varchar,rq,23)='" + Convert.ToDateTime(yyrq).ToString("yyyy-MM-dd") + "'  ");
                int rs_n = 0; // 预约男半子总人数
                int rs_v = 0; // 预约女半子总人数
                int zrs = 0; // 预约半子总人数
                foreach (JToken jtem in jArr)
                {
                    ttModel = BusinessLogic.bSjuserzxyyttxx.GetModel(currentOperator.yhid, jtem["yyid"].ToString());
                    if (ttModel != null)
                    {
                        jsXmmx = new JObject();
                        // Totals add each group's counts, for example groups with (rs_nan 1, rs_nv
                        // 0) and (0, 1) give rs_n 1, rs_v 1 and zrs 2.
                        rs_n += ttModel.rs_nan;
                        rs_v += ttModel.rs_nv;
                        // Item rows are fetched per appointment by yyid, with only zt=0 as an
                        // extra filter.
                        string sql = "select * from  " + DbHelper._WX + ".dbo.sj_user_zxyy_xmmx  where   yyid='" + jtem["yyid"].ToString() + "'  and zt=0  ";
                        JArray xmItem = JDBGeneral.DbHelper.QueryArr(sql);
                        jsXmmx.Add("xm", jtem["groupmc"]);
                        // "男" is chosen only when rs_nan equals exactly 1, so a group with rs_nan
                        // 2 is labelled "女".
                        jsXmmx.Add("xb", ttModel.rs_nan == 1 ? "男" : "女");
                        jsXmmx.Add("yeymc", ttModel.ttmc);
                        jsXmmx.Add("lxr", ttModel.lxr);
                        jsXmmx.Add("lxr_dh", ttModel.lxr_dh);
                        jsXmmx.Add("xmList", xmItem );
                        jarrayXmmx.Add(jsXmmx);
                    }
                }
                zrs = rs_n + rs_v;
                rsJson.Add("zrs", zrs);
                rsJson.Add("rs_n", rs_n);
                rsJson.Add("rs_v", rs_v);
                // The totals and the per-group array are returned together in one object.
                rsJson.Add("children", jarrayXmmx);
                _json.Append(JsonHelper.SerializeObject(rsJson));
                strCode = StatusCode._200;
                strMsg = "数据获取成功!";
            }
            catch (Exception mm)
            {
                strMsg = JString.ReplaceAll(mm.Message.ToString());
            }
            return JString.CallBackCode(strCode, strMsg, "data", _json.ToString().TrimEnd(','));
        }

        /// <summary>
        ///  获取按项目预约开关
        /// </summary>
        /// <returns></returns>
        public string enablePanelYyxm()
        {
            // Reads setting "302004". Unlike `enablePanel`, it returns "false" for any value other
            // than "True" or "true", and empty data only when the setting is missing.
            try
            {

                // 按项目预约开关
                SystemSetting dq = BusinessLogic.bDmxtglxtsz.GetModel("302004", currentOperator.yhid);
                if (dq != null)
                {
                    if (dq.dqz == "True" || dq.dqz == "true")
                    {
                        _json.AppendFormat("{{\"dqz\":\"{0}\"}},", "true");
                    }
                    else
                        _json.AppendFormat("{{\"dqz\":\"{0}\"}},", "false");
                }
                strCode = StatusCode._200;
                strMsg = "配置获取成功!";
            }
            catch (Exception ex)
            {
                strMsg = JString.ReplaceAll(ex.Message.ToString());
            }
            return JString.CallBackCode(strCode, strMsg, "data", _json.ToString().TrimEnd(','));
        }

        /// <summary>
        ///  获取服务项目
        /// </summary>
        /// <returns></returns>
        public string fwxmList()
        {
            try
            {
                // `sd` is required. `dl` is an optional filter, and `sddw` is applied only when
                // `sd` is present.
                string dl = requst["dl"];
                string sd = requst["sd"];
                string sddw = requst["sddw"];
                string dqid_xian = requst["dqid_xian"]; // 当前区列表
                string sql = "";
                JObject fwObj = new JObject();
               
                if (!string.IsNullOrEmpty(dl)) {
                    sql = sql + " and dl='"+SafeSql(dl)+"'";
                }
                if (!string.IsNullOrEmpty(sd))
                {
                    // Keeps rows whose sd1..sd2 range contains the requested value.
                    sql = sql + " and  '" + SafeSql(sd) + "' BETWEEN sd1 AND sd2 ";
                    if (!string.IsNullOrEmpty(sddw))
                    {
                        sql = sql + " and sddw='" + SafeSql(sddw) + "'";
                    }
                    // `dqid_xian` is matched as a prefix, so "3301" matches "330102". A null value
                    // becomes just "%", which matches any non-null dqid_xian.
                    string sql3 = "select * from  " + DbHelper._ET + ".dbo.dm_et_fwxm  where   zt=0  and bfxm=0    and yhid='" + currentOperator.yhid + "' " + sql + " and dqid_xian like '" + SafeSql(dqid_xian) + "%'  ";
                    JArray jarray = JDBGeneral.DbHelper.QueryArr(sql3);
                    if (jarray.Count > 0)
                    {
                        fwObj.Add("fwxmList", jarray);
                    }
                    else
                    {
                        // An empty result stores the string "[]" rather than an empty JSON array,
                        // so the client receives `"fwxmList":"[]"`.
                        fwObj.Add("fwxmList", "[]");
                    }
                    _json.Append(JsonHelper.SerializeObject(fwObj));
                    strCode = StatusCode._200;
                    strMsg = "服务项目获取成功";
                }
                else {
                    // Without `sd` no query runs, and the response has code 400 and empty data.
                    strCode = StatusCode._400;
                    strMsg = "未获取到服务项目";
                }
            }
            catch (Exception ex)
            {
                strMsg = JString.ReplaceAll(ex.Message.ToString());
            }
            return JString.CallBackCode(strCode, strMsg, "data", _json.ToString().TrimEnd(','));
        }

        /// <summary>
        ///  获取固定服务项目
        /// </summary>
        /// <returns></returns>
        public string fwxmFgwList()
        {
            // Every request field is an optional filter added with AND. With none supplied, all
            // rows of the view for the operator's yhid are returned.
            try
            {
                string yyid = requst["yyid"];
                string etid = requst["etid"];
                string yyrq = requst["yyrq"];
                string rqfl = requst["rqfl"];
                string tsrq = requst["tsrq"];
                string nl = requst["nl"];
                string nldw = requst["nldw"];
                string sql = "";
                JObject fwObj = new JObject();

                if (!string.IsNullOrEmpty(rqfl))
                {
                    sql = sql + " and rqfl='" + SafeSql(rqfl) + "'";
                }

                if (!string.IsNullOrEmpty(tsrq))
                {
                    sql = sql + " and tsrq='" + SafeSql(tsrq) + "'";
                }

                if (!string.IsNullOrEmpty(nl))
                {
                    // Keeps rows whose qsnl..zznl range contains the requested `nl`. `nldw` is
                    // filtered separately, only when it is given.
                    sql = sql + " and  '" + SafeSql(nl) + "' BETWEEN qsnl AND zznl ";
                }

                if (!string.IsNullOrEmpty(nldw))
                {
                    sql = sql + " and  nldw= '" + SafeSql(nldw) + "'  ";
                }
                if (!string.IsNullOrEmpty(yyid))
                {
                    sql = sql + " and  yyid= '" + SafeSql(yyid) + "'  ";
                }
                if (!string.IsNullOrEmpty(etid))
                {
                    sql = sql + " and  etid= '" + SafeSql(etid) + "'  ";
                }
                if (!string.IsNullOrEmpty(yyrq))
                {
                    // Compares only the date part of `yyrq` in yyyy-mm-dd form. An unparseable
                    // date throws and is reported through `strMsg`.
                    sql = sql + " and convert(varchar,yyrq,23)='" + Convert.ToDateTime(yyrq).ToString("yyyy-MM-dd") + "'  ";
                }
                string sql3 = "select * from  " + DbHelper._WX + ".dbo.vw_yygl_xmList  where   yhid='" + currentOperator.yhid + "' " + sql + "   ";
                JArray jarray = JDBGeneral.DbHelper.QueryArr(sql3);
                if (jarray.Count > 0)
                {
                    fwObj.Add("fwxmList", jarray);
                }
                else
                {
                    // As in `fwxmList`, an empty result is returned as the string "[]", not as an
                    // array.
                    fwObj.Add("fwxmList", "[]");
                }
                _json.Append(JsonHelper.SerializeObject(fwObj));
                strCode = StatusCode._200;
                strMsg = "固定服务项目获取成功";
            }
            catch (Exception ex)
            {
                strMsg = JString.ReplaceAll(ex.Message.ToString());
            }
            return JString.CallBackCode(strCode, strMsg, "data", _json.ToString().TrimEnd(','));
        }
    }
}
