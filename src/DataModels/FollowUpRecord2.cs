/*
 * Holds one row as public fields mapped to columns by name. Many text fields have a bool of the
 * same name plus _yc, and the two of a pair map independently. The text reads a null column as an
 * empty string and is written as N'' when empty, while the bool is always written as 1 or 0.
 */
using System;

namespace DataModels
{
    /// <summary>
    /// 高危儿专案复诊 sj_etbj_za_gwefz
    /// </summary>
    public class FollowUpRecord2 : ModelBase
    {
        public string fzid;
        public string yhid;
        public string dwid;
        public string fzdwid;
        public string fzdwmc;
        public DateTime fzrq;
        public string fzys;
        public string gwys_ch;
        public string gwys_cq;
        public string gwys_cs;
        public string gycs;
        public string jztl_sznl;
        /// <summary>
        /// Decimal, unlike the byte yl below, so it uses DefaultValueForDecimal as its null marker.
        /// </summary>
        public decimal jztl_yl;
        public DateTime last_modified;
        public string lybsc_cl;
        public string lybsc_clcs;
        public string lybsc_fww_szzc;
        public bool lybsc_fww_szzc_yc;
        public string lybsc_fww_tt;
        public bool lybsc_fww_tt_yc;
        public string lybsc_jzl_ysz;
        public bool lybsc_jzl_ysz_yc;
        public string lybsc_jzl_yxz;
        public bool lybsc_jzl_yxz_yc;
        public string lybsc_jzl_zsz;
        public bool lybsc_jzl_zsz_yc;
        public string lybsc_jzl_zxz;
        public bool lybsc_jzl_zxz_yc;
        public string lybsc_qt;
        public string lybsc_stjc_rlfy;
        public bool lybsc_stjc_rlfy_yc;
        public string lybsc_stjc_sfy;
        public bool lybsc_stjc_sfy_yc;
        public string lybsc_stjc_tfy;
        public bool lybsc_stjc_tfy_yc;
        public string lybsc_yczs;
        public bool lybsc_yczs_yc;
        public string lybsc_yww_lqtt;
        public bool lybsc_yww_lqtt_yc;
        public string lybsc_zz;
        public byte nl;
        public string qtjc;
        public decimal sc;
        public string sc_lcpj1;
        public string sc_lcpj6;
        public string sgtz_lcpj1;
        public string sgtz_lcpj6;
        public string sjydjc;
        public string sznl;
        public string tgfypj;
        public decimal tz;
        public string tz_lcpj1;
        public string tz_lcpj6;
        public string xlfypg;
        /// <summary>
        /// Byte: a column value above 255 makes ToModel throw OverflowException.
        /// </summary>
        public byte yl;
        /// <summary>
        /// Written as cast(null as datetime) when equal to DefaultValueForNullDate.
        /// </summary>
        public DateTime yyrq;
        public string yyrq_xiqi;
        public string zaid;
        public string zg;
        public string zhpg;
        public byte zt;
    }
}
