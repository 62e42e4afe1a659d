/*
 * Serves the high-risk infant case screens: a paged case list, a paged list of follow-up visits
 * for one case, loading one visit with its child and case details, and saving, validating and
 * soft-deleting visits. Every public method reads its parameters from the shared `requst`
 * collection and first calls `AppCheckOperator` for the table and action involved. The list
 * methods share the paging fields `_pageCurrent`, `_pageSize`, `rowStart` and `rowEnd` and hand a
 * filter string to `JGetDataSet`. Results build up in the shared `_json` buffer, and
 * `strCode`/`strMsg` carry the outcome into `CallBackCode`. `SaveXyGwedaFz` depends on the private
 * validator `xygweVal`, which must return an empty string before anything is written.
 */
using AppInterFace;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Web;
using System.Data;
using System.Collections;
using Newtonsoft.Json.Linq;

namespace AppEtbj
{
    public partial class ChildHealthHandler
    {
        #region 高危儿督查管理
        /// <summary>
        /// Returns one page of high-risk cases, each joined to its child record. The optional
        /// request filters are ANDed together into one filter string. Ordering is by `jdrq`
        /// descending.
        /// </summary>
        public string GetHighRiskList()
        {
            try
            {
                // When the browse check fails, no query runs, and whatever `strCode`/`strMsg` the
                // check filled in goes back through `CallBackCode`.
                if (BusinessLogic.bLoginCzy.AppCheckOperator(currentOperator, "sj_etbj_za_gwe", "browse", ref strCode, ref strMsg))
                {
                    strMsg = string.Empty;
                    string tblist;
                    string fdlist;
                    StringBuilder sb = new StringBuilder();
                    if (!String.IsNullOrEmpty(requst["page"]))
                    {
                        _pageCurrent = Convert.ToInt32(requst["page"].ToString());
                    }
                    // Converts a 1-based page into an inclusive row window. For example, page 3
                    // with `_pageSize` 20 gives rows 41 to 60. A page of 0 or less leaves
                    // `rowStart`/`rowEnd` at their current values.
                    if (_pageCurrent > 0)
                    {
                        rowStart = (_pageCurrent - 1) * _pageSize + 1;
                        rowEnd = _pageCurrent * _pageSize;
                    }
                    DataSet ds = new DataSet();

                    #region 查询条件

                    // `scsj` holds a comma-separated pair "start,end". Either side may be blank,
                    // and each non-blank side adds its own bound.
                    if (!String.IsNullOrEmpty(requst["scsj"]))
                    {
                        // With no comma, `Split` returns a single element, so the start is the
                        // whole value and the end is "", which means no upper bound.
                        string strsj1 = requst["scsj"].Split(',').Length > 0 ? requst["scsj"].Split(',')[0] : "";
                        string strsj2 = requst["scsj"].Split(',').Length > 1 ? requst["scsj"].Split(',')[1] : "";

                        if (!String.IsNullOrEmpty(strsj1))
                        {
                            sb.Append(" and zae.scsj>=''" + (Convert.ToDateTime(JGeneral.JString.GMTToLocal(strsj1))).ToString("yyyy-MM-dd") + "''");
                        }
                        if (!String.IsNullOrEmpty(strsj2))
                        {
                            // The end date gets one day added and is compared with `<`, so records
                            // from anywhere in the chosen end day still match.
                            sb.Append(" and zae.scsj<''" + (Convert.ToDateTime(JGeneral.JString.GMTToLocal(strsj2)).AddDays(1)).ToString("yyyy-MM-dd") + "''");
                        }
                    }
                    if (!String.IsNullOrEmpty(requst["xm"]))
                    {
                        // Quotes in these clauses are written doubled, like every other clause
                        // passed to `JGetDataSet`. Apostrophes in user input are quadrupled so
                        // they stay at that same quoting level.
                        sb.Append(" and xm like ''%" + requst["xm"].ToString().Replace("'", "''''") + "%''");
                    }
                    if (!String.IsNullOrEmpty(requst["xb"]))
                    {
                        sb.Append(" and xb=''" + requst["xb"].ToString().Replace("'", "''''") + "''");
                    }
                    if (!String.IsNullOrEmpty(requst["jdrq"]))
                    {
                        string strjd1 = requst["jdrq"].Split(',').Length > 0 ? requst["jdrq"].Split(',')[0] : "";
                        string strjd2 = requst["jdrq"].Split(',').Length > 1 ? requst["jdrq"].Split(',')[1] : "";

                        if (!String.IsNullOrEmpty(strjd1))
                        {
                            sb.Append(" and zae.jdrq>=''" + (Convert.ToDateTime(JGeneral.JString.GMTToLocal(strjd1))).ToString("yyyy-MM-dd") + "''");
                        }
                        if (!String.IsNullOrEmpty(strjd2))
                        {
                            sb.Append(" and zae.jdrq<''" + (Convert.ToDateTime(JGeneral.JString.GMTToLocal(strjd2)).AddDays(1)).ToString("yyyy-MM-dd") + "''");
                        }
                    }
                    // Only the two listed labels map to `gwejd` 1 or 0. Any other value adds no
                    // condition at all, so it does not filter.
                    if (!String.IsNullOrEmpty(requst["gwejd"]))
                    {
                        if (requst["gwejd"] == "高危儿立案")
                            sb.Append(" and gwejd=1 ");
                        else if (requst["gwejd"] == "不予立案")
                            sb.Append(" and gwejd=0");
                    }
                    // `zg` and `ja` follow the same rule: "是" gives 1, "否" gives 0, and anything
                    // else leaves the column unfiltered.
                    if (!String.IsNullOrEmpty(requst["zg"]))
                    {
                        if (requst["zg"] == "是")
                            sb.Append(" and zg=1");
                        else if (requst["zg"] == "否")
                            sb.Append(" and zg=0");
                    }
                    if (!String.IsNullOrEmpty(requst["ja"]))
                    {
                        if (requst["ja"] == "是")
                            sb.Append(" and ja=1");
                        else if (requst["ja"] == "否")
                            sb.Append(" and ja=0");
                    }
                    #endregion

                    // An inner join on `etid`, so cases without a matching child row are left out
                    // of the page.
                    tblist = JDBGeneral.DbHelper._ET + ".dbo.sj_etbj_za_gwe zae inner join " + JDBGeneral.DbHelper._ET + ".dbo.sj_et_xse xse on zae.etid=xse.etid ";
                    // The child's display columns come first, followed by every case column
                    // through `zae.*`.
                    fdlist = "xse.xm,xse.xb,xse.mq_xm,xse.hkdz_dqfhmc,xse.jtzz_dqfhmc,xse.gsd_dqfhmc,xse.jsyy,zae.* ";

                    // `zae.zaid` is passed as the key column. Sorting is fixed at `jdrq`
                    // descending, and the accumulated filter string goes along with it.
                    ds = JDBGeneral.JImportData.JGetDataSet("zae.zaid", tblist, fdlist, rowStart, rowEnd, "jdrq", "desc", sb.ToString());
                    ds.Dispose();

                    // Turns all returned rows of the first table into the grid JSON, taking from
                    // index 0 up to the row count.
                    _json.Append(JGeneral.JString.DataTableToDataGrid(ds.Tables[0], 0, ds.Tables[0].Rows.Count));
                    strCode = JGeneral.StatusCode._200; strMsg = "数据获取成功";
                }
            }
            catch (Exception ex)
            {
                strMsg = JGeneral.JString.ReplaceAll(ex.Message.ToString());
            }
            // Any trailing comma left in `_json` is stripped before the payload is wrapped.
            return JGeneral.JString.CallBackCode(strCode, strMsg, "data", _json.ToString().TrimEnd(new char[] { ',' }));
        }

        /// <summary>
        /// Despite its name, this only reads data: it returns a page of active follow-up visits for
        /// the case in `zaid`, joined to that case row.
        /// </summary>
        public string SaveXyGwedaFzList()
        {
            string _zaid = requst["zaid"];
            // With no case id, the method replies with status 200, an empty grid and a message
            // that no case exists yet. No permission check runs in this case.
            if (String.IsNullOrEmpty(_zaid))
            {
                _json.Append("{\"total\":0,\"rows\":[]}");
                strMsg = "该新生儿还未建立专案数据！";
                strCode = JGeneral.StatusCode._200;
            }
            else
            {
                try
                {
                    if (BusinessLogic.bLoginCzy.AppCheckOperator(currentOperator, "sj_etbj_za_gwe", "browse", ref strCode, ref strMsg))
                    {
                        string fdlist = String.Empty;
                        string tblist = String.Empty;

                        string order = "desc";
                        string sort = "gwefz.fzrq";
                        if (!String.IsNullOrEmpty(requst["page"]))
                        {
                            _pageCurrent = Convert.ToInt32(requst["page"]);
                        }
                        if (!String.IsNullOrEmpty(requst["rows"]))
                        {
                            // A `rows` value below 1 falls back to 50. For example, rows=0 gives
                            // `_pageSize` 50, so page 2 covers rows 51 to 100.
                            _pageSize = Convert.ToInt32(requst["rows"]);
                            if (_pageSize < 1) _pageSize = 50;
                            // Custom sorting is honoured only when `rows` is also sent. Otherwise
                            // the default `gwefz.fzrq desc` stays.
                            if (!String.IsNullOrEmpty(requst["sortOrder"]))
                            {
                                order = requst["sortOrder"];
                                sort = requst["sortName"];
                                // Any order other than "asc" (any letter case) becomes "desc".
                                order = order.ToLower() == "asc" ? "asc" : "desc";
                                // The sort name may contain only letters, digits, underscore and
                                // dots. "gwefz.sc" is kept as sent, while anything else, including
                                // a missing name, reverts to `gwefz.fzrq`.
                                if (!System.Text.RegularExpressions.Regex.IsMatch(sort ?? "", @"^[A-Za-z0-9_.]+$")) sort = "gwefz.fzrq";
                            }
                        }

                        if (_pageCurrent > 0)
                        {
                            rowStart = (_pageCurrent - 1) * _pageSize + 1;
                            rowEnd = _pageCurrent * _pageSize;
                        }
                        StringBuilder sb = new StringBuilder();
                        // Both the case and the visit must have `zt`=0, so soft-deleted rows on
                        // either side are hidden.
                        sb.Append(" and gwe.zt=0 and gwefz.zt=0");
                        sb.Append(" and gwefz.zaid=''" + _zaid.Replace("'", "''''") + "''");

                        tblist = "  " + JDBGeneral.DbHelper._ET + ".dbo.sj_etbj_za_gwe  gwe inner join " + JDBGeneral.DbHelper._ET + ".dbo.sj_etbj_za_gwefz gwefz on gwe.zaid=gwefz.zaid  ";
                        // `gwys` joins the three risk-factor columns, with NULLs turned into empty
                        // strings. Dates are formatted with style 23 (yyyy-mm-dd), and `nl` is
                        // returned under the name `csnl`.
                        fdlist = "  fzid,gwefz.zaid,gwe.etid,gwefz.sznl, convert(varchar,fzrq,23) as fzrq,gwefz.nl as csnl,gwefz.sc,gwefz.tz,gwefz.tgfypj,isnull(gwefz.gwys_cq,'''')+isnull(gwefz.gwys_cs,'''')+isnull(gwefz.gwys_ch,'''') as gwys,gwefz.zg,convert(varchar,gwefz.yyrq,23) as yyrq,gwefz.fzdwmc,gwefz.fzys";

                        DataSet ds = JDBGeneral.JImportData.JGetDataSet("gwefz.fzrq", tblist, fdlist, rowStart, rowEnd, sort, order, sb.ToString());
                        ds.Dispose();
                        // An empty result is sent as an explicit `{"total":0,"rows":[]}` instead
                        // of whatever `DataSetToDataGrid` would produce.
                        if (ds.Tables[0].Rows.Count > 0)
                        {
                            _json.Append(JGeneral.JString.DataSetToDataGrid(ds));
                        }
                        else
                        {
                            _json.Append("{\"total\":0,\"rows\":[]}");
                        }
                        strCode = JGeneral.StatusCode._200; strMsg = "数据获取成功";
                    }
                }
                catch (Exception ex)
                {
                    strMsg = JGeneral.JString.ReplaceAll(ex.Message.ToString());
                }
            }
            return JGeneral.JString.CallBackCode(strCode, strMsg, "data", _json.ToString().TrimEnd(new char[] { ',' }));
        }

        /// <summary>
        /// Inserts or updates one follow-up visit for a high-risk case. An empty `fzid` means a new
        /// visit; otherwise the stored visit is loaded and overwritten from the request. Nothing is
        /// written unless the case is still open and `xygweVal` reports no problems.
        /// </summary>
        public string SaveXyGwedaFz()
        {
            try
            {
                // The permission action depends on the request: "add" when `fzid` is empty, "edit"
                // when it is present.
                if (BusinessLogic.bLoginCzy.AppCheckOperator(currentOperator, "sj_etbj_za_gwefz", string.IsNullOrEmpty(requst["fzid"]) ? "add" : "edit", ref strCode, ref strMsg))
                {
                    strMsg = string.Empty;
                    ArrayList strSQLList = new ArrayList();
                    string _etid = requst["etid"];
                    string _zaid = requst["zaid"];
                    string _fzid = requst["fzid"];
                    if (!String.IsNullOrEmpty(_zaid))
                    {
                        // The child and the case are looked up before the branch below. A missing
                        // child gives a "child data error" message.
                        DataModels.ChildRecord etm = BusinessLogic.ChildInfoBusiness.GetModel(currentOperator.yhid, _etid);
                        DataModels.FollowUpRecord2 model = new DataModels.FollowUpRecord2();
                        DataModels.HighRiskCase2 modelraid = BusinessLogic.bSjetbjzagwe.GetModel(currentOperator.yhid, _zaid);
                        if (etm != null && !string.IsNullOrEmpty(_zaid))
                        {
                            // `ll` records whether this is a new visit. `xygweVal` uses it to pick
                            // between the duplicate-day check and the unit-jurisdiction check.
                            bool ll = string.IsNullOrEmpty(_fzid);
                            if (ll)
                            {
                                // A new visit gets an id from `GetTableid` for the operator's
                                // unit, starts active (`zt`=0) and is owned by the current user
                                // and unit.
                                model.fzid = JDBGeneral.JImportData.GetTableid(currentOperator.dwid);
                                model.yhid = currentOperator.yhid;
                                model.zaid = _zaid;
                                model.zt = 0;
                                model.dwid = currentOperator.dwid;
                                model.last_modified = DateTime.Now;
                            }
                            else
                            {
                                // For an edit, a missing stored visit leaves `model` null, which
                                // leads to the "case data error" branch below.
                                model = BusinessLogic.bSjetbjzagwefz.GetModel(currentOperator.yhid, _fzid);
                                model.last_modified = DateTime.Now;
                            }

                            if (model != null)
                            {
                                // A closed case (`ja` true) accepts no new or changed visits.
                                if (!modelraid.ja)
                                {
                                    if (!String.IsNullOrEmpty(requst["fzrq"]))
                                    { model.fzrq = JGeneral.JString.GMTToLocal(requst["fzrq"]); }

                                    // The age fields and, further down, the three risk-factor
                                    // fields are copied from the case record, not taken from the
                                    // request. Each saved visit therefore captures the case's
                                    // values at save time.
                                    model.nl = modelraid.nl;
                                    model.yl = modelraid.yl;
                                    model.sznl = modelraid.sznl;
                                    model.jztl_yl = modelraid.jztl_yl;
                                    model.jztl_sznl = modelraid.jztl_sznl;

                                    // Weight and length change only when sent. Otherwise an edit
                                    // keeps the stored values and a new visit keeps the model's
                                    // defaults.
                                    if (!string.IsNullOrEmpty(requst["tz"])) model.tz = Convert.ToDecimal(requst["tz"]);
                                    if (!string.IsNullOrEmpty(requst["sc"])) model.sc = Convert.ToDecimal(requst["sc"]);

                                    // Unlike `tz` and `sc`, these text fields are assigned
                                    // straight from the request, so a field left out of the
                                    // request becomes null.
                                    model.sgtz_lcpj1 = requst["sgtz_lcpj1"];
                                    model.sgtz_lcpj6 = requst["sgtz_lcpj6"];
                                    model.tz_lcpj1 = requst["tz_lcpj1"];
                                    model.tz_lcpj6 = requst["tz_lcpj6"];
                                    model.sc_lcpj1 = requst["sc_lcpj1"];
                                    model.sc_lcpj6 = requst["sc_lcpj6"];
                                    model.tgfypj = requst["tgfypj"];
                                    model.lybsc_zz = requst["lybsc_zz"];
                                    model.gwys_cq = modelraid.gwys_cq;
                                    model.gwys_cs = modelraid.gwys_cs;
                                    model.gwys_ch = modelraid.gwys_ch;
                                    model.lybsc_stjc_sfy = requst["lybsc_stjc_sfy"] ;
                                    // Each `_yc` flag is true only for the exact text "是". "否",
                                    // any other text or a missing field all store false.
                                    // `GetFollowUpRecord` turns the flags back into "是"/"否".
                                    model.lybsc_stjc_sfy_yc = requst["lybsc_stjc_sfy_yc"] == "是";
                                    model.lybsc_stjc_tfy = requst["lybsc_stjc_tfy"];
                                    model.lybsc_stjc_tfy_yc = requst["lybsc_stjc_tfy_yc"] == "是";
                                    model.lybsc_stjc_rlfy = requst["lybsc_stjc_rlfy"];
                                    model.lybsc_stjc_rlfy_yc = requst["lybsc_stjc_rlfy_yc"] == "是";
                                    model.lybsc_yww_lqtt = requst["lybsc_yww_lqtt"];
                                    model.lybsc_yww_lqtt_yc = requst["lybsc_yww_lqtt_yc"] == "是";
                                    model.lybsc_fww_tt = requst["lybsc_fww_tt"];
                                    model.lybsc_fww_tt_yc = requst["lybsc_fww_tt_yc"] == "是";
                                    model.lybsc_fww_szzc = requst["lybsc_fww_szzc"];
                                    model.lybsc_fww_szzc_yc = requst["lybsc_fww_szzc_yc"] == "是";
                                    model.lybsc_jzl_zsz = requst["lybsc_jzl_zsz"];
                                    model.lybsc_jzl_zsz_yc = requst["lybsc_jzl_zsz_yc"] == "是";
                                    model.lybsc_jzl_ysz = requst["lybsc_jzl_ysz"];
                                    model.lybsc_jzl_ysz_yc = requst["lybsc_jzl_ysz_yc"] == "是";
                                    model.lybsc_jzl_zxz = requst["lybsc_jzl_zxz"];
                                    model.lybsc_jzl_zxz_yc = requst["lybsc_jzl_zxz_yc"] == "是";
                                    model.lybsc_jzl_yxz = requst["lybsc_jzl_yxz"];
                                    model.lybsc_jzl_yxz_yc = requst["lybsc_jzl_yxz_yc"] == "是";
                                    model.lybsc_yczs = requst["lybsc_yczs"];
                                    model.lybsc_yczs_yc = requst["lybsc_yczs_yc"] == "是";
                                    model.lybsc_qt = requst["lybsc_qt"];
                                    model.lybsc_cl = requst["lybsc_cl"];
                                    model.lybsc_clcs = requst["lybsc_clcs"];

                                    model.sjydjc = requst["sjydjc"];
                                    model.xlfypg  = requst["xlfypg"];
                                    model.qtjc = requst["qtjc"];
                                    model.zhpg = requst["zhpg"];
                                    model.gycs = requst["gycs"];
                                    model.zg = requst["zg"];
                                    if (!String.IsNullOrEmpty(requst["yyrq"]))
                                    {
                                        model.yyrq = JGeneral.JString.GMTToLocal(requst["yyrq"]);
                                    }
                                    model.yyrq_xiqi = requst["yyrq_xiqi"];
                                    // The unit is set only for a numeric id, and its name is taken
                                    // from the unit lookup. A non-numeric id leaves `fzdwid`
                                    // unchanged, which `xygweVal` reports when it is empty.
                                    if (!String.IsNullOrEmpty(requst["fzdwid"]) && IsNumberic(requst["fzdwid"]))
                                    {
                                        model.fzdwid = requst["fzdwid"];
                                        model.fzdwmc = BusinessLogic.bDmxtgldwdm.GetModel(currentOperator.yhid, requst["fzdwid"]).mc;
                                    }
                                    // A numeric `fzys` is treated as a person id and replaced by
                                    // that person's name, which matches the `ryid` default that
                                    // `GetFollowUpRecord` sends. Any other text is stored as the
                                    // doctor's name unchanged.
                                    if (!String.IsNullOrEmpty(requst["fzys"]) && IsNumberic(requst["fzys"]))
                                    {
                                        model.fzys = BusinessLogic.UnitPersonnelBll.GetModel(currentOperator.yhid, requst["fzys"]).xm;
                                    }
                                    else
                                    {
                                        model.fzys = requst["fzys"];
                                    }

                                    // The SQL is built before validation but runs only after
                                    // `xygweVal` returns an empty string. If validation fails, its
                                    // messages become `strMsg`.
                                    strSQLList.Add(BusinessLogic.bSjetbjzagwefz.InsertUpdateSqlForValue(model));
                                    strMsg = xygweVal(ll, model);
                                    if (string.IsNullOrEmpty(strMsg))
                                    {
                                        JDBGeneral.DbHelper.ExecuteSqlTran(strSQLList);
                                        // Replies with the case and visit ids, so the client
                                        // learns the id given to a new visit.
                                        _json.Append("{\"zaid\":\"" + model.zaid + "\",\"fzid\":\"" + model.fzid + "\"}");
                                        strCode = JGeneral.StatusCode._200; strMsg = "高危复诊保存成功！";
                                    }
                                }
                                else
                                {
                                    strMsg = "数据保存失败，高危专案已结案！";
                                }
                            }
                            else
                            {
                                strMsg = "数据保存失败，高危专案数据错误！";
                            }
                        }
                        else
                        {
                            strMsg = "数据保存失败，儿童基础数据错误！";
                        }
                    }
                    else
                    {
                        strMsg = "数据保存失败，参数错误！";
                    }
                }
            }
            catch (Exception ex)
            {
                strMsg = JGeneral.JString.ReplaceAll(ex.Message);
            }
            return JGeneral.JString.CallBackCode(strCode, strMsg, "data", _json.ToString().TrimEnd(new char[] { ',' }));
        }

        /// <summary>
        /// Soft-deletes one follow-up visit by setting its `zt` to 1. This is refused when the case
        /// is closed or when the visit belongs to another unit.
        /// </summary>
        public string DeleteXyGwedaFz()
        {
            try
            {
                if (BusinessLogic.bLoginCzy.AppCheckOperator(currentOperator, "sj_etbj_za_gwefz", "delete", ref strCode, ref strMsg))
                {
                    strMsg = string.Empty;
                    string _zaid = requst["zaid"];
                    string _fzid = requst["fzid"];
                    // Only `fzid` is required here. `zaid` is used as sent to look up the case and
                    // check whether it is closed.
                    if (!String.IsNullOrEmpty(_fzid))
                    {
                        DataModels.HighRiskCase2 modelzaid = BusinessLogic.bSjetbjzagwe.GetModel(currentOperator.yhid, _zaid);
                        if (modelzaid.ja)
                        {
                            strMsg = "已结案数据不能删除！";
                        }
                        else
                        {
                            DataModels.FollowUpRecord2 model = BusinessLogic.bSjetbjzagwefz.GetModel(currentOperator.yhid, _fzid);
                            if (model != null)
                            {
                                // Ownership means an exact match between the visit's `dwid` and
                                // the operator's unit, which is stricter than the jurisdiction
                                // check used when editing.
                                if (model.dwid == currentOperator.dwid)
                                {
                                    ArrayList strSQLList = new ArrayList();
                                    // The row stays in the table. Setting `zt`=1 drops it from
                                    // `SaveXyGwedaFzList`, which filters on `gwefz.zt=0`.
                                    model.zt = 1;
                                    strSQLList.Add(BusinessLogic.bSjetbjzagwefz.UpdateSql(model));
                                    // Success is reported only when `ExecuteSqlTranVal` returns
                                    // true for the batch.
                                    if (JDBGeneral.DbHelper.ExecuteSqlTranVal(strSQLList, ref strMsg))
                                    {
                                        JDBGeneral.DbHelper.ExecuteSqlTran(strSQLList);
                                        strCode = JGeneral.StatusCode._200; strMsg = "数据删除成功";
                                    }
                                }
                                else
                                {
                                    strMsg = "非本单位数据不能删除！";
                                }
                            }
                            else
                            {
                                strMsg = "数据删除失败，数据错误！";
                            }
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
            // The data part is always an empty array, whatever the outcome.
            return JGeneral.JString.CallBackCode(strCode, strMsg, "data", "[]");
        }

        /// <summary>
        /// Builds the data for the visit form as one JSON object: child details, whether a basic
        /// file exists, the case summary, and either the stored visit or defaults for a new one.
        /// Each section is added only when its id is supplied and its record is found.
        /// </summary>
        public string GetFollowUpRecord()
        {
            try
            {
                // When the browse check fails, the method returns at once with the check's code
                // and message.
                if (!BusinessLogic.bLoginCzy.AppCheckOperator(currentOperator, "sj_etbj_za_gwefz", "browse", ref strCode, ref strMsg))
                {
                    return JGeneral.JString.CallBackCode(strCode, strMsg, "data", _json.ToString().TrimEnd(new char[] { ',' }));
                }
                string _etid = requst["etid"];
                string _zaid = requst["zaid"];
                string _fzid = requst["fzid"];

                // Checks for an active (`zt`=0) child row. This statement is run directly, so
                // apostrophes are doubled only once. If no row is found the object stays empty.
                object _obj = JDBGeneral.DbHelper.GetSingle("select top 1 etid from " + JDBGeneral.DbHelper._ET + ".dbo.sj_et_xse where etid='" + (requst["etid"] ?? "").Replace("'", "''") + "' and zt=0 ");

                JObject jsondata = new JObject();
                DataModels.ChildRecord etm = BusinessLogic.ChildInfoBusiness.GetModel(currentOperator.yhid, _etid);

                if (_obj != null)
                {
                    if (etm != null)
                    {
                        #region 儿童基本信息
                        jsondata.Add("etid", etm.etid);
                        jsondata.Add("xm", etm.xm);
                        jsondata.Add("xb", etm.xb);
                        jsondata.Add("csrq", etm.csrq);
                        jsondata.Add("sfz_lx", "身份证号码");
                        jsondata.Add("sfz_hm", etm.sfz_hm);
                        jsondata.Add("hkdz_arrdqid", etm.hkdz_arrdqid);
                        jsondata.Add("jtzz_arrdqid", etm.jtzz_arrdqid);
                        jsondata.Add("gsdwid", etm.gsdwid);
                        jsondata.Add("fq_xm", etm.fq_xm);
                        jsondata.Add("lxdh_fq", etm.lxdh_fq);
                        jsondata.Add("fq_csrq", etm.fq_csrq);
                        jsondata.Add("mq_xm", etm.mq_xm);
                        jsondata.Add("lxdh_mq", etm.lxdh_mq);
                        jsondata.Add("mq_csrq", etm.mq_csrq);
                        jsondata.Add("lxdh", etm.lxdh);
                        jsondata.Add("xsesc_sm", etm.xsesc_sm);
                        jsondata.Add("csqk", etm.csqk);
                        jsondata.Add("hjfl", etm.hjfl);
                        jsondata.Add("jsyy", etm.jsyy);
                        jsondata.Add("zx", etm.zx);
                        // `yc` and `cc` are left out when they still hold the byte default value,
                        // so the form shows them as blank.
                        if (etm.yc != eroStandComm.DefaultValue.DefaultValueForByte) jsondata.Add("yc", etm.yc);
                        if (etm.cc != eroStandComm.DefaultValue.DefaultValueForByte) jsondata.Add("cc", etm.cc);
                        jsondata.Add("fmfs", etm.fmfs);
                        // Parents' occupations and `tlsc` are added only when a basic-condition
                        // record exists for the child.
                        DataModels.ChildBasicCondition isexm = BusinessLogic.bSjetxsejbqk.GetModel(_etid, currentOperator.yhid);
                        if (isexm != null)
                        {
                            jsondata.Add("fq_zy", isexm.fq_zy);
                            jsondata.Add("mq_zy", isexm.mq_zy);
                            jsondata.Add("tlsc", isexm.tlsc);
                        }
                        // "已建档" only if an active `sj_etbj_jbzl` row with `jd`=1 exists for the
                        // child; otherwise "未建档".
                        object objjd = JDBGeneral.DbHelper.GetSingle("select top 1 etid from " + JDBGeneral.DbHelper._ET + ".dbo.sj_etbj_jbzl where etid='" + (requst["etid"] ?? "").Replace("'", "''") + "' and zt=0  and jd=1");
                        if (objjd != null)
                            jsondata.Add("jd", "已建档");
                        else
                            jsondata.Add("jd", "未建档");
                        #endregion

                        #region 高危随诊信息
                        if (!String.IsNullOrEmpty(_zaid))
                        {
                            DataModels.HighRiskCase2 model = BusinessLogic.bSjetbjzagwe.GetModel(currentOperator.yhid, _zaid);
                            if (model != null)
                            {
                                jsondata.Add("gwfj_mc", model.gwfj_mc);
                                jsondata.Add("gwfj_jb", model.gwfj_jb);
                                jsondata.Add("scsj", model.scsj);
                                jsondata.Add("scys", model.scys);
                                jsondata.Add("scdwmc", model.scdwmc);
                                jsondata.Add("zaid", model.zaid);

                                #region 高危复诊
                                // A missing or unknown `fzid` yields null, which selects the
                                // new-visit defaults below.
                                DataModels.FollowUpRecord2 gwefzmodel = BusinessLogic.bSjetbjzagwefz.GetModel(currentOperator.yhid, _fzid);
                                if (gwefzmodel != null)
                                {
                                    // All visit fields are merged over the object, so a visit
                                    // field with the same name as a child or case field replaces
                                    // it.
                                    jsondata.Merge(JObject.Parse(JGeneral.JsonHelper.SerializeObject(gwefzmodel)));

                                    // Each property is removed before being re-added because
                                    // `JObject.Add` throws on a duplicate name. Decimal default
                                    // values become "" so the form shows an empty box.
                                    jsondata.Remove("tz");
                                    if (gwefzmodel.tz != eroStandComm.DefaultValue.DefaultValueForDecimal) { jsondata.Add("tz", gwefzmodel.tz); }
                                    else { jsondata.Add("tz", ""); }
                                    jsondata.Remove("sc");
                                    if (gwefzmodel.sc != eroStandComm.DefaultValue.DefaultValueForDecimal) { jsondata.Add("sc", gwefzmodel.sc); }
                                    else { jsondata.Add("sc", ""); }

                                    // The boolean flags are removed so they can be re-added as
                                    // "是"/"否", the same text that `SaveXyGwedaFz` maps back to
                                    // true/false.
                                    jsondata.Remove("lybsc_stjc_sfy_yc");
                                    jsondata.Remove("lybsc_stjc_tfy_yc");
                                    jsondata.Remove("lybsc_stjc_rlfy_yc");
                                    jsondata.Remove("lybsc_yww_lqtt_yc");
                                    jsondata.Remove("lybsc_fww_tt_yc");
                                    jsondata.Remove("lybsc_fww_szzc_yc");
                                    jsondata.Remove("lybsc_jzl_zsz_yc");
                                    jsondata.Remove("lybsc_jzl_ysz_yc");
                                    jsondata.Remove("lybsc_jzl_zxz_yc");
                                    jsondata.Remove("lybsc_jzl_yxz_yc");
                                    jsondata.Remove("lybsc_yczs_yc");
                                    if (gwefzmodel.lybsc_stjc_sfy_yc) jsondata.Add("lybsc_stjc_sfy_yc", "是"); else jsondata.Add("lybsc_stjc_sfy_yc", "否");
                                    if (gwefzmodel.lybsc_stjc_tfy_yc) jsondata.Add("lybsc_stjc_tfy_yc", "是"); else jsondata.Add("lybsc_stjc_tfy_yc", "否");
                                    if (gwefzmodel.lybsc_stjc_rlfy_yc) jsondata.Add("lybsc_stjc_rlfy_yc", "是"); else jsondata.Add("lybsc_stjc_rlfy_yc", "否");
                                    if (gwefzmodel.lybsc_yww_lqtt_yc) jsondata.Add("lybsc_yww_lqtt_yc", "是"); else jsondata.Add("lybsc_yww_lqtt_yc", "否");
                                    if (gwefzmodel.lybsc_fww_tt_yc) jsondata.Add("lybsc_fww_tt_yc", "是"); else jsondata.Add("lybsc_fww_tt_yc", "否");
                                    if (gwefzmodel.lybsc_fww_szzc_yc) jsondata.Add("lybsc_fww_szzc_yc", "是"); else jsondata.Add("lybsc_fww_szzc_yc", "否");
                                    if (gwefzmodel.lybsc_jzl_zsz_yc) jsondata.Add("lybsc_jzl_zsz_yc", "是"); else jsondata.Add("lybsc_jzl_zsz_yc", "否");
                                    if (gwefzmodel.lybsc_jzl_ysz_yc) jsondata.Add("lybsc_jzl_ysz_yc", "是"); else jsondata.Add("lybsc_jzl_ysz_yc", "否");
                                    if (gwefzmodel.lybsc_jzl_zxz_yc) jsondata.Add("lybsc_jzl_zxz_yc", "是"); else jsondata.Add("lybsc_jzl_zxz_yc", "否");
                                    if (gwefzmodel.lybsc_jzl_yxz_yc) jsondata.Add("lybsc_jzl_yxz_yc", "是"); else jsondata.Add("lybsc_jzl_yxz_yc", "否");
                                    if (gwefzmodel.lybsc_yczs_yc) jsondata.Add("lybsc_yczs_yc", "是"); else jsondata.Add("lybsc_yczs_yc", "否");
                                }
                                else
                                {
                                    // Defaults for a new visit: today's time, the operator's
                                    // person id and unit id, and "未见异常" for each exam item.
                                    jsondata.Add("fzrq", DateTime.Now);
                                    jsondata.Add("fzys", currentOperator.ryid);
                                    jsondata.Add("fzdwid", currentOperator.dwid);
                                    jsondata.Add("lybsc_zz", "无");

                                    jsondata.Add("lybsc_stjc_sfy", "未见异常");
                                    jsondata.Add("lybsc_stjc_tfy", "未见异常");
                                    jsondata.Add("lybsc_stjc_rlfy", "未见异常");
                                    jsondata.Add("lybsc_yww_lqtt", "未见异常");
                                    jsondata.Add("lybsc_fww_tt", "未见异常");
                                    jsondata.Add("lybsc_jzl_zsz", "未见异常");
                                    jsondata.Add("lybsc_jzl_ysz", "未见异常");
                                    jsondata.Add("lybsc_jzl_zxz", "未见异常");
                                    jsondata.Add("lybsc_jzl_yxz", "未见异常");
                                    jsondata.Add("lybsc_yczs", "未见异常");
                                    jsondata.Add("lybsc_qt", "未见异常");
                                }
                                #endregion
                            }
                        }
                        #endregion
                    }
                }

                // Success is reported only while `strMsg` is still empty. If the child is not
                // found, that means an empty object with status 200.
                if (string.IsNullOrEmpty(strMsg))
                {
                    strCode = JGeneral.StatusCode._200; strMsg = "数据读取成功";
                    _json.Append(JGeneral.JsonHelper.SerializeObject(jsondata));
                }
            }
            catch (Exception ex)
            {
                strMsg = JGeneral.JString.ReplaceAll(ex.Message.ToString());
            }

            return JGeneral.JString.CallBackCode(strCode, strMsg, "data", _json.ToString().TrimEnd(new char[] { ',' }));
        }

        /// <summary>
        /// Checks a follow-up visit before saving and returns all problems joined into one string,
        /// or an empty string when the visit is valid. `b` is true for a new visit and false for an
        /// edit.
        /// </summary>
        private string xygweVal(bool b, DataModels.FollowUpRecord2 model)
        {
            StringBuilder sb = new StringBuilder();
            // An unset visit date still holds the null-date default value, and that counts as
            // missing.
            if (model.fzrq == eroStandComm.DefaultValue.DefaultValueForNullDate) { sb.Append("复诊日期不能为空!"); }
            if (string.IsNullOrEmpty(model.fzys)) { sb.Append("复诊医生不能为空!"); }
            if (string.IsNullOrEmpty(model.fzdwid)) { sb.Append("复诊医院不能为空!"); }

            // Only the calendar date counts. A visit dated tomorrow makes the comparison negative
            // and is rejected, while any time later today is allowed.
            if (DateTime.Compare(DateTime.Now.Date, model.fzrq.Date) < 0) { sb.Append("复诊日期不能大于当前日期!"); }

            // The duplicate check applies only to new visits and only when every earlier check has
            // passed, so it is skipped whenever other errors exist.
            if (b && string.IsNullOrEmpty(sb.ToString()))
            {
                // Matches on the same case and the same day. `convert(varchar(10),fzrq,120)` keeps
                // just yyyy-mm-dd, so two visits at different times on one day count as
                // duplicates.
                List<DataModels.FollowUpRecord2> modelfzlist = BusinessLogic.bSjetbjzagwefz.GetModelFilter(currentOperator.yhid, "    and zaid='" + (model.zaid ?? "").Replace("'", "''") + "' and convert(varchar(10),fzrq,120)='" + model.fzrq.ToString("yyyy-MM-dd") + "'");
                if (modelfzlist.Count > 0)
                {
                    sb.Append("该儿童当日已有随访记录存在!");
                }
            }
            // Edits must belong to the operator's unit or a unit under its jurisdiction, as
            // decided by `checkGxdw`.
            if (!b)
            {
                if (!BusinessLogic.bLoginCzy.checkGxdw(currentOperator, model.dwid)) { sb.Append("非本单位(辖区单位)数据不能修改"); }
            }
            return sb.ToString();
        }
        #endregion
    }
}
