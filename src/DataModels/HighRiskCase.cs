/*
 * Holds one row as public fields read and written by name through ModelMap, with text, dates, int
 * and byte numbers and bools. Text reads a null column as an empty string. The other types keep
 * their initial value, and the numbers and dates are written as SQL null only at their
 * DefaultValue marker.
 */
using System;

namespace DataModels
{
    /// <summary>
    /// 高危儿专案 sj_etbj_gweza
    /// </summary>
    public class HighRiskCase : ModelBase
    {
        public string gwezaid;
        public string yhid;
        public string bz;
        public string cjczyxm;
        public DateTime cjrq;
        public string clcs;
        /// <summary>
        /// Int, so its null marker is DefaultValueForInt, the same as old_gljb and yl.
        /// </summary>
        public int dqgljb;
        public string dqgljgid;
        public string dqgljgmc;
        public string dwid;
        public string dyb;
        public string dybid;
        public string etid;
        public string glys;
        public string gwlb;
        public string gxczyxm;
        public DateTime gxrq;
        public bool ja;
        public string jadwmc;
        public DateTime jarq;
        public string jays;
        public string jayy;
        public string jddwid;
        public string jddwmc;
        public DateTime jdrq;
        public string jdys;
        public DateTime last_modified;
        public string lrr;
        public string ly;
        /// <summary>
        /// The only byte besides zt; a column value above 255 fails conversion on read.
        /// </summary>
        public byte nl;
        public int old_gljb;
        public string old_gljgid;
        public string sznl;
        public string wyfs;
        public bool xxb;
        public string xxb_jdczyxm;
        public DateTime xxb_jdrq;
        public int yl;
        public string zabh;
        public bool zdpd;
        public bool zg;
        public string zgdwmc;
        public DateTime zgrq;
        public string zgys;
        public string zgyy;
        public string zhg;
        public string zhg_qt;
        public byte zt;
        public string zygwe_bjlb;
        public string zygwe_bjmc;
        public string zygwe_dyb;
        public string zygwe_dybid;
        public string zygwe_jj;
        /// <summary>
        /// Written as 1 or 0, never as null.
        /// </summary>
        public bool zygwe_la;
        public string zygwe_laczy;
        public string zygwe_ladwid;
        public string zygwe_ladwmc;
        /// <summary>
        /// Written as cast(null as datetime) when equal to DefaultValueForNullDate.
        /// </summary>
        public DateTime zygwe_lasj;
        public string zygwe_nf;
        public string zygwe_qxlaczy;
        public DateTime zygwe_qxlasj;
        public string zygwe_yeyid;
        public string zygwe_yeymc;
    }
}
