/*
 * Handles a child's health ledger from web request fields: one action endpoint changes ledger,
 * tracking, follow-up and child-info records, and two read endpoints return paged grids of
 * management log and follow-up rows. The action method reads `requst`, checks the operator's
 * permission, loads the current records, and queues the SQL for the chosen `czlx` in one list.
 * That list runs as a single transaction only when no branch wrote a refusal into `strMsg`. All
 * three methods share the class's `strCode`, `strMsg` and `_json` state, and answer through
 * `JString.CallBackCode`. The grid methods also share the paging fields `_pageCurrent`,
 * `_pageSize`, `rowStart` and `rowEnd`.
 */
using JDBGeneral;
using eroStandComm;
using JGeneral;
using System;
using System.Collections;
using System.Data;
using System.Text;
using System.Text.RegularExpressions;
using System.Web;
using DataModels;
using Newtonsoft.Json.Linq;
using AppYcf;
using Newtonsoft.Json;
namespace AppEtbj
{
    public partial class ChildHealthHandler
    {
        /// <summary>
        /// 儿童台账异动
        /// </summary>
        /// <returns></returns>
        public string ettzAciton()
        {
            // Every failure from parsing, lookup or execution lands in the catch below. The reply
            // is always built from whatever `strCode`, `strMsg` and `_json` hold at the end.
            try
            {
                // `etid` names the child, `czlx` picks the branch below, and `hklb` is the
                // household-category label sent by the client.
                string etid = requst["etid"];//儿童id
                string czlx = requst["czlx"];//操作类型
                string hklb = requst["hklb"];
                // Only the `lrgl` action passes true to `boolToCzfs`; every other action is
                // checked with the false mode. On refusal the method returns at once, with the
                // codes the check filled in.
                if (!BusinessLogic.bLoginCzy.AppCheckOperator(currentOperator, "sj_et_tzda", JString.boolToCzfs(czlx == "lrgl"), ref strCode, ref strMsg))
                {
                    return JString.CallBackCode(strCode, strMsg, "data", this._json.ToString().TrimEnd(new char[] { ',' }));
                }
                // Collects every insert or update statement for this request, so they commit or
                // fail together in `ExecuteSqlTran` below.
                ArrayList sqlList = new ArrayList();
                // Loads four records for the same child: ledger (`tz`), basic record (`bj`),
                // newborn basic-condition record (`xse_jb`) and child info (`xse`). Any of them
                // may be null. `bSjetxsejbqk.GetModel` takes `etid` before `yhid`, unlike the
                // other three.
                var tz = BusinessLogic.bSjettzda.GetModel(currentOperator.yhid, etid);
                var bj = BusinessLogic.ChildBasicBusiness.GetModel(currentOperator.yhid, etid);
                var xse_jb = BusinessLogic.bSjetxsejbqk.GetModel(etid, currentOperator.yhid);
                var xse = BusinessLogic.ChildInfoBusiness.GetModel(currentOperator.yhid, etid);
                // Maps the Chinese category label to a short code; for example "县内" becomes
                // "bxian". A label that is not listed keeps its original text.
                switch (hklb)
                {
                    case "不限":
                        hklb = "all";
                        break;

                    case "县内":
                        hklb = "bxian";
                        break;

                    case "县外":
                        hklb = "wxian";
                        break;

                    case "市内":
                        hklb = "bshi";
                        break;

                    case "市外":
                        hklb = "wshi";
                        break;

                    case "省外":
                        hklb = "wseng";
                        break;

                    case "市内县外":
                        hklb = "bswx";
                        break;

                    case "省内县外":
                        hklb = "bsewx";
                        break;

                    case "省内市外":
                        hklb = "bsws";
                        break;

                    default:
                        break;
                }
                // The whole action dispatch depends on the child-info record. When it is missing,
                // or `czlx` matches no branch, nothing is queued and `strMsg` stays empty. The
                // commit step then runs with an empty list and still reports success.
                if (xse != null)
                {
                    // Bringing a child under management is refused if a ledger row already exists,
                    // or if the child's owning unit (`gsdwid`) is empty or differs from the
                    // operator's unit.
                    if (czlx == "lrgl")                     //纳入管理
                    {
                        if (tz != null)
                        {
                            strMsg = "该儿童已纳入管理，不能重复管理";
                        }
                        else if (string.IsNullOrEmpty(xse.gsdwid) || xse.gsdwid != currentOperator.dwid)
                        {
                            strMsg = "该儿童没有归属到贵单位，不能纳入贵单位台账";
                        }
                        else
                        {
                            // The new ledger row starts unclosed (`ja`), not transferred (`zc`),
                            // unlocked (`sd`) and active (`zt` = 0), and is owned by the
                            // operator's unit.
                            tz = new ChildRegister();
                            tz.yhid = xse.yhid;
                            tz.etid = xse.etid;
                            tz.lrglrq = DateTime.Now;
                            tz.lrgldwmc = currentOperator.dwmc;
                            // The serial number is one more than the current maximum across the
                            // whole ledger table, not per unit. For example, a max of 41 gives 42.
                            // When the query returns null, numbering starts at 1.
                            int bh = 1;
                            var obj = DbHelper.GetSingle("select max(bh) from " + DbHelper._ET + ".dbo.sj_et_tzda");//获取最大编号
                            if (obj != null)
                            {
                                bh = Convert.ToInt32(obj) + 1;
                            }
                            tz.bh = bh;
                            // The ledger year is set only when `tznf` is sent; otherwise it keeps
                            // the model's default.
                            if (!string.IsNullOrEmpty(requst["tznf"]))
                                tz.nf = Convert.ToInt32(requst["tznf"]);
                            tz.dwid = currentOperator.dwid;
                            // Checkbox-style fields: any non-empty value means true, and an absent
                            // or empty field means false.
                            tz.hc = string.IsNullOrEmpty(requst["hc"]) ? false : true;
                            // The region id from the request is first resolved through `GetDqid`
                            // and then loaded. Only the resolved region's id and full name are
                            // copied, while the address detail comes from the child-info record.
                            if (!string.IsNullOrEmpty(requst["tz_hkdz_dqid"]))
                            {
                                var tzDqid = BusinessLogic.RegionBusiness.GetDqid(requst["tz_hkdz_dqid"]);
                                var hkdz = BusinessLogic.RegionBusiness.GetModel(currentOperator.yhid, tzDqid);
                                tz.hkdz_dqid = hkdz.dqid;
                                tz.hkdz_dqfhmc = hkdz.dqfhmc;
                                tz.hkdz_mx = xse.hkdz_mx;
                            }
                            tz.ja = false;
                            tz.zc = false;
                            tz.gsdwid = currentOperator.dwid;
                            tz.sd = false;
                            tz.bxian = false;
                            // The raw `hklb` request value is stored here, not the code the switch
                            // above produced.
                            tz.hklb = requst["hklb"];
                            tz.ly = requst["ly"];
                            // Converts the source label into its code. A label outside these four
                            // leaves `lydm` unset.
                            if (tz.ly == "活产")
                            {
                                tz.lydm = "hc";
                            }
                            else if (tz.ly == "流动到本县")
                            {
                                tz.lydm = "lrbx";
                            }
                            else if (tz.ly == "落户")
                            {
                                tz.lydm = "lh";
                            }
                            else if (tz.ly == "抱养")
                            {
                                tz.lydm = "by";
                            }
                            // `lset` uses the same presence-means-true rule as `hc` above.
                            tz.lset = string.IsNullOrEmpty(requst["lset"]) ? false : true;
                            tz.zt = (Byte)0;
                            tz.gsdwid = currentOperator.dwid;
                            // The ledger insert is queued first, and the first tracking entry is
                            // queued after it in the same transaction.
                            sqlList.Add(BusinessLogic.bSjettzda.InsertUpdateSqlForValue(tz));

                            // Opens the child's tracking history with one entry describing the
                            // current status.
                            ChildTrackingDetail tzdt = new ChildTrackingDetail();
                            tzdt.dwid = currentOperator.dwid;
                            tzdt.etid = xse.etid;
                            tzdt.yhid = xse.yhid;
                            // The status checks run in order and each overwrites the last. If both
                            // `bxian` and `wxyey` are sent, the entry ends as "wliu；yey" /
                            // "外流；幼儿园". If none is sent, the code and name stay unset.
                            if (!string.IsNullOrEmpty(requst["bxian"]))
                            {
                                tzdt.dtdm = "bxian";
                                tzdt.dtmc = "本县";                                
                            }
                            if (!string.IsNullOrEmpty(requst["wliu"]))
                            {
                                tzdt.dtdm = "wliu";
                                tzdt.dtmc = "外流";
                            }
                            if (!string.IsNullOrEmpty(requst["sf"]))
                            {
                                tzdt.dtdm = "sf";
                                tzdt.dtmc = "失访";
                            }
                            if (!string.IsNullOrEmpty(requst["yey"]))
                            {
                                tzdt.dtdm = "yey";
                                tzdt.dtmc = "幼儿园";
                            }
                            if (!string.IsNullOrEmpty(requst["bxyey"]))
                            {
                                tzdt.dtdm = "bxian；yey";
                                tzdt.dtmc = "本县；幼儿园";
                            }
                            if (!string.IsNullOrEmpty(requst["wxyey"]))
                            {
                                tzdt.dtdm = "wliu；yey";
                                tzdt.dtmc = "外流；幼儿园";
                            }

                            // A missing address detail is stored as "无". The `dtbg` branch below
                            // stores the raw value instead.
                            tzdt.dz_mx = string.IsNullOrEmpty(requst["dz_mx"]) ? "无" : requst["dz_mx"];
                            if (!string.IsNullOrEmpty(requst["rq"]))
                                tzdt.rq = JGeneral.JString.GMTToLocal(requst["rq"].ToString());
                            else
                                tzdt.rq = DateTime.Now;
                            // The summary text joins the date and status name with a semicolon,
                            // for example "<rq>;本县". It must be built after both `rq` and `dtmc`
                            // are final.
                            tzdt.tzdt = tzdt.rq.ToString() + ";" + tzdt.dtmc;
                            tzdt.last_gxczyxm = currentOperator.xm;
                            tzdt.last_modified = DateTime.Now;
                            tzdt.zt = (Byte)0;
                            // The `tzdt` business object produces the statement for the tracking
                            // entry, so it goes to a different table from the ledger row.
                            sqlList.Add(BusinessLogic.bSjettzdt.InsertUpdateSqlForValue(tzdt));
                        }
                    }
                    else if (czlx == "qxgl")                    //取消管理
                    {
                        // Cancelling management is a soft close: the row stays and `zt` becomes 1.
                        // Without a ledger row nothing is queued and no message is set.
                        if (tz != null)
                        {
                            if (tz.gsdwid != currentOperator.dwid)
                            {
                                strMsg = "该儿童没有归属到贵单位，不能取消";
                            }
                            else
                            {
                                // Only the owning unit may close its ledger row. Any other unit
                                // gets the refusal text above, which also blocks the commit.
                                tz.zt = (Byte)1;
                                sqlList.Add(BusinessLogic.bSjettzda.InsertUpdateSqlForValue(tz));
                            }
                        }
                    }
                    else if (czlx == "sd")                      //锁定
                    {

                        if (tz != null)
                        {
                            if (tz.gsdwid != currentOperator.dwid)
                            {
                                strMsg = "该儿童没有归属到贵单位，不能锁定";
                            }
                            else
                            {
                                // Locking toggles. A locked row is unlocked but keeps the last
                                // lock operator, level and time. An unlocked row is locked and
                                // stamped with the current operator, level and time.
                                if (tz.sd != false)
                                {
                                    tz.sd = false;
                                }
                                else
                                {
                                    tz.sd = true;
                                    tz.sdczyid = currentOperator.ryid;
                                    tz.sdczyjb = currentOperator.czyjb;
                                    tz.sdsj = DateTime.Now;
                                }
                                sqlList.Add(BusinessLogic.bSjettzda.InsertUpdateSqlForValue(tz));
                            }
                        }
                    }
                    else if (czlx == "dtbg")                    //动态变更
                    {
                        // Appends a status-change entry to the tracking history without touching
                        // the ledger row. It uses the same flag order and last-wins rule as the
                        // entry written on `lrgl`.
                        ChildTrackingDetail tzdt = new ChildTrackingDetail();
                        tzdt.dwid = currentOperator.dwid;
                        tzdt.yhid = xse.yhid;
                        tzdt.etid = xse.etid;
                        if (!string.IsNullOrEmpty(requst["bxian"]))
                        {
                            tzdt.dtdm = "bxian";
                            tzdt.dtmc = "本县";
                        }
                        if (!string.IsNullOrEmpty(requst["wliu"]))
                        {
                            tzdt.dtdm = "wliu";
                            tzdt.dtmc = "外流";
                        }
                        if (!string.IsNullOrEmpty(requst["sf"]))
                        {
                            tzdt.dtdm = "sf";
                            tzdt.dtmc = "失访";
                        }
                        if (!string.IsNullOrEmpty(requst["yey"]))
                        {
                            tzdt.dtdm = "yey";
                            tzdt.dtmc = "幼儿园";
                        }
                        if (!string.IsNullOrEmpty(requst["bxyey"]))
                        {
                            tzdt.dtdm = "bxian；yey";
                            tzdt.dtmc = "本县；幼儿园";
                        }
                        if (!string.IsNullOrEmpty(requst["wxyey"]))
                        {
                            tzdt.dtdm = "wliu；yey";
                            tzdt.dtmc = "外流；幼儿园";
                        }
                        // The address detail is taken as sent, so it may be null here.
                        tzdt.dz_mx = requst["dz_mx"];
                        if (!string.IsNullOrEmpty(requst["rq"]))
                            tzdt.rq = JGeneral.JString.GMTToLocal(requst["rq"].ToString());
                        // When `rq` is absent, the summary uses whatever date the new entry
                        // already holds, because this branch has no `DateTime.Now` fallback.
                        tzdt.tzdt = tzdt.rq.ToString() + ";" + tzdt.dtmc;
                        tzdt.last_gxczyxm = currentOperator.xm;
                        tzdt.last_modified = DateTime.Now;
                        tzdt.zt = (Byte)0;
                        sqlList.Add(BusinessLogic.bSjettzdt.InsertUpdateSqlForValue(tzdt));
                    }
                    else if (czlx == "save")                    //保存信息
                    {
                        #region
                        // Fields are updated only when their request value is non-empty, so
                        // omitted fields keep their stored values. `ja` is the exception: an
                        // absent `ja` always clears it.
                        if (tz != null)
                        {
                            if (!string.IsNullOrEmpty(requst["bh"]))
                            {
                                tz.bh = Convert.ToInt32(requst["bh"]);
                            }
                            // Closing (`ja`) follows the checkbox rule both ways, so an edit form
                            // that leaves it unticked reopens the ledger row.
                            if (!string.IsNullOrEmpty(requst["ja"]))
                            {
                                tz.ja = true;
                            }
                            else
                            {
                                tz.ja = false;
                            }

                            // The flags below (`etsw`, `xsesw`, `lset` and so on) can only be set
                            // to true here; no request value in this branch turns them back to
                            // false.
                            if (!string.IsNullOrEmpty(requst["jarq"]))
                            {
                                tz.jarq = JGeneral.JString.GMTToLocal(requst["jarq"].ToString());
                            }
                            if (!string.IsNullOrEmpty(requst["jayy"]))
                            {
                                tz.jayy = requst["jayy"];
                            }
                            if (!string.IsNullOrEmpty(requst["etsw"]))
                            {
                                tz.zg_etsw = true;
                            }
                            if (!string.IsNullOrEmpty(requst["xsesw"]))
                            {
                                tz.zg_xsesw = true;
                            }
                            if (!string.IsNullOrEmpty(requst["xsesw_7t"]))
                            {
                                tz.zg_xsesw_7t = true;
                            }
                            if (!string.IsNullOrEmpty(requst["ly"]))
                            {
                                tz.ly = requst["ly"];
                            }
                            if (!string.IsNullOrEmpty(requst["lset"]))
                            {
                                tz.lset = true;
                            }
                            if (!string.IsNullOrEmpty(requst["xs_bbtnz"]))
                            {
                                tz.xs_bbtnz = true;
                            }
                            if (!string.IsNullOrEmpty(requst["xs_jd"]))
                            {
                                tz.xs_jd = true;
                            }
                            if (!string.IsNullOrEmpty(requst["xs_tlsc"]))
                            {
                                tz.xs_tlsc = true;
                            }
                            if (!string.IsNullOrEmpty(requst["xs_qt"]))
                            {
                                tz.xs_qt = true;
                            }
                            if (!string.IsNullOrEmpty(requst["zrys"]))
                            {
                                tz.zrys = requst["zrys"];
                            }
                            if (!string.IsNullOrEmpty(requst["lywyfs"]))
                            {
                                tz.lywyfs = requst["lywyfs"];
                            }
                            // `psf` is stored two ways: as a boolean on the ledger row, true only
                            // for "有", and below as the raw text on the child-info record.
                            if (!string.IsNullOrEmpty(requst["psf"]))
                            {
                                tz.xsepsf = requst["psf"] == "有" ? true : false;
                            }
                            if (!string.IsNullOrEmpty(requst["xsefs"]))
                            {
                                tz.xsefs = requst["xsefs"];
                            }
                            if (!string.IsNullOrEmpty(requst["jkda_bh"]))
                            {
                                tz.jkdabh = true;
                            }
                            if (!string.IsNullOrEmpty(requst["jkda_jdrq"]))
                            {
                                tz.jkda_jdrq = JGeneral.JString.GMTToLocal(requst["jkda_jdrq"].ToString());
                            }
                            if (!string.IsNullOrEmpty(requst["csqx"]))
                            {
                                tz.csqx = true;
                            }
                        }
                        // The ledger statement is queued even when `tz` was null, and the result
                        // then depends on `InsertUpdateSqlForValue`.
                        sqlList.Add(BusinessLogic.bSjettzda.InsertUpdateSqlForValue(tz));
                        // The newborn basic-condition record is resaved only when it exists, with
                        // `sycmr` replaced when sent.
                        if (xse_jb != null)
                        {
                            if (!string.IsNullOrEmpty(requst["sycmr"]))
                            {
                                xse_jb.sycmr = requst["sycmr"];
                            }
                            sqlList.Add(BusinessLogic.bSjetxsejbqk.InsertUpdateSqlForValue(xse_jb));
                        }
                        // Birth-interval (`csjj`) and `psf` text go onto the child-info record,
                        // which is queued as the last statement.
                        if (xse != null)
                        {
                            if(!string.IsNullOrEmpty(requst["csjj"]))
                            {
                                xse.csjj = requst["csjj"];
                            }
                            if (!string.IsNullOrEmpty(requst["psf"]))
                            {
                                xse.psf = requst["psf"];
                            }
                            sqlList.Add(BusinessLogic.ChildInfoBusiness.InsertUpdateSqlForValue(xse));
                        }
                        #endregion
                    }
                    else if (czlx == "tzsf")                    //体检事务表
                    {
                        // Creates or edits one check-up record. An empty `tjid` means a new
                        // record, and any other value edits an existing one.
                        ChildFollowUpRecord tzsf = new ChildFollowUpRecord();
                        // A new record gets a fresh table id from `JImportData.GetTableid`, the
                        // operator's `yhid` and unit, and creation stamps.
                        if (string.IsNullOrEmpty(requst["tjid"]))
                        {
                            tzsf = new ChildFollowUpRecord();
                            tzsf.yhid = currentOperator.yhid;
                            tzsf.tjid = JImportData.GetTableid(currentOperator.dwid);
                            tzsf.etid = xse.etid;
                            tzsf.dwid = currentOperator.dwid;
                            tzsf.cjrq = System.DateTime.Now;
                            tzsf.cjczyxm = currentOperator.xm;
                            tzsf.zt = 0;
                        }
                        else
                        {
                            // Loading an existing record assumes it is found, because `dwid` is
                            // read right away. A null result throws, and the catch turns that into
                            // the reply message.
                            tzsf = BusinessLogic.bSjettzsf.GetModel(currentOperator.yhid, requst["tjid"]);
                            // A record from another unit sets the refusal text. The code below
                            // still fills the model, but the non-empty `strMsg` stops the commit.
                            if (tzsf.dwid != currentOperator.dwid)
                            {
                                strMsg = "非本单位数据不能修改！";
                            }
                            tzsf.gxrq = System.DateTime.Now;
                            tzsf.gxczyxm = currentOperator.xm;
                            tzsf.zt = 0;
                        }
                        // Check-up date is parsed from the GMT text the client sends.
                        if (!string.IsNullOrEmpty(requst["tjrq"]))
                        {
                            tzsf.tjrq = JGeneral.JString.GMTToLocal(requst["tjrq"].ToString());
                        }
                        // Age at check-up is computed from birth date and check-up date: `sznl`,
                        // whole years (`nl`) and total months (`yl`). Each passes through
                        // `Convert.ToByte`, which throws for values outside 0 to 255, for example
                        // 300 months.
                        tzsf.sznl = BusinessLogic.ChildBasicBusiness.SZNL(xse.csrq, tzsf.tjrq);
                        // Same birth-to-check-up interval as above, expressed in whole years.
                        tzsf.nl = Convert.ToByte(BusinessLogic.ChildBasicBusiness.getYears(xse.csrq, tzsf.tjrq));
                        tzsf.yl = (int)Convert.ToByte(BusinessLogic.ChildBasicBusiness.getTotalMonths(xse.csrq, tzsf.tjrq));
                        // The check-up unit id is used only when it is non-empty and passes
                        // `IsNumberic`. Its name is filled only when a matching unit code record
                        // exists.
                        if (!string.IsNullOrEmpty(requst["tjdwid"]) && IsNumberic(requst["tjdwid"]))
                        {
                            tzsf.tjdwid = requst["tjdwid"];
                            if (BusinessLogic.bDmxtgldwdm.GetModel(currentOperator.yhid,requst["tjdwid"] ) != null)
                                tzsf.tjdwmc = BusinessLogic.bDmxtgldwdm.GetModel(currentOperator.yhid,requst["tjdwid"] ).mc;
                        }
                        // Weight, and height below, are parsed only when sent. Their three
                        // evaluation fields (`lcpj1`, `lcpj2`, `lcpj6`) are copied only together
                        // with the value.
                        if (!string.IsNullOrEmpty(requst["tz"]))
                        {
                            tzsf.tz = Convert.ToDecimal(requst["tz"]);
                            tzsf.tz_lcpj1 = requst["tz_lcpj1"];
                            tzsf.tz_lcpj2 = requst["tz_lcpj2"];
                            tzsf.tz_lcpj6 = requst["tz_lcpj6"];
                        }
                        if (!string.IsNullOrEmpty(requst["sc"]))
                        {
                            tzsf.sc = Convert.ToDecimal(requst["sc"]);
                            tzsf.sc_lcpj1 = requst["sc_lcpj1"];
                            tzsf.sc_lcpj2 = requst["sc_lcpj2"];
                            tzsf.sc_lcpj6 = requst["sc_lcpj6"];
                        }
                        // These combined height-for-weight evaluations, and the doctor fields
                        // below, are always overwritten, becoming null when absent.
                        tzsf.sgtz_lcpj1 = requst["sgtz_lcpj1"];
                        tzsf.sgtz_lcpj2 = requst["sgtz_lcpj2"];
                        tzsf.sgtz_lcpj6 = requst["sgtz_lcpj6"];
                        // The `xss` value is parsed as a 16-bit integer, and its rating is copied
                        // only when it is sent.
                        if (!string.IsNullOrEmpty(requst["xss"]))
                        {
                            tzsf.xss=Convert.ToInt16(requst["xss"]);
                            tzsf.xss_pj=requst["xss_pj"];
                        }
                        tzsf.tjys=requst["tjys"];
                        tzsf.tgfypj=requst["tgfypj"];
                        tzsf.gwys=requst["gwys"];
                        // One statement covers both cases, so `InsertUpdateSqlForValue` is relied
                        // on to insert a new `tjid` or update an existing one.
                        sqlList.Add(BusinessLogic.bSjettzsf.InsertUpdateSqlForValue(tzsf));

                    }
                    else if (czlx == "tzsfdelete")
                    {
                        // Deleting a check-up needs a `tjid`, a record that exists, and ownership
                        // by the operator's unit. Each failure sets its own message and skips the
                        // commit.
                        var tjid = requst["tjid"];

                        if (!string.IsNullOrEmpty(tjid))
                        {
                            var tzsf = BusinessLogic.bSjettzsf.GetModel(currentOperator.yhid, tjid);
                            if (tzsf != null)
                            {

                                if (tzsf.dwid != currentOperator.dwid)
                                {
                                    strMsg = "非本单位数据不能删除！";
                                }
                                else
                                {
                                    // Deletion is soft: `zt` becomes 1, and both grid queries
                                    // below only list `zt=0` rows, so the record disappears from
                                    // them.
                                    tzsf.zt = (Byte)1;
                                    sqlList.Add(BusinessLogic.bSjettzsf.UpdateSql(tzsf));
                                }
                            }
                            else
                                strMsg = "数据删除失败，数据错误！";
                        }
                        else
                            strMsg = "数据删除失败，参数错误";
                    }
                }
                // `strMsg` is the shared refusal signal: any branch that set it stops the
                // transaction. Code 200 and "数据处理成功" are written only after execution returns
                // without throwing.
                if (string.IsNullOrEmpty(strMsg))//错误信息为空则提交
                {
                    // Runs every queued statement as one transaction, so a ledger row and its
                    // first tracking entry are stored together or not at all.
                    DbHelper.ExecuteSqlTran(sqlList);
                    strCode = StatusCode._200;
                    strMsg = "数据处理成功";
                }
            }
            catch (Exception e)
            {
                // Only the message is replaced. `strCode` keeps whatever value it had before the
                // exception.
                strMsg = JString.ReplaceAll(e.Message); ;
            }
            // Trailing commas are trimmed from `_json` before it is wrapped with the code and
            // message.
            return JString.CallBackCode(strCode, strMsg, "data", this._json.ToString().TrimEnd(new char[] { ',' }));
        }

        /// <summary>
        /// 儿童档案管理记录
        /// </summary>
        /// <returns></returns>
        public string GetManagementLogGrid()
        {
            // Returns one page of the child's management-log rows as grid data, newest first by
            // `zcrq` unless the client asks for another sort.
            try
            {
                // Nothing is queried unless the operator may browse `sj_etbj_dagljl`. On refusal
                // the codes set by the check are returned with whatever `_json` already holds.
                if (BusinessLogic.bLoginCzy.AppCheckOperator(currentOperator, "sj_etbj_dagljl", "browse", ref strCode, ref strMsg))
                {
                    string columns = string.Empty;
                    string tables = string.Empty;
                    // Defaults used when the client sends no sort: descending by `zcrq`.
                    string sortOrder = "desc";
                    string sortName = "zcrq";
                    //是否传分页参数
                    if (!string.IsNullOrEmpty(requst["page"]))
                    {
                        this._pageCurrent = Convert.ToInt32(requst["page"].ToString());
                    }
                    // Page size and sorting are read only when `rows` is sent. Sorting is taken
                    // only when `sortOrder` is also present, and then `sortName` comes with it. A
                    // size below 1 becomes 50.
                    if (!string.IsNullOrEmpty(requst["rows"]))
                    {
                        //当前例数
                        this._pageSize = Convert.ToInt32(requst["rows"].ToString());
                        if (this._pageSize < 1)
                        {
                            this._pageSize = 50;
                        }
                        if (!string.IsNullOrEmpty(requst["sortOrder"]))
                        {
                            sortOrder = requst["sortOrder"].ToString();
                            sortName = requst["sortName"];
                        }
                    }
                    // Any sort order other than a case-insensitive "asc" becomes "desc", for
                    // example "ASC" gives "asc" and "up" gives "desc".
                    sortOrder = sortOrder.Equals("asc", StringComparison.OrdinalIgnoreCase) ? "asc" : "desc";
                    // A sort column name must be letters, digits or underscores. Anything else,
                    // such as "zcrq desc", falls back to `zcrq`.
                    if (string.IsNullOrEmpty(sortName) || !Regex.IsMatch(sortName, "^[A-Za-z0-9_]+$"))
                        sortName = "zcrq";
                    // Converts the 1-based page into an inclusive row range: page 3 with 20 rows
                    // gives rows 41 to 60. A page of 0 or less leaves `rowStart` and `rowEnd` as
                    // they already were.
                    if (this._pageCurrent > 0)
                    {
                        this.rowStart = (this._pageCurrent - 1) * this._pageSize + 1;
                        this.rowEnd = this._pageCurrent * this._pageSize;
                    }
                    StringBuilder whereAppend1 = new StringBuilder();
                    // The filter always limits to active rows of the operator's `yhid`. Values sit
                    // inside doubled single quotes, the form both grid methods pass to
                    // `JGetDataSet`.
                    whereAppend1.Append(" and zt=0 and yhid=''" + currentOperator.yhid + "'' ");
                    if (!string.IsNullOrEmpty(requst["etid"]))
                    {
                        // Single quotes are stripped from `etid` before it is placed in the
                        // filter. Without `etid`, every active row of the operator's `yhid` is
                        // listed.
                        whereAppend1.Append(" and etid =''" + requst["etid"].Replace("'", "") + "'' ");
                    }
                    tables = " " + DbHelper._ET + ".dbo.sj_etbj_dagljl ";
                    columns = " *";
                    // `sjid` is passed as the key column for paging, along with the table,
                    // columns, row range, sort and extra filter.
                    DataSet _ds = JImportData.JGetDataSet("sjid", tables, columns, this.rowStart, this.rowEnd, sortName, sortOrder, whereAppend1.ToString());
                    _ds.Dispose();
                    
                    // The grid text is appended to the shared `_json`, which the return line trims
                    // and wraps.
                    this._json.Append(JString.DataSetToDataGrid(_ds));
                    strCode = StatusCode._200;
                    strMsg = "数据获取成功";
                }
            }
            catch (Exception e)
            {
                strMsg = JString.ReplaceAll(e.Message);
            }
            // Code 200 is set only after a successful read, so a permission refusal or exception
            // keeps the earlier `strCode`.
            return JString.CallBackCode(strCode, strMsg, "data", this._json.ToString().TrimEnd(new char[] { ',' }));
        }
        /// <summary>
        /// 儿童体检信息
        /// </summary>
        /// <returns></returns>
        public string GetFollowUpGrid()
        {
            try
            {
                // Same paging and filtering as the management-log grid, but over the check-up
                // table `sj_et_tzsf`, with browse permission checked on that name.
                if (BusinessLogic.bLoginCzy.AppCheckOperator(currentOperator, "sj_et_tzsf", "browse", ref strCode, ref strMsg))
                {
                    string columns = string.Empty;
                    string tables = string.Empty;
                    string sortOrder = "desc";
                    // Default ordering is newest check-up date first.
                    string sortName = "tjrq";
                    //是否传分页参数
                    if (!string.IsNullOrEmpty(requst["page"]))
                    {
                        this._pageCurrent = Convert.ToInt32(requst["page"].ToString());
                    }
                    if (!string.IsNullOrEmpty(requst["rows"]))
                    {
                        //当前例数
                        this._pageSize = Convert.ToInt32(requst["rows"].ToString());
                        if (this._pageSize < 1)
                        {
                            this._pageSize = 50;
                        }
                        if (!string.IsNullOrEmpty(requst["sortOrder"]))
                        {
                            sortOrder = requst["sortOrder"].ToString();
                            sortName = requst["sortName"];
                        }
                    }
                    // The same sort-order and column-name normalisation as the log grid, with
                    // `tjrq` as the fallback column.
                    sortOrder = sortOrder.Equals("asc", StringComparison.OrdinalIgnoreCase) ? "asc" : "desc";
                    if (string.IsNullOrEmpty(sortName) || !Regex.IsMatch(sortName, "^[A-Za-z0-9_]+$"))
                        sortName = "tjrq";
                    // Same inclusive row-range arithmetic: page 2 with 50 rows gives rows 51 to
                    // 100.
                    if (this._pageCurrent > 0)
                    {
                        this.rowStart = (this._pageCurrent - 1) * this._pageSize + 1;
                        this.rowEnd = this._pageCurrent * this._pageSize;
                    }
                    StringBuilder whereAppend1 = new StringBuilder();
                    // Only active check-ups (`zt=0`) are listed, so rows soft-deleted by
                    // `tzsfdelete` are excluded.
                    whereAppend1.Append(" and zt=0 and yhid=''" + currentOperator.yhid + "'' ");
                    if (!string.IsNullOrEmpty(requst["etid"]))
                    {
                        whereAppend1.Append(" and etid =''" + requst["etid"].Replace("'", "") + "'' ");
                    }
                    tables = " " + DbHelper._ET + ".dbo.sj_et_tzsf ";
                    columns = " *";
                    // Pages by the check-up key `tjid`, the same id that `ettzAciton` uses to edit
                    // and delete these rows.
                    DataSet _ds = JImportData.JGetDataSet("tjid", tables, columns, this.rowStart, this.rowEnd, sortName, sortOrder, whereAppend1.ToString());
                    _ds.Dispose();

                    // The result joins any earlier content of `_json` before being returned as
                    // grid data.
                    this._json.Append(JString.DataSetToDataGrid(_ds));
                    strCode = StatusCode._200;
                    strMsg = "数据获取成功";
                }
            }
            catch (Exception e)
            {
                strMsg = JString.ReplaceAll(e.Message);
            }
            // Same reply shape as the other methods: code, message, and `_json` trimmed of
            // trailing commas.
            return JString.CallBackCode(strCode, strMsg, "data", this._json.ToString().TrimEnd(new char[] { ',' }));
        }

    }
}
