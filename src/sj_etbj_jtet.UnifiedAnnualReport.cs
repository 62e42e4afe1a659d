/*
 * Handles one request for the annual report records in sj_jtet_bb_tynbb, and the request field lx
 * picks one of four modes. cx runs one section query joined to sj_jtet_yey. sc runs four section
 * queries built by gettynbbsql_jbqk and returns them as one JSON object. save turns posted JSON
 * rows into upsert statements and runs them in one transaction, and lock toggles a per-section
 * lock flag on each posted row. The section keys tysqtmx, tyyjbqk, gzrypxqk and wsbjqzqk decide
 * which columns are read or written and which flag (jbqk_sd, b1_sd, b2_sd, b3_sd) guards them.
 * Results and status pass through the shared members _json, strMsg and strCode, which CallBackCode
 * packs at the end.
 */
using System;
using System.Collections;
using System.Data;
using System.Linq;
using System.Web;
using System.Web.Security;
using System.Web.SessionState;
using System.Collections.Generic;
using Newtonsoft.Json;
using JGeneral;
using JDBGeneral;
using BusinessLogic;
using DataModels;
using eroStandComm;

namespace AppEtbj
{
    public partial class sj_etbj_jtet
    {
        /// <summary>
        /// Builds the response from strCode, strMsg and _json. An lx value other than cx, sc, save
        /// or lock matches no branch, so the method returns whatever those members already held.
        /// </summary>
        public string tyglnbb()
        {
            // String == is an ordinal comparison, so lx must match a branch value exactly, with
            // the same case and no extra spaces.
            string lx = requst["lx"];//操作类型
            // pxff is read for every request but only the cx branch uses it, where it chooses the
            // ORDER BY column.
            string pxff = requst["pxff"];//排序方法 
            // zb, zd, paix and his hold the FROM clause, the column list, the ORDER BY column and
            // the sort direction, which are joined into one SQL string further down.
            string zb = string.Empty;
            string zd = string.Empty;
            string paix = string.Empty;
            string his = string.Empty;
            string djbzm = "";

            if (lx == "cx")
            {
                // bblb chooses the column list. A value that matches none of the four cases leaves
                // zd as the empty string.
                string bblb = requst["bblb"];//报表类别

                // When pxff is empty, only the prompt message is set, so the response carries
                // strMsg with no data and no success code.
                if (string.IsNullOrEmpty(pxff))
                {
                    strMsg = "请选择排序方法！";

                }
                else
                {
                    // Both table names start with DbHelper._ET ahead of .dbo. Because both tables
                    // appear in FROM, each bracketed column left unqualified in zd must exist in
                    // only one of them, or SQL Server rejects the name as ambiguous.
                    zb = DbHelper._ET + ".dbo.sj_jtet_bb_tynbb nbb inner join  "
                                      + DbHelper._ET + ".dbo.sj_jtet_yey yey on yey.yeyid=nbb.yeyid ";

                    // Every column list starts with nbb.xian_sx aliased as xh, then the shared
                    // identifying columns from nbb, then that section's own columns, and ends with
                    // sjjb and sjjbmc.
                    switch (bblb)
                    {
                        // The tysqtmx list reads the jbqk_ columns, including the child counts
                        // split as 02, 34 and 56 and the lock pair jbqk_sd and jbqk_sd_czyxm.
                        case "tysqtmx":
                            zd = "  nbb.xian_sx as xh,nbb.[sjid],nbb.[nf],nbb.[xiang_dqid],nbb.[xiang_dqfhmc],nbb.[xian_dqid],nbb.[xian_sx],nbb.[yeyid],nbb.[yey_gsd_dqid],nbb.[yey_gsd_dqfhmc],nbb.[yey_mc],[jbqk_ets_zs],[jbqk_ets_02],[jbqk_ets_34],[jbqk_ets_56],[jbqk_bs],[jbqk_zgzs],[jbqk_yz],[jbqk_bjry_js],[jbqk_bjry_byy],[jbqk_bjry_bjys],[jbqk_bjry_bjy],[jbqk_qt],[jbqk_pjnl],[jbqk_bk],[jbqk_dz],[jbqk_gz],[jbqk_cz],[jbqk_ybjrs],[jbqk_tlbjrs],[jbqk_kqbjrs],[jbqk_sd],[jbqk_sd_czyxm],[sjjb],[sjjbmc] ";

                            break;
                        // The tyyjbqk list reads the b1_ columns with the lock pair b1_sd and
                        // b1_sd_czyxm. Here the child counts are split as jbqk_ets_02 and
                        // jbqk_ets_36 rather than 34 and 56.
                        case "tyyjbqk":
                            zd = "nbb.xian_sx  as xh, nbb.[sjid],nbb.[nf],nbb.[xiang_dqid],nbb.[xiang_dqfhmc],nbb.[xian_dqid],nbb.[xian_sx],nbb.[yeyid],nbb.[yey_gsd_dqid],nbb.[yey_gsd_dqfhmc],nbb.[yey_mc],[jbqk_ets_zs],[jbqk_ets_02],[jbqk_ets_36],[b1_xz_gl],[b1_xz_sl],[b1_jb],[b1_wsbjhgdw],[b1_xxdz],[b1_frdb],[b1_lxdh],[b1_bjys_zz],[b1_bjys_jz],[b1_bjsmj_hg],[b1_bjsmj_bhg],[b1_bjsmj_w],[b1_bjssbqq],[b1_wsbjtzs],[b1_sqtb],[b1_wsbjzdjq],[b1_sd],[b1_sd_czyxm],[sjjb],[sjjbmc] ";
                            break;
                        // The gzrypxqk list reads jbqk_zgzs and the b2_ columns, ending with the
                        // b2_sd and b2_sd_czyxm lock pair.
                        case "gzrypxqk":
                            zd = " nbb.xian_sx as xh,nbb.[sjid],nbb.[nf],nbb.[xiang_dqid],nbb.[xiang_dqfhmc],nbb.[xian_dqid],nbb.[xian_sx],nbb.[yeyid],nbb.[yey_gsd_dqid],nbb.[yey_gsd_dqfhmc],nbb.[yey_mc],[jbqk_zgzs],[b2_bjys_xm],[b2_bjys_xb],[b2_bjys_gznx],[b2_bjys_pxsj],[b2_bjys_zc],[b2_bjy_xm],[b2_bjy_xb],[b2_bjy_gznx],[b2_bjy_pxsj],[b2_byy_sgzs],[b2_csy_sgzs],[b2_dlss],[b2_ssdc],[b2_sd],[b2_sd_czyxm],[sjjb],[sjjbmc] ";

                            break;
                        // The wsbjqzqk list reads the same child counts as tysqtmx, followed by
                        // the b3_ columns and the b3_sd and b3_sd_czyxm lock pair.
                        case "wsbjqzqk":
                            zd = " nbb.xian_sx as xh,nbb.[sjid],nbb.[nf],nbb.[xiang_dqid],nbb.[xiang_dqfhmc],nbb.[xian_dqid],nbb.[xian_sx],nbb.[yeyid],nbb.[yey_gsd_dqid],nbb.[yey_gsd_dqfhmc],nbb.[yey_mc],[jbqk_ets_zs],[jbqk_ets_02],[jbqk_ets_34],[jbqk_ets_56],[b3_xrys],[b3_rytjs],[b3_rytjl],[b3_dqtj_yjrs],[b3_dqtj_sjrs],[b3_dqtj_tjl],[b3_dqtj_sjrs_all],[b3_jkrs],[b3_jkl],[b3_tz_js],[b3_tz_jsl],[b3_tz_2sd],[b3_sc_js],[b3_sc_jsl],[b3_sc_2sd],[b3_sgtz_js],[b3_sgtz_jsl],[b3_sgtz_2sd],[b3_sgtz2sd],[b3_hbzrs],[b3_hbl],[b3_hbhfrs],[b3_hbhfjzl],[b3_yybl_rs],[b3_yybl_hbl],[b3_fpe_rs],[b3_fpe_hbl],[b3_glb_rs],[b3_glb_hbl],[b3_px_rs],[b3_pxe_hbl],[b3_qc_rs],[b3_qc_hbl],[b3_clrs],[b3_sd],[b3_sd_czyxm],[sjjb],[sjjbmc] ";

                            break;
                    }

                    // pxff is compared with two fixed labels. The first orders the rows by
                    // nbb.yeyid and the second by nbb.sjid.
                    if (pxff == "幼儿园编码")
                    {
                        paix = " nbb.yeyid ";
                    }
                    else if (pxff == "定期体检顺序")
                    {
                        paix = " nbb.sjid ";
                    }
                    // The sort direction is always ascending, whichever column was chosen.
                    his = "asc";

                    // Whatever tygj_cond returns is placed as-is between the fixed zt filters and
                    // the ORDER BY clause.
                    string tys = tygj_cond();

                    // Traced with the first sort label, the string reads "select <zd> from <zb>
                    // where 1=1 and nbb.zt=0 and yey.zt=0 <tys>order by  nbb.yeyid  asc". The 1=1
                    // lets every appended condition start with "and". No space is added before
                    // "order by", so tys must be empty or end in whitespace.
                    string sql = "select " + zd + " from " + zb +
                                 " where 1=1 and nbb.zt=0 and yey.zt=0 " +
                                 tys +
                                 "order by " + paix + " " + his + "";

                    // The query returns only rows whose zt is 0 in both the report table and the
                    // joined table.
                    DataSet ds = DbHelper.Query(sql);
                    // DataSet.Dispose comes from MarshalByValueComponent and does not clear the
                    // tables, so ds.Tables[0] can still be read below.
                    ds.Dispose();

                    // This test always passes here, because the enclosing branch already requires
                    // lx to be cx.
                    if (lx == "cx")
                    {
                        // Only the first result table is converted and appended to the shared
                        // _json buffer.
                        _json.Append(JGeneral.JString.DataTableToDataGrid(ds.Tables[0]));
                        strMsg = "数据查询成功";
                        strCode = JGeneral.StatusCode._200;
                    }
                }
            }
            else if (lx == "sc")
            {
                // nf sets the year range for the sc queries, and it is passed on to
                // gettynbbsql_jbqk unchanged.
                string nf = requst["nf"];//年份
                string kssjk = string.Empty;
                string jssjk = string.Empty;

                // For a value N in nf, kssjk becomes N-01-01 and jssjk becomes N-12-31. When nf is
                // empty, both bounds stay empty strings and are passed on as they are.
                if (!string.IsNullOrEmpty(nf))
                {
                    //年初
                    kssjk = nf + "-01-01";

                    //年底
                    jssjk = nf + "-12-31";
                }

                // gsd_dqid is optional, and it is normalised below only when it is present.
                string gsd_dqid = requst["gsd_dqid"];

                if (!string.IsNullOrEmpty(gsd_dqid))
                {
                    // The value from RegionBusiness.GetDqid is cut down to a prefix by removing
                    // one trailing group of zeros.
                    gsd_dqid = BusinessLogic.RegionBusiness.GetDqid(gsd_dqid);
                    // Substring(Length - 4) needs at least four characters, or it throws
                    // ArgumentOutOfRangeException. For example, 120000 ends in 0000, so Remove(2,
                    // 4) keeps only the first two characters, giving 12.
                    if (gsd_dqid.Substring(gsd_dqid.Length - 4) == "0000")
                    {
                        gsd_dqid = gsd_dqid.Remove(2, gsd_dqid.Length - 2);
                    }
                    // This check also runs on the result of the first one. The value 12 from above
                    // ends in 12, so it stays as it is. The value 123400 ends in 00 but not 0000,
                    // so Remove(4, 2) gives 1234. The value 123456 passes both checks unchanged.
                    if (gsd_dqid.Substring(gsd_dqid.Length - 2) == "00")
                    {
                        gsd_dqid = gsd_dqid.Remove(4, gsd_dqid.Length - 4);
                    }
                }

                // The filters read here are the same for all four section queries that follow.
                string dqfhmc = requst["dqfhmc"];//工作地区分会
                string zxxxid = requst["zxxxid"];//某个幼儿园
                string yeyids = requst["yeyids"];//多个幼儿园id
                string bblb = requst["bblb"];//报表类别

                string tys = tygj_cond();

                string zb_sc = string.Empty;
                string zd_sc = string.Empty;

                // The four calls differ only in the section key, so the four result sets share the
                // same year range, gsd_dqid prefix, dqfhmc and yeyids filters.
                string bzb_ezjbqk = gettynbbsql_jbqk(nf, kssjk, jssjk, gsd_dqid, dqfhmc, yeyids, "tysqtmx");
                string bzb_hkjbqk = gettynbbsql_jbqk(nf, kssjk, jssjk, gsd_dqid, dqfhmc, yeyids, "tyyjbqk");
                string bzb_gzry = gettynbbsql_jbqk(nf, kssjk, jssjk, gsd_dqid, dqfhmc, yeyids, "gzrypxqk");
                string bzb_wskz = gettynbbsql_jbqk(nf, kssjk, jssjk, gsd_dqid, dqfhmc, yeyids, "wsbjqzqk");

                // Each generated query runs on its own. As in cx, disposing the DataSet leaves its
                // tables readable for the JSON step below.
                DataSet ds_bzb_ezjbqk = DbHelper.Query(bzb_ezjbqk);
                ds_bzb_ezjbqk.Dispose();
                DataSet ds_bzb_hkjbqk = DbHelper.Query(bzb_hkjbqk);
                ds_bzb_hkjbqk.Dispose();

                DataSet ds_bzb_gzry = DbHelper.Query(bzb_gzry);
                ds_bzb_gzry.Dispose();
                DataSet ds_bzb_wskz = DbHelper.Query(bzb_wskz);
                ds_bzb_wskz.Dispose();

                // The doubled braces are escapes in AppendFormat and produce a single { and }. The
                // keys depend only on position: tysqtmx goes to b1, tyyjbqk (the b1_ columns) to
                // b2, gzrypxqk to b3 and wsbjqzqk to b4.
                _json.AppendFormat("{{\"b1\":{0},\"b2\":{1},\"b3\":{2},\"b4\":{3}}}", JGeneral.JString.DataTableToDataGrid(ds_bzb_ezjbqk.Tables[0]), JGeneral.JString.DataTableToDataGrid(ds_bzb_hkjbqk.Tables[0]),
                    JGeneral.JString.DataTableToDataGrid(ds_bzb_gzry.Tables[0]), JGeneral.JString.DataTableToDataGrid(ds_bzb_wskz.Tables[0]));

                // The success code is set whenever all four queries returned, even when every
                // table is empty.
                strMsg = "数据查询成功";
                strCode = JGeneral.StatusCode._200;
            }
            else if (lx == "save")
            {
                string bg = DbHelper._ET + ".dbo.sj_jtet_bb_tynbb";


                //事物执行
                ArrayList arrySql = new ArrayList();
                string ebjbgsql = string.Empty;

                //接受参数
                string strdata = requst["data"];

                // bblb decides which section's columns are copied from the posted rows and which
                // lock flag is checked.
                string bblb = requst["bblb"];//报表类别

                // tssl is incremented once for every posted row, including rows that produce no
                // statement.
                int tssl = 0;//统计条数

                ArrayList arrlog = new ArrayList();
                ArrayList arrid = new ArrayList();

                // model is reused across loop iterations. Every path that queues SQL assigns it
                // first, either by loading a stored record or by creating a new one.
                sj_jtet_bb_tynbb model = new sj_jtet_bb_tynbb();

                // All four cases follow the same three paths for each row: update by sjid,
                // overwrite a locked duplicate, or insert new. They differ only in the columns
                // copied and the flag tested.
                switch (bblb)
                {
                    case "tysqtmx":

                        // Newtonsoft ignores unknown JSON properties by default and leaves missing
                        // ones at their defaults, so the posted array needs only the members this
                        // section copies.
                        var logEntityList_ezb = JsonConvert.DeserializeObject<System.Collections.Generic.List<sj_jtet_bb_tynbb>>(strdata);

                        foreach (var log in logEntityList_ezb)
                        {
                            bool bl = false;
                            tssl = tssl + 1;
                            // A non-empty sjid means the row names a stored record. An empty sjid
                            // sends the row to the duplicate lookup by nf, yeyid and yey_gsd_dqid.
                            if (!string.IsNullOrEmpty(log.sjid))
                            {
                                // The record is loaded by the operator's yhid and the sjid. When
                                // GetModel returns null, the row is skipped without a message and
                                // without a statement.
                                model = bSjjtetbbtynbb.GetModel(currentOperator.yhid, log.sjid);

                                if (model != null)
                                {
                                    // The lock test reads the stored jbqk_sd, not the posted one.
                                    // Only an unlocked record can be updated on this path.
                                    if (model.jbqk_sd == false)
                                    {
                                        // The posted jbqk_sd is never copied, so a save cannot
                                        // change the lock state. Locking is done only through
                                        // lx=lock.
                                        model.sjid = log.sjid;
                                        model.yhid = currentOperator.yhid;
                                        model.nf = log.nf;
                                        model.xiang_dqfhmc = log.xiang_dqfhmc;
                                        model.xiang_dqid = log.xiang_dqid;
                                        model.xian_dqid = log.xian_dqid;
                                        model.yeyid = log.yeyid;
                                        model.yey_gsd_dqid = log.yey_gsd_dqid;
                                        model.yey_gsd_dqfhmc = log.yey_gsd_dqfhmc;
                                        model.yey_mc = log.yey_mc;
                                        model.sjjb = log.sjjb;
                                        model.jbqk_ets_zs = log.jbqk_ets_zs;
                                        model.jbqk_ets_02 = log.jbqk_ets_02;
                                        model.jbqk_ets_34 = log.jbqk_ets_34;
                                        model.jbqk_ets_56 = log.jbqk_ets_56;
                                        model.jbqk_bs = log.jbqk_bs;
                                        model.jbqk_zgzs = log.jbqk_zgzs;
                                        model.jbqk_yz = log.jbqk_yz;
                                        model.jbqk_bjry_js = log.jbqk_bjry_js;
                                        model.jbqk_bjry_byy = log.jbqk_bjry_byy;
                                        model.jbqk_bjry_bjys = log.jbqk_bjry_bjys;
                                        model.jbqk_bjry_bjy = log.jbqk_bjry_bjy;
                                        model.jbqk_qt = log.jbqk_qt;
                                        model.jbqk_pjnl = log.jbqk_pjnl;
                                        model.jbqk_bk = log.jbqk_bk;
                                        model.jbqk_gz = log.jbqk_gz;
                                        model.jbqk_dz = log.jbqk_dz;
                                        model.jbqk_cz = log.jbqk_cz;
                                        model.jbqk_ybjrs = log.jbqk_ybjrs;
                                        model.jbqk_tlbjrs = log.jbqk_tlbjrs;
                                        model.jbqk_kqbjrs = log.jbqk_kqbjrs;
                                        model.jbqk_sd_czyxm = log.jbqk_sd_czyxm;
                                        model.sjjbmc = log.sjjbmc;

                                        // On this path xian_sx keeps the value the client sent,
                                        // while the other two paths take a fresh value from
                                        // GetNextSortIndex.
                                        model.xian_sx = log.xian_sx;
                                        // Setting zt back to 0 keeps the record visible to the
                                        // zt=0 filters used by cx and by the duplicate lookup
                                        // below.
                                        model.zt = 0;
                                        model.dwid = currentOperator.dwid;

                                        // The statement is only queued here. Nothing reaches the
                                        // database until ExecuteSqlTran runs after the loop.
                                        arrySql.Add(bSjjtetbbtynbb.InsertUpdateSqlForValue(model));
                                    }
                                    else
                                    {
                                        // Any message blocks the strMsg gate after the loop. One
                                        // locked row therefore cancels the whole batch, including
                                        // statements already queued for earlier rows.
                                        strMsg = "已锁定数据不能保存";
                                    }
                                }
                            }
                            else
                            {


                                // The filter text starts with "and" and is added to
                                // GetModelFilter's own condition. Each posted value has its quotes
                                // doubled by EscapeSqlValue before it is placed inside the quoted
                                // literals.
                                System.Collections.Generic.List<sj_jtet_bb_tynbb> list_saj = bSjjtetbbtynbb.GetModelFilter(currentOperator.yhid, "and zt=0 and nf='" + EscapeSqlValue(log.nf) + "' and  yeyid='" + EscapeSqlValue(log.yeyid) + "' and yey_gsd_dqid='" + EscapeSqlValue(log.yey_gsd_dqid) + "' ");

                                // Only the first match, list_saj[0], is looked at, even if more
                                // than one active record shares the same nf, yeyid and
                                // yey_gsd_dqid.
                                if (list_saj.Count > 0)
                                {
                                    // An existing record is overwritten only when its jbqk_sd is
                                    // true and the request field fg equals the fixed value. A
                                    // match that is unlocked, or a request without that fg value,
                                    // falls to the message below and blocks the batch.
                                    if (list_saj[0].jbqk_sd && requst["fg"] == "是")
                                    {
                                        // The record is reloaded by the matched sjid, so the
                                        // upsert keeps the stored sjid and yhid and the columns of
                                        // the other sections.
                                        model = bSjjtetbbtynbb.GetModel(currentOperator.yhid, list_saj[0].sjid);

                                        if (model != null)
                                        {
                                            bl = true;
                                            model.nf = log.nf;
                                            model.xiang_dqfhmc = log.xiang_dqfhmc;
                                            model.xiang_dqid = log.xiang_dqid;
                                            model.xian_dqid = log.xian_dqid;
                                            model.yeyid = log.yeyid;
                                            model.yey_gsd_dqid = log.yey_gsd_dqid;
                                            model.yey_gsd_dqfhmc = log.yey_gsd_dqfhmc;
                                            model.yey_mc = log.yey_mc;
                                            model.sjjb = log.sjjb;
                                            model.jbqk_ets_zs = log.jbqk_ets_zs;
                                            model.jbqk_ets_02 = log.jbqk_ets_02;
                                            model.jbqk_ets_34 = log.jbqk_ets_34;
                                            model.jbqk_ets_56 = log.jbqk_ets_56;
                                            model.jbqk_bs = log.jbqk_bs;
                                            model.jbqk_zgzs = log.jbqk_zgzs;
                                            model.jbqk_yz = log.jbqk_yz;
                                            model.jbqk_bjry_js = log.jbqk_bjry_js;
                                            model.jbqk_bjry_byy = log.jbqk_bjry_byy;
                                            model.jbqk_bjry_bjys = log.jbqk_bjry_bjys;
                                            model.jbqk_bjry_bjy = log.jbqk_bjry_bjy;
                                            model.jbqk_qt = log.jbqk_qt;
                                            model.jbqk_pjnl = log.jbqk_pjnl;
                                            model.jbqk_bk = log.jbqk_bk;
                                            model.jbqk_dz = log.jbqk_dz;
                                            model.jbqk_gz = log.jbqk_gz;
                                            model.jbqk_cz = log.jbqk_cz;
                                            model.jbqk_ybjrs = log.jbqk_ybjrs;
                                            model.jbqk_tlbjrs = log.jbqk_tlbjrs;
                                            model.jbqk_kqbjrs = log.jbqk_kqbjrs;
                                            model.jbqk_sd_czyxm = log.jbqk_sd_czyxm;
                                            // Convert.ToByte throws if the value from
                                            // GetNextSortIndex cannot be held in a byte (0 to
                                            // 255), and the exception ends the whole request.
                                            model.xian_sx = Convert.ToByte(GetNextSortIndex());
                                            model.sjjbmc = log.sjjbmc;
                                            model.zt = 0;
                                            // jbqk_sd is left at its stored value of true, so the
                                            // overwritten record stays locked after the save.
                                            model.dwid = currentOperator.dwid;

                                            arrySql.Add(bSjjtetbbtynbb.InsertUpdateSqlForValue(model));
                                        }

                                    }
                                    else
                                    {
                                        // The message is kept in strMsg, which stops the
                                        // transaction for every row in this request.
                                        strMsg = "当前数据已存在，且未选择覆盖锁定数据";
                                    }

                                }
                                else
                                {
                                    // No active record matches, so a new record is built from the
                                    // posted row.
                                    bl = true;
                                    model = new sj_jtet_bb_tynbb();
                                    // GetTableid is given the operator's dwid to produce the new
                                    // record's sjid, and every later save of this row can then use
                                    // the update-by-sjid path.
                                    model.sjid = JDBGeneral.JImportData.GetTableid(currentOperator.dwid);
                                    model.yhid = currentOperator.yhid;
                                    model.nf = log.nf;
                                    model.xiang_dqfhmc = log.xiang_dqfhmc;
                                    model.xiang_dqid = log.xiang_dqid;
                                    model.xian_dqid = log.xian_dqid;
                                    model.yeyid = log.yeyid;
                                    model.yey_gsd_dqid = log.yey_gsd_dqid;
                                    model.yey_gsd_dqfhmc = log.yey_gsd_dqfhmc;
                                    model.yey_mc = log.yey_mc;
                                    model.sjjb = log.sjjb;
                                    model.jbqk_ets_zs = log.jbqk_ets_zs;
                                    model.jbqk_ets_02 = log.jbqk_ets_02;
                                    model.jbqk_ets_34 = log.jbqk_ets_34;
                                    model.jbqk_ets_56 = log.jbqk_ets_56;
                                    model.jbqk_bs = log.jbqk_bs;
                                    model.jbqk_zgzs = log.jbqk_zgzs;
                                    model.jbqk_yz = log.jbqk_yz;
                                    model.jbqk_bjry_js = log.jbqk_bjry_js;
                                    model.jbqk_bjry_byy = log.jbqk_bjry_byy;
                                    model.jbqk_bjry_bjys = log.jbqk_bjry_bjys;
                                    model.jbqk_bjry_bjy = log.jbqk_bjry_bjy;
                                    model.jbqk_qt = log.jbqk_qt;
                                    model.jbqk_pjnl = log.jbqk_pjnl;
                                    model.jbqk_bk = log.jbqk_bk;
                                    model.jbqk_dz = log.jbqk_dz;
                                    model.jbqk_gz = log.jbqk_gz;
                                    model.jbqk_cz = log.jbqk_cz;
                                    model.jbqk_ybjrs = log.jbqk_ybjrs;
                                    model.jbqk_tlbjrs = log.jbqk_tlbjrs;
                                    model.jbqk_kqbjrs = log.jbqk_kqbjrs;
                                    model.jbqk_sd_czyxm = log.jbqk_sd_czyxm;
                                    // New records get their position from GetNextSortIndex and not
                                    // from the client, with the same byte range limit as the
                                    // overwrite path.
                                    model.xian_sx = Convert.ToByte(GetNextSortIndex());
                                    model.sjjbmc = log.sjjbmc;
                                    model.zt = 0;
                                    model.dwid = currentOperator.dwid;

                                    // An insert is queued with the same InsertUpdateSqlForValue
                                    // call as an update. The model's content alone decides what
                                    // the generated statement does.
                                    arrySql.Add(bSjjtetbbtynbb.InsertUpdateSqlForValue(model));
                                }
                            }
                        }

                        break;
                    // tyyjbqk copies the b1_ columns together with jbqk_ets_zs, jbqk_ets_02 and
                    // jbqk_ets_36, and b1_sd is its lock flag.
                    case "tyyjbqk":

                        var logEntityList = JsonConvert.DeserializeObject<System.Collections.Generic.List<sj_jtet_bb_tynbb>>(strdata);

                        foreach (var log in logEntityList)
                        {
                            bool bl = false;
                            tssl = tssl + 1;
                            // As in tysqtmx, the posted sjid chooses between updating a stored
                            // record and looking for a duplicate.
                            if (!string.IsNullOrEmpty(log.sjid))
                            {
                                model = bSjjtetbbtynbb.GetModel(currentOperator.yhid, log.sjid);

                                if (model != null)
                                {
                                    // Only the stored b1_sd matters here. A locked record sets the
                                    // blocking message and queues no statement.
                                    if (model.b1_sd == false)
                                    {
                                        model.sjid = log.sjid;
                                        model.yhid = currentOperator.yhid;
                                        model.nf = log.nf;
                                        model.xiang_dqfhmc = log.xiang_dqfhmc;
                                        model.xiang_dqid = log.xiang_dqid;
                                        model.xian_dqid = log.xian_dqid;
                                        model.yeyid = log.yeyid;
                                        model.yey_gsd_dqid = log.yey_gsd_dqid;
                                        model.yey_gsd_dqfhmc = log.yey_gsd_dqfhmc;
                                        model.yey_mc = log.yey_mc;
                                        model.sjjb = log.sjjb;
                                        model.b1_xz_gl = log.b1_xz_gl;
                                        model.b1_xz_sl = log.b1_xz_sl;
                                        model.b1_jb = log.b1_jb;
                                        model.b1_wsbjhgdw = log.b1_wsbjhgdw;
                                        model.b1_xxdz = log.b1_xxdz;
                                        model.b1_frdb = log.b1_frdb;
                                        model.b1_lxdh = log.b1_lxdh;
                                        model.b1_bjys_zz = log.b1_bjys_zz;
                                        model.b1_bjys_jz = log.b1_bjys_jz;
                                        model.jbqk_ets_zs = log.jbqk_ets_zs;
                                        model.jbqk_ets_02 = log.jbqk_ets_02;
                                        model.jbqk_ets_36 = log.jbqk_ets_36;
                                        model.b1_bjsmj_hg = log.b1_bjsmj_hg;
                                        model.b1_bjsmj_bhg = log.b1_bjsmj_bhg;
                                        model.b1_bjsmj_w = log.b1_bjsmj_w;
                                        model.b1_bjssbqq = log.b1_bjssbqq;
                                        model.b1_wsbjtzs = log.b1_wsbjtzs;
                                        model.b1_sqtb = log.b1_sqtb;
                                        model.b1_wsbjzdjq = log.b1_wsbjzdjq;
                                        model.b1_sd_czyxm = log.b1_sd_czyxm;
                                        model.sjjbmc = log.sjjbmc;

                                        // Updates keep the client's xian_sx, matching the tysqtmx
                                        // update path.
                                        model.xian_sx = log.xian_sx;
                                        model.zt = 0;
                                        model.dwid = currentOperator.dwid;

                                        // The statement is queued for the single transaction after
                                        // the loop.
                                        arrySql.Add(bSjjtetbbtynbb.InsertUpdateSqlForValue(model));
                                    }
                                    else
                                    {
                                        strMsg = "已锁定数据不能保存";
                                    }
                                }
                            }
                            else
                            {


                                // The duplicate lookup uses the same three escaped keys as
                                // tysqtmx, so a record is matched across sections whichever
                                // section created it.
                                System.Collections.Generic.List<sj_jtet_bb_tynbb> list_saj = bSjjtetbbtynbb.GetModelFilter(currentOperator.yhid, "and zt=0 and nf='" + EscapeSqlValue(log.nf) + "' and  yeyid='" + EscapeSqlValue(log.yeyid) + "' and yey_gsd_dqid='" + EscapeSqlValue(log.yey_gsd_dqid) + "' ");

                                if (list_saj.Count > 0)
                                {
                                    // The overwrite needs the stored b1_sd to be true and the fg
                                    // confirmation, and every other case blocks the batch.
                                    if (list_saj[0].b1_sd && requst["fg"] == "是")
                                    {
                                        model = bSjjtetbbtynbb.GetModel(currentOperator.yhid, list_saj[0].sjid);

                                        if (model != null)
                                        {
                                            // nf is not reassigned on this path, but the lookup
                                            // already required the stored nf to equal the posted
                                            // one.
                                            model.xiang_dqfhmc = log.xiang_dqfhmc;
                                            model.xiang_dqid = log.xiang_dqid;
                                            model.xian_dqid = log.xian_dqid;
                                            model.yeyid = log.yeyid;
                                            model.yey_gsd_dqid = log.yey_gsd_dqid;
                                            model.yey_gsd_dqfhmc = log.yey_gsd_dqfhmc;
                                            model.yey_mc = log.yey_mc;
                                            model.sjjb = log.sjjb;
                                            model.b1_xz_gl = log.b1_xz_gl;
                                            model.b1_xz_sl = log.b1_xz_sl;
                                            model.b1_jb = log.b1_jb;
                                            model.b1_wsbjhgdw = log.b1_wsbjhgdw;
                                            model.b1_xxdz = log.b1_xxdz;
                                            model.b1_frdb = log.b1_frdb;
                                            model.b1_lxdh = log.b1_lxdh;
                                            model.b1_bjys_zz = log.b1_bjys_zz;
                                            model.b1_bjys_jz = log.b1_bjys_jz;
                                            model.jbqk_ets_zs = log.jbqk_ets_zs;
                                            model.jbqk_ets_02 = log.jbqk_ets_02;
                                            model.jbqk_ets_36 = log.jbqk_ets_36;
                                            model.b1_bjsmj_hg = log.b1_bjsmj_hg;
                                            model.b1_bjsmj_bhg = log.b1_bjsmj_bhg;
                                            model.b1_bjsmj_w = log.b1_bjsmj_w;
                                            model.b1_bjssbqq = log.b1_bjssbqq;
                                            model.b1_wsbjtzs = log.b1_wsbjtzs;
                                            model.b1_sqtb = log.b1_sqtb;
                                            model.b1_wsbjzdjq = log.b1_wsbjzdjq;
                                            model.b1_sd_czyxm = log.b1_sd_czyxm;
                                            model.sjjbmc = log.sjjbmc;
                                            // The overwritten record gets a new position from
                                            // GetNextSortIndex. Its b1_sd stays true because the
                                            // flag is not touched.
                                            model.xian_sx = Convert.ToByte(GetNextSortIndex());
                                            model.zt = 0;
                                            model.dwid = currentOperator.dwid;

                                            arrySql.Add(bSjjtetbbtynbb.InsertUpdateSqlForValue(model));
                                        }

                                    }
                                    else
                                    {
                                        strMsg = "当前数据已存在，且未选择覆盖锁定数据";
                                    }

                                }
                                else
                                {
                                    bl = true;
                                    model = new sj_jtet_bb_tynbb();
                                    // The new record gets a fresh sjid for the operator's dwid.
                                    // The other sections' columns are left at the model's
                                    // defaults.
                                    model.sjid = JDBGeneral.JImportData.GetTableid(currentOperator.dwid);
                                    model.yhid = currentOperator.yhid;
                                    model.nf = log.nf;
                                    model.xiang_dqfhmc = log.xiang_dqfhmc;
                                    model.xiang_dqid = log.xiang_dqid;
                                    model.xian_dqid = log.xian_dqid;
                                    model.yeyid = log.yeyid;
                                    model.yey_gsd_dqid = log.yey_gsd_dqid;
                                    model.yey_gsd_dqfhmc = log.yey_gsd_dqfhmc;
                                    model.yey_mc = log.yey_mc;
                                    model.sjjb = log.sjjb;
                                    model.b1_xz_gl = log.b1_xz_gl;
                                    model.b1_xz_sl = log.b1_xz_sl;
                                    model.b1_jb = log.b1_jb;
                                    model.b1_wsbjhgdw = log.b1_wsbjhgdw;
                                    model.b1_xxdz = log.b1_xxdz;
                                    model.b1_frdb = log.b1_frdb;
                                    model.b1_lxdh = log.b1_lxdh;
                                    model.b1_bjys_zz = log.b1_bjys_zz;
                                    model.b1_bjys_jz = log.b1_bjys_jz;
                                    model.jbqk_ets_zs = log.jbqk_ets_zs;
                                    model.jbqk_ets_02 = log.jbqk_ets_02;
                                    model.jbqk_ets_36 = log.jbqk_ets_36;
                                    model.b1_bjsmj_hg = log.b1_bjsmj_hg;
                                    model.b1_bjsmj_bhg = log.b1_bjsmj_bhg;
                                    model.b1_bjsmj_w = log.b1_bjsmj_w;
                                    model.b1_bjssbqq = log.b1_bjssbqq;
                                    model.b1_wsbjtzs = log.b1_wsbjtzs;
                                    model.b1_sqtb = log.b1_sqtb;
                                    model.b1_wsbjzdjq = log.b1_wsbjzdjq;
                                    model.b1_sd_czyxm = log.b1_sd_czyxm;
                                    model.sjjbmc = log.sjjbmc;
                                    model.xian_sx = Convert.ToByte(GetNextSortIndex());
                                    model.zt = 0;
                                    model.dwid = currentOperator.dwid;

                                    // The insert is queued together with any other statements from
                                    // this request.
                                    arrySql.Add(bSjjtetbbtynbb.InsertUpdateSqlForValue(model));
                                }
                            }
                        }

                        break;
                    // gzrypxqk copies jbqk_zgzs and the b2_ staff columns, and b2_sd is its lock
                    // flag.
                    case "gzrypxqk":

                        var logEntityList_gzry = JsonConvert.DeserializeObject<System.Collections.Generic.List<sj_jtet_bb_tynbb>>(strdata);

                        foreach (var log in logEntityList_gzry)
                        {
                            bool bl = false;
                            tssl = tssl + 1;
                            // Rows that carry an sjid go straight to the stored record, and rows
                            // without one go through the duplicate lookup.
                            if (!string.IsNullOrEmpty(log.sjid))
                            {
                                model = bSjjtetbbtynbb.GetModel(currentOperator.yhid, log.sjid);

                                if (model != null)
                                {
                                    // A stored record with b2_sd set is refused, and the message
                                    // stops the transaction for the whole batch.
                                    if (model.b2_sd == false)
                                    {
                                        model.sjid = log.sjid;
                                        model.yhid = currentOperator.yhid;
                                        model.nf = log.nf;
                                        model.xiang_dqfhmc = log.xiang_dqfhmc;
                                        model.xiang_dqid = log.xiang_dqid;
                                        model.xian_dqid = log.xian_dqid;
                                        model.yeyid = log.yeyid;
                                        model.yey_gsd_dqid = log.yey_gsd_dqid;
                                        model.yey_gsd_dqfhmc = log.yey_gsd_dqfhmc;
                                        model.yey_mc = log.yey_mc;
                                        model.sjjb = log.sjjb;
                                        model.jbqk_zgzs = log.jbqk_zgzs;
                                        model.b2_bjys_xm = log.b2_bjys_xm;
                                        model.b2_bjys_xb = log.b2_bjys_xb;
                                        model.b2_bjys_pxsj = log.b2_bjys_pxsj;
                                        model.b2_bjys_zc = log.b2_bjys_zc;
                                        model.b2_bjy_xm = log.b2_bjy_xm;
                                        model.b2_bjy_xb = log.b2_bjy_xb;
                                        model.b2_bjy_pxsj = log.b2_bjy_pxsj;
                                        model.b2_byy_sgzs = log.b2_byy_sgzs;
                                        model.b2_csy_sgzs = log.b2_csy_sgzs;
                                        model.b2_dlss = log.b2_dlss;
                                        model.b2_ssdc = log.b2_ssdc;
                                        model.sjjbmc = log.sjjbmc;

                                        // The client's xian_sx is kept, as in the other sections'
                                        // update paths.
                                        model.xian_sx = log.xian_sx;
                                        model.zt = 0;
                                        model.dwid = currentOperator.dwid;

                                        arrySql.Add(bSjjtetbbtynbb.InsertUpdateSqlForValue(model));
                                    }
                                    else
                                    {
                                        strMsg = "已锁定数据不能保存";
                                    }
                                }
                            }
                            else
                            {


                                // The lookup matches active records on nf, yeyid and yey_gsd_dqid,
                                // with each value quote-escaped before it is placed in the filter.
                                System.Collections.Generic.List<sj_jtet_bb_tynbb> list_saj = bSjjtetbbtynbb.GetModelFilter(currentOperator.yhid, "and zt=0 and nf='" + EscapeSqlValue(log.nf) + "' and  yeyid='" + EscapeSqlValue(log.yeyid) + "' and yey_gsd_dqid='" + EscapeSqlValue(log.yey_gsd_dqid) + "' ");

                                if (list_saj.Count > 0)
                                {
                                    // Overwriting needs both the stored b2_sd and the fg
                                    // confirmation, and any other combination sets the blocking
                                    // message.
                                    if (list_saj[0].b2_sd && requst["fg"] == "是")
                                    {
                                        model = bSjjtetbbtynbb.GetModel(currentOperator.yhid, list_saj[0].sjid);

                                        if (model != null)
                                        {
                                            model.xiang_dqfhmc = log.xiang_dqfhmc;
                                            model.xiang_dqid = log.xiang_dqid;
                                            model.xian_dqid = log.xian_dqid;
                                            model.yeyid = log.yeyid;
                                            model.yey_gsd_dqid = log.yey_gsd_dqid;
                                            model.yey_gsd_dqfhmc = log.yey_gsd_dqfhmc;
                                            model.yey_mc = log.yey_mc;
                                            model.sjjb = log.sjjb;
                                            model.jbqk_zgzs = log.jbqk_zgzs;
                                            model.b2_bjys_xm = log.b2_bjys_xm;
                                            model.b2_bjys_xb = log.b2_bjys_xb;
                                            model.b2_bjys_pxsj = log.b2_bjys_pxsj;
                                            model.b2_bjys_zc = log.b2_bjys_zc;
                                            model.b2_bjy_xm = log.b2_bjy_xm;
                                            model.b2_bjy_xb = log.b2_bjy_xb;
                                            model.b2_bjy_pxsj = log.b2_bjy_pxsj;
                                            model.b2_byy_sgzs = log.b2_byy_sgzs;
                                            model.b2_csy_sgzs = log.b2_csy_sgzs;
                                            model.b2_dlss = log.b2_dlss;
                                            model.b2_ssdc = log.b2_ssdc;
                                            model.sjjbmc = log.sjjbmc;
                                            // A new sort position replaces the stored one, and
                                            // b2_sd stays true on the overwritten record.
                                            model.xian_sx = Convert.ToByte(GetNextSortIndex());
                                            model.zt = 0;
                                            model.dwid = currentOperator.dwid;

                                            arrySql.Add(bSjjtetbbtynbb.InsertUpdateSqlForValue(model));
                                        }

                                    }
                                    else
                                    {
                                        strMsg = "当前数据已存在，且未选择覆盖锁定数据";
                                    }

                                }
                                else
                                {
                                    bl = true;
                                    model = new sj_jtet_bb_tynbb();
                                    // A fresh sjid is produced for a row with no stored match.
                                    // Only the identifying columns and this section's columns get
                                    // values.
                                    model.sjid = JDBGeneral.JImportData.GetTableid(currentOperator.dwid);
                                    model.yhid = currentOperator.yhid;
                                    model.nf = log.nf;
                                    model.xiang_dqfhmc = log.xiang_dqfhmc;
                                    model.xiang_dqid = log.xiang_dqid;
                                    model.xian_dqid = log.xian_dqid;
                                    model.yeyid = log.yeyid;
                                    model.yey_gsd_dqid = log.yey_gsd_dqid;
                                    model.yey_gsd_dqfhmc = log.yey_gsd_dqfhmc;
                                    model.yey_mc = log.yey_mc;
                                    model.sjjb = log.sjjb;
                                    model.jbqk_zgzs = log.jbqk_zgzs;
                                    model.b2_bjys_xm = log.b2_bjys_xm;
                                    model.b2_bjys_xb = log.b2_bjys_xb;
                                    model.b2_bjys_pxsj = log.b2_bjys_pxsj;
                                    model.b2_bjys_zc = log.b2_bjys_zc;
                                    model.b2_bjy_xm = log.b2_bjy_xm;
                                    model.b2_bjy_xb = log.b2_bjy_xb;
                                    model.b2_bjy_pxsj = log.b2_bjy_pxsj;
                                    model.b2_byy_sgzs = log.b2_byy_sgzs;
                                    model.b2_csy_sgzs = log.b2_csy_sgzs;
                                    model.b2_dlss = log.b2_dlss;
                                    model.b2_ssdc = log.b2_ssdc;
                                    model.sjjbmc = log.sjjbmc;
                                    model.xian_sx = Convert.ToByte(GetNextSortIndex());
                                    model.zt = 0;
                                    model.dwid = currentOperator.dwid;

                                    // The insert statement joins the queued list and runs only if
                                    // no row set a message.
                                    arrySql.Add(bSjjtetbbtynbb.InsertUpdateSqlForValue(model));
                                }
                            }
                        }

                        break;
                    // wsbjqzqk copies the child counts and the b3_ columns, including the b3_tzjc_
                    // group, and b3_sd is its lock flag.
                    case "wsbjqzqk":

                        var logEntityList_wsbj = JsonConvert.DeserializeObject<System.Collections.Generic.List<sj_jtet_bb_tynbb>>(strdata);

                        foreach (var log in logEntityList_wsbj)
                        {
                            bool bl = false;
                            tssl = tssl + 1;
                            // As in the other sections, a present sjid means update and an empty
                            // one means duplicate lookup.
                            if (!string.IsNullOrEmpty(log.sjid))
                            {
                                model = bSjjtetbbtynbb.GetModel(currentOperator.yhid, log.sjid);

                                if (model != null)
                                {
                                    // The stored b3_sd decides whether the update goes ahead. A
                                    // locked record adds the message that cancels the batch.
                                    if (model.b3_sd == false)
                                    {
                                        model.sjid = log.sjid;
                                        model.yhid = currentOperator.yhid;
                                        model.nf = log.nf;
                                        model.xiang_dqfhmc = log.xiang_dqfhmc;
                                        model.xiang_dqid = log.xiang_dqid;
                                        model.xian_dqid = log.xian_dqid;
                                        model.yeyid = log.yeyid;
                                        model.yey_gsd_dqid = log.yey_gsd_dqid;
                                        model.yey_gsd_dqfhmc = log.yey_gsd_dqfhmc;
                                        model.yey_mc = log.yey_mc;
                                        model.sjjb = log.sjjb;
                                        model.jbqk_ets_zs = log.jbqk_ets_zs;
                                        model.jbqk_ets_02 = log.jbqk_ets_02;
                                        model.jbqk_ets_34 = log.jbqk_ets_34;
                                        model.jbqk_ets_56 = log.jbqk_ets_56;
                                        model.b3_xrys = log.b3_xrys;
                                        model.b3_rytjs = log.b3_rytjs;
                                        model.b3_rytjl = log.b3_rytjl;
                                        model.b3_dqtj_yjrs = log.b3_dqtj_yjrs;
                                        model.b3_dqtj_sjrs = log.b3_dqtj_sjrs;
                                        model.b3_dqtj_tjl = log.b3_dqtj_tjl;
                                        model.b3_dqtj_sjrs_all = log.b3_dqtj_sjrs_all;
                                        model.b3_jkrs = log.b3_jkrs;
                                        model.b3_jkl = log.b3_jkl;
                                        model.b3_tzjc_rs = log.b3_tzjc_rs;
                                        model.b3_tzjc_yx = log.b3_tzjc_yx;
                                        model.b3_tzjc_lh = log.b3_tzjc_lh;
                                        model.b3_tzjc_hg = log.b3_tzjc_hg;
                                        model.b3_tzjc_bhg = log.b3_tzjc_bhg;
                                        model.b3_tz_js = log.b3_tz_js;
                                        model.b3_tz_jsl = log.b3_tz_jsl;
                                        model.b3_tz_2sd = log.b3_tz_2sd;
                                        model.b3_sc_js = log.b3_sc_js;
                                        model.b3_sc_jsl = log.b3_sc_jsl;
                                        model.b3_sc_2sd = log.b3_sc_2sd;
                                        model.b3_sgtz_js = log.b3_sgtz_js;
                                        model.b3_sgtz_jsl = log.b3_sgtz_jsl;
                                        model.b3_sgtz_2sd = log.b3_sgtz_2sd;
                                        model.b3_sgtz2sd = log.b3_sgtz2sd;
                                        model.b3_hbzrs = log.b3_hbzrs;
                                        model.b3_hbl = log.b3_hbl;
                                        model.b3_hbhfrs = log.b3_hbhfrs;
                                        model.b3_hbhfjzl = log.b3_hbhfjzl;
                                        model.b3_yybl_rs = log.b3_yybl_rs;
                                        model.b3_yybl_hbl = log.b3_yybl_hbl;
                                        model.b3_fpe_rs = log.b3_fpe_rs;
                                        model.b3_fpe_hbl = log.b3_fpe_hbl;
                                        model.b3_glb_rs = log.b3_glb_rs;
                                        model.b3_glb_hbl = log.b3_glb_hbl;
                                        model.b3_px_rs = log.b3_px_rs;
                                        model.b3_pxe_hbl = log.b3_pxe_hbl;
                                        model.b3_qc_rs = log.b3_qc_rs;
                                        model.b3_qc_hbl = log.b3_qc_hbl;
                                        model.b3_clrs = log.b3_clrs;
                                        model.b3_sd_czyxm = log.b3_sd_czyxm;
                                        model.sjjbmc = log.sjjbmc;

                                        // The update keeps the client's xian_sx instead of taking
                                        // a new one.
                                        model.xian_sx = log.xian_sx;
                                        model.zt = 0;
                                        model.dwid = currentOperator.dwid;

                                        arrySql.Add(bSjjtetbbtynbb.InsertUpdateSqlForValue(model));
                                    }
                                    else
                                    {
                                        strMsg = "已锁定数据不能保存";
                                    }
                                }
                            }
                            else
                            {

                                // The duplicate lookup uses the same escaped nf, yeyid and
                                // yey_gsd_dqid filter as the other three sections.
                                System.Collections.Generic.List<sj_jtet_bb_tynbb> list_saj = bSjjtetbbtynbb.GetModelFilter(currentOperator.yhid, "and zt=0 and nf='" + EscapeSqlValue(log.nf) + "' and  yeyid='" + EscapeSqlValue(log.yeyid) + "' and yey_gsd_dqid='" + EscapeSqlValue(log.yey_gsd_dqid) + "' ");

                                if (list_saj.Count > 0)
                                {
                                    // The overwrite runs only when the stored record is locked
                                    // through b3_sd and the fg confirmation is present.
                                    if (list_saj[0].b3_sd && requst["fg"] == "是")
                                    {
                                        model = bSjjtetbbtynbb.GetModel(currentOperator.yhid, list_saj[0].sjid);

                                        if (model != null)
                                        {
                                            model.xiang_dqid = log.xiang_dqid;
                                            model.xian_dqid = log.xian_dqid;
                                            model.yeyid = log.yeyid;
                                            model.yey_gsd_dqid = log.yey_gsd_dqid;
                                            model.yey_gsd_dqfhmc = log.yey_gsd_dqfhmc;
                                            model.yey_mc = log.yey_mc;
                                            model.sjjb = log.sjjb;
                                            model.yey_mc = log.yey_mc;
                                            model.jbqk_ets_zs = log.jbqk_ets_zs;
                                            model.jbqk_ets_02 = log.jbqk_ets_02;
                                            model.jbqk_ets_34 = log.jbqk_ets_34;
                                            model.jbqk_ets_56 = log.jbqk_ets_56;
                                            model.b3_xrys = log.b3_xrys;
                                            model.b3_rytjs = log.b3_rytjs;
                                            model.b3_rytjl = log.b3_rytjl;
                                            model.b3_dqtj_yjrs = log.b3_dqtj_yjrs;
                                            model.b3_dqtj_sjrs = log.b3_dqtj_sjrs;
                                            model.b3_dqtj_tjl = log.b3_dqtj_tjl;
                                            model.b3_dqtj_sjrs_all = log.b3_dqtj_sjrs_all;
                                            model.b3_jkrs = log.b3_jkrs;
                                            model.b3_jkl = log.b3_jkl;
                                            model.b3_tzjc_rs = log.b3_tzjc_rs;
                                            model.b3_tzjc_yx = log.b3_tzjc_yx;
                                            model.b3_tzjc_lh = log.b3_tzjc_lh;
                                            model.b3_tzjc_hg = log.b3_tzjc_hg;
                                            model.b3_tzjc_bhg = log.b3_tzjc_bhg;
                                            model.b3_tz_js = log.b3_tz_js;
                                            model.b3_tz_jsl = log.b3_tz_jsl;
                                            model.b3_tz_2sd = log.b3_tz_2sd;
                                            model.b3_sc_js = log.b3_sc_js;
                                            model.b3_sc_jsl = log.b3_sc_jsl;
                                            model.b3_sc_2sd = log.b3_sc_2sd;
                                            model.b3_sgtz_js = log.b3_sgtz_js;
                                            model.b3_sgtz_jsl = log.b3_sgtz_jsl;
                                            model.b3_sgtz_2sd = log.b3_sgtz_2sd;
                                            model.b3_sgtz2sd = log.b3_sgtz2sd;
                                            model.b3_hbzrs = log.b3_hbzrs;
                                            model.b3_hbl = log.b3_hbl;
                                            model.b3_hbhfrs = log.b3_hbhfrs;
                                            model.b3_hbhfjzl = log.b3_hbhfjzl;
                                            model.b3_yybl_rs = log.b3_yybl_rs;
                                            model.b3_yybl_hbl = log.b3_yybl_hbl;
                                            model.b3_fpe_rs = log.b3_fpe_rs;
                                            model.b3_fpe_hbl = log.b3_fpe_hbl;
                                            model.b3_glb_rs = log.b3_glb_rs;
                                            model.b3_glb_hbl = log.b3_glb_hbl;
                                            model.b3_px_rs = log.b3_px_rs;
                                            model.b3_pxe_hbl = log.b3_pxe_hbl;
                                            model.b3_qc_rs = log.b3_qc_rs;
                                            model.b3_qc_hbl = log.b3_qc_hbl;
                                            model.b3_clrs = log.b3_clrs;
                                            model.b3_sd_czyxm = log.b3_sd_czyxm;
                                            model.sjjbmc = log.sjjbmc;
                                            // A new position from GetNextSortIndex replaces the
                                            // stored xian_sx, under the same byte range limit.
                                            model.xian_sx = Convert.ToByte(GetNextSortIndex());
                                            model.zt = 0;
                                            model.dwid = currentOperator.dwid;

                                            arrySql.Add(bSjjtetbbtynbb.InsertUpdateSqlForValue(model));
                                        }

                                    }
                                    else
                                    {
                                        strMsg = "当前数据已存在，且未选择覆盖锁定数据";
                                    }

                                }
                                else
                                {
                                    bl = true;
                                    model = new sj_jtet_bb_tynbb();
                                    // A new record for this section starts with a fresh sjid from
                                    // the operator's dwid.
                                    model.sjid = JDBGeneral.JImportData.GetTableid(currentOperator.dwid);
                                    model.yhid = currentOperator.yhid;
                                    model.nf = log.nf;
                                    model.xiang_dqid = log.xiang_dqid;
                                    model.xian_dqid = log.xian_dqid;
                                    model.yeyid = log.yeyid;
                                    model.yey_gsd_dqid = log.yey_gsd_dqid;
                                    model.yey_gsd_dqfhmc = log.yey_gsd_dqfhmc;
                                    model.yey_mc = log.yey_mc;
                                    model.sjjb = log.sjjb;
                                    model.yey_mc = log.yey_mc;
                                    model.jbqk_ets_zs = log.jbqk_ets_zs;
                                    model.jbqk_ets_02 = log.jbqk_ets_02;
                                    model.jbqk_ets_34 = log.jbqk_ets_34;
                                    model.jbqk_ets_56 = log.jbqk_ets_56;
                                    model.b3_xrys = log.b3_xrys;
                                    model.b3_rytjs = log.b3_rytjs;
                                    model.b3_rytjl = log.b3_rytjl;
                                    model.b3_dqtj_yjrs = log.b3_dqtj_yjrs;
                                    model.b3_dqtj_sjrs = log.b3_dqtj_sjrs;
                                    model.b3_dqtj_tjl = log.b3_dqtj_tjl;
                                    model.b3_dqtj_sjrs_all = log.b3_dqtj_sjrs_all;
                                    model.b3_jkrs = log.b3_jkrs;
                                    model.b3_jkl = log.b3_jkl;
                                    model.b3_tzjc_rs = log.b3_tzjc_rs;
                                    model.b3_tzjc_yx = log.b3_tzjc_yx;
                                    model.b3_tzjc_lh = log.b3_tzjc_lh;
                                    model.b3_tzjc_hg = log.b3_tzjc_hg;
                                    model.b3_tzjc_bhg = log.b3_tzjc_bhg;
                                    model.b3_tz_js = log.b3_tz_js;
                                    model.b3_tz_jsl = log.b3_tz_jsl;
                                    model.b3_tz_2sd = log.b3_tz_2sd;
                                    model.b3_sc_js = log.b3_sc_js;
                                    model.b3_sc_jsl = log.b3_sc_jsl;
                                    model.b3_sc_2sd = log.b3_sc_2sd;
                                    model.b3_sgtz_js = log.b3_sgtz_js;
                                    model.b3_sgtz_jsl = log.b3_sgtz_jsl;
                                    model.b3_sgtz_2sd = log.b3_sgtz_2sd;
                                    model.b3_sgtz2sd = log.b3_sgtz2sd;
                                    model.b3_hbzrs = log.b3_hbzrs;
                                    model.b3_hbl = log.b3_hbl;
                                    model.b3_hbhfrs = log.b3_hbhfrs;
                                    model.b3_hbhfjzl = log.b3_hbhfjzl;
                                    model.b3_yybl_rs = log.b3_yybl_rs;
                                    model.b3_yybl_hbl = log.b3_yybl_hbl;
                                    model.b3_fpe_rs = log.b3_fpe_rs;
                                    model.b3_fpe_hbl = log.b3_fpe_hbl;
                                    model.b3_glb_rs = log.b3_glb_rs;
                                    model.b3_glb_hbl = log.b3_glb_hbl;
                                    model.b3_px_rs = log.b3_px_rs;
                                    model.b3_pxe_hbl = log.b3_pxe_hbl;
                                    model.b3_qc_rs = log.b3_qc_rs;
                                    model.b3_qc_hbl = log.b3_qc_hbl;
                                    model.b3_clrs = log.b3_clrs;
                                    model.b3_sd_czyxm = log.b3_sd_czyxm;
                                    model.sjjbmc = log.sjjbmc;
                                    // Inserted records are always positioned through
                                    // GetNextSortIndex, whatever xian_sx the client posted.
                                    model.xian_sx = Convert.ToByte(GetNextSortIndex());
                                    model.zt = 0;
                                    model.dwid = currentOperator.dwid;

                                    arrySql.Add(bSjjtetbbtynbb.InsertUpdateSqlForValue(model));
                                }
                            }
                        }

                        break;
                }


                // strMsg is empty only if no row hit a locked record or an unconfirmed duplicate.
                // In that case every queued statement runs together, otherwise none of them runs.
                if (string.IsNullOrEmpty(strMsg))
                {

                    // ExecuteSqlTran runs the queued statements as one transaction. An empty list,
                    // for example when every sjid pointed to a missing record, still leads to the
                    // success message below.
                    DbHelper.ExecuteSqlTran(arrySql);

                    // The success code is set only on this path. A blocked batch returns with its
                    // message and without it.
                    strMsg = $"数据保存成功";
                    strCode = JGeneral.StatusCode._200;

                }


            }
            else if (lx == "lock")
            {
                // In lock mode, bblb picks which section flag is toggled on each posted row.
                string bblb = requst["bblb"];//报表类别

                //事物执行
                ArrayList arrySql = new ArrayList();

                // Only sjid and yey_mc are read from the posted rows. The flag's new value comes
                // from the stored record and not from the client.
                var logEntityList = JsonConvert.DeserializeObject<System.Collections.Generic.List<sj_jtet_bb_tynbb>>(requst["data"]);

                sj_jtet_bb_tynbb model = new sj_jtet_bb_tynbb();

                // Each row is handled independently, and its statements run inside the loop and
                // not after it.
                foreach (var log in logEntityList)
                {
                    // A row without sjid has never been saved, so there is no record whose flag
                    // could be toggled.
                    if (!string.IsNullOrEmpty(log.sjid))
                    {
                        // When GetModel returns null, the row is skipped with no message.
                        model = bSjjtetbbtynbb.GetModel(currentOperator.yhid, log.sjid);

                        if (model != null)
                        {
                            // A bblb outside the four section keys matches no case, so the row
                            // changes nothing.
                            switch (bblb)
                            {
                                case "tysqtmx":

                                    // The flag is inverted: a locked section is unlocked and an
                                    // unlocked one is locked. jbqk_sd_czyxm is set to the
                                    // operator's xm in both directions.
                                    if (model.jbqk_sd)
                                    {
                                        model.yhid = currentOperator.yhid;
                                        model.jbqk_sd = false;
                                        model.jbqk_sd_czyxm = currentOperator.xm;

                                        // UpdateSql is used instead of InsertUpdateSqlForValue
                                        // because the record was just loaded and is known to
                                        // exist.
                                        arrySql.Add(bSjjtetbbtynbb.UpdateSql(model));

                                        // ExecuteSqlTranVal gets strMsg by ref and must return
                                        // true before ExecuteSqlTran runs the list. When it
                                        // returns false, strCode is not set, and strMsg holds
                                        // whatever that call left in it.
                                        if (DbHelper.ExecuteSqlTranVal(arrySql, ref strMsg))
                                        {
                                            DbHelper.ExecuteSqlTran(arrySql);

                                            strMsg = $"数据解锁成功";
                                            strCode = JGeneral.StatusCode._200;
                                        }
                                    }
                                    else
                                    {
                                        // Locking records the operator in jbqk_sd_czyxm, the same
                                        // column that cx shows next to the flag.
                                        model.yhid = currentOperator.yhid;
                                        model.jbqk_sd = true;
                                        model.jbqk_sd_czyxm = currentOperator.xm;
                                        arrySql.Add(bSjjtetbbtynbb.UpdateSql(model));

                                        if (DbHelper.ExecuteSqlTranVal(arrySql, ref strMsg))
                                        {
                                            DbHelper.ExecuteSqlTran(arrySql);

                                            strMsg = $"数据锁定成功";
                                            strCode = JGeneral.StatusCode._200;
                                        }
                                    }

                                    break;
                                case "tyyjbqk":

                                    // For tyyjbqk, b1_sd and b1_sd_czyxm form the pair being
                                    // toggled.
                                    if (model.b1_sd)
                                    {
                                        model.yhid = currentOperator.yhid;
                                        model.b1_sd = false;
                                        model.b1_sd_czyxm = currentOperator.xm;

                                        arrySql.Add(bSjjtetbbtynbb.UpdateSql(model));

                                        if (DbHelper.ExecuteSqlTranVal(arrySql, ref strMsg))
                                        {
                                            DbHelper.ExecuteSqlTran(arrySql);

                                            strMsg = $"数据解锁成功";
                                            strCode = JGeneral.StatusCode._200;
                                        }
                                    }
                                    else
                                    {
                                        // Setting b1_sd to true makes later save requests on this
                                        // record take the locked path.
                                        model.yhid = currentOperator.yhid;
                                        model.b1_sd = true;
                                        model.b1_sd_czyxm = currentOperator.xm;
                                        arrySql.Add(bSjjtetbbtynbb.UpdateSql(model));

                                        if (DbHelper.ExecuteSqlTranVal(arrySql, ref strMsg))
                                        {
                                            DbHelper.ExecuteSqlTran(arrySql);

                                            strMsg = $"数据锁定成功";
                                            strCode = JGeneral.StatusCode._200;
                                        }
                                    }


                                    break;
                                case "gzrypxqk":
                                    // For gzrypxqk, b2_sd and b2_sd_czyxm form the toggled pair,
                                    // handled the same way as the other sections.
                                    if (model.b2_sd)
                                    {
                                        model.yhid = currentOperator.yhid;
                                        model.b2_sd = false;
                                        model.b2_sd_czyxm = currentOperator.xm;

                                        arrySql.Add(bSjjtetbbtynbb.UpdateSql(model));

                                        if (DbHelper.ExecuteSqlTranVal(arrySql, ref strMsg))
                                        {
                                            DbHelper.ExecuteSqlTran(arrySql);

                                            strMsg = $"数据解锁成功";
                                            strCode = JGeneral.StatusCode._200;
                                        }
                                    }
                                    else
                                    {
                                        // Once b2_sd is true, a save without sjid can overwrite
                                        // this record only with the fg confirmation.
                                        model.yhid = currentOperator.yhid;
                                        model.b2_sd = true;
                                        model.b2_sd_czyxm = currentOperator.xm;
                                        arrySql.Add(bSjjtetbbtynbb.UpdateSql(model));

                                        if (DbHelper.ExecuteSqlTranVal(arrySql, ref strMsg))
                                        {
                                            DbHelper.ExecuteSqlTran(arrySql);

                                            strMsg = $"数据锁定成功";
                                            strCode = JGeneral.StatusCode._200;
                                        }
                                    }
                                    break;
                                case "wsbjqzqk":
                                    // For wsbjqzqk, b3_sd and b3_sd_czyxm form the toggled pair.
                                    if (model.b3_sd)
                                    {
                                        model.yhid = currentOperator.yhid;
                                        model.b3_sd = false;
                                        model.b3_sd_czyxm = currentOperator.xm;

                                        arrySql.Add(bSjjtetbbtynbb.UpdateSql(model));

                                        if (DbHelper.ExecuteSqlTranVal(arrySql, ref strMsg))
                                        {
                                            DbHelper.ExecuteSqlTran(arrySql);

                                            strMsg = $"数据解锁成功";
                                            strCode = JGeneral.StatusCode._200;
                                        }
                                    }
                                    else
                                    {
                                        // Locking sets b3_sd to true, which blocks updates by sjid
                                        // until the record is unlocked again.
                                        model.yhid = currentOperator.yhid;
                                        model.b3_sd = true;
                                        model.b3_sd_czyxm = currentOperator.xm;
                                        arrySql.Add(bSjjtetbbtynbb.UpdateSql(model));

                                        if (DbHelper.ExecuteSqlTranVal(arrySql, ref strMsg))
                                        {
                                            DbHelper.ExecuteSqlTran(arrySql);

                                            strMsg = $"数据锁定成功";
                                            strCode = JGeneral.StatusCode._200;
                                        }
                                    }
                                    break;
                            }
                        }
                    }
                    else
                    {
                        // The loop carries on after this message, so a later row that succeeds
                        // replaces strMsg. The final response reflects the last row that set a
                        // message.
                        strMsg = log.yey_mc + "数据未保存，不能锁定";


                    }

                }



            }
            // TrimEnd(',') removes any trailing commas from _json before it is passed as the data
            // value to CallBackCode, together with strCode and strMsg.
            return JGeneral.JString.CallBackCode(strCode, strMsg, "data", _json.ToString().TrimEnd(','));
        }

        /// <summary>
        /// Makes a value fit inside a single-quoted SQL literal by doubling each single quote, so
        /// a'b becomes a''b. null is returned as null, and string concatenation then inserts
        /// nothing between the quotes.
        /// </summary>
        private static string EscapeSqlValue(string value)
        {
            return value == null ? null : value.Replace("'", "''");
        }
    }
}
