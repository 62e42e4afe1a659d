/*
 * Holds one row of counts and dates as public fields. Most numeric fields are bytes (cc, pgc, qxe,
 * rglc, sc, st, yc, ydzc, zc, zqyc, zrc, zrlc, zt), so each is limited to 0–255, and ModelBase
 * starts each at DefaultValue.DefaultValueForByte.
 */
using System;

namespace DataModels
{
    /// <summary>
    /// 孕产史 sj_fnbj_ycs_al
    /// </summary>
    public class InfantScreeningCase : ModelBase
    {
        public string sjid;
        public string yhid;
        public DateTime bbh;
        public byte cc;
        public string cjczyid;
        public string cjczyxm;
        public DateTime cjrq;
        public string dwid;
        public string dyb;
        public string dybid;
        public string grid;
        public string gxcjczyxm;
        public DateTime last_modified;
        public byte pgc;
        public string qc_fmfs;
        /// <summary>
        /// qc_fmrq and qc_rszzrq are strings, not DateTime, so ModelBase leaves them null and no
        /// date format is checked here.
        /// </summary>
        public string qc_fmrq;
        public string qc_rszzfs;
        public string qc_rszzrq;
        public string qtycycs;
        public byte qxe;
        public byte rglc;
        public string rsbfz;
        public string rshbz;
        public byte sc;
        public string sjmc;
        public DateTime sjsj;
        public byte st;
        public bool tb_ysc;
        public byte yc;
        public byte ydzc;
        public byte zc;
        public byte zqyc;
        public byte zrc;
        public byte zrlc;
        public byte zt;
    }
}
