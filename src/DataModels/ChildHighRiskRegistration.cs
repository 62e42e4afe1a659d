/*
 * Holds one row as public fields matched to columns by field name. Null text reads as an empty
 * string, and the other types keep their initial value.
 */
using System;

namespace DataModels
{
    /// <summary>
    /// 高危儿童登记台账 sj_etbj_gwetz
    /// </summary>
    public class ChildHighRiskRegistration : ModelBase
    {
        public string sjid;
        public string yhid;
        public string bh;
        public string dwid;
        public string etid;
        public string glys;
        public string gsdwid;
        public string gwezaid;
        public string hkdz_dqfhmc;
        public string hkdz_dqid;
        public string hkdz_mx;
        public string hklb;
        /// <summary>
        /// A bool has no NoValue marker, so it is written as 1 or 0 even when its column was null.
        /// </summary>
        public bool ja;
        public DateTime jarq;
        public string jayy;
        public bool js;
        public string jsczyxm;
        public DateTime jssj;
        public string jtzz_dqfhmc;
        public string jtzz_dqid;
        public string jtzz_mx;
        public int nf;
        public DateTime rysj;
        public bool sd;
        public int sdczyjb;
        public string sdczyxm;
        public DateTime sdsj;
        public bool yey;
        public string yeyid;
        public string yeymc;
        public bool zc;
        public string zhg;
        public byte zt;
    }
}
