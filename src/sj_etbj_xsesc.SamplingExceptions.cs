using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Text.RegularExpressions;
using System.Data;
using System.Web;
using Newtonsoft.Json.Linq;
using System.Collections;
using System.Threading.Tasks;

using AppInterFace;
using JGeneral;
using JDBGeneral;
using BusinessLogic;
using DataModels;
using eroStandComm;

namespace AppEtbj
{
    public partial class sj_etbj_xsesc : XsescInterFace
    {

        // <summary>
        /// 儿童建卡初查拒绝采血保存
        /// </summary>
        /// <returns></returns>
        public string jjcxSaveCallBack()
        {
            try
            {
                bool doAdd = false;
                string xkid = requst["xkid"];//主键
                string etid = requst["etid"];//儿童实体ID
                if (string.IsNullOrEmpty(xkid))
                {
                    doAdd = true;
                }
                ArrayList save_arraylist = new ArrayList();//更新
                ArrayList ListRz = new ArrayList();//日志 
                string czfs = JString.boolToCzfs(doAdd);
                if (bLoginCzy.AppCheckOperator(currentOperator, "sj_xsesc_cxk", czfs, ref strCode, ref strMsg))
                {
                    DataModels.sj_xsesc_cxk _modelSjxsesccxk = new DataModels.sj_xsesc_cxk();
                    DataModels.sj_xsesc_cxk _model_Sjxsesccxk = null;
                    if (doAdd)
                    {
                        _modelSjxsesccxk = new DataModels.sj_xsesc_cxk();

                        _modelSjxsesccxk.xkid = JImportData.GetTableid(currentOperator.dwid);
                        _modelSjxsesccxk.yhid = currentOperator.yhid;
                        _modelSjxsesccxk.etid = requst["etid"];
                        _modelSjxsesccxk.xm = requst["xm"];
                        _modelSjxsesccxk.xb = requst["xb"];
                        _modelSjxsesccxk.csrq = JString.GMTToLocal(requst["csrq"]);
                        if (!string.IsNullOrEmpty(requst["cstz"]))
                        {
                            _modelSjxsesccxk.cstz = Convert.ToDecimal(requst["cstz"]);
                        }
                        _modelSjxsesccxk.jtzz_arrdqid = requst["jtzz_arrdqid"];
                        if (!string.IsNullOrEmpty(_modelSjxsesccxk.jtzz_arrdqid))
                        {
                            string Dqid = RegionBusiness.GetDqid(_modelSjxsesccxk.jtzz_arrdqid);
                            DataModels.AdminRegion _model = RegionBusiness.GetModel(currentOperator.yhid, Dqid);
                            if (_model != null)
                            {
                                _modelSjxsesccxk.jtzz_arrdqid = _model.arrdqid;
                                _modelSjxsesccxk.jtzz_dqid = _model.dqid;
                                _modelSjxsesccxk.jtzz_dqfhmc = _model.dqfhmc;
                            }
                            _modelSjxsesccxk.jtzz_mx = requst["jtzz_mx"];
                        }

                        _modelSjxsesccxk.xklx = "拒绝采血";
                        _modelSjxsesccxk.jjcx = true;
                        _modelSjxsesccxk.jjcx_sm = requst["jjcx_sm"];
                        _modelSjxsesccxk.jjcx_djrq = JString.GMTToLocal(requst["jjcx_djrq"]);
                        // A missing key (null) falls back to the current operator. An empty string
                        // is kept, and the name then comes from currentOperator.xm.
                        _modelSjxsesccxk.jjcx_djrid = (requst["jjcx_djrid"] == null ? currentOperator.ryid : Convert.ToString(requst["jjcx_djrid"]));
                        if (!string.IsNullOrEmpty(_modelSjxsesccxk.jjcx_djrid))
                        {
                            // The name is looked up with the raw request value, not the resolved
                            // id. When the key is absent this passes null even though jjcx_djrid
                            // was set to the operator's ryid.
                            _modelSjxsesccxk.jjcx_djr = UnitPersonnelBll.GetModel(currentOperator.yhid, requst["jjcx_djrid"]).xm;
                        }
                        else
                        {
                            _modelSjxsesccxk.jjcx_djr = currentOperator.xm;
                        }
                        _modelSjxsesccxk.yqcx = false;
                        _modelSjxsesccxk.kyyx = false;
                        _modelSjxsesccxk.zh = false;
                        _modelSjxsesccxk.zh_suc = false;
                        _modelSjxsesccxk.qzyx = false;
                        _modelSjxsesccxk.dwid = currentOperator.dwid;
                        _modelSjxsesccxk.zt = 0;
                        _modelSjxsesccxk.last_modified = DateTime.Now;

                    }
                    else
                    {

                    }

                    if (string.IsNullOrEmpty(_modelSjxsesccxk.jjcx_sm))
                    {
                        strMsg = "拒绝采血说明不能为空;";
                    }
                    if (string.IsNullOrEmpty(_modelSjxsesccxk.jjcx_djr))
                    {
                        strMsg = "记录人员不能为空;";
                    }
                    // The date check and the duplicate query form one if/else, so the query runs
                    // only when a date is present. Each failed check overwrites strMsg, so only
                    // the last failure is reported.
                    if (_modelSjxsesccxk.jjcx_djrq == DefaultValue.DefaultValueForNullDate)
                    {
                        strMsg = "拒绝采血日期不能为空";
                    }
                    else
                    {
                        object _sjxsesccxkid = DbHelper.GetSingle("select top 1 xkid from " + DbHelper._FN + ".dbo.sj_xsesc_cxk where zt=0 and etid='" + EscapeSql(_modelSjxsesccxk.etid) + "'  and jjcx=1");
                        if (_sjxsesccxkid != null)
                        {
                            strMsg = "已有拒绝采血记录存在！";
                        }
                    }
                    if (String.IsNullOrEmpty(strMsg))
                    {
                        if (doAdd)
                        {
                            save_arraylist.Add(bSjxsesccxk.AddSql(_modelSjxsesccxk));
                            ListRz.Add(bRzsjxsesccxk.WrieteRzSql(_modelSjxsesccxk, currentOperator, "add", "拒绝采血新增"));
                        }
                        else
                        {
                            save_arraylist.Add(bSjxsesccxk.UpdateSql(_modelSjxsesccxk));
                            ListRz.Add(bRzsjxsesccxk.WrieteRzSql(_modelSjxsesccxk, currentOperator, "edit", "修改拒绝采血"));

                        }
                        //执行保存
                        DbHelper.ExecuteSqlTran(save_arraylist);
                        strCode = StatusCode._200;
                        strMsg = "数据提交成功";
                        _json.Append(JsonHelper.SerializeObject(_modelSjxsesccxk));


                        // This list is reset after the save, but the log task captures ListRz, not
                        // save_arraylist, so resetting it does not affect logging.
                        save_arraylist = new ArrayList();
                        //记录业务操作日志
                        Task Task1 = new Task(() =>
                        {
                            try
                            {
                                if (ListRz.Count > 0)
                                {
                                    DbHelper.ExecuteSqlTran(ListRz);
                                }
                            }
                            catch (Exception f)
                            {
                                // The handler name written to the exception log is
                                // "xkdjSaveCallBack", not this method's name; yqcxSaveCallBack
                                // uses the same label.
                                bRzexcption.WriteExcption("xkdjSaveCallBack", f, currentOperator);
                            }
                        });
                        Task1.Start();
                    }

                }



            }
            catch (Exception ex)
            {
                strMsg = JString.ReplaceAll(ex.Message.ToString());
            }
            return JString.CallBackCode(strCode, strMsg, "data", _json.ToString().TrimEnd(','));
        }

        // <summary>
        /// 儿童建卡初查延期采血保存
        /// </summary>
        /// <returns></returns>
        public string yqcxSaveCallBack()
        {
            try
            {
                bool doAdd = false;
                string xkid = requst["xkid"];//主键
                string etid = requst["etid"];//儿童实体ID
                if (string.IsNullOrEmpty(xkid))
                {
                    doAdd = true;
                }
                ArrayList save_arraylist = new ArrayList();//更新
                ArrayList ListRz = new ArrayList();//日志 
                string czfs = JString.boolToCzfs(doAdd);
                if (bLoginCzy.AppCheckOperator(currentOperator, "sj_xsesc_cxk", czfs, ref strCode, ref strMsg))
                {
                    DataModels.sj_xsesc_cxk _modelSjxsesccxk = new DataModels.sj_xsesc_cxk();
                    DataModels.sj_xsesc_cxk _model_Sjxsesccxk = null;
                    if (doAdd)
                    {
                        _modelSjxsesccxk = new DataModels.sj_xsesc_cxk();
                        _modelSjxsesccxk.xkid = JImportData.GetTableid(currentOperator.dwid);
                        _modelSjxsesccxk.yhid = currentOperator.yhid;
                        _modelSjxsesccxk.etid = requst["etid"];
                        _modelSjxsesccxk.xm = requst["xm"];
                        _modelSjxsesccxk.xb = requst["xb"];
                        _modelSjxsesccxk.csrq = JString.GMTToLocal(requst["csrq"]);
                        if (!string.IsNullOrEmpty(requst["cstz"]))
                        {
                            _modelSjxsesccxk.cstz = Convert.ToDecimal(requst["cstz"]);
                        }
                        _modelSjxsesccxk.jtzz_arrdqid = requst["jtzz_arrdqid"];
                        if (!string.IsNullOrEmpty(_modelSjxsesccxk.jtzz_arrdqid))
                        {
                            string Dqid = RegionBusiness.GetDqid(_modelSjxsesccxk.jtzz_arrdqid);
                            DataModels.AdminRegion _model = RegionBusiness.GetModel(currentOperator.yhid, Dqid);
                            if (_model != null)
                            {
                                _modelSjxsesccxk.jtzz_arrdqid = _model.arrdqid;
                                _modelSjxsesccxk.jtzz_dqid = _model.dqid;
                                _modelSjxsesccxk.jtzz_dqfhmc = _model.dqfhmc;
                            }
                            _modelSjxsesccxk.jtzz_mx = requst["jtzz_mx"];
                        }
                        _modelSjxsesccxk.yqcx = true;
                        _modelSjxsesccxk.yqcx_sm = requst["yqcx_sm"];
                        _modelSjxsesccxk.yqcx_djrq = JString.GMTToLocal(requst["yqcx_djrq"]);
                        _modelSjxsesccxk.yqcx_djrid = (requst["yqcx_djrid"] == null ? currentOperator.ryid : Convert.ToString(requst["yqcx_djrid"]));
                        if (!string.IsNullOrEmpty(_modelSjxsesccxk.yqcx_djrid))
                        {
                            // Like the refusal handler, this looks up the raw request value rather
                            // than the resolved yqcx_djrid, so the operator fallback id is not
                            // what gets passed.
                            _modelSjxsesccxk.yqcx_djr = UnitPersonnelBll.GetModel(currentOperator.yhid, requst["yqcx_djrid"]).xm;
                        }
                        else
                        {
                            _modelSjxsesccxk.yqcx_djr = currentOperator.xm;
                        }
                        _modelSjxsesccxk.yqcx_yydwid = (requst["yqcx_yydwid"] == null ? currentOperator.dwid : Convert.ToString(requst["yqcx_yydwid"]));
                        if (!string.IsNullOrEmpty(_modelSjxsesccxk.yqcx_yydwid))
                        {
                            // The unit name is resolved from the raw request value rather than the
                            // fallback dwid.
                            _modelSjxsesccxk.yqcx_yydwmc = bDmxtgldwdm.GetModel(currentOperator.yhid, requst["yqcx_yydwid"]).mc;
                        }
                        else
                        {
                            _modelSjxsesccxk.yqcx_yydwmc = currentOperator.dwmc;
                        }
                        _modelSjxsesccxk.yqcx_yyrq = JString.GMTToLocal(requst["yqcx_yyrq"]);
                        _modelSjxsesccxk.jjcx = false;
                        _modelSjxsesccxk.kyyx = false;
                        _modelSjxsesccxk.zh = false;
                        _modelSjxsesccxk.zh_suc = false;
                        _modelSjxsesccxk.qzyx = false;
                        _modelSjxsesccxk.dwid = currentOperator.dwid;
                        _modelSjxsesccxk.zt = 0;
                        _modelSjxsesccxk.last_modified = DateTime.Now;

                    }
                    else
                    {

                    }
                    if (string.IsNullOrEmpty(_modelSjxsesccxk.yqcx_sm))
                    {
                        strMsg = "延期采血说明不能为空;";
                    }
                    if (string.IsNullOrEmpty(_modelSjxsesccxk.yqcx_djr))
                    {
                        strMsg = "记录人员不能为空;";
                    }
                    // This validates the appointment date yqcx_yyrq, not the registration date
                    // yqcx_djrq, even though the message refers to the sampling date.
                    if (_modelSjxsesccxk.yqcx_yyrq == DefaultValue.DefaultValueForNullDate)
                    {
                        strMsg = "延期采血日期不能为空";
                    }
                    // A child with a refusal card on record cannot be deferred. Any earlier
                    // validation message is kept unless a query finds a refusal or a duplicate.
                    if (DbHelper.GetSingle("select top 1 xkid from " + DbHelper._FN + ".dbo.sj_xsesc_cxk where zt=0 and etid=@etid and jjcx=1", DbHelper.Parameter("@etid", _modelSjxsesccxk.etid)) != null)
                    {
                        strMsg = "该儿童已拒绝采血,不能延期采血";
                    }
                    else
                    {
                        object _sjxsesccxkid = DbHelper.GetSingle("select top 1 xkid from " + DbHelper._FN + ".dbo.sj_xsesc_cxk where zt=0 and etid='" + EscapeSql(_modelSjxsesccxk.etid) + "'  and yqcx=1");
                        if (_sjxsesccxkid != null)
                        {
                            strMsg = "已有延期采血记录存在！";
                        }

                    }

                    if (String.IsNullOrEmpty(strMsg))
                    {
                        if (doAdd)
                        {
                            save_arraylist.Add(bSjxsesccxk.AddSql(_modelSjxsesccxk));
                            ListRz.Add(bRzsjxsesccxk.WrieteRzSql(_modelSjxsesccxk, currentOperator, "add", "延期采血新增"));
                        }
                        else
                        {

                            save_arraylist.Add(bSjxsesccxk.UpdateSql(_modelSjxsesccxk));
                            ListRz.Add(bRzsjxsesccxk.WrieteRzSql(_modelSjxsesccxk, currentOperator, "edit", "修改延期 采血"));

                        }
                        //执行保存
                        DbHelper.ExecuteSqlTran(save_arraylist);
                        strCode = StatusCode._200;
                        strMsg = "数据提交成功";
                        _json.Append(JsonHelper.SerializeObject(_modelSjxsesccxk));


                        save_arraylist = new ArrayList();
                        //记录业务操作日志
                        Task Task1 = new Task(() =>
                        {
                            try
                            {
                                if (ListRz.Count > 0)
                                {
                                    DbHelper.ExecuteSqlTran(ListRz);
                                }
                            }
                            catch (Exception f)
                            {
                                bRzexcption.WriteExcption("xkdjSaveCallBack", f, currentOperator);
                            }
                        });
                        Task1.Start();
                    }
                }



            }
            catch (Exception ex)
            {
                strMsg = JString.ReplaceAll(ex.Message.ToString());
            }
            return JString.CallBackCode(strCode, strMsg, "data", _json.ToString().TrimEnd(','));
        }

        public string InitUnqualifiedRecord()
        {
            JObject jo = new JObject();

            string xkid = requst["xkid"];
            try
            {
                jo.Add("djrq", DateTime.Now);
                jo.Add("djdwid", currentOperator.dwid);
                jo.Add("djysid", currentOperator.ryid);
                // When no record matches xkid, only the default registration fields (date, unit
                // and doctor) are returned, still with status 200.
                DataModels.sj_xsesc_cxk model = bSjxsesccxk.GetModel(currentOperator.yhid, xkid);
                if (model != null)
                {
                    jo.Add("xkid", model.xkid);
                    jo.Add("etid", model.etid);
                    jo.Add("cxzt", model.xklx);
                    jo.Add("xm", model.xm);
                    jo.Add("xb", model.xb);
                    jo.Add("csrq", model.csrq);
                    jo.Add("cstz", model.cstz);
                    jo.Add("csyz", model.csyz);
                    jo.Add("cxdwid", model.cxdwid);
                    jo.Add("cxysid", model.cxysid);
                    jo.Add("cxrq", model.cxsj);
                }
                // strMsg is empty at this point unless it was set before this method ran, so
                // reading normally reports success even when nothing was found.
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
        /// 不合格血卡登记界面
        /// </summary>
        /// <returns></returns>
        public string SearchUnqualifiedRecords()
        {
            try
            {
                //记录权限
                if (bLoginCzy.AppCheckOperator(currentOperator, "sj_xsesc_bhgxk", "browse", ref strCode, ref strMsg))
                {
                    string lx = requst["lx"];//类型   ddj 待登记  ydj已登记
                    string field = string.Empty;
                    string table = string.Empty;
                    string where = string.Empty;
                    string order = string.Empty;
                    DataSet ds = new DataSet();
                    string sortOrder = "asc";
                    string sortName = "";
                    string keyfield = "etid";

                    DataSet data_table = new DataSet();
                    //获取前端的分页参数
                    if (!string.IsNullOrEmpty(requst["page"]))
                    {
                        _pageCurrent = Convert.ToInt32(requst["page"]);
                    }
                    if (!string.IsNullOrEmpty(requst["pageSize"]))
                    {
                        _pageSize = Convert.ToInt32(requst["pageSize"]);
                        // A pageSize of zero or less becomes 1500 rather than producing an empty
                        // or negative row window.
                        if (_pageSize < 1)
                        {
                            _pageSize = 1500;
                        }
                        //获取排序
                        if (!string.IsNullOrEmpty(requst["sortOrder"]))
                        {
                            sortOrder = string.Equals(requst["sortOrder"], "desc", StringComparison.OrdinalIgnoreCase) ? "desc" : "asc";
                            // sortName is only read when both pageSize and sortOrder are present,
                            // and it is stripped to word characters and dots before it reaches
                            // ORDER BY. Both branches below overwrite it anyway, so the client
                            // value never survives for "ddj" or "ydj".
                            sortName = Regex.Replace(requst["sortName"] ?? "", @"[^\w\.]", "");
                        }
                    }
                    //计算出sql取值的参数
                    if (_pageCurrent > 0)
                    {
                        rowStart = (_pageCurrent - 1) * _pageSize + 1;
                        rowEnd = _pageCurrent * _pageSize;
                    }
                    StringBuilder strWhere = new StringBuilder();
                    StringBuilder strOrderBy = new StringBuilder();
                    if (!string.IsNullOrEmpty(requst["xm"]))
                    {
                        // requst["xm"] is escaped twice because the clause is later embedded
                        // inside a quoted SQL string literal by JGetDataSet, as the doubled quotes
                        // around the pattern show; one escape survives the outer literal and the
                        // second survives the inner LIKE literal. Removing either pass lets a
                        // single quote in the name end the literal early.
                        strWhere.Append(" and cxk.xm like ''%" + EscapeSql(EscapeSql(requst["xm"])) + "%''");
                    }
                  

                    // Any lx other than "ddj" or "ydj" leaves table and field empty, so
                    // JGetDataSet is called with no table or column list.
                    if (lx == "ddj")
                    {
                        //待登记
                        strWhere.Append(" and cxk.xkid not in( select  xkid  from " + DbHelper._FN + ".dbo.sj_xsesc_bhgxk  where  zt=0) ");
                        strWhere.Append(" and cxk.zt=0 ");
                        table = " " + DbHelper._FN + ".dbo.sj_xsesc_cxk cxk  ";
                        // String literals in this field list use doubled quotes for the same
                        // reason: the whole fragment is nested inside another literal, so ''未登记''
                        // reaches the inner query as '未登记'.
                        field = "  row_number() over(order by cxsj asc) as xh,cxk.etid,cxk.xm,cxk.xb,convert(varchar,cxsj,23) as cxsj, convert(varchar,csrq,23) as csrq, cxk.xklx  as cxzt,cxk.cstz,cxk.csyz as csyz, cxk.xkid  as xkid, cxk.cxdwid,cxk.cxdwmc,cxk.cxysid,cxk.cxys,''未登记'' as djzt  ";
                        sortName = "cxk.cxsj";
                        keyfield = "cxk.etid";

                    }
                    else if (lx == "ydj")
                    {
                        //已登记
                        strWhere.Append(" and cxk.xkid  in( select  xkid  from " + DbHelper._FN + ".dbo.sj_xsesc_bhgxk  where  zt=0) ");
                        strWhere.Append(" and cxk.zt=0 ");
                        strWhere.Append(" and bhgxk.zt=0 ");
                        table = " " + DbHelper._FN + ".dbo.sj_xsesc_cxk cxk inner join " + DbHelper._FN + ".dbo.sj_xsesc_bhgxk  bhgxk on bhgxk.xkid=cxk.xkid   ";
                        field = "  row_number() over(order by bhgxk.djrq asc) as xh,bhgxk.djid,bhgyy,clfs,djdwid,djysid,convert(varchar,djrq,23) as djrq,cxk.etid,cxk.xm,cxk.xb,convert(varchar,cxk.cxsj,23) as cxsj, convert(varchar,cxk.csrq,23) as csrq, cxk.xklx  as cxzt,cxk.cstz,cxk.csyz as csyz, cxk.xkid  as xkid, cxk.cxdwid,cxk.cxdwmc,cxk.cxysid,cxk.cxys,''已登记'' as djzt  ";

                        sortName = "bhgxk.djrq";
                        keyfield = "bhgxk.djid";
                    }

                    data_table = JImportData.JGetDataSet(keyfield, table, field, rowStart, rowEnd, sortName, sortOrder, strWhere.ToString());
                    data_table.Dispose();
                    _json.Append(JString.DataSetToDataGrid(data_table));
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
        ///  信息卡登记
        /// </summary>
        /// <returns></returns>
        public string bhgxkSaveCallBack()
        {
            try
            {
                bool doAdd = false;
                string xkid = requst["xkid"];//主键
                string etid = requst["etid"];//儿童实体ID
                ArrayList save_arraylist = new ArrayList();//更新
                ArrayList ListRz = new ArrayList();//日志 
                string czfs = JString.boolToCzfs(DbHelper.GetSingle("select top 1 djid from " + DbHelper._FN + ".dbo.sj_xsesc_bhgxk where zt=0 and xkid=@xkid", DbHelper.Parameter("@xkid", xkid)) == null);
                if (bLoginCzy.AppCheckOperator(currentOperator, "sj_xsesc_cxk", czfs, ref strCode, ref strMsg))
                {
                   
                    DataModels.UnqualifiedRecord _modelSjxsescbhgxk = new DataModels.UnqualifiedRecord();
                    // Whether this call adds or updates is decided by whether an active (zt=0)
                    // record already exists for xkid, not by whether the request carries an id.
                    List<DataModels.UnqualifiedRecord> _modelList2 = bSjxsescbhgxk.GetModelFilter(currentOperator.yhid, " and zt=0 and xkid='" + EscapeSql(xkid) + "'");
                    if (_modelList2.Count == 0)
                    {
                        doAdd = true;
                    }
                    else
                    {
                        _modelSjxsescbhgxk = _modelList2[0];
                    }
                    {
                        if (doAdd)
                        {
                            _modelSjxsescbhgxk = new DataModels.UnqualifiedRecord();
                            _modelSjxsescbhgxk.yhid = currentOperator.yhid;
                            _modelSjxsescbhgxk.djid = JImportData.GetTableid(currentOperator.dwid);
                            _modelSjxsescbhgxk.xkid = xkid;
                        }
                        _modelSjxsescbhgxk.etid = requst["etid"];
                        _modelSjxsescbhgxk.xm = requst["xm"];
                        _modelSjxsescbhgxk.xb = requst["xb"];
                        _modelSjxsescbhgxk.csrq = JString.GMTToLocal(requst["csrq"]);

                        if (!string.IsNullOrEmpty(requst["cstz"]))
                        {
                            _modelSjxsescbhgxk.cstz = Convert.ToDecimal(requst["cstz"]);
                        }
                        _modelSjxsescbhgxk.csyz = requst["csyz"];
                        if (!string.IsNullOrEmpty(requst["csyz2"]))
                            _modelSjxsescbhgxk.csyz2 = Convert.ToInt32(requst["csyz2"]);
                        _modelSjxsescbhgxk.xklx = requst["cxzt"];
                        _modelSjxsescbhgxk.cxsj = JString.GMTToLocal(requst["cxrq"]);
                        _modelSjxsescbhgxk.cxdwid = requst["cxdwid"] == null ? currentOperator.dwid : requst["cxdwid"];
                        if (!string.IsNullOrEmpty(_modelSjxsescbhgxk.cxdwid))
                        {
                            _modelSjxsescbhgxk.cxdwmc = bDmxtgldwdm.GetModel(currentOperator.yhid, _modelSjxsescbhgxk.cxdwid).mc;
                        }
                        else
                        {
                            _modelSjxsescbhgxk.cxdwmc = currentOperator.dwmc;
                        }
                        _modelSjxsescbhgxk.cxysid = requst["cxysid"] == null ? currentOperator.ryid : requst["cxysid"];
                        if (!string.IsNullOrEmpty(_modelSjxsescbhgxk.cxysid))
                        {
                            _modelSjxsescbhgxk.cxys = UnitPersonnelBll.GetModel(currentOperator.yhid, _modelSjxsescbhgxk.cxysid).xm;
                        }
                        else
                        {
                            _modelSjxsescbhgxk.cxys = currentOperator.xm;
                        }
                        _modelSjxsescbhgxk.bhgyy = requst["bhgyy"];
                        _modelSjxsescbhgxk.clfs = requst["clfs"];
                        _modelSjxsescbhgxk.djrq = JString.GMTToLocal(requst["djrq"]);
                        _modelSjxsescbhgxk.djdwid = requst["djdwid"] == null ? currentOperator.dwid : requst["djdwid"];
                        if (!string.IsNullOrEmpty(_modelSjxsescbhgxk.djdwid))
                        {
                            _modelSjxsescbhgxk.djdwmc = bDmxtgldwdm.GetModel(currentOperator.yhid, _modelSjxsescbhgxk.djdwid).mc;
                        }
                        else
                        {
                            _modelSjxsescbhgxk.djdwmc = currentOperator.dwmc;
                        }
                        _modelSjxsescbhgxk.djysid = requst["djysid"] == null ? currentOperator.ryid : requst["djysid"];
                        if (!string.IsNullOrEmpty(_modelSjxsescbhgxk.djysid))
                        {
                            _modelSjxsescbhgxk.djys = UnitPersonnelBll.GetModel(currentOperator.yhid, _modelSjxsescbhgxk.djysid).xm;
                        }
                        else
                        {
                            _modelSjxsescbhgxk.djys = currentOperator.xm;
                        }
                        _modelSjxsescbhgxk.zt = 0;
                        _modelSjxsescbhgxk.last_modified = DateTime.Now;
                        if (string.IsNullOrEmpty(_modelSjxsescbhgxk.bhgyy))
                        {
                            strMsg = "不合格原因不能为空!";
                        }
                        if (_modelSjxsescbhgxk.djrq == DefaultValue.DefaultValueForNullDate)
                        {
                            strMsg = "登记日期不能为空!";
                        }
                    }
                    if (doAdd)
                    {
                        // This re-checks the same xkid together with etid just before insert. When
                        // doAdd is true the filter above already found no active row for xkid, so
                        // this can only match if a row appears in between.
                        object _sjxsescxkid = DbHelper.GetSingle("select top 1 djid from " + DbHelper._FN + ".dbo.sj_xsesc_bhgxk where zt=0 and xkid='" + EscapeSql(xkid) + "' and etid='" + EscapeSql(etid) + "' ");
                        if (_sjxsescxkid != null)
                        {
                            strMsg = "该儿童已登记,不能再次登记!";
                        }
                    }
                    if (String.IsNullOrEmpty(strMsg))
                    {
                        if (doAdd)
                        {
                            save_arraylist.Add(bSjxsescbhgxk.AddSql(_modelSjxsescbhgxk));
                            ListRz.Add(bRzsjxsescbhgxk.WrieteRzSql(_modelSjxsescbhgxk, currentOperator, "add", "不合格血卡新增"));
                        }
                        else
                        {
                            save_arraylist.Add(bSjxsescbhgxk.UpdateSql(_modelSjxsescbhgxk));
                            ListRz.Add(bRzsjxsescbhgxk.WrieteRzSql(_modelSjxsescbhgxk, currentOperator, "edit", "不合格血卡修改"));
                        }
                        //执行保存
                        DbHelper.ExecuteSqlTran(save_arraylist);
                        strCode = StatusCode._200;
                        strMsg = "数据提交成功";
                        _json.Append(JsonHelper.SerializeObject(_modelSjxsescbhgxk));

                        save_arraylist = new ArrayList();
                        //记录业务操作日志
                        Task Task1 = new Task(() =>
                        {
                            try
                            {
                                if (ListRz.Count > 0)
                                {
                                    DbHelper.ExecuteSqlTran(ListRz);
                                }
                            }
                            catch (Exception f)
                            {
                                bRzexcption.WriteExcption("bhgxkSaveCallBack", f, currentOperator);
                            }
                        });
                        Task1.Start();
                    }

                }
            }
            catch (Exception ex)
            {
                strMsg = JString.ReplaceAll(ex.Message.ToString());
            }
            return JString.CallBackCode(strCode, strMsg, "data", _json.ToString().TrimEnd(','));

        }

        /// <summary>
        /// 读取信息卡登记
        /// </summary>
        /// <returns></returns>
        public string readSingleBhgXkxx()
        {
            try
            {
                if (!bLoginCzy.AppCheckOperator(currentOperator, "sj_xsesc_bhgxk", "browse", ref strCode, ref strMsg))
                {
                    return JString.CallBackCode(strCode, strMsg, "data", _json.ToString().TrimEnd(','));
                }
                string djid = requst["djid"];
                string xkid = requst["xkid"];//页面跳转带过来的xkid
                string lx = requst["lx"];
                JObject jo = new JObject();
                DataModels.sj_xsesc_cxk _model1 = new DataModels.sj_xsesc_cxk();
                DataModels.UnqualifiedRecord _model = new DataModels.UnqualifiedRecord();
                // Both records are loaded whatever lx is. The "init" branch dereferences _model1
                // without a null check, so an unknown xkid ends in the catch below.
                _model1 = bSjxsesccxk.GetModel(currentOperator.yhid, xkid);
                _model = bSjxsescbhgxk.GetModel(currentOperator.yhid, djid);
                if (lx == "init")
                {
                    jo.Add("cxzt", _model1.xklx);
                    jo.Add("xm", _model1.xm);
                    jo.Add("xb", _model1.xb);
                    jo.Add("csrq", _model1.csrq);
                    jo.Add("cstz", _model1.cstz);
                    jo.Add("csyz", _model1.csyz);
                    jo.Add("cxdwid", _model1.cxdwid);
                    jo.Add("cxysid", _model1.cxysid);
                    jo.Add("cxrq", _model1.cxsj);
                    jo.Add("djdwid", currentOperator.dwid);
                    jo.Add("djysid", currentOperator.ryid);
                    jo.Add("djrq", DateTime.Now);

                }
                else
                {
                    if (_model != null)
                    {
                        jo.Add("cxzt", _model.xklx);
                        jo.Add("xm", _model.xm);
                        jo.Add("xb", _model.xb);
                        jo.Add("csrq", _model.csrq);
                        // A stored cstz that equals the decimal default is treated as "no weight"
                        // and is returned as an empty string instead of the number.
                        if (_model.cstz != DefaultValue.DefaultValueForDecimal)
                        {
                            jo.Add("cstz", _model.cstz);
                        }
                        else
                        {
                            jo.Add("cstz", "");
                        }
                       
                        jo.Add("csyz", _model.csyz);
                        jo.Add("cxdwid", _model.cxdwid);
                        jo.Add("cxysid", _model.cxysid);
                        jo.Add("cxrq", _model.cxsj);
                        jo.Add("djdwid", _model.djdwid);
                        jo.Add("djysid", _model.djysid);
                        jo.Add("djrq", _model.djrq);
                        jo.Add("bhgyy", _model.bhgyy);
                        jo.Add("clfs", _model.clfs);
                    }
                }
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
        /// 删除登记的不合格血卡
        /// </summary>
        /// <returns></returns>
        public string DeleteUnqualifiedRecord()
        {
            ArrayList Save_ArrayList = new ArrayList();
            ArrayList ListRz = new ArrayList();

            string djid = requst["djid"];

            // An empty djid returns with strMsg set, without checking permissions or reading the
            // database.
            if (string.IsNullOrEmpty(djid))
            {
                
                strMsg = "没有找到对应登记的血卡";
            }
            else
            {
                if (bLoginCzy.AppCheckOperator(currentOperator, "sj_xsesc_bhgxk", "delete", ref strCode, ref strMsg))
                {

                    DataModels.UnqualifiedRecord modelSjxsescbhgxk = bSjxsescbhgxk.GetModel(currentOperator.yhid, djid);
                    if (modelSjxsescbhgxk != null)
                    {
                        // Only the operator whose ryid matches djysid may delete the record.
                        // Deletion is soft: zt becomes 1, so the "zt=0" filters in the queries
                        // stop returning the row.
                        if (modelSjxsescbhgxk.djysid != currentOperator.ryid)
                        {
                            strMsg = "非当前操作员录入数据不能删除";
                        }
                        else
                        {
                            modelSjxsescbhgxk.zt = 1;
                            modelSjxsescbhgxk.last_modified = DateTime.Now;
                            
                            // The log entry is built from the model after zt has been set to 1, so
                            // it records the deleted state.
                            ListRz.Add(bRzsjxsescbhgxk.WrieteRzSql(modelSjxsescbhgxk, currentOperator, "delete ", "不合格血卡登记删除"));
                            Save_ArrayList.Add(bSjxsescbhgxk.UpdateSql(modelSjxsescbhgxk));
                           


                        }
                        if (string.IsNullOrEmpty(strMsg))
                        {
                            DbHelper.ExecuteSqlTran(Save_ArrayList);
                            strCode = StatusCode._200;
                            strMsg = "数据删除成功";

                            //记录业务操作日志
                            Task Task2 = new Task(() =>
                            {
                                try
                                {
                                    if (ListRz.Count > 0)
                                    {
                                        DbHelper.ExecuteSqlTran(ListRz);
                                    }
                                }
                                catch (Exception f)
                                {
                                    bRzexcption.WriteExcption("delete", f, currentOperator);
                                }
                            });
                            Task2.Start();

                        }
                    }
                    else
                    {
                        strMsg = "没有找到对应的不合格血卡登记记录";
                    }



                }
            
            }
            return JString.CallBackCode(strCode, strMsg, "data", _json.ToString().TrimEnd(','));

        }

        /// <summary>
        /// 检索CW存在个人信息
        /// </summary>
        /// <param name="sfz_hm"></param>
        /// <returns></returns>
        public MaternalPersonInfo grxxFybjExsitGrid(string sfz_hm)
        {
            MaternalPersonInfo _model = null;
            // If several active rows share the ID number, the first one returned by the filter is
            // used. The method returns null when there is no match.
            List<MaternalPersonInfo> _grxxList = bSjfybjgrxx.GetModelFilter(currentOperator.yhid, " and zt=0 and sfz_hm='" + EscapeSql(sfz_hm) + "'");
            if (_grxxList.Count > 0)
            {
                _model = _grxxList[0];
            }

            return _model;
        }

        /// <summary>
        /// 检索AR存在个人信息
        /// </summary>
        /// <param name="n_sfz_hm"></param>
        /// <returns></returns>
        public FatherInfo grxxarFybjExsitGrid(string n_sfz_hm)
        {
            FatherInfo _model = null;
            // The rule is the same as for the mother lookup: the first active match by ID number
            // is used, and null is returned when nothing matches.
            List<FatherInfo> _grxxarList = bSjfybjgrxxar.GetModelFilter(currentOperator.yhid, " and zt=0 and sfz_hm='" + EscapeSql(n_sfz_hm) + "'");
            if (_grxxarList.Count > 0)
            {
                _model = _grxxarList[0];
            }

            return _model;
        }


    }

}
