/*
 * Plain holder of four string fields, all starting null because ModelBase changes no string.
 */
using System;

namespace DataModels
{
    /// <summary>
    /// 医嘱影像检查图像 sj_fybj_yzjl_yxjc_yx
    /// </summary>
    public class ImagingImageRecord : ModelBase
    {
        public string sjid;
        public string yhid;
        public string img;
        public string yxid;
    }
}
