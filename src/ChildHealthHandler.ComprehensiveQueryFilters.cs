/*
 * Builds the SQL condition text used by the child health handler's comprehensive queries, and
 * returns the list of sj_jtet_yey entries as JSON. zhcxWhere picks a set of filters by query-type
 * key and reads optional criteria from the shared requst collection. For each value supplied it
 * appends one " and ..." condition, quoting text through SqlSafe. Some branches call
 * RegionBusiness or UnitPersonnelBll with currentOperator.yhid to turn a region or staff id into
 * the value that is matched. yeyList writes its result into the shared _json, strCode and strMsg
 * fields and hands them to CallBackCode.
 */
using System;
using System.Data;
using System.Text;
using DataModels;
using BusinessLogic;

namespace AppEtbj
{
  public partial class ChildHealthHandler
  {
    /// <summary>
    /// 转义SQL字符串中的单引号
    /// </summary>
    private static string SqlSafe(string value)
    {
      // Each single quote is doubled so the value can sit inside a '...'-quoted SQL literal:
      // O'Neil becomes O''Neil. Null is returned as null, and concatenating null adds nothing to
      // the string.
      return value == null ? null : value.Replace("'", "''");
    }

    #region 查询条件
    /// <summary>
    /// 查询
    /// </summary>
    private string zhcxWhere(string lx)
    {
      System.Text.StringBuilder whstr = new System.Text.StringBuilder();
      // The region id is escaped once here. The dqlx switches in the gweda and jtfs cases use it
      // directly.
      string dqid = SqlSafe(JGeneral.JString.ShorDqid(requst["dqid"]));
      string dqlx = requst["dqlx"];
      string jdrq1, jdrq2;
      switch (lx)
      {
        case "gweda":
          // dqlx picks which region columns must start with dqid. hkdz, jtzz and gsd each test one
          // xse column. "or" accepts a match on any of dwdm.dqid, xse.jtzz_dqid and xse.hkdz_dqid,
          // while "and" requires all three. Any other dqlx, including none, adds no region
          // condition.
          switch (dqlx)
          {
            case "hkdz":
              whstr.Append(" and xse.hkdz_dqid like '" + dqid + "%'");
              break;
            case "jtzz":
              whstr.Append(" and xse.jtzz_dqid like '" + dqid + "%'");
              break;
            case "gsd":
              whstr.Append(" and xse.gsd_dqid like '" + dqid + "%'");
              break;
            case "or":
              whstr.Append(" and (dwdm.dqid like '" + dqid + "%' or xse.jtzz_dqid like '" + dqid + "%' or xse.hkdz_dqid like '" + dqid + "%')");
              break;
            case "and":
              whstr.Append(" and (dwdm.dqid like '" + dqid + "%' and xse.jtzz_dqid like '" + dqid + "%' and xse.hkdz_dqid like '" + dqid + "%')");
              break;
          }
          if (!string.IsNullOrEmpty(requst["xm"]))
          {
            whstr.Append(" and xse.xm='" + SqlSafe(requst["xm"]) + "'");
          }
          if (!string.IsNullOrEmpty(requst["xb"]))
          {
            whstr.Append(" and xse.xb='" + SqlSafe(requst["xb"]) + "'");
          }
          if (!string.IsNullOrEmpty(requst["fmfs"]))
          {
            whstr.Append(" and xse.fmfs='" + SqlSafe(requst["fmfs"]) + "'");
          }

          // A value of 不限 is treated like an empty one, so ly is not filtered. The same holds for
          // ja below.
          if (!string.IsNullOrEmpty(requst["ly"]) && requst["ly"] != "不限")
          {
            whstr.Append(" and gweza.ly='" + SqlSafe(requst["ly"]) + "'");
          }
          if (!string.IsNullOrEmpty(requst["ja"]) && requst["ja"] != "不限")
          {
            whstr.Append(" and gweza.ja='" + SqlSafe(requst["ja"]) + "'");
          }


          if (!string.IsNullOrEmpty(requst["zhg"]))
          {
            whstr.Append(" and gweza.zhg='" + SqlSafe(requst["zhg"]) + "'");
          }

          // Date ranges arrive as "start,end", and either side may be empty. Split always returns
          // at least one element, so without a comma jdrq1 is the whole text and jdrq2 is "". The
          // lower bound is inclusive. The upper bound moves one day forward and is compared with
          // <, so records at any time on the end day are kept: an end day D becomes csrq < D+1.
          if (!string.IsNullOrEmpty(requst["csrq"]))
          {
            jdrq1 = requst["csrq"].Split(',').Length > 0 ? requst["csrq"].Split(',')[0] : "";
            jdrq2 = requst["csrq"].Split(',').Length > 1 ? requst["csrq"].Split(',')[1] : "";
            if (!string.IsNullOrEmpty(jdrq1))
            {
              whstr.Append(" and xse.csrq>='" + JGeneral.JString.GMTToLocal(jdrq1).ToString("yyyy-MM-dd") + "'");
            }
            if (!string.IsNullOrEmpty(jdrq2))
            {
              whstr.Append(" and xse.csrq<'" + JGeneral.JString.GMTToLocal(jdrq2).AddDays(1).ToString("yyyy-MM-dd") + "'");
            }
          }
          if (!string.IsNullOrEmpty(requst["larq"]))
          {
            jdrq1 = requst["larq"].Split(',').Length > 0 ? requst["larq"].Split(',')[0] : "";
            jdrq2 = requst["larq"].Split(',').Length > 1 ? requst["larq"].Split(',')[1] : "";
            if (!string.IsNullOrEmpty(jdrq1))
            {
              whstr.Append(" and gweza.jdrq>='" + JGeneral.JString.GMTToLocal(jdrq1).ToString("yyyy-MM-dd") + "'");
            }
            if (!string.IsNullOrEmpty(jdrq2))
            {
              whstr.Append(" and gweza.jdrq<'" + JGeneral.JString.GMTToLocal(jdrq2).AddDays(1).ToString("yyyy-MM-dd") + "'");
            }
          }
          if (!string.IsNullOrEmpty(requst["ladwid"]))
          {
            whstr.Append(" and gweza.jddwid='" + SqlSafe(requst["ladwid"]) + "'");
          }
          if (!string.IsNullOrEmpty(requst["gldwid"]))
          {
            whstr.Append(" and gweza.dqgljgid='" + SqlSafe(requst["gldwid"]) + "'");
          }

          // Keeps only records that have a row in sj_etbj_gweza_gwys with zt=0 whose gwys contains
          // the given text anywhere, through a %...% pattern. _ET supplies the database name
          // prefix for that table.
          if (!string.IsNullOrEmpty(requst["gwys"]))
          {
            whstr.Append(" and gweza.gwezaid  in "
              + "(select gwezaid from " + JDBGeneral.DbHelper._ET + ".dbo.sj_etbj_gweza_gwys "
              + "where gwys like '%" + SqlSafe(requst["gwys"]) + "%' and zt=0)");
          }
          break;
        // Takes the same child and record criteria as gweda, without the dqlx region switch, plus
        // criteria on the sfjl record (sfrq, sffs, zhg).
        case "gweSf":
          if (!string.IsNullOrEmpty(requst["xm"]))
          {
            whstr.Append(" and xse.xm='" + SqlSafe(requst["xm"]) + "'");
          }
          if (!string.IsNullOrEmpty(requst["xb"]))
          {
            whstr.Append(" and xse.xb='" + SqlSafe(requst["xb"]) + "'");
          }
          if (!string.IsNullOrEmpty(requst["csrq"]))
          {
            jdrq1 = requst["csrq"].Split(',').Length > 0 ? requst["csrq"].Split(',')[0] : "";
            jdrq2 = requst["csrq"].Split(',').Length > 1 ? requst["csrq"].Split(',')[1] : "";
            if (!string.IsNullOrEmpty(jdrq1))
            {
              whstr.Append(" and xse.csrq>='" + JGeneral.JString.GMTToLocal(jdrq1).ToString("yyyy-MM-dd") + "'");
            }
            if (!string.IsNullOrEmpty(jdrq2))
            {
              whstr.Append(" and xse.csrq<'" + JGeneral.JString.GMTToLocal(jdrq2).AddDays(1).ToString("yyyy-MM-dd") + "'");
            }
          }
          if (!string.IsNullOrEmpty(requst["larq"]))
          {
            jdrq1 = requst["larq"].Split(',').Length > 0 ? requst["larq"].Split(',')[0] : "";
            jdrq2 = requst["larq"].Split(',').Length > 1 ? requst["larq"].Split(',')[1] : "";
            if (!string.IsNullOrEmpty(jdrq1))
            {
              whstr.Append(" and gweza.jdrq>='" + JGeneral.JString.GMTToLocal(jdrq1).ToString("yyyy-MM-dd") + "'");
            }
            if (!string.IsNullOrEmpty(jdrq2))
            {
              whstr.Append(" and gweza.jdrq<'" + JGeneral.JString.GMTToLocal(jdrq2).AddDays(1).ToString("yyyy-MM-dd") + "'");
            }
          }
          // The sfrq range follows the same "start,end" rule as csrq, applied to sfjl.sfrq.
          if (!string.IsNullOrEmpty(requst["sfrq"]))
          {
            jdrq1 = requst["sfrq"].Split(',').Length > 0 ? requst["sfrq"].Split(',')[0] : "";
            jdrq2 = requst["sfrq"].Split(',').Length > 1 ? requst["sfrq"].Split(',')[1] : "";
            if (!string.IsNullOrEmpty(jdrq1))
            {
              whstr.Append(" and sfjl.sfrq>='" + JGeneral.JString.GMTToLocal(jdrq1).ToString("yyyy-MM-dd") + "'");
            }
            if (!string.IsNullOrEmpty(jdrq2))
            {
              whstr.Append(" and sfjl.sfrq<'" + JGeneral.JString.GMTToLocal(jdrq2).AddDays(1).ToString("yyyy-MM-dd") + "'");
            }
          }
          if (!string.IsNullOrEmpty(requst["sffs"]))
          {
            whstr.Append(" and sfjl.sffs='" + SqlSafe(requst["sffs"]) + "'");
          }
          if (!string.IsNullOrEmpty(requst["ly"]) && requst["ly"] != "不限")
          {
            whstr.Append(" and gweza.ly='" + SqlSafe(requst["ly"]) + "'");
          }
          if (!string.IsNullOrEmpty(requst["ja"]) && requst["ja"] != "不限")
          {
            whstr.Append(" and gweza.ja='" + SqlSafe(requst["ja"]) + "'");
          }
          // Unlike gweda, zhg here is matched against sfjl rather than gweza.
          if (!string.IsNullOrEmpty(requst["zhg"]))
          {
            whstr.Append(" and sfjl.zhg='" + SqlSafe(requst["zhg"]) + "'");
          }
          if (!string.IsNullOrEmpty(requst["ladwid"]))
          {
            whstr.Append(" and gweza.jddwid='" + SqlSafe(requst["ladwid"]) + "'");
          }
          if (!string.IsNullOrEmpty(requst["gldwid"]))
          {
            whstr.Append(" and gweza.dqgljgid='" + SqlSafe(requst["gldwid"]) + "'");
          }
          if (!string.IsNullOrEmpty(requst["gwys"]))
          {
            whstr.Append(" and gweza.gwezaid  in "
              + "(select gwezaid from " + JDBGeneral.DbHelper._ET + ".dbo.sj_etbj_gweza_gwys "
              + "where gwys like '%" + SqlSafe(requst["gwys"]) + "%' and zt=0)");
          }
          break;
        case "jkjc":
          // Only rows with jkjc.zt = 0 are considered, whatever else is requested.
          whstr.Append("  and jkjc.zt=0");
          if (!string.IsNullOrEmpty(requst["xm"]))
          {
            whstr.Append(" and xse.xm='" + SqlSafe(requst["xm"]) + "'");
          }
          if (!string.IsNullOrEmpty(requst["xb"]))
          {
            whstr.Append(" and xse.xb='" + SqlSafe(requst["xb"]) + "'");
          }
          // mq_xm is written without a table alias and relies on the query this text is appended
          // to.
          if (!string.IsNullOrEmpty(requst["mq_xm"]))
          {
            whstr.Append(" and mq_xm='" + SqlSafe(requst["mq_xm"]) + "'");
          }

          if (!string.IsNullOrEmpty(requst["csrq"]))
          {
            jdrq1 = requst["csrq"].Split(',').Length > 0 ? requst["csrq"].Split(',')[0] : "";
            jdrq2 = requst["csrq"].Split(',').Length > 1 ? requst["csrq"].Split(',')[1] : "";
            if (!string.IsNullOrEmpty(jdrq1))
            {
              whstr.Append(" and xse.csrq>='" + JGeneral.JString.GMTToLocal(jdrq1).ToString("yyyy-MM-dd") + "'");
            }
            if (!string.IsNullOrEmpty(jdrq2))
            {
              whstr.Append(" and xse.csrq<'" + JGeneral.JString.GMTToLocal(jdrq2).AddDays(1).ToString("yyyy-MM-dd") + "'");
            }
          }
          // tjrq limits the unqualified rq column with the same inclusive-start,
          // next-day-exclusive-end rule.
          if (!string.IsNullOrEmpty(requst["tjrq"]))
          {
            jdrq1 = requst["tjrq"].Split(',').Length > 0 ? requst["tjrq"].Split(',')[0] : "";
            jdrq2 = requst["tjrq"].Split(',').Length > 1 ? requst["tjrq"].Split(',')[1] : "";
            if (!string.IsNullOrEmpty(jdrq1))
            {
              whstr.Append(" and rq>='" + JGeneral.JString.GMTToLocal(jdrq1).ToString("yyyy-MM-dd") + "'");
            }
            if (!string.IsNullOrEmpty(jdrq2))
            {
              whstr.Append(" and rq<'" + JGeneral.JString.GMTToLocal(jdrq2).AddDays(1).ToString("yyyy-MM-dd") + "'");
            }
          }
          // The request value is first mapped by GetDqid, then looked up for the current operator.
          // When a region is found and its id has six characters, only the first four are kept,
          // which widens the prefix match: 123456 becomes like '1234%'. The truncation is written
          // into the returned model itself. When no region is found, the mapped id is used as the
          // prefix instead.
          if (!string.IsNullOrEmpty(requst["gsd_dqid"]))
          {
            string dqid5 = RegionBusiness.GetDqid(requst["gsd_dqid"]);
            AdminRegion xzdq5 = RegionBusiness.GetModel(currentOperator.yhid, dqid5);
            if (xzdq5 != null)
            {
              if (xzdq5.dqid.Length == 6)
              {
                xzdq5.dqid = xzdq5.dqid.Substring(0, 4);
              }
              whstr.Append(" and xse.gsd_dqid like'" + SqlSafe(xzdq5.dqid) + "%'");
            }
            else
            {
              whstr.Append(" and xse.gsd_dqid like '" + SqlSafe(dqid5) + "%'");
            }
          }
          // dwid is matched against the child's gsdwid.
          if (!string.IsNullOrEmpty(requst["dwid"]))
          {
            whstr.Append(" and xse.gsdwid='" + SqlSafe(requst["dwid"]) + "'");
          }
          break;
        //家庭访问（查询
        case "jtfs":
          switch (dqlx)
          {
            case "hkdz":
              whstr.Append(" and xse.hkdz_dqid like '" + dqid + "%'");
              break;
            case "jtzz":
              whstr.Append(" and xse.jtzz_dqid like '" + dqid + "%'");
              break;
            case "gsd":
              whstr.Append(" and xse.gsd_dqid like '" + dqid + "%'");
              break;
            case "or":
              whstr.Append(" and (dwdm.dqid like '" + dqid + "%' or xse.jtzz_dqid like '" + dqid + "%' or xse.hkdz_dqid like '" + dqid + "%')");
              break;
            case "and":
              whstr.Append(" and (dwdm.dqid like '" + dqid + "%' and xse.jtzz_dqid like '" + dqid + "%' and xse.hkdz_dqid like '" + dqid + "%')");
              break;
          }
          if (!string.IsNullOrEmpty(requst["xm"]))
          {
            whstr.Append(" and xse.xm='" + SqlSafe(requst["xm"]) + "'");
          }
          if (!string.IsNullOrEmpty(requst["xb"]))
          {
            whstr.Append(" and xse.xb='" + SqlSafe(requst["xb"]) + "'");
          }
          if (!string.IsNullOrEmpty(requst["csrq"]))
          {
            jdrq1 = requst["csrq"].Split(',').Length > 0 ? requst["csrq"].Split(',')[0] : "";
            jdrq2 = requst["csrq"].Split(',').Length > 1 ? requst["csrq"].Split(',')[1] : "";
            if (!string.IsNullOrEmpty(jdrq1))
            {
              whstr.Append(" and xse.csrq>='" + JGeneral.JString.GMTToLocal(jdrq1).ToString("yyyy-MM-dd") + "'");
            }
            if (!string.IsNullOrEmpty(jdrq2))
            {
              whstr.Append(" and xse.csrq<'" + JGeneral.JString.GMTToLocal(jdrq2).AddDays(1).ToString("yyyy-MM-dd") + "'");
            }
          }
          if (!string.IsNullOrEmpty(requst["fsrq"]))
          {
            jdrq1 = requst["fsrq"].Split(',').Length > 0 ? requst["fsrq"].Split(',')[0] : "";
            jdrq2 = requst["fsrq"].Split(',').Length > 1 ? requst["fsrq"].Split(',')[1] : "";
            if (!string.IsNullOrEmpty(jdrq1))
            {
              whstr.Append(" and jtfs.fsrq>='" + JGeneral.JString.GMTToLocal(jdrq1).ToString("yyyy-MM-dd") + "'");
            }
            if (!string.IsNullOrEmpty(jdrq2))
            {
              whstr.Append(" and jtfs.fsrq<'" + JGeneral.JString.GMTToLocal(jdrq2).AddDays(1).ToString("yyyy-MM-dd") + "'");
            }
          }
          // The request holds a staff id, but the condition compares names: the id is looked up
          // for the current operator and that person's xm is matched. If the lookup finds nobody,
          // the current operator's own name is used. Once fsys is given, the filter is therefore
          // never dropped.
          if (!string.IsNullOrEmpty(requst["fsys"]))
          {
            StaffDictionary fsys = UnitPersonnelBll.GetModel(currentOperator.yhid, requst["fsys"]);
            if (fsys != null)
            {
              whstr.Append(" and fsys='" + SqlSafe(fsys.xm) + "'");
            }
            else
            {
              whstr.Append(" and fsys='" + SqlSafe(currentOperator.xm) + "'");
            }

          }
          // This uses the same lookup and fallback to the current operator's name as fsys, applied
          // to the lrys column.
          if (!string.IsNullOrEmpty(requst["lrys"]))
          {
            StaffDictionary lrys = UnitPersonnelBll.GetModel(currentOperator.yhid, requst["lrys"]);
            if (lrys != null)
            {
              whstr.Append(" and lrys='" + SqlSafe(lrys.xm) + "'");
            }
            else
            {
              whstr.Append(" and lrys='" + SqlSafe(currentOperator.xm) + "'");
            }
          }
          // 待访视 keeps visits whose etid has no sj_etbj_jbzl row with zt=0, and 已访视 keeps those
          // that have one. Any other fszt value adds nothing.
          if (!string.IsNullOrEmpty(requst["fszt"]))
          {
            if (requst["fszt"] == "待访视")
            {
              whstr.Append(" and jtfs.etid not in (select etid from " + JDBGeneral.DbHelper._ET + ".dbo.sj_etbj_jbzl"
                + " where zt=0)");
            }
            else if (requst["fszt"] == "已访视")
            {
              whstr.Append(" and jtfs.etid in (select etid from " + JDBGeneral.DbHelper._ET + ".dbo.sj_etbj_jbzl"
                + " where zt=0)");
            }
          }
          break;
        //基本资料数据
        case "jbzl":
          // Only rows where both xse and jbzl have zt = 0 are considered.
          whstr.Append("  and xse.zt=0 and jbzl.zt=0 ");
          if (!string.IsNullOrEmpty(requst["xm"]))
          {
            whstr.Append(" and xse.xm='" + SqlSafe(requst["xm"]) + "'");
          }
          if (!string.IsNullOrEmpty(requst["xb"]))
          {
            whstr.Append(" and xse.xb='" + SqlSafe(requst["xb"]) + "'");
          }
          // cxfl and jd are unqualified columns, matched exactly.
          if (!string.IsNullOrEmpty(requst["cxfl"]))
          {
            whstr.Append(" and cxfl='" + SqlSafe(requst["cxfl"]) + "'");
          }
          if (!string.IsNullOrEmpty(requst["jd"]))
          {
            whstr.Append(" and jd='" + SqlSafe(requst["jd"]) + "'");
          }
          if (!string.IsNullOrEmpty(requst["mq_xm"]))
          {
            whstr.Append(" and mq_xm='" + SqlSafe(requst["mq_xm"]) + "'");
          }
          if (!string.IsNullOrEmpty(requst["csrq"]))
          {
            jdrq1 = requst["csrq"].Split(',').Length > 0 ? requst["csrq"].Split(',')[0] : "";
            jdrq2 = requst["csrq"].Split(',').Length > 1 ? requst["csrq"].Split(',')[1] : "";
            if (!string.IsNullOrEmpty(jdrq1))
            {
              whstr.Append(" and xse.csrq>='" + JGeneral.JString.GMTToLocal(jdrq1).ToString("yyyy-MM-dd") + "'");
            }
            if (!string.IsNullOrEmpty(jdrq2))
            {
              whstr.Append(" and xse.csrq<'" + JGeneral.JString.GMTToLocal(jdrq2).AddDays(1).ToString("yyyy-MM-dd") + "'");
            }
          }

          if (!string.IsNullOrEmpty(requst["jdrq"]))
          {
            jdrq1 = requst["jdrq"].Split(',').Length > 0 ? requst["jdrq"].Split(',')[0] : "";
            jdrq2 = requst["jdrq"].Split(',').Length > 1 ? requst["jdrq"].Split(',')[1] : "";
            if (!string.IsNullOrEmpty(jdrq1))
            {
              whstr.Append(" and jbzl.jdrq>='" + JGeneral.JString.GMTToLocal(jdrq1).ToString("yyyy-MM-dd") + "'");
            }
            if (!string.IsNullOrEmpty(jdrq2))
            {
              whstr.Append(" and jbzl.jdrq<'" + JGeneral.JString.GMTToLocal(jdrq2).AddDays(1).ToString("yyyy-MM-dd") + "'");
            }
          }
          // This uses the same region lookup and six-to-four truncation as jkjc, here with its own
          // local names.
          if (!string.IsNullOrEmpty(requst["gsd_dqid"]))
          {
            string dqid1 = RegionBusiness.GetDqid(requst["gsd_dqid"]);
            AdminRegion xzdq = RegionBusiness.GetModel(currentOperator.yhid, dqid1);
            if (xzdq != null)
            {
              if (xzdq.dqid.Length == 6)
              {
                xzdq.dqid = xzdq.dqid.Substring(0, 4);
              }
              whstr.Append(" and xse.gsd_dqid like'" + SqlSafe(xzdq.dqid) + "%'");
            }
            else
            {
              whstr.Append(" and xse.gsd_dqid like '" + SqlSafe(dqid1) + "%'");
            }
          }
          if (!string.IsNullOrEmpty(requst["dwid"]))
          {
            whstr.Append(" and xse.gsdwid='" + SqlSafe(requst["dwid"]) + "'");
          }
          break;
        //预约体征
        case "yytz":
          // Unlike the jkjc and jbzl cases, the region condition here is added even when gsd_dqid
          // is absent from the request. It then uses whatever GetDqid and GetModel return for that
          // input.
          string dqid2 = RegionBusiness.GetDqid(requst["gsd_dqid"]);
          AdminRegion xzdq1 = RegionBusiness.GetModel(currentOperator.yhid, dqid2);
          if (xzdq1 != null)
          {
            if (xzdq1.dqid.Length == 6)
            {
              xzdq1.dqid = xzdq1.dqid.Substring(0, 4);
            }
            whstr.Append(" and xse.gsd_dqid like'" + SqlSafe(xzdq1.dqid) + "%'");
          }
          else
          {
            whstr.Append(" and xse.gsd_dqid like '" + SqlSafe(dqid2) + "%'");
          }
          if (!string.IsNullOrEmpty(requst["dwid"]))
          {
            whstr.Append(" and xse.gsdwid='" + SqlSafe(requst["dwid"]) + "'");
          }
          if (!string.IsNullOrEmpty(requst["xm"]))
          {
            whstr.Append(" and xse.xm='" + SqlSafe(requst["xm"]) + "'");
          }
          // The yyrq range on yytz uses the same "start,end" rule as the other dates.
          if (!string.IsNullOrEmpty(requst["yyrq"]))
          {
            jdrq1 = requst["yyrq"].Split(',').Length > 0 ? requst["yyrq"].Split(',')[0] : "";
            jdrq2 = requst["yyrq"].Split(',').Length > 1 ? requst["yyrq"].Split(',')[1] : "";
            if (!string.IsNullOrEmpty(jdrq1))
            {
              whstr.Append(" and yytz.yyrq>='" + JGeneral.JString.GMTToLocal(jdrq1).ToString("yyyy-MM-dd") + "'");
            }
            if (!string.IsNullOrEmpty(jdrq2))
            {
              whstr.Append(" and  yytz.yyrq<'" + JGeneral.JString.GMTToLocal(jdrq2).AddDays(1).ToString("yyyy-MM-dd") + "'");
            }
          }
          break;
        case "zeacx":
          // This branch handles the region in the same unconditional way as yytz, and its date
          // range applies to zae.jdrq.
          string dqid3 = RegionBusiness.GetDqid(requst["gsd_dqid"]);
          AdminRegion xzdq3 = RegionBusiness.GetModel(currentOperator.yhid, dqid3);
          if (xzdq3 != null)
          {
            if (xzdq3.dqid.Length == 6)
            {
              xzdq3.dqid = xzdq3.dqid.Substring(0, 4);
            }
            whstr.Append(" and xse.gsd_dqid like'" + SqlSafe(xzdq3.dqid) + "%'");
          }
          else
          {
            whstr.Append(" and xse.gsd_dqid like '" + SqlSafe(dqid3) + "%'");
          }
          if (!string.IsNullOrEmpty(requst["dwid"]))
          {
            whstr.Append(" and xse.gsdwid='" + SqlSafe(requst["dwid"]) + "'");
          }
          if (!string.IsNullOrEmpty(requst["xm"]))
          {
            whstr.Append(" and xse.xm='" + SqlSafe(requst["xm"]) + "'");
          }
          if (!string.IsNullOrEmpty(requst["jdrq"]))
          {
            jdrq1 = requst["jdrq"].Split(',').Length > 0 ? requst["jdrq"].Split(',')[0] : "";
            jdrq2 = requst["jdrq"].Split(',').Length > 1 ? requst["jdrq"].Split(',')[1] : "";
            if (!string.IsNullOrEmpty(jdrq1))
            {
              whstr.Append(" and zae.jdrq>='" + JGeneral.JString.GMTToLocal(jdrq1).ToString("yyyy-MM-dd") + "'");
            }
            if (!string.IsNullOrEmpty(jdrq2))
            {
              whstr.Append(" and  zae.jdrq<'" + JGeneral.JString.GMTToLocal(jdrq2).AddDays(1).ToString("yyyy-MM-dd") + "'");
            }
          }
          break;
        case "zaefz":
          // This branch handles the region in the same unconditional way as yytz. The fzrq range
          // uses an unqualified column.
          string dqid4 = RegionBusiness.GetDqid(requst["gsd_dqid"]);
          AdminRegion xzdq4 = RegionBusiness.GetModel(currentOperator.yhid, dqid4);
          if (xzdq4 != null)
          {
            if (xzdq4.dqid.Length == 6)
            {
              xzdq4.dqid = xzdq4.dqid.Substring(0, 4);
            }
            whstr.Append(" and xse.gsd_dqid like'" + SqlSafe(xzdq4.dqid) + "%'");
          }
          else
          {
            whstr.Append(" and xse.gsd_dqid like '" + SqlSafe(dqid4) + "%'");
          }
          if (!string.IsNullOrEmpty(requst["dwid"]))
          {
            whstr.Append(" and xse.gsdwid='" + SqlSafe(requst["dwid"]) + "'");
          }
          if (!string.IsNullOrEmpty(requst["xm"]))
          {
            whstr.Append(" and xse.xm='" + SqlSafe(requst["xm"]) + "'");
          }
          if (!string.IsNullOrEmpty(requst["fzrq"]))
          {
            jdrq1 = requst["fzrq"].Split(',').Length > 0 ? requst["fzrq"].Split(',')[0] : "";
            jdrq2 = requst["fzrq"].Split(',').Length > 1 ? requst["fzrq"].Split(',')[1] : "";
            if (!string.IsNullOrEmpty(jdrq1))
            {
              whstr.Append(" and fzrq>='" + JGeneral.JString.GMTToLocal(jdrq1).ToString("yyyy-MM-dd") + "'");
            }
            if (!string.IsNullOrEmpty(jdrq2))
            {
              whstr.Append(" and  fzrq<'" + JGeneral.JString.GMTToLocal(jdrq2).AddDays(1).ToString("yyyy-MM-dd") + "'");
            }
          }
          // ja is compared as given against zae.ja, with no 不限 check as in gweda and gweSf.
          if (!string.IsNullOrEmpty(requst["ja"]))
          {
            whstr.Append(" and zae.ja='" + SqlSafe(requst["ja"]) + "'");
          }
          break;

      }
      return whstr.ToString();
    }
    #endregion
    /// <summary>
    /// Returns the rows of sj_jtet_yey with zt=0 as value/text pairs taken from yeyid and mc, for a
    /// selection list, wrapped by CallBackCode.
    /// </summary>
    public string yeyList()
    {
      try
      {
        DataSet ds = new DataSet();
        ds = JDBGeneral.DbHelper.Query("select yeyid as value,mc as text from " + JDBGeneral.DbHelper._ET + ".dbo.sj_jtet_yey where zt=0");
        ds.Dispose();
        // The grid text is appended to the shared _json buffer, so anything already in it stays in
        // front.
        _json.Append(JGeneral.JString.DataTableToDataGrid(ds.Tables[0]));
        strCode = JGeneral.StatusCode._200;
        strMsg = "数据获取成功！";
      }
      catch (Exception ex)
      {
        // On failure only the message is set. strCode keeps whatever value it had before, and
        // _json is still returned.
        strMsg = JGeneral.JString.ReplaceAll(ex.Message);
      }
      // Trailing commas are removed from the JSON text before it is passed as the data field.
      return JGeneral.JString.CallBackCode(strCode, strMsg, "data", _json.ToString().TrimEnd(','));

    }
  }
}
