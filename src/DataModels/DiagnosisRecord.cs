/*
 * Holds one row as public fields mapped by name, mostly text, with dates, one byte and one bool.
 */
using System;

namespace DataModels
{
    /// <summary>
    /// 先心病诊断记录 sj_et_xxb_zdjl
    /// </summary>
    public class DiagnosisRecord : ModelBase
    {
        public string sjid;
        public string yhid;
        public string cjczyxm;
        public DateTime cjrq;
        public string dwid;
        public string etid;
        public DateTime last_modified;
        public string scczyid;
        public string scczyxm;
        public DateTime scrq;
        public string sznl;
        public string xzcc_qk;
        public string xzcc_ts;
        public string zd_dqz;
        public string zd_qtdqz;
        public string zd_qtqz;
        public string zd_qz;
        public string zddwid;
        public string zddwmc;
        public string zdjg;
        /// <summary>
        /// A DateTime equal to DefaultValueForNullDate is written as cast(null as datetime); any
        /// other value is written to millisecond precision.
        /// </summary>
        public DateTime zdsj;
        public string zdxx;
        public string zdys;
        public byte zt;
        /// <summary>
        /// Written as 1 or 0, never null.
        /// </summary>
        public bool zz;
    }
}
