/*
 * Saves, reads, soft-deletes and accepts referrals for child vision screening records, each method
 * reading its inputs from requst and writing its outcome into the shared strCode, strMsg and _json
 * fields that JString.CallBackCode turns into the response. slscSave loads or builds a
 * ScreeningRecord, fills it through WriteModelSljk, and runs the collected statements in one
 * DbHelper.ExecuteSqlTran call, adding a second record with zz_fid set when yzz is on. readSlsc
 * returns the earliest record with zt 0 for a child and pc, merged with the child's details.
 * slscDelete sets zt to 1, which hides the record from readSlsc. AcceptTransfer updates a record
 * by jzid, or inserts a new one derived from the scid record, for the unit named in zz_zrjgid.
 */
using AppInterFace;
using DataModels;
using BusinessLogic;
using JDBGeneral;
using eroStandComm;
using JGeneral;
using Newtonsoft.Json.Linq;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using System.Web;
using System.Data.SqlTypes;
using System.Data.SqlClient;
using Newtonsoft.Json;

namespace AppEtbj
{
    public partial class ChildHealthHandler
    {
        /// <summary>
        /// description: 初诊，复诊视力筛查新增，编辑操作
        /// </summary>
        public string slscSave()
        {
            try
            {
                // Everything below runs only when AppCheckOperator allows "edit" on sj_et_slsc;
                // otherwise the method skips straight to the response, carrying whatever strCode
                // and strMsg that call set through its ref parameters.
                if (bLoginCzy.AppCheckOperator(currentOperator, "sj_et_slsc", "edit", ref strCode, ref strMsg))
                {
                    ArrayList lst = new ArrayList();
                    ArrayList ListRz = new ArrayList();

                    ScreeningAuditLog ModelRz = new ScreeningAuditLog();

                    ScreeningRecord ModelSlsc = new ScreeningRecord();  //本小孩的筛查数据
                    ScreeningRecord ModelOldSlsc = new ScreeningRecord();  //老的数据
                    // A non-empty scid means edit of an existing record; an empty or missing one
                    // means a new record with a freshly generated scid.
                    string scid = requst["scid"];
                    string etid = requst["etid"];
                    Boolean tureOrFalse = false;
                    if (!String.IsNullOrEmpty(requst["scid"]))
                    {
                        //修改视力筛查
                        tureOrFalse = false;
                        //查询对应的视力筛查信息
                        ModelSlsc = HearingScreeningService.GetModel(currentOperator.yhid, scid);


                        // When GetModel gives null, ModelSlsc stays null and the first write to
                        // slsc inside WriteModelSljk throws; the outer catch then puts the
                        // exception message into strMsg.
                        if (ModelSlsc != null)
                        {
                            // Only the owner, timestamp and gx* updater fields change here; the
                            // cj* creator fields and dwid keep their stored values.
                            ModelSlsc.yhid = currentOperator.yhid;
                            ModelSlsc.last_modified = DateTime.Now;

                            ModelSlsc.gxczy = currentOperator.mc;
                            ModelSlsc.gxczyxm = currentOperator.xm;
                            ModelSlsc.gxrq = DateTime.Now;
                        }

                    }
                    else
                    {
                        //新增视力筛查
                        tureOrFalse = true;

                        ModelSlsc = new ScreeningRecord();
                        // The new key comes from GetTableid for the operator's unit and is reused
                        // as dybid two lines below, so dybid points the record at itself in
                        // sj_et_slsc.
                        ModelSlsc.scid = JImportData.GetTableid(currentOperator.dwid);
                        ModelSlsc.yhid = currentOperator.yhid;
                        ModelSlsc.etid = requst["etid"];
                        ModelSlsc.sjmc = @"单独添加";
                        ModelSlsc.dyb = @"sj_et_slsc";
                        ModelSlsc.dybid = ModelSlsc.scid;
                        ModelSlsc.cjczy = currentOperator.mc;
                        ModelSlsc.cjczyxm = currentOperator.xm;
                        ModelSlsc.last_modified = DateTime.Now;
                        // zt 0 is the state readSlsc filters on, so a new record is readable at
                        // once; slscDelete later sets it to 1.
                        ModelSlsc.zt = 0;
                        ModelSlsc.dwid = currentOperator.dwid;
                        ModelSlsc.zz = "无";
                        ModelSlsc.cjrq = DateTime.Now;

                    }

                    //写入视力筛查数据
                    WriteModelSljk(ModelSlsc, etid);

                    //给视力筛查信息数据动态赋值
                    if (tureOrFalse)
                    {
                        // Data statements go into lst and audit statements into ListRz; they run
                        // in separate transactions, so a failing audit write cannot undo the saved
                        // data.
                        lst.Add(HearingScreeningService.AddSql(ModelSlsc));
                        ListRz.Add(bRzsj_et_slsc.GetSql(currentOperator.dwid, currentOperator.ryid, "add", "", "", ModelSlsc));

                    }
                    else
                    {
                        lst.Add(HearingScreeningService.UpdateSql(ModelSlsc));
                        ListRz.Add(bRzsj_et_slsc.GetSql(currentOperator.dwid, currentOperator.ryid, "edit", "", "", ModelSlsc));

                    }

                    // yzz is set by WriteModelSljk from the request; when it is on, the query
                    // below checks whether any row already names this scid in zz_fid, so saving
                    // the same record again does not add a second linked record.
                    if (ModelSlsc.yzz)
                    {
                        //判断是否存在转诊记录  ，生成转诊记录

                        object obj = DbHelper.GetSingle("select top 1 * from " + DbHelper._ET + ".dbo.sj_et_slsc  where  zz_fid='" + ModelSlsc.scid + "' ");
                        // A null result from GetSingle is taken to mean no linked row exists yet.
                        if (obj == null)
                        {
                            // ModelSlsc2 is the same object as ModelSlsc, not a copy, so the new
                            // scid and zz_fid below also show on ModelSlsc from here on.
                            ScreeningRecord  ModelSlsc2 = ModelSlsc;
                            string parentScid = ModelSlsc.scid;

                            //新增，复诊记录
                            ModelSlsc2.scid = JImportData.GetTableid(currentOperator.dwid);
                            // parentScid holds the original key, read before the scid change, so
                            // zz_fid links the new record back to the one just saved.
                            ModelSlsc2.zz_fid = parentScid;
                            // The linked record starts with zz_qxzz false; AcceptTransfer is the
                            // method that later sets it from the request.
                            ModelSlsc2.zz_qxzz = false;
                            ModelSlsc2.last_modified = DateTime.Now;

                            // This insert is added to lst after the main insert or update, so both
                            // run in the same transaction below.
                            lst.Add(HearingScreeningService.AddSql(ModelSlsc2));
                        }
                  
                    }

                    //保存
                    if (string.IsNullOrEmpty(strMsg))
                    {
                        // All statements in lst run in one transaction, for example the update of
                        // an edited record plus the insert of its linked record.
                        DbHelper.ExecuteSqlTran(lst);

                        strCode = StatusCode._200;
                        strMsg = "数据保存成功";

                        // The audit statements run on a separate task started after the main save,
                        // so the response does not wait for them; an error there is only logged
                        // through bRzexcption and never reaches strMsg.
                        Task task = new Task(() => {
                            try
                            {
                                if (ListRz.Count > 0)
                                {
                                    DbHelper.ExecuteSqlTran(ListRz);
                                }
                            }
                            catch (Exception e)
                            {
                                bRzexcption.WriteExcption("edit", e, currentOperator);
                            }
                        });
                        task.Start();
                    }
                    else
                    {
                        strCode = StatusCode._400;
                        strMsg = "数据保存失败！";
                    }
                }
            }
            catch (Exception err)
            {
                // strCode is not changed here, so the response keeps the code set before the
                // exception together with the cleaned exception text.
                strMsg = JString.ReplaceAll(err.Message.ToString());
            }
            // _json is not written in this method; the trailing comma is trimmed so any content
            // already in the buffer ends cleanly.
            return JString.CallBackCode(strCode, strMsg, "data", _json.ToString().TrimEnd(','));

        }
        /// <summary>
        /// description: 写视力筛查新增业务需要的字段
        /// </summary>
        private ScreeningRecord WriteModelSljk(ScreeningRecord slsc, string etid)
        {
            ChildRecord xse = new ChildRecord();
            // The child record supplies csrq for the age fields; a null result makes the xse.csrq
            // read below throw.
            xse = ChildInfoBusiness.GetModel(currentOperator.yhid, etid);
            // When scrq is empty, rq keeps its current value, the stored date on edit or the
            // default on a new record, and the ages below are computed from that.
            if (!String.IsNullOrEmpty(requst["scrq"])) slsc.rq = Convert.ToDateTime(JString.GMTToLocal(requst["scrq"]));
            // All three age fields come from the same csrq and rq pair; Convert.ToByte and
            // Convert.ToInt16 throw OverflowException if getYears or getMonths return a value
            // outside byte or short range.
            slsc.sznl = ChildBasicBusiness.SZNL(xse.csrq, slsc.rq);
            slsc.nl = Convert.ToByte(ChildBasicBusiness.getYears(xse.csrq, slsc.rq));
            slsc.yl = Convert.ToInt16(ChildBasicBusiness.getMonths(xse.csrq, slsc.rq));


            // pc_mc is stored as sent, and pc is derived from it below; sl_ff is copied without
            // checks.
            slsc.pc_mc = requst["pc_mc"];
            slsc.sl_ff = requst["sl_ff"];
            //取筛查计划、筛查项下的筛查批次
            if (!string.IsNullOrEmpty(slsc.pc_mc))
            {
                // Maps the stage text to the numeric pc that readSlsc filters on; for example
                // "3月龄" gives pc 3, "12月龄" gives 6, and two different labels each map to 1 and to
                // 2.
                switch (slsc.pc_mc )
                {
                    case "28-30天":
                        slsc.pc = 2;
                        break;
                    case @"满月健康管理":
                        slsc.pc = 2;
                        break;
                    case "3月龄":
                        slsc.pc = 3;
                        break;
                    case "6月龄":
                        slsc.pc = 4;
                        break;
                    case "8月龄":
                        slsc.pc = 5;
                        break;
                    case "12月龄":
                        slsc.pc = 6;
                        break;
                    case "18月龄":
                        slsc.pc = 7;
                        break;
                    case "24月龄":
                        slsc.pc = 8;
                        break;
                    case "30月龄":
                        slsc.pc = 9;
                        break;
                    case "3岁":
                        slsc.pc = 10;
                        break;
                    case "4岁":
                        slsc.pc = 11;
                        break;
                    case "5岁":
                        slsc.pc = 12;
                        break;
                    case "6岁":
                        slsc.pc = 13;
                        break;
                    case @"无":
                        slsc.pc = 0;
                        break;
                    case "出院后一周":
                        slsc.pc = 1;
                        break;
                    case "新生儿家庭访视":
                        slsc.pc = 1;
                        break;
                    // An unknown label leaves pc at its previous value, the stored one on edit,
                    // while pc_mc still takes the new text.
                    default:
                        break;
                }
            }
                      

            slsc.ztqk = requst["ztqk"];
            // A numeric scys is taken as a staff id and replaced by that person's xm; any other
            // value, including an empty one, is stored as text in jcys.
            if (!string.IsNullOrEmpty(requst["scys"]) && IsNumberic(requst["scys"]))
            {
                slsc.jcys = BusinessLogic.UnitPersonnelBll.GetModel(currentOperator.yhid, requst["scys"]).xm;
            }
            else
            {
                slsc.jcys = requst["scys"];
            }

            // Same rule as scys: a numeric scdw is looked up through bDmxtgldwdm and its mc
            // stored, otherwise the raw value goes into jcjg.
            if (!string.IsNullOrEmpty(requst["scdw"]) && IsNumberic(requst["scdw"]))
            {
                slsc.jcjg = bDmxtgldwdm.GetModel(currentOperator.yhid, requst["scdw"]).mc;
            }
            else
            {
                slsc.jcjg = requst["scdw"];
            }

            //左右眼视力
            
            if (!string.IsNullOrEmpty(requst["sl_z"]))
            {
                // Convert.ToDecimal throws on text that is not a number; when sl_z is empty, sl_z
                // and its jg and yc companions all keep their previous values.
                slsc.sl_z = Convert.ToDecimal(requst["sl_z"]);
                slsc.sl_z_jg = requst["sl_z_jg"];
                slsc.sl_z_yc = requst["sl_z_yc"];
            }

            if (!string.IsNullOrEmpty(requst["sl_y"]))
            {
                slsc.sl_y = Convert.ToDecimal(requst["sl_y"]);
                slsc.sl_y_jg = requst["sl_y_jg"];
                slsc.sl_y_yc = requst["sl_y_yc"];
            }

            // These paired fields are copied as sent, so a missing request key stores null, unlike
            // the qgsc text fields further down which turn null into an empty string.
            slsc.yanl = requst["yanl"];
            slsc.yanl_yc = requst["yanl_yc"];
            slsc.yanl_y = requst["yanl_y"];
            slsc.yanl_y_yc = requst["yanl_y_yc"];

            slsc.jm = requst["jm"];
            slsc.jm_yc = requst["jm_yc"];
            slsc.jm_y = requst["jm_y"];
            slsc.jm_y_yc = requst["jm_y_yc"];

            //眼球-左右，包括是否有异常
            slsc.yq_z = requst["yq_z"];
            slsc.yq_z_yc = requst["yq_z_yc"];
            slsc.yq_y = requst["yq_y"];
            slsc.yq_y_yc = requst["yq_y_yc"];

            //角膜-左右，包括是否有异常
            slsc.jiaom = requst["jiaom"];
            slsc.jiaom_yc = requst["jiaom_yc"];
            slsc.jiaom_y = requst["jiaom_y"];
            slsc.jiaom_y_yc = requst["jiaom_y_yc"];

            //瞳孔-左右，包括是否有异常
            slsc.tk = requst["tk"];
            slsc.tk_yc = requst["tk_yc"];
            slsc.tk_y = requst["tk_y"];
            slsc.tk_y_yc = requst["tk_y_yc"];

            slsc.gm_z = requst["gm_z"];
            slsc.gm_z_yc = requst["gm_z_yc"];
            slsc.gm_y = requst["gm_y"];
            slsc.gm_y_yc = requst["gm_y_yc"];

            slsc.ybgw_zc = requst["ybgw_zc"];
            slsc.ybgw_zc_yc = requst["ybgw_zc_yc"];

            slsc.ybgw_icu = requst["ybgw_icu"];
            slsc.ybgw_icu_yc = requst["ybgw_icu_yc"];

            slsc.ybgw_ybjzs = requst["ybgw_ybjzs"];
            slsc.ybgw_ybjzs_yc = requst["ybgw_ybjzs_yc"];

            slsc.ybgw_gngr = requst["ybgw_gngr"];
            slsc.ybgw_gngr_yc = requst["ybgw_gngr_yc"];

            slsc.ybgw_lmjx = requst["ybgw_lmjx"];
            slsc.ybgw_lmjx_yc = requst["ybgw_lmjx_yc"];

            slsc.ybgw_ybqk = requst["ybgw_ybqk"];
            slsc.ybgw_ybqk_yc = requst["ybgw_ybqk_yc"];

            slsc.gzfy = requst["gzfy"];
            slsc.gzfy_yc = requst["gzfy_yc"];

            slsc.gzfy_y = requst["gzfy_y"];
            slsc.gzfy_y_yc = requst["gzfy_y_yc"];

            // Each decimal is set only when its request value is non-empty, so an omitted value
            // keeps the current one; readSlsc shows DefaultValueForDecimal as an empty string.
            if (!string.IsNullOrEmpty(requst["qgsc_zs"])) slsc.qgsc_zs = Convert.ToDecimal(requst["qgsc_zs"]);
            if (!string.IsNullOrEmpty(requst["qgsc_zc"])) slsc.qgsc_zc = Convert.ToDecimal(requst["qgsc_zc"]);
            if (!string.IsNullOrEmpty(requst["qgsc_za"])) slsc.qgsc_za = Convert.ToDecimal(requst["qgsc_za"]);
            if (!string.IsNullOrEmpty(requst["qgsc_se_z"])) slsc.qgsc_se_z = Convert.ToDecimal(requst["qgsc_se_z"]);

            // A missing key becomes "" here instead of null; an empty string sent by the client is
            // stored unchanged.
            slsc.qgsc_z = requst["qgsc_z"] == null ? "" : Convert.ToString(requst["qgsc_z"]);
            slsc.qgsc_z_yc = requst["qgsc_z_yc"] == null ? "" : Convert.ToString(requst["qgsc_z_yc"]);

            if (!string.IsNullOrEmpty(requst["qgsc_ys"])) slsc.qgsc_ys = Convert.ToDecimal(requst["qgsc_ys"]);
            if (!string.IsNullOrEmpty(requst["qgsc_yc"])) slsc.qgsc_yc = Convert.ToDecimal(requst["qgsc_yc"]);
            if (!string.IsNullOrEmpty(requst["qgsc_ya"])) slsc.qgsc_ya = Convert.ToDecimal(requst["qgsc_ya"]);
            if (!string.IsNullOrEmpty(requst["qgsc_se_y"])) slsc.qgsc_se_y = Convert.ToDecimal(requst["qgsc_se_y"]);

            slsc.qgsc_y = requst["qgsc_y"] == null ? "" : Convert.ToString(requst["qgsc_y"]);
            slsc.qgsc_y_yc = requst["qgsc_y_yc"] == null ? "" : Convert.ToString(requst["qgsc_y_yc"]);

            slsc.qgsc_jl = requst["qgsc_jl"] == null ? "" : Convert.ToString(requst["qgsc_jl"]);
            slsc.qgsc_zd = requst["qgsc_zd"] == null ? "" : Convert.ToString(requst["qgsc_zd"]);


            slsc.yszd = requst["yszd"];

            slsc.smfs = requst["smfs"];
            slsc.smfs_yc = requst["smfs_yc"];

            slsc.hqsy = requst["hqsy"];
            slsc.hqsy_yc = requst["hqsy_yc"];


            slsc.swxw = requst["swxw"];
            slsc.swxw_yc = requst["swxw_yc"];


            //红光-左右，包括是否有异常
            slsc.hgfs_z = requst["hgfs_z"];
            slsc.hgfs_z_yc = requst["hgfs_z_yc"];
            slsc.hgfs_y = requst["hgfs_y"];
            slsc.hgfs_y_yc = requst["hgfs_y_yc"];

            slsc.ywjc = requst["ywjc"];
            slsc.ywjc_yc = requst["ywjc_yc"];

            slsc.dyzz_z = requst["dyzz_z"];
            slsc.dyzz_z_yc = requst["dyzz_z_yc"];
            slsc.dyzz_y = requst["dyzz_y"];
            slsc.dyzz_y_yc = requst["dyzz_y_yc"];

            slsc.lccl = requst["lccl"];
            slsc.lccl_mx = requst["lccl_mx"];

            slsc.xxcjfs = requst["xxcjfs"];
            //是否转诊
            if (!string.IsNullOrEmpty(requst["yzz"])) slsc.yzz = true; else slsc.yzz = false;

            //存放转诊信息
            if (slsc.yzz)
            {
                // The zz_* fields are written only when yzz is on; with yzz off they keep their
                // current values on edit.
                slsc.zz_zcys = requst["zz_zcys"];
                // A missing zz_zcsj keeps the current date; a present one passes through
                // GMTToLocal first, and text that is not a date makes Convert.ToDateTime throw.
                slsc.zz_zcsj = requst["zz_zcsj"] == null ? slsc.zz_zcsj : Convert.ToDateTime( JString.GMTToLocal(requst["zz_zcsj"]));
                slsc.zz_zrjgid= requst["zz_zrjgid"];
                  // zz_zrjgmc is filled only when the unit lookup finds a record; otherwise it
                  // keeps its current value while zz_zrjgid still takes the new id.
                  if (  bDmxtgldwdm.GetModel(currentOperator.yhid,requst["zz_zrjgid"])!=null)   slsc.zz_zrjgmc = bDmxtgldwdm.GetModel(currentOperator.yhid,requst["zz_zrjgid"]).mc;
                slsc.zz_yy = requst["zz_yy"];
            }

            slsc.jkzd = requst["jkzd"];


            // The same object passed in is changed and returned; slscSave ignores the return value
            // and relies on those changes.
            return slsc;
        }


        /// <summary>
        /// description: 读取     视力筛查信息
        /// </summary>
        public string readSlsc()
        {
            // jo collects the response body; it stays empty of record data when no matching record
            // is found.
            JObject jo = new JObject();
            try
            {
                string etid = requst["etid"];
                string pc_mc = requst["pc_mc"];
                string scid = requst["scid"];
                string pc = requst["pc"];
                ScreeningRecord modelSlsc = new ScreeningRecord();
                ChildRecord modelEtXse = new ChildRecord();
                modelSlsc = HearingScreeningService.GetModel(currentOperator.yhid, scid);
                modelEtXse = ChildInfoBusiness.GetModel(currentOperator.yhid, etid);
                // The filter takes etid and pc from the request with single quotes doubled, keeps
                // only zt 0 rows, and sorts by rq ascending so modelList[0] is the earliest
                // screening for that stage.
                List<ScreeningRecord> modelList = HearingScreeningService.GetModelFilter(currentOperator.yhid, " and etid='" + (etid ?? "").Replace("'", "''") + "'  and zt=0 and pc='" + (pc ?? "").Replace("'", "''") + "' order by rq asc ");
                if (modelList.Count > 0)
                {
                    //视力筛查信息写入json
                    jo = JObject.Parse(JsonHelper.SerializeObject(modelList[0]));
                    // JObject.Add throws when a key already exists, so each overridden property is
                    // removed before it is added again; here the client-facing scrq is given the
                    // value of rq.
                    jo.Remove("scrq");
                    jo.Add("scrq", modelList[0].rq);

                    #region 全身检查
                    
                    // Each decimal still equal to DefaultValueForDecimal is replaced by an empty
                    // string so the client sees a blank field instead of the default; for example
                    // qgsc_zs left unset on save comes back as "".
                    jo.Remove("qgsc_zs");
                    if (modelList[0].qgsc_zs == DefaultValue.DefaultValueForDecimal)
                    {
                        jo.Add("qgsc_zs", "");
                    }
                    else
                    {
                        jo.Add("qgsc_zs", modelList[0].qgsc_zs);
                    }

                    jo.Remove("qgsc_zc");
                    if (modelList[0].qgsc_zc == DefaultValue.DefaultValueForDecimal)
                    {
                        jo.Add("qgsc_zc", "");
                    }
                    else
                    {
                        jo.Add("qgsc_zc", modelList[0].qgsc_zc);
                    }

                    jo.Remove("qgsc_za");
                    if (modelList[0].qgsc_za == DefaultValue.DefaultValueForDecimal)
                    {
                        jo.Add("qgsc_za", "");
                    }
                    else
                    {
                        jo.Add("qgsc_za", modelList[0].qgsc_za);
                    }

                    jo.Remove("qgsc_se_z");
                    if (modelList[0].qgsc_se_z == DefaultValue.DefaultValueForDecimal)
                    {
                        jo.Add("qgsc_se_z", "");
                    }
                    else
                    {
                        jo.Add("qgsc_se_z", modelList[0].qgsc_se_z);
                    }


                    jo.Remove("qgsc_ys");
                    if (modelList[0].qgsc_ys == DefaultValue.DefaultValueForDecimal)
                    {
                        jo.Add("qgsc_ys", "");
                    }
                    else
                    {
                        jo.Add("qgsc_ys", modelList[0].qgsc_ys);
                    }

                    jo.Remove("qgsc_yc");
                    if (modelList[0].qgsc_yc == DefaultValue.DefaultValueForDecimal)
                    {
                        jo.Add("qgsc_yc", "");
                    }
                    else
                    {
                        jo.Add("qgsc_yc", modelList[0].qgsc_yc);
                    }

                    jo.Remove("qgsc_ya");
                    if (modelList[0].qgsc_ya == DefaultValue.DefaultValueForDecimal)
                    {
                        jo.Add("qgsc_ya", "");
                    }
                    else
                    {
                        jo.Add("qgsc_ya", modelList[0].qgsc_ya);
                    }

                    jo.Remove("qgsc_se_y");
                    if (modelList[0].qgsc_se_y == DefaultValue.DefaultValueForDecimal)
                    {
                        jo.Add("qgsc_se_y", "");
                    }
                    else
                    {
                        jo.Add("qgsc_se_y", modelList[0].qgsc_se_y);
                    }
                    #endregion

                    jo.Remove("zz_zcsj");
                    // A zz_zcsj equal to DefaultValueForNullDate is sent as "", in the same way as
                    // the decimals above.
                    if (modelList[0].zz_zcsj == DefaultValue.DefaultValueForNullDate)
                    {
                        jo.Add("zz_zcsj", "");
                    }
                    else
                    {
                        jo.Add("zz_zcsj", modelList[0].zz_zcsj);
                    }
                }
                else
                {
                    // With no matching record, jo holds only this message key, and the child
                    // fields below are still added when the child is found.
                    jo.Add("slscLsit", "无该阶段视力筛查数据");
                }

                // Child details are added after the screening fields; etid is removed first so the
                // child's own etid replaces any value copied from the screening record.
                if (modelEtXse != null)
                {
                    //新生儿数据
                    jo.Remove("etid");
                    jo.Add("etid", modelEtXse.etid);
                    jo.Add("xm", modelEtXse.xm);
                    jo.Add("xb", modelEtXse.xb);
                    jo.Add("mz", modelEtXse.mz);
                    jo.Add("csrq", modelEtXse.csrq);
                    jo.Add("jkda_bh", modelEtXse.jkda_bh);
                    jo.Add("sfz_hm", modelEtXse.sfz_hm);
                    jo.Add("cszm_bh", modelEtXse.cszm_bh);
                    jo.Add("jtzz_dqfhmc", modelEtXse.jtzz_dqfhmc);
                    jo.Add("jtzz_mx", modelEtXse.jtzz_mx);
                    jo.Add("fq_xm", modelEtXse.fq_xm);
                    jo.Add("lxdh_fq", modelEtXse.lxdh_fq);
                    jo.Add("mq_xm", modelEtXse.mq_xm);
                    jo.Add("lxdh_mq", modelEtXse.lxdh_mq);
                }


                // jo is appended to _json only when strMsg is still empty; an exception skips this
                // and leaves the data part unfilled.
                if (string.IsNullOrEmpty(this.strMsg))
                {
                    strCode = StatusCode._200;
                    strMsg = "数据读取成功";
                    _json.Append(JsonHelper.SerializeObject(jo));
                }
            }
            catch (Exception err)
            {
                strMsg = JString.ReplaceAll(err.Message.ToString());
            }
            return JString.CallBackCode(strCode, strMsg, "data", _json.ToString().TrimEnd(','));
        }

        /// <summary>
        /// description:    删除视力筛查
        /// </summary>
        public string slscDelete()
        {

            ArrayList lst = new ArrayList();
            ArrayList ListRz = new ArrayList();

            // A missing scid becomes an empty string, which goes to GetModel and normally leads to
            // the not-found message below.
            string scid = requst["scid"] == null ? "" : requst["scid"].ToString();
            ScreeningRecord modelsl_et_slsc = new ScreeningRecord();
            modelsl_et_slsc = HearingScreeningService.GetModel(currentOperator.yhid, scid);

            // The record is looked up before the permission check, so a missing record reports not
            // found without calling AppCheckOperator.
            if (modelsl_et_slsc != null)
            {
                if (bLoginCzy.AppCheckOperator(currentOperator, @"sj_et_slsc", @"delete", ref strCode, ref strMsg))
                {
                    // Only records whose dwid matches the operator's unit can be deleted; any
                    // other sets strMsg, and the empty-strMsg check below then skips the write.
                    if (modelsl_et_slsc.dwid != currentOperator.dwid)
                    {
                        strMsg = "非本单位数据不能删除";
                    }
                    else
                    {
                        // Deletion is soft: the row stays, zt becomes 1 and the deleter and time
                        // are recorded, and readSlsc's zt=0 filter no longer returns it.
                        modelsl_et_slsc.zt = 1;
                        modelsl_et_slsc.scczy = currentOperator.mc;
                        modelsl_et_slsc.scczyid = currentOperator.ryid;
                        modelsl_et_slsc.scczyxm = currentOperator.xm;
                        modelsl_et_slsc.scrq = DateTime.Now;
                        modelsl_et_slsc.last_modified = DateTime.Now;
                        lst.Add(HearingScreeningService.UpdateSql(modelsl_et_slsc));
                    }
                    if (string.IsNullOrEmpty(strMsg))
                    {
                        // The update is the only statement in lst; ListRz is not filled in this
                        // method, so the task below runs nothing unless statements are added to
                        // it.
                        DbHelper.ExecuteSqlTran(lst);
                        strCode = StatusCode._200;
                        strMsg = "数据删除成功";
    
                        Task task = new Task(() => {
                            try
                            {
                                if (ListRz.Count > 0)
                                {
                                    DbHelper.ExecuteSqlTran(ListRz);
                                }
                            }
                            catch (Exception e)
                            {
                                bRzexcption.WriteExcption("delete", e, currentOperator);
                            }
                        });
                        task.Start();
                    }
                }
            }
            else
            {
                strMsg = "没有找到对应视力筛查数据";
            }



            return JString.CallBackCode(strCode, strMsg, "data", _json.ToString().TrimEnd(','));
        }




        /// <summary>
        /// description: 视力筛查方式接诊操作操作
        /// </summary>
        public string AcceptTransfer()
        {
            // Two paths: a record found by jzid is updated in place, otherwise the record found by
            // scid is copied into a new row linked through zz_fid.
            ArrayList lst = new ArrayList();
            ArrayList ListRz = new ArrayList();

            string jzid = requst["jzid"] == null ? "" : requst["jzid"].ToString();
            string scid = requst["scid"] == null ? "" : requst["scid"].ToString();
            ScreeningRecord modelsj_et_slsc = new ScreeningRecord();
            // jzid is tried first as a record key; only when it finds nothing is scid used in the
            // else branch.
            modelsj_et_slsc = HearingScreeningService.GetModel(currentOperator.yhid, jzid);

            if (modelsj_et_slsc != null)
            {
                if (bLoginCzy.AppCheckOperator(currentOperator, @"sj_et_slsc", @"edit", ref strCode, ref strMsg))
                {
                    // Only the unit named in zz_zrjgid may accept, so an operator from any other
                    // dwid gets this message and nothing is written.
                    if (modelsj_et_slsc.zz_zrjgid != currentOperator.dwid)
                    {
                        strMsg = "非转入机构不能操作数据";
                    }
                    else
                    {
                        // zz_qxzz is true whenever the zz_qxzz key is present at all, even with an
                        // empty value, and false only when it is missing.
                        modelsj_et_slsc.zz_qxzz = requst["zz_qxzz"] == null ? false : true;
                        modelsj_et_slsc.zz_qxsj = DateTime.Now;
                        modelsj_et_slsc.zz_qxczy = currentOperator.xm ;

                        modelsj_et_slsc.zz_jg = requst["zz_jg"] == null ? "" : requst["zz_jg"].ToString();
                        modelsj_et_slsc.zz_ks = requst["zz_ks"] == null ? "" : requst["zz_ks"].ToString();

                        modelsj_et_slsc.last_modified = DateTime.Now;
                        lst.Add(HearingScreeningService.UpdateSql(modelsj_et_slsc));
                    }
                    if (string.IsNullOrEmpty(strMsg))
                    {
                        DbHelper.ExecuteSqlTran(lst);
                        strCode = StatusCode._200;
                        strMsg = "数据接诊完毕";
        
                        Task task = new Task(() => {
                            try
                            {
                                if (ListRz.Count > 0)
                                {
                                    DbHelper.ExecuteSqlTran(ListRz);
                                }
                            }
                            catch (Exception e)
                            {
                                bRzexcption.WriteExcption("edit", e, currentOperator);
                            }
                        });
                        task.Start();
                    }
                }
                else
                {
                    strMsg = "没有找到对应视力筛查数据";
                }
            }
            else
            {
                // Here the record is fetched by scid, and AppCheckOperator runs only when it is
                // found, because of the && short-circuit; either failure gives the not-found
                // message.
                modelsj_et_slsc=HearingScreeningService.GetModel(currentOperator.yhid,scid);
                if (modelsj_et_slsc != null && bLoginCzy.AppCheckOperator(currentOperator, @"sj_et_slsc", @"edit", ref strCode, ref strMsg))
                {
                    if (modelsj_et_slsc.zz_zrjgid != currentOperator.dwid)
                    {
                        strMsg = "非转入机构不能操作数据";
                    }
                    else
                    {
                        // The old key moves into zz_fid before a new scid is generated, so the
                        // inserted row points back to the record it was copied from while that
                        // record stays unchanged.
                        modelsj_et_slsc.zz_fid = modelsj_et_slsc.scid;
                        modelsj_et_slsc.scid = JImportData.GetTableid(currentOperator.dwid);
                        modelsj_et_slsc.zz_qxzz = requst["zz_qxzz"] == null ? false : true;
                        modelsj_et_slsc.zz_qxsj = DateTime.Now;
                        modelsj_et_slsc.zz_qxczy = currentOperator.xm ;
                        modelsj_et_slsc.zz_jg = requst["zz_jg"] == null ? "" : requst["zz_jg"].ToString();
                        modelsj_et_slsc.zz_ks = requst["zz_ks"] == null ? "" : requst["zz_ks"].ToString();
                        modelsj_et_slsc.last_modified = DateTime.Now;
                        // AddSql is used instead of UpdateSql because the changed key makes this a
                        // new row; the source row is not touched in this transaction.
                        lst.Add(HearingScreeningService.AddSql(modelsj_et_slsc));
                    }
                    if (string.IsNullOrEmpty(strMsg))
                    {
                        DbHelper.ExecuteSqlTran(lst);
                        strCode = StatusCode._200;
                        strMsg = "数据接诊完毕";
            
                        Task task = new Task(() => {
                            try
                            {
                                if (ListRz.Count > 0)
                                {
                                    DbHelper.ExecuteSqlTran(ListRz);
                                }
                            }
                            catch (Exception e)
                            {
                                bRzexcption.WriteExcption("edit", e, currentOperator);
                            }
                        });
                        task.Start();
                    }
                }
                else
                {
                    strMsg = "没有找到对应视力筛查数据";
                }


            }
            

        
            return JString.CallBackCode(strCode, strMsg, "data", _json.ToString().TrimEnd(','));
        }

    }
}
