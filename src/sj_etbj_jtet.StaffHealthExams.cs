/*
 * Handles requests for staff health-exam records and related exam data: saving, reading and
 * soft-deleting an exam record, summing lab-test positive and negative counts, building a tree of
 * diagnosis-template entries, and assembling a printable exam guide for a child. Each public
 * method checks the current operator's right on a module through bLoginCzy.AppCheckOperator, reads
 * its parameters from requst and writes its payload into the shared _json builder. Outcome codes
 * travel in strCode and messages in strMsg, and each public method returns them wrapped by
 * JString.CallBackCode. Deletion here sets zt to 1 instead of removing the row, and the queries
 * shown filter on zt=0.
 */
using DataModels;
using BusinessLogic;
using JDBGeneral;
using JGeneral;
using Newtonsoft.Json.Linq;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Data;
using System.Text;
using System.Web;

namespace AppEtbj
{
    public partial class sj_etbj_jtet
    {
        #region  健康上报

        /// <summary>
        /// 体检基本情况
        /// </summary>
        /// <returns></returns>
        public string JstjSave()
        {
            // A local strMsg is declared here, so this method's messages go into the local, which
            // is passed by ref to AppCheckOperator and into the final CallBackCode.
            String strMsg = string.Empty;
            ArrayList strSqls = new ArrayList();
            sj_jtet_jstj model = new sj_jtet_jstj();
            // A missing or empty sjid means a new record is created.
            string sjid = requst["sjid"];
            bool isnew = true;
            string strSql = string.Empty;
            try
            {
                if (!string.IsNullOrEmpty(sjid))
                {
                    // Only active rows (zt=0) are matched, so a sjid with no active row leaves
                    // isnew true and a new record with a fresh id is created instead.
                    object obj = DbHelper.GetSingle("select sjid from " + DbHelper._ET + ".dbo.sj_jtet_jstj where zt=0 and sjid='" + EscapeSql(sjid) + "'");
                    if (obj != null)
                    {
                        model = bSjjtetjstj.GetModel(currentOperator.yhid, Convert.ToString(obj));
                        isnew = false;
                        // A record owned by another unit sets strMsg; the permission check still
                        // runs, but the write near the end runs only while strMsg is empty.
                        if (model != null && model.dwid != currentOperator.dwid)
                        {
                            strMsg = "非本单位数据不能修改！";
                        }
                    }
                }
                // JString.boolToCzfs turns isnew into the operation kind being checked; on refusal
                // the method returns at once with the code and message AppCheckOperator left.
                if (!bLoginCzy.AppCheckOperator(currentOperator, "sj_etbj_jtet_jstj", JString.boolToCzfs(isnew), ref strCode, ref strMsg))
                {
                    return JGeneral.JString.CallBackCode(strCode, strMsg, "data", "[" + _json.ToString() + "]");
                }
                if (isnew)
                {
                    // Id, owner user, owner unit and zt are set only at creation, so an update
                    // keeps the record's original owner; the id comes from JImportData.GetTableid
                    // keyed on the operator's unit.
                    model.sjid = JImportData.GetTableid(currentOperator.dwid);
                    model.yhid = currentOperator.yhid;
                    model.zt = 0;
                    model.last_modified = System.DateTime.Now;
                    model.dwid = currentOperator.dwid;
                }
                else
                {
                    model.last_modified = System.DateTime.Now;
                }
                // The operator's id and name are stamped on every save, new or update.
                model.czyid = currentOperator.czyid;
                model.czyxm = currentOperator.xm;
                model.nf = requst["nf"];//年份
                model.yeyid = requst["yeyid"];//园所
                // The kindergarten name is copied only when the lookup returns a model; otherwise
                // yeymc keeps its previous value on an update.
                sj_jtet_yey yeyModel = bSjjtetyey.GetModel(currentOperator.yhid, model.yeyid);
                if (yeyModel != null)
                {
                    model.yeymc = yeyModel.mc;
                }
                // Dates arrive in GMT form and are converted by GMTToLocal; an absent tjrq leaves
                // the existing date in place.
                if (!string.IsNullOrEmpty(requst["tjrq"]))
                {
                    model.tjrq = JGeneral.JString.GMTToLocal(requst["tjrq"]);//体检日期
                }
                // A numeric tjyy is treated as a unit code and resolved to its name through
                // bDmxtgldwdm; any other text is stored as typed.
                if (!string.IsNullOrEmpty(requst["tjyy"]) && IsNumberic(requst["tjyy"]))
                {
                    model.tjyy = bDmxtgldwdm.GetModel(currentOperator.yhid, requst["tjyy"]).mc;//体检医院
                }
                else
                {
                    model.tjyy =requst["tjyy"];
                }
                // A numeric tjys is treated as a personnel id and resolved to the person's name
                // through UnitPersonnelBll; any other text is stored as typed.
                if (!string.IsNullOrEmpty(requst["tjys"])&& IsNumberic(requst["tjys"]))
                {
                    model.tjys = UnitPersonnelBll.GetModel(currentOperator.yhid, requst["tjys"]).xm;//体检医师
                }
                else
                {
                    model.tjys = requst["tjys"];
                }              
                //体检人员
                model.xm = requst["xm"];//体检人姓名
                model.xb = requst["xb"];//体检人性别
                if (!string.IsNullOrEmpty(requst["csrq"]))
                {
                    model.csrq = JGeneral.JString.GMTToLocal(requst["csrq"]);//体检人出生日期
                }
                // Age in whole years from birth date to exam date; a result outside 0 to 255 makes
                // Convert.ToByte throw, and the catch turns that into the returned message.
                model.nl = Convert.ToByte(ChildBasicBusiness.getYears(model.csrq, model.tjrq));
                model.hyzk = requst["hyzk"];//婚姻状况
                model.bh = requst["bh"];//学号
                model.tjbh = requst["tjbh"];//体检编号
                model.gw = requst["gw"];//岗位
                model.mz = requst["mz"];//民族
                model.jws = requst["jws"];//既往史
                model.sfz_hm = requst["sfz_hm"];//身份证号码
                //体格检查
                string xy1 = requst["tgjc_xy1"];//血压1
                // A blank reading is stored as zero rather than null; a non-numeric reading makes
                // Convert.ToDecimal throw, which abandons the save through the catch.
                if (!string.IsNullOrEmpty(xy1))
                {
                    model.tgjc_xy1 = Convert.ToDecimal(xy1);
                }
                else
                {
                    model.tgjc_xy1 = decimal.Zero;
                }
                string xt2 = requst["tgjc_xy2"];//血压2
                if (!string.IsNullOrEmpty(xt2))
                {
                    model.tgjc_xy2 = Convert.ToDecimal(xt2);
                }
                else
                {
                    model.tgjc_xy2 = decimal.Zero;
                }
                // Exam and lab findings are copied as plain strings; DiseaseAnalysis later counts
                // hyjc_nzj, hyjc_md, hyjc_ybky and hyjc_hiv by the exact texts 阳性 and 阴性.
                model.lk_xf = requst["lk_xf"];
                model.lk_gp = requst["lk_gp"];
                model.wk_ph = requst["wk_ph"];
                model.wk_wg = requst["wk_wg"];
                model.lk_qt = requst["lk_qt"];
                model.hyjc_bazym = requst["hyjc_bazym"];
                model.hyjc_dc = requst["hyjc_dc"];
                model.hyjc_lqj = requst["hyjc_lqj"];
                model.hyjc_md = requst["hyjc_md"];
                model.hyjc_nzj = requst["hyjc_nzj"];
                model.hyjc_hiv = requst["hyjc_hiv"];
                model.hyjc_ybky = requst["hyjc_ybky"];
                model.fzjc_xdt = requst["fzjc_xdt"];
                model.hyjc_qt = requst["hyjc_qt"];
                model.fzjc_xp = requst["fzjc_xp"];
                model.fzjc_qt = requst["fzjc_qt"];
                model.jcjg = requst["jcjg"];//检查结果
                model.ysyj = requst["ysyj"];//医生意见
                model.tjyy = requst["tjyy"];//体检医院
                model.tjys = requst["tjys"];//体检医师
                model.tjys = requst["tjys"];//体检医师
                model.wk_sz = requst["wk_sz"];
                // yeybm takes the active kindergarten's code and falls back to "999" when no
                // active row exists or its code is empty; an empty yeyid leaves yeybm untouched.
                if (!string.IsNullOrEmpty(model.yeyid))
                {
                    object ybm = DbHelper.GetSingle("SELECT top 1 bm FROM " + DbHelper._ET + ".dbo.sj_jtet_yey where yeyid='" + EscapeSql(model.yeyid) + "' and zt=0");
                    if (ybm != null && !string.IsNullOrEmpty(ybm.ToString()))
                    {
                        model.yeybm = Convert.ToString(ybm);
                    }
                    else
                    {
                        model.yeybm = "999";
                    }
                }
              
                // The record is written only when no message was set by the ownership check, the
                // permission check or an earlier step.
                if (string.IsNullOrEmpty(strMsg))
                {
                    if (strSqls.Count > 0) { DbHelper.ExecuteSqlTran(strSqls); }
                    // InsertUpdateSqlForValue builds one statement from the model; success is
                    // judged by an affected-row count above zero.
                    strSql = bSjjtetjstj.InsertUpdateSqlForValue(model);
                    if (DbHelper.ExecuteSql(strSql) > 0)
                    {
                        strCode = JGeneral.StatusCode._200;
                        strMsg = "数据提交成功!";
                        sjid = model.sjid;
                    }
                    else
                    {
                        strMsg = "数据提交失败！";
                    }

                }
            }
            catch (Exception ex)
            {
                // The exception text is appended to any earlier message, with carriage returns,
                // line feeds and tabs turned into spaces so it stays on one line in the response.
                strMsg += ex.Message.ToString().Replace('\r', ' ').Replace('\t', ' ').Replace('\n', ' ');
            }
            // The data part is the contents of _json wrapped in brackets; this method appends
            // nothing to _json itself.
            return JGeneral.JString.CallBackCode(strCode, strMsg, "data", "[" + _json.ToString() + "]");
        }

        /// <summary>
        /// 体检基本情况读取
        /// </summary>
        /// 
        public string jstjRead()
        {
            try
            {
                string sjid = requst["sjid"];
                JObject myObj = new JObject();
                // When no record matches, myObj stays an empty object and the response still
                // reports success with "{}".
                sj_jtet_jstj Model = bSjjtetjstj.GetModel(currentOperator.yhid, sjid);
                if (Model != null)
                {
                    // The model is serialized and reparsed so the blood-pressure fields can be
                    // replaced: a reading equal to DefaultValueForDecimal is sent as an empty
                    // string, so the client shows a blank instead of the default value.
                    myObj = JObject.Parse(JGeneral.JsonHelper.SerializeObject(Model));
                    myObj.Remove("tgjc_xy1");
                    if (Model.tgjc_xy1 != eroStandComm.DefaultValue.DefaultValueForDecimal)
                        myObj.Add("tgjc_xy1", (JToken)Model.tgjc_xy1);
                    else
                        myObj.Add("tgjc_xy1", "");
                    myObj.Remove("tgjc_xy2");
                    if (Model.tgjc_xy2 != eroStandComm.DefaultValue.DefaultValueForDecimal)
                        myObj.Add("tgjc_xy2", (JToken)Model.tgjc_xy2);
                    else
                        myObj.Add("tgjc_xy2", "");
               
                    // jcdw is the name of the unit that owns the record, falling back to the
                    // operator's unit name when that name is null.
                    object obj = bDmxtgldwdm.GetModel(currentOperator.yhid, Model.dwid).mc;
                    if (obj != null)
                    {
                        myObj.Add("jcdw", (JToken)obj.ToString());
                    }
                    else
                    {
                        myObj.Add("jcdw", (JToken)currentOperator.dwmc);
                    } 
                    // jcys resolves tjys as a personnel id and falls back to the operator's own
                    // name when the name is null.
                    object oby = UnitPersonnelBll.GetModel(currentOperator.yhid, Model.tjys).xm;
                    if (oby != null)
                    {
                        myObj.Add("jcys", (JToken)oby.ToString());
                    }
                    else
                    {
                        myObj.Add("jcys", (JToken)currentOperator.xm);
                    }
                    
                }
                // strMsg is the shared field here, so a message left by an earlier step suppresses
                // both the success code and the payload.
                if (string.IsNullOrEmpty(strMsg))
                {
                    strCode = JGeneral.StatusCode._200;
                    strMsg = "数据读取成功";
                    _json.Append(JsonHelper.SerializeObject(myObj));
                }

            }
            catch (Exception ex)
            {

                strMsg = JString.ReplaceAll(ex.Message.ToString());
            }
            // TrimEnd strips any trailing commas from the builder before it is wrapped.
            return JGeneral.JString.CallBackCode(strCode, strMsg, "data", _json.ToString().TrimEnd(','));
        }
        /// <summary>
        /// 删除健康上报体检基本情况
        /// </summary>
        /// <returns></returns>
        public string DeleteJstj()
        {
            try
            {
                // Requires the delete right on the same module that JstjSave checks.
                if (bLoginCzy.AppCheckOperator(currentOperator, "sj_etbj_jtet_jstj", "delete", ref strCode, ref strMsg))
                {
                    // Clears whatever AppCheckOperator wrote on success, so the response carries
                    // only messages from the steps below.
                    strMsg = string.Empty;
                    String sjid = requst["sjid"];
                    if (!string.IsNullOrEmpty(sjid))
                    {
                        sj_jtet_jstj jstjmodel = bSjjtetjstj.GetModel(currentOperator.yhid, sjid);
                        if (jstjmodel != null)
                        {
                            // Only records owned by the operator's own unit can be deleted.
                            if (jstjmodel.dwid != currentOperator.dwid)
                            {
                                strMsg = "非本单位数据不能删除！";
                            }
                            else
                            {
                                ArrayList sqlList = new ArrayList();
                                // Soft delete: zt becomes 1 and the whole row is rewritten through
                                // UpdateSql, so every query here that filters on zt=0 stops seeing
                                // it.
                                jstjmodel.zt = 1;
                                sqlList.Add(bSjjtetjstj.UpdateSql(jstjmodel));
                                // ExecuteSqlTran on the same list and the success code follow only
                                // when ExecuteSqlTranVal returns true; otherwise strCode is
                                // unchanged and strMsg holds whatever ExecuteSqlTranVal wrote.
                                if (DbHelper.ExecuteSqlTranVal(sqlList, ref strMsg))
                                {
                                    DbHelper.ExecuteSqlTran(sqlList);
                                    strCode = JGeneral.StatusCode._200;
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
                    {
                        strMsg = "数据删除失败，参数错误";
                    }
                }
            }
            catch (Exception ex)
            {
                strMsg = JGeneral.JString.ReplaceAll(ex.Message);
            }
            // The data part is always an empty array; only the code and message tell the outcome.
            return JGeneral.JString.CallBackCode(strCode, strMsg, "data", "[]");
        }

        /// <summary>
        /// 化验检查阳性、阴性人数汇总
        /// </summary>
        /// <returns></returns>
        public string DiseaseAnalysis()
        {
            try
            {
                if (bLoginCzy.AppCheckOperator(currentOperator, "sj_etbj_jtet_jstj", "browse", ref strCode, ref strMsg))
                {
                    StringBuilder whereStr = new StringBuilder();
                    // Each filter is optional and joined with AND; text values pass through
                    // EscapeSql before being placed in quotes.
                    if (!string.IsNullOrEmpty(requst["nf"]))
                    {
                        whereStr.Append(" and tj.nf = '" + EscapeSql(requst["nf"]) + "'");
                    }
                    if (!string.IsNullOrEmpty(requst["yeyid"]))
                    {
                        whereStr.Append(" and tj.yeyid = '" + EscapeSql(requst["yeyid"]) + "'");
                    }
                    if (!string.IsNullOrEmpty(requst["tjrq"]))
                    {
                        // tjrq holds "start,end" and either side may be empty: "A,B" gives tjrq >=
                        // A and tjrq < the day after B, so the whole end day is included, while
                        // ",B" sets only the upper bound.
                        string d1 = (requst["tjrq"].Split(',').Length > 0) ? requst["tjrq"].Split(',')[0] : "";
                        string d2 = (requst["tjrq"].Split(',').Length > 1) ? requst["tjrq"].Split(',')[1] : "";
                        if (!string.IsNullOrEmpty(d1))
                        {
                            whereStr.Append(" and tj.tjrq>='" + JGeneral.JString.GMTToLocal(d1).ToString("yyyy-MM-dd") + "'");
                        }
                        if (!string.IsNullOrEmpty(d2))
                        {
                            whereStr.Append(" and tj.tjrq<'" + JGeneral.JString.GMTToLocal(d2).AddDays(1).ToString("yyyy-MM-dd") + "'");
                        }
                    }
                    if (!string.IsNullOrEmpty(requst["gw"]))
                    {
                        whereStr.Append(" and tj.gw = '" + EscapeSql(requst["gw"]) + "'");
                    }
                    string strSql = string.Empty;
                    // For each of the four tests, jcrs counts rows where the field is not null (an
                    // empty string counts as tested), yxrs counts 阳性 and yinxrs counts 阴性; for
                    // example HIV values 阳性, 阴性, 阴性, '' and null give hiv_jcrs 4, hiv_yxrs 1 and
                    // hiv_yinxrs 2.
                    strSql = "select sum(case when hyjc_nzj is not null then 1 else 0 end)  as nzj_jcrs, sum(case when hyjc_nzj='阳性' then 1 else 0 end)  as nzj_yxrs, sum(case when hyjc_nzj='阴性' then 1 else 0 end)  as nzj_yinxrs,";
                    strSql += " sum(case when hyjc_md is not null then 1 else 0 end)  as md_jcrs, sum(case when hyjc_md='阳性' then 1 else 0 end)  as md_yxrs, sum(case when hyjc_md='阴性' then 1 else 0 end)  as md_yinxrs,";
                    strSql += " sum(case when hyjc_ybky is not null then 1 else 0 end)  as ybky_jcrs, sum(case when hyjc_ybky='阳性' then 1 else 0 end)  as ybky_yxrs, sum(case when hyjc_ybky='阴性' then 1 else 0 end)  as ybky_yinxrs,";
                    strSql += " sum(case when hyjc_hiv is not null then 1 else 0 end)  as hiv_jcrs, sum(case when hyjc_hiv='阳性' then 1 else 0 end)  as hiv_yxrs, sum(case when hyjc_hiv='阴性' then 1 else 0 end)  as hiv_yinxrs ";
                    // The inner join drops exam records whose yeyid has no active kindergarten
                    // row.
                    strSql += "  from " + DbHelper._ET + ".dbo.sj_jtet_jstj tj inner join " + DbHelper._ET + ".dbo.sj_jtet_yey yey on yey.yeyid = tj.yeyid";
                    strSql += " where tj.zt=0 and yey.zt=0  " + whereStr.ToString();

                    // The aggregate returns a single row; when no record matches, each SUM is NULL
                    // rather than zero.
                    DataSet dt = DbHelper.Query(strSql);
                    _json.Append(JGeneral.JsonHelper.SerializeObject(dt));
                    strCode = JGeneral.StatusCode._200;
                    strMsg = "数据获取成功";

                }
            }
            catch (Exception ex)
            {
                strMsg = JGeneral.JString.ReplaceAll(ex.Message.ToString());
            }
            return JGeneral.JString.CallBackCode(strCode, strMsg, "data", _json.ToString().TrimEnd(','));
        }

        #endregion
        #region 综合信息-绿卡指标-bjzd相关
        /// <summary>
        /// 补交诊断列表【可以存在多个类型文档】
        /// </summary>
        /// <returns></returns>
        public string bjzdList()
        {
            try
            {
                // Reading the diagnosis templates requires the browse right on the
                // sj_etbj_jtet_rytj module.
                if (bLoginCzy.AppCheckOperator(currentOperator, "sj_etbj_jtet_rytj", "browse", ref strCode, ref strMsg))
                {                
                    StringBuilder treeNode = new StringBuilder();
                    DataSet ds = new DataSet();
                    // Only template entries with sjid above 500 are listed.
                    ds = DbHelper.Query(@"select sjid, bh as title,lr as text  from " + DbHelper._ET + ".dbo.dm_jtet_bjzd where sjid>500");
                    ds.Dispose();

                    // Each row becomes a top-level node keyed by sjid, titled by bh, open, with an
                    // empty lb, and with children built by bjzdChildren.
                    foreach (DataRow dr in ds.Tables[0].Rows)
                    {
                        treeNode.AppendFormat("{{\"key\":\"{0}\",\"lb\":\"{1}\",\"title\":\"{2}\",\"state\":\"{3}\",\"children\":{4}}},", dr["sjid"].ToString(), "", dr["title"].ToString(), "open","["+bjzdChildren(dr["sjid"].ToString())+"]");
                    }
                    // The trailing comma from the last node is trimmed before the nodes are
                    // wrapped in brackets.
                    _json.Append("[" + treeNode.ToString().TrimEnd(',') + "]");
                    treeNode.Clear();
                    strCode = JGeneral.StatusCode._200;
                    strMsg = "数据获取成功";
                }
            }
            catch (Exception ex)
            {
                strMsg = JGeneral.JString.ReplaceAll(ex.Message.ToString());
            }

            return JGeneral.JString.CallBackCode(strCode, strMsg, "data", _json.ToString().TrimEnd(','));
        }
        /// <summary>
        /// 补交诊断子节点
        /// </summary>
        /// <param name="sjid"></param>
        /// <returns></returns>
        private string bjzdChildren(string sjid)
        {
            StringBuilder str = new StringBuilder();
            // Runs the permission check again, writing the shared strCode and strMsg; when
            // refused, an empty string is returned and the parent gets "children":[].
            if (bLoginCzy.AppCheckOperator(currentOperator, "sj_etbj_jtet_rytj", "browse", ref strCode, ref strMsg))
            {
                str.Clear();
                DataSet ds = new DataSet();
                // Children are the rows with the same sjid as the parent, so the child carries the
                // entry's lr text (passed through ReplaceAll) while the parent shows bh.
                ds = DbHelper.Query(@"select sjid, bh as title,lr as text  from " + DbHelper._ET + ".dbo.dm_jtet_bjzd where sjid>500 and sjid='" + sjid + "'");
                ds.Dispose();

                foreach (DataRow dr in ds.Tables[0].Rows)
                {
                    str.AppendFormat("{{\"key\":\"{0}\",\"lb\":\"{1}\",\"title\":\"{2}\",\"state\":{3}}},", dr["sjid"].ToString(), "", JGeneral.JString.ReplaceAll(dr["text"].ToString()), "\"open\"");
                }
            }
           
            // The trailing comma is trimmed so the caller can wrap the result in brackets.
            return str.ToString().TrimEnd(','); ;
        }
        /// <summary>
        /// 补交诊断选项录入【可以存在多个类型文档】
        /// </summary>
        /// <returns></returns>
        public string matchZdlr()
        {
            try
            {
                if (bLoginCzy.AppCheckOperator(currentOperator, "sj_etbj_jtet_rytj", "browse", ref strCode, ref strMsg))
                {

                    // Two queries over the same rows: ds_D carries only id and title for the item
                    // list, while ds adds the lr text.
                    DataSet ds_D = DbHelper.Query(@"select sjid, bh as title from " + DbHelper._ET + ".dbo.dm_jtet_bjzd where sjid>500");
                    ds_D.Dispose();
                    DataSet ds = DbHelper.Query(@"select sjid, bh as title,lr as text  from " + DbHelper._ET + ".dbo.dm_jtet_bjzd where sjid>500");
                    ds.Dispose();

                    // The response is one object {"xm":[...],"text":[...]} followed by a comma
                    // that the final TrimEnd removes; a null DataTableToJson result leaves an
                    // empty array.
                    _json.AppendFormat("{{\"xm\":{0},\"text\":{1}}},", "[" + JString.DataTableToJson(ds_D.Tables[0])?.ToString() + "]", "[" + JString.DataTableToJson(ds.Tables[0])?.ToString() + "]");
                    
                    strCode = JGeneral.StatusCode._200;
                    strMsg = "数据获取成功";
                }
            }
            catch (Exception ex)
            {
                strMsg = JGeneral.JString.ReplaceAll(ex.Message.ToString());
            }

            return JGeneral.JString.CallBackCode(strCode, strMsg, "data", _json.ToString().TrimEnd(','));
        }

        #endregion

        #region 参考补交模板(打印体检指引单名称和内容)
        /// <summary>
        /// 体检指引单打印
        /// </summary>
        /// <returns></returns>
        public string tjzlPrint()
        {
            try
            {
                // myJson is filled only when the exam record exists; otherwise the response still
                // reports success with "{}".
                JObject myJson = new JObject();
                if (bLoginCzy.AppCheckOperator(currentOperator, "sj_etbj_jtet_rytj", "print", ref strCode, ref strMsg))
                {
                    // sjid selects the child's exam record in sj_jtet_kb_ettj, and etid selects
                    // the child record, which supplies only the phone number.
                    string sjid = requst["sjid"];//体检人id
                    string etid =requst["etid"];//儿童id
                    string lb= requst["lb"]; //类别
                    sj_jtet_kb_ettj ettjModel = ChildExamService.GetModel(currentOperator.yhid, sjid);
                    ChildRecord xseModel = ChildInfoBusiness.GetModel(currentOperator.yhid, etid);
                    if (ettjModel != null)
                    {
                        myJson.Add("xm", (JToken)ettjModel.xm);
                        myJson.Add("xb", (JToken)ettjModel.xb);
                        myJson.Add("csrq", (JToken)ettjModel.csrq);
                        myJson.Add("lxdh", (JToken)xseModel.lxdh);
                        myJson.Add("sznl", (JToken)ettjModel.sznl);
                        myJson.Add("yeymc", (JToken)ettjModel.yeymc);
                        myJson.Add("bj", (JToken)ettjModel.bjmc);
                        // The boolean bxhj is rendered as 是 or 否 for printing.
                        if (ettjModel.bxhj)
                            myJson.Add("bxhj", (JToken)"是");
                        else
                            myJson.Add("bxhj", (JToken)"否");
                        myJson.Add("gms", (JToken)ettjModel.gms);
                        myJson.Add("jws", (JToken)ettjModel.jws);
                        myJson.Add("tz", (JToken)ettjModel.tz);
                        myJson.Add("tz_lcpj1", (JToken)ettjModel.tz_lcpj1);
                        myJson.Add("sc", (JToken)ettjModel.sc);
                        myJson.Add("sc_lcpj1", (JToken)ettjModel.sc_lcpj1);
                        myJson.Add("sgtz_lcpj1", (JToken)ettjModel.sgtz_lcpj1);
                        myJson.Add("tgfypj", (JToken)ettjModel.tgfypj);
                        myJson.Add("fzjc_basajszym", (JToken)ettjModel.fzjc_basajszym);
                        // A measurement equal to its type's DefaultValue is sent as an empty
                        // string, so the printout shows a blank rather than the default value.
                        if (ettjModel.wg_kq_ys != eroStandComm.DefaultValue.DefaultValueForByte) myJson.Add("ys", (JToken)ettjModel.wg_kq_ys);else myJson.Add("ys", "");
                        if (ettjModel.qc != eroStandComm.DefaultValue.DefaultValueForByte) myJson.Add("qc", (JToken)ettjModel.qc);else myJson.Add("qc", "");
                        if (ettjModel.wg_yan_sl_zuo != eroStandComm.DefaultValue.DefaultValueForDecimal) myJson.Add("slz", (JToken)ettjModel.wg_yan_sl_zuo);else myJson.Add("slz", "");;
                        if (ettjModel.wg_yan_sl_you != eroStandComm.DefaultValue.DefaultValueForDecimal) myJson.Add("sly",(JToken)ettjModel.wg_yan_sl_you); else myJson.Add("sly", "");
                        string lxstr = string.Empty;
                        // lb "在园体检" selects hearing screenings linked to sj_jtet_zyjc; any other
                        // value, including a missing lb, uses sj_jtet_ryjc.
                        if (lb == "在园体检")
                            lxstr = "sj_jtet_zyjc";
                        else
                            lxstr = "sj_jtet_ryjc";
                        // Screenings are linked by table name in dyb and record id in dybid; only
                        // the first active match is used, and with none the qgsc_* keys are left
                        // out.
                        List<ScreeningRecord> slscModel = HearingScreeningService.GetModelFilter(currentOperator.yhid, " and zt=0 and dyb='" + lxstr + "' and dybid='" + EscapeSql(sjid) + "'");
                        if (slscModel.Count > 0)
                        {
                            myJson.Add("qgsc_zc", (JToken)slscModel[0].qgsc_zc);
                            myJson.Add("qgsc_yc", (JToken)slscModel[0].qgsc_yc);
                            myJson.Add("qgsc_zs", (JToken)slscModel[0].qgsc_zs);
                            myJson.Add("qgsc_ys", (JToken)slscModel[0].qgsc_ys);
                            myJson.Add("qgsc_jl", (JToken)slscModel[0].qgsc_jl);
                        }                            
                        myJson.Add("xf", (JToken)ettjModel.nk_xf);
                        myJson.Add("xz", (JToken)ettjModel.nk_xing);
                        myJson.Add("fb", (JToken)ettjModel.nk_fb);
                        myJson.Add("glb_tz", (JToken)ettjModel.glb_tz);

                        if (ettjModel.xss != eroStandComm.DefaultValue.DefaultValueForInt) myJson.Add("xss", (JToken)ettjModel.xss);else myJson.Add("xss", "");
                        myJson.Add("xss_pj", (JToken)ettjModel.xss_pj);

                        if(ettjModel.tong != eroStandComm.DefaultValue.DefaultValueForDecimal) myJson.Add("tong", (JToken)ettjModel.tong);else myJson.Add("tong", "");
                        myJson.Add("tong_pj", (JToken)ettjModel.tong_pj);

                        if (ettjModel.xing != eroStandComm.DefaultValue.DefaultValueForDecimal) myJson.Add("xing", (JToken)ettjModel.xing);else myJson.Add("xing", "");
                        myJson.Add("xing_pj", (JToken)ettjModel.xing_pj);

                        if (ettjModel.gai != eroStandComm.DefaultValue.DefaultValueForDecimal) myJson.Add("gai", (JToken)ettjModel.gai); else myJson.Add("gai", "");
                        myJson.Add("gai_pj", (JToken)ettjModel.gai_pj);

                        if (ettjModel.mei != eroStandComm.DefaultValue.DefaultValueForDecimal) myJson.Add("mei", (JToken)ettjModel.mei);else myJson.Add("mei", "");
                        myJson.Add("mei_pj", (JToken)ettjModel.mei_pj);

                        if (ettjModel.tie != eroStandComm.DefaultValue.DefaultValueForDecimal) myJson.Add("tie", (JToken)ettjModel.tie); else myJson.Add("tie", "");
                        myJson.Add("tie_pj", (JToken)ettjModel.tie_pj);

                        myJson.Add("ygbmkt", (JToken)ettjModel.ygbmkt);
                        myJson.Add("ygbmkt_pj", (JToken)ettjModel.ygbmkt_pj);
                        myJson.Add("ygbmky", (JToken)ettjModel.ygbmky);
                        myJson.Add("ygbmky_pj", (JToken)ettjModel.ygbmky_pj);
                        myJson.Add("jcjg", (JToken)ettjModel.jcjg);
                        // The printout's ysyj key is filled from the record's ysjl field.
                        myJson.Add("ysyj", (JToken)ettjModel.ysjl);
                        myJson.Add("tjrq", (JToken)ettjModel.tjrq);
                        // bjzd passes through ReplaceAll and each "|" becomes <br/>, so every
                        // segment prints on its own line.
                        myJson.Add("bjzd", (JToken)JString.ReplaceAll(ettjModel.bjzd).Replace("|", "<br/>"));
                        myJson.Add("dwmc",(JToken)ettjModel.jcdwmc);


                    }
                    // Success is reported once the permission check passes, whether or not the
                    // exam record was found.
                    strCode = JGeneral.StatusCode._200;
                    strMsg = "数据获取完成";
                    _json.Append(JGeneral.JsonHelper.SerializeObject(myJson));
                }
            }
            catch (Exception e)
            {
                strMsg = JString.ReplaceAll(e.Message.ToString());
            }
            // No TrimEnd here, since _json holds a single serialized object.
            return JGeneral.JString.CallBackCode(strCode, strMsg, "data", _json.ToString());
        }
        #endregion
    }
}
