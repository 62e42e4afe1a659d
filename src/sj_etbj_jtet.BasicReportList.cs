/*
 * Returns the rows of the sj_jtet_bb_jbqdnbb table in the DbHelper._ET database as a JSON callback
 * string, filtered by request parameters. GetBasicListJson reads the query values from requst and
 * checks the operator's browse permission. It then builds an "and" clause for each supplied
 * filter, runs the query through DbHelper.QueryArr and stores the resulting array under
 * "jbqdList". The status code and message live in the shared strCode and strMsg fields, which
 * JString.CallBackCode wraps together with the data.
 */
using DataModels;
using System;
using System.Web;
using System.Data;
using BusinessLogic;
using System.Text;
using JDBGeneral;
using JGeneral;
using Newtonsoft.Json.Linq;
using System.Data.SqlTypes;

namespace AppEtbj
{
    public partial class sj_etbj_jtet
    {
        public string GetBasicListJson()
        {
            var b = new JObject();
            try
            {
                string ret = string.Empty;
                string strSql = string.Empty;
                string strXzdm = string.Empty;
                string strJzzt = requst["bbnf"];
                string strSzq = requst["xian"];
                string strCun = requst["xiang"];
                string yeyid = requst["yeyid"];
                string zx_xxid = requst["zx_xxid"];
                string hklb = requst["hklb"];
                string sd = requst["sd"];
                string nl = requst["nl"];
                string sjly = requst["sjly"];
                StringBuilder sbSql = new StringBuilder();
                // AppCheckOperator can set strCode and strMsg through ref; when it returns false
                // no query runs and b stays an empty object.
                if (bLoginCzy.AppCheckOperator(currentOperator, "sj_jtet_bb_jbqdnbb", "browse", ref strCode, ref strMsg))
                {
                    strMsg = string.Empty;
                    DataSet ds = new DataSet();
                    string filter = string.Empty, filter2 = string.Empty;
                    string sqlwhere = string.Empty;
                    // Each filter is added only when its parameter is non-empty, and each starts
                    // with "and" so it can follow the fixed "where 1=1".
                    if (!string.IsNullOrEmpty(strJzzt))
                    {
                        sqlwhere += "   and nf='" + EscapeSql(strJzzt) + "' ";
                    }
                    if (!string.IsNullOrEmpty(sjly))
                    {
                        sqlwhere += "   and tjlb='" + EscapeSql(sjly) + "' ";
                    }


                    if (!string.IsNullOrEmpty(requst["bblx"]))
                    {
                        // The region filters turn a region name into an id and match by prefix; if
                        // GetDqid returned "4301", the clause would match yey_gsd_dqid values such
                        // as "4301" and "430101". An empty id adds no clause.
                        if (requst["bblx"] == "按县统计")
                        {
                            //根据名称获取地区id
                            string dqid = RegionBusiness.GetDqid(requst["xian"]);
                            if (!string.IsNullOrEmpty(dqid))
                                sqlwhere += "   and yey_gsd_dqid like '" + EscapeSql(dqid) + "%' ";

                        }
                        if (requst["bblx"] == "按乡镇统计")
                        {
                            string dqid = RegionBusiness.GetDqid(requst["xiang"]);
                            if (!string.IsNullOrEmpty(dqid))
                                sqlwhere += "   and yey_gsd_dqid like '" + EscapeSql(dqid) + "%' ";

                        }
                        if (requst["bblx"] == "按中心学校统计")//学校
                        {
                        }
                        if (requst["bblx"] == "按幼儿园统计")//幼儿园
                        {
                            if (!string.IsNullOrEmpty(yeyid))
                            {
                                // yeyid is also matched as a prefix, so it applies only when bblx
                                // is "按幼儿园统计".
                                sqlwhere += "   and yeyid like '" + EscapeSql(yeyid) + "%' ";
                            }
                        }
                    }
                    if (!string.IsNullOrEmpty(hklb))
                    {
                        sqlwhere += "   and hklb = '" + EscapeSql(hklb) + "' ";
                    }
                    if (!string.IsNullOrEmpty(nl))
                    {
                        // The three nl labels map to nld codes 6, 7 and 0; any other label adds no
                        // age clause.
                        if (nl == "7岁以下儿童")
                        {
                            sqlwhere += " and nld=6 ";
                        }
                        else if (nl == "7岁及以上儿童")
                        {
                            sqlwhere += " and nld=7 ";
                        }else if(nl== "不限")
                        {
                            sqlwhere += " and nld=0 ";
                        }
                    }


                    // Only the presence of sd counts: any non-empty value adds sd=1.
                    if (!string.IsNullOrEmpty(requst["sd"]))
                    {
                        sqlwhere += "   and sd=1 ";
                    }

                    sbSql.Append(" select * from    " + DbHelper._ET + ".dbo.sj_jtet_bb_jbqdnbb    ");
                    sbSql.Append(" where 1=1 " + sqlwhere + "   ");




                    JArray _array = DbHelper.QueryArr(sbSql.ToString());
                    b.Add("jbqdList", _array);

                    strCode = StatusCode._200;
                    strMsg = "数据获取成功";
                }

            }
            catch (Exception ex)
            {
                // On an exception strMsg gets the processed message, while strCode keeps its
                // earlier value.
                strMsg = JString.ReplaceAll(ex.Message);
            }

            // b is serialized as it stands, so it is "{}" when the permission check fails or an
            // exception is thrown before the list is added.
            return JString.CallBackCode(strCode, strMsg, "data", b.ToString());
        }

    }
}
