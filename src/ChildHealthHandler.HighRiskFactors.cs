/*
 * Serves the high-risk child case screens: it reads a child's case with header data, deletes and
 * closes cases, adds, edits, reads, deletes and closes the risk factors under a case, and lists
 * factors and follow-up records. Each public method reads its inputs from requst and the operator
 * from currentOperator. It leaves the outcome in the shared strCode and strMsg fields and, in most
 * methods, the payload in _json, then returns JString.CallBackCode built from them. Writes are
 * gathered as SQL strings in an ArrayList and run together through DbHelper.ExecuteSqlTran, so a
 * case and its factors change in one batch. When no case id is sent, the case is found from etid,
 * and the select queries built here filter on zt=0.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Data;
using System.Threading.Tasks;
using System.Web;
using DataModels;
using BusinessLogic;
using JDBGeneral;
using JGeneral;
using Newtonsoft.Json.Linq;


namespace AppEtbj
{
    public partial class ChildHealthHandler
    {
        #region 读取高危专案信息
        /// <summary>
        /// 读取高危专案信息
        /// </summary>
        /// <returns></returns>
        public string readGygwexx()
        {
            // Any exception from the queries, model lookups or JSON building lands in the catch
            // below. The catch turns the exception's message into strMsg, and the response is then
            // built from whatever strCode holds at that point.
            try
            {
                // The operator needs browse rights on the case table. If refused, the method
                // returns at once with the code and message that AppCheckOperator wrote through
                // its ref arguments.
                if (!bLoginCzy.AppCheckOperator(currentOperator, "sj_etbj_gweza", "browse", ref strCode, ref strMsg))
                {
                    return JString.CallBackCode(strCode, strMsg, "data", _json.ToString().TrimEnd(','));
                }

                #region 参数接收
                // etid is read into id for the child model lookup, while the SQL filters below
                // read requst["etid"] again directly.
                string id = requst["etid"];
                string gwezaid = requst["gwezaid"];
                string bh = requst["lx"];
                #endregion

                #region 数据处理

                // This checks that a non-deleted (zt=0) child row exists for etid. If none exists,
                // jsontest stays empty and the method still reports success, with an empty object
                // as data.
                object eto = DbHelper.GetSingle("select top 1 etid from " + DbHelper._ET + ".dbo.sj_et_xse where etid='" + EscapeSqlLiteral(requst["etid"]) + "' and zt=0 ");
                JObject jsontest = new JObject();

                // The child model is fetched before the existence result is tested. Fields are
                // copied only when both the row above and this model are found.
                ChildRecord model = ChildInfoBusiness.GetModel(currentOperator.yhid, id);
                if (eto != null)
                {
                    if (model != null)
                    {
                        // The child's own fields go in first. JObject.Merge further down replaces
                        // any same-named property with the case's value, so these values act as
                        // defaults whenever a case is merged in.
                        jsontest.Add("etid", model.etid);
                        jsontest.Add("xm", model.xm);
                        jsontest.Add("xb", model.xb);
                        jsontest.Add("csrq", model.csrq);
                        jsontest.Add("hjfl", model.hjfl);
                        jsontest.Add("hkdz_arrdqid", model.hkdz_arrdqid);
                        jsontest.Add("jtzz_arrdqid", model.jtzz_arrdqid);
                        jsontest.Add("gsdwid", model.gsdwid);
                        jsontest.Add("fq_xm", model.fq_xm);
                        jsontest.Add("mq_xm", model.mq_xm);
                        jsontest.Add("yqgw", model.yq_gw);
                        jsontest.Add("yq_hb", model.yq_hb);
                        jsontest.Add("jsyy", model.jsyy);
                        // yc and cc hold the byte sentinel
                        // eroStandComm.DefaultValue.DefaultValueForByte when unset. In that case 0
                        // is added instead, so the child record does not pass the sentinel to the
                        // client.
                        if (model.yc != eroStandComm.DefaultValue.DefaultValueForByte) jsontest.Add("yc", model.yc);
                        else jsontest.Add("yc", 0);
                        if (model.cc != eroStandComm.DefaultValue.DefaultValueForByte)jsontest.Add("cc", model.cc);
                        else jsontest.Add("cc", 0);
                        jsontest.Add("fmfs", model.fmfs);
                        jsontest.Add("lxdh", model.lxdh);
                        jsontest.Add("csqk", model.csqk);
                        // The feeding method and the measure list are fixed text. dqgljb, glys,
                        // dqgljgid, jddwid and jdys come from the logged-in operator, so these are
                        // the values the client receives when no case is merged over them.
                        jsontest.Add("wyfs", "母乳喂养");
                        jsontest.Add("dqgljb", currentOperator.czyjbmc);
                        jsontest.Add("glys", currentOperator.xm);
                        jsontest.Add("dqgljgid", currentOperator.dwid);
                        jsontest.Add("xsesc_sm", model.xsesc_sm);
                        jsontest.Add("clcs", "宣教,药物,增加体检访视,转诊,其他");
                        jsontest.Add("jddwid", currentOperator.dwid);
                        jsontest.Add("jdys", currentOperator.ryid);
                        // Case selection works in this order: an explicit gwezaid is used first.
                        // Otherwise the first open case (ja=0) that GetModelFilter returns is
                        // used, and only when the child has none, the first closed case (ja=1).
                        if (!string.IsNullOrEmpty(gwezaid))
                        {
                            HighRiskCase gweza = bSjetbjgweza.GetModel(currentOperator.yhid, gwezaid);
                            if (gweza != null)
                            {
                                // Serializing the case and merging it puts every case property
                                // into the response. It overwrites the same-named child and
                                // operator values, including dqgljb, which then holds the case's
                                // numeric level.
                                jsontest.Merge(JObject.Parse(JsonHelper.SerializeObject(gweza)));
                                // JObject.Add throws when the property name already exists, so the
                                // numeric level merged from the case must be removed before its
                                // text label is added.
                                jsontest.Remove("dqgljb");
                                // Level codes 1 to 8 and 99 map to display labels. Any other code,
                                // 0 for example, leaves dqgljb out of the response entirely,
                                // because the operator's default label was removed on the line
                                // above.
                                switch (gweza.dqgljb)
                                {
                                    case 1:
                                        jsontest.Add("dqgljb", "全国");
                                        break;
                                    case 2:
                                        jsontest.Add("dqgljb", "省级");
                                        break;
                                    case 3:
                                        jsontest.Add("dqgljb", "地市州级");
                                        break;
                                    case 4:
                                        jsontest.Add("dqgljb", "区县级");
                                        break;
                                    case 5:
                                        jsontest.Add("dqgljb", "乡镇级");
                                        break;
                                    case 6:
                                        jsontest.Add("dqgljb", "村级");
                                        break;
                                    case 7:
                                        jsontest.Add("dqgljb", "组");
                                        break;
                                    case 8:
                                        jsontest.Add("dqgljb", "号");
                                        break;
                                    case 99:
                                        jsontest.Add("dqgljb", "本单位");
                                        break;
                                }
                            }
                        }
                        else
                        {
                            object gweza_id = DbHelper.GetSingle("select top 1 gwezaid from " + DbHelper._ET + ".dbo.sj_etbj_gweza where etid='" + EscapeSqlLiteral(requst["etid"]) + "' and zt=0  order by jdrq desc");
                            // ja=0 limits the candidates to open cases. The first match is then
                            // reloaded in full through GetModel by its gwezaid before merging.
                            List<HighRiskCase> listgweza = bSjetbjgweza.GetModelFilter(currentOperator.yhid, " and zt=0 and etid='" + EscapeSqlLiteral(requst["etid"]) + "' and ja=0 ");
                            if (listgweza.Count > 0)
                            {
                                HighRiskCase gweza = bSjetbjgweza.GetModel(currentOperator.yhid, listgweza[0].gwezaid.ToString());
                                if (gweza != null)
                                {
                                    jsontest.Merge(JObject.Parse(JsonHelper.SerializeObject(gweza)));
                                    jsontest.Remove("dqgljb");
                                    switch (gweza.dqgljb)
                                    {
                                        case 1:
                                            jsontest.Add("dqgljb", "全国");
                                            break;
                                        case 2:
                                            jsontest.Add("dqgljb", "省级");
                                            break;
                                        case 3:
                                            jsontest.Add("dqgljb", "地市州级");
                                            break;
                                        case 4:
                                            jsontest.Add("dqgljb", "区县级");
                                            break;
                                        case 5:
                                            jsontest.Add("dqgljb", "乡镇级");
                                            break;
                                        case 6:
                                            jsontest.Add("dqgljb", "村级");
                                            break;
                                        case 7:
                                            jsontest.Add("dqgljb", "组");
                                            break;
                                        case 8:
                                            jsontest.Add("dqgljb", "号");
                                            break;
                                        case 99:
                                            jsontest.Add("dqgljb", "本单位");
                                            break;
                                    }
                                }
                            }
                            else
                            {
                                // This branch is reached only when the child has no open case. It
                                // falls back to closed cases, so a child whose every case is
                                // closed still gets case data merged in.
                                List<HighRiskCase> listgwezaa = bSjetbjgweza.GetModelFilter(currentOperator.yhid, " and zt=0 and etid='" + EscapeSqlLiteral(requst["etid"]) + "' and ja=1 ");
                                if (listgwezaa.Count > 0)
                                {
                                    HighRiskCase gweza = bSjetbjgweza.GetModel(currentOperator.yhid, listgwezaa[0].gwezaid.ToString());
                                    if (gweza != null)
                                    {
                                        jsontest.Merge(JObject.Parse(JsonHelper.SerializeObject(gweza)));
                                        jsontest.Remove("dqgljb");
                                        switch (gweza.dqgljb)
                                        {
                                            case 1:
                                                jsontest.Add("dqgljb", "全国");
                                                break;
                                            case 2:
                                                jsontest.Add("dqgljb", "省级");
                                                break;
                                            case 3:
                                                jsontest.Add("dqgljb", "地市州级");
                                                break;
                                            case 4:
                                                jsontest.Add("dqgljb", "区县级");
                                                break;
                                            case 5:
                                                jsontest.Add("dqgljb", "乡镇级");
                                                break;
                                            case 6:
                                                jsontest.Add("dqgljb", "村级");
                                                break;
                                            case 7:
                                                jsontest.Add("dqgljb", "组");
                                                break;
                                            case 8:
                                                jsontest.Add("dqgljb", "号");
                                                break;
                                            case 99:
                                                jsontest.Add("dqgljb", "本单位");
                                                break;
                                        }
                                    }
                                }
                            }

                        }
                      

                    }
                }
                #endregion

                // Success is set only if the permission check and the steps above left strMsg
                // empty.
                if (string.IsNullOrEmpty(strMsg))
                {
                    #region 数据读取
                    //返回参数赋值
                    strCode = StatusCode._200;
                    strMsg = "数据读取成功";

                    // jsontest is serialized whole. When no child row or model was found, it
                    // serializes as an empty object.
                    _json.Append(JsonHelper.SerializeObject(jsontest));
                    #endregion
                }
            }
            catch (Exception err)
            {
                // The exception text passes through JString.ReplaceAll before it becomes the
                // message. strCode is not changed here.
                strMsg = JString.ReplaceAll(err.Message.ToString());
            }
            string returnValue = JString.CallBackCode(strCode, strMsg, "data", _json.ToString().TrimEnd(','));
            return returnValue;
        }
        #endregion

        #region 删除高危专案
        /// <summary>
        /// Soft-deletes a case and removes its factor rows in one batch. After delete rights are
        /// confirmed, a closed case (ja) is refused, and so is a case whose dwid differs from the
        /// operator's unit.
        /// </summary>
        public string DeleteGyGwedaZa()
        {
            try
            {
                if (bLoginCzy.AppCheckOperator(currentOperator, "sj_etbj_gweza", "delete", ref strCode, ref strMsg))
                {
                    // This clears any message AppCheckOperator left on success, so the response
                    // carries only this method's own outcome message.
                    strMsg = string.Empty;
                    #region 接收参数
                    string id = requst["gwezaid"];
                    #endregion

                    #region 数据处理
                    // An empty or missing gwezaid is rejected before any lookup.
                    if (!string.IsNullOrEmpty(id))
                    {
                        HighRiskCase model = bSjetbjgweza.GetModel(currentOperator.yhid, id);
                        if (model != null)
                        {
                            if (model.ja)
                            {
                                strMsg = "已结案的专案不能删除！";
                            }
                            else if(model.dwid!=currentOperator.dwid)
                            {
                                strMsg = "非本单位数据不能删除！";
                            }
                            else
                            {
                                // Both statements share one list. The case row is rewritten with
                                // zt=1 through UpdateSql, and its factor rows in
                                // sj_etbj_gweza_gwys are physically deleted, so the factors
                                // disappear while the case row stays, marked deleted.
                                ArrayList ListSql = new ArrayList();
                                model.zt = 1;
                                ListSql.Add(bSjetbjgweza.UpdateSql(model));
                                ListSql.Add(" delete from " + DbHelper._ET + ".dbo.sj_etbj_gweza_gwys where gwezaid='" + model.gwezaid + "' ");
                                // ExecuteSqlTranVal receives the batch first and reports through
                                // strMsg by reference. Only when it returns true is the batch
                                // passed to ExecuteSqlTran and success set. Otherwise strMsg keeps
                                // its message and strCode is left as it was.
                                if (DbHelper.ExecuteSqlTranVal(ListSql, ref strMsg))
                                {
                                    DbHelper.ExecuteSqlTran(ListSql);
                                    //返回参数赋值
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

                    #endregion
                }
            }
            catch (Exception err)
            {
                strMsg = JString.ReplaceAll(err.Message);
            }
            // Delete responses carry an empty array as data, whatever the outcome.
            string returnValue = JString.CallBackCode(strCode, strMsg, "data", "[]");
            return returnValue;
        }
        #endregion

        #region 高危专案结案
        /// <summary>
        /// Closes a case together with all of its open factors. The case is loaded before the
        /// permission check, so a missing or already closed case is reported without checking edit
        /// rights.
        /// </summary>
        public string CloseHighRiskCase()
        {
            ArrayList ListSql = new ArrayList();
            ArrayList ListRz = new ArrayList();
           

            HighRiskCase model = bSjetbjgweza.GetModel(currentOperator.yhid, requst["gwezaid"]);
           

            if (model!=null)
            {
                if(model.ja==true)
                {
                    strMsg = "高危儿已结案";
                }
                else 
                {
                    
                    #region 数据处理
                    if (bLoginCzy.AppCheckOperator(currentOperator, "sj_etbj_gweza", "edit", ref strCode, ref strMsg))
                    {
                        
                        // Closing is allowed only for the case's managing unit (dqgljgid), whereas
                        // DeleteGyGwedaZa compares dwid. An operator of any other unit gets a
                        // message, and nothing is written.
                        if(model.dqgljgid!=currentOperator.dwid)
                        {
                            strMsg = "非管理单位数据不能结案";
                        }
                        else
                        {
                            // The closing time, reason, unit name and closer come from the clock,
                            // the request's jayy and the operator. last_modified is stamped with
                            // the same kind of value.
                            model.ja = true;
                            model.jarq = DateTime.Now;
                            model.jayy = requst["jayy"];
                            model.jadwmc = currentOperator.dwmc;
                            model.jays = currentOperator.xm;
                            model.last_modified = DateTime.Now;
                            ListSql.Add(bSjetbjgweza.UpdateSql(model));

                            //专案下未结案的因素全部结案
                            List<HighRiskCaseFactor> gwys = bSjetbjgwezagwys.GetModelFilter(currentOperator.yhid, " and zt=0 and ja=0 and gwezaid='"+model.gwezaid+"'");

                            //循环结案
                            foreach(var gweza in gwys)
                            {
                                // Each factor gets the same reason plus the operator's unit id,
                                // unit name and name. Each jarq reads DateTime.Now separately, so
                                // factor times can differ slightly from the case's.
                                gweza.ja = true;
                                gweza.jadwid = currentOperator.dwid;
                                gweza.jadwmc = currentOperator.dwmc;
                                gweza.jarq = DateTime.Now;
                                gweza.jays = currentOperator.xm;
                                gweza.jayy = requst["jayy"];
                                ListSql.Add(bSjetbjgwezagwys.UpdateSql(gweza));

                            }


                        }
                        // An empty strMsg here means the unit check passed. The case and factor
                        // updates then run together, and success is reported.
                        if (string.IsNullOrEmpty(strMsg))
                        {

                            #region 保存数据
                            DbHelper.ExecuteSqlTran(ListSql);
                            //返回参数赋值
                            strCode = StatusCode._200;
                            strMsg = "数据结案成功";
                            #endregion

                            #region 异步写入

                            // The background task runs ListRz only when that list holds
                            // statements. A failure is logged through bRzexcption rather than
                            // returned, because the response has already been decided by then.
                            Task task = new Task(() =>
                            {
                                try
                                {
                                    if (ListRz.Count > 0)
                                    {
                                        DbHelper.ExecuteSqlTran(ListRz);
                                    }
                                }
                                catch (Exception err)
                                {
                                    bRzexcption.WriteExcption("delete", err, currentOperator);
                                }
                            });
                            task.Start();
                            #endregion

                        }
                     }
                    #endregion
                }
               

            }
            else
            {
                // A missing case is reported before any permission check runs.
                strMsg = "未找到对应的高危儿专案";
            }
            string returnValue = JString.CallBackCode(strCode, strMsg, "data", _json.ToString().TrimEnd(','));
            return returnValue;
        }
        #endregion

        #region 新增、编辑高危因素
        /// <summary>
        /// Adds a risk factor (when sjid is empty) or edits an existing one (when sjid is given)
        /// under an open case. It then updates the case's category gwlb in the same batch. A closed
        /// case or a closed factor is refused.
        /// </summary>
        public string SaveGwys()
        {
            try
            {
                if (bLoginCzy.AppCheckOperator(currentOperator, "sj_etbj_gweza_gwys", "edit", ref strCode, ref strMsg))
                {
                    strMsg = string.Empty;
                    #region 数据处理

                    ArrayList ListSql = new ArrayList();

                    string gwezaid = requst["gwezaid"];
                    string sjid = requst["sjid"];

                    if (!string.IsNullOrEmpty(gwezaid))
                    {
                        HighRiskCase gweza = bSjetbjgweza.GetModel(currentOperator.yhid, gwezaid);//高危记录
                        
                        if (gweza != null)
                        {
                            if (!gweza.ja)
                            {

                                HighRiskCaseFactor model = new HighRiskCaseFactor();
                                //新增状态
                                if (string.IsNullOrEmpty(sjid))
                                {
                                    // A new factor gets a generated table id for the operator's
                                    // unit, is tied to the given case and the operator's unit, and
                                    // starts open and active.
                                    model.sjid = JImportData.GetTableid(currentOperator.dwid); ;
                                    model.yhid = currentOperator.yhid;
                                    model.gwezaid = gweza.gwezaid;
                                    // The sequence number is the highest xh among the case's
                                    // active factors, plus one. Factors numbered 1, 2 and 5 give
                                    // 6. If the highest-numbered factor was deleted, its number is
                                    // reused: with 1, 2 and 3 where 3 is deleted, the new one gets
                                    // 3. Convert.ToByte throws for values above 255, and the outer
                                    // catch reports that.
                                    object xh = DbHelper.GetSingle("select MAX(xh) from " + DbHelper._ET + ".dbo.sj_etbj_gweza_gwys where gwezaid='" + EscapeSqlLiteral(gwezaid) + "' and zt=0");
                                    if (xh != null)
                                    {
                                        model.xh = Convert.ToByte(xh);
                                        model.xh += 1;
                                    }
                                    else
                                    {
                                        model.xh = 1;
                                    }

                                    model.ja = false;
                                    model.zhg = "存在";

                                    model.zt = 0;
                                    model.dwid = currentOperator.dwid;
                                    model.last_modified = DateTime.Now;
                                }
                                else
                                {
                                    // Editing reloads the stored factor. If it is not found, model
                                    // becomes null, strMsg is set, and the block below is skipped,
                                    // so nothing is saved.
                                    model = bSjetbjgwezagwys.GetModel(currentOperator.yhid, sjid);
                                    if (model != null)
                                    {
                                        model.last_modified = DateTime.Now;
                                    }
                                    else
                                    {
                                        strMsg = "数据保存失败，当前高危因素数据错误！";
                                    }

                                }

                                if (model != null)
                                {
                                    // An existing factor that is already closed cannot be edited.
                                    // A new factor always passes this test, because ja was just
                                    // set to false.
                                    if (!model.ja)
                                    {
                                        model.yslb = requst["yslb"];
                               
                                        //当没有传后缀时，按原逻辑数据保存
                                        if (requst["gwys"].Contains("高危新生儿-"))
                                        {
                                            // A gwys value that contains the newborn prefix is
                                            // split. The category becomes the fixed
                                            // newborn-history label, the remaining text becomes
                                            // gwys_mx, and the request's own gwys_mx is ignored.
                                            // Replace removes every occurrence of the prefix, not
                                            // only a leading one.
                                            model.gwys = "新生儿高危病史(II类)";
                                            model.gwys_mx = requst["gwys"].Replace("高危新生儿-", "");
                                        }
                                        else
                                        {
                                            model.gwys = requst["gwys"];
                                            model.gwys_mx = requst["gwys_mx"];
                                        }
                                        // yslb selects the dictionary code for the factor's
                                        // category. A value other than the three class labels
                                        // leaves zdlbdm as it was, which is unset for a new
                                        // factor.
                                        if (model.yslb == "Ⅰ类")
                                        {
                                            model.zdlbdm = "etbj_gweza_gwys_i";
                                        }
                                        if (model.yslb == "Ⅱ类")
                                        {
                                            model.zdlbdm = "etbj_gweza_gwys_ii";
                                        }
                                        if (model.yslb == "Ⅲ类")
                                        {
                                            model.zdlbdm = "etbj_gweza_gwys_iii";
                                        }
                                        // fxsj is converted with JString.GMTToLocal only when it
                                        // is sent. Otherwise an edited factor keeps its stored
                                        // value.
                                        if (!string.IsNullOrEmpty(requst["fxsj"])) model.fxsj = JString.GMTToLocal(requst["fxsj"]);

                                        //反向查询单位名称
                                        if (!string.IsNullOrEmpty(requst["fxdwid"]) && IsNumberic(requst["fxdwid"]))
                                        {
                                            // A unit id that passes IsNumberic is stored together
                                            // with its name from the unit lookup. If that lookup
                                            // yields null, reading .mc throws and the outer catch
                                            // reports it. A missing or non-numeric id leaves both
                                            // fields unchanged.
                                            model.fxdwid = requst["fxdwid"];
                                            model.fxdwmc = bDmxtgldwdm.GetModel(currentOperator.yhid, requst["fxdwid"]).mc;
                                        }
                                        //反向查询人员名称
                                        if (!string.IsNullOrEmpty(requst["fxys"]) && IsNumberic(requst["fxys"]))
                                        {
                                            // An fxys that passes IsNumberic is treated as a
                                            // person id and replaced by that person's name. Any
                                            // other value, empty included, is stored as sent.
                                            model.fxys = UnitPersonnelBll.GetModel(currentOperator.yhid, requst["fxys"]).xm;
                                        }
                                        else
                                        {
                                            model.fxys = requst["fxys"];
                                        }

                                        model.ly = "自主添加";
                                        // Any non-empty ja value closes the factor, whatever its
                                        // text, so a value of 0 or false also closes it. Only
                                        // omitting ja keeps the factor open, and that also reopens
                                        // nothing, since closed factors were refused above.
                                        if (!string.IsNullOrEmpty(requst["ja"]))
                                        {
                                            model.ja = true;
                                        }
                                        else
                                        {
                                            model.ja = false;
                                        }
                                        // Closure fields are filled only when the factor is being
                                        // closed. jarq keeps its previous value if it is not sent.
                                        // jadwid and jays follow the same id-to-name rules as
                                        // fxdwid and fxys.
                                        if (model.ja)
                                        {
                                            if (!string.IsNullOrEmpty(requst["jarq"])) {
                                                model.jarq = JString.GMTToLocal(requst["jarq"]);
                                            }
                                            model.jayy = requst["jayy"];
                                            if (!string.IsNullOrEmpty(requst["jadwid"]) && IsNumberic(requst["jadwid"]))
                                            {
                                                model.jadwid = requst["jadwid"];
                                                model.jadwmc = bDmxtgldwdm.GetModel(currentOperator.yhid, requst["jadwid"]).mc;
                                            }
                                            if (!string.IsNullOrEmpty(requst["jays"]) && IsNumberic(requst["jays"]))
                                            {
                                                model.jays = UnitPersonnelBll.GetModel(currentOperator.yhid, requst["jays"]).xm;
                                            }
                                            else
                                            {
                                                model.jays = requst["jays"];
                                            }
                                        }

                                        model.zhg = requst["zhg"];
                                        // The remark passes through JString.ReplaceAll, while zhg
                                        // is stored as sent and replaces the default given to a
                                        // new factor.
                                        model.bz = JString.ReplaceAll(requst["bz"]);
                                        // InsertUpdateSqlForValue serves both the new and the
                                        // edited factor, so one statement covers both paths.
                                        ListSql.Add(bSjetbjgwezagwys.InsertUpdateSqlForValue(model));

                                        //修改高危记录表中的高危类别 gwlb
                                        if (string.IsNullOrEmpty(gweza.gwlb))
                                        {
                                            gweza.gwlb = model.yslb;
                                        }
                                        else if (gweza.gwlb == "Ⅰ类" && model.yslb == "Ⅱ类")
                                        {
                                            gweza.gwlb = "Ⅱ类";
                                        }
                                        // The case row is rewritten in the same batch even when
                                        // gwlb did not change.
                                        ListSql.Add(bSjetbjgweza.UpdateSql(gweza));

                                        // As in DeleteGyGwedaZa, ExecuteSqlTranVal is consulted
                                        // first. When it returns false, strMsg holds its message
                                        // and no sjid is returned.
                                        if (DbHelper.ExecuteSqlTranVal(ListSql, ref strMsg))
                                        {
                                            #region 保存数据
                                            DbHelper.ExecuteSqlTran(ListSql);
                                            // The saved factor's sjid is returned, so a newly
                                            // generated id reaches the client for later edits.
                                            _json.Append("{\"sjid\":\"" + model.sjid + "\"}");
                                            //返回参数赋值
                                            strCode = StatusCode._200;
                                            strMsg = "高危因素保存成功！";
                                            #endregion
                                        }
                                    }
                                    else
                                    {
                                        strMsg = "数据保存失败，此因素已结案！";
                                    }
                                }
                            }
                            else
                            {
                                strMsg = "数据保存失败，高危专案已结案！";
                            }

                        }
                        else
                        {
                            strMsg = "数据保存失败，高危专案数据错误！";
                        }
                    }
                    else
                    {
                        strMsg = "数据保存失败，参数错误！";
                    }
                    #endregion
                }

            }
            catch (Exception err)
            {
                strMsg = JString.ReplaceAll(err.Message);
            }
            string returnValue = JString.CallBackCode(strCode, strMsg, "data", _json.ToString().TrimEnd(','));
            return returnValue;
        }
        #endregion

        #region 读取高危因素
        /// <summary>
        /// 读取高危因素信息
        /// </summary>
        /// <returns></returns>
        public string ReadRiskFactor()
        {
            try
            {

                #region 参数接收
                string id = requst["sjid"];
                #endregion

                #region 数据处理

                JObject jsontest = new JObject();
                // Only an absent sjid produces a message. An sjid that matches no factor leaves
                // jsontest empty, and the call still reports success with an empty object.
                if (id != null)
                {
                    HighRiskCaseFactor gwys = bSjetbjgwezagwys.GetModel(currentOperator.yhid, id);
                    if (gwys != null)
                    {

                        jsontest.Add("sjid", gwys.sjid);
                        jsontest.Add("gwezaid", gwys.gwezaid);
                        jsontest.Add("yslb", gwys.yslb);
                        jsontest.Add("gwys", gwys.gwys);
                        jsontest.Add("gwys_mx", gwys.gwys_mx);
                        jsontest.Add("fxsj", gwys.fxsj);
                        jsontest.Add("fxys", gwys.fxys);
                        jsontest.Add("fxdwid", gwys.fxdwid);
                        jsontest.Add("zhg", gwys.zhg);
                        jsontest.Add("bz", gwys.bz);
                        jsontest.Add("ly", gwys.ly);
                        jsontest.Add("jarq", gwys.jarq);
                        jsontest.Add("jays", gwys.jays);
                        jsontest.Add("jayy", gwys.jayy);
                        jsontest.Add("jadwid", gwys.jadwid);
                        // ja is sent to the client as display text, not as a boolean.
                        if (gwys.ja)
                        {
                            jsontest.Add("ja", "是");
                        }
                        else
                        {
                            jsontest.Add("ja", "否");
                        }
                    }
                }
                else
                {
                    strMsg = "没有找到对应的高危因素数据";
                }
                #endregion

                if (string.IsNullOrEmpty(strMsg))
                {
                    #region 数据读取
                    //返回参数赋值
                    strCode = StatusCode._200;
                    strMsg = "数据读取成功";

                    _json.Append(JsonHelper.SerializeObject(jsontest));
                    #endregion
                }
            }
            catch (Exception err)
            {
                strMsg = JString.ReplaceAll(err.Message.ToString());
            }
            string returnValue = JString.CallBackCode(strCode, strMsg, "data", _json.ToString().TrimEnd(','));
            return returnValue;
        }
        #endregion

        #region 删除高危因素
        /// <summary>
        /// Soft-deletes one factor by setting zt to 1 and recording who deleted it and when. A
        /// missing or closed factor is refused before delete rights are checked, and the factor's
        /// dwid must equal the operator's unit.
        /// </summary>
        public string gwyssDelete()
        {
            ArrayList ListSql = new ArrayList();
            ArrayList ListRz = new ArrayList();
           

            HighRiskCaseFactor model = bSjetbjgwezagwys.GetModel(currentOperator.yhid, requst["sjid"]);
            if (model == null)
            {
                strMsg = "没有找到对应的高危因素数据";
            }
            else if (model.ja)
            {
                strMsg = "高危因素已结案，不能删除";
            }
            else
            {
                #region 数据处理
                // When refused, strMsg keeps the checker's message and strCode its code, and
                // nothing runs.
                if (bLoginCzy.AppCheckOperator(currentOperator, "sj_etbj_gweza_gwys", "delete", ref strCode, ref strMsg))
                {

                    if (model.dwid != currentOperator.dwid)
                    {
                        strMsg = "非本单位数据不能删除";

                    }
                    else
                    {
                        model.zt = 1;
                        model.scczyid =currentOperator.ryid;
                        model.scczyxm = currentOperator.xm;
                        model.scrq = DateTime.Now;
                        model.last_modified = DateTime.Now;
                        ListSql.Add(bSjetbjgwezagwys.UpdateSql(model));

                    }


                    // The update runs only when no message was set above. It is a single
                    // statement, but it still goes through the transactional call.
                    if (string.IsNullOrEmpty(strMsg))
                    {

                        #region 保存数据
                        DbHelper.ExecuteSqlTran(ListSql);
                        //返回参数赋值
                        strCode = StatusCode._200;
                        strMsg = "数据删除成功";
                        #endregion

                        #region 异步写入
                        Task task = new Task(() =>
                        {
                            try
                            {
                                if (ListRz.Count > 0)
                                {
                                    DbHelper.ExecuteSqlTran(ListRz);
                                }
                            }
                            catch (Exception err)
                            {
                                bRzexcption.WriteExcption("delete", err, currentOperator);
                            }
                        });
                        task.Start();
                        #endregion

                    }
                }
                #endregion
            }
            string returnValue = JString.CallBackCode(strCode, strMsg, "data", _json.ToString().TrimEnd(','));
            return returnValue;
        }
        #endregion

        #region 高危因素结案
        /// <summary>
        /// Closes a single factor. Unlike closing through SaveGwys, the closing unit, name and time
        /// come from the operator and the clock, and only the reason comes from the request.
        /// Existence and closed state are checked before edit rights, and the factor's dwid must
        /// match the operator's unit.
        /// </summary>
        public string CloseRiskFactor()
        {
            ArrayList ListSql = new ArrayList();
            ArrayList ListRz = new ArrayList();


            HighRiskCaseFactor model = bSjetbjgwezagwys.GetModel(currentOperator.yhid, requst["sjid"]);
            if (model == null)
            {
                strMsg = "没有找到对应的高危因素数据";
            }
            else if (model.ja)
            {
                strMsg = "高危因素已结案";
            }
            else
            {

                #region 数据处理
                if (bLoginCzy.AppCheckOperator(currentOperator, "sj_etbj_gweza_gwys", "edit", ref strCode, ref strMsg))
                {
                    
                    if (model.dwid != currentOperator.dwid)
                    {
                        strMsg = "非本单位数据不能结案";
                    }
                    else
                    {
                        model.ja = true;
                        model.jarq =DateTime.Now;
                        model.jayy = requst["jayy"];
                        model.jadwid = currentOperator.dwid;
                        model.jadwmc = currentOperator.dwmc;
                        model.jays = currentOperator.xm;
                        model.last_modified = DateTime.Now;
                        // Only the factor row is updated. The case's ja stays unchanged even when
                        // this was its last open factor.
                        ListSql.Add(bSjetbjgwezagwys.UpdateSql(model));
                    }
                    if (string.IsNullOrEmpty(strMsg))
                    {

                        #region 保存数据
                        DbHelper.ExecuteSqlTran(ListSql);
                        //返回参数赋值
                        strCode = StatusCode._200;
                        strMsg = "数据结案成功";
                        #endregion

                        #region 异步写入
                        Task task = new Task(() =>
                        {
                            try
                            {
                                if (ListRz.Count > 0)
                                {
                                    DbHelper.ExecuteSqlTran(ListRz);
                                }
                            }
                            catch (Exception err)
                            {
                                bRzexcption.WriteExcption("delete", err, currentOperator);
                            }
                        });
                        task.Start();
                        #endregion

                    }
                }
                #endregion
            }
            string returnValue = JString.CallBackCode(strCode, strMsg, "data", _json.ToString().TrimEnd(','));
            return returnValue;
        }
        #endregion

        #region 读取高危因素列表
        /// <summary>
        /// 读取高危因素列表
        /// </summary>
        /// <returns></returns>
        public string readGygwysList()
        {
            try
            {



                #region 参数接收
                string eid = requst["etid"];
                string gwezaid = requst["gwezaid"];
                #endregion

                #region 数据处理
                // An explicit gwezaid selects that case's active factors. Otherwise the child's
                // newest active case by jdrq is used, and a child with no case gets an empty grid.
                if (!string.IsNullOrEmpty(gwezaid))
                {
                    // CONVERT style 23 formats dates as yyyy-mm-dd, ja becomes display text, and
                    // jarq is blank for open factors, so the grid receives strings ready to show.
                    DataSet ds = DbHelper.Query("select sjid,gwezaid,xh,yslb,gwys,gwys_mx,CONVERT(varchar,fxsj,23) as fxsj,fxdwmc,fxys,ly,zhg,case when ja=1 then '是' else '否' end as ja,case when ja=1 then CONVERT(varchar,jarq,23) else '' end as jarq from " + DbHelper._ET + ".dbo.sj_etbj_gweza_gwys where zt=0 and gwezaid='" + EscapeSqlLiteral(gwezaid) + "'");
                    ds.Dispose();
                    _json.Append(JString.DataTableToDataGrid(ds.Tables[0], 0, ds.Tables[0].Rows.Count));
                }
                else
                {
                    
                        object gweza_id = DbHelper.GetSingle("select top 1 gwezaid from " + DbHelper._ET + ".dbo.sj_etbj_gweza where etid='" + EscapeSqlLiteral(requst["etid"]) + "' and zt=0  order by jdrq desc");
                        if(gweza_id!=null)
                        {
                            DataSet ds = DbHelper.Query("select sjid,gwezaid,xh,yslb,gwys,gwys_mx,CONVERT(varchar,fxsj,23) as fxsj,fxdwmc,fxys,ly,zhg,case when ja=1 then '是' else '否' end as ja,case when ja=1 then CONVERT(varchar,jarq,23) else '' end as jarq from " + DbHelper._ET + ".dbo.sj_etbj_gweza_gwys where zt=0 and gwezaid='" + gweza_id.ToString() + "'");
                            ds.Dispose();
                            _json.Append(JString.DataTableToDataGrid(ds.Tables[0], 0, ds.Tables[0].Rows.Count));
                        }
                        else
                        {
                            // This is the same empty-grid shape the catch block appends, so the
                            // client gets total and rows on both paths.
                            _json.Append("{\"total\":0,\"rows\":[]}");
                        }
           
                }
                
                // Success is set on every path that reaches this line, including the empty-grid
                // case.
                strCode = StatusCode._200;
                strMsg = "数据获取成功";

                #endregion
            }
            catch (Exception err)
            {
                strMsg = JString.ReplaceAll(err.Message);
                // The empty grid is appended on failure, so the client still receives the expected
                // data shape next to the error message.
                _json.Append("{\"total\":0,\"rows\":[]}");
            }
            string returnValue = JString.CallBackCode(strCode, strMsg, "data", _json.ToString().TrimEnd(','));
            return returnValue;
        }
        #endregion

        #region 随访列表
        /// <summary>
        /// Lists follow-up records for one case, newest rq first, one page at a time. Only records
        /// whose case is open (ja=0) and not deleted are joined in.
        /// </summary>
        public string sfList()
        {
            try
            {
                if (bLoginCzy.AppCheckOperator(currentOperator, "sj_etbj_gweza_sfjl", "browse", ref strCode, ref strMsg))
                {
                    strMsg = string.Empty;
                    #region 参数接收
                    // A page value that Convert.ToInt32 cannot parse throws, and the catch reports
                    // it.
                    if (!string.IsNullOrEmpty(requst["page"]))
                    {
                        _pageCurrent = Convert.ToInt32(requst["page"]);
                    }
                    // Rows are numbered from 1: with a page size of 20, page 3 gives rows 41 to
                    // 60. Without a page parameter, _pageCurrent keeps its current value, and if
                    // that is not positive, rowStart and rowEnd keep theirs.
                    if (_pageCurrent > 0)
                    {
                        rowStart = (_pageCurrent - 1) * _pageSize + 1;
                        rowEnd = _pageCurrent * _pageSize;
                    }

                    #endregion

                    #region 数据处理

                    DataSet ds = new DataSet();
                    DataSet dst = new DataSet();

                    string gwezaid = requst["gwezaid"];
                    string etid = requst["etid"];
        
                    // The join drops follow-ups of closed or deleted cases, even when an explicit
                    // gwezaid is sent.
                    string strjoin = DbHelper._ET + ".dbo.sj_etbj_gweza_sfjl sfjl inner join "+DbHelper._ET+".dbo.sj_etbj_gweza gweza on gweza.gwezaid=sfjl.gwezaid and gweza.ja=0 and gweza.zt=0 ";//拼接
                    // The doubled single quotes here and in strwhere are SQL's escaped quote, as
                    // text meant to be placed inside a quoted string. Any edit to these fragments
                    // must keep that doubled form.
                    string strlist = "\'\'gwesf\'\' as lx,gweza.etid as etid,sfjl.*";//列表参数
                    string strwhere = string.Empty;//条件置入
                    if (!string.IsNullOrEmpty(gwezaid))
                    {
                        strwhere = " and sfjl.zt=0 and sfjl.gwezaid=\'\'" + EscapeSqlLiteral(EscapeSqlLiteral(gwezaid)) + "\'\'  ";
                    }
                    else
                    {
                        // Without gwezaid, the child's newest non-deleted case by jdrq is chosen,
                        // the same rule readGygwysList uses.
                        object gweza_id = DbHelper.GetSingle("select top 1 gwezaid from " + DbHelper._ET + ".dbo.sj_etbj_gweza where etid='" + EscapeSqlLiteral(requst["etid"]) + "' and zt=0  order by jdrq desc");
                        if (gweza_id != null)
                        {
                            strwhere = " and sfjl.zt=0 and sfjl.gwezaid=\'\'" + gweza_id.ToString() + "\'\'  ";
                        }
                        else
                        {
                            // A child without a case has no follow-ups to list.
                            strwhere = " and 1=0 ";
                        }

                    }

                    // sfjl.sjid is passed as the key column and rq desc as the sort, together with
                    // the row window computed above and the case filter.
                    ds = JImportData.JGetDataSet("sfjl.sjid", strjoin, strlist, rowStart, rowEnd, "rq", "desc", strwhere);
                    ds.Dispose();
                    _json.Append(JString.DataTableToDataGrid(ds.Tables[0], 0, ds.Tables[0].Rows.Count));
                    strCode = StatusCode._200;
                    strMsg = "数据获取成功";
                    #endregion
                }
            }
            catch (Exception err)
            {
                strMsg = JString.ReplaceAll(err.Message);
            }
            string returnValue = JString.CallBackCode(strCode, strMsg, "data", _json.ToString().TrimEnd(','));
            return returnValue;
        }
        #endregion

        #region SQL 字符串转义
        #endregion
    }
}
