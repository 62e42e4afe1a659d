/*
 * Holds field-only records for intelligence tests, development screening and Gesell diagnosis. Six
 * bTable classes bind these records to their tables and key columns on DbHelper._ET. Test,
 * screening and Gesell main records are keyed by pcid. Test and Gesell detail rows are keyed by
 * sjid and carry pcid. Gesell period rows are keyed by sdid and carry pcid, and Gesell detail rows
 * carry both pcid and sdid. No class adds behaviour beyond its constructor, so all row access goes
 * through the bTable base.
 */
using System;
using JDBGeneral;
using DataModels;

namespace DataModels
{
    /// <summary>
    /// 智力测验记录（儿童或备查人员的一次测验：测验日期、年龄、总分、IQ、百分等级、智力等级与评价） sj_etzqfz_rwzc
    /// </summary>
    public class TaskRecord : ModelBase
    {
        public string pcid;
        public string yhid;
        /// <summary>
        /// bfdj is a decimal, so a fractional value such as 84.5 is stored exactly.
        /// </summary>
        public decimal bfdj;
        public string bz;
        public string cjczyxm;
        public DateTime cjrq;
        public DateTime csrq;
        public string dl;
        public string dwid;
        public string dwmc;
        public string etid;
        /// <summary>
        /// iq is a string, unlike the byte fields zf and zldj, so its type puts no numeric range on
        /// it.
        /// </summary>
        public string iq;
        /// <summary>
        /// jssj and kssj are non-nullable DateTime values, so an unset one reads as
        /// DateTime.MinValue rather than null.
        /// </summary>
        public DateTime jssj;
        public DateTime kssj;
        public DateTime last_modified;
        public byte nl;
        public string pcdw;
        public string pcdwid;
        public string pcys;
        public DateTime rq;
        public string sznl;
        public string whcd;
        public string xb;
        public string xl;
        public string xm;
        public short yl;
        public string ys;
        /// <summary>
        /// zf and zldj are bytes, so each holds only 0 to 255.
        /// </summary>
        public byte zf;
        public byte zldj;
        public string zlpj;
        public byte zt;
        public string zy;
    }

    /// <summary>
    /// 智力测验明细（每题六组的答案与得分） sj_etzqfz_rwzcmx
    /// </summary>
    public class TaskItem : ModelBase
    {
        public string sjid;
        public string yhid;
        public string dwid;
        public string pcid;
        /// <summary>
        /// th is a byte, so a single test can number at most 256 distinct values, 0 to 255.
        /// </summary>
        public byte th;
        /// <summary>
        /// Groups z1 to z6 each have a _da and a _df byte, every one limited to 0 to 255. The class
        /// does not check a score against its answer.
        /// </summary>
        public byte z1_da;
        public byte z1_df;
        public byte z2_da;
        public byte z2_df;
        public byte z3_da;
        public byte z3_df;
        public byte z4_da;
        public byte z4_df;
        public byte z5_da;
        public byte z5_df;
        public byte z6_da;
        public byte z6_df;
        public byte zt;
    }

    /// <summary>
    /// 儿童智能发育筛查（智能发展：大运动、精细动作、适应能力、语言、社会行为五个能区，智龄、智商与评估结果） sj_etzqfz_zlcy_etznfz
    /// </summary>
    public class YearlyRecord : ModelBase
    {
        public string pcid;
        public string yhid;
        public string bjzd;
        public string bz;
        public string cjczyxm;
        public DateTime cjrq;
        public string csr;
        /// <summary>
        /// Each of the five dt_ strings has a byte counterpart without the prefix (dyd, jxdz, shxw,
        /// synl, yy). The two are separate fields with no link enforced.
        /// </summary>
        public string dt_dyd;
        public string dt_jxdz;
        public string dt_shxw;
        public string dt_synl;
        public string dt_yy;
        /// <summary>
        /// dtwb and pgwb are plain bools, so an unset row reads as false for both.
        /// </summary>
        public bool dtwb;
        public string dwid;
        public byte dyd;
        public string etid;
        public string gxczyxm;
        public DateTime gxrq;
        public byte jxdz;
        public string jztl_sznl;
        public decimal jztl_yl2;
        public DateTime last_modified;
        public byte nl;
        public string pcdw;
        public string pcdwid;
        public string pcys;
        public string pgjg;
        public string pgsm;
        public bool pgwb;
        public DateTime rq;
        public decimal sg;
        public byte shxw;
        public byte synl;
        public string sznl;
        public decimal tz;
        /// <summary>
        /// yl is a byte here while yl2 is a short, so yl cannot exceed 255 but yl2 can.
        /// </summary>
        public byte yl;
        public short yl2;
        public string ysyj;
        public byte yy;
        public DateTime yyrq;
        public string yyys;
        public byte zcyl;
        public decimal zl;
        /// <summary>
        /// zs is a short, so negative values are accepted by the type.
        /// </summary>
        public short zs;
        public byte zt;
    }

    /// <summary>
    /// Gesell 发育诊断（五个能区的智龄、发育商与评价） sj_etzqfz_gesell
    /// </summary>
    public class sj_etzqfz_gesell : ModelBase
    {
        public string pcid;
        public string yhid;
        public string bjzd;
        public string bz;
        /// <summary>
        /// This record uses cjczyid where the other records in this file use cjczyxm.
        /// </summary>
        public string cjczyid;
        public DateTime cjrq;
        public string csr;
        public string csrgx;
        public string dwid;
        /// <summary>
        /// Each area has a byte _fzs, a string _pj and a _zl. The _zl is a decimal for dyd, jxdz
        /// and syx but a byte for grsh and yy, so only whole numbers 0 to 255 fit in those two.
        /// </summary>
        public byte dyd_fzs;
        public string dyd_pj;
        public decimal dyd_zl;
        public string etid;
        public byte grsh_fzs;
        public string grsh_pj;
        public byte grsh_zl;
        public string gxczyxm;
        public DateTime gxrq;
        public byte jxdz_fzs;
        public string jxdz_pj;
        public decimal jxdz_zl;
        public string jztl_sznl;
        public decimal jztl_yl;
        public byte jztl_zl;
        public DateTime last_modified;
        public string nldw;
        public DateTime rq;
        public string scdwid;
        public string scdwmc;
        public string scys;
        public byte syx_fzs;
        public string syx_pj;
        public decimal syx_zl;
        public string sznl;
        public bool wb;
        public byte yl;
        public byte yy_fzs;
        public string yy_pj;
        public byte yy_zl;
        public DateTime yyrq;
        public string yyrq_xinq;
        public bool zc;
        /// <summary>
        /// zl is an int, while the per-area _zl fields are decimals or bytes.
        /// </summary>
        public int zl;
        public byte zt;
    }

    /// <summary>
    /// Gesell 发育诊断明细（各时段的测查项目与结果） sj_etzqfz_gesell_mx
    /// </summary>
    public class sj_etzqfz_gesell_mx : ModelBase
    {
        /// <summary>
        /// sjid is the key column for bSjetzqfzgesellmx. The pcid and sdid fields further down
        /// carry the same names as the keys of the main and period records.
        /// </summary>
        public string sjid;
        public string yhid;
        public string bz;
        public string jl;
        public string pcid;
        public string sdid;
        /// <summary>
        /// xh is a byte, so a detail row's order value lies in 0 to 255.
        /// </summary>
        public byte xh;
        public string xmid;
        public string xmmc;
        public byte zt;
    }

    /// <summary>
    /// Gesell 发育诊断时段（能区、月龄、周龄与回落、前端标记） sj_etzqfz_gesell_sd
    /// </summary>
    public class sj_etzqfz_gesell_sd : ModelBase
    {
        /// <summary>
        /// sdid is the key column that bSjetzqfzgesellsd gives its base, and detail rows carry a
        /// field of the same name.
        /// </summary>
        public string sdid;
        public string yhid;
        public string dl;
        public string dldm;
        public string dlmc;
        /// <summary>
        /// hl and qd are plain bools, defaulting to false on a new instance.
        /// </summary>
        public bool hl;
        public string pcid;
        public bool qd;
        /// <summary>
        /// yl and zl are decimals here, unlike the byte yl of the main Gesell record.
        /// </summary>
        public decimal yl;
        public decimal zl;
        public byte zt;
    }
}

namespace BusinessLogic
{
    /// <summary>
    /// 智力测验记录
    /// </summary>
    public class bSjetzqfzrwzc : bTable<bSjetzqfzrwzc, TaskRecord>
    {
        /// <summary>
        /// Keyed by pcid, which TaskItem also carries as a plain field.
        /// </summary>
        public bSjetzqfzrwzc() : base(DbHelper._ET, "sj_etzqfz_rwzc", "pcid") { }
    }

    /// <summary>
    /// 智力测验明细
    /// </summary>
    public class bSjetzqfzrwzcmx : bTable<bSjetzqfzrwzcmx, TaskItem>
    {
        public bSjetzqfzrwzcmx() : base(DbHelper._ET, "sj_etzqfz_rwzcmx", "sjid") { }
    }

    /// <summary>
    /// 儿童智能发育筛查
    /// </summary>
    public class bSjetzqfzzlcyetznfz : bTable<bSjetzqfzzlcyetznfz, YearlyRecord>
    {
        public bSjetzqfzzlcyetznfz() : base(DbHelper._ET, "sj_etzqfz_zlcy_etznfz", "pcid") { }
    }

    /// <summary>
    /// Gesell 发育诊断
    /// </summary>
    public class bSjetzqfzgesell : bTable<bSjetzqfzgesell, sj_etzqfz_gesell>
    {
        public bSjetzqfzgesell() : base(DbHelper._ET, "sj_etzqfz_gesell", "pcid") { }
    }

    /// <summary>
    /// Gesell 发育诊断明细
    /// </summary>
    public class bSjetzqfzgesellmx : bTable<bSjetzqfzgesellmx, sj_etzqfz_gesell_mx>
    {
        /// <summary>
        /// Keyed by sjid, not pcid or sdid, so looking up by either of those needs a query other
        /// than a key lookup.
        /// </summary>
        public bSjetzqfzgesellmx() : base(DbHelper._ET, "sj_etzqfz_gesell_mx", "sjid") { }
    }

    /// <summary>
    /// Gesell 发育诊断时段
    /// </summary>
    public class bSjetzqfzgesellsd : bTable<bSjetzqfzgesellsd, sj_etzqfz_gesell_sd>
    {
        /// <summary>
        /// Keyed by sdid rather than pcid.
        /// </summary>
        public bSjetzqfzgesellsd() : base(DbHelper._ET, "sj_etzqfz_gesell_sd", "sdid") { }
    }
}
