/*
 * Holds one staff dictionary row of three strings, which ModelBase leaves null.
 */
namespace DataModels
{
    /// <summary>
    /// 单位人员字典 dm_xtgl_dwdm_ry（表名代码中未出现，为推定）
    /// </summary>
    public class StaffDictionary : ModelBase
    {
        public string ryid;
        public string yhid;
        public string xm;
    }
}
