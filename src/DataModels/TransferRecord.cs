/*
 * Holds one record transfer as public fields. The zq_ and zh_ prefixes mark two parallel sets of
 * address and organization fields, so each such value exists twice side by side. ModelBase starts
 * jjrq, jsrq and zcrq at DefaultValue.DefaultValueForNullDate and zt at
 * DefaultValue.DefaultValueForByte; the bools jj, js, qx and wb start false.
 */
using System;

namespace DataModels
{
    /// <summary>
    /// 儿童档案转档记录 sj_etbj_dagljl
    /// </summary>
    public class TransferRecord : ModelBase
    {
        public string sjid;
        public string yhid;
        public string bz;
        public string dwid;
        public string etid;
        public bool jj;
        public string jjdwid;
        public string jjdwmc;
        public DateTime jjrq;
        public string jjys;
        public bool js;
        public string jsdwid;
        public string jsdwmc;
        public DateTime jsrq;
        public string jsys;
        public string lb;
        public string lbmc;
        public bool qx;
        public bool wb;
        public string zcdwid;
        public string zcdwmc;
        public DateTime zcrq;
        public string zcys;
        public string zcyy;
        public string zdyy;
        /// <summary>
        /// The zh_ group mirrors the zq_ group below field for field. An address is four strings
        /// (_arrdqid, _dqfhmc, _dqid, _mx), though the gsd_ address has no _mx.
        /// </summary>
        public string zh_ebyy;
        public string zh_ebyyid;
        public string zh_gsd_arrdqid;
        public string zh_gsd_dqfhmc;
        public string zh_gsd_dqid;
        public string zh_gsdwid;
        public string zh_gsdwmc;
        public string zh_hkdz_arrdqid;
        public string zh_hkdz_dqfhmc;
        public string zh_hkdz_dqid;
        public string zh_hkdz_mx;
        public string zh_jtzz_arrdqid;
        public string zh_jtzz_dqfhmc;
        public string zh_jtzz_dqid;
        public string zh_jtzz_mx;
        public string zq_ebyy;
        public string zq_ebyyid;
        public string zq_gsd_arrdqid;
        public string zq_gsd_dqfhmc;
        public string zq_gsd_dqid;
        public string zq_gsdwid;
        public string zq_gsdwmc;
        public string zq_hkdz_arrdqid;
        public string zq_hkdz_dqfhmc;
        public string zq_hkdz_dqid;
        public string zq_hkdz_mx;
        public string zq_jtzz_arrdqid;
        public string zq_jtzz_dqfhmc;
        public string zq_jtzz_dqid;
        public string zq_jtzz_mx;
        public string zrdwid;
        public string zrdwmc;
        public byte zt;
    }
}
