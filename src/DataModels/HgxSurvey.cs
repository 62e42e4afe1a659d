/*
 * Holds one row as public fields mapped by name. Unlike most models here, many numbers and dates
 * are Nullable, so a database null leaves them null and they are written back as typed SQL nulls.
 */
using System;

namespace DataModels
{
    /// <summary>
    /// 先天性心脏病患病相关因素调查 sj_et_xxb_hgxdc
    /// </summary>
    public class HgxSurvey : ModelBase
    {
        public string sjid;
        public string yhid;
        /// <summary>
        /// ModelMap unwraps byte? to byte, so a tinyint column converts as it would for a plain
        /// byte. No value is written as cast(null as tinyint).
        /// </summary>
        public byte? cc;
        public string cjczyxm;
        public DateTime? cjrq;
        public string dcdwid;
        public string dcdwmc;
        /// <summary>
        /// Not Nullable, unlike cjrq: a null column leaves its initial value, and only
        /// DefaultValueForNullDate is written as null.
        /// </summary>
        public DateTime dcrq;
        public string dcys;
        public string dwid;
        public string etid;
        public string fm_qj;
        public string fm_zx;
        public byte? fq_nl;
        public string fq_whcd;
        public string gxczyxm;
        public DateTime? gxrq;
        public string hkdz_arrdqid;
        public string hkdz_dqfhmc;
        public string hkdz_dqid;
        public string jtzz_arrdqid;
        public string jtzz_dqfhmc;
        public string jtzz_dqid;
        public string jtzz_mx;
        public string jzs;
        public string jzs_mx;
        public byte? mq_nl;
        public string mq_whcd;
        public byte? nl;
        public string scczyxm;
        public DateTime? scrq;
        public string sznl;
        public byte? yc;
        public string ycs;
        public string ycs_mx;
        public byte? yl;
        public string yq_xg;
        public string yq_ys;
        public string yq_yyjc;
        public string yz;
        public string yz_gfjc;
        public string yz_hb;
        public string yz_yd;
        public string yz_yw;
        public byte zt;
    }
}
