namespace DataModels
{
    /// <summary>
    /// 单位代码 dm_xtgl_dwdm
    /// </summary>
    public class OrgUnit : ModelBase
    {
        public string dwid;
        public string yhid;
        public string mc;
    }
}
