/*
 * Serves the high-risk child ledger and supervision screens: each public method reads filters from
 * the request, builds SQL text and returns a JSON reply through JString.CallBackCode. Every method
 * first checks the current operator's rights through bLoginCzy.AppCheckOperator, which fills the
 * strCode and strMsg fields on failure. They also share class-level state (requst,
 * currentOperator, _json, _pageCurrent, _pageSize, rowStart, rowEnd), so a value left in one of
 * these fields can carry into a later call. GetChildRegistryList and gwetzWhAciton read and write
 * the yearly high-risk ledger rows in sj_etbj_gwetz. wjdet42 and cfJdet hand a paged query to
 * JImportData.JGetDataSet. The three private helpers at the end shape request text before it is
 * placed in SQL.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.Text.RegularExpressions;
using System.Web;
using AppInterFace;
using BusinessLogic;
using DataModels;
using System.Collections;
using JDBGeneral;
using System.Data;
using JGeneral;
using Newtonsoft.Json.Linq;
namespace AppEtbj
{
    public partial class ChildHealthHandler//主类
    {
        /// <summary>
        ///  高危儿台账-查询
        /// </summary>
        public string GetChildRegistryList()
        {
            // Returns two lists in one JSON object: "dglsit" holds high-risk records with or
            // without a ledger row, and "yglist" holds only records that have an active ledger
            // row. The local json stays empty unless the rights check passes and both queries run.
            JObject json = new JObject();
            try
            {//调用操作检查方法
                // When the check fails, AppCheckOperator has already set strCode and strMsg, so
                // the method skips to the final CallBackCode with an empty data object.
                if (bLoginCzy.AppCheckOperator(currentOperator, "sj_etbj_gweza", "browse", ref strCode, ref strMsg))
                {
                    string sql = string.Empty;
                    string where = string.Empty;
                    DataSet ds = new DataSet();

                    // Each builder feeds a different part of the two queries: xsewhere and
                    // gwewhere go to both lists, layerxm and gwewhere3 go only to the first list,
                    // and gwewhere2 goes only to the second list.
                    StringBuilder xsewhere = new StringBuilder();//儿童查询条件
                    StringBuilder gwewhere = new StringBuilder();//在园查询条件
                    StringBuilder gwewhere2 = new StringBuilder();//已入台账查询条件
                    StringBuilder gwewhere3 = new StringBuilder();//台账查询条件
                    StringBuilder layerxm = new StringBuilder();//台账档案查询条件

                    string strnf=requst["nf"];
                    if (!string.IsNullOrEmpty(requst["glms"]))
                    {
                        // Only the exact value "续管" adds a condition, keeping rows that already
                        // have a ledger entry. Any other non-empty glms value adds nothing.
                        if (requst["glms"] == "续管")//只显示进入台账数据
                        {
                            gwewhere3.Append(" and djtz.etid is not  null    ");
                        }
                    }
                    string strdqid = requst["dqid"];
                    string strdqlx = requst["dqlx"];
                    if (!string.IsNullOrEmpty(strdqid))
                    {
                        // The request region id is first normalised by GetDqid and then looked up
                        // for the current user. If no region is found, no region condition is
                        // added at all.
                        strdqid = RegionBusiness.GetDqid(requst["dqid"]);
                        AdminRegion dq = RegionBusiness.GetModel(currentOperator.yhid, strdqid);
                        if (dq != null)
                        {
                            string lxDqid = JGeneral.JString.ShorDqid(dq.dqid);
                            // The shortened id is used as a LIKE prefix, so every stored region id
                            // that starts with it matches. A dqlx value that matches none of the
                            // cases adds no condition.
                            switch (strdqlx)
                            {
                                case "户口地"://户口地
                                    xsewhere.Append(" and xse.hkdz_dqid like '" + lxDqid + "%'");
                                    break;
                                case "现住址"://现住址
                                    xsewhere.Append(" and xse.jtzz_dqid like '" + lxDqid + "%'");
                                    break;
                                case "管辖属地"://管辖属地
                                    xsewhere.Append(" and xse.gsd_dqid like '" + lxDqid + "%'");
                                    break;
                                case "母亲户口地": //母亲户口地
                                    xsewhere.Append(" and jbqk.mq_hkdz_dqid like '" + lxDqid + "%'");
                                    break;
                                case "and"://与户口地、现住址与
                                    xsewhere.Append(" and (xse.hkdz_dqid like '" + lxDqid + "%' and xse.jtzz_dqid like '" + lxDqid + "%' )");
                                    break;
                                case "or"://与户口地、现住址或
                                    xsewhere.Append(" and (xse.hkdz_dqid like '" + lxDqid + "%' or xse.jtzz_dqid like '" + lxDqid + "%' )");
                                    break;
                            }
                        }
                    }
                    // Filters on the ledger join can contradict each other. For example, glms "续管"
                    // together with jdnwg gives "etid is not null and etid is null", and the first
                    // list comes back empty.
                    if (!string.IsNullOrEmpty(requst["jdnwg"]))//已建档待入管
                    {
                        gwewhere3.Append(" and djtz.etid is null    ");
                    }
                    if (!string.IsNullOrEmpty(requst["j5s"]))//5周岁以下
                    {
                        xsewhere.Append(" and jbzl.nl<5 ");
                    }
                    if (!string.IsNullOrEmpty(requst["csrq"]))
                    {
                        // csrq is "start,end", and either side may be empty. With "a," only the
                        // lower bound is applied, and with ",b" only the upper bound.
                        string startcsrq = requst["csrq"].Split(',').Length > 0 ? requst["csrq"].Split(',')[0] : "";
                        string endcsrq = requst["csrq"].Split(',').Length > 1 ? requst["csrq"].Split(',')[1] : "";
                        if (!string.IsNullOrEmpty(startcsrq))
                        {
                            xsewhere.Append(" and xse.csrq>='" + JGeneral.JString.GMTToLocal(startcsrq).ToString("yyyy-MM-dd") + "'");
                        }
                        if (!string.IsNullOrEmpty(endcsrq))
                        {
                            // The end day is pushed one day forward and compared with "<", so
                            // births at any time on the chosen end day are still included.
                            xsewhere.Append(" and xse.csrq<'" + JGeneral.JString.GMTToLocal(endcsrq).AddDays(1).ToString("yyyy-MM-dd") + "'");
                        }
                    }
                    if (!string.IsNullOrEmpty(requst["gwtz_dwid"])) //归属单位 
                    {
                        // The unit id goes into both ledger condition sets. It is passed through
                        // EscapeSqlText so any single quote is doubled inside the quoted literal.
                        gwewhere3.Append(" and djtz.gsdwid='" + EscapeSqlText(requst["gwtz_dwid"]) + "' ");
                        gwewhere2.Append(" and djtz.gsdwid='" + EscapeSqlText(requst["gwtz_dwid"]) + "' ");
                    }
                    if (!string.IsNullOrEmpty(requst["xm"]))
                    {
                        xsewhere.Append(" and xse.xm='" + EscapeSqlText(requst["xm"]) + "' ");
                    }
                    if (!string.IsNullOrEmpty(requst["xb"]))
                    {
                        xsewhere.Append(" and xse.xb='" + EscapeSqlText(requst["xb"]) + "' ");
                    }
                    if (!string.IsNullOrEmpty(requst["mq_xm"]))
                    {
                        xsewhere.Append(" and xse.mq_xm='" + EscapeSqlText(requst["mq_xm"]) + "' ");
                    }
                    if (!string.IsNullOrEmpty(requst["fq_xm"]))
                    {
                        xsewhere.Append(" and xse.fq_xm='" + EscapeSqlText(requst["fq_xm"]) + "' ");
                    }
                    if (!string.IsNullOrEmpty(requst["jtzgl"]))
                    {
                        // The child must have at least one tzda row with zt=0. This condition is
                        // placed only in the first list's WHERE clause.
                        layerxm.Append(" and (select count(*) from " + DbHelper._ET + ".dbo.sj_et_tzda  where etid = xse.etid  and zt=0)>0 ");
                    }
                    if (!string.IsNullOrEmpty(requst["ja"]))
                    {
                        if (requst["ja"] == "已结案")
                            xsewhere.Append(" and gweza.ja=1 ");
                        if (requst["ja"] == "未结案")
                            xsewhere.Append(" and gweza.ja=0 ");
                    }
                    if (!string.IsNullOrEmpty(requst["gwefw"]))
                    {
                        if (requst["gwefw"] == "待入台账")
                            gwewhere3.Append(" and djtz.etid is  null  ");
                        if (requst["gwefw"] == "已入台账")
                            gwewhere3.Append(" and djtz.etid is not null");
                    }
                    if (!string.IsNullOrEmpty(requst["ry"]))//在园情况
                    {
                        if (requst["ry"] == "在园")
                            gwewhere.Append(" and gweza.ly like '在园%'");
                        if (requst["ry"] == "排除在园")
                            gwewhere.Append(" and gweza.ly not like '在园%'");
                    }

                    //档案年份
                    if (!string.IsNullOrEmpty(requst["nf"]))
                    {
                        // In the first list, a year filter still keeps records with no ledger row
                        // ("or djtz.etid is null"), so unregistered children stay visible. The
                        // second list requires the exact year.
                        gwewhere3.Append(" and (djtz.nf='"+ EscapeSqlText(requst["nf"]) + "' or djtz.etid is null) ");
                        gwewhere2.Append(" and djtz.nf='" + EscapeSqlText(requst["nf"]) + "' ");
                    }
                    StringBuilder lsit = new StringBuilder();
                    StringBuilder ylist = new StringBuilder();
                   
                    // The gwys sub-select uses FOR XML PATH('') to join all active gwys values of
                    // the record into one string, each value followed by ';'.
                    lsit.Append("select djtz.sjid, xse.etid, xse.tz,xse.sc,xse.fq_xm,xse.gsd_dqfhmc,xse.gsdwmc, gweza.gwlb,gweza.jddwmc,gweza.jdys,gweza.ja, gweza.zabh,gweza.gwezaid,gweza.zhg,jbzl.zc, xse.xm,xse.xb,xse.csrq,xse.hkdz_dqid,xse.hkdz_dqfhmc,xse.jtzz_dqid,xse.jtzz_dqfhmc,   jbzl.jdrq,gweza.ja,( select replace(gwys,'<gwys>','')+';'  from   " + DbHelper._ET + ".dbo.sj_etbj_gweza_gwys where gwezaid=gweza.gwezaid  and zt=0 FOR XML PATH('')) as gwys,");
                    lsit.Append(" djtz.nf,xse.gsdwmc as gxdwmc,xse.hkdz_dqfhmc,gweza.jddwmc as gwjddwmc,");
                    lsit.Append(" djtz.bh,djtz.hkdz_dqfhmc as tz_hkdz_dqfhmc,djtz.jtzz_dqfhmc as tz_jtzz_dqfhmc,djtz.sd,djtz.sdsj,djtz.sdczyxm,djtz.js,djtz.jssj,djtz.jsczyxm,");
                    lsit.Append(" djtz.ja as tz_ja,djtz.jarq as tz_jasj,djtz.jayy as tz_jayy,xse.gsdwmc as tz_gsdwmc,djtz.yey,djtz.rysj,djtz.yeyid ,djtz.yeymc   from ");
                    lsit.Append(" " + DbHelper._ET + ".dbo.sj_et_xse xse ");
                    lsit.Append(" inner join " + DbHelper._ET + ".dbo.sj_etbj_jbzl jbzl on jbzl.etid=xse.etid inner join " + DbHelper._ET + ".dbo.sj_etbj_gweza gweza on xse.etid=gweza.etid and gweza.zt=0 ");
                    lsit.Append(" left join " + DbHelper._ET + ".dbo.sj_et_xse_jbqk jbqk on jbqk.etid = xse.etid and jbqk.zt=0 ");
                    // The left join keeps high-risk records that have no active ledger row; for
                    // those rows every djtz column is null.
                    lsit.Append(" left join " + DbHelper._ET + ".dbo.sj_etbj_gwetz djtz on djtz.gwezaid = gweza.gwezaid and djtz.zt=0  ");
                    lsit.Append(" where 1=1  " + xsewhere.ToString() + " " + layerxm.ToString() + gwewhere3.ToString() + gwewhere.ToString() + " ");

                    // The second list selects the same columns as the first, but gxdwmc here is
                    // the unit name from dm_xtgl_dwdm rather than the child's own gsdwmc.
                    ylist.Append("select djtz.sjid, xse.etid, xse.tz,xse.sc,xse.fq_xm,xse.gsd_dqfhmc,xse.gsdwmc, gweza.gwlb,gweza.jddwmc,gweza.jdys,gweza.ja,gweza.zabh,gweza.gwezaid,gweza.zhg,jbzl.zc, xse.xm,xse.xb,xse.csrq,xse.hkdz_dqid,xse.hkdz_dqfhmc,xse.jtzz_dqid,xse.jtzz_dqfhmc,jbzl.jdrq,gweza.ja,( select replace(gwys,'<gwys>','')+';'  from   " + DbHelper._ET + ".dbo.sj_etbj_gweza_gwys where gwezaid=gweza.gwezaid  and zt=0 FOR XML PATH('')) as gwys,");
                    ylist.Append(" djtz.nf,dwdm.mc as gxdwmc,xse.hkdz_dqfhmc,gweza.jddwmc as gwjddwmc,    ");
                    ylist.Append(" djtz.bh,djtz.hkdz_dqfhmc as tz_hkdz_dqfhmc,djtz.jtzz_dqfhmc as tz_jtzz_dqfhmc,djtz.sd,djtz.sdsj,djtz.sdczyxm,djtz.js,djtz.jssj,djtz.jsczyxm,");
                    ylist.Append(" djtz.ja as tz_ja,djtz.jarq as tz_jasj,djtz.jayy as tz_jayy,xse.gsdwmc as tz_gsdwmc,djtz.yey,djtz.rysj,djtz.yeyid ,djtz.yeymc   ");
                    ylist.Append("    from ");
                    ylist.Append(" " + DbHelper._ET + ".dbo.sj_et_xse xse "); 
                    ylist.Append(" inner join " + DbHelper._ET + ".dbo.sj_etbj_jbzl jbzl on jbzl.etid=xse.etid inner join " + DbHelper._ET + ".dbo.sj_etbj_gweza gweza on xse.etid=gweza.etid and gweza.zt=0 ");
                    ylist.Append(" left join " + DbHelper._ET + ".dbo.sj_et_xse_jbqk jbqk on jbqk.etid = xse.etid and jbqk.zt=0 ");
                    // These inner joins drop any record without an active ledger row, or whose
                    // ledger unit has no active unit-code row.
                    ylist.Append(" inner join " + DbHelper._ET + ".dbo.sj_etbj_gwetz djtz on djtz.gwezaid = gweza.gwezaid and djtz.zt=0   ");
                    ylist.Append(" inner join " + DbHelper._DM + ".dbo.dm_xtgl_dwdm dwdm on dwdm.dwid = djtz.gsdwid and dwdm.zt=0 ");
                    ylist.Append(" where 1=1 " + xsewhere.ToString() + "   " + gwewhere2.ToString() + gwewhere.ToString() + " ");
                    // Both queries run separately. An exception in either one discards the whole
                    // reply data and reaches the catch block.
                    var lists = DbHelper.QueryArr(lsit.ToString());
                    var ylists = DbHelper.QueryArr(ylist.ToString());
                    json.Add("dglsit", lists);
                    json.Add("yglist", ylists);
                    strCode = StatusCode._200;
                    strMsg = "数据获取成功";
                }
            }
            catch (Exception er)
            {
                // Only strMsg is replaced here. strCode keeps whatever value it held before the
                // exception.
                strMsg = JString.ReplaceAll(er.Message.ToString());
            }
            // The JObject is serialised into the "data" member of the reply, together with the
            // status code and message.
            return JString.CallBackCode(strCode, strMsg, "data", json.ToString());
        }
        /// <summary>
        /// Adds current-year ledger rows for the high-risk records posted in the "data" JSON array.
        /// Every accepted item becomes one insert statement, and all of them are executed together
        /// in a single transaction.
        /// </summary>
        public string gwetzWhAciton()
        {
            try
            {
                // On a failed rights check the reply is returned at once, carrying whatever _json
                // currently holds.
                if (!bLoginCzy.AppCheckOperator(currentOperator, "sj_etbj_gwetz", "add", ref strCode, ref strMsg))
                {
                    return JString.CallBackCode(strCode, strMsg, "data", _json.ToString().TrimEnd(','));
                }
                string strnf = requst["nf"];
                string stretid = requst["eitd"];
                ArrayList sqlzd = new ArrayList();
                ChildHighRiskRegistration gwetz = new ChildHighRiskRegistration();
                ChildRecord xse = new ChildRecord();
                var data = requst["data"];
                // Each array element must be a JSON object with etid, zabh, gwezaid, ja, zc and
                // zhg members. An empty array produces no statements, and the transaction is then
                // run with an empty list.
                JArray array = JArray.Parse(data);
                for (var i = 0; i < array.Count; i++)
                {
                    JObject jsonObj22 = JObject.Parse(array[i].ToString());
                    // A missing etid member gives a null token, so ToString throws; the exception
                    // is caught below and its message is returned.
                    if (!string.IsNullOrEmpty(jsonObj22["etid"].ToString()))
                    {
                        xse = ChildInfoBusiness.GetModel(currentOperator.yhid, jsonObj22["etid"].ToString());
                        // A child whose owning unit is empty, or differs from the operator's unit,
                        // is not added. Its message stays in strMsg.
                        if (string.IsNullOrEmpty(xse.gsdwid) || xse.gsdwid != currentOperator.dwid)
                        {
                            strMsg = "该儿童没有归属到贵单位，不能纳入贵单位台账";
                            continue;//跳到下一个数据
                        }
                        // A record counts as a duplicate only for the current calendar year. The
                        // same child can therefore be added again in a later year.
                        List<ChildHighRiskRegistration> djtzls = bSjetbjgwetz.GetModelFilter(currentOperator.yhid, " and zt=0 and nf='" + System.DateTime.Now.Year + "' and etid='" + xse.etid + "'");
                        if (djtzls.Count > 0)
                        {
                            strMsg = "该儿童已纳入台账管理";
                            continue;//跳到下一个数据
                        }
                        gwetz = new ChildHighRiskRegistration();
                        // The new row id is generated from the operator's unit id by
                        // JImportData.GetTableid.
                        gwetz.sjid = JDBGeneral.JImportData.GetTableid(currentOperator.dwid);
                        gwetz.yhid = xse.yhid;
                        gwetz.gsdwid = currentOperator.dwid;
                        gwetz.bh = jsonObj22["zabh"].ToString();
                        gwetz.gwezaid = jsonObj22["gwezaid"].ToString();
                        gwetz.etid = xse.etid;
                        // The ledger year is always the server's current year, whatever the
                        // request sends.
                        gwetz.nf = System.DateTime.Now.Year;
                        gwetz.dwid = currentOperator.dwid;
                        // Only the text "True" or "true" maps to true; any other value, including
                        // "1", maps to false. A JSON boolean true prints as "True".
                        gwetz.ja = (jsonObj22["ja"].ToString() == "True" || jsonObj22["ja"].ToString() == "true") ? true : false;
                        gwetz.zc = (jsonObj22["zc"].ToString() == "True" || jsonObj22["zc"].ToString() == "true") ? true : false;
                        gwetz.sd = false;
                        gwetz.hklb = "bxian";
                        gwetz.hkdz_dqid = xse.hkdz_dqid;
                        gwetz.hkdz_dqfhmc = xse.hkdz_dqfhmc;
                        gwetz.hkdz_mx = xse.hkdz_mx;
                        gwetz.jtzz_dqid = xse.jtzz_dqid;
                        gwetz.jtzz_dqfhmc = xse.jtzz_dqfhmc;
                        gwetz.jtzz_mx = xse.jtzz_mx;
                        gwetz.glys = currentOperator.xm;
                        gwetz.zhg = jsonObj22["zhg"].ToString();
                        gwetz.zt = 0;
                        gwetz.dwid = currentOperator.dwid;
                        // Nothing is written inside the loop; only the generated SQL text is
                        // collected.
                        sqlzd.Add(bSjetbjgwetz.InsertUpdateSqlForValue(gwetz));
                    }
                }
                // A skipped item leaves a message in strMsg, and a non-empty strMsg stops the
                // write. So one rejected item means none of the rows are saved, and the reply
                // carries the last skip message without setting strCode to 200.
                if (string.IsNullOrEmpty(strMsg))
                {
                    DbHelper.ExecuteSqlTran(sqlzd);
                    strCode = JGeneral.StatusCode._200;
                    strMsg = "数据处理成功";
                }
            }
            catch (Exception er)
            {
                // Errors from parsing, loading the child or the transaction all end here. Only the
                // message is replaced.
                strMsg = JString.ReplaceAll(er.Message);
            }
            return JString.CallBackCode(strCode, strMsg, "data", _json.ToString().TrimEnd(','));
        }
        /// <summary>
        /// 监督管理――满四十二天未建档
        /// </summary>
        /// <returns></returns>
        public string wjdet42()
        {

            // Returns one page of children joined with their basic-info rows and record rows,
            // filtered by the request. The "day" filter keeps only children who are at least 42
            // days old.
            try
            {//调用操作检查方法
                if (bLoginCzy.AppCheckOperator(currentOperator, "sj_etbj_jbzl", "browse", ref strCode, ref strMsg))
                {
                    string lx = requst["lx"];

                    string sql = string.Empty;//查询语句
                    string where = string.Empty;//查询条件
                    string strhzerr = string.Empty;
                    DataSet ds = new DataSet();
                    DataSet dsjzl = new DataSet();
                    string shunxu = "desc";
                    string paixu = "xse.csrq"; string jzhnr = "xse.etid";        //排序
                    DataSet dse = new DataSet();



                    if (!string.IsNullOrEmpty(requst["page"]))
                    {
                        // A page value that is not a number makes Convert.ToInt32 throw, and the
                        // error message is returned.
                        _pageCurrent = Convert.ToInt32(requst["page"]);
                    }
                    if (!string.IsNullOrEmpty(requst["pageSize"]))
                    {
                        _pageSize = Convert.ToInt32(requst["pageSize"]);
                        // A page size below 1 falls back to 1500 rows.
                        if (_pageSize < 1) { _pageSize = 1500; }
                        // The requested sort is used only when pageSize is also sent and
                        // IsSafeSort accepts both values; otherwise the default is birth date
                        // descending.
                        if (!string.IsNullOrEmpty(requst["sortOrder"]) && IsSafeSort(requst["sortOrder"], requst["sortName"]))
                        {
                            shunxu = requst["sortOrder"];
                            paixu = requst["sortName"];
                        }
                    }

                    //分页显示
                    if (_pageCurrent > 0)
                    {
                        // Page 3 with size 20 gives rows 41 to 60. When page is 0 or absent,
                        // rowStart and rowEnd keep whatever the fields already held.
                        rowStart = (_pageCurrent - 1) * _pageSize + 1;
                        rowEnd = _pageCurrent * _pageSize;
                    }
                    StringBuilder strWhere = new StringBuilder();

                    //查询

                    string strkh = string.Empty;
                    strkh = " jbzl.kh, jbqk.mq_hkdz_dqfhmc,csd_dqfhmc, xse.*";//查询字段

                    // The join keeps only children with zt=0 that have active jbqk and jbzl rows.
                    string strtable = DbHelper._ET + ".dbo.sj_et_xse xse inner join " + DbHelper._ET + ".dbo.sj_et_xse_jbqk jbqk on xse.etid=jbqk.etid and jbqk.zt=0 inner join " + DbHelper._ET + ".dbo.sj_etbj_jbzl jbzl on xse.etid=jbzl.etid and jbzl.zt=0 and xse.zt=0";//表名

                    if (!string.IsNullOrEmpty(requst["dqid"]))//地区
                    {
                        string pdqid = RegionBusiness.GetDqid(requst["dqid"]);//判断地区是内置地区还是其他 
                        AdminRegion xzdw = RegionBusiness.GetModel(currentOperator.yhid, pdqid);
                        if (xzdw != null)
                        {
                            var ystr = JGeneral.JString.ShorDqid(xzdw.dqid);
                            switch (requst["dqlx"])
                            {
                                case "hkdz"://户口地
                                    // Unlike GetChildRegistryList, the literals in this condition
                                    // text are written with doubled quotes (''), and JGetDataSet
                                    // receives the condition in that form. Values added here must
                                    // follow the same style.
                                    strWhere.Append(" and xse.hkdz_dqid like ''" + ystr + "%''");
                                    break;
                                case "jtzz"://现住址
                                    strWhere.Append(" and xse.jtzz_dqid like ''" + ystr + "%''");
                                    break;
                                case "gsdz"://管辖属地
                                    strWhere.Append(" and xse.gsd_dqid like ''" + ystr + "%''");
                                    break;
                                case "mqhkdz"://母亲户口地
                                    strWhere.Append(" and jbqk.mq_hkdz_dqid like ''" + ystr + "%''");
                                    break;
                                case "and"://与户口地、现住址
                                    strWhere.Append(" and (xse.hkdz_dqid like ''" + ystr + "%'' and xse.jtzz_dqid like ''" + ystr + "%'' )");
                                    break;
                                case "or": //或户口地、现住址
                                    strWhere.Append(" and (xse.hkdz_dqid like ''" + ystr + "%'' or xse.jtzz_dqid like ''" + ystr + "%'' )");
                                    break;
                            }
                        }
                    }
                    if (!string.IsNullOrEmpty(requst["xm"]))//姓名
                    {
                        // StripSqlQuotes removes every single quote from the name rather than
                        // doubling it. The name then matches anywhere in xse.xm because of the %
                        // on both sides.
                        strWhere.Append(" and xse.xm like ''%" + StripSqlQuotes(requst["xm"]) + "%''");
                    }
                    if (!string.IsNullOrEmpty(requst["xb"]))//性别
                    {
                        strWhere.Append(" and xse.xb like ''%" + StripSqlQuotes(requst["xb"]) + "%''");
                    }
                    if (!string.IsNullOrEmpty(requst["kh"]))//卡号
                    {
                        strWhere.Append(" and jbzl.kh like ''%" + StripSqlQuotes(requst["kh"]) + "%''");
                    }
                    if (!string.IsNullOrEmpty(requst["jsyyid"]))
                    {
                        strWhere.Append(" and xse.jsyyid like ''" + StripSqlQuotes(requst["jsyyid"]) + "%''");
                    }

                    // Same "start,end" birth-date range as in GetChildRegistryList, but written
                    // with doubled quotes.
                    if (!string.IsNullOrEmpty(requst["csrq"]))
                    {
                        string startcsrq = requst["csrq"].Split(',').Length > 0 ? requst["csrq"].Split(',')[0] : "";
                        string endcsrq = requst["csrq"].Split(',').Length > 1 ? requst["csrq"].Split(',')[1] : "";
                        if (!string.IsNullOrEmpty(startcsrq))
                        {
                            strWhere.Append(" and xse.csrq>=''" + JGeneral.JString.GMTToLocal(startcsrq).ToString("yyyy-MM-dd") + "''");
                        }
                        if (!string.IsNullOrEmpty(endcsrq))
                        {
                            strWhere.Append(" and  xse.csrq<''" + JGeneral.JString.GMTToLocal(endcsrq).AddDays(1).ToString("yyyy-MM-dd") + "''");
                        }
                    }
                    if (!string.IsNullOrEmpty(requst["mq_xm"]))//母亲姓名
                    {
                        strWhere.Append(" and xse.mq_xm = ''" + StripSqlQuotes(requst["mq_xm"]) + "''");
                    }
                    if (!String.IsNullOrEmpty(requst["xsefw"]))
                    {
                        if (requst["xsefw"] == "未建档")
                        {
                            strWhere.Append(" and  jbzl.jd=0 ");
                        }
                        else if (requst["xsefw"] == "已建档")
                        {
                            strWhere.Append(" and  jbzl.jd=1 ");
                        }
                    }
                    //天数
                    if (!String.IsNullOrEmpty(requst["day"]))
                    {
                        // Any non-empty day value turns on a fixed 42-day limit; the value sent is
                        // not used in the comparison.
                        strWhere.Append(" and DATEDIFF(DAY,xse.csrq,GETDATE()) >= 42");
                    }
                    if (!string.IsNullOrEmpty(requst["sx"]))
                    {
                        // sx "1" or "2" replaces the sort column, even one taken from sortName.
                        // The sort direction is still shunxu.
                        if (requst["sx"] == "1")
                            paixu = "xse.csrq,xse.gsd_dqid";
                        if (requst["sx"] == "2")
                            paixu = "xse.gsd_dqid,xse.csrq";
                    }
                    // Arguments in order: key column, FROM text, column list, row range, sort
                    // columns, sort direction, extra conditions. The returned DataSet is turned
                    // into grid JSON and appended to _json.
                    dse = JImportData.JGetDataSet(jzhnr, strtable, strkh, rowStart, rowEnd, paixu, shunxu, strWhere.ToString());
                    dse.Dispose();//释放资源
                    _json.Append(JString.DataSetToDataGrid(dse));
                    strCode = JGeneral.StatusCode._200;
                    strMsg = "数据获取成功";
                }
            }
            catch (Exception er)
            {
                strMsg = JString.ReplaceAll(er.Message.ToString());
            }
            return JString.CallBackCode(strCode, strMsg, "data", _json.ToString().TrimEnd(','));
        }
        /// <summary>
        /// 监督管理――建档儿童查询
        /// </summary>
        /// <returns></returns>
        public string cfJdet()
        {

            // Returns one page of children who have basic-info rows, with their card details where
            // a card exists. The request can optionally limit the page to names, birth dates or
            // parent names that occur more than once in the child table.
            try
            {//调用操作检查方法
                if (bLoginCzy.AppCheckOperator(currentOperator, "sj_etbj_jbzl", "browse", ref strCode, ref strMsg))
                {
                    string lx = requst["lx"];

                    string sql = string.Empty;//查询语句
                    string where = string.Empty;//查询条件
                    string strhzerr = string.Empty;
                    DataSet ds = new DataSet();
                    DataSet dsjzl = new DataSet();
                    string shunxu = "desc";
                    string paixu = "xse.csrq"; string jzhnr = "xse.etid";        //排序
                    DataSet dse = new DataSet();
                    // total sets the fallback page size, used only when pageSize is sent and is
                    // below 1. A non-numeric total then makes Convert.ToInt32 throw.
                    string rows = "50";//默认显示条数
                    if (!string.IsNullOrEmpty(requst["total"]))
                    {
                        rows = requst["total"];//默认显示条数
                    }


                    if (!string.IsNullOrEmpty(requst["page"]))
                    {
                        _pageCurrent = Convert.ToInt32(requst["page"]);
                    }
                    if (!string.IsNullOrEmpty(requst["pageSize"]))
                    {
                        _pageSize = Convert.ToInt32(requst["pageSize"]);
                        if (_pageSize < 1) { _pageSize = Convert.ToInt32(rows); }
                        if (!string.IsNullOrEmpty(requst["sortOrder"]) && IsSafeSort(requst["sortOrder"], requst["sortName"]))
                        {
                            shunxu = requst["sortOrder"];
                            paixu = requst["sortName"];
                        }
                    }

                    //分页显示
                    if (_pageCurrent > 0)
                    {
                        rowStart = (_pageCurrent - 1) * _pageSize + 1;
                        rowEnd = _pageCurrent * _pageSize;
                    }
                    StringBuilder strWhere = new StringBuilder();
                    string strHnr = string.Empty;

                    string strdqid = requst["dqid"];
                    if (!string.IsNullOrEmpty(strdqid))//地区
                    {
                        strdqid = RegionBusiness.GetDqid(requst["dqid"]);//判断地区是内置地区还是其他 
                        AdminRegion xzdw = RegionBusiness.GetModel(currentOperator.yhid, strdqid);
                        if (xzdw != null)
                        {
                            var ystr = JGeneral.JString.ShorDqid(xzdw.dqid);
                            // Here the region is always matched against the jurisdiction region,
                            // and no dqlx switch is read.
                            strWhere.Append(" and xse.gsd_dqid like ''" + ystr + "%''");
                        }
                    }
                    if (!string.IsNullOrEmpty(requst["xm"]))//姓名
                    {
                        // Names match by prefix, not by the substring match that wjdet42 uses.
                        strWhere.Append(" and xse.xm like ''" + StripSqlQuotes(requst["xm"]) + "%''");
                    }
                    if (!string.IsNullOrEmpty(requst["mq_xm"]))//母亲姓名
                    {
                        strWhere.Append(" and xse.mq_xm like ''" + StripSqlQuotes(requst["mq_xm"]) + "%''");
                    }
                    if (!string.IsNullOrEmpty(requst["fq_xm"]))//父亲名称
                    {
                        strWhere.Append(" and xse.fq_xm like ''" + StripSqlQuotes(requst["fq_xm"]) + "%''");
                    }
                    if (!string.IsNullOrEmpty(requst["csrq"]))
                    {
                        string startcsrq = requst["csrq"].Split(',').Length > 0 ? requst["csrq"].Split(',')[0] : "";
                        string endcsrq = requst["csrq"].Split(',').Length > 1 ? requst["csrq"].Split(',')[1] : "";
                        if (!string.IsNullOrEmpty(startcsrq))
                        {
                            strWhere.Append(" and xse.csrq>=''" + JGeneral.JString.GMTToLocal(startcsrq).ToString("yyyy-MM-dd") + "''");
                        }
                        if (!string.IsNullOrEmpty(endcsrq))
                        {
                            strWhere.Append(" and  xse.csrq<''" + JGeneral.JString.GMTToLocal(endcsrq).AddDays(1).ToString("yyyy-MM-dd") + "''");
                        }
                    }
                    //结案
                    if (!string.IsNullOrEmpty(requst["ja"]) && requst["ja"] != "不限")
                    {
                        // Only "否" adds a condition. Any other value apart from "不限", such as "是",
                        // adds nothing.
                        if (requst["ja"] == "否") strWhere.Append(" and jbzl.ja=0");
                    }
                    if (!string.IsNullOrEmpty(requst["zc"]) && requst["zc"] != "不限")
                    {
                        if (requst["zc"] == "否") strWhere.Append(" and jbzl.zc=0");
                    }
                    if (!string.IsNullOrEmpty(requst["etxm_com"]))//姓名重复
                    {
                        // The repeat filters check the whole sj_et_xse table, including rows with
                        // any zt value. Each filter is separate: with etxm_com and csrq_com, a
                        // child matches if its name occurs twice and its birth date occurs twice,
                        // even when those repeats belong to different children.
                        strHnr = " and xm IN (SELECT xm FROM " + DbHelper._ET + ".dbo.sj_et_xse  GROUP BY xm HAVING COUNT(*) > 1 )";
                    }
                    if (!string.IsNullOrEmpty(requst["csrq_com"]))//出生日期重复
                    {
                        strHnr += " and csrq IN (SELECT csrq FROM " + DbHelper._ET + ".dbo.sj_et_xse  GROUP BY csrq HAVING COUNT(*) > 1 )";
                    }
                    if (!string.IsNullOrEmpty(requst["mq_xm_com"]))//母亲姓名重复
                    {
                        strHnr += " and mq_xm IN (SELECT mq_xm FROM " + DbHelper._ET + ".dbo.sj_et_xse  GROUP BY mq_xm HAVING COUNT(*) > 1 )";
                    }
                    if (!string.IsNullOrEmpty(requst["fq_xm_com"]))//父亲姓名重复
                    {
                        strHnr += " and fq_xm IN (SELECT fq_xm FROM " + DbHelper._ET + ".dbo.sj_et_xse  GROUP BY fq_xm HAVING COUNT(*) > 1 )";
                    }

                    //查询

                    string strkh = string.Empty;
                    strkh = "  kxx.kxxid,kxx.kh,kxx.fkdwmc,kxx.fkrq,kxx.fkr,jbzl.jdyyid,jbzl.jdyy,jbzl.jdys,jbzl.sznl,jbzl.jdrq, xse.*";//查询字段
                    string strtable = DbHelper._ET + ".dbo.sj_et_xse xse inner join " + DbHelper._ET + ".dbo.sj_etbj_jbzl jbzl on xse.etid=jbzl.etid and jbzl.zt=0 and xse.zt=0 left join " + DbHelper._ET + ".dbo.sj_ty_kxx kxx on xse.grid=kxx.grid and kxx.zt=0";//表名

                    // The repeat conditions are appended after the ordinary conditions and sent to
                    // JGetDataSet as one string.
                    dse = JImportData.JGetDataSet(jzhnr, strtable, strkh, rowStart, rowEnd, paixu, shunxu, strWhere.ToString() + strHnr);
                    dse.Dispose();//释放资源
                    _json.Append(JString.DataSetToDataGrid(dse));

                    strCode = JGeneral.StatusCode._200;
                    strMsg = "数据获取成功";
                }
            }
            catch (Exception er)
            {
                strMsg = JString.ReplaceAll(er.Message.ToString());
            }
            return JString.CallBackCode(strCode, strMsg, "data", _json.ToString().TrimEnd(','));
        }
        private static string EscapeSqlText(string value)
        {
            // Doubles each single quote so the value stays inside one quoted SQL literal; for
            // example, O'Neil becomes O''Neil. Null is returned unchanged.
            return value == null ? value : value.Replace("'", "''");
        }
        private static string StripSqlQuotes(string value)
        {
            // Removes every single quote, for example O'Neil becomes ONeil. Null is returned
            // unchanged.
            return value == null ? value : value.Replace("'", "");
        }
        private static bool IsSafeSort(string sortOrder, string sortName)
        {
            // An empty or missing order or name rejects the sort, and the caller keeps its
            // default.
            if (string.IsNullOrEmpty(sortOrder) || string.IsNullOrEmpty(sortName)) return false;
            string order = sortOrder.Trim().ToLower();
            // The order is checked after trimming and lowercasing, so " DESC " passes. The name
            // may contain only letters, digits, '_', '.' and ','. For example, "xse.csrq,xse.xm"
            // passes, while "xse.csrq desc" fails because of the space.
            return (order == "asc" || order == "desc") && Regex.IsMatch(sortName, @"^[A-Za-z0-9_.,]+$");
        }
    }
}
