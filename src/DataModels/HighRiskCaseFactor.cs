/*
 * Holds one high-risk factor row as public fields only. At creation, ModelBase sets fxsj, jarq,
 * scrq and last_modified to DefaultValue.DefaultValueForNullDate and xh and zt to
 * DefaultValue.DefaultValueForByte.
 */
using System;

namespace DataModels
{
    /// <summary>
    /// 高危儿专案高危因素 sj_etbj_gweza_gwys
    /// </summary>
    public class HighRiskCaseFactor : ModelBase
    {
        public string sjid;
        public string yhid;
        public string bz;
        public string dwid;
        public string dyb;
        public string dybid;
        public string fxdwid;
        public string fxdwmc;
        public DateTime fxsj;
        public string fxys;
        public string gwezaid;
        public string gwys;
        public string gwys_mx;
        public bool ja;
        public string jadwid;
        public string jadwmc;
        public DateTime jarq;
        public string jays;
        public string jayy;
        public DateTime last_modified;
        public string ly;
        public string scczyid;
        public string scczyxm;
        public DateTime scrq;
        /// <summary>
        /// xh is a byte, which limits it to 0–255.
        /// </summary>
        public byte xh;
        public string yslb;
        public string zdlbdm;
        public string zhg;
        public byte zt;
    }
}
