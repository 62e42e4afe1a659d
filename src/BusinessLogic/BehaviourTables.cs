/*
 * Defines the row models for child temperament, autism, social-life ability and
 * learning-disability assessments, plus temperament norms and guidance texts, and binds each to
 * its _ET table through bTable. Each assessment has a header model keyed by pcid and a detail
 * model keyed by sjid that also carries pcid, so detail rows join to their header by pcid. The
 * models are plain public fields with no logic, and their C# types fix the ranges: byte fields
 * hold 0 to 255, short fields up to 32767.
 */
using System;
using JDBGeneral;
using DataModels;

namespace DataModels
{
    /// <summary>
    /// 儿童气质测评（人格测验-气质量表：九个维度的得分与结论、气质类型） sj_etzqfz_rgcy_qzlb
    /// </summary>
    public class PersonAssessment : ModelBase
    {
        /// <summary>
        /// Key of the header table bound by bSjetzqfzrgcyqzlb; rows of sj_etzqfz_rgcy_qzlbmx refer
        /// back to it through their own pcid field.
        /// </summary>
        public string pcid;
        public string yhid;
        /// <summary>
        /// bbh, cjrq, rq, scrq, yyrq and last_modified are non-nullable DateTime, so an unset value
        /// reads as DateTime.MinValue rather than null.
        /// </summary>
        public DateTime bbh;
        public string bz;
        public string cjczyxm;
        public DateTime cjrq;
        public string dwid;
        public string etid;
        public DateTime last_modified;
        public string lbdm;
        public string lbmc;
        public byte nl;
        public string nl_jztl_sznl;
        public int nl_jztl_yl;
        public string pcdw;
        public string pcdwid;
        public string pcys;
        public string qzlx;
        public DateTime rq;
        public string scczyxm;
        public string scnl;
        public DateTime scrq;
        public decimal sg;
        public string sznl;
        public decimal tz;
        /// <summary>
        /// v1_jg to v9_jg with v1_jl to v9_jl form nine numeric and text pairs, one per dimension;
        /// index n lines up with vn_pjz in AssessmentStandard.
        /// </summary>
        public decimal v1_jg;
        public string v1_jl;
        public decimal v2_jg;
        public string v2_jl;
        public decimal v3_jg;
        public string v3_jl;
        public decimal v4_jg;
        public string v4_jl;
        public decimal v5_jg;
        public string v5_jl;
        public decimal v6_jg;
        public string v6_jl;
        public decimal v7_jg;
        public string v7_jl;
        public decimal v8_jg;
        public string v8_jl;
        public decimal v9_jg;
        public string v9_jl;
        /// <summary>
        /// wb is a plain bool, so a missing value reads as false.
        /// </summary>
        public bool wb;
        public string xb;
        public int yl;
        public int yl1;
        public int yl2;
        public DateTime yyrq;
        public string yyys;
        public string zdjy;
        public byte zt;
    }

    /// <summary>
    /// 儿童气质测评明细（每题的维度、结果、评分，是否不适用） sj_etzqfz_rgcy_qzlbmx
    /// </summary>
    public class sj_etzqfz_rgcy_qzlbmx : ModelBase
    {
        /// <summary>
        /// sjid is the detail key; pcid ties the row to its temperament assessment, and lbdm also
        /// appears on the header.
        /// </summary>
        public string sjid;
        public string yhid;
        public DateTime bbh;
        /// <summary>
        /// bsy, jg and pf are the per-item fields; pf is a byte, so item scores must fit in 0 to
        /// 255.
        /// </summary>
        public bool bsy;
        public string dm;
        public string dwid;
        public string jg;
        public DateTime last_modified;
        public string lbdm;
        public string mc;
        public string pcid;
        public byte pf;
        public byte xh;
        public byte zt;
    }

    /// <summary>
    /// 气质常模（各年龄类别九个维度的平均值） dm_etzqfz_qzcm
    /// </summary>
    public class AssessmentStandard : ModelBase
    {
        /// <summary>
        /// Keyed by lbid, one row per category; v1_pjz to v9_pjz are the nine dimension averages,
        /// matched by index to the vn_jg results of PersonAssessment.
        /// </summary>
        public string lbid;
        public string yhid;
        public decimal v1_pjz;
        public decimal v2_pjz;
        public decimal v3_pjz;
        public decimal v4_pjz;
        public decimal v5_pjz;
        public decimal v6_pjz;
        public decimal v7_pjz;
        public decimal v8_pjz;
        public decimal v9_pjz;
    }

    /// <summary>
    /// 气质类别保健指导（气质类型与各维度偏高、偏低的指导语） dm_etzqfz_bjzd_qzlb
    /// </summary>
    public class QualityRemarkItem : ModelBase
    {
        /// <summary>
        /// Keyed by dm; each code carries two texts, bjzd and bjzd_ex.
        /// </summary>
        public string dm;
        public string yhid;
        public string bjzd;
        public string bjzd_ex;
    }

    /// <summary>
    /// 孤独症评定（ABC、CABS、M-CHAT 量表：各能区计分、总分与结论） sj_etzqfz_xwpd_gdz
    /// </summary>
    public class sj_etzqfz_xwpd_gdz : ModelBase
    {
        /// <summary>
        /// Header keyed by pcid; the five jf_ fields and zjf are int, while yl here is a short.
        /// </summary>
        public string pcid;
        public string yhid;
        public DateTime bbh;
        public string bz;
        public string cjczyxm;
        public DateTime cjrq;
        public string dwid;
        public string etid;
        public int jf_gj;
        public int jf_jw;
        public int jf_yd;
        public int jf_yy;
        public int jf_zg;
        public DateTime last_modified;
        public byte nl;
        public string nl_jztl_sznl;
        public int nl_jztl_yl;
        public string pcdm;
        public string pcdw;
        public string pcdwid;
        public string pcjl;
        public string pcmc;
        public string pcys;
        public DateTime rq;
        public string scczyxm;
        public DateTime scrq;
        public string sznl;
        public short yl;
        public DateTime yyrq;
        public string yyys;
        public string zdjy;
        public int zjf;
        public byte zt;
    }

    /// <summary>
    /// 孤独症评定明细（每题是否存在、评分与结论） sj_etzqfz_xwpd_gdzmx
    /// </summary>
    public class sj_etzqfz_xwpd_gdzmx : ModelBase
    {
        /// <summary>
        /// Detail row keyed by sjid and linked by pcid; cz is a bool and pf a byte, and xh is a
        /// short here, unlike the byte xh of the temperament detail.
        /// </summary>
        public string sjid;
        public string yhid;
        public DateTime bbh;
        public bool cz;
        public string dwid;
        public string jl;
        public DateTime last_modified;
        public string lb;
        public string mc;
        public string pcdm;
        public string pcid;
        public byte pf;
        public short xh;
        public byte zt;
    }

    /// <summary>
    /// 社会生活能力评定（婴儿-初中学生社会生活能力量表：六个领域得分、总分、标准分与评估结果） sj_etzqfz_xwpd_sm
    /// </summary>
    public class AssessmentRecord : ModelBase
    {
        /// <summary>
        /// Header keyed by pcid; df1 to df6 hold one byte score per domain, and zf, zc_fz and cf
        /// are bytes too, so each must fit in 0 to 255.
        /// </summary>
        public string pcid;
        public string yhid;
        public string bjzd;
        public string bz;
        public byte cf;
        public string cjczyxm;
        public DateTime cjrq;
        public string csr;
        public byte df1;
        public byte df2;
        public byte df3;
        public byte df4;
        public byte df5;
        public byte df6;
        public bool dtwb;
        public string dwid;
        public string etid;
        public string jztl_sznl;
        public short jztl_yl;
        public DateTime last_modified;
        public byte nl;
        public string pcdw;
        public string pcdwid;
        public string pcys;
        public string pgjg;
        public string pgsm;
        public bool pgwb;
        public DateTime rq;
        public string scczyxm;
        public DateTime scrq;
        public decimal sg;
        public string sznl;
        public short yl;
        public string ysyj;
        public DateTime yyrq;
        public string yyys;
        public byte zc_fz;
        public byte zf;
        public byte zt;
    }

    /// <summary>
    /// 社会生活能力评定明细（每题的项目、分组、类别与是否通过） sj_etzqfz_xwpd_smmx
    /// </summary>
    public class AssessmentDetail : ModelBase
    {
        /// <summary>
        /// Detail row keyed by sjid with pcid linking to its header; df is a bool here rather than
        /// a score, and etid is stored on the detail as well.
        /// </summary>
        public string sjid;
        public string yhid;
        public bool df;
        public string etid;
        public byte fz;
        public byte lb;
        public string lbdm;
        public string mc;
        public string pcid;
        public short xh;
        public string xmid;
        public byte zt;
    }

    /// <summary>
    /// 学习障碍评定（学习障碍筛查量表：各项计分、言语与非言语判定） sj_etzqfz_xxza
    /// </summary>
    public class ChildRecord2 : ModelBase
    {
        /// <summary>
        /// Header keyed by pcid; jf_w1 to jf_w5, jf_yy, jf_fyy and zjf are byte scores, and the
        /// three bools pd_xxza, pd_yyza and pd_fyyza hold separate verdicts.
        /// </summary>
        public string pcid;
        public string yhid;
        public string bz;
        public string cjczyxm;
        public DateTime cjrq;
        public string csr;
        public string csr_gx;
        public string dwid;
        public string etid;
        public byte jf_fyy;
        public byte jf_w1;
        public byte jf_w2;
        public byte jf_w3;
        public byte jf_w4;
        public byte jf_w5;
        public byte jf_yy;
        public DateTime last_modified;
        public byte nl;
        public string pcdwid;
        public string pcdwmc;
        public string pcys;
        public bool pd_fyyza;
        public bool pd_xxza;
        public bool pd_yyza;
        public DateTime rq;
        public string scczyxm;
        public DateTime scrq;
        public string sznl;
        public bool wb;
        public short yl;
        public string zdjy;
        public byte zjf;
        public byte zt;
    }

    /// <summary>
    /// 学习障碍评定明细（每题的维度、题目、答案与得分） sj_etzqfz_xxzamx
    /// </summary>
    public class RecordDetail : ModelBase
    {
        /// <summary>
        /// Detail row keyed by sjid and linked by pcid, with etid also stored; df and th are bytes,
        /// so they must fit in 0 to 255.
        /// </summary>
        public string sjid;
        public string yhid;
        public DateTime bbh;
        public string da;
        public byte df;
        public string dwid;
        public string etid;
        public string pcid;
        public DateTime pcsj;
        public byte th;
        public string tmmc;
        public string wdmc;
        public string xmid;
        public string xmid_f;
        public byte zt;
    }
}

namespace BusinessLogic
{
    /// <summary>
    /// 儿童气质测评
    /// </summary>
    public class bSjetzqfzrgcyqzlb : bTable<bSjetzqfzrgcyqzlb, PersonAssessment>
    {
        /// <summary>
        /// Each binding passes the database, table name and key column to bTable; header tables use
        /// pcid and detail tables use sjid.
        /// </summary>
        public bSjetzqfzrgcyqzlb() : base(DbHelper._ET, "sj_etzqfz_rgcy_qzlb", "pcid") { }
    }

    /// <summary>
    /// 儿童气质测评明细
    /// </summary>
    public class bSjetzqfzrgcyqzlbmx : bTable<bSjetzqfzrgcyqzlbmx, sj_etzqfz_rgcy_qzlbmx>
    {
        public bSjetzqfzrgcyqzlbmx() : base(DbHelper._ET, "sj_etzqfz_rgcy_qzlbmx", "sjid") { }
    }

    /// <summary>
    /// 气质常模
    /// </summary>
    public class bDmetzqfzqzcm : bTable<bDmetzqfzqzcm, AssessmentStandard>
    {
        /// <summary>
        /// Norms and guidance are reference tables with their own keys, lbid and dm, rather than
        /// pcid or sjid.
        /// </summary>
        public bDmetzqfzqzcm() : base(DbHelper._ET, "dm_etzqfz_qzcm", "lbid") { }
    }

    /// <summary>
    /// 气质类别保健指导
    /// </summary>
    public class bDmetzqfzbjzdqzlb : bTable<bDmetzqfzbjzdqzlb, QualityRemarkItem>
    {
        public bDmetzqfzbjzdqzlb() : base(DbHelper._ET, "dm_etzqfz_bjzd_qzlb", "dm") { }
    }

    /// <summary>
    /// 孤独症评定
    /// </summary>
    public class bSjetzqfzxwpdgdz : bTable<bSjetzqfzxwpdgdz, sj_etzqfz_xwpd_gdz>
    {
        /// <summary>
        /// The autism, social-life and learning-disability bindings follow the same pattern: pcid
        /// for the headers and sjid for the details.
        /// </summary>
        public bSjetzqfzxwpdgdz() : base(DbHelper._ET, "sj_etzqfz_xwpd_gdz", "pcid") { }
    }

    /// <summary>
    /// 孤独症评定明细
    /// </summary>
    public class bSjetzqfzxwpdgdzmx : bTable<bSjetzqfzxwpdgdzmx, sj_etzqfz_xwpd_gdzmx>
    {
        public bSjetzqfzxwpdgdzmx() : base(DbHelper._ET, "sj_etzqfz_xwpd_gdzmx", "sjid") { }
    }

    /// <summary>
    /// 社会生活能力评定
    /// </summary>
    public class bSjetzqfzxwpdsm : bTable<bSjetzqfzxwpdsm, AssessmentRecord>
    {
        public bSjetzqfzxwpdsm() : base(DbHelper._ET, "sj_etzqfz_xwpd_sm", "pcid") { }
    }

    /// <summary>
    /// 社会生活能力评定明细
    /// </summary>
    public class bSjetzqfzxwpdsmmx : bTable<bSjetzqfzxwpdsmmx, AssessmentDetail>
    {
        public bSjetzqfzxwpdsmmx() : base(DbHelper._ET, "sj_etzqfz_xwpd_smmx", "sjid") { }
    }

    /// <summary>
    /// 学习障碍评定
    /// </summary>
    public class bSjetzqfzxxza : bTable<bSjetzqfzxxza, ChildRecord2>
    {
        public bSjetzqfzxxza() : base(DbHelper._ET, "sj_etzqfz_xxza", "pcid") { }
    }

    /// <summary>
    /// 学习障碍评定明细
    /// </summary>
    public class bSjetzqfzxxzamx : bTable<bSjetzqfzxxzamx, RecordDetail>
    {
        public bSjetzqfzxxzamx() : base(DbHelper._ET, "sj_etzqfz_xxzamx", "sjid") { }
    }
}
