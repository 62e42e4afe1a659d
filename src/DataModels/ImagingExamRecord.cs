/*
 * Carries one imaging exam result as public fields; ModelBase sets shsj and zxsj to
 * DefaultValue.DefaultValueForNullDate at creation, and the bool img starts false.
 */
using System;

namespace DataModels
{
    /// <summary>
    /// 医嘱影像检查结果 sj_fybj_yzjl_yxjc
    /// </summary>
    public class ImagingExamRecord : ModelBase
    {
        public string yxid;
        public string yhid;
        public bool img;
        public string jglx;
        public string jzid;
        public DateTime shsj;
        public string shys;
        public string yxjg;
        public string yxjl;
        public string yxlr;
        public string yzid;
        public DateTime zxsj;
        public string zxys;
    }
}
