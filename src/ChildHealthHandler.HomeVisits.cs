/*
 * Serves two request handlers for a child's visit records. Both read their parameters from requst
 * and report through the shared strCode, strMsg and _json fields, which JString.CallBackCode wraps
 * into the reply. readJtfs builds one JSON object for a visit form: it checks that the child
 * belongs to the current operator, adds birth and basic-condition data, then either fills preset
 * answers for a new visit or merges a stored visit and its screening record. JtfsGrid checks
 * browse rights and turns paging, sort and filter parameters into one paged query over joined
 * visit, child and profile tables.
 */
using System;
using System.Collections.Generic;
using System.Data;

using System.Linq;
using System.Web;
using JGeneral;
using DataModels;
using System.Text;
using System.Text.RegularExpressions;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace AppEtbj
{
    public partial class ChildHealthHandler
    {

        /// <summary>
        /// Doubles every single quote so a value can sit inside a single-quoted SQL literal, for
        /// example O'Neil becomes O''Neil. A null input is returned as null rather than turned into
        /// an empty string.
        /// </summary>
        private static string EscapeSql(string value)
        {
            return value == null ? null : value.Replace("'", "''");
        }

        /// <summary>
        /// Returns one visit form as JSON. When sjid is empty it gives preset values for a new
        /// visit; otherwise it gives the stored visit with sjid. Keys are added in layers, so a
        /// later layer can replace an earlier key with the same name.
        /// </summary>
        public string readJtfs()
        {
            try
            {
                string etid = requst["etid"];
                string sjid = requst["sjid"];
                JObject obj = new JObject();
                // Gates the whole read. Only a child row with this etid, owned by the current
                // operator's yhid and with zt=0, lets any data be added. If no row matches, obj
                // stays empty and the reply is still a success carrying {}.
                object objs = JDBGeneral.DbHelper.GetSingle("select top 1 etid from " + JDBGeneral.DbHelper._ET + ".dbo.sj_et_xse where etid='" + EscapeSql(requst["etid"]) + "' and yhid='" + currentOperator.yhid + "' and zt=0 ");
                if (objs != null)
                {
                    //出生信息
                    ChildRecord modxse = BusinessLogic.ChildInfoBusiness.GetModel(currentOperator.yhid, etid);
                    if (modxse != null)
                    {
                        obj.Add("etid", modxse.etid);
                        obj.Add("grid", modxse.grid);
                        obj.Add("day", BusinessLogic.ChildBasicBusiness.getTotalDays(modxse.csrq, DateTime.Now));
                        obj.Add("xm", modxse.xm);
                        obj.Add("xb", modxse.xb);
                        obj.Add("csrq", modxse.csrq);
                        obj.Add("sfz_lx", "身份证号码");
                        obj.Add("sfz_hm", modxse.sfz_hm);
                        obj.Add("hkdz_arrdqid", modxse.hkdz_arrdqid);
                        obj.Add("jtzz_arrdqid", modxse.jtzz_arrdqid);
                        obj.Add("gsdwid", modxse.gsdwid);
                        obj.Add("fq_xm", modxse.fq_xm);
                        obj.Add("lxdh_fq", modxse.lxdh_fq);
                        // Dates and numbers equal to the eroStandComm default sentinels count as
                        // not recorded, so their keys are left out of the object instead of being
                        // sent with the sentinel value.
                        if (modxse.fq_csrq != eroStandComm.DefaultValue.DefaultValueForNullDate) obj.Add("fq_csrq", modxse.fq_csrq);
                        obj.Add("mq_xm", modxse.mq_xm);
                        obj.Add("lxdh_mq", modxse.lxdh_mq);
                        if (modxse.mq_csrq != eroStandComm.DefaultValue.DefaultValueForNullDate) obj.Add("mq_csrq", modxse.mq_csrq);
                        // When yz2 holds a real value, csyz joins the two parts with a plus sign,
                        // for example yz 38 and yz2 3 give "38+3". Otherwise csyz carries yz
                        // alone.
                        if (modxse.yz2 != eroStandComm.DefaultValue.DefaultValueForByte) obj.Add("csyz", modxse.yz + "+" + modxse.yz2.ToString());
                        else obj.Add("csyz", modxse.yz);
                        obj.Add("yqgw", modxse.yq_gw);
                        obj.Add("yq_hb", modxse.yq_hb);
                        obj.Add("jsyy", modxse.jsyy);
                        obj.Add("zx", modxse.zx);
                        if (modxse.aspf_cs != eroStandComm.DefaultValue.DefaultValueForByte) obj.Add("aspf_cs", modxse.aspf_cs);
                        if (modxse.aspf_ch5 != eroStandComm.DefaultValue.DefaultValueForByte) obj.Add("aspf_c5", modxse.aspf_ch5);
                        if (modxse.sc != eroStandComm.DefaultValue.DefaultValueForDecimal) obj.Add("cssc", modxse.sc);
                        if (modxse.tz != eroStandComm.DefaultValue.DefaultValueForDecimal) obj.Add("cstz", modxse.tz);
                        // The boolean qxe is sent as display text, 有 for true and 无 for false,
                        // instead of as a JSON boolean.
                        obj.Add("jx", modxse.qxe ? "有" : "无");
                        // This gives "顺产" only when csqk is empty. Otherwise it gives the stored
                        // text.
                        obj.Add("csqk", string.IsNullOrEmpty(modxse.csqk) ? "顺产" : modxse.csqk);


                        //出生后的基本情况
                        ChildBasicCondition modxsejbqk = BusinessLogic.bSjetxsejbqk.GetModel(etid, currentOperator.yhid);
                        // Parent occupations and tlsc are added only when a basic-condition record
                        // exists. Otherwise those keys are simply absent.
                        if (modxsejbqk != null)
                        {
                            obj.Add("fq_zy", modxsejbqk.fq_zy);
                            obj.Add("mq_zy", modxsejbqk.mq_zy);
                            obj.Add("tlsc", modxsejbqk.tlsc);
                        }
                        // With no sjid, the form is pre-filled with the usual normal-finding
                        // answers, so a new visit starts from these values instead of blanks.
                        if (string.IsNullOrEmpty(sjid))
                        {
                            obj.Add("yqhb", "无");
                            obj.Add("jbsc", "未进行");
                            obj.Add("ot", "无");
                            obj.Add("db", "糊状");
                            obj.Add("ms", "红润");
                            obj.Add("hdbw", "无");
                            obj.Add("ywg", "未见异常");
                            obj.Add("ewg", "未见异常");
                            obj.Add("bi", "未见异常");
                            obj.Add("kq", "未见异常");
                            obj.Add("xinfei", "未见异常");
                            obj.Add("fbcz", "未见异常");
                            obj.Add("wszq", "未见异常");
                            obj.Add("szhdd", "未见异常");
                            obj.Add("jbbk", "未见异常");
                            obj.Add("ph", "未见异常");
                            obj.Add("gm", "未见异常");
                            obj.Add("xiong", "未见异常");
                            obj.Add("jz", "未见异常");
                            obj.Add("jd", "脱落");
                            obj.Add("zd", "科学喂养、生长发育、疾病预防、预防伤害、口腔保健");
                            obj.Add("fsjg", "本次访视结果未见异常");
                            obj.Add("qx", "正常");
                            obj.Add("yanl", "未见异常");
                            obj.Add("yanl_y", "未见异常");
                            obj.Add("yq_z", "未见异常");
                            obj.Add("yq_y", "未见异常");
                            obj.Add("jm", "未见异常");
                            obj.Add("jm_y", "未见异常");
                            obj.Add("jiaom", "未见异常");
                            obj.Add("jiaom_y", "未见异常");
                            obj.Add("tk", "未见异常");
                            obj.Add("tk_y", "未见异常");
                            obj.Add("swxw", "未见异常");
                            obj.Add("ywjc", "未见异常");
                            obj.Add("dyzz_z", "未见异常");
                            obj.Add("smfs", "未见异常");
                            obj.Add("hqsy", "未见异常");
                            obj.Add("hgfs_z", "未见异常");
                            obj.Add("hgfs_y", "未见异常");
                            obj.Add("dyzz_y", "未见异常");
                            obj.Add("gm_z", "未见异常");
                            obj.Add("gm_y", "未见异常");
                        }
                        else
                        {
                            //访视记录
                            HomeVisitRecord mod = BusinessLogic.FamilyFeedingService.GetModel(currentOperator.yhid, sjid);
                            if (mod != null)
                            {
                                // Merge copies every property of the serialized visit record into
                                // obj and replaces birth fields of the same name, which is why the
                                // birth values used cssc and cstz as keys. The sentinel-valued
                                // numeric fields copied in this step are rewritten below.
                                obj.Merge(JObject.Parse(JsonHelper.SerializeObject(mod)));
                                obj.Remove("scrq");

                                // JObject.Add throws when the key already exists, and the merge
                                // has just added these keys. Each one is therefore removed first,
                                // then re-added either with the real value or with an empty string
                                // when the field holds its default sentinel.
                                obj.Remove("touw");
                                if (mod.touw != eroStandComm.DefaultValue.DefaultValueForDecimal) obj.Add("touw", mod.touw);
                                else obj.Add("touw", "");
                                obj.Remove("tw");
                                if (mod.tw != eroStandComm.DefaultValue.DefaultValueForDecimal) obj.Add("tw", mod.tw);
                                else obj.Add("tw", "");
                                obj.Remove("ml");
                                if (mod.ml != eroStandComm.DefaultValue.DefaultValueForInt) obj.Add("ml", mod.ml);
                                else obj.Add("ml", "");
                                obj.Remove("hxpl");
                                if (mod.hxpl != eroStandComm.DefaultValue.DefaultValueForInt) obj.Add("hxpl", mod.hxpl);
                                else obj.Add("hxpl", "");

                                // The record fields qx_dx1 and qx_dx2 are sent under the keys qx_c
                                // and qx_k. Any qx_c or qx_k carried in by the merge is removed
                                // first.
                                obj.Remove("qx_c");
                                if (mod.qx_dx1 != eroStandComm.DefaultValue.DefaultValueForDecimal) obj.Add("qx_c", mod.qx_dx1);
                                else obj.Add("qx_c", "");
                                obj.Remove("qx_k");
                                if (mod.qx_dx2 != eroStandComm.DefaultValue.DefaultValueForDecimal) obj.Add("qx_k", mod.qx_dx2);
                                else obj.Add("qx_k", "");
                                obj.Remove("dbcs");
                                if (mod.dbcs != eroStandComm.DefaultValue.DefaultValueForByte) obj.Add("dbcs", mod.dbcs);
                                else obj.Add("dbcs", "");
                                obj.Remove("cnl");
                                if (mod.cnl != eroStandComm.DefaultValue.DefaultValueForInt) obj.Add("cnl", mod.cnl);
                                else obj.Add("cnl", "");
                                obj.Remove("cncs");
                                if (mod.cncs != eroStandComm.DefaultValue.DefaultValueForByte) obj.Add("cncs", mod.cncs);
                                else obj.Add("cncs", "");
                                obj.Remove("sc");
                                if (mod.sc != eroStandComm.DefaultValue.DefaultValueForDecimal) obj.Add("sc", mod.sc);
                                else obj.Add("sc", "");

                                obj.Remove("tz");
                                if (mod.tz != eroStandComm.DefaultValue.DefaultValueForDecimal) obj.Add("tz", mod.tz);
                                else obj.Add("tz", "");
                                obj.Remove("scrq");
                                // Looks up the live (zt=0) screening row whose dyb is sj_et_jtfs
                                // and whose dybid and etid match this visit. Only the first scid
                                // returned is used.
                                object objss = JDBGeneral.DbHelper.GetSingle("select top 1 scid from " + JDBGeneral.DbHelper._ET + ".dbo.sj_et_slsc where zt=0 and dyb='sj_et_jtfs' and dybid='" + mod.sjid + "' and etid='" + mod.etid + "' ");
                                if (objss != null)
                                {
                                    ScreeningRecord modg = BusinessLogic.HearingScreeningService.GetModel(currentOperator.yhid, objss.ToString());
                                    if (modg != null)
                                    {
                                        // slscdata holds the screening record as a JSON text
                                        // string rather than a nested object, so the client has to
                                        // parse it a second time.
                                        obj.Add("slscdata", JsonHelper.SerializeObject(modg));
                                        // The qgsc_* values are also copied to the top level of
                                        // obj. The same remove-then-add step applies, and sentinel
                                        // decimals become empty strings.
                                        obj.Remove("qgsc_se_z");
                                        if (modg.qgsc_se_z != eroStandComm.DefaultValue.DefaultValueForDecimal) obj.Add("qgsc_se_z", modg.qgsc_se_z);
                                        else obj.Add("qgsc_se_z", "");
                                        obj.Remove("qgsc_se_y");
                                        if (modg.qgsc_se_y != eroStandComm.DefaultValue.DefaultValueForDecimal) obj.Add("qgsc_se_y", modg.qgsc_se_y);
                                        else obj.Add("qgsc_se_y", "");
                                        obj.Remove("qgsc_zs");
                                        if (modg.qgsc_zs != eroStandComm.DefaultValue.DefaultValueForDecimal) obj.Add("qgsc_zs", modg.qgsc_zs);
                                        else obj.Add("qgsc_zs", "");
                                        obj.Remove("qgsc_ys");
                                        if (modg.qgsc_ys != eroStandComm.DefaultValue.DefaultValueForDecimal) obj.Add("qgsc_ys", modg.qgsc_ys);
                                        else obj.Add("qgsc_ys", "");
                                        obj.Remove("qgsc_zc");
                                        if (modg.qgsc_zc != eroStandComm.DefaultValue.DefaultValueForDecimal) obj.Add("qgsc_zc", modg.qgsc_zc);
                                        else obj.Add("qgsc_zc", "");
                                        obj.Remove("qgsc_yc");
                                        if (modg.qgsc_yc != eroStandComm.DefaultValue.DefaultValueForDecimal) obj.Add("qgsc_yc", modg.qgsc_yc);
                                        else obj.Add("qgsc_yc", "");
                                        obj.Remove("qgsc_za");
                                        if (modg.qgsc_za != eroStandComm.DefaultValue.DefaultValueForDecimal) obj.Add("qgsc_za", modg.qgsc_za);
                                        else obj.Add("qgsc_za", "");
                                        obj.Remove("qgsc_ya");
                                        if (modg.qgsc_ya != eroStandComm.DefaultValue.DefaultValueForDecimal) obj.Add("qgsc_ya", modg.qgsc_ya);
                                        else obj.Add("qgsc_ya", "");
                                    }
                                }
                                else
                                {
                                    // When no screening row exists, slscdata is the text {}. When
                                    // a row exists but no model is loaded, slscdata is left out
                                    // entirely.
                                    obj.Add("slscdata", "{}");
                                }

                            }
                        }
                    }
                }
                // Success is set only when nothing earlier has put text in strMsg. The object is
                // then serialized into _json.
                if (string.IsNullOrEmpty(strMsg))
                {
                    strCode = StatusCode._200;
                    strMsg = "数据读取成功";
                    _json.Append(JsonHelper.SerializeObject(obj));
                }
            }
            catch (Exception E)
            {
                // On any exception the message becomes strMsg and strCode keeps whatever value it
                // already held. _json gets nothing from this call.
                strMsg = JString.ReplaceAll(E.Message.ToString());
            }
            return JString.CallBackCode(strCode, strMsg, "data", _json.ToString().TrimEnd(','));
        }


        #region 产后访视表列表
        //产后访视表列表
        public string JtfsGrid()
        {
            try
            {
                // AppCheckOperator decides whether the operator may browse sj_et_jtfs. When it
                // refuses, the strCode and strMsg it sets through ref are returned unchanged and
                // no query runs.
                if (BusinessLogic.bLoginCzy.AppCheckOperator(currentOperator, "sj_et_jtfs", "browse", ref strCode, ref strMsg))
                {
                    string pk_Fields = "jtfs.sjid";
                    string tablename = string.Empty;
                    string field = string.Empty;
                    string order = "desc";
                    // The default order is newest visit date first, on jtfs.fsrq descending.
                    string sort = "jtfs.fsrq";
                    if (!string.IsNullOrEmpty(requst["page"]))
                    {
                        _pageCurrent = Convert.ToInt32(requst["page"]);
                    }
                    if (!string.IsNullOrEmpty(requst["rows"]))
                    {
                        _pageSize = Convert.ToInt32(requst["rows"]);
                        // A rows value below 1, such as 0 or a negative number, falls back to 50
                        // per page. A value that is not numeric makes Convert.ToInt32 throw, and
                        // the catch below reports the error.
                        if (_pageSize < 1)
                        {
                            _pageSize = 50;
                        }
                        if (!string.IsNullOrEmpty(requst["sortOrder"]))
                        {
                            // Only asc or desc, in any letter case, replace the default direction.
                            // Any other value keeps desc.
                            if (string.Equals(requst["sortOrder"], "asc", StringComparison.OrdinalIgnoreCase) || string.Equals(requst["sortOrder"], "desc", StringComparison.OrdinalIgnoreCase))
                            {
                                order = requst["sortOrder"];
                            }
                            string sortName = requst["sortName"];
                            // sortName is accepted only if it contains nothing but letters,
                            // digits, underscores and dots. This still allows qualified names such
                            // as jtfs.fsrq, while anything else leaves the default sort in place.
                            if (!string.IsNullOrEmpty(sortName) && Regex.IsMatch(sortName, @"^[A-Za-z0-9_.]+$"))
                            {
                                sort = sortName;
                            }
                        }
                    }


                    // Turns the page number into a 1-based inclusive row range, for example page 3
                    // with 20 rows gives rows 41 to 60. When page is missing or not above zero,
                    // rowStart and rowEnd keep their current field values.
                    if (_pageCurrent > 0)
                    {
                        rowStart = (_pageCurrent - 1) * _pageSize + 1;
                        rowEnd = _pageCurrent * _pageSize;
                    }

                    StringBuilder wheres = new StringBuilder();
                    // Every filter is appended with a leading and, so the where text begins with "
                    // and". Only live rows (zt=0) of both the visit and child tables are kept.
                    wheres.Append(" and xse.zt=0 and jtfs.zt=0");
                    if (!string.IsNullOrEmpty(requst["etid"]))
                    {
                        // Filter values here are wrapped in doubled quotes and passed through
                        // EscapeNestedSql, unlike the single-quoted literals built with EscapeSql
                        // in readJtfs.
                        wheres.Append(" and jtfs.etid =''" + EscapeNestedSql(requst["etid"]) + "'' ");
                    }
                    if (!string.IsNullOrEmpty(requst["fsrq"]))
                    {
                        // fsrq carries up to two dates separated by a comma, and either part may
                        // be empty. Splitting an empty-free value always yields at least one part,
                        // while a missing second part leaves fsrq2 empty so no upper bound is
                        // added.
                        string fsrq1 = requst["fsrq"].Split(',').Length > 0 ? requst["fsrq"].Split(',')[0] : "";
                        string fsrq2 = requst["fsrq"].Split(',').Length > 1 ? requst["fsrq"].Split(',')[1] : "";
                        if (!string.IsNullOrEmpty(fsrq1)) { wheres.Append(" and jtfs.fsrq>=''" + JString.GMTToLocal(fsrq1).ToString("yyyy-MM-dd") + "''"); }
                        // The upper bound is the day after the given end date, compared with
                        // less-than, so visits at any time on the end date itself still match.
                        if (!string.IsNullOrEmpty(fsrq2)) { wheres.Append(" and jtfs.fsrq<''" + JString.GMTToLocal(fsrq2).AddDays(1).ToString("yyyy-MM-dd") + "''"); }
                    }
                    if (!string.IsNullOrEmpty(requst["xm"]))
                    {
                        wheres.Append(" and xse.xm=''" + EscapeNestedSql(requst["xm"]) + "'' ");
                    }
                    if (!string.IsNullOrEmpty(requst["mq_xm"]))
                    {
                        wheres.Append(" and xse.mq_xm=''" + EscapeNestedSql(requst["mq_xm"]) + "'' ");
                    }

                    if (!string.IsNullOrEmpty(requst["fsys"]))
                    {
                        wheres.Append(" and jtfs.fsys=''" + EscapeNestedSql(requst["fsys"]) + "'' ");
                    }
                    // The unit filters form one bracketed OR group that exists only when jddwid is
                    // given. For example, jddwid A with fsdwid B adds and ( jbzl.jdyyid = ''A'' or
                    // jtfs.fsdwid = ''B''). gsdwid or fsdwid sent without jddwid are ignored.
                    if (!string.IsNullOrEmpty(requst["jddwid"]))
                    {
                        wheres.Append(" and ( jbzl.jdyyid = ''" + EscapeNestedSql(requst["jddwid"]) + "''");
                        if (!string.IsNullOrEmpty(requst["gsdwid"]))
                        {
                            wheres.Append(" or  xse.gsdwid = ''" + EscapeNestedSql(requst["gsdwid"]) + "''");
                        }
                        if (!string.IsNullOrEmpty(requst["fsdwid"]))
                        {
                            wheres.Append(" or  jtfs.fsdwid = ''" + EscapeNestedSql(requst["fsdwid"]) + "''");
                        }
                        wheres.Append(")");
                    }
                    // The area filters follow the same pattern, with gsd_dqid opening the OR
                    // group. hkdz_dqid and jtzz_dqid only widen that group and are ignored without
                    // gsd_dqid.
                    if (!string.IsNullOrEmpty(requst["gsd_dqid"]))
                    {
                        wheres.Append(" and ( xse.gsd_dqid = ''" + EscapeNestedSql(requst["gsd_dqid"]) + "''");
                        if (!string.IsNullOrEmpty(requst["hkdz_dqid"]))
                        {
                            wheres.Append(" or  xse.hkdz_dqid = ''" + EscapeNestedSql(requst["hkdz_dqid"]) + "''");
                        }
                        if (!string.IsNullOrEmpty(requst["jtzz_dqid"]))
                        {
                            wheres.Append(" or  jbzl.jtzz_dqid = ''" + EscapeNestedSql(requst["jtzz_dqid"]) + "''");
                        }
                        wheres.Append(")");
                    }
                    // The inner joins drop any visit whose child row or jbzl row is missing or not
                    // live.
                    tablename = " " + JDBGeneral.DbHelper._ET + ".dbo.sj_et_jtfs jtfs " + " inner join " + JDBGeneral.DbHelper._ET + ".dbo.sj_et_xse xse on xse.etid=jtfs.etid and xse.zt=0 " + " inner join " + JDBGeneral.DbHelper._ET + ".dbo.sj_etbj_jbzl jbzl on jbzl.etid=xse.etid and jbzl.zt=0" +
                           "left join " + JDBGeneral.DbHelper._ET + ".dbo.sj_et_tzda tzda on tzda.etid = xse.etid and tzda.zt=0";
                    // The child's name, mother's name, sex and birth date come before every visit
                    // column. pk_Fields names jtfs.sjid as the paging key.
                    field = " xse.xm,xse.mq_xm,xse.xb,xse.csrq,jtfs.*";
                    DataSet ds = JDBGeneral.JImportData.JGetDataSet(pk_Fields, tablename, field, rowStart, rowEnd, sort, order, wheres.ToString());
                    ds.Dispose();
                    // The result goes into _json in grid form through JString.DataSetToDataGrid.
                    // The final TrimEnd removes any trailing comma before the reply is wrapped.
                    _json.Append(JString.DataSetToDataGrid(ds));
                    strCode = StatusCode._200;
                    strMsg = "数据获取成功";
                }
            }
            catch (Exception E)
            {
                strMsg = JString.ReplaceAll(E.Message);
            }
            return JString.CallBackCode(strCode, strMsg, "data", _json.ToString().TrimEnd(','));
        }
        #endregion


    }
}
