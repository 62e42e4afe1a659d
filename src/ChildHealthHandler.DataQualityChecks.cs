/*
 * Serves data-quality endpoints for child health cards. One method merges a duplicate child card
 * into a kept card, and four return paged lists of cards or checkup records that break a quality
 * rule. Each public method checks the operator's permission through bLoginCzy.AppCheckOperator,
 * reads its inputs from requst, and reports through the shared strCode, strMsg and _json fields,
 * which JString.CallBackCode turns into the response string. The list methods build a where
 * fragment, work out the row window from page and pageSize, and pass table, columns, sort and
 * filter to JImportData.JGetDataSet. The two private helpers reduce client sort input to a
 * direction and a column name before it reaches that call.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Web;
using System.Web.SessionState;
using System.Text;
using System.Data;
using JGeneral;
using JDBGeneral;
using BusinessLogic;
using DataModels;
using System.Data.SqlClient;

namespace AppEtbj
{
    /// <summary>
    /// 驻场儿童卡片 接单制
    /// </summary>
    public partial class ChildHealthHandler
    {
        /// <summary>
        /// 合并卡
        /// </summary>
        /// <returns></returns>
        public string MergeChildCards2()
        {
            // Any exception thrown while loading models or building statements ends in the catch
            // below. The catch puts the message in strMsg and leaves strCode as it was.
            try
            {
                // Merging needs edit permission on sj_etbj_jbzl. strCode and strMsg go in by ref,
                // so whatever the check writes there is what gets returned when it fails.
                if (bLoginCzy.AppCheckOperator(currentOperator, "sj_etbj_jbzl", "edit", ref strCode, ref strMsg))
                {
                    // Collects every update statement of the merge so they run together as one
                    // batch at the end. Nothing is written to the database before that point.
                    ArrayList arrayList = new ArrayList();
                    // The blk values name the card that is kept and the hbk values name the card
                    // merged into it, as the messages set below show. Each card has a child id,
                    // and grid is read only for the kept card.
                    var blketid = requst["blketid"];
                    var blkgrid = requst["blkgrid"];

                    var hbketid = requst["hbketid"];
                    var hbkgrid = requst["hbkgrid"];


                    // Both the child record and the basic-info record are loaded for each card.
                    // These loads happen before the id checks further down.
                    ChildRecord smd_xse_blk = ChildInfoBusiness.GetModel(currentOperator.yhid, blketid);
                    ChildRecord smd_xse_hbk = ChildInfoBusiness.GetModel(currentOperator.yhid, hbketid);


                    ChildBasicInfo smd_etbj_blk = ChildBasicBusiness.GetModel(currentOperator.yhid, blketid);
                    ChildBasicInfo smd_etbj_hbk = ChildBasicBusiness.GetModel(currentOperator.yhid, hbketid);


                    // The checks run in order. A missing kept id is reported first and skips every
                    // merge step, and the message in strMsg then blocks the batch at the end.
                    if (string.IsNullOrEmpty(blketid))
                    {
                        strMsg = "未找到保留卡的儿童ID";
                    }
                    else
                    {
                        if (string.IsNullOrEmpty(hbketid))
                        {
                            strMsg = "未找到合并卡的儿童ID";
                        }
                        else
                        {
                            // The absorbed card is retired rather than deleted. zt set to 1 takes
                            // it out of the lists in this file, which all join on zt=0. The
                            // operator name with a suffix and the current time record who merged
                            // it and when.
                            smd_xse_hbk.zt = (byte)1;
                            smd_xse_hbk.scczyxm = currentOperator.xm + "被合并";
                            smd_xse_hbk.scrq = DateTime.Now;
                            arrayList.Add(ChildInfoBusiness.InsertUpdateSqlForValue(smd_xse_hbk));

                            smd_etbj_hbk.zt = (byte)1;
                            smd_etbj_hbk.scczyxm = currentOperator.xm + "被合并";
                            smd_etbj_hbk.scrq = DateTime.Now;
                            arrayList.Add(ChildBasicBusiness.InsertUpdateSqlForValue(smd_etbj_hbk));

                            // Health checkups of the absorbed child move to the kept card by
                            // rewriting both etid and grid. Each apostrophe in hbketid is doubled
                            // because the id sits inside a quoted SQL literal. No zt condition is
                            // added, so every checkup row with that etid is moved.
                            List<HealthCheckup> modelListjkjcBlk = ChildCheckBusiness.GetModelFilter(currentOperator.yhid, " and etid='" + hbketid.Replace("'", "''") + "'");
                            foreach (var model in modelListjkjcBlk)
                            {
                                model.etid = blketid;
                                model.grid = blkgrid;
                                arrayList.Add(ChildCheckBusiness.InsertUpdateSqlForValue(model));
                            }
                            // Home visit rows move the same way, with both etid and grid set to
                            // the kept card's values.
                            List<HomeVisitRecord> modelListjtfsBlk = FamilyFeedingService.GetModelFilter(currentOperator.yhid, " and etid='" + hbketid.Replace("'", "''") + "'");
                            foreach (var model in modelListjtfsBlk)
                            {
                                model.etid = blketid;
                                model.grid = blkgrid;
                                arrayList.Add(FamilyFeedingService.InsertUpdateSqlForValue(model));
                            }

                            // Hearing screening rows get only etid rewritten. No grid value is set
                            // on this model.
                            List<ScreeningRecord> modelList_sy = HearingScreeningService.GetModelFilter(currentOperator.yhid, " and etid='" + hbketid.Replace("'", "''") + "'");
                            foreach (var model in modelList_sy)
                            {
                                model.etid = blketid;
                                arrayList.Add(HearingScreeningService.InsertUpdateSqlForValue(model));
                            }



                            // Rows of sj_jtet_kb_ettj get only etid rewritten. This is the table
                            // the 在园体检 queries below read, so those exams appear under the kept
                            // child afterwards.
                            List<sj_jtet_kb_ettj> modelList_jtet_kk = ChildExamService.GetModelFilter(currentOperator.yhid, " and etid='" + hbketid.Replace("'", "''") + "'");
                            foreach (var model in modelList_jtet_kk)
                            {
                                model.etid = blketid;
                                arrayList.Add(ChildExamService.InsertUpdateSqlForValue(model));
                            }
                        }
                    }

                    // The batch runs only if strMsg is still empty. A failed id check, or any
                    // message left by AppCheckOperator, stops every statement in arrayList.
                    if (string.IsNullOrEmpty(strMsg))
                    {
                        // ExecuteSqlTranVal receives the same list and strMsg by ref. Only when it
                        // returns true is the list passed to ExecuteSqlTran and success reported.
                        // Otherwise strCode keeps its earlier value and strMsg holds whatever
                        // ExecuteSqlTranVal wrote.
                        if (DbHelper.ExecuteSqlTranVal(arrayList, ref strMsg))
                        {
                            DbHelper.ExecuteSqlTran(arrayList);
                            strMsg = "数据合并成功";
                            strCode = StatusCode._200;
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                // The exception text passes through JString.ReplaceAll before it goes back to the
                // client.
                strMsg = JString.ReplaceAll(ex.Message);
            }


            // This method appends nothing to _json, so data carries whatever the shared buffer
            // already held, with trailing commas trimmed.
            return JString.CallBackCode(strCode, strMsg, "data", _json.ToString().TrimEnd(','));
        }



        /// <summary>
        /// 儿童各省对接数据不一致
        /// </summary>
        /// <returns></returns>
        public string gsdErroret()
        {
            try
            {
                // Listing needs browse permission on sj_etbj_jbzl. If the check fails, nothing
                // below runs and the response carries what the check wrote to strCode and strMsg.
                if (bLoginCzy.AppCheckOperator(currentOperator, "sj_etbj_jbzl", "browse", ref strCode, ref strMsg))
                {

                    var lx = requst["lx"];
                    string strSql, nameString, dbStr = string.Empty;
                    DataSet dst = new DataSet();
                    DataSet dstCS = new DataSet();
                    var order = "desc";
                    var orderName = "xse.csrq";
                    var orderId = "xse.etid";

                    DataSet ds = new DataSet();
                    // Paging state lives in the shared fields _pageCurrent, _pageSize, rowStart
                    // and rowEnd. A missing page or pageSize leaves the values those fields
                    // already hold.
                    if (!string.IsNullOrEmpty(requst["page"]))
                    {
                        _pageCurrent = Convert.ToInt32(requst["page"]);
                    }
                    if (!string.IsNullOrEmpty(requst["pageSize"]))
                    {
                        // A pageSize of zero or less falls back to 1500 rows. A non-numeric page
                        // or pageSize makes Convert.ToInt32 throw, and the catch turns that into
                        // the returned message.
                        _pageSize = Convert.ToInt32(requst["pageSize"]);
                        if (_pageSize < 1)
                        {
                            _pageSize = 1500;
                        }
                        // Sort input is read only inside the pageSize branch and only when
                        // sortOrder is present. The direction is reduced to asc or desc and the
                        // column to letters, digits, underscores and dots before either reaches
                        // the query.
                        if (!string.IsNullOrEmpty(requst["sortOrder"]))
                        {
                            order = SanitizeSortDirection(requst["sortOrder"]);
                            orderName = SanitizeSortColumn(requst["sortName"]);
                        }
                    }
                    // The window is 1-based and inclusive. Page 3 with pageSize 20 gives rowStart
                    // 41 and rowEnd 60, and page 1 gives 1 to 20.
                    if (_pageCurrent > 0)
                    {
                        rowStart = ((_pageCurrent - 1) * _pageSize + 1);
                        rowEnd = (_pageCurrent * _pageSize);
                    }

                    var whereStr = new StringBuilder();

                    // The requested dqid is first mapped through RegionBusiness.GetDqid and then
                    // loaded for this user. If no region is found, no region condition is added
                    // and the list covers every region.
                    var dqid = requst["dqid"];
                    if (!string.IsNullOrEmpty(dqid))
                    {
                        dqid = RegionBusiness.GetDqid(requst["dqid"]);
                        AdminRegion dqmodel = RegionBusiness.GetModel(currentOperator.yhid, dqid);
                        if (dqmodel != null)
                        {
                            // ShorDqid shortens the region id to a prefix, and the LIKE with a
                            // trailing % keeps every child whose gsd_dqid starts with it. Quotes
                            // in these where fragments are written doubled, and a condition added
                            // or edited here must follow the same doubling.
                            var dq = JString.ShorDqid(dqmodel.dqid);
                            whereStr.Append(" and xse.gsd_dqid like ''" + dq + "%''");
                        }
                    }
                    // This is the rule the list reports: a gsd_dqid shorter than 12 characters. It
                    // is added whether or not a region was chosen.
                    whereStr.Append(" and len( xse.gsd_dqid )<12");

                    // Returns four jbzl fields plus every sj_et_xse column. The tables join on
                    // etid and both sides must have zt=0, so a card retired by the merge drops
                    // out.
                    nameString = "jbzl.jdrq,jbzl.jdyy,jbzl.kh,jbzl.jdys,  xse.*";
                    dbStr = DbHelper._ET + ".dbo.sj_et_xse xse inner join " + DbHelper._ET + ".dbo.sj_etbj_jbzl jbzl on xse.etid=jbzl.etid and jbzl.zt=0 and xse.zt=0";

                    // JGetDataSet takes the key column, the table expression, the select list, the
                    // row window, the sort and the where fragment. Every condition in that
                    // fragment begins with " and".
                    dst = JDBGeneral.JImportData.JGetDataSet(orderId, dbStr, nameString, rowStart, rowEnd, orderName, order, whereStr.ToString());
                    dst.Dispose();
                    _json.Append(JGeneral.JString.DataSetToDataGrid(dst));          //绑定数据到单元Grid
                    strCode = StatusCode._200;
                    strMsg = "数据获取成功";

                }
            }
            catch (Exception ex)
            {
                strMsg = JString.ReplaceAll(ex.Message.ToString());
            }
            return JString.CallBackCode(strCode, strMsg, "data", _json.ToString().TrimEnd(','));
        }

        /// <summary>
        /// 查看检查数据
        /// </summary>
        public string GetCheckupRecords()
        {
            try
            {
                // These checkup lists need browse permission on sj_et_xse instead of sj_etbj_jbzl.
                if (bLoginCzy.AppCheckOperator(currentOperator, "sj_et_xse", "browse", ref strCode, ref strMsg))
                {

                    var lx = requst["lx"];
                    string strSql = string.Empty, nameString = string.Empty, dbStr = string.Empty;
                    DataSet dst = new DataSet();
                    DataSet dstCS = new DataSet();
                    var order = "desc";
                    var orderName = "xse.csrq";
                    var orderId = "xse.etid";
                    string ksrq = string.Empty, jzrq = string.Empty;
                    DataSet ds = new DataSet();
                    if (!string.IsNullOrEmpty(requst["page"]))
                    {
                        _pageCurrent = Convert.ToInt32(requst["page"]);
                    }
                    if (!string.IsNullOrEmpty(requst["pageSize"]))
                    {
                        _pageSize = Convert.ToInt32(requst["pageSize"]);
                        if (_pageSize < 1)
                        {
                            _pageSize = 1500;
                        }
                        if (!string.IsNullOrEmpty(requst["sortOrder"]))
                        {
                            order = SanitizeSortDirection(requst["sortOrder"]);
                            orderName = SanitizeSortColumn(requst["sortName"]);
                        }
                    }
                    if (_pageCurrent > 0)
                    {
                        rowStart = ((_pageCurrent - 1) * _pageSize + 1);
                        rowEnd = (_pageCurrent * _pageSize);
                    }

                    var whereStr = new StringBuilder();

                    //省市查询
                    var dqid = requst["dqid"];

                    if (!string.IsNullOrEmpty(dqid))
                    {
                        dqid = RegionBusiness.GetDqid(requst["dqid"]);
                        AdminRegion dqmodel = RegionBusiness.GetModel(currentOperator.yhid, dqid);
                        if (dqmodel != null)
                        {
                            var dq = JString.ShorDqid(dqmodel.dqid);
                            whereStr.Append(" and xse.gsd_dqid like ''" + dq + "%''");
                        }
                    }



                    // A check category is required. Without jclb the method returns at once with a
                    // prompt message, and no query runs.
                    if (!string.IsNullOrEmpty(requst["jclb"]))
                    {
                        // Three category texts are handled, and both health-check names share one
                        // branch. Each branch sets its own join and select list, and the date
                        // column differs: jkjc.rq here and ettj.tjrq for 在园体检.
                        switch (requst["jclb"])
                        {
                            case "健康检查":
                            case "健康体检":
                                {
                                    // rq1 and rq2 are converted from GMT with GMTToLocal. The
                                    // ToString of each result becomes the literal compared with
                                    // rq, and both bounds are inclusive.
                                    if (!string.IsNullOrEmpty(requst["rq1"]))
                                        ksrq = JString.GMTToLocal(requst["rq1"]).ToString();
                                    if (!string.IsNullOrEmpty(requst["rq2"]))
                                        jzrq = JString.GMTToLocal(requst["rq2"]).ToString();
                                    if (!string.IsNullOrEmpty(ksrq))
                                    {
                                        whereStr.Append(" and jkjc.rq>=''" + ksrq + "''");
                                    }
                                    if (!string.IsNullOrEmpty(jzrq))
                                    {
                                        whereStr.Append(" and jkjc.rq<=''" + jzrq + "''");
                                    }
                                    // The list shows duplicates: only children with more than one
                                    // row in sj_etbj_jkjc are kept. The subquery counts every row
                                    // of that table whatever its zt, while the join shows only
                                    // zt=0 rows.
                                    whereStr.Append(" and jkjc.etid IN (SELECT etid FROM " + DbHelper._ET + ".dbo.sj_etbj_jkjc  GROUP BY etid HAVING COUNT(*) > 1 )");

                                    dbStr = DbHelper._ET + ".dbo.sj_et_xse xse inner join " + DbHelper._ET + ".dbo.sj_etbj_jkjc jkjc on xse.etid=jkjc.etid and jkjc.zt=0 and xse.zt=0";
                                    // sbh is a constant column in the result. The remaining names
                                    // are the grid columns returned for this category.
                                    nameString = " '''' as sbh,xse.xm,xse.xb,xse.csrq,xse.fq_xm,xse.mq_xm,jkjc.rq as jcrq,jcdwmc,jcys,xse.gsd_dqfhmc,xse.hkdz_dqfhmc,xse.hkdz_mx,xse.jtzz_dqfhmc,xse.jtzz_mx ";
                                }
                                break;

                            case "在园体检":
                                {
                                    if (!string.IsNullOrEmpty(requst["rq1"]))
                                        ksrq = JString.GMTToLocal(requst["rq1"]).ToString();
                                    if (!string.IsNullOrEmpty(requst["rq2"]))
                                        jzrq = JString.GMTToLocal(requst["rq2"]).ToString();
                                    if (!string.IsNullOrEmpty(ksrq))
                                    {
                                        whereStr.Append(" and ettj.tjrq>=''" + ksrq + "''");
                                    }
                                    if (!string.IsNullOrEmpty(jzrq))
                                    {
                                        whereStr.Append(" and ettj.tjrq<=''" + jzrq + "''");
                                    }
                                    // The kindergarten id is an exact match. Each apostrophe in it
                                    // is replaced with four, in line with the doubled quotes
                                    // around the literal.
                                    if (!string.IsNullOrEmpty(requst["yeyid"]))
                                    {
                                        whereStr.Append(" and ettj.yeyid = ''" + requst["yeyid"].Replace("'", "''''") + "''");
                                    }
                                    // The same duplicate rule is applied to sj_jtet_kb_ettj: a
                                    // child is listed only if it has more than one row there.
                                    whereStr.Append(" and ettj.etid IN (SELECT etid FROM " + DbHelper._ET + ".dbo.sj_jtet_kb_ettj  GROUP BY etid HAVING COUNT(*) > 1 )");
                                    dbStr = DbHelper._ET + ".dbo.sj_et_xse xse inner join " + DbHelper._ET + ".dbo.sj_jtet_kb_ettj ettj on xse.etid=ettj.etid and ettj.zt=0 and xse.zt=0";
                                    // Unlike the health-check branch, jcys_zj keeps its own name.
                                    // bjmc and bjlb come back as bj and bh next to yeymc.
                                    nameString = " '''' as sbh,xse.xm,xse.xb,xse.csrq,xse.fq_xm,xse.mq_xm,ettj.tjrq as jcrq,jcdwmc,jcys_zj,xse.gsd_dqfhmc,xse.hkdz_dqfhmc,xse.hkdz_mx,xse.jtzz_dqfhmc,xse.jtzz_mx,ettj.yeymc,ettj.bjmc as bj,ettj.bjlb as bh ";
                                }
                                break;
                        }

                    }
                    else
                    {
                        strMsg = "请选择检查类别";
                        return JString.CallBackCode(strCode, strMsg, "data", _json.ToString().TrimEnd(','));
                    }
                    // The name filter is a prefix match on xse.xm for both categories, with
                    // apostrophes quadrupled like the other text inputs.
                    if (!string.IsNullOrEmpty(requst["xm"]))
                    {
                        whereStr.Append(" and xse.xm like ''" + requst["xm"].Replace("'", "''''") + "%''");
                    }
                    dst = JDBGeneral.JImportData.JGetDataSet(orderId, dbStr, nameString, rowStart, rowEnd, orderName, order, whereStr.ToString());
                    dst.Dispose();
                    // The grid text is appended to the shared _json buffer, which the return below
                    // places under the data key.
                    _json.Append(JGeneral.JString.DataSetToDataGrid(dst));
                    strCode = StatusCode._200;
                    strMsg = "数据获取成功";

                }
            }
            catch (Exception ex)
            {
                strMsg = JString.ReplaceAll(ex.Message.ToString());
            }

            return JString.CallBackCode(strCode, strMsg, "data", _json.ToString().TrimEnd(','));
        }

        /// <summary>
        /// 应干预而未干预
        /// </summary>
        public string GetIncompleteEvaluations()
        {
            try
            {
                // Browse permission on sj_et_xse is required, as for the checkup list above.
                if (bLoginCzy.AppCheckOperator(currentOperator, "sj_et_xse", "browse", ref strCode, ref strMsg))
                {

                    var lx = requst["lx"];
                    string strSql = string.Empty, nameString = string.Empty, dbStr = string.Empty;
                    DataSet dst = new DataSet();
                    DataSet dstCS = new DataSet();
                    var order = "desc";
                    var orderName = "xse.csrq";
                    var orderId = "xse.etid";
                    string ksrq = string.Empty, jzrq = string.Empty;
                    DataSet ds = new DataSet();
                    if (!string.IsNullOrEmpty(requst["page"]))
                    {
                        _pageCurrent = Convert.ToInt32(requst["page"]);
                    }
                    if (!string.IsNullOrEmpty(requst["pageSize"]))
                    {
                        _pageSize = Convert.ToInt32(requst["pageSize"]);
                        if (_pageSize < 1)
                        {
                            _pageSize = 1500;
                        }
                        if (!string.IsNullOrEmpty(requst["sortOrder"]))
                        {
                            order = SanitizeSortDirection(requst["sortOrder"]);
                            orderName = SanitizeSortColumn(requst["sortName"]);
                        }
                    }
                    if (_pageCurrent > 0)
                    {
                        rowStart = ((_pageCurrent - 1) * _pageSize + 1);
                        rowEnd = (_pageCurrent * _pageSize);
                    }


                    var whereStr = new StringBuilder();

                    //省市查询
                    var dqid = requst["dqid"];
                    if (!string.IsNullOrEmpty(dqid))
                    {
                        dqid = RegionBusiness.GetDqid(requst["dqid"]);
                        AdminRegion dqmodel = RegionBusiness.GetModel(currentOperator.yhid, dqid);
                        if (dqmodel != null)
                        {
                            var dq = JString.ShorDqid(dqmodel.dqid);
                            whereStr.Append(" and xse.gsd_dqid like ''" + dq + "%''");
                        }
                    }



                    // Both branches alias their checkup table as jkjc, even sj_jtet_kb_ettj. This
                    // lets the evaluation condition appended after the switch apply to whichever
                    // table was joined. No duplicate restriction or name filter is used here.
                    if (!string.IsNullOrEmpty(requst["jclb"]))
                    {
                        switch (requst["jclb"])
                        {
                            case "健康检查":
                            case "健康体检":
                                {
                                    if (!string.IsNullOrEmpty(requst["rq1"]))
                                        ksrq = JString.GMTToLocal(requst["rq1"]).ToString();
                                    if (!string.IsNullOrEmpty(requst["rq2"]))
                                        jzrq = JString.GMTToLocal(requst["rq2"]).ToString();
                                    if (!string.IsNullOrEmpty(ksrq))
                                    {
                                        whereStr.Append(" and jkjc.rq>=''" + ksrq + "''");
                                    }
                                    if (!string.IsNullOrEmpty(jzrq))
                                    {
                                        whereStr.Append(" and jkjc.rq<=''" + jzrq + "''");
                                    }
                                    // jcdwid is a prefix match on the checking unit id, with
                                    // apostrophes quadrupled.
                                    if (!string.IsNullOrEmpty(requst["jcdwid"]))
                                    {
                                        whereStr.Append(" and jkjc.jcdwid like ''" + requst["jcdwid"].Replace("'", "''''") + "%''");
                                    }
                                    dbStr = DbHelper._ET + ".dbo.sj_et_xse xse inner join " + DbHelper._ET + ".dbo.sj_etbj_jkjc jkjc on xse.etid=jkjc.etid and jkjc.zt=0 and xse.zt=0";
                                    nameString = "'''' as sbh,xse.xm,xse.xb,xse.csrq,xse.fq_xm,xse.mq_xm,jkjc.rq as jcrq,jcdwmc,jcys,xse.gsd_dqfhmc,xse.hkdz_dqfhmc,xse.hkdz_mx,xse.jtzz_dqfhmc,xse.jtzz_mx, sc_lcpj1,sc_lcpj2,tz_lcpj1,tz_lcpj2,sgtz_lcpj1,sgtz_lcpj2 ";
                                }
                                break;

                            case "在园体检":
                                {
                                    if (!string.IsNullOrEmpty(requst["rq1"]))
                                        ksrq = JString.GMTToLocal(requst["rq1"]).ToString();
                                    if (!string.IsNullOrEmpty(requst["rq2"]))
                                        jzrq = JString.GMTToLocal(requst["rq2"]).ToString();
                                    if (!string.IsNullOrEmpty(ksrq))
                                    {
                                        // For 在园体检 the dates bound tjrq, because that table's exam
                                        // date column is tjrq rather than rq.
                                        whereStr.Append(" and jkjc.tjrq>=''" + ksrq + "''");
                                    }
                                    if (!string.IsNullOrEmpty(jzrq))
                                    {
                                        whereStr.Append(" and jkjc.tjrq<=''" + jzrq + "''");
                                    }
                                    if (!string.IsNullOrEmpty(requst["yeyid"]))
                                    {
                                        whereStr.Append(" and jkjc.yeyid = ''" + requst["yeyid"].Replace("'", "''''") + "''");
                                    }
                                    if (!string.IsNullOrEmpty(requst["jcdwid"]))
                                    {
                                        whereStr.Append(" and jkjc.jcdwid like ''" + requst["jcdwid"].Replace("'", "''''") + "%''");
                                    }
                                    dbStr = DbHelper._ET + ".dbo.sj_et_xse xse inner join " + DbHelper._ET + ".dbo.sj_jtet_kb_ettj jkjc on xse.etid=jkjc.etid and jkjc.zt=0 and xse.zt=0";
                                    // jcys_zj is renamed jcys so that both categories return the
                                    // same column names.
                                    nameString = "'''' as sbh,xse.xm,xse.xb,xse.csrq,xse.fq_xm,xse.mq_xm,jkjc.tjrq as jcrq,jcdwmc,jcys_zj as jcys,xse.gsd_dqfhmc,xse.hkdz_dqfhmc,xse.hkdz_mx,xse.jtzz_dqfhmc,xse.jtzz_mx, sc_lcpj1,sc_lcpj2,tz_lcpj1,tz_lcpj2,sgtz_lcpj1,sgtz_lcpj2 ";
                                }
                                break;
                        }
                        // A row is listed when any one of the six evaluation columns, sc_lcpj1
                        // through sgtz_lcpj2, is null or empty. isnull maps null to an empty
                        // literal before the comparison. For example, a row with every value
                        // filled except tz_lcpj2 is still returned.
                        whereStr.Append(" and (isnull(jkjc.sc_lcpj1,'''')='''' or isnull(jkjc.sc_lcpj2,'''')='''' or isnull(jkjc.tz_lcpj1,'''')=''''  or isnull(jkjc.tz_lcpj2,'''')='''' or isnull(jkjc.sgtz_lcpj1,'''')=''''  or isnull(jkjc.sgtz_lcpj2,'''')=''''  )");
                    }
                    else
                    {
                        // Without jclb there is no table to join, so the method returns the prompt
                        // right away.
                        strMsg = "请选择检查类别";
                        return JString.CallBackCode(strCode, strMsg, "data", _json.ToString().TrimEnd(','));
                    }

                    dst = JDBGeneral.JImportData.JGetDataSet(orderId, dbStr, nameString, rowStart, rowEnd, orderName, order, whereStr.ToString()); 
                    dst.Dispose();
                    _json.Append(JGeneral.JString.DataSetToDataGrid(dst));          //绑定数据到单元Grid
                    strCode = StatusCode._200;
                    strMsg = "数据获取成功";

                }
            }
            catch (Exception ex)
            {
                strMsg = JString.ReplaceAll(ex.Message.ToString());
            }

            return JString.CallBackCode(strCode, strMsg, "data", _json.ToString().TrimEnd(','));
        }

        /// <summary>
        /// 户籍分类未填写的儿童
        /// </summary>
        /// <returns></returns>
        public string GetHouseholdSummary()
        {
            try
            {
                // Browse permission on sj_et_xse gates this list.
                if (bLoginCzy.AppCheckOperator(currentOperator, "sj_et_xse", "browse", ref strCode, ref strMsg))
                {

                    var lx = requst["lx"];
                    string strSql, nameString, dbStr, efilds = string.Empty;
                    DataSet dst = new DataSet();
                    DataSet dstCS = new DataSet();
                    var order = "desc";
                    var orderName = "xse.csrq";
                    var orderId = "xse.etid";

                    string ksrq, jzrq, total = string.Empty;
                    // total starts at 50 and is replaced by the request value when one is given.
                    total = "50";
                    DataSet ds = new DataSet();
                    if (!string.IsNullOrEmpty(requst["page"]))
                    {
                        _pageCurrent = Convert.ToInt32(requst["page"]);
                    }
                    if (!string.IsNullOrEmpty(requst["pageSize"]))
                    {
                        _pageSize = Convert.ToInt32(requst["pageSize"]);
                        if (_pageSize < 1)
                        {
                            _pageSize = 1500;
                        }
                        if (!string.IsNullOrEmpty(requst["sortOrder"]))
                        {
                            order = SanitizeSortDirection(requst["sortOrder"]);
                            orderName = SanitizeSortColumn(requst["sortName"]);
                        }
                    }
                    if (_pageCurrent > 0)
                    {
                        rowStart = ((_pageCurrent - 1) * _pageSize + 1);
                        rowEnd = (_pageCurrent * _pageSize);
                    }


                    var whereStr = new StringBuilder();

                    //省市查询
                    var dqid = requst["dqid"];
                    if (!string.IsNullOrEmpty(dqid))
                    {
                        dqid = RegionBusiness.GetDqid(requst["dqid"]);
                        AdminRegion dqmodel = RegionBusiness.GetModel(currentOperator.yhid, dqid);
                        if (dqmodel != null)
                        {
                            var dq = JString.ShorDqid(dqmodel.dqid);
                            whereStr.Append(" and xse.gsd_dqid like ''" + dq + "%''");
                        }
                    }

                    if (!string.IsNullOrEmpty(requst["total"]))
                    {
                        total = requst["total"];
                    }

                    // The rule checked is that hkfl is null or empty, with isnull turning null
                    // into an empty literal first.
                    whereStr.Append(" and isnull(xse.hkfl,'''')='''' ");

                    dbStr = DbHelper._ET + ".dbo.sj_et_xse xse inner join " + DbHelper._ET + ".dbo.sj_etbj_jbzl jbzl on xse.etid=jbzl.etid and jbzl.zt=0 and xse.zt=0";
                    // Every sj_et_xse column is returned with kh, jdrq and jdyy from the joined
                    // jbzl row. Only rows with zt=0 on both tables count.
                    nameString = "xse.*,jbzl.kh,jbzl.jdrq,jbzl.jdyy ";

                    dst = JDBGeneral.JImportData.JGetDataSet(orderId, dbStr, nameString, rowStart, rowEnd, orderName, order, whereStr.ToString()); 
                    dst.Dispose();
                    _json.Append(JGeneral.JString.DataSetToDataGrid(dst));          //绑定数据到单元Grid
                    strCode = StatusCode._200;
                    strMsg = "数据获取成功";

                }
            }
            catch (Exception ex)
            {
                strMsg = JString.ReplaceAll(ex.Message.ToString());
            }
            return JString.CallBackCode(strCode, strMsg, "data", _json.ToString().TrimEnd(','));
        }

        /// <summary>
        /// Returns asc only when the trimmed value equals asc with case ignored, so " ASC " becomes
        /// asc. Null, empty or any other text, such as descending, gives desc.
        /// </summary>
        private static string SanitizeSortDirection(string value)
        {
            return "asc".Equals(value == null ? null : value.Trim(), StringComparison.OrdinalIgnoreCase) ? "asc" : "desc";
        }

        /// <summary>
        /// Keeps only letters, digits, underscores and dots and drops every other character, so
        /// "xse.csrq desc" becomes "xse.csrqdesc". Null stays null and is passed on as orderName.
        /// Text with no allowed characters yields an empty string. char.IsLetterOrDigit also
        /// accepts non-ASCII letters.
        /// </summary>
        private static string SanitizeSortColumn(string value)
        {
            if (value == null) return null;
            var builder = new StringBuilder();
            foreach (var ch in value)
            {
                if (char.IsLetterOrDigit(ch) || ch == '_' || ch == '.') builder.Append(ch);
            }
            return builder.ToString();
        }

    }
}
