/*
 * Holds one lab result row as public fields; only xh is non-string, and ModelBase starts it at
 * DefaultValue.DefaultValueForInt.
 */
using System;

namespace DataModels
{
    /// <summary>
    /// 医嘱化验结果（视图）vw_fybj_yzjl_hyjg
    /// </summary>
    public class LabResultView : ModelBase
    {
        public string jgid;
        public string yhid;
        public string ckz;
        public string dw;
        public string jg;
        public string jgts;
        public string jzid;
        public string mc;
        public string mxid;
        public int xh;
        public string yzid;
    }
}
