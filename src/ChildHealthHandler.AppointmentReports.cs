/*
 * Serves child health requests by reading parameters from requst, querying the database,
 * collecting results in a JObject and returning it through CallBackCode. GetHealthReport gathers
 * one child's visit and vision records for a one-month window starting at an appointment date. It
 * also returns standard values and chart series that set reference curves against the child's own
 * measurements. GetAppointmentSettings returns the items of an appointment, and GetCheckTemplates
 * and GetCheckItemTree list check templates and their items. All four methods fill the shared
 * _json, strCode and strMsg inside their try block and read them in the return statement.
 */
using DataModels;
using BusinessLogic;
using JDBGeneral;
using JGeneral;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Text;
using System.Web;
using static JDBGeneral.DbHelper;

namespace AppEtbj
{
    public partial class ChildHealthHandler
    {
        #region 预约项目报告

        /// <summary>
        /// Builds the report for child etid around appointment date yyrq. The visit and vision
        /// sections are always added. The name, standard values and chart series are added only
        /// when the child record is found, so a client must expect both shapes. On any exception
        /// the partially filled JObject is dropped and only strMsg is set.
        /// </summary>
        public string GetHealthReport()
        {
            try
            {
                // yyrq must parse with Convert.ToDateTime in each query below, and a value that
                // does not parse throws into the catch.
                string etid = requst["etid"];
                string yyrq = requst["yyrq"];
                string fwxmid = requst["fwxmid"];
                // This fixed value goes to every standard lookup and is the dl filter in all eight
                // reference queries, so every curve comes from the same set.
                string dl = "WHO2006";

                JObject removeTempJson = new JObject();
                #region  19检查模板
                string bwsql = "select mx.xmmc from "+_DM+".dbo.dm_xtgl_zxyyxm xm "+
                               " inner join "+_DM+ ".dbo.dm_xtgl_zxyyxm_mx  mx on xm.sjid=mx.sjid"+
                               " where xm.zt=0 and mx.zt=0 and   mx.yhid='"+currentOperator.yhid+ "' and xm.sjid='"+SqlText(fwxmid)+"'"; 
                var jsons = DbHelper.QueryArr(bwsql);
                #endregion
                #region 问诊信息  
                //查询问诊信息
                JArray wzxxList = DbHelper.QueryArr("select *from " + _ET + ".dbo.sj_etbj_jkjc where  yhid='" + currentOperator.yhid + "' and etid='" + SqlText(etid) + "' and zt=0 " +
                    "and rq BETWEEN  '" + Convert.ToDateTime(yyrq) + "' AND  DATEADD(month, 1, '" + Convert.ToDateTime(yyrq) + "') ");
                // The query above keeps rows whose rq falls between yyrq and one month after it,
                // with both ends included by BETWEEN.
                if (wzxxList.Count > 0)
                {
                    //健康检查问诊信息
                    removeTempJson.Add("tgjcbgMx", wzxxList);
                }
                else
                {
                    // With no rows the key holds the text "[]" as a string value, not an empty
                    // JSON array, so clients must accept either form. The same pattern is used for
                    // slscMx, hyxmMbt and hyxmMxList.
                    removeTempJson.Add("tgjcbgMx", "[]");
                }
                #endregion
                #region 查询视力筛查信息
                // Uses the same one-month window as the visit query, and also keeps only rows
                // whose sjmc equals 健康检查.
                JArray slscList = DbHelper.QueryArr("select *from " + _ET + ".dbo.sj_et_slsc  where    yhid='" + currentOperator.yhid +
                    "' and etid='" + SqlText(etid) + "' and sjmc='健康检查'  and zt=0 " +
                    "and rq BETWEEN  '" + Convert.ToDateTime(yyrq) + "' AND  DATEADD(month, 1, '" + Convert.ToDateTime(yyrq) + "') ");
                if (slscList.Count > 0)
                {
                    removeTempJson.Add("slscMx", slscList);
                }
                else
                {
                    removeTempJson.Add("slscMx", "[]");
                }
                #endregion
                #region 取图表
                // Reads checkups in the same window. The first element returned supplies the date
                // and sc for the standard lookups below, and when the list is empty DateTime.Now
                // and 0 are used instead.
                List<HealthCheckup> jkjcmodel = ChildCheckBusiness.GetModelFilter(currentOperator.yhid, " and yhid='" + currentOperator.yhid + "' and etid='" + SqlText(etid) + "' and zt=0 " +
                    "and rq BETWEEN  '" + Convert.ToDateTime(yyrq) + "' AND  DATEADD(month, 1, '" + Convert.ToDateTime(yyrq) + "') ");
                // Every chart value below depends on this record. If it is null, the response
                // carries only tgjcbgMx and slscMx.
                ChildRecord ertongmodel= ChildInfoBusiness.GetModel(currentOperator.yhid, requst["etid"]);
                ChildBasicInfo jbzlmodels=ChildBasicBusiness.GetModel(currentOperator.yhid, requst["etid"]);
                if (ertongmodel != null)
                {
                    removeTempJson.Add("xm", ertongmodel.xm);
                    removeTempJson.Add("etid", ertongmodel.etid);
                    removeTempJson.Add("xb", ertongmodel.xb);
                    removeTempJson.Add("csrq", ertongmodel.csrq);
                    // bjzh is added only when the basic-info record exists, so the key can be
                    // missing even when xm and csrq are present.
                    if(jbzlmodels!=null)
                    removeTempJson.Add("bjzh", jbzlmodels.bjzh);

                    // Doubled braces are string.Format's escape for literal braces, giving
                    // {"sg":…,"tz":…,"sgtz":…,"tw":…}. Each of the four Get…Bz results is inserted
                    // as raw text, so it must already be valid JSON or the parse below throws.
                    string jsons1 = string.Format("{{\"sg\":{0},\"tz\":{1},\"sgtz\":{2},\"tw\":{3}}}",
                        GetScBz(dl, ertongmodel.xb, ertongmodel.csrq, jkjcmodel.Count > 0 ? jkjcmodel[0].rq : DateTime.Now),
                        GetTzBz(dl, ertongmodel.xb, ertongmodel.csrq, jkjcmodel.Count > 0 ? jkjcmodel[0].rq : DateTime.Now),
                        GetSgtzBz(dl, ertongmodel.xb, jkjcmodel.Count > 0 ? jkjcmodel[0].sc : 0),
                        GetTwBz(dl, ertongmodel.xb, ertongmodel.csrq, jkjcmodel.Count > 0 ? jkjcmodel[0].rq : DateTime.Now)
                        );
                    // Wrapping the text in brackets makes bzz an array holding that single object.
                    removeTempJson.Add("bzz", JArray.Parse("[" + jsons1.ToString().TrimEnd(',') + "]"));
                    StringBuilder sbsql = new StringBuilder();
                    // xb and etid go through SqlText once and are reused in all eight statements.
                    string xbText = SqlText(Convert.ToString(ertongmodel.xb));
                    string etidText = SqlText(Convert.ToString(ertongmodel.etid));
                    // Eight statements go into one batch, and DbHelper.Query returns one table per
                    // statement in this order. The loops below address the tables by index 0 to 7,
                    // so adding, removing or reordering a statement shifts every later index.
                    sbsql.Append("select yl,et_3,et_2,et_1,pjz,et1,et2,et3 from " + _ET + ".dbo.bz_et_nlsg where dl='" + dl + "' and xb= '" + xbText + "'order by yl;");
                    // Odd-numbered tables join a standard table to the child's own checkups on yl,
                    // or on sc for the sgtz pair, and return the measured value last. These joins
                    // cover every checkup with zt=0 for the etid, not only the one-month window
                    // used above.
                    sbsql.Append("select nlsg.yl,et_3,et_2,et_1,pjz,et1,et2,et3,sc from " + _ET + ".dbo.bz_et_nlsg nlsg," + _ET + ".dbo.sj_etbj_jkjc jkjc where jkjc.zt=0 and nlsg.xb = '" + xbText +
                        "' and nlsg.dl='" + dl + "' and nlsg.yl = jkjc.yl and etid='" + etidText + "' order by jkjc.rq;");
                    sbsql.Append("select yl,et_3,et_2,et_1,pjz,et1,et2,et3 from " + _ET + ".dbo.bz_et_nltz where dl='" + dl + "' and xb= '" + xbText + "'  order by yl;");
                    sbsql.Append("select nltz.yl,et_3,et_2,et_1,pjz,et1,et2,et3,tz from " + _ET + ".dbo.bz_et_nltz nltz," + _ET + ".dbo.sj_etbj_jkjc jkjc where jkjc.zt=0 and nltz.xb = '" + xbText + "' " +
                        " and nltz.dl='" + dl + "' and nltz.yl = jkjc.yl and etid='" + etidText + "' order by jkjc.rq;");
                    sbsql.Append("select sg,et_3,et_2,et_1,pjz,et1,et2,et3 from " + _ET + ".dbo.bz_et_sgtz where dl='" + dl + "' and xb= '" + xbText + "'  order by sg;");
                    sbsql.Append("select sgtz.sg,et_3,et_2,et_1,pjz,et1,et2,et3,tz from " + _ET + ".dbo.bz_et_sgtz sgtz," + _ET + ".dbo.sj_etbj_jkjc jkjc where jkjc.zt=0 and sgtz.xb = '" + xbText + "' " +
                         " and sgtz.dl='" + dl + "' and sgtz.sg = jkjc.sc and etid='" + etidText + "' order by jkjc.rq;");
                    sbsql.Append("select yl,et_3,et_2,et_1,pjz,et1,et2,et3 from " + _ET + ".dbo.bz_et_nltw where dl='" + dl + "' and xb= '" + xbText + "'  order by yl;");
                    sbsql.Append("select nltw.yl,et_3,et_2,et_1,pjz,et1,et2,et3,tw from " + _ET + ".dbo.bz_et_nltw nltw," + _ET + ".dbo.sj_etbj_jkjc jkjc where jkjc.zt=0 and nltw.xb = '" + xbText + "' " +
                        " and nltw.dl='" + dl + "' and nltw.yl = jkjc.yl and etid='" + etidText + "' order by jkjc.rq;");
                    // Tables 0, 2, 4 and 6 hold the standard curves, and 1, 3, 5 and 7 hold the
                    // child's points, for the sg, tz, sgtz and tw charts in that order.
                    DataSet ds = DbHelper.Query(sbsql.ToString());
                    // Each series starts as "[" and collects "[x,y]," pairs. The trailing comma is
                    // trimmed and the closing bracket added after all loops, so an empty standard
                    // table ends as "[]".
                    string et_sgStr = "[";
                    string et_sgStr_3 = "[";
                    string et_sgStr_2 = "[";
                    string et_sgStr_pjz = "[";
                    string et_sgStr_3_2 = "[";
                    string et_sgStr_3_3 = "[";

                    string et_sgtzStr = "[";
                    string et_sgtzStr_3 = "[";
                    string et_sgtzStr_2 = "[";
                    string et_sgtzStr_pjz = "[";
                    string et_sgtzStr_3_2 = "[";
                    string et_sgtzStr_3_3 = "[";

                    string et_tzStr = "[";
                    string et_tzStr_3 = "[";
                    string et_tzStr_2 = "[";
                    string et_tzStr_pjz = "[";
                    string et_tzStr_3_2 = "[";
                    string et_tzStr_3_3 = "[";

                    string et_twStr = "[";
                    string et_twStr_3 = "[";
                    string et_twStr_2 = "[";
                    string et_twStr_pjz = "[";
                    string et_twStr_3_2 = "[";
                    string et_twStr_3_3 = "[";
                    // Holds the largest yl among the child's sg points that have a value. It stays
                    // 0 when there are none and is returned under the key yl.
                    int jgylTemp = 0;
                    //各表的预龄示例  并不是患者的年龄
                    for (int i = 0; i < ds.Tables[0].Rows.Count; i++)
                    {
                        // Each standard row adds one point to each band series, with x being yl
                        // (sg for table 4) and y the band column.
                        et_sgStr_3 += "[" + ds.Tables[0].Rows[i]["yl"].ToString() + "," + ds.Tables[0].Rows[i]["et_3"].ToString() + "],";
                        et_sgStr_2 += "[" + ds.Tables[0].Rows[i]["yl"].ToString() + "," + ds.Tables[0].Rows[i]["et_2"].ToString() + "],";
                        et_sgStr_pjz += "[" + ds.Tables[0].Rows[i]["yl"].ToString() + "," + ds.Tables[0].Rows[i]["pjz"].ToString() + "],";
                        // This loop sends et2 into et_sgStr_3_3 and et3 into et_sgStr_3_2, the
                        // reverse of the other three loops. The keys below are swapped to match,
                        // so line_etsg2 carries et2 and line_etsg3 carries et3, just like the tz,
                        // sgtz and tw keys. Change both places together.
                        et_sgStr_3_3 += "[" + ds.Tables[0].Rows[i]["yl"].ToString() + "," + ds.Tables[0].Rows[i]["et2"].ToString() + "],";
                        et_sgStr_3_2 += "[" + ds.Tables[0].Rows[i]["yl"].ToString() + "," + ds.Tables[0].Rows[i]["et3"].ToString() + "],";
                    }
                    for (int i = 0; i < ds.Tables[2].Rows.Count; i++)
                    {
                        et_tzStr_3 += "[" + ds.Tables[2].Rows[i]["yl"].ToString() + "," + ds.Tables[2].Rows[i]["et_3"].ToString() + "],";
                        et_tzStr_2 += "[" + ds.Tables[2].Rows[i]["yl"].ToString() + "," + ds.Tables[2].Rows[i]["et_2"].ToString() + "],";
                        et_tzStr_pjz += "[" + ds.Tables[2].Rows[i]["yl"].ToString() + "," + ds.Tables[2].Rows[i]["pjz"].ToString() + "],";
                        et_tzStr_3_2 += "[" + ds.Tables[2].Rows[i]["yl"].ToString() + "," + ds.Tables[2].Rows[i]["et2"].ToString() + "],";
                        et_tzStr_3_3 += "[" + ds.Tables[2].Rows[i]["yl"].ToString() + "," + ds.Tables[2].Rows[i]["et3"].ToString() + "],";
                    }
                    for (int i = 0; i < ds.Tables[4].Rows.Count; i++)
                    {
                        et_sgtzStr_3 += "[" + ds.Tables[4].Rows[i]["sg"].ToString() + "," + ds.Tables[4].Rows[i]["et_3"].ToString() + "],";
                        et_sgtzStr_2 += "[" + ds.Tables[4].Rows[i]["sg"].ToString() + "," + ds.Tables[4].Rows[i]["et_2"].ToString() + "],";
                        et_sgtzStr_pjz += "[" + ds.Tables[4].Rows[i]["sg"].ToString() + "," + ds.Tables[4].Rows[i]["pjz"].ToString() + "],";
                        et_sgtzStr_3_2 += "[" + ds.Tables[4].Rows[i]["sg"].ToString() + "," + ds.Tables[4].Rows[i]["et2"].ToString() + "],";
                        et_sgtzStr_3_3 += "[" + ds.Tables[4].Rows[i]["sg"].ToString() + "," + ds.Tables[4].Rows[i]["et3"].ToString() + "],";
                    }
                    for (int i = 0; i < ds.Tables[6].Rows.Count; i++)
                    {
                        et_twStr_3 += "[" + ds.Tables[6].Rows[i]["yl"].ToString() + "," + ds.Tables[6].Rows[i]["et_3"].ToString() + "],";
                        et_twStr_2 += "[" + ds.Tables[6].Rows[i]["yl"].ToString() + "," + ds.Tables[6].Rows[i]["et_2"].ToString() + "],";
                        et_twStr_pjz += "[" + ds.Tables[6].Rows[i]["yl"].ToString() + "," + ds.Tables[6].Rows[i]["pjz"].ToString() + "],";
                        et_twStr_3_2 += "[" + ds.Tables[6].Rows[i]["yl"].ToString() + "," + ds.Tables[6].Rows[i]["et2"].ToString() + "],";
                        et_twStr_3_3 += "[" + ds.Tables[6].Rows[i]["yl"].ToString() + "," + ds.Tables[6].Rows[i]["et3"].ToString() + "],";
                    }
                    //健康监测信息 预龄示例 要注意 有可能为空 为空就传null 现在传的处理是 需要健康范围的data 覆盖null
                    if (ds.Tables[1].Rows.Count > 0)
                    {
                        // A row with a value adds [yl,sc], and a row without one adds [null,i],
                        // where i is the row index. For example, rows (yl 3, sc 60) and (yl 6, sc
                        // empty) close as [[3,60],[null,1]].
                        for (int i = 0; i < ds.Tables[1].Rows.Count; i++)
                        {
                            if (!ds.Tables[1].Rows[i]["sc"].ObjectIsNullOrEmpty())
                            {
                                et_sgStr += "[" + ds.Tables[1].Rows[i]["yl"].ToString() + "," + ds.Tables[1].Rows[i]["sc"].ToString() + "],";
                                // yl goes through Convert.ToInt32 for the comparison, and only
                                // rows with an sc value count toward jgylTemp.
                                if (Convert.ToInt32(ds.Tables[1].Rows[i]["yl"]) > jgylTemp)
                                {
                                    jgylTemp = Convert.ToInt32(ds.Tables[1].Rows[i]["yl"]);
                                }
                            }
                            else
                                et_sgStr += "[null," + i.ToString() + "],";
                        }
                    }
                    else
                        et_sgStr += "[null,null]";
                    // The tz, sgtz and tw points follow the same rule as sg, but no maximum yl is
                    // tracked for them.
                    if (ds.Tables[3].Rows.Count > 0)
                    {
                        for (int i = 0; i < ds.Tables[3].Rows.Count; i++)
                        {
                            if (!ds.Tables[3].Rows[i]["tz"].ObjectIsNullOrEmpty())
                            {
                                et_tzStr += "[" + ds.Tables[3].Rows[i]["yl"].ToString() + "," + ds.Tables[3].Rows[i]["tz"].ToString() + "],";
                            }
                            else
                                et_tzStr += "[null," + i.ToString() + "],";
                        }
                    }
                    else
                        et_tzStr += "[null,null]";
                    if (ds.Tables[5].Rows.Count > 0)
                    {
                        for (int i = 0; i < ds.Tables[5].Rows.Count; i++)
                        {
                            // Table 5 selects tz beside sg, so this series plots tz against sg
                            // rather than against yl.
                            if (!ds.Tables[5].Rows[i]["tz"].ObjectIsNullOrEmpty())
                            {
                                et_sgtzStr += "[" + ds.Tables[5].Rows[i]["sg"].ToString() + "," + ds.Tables[5].Rows[i]["tz"].ToString() + "],";
                            }
                            else
                                et_sgtzStr += "[null," + i.ToString() + "],";
                        }
                    }
                    else
                        et_sgtzStr += "[null,null]";
                    if (ds.Tables[7].Rows.Count > 0)
                    {
                        for (int i = 0; i < ds.Tables[7].Rows.Count; i++)
                        {
                            if (!ds.Tables[7].Rows[i]["tw"].ObjectIsNullOrEmpty())
                            {
                                et_twStr += "[" + ds.Tables[7].Rows[i]["yl"].ToString() + "," + ds.Tables[7].Rows[i]["tw"].ToString() + "],";
                            }
                            else
                                et_twStr += "[null," + i.ToString() + "],";
                        }
                    }
                    else
                        et_twStr += "[null,null]";
                    // A child table with no rows was given [null,null] without a trailing comma,
                    // so its series closes as [[null,null]] rather than [].
                    et_sgStr = et_sgStr.TrimEnd(',') + "]";
                    et_sgStr_3 = et_sgStr_3.TrimEnd(',') + "]";
                    et_sgStr_2 = et_sgStr_2.TrimEnd(',') + "]";
                    et_sgStr_pjz = et_sgStr_pjz.TrimEnd(',') + "]";
                    et_sgStr_3_2 = et_sgStr_3_2.TrimEnd(',') + "]";
                    et_sgStr_3_3 = et_sgStr_3_3.TrimEnd(',') + "]";

                    et_tzStr = et_tzStr.TrimEnd(',') + "]";
                    et_tzStr_3 = et_tzStr_3.TrimEnd(',') + "]";
                    et_tzStr_2 = et_tzStr_2.TrimEnd(',') + "]";
                    et_tzStr_pjz = et_tzStr_pjz.TrimEnd(',') + "]";
                    et_tzStr_3_2 = et_tzStr_3_2.TrimEnd(',') + "]";
                    et_tzStr_3_3 = et_tzStr_3_3.TrimEnd(',') + "]";

                    et_sgtzStr = et_sgtzStr.TrimEnd(',') + "]";
                    et_sgtzStr_3 = et_sgtzStr_3.TrimEnd(',') + "]";
                    et_sgtzStr_2 = et_sgtzStr_2.TrimEnd(',') + "]";
                    et_sgtzStr_pjz = et_sgtzStr_pjz.TrimEnd(',') + "]";
                    et_sgtzStr_3_2 = et_sgtzStr_3_2.TrimEnd(',') + "]";
                    et_sgtzStr_3_3 = et_sgtzStr_3_3.TrimEnd(',') + "]";

                    et_twStr = et_twStr.TrimEnd(',') + "]";
                    et_twStr_3 = et_twStr_3.TrimEnd(',') + "]";
                    et_twStr_2 = et_twStr_2.TrimEnd(',') + "]";
                    et_twStr_pjz = et_twStr_pjz.TrimEnd(',') + "]";
                    et_twStr_3_2 = et_twStr_3_2.TrimEnd(',') + "]";
                    et_twStr_3_3 = et_twStr_3_3.TrimEnd(',') + "]";


                    // Each series is added as a JSON string, not a parsed array, so unlike bzz the
                    // client must parse every line_* value itself.
                    removeTempJson.Add("line_etsg", et_sgStr);
                    removeTempJson.Add("line_etsg_3", et_sgStr_3);
                    removeTempJson.Add("line_etsg_2", et_sgStr_2);
                    removeTempJson.Add("line_etsg_pjz", et_sgStr_pjz);
                    removeTempJson.Add("line_etsg3", et_sgStr_3_2);
                    removeTempJson.Add("line_etsg2", et_sgStr_3_3);

                    removeTempJson.Add("line_ettz", et_tzStr);
                    removeTempJson.Add("line_ettz_3", et_tzStr_3);
                    removeTempJson.Add("line_ettz_2", et_tzStr_2);
                    removeTempJson.Add("line_ettz_pjz", et_tzStr_pjz);
                    removeTempJson.Add("line_ettz2", et_tzStr_3_2);
                    removeTempJson.Add("line_ettz3", et_tzStr_3_3);

                    removeTempJson.Add("line_etsgtz", et_sgtzStr);
                    removeTempJson.Add("line_etsgtz_3", et_sgtzStr_3);
                    removeTempJson.Add("line_etsgtz_2", et_sgtzStr_2);
                    removeTempJson.Add("line_etsgtz_pjz", et_sgtzStr_pjz);
                    removeTempJson.Add("line_etsgtz2", et_sgtzStr_3_2);
                    removeTempJson.Add("line_etsgtz3", et_sgtzStr_3_3);

                    removeTempJson.Add("line_ettw", et_twStr);
                    removeTempJson.Add("line_ettw_3", et_twStr_3);
                    removeTempJson.Add("line_ettw_2", et_twStr_2);
                    removeTempJson.Add("line_ettw_pjz", et_twStr_pjz);
                    removeTempJson.Add("line_ettw2", et_twStr_3_2);
                    removeTempJson.Add("line_ettw3", et_twStr_3_3);
                    removeTempJson.Add("yl", jgylTemp);
                }
                #endregion
                // This runs only after every section has succeeded, so an exception anywhere
                // leaves _json untouched by this method.
                _json.Append(JsonHelper.SerializeObject(removeTempJson));
                strCode = StatusCode._200;
                strMsg = "报告获取完成";
            }
            catch (Exception ex)
            {
                // strCode is not set here and keeps whatever value it held before the call. The
                // message passes through ReplaceAll before being returned.
                strMsg = ex.Message.ToString().ReplaceAll();
            }
            // TrimEnd(',') drops trailing commas from the shared buffer before it is wrapped under
            // the data key.
            return strCode.CallBackCode(strMsg, "data", _json.ToString().TrimEnd(','));
        }
        #endregion

        #region 预约项目 体格检查项目
        /// <summary>
        /// Returns appointment items in one of two modes, chosen by lx. With skcx, kh identifies
        /// the appointment; with etcx, the child's newest open appointment is used. Any other lx,
        /// or an skcx lookup that finds nothing, yields an empty object.
        /// </summary>
        public string GetAppointmentSettings()
        {
            try
            {

                // etid is read only in the etcx branch.
                string kh = requst["kh"];
                string lx = requst["lx"];

                sj_user_zxyy model_zxyy = new sj_user_zxyy();
                JObject removeTempJson = new JObject();
                if (lx == "skcx")
                {
                    // The appointment is fetched by kh, and its items are then read with yyid
                    // equal to the same kh.
                    model_zxyy = bSjuserzxyy.GetModel(currentOperator.yhid, kh);
                    if (model_zxyy != null)
                    {
                        List<sj_user_zxyy_xmmx> listyymx = bSjuserzxyyxmmx.GetModelFilter(currentOperator.yhid, " and   yyid='" + SqlText(kh) + "' and zt=0");
                        // The list is serialized and parsed back to turn it into a JArray for the
                        // response.
                        removeTempJson.Add("yyxmList", JArray.Parse(JsonConvert.SerializeObject(listyymx)));
                        removeTempJson.Add("yyxm", true);
                        // etid is taken from the appointment's dybid, the same column the etcx
                        // branch filters on.
                        removeTempJson.Add("etid", model_zxyy.dybid);
                    }
                }
                else if (lx == "etcx")
                {
                    string etid = requst["etid"];

                    // Rows are ordered by rq descending, so listmx[0] is the newest appointment
                    // with zt=0 and qx=0, and older ones are ignored.
                    List<sj_user_zxyy> listmx = bSjuserzxyy.GetModelFilter(currentOperator.yhid, " and   dybid='" + SqlText(etid) + "' and zt=0 and qx=0 order by rq desc");
                    if (listmx.Count > 0)
                    {
                        List<sj_user_zxyy_xmmx> listyymx = bSjuserzxyyxmmx.GetModelFilter(currentOperator.yhid, " and   yyid='" + SqlText(Convert.ToString(listmx[0].yyid)) + "' and zt=0");
                        removeTempJson.Add("yyxmList", JArray.Parse(JsonConvert.SerializeObject(listyymx)));
                    }
                    // yyxm is true in this branch even when no appointment was found and yyxmList
                    // is absent.
                    removeTempJson.Add("yyxm", true);

                }

                _json.Append(JsonHelper.SerializeObject(removeTempJson));
                strCode = StatusCode._200;
                strMsg = "配置获取成功!";
            }
            catch (Exception ex)
            {
                strMsg = ex.Message.ToString().ReplaceAll();
            }
            return strCode.CallBackCode(strMsg, "data", _json.ToString().TrimEnd(','));
        }
        #endregion

        #region 单项检查模板和项目
        //单项检查模板
        public string GetCheckTemplates()
        {
            try
            {
                JObject removeTempJson = new JObject();

                // Lists every template with zt=0 for the current yhid, and no request parameters
                // are read.
                string sql = "select * from  " + _ET + ".dbo.dm_et_hyjc_mb mb where zt=0 and mb.yhid='" + currentOperator.yhid + "' ";
                var jsons = DbHelper.QueryArr(sql);
                if (jsons.Count > 0)
                    removeTempJson.Add("hyxmMbt", jsons);
                else
                    removeTempJson.Add("hyxmMbt", "[]");
                _json.Append(JsonHelper.SerializeObject(removeTempJson));
                strCode = StatusCode._200;
                strMsg = "模版获取成功";
            }
            catch (Exception ex)
            {
                strMsg = ex.Message.ToString().ReplaceAll();
            }
            return strCode.CallBackCode(strMsg, "data", _json.ToString().TrimEnd(','));
        }
        //单项检查模板和项目
        public string GetCheckItemTree()
        {
            try
            {
                // mbmc and dm each set titleStr, but dm assigns rather than appends, so when both
                // are given only dm applies. titleStr is used only when mbid is empty.
                string mbmc = requst["mbmc"];
                string dm = requst["dm"];
                string mbid = requst["mbid"];
                string titleStr = "";
                JObject removeTempJson = new JObject();

                if (!string.IsNullOrEmpty(mbmc))
                    titleStr = " and mbmc='" + SqlText(mbmc) + "'";
                if (!string.IsNullOrEmpty(dm))
                    titleStr = " and dm='" + SqlText(dm) + "'";
                //如果设置了模板id 查询模板项目
                if (!string.IsNullOrEmpty(mbid))
                {
                    // Returns the items of one template, keeping only rows where both hyxm and
                    // mbmx have zt=0. Each row carries the template's mbmc and mblb_mc beside the
                    // item columns.
                    string sql = "select mb.mbmc,mb.mblb_mc,hyxm.* from  " + _ET + ".dbo.dm_et_hyjc_mb mb inner join  " + _ET + ".dbo.dm_et_hyjc_mbmx mbmx on mbmx.mbid=mb.mbid inner join " +
                        _DM + ".dbo.dm_hyjcxm hyxm on hyxm.xmid=mbmx.xmid " +
                        " where  hyxm.zt=0 and mbmx.zt=0 and mbmx.mbid='" + SqlText(mbid) + "'  and mbmx.yhid='" + currentOperator.yhid + "' ";
                    var jsons = DbHelper.QueryArr(sql);
                    if (jsons.Count > 0)
                        removeTempJson.Add("hyxmMxList", jsons);
                    else
                        removeTempJson.Add("hyxmMxList", "[]");
                }
                //否则查询模板列表
                else
                {
                    // One item query runs per matching template, so the number of queries grows
                    // with the number of templates returned.
                    List<CheckTemplate> listmb = bDmethyjcmb.GetModelFilter(currentOperator.yhid, " and zt=0 " + titleStr);
                    JArray jsons = new JArray();
                    foreach (var item in listmb)
                    {
                        string sql = "select mb.mbmc,mb.mblb_mc,hyxm.* from  " + _ET + ".dbo.dm_et_hyjc_mb mb inner join  " + _ET + ".dbo.dm_et_hyjc_mbmx mbmx on mbmx.mbid=mb.mbid inner join " +
                      _DM + ".dbo.dm_hyjcxm hyxm on hyxm.xmid=mbmx.xmid " +
                      " where  hyxm.zt=0 and mbmx.zt=0 and mbmx.mbid='" + SqlText(Convert.ToString(item.mbid)) + "'  and mbmx.yhid='" + currentOperator.yhid + "' ";
                        // JArray.Merge with default settings concatenates, so all templates' items
                        // end up in one flat array in template order.
                        jsons.Merge(DbHelper.QueryArr(sql));
                    }
                    if (jsons.Count > 0)
                        removeTempJson.Add("hyxmMxList", jsons);
                    else
                        removeTempJson.Add("hyxmMxList", "[]");
                }
                _json.Append(JsonHelper.SerializeObject(removeTempJson));
                strCode = StatusCode._200;
                strMsg = "项目获取成功";

            }
            catch (Exception ex)
            {
                strMsg = ex.Message.ToString().ReplaceAll();
            }
            return strCode.CallBackCode(strMsg, "data", _json.ToString().TrimEnd(','));
        }
        #endregion
    }
}
