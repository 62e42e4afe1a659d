/*
 * Holds one report row as public fields; only xh is non-string, and ModelBase starts it at
 * DefaultValue.DefaultValueForInt.
 */
using System;

namespace DataModels
{
    /// <summary>
    /// 医嘱报告单（视图）vw_fybj_yzjl_bgd
    /// </summary>
    public class OrderReportView : ModelBase
    {
        public string yzid;
        public string yhid;
        public string jzid;
        public string process;
        public int xh;
        public string yzfl;
        public string yzmc;
    }
}
