/*
 * Holds one row as public fields read and written by name through ModelMap, mixing text, dates,
 * byte, short and decimal numbers and bool flags. Text reads null as an empty string, and bools
 * are always written as 1 or 0. The numeric and date fields become SQL null only when equal to
 * their DefaultValue marker.
 */
using System;

namespace DataModels
{
    /// <summary>
    /// 高危儿专案随访记录 sj_etbj_gweza_sfjl
    /// </summary>
    public class FollowUpRecord : ModelBase
    {
        public string sjid;
        public string yhid;
        public DateTime cjrq;
        public string dwid;
        public string gwezaid;
        public string gxczyxm;
        public DateTime gxrq;
        public string jbzd;
        public DateTime last_modified;
        public string lrr;
        public byte nl;
        public DateTime rq;
        /// <summary>
        /// Decimal, written in invariant culture, or as cast(null as decimal(18,4)) at the marker.
        /// </summary>
        public decimal sc;
        public string sc_lcpj1;
        public string sc_lcpj6;
        public string scczyid;
        public string scczyxm;
        public DateTime scrq;
        public string sfdwid;
        public string sfdwmc;
        public string sffs;
        public string sfjl;
        public string sfys;
        public string sgtz_lcpj1;
        public string sgtz_lcpj6;
        public string sjmc;
        public string sznl;
        public decimal tz;
        public string tz_lcpj1;
        public string tz_lcpj6;
        /// <summary>
        /// The only short here, compared against DefaultValueForInt16 and cast as smallint when
        /// null.
        /// </summary>
        public short xss;
        public string xss_pj;
        public bool xxb_hgxdc;
        public decimal xxb_xxbhd_ysz;
        public decimal xxb_xxbhd_yxz;
        public string xxb_xzcc;
        public bool xxb_xztz;
        public string xxb_xztz_jl;
        public byte yl;
        public DateTime yyrq;
        public string yyrq_xingq;
        public string yyys;
        public string za_bjzd;
        public bool za_fpe;
        public bool za_glb;
        public bool za_px;
        public bool za_xxb;
        public bool za_yybl;
        public string zdjy;
        public string zhg;
        public string zhg_qt;
        public byte zt;
    }
}
