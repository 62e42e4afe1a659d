/*
 * Builds the JSON payloads for four print and chart requests of the child health handler. Each one
 * reads its ids from requst and returns JString.CallBackCode with strCode, strMsg and the text
 * gathered in _json. qxtPrint runs one batch of eight queries and turns the standard curves plus
 * the child's own checkup points into hand-built JSON arrays. readBzz looks up the standard values
 * at one checkup's yl and sc, while tjbgdPrint and tjqdPrint fill a JObject for a single report or
 * a checkup list after a print permission check. All four share strCode, strMsg and _json, and
 * every etid and xb value placed in a quoted SQL literal passes through EscapeSql first.
 */
using JGeneral;
using JDBGeneral;
using BusinessLogic;
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Text;
using System.Web;
using System.Web.SessionState;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using System.Data.SqlClient;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System.Linq.Expressions;

namespace AppEtbj
{
    public partial class ChildHealthHandler
    {
        /// <summary>
        /// 转义SQL字符串中的单引号
        /// </summary>
        private static string EscapeSql(object value)
        {
            // Doubles each single quote so the value stays inside a '...' SQL literal, for example
            // a'b becomes a''b. Convert.ToString turns a null object into an empty string, so null
            // input gives an empty literal.
            return Convert.ToString(value).Replace("'", "''");
        }
        /// <summary>
        /// 获取儿童生长曲线数据
        /// </summary>
        /// <returns></returns>
        public string qxtPrint()
        {
            //体检id
            string tjid = requst["tjid"];
            // Holds only the etxx object (bjzh, xm, xb, csrq, sznl). The full response goes to the
            // shared _json member later, with this text as its first field.
            StringBuilder json = new StringBuilder();
            // A missing tjid skips every query. This method then leaves strCode as it was and adds
            // nothing to _json.
            if (string.IsNullOrEmpty(tjid))
            {
                strMsg = "无法获取体检数据！";
            }
            else
            {
                try
                {
                    JObject jsonObject = new JObject();

                    //获取体检信息
                    DataModels.HealthCheckup model_jkjc = BusinessLogic.ChildCheckBusiness.GetModel(currentOperator.yhid, tjid);
                    // The checkup lookup by tjid has to come first, because its etid is what finds
                    // the child record. Each missing step sets its own message in the else
                    // branches below.
                    if (model_jkjc != null)
                    {
                        //获取儿童基本信息
                        DataModels.ChildRecord model_xse = BusinessLogic.ChildInfoBusiness.GetModel(currentOperator.yhid, model_jkjc.etid);
                        if (model_xse != null)
                        {
                            //获取基本资料
                            DataModels.ChildBasicInfo model_jbzl = BusinessLogic.ChildBasicBusiness.GetModel(currentOperator.yhid, model_xse.etid);
                            // The values go into the quoted slots as plain text. csrq is formatted
                            // yyyy-MM-dd, and bjzh falls back to an empty string when no
                            // basic-info row exists.
                            json.AppendFormat(@"{{""bjzh"":""{0}"",""xm"":""{1}"",""xb"":""{2}"",""csrq"":""{3}"",""sznl"":""{4}""}}"
                                , model_jbzl == null ? "" : model_jbzl.bjzh
                                , model_xse.xm
                                , model_xse.xb
                                , model_xse.csrq.ToString("yyyy-MM-dd")
                                , model_jkjc.sznl
                                );

                            //获取曲线历史数据
                            StringBuilder s_select = new StringBuilder();
                            //更具标准获取生长曲线
                            string dl = "WHO2006";


                            //生长
                            s_select.Append("select yl,et_3,et_2,et_1,pjz,et1,et2,et3 from " + DbHelper._ET + ".dbo.bz_et_nlsg where dl='" + dl + "' and xb= '" + EscapeSql(model_xse.xb) + "'order by yl;");
                            // Each section is a pair of statements. The first reads the whole
                            // standard table for the child's xb, ordered by its x value. The
                            // second joins the same standard rows to this child's zt=0 checkups on
                            // matching yl, ordered by checkup date rq.
                            s_select.Append("select nlsg.yl,et_3,et_2,et_1,pjz,et1,et2,et3,sc from " + DbHelper._ET + ".dbo.bz_et_nlsg nlsg," + DbHelper._ET + ".dbo.sj_etbj_jkjc jkjc where jkjc.zt=0 and nlsg.xb = '" + EscapeSql(model_xse.xb) + "' and nlsg.dl='" + dl + "' and nlsg.yl = jkjc.yl and etid='" + EscapeSql(model_jkjc.etid) + "' order by jkjc.rq;");

                            //体重
                            s_select.Append("select yl,et_3,et_2,et_1,pjz,et1,et2,et3 from " + DbHelper._ET + ".dbo.bz_et_nltz where dl='" + dl + "' and xb= '" + EscapeSql(model_xse.xb) + "'  order by yl;");
                            s_select.Append("select nltz.yl,et_3,et_2,et_1,pjz,et1,et2,et3,tz from " + DbHelper._ET + ".dbo.bz_et_nltz nltz," + DbHelper._ET + ".dbo.sj_etbj_jkjc jkjc where jkjc.zt=0 and nltz.xb = '" + EscapeSql(model_xse.xb) + "'  and nltz.dl='" + dl + "' and nltz.yl = jkjc.yl and etid='" + EscapeSql(model_jkjc.etid) + "' order by jkjc.rq;");

                            //身高体重
                            s_select.Append("select sg,et_3,et_2,et_1,pjz,et1,et2,et3 from " + DbHelper._ET + ".dbo.bz_et_sgtz where dl='" + dl + "' and xb= '" + EscapeSql(model_xse.xb) + "'  order by sg;");
                            // Unlike the other sections, sgtz uses sg as its x value and matches
                            // it against the checkup's sc column rather than yl.
                            s_select.Append("select sgtz.sg,et_3,et_2,et_1,pjz,et1,et2,et3,tz from " + DbHelper._ET + ".dbo.bz_et_sgtz sgtz," + DbHelper._ET + ".dbo.sj_etbj_jkjc jkjc where jkjc.zt=0 and sgtz.xb = '" + EscapeSql(model_xse.xb) + "'  and sgtz.dl='" + dl + "' and sgtz.sg = jkjc.sc and etid='" + EscapeSql(model_jkjc.etid) + "' order by jkjc.rq;");

                            //体温
                            s_select.Append("select yl,et_3,et_2,et_1,pjz,et1,et2,et3 from " + DbHelper._ET + ".dbo.bz_et_nltw where dl='" + dl + "' and xb= '" + EscapeSql(model_xse.xb) + "'  order by yl;");
                            s_select.Append("select nltw.yl,et_3,et_2,et_1,pjz,et1,et2,et3,tw from " + DbHelper._ET + ".dbo.bz_et_nltw nltw," + DbHelper._ET + ".dbo.sj_etbj_jkjc jkjc where jkjc.zt=0 and nltw.xb = '" + EscapeSql(model_xse.xb) + "'  and nltw.dl='" + dl + "' and nltw.yl = jkjc.yl and etid='" + EscapeSql(model_jkjc.etid) + "' order by jkjc.rq;");

                            // All eight statements run in one batch, so the table indexes follow
                            // the append order: 0 and 1 for nlsg, 2 and 3 for nltz, 4 and 5 for
                            // sgtz, 6 and 7 for nltw. Inserting or reordering a statement shifts
                            // every index read below.
                            DataSet ds = DbHelper.Query(s_select.ToString());
                            // Each string starts as '[' and collects '[x,y],' pairs. The _ROW
                            // strings and Line_ETSGTZ hold the child's own points, and the rest
                            // hold standard series. All of them are closed by the TrimEnd(',') +
                            // ']' step further down.
                            string Line_ETSG_ROW = "[";
                            string Line_ETSG_3 = "[";
                            string Line_ETSG_2 = "[";
                            string Line_ETSG_pjz = "[";
                            string Line_ETSG2 = "[";
                            string Line_ETSG3 = "[";

                            string Line_ETTZ_ROW = "[";
                            string Line_ETTZ_3 = "[";
                            string Line_ETTZ_2 = "[";
                            string Line_ETTZ_pjz = "[";
                            string Line_ETTZ2 = "[";
                            string Line_ETTZ3 = "[";

                            string Line_ETSGTZ = "[";
                            string Line_ETSGTZ_3 = "[";
                            string Line_ETSGTZ_2 = "[";
                            string Line_ETSGTZ_pjz = "[";
                            string Line_ETSGTZ2 = "[";
                            string Line_ETSGTZ3 = "[";

                            string Line_ETTW_ROW = "[";
                            string Line_ETTW_3 = "[";
                            string Line_ETTW_2 = "[";
                            string Line_ETTW_pjz = "[";
                            string Line_ETTW2 = "[";
                            string Line_ETTW3 = "[";

                            // Tracks the largest yl among the child's nlsg rows that have a
                            // non-empty sc. It ends up as the last field of the response, or stays
                            // 0 when no such row exists.
                            int yl = 0;
                            //生长
                            for (int i = 0; i < ds.Tables[0].Rows.Count; i++)
                            {
                                // Every standard row adds one pair per series, keyed by the row's
                                // yl. For example, yl 12 with et_3 68.6 appends [12,68.6], to
                                // Line_ETSG_3. The five series built are et_3, et_2, pjz, et2 and
                                // et3.
                                Line_ETSG_3 = Line_ETSG_3 + "[" + ds.Tables[0].Rows[i]["yl"].ToString() + "," + ds.Tables[0].Rows[i]["et_3"].ToString() + "],";
                                Line_ETSG_2 = Line_ETSG_2 + "[" + ds.Tables[0].Rows[i]["yl"].ToString() + "," + ds.Tables[0].Rows[i]["et_2"].ToString() + "],";
                                Line_ETSG_pjz = Line_ETSG_pjz + "[" + ds.Tables[0].Rows[i]["yl"].ToString() + "," + ds.Tables[0].Rows[i]["pjz"].ToString() + "],";
                                Line_ETSG2 = Line_ETSG2 + "[" + ds.Tables[0].Rows[i]["yl"].ToString() + "," + ds.Tables[0].Rows[i]["et2"].ToString() + "],";
                                Line_ETSG3 = Line_ETSG3 + "[" + ds.Tables[0].Rows[i]["yl"].ToString() + "," + ds.Tables[0].Rows[i]["et3"].ToString() + "],";
                            }

                            //体重
                            for (int i = 0; i < ds.Tables[2].Rows.Count; i++)
                            {
                                Line_ETTZ_3 = Line_ETTZ_3 + "[" + ds.Tables[2].Rows[i]["yl"].ToString() + "," + ds.Tables[2].Rows[i]["et_3"].ToString() + "],";
                                Line_ETTZ_2 = Line_ETTZ_2 + "[" + ds.Tables[2].Rows[i]["yl"].ToString() + "," + ds.Tables[2].Rows[i]["et_2"].ToString() + "],";
                                Line_ETTZ_pjz = Line_ETTZ_pjz + "[" + ds.Tables[2].Rows[i]["yl"].ToString() + "," + ds.Tables[2].Rows[i]["pjz"].ToString() + "],";
                                Line_ETTZ2 = Line_ETTZ2 + "[" + ds.Tables[2].Rows[i]["yl"].ToString() + "," + ds.Tables[2].Rows[i]["et2"].ToString() + "],";
                                Line_ETTZ3 = Line_ETTZ3 + "[" + ds.Tables[2].Rows[i]["yl"].ToString() + "," + ds.Tables[2].Rows[i]["et3"].ToString() + "],";
                            }

                            //身高体重
                            for (int i = 0; i < ds.Tables[4].Rows.Count; i++)
                            {
                                // This section is keyed by sg instead of yl, which matches the
                                // order by sg in its standard query.
                                Line_ETSGTZ_3 = Line_ETSGTZ_3 + "[" + ds.Tables[4].Rows[i]["sg"].ToString() + "," + ds.Tables[4].Rows[i]["et_3"].ToString() + "],";
                                Line_ETSGTZ_2 = Line_ETSGTZ_2 + "[" + ds.Tables[4].Rows[i]["sg"].ToString() + "," + ds.Tables[4].Rows[i]["et_2"].ToString() + "],";
                                Line_ETSGTZ_pjz = Line_ETSGTZ_pjz + "[" + ds.Tables[4].Rows[i]["sg"].ToString() + "," + ds.Tables[4].Rows[i]["pjz"].ToString() + "],";
                                Line_ETSGTZ2 = Line_ETSGTZ2 + "[" + ds.Tables[4].Rows[i]["sg"].ToString() + "," + ds.Tables[4].Rows[i]["et2"].ToString() + "],";
                                Line_ETSGTZ3 = Line_ETSGTZ3 + "[" + ds.Tables[4].Rows[i]["sg"].ToString() + "," + ds.Tables[4].Rows[i]["et3"].ToString() + "],";
                            }

                            //体温
                            for (int i = 0; i < ds.Tables[6].Rows.Count; i++)
                            {
                                Line_ETTW_3 = Line_ETTW_3 + "[" + ds.Tables[6].Rows[i]["yl"].ToString() + "," + ds.Tables[6].Rows[i]["et_3"].ToString() + "],";
                                Line_ETTW_2 = Line_ETTW_2 + "[" + ds.Tables[6].Rows[i]["yl"].ToString() + "," + ds.Tables[6].Rows[i]["et_2"].ToString() + "],";
                                Line_ETTW_pjz = Line_ETTW_pjz + "[" + ds.Tables[6].Rows[i]["yl"].ToString() + "," + ds.Tables[6].Rows[i]["pjz"].ToString() + "],";
                                Line_ETTW2 = Line_ETTW2 + "[" + ds.Tables[6].Rows[i]["yl"].ToString() + "," + ds.Tables[6].Rows[i]["et2"].ToString() + "],";
                                Line_ETTW3 = Line_ETTW3 + "[" + ds.Tables[6].Rows[i]["yl"].ToString() + "," + ds.Tables[6].Rows[i]["et3"].ToString() + "],";
                            }
                            // With no checkup rows, the child's series becomes [[null,null]] after
                            // closing, so the chart gets a one-entry array rather than [].
                            if (ds.Tables[1].Rows.Count > 0)
                            {
                                //生长
                                for (int i = 0; i < ds.Tables[1].Rows.Count; i++)
                                {
                                    // An empty sc still adds an entry, [null,i] with i the row
                                    // index, so the array keeps one entry per checkup row.
                                    if (!JString.ObjectIsNullOrEmpty(ds.Tables[1].Rows[i]["sc"]))
                                    {
                                        Line_ETSG_ROW = Line_ETSG_ROW + "[" + ds.Tables[1].Rows[i]["yl"].ToString() + "," + ds.Tables[1].Rows[i]["sc"].ToString() + "],";
                                        // Only this nlsg loop updates yl. Rows with sc at yl 3, 6
                                        // and 12 leave yl at 12. The nltz, sgtz and nltw loops
                                        // below never touch it.
                                        if (Convert.ToInt32(ds.Tables[1].Rows[i]["yl"]) > yl)
                                        {
                                            yl = Convert.ToInt32(ds.Tables[1].Rows[i]["yl"]);
                                        }
                                    }
                                    else
                                    {
                                        Line_ETSG_ROW = Line_ETSG_ROW + "[null," + i + "],";
                                    }
                                }
                            }
                            else
                            {
                                Line_ETSG_ROW += "[null,null]";
                            }

                            if (ds.Tables[3].Rows.Count > 0)
                            {
                                //体重
                                for (int i = 0; i < ds.Tables[3].Rows.Count; i++)
                                {
                                    // Uses the same pattern for tz: a filled tz gives [yl,tz] and
                                    // an empty one gives [null,i].
                                    if (!JString.ObjectIsNullOrEmpty(ds.Tables[3].Rows[i]["tz"]))
                                    {
                                        Line_ETTZ_ROW = Line_ETTZ_ROW + "[" + ds.Tables[3].Rows[i]["yl"].ToString() + "," + ds.Tables[3].Rows[i]["tz"].ToString() + "],";
                                    }
                                    else
                                    {
                                        Line_ETTZ_ROW = Line_ETTZ_ROW + "[null," + i + "],";
                                    }
                                }
                            }
                            else
                            {
                                Line_ETTZ_ROW += "[null,null]";
                            }

                            if (ds.Tables[5].Rows.Count > 0)
                            {
                                //身高体重
                                for (int i = 0; i < ds.Tables[5].Rows.Count; i++)
                                {
                                    // These points pair the standard sg with the checkup's tz,
                                    // since the join matched sg to the checkup's sc.
                                    if (!JString.ObjectIsNullOrEmpty(ds.Tables[5].Rows[i]["tz"]))
                                    {
                                        Line_ETSGTZ = Line_ETSGTZ + "[" + ds.Tables[5].Rows[i]["sg"].ToString() + "," + ds.Tables[5].Rows[i]["tz"].ToString() + "],";
                                    }
                                    else
                                    {
                                        Line_ETSGTZ = Line_ETSGTZ + "[null," + i + "],";
                                    }
                                }
                            }
                            else
                            {
                                Line_ETSGTZ += "[null,null]";
                            }

                            if (ds.Tables[7].Rows.Count > 0)
                            {
                                //体温
                                for (int i = 0; i < ds.Tables[7].Rows.Count; i++)
                                {
                                    // tw values follow the same rule, [yl,tw] when filled and
                                    // [null,i] when empty.
                                    if (!JString.ObjectIsNullOrEmpty(ds.Tables[7].Rows[i]["tw"]))
                                    {
                                        Line_ETTW_ROW = Line_ETTW_ROW + "[" + ds.Tables[7].Rows[i]["yl"].ToString() + "," + ds.Tables[7].Rows[i]["tw"].ToString() + "],";
                                    }
                                    else
                                    {
                                        Line_ETTW_ROW = Line_ETTW_ROW + "[null," + i + "],";
                                    }
                                }
                            }
                            else
                            {
                                Line_ETTW_ROW += "[null,null]";
                            }

                            // Strips the trailing comma left by the loops and adds ']'. For
                            // example, '[[0,45],[1,50],' becomes '[[0,45],[1,50]]', and a standard
                            // series with no rows goes from '[' to '[]'.
                            Line_ETSG_ROW = Line_ETSG_ROW.TrimEnd(',') + "]";
                            Line_ETSG_3 = Line_ETSG_3.TrimEnd(',') + "]";
                            Line_ETSG_2 = Line_ETSG_2.TrimEnd(',') + "]";
                            Line_ETSG_pjz = Line_ETSG_pjz.TrimEnd(',') + "]";
                            Line_ETSG2 = Line_ETSG2.TrimEnd(',') + "]";
                            Line_ETSG3 = Line_ETSG3.TrimEnd(',') + "]";

                            Line_ETTZ_ROW = Line_ETTZ_ROW.TrimEnd(',') + "]";
                            Line_ETTZ_3 = Line_ETTZ_3.TrimEnd(',') + "]";
                            Line_ETTZ_2 = Line_ETTZ_2.TrimEnd(',') + "]";
                            Line_ETTZ_pjz = Line_ETTZ_pjz.TrimEnd(',') + "]";
                            Line_ETTZ2 = Line_ETTZ2.TrimEnd(',') + "]";
                            Line_ETTZ3 = Line_ETTZ3.TrimEnd(',') + "]";

                            Line_ETSGTZ = Line_ETSGTZ.TrimEnd(',') + "]";
                            Line_ETSGTZ_3 = Line_ETSGTZ_3.TrimEnd(',') + "]";
                            Line_ETSGTZ_2 = Line_ETSGTZ_2.TrimEnd(',') + "]";
                            Line_ETSGTZ_pjz = Line_ETSGTZ_pjz.TrimEnd(',') + "]";
                            Line_ETSGTZ2 = Line_ETSGTZ2.TrimEnd(',') + "]";
                            Line_ETSGTZ3 = Line_ETSGTZ3.TrimEnd(',') + "]";

                            Line_ETTW_ROW = Line_ETTW_ROW.TrimEnd(',') + "]";
                            Line_ETTW_3 = Line_ETTW_3.TrimEnd(',') + "]";
                            Line_ETTW_2 = Line_ETTW_2.TrimEnd(',') + "]";
                            Line_ETTW_pjz = Line_ETTW_pjz.TrimEnd(',') + "]";
                            Line_ETTW2 = Line_ETTW2.TrimEnd(',') + "]";
                            Line_ETTW3 = Line_ETTW3.TrimEnd(',') + "]";
                            // The template ends with a comma after yl, and the yl argument carries
                            // the closing brace, so the text appended to _json ends in '},'. The
                            // TrimEnd(',') in the return statement removes that comma.
                            _json.AppendFormat(@"{{""etxx"":{0},""line_etsg"":{1},""line_etsg_3"":{2},""line_etsg_2"":{3},""line_etsg_pjz"":{4},""line_etsg2"":{5},""line_etsg3"":{6},"
                                                + @"""line_ettz"":{7},""line_ettz_3"":{8},""line_ettz_2"":{9},""line_ettz_pjz"":{10},""line_ettz2"":{11},""line_ettz3"":{12},"
                                                + @"""line_etsgtz"":{13},""line_etsgtz_3"":{14},""line_etsgtz_2"":{15},""line_etsgtz_pjz"":{16},""line_etsgtz2"":{17},""line_etsgtz3"":{18},"
                                                + @"""line_ettw"":{19},""line_ettw_3"":{20},""line_ettw_2"":{21},""line_ettw_pjz"":{22},""line_ettw2"":{23},""line_ettw3"":{24},"
                                                + @"""yl"":{25},"
                                                , json.ToString().TrimEnd(',')
                                                , Line_ETSG_ROW
                                                , Line_ETSG_3
                                                , Line_ETSG_2
                                                , Line_ETSG_pjz
                                                , Line_ETSG2
                                                , Line_ETSG3
                                                , Line_ETTZ_ROW
                                                , Line_ETTZ_3
                                                , Line_ETTZ_2
                                                , Line_ETTZ_pjz
                                                , Line_ETTZ2
                                                , Line_ETTZ3
                                                , Line_ETSGTZ
                                                , Line_ETSGTZ_3
                                                , Line_ETSGTZ_2
                                                , Line_ETSGTZ_pjz
                                                , Line_ETSGTZ2
                                                , Line_ETSGTZ3
                                                , Line_ETTW_ROW
                                                , Line_ETTW_3
                                                , Line_ETTW_2
                                                , Line_ETTW_pjz
                                                , Line_ETTW2
                                                , Line_ETTW3
                                                , yl.ToString() + "}"
                                );
                            // Success is set only after the whole response text has been appended.
                            // This method sets no strCode on any failure path.
                            strCode = StatusCode._200;
                            ds.Dispose();
                        }
                        else
                        {
                            // The checkup exists, but its etid found no child record.
                            strMsg = "数据有误！";
                        }
                    }
                    else
                    {
                        strMsg = "无法获取体检数据！";
                    }
                }
                catch (Exception e)
                {
                    // The exception message passes through JString.ReplaceAll before it becomes
                    // strMsg.
                    strMsg = JString.ReplaceAll(e.Message.ToString());
                }
            }
            // Trailing commas are trimmed from _json before it becomes the data value.
            return JString.CallBackCode(strCode, strMsg, "data", _json.ToString().TrimEnd(','));
        }
        /// <summary>
        /// 读取标准值
        /// </summary>
        /// <returns></returns>
        public string readBzz()
        {
            try
            {
                // etid selects the child record, whose xb picks the standard rows. tjid selects
                // the checkup, whose yl and sc pick the rows within those tables.
                string etid = requst["etid"];
                string tjid = requst["tjid"];
                JObject jsonObject = new JObject();
                DataModels.ChildRecord model_xse = BusinessLogic.ChildInfoBusiness.GetModel(currentOperator.yhid, etid);

                

                StringBuilder s_select = new StringBuilder();
                
                if (model_xse != null)
                {
                    DataModels.HealthCheckup model_jkjc = BusinessLogic.ChildCheckBusiness.GetModel(currentOperator.yhid, tjid);
                    // A missing checkup sets no message, so the method still reports success, with
                    // an empty object.
                    if (model_jkjc != null)
                    {
                        // The checkup's own yl, sc, tz and tjid are returned alongside the
                        // standard values added below.
                        jsonObject.Add("yl", model_jkjc.yl);
                        jsonObject.Add("sc", model_jkjc.sc);
                        jsonObject.Add("tz", model_jkjc.tz);
                        jsonObject.Add("tjid", model_jkjc.tjid);
                        string dl = "WHO2006";
                        
                        //生长
                        s_select.Append("select et_2,et_1,pjz,et1,et2 from " + DbHelper._ET + ".dbo.bz_et_nlsg where yl='" + model_jkjc.yl.ToString() + "' and xb='" + EscapeSql(model_xse.xb) + "' and dl='" + dl + "';");
                        // nlsg and nltz rows are matched on exact yl. The next statement instead
                        // matches sg to the checkup's sc and keeps only one row with top 1.
                        s_select.Append("select et_2,et_1,pjz,et1,et2 from " + DbHelper._ET + ".dbo.bz_et_nltz where yl='" + model_jkjc.yl.ToString() + "' and xb='" + EscapeSql(model_xse.xb) + "' and dl='" + dl + "';");
                        s_select.Append("select top 1 et_2,et_1,pjz,et1,et2 from " + DbHelper._ET + ".dbo.bz_et_sgtz where sg='" + model_jkjc.sc.ToString() + "' and xb='" + EscapeSql(model_xse.xb) + "' and dl='" + dl + "';");

                        // The table indexes follow the three statements: 0 nlsg, 1 nltz, 2 sgtz. A
                        // table adds fields only if it has a row, and only its first row is read.
                        DataSet ds = DbHelper.Query(s_select.ToString());
                        ds.Dispose();
                        if (ds.Tables[0].Rows.Count > 0)
                        {
                            // Each value is rounded to two places with decimal.Round, which
                            // defaults to banker's rounding, and then sent as a string. For
                            // example, 12.345 gives 12.34 and 12.355 gives 12.36. The five keys
                            // take et_2, et_1, pjz, et1 and et2 in that order, and a DBNull value
                            // throws into the catch block.
                            jsonObject.Add("txt_sg_fesd", (decimal.Round(Convert.ToDecimal(ds.Tables[0].Rows[0]["et_2"]), 2))+"");
                            jsonObject.Add("txt_sg_fysd", (decimal.Round(Convert.ToDecimal(ds.Tables[0].Rows[0]["et_1"]), 2))+"");
                            jsonObject.Add("txt_sg_pjz", (decimal.Round(Convert.ToDecimal(ds.Tables[0].Rows[0]["pjz"]), 2))+"");
                            jsonObject.Add("txt_sg_jysd", (decimal.Round(Convert.ToDecimal(ds.Tables[0].Rows[0]["et1"]), 2))+"");
                            jsonObject.Add("txt_sg_jesd", (decimal.Round(Convert.ToDecimal(ds.Tables[0].Rows[0]["et2"]), 2))+"");
                        }
                        if (ds.Tables[1].Rows.Count > 0)
                        {
                            jsonObject.Add("txt_tz_fesd", (decimal.Round(Convert.ToDecimal(ds.Tables[1].Rows[0]["et_2"]), 2))+"");
                            jsonObject.Add("txt_tz_fysd", (decimal.Round(Convert.ToDecimal(ds.Tables[1].Rows[0]["et_1"]), 2))+"");
                            jsonObject.Add("txt_tz_pjz", (decimal.Round(Convert.ToDecimal(ds.Tables[1].Rows[0]["pjz"]), 2))+"");
                            jsonObject.Add("txt_tz_jysd", (decimal.Round(Convert.ToDecimal(ds.Tables[1].Rows[0]["et1"]), 2))+"");
                            jsonObject.Add("txt_tz_jesd", (decimal.Round(Convert.ToDecimal(ds.Tables[1].Rows[0]["et2"]), 2))+"");
                        }
                        if (ds.Tables[2].Rows.Count > 0)
                        {
                            jsonObject.Add("txt_sgtz_fesd", (decimal.Round(Convert.ToDecimal(ds.Tables[2].Rows[0]["et_2"]), 2))+"");
                            jsonObject.Add("txt_sgtz_fysd", (decimal.Round(Convert.ToDecimal(ds.Tables[2].Rows[0]["et_1"]), 2))+"");
                            jsonObject.Add("txt_sgtz_pjz", (decimal.Round(Convert.ToDecimal(ds.Tables[2].Rows[0]["pjz"]), 2))+"");
                            jsonObject.Add("txt_sgtz_jysd", (decimal.Round(Convert.ToDecimal(ds.Tables[2].Rows[0]["et1"]), 2))+"");
                            jsonObject.Add("txt_sgtz_jesd", (decimal.Round(Convert.ToDecimal(ds.Tables[2].Rows[0]["et2"]), 2))+"");
                        }
                        
                    }
                }
                else
                {
                    // Setting strMsg here is what blocks the success branch below.
                    strMsg = "没有找到对应的儿童";
                }

                // Within this method, strMsg is written before this point only by the
                // child-not-found branch. Every other path, including a missing checkup, reaches
                // this block.
                if (string.IsNullOrEmpty(strMsg))
                {
                    strCode = StatusCode._200;
                    strMsg = "数据读取成功";
                    _json.Append(JsonHelper.SerializeObject(jsonObject));
                }
            }
            catch (Exception e)
            {
                // The exception message passes through JString.ReplaceAll, and strCode is not
                // changed here.
                strMsg = JString.ReplaceAll(e.Message.ToString());
            }
            return JString.CallBackCode(strCode, strMsg, "data", _json.ToString().TrimEnd(','));
        }
        /// <summary>
        /// 体检报告打印
        /// </summary>
        /// <returns></returns>
        public string tjbgdPrint()
        {
            try
            {
                JObject jsonObject = new JObject();
                // AppCheckOperator decides whether the current operator may print sj_etbj_jkjc
                // records and writes strCode and strMsg by ref. When it returns false, nothing is
                // added to _json, and those values are returned as they are.
                if (bLoginCzy.AppCheckOperator(currentOperator, "sj_etbj_jkjc", "print"
                    , ref strCode, ref strMsg))
                {

                    // jkjcs is used only for its count, which is reported as tjcs. The checkup
                    // selected by tjid supplies the detail fields.
                    List<DataModels.HealthCheckup> jkjcs = BusinessLogic.ChildCheckBusiness.GetModelFilter(currentOperator.yhid, " and etid='" + EscapeSql(requst["etid"]) + "'");//体检数据
                    DataModels.HealthCheckup jkjc = BusinessLogic.ChildCheckBusiness.GetModel(currentOperator.yhid, requst["tjid"]);//体检数据
                    DataModels.ChildRecord xse = BusinessLogic.ChildInfoBusiness.GetModel(currentOperator.yhid, requst["etid"]);//学生数据
                    DataModels.ChildBasicInfo jbzl = BusinessLogic.ChildBasicBusiness.GetModel(currentOperator.yhid, requst["etid"]);//学生数据
                    //基本资料
                    List<DataModels.ChildRecord> xses = BusinessLogic.ChildInfoBusiness.GetModelFilter(currentOperator.yhid, " and etid='" + EscapeSql(requst["etid"]) + "'");
                    // The first entry of the filtered child list supplies xm, xb and csrq. xse,
                    // fetched by GetModel for the same etid, supplies xb and csrq for the standard
                    // lookups further down.
                    if (xses.Count > 0)
                    {
                        jsonObject.Add("xm", xses[0].xm);
                        jsonObject.Add("xb", xses[0].xb);
                        jsonObject.Add("csrq", xses[0].csrq);
                        jsonObject.Add("tjcs", jkjcs.Count);
                        if (jkjc != null)
                        {
                            jsonObject.Add("tjrq", jkjc.rq);
                            jsonObject.Add("sznl", jkjc.sznl);
                            jsonObject.Add("yyrq", jkjc.yyrq);
                            jsonObject.Add("yyys", jkjc.yyys);
                            // Sends the measurement text with the tz_lcpj6 or sc_lcpj6 text
                            // appended directly after it. For example, tz 12.5 with tz_lcpj6 "X"
                            // gives "12.5X".
                            jsonObject.Add("tz", jkjc.tz.ToString() + jkjc.tz_lcpj6);
                            jsonObject.Add("sc", jkjc.sc.ToString() + jkjc.sc_lcpj6);
                            jsonObject.Add("sgtz", jkjc.sgtz_lcpj6);
                            jsonObject.Add("xss", jkjc.xss);
                            jsonObject.Add("xss_pj", jkjc.xss_pj);
                            jsonObject.Add("tw", jkjc.tw);
                            jsonObject.Add("ys", jkjc.ys);
                            jsonObject.Add("jcjg", jkjc.jcjg);
                            jsonObject.Add("ysyj", jkjc.ysyj);
                            jsonObject.Add("jcdwmc", jkjc.jcdwmc);
                            // dwlxdh is always sent as an empty string.
                            jsonObject.Add("dwlxdh", "");
                            jsonObject.Add("jcys", jkjc.jcys);
                            jsonObject.Add("bjzt", jkjc.bjzt);
                            jsonObject.Add("yszd", jkjc.yszd);
                        }
                        //微元素数据
                        DataModels.ExamStatus model_wyzt = BusinessLogic.bSjetbjtjwyzt.GetModel(currentOperator.yhid, requst["tjid"]);
                        // The status record is looked up by the same tjid, and its eleven fields
                        // are added only when a record exists.
                        if(model_wyzt!=null)
                        { 
                            jsonObject.Add("mr", model_wyzt.mr);
                            jsonObject.Add("nn", model_wyzt.nn);
                            jsonObject.Add("dan", model_wyzt.dan);
                            jsonObject.Add("cai", model_wyzt.cai);
                            jsonObject.Add("tshhw", model_wyzt.tshhw);
                            jsonObject.Add("dzp", model_wyzt.dzp);
                            jsonObject.Add("rou", model_wyzt.rou);
                            jsonObject.Add("gan", model_wyzt.gan);
                            jsonObject.Add("ygy", model_wyzt.ygy);
                            jsonObject.Add("sg", model_wyzt.sg);
                            jsonObject.Add("qtsm", model_wyzt.qtsm);
                        }


                        string dl = "WHO2006";
                        // The four helper results are spliced unquoted into an object with keys
                        // sg, tz, sgtz and tw, so each must be valid JSON text for JArray.Parse
                        // below. sgtz is looked up by the checkup's sc rather than by birth and
                        // checkup dates.
                        string json_Temporary = string.Format(@"{{""sg"":{0},""tz"":{1},""sgtz"":{2},""tw"":{3}}}"
                            , GetScBz(dl, xse.xb, xse.csrq, jkjc.rq)
                            , GetTzBz(dl, xse.xb, xse.csrq, jkjc.rq)
                            , GetSgtzBz(dl, xse.xb, jkjc.sc)
                            , GetTwBz(dl, xse.xb, xse.csrq, jkjc.rq)
                            );

                        // The object is wrapped in brackets and parsed, so bzz is a one-element
                        // array. TrimEnd(',') changes nothing here because the text ends in '}'.
                        jsonObject.Add("bzz", JArray.Parse("[" + json_Temporary.ToString().TrimEnd(',') + "]"));

                        string szfy = string.Empty;
                        string zltlpy = string.Empty;
                        string hlwy = string.Empty;
                        string zltlfy = string.Empty;
                        string ylyd = string.Empty;
                        // Selects every bz_et_bjzs row whose qsyl to zzyl range contains the
                        // checkup's yl. When ranges overlap, several rows match, and the loop
                        // below joins them.
                        DataSet ds_zs = DbHelper.Query("select szfy,zltlpy,hlwy,zltlfy,ylyd from " + DbHelper._ET + ".dbo.bz_et_bjzs where qsyl<=" + jkjc.yl.ToString() + " and zzyl>=" + jkjc.yl.ToString() + "");
                        
                        ds_zs.Dispose();
                        // Each column's text from every matching row is appended with a CRLF after
                        // it, in row order.
                        for (int i = 0; i < ds_zs.Tables[0].Rows.Count; i++)
                        {
                            szfy = szfy + ds_zs.Tables[0].Rows[i]["szfy"].ToString() + "\r\n";
                            zltlpy = zltlpy + ds_zs.Tables[0].Rows[i]["zltlpy"].ToString() + "\r\n";
                            hlwy = hlwy + ds_zs.Tables[0].Rows[i]["hlwy"].ToString() + "\r\n";
                            zltlfy = zltlfy + ds_zs.Tables[0].Rows[i]["zltlfy"].ToString() + "\r\n";
                            ylyd = ylyd + ds_zs.Tables[0].Rows[i]["ylyd"].ToString() + "\r\n";
                        }
                        // Spaces and one fixed dash run are stripped from each part, but hlwy has
                        // only its spaces removed. The five parts are then joined in szfy, zltlpy,
                        // hlwy, zltlfy, ylyd order and passed through JString.ReplaceAll.
                        string zszd = JString.ReplaceAll(szfy.Replace(" ", "").Replace("—————————————————————————————————————", "")
                            + zltlpy.Replace(" ", "").Replace("—————————————————————————————————————", "")
                            + hlwy.Replace(" ", "")
                            + zltlfy.Replace(" ", "").Replace("—————————————————————————————————————", "")
                            + ylyd.Replace(" ", "").Replace("—————————————————————————————————————", ""));
                        // Each '|' in the joined text becomes a <br/> line break.
                        jsonObject.Add("bjzd", zszd.Replace("|", "<br/>"));
                        

                    }
                    // The status depends only on the basic-info lookups. Success needs both jbzl
                    // and a filtered basic-info row, and the other branches set a message but
                    // leave strCode as the permission check left it.
                    if (jbzl != null)
                    {
                        List<DataModels.ChildBasicInfo> jbzls = BusinessLogic.ChildBasicBusiness.GetModelFilter(currentOperator.yhid, " and etid='" + EscapeSql(jbzl.etid) + "'");
                        if (jbzls.Count > 0)
                        {
                            jsonObject.Add("bjzh", jbzls[0].bjzh);
                            strCode = StatusCode._200;
                            strMsg = "数据读取成功";
                        }
                        else
                        {
                            strMsg = "没有找到对应的儿童基本资料数据";
                        }
                    }
                    else
                    {
                        strMsg = "没有找到对应的数据";
                    }

                    // The object is appended whether or not the lookups succeeded, so a partial
                    // report still comes back under data.
                    _json.Append(JsonHelper.SerializeObject(jsonObject));
                }
            }
            catch (Exception e)
            {
                strMsg = JString.ReplaceAll(e.Message.ToString());
            }
            return JString.CallBackCode(strCode, strMsg, "data", _json.ToString());
        }
        /// <summary>
        /// 体检清单打印
        /// </summary>
        /// <returns></returns>
        public string tjqdPrint()
        {
            try
            {
                JObject jsonObject = new JObject();
                // This uses the same print permission check as tjbgdPrint. On refusal, only the
                // strCode and strMsg written by the check are returned.
                if (bLoginCzy.AppCheckOperator(currentOperator, "sj_etbj_jkjc", "print"
                    , ref strCode, ref strMsg))
                {
                    #region 基本信息
                    //基本资料
                    DataModels.ChildBasicInfo jbzl = BusinessLogic.ChildBasicBusiness.GetModel(currentOperator.yhid, requst["etid"]);
                    DataModels.ChildRecord xse = BusinessLogic.ChildInfoBusiness.GetModel(currentOperator.yhid, requst["etid"]);//学生数据
                    // A missing child leaves xm, xb and csrq out of the object rather than failing
                    // the request.
                    if (xse != null)
                    {
                        jsonObject.Add("xm", xse.xm);
                        jsonObject.Add("xb", xse.xb);
                        jsonObject.Add("csrq", xse.csrq);
                    }
                    List<DataModels.ChildBasicInfo> jbzls = new List<DataModels.ChildBasicInfo>();
                    //体检档案
                    if (jbzl != null)
                    {
                        // bjzh is taken from the first basic-info row whose etid matches the one
                        // GetModel returned.
                        jbzls = BusinessLogic.ChildBasicBusiness.GetModelFilter(currentOperator.yhid, " and etid='" + EscapeSql(jbzl.etid) + "'");
                        if (jbzls.Count > 0)
                        {
                            jsonObject.Add("bjzh", jbzls[0].bjzh);
                        }
                    }
                    #endregion
                    //体检列表
                    List<DataModels.HealthCheckup> jkjcs = BusinessLogic.ChildCheckBusiness.GetModelFilter(currentOperator.yhid, " and etid='" + EscapeSql(requst["etid"]) + "'");//体检数据
                    if (jkjcs.Count > 0)
                    {
                        // jcdwmc and jcys come from the first checkup the filter returns.
                        jsonObject.Add("jcdwmc", jkjcs[0].jcdwmc);
                        jsonObject.Add("jcys", jkjcs[0].jcys);
                    }
                        
                    // convert(varchar,rq,23) turns rq into yyyy-mm-dd text. sc_lcpj1 and tz_lcpj1
                    // come out renamed sc_pj and tz_pj, and only zt=0 rows are listed.
                    DataSet ds = DbHelper.Query("select tjid,etid, convert(varchar,rq,23) as rq," +
                            "sznl,sc,tz,sc_lcpj1 as sc_pj,tz_lcpj1 as tz_pj,tw,tw_pj,xss,xss_pj,jcys " +
                            "from "+ DbHelper._ET + ".dbo.sj_etbj_jkjc where zt=0 and etid='" + EscapeSql(requst["etid"]) + "'");
                    // The list is added only when GetModelFilter found checkups, although the
                    // query runs either way.
                    if (jkjcs.Count > 0)
                        jsonObject.Add("List", JString.DataTableToJson(ds.Tables[0]));
                    // Once the permission check passes, this method reports success even when the
                    // child or its checkups are missing.
                    strCode = StatusCode._200;
                    strMsg = "数据读取成功";
                    _json.Append(JsonHelper.SerializeObject(jsonObject));
                }
            }
            catch (Exception e)
            {
                strMsg = JString.ReplaceAll(e.Message.ToString());
            }
            return JString.CallBackCode(strCode, strMsg, "data", _json.ToString());
        }
    }
}
