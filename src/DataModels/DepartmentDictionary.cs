/*
 * Four string fields and one byte matched to columns by name, with null text read as an empty
 * string.
 */
using System;

namespace DataModels
{
    /// <summary>
    /// 单位部门科室 dm_xtgl_dwdm_bmks
    /// </summary>
    public class DepartmentDictionary : ModelBase
    {
        public string ksid;
        public string yhid;
        public string dwid;
        public string mc;
        public byte zt;
    }
}
