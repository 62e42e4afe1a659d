using System;

namespace DataModels
{
    /// <summary>
    /// 医嘱记录 sj_fybj_yzjl
    /// </summary>
    public class OrderRecord : ModelBase
    {
        public string yzid;
        public string yhid;
        public string jzid;
        public DateTime last_modified;
        public string process;
        public byte zt;
    }
}
