/*
 * Holds one row as public fields mapped by name, mostly int fields with ls_ prefixes beside text,
 * dates, a decimal and a bool.
 */
using System;

namespace DataModels
{
    /// <summary>
    /// 高危儿管理统计报表 sj_etbj_bb_gweza
    /// </summary>
    public class HealthReportRecord : ModelBase
    {
        public string sjid;
        public string yhid;
        public string bblx;
        public string cjczyxm;
        public string dl;
        public string dqfhjc;
        public string dqfhmc;
        public string dqid;
        public string dqmc;
        public string dwid;
        public string fw;
        public decimal gll;
        public int gls;
        public string gxczyxm;
        public DateTime gxrq;
        public string hklb;
        /// <summary>
        /// Byte, so it is compared with DefaultValueForByte rather than DefaultValueForInt.
        /// </summary>
        public byte ja_dm;
        public string ja_mc;
        public int jas;
        public string jxdntzgl;
        public DateTime last_modified;
        /// <summary>
        /// Each ls_ int is written as a plain number, or as cast(null as int) when it equals
        /// DefaultValueForInt. A null column leaves its initial value.
        /// </summary>
        public int ls_csdtz;
        public int ls_fffx;
        public int ls_fxdgr;
        public int ls_fy;
        public int ls_hdqglb;
        public int ls_hfqglb;
        public int ls_qdpx;
        public int ls_qt;
        public int ls_xtjx;
        public int ls_xxb;
        public int ls_yybl_dtz;
        public int ls_yybl_szch;
        public int ls_yybl_xs;
        public int ls_yybl_yzyybl;
        public int ls_zc;
        public int ls_zls;
        public int ls_zx;
        public int ls_zzdpx;
        public string ly;
        public string nf;
        /// <summary>
        /// qsrq and zzrq are written as datetime text with milliseconds, or as null at
        /// DefaultValueForNullDate.
        /// </summary>
        public DateTime qsrq;
        public bool sd;
        public string sd_czyxm;
        public int sjjb;
        public string sjjbmc;
        public string xzdqid;
        public int xzs;
        public string yf;
        public int zs;
        public byte zt;
        public DateTime zzrq;
    }
}
