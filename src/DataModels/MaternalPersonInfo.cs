/*
 * Holds one person's record as public fields; through ModelBase, csrq and last_modified start at
 * DefaultValue.DefaultValueForNullDate and zt at DefaultValue.DefaultValueForByte.
 */
using System;

namespace DataModels
{
    /// <summary>
    /// 妇幼保健个人信息 sj_fybj_grxx
    /// </summary>
    public class MaternalPersonInfo : ModelBase
    {
        public string grid;
        public string yhid;
        public string bz;
        public DateTime csrq;
        public string gj;
        /// <summary>
        /// Each address is split into four strings with _arrdqid, _dqfhmc, _dqid and _mx suffixes,
        /// repeated for hkdz and jtzz.
        /// </summary>
        public string hkdz_arrdqid;
        public string hkdz_dqfhmc;
        public string hkdz_dqid;
        public string hkdz_mx;
        public string jtzz_arrdqid;
        public string jtzz_dqfhmc;
        public string jtzz_dqid;
        public string jtzz_mx;
        public DateTime last_modified;
        public string mz;
        public string sfz_hm;
        public string sfz_lx;
        public string whcd;
        public string xb;
        public string xm;
        public byte zt;
    }
}
