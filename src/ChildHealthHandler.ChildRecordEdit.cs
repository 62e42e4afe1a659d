/*
 * Copies posted form fields from requst onto child-health models, works out a child's age from two
 * posted dates, and soft-deletes a child's basic record. Both WriteModel methods first load the
 * stored record, or build a new one when none is found. They then overwrite it field by field from
 * the request and return it unsaved. CalculateAge and DeleteJbzl report through the shared
 * strCode, strMsg and _json fields and return the reply built by JString.CallBackCode.
 */
using System;
using System.Collections;
using System.Web;
using JGeneral;
using JDBGeneral;
using BusinessLogic;
using DataModels;
using Newtonsoft.Json.Linq;

namespace AppEtbj
{
    public partial class ChildHealthHandler
    {
        /// <summary>
        /// 基本情况数据
        /// </summary>
        public ChildBasicCondition jbqkWriteModel(ChildRecord xse, ChildBasicInfo _jbzl, ChildBasicCondition _jbqk)
        {
            // The record is loaded by child id and user id, so any _jbqk passed in is replaced
            // before it is read.
            _jbqk = bSjetxsejbqk.GetModel(xse.etid, currentOperator.yhid);
            // With no stored row, a fresh model is created and keyed by the operator's yhid and
            // the child's etid.
            if (_jbqk == null)
            {
                _jbqk = new ChildBasicCondition();
                _jbqk.yhid           = currentOperator.yhid;
                _jbqk.etid           = xse.etid;
                _jbqk.zt             = 0;
                _jbqk.last_modified  = DateTime.Now;
            }
            else
            {
                // Both branches reset zt to 0 and stamp last_modified, so every edit leaves the
                // record in state 0 with the current time.
                _jbqk.zt = 0;
                _jbqk.last_modified  = DateTime.Now;
            }
            // The region comes from the request when the key is present, or from the stored
            // arrdqid otherwise. If RegionBusiness.GetModel returns null, the three region fields
            // keep their previous values.
            string strdq = requst["mq_hkdz_arrdqid"] == null ? _jbqk.mq_hkdz_arrdqid : Convert.ToString(requst["mq_hkdz_arrdqid"]);
            string strdqid = RegionBusiness.GetDqid(strdq);
            AdminRegion _dq = RegionBusiness.GetModel(currentOperator.yhid, strdqid);
            if (_dq != null)
            {
                _jbqk.mq_hkdz_arrdqid = _dq.arrdqid;
                _jbqk.mq_hkdz_dqid = _dq.dqid;
                _jbqk.mq_hkdz_dqfhmc = _dq.dqfhmc;
            }
            // A null check means only an absent key keeps the old value; a key sent as an empty
            // string overwrites the field with "". Note that sycmr is read from the "wyfs" key.
            _jbqk.sycmr            = requst["wyfs"] == null ? _jbqk.sycmr : Convert.ToString(requst["wyfs"]);
            // Date fields pass through JString.GMTToLocal before being stored.
            _jbqk.sycmr_xzsj       = requst["sycmr_xzsj"] == null ? _jbqk.sycmr_xzsj : JString.GMTToLocal(requst["sycmr_xzsj"]);
            _jbqk.csqx             = requst["csqx"] == null ? _jbqk.csqx : Convert.ToString(requst["csqx"]);
            _jbqk.fq_whcd          = requst["fq_whcd"] == null ? _jbqk.fq_whcd : Convert.ToString(requst["fq_whcd"]);
            _jbqk.fq_gj            = requst["fq_gj"] == null ? _jbqk.fq_gj : Convert.ToString(requst["fq_gj"]);
            // Numeric fields use IsNullOrEmpty instead, so an empty input leaves the old number.
            // Text that is not a number makes Convert.ToDecimal throw, and nothing in this method
            // catches it.
            if (!string.IsNullOrEmpty(requst["fq_sg"])) { _jbqk.fq_sg = Convert.ToDecimal(requst["fq_sg"]); }
            _jbqk.fq_mz     = requst["fq_mz"] == null ? _jbqk.fq_mz : Convert.ToString(requst["fq_mz"]);
            _jbqk.fq_zy     = requst["fq_zy"] == null ? _jbqk.fq_zy : Convert.ToString(requst["fq_zy"]);
            _jbqk.fq_dw     = requst["fq_dw"] == null ? _jbqk.fq_dw : Convert.ToString(requst["fq_dw"]);
            _jbqk.fq_jb     = requst["fq_jb"] == null ? _jbqk.fq_jb : Convert.ToString(requst["fq_jb"]);
            _jbqk.mq_whcd   = requst["mq_whcd"] == null ? _jbqk.mq_whcd : Convert.ToString(requst["mq_whcd"]);
            _jbqk.mq_gj     = requst["mq_gj"] == null ? _jbqk.mq_gj : Convert.ToString(requst["mq_gj"]);
            _jbqk.mq_mz     = requst["mq_mz"] == null ? _jbqk.mq_mz : Convert.ToString(requst["mq_mz"]);
            if (!string.IsNullOrEmpty(requst["mq_sg"])) { _jbqk.mq_sg = Convert.ToDecimal(requst["mq_sg"]); }
            _jbqk.mq_zy     = requst["mq_zy"] == null ? _jbqk.mq_zy : Convert.ToString(requst["mq_zy"]);
            _jbqk.mq_dw     = requst["mq_dw"] == null ? _jbqk.mq_dw : Convert.ToString(requst["mq_dw"]);
            _jbqk.mq_jb     = requst["mq_jb"] == null ? _jbqk.mq_jb : Convert.ToString(requst["mq_jb"]);
            // Same rule as the height fields: empty keeps the old age, and non-numeric text throws
            // from Convert.ToInt32.
            if (!string.IsNullOrEmpty(requst["yq_nl"])) { _jbqk.yq_nl = Convert.ToInt32(requst["yq_nl"]); }
            _jbqk.yq_rsfy   = requst["yq_rsfy"] == null ? _jbqk.yq_rsfy : Convert.ToString(requst["yq_rsfy"]);
            _jbqk.yq_jqjh   = requst["yq_jqjh"] == null ? _jbqk.yq_jqjh : Convert.ToString(requst["yq_jqjh"]);
            _jbqk.yq_yy     = requst["yq_yy"] == null ? _jbqk.yq_yy : Convert.ToString(requst["yq_yy"]);
            _jbqk.yq_hb     = requst["yq_hb"] == null ? _jbqk.yq_hb : Convert.ToString(requst["yq_hb"]);
            _jbqk.yq_jzycs  = requst["yq_jzycs"] == null ? _jbqk.yq_jzycs : Convert.ToString(requst["yq_jzycs"]);
            _jbqk.yq_xtxjb  = requst["yq_xtxjb"] == null ? _jbqk.yq_xtxjb : Convert.ToString(requst["yq_xtxjb"]);
            _jbqk.bz = requst["bz"] == null ? _jbqk.bz : Convert.ToString(requst["bz"]);
            return _jbqk;
        }

        /// <summary>
        /// 孕产史数据
        /// </summary>
        public InfantScreeningCase ycsWriteModel(ChildRecord xse, InfantScreeningCase ycs)
        {
            // Looks up a record in state 0 that is linked to this child through dyb 'sj_et_xse'
            // and dybid. The etid comes from the request, not from xse, and its single quotes are
            // doubled before it is concatenated into the SQL. With several matches, TOP 1 without
            // ORDER BY returns one of them in no set order.
            object _obj = JDBGeneral.DbHelper.GetSingle("select top 1 sjid from "+ JDBGeneral.DbHelper._ET + ".dbo.sj_fnbj_ycs_al where dybid='" + (requst["etid"] ?? string.Empty).Replace("'", "''") + "' and dyb='sj_et_xse' and zt=0 ");
            if (_obj!=null)
            {
                // GetModel may still return null, and that case falls through to the new-record
                // branch below.
                ycs = BusinessLogic.bSjfnbjycsal.GetModel(currentOperator.yhid, _obj.ToString());
            }
            else
            {
                ycs = null;
            }
            if (ycs == null)
            {
                // A new record gets its id from JImportData.GetTableid for the operator's unit. It
                // is linked back to the child through dyb and dybid, and its sjsj is taken from
                // the child's last_modified.
                ycs = new InfantScreeningCase();
                ycs.yhid = currentOperator.yhid;
                ycs.sjid = JImportData.GetTableid(currentOperator.dwid);
                ycs.grid = xse.grid;
                ycs.sjmc = "儿童保健建档";
                ycs.sjsj = xse.last_modified;
                ycs.dyb = "sj_et_xse";
                ycs.dybid = xse.etid;
                ycs.dwid = xse.dwid;
                ycs.zt = 0;
                ycs.cjrq = DateTime.Now;
                ycs.cjczyid = currentOperator.czyid;
                ycs.cjczyxm = currentOperator.xm;
                ycs.tb_ysc = false;
            }
            else
            {
                // On an existing record only the updater's name is set; the creator fields stay as
                // they were.
                ycs.gxcjczyxm = currentOperator.xm;
            }
            // bbh and last_modified are refreshed on every call, whether the record is new or
            // loaded.
            ycs.bbh    = DateTime.Now;
            ycs.last_modified = DateTime.Now;
            // Counts are parsed with Convert.ToByte, so only 0 to 255 fit. For example "3" stores
            // 3 and "300" throws OverflowException; an empty value keeps the old count.
            if (!string.IsNullOrEmpty(requst["ycs_yc"])) { ycs.yc = Convert.ToByte(requst["ycs_yc"]); }
            if (!string.IsNullOrEmpty(requst["ycs_cc"])) { ycs.cc = Convert.ToByte(requst["ycs_cc"]); }
            if (!string.IsNullOrEmpty(requst["ycs_zrlc"])) { ycs.zrlc = Convert.ToByte(requst["ycs_zrlc"]); }
            if (!string.IsNullOrEmpty(requst["ycs_rglc"])) { ycs.rglc = Convert.ToByte(requst["ycs_rglc"]); }
            if (!string.IsNullOrEmpty(requst["ycs_zqyc"])) { ycs.zqyc = Convert.ToByte(requst["ycs_zqyc"]); }
            if (!string.IsNullOrEmpty(requst["ycs_zc"])) { ycs.zc = Convert.ToByte(requst["ycs_zc"]); }
            if (!string.IsNullOrEmpty(requst["ycs_zrc"])) { ycs.zrc = Convert.ToByte(requst["ycs_zrc"]); }
            if (!string.IsNullOrEmpty(requst["ycs_ydzc"])) { ycs.ydzc = Convert.ToByte(requst["ycs_ydzc"]); }
            if (!string.IsNullOrEmpty(requst["ycs_pgc"])) { ycs.pgc = Convert.ToByte(requst["ycs_pgc"]); }
            if (!string.IsNullOrEmpty(requst["ycs_st"])) { ycs.st = Convert.ToByte(requst["ycs_st"]); }
            if (!string.IsNullOrEmpty(requst["ycs_sc"])) { ycs.sc = Convert.ToByte(requst["ycs_sc"]); }
            if (!string.IsNullOrEmpty(requst["ycs_qxe"])) { ycs.qxe = Convert.ToByte(requst["ycs_qxe"]); }
            // These dates are converted from GMT and then stored as strings.
            ycs.qc_fmrq    = requst["qc_fmrq"] == null ? ycs.qc_fmrq : Convert.ToString(JString.GMTToLocal(requst["qc_fmrq"]));
            ycs.qc_fmfs    = requst["qc_fmfs"] == null ? ycs.qc_fmfs : Convert.ToString(requst["qc_fmfs"]);
            ycs.qc_rszzrq  = requst["qc_rszzrq"] == null ? ycs.qc_rszzrq : Convert.ToString(JString.GMTToLocal(requst["qc_rszzrq"]));
            ycs.qc_rszzfs  = requst["qc_rszzfs"] == null ? ycs.qc_rszzfs : Convert.ToString(requst["qc_rszzfs"]);
            ycs.rshbz      = requst["rshbz"]     == null ? ycs.rshbz : Convert.ToString(requst["rshbz"]);
            ycs.rsbfz      = requst["rsbfz"]     == null ? ycs.rsbfz : Convert.ToString(requst["rsbfz"]);
            ycs.qtycycs    = requst["qtycycs"]   == null ? ycs.qtycycs : Convert.ToString(requst["qtycycs"]);
            return ycs;
        }

        /// <summary>
        /// Validates the posted birth date csrq and filing date jdrq. It then returns the age at
        /// filing and the age now, as year, month and day counts plus formatted text.
        /// </summary>
        public string CalculateAge()
        {
            string csrq = requst["csrq"];
            string jdrq = requst["jdrq"];
            if (string.IsNullOrWhiteSpace(csrq))
            {
                strMsg = "出生日期不能为空!";
            }
            else if (string.IsNullOrWhiteSpace(jdrq))
            {
                strMsg = "建档日期不能为空!";
            }
            else
            {
                try
                {
                    // Unparseable dates throw here and are caught below, so strMsg gets the
                    // exception text while strCode keeps whatever value it already had.
                    DateTime csrq_ = Convert.ToDateTime(csrq);
                    DateTime jdrq_ = Convert.ToDateTime(jdrq);
                    DateTime dt = DateTime.Now;
                    // Only a birth date after the filing date is rejected. Equal dates pass and
                    // give an age of zero.
                    if (csrq_ > jdrq_)
                    {
                        _json.Append("{}");
                        strMsg = "所选日期不符合计算要求，实足年龄不能小于0！";
                    }
                    else
                    {

                        // The first four values measure birth to filing date (year, month, day,
                        // sznl). The last four measure birth to now (year1, month1, day1, xznl).
                        int year = BusinessLogic.ChildBasicBusiness.getTotalYears(csrq_, jdrq_);
                        int month = BusinessLogic.ChildBasicBusiness.getTotalMonths(csrq_, jdrq_);
                        int day = BusinessLogic.ChildBasicBusiness.getTotalDays(csrq_, jdrq_);
                        string sznl = BusinessLogic.ChildBasicBusiness.SZNL(csrq_, jdrq_);
                        string xznl = BusinessLogic.ChildBasicBusiness.SZNL(csrq_, dt);
                        int year1 = BusinessLogic.ChildBasicBusiness.getTotalYears(csrq_, dt);
                        int month1 = BusinessLogic.ChildBasicBusiness.getTotalMonths(csrq_, dt);
                        int day1 = BusinessLogic.ChildBasicBusiness.getTotalDays(csrq_, dt);

                        // The JSON is assembled by hand. Doubled braces emit literal braces, and
                        // every value is quoted, so the numbers arrive as strings.
                        _json.AppendFormat("{{\"year\":\"{0}\",\"month\":\"{1}\",\"day\":\"{2}\",\"sznl\":\"{3}\",\"year1\":\"{4}\",\"month1\":\"{5}\",\"day1\":\"{6}\",\"xznl\":\"{7}\"}}", year, month, day, sznl, year1, month1, day1, xznl);

                        strCode = StatusCode._200;
                        strMsg = "日期计算完成";
                    }
                }
                catch (Exception ex)
                {
                    strMsg = JString.ReplaceAll(ex.Message.ToString());
                }
            }
            // The data part is whatever _json holds; on the empty-input paths nothing is appended
            // to it here.
            return JGeneral.JString.CallBackCode(strCode, strMsg, "data", _json.ToString());
        }

        /// <summary>
        /// Marks a child's basic record as deleted by setting zt to 1. This happens only after a
        /// permission check and three ownership guards pass.
        /// </summary>
        public string DeleteJbzl()
        {
            try
            {
                // If the check fails, AppCheckOperator fills strCode and strMsg through ref, and
                // those values are what gets returned.
                if (bLoginCzy.AppCheckOperator(currentOperator, "sj_etbj_jbzl", "delete", ref strCode, ref strMsg))
                {
                    // Clears any message the permission check left, so a later branch's message is
                    // not mixed with it.
                    strMsg = string.Empty;
                    string sjid = requst["etid"];
                    if (!string.IsNullOrEmpty(sjid))
                    {
                        ChildBasicInfo _model = ChildBasicBusiness.GetModel(currentOperator.yhid, sjid);
                        if (_model != null)
                        {
                            // The guards run in order: closed or transferred records first, then
                            // records of another unit, then records whose jdys differs from the
                            // operator's name.
                            if (_model.ja || _model.zc)
                            {
                                strMsg = "已结案或已转出的数据不能删除！";
                            }
                            else if (_model.dwid != currentOperator.dwid)
                            {
                                strMsg = "非本单位数据不能删除！";
                            }
                            else if (_model.jdys != currentOperator.xm)
                            {
                                strMsg = "非当前操作员录入数据不能删除！";
                            }
                            else
                            {
                                ArrayList sqlList = new ArrayList();
                                // The row is kept and flagged zt = 1, then written through the
                                // UpdateSql statement.
                                _model.zt = 1;
                                sqlList.Add(ChildBasicBusiness.UpdateSql(_model));
                                // strMsg is passed by ref, so if ExecuteSqlTranVal returns false
                                // the message it leaves is what the caller sees.
                                if (DbHelper.ExecuteSqlTranVal(sqlList, ref strMsg))
                                {
                                    DbHelper.ExecuteSqlTran(sqlList);
                                    strCode = StatusCode._200;
                                    strMsg = "数据删除成功";
                                }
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
            // The data part is always an empty array; the outcome is carried only by strCode and
            // strMsg.
            return JGeneral.JString.CallBackCode(strCode, strMsg, "data", "[]");
        }

    }
}
