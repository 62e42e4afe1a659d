/*
 * Serves the child health-checkup grid and the checkup print view, and validates a checkup before
 * it is added or edited. LoadCheckGrid checks browse permission, then turns request fields into
 * paging, sort and SQL filter fragments. It passes them to JImportData.JGetDataSet over a join of
 * checkup, child, basic-info, tzda and wyzt tables. qxtPrints checks print permission and builds a
 * JSON object with child details and four chart series. Each series pairs reference rows for the
 * child's xb with that child's own checkup values. Both public methods fill the shared _json,
 * strCode and strMsg fields and return them through JString.CallBackCode, so strCode stays
 * whatever AppCheckOperator set unless a step succeeds.
 */
using System;
using System.Text;
using System.Text.RegularExpressions;
using JGeneral;
using JDBGeneral;
using Newtonsoft.Json;
using DataModels;
using System.Web;
using BusinessLogic;
using System.Data;
using System.Collections.Generic;
using Newtonsoft.Json.Linq;

namespace AppEtbj
{
    /// <summary>
    /// 健康检查
    /// </summary>
    public partial class ChildHealthHandler
    {
        /// <summary>
        /// 健康检查
        /// </summary>
        /// <returns></returns>
        public string LoadCheckGrid()
        {
            // Any exception, including a bad page, rows or date value, ends in the catch block,
            // which puts the message into strMsg and still returns the callback.
            try
            {
                // If the operator lacks browse rights on sj_etbj_jkjc, nothing is queried, and the
                // reply carries the code and message that AppCheckOperator wrote into strCode and
                // strMsg.
                if (bLoginCzy.AppCheckOperator(currentOperator, "sj_etbj_jkjc", "browse"
                      , ref strCode, ref strMsg))
                {
                    string dx = string.Empty;
                    string strWhereTable = string.Empty;
                    // Default sort is by check date, newest first; it is used whenever no valid
                    // sort is supplied.
                    string fd = "desc";
                    string fc = "jkjc.rq";
                    if (!string.IsNullOrEmpty(requst["page"]))
                    {
                        _pageCurrent = Convert.ToInt32(requst["page"]);
                    }
                    // The sort parameters are read only inside this block, so a sortOrder sent
                    // without rows is ignored and the default sort applies.
                    if (!string.IsNullOrEmpty(requst["rows"]))
                    {
                        _pageSize = Convert.ToInt32(requst["rows"]);
                        // Zero or negative page sizes fall back to 50 rows; when rows is absent,
                        // _pageSize keeps its existing value.
                        if (_pageSize < 1)
                        {
                            _pageSize = 50;
                        }
                        if (!string.IsNullOrEmpty(requst["sortOrder"]))
                        {
                            fd = requst["sortOrder"];
                            fc = requst["sortName"];
                            // The direction must be exactly asc or desc in any case, and the
                            // column may hold only letters, digits, underscores and dots. If
                            // either test fails, both values reset together, so a valid direction
                            // is never paired with a rejected column.
                            if (!Regex.IsMatch(fd ?? "", "^(?i)(asc|desc)$") || !Regex.IsMatch(fc ?? "", @"^[A-Za-z0-9_\.]+$"))
                            {
                                fd = "desc";
                                fc = "jkjc.rq";
                            }
                        }
                    }
                    // Converts the 1-based page into an inclusive row window, e.g. page 3 with 20
                    // rows gives rowStart 41 and rowEnd 60; a page of 0 or less leaves rowStart
                    // and rowEnd unchanged.
                    if (_pageCurrent > 0)
                    {
                        rowStart = (_pageCurrent - 1) * _pageSize + 1;
                        rowEnd = _pageCurrent * _pageSize;
                    }
                    StringBuilder FilterWhere = new StringBuilder();
                    // Every filter below is appended with a leading " and ", so this fixed first
                    // clause lets the rest chain on; it keeps only rows whose child and checkup
                    // have zt=0.
                    FilterWhere.Append(" and xse.zt=0 and jkjc.zt=0");
                    #region 判断检索条件是否存在
                    if (!string.IsNullOrEmpty(requst["etid"]))
                    {
                        FilterWhere.Append(" and jkjc.etid ='" + EscapeSql(requst["etid"]) + "' ");
                    }
                    if (!string.IsNullOrEmpty(requst["jd"]))
                    {
                        // Any other jd value adds no condition. Because jbzl is left-joined, both
                        // branches also drop checkups that have no matching jbzl row.
                        if (requst["jd"] == "未建档")
                        {
                            FilterWhere.Append(" and jbzl.jd=0 ");
                        }
                        else if (requst["jd"] == "已建档")
                        {
                            FilterWhere.Append(" and jbzl.jd=1 ");
                        }
                    }
                    // Any non-empty tzgl value keeps only children that have a tzda row; the value
                    // itself is not used.
                    if (!string.IsNullOrEmpty(requst["tzgl"]))
                    {
                        FilterWhere.Append(" and tzda.etid is not null ");
                    }
                    if (!string.IsNullOrEmpty(requst["xm"]))
                    {
                        FilterWhere.Append(" and xse.xm='" + EscapeSql(requst["xm"]) + "' ");
                    }
                    if (!string.IsNullOrEmpty(requst["xb"]))
                    {
                        FilterWhere.Append(" and xse.xb='" + EscapeSql(requst["xb"]) + "' ");
                    }
                    if (!string.IsNullOrEmpty(requst["mq_xm"]))
                    {
                        FilterWhere.Append(" and xse.mq_xm='" + EscapeSql(requst["mq_xm"]) + "' ");
                    }
                    if (!string.IsNullOrEmpty(requst["fq_xm"]))
                    {
                        FilterWhere.Append(" and xse.fq_xm='" + EscapeSql(requst["fq_xm"]) + "' ");
                    }
                    if (!string.IsNullOrEmpty(requst["csrq"]))
                    {
                        // The field holds up to two comma-separated bounds. A value like "a,"
                        // gives only a lower bound, and ",b" gives only an upper bound.
                        string birthday1 = requst["csrq"].Split(',').Length > 0 ? requst["csrq"].Split(',')[0] : "";
                        string birthday2 = requst["csrq"].Split(',').Length > 1 ? requst["csrq"].Split(',')[1] : "";
                        if (!string.IsNullOrEmpty(birthday1))
                        {
                            FilterWhere.Append(" and xse.csrq>='" + JString.GMTToLocal(birthday1).ToString("yyyy-MM-dd") + "'");
                        }
                        if (!string.IsNullOrEmpty(birthday2))
                        {
                            // The upper bound is made exclusive on the following day, so records
                            // anywhere on the second date are still included even if csrq carries
                            // a time.
                            FilterWhere.Append(" and xse.csrq<'" + JString.GMTToLocal(birthday2).AddDays(1).ToString("yyyy-MM-dd") + "'");
                        }
                    }
                    // Both age bounds are compared as quoted literals against jbzl.nl, and either
                    // may be given alone.
                    if (!string.IsNullOrEmpty(requst["nl1"]))
                    {
                        FilterWhere.Append(" and jbzl.nl>='" + EscapeSql(requst["nl1"]) + "' ");
                    }
                    if (!string.IsNullOrEmpty(requst["nl2"]))
                    {
                        FilterWhere.Append(" and jbzl.nl<='" + EscapeSql(requst["nl2"]) + "' ");
                    }
                    // px and fp both filter jkjc.jcjg by substring, so sending both requires both
                    // texts to appear in it.
                    if (!string.IsNullOrEmpty(requst["px"]))
                    {
                        FilterWhere.Append(" and jkjc.jcjg like '%" + EscapeSql(requst["px"]) + "%'  ");
                    }
                    if (!string.IsNullOrEmpty(requst["fp"]))
                    {
                        FilterWhere.Append(" and jkjc.jcjg like '%" + EscapeSql(requst["fp"]) + "%'  ");
                    }
                    // Same two-bound handling as the birth-date filter, applied to the check date
                    // jkjc.rq, with the same exclusive next-day upper bound.
                    if (!string.IsNullOrEmpty(requst["tjrq"]))
                    {
                        string tjkssj = requst["tjrq"].Split(',').Length > 0 ? requst["tjrq"].Split(',')[0] : "";
                        string tjjssj = requst["tjrq"].Split(',').Length > 1 ? requst["tjrq"].Split(',')[1] : "";
                        if (!string.IsNullOrEmpty(tjkssj))
                        {
                            FilterWhere.Append(" and jkjc.rq>='" + JString.GMTToLocal(tjkssj).ToString("yyyy-MM-dd") + "'");
                        }
                        if (!string.IsNullOrEmpty(tjjssj))
                        {
                            FilterWhere.Append(" and jkjc.rq<'" + JString.GMTToLocal(tjjssj).AddDays(1).ToString("yyyy-MM-dd") + "'");
                        }

                    }

                    if (!string.IsNullOrEmpty(requst["fypg"]))
                    {
                        FilterWhere.Append(" and jkjc.fypg = '" + EscapeSql(requst["fypg"]) + "'  ");
                    }
                    if (!string.IsNullOrEmpty(requst["ysyj"]))
                    {
                        FilterWhere.Append(" and jkjc.ysyj like '%" + EscapeSql(requst["ysyj"]) + "%'  ");
                    }
                    // Opens an OR group on unit ids. gsdwid and jcdwid are only considered when
                    // jddwid is present, and each one widens the group rather than narrowing it.
                    if (!string.IsNullOrEmpty(requst["jddwid"]))
                    {
                        FilterWhere.Append(" and ( jbzl.jdyyid = '" + EscapeSql(requst["jddwid"]) + "'");
                        if (!string.IsNullOrEmpty(requst["gsdwid"]))//信息采集
                        {
                            FilterWhere.Append(" or  xse.gsdwid = '" + EscapeSql(requst["gsdwid"]) + "'");
                        }
                        if (!string.IsNullOrEmpty(requst["jcdwid"]))//检查单位
                        {
                            FilterWhere.Append(" or  jkjc.jcdwid = '" + EscapeSql(requst["jcdwid"]) + "'");
                        }
                        FilterWhere.Append(")");
                    }
                    // Same OR-group pattern for region ids: hkdz_dqid and jtzz_dqid only widen a
                    // match that starts from gsd_dqid.
                    if (!string.IsNullOrEmpty(requst["gsd_dqid"]))
                    {
                        FilterWhere.Append(" and ( xse.gsd_dqid = '" + EscapeSql(requst["gsd_dqid"]) + "'");
                        if (!string.IsNullOrEmpty(requst["hkdz_dqid"]))
                        {
                            FilterWhere.Append(" or  xse.hkdz_dqid = '" + EscapeSql(requst["hkdz_dqid"]) + "'");
                        }
                        if (!string.IsNullOrEmpty(requst["jtzz_dqid"]))
                        {
                            FilterWhere.Append(" or  jbzl.jtzz_dqid = '" + EscapeSql(requst["jtzz_dqid"]) + "'");
                        }
                        FilterWhere.Append(" )");
                    }

                    #endregion
                    // The inner join drops checkups whose child is missing or not zt=0. The left
                    // joins keep checkups that have no jbzl, tzda or wyzt row, and their columns
                    // then come back null.
                    strWhereTable = DbHelper._ET + ".dbo.sj_etbj_jkjc jkjc inner join "
                                                + DbHelper._ET + ".dbo.sj_et_xse xse on xse.etid=jkjc.etid and xse.zt=0 left join "
                                    + DbHelper._ET + ".dbo.sj_etbj_jbzl jbzl on jbzl.etid=jkjc.etid and jbzl.zt=0 left join "
                                    + DbHelper._ET + ".dbo.sj_et_tzda tzda on tzda.etid = xse.etid and tzda.zt=0 left join "
                                    + DbHelper._ET + ".dbo.sj_etbj_tj_wyzt wyzt on wyzt.tjid = jkjc.tjid and wyzt.zt=0";
                    // tz and sc appear twice: the raw numbers as tzs and scs, and "value/lcpj1"
                    // text as tz and sc. The address is hkdz_dqfhmc and hkdz_mx joined with
                    // isnull, so a null part becomes an empty string.
                    dx = " xse.grid,xse.lxdh,isnull(xse.hkdz_dqfhmc,'')+isnull(xse.hkdz_mx,'') as hkdz_dqfhmc,jkjc.tjid,xse.etid,xse.xm,xse.xb,xse.csrq,"
                         + "  convert(varchar,jkjc.rq,23) as rq,jkjc.sznl as nl,jkjc.tz as tzs, jkjc.tz_lcpj1, jkjc.tz_lcpj2,jkjc.sc as scs ,jkjc.sc_lcpj1 ,jkjc.sc_lcpj2 ,jkjc.sgtz_lcpj1,jkjc.sgtz_lcpj2,jkjc.tw,jkjc.tw_pj,jkjc.yl,convert(varchar,jkjc.yyrq,23) as yyrq,convert(varchar,jkjc.tz)+'/'+jkjc.tz_lcpj1 as tz,convert(varchar,jkjc.sc)+'/'+jkjc.sc_lcpj1 as sc,jkjc.tgfypj,convert(varchar,jkjc.xss) as xss,  jkjc.xss_pj as xss_pj,jkjc.fypg,jkjc.jcdwmc,jkjc.jcys,jkjc.jcjg,jkjc.ysyj,jkjc.yyys,jkjc.ys,wyzt.mr,wyzt.nn,wyzt.qt,wyzt.dan,wyzt.cai,wyzt.tshhw,wyzt.dzp,wyzt.rou,wyzt.yu,wyzt.gan,"
                        + "wyzt.ygy,wyzt.sg,wyzt.qtsm ";
                    // jkjc.tjid is passed as the first argument, together with the join, column
                    // list, row window, validated sort and the accumulated filter text.
                    DataSet ds = JImportData.JGetDataSet("jkjc.tjid", strWhereTable, dx,
                            rowStart, rowEnd, fc, fd, FilterWhere.ToString());
                    ds.Dispose();
                    // The grid text is appended to the shared _json, and the return statement
                    // trims a trailing comma from it.
                    _json.Append(JString.DataSetToDataGrid(ds));
                    strCode = StatusCode._200;
                    strMsg = "数据获取成功";
                }
            }
            catch (Exception ex)
            {
                // strCode is not changed here, so the reply keeps the code that was set before the
                // exception.
                strMsg = JString.ReplaceAll(ex.Message.ToString());
            }
            // This return is reached on success, on refused permission and after an exception
            // alike.
            return JString.CallBackCode(strCode, strMsg, "data", _json.ToString().TrimEnd(','));
        }
        /// <summary>
        /// 字段验证，不成功则返回相应的错误信息
        /// </summary>
        /// <param name="b">添加或更新</param>
        /// <param name="model">jkjc对象</param>
        /// <returns></returns>
        private string ValidateCheck(bool b, HealthCheckup model)
        {
            // Messages are appended back to back with no separator; an empty result means the
            // model passed every check.
            StringBuilder strRemark = new StringBuilder();
            // A date equal to the library's null-date default counts as missing.
            if (model.rq == eroStandComm.DefaultValue.DefaultValueForNullDate)//检查日期判空
            {
                strRemark.Append("检查日期不能为空!");
            }
            // Compare returns a negative value when now is earlier than rq, which means the check
            // date lies in the future.
            if (DateTime.Compare(DateTime.Now, model.rq) < 0)//检查日期是否大于当前日期
            {
                strRemark.Append("检查日期不能大于当前日期!");
            }
            // The duplicate lookup runs only when adding (b true) and only if the date checks
            // found nothing, so an empty or future date never reaches the database.
            if (b && string.IsNullOrEmpty(strRemark.ToString()))
            {
                // style 120 truncated to 10 characters gives yyyy-MM-dd, so this matches any
                // existing record for the same etid on the same calendar day, whatever its time.
                List<DataModels.HealthCheckup> jkjcModels = ChildCheckBusiness.GetModelFilter(currentOperator.yhid, "    and etid='" + EscapeSql(model.etid) + "' and convert(varchar(10),rq,120)='" + model.rq.ToString("yyyy-MM-dd") + "'");
                if (jkjcModels.Count > 0)
                {
                    strRemark.Append("该儿童当日已有检查记录存在!");
                }
            }
            // Both edit rules are checked independently, so a record from another unit entered by
            // another operator returns both messages.
            if (!b)//修改
            {
                if (!BusinessLogic.bLoginCzy.checkGxdw(currentOperator, model.dwid))//判断是否是本单位(辖区单位)的数据
                {
                    strRemark.Append("非本单位(辖区单位)数据不能修改");
                }
                // Only the operator whose ryid matches jcysid on the model may edit it.
                if (model.jcysid != currentOperator.ryid)
                {
                    strRemark.Append("非当前操作员录入数据不能修改");
                }
            }
            return strRemark.ToString();
        }
        /// <summary> 健康检查-打印
        /// </summary>
        /// <returns></returns>
        public string qxtPrints()
        {
            try
            {
                JObject jo = new JObject();
                // Uses the print right on sj_etbj_jkjc; without it jo stays empty and the reply
                // carries the permission result.
                if (bLoginCzy.AppCheckOperator(currentOperator, "sj_etbj_jkjc", "print"
                      , ref strCode, ref strMsg))
                {
                    string etid = EscapeSql(requst["etid"]);
                    // The ordering is passed inside the filter string, so q lists this child's
                    // checkups newest first. The escaped etid is the one used in every SQL string
                    // below.
                    List<DataModels.HealthCheckup> q = BusinessLogic.ChildCheckBusiness.GetModelFilter(currentOperator.yhid, " and etid='" + etid + "' order by rq desc");//查找儿童下所有不同时间的体检记录。
                    DataModels.ChildRecord m_sj_et_xse = BusinessLogic.ChildInfoBusiness.GetModel(currentOperator.yhid, requst["etid"]);//敏感数据读取
                    DataModels.ChildBasicInfo m_sj_etbj_jbzl = BusinessLogic.ChildBasicBusiness.GetModel(currentOperator.yhid, requst["etid"]);
                    // When the child record is missing, jo gets no fields or chart data, but the
                    // status below still depends only on q.
                    if (m_sj_et_xse != null)
                    {
                        jo.Add("xm", m_sj_et_xse.xm);
                        jo.Add("etid", m_sj_et_xse.etid);
                        jo.Add("xb", m_sj_et_xse.xb);
                        jo.Add("csrq", m_sj_et_xse.csrq);
                        // bjzh is optional: a child without a jbzl record prints without it.
                        if (m_sj_etbj_jbzl != null)
                        {
                            jo.Add("bjzh", m_sj_etbj_jbzl.bjzh);
                        }
                        StringBuilder scArray = new StringBuilder();
                        StringBuilder tzArray = new StringBuilder();
                        StringBuilder sgtzArray = new StringBuilder();
                        StringBuilder twArray = new StringBuilder();

                        StringBuilder wtnlsg = new StringBuilder();
                        StringBuilder gtnlsg = new StringBuilder();

                        StringBuilder wtnltz = new StringBuilder();
                        StringBuilder gtnltz = new StringBuilder();

                        StringBuilder wtsgtz = new StringBuilder();
                        StringBuilder gtsgtz = new StringBuilder();

                        StringBuilder wtnltw = new StringBuilder();
                        StringBuilder gtnltw = new StringBuilder();
                        // Every reference query below is limited to dl "WHO2006" and the child's
                        // xb, so the curves shown depend on the child's recorded sex.
                        string dl = "WHO2006";
                        string xb = EscapeSql(m_sj_et_xse.xb);

                        // Reference rows come ordered by yl, so each curve's points are added in
                        // that order.
                        wtnlsg.Append("select yl,et_3,et_2,et_1,pjz,et1,et2,et3 from " + DbHelper._ET + ".dbo.bz_et_nlsg where dl='" + dl + "' and xb= '" + xb + "'order by yl;");
                        // The child's points come from joining checkups to reference rows on equal
                        // yl, ordered by check date. A checkup whose yl has no reference row for
                        // this dl and xb is left out.
                        gtnlsg.Append("select nlsg.yl,et_3,et_2,et_1,pjz,et1,et2,et3,sc from " + DbHelper._ET + ".dbo.bz_et_nlsg nlsg," + DbHelper._ET + ".dbo.sj_etbj_jkjc jkjc where jkjc.zt=0 and nlsg.xb = '" + xb + "' and nlsg.dl='" + dl + "' and nlsg.yl = jkjc.yl and etid='" + etid + "' order by jkjc.rq;");
                        DataSet wt = DbHelper.Query(wtnlsg.ToString());
                        DataSet gt = DbHelper.Query(gtnlsg.ToString());

                        // Each reference row yields five points labelled -3sd, -2sd, 平均值, +2sd and
                        // +3sd. The chart keys are month for the x value, city for the series
                        // label and temperature for the y value.
                        for (int i = 0; i < wt.Tables[0].Rows.Count; i++)
                        {
                            // Every point is written as a JSON object followed by a comma; the
                            // trailing comma is trimmed before parsing.
                            scArray.AppendFormat("{{\"month\":\"{0}\",\"city\":\"{1}\",\"temperature\":\"{2}\"}},", wt.Tables[0].Rows[i]["yl"], "-3sd", wt.Tables[0].Rows[i]["et_3"]);
                            scArray.AppendFormat("{{\"month\":\"{0}\",\"city\":\"{1}\",\"temperature\":\"{2}\"}},", wt.Tables[0].Rows[i]["yl"], "-2sd", wt.Tables[0].Rows[i]["et_2"]);
                            scArray.AppendFormat("{{\"month\":\"{0}\",\"city\":\"{1}\",\"temperature\":\"{2}\"}},", wt.Tables[0].Rows[i]["yl"], "平均值", wt.Tables[0].Rows[i]["pjz"]);
                            scArray.AppendFormat("{{\"month\":\"{0}\",\"city\":\"{1}\",\"temperature\":\"{2}\"}},", wt.Tables[0].Rows[i]["yl"], "+2sd", wt.Tables[0].Rows[i]["et2"]);
                            scArray.AppendFormat("{{\"month\":\"{0}\",\"city\":\"{1}\",\"temperature\":\"{2}\"}},", wt.Tables[0].Rows[i]["yl"], "+3sd", wt.Tables[0].Rows[i]["et3"]);
                        }
                        // Only the sc series has a fallback: if no checkup matched a reference
                        // row, every record in q is plotted with its own yl and sc instead, in q's
                        // newest-first order.
                        if (gt.Tables[0].Rows.Count > 0)
                        {
                            for (int a = 0; a < gt.Tables[0].Rows.Count; a++)
                            {
                                scArray.AppendFormat("{{\"month\":\"{0}\",\"city\":\"{1}\",\"temperature\":\"{2}\"}},", gt.Tables[0].Rows[a]["yl"], m_sj_et_xse.xm, gt.Tables[0].Rows[a]["sc"]);
                            }
                        }
                        else
                        {
                            // Each fallback point uses the child's name as its series label, the
                            // same label as the joined points above.
                            for (int s = 0; s < q.Count; s++)
                            {
                                scArray.AppendFormat("{{\"month\":\"{0}\",\"city\":\"{1}\",\"temperature\":\"{2}\"}},", q[s].yl, m_sj_et_xse.xm, q[s].sc);
                            }
                        }
                        // The tz-by-yl series follows the sc pattern, but with no fallback, so the
                        // child's own line is simply absent when nothing joins.
                        wtnltz.Append("select yl,et_3,et_2,et_1,pjz,et1,et2,et3 from " + DbHelper._ET + ".dbo.bz_et_nltz where dl='" + dl + "' and xb= '" + xb + "'  order by yl;");
                        gtnltz.Append("select nltz.yl,et_3,et_2,et_1,pjz,et1,et2,et3,tz from " + DbHelper._ET + ".dbo.bz_et_nltz nltz," + DbHelper._ET + ".dbo.sj_etbj_jkjc jkjc where jkjc.zt=0 and nltz.xb = '" + xb + "'  and nltz.dl='" + dl + "' and nltz.yl = jkjc.yl and etid='" + etid + "' order by jkjc.rq;");
                        DataSet wttz = DbHelper.Query(wtnltz.ToString());
                        DataSet gttz = DbHelper.Query(gtnltz.ToString());
                        for (int i = 0; i < wttz.Tables[0].Rows.Count; i++)
                        {
                            tzArray.AppendFormat("{{\"month\":\"{0}\",\"city\":\"{1}\",\"temperature\":\"{2}\"}},", wttz.Tables[0].Rows[i]["yl"], "-3sd", wttz.Tables[0].Rows[i]["et_3"]);
                            tzArray.AppendFormat("{{\"month\":\"{0}\",\"city\":\"{1}\",\"temperature\":\"{2}\"}},", wttz.Tables[0].Rows[i]["yl"], "-2sd", wttz.Tables[0].Rows[i]["et_2"]);
                            tzArray.AppendFormat("{{\"month\":\"{0}\",\"city\":\"{1}\",\"temperature\":\"{2}\"}},", wttz.Tables[0].Rows[i]["yl"], "平均值", wttz.Tables[0].Rows[i]["pjz"]);
                            tzArray.AppendFormat("{{\"month\":\"{0}\",\"city\":\"{1}\",\"temperature\":\"{2}\"}},", wttz.Tables[0].Rows[i]["yl"], "+2sd", wttz.Tables[0].Rows[i]["et2"]);
                            tzArray.AppendFormat("{{\"month\":\"{0}\",\"city\":\"{1}\",\"temperature\":\"{2}\"}},", wttz.Tables[0].Rows[i]["yl"], "+3sd", wttz.Tables[0].Rows[i]["et3"]);
                        }
                        for (int a = 0; a < gttz.Tables[0].Rows.Count; a++)
                        {
                            tzArray.AppendFormat("{{\"month\":\"{0}\",\"city\":\"{1}\",\"temperature\":\"{2}\"}},", gttz.Tables[0].Rows[a]["yl"], m_sj_et_xse.xm, gttz.Tables[0].Rows[a]["tz"]);
                        }
                        // This series uses sg as the x value and is ordered by sg, so month holds
                        // a sg value here rather than yl.
                        wtsgtz.Append("select sg,et_3,et_2,et_1,pjz,et1,et2,et3 from " + DbHelper._ET + ".dbo.bz_et_sgtz where dl='" + dl + "' and xb= '" + xb + "'  order by sg;");
                        // The child's points match reference rows on sgtz.sg = jkjc.sc and plot
                        // the recorded tz against that sc value.
                        gtsgtz.Append("select sgtz.sg,et_3,et_2,et_1,pjz,et1,et2,et3,tz from " + DbHelper._ET + ".dbo.bz_et_sgtz sgtz," + DbHelper._ET + ".dbo.sj_etbj_jkjc jkjc where jkjc.zt=0 and sgtz.xb = '" + xb + "'  and sgtz.dl='" + dl + "' and sgtz.sg = jkjc.sc and etid='" + etid + "' order by jkjc.rq;");
                        DataSet wtsg = DbHelper.Query(wtsgtz.ToString());
                        DataSet gtsg = DbHelper.Query(gtsgtz.ToString());
                        for (int i = 0; i < wtsg.Tables[0].Rows.Count; i++)
                        {
                            sgtzArray.AppendFormat("{{\"month\":\"{0}\",\"city\":\"{1}\",\"temperature\":\"{2}\"}},", wtsg.Tables[0].Rows[i]["sg"], "-3sd", wtsg.Tables[0].Rows[i]["et_3"]);
                            sgtzArray.AppendFormat("{{\"month\":\"{0}\",\"city\":\"{1}\",\"temperature\":\"{2}\"}},", wtsg.Tables[0].Rows[i]["sg"], "-2sd", wtsg.Tables[0].Rows[i]["et_2"]);
                            sgtzArray.AppendFormat("{{\"month\":\"{0}\",\"city\":\"{1}\",\"temperature\":\"{2}\"}},", wtsg.Tables[0].Rows[i]["sg"], "平均值", wtsg.Tables[0].Rows[i]["pjz"]);
                            sgtzArray.AppendFormat("{{\"month\":\"{0}\",\"city\":\"{1}\",\"temperature\":\"{2}\"}},", wtsg.Tables[0].Rows[i]["sg"], "+2sd", wtsg.Tables[0].Rows[i]["et2"]);
                            sgtzArray.AppendFormat("{{\"month\":\"{0}\",\"city\":\"{1}\",\"temperature\":\"{2}\"}},", wtsg.Tables[0].Rows[i]["sg"], "+3sd", wtsg.Tables[0].Rows[i]["et3"]);
                        }
                        for (int a = 0; a < gtsg.Tables[0].Rows.Count; a++)
                        {
                            sgtzArray.AppendFormat("{{\"month\":\"{0}\",\"city\":\"{1}\",\"temperature\":\"{2}\"}},", gtsg.Tables[0].Rows[a]["sg"], m_sj_et_xse.xm, gtsg.Tables[0].Rows[a]["tz"]);
                        }
                        // The tw series follows the yl-based pattern again, with tw as the child's
                        // value and no fallback.
                        wtnltw.Append("select yl,et_3,et_2,et_1,pjz,et1,et2,et3 from " + DbHelper._ET + ".dbo.bz_et_nltw where dl='" + dl + "' and xb= '" + xb + "'  order by yl;");
                        gtnltw.Append("select nltw.yl,et_3,et_2,et_1,pjz,et1,et2,et3,tw from " + DbHelper._ET + ".dbo.bz_et_nltw nltw," + DbHelper._ET + ".dbo.sj_etbj_jkjc jkjc where jkjc.zt=0 and nltw.xb = '" + xb + "'  and nltw.dl='" + dl + "' and nltw.yl = jkjc.yl and etid='" + etid + "' order by jkjc.rq;");
                        DataSet wttw = DbHelper.Query(wtnltw.ToString());
                        DataSet gttw = DbHelper.Query(gtnltw.ToString());
                        for (int i = 0; i < wttw.Tables[0].Rows.Count; i++)
                        {
                            twArray.AppendFormat("{{\"month\":\"{0}\",\"city\":\"{1}\",\"temperature\":\"{2}\"}},", wttw.Tables[0].Rows[i]["yl"], "-3sd", wttw.Tables[0].Rows[i]["et_3"]);
                            twArray.AppendFormat("{{\"month\":\"{0}\",\"city\":\"{1}\",\"temperature\":\"{2}\"}},", wttw.Tables[0].Rows[i]["yl"], "-2sd", wttw.Tables[0].Rows[i]["et_2"]);
                            twArray.AppendFormat("{{\"month\":\"{0}\",\"city\":\"{1}\",\"temperature\":\"{2}\"}},", wttw.Tables[0].Rows[i]["yl"], "平均值", wttw.Tables[0].Rows[i]["pjz"]);
                            twArray.AppendFormat("{{\"month\":\"{0}\",\"city\":\"{1}\",\"temperature\":\"{2}\"}},", wttw.Tables[0].Rows[i]["yl"], "+2sd", wttw.Tables[0].Rows[i]["et2"]);
                            twArray.AppendFormat("{{\"month\":\"{0}\",\"city\":\"{1}\",\"temperature\":\"{2}\"}},", wttw.Tables[0].Rows[i]["yl"], "+3sd", wttw.Tables[0].Rows[i]["et3"]);
                        }
                        for (int a = 0; a < gttw.Tables[0].Rows.Count; a++)
                        {
                            twArray.AppendFormat("{{\"month\":\"{0}\",\"city\":\"{1}\",\"temperature\":\"{2}\"}},", gttw.Tables[0].Rows[a]["yl"], m_sj_et_xse.xm, gttw.Tables[0].Rows[a]["tw"]);
                        }
                        // Wrapping the trimmed text in brackets turns each builder into a JSON
                        // array; an empty builder becomes "[]".
                        jo.Add("scdata", JArray.Parse("[" + scArray.ToString().TrimEnd(',') + "]"));
                        jo.Add("tzdata", JArray.Parse("[" + tzArray.ToString().TrimEnd(',') + "]"));
                        jo.Add("sgtzdata", JArray.Parse("[" + sgtzArray.ToString().TrimEnd(',') + "]"));
                        jo.Add("twdata", JArray.Parse("[" + twArray.ToString().TrimEnd(',') + "]"));
                    }
                    // Success is set whenever the checkup list is non-null, even if the child
                    // record was missing and jo is empty.
                    if (q != null)
                    {
                        strCode = StatusCode._200;
                        strMsg = "数据读取成功";
                    }
                    else
                    {
                        strMsg = "没有找到对应的数据";
                    }
                    // jo is serialized whether or not the child was found, so the caller always
                    // receives an object in data.
                    _json.Append(JsonHelper.SerializeObject(jo));
                }
            }
            catch (Exception ex)
            {
                strMsg = JString.ReplaceAll(ex.Message.ToString());
            }
            // Unlike LoadCheckGrid, no trailing comma is trimmed here because the serialized
            // object has none.
            return JString.CallBackCode(strCode, strMsg, "data", _json.ToString());
        }

        /// <summary>
        /// 转义SQL字符串中的单引号
        /// </summary>
    }
}
