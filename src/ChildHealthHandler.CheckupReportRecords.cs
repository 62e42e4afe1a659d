/*
 * Handles the report-record endpoints of the child health handler. It saves report records stored
 * in sj_etbj_bb_jbqd, toggles their lock flag, lists them, and builds a home-visit count grid.
 * Each method reads its inputs from the shared requst collection and the logged-in
 * currentOperator, assembles SQL text, and runs it through DbHelper. Outcomes go into the shared
 * strCode and strMsg fields, and each method ends by wrapping them with JString.CallBackCode.
 * Three methods send the text built up in _json as the payload, while QueryReportList sends its
 * own JObject; exceptions are caught inside each method and their message becomes strMsg.
 */
namespace AppEtbj
{
    using DataModels;
    using JDBGeneral;
    using JGeneral;
    using Newtonsoft.Json;
    using Newtonsoft.Json.Linq;
    using System;
    using System.Collections;
    using System.Collections.Generic;
    using System.Data;
    using System.Text;
    using System.Threading.Tasks;
    using System.Web;
    using System.Web.SessionState;
    using BusinessLogic;
    public partial class ChildHealthHandler
    {
        /// <summary>
        /// Saves the report records posted as a JSON array in requst["data"]. A record with an sjid
        /// updates its stored row. A record without one first looks for an active row with the same
        /// region, type, year, period, grouping and ss, and updates that row if found; otherwise it
        /// is inserted with computed period dates and codes. An unlocked row is only overwritten
        /// when the "fg" overwrite flag is non-empty. A locked row (sd true) is never written here.
        /// </summary>
        public string SaveReportRecords()
        {
            try
            {
                // When the check fails, AppCheckOperator fills strCode and strMsg through ref, but
                // the else branch at the end replaces that message with its own.
                if (bLoginCzy.AppCheckOperator(this.currentOperator, "sj_etbj_tjfx_jbqd", "edit", ref this.strCode, ref this.strMsg))
                {
                    this.strMsg = string.Empty;
                    ArrayList SQLStringList = new ArrayList();
                    ArrayList ListRz = new ArrayList();
                    // bblx selects the report type; the values handled below are nbb and khnbb
                    // (yearly, stored as nbb), bnbb (half-year, period in bnbb), jbb (quarterly,
                    // period in tjjd) and ybb (monthly, period in bbyf).
                    string bblx = requst["bblx"];
                    string bbnf = requst["bbnf"];
                    string bbyf = requst["bbyf"];
                    string tjjd = requst["tjjd"];
                    string bnbb = requst["bnbb"];
                    string order = requst["order"];
                    string sjly = requst["sjly"];
                    string hklb = requst["hklb"];
                    string lb = requst["lb"];
                    string tjfs = requst["tjfs"];
                    string ja = requst["ja"];
                    string fg = requst["fg"];//是否覆盖

                   
                    string wjfmc = string.Empty;
                    string JaName = string.Empty;

                    string dqid= RegionBusiness.GetDqid(requst["dqid"]);

                    // An empty bblx only sets a message and processing continues. Existing records
                    // can still be saved; for new records no date branch matches below, so the
                    // empty date string makes Convert.ToDateTime throw and the catch replaces the
                    // message.
                    if (!string.IsNullOrEmpty(bblx))
                    {
                        // Yearly reports have no sub-period, so the period is stored and matched
                        // as "0".
                        if (bblx == "nbb" || bblx == "khnbb")
                        {
                            bbyf = "0";
                        }
                    }
                    else
                    {
                        this.strMsg = "请先填写报表类型";
                       
                    }
                    // Maps the case-status filter text to the code written into ja_dm: 1, 0 or 2.
                    // Any other value leaves wjfmc empty, and new records then fall back to code 2
                    // with its matching name.
                    if (ja == "已结案")
                    {
                         wjfmc = "1";
                         JaName = "已结案";
                    }
                    else if (ja == "未结案")
                    {
                        wjfmc = "0";
                        JaName = "未结案";
                    }
                    else if (ja == "不限")
                    {
                        wjfmc = "2";
                        JaName = "不限";
                    }
                    // With no data the method only reports a data error; nothing is written.
                    string data = requst["data"];
                    if (!string.IsNullOrEmpty(data))
                    {
                        List<ReportRecord2> list = JsonConvert.DeserializeObject<List<ReportRecord2>>(data);
                        // Each record is committed in its own transaction at the end of the loop
                        // body, so records before a failing one stay saved.
                        foreach (ReportRecord2 dbq in list)
                        {
                            bool type = false;
                            // A record that carries sjid targets an existing row and is looked up
                            // under the operator's yhid.
                            if (!string.IsNullOrEmpty(dbq.sjid))
                            {

                                ReportRecord2 jb = BusinessLogic.bSjetbjbbjbqd.GetModel(currentOperator.yhid, dbq.sjid);

                                // Identity, region, period and status fields are taken from the
                                // stored row, not from the client. Only the remaining posted
                                // values change, and period or region cannot be moved by an
                                // update.
                                if (!jb.sd && !string.IsNullOrEmpty(fg))
                                {
                                    dbq.sjid = jb.sjid;
                                    dbq.yhid = currentOperator.yhid;
                                    dbq.dwid = jb.dwid;
                                    dbq.zt = jb.zt;
                                    dbq.dl = jb.dl;
                                    dbq.ja_dm = jb.ja_dm;
                                    dbq.ja_mc = jb.ja_mc;
                                    dbq.qsrq = jb.qsrq;
                                    dbq.zzrq = jb.zzrq;
                                    dbq.hklb = jb.hklb;
                                    dbq.dqfhmc = jb.dqfhmc;
                                    dbq.dqfhjc = jb.dqfhjc;
                                    dbq.dqmc = jb.dqmc;
                                    dbq.dqid = jb.dqid;
                                    dbq.xzdqid = jb.xzdqid;
                                    dbq.ywlb = jb.ywlb;

                                    // The saved row is always written unlocked, and both its
                                    // modification time and bbh are set to the current time.
                                    dbq.sd = false;
                                    dbq.sd_czyxm = string.Empty;
                                    dbq.last_modified = DateTime.Now;
                                    dbq.bbh = DateTime.Now;
                                    dbq.nf = jb.nf;
                                    dbq.yf = jb.yf;
                                    dbq.bblx = jb.bblx;

                                    type = false;
                                    SQLStringList.Add(bSjetbjbbjbqd.InsertUpdateSqlForValue(dbq));
                                }
                                else if (!jb.sd && string.IsNullOrEmpty(fg))
                                {
                                    this.strMsg = "非锁定数据需要勾选覆盖后才能保存！";
                                }
                                else if (jb.sd)
                                {
                                    strMsg = "锁定数据不能更改！";
                                }
                            }
                            else
                            {
                                // No sjid: the type and period are derived from the request the
                                // same way as for an insert, so the duplicate check below compares
                                // like with like.
                                string yfv = string.Empty;
                                if (requst["bblx"] == "nbb"||requst["bblx"] == "khnbb")
                                {
                                    dbq.bblx = "nbb";
                                    dbq.yf = "0";
                                    yfv = "0";
                                }
                                else if (requst["bblx"] == "bnbb")
                                {
                                    dbq.bblx = "bnbb";
                                    dbq.yf = requst["bnbb"];
                                    yfv = requst["bnbb"];
                                }
                                else if (requst["bblx"] == "jbb")
                                {
                                    dbq.bblx = "jbb";
                                    dbq.yf = requst["tjjd"];
                                    yfv = requst["tjjd"];
                                }
                                else
                                {
                                    dbq.bblx = "ybb";
                                    dbq.yf = requst["bbyf"];
                                    yfv = requst["bbyf"];
                                }

                                // Looks for an active (zt=0) row with the same region, type, year,
                                // period, grouping (dl from tjfs) and ss. Text values pass through
                                // EscapeSqlText before being spliced into the query.
                                Object ssExist = DbHelper.GetSingle(@"select top 1 sjid from " + DbHelper._ET + @".dbo.sj_etbj_bb_jbqd where xzdqid='" + EscapeSqlText(dbq.xzdqid) + @"' and bblx='" + EscapeSqlText(dbq.bblx) + @"' and nf='" + EscapeSqlText(bbnf) + @"' and yf='" + EscapeSqlText(yfv) + @"' and dl='" + EscapeSqlText(tjfs) + @"' and ss='" + EscapeSqlText(dbq.ss) + @"' and zt=0");
                                if (ssExist != null)
                                {
                                    ReportRecord2 jbl = BusinessLogic.bSjetbjbbjbqd.GetModel(currentOperator.yhid, ssExist.ToString());
                                    // A matching row is taken over exactly as in the sjid path:
                                    // the posted record inherits its sjid and fixed fields and
                                    // replaces its contents.
                                    if (!jbl.sd && !string.IsNullOrEmpty(fg))
                                    {
                                        dbq.sjid = jbl.sjid;
                                        dbq.yhid = currentOperator.yhid;
                                        dbq.dwid = jbl.dwid;
                                        dbq.sjid = jbl.sjid;
                                        dbq.zt = jbl.zt;
                                        dbq.dl = jbl.dl;
                                        dbq.ja_dm = jbl.ja_dm;
                                        dbq.ja_mc = jbl.ja_mc;
                                        dbq.qsrq = jbl.qsrq;
                                        dbq.zzrq = jbl.zzrq;
                                        dbq.hklb = jbl.hklb;
                                        dbq.dqfhmc = jbl.dqfhmc;
                                        dbq.dqfhjc = jbl.dqfhjc;
                                        dbq.dqmc = jbl.dqmc;
                                        dbq.dqid = jbl.dqid;
                                        dbq.ywlb = jbl.ywlb;

                                        dbq.sd = false;
                                        dbq.sd_czyxm = string.Empty;
                                        dbq.last_modified = DateTime.Now;
                                        dbq.bbh = DateTime.Now;
                                        dbq.nf = jbl.nf;
                                        dbq.yf = jbl.yf;
                                        dbq.bblx = jbl.bblx;

                                        type = false;
                                        SQLStringList.Add(bSjetbjbbjbqd.InsertUpdateSqlForValue(dbq));
                                    }
                                    else
                                    {
                                        // Reached both when the matching row is locked and when
                                        // the overwrite flag is missing; in both cases nothing is
                                        // queued for this record.
                                        this.strMsg = jbl.nf + jbl.dqmc + "已存在未锁定的数据";
                                    }

                                }
                                else
                                {
                                    // No matching row exists, so a new row is built with a fresh
                                    // sjid generated from the operator's unit.
                                    dbq.yhid = currentOperator.yhid;
                                    dbq.sjid = JImportData.GetTableid(currentOperator.dwid);
                                    if (requst["bblx"] == "nbb" || requst["bblx"] == "khnbb")
                                    {
                                        dbq.bblx = "nbb";
                                        dbq.yf = "0";
                                    }
                                    else if (requst["bblx"] == "bnbb")
                                    {
                                        dbq.bblx = "bnbb";
                                        dbq.yf = requst["bnbb"];
                                    }
                                    else if (requst["bblx"] == "jbb")
                                    {
                                        dbq.bblx = "jbb";
                                        dbq.yf = requst["tjjd"];
                                    }
                                    else
                                    {
                                        dbq.bblx = "ybb";
                                        dbq.yf = requst["bbyf"];
                                    }
                                    dbq.ywlb = requst["sjly"];
                                    // A missing hklb is stored as "all".
                                    dbq.hklb = requst["hklb"] == null ? "all" : requst["hklb"];
                                    // Grouping by unit keeps the posted region ids and uses the
                                    // region name as both the full and the short name. Grouping by
                                    // region reloads all region fields from the region table.
                                    if (tjfs == "dw")
                                    {
                                        dbq.xzdqid = dbq.xzdqid;
                                        dbq.dqid = dbq.dqid;
                                        dbq.dqfhjc = dbq.dqmc;
                                        dbq.dqfhmc = dbq.dqmc;
                                    }
                                    else
                                    {
                                        AdminRegion model = RegionBusiness.GetModel(currentOperator.yhid, dbq.xzdqid);
                                        // If the region lookup finds nothing, the posted region
                                        // values are kept unchanged.
                                        if (model != null)
                                        {
                                            dbq.dqid = model.dqid;
                                            dbq.xzdqid = model.xzdqid;
                                            dbq.dqmc = model.dqmc;
                                            dbq.dqfhjc = model.dqfhmc;
                                            dbq.dqfhmc = model.dqfhmc;
                                        }
                                    }
                                    // New rows take the operator's level and unit, start active
                                    // (zt 0), and are stamped with the current time.
                                    dbq.sjjb = currentOperator.czyjb;
                                    dbq.sjjbmc = currentOperator.czyjbmc;
                                    dbq.zt = 0;
                                    dbq.dwid = currentOperator.dwid;
                                    dbq.bbh = DateTime.Now;
                                    dbq.last_modified = DateTime.Now;

                                    // Builds the report period as a half-open range [qssj, zzsj).
                                    // Year N gives N-01-01 to (N+1)-01-01. The half-year, quarter
                                    // and month splits use the boundaries below.
                                    string qssj = string.Empty;
                                    string zzsj = string.Empty;
                                    dbq.nf = bbnf;
                                    if (bblx == "nbb" || bblx == "khnbb")
                                    {
                                        qssj = Convert.ToInt32(bbnf).ToString() + "-01-01";
                                        zzsj = (Convert.ToInt32(bbnf) + 1).ToString() + "-01-01";

                                    }
                                    else if (bblx == "bnbb")
                                    {


                                        // Half year "1" runs from N-01-01 to N-06-21; any other
                                        // value runs from N-06-21 to (N+1)-01-01.
                                        if (requst["bnbb"] == "1")
                                        {
                                            qssj = Convert.ToInt32(bbnf).ToString() + "-01-01";
                                            zzsj = Convert.ToInt32(bbnf).ToString() + "-06-21";
                                        }
                                        else
                                        {
                                            qssj = Convert.ToInt32(bbnf).ToString() + "-06-21";
                                            zzsj = (Convert.ToInt32(bbnf) + 1).ToString() + "-01-01";
                                        }

                                    }
                                    else if (bblx == "jbb")
                                    {
                                        // Quarters use the 21st as the boundary. Example: year N
                                        // with tjjd "2" gives N-03-21 up to N-06-21. A tjjd
                                        // outside 1–4 leaves both strings empty, and the
                                        // conversion below throws.
                                        if (requst["tjjd"] == "1")
                                        {
                                            qssj = Convert.ToInt32(bbnf).ToString() + "-01-01";
                                            zzsj = Convert.ToInt32(bbnf).ToString() + "-03-21";
                                        }
                                        else if (requst["tjjd"] == "2")
                                        {
                                            qssj = Convert.ToInt32(bbnf).ToString() + "-03-21";
                                            zzsj = Convert.ToInt32(bbnf).ToString() + "-06-21";
                                        }
                                        else if (requst["tjjd"] == "3")
                                        {
                                            qssj = Convert.ToInt32(bbnf).ToString() + "-06-21";
                                            zzsj = Convert.ToInt32(bbnf).ToString() + "-09-21";
                                        }
                                        else if (requst["tjjd"] == "4")
                                        {
                                            qssj = Convert.ToInt32(bbnf).ToString() + "-09-21";
                                            zzsj = (Convert.ToInt32(bbnf) + 1).ToString() + "-01-01";
                                        }
                                    }
                                    else if (bblx == "ybb")
                                    {
                                        // A monthly report starts on the first of bbyf.
                                        // AddMonths(1) gives the next first, so month 12 rolls
                                        // over to January 1 of the next year.
                                        qssj = Convert.ToInt32(bbnf).ToString() + "-" + bbyf + "-01";
                                        DateTime dt = Convert.ToDateTime(qssj);
                                        dt = dt.AddMonths(1);
                                        zzsj = dt.ToString("yyyy-MM-dd");
                                    }
                                    // An empty qssj or zzsj (unmatched type or period) makes
                                    // Convert.ToDateTime throw. The outer catch then stops the
                                    // whole loop, and records committed earlier stay saved.
                                    dbq.qsrq = Convert.ToDateTime(qssj);
                                    dbq.zzrq = Convert.ToDateTime(zzsj);
                                    // Any lb other than "cun" or "bxd" leaves only_cun as it came
                                    // in the posted JSON.
                                    if (lb == "cun")
                                    {
                                        dbq.only_cun = true;
                                    }
                                    else if (lb == "bxd")
                                    {
                                        dbq.only_cun = false;
                                    }
                                    // dl stores the grouping mode, and any tjfs other than "dw" is
                                    // saved as "dq".
                                    if (tjfs == "dw")
                                    {
                                        dbq.dl = "dw";
                                    }
                                    else
                                    {
                                        dbq.dl = "dq";
                                    }


                                    // Falls back to code 2 and its name when the case-status
                                    // filter was missing or unrecognised.
                                    if (!string.IsNullOrEmpty(wjfmc))
                                    {
                                        dbq.ja_dm =  Convert.ToByte(wjfmc);
                                        dbq.ja_mc = JaName;
                                    }
                                    else
                                    {
                                        dbq.ja_dm = Convert.ToByte(2);
                                        dbq.ja_mc = "不限";
                                    }
                                    type = true;
                                    SQLStringList.Add(bSjetbjbbjbqd.InsertUpdateSqlForValue(dbq));
                                }


                            }
                            // Runs this record's statement as a transaction, then clears the list
                            // so the next record starts a fresh batch. The success message
                            // overwrites any earlier failure message, so the final text reflects
                            // the last record that was written or refused.
                            if (SQLStringList.Count > 0)
                            {
                                DbHelper.ExecuteSqlTran(SQLStringList);
                                SQLStringList.Clear();
                                this.strMsg = "数据保存成功";
                                this.strCode = StatusCode._200;
                            }
                        }
                    }
                    else
                    {
                        this.strMsg = "数据保存失败，数据错误！";
                    }
                }

                else
                {
                    this.strMsg = "数据保存失败，参数错误！";
                }
            }
            catch (Exception ex)
            {
                // Exception text is passed through JString.ReplaceAll before being returned as the
                // message.
                this.strMsg = JString.ReplaceAll(ex.Message);
            }
            // Trailing commas are trimmed from _json before it is placed under "data".
            return JString.CallBackCode(this.strCode, this.strMsg, "data", this._json.ToString().TrimEnd(new char[] { ',' }));
        }

        /// <summary>
        /// Toggles the lock flag (sd) of each posted record that carries an sjid: a locked row
        /// becomes unlocked and an unlocked row becomes locked. Each change is executed as its own
        /// batch.
        /// </summary>
        public string LockReportRecords()
        {
            try
            {
                if (bLoginCzy.AppCheckOperator(this.currentOperator, "sj_etbj_tjfx_jbqd", "edit", ref this.strCode, ref this.strMsg))
                {
                    this.strMsg = string.Empty;
                    ArrayList ListRz = new ArrayList();
                    ArrayList sqlList = new ArrayList();
                    string data = requst["data"];
                    if (!string.IsNullOrEmpty(data))
                    {
                        List<ReportRecord2> list = JsonConvert.DeserializeObject<List<ReportRecord2>>(data);
                        ReportRecord2 model = new ReportRecord2();
                        foreach (ReportRecord2 dbq in list)
                        {
                            bool yn = false;
                            // Records without sjid and ids with no stored row only set a message;
                            // the loop moves on to the next record.
                            if (!string.IsNullOrEmpty(dbq.sjid))
                            {
                                model = bSjetbjbbjbqd.GetModel(currentOperator.yhid, dbq.sjid);
                                if (model != null)
                                {
                                    // The stored lock state decides the direction, and the posted
                                    // sd value is ignored.
                                    if (model.sd)
                                    {
                                        model.yhid = currentOperator.yhid;
                                        model.sd = false;
                                        yn = true;
                                        sqlList.Add(bSjetbjbbjbqd.UpdateSql(model));
                                        // The update is run through ExecuteSqlTran and cleared
                                        // only when ExecuteSqlTranVal returns true. Otherwise the
                                        // statement stays in sqlList and is sent again with the
                                        // next record's batch.
                                        if (DbHelper.ExecuteSqlTranVal(sqlList,ref strMsg))
                                        {
                                            DbHelper.ExecuteSqlTran(sqlList);
                                            sqlList.Clear();
                                            this.strMsg = "数据解锁成功";
                                            this.strCode = StatusCode._200;
                                            // The follow-up statements in ListRz run on a
                                            // background task after the response path continues.
                                            // Exceptions there go to the exception log under
                                            // "jbqdLock" and never reach the caller.
                                            Task tk = new Task(delegate ()
                                            {
                                                try
                                                {
                                                    if (ListRz.Count > 0)
                                                    {
                                                        DbHelper.ExecuteSqlTran(ListRz);
                                                    }
                                                }
                                                catch (Exception ex)
                                                {
                                                    bRzexcption.WriteExcption("jbqdLock", ex, currentOperator);
                                                }
                                            });
                                            tk.Start();
                                        }
                                    }
                                    else
                                    {
                                        // Same sequence as the unlock branch, but it sets sd to
                                        // true and reports that the data was locked.
                                        model.yhid = currentOperator.yhid;
                                        model.sd = true;
                                        yn = true;
                                        sqlList.Add(bSjetbjbbjbqd.UpdateSql(model));
                                        if (DbHelper.ExecuteSqlTranVal(sqlList, ref strMsg))
                                        {
                                            DbHelper.ExecuteSqlTran(sqlList);
                                            sqlList.Clear();
                                            this.strMsg = "数据锁定成功";
                                            this.strCode = StatusCode._200;
                                            Task tk = new Task(delegate ()
                                            {
                                                try
                                                {
                                                    if (ListRz.Count > 0)
                                                    {
                                                        DbHelper.ExecuteSqlTran(ListRz);
                                                    }
                                                }
                                                catch (Exception ex)
                                                {
                                                    bRzexcption.WriteExcption("jbqdLock", ex, currentOperator);
                                                }
                                            });
                                            tk.Start();
                                        }
                                    }
                                }
                                else
                                {
                                    this.strMsg = "未找到对应的数据";
                                }

                            }
                            else
                            {
                                this.strMsg = "未选择锁定的数据";
                            }
                        }

                    }
                    else
                    {
                        this.strMsg = "数据保存失败，数据错误！";
                    }
                }
                else
                {
                    this.strMsg = "数据保存失败，参数错误！";
                }
            }
            catch (Exception ex)
            {
                this.strMsg = JString.ReplaceAll(ex.Message);
            }
            string backStr = JString.CallBackCode(this.strCode, this.strMsg, "data", this._json.ToString().TrimEnd(new char[] { ',' }));
            return backStr;
        }

        /// <summary>
        /// Lists report records for the requested type, source, year, household category, period,
        /// region and case status, joined to the region table for the region name. The rows are
        /// returned as a JSON array under "jbqdList".
        /// </summary>
        public string QueryReportList()
        {
            JObject ots = new JObject();
            try
            {
                string strQsrq = string.Empty;
                string strZzrq = string.Empty;
                string strbblx = string.Empty;
                string bbnf = requst["bbnf"];
                string bblx = requst["bblx"];
                string bbyf = requst["yf"];
                string hklb = requst["hklb"];
                string sjly = requst["sjly"];
                string tjlx = requst["tjlx"];
                string tjfs = requst["tjfs"];
                string dqid = requst["dqid"];
                string ja = requst["ja"];
                string xqdw = requst["xqdw"];
                string qxdw = requst["qxdw"];
                 System.Text.StringBuilder sqlWhere = new StringBuilder();
                // No else branch: when the rights check fails, the strCode and strMsg set by
                // AppCheckOperator are returned with an empty JObject.
                if (bLoginCzy.AppCheckOperator(this.currentOperator, "sj_etbj_bb_jbqd", "browse", ref this.strCode, ref this.strMsg))
                 {
                    this.strMsg = string.Empty;
                    DataSet dts = new DataSet();

                    string dqids = string.Empty;
                    string qxdws = string.Empty;

                    string strWhere = string.Empty;

                    // Each filter is added only when its value is non-empty, and the text values
                    // pass through EscapeSqlText.
                    if (!string.IsNullOrEmpty(bblx))
                    {
                        strWhere = strWhere + "   and bblx='" + EscapeSqlText(bblx) + "' ";
                    }
                    if (!string.IsNullOrEmpty(sjly))
                    {
                        strWhere = strWhere + "   and ywlb='" + EscapeSqlText(sjly) + "' ";
                    }
                    if (!string.IsNullOrEmpty(bbnf))
                    {
                        strWhere = strWhere + "   and jbqd.nf='" + EscapeSqlText(bbnf) + "' ";
                    }
                    if (!string.IsNullOrEmpty(hklb))
                    {
                        strWhere = strWhere + "   and hklb='" + EscapeSqlText(hklb) + "' ";
                    }
                    // Yearly types are stored with period "0", so the period filter is forced to
                    // match them.
                    if (bblx == "nbb" || bblx == "khnbb")
                    {
                        bbyf = "0";
                    }
                    if (!string.IsNullOrEmpty(bbyf))
                    {
                        strWhere = strWhere + "   and yf='" + EscapeSqlText(bbyf) + "' ";
                    }

                    dqid = RegionBusiness.GetDqid(requst["dqid"]);

                    AdminRegion dqmodel = RegionBusiness.GetModel(currentOperator.yhid, dqid);
                    if (dqmodel != null)
                    {
                        dqid = dqmodel.dqid;
                        // Shortens the region id to a prefix for the LIKE below. An id ending in
                        // "0000" keeps its first two characters, and any other id ending in "00"
                        // keeps its first four. Example: "370000" gives "37" and "370200" gives
                        // "3702", while "370203" stays whole. The id must have at least four
                        // characters, or Substring throws.
                        if (dqid.Substring(dqid.Length - 4) == "0000")
                        {
                            dqid = dqmodel.dqid.Remove(2, dqid.Length - 2);
                        }
                        if (dqid.Substring(dqid.Length - 2) == "00")
                        {
                            dqid = dqid.Remove(4, dqid.Length - 4);
                        }
                        if (!string.IsNullOrEmpty(dqid))
                        {
                            strWhere = strWhere + " and jbqd.xzdqid like '" + EscapeSqlText(dqid) + "%'";
                        }

                    }

                    // Case-status filter using the same 1/0/2 codes that SaveReportRecords writes
                    // into ja_dm.
                    if (ja == "已结案")
                    {
                        strWhere += " and ja_dm=1 ";
                    }
                    else if (ja == "未结案")
                    {
                        strWhere += " and ja_dm= 0";
                    }
                    else if (ja == "不限")
                    {
                        strWhere += " and ja_dm= 2";
                    }
                     JArray xqData;
                     // Unit grouping restricts rows to the unit ids listed in the xqdw and qxdw
                     // JSON arrays (their "value" properties) through an IN list. The list is
                     // added only when at least one array is non-empty.
                     if (tjfs == "dw")
                    {
                        strWhere += " and dl='dw'  ";
                        xqData = JArray.Parse(xqdw);

                        string strdwsql = string.Empty;
                        if (xqData.Count > 0 || (!string.IsNullOrEmpty(qxdw) && JArray.Parse(qxdw).Count > 0))
                        {
                            strdwsql += " and jbqd.dqid in (";
                            for (int i = 0; i < xqData.Count; i++)
                            {
                                JObject jtm = JObject.Parse(xqData[i].ToString());
                                if (!string.IsNullOrEmpty(jtm["value"].ToString()))
                                {
                                    if (i == 0)
                                    {
                                        strdwsql = strdwsql + "'" + jtm["value"].ToString() + "'";
                                    }
                                    else
                                    {
                                        strdwsql = strdwsql + ",'" + jtm["value"].ToString() + "'";
                                    }
                                }
                            }

                            JArray qxData = JArray.Parse(qxdw);
                            if (qxData.Count > 0)
                            {
                                for (int i = 0; i < qxData.Count; i++)
                                {
                                    JObject jtm = JObject.Parse(qxData[i].ToString());
                                    if (!string.IsNullOrEmpty(jtm["value"].ToString()))
                                    {
                                        // A qxdw id gets no leading comma only when it is the
                                        // first entry and xqdw was empty. For example, xqdw [a]
                                        // and qxdw [b, c] give ('a','b','c').
                                        if (i == 0 && xqData.Count == 0)
                                        {
                                            strdwsql = strdwsql + "'" + jtm["value"].ToString() + "'";
                                        }
                                        else
                                        {
                                            strdwsql = strdwsql + ",'" + jtm["value"].ToString() + "'";
                                        }
                                    }
                                }
                            }
                            strdwsql += ")";
                            strWhere += strdwsql;
                        }
                    }
                    else
                    {
                        // Region grouping only returns rows saved with dl 'dq'.
                        strWhere += " and dl='dq' ";
                    }

                    // The inner join keeps only rows whose xzdqid matches an active region entry
                    // of the operator's yhid, and it adds that region's dqmc.
                    sqlWhere.Append(@" select xzdq.dqmc, jbqd.* from    "+DbHelper._ET+ @".dbo.sj_etbj_bb_jbqd jbqd  inner join  " + DbHelper._DM +@".dbo.dm_xtgl_xzdq xzdq on xzdq.dqid=jbqd.xzdqid and xzdq.zt=0 and xzdq.yhid='"+currentOperator.yhid+"'   ");
                    sqlWhere.Append(" where 1=1 " + strWhere + "   ");
                    JArray data = DbHelper.QueryArr(sqlWhere.ToString());
                    ots.Add("jbqdList", data);
                    this.strCode = StatusCode._200;
                    this.strMsg = "数据获取成功";
                }
            }
            catch (Exception ex)
            {
                this.strMsg = JString.ReplaceAll(ex.Message);
            }
            return JString.CallBackCode(this.strCode, this.strMsg, "data", ots.ToString());
        }

        /// <summary>
        /// Builds a grid of home-visit counts, counting distinct children per region prefix or per
        /// unit for a date range and a set of optional filters. The rows come back with columns dm,
        /// mc and fszs. This method does no rights check.
        /// </summary>
        public string BuildVisitStatisticsGrid()
        {
            try
            {
                string group = string.Empty;
                string selectstr = string.Empty;
                StringBuilder bdr = new StringBuilder();
                // length is how many leading characters of the unit's region id are joined against
                // xzdq.dqid. "xian" uses 6, "xiang" uses 9, and "cun" keeps the default 12.
                int length = 12;

                if (requst["tjlx"] == "xian")
                {
                    selectstr = "left(xzdq.dqid,6) as '代码',dqmc as '名称'";
                    group = "left(xzdq.dqid,6),dqmc";
                    length = 6;
                }
                else if (requst["tjlx"] == "xiang")
                {
                    selectstr = "left(xzdq.dqid,9) as '代码',dqmc as '名称'";
                    group = "left(xzdq.dqid,9),dqmc";
                    length = 9;
                }
                else if (requst["tjlx"] == "cun")
                {
                    selectstr = "left(xzdq.dqid,12) as '代码',dqmc as '名称'";
                    group = "left(xzdq.dqid,12),dqmc";
                }
                else if (requst["tjlx"] == "dw")
                {
                    selectstr = "dwdm.dm as '代码',dwdm.mc as '名称'";
                    group = "dwdm.dm,dwdm.mc";
                    // 0 means the unit's full dqid is joined, so each unit is grouped under its
                    // own code and name.
                    length = 0;
                }
                string bbnf = requst["bbnf"];
                string bblx = requst["bblx"];
                string bbyf = requst["yf"];
                string bbrq = string.Empty;
                string kssj = requst["rq1"];
                string jssj = requst["rq2"];
                // nbb and ybb compute the range from year and month, the same way as in
                // SaveReportRecords. Every other type, including "rysd", uses rq1 and rq2 as sent.
                if (bblx == "nbb")
                {
                    bbrq = "年报表";
                    kssj = Convert.ToInt32(bbnf).ToString() + "-01-01";
                    jssj = (Convert.ToInt32(bbnf) + 1).ToString() + "-01-01";
                }
                else if (bblx == "ybb")
                {
                    bbrq = "月报表";
                    kssj = Convert.ToInt32(bbnf).ToString() + "-" + bbyf + "-01";
                    DateTime dt = Convert.ToDateTime(kssj);
                    dt = dt.AddMonths(1);
                    jssj = dt.ToString("yyyy-MM-dd");
                }
                if (bblx == "rysd")
                {
                    bbrq = "任意时段";
                }
                bdr.Append("select ");
                bdr.Append(selectstr);
                bdr.Append(" ,COUNT(distinct jtfs.etid) as '访视总数' ");
                bdr.Append(" from "+DbHelper._ET+ @".dbo.sj_et_jtfs jtfs inner join " + DbHelper._ET + @".dbo.sj_et_xse xse on xse.etid = jtfs.etid ");
                bdr.Append(" inner join "+DbHelper._DM+ @".dbo.dm_xtgl_dwdm dwdm on fsdwid = dwdm.dwid ");
                bdr.Append(" inner join "+DbHelper._DM+ @".dbo.dm_xtgl_xzdq xzdq on xzdq.dqid = "+ (length == 0 ? "dwdm.dqid" : "left(dwdm.dqid," + length.ToString() + ")"));
                bdr.Append(" left join "+DbHelper._ET+ @".dbo.sj_etbj_fwxm fwxm on fwxm.zt = 0 and fwxm.sjbid = jtfs.sjid and fwxm.sjb = 'sj_et_xsefs' and fwxm.dm = 'xsefs_fs' ");
                bdr.Append(@" where jtfs.zt = 0 and xse.zt = 0 and dwdm.zt = 0 and xzdq.zt = 0 and xzdq.ty=0 ");
                // Both bounds go through JString.GMTToLocal and are compared as a half-open range:
                // fsrq from the start up to, but excluding, the end.
                if (!string.IsNullOrEmpty(kssj))
                {
                    bdr.Append(" and fsrq>='" + JString.GMTToLocal(kssj).ToString("yyyy-MM-dd") + "'");
                }
                if (!string.IsNullOrEmpty(jssj))
                {
                    bdr.Append(" and fsrq<'" + JString.GMTToLocal(jssj).ToString("yyyy-MM-dd") + "'");
                }
                // The region filter is applied only when gsd_dqid was sent and resolves to a
                // region of the operator's yhid, and it matches by prefix.
                string dqid = RegionBusiness.GetDqid(requst["gsd_dqid"]);
                AdminRegion dqmodel = RegionBusiness.GetModel(currentOperator.yhid, dqid);
                if (!string.IsNullOrEmpty(requst["gsd_dqid"]))
                {
                    if (dqmodel != null)
                    {
                        bdr.Append(" and xzdq.dqid like '" + dqmodel.dqid + "%'");
                    }
                }
                // fwxm is left-joined, so a zfxm condition in WHERE also drops visits that have no
                // matching service-item row.
                if (requst["jf"] == "zf")
                {
                    bdr.Append(" and fwxm.zfxm = 1 ");
                }
                else if (requst["jf"] == "mf")
                {
                    bdr.Append(" and fwxm.zfxm = 0 ");
                }
                // Compares the first 2, 4 or 6 characters of the child's hkdz_dqid with the same
                // prefixes of the operator's dqid. The operator's dqid must have at least six
                // characters, or Substring throws. Example: "bshi" keeps ids sharing the first
                // four characters, and "ws" keeps ids not sharing the first two.
                if (requst["hj"] == "bxian")
                {
                    bdr.Append(" and xse.hkdz_dqid like '" + currentOperator.dqid.Substring(0, 6) + "%' ");
                }
                else if (requst["hj"] == "wxian")
                {
                    bdr.Append(" and xse.hkdz_dqid like '" + currentOperator.dqid.Substring(0, 2) + "%' and xse.hkdz_dqid not like '" + currentOperator.dqid.Substring(0, 6) + "%' ");
                }
                else if (requst["hj"] == "bshi")
                {
                    bdr.Append(" and xse.hkdz_dqid like '" + currentOperator.dqid.Substring(0, 4) + "%' ");
                }
                else if (requst["hj"] == "wshi")
                {
                    bdr.Append(" and xse.hkdz_dqid like '" + currentOperator.dqid.Substring(0, 2) + "%' and xse.hkdz_dqid not like '" + currentOperator.dqid.Substring(0, 4) + "%' ");
                }
                else if (requst["hj"] == "bswx")
                {
                    bdr.Append(" and xse.hkdz_dqid like '" + currentOperator.dqid.Substring(0, 4) + "%' and xse.hkdz_dqid not like '" + currentOperator.dqid.Substring(0, 6) + "%' ");
                }
                else if (requst["hj"] == "bswx")
                {
                    bdr.Append(" and xse.hkdz_dqid like '" + currentOperator.dqid.Substring(0, 2) + "%' and xse.hkdz_dqid not like '" + currentOperator.dqid.Substring(0, 6) + "%' ");
                }
                else if (requst["hj"] == "bsws")
                {
                    bdr.Append(" and xse.hkdz_dqid like '" + currentOperator.dqid.Substring(0, 2) + "%' and xse.hkdz_dqid not like '" + currentOperator.dqid.Substring(0, 4) + "%' ");
                }
                else if (requst["hj"] == "ws")
                {
                    bdr.Append(" and xse.hkdz_dqid not like '" + currentOperator.dqid.Substring(0, 2) + "%' ");
                }
                // Keeps only children whose gsd_dqid has at least 12 characters.
                if (requst["gsdxd"] == "cun")
                {
                    bdr.Append(" and LEN(xse.gsd_dqid) >= 12 ");
                } 
                // "不限" and an empty value mean no visit-method filter.
                if (!string.IsNullOrEmpty(requst["fsfs"]) && requst["fsfs"] != "不限")
                {
                    bdr.Append(" and fsfs_dm = '" + EscapeSqlText(requst["fsfs"]) + "' ");
                }
                // Rows are ordered by the same columns they are grouped by.
                bdr.Append(" group by " + group);
                bdr.Append(" order by " + group);
                // Swaps the Chinese column aliases for dm, mc and fszs across the whole SQL text
                // before it runs.
                bdr = bdr.Replace("代码", "dm").Replace("名称", "mc").Replace("访视总数", "fszs");

                // Only the first table of the result is converted into the grid data.
                DataSet ds = DbHelper.Query(bdr.ToString());
                ds.Dispose();

                // The grid text is appended to _json, which CallBackCode returns with trailing
                // commas trimmed.
                this._json.Append(JString.DataTableToDataGrid(ds.Tables[0]));
                this.strCode = StatusCode._200;
                this.strMsg = "数据获取成功！";
            }
            catch (Exception ex)
            {
                this.strMsg = JString.ReplaceAll(ex.Message);
            }
            return JString.CallBackCode(this.strCode, this.strMsg, "data", this._json.ToString().TrimEnd(new char[] { ',' }));
        }
    }
}
