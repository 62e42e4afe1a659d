/*
 * Holds the four record shapes of a nutrition diet survey and binds each to its table in the
 * DbHelper._ET database through the generic bTable base, which receives the database, the table
 * name and the key column in its constructor. The records link by key. MealRecord rows point to a
 * ChildSurvey through ssdcid, and both MealSurvey and MealDiner rows point to a MealRecord through
 * jcdjid. Beyond these bindings no query or logic is added, so all reads and writes go through
 * what bTable supplies.
 */
using System;
using JDBGeneral;
using DataModels;

namespace DataModels
{
    /// <summary>
    /// 营养分析膳食调查（调查对象：个体儿童或集体，类别、人员、分析方法、调查日期及身长体重） sj_yyfx_ssdc
    /// </summary>
    public class ChildSurvey : ModelBase
    {
        /// <summary>
        /// This is the key field, and its name matches the key column given to bSjyyfxssdc, so each
        /// survey row is found by ssdcid.
        /// </summary>
        public string ssdcid;
        public string yhid;
        public DateTime bbh;
        public string cjczyid;
        public string cjczyxm;
        public DateTime cjrq;
        public DateTime csrq;
        public string cxmc;
        public string dwid;
        public string etid;
        public string fbt;
        public string fxff;
        public string gxczyxm;
        public DateTime gxrq;
        public string lb;
        public string mc;
        public short nl;
        public DateTime rq;
        public string ry;
        public decimal sc;
        public string scczyid;
        public string scczyxm;
        public DateTime scrq;
        public string sctx;
        public string sgtz_pj;
        public short szn;
        public short szy;
        public decimal tz;
        public string xb;
        public short yl;
        public byte zt;
    }

    /// <summary>
    /// 营养分析就餐登记（膳食调查中每一天的就餐记录：日期、星期、早中晚餐与点心） sj_yyfx_jcdj
    /// </summary>
    public class MealRecord : ModelBase
    {
        public string jcdjid;
        public string yhid;
        public DateTime bbh;
        public string cjczyid;
        public string cjczyxm;
        public DateTime cjrq;
        public string dwid;
        public string dx;
        public string gxczyxm;
        public DateTime gxrq;
        public DateTime rq;
        public string sctx;
        /// <summary>
        /// Carries the ssdcid of the owning ChildSurvey, which links each day's meal record to its
        /// survey.
        /// </summary>
        public string ssdcid;
        public string wc;
        public string xqi;
        public string zc;
        public string zhc;
        public byte zt;
    }

    /// <summary>
    /// 营养分析就餐食物（就餐登记中每餐每种食物的生重、熟重、剩余量及折算生食量，复核标记） sj_yyfx_sw
    /// </summary>
    public class MealSurvey : ModelBase
    {
        public string jcswid;
        public string yhid;
        public DateTime bbh;
        public string cb;
        public string cjczyid;
        public string cjczyxm;
        public DateTime cjrq;
        public string cm;
        public string dwid;
        public bool fh;
        public DateTime gxrq;
        /// <summary>
        /// Carries the jcdjid of the MealRecord that this food row belongs to.
        /// </summary>
        public string jcdjid;
        public double scsz;
        public double shz;
        public string swid;
        public string swmc;
        public double syz;
        public double sz;
        public byte zt;
    }

    /// <summary>
    /// 营养分析就餐人数（就餐登记中每餐按年龄、人员的就餐人数） sj_yyfx_jcrs
    /// </summary>
    public class MealDiner : ModelBase
    {
        public string jcdjrsid;
        public string yhid;
        public DateTime bbh;
        public string cb;
        public string cjczyid;
        public string cjczyxm;
        public DateTime cjrq;
        public string dwid;
        /// <summary>
        /// This is the same link as MealSurvey.jcdjid, so the food rows and the diner-count rows of
        /// one meal record are found by the same jcdjid.
        /// </summary>
        public string jcdjid;
        public string lb;
        /// <summary>
        /// Here nl is a double, while ChildSurvey.nl is a short, so diner counts can be kept under
        /// fractional nl values.
        /// </summary>
        public double nl;
        public int rs;
        public string ry;
        public byte zt;
    }
}

namespace BusinessLogic
{
    /// <summary>
    /// 营养分析膳食调查 sj_yyfx_ssdc
    /// </summary>
    public class bSjyyfxssdc : bTable<bSjyyfxssdc, ChildSurvey>
    {
        /// <summary>
        /// The third argument is the key column and names the same field as ChildSurvey.ssdcid. The
        /// other three bindings below follow this pattern with their own keys.
        /// </summary>
        public bSjyyfxssdc() : base(DbHelper._ET, "sj_yyfx_ssdc", "ssdcid") { }
    }

    /// <summary>
    /// 营养分析就餐登记 sj_yyfx_jcdj
    /// </summary>
    public class bSjyyfxjcdj : bTable<bSjyyfxjcdj, MealRecord>
    {
        public bSjyyfxjcdj() : base(DbHelper._ET, "sj_yyfx_jcdj", "jcdjid") { }
    }

    /// <summary>
    /// 营养分析就餐食物 sj_yyfx_sw
    /// </summary>
    public class bSjyyfxsw : bTable<bSjyyfxsw, MealSurvey>
    {
        public bSjyyfxsw() : base(DbHelper._ET, "sj_yyfx_sw", "jcswid") { }
    }

    /// <summary>
    /// 营养分析就餐人数 sj_yyfx_jcrs
    /// </summary>
    public class bSjyyfxjcrs : bTable<bSjyyfxjcrs, MealDiner>
    {
        public bSjyyfxjcrs() : base(DbHelper._ET, "sj_yyfx_jcrs", "jcdjrsid") { }
    }
}
