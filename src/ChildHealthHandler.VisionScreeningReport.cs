using System;
using System.Data;
using System.Text;
using System.Collections;
using JGeneral;
using JDBGeneral;
using DataModels;
using eroStandComm;
using BusinessLogic;
using Newtonsoft.Json.Linq;
namespace AppEtbj
{
    public partial class ChildHealthHandler
    {
        public string HandleReportRequest()
        {
            try
            {
                string gsdxd = requst["gsdxd"]; //跟身地限定
                string tjfs = EscapeSql(requst["tjfs"]);
                string ja = requst["ja"];
                string zc = requst["zc"];
                string bblx = EscapeSql(requst["bblx"]);
                string bbnf = EscapeSql(requst["bbnf"]);
                string yf = EscapeSql(requst["yf"]);

                string rq1 = requst["rq1"];
                string rq2= requst["rq2"];
                string hklb = requst["hklb"];
                string sjly = requst["sjly"];
                string tjlx = requst["tjlx"];
                string nlms = requst["nlms"];
                string ssdq = requst["gsd_arrdqid"];
                string fwly = EscapeSql(requst["fwly"]);

                string zbmc = requst["zbmc"]; 
                string hzfs = requst["hzfs"];//汇总方式 按地区，按单位

                StringBuilder strSql = new StringBuilder();
                ArrayList sqllist = new ArrayList();
                string wherebl = string.Empty;
                string groupbl = string.Empty;
                StringBuilder strSql_glzt = new StringBuilder();
                StringBuilder Wbb = new StringBuilder();
                StringBuilder Wtj = new StringBuilder();
                strMsg = string.Empty;
                DataSet ds = new DataSet();
                // Annual report types always store and match month "0". This overrides any yf
                // value the caller sent.
                if (bblx == "nbb" || bblx == "khnbb")
                    yf = "0";

                if (!string.IsNullOrEmpty(ssdq))
                {
                    ssdq = EscapeSql(RegionBusiness.GetDqid(requst["gsd_arrdqid"]));
                }
                // The residence categories below compare against the full code.
                string hklb_dqid = ssdq;
                // Region codes are shortened to the prefix that matches their level, so that the
                // LIKE 'prefix%' filters below cover every code beneath that region. For example,
                // "330000" becomes "33", and "330100" becomes "3301". A code with six or more
                // significant digits is left as it is. A null or empty code, or one shorter than
                // four characters, throws an exception here, which the catch block turns into the
                // message.
                if (ssdq.Substring(ssdq.Length - 4) == "0000")
                {
                    ssdq = ssdq.Remove(2, ssdq.Length - 2);
                }
                // This runs after the "0000" trim. A province code that is already cut down to two
                // digits does not end in "00", so it stays at two digits.
                if (ssdq.Substring(ssdq.Length - 2) == "00")
                {
                    ssdq = ssdq.Remove(4, ssdq.Length - 4);
                }
                string type = requst["type"];
                string ff = requst["ff"];
                if (!string.IsNullOrEmpty(rq1))
                    rq1 = JString.GMTToLocal(requst["rq1"]).ToString();
                if (!string.IsNullOrEmpty(rq2))
                    rq2 = JString.GMTToLocal(requst["rq2"]).ToString();

                // All work depends on the browse permission. When it is refused, the code and
                // message set by the check are returned as they are.
                if (bLoginCzy.AppCheckOperator(currentOperator, "sj_etbj_bb_slsc", "browse", ref strCode, ref strMsg))
                {
                    // Three filters are built side by side. Wbb filters the raw child and
                    // screening tables, which are used when statistics are generated. Wtj filters
                    // the saved report table without aliases. strSql_glzt filters the saved report
                    // table under the "slsc" alias when it is joined to regions. A new condition
                    // usually has to go into every filter that should respect it.
                    Wbb.Append(" and year(slsc.rq)='" + bbnf + "' ");
                    Wtj.Append(" and nf='" + bbnf + "'  ");
                    strSql_glzt.Append(" and slsc.nf='" + bbnf + "'  ");
                    // Each date bound is applied whenever it is given.
                    if (!string.IsNullOrEmpty(rq1))  
                    {
                        Wbb.Append(" and slsc.rq>='" + rq1 + "'");
                        Wtj.Append(" and tjsj1>='" + rq1 + "'");
                        strSql_glzt.Append(" and tjsj1>='" + rq1 + "'");
                    }
                    if(!string.IsNullOrEmpty(rq2))
                    {
                        Wbb.Append(" and slsc.rq<='" + rq2 + "'");
                        Wtj.Append(" and tjsj2<='" + rq2 + "'");
                        strSql_glzt.Append(" and tjsj2<='" + rq2 + "'");
                    }

                    #region  条件
                    if (tjfs == "gsdw")
                    {
                        groupbl = "group by xse.gsdwid";
                        Wtj.Append(" and dl='gsdw'");
                    }
                    else if (tjfs == "tzdw")
                    {
                        Wtj.Append(" and dl='tzdw'");
                    }

                    if (ja == "未结案")
                    {
                        Wbb.Append(" and jbzl.ja=0");
                        Wtj.Append(" and ja='未结案'");
                        strSql_glzt.Append(" and ja='未结案'");
                    }
                    else if (ja == "已结案")
                    {
                        Wbb.Append(" and jbzl.ja=1");
                        Wtj.Append(" and ja='已结案'");
                        strSql_glzt.Append(" and ja='已结案'");
                    }
                    else if (ja == "不限")
                    {
                        Wtj.Append(" and ja='不限'");
                        strSql_glzt.Append(" and ja='不限'");
                    }
                    if (zc == "已转出")
                    {
                        Wbb.Append(" and jbzl.zc=1");
                        Wtj.Append(" and zc='已转出'");
                        strSql_glzt.Append(" and zc='已转出'");
                    }
                    else if (zc == "未转出")
                    {
                        Wbb.Append(" and jbzl.zc=0");
                        Wtj.Append(" and zc='未转出'");
                        strSql_glzt.Append(" and zc='未转出'");
                    }
                    else if (zc == "不限")
                    {
                        Wtj.Append(" and zc='不限'");
                        strSql_glzt.Append(" and zc='不限'");
                    }
                  

                    switch (hklb)
                    {
                        case "bxian":   //本县
                            Wtj.Append(" and hklb='bxian'");
                            strSql_glzt.Append(" and hklb='bxian'");
                            Wbb.Append(" and xse.hkdz_dqid like '" + hklb_dqid.Substring(0, 6) + "%'");

                            break;
                        case "wxian":  //外县
                            Wtj.Append(" and hklb='wxian'");
                            strSql_glzt.Append(" and hklb='wxian'");
                            Wbb.Append(" and (xse.hkdz_dqid like '" + hklb_dqid.Substring(0, 2) + "%' and xse.hkdz_dqid not like '" + hklb_dqid.Substring(0, 6) + "%') ");

                            break;
                        case "bsewx": //本市二外县
                            Wtj.Append(" and hklb='bsewx'");
                            strSql_glzt.Append(" and hklb='bsewx'");
                            Wbb.Append(" and (xse.hkdz_dqid like '" + hklb_dqid.Substring(0, 2) + "%' and  xse.hkdz_dqid not like '" + hklb_dqid.Substring(0, 6) + "%')");

                            break;
                        case "wseng": //外省二外市
                            Wtj.Append(" and hklb='wseng'");
                            strSql_glzt.Append(" and hklb='wseng'");
                            Wbb.Append(" and xse.hkdz_dqid not like '" + hklb_dqid.Substring(0, 2) + "%'");

                            break;
                        case "bshi": //本市
                            Wtj.Append(" and hklb='bshi'");
                            strSql_glzt.Append(" and hklb='bshi'");
                            Wbb.Append(" and (xse.hkdz_dqid like '" + hklb_dqid.Substring(0, 2) + "%' and xse.hkdz_dqid  like '" + hklb_dqid.Substring(0, 4) + "%') ");

                            break;
                        case "wshi": //外市
                            Wtj.Append(" and hklb='wshi'");
                            strSql_glzt.Append(" and hklb='wshi'");
                            Wbb.Append(" and (xse.hkdz_dqid like '" + hklb_dqid.Substring(0, 2) + "%' and xse.hkdz_dqid not like '" + hklb_dqid.Substring(0, 4) + "%') ");

                            break;
                        case "bswx":  //本市外县
                            Wtj.Append(" and hklb='bswx'");
                            strSql_glzt.Append(" and hklb='bswx'");
                            Wbb.Append(" and (xse.hkdz_dqid like '" + hklb_dqid.Substring(0, 2) + "%' and xse.hkdz_dqid  like '" + hklb_dqid.Substring(0, 4) + "%' and xse.hkdz_dqid not  like '" + hklb_dqid.Substring(0, 6) + "%') ");

                            break;
                        case "bsws": //本市外市
                            Wtj.Append(" and hklb='bsws'");
                            strSql_glzt.Append(" and hklb='bsws'");
                            Wbb.Append(" and (xse.hkdz_dqid like '" + hklb_dqid.Substring(0, 2) + "%' and xse.hkdz_dqid not like '" + hklb_dqid.Substring(0, 4) + "%')");

                            break;
                        case "不限": //不限                       
                            Wtj.Append(" and hklb='all'");
                            strSql_glzt.Append(" and hklb='all'");
                            break;

                    }

                    //数据来源
                    if (sjly == "jbda")
                    {
                        Wtj.Append(" and sjly='jbda'");
                        strSql_glzt.Append(" and sjly='jbda'");

                    }
                    else if (sjly == "tzda")
                    {
                        Wtj.Append(" and sjly='tzda'");
                        strSql_glzt.Append(" and sjly='tzda'");
                    }

                    //根据地区代码查找地区
                    AdminRegion drvalue = RegionBusiness.GetModel(currentOperator.yhid, ssdq);

                    // A level mismatch only sets strMsg. Processing continues, and a later success
                    // message can replace this one.
                    if (tjlx == "xian")
                    {
                        if (ssdq.Length < 6)
                        {
                            strMsg = "请选择对应的区县";
                        }
                        else
                        {
                            ssdq = drvalue.dqid;
                        }


                    }
                    if (tjlx == "xiang")
                    {
                        if (ssdq.Length < 9)
                        {
                            strMsg = "请选择对应的乡镇";
                        }
                        else
                        {
                            ssdq = drvalue.dqid;
                        }
                    }
                    if (tjlx == "cun")
                    {
                        if (ssdq.Length < 12)
                        {
                            strMsg = "请选择对应的村级";
                        }
                        else
                        {
                            ssdq = drvalue.dqid;
                        }
                    }

                    //高数地限定

                    Wbb.Append("  and xse.gsd_dqid like '" + ssdq + "%' ");   
                    Wtj.Append(" and dqid like '" + ssdq + "%' ");
                    strSql_glzt.Append(" and slsc.dqid like '" + ssdq + "%' ");        

                    //年龄模式
                    if (nlms == "按儿童实际年龄")
                    {
                        nlms = "sjnl";
                    }
                    else
                    {
                        nlms = "tznf";
                    }

                    if (!string.IsNullOrEmpty(nlms))
                    {
                        Wtj.Append(" and nlms ='" + nlms + "' ");
                        strSql_glzt.Append(" and nlms ='" + nlms + "' ");
                    }
                    //本底来源
                    if (!string.IsNullOrEmpty(fwly))
                    {
                        // "不限" is stored and matched as "all" in the report tables. It adds no
                        // sjmc condition to the raw-data filter.
                        if (fwly == "不限")
                        {
                            fwly = "all";
                        }
                        else
                        {
                            Wbb.Append("  and slsc.sjmc ='" + fwly + "' ");
                        }
                        strSql_glzt.Append(" and fwly ='" + fwly + "' ");
                        Wtj.Append(" and fwly ='" + fwly + "' ");
                    }
                    #endregion
                    //数据类型
                    if (type == "数据生成")
                    {
                        if (ff == "数据查询")
                        {
                            Wtj.Append(" and bblx='" + bblx + "'");
                            if (!string.IsNullOrEmpty(yf))
                            {
                                Wtj.Append(" and yf='" + yf + "'");
                            }
                            strSql = new StringBuilder();
                            // xh numbers the rows inside each sjid from the newest cjrq. xh = 1
                            // marks the latest row for that sjid.
                            strSql.Append(" select ROW_NUMBER() OVER (PARTITION BY sjid ORDER BY cjrq DESC) as xh,");
                            strSql.Append(" sjid,yhid,nf,yf,yyid,yymc,glzt,ja,zc,nlms,sjly,fwly,ets06,ets6,jcs06,");
                            strSql.Append(" case when jcl06 is null then 0 else jcl06 end as jcl06,");
                            strSql.Append(" case when jcl6 is null then 0 else jcl6 end as jcl6,");
                            strSql.Append(" case when bll6 is null then 0 else bll6 end as bll6,");
                            strSql.Append(" case when ycl06 is null then 0 else ycl06 end as ycl06,");
                            strSql.Append(" case when zzl06 is null then 0 else zzl06 end as zzl06,");
                            strSql.Append(" jcs6,bls6,sd,sdsj,sd_czyxm,js,ycs06,zzs06,dzjds ");
                            strSql.Append(" from " + DbHelper._ET + ".dbo.sj_etbj_bb_slsc ");
                            strSql.Append(" where 1=1 " + Wtj.ToString() + "");
                            ds = DbHelper.Query(strSql.ToString());
                            // Disposing the DataSet does not clear its tables, so Tables[0] can
                            // still be read afterwards.
                            ds.Dispose();
                            _json.Append(JString.DataTableToDataGrid(ds.Tables[0]));
                            strCode = JGeneral.StatusCode._200;
                            strMsg = "数据查询成功！";
                        }

                        else if (ff == "数据统计")
                        {
                            strSql = new StringBuilder();
                            strSql.Append(" select a.nf,a.cjrq,a.sjid,a.yyid,a.yymc,a.xh,sum(a.ets06) as ets06 ,sum(a.dzjds) as dzjds ,sum(a.jcs06) as jcs06 ");
                            strSql.Append("  ,sum(a.ycs06) as ycs06   ,sum(a.zzs06) as zzs06   ,sum(a.ets6) as ets6  ,sum(a.jcs6) as jcs6 ,sum(a.bls6) as bls6     from ( ");
                            // The inner query counts each child once per unit, and xh numbers
                            // the unit rows, so the outer query keeps one row per unit.
                            strSql.Append(" select  '" + bbnf + "' as nf,  getdate() as cjrq,  '' as  sjid,dwdm.dwid as yyid,dwdm.mc as yymc,ROW_NUMBER() OVER (ORDER BY dwdm.dwid) as xh,");
                            strSql.Append(" count(distinct xse.etid) as ets06  ,");
                            strSql.Append(" count(distinct case when jbzl.jd=1 then jbzl.etid  end) as dzjds  ,");
                            strSql.Append(" count( distinct case when slsc.scid is not null then jbzl.etid end ) as jcs06  ,");
                            strSql.Append(" count( distinct case when slsc.zdjg='异常' or  slsc.ztqk='异常' then jbzl.etid end ) as ycs06  ,");
                            strSql.Append(" count(distinct case when slsc.zz='有' then jbzl.etid end ) as zzs06  ,");
                            strSql.Append(" count(distinct case when jbzl.nl=6 then  jbzl.etid end) as ets6  ,");
                            strSql.Append(" count(distinct case when jbzl.nl=6  and slsc.scid is not null then  jbzl.etid end) as jcs6  ,");
                            // A child is counted when the two eye readings differ by 2 or more.
                            // For example, sl_z 5 and sl_y 3 give 2, so the child is counted.
                            strSql.Append(" count(distinct case when ABS(sl_z-sl_y)>=2  then  jbzl.etid end) as bls6 ");
                            strSql.Append(" from " + DbHelper._ET + ".dbo.sj_et_xse xse ");
                            // The join already keeps only rows with jbzl.jd = 1, so the dzjds
                            // count works on that filtered set.
                            strSql.Append(" inner join " + DbHelper._ET + ".dbo.sj_etbj_jbzl jbzl on xse.etid=jbzl.etid and jbzl.zt=0 and xse.zt=0 and jbzl.jd=1 ");
                            strSql.Append(" inner join  " + DbHelper._ET + ".dbo.sj_et_slsc slsc on slsc.etid=xse.etid and slsc.zt=0 ");
                            strSql.Append(" inner join  " + DbHelper._DM + ".dbo.dm_xtgl_xzdq xzdq on xzdq.dqid=xse.gsd_dqid and xzdq.zt=0 ");
                            strSql.Append(" inner join  " + DbHelper._DM + ".dbo.dm_xtgl_dwdm dwdm on dwdm.dwid=xse.gsdwid and dwdm.zt=0 ");
                            strSql.Append(" where 1=1 " + Wbb.ToString() + " group  by dwdm.dwid,dwdm.mc");
                            strSql.Append(" ) as a  group by a.nf,a.cjrq,a.sjid,a.yyid,a.yymc,a.xh ");

                            ds = DbHelper.Query(strSql.ToString());
                            ds.Dispose();
                            _json.Append(JString.DataTableToDataGrid(ds.Tables[0]));
                            strCode = JGeneral.StatusCode._200;
                            strMsg = "数据统计成功！";

                        }
                        else if (ff == "数据锁定")
                        {
                            string data = requst["data"];
                            // The data field must be a JSON array. A missing or malformed value
                            // throws an exception and ends in the catch block.
                            JArray _arr = JArray.Parse(data);
                            for (int i = 0; i < _arr.Count; i++)
                            {
                                JObject item = JObject.Parse(_arr[i].ToString());
                                // Rows with an empty sjid are skipped by the lock toggle. Rows
                                // whose sjid is not found are also skipped.
                                if (!string.IsNullOrEmpty(item["sjid"].ToString()))
                                {
                                    ChildHealthRecord drmodel = ChildHealthRecordService.GetModel(currentOperator.yhid, item["sjid"].ToString());

                                    if (drmodel != null)
                                    {
                                        // Each listed row toggles its lock. A locked row is
                                        // unlocked and its lock time and operator are cleared. An
                                        // unlocked row is locked with the current time and
                                        // operator name.
                                        if (drmodel.sd)
                                        {
                                            drmodel.sd = false;
                                            drmodel.sd_czyxm = null;
                                            drmodel.sdsj = DefaultValue.DefaultValueForNullDate;
                                        }
                                        else
                                        {
                                            drmodel.sd = true;
                                            drmodel.sdsj = DateTime.Now;
                                            drmodel.sd_czyxm = currentOperator.xm;
                                        }
                                        sqllist.Add(ChildHealthRecordService.UpdateSql(drmodel));
                                    }
                                }


                            }


                            // The statement list goes to ExecuteSqlTran only when
                            // ExecuteSqlTranVal returns true. Otherwise strMsg holds whatever that
                            // call reported.
                            if (DbHelper.ExecuteSqlTranVal(sqllist, ref strMsg))
                            {
                                DbHelper.ExecuteSqlTran(sqllist);
                                strCode = JGeneral.StatusCode._200;
                                strMsg = "数据锁定/解锁成功";
                            }

                        }
                        else if(ff== "数据保存")
                        {
                            string data = requst["data"];
                            JArray _arr = JArray.Parse(data);
                            for (int i = 0; i < _arr.Count; i++)
                            {
                                JObject item = JObject.Parse(_arr[i].ToString());
                                // A row with an sjid updates that saved record. A row without one
                                // is matched by unit, report type, year, month and grouping. If no
                                // match is found, a new record is inserted.
                                if (!string.IsNullOrEmpty(item["sjid"].ToString()))
                                {
                                    ChildHealthRecord drmodel = ChildHealthRecordService.GetModel(currentOperator.yhid, item["sjid"].ToString());
                               
                                    // A locked record is left unchanged and strMsg is set. The
                                    // check before saving then stops the whole batch, including
                                    // rows that were not locked.
                                    if (!drmodel.sd)
                                    {
                                        // Only fields present in the item overwrite the stored
                                        // value. A value that is not numeric makes Convert throw,
                                        // and the whole request ends in the catch block.
                                        if (item["ets06"] != null)
                                            drmodel.ets06 = Convert.ToInt32(item["ets06"].ToString());
                                        if (item["ets6"] != null)
                                            drmodel.ets6 = Convert.ToInt32(item["ets6"].ToString());
                                        if (item["jcs06"] != null)
                                            drmodel.jcs06 = Convert.ToInt32(item["jcs06"].ToString());
                                        if (item["jcl06"] != null)
                                            drmodel.jcl06 = Convert.ToDecimal(item["jcl06"].ToString());
                                        if (item["jcl6"] != null)
                                            drmodel.jcl6 = Convert.ToDecimal(item["jcl6"].ToString());
                                        if (item["bll6"] != null)
                                            drmodel.bll6 = Convert.ToDecimal(item["bll6"].ToString());
                                        if (item["ycl06"] != null)
                                            drmodel.ycl06 = Convert.ToDecimal(item["ycl06"].ToString());
                                        if (item["zzl06"] != null)
                                            drmodel.zzl06 = Convert.ToDecimal(item["zzl06"].ToString());
                                        if (item["jcs6"] != null)
                                            drmodel.jcs6 = Convert.ToInt32(item["jcs6"].ToString());
                                        if (item["bls6"] != null)
                                            drmodel.bls6 = Convert.ToInt32(item["bls6"].ToString());
                                        if (item["dzjds"] != null)
                                            drmodel.dzjds = Convert.ToInt32(item["dzjds"].ToString());
                                        if (item["zzs06"] != null)
                                            drmodel.zzs06 = Convert.ToInt32(item["zzs06"].ToString());
                                        if (item["ycs06"] != null)
                                            drmodel.ycs06 = Convert.ToInt32(item["ycs06"].ToString());
                                        sqllist.Add(ChildHealthRecordService.InsertUpdateSqlForValue(drmodel));
                                    }
                                    else
                                    {
                                        strMsg = "已锁定数据,为选择覆盖锁定时，不能更改";
                                    }
                                }

                                else
                                {
                                   
                                    string yfs = string.Empty;
                                    if (bblx != "khnbb" && bblx != "nbb")
                                    {

                                        // Annual report types are matched without a month
                                        // condition.
                                        yfs = " and yf='" + yf + "'";
                                    }

                                    // An existing saved row is found by unit, report type, year,
                                    // optional month and grouping. Only active rows (zt = 0) are
                                    // matched, and the first match is used.
                                    object bbsjid = DbHelper.GetSingle("select top 1 sjid from " + DbHelper._ET + ".dbo.sj_etbj_bb_slsc where yyid='" + EscapeSql(item["yyid"].ToString()) + "' and bblx='" + bblx + "' and nf='" + bbnf + "'" + yfs + " and dl='" + tjfs + "' and zt=0");
                                    if (bbsjid != null)
                                    {
                                        ChildHealthRecord drmodel = ChildHealthRecordService.GetModel(currentOperator.yhid, bbsjid.ToString());

                                        if (!drmodel.sd)
                                        {
                                            if (item["ets06"] != null)
                                                drmodel.ets06 = Convert.ToInt32(item["ets06"].ToString());
                                            if (item["ets6"] != null)
                                                drmodel.ets6 = Convert.ToInt32(item["ets6"].ToString());
                                            if (item["jcs06"] != null)
                                                drmodel.jcs06 = Convert.ToInt32(item["jcs06"].ToString());
                                            if (item["jcl06"] != null)
                                                drmodel.jcl06 = Convert.ToDecimal(item["jcl06"].ToString());
                                            if (item["jcl6"] != null)
                                                drmodel.jcl6 = Convert.ToDecimal(item["jcl6"].ToString());
                                            if (item["bll6"] != null)
                                                drmodel.bll6 = Convert.ToDecimal(item["bll6"].ToString());
                                            if (item["ycl06"] != null)
                                                drmodel.ycl06 = Convert.ToDecimal(item["ycl06"].ToString());
                                            if (item["zzl06"] != null)
                                                drmodel.zzl06 = Convert.ToDecimal(item["zzl06"].ToString());
                                            if (item["jcs6"] != null)
                                                drmodel.jcs6 = Convert.ToInt32(item["jcs6"].ToString());
                                            if (item["bls6"] != null)
                                                drmodel.bls6 = Convert.ToInt32(item["bls6"].ToString());
                                            if (item["dzjds"] != null)
                                                drmodel.dzjds = Convert.ToInt32(item["dzjds"].ToString());
                                            if (item["zzs06"] != null)
                                                drmodel.zzs06 = Convert.ToInt32(item["zzs06"].ToString());
                                            if (item["ycs06"] != null)
                                                drmodel.ycs06 = Convert.ToInt32(item["ycs06"].ToString());
                                            sqllist.Add(ChildHealthRecordService.InsertUpdateSqlForValue(drmodel));
                                        }
                                    }
                                    else
                                    {
                                        ChildHealthRecord slsc = new ChildHealthRecord();
                                        slsc.yhid = currentOperator.yhid;
                                        slsc.sjid = JImportData.GetTableid(currentOperator.dwid);
                                        slsc.bblx = bblx;
                                        slsc.dqid = ssdq;
                                        slsc.hklb = hklb == "不限" ? "all" : hklb;
                                        // A new record is always stored with dl "gsdw", whatever
                                        // tjfs was, and with gsdxd "all".
                                        slsc.dl = "gsdw";
                                        slsc.bblx = bblx;
                                        slsc.dqid = ssdq;
                                        slsc.nf = bbnf;
                                        slsc.yf = yf;
                                        if (!string.IsNullOrEmpty(rq1))
                                            slsc.tjsj1 = Convert.ToDateTime(rq1);
                                        if (!string.IsNullOrEmpty(rq2))
                                            slsc.tjsj2 = Convert.ToDateTime(rq2);
                                        slsc.gsdxd = "all";
                                        slsc.yyid = item["yyid"].ToString();
                                        slsc.yymc = item["yymc"].ToString();
                                        slsc.ja = ja;
                                        slsc.zc = zc;
                                        slsc.nlms = nlms;
                                        slsc.sjly = sjly;
                                        slsc.fwly = fwly;
                                        slsc.dwid = currentOperator.dwid;
                                        slsc.zt = 0;
                                        slsc.cjrq = DateTime.Now;
                                        slsc.cjczyxm = currentOperator.xm;
                                        if (item["ets06"] != null)
                                            slsc.ets06 = Convert.ToInt32(item["ets06"].ToString());
                                        if (item["ets6"] != null)
                                            slsc.ets6 = Convert.ToInt32(item["ets6"].ToString());
                                        if (item["jcs06"] != null)
                                            slsc.jcs06 = Convert.ToInt32(item["jcs06"].ToString());
                                        if (item["jcl06"] != null)
                                            slsc.jcl06 = Convert.ToDecimal(item["jcl06"].ToString());
                                        if (item["jcl6"] != null)
                                            slsc.jcl6 = Convert.ToDecimal(item["jcl6"].ToString());
                                        if (item["bll6"] != null)
                                            slsc.bll6 = Convert.ToDecimal(item["bll6"].ToString());
                                        if (item["ycl06"] != null)
                                            slsc.ycl06 = Convert.ToDecimal(item["ycl06"].ToString());
                                        if (item["zzl06"] != null)
                                            slsc.zzl06 = Convert.ToDecimal(item["zzl06"].ToString());
                                        if (item["jcs6"] != null)
                                            slsc.jcs6 = Convert.ToInt32(item["jcs6"].ToString());
                                        if (item["bls6"] != null)
                                            slsc.bls6 = Convert.ToInt32(item["bls6"].ToString());
                                        if (item["dzjds"] != null)
                                            slsc.dzjds = Convert.ToInt32(item["dzjds"].ToString());
                                        if (item["zzs06"] != null)
                                            slsc.zzs06 = Convert.ToInt32(item["zzs06"].ToString());
                                        if (item["ycs06"] != null)
                                            slsc.ycs06 = Convert.ToInt32(item["ycs06"].ToString());
                                        sqllist.Add(ChildHealthRecordService.InsertUpdateSqlForValue(slsc));
                                    }



                                }
                            }
                            // Statements run only when no row has set a message. Any locked row
                            // therefore cancels the save for the entire list.
                            if (string.IsNullOrEmpty(strMsg))
                            {
                                if (DbHelper.ExecuteSqlTranVal(sqllist, ref strMsg))
                                {
                                    DbHelper.ExecuteSqlTran(sqllist);
                                    strMsg = "数据保存成功";
                                    strCode = JGeneral.StatusCode._200;
                                }
                            }

                        }


                    }

                    //统计
                    else if (type == "数据统计")
                    {
                        if (ff == "数据统计")
                        {

                            string strWhere2 = string.Empty;
                            string strWhere3 = string.Empty;
                            // hzfs chooses the name column and the sort order for the summary. An
                            // unrecognised value leaves both empty, so there is no yymc column and
                            // no ORDER BY.
                            if (hzfs == "xian")
                            {
                                strWhere3 = " " + DbHelper._DM + ".dbo.fun_pub_getdqmc(left(xzdq.dqid,6)) as yymc,";
                                strWhere2 = "order by left(xzdq.dqid,6)";
                            }
                            if (hzfs == "xiang")
                            {
                                strWhere3 = " " + DbHelper._DM + ".dbo.fun_pub_getdqmc(left(xzdq.dqid,9)) as yymc ,";
                                strWhere2 = "order by left(xzdq.dqid,9)";
                            }
                            if (hzfs == "cun")
                            {
                                strWhere3 = " " + DbHelper._DM + ".dbo.fun_pub_getdqmc(left(xzdq.dqid,12)) as yymc,";
                                strWhere2 = "order by left(xzdq.dqid,12)";
                            }
                            if (hzfs == "dw")
                            {
                                strWhere3 = " " + DbHelper._DM + ".dbo.fun_pub_getdwmc(dwdm.dwid) as yymc,";
                                strWhere2 = "order by dwdm.dwid";
                            }

                            strSql_glzt.Append(" and bblx='" + bblx + "'");
                            // This tests the raw yf from the request, not the adjusted value. For
                            // annual types with no month sent, no month condition is added even
                            // though yf was set to "0".
                            if (!string.IsNullOrEmpty(requst["yf"]))
                            {
                                strSql_glzt.Append(" and yf='" + yf + "'");
                            }
                            strSql = new StringBuilder();
                            strSql.Append(" select " + strWhere3 + " ROW_NUMBER() OVER (PARTITION BY slsc.sjid ORDER BY slsc.cjrq DESC) as xh,");
                            strSql.Append(" slsc.sjid,slsc.yhid,slsc.nf,slsc.yf,yyid,glzt,slsc.ja,slsc.zc,nlms,sjly,fwly,ets06,ets6,jcs06,");
                            strSql.Append(" case when jcl06 is null then 0 else jcl06 end as jcl06,");
                            strSql.Append(" case when jcl6 is null then 0 else jcl6 end as jcl6,");
                            strSql.Append(" case when bll6 is null then 0 else bll6 end as bll6,");
                            strSql.Append(" case when ycl06 is null then 0 else ycl06 end as ycl06,");
                            strSql.Append(" case when zzl06 is null then 0 else zzl06 end as zzl06,");
                            strSql.Append(" jcs6,bls6,slsc.sd,slsc.sdsj,slsc.sd_czyxm,slsc.js,ycs06,zzs06,dzjds ");
                            strSql.Append(" from " +DbHelper._ET+ ".dbo.sj_etbj_bb_slsc slsc inner join " + DbHelper._DM + ".dbo.dm_xtgl_xzdq xzdq on xzdq.dqid=slsc.dqid and xzdq.zt=0  ");
                            strSql.Append(" inner join "+DbHelper._DM+ ".dbo.dm_xtgl_dwdm dwdm on dwdm.dwid=slsc.yyid and dwdm.zt=0  ");
                            // Regions are limited to the current operator's yhid on top of the
                            // saved-report filters.
                            strSql.Append(" where 1=1 and xzdq.yhid='"+ currentOperator.yhid+"' "+ strSql_glzt.ToString() + " "+ strWhere2);
                            ds = DbHelper.Query(strSql.ToString());
                            ds.Dispose();
                            _json.Append(JString.DataTableToDataGrid(ds.Tables[0]));
                            strCode = JGeneral.StatusCode._200;
                            strMsg = "数据查询成功！";
                        }
                    }
                    //明细
                    else if (type == "明细")
                    {
                        if (ff == "明细")
                        {
                            strSql = new StringBuilder();
                            strSql.Append(" select ");
                            strSql.Append(" xse.xm,xse.xb,xse.csrq,xse.mq_xm,tzda.nf,slsc.sjmc, slsc.rq, slsc.sl_ff,sl_z,sl_y,xse.gsd_dqfhmc ");
                            strSql.Append(" from "+ DbHelper._ET+ ".dbo.sj_et_slsc slsc inner join "+ DbHelper._ET + ".dbo.sj_et_xse xse on xse.etid=slsc.etid  ");
                            strSql.Append(" inner join "+ DbHelper._ET + ".dbo.sj_et_tzda tzda on tzda.etid=xse.etid  ");
                            // The detail list applies only the operator and the region prefix.
                            // None of the date, case or residence filters built above are used
                            // here.
                            strSql.Append(" where 1=1 and xse.yhid='"+ currentOperator.yhid+ "' and xse.gsd_dqid like '" + ssdq + "%'  and tzda.zt=0 and xse.zt=0 and slsc.zt=0 ");
                            ds = DbHelper.Query(strSql.ToString());
                            ds.Dispose();
                            _json.Append(JString.DataTableToDataGrid(ds.Tables[0]));
                            strCode = JGeneral.StatusCode._200;
                            strMsg = "数据查询成功！";
                        }
                    }

                    else
                    {
                        strMsg = "数据获取失败，未指定查询类型！";
                    }

                  

                }
            }
            catch (Exception ex)
            {
                // Every failure, including parse and conversion errors, is turned into a message.
                // strCode keeps whatever value it already had.
                strMsg = JString.ReplaceAll(ex.Message);

            }
            // The trailing comma left by appended JSON fragments is removed before the response is
            // wrapped.
            return JString.CallBackCode(strCode, strMsg, "data", _json.ToString().TrimEnd(','));//返回json

        }

    }
}
