/*
 * Creates the default classes for a kindergarten and provides two small helpers. yeyBjbuild loads
 * the kindergarten named by the request's yeyid for the current operator. It stops if none is
 * found or if active classes already exist for this year; otherwise it queues inserts for three
 * first classes and runs them in one transaction. It uses the request, operator, code, message and
 * JSON buffer kept by the rest of the partial class, and treats an empty strMsg as the sign that
 * no check has failed.
 */
using System;
using System.Collections;
using System.Web;
using System.Web.SessionState;
using JGeneral;
using JDBGeneral;
using BusinessLogic;
using System.Collections.Generic;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System.Text.RegularExpressions;

namespace AppEtbj
{
    /// <summary>
    ///sj_etbj_jtet 的摘要说明
    /// </summary>
    public partial class sj_etbj_jtet
    {
        public string yeyBjbuild()
        {
            try
            {
                string yeyid = requst["yeyid"];
                ArrayList arrSql = new ArrayList();
                DataModels.sj_jtet_yey yey = bSjjtetyey.GetModel(currentOperator.yhid, yeyid);
                DataModels.sj_jtet_bj bj = new DataModels.sj_jtet_bj();
                if (yey != null)
                {
                    // Only rows with zt=0 and nf equal to the current calendar year count, so
                    // classes from an earlier year or with another zt do not block initialization.
                    List<DataModels.sj_jtet_bj> lbj = bSjjtetbj.GetModelFilter(currentOperator.yhid, " and zt=0 and yeyid='" + yey.yeyid + "' and nf='" + DateTime.Now.Year.ToString() + "'");
                    if (lbj.Count > 0)
                    {
                        strMsg = "当前年份已经存在班级信息，不能初始化默认班级！";
                    }
                    else
                    {
                        bj = new DataModels.sj_jtet_bj();
                        bj.bjid = JDBGeneral.JImportData.GetTableid(this.currentOperator.dwid);
                        bj.yhid = currentOperator.yhid;
                        bj.yeyid = yey.yeyid;
                        bj.nf = DateTime.Now.Year.ToString();
                        // The month sets the term: September (9) gives 秋季 and 下学期, and March (3)
                        // gives 春季 and 上学期. The two conditions are complementary, so exactly one
                        // of them applies.
                        if (DateTime.Now.Month >= 7)
                        {
                            bj.jj = "秋季";
                            bj.xq = "下学期";
                        }
                        if (DateTime.Now.Month < 7)
                        {
                            bj.jj = "春季";
                            bj.xq = "上学期";
                        }
                        bj.lb = "小班";
                        bj.bm = "0101";
                        bj.mc = "小一班";
                        bj.bh = "1班";
                        bj.kbsj = DateTime.Now;
                        bj.cjrq = DateTime.Now;
                        bj.cjczyxm = currentOperator.xm;
                        bj.dwid = currentOperator.dwid;
                        bj.zt = 0;
                        // Statements are only collected here, and nothing is written until all
                        // three classes are built.
                        arrSql.Add(bSjjtetbj.AddSql(bj));

                        // A new object is built for each class, and the three blocks differ only
                        // in lb, bm and mc.
                        bj = new DataModels.sj_jtet_bj();
                        bj.bjid = JDBGeneral.JImportData.GetTableid(this.currentOperator.dwid);
                        bj.yhid = currentOperator.yhid;
                        bj.yeyid = yey.yeyid;
                        bj.nf = DateTime.Now.Year.ToString();
                        if (DateTime.Now.Month >= 7)
                        {
                            bj.jj = "秋季";
                            bj.xq = "下学期";
                        }
                        if (DateTime.Now.Month < 7)
                        {
                            bj.jj = "春季";
                            bj.xq = "上学期";
                        }
                        bj.lb = "中班";
                        bj.bm = "0201";
                        bj.mc = "中一班";
                        bj.bh = "1班";
                        bj.kbsj = DateTime.Now;
                        bj.cjrq = DateTime.Now;
                        bj.cjczyxm = currentOperator.xm;
                        bj.zt = 0;
                        bj.dwid = currentOperator.dwid;
                        arrSql.Add(bSjjtetbj.AddSql(bj));

                        bj = new DataModels.sj_jtet_bj();
                        bj.bjid = JDBGeneral.JImportData.GetTableid(this.currentOperator.dwid);
                        bj.yhid = currentOperator.yhid;
                        bj.yeyid = yey.yeyid;
                        bj.nf = DateTime.Now.Year.ToString();
                        if (DateTime.Now.Month >= 7)
                        {
                            bj.jj = "秋季";
                            bj.xq = "下学期";
                        }
                        if (DateTime.Now.Month < 7)
                        {
                            bj.jj = "春季";
                            bj.xq = "上学期";
                        }
                        bj.lb = "大班";
                        bj.bm = "0301";
                        bj.mc = "大一班";
                        bj.bh = "1班";
                        bj.kbsj = DateTime.Now;
                        bj.cjrq = DateTime.Now;
                        bj.cjczyxm = currentOperator.xm;
                        bj.dwid = currentOperator.dwid;
                        bj.zt = 0;
                        arrSql.Add(bSjjtetbj.AddSql(bj));
                    }
                }
                else
                {
                    strMsg = "请先选中一个幼儿园！";
                }

                // This runs only when no message was set, so a missing kindergarten or existing
                // classes skip the transaction and leave strCode at its earlier value.
                if (string.IsNullOrEmpty(strMsg))
                {
                    JDBGeneral.DbHelper.ExecuteSqlTran(arrSql);
                    strCode = JGeneral.StatusCode._200;
                    strMsg = "数据提交成功!";
                }
            }
            catch (Exception e)
            {
                // Failures, including those from the transaction, report the exception message
                // after JString.ReplaceAll, and strCode is left unchanged.
                strMsg = JGeneral.JString.ReplaceAll(e.Message.ToString());
            }
            // _json is not filled here, so the data part carries whatever the buffer already
            // holds, minus any trailing comma.
            return JGeneral.JString.CallBackCode(strCode, strMsg, "data", _json.ToString().TrimEnd(','));
        }

        private bool IsNumberic(string value)
        {
            // The pattern takes an optional sign, digits, an optional dot and more digits, so the
            // empty string, a lone sign or a lone dot also match. A null value makes Regex.IsMatch
            // throw.
            return Regex.IsMatch(value, @"^[+-]?\d*[.]?\d*$");
        }

        public static Dictionary<string, object> DataRowFromJSON(string jsonText)
        {
            // The text must be a JSON object, and nested objects and arrays come back as JObject
            // and JArray values, not as further dictionaries.
            Dictionary<string, object> dictObj = JsonConvert.DeserializeObject<Dictionary<string, object>>(jsonText);
            return dictObj;
        }
    }
}
