/*
 * Carries one row as string fields matched to columns by name, and ModelMap reads a database null
 * in any of them as an empty string.
 */
namespace DataModels
{
    /// <summary>
    /// 行政地区 dm_xtgl_xzdq
    /// </summary>
    public class AdminRegion : ModelBase
    {
        public string dqid;
        public string yhid;
        public string arrdqid;
        public string cun;
        public string dqfhmc;
        public string dqmc;
        public string xian;
        public string xiang;
        public string xzdqid;
    }
}
