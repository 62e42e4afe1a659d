/*
 * Holds one referral form row as public fields. The zc_, zh_, zr_ and zzdja_ prefixes group
 * related values. ModelBase starts every DateTime at DefaultValue.DefaultValueForNullDate and zt
 * at DefaultValue.DefaultValueForByte.
 */
using System;

namespace DataModels
{
    /// <summary>
    /// 高危儿专案转诊单 sj_etbj_gweza_zzd
    /// </summary>
    public class InfantReferral : ModelBase
    {
        public string sjid;
        public string yhid;
        public string bz;
        public string cjczyxm;
        public DateTime cjrq;
        public string dwid;
        public string gwezaid;
        public DateTime last_modified;
        public string zc_gljgid;
        public string zc_gljgmc;
        public string zc_jws;
        public string zc_xbs;
        public string zc_zljg;
        public string zc_zz;
        public DateTime zcrq;
        /// <summary>
        /// zh, zr_js, zr_qr and zzdja are bools that start false, while their matching date fields
        /// start at the null-date constant. Nothing here keeps a flag and its date in step, so both
        /// must be set together.
        /// </summary>
        public bool zh;
        public string zh_jcjg;
        public string zh_jgid;
        public string zh_jgmc;
        public DateTime zh_rq;
        public string zh_zdjg;
        public string zh_zlkfjy;
        public string zh_zybah;
        public string zh_zzys;
        public string zr_jgid;
        public string zr_jgmc;
        public string zr_jjyy;
        public bool zr_js;
        public DateTime zr_jsrq;
        public string zr_jsys;
        public string zr_jzys;
        public bool zr_qr;
        public DateTime zr_shsj;
        public string zr_shyj;
        public string zr_shys;
        public byte zt;
        public bool zzdja;
        public string zzdja_jgid;
        public string zzdja_jgmc;
        public DateTime zzdja_rq;
        public string zzys;
    }
}
