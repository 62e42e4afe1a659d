/*
 * Declares three statistics report models and binds each to its table in the _ET database through
 * bTable, keyed by sjid. The models are flat rows of counters. ReportRecord splits its counts into
 * fifteen numbered nl columns plus hj, each in four forms. ReportRecord2 groups its counters by
 * name prefix, and ReportRecord3 keeps a handful of _rs counts. bSjetbjbbets is the only class
 * here that changes the inherited API: it replaces GetModel with a version that takes the id
 * before yhid and forwards the two swapped.
 */
using System;
using JDBGeneral;
using DataModels;

namespace DataModels
{
    /// <summary>
    /// 儿童数统计报表（二测四查数据统计） sj_etbj_bb_ets
    /// </summary>
    public class ReportRecord : ModelBase
    {
        public string sjid;
        public string yhid;
        public string bblx;
        public string cjczyxm;
        public DateTime cjsj;
        public string dl;
        public string dqdm;
        public string dqfhmc;
        public string dqid;
        public string dqmc;
        public string dwid;
        public string glzt;
        public string gsdxd;
        /// <summary>
        /// hj and each of nl00 to nl14 come in four forms: the bare count plus _bm, _n and _v
        /// companions. That gives 16 groups of 4, or 64 int counters in one row.
        /// </summary>
        public int hj;
        public int hj_bm;
        public int hj_n;
        public int hj_v;
        public string hklb;
        public string ja;
        public string nf;
        public int nl00;
        public int nl00_bm;
        public int nl00_n;
        public int nl00_v;
        public int nl01;
        public int nl01_bm;
        public int nl01_n;
        public int nl01_v;
        public int nl02;
        public int nl02_bm;
        public int nl02_n;
        public int nl02_v;
        public int nl03;
        public int nl03_bm;
        public int nl03_n;
        public int nl03_v;
        public int nl04;
        public int nl04_bm;
        public int nl04_n;
        public int nl04_v;
        public int nl05;
        public int nl05_bm;
        public int nl05_n;
        public int nl05_v;
        public int nl06;
        public int nl06_bm;
        public int nl06_n;
        public int nl06_v;
        public int nl07;
        public int nl07_bm;
        public int nl07_n;
        public int nl07_v;
        public int nl08;
        public int nl08_bm;
        public int nl08_n;
        public int nl08_v;
        public int nl09;
        public int nl09_bm;
        public int nl09_n;
        public int nl09_v;
        public int nl10;
        public int nl10_bm;
        public int nl10_n;
        public int nl10_v;
        public int nl11;
        public int nl11_bm;
        public int nl11_n;
        public int nl11_v;
        public int nl12;
        public int nl12_bm;
        public int nl12_n;
        public int nl12_v;
        public int nl13;
        public int nl13_bm;
        public int nl13_n;
        public int nl13_v;
        public int nl14;
        public int nl14_bm;
        public int nl14_n;
        public int nl14_v;
        public string nlfw;
        public string nlms;
        /// <summary>
        /// sd is a bool grouped by prefix with sdczyid, sdczyjb and sdsj; the same group appears on
        /// ReportRecord3.
        /// </summary>
        public bool sd;
        public string sdczyid;
        public int sdczyjb;
        public DateTime sdsj;
        public string sjly;
        public DateTime tjsj;
        public string yf;
        public byte zt;
    }

    /// <summary>
    /// 儿童体检基本情况统计报表（基本情况清单） sj_etbj_bb_jbqd
    /// </summary>
    public class ReportRecord2 : ModelBase
    {
        public string sjid;
        public string yhid;
        public DateTime bbh;
        public string bblx;
        public string bz;
        public int cxrs;
        public string dl;
        public string dqfhjc;
        public string dqfhmc;
        public string dqid;
        public string dqmc;
        public string dwid;
        /// <summary>
        /// The decimal fields (fpl, gll, hbl, pxl, qcl, sjl, yybll) sit beside the int counts. The
        /// model does not derive them, so whatever fills the row must set them.
        /// </summary>
        public decimal fpl;
        public decimal gll;
        /// <summary>
        /// Fields prefixed hb_ and qd_ form two separate blocks of int counters, and each block has
        /// its own _rs field. hb_bz, a string, is the only field in the hb_ block that is not a
        /// counter.
        /// </summary>
        public int hb_bc;
        public string hb_bz;
        public int hb_fp_qd;
        public int hb_fp_zd;
        public int hb_fp_zhd;
        public int hb_glbhdq;
        public int hb_glbhfq;
        public int hb_hxd_fy;
        public int hb_hxd_sg;
        public int hb_hxd_zy;
        public int hb_jx;
        public int hb_pfb;
        public int hb_px_qd;
        public int hb_px_zd;
        public int hb_px_zhd;
        public int hb_qt;
        public int hb_rs;
        public int hb_wssqf;
        public int hb_xhd_fx;
        public int hb_xhd_qt;
        public int hb_xs;
        public int hb_xxg;
        public int hb_yb_qt;
        public int hb_yb_sy;
        public int hb_yybl;
        public int hb_yybl_dtz;
        public int hb_yybl_szch;
        public int hb_yybl_xs;
        public int hb_yybl_yzyybl;
        public int hbet;
        public decimal hbl;
        public int hbls;
        public string hklb;
        /// <summary>
        /// ja_dm is a byte that pairs by prefix with the string ja_mc; sjjb and sjjbmc pair in the
        /// same way.
        /// </summary>
        public byte ja_dm;
        public string ja_mc;
        public int jket;
        public DateTime last_modified;
        public string nf;
        public bool only_cun;
        public decimal pxl;
        public decimal qcl;
        public int qd_bf;
        public int qd_bj;
        public int qd_bqty;
        public int qd_dep;
        public int qd_dts;
        public int qd_dzz;
        public int qd_fh;
        public int qd_glbhyz;
        public int qd_gwwj;
        public int qd_jmy;
        public int qd_ls;
        public int qd_qc;
        public int qd_qt;
        public int qd_rs;
        public int qd_sq;
        public DateTime qsrq;
        /// <summary>
        /// The sc_, tz_ and sgtz_ blocks each carry the same eight counters: jzs, pj1sd to pj3sd,
        /// pj_1sd to pj_3sd, and pj_jz. Keep the three blocks parallel when adding a column to any
        /// one of them.
        /// </summary>
        public int sc_jzs;
        public int sc_pj1sd;
        public int sc_pj2sd;
        public int sc_pj3sd;
        public int sc_pj_1sd;
        public int sc_pj_2sd;
        public int sc_pj_3sd;
        public int sc_pj_jz;
        public bool sd;
        public string sd_czyxm;
        public int sgtz_jzs;
        public int sgtz_pj1sd;
        public int sgtz_pj2sd;
        public int sgtz_pj3sd;
        public int sgtz_pj_1sd;
        public int sgtz_pj_2sd;
        public int sgtz_pj_3sd;
        public int sgtz_pj_jz;
        public int sjjb;
        public string sjjbmc;
        public decimal sjl;
        public int sjrs;
        public string ss;
        public int tz_jzs;
        public int tz_pj1sd;
        public int tz_pj2sd;
        public int tz_pj3sd;
        public int tz_pj_1sd;
        public int tz_pj_2sd;
        public int tz_pj_3sd;
        public int tz_pj_jz;
        public string xzdqid;
        public string yf;
        public int yjrs;
        public string ywlb;
        public decimal yybll;
        public byte zt;
        public DateTime zzrq;
    }

    /// <summary>
    /// 儿童保健绩效报表 sj_etbj_bb_jxgl
    /// </summary>
    public class ReportRecord3 : ModelBase
    {
        public string sjid;
        public string yhid;
        public string bblx;
        public string cjczyxm;
        public DateTime cjrq;
        public string dl;
        public string dwid;
        public string etlb;
        /// <summary>
        /// fwsj1 and fwsj2 form a pair of DateTime fields. An unset DateTime holds
        /// DateTime.MinValue, not null.
        /// </summary>
        public DateTime fwsj1;
        public DateTime fwsj2;
        public string hklb;
        /// <summary>
        /// Each _rs field is a separate int count, and no field in this model totals them.
        /// </summary>
        public int jd_rs;
        public int jk_rs;
        public int jkjc_rs;
        public string ly;
        public string nf;
        public int ryjc_rs;
        public bool sd;
        public string sdczyid;
        public int sdczyjb;
        public DateTime sdsj;
        public string tjlx;
        public int tzcp_rs;
        public int xsefs_rs;
        public int ybj_rs;
        public string yf;
        public string yyid;
        public string yymc;
        public byte zt;
        public int zyjc_rs;
    }
}

namespace BusinessLogic
{
    /// <summary>
    /// 儿童数统计报表（sj_etbj_bb_ets）
    /// </summary>
    public class bSjetbjbbets : bTable<bSjetbjbbets, ReportRecord>
    {
        public bSjetbjbbets() : base(DbHelper._ET, "sj_etbj_bb_ets", "sjid") { }

        /// <summary>
        /// 按数据id取一条（数据id在前）
        /// </summary>
        public new static ReportRecord GetModel(string sjid, string yhid)
        {
            // Declared new static, this method hides the inherited GetModel rather than overriding
            // it, so the class name written at the call decides which one runs. For example,
            // bSjetbjbbets.GetModel("S1", "Y1") forwards as the base's GetModel("Y1", "S1"), while
            // a call through bTable<bSjetbjbbets, ReportRecord> takes yhid first. Swapped
            // arguments still compile, because both are strings.
            return bTable<bSjetbjbbets, ReportRecord>.GetModel(yhid, sjid);
        }
    }

    /// <summary>
    /// 儿童体检基本情况统计报表（sj_etbj_bb_jbqd）
    /// </summary>
    public class bSjetbjbbjbqd : bTable<bSjetbjbbjbqd, ReportRecord2>
    {
        public bSjetbjbbjbqd() : base(DbHelper._ET, "sj_etbj_bb_jbqd", "sjid") { }
    }

    /// <summary>
    /// 儿童保健绩效报表（sj_etbj_bb_jxgl）
    /// </summary>
    public class ReportRecordDal : bTable<ReportRecordDal, ReportRecord3>
    {
        /// <summary>
        /// Uses the same binding pattern under a different class-naming style, keyed by sjid like
        /// the other two reports.
        /// </summary>
        public ReportRecordDal() : base(DbHelper._ET, "sj_etbj_bb_jxgl", "sjid") { }
    }
}
