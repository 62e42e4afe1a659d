/*
 * Holds one order row as public fields; ModelBase starts xh, last_modified and zt at their
 * DefaultValue constants.
 */
using System;

namespace DataModels
{
    /// <summary>
    /// 医嘱记录 sj_fybj_yzjl
    /// </summary>
    public class OrderRecord : ModelBase
    {
        public string yzjlid;
        public string yhid;
        public string jzid;
        public string yzid;
        public int xh;
        public DateTime last_modified;
        public string process;
        public byte zt;
    }
}
