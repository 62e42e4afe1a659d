/*
 * Plain holder of three strings that ModelBase leaves null.
 */
using System;

namespace DataModels
{
    /// <summary>
    /// 中心预约 sj_user_zxyy
    /// </summary>
    public class sj_user_zxyy : ModelBase
    {
        public string yyid;
        public string yhid;
        public string dybid;
    }
}
