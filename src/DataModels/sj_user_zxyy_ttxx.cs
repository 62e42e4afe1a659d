/*
 * Holds one group row; ModelBase starts rs_nan and rs_nv at DefaultValue.DefaultValueForInt, and
 * the strings start null.
 */
using System;

namespace DataModels
{
    /// <summary>
    /// 中心预约团体信息 sj_user_zxyy_ttxx
    /// </summary>
    public class sj_user_zxyy_ttxx : ModelBase
    {
        public string yyid;
        public string yhid;
        public string lxr;
        public string lxr_dh;
        public int rs_nan;
        public int rs_nv;
        public string ttmc;
    }
}
