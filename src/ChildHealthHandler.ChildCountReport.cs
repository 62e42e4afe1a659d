/*
 * Builds and runs SQL for a per-unit child count report, split by age 0 to 14 and by sex, and
 * returns the result in one JSON callback. Request values from requst become three WHERE
 * fragments: _tjtj for live counts over the child collection tables, _tjtj1 for reading stored
 * report rows, and _tjtj2 for the region summary. The pair of type and ff selects the work: count
 * live per unit, read stored rows, lock or unlock them, save posted rows, or sum stored rows by
 * region level. Each path writes into the shared fields _json, strCode and strMsg, which the final
 * CallBackCode call returns. Rows produced by the live count carry the filter values they were
 * built with, so saving them back keeps the same keys that later queries and summaries filter on.
 */
using System;
using System.Text;
using System.Collections;
using System.Collections.Generic;
using System.Data;
using JGeneral;
using JDBGeneral;
using BusinessLogic;
using DataModels;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

/// <summary>
/// 救治汇总数据查询,数据已知数据统计
/// </summary>
namespace AppEtbj
{
    public partial class ChildHealthHandler
    {
        /// <summary>
        /// 二测四查数据统计
        /// </summary>
        /// <returns></returns>
        public string ProcessReportRequest()
        {
            // Any exception, from JSON parsing, a missing JSON key or a failed query, lands in the
            // catch below and becomes the returned message.
            try
            {
                string stlx = requst["tjlx"]; //统计类型

                // The raw region value is only checked here for emptiness; the value actually used
                // is resolved through RegionBusiness.GetDqid below.
                string dqid = requst["gsd_arrdqid"];  //地区ID 
                //定制参数信息

                string glzt = requst["glzt"];  //管理状态
                string etly = requst["etly"];  //数据来源
                string tzja = requst["tzja"];  //结案情况
                string hklb = requst["hklb"];//户口类别

                string nlms = requst["nlms"];//年龄描述
                string bblx = requst["bblx"]; //月报类型
                string bbnf = requst["bbnf"];//年份
                string yf = requst["yf"];//月份

                string gsdxd =requst["gsdxd"];//筛查单位管辖范围
                string zrys = requst["zrys"];//责任医生
                string hzfs=requst["hzfs"];//行政区划，省，市，县，乡，村，网格，单位

                // _qs holds the single SQL statement built by whichever branch runs; al collects
                // update statements that are run together as one batch.
                StringBuilder _qs = new StringBuilder();
                ArrayList al = new ArrayList();
                string SqlStr = string.Empty;
                string _htjs = string.Empty;
                // _tjtj uses the aliases xse and tzda of the live child tables and is used only by
                // the live count.
                StringBuilder _tjtj = new StringBuilder();//数据统计条件
                // _tjtj1 filters the stored table sj_etbj_bb_ets (alias ets) for the stored-row
                // query.
                StringBuilder _tjtj1 = new StringBuilder();//数据查询条件
                // _tjtj2 is used by the summary query, where the joined region table is aliased
                // xzdq.
                StringBuilder _tjtj2 = new StringBuilder();//数据生成条件

                // strMsg is a shared field, and the save path checks whether it is empty before
                // writing each row, so it has to start empty on every request.
                strMsg = string.Empty;
                DataSet ds = new DataSet();

                if (!string.IsNullOrEmpty(dqid))
                {
                    // The resolved region code is cut to a shorter prefix when its trailing digits
                    // are zeros, so that the LIKE filters below match every code under that
                    // region.
                    dqid = RegionBusiness.GetDqid(requst["gsd_arrdqid"]);//地区ID  

                    // Remove(2, Length - 2) keeps only the first two characters, for example
                    // "370000" becomes "37"; the next test then checks the shortened value.
                    if (dqid.Substring(dqid.Length - 4) == "0000")//地区ID最后四位都是0000
                    {
                        dqid = dqid.Remove(2, dqid.Length - 2);
                    }
                    // Keeps only the first four characters, for example "370100" becomes "3701".
                    // For "370102" neither test matches and the full code stays as the prefix.
                    if (dqid.Substring(dqid.Length - 2) == "00")//地区ID最后两位都是00
                    {
                        dqid = dqid.Remove(4, dqid.Length - 4);
                    }
                }



                // Type and ff together choose the branch further down; any Type other than the two
                // handled values only sets an error message.
                string Type = requst["type"];
                string ffs = requst["ff"];



                // The same region prefix limits the live count by the child's unit region
                // (xse.gsd_dqid) and the summary by the unit's administrative region (xzdq.dqid).
                _tjtj.Append("  and xse.gsd_dqid like '" + SqlSafe(dqid) + "%' ");
                _tjtj2.Append(" and xzdq.dqid like '" + SqlSafe(dqid) + "%' ");


                // Annual reports are stored with month "0". Because yf is then not empty, the
                // month condition is still added, so annual and monthly rows never mix.
                if (bblx == "nbb")//年报表时月份置为0
                {
                    yf = "0";

                }


                //管理状态
                if (!string.IsNullOrEmpty(requst["glzt"]))
                {
                    // "不限" means no filter. Any other value must equal tzda.ly. Because tzda is
                    // left joined, this WHERE condition drops children that have no matching tzda
                    // row.
                    if (requst["glzt"] != "不限")
                    {
                        _tjtj.Append(" and tzda.ly='" + SqlSafe(requst["glzt"]) + "'");
                    }
                }
                //数据来源
                if (!string.IsNullOrEmpty(requst["etly"]))
                {
                    if (requst["etly"] != "不限")
                    {
                        // The posted value itself is not used. Any non-empty value other than "不限"
                        // selects stored rows whose sjly is "tzda", which is the constant the live
                        // count writes.
                        _tjtj1.Append(" and ets.sjly='tzda'");
                    }
                   
                }


                //结案情况
                if (tzja == "未结案")
                {
                    // The live tables keep the closed flag as 0 or 1, while stored report rows
                    // keep the text that was selected, so each fragment gets its own form of the
                    // same choice.
                    _tjtj.Append(" and tzda.ja=0");
                    _tjtj1.Append(" and ja='未结案'");
                    _tjtj2.Append(" and ja='未结案'");
                }
                else if (tzja == "已结案")
                {
                    _tjtj.Append(" and tzda.ja=1");
                    _tjtj1.Append(" and ja='已结案'");
                    _tjtj2.Append(" and ja='已结案'");
                }
                else if (tzja == "不限")
                {
                    // With "不限" the live data is not filtered, but stored rows are matched on the
                    // literal "不限", which is the value the live count writes into ja.
                    _tjtj1.Append(" and ja='不限'");
                    _tjtj2.Append(" and ja='不限'");
                }



                //户口类别
                switch (hklb)
                {
                    // Each case filters stored rows by the hklb code and the live data by the
                    // prefix of the child's household region code, taken from the first 2, 4 or 6
                    // characters of the operator's dqid. For example, with operator dqid "370102…"
                    // the prefixes are "37", "3701" and "370102". This case keeps household codes
                    // that start with the 6-character prefix. The operator dqid must have at least
                    // six characters.
                    case "bxian":
                        _tjtj1.Append(" and hklb='bxian'");
                        _tjtj2.Append(" and hklb='bxian'");
                        _tjtj.Append(" and xse.hkdz_dqid like '" + currentOperator.dqid.Substring(0, 6) + "%'");
                        break;
                    // Keeps household codes inside the 2-character prefix but outside the
                    // 6-character prefix; the bsewx case below builds the same live filter.
                    case "wxian":
                        _tjtj1.Append(" and hklb='wxian'");
                        _tjtj2.Append(" and hklb='wxian'");
                        _tjtj.Append(" and (xse.hkdz_dqid like '" + currentOperator.dqid.Substring(0, 2) + "%' and xse.hkdz_dqid not like '" + currentOperator.dqid.Substring(0, 6) + "%') ");
                        break;
                    case "bsewx":
                        _tjtj1.Append(" and hklb='bsewx'");
                        _tjtj2.Append(" and hklb='bsewx'");
                        _tjtj.Append(" and (xse.hkdz_dqid like '" + currentOperator.dqid.Substring(0, 2) + "%' and  xse.hkdz_dqid not like '" + currentOperator.dqid.Substring(0, 6) + "%')");
                        break;
                    // Keeps household codes outside the 2-character prefix.
                    case "wseng"://非本省
                        _tjtj1.Append(" and hklb='wseng'");
                        _tjtj2.Append(" and hklb='wseng'");
                        _tjtj.Append(" and xse.hkdz_dqid not like '" + currentOperator.dqid.Substring(0, 2) + "%'");
                        break;

                    // The 4-character prefix already implies the 2-character one, so this keeps
                    // codes that start with, for example, "3701".
                    case "bshi":
                        _tjtj1.Append(" and hklb='bshi'");
                        _tjtj2.Append(" and hklb='bshi'");
                        _tjtj.Append(" and (xse.hkdz_dqid like '" + currentOperator.dqid.Substring(0, 2) + "%' and xse.hkdz_dqid  like '" + currentOperator.dqid.Substring(0, 4) + "%') ");
                        break;
                    // Keeps codes inside the 2-character prefix but outside the 4-character
                    // prefix; the bsws case builds the same live filter.
                    case "wshi":
                        _tjtj1.Append(" and hklb='wshi'");
                        _tjtj2.Append(" and hklb='wshi'");
                        _tjtj.Append(" and (xse.hkdz_dqid like '" + currentOperator.dqid.Substring(0, 2) + "%' and xse.hkdz_dqid not like '" + currentOperator.dqid.Substring(0, 4) + "%') ");
                        break;
                    // Keeps codes inside the 4-character prefix but outside the 6-character
                    // prefix.
                    case "bswx":
                        _tjtj1.Append(" and hklb='bswx'");
                        _tjtj2.Append(" and hklb='bswx'");
                        _tjtj.Append(" and (xse.hkdz_dqid like '" + currentOperator.dqid.Substring(0, 2) + "%' and xse.hkdz_dqid  like '" + currentOperator.dqid.Substring(0, 4) + "%' and xse.hkdz_dqid not  like '" + currentOperator.dqid.Substring(0, 6) + "%') ");
                        break;
                    case "bsws":
                        _tjtj1.Append(" and hklb='bsws'");
                        _tjtj2.Append(" and hklb='bsws'");
                        _tjtj.Append(" and (xse.hkdz_dqid like '" + currentOperator.dqid.Substring(0, 2) + "%' and xse.hkdz_dqid not like '" + currentOperator.dqid.Substring(0, 4) + "%')");
                        break;
                    // "不限" is stored as "all" in report rows, matching what the save path writes
                    // for new rows, so only the stored-row fragments get a condition here. Any
                    // hklb value not listed adds no condition anywhere.
                    case "不限":
                        _tjtj1.Append(" and hklb='all'");
                        _tjtj2.Append(" and hklb='all'");
                        break;
                }


                //年龄阶段
                if (!string.IsNullOrEmpty(requst["nlms"]))
                {
                    // Like etly, only the presence of the value counts: stored rows are limited to
                    // nlms "tznl", the constant the live count writes.
                    _tjtj1.Append(" and ets.nlms='tznl'");
                }
                //筛查单位管辖范围
                if (!string.IsNullOrEmpty(requst["gsdxd"]))
                {
                    // Stored rows are limited to gsdxd "all", the constant both the live count and
                    // new saved rows use.
                    _tjtj1.Append(" and ets.gsdxd='all'");
                }

                //责任医生
                if (!string.IsNullOrEmpty(requst["zrys"]))
                {
                    // Applies only to the live count and, like glzt, needs a matching tzda row.
                    _tjtj.Append(" and tzda.zrys='" + SqlSafe(requst["zrys"]) + "'");
                }



                //----------统计数据查询条件-----

                #region 统计条件生成

                string date = string.Empty;
                string xqdw;//选中的地区获取到的参数    
                string qxdw;//去除外界地区获取到的参数
                string strdwid = string.Empty;
                string strdwid2 = string.Empty;


                // Both values are JSON arrays of objects, and each object must have a "value" key.
                // Values from both arrays are put into one IN list rather than being subtracted.
                xqdw = requst["xqdw"];//需要查询的地区，不包括去除的区域
                qxdw = requst["qxdw"];//需要去除的地区


                // Nothing is filtered by unit unless xqdw is present. If it is absent, qxdw is
                // ignored even when it has entries. If xqdw is "[]", the list is built from qxdw
                // alone.
                if (!string.IsNullOrEmpty(xqdw))
                {
                    JArray jsonArray = JArray.Parse(xqdw);
                    if (jsonArray.Count > 0 || (!string.IsNullOrEmpty(qxdw) && JArray.Parse(qxdw).Count > 0))
                    {
                        // strdwid filters live children by their unit id. strdwid2 filters stored
                        // rows by ets.dqid, which holds a unit id because the live count writes
                        // dwdm.dwid into dqid.
                        strdwid += " and xse.gsdwid in ("; //与地区ID关联的查询条件
                        strdwid2 += " and ets.dqid in (";//与填报单位关联的查询条件


                        // Example: xqdw [{"value":"A"},{"value":"B"}] and qxdw [{"value":"C"}]
                        // give " and xse.gsdwid in ('A','B','C')" and the same list for ets.dqid.
                        for (int i = 0; i < jsonArray.Count; i++)
                        {
                            JObject jo = (JObject)JsonConvert.DeserializeObject(jsonArray[i].ToString());
                            if (!string.IsNullOrEmpty(jo["value"].ToString()))
                            {
                                // Whether a comma is added depends on the position in the array,
                                // so the first element goes in without a leading comma.
                                if (i == 0)
                                {
                                    strdwid += "'" + SqlSafe(jo["value"].ToString()) + "'";
                                    strdwid2 += "'" + SqlSafe(jo["value"].ToString()) + "'";
                                }
                                else
                                {
                                    strdwid += ",'" + SqlSafe(jo["value"].ToString()) + "'";
                                    strdwid2 += ",'" + SqlSafe(jo["value"].ToString()) + "'";
                                }
                            }
                        }

                        if (!string.IsNullOrEmpty(qxdw))
                        {
                            JArray jsonArray1 = JArray.Parse(qxdw);
                            if (jsonArray1.Count > 0)
                            {
                                for (int i = 0; i < jsonArray1.Count; i++)
                                {
                                    JObject jo = (JObject)JsonConvert.DeserializeObject(jsonArray1[i].ToString());
                                    if (!string.IsNullOrEmpty(jo["value"].ToString()))
                                    {
                                        // A qxdw entry needs a leading comma unless it is the very
                                        // first entry of the whole list, which happens only when
                                        // xqdw contributed no elements.
                                        if (i == 0 && jsonArray.Count == 0)
                                        {
                                            strdwid += "'" + SqlSafe(jo["value"].ToString()) + "'";
                                            strdwid2 += "'" + SqlSafe(jo["value"].ToString()) + "'";
                                        }
                                        else
                                        {
                                            strdwid += ",'" + SqlSafe(jo["value"].ToString()) + "'";
                                            strdwid2 += ",'" + SqlSafe(jo["value"].ToString()) + "'";
                                        }
                                    }
                                }
                            }
                        }
                        // The list is closed here, after both arrays have been added.
                        strdwid += ")";
                        strdwid2 += ")";
                    }
                }

                #endregion



                // "数据生成" works on per-unit report rows: it computes them live, reads stored ones,
                // locks or unlocks them, or saves them.
                if (Type == "数据生成")
                {
                    if (ffs == "数据查询")
                    {
                      
                        // Stored rows are matched on the report type, and on the month when one is
                        // given, using the same values the save path writes into bblx and yf.
                        _tjtj1.Append(" and bblx='" + SqlSafe(bblx) + "'");

                        //月份不为空则添加月份条件
                        if (!string.IsNullOrEmpty(yf))
                        {
                            _tjtj1.Append(" and yf='" + SqlSafe(yf) + "'");
                        }              
                        
                        // Reads stored report rows, with both filter fragments and the unit list
                        // applied. Only the age columns nl00 to nl06 and the totals are selected.
                        _qs.Append(" select ");
                        _qs.Append(" sjid,dl,dqid,dqmc,dqfhmc,dqdm,hklb,glzt,ja,nlms,sjly,bblx,nf,yf,nlfw,gsdxd, ");
                        _qs.Append(" hj,hj_n,hj_v,hj_bm, ");
                        _qs.Append(" nl00,nl00_n,nl00_v,nl00_bm,nl01,nl01_n,nl01_v,nl01_bm,nl02,nl02_n,nl02_v,nl02_bm,");
                        _qs.Append(" nl03,nl03_n,nl03_v,nl03_bm,");
                        _qs.Append(" nl04,nl04_n,nl04_v,nl04_bm,nl05,nl05_n,nl05_v,nl05_bm,nl06,nl06_n,nl06_v,nl06_bm   ");           
                        _qs.Append(" from " + DbHelper._ET + ".dbo.sj_etbj_bb_ets ets ");
                        _qs.Append(" where 1=1 " + _tjtj1.ToString() + strdwid2 + "");
                
                        // DataTableToDataGrid turns the first result table into grid JSON, which
                        // is appended to the shared _json buffer and returned at the end.
                        _json.Append(JGeneral.JString.DataTableToDataGrid(DbHelper.Query(_qs.ToString()).Tables[0]));
                        strCode = JGeneral.StatusCode._200; strMsg = "数据查询成功！";
                      



                    }


                    //===========================数据统计============================
                    else if (ffs == "数据统计")
                    {
                        // Produces one row per unit, shaped like a stored report row: sjid is
                        // empty, dl is "dw" and dqid holds the unit id. An empty sjid makes the
                        // save path treat a row posted back from this grid as new.
                        _qs.Append(" select '' as  sjid, 'dw' as dl,dwdm.dwid as dqid,dwdm.mc as dqmc,");
                        // The request's hklb, glzt and ja values are echoed as constant columns,
                        // so a saved row keeps the filter values it was counted under and later
                        // filters on stored rows match it.
                        _qs.Append(" dwdm.mc as dqfhmc,dwdm.dwid as dqdm," + "'" + SqlSafe(hklb) + "'" + " as hklb, " + "'" + SqlSafe(glzt) + "'" + "  as glzt, ");
                        _qs.Append(" " + "'" + SqlSafe(tzja) + "'" + "as ja," + "'" + "tznl" + "'" + " as nlms," + "'" + "tzda" + "'" + " as sjly, ");
                        // yf here is already "0" for annual reports, because of the earlier
                        // override.
                        _qs.Append(" " + "'" + SqlSafe(bblx) +"'"+" as bblx,"+"'"+SqlSafe(bbnf)+"'"+" as nf,"+"'"+SqlSafe(yf)+"'"+" as yf,'7' as nlfw,'all' as gsdxd,   ");
                        //总计
                        _qs.Append(" count(distinct xse.etid) as hj,count(distinct case when xse.xb='男' then xse.etid end  ) as hj_n,count(distinct case when xse.xb='女' then xse.etid end  ) as hj_v, count(distinct case when xse.xb is null then xse.etid end  ) as hj_bm, ");
                        //0岁
                        _qs.Append(" count(distinct case when jbzl.nl=0 then  xse.etid end ) as nl00,count(distinct case when jbzl.nl=0 and xse.xb='男' then xse.etid end  ) as nl00_n,count(distinct case when jbzl.nl=0 and xse.xb='女' then xse.etid end  ) as nl00_v, count(distinct case when jbzl.nl=0 and xse.xb is null then xse.etid end  ) as nl00_bm,  ");
                        //1岁
                        _qs.Append(" count(distinct case when jbzl.nl=1 then  xse.etid end ) as nl01,count(distinct case when jbzl.nl=1 and xse.xb='男' then xse.etid end  ) as nl01_n,count(distinct case when jbzl.nl=1 and xse.xb='女' then xse.etid end  ) as nl01_v, count(distinct case when jbzl.nl=1 and  xse.xb is null then xse.etid end  ) as nl01_bm, ");
                        //2岁
                        _qs.Append(" count(distinct case when jbzl.nl=2 then  xse.etid end ) as nl02,count(distinct case when jbzl.nl=2 and xse.xb='男' then xse.etid end  ) as nl02_n,count(distinct case when jbzl.nl=2 and xse.xb='女' then xse.etid end  ) as nl02_v, count(distinct case when jbzl.nl=2 and  xse.xb is null then xse.etid end  ) as nl02_bm, ");
                        //3岁
                        _qs.Append(" count(distinct case when jbzl.nl=3 then  xse.etid end ) as nl03,count(distinct case when jbzl.nl=3 and xse.xb='男' then xse.etid end  ) as nl03_n,count(distinct case when jbzl.nl=3 and xse.xb='女' then xse.etid end  ) as nl03_v, count(distinct case when jbzl.nl=3 and  xse.xb is null then xse.etid end  ) as nl03_bm, ");
                        //4岁
                        _qs.Append(" count(distinct case when jbzl.nl=4 then  xse.etid end ) as nl04,count(distinct case when jbzl.nl=4 and xse.xb='男' then xse.etid end  ) as nl04_n,count(distinct case when jbzl.nl=4 and xse.xb='女' then xse.etid end  ) as nl04_v, count(distinct case when jbzl.nl=4 and  xse.xb is null then xse.etid end  ) as nl04_bm, ");
                        //5岁
                        _qs.Append(" count(distinct case when jbzl.nl=5 then  xse.etid end ) as nl05,count(distinct case when jbzl.nl=5 and xse.xb='男' then xse.etid end  ) as nl05_n,count(distinct case when jbzl.nl=5 and xse.xb='女' then xse.etid end  ) as nl05_v, count(distinct case when jbzl.nl=5 and  xse.xb is null then xse.etid end  ) as nl05_bm, ");
                        //6岁
                        _qs.Append(" count(distinct case when jbzl.nl=6 then  xse.etid end ) as nl06,count(distinct case when jbzl.nl=6 and xse.xb='男' then xse.etid end  ) as nl06_n,count(distinct case when jbzl.nl=6 and xse.xb='女' then xse.etid end  ) as nl06_v, count(distinct case when jbzl.nl=6 and  xse.xb is null then xse.etid end  ) as nl06_bm, ");
                        //7岁
                        _qs.Append(" count(distinct case when jbzl.nl=7 then  xse.etid end ) as nl07,count(distinct case when jbzl.nl=7 and xse.xb='男' then xse.etid end  ) as nl07_n,count(distinct case when jbzl.nl=7 and xse.xb='女' then xse.etid end  ) as nl07_v, count(distinct case when jbzl.nl=7 and  xse.xb is null then xse.etid end  ) as nl07_bm, ");
                        //8岁
                        _qs.Append(" count(distinct case when jbzl.nl=8 then  xse.etid end ) as nl08,count(distinct case when jbzl.nl=8 and xse.xb='男' then xse.etid end  ) as nl08_n,count(distinct case when jbzl.nl=8 and xse.xb='女' then xse.etid end  ) as nl08_v, count(distinct case when jbzl.nl=8 and  xse.xb is null then xse.etid end  ) as nl08_bm, ");
                        //9岁
                        _qs.Append(" count(distinct case when jbzl.nl=9 then  xse.etid end ) as nl09,count(distinct case when jbzl.nl=9 and xse.xb='男' then xse.etid end  ) as nl09_n,count(distinct case when jbzl.nl=9 and xse.xb='女' then xse.etid end  ) as nl09_v, count(distinct case when jbzl.nl=9 and  xse.xb is null then xse.etid end  ) as nl09_bm, ");
                        //10岁
                        _qs.Append(" count(distinct case when jbzl.nl=10 then  xse.etid end ) as nl10,count(distinct case when jbzl.nl=10 and xse.xb='男' then xse.etid end  ) as nl10_n,count(distinct case when jbzl.nl=10 and xse.xb='女' then xse.etid end  ) as nl10_v, count(distinct case when jbzl.nl=10 and  xse.xb is null then xse.etid end  ) as nl10_bm, ");
                        //11岁
                        _qs.Append(" count(distinct case when jbzl.nl=11 then  xse.etid end ) as nl11,count(distinct case when jbzl.nl=11 and xse.xb='男' then xse.etid end  ) as nl11_n,count(distinct case when jbzl.nl=11 and xse.xb='女' then xse.etid end  ) as nl11_v, count(distinct case when jbzl.nl=11 and  xse.xb is null then xse.etid end  ) as nl11_bm, ");
                        //12岁
                        _qs.Append(" count(distinct case when jbzl.nl=12 then  xse.etid end ) as nl12,count(distinct case when jbzl.nl=12 and xse.xb='男' then xse.etid end  ) as nl12_n,count(distinct case when jbzl.nl=12 and xse.xb='女' then xse.etid end  ) as nl12_v, count(distinct case when jbzl.nl=12 and  xse.xb is null then xse.etid end  ) as nl12_bm, ");
                        //13岁
                        _qs.Append(" count(distinct case when jbzl.nl=13 then  xse.etid end ) as nl13,count(distinct case when jbzl.nl=13 and xse.xb='男' then xse.etid end  ) as nl13_n,count(distinct case when jbzl.nl=13 and xse.xb='女' then xse.etid end  ) as nl13_v, count(distinct case when jbzl.nl=13 and  xse.xb is null then xse.etid end  ) as nl13_bm, ");
                        //14岁
                        _qs.Append(" count(distinct case when jbzl.nl=14 then  xse.etid end ) as nl14,count(distinct case when jbzl.nl=14 and xse.xb='男' then xse.etid end  ) as nl14_n,count(distinct case when jbzl.nl=14 and xse.xb='女' then xse.etid end  ) as nl14_v, count(distinct case when jbzl.nl=14 and  xse.xb is null then xse.etid end  ) as nl14_bm ");
                        // Each column is a count of distinct child ids. hj is all children in the
                        // group, the _n and _v columns split by xb, _bm counts a null xb, and each
                        // nlNN column uses jbzl.nl. For example, a unit with a boy aged 0, a girl
                        // aged 0 and a child of unknown sex aged 2 gives hj 3, hj_n 1, hj_v 1,
                        // hj_bm 1, nl00 2 and nl02 1.
                        _qs.Append(" from " + DbHelper._ET + ".dbo.sj_et_xse xse "); //婴幼儿数据采集表（含儿童入户调查、儿童眼病专项病例，儿童眼病专项筛查
                        // The inner join keeps only children that have a jbzl record with zt 0 and
                        // whose own zt is 0, so every counted child has an age value.
                        _qs.Append(" inner join " + DbHelper._ET + ".dbo.sj_etbj_jbzl jbzl on xse.etid=jbzl.etid and jbzl.zt=0 and xse.zt=0 ");
                        _qs.Append(" left join " + DbHelper._ET + ".dbo.sj_et_tzda tzda on xse.etid=tzda.etid and tzda.zt=0 and xse.zt=0 ");
                        // Because the unit table is left joined, children whose gsdwid has no unit
                        // row with zt 0 are grouped together under a null unit id and name.
                        _qs.Append(" left join " + DbHelper._DM + ".dbo.dm_xtgl_dwdm  dwdm on dwdm.dwid=xse.gsdwid and dwdm.zt=0   ");
                        // Grouping by unit id and name gives one row per unit, and the constant
                        // columns are the same on every row.
                        _qs.Append(" where 1=1  " + _tjtj.ToString() + strdwid + " group  by dwdm.dwid,dwdm.mc ");

                        _json.Append(JGeneral.JString.DataTableToDataGrid(DbHelper.Query(_qs.ToString()).Tables[0]));   
                        strCode = JGeneral.StatusCode._200; strMsg = "数据统计成功！";                          

                    }
                    //===========================数据锁定==========================
                    else if (ffs == "数据锁定")
                    {
                        // data is a JSON array of objects carrying sjid. Each found row has its
                        // lock state flipped, and all updates run together after the loop.
                        string postData = requst["data"];
                        JArray jsonArray = JArray.Parse(postData);
                        for (int i = 0; i < jsonArray.Count; i++)
                        {
                            JObject jo = (JObject)JsonConvert.DeserializeObject(jsonArray[i].ToString());
                            // An object without an "sjid" key makes ToString throw, and the outer
                            // catch returns that error.
                            if (!string.IsNullOrEmpty(jo["sjid"].ToString()))
                            {
                                // The row is looked up by sjid and the operator's yhid; when
                                // nothing is found the item is skipped.
                                ReportRecord bb_ets = bSjetbjbbets.GetModel(jo["sjid"].ToString(), currentOperator.yhid);
                                if(bb_ets != null)
                                {
                                    // Unlocking clears the lock operator and resets the level and
                                    // time to the defaults from DefaultValue. Locking records the
                                    // current time, the operator's ryid and the operator's level.
                                    if (bb_ets.sd)
                                    {
                                        bb_ets.sd = false;
                                        bb_ets.sdczyid = "";
                                        bb_ets.sdczyjb = eroStandComm.DefaultValue.DefaultValueForByte;
                                        bb_ets.sdsj = eroStandComm.DefaultValue.DefaultValueForNullDate;
                                    }
                                    else
                                    {
                                        bb_ets.sd = true;
                                        bb_ets.sdsj = DateTime.Now;
                                        bb_ets.sdczyid = currentOperator.ryid;
                                        bb_ets.sdczyjb = currentOperator.czyjb;
                                    }
                                    // Every GetModel read happens before any update runs, so an
                                    // sjid sent twice produces two identical toggles from the same
                                    // starting state.
                                    al.Add(bSjetbjbbets.UpdateSql(bb_ets));
                                }
                            }
                        }
                        // The batch is passed to ExecuteSqlTran only when ExecuteSqlTranVal
                        // returns true. If it returns false, strMsg holds whatever it wrote
                        // through ref, and strCode is not set here.
                        if (DbHelper.ExecuteSqlTranVal(al, ref strMsg))
                        {
                            DbHelper.ExecuteSqlTran(al);
                            strCode = JGeneral.StatusCode._200; strMsg = "数据锁定/解锁成功";
                        }

                    }
                    //===========================数据保存==========================                   
                    else if (ffs == "数据保存")
                    {
                        // data is a JSON list of ReportRecord rows. Rows with an sjid update that
                        // stored row. Rows without one are matched to an existing unit row for the
                        // same period, or else are created.
                        string postData = requst["data"];
                        if (!string.IsNullOrEmpty(postData))
                        {
                            List<ReportRecord> sj_etbj = Newtonsoft.Json.JsonConvert.DeserializeObject<List<ReportRecord>>(postData);
                            foreach (ReportRecord tejl in sj_etbj)
                            {
                                bool isadd = false;
                                // For an existing row, identity and filter columns such as bblx,
                                // dqid, hklb, ja, nf and yf are copied from the stored record, so
                                // only the posted count columns change. Operator fields and
                                // timestamps are refreshed.
                                if (!string.IsNullOrEmpty(tejl.sjid))
                                {
                                    // The fields of the result are read directly, so the sjid has
                                    // to exist for this yhid.
                                    ReportRecord sj = bSjetbjbbets.GetModel(tejl.sjid, currentOperator.yhid);
                                    if (!sj.sd)
                                    {
                                        tejl.yhid = currentOperator.yhid;
                                        tejl.bblx = sj.bblx;
                                        tejl.dqid = sj.dqid;
                                        tejl.dqmc = sj.dqmc;
                                        tejl.dqfhmc = sj.dqfhmc;
                                        tejl.dqdm = sj.dqdm;
                                        tejl.hklb = sj.hklb;
                                        tejl.glzt = sj.glzt;
                                        tejl.dl = sj.dl;
                                        tejl.nf = sj.nf;
                                        tejl.yf = sj.yf;
                                        tejl.gsdxd = sj.gsdxd;
                                        tejl.ja = sj.ja;
                                        tejl.nlms = sj.nlms;
                                        tejl.sjly = sj.sjly;
                                        tejl.dwid = currentOperator.dwid;
                                        tejl.zt = 0;
                                        tejl.tjsj = DateTime.Now;
                                        tejl.cjsj = DateTime.Now;
                                        tejl.cjczyxm = currentOperator.xm;
                                        isadd = false;
                                    }
                                    else
                                    {
                                        // Once strMsg holds a lock message, the check before the
                                        // write fails for this row and for every later row in the
                                        // same request.
                                        strMsg = "已锁定数据,不能更改";
                                    }
                                }
                                else
                                {
                                    // Looks for an active unit row with the same unit id, report
                                    // type, year and month, so that saving a freshly computed grid
                                    // twice updates the row instead of adding a second one.
                                    object ob = DbHelper.GetSingle("select top 1 sjid from " + DbHelper._ET + ".dbo.sj_etbj_bb_ets where dqid='" + SqlSafe(tejl.dqid) + "' and bblx='" + SqlSafe(bblx) + "' and nf='" + SqlSafe(bbnf) + "' and yf='" + SqlSafe(yf) + "' and dl='dw' and zt=0");
                                    if (ob != null)
                                    {
                                        ReportRecord sj = bSjetbjbbets.GetModel(ob.ToString(), currentOperator.yhid);
                                        if (!sj.sd)
                                        {
                                            // The matched row's sjid and stored keys are used, so
                                            // the save becomes an update of that row.
                                            tejl.sjid = sj.sjid;
                                            tejl.yhid = currentOperator.yhid;
                                            tejl.bblx = sj.bblx;
                                            tejl.dqid = sj.dqid;
                                            tejl.dqmc = sj.dqmc;
                                            tejl.dqfhmc = sj.dqfhmc;
                                            tejl.dqdm = sj.dqdm;
                                            tejl.hklb = sj.hklb;
                                            tejl.glzt = sj.glzt;
                                            tejl.dl = sj.dl;
                                            tejl.nf = sj.nf;
                                            tejl.yf = sj.yf;
                                            tejl.gsdxd = sj.gsdxd;
                                            tejl.ja = sj.ja;
                                            tejl.nlms = sj.nlms;
                                            tejl.sjly = sj.sjly;
                                            tejl.dwid = currentOperator.dwid;
                                            tejl.zt = 0;
                                            tejl.tjsj = DateTime.Now;
                                            tejl.cjsj = DateTime.Now;
                                            tejl.cjczyxm = currentOperator.xm;
                                            isadd = true;
                                        }
                                        else
                                        {
                                            strMsg = "已锁定数据不能更改";
                                        } 
                                    }
                                    else
                                    {
                                        // New rows take their period and classification from the
                                        // request and their unit, ja, glzt, nlms and sjly from the
                                        // posted row, which the live count filled in.
                                        tejl.yhid = currentOperator.yhid;
                                        // The new row id is generated from the operator's unit id.
                                        tejl.sjid = JImportData.GetTableid(currentOperator.dwid);
                                        tejl.bblx = bblx;
                                        // "不限" is stored as "all", which matches the hklb='all'
                                        // condition that the stored-row fragments use for "不限".
                                        tejl.hklb = hklb == "不限" ? "all" : hklb;
                                        tejl.dl = "dw";
                                        tejl.bblx = bblx;
                                        tejl.nf = bbnf;
                                        tejl.yf = yf;
                                        tejl.gsdxd = "all";
                                        tejl.dwid = currentOperator.dwid;
                                        tejl.zt = 0;
                                        tejl.tjsj = DateTime.Now;
                                        tejl.cjsj = DateTime.Now;
                                        tejl.cjczyxm = currentOperator.xm;
                                        isadd = true;
                                    }
                                }

                                // A row is written only while no error message is pending; a lock
                                // message or a failed batch check blocks the rest of the list.
                                if (string.IsNullOrEmpty(strMsg) || strMsg == "数据保存成功")
                                {
                                    // The row's statement is added to al and the batch is checked
                                    // with ExecuteSqlTranVal before ExecuteSqlTran runs it.
                                    al.Add(bSjetbjbbets.InsertUpdateSqlForValue(tejl));
                                    if (DbHelper.ExecuteSqlTranVal(al, ref strMsg))
                                    {
                                        DbHelper.ExecuteSqlTran(al);
                                        strMsg = "数据保存成功"; strCode = JGeneral.StatusCode._200;
                                    }
                                }
                            }
                        }
                        else
                        {
                            // Sent when data is missing or empty; strCode is not set on this path.
                            strMsg = "数据保存失败，数据错误！";
                        }
                    }
                }
                else if (Type == "数据统计")
                {
                        //================统计数据查询===================
                        if (ffs == "数据统计")
                        {
                            // The summary sums stored unit rows into one row per region at the
                            // level chosen by hzfs. zrfgql1 provides the dqfhmc grouping column of
                            // the inner select.
                            string zrfgql = string.Empty;
                            string zrfgql1 = string.Empty;
                            // The level is set by how many leading characters of xzdq.dqid are
                            // kept: 6 for xian, 9 for xiang and 12 for cun. For example, with
                            // xiang, two units whose region codes share the first 9 characters are
                            // summed into one row.
                            if (hzfs == "xian")
                            {
                                zrfgql1 = " " + DbHelper._DM + ".dbo.fun_pub_getdqmc(left(xzdq.dqid,6)) as dqfhmc, ";//负责区域显示为县
                                zrfgql = " order  by left(xzdq.dqid,6)";
                            }
                            //行政区划，省，市，县，乡，村，网格，单位
                            if (hzfs == "xiang")
                            {
                                zrfgql1 = " " + DbHelper._DM + ".dbo.fun_pub_getdqmc(left(xzdq.dqid,9)) as dqfhmc, ";//负责区域显示为乡
                                zrfgql = " order by left(xzdq.dqid,9)";
                            }
                            if (hzfs == "cun")
                            {
                                zrfgql1 = " " + DbHelper._DM + ".dbo.fun_pub_getdqmc(left(xzdq.dqid,12)) as dqfhmc, ";//负责区域显示为村
                                zrfgql = " order by left(xzdq.dqid,12)";
                            }


                            // Units are grouped by their own name instead of a region. hzfs must
                            // be one of these four values, otherwise the inner select has no
                            // dqfhmc column and the query raises an error that the catch returns.
                            if (hzfs == "dw")
                            {
                                zrfgql1 = " " + DbHelper._DM + ".dbo.fun_pub_getdwmc(dwdm.dwid) as dqfhmc, ";//负责区域显示为单位
                                zrfgql = " order by dwdm.dwid";
                            }

                            // The report type and month are added here so that the summary reads
                            // the same period the stored rows were generated for.
                            _tjtj2.Append(" and bblx='" + SqlSafe(bblx) + "'");//月报类型

                            if (!string.IsNullOrEmpty(yf))//月份不为空则添加月份条件
                            {
                                _tjtj2.Append(" and yf='" + SqlSafe(yf) + "'");
                            }


                            // The outer select sums every age, sex and total column of the inner
                            // rows, grouped by the derived dqfhmc.
                            _qs.Append(" select ");
                            _qs.Append(" a.dqfhmc,  ");
                            _qs.Append(" sum(nl00) as nl00,sum(nl01) as nl01,sum(nl02) as nl02,sum(nl03) as nl03,sum(nl04) as nl04,sum(nl05) as nl05,sum(nl06) as nl06,sum(nl07) as nl07,sum(nl08) as nl08,sum(nl09) as nl09,sum(nl10) as nl10,sum(nl11) as nl11,sum(nl12) as nl12,sum(nl13) as nl13,sum(nl14) as nl14,sum(nl00_n) as nl00_n,sum(nl00_v) as nl00_v,sum(nl00_bm) as nl00_bm,sum(nl01_n) as nl01_n,sum(nl01_v) as nl01_v,sum(nl01_bm) as nl01_bm,");
                            _qs.Append(" sum(nl02_n) as nl02_n,sum(nl02_v) as nl02_v,sum(nl02_bm) as nl02_bm,sum(nl03_n) as nl03_n,sum(nl03_v) as nl03_v,sum(nl03_bm) as nl03_bm,sum(nl04_n) as nl04_n,sum(nl04_v) as nl04_v,sum(nl04_bm) as nl04_bm,sum(nl05_n) as nl05_n,sum(nl05_v) as nl05_v,sum(nl05_bm) as nl05_bm,sum(nl06_n) as nl06_n,sum(nl06_v) as nl06_v,");
                            _qs.Append("sum(nl06_bm) as nl06_bm,sum(nl07_n) as nl07_n,sum(nl07_v) as nl07_v,sum(nl07_bm) as nl07_bm,sum(nl08_n) as nl08_n,sum(nl08_v) as nl08_v,sum(nl08_bm) as nl08_bm,sum(nl09_n) as nl09_n,sum(nl09_v) as nl09_v,sum(nl09_bm) as nl09_bm,sum(nl10_n) as nl10_n,sum(nl10_v) as nl10_v,sum(nl10_bm) as nl10_bm,sum(nl11_n) as nl11_n,");
                            _qs.Append("sum(nl11_v) as nl11_v,sum(nl11_bm) as nl11_bm,sum(nl12_n) as nl12_n,sum(nl12_v) as nl12_v,sum(nl12_bm) as nl12_bm,sum(nl13_n) as nl13_n,sum(nl13_v) as nl13_v,sum(nl13_bm) as nl13_bm ,sum(nl14_n) as nl14_n,sum(nl14_v) as nl14_v,sum(nl14_bm) as nl14_bm,sum(hj) as hj,sum(hj_n) as hj_n,sum(hj_v) as hj_v,sum(hj_bm) as hj_bm ");

                            // zrfgql1 ends with a comma, so it sits directly before the first
                            // count column.
                            _qs.Append(" from ( select    " + zrfgql1 + "   ");

                        
                            _qs.Append(" nl00,nl01,nl02,nl03,nl04,nl05,nl06,nl07,nl08,nl09,nl10,nl11,nl12,nl13,nl14,nl00_n,nl00_v,nl00_bm,nl01_n,nl01_v,nl01_bm,");
                            _qs.Append("nl02_n,nl02_v,nl02_bm,nl03_n,nl03_v,nl03_bm,nl04_n,nl04_v,nl04_bm,nl05_n,nl05_v,nl05_bm,nl06_n,nl06_v,");
                            _qs.Append("nl06_bm,nl07_n,nl07_v,nl07_bm,nl08_n,nl08_v,nl08_bm,nl09_n,nl09_v,nl09_bm,nl10_n,nl10_v,nl10_bm,nl11_n,");
                            _qs.Append("nl11_v,nl11_bm,nl12_n,nl12_v,nl12_bm,nl13_n,nl13_v,nl13_bm,nl14_n,nl14_v,nl14_bm,hj,hj_n,hj_v,hj_bm ");
                          

                            // ets.dqid holds a unit id, so stored rows join to the unit table on
                            // dwid. The unit's dqid then joins to the region table.
                            _qs.Append(" from " + DbHelper._ET + ".dbo.sj_etbj_bb_ets ets " + " inner join " + DbHelper._DM + ".dbo.dm_xtgl_dwdm dwdm on dwdm.dwid=ets.dqid and dwdm.zt=0  ");
                            _qs.Append(" inner join " + DbHelper._DM + ".dbo.dm_xtgl_xzdq xzdq on xzdq.dqid=dwdm.dqid and dwdm.zt=0  ");
                            // Region rows are restricted to the current operator's yhid, and then
                            // the region prefix, ja, hklb, bblx and yf conditions from _tjtj2 and
                            // the unit list from strdwid2 are applied.
                            _qs.Append(" where 1=1 and xzdq.yhid='" + currentOperator.yhid + "' " + _tjtj2 + strdwid2 + " ");//查询限制条件与数据生成条件一致

                            // The inner select has to be aliased, here as a, so that the outer
                            // query can group by its dqfhmc column.
                            _qs.Append(") as a group by a.dqfhmc ");


                            // Like the other query paths, this appends grid JSON for the first
                            // result table to _json.
                            _json.Append(JGeneral.JString.DataTableToDataGrid(DbHelper.Query(_qs.ToString()).Tables[0]));

                            strCode = JGeneral.StatusCode._200; strMsg = "数据查询成功！";
                        }
                }
                else
                {
                    // If Type is "数据统计" but ff is anything else, no branch runs and neither
                    // strCode nor strMsg changes.
                    strMsg = "数据获取失败，未指定查询类型！";
                }       
             
            }

            catch (Exception ex)
            {
                // The exception message goes through ReplaceAll before being returned as the
                // status message.
                strMsg = JGeneral.JString.ReplaceAll(ex.Message);
            }
            // TrimEnd removes any trailing commas from the accumulated _json before it is wrapped
            // under the "data" key together with the current strCode and strMsg.
            return JGeneral.JString.CallBackCode(strCode, strMsg, "data", _json.ToString().TrimEnd(','));
           
        }

    }
}
