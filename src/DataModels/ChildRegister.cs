/*
 * Holds one row as public fields read and written by name through ModelMap, with many bool flags
 * next to text, int and date fields.
 */
using System;

namespace DataModels
{
    /// <summary>
    /// 儿童台账档案 sj_et_tzda
    /// </summary>
    public class ChildRegister : ModelBase
    {
        public string etid;
        public string yhid;
        /// <summary>
        /// Written as a plain number unless it equals DefaultValueForInt, which turns it into
        /// cast(null as int).
        /// </summary>
        public int bh;
        /// <summary>
        /// Like every bool here, a null bit column leaves its initial value, and it is always
        /// written back as 1 or 0.
        /// </summary>
        public bool bxian;
        public bool csqx;
        public string dwid;
        public string gsdwid;
        public bool hc;
        public string hkdz_dqfhmc;
        public string hkdz_dqid;
        public string hkdz_mx;
        public string hklb;
        public bool ja;
        public DateTime jarq;
        public string jayy;
        public DateTime jkda_jdrq;
        public bool jkdabh;
        public string lrgldwmc;
        public DateTime lrglrq;
        public bool lset;
        public string ly;
        public string lydm;
        public string lywyfs;
        public int nf;
        public bool sd;
        public string sdczyid;
        public int sdczyjb;
        public DateTime sdsj;
        public bool xs_bbtnz;
        public bool xs_jd;
        public bool xs_qt;
        public bool xs_tlsc;
        public string xsefs;
        public bool xsepsf;
        public bool zc;
        public bool zg_etsw;
        public bool zg_xsesw;
        public bool zg_xsesw_7t;
        public string zrys;
        public byte zt;
    }
}
