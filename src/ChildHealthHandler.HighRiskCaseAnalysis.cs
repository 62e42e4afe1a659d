/*
 * Serves three request handlers on the partial ChildHealthHandler: a paged, filtered listing of
 * high-risk child case records (gweza), a paged appointment query for the current operator, and
 * the group and item detail of one appointment. Each handler reads its inputs from requst and
 * writes into fields shared across the class: _pageCurrent, _pageSize, rowStart and rowEnd for
 * paging, _json for the payload, and strCode and strMsg for status. It then returns them through
 * JString.CallBackCode. Filter text is built as a chain of " and ..." clauses and handed to
 * JImportData.JGetDataSet together with a key column, table expression, column list, row range and
 * sort.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Text;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;
using JGeneral;
using Newtonsoft.Json.Linq;
using AppInterFace;
using BusinessLogic;
using DataModels;
using JDBGeneral;
using System.Data.SqlClient;
namespace AppEtbj
{
    public partial class ChildHealthHandler
    {
        #region 个儿档案统计分析
        /// <summary>
        /// 个儿档案统计分析
        /// </summary>
        public string BrowseExamRecords()
        {
            try
            {
                // Data is read only when the operator check passes. Otherwise strCode and strMsg
                // come back through ref, nothing is appended to _json, and the method falls
                // straight through to the return.
                if (bLoginCzy.AppCheckOperator(currentOperator, "sj_etbj_jkjc", "browse", ref strCode, ref strMsg))
                {
                    string sortorder = "desc";  //asc正序，desc倒序
                    string sortname = "gweza.jdrq";//排序列名
                    // The key column handed to JGetDataSet alongside the table and row range; both
                    // query variants below use it.
                    string strXxCloumn = "gweza.gwezaid";
                    //获取分页参数
                    //获取当前的页码
                    if (!string.IsNullOrEmpty(requst["page"]))
                    {
                        // Convert.ToInt32 throws on non-numeric text, so a bad page value ends up
                        // in the catch block and its message becomes strMsg.
                        _pageCurrent = Convert.ToInt32(requst["page"]);

                    }

                    //获取每页记录数，
                    //获取排序方式，
                    //获取排序列名
                    if (!string.IsNullOrEmpty(requst["rows"]))
                    {
                        // A rows value below 1 falls back to 50. The sort parameters are read only
                        // inside this block, so a request without rows keeps the default sort of
                        // gweza.jdrq desc.
                        _pageSize = Convert.ToInt32(requst["rows"]);
                        if (_pageSize < 1)
                        {
                            _pageSize = 50;
                        }

                        // The requested sort replaces the default only when IsSafeSingleColumnSort
                        // accepts both values; a rejected pair leaves the default in place.
                        if (!string.IsNullOrEmpty(requst["sortOrder"]) && IsSafeSingleColumnSort(requst["sortOrder"], requst["sortName"]))
                        {
                            sortorder = requst["sortOrder"];
                            sortname = requst["sortName"];
                        }
                    }

                    // Page 3 with 50 rows gives rowStart (3-1)*50+1 = 101 and rowEnd 3*50 = 150.
                    // When page is missing or not positive, rowStart and rowEnd keep whatever
                    // values the fields already hold.
                    if (_pageCurrent > 0)
                    {
                        rowStart = (_pageCurrent - 1) * _pageSize + 1;
                        rowEnd = _pageCurrent * _pageSize;
                    }

                    // ly picks both the source filter added below and which table expression the
                    // query runs against.
                    string ly=requst["ly"];

                    // Column list for the plain table expression. The kindergarten name, class
                    // name and class number come back blank, and bxhj is derived from the child's
                    // hjfl. The gwys subquery joins the case's active risk-factor rows into one
                    // string, each followed by a semicolon.
                    string strSColumn = @"gweza.gwezaid as zaid,xse.xm,xse.xb,CONVERT(varchar,gweza.jdrq,23) as larq,gweza.sznl,'' as yeymc,'' as bjmc,'' as bh,
case when  xse.hjfl='户籍' then '是' else '否' end as bxhj,gweza.jddwmc,gweza.jdys,gweza.ly,xse.fq_xm,xse.mq_xm,
xse.lxdh,xse.hkdz_dqfhmc+ISNULL(xse.hkdz_mx,'') as hkd,xse.jtzz_dqfhmc+ISNULL(xse.jtzz_mx,'') as jtzz,case when  gweza.zg=1 then '是' else '否' end as zg,
case when gweza.ja=1 then CONVERT(varchar,gweza.jarq,23) else '' end as jarq,
CONVERT(varchar,xse.csrq,23) as csrq,( 
select replace(gwys,'<gwys>','')+';'  from   "
    +DbHelper._ET+@".dbo.sj_etbj_gweza_gwys where gwezaid=gweza.gwezaid  and zt=0 FOR XML PATH('')) as gwys ,
CONVERT(varchar,sfjl.rq,23) as sfrq,sfjl.jbzd,sfjl.zdjy,sfdwmc,sfys ";

                    // Children inner-joined to their cases, plus a left join to the newest
                    // follow-up row per case (row_number ordered by yyrq desc, keeping rowid 1). A
                    // case therefore yields at most one row, and its follow-up columns are null
                    // when it has no follow-up.
                    string strSystable = DbHelper._ET+ @".dbo.sj_et_xse xse inner join " + DbHelper._ET+@".dbo.sj_etbj_gweza gweza 
on xse.etid=gweza.etid left join  
(select row_number() over (PARTITION by gwezaid order by yyrq desc) 
as rowid,* from "+DbHelper._ET+".dbo.sj_etbj_gweza_sfjl where zt=0) as sfjl  on sfjl.gwezaid=gweza.gwezaid  and  sfjl.rowid=1   ";
                
                
                                     // Uses the same aliases as strSColumn, but fills yeymc, bjmc
                                     // and bh from the kindergarten and class joins and takes bxhj
                                     // from the bxhj column. Because the aliases match, the two
                                     // result tables can be merged column for column.
                                     string strXxColumn = @"gweza.gwezaid as zaid,xse.xm,xse.xb,CONVERT(varchar,gweza.jdrq,23) as larq,gweza.sznl,yey.mc as yeymc,
bj.mc as bjmc,bj.bh,case when  bxhj=1 then '是' else '否' end as bxhj,gweza.jddwmc,gweza.jdys,gweza.ly,xse.fq_xm,xse.mq_xm,
xse.lxdh,xse.hkdz_dqfhmc+ISNULL(xse.hkdz_mx,'') as hkd,xse.jtzz_dqfhmc+ISNULL(xse.jtzz_mx,'') as jtzz,case when  gweza.zg=1 then '是' else '否' end as zg,
case when gweza.ja=1 then CONVERT(varchar,gweza.jarq,23) else '' end as jarq,
CONVERT(varchar,xse.csrq,23) as csrq,( 
select replace(gwys,'<gwys>','')+';'  from   "
    +DbHelper._ET+@".dbo.sj_etbj_gweza_gwys where gwezaid=gweza.gwezaid  and zt=0 FOR XML PATH('')) as gwys ,
CONVERT(varchar,sfjl.rq,23) as sfrq,sfjl.jbzd,sfjl.zdjy,sfdwmc,sfys ";

                    // Adds an inner join to the active collective-exam row whose sjid equals the
                    // case's dybid, so only cases created from such a row appear. The kindergarten
                    // and class are left-joined and stay null when missing.
                    string strXxtable = DbHelper._ET+@".dbo.sj_et_xse xse inner join " +DbHelper._ET+@".dbo.sj_etbj_gweza gweza 
on xse.etid=gweza.etid  inner join "+DbHelper._ET+@".dbo.sj_jtet_kb_ettj ettj on ettj.sjid=gweza.dybid and 
ettj.etid=xse.etid and ettj.zt=0 left join "+DbHelper._ET+@".dbo.sj_jtet_yey yey on yey.yeyid=ettj.yeyid  and yey.zt=0
left join "+DbHelper._ET+@".dbo.sj_jtet_bj bj on bj.bjid=ettj.bjid and bj.yeyid=yey.yeyid   and bj.zt=0
left join  
(select row_number() over (PARTITION by gwezaid order by yyrq desc) 
as rowid,* from "+DbHelper._ET+".dbo.sj_etbj_gweza_sfjl where zt=0) as sfjl  on sfjl.gwezaid=gweza.gwezaid  and  sfjl.rowid=1   ";


                    //增加查询条件拼接
                    string strWhere = SelectgweglWhere();

                    // Each known ly value narrows by the case's source table. Any other value adds
                    // no source condition.
                    if (ly=="健康体检")
                    {
                        strWhere += " and gweza.dyb ='sj_etbj_jkjc'";
                    }
                   else if (ly == "集体儿童")
                    {
                        strWhere += " and gweza.dyb ='sj_jtet_kb_ettj'";
                    }

                    else if (ly == "入园体检")
                    {
                        // The tjlb conditions refer to the ettj alias, which exists only in
                        // strXxtable. That is why these ly values are exactly the ones routed to
                        // strXxtable below.
                        strWhere += " and gweza.dyb ='sj_jtet_kb_ettj' and ettj.tjlb='入园体检'";
                    }
                    else if (ly == "在园体检")
                    {
                        strWhere += " and gweza.dyb ='sj_jtet_kb_ettj' and ettj.tjlb='在园体检'";
                    }
                    else if(ly=="自主添加") {
                        // Cases with no dyb value are the ones not tied to any source record.
                        strWhere += " and gweza.dyb is null";
                    }
                    
                    

                    DataSet dataSet = new DataSet();
                    DataSet dataSet2 = new DataSet();
                    // The collective-child sources query the joined table directly, so their
                    // kindergarten and class columns are filled.
                    if (ly == "集体儿童"|| ly == "入园体检" || ly=="在园体检")
                    { 
                        dataSet= JImportData.JGetDataSet(strXxCloumn, strXxtable, strXxColumn, rowStart, rowEnd, sortname, sortorder, strWhere);
                        dataSet.Dispose();
                    }
                   else if (string.IsNullOrEmpty(ly)||ly=="不限")
                    {
                        // With no source chosen, the page comes from the plain table so that cases
                        // without an exam row are still listed. The kindergarten columns are then
                        // filled in by a second query.
                        dataSet = JImportData.JGetDataSet(strXxCloumn, strSystable, strSColumn, rowStart, rowEnd, sortname, sortorder, strWhere);
                        dataSet.Dispose();

                        DataTable dtS = dataSet.Tables[0];
                        // The primary key on zaid lets the Merge below match incoming rows to this
                        // page's rows by case id.
                        dtS.PrimaryKey = new DataColumn[] { dtS.Columns["zaid"] };
                        if (dtS.Rows.Count > 0)
                        {
                            // Builds a quoted, escaped id list from the page; ids A and B give
                            // 'A','B'.
                            string strIds = string.Join(",", dtS.Rows.Cast<DataRow>().Select(r => "'" + EscapeSqlText(Convert.ToString(r["zaid"])) + "'").ToArray());
                            // Reruns the filter on the joined table, limited to this page's ids,
                            // with range 1..count so every match fits in one call. Page rows with
                            // no exam match keep their blank kindergarten columns.
                            dataSet2 = JImportData.JGetDataSet(strXxCloumn, strXxtable, strXxColumn, 1, dtS.Rows.Count, sortname, sortorder, strWhere + " and gweza.gwezaid in (" + strIds + ")");
                            dataSet2.Dispose();

                            // Merging on the zaid key copies the kindergarten, class and bxhj
                            // values onto the rows already on the page.
                            dataSet.Tables[0].Merge(dataSet2.Tables[0]);
                        }
                    }
                   else
                    {
                        // 健康体检, 自主添加 and any unrecognised ly value all use the plain table.
                        dataSet = JImportData.JGetDataSet(strXxCloumn, strSystable, strSColumn, rowStart, rowEnd, sortname, sortorder, strWhere);
                        dataSet.Dispose();
                    }
                   
                    // Converts the result into grid JSON for the caller.
                    _json.Append(JString.DataSetToDataGrid(dataSet));
                    strCode = StatusCode._200;
                    strMsg = "数据获取成功";
                }
            }
            catch (Exception e)
            {
                // Only the message is replaced here; strCode keeps whatever value it held before
                // the exception.
                strMsg = JString.ReplaceAll(e.Message.ToString());
            }
            // Trailing commas are trimmed from the accumulated JSON before it is wrapped with the
            // status code and message.
            return JString.CallBackCode(strCode, strMsg, "data", _json.ToString().TrimEnd(','));
        }

        /// <summary>
        /// 个检档案统计分析查询条件拼接
        /// </summary>
        /// <returns></returns>
        private string SelectgweglWhere()
        {
            // Every clause starts with " and ", so an empty filter set still yields the status
            // clause below.
            StringBuilder strwhere = new StringBuilder();

            // Restricts results to active (zt=0) children and active cases.
            strwhere.Append(" and xse.zt=0 and gweza.zt=0 ");
            string strKydq = string.Empty;
            //查询条件拼接
            if (!string.IsNullOrEmpty(requst["larq"]))
            {
                // larq holds "start,end". Either part may be empty, and an empty part skips its
                // bound.
                string strKssj = requst["larq"].Split(',').Length > 0 ? requst["larq"].Split(',')[0] : "";
                string strJssj = requst["larq"].Split(',').Length > 1 ? requst["larq"].Split(',')[1] : "";

                if (!string.IsNullOrEmpty(strKssj))
                {
                    strwhere.Append(" and gweza.jdrq>='" + JString.GMTToLocal(strKssj).ToString("yyyy-MM-dd") + "'");
                }

                if (!string.IsNullOrEmpty(strJssj))
                {
                    // The end bound is exclusive one day later, so the whole end day is included:
                    // end day D becomes jdrq < D+1.
                    strwhere.Append(" and gweza.jdrq<'" + JString.GMTToLocal(strJssj).AddDays(1).ToString("yyyy-MM-dd") + "'");

                }
            }

            //报销户籍
            strKydq = requst["bxhj"];
            // Only 是 or 否 filter; any other value adds nothing. The same value is checked again
            // further down for the collective-child sources.
            if (!string.IsNullOrEmpty(strKydq))
            {
                if (strKydq == "是")
                {
                    strwhere.Append(" and (xse.hjfl='户籍')");
                }
                else if (strKydq == "否")
                {
                    // 否 also matches children whose hjfl is null.
                    strwhere.Append(" and (xse.hjfl='非户籍' or xse.hjfl is null)");
                }
            }

            //发证日期
            if (!string.IsNullOrEmpty(requst["fzrq"]))
            {
                // fzrq filters on the newest follow-up date. Because sfjl is left-joined, setting
                // either bound drops cases that have no follow-up.
                string strKssj = requst["fzrq"].Split(',').Length > 0 ? requst["fzrq"].Split(',')[0] : "";
                string strJssj = requst["fzrq"].Split(',').Length > 1 ? requst["fzrq"].Split(',')[1] : "";

                if (!string.IsNullOrEmpty(strKssj))
                {
                    strwhere.Append(" and sfjl.rq>='" + JString.GMTToLocal(strKssj).ToString("yyyy-MM-dd") + "'");
                }

                if (!string.IsNullOrEmpty(strJssj))
                {
                    strwhere.Append(" and sfjl.rq<'" + JString.GMTToLocal(strJssj).AddDays(1).ToString("yyyy-MM-dd") + "'");

                }
            }


            //检体状态
            if (!string.IsNullOrEmpty(requst["tjlb"]))
            {
                string tjlb = requst["tjlb"];
                // djb keeps cases whose newest follow-up row exists with a non-empty sjid; wfz
                // keeps cases without one. Any other value adds nothing.
                if (tjlb == "djb")
                {
                    strwhere.Append(" and (isnull(sfjl.sjid,'') <> '')");

                }
                else if (tjlb == "wfz")
                {
                    strwhere.Append(" and (isnull(sfjl.sjid,'') = '')");
                }
            }

            //建案申请标志
            if (!string.IsNullOrEmpty(requst["ja"]))
            {
                int ja;
                // Non-numeric ja values are ignored rather than raising an error.
                if (int.TryParse(requst["ja"], out ja))
                {
                    strwhere.Append(" and gweza.ja=" + ja);
                }
            }

            //工商登记地区
            if (!string.IsNullOrEmpty(requst["gsd_dqid"]))
            {
                // The resolved region id is cut down to a prefix for a LIKE match.
                string dqid = RegionBusiness.GetDqid(requst["gsd_dqid"]);
                if (!string.IsNullOrEmpty(dqid))
                {
                    // Trailing zero groups are trimmed before the match: 123400 becomes 1234, and
                    // 120000 becomes 12, so every sub-region under it matches.
                    if (dqid.Substring(dqid.Length - 4) == "0000")
                    {
                        dqid = dqid.Remove(2, dqid.Length - 2);
                    }
                    if (dqid.Substring(dqid.Length - 2) == "00")
                    {
                        dqid = dqid.Remove(4, dqid.Length - 4);
                    }
                    // For 在园体检 the region comes from the kindergarten (yey), which is joined only
                    // in strXxtable; the other sources use the child's own region.
                    if(requst["ly"]!="在园体检")
                    {
                        strwhere.Append(" and xse.gsd_dqid like  '" + EscapeSqlText(dqid) + "%'");
                    }
                    else
                    {
                        strwhere.Append(" and yey.gsd_dqid like  '" + EscapeSqlText(dqid) + "%'");
                    }
                    
                }
            }

            //姓名
            if (!string.IsNullOrEmpty(requst["xm"]))
            {
                // Name filter is a contains match on the escaped text.
                strwhere.Append(" and xse.xm like '%" + EscapeSqlText(requst["xm"]) + "%'");
            }

            //性别
            if (!string.IsNullOrEmpty(requst["xb"]))
            {
                strwhere.Append(" and xse.xb='" + EscapeSqlText(requst["xb"]) + "'");
            }

            //来源模块：集体儿童、入园体检、在园体检独有的查询条件
            if (requst["ly"] == "集体儿童" || requst["ly"] == "入园体检" || requst["ly"] == "在园体检")
            {
               
                //是否为户籍
                if (strKydq == "是")
                {
                    // For these sources the bxhj column is filtered in addition to the hjfl clause
                    // added earlier, so both conditions apply.
                    strwhere.Append(" and (bxhj=1)");
                }
                else if (strKydq == "否")
                {
                    strwhere.Append(" and (bxhj<>1 or bxhj is null)");
                }
                

                //所属园所
                if (!string.IsNullOrEmpty(requst["yeyid"]))
                {
                    // The yey and ettj aliases used in this block exist only in strXxtable, which
                    // is the table chosen for these same ly values.
                    strwhere.Append(" and yey.yeyid='" + EscapeSqlText(requst["yeyid"]) + "'");
                }

                //年级
                if (!string.IsNullOrEmpty(requst["xq"]))
                {
                    strwhere.Append(" and ettj.nf='" + EscapeSqlText(requst["xq"]) + "'");
                }

                //检区
                if (!string.IsNullOrEmpty(requst["jj"]))
                {
                    strwhere.Append(" and ettj.jj='" + EscapeSqlText(requst["jj"]) + "'");
                }

               
            }


          

            //高危因素
            if (!string.IsNullOrEmpty(requst["gwys"]))
            {
                // Keeps cases that have at least one active risk-factor row whose gwys_mx contains
                // the given text.
                strwhere.Append(" and exists (select 1 from " + DbHelper._ET + ".dbo.sj_etbj_gweza_gwys gwys where gwys.gwezaid=gweza.gwezaid and gwys.zt=0 and gwys.gwys_mx like '%" + EscapeSqlText(requst["gwys"]) + "%') ");
                
            }
            

            // The string is appended as-is by BrowseExamRecords, including when a second query
            // adds its id list.
            return strwhere.ToString();
           
        }

        /// <summary>
        /// 校验排序方式与排序列名
        /// </summary>
        private static bool IsSafeSingleColumnSort(string order, string name)
        {
            // Accepts asc or desc in any case, plus a non-empty name made only of letters, digits,
            // underscores and dots. gweza.jdrq passes; "jdrq desc" fails because of the space.
            return (string.Equals(order, "asc", StringComparison.OrdinalIgnoreCase) || string.Equals(order, "desc", StringComparison.OrdinalIgnoreCase))
                && !string.IsNullOrEmpty(name)
                && System.Text.RegularExpressions.Regex.IsMatch(name, @"^[A-Za-z0-9_.]+$");
        }

        #endregion



        #region 预约管理--查询显示个人预约消息或团体预约信息
        /// <summary>
        /// 预约管理查询显示个人预约消息或团体预约信息
        /// </summary>
        /// <returns></returns>
        public string QueryAppointments()
        {
            try
            {
                // strVwtable stays empty unless yy_xmlx is 个人 or 团体.
                string strColumns = string.Empty;
                string strVwtable = string.Empty;


                string sortorder = "desc";  //asc正序，desc倒序
                string sortname = "yyrq";//排序列名
                // Paging key for individual appointments; the 团体 branch switches it to yeyid.
                string strXxCloumn = "yyid";
                DataSet dataSet = new DataSet();

                //获取分页参数              
                //获取当前的页码
                if (!string.IsNullOrEmpty(requst["page"]))
                {
                    _pageCurrent = Convert.ToInt32(requst["page"]);

                }

                //获取每页记录数,
                //获取排序方式
                //获取排序列名
                if (!string.IsNullOrEmpty(requst["pageSize"]))
                {
                    // This method reads pageSize rather than rows, and a value below 1 falls back
                    // to 1500. As in BrowseExamRecords, the sort is read only when this parameter
                    // is present.
                    _pageSize = Convert.ToInt32(requst["pageSize"]);
                    if (_pageSize < 1)
                    {
                        _pageSize = 1500;
                    }
                    if (!string.IsNullOrEmpty(requst["sortOrder"]) && IsSafeSingleColumnSort(requst["sortOrder"], requst["sortName"]))
                    {
                        sortorder = requst["sortOrder"];
                        sortname = requst["sortName"];
                    }
                }

                // Same row window arithmetic as BrowseExamRecords; page 2 with size 1500 gives
                // rows 1501 to 3000.
                if (_pageCurrent > 0)
                {
                    rowStart = (_pageCurrent - 1) * _pageSize + 1;
                    rowEnd = _pageCurrent * _pageSize;
                }

                StringBuilder strwhere = new StringBuilder();

                // Every query is scoped to the current operator's yhid.
                strwhere.Append(" and   zxyy.yhid='" + currentOperator.yhid + "' ");


                if (!string.IsNullOrEmpty(requst["yy_xmlx"]))
                {
                    strwhere.Append(" and zxyy.yy_xmlx = '" + EscapeSqlText(requst["yy_xmlx"]) + "'");
                    // Individual appointments are further limited to the operator's own ksid.
                    if(requst["yy_xmlx"]=="个人")
                    {
                        strwhere.Append(" and  zxyy.ksid='" + currentOperator.ksid + "'");
                    }
                }

                if (!string.IsNullOrEmpty(requst["yy_xmmc"]))
                {
                    strwhere.Append(" and zxyy.yy_xmmc  like '%" + EscapeSqlText(requst["yy_xmmc"]) + "%'");
                }

                if (!string.IsNullOrEmpty(requst["yyrq"]))
                {
                    // yyrq is "start,end" with an exclusive end one day later, the same as larq.
                    string strKssj = requst["yyrq"].Split(',').Length > 0 ? requst["yyrq"].Split(',')[0] : "";
                    string strJssj = requst["yyrq"].Split(',').Length > 1 ? requst["yyrq"].Split(',')[1] : "";

                    if (!string.IsNullOrEmpty(strKssj))
                    {
                        strwhere.Append(" and zxyy.yyrq>='" + JString.GMTToLocal(strKssj).ToString("yyyy-MM-dd") + "'");
                    }

                    if (!string.IsNullOrEmpty(strJssj))
                    {
                        strwhere.Append(" and zxyy.yyrq<'" + JString.GMTToLocal(strJssj).AddDays(1).ToString("yyyy-MM-dd") + "'");
                    }
                }

                //预检实际日期
                if (!string.IsNullOrEmpty(requst["rq"]))
                {
                    // A single rq value selects the whole day, from rq up to but not including
                    // rq+1.
                    strwhere.Append(" and zxyy.yyrq>='" + JString.GMTToLocal(requst["rq"]).ToString("yyyy-MM-dd") + "'");
                    strwhere.Append(" and zxyy.yyrq<'" + JString.GMTToLocal(requst["rq"]).AddDays(1).ToString("yyyy-MM-dd") + "'");

                }



                if (!string.IsNullOrEmpty(requst["yy_lxr"]))
                {
                    // One value is matched exactly against either the contact name or the person's
                    // name.
                    strwhere.Append(" and (zxyy.lxr = '" + EscapeSqlText(requst["yy_lxr"]) + "' or zxyy.xm = '" + EscapeSqlText(requst["yy_lxr"]) + "')");
                }

                if (!string.IsNullOrEmpty(requst["yy_lxdh"]))
                {
                    strwhere.Append(" and zxyy.lxr_dh = '" + EscapeSqlText(requst["yy_lxdh"]) + "'");
                }

                if (!string.IsNullOrEmpty(requst["ksid"]))
                {
                    strwhere.Append(" and zxyy.ksid = '" + EscapeSqlText(requst["ksid"]) + "'");
                }
                if (!string.IsNullOrEmpty(requst["yyzt"]))
                {
                    strwhere.Append(" and zxyy.yyzt = '" + EscapeSqlText(requst["yyzt"]) + "'");
                }
                if (!string.IsNullOrEmpty(requst["ysmc"]))
                {
                    strwhere.Append(" and zxyy.ysmc = '" + EscapeSqlText(requst["ysmc"]) + "'");
                }
                if (!string.IsNullOrEmpty(requst["yy_zje"]))
                {
                    strwhere.Append(" and zxyy.yy_zje = '" + EscapeSqlText(requst["yy_zje"]) + "'");
                }
                

                strColumns = "*";
                // The view is chosen by appointment type, and the 团体 view is paged on yeyid.
                if (requst["yy_xmlx"] == "个人")
                {
                    strVwtable = DbHelper._WX + ".dbo.vw_yygl_yyxx zxyy   ";

                    
                }
                else if (requst["yy_xmlx"] == "团体")
                {
                    strXxCloumn = "yeyid";
                    strVwtable = DbHelper._WX + ".dbo.vw_yygl_yyxx_tt zxyy   ";

                    
                }
                dataSet = JImportData.JGetDataSet(strXxCloumn, strVwtable, strColumns, rowStart, rowEnd, sortname, sortorder, strwhere.ToString());
                dataSet.Dispose();
               
                // An empty result is reported with code 400 and a not-found message, and nothing
                // is appended to _json.
                if(dataSet.Tables[0].Rows.Count>0)
                {
                    _json.Append(JString.DataSetToDataGrid(dataSet));
                        strCode = StatusCode._200;
                        strMsg = "数据获取成功";
                }
                else
                {
                    strCode = StatusCode._400;
                    strMsg = "没有找到对应的预约记录";
                }
            }
            catch (Exception e)
            {
                strMsg = JString.ReplaceAll(e.Message.ToString());
            }

            // When the catch block runs, the response carries whatever strCode held before the
            // exception.
            return JString.CallBackCode(strCode, strMsg, "data", _json.ToString().TrimEnd(','));
        }
        #endregion


        #region 预约信息-按单位查看预约详情（附带明细信息）
        /// <summary>
        /// 按单位查看预约详情
        /// </summary>
        /// <returns></returns>
        public string ListAppointmentDetails()
        {
            try
            {
                //yyid  预约id
                string yyid = requst["yyid"];
                // fylx is optional and filters only the item detail, not the group detail.
                string fylx = requst["fylx"];   //费用类型
                
               
                //团体信息明细
                JObject joMxs = new JObject();
                // Group detail rows for this appointment, limited to the current operator's yhid
                // and active rows.
                JArray jaTtMx = DbHelper.QueryArr("select *from " + DbHelper._WX + ".dbo.sj_user_zxyy_ttxx where yhid='" + currentOperator.yhid + "' and yyid='" + EscapeSqlText(yyid) + "' and zt=0 ");
                if (jaTtMx.Count > 0)
                {
                    joMxs.Add("ttxxMx", jaTtMx);
                }
                else
                {
                    // With no rows the key is still present, holding the text "[]" rather than an
                    // array.
                    joMxs.Add("ttxxMx", "[]");
                }

                //预约项目明细
                string strWhere = string.Empty;
                if (!string.IsNullOrEmpty(fylx))
                {
                    // Applied only to the item-detail query below.
                    strWhere = " and fylx='" + EscapeSqlText(fylx) + "' ";

                }
                // Item detail uses the same operator and yyid scoping as the group query, plus the
                // optional fylx clause.
                JArray jaXmMx = DbHelper.QueryArr("select *from " + DbHelper._WX + ".dbo.sj_user_zxyy_xmmx where yhid='" + currentOperator.yhid + "' and yyid='" + EscapeSqlText(yyid) + "' " + strWhere + " and zt=0 ");
                if (jaXmMx.Count > 0)
                {
                    joMxs.Add("yyxmMx", jaXmMx);
                }
                else
                {
                    joMxs.Add("yyxmMx", "[]");
                }

              
                // Both keys, ttxxMx and yyxmMx, are always present in the serialised object.
                _json.Append(JsonHelper.SerializeObject(joMxs));
                strCode = StatusCode._200;
                strMsg = "数据初始化完成";

            }
            catch (Exception e)
            {
                strMsg = JString.ReplaceAll(e.Message.ToString());
            }
            return JString.CallBackCode(strCode, strMsg, "data", _json.ToString().TrimEnd(','));
        }




        #endregion

    }
}
