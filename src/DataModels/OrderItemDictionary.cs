/*
 * Holds one lab item dictionary row; ModelBase starts xh at DefaultValue.DefaultValueForInt and zt
 * at DefaultValue.DefaultValueForByte.
 */
using System;

namespace DataModels
{
    /// <summary>
    /// 医嘱代码明细（化验项目） dm_xtgl_yzdm_mx
    /// </summary>
    public class OrderItemDictionary : ModelBase
    {
        public string mxid;
        public string yhid;
        public string ckz;
        public string dw;
        public string mc;
        public int xh;
        public string yzid;
        public byte zt;
    }
}
