/*
 * Handles save, list, read and delete requests for autism assessments (sj_etzqfz_xwpd_gdz headers
 * with gdzmx item rows), and save and delete for learning-disability assessments (ChildRecord2
 * headers with RecordDetail rows). These are further members of ChildHealthHandler and share the
 * request, currentOperator, the paging fields, strCode, strMsg and _json with the class's other
 * handlers. Each save checks a right, loads or creates a header and fills it through its
 * WriteModel method. It then turns the posted data array into update or insert statements and
 * commits them, with the header statement, in one DbHelper.ExecuteSqlTran call. Deletes only set
 * zt to 1 on records owned by the operator's unit, and every method ends with CallBackCode.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Web;
using System.Text;
using System.Data;
using JGeneral;
using JDBGeneral;
using BusinessLogic;
using DataModels;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System.Threading.Tasks;

namespace AppEtbj
{
	public partial class ChildHealthHandler
    {
        #region  孤独症评定

        /// <summary>
        /// 孤独症评定信息 及 明细保存
        /// </summary>
        /// <returns></returns>
        public string SaveAutismScreening()
        {
            try
            {
                // The add right on sj_etzqfz_xwpd_gdz gates both new and updated assessments.
                if (BusinessLogic.bLoginCzy.AppCheckOperator(currentOperator, "sj_etzqfz_xwpd_gdz", "add", ref strCode, ref strMsg))
                {
                    ArrayList List = new ArrayList();
                    ArrayList ListRz = new ArrayList();
                    DataModels.sj_etzqfz_xwpd_gdz pcxm = new DataModels.sj_etzqfz_xwpd_gdz();
                    DataModels.sj_etzqfz_xwpd_gdzmx pcxm_mx = new DataModels.sj_etzqfz_xwpd_gdzmx();
                    DataModels.ChildRecord model = new DataModels.ChildRecord();
                    string str_pcid = requst["pcid"];
                    string str_etid = requst["etid"];
                    model = BusinessLogic.ChildInfoBusiness.GetModel(currentOperator.yhid, str_etid);
                    bool NewAdd = false;
                    // A non-empty pcid loads the existing header. If none matches, pcxm is null
                    // and gdzWriteModel throws, so the catch returns the message and nothing is
                    // written.
                    if (!string.IsNullOrEmpty(requst["pcid"]))
                    {
                        NewAdd = false;
                        pcxm = BusinessLogic.bSjetzqfzxwpdgdz.GetModel(currentOperator.yhid, str_pcid); //更新
                        if (pcxm != null) pcxm.last_modified = DateTime.Now;
                    }
                    else
                    { //新增
                        NewAdd = true;
                        pcxm = new DataModels.sj_etzqfz_xwpd_gdz();
                        // A new header gets a generated pcid and both bbh and last_modified
                        // stamps, and every new item row below copies this pcid.
                        pcxm.pcid = JDBGeneral.JImportData.GetTableid(currentOperator.dwid);//单位代码+时间戳
                        pcxm.yhid = currentOperator.yhid;
                        pcxm.etid = requst["etid"];
                        pcxm.cjczyxm = currentOperator.xm;
                        pcxm.dwid = currentOperator.dwid;
                        pcxm.last_modified = DateTime.Now;
                        pcxm.bbh = DateTime.Now;
                        pcxm.zt = 0;
                        pcxm.dwid = currentOperator.dwid;
                        pcxm.cjrq = DateTime.Now;
                    }
                    // gdzWriteModel needs model to be non-null, since the child's birth date
                    // drives sznl, nl and yl.
                    pcxm = gdzWriteModel(pcxm, model);
                    string strMXData = requst["data"];
                    // The cast requires data to be a JSON array. Any other JSON shape makes the
                    // cast throw before a single statement is queued.
                    JArray ListDetails = (JArray)JsonConvert.DeserializeObject(strMXData);
                    foreach (JToken item in ListDetails) //大类循环
                    {
                        // An item with an sjid key updates that stored row, and an sjid that finds
                        // no row is skipped. Items without the key are inserted with a new sjid.
                        // The lb, mc, pf and jl keys must be present, because ToString is called
                        // on them directly.
                        if (item["sjid"] != null)
                        { //修改数据
                            pcxm_mx = BusinessLogic.bSjetzqfzxwpdgdzmx.GetModel(currentOperator.yhid, item["sjid"].ToString());
                            if (pcxm_mx != null)
                            {
                                pcxm_mx.pcdm = "etzqfz_xwpd_gdz";
                                pcxm_mx.lb = item["lb"].ToString();
                                // xh must fit Int16, and pf must convert to a byte in 0..255;
                                // otherwise the conversion throws and the save ends before the
                                // transaction runs.
                                pcxm_mx.xh = Convert.ToInt16(item["xh"]);
                                pcxm_mx.mc = item["mc"].ToString();
                                // A missing key, JSON null or an empty string gives false. Any
                                // other value, including 0 or false, gives true, since only
                                // emptiness of the text is tested.
                                pcxm_mx.cz = item["cz"] == null || item["cz"].ToString() == "" ? false : true;
                                if (!string.IsNullOrEmpty(item["pf"].ToString()))
                                {
                                    pcxm_mx.pf = Convert.ToByte(item["pf"]);
                                }
                                pcxm_mx.jl = item["jl"].ToString();
                                pcxm_mx.last_modified = DateTime.Now;
                                pcxm_mx.bbh = DateTime.Now;
                                pcxm_mx.zt = 0;
                                pcxm_mx.bbh = DateTime.Now;
                                List.Add(BusinessLogic.bSjetzqfzxwpdgdzmx.UpdateSql(pcxm_mx));
                            }
                        }
                        else
                        { //新增数据
                            pcxm_mx = new DataModels.sj_etzqfz_xwpd_gdzmx();
                            pcxm_mx.sjid = JDBGeneral.JImportData.GetTableid(currentOperator.dwid);
                            pcxm_mx.yhid = currentOperator.yhid;
                            pcxm_mx.pcid = pcxm.pcid;
                            pcxm_mx.dwid = currentOperator.dwid;
                            pcxm_mx.pcdm = "etzqfz_xwpd_gdz";
                            pcxm_mx.lb = item["lb"].ToString();
                            pcxm_mx.xh = Convert.ToInt16(item["xh"]);
                            pcxm_mx.mc = item["mc"].ToString();
                            pcxm_mx.cz = item["cz"] == null || item["cz"].ToString() == "" ? false : true;
                            if (!string.IsNullOrEmpty(item["pf"].ToString()))
                            {
                                pcxm_mx.pf = Convert.ToByte(item["pf"]);
                            }
                            pcxm_mx.jl = item["jl"].ToString();
                            pcxm_mx.bbh = DateTime.Now;
                            pcxm_mx.last_modified = DateTime.Now;
                            pcxm_mx.zt = 0;
                            pcxm_mx.bbh = DateTime.Now;
                            List.Add(BusinessLogic.bSjetzqfzxwpdgdzmx.AddSql(pcxm_mx));
                        }
                    }
                    // The header statement is queued after all item statements, and all of them
                    // run together in one ExecuteSqlTran call.
                    if (NewAdd)
                    {
                        List.Add(BusinessLogic.bSjetzqfzxwpdgdz.AddSql(pcxm));
                    }
                    else
                    {
                        List.Add(BusinessLogic.bSjetzqfzxwpdgdz.UpdateSql(pcxm));
                    }
                    // Unlike gdzDelete and gdzGrid, the save does not clear strMsg after the
                    // permission check, so the commit depends on strMsg being empty here.
                    if (string.IsNullOrEmpty(strMsg))
                    {
                        DbHelper.ExecuteSqlTran(List);
                        strCode = StatusCode._200;
                        strMsg = "数据保存成功";
                        // Statements in ListRz run on a separately started task after the main
                        // commit. Exceptions there go to WriteExcption and do not change the
                        // response.
                        Task task = new Task(() => {

                            try
                            {
                                if (ListRz.Count > 0)
                                {
                                    //手机端对接写日志
                                    DbHelper.ExecuteSqlTran(ListRz);
                                }
                            }
                            catch (Exception err)
                            {
                                BusinessLogic.bRzexcption.WriteExcption("edit", err, currentOperator);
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
                strMsg = JGeneral.JString.ReplaceAll(err.Message.ToString());
            }
            string strJson = JGeneral.JString.CallBackCode(strCode, strMsg, "data", this._json.ToString().TrimEnd(','));
            return strJson;
        }

        /// <summary>
        /// 孤独症评定 插入或修改保存数据
        /// </summary>
        /// <param name="pcxm"></param>
        /// <param name="xse"></param>
        /// <returns></returns>
        public DataModels.sj_etzqfz_xwpd_gdz gdzWriteModel(DataModels.sj_etzqfz_xwpd_gdz pcxm, DataModels.ChildRecord xse)
        {
            // rq is set before the age fields, because they are measured from xse.csrq to pcxm.rq.
            // On update with no rq parameter, the stored date is used.
            if (!string.IsNullOrEmpty(requst["rq"])) pcxm.rq = JGeneral.JString.GMTToLocal(requst["rq"]);
            

            // Unlike ddzWriteModel and xxzaWriteModel, sznl is always recomputed here, and any
            // sznl in the request is ignored.
            pcxm.sznl = BusinessLogic.ChildBasicBusiness.SZNL(xse.csrq, pcxm.rq);
            pcxm.nl = (byte)Convert.ToByte(BusinessLogic.ChildBasicBusiness.getYears(xse.csrq, pcxm.rq));

            pcxm.yl = Convert.ToInt16(BusinessLogic.ChildBasicBusiness.getMonths(xse.csrq, pcxm.rq));
            if (!string.IsNullOrEmpty(requst["nl_jztl_yl"])) pcxm.nl_jztl_yl = Convert.ToInt32(requst["nl_jztl_yl"]);
            pcxm.nl_jztl_sznl = requst["nl_jztl_sznl"];
            // pcmc and pcdm are taken as given. A known pcmc then overrides pcdm, so the code is
            // one of the abc or cabs values gdzGrid lists by default.
            pcxm.pcmc = requst["pcmc"];
            pcxm.pcdm = requst["pcdm"];
            //如果pcmc和pcdm对不上
            if (pcxm.pcmc == "孤独症儿童行为检查量表（ABC）") pcxm.pcdm = "etzqfz_xwpd_gdz_abc";
            if (pcxm.pcmc == "克氏孤独症行为量表（CABS）") pcxm.pcdm = "etzqfz_xwpd_gdz_cabs";





            //如果是传的Id  把Id转成姓名
            if (!string.IsNullOrEmpty(requst["pcys"]) && IsNumberic(requst["pcys"]))
            {//Id转姓名
                // A numeric pcys is looked up as a personnel id and replaced by that person's
                // name. The lookup must return a row, or .xm throws.
                pcxm.pcys = BusinessLogic.UnitPersonnelBll.GetModel(currentOperator.yhid, requst["pcys"]).xm;
            }
            else
            {
                pcxm.pcys = requst["pcys"];
            }
            if (!string.IsNullOrEmpty(requst["pcdw"]) && IsNumberic(requst["pcdw"]))
            {//Id转名称
                pcxm.pcdwid = requst["pcdw"];
                pcxm.pcdw = BusinessLogic.bDmxtgldwdm.GetModel(currentOperator.yhid, requst["pcdw"]).mc;
            }
            else
            {
                pcxm.pcdw = requst["pcdw"];
            }

            // pcdwid is applied after pcdw, so when both are numeric the unit id and name come
            // from pcdwid. Example: pcdw=12 with pcdwid=34 ends with id 34 and the name of unit
            // 34; pcdw=12 alone gives id 12 with its name.
            if (!string.IsNullOrEmpty(requst["pcdwid"]) && IsNumberic(requst["pcdwid"]))
            {//Id转名称
                pcxm.pcdwid = requst["pcdwid"];
                pcxm.pcdw = BusinessLogic.bDmxtgldwdm.GetModel(currentOperator.yhid, requst["pcdwid"]).mc;
            }
            else if (!string.IsNullOrEmpty(requst["pcdwid"]))
            {
                pcxm.pcdw = requst["pcdwid"];
            }

            // zjf is parsed as Int16 here, so a fractional total such as 12.5 throws
            // FormatException and aborts the save.
            if (!string.IsNullOrEmpty(requst["zjf"])) pcxm.zjf = Convert.ToInt16(requst["zjf"]);

            // pcjl, zdjy and bz are assigned on every save, so an update overwrites them with
            // whatever the request carries.
            pcxm.pcjl = requst["pcjl"];
            pcxm.zdjy = requst["zdjy"];
            pcxm.bz = requst["bz"];
            if (!string.IsNullOrEmpty(requst["yyrq"])) pcxm.yyrq = JGeneral.JString.GMTToLocal(requst["yyrq"]);
            // yyys follows the same id-to-name rule as pcys.
            if (!string.IsNullOrEmpty(requst["yyys"]) && IsNumberic(requst["yyys"]))
            {//Id转姓名
                pcxm.yyys = BusinessLogic.UnitPersonnelBll.GetModel(currentOperator.yhid,requst["yyys"]).xm;
            }
            else
            {
                pcxm.yyys = requst["yyys"];
            }
            return pcxm;
        }


        /// <summary>
        /// 删除孤独症评定  逻辑删除
        /// </summary>
        /// <returns></returns>

        public string gdzDelete()
        {
            try
            {
                // Delete needs the delete right on sj_etzqfz_xwpd_gdz and a non-empty pcid. The
                // header is then only marked zt=1, and its item rows keep zt=0.
                if (BusinessLogic.bLoginCzy.AppCheckOperator(currentOperator, "sj_etzqfz_xwpd_gdz", "delete", ref strCode, ref strMsg))
                {
                    strMsg = string.Empty;
                    string str_pcid = requst["pcid"];
                    if (!string.IsNullOrEmpty(str_pcid))
                    {
                        DataModels.sj_etzqfz_xwpd_gdz pcxm = BusinessLogic.bSjetzqfzxwpdgdz.GetModel(currentOperator.yhid, str_pcid); //更新
                        if (pcxm != null)
                        {
                            // Only the unit that owns the record, with dwid equal to the
                            // operator's dwid, may delete it; other units get a refusal message in
                            // strMsg.
                            if (pcxm.dwid == currentOperator.dwid)
                            {
                                System.Collections.ArrayList MyList = new System.Collections.ArrayList();

                                pcxm.zt = 1;
                                MyList.Add(BusinessLogic.bSjetzqfzxwpdgdz.UpdateSql(pcxm));
                                // ExecuteSqlTranVal runs first, with strMsg by reference.
                                // ExecuteSqlTran runs the list, and success is reported, only when
                                // it returns true.
                                if (DbHelper.ExecuteSqlTranVal(MyList, ref strMsg))
                                {
                                    DbHelper.ExecuteSqlTran(MyList);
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
                    else {
                        strMsg = "数据删除失败，参数错误";
                    }
                }
            }
            catch (Exception err)
            {
                strMsg = JGeneral.JString.ReplaceAll(err.Message);
            }
            // Delete always returns an empty data array.
            string strJson = JGeneral.JString.CallBackCode(strCode, strMsg, "data", "[]");

            return strJson;
        }

        /// <summary>
        /// 根据多条件分页查询孤独症评定列表
        /// </summary>
        /// <returns></returns>
        public string gdzGrid()
        {
            try
            {
                if (BusinessLogic.bLoginCzy.AppCheckOperator(currentOperator, "sj_etzqfz_xwpd_gdz", "browse", ref strCode, ref strMsg))
                {
                    strMsg = string.Empty;
                    string strSQL = string.Empty;
                    string strSelect = string.Empty;
                    StringBuilder strWhere = new StringBuilder();
                    //条件
                    string strType = requst["type"];
                    if (!string.IsNullOrEmpty(requst["page"]))
                    {
                        _pageCurrent = Convert.ToInt32(requst["page"]);
                    }

                    // Page n maps to rows (n-1)*size+1 through n*size; with a size of 10, page 2
                    // is rows 11 to 20. A page at or below zero keeps the previous row window.
                    if (_pageCurrent > 0)
                    {
                        //对应根索引 rowStart  rowEnd
                        rowStart = ((_pageCurrent - 1) * _pageSize) + 1;
                        rowEnd = _pageCurrent * _pageSize;
                    }
                    DataSet d = new DataSet();

                    if (!string.IsNullOrEmpty(requst["rq"]))
                    {
                        // Both date ranges take a comma-separated start,end pair. The end date is
                        // pushed one day forward with a strict less-than, so the whole end day is
                        // included.
                        string str_rqks = requst["rq"].Split(',').Length > 0 ? requst["rq"].Split(',')[0] : "";
                        string str_rqjs = requst["rq"].Split(',').Length > 1 ? requst["rq"].Split(',')[1] : "";
                        // Values in this filter are wrapped in doubled single quotes, unlike the
                        // filters in gesellGrid and ddzGrid. New conditions here should keep the
                        // same quoting as the existing ones.
                        if (!string.IsNullOrEmpty(str_rqks))
                            strWhere.Append(" and pcxm.rq>=''" + JGeneral.JString.GMTToLocal(str_rqks).ToString("yyyy-MM-dd") + "''");
                        //结束日期加一
                        if (!string.IsNullOrEmpty(str_rqjs))
                            strWhere.Append(" and pcxm.rq<''" + JGeneral.JString.GMTToLocal(str_rqjs).AddDays(1).ToString("yyyy-MM-dd") + "''");
                    }
                    // xm and mq_xm are contains matches here, while xb, pcjl, pcdm and etid are
                    // exact. Every value passes through SqlValue first.
                    if (!string.IsNullOrEmpty(requst["xm"]))
                    {//模糊匹配
                        strWhere.Append(" and xse.xm like ''%" + SqlValue(requst["xm"]) + "%''");
                    }
                    if (!string.IsNullOrEmpty(requst["xb"]))
                    {
                        strWhere.Append(" and xse.xb=''" + SqlValue(requst["xb"]) + "''");
                    }
                    if (!string.IsNullOrEmpty(requst["mq_xm"]))
                    {//模糊匹配
                        strWhere.Append(" and xse.mq_xm like ''%" + SqlValue(requst["mq_xm"]) + "%''");
                    }
                    if (!string.IsNullOrEmpty(requst["csrq"]))
                    {
                        string str_csks = requst["csrq"].Split(',').Length > 0 ? requst["csrq"].Split(',')[0] : "";
                        string str_csjs = requst["csrq"].Split(',').Length > 1 ? requst["csrq"].Split(',')[1] : "";
                        if (!string.IsNullOrEmpty(str_csks))
                            strWhere.Append(" and xse.csrq>=''" + JGeneral.JString.GMTToLocal(str_csks).ToString("yyyy-MM-dd") + "''");
                        if (!string.IsNullOrEmpty(str_csjs))
                            strWhere.Append(" and xse.csrq<''" + JGeneral.JString.GMTToLocal(str_csjs).AddDays(1).ToString("yyyy-MM-dd") + "''");
                    }
                    if (!string.IsNullOrEmpty(requst["pcjl"]))
                    {
                        strWhere.Append(" and pcxm.pcjl=''" + SqlValue(requst["pcjl"]) + "'' ");
                    }
                    if (!string.IsNullOrEmpty(requst["pcmc"]))
                    {//模糊匹配
                        strWhere.Append(" and pcmc like ''%" + SqlValue(requst["pcmc"]) + "%'' ");
                    }
                    // Without pcdm, the list covers only the abc and cabs codes set by
                    // gdzWriteModel.
                    if (!string.IsNullOrEmpty(requst["pcdm"]))
                    {
                        strWhere.Append(" and  pcxm.pcdm = ''" + SqlValue(requst["pcdm"]) + "'' ");
                    }
                    else
                        //如果没有传pcdm  返回全部临床性评定
                        strWhere.Append(" and ( pcxm.pcdm=''etzqfz_xwpd_gdz_cabs'' or pcxm.pcdm=''etzqfz_xwpd_gdz_abc'' )");
                    strWhere.Append(" and pcxm.zt=0 ");

                    if (!string.IsNullOrEmpty(requst["etid"]))
                        strWhere.Append(" and xse.etid=''" + SqlValue(requst["etid"]) + "''");

                    //判断是否查询 如果是查询  则取最近的一条pcxm
                    if (strType == "查询")
                        strSQL = "(select row_number() over (PARTITION by etid order by rq desc) as rowid,* from " + DbHelper._ET + ".dbo.sj_etzqfz_xwpd_gdz where zt=0 ) as pcxm " + //主表
                                 " inner join " + DbHelper._ET + ".dbo.sj_et_xse xse on pcxm.etid=xse.etid and pcxm.rowid=1 " +//etid小儿id
                                 " inner join " + DbHelper._ET + ".dbo.sj_etbj_jbzl jbzl on jbzl.etid=xse.etid and jbzl.zt=0 " ;
                    else
                        strSQL = DbHelper._ET + ".dbo.sj_etzqfz_xwpd_gdz pcxm " + //主表
                                " inner join " + DbHelper._ET + ".dbo.sj_et_xse xse on pcxm.etid=xse.etid and pcxm.zt=0  " +//etid小儿id
                                " inner join " + DbHelper._ET + ".dbo.sj_etbj_jbzl jbzl on jbzl.etid=xse.etid and jbzl.zt=0 ";
                    strSelect = "xse.xm,xse.xb,xse.mq_xm,xse.fq_xm,xse.jtzz_dqfhmc,xse.jtzz_mx,jbzl.zc,xse.ebyy,pcxm.* ";
                    // Rows are sorted by rq descending, and the first table of the result becomes
                    // the grid payload.
                    d = JImportData.JGetDataSet("pcxm.pcid", strSQL, strSelect, rowStart, rowEnd, "rq", "desc", strWhere.ToString());

                    d.Dispose();
                    _json.Append(JString.DataTableToDataGrid(d.Tables[0], 0, d.Tables[0].Rows.Count));
                    strCode = StatusCode._200;
                    strMsg = "数据获取成功";
                }
            }
            catch (Exception err)
            {
                strMsg = JGeneral.JString.ReplaceAll(err.Message);
            }

            string strJson = JGeneral.JString.CallBackCode(strCode, strMsg, "data", this._json.ToString().TrimEnd(','));

            return strJson;
        }

        /// <summary>
        /// 根据Id读取孤独症评定
        /// </summary>
        /// <returns></returns>
        public string gdzRead()
        {
            // Builds one JSON object from the header named by pcid, its active items under
            // pcxm_mxList and the child named by etid. The two ids are not checked against each
            // other, and no permission check runs.
            JObject JsonObject = new JObject();
            try
            {
                string str_etid = requst["etid"];
                string str_pcid = requst["pcid"];

                DataModels.sj_etzqfz_xwpd_gdz pcxm = new DataModels.sj_etzqfz_xwpd_gdz();
                DataModels.ChildRecord xse = new DataModels.ChildRecord();
                DataModels.ChildBasicInfo etbj = BusinessLogic.ChildBasicBusiness.GetModel(currentOperator.yhid, str_etid);

                //评测信息
                pcxm = BusinessLogic.bSjetzqfzxwpdgdz.GetModel(currentOperator.yhid, str_pcid);
                if (pcxm != null)
                {
                    JsonObject.Merge(JObject.Parse(JsonHelper.SerializeObject(pcxm)));
                }
                //评测信息子表
                List<DataModels.sj_etzqfz_xwpd_gdzmx> modelDetail = new List<DataModels.sj_etzqfz_xwpd_gdzmx>();
                // Items are filtered to zt=0 and ordered by xh. When none exist, pcxm_mxList holds
                // the text [] as a string value.
                modelDetail = BusinessLogic.bSjetzqfzxwpdgdzmx.GetModelFilter(currentOperator.yhid, "   and zt=0 and pcid='"+SqlValue(str_pcid)+"' order by xh asc ");
                if (modelDetail.Count > 0)
                {
                    JsonObject.Add("pcxm_mxList", JArray.Parse(JsonConvert.SerializeObject(modelDetail)));
                }
                else
                {
                    JsonObject.Add("pcxm_mxList", "[]");
                }

                //小儿档案信息
                xse = BusinessLogic.ChildInfoBusiness.GetModel(currentOperator.yhid, str_etid);
                if (xse != null)
                {
                    // The header's etid and sznl are removed first because JObject.Add throws on
                    // an existing key. sznl is then replaced by the child's age today, not the age
                    // on rq.
                    JsonObject.Remove("etid");
                    JsonObject.Remove("sznl");
                    JsonObject.Add("etid", xse.etid);
                    JsonObject.Add("xm", xse.xm);
                    JsonObject.Add("xb", xse.xb);
                    JsonObject.Add("mz", xse.mz);
                    JsonObject.Add("csrq", xse.csrq);
                    JsonObject.Add("jkda_bh", xse.jkda_bh);
                    JsonObject.Add("sfz_hm", xse.sfz_hm);
                    JsonObject.Add("cszm_bh", xse.cszm_bh);
                    JsonObject.Add("jtzz_dqfhmc", xse.jtzz_dqfhmc);
                    JsonObject.Add("jtzz_mx", xse.jtzz_mx);
                    JsonObject.Add("fq_xm", xse.fq_xm);
                    JsonObject.Add("lxdh_fq", xse.lxdh_fq);
                    JsonObject.Add("mq_xm", xse.mq_xm);
                    JsonObject.Add("lxdh_mq", xse.lxdh_mq);
                    JsonObject.Add("sznl", BusinessLogic.ChildBasicBusiness.SZNL(xse.csrq, DateTime.Now));
                    if (etbj != null)
                    {
                        // zc and kh are added only when a basic-info row exists for etid, and zc
                        // itself is read from the child record's csqk_zc flag.
                        JsonObject.Add("zc", xse.csqk_zc ? "是" : "否");
                        JsonObject.Add("kh", etbj.kh);
                    }
                }

                // The body is appended only when strMsg is empty; an exception jumps to the catch
                // and skips it.
                if (string.IsNullOrEmpty(strMsg))
                {
                    strCode = StatusCode._200;
                    strMsg = "数据读取成功";
                    this._json.Append(JsonHelper.SerializeObject(JsonObject));
                }
            }
            catch (Exception err)
            {
                strMsg = JString.ReplaceAll(err.Message.ToString());
            }

            string strJson = JGeneral.JString.CallBackCode(strCode, strMsg, "data", this._json.ToString().TrimEnd(','));

            return strJson;
        }

        #endregion

        #region 学习障碍评定

        /// <summary>
        /// 学习障碍评定信息 及 明细保存
        /// </summary>
        /// <returns></returns>
        public string xxzaSave()
        {
            try
            {
                // Saves a learning-disability header (ChildRecord2) and its RecordDetail answers
                // in one transaction. The add right on sj_etzqfz_xxza gates both inserts and
                // updates.
                if (BusinessLogic.bLoginCzy.AppCheckOperator(currentOperator, "sj_etzqfz_xxza", "add", ref strCode, ref strMsg))
                {
                    ArrayList List = new ArrayList();
                    ArrayList ListRz = new ArrayList();
                    DataModels.ChildRecord2 pcxm = new DataModels.ChildRecord2();
                    DataModels.RecordDetail pcxm_mx = new DataModels.RecordDetail();
                    DataModels.ChildRecord model = new DataModels.ChildRecord();
                    string str_pcid = requst["pcid"];
                    string str_etid = requst["etid"];
                    model = BusinessLogic.ChildInfoBusiness.GetModel(currentOperator.yhid, str_etid);
                    bool NewAdd = false;
                    // A non-empty pcid loads the header for update. A pcid with no match leaves
                    // pcxm null, and xxzaWriteModel throws, which ends the save with the exception
                    // message.
                    if (!string.IsNullOrEmpty(requst["pcid"]))
                    {
                        NewAdd = false;
                        pcxm = BusinessLogic.bSjetzqfzxxza.GetModel(currentOperator.yhid, str_pcid); //更新
                        if (pcxm != null) pcxm.last_modified = DateTime.Now;
                    }
                    else
                    { //新增
                        NewAdd = true;
                        pcxm = new DataModels.ChildRecord2();
                        // A new header gets a generated pcid, and new detail rows copy both this
                        // pcid and the header's etid.
                        pcxm.pcid = JDBGeneral.JImportData.GetTableid(currentOperator.dwid);//单位代码+时间戳
                        pcxm.yhid = currentOperator.yhid;
                        pcxm.etid = requst["etid"];
                        pcxm.cjczyxm = currentOperator.xm;
                        pcxm.dwid = currentOperator.dwid;
                        pcxm.last_modified = DateTime.Now;
                        pcxm.zt = 0;
                        pcxm.dwid = currentOperator.dwid;
                        pcxm.cjrq = DateTime.Now;
                    }
                    // xxzaWriteModel fills the same header instance from the request, and model
                    // must be non-null for its age calculations.
                    pcxm = xxzaWriteModel(pcxm, model);
                    string strMXData = requst["data"];
                    JArray ListDetails = (JArray)JsonConvert.DeserializeObject(strMXData);
                    foreach (JToken item in ListDetails) //大类循环
                    {
                        // Here every item must carry an sjid key, because ToString is called on it
                        // directly. An empty sjid means insert; a non-empty one updates the stored
                        // row, or is skipped when none is found.
                        if (!string.IsNullOrEmpty(item["sjid"].ToString()))
                        { //修改数据
                            pcxm_mx = BusinessLogic.bSjetzqfzxxzamx.GetModel(currentOperator.yhid, item["sjid"].ToString());
                            if (pcxm_mx != null)
                            {
                                pcxm_mx.xmid = item["xmid"].ToString();
                                pcxm_mx.xmid_f = item["xmid_f"].ToString();
                                // th and df go through Convert.ToByte, so values outside 0..255
                                // throw and abort the save. An empty df leaves the score
                                // unchanged.
                                pcxm_mx.th = Convert.ToByte(item["th"]);
                                pcxm_mx.wdmc = item["wdmc"].ToString();
                                pcxm_mx.tmmc = item["tmmc"].ToString();
                                pcxm_mx.da = item["da"].ToString();
                                if (!string.IsNullOrEmpty(item["df"].ToString()))
                                {
                                    pcxm_mx.df = Convert.ToByte(item["df"]);
                                }
                                // pcsj comes from the request, not from the item, so one posted
                                // time is stamped on every detail row in the batch.
                                if (!string.IsNullOrEmpty(requst["pcsj"])) pcxm_mx.pcsj = JGeneral.JString.GMTToLocal(requst["pcsj"]);
                                pcxm_mx.dwid = currentOperator.dwid;
                                pcxm_mx.zt = 0;
                                pcxm_mx.bbh = DateTime.Now;
                                List.Add(BusinessLogic.bSjetzqfzxxzamx.UpdateSql(pcxm_mx));
                            }
                        }
                        else
                        { //新增数据
                            pcxm_mx = new DataModels.RecordDetail();
                            pcxm_mx.sjid = JDBGeneral.JImportData.GetTableid(currentOperator.dwid);
                            pcxm_mx.yhid = currentOperator.yhid;
                            pcxm_mx.pcid = pcxm.pcid;
                            pcxm_mx.etid = pcxm.etid;
                            pcxm_mx.xmid = item["xmid"].ToString();
                            pcxm_mx.xmid_f = item["xmid_f"].ToString();
                            pcxm_mx.th = Convert.ToByte(item["th"]);
                            pcxm_mx.wdmc = item["wdmc"].ToString();
                            pcxm_mx.tmmc = item["tmmc"].ToString();
                            pcxm_mx.da = item["da"].ToString();
                            if (!string.IsNullOrEmpty(item["df"].ToString()))
                            {
                                pcxm_mx.df = Convert.ToByte(item["df"]);
                            }
                            if (!string.IsNullOrEmpty(requst["pcsj"])) pcxm_mx.pcsj = JGeneral.JString.GMTToLocal(requst["pcsj"]);
                            pcxm_mx.zt = 0;
                            pcxm_mx.dwid = currentOperator.dwid;
                            pcxm_mx.bbh = DateTime.Now;
                            List.Add(BusinessLogic.bSjetzqfzxxzamx.AddSql(pcxm_mx));
                        }
                    }
                    // The header statement follows the detail statements, and all of them run in
                    // one ExecuteSqlTran call.
                    if (NewAdd)
                    {
                        List.Add(BusinessLogic.bSjetzqfzxxza.AddSql(pcxm));
                    }
                    else
                    {
                        List.Add(BusinessLogic.bSjetzqfzxxza.UpdateSql(pcxm));
                    }
                    // As in the other save methods, strMsg is not cleared after the permission
                    // check, so the commit runs only if it is empty here.
                    if (string.IsNullOrEmpty(strMsg))
                    {
                        DbHelper.ExecuteSqlTran(List);
                        strCode = StatusCode._200;
                        strMsg = "数据保存成功";
                        Task task = new Task(() => {

                            try
                            {
                                if (ListRz.Count > 0)
                                {
                                    //手机端对接写日志
                                    DbHelper.ExecuteSqlTran(ListRz);
                                }
                            }
                            catch (Exception err)
                            {
                                BusinessLogic.bRzexcption.WriteExcption("edit", err, currentOperator);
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
                strMsg = JGeneral.JString.ReplaceAll(err.Message.ToString());
            }
            string strJson = JGeneral.JString.CallBackCode(strCode, strMsg, "data", this._json.ToString().TrimEnd(','));
            return strJson;
        }

        /// <summary>
        /// 学习障碍评定 插入或修改保存数据
        /// </summary>
        /// <param name="pcxm"></param>
        /// <param name="xse"></param>
        /// <returns></returns>
        public DataModels.ChildRecord2 xxzaWriteModel(DataModels.ChildRecord2 pcxm, DataModels.ChildRecord xse)
        {
            // rq is set first, because nl, sznl and yl are all measured from xse.csrq to pcxm.rq.
            if (!string.IsNullOrEmpty(requst["rq"])) pcxm.rq = JGeneral.JString.GMTToLocal(requst["rq"]);
            // nl and sznl prefer values from the request and fall back to computed ones, while yl
            // is always computed. Example: nl=7 in the request is stored as 7 even if the dates
            // give another age.
            if (!string.IsNullOrEmpty(requst["nl"])) pcxm.nl = Convert.ToByte(requst["nl"]);
            else
                pcxm.nl = Convert.ToByte(BusinessLogic.ChildBasicBusiness.getYears(xse.csrq, pcxm.rq));

            if (!string.IsNullOrEmpty(requst["sznl"])) pcxm.sznl = requst["sznl"];
            else
                pcxm.sznl = BusinessLogic.ChildBasicBusiness.SZNL(xse.csrq, pcxm.rq);

            pcxm.yl = Convert.ToInt16(BusinessLogic.ChildBasicBusiness.getMonths(xse.csrq, pcxm.rq));
            pcxm.csr = requst["csr"];
            pcxm.csr_gx = requst["csr_gx"];
            // Each score is parsed with Convert.ToByte, so it must be 0..255, and it is left
            // unchanged when its parameter is empty.
            if (!string.IsNullOrEmpty(requst["jf_w1"])) pcxm.jf_w1 = Convert.ToByte(requst["jf_w1"]);
            if (!string.IsNullOrEmpty(requst["jf_w2"])) pcxm.jf_w2 = Convert.ToByte(requst["jf_w2"]);
            if (!string.IsNullOrEmpty(requst["jf_w3"])) pcxm.jf_w3 = Convert.ToByte(requst["jf_w3"]);
            if (!string.IsNullOrEmpty(requst["jf_w4"])) pcxm.jf_w4 = Convert.ToByte(requst["jf_w4"]);
            if (!string.IsNullOrEmpty(requst["jf_w5"])) pcxm.jf_w5 = Convert.ToByte(requst["jf_w5"]);
            if (!string.IsNullOrEmpty(requst["jf_yy"])) pcxm.jf_yy = Convert.ToByte(requst["jf_yy"]);
            // The pd flags become true only for the literal 是. Any other non-empty text gives
            // false, and an empty parameter keeps the current value.
            if (!string.IsNullOrEmpty(requst["pd_yyza"]))
            {
                if (requst["pd_yyza"] == "是")
                {
                    pcxm.pd_yyza = true;
                }
                else pcxm.pd_yyza = false;
            }
            if (!string.IsNullOrEmpty(requst["jf_fyy"])) pcxm.jf_fyy = Convert.ToByte(requst["jf_fyy"]);
            if (!string.IsNullOrEmpty(requst["pd_fyyza"]))
            {
                if (requst["pd_fyyza"] == "是")
                {
                    pcxm.pd_fyyza = true;
                }
                else pcxm.pd_fyyza = false;

            }
            if (!string.IsNullOrEmpty(requst["zjf"])) pcxm.zjf = Convert.ToByte(requst["zjf"]);
            if (!string.IsNullOrEmpty(requst["pd_xxza"]))
            {
                if (requst["pd_xxza"] == "是")
                {
                    pcxm.pd_xxza = true;
                }
                else pcxm.pd_xxza = false;
            }
            //如果是传的Id  把Id转成姓名
            if (!string.IsNullOrEmpty(requst["pcys"]) && IsNumberic(requst["pcys"]))
            {//Id转姓名
                pcxm.pcys = BusinessLogic.UnitPersonnelBll.GetModel(currentOperator.yhid, requst["pcys"]).xm;
            }
            else
            {
                pcxm.pcys = requst["pcys"];
            }
            // Only pcdwid is read for the unit here. A numeric id sets pcdwid and looks up pcdwmc;
            // anything else is stored as the pcdwmc text and leaves pcdwid as it was.
            if (!string.IsNullOrEmpty(requst["pcdwid"]) && IsNumberic(requst["pcdwid"]))
            {//Id转名称
                pcxm.pcdwid = requst["pcdwid"];
                pcxm.pcdwmc = BusinessLogic.bDmxtgldwdm.GetModel(currentOperator.yhid, requst["pcdwid"]).mc;
            }
            else
            {
                pcxm.pcdwmc = requst["pcdwid"];
            }
            pcxm.zdjy = requst["zdjy"];
            pcxm.bz = requst["bz"];
            // wb is set to true when zjf is above zero and is never set back to false here. An
            // updated record therefore keeps wb true after its total drops to zero.
            if (pcxm.zjf > 0)
                pcxm.wb = true;
            return pcxm;
        }

        /// <summary>
        /// 删除学习障碍评定  逻辑删除
        /// </summary>
        /// <returns></returns>
        public string xxzaDelete()
        {
            try
            {
                // Soft delete like gdzDelete, but it also records the deleting operator's name in
                // scczyxm and the time in scrq before queuing the update.
                if (BusinessLogic.bLoginCzy.AppCheckOperator(currentOperator, "sj_etzqfz_xxza", "delete", ref strCode, ref strMsg))
                {
                    strMsg = string.Empty;
                    string str_pcid = requst["pcid"];
                    if (!string.IsNullOrEmpty(str_pcid))
                    {
                        DataModels.ChildRecord2 pcxm = BusinessLogic.bSjetzqfzxxza.GetModel(currentOperator.yhid, str_pcid); //更新
                        if (pcxm != null)
                        {
                            if (pcxm.dwid == currentOperator.dwid)
                            {
                                System.Collections.ArrayList MyList = new System.Collections.ArrayList();
                                pcxm.zt = 1;
                                pcxm.scczyxm = currentOperator.xm;
                                pcxm.scrq = DateTime.Now;
                                MyList.Add(BusinessLogic.bSjetzqfzxxza.UpdateSql(pcxm));
                                // ExecuteSqlTranVal runs first, with strMsg by reference, and
                                // ExecuteSqlTran follows only when it returns true.
                                if (DbHelper.ExecuteSqlTranVal(MyList, ref strMsg))
                                {
                                    DbHelper.ExecuteSqlTran(MyList);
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
            catch (Exception err)
            {
                strMsg = JGeneral.JString.ReplaceAll(err.Message);
            }
            // Delete always returns an empty data array, whatever the outcome.
            string strJson = JGeneral.JString.CallBackCode(strCode, strMsg, "data", "[]");

            return strJson;
        }
        #endregion





    }
}
