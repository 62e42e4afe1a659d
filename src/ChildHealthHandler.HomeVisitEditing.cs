/*
 * Copies a submitted form onto a HomeVisitRecord, checks such a record, and soft-deletes one. All
 * three methods work through the handler's shared state: the request (requst), the current
 * operator, strCode/strMsg and _json. jtfsWriteModel overlays request fields on the record. It
 * falls back to the ChildRecord for region paths and resolves numeric unit and staff ids to
 * display names through the business lookups. jtfsVal returns the joined error text for a filled
 * record, and an empty string means every check passed. jtfsDelete checks the child's status, the
 * operator's right and the owning unit, then marks the record deleted in one transaction and
 * returns a callback string.
 */
using System;
using System.Collections.Generic;
using System.Collections;
using System.Linq;
using System.Threading.Tasks;
using System.Web;
using JDBGeneral;
using JGeneral;
using Newtonsoft.Json;
using AppYcf;
using eroStandComm;

namespace AppEtbj
{
    public partial class ChildHealthHandler
    {
        /// <summary>
        /// Most text fields follow one rule: if the request key is absent the record keeps its
        /// current value, but if the key is present and empty the value is overwritten with "".
        /// Numeric fields are parsed only when non-empty, and Convert throws on text that is not a
        /// number. Flag groups are reset first so that options left unticked end up false.
        /// </summary>
        public void jtfsWriteModel(DataModels.ChildRecord xse, DataModels.HomeVisitRecord _jtfs)
        {
            // These two fields are seeded from the child record so they still hold a value if the
            // region lookup below finds nothing. hkdz_arrdqid is not seeded here and keeps
            // whatever the record already held.
            _jtfs.hkdz_dqfhmc = xse.hkdz_dqfhmc;
            _jtfs.hkdz_dqid = xse.hkdz_dqid;
            // The region path comes from the request when the key is present, otherwise from the
            // child record. GetDqid reduces the path to one region id, which is then looked up for
            // the operator's yhid.
            string arrdqid = requst["hkdz_arrdqid"] == null ? xse.hkdz_arrdqid : Convert.ToString(requst["hkdz_arrdqid"]);
            string dqid = BusinessLogic.RegionBusiness.GetDqid(arrdqid);
            var _addr = BusinessLogic.RegionBusiness.GetModel(currentOperator.yhid, dqid);
            // All three address fields are replaced together only when the region is found, so the
            // path, id and name always come from the same region row.
            if (_addr != null)
            {
                _jtfs.hkdz_arrdqid = _addr.arrdqid;
                _jtfs.hkdz_dqid = _addr.dqid;
                _jtfs.hkdz_dqfhmc = _addr.dqfhmc;
            }

            // Same path-to-region resolution as above. Here nothing is seeded beforehand, so a
            // failed lookup leaves the record's previous jtzz values untouched.
            arrdqid = requst["jtzz_arrdqid"] == null ? xse.jtzz_arrdqid : Convert.ToString(requst["jtzz_arrdqid"]);
            dqid = BusinessLogic.RegionBusiness.GetDqid(arrdqid);
            _addr = BusinessLogic.RegionBusiness.GetModel(currentOperator.yhid, dqid);
            if (_addr != null)
            {
                _jtfs.jtzz_arrdqid = _addr.arrdqid;
                _jtfs.jtzz_dqid = _addr.dqid;
                _jtfs.jtzz_dqfhmc = _addr.dqfhmc;
            }

            _jtfs.jtzz_mx = requst["jtzz_mx"] == null ? _jtfs.jtzz_mx : Convert.ToString(requst["jtzz_mx"]);

            //gsd当地地址
            arrdqid = requst["gsd_arrdqid"] == null ? xse.gsd_arrdqid : Convert.ToString(requst["gsd_arrdqid"]);
            // Same resolution as the two blocks above, applied to the gsd fields.
            dqid = BusinessLogic.RegionBusiness.GetDqid(arrdqid);
            _addr = BusinessLogic.RegionBusiness.GetModel(currentOperator.yhid, dqid);
            if (_addr != null)
            {
                _jtfs.gsd_arrdqid= _addr.arrdqid;
                _jtfs.gsd_dqid = _addr.dqid;
                _jtfs.gsd_dqfhmc = _addr.dqfhmc;
            }

            _jtfs.fsfs_mc = requst["fsfs_mc"] == null ? _jtfs.fsfs_mc : Convert.ToString(requst["fsfs_mc"]);
            // Both fsfs_mc and fsfs_dm are read from the same request key, fsfs_mc.
            _jtfs.fsfs_dm = requst["fsfs_mc"] == null ? _jtfs.fsfs_dm : Convert.ToString(requst["fsfs_mc"]);
            _jtfs.tlsc = requst["tlsc"] == null ? _jtfs.tlsc : Convert.ToString(requst["tlsc"]);
            // A non-empty fsrq is converted by GMTToLocal. An empty one keeps the stored date, and
            // that stored date is what the csts day count below uses.
            if (!string.IsNullOrEmpty(requst["fsrq"] ))
                _jtfs.fsrq = JGeneral.JString.GMTToLocal(requst["fsrq"] );
            // csts is written only when the request sends csts and the day count from csrq to fsrq
            // is under 28. For example, a count of 10 stores 10 as a byte, while a count of 28 or
            // more leaves csts unchanged.
            if (!string.IsNullOrEmpty(requst["csts"]))
                if (BusinessLogic.ChildBasicBusiness.getTotalDays(xse.csrq, _jtfs.fsrq) < 28)
                    _jtfs.csts = Convert.ToByte(BusinessLogic.ChildBasicBusiness.getTotalDays(xse.csrq, _jtfs.fsrq));
            // An empty yqhb means only yqhb_w is true. yqhb_qt_mx is not cleared in this branch.
            if (string.IsNullOrEmpty(requst["yqhb"]))
            {
                _jtfs.yqhb_w = true;
                _jtfs.yqhb_tnb = false;
                _jtfs.yqhb_rgz = false;
                _jtfs.yqhb_qt = false;
            }
            else
            {
                // Contains is a substring test, so a value such as "糖尿病,其他" sets both yqhb_tnb and
                // yqhb_qt, and any order or separator works.
                _jtfs.yqhb_w = requst["yqhb"].Contains("无");
                _jtfs.yqhb_tnb = requst["yqhb"].Contains("糖尿病");
                _jtfs.yqhb_rgz = requst["yqhb"].Contains("妊娠期高血压");
                _jtfs.yqhb_qt = requst["yqhb"].Contains("其他");
                _jtfs.yqhb_qt_mx = string.Empty;
                if (_jtfs.yqhb_qt)
                {
                    _jtfs.yqhb_qt_mx = requst["yqhb_qt_mx"];
                }
            }
            // Every csqk flag is cleared before parsing so that a resubmitted form without an
            // option turns it off.
            _jtfs.csqk_cq = false;
            _jtfs.csqk_pgc = false;
            _jtfs.csqk_qt = false;
            _jtfs.csqk_sc = false;
            _jtfs.csqk_sdt = false;
            _jtfs.csqk_tw = false;
            _jtfs.csqk_tx = false;
            _jtfs.csqk_qt_mx = string.Empty;
            // A missing csqk becomes "", which splits into one empty token that matches nothing.
            // As a result, all flags stay false and csqk_qt_mx stays empty.
            foreach (string s in (requst["csqk"] ?? string.Empty).Split(','))
            {
                if (s == "产钳")
                {
                    _jtfs.csqk_cq = true;
                }
                // This token and the 其他 token below are matched by prefix, so longer labels that
                // start with these words still count. The other tokens must match exactly.
                if (s.StartsWith("剖宫"))
                {
                    _jtfs.csqk_pgc = true;
                }
                if (s == "顺产")
                {
                    _jtfs.csqk_sc = true;
                }
                if (s == "双多胎")
                {
                    _jtfs.csqk_sdt = true;
                }
                if (s == "臀位")
                {
                    _jtfs.csqk_tw = true;
                }
                if (s == "胎头吸引")
                {
                    _jtfs.csqk_tx = true;
                }
                if (s.StartsWith("其他"))
                {
                    _jtfs.csqk_qt = true;
                    _jtfs.csqk_qt_mx = requst["csqk_qt_mx"];
                }
            }
            // jbsc_qt is appended after a "|". For example, jbsc "A" and jbsc_qt "B" give "A|B".
            // When the jbsc key is absent, the text is appended to the stored jbsc instead.
            _jtfs.jbsc = requst["jbsc"] == null ? _jtfs.jbsc : Convert.ToString(requst["jbsc"]);
            if (!string.IsNullOrEmpty(requst["jbsc_qt"]))
            {
                _jtfs.jbsc += "|" + requst["jbsc_qt"];
            }
            if (!string.IsNullOrEmpty(requst["tz"]))
                _jtfs.tz = Convert.ToDecimal(requst["tz"]);
            if (!string.IsNullOrEmpty(requst["sc"]))
                _jtfs.sc = Convert.ToDecimal(requst["sc"]);
            if (!string.IsNullOrEmpty(requst["touw"]))
                _jtfs.touw = Convert.ToDecimal(requst["touw"]);
            // Unlike the fields around it, touw_pj is assigned directly from the key tw_pj, so it
            // becomes null when that key is absent.
            _jtfs.touw_pj = requst["tw_pj"];
            if (!string.IsNullOrEmpty(requst["tw"]))
                _jtfs.tw = Convert.ToDecimal(requst["tw"]);
            _jtfs.tz_lcpj1 = requst["tz_lcpj1"] == null ? _jtfs.tz_lcpj1 : Convert.ToString(requst["tz_lcpj1"]);
            _jtfs.tz_lcpj2 = requst["tz_lcpj2"] == null ? _jtfs.tz_lcpj2 : Convert.ToString(requst["tz_lcpj2"]);
            _jtfs.tz_lcpj6 = requst["tz_lcpj6"] == null ? _jtfs.tz_lcpj6 : Convert.ToString(requst["tz_lcpj6"]);
            _jtfs.sc_lcpj1 = requst["sc_lcpj1"] == null ? _jtfs.sc_lcpj1 : Convert.ToString(requst["sc_lcpj1"]);
            _jtfs.sc_lcpj2 = requst["sc_lcpj2"] == null ? _jtfs.sc_lcpj2 : Convert.ToString(requst["sc_lcpj2"]);
            _jtfs.sc_lcpj6 = requst["sc_lcpj6"] == null ? _jtfs.sc_lcpj6 : Convert.ToString(requst["sc_lcpj6"]);
            _jtfs.sgtz_lcpj1 = requst["sgtz_lcpj1"] == null ? _jtfs.sgtz_lcpj1 : Convert.ToString(requst["sgtz_lcpj1"]);
            _jtfs.sgtz_lcpj2 = requst["sgtz_lcpj2"] == null ? _jtfs.sgtz_lcpj2 : Convert.ToString(requst["sgtz_lcpj2"]);
            _jtfs.sgtz_lcpj6 = requst["sgtz_lcpj6"] == null ? _jtfs.sgtz_lcpj6 : Convert.ToString(requst["sgtz_lcpj6"]);
            _jtfs.wyfs = requst["wyfs"] == null ? _jtfs.wyfs : Convert.ToString(requst["wyfs"]);
            if (!string.IsNullOrEmpty(requst["ml"]))
                _jtfs.ml = Convert.ToInt32(requst["ml"]);
            if (!string.IsNullOrEmpty(requst["hxpl"]))
                _jtfs.hxpl = Convert.ToInt32(requst["hxpl"]);
            _jtfs.ms = requst["ms"] == null ? _jtfs.ms : Convert.ToString(requst["ms"]);
            _jtfs.ms_qt = requst["ms_qt"] == null ? _jtfs.ms_qt : Convert.ToString(requst["ms_qt"]);
            // The four body-part flags are cleared up front, and hd_w is then decided by the hdbw
            // value.
            _jtfs.hd_mb = false;
            _jtfs.hd_qg = false;
            _jtfs.hd_souz = false;
            _jtfs.hd_sz = false;
            // An empty hdbw or the exact value 无 sets only hd_w. Any other value turns hd_w off
            // and sets a flag for each exactly matching comma-separated part.
            if (string.IsNullOrEmpty(requst["hdbw"]))
            {
                _jtfs.hd_w = true;
            }
            else
            {
                if (requst["hdbw"] == "无")
                {
                    _jtfs.hd_w = true;
                }
                else
                {
                    _jtfs.hd_w = false;
                    foreach (string s in requst["hdbw"].Split(','))
                    {
                        if (s == "面部")
                        {
                            _jtfs.hd_mb = true;
                        }
                        if (s == "躯干")
                        {
                            _jtfs.hd_qg = true;
                        }
                        if (s == "手足")
                        {
                            _jtfs.hd_souz = true;
                        }
                        if (s == "四肢")
                        {
                            _jtfs.hd_sz = true;
                        }
                    }

                }
            }

            // The text form joins both parts with "*": qx_c 3 and qx_k 2 give "3*2", and two
            // missing keys give "*". The numeric parts below are parsed separately and only when
            // present.
            _jtfs.qx_dx = requst["qx_c"] + "*" + requst["qx_k"];

            if (!string.IsNullOrEmpty(requst["qx_c"]))
                _jtfs.qx_dx1 = Convert.ToDecimal(requst["qx_c"]);
            if (!string.IsNullOrEmpty(requst["qx_k"]))
                _jtfs.qx_dx2 = Convert.ToDecimal(requst["qx_k"]);
            _jtfs.qx = requst["qx"] == null ? _jtfs.qx : Convert.ToString(requst["qx"]);
            _jtfs.qx_qt = requst["qx_qt"] == null ? _jtfs.qx_qt : Convert.ToString(requst["qx_qt"]);
            _jtfs.ywg = requst["ywg"] == null ? _jtfs.ywg : Convert.ToString(requst["ywg"]);
            _jtfs.ywg_yc = requst["ywg_yc"] == null ? _jtfs.ywg_yc : Convert.ToString(requst["ywg_yc"]);
            _jtfs.ewg = requst["ewg"] == null ? _jtfs.ewg : Convert.ToString(requst["ewg"]);
            _jtfs.ewg_yc = requst["ewg_yc"] == null ? _jtfs.ewg_yc : Convert.ToString(requst["ewg_yc"]);
            _jtfs.bi = requst["bi"] == null ? _jtfs.bi : Convert.ToString(requst["bi"]);
            _jtfs.bi_yc = requst["bi_yc"] == null ? _jtfs.bi_yc : Convert.ToString(requst["bi_yc"]);
            _jtfs.kq = requst["kq"] == null ? _jtfs.kq : Convert.ToString(requst["kq"]);
            _jtfs.kq_yc = requst["kq_yc"] == null ? _jtfs.kq_yc : Convert.ToString(requst["kq_yc"]);
            _jtfs.xinfei = requst["xinfei"] == null ? _jtfs.xinfei : Convert.ToString(requst["xinfei"]);
            _jtfs.xinfei_yc = requst["xinfei_yc"] == null ? _jtfs.xinfei_yc : Convert.ToString(requst["xinfei_yc"]);
            _jtfs.fbcz = requst["fbcz"] == null ? _jtfs.fbcz : Convert.ToString(requst["fbcz"]);
            _jtfs.fbcz_yc = requst["fbcz_yc"] == null ? _jtfs.fbcz_yc : Convert.ToString(requst["fbcz_yc"]);
            _jtfs.wszq = requst["wszq"] == null ? _jtfs.wszq : Convert.ToString(requst["wszq"]);
            _jtfs.wszq_yc = requst["wszq_yc"] == null ? _jtfs.wszq_yc : Convert.ToString(requst["wszq_yc"]);
            _jtfs.szhdd = requst["szhdd"] == null ? _jtfs.szhdd : Convert.ToString(requst["szhdd"]);
            _jtfs.szhdd_yc = requst["szhdd_yc"] == null ? _jtfs.szhdd_yc : Convert.ToString(requst["szhdd_yc"]);
            _jtfs.jbbk = requst["jbbk"] == null ? _jtfs.jbbk : Convert.ToString(requst["jbbk"]);
            _jtfs.jbbk_yc = requst["jbbk_yc"] == null ? _jtfs.jbbk_yc : Convert.ToString(requst["jbbk_yc"]);
            _jtfs.ph = requst["ph"] == null ? _jtfs.ph : Convert.ToString(requst["ph"]);
            _jtfs.ph_yc = requst["ph_yc"] == null ? _jtfs.ph_yc : Convert.ToString(requst["ph_yc"]);
            _jtfs.gm = requst["gm"] == null ? _jtfs.gm : Convert.ToString(requst["gm"]);
            _jtfs.gm_yc = requst["gm_yc"] == null ? _jtfs.gm_yc : Convert.ToString(requst["gm_yc"]);
            _jtfs.xiong = requst["xiong"] == null ? _jtfs.xiong : Convert.ToString(requst["xiong"]);
            _jtfs.xiong_yc = requst["xiong_yc"] == null ? _jtfs.xiong_yc : Convert.ToString(requst["xiong_yc"]);
            _jtfs.jz = requst["jz"] == null ? _jtfs.jz : Convert.ToString(requst["jz"]);
            _jtfs.jz_yc = requst["jz_yc"] == null ? _jtfs.jz_yc : Convert.ToString(requst["jz_yc"]);
            _jtfs.jd = requst["jd"] == null ? _jtfs.jd : Convert.ToString(requst["jd"]);
            _jtfs.jd_yc = requst["jd_yc"] == null ? _jtfs.jd_yc : Convert.ToString(requst["jd_yc"]);
            _jtfs.db = requst["db"] == null ? _jtfs.db : Convert.ToString(requst["db"]);
            // dbcs and cncs are parsed as bytes, so values above 255 or below 0 throw
            // OverflowException. cnl is parsed as an Int32.
            if (!string.IsNullOrEmpty(requst["dbcs"]))
                _jtfs.dbcs = Convert.ToByte(requst["dbcs"]);
            if (!string.IsNullOrEmpty(requst["cnl"]))
                _jtfs.cnl = Convert.ToInt32(requst["cnl"]);
            if (!string.IsNullOrEmpty(requst["cncs"]))
                _jtfs.cncs = Convert.ToByte(requst["cncs"]);
            _jtfs.ot = requst["ot"] == null ? _jtfs.ot : Convert.ToString(requst["ot"]);
            // zz is taken as sent. The two detail fields keep request values only when zz is
            // exactly 有, and otherwise they are cleared, so stale details never survive a change
            // to any other answer.
            _jtfs.zz = requst["zz"];
            if (_jtfs.zz == "有")
            {
                _jtfs.zz_jgks = requst["zz_jgks"];
                _jtfs.zz_yy = requst["zz_yy"];
            }
            else
            {
                _jtfs.zz_jgks = string.Empty;
                _jtfs.zz_yy = string.Empty;
            }

            if (!string.IsNullOrEmpty(requst["yy_rq"]))
                _jtfs.yy_rq = JGeneral.JString.GMTToLocal(requst["yy_rq"]);
            // A numeric yy_dd is treated as a unit code and stored as that unit's mc name. If the
            // lookup finds nothing, the stored yy_dd is left unchanged. Empty or non-numeric input
            // is stored as typed, so free text and null can replace the value.
            if (!string.IsNullOrEmpty(requst["yy_dd"]) && IsNumberic(requst["yy_dd"]))
            {
                if (BusinessLogic.bDmxtgldwdm.GetModel(currentOperator.yhid, requst["yy_dd"] ) != null)
                    _jtfs.yy_dd = BusinessLogic.bDmxtgldwdm.GetModel(currentOperator.yhid, requst["yy_dd"]).mc;
            }
            else
            {
                _jtfs.yy_dd = requst["yy_dd"];
            }
            // The staff fields below (yy_ys, fsys, lrys) use the same rule: a numeric value is
            // resolved to the person's xm name, an unknown id keeps the old value, and other input
            // is stored as typed.
            if (!string.IsNullOrEmpty(requst["yy_ys"]) && IsNumberic(requst["yy_ys"]))
            {
                if (BusinessLogic.UnitPersonnelBll.GetModel(currentOperator.yhid, requst["yy_ys"]) != null)
                    _jtfs.yy_ys = BusinessLogic.UnitPersonnelBll.GetModel(currentOperator.yhid, requst["yy_ys"]).xm;
            }
            else
            {
                _jtfs.yy_ys = requst["yy_ys"];
            }
            _jtfs.yy_xinq = requst["yy_xinq"];
            if (!string.IsNullOrEmpty(requst["fsys"]) && IsNumberic(requst["fsys"]))
            {
                if (BusinessLogic.UnitPersonnelBll.GetModel(currentOperator.yhid, requst["fsys"]) != null)
                    _jtfs.fsys = BusinessLogic.UnitPersonnelBll.GetModel(currentOperator.yhid, requst["fsys"]).xm;
            }
            else
            {
                _jtfs.fsys = requst["fsys"];
            }
            // The raw unit id is always stored. The unit name is filled in only when the id
            // resolves, with no numeric check, so an unknown id leaves the previous fsdwmc next to
            // the new id.
            _jtfs.fsdwid = requst["fsdwid"];
            if (!string.IsNullOrEmpty(requst["fsdwid"]))
            {
                if (BusinessLogic.bDmxtgldwdm.GetModel(currentOperator.yhid, requst["fsdwid"]) != null)
                    _jtfs.fsdwmc = BusinessLogic.bDmxtgldwdm.GetModel(currentOperator.yhid, requst["fsdwid"]).mc;
            }

            if (!string.IsNullOrEmpty(requst["lrys"]) && IsNumberic(requst["lrys"]))
            {
                if (BusinessLogic.UnitPersonnelBll.GetModel(currentOperator.yhid, requst["lrys"]) != null)
                    _jtfs.lrys = BusinessLogic.UnitPersonnelBll.GetModel(currentOperator.yhid, requst["lrys"]).xm;
            }
            else
            {
                _jtfs.lrys = requst["lrys"];
            }
            _jtfs.lrdwid = requst["lrdwid"];
            if (!string.IsNullOrEmpty(requst["lrdwid"]))
            {
                if (BusinessLogic.bDmxtgldwdm.GetModel(currentOperator.yhid, requst["lrdwid"]) != null)
                    _jtfs.lrdwmc = BusinessLogic.bDmxtgldwdm.GetModel(currentOperator.yhid, requst["lrdwid"]).mc;
            }
            _jtfs.zd = requst["zd"];
            _jtfs.fsjg = requst["fsjg"];
            // Any non-empty aspf_bx value, whatever its content, counts as true.
            if (!string.IsNullOrEmpty(requst["aspf_bx"]))
                _jtfs.aspf_bx = true;
            else
                _jtfs.aspf_bx = false;

            // After every write, jw_jtfs_ysc is reset to false.
            _jtfs.jw_jtfs_ysc = false;
        }

        /// <summary>
        /// This is a soft delete: the row is updated rather than removed. Each refusal sets strMsg
        /// and skips the transaction, and the result is always returned through CallBackCode with
        /// the current strCode, strMsg and _json text.
        /// </summary>
        public string jtfsDelete()
        {
            ArrayList list = new ArrayList();
            ArrayList ListRz = new ArrayList();

            DataModels.HomeVisitRecord model = BusinessLogic.FamilyFeedingService.GetModel(currentOperator.yhid, requst["sjid"]);
            DataModels.ChildBasicInfo jbzlModel = BusinessLogic.ChildBasicBusiness.GetModel(currentOperator.yhid, requst["etid"]);
            // If the child record is closed (ja) or transferred (zc), the delete is blocked before
            // the visit record is even checked.
            if (jbzlModel != null && (jbzlModel.ja || jbzlModel.zc))
            {
                strMsg = "数据保存失败，儿童已结案或转出，不可操作其他业务";
            }
            else
            {
                if (model != null)
                {
                    // When AppCheckOperator denies the right, nothing further runs here, and
                    // strCode and strMsg carry whatever that check set.
                    if (BusinessLogic.bLoginCzy.AppCheckOperator(currentOperator, "sj_etbj_jbzl", "delete", ref strCode, ref strMsg))
                    {
                        if (model.dwid != currentOperator.dwid)
                        {
                            strMsg = "非本单位数据不能删除";
                        }
                        else
                        {
                            // zt = 1 marks the row as deleted. The deleting operator's id, name
                            // and time are recorded, and UpdateSql turns the model into a
                            // statement that is queued in list.
                            model.zt = 1;
                            model.scczyid = currentOperator.ryid;
                            model.scczyxm = currentOperator.xm;
                            model.scrq = DateTime.Now;
                            model.last_modified = DateTime.Now;
                            list.Add(BusinessLogic.FamilyFeedingService.UpdateSql(model));
                        }
                        // The transaction runs only if strMsg is still empty, which means the unit
                        // check above set no error.
                        if (string.IsNullOrEmpty(strMsg))
                        {
                            DbHelper.ExecuteSqlTran(list);
                            strCode = StatusCode._200;
                            strMsg = "数据删除成功";
                            //记录医学文档操作日志
                            Task t = new Task(() =>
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
                                    BusinessLogic.bRzexcption.WriteExcption("delete", ex, currentOperator);
                                }
                            });
                            t.Start();
                        }
                    }
                }
                else
                {
                    strMsg = "没有找到对应的家庭访视数据";
                }
            }
            // TrimEnd removes a trailing comma left by code that builds _json.
            return JString.CallBackCode(strCode, strMsg, "data", _json.ToString().TrimEnd(','));
        }

        /// <summary>
        /// Each failed check appends its message with no separator, so the result is the
        /// concatenated messages or "" when everything passes. b selects the extra checks: a
        /// same-day duplicate search when true, and unit and creator ownership checks when false.
        /// </summary>
        private string jtfsVal(bool b, DataModels.ChildRecord xse, DataModels.HomeVisitRecord model)
        {
            System.Text.StringBuilder sb = new System.Text.StringBuilder();

            // The day count from csrq to fsrq must be 27 or less. For example, a count of 30 adds
            // the message, while a count of 27 passes.
            if (BusinessLogic.ChildBasicBusiness.getTotalDays(xse.csrq, model.fsrq) > 27)
            {
                sb.Append("新生儿家庭访视规定是在出生后27天内的");
            }

            if (model.fsrq == eroStandComm.DefaultValue.DefaultValueForNullDate)
            {
                sb.Append("访视日期不能为空!");
            }

            if (string.IsNullOrEmpty(model.fsfs_mc))
            {
                sb.Append("访视方式不能为空!");
            }

            // A negative Compare result means fsrq is later than the current time.
            if (DateTime.Compare(DateTime.Now, model.fsrq) < 0)
            {
                sb.Append("访视日期不能大于当前日期!");
            }
            // An appointment date is checked only when one is set, that is, when yy_rq differs
            // from the null-date default. The date must then be later than the current moment, and
            // an earlier one adds the first message.
            if (model.yy_rq != eroStandComm.DefaultValue.DefaultValueForNullDate)
            {
                if (DateTime.Compare(DateTime.Now, model.yy_rq) > 0)
                {
                    sb.Append("预约日期不能小于当前日期!");
                }
                if (DateTime.Compare(DateTime.Now, model.yy_rq) == 0)
                {
                    sb.Append("预约日期不能等于当前日期!");
                }
            }
            // The duplicate search runs only when b is true and no earlier message was added. This
            // avoids querying with a record that already failed validation.
            if (b && string.IsNullOrEmpty(sb.ToString()))
            {
                // Single quotes in etid are doubled to keep it inside the SQL literal. Style 120
                // truncated to 10 characters compares only the yyyy-MM-dd part, so any stored
                // visit for the same child on the same calendar day counts as a duplicate.
                List<DataModels.HomeVisitRecord> jtfsList = BusinessLogic.FamilyFeedingService.GetModelFilter(currentOperator.yhid, " and etid='" + (model.etid ?? string.Empty).Replace("'", "''") + "' and Convert(varchar(10),fsrq,120) =Convert(varchar(10),'" + model.fsrq.ToString("yyyy-MM-dd", System.Globalization.CultureInfo.InvariantCulture) + "',120)");
                if (jtfsList.Count > 0)
                {
                    sb.Append("该日已有随访信息存在!");
                }
            }

            if (!b)
            {
                // When b is false, both checks run independently, so a record from another unit
                // entered by another operator gets both messages.
                if (!BusinessLogic.bLoginCzy.checkGxdw(currentOperator, model.dwid))
                {
                    sb.Append("非本单位(辖区单位)数据不能修改");
                }
                if (model.cjczyid != currentOperator.czyid)
                {
                    sb.Append("非该操作员录入数据不能修改");
                }
            }

            return sb.ToString();
        }

        /// <summary>
        /// The regex accepts an optional sign, digits, one optional dot and more digits. "12", "-3"
        /// and "1.5" match, and so do "", "+" and ".", because every part is optional. Callers
        /// above test for empty first.
        /// </summary>
        private bool IsNumberic(string value)
        {
            return System.Text.RegularExpressions.Regex.IsMatch(value, "^[+-]?\\d*[.]?\\d*$");
        }
    }
}
