/*
 * Holds the early child development screening records, kept as plain field-only classes. Seven
 * bTable subclasses bind each record type to its table name and key column on the DbHelper._ET
 * connection. Each subclass passes itself and its record type to the generic base as type
 * arguments, and it adds nothing beyond its constructor except the DDST detail class. Main records
 * are keyed by pcid and detail records by sjid. Every detail record also carries a pcid field, the
 * same name the main records are keyed by. The DDST detail class adds a GetModel whose two
 * arguments come in the opposite order from the base.
 */
using System;
using JDBGeneral;
using DataModels;

namespace DataModels
{
    /// <summary>
    /// 儿童早期发展筛查项目主表（NBNA、神经运动20项、多动症问卷等共用：筛查代码与名称、日期、年龄、结论、总分、预约） sj_etzqfz_pcxm
    /// </summary>
    public class AdhdScreening : ModelBase
    {
        /// <summary>
        /// pcid comes first and is the key column that bSjetzqfzpcxm gives its base. The class has
        /// no constructor, so until a row is filled its string fields are null, its DateTime fields
        /// are DateTime.MinValue and its numbers are zero.
        /// </summary>
        public string pcid;
        public string yhid;
        public string bz;
        public string cjczyxm;
        public DateTime cjrq;
        public string dwid;
        public string etid;
        public string gxczyxm;
        public DateTime gxrq;
        public DateTime last_modified;
        /// <summary>
        /// nl is a byte, so only 0 to 255 fit. An unchecked conversion of the int 300 would store
        /// 44, while the int fields such as yl beside it have no such limit.
        /// </summary>
        public byte nl;
        public string nl_jztl_sznl;
        public int nl_jztl_yl;
        public string pcdm;
        public string pcdw;
        public string pcdwid;
        public string pcjg;
        public string pcjl;
        public string pcmc;
        public string pcys;
        public DateTime rq;
        public string sznl;
        public string tjid;
        public string ycqk;
        public int yl;
        public DateTime yyrq;
        public string yyys;
        public string zdjy;
        /// <summary>
        /// zjf is a decimal, so a value such as 37.5 is held exactly rather than approximated as a
        /// double would be.
        /// </summary>
        public decimal zjf;
        public byte zt;
    }

    /// <summary>
    /// 儿童早期发展筛查明细（多动症问卷等各题：序号、名称、结果、评分） sj_etzqfz_pcmx
    /// </summary>
    public class AdhdItem : ModelBase
    {
        /// <summary>
        /// sjid is the key column for bSjetzqfzpcmx, and the pcid field further down has the same
        /// name as the main record's key.
        /// </summary>
        public string sjid;
        public string yhid;
        public DateTime bbh;
        public string dwid;
        public string jg;
        public string jl;
        public DateTime last_modified;
        public string mc;
        public string pcdm;
        public string pcid;
        /// <summary>
        /// pf is a byte, so each value lies in 0 to 255. xh here is an int, while the NBNA detail
        /// record uses a short for a field of the same name.
        /// </summary>
        public byte pf;
        public int xh;
        public bool ypc;
        public byte zt;
    }

    /// <summary>
    /// 新生儿20项行为神经评定（NBNA）明细（类别、项目、结果、评分） sj_etzqfz_sjxt_nbna_pcmx
    /// </summary>
    public class sj_etzqfz_sjxt_nbna_pcmx : ModelBase
    {
        public string sjid;
        public string yhid;
        public DateTime bbh;
        public string bz;
        public string dm;
        public string dwid;
        public string jg;
        public DateTime last_modified;
        public string lb;
        public string mc;
        public string pcid;
        public byte pf;
        /// <summary>
        /// xh is a short, so only -32768 to 32767 fit, a narrower range than the int xh in
        /// AdhdItem.
        /// </summary>
        public short xh;
        public bool ypc;
        public byte zt;
    }

    /// <summary>
    /// 0～1岁儿童神经运动20项检查明细（项目、结果、结论、异常情况） sj_etzqfz_sjxt_20xmx
    /// </summary>
    public class MotorItemDetail : ModelBase
    {
        public string sjid;
        public string yhid;
        public DateTime bbh;
        public string bz;
        public string dm;
        public string dwid;
        public string jg;
        public string jl;
        public DateTime last_modified;
        public string mc;
        public string pcid;
        public short xh;
        public string ycqk;
        public bool ypc;
        public byte zt;
    }

    /// <summary>
    /// 0～1岁儿童交流技能检查表（各能区智龄与发育商、评价、保健指导） sj_etzqfz_sjxt_exlb
    /// </summary>
    public class ExamListEntry : ModelBase
    {
        /// <summary>
        /// Each area here is a pair of a short ending in _fys and a decimal ending in _zl: dyd,
        /// jxdz, rzsp, sjxw and yy. The fields fys and zl repeat that pair with no prefix. Nothing
        /// in the class ties these values to one another, so any agreement between them is kept by
        /// the code that fills the row.
        /// </summary>
        public string pcid;
        public string yhid;
        public string bjzd;
        public string bz;
        public string cjczyxm;
        public DateTime cjrq;
        public string dt;
        public string dwid;
        public short dyd_fys;
        public decimal dyd_zl;
        public string etid;
        public short fys;
        public string gxczyxm;
        public DateTime gxrq;
        public short jxdz_fys;
        public decimal jxdz_zl;
        public DateTime last_modified;
        public byte nl;
        public string nl_jztl_sznl;
        public int nl_jztl_yl;
        public string pcdw;
        public string pcdwid;
        public string pcys;
        public string pj_dj;
        public string pj_zl;
        public DateTime rq;
        public short rzsp_fys;
        public decimal rzsp_zl;
        public decimal sg;
        public short sjxw_fys;
        public decimal sjxw_zl;
        public string sznl;
        public decimal tz;
        public int ver;
        /// <summary>
        /// yl and yl2 are both shorts here, whereas ScreeningRecord4 pairs a short yl with a
        /// decimal yl_d.
        /// </summary>
        public short yl;
        public short yl2;
        public short yy_fys;
        public decimal yy_zl;
        public DateTime yyrq;
        public string yyys;
        public byte zcyl;
        public string zdjy;
        public decimal zl;
        public byte zt;
    }

    /// <summary>
    /// 儿童发育测量（DDST 丹佛发育筛查）主表 sj_etzqfz_ddst
    /// </summary>
    public class ScreeningRecord4 : ModelBase
    {
        public string pcid;
        public string yhid;
        public string bz;
        public string cjczyxm;
        public DateTime cjrq;
        public string dwid;
        public string etid;
        public DateTime last_modified;
        public byte nl;
        public string nl_jztl_sznl;
        public int nl_jztl_yl;
        public string pcdw;
        public string pcdwid;
        public string pcjl;
        public string pcys;
        public DateTime rq;
        public string sznl;
        public short yl;
        public decimal yl_d;
        public DateTime yyrq;
        public string yyrq_xq;
        public string yyys;
        public string zdjy;
        public byte zt;
    }

    /// <summary>
    /// 儿童发育测量（DDST）明细（能区、项目、25%与90%通过月龄、结果、是否发育迟缓） sj_etzqfz_ddstmx
    /// </summary>
    public class ScreeningItem : ModelBase
    {
        public string sjid;
        public string yhid;
        public DateTime bbh;
        public string dwid;
        /// <summary>
        /// fych is a plain bool, so a row that was never set reads as false and cannot be told
        /// apart from an explicit false.
        /// </summary>
        public bool fych;
        public string jgdm;
        public DateTime last_modified;
        public string lbdm;
        public string lbmc;
        public string mc;
        public string pcid;
        public string pcjg;
        /// <summary>
        /// tg25 and tg90 are decimals, so fractional values such as 2.5 or 4.75 are stored exactly.
        /// </summary>
        public decimal tg25;
        public decimal tg90;
        public int xh;
        public byte zt;
    }
}

namespace BusinessLogic
{
    /// <summary>
    /// 儿童早期发展筛查项目主表
    /// </summary>
    public class bSjetzqfzpcxm : bTable<bSjetzqfzpcxm, AdhdScreening>
    {
        /// <summary>
        /// Hands the base the DbHelper._ET handle, the table name and pcid as key column. All data
        /// access for this class comes from bTable.
        /// </summary>
        public bSjetzqfzpcxm() : base(DbHelper._ET, "sj_etzqfz_pcxm", "pcid") { }
    }

    /// <summary>
    /// 儿童早期发展筛查明细
    /// </summary>
    public class bSjetzqfzpcmx : bTable<bSjetzqfzpcmx, AdhdItem>
    {
        public bSjetzqfzpcmx() : base(DbHelper._ET, "sj_etzqfz_pcmx", "sjid") { }
    }

    /// <summary>
    /// 新生儿20项行为神经评定（NBNA）明细
    /// </summary>
    public class bSjetzqfzsjxtnbnapcmx : bTable<bSjetzqfzsjxtnbnapcmx, sj_etzqfz_sjxt_nbna_pcmx>
    {
        public bSjetzqfzsjxtnbnapcmx() : base(DbHelper._ET, "sj_etzqfz_sjxt_nbna_pcmx", "sjid") { }
    }

    /// <summary>
    /// 0～1岁儿童神经运动20项检查明细
    /// </summary>
    public class bSjetzqfzsjxt20xmx : bTable<bSjetzqfzsjxt20xmx, MotorItemDetail>
    {
        public bSjetzqfzsjxt20xmx() : base(DbHelper._ET, "sj_etzqfz_sjxt_20xmx", "sjid") { }
    }

    /// <summary>
    /// 0～1岁儿童交流技能检查表
    /// </summary>
    public class bSjetzqfzsjxtexlb : bTable<bSjetzqfzsjxtexlb, ExamListEntry>
    {
        /// <summary>
        /// This table is keyed by pcid like the main tables, even though its record sits among the
        /// detail-style models.
        /// </summary>
        public bSjetzqfzsjxtexlb() : base(DbHelper._ET, "sj_etzqfz_sjxt_exlb", "pcid") { }
    }

    /// <summary>
    /// 儿童发育测量（DDST）主表
    /// </summary>
    public class bSjetzqfzddst : bTable<bSjetzqfzddst, ScreeningRecord4>
    {
        public bSjetzqfzddst() : base(DbHelper._ET, "sj_etzqfz_ddst", "pcid") { }
    }

    /// <summary>
    /// 儿童发育测量（DDST）明细
    /// </summary>
    public class bSjetzqfzddstmx : bTable<bSjetzqfzddstmx, ScreeningItem>
    {
        /// <summary>
        /// Keyed by sjid like the other detail tables. This is the one class in the file that adds
        /// a member of its own.
        /// </summary>
        public bSjetzqfzddstmx() : base(DbHelper._ET, "sj_etzqfz_ddstmx", "sjid") { }

        /// <summary>
        /// 按明细id取一条（明细id在前）
        /// </summary>
        public new static ScreeningItem GetModel(string sjid, string yhid)
        {
            // Forwards to the base static GetModel with the two arguments swapped: callers here
            // pass sjid then yhid, and the base receives yhid then sjid. The method is declared
            // with new, so it hides the base method rather than overriding it. Code that calls
            // bTable<bSjetzqfzddstmx, ScreeningItem>.GetModel directly still gets the base order,
            // with yhid first.
            return bTable<bSjetzqfzddstmx, ScreeningItem>.GetModel(yhid, sjid);
        }
    }
}
