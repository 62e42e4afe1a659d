/*
 * Serves the child-health handler's reads and writes for lab inspection records with their detail
 * rows, service items, an appointment record and the home-page counts. Each save method turns
 * request fields or a JSON array into model objects and queues the statements from the matching
 * BusinessLogic object's AddSql or UpdateSql into one list. It then runs that list with
 * DbHelper.ExecuteSqlTran. Each read method builds a filter from request values and serializes
 * what comes back. All methods share the handler's requst, currentOperator, strCode, strMsg and
 * _json state: results are appended to _json, an exception message lands in strMsg, and each reply
 * is built by JString.CallBackCode.
 */
using System;
using JDBGeneral;
using System.Web;
using System.Threading.Tasks;
using eroStandComm;
using BusinessLogic;
using JGeneral;
using DataModels;
using Newtonsoft.Json.Linq;
using Newtonsoft.Json;
using System.Collections;

namespace AppEtbj
{
    public partial class ChildHealthHandler
    {
        /// <summary>
        /// 检查记录及明细保存
        /// </summary>
        /// <returns></returns>
        public string hyxmSave()
        {
            // etid is the request-level child id, used as the fallback when a row carries no etid
            // of its own.
            string etid;
            try
            {
                // AddList collects every parent and detail statement in payload order so
                // ExecuteSqlTran runs them as one transaction; a parse or lookup error anywhere
                // means it is never executed.
                var AddList = new ArrayList();
                ArrayList ListRz = new ArrayList();


                // jc is declared outside the loop because after the loop it still holds the last
                // processed inspection, which is what the response returns; with an empty rows
                // payload it stays this blank instance.
                var jc = new EtInspection();
                var mx = new EtInspectionDetail();
                etid = requst["etid"];
                // rows is a JSON array of inspection objects, each carrying a data string that is
                // itself a JSON array of detail rows.
                var zd = requst["rows"];
                var isadd = false;
                var isaddmx = false;
                if (!string.IsNullOrEmpty(zd))
                {
                    // The as cast yields null if rows parses to something other than an array, and
                    // the foreach then throws into the outer catch.
                    var arrs = JsonConvert.DeserializeObject(zd) as JArray;
                    foreach (JObject item in arrs)
                    {
                        // A row counts as existing only when jcid is present and non-empty; a
                        // missing key and an empty string both lead to a new record with a fresh
                        // id.
                        if (item["jcid"] != null)
                        {
                            if (!string.IsNullOrEmpty(item["jcid"].ToString()))
                            {
                                isadd = false;
                                // The lookup is keyed by the operator's yhid plus jcid; if it
                                // returns null, the later assignment to jc.etid throws and the
                                // catch reports the exception message instead of saving anything.
                                jc = bSjethyjc.GetModel(currentOperator.yhid, item["jcid"].ToString());
                                if (jc != null)
                                {
                                    // Only version and modifier stamps are refreshed here;
                                    // creation fields such as cjrq and cjczyxm keep their stored
                                    // values.
                                    jc.bbh = DateTime.Now;
                                    jc.gxczyxm = currentOperator.xm;
                                    jc.gxrq = DateTime.Now;
                                    jc.last_modified = DateTime.Now;
                                }
                            }
                            else
                            {
                                // New inspections start with zt=0, the status hyjcRead filters on,
                                // so they are visible to reads once the transaction commits.
                                isadd = true;
                                jc = new EtInspection();
                                jc.jcid = JImportData.GetTableid(currentOperator.dwid);
                                jc.yhid = currentOperator.yhid;
                                jc.cjczyxm = currentOperator.xm;
                                jc.dwid = currentOperator.dwid;
                                jc.bbh = DateTime.Now;
                                jc.zt = 0;
                                jc.dwid = currentOperator.dwid;
                                jc.cjrq = DateTime.Now;
                                jc.cjczyxm = currentOperator.xm;
                                jc.last_modified = DateTime.Now;
                            }
                        }
                        else
                        {
                            // Same initialisation as the empty-jcid branch above, for rows that
                            // omit the key entirely.
                            isadd = true;
                            jc = new EtInspection();
                            jc.jcid = JImportData.GetTableid(currentOperator.dwid);
                            jc.yhid = currentOperator.yhid;
                            jc.cjczyxm = currentOperator.xm;
                            jc.dwid = currentOperator.dwid;
                            jc.bbh = DateTime.Now;
                            jc.zt = 0;
                            jc.dwid = currentOperator.dwid;
                            jc.cjrq = DateTime.Now;
                            jc.cjczyxm = currentOperator.xm;
                            jc.last_modified = DateTime.Now;
                        }
                        // Text fields fall back to an empty string when the key is absent; etid
                        // falls back to the request's etid, and the performing unit (jcdwid,
                        // jcdwmc) to the operator's own unit.
                        jc.etid = item["etid"] == null ? etid : item["etid"].ToString();
                        jc.jcsd = item["jcsd"] == null ? "" : item["jcsd"].ToString();
                        jc.mzh = item["mzh"] == null ? "" : item["mzh"].ToString();
                        jc.jcdwid = item["jcdwid"] == null ? currentOperator.dwid : item["jcdwid"].ToString();
                        jc.jcdwmc = item["jcdwmc"] == null ? currentOperator.dwmc : item["jcdwmc"].ToString();
                        // Date fields have three cases: an absent key sets
                        // DefaultValueForNullDate, a non-empty value is parsed with
                        // Convert.ToDateTime (an unparsable one throws and aborts the save), and
                        // an empty string leaves the field as it was, so an existing record keeps
                        // its stored time.
                        if (item["cysj"] == null)
                        {
                            jc.cysj = DefaultValue.DefaultValueForNullDate;
                        }
                        else if (!string.IsNullOrEmpty(item["cysj"].ToString()))
                        {
                            jc.cysj = Convert.ToDateTime(item["cysj"].ToString());
                        }
                        jc.sjys = item["sjys"] == null ? "" : item["sjys"].ToString();
                        // Same absent, empty and value handling as cysj.
                        if (item["hysj"] == null)
                        {
                            jc.hysj = DefaultValue.DefaultValueForNullDate;
                        }
                        else if (!string.IsNullOrEmpty(item["hysj"].ToString()))
                        {
                            jc.hysj = Convert.ToDateTime(item["hysj"].ToString());
                        }
                        jc.hyys = item["hyys"] == null ? "" : item["hyys"].ToString();
                        if (item["shsj"] == null)
                        {
                            jc.shsj = DefaultValue.DefaultValueForNullDate;
                        }
                        else if (!string.IsNullOrEmpty(item["shsj"].ToString()))
                        {
                            jc.shsj = Convert.ToDateTime(item["shsj"].ToString());
                        }
                        jc.shys = item["shys"] == null ? "" : item["shys"].ToString();
                        jc.sjxm = item["sjxm"] == null ? "" : item["sjxm"].ToString();
                        jc.dyb = item["dyb"] == null ? "" : item["dyb"].ToString();
                        jc.dybid = item["dybid"] == null ? "" : item["dybid"].ToString();
                        jc.jcdh = item["jcdh"] == null ? "" : item["jcdh"].ToString();
                        jc.mbdm = item["mbdm"] == null ? "" : item["mbdm"].ToString();

                        // isadd was decided for this row above; the statement is only queued here
                        // and nothing reaches the database until the loop finishes.
                        if (isadd)
                        {
                            AddList.Add(bSjethyjc.AddSql(jc));
                        }
                        else
                        {
                            AddList.Add(bSjethyjc.UpdateSql(jc));
                        }

                        // data must be present on every row: if the key is absent, ToString on the
                        // null token throws and aborts the whole save. An empty string means the
                        // row has no details to write.
                        var spmc = item["data"].ToString();
                        if (!string.IsNullOrEmpty(spmc))
                        {
                            var arrss = JsonConvert.DeserializeObject(spmc) as JArray;
                            foreach (JObject iteminternal in arrss)
                            {
                                // sjid decides insert or update per detail; it is required on each
                                // detail object, and a failed lookup makes the next assignment
                                // throw.
                                if (!string.IsNullOrEmpty(iteminternal["sjid"].ToString()))
                                {
                                    mx = bSjethyjcmx.GetModel(currentOperator.yhid, iteminternal["sjid"].ToString());
                                    if (mx != null)
                                    {
                                        // Loaded details get zt reset to 0, so a detail stored
                                        // with another status becomes active again; its jcid link
                                        // is left as stored.
                                        isaddmx = false;
                                        mx.zt = 0;
                                        mx.last_modified = DateTime.Now;
                                    }
                                }
                                else
                                {
                                    // New details copy jcid, etid and jcdh from the parent built
                                    // just above, which is why the parent's fields are assigned
                                    // before its data array is read.
                                    isaddmx = true;
                                    mx = new EtInspectionDetail();
                                    mx.sjid = JImportData.GetTableid(currentOperator.dwid);
                                    mx.jcid = jc.jcid;
                                    mx.etid = jc.etid;
                                    mx.yhid = currentOperator.yhid;
                                    mx.jcdh = jc.jcdh;
                                    mx.zt = 0;
                                    mx.bbh = DateTime.Now;
                                    mx.last_modified = DateTime.Now;
                                }
                                mx.lbmc = iteminternal["lbmc"] == null ? "" : iteminternal["lbmc"].ToString();
                                mx.xmdm = iteminternal["xmdm"] == null ? "" : iteminternal["xmdm"].ToString();
                                mx.mc = iteminternal["mc"] == null ? "" : iteminternal["mc"].ToString();
                                // dx is forced to false on every save, whatever the client sent.
                                mx.dx = false;
                                mx.jg = iteminternal["jg"] == null ? "" : iteminternal["jg"].ToString();
                                mx.pj = iteminternal["pj"] == null ? "" : iteminternal["pj"].ToString();
                                mx.dw = iteminternal["dw"] == null ? "" : iteminternal["dw"].ToString();
                                mx.ckbz = iteminternal["ckbz"] == null ? "" : iteminternal["ckbz"].ToString();
                                mx.xmid = iteminternal["xmid"] == null ? "" : iteminternal["xmid"].ToString();


                                // Detail statements follow their parent's statement in AddList, so
                                // within the transaction each new inspection is inserted before
                                // its details.
                                if (isaddmx)
                                {
                                    AddList.Add(bSjethyjcmx.AddSql(mx));
                                }
                                else
                                {
                                    AddList.Add(bSjethyjcmx.UpdateSql(mx));
                                }
                            }
                        }
                    }

                }



                // strMsg is shared handler state; the transaction runs only if it is still empty
                // here, since every failure above jumps straight to the catch.
                if (string.IsNullOrEmpty(strMsg))
                {

                    // An exception from the transaction also lands in the catch, leaving strCode
                    // as it was and strMsg holding the error.
                    DbHelper.ExecuteSqlTran(AddList);
                    strCode = StatusCode._200;
                    strMsg = "数据保存成功";
                    // Only the last inspection in rows is returned, serialized as built, not the
                    // full set.
                    _json.Append(JsonHelper.SerializeObject(jc));

                    // The ListRz batch runs on a separate task after the response data is
                    // prepared; its exceptions are written through bRzexcption.WriteExcption and
                    // never reach the caller.
                    var task = new Task(() =>
                    {
                        try
                        {
                            if (ListRz.Count > 0)
                            {
                                DbHelper.ExecuteSqlTran(ListRz);
                            }
                        }
                        catch (Exception e)
                        {
                            BusinessLogic.bRzexcption.WriteExcption("edit", e, currentOperator);
                        }
                    });
                    task.Start();
                }
            }
            catch (Exception e)
            {
                // The exception message passes through JString.ReplaceAll before it is placed in
                // the reply.
                strMsg = JString.ReplaceAll(e.Message.ToString());
            }

            // TrimEnd strips trailing commas from the accumulated _json before it becomes the data
            // value.
            var result = JString.CallBackCode(strCode, strMsg, "data", _json.ToString().TrimEnd(new char[] { ',' }));
            return result;
        }
        /// <summary>
        /// 读取检查记录及明细
        /// </summary>
        /// <returns></returns>
        public string hyjcRead()
        {
            try
            {
                var etid = requst["etid"];
                var dybid = requst["dybid"];
                var data = new JArray();

                var ziji = new JObject();

                // Only inspections matching the operator's yhid, this child, this dybid and zt=0
                // are returned, so both etid and dybid must be sent for any match.
                var dd = DbHelper.QueryArr("select *from " + DbHelper._ET + ".dbo.sj_et_hyjc  where yhid='" + currentOperator.yhid + "' and etid='" + EscapeSql(etid) + "' and dybid='" + EscapeSql(dybid) + "' and zt=0 ");
                if (dd.Count > 0)
                {
                    
                    foreach (var item in dd)
                    {
                        // ziji is recreated per row so each element of data is a separate object;
                        // every column goes through ToString, so dates and zt arrive as strings.
                        ziji = new JObject();
                        ziji.Add("yhid", item["yhid"].ToString());
                        ziji.Add("jcid", item["jcid"].ToString());
                        ziji.Add("etid", item["etid"].ToString());
                        ziji.Add("jcsd", item["jcsd"].ToString());
                        ziji.Add("mzh", item["mzh"].ToString());
                        ziji.Add("jcdwid", item["jcdwid"].ToString());
                        ziji.Add("jcdwmc", item["jcdwmc"].ToString());
                        ziji.Add("cysj", item["cysj"].ToString());
                        ziji.Add("sjys", item["sjys"].ToString());
                        ziji.Add("hysj", item["hysj"].ToString());
                        ziji.Add("hyys", item["hyys"].ToString());
                        ziji.Add("shsj", item["shsj"].ToString());
                        ziji.Add("shys", item["shys"].ToString());
                        ziji.Add("sjxm", item["sjxm"].ToString());
                        ziji.Add("dyb", item["dyb"].ToString());
                        ziji.Add("dybid", item["dybid"].ToString());
                        ziji.Add("jcdh", item["jcdh"].ToString());
                        ziji.Add("mbdm", item["mbdm"].ToString());
                        ziji.Add("zt", item["zt"].ToString());
                        // One detail query runs per inspection, filtered by the same yhid and that
                        // inspection's jcid, again limited to zt=0.
                        var dd2 = DbHelper.QueryArr("select *from " + DbHelper._ET + ".dbo.sj_et_hyjc_mx  where yhid='" + currentOperator.yhid + "' and jcid='" + EscapeSql(item["jcid"].ToString()) + "' and zt=0 ");
                        if (dd2.Count > 0)
                        {
                            ziji.Add("children", dd2);
                        }
                        else
                        {
                            // With no details, children is the string "[]" rather than an empty
                            // array, so the client sees a JSON string in that case and an array
                            // otherwise.
                            ziji.Add("children", "[]");
                        }
                        data.Add(ziji);
                    }

                }

                // With no matching inspections data stays an empty array and the call still
                // reports success.
                this._json.Append(JsonHelper.SerializeObject(data));
                strCode = StatusCode._200;
                strMsg = "数据初始化完成";
            }
            catch (Exception e)
            {
                strMsg = JString.ReplaceAll(e.Message.ToString());
            }

            return JString.CallBackCode(strCode, strMsg, "data", _json.ToString().TrimEnd(new char[] { ',' }));
        }
        /// <summary>
        /// 服务项目保存
        /// </summary>
        /// <returns></returns>
        public string fwxmSave()
        {
            // sql is rebuilt for each row; etid and fwlb come once from the request and apply to
            // every row.
            string sql,etid,fwlb;
            try
            {
                var AddList = new ArrayList();
                ArrayList ListRz = new ArrayList();



                var yy = new EtServiceItem();
                etid = requst["etid"];
                // sjbid and sjb are request-level and stamped onto every saved row; sjbid together
                // with etid also scopes the delete below.
                var sjbid = requst["sjbid"];
               
                var sjb = requst["sjb"];
                
                fwlb = requst["fwlb"];
                var zd = requst["data"];
                var isadd = false;

                // An empty or missing data payload queues nothing, so the stored service items are
                // left as they are rather than cleared.
                if (!string.IsNullOrEmpty(zd))
                {
                    var arrs = JsonConvert.DeserializeObject(zd) as JArray;
                    foreach (JObject item in arrs)
                    {
                        // The delete removes every zt=0 service item for this child and sjbid.
                        // Inserting at index 0 places it ahead of all statements queued so far, so
                        // in the transaction the old set is cleared before the payload rows are
                        // written; the same delete is queued once per row.
                        sql = " delete from " + DbHelper._ET + ".dbo.sj_etbj_fwxm where zt=0 and etid='" + EscapeSql(etid) + "' and sjbid='" + EscapeSql(sjbid) + "'";
                        AddList.Insert(0, sql);
                        // sjid is required on every object; a non-empty value loads the stored
                        // item (a null result makes the next assignment throw), otherwise a new
                        // item gets a fresh sjid.
                        if (!string.IsNullOrEmpty(item["sjid"].ToString()))
                        {
                            // Loaded items are also marked for insert, so after the leading delete
                            // they are written back under their original sjid.
                            isadd = true;
                            yy = bSjetbjfwxm.GetModel(currentOperator.yhid, item["sjid"].ToString());
                            if (yy != null)
                            {
                                yy.bbh = DateTime.Now;
                                yy.last_modified = DateTime.Now;
                            }
                        }
                        else
                        {
                            isadd = true;
                            yy = new EtServiceItem();
                            yy.sjid = JImportData.GetTableid(currentOperator.dwid);
                            yy.yhid = currentOperator.yhid;
                            yy.etid = etid;
                            yy.cjczyxm = currentOperator.xm;
                            yy.dwid = currentOperator.dwid;
                            yy.bbh = DateTime.Now;
                            yy.zt = 0;
                            yy.dwid = currentOperator.dwid;
                            yy.cjrq = DateTime.Now;
                            yy.jqid = "0000";
                            yy.cjczyxm = currentOperator.xm;
                            yy.last_modified = DateTime.Now;
                        }

                        
                        
                        // fwlb, the service time (always now) and the serving unit come from the
                        // request or the operator, not from the row.
                        yy.fwlb = fwlb;
                        yy.fwsj =DateTime.Now;
                        // nl and xh go through Convert.ToByte, so non-numeric text or values
                        // outside 0 to 255 throw and abort the save; an absent key uses
                        // DefaultValueForByte. nldw falls back to the operator's dwid.
                        yy.nl = item["nl"]==null? DefaultValue.DefaultValueForByte: Convert.ToByte(item["nl"].ToString());
                        yy.nldw =  item["nldw"]==null? currentOperator.dwid: item["nldw"].ToString();
                        yy.fwdwid =  currentOperator.dwid;
                        yy.fwdwmc = currentOperator.dwmc;
                        yy.sjb = sjb;
                        yy.sjbid = sjbid;
                        yy.xmid = item["xmid"] == null ? "" : item["xmid"].ToString();
                        yy.sdmc = item["sdmc"] == null ? "" : item["sdmc"].ToString();
                        yy.sd = item["sd"] == null ? "" : item["sd"].ToString();
                        yy.xh = item["xh"] ==null? DefaultValue.DefaultValueForByte :Convert.ToByte(item["xh"].ToString());
                        yy.dm = item["dm"] ==null? "" : item["dm"].ToString();
                        // bfxm must be present; it is true only for the text "1" or "True", which
                        // covers a JSON true (its ToString gives "True") but not "true" or "yes".
                        yy.bfxm = (item["bfxm"].ToString() == "1" || item["bfxm"].ToString() == "True") ? true : false;
                        yy.mc = item["mc"] == null ? "" : item["mc"].ToString();
                        // An absent jf uses DefaultValueForDecimal; otherwise Convert.ToDecimal
                        // parses the text.
                        yy.jf = item["jf"] ==null? DefaultValue.DefaultValueForDecimal :Convert.ToDecimal(item["jf"].ToString());
                        // zfxm is only set when sent, so a loaded item keeps its stored value and
                        // a new one keeps the model default.
                        if (item["zfxm"] != null)
                        {
                            yy.zfxm = (item["zfxm"].ToString() == "1" || item["zfxm"].ToString() == "True") ? true : false;
                        }

                        if (isadd)
                        {
                            AddList.Add(bSjetbjfwxm.AddSql(yy));
                        }
                        else
                        {
                            AddList.Add(bSjetbjfwxm.UpdateSql(yy));
                        }
                        
                    }
                }
                if (string.IsNullOrEmpty(strMsg))
                {

                    DbHelper.ExecuteSqlTran(AddList);
                    strCode = StatusCode._200;
                    strMsg = "数据保存成功";
                    // As in hyxmSave, only the last row's model is returned; with an empty payload
                    // it is a blank EtServiceItem.
                    _json.Append(JsonHelper.SerializeObject(yy));

                    var task = new Task(() =>
                    {
                        try
                        {
                            if (ListRz.Count > 0)
                            {
                                DbHelper.ExecuteSqlTran(ListRz);
                            }
                        }
                        catch (Exception e)
                        {
                            BusinessLogic.bRzexcption.WriteExcption("edit", e, currentOperator);
                        }
                    });
                    task.Start();
                }
            }
            catch (Exception e)
            {
                strMsg = JString.ReplaceAll(e.Message.ToString());
            }

            var result = JString.CallBackCode(strCode, strMsg, "data", _json.ToString().TrimEnd(new char[] { ',' }));
            return result;
        }
        /// <summary>
        /// 读取服务项目
        /// </summary>
        /// <returns></returns>
        public string fwxmRead()
        {
            try
            {
                var etid = requst["etid"];
                var sjbid = requst["sjbid"];

                var list = new JObject();

                // GetModelFilter receives the operator's yhid plus an extra clause limiting
                // results to this sjbid, this child and zt=0 items.
                var dxlist = bSjetbjfwxm.GetModelFilter(currentOperator.yhid, " and sjbid='" + EscapeSql(sjbid) + "' and etid='" + EscapeSql(etid) + "' and zt=0 ");
                // yyxmList is added only when something matched, so an empty result yields {} with
                // no key rather than an empty list.
                if (dxlist.Count > 0)
                {
                    // The models are serialized and parsed back into a JArray so they sit inside
                    // the JObject as JSON tokens.
                    list.Add("yyxmList", JArray.Parse(JsonConvert.SerializeObject(dxlist)));
                }
                this._json.Append(JsonHelper.SerializeObject(list));
                strCode = StatusCode._200;
                strMsg = "数据初始化完成";
            }
            catch (Exception e)
            {
                strMsg = JString.ReplaceAll(e.Message.ToString());
            }

            return JString.CallBackCode(strCode, strMsg, "data", _json.ToString().TrimEnd(new char[] { ',' }));
        }
        /// <summary>
        /// 首页统计数据
        /// </summary>
        /// <returns></returns>
        public string LoadDashboardData()
        {
            try
            {
                // Each query below adds one key to list; all are scoped to the operator's yhid and
                // dwid and to zt=0 rows, and the whole object is serialized once at the end.
                var list = new JObject();

               

                var sql = string.Empty;

                // 查询本单位本年新增儿童
                sql = "select *from " + DbHelper._ET + ".dbo.sj_et_xse where zt=0 and yhid='" + currentOperator.yhid + "' and dwid='" + currentOperator.dwid + "' and  year(cjrq)=year(getdate()) ";
                // year(...)=year(getdate()) compares against the database server's current
                // calendar year, so these counts restart at the year boundary rather than covering
                // a rolling twelve months.
                var jqxzet = DbHelper.Query(sql);
                // The first five entries hold each table as text produced by
                // JsonHelper.SerializeObject, while echart is added as the QueryArr result itself,
                // so the client must parse those five values a second time.
                list.Add("jqxzet", JsonHelper.SerializeObject(jqxzet.Tables[0]));

                //  查询本医院有多少本年建档；
                sql = "select *from " + DbHelper._ET + ".dbo.sj_etbj_jbzl  where zt=0 and jd=1 and yhid='" + currentOperator.yhid + "' and dwid='" + currentOperator.dwid + "' and  year(jdrq)=year(getdate()) ";
                // Only records with jd=1 and a jdrq in the current year count here.
                var jqjdet = DbHelper.Query(sql);
                list.Add("jqjdet", JsonHelper.SerializeObject(jqjdet.Tables[0]));

                // 查询本单位本年高危儿记录
                sql = "select *from " + DbHelper._ET + ".dbo.sj_etbj_gweza where zt=0 and yhid='" + currentOperator.yhid + "' and dwid='" + currentOperator.dwid + "' and   year(jdrq)=year(getdate()) ";
                var jqxzgwe = DbHelper.Query(sql);
                list.Add("jqxzgwe", JsonHelper.SerializeObject(jqxzgwe.Tables[0]));


                // 查询近一个月个人预约
                sql = "select *from " + DbHelper._WX + ".dbo.sj_user_zxyy  where zt=0 and dyb='sj_et_xse' and yy_xmlx='个人' and yhid='" + currentOperator.yhid + "' and dwid='" + currentOperator.dwid + "' and rq>=dateadd(month,-1,getdate()) ";
                // dateadd(month,-1,getdate()) gives a rolling window from the same clock time one
                // calendar month back up to now. This individual query also requires
                // dyb='sj_et_xse'; the group query below does not.
                var jqyytj = DbHelper.Query(sql);
                list.Add("jqyytj", JsonHelper.SerializeObject(jqyytj.Tables[0]));

                // 查询近一个月团体预约
                sql = "select *from " + DbHelper._WX + ".dbo.sj_user_zxyy  where zt=0 and  yy_xmlx='团体' and yhid='" + currentOperator.yhid + "' and dwid='" + currentOperator.dwid + "' and rq>=dateadd(month,-1,getdate()) ";
                var jqtjyy = DbHelper.Query(sql);
                list.Add("jqtjyy", JsonHelper.SerializeObject(jqtjyy.Tables[0]));

                
                // 查询近期预约情况
                sql = "select rq,yy_xmlx, " +
                    "case when zxyy.yy_xmlx='个人' then count(distinct zxyy.yyid) " +
                    "when zxyy.yy_xmlx='团体' then sum(rs_nan+rs_nv ) end as zrs " +
                    "from " + DbHelper._WX + ".dbo.sj_user_zxyy zxyy left join " + DbHelper._WX + ".dbo.sj_user_zxyy_ttxx ttxx on zxyy.yyid=ttxx.yyid and ttxx.zt=0  " +
                    "  where zxyy.zt=0 and   zxyy.yhid='" + currentOperator.yhid + "' and zxyy.dwid='" + currentOperator.dwid + "' and zxyy.rq>=dateadd(month,-1,getdate())  " +
                    "group by   rq,yy_xmlx ";
                // Rows are grouped per rq and yy_xmlx. For '个人' zrs counts distinct yyid, so
                // duplicates from the left join do not inflate it; for '团体' it sums rs_nan+rs_nv
                // over the joined ttxx rows, e.g. two group bookings on one day with 10+12 and 5+3
                // people give 30. Any other type yields a null zrs.
                var echart = DbHelper.QueryArr(sql);
                list.Add("echart", echart);


                strCode = StatusCode._200;
                strMsg = "数据获取成功";
                _json.Append(JsonHelper.SerializeObject(list));



                // This second assignment replaces the message set just above, so the reply reports
                // 数据初始化完成.
                strCode = StatusCode._200;
                strMsg = "数据初始化完成";
            }
            catch (Exception e)
            {
                strMsg = JString.ReplaceAll(e.Message.ToString());
            }

            return JString.CallBackCode(strCode, strMsg, "data", _json.ToString().TrimEnd(new char[] { ',' }));
        }
        /// <summary>
        /// 睡眠问卷记录保存
        /// </summary>
        /// <returns></returns>
        public string SaveAppointment()
        {
            try
            {
                var AddList = new ArrayList();
                ArrayList ListRz = new ArrayList();



                var yy = new EtAppointment();
               
                // etid is used only for new records; a loaded record keeps its stored etid.
                var etid = requst["etid"];
                var pcid = requst["pcid"];
                var isadd = false;
              
                
                // A non-empty pcid loads the stored record for this yhid; if none is found, the
                // first field assignment below throws and the catch reports the message.
                if (!string.IsNullOrEmpty(pcid))
                {
                    isadd = false;
                    yy = bSjetzqfzsmwsjmyyewj.GetModel(currentOperator.yhid, pcid);
                    if (yy != null)
                    {
                        yy.bbh =DateTime.Now;
                        yy.last_modified = DateTime.Now;
                    }
                }
                else
                {
                    isadd = true;
                    yy = new EtAppointment();
                    yy.pcid = JImportData.GetTableid(currentOperator.dwid);
                    yy.yhid = currentOperator.yhid;
                    yy.etid = etid;
                    yy.cjczyxm = currentOperator.xm;
                    yy.dwid = currentOperator.dwid;
                    yy.bbh = DateTime.Now;
                    yy.zt = 0;
                    yy.dwid = currentOperator.dwid;
                    yy.cjrq = DateTime.Now;
                    yy.cjczyxm = currentOperator.xm;
                    yy.last_modified = DateTime.Now;
                }

                // An absent pcsj defaults to now; a present value is parsed with
                // Convert.ToDateTime.
                yy.pcsj = requst["pcsj"] == null ? DateTime.Now : Convert.ToDateTime(requst["pcsj"]);
                // pcwb and yxsj_bzd are true whenever the key is sent at all, whatever its value,
                // so "0" or "false" still gives true; only omitting the key gives false.
                yy.pcwb = requst["pcwb"] == null ? false : true;
                // An absent nl keeps the current value (the stored one for loaded records); an
                // absent yl becomes 0.
                yy.nl = requst["nl"] == null ? yy.nl : Convert.ToByte(requst["nl"].ToString());
                yy.yl = requst["yl"] == null ? 0 : Convert.ToInt32(requst["yl"].ToString());
                // Plain text fields are assigned straight from the request, so an absent key
                // stores null rather than an empty string.
                yy.sznl = requst["sznl"];
                yy.bzbb = requst["bzbb"];
                yy.smdd = requst["smdd"];
                yy.smdd_qt = requst["smdd_qt"];
                yy.smzs = requst["smzs"];
                // Byte fields without the extra IsNullOrEmpty test (the four smsj fields, yxcs,
                // yxsj_f, smzsj) throw FormatException on a sent-but-blank value and abort the
                // save; yxsj_s and the rshfsj and rssj pairs treat blank as DefaultValueForByte.
                // Values above 255 overflow and throw.
                yy.smsj_s_ws = requst["smsj_s_ws"] == null ? DefaultValue.DefaultValueForByte : Convert.ToByte(requst["smsj_s_ws"].ToString());
                yy.smsj_f_ws = requst["smsj_f_ws"] == null ? DefaultValue.DefaultValueForByte : Convert.ToByte(requst["smsj_f_ws"].ToString());
                yy.smsj_s_bt = requst["smsj_s_bt"] == null ? DefaultValue.DefaultValueForByte : Convert.ToByte(requst["smsj_s_bt"].ToString());
                yy.smsj_f_bt = requst["smsj_f_bt"] == null ? DefaultValue.DefaultValueForByte : Convert.ToByte(requst["smsj_f_bt"].ToString());
                yy.yxcs = requst["yxcs"] == null ? DefaultValue.DefaultValueForByte : Convert.ToByte(requst["yxcs"].ToString());
                yy.yxsj_s = requst["yxsj_s"] == null ? DefaultValue.DefaultValueForByte : string.IsNullOrEmpty(requst["yxsj_s"].ToString()) ? DefaultValue.DefaultValueForByte : Convert.ToByte(requst["yxsj_s"].ToString());
                yy.yxsj_f = requst["yxsj_f"] == null ? DefaultValue.DefaultValueForByte : Convert.ToByte(requst["yxsj_f"].ToString());
                yy.yxsj_bzd = requst["yxsj_bzd"] == null ? false : true;
                yy.rshfsj_s = requst["rshfsj_s"] == null ? DefaultValue.DefaultValueForByte : string.IsNullOrEmpty(requst["rshfsj_s"].ToString()) ? DefaultValue.DefaultValueForByte : Convert.ToByte(requst["rshfsj_s"].ToString());
                yy.rshfsj_f = requst["rshfsj_f"] == null ? DefaultValue.DefaultValueForByte : string.IsNullOrEmpty(requst["rshfsj_f"].ToString()) ? DefaultValue.DefaultValueForByte : Convert.ToByte(requst["rshfsj_f"].ToString());
                yy.rssj_s = requst["rssj_s"] == null ? DefaultValue.DefaultValueForByte : string.IsNullOrEmpty(requst["rssj_s"].ToString()) ? DefaultValue.DefaultValueForByte : Convert.ToByte(requst["rssj_s"].ToString());
                yy.rssj_f = requst["rssj_f"] == null ? DefaultValue.DefaultValueForByte : string.IsNullOrEmpty(requst["rssj_f"].ToString()) ? DefaultValue.DefaultValueForByte : Convert.ToByte(requst["rssj_f"].ToString());
                yy.glsm = requst["glsm"];
                yy.rskl = requst["rskl"];
                yy.smzsj = requst["smzsj"] == null ? DefaultValue.DefaultValueForByte : Convert.ToByte(requst["smzsj"].ToString());
                yy.pcjg = requst["pcjg"];
                yy.pj = requst["pj"];
                yy.qt = requst["qt"];
                // When sent, yyrq is converted by JString.GMTToLocal; otherwise it becomes
                // DefaultValueForNullDate.
                yy.yyrq = requst["yyrq"] == null ? DefaultValue.DefaultValueForNullDate : JString.GMTToLocal(requst["yyrq"]);
             
                yy.xinqi = requst["xinqi"];
                // The unit changes only for a non-empty numeric jcdwid, and its name is looked up
                // rather than read from the request; otherwise jcdwid and jcdwmc keep their
                // current values.
                if (!string.IsNullOrEmpty(requst["jcdwid"]) && IsNumberic(requst["jcdwid"]))
                {
                    yy.jcdwid = requst["jcdwid"];
                    yy.jcdwmc = BusinessLogic.bDmxtgldwdm.GetModel(currentOperator.yhid, requst["jcdwid"]).mc;
                }
                // With no jcysid the examining doctor defaults to the current operator; with one,
                // the name comes from UnitPersonnelBll.GetModel.
                if(!string.IsNullOrEmpty(requst["jcysid"]))
                {
                    yy.jcysid = requst["jcysid"];
                    yy.jcys = BusinessLogic.UnitPersonnelBll.GetModel(currentOperator.yhid, requst["jcysid"]).xm;
                }
                else
                {
                    yy.jcysid = currentOperator.ryid;
                    yy.jcys = currentOperator.xm;
                }
                
                yy.yszd = requst["yszd"];
                yy.bjzt = requst["bjzt"];

                // A single record is saved, so AddList holds exactly one statement.
                if (isadd)
                {
                    AddList.Add(bSjetzqfzsmwsjmyyewj.AddSql(yy));
                }
                else
                {
                    AddList.Add(bSjetzqfzsmwsjmyyewj.UpdateSql(yy));
                }
                if (string.IsNullOrEmpty(strMsg))
                {
                    DbHelper.ExecuteSqlTran(AddList);
                    strCode = StatusCode._200;
                    strMsg = "数据保存成功";
                    // The saved model, including a newly generated pcid, is returned so the client
                    // can send that pcid on later saves to update instead of insert.
                    _json.Append(JsonHelper.SerializeObject(yy));

                    var task = new Task(() =>
                    {
                        try
                        {
                            if (ListRz.Count > 0)
                            {
                                DbHelper.ExecuteSqlTran(ListRz);
                            }
                        }
                        catch (Exception e)
                        {
                            BusinessLogic.bRzexcption.WriteExcption("edit", e, currentOperator);
                        }
                    });
                    task.Start();
                }

            }
            catch (Exception e)
            {
                strMsg = JString.ReplaceAll(e.Message.ToString());
            }

            var result = JString.CallBackCode(strCode, strMsg, "data", _json.ToString().TrimEnd(new char[] { ',' }));
            return result;
        }

    }
}
