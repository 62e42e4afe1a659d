/*
 * Holds one code row as public fields; ModelBase sets bbh and last_modified to the null-date
 * constant and zt to the byte constant.
 */
using System;

namespace DataModels
{
    /// <summary>
    /// 中心学校代码 dm_zxxx
    /// </summary>
    public class dm_zxxx : ModelBase
    {
        public string zxxxid;
        public string yhid;
        public DateTime bbh;
        public string dm;
        public string dqid;
        public string dwid;
        public DateTime last_modified;
        public string mc;
        public string pybm;
        public byte zt;
        public string zxxxid_f;
    }
}
