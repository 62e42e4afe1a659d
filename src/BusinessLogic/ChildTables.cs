/*
 * Binds child-health, region, unit, staff, photo, referral and setting tables to their models
 * through bTable, and holds the growth-evaluation arithmetic on ChildBasicBusiness. The age
 * helpers turn a birth date and a measurement date into whole months, years and days; getBz reads
 * one row of seven cut-offs from a standard table, and the private band functions place a value
 * against those cut-offs. The public pj_ methods pick the standard row by age, by height, or by
 * the nearest lower age, fill their ref outputs starting from empty strings, and return false when
 * no row exists. A few classes hide base methods to reorder arguments or add a filter.
 */
using System;
using System.Linq;
using JDBGeneral;
using JGeneral;
using DataModels;

namespace BusinessLogic
{
    /// <summary>
    /// 儿童基本信息
    /// </summary>
    public class ChildInfoBusiness : bTable<ChildInfoBusiness, ChildRecord>
    {
        /// <summary>
        /// Most bindings here use the _ET database; the region, unit, staff and setting tables use
        /// _DM, personal information uses _FN, and photos use _PH.
        /// </summary>
        public ChildInfoBusiness() : base(DbHelper._ET, "sj_et_xse", "etid") { }
    }

    /// <summary>
    /// 儿童保健基本资料；年龄计算
    /// </summary>
    public class ChildBasicBusiness : bTable<ChildBasicBusiness, ChildBasicInfo>
    {
        public ChildBasicBusiness() : base(DbHelper._ET, "sj_etbj_jbzl", "etid") { }

        /// <summary>
        /// 满周岁数
        /// </summary>
        public static int getTotalYears(DateTime csrq, DateTime rq)
        {
            // Whole years are completed months divided by 12 with integer truncation, e.g. 35
            // months gives 2.
            return getTotalMonths(csrq, rq) / 12;
        }

        /// <summary>
        /// 满月数
        /// </summary>
        public static int getTotalMonths(DateTime csrq, DateTime rq)
        {
            // Counts calendar months between the dates, less one when the day of month has not yet
            // been reached: born on the 20th and measured on the 10th two months later gives 2 - 1
            // = 1. A measurement before birth is clamped to 0.
            int months = (rq.Year - csrq.Year) * 12 + rq.Month - csrq.Month - (rq.Day < csrq.Day ? 1 : 0);
            return months < 0 ? 0 : months;
        }

        /// <summary>
        /// 天数
        /// </summary>
        public static int getTotalDays(DateTime csrq, DateTime rq)
        {
            // Times of day are dropped, so only calendar dates count; the result is negative when
            // rq is before csrq.
            return (rq.Date - csrq.Date).Days;
        }

        /// <summary>
        /// 年龄（岁）
        /// </summary>
        public static int getYears(DateTime csrq, DateTime rq)
        {
            return getTotalYears(csrq, rq);
        }

        /// <summary>
        /// 年龄中不足一岁的月数
        /// </summary>
        public static int getMonths(DateTime csrq, DateTime rq)
        {
            // Months left over after whole years, e.g. 35 months gives 11.
            return getTotalMonths(csrq, rq) % 12;
        }

        /// <summary>
        /// 实足年龄：X岁Y个月Z天
        /// </summary>
        public static string SZNL(DateTime csrq, DateTime rq)
        {
            // Days are counted from the birth date moved forward by the completed months: 14
            // months and 5 days gives 1岁2个月5天, 12 months and 0 days gives 1岁, and a same-day
            // measurement gives 0天 because the day part is kept whenever months is 0.
            int months = getTotalMonths(csrq, rq);
            int days = (rq.Date - csrq.Date.AddMonths(months)).Days;
            return (months / 12 > 0 ? months / 12 + "岁" : "") + (months % 12 > 0 ? months % 12 + "个月" : "") + (days > 0 || months == 0 ? days + "天" : "");
        }

        /// <summary>
        /// 读一行评价标准：et_3,et_2,et_1,pjz,et1,et2,et3 七个界值（离差法为 -3SD～+3SD，百分位法为 P3,P10,P25,P50,P75,P90,P97）；没有或有空值时为 null
        /// </summary>
        private static decimal[] getBz(string sql, params System.Data.Common.DbParameter[] parameters)
        {
            // The caller supplies the table name and WHERE clause; the seven columns come back in
            // a fixed order, so bz[3] is pjz and bz[0] and bz[6] are the outer cut-offs.
            System.Data.DataSet ds = DbHelper.Query("select et_3,et_2,et_1,pjz,et1,et2,et3 from " + sql, parameters);
            if (ds.Tables.Count == 0 || ds.Tables[0].Rows.Count == 0)
            {
                return null;
            }
            // Only the first row is used, and any null column makes the whole standard unusable.
            System.Data.DataRow dr = ds.Tables[0].Rows[0];
            decimal[] bz = new decimal[7];
            for (int i = 0; i < 7; i++)
            {
                if (dr[i] == DBNull.Value)
                {
                    return null;
                }
                bz[i] = Convert.ToDecimal(dr[i]);
            }
            return bz;
        }

        /// <summary>
        /// 年龄别标准（bz_et_nlsg、bz_et_nltz）：标准名、性别、月龄完全相同的一行
        /// </summary>
        private static decimal[] getNlBz(string bm, string dl, string xb, int yl)
        {
            // An empty dl yields null without running any query.
            if (string.IsNullOrEmpty(dl))
            {
                return null;
            }
            // Age-based standards must match the month exactly, so a month missing from the table
            // gives null.
            return getBz(DbHelper._ET + ".dbo." + bm + " where dl=@dl and xb=@xb and yl=@yl",
                DbHelper.Parameter("@dl", dl), DbHelper.Parameter("@xb", xb), DbHelper.Parameter("@yl", yl));
        }

        /// <summary>
        /// 月龄：yl 不是整数时按出生日期和测量日期计算
        /// </summary>
        private static int getYl(string yl, DateTime csrq, DateTime fsrq)
        {
            int months;
            // yl is used as given when it parses as an integer, e.g. "18"; otherwise, including
            // null or text such as "1岁6月", the month age is computed from the dates.
            if (!int.TryParse(yl, out months))
            {
                months = getTotalMonths(csrq, fsrq);
            }
            return months;
        }

        /// <summary>
        /// 身高别体重标准（bz_et_sgtz）：不超过身高的最大一行；身高超出标准表最大值时没有
        /// </summary>
        private static decimal[] getSgBz(string dl, string xb, decimal sg)
        {
            if (string.IsNullOrEmpty(dl))
            {
                return null;
            }
            // Picks the row with the largest sg not above the height, and only when some row
            // reaches or exceeds it: with rows every 0.5 cm, 80.3 uses the 80.0 row, while a
            // height above the table's maximum or below its minimum finds no row and gives null.
            return getBz(DbHelper._ET + ".dbo.bz_et_sgtz where dl=@dl and xb=@xb"
                + " and sg=(select max(sg) from " + DbHelper._ET + ".dbo.bz_et_sgtz where dl=@dl and xb=@xb and sg<=@sg)"
                + " and exists (select 1 from " + DbHelper._ET + ".dbo.bz_et_sgtz where dl=@dl and xb=@xb and sg>=@sg)",
                DbHelper.Parameter("@dl", dl), DbHelper.Parameter("@xb", xb), DbHelper.Parameter("@sg", sg));
        }

        /// <summary>
        /// 离差法位置：-3sd（&lt;-3SD）、-2sd（-3SD～-2SD）、-1sd（-2SD～-1SD）、均值（-1SD～+1SD）、+1sd（+1SD～+2SD）、+2sd（+2SD～+3SD）、+3sd（≥+3SD）
        /// </summary>
        private static string lcBand(decimal v, decimal[] bz)
        {
            // Each value falls in exactly one band, and a value equal to a cut-off belongs to the
            // band above it, e.g. v equal to bz[4] gives +1sd; bz[3] is not compared here.
            if (v < bz[0]) return "-3sd";
            if (v < bz[1]) return "-2sd";
            if (v < bz[2]) return "-1sd";
            if (v < bz[4]) return "均值";
            if (v < bz[5]) return "+1sd";
            if (v < bz[6]) return "+2sd";
            return "+3sd";
        }

        /// <summary>
        /// 均值上下：均上（≥均值）、均下
        /// </summary>
        private static string avgSide(decimal v, decimal[] bz)
        {
            // A value equal to the median counts as 均上.
            return v >= bz[3] ? "均上" : "均下";
        }

        /// <summary>
        /// 六级评价（同 GrowthAssessor）：下、中下、中-、中+、中上、上
        /// </summary>
        private static string grade6(decimal v, decimal[] bz)
        {
            // Only bz[1] to bz[5] are compared, so values below -3SD share 下 with the -3SD to -2SD
            // band.
            if (v < bz[1]) return "下";
            if (v < bz[2]) return "中下";
            if (v < bz[3]) return "中-";
            if (v < bz[4]) return "中+";
            if (v < bz[5]) return "中上";
            return "上";
        }

        /// <summary>
        /// 百分位位置：P3以下、P3～P10、…、P90～P97、P97以上
        /// </summary>
        private static string bfBand(decimal v, decimal[] bz)
        {
            // Boundaries go to the higher band: v equal to bz[2] fails v < bz[1] and v < bz[2],
            // then meets v < bz[3] and gives P25～P50.
            string[] p = { "P3", "P10", "P25", "P50", "P75", "P90", "P97" };
            if (v < bz[0]) return "P3以下";
            for (int i = 1; i < 7; i++)
            {
                if (v < bz[i]) return p[i - 1] + "～" + p[i];
            }
            return "P97以上";
        }

        /// <summary>
        /// 百分位五级评价：下（&lt;P3）、中下（P3～P25）、中（P25～P75）、中上（P75～P97）、上（≥P97）
        /// </summary>
        private static string bfGrade5(decimal v, decimal[] bz)
        {
            // Only the P3, P25, P75 and P97 cut-offs are used, i.e. bz[0], bz[2], bz[4] and bz[6].
            if (v < bz[0]) return "下";
            if (v < bz[2]) return "中下";
            if (v < bz[4]) return "中";
            if (v < bz[6]) return "中上";
            return "上";
        }

        /// <summary>
        /// 年龄别身高、体重评价的公共部分；bm 为标准表，lb 为低于 -2SD 时的结论
        /// </summary>
        private static bool pj_nl(string bm, string lb, string yl, string etbj_pjbz_lcf, string etbj_pjbz_bff, string xb, decimal v, DateTime csrq, DateTime fsrq,
            ref string lcpj1, ref string lcpj2, ref string lcpj3, ref string lcpj4, ref string lcpj6, ref string ffbz)
        {
            // All outputs are reset first, so a false return leaves them empty instead of holding
            // an earlier evaluation.
            lcpj1 = lcpj2 = lcpj3 = lcpj4 = lcpj6 = ffbz = string.Empty;
            int months = getYl(yl, csrq, fsrq);
            // etbj_pjbz_lcf is passed as the dl of the deviation standard and is required;
            // etbj_pjbz_bff selects the percentile standard and is optional; both are read for the
            // same month age.
            decimal[] bz = getNlBz(bm, etbj_pjbz_lcf, xb, months);
            if (bz == null)
            {
                return false;
            }
            lcpj1 = lcBand(v, bz);
            lcpj2 = avgSide(v, bz);
            ffbz = grade6(v, bz);
            // The low conclusion is set when the value is below bz[1], the -2SD cut-off.
            if (v < bz[1])
            {
                lcpj6 = lb + "；";
            }
            decimal[] bf = getNlBz(bm, etbj_pjbz_bff, xb, months);
            // Without a percentile row, lcpj3 and lcpj4 stay empty but the result is still true.
            if (bf != null)
            {
                lcpj3 = bfBand(v, bf);
                lcpj4 = bfGrade5(v, bf);
            }
            return true;
        }

        /// <summary>
        /// 年龄别身高评价；没有离差法标准时返回 false
        /// lcpj1 离差法位置（-3sd…均值…+3sd），lcpj2 均上/均下，lcpj3、lcpj4 百分位法位置和五级（存 sc_bfpj1、sc_bfpj2），
        /// lcpj6 结论（低于 -2SD 为“生长迟缓；”，否则空），ffbz 六级评价（存 sc_lcpj6）
        /// </summary>
        public static bool pj_sg(string yl, string etbj_pjbz_lcf, string etbj_pjbz_bff, string xb, decimal sg, DateTime csrq, DateTime fsrq,
            ref string lcpj1, ref string lcpj2, ref string lcpj3, ref string lcpj4, ref string lcpj6, ref string ffbz)
        {
            return pj_nl("bz_et_nlsg", "生长迟缓", yl, etbj_pjbz_lcf, etbj_pjbz_bff, xb, sg, csrq, fsrq,
                ref lcpj1, ref lcpj2, ref lcpj3, ref lcpj4, ref lcpj6, ref ffbz);
        }

        /// <summary>
        /// 年龄别体重评价；同 pj_sg，标准表 bz_et_nltz，低于 -2SD 的结论为“低体重；”
        /// </summary>
        public static bool pj_tz(string yl, string etbj_pjbz_lcf, string etbj_pjbz_bff, string xb, decimal tz, DateTime csrq, DateTime fsrq,
            ref string lcpj1, ref string lcpj2, ref string lcpj3, ref string lcpj4, ref string lcpj6, ref string ffbz)
        {
            return pj_nl("bz_et_nltz", "低体重", yl, etbj_pjbz_lcf, etbj_pjbz_bff, xb, tz, csrq, fsrq,
                ref lcpj1, ref lcpj2, ref lcpj3, ref lcpj4, ref lcpj6, ref ffbz);
        }

        /// <summary>
        /// 身高别体重评价；没有标准时返回 false
        /// lcpj1 离差法位置，lcpj2 均上/均下，ffbz 六级评价；lcpj6 结论：低于 -2SD “消瘦；”，
        /// 超过均值 10%～19% “超重；”，20%～29% “轻度肥胖；”，30%～49% “中度肥胖；”，50% 以上 “重度肥胖；”
        /// </summary>
        public static bool pj_sgtz(string yl, string etbj_pjbz_lcf, string xb, decimal sg, decimal tz, DateTime csrq, DateTime fsrq,
            ref string lcpj1, ref string lcpj2, ref string lcpj6, ref string ffbz)
        {
            lcpj1 = lcpj2 = lcpj6 = ffbz = string.Empty;
            decimal[] bz = getSgBz(etbj_pjbz_lcf, xb, sg);
            if (bz == null)
            {
                return false;
            }
            lcpj1 = lcBand(tz, bz);
            lcpj2 = avgSide(tz, bz);
            ffbz = grade6(tz, bz);
            // Below -2SD gives 消瘦 and the percentage test is skipped.
            if (tz < bz[1])
            {
                lcpj6 = "消瘦；";
            }
            else if (bz[3] > 0)
            {
                // Excess over the median weight in percent: a median of 10 kg and a weight of 12.5
                // kg give (12.5 - 10) * 100 / 10 = 25, so 轻度肥胖; weights below the median or under
                // 10% over it leave lcpj6 empty. The bz[3] > 0 check avoids dividing by zero.
                decimal cg = (tz - bz[3]) * 100 / bz[3];
                if (cg >= 50) lcpj6 = "重度肥胖；";
                else if (cg >= 30) lcpj6 = "中度肥胖；";
                else if (cg >= 20) lcpj6 = "轻度肥胖；";
                else if (cg >= 10) lcpj6 = "超重；";
            }
            return true;
        }

        /// <summary>
        /// 营养状况评价（离差法）；lcpj1、lcpj2、ffbz 同 pj_sgtz，没有身高别体重标准时返回 false
        /// lcpj6 为全部结论：年龄别身高 &lt;-2SD “生长迟缓；”，年龄别体重 &lt;-2SD “低体重；”，
        /// 身高别体重 &lt;-2SD “消瘦；”、+1SD～+2SD “超重；”、≥+2SD “肥胖；”
        /// </summary>
        public static bool pj_sgtz_yypj(string yl, string etbj_pjbz_lcf, string xb, decimal sg, decimal tz, DateTime csrq, DateTime fsrq,
            ref string lcpj1, ref string lcpj2, ref string lcpj6, ref string ffbz)
        {
            // Unlike pj_sgtz, conclusions are appended to lcpj6 in order, so one call may give
            // several, e.g. 生长迟缓；低体重；消瘦；.
            lcpj1 = lcpj2 = lcpj6 = ffbz = string.Empty;
            int months = getYl(yl, csrq, fsrq);
            // Both age standards use the deviation standard only, with the same month age; a
            // missing age row just skips its conclusion.
            decimal[] nlsg = getNlBz("bz_et_nlsg", etbj_pjbz_lcf, xb, months);
            if (nlsg != null && sg < nlsg[1])
            {
                lcpj6 += "生长迟缓；";
            }
            decimal[] nltz = getNlBz("bz_et_nltz", etbj_pjbz_lcf, xb, months);
            if (nltz != null && tz < nltz[1])
            {
                lcpj6 += "低体重；";
            }
            decimal[] bz = getSgBz(etbj_pjbz_lcf, xb, sg);
            // When no height-based row exists the method returns false, but lcpj6 may already hold
            // the age-based conclusions.
            if (bz == null)
            {
                return false;
            }
            lcpj1 = lcBand(tz, bz);
            lcpj2 = avgSide(tz, bz);
            ffbz = grade6(tz, bz);
            // Here overweight and obesity follow the SD cut-offs instead of the median percentage
            // used by pj_sgtz: at or above bz[5] (+2SD) is 肥胖, and from bz[4] (+1SD) up is 超重.
            if (tz < bz[1]) lcpj6 += "消瘦；";
            else if (tz >= bz[5]) lcpj6 += "肥胖；";
            else if (tz >= bz[4]) lcpj6 += "超重；";
            return true;
        }

        /// <summary>
        /// 头围评价：按测量日期的月龄取不超过月龄的最近一行标准（同 GetTwBz）；没有标准时返回 false
        /// lcpj1 离差法位置（-3sd…均值…+3sd）
        /// </summary>
        public static bool pj_tw(string etbj_who, string xb, decimal tw, DateTime csrq, DateTime fsrq, ref string lcpj1)
        {
            lcpj1 = string.Empty;
            if (string.IsNullOrEmpty(etbj_who))
            {
                return false;
            }
            // The month age always comes from the dates here, and the row is the one with the
            // largest yl not above it, with no upper check, so an older child keeps the last row;
            // an age below the table's first month finds none.
            decimal[] bz = getBz(DbHelper._ET + ".dbo.bz_et_nltw where dl=@dl and xb=@xb"
                + " and yl=(select max(yl) from " + DbHelper._ET + ".dbo.bz_et_nltw where dl=@dl and xb=@xb and yl<=@yl)",
                DbHelper.Parameter("@dl", etbj_who), DbHelper.Parameter("@xb", xb), DbHelper.Parameter("@yl", getTotalMonths(csrq, fsrq)));
            if (bz == null)
            {
                return false;
            }
            lcpj1 = lcBand(tw, bz);
            return true;
        }

        /// <summary>
        /// 贫血分度：正常、轻度贫血、中度贫血、重度贫血、极重度贫血
        /// etbj_kind_xsspj 为 true 时 xss 是血红蛋白（g/L），false 时是血色素（g/dL，乘 10 后评价）。
        /// 正常下限：新生儿（28 天内）145，1～4 月 90，4～6 月 100，6 月～6 岁 110，6 岁以上 120；
        /// 新生儿 120、90、60 以下分别为中度、重度、极重度，其余年龄 90、60、30 以下分别为中度、重度、极重度
        /// </summary>
        public static string pj_xss(bool etbj_kind_xsspj, decimal xss, DateTime csrq, DateTime dqrq)
        {
            // With the flag false the input is in g/dL and is scaled by 10, e.g. 10.5 becomes 105.
            decimal hb = etbj_kind_xsspj ? xss : xss * 10;
            // Any age under 28 days, including a dqrq before csrq, uses the newborn thresholds.
            if (getTotalDays(csrq, dqrq) < 28)
            {
                if (hb >= 145) return "正常";
                if (hb >= 120) return "轻度贫血";
                if (hb >= 90) return "中度贫血";
                if (hb >= 60) return "重度贫血";
                return "极重度贫血";
            }
            int months = getTotalMonths(csrq, dqrq);
            // The lower limit is set by completed months: under 4 gives 90, 4 to 5 gives 100, 6 to
            // 71 gives 110, and 72 and up gives 120. E.g. 8 months at 105 g/L is below 110 but at
            // least 90, so 轻度贫血.
            decimal xx = months < 4 ? 90 : months < 6 ? 100 : months < 72 ? 110 : 120;
            if (hb >= xx) return "正常";
            if (hb >= 90) return "轻度贫血";
            if (hb >= 60) return "中度贫血";
            if (hb >= 30) return "重度贫血";
            return "极重度贫血";
        }
    }

    /// <summary>
    /// 儿童基本情况
    /// </summary>
    public class bSjetxsejbqk : bTable<bSjetxsejbqk, ChildBasicCondition>
    {
        public bSjetxsejbqk() : base(DbHelper._ET, "sj_et_xse_jbqk", "etid") { }

        /// <summary>
        /// 按儿童id取基本情况（儿童id在前）
        /// </summary>
        public new static ChildBasicCondition GetModel(string etid, string yhid)
        {
            // Hides the base GetModel so callers pass etid first; the base is still called with
            // yhid first.
            return bTable<bSjetxsejbqk, ChildBasicCondition>.GetModel(yhid, etid);
        }
    }

    /// <summary>
    /// 儿童健康检查
    /// </summary>
    public class ChildCheckBusiness : bTable<ChildCheckBusiness, HealthCheckup>
    {
        public ChildCheckBusiness() : base(DbHelper._ET, "sj_etbj_jkjc", "tjid") { }
    }

    /// <summary>
    /// 家庭访视
    /// </summary>
    public class FamilyFeedingService : bTable<FamilyFeedingService, HomeVisitRecord>
    {
        public FamilyFeedingService() : base(DbHelper._ET, "sj_et_jtfs", "sjid") { }
    }

    /// <summary>
    /// 视力筛查
    /// </summary>
    public class HearingScreeningService : bTable<HearingScreeningService, ScreeningRecord>
    {
        public HearingScreeningService() : base(DbHelper._ET, "sj_et_slsc", "scid") { }
    }

    /// <summary>
    /// 托幼机构儿童体检
    /// </summary>
    public class ChildExamService : bTable<ChildExamService, sj_jtet_kb_ettj>
    {
        public ChildExamService() : base(DbHelper._ET, "sj_jtet_kb_ettj", "sjid") { }
    }

    /// <summary>
    /// 行政地区
    /// </summary>
    public class RegionBusiness : bTable<RegionBusiness, AdminRegion>
    {
        public RegionBusiness() : base(DbHelper._DM, "dm_xtgl_xzdq", "dqid") { }

        /// <summary>
        /// 多级地区取最后一级的地区编码
        /// </summary>
        public static string GetDqid(string arrdqid)
        {
            return JString.GetDqid(arrdqid);
        }
    }

    /// <summary>
    /// 单位代码
    /// </summary>
    public class bDmxtgldwdm : bTable<bDmxtgldwdm, OrgUnit>
    {
        public bDmxtgldwdm() : base(DbHelper._DM, "dm_xtgl_dwdm", "dwid") { }
    }

    /// <summary>
    /// 单位人员
    /// </summary>
    public class UnitPersonnelBll : bTable<UnitPersonnelBll, StaffDictionary>
    {
        public UnitPersonnelBll() : base(DbHelper._DM, "dm_xtgl_dwdm_ry", "ryid") { }
    }

    /// <summary>
    /// 妇幼保健个人信息
    /// </summary>
    public class bSjfybjgrxx : bTable<bSjfybjgrxx, MaternalPersonInfo>
    {
        public bSjfybjgrxx() : base(DbHelper._FN, "sj_fybj_grxx", "grid") { }
    }

    /// <summary>
    /// 儿童异常筛查案例
    /// </summary>
    public class bSjfnbjycsal : bTable<bSjfnbjycsal, InfantScreeningCase>
    {
        public bSjfnbjycsal() : base(DbHelper._ET, "sj_fnbj_ycs_al", "sjid") { }
    }

    /// <summary>
    /// 照片
    /// </summary>
    public class bSjphotoimg : bTable<bSjphotoimg, sj_photo_img>
    {
        public bSjphotoimg() : base(DbHelper._PH, "sj_photo_img", "dybid") { }

        /// <summary>
        /// 照片按来源表与来源id（dyb, dybid）修改
        /// </summary>
        public new static bool Update(sj_photo_img model)
        {
            // Adds a dyb condition to the statement UpdateSql builds, so the update also matches
            // on the source table; returns true when ExecuteSql reports more than zero rows.
            return DbHelper.ExecuteSql(UpdateSql(model) + " and dyb=" + ModelMap.Literal(typeof(sj_photo_img).GetField("dyb"), model)) > 0;
        }

        /// <summary>
        /// 按来源表与来源id取照片
        /// </summary>
        public static sj_photo_img GetModel(string yhid, string dyb, string dybid)
        {
            // Filters by yhid plus both source fields; FirstOrDefault gives null when none match
            // and the first row when several do.
            return Select(yhid, " and dyb=@dyb and dybid=@dybid", DbHelper.Parameter("@dyb", dyb), DbHelper.Parameter("@dybid", dybid)).FirstOrDefault();
        }
    }

    /// <summary>
    /// 档案管理记录（转入转出）
    /// </summary>
    public class bSjetbjdagljl : bTable<bSjetbjdagljl, TransferRecord>
    {
        public bSjetbjdagljl() : base(DbHelper._ET, "sj_etbj_dagljl", "sjid") { }
    }

    /// <summary>
    /// 转出记录
    /// </summary>
    public class bSjetbjzcjl : bTable<bSjetbjzcjl, ChildTransferOutRecord>
    {
        public bSjetbjzcjl() : base(DbHelper._ET, "sj_etbj_zcjl", "zcjlid") { }
    }

    /// <summary>
    /// 高危儿台账
    /// </summary>
    public class bSjetbjgwetz : bTable<bSjetbjgwetz, ChildHighRiskRegistration>
    {
        public bSjetbjgwetz() : base(DbHelper._ET, "sj_etbj_gwetz", "sjid") { }
    }

    /// <summary>
    /// 视力筛查日志
    /// </summary>
    public class bRzsj_et_slsc : bRzTable<bRzsj_et_slsc, ScreeningRecord>
    {
        /// <summary>
        /// The log binding takes only the table name and key, whereas bTable also takes the
        /// database.
        /// </summary>
        public bRzsj_et_slsc() : base("sj_et_slsc", "scid") { }

        /// <summary>
        /// 日志插入语句，操作人为人员id
        /// </summary>
        public static string GetSql(string dwid, string ryid, string czfs, string czsm, string czyxm, ScreeningRecord model)
        {
            // Forwards to RzSql in a different argument order, taking yhid from the model, with
            // ryid passed as the operator.
            return RzSql(model, model.yhid, dwid, ryid, czyxm, czfs, czsm);
        }
    }

    /// <summary>
    /// 体检膳食（喂养）状态
    /// </summary>
    public class bSjetbjtjwyzt : bTable<bSjetbjtjwyzt, ExamStatus>
    {
        public bSjetbjtjwyzt() : base(DbHelper._ET, "sj_etbj_tj_wyzt", "tjid") { }
    }

    /// <summary>
    /// 高危儿专案
    /// </summary>
    public class bSjetbjgweza : bTable<bSjetbjgweza, HighRiskCase>
    {
        public bSjetbjgweza() : base(DbHelper._ET, "sj_etbj_gweza", "gwezaid") { }
    }

    /// <summary>
    /// 高危儿专案高危因素
    /// </summary>
    public class bSjetbjgwezagwys : bTable<bSjetbjgwezagwys, HighRiskCaseFactor>
    {
        public bSjetbjgwezagwys() : base(DbHelper._ET, "sj_etbj_gweza_gwys", "sjid") { }
    }

    /// <summary>
    /// 就诊记录
    /// </summary>
    public class bSjfybjjzjl : bTable<bSjfybjjzjl, VisitRecord>
    {
        public bSjfybjjzjl() : base(DbHelper._ET, "sj_fybj_jzjl", "jzid") { }
    }

    /// <summary>
    /// 本单位的系统设置
    /// </summary>
    public static class bDmxtglxtszlocal
    {
        /// <summary>
        /// 单位的设置值；没有时为空
        /// </summary>
        public static string getDqz(string yhid, string dwid, string csdm)
        {
            // Looks up one value by user, unit and parameter code; a null from GetSingle is
            // returned as null, and a DBNull result would become an empty string through ToString.
            object dqz = DbHelper.GetSingle("select dqz from " + DbHelper._DM + ".dbo.dm_xtgl_xtsz_local where yhid=@yhid and dwid=@dwid and csdm=@csdm",
                DbHelper.Parameter("@yhid", yhid), DbHelper.Parameter("@dwid", dwid), DbHelper.Parameter("@csdm", csdm));
            return dqz == null ? null : dqz.ToString();
        }
    }

    /// <summary>
    /// 系统设置
    /// </summary>
    public class bDmxtglxtsz : bTable<bDmxtglxtsz, SystemSetting>
    {
        public bDmxtglxtsz() : base(DbHelper._DM, "dm_xtgl_xtsz", "csdm") { }

        /// <summary>
        /// 按参数代码取设置（参数代码在前）
        /// </summary>
        public new static SystemSetting GetModel(string csdm, string yhid)
        {
            // The same argument swap as bSjetxsejbqk.GetModel: csdm first here, and yhid first
            // when calling the base.
            return bTable<bDmxtglxtsz, SystemSetting>.GetModel(yhid, csdm);
        }
    }

    /// <summary>
    /// 视力筛查统计报表
    /// </summary>
    public class ChildHealthRecordService : bTable<ChildHealthRecordService, ChildHealthRecord>
    {
        public ChildHealthRecordService() : base(DbHelper._ET, "sj_etbj_bb_slsc", "sjid") { }
    }

    /// <summary>
    /// 高危儿专案转诊
    /// </summary>
    public class bSjetbjgwezazzd : bTable<bSjetbjgwezazzd, InfantReferral>
    {
        public bSjetbjgwezazzd() : base(DbHelper._ET, "sj_etbj_gweza_zzd", "sjid") { }
    }

    /// <summary>
    /// Log-table binding for the high-risk referral records, built like bRzsj_et_slsc from the
    /// table name and key only, without a SQL helper of its own.
    /// </summary>
    public class bRzsjetbjgwezazzd : bRzTable<bRzsjetbjgwezazzd, InfantReferral>
    {
        public bRzsjetbjgwezazzd() : base("sj_etbj_gweza_zzd", "sjid") { }
    }
}
