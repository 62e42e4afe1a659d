/*
 * Issues, cancels and renumbers maternal health card records within one web request. The
 * constructor stores the request and a logged-in operator, either passed in or loaded from the
 * request's czyid and czy_ksid. The instance methods then read further request parameters and use
 * the operator's yhid and dwid to scope record lookups. CancelCard and kxxSaveCallBack share
 * strCode and strMsg, which start as the 400 status and an empty message. Each returns a reply
 * built by JString.CallBackCode from these two fields and _json.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.Web;
using DataModels;
using System.Collections;
using JDBGeneral;
using BusinessLogic;
using JGeneral;


namespace AppEtbj
{
    /***
     * 卡包管理中发卡时操作类
     */
    public class CardIssueHandler
    {
        /// <summary>
        /// Operator whose yhid, dwid, dwmc and xm feed the lookups and the new record fields.
        /// </summary>
        private DataModels.loginCzy Czy;
        private HttpRequest requst;
        /// <summary>
        /// Status shared by the reply-building methods and never reset after the constructor, so a
        /// second call on the same instance starts from the previous call's code and message.
        /// </summary>
        private string strCode = string.Empty, strMsg = string.Empty;
        System.Text.StringBuilder _json = new System.Text.StringBuilder();


        public CardIssueHandler(HttpRequest res, object _Czy) {
            requst = res;
            strCode = StatusCode._400;
            strMsg = string.Empty;
            if (_Czy != null) {
                // The cast throws InvalidCastException if _Czy is not a loginCzy.
                Czy = (loginCzy)_Czy;
            } else {
                Czy = bLoginCzy.LoadCzy(requst["czyid"], requst["czy_ksid"]);
            }
        }

        /// <summary>
        /// Doubles single quotes so a value can sit inside a quoted SQL literal, e.g. O'Neil
        /// becomes O''Neil; null stays null.
        /// </summary>
        private static string SqlSafe(string value) {
            return value == null ? null : value.Replace("'", "''");
        }

        //设置电子健康卡信息
        public DataModels.MaternalCardInfo kxxWriteModel(string grid, string rylb, string klx, string kh, out bool add) {
            add = false;
            // Looks for an active card (zt=0, zxk=0) with the same type, number, issuing unit and
            // person category for this operator's yhid.
            List<DataModels.MaternalCardInfo> _modes = bSjfybjkxx.GetModelFilter(Czy.yhid, " and klx='" + SqlSafe(klx) + "' and kh='" + SqlSafe(kh) + "' and fkdwid='" + SqlSafe(Czy.dwid) + "' and rylb='" + SqlSafe(rylb) + "' and zt=0 and zxk=0");
            DataModels.MaternalCardInfo _kxx = new DataModels.MaternalCardInfo();
            // A match means the card already exists: the method returns null with add false, so
            // callers must check before using the result.
            if (_modes.Count > 0) {
                _kxx = null;
            } else {
                _kxx.yhid = Czy.yhid;
                // The new record's id is generated from the issuing unit id.
                _kxx.kxxid = JImportData.GetTableid(Czy.dwid);
                _kxx.grid = grid;
                _kxx.patientid = requst["patientid"];
                _kxx.rylb = rylb;                //人员类别（01-母亲，02-随访，03-密切，04-顾问）
                _kxx.klx = klx;                  //卡类型（1:健康卡；2:IC卡）
                // An empty kh is stored as the placeholder, but the duplicate check above compared
                // the raw value, so it searched for kh='' rather than the placeholder.
                _kxx.kh = string.IsNullOrEmpty(kh) ? "未发卡" : kh;                //卡号
                _kxx.fkdwid = Czy.dwid;         //发卡单位id
                _kxx.fkdwmc = Czy.dwmc;         //发卡单位名称
                _kxx.fkrq = DateTime.Now;     //发卡日期
                _kxx.fkr = Czy.xm;            //发卡人（随访医生）
                _kxx.zxk = false;                 //是否注销卡
                _kxx.zt = 0;                     //卡状态（0：启用，1：已注销，2：已丢失）
                _kxx.dwid = Czy.dwid;           //单位id
                _kxx.last_modified = DateTime.Now;    //最后更新时间 
                add = true;
            }
            return _kxx;
        }

        //设置电子健康卡信息
        public static DataModels.MaternalCardInfo kxxWriteModel(string yhid, string dwid, string dwmc, string grid, string rylb, string klx, string kh, string patientid, string ryxm, out bool add) {
            add = false;
            List<DataModels.MaternalCardInfo> _modes = bSjfybjkxx.GetModelFilter(yhid, " and klx='" + SqlSafe(klx) + "' and kh='" + SqlSafe(kh) + "' and fkdwid='" + SqlSafe(dwid) + "' and rylb='" + SqlSafe(rylb) + "' and zt=0 and zxk=0");
            DataModels.MaternalCardInfo _kxx = new DataModels.MaternalCardInfo();
            if (_modes.Count > 0) {
                _kxx = null;
            } else {
                _kxx.yhid = yhid;
                _kxx.kxxid = JImportData.GetTableid(dwid);
                _kxx.grid = grid;
                _kxx.patientid = patientid;
                _kxx.rylb = rylb;                //人员类别（01-母亲，02-随访，03-密切，04-顾问）
                _kxx.klx = klx;                  //卡类型（1:健康卡；2:IC卡）
                _kxx.kh = string.IsNullOrEmpty(kh) ? "未发卡" : kh;                //卡号
                _kxx.fkdwid = dwid;         //发卡单位id
                _kxx.fkdwmc = dwmc;         //发卡单位名称
                _kxx.fkrq = DateTime.Now;     //发卡日期
                _kxx.fkr = ryxm;            //发卡人（随访医生）
                _kxx.zxk = false;                 //是否注销卡
                _kxx.zt = 0;                     //卡状态（0：启用，1：已注销，2：已丢失）
                _kxx.dwid = dwid;               //单位id
                _kxx.last_modified = DateTime.Now;    //最后更新时间 
                add = true;
            }
            return _kxx;
        }

        /// <summary>
        /// 电子健康卡信息注销
        /// </summary>
        /// <returns></returns>
        public string CancelCard() {
            string err = string.Empty;
            try {
                DataModels.MaternalCardInfo _modes = bSjfybjkxx.GetModel(Czy.yhid, requst["kxxid"], Czy.dwid);
                // A second lookup of the same kxxid; rz is what the log receives, while _modes is
                // the object that is cancelled and saved.
                DataModels.MaternalCardInfo rz = bSjfybjkxx.GetModel(Czy.yhid, requst["kxxid"], Czy.dwid);
                if (_modes != null) {
                    //更新卡信息注销信息并保存
                    _modes = kxxZxModel(_modes);
                    bSjfybjkxx.Update(_modes);
                    strCode = StatusCode._200; strMsg = "卡注销成功";       //赋值成功状态
                    //写入日志
                    bRzsjfybjkxx.WrieteRz(rz, Czy, strCode, strMsg);
                } else {
                    err = "没有找到对应的卡信息";    //查找结果为空
                }
            } catch (Exception ex) {
                err = JString.ReplaceAll(ex.Message.ToString());
            }

            // If the card is missing or an exception is caught, strCode and strMsg are returned as
            // they stand, initially 400 and empty.
            return JString.CallBackCode(strCode, strMsg, "data", _json.ToString().TrimEnd(','));
        }

        /// <summary>
        /// 卡信息注销
        /// </summary>
        /// <param name="_kxx">卡信息对象</param>
        /// <returns>卡对象</returns>
        public DataModels.MaternalCardInfo kxxZxModel(DataModels.MaternalCardInfo _kxx) {
            // Mutates the passed object in place and returns it; the reason comes from the
            // request's zxyy.
            _kxx.zxk = true;    //是否注销卡
            _kxx.zt = 1;        //卡状态（0：启用，1：已注销，2：已丢失）
            _kxx.last_modified = DateTime.Now;    //最后更新时间 
            _kxx.zxyy = requst["zxyy"];          //卡注销原因
            return _kxx;
        }

        /************************数据提交*****************************/
        public string kxxSaveCallBack() {
            // Proceeds only when the maternal record for ycfid exists and the card for kxxid is
            // found; otherwise nothing is written.
            try {
                string ycfid = requst["ycfid"];
                string kxxid = requst["kxxid"];
                string fkdwid = requst["fkdwid"];
                string kh = requst["kh"];
                DataModels.MaternalCardInfo _kxx = bSjfybjkxx.GetModel(Czy.yhid, kxxid, Czy.dwid);
                DataModels.sj_ycf_jbzl _ycf = bSjycfjbzl.GetModel(Czy.yhid, ycfid);
                ArrayList _sql = new ArrayList();
                if (_ycf != null) {
                    //更新卡信息
                    if (_kxx != null) {
                        // The log SQL is built before kh changes, so it is generated from the old
                        // values.
                        _sql.Add(bRzsjfybjkxx.WrieteRzSql(_kxx, Czy, "edit", "卡号更新"));
                        _kxx.kh = kh;
                        _kxx.last_modified = DateTime.Now;
                        _sql.Add(bSjfybjkxx.UpdateSql(_kxx));
                        //判断孕产妇卡号是否存在，存在时判断是否一致，不一致更新，不同发卡单位不更新！
                        if ((string.IsNullOrEmpty(_ycf.kh) || _ycf.kh != kh) && _ycf.jdyyid == fkdwid) {
                            _sql.Add(bRzsjycfjbzl.WrieteRzSql(_ycf, Czy, "edit", "卡号更新"));
                            _ycf.kh = kh;
                            _ycf.last_modified = DateTime.Now;
                            _sql.Add(bSjycfjbzl.UpdateSql(_ycf));
                        }
                        // Two statements, or four when the maternal record is also updated, are
                        // passed together to ExecuteSqlTran.
                        DbHelper.ExecuteSqlTran(_sql);
                        strCode = StatusCode._200; strMsg = "数据提交成功";
                    }
                } else {
                    strMsg = "没有找到孕产妇的档案信息";
                }
            } catch (Exception ex) {
                strMsg = JString.ReplaceAll(ex.Message.ToString());
            }
            // TrimEnd() here strips only whitespace, unlike the comma trim in CancelCard.
            return JString.CallBackCode(strCode, strMsg, "data", _json.ToString().TrimEnd());
        }
    }
}
