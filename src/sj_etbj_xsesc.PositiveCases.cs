/*
 * Serves a client form for sj_xsesc_yxeza records and their sj_xsesc_sfdj follow-ups. readyxegl
 * and readYxesfjl build JSON for a form, yxezaSaveCallBack adds or edits a record, yxezalDelete
 * marks one deleted, and yxesfListSearch pages the follow-up list. All five handlers read input
 * from requst, act for currentOperator, report through the shared strCode, strMsg and _json
 * fields, and pass them to JString.CallBackCode. strMsg doubles as the error flag: a failing step
 * writes a message there, and saving or deleting runs only while it is still empty. Writes are
 * gathered as SQL strings and run together through DbHelper.ExecuteSqlTran, and the matching log
 * SQL runs afterwards on a background Task.
 */
using System;
using System.Collections;
using System.Text;

using System.Web;

using JGeneral;
using DataModels;
using Newtonsoft.Json.Linq;
using BusinessLogic;
using JDBGeneral;
using eroStandComm;
using Newtonsoft.Json;
using System.Data;
using System.Threading.Tasks;
using AppInterFace;

namespace AppEtbj
{
    public partial class sj_etbj_xsesc : XsescInterFace
    {
        /// <summary>
        /// With lx equal to "init" the form gets only default values. Any other lx loads the record
        /// named by zaid and joins in its two linked person records, and a zaid that finds nothing
        /// falls back to a blank form.
        /// </summary>
        public string readyxegl()
        {
            try
            {
                string _etid = requst["etid"];
                string _zaid = requst["zaid"];
                string _type = requst["lx"];
                JObject sources = new JObject();
                MaternalPersonInfo _asjfybjgrxx = new MaternalPersonInfo();
                FatherInfo _asjfybjgrxxar = new FatherInfo();
                // A new form starts with empty dates, fixed default gj and mz values on both
                // person sides, and the current operator's dwid, ryid and the present time as
                // jdyyid, jdysid and jdrq.
                if (_type == "init")
                {
                    sources.Add("mq_csrq", string.Empty);
                    sources.Add("mq_gj", "中国");
                    sources.Add("mq_mz", "汉族");
                    sources.Add("fq_csrq", string.Empty);
                    sources.Add("fq_gj", "中国");
                    sources.Add("fq_mz", "汉族");

                    sources.Add("jdyyid", currentOperator.dwid);
                    sources.Add("jdysid", currentOperator.ryid);
                    sources.Add("jdrq", DateTime.Now);

                }
                else
                {
                    // Lookups are scoped by the operator's yhid; a null result takes the
                    // blank-form branch further down rather than raising an error.
                    sj_xsesc_yxeza _asjxsescyxeza = bSjxsescyxeza.GetModel(currentOperator.yhid, _zaid);
                    if (_asjxsescyxeza != null)
                    {
                        // The person records are found through the mq_grid and fq_grid stored on
                        // the loaded record; either may come back null, in which case its keys are
                        // simply left out of the form.
                        _asjfybjgrxx = bSjfybjgrxx.GetModel(currentOperator.yhid, _asjxsescyxeza.mq_grid);
                        _asjfybjgrxxar = bSjfybjgrxxar.GetModel(currentOperator.yhid, _asjxsescyxeza.fq_grid);
                        if (_asjfybjgrxx != null)
                        {
                            sources.Add("mq_xm", _asjfybjgrxx.xm);
                            sources.Add("mq_sfz_hm", _asjfybjgrxx.sfz_hm);
                            sources.Add("mq_csrq", _asjfybjgrxx.csrq);
                            // Age is filled only when csrq is not the null-date sentinel;
                            // otherwise an empty string is sent so the client shows a blank.
                            // Convert.ToByte throws OverflowException for a value outside 0 to
                            // 255, which the outer catch turns into strMsg.
                            if (_asjfybjgrxx.csrq != DefaultValue.DefaultValueForNullDate)
                            {
                                sources.Add("mq_nl", System.Convert.ToByte(ChildBasicBusiness.getYears(_asjfybjgrxx.csrq, DateTime.Now)));
                            }
                            else
                                sources.Add("mq_nl", string.Empty);
                            // Always empty at this point; the later Merge of the record itself can
                            // replace it, since that record carries its own mq_lxdh.
                            sources.Add("mq_lxdh", string.Empty);
                            sources.Add("mq_gj", _asjfybjgrxx.gj);
                            sources.Add("mq_mz", _asjfybjgrxx.mz);
                            sources.Add("mq_whcd", _asjfybjgrxx.whcd);
                            sources.Add("mq_hkdz_arrdqid", _asjfybjgrxx.hkdz_arrdqid);
                            sources.Add("mq_hkdz_mx", _asjfybjgrxx.hkdz_mx);
                            sources.Add("mq_jtzz_arrdqid", _asjfybjgrxx.jtzz_arrdqid);
                            sources.Add("mq_jtzz_mx", _asjfybjgrxx.jtzz_mx);
                        }
                        // Same mapping as the MaternalPersonInfo block above, this time for the
                        // FatherInfo record under fq_ keys.
                        if (_asjfybjgrxxar != null)
                        {
                            sources.Add("fq_xm", _asjfybjgrxxar.xm);
                            sources.Add("fq_sfz_hm", _asjfybjgrxxar.sfz_hm);
                            sources.Add("fq_csrq", _asjfybjgrxxar.csrq);
                            if (_asjfybjgrxxar.csrq != DefaultValue.DefaultValueForNullDate)
                            {
                                sources.Add("fq_nl", System.Convert.ToByte(ChildBasicBusiness.getYears(_asjfybjgrxxar.csrq, DateTime.Now)));
                            }
                            else
                                sources.Add("fq_nl", string.Empty);
                            sources.Add("fq_lxdh", string.Empty);
                            sources.Add("fq_gj", _asjfybjgrxxar.gj);
                            sources.Add("fq_mz", _asjfybjgrxxar.mz);
                            sources.Add("fq_whcd", _asjfybjgrxxar.whcd);
                            sources.Add("fq_hkdz_arrdqid", _asjfybjgrxxar.hkdz_arrdqid);
                            sources.Add("fq_hkdz_mx", _asjfybjgrxxar.hkdz_mx);
                            sources.Add("fq_jtzz_arrdqid", _asjfybjgrxxar.jtzz_arrdqid);
                            sources.Add("fq_jtzz_mx", _asjfybjgrxxar.jtzz_mx);
                        }
                        // The record's own properties are merged on top of the keys built so far,
                        // so a same-named property from the record wins unless it serializes as
                        // null, which Merge ignores by default.
                        sources.Merge(JObject.Parse(JsonHelper.SerializeObject(_asjxsescyxeza)));
                        // JObject.Add throws on a key that already exists, so each
                        // sentinel-checked field is removed first and then added back either as
                        // its value or as an empty string. For example, a cstz equal to
                        // DefaultValueForDecimal reaches the client as "".
                        sources.Remove("cstz");
                        if (_asjxsescyxeza.cstz != DefaultValue.DefaultValueForDecimal)
                        {
                            sources.Add("cstz", _asjxsescyxeza.cstz);
                        }
                        else
                        {
                            sources.Add("cstz", string.Empty);
                        }
                        sources.Remove("csyz2");
                        // csyz2 is an int field, so it is compared with the int sentinel rather
                        // than the decimal one used for the other fields.
                        if (!(_asjxsescyxeza.csyz2 == DefaultValue.DefaultValueForInt))
                        {
                            sources.Add("csyz2", _asjxsescyxeza.csyz2);
                        }
                        else
                        {
                            sources.Add("csyz2", string.Empty);
                        }
                        // pku, ch, g6pd and cah follow the same remove-then-add pattern against
                        // DefaultValueForDecimal.
                        sources.Remove("pku");
                        if (_asjxsescyxeza.pku != DefaultValue.DefaultValueForDecimal)
                        {
                            sources.Add("pku", _asjxsescyxeza.pku);
                        }
                        else
                        {
                            sources.Add("pku", string.Empty);
                        }
                        sources.Remove("ch");
                        if (_asjxsescyxeza.ch != DefaultValue.DefaultValueForDecimal)
                        {
                            sources.Add("ch", _asjxsescyxeza.ch);
                        }
                        else
                        {
                            sources.Add("ch", string.Empty);
                        }
                        sources.Remove("g6pd");
                        if (_asjxsescyxeza.g6pd != DefaultValue.DefaultValueForDecimal)
                        {
                            sources.Add("g6pd", _asjxsescyxeza.g6pd);
                        }
                        else
                        {
                            sources.Add("g6pd", string.Empty);
                        }
                        sources.Remove("cah");
                        if (_asjxsescyxeza.cah != DefaultValue.DefaultValueForDecimal)
                        {
                            sources.Add("cah", _asjxsescyxeza.cah);
                        }
                        else
                        {
                            sources.Add("cah", string.Empty);
                        }
                    }
                    else
                    {
                        // With no matching record the form gets blank child fields and the same
                        // person defaults as the init branch. The operator's dwid, ryid and the
                        // current time fill cxdwid, cxysid and cxsj, while jdyyid, jdysid and jdrq
                        // are not filled on this path.
                        sources.Add("xm", string.Empty);
                        sources.Add("xb", string.Empty);
                        sources.Add("csrq", string.Empty);
                        sources.Add("csyz", string.Empty);
                        sources.Add("csyz2", string.Empty);
                        sources.Add("cstz", string.Empty);

                        sources.Add("mq_csrq", string.Empty);
                        sources.Add("fq_csrq", string.Empty);

                        sources.Add("mq_gj", "中国");
                        sources.Add("mq_mz", "汉族");
                        sources.Add("fq_gj", "中国");
                        sources.Add("fq_mz", "汉族");

                        sources.Add("cxdwid", currentOperator.dwid);
                        sources.Add("cxysid", currentOperator.ryid);
                        sources.Add("cxsj", DateTime.Now);
                    }
                }
                // Success is reported only when nothing has written to strMsg; otherwise strCode
                // keeps whatever value it already had and _json stays unchanged.
                if (string.IsNullOrEmpty(strMsg))
                {
                    strCode = StatusCode._200;
                    strMsg = "数据读取成功";
                    _json.Append(JsonHelper.SerializeObject(sources));
                }
            }
            catch (Exception ex)
            {
                // An exception leaves strCode as it was and sends the exception message, passed
                // through JString.ReplaceAll, as strMsg.
                strMsg = JString.ReplaceAll(ex.Message.ToString());
            }

            // TrimEnd drops trailing commas from the accumulated _json before it is wrapped in the
            // response.
            return JString.CallBackCode(strCode, strMsg, "data", _json.ToString().TrimEnd(new char[] { ',' }));
        }

        /// <summary>
        /// 名称:阳性儿专案保存
        /// 技术要求:新增时需检查是否已存在档案编号一致数据，如存在返回错误
        /// </summary>
        /// <returns>返回[200]表示提交成功</returns>
        public string yxezaSaveCallBack()
        {
            try
            {
                // An empty zaid means a new record; any other zaid means editing that record.
                bool addFlag = false;
                string _zaid = requst["zaid"];
                string _etid = requst["etid"];
                if (string.IsNullOrEmpty(_zaid))
                {
                    addFlag = true;
                }
                ArrayList _sqlList = new ArrayList();
                ArrayList ListRz = new ArrayList();
                // The add or edit flag becomes the operation code passed to AppCheckOperator. When
                // that check fails it writes strCode and strMsg through its ref parameters and
                // nothing is saved.
                string czfs = JString.boolToCzfs(addFlag);
                if (bLoginCzy.AppCheckOperator(currentOperator, "sj_xsesc_yxeza", czfs, ref strCode, ref strMsg))
                {
                    sj_xsesc_yxeza _yxeza = new sj_xsesc_yxeza();
                    sj_xsesc_yxeza oldyxeza = null;
                    string _oldjdysid = null;
                    MaternalPersonInfo _mqgrxx = new MaternalPersonInfo();
                    FatherInfo _fqgrxx_ar = new FatherInfo();
                    // The mother's person row is matched by the mq_sfz_hm request value. A match
                    // is rewritten under its existing grid with UpdateSql; otherwise a new row
                    // goes through AddSql. These statements share _sqlList with the record itself,
                    // so they run in the same ExecuteSqlTran call, and their log rows are tagged
                    // add in both cases.
                    MaternalPersonInfo _oldmqgrxx = grxxFybjExsitGrid(requst["mq_sfz_hm"]);
                    if (_oldmqgrxx != null)
                    {
                        _mqgrxx = grxxFybjWriteModel(_mqgrxx, _oldmqgrxx.grid);
                        _sqlList.Add(bSjfybjgrxx.UpdateSql(_mqgrxx));
                        ListRz.Add(bRzsjfybjgrxx.WrieteRzSql(_mqgrxx, currentOperator, "add", "母亲个人信息更新"));
                    }
                    else
                    {
                        _mqgrxx = grxxFybjWriteModel(_mqgrxx, "");
                        _sqlList.Add(bSjfybjgrxx.AddSql(_mqgrxx));
                        ListRz.Add(bRzsjfybjgrxx.WrieteRzSql(_mqgrxx, currentOperator, "add", "母亲个人信息新增"));
                    }
                    // The FatherInfo side follows the same match-or-add rule using fq_sfz_hm, and
                    // grxxarWriteModel also receives the MaternalPersonInfo just built.
                    FatherInfo _oldfqgrxxar = grxxarFybjExsitGrid(requst["fq_sfz_hm"]);
                    if (_oldfqgrxxar != null)
                    {
                        _fqgrxx_ar = grxxarWriteModel(_fqgrxx_ar, _oldfqgrxxar.grid, _mqgrxx);
                        _sqlList.Add(bSjfybjgrxxar.UpdateSql(_fqgrxx_ar));
                        ListRz.Add(bRzsjfybjgrxxar.WrieteRzSql(_fqgrxx_ar, currentOperator, "add", "父亲个人信息更新"));
                    }
                    else
                    {
                        _fqgrxx_ar = grxxarWriteModel(_fqgrxx_ar, "", _mqgrxx);
                        _sqlList.Add(bSjfybjgrxxar.AddSql(_fqgrxx_ar));
                        ListRz.Add(bRzsjfybjgrxxar.WrieteRzSql(_fqgrxx_ar, currentOperator, "add", "父亲个人信息新增"));
                    }
                    // A new record gets a fresh zaid from JImportData.GetTableid for the
                    // operator's dwid, zt 0 and the current time. Its etid comes from the request
                    // when given, otherwise from another GetTableid call.
                    if (addFlag)
                    {
                        _yxeza = new sj_xsesc_yxeza();
                        _yxeza.zaid = JImportData.GetTableid(currentOperator.dwid);
                        _yxeza.yhid = currentOperator.yhid;
                        _yxeza.dwid = currentOperator.dwid;
                        _yxeza.zt = 0;
                        _yxeza.last_modified = DateTime.Now;
                        if (string.IsNullOrEmpty(_etid))
                        {
                            _yxeza.etid = JImportData.GetTableid(currentOperator.dwid);

                            _yxeza = yxezaWriteModel(_yxeza, _mqgrxx, _fqgrxx_ar);

                        }
                        else
                        {
                            _yxeza.etid = _etid;
                            _yxeza = yxezaWriteModel(_yxeza, _mqgrxx, _fqgrxx_ar);
                        }
                    }
                    else
                    {
                        // yxezaWriteModel changes and returns the object it is given, so after
                        // this call _yxeza and oldyxeza are the same object. That is why jdysid is
                        // copied out first: the ownership check below needs the stored value, not
                        // the one taken from the request. zaid, etid and dwid keep their stored
                        // values, while yhid takes the operator's.
                        oldyxeza = bSjxsescyxeza.GetModel(currentOperator.yhid, _zaid);
                        if (oldyxeza != null)
                        {
                            _oldjdysid = oldyxeza.jdysid;
                            _yxeza = yxezaWriteModel(oldyxeza, _mqgrxx, _fqgrxx_ar);
                            _yxeza.zaid = oldyxeza.zaid;
                            _yxeza.yhid = currentOperator.yhid;
                            _yxeza.etid = oldyxeza.etid;
                            _yxeza.dwid = oldyxeza.dwid;
                            _yxeza.zt = 0;
                            _yxeza.last_modified = DateTime.Now;
                        }
                        else
                        {
                            // When zaid finds nothing, _yxeza is still the empty object made
                            // above, so the checks below run against it and may replace this
                            // message with their own. strMsg stays non-empty either way, so
                            // nothing is saved.
                            strMsg = "没有找到对应的专案数据";
                        }
                    }
                    // Each failed check overwrites strMsg, so only the last failing one is
                    // reported. For example, an empty xm together with a null-sentinel jdrq
                    // returns only the jdrq message.
                    if (string.IsNullOrEmpty(_yxeza.xm))
                    {
                        strMsg = "儿童姓名不能为空;";
                    }
                    if (string.IsNullOrEmpty(_yxeza.jdyyid))
                    {
                        strMsg = "建档单位不能为空";
                    }
                    if (_yxeza.jdrq == DefaultValue.DefaultValueForNullDate)
                    {
                        strMsg = "建档日期不能为空";
                    }
                    // Edits are refused for another unit's record, for a record with ja set, and
                    // for a record whose stored jdysid is not the current operator's ryid.
                    if (!addFlag)
                    {
                        if (currentOperator.dwid != _yxeza.dwid)
                        {
                            strMsg = "非本单位数据不能修改！";
                        }
                        if (_yxeza.ja == true)
                        {
                            strMsg = "已结案数据不能修改！";
                        }

                        if (currentOperator.ryid != _oldjdysid)
                        {
                            strMsg = "非当前操作员录入数据不能更改！";
                        }
                    }
                    else
                    {
                        // On add, dabh must be unused among rows with zt 0, and single quotes in
                        // it are doubled before it is placed in the SQL text. dabh is never empty
                        // here, since yxezaWriteModel generates one when the request omits it.
                        object obj = DbHelper.GetSingle("select top 1 zaid from "+DbHelper._FN+".dbo.sj_xsesc_yxeza where zt=0 and dabh='" + (_yxeza.dabh ?? string.Empty).Replace("'", "''") + "'");
                        if (obj != null)
                        {
                            strMsg = "已有相同档案编号的数据!";
                        }
                    }
                    // Only when every check passed does the record's own SQL join the person SQL,
                    // and the whole list then runs in one ExecuteSqlTran call.
                    if (string.IsNullOrEmpty(strMsg))
                    {
                        if (addFlag)
                        {
                            _sqlList.Add(bSjxsescyxeza.AddSql(_yxeza));
                            ListRz.Add(bRzsjxsescyxeza.WrieteRzSql(_yxeza, currentOperator, "add", "阳性儿专案新增"));
                        }
                        else
                        {
                            _sqlList.Add(bSjxsescyxeza.UpdateSql(_yxeza));
                            ListRz.Add(bRzsjxsescyxeza.WrieteRzSql(_yxeza, currentOperator, "edit", "阳性儿专案修改"));
                        }
                        DbHelper.ExecuteSqlTran(_sqlList);
                        strCode = StatusCode._200;
                        strMsg = "数据提交成功";
                        // The response data is the saved record as JSON, including a generated
                        // zaid and dabh.
                        _json.Append(JsonHelper.SerializeObject(_yxeza));
                        //写日志
                        _sqlList = new ArrayList();
                        // Log SQL runs in its own ExecuteSqlTran call on a Task that is started
                        // but not awaited, so the response does not wait for it. A failure there
                        // is recorded through bRzexcption and never changes strCode or strMsg.
                        Task writeRz = new Task(() =>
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
                                bRzexcption.WriteExcption("yxezaSaveCallBack", ex, currentOperator);
                            }
                        });
                        writeRz.Start();
                    }
                }
            }
            catch (Exception ex)
            {
                strMsg = JString.ReplaceAll(ex.Message.ToString());
            }

            return JString.CallBackCode(strCode, strMsg, "data", _json.ToString().TrimEnd(new char[] { ',' }));
        }

        /// <summary>
        /// Copies request fields onto the given record and returns that same instance. String
        /// fields are assigned straight from requst. The numeric fields csyz2, cstz, pku, ch, g6pd
        /// and cah are parsed only when the request value is non-empty and otherwise keep their
        /// current value. Convert.ToInt32 and Convert.ToDecimal throw FormatException on
        /// non-numeric text, which the caller's catch reports.
        /// </summary>
        public sj_xsesc_yxeza yxezaWriteModel(sj_xsesc_yxeza _yxeza, MaternalPersonInfo _grxx, FatherInfo _grxxar)
        {
            _yxeza.xm = requst["xm"];
            _yxeza.xb = requst["xb"];
            // Dates arriving from the client go through JString.GMTToLocal before they are stored.
            _yxeza.csrq = JString.GMTToLocal(requst["csrq"]);
            _yxeza.csyz = requst["csyz"];
            if (!string.IsNullOrEmpty(requst["csyz2"])) _yxeza.csyz2 = Convert.ToInt32(requst["csyz2"]);
            if (!string.IsNullOrEmpty(requst["cstz"])) _yxeza.cstz = Convert.ToDecimal(requst["cstz"]);

            _yxeza.dabh = requst["dabh"];
            // An empty dabh is numbered per day. It is the yyMMdd prefix of the current date
            // followed by 00001, or, when a numeric dabh with that prefix already exists, the
            // largest such value plus one. For example, if the largest match ends in 00007, the
            // new dabh has the same prefix and ends in 00008.
            if (string.IsNullOrEmpty(_yxeza.dabh))
            {
                string dabh = DateTime.Now.ToString("yyMMdd") + "00001";
                object obj = DbHelper.GetSingle("select max(CAST(dabh as bigint)) as num from " + DbHelper._FN + ".dbo.sj_xsesc_yxeza where dabh like '" + DateTime.Now.ToString("yyMMdd") + "%'");
                if (Convert.ToInt64(obj) > 0)
                {
                    Int64 newdabh = Convert.ToInt64(obj);
                    newdabh += 1;
                    dabh = newdabh.ToString();
                    _yxeza.dabh = dabh;
                }
                else
                {
                    _yxeza.dabh = dabh;
                }
            }
            _yxeza.jtzz_arrdqid = requst["jtzz_arrdqid"];
            // A non-empty jtzz_arrdqid is resolved to a region through RegionBusiness. When the
            // region is found, its arrdqid, dqid and dqfhmc replace the request value. When it is
            // not found, the request value stays and jtzz_dqid and jtzz_dqfhmc are left unchanged.
            // jtzz_mx is taken only on this path.
            if (!string.IsNullOrEmpty(_yxeza.jtzz_arrdqid))
            {
                string dqid = RegionBusiness.GetDqid(_yxeza.jtzz_arrdqid);
                AdminRegion _xzdq = RegionBusiness.GetModel(currentOperator.yhid, dqid);
                if (_xzdq != null)
                {
                    _yxeza.jtzz_arrdqid = _xzdq.arrdqid;
                    _yxeza.jtzz_dqid = _xzdq.dqid;
                    _yxeza.jtzz_dqfhmc = _xzdq.dqfhmc;
                }
                _yxeza.jtzz_mx = requst["jtzz_mx"];
            }
            // Links the record to the person rows built by the caller through their grid values.
            _yxeza.mq_grid = _grxx.grid;
            _yxeza.mq_lxdh = requst["mq_lxdh"];
            _yxeza.fq_grid = _grxxar.grid;
            _yxeza.fq_lxdh = requst["fq_lxdh"];
            // A missing cxdwid key falls back to the operator's dwid, but a key that is present
            // with an empty value stays empty, and the name then falls back to the operator's
            // dwmc. A non-empty id is looked up through bDmxtgldwdm for its mc.
            _yxeza.cxdwid = requst["cxdwid"] == null ? currentOperator.dwid : Convert.ToString(requst["cxdwid"]);
            if (!string.IsNullOrEmpty(_yxeza.cxdwid))
            {
                _yxeza.cxdwmc = bDmxtgldwdm.GetModel(currentOperator.yhid, _yxeza.cxdwid).mc;
            }
            else
            {
                _yxeza.cxdwmc = currentOperator.dwmc;
            }
            // cxysid follows the same absent-versus-empty rule, with the name taken from
            // UnitPersonnelBll or from the operator's xm.
            _yxeza.cxysid = requst["cxysid"] == null ? currentOperator.ryid : Convert.ToString(requst["cxysid"]);
            if (!string.IsNullOrEmpty(_yxeza.cxysid))
            {
                _yxeza.cxys = UnitPersonnelBll.GetModel(currentOperator.yhid, _yxeza.cxysid).xm;
            }
            else
            {
                _yxeza.cxys = currentOperator.xm;
            }
            // When the key is absent, cxsj keeps the value already on the record, so an edit
            // without cxsj leaves the stored time intact.
            _yxeza.cxsj = requst["cxsj"] == null ? _yxeza.cxsj : JString.GMTToLocal(requst["cxsj"]);
            // Each lab value is parsed only when sent, while its _jg companion is always
            // overwritten from the request.
            if (!string.IsNullOrEmpty(requst["pku"])) _yxeza.pku = Convert.ToDecimal(requst["pku"]);
            _yxeza.pku_jg = requst["pku_jg"];
            if (!string.IsNullOrEmpty(requst["ch"])) _yxeza.ch = Convert.ToDecimal(requst["ch"]);
            _yxeza.ch_jg = requst["ch_jg"];
            if (!string.IsNullOrEmpty(requst["g6pd"])) _yxeza.g6pd = Convert.ToDecimal(requst["g6pd"]);
            _yxeza.g6pd_jg = requst["g6pd_jg"];
            if (!string.IsNullOrEmpty(requst["cah"])) _yxeza.cah = Convert.ToDecimal(requst["cah"]);
            _yxeza.cah_jg = requst["cah_jg"];
            _yxeza.jcjl = requst["jcjl"];
            _yxeza.jcjl_sj = requst["jcjl_sj"] == null ? _yxeza.jcjl_sj : JString.GMTToLocal(requst["jcjl_sj"]);
            // jdyyid, jdysid and their names use the same absent-versus-empty rule as cxdwid and
            // cxysid; the save method later rejects an empty jdyyid.
            _yxeza.jdyyid = requst["jdyyid"] == null ? currentOperator.dwid : Convert.ToString(requst["jdyyid"]);
            if (!string.IsNullOrEmpty(_yxeza.jdyyid))
            {
                _yxeza.jdyy = bDmxtgldwdm.GetModel(currentOperator.yhid, _yxeza.jdyyid).mc;
            }
            else
            {
                _yxeza.jdyy = currentOperator.dwmc;
            }
            _yxeza.jdysid = requst["jdysid"] == null ? currentOperator.ryid : Convert.ToString(requst["jdysid"]);
            if (!string.IsNullOrEmpty(_yxeza.jdysid))
            {
                _yxeza.jdys = UnitPersonnelBll.GetModel(currentOperator.yhid, _yxeza.jdysid).xm;
            }
            else
            {
                _yxeza.jdys = currentOperator.xm;
            }
            // An absent jdrq keeps the record's value. On a new record that is whatever
            // sj_xsesc_yxeza starts with, and the save method rejects the null-date sentinel.
            _yxeza.jdrq = requst["jdrq"] == null ? _yxeza.jdrq : JString.GMTToLocal(requst["jdrq"]);
            return _yxeza;
        }


        /// <summary>
        /// 删除阳性儿专案
        /// </summary>
        /// <returns>json</returns>
        public string yxezalDelete()
        {
            // Deletion is logical and needs a zaid, the delete permission, and a found record that
            // is not closed, belongs to the operator's unit and was entered by the operator's
            // ryid. There is no try/catch here, so an exception leaves this method instead of
            // becoming strMsg.
            ArrayList sqlList = new ArrayList();
            ArrayList ListRz = new ArrayList();
            string _zaid = requst["zaid"];
            if (string.IsNullOrEmpty(_zaid))
            {
                strMsg = "没有找到对应的专案记录";
            }
            else
            {
                if (bLoginCzy.AppCheckOperator(currentOperator, "sj_xsesc_yxeza", "delete", ref strCode, ref strMsg))
                {
                    sj_xsesc_yxeza _yxeza = bSjxsescyxeza.GetModel(currentOperator.yhid, _zaid);
                    if (_yxeza != null)
                    {
                        // The ja check is separate from the if/else chain below, so a closed
                        // record still gets its update SQL built when unit and operator match; the
                        // non-empty strMsg then stops that SQL from running.
                        if (_yxeza.ja == true)
                        {
                            strMsg = "已结案数据不能删除！";
                        }
                        if (_yxeza.dwid != currentOperator.dwid)
                        {
                            strMsg = "非本单位数据不能删除！";
                        }
                        else if (_yxeza.jdysid != currentOperator.ryid)
                        {
                            strMsg = "非当前操作员录入数据不能删除！";
                        }
                        else
                        {
                            ListRz.Add(bRzsjxsescyxeza.WrieteRzSql(_yxeza, currentOperator, "delete ", "阳性儿专案删除"));
                            // zt 1 marks the record deleted. The dabh duplicate check in the save
                            // method counts only rows with zt=0, so a deleted record's dabh can be
                            // used again.
                            _yxeza.zt = 1;
                            _yxeza.last_modified = DateTime.Now;
                            sqlList.Add(bSjxsescyxeza.UpdateSql(_yxeza)); //逻辑删除专案信息
                        }
                        // As with saving, the update runs only while strMsg is empty, and the log
                        // SQL follows on an unawaited Task whose failure goes to bRzexcption.
                        if (string.IsNullOrEmpty(strMsg))
                        {

                            DbHelper.ExecuteSqlTran(sqlList);
                            strCode = StatusCode._200;
                            strMsg = "数据删除成功";

                            Task writeRz = new Task(() =>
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
                                    bRzexcption.WriteExcption("delete", ex, currentOperator);
                                }
                            });
                            writeRz.Start();
                        }
                    }
                    else
                    {
                        strMsg = "没有砸到对应的阳性儿专案";
                    }
                }
            }
            return JString.CallBackCode(strCode, strMsg, "data", _json.ToString().TrimEnd(new char[] { ',' }));
        }
        #region 阳性儿随访
        /// <summary>
        /// 获取当前阳性儿随访信息
        /// </summary>
        /// <returns></returns>
        public string readYxesfjl()
        {
            try
            {
                string _zaid = requst["zaid"];
                string _sfid = requst["sfid"];
                string _type = requst["lx"];
                JObject sources = new JObject();
                // An init request, and also a sfid that finds nothing, gets a new follow-up form
                // with the fixed sflx value and the operator's dwid, ryid and current time as
                // sfyyid, sfysid and sfrq.
                if (_type == "init")
                {
                    sources.Add("sflx", "阳性儿随访");
                    sources.Add("sfyyid", currentOperator.dwid);
                    sources.Add("sfysid", currentOperator.ryid);
                    sources.Add("sfrq", DateTime.Now);
                }
                else
                {

                    sj_xsesc_sfdj _sfdj = bSjxsescsfdj.GetModel(currentOperator.yhid, _sfid);
                    // The record named by zaid is loaded only to add its fc and zl details, so
                    // those keys appear only when both the follow-up and the record are found.
                    sj_xsesc_yxeza _yxeza = bSjxsescyxeza.GetModel(currentOperator.yhid, _zaid);
                    if (_sfdj != null)
                    {
                        sources.Merge(JObject.Parse(JsonHelper.SerializeObject(_sfdj)));
                        if (_yxeza != null)
                        {
                            // The booleans fc and zl are sent as the display strings 是 and 否 under
                            // sffc and sfzl, together with their related time and unit-name
                            // fields.
                            if (_yxeza.fc)
                            {
                                sources.Add("sffc", "是");
                            }
                            else
                                sources.Add("sffc", "否");

                            sources.Add("fc_fcsj", _yxeza.fc_fcsj);
                            sources.Add("fc_fcdwmc", _yxeza.fc_fcdwmc);

                            if (_yxeza.zl)
                            {
                                sources.Add("sfzl", "是");
                            }
                            else
                                sources.Add("sfzl", "否");
                            sources.Add("zl_kssj", _yxeza.zl_kssj);
                            sources.Add("zl_dwmc", _yxeza.zl_dwmc);
                        }

                    }
                    else
                    {
                        sources.Add("sflx", "阳性儿随访");
                        sources.Add("sfyyid", currentOperator.dwid);
                        sources.Add("sfysid", currentOperator.ryid);
                        sources.Add("sfrq", DateTime.Now);
                    }
                }
                // Same success rule as readyxegl: the code and data are set only while strMsg is
                // empty.
                if (string.IsNullOrEmpty(strMsg))
                {
                    strCode = StatusCode._200;
                    strMsg = "数据读取成功";
                    _json.Append(JsonHelper.SerializeObject(sources));
                }
            }
            catch (Exception ex)
            {
                strMsg = JString.ReplaceAll(ex.Message.ToString());
            }

            return JString.CallBackCode(strCode, strMsg, "data", _json.ToString().TrimEnd(new char[] { ',' }));
        }
        /// <summary>
        /// 获取阳性儿随访列表
        /// </summary>
        /// <returns>Json数据</returns>
        public string yxesfListSearch()
        {
            try
            {
                // Browsing follow-ups is checked against the sj_xsesc_yxeza browse permission.
                if (bLoginCzy.AppCheckOperator(currentOperator, "sj_xsesc_yxeza", "browse", ref strCode, ref strMsg))
                {
                    string _zaid = requst["zaid"];

                    string _pageWhere = string.Empty;
                    string _pageTabel = string.Empty;
                    string _pageSelect = string.Empty;
                    string _pageFields = string.Empty;
                    DataSet _outDataSet = new DataSet();
                    #region 排序

                    string _pageOrder = "desc";
                    string _pageKey = "sfrq";
                    string _pageOuterKey = "sfid";
                    DataSet _dataSetTemp2 = new DataSet();
                    // Paging values go into the shared _pageCurrent and _pageSize fields. A
                    // pageSize below 1 becomes 1500, and without a page value _pageCurrent keeps
                    // what it already held.
                    if (!string.IsNullOrEmpty(requst["page"]))
                    {
                        _pageCurrent = Convert.ToInt32(requst["page"]);
                    }
                    if (!string.IsNullOrEmpty(requst["pageSize"]))
                    {
                        _pageSize = Convert.ToInt32(requst["pageSize"]);
                        if (_pageSize < 1)
                        {
                            _pageSize = 1500;
                        }

                        // sortOrder is read only when pageSize is sent, and it is reduced to asc
                        // or desc so no other text reaches the ordering. The sortName taken here
                        // is replaced by sfdj.sfrq below, so only the direction takes effect.
                        if (!string.IsNullOrEmpty(requst["sortOrder"]))
                        {
                            _pageOrder = string.Equals(requst["sortOrder"], "asc", StringComparison.OrdinalIgnoreCase) ? "asc" : "desc";
                            _pageKey = requst["sortName"];

                        }
                    }
                    // Rows are numbered from 1, so page 3 with pageSize 20 gives rowStart 41 and
                    // rowEnd 60. With no positive page, rowStart and rowEnd keep their earlier
                    // values.
                    if (_pageCurrent > 0)
                    {
                        rowStart = (_pageCurrent - 1) * _pageSize + 1;
                        rowEnd = (_pageCurrent) * _pageSize;
                    }
                    #endregion
                    StringBuilder _strBuild = new StringBuilder();
                    StringBuilder _strWhere = new StringBuilder();
                    _strBuild.Append(" and sfdj.zt=0 ");
                    // Quotes in this filter are written doubled, and single quotes are removed
                    // from zaid rather than escaped. Only follow-ups with zt 0, xkid equal to zaid
                    // and the fixed sflx value are listed.
                    _strBuild.Append(" and sfdj.xkid=''" + (_zaid ?? string.Empty).Replace("'", string.Empty) + "'' ");
                    _strBuild.Append(" and sfdj.sflx=''阳性儿随访'' ");
                    _pageTabel = "    " + DbHelper._FN + ".dbo.sj_xsesc_sfdj sfdj";

                    // xh numbers the rows by sfrq descending, xkid is returned under the name
                    // zaid, and sfrq is formatted with SQL Server style 23 as yyyy-mm-dd.
                    _pageFields = "  row_number() over(order by sfrq desc) as xh,xkid as zaid,sfid,sfqk,convert(varchar,sfrq,23) as sfrq,sffs,sflx ";
                    _pageKey = "sfdj.sfrq";
                    _pageOuterKey = "sfdj.sfid";
                    // JGetDataSet receives sfdj.sfid as the outer key, sfdj.sfrq with the chosen
                    // direction for ordering, and the row range computed above.
                    _outDataSet = JImportData.JGetDataSet(_pageOuterKey, _pageTabel, _pageFields, rowStart, rowEnd, _pageKey, _pageOrder, _strBuild.ToString());
                    _outDataSet.Dispose();

                    // DataSetToDataGrid turns the fetched page into grid JSON for the response.
                    _json.Append(JString.DataSetToDataGrid(_outDataSet));

                    strCode = StatusCode._200;
                    strMsg = "数据获取成功";
                }
            }
            catch (Exception ex)
            {
                strMsg = JString.ReplaceAll(ex.Message.ToString());
            }
            return JString.CallBackCode(strCode, strMsg, "data", _json.ToString().TrimEnd(new char[] { ',' }));
        }
        #endregion
    }
}
