/*
 * Holds the diet-survey and nutrition-report models, their standard and recommendation code
 * tables, and the table classes that bind each one to its table on DbHelper._ET. A report is a
 * main row keyed by yyfxid plus detail models (nutrient evaluation, energy source, protein source,
 * meal energy split, food portions), each of which carries a yyfxid field; the survey-side rows
 * are tied by yyfxid or ssdcid. Quantities are decimal in most models but double in
 * NutritionEvaluation, NutrientDetail and NutrientStandard, and C# will not mix the two in
 * arithmetic without an explicit cast.
 */
using System;
using JDBGeneral;
using DataModels;

namespace DataModels
{
    /// <summary>
    /// 营养分析报告主表（一次膳食调查的分析：分析日期、起止日期、天数、总人日数、评语） sj_yyfx_fxbg_zb
    /// </summary>
    public class NutritionReportIndicator : ModelBase
    {
        /// <summary>
        /// yyfxid keys the report, and every sj_yyfx_fxbg_* model and both food-consumption models
        /// hold a yyfxid field. ssdcid here is the key column of sj_yyfx_zbtemp and an ordinary
        /// field of sj_yyfx_yyxq.
        /// </summary>
        public string yyfxid;
        public string yhid;
        /// <summary>
        /// bbh is a DateTime, as it is in every model here that holds yyfxid; because it is
        /// non-nullable, it reads DateTime.MinValue when left unset.
        /// </summary>
        public DateTime bbh;
        public string cjczyid;
        public string cjczyxm;
        public DateTime cjrq;
        public string dwid;
        public DateTime fxrq;
        public DateTime last_modified;
        /// <summary>
        /// The model does not derive ts from qsrq and zzrq, so code that changes the dates has to
        /// set ts itself.
        /// </summary>
        public DateTime qsrq;
        public string sctx;
        public string ssdcid;
        public int ts;
        public string zp;
        public int zrrs;
        public byte zt;
        public DateTime zzrq;
    }

    /// <summary>
    /// 营养分析报告·营养素评价（实际摄入量、推荐摄入量、百分比与评价） sj_yyfx_fxbg_yypj
    /// </summary>
    public class NutritionEvaluation : ModelBase
    {
        public string yypjid;
        public string yhid;
        public DateTime bbh;
        /// <summary>
        /// bfb, sjsrl and tjsrl are double here, while the other report detail models use decimal
        /// for bfb and srl. Moving a value between them needs an explicit cast, and
        /// decimal-to-double can round: (double)0.1m is the nearest binary value, not exactly 0.1.
        /// </summary>
        public double bfb;
        public string bm;
        public string cjczyid;
        public string cjczyxm;
        public DateTime cjrq;
        public string dw;
        public string dwid;
        public DateTime last_modified;
        public string mc;
        public string pj;
        public string sctx;
        public double sjsrl;
        public double tjsrl;
        /// <summary>
        /// ypj is a bool that defaults to false, and pj is a separate string; nothing here keeps
        /// the two consistent.
        /// </summary>
        public bool ypj;
        public string yyfxid;
        public byte zt;
    }

    /// <summary>
    /// 营养分析报告·能量来源（蛋白质、脂肪、糖供能量及占总能量的百分比） sj_yyfx_fxbg_nlly
    /// </summary>
    public class EnergySourceReport : ModelBase
    {
        public string nllyid;
        public string yhid;
        public DateTime bbh;
        /// <summary>
        /// EnergySourceReport, ProteinSourceReport and EnergyDistribution share bfb, srl, tjz1,
        /// tjz2, pj and sctx with the same types. The last two also have a bool sy_xz, and only
        /// EnergySourceReport has bm.
        /// </summary>
        public decimal bfb;
        public string bm;
        public string cjczyid;
        public string cjczyxm;
        public DateTime cjrq;
        public string dwid;
        public DateTime last_modified;
        public string mc;
        public string pj;
        public string sctx;
        public decimal srl;
        /// <summary>
        /// tjz1 and tjz2 are stored per row as decimals, while NutrientStandard keeps bzz1 to bzz3
        /// as doubles, so copying between them needs an explicit cast.
        /// </summary>
        public decimal tjz1;
        public decimal tjz2;
        public string yyfxid;
        public byte zt;
    }

    /// <summary>
    /// 营养分析报告·蛋白质来源（动物、豆类、优质蛋白摄入量及占总蛋白的百分比） sj_yyfx_fxbg_dbzly
    /// </summary>
    public class ProteinSourceReport : ModelBase
    {
        public string dbzlyid;
        public string yhid;
        public DateTime bbh;
        public decimal bfb;
        public string cjczyid;
        public string cjczyxm;
        public DateTime cjrq;
        public string dwid;
        public DateTime last_modified;
        public string mc;
        public string pj;
        public string sctx;
        public decimal srl;
        public bool sy_xz;
        public decimal tjz1;
        public decimal tjz2;
        public string yyfxid;
        public byte zt;
    }

    /// <summary>
    /// 营养分析报告·三餐供能比（各餐供能量及占总能量的百分比） sj_yyfx_fxbg_nlfb
    /// </summary>
    public class EnergyDistribution : ModelBase
    {
        public string nlfbid;
        public string yhid;
        public DateTime bbh;
        public decimal bfb;
        public string cb;
        public string cjczyid;
        public string cjczyxm;
        public DateTime cjrq;
        public string dwid;
        public DateTime last_modified;
        public string pj;
        public string sctx;
        public decimal srl;
        public bool sy_xz;
        public decimal tjz1;
        public decimal tjz2;
        public string yyfxid;
        public byte zt;
    }

    /// <summary>
    /// 营养分析报告·食物份量（各类食物总量、人均量、能量及供能百分比） sj_yyfx_fxbg_swxhfn
    /// </summary>
    public class FoodConsumptionSummary : ModelBase
    {
        /// <summary>
        /// This model and FoodConsumption both key on swxhfnid and share every column except
        /// last_modified and sctx, which only this one has; a copy into FoodConsumption has to
        /// leave those two out.
        /// </summary>
        public string swxhfnid;
        public string yhid;
        public DateTime bbh;
        public decimal bfb;
        public string cjczyid;
        public string cjczyxm;
        public DateTime cjrq;
        public string dwid;
        public DateTime last_modified;
        public string lb;
        public decimal nl;
        public decimal rj;
        public string sctx;
        public string yyfxid;
        public decimal zl;
        public byte zt;
    }

    /// <summary>
    /// 营养分析食物消耗份量（保存报告时与报告的食物份量同写一份） sj_yyfx_swxhfn
    /// </summary>
    public class FoodConsumption : ModelBase
    {
        public string swxhfnid;
        public string yhid;
        public DateTime bbh;
        public decimal bfb;
        public string cjczyid;
        public string cjczyxm;
        public DateTime cjrq;
        public string dwid;
        public string lb;
        public decimal nl;
        public decimal rj;
        public string yyfxid;
        public decimal zl;
        public byte zt;
    }

    /// <summary>
    /// 营养分析食物消耗明细（每种食物每餐的消耗量、人均量及人均摄入的能量与各营养素） sj_yyfx_swxhmx
    /// </summary>
    public class FoodConsumptionDetail : ModelBase
    {
        /// <summary>
        /// Every nutrient column here is decimal, while NutrientDetail uses double for the same
        /// names (the ajs_ set, dbz, dgc, gai through zfs). Comparing an intake row with a need row
        /// therefore needs an explicit conversion on one side.
        /// </summary>
        public string swxhmxid;
        public string yhid;
        /// <summary>
        /// The eighteen ajs_ suffixes here match those in NutrientDetail one for one.
        /// </summary>
        public decimal ajs_bb;
        public decimal ajs_bin;
        public decimal ajs_gan;
        public decimal ajs_gu;
        public decimal ajs_guang;
        public decimal ajs_jie;
        public decimal ajs_jing;
        public decimal ajs_lai;
        public decimal ajs_liang;
        public decimal ajs_luo;
        public decimal ajs_pu;
        public decimal ajs_se;
        public decimal ajs_si;
        public decimal ajs_su;
        public decimal ajs_td;
        public decimal ajs_yl;
        public decimal ajs_zl;
        public decimal ajs_zu;
        public DateTime bbh;
        public string cb;
        public string cjczyid;
        public string cjczyxm;
        public DateTime cjrq;
        public decimal dbz;
        public decimal dgc;
        public string dl;
        public decimal dw;
        public string dwid;
        public decimal gai;
        public decimal hf;
        public decimal hlbs;
        public decimal jia;
        public decimal lin;
        public string mc;
        public decimal mei;
        public decimal meng;
        public decimal na;
        public decimal nks;
        public decimal nl;
        public decimal rj;
        public decimal sc;
        public decimal sf;
        public decimal ssxw;
        public string swid;
        public decimal tie;
        public decimal tong;
        public decimal tshhw;
        public decimal va;
        public decimal vb1;
        public decimal vb12;
        public decimal vb2;
        public decimal vb6;
        public decimal vc;
        public decimal vd;
        public decimal ve;
        public decimal xi;
        public decimal xin;
        public string xl;
        public decimal ys;
        /// <summary>
        /// yssc and zw have no counterpart in NutrientDetail, so a column-by-column comparison
        /// between the two models has to skip them.
        /// </summary>
        public decimal yssc;
        public string yyfxid;
        public decimal zf;
        public decimal zfs;
        public decimal zl;
        public byte zt;
        public decimal zw;
    }

    /// <summary>
    /// 营养分析指标临时表（一次膳食调查按餐别、年龄段的就餐人数与折合人日数） sj_yyfx_zbtemp
    /// </summary>
    public class IndicatorTemp : ModelBase
    {
        /// <summary>
        /// Keyed on ssdcid, which NutritionReportIndicator and NutrientDetail hold as an ordinary
        /// field.
        /// </summary>
        public string ssdcid;
        public string yhid;
        /// <summary>
        /// The int fields form five prefix groups (dx, rrs, wc, zc, zhc) over the same twenty
        /// suffixes (0, 1011, 1112, 12, 1213, 13, 16, 18, 20, 23, 34, 45, 450, 5, 56, 60, 67, 78,
        /// 89, 910). A new suffix has to be added to all five groups.
        /// </summary>
        public int dx0;
        public int dx1011;
        public int dx1112;
        public int dx12;
        /// <summary>
        /// C# names are case-sensitive: this member is Dx1213 with a capital D, and so are Rrs1213,
        /// Wc1213, Zc1213 and Zhc1213. Code that builds field names from a prefix and a suffix has
        /// to match that case.
        /// </summary>
        public int Dx1213;
        public int dx13;
        public int dx16;
        public int dx18;
        public int dx20;
        public int dx23;
        public int dx34;
        public int dx45;
        public int dx450;
        public int dx5;
        public int dx56;
        public int dx60;
        public int dx67;
        public int dx78;
        public int dx89;
        public int dx910;
        public int rrs0;
        public int rrs1011;
        public int rrs1112;
        public int rrs12;
        public int Rrs1213;
        public int rrs13;
        public int rrs16;
        public int rrs18;
        public int rrs20;
        public int rrs23;
        public int rrs34;
        public int rrs45;
        public int rrs450;
        public int rrs5;
        public int rrs56;
        public int rrs60;
        public int rrs67;
        public int rrs78;
        public int rrs89;
        public int rrs910;
        public int wc0;
        public int wc1011;
        public int wc1112;
        public int wc12;
        public int Wc1213;
        public int wc13;
        public int wc16;
        public int wc18;
        public int wc20;
        public int wc23;
        public int wc34;
        public int wc45;
        public int wc450;
        public int wc5;
        public int wc56;
        public int wc60;
        public int wc67;
        public int wc78;
        public int wc89;
        public int wc910;
        public int zc0;
        public int zc1011;
        public int zc1112;
        public int zc12;
        public int Zc1213;
        public int zc13;
        public int zc16;
        public int zc18;
        public int zc20;
        public int zc23;
        public int zc34;
        public int zc45;
        public int zc450;
        public int zc5;
        public int zc56;
        public int zc60;
        public int zc67;
        public int zc78;
        public int zc89;
        public int zc910;
        public int zhc0;
        public int zhc1011;
        public int zhc1112;
        public int zhc12;
        public int Zhc1213;
        public int zhc13;
        public int zhc16;
        public int zhc18;
        public int zhc20;
        public int zhc23;
        public int zhc34;
        public int zhc45;
        public int zhc450;
        public int zhc5;
        public int zhc56;
        public int zhc60;
        public int zhc67;
        public int zhc78;
        public int zhc89;
        public int zhc910;
        /// <summary>
        /// zrrs stands outside the prefix groups; NutritionReportIndicator also has an int zrrs.
        /// </summary>
        public int zrrs;
    }

    /// <summary>
    /// 营养分析营养需求（一次膳食调查各年龄段按折合人日数计的营养素需要量，由营养需求标准 dm_yyfx_yyxq 乘人日数得来） sj_yyfx_yyxq
    /// </summary>
    public class NutrientDetail : ModelBase
    {
        /// <summary>
        /// yyxqid keys the row. qsnl and zznl are doubles here but shorts in
        /// NutritionRecommendation; comparing a short with a double converts the short implicitly,
        /// so mixed comparisons compile.
        /// </summary>
        public string yyxqid;
        public string yhid;
        /// <summary>
        /// Values here are double, so sums carry binary rounding: 0.1 + 0.2 gives
        /// 0.30000000000000004, not 0.3, so round before comparing or displaying.
        /// </summary>
        public double ajs_bb;
        public double ajs_bin;
        public double ajs_gan;
        public double ajs_gu;
        public double ajs_guang;
        public double ajs_jie;
        public double ajs_jing;
        public double ajs_lai;
        public double ajs_liang;
        public double ajs_luo;
        public double ajs_pu;
        public double ajs_se;
        public double ajs_si;
        public double ajs_su;
        public double ajs_td;
        public double ajs_yl;
        public double ajs_zl;
        public double ajs_zu;
        public DateTime bbh;
        public DateTime cjrq;
        public double dbz;
        public double dgc;
        public double gai;
        public DateTime gxrq;
        public double hf;
        public double hlbs;
        public double jia;
        public string lb;
        public double lin;
        public double mei;
        public double meng;
        public double na;
        public double nks;
        public double nl;
        public double qsnl;
        public string ry;
        public byte sc;
        public double sf;
        public string ssdcid;
        public double ssxw;
        public double tie;
        public double tong;
        public double tshhw;
        public double va;
        public double vb1;
        public double vb12;
        public double vb2;
        public double vb6;
        public double vc;
        public double vd;
        public double ve;
        public double xi;
        public double xin;
        public double ys;
        public double zf;
        public double zfs;
        public byte zt;
        public double zznl;
    }

    /// <summary>
    /// 营养分析评价标准值（按类别与项目 xm：yys_/nlly_/dbzly_/nlfb_ 加编码，百分比的三个界值） dm_yyfx_bzz
    /// </summary>
    public class NutrientStandard : ModelBase
    {
        /// <summary>
        /// The three bzz values are separate doubles, and nothing in this model orders or validates
        /// them.
        /// </summary>
        public string bzzid;
        public string yhid;
        public double bzz1;
        public double bzz2;
        public double bzz3;
        public string lb;
        public string xm;
        public byte zt;
    }

    /// <summary>
    /// 营养分析推荐食物（按人员、年龄、营养素与评价结果给出的推荐食物） dm_yyfx_tjsw
    /// </summary>
    public class DietAdvice : ModelBase
    {
        /// <summary>
        /// bm also appears as a string on NutritionEvaluation and EnergySourceReport, and ry on
        /// NutrientDetail; nl is a short here but a double in NutrientDetail.
        /// </summary>
        public string tjswid;
        public string yhid;
        public string bm;
        public string bz;
        public short nl;
        public string ry;
        public string tjsw;
        public string yys;
        public byte zt;
    }

    /// <summary>
    /// 营养分析推荐食谱（按群体类别 cxmc 与年龄给出的推荐食谱） dm_yyfx_yhdy
    /// </summary>
    public class NutritionRecommendation : ModelBase
    {
        /// <summary>
        /// xh is an int, so ordering rows by it is numeric: 2 comes before 10, unlike the string
        /// pch in sj_xsesc_syxk.
        /// </summary>
        public string yhdyid;
        public string yhid;
        public string cb;
        public string cxmc;
        public string mc;
        public string nr;
        public short qsnl;
        public int xh;
        public byte zt;
        public short zznl;
    }
}

namespace BusinessLogic
{
    /// <summary>
    /// 营养分析报告主表 sj_yyfx_fxbg_zb
    /// </summary>
    public class bSjyyfxfxbgzb : bTable<bSjyyfxfxbgzb, NutritionReportIndicator>
    {
        /// <summary>
        /// Each class below names its model's first field as the key column.
        /// </summary>
        public bSjyyfxfxbgzb() : base(DbHelper._ET, "sj_yyfx_fxbg_zb", "yyfxid") { }
    }

    /// <summary>
    /// 营养分析报告·营养素评价 sj_yyfx_fxbg_yypj
    /// </summary>
    public class bSjyyfxfxbgyypj : bTable<bSjyyfxfxbgyypj, NutritionEvaluation>
    {
        public bSjyyfxfxbgyypj() : base(DbHelper._ET, "sj_yyfx_fxbg_yypj", "yypjid") { }
    }

    /// <summary>
    /// 营养分析报告·能量来源 sj_yyfx_fxbg_nlly
    /// </summary>
    public class bSjyyfxfxbgnlly : bTable<bSjyyfxfxbgnlly, EnergySourceReport>
    {
        public bSjyyfxfxbgnlly() : base(DbHelper._ET, "sj_yyfx_fxbg_nlly", "nllyid") { }
    }

    /// <summary>
    /// 营养分析报告·蛋白质来源 sj_yyfx_fxbg_dbzly
    /// </summary>
    public class bSjyyfxfxbgdbzly : bTable<bSjyyfxfxbgdbzly, ProteinSourceReport>
    {
        public bSjyyfxfxbgdbzly() : base(DbHelper._ET, "sj_yyfx_fxbg_dbzly", "dbzlyid") { }
    }

    /// <summary>
    /// 营养分析报告·三餐供能比 sj_yyfx_fxbg_nlfb
    /// </summary>
    public class bSjyyfxfxbgnlfb : bTable<bSjyyfxfxbgnlfb, EnergyDistribution>
    {
        public bSjyyfxfxbgnlfb() : base(DbHelper._ET, "sj_yyfx_fxbg_nlfb", "nlfbid") { }
    }

    /// <summary>
    /// 营养分析报告·食物份量 sj_yyfx_fxbg_swxhfn
    /// </summary>
    public class bSjyyfxfxbgswxhfn : bTable<bSjyyfxfxbgswxhfn, FoodConsumptionSummary>
    {
        /// <summary>
        /// This class and bSjyyfxswxhfn both key on swxhfnid but on different tables, so the same
        /// id value can exist in each.
        /// </summary>
        public bSjyyfxfxbgswxhfn() : base(DbHelper._ET, "sj_yyfx_fxbg_swxhfn", "swxhfnid") { }
    }

    /// <summary>
    /// 营养分析食物消耗份量 sj_yyfx_swxhfn
    /// </summary>
    public class bSjyyfxswxhfn : bTable<bSjyyfxswxhfn, FoodConsumption>
    {
        public bSjyyfxswxhfn() : base(DbHelper._ET, "sj_yyfx_swxhfn", "swxhfnid") { }
    }

    /// <summary>
    /// 营养分析食物消耗明细 sj_yyfx_swxhmx
    /// </summary>
    public class bSjyyfxswxhmx : bTable<bSjyyfxswxhmx, FoodConsumptionDetail>
    {
        public bSjyyfxswxhmx() : base(DbHelper._ET, "sj_yyfx_swxhmx", "swxhmxid") { }
    }

    /// <summary>
    /// 营养分析指标临时表 sj_yyfx_zbtemp
    /// </summary>
    public class bSjyyfxzbtemp : bTable<bSjyyfxzbtemp, IndicatorTemp>
    {
        /// <summary>
        /// ssdcid is the key here, while NutrientDetail rows key on yyxqid and carry ssdcid as an
        /// ordinary field.
        /// </summary>
        public bSjyyfxzbtemp() : base(DbHelper._ET, "sj_yyfx_zbtemp", "ssdcid") { }
    }

    /// <summary>
    /// 营养分析营养需求 sj_yyfx_yyxq
    /// </summary>
    public class bSjyyfxyyxq : bTable<bSjyyfxyyxq, NutrientDetail>
    {
        public bSjyyfxyyxq() : base(DbHelper._ET, "sj_yyfx_yyxq", "yyxqid") { }
    }

    /// <summary>
    /// 营养分析评价标准值 dm_yyfx_bzz
    /// </summary>
    public class bDmyyfxbzz : bTable<bDmyyfxbzz, NutrientStandard>
    {
        public bDmyyfxbzz() : base(DbHelper._ET, "dm_yyfx_bzz", "bzzid") { }
    }

    /// <summary>
    /// 营养分析推荐食物 dm_yyfx_tjsw
    /// </summary>
    public class bDmyyfxtjsw : bTable<bDmyyfxtjsw, DietAdvice>
    {
        public bDmyyfxtjsw() : base(DbHelper._ET, "dm_yyfx_tjsw", "tjswid") { }
    }

    /// <summary>
    /// 营养分析推荐食谱 dm_yyfx_yhdy
    /// </summary>
    public class bDmyyfxyhdy : bTable<bDmyyfxyhdy, NutritionRecommendation>
    {
        public bDmyyfxyhdy() : base(DbHelper._ET, "dm_yyfx_yhdy", "yhdyid") { }
    }
}
