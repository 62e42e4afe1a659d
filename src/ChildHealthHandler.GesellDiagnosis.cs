/*
 * Handles requests for records kept in sj_etzqfz_zlcy_etznfz (type YearlyRecord) and in
 * sj_etzqfz_gesell together with its sj_etzqfz_gesell_sd and sj_etzqfz_gesell_mx rows. Each public
 * method first asks bLoginCzy.AppCheckOperator whether the operator may browse, add or delete. It
 * then reads its inputs from requst and reports through the shared strCode, strMsg and _json
 * fields, which JString.CallBackCode turns into the response text. The two WriteModel methods copy
 * form fields onto a record and fill missing age fields from the child's birth date. gesellSave
 * calls gesellWriteModel and then runs all collected SQL through one transaction call. Deletes
 * only mark a record with zt set to 1, and both delete and save refuse records whose dwid differs
 * from the operator's unit.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Text;
using System.Threading.Tasks;
using System.Web;
using DataModels;
using JDBGeneral;
using JGeneral;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace AppEtbj
{
    public partial class ChildHealthHandler
    {
        /// <summary>
        /// Copies the form fields from requst onto model and returns the same object. Numeric
        /// fields are converted only when the field is non-empty, so a number that is not sent
        /// keeps the model's current value. xse supplies the birth date for the computed age
        /// fields. Convert throws on text that is not a number, and that exception reaches the
        /// caller.
        /// </summary>
        public YearlyRecord znfzlbWriteModel(YearlyRecord model, ChildRecord xse)
        {
            // rq is set first because the age fields below are computed from model.rq. When rq is
            // not sent, the record's existing date is used for them.
            if (!string.IsNullOrEmpty(requst["rq"])) model.rq = JString.GMTToLocal(requst["rq"]);

            // Missing age parts are derived from birth date to rq: years go into nl, months into
            // yl and yl2, and the age text into sznl. Convert.ToByte throws for values above 255.
            if (!string.IsNullOrEmpty(requst["nl"])) model.nl = Convert.ToByte(requst["nl"]); else model.nl = Convert.ToByte(BusinessLogic.ChildBasicBusiness.getYears(xse.csrq, model.rq));
            if (!string.IsNullOrEmpty(requst["yl"])) model.yl = Convert.ToByte(requst["yl"]); else model.yl = Convert.ToByte(BusinessLogic.ChildBasicBusiness.getMonths(xse.csrq, model.rq));
            if (!string.IsNullOrEmpty(requst["yl2"])) model.yl2 = Convert.ToByte(requst["yl2"]); else model.yl2 = Convert.ToInt16(BusinessLogic.ChildBasicBusiness.getMonths(xse.csrq, model.rq));
            if (!string.IsNullOrEmpty(requst["sznl"])) model.sznl = requst["sznl"]; else model.sznl = BusinessLogic.ChildBasicBusiness.SZNL(xse.csrq, model.rq);

            if (!string.IsNullOrEmpty(requst["jztl_yl2"])) model.jztl_yl2 = Convert.ToDecimal(requst["jztl_yl2"]);
            // Text fields such as this one are assigned without a check, so they replace the
            // stored value with whatever the request returns, including an empty or missing value.
            model.jztl_sznl = requst["jztl_sznl"];
            if (!string.IsNullOrEmpty(requst["sg"])) model.sg = Convert.ToDecimal(requst["sg"]);
            if (!string.IsNullOrEmpty(requst["tz"])) model.tz = Convert.ToDecimal(requst["tz"]);

            model.csr = requst["csr"];
            if (!string.IsNullOrEmpty(requst["zcyl"])) model.zcyl = Convert.ToByte(requst["zcyl"]);

            // A numeric pcys is taken as a personnel id and replaced by that person's name from
            // UnitPersonnelBll. Any other text is stored as the name itself.
            if (!string.IsNullOrEmpty(requst["pcys"]) && IsNumberic(requst["pcys"]))
            {
                model.pcys = BusinessLogic.UnitPersonnelBll.GetModel(currentOperator.yhid, requst["pcys"]).xm;
            }
            else
            {
                model.pcys = requst["pcys"];
            }
            // A numeric pcdw stores both the unit id and the unit name looked up in bDmxtgldwdm.
            // Free text only sets pcdw and leaves pcdwid as it was.
            if (!string.IsNullOrEmpty(requst["pcdw"]) && IsNumberic(requst["pcdw"]))
            {
                model.pcdwid = requst["pcdw"];
                model.pcdw = BusinessLogic.bDmxtgldwdm.GetModel(currentOperator.yhid, requst["pcdw"]).mc;
            }
            else
            {
                model.pcdw = requst["pcdw"];
            }
            // Any non-empty dtwb value sets the flag, and an empty one leaves it as it is, so this
            // form cannot clear the flag once it is set. pgwb below works the same way.
            if (!string.IsNullOrEmpty(requst["dtwb"])) model.dtwb = true;

            // The five area scores are bytes, so each must be a whole number from 0 to 255.
            if (!string.IsNullOrEmpty(requst["dyd"])) model.dyd = Convert.ToByte(requst["dyd"]);
            if (!string.IsNullOrEmpty(requst["jxdz"])) model.jxdz = Convert.ToByte(requst["jxdz"]);
            if (!string.IsNullOrEmpty(requst["synl"])) model.synl = Convert.ToByte(requst["synl"]);
            if (!string.IsNullOrEmpty(requst["yy"])) model.yy = Convert.ToByte(requst["yy"]);
            if (!string.IsNullOrEmpty(requst["shxw"])) model.shxw = Convert.ToByte(requst["shxw"]);

            if (!string.IsNullOrEmpty(requst["zl"])) model.zl = Convert.ToDecimal(requst["zl"]);
            if (!string.IsNullOrEmpty(requst["zs"])) model.zs = Convert.ToInt16(requst["zs"]);
            model.pgjg = requst["pgjg"];
            if (!string.IsNullOrEmpty(requst["pgwb"])) model.pgwb = true;
            model.pgsm = requst["pgsm"];
            model.ysyj = requst["ysyj"];
            model.bz = requst["bz"];
            if (!string.IsNullOrEmpty(requst["yyrq"])) model.yyrq = JString.GMTToLocal(requst["yyrq"]);
            // yyys follows the same id-or-name rule as pcys.
            if (!string.IsNullOrEmpty(requst["yyys"]) && IsNumberic(requst["yyys"]))
            {
                model.yyys = BusinessLogic.UnitPersonnelBll.GetModel(currentOperator.yhid, requst["yyys"]).xm;
            }
            else
            {
                model.yyys = requst["yyys"];
            }
            model.bjzd = requst["bjzd"];
            model.bz = requst["bz"];
            model.dt_dyd = requst["dt_dyd"];
            model.dt_jxdz = requst["dt_jxdz"];
            model.dt_synl = requst["dt_synl"];
            model.dt_yy = requst["dt_yy"];
            model.dt_shxw = requst["dt_shxw"];

            return model;
        }

        /// <summary>
        /// Marks one record as deleted by setting zt to 1 and writing it back with UpdateSql,
        /// rather than removing the row. It needs a pcid, an existing record and a matching dwid.
        /// Each failed check leaves its own message in strMsg, and the response always carries an
        /// empty data array.
        /// </summary>
        public string znfzLbDelete()
        {
            try
            {
                // strCode and strMsg are passed by ref, so the check can set the response for an
                // operator who is denied; the body is then skipped.
                if (BusinessLogic.bLoginCzy.AppCheckOperator(currentOperator, "sj_etzqfz_zlcy_etznfz", "delete", ref strCode, ref strMsg))
                {
                    strMsg = string.Empty;
                    string pcid = requst["pcid"];
                    if (!string.IsNullOrEmpty(pcid))
                    {
                        YearlyRecord model = BusinessLogic.bSjetzqfzzlcyetznfz.GetModel(currentOperator.yhid, pcid);
                        if (model != null)
                        {
                            if (model.dwid == currentOperator.dwid)
                            {
                                ArrayList listSQL = new ArrayList();

                                model.zt = 1;
                                listSQL.Add(BusinessLogic.bSjetzqfzzlcyetznfz.UpdateSql(model));

                                // ExecuteSqlTranVal runs first with the same list and may write
                                // into strMsg. Only when it returns true is the list executed with
                                // ExecuteSqlTran and success reported. When it returns false,
                                // strCode keeps its prior value.
                                if (DbHelper.ExecuteSqlTranVal(listSQL, ref strMsg))
                                {
                                    DbHelper.ExecuteSqlTran(listSQL);
                                    strCode = StatusCode._200;
                                    strMsg = "数据删除成功";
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
                    else
                    {
                        strMsg = "数据删除失败，参数错误";
                    }
                }
            }
            catch (Exception ex)
            {
                strMsg = JString.ReplaceAll(ex.Message);
            }

            return JString.CallBackCode(strCode, strMsg, "data", "[]");
        }

        /// <summary>
        /// Returns one page of records joined to the child and to its jbzl row with zt = 0, newest
        /// rq first. Filters come from optional request fields and are appended as " and ..."
        /// clauses to strWhere. JImportData.JGetDataSet applies them together with the row range.
        /// </summary>
        public string GetZnfzGrid()
        {
            try
            {
                if (BusinessLogic.bLoginCzy.AppCheckOperator(currentOperator, "sj_etzqfz_zlcy_etznfz", "browse", ref strCode, ref strMsg))
                {
                    strMsg = string.Empty;
                    string tblName = string.Empty;
                    string fldName = string.Empty;
                    StringBuilder strWhere = new StringBuilder();

                    if (!string.IsNullOrEmpty(requst["page"]))
                    {
                        // page is 1-based. With a page size of 20, page 3 gives rows 41 to 60. A
                        // page of 0 or less leaves rowStart and rowEnd at their current values.
                        _pageCurrent = Convert.ToInt32(requst["page"]);
                    }
                    if (_pageCurrent > 0)
                    {
                        rowStart = (_pageCurrent - 1) * _pageSize + 1;
                        rowEnd = (_pageCurrent) * _pageSize;
                    }

                    DataSet ds = new DataSet();

                    // Date ranges arrive as "start,end", and either side may be empty, so ",end"
                    // sets only the upper bound. The upper bound is compared with "<" against end
                    // plus one day, which keeps every time on the end day inside the range.
                    if (!string.IsNullOrEmpty(requst["csrq"]))
                    {
                        string csrq1 = requst["csrq"].Split(',').Length > 0 ? requst["csrq"].Split(',')[0] : "";
                        string csrq2 = requst["csrq"].Split(',').Length > 1 ? requst["csrq"].Split(',')[1] : "";
                        if (!string.IsNullOrEmpty(csrq1))
                        {
                            // Literals here are wrapped in doubled quotes, and a quote in user
                            // text becomes four. The whole filter string is handed to JGetDataSet,
                            // so this quoting has to match how that call embeds the text.
                            strWhere.Append(" and xse.csrq>=''" + JString.GMTToLocal(csrq1).ToString("yyyy-MM-dd") + "''");
                        }
                        if (!string.IsNullOrEmpty(csrq2))
                        {
                            strWhere.Append(" and xse.csrq<''" + JString.GMTToLocal(csrq2).AddDays(1).ToString("yyyy-MM-dd") + "''");
                        }
                    }
                    if (!string.IsNullOrEmpty(requst["rq"]))
                    {
                        string pcrq1 = requst["rq"].Split(',').Length > 0 ? requst["rq"].Split(',')[0] : "";
                        string pcrq2 = requst["rq"].Split(',').Length > 1 ? requst["rq"].Split(',')[1] : "";
                        if (!string.IsNullOrEmpty(pcrq1))
                        {
                            strWhere.Append(" and etznfz.rq>=''" + JString.GMTToLocal(pcrq1).ToString("yyyy-MM-dd") + "''");
                        }
                        if (!string.IsNullOrEmpty(pcrq2))
                        {
                            strWhere.Append(" and etznfz.rq<''" + JString.GMTToLocal(pcrq2).AddDays(1).ToString("yyyy-MM-dd") + "''");
                        }
                    }
                    if (!string.IsNullOrEmpty(requst["xm"]))
                    {
                        strWhere.Append(" and xse.xm=''" + requst["xm"].Replace("'", "''''") + "''");
                    }
                    if (!string.IsNullOrEmpty(requst["xb"]))
                    {
                        strWhere.Append(" and xse.xb=''" + requst["xb"].Replace("'", "''''") + "''");
                    }
                    if (!string.IsNullOrEmpty(requst["mq_xm"]))
                    {
                        strWhere.Append(" and xse.mq_xm=''" + requst["mq_xm"].Replace("'", "''''") + "''");
                    }
                    if (!string.IsNullOrEmpty(requst["pgjg"]))
                    {
                        strWhere.Append(" and etznfz.pgjg=''" + requst["pgjg"].Replace("'", "''''") + "'' ");
                    }
                    // Only the exact values 是 and 否 filter on pgwb. Any other text adds no
                    // condition.
                    if (!string.IsNullOrEmpty(requst["pgwb"]))
                    {
                        if (requst["pgwb"] == "是") strWhere.Append(" and etznfz.pgwb=1 ");
                        else if (requst["pgwb"] == "否") strWhere.Append(" and etznfz.pgwb=0 ");
                    }
                    if (!string.IsNullOrEmpty(requst["etid"]))
                    {
                        strWhere.Append(" and xse.etid=''" + requst["etid"].Replace("'", "''''") + "'' ");
                    }

                    // The inner join on jbzl with zt = 0 drops records of children without such a
                    // row. A child with several such rows appears once per row.
                    tblName = DbHelper._ET +
                     ".dbo.sj_etzqfz_zlcy_etznfz etznfz inner join " + DbHelper._ET + ".dbo.sj_et_xse xse on etznfz.etid=xse.etid " +
                     " inner join " + DbHelper._ET + ".dbo.sj_etbj_jbzl jbzl on jbzl.etid=xse.etid and jbzl.zt=0 ";
                    fldName = "xse.xm,xse.xb,xse.mq_xm,xse.fq_xm,jbzl.zc,etznfz.* ";
                    // etznfz.pcid is the key column passed for paging, and rows are sorted on rq
                    // descending.
                    ds = JImportData.JGetDataSet("etznfz.pcid", tblName, fldName, rowStart, rowEnd, "rq", "desc", strWhere.ToString());
                    ds.Dispose();

                    _json.Append(JString.DataTableToDataGrid(ds.Tables[0], 0, ds.Tables[0].Rows.Count));

                    strCode = StatusCode._200;
                    strMsg = "数据获取成功";
                }
            }
            catch (Exception ex)
            {
                strMsg = JString.ReplaceAll(ex.Message);
            }

            // Any trailing comma in _json is trimmed before the data goes into the response.
            return JString.CallBackCode(strCode, strMsg, "data", _json.ToString().TrimEnd(','));
        }
        
        /// <summary>
        /// Builds one JSON object for the edit form from the stored record, then adds the child's
        /// details from ChildInfoBusiness. zc and kh are added only when ChildBasicBusiness also
        /// returns data. Either record may be missing, and the object then holds only what was
        /// found. An unknown pcid together with an unknown etid returns an empty object.
        /// </summary>
        public string ReadZnfz()
        {
            JObject jo = new JObject();
            try
            {
                if (!BusinessLogic.bLoginCzy.AppCheckOperator(currentOperator, "sj_etzqfz_zlcy_etznfz", "browse", ref strCode, ref strMsg))
                {
                    return JString.CallBackCode(strCode, strMsg, "data", _json.ToString().TrimEnd(','));
                }
                string etid = requst["etid"];
                string pcid = requst["pcid"];
                YearlyRecord model = new YearlyRecord();
                ChildRecord xse = new ChildRecord();
                ChildBasicInfo dtzq = BusinessLogic.ChildBasicBusiness.GetModel(currentOperator.yhid, etid);
                model = BusinessLogic.bSjetzqfzzlcyetznfz.GetModel(currentOperator.yhid, pcid);
                if (model != null)
                {
                    // The record is serialized and parsed back so that its properties become
                    // JObject keys that can be merged.
                    jo.Merge(JObject.Parse(JsonHelper.SerializeObject(model)));
                }
                xse = BusinessLogic.ChildInfoBusiness.GetModel(currentOperator.yhid, etid);
                if (xse != null)
                {
                    // JObject.Add throws when a key already exists. etid and sznl, which the
                    // merged record may already hold, are therefore removed before the child's
                    // values are added.
                    jo.Remove("etid");
                    jo.Remove("sznl");
                    jo.Add("etid", xse.etid);
                    jo.Add("xm", xse.xm);
                    jo.Add("xb", xse.xb);
                    jo.Add("mz", xse.mz);
                    jo.Add("csrq", xse.csrq);
                    jo.Add("jkda_bh", xse.jkda_bh);
                    jo.Add("sfz_hm", xse.sfz_hm);
                    jo.Add("cszm_bh", xse.cszm_bh);
                    jo.Add("jtzz_dqfhmc", xse.jtzz_dqfhmc);
                    jo.Add("jtzz_mx", xse.jtzz_mx);
                    jo.Add("fq_xm", xse.fq_xm);
                    jo.Add("lxdh_fq", xse.lxdh_fq);
                    jo.Add("mq_xm", xse.mq_xm);
                    jo.Add("lxdh_mq", xse.lxdh_mq);
                    // sznl is recomputed against the current time, not the record's rq, so it
                    // shows the child's present age.
                    jo.Add("sznl", BusinessLogic.ChildBasicBusiness.SZNL(xse.csrq, DateTime.Now));
                    if (dtzq != null)
                    {
                        // zc comes from the child record but is added only when the
                        // ChildBasicBusiness lookup found data, together with kh from that data.
                        jo.Add("zc", xse.csqk_zc ? "是" : "否");
                        jo.Add("kh", dtzq.kh);
                    }
                }
                // Success is reported only if no step has put text into strMsg.
                if (string.IsNullOrEmpty(strMsg))
                {
                    strCode = StatusCode._200;
                    strMsg = "数据读取成功";
                    _json.Append(JsonHelper.SerializeObject(jo));
                }
            }
            catch (Exception ex)
            {
                strMsg = JString.ReplaceAll(ex.Message.ToString());
            }
            return JString.CallBackCode(strCode, strMsg, "data", _json.ToString().TrimEnd(','));
        }

        /// <summary>
        /// Creates or updates a record in sj_etzqfz_gesell, together with sj_etzqfz_gesell_sd rows
        /// from the JSON array in data and sj_etzqfz_gesell_mx rows from the array in dataMx. A
        /// pcid in the request selects update; without one, a new record gets its id from
        /// GetTableid. All insert and update statements are collected in listSQL and run by one
        /// ExecuteSqlTran call, but only if strMsg is still empty. Otherwise the response carries
        /// code 400.
        /// </summary>
        public string gesellSave()
        {
            try
            {
                if (BusinessLogic.bLoginCzy.AppCheckOperator(currentOperator, "sj_etzqfz_gesell", "add", ref strCode, ref strMsg))
                {
                    ArrayList listSQL = new ArrayList();
                    ArrayList ListRz = new ArrayList();
                    sj_etzqfz_gesell model = new sj_etzqfz_gesell();
                    sj_etzqfz_gesell_mx mxModel = new sj_etzqfz_gesell_mx();
                    sj_etzqfz_gesell_sd sdModel = new sj_etzqfz_gesell_sd();
                    ChildRecord xse = new ChildRecord();
                    string pcid = requst["pcid"];
                    string etid = requst["etid"];
                    // xse must exist, because gesellWriteModel reads its csqk_zc on every call. An
                    // unknown etid therefore ends in the catch block with the exception message.
                    xse = BusinessLogic.ChildInfoBusiness.GetModel(currentOperator.yhid, etid);

                    bool add = false;
                    if (!string.IsNullOrEmpty(requst["pcid"]))
                    {
                        add = false;
                        // When pcid matches no record, model stays null and the writes below throw
                        // into the catch block.
                        model = BusinessLogic.bSjetzqfzgesell.GetModel(currentOperator.yhid, pcid);
                        if (model != null)
                        {
                            // A record from another unit is still filled in. The message set here,
                            // however, makes the final check skip the transaction and return 400.
                            if (model.dwid != currentOperator.dwid)
                            {
                                strMsg = "非本单位数据不能修改！";
                            }
                            model.last_modified = DateTime.Now;
                            model.gxczyxm = currentOperator.xm;
                            model.gxrq = DateTime.Now;
                        }
                    }
                    else
                    {
                        add = true;
                        model = new sj_etzqfz_gesell();

                        // New records take their id, owner, creator and unit from the operator and
                        // start with zt 0.
                        model.pcid = JImportData.GetTableid(currentOperator.dwid);
                        model.yhid = currentOperator.yhid;
                        model.etid = requst["etid"];
                        model.cjczyid = currentOperator.czyid;
                        model.dwid = currentOperator.dwid;
                        model.last_modified = DateTime.Now;
                        model.zt = 0;
                        model.dwid = currentOperator.dwid;

                        model.cjrq = DateTime.Now;
                    }
                    gesellWriteModel(model, xse);

                    string data = requst["data"];
                    string dataMx = requst["dataMx"];

                    // data must be a JSON array, and every element needs each key read below.
                    // Indexing a missing key yields null, and ToString on it throws.
                    JArray jarr = (JArray)JsonConvert.DeserializeObject(data);

                    foreach (JToken jo in jarr)
                    {
                        // A non-empty sdid updates the stored row, and an sdid with no stored row
                        // is skipped without a message. An empty sdid inserts a new row linked to
                        // model.pcid.
                        if (!string.IsNullOrEmpty(jo["sdid"].ToString()))
                        {
                            sdModel = BusinessLogic.bSjetzqfzgesellsd.GetModel(currentOperator.yhid, jo["sdid"].ToString());
                            if (sdModel != null)
                            {
                                sdModel.dl = jo["dl"].ToString();
                                sdModel.dldm = jo["dldm"].ToString();
                                sdModel.dlmc = jo["dlmc"].ToString();
                                sdModel.yl = Convert.ToDecimal(jo["yl"].ToString());
                                sdModel.zl = Convert.ToDecimal(jo["zl"].ToString());
                                // hl and qd are set to true for any non-empty value and are never
                                // set to false here.
                                if (!string.IsNullOrEmpty(jo["hl"].ToString())) sdModel.hl = true;
                                if (!string.IsNullOrEmpty(jo["qd"].ToString())) sdModel.qd = true;

                                sdModel.zt = 0;

                                listSQL.Add(BusinessLogic.bSjetzqfzgesellsd.UpdateSql(sdModel));
                            }
                        }
                        else
                        {
                            sdModel = new sj_etzqfz_gesell_sd();
                            sdModel.sdid = JImportData.GetTableid(currentOperator.dwid);
                            sdModel.yhid = currentOperator.yhid;
                            sdModel.pcid = model.pcid;
                            sdModel.dl = jo["dl"].ToString();
                            sdModel.dldm = jo["dldm"].ToString();
                            sdModel.dlmc = jo["dlmc"].ToString();
                            sdModel.yl = Convert.ToDecimal(jo["yl"].ToString());
                            sdModel.zl = Convert.ToDecimal(jo["zl"].ToString());
                            if (!string.IsNullOrEmpty(jo["hl"].ToString())) sdModel.hl = true;
                            if (!string.IsNullOrEmpty(jo["qd"].ToString())) sdModel.qd = true;

                            sdModel.zt = 0;

                            listSQL.Add(BusinessLogic.bSjetzqfzgesellsd.AddSql(sdModel));
                        }
                    }

                    // dataMx follows the same update-or-insert rule, keyed by sjid instead of
                    // sdid.
                    JArray jarrMx = (JArray)JsonConvert.DeserializeObject(dataMx);
                    foreach (JToken jomx in jarrMx)
                    {
                        if (!string.IsNullOrEmpty(jomx["sjid"].ToString()))
                        {
                            mxModel = BusinessLogic.bSjetzqfzgesellmx.GetModel(currentOperator.yhid, jomx["sjid"].ToString());
                            if (mxModel != null)
                            {
                                mxModel.xmid = jomx["xmid"].ToString();
                                if (!string.IsNullOrEmpty(jomx["xh"].ToString())) mxModel.xh = Convert.ToByte(jomx["xh"].ToString());
                                mxModel.xmmc = jomx["xmmc"].ToString();
                                mxModel.jl = jomx["jl"].ToString();
                                mxModel.bz = jomx["bz"].ToString();

                                mxModel.zt = 0;

                                listSQL.Add(BusinessLogic.bSjetzqfzgesellmx.UpdateSql(mxModel));
                            }
                        }
                        else
                        {
                            mxModel = new sj_etzqfz_gesell_mx();
                            mxModel.sjid = JImportData.GetTableid(currentOperator.dwid);
                            // New item rows take sdid from sdModel. After the first loop, this is
                            // the last row handled there, or the object created at the top when
                            // data was an empty array.
                            mxModel.sdid = sdModel.sdid;
                            mxModel.yhid = currentOperator.yhid;
                            mxModel.pcid = model.pcid;
                            mxModel.xmid = jomx["xmid"].ToString();
                            if (!string.IsNullOrEmpty(jomx["xh"].ToString())) mxModel.xh = Convert.ToByte(jomx["xh"].ToString());
                            mxModel.xmmc = jomx["xmmc"].ToString();
                            mxModel.jl = jomx["jl"].ToString();
                            mxModel.bz = jomx["bz"].ToString();

                            mxModel.zt = 0;

                            listSQL.Add(BusinessLogic.bSjetzqfzgesellmx.AddSql(mxModel));

                        }
                    }

                    // The main record's statement is added after all row statements, inside the
                    // same list.
                    if (add)
                    {
                        listSQL.Add(BusinessLogic.bSjetzqfzgesell.AddSql(model));
                    }
                    else
                    {
                        listSQL.Add(BusinessLogic.bSjetzqfzgesell.UpdateSql(model));
                    }

                    // In this method, the unit check above is the step that puts a message into
                    // strMsg before this point.
                    if (string.IsNullOrEmpty(strMsg))
                    {
                        DbHelper.ExecuteSqlTran(listSQL);
                        strCode = StatusCode._200;
                        strMsg = "数据保存成功";

                        Task createRz = new Task(() =>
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
                                BusinessLogic.bRzexcption.WriteExcption("edit", ex, currentOperator);
                            }
                        });
                        createRz.Start();
                    }
                    else
                    {
                        strCode = StatusCode._400;
                        strMsg = "数据保存失败！";
                    }
                }
            }
            catch (Exception ex)
            {
                strMsg = JString.ReplaceAll(ex.Message.ToString());
            }

            // This method does not fill _json, so the data part holds whatever the shared field
            // already contains.
            var result = JString.CallBackCode(strCode, strMsg, "data", _json.ToString().TrimEnd(','));

            return result;

        }

        /// <summary>
        /// Copies the form fields from requst onto model and returns the same object. Age fields
        /// that are not sent are derived from xse's birth date. Numeric fields change only when
        /// sent, and text fields are assigned as received.
        /// </summary>
        public sj_etzqfz_gesell gesellWriteModel(sj_etzqfz_gesell model, ChildRecord xse)
        {
            // rq must be set first, because zl, yl and sznl are derived from it.
            if (!string.IsNullOrEmpty(requst["rq"])) model.rq = JString.GMTToLocal(requst["rq"]);

            // zl defaults to whole weeks of age: the day count divided by 7, so 100 days gives 14.
            // Convert.ToByte throws past 255 weeks.
            if (!string.IsNullOrEmpty(requst["zl"])) model.zl = Convert.ToByte(requst["zl"]);else model.zl = Convert.ToByte(BusinessLogic.ChildBasicBusiness.getTotalDays(xse.csrq, model.rq) / 7);
            if (!string.IsNullOrEmpty(requst["yl"])) model.yl = Convert.ToByte(requst["yl"]); else model.yl = Convert.ToByte(BusinessLogic.ChildBasicBusiness.getMonths(xse.csrq, model.rq));
            if (!string.IsNullOrEmpty(requst["sznl"])) model.sznl = requst["sznl"]; else model.sznl = BusinessLogic.ChildBasicBusiness.SZNL(xse.csrq, model.rq);

            if (!string.IsNullOrEmpty(requst["jztl_yl"])) model.jztl_yl = Convert.ToDecimal(requst["jztl_yl"]);
            if (!string.IsNullOrEmpty(requst["jztl_zl"])) model.jztl_zl = Convert.ToByte(requst["jztl_zl"]);
            model.jztl_sznl = requst["jztl_sznl"];

            model.nldw = requst["nldw"];
            model.csr = requst["csr"];
            model.csrgx = requst["csrgx"];

            // scys uses the same rule as before: a numeric id becomes the person's name, and other
            // text is kept as it is.
            if (!string.IsNullOrEmpty(requst["scys"]) && IsNumberic(requst["scys"]))
            {
                model.scys = BusinessLogic.UnitPersonnelBll.GetModel(currentOperator.yhid, requst["scys"]).xm;
            }
            else
            {
                model.scys = requst["scys"];
            }
            // A numeric scdwid stores both the id and the unit name. Other text goes into scdwmc
            // only, which leaves scdwid unchanged.
            if (!string.IsNullOrEmpty(requst["scdwid"]) && IsNumberic(requst["scdwid"]))
            {
                model.scdwid = requst["scdwid"];
                model.scdwmc = BusinessLogic.bDmxtgldwdm.GetModel(currentOperator.yhid, requst["scdwid"]).mc;
            }
            else
            {
                model.scdwmc = requst["scdwid"];
            }
            // wb is set to true for any non-empty value and is never cleared here.
            if (!string.IsNullOrEmpty(requst["wb"])) model.wb = true;

            // Each of the five areas has a zl, a byte fzs and a text pj. yy_zl and grsh_zl are
            // parsed as bytes, so they accept whole numbers only, unlike the other three zl
            // fields.
            if (!string.IsNullOrEmpty(requst["dyd_zl"])) model.dyd_zl = Convert.ToDecimal(requst["dyd_zl"]);
            if (!string.IsNullOrEmpty(requst["dyd_fzs"])) model.dyd_fzs = Convert.ToByte(requst["dyd_fzs"]);
            model.dyd_pj = requst["dyd_pj"];

            if (!string.IsNullOrEmpty(requst["jxdz_zl"])) model.jxdz_zl = Convert.ToDecimal(requst["jxdz_zl"]);
            if (!string.IsNullOrEmpty(requst["jxdz_fzs"])) model.jxdz_fzs = Convert.ToByte(requst["jxdz_fzs"]);
            model.jxdz_pj = requst["jxdz_pj"];

            if (!string.IsNullOrEmpty(requst["syx_zl"])) model.syx_zl = Convert.ToDecimal(requst["syx_zl"]);
            if (!string.IsNullOrEmpty(requst["syx_fzs"])) model.syx_fzs = Convert.ToByte(requst["syx_fzs"]);
            model.syx_pj = requst["syx_pj"];

            if (!string.IsNullOrEmpty(requst["yy_zl"])) model.yy_zl = Convert.ToByte(requst["yy_zl"]);
            if (!string.IsNullOrEmpty(requst["yy_fzs"])) model.yy_fzs = Convert.ToByte(requst["yy_fzs"]);
            model.yy_pj = requst["yy_pj"];

            if (!string.IsNullOrEmpty(requst["grsh_zl"])) model.grsh_zl = Convert.ToByte(requst["grsh_zl"]);
            if (!string.IsNullOrEmpty(requst["grsh_fzs"])) model.grsh_fzs = Convert.ToByte(requst["grsh_fzs"]);
            model.grsh_pj = requst["grsh_pj"];

            model.bjzd = requst["bjzd"];
            model.bz = requst["bz"];
            if (!string.IsNullOrEmpty(requst["yyrq"])) model.yyrq = JString.GMTToLocal(requst["yyrq"]);
            model.yyrq_xinq = requst["yyrq_xinq"];
            // zc is copied from the child on every save, so it follows the child's csqk_zc and not
            // the form.
            model.zc = xse.csqk_zc;

            return model;
        }

        /// <summary>
        /// Marks a record in sj_etzqfz_gesell as deleted with zt = 1. It uses the same checks and
        /// messages as znfzLbDelete, but under the sj_etzqfz_gesell permission.
        /// </summary>
        public string gesellDelete()
        {
            try
            {
                if (BusinessLogic.bLoginCzy.AppCheckOperator(currentOperator, "sj_etzqfz_gesell", "delete", ref strCode, ref strMsg))
                {
                    strMsg = string.Empty;
                    string pcid = requst["pcid"];
                    if (!string.IsNullOrEmpty(pcid))
                    {
                        sj_etzqfz_gesell model = BusinessLogic.bSjetzqfzgesell.GetModel(currentOperator.yhid, pcid);
                        if (model != null)
                        {
                            if (model.dwid == currentOperator.dwid)
                            {
                                ArrayList listSQL = new ArrayList();

                                model.zt = 1;
                                listSQL.Add(BusinessLogic.bSjetzqfzgesell.UpdateSql(model));

                                // The validating call must return true before the list is executed
                                // and success is reported.
                                if (DbHelper.ExecuteSqlTranVal(listSQL, ref strMsg))
                                {
                                    DbHelper.ExecuteSqlTran(listSQL);
                                    strCode = StatusCode._200;
                                    strMsg = "数据删除成功";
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
                    else
                    {
                        strMsg = "数据删除失败，参数错误";
                    }
                }
            }
            catch (Exception ex)
            {
                strMsg = JString.ReplaceAll(ex.Message);
            }

            return JString.CallBackCode(strCode, strMsg, "data", "[]");
        }

    }
}
