/*
 * Two string fields, each read as an empty string when its column is null.
 */
using System;

namespace DataModels
{
    /// <summary>
    /// 单项检查（化验检查）模板 dm_et_hyjc_mb
    /// </summary>
    public class CheckTemplate : ModelBase
    {
        public string mbid;
        public string yhid;
    }
}
