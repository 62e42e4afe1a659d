/*
 * Serves child assessment data over requests: two paged lists that join assessment rows with the
 * child table and its basic-info table, a read that merges one record, its detail rows and the
 * child's details into one JSON object, a tree of assessment items built from a code table, and
 * save and soft delete for a second assessment table with its detail rows. Each list, read, tree,
 * save and delete method reads its inputs from requst, leaves the outcome in the shared strCode
 * and strMsg fields and returns them through JString.CallBackCode. Payload text is gathered in the
 * shared _json. All of these but the tree first pass bLoginCzy.AppCheckOperator for a table and an
 * action. Save relies on shllWriteModel to copy form fields onto the record before SQL statements
 * are collected and run together.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Data;
using System.Text;
using System.Threading.Tasks;
using System.Web;

using BusinessLogic;
using System.Text.RegularExpressions;
using JDBGeneral;
using JGeneral;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using JObject = Newtonsoft.Json.Linq.JObject;

namespace AppEtbj
{
    public partial class ChildHealthHandler
    {
        /// <summary>
        /// 列表
        /// </summary>
        /// <returns></returns>
        public string xxzaGrid()
        {
            try
            {
                // The permission check fills strCode and strMsg through ref; when it fails nothing
                // below runs and those values are returned as they are.
                if (bLoginCzy.AppCheckOperator(currentOperator, "sj_etzqfz_xxza", "browse", ref strCode, ref strMsg))
                {
                    strMsg = string.Empty;
                    string tablename = string.Empty;
                    string rowcolumn = string.Empty;
                    StringBuilder strwhere = new StringBuilder();
                    string type = requst["type"];

                    //当前页数
                    if (!string.IsNullOrEmpty(requst["page"]))
                    {
                        // A page value that is not an integer makes Convert.ToInt32 throw, and the
                        // catch returns the exception text as strMsg.
                        _pageCurrent = Convert.ToInt32(requst["page"]);
                    }

                    //加载数据
                    if (_pageCurrent > 0)
                    {
                        // Pages are 1-based and the row bounds inclusive: with a page size of 20,
                        // page 3 gives rowStart 41 and rowEnd 60. When page is absent or not
                        // positive, rowStart and rowEnd keep the values the handler already holds.
                        rowStart = (_pageCurrent - 1) * _pageSize + 1;
                        rowEnd = (_pageCurrent) * _pageSize;
                    }

                    DataSet ds = new DataSet();
                    // Only rows whose zt is 0 are listed; shllDelete shows zt=1 as the deleted
                    // mark on the sibling table.
                    strwhere.Append(" and xxza.zt=0 ");

                    //1.1时间
                    if (!string.IsNullOrEmpty(requst["rq"]))
                    {
                        // rq carries a range as "start,end" and only the first two parts are used:
                        // "a," gives only a lower bound, ",b" only an upper one, and a value
                        // without a comma sets just the start.
                        string rq1 = requst["rq"].Split(',').Length > 0 ? requst["rq"].Split(',')[0] : "";
                        string rq2 = requst["rq"].Split(',').Length > 1 ? requst["rq"].Split(',')[1] : "";

                        if (!string.IsNullOrEmpty(rq1))
                        {
                            strwhere.Append(" and xxza.rq>=''" + JString.GMTToLocal(rq1).ToString("yyyy-MM-dd") + "''");
                        }
                        if (!string.IsNullOrEmpty(rq2))
                        {
                            // The end date is inclusive: it is moved one day forward and compared
                            // with <, so with end day D a record at any time on D still passes.
                            strwhere.Append(" and xxza.rq<''" + JString.GMTToLocal(rq2).AddDays(1).ToString("yyyy-MM-dd") + "''");
                        }

                    }
                    //1.2姓名
                    if (!string.IsNullOrEmpty(requst["xm"]))
                    {
                        // The clause writes its quotes doubled, and each single quote in the value
                        // becomes four to match, so it stays one literal quote through both levels
                        // of quoting; the name must match exactly.
                        strwhere.Append(" and xse.xm=''" + requst["xm"].Replace("'", "''''") + "''");
                    }

                    //1.3性别
                    if (!string.IsNullOrEmpty(requst["xb"]))
                    {
                        strwhere.Append(" and xse.xb=''" + requst["xb"].Replace("'", "''''") + "''");
                    }
                    //1.4母亲姓名
                    if (!string.IsNullOrEmpty(requst["mq_xm"]))
                    {
                        strwhere.Append(" and xse.mq_xm=''" + requst["mq_xm"].Replace("'", "''''") + "''");
                    }
                    //1.5出生日期
                    if (!string.IsNullOrEmpty(requst["csrq"]))
                    {
                        string csrq1 = requst["csrq"].Split(',').Length > 0 ? requst["csrq"].Split(',')[0] : "";
                        string csrq2 = requst["csrq"].Split(',').Length > 1 ? requst["csrq"].Split(',')[1] : "";
                        if (!string.IsNullOrEmpty(csrq1))
                        {
                            strwhere.Append(" and xse.csrq>=''" + JString.GMTToLocal(csrq1).ToString("yyyy-MM-dd") + "''");
                        }
                        if (!string.IsNullOrEmpty(csrq2))
                        {
                            strwhere.Append(" and xse.csrq<''" + JString.GMTToLocal(csrq2).AddDays(1).ToString("yyyy-MM-dd") + "''");
                        }

                    }

                    // The three pd_ filters use unqualified column names and compare the posted
                    // text exactly.
                    if (!string.IsNullOrEmpty(requst["pd_yyza"]))
                    {
                        strwhere.Append(" and pd_yyza=''" + requst["pd_yyza"].Replace("'", "''''") + "'' ");
                    }

                    if (!string.IsNullOrEmpty(requst["pd_fyyza"]))
                    {
                        strwhere.Append(" and pd_fyyza=''" + requst["pd_fyyza"].Replace("'", "''''") + "'' ");
                    }

                    if (!string.IsNullOrEmpty(requst["pd_xxza"]))
                    {
                        strwhere.Append(" and pd_xxza=''" + requst["pd_xxza"].Replace("'", "''''") + "'' ");
                    }

                    //1.7查询id
                    if (!string.IsNullOrEmpty(requst["etid"]))
                    {
                        strwhere.Append(" and xxza.etid=''" + requst["etid"].Replace("'", "''''") + "'' ");
                    }
                    //末条记录
                    if (type == "查询")
                    {
                        // With type "查询" only each child's newest record is kept: row_number
                        // restarts for each etid, orders by rq descending, and the join takes
                        // rowid=1, so a child with three records contributes just the latest. Any
                        // other type lists every matching record.
                        tablename = "(select row_number() over (PARTITION by etid order by rq desc) as rowid,* from " + DbHelper._ET + ".dbo.sj_etzqfz_xxza where zt=0 ) as xxza  inner join "
                             + DbHelper._ET + ".dbo.sj_et_xse xse on xxza.etid=xse.etid and xxza.rowid=1 "
                            + " inner join " + DbHelper._ET + ".dbo.sj_etbj_jbzl jbzl on jbzl.etid=xse.etid and jbzl.zt=0 ";
                    }
                    else
                        tablename = DbHelper._ET + ".dbo.sj_etzqfz_xxza xxza inner join " + DbHelper._ET + ".dbo.sj_et_xse xse on xxza.etid=xse.etid "
                            + " inner join " + DbHelper._ET + ".dbo.sj_etbj_jbzl jbzl on jbzl.etid=xse.etid and jbzl.zt=0 ";
                    // xxza.* comes last, so the child columns and the jbzl.zc flag precede the
                    // record's own fields in each row.
                    rowcolumn = "xse.xm,xse.xb,xse.csrq,xse.jtzz_dqfhmc,xse.mq_xm,xse.fq_xm,jbzl.zc,xxza.* ";
                    // JGetDataSet pages with rowStart and rowEnd, sorting on rq descending with
                    // xxza.pcid as the key column; each filter in strwhere begins with " and", so
                    // all of them must hold.
                    ds = JImportData.JGetDataSet("xxza.pcid", tablename, rowcolumn, rowStart, rowEnd, "rq", "desc", strwhere.ToString());
                    ds.Dispose();

                    // Every row of the returned page is converted, from index 0 up to the row
                    // count.
                    _json.Append(JString.DataTableToDataGrid(ds.Tables[0], 0, ds.Tables[0].Rows.Count));
                    strCode = StatusCode._200;
                    strMsg = "数据获取成功";

                }

            }
            catch (Exception ex)
            {
                // On an exception strCode is not changed here, so the response carries whatever
                // code was set before the failure together with the message as passed through
                // JString.ReplaceAll.
                strMsg = JString.ReplaceAll(ex.Message);
            }

            // TrimEnd drops a trailing comma left in _json before the text is wrapped under
            // "data".
            return JString.CallBackCode(strCode, strMsg, "data", _json.ToString().TrimEnd(','));
        }

        /// <summary>
        /// 读取记录
        /// </summary>
        /// <returns></returns>
        public string xxzaRead()
        {
            JObject json_data_main = new JObject();

            try
            {
                // On a failed check the method returns at once with the check's code and message
                // and whatever _json holds.
                if (!bLoginCzy.AppCheckOperator(currentOperator, "sj_etzqfz_xxza", "browse", ref strCode, ref strMsg))
                {
                    return JString.CallBackCode(strCode, strMsg, "data", _json.ToString().TrimEnd(','));
                }
                string etid = requst["etid"];
                string pcid = requst["pcid"];

                DataModels.ChildRecord2 pcxq = new DataModels.ChildRecord2();
                DataModels.ChildRecord etxse = new DataModels.ChildRecord();
                // The basic-info record is loaded first but used only near the end, to decide
                // whether zc and kh are added.
                DataModels.ChildBasicInfo etjbzl = BusinessLogic.ChildBasicBusiness.GetModel(currentOperator.yhid, etid);

                pcxq = BusinessLogic.bSjetzqfzxxza.GetModel(currentOperator.yhid, pcid);
                if (pcxq != null)
                {
                    // The record's serialized properties become the base of the response; the
                    // child fields below are added on top of it.
                    json_data_main.Merge(JObject.Parse(JsonHelper.SerializeObject(pcxq)));
                }
                List<DataModels.RecordDetail> ListRe = new List<DataModels.RecordDetail>();
                // Detail rows must have zt=0 and this pcid and come ordered by th ascending; here
                // quotes are doubled once, unlike the grid filters, and a null pcid is treated as
                // empty.
                ListRe = BusinessLogic.bSjetzqfzxxzamx.GetModelFilter(currentOperator.yhid, "   and zt=0 and pcid='" + (pcid ?? string.Empty).Replace("'", "''") + "' order by th asc ");
                if (ListRe.Count > 0)
                {
                    json_data_main.Add("pcxm_mxList", JArray.Parse((Newtonsoft.Json.JsonConvert.SerializeObject(ListRe))));
                }
                else
                {
                    // With no detail rows the key holds the text "[]" rather than an array, so in
                    // the serialized output it appears as a quoted string.
                    json_data_main.Add("pcxm_mxList", "[]");
                }

                etxse = BusinessLogic.ChildInfoBusiness.GetModel(currentOperator.yhid, etid);
                if (etxse != null)
                {
                    // etid and sznl may already exist from the merged record, and JObject.Add
                    // throws on a name that is present, so both are removed before being set from
                    // the child data.
                    json_data_main.Remove("etid");
                    json_data_main.Remove("sznl");

                    json_data_main.Add("etid", etxse.etid);
                    json_data_main.Add("xm", etxse.xm);
                    json_data_main.Add("xb", etxse.xb);
                    json_data_main.Add("mz", etxse.mz);
                    json_data_main.Add("csrq", etxse.csrq);
                    json_data_main.Add("jkda_bh", etxse.jkda_bh);
                    json_data_main.Add("sfz_hm", etxse.sfz_hm);
                    json_data_main.Add("cszm_bh", etxse.cszm_bh);
                    json_data_main.Add("jtzz_dqfhmc", etxse.jtzz_dqfhmc);
                    json_data_main.Add("jtzz_mx", etxse.jtzz_mx);
                    json_data_main.Add("fq_xm", etxse.fq_xm);
                    json_data_main.Add("lxdh_fq", etxse.lxdh_fq);
                    json_data_main.Add("mq_xm", etxse.mq_xm);
                    json_data_main.Add("lxdh_mq", etxse.lxdh_mq);
                    // sznl is recomputed from the birth date to the current time, so it shows the
                    // child's present age, not the age at the record date.
                    json_data_main.Add("sznl", BusinessLogic.ChildBasicBusiness.SZNL(etxse.csrq, DateTime.Now));

                    if (etjbzl != null)
                    {
                        // zc and kh are added only when the basic-info record exists, yet zc comes
                        // from the child record's csqk_zc and is written as "是" or "否".
                        json_data_main.Add("zc", etxse.csqk_zc ? "是" : "否");
                        json_data_main.Add("kh", etjbzl.kh);

                    }
                }

                // The object is emitted only if strMsg is still empty; a missing record or child
                // still yields success with whatever parts were found.
                if (string.IsNullOrEmpty(strMsg))
                {
                    strCode = StatusCode._200;
                    strMsg = "数据读取成功";
                    _json.Append(JsonHelper.SerializeObject(json_data_main));
                }


            }
            catch (Exception ex)
            {
                strMsg = JString.ReplaceAll(ex.Message.ToString());
            }

            return JString.CallBackCode(strCode, strMsg, "data", _json.ToString().TrimEnd(','));
        }

        //项目树
        public string xxzaTmtree()
        {
            try
            {
                // Top-level items are those with xmid_f=0 and ty=0; each one's subtree comes from
                // RecordTreeChildren and is written into its children array. No permission check
                // is made here.
                DataTable dtAll = DbHelper.Query(" select  * from  " + DbHelper._ET + ".dbo. dm_etzqfz_xxza " + "  where ty=0 and xmid_f=0  ").Tables[0];

                dtAll.Dispose();
                if (dtAll.Rows.Count > 0)
                {
                    foreach (DataRow dr in dtAll.Rows)
                    {
                        // Whitespace is stripped from mc, and the doubled braces in the format
                        // string produce literal braces, so each row becomes one object followed
                        // by a comma that the final Trim removes.
                        _json.AppendFormat("{{\"xmid\":\"{0}\",\"xmid_f\":\"{1}\",\"mc\":\"{2}\",\"lb\":\"{3}\",\"children\":{4}}},", dr["xmid"], dr["xmid_f"], Regex.Replace(dr["mc"].ToString(), @"\s+", ""), dr["lb"], "[" + RecordTreeChildren(dr["xmid"].ToString()) + "]");
                    }
                }
                // Success is set after the loop whatever nested calls wrote to strCode and strMsg.
                strCode = StatusCode._200;
                strMsg = "数据获取成功！";
            }
            catch (Exception e)
            {
                strMsg = JString.ReplaceAll(e.Message);
            }

            // The objects are joined into a JSON array; with no top-level items the data is "[]".
            return JString.CallBackCode(strCode, strMsg, "data", "[" + _json.ToString().Trim(',') + "]");
        }

        /// <summary>
        /// Returns the comma-joined JSON objects for the direct children of xmid, recursing into
        /// each child whose lb is not 3. Recursion ends at lb 3 leaves and at items without
        /// children, which yield an empty string and so "[]" in the parent. An exception stops the
        /// loop and returns the objects built so far.
        /// </summary>
        string RecordTreeChildren(string xmid)
        {
            StringBuilder _jsonMx = new StringBuilder();
            try
            {
                string sql = "select *  from " + DbHelper._ET + ".dbo.dm_etzqfz_xxza "
                      + "  where ty=0 and  xmid_f='" + xmid + "' ";


                DataTable dt = DbHelper.Query(sql).Tables[0];
                dt.Dispose();
                foreach (DataRow dr in dt.Rows)
                {

                    // lb "3" marks a leaf: its df is written unquoted as a number and it gets no
                    // children key, while any other lb gets df as a quoted string plus a recursive
                    // children array. A group item with two lb 3 entries scored 2 and 1 becomes
                    // {...,"children":[{...,"df":2},{...,"df":1}]}.
                    if (dr["lb"].ToString() == "3")
                    {

                        _jsonMx.AppendFormat("{{\"xmid\":\"{0}\",\"xmid_f\":\"{1}\",\"th\":\"{2}\",\"mc\":\"{3}\",\"lb\":\"{4}\",\"df\":{5}}},", dr["xmid"], dr["xmid_f"], dr["th"], Regex.Replace(dr["mc"].ToString(), @"\s+", ""), dr["lb"], dr["df"]);

                    }
                    else
                    {

                        _jsonMx.AppendFormat("{{\"xmid\":\"{0}\",\"xmid_f\":\"{1}\",\"th\":\"{2}\",\"mc\":\"{3}\",\"lb\":\"{4}\",\"df\":\"{5}\",\"children\":{6}}},", dr["xmid"], dr["xmid_f"], dr["th"], Regex.Replace(dr["mc"].ToString(), @"\s+", ""), dr["lb"], dr["df"], "[" + RecordTreeChildren(dr["xmid"].ToString()) + "]");
                    }
                }

                // Each call writes the shared strCode and strMsg, so a message left by a failing
                // nested call is overwritten by later calls and by the final success assignment in
                // xxzaTmtree.
                strCode = StatusCode._200;
                strMsg = "数据读取成功";
            }
            catch (Exception e)
            {
                strMsg = JString.ReplaceAll(e.Message.ToString());
            }

            return _jsonMx.ToString().TrimEnd(',');
        }


        //保存
        public string shllSave()
        {
            try
            {
                // Saving needs the add right on sj_etzqfz_xwpd_sm, even when an existing record is
                // updated.
                if (bLoginCzy.AppCheckOperator(currentOperator, "sj_etzqfz_xwpd_sm", "add", ref strCode, ref strMsg))
                {
                    // ListRe collects the SQL for the detail rows and then for the main record;
                    // all of it is executed together after the loop.
                    ArrayList ListRe = new ArrayList();
                    ArrayList ListRz = new ArrayList();

                    DataModels.AssessmentRecord model = new DataModels.AssessmentRecord();
                    DataModels.AssessmentDetail mxmodel = new DataModels.AssessmentDetail();
                    DataModels.ChildRecord modelXse = new DataModels.ChildRecord();
                    {
                        string pcid = requst["pcid"];
                        string etid = requst["etid"];
                        //获取儿童信息
                        modelXse = BusinessLogic.ChildInfoBusiness.GetModel(currentOperator.yhid, etid);

                        bool isAddBL = false;

                        // A posted pcid means the stored record is updated; without one a new
                        // record is built with a fresh pcid from GetTableid and the operator's
                        // user, unit and name. If no record matches the pcid, model is null and
                        // shllWriteModel throws, which the catch reports.
                        if (!string.IsNullOrEmpty(requst["pcid"]))
                        {
                            isAddBL = false;
                            model = BusinessLogic.bSjetzqfzxwpdsm.GetModel(currentOperator.yhid, pcid);
                            if (model != null)
                            {
                                model.last_modified = DateTime.Now;
                            }
                        }
                        else
                        {
                            isAddBL = true;
                            model = new DataModels.AssessmentRecord();
                            model.pcid = JImportData.GetTableid(currentOperator.dwid);
                            model.yhid = currentOperator.yhid;
                            model.etid = requst["etid"];
                            model.cjczyxm = currentOperator.xm;
                            model.dwid = currentOperator.dwid;

                            model.last_modified = System.DateTime.Now;
                            model.zt = 0;

                            model.dwid = currentOperator.dwid;
                            model.cjrq = System.DateTime.Now;
                        }

                        // The form fields are copied onto model before any detail row is built,
                        // and new detail rows take their pcid and etid from model.
                        shllWriteModel(model, modelXse);

                        //明细项目
                        {
                            string MxDataArray = requst["data"];
                            // data must hold a JSON array, and each item needs sjid, xmid, num,
                            // fz, lb, da and mc keys; a missing key makes ToString on null throw,
                            // and the save is reported as failed before anything is executed.
                            JArray mxJson = (JArray)JsonConvert.DeserializeObject(MxDataArray);

                            foreach (JToken item in mxJson)
                            {
                                // An item with a non-empty sjid updates that detail row; if no row
                                // is found, the item is skipped without error.
                                if (!string.IsNullOrEmpty(item["sjid"].ToString()))
                                {
                                    mxmodel = BusinessLogic.bSjetzqfzxwpdsmmx.GetModel(currentOperator.yhid, item["sjid"].ToString());

                                    if (mxmodel != null)
                                    {
                                        mxmodel.xmid = item["xmid"].ToString();
                                        if (!string.IsNullOrEmpty(item["num"].ToString()))
                                        {
                                            // num, fz and lb are converted only when non-empty;
                                            // num must fit a 16-bit integer and fz and lb a byte
                                            // (0 to 255), otherwise the conversion throws.
                                            mxmodel.xh = Convert.ToInt16(item["num"]);
                                        }
                                        if (!string.IsNullOrEmpty(item["fz"].ToString()))
                                        {
                                            mxmodel.fz = Convert.ToByte(item["fz"]);
                                        }

                                        if (!string.IsNullOrEmpty(item["lb"].ToString()))
                                        {
                                            mxmodel.lb = Convert.ToByte(item["lb"]);
                                        }

                                        //各选项数据
                                        {
                                            // An answer of "是" sets df true and "否" sets it false,
                                            // each mirrored in lbdm; any other answer clears lbdm
                                            // and leaves df unchanged, so an updated row keeps its
                                            // stored df.
                                            if (item["da"].ToString() == "是")
                                            {
                                                mxmodel.df = true;
                                                mxmodel.lbdm = "是";
                                            }
                                            else if (item["da"].ToString() == "否")
                                            {
                                                mxmodel.df = false;
                                                mxmodel.lbdm = "否";
                                            }
                                            else
                                            {
                                                mxmodel.lbdm = "";
                                            }
                                        }

                                        mxmodel.mc = item["mc"].ToString();
                                        mxmodel.zt = 0;

                                        ListRe.Add(BusinessLogic.bSjetzqfzxwpdsmmx.UpdateSql(mxmodel));


                                    }
                                }
                                else
                                {
                                    // A new detail row gets its own id from GetTableid and is tied
                                    // to the main record through model.pcid and model.etid.
                                    mxmodel = new DataModels.AssessmentDetail();
                                    mxmodel.sjid = JImportData.GetTableid(currentOperator.dwid);
                                    mxmodel.yhid = currentOperator.yhid;
                                    mxmodel.pcid = model.pcid;
                                    mxmodel.etid = model.etid;

                                    mxmodel.xmid = item["xmid"].ToString();
                                    if (!string.IsNullOrEmpty(item["num"].ToString()))
                                    {
                                        mxmodel.xh = Convert.ToInt16(item["num"]);
                                    }
                                    if (!string.IsNullOrEmpty(item["fz"].ToString()))
                                    {
                                        mxmodel.fz = Convert.ToByte(item["fz"]);
                                    }

                                    if (!string.IsNullOrEmpty(item["lb"].ToString()))
                                    {
                                        mxmodel.lb = Convert.ToByte(item["lb"]);
                                    }

                                    //各选项数据
                                    {
                                        // This is the same mapping as for updates; with any other
                                        // answer a new row keeps the model's default df.
                                        if (item["da"].ToString() == "是")
                                        {
                                            mxmodel.df = true;
                                            mxmodel.lbdm = "是";
                                        }
                                        else if (item["da"].ToString() == "否")
                                        {
                                            mxmodel.df = false;
                                            mxmodel.lbdm = "否";
                                        }
                                        else
                                        {
                                            mxmodel.lbdm = "";
                                        }
                                    }

                                    mxmodel.mc = item["mc"].ToString();

                                    mxmodel.zt = 0;

                                    ListRe.Add(BusinessLogic.bSjetzqfzxwpdsmmx.AddSql(mxmodel));
                                }


                            }

                        }

                        // The main record's statement is added after all the detail statements.
                        if (isAddBL)
                        {
                            ListRe.Add(BusinessLogic.bSjetzqfzxwpdsm.AddSql(model));
                        }
                        else
                        {
                            ListRe.Add(BusinessLogic.bSjetzqfzxwpdsm.UpdateSql(model));
                        }


                    }

                    // Statements run only while strMsg is empty; otherwise the response reports
                    // 400 and nothing is executed.
                    if (string.IsNullOrEmpty(strMsg))
                    {
                        DbHelper.ExecuteSqlTran(ListRe);
                        strCode = StatusCode._200;
                        strMsg = "数据保存成功";

                        // The task runs apart from the response path; its errors are logged
                        // through bRzexcption.WriteExcption and do not change the returned code.
                        Task task = new Task(() =>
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
                        task.Start();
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
                // A failure here, including one in ExecuteSqlTran, comes before strCode is set to
                // 200, so the earlier code is returned with the exception text.
                strMsg = JString.ReplaceAll(ex.Message.ToString());
            }

            string ss = JString.CallBackCode(strCode, strMsg, "data", _json.ToString().TrimEnd(','));
            return ss;

        }

        /// <summary>
        /// Copies form fields from requst onto pcxm and returns the same object; the caller relies
        /// on the changes made in place. rq is set first because nl, sznl and yl are computed from
        /// the birth date up to pcxm.rq. xse must not be null, since its csrq is read for yl on
        /// every call.
        /// </summary>
        public DataModels.AssessmentRecord shllWriteModel(
            DataModels.AssessmentRecord pcxm, DataModels.ChildRecord xse)
        {
            //病例数据
            {
                if (!string.IsNullOrEmpty(requst["rq"]))
                    pcxm.rq = JString.GMTToLocal(requst["rq"]);

                // Without a posted nl, the age in years comes from getYears between the birth date
                // and the record date and must fit a byte.
                if (!string.IsNullOrEmpty(requst["nl"]))
                    pcxm.nl = Convert.ToByte(requst["nl"]);
                else pcxm.nl = Convert.ToByte(ChildBasicBusiness.getYears(xse.csrq, pcxm.rq));


                if (!string.IsNullOrEmpty(requst["sznl"]))
                    pcxm.sznl = requst["sznl"];
                else pcxm.sznl = ChildBasicBusiness.SZNL(xse.csrq, pcxm.rq);

                if (!string.IsNullOrEmpty(requst["jztl_sznl"]))
                    pcxm.jztl_sznl = requst["jztl_sznl"];

                if (!string.IsNullOrEmpty(requst["jztl_yl"]))
                    pcxm.jztl_yl = Convert.ToInt16(requst["jztl_yl"]);

                // yl is always recomputed in months from birth to rq, unlike jztl_yl, which is set
                // only when posted.
                pcxm.yl = Convert.ToInt16(ChildBasicBusiness.getMonths(xse.csrq, pcxm.rq));

                // csr and the text fields further down are assigned unconditionally, so an update
                // that omits them overwrites the stored values with what requst returns.
                pcxm.csr = requst["csr"];

                if (!string.IsNullOrEmpty(requst["zc_fz"]))
                    pcxm.zc_fz = Convert.ToByte(requst["zc_fz"]);

                if (!string.IsNullOrEmpty(requst["sg"]))
                    pcxm.sg = Convert.ToDecimal(requst["sg"]);


                // A pcys value that passes IsNumberic is looked up through UnitPersonnelBll and
                // replaced by that person's xm; otherwise the posted text is stored as it is.
                if (!string.IsNullOrEmpty(requst["pcys"]) && IsNumberic(requst["pcys"]))
                {
                    pcxm.pcys = UnitPersonnelBll.GetModel(currentOperator.yhid, requst["pcys"]).xm;

                }
                else
                {
                    pcxm.pcys = requst["pcys"];
                }

                // A pcdwid that passes IsNumberic is kept as the id, and the unit name from
                // bDmxtgldwdm goes into pcdw; otherwise the posted text goes into pcdw and pcdwid
                // is left unchanged.
                if (!string.IsNullOrEmpty(requst["pcdwid"]) && IsNumberic(requst["pcdwid"]))
                {
                    pcxm.pcdwid = requst["pcdwid"];

                    pcxm.pcdw = bDmxtgldwdm.GetModel(currentOperator.yhid, requst["pcdwid"]).mc;
                }
                else
                    pcxm.pcdw = requst["pcdwid"];


                // Any non-empty dtwb sets the flag true, and nothing here sets it back to false,
                // so an update keeps an earlier true; pgwb below behaves the same way.
                if (!string.IsNullOrEmpty(requst["dtwb"]))
                    pcxm.dtwb = true;

                if (!string.IsNullOrEmpty(requst["df1"]))
                    pcxm.df1 = Convert.ToByte(requst["df1"]);
                if (!string.IsNullOrEmpty(requst["df2"]))
                    pcxm.df2 = Convert.ToByte(requst["df2"]);
                if (!string.IsNullOrEmpty(requst["df3"]))
                    pcxm.df3 = Convert.ToByte(requst["df3"]);
                if (!string.IsNullOrEmpty(requst["df4"]))
                    pcxm.df4 = Convert.ToByte(requst["df4"]);
                if (!string.IsNullOrEmpty(requst["df5"]))
                    pcxm.df5 = Convert.ToByte(requst["df5"]);
                if (!string.IsNullOrEmpty(requst["df6"]))
                    pcxm.df6 = Convert.ToByte(requst["df6"]);

                if (!string.IsNullOrEmpty(requst["pgwb"]))
                    pcxm.pgwb = true;

                if (!string.IsNullOrEmpty(requst["zf"]))
                    pcxm.zf = Convert.ToByte(requst["zf"]);


                // cf falls back to 0 when not posted, while the other numeric fields keep their
                // previous value.
                if (!string.IsNullOrEmpty(requst["cf"]))
                    pcxm.cf = Convert.ToByte(requst["cf"]);
                else
                    pcxm.cf = 0;



                pcxm.pgjg = requst["pgjg"];
                pcxm.pgsm = requst["pgsm"];
                pcxm.ysyj = requst["ysyj"];
                pcxm.bjzd = requst["bjzd"];
                pcxm.bz = requst["bz"];


                if (!string.IsNullOrEmpty(requst["yyrq"]))
                    pcxm.yyrq = JString.GMTToLocal(requst["yyrq"]);
                // yyys follows the same lookup rule as pcys.
                if (!string.IsNullOrEmpty(requst["yyys"]) && IsNumberic(requst["yyys"]))
                {
                    pcxm.yyys = UnitPersonnelBll.GetModel(currentOperator.yhid, requst["yyys"]).xm;

                }
                else
                {
                    pcxm.yyys = requst["yyys"];
                }
            }

            return pcxm;
        }

        /// <summary>
        /// 删除
        /// </summary>
        /// <returns></returns>
        public string shllDelete()
        {
            try
            {
                // Deletion needs the delete right and is soft: the record stays, with zt set to 1
                // and the deleting operator's name and the time recorded.
                if (bLoginCzy.AppCheckOperator(currentOperator, "sj_etzqfz_xwpd_sm", "delete", ref strCode, ref strMsg))
                {
                    strMsg = string.Empty;
                    string pcid = requst["pcid"];

                    if (!string.IsNullOrEmpty(pcid))
                    {



                        DataModels.AssessmentRecord pcxy = BusinessLogic.bSjetzqfzxwpdsm.GetModel(currentOperator.yhid, pcid);

                        if (pcxy != null)
                        {
                            // Only records whose dwid equals the operator's unit can be deleted;
                            // others get a refusal message.
                            if (pcxy.dwid == currentOperator.dwid)
                            {
                                ArrayList ListRe = new ArrayList();
                                pcxy.zt = 1;
                                pcxy.scczyxm = currentOperator.xm;
                                pcxy.scrq = System.DateTime.Now;

                                ListRe.Add(BusinessLogic.bSjetzqfzxwpdsm.UpdateSql(pcxy));
                                // ExecuteSqlTranVal receives the statements first, and its result
                                // decides whether ExecuteSqlTran runs them and success is set;
                                // when it returns false, strMsg holds whatever that call wrote.
                                if (DbHelper.ExecuteSqlTranVal(ListRe, ref strMsg))
                                {
                                    DbHelper.ExecuteSqlTran(ListRe);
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

            // The data part here is always an empty array, so only the code and message carry the
            // outcome.
            return JString.CallBackCode(strCode, strMsg, "data", "[]");
        }

        /// <summary>
        /// 数据列表
        /// </summary>
        /// <returns></returns>
        public string shllGrid()
        {
            try
            {
                // Listing needs the browse right on the same table that save and delete use.
                if (bLoginCzy.AppCheckOperator(currentOperator, "sj_etzqfz_xwpd_sm", "browse", ref strCode, ref strMsg))
                {
                    strMsg = string.Empty;
                    string tablename = string.Empty;
                    string rowcolumn = string.Empty;
                    StringBuilder strwhere = new StringBuilder();

                    //当前页数
                    if (!string.IsNullOrEmpty(requst["page"]))
                    {
                        _pageCurrent = Convert.ToInt32(requst["page"]);
                    }

                    //加载数据
                    if (_pageCurrent > 0)
                    {
                        rowStart = (_pageCurrent - 1) * _pageSize + 1;
                        rowEnd = (_pageCurrent) * _pageSize;
                    }

                    DataSet ds = new DataSet();

                    //1.1时间
                    if (!string.IsNullOrEmpty(requst["rq"]))
                    {
                        // The same range rules as in xxzaGrid apply here to sm.rq.
                        string rq1 = requst["rq"].Split(',').Length > 0 ? requst["rq"].Split(',')[0] : "";
                        string rq2 = requst["rq"].Split(',').Length > 1 ? requst["rq"].Split(',')[1] : "";

                        if (!string.IsNullOrEmpty(rq1))
                        {
                            strwhere.Append(" and sm.rq>=''" + JString.GMTToLocal(rq1).ToString("yyyy-MM-dd") + "''");
                        }
                        if (!string.IsNullOrEmpty(rq2))
                        {
                            strwhere.Append(" and sm.rq<''" + JString.GMTToLocal(rq2).AddDays(1).ToString("yyyy-MM-dd") + "''");
                        }

                    }
                    //1.2姓名
                    if (!string.IsNullOrEmpty(requst["xm"]))
                    {
                        strwhere.Append(" and xse.xm=''" + requst["xm"].Replace("'", "''''") + "''");
                    }

                    //1.3性别
                    if (!string.IsNullOrEmpty(requst["xb"]))
                    {
                        strwhere.Append(" and xse.xb=''" + requst["xb"].Replace("'", "''''") + "''");
                    }
                    //1.4母亲姓名
                    if (!string.IsNullOrEmpty(requst["mq_xm"]))
                    {
                        strwhere.Append(" and xse.mq_xm=''" + requst["mq_xm"].Replace("'", "''''") + "''");
                    }
                    //1.5出生日期
                    if (!string.IsNullOrEmpty(requst["csrq"]))
                    {
                        string csrq1 = requst["csrq"].Split(',').Length > 0 ? requst["csrq"].Split(',')[0] : "";
                        string csrq2 = requst["csrq"].Split(',').Length > 1 ? requst["csrq"].Split(',')[1] : "";
                        if (!string.IsNullOrEmpty(csrq1))
                        {
                            strwhere.Append(" and xse.csrq>=''" + JString.GMTToLocal(csrq1).ToString("yyyy-MM-dd") + "''");
                        }
                        if (!string.IsNullOrEmpty(csrq2))
                        {
                            strwhere.Append(" and xse.csrq<''" + JString.GMTToLocal(csrq2).AddDays(1).ToString("yyyy-MM-dd") + "''");
                        }

                    }
                    //1.6是否异常
                    if (!string.IsNullOrEmpty(requst["pgwb"]))
                    {
                        // Only "是" and "否" add a filter, on pgwb=1 and pgwb=0; any other non-empty
                        // value lists both.
                        if (requst["pgwb"] == "是")
                            strwhere.Append(" and pgwb=1 ");
                        else if (requst["pgwb"] == "否")
                            strwhere.Append(" and pgwb=0 ");
                    }

                    //1.7评估结果
                    if (!string.IsNullOrEmpty(requst["pgjg"]))
                    {
                        // pgjg must match exactly, with quotes escaped as in the other filters.
                        strwhere.Append(" and pgjg=''" + requst["pgjg"].Replace("'", "''''") + "'' ");
                    }

                    //1.8查询id
                    if (!string.IsNullOrEmpty(requst["etid"]))
                    {
                        // etid filters on xse.etid; the join keeps it equal to the record's own
                        // etid.
                        strwhere.Append(" and xse.etid=''" + requst["etid"].Replace("'", "''''") + "'' ");
                    }


                    // Every record of this table is joined with its child and the child's zt=0
                    // basic-info row; unlike xxzaGrid there is no latest-only mode.
                    tablename = DbHelper._ET + ".dbo.sj_etzqfz_xwpd_sm sm inner join " + DbHelper._ET + ".dbo.sj_et_xse xse on sm.etid=xse.etid " +
                       " inner join " + DbHelper._ET + ".dbo.sj_etbj_jbzl jbzl on jbzl.etid=xse.etid and jbzl.zt=0 ";

                    rowcolumn = "xse.xm,xse.xb,xse.mq_xm,xse.fq_xm,jbzl.zc,sm.* ";


                    // Rows are paged by rowStart and rowEnd, newest rq first, with sm.pcid as the
                    // key column.
                    ds = JImportData.JGetDataSet("sm.pcid", tablename, rowcolumn, rowStart, rowEnd, "rq", "desc", strwhere.ToString());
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

            return JString.CallBackCode(strCode, strMsg, "data", _json.ToString().TrimEnd(','));
        }

    }
}
