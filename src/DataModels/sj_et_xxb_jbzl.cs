/*
 * Holds one base record as public fields. ModelBase starts cjrq, gxrq, jasj, jdrq, last_modified
 * and scrq at DefaultValue.DefaultValueForNullDate. It starts xxb_xybhd_ysz and xxb_xybhd_yxz at
 * the decimal constant and nl, yl and zt at the byte constant; ja starts false.
 */
using System;

namespace DataModels
{
    /// <summary>
    /// 先天性心脏病基本资料 sj_et_xxb_jbzl
    /// </summary>
    public class sj_et_xxb_jbzl : ModelBase
    {
        public string sjid;
        public string yhid;
        public string cjczyxm;
        public DateTime cjrq;
        public string dwid;
        public string etid;
        public string gxczyxm;
        public DateTime gxrq;
        /// <summary>
        /// The ja flag and its jadwid, jadwmc, jasj, jays and jayy details are separate fields, so
        /// setting ja alone leaves jasj at the null-date constant.
        /// </summary>
        public bool ja;
        public string jadwid;
        public string jadwmc;
        public DateTime jasj;
        public string jays;
        public string jayy;
        public string jddwid;
        public string jddwmc;
        public DateTime jdrq;
        public string jdys;
        public DateTime last_modified;
        public string lrr;
        public string ly;
        public byte nl;
        public string scczyxm;
        public DateTime scrq;
        public string sfjl;
        public string sjmc;
        public string sznl;
        public decimal xxb_xybhd_ysz;
        public decimal xxb_xybhd_yxz;
        public string xxb_xzcc;
        public string xxb_xzcc_ts;
        public string xybhd_jg;
        public byte yl;
        public string zd_dqd;
        public string zd_qd;
        public string zd_qtdqd;
        public string zd_qtqd;
        public string zdyy_wdyy;
        public string zdyyid;
        public string zdyymc;
        public byte zt;
    }
}
