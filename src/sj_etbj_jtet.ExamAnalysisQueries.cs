/*
 * Serves child health-exam requests for one partial class. Each public method first checks the
 * operator's permission with AppCheckOperator, then reads filters from requst and builds SQL text
 * by concatenation. It returns a JString.CallBackCode envelope that carries the shared strCode and
 * strMsg and a data payload. GetExamStatistics runs several analysis views under one shared
 * filter, while jdetListSearch, tjListSearch and tyySearch pass field, table and condition strings
 * to JImportData.JGetDataSet for paged reads. The list methods share the paging fields
 * _pageCurrent, _pageSize, rowStart and rowEnd, and append their output to the shared _json
 * builder. EscapeSqlText and IsSqlIdentifier are the helpers used to prepare request text for the
 * SQL.
 */
using DataModels; using JDBGeneral; using JGeneral; using Newtonsoft.Json; using Newtonsoft.Json.Linq; using System; using System.Collections; using System.Collections.Generic; using System.Data; using System.Web; using System.Text.RegularExpressions; using System.Text; using System.IO; using System.Web.Hosting; using System.Collections.Specialized; using BusinessLogic; using eroStandComm;
namespace AppEtbj {

    public partial class sj_etbj_jtet {

        /// <summary>
        /// 儿童体检 体检分析 查询条件 btnfx
        /// </summary>
        /// <returns></returns>
        public string GetExamStatistics() {
            // Collects one JArray per analysis view under fixed keys. It is returned even when the
            // permission check fails, in which case the data is an empty object and strCode/strMsg
            // keep whatever AppCheckOperator set.
            JObject jo = new JObject();

            try {
                string xian = string.Empty;
                string zhen = string.Empty;
                string cun = string.Empty;
                //方案id
                string ff = requst["ff"];
                //年份
                string nf = requst["nf"];
                //季节
                string jj = requst["jj"];
                // 年龄1
                string nl1 = requst["nl1"];
                // 年龄 2
                string nl2 = requst["nl2"];
                // 统计方式
                string tjfs = requst["tjfs"];

                //地区

                string gsdqid = requst["yey_gsdqid"];
                //托幼机构ID
                string yeyid = requst["yeyid"];

                //体检类型
                string tjlb = requst["tjlb"];
                //统计类别
                string type = requst["type"];
                //出生日期
                string csrq = requst["csrq"];

                StringBuilder sbWhere = new StringBuilder();
                // Queries run only when the operator has browse rights on sj_jtet_kb_ettj;
                // otherwise nothing is queried and no success code is set here.
                if(BusinessLogic.bLoginCzy.AppCheckOperator(currentOperator, "sj_jtet_kb_ettj", "browse", ref strCode, ref strMsg)) {
                    strMsg = string.Empty;
                    DataSet ds = new DataSet();

                    //in 集合
                    string whereIn = string.Empty;

                    string jwhere = string.Empty;
                    string and = string.Empty;
                    string join = string.Empty;
                    string groupBy = string.Empty;
                    string orderBy = string.Empty;

                    #region 条件判断
                    // tjlb is concatenated without escaping, but only when it equals one of the
                    // two accepted literal values; any other value adds no exam-type filter.
                    if(!string.IsNullOrEmpty(tjlb)) {
                        if(tjlb == "在园体检" || tjlb == "入园体检") {
                            jwhere += "   and jkjc.tjlb='" + tjlb + "' ";
                        }
                    }
                    
                    // Each fragment starts with "and" because the queries below end in "where
                    // 1=1", so any subset of filters joins without special cases.
                    if(!string.IsNullOrEmpty(requst["nf"])) {

                        jwhere += "   and jkjc.nf='" + EscapeSqlText(requst["nf"]) + "' ";
                    }
                    if(!string.IsNullOrEmpty(requst["jj"])) {

                        jwhere += "   and jkjc.jj='" + EscapeSqlText(requst["jj"]) + "' ";
                    }
                    if(!string.IsNullOrEmpty(requst["yeyid"])) {

                        jwhere += "   and jkjc.yeyid='" + EscapeSqlText(requst["yeyid"]) + "' ";
                    }
                    if(!string.IsNullOrEmpty(requst["tjrq"])) {
                        // tjrq arrives as "start,end", and either side may be empty. A value with
                        // no comma gives only a start bound.
                        string startDate = requst["tjrq"].Split(',').Length > 0 ? requst["tjrq"].Split(',')[0] : "";
                        string dateStr = requst["tjrq"].Split(',').Length > 1 ? requst["tjrq"].Split(',')[1] : "";
                        if(!string.IsNullOrEmpty(startDate)) {
                            jwhere += " and jkjc.tjrq>='" + JGeneral.JString.GMTToLocal(startDate).ToString("yyyy-MM-dd") + "'";
                        }
                        if(!string.IsNullOrEmpty(dateStr)) {
                            // The end date is moved one day later and compared with a strict
                            // less-than, so exams at any time on the end day are still included.
                            // For an end day D the test becomes tjrq < D+1.
                            jwhere += " and jkjc.tjrq<'" + JGeneral.JString.GMTToLocal(dateStr).AddDays(1).ToString("yyyy-MM-dd") + "'";
                        }
                    }
                    if(!string.IsNullOrEmpty(requst["bjlb"])) {

                        jwhere += "   and jkjc.bjlb='" + EscapeSqlText(requst["bjlb"]) + "' ";
                    }
                    if(!string.IsNullOrEmpty(requst["bjmc"])) {

                        jwhere += "   and jkjc.bjmc='" + EscapeSqlText(requst["bjmc"]) + "' ";
                    }
                    if(!string.IsNullOrEmpty(gsdqid)) {
                        // The request value is resolved through GetDqid, and a prefix LIKE on the
                        // institution's gsd_dqid follows. A shorter, higher-level region code
                        // therefore matches every institution whose code starts with it.
                        gsdqid = BusinessLogic.RegionBusiness.GetDqid(requst["yey_gsdqid"]);
                        jwhere += "   and jkjc.yeyid in (select yeyid from " + DbHelper._ET + ".dbo.sj_jtet_yey where gsd_dqid like '" + EscapeSqlText(gsdqid) + "%') ";
                    }
                    #endregion

                    #region 分类list
                    #region 基本资料

                    // Every view is aliased jkjc so that the single jwhere string fits all seven
                    // queries. A filter column missing from any one view would make that query,
                    // and with it the whole response, fail.
                    JArray jbzl = DbHelper.QueryArr("select *from  " + DbHelper._ET + ".dbo.vw_jtet_tjfx_jbzl jkjc where 1=1  " + jwhere.ToString());
                    jo.Add("jbzl", jbzl);
                    #endregion

                    #region Top10
                    JArray yxtjTop = DbHelper.QueryArr("select *from  " + DbHelper._ET + ".dbo.vw_jtet_tjfx_yxtj_top10 jkjc where 1=1  " + jwhere.ToString());
                    jo.Add("yxtjTop", yxtjTop);
                    #endregion

                    #region 总表


                    JArray yxtjzb = DbHelper.QueryArr("select *from  " + DbHelper._ET + ".dbo.vw_jtet_tjfx_yxtj_zb jkjc where 1=1  " + jwhere.ToString());
                    // The response key here (yxjcrszb) differs from the view suffix (zb), so
                    // callers must use the key names given to jo.Add, not the view names.
                    jo.Add("yxjcrszb", yxtjzb);
                    #endregion

                    #region 年龄段

                    JArray yxtjnld = DbHelper.QueryArr("select *from  " + DbHelper._ET + ".dbo.vw_jtet_tjfx_yxtj_nld jkjc where 1=1  " + jwhere.ToString());
                    jo.Add("yxjcNld", yxtjnld);

                    #endregion

                    #region 体检结论统计表

                    JArray tjjltjb = DbHelper.QueryArr("select *from  " + DbHelper._ET + ".dbo.vw_jtet_tjfx_yxtj_jl jkjc where 1=1  " + jwhere.ToString());
                    jo.Add("tjjltjb", tjjltjb);

                    #endregion

                    #region 重点人员结论明细

                    JArray rymx = DbHelper.QueryArr("select *from  " + DbHelper._ET + ".dbo.vw_jtet_tjfx_yxtj_jlmx jkjc where 1=1  " + jwhere.ToString());
                    jo.Add("zdjlrymx", rymx);

                    #endregion

                    #region 其他人员概括




                    JArray qtryhz = DbHelper.QueryArr("select *from  " + DbHelper._ET + ".dbo.vw_jtet_tjfx_yxtj_hz jkjc where 1=1  " + jwhere.ToString());
                    jo.Add("qtryhz", qtryhz);
                    #endregion
                    #endregion



                    // Success is set only after all seven queries finish. An exception in any of
                    // them skips this, so the code stays as it was and the partially filled jo is
                    // still returned.
                    strCode = StatusCode._200;
                    strMsg = "数据获取成功";
                    
                }

            }
            catch(Exception ex) {
                // The exception text, after JString.ReplaceAll, becomes the message sent back to
                // the caller.
                strMsg = JString.ReplaceAll(ex.Message);
            }
            return JString.CallBackCode(strCode, strMsg, "data", jo.ToString());
        }
        /// <summary>
        /// 取下一个县排序号
        /// </summary>
        /// <returns></returns>
        private string GetNextSortIndex() {
            // Returns the largest xian_sx plus one as text, for example a maximum of 7 gives "8".
            // When GetSingle returns null the result is "1".
            int v = 1;
            object obj = DbHelper.GetSingle("select max(xian_sx) from " + DbHelper._ET + ".dbo.sj_jtet_bb_tynbb");
            if(obj != null) {
                v = Convert.ToInt32(obj) + 1;
            }
            else {
                v = 1;
            }

            return v.ToString();
        }
        //修改保存体检 综合分析 表格中的值
        public string updateSingle() {

            try {
                // Edit rights on sj_jtet_bb_tynbb are required. Without them the method returns at
                // once with the codes AppCheckOperator set.
                if(!BusinessLogic.bLoginCzy.AppCheckOperator(currentOperator, "sj_jtet_bb_tynbb", "edit", ref strCode, ref strMsg)) {
                    return JString.CallBackCode(strCode, strMsg, "data", _json.ToString());
                }
                DataModels.sj_jtet_bb_tynbb m = new DataModels.sj_jtet_bb_tynbb();
                string column = requst["column"];
                string vl = requst["value"];
                string sjid = requst["sjid"];
                string bblb = requst["bblb"];

                string execSql = string.Empty;
                // column must be a data column of a report section (jbqk_, b1_, b2_, b3_), not a
                // lock column (..._sd, ..._sd_czyxm), and value must be a plain signed decimal
                // such as -3 or 12.5. Both are then written unquoted into the UPDATE.
                if(!string.IsNullOrEmpty(sjid) && Regex.IsMatch(column ?? "", "^(jbqk|b[123])_(?!sd(_|$))[a-z0-9_]+$") && !string.IsNullOrEmpty(vl) && Regex.IsMatch(vl, @"^-?\d+(\.\d+)?$")) {
                    // The row is loaded for the operator's yhid and the given sjid. When no model
                    // comes back, nothing is written and no message is set.
                    m = BusinessLogic.bSjjtetbbtynbb.GetModel(currentOperator.yhid, sjid);
                    if(m != null) {
                        // bblb alone picks the section lock to check: tysqtmx uses jbqk_sd,
                        // tyyjbqk uses b1_sd, gzrypxqk uses b2_sd and wsbjqzqk uses b3_sd. Any
                        // other bblb builds no SQL.
                        switch(bblb) {
                            case "tysqtmx":
                                if(!m.jbqk_sd) {
                                    // The UPDATE is limited to the sjid row with zt=0, so a row in
                                    // another zt state is left unchanged even though the model was
                                    // found.
                                    execSql = "update  " + DbHelper._ET + ".dbo.sj_jtet_bb_tynbb" + "  set " + column + "=" + vl + " where sjid='" + EscapeSqlText(sjid) + "' and zt=0 ";
                                }
                                else {
                                    strMsg = "已锁定数据不能修改!";
                                }
                                break;
                            case "tyyjbqk":
                                if(!m.b1_sd) {
                                    execSql = "update  " + DbHelper._ET + ".dbo.sj_jtet_bb_tynbb" + "  set " + column + "=" + vl + " where sjid='" + EscapeSqlText(sjid) + "' and zt=0 ";
                                }
                                else {
                                    strMsg = "已锁定数据不能修改!";
                                }
                                break;
                            case "gzrypxqk":
                                if(!m.b2_sd) {
                                    execSql = "update  " + DbHelper._ET + ".dbo.sj_jtet_bb_tynbb" + "  set " + column + "=" + vl + " where sjid='" + EscapeSqlText(sjid) + "' and zt=0 ";
                                }
                                else {
                                    strMsg = "已锁定数据不能修改!";
                                }
                                break;
                            case "wsbjqzqk":
                                if(!m.b3_sd) {
                                    execSql = "update  " + DbHelper._ET + ".dbo.sj_jtet_bb_tynbb" + "  set " + column + "=" + vl + " where sjid='" + EscapeSqlText(sjid) + "' and zt=0 ";
                                }
                                else {
                                    strMsg = "已锁定数据不能修改!";
                                }
                                break;
                        }
                    }
                }

                else {
                    // Reached when sjid is missing or column or value fails the patterns above. A
                    // locked section or an unknown bblb does not reach this branch.
                    strMsg = "数据修改失败";
                }




                // execSql is empty when the section is locked, bblb is unknown or the model was
                // not found. In those cases strCode is not set to 200 and strMsg holds the lock
                // message or is empty.
                if(!string.IsNullOrEmpty(execSql)) {
                    DbHelper.ExecuteSql(execSql);
                    //修改单条修改的提示
                    strMsg = "数据保存成功";


                    strCode = StatusCode._200;

                }

            }
            catch(Exception EX) {
                strMsg = JString.ReplaceAll(EX.Message.ToString());
            }
            return JString.CallBackCode(strCode, strMsg, "data", _json.ToString());
        }
        /// <summary>
        /// 读取体检分析 查询条件
        /// </summary>
        /// <returns></returns>
        private string tygj_cond() {
            // Builds a condition fragment for a query that uses the aliases nbb and yey. It
            // returns an empty string when nf, gsd_dqid and zxxxid are all blank.
            string gjcond = string.Empty;




            //年份
            string nf = requst["nf"];
            if(!string.IsNullOrEmpty(nf)) {
                string start = nf + "-01-01";
                string end = nf + "-12-31";
            }



            //地区id
            string gsd_dqid = requst["gsd_dqid"];
            if(!string.IsNullOrEmpty(gsd_dqid)) {
                //前台是多乡镇村
                gsd_dqid = BusinessLogic.RegionBusiness.GetDqid(gsd_dqid);

                // Trims trailing zero groups so the code can be matched as a prefix: "110000"
                // becomes "11", and "110100" becomes "1101". The value must be at least four
                // characters long for these Substring calls.
                if(gsd_dqid.Substring(gsd_dqid.Length - 4) == "0000") {
                    gsd_dqid = gsd_dqid.Remove(2, gsd_dqid.Length - 2);
                }
                if(gsd_dqid.Substring(gsd_dqid.Length - 2) == "00") {
                    gsd_dqid = gsd_dqid.Remove(4, gsd_dqid.Length - 4);
                }
            }
            string zxxxid = requst["zxxxid"];

            //条件
            if(!string.IsNullOrWhiteSpace(nf)) {
                gjcond = gjcond + " and nbb.nf='" + EscapeSqlText(nf) + "'";
            }
            if(!string.IsNullOrWhiteSpace(gsd_dqid)) {
                // Compares the leading characters of nbb.yey_gsd_dqid, as many as the trimmed code
                // has, with that code. For "11" this gives left(nbb.yey_gsd_dqid,2)='11'.
                gjcond = gjcond + " and left(nbb.yey_gsd_dqid," + gsd_dqid.Length + ")= '" + EscapeSqlText(gsd_dqid) + "'";
            }
            if(!string.IsNullOrWhiteSpace(zxxxid)) {
                gjcond = gjcond + " and yey.gsdwid_zxxx='" + EscapeSqlText(zxxxid) + "'";
            }
            return gjcond;
        }
        /// <summary>
        /// 读取详细入园体检信息 btnReadXs
        /// </summary>
        /// <returns></returns>
        public string readJtet() {

            try {
                // Needs browse rights on sj_etbj_jtet_rytj. On failure the returned data is
                // whatever _json already held, with trailing commas removed.
                if(!BusinessLogic.bLoginCzy.AppCheckOperator(currentOperator, "sj_etbj_jtet_rytj", "browse", ref strCode, ref strMsg)) {
                    return JString.CallBackCode(strCode, strMsg, "data", _json.ToString().TrimEnd(','));
                }
                string etid = requst["etid"];
                string lb = requst["lb"];
                // Only checks that a row with zt=0 exists for this etid in sj_et_xse. The child
                // model below is loaded whether or not it does.
                object ob = DbHelper.GetSingle("select top 1 etid from " + DbHelper._ET + ".dbo.sj_et_xse where etid='" + EscapeSqlText(requst["etid"]) + "' and zt=0 ");
                JObject jo = new JObject();
                //此处读取学生基本信息（sj_et_xse）表数据
                DataModels.ChildRecord m = BusinessLogic.ChildInfoBusiness.GetModel(currentOperator.yhid, etid);
                //体检列表

                List<DataModels.sj_jtet_kb_ettj> modelList = BusinessLogic.ChildExamService.GetModelFilter(currentOperator.yhid, " and etid='" + EscapeSqlText(requst["etid"]) + "' and tjlb='" + EscapeSqlText(lb) + "' and zt=0");
                // The rytj or zytj flag is set from the exam list alone, even when the child row
                // is missing, and only for the two exact lb values.
                if(modelList.Count > 0) {
                    if(lb == "入园体检")
                        jo.Add("rytj", "是");
                    if(lb == "在园体检")
                        jo.Add("zytj", "是");
                }
                if(ob != null) {
                    if(m != null) {
                        jo.Add("etid", m.etid);
                        jo.Add("xm", m.xm);
                        jo.Add("xb", m.xb);
                        jo.Add("csrq", m.csrq);
                        // The county, township and village names are added only when the child's
                        // gsd_dqid resolves to a region model; otherwise only the personal fields
                        // go out.
                        DataModels.AdminRegion model = BusinessLogic.RegionBusiness.GetModel(currentOperator.yhid, m.gsd_dqid);
                        if(model != null) {
                            jo.Add("xian", model.xian);
                            jo.Add("xiang", model.xiang);
                            jo.Add("cun", model.cun);
                            jo.Add("gsd_dqid", model.dqid);
                        }


                    }
                }
                // Success is reported only when strMsg is still empty. jo is serialized into _json
                // only in that case, so a message set earlier suppresses the data.
                if(string.IsNullOrEmpty(strMsg)) {
                    strCode = StatusCode._200;
                    strMsg = "数据读取成功";
                    _json.Append(JGeneral.JsonHelper.SerializeObject(jo));
                }


            }
            catch(Exception EX) {
                strMsg = JString.ReplaceAll(EX.Message.ToString());
            }
            return JString.CallBackCode(strCode, strMsg, "data", _json.ToString().TrimEnd(','));
        }

        /// <summary>
        /// 查询 入园（在园）体检table jdetListDateGrid
        /// </summary>
        /// <returns></returns>
		public string jdetListSearch() {
            try {
                if(BusinessLogic.bLoginCzy.AppCheckOperator(currentOperator, "sj_etbj_jtet_rytj", "browse", ref strCode, ref strMsg)) {
                    //dtjet_list未体检的幼儿列表 ytjet_list已体检的幼儿列表
                    string v = requst["lx"];
                    string lb = requst["lb"];
                    string _fld = string.Empty;
                    string _tbl = string.Empty;
                    string _cond = string.Empty;
                    string order = string.Empty;
                    DataSet ds = new DataSet();
                    string sort = "desc";
                    string sortName = "csrq";
                    string gby = "etid";
                    DataSet dsNoTj = new DataSet();

                    if(!string.IsNullOrEmpty(requst["page"])) {
                        // A non-numeric page or pageSize makes Convert.ToInt32 throw. The catch
                        // below turns that into strMsg.
                        _pageCurrent = Convert.ToInt32(requst["page"]);
                    }
                    if(!string.IsNullOrEmpty(requst["pageSize"])) {
                        _pageSize = Convert.ToInt32(requst["pageSize"]);
                        // A pageSize of zero or below is replaced by 1500 rather than rejected.
                        if(_pageSize < 1) {
                            _pageSize = 1500;
                        }
                        // Sort overrides are read only when pageSize is also sent, and both
                        // sortOrder and sortName must pass IsSqlIdentifier. Otherwise the per-list
                        // default sort column is used.
                        if(!string.IsNullOrEmpty(requst["sortOrder"]) && IsSqlIdentifier(requst["sortOrder"]) && IsSqlIdentifier(requst["sortName"])) {
                            sort = requst["sortOrder"];
                            sortName = requst["sortName"];
                        }
                    }
                    if(_pageCurrent > 0) {
                        // Converts a page number to an inclusive row range, for example page 3
                        // with size 20 gives rows 41 to 60. When page is 0 or absent, rowStart and
                        // rowEnd keep the values they already had.
                        rowStart = (_pageCurrent - 1) * _pageSize + 1;
                        rowEnd = _pageCurrent * _pageSize;
                    }
                    StringBuilder wh = new StringBuilder();
                    if(!string.IsNullOrEmpty(requst["sfz_hm"])) {
                        // These fragments write their literals with doubled quotes and escape the
                        // value twice, so one quote in the input becomes four, in line with the
                        // doubled-quote form used throughout this condition string.
                        wh.Append(" and xse.sfz_hm like ''%" + EscapeSqlText(EscapeSqlText(requst["sfz_hm"])) + "%''");
                    }
                    if(!string.IsNullOrEmpty(requst["xm"])) {
                        wh.Append(" and xse.xm like ''%" + EscapeSqlText(EscapeSqlText(requst["xm"])) + "%''");
                    }
                    if(!string.IsNullOrEmpty(requst["xb"])) {
                        wh.Append(" and xse.xb like ''%" + EscapeSqlText(EscapeSqlText(requst["xb"])) + "%''");
                    }
                    if(!string.IsNullOrEmpty(requst["csrq"])) {
                        // Same "start,end" split as the exam-date filter, with the end day moved
                        // one day later so the whole day counts.
                        string startDate = requst["csrq"].Split(',').Length > 0 ? requst["csrq"].Split(',')[0] : "";
                        string dateStr = requst["csrq"].Split(',').Length > 1 ? requst["csrq"].Split(',')[1] : "";
                        if(!string.IsNullOrEmpty(startDate)) {
                            wh.Append(" and xse.csrq>=''" + JGeneral.JString.GMTToLocal(startDate).ToString("yyyy-MM-dd") + "''");
                        }
                        if(!string.IsNullOrEmpty(dateStr)) {
                            wh.Append(" and xse.csrq<''" + JGeneral.JString.GMTToLocal(dateStr).AddDays(1).ToString("yyyy-MM-dd") + "''");
                        }
                    }
                    if(v == "dtjet_list") {//未体检的幼儿
                        // The exam table is left-joined only on exams of type lb with zt=0, so a
                        // child without such an exam keeps a row with a null ettj.sjid.
                        _tbl = " " + DbHelper._ET + ".dbo.sj_et_xse xse  inner join " + DbHelper._ET + ".dbo.sj_etbj_jbzl jbzl on jbzl.etid=xse.etid and jbzl.zt=0 and xse.zt=0   left join " + DbHelper._ET + ".dbo.sj_jtet_kb_ettj ettj on jbzl.etid=ettj.etid and ettj.zt=0  and  ettj.tjlb=''" + EscapeSqlText(EscapeSqlText(lb)) + "''     inner join " + DbHelper._DM + ".dbo.dm_xtgl_dwdm dwdm on jbzl.dwid = dwdm.dwid and dwdm.zt=0 ";
                        // sftj is '1' when a matching exam row joined and '0' otherwise. The home
                        // and current addresses are each built from two nullable parts, with null
                        // parts treated as empty.
                        _fld = " case when isnull(ettj.sjid,'''' ) !='''' then ''1'' else ''0'' end  as sftj,xse.etid,xse.xm,xse.sfz_hm,xse.yz2,jbzl.nl,xse.lxdh,xse.fq_nl,xse.mq_nl,xse.fmfs,convert(varchar,xse.csrq,23) as csrq,xse.fq_xm,xse.lxdh_fq ,xse.mq_xm, xse.lxdh_mq, isnull(xse.hkdz_dqfhmc,'''')+isnull(xse.hkdz_mx,'''') as hkdz, isnull(xse.jtzz_dqfhmc,'''')+isnull(xse.jtzz_mx,'''') as jtzz ";
                        sortName = "jbzl.jdrq";
                        gby = "xse.etid";
                        // Keeps only the rows where no exam of type lb joined, which turns the
                        // left join into an "exam missing" list.
                        wh.Append(" and isnull(ettj.sjid,'''')=''''  ");
                    }
                    else if(v == "ytjet_list") {//已体检的幼儿

                        // The exam table is inner-joined here, so only children with an exam of
                        // type lb remain. The kindergarten join is limited to institutions whose
                        // gsd_dqid starts with the operator's dqid_xq.
                        _tbl = " " + DbHelper._ET + ".dbo.sj_et_xse xse  left join " + DbHelper._ET + ".dbo.sj_etbj_jbzl jbzl on jbzl.etid=xse.etid and jbzl.zt=0 and xse.zt=0   inner join " + DbHelper._ET + ".dbo.sj_jtet_kb_ettj ettj on jbzl.etid=ettj.etid and ettj.zt=0  and  ettj.tjlb=''" + EscapeSqlText(EscapeSqlText(lb)) + "''    left join " + DbHelper._ET + ".dbo.sj_jtet_yey yey on yey.yeyid = ettj.yeyid and yey.zt = 0 and yey.gsd_dqid like ''" + currentOperator.dqid_xq + "%'' inner join " + DbHelper._DM + ".dbo.dm_xtgl_dwdm dwdm on jbzl.dwid = dwdm.dwid and dwdm.zt=0 ";
                        _fld = @"ettj.sjid,ettj.etid,convert(varchar,tjrq,23) as tjrq,jbzl.kh,ettj.xm,ettj.xb,convert(varchar,ettj.csrq,23) as csrq,ettj.sznl as nl,ettj.tz,ettj.tz_lcpj1,tz_lcpj2,ettj.tz_lcpj6,ettj.sc,ettj.sc_lcpj1,sc_lcpj2,ettj.sc_lcpj6,ettj.sgtz_lcpj1,sgtz_lcpj2,ettj.sgtz_lcpj6,tgfypj,jbsj,qdsj,CONVERT(varchar,ettj.cjrq,23) as lrrq ";
                        sortName = "ettj.tjrq";
                        gby = "xse.etid";
                    }
                    else if(v == "jstj_list") {//缺失体检量
                        // Lists sj_jtet_jstj records together with their kindergarten. tj.sjid
                        // serves as the paging key.
                        _tbl = DbHelper._ET + ".dbo.sj_jtet_jstj tj inner join " + DbHelper._ET + ".dbo.sj_jtet_yey yey on yey.yeyid=tj.yeyid";
                        _fld = " tj.sjid,tj.yeymc,tj.xm,tj.xb,CONVERT(varchar(100), tj.csrq, 23) as csrq,CONVERT(varchar(100), tj.tjrq, 23) as tjrq,tj.tjyy,tj.czyxm";
                        sortName = "tj.tjrq";
                        gby = "tj.sjid";
                    }
                    // Only the last branch uses wh. ytjet_list and jstj_list take their conditions
                    // from tjcxWhere and jstjWhere, so the sfz_hm, xm, xb and csrq filters built
                    // above apply only to the other lx values.
                    if(v == "ytjet_list") {
                        ds = JDBGeneral.JImportData.JGetDataSet(gby, _tbl, _fld, rowStart, rowEnd, sortName, sort, tjcxWhere());
                    }
                    else if(v == "jstj_list") {
                        ds = JDBGeneral.JImportData.JGetDataSet(gby, _tbl, _fld, rowStart, rowEnd, sortName, sort, jstjWhere());
                    }
                    else {
                        ds = JDBGeneral.JImportData.JGetDataSet(gby, _tbl, _fld, rowStart, rowEnd, sortName, sort, wh.ToString());
                    }
                    ds.Dispose();
                    // The grid JSON is appended to the shared _json, and the TrimEnd(',') in the
                    // return strips trailing commas.
                    _json.Append(JString.DataSetToDataGrid(ds));
                    strCode = StatusCode._200;
                    strMsg = "数据获取成功";
                }
            }
            catch(Exception ex) {
                strMsg = JString.ReplaceAll(ex.Message.ToString());
            }
            return JString.CallBackCode(strCode, strMsg, "data", _json.ToString().TrimEnd(','));
        }
        /// <summary>
        /// 替换输出成汉字
        /// </summary>
        /// <param name="lb"></param>
        /// <param name="shorted"></param>
        /// <returns></returns>
        private string getCHN(string lb, bool shorted) {
            // Maps a short category code to its Chinese label, and any other code is returned
            // unchanged. For example "fpe" gives "肥胖儿".
            string returnstr = "";
            switch(lb) {
                case "yybl":
                    returnstr = "营养不良";
                    break;
                case "fpe":
                    returnstr = "肥胖儿";
                    break;
                case "glb":
                    returnstr = "佝偻病";
                    break;
                case "px":
                    returnstr = "贫血儿";
                    break;
                case "jxe":
                    returnstr = "畸形儿";
                    break;
                default:
                    returnstr = lb;
                    break;
            }

            // With shorted set, only the first character is kept, so "fpe" yields "肥". The code or
            // label must be non-empty, because Substring(0,1) on an empty string throws.
            if(shorted) {
                returnstr = returnstr.Substring(0, 1);
            }
            return returnstr;
        }

        /// <summary>
        /// Validates an exam record, with b true for a new record and false for an edit. All
        /// messages are concatenated, and an empty result means the record passed.
        /// </summary>
        private string ettjSaveVal(bool b, DataModels.sj_jtet_kb_ettj model) {
            StringBuilder sb = new StringBuilder();
            if(string.IsNullOrEmpty(model.jcjg)) {
                sb.Append("检查结果不能为空!");
            }
            if(string.IsNullOrEmpty(model.jcys_zj)) {
                sb.Append("总检医生不能为空!");
            }
            // DefaultValueForNullDate marks a date that was never filled in, so an exam date equal
            // to it counts as missing.
            if(model.tjrq == eroStandComm.DefaultValue.DefaultValueForNullDate) {
                sb.Append("体检日期不能为空!");
            }
            if(string.IsNullOrEmpty(model.jcdwid)) {
                sb.Append("检查单位不能为空!");
            }
            // DateTime.Compare is negative when tjrq is later than now, so an exam dated in the
            // future is rejected.
            if(DateTime.Compare(DateTime.Now, model.tjrq) < 0) {
                sb.Append("检查日期不能大于当前日期!");
            }
            // For a new record, the same-day duplicate check runs only when no earlier rule
            // failed. It compares tjrq via DateTime.ToString, so the date text follows the current
            // culture's format.
            if(b && string.IsNullOrEmpty(sb.ToString())) {//判断当日是否体检
                List<DataModels.sj_jtet_kb_ettj> listEdit = BusinessLogic.ChildExamService.GetModelFilter(currentOperator.yhid, " and etid='" + EscapeSqlText(model.etid) + "' and tjrq='" + model.tjrq.ToString() + "'and tjlb='" + EscapeSqlText(model.tjlb) + "'");
                if(listEdit.Count > 0) {
                    sb.Append("该日已有检查记录存在!");
                }
            }
            // For an edit, the record's dwid must belong to the operator's own unit or a unit in
            // its area, as decided by checkGxdw.
            if(!b) {//修改时判断是否本单位数据
                if(!BusinessLogic.bLoginCzy.checkGxdw(currentOperator, model.dwid)) {
                    sb.Append("非本单位(辖区单位)数据不能修改");
                }
            }

            return sb.ToString();
        }
        /// <summary>
        /// 查询体检列表  tjListSearch
        /// </summary>
        /// <returns></returns>
        public string tjListSearch() {
            try {

                // Needs browse rights on sj_etbj_jtet_tjcx, and the paging and sort handling below
                // repeats jdetListSearch.
                if(BusinessLogic.bLoginCzy.AppCheckOperator(currentOperator, "sj_etbj_jtet_tjcx", "browse", ref strCode, ref strMsg)) {

                    string _fld = string.Empty;
                    string _tbl = string.Empty;
                    string _cond = string.Empty;
                    string order = string.Empty;
                    DataSet ds = new DataSet();
                    string sort = "desc";
                    string sortName = "csrq";

                    DataSet dsNoTj = new DataSet();

                    if(!string.IsNullOrEmpty(requst["page"])) {
                        _pageCurrent = Convert.ToInt32(requst["page"]);
                    }
                    if(!string.IsNullOrEmpty(requst["pageSize"])) {
                        _pageSize = Convert.ToInt32(requst["pageSize"]);
                        if(_pageSize < 1) {
                            _pageSize = 1500;
                        }
                        if(!string.IsNullOrEmpty(requst["sortOrder"]) && IsSqlIdentifier(requst["sortOrder"]) && IsSqlIdentifier(requst["sortName"])) {
                            sort = requst["sortOrder"];
                            sortName = requst["sortName"];
                        }
                    }
                    if(_pageCurrent > 0) {
                        rowStart = (_pageCurrent - 1) * _pageSize + 1;
                        rowEnd = _pageCurrent * _pageSize;
                    }


                    StringBuilder wh = new StringBuilder();
                    // zt=0 is always applied first, and the optional filters after it are all
                    // joined with "and".
                    wh.Append(" and ettj.zt=0 ");
                    if(!string.IsNullOrEmpty(requst["tjlb"])) {
                        wh.Append(" and ettj.tjlb=''" + EscapeSqlText(EscapeSqlText(requst["tjlb"])) + "''");
                    }
                    if(!string.IsNullOrEmpty(requst["gsd_dqid"])) {
                        // The region is resolved through GetDqid. The region model's dqid is used
                        // when one is found, and the escaped resolved code otherwise.
                        string strtmp = BusinessLogic.RegionBusiness.GetDqid(requst["gsd_dqid"]);
                        DataModels.AdminRegion model = BusinessLogic.RegionBusiness.GetModel(currentOperator.yhid, strtmp);
                        if(model != null) {
                            wh.Append(" and ettj.yey_dqid=''" + model.dqid + "''");
                        }
                        else {
                            wh.Append(" and ettj.yey_dqid=''" + EscapeSqlText(EscapeSqlText(strtmp)) + "''");
                        }
                    }
                    if(!string.IsNullOrEmpty(requst["yeyid"])) {
                        wh.Append(" and ettj.yeyid=''" + EscapeSqlText(EscapeSqlText(requst["yeyid"])) + "''");
                    }
                    if(!string.IsNullOrEmpty(requst["yeymc"])) {
                        wh.Append(" and ettj.yeymc=''" + EscapeSqlText(EscapeSqlText(requst["yeymc"])) + "''");
                    }
                    if(!string.IsNullOrEmpty(requst["tjrq"])) {
                        string startDate = requst["tjrq"].Split(',').Length > 0 ? requst["tjrq"].Split(',')[0] : "";
                        string dateStr = requst["tjrq"].Split(',').Length > 1 ? requst["tjrq"].Split(',')[1] : "";
                        if(!string.IsNullOrEmpty(startDate)) {
                            wh.Append(" and ettj.tjrq>=''" + JGeneral.JString.GMTToLocal(startDate).ToString("yyyy-MM-dd") + "''");
                        }
                        if(!string.IsNullOrEmpty(dateStr)) {
                            wh.Append(" and ettj.tjrq<''" + JGeneral.JString.GMTToLocal(dateStr).AddDays(1).ToString("yyyy-MM-dd") + "''");
                        }
                    }
                    if(!string.IsNullOrEmpty(requst["xm"])) {
                        wh.Append(" and ettj.xm like ''%" + EscapeSqlText(EscapeSqlText(requst["xm"])) + "%''");
                    }
                    if(!string.IsNullOrEmpty(requst["xb"])) {
                        wh.Append(" and ettj.xb=''" + EscapeSqlText(EscapeSqlText(requst["xb"])) + "''");

                    }
                    // "是" filters to bxhj=1, and any other non-empty value filters to bxhj=0.
                    if(!string.IsNullOrEmpty(requst["bxhj"])) {
                        if(requst["bxhj"] == "是")
                            wh.Append(" and ettj.bxhj=''1''");
                        else
                            wh.Append(" and ettj.bxhj=''0''");
                    }
                    _tbl = DbHelper._ET + ".dbo.sj_jtet_kb_ettj ettj";
                    // sy, fp and yybl are derived columns: sy comes from a text match in jcjg, and
                    // fp and yybl repeat tgfypj when it contains the matching term, or '-' when it
                    // does not.
                    _fld = " year(tjrq) as nf,''''  as tjbh, ettj.xm,ettj.xb,ettj.sjid,ettj.etid,ettj.tjlb,ettj.yeymc,CONVERT(varchar(100), ettj.csrq, 23) as csrq,CONVERT(varchar(100), ettj.tjrq, 23) as tjrq,case when ettj.bxhj=1 then ''是'' else ''否'' end as bxhj,ettj.sznl,convert(varchar,ettj.tz) as tz ,ettj.tz_lcpj1 as tz_lcpj1,convert(varchar,ettj.sc) as sc,ettj.sc_lcpj1 as sc_lcpj1,ettj.tgfypj,ettj.sgtz_lcpj2,convert(varchar,ettj.xss) as xss,ettj.qc, case when ettj.jcjg like ''%沙眼%'' then ''有'' else ''无'' end as sy , case when ettj.tgfypj like ''%肥胖%'' then tgfypj else ''-'' end  as fp, case when ettj.tgfypj like ''%营养不良%'' then tgfypj else ''-'' end  as yybl, ettj.xss_pj as xss_pj,ettj.jcdwmc,ettj.jcys_zj,ettj.jcjg ";
                    // ettj.sjid is the paging key, and sortName and sort choose the order within a
                    // page.
                    ds = JDBGeneral.JImportData.JGetDataSet("ettj.sjid", _tbl, _fld, rowStart, rowEnd, sortName, sort, wh.ToString());

                    ds.Dispose();
                    _json.Append(JString.DataSetToDataGrid(ds));
                    strCode = StatusCode._200;
                    strMsg = "数据获取成功";
                }
            }
            catch(Exception ex) {
                strMsg = JString.ReplaceAll(ex.Message.ToString());
            }
            return JString.CallBackCode(strCode, strMsg, "data", _json.ToString().TrimEnd(','));
        }

        /// <summary>
        /// 读取体检托幼机构信息 tyySearch 
        /// </summary>
        /// <returns></returns>
        public string tyySearch() {
            try {

                // Needs browse rights on sj_etbj_jtet_tyycx. A valid sortName here replaces gby,
                // which is the column passed as the sort column below.
                if(BusinessLogic.bLoginCzy.AppCheckOperator(currentOperator, "sj_etbj_jtet_tyycx", "browse", ref strCode, ref strMsg)) {

                    string _fld = string.Empty;
                    string _tbl = string.Empty;
                    string order = "asc";
                    string gby = "yeyid";
                    DataSet ds = new DataSet();

                    if(!string.IsNullOrEmpty(requst["page"])) {
                        _pageCurrent = Convert.ToInt32(requst["page"]);
                    }
                    if(!string.IsNullOrEmpty(requst["pageSize"])) {
                        _pageSize = Convert.ToInt32(requst["pageSize"]);
                        if(_pageSize < 1) {
                            _pageSize = 1500;
                        }
                        if(!string.IsNullOrEmpty(requst["sortOrder"]) && IsSqlIdentifier(requst["sortOrder"]) && IsSqlIdentifier(requst["sortName"])) {
                            order = requst["sortOrder"];
                            gby = requst["sortName"];
                        }
                    }
                    if(_pageCurrent > 0) {
                        rowStart = (_pageCurrent - 1) * _pageSize + 1;
                        rowEnd = _pageCurrent * _pageSize;
                    }
                    StringBuilder wh = new StringBuilder();
                    //地区
                    string gsd_dqid = requst["gsd_dqid"];
                    if(!string.IsNullOrEmpty(gsd_dqid)) {
                        gsd_dqid = BusinessLogic.RegionBusiness.GetDqid(requst["gsd_dqid"]);
                        if(!string.IsNullOrEmpty(gsd_dqid)) {
                            // Trims trailing zero groups in the same way as tygj_cond, so "110000"
                            // becomes "11", and then matches gsd_dqid as a prefix.
                            if(gsd_dqid.Substring(gsd_dqid.Length - 4) == "0000") {
                                gsd_dqid = gsd_dqid.Remove(2, gsd_dqid.Length - 2);
                            }
                            if(gsd_dqid.Substring(gsd_dqid.Length - 2) == "00") {
                                gsd_dqid = gsd_dqid.Remove(4, gsd_dqid.Length - 4);
                            }
                            wh.Append(" and gsd_dqid like ''" + EscapeSqlText(EscapeSqlText(gsd_dqid)) + "%''");
                        }
                    }
                    // zt=0 is appended whether or not a region filter was added.
                    wh.Append(" and zt=0");

                    if(!string.IsNullOrEmpty(requst["yeyid"])) {
                        // yeyid is matched as a substring, not exactly, so a partial institution
                        // id lists every kindergarten whose id contains it.
                        wh.Append(" and yeyid like ''%" + EscapeSqlText(EscapeSqlText(requst["yeyid"])) + "%''");
                    }
                    if(!string.IsNullOrEmpty(requst["xz"])) {
                        wh.Append(" and xz=''" + EscapeSqlText(EscapeSqlText(requst["xz"])) + "''");
                    }
                    if(!string.IsNullOrEmpty(requst["jb"])) {
                        wh.Append(" and jb=''" + EscapeSqlText(EscapeSqlText(requst["jb"])) + "''");

                    }
                    _fld = " *";
                    _tbl = DbHelper._ET + ".dbo.sj_jtet_yey";
                    // yeyid is the paging key, and the rows are ordered by gby in the order given
                    // by order, ascending unless sortOrder overrides it.
                    ds = JDBGeneral.JImportData.JGetDataSet("yeyid", _tbl, _fld, rowStart, rowEnd, gby, order, wh.ToString());

                    ds.Dispose();
                    _json.Append(JString.DataSetToDataGrid(ds));
                    strCode = StatusCode._200;
                    strMsg = "数据获取成功";
                }
            }
            catch(Exception ex) {
                strMsg = JString.ReplaceAll(ex.Message.ToString());
            }
            return JString.CallBackCode(strCode, strMsg, "data", _json.ToString().TrimEnd(','));
        }

        /// <summary>
        /// 转义SQL字符串中的单引号
        /// </summary>
        /// <param name="value"></param>
        /// <returns></returns>
        private static string EscapeSqlText(string value) {
            // Doubles each single quote so the text can sit inside a quoted SQL literal, for
            // example O'Neil becomes O''Neil. A null value is returned as null.
            return value == null ? null : value.Replace("'", "''");
        }

        /// <summary>
        /// 判断是否为合法的列名或排序关键字
        /// </summary>
        /// <param name="value"></param>
        /// <returns></returns>
        private static bool IsSqlIdentifier(string value) {
            // Accepts only letters, digits, underscores and dots. For example "ettj.tjrq" and
            // "desc" pass, but "tjrq desc" fails because of the space, and so does an empty or
            // null value.
            return !string.IsNullOrEmpty(value) && Regex.IsMatch(value, @"^[A-Za-z0-9_.]+$");
        }
    }
}
