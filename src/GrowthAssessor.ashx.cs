/*
 * Grades a child's measurement against a stored growth-standard row. The constructor uses the
 * operator object it is given, or else loads one from the request's czyid and czy_ksid values.
 * GetGrowthLevel filters standard rows by that operator's yhid and by indicator, source, sex and
 * x-axis value, then puts the measurement into one of six bands.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.Web;
using BusinessLogic;
using JGeneral;
using JDBGeneral;
using Newtonsoft.Json.Linq;

namespace AppEtbj
{
    public class GrowthAssessor
    {
        private DataModels.loginCzy Czy;
        private HttpRequest requst;
        private string strCode = string.Empty;
        private string strMsg = string.Empty;
        private StringBuilder _json = new StringBuilder();

        public GrowthAssessor(HttpRequest res, object _Czy)
        {
            this.requst = res;
            this.strCode = StatusCode._400;
            this.strMsg = string.Empty;
            
            if (_Czy != null)
            {
                this.Czy = (DataModels.loginCzy)_Czy;
            }
            else
            {
                this.Czy = bLoginCzy.LoadCzy(requst["czyid"], requst["czy_ksid"]);
            }
        }
        
        /// <summary>
        /// 标准评价
        /// </summary>
        public string GetGrowthLevel(string zblx, string dl, string xb, decimal xaxis, decimal value)
        {
            string strRet = string.Empty;
            string _dl = string.IsNullOrEmpty(dl) ? "WHO2006" : dl;
            // dl falls back to WHO2006 when it is null or empty, and each text filter has its
            // single quotes doubled by EscapeSql before it is joined into the clause.
            List<DataModels.GrowthStandard> listModel = bDmxtgletbjbzpj.GetModelFilter(Czy.yhid," and zblx='"+EscapeSql(zblx)+"' and dl='"+EscapeSql(_dl)+"' and xb='"+EscapeSql(xb)+"' and xaxis='"+xaxis.ToString()+"' order by xaxis asc");
            if (listModel.Count > 0)
            {
                DataModels.GrowthStandard model = listModel[0];
                // Each band includes its lower bound and excludes its upper one: with d_y_2=10,
                // d_y_1=11, average=12, u_y_1=13 and u_y_2=14, a value of 12.5 fails the first
                // three tests and returns 中+, while exactly 14 returns 上.
                if ( value < model.d_y_2)
                {
                    strRet =  "下";
                }
                else if (value >= model.d_y_2 && value < model.d_y_1)
                {
                    strRet= "中下";
                }
                else if (value >= model.d_y_1 && value < model.average)
                {
                    strRet =  "中-";
                }
                else if (value >= model.average && value < model.u_y_1)
                {
                    strRet =  "中+";
                }
                else if (value >= model.u_y_1 && value < model.u_y_2)
                {
                    strRet =  "中上";
                }
                else if (value >= model.u_y_2)
                {
                    strRet =  "上";
                }
                else
                {
                    strRet =  "";
                }
            }
            else
            {
                // When no standard row matches, the grade is an empty string rather than an error.
                strRet = "";
            }
            return strRet;
        }

        private static string EscapeSql(string text)
        {
            // Doubling each single quote keeps the text inside its quoted literal; null passes
            // through as null.
            return text == null ? null : text.Replace("'", "''");
        }
    }
}
