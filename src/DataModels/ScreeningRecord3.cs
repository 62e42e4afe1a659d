/*
 * Holds one follow-up record as public fields. ModelBase sets a DefaultValue constant on every
 * DateTime field, on the decimals sc, tz, xxb_xybhd_ysz and xxb_xybhd_yxz, and on the bytes nl, yl
 * and zt; strings start null and zz starts false.
 */
using System;

namespace DataModels
{
    /// <summary>
    /// 先心病随访记录 sj_et_xxb_sfb
    /// </summary>
    public class ScreeningRecord3 : ModelBase
    {
        public string sjid;
        public string yhid;
        public string cjczyxm;
        public DateTime cjrq;
        public string dwid;
        public string etid;
        public string gxczyxm;
        public DateTime gxrq;
        public DateTime last_modified;
        public string lrr;
        public byte nl;
        public decimal sc;
        public string sc_lcpj1;
        public string sc_lcpj6;
        public string scczyxm;
        /// <summary>
        /// scrq is DateTime?, which ModelBase's exact DateTime check skips. Unlike the other dates
        /// it starts null, so an unset value is tested with HasValue rather than against the
        /// null-date constant.
        /// </summary>
        public DateTime? scrq;
        public string sfdwid;
        public string sfdwmc;
        public string sflx;
        public string sfqk;
        public DateTime sfsj;
        public string sfys;
        public string sgtz_lcpj1;
        public string sgtz_lcpj6;
        public string ssfs;
        public string ssjg;
        public string swyy;
        public string sznl;
        public decimal tz;
        public string tz_lcpj1;
        public string tz_lcpj6;
        public decimal xxb_xybhd_ysz;
        public decimal xxb_xybhd_yxz;
        public string xxb_xzcc;
        public string xxb_xzcc_ts;
        public string xxb_xztz_jl;
        public string xybhd_jg;
        public byte yl;
        public string ywid;
        public string ywlx;
        public DateTime yyrq;
        public string yyrq_xinq;
        public string yyys;
        public byte zt;
        public bool zz;
        public DateTime zz_zcsj;
        public string zz_zrjgmc;
    }
}
