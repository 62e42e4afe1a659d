/*
 * Serves child health requests for case closure, archive transfer and death registration. Each
 * request method reads form values from requst and changes or reads the loaded models. It then
 * answers through JString.CallBackCode using the shared handler state strCode, strMsg and _json.
 * zdjlInit and zdjlList only read. zdjlSave builds a transfer record through zdWriteModel, and
 * zdjlAction lets the receiving unit accept or refuse it. jazcAction toggles the transferred-out
 * and closed flags on the child's basic info, and RegisterDeath records death details. Every write
 * first passes an operator right check and is queued as SQL text in a list handed to
 * DbHelper.ExecuteSqlTran.
 */
using DataModels;
using BusinessLogic;
using eroStandComm;
using JDBGeneral;
using JGeneral;
using Newtonsoft.Json.Linq;
using System;
using System.Collections;
using System.Data;
using System.Text;
using System.Text.RegularExpressions;
using System.Threading.Tasks;
using System.Web;

namespace AppEtbj
{
    public partial class ChildHealthHandler
    {
        #region 结案信息

        /// <summary>
        /// Builds one JSON object for the closure and transfer form from three lookups: the child
        /// record, the child's basic info (closure date, doctor and reason) and the transfer record
        /// named by sjid. The transfer record is not looked up when the child record is missing. In
        /// that case the answer is still status 200 with an empty object, because success follows
        /// whenever strMsg is still empty.
        /// </summary>
        public string zdjlInit()
        {
            try
            {
                string in_etid = requst["etid"];
                string in_sjid = requst["sjid"];

                ChildRecord modelxse = BusinessLogic.ChildInfoBusiness.GetModel(currentOperator.yhid, in_etid);

                // 儿童基本信息
                ChildBasicInfo modeljb = BusinessLogic.ChildBasicBusiness.GetModel(currentOperator.yhid, in_etid);

                // 儿童转档记录
                TransferRecord modelzd = new TransferRecord();

                JObject Info = new JObject();

                // Each key below is added only when its source model exists, so the client must
                // treat every key as optional. Basic-info keys need modeljb and transfer keys need
                // modelzd besides the child record.
                if (modelxse != null)
                {
                    #region 儿童材料维护
                    Info.Add("etid", modelxse.etid);
                    Info.Add("xm", modelxse.xm);
                    Info.Add("xb", modelxse.xb);
                    Info.Add("csrq", modelxse.csrq);
                    Info.Add("hkdz_arrdqid", modelxse.hkdz_arrdqid);
                    Info.Add("jtzz_arrdqid", modelxse.jtzz_arrdqid);
                    Info.Add("gsd_arrdqid", modelxse.gsd_arrdqid);
                    Info.Add("gsdwid", modelxse.gsdwid);
                    Info.Add("fq_xm", modelxse.fq_xm);
                    Info.Add("mq_xm", modelxse.mq_xm);
                    Info.Add("lxdh", modelxse.lxdh);
                    #endregion
                    #region 结案相关项
                    if (modeljb != null)
                    {
                        Info.Add("jdrq", modeljb.jdrq);
                        Info.Add("jdys", modeljb.jdys);
                        Info.Add("jdyy", modeljb.jdyy);
                    }
                    // ebyy comes from the child record, not from basic info, so it is present even
                    // when modeljb is null.
                    Info.Add("ebyy", modelxse.ebyy);
                    #endregion
                    #region 家庭地址县以下地址名称
                    Info.Add("hkdz_dqfhmc", modelxse.hkdz_dqfhmc);
                    Info.Add("jtzz_dqfhmc", modelxse.jtzz_dqfhmc);
                    Info.Add("gsd_dqfhmc", modelxse.gsd_dqfhmc);
                    Info.Add("gsdwmc", modelxse.gsdwmc);
                    #endregion
                    #region 儿童转档材料
                    // The transfer record is fetched by sjid alone and etid is never compared with
                    // it, so the caller must pass a sjid that belongs to this child.
                    modelzd = BusinessLogic.bSjetbjdagljl.GetModel(currentOperator.yhid, in_sjid);
                    if (modelzd != null)
                    {
                        Info.Add("zdyy", modelzd.zdyy);
                        Info.Add("zcrq", modelzd.zcrq);
                        Info.Add("zcys", modelzd.zcys);
                        Info.Add("zcyy", modelzd.zcyy);
                        Info.Add("zrdwmc", modelzd.zrdwmc);

                        Info.Add("zh_hkdz_arrdqid", modelzd.zh_hkdz_arrdqid);
                        Info.Add("zh_jtzz_arrdqid", modelzd.zh_jtzz_arrdqid);
                        Info.Add("zh_gsd_arrdqid", modelzd.zh_gsd_arrdqid);
                        Info.Add("zh_gsdwmc", modelzd.zh_gsdwmc);
                        
                        Info.Add("js", modelzd.js);
                        Info.Add("jsrq", modelzd.jsrq);
                        Info.Add("jsdwmc", modelzd.jsdwmc);
                        Info.Add("jsys", modelzd.jsys);

                    }
                    #endregion
                }
                if (string.IsNullOrEmpty(strMsg))
                {
                    strCode = StatusCode._200;
                    strMsg = "数据获取成功！";

                    _json.Append(JsonHelper.SerializeObject(Info));
                }
            }
            catch (Exception ex)
            {
                // An exception becomes the message text after JString.ReplaceAll. strCode is not
                // touched here, so the answer carries whatever code the handler already held.
                strMsg = JString.ReplaceAll(ex.Message.ToString());
            }
            return JString.CallBackCode(strCode, strMsg, "data", _json.ToString().TrimEnd(','));
        }

        /// <summary>
        /// Returns one page of transfer records from sj_etbj_dagljl, optionally for one child,
        /// ordered by zcrq descending by default. The operator must first pass the browse right
        /// check. page picks the window and pageSize its size. sortOrder and sortName are read only
        /// when pageSize is also sent.
        /// </summary>
        public string zdjlList()
        {
            try
            {
                if (BusinessLogic.bLoginCzy.AppCheckOperator(currentOperator, "sj_etbj_dagljl", "browse", ref strCode, ref strMsg))
                {
                    string in_etid = requst["etid"];
                    string fields = string.Empty;
                    string tableNamestr = string.Empty;
                    string returnField = "sjid";
                    string strSortOrder = "desc";
                    string strSortName = "zcrq";

                    DataSet ds = new DataSet();
                    if (!string.IsNullOrEmpty(requst["page"]))
                    {
                        this._pageCurrent = Convert.ToInt32(requst["page"]);
                    }
                    if (!string.IsNullOrEmpty(requst["pageSize"]))
                    {
                        this._pageSize = Convert.ToInt32(requst["pageSize"]);
                        // A zero or negative pageSize becomes 1500 so the row window never
                        // collapses. Non-numeric page or pageSize text throws in Convert.ToInt32
                        // and ends in the catch with the exception text.
                        if (this._pageSize < 1) { this._pageSize = 1500; }
                        if (!string.IsNullOrEmpty(requst["sortOrder"]))
                        {
                            // Any sortOrder other than asc, in any letter case and with
                            // surrounding spaces, becomes desc.
                            strSortOrder = requst["sortOrder"].Trim().ToLower() == "asc" ? "asc" : "desc";
                            strSortName = requst["sortName"];
                            // sortName is placed into the query as text, so it is limited to
                            // letters, digits and underscores. An empty or rejected name falls
                            // back to zcrq.
                            if (string.IsNullOrEmpty(strSortName) || !Regex.IsMatch(strSortName, "^[A-Za-z0-9_]+$")) { strSortName = "zcrq"; }
                        }
                    }

                    // Rows are numbered from 1. For example, page 3 with pageSize 20 gives
                    // rowStart 41 and rowEnd 60. When page is missing or not above zero, rowStart
                    // and rowEnd keep the values they already had.
                    if (this._pageCurrent > 0)
                    {
                        this.rowStart = (this._pageCurrent - 1) * this._pageSize + 1;
                        this.rowEnd = this._pageCurrent * this._pageSize;
                    }
                    StringBuilder builder = new StringBuilder();
                    if (!string.IsNullOrEmpty(requst["etid"]))
                    {
                        // The clause is escaped for one more level of string literal than plain
                        // SQL: the value is wrapped in two quotes and each quote inside it becomes
                        // four. Change the wrapping and the replacement together, or the filter
                        // text no longer matches.
                        builder.Append(" and etid = ''" + in_etid.Replace("'", "''''") + "''");
                    }
                    fields = " *";
                    tableNamestr = DbHelper._ET + ".dbo." + "sj_etbj_dagljl";
                    ds = JImportData.JGetDataSet(returnField, tableNamestr, fields, this.rowStart, this.rowEnd, strSortName, strSortOrder, builder.ToString());
                    ds.Dispose();

                    _json.Append(JString.DataSetToDataGrid(ds));
                    strCode = StatusCode._200;
                    strMsg = "数据获取成功";

                }
            }
            catch (Exception ex)
            {
                strMsg = JString.ReplaceAll(ex.Message.ToString());
            }

            return JString.CallBackCode(strCode, strMsg, "data", _json.ToString().TrimEnd(','));
        }

        /// <summary>
        /// 填充数据对象 转档/接收
        /// </summary>
        /// <param name="_zdjl"></param>
        /// <returns></returns>
        public TransferRecord zdWriteModel(TransferRecord _zdjl)
        {
            // Fills the given record in place from the request and returns the same object;
            // zdjlSave ignores the return value and relies on the in-place changes. For most
            // fields a key absent from the request keeps the stored value, while a key present but
            // empty overwrites it. Each unit or region id is resolved through a lookup to fill its
            // display name. Those names stay unchanged when the id is empty or the lookup finds
            // nothing.
            OrgUnit modeldwdm = new OrgUnit();
            //审批信息
            _zdjl.zdyy = requst["zdyy"] == null ? _zdjl.zdyy : requst["zdyy"].ToString();
            // Unlike its neighbours, zcrq is reset to DefaultValue.DefaultValueForNullDate when
            // the request omits it, so an update without zcrq clears the stored date. A sent value
            // goes through JString.GMTToLocal.
            _zdjl.zcrq = requst["zcrq"] == null ? DefaultValue.DefaultValueForNullDate : JString.GMTToLocal(requst["zcrq"].ToString());
            _zdjl.zcys = requst["zcys"] == null ? _zdjl.zcys : requst["zcys"].ToString();
            _zdjl.zcyy = requst["zcyy"] == null ? _zdjl.zcyy : requst["zcyy"].ToString();
            _zdjl.zrdwid = requst["zrdwid"] == null ? _zdjl.zrdwid : requst["zrdwid"].ToString();
            if (!string.IsNullOrEmpty(_zdjl.zrdwid))
            { 
                modeldwdm = BusinessLogic.bDmxtgldwdm.GetModel(currentOperator.yhid, _zdjl.zrdwid);
                if (modeldwdm != null)
                {
                    _zdjl.zrdwmc = modeldwdm.mc;
                }
            }

            // 户口地址

            #region 户口地址
            string zq_hkdz_arrdqid0 = (requst["zq_hkdz_arrdqid"] == null ? _zdjl.zq_hkdz_arrdqid : Convert.ToString(requst["zq_hkdz_arrdqid"]));
            // The id from the request, or the stored one, is reduced by GetDqid to the region id
            // used for the lookup. Only a found region copies back its dqid, full arrdqid and name
            // together with the detail text. An unknown region therefore leaves all four fields as
            // they were, even if a new detail was sent.
            string zq_hkdz_arrdqid = BusinessLogic.RegionBusiness.GetDqid(zq_hkdz_arrdqid0);
            AdminRegion modelhk = BusinessLogic.RegionBusiness.GetModel(currentOperator.yhid, zq_hkdz_arrdqid);
            if (modelhk != null)
            {
                _zdjl.zq_hkdz_dqid = modelhk.dqid;
                _zdjl.zq_hkdz_arrdqid = modelhk.arrdqid;
                _zdjl.zq_hkdz_dqfhmc = modelhk.dqfhmc;
                _zdjl.zq_hkdz_mx = requst["zq_hkdz_mx"] == null ? _zdjl.zq_hkdz_mx : Convert.ToString(requst["zq_hkdz_mx"]);
            }
            #endregion
            #region 家庭住址
            string zq_jtzz_arrdqid0 = (requst["zq_jtzz_arrdqid"] == null ? _zdjl.zq_jtzz_arrdqid : Convert.ToString(requst["zq_jtzz_arrdqid"]));
            string zq_jtzz_arrdqid = BusinessLogic.RegionBusiness.GetDqid(zq_jtzz_arrdqid0);
            AdminRegion modeljtzz = BusinessLogic.RegionBusiness.GetModel(currentOperator.yhid, zq_jtzz_arrdqid);
            if (modeljtzz != null)
            {
                _zdjl.zq_jtzz_dqid = modeljtzz.dqid;
                _zdjl.zq_jtzz_arrdqid = modeljtzz.arrdqid;
                _zdjl.zq_jtzz_dqfhmc = modeljtzz.dqfhmc;
                _zdjl.zq_jtzz_mx = requst["zq_jtzz_mx"] == null ? _zdjl.zq_hkdz_mx : Convert.ToString(requst["zq_jtzz_mx"]);
            }
            #endregion
            #region 工作学习地址
            // The work or school address copies only the three region fields; it has no detail
            // text.
            string zq_gsd_arrdqid0 = (requst["zq_gsd_arrdqid"] == null ? _zdjl.zq_gsd_arrdqid : Convert.ToString(requst["zq_gsd_arrdqid"]));
            string zq_gsd_arrdqid = BusinessLogic.RegionBusiness.GetDqid(zq_gsd_arrdqid0);
            AdminRegion modelgsd = BusinessLogic.RegionBusiness.GetModel(currentOperator.yhid, zq_gsd_arrdqid);
            if (modelgsd != null)
            {
                _zdjl.zq_gsd_dqid = modelgsd.dqid;
                _zdjl.zq_gsd_arrdqid = modelgsd.arrdqid;
                _zdjl.zq_gsd_dqfhmc = modelgsd.dqfhmc;
            }
            // zq_gsdwid and zq_ebyyid are turned into names through the same unit lookup as
            // zrdwid, reusing modeldwdm for each.
            _zdjl.zq_gsdwid = requst["zq_gsdwid"] == null ? _zdjl.zq_gsdwid : requst["zq_gsdwid"].ToString();
            if (!string.IsNullOrEmpty(_zdjl.zq_gsdwid))
            { 
                modeldwdm = BusinessLogic.bDmxtgldwdm.GetModel(currentOperator.yhid, _zdjl.zq_gsdwid);
                if (modeldwdm != null)
                {
                    _zdjl.zq_gsdwmc = modeldwdm.mc;
                }
            }
            _zdjl.zq_ebyyid = requst["zq_ebyyid"] == null ? _zdjl.zq_ebyyid : requst["zq_ebyyid"].ToString();
            if (!string.IsNullOrEmpty(_zdjl.zq_ebyyid))
            { 
                modeldwdm = BusinessLogic.bDmxtgldwdm.GetModel(currentOperator.yhid, _zdjl.zq_ebyyid);
                if (modeldwdm != null)
                {
                    _zdjl.zq_ebyy = modeldwdm.mc;
                }
            }
            #endregion
            #region 转后地址
            // The zh_ blocks repeat the same lookup pattern for the addresses after transfer,
            // filling the zh_ fields.
            string zh_hkdz_arrdqid0 = (requst["zh_hkdz_arrdqid"] == null ? _zdjl.zh_hkdz_arrdqid : Convert.ToString(requst["zh_hkdz_arrdqid"]));
            string zh_hkdz_arrdqid = BusinessLogic.RegionBusiness.GetDqid(zh_hkdz_arrdqid0);
            AdminRegion modelzhhk = BusinessLogic.RegionBusiness.GetModel(currentOperator.yhid, zh_hkdz_arrdqid);
            if (modelzhhk != null)
            {
                _zdjl.zh_hkdz_dqid = modelzhhk.dqid;
                _zdjl.zh_hkdz_arrdqid = modelzhhk.arrdqid;
                _zdjl.zh_hkdz_dqfhmc = modelzhhk.dqfhmc;
                _zdjl.zh_hkdz_mx = requst["zh_hkdz_mx"] == null ? _zdjl.zh_hkdz_mx : Convert.ToString(requst["zh_hkdz_mx"]);
            }
            #endregion
            #region 家庭地址
            string zh_jtzz_arrdqid0 = (requst["zh_jtzz_arrdqid"] == null ? _zdjl.zh_jtzz_arrdqid : Convert.ToString(requst["zh_jtzz_arrdqid"]));
            string zh_jtzz_arrdqid = BusinessLogic.RegionBusiness.GetDqid(zh_jtzz_arrdqid0);
            AdminRegion modelzhjtzz = BusinessLogic.RegionBusiness.GetModel(currentOperator.yhid, zh_jtzz_arrdqid);
            if (modelzhjtzz != null)
            {
                _zdjl.zh_jtzz_dqid = modelzhjtzz.dqid;
                _zdjl.zh_jtzz_arrdqid = modelzhjtzz.arrdqid;
                _zdjl.zh_jtzz_dqfhmc = modelzhjtzz.dqfhmc;
                _zdjl.zh_jtzz_mx = requst["zh_jtzz_mx"] == null ? _zdjl.zh_hkdz_mx : Convert.ToString(requst["zh_jtzz_mx"]);
            }
            #endregion
            #region 工作地址
            string zh_gsd_arrdqid0 = (requst["zh_gsd_arrdqid"] == null ? _zdjl.zh_gsd_arrdqid : Convert.ToString(requst["zh_gsd_arrdqid"]));
            string zh_gsd_arrdqid = BusinessLogic.RegionBusiness.GetDqid(zh_gsd_arrdqid0);
            AdminRegion modelzhgsd = BusinessLogic.RegionBusiness.GetModel(currentOperator.yhid, zh_gsd_arrdqid);
            if (modelzhgsd != null)
            {
                _zdjl.zh_gsd_dqid = modelzhgsd.dqid;
                _zdjl.zh_gsd_arrdqid = modelzhgsd.arrdqid;
                _zdjl.zh_gsd_dqfhmc = modelzhgsd.dqfhmc;
            }
            _zdjl.zh_gsdwid = requst["zh_gsdwid"] == null ? _zdjl.zh_gsdwid : requst["zh_gsdwid"].ToString();
            if (!string.IsNullOrEmpty(_zdjl.zh_gsdwid))
            { 
                modeldwdm = BusinessLogic.bDmxtgldwdm.GetModel(currentOperator.yhid, _zdjl.zh_gsdwid);
                if (modeldwdm != null)
                {
                    _zdjl.zh_gsdwmc = modeldwdm.mc;
                }
            }
            _zdjl.zh_ebyyid = requst["zh_ebyyid"] == null ? _zdjl.zh_ebyyid : requst["zh_ebyyid"].ToString();
            if (!string.IsNullOrEmpty(_zdjl.zh_ebyyid))
            { 
                modeldwdm = BusinessLogic.bDmxtgldwdm.GetModel(currentOperator.yhid, _zdjl.zh_ebyyid);
                if (modeldwdm != null)
                {
                    _zdjl.zh_ebyy = modeldwdm.mc;
                }
            }
            #endregion
            //备注
            _zdjl.bz = requst["bz"] == null ? _zdjl.bz : requst["bz"].ToString();
            return _zdjl;
        }
        /// <summary>
        /// Creates or updates a transfer record after an edit right check on sj_etbj_dagljl. An
        /// empty sjid means a new record: its id is generated from the operator's unit, it is typed
        /// zd with zt 0 and wb and qx false, and its sending unit comes from the child's basic
        /// info. A given sjid loads the stored record instead. Both paths then apply the request
        /// through zdWriteModel and queue exactly one insert or update statement.
        /// </summary>
        public string zdjlSave()
        {
            try
            {
                if (BusinessLogic.bLoginCzy.AppCheckOperator(currentOperator, "sj_etbj_dagljl", "edit", ref strCode, ref strMsg))
                {
                    // Cleared after the right check so any text the check set is not carried into
                    // the save result.
                    strMsg = string.Empty;
                    OrgUnit modelcode = new OrgUnit();
                    ArrayList listSql = new ArrayList();
                    ArrayList listRz = new ArrayList();
                    string in_etid = requst["etid"];//儿童ETID
                    string in_sjid = requst["sjid"];//儿童转档记录ID
                    TransferRecord modelzdjl = new TransferRecord();

                    ChildBasicInfo modelzd = new ChildBasicInfo();
                    modelzd = BusinessLogic.ChildBasicBusiness.GetModel(currentOperator.yhid, in_etid); //关联儿童基本信息表
                    // 是否新增
                    bool isAdd = false;
                    if (string.IsNullOrEmpty(in_sjid))
                    {
                        isAdd = true;
                    }
                    if (isAdd)
                    {
                        modelzdjl.yhid = currentOperator.yhid;
                        modelzdjl.sjid = JImportData.GetTableid(currentOperator.dwid); // 转档记录根据转出方的单位生成
                        modelzdjl.lb = "zd";// zd:转档 
                        modelzdjl.lbmc = "转档";
                        // zcdwid comes from the child's basic info while dwid is the operator's
                        // unit, so the two are stored separately and need not match.
                        modelzdjl.zcdwid = modelzd.dwid;
                        modelzdjl.dwid = currentOperator.dwid;// 转档记录为转出方的DWID
                        modelzdjl.etid = requst["etid"];// 儿童ETID
                        // 转出单位名称
                        if (!string.IsNullOrEmpty(modelzdjl.zcdwid))
                        {
                            modelcode = BusinessLogic.bDmxtgldwdm.GetModel(currentOperator.yhid, modelzdjl.zcdwid);
                            if (modelcode != null)
                            {
                                modelzdjl.zcdwmc = modelcode.mc;
                            }
                        }

                        modelzdjl.zt = 0;
                        modelzdjl.wb = false;
                        modelzdjl.qx = false;

                        zdWriteModel(modelzdjl);
                    }
                    else
                    {
                        modelzdjl = BusinessLogic.bSjetbjdagljl.GetModel(currentOperator.yhid, in_sjid);
                        zdWriteModel(modelzdjl);
                    }
                    listSql.Add(isAdd ? bSjetbjdagljl.AddSql(modelzdjl) : bSjetbjdagljl.UpdateSql(modelzdjl));
                    // ExecuteSqlTranVal is called first with the queued statements and may fill
                    // strMsg. Only when it returns true is the same list run by ExecuteSqlTran and
                    // success reported. Otherwise the answer is 400 with the message it left.
                    if (DbHelper.ExecuteSqlTranVal(listSql, ref strMsg))
                    {
                        DbHelper.ExecuteSqlTran(listSql);
                        strCode = StatusCode._200;
                        strMsg = "数据提交成功！";
                    }
                    else
                    {
                        strCode = StatusCode._400;
                    }

                    // The background task runs the statements in listRz apart from the request and
                    // is not awaited. Its exceptions are written through bRzexcption under the tag
                    // zdjl instead of reaching the caller.
                    Task task_Aux = new Task(() =>
                     {
                         try
                         {
                             if (listRz.Count > 0)
                             {
                                 DbHelper.ExecuteSqlTran(listRz);
                             }
                         }
                         catch (Exception ex)
                         {
                             bRzexcption.WriteExcption("zdjl", ex, currentOperator);
                         }
                     });
                    task_Aux.Start();
                }
                else
                {
                    // On a failed right check this fixed text replaces the check's message, while
                    // strCode keeps whatever the check set through ref.
                    strMsg = "数据保存失败，参数错误！";
                }
            }
            catch (Exception ex)
            {
                strMsg = JString.ReplaceAll(ex.Message);
            }

            return JString.CallBackCode(strCode, strMsg, "data", _json.ToString().TrimEnd(','));
        }
        /// <summary>
        /// Lets the receiving unit act on a transfer record: type 接收 accepts it and 拒收 refuses it,
        /// each only when the record's zrdwid equals the operator's unit. Accept and refuse exclude
        /// each other. Each sets wb to true and stamps the date, unit and operator name on its own
        /// fields. Any other type changes nothing but still writes the loaded record back.
        /// </summary>
        public string zdjlAction()
        {
            try
            {
                if (BusinessLogic.bLoginCzy.AppCheckOperator(currentOperator, "sj_etbj_dagljl", "edit", ref strCode, ref strMsg))
                {
                    strMsg = string.Empty;
                    ArrayList listSql = new ArrayList();
                    ArrayList listRz = new ArrayList();

                    string in_sjid = requst["sjid"];//转档记录ID
                    string in_type = requst["type"];//操作类型
                    TransferRecord modelzdjl = new TransferRecord();

                    if (string.IsNullOrEmpty(in_sjid))
                    {
                        // An empty sjid queues no statement and ends with status 400 and this
                        // message.
                        strMsg = "未找到对应的转档记录";
                    }
                    else
                    {
                        modelzdjl = BusinessLogic.bSjetbjdagljl.GetModel(currentOperator.yhid, in_sjid);
                        if (in_type == "接收")
                        {
                            if (modelzdjl.zrdwid != currentOperator.dwid)
                            {
                                strMsg = "非本单位数据不能接收";
                            }
                            else if (modelzdjl.jj == true)
                            { 
                                strMsg = "已拒收数据不能接收";
                            }
                            else
                            {
                                modelzdjl.js = true;
                                modelzdjl.jsrq = DateTime.Now;
                                modelzdjl.jsdwid = currentOperator.dwid;
                                modelzdjl.jsdwmc = currentOperator.dwmc;
                                modelzdjl.jsys = currentOperator.xm;
                                modelzdjl.wb = true;
                            }
                        }
                        else if (in_type == "拒收")
                        {
                            if (modelzdjl.zrdwid != currentOperator.dwid)
                            {
                                strMsg = "非本单位数据不能拒收";
                            }
                            else if (modelzdjl.js == true)
                            {
                                strMsg = "已接收数据不能拒收";
                            }
                            else
                            {
                                modelzdjl.jj = true;
                                modelzdjl.jjrq = DateTime.Now;
                                modelzdjl.jjdwid = currentOperator.dwid;
                                modelzdjl.jjdwmc = currentOperator.dwmc;
                                modelzdjl.jjys = currentOperator.xm;
                                modelzdjl.wb = true;
                            }
                        }
                    }
                    // Any rule message above skips the write and answers 400. Otherwise the update
                    // goes through the same ExecuteSqlTranVal then ExecuteSqlTran pair as
                    // zdjlSave.
                    if (string.IsNullOrEmpty(strMsg))
                    {
                        listSql.Add(bSjetbjdagljl.UpdateSql(modelzdjl));
                        if (DbHelper.ExecuteSqlTranVal(listSql, ref strMsg))
                        {
                            DbHelper.ExecuteSqlTran(listSql);
                            strCode = StatusCode._200;
                            strMsg = "数据更新成功！";
                        }
                        else
                        {
                            strCode = StatusCode._400;
                        }
                    }
                    else
                    {
                        strCode = StatusCode._400;
                    }

                    Task task_Aux = new Task(() =>
                    {
                        try
                        {
                            if (listRz.Count > 0)
                            {
                                DbHelper.ExecuteSqlTran(listRz);
                            }
                        }
                        catch (Exception ex)
                        {
                            bRzexcption.WriteExcption("zdjl", ex, currentOperator);
                        }
                    });
                    task_Aux.Start();

                }
                else
                {
                    strMsg = "数据保存失败，参数错误！";
                }
            }
            catch (Exception ex)
            {
                strMsg = JString.ReplaceAll(ex.Message);
            }

            return JString.CallBackCode(strCode, strMsg, "data", _json.ToString().TrimEnd(','));
        }

        /// <summary>
        /// Changes the transferred-out (zc) and closed (ja) state of the child's basic info after
        /// an edit right check on sj_etbj_jbzl. 转出 sets both zc and ja with reason 转出, and 结案 sets
        /// only ja with the sent reason. 取消结案 clears only the closure fields, and 取消转出 clears both.
        /// Each type refuses to act when its flag is already in the target state.
        /// </summary>
        public string jazcAction()
        {
            try
            {
                if (BusinessLogic.bLoginCzy.AppCheckOperator(currentOperator, "sj_etbj_jbzl", "edit", ref strCode, ref strMsg))
                {
                    strMsg = string.Empty;
                    ArrayList listSql = new ArrayList();
                    ArrayList listRz = new ArrayList();

                    string in_etid = requst["etid"];//儿童ETID
                    string in_type = requst["type"];//操作类型
                    // A missing zcyy or jayy becomes an empty string, so the stored reason is
                    // cleared rather than kept.
                    string in_zcyy = (requst["zcyy"] == null ? "" : requst["zcyy"].ToString());//转出原因
                    string in_jayy = (requst["jayy"] == null ? "" : requst["jayy"].ToString());//结案原因
                    ChildBasicInfo modelzd = new ChildBasicInfo();

                    if (string.IsNullOrEmpty(in_etid))
                    {
                        strMsg = "未找到对应的儿童记录";
                    }
                    else  // 找到需要操作的对象
                    {

                        modelzd = BusinessLogic.ChildBasicBusiness.GetModel(currentOperator.yhid, in_etid);
                        if (in_type == "转出")
                        {
                            // Only zc is checked, so transferring out a child that is already
                            // closed overwrites the earlier closure date, reason, unit and
                            // operator.
                            if (modelzd.zc)
                            {
                                strMsg = "已转出数据不能再次转出";
                            }
                            else
                            {
                                modelzd.zc = true;
                                modelzd.zcrq = DateTime.Now;
                                modelzd.zcyy = in_zcyy;
                                modelzd.ja = true;
                                modelzd.jarq = DateTime.Now;
                                modelzd.jayy = "转出";
                                modelzd.jadw = currentOperator.dwmc;
                                modelzd.jays = currentOperator.xm;
                                listSql.Add(ChildBasicBusiness.UpdateSql(modelzd));
                            }
                        }
                        else if (in_type == "结案")
                        {
                            if (modelzd.ja)
                            {
                                strMsg = "已结案数据不能再次结案";
                            }
                            else
                            {
                                modelzd.ja = true;
                                modelzd.jarq = DateTime.Now;
                                modelzd.jayy = in_jayy;
                                modelzd.jadw = currentOperator.dwmc;
                                modelzd.jays = currentOperator.xm;
                                listSql.Add(ChildBasicBusiness.UpdateSql(modelzd));
                            }
                        }
                        else if (in_type == "取消结案")
                        {
                            if (!modelzd.ja)
                            {
                                strMsg = "非结案数据不能操作";
                            }
                            else
                            {
                                // Cancelling closure leaves zc untouched, so a transferred-out
                                // child stays zc true with no closure. Clearing both takes 取消转出.
                                modelzd.ja = false;
                                // Dates go back to DefaultValue.DefaultValueForNullDate rather
                                // than null, the same empty date zdWriteModel uses for zcrq.
                                modelzd.jarq = DefaultValue.DefaultValueForNullDate;
                                modelzd.jayy = null;
                                modelzd.jadw = null;
                                modelzd.jays = null;
                                listSql.Add(ChildBasicBusiness.UpdateSql(modelzd));
                            }
                        }
                        else if (in_type == "取消转出")
                        {
                            if (!modelzd.zc)
                            {
                                strMsg = "非转出数据不能操作";
                            }
                            else
                            {
                                modelzd.zc = false;
                                modelzd.zcrq = DefaultValue.DefaultValueForNullDate;
                                modelzd.zcyy = null;
                                modelzd.ja = false;
                                modelzd.jarq = DefaultValue.DefaultValueForNullDate;
                                modelzd.jayy = null;
                                modelzd.jadw = null;
                                modelzd.jays = null;
                                listSql.Add(ChildBasicBusiness.UpdateSql(modelzd));
                            }
                        }
                    }
                    // With no rule message the queue runs straight through ExecuteSqlTran, without
                    // the ExecuteSqlTranVal step the transfer methods use. An unknown type queues
                    // nothing yet still reports success. A rule message leaves strCode as it was
                    // rather than setting 400.
                    if (string.IsNullOrEmpty(strMsg))
                    {
                        DbHelper.ExecuteSqlTran(listSql);
                        strCode = StatusCode._200;
                        strMsg = "数据更新成功！";
                    }

                    Task task_Aux = new Task(() =>
                    {
                        try
                        {
                            if (listRz.Count > 0)
                            {
                                DbHelper.ExecuteSqlTran(listRz);
                            }
                        }
                        catch (Exception ex)
                        {
                            // Failures in this background write are logged under the tag zcja and
                            // never reach the caller.
                            bRzexcption.WriteExcption("zcja", ex, currentOperator);
                        }
                    });
                    task_Aux.Start();
                }
                else
                {
                    strMsg = "数据保存失败，参数错误！";
                }
            }
            catch (Exception ex)
            {
                strMsg = JString.ReplaceAll(ex.Message);
            }

            return JString.CallBackCode(strCode, strMsg, "data", _json.ToString().TrimEnd(','));
        }
        #endregion

        #region 儿童死亡接口
        /// <summary>
        /// 死亡信息登记
        /// </summary>
        /// <returns></returns>
        public string RegisterDeath()
        {
            // Records a child's death across three models loaded by etid. The basic condition
            // record holds the xsesw and xsesw_7t flags and details, the basic info holds the
            // closure, and the child record holds the zg_sw fields. All three updates are written
            // only when no rule message was set and ExecuteSqlTranVal returns true. A missing
            // condition record or an already closed case therefore writes nothing.
            try
            {
                if (BusinessLogic.bLoginCzy.AppCheckOperator(currentOperator, "sj_etbj_jbzl", "edit", ref strCode, ref strMsg))
                {
                    strMsg = string.Empty;
                    ArrayList listSql = new ArrayList();
                    ArrayList listRz = new ArrayList();

                    string in_etid = requst["etid"]; //儿童ETID

                    ChildRecord modelxse = new ChildRecord();
                    ChildBasicInfo modelzd = new ChildBasicInfo();
                    ChildBasicCondition modelxse_jbqk = new ChildBasicCondition();

                    modelzd = BusinessLogic.ChildBasicBusiness.GetModel(currentOperator.yhid, in_etid);
                    modelxse_jbqk = BusinessLogic.bSjetxsejbqk.GetModel(in_etid, currentOperator.yhid);
                    modelxse = BusinessLogic.ChildInfoBusiness.GetModel(currentOperator.yhid, in_etid);
                    if (modelxse_jbqk != null)
                    {
                        // The closed-case message does not stop the steps below. The models are
                        // still changed and queued, and the message blocks the write at the end.
                        if (modelzd.ja)
                        {
                            strMsg = "已结案数据不能操作!";
                        }
                        // Only the presence of the xsesw or xsesw_7t key matters, not its value.
                        // Each flag is set only while neither is set yet, so this method never
                        // makes both true. If both keys are sent, xsesw is set first and xsesw_7t
                        // is then skipped.
                        if (!string.IsNullOrEmpty(requst["xsesw"]) )
                        {
                            if( !modelxse_jbqk.xsesw && !modelxse_jbqk.xsesw_7t )
                            {
                                modelxse_jbqk.xsesw = true;
                            }
                        }
                        if (!string.IsNullOrEmpty(requst["xsesw_7t"]))
                        {
                            if (!modelxse_jbqk.xsesw && !modelxse_jbqk.xsesw_7t)
                            {
                                modelxse_jbqk.xsesw_7t = true;
                            }
                        }
                        // The death details are copied whenever either flag is true, including one
                        // already stored before this request, so a repeat call rewrites them.
                        if (modelxse_jbqk.xsesw || modelxse_jbqk.xsesw_7t)
                        { 
                            // 是否是死亡儿童
                            if (!string.IsNullOrEmpty(requst["xsesw_swsj"])) modelxse_jbqk.xsesw_swsj = JString.GMTToLocal(requst["xsesw_swsj"]);
                            // Hour and minute go through Convert.ToByte, so non-numeric text or
                            // values outside 0 to 255 throw and end in the catch with nothing
                            // written.
                            if (!string.IsNullOrEmpty(requst["xsesw_sj_s"])) modelxse_jbqk.xsesw_sj_s = Convert.ToByte(requst["xsesw_sj_s"]);
                            if (!string.IsNullOrEmpty(requst["xsesw_sj_f"])) modelxse_jbqk.xsesw_sj_f = Convert.ToByte(requst["xsesw_sj_f"]);
                            // These condition texts become empty strings when absent, overwriting
                            // stored values. The child record fields below instead keep their
                            // stored values when the key is absent.
                            modelxse_jbqk.xsesw_swddfl = requst["xsesw_swddfl"] == null ? "" : requst["xsesw_swddfl"].ToString();
                            modelxse_jbqk.xsesw_swdd = requst["xsesw_swdd"] == null ? "" : requst["xsesw_swdd"].ToString();
                            modelxse_jbqk.xsesw_yy = requst["xsesw_yy"] == null ? "" : requst["xsesw_yy"].ToString();
                            modelxse_jbqk.zg_sw_djczyxm = requst["zg_sw_djczyxm"] == null ? "" : requst["zg_sw_djczyxm"].ToString();
                            modelxse_jbqk.zg_sw_djdwmc = requst["zg_sw_djdwmc"] == null ? "" : requst["zg_sw_djdwmc"].ToString();
                            modelxse.zg_sw = true;
                            modelxse.zg_swyy = requst["xsesw_yy"] == null ? modelxse.zg_swyy : Convert.ToString(requst["xsesw_yy"]);
                            modelxse.zg_swdd = requst["xsesw_swdd"] == null ? modelxse.zg_swdd : Convert.ToString(requst["xsesw_swdd"]);
                            // zg_swsj is stored as the string form of the converted local time,
                            // not as a date.
                            modelxse.zg_swsj = requst["xsesw_swsj"] == null ? modelxse.zg_swsj : Convert.ToString(JString.GMTToLocal(requst["xsesw_swsj"]));
                            modelxse.zg_swsj_s = requst["xsesw_sj_s"] == null ? modelxse.zg_swsj_s : Convert.ToString(requst["xsesw_sj_s"]);
                            modelxse.zg_swsj_f = requst["xsesw_sj_f"] == null ? modelxse.zg_swsj_f : Convert.ToString(requst["xsesw_sj_f"]);
                        }
                        // 是否是儿童
                        if (!string.IsNullOrEmpty(requst["etsw"]))
                        {
                            // 是否是死亡儿童
                            if (!modelxse_jbqk.xsesw && !modelxse_jbqk.xsesw_7t)
                            {
                                // With etsw present, the case is closed with reason 死亡 only when
                                // neither newborn-death flag is set. A death recorded through
                                // xsesw or xsesw_7t therefore does not close the case here.
                                modelzd.ja = true;
                                modelzd.jayy = "死亡";
                                modelzd.jarq = System.DateTime.Now;
                                modelzd.jadw = currentOperator.dwmc;
                                modelzd.jays = currentOperator.xm;
                            }
                        }
                        // All three updates are queued in this order every time, even when the
                        // request changed only some fields.
                        listSql.Add(bSjetxsejbqk.UpdateSql(modelxse_jbqk));
                        listSql.Add(ChildBasicBusiness.UpdateSql(modelzd));
                        listSql.Add(ChildInfoBusiness.UpdateSql(modelxse));
                    }
                    else
                    {
                        strMsg = "未找到儿童基本情况信息";
                    }

                        // A rule message and a failed ExecuteSqlTranVal both answer 400, and the
                        // reply carries whichever message was set last.
                        if (string.IsNullOrEmpty(strMsg) && DbHelper.ExecuteSqlTranVal(listSql, ref strMsg))
                        {
                            DbHelper.ExecuteSqlTran(listSql);
                            strCode = StatusCode._200;
                            strMsg = "数据提交成功！";
                        }
                        else
                        {
                            strCode = StatusCode._400;
                        }

                        Task task_Aux = new Task(() =>
                         {
                             try
                             {
                                 if (listRz.Count > 0)
                                 {
                                     DbHelper.ExecuteSqlTran(listRz);
                                 }
                             }
                             catch (Exception ex)
                             {
                                 // Background failures here are logged under the same tag zdjl as
                                 // the transfer methods.
                                 bRzexcption.WriteExcption("zdjl", ex, currentOperator);
                             }
                         });
                        task_Aux.Start();
                }
                else
                {
                    strMsg = "数据保存失败，参数错误！";
                }
            }
            catch (Exception ex)
            {
                strMsg = JString.ReplaceAll(ex.Message);
            }

            return JString.CallBackCode(strCode, strMsg, "data", _json.ToString().TrimEnd(','));
        }


        #endregion

    }
}
