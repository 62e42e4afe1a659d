/*
 * Holds one record as public fields. ModelBase starts cjrq, dyrq, gxrq, gzrq, qzrq and scrq at the
 * null-date constant and mqnl and zt at the byte constant; dy starts false, and sfty, being a
 * string, starts null.
 */
using System;

namespace DataModels
{
    /// <summary>
    /// 先天性心脏病知情书（停药随访） sj_et_xxb_zqs
    /// </summary>
    public class sj_et_xxb_zqs : ModelBase
    {
        public string sjid;
        public string yhid;
        public string cjczyxm;
        public DateTime cjrq;
        public string dwid;
        /// <summary>
        /// dy and dyrq are set independently of each other.
        /// </summary>
        public bool dy;
        public DateTime dyrq;
        public string etid;
        public string gxczyxm;
        public DateTime gxrq;
        public string gzdwid;
        public string gzdwmc;
        public string gzfs;
        public string gzr;
        public DateTime gzrq;
        public string gzzt;
        public string jhrgx;
        public string jhrqm;
        public byte mqnl;
        public string mqxm;
        public string qsfs;
        public DateTime qzrq;
        public string scczyxm;
        public DateTime scrq;
        public string sfty;
        public string sznl;
        public string ywlb;
        public byte zt;
        public string zyblh;
        public string zych;
    }
}
