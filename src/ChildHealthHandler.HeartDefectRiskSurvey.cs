/*
 * Serves request handlers for child health records: soft-deleting and listing rows of the
 * sj_et_xxb_sfb table, loading, saving and soft-deleting a per-child survey in sj_et_xxb_hgxdc,
 * and a filtered, paged search over children joined to their registration, screening and diagnosis
 * rows. Each public handler first asks bLoginCzy.AppCheckOperator about its table and action, then
 * reads parameters from this.requst. Results go back through the shared strCode and strMsg fields,
 * which CallBackCode turns into the response string along with a data payload. The read handlers
 * append to the shared _json builder and page through JImportData.JGetDataSet using _pageCurrent,
 * _pageSize, rowStart and rowEnd. Request text placed into SQL passes through SqlLiteral, and
 * client sort column names pass through SafeSortName.
 */
namespace AppEtbj
{
    using AppInterFace;
    using BusinessLogic;
    using DataModels;
    using JDBGeneral;
    using JGeneral;
    using Newtonsoft.Json.Linq;
    using System;
    using System.Collections;
    using System.Collections.Generic;
    using System.Data;
    using System.Text;
    using System.Web;

    public partial class ChildHealthHandler
    {
        /// <summary>
        /// Soft-deletes one sfb row. Instead of removing it, the method sets zt to 1, stamps the
        /// deleting operator's name and the time, and writes that update. The response data is
        /// always an empty array, so success shows only through strCode and strMsg.
        /// </summary>
        public string chd_sfbDelete()
        {
            try
            {
                // A failed permission check leaves strCode and strMsg as AppCheckOperator set
                // them, and they are returned unchanged.
                if (bLoginCzy.AppCheckOperator(this.currentOperator, "sj_et_xxb_sfb", "delete", ref this.strCode, ref this.strMsg))
                {
                    // Cleared so the later checks start from an empty message; ExecuteSqlTranVal
                    // also writes into it by reference.
                    this.strMsg = string.Empty;
                    string sjid = this.requst["sjid"];
                    if (!string.IsNullOrEmpty(sjid))
                    {
                        // The row is looked up with the operator's yhid, so a sjid outside that
                        // scope returns null and takes the error branch.
                        ScreeningRecord3 sfb = bSjetxxbsfb.GetModel(this.currentOperator.yhid, sjid);
                        if (sfb != null)
                        {
                            ArrayList list = new ArrayList();
                            // zt=1 marks the row deleted, and the search handlers filter on zt=0,
                            // so the row drops out of later listings.
                            sfb.zt = 1;
                            sfb.scczyxm = this.currentOperator.xm;
                            sfb.scrq = new DateTime?(DateTime.Now);
                            list.Add(bSjetxxbsfb.UpdateSql(sfb));
                            // The update list reaches ExecuteSqlTran only when ExecuteSqlTranVal
                            // returns true. Otherwise strCode stays as it was and strMsg holds
                            // whatever ExecuteSqlTranVal wrote.
                            if (DbHelper.ExecuteSqlTranVal(list, ref this.strMsg))
                            {
                                DbHelper.ExecuteSqlTran(list);
                                this.strCode = StatusCode._200;
                                this.strMsg = "数据删除成功";
                            }
                        }
                        else
                        {
                            this.strMsg = "数据删除失败，数据错误！";
                        }
                    }
                    else
                    {
                        this.strMsg = "数据删除失败，参数错误";
                    }
                }
            }
            catch (Exception exception)
            {
                // Any exception thrown inside the try block becomes the message, while strCode
                // keeps its last value.
                this.strMsg = exception.Message.ReplaceAll();
            }
            return this.strCode.CallBackCode(this.strMsg, "data", "[]");
        }

        /// <summary>
        /// Lists the non-deleted sfb rows of one child (etid), newest sfsj first by default, each
        /// joined to that child's active jbzl row for ja and jasj.
        /// </summary>
        public string chd_sfbSearch()
        {
            try
            {
                if (bLoginCzy.AppCheckOperator(this.currentOperator, "sj_et_xxb_sfb", "browse", ref this.strCode, ref this.strMsg))
                {
                    string fields = string.Empty;
                    string from = string.Empty;
                    string etid = this.requst["etid"];
                    string sord = "desc";
                    string sidx = "sfb.sfsj";
                    string pk = "sfb.sjid";
                    DataSet table = new DataSet();
                    // A non-numeric page or pageSize makes Convert.ToInt32 throw, which ends in
                    // the catch block.
                    if (!string.IsNullOrEmpty(this.requst["page"]))
                    {
                        this._pageCurrent = Convert.ToInt32(this.requst["page"]);
                    }
                    if (!string.IsNullOrEmpty(this.requst["pageSize"]))
                    {
                        this._pageSize = Convert.ToInt32(this.requst["pageSize"]);
                        // Zero or negative sizes fall back to 1500 rows per page.
                        if (this._pageSize < 1)
                        {
                            this._pageSize = 0x5dc;
                        }
                        // Sort options are read only when pageSize is supplied; otherwise the
                        // default order stays.
                        if (!string.IsNullOrEmpty(this.requst["sortOrder"]))
                        {
                            sord = SafeSortOrder(this.requst["sortOrder"]);
                            // The client's column name is used only if it passes SafeSortName;
                            // anything else sorts by sfb.sfsj.
                            sidx = SafeSortName(this.requst["sortName"], sidx);
                        }
                    }
                    // Converts a 1-based page into an inclusive row range: page 3 with size 20
                    // gives rows 41 to 60. When page is missing or not positive, rowStart and
                    // rowEnd keep their prior values.
                    if (this._pageCurrent > 0)
                    {
                        this.rowStart = ((this._pageCurrent - 1) * this._pageSize) + 1;
                        this.rowEnd = this._pageCurrent * this._pageSize;
                    }
                    // The left join keeps sfb rows that have no active jbzl row, and their ja and
                    // jasj come back null.
                    from = DbHelper._ET + ".dbo.sj_et_xxb_sfb sfb left join " + DbHelper._ET + ".dbo.sj_et_xxb_jbzl jbzl on sfb.etid=jbzl.etid and jbzl.zt=0  ";
                    fields = " sfb.*,jbzl.ja,jbzl.jasj ";
                    // etid is quoted through SqlLiteral. If etid is missing, SqlLiteral returns
                    // null, which concatenates as an empty string, so the filter compares etid
                    // against ''.
                    table = JImportData.JGetDataSet(pk, from, fields, this.rowStart, this.rowEnd, sidx, sord, " and sfb.zt=0 and sfb.etid='" + SqlLiteral(etid) + "'");
                    table.Dispose();
                    this._json.Append(table.DataSetToDataGrid());
                    this.strCode = StatusCode._200;
                    this.strMsg = "数据获取成功";
                }
            }
            catch (Exception exception)
            {
                this.strMsg = exception.Message.ToString().ReplaceAll();
            }
            // TrimEnd strips any trailing commas from the accumulated JSON before it is wrapped as
            // the data member.
            return this.strCode.CallBackCode(this.strMsg, "data", this._json.ToString().TrimEnd(new char[] { ',' }));
        }

        /// <summary>
        /// Builds the edit-form payload for a child's hgxdc survey: the first active survey row, if
        /// any, as a JSON object, plus five fields from the child's basic record.
        /// </summary>
        public string chd_hgxInit()
        {
            try
            {
                if (!bLoginCzy.AppCheckOperator(this.currentOperator, "sj_et_xxb_hgxdc", "browse", ref this.strCode, ref this.strMsg))
                {
                    // Returns at once with the code and message set by the permission check.
                    return this.strCode.CallBackCode(this.strMsg, "data", this._json.ToString().TrimEnd(new char[] { ',' }));
                }
                string id = this.requst["etid"];
                JObject jo = new JObject();
                // The filter is passed as a raw SQL fragment, so etid goes through SqlLiteral. If
                // several rows match, only the first is used.
                List<HgxSurvey> modelFilter = bSjetxxbhgxdc.GetModelFilter(this.currentOperator.yhid, "and zt=0 and etid='" + SqlLiteral(id) + "'");
                if (modelFilter.Count > 0)
                {
                    // Serializing the model and reparsing it gives a JObject that more properties
                    // can be added to.
                    jo = JObject.Parse(JsonHelper.SerializeObject(modelFilter[0]));
                }
                // Child fields come from ChildInfoBusiness by the same etid. If no child is found,
                // the object goes out without them, and with no survey either it stays empty.
                ChildRecord xse = ChildInfoBusiness.GetModel(this.currentOperator.yhid, id);
                if (xse != null)
                {
                    // JObject.Add throws if the property name already exists, so these five keys
                    // must not clash with properties of the serialized survey.
                    jo.Add("xm", xse.xm);
                    jo.Add("xb", xse.xb);
                    jo.Add("csrq", xse.csrq);
                    jo.Add("mq_xm", xse.mq_xm);
                    jo.Add("jsyy", xse.jsyy);
                }
                // Success and the payload are set only while strMsg is still empty.
                if (string.IsNullOrEmpty(this.strMsg))
                {
                    this.strCode = StatusCode._200;
                    this.strMsg = "数据读取成功";
                    this._json.Append(JsonHelper.SerializeObject(jo));
                }
            }
            catch (Exception exception)
            {
                this.strMsg = exception.Message.ToString().ReplaceAll();
            }
            return this.strCode.CallBackCode(this.strMsg, "data", this._json.ToString().TrimEnd(new char[] { ',' }));
        }

        /// <summary>
        /// Creates or updates an hgxdc survey from request fields, writes it through
        /// ExecuteSqlTran, and echoes the saved model as data.
        /// </summary>
        public string chd_hgxdcSave()
        {
            try
            {
                if (bLoginCzy.AppCheckOperator(this.currentOperator, "sj_et_xxb_hgxdc", "add", ref this.strCode, ref this.strMsg))
                {
                    ArrayList sqlList = new ArrayList();
                    // True when no sjid is sent, and then a new row is built; a non-blank sjid
                    // loads the existing row for update instead.
                    bool oldRow = string.IsNullOrWhiteSpace(this.requst["sjid"]);
                    HgxSurvey hgxdc = new HgxSurvey();
                    // A missing etid only records a message here. The model is still filled, but
                    // the write at the end is skipped because strMsg is no longer empty.
                    if (string.IsNullOrEmpty(this.requst["etid"]))
                    {
                        this.strMsg = "请先选择一个儿童";
                    }
                    if (oldRow)
                    {
                        // New rows get an id from JImportData.GetTableid for the operator's dwid,
                        // plus owner, status and creation stamps.
                        hgxdc.sjid = JImportData.GetTableid(this.currentOperator.dwid);
                        hgxdc.etid = this.requst["etid"];
                        hgxdc.yhid = this.currentOperator.yhid;
                        hgxdc.dwid = this.currentOperator.dwid;
                        hgxdc.zt = 0;
                        hgxdc.cjrq = new DateTime?(DateTime.Now);
                        hgxdc.cjczyxm = this.currentOperator.xm;
                    }
                    else
                    {
                        // The existing row is read in the operator's yhid scope. If it is not
                        // found, the request ends with an error before any field is touched.
                        hgxdc = bSjetxxbhgxdc.GetModel(this.currentOperator.yhid, this.requst["sjid"]);
                        if (hgxdc == null)
                        {
                            this.strMsg = "数据保存失败，数据发生错误";
                            return this.strCode.CallBackCode(this.strMsg, "data", this._json.ToString().TrimEnd(new char[] { ',' }));
                        }
                        else
                        {
                            // Every update resets zt to 0 and stamps the update time and the
                            // operator's name.
                            hgxdc.zt = 0;
                            hgxdc.gxrq = new DateTime?(DateTime.Now);
                            hgxdc.gxczyxm = this.currentOperator.xm;
                        }
                    }
                    // Numeric fields are converted only when present and non-empty, since
                    // Convert.ToByte throws on an empty string. A value that is not numeric, or
                    // lies outside 0 to 255, throws FormatException or OverflowException and ends
                    // in the catch block.
                    if (!string.IsNullOrEmpty(this.requst["fq_nl"]))
                    {
                        hgxdc.fq_nl = (this.requst["fq_nl"] == null) ? hgxdc.fq_nl : new byte?(Convert.ToByte(this.requst["fq_nl"].ToString()));
                    }
                    // Text fields follow one rule: a key absent from the request keeps the model's
                    // current value, while a key sent empty overwrites it with an empty string.
                    hgxdc.fq_whcd = (this.requst["fq_whcd"] == null) ? hgxdc.fq_whcd : this.requst["fq_whcd"].ToString();
                    if (!string.IsNullOrEmpty(this.requst["mq_nl"]))
                    {
                        hgxdc.mq_nl = (this.requst["mq_nl"] == null) ? hgxdc.mq_nl : new byte?(Convert.ToByte(this.requst["mq_nl"].ToString()));
                    }
                    hgxdc.mq_whcd = (this.requst["mq_whcd"] == null) ? hgxdc.mq_whcd : this.requst["mq_whcd"].ToString();
                    // Region ids are resolved through RegionBusiness.GetDqid and then looked up.
                    // When the lookup finds a region, its dqid, arrdqid and dqfhmc replace the
                    // three stored fields together; otherwise all three stay as they were.
                    string strdqid = (this.requst["hkdz_dqid"] == null) ? hgxdc.hkdz_dqid : Convert.ToString(this.requst["hkdz_dqid"]);
                    string dqid = RegionBusiness.GetDqid(strdqid);
                    AdminRegion xzdq = RegionBusiness.GetModel(this.currentOperator.yhid, dqid);
                    if (xzdq != null)
                    {
                        hgxdc.hkdz_arrdqid = xzdq.arrdqid;
                        hgxdc.hkdz_dqid = xzdq.dqid;
                        hgxdc.hkdz_dqfhmc = xzdq.dqfhmc;
                    }
                    // The home-address region is resolved the same way, reusing the dqid and xzdq
                    // variables.
                    string jtzzDqid = (this.requst["jtzz_dqid"] == null) ? hgxdc.jtzz_dqid : Convert.ToString(this.requst["jtzz_dqid"]);
                    dqid = RegionBusiness.GetDqid(jtzzDqid);
                    xzdq = RegionBusiness.GetModel(this.currentOperator.yhid, dqid);
                    if (xzdq != null)
                    {
                        hgxdc.jtzz_arrdqid = xzdq.arrdqid;
                        hgxdc.jtzz_dqid = xzdq.dqid;
                        hgxdc.jtzz_dqfhmc = xzdq.dqfhmc;
                    }
                    hgxdc.jtzz_mx = (this.requst["jtzz_mx"] == null) ? hgxdc.jtzz_mx : Convert.ToString(this.requst["jtzz_mx"]);
                    hgxdc.ycs = (this.requst["ycs"] == null) ? hgxdc.ycs : Convert.ToString(this.requst["ycs"]);
                    hgxdc.ycs_mx = (this.requst["ycs_mx"] == null) ? hgxdc.ycs_mx : Convert.ToString(this.requst["ycs_mx"]);
                    hgxdc.jzs = (this.requst["jzs"] == null) ? hgxdc.jzs : Convert.ToString(this.requst["jzs"]);
                    hgxdc.jzs_mx = (this.requst["jzs_mx"] == null) ? hgxdc.jzs_mx : Convert.ToString(this.requst["jzs_mx"]);
                    if (!string.IsNullOrEmpty(this.requst["yc"]))
                    {
                        hgxdc.yc = (this.requst["yc"] == null) ? hgxdc.yc : new byte?(Convert.ToByte(this.requst["yc"].ToString()));
                    }
                    if (!string.IsNullOrEmpty(this.requst["cc"]))
                    {
                        hgxdc.cc = (this.requst["cc"] == null) ? hgxdc.cc : new byte?(Convert.ToByte(this.requst["cc"].ToString()));
                    }
                    hgxdc.yz = (this.requst["yz"] == null) ? hgxdc.yz : Convert.ToString(this.requst["yz"]);
                    hgxdc.yq_yyjc = (this.requst["yq_yyjc"] == null) ? hgxdc.yq_yyjc : Convert.ToString(this.requst["yq_yyjc"]);
                    hgxdc.yq_xg = (this.requst["yq_xg"] == null) ? hgxdc.yq_xg : Convert.ToString(this.requst["yq_xg"]);
                    hgxdc.yq_ys = (this.requst["yq_ys"] == null) ? hgxdc.yq_ys : Convert.ToString(this.requst["yq_ys"]);
                    hgxdc.yz_gfjc = (this.requst["yz_gfjc"] == null) ? hgxdc.yz_gfjc : Convert.ToString(this.requst["yz_gfjc"]);
                    hgxdc.yz_hb = (this.requst["yz_hb"] == null) ? hgxdc.yz_hb : Convert.ToString(this.requst["yz_hb"]);
                    hgxdc.yz_yw = (this.requst["yz_yw"] == null) ? hgxdc.yz_yw : Convert.ToString(this.requst["yz_yw"]);
                    hgxdc.yz_yd = (this.requst["yz_yd"] == null) ? hgxdc.yz_yd : Convert.ToString(this.requst["yz_yd"]);
                    hgxdc.fm_zx = (this.requst["fm_zx"] == null) ? hgxdc.fm_zx : Convert.ToString(this.requst["fm_zx"]);
                    hgxdc.fm_qj = (this.requst["fm_qj"] == null) ? hgxdc.fm_qj : Convert.ToString(this.requst["fm_qj"]);
                    if (!string.IsNullOrEmpty(this.requst["dcrq"]))
                    {
                        // GMTToLocal turns the client's date text into a local DateTime before it
                        // is stored.
                        hgxdc.dcrq = (this.requst["dcrq"] == null) ? hgxdc.dcrq : this.requst["dcrq"].ToString().GMTToLocal();
                    }
                    hgxdc.sznl = (this.requst["sznl"] == null) ? hgxdc.sznl : this.requst["sznl"].ToString();
                    if (!string.IsNullOrEmpty(this.requst["nl"]))
                    {
                        hgxdc.nl = (this.requst["nl"] == null) ? hgxdc.nl : new byte?(Convert.ToByte(this.requst["nl"].ToString()));
                    }
                    if (!string.IsNullOrEmpty(this.requst["yl"]))
                    {
                        hgxdc.yl = (this.requst["yl"] == null) ? hgxdc.yl : new byte?(Convert.ToByte(this.requst["yl"].ToString()));
                    }
                    // A numeric dcys is treated as a personnel id and replaced by that person's
                    // name. A value that is empty, missing or non-numeric is stored exactly as
                    // sent, so an absent key sets dcys to null.
                    if (!string.IsNullOrEmpty(this.requst["dcys"]) && this.IsNumberic(this.requst["dcys"]))
                    {
                        // If no personnel record matches, dcys keeps its previous value.
                        if (UnitPersonnelBll.GetModel(this.currentOperator.yhid, this.requst["dcys"]) != null)
                        {
                            hgxdc.dcys = UnitPersonnelBll.GetModel(this.currentOperator.yhid, this.requst["dcys"]).xm;
                        }
                    }
                    else
                    {
                        hgxdc.dcys = this.requst["dcys"];
                    }
                    // dcdwid and its name dcdwmc are set only for numeric ids, and any other value
                    // leaves both untouched. When no unit is found, the id is still stored but
                    // dcdwmc is left unchanged.
                    if (!string.IsNullOrEmpty(this.requst["dcdwid"]) && this.IsNumberic(this.requst["dcdwid"]))
                    {
                        hgxdc.dcdwid = this.requst["dcdwid"];
                        if (bDmxtgldwdm.GetModel(this.currentOperator.yhid, this.requst["dcdwid"]) != null)
                        {
                            hgxdc.dcdwmc = bDmxtgldwdm.GetModel(this.currentOperator.yhid, this.requst["dcdwid"]).mc;
                        }
                    }
                    // A single entry goes into the list for both new and existing rows. The model
                    // carries its sjid either from GetTableid or from the loaded row.
                    sqlList.Add(bSjetxxbhgxdc.InsertUpdateSqlForValue(hgxdc));
                    // Skipped when the etid check above set a message. In that case strCode is not
                    // set to success and no data is returned.
                    if (string.IsNullOrEmpty(this.strMsg))
                    {
                        DbHelper.ExecuteSqlTran(sqlList);
                        this.strCode = StatusCode._200;
                        this.strMsg = "数据保存成功";
                        // The saved model is returned, including a newly generated sjid, so the
                        // client can send that sjid on its next save.
                        this._json.Append(JsonHelper.SerializeObject(hgxdc));
                    }
                }
            }
            catch (Exception exception)
            {
                this.strMsg = exception.Message.ToString().ReplaceAll();
            }
            return this.strCode.CallBackCode(this.strMsg, "data", this._json.ToString().TrimEnd(new char[] { ',' }));
        }

        /// <summary>
        /// Soft-deletes an hgxdc survey the same way chd_sfbDelete handles sfb rows: zt becomes 1
        /// and the deleting operator's name and time are stamped. The data payload is always an
        /// empty array.
        /// </summary>
        public string chd_hgxdcDelete()
        {
            try
            {
                if (bLoginCzy.AppCheckOperator(this.currentOperator, "sj_et_xxb_hgxdc", "delete", ref this.strCode, ref this.strMsg))
                {
                    this.strMsg = string.Empty;
                    string sjid = this.requst["sjid"];
                    if (!string.IsNullOrEmpty(sjid))
                    {
                        HgxSurvey hgxdc = bSjetxxbhgxdc.GetModel(this.currentOperator.yhid, sjid);
                        if (hgxdc != null)
                        {
                            ArrayList list = new ArrayList();
                            hgxdc.zt = 1;
                            hgxdc.scczyxm = this.currentOperator.xm;
                            hgxdc.scrq = new DateTime?(DateTime.Now);
                            list.Add(bSjetxxbhgxdc.UpdateSql(hgxdc));
                            // ExecuteSqlTran runs only after ExecuteSqlTranVal returns true;
                            // otherwise the message ExecuteSqlTranVal wrote is returned.
                            if (DbHelper.ExecuteSqlTranVal(list, ref this.strMsg))
                            {
                                DbHelper.ExecuteSqlTran(list);
                                this.strCode = StatusCode._200;
                                this.strMsg = "数据删除成功";
                            }
                        }
                        else
                        {
                            this.strMsg = "数据删除失败，数据错误！";
                        }
                    }
                    else
                    {
                        this.strMsg = "数据删除失败，参数错误";
                    }
                }
            }
            catch (Exception exception)
            {
                this.strMsg = exception.Message.ReplaceAll();
            }
            return this.strCode.CallBackCode(this.strMsg, "data", "[]");
        }

        /// <summary>
        /// Searches children in sj_et_xse scoped to the operator's yhid, left-joined to their
        /// active registration (yexx), screening (scjl) and diagnosis (zdjl) rows. Each non-empty
        /// request parameter adds one AND clause to the WHERE fragment collected in builder.
        /// </summary>
        public string SearchBirthRegistrations()
        {
            try
            {
                if (bLoginCzy.AppCheckOperator(this.currentOperator, "sj_et_xxb_yexx", "browse", ref this.strCode, ref this.strMsg))
                {
                    string fields = string.Empty;
                    string from = string.Empty;
                    string sord = "desc";
                    // The default order is registration time descending, and pk names the column
                    // JGetDataSet pages on.
                    string sidx = "yexx.djsj";
                    string pk = "yexx.yeid";
                    DataSet table = new DataSet();
                    StringBuilder builder = new StringBuilder();
                    if (!string.IsNullOrEmpty(this.requst["page"]))
                    {
                        this._pageCurrent = Convert.ToInt32(this.requst["page"]);
                    }
                    if (!string.IsNullOrEmpty(this.requst["pageSize"]))
                    {
                        this._pageSize = Convert.ToInt32(this.requst["pageSize"]);
                        if (this._pageSize < 1)
                        {
                            this._pageSize = 0x5dc;
                        }
                        if (!string.IsNullOrEmpty(this.requst["sortOrder"]))
                        {
                            sord = SafeSortOrder(this.requst["sortOrder"]);
                            sidx = SafeSortName(this.requst["sortName"], sidx);
                        }
                    }
                    if (this._pageCurrent > 0)
                    {
                        this.rowStart = ((this._pageCurrent - 1) * this._pageSize) + 1;
                        this.rowEnd = this._pageCurrent * this._pageSize;
                    }
                    // Date ranges arrive as "start,end", and either side may be empty. The end
                    // bound is moved one day later and compared with <, so a range ending on day D
                    // includes every time during D.
                    if (!string.IsNullOrEmpty(this.requst["djsj"]))
                    {
                        string[] djsjParts = this.requst["djsj"].Split(new char[] { ',' });
                        string djsjStart = (djsjParts.Length != 0) ? djsjParts[0] : "";
                        string djsjEnd = (djsjParts.Length > 1) ? djsjParts[1] : "";
                        if (!string.IsNullOrEmpty(djsjStart))
                        {
                            builder.Append(" and yexx.djsj>='" + djsjStart.GMTToLocal().ToString("yyyy-MM-dd") + "'");
                        }
                        if (!string.IsNullOrEmpty(djsjEnd))
                        {
                            builder.Append(" and yexx.djsj<'" + djsjEnd.GMTToLocal().AddDays(1.0).ToString("yyyy-MM-dd") + "'");
                        }
                    }
                    if (!string.IsNullOrEmpty(this.requst["csrq"]))
                    {
                        string[] csrqParts = this.requst["csrq"].Split(new char[] { ',' });
                        string csrqStart = (csrqParts.Length != 0) ? csrqParts[0] : "";
                        string csrqEnd = (csrqParts.Length > 1) ? csrqParts[1] : "";
                        if (!string.IsNullOrEmpty(csrqStart))
                        {
                            builder.Append(" and yexx.csrq>='" + csrqStart.GMTToLocal().ToString("yyyy-MM-dd") + "'");
                        }
                        if (!string.IsNullOrEmpty(csrqEnd))
                        {
                            builder.Append(" and yexx.csrq<'" + csrqEnd.GMTToLocal().AddDays(1.0).ToString("yyyy-MM-dd") + "'");
                        }
                    }
                    // Name and parent-name filters are exact matches, not LIKE patterns.
                    if (!string.IsNullOrEmpty(this.requst["xm"]))
                    {
                        builder.Append(" and xse.xm='" + SqlLiteral(this.requst["xm"]) + "'");
                    }
                    if (!string.IsNullOrEmpty(this.requst["xb"]))
                    {
                        builder.Append(" and xse.xb='" + SqlLiteral(this.requst["xb"]) + "'");
                    }
                    if (!string.IsNullOrEmpty(this.requst["fq_xm"]))
                    {
                        builder.Append(" and xse.fq_xm='" + SqlLiteral(this.requst["fq_xm"]) + "'");
                    }
                    if (!string.IsNullOrEmpty(this.requst["mq_xm"]))
                    {
                        builder.Append(" and xse.mq_xm='" + SqlLiteral(this.requst["mq_xm"]) + "'");
                    }
                    if (!string.IsNullOrEmpty(this.requst["djys"]))
                    {
                        builder.Append(" and yexx.djys='" + SqlLiteral(this.requst["djys"]) + "'");
                    }
                    // hklb chooses how the child's registered-address region id compares with 2-,
                    // 4- and 6-character prefixes of the operator's dqid. For an operator dqid
                    // starting 123456, a 2-character match is LIKE '12%' and a 6-character
                    // exclusion is NOT LIKE '123456%'. An unlisted or missing hklb adds no clause,
                    // and a dqid shorter than six characters makes Substring throw.
                    string hklb = this.requst["hklb"];
                    switch (hklb)
                    {
                        case "县内":
                            builder.Append(" and xse.hkdz_dqid like '" + this.currentOperator.dqid.Substring(0, 6) + "%'");
                            break;

                        case "县外":
                            builder.Append(" and (xse.hkdz_dqid like '" + this.currentOperator.dqid.Substring(0, 2) + "%' and xse.hkdz_dqid not like '" + this.currentOperator.dqid.Substring(0, 6) + "%') ");
                            break;

                        case "市内":
                            builder.Append(" and (xse.hkdz_dqid like '" + this.currentOperator.dqid.Substring(0, 2) + "%' and xse.hkdz_dqid  like '" + this.currentOperator.dqid.Substring(0, 4) + "%') ");
                            break;

                        case "市外":
                            builder.Append(" and (xse.hkdz_dqid like '" + this.currentOperator.dqid.Substring(0, 2) + "%' and xse.hkdz_dqid not like '" + this.currentOperator.dqid.Substring(0, 4) + "%') ");
                            break;

                        case "省外":
                            builder.Append(" and xse.hkdz_dqid not like '" + this.currentOperator.dqid.Substring(0, 2) + "%'");
                            break;

                        case "市内县外":
                            builder.Append(" and (xse.hkdz_dqid like '" + this.currentOperator.dqid.Substring(0, 2) + "%' and xse.hkdz_dqid  like '" + this.currentOperator.dqid.Substring(0, 4) + "%' and xse.hkdz_dqid not  like '" + this.currentOperator.dqid.Substring(0, 6) + "%') ");
                            break;

                        case "省内县外":
                            builder.Append(" and (xse.hkdz_dqid like '" + this.currentOperator.dqid.Substring(0, 2) + "%' and  xse.hkdz_dqid not like '" + this.currentOperator.dqid.Substring(0, 6) + "%')");
                            break;

                        case "省内市外":
                            builder.Append(" and (xse.hkdz_dqid like '" + this.currentOperator.dqid.Substring(0, 2) + "%' and xse.hkdz_dqid not like '" + this.currentOperator.dqid.Substring(0, 4) + "%')");
                            break;
                    }
                    // Because yexx, scjl and zdjl are left joins, testing their key for null
                    // selects children with or without a matching active row. Values other than
                    // the two listed add nothing.
                    if (!string.IsNullOrEmpty(this.requst["djfw"]))
                    {
                        if (this.requst["djfw"] == "已登记")
                        {
                            builder.Append(" and yexx.yeid is not null");
                        }
                        else if (this.requst["djfw"] == "未登记")
                        {
                            builder.Append(" and  yexx.yeid is  null");
                        }
                    }
                    if (!string.IsNullOrEmpty(this.requst["scfw"]))
                    {
                        if (this.requst["scfw"] == "已筛查")
                        {
                            builder.Append(" and scjl.sjid is not null");
                        }
                        else if (this.requst["scfw"] == "未筛查")
                        {
                            builder.Append(" and  scjl.sjid is  null");
                        }
                    }
                    if (!string.IsNullOrEmpty(this.requst["zdfw"]))
                    {
                        if (this.requst["zdfw"] == "已诊断")
                        {
                            builder.Append(" and zdjl.sjid is not null");
                        }
                        else if (this.requst["zdfw"] == "未诊断")
                        {
                            builder.Append(" and  zdjl.sjid is  null");
                        }
                    }
                    // The requested dqid is shortened by ShorDqid and quoted, then used as a LIKE
                    // prefix in the dqlx clause below.
                    string strdqid = SqlLiteral(this.requst["dqid"].ShorDqid());
                    string dqlx = this.requst["dqlx"];
                    // This status and yhid clause is added on every request, whatever other
                    // filters are present.
                    builder.Append(" and  xse.zt=0  and xse.yhid='" + this.currentOperator.yhid + "' ");
                    // dqlx picks which region columns must start with the prefix. mq_hkdz goes
                    // through a subquery on sj_et_xse_jbqk, and an unlisted value adds no region
                    // clause.
                    switch (dqlx)
                    {
                        case "hkdz":
                            builder.Append(" and xse.hkdz_dqid like '" + strdqid + "%'");
                            break;

                        case "jtzz":
                            builder.Append(" and xse.jtzz_dqid like '" + strdqid + "%'");
                            break;

                        case "gsd":
                            builder.Append(" and xse.gsd_dqid like '" + strdqid + "%'");
                            break;

                        case "mq_hkdz":
                            builder.Append(" and xse.etid in (select etid from " + DbHelper._ET + ".dbo.sj_et_xse_jbqk where zt=0 and mq_hkdz_dqid like '" + strdqid + "%')");
                            break;

                        case "or":
                            builder.Append(" and (  xse.jtzz_dqid like '" + strdqid + "%' or xse.hkdz_dqid like '" + strdqid + "%')");
                            break;

                        case "and":
                            builder.Append(" and ( xse.jtzz_dqid like '" + strdqid + "%' and xse.hkdz_dqid like '" + strdqid + "%')");
                            break;
                    }
                    // The unit filters form one parenthesized OR group led by the registering
                    // unit. gsdwid and jsyyid only widen the match, and they are ignored unless
                    // djdwid is present.
                    if (!string.IsNullOrEmpty(this.requst["djdwid"]))
                    {
                        builder.Append(" and ( yexx.djdwid = '" + SqlLiteral(this.requst["djdwid"]) + "'");
                        if (!string.IsNullOrEmpty(this.requst["gsdwid"]))
                        {
                            builder.Append(" or  xse.gsdwid = '" + SqlLiteral(this.requst["gsdwid"]) + "'");
                        }
                        if (!string.IsNullOrEmpty(this.requst["jsyyid"]))
                        {
                            builder.Append(" or  xse.jsyyid = '" + SqlLiteral(this.requst["jsyyid"]) + "'");
                        }
                        builder.Append(")");
                    }
                    // In the same way, hkdz_dqid only adds an OR alternative to gsd_dqid and is
                    // ignored without it.
                    if (!string.IsNullOrEmpty(this.requst["gsd_dqid"]))
                    {
                        builder.Append(" and ( xse.gsd_dqid = '" + SqlLiteral(this.requst["gsd_dqid"]) + "'");
                        if (!string.IsNullOrEmpty(this.requst["hkdz_dqid"]))
                        {
                            builder.Append(" or  xse.hkdz_dqid = '" + SqlLiteral(this.requst["hkdz_dqid"]) + "'");
                        }
                        builder.Append(")");
                    }
                    // The join conditions include zt=0, so deleted registration, screening or
                    // diagnosis rows read as absent rather than dropping the child from the
                    // results.
                    from = " " + DbHelper._ET + ".dbo.sj_et_xse xse    left join " + DbHelper._ET + ".dbo.sj_et_xxb_yexx yexx  on xse.etid=yexx.etid and yexx.zt=0 " + "left join " + DbHelper._ET + ".dbo.sj_et_xxb_scjl scjl on scjl.etid=xse.etid and scjl.zt=0 " + "left join " + DbHelper._ET + ".dbo.sj_et_xxb_zdjl zdjl on zdjl.etid=xse.etid and zdjl.zt=0";
                    fields = "xse.xm ,xse.xb,xse.fq_xm,xse.mq_xm,xse.jsyy,scjl.scjg,zdjl.zdjg, yexx.djsj,yexx.csrq,yexx.sznl,yexx.tsqk,yexx.djys,yexx.djdwmc,yexx.jtzz_dqfhmc,yexx.jtzz_mx,yexx.lxr1,yexx.lxr1_dh";
                    table = JImportData.JGetDataSet(pk, from, fields, this.rowStart, this.rowEnd, sidx, sord, builder.ToString());
                    table.Dispose();
                    this._json.Append(table.DataSetToDataGrid());
                    this.strCode = StatusCode._200;
                    this.strMsg = "数据获取成功";
                }
            }
            catch (Exception exception)
            {
                this.strMsg = exception.Message.ToString().ReplaceAll();
            }
            return this.strCode.CallBackCode(this.strMsg, "data", this._json.ToString().TrimEnd(new char[] { ',' }));
        }

        /// <summary>
        /// Doubles each single quote so the value can sit inside a '...' SQL literal: a'b becomes
        /// a''b. Null is returned as null, which string concatenation renders as empty.
        /// </summary>
        private static string SqlLiteral(string value)
        {
            return (value == null) ? value : value.Replace("'", "''");
        }

        /// <summary>
        /// Accepts a sort column name only if every character is a letter, digit, underscore or
        /// dot. "sfb.sfsj" passes, while "sfsj desc" fails on its space and gets the fallback; null
        /// or empty also returns the fallback.
        /// </summary>
        private static string SafeSortName(string value, string fallback)
        {
            if (string.IsNullOrEmpty(value))
            {
                return fallback;
            }
            foreach (char c in value)
            {
                if (!char.IsLetterOrDigit(c) && c != '_' && c != '.')
                {
                    return fallback;
                }
            }
            return value;
        }
    }
}
