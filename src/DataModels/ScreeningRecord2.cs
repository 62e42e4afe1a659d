/*
 * Holds one screening record as public fields. ModelBase starts the five DateTime fields (cjrq,
 * last_modified, scrq, scsj, xybhd_fcrq) at the null-date constant and the four xybhd_ decimals at
 * DefaultValue.DefaultValueForDecimal; zz starts false.
 */
using System;

namespace DataModels
{
    /// <summary>
    /// 先心病筛查记录 sj_et_xxb_scjl
    /// </summary>
    public class ScreeningRecord2 : ModelBase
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
        public string scdwid;
        public string scdwmc;
        public string scjg;
        public DateTime scrq;
        public DateTime scsj;
        public string scys;
        public string sznl;
        public DateTime xybhd_fcrq;
        public string xybhd_jg;
        /// <summary>
        /// Each xybhd_ decimal has an _fc twin, and the two are stored independently.
        /// </summary>
        public decimal xybhd_ysz;
        public decimal xybhd_ysz_fc;
        public decimal xybhd_yxz;
        public decimal xybhd_yxz_fc;
        public string xztz;
        public byte zt;
        public bool zz;
    }
}
