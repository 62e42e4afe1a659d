/*
 * Handles requests for kindergarten profiles and for health-guidance content in the partial class
 * sj_etbj_jtet, reading form values from requst and the signed-in user from currentOperator. Each
 * public method sets the shared strCode and strMsg fields, often appends to _json, and returns
 * them through JString.CallBackCode, so a caught exception gives a response of the same shape as a
 * success. TyyglSave writes a profile or creates a center school, and tyyRead turns a stored
 * profile back into form values. The two agree that DefaultValue sentinel numbers mean blank and
 * that booleans travel as 是 or 否. Profile edits and deletes need an AppCheckOperator right and a
 * matching dwid, and a delete only sets zt to 1; the health-guidance methods read and change
 * dm_jtet_bjzd rows scoped by yhid.
 */
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System;
using System.Collections;
using System.Data;
using System.Text;
using System.Web;
using System.Web.SessionState;
using JGeneral;
using eroStandComm;
using System.Runtime.Serialization.Json;
using JDBGeneral;
using DataModels;
using BusinessLogic;

namespace AppEtbj 
{
    public partial class sj_etbj_jtet
    {
        #region 托幼
        /// <summary>
        /// 托幼信息保存
        /// </summary>
        /// <returns></returns>
        public string TyyglSave()
        {
            // Dispatches on lb: "tyjggl" saves a kindergarten profile and "zxxx" creates a center
            // school, while any other value does no work and returns the current strCode and
            // strMsg.
            try
            {
                string lb = requst["lb"];
                if (lb == "tyjggl")
                {
                    #region 托幼概况
                    // An empty yeyid means a new record; a non-empty one names the record to
                    // update.
                    string pkid = requst["yeyid"];
                    sj_jtet_yey model = new sj_jtet_yey();
                    bool newModel = false;
                    // A new record takes its owner fields dwid and yhid and its creator from
                    // currentOperator; the dwid later decides who may edit or delete it.
                    if (string.IsNullOrWhiteSpace(pkid))
                    {
                        model.sj = string.Empty;
                        model.dwid = currentOperator.dwid;
                        model.yhid = currentOperator.yhid;
                        model.cjczyid = currentOperator.czyid;
                        model.cjczyxm = currentOperator.xm; 
                        newModel = true;
                    }
                    else
                    {
                        // model is cleared so that a failed permission check or a missing record
                        // leaves it null, skipping the whole save block below and leaving strCode
                        // and strMsg as AppCheckOperator set them.
                        model = null;
                        if (bLoginCzy.AppCheckOperator(currentOperator, "sj_jtet_yey", "edit", ref strCode, ref strMsg))
                        {
                            strMsg = String.Empty;
                            model = bSjjtetyey.GetModel(currentOperator.yhid, pkid);
                        }
                        // A record owned by another dwid is rejected even after the permission
                        // check has passed.
                        if (model != null && model.dwid != currentOperator.dwid)
                        {
                            strMsg = "非本单位数据不能修改！";
                            model = null;
                        }
                        if (model != null)
                        {
                            // Only updates get the updater name and time; the creator fields
                            // loaded with the record stay as they were.
                            model.gxczyxm = currentOperator.xm;
                            model.gxrq = DateTime.Now;
                        }
                    }
                    if (model != null)
                    {
                        ArrayList sqlArray = new ArrayList();
                        // nf, ty, zt and last_modified are overwritten on both insert and update,
                        // so an update resets zt to 0 and sets nf to the current year.
                        model.nf = DateTime.Now.Year.ToString();//年份
                        model.ty = false;
                        model.zt = 0;
                        model.last_modified = DateTime.Now;
                        // For new records this relies on strMsg being empty on entry; for edits it
                        // is empty only after the permission and dwid checks have passed.
                        if (string.IsNullOrWhiteSpace(strMsg))
                        {
                            // On edit this is the same id that loaded the record; on insert it is
                            // empty, and a new id is generated from the region in gsd_dqid.
                            model.yeyid = requst["yeyid"];
                            if (string.IsNullOrWhiteSpace(model.yeyid))
                            {
                                model.yeyid = GetYeyid(RegionBusiness.GetDqid(requst["gsd_dqid"]));
                            }
                            // bm is kept equal to yeyid on every save.
                            model.bm = model.yeyid;
                            model.mc = requst["mc"];
                            model.gsdwid_zxxx = requst["gsdwid_zxxx"];//所属中心学校
                            // The center school name gszxxx is copied from dm_zxxx only when the
                            // id resolves; otherwise gszxxx is left unchanged.
                            dm_zxxx mzxxx = bDmzxxx.GetModel(currentOperator.yhid, model.gsdwid_zxxx);
                            if (mzxxx != null)
                            {
                                model.gszxxx = mzxxx.mc;
                            }
                            // The raw gsd_arrdqid value is stored as given, and the value
                            // RegionBusiness.GetDqid returns for it is stored as gsd_dqid and used
                            // for the lookup; the display name dqfhmc is filled only when the
                            // region is found.
                            model.gsd_arrdqid = requst["gsd_arrdqid"];
                            string gsdDqid = RegionBusiness.GetDqid(requst["gsd_arrdqid"]);
                            model.gsd_dqid = gsdDqid;
                            AdminRegion gsdxzdq = RegionBusiness.GetModel(currentOperator.yhid, gsdDqid);
                            if (gsdxzdq != null)
                            {
                                model.gsd_dqfhmc = gsdxzdq.dqfhmc;
                            }
                            model.mc_jc = requst["mc_jc"];
                            model.pybm = requst["pybm"];
                            // The xdz fields follow the same pattern as the gsd fields above: raw
                            // value, derived dqid, and a display name only when the region exists.
                            model.xdz_arrdqid = requst["xdz_arrdqid"];
                            string xdzDqid = RegionBusiness.GetDqid(requst["xdz_arrdqid"]);
                            model.xdz_dqid = xdzDqid;
                            AdminRegion xdzxzdq = RegionBusiness.GetModel(currentOperator.yhid, xdzDqid);
                            if (xdzxzdq != null)
                            {
                                model.xdz_dqfhmc = xdzxzdq.dqfhmc;
                            }
                            model.zzjgdm = requst["zzjgdm"];
                            model.frdb = requst["frdb"];//负责人姓名-法人代表
                            model.lxr = requst["lxr"];
                            // lxdh is stored as an empty string rather than null when the form
                            // omits it.
                            if (!string.IsNullOrEmpty(requst["lxdh"]))
                                model.lxdh = requst["lxdh"];
                            else
                                model.lxdh = string.Empty;
                            model.jbqk_lb = requst["jbqk_lb"];
                            model.jb = requst["jb"];
                            model.gsdwid_wsfwzx = requst["gsdwid_wsfwzx"];//卫生服务中心
                            model.cjfl = requst["cjfl"];
                            model.xz = requst["xz"];
                            // "是" gives true and "否" gives false; any other value, including a
                            // missing one, leaves the field as it was, which for an update is the
                            // stored value. The other yes/no fields below follow the same rule.
                            if (requst["wsbjhgdw"] == "是")
                            {
                                model.wsbjhgdw = true;
                            }
                            else if (requst["wsbjhgdw"] == "否")
                            {
                                model.wsbjhgdw = false;
                            }
                            // Blank numeric fields are stored as DefaultValue sentinels rather
                            // than zero, so a real 0 and "not entered" stay distinct; tyyRead
                            // turns the sentinels back into empty strings. Text that is not a
                            // number makes Convert throw, and the catch reports that message with
                            // nothing written.
                            if (!string.IsNullOrWhiteSpace(requst["bjsmj"]))
                                model.bjsmj = Convert.ToDecimal(requst["bjsmj"]);
                            else
                                model.bjsmj = DefaultValue.DefaultValueForDecimal;
                            if (requst["bjssbqq"] == "是")
                            {
                                model.bjssbqq = true;
                            }
                            else if (requst["bjssbqq"] == "否")
                            {
                                model.bjssbqq = false;
                            }
                            if (!string.IsNullOrWhiteSpace(requst["wsbjtzs"]))
                            {
                                // Convert.ToByte accepts only 0 to 255; an input of "300" throws
                                // OverflowException, which ends the save before any SQL runs.
                                model.wsbjtzs = Convert.ToByte(requst["wsbjtzs"]);
                            }
                            else
                                model.wsbjtzs = DefaultValue.DefaultValueForByte;
                            if (!string.IsNullOrWhiteSpace(requst["sqtb"]))
                            {
                                model.sqtb = Convert.ToInt32(requst["sqtb"]);
                            }
                            else
                                model.sqtb = DefaultValue.DefaultValueForInt;
                            if (requst["wsbjzdjq"] == "是")
                            {
                                model.wsbjzdjq = true;
                            }
                            else if (requst["wsbjzdjq"] == "否")
                            {
                                model.wsbjzdjq = false;
                            }
                            if (requst["yygl_ssdcfx"] == "是")
                            {
                                model.yygl_ssdcfx = true;
                            }
                            else if (requst["yygl_ssdcfx"] == "否")
                            {
                                model.yygl_ssdcfx = false;
                            }
                            if (requst["yygl_dlss"] == "是")
                            {
                                model.yygl_dlss = true;
                            }
                            else if (requst["yygl_dlss"] == "否")
                            {
                                model.yygl_dlss = false;
                            }
                            if (!string.IsNullOrWhiteSpace(requst["bans"]))
                                model.bans = Convert.ToByte(requst["bans"]);
                            else
                                model.bans = DefaultValue.DefaultValueForByte;
                            if (!string.IsNullOrWhiteSpace(requst["rs_zgzs"]))
                                model.rs_zgzs = Convert.ToByte(requst["rs_zgzs"]);
                            else
                                model.rs_zgzs = DefaultValue.DefaultValueForByte;
                            if (!string.IsNullOrWhiteSpace(requst["rs_yz"]))
                                model.rs_yz = Convert.ToByte(requst["rs_yz"]);
                            else
                                model.rs_yz = DefaultValue.DefaultValueForByte;
                            // rs_js has no else branch, so a blank value leaves the field as it
                            // was instead of writing a sentinel; tyyRead passes it through as
                            // serialized.
                            if (!string.IsNullOrWhiteSpace(requst["rs_js"]))
                                model.rs_js = Convert.ToByte(requst["rs_js"]);
                            if (!string.IsNullOrWhiteSpace(requst["rs_byy"]))
                                model.rs_byy = Convert.ToByte(requst["rs_byy"]);
                            else
                                model.rs_byy = DefaultValue.DefaultValueForByte;
                            if (!string.IsNullOrWhiteSpace(requst["rs_bjy"]))
                                model.rs_bjy = Convert.ToByte(requst["rs_bjy"]);
                            else
                                model.rs_bjy = DefaultValue.DefaultValueForInt;
                            if (!string.IsNullOrWhiteSpace(requst["rs_csy"]))
                                model.rs_csy = Convert.ToByte(requst["rs_csy"]);
                            else
                                model.rs_csy = DefaultValue.DefaultValueForByte;
                            if (!string.IsNullOrWhiteSpace(requst["rs_qt"]))
                                model.rs_qt = Convert.ToByte(requst["rs_qt"]);
                            else
                                model.rs_qt = DefaultValue.DefaultValueForByte;
                            if (!string.IsNullOrWhiteSpace(requst["rs_sgz"]))
                                model.rs_sgz = Convert.ToByte(requst["rs_sgz"]);
                            else
                                model.rs_sgz = DefaultValue.DefaultValueForInt;
                            if (!string.IsNullOrWhiteSpace(requst["rs_whcd_bk"]))
                                model.rs_whcd_bk = Convert.ToByte(requst["rs_whcd_bk"]);
                            else
                                model.rs_whcd_bk = DefaultValue.DefaultValueForByte;
                            if (!string.IsNullOrWhiteSpace(requst["rs_whcd_dz"]))
                                model.rs_whcd_dz = Convert.ToByte(requst["rs_whcd_dz"]);
                            else
                                model.rs_whcd_dz = DefaultValue.DefaultValueForByte;
                            if (!string.IsNullOrWhiteSpace(requst["rs_whcd_gz"]))
                                model.rs_whcd_gz = Convert.ToByte(requst["rs_whcd_gz"]);
                            else
                                model.rs_whcd_gz = DefaultValue.DefaultValueForByte;
                            if (!string.IsNullOrWhiteSpace(requst["rs_whcd_cz"]))
                                model.rs_whcd_cz = Convert.ToByte(requst["rs_whcd_cz"]);
                            else
                                model.rs_whcd_cz = DefaultValue.DefaultValueForByte;
                            if (!string.IsNullOrWhiteSpace(requst["pjnl"]))
                                model.pjnl = Convert.ToByte(requst["pjnl"]);
                            else
                                model.pjnl = DefaultValue.DefaultValueForByte;
                            if (!string.IsNullOrWhiteSpace(requst["bjys_zz"]))
                                model.bjys_zz = Convert.ToByte(requst["bjys_zz"]);
                            else
                                model.bjys_zz = DefaultValue.DefaultValueForByte;
                            if (!string.IsNullOrWhiteSpace(requst["bjys_jz"]))
                                model.bjys_jz = Convert.ToByte(requst["bjys_jz"]);
                            else
                                model.bjys_jz = DefaultValue.DefaultValueForByte;
                            // The zyet_ fields are parsed with Convert.ToInt32, so unlike the
                            // byte-sized rs_ fields they accept values above 255.
                            if (!string.IsNullOrWhiteSpace(requst["zyet_zs"]))
                                model.zyet_zs = Convert.ToInt32(requst["zyet_zs"]);
                            else
                                model.zyet_zs = DefaultValue.DefaultValueForInt;
                            if (!string.IsNullOrWhiteSpace(requst["zyet_02"]))
                                model.zyet_02 = Convert.ToInt32(requst["zyet_02"]);
                            else
                                model.zyet_02 = DefaultValue.DefaultValueForInt;
                            if (!string.IsNullOrWhiteSpace(requst["zyet_23"]))
                                model.zyet_23 = Convert.ToInt32(requst["zyet_23"]);
                            else
                                model.zyet_23 = DefaultValue.DefaultValueForInt;
                            if (!string.IsNullOrWhiteSpace(requst["zyet_34"]))
                                model.zyet_34 = Convert.ToInt32(requst["zyet_34"]);
                            else
                                model.zyet_34 = DefaultValue.DefaultValueForInt;
                            if (!string.IsNullOrWhiteSpace(requst["zyet_45"]))
                                model.zyet_45 = Convert.ToInt32(requst["zyet_45"]);
                            else
                                model.zyet_45 = DefaultValue.DefaultValueForInt;
                            if (!string.IsNullOrWhiteSpace(requst["zyet_56"]))
                                model.zyet_56 = Convert.ToInt32(requst["zyet_56"]);
                            else
                                model.zyet_56 = DefaultValue.DefaultValueForInt;
                            if (!string.IsNullOrWhiteSpace(requst["zyet_6"]))
                                model.zyet_6 = Convert.ToInt32(requst["zyet_6"]);
                            else
                                model.zyet_6 = DefaultValue.DefaultValueForInt;
                            model.ksbj = requst["ksbj"];
                            // A new record produces an insert statement and an existing one an
                            // update; either way the single statement runs in one transaction
                            // through ExecuteSqlTran.
                            if (newModel)
                                sqlArray.Add(bSjjtetyey.AddSql(model));
                            else
                                sqlArray.Add(bSjjtetyey.UpdateSql(model));
                            DbHelper.ExecuteSqlTran(sqlArray);
                            // Returns yeyid so that a client saving a new record learns the
                            // generated id; the doubled braces in the format string produce
                            // literal { and }.
                            _json.AppendFormat("{{\"yeyid\":\"{0}\"}}", model.yeyid);
                            strCode = StatusCode._200;
                            strMsg = "数据保存成功！";
                        }
                    }
                    #endregion
                }
                else if (lb == "zxxx")
                {
                    #region 中心学校
                    // dqid comes from gsd_dqid through RegionBusiness.GetDqid, and both it and mc
                    // must be non-blank before anything is queried.
                    string dqid = RegionBusiness.GetDqid(requst["gsd_dqid"]); ;
                    string mc = requst["mc"];
                    if (string.IsNullOrWhiteSpace(dqid) || string.IsNullOrWhiteSpace(mc))
                    {
                        strMsg = "中心学校名称为空";
                    }
                    else
                    {
                        // The duplicate check counts only active rows (zt=0) with the same name in
                        // the same region; SqlLiteral doubles quotes so that a name such as a'b
                        // stays inside the literal.
                        object oExistId = DbHelper.GetSingle("select top 1 zxxxid from " + DbHelper._ET + ".dbo.dm_zxxx where mc ='" + SqlLiteral(mc) + "' and dqid = '" + SqlLiteral(dqid) + "' and zt=0");
                        if (oExistId != null)
                        {
                            strMsg = "该地区已存在同名的中心学校，请确认！";
                        }
                        else
                        {
                            // CreateCenterSchool inserts at once, and the new zxxxid and the name
                            // go back to the client; strMsg is left unchanged on this path.
                            dm_zxxx mzxxx = CreateCenterSchool(mc, dqid);
                            _json.AppendFormat("{{\"zxxxid\":\"{0}\",\"mc\":\"{1}\"}}", mzxxx.zxxxid, mc);
                            strCode = StatusCode._200;
                        }
                    }
                    #endregion
                }
            }
            catch (Exception exp)
            {
                // Any exception, including conversion errors and database failures, lands here;
                // strCode is not reset, so it keeps whatever value it had when the exception was
                // thrown.
                strMsg = JString.ReplaceAll(exp.Message.ToString());
            }
            // TrimEnd removes a trailing comma from _json before it is wrapped as the data member.
            return JGeneral.JString.CallBackCode(strCode, strMsg, "data", _json.ToString().TrimEnd(',')); ;
        }

        /// <summary>
        /// 托幼信息删除
        /// </summary>
        /// <returns></returns>
        public string tyyglDelete()
        {
            try
            {
                // Deletion needs the "delete" right on sj_jtet_yey; when that is missing,
                // AppCheckOperator's code and message are returned unchanged.
                if (bLoginCzy.AppCheckOperator(currentOperator, "sj_jtet_yey", "delete", ref strCode, ref strMsg))
                {
                    strMsg = String.Empty;
                    string yeyid = requst["yeyid"];
                    // A missing yeyid and an unknown yeyid give different messages, so a bad
                    // request can be told apart from a stale id.
                    if (!string.IsNullOrEmpty(yeyid))
                    {
                        sj_jtet_yey model = bSjjtetyey.GetModel(currentOperator.yhid, yeyid);
                        if (model != null)
                        {
                            // Only the owning dwid may delete, the same rule TyyglSave applies to
                            // edits.
                            if (model.dwid != currentOperator.dwid)
                            {
                                strMsg = "非本单位数据不能删除！";
                            }
                            else
                            {
                                ArrayList sqlArray = new ArrayList();
                                // Deletion is soft: zt becomes 1 and the row is rewritten with
                                // UpdateSql, while a log entry from bRzsjjtetyey joins the same
                                // batch.
                                model.zt = 1;
                                sqlArray.Add(bSjjtetyey.UpdateSql(model));
                                sqlArray.Add(bRzsjjtetyey.WrieteRzSql(model, currentOperator, "delete", "幼儿园删除"));
                                // The batch first goes to ExecuteSqlTranVal with strMsg by
                                // reference. Only when that returns true is the same batch run by
                                // ExecuteSqlTran and success reported; otherwise strMsg keeps what
                                // ExecuteSqlTranVal left in it.
                                if (DbHelper.ExecuteSqlTranVal(sqlArray, ref strMsg))
                                {
                                    DbHelper.ExecuteSqlTran(sqlArray);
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
            catch (Exception exp)
            {
                strMsg = JString.ReplaceAll(exp.Message);
            }
            // data is always an empty array here; the outcome is carried only by strCode and
            // strMsg.
            return JGeneral.JString.CallBackCode(strCode, strMsg, "data", "[]"); ;
        }

        #region 私有方法

        /// <summary>
        /// Builds the next yeyid for a region as a 9-character prefix taken from dqid plus a
        /// two-digit sequence. For dqid "1234567" the prefix is "123456700"; when GetSingle returns
        /// null the result is "12345670001", and a maximum of "12345670007" gives suffix 7+1 and
        /// the result "12345670008".
        /// </summary>
        private string GetYeyid(string dqid)
        {
            string Yeyid = string.Empty;
            // Longer region ids are cut to 9 characters and shorter ones padded with '0', so every
            // prefix has exactly 9 characters; a null dqid throws at the Length call.
            if (dqid.Length > 9)
            {
                dqid = dqid.Substring(0, 9);
            }
            else
            {
                dqid = dqid.PadRight(9, '0');
            }
            // max() compares the ids as text, which yields the numerically largest suffix while
            // all matching ids have the same length.
            object oExsitDm = DbHelper.GetSingle("select max(yeyid) from " + DbHelper._ET + ".dbo.sj_jtet_yey where  yeyid like '" + SqlLiteral(dqid) + "%'");
            if (oExsitDm == null)
            {
                Yeyid = dqid + "01";
            }
            else
            {
                // Replace strips the prefix and Convert.ToInt16 parses the digits left over;
                // PadLeft keeps at least two digits, so 9+1 becomes "10", while 99+1 becomes "100"
                // and gives a longer id.
                Yeyid = dqid + (Convert.ToInt16((oExsitDm.ToString()).Replace(dqid, "")) + 1).ToString().PadLeft(2, '0');
            }
            return Yeyid;
        }

        /// <summary>
        /// Inserts a new top-level center school (zxxxid_f "-1") for a region and returns it. dm
        /// and zxxxid hold the same code: the whole dqid plus a three-digit sequence one above the
        /// largest active dm whose zxxxid starts with the first 9 characters of dqid.
        /// </summary>
        private dm_zxxx CreateCenterSchool(string mc, string dqid)
        {
            dm_zxxx zxxx = new dm_zxxx();
            zxxx.mc = mc;
            zxxx.zxxxid_f = "-1";
            // dqid must have at least 9 characters; a shorter one makes Substring throw, which
            // TyyglSave's catch turns into the error message.
            string dqid9 = dqid.Substring(0, 9);
            // When GetSingle returns null, the first code is dqid followed by "001".
            object oExsitDm = DbHelper.GetSingle("select max(dm) from  " + DbHelper._ET + ".dbo.dm_zxxx where zxxxid like '" + SqlLiteral(dqid9) + "%' and zt=0");
            if (oExsitDm == null)
            {
                zxxx.dm = dqid + "001";
            }
            else
            {
                // With dqid "123456789", a maximum dm of "123456789004" loses the prefix to leave
                // "004", which parses as 4, becomes 5 and is padded to "005", giving
                // "123456789005". The prefix stripped is dqid9 while the new code starts with the
                // whole dqid, and the two agree when dqid is exactly 9 characters.
                zxxx.dm = dqid + (Convert.ToInt32((oExsitDm.ToString().Replace(dqid9, ""))) + 1).ToString().PadLeft(3, '0');
            }
            zxxx.yhid = currentOperator.yhid;
            zxxx.zxxxid = zxxx.dm;
            // pybm is derived from the name by JString.GetChineseSpell, and dqid is stored as the
            // 9-character prefix used by the lookup above.
            zxxx.pybm = JGeneral.JString.GetChineseSpell(zxxx.mc);
            zxxx.dqid = dqid9;
            zxxx.bbh = DateTime.Now;
            zxxx.dwid = currentOperator.dwid;
            zxxx.zt = 0;
            zxxx.last_modified = DateTime.Now;
            // The statement from bDmzxxx.InsertUpdateSqlForValue runs at once on its own, not
            // inside any transaction of the caller.
            string insertsql = bDmzxxx.InsertUpdateSqlForValue(zxxx);
            DbHelper.ExecuteSql(insertsql);
            return zxxx;
        }

        /// <summary>
        /// Doubles each single quote so the text can sit inside a '...' SQL literal; for example
        /// a'b becomes a''b. A null input returns null, and concatenating null into a query adds
        /// nothing, which yields ''.
        /// </summary>
        private static string SqlLiteral(string value)
        {
            return value == null ? null : value.Replace("'", "''");
        }
        #endregion

        /// <summary>
        /// 托幼数据
        /// </summary>
        /// <returns></returns>
        public string tyyRead()
        {
            // Loads one profile by yeyid for the current yhid and reshapes it into the form values
            // that TyyglSave reads back.
            try
            {
                var yeyid = requst["yeyid"];
                var o = new JObject();
                var model = bSjjtetyey.GetModel(currentOperator.yhid, yeyid);
                // When no record is found, o stays an empty JObject and the response still reports
                // success with {} as data, provided strMsg was empty on entry.
                if (model != null)
                {
                    // The model is serialized with JsonHelper and parsed again so that single
                    // properties can be replaced.
                    o = JObject.Parse(JsonHelper.SerializeObject(model));
                    #region 处理数据问题
                    // Each property is removed before being added again because JObject.Add throws
                    // when the name already exists; the re-added property moves to the end of the
                    // object. A sentinel value becomes "", so a field left blank on save comes
                    // back blank rather than as the sentinel number.
                    o.Remove("bjsmj");
                    if (model.bjsmj != DefaultValue.DefaultValueForDecimal)
                        o.Add("bjsmj", model.bjsmj);
                    else
                        o.Add("bjsmj", "");
                    o.Remove("wsbjtzs");
                    if (model.wsbjtzs != DefaultValue.DefaultValueForByte)
                        o.Add("wsbjtzs", model.wsbjtzs);
                    else
                        o.Add("wsbjtzs", "");
                    o.Remove("sqtb");
                    if (model.sqtb != DefaultValue.DefaultValueForInt)
                        o.Add("sqtb", model.sqtb);
                    else
                        o.Add("sqtb", "");
                    o.Remove("bans");
                    if (model.bans != DefaultValue.DefaultValueForByte)
                        o.Add("bans", model.bans);
                    else
                        o.Add("bans", "");
                    o.Remove("rs_zgzs");
                    if (model.rs_zgzs != DefaultValue.DefaultValueForByte)
                        o.Add("rs_zgzs", model.rs_zgzs);
                    else
                        o.Add("rs_zgzs", "");
                    o.Remove("rs_yz");
                    if (model.rs_yz != DefaultValue.DefaultValueForByte)
                        o.Add("rs_yz", model.rs_yz);
                    else
                        o.Add("rs_yz", "");
                    // rs_bjy and rs_sgz are compared with DefaultValueForInt, the sentinel
                    // TyyglSave writes for them when they are blank.
                    o.Remove("rs_bjy");
                    if (model.rs_bjy != DefaultValue.DefaultValueForInt)
                        o.Add("rs_bjy", model.rs_bjy);
                    else
                        o.Add("rs_bjy", "");
                    o.Remove("rs_csy");
                    if (model.rs_csy != DefaultValue.DefaultValueForByte)
                        o.Add("rs_csy", model.rs_csy);
                    else
                        o.Add("rs_csy", "");
                    o.Remove("rs_qt");
                    if (model.rs_qt != DefaultValue.DefaultValueForByte)
                        o.Add("rs_qt", model.rs_qt);
                    else
                        o.Add("rs_qt", "");
                    o.Remove("rs_sgz");
                    if (model.rs_sgz != DefaultValue.DefaultValueForInt)
                        o.Add("rs_sgz", model.rs_sgz);
                    else
                        o.Add("rs_sgz", "");
                    o.Remove("rs_whcd_bk");
                    if (model.rs_whcd_bk != DefaultValue.DefaultValueForByte)
                        o.Add("rs_whcd_bk", model.rs_whcd_bk);
                    else
                        o.Add("rs_whcd_bk", "");
                    o.Remove("rs_whcd_dz");
                    if (model.rs_whcd_dz != DefaultValue.DefaultValueForByte)
                        o.Add("rs_whcd_dz", model.rs_whcd_dz);
                    else
                        o.Add("rs_whcd_dz", "");
                    o.Remove("rs_whcd_gz");
                    if (model.rs_whcd_gz != DefaultValue.DefaultValueForByte)
                        o.Add("rs_whcd_gz", model.rs_whcd_gz);
                    else
                        o.Add("rs_whcd_gz", "");
                    o.Remove("rs_whcd_cz");
                    if (model.rs_whcd_cz != DefaultValue.DefaultValueForByte)
                        o.Add("rs_whcd_cz", model.rs_whcd_cz);
                    else
                        o.Add("rs_whcd_cz", "");
                    o.Remove("pjnl");
                    if (model.pjnl != DefaultValue.DefaultValueForByte)
                        o.Add("pjnl", model.pjnl);
                    else
                        o.Add("pjnl", "");
                    o.Remove("bjys_zz");
                    if (model.bjys_zz != DefaultValue.DefaultValueForByte)
                        o.Add("bjys_zz", model.bjys_zz);
                    else
                        o.Add("bjys_zz", "");
                    o.Remove("bjys_jz");
                    if (model.bjys_jz != DefaultValue.DefaultValueForByte)
                        o.Add("bjys_jz", model.bjys_jz);
                    else
                        o.Add("bjys_jz", "");
                    o.Remove("zyet_zs");
                    if (model.zyet_zs != DefaultValue.DefaultValueForInt)
                        o.Add("zyet_zs", model.zyet_zs);
                    else
                        o.Add("zyet_zs", "");
                    o.Remove("zyet_02");
                    if (model.zyet_02 != DefaultValue.DefaultValueForInt)
                        o.Add("zyet_02", model.zyet_02);
                    else
                        o.Add("zyet_02", "");
                    o.Remove("zyet_23");
                    if (model.zyet_23 != DefaultValue.DefaultValueForInt)
                        o.Add("zyet_23", model.zyet_23);
                    else
                        o.Add("zyet_23", "");
                    o.Remove("zyet_34");
                    if (model.zyet_34 != DefaultValue.DefaultValueForInt)
                        o.Add("zyet_34", model.zyet_34);
                    else
                        o.Add("zyet_34", "");
                    o.Remove("zyet_45");
                    if (model.zyet_45 != DefaultValue.DefaultValueForInt)
                        o.Add("zyet_45", model.zyet_45);
                    else
                        o.Add("zyet_45", "");
                    o.Remove("zyet_56");
                    if (model.zyet_56 != DefaultValue.DefaultValueForInt)
                        o.Add("zyet_56", model.zyet_56);
                    else
                        o.Add("zyet_56", "");
                    o.Remove("zyet_6");
                    if (model.zyet_6 != DefaultValue.DefaultValueForInt)
                        o.Add("zyet_6", model.zyet_6);
                    else
                        o.Add("zyet_6", "");
                    // Booleans go back as 是 or 否, the only two values TyyglSave maps to true and
                    // false.
                    o.Remove("wsbjhgdw");
                    if (model.wsbjhgdw)
                    {
                        o.Add("wsbjhgdw", "是");
                    }
                    else
                    {
                        o.Add("wsbjhgdw", "否");
                    }
                    o.Remove("bjssbqq");
                    if (model.bjssbqq)
                    {
                        o.Add("bjssbqq", "是");
                    }
                    else
                    {
                        o.Add("bjssbqq", "否");
                    }
                    o.Remove("wsbjzdjq");
                    if (model.wsbjzdjq)
                    {
                        o.Add("wsbjzdjq", "是");
                    }
                    else
                    {
                        o.Add("wsbjzdjq", "否");
                    }
                    o.Remove("yygl_ssdcfx");
                    if (model.yygl_ssdcfx)
                    {
                        o.Add("yygl_ssdcfx", "是");
                    }
                    else
                    {
                        o.Add("yygl_ssdcfx", "否");
                    }
                    o.Remove("yygl_dlss");
                    if (model.yygl_dlss)
                    {
                        o.Add("yygl_dlss", "是");
                    }
                    else
                    {
                        o.Add("yygl_dlss", "否");
                    }
                    #endregion
                }
                if (string.IsNullOrEmpty(strMsg))
                {
                    strCode = StatusCode._200;
                    strMsg = "数据读取成功";
                    // o is serialized again so that the data member holds the adjusted object.
                    _json.Append(JsonHelper.SerializeObject(o));
                }
            }
            catch (Exception err)
            {
                strMsg = JString.ReplaceAll(err.Message.ToString());
            }
            return JGeneral.JString.CallBackCode(strCode, strMsg, "data", _json.ToString().TrimEnd(','));
        }
        #endregion

        #region 健康指导

        /// <summary>
        /// 健康指导内容
        /// </summary>
        /// <returns></returns>
        public string JkzdTree()
        {
            // Wraps the nodes from BuildHealthTreeNodes in one root node with an empty key and
            // state "open", giving a one-element JSON array for a tree control.
            try
            {
                // BuildHealthTreeNodes ends every node with a comma, so Trim(',') removes the last
                // one before the list is closed; the comma after the root is trimmed again at
                // return.
                _json.AppendFormat("{{\"title\":\"{0}\",\"key\":\"{1}\",\"state\":\"{2}\",\"children\":{3}}},",
                            "健康指导内容", "", "open", "[" + BuildHealthTreeNodes().Trim(',') + "]");
                // An exception inside BuildHealthTreeNodes is caught there, so this line still
                // runs and reports success with whatever nodes were built before the failure.
                strCode = StatusCode._200;
                strMsg = "数据获取成功！";
            }
            catch (Exception exp)
            {
                strMsg = JString.ReplaceAll(exp.Message);
            }
            return JGeneral.JString.CallBackCode(strCode, strMsg, "data", "[" + _json.ToString().Trim(',') + "]");
        }

        /// <summary>
        /// 根据当前用户读取健康指导内容的树节点。
        /// </summary>
        /// <returns></returns>
        private string BuildHealthTreeNodes()
        {
            // Reads the rows with sjid above 500 for the current yhid and emits each as a leaf
            // node titled by bh and keyed by sjid, with an empty pid.
            StringBuilder temp = new StringBuilder();
            try
            {
                DataTable dt = DbHelper.Query("select sjid,bh  from " + DbHelper._ET + ".dbo.dm_jtet_bjzd lb  where lb.sjid>500 and lb.yhid='" + SqlLiteral(currentOperator.yhid) + "' ").Tables[0];
                dt.Dispose();
                foreach (DataRow dr in dt.Rows)
                {
                    // isLeaf receives the bool true, which AppendFormat writes as the text "True"
                    // inside quotes.
                    temp.AppendFormat("{{\"title\":\"{0}\",\"key\":\"{1}\",\"isLeaf\":\"{2}\",\"pid\":\"{3}\"}},",
                                    dr["bh"], dr["sjid"], true, "");
                }
                // Sets strCode and strMsg itself, and JkzdTree then overwrites both.
                strCode = StatusCode._200;
                strMsg = "数据读取成功";
            }
            catch (Exception err)
            {
                strMsg = JString.ReplaceAll(err.Message.ToString());
            }
            return temp.ToString();
        }

        /// <summary>
        /// 读取所选健康指导内容的明细数据。
        /// </summary>
        /// <returns></returns>
        public string GetHealthItemGrid()
        {
            // Returns all columns of the dm_jtet_bjzd rows for the requested sjid, still limited
            // to sjid above 500 and the current yhid, converted by JString.DataTableToDataGrid. An
            // unmatched sjid gives an empty table that is still reported as success.
            try
            {
                string sjid = requst["sjid"];
                DataTable dt = DbHelper.Query("select * from " + DbHelper._ET + ".dbo.dm_jtet_bjzd lb where lb.sjid>500 and lb.yhid='" + SqlLiteral(currentOperator.yhid) + "' and  lb.sjid='" + SqlLiteral(sjid) + "'").Tables[0];
                dt.Dispose();
                strMsg = "数据读取成功";
                strCode = StatusCode._200;
                _json.Append(JString.DataTableToDataGrid(dt));
            }
            catch (Exception err)
            {
                strMsg = JString.ReplaceAll(err.Message.ToString());
            }
            return JGeneral.JString.CallBackCode(strCode, strMsg, "data", _json.ToString().TrimEnd(','));
        }

        /// <summary>
        /// 健康指导内容编辑。
        /// </summary>
        /// <returns></returns>
        public string zdlrEdit()
        {
            // Adds, edits or deletes dm_jtet_bjzd rows according to lx, and every branch requires
            // only the "browse" right on dm_jtet_bjzd.
            try
            {
                if (bLoginCzy.AppCheckOperator(currentOperator, "dm_jtet_bjzd", "browse", ref strCode, ref strMsg))
                {
                    strMsg = string.Empty;
                    string sjid = requst["sjid"];
                    string lx = requst["lx"];
                    string bh = requst["bh"];
                    string lr = requst["lr"];
                    DateTime lrrq = DateTime.Now;
                    // An add runs only when no sjid is supplied; with a sjid present nothing is
                    // written and no message is set.
                    if (lx == "add")
                    {
                        if (string.IsNullOrEmpty(sjid))
                        {
                            // The next sjid is the largest sjid in the whole table plus one,
                            // regardless of yhid, so a maximum of 512 gives 513. If GetSingle
                            // returns null, sjid stays as received and is written as an empty
                            // literal.
                            object oExsitMaxSjid = DbHelper.GetSingle("select max(sjid) from  " + DbHelper._ET + ".dbo.dm_jtet_bjzd ");
                            if (oExsitMaxSjid != null)
                            {
                                sjid = (Convert.ToInt32(oExsitMaxSjid.ToString()) + 1).ToString();
                            }
                            // The values are positional, so their order must match the table's
                            // column order; the last one is the entry time as formatted by
                            // DateTime.ToString in the current culture.
                            DbHelper.Query("insert into  " + DbHelper._ET + ".dbo.dm_jtet_bjzd VALUES  ('" + SqlLiteral(currentOperator.yhid) + "','" + SqlLiteral(sjid) + "','" + SqlLiteral(bh) + "','" + SqlLiteral(lr) + "',null,null,'" + lrrq.ToString() + "')");
                            strMsg = "数据保存成功";
                        }
                    }
                    else if (lx == "edit")
                    {
                        // Edit and delete match only rows of the current yhid, so a sjid owned by
                        // another user changes nothing and success is still reported.
                        DbHelper.Query("update    " + DbHelper._ET + ".dbo.dm_jtet_bjzd set bh='" + SqlLiteral(bh) + "',lr='" + SqlLiteral(lr) + "' where sjid='" + SqlLiteral(sjid) + "' and yhid='" + SqlLiteral(currentOperator.yhid) + "'");
                        strMsg = "数据保存成功";
                    }
                    else if (lx == "delete")
                    {
                        DbHelper.Query("delete from     " + DbHelper._ET + ".dbo.dm_jtet_bjzd  where sjid='" + SqlLiteral(sjid) + "' and yhid='" + SqlLiteral(currentOperator.yhid) + "'");
                        strMsg = "数据删除成功";
                    }
                    // strCode becomes 200 for every lx value once the permission check passes,
                    // including unknown values, which leave strMsg empty.
                    strCode = StatusCode._200;
                }
            }
            catch (Exception exp)
            {
                strMsg = JString.ReplaceAll(exp.Message);
            }
            return JGeneral.JString.CallBackCode(strCode, strMsg, "data", "[]"); ;
        }
        #endregion
    }

}
