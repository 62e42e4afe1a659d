/*
 * Builds and saves a child health record from the form fields of one HTTP request, then returns a
 * JSON callback string. jbzlSave decides between new and existing records by the request's etid.
 * It fills the child record, its health-care basics, basic condition, screening case and person
 * record through the WriteModel helpers. It then generates one insert-or-update statement per
 * model, validates, and runs them together in one transaction. The helpers share the request and
 * the logged-in operator held in fields, and the order in which they are called decides which
 * child values they see.
 */
using DataModels;
using BusinessLogic;
using JDBGeneral;
using JGeneral;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Text;
using System.Threading.Tasks;
using System.Web;

namespace AppEtbj
{
    /// <summary>
    /// 儿童建档
    /// </summary>
    public partial class ChildHealthHandler
    {
        /// <summary>
        /// Operator whose yhid scopes every lookup and whose unit, name and ids stamp the saved
        /// rows.
        /// </summary>
        loginCzy currentOperator;
        HttpRequest requst;
        /// <summary>
        /// Starts as the 400 code set in the constructor and is raised to 200 only after the
        /// transaction in jbzlSave succeeds.
        /// </summary>
        string strCode = string.Empty;      //状态码
        string strMsg = string.Empty;       //信息
        /// <summary>
        /// Holds the serialized payload passed as "data" in the callback; it stays empty when
        /// saving fails.
        /// </summary>
        StringBuilder _json = new StringBuilder();
        int _pageCurrent = 1;               //当前页
        int _pageSize = 1500;                 //每页数
        int rowStart = 1;
        int rowEnd = 20;
        int userLevel = 4;

        /// <summary>
        /// 构造函数
        /// </summary>
        /// <param name="res"></param>
        /// <param name="_Czy"></param>
        public ChildHealthHandler(HttpRequest res, object _Czy)
        {
            requst = res;
            // Defaults to the failure code, so any path that returns without reaching the save
            // reports 400.
            strCode = StatusCode._400;
            strMsg = string.Empty;

            // A session operator object, when given, is used as is; otherwise the operator is
            // rebuilt from the czyid and czy_ksid request values.
            if (_Czy != null)
            {
                currentOperator = (loginCzy)_Czy;
            }
            else
            {
                currentOperator = bLoginCzy.LoadCzy(requst["czyid"], requst["czy_ksid"]);
            }

        }

        /// <summary>
        /// 保存 儿童基本信息
        /// </summary>
        /// <returns></returns>
        public string jbzlSave()
        {
            // Any exception raised while building models, validating or running SQL lands in the
            // catch below. It leaves strCode at 400 and turns the message into the callback text.
            try
            {
                ArrayList Ls = new ArrayList();
                ArrayList ListRz = new ArrayList();

                ChildRecord xse = new ChildRecord();                                      //儿童基本信息
                ChildRecordLog rzXse = new ChildRecordLog();                              //日志
                ChildBasicCondition jbqk = new ChildBasicCondition();                           //儿童基本情况
                ChildBasicConditionLog rzJbqk = new ChildBasicConditionLog();                   //日志
                ChildBasicInfo jbzl = new ChildBasicInfo();                               //儿童保健 基本信息
                ChildHealthRecordLog rzJbzl = new ChildHealthRecordLog();                       //日志
                MaternalCardInfo kxx = new MaternalCardInfo();                                  //卡信息
                MaternalCardInfoLog rzKxx = new MaternalCardInfoLog();                          //日志
                InfantScreeningCase ycsAl = new InfantScreeningCase();
                MaternalPersonInfo grxx = new MaternalPersonInfo();                               //个人信息
                MaternalPersonInfoLog rzGrxx = new MaternalPersonInfoLog();                       //日志

                // Three cases follow: etid given and found, etid given but not stored, and no
                // etid. The last two both build a fresh ChildRecord.
                if (!string.IsNullOrEmpty(requst["etid"]))
                {
                    // The stored child record is loaded and reused, so request fields absent from
                    // the form keep their saved values.
                    xse = ChildInfoBusiness.GetModel(currentOperator.yhid, requst["etid"]);
                    if (xse != null)
                    {
                        // For an existing child, the person and health-care models are built
                        // before xseWriteModel applies the request. They therefore see the stored
                        // values, such as the saved csrq used for the age fields.
                        grxx = grxxWriteModel(grxx, xse);
                        jbzl = jbzlWriteModel(xse, jbzl);
                        xse = xseWriteModel(xse, jbzl);
                        xse.gxczyxm = currentOperator.xm;
                        xse.gxrq = DateTime.Now;
                        xse.zt = 0;
                        xse.dwid = currentOperator.dwid;
                        xse.last_modified = DateTime.Now;
                        jbqk = jbqkWriteModel(xse, jbzl, jbqk);
                        ycsAl = ycsWriteModel(xse, ycsAl);
                    }
                    else
                    {
                        // Here the given etid is kept as the new record's key, so a client may
                        // create a record under an id it chose.
                        xse = new ChildRecord();
                        xse.yhid = currentOperator.yhid;
                        if (!string.IsNullOrEmpty(requst["etid"]))
                        {
                            xse.etid = requst["etid"];
                        }
                        else
                        {
                            xse.etid = JImportData.GetTableid(currentOperator.dwid);
                        }

                        // Every new child gets a freshly generated grid. grxxWriteModel then finds
                        // no person row under it and creates one.
                        xse.grid = JImportData.GetTableid(currentOperator.dwid);
                        xse.sjmc = "建档登记";
                        xse.cjczyid = currentOperator.czyid;
                        xse.cjczyxm = currentOperator.xm;
                        xse.cjrq = DateTime.Now;
                        xse.zt = 0;
                        xse.dwid = currentOperator.dwid;
                        xse.last_modified = DateTime.Now;
                        // For new records the request is applied to xse first, so jbzlWriteModel
                        // computes ages from the submitted birth date.
                        xse = xseWriteModel(xse, jbzl);
                        jbzl = jbzlWriteModel(xse, jbzl);
                        jbqk = jbqkWriteModel(xse, jbzl, jbqk);
                        ycsAl = ycsWriteModel(xse, ycsAl);
                        grxx = grxxWriteModel(grxx, xse);
                    }
                }
                else
                {
                    // No etid in the request: a new child is created with a generated etid, on the
                    // same steps as the not-found branch above.
                    xse = new ChildRecord();
                    xse.yhid = currentOperator.yhid;
                    if (!string.IsNullOrEmpty(requst["etid"]))
                    {
                        xse.etid = requst["etid"];
                    }
                    else
                    {
                        xse.etid = JImportData.GetTableid(currentOperator.dwid);
                    }

                    xse.grid = JImportData.GetTableid(currentOperator.dwid);
                    xse.sjmc = "建档登记";
                    xse.cjczyid = currentOperator.czyid;
                    xse.cjczyxm = currentOperator.xm;
                    xse.cjrq = DateTime.Now;
                    xse.zt = 0;
                    xse.dwid = currentOperator.dwid;
                    xse.last_modified = DateTime.Now;
                    xse = xseWriteModel(xse, jbzl);
                    jbzl = jbzlWriteModel(xse, jbzl);
                    jbqk = jbqkWriteModel(xse, jbzl, jbqk);
                    ycsAl = ycsWriteModel(xse, ycsAl);
                    grxx = grxxWriteModel(grxx, xse);
                }

                // The statements are only collected here; none runs until validation passes, and
                // then all five run in one transaction.
                Ls.Add(ChildInfoBusiness.InsertUpdateSqlForValue(xse));         //sql表介绍儿童

                Ls.Add(ChildBasicBusiness.InsertUpdateSqlForValue(jbzl));     //sql表 儿童基本信息
                Ls.Add(bSjetxsejbqk.InsertUpdateSqlForValue(jbqk));    //sql 儿童基本情况
                Ls.Add(bSjfnbjycsal.InsertUpdateSqlForValue(ycsAl));
                Ls.Add(bSjfybjgrxx.InsertUpdateSqlForValue(grxx));            //sql 个人信息

                bool isAdd = false;
                // isAdd is true when no etid was sent or none is stored under it. It is re-queried
                // because xse has been replaced above and can no longer tell new from existing.
                if (string.IsNullOrEmpty(requst["etid"]) || ChildInfoBusiness.GetModel(currentOperator.yhid, requst["etid"]) == null)
                {
                    isAdd = true;
                }
                else
                {
                    isAdd = false;
                }

                // An empty string means every check passed; otherwise strMsg holds the joined
                // error messages and nothing is written.
                strMsg = ValidateBasicRecord(isAdd, jbzl, xse);                  //验证数据合法性
                if (string.IsNullOrEmpty(strMsg))                    //确认数据合法
                {
                    // All statements in Ls are passed together to ExecuteSqlTran, so the child and
                    // its related rows are written as one batch.
                    DbHelper.ExecuteSqlTran(Ls);                     //执行数据库SQL操作

                    strCode = JGeneral.StatusCode._200;
                    strMsg = "数据保存成功";
                    // The returned data is the health-care basics model, including any generated
                    // bjzh and the computed ages.
                    _json.Append(JGeneral.JsonHelper.SerializeObject(jbzl));                 //填充JSON数据
                    // The log batch runs on a separate task after the main save, so its failures
                    // are only recorded through WriteExcption and never change the response.
                    var jo = new Task(() =>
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

                               bRzexcption.WriteExcption("etSave", ex, currentOperator);
                           }

                       }
                           );
                    jo.Start();
                }
            }
            catch (Exception ex)
            {
                // ReplaceAll is applied to the exception text before it goes into the callback as
                // the message.
                strMsg = JGeneral.JString.ReplaceAll(ex.Message.ToString());
            }

            // Any trailing comma is trimmed from the payload before CallBackCode wraps the code,
            // message and data under the key "data".
            string callback = JGeneral.JString.CallBackCode(strCode, strMsg, "data", _json.ToString().TrimEnd(','));     //返回给浏览器json数据
            return callback;
        }

        /// <summary>
        /// 基本信息：验证数据合法性
        /// </summary>
        /// <param name="model"></param>
        /// <returns></returns>
        string ValidateBasicRecord(bool b, ChildBasicInfo model, ChildRecord xse)
        {
            // Errors are concatenated without separators; the caller treats any non-empty result
            // as a failure.
            StringBuilder _sb = new StringBuilder();
            // DefaultValueForNullDate is the sentinel a date field holds when no value was
            // supplied, as when the request had no jdrq.
            if (model.jdrq == eroStandComm.DefaultValue.DefaultValueForNullDate)
            {
                _sb.Append("建档日期不能为空!");
            }

            // A negative comparison means jdrq is later than the current time, e.g. tomorrow's
            // date.
            if (DateTime.Compare(DateTime.Now, model.jdrq) < 0)
            {
                _sb.Append("建档日期不能大于当前日期!");
            }

            // Duplicate checks run only for new records and only when both date checks passed.
            // They query the database with filters built from the entered values, with single
            // quotes doubled.
            if (b && string.IsNullOrEmpty(_sb.ToString()))
            {

                // A null jkda_bh is searched as an empty string, so a second child with no record
                // number is rejected once one already exists.
                List<ChildRecord> listXse = ChildInfoBusiness.GetModelFilter(currentOperator.yhid, "    and jkda_bh='" + (xse.jkda_bh ?? string.Empty).Replace("'", "''") + "' ");
                if (listXse.Count > 0)
                {
                    _sb.Append("已存在该档案编号的儿童!");
                }

                List<ChildBasicInfo> listJbzl = ChildBasicBusiness.GetModelFilter(currentOperator.yhid, "    and bjzh='" + (model.bjzh ?? string.Empty).Replace("'", "''") + "' ");
                if (listJbzl.Count > 0)
                {
                    _sb.Append("已存在该档案号的儿童!");
                }

                // The placeholder "未发卡" set by jbzlWriteModel marks a child with no card, and it
                // is exempt from the card-number uniqueness check.
                if (!string.IsNullOrEmpty(model.kh) && model.kh != "未发卡")
                {
                    List<ChildBasicInfo> listKh = ChildBasicBusiness.GetModelFilter(currentOperator.yhid, "    and kh='" + model.kh.Replace("'", "''") + "' ");
                    if (listKh.Count > 0)
                    {
                        _sb.Append("已存在该卡号的儿童!");
                    }
                }
            }

            // Edits are allowed only for data of the operator's own or governed unit, and only
            // when jdys matches the operator's name.
            if (!b)
            {
                if (!bLoginCzy.checkGxdw(currentOperator, model.dwid))
                {
                    _sb.Append("非本单位(辖区单位)数据不能修改");
                }

                // jdys is compared with the operator's display name, so two operators with the
                // same name pass this check for each other.
                if (model.jdys != currentOperator.xm)
                {
                    _sb.Append("非当前操作员录入数据不能修改");
                }
            }

            return _sb.ToString();
        }

        /// <summary>
        /// 个人信息表
        /// </summary>
        /// <param name="model"></param>
        /// <param name="xse"></param>
        /// <returns></returns>
        public MaternalPersonInfo grxxWriteModel(MaternalPersonInfo model, ChildRecord xse)
        {

            // The model argument is replaced at once; the person row is looked up by the child's
            // grid.
            model = bSjfybjgrxx.GetModel(currentOperator.yhid, xse.grid);

            // Only a missing person row is built here; an existing one is returned unchanged and
            // saved again as loaded.
            if (model == null)
            {
                model = new MaternalPersonInfo();
                model.yhid = currentOperator.yhid;
                model.grid = xse.grid;
                model.xm = xse.xm;
                model.xb = xse.xb;
                model.sfz_lx = xse.sfz_lx;
                model.sfz_hm = xse.sfz_hm;
                // An empty ID type defaults to the resident identity card.
                if (string.IsNullOrEmpty(model.sfz_lx))
                {
                    model.sfz_lx = "居民身份证";
                }
                model.csrq = xse.csrq;

                // With no birth date but an ID number, the date is read from the ID. For
                // "110101201501020012", chars 6–9, 10–11 and 12–13 give "2015-01-02". A short or
                // non-date number throws, which is swallowed and leaves csrq at the sentinel.
                if (model.csrq == eroStandComm.DefaultValue.DefaultValueForNullDate && !string.IsNullOrEmpty(xse.sfz_hm))
                {
                    try
                    {
                        string year = xse.sfz_hm.Substring(6, 4);
                        string month = xse.sfz_hm.Substring(10, 2);
                        string day = xse.sfz_hm.Substring(12, 2);
                        model.csrq = Convert.ToDateTime(year + "-" + month + "-" + day);
                    }
                    catch (Exception)
                    { }
                }

                model.mz = xse.mz;
                model.whcd = "";
                model.gj = xse.gj;
                // A present request value overrides the child's stored region id. GetDqid then
                // turns it into the id passed to RegionBusiness.GetModel.
                string dqid = requst["hkdz_dqid"] == null ? xse.hkdz_dqid : Convert.ToString(requst["hkdz_dqid"]);
                // When no region is found, the three hkdz region fields stay empty and only the
                // detail address below is set.
                string _dqid = RegionBusiness.GetDqid(dqid);
                AdminRegion dqModel = RegionBusiness.GetModel(currentOperator.yhid, _dqid);
                if (dqModel != null)
                {
                    model.hkdz_arrdqid = dqModel.arrdqid;
                    model.hkdz_dqid = dqModel.dqid;
                    model.hkdz_dqfhmc = dqModel.dqfhmc;
                }
                model.hkdz_mx = requst["hkdz_mx"] == null ? xse.hkdz_mx : Convert.ToString(requst["hkdz_mx"]);
                string jtzz = requst["jtzz_dqid"] == null ? xse.jtzz_dqid : Convert.ToString(requst["jtzz_dqid"]);
                _dqid = RegionBusiness.GetDqid(jtzz);
                dqModel = RegionBusiness.GetModel(currentOperator.yhid, _dqid);
                if (dqModel != null)
                {
                    model.jtzz_arrdqid = dqModel.arrdqid;
                    model.jtzz_dqid = dqModel.dqid;
                    model.jtzz_dqfhmc = dqModel.dqfhmc;
                }
                model.jtzz_mx = requst["jtzz_mx"] == null ? xse.jtzz_mx : Convert.ToString(requst["jtzz_mx"]);

                // bz tags the person row as created by child health-care record building.
                model.zt = 0;
                model.bz = "儿童保健建档";
                model.last_modified = DateTime.Now;
            }
            return model;
        }

        /// <summary>
        /// 基本信息：将Request组织成Model实体  jbzlWriteModel
        /// </summary>    
        /// <returns></returns>
        public ChildBasicInfo jbzlWriteModel(ChildRecord xse, ChildBasicInfo _jbzl)
        {
            // The incoming _jbzl is discarded; the stored basics for this etid are loaded, and a
            // new object is built only when none exists.
            _jbzl = ChildBasicBusiness.GetModel(currentOperator.yhid, xse.etid);
            if (_jbzl == null)
            {
                _jbzl = new ChildBasicInfo();
                _jbzl.yhid = currentOperator.yhid;
                _jbzl.etid = xse.etid;

                // A given jdys is a staff id whose name is stored; without it the operator's name
                // is used. That name is what ValidateBasicRecord later compares for edits.
                _jbzl.jdys = requst["jdys"] == null ? currentOperator.xm : UnitPersonnelBll.GetModel(currentOperator.yhid, requst["jdys"]).xm;
                _jbzl.jdyyid = requst["jdyyid"] == null ? currentOperator.dwid : Convert.ToString(requst["jdyyid"]);
                _jbzl.jdyy = requst["jdyyid"] == null ? currentOperator.dwmc : bDmxtgldwdm.GetModel(currentOperator.yhid, requst["jdyyid"]).mc;
                // When jdrq is absent the field keeps its default, which ValidateBasicRecord
                // rejects as an empty record date.
                _jbzl.jdrq = requst["jdrq"] == null ? _jbzl.jdrq : JGeneral.JString.GMTToLocal(requst["jdrq"]);
                _jbzl.last_modified = DateTime.Now;
                _jbzl.cjczyid = currentOperator.ryid;
                _jbzl.cjczyxm = currentOperator.xm;
                _jbzl.cjrq = DateTime.Now;
                _jbzl.jd = true;
                _jbzl.zt = 0;
                _jbzl.dwid = currentOperator.dwid;

            }
            else
            {
                // For an existing row only the update stamp changes here; record doctor, hospital
                // and date stay as first saved.
                _jbzl.gxrq = DateTime.Now;
                _jbzl.gxczyxm = currentOperator.xm;
            }

            // A record number is generated only when neither the request nor the stored row has
            // one.
            if (string.IsNullOrEmpty(requst["bjzh"]) && string.IsNullOrEmpty(_jbzl.bjzh))
            {
                // The fallback prefix is the operator's unit id. It becomes the first 11
                // characters of the region id when that id is longer than 10, e.g. 12 characters
                // give 11.
                string str_yljgbm = currentOperator.dwid;
                AdminRegion dqModel = RegionBusiness.GetModel(currentOperator.yhid, currentOperator.dqid);
                if (dqModel != null)
                {
                    if (dqModel.dqid.Length > 10)
                    {
                        str_yljgbm = dqModel.dqid.Substring(0, 11);
                    }
                }

                // The next number is the highest bjzh in the table plus one, parsed as decimal.
                // For "320100000010007" it gives "320100000010008"; an unparsable maximum parses
                // to 0 and yields "1".
                object _max = DbHelper.GetSingle("select max (bjzh) from " + DbHelper._ET + ".dbo.sj_etbj_jbzl ");
                if (_max != null)
                {
                    decimal _bjzh;
                    decimal.TryParse(_max.ToString(), out _bjzh);
                    _jbzl.bjzh = ((_bjzh) + 1).ToString();
                }
                else
                {
                    // Only when GetSingle returns null does numbering start at prefix plus
                    // "00001".
                    _jbzl.bjzh = str_yljgbm + "00001";
                }
            }
            else
            {
                // A non-empty request value wins; otherwise the stored number is kept.
                _jbzl.bjzh = string.IsNullOrEmpty(requst["bjzh"]) ? _jbzl.bjzh : Convert.ToString(requst["bjzh"]);
            }

            // An absent or empty card number is normalized to "未发卡", which the uniqueness check
            // skips.
            _jbzl.kh = requst["kh"] == null ? _jbzl.kh : Convert.ToString(requst["kh"]);
            if (string.IsNullOrEmpty(_jbzl.kh) || _jbzl.kh == "未发卡")
            {
                _jbzl.kh = "未发卡";
            }
            // sznl is measured from birth to now, while nl and yl below are measured from birth to
            // the record date.
            _jbzl.sznl = ChildBasicBusiness.SZNL(xse.csrq, DateTime.Now);
            // Convert.ToByte throws for counts over 255, e.g. 260 months; the outer catch in
            // jbzlSave turns that into the error message.
            _jbzl.nl = Convert.ToByte(ChildBasicBusiness.getYears(xse.csrq, _jbzl.jdrq));
            _jbzl.yl = Convert.ToByte(ChildBasicBusiness.getTotalMonths(xse.csrq, _jbzl.jdrq));        //实际年龄计算：jdrq:建档日期
            // Numeric fields change only when a non-empty value is sent; a non-numeric one throws
            // a FormatException.
            if (!string.IsNullOrEmpty(requst["dnsj_yl"]))
            {
                _jbzl.dnsj_yl = Convert.ToDecimal(requst["dnsj_yl"]);
            }
            _jbzl.sycmr = requst["sycmr"] == null ? _jbzl.sycmr : Convert.ToString(requst["sycmr"]);
            if (!string.IsNullOrEmpty(requst["fstjsj_yl"]))
            {
                _jbzl.fstjsj_yl = Convert.ToDecimal(requst["fstjsj_yl"]);
            }
            _jbzl.fstjsj_pz = requst["fstjsj_pz"] == null ? _jbzl.fstjsj_pz : Convert.ToString(requst["fstjsj_pz"]);

            // Any non-empty ja marks the record closed. A missing or empty jadw falls back to the
            // operator's unit, a missing jays to the operator's name.
            if (!string.IsNullOrEmpty(requst["ja"]))
            {
                _jbzl.ja = true;
                _jbzl.jarq = requst["jarq"] == null ? _jbzl.jarq : JGeneral.JString.GMTToLocal(requst["jarq"]);
                _jbzl.jayy = requst["jayy"] == null ? _jbzl.jayy : Convert.ToString(requst["jayy"]);
                if (!string.IsNullOrEmpty(requst["jadw"]))
                {
                    _jbzl.jadw = requst["jadw"];
                }
                if (string.IsNullOrEmpty(requst["jadw"]))
                {
                    _jbzl.jadw = currentOperator.dwmc;
                }
                // An empty but present jays is stored as empty, unlike jadw, which treats empty as
                // missing.
                if (requst["jays"] != null)
                {
                    _jbzl.jays = requst["jays"];
                }
                else
                {
                    _jbzl.jays = currentOperator.xm;
                }
            }
            else
            {
                _jbzl.ja = false;
            }
            // The transfer flag follows the same rule: a non-empty zc sets it, otherwise it is
            // cleared.
            if (!string.IsNullOrEmpty(requst["zc"]))
            {
                _jbzl.zc = true;
                _jbzl.zcrq = requst["zcrq"] == null ? _jbzl.zcrq : JGeneral.JString.GMTToLocal(requst["zcrq"]);
                _jbzl.zcyy = requst["zcyy"] == null ? _jbzl.zcyy : Convert.ToString(requst["zcyy"]);
            }
            else
            {
                _jbzl.zc = false;
            }

            return _jbzl;
        }

        /// <summary>
        /// 基本信息：将Request组织成Model实体  xseWriteModel  
        /// </summary>
        /// <returns></returns>
        public ChildRecord xseWriteModel(ChildRecord xse, ChildBasicInfo _jbzl)
        {
            // Most fields follow one rule: an absent key keeps the current value, and a present
            // key, even empty, overwrites it.
            xse.jkda_bh = (requst["jkda_bh"] == null ? xse.jkda_bh : Convert.ToString(requst["jkda_bh"]));
            xse.cszm_bh = (requst["cszm_bh"] == null ? xse.cszm_bh : Convert.ToString(requst["cszm_bh"]));
            // When csjj is absent it is set to the name held before this request's xm is applied.
            xse.csjj = requst["csjj"] == null ? xse.xm : Convert.ToString(requst["csjj"]);
            xse.xm = requst["xm"] == null ? xse.xm : Convert.ToString(requst["xm"]);
            xse.xb = requst["xb"] == null ? xse.xb : Convert.ToString(requst["xb"]);
            xse.sfz_hm = requst["sfz_hm"] == null ? xse.sfz_hm : Convert.ToString(requst["sfz_hm"]);
            xse.csrq = requst["csrq"] == null ? xse.csrq : JGeneral.JString.GMTToLocal(requst["csrq"]);
            // yz2 and yz move together: both are set from the request, or both reset to their
            // defaults when yz2 is empty.
            if (!string.IsNullOrEmpty(requst["yz2"]))
            {
                xse.yz2 = Convert.ToByte(requst["yz2"]);
                xse.yz = requst["yz"];
            }
            else
            {
                xse.yz2 = eroStandComm.DefaultValue.DefaultValueForByte;
                xse.yz = string.Empty;
            }
            xse.gj = requst["gj"] == null ? xse.gj : Convert.ToString(requst["gj"]);
            xse.mz = requst["mz"] == null ? xse.mz : Convert.ToString(requst["mz"]);
            xse.hjfl = requst["hjfl"] == null ? xse.hjfl : Convert.ToString(requst["hjfl"]);
            xse.cxfl = requst["cxfl"] == null ? xse.cxfl : Convert.ToString(requst["cxfl"]);
            xse.jzfl = requst["jzfl"] == null ? xse.jzfl : Convert.ToString(requst["jzfl"]);
            // Each address region is resolved through GetDqid and GetModel. Its three region
            // fields change only when a region is found, while the detail text is copied
            // independently.
            string dqid = requst["hkdz_arrdqid"] == null ? xse.hkdz_arrdqid : Convert.ToString(requst["hkdz_arrdqid"]);
            string _dqid = RegionBusiness.GetDqid(dqid);
            AdminRegion dqModel = RegionBusiness.GetModel(currentOperator.yhid, _dqid);
            if (dqModel != null)
            {
                xse.hkdz_arrdqid = dqModel.arrdqid;
                xse.hkdz_dqid = dqModel.dqid;
                xse.hkdz_dqfhmc = dqModel.dqfhmc;
            }
            xse.hkdz_mx = requst["hkdz_mx"] == null ? xse.hkdz_mx : Convert.ToString(requst["hkdz_mx"]);

            // Presence of lh sets it true; this method never clears it.
            xse.lh = requst["lh"] == null ? xse.lh : true;

            string jtzz = requst["jtzz_arrdqid"] == null ? xse.jtzz_arrdqid : Convert.ToString(requst["jtzz_arrdqid"]);
            _dqid = RegionBusiness.GetDqid(jtzz);
            dqModel = RegionBusiness.GetModel(currentOperator.yhid, _dqid);
            if (dqModel != null)
            {
                xse.jtzz_arrdqid = dqModel.arrdqid;
                xse.jtzz_dqid = dqModel.dqid;
                xse.jtzz_dqfhmc = dqModel.dqfhmc;
            }
            xse.jtzz_mx = requst["jtzz_mx"] == null ? xse.jtzz_mx : Convert.ToString(requst["jtzz_mx"]);

            string gsd = requst["gsd_arrdqid"] == null ? xse.gsd_arrdqid : Convert.ToString(requst["gsd_arrdqid"]);
            _dqid = RegionBusiness.GetDqid(gsd);
            dqModel = RegionBusiness.GetModel(currentOperator.yhid, _dqid);
            if (dqModel != null)
            {
                xse.gsd_arrdqid = dqModel.arrdqid;
                xse.gsd_dqid = dqModel.dqid;
                xse.gsd_dqfhmc = dqModel.dqfhmc;
            }
            // A non-empty gsdwid has its unit name looked up. An empty or never-set one falls back
            // to the operator's unit id and name.
            xse.gsdwid = requst["gsdwid"] == null ? xse.gsdwid : Convert.ToString(requst["gsdwid"]);
            if (!string.IsNullOrEmpty(requst["gsdwid"]))
            {
                xse.gsdwmc = bDmxtgldwdm.GetModel(currentOperator.yhid, xse.gsdwid).mc;
            }
            if (string.IsNullOrEmpty(xse.gsdwid))
            {
                xse.gsdwid = currentOperator.dwid;
                xse.gsdwmc = currentOperator.dwmc;
            }
            // The same fallback applies to the ebyy unit.
            xse.ebyyid = requst["ebyyid"] == null ? xse.ebyyid : Convert.ToString(requst["ebyyid"]);
            if (string.IsNullOrEmpty(xse.ebyyid))
            {
                xse.ebyyid = currentOperator.dwid;
                xse.ebyy = currentOperator.dwmc;
            }
            else
            {
                xse.ebyy = bDmxtgldwdm.GetModel(currentOperator.yhid, xse.ebyyid).mc;
            }
            if (!string.IsNullOrEmpty(requst["sc"]))
            {
                xse.sc = Convert.ToDecimal(requst["sc"]);
            }
            xse.sc_fs = requst["sc_fs"] == null ? xse.sc_fs : Convert.ToString(requst["sc_fs"]);
            if (!string.IsNullOrEmpty(requst["tz"]))
            {
                xse.tz = Convert.ToDecimal(requst["tz"]);
            }
            xse.tz_fs = requst["tz_fs"] == null ? xse.tz_fs : Convert.ToString(requst["tz_fs"]);
            if (!string.IsNullOrEmpty(requst["yc"]))
            {
                xse.yc = Convert.ToByte(requst["yc"]);
            }
            if (!string.IsNullOrEmpty(requst["cc"]))
            {
                xse.cc = Convert.ToByte(requst["cc"]);
            }

            xse.fmfs = requst["fmfs"] == null ? xse.fmfs : Convert.ToString(requst["fmfs"]);
            xse.cfts = requst["cfts"] == null ? xse.cfts : Convert.ToString(requst["cfts"]);
            // Unlike most numbers, ts is reset to 0 when not sent, so each save must resubmit it.
            if (!string.IsNullOrEmpty(requst["ts"]))
            {
                xse.ts = Convert.ToByte(requst["ts"]);
            }
            else
            {
                xse.ts = 0;
            }
            xse.csqx = requst["csqx"] == null ? xse.csqx : Convert.ToString(requst["csqx"]);
            // csqk_zc is true only when the key is present and non-empty, and false otherwise.
            if (!string.IsNullOrEmpty(requst["csqk_zc"]))
            {
                xse.csqk_zc = true;
            }
            else xse.csqk_zc = false;
            xse.csqk_ycq = requst["csqk_ycq"] == null ? xse.csqk_ycq : JGeneral.JString.GMTToLocal(requst["csqk_ycq"]);

            xse.zx = requst["zx"] == null ? xse.zx : Convert.ToString(requst["zx"]);
            xse.psf = requst["psf"] == null ? xse.psf : Convert.ToString(requst["psf"]);
            xse.xx = requst["xx"] == null ? xse.xx : Convert.ToString(requst["xx"]);
            xse.xx_rh = requst["xx_rh"] == null ? xse.xx_rh : Convert.ToString(requst["xx_rh"]);
            if (!string.IsNullOrEmpty(requst["aspf_cs"]))
            {
                xse.aspf_cs = Convert.ToByte(requst["aspf_cs"]);
            }
            if (!string.IsNullOrEmpty(requst["aspf_ch5"]))
            {
                xse.aspf_ch5 = Convert.ToByte(requst["aspf_ch5"]);
            }
            if (!string.IsNullOrEmpty(requst["aspf_ch10"]))
            {
                xse.aspf_ch10 = Convert.ToByte(requst["aspf_ch10"]);
            }
            // jsyy is looked up only when the unit exists, so an unknown jsyyid keeps the previous
            // name.
            xse.jsyyid = requst["jsyyid"] == null ? xse.jsyyid : Convert.ToString(requst["jsyyid"]);
            if (string.IsNullOrEmpty(xse.jsyyid))
            {
                xse.jsyyid = currentOperator.dwid;
                xse.jsyy = currentOperator.dwmc;
            }
            else
            {
                if (bDmxtgldwdm.GetModel(currentOperator.yhid, xse.jsyyid) != null)
                {
                    xse.jsyy = bDmxtgldwdm.GetModel(currentOperator.yhid, xse.jsyyid).mc;
                }
            }
            // jsys is always overwritten with the operator's name, whatever the request holds.
            xse.jsys = currentOperator.xm;

            xse.jsjgfl = requst["jsjgfl"] == null ? xse.jsjgfl : Convert.ToString(requst["jsjgfl"]);

            // qxe is true exactly when the csqx key is present, even with an empty value.
            xse.qxe = (requst["csqx"] == null ? 0 : 1) == 1 ? true : false;
            xse.csqk = requst["csqk"] == null ? xse.csqk : Convert.ToString(requst["csqk"]);

            // Death details are read only when zg_sw is non-empty; otherwise the flag is cleared
            // but earlier details are left in place.
            if (!string.IsNullOrEmpty(requst["zg_sw"]))
            {
                xse.zg_sw = true;
                xse.zg_swyy = requst["zg_swyy"] == null ? xse.zg_swyy : Convert.ToString(requst["zg_swyy"]);
                xse.zg_swdd = requst["zg_swdd"] == null ? xse.zg_swdd : Convert.ToString(requst["zg_swdd"]);
                xse.zg_swsj = requst["zg_swsj"] == null ? xse.zg_swsj : Convert.ToString(JGeneral.JString.GMTToLocal(requst["zg_swsj"]));
                xse.zg_swsj_s = requst["zg_swsj_s"] == null ? xse.zg_swsj_s : Convert.ToString(requst["zg_swsj_s"]);
                xse.zg_swsj_f = requst["zg_swsj_f"] == null ? xse.zg_swsj_f : Convert.ToString(requst["zg_swsj_f"]);
            }
            else
            {
                xse.zg_sw = false;
            }
            xse.lxdh = requst["lxdh"] == null ? xse.lxdh : Convert.ToString(requst["lxdh"]);
            xse.lxdh_fq = requst["lxdh_fq"] == null ? xse.lxdh_fq : Convert.ToString(requst["lxdh_fq"]);
            xse.lxdh_mq = requst["lxdh_mq"] == null ? xse.lxdh_mq : Convert.ToString(requst["lxdh_mq"]);
            xse.jhr = requst["jhr"] == null ? xse.jhr : Convert.ToString(requst["jhr"]);
            xse.jhr_gx = requst["jhr_gx"] == null ? xse.jhr_gx : Convert.ToString(requst["jhr_gx"]);
            xse.fq_xm = requst["fq_xm"] == null ? xse.fq_xm : Convert.ToString(requst["fq_xm"]);
            xse.fq_csrq = requst["fq_csrq"] == null ? xse.fq_csrq : JGeneral.JString.GMTToLocal(requst["fq_csrq"]);
            if (!string.IsNullOrEmpty(requst["fq_nl"]))
            {
                xse.fq_nl = Convert.ToInt32(requst["fq_nl"]);
            }
            if (!string.IsNullOrEmpty(requst["fq_sg"]))
            {
                xse.fq_sg = Convert.ToDecimal(requst["fq_sg"]);
            }
            xse.mq_xm = requst["mq_xm"] == null ? xse.mq_xm : Convert.ToString(requst["mq_xm"]);
            xse.mq_csrq = requst["mq_csrq"] == null ? xse.mq_csrq : JGeneral.JString.GMTToLocal(requst["mq_csrq"]);
            if (!string.IsNullOrEmpty(requst["mq_nl"]))
            {
                xse.mq_nl = Convert.ToByte(requst["mq_nl"]);
            }
            if (!string.IsNullOrEmpty(requst["mq_sg"]))
            {
                xse.mq_sg = Convert.ToDecimal(requst["mq_sg"]);
            }
            // jzs and gms are derived from whether their description keys are present, not from
            // separate flags.
            xse.jzs = (requst["jzs_sm"] == null ? 0 : 1) == 1 ? true : false;
            xse.jzs_sm = requst["jzs_sm"] == null ? xse.jzs_sm : Convert.ToString(requst["jzs_sm"]);
            xse.jzs_hzgx = requst["jzs_hzgx"] == null ? xse.jzs_hzgx : Convert.ToString(requst["jzs_hzgx"]);
            xse.gms_sm = requst["gms_sm"] == null ? xse.gms_sm : Convert.ToString(requst["gms_sm"]);
            xse.gms = (requst["gms_sm"] == null ? 0 : 1) == 1 ? true : false;
            // Presence of xsesc sets it true; this method never clears it.
            xse.xsesc = requst["xsesc"] == null ? xse.xsesc : true;
            xse.xsesc_sm = requst["xsesc_sm"] == null ? xse.xsesc_sm : Convert.ToString(requst["xsesc_sm"]);

            // Status, unit and modification time are reset on every save, so the record moves to
            // the operator's unit.
            xse.zt = 0;
            xse.dwid = currentOperator.dwid;
            xse.last_modified = DateTime.Now;
            return xse;
        }


    }

}
