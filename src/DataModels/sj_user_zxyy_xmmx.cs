/*
 * Holds one item line as public fields; ModelBase starts je at
 * DefaultValue.DefaultValueForDecimal, last_modified at the null-date constant and zt at the byte
 * constant, while bcxm and gxxm start false.
 */
using System;

namespace DataModels
{
    /// <summary>
    /// 中心预约项目明细 sj_user_zxyy_xmmx
    /// </summary>
    public class sj_user_zxyy_xmmx : ModelBase
    {
        public string sjid;
        public string yhid;
        public bool bcxm;
        public string bz;
        public string fylx;
        public bool gxxm;
        public decimal je;
        public DateTime last_modified;
        public string unit;
        public string xmid;
        public string xmmc;
        public string yyid;
        public byte zt;
    }
}
