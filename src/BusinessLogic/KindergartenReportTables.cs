/*
 * Holds two wide annual report records and two bTable classes that bind them to tables keyed by
 * sjid on DbHelper._ET. Both records are mostly int counts, with decimal fields and descriptive
 * strings for the institution and area among them. The second record groups its fields by the
 * prefixes b1_, b2_, b3_ and jbqk_. Each of those groups has its own bool sd flag and sd_czyxm
 * string. Neither class computes anything, so any relation between a decimal and the counts beside
 * it is kept only by the code that fills the row.
 */
using System;
using JDBGeneral;
using DataModels;

namespace DataModels
{
    /// <summary>
    /// 集体儿童体检基本情况表（年报） sj_jtet_bb_jbqdnbb
    /// </summary>
    public class sj_jtet_bb_jbqdnbb : ModelBase
    {
        /// <summary>
        /// sjid is the only key column. yeyid and nf are plain fields, so nothing in the class
        /// stops two rows from sharing the same yeyid and nf.
        /// </summary>
        public string sjid;
        public string yhid;
        public byte bxxkz;
        public string bz;
        public int cxrs;
        public string dwid;
        public decimal fpl;
        public decimal gll;
        /// <summary>
        /// All hb_ fields are ints, so each takes values up to 2147483647, and the type does not
        /// reject negatives.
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
        /// <summary>
        /// hbl and the other decimals such as fpl, gll, pxl, qcl, sjl and yybll are kept exactly;
        /// for example, 12.35 stays 12.35.
        /// </summary>
        public decimal hbl;
        public int hbls;
        public string hklb;
        public byte ja_dm;
        public string ja_mc;
        public int jket;
        public DateTime last_modified;
        /// <summary>
        /// nf is a string, so ordering by it is text order: "10" sorts before "9" unless the values
        /// have equal length.
        /// </summary>
        public string nf;
        public int nld;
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
        /// <summary>
        /// qsrq and zzrq are non-nullable DateTime values, so an unset one reads as
        /// DateTime.MinValue.
        /// </summary>
        public DateTime qsrq;
        /// <summary>
        /// The sc_, sgtz_ and tz_ groups each have the same eight ints: jzs, pj1sd, pj2sd, pj3sd,
        /// pj_1sd, pj_2sd, pj_3sd and pj_jz. pj1sd and pj_1sd differ only by the underscore, so any
        /// mapping by name must keep them apart.
        /// </summary>
        public int sc_jzs;
        public int sc_pj1sd;
        public int sc_pj2sd;
        public int sc_pj3sd;
        public int sc_pj_1sd;
        public int sc_pj_2sd;
        public int sc_pj_3sd;
        public int sc_pj_jz;
        /// <summary>
        /// sd and sd_czyxm form a pair: a bool defaulting to false and a string defaulting to null.
        /// </summary>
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
        public int sx;
        public string tjlb;
        public int tz_jzs;
        public int tz_pj1sd;
        public int tz_pj2sd;
        public int tz_pj3sd;
        public int tz_pj_1sd;
        public int tz_pj_2sd;
        public int tz_pj_3sd;
        public int tz_pj_jz;
        /// <summary>
        /// xian_sx is an int here but a byte in sj_jtet_bb_tynbb, so the same name holds 0 to 255
        /// only in that record.
        /// </summary>
        public int xian_sx;
        public string yey_gsd_dqfhmc;
        public string yey_gsd_dqid;
        public string yey_mc;
        public string yeyid;
        public int yjrs;
        public decimal yybll;
        public byte zt;
        public DateTime zzrq;
    }

    /// <summary>
    /// 托幼机构卫生保健统一年报表 sj_jtet_bb_tynbb
    /// </summary>
    public class sj_jtet_bb_tynbb : ModelBase
    {
        /// <summary>
        /// sjid is the key column that bSjjtetbbtynbb passes to its base. As in the other report,
        /// yeyid and nf are ordinary fields with no uniqueness enforced here.
        /// </summary>
        public string sjid;
        public string yhid;
        public int b1_bjsmj_bhg;
        public int b1_bjsmj_hg;
        public int b1_bjsmj_w;
        public byte b1_bjssbqq;
        public int b1_bjys_jz;
        public int b1_bjys_zz;
        public string b1_frdb;
        public string b1_jb;
        public string b1_lxdh;
        /// <summary>
        /// Each group's bool sd and its sd_czyxm string sit inside that group, so the four groups
        /// (b1_, b2_, b3_, jbqk_) carry separate flags.
        /// </summary>
        public bool b1_sd;
        public string b1_sd_czyxm;
        public int b1_sqtb;
        public byte b1_wsbjhgdw;
        public int b1_wsbjtzs;
        public byte b1_wsbjzdjq;
        public string b1_xxdz;
        public int b1_xz_gl;
        public int b1_xz_sl;
        public string b2_bjy_pxsj;
        public string b2_bjy_xb;
        public string b2_bjy_xm;
        public string b2_bjys_pxsj;
        public string b2_bjys_xb;
        public string b2_bjys_xm;
        public string b2_bjys_zc;
        public int b2_byy_sgzs;
        public int b2_csy_sgzs;
        public int b2_dlss;
        public bool b2_sd;
        public string b2_sd_czyxm;
        public int b2_ssdc;
        public int b3_clrs;
        /// <summary>
        /// b3_dqtj_sjrs and b3_dqtj_sjrs_all are separate ints, and the class does not relate them
        /// to each other or to b3_dqtj_yjrs.
        /// </summary>
        public int b3_dqtj_sjrs;
        public int b3_dqtj_sjrs_all;
        public decimal b3_dqtj_tjl;
        public int b3_dqtj_yjrs;
        public decimal b3_fpe_hbl;
        public int b3_fpe_rs;
        public decimal b3_glb_hbl;
        public int b3_glb_rs;
        public decimal b3_hbhfjzl;
        public int b3_hbhfrs;
        public decimal b3_hbl;
        public int b3_hbzrs;
        public decimal b3_jkl;
        public int b3_jkrs;
        public int b3_px_rs;
        public decimal b3_pxe_hbl;
        public decimal b3_qc_hbl;
        public int b3_qc_rs;
        public decimal b3_rytjl;
        public int b3_rytjs;
        public int b3_sc_2sd;
        public int b3_sc_js;
        public decimal b3_sc_jsl;
        public bool b3_sd;
        public string b3_sd_czyxm;
        /// <summary>
        /// b3_sgtz2sd and b3_sgtz_2sd are distinct fields that differ only by an underscore.
        /// </summary>
        public int b3_sgtz2sd;
        public int b3_sgtz_2sd;
        public int b3_sgtz_js;
        public decimal b3_sgtz_jsl;
        public int b3_tz_2sd;
        public int b3_tz_js;
        public decimal b3_tz_jsl;
        public int b3_tzjc_bhg;
        public int b3_tzjc_hg;
        public int b3_tzjc_lh;
        public int b3_tzjc_rs;
        public int b3_tzjc_yx;
        public int b3_xrys;
        public decimal b3_yybl_hbl;
        public int b3_yybl_rs;
        public string dwid;
        public int jbqk_bjry_bjy;
        public int jbqk_bjry_bjys;
        public int jbqk_bjry_byy;
        public int jbqk_bjry_js;
        public int jbqk_bk;
        public int jbqk_bs;
        public int jbqk_cz;
        public int jbqk_dz;
        /// <summary>
        /// jbqk_ets_02, _34, _36, _56 and _zs are independent ints, and the class checks no
        /// relation among them.
        /// </summary>
        public int jbqk_ets_02;
        public int jbqk_ets_34;
        public int jbqk_ets_36;
        public int jbqk_ets_56;
        public int jbqk_ets_zs;
        public int jbqk_gz;
        public int jbqk_kqbjrs;
        public int jbqk_pjnl;
        public int jbqk_qt;
        public bool jbqk_sd;
        public string jbqk_sd_czyxm;
        public int jbqk_tlbjrs;
        public int jbqk_ybjrs;
        public int jbqk_yz;
        public int jbqk_zgzs;
        public string nf;
        public int sjjb;
        public string sjjbmc;
        public string xian_dqid;
        /// <summary>
        /// xian_sx is a byte here, so only 0 to 255 fit.
        /// </summary>
        public byte xian_sx;
        public string xiang_dqfhmc;
        public string xiang_dqid;
        public string yey_gsd_dqfhmc;
        public string yey_gsd_dqid;
        public string yey_mc;
        public string yeyid;
        public byte zt;
    }
}

namespace BusinessLogic
{
    /// <summary>
    /// 集体儿童体检基本情况表（年报） sj_jtet_bb_jbqdnbb
    /// </summary>
    public class bSjjtetbbjbqdnbb : bTable<bSjjtetbbjbqdnbb, sj_jtet_bb_jbqdnbb>
    {
        /// <summary>
        /// Keyed by sjid on DbHelper._ET, with all data access inherited from bTable.
        /// </summary>
        public bSjjtetbbjbqdnbb() : base(DbHelper._ET, "sj_jtet_bb_jbqdnbb", "sjid") { }
    }

    /// <summary>
    /// 托幼机构卫生保健统一年报表 sj_jtet_bb_tynbb
    /// </summary>
    public class bSjjtetbbtynbb : bTable<bSjjtetbbtynbb, sj_jtet_bb_tynbb>
    {
        /// <summary>
        /// Keyed by sjid like the other report class. This class also adds no members of its own.
        /// </summary>
        public bSjjtetbbtynbb() : base(DbHelper._ET, "sj_jtet_bb_tynbb", "sjid") { }
    }
}
