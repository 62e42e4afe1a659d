/*
 * Holds one high-risk infant case row as public fields, with no behaviour of its own. ModelBase's
 * constructor fills every DateTime, decimal, byte and int field with the matching DefaultValue
 * constant. String fields start null and bool fields start false. A caller therefore detects an
 * unset date or number by comparing it to those constants, not to the type's default.
 */
using System;

namespace DataModels
{
    /// <summary>
    /// 高危儿专案（早产/高危儿筛查专案） sj_etbj_za_gwe
    /// </summary>
    public class HighRiskCase2 : ModelBase
    {
        public string zaid;
        public string yhid;
        public bool blxhd;
        public string bscsr;
        public string cjczyxm;
        public DateTime cjrq;
        public string dwid;
        public string etid;
        public string fzjc;
        public bool gwejd;
        /// <summary>
        /// A byte, so values above 255 cannot be stored; ModelBase starts it at
        /// DefaultValue.DefaultValueForByte.
        /// </summary>
        public byte gwfj_jb;
        public string gwfj_mc;
        public string gwys_ch;
        public string gwys_cq;
        public string gwys_cs;
        public string gwys_qt;
        public string gxczyxm;
        public DateTime gxrq;
        /// <summary>
        /// hd_jsts, hd_shts and hd_zts are separate ints, each started at
        /// DefaultValue.DefaultValueForInt; this class computes nothing from them.
        /// </summary>
        public int hd_jsts;
        public int hd_shts;
        public int hd_zts;
        public bool ja;
        public string jadwmc;
        public DateTime jarq;
        public string jays;
        public string jayy;
        public string jddwid;
        public string jddwmc;
        public DateTime jdrq;
        public string jdys;
        public string jztl_sznl;
        /// <summary>
        /// A decimal started at DefaultValue.DefaultValueForDecimal by ModelBase.
        /// </summary>
        public decimal jztl_yl;
        public DateTime last_modified;
        public string lybsc_cl;
        public string lybsc_clcs;
        /// <summary>
        /// From here each lybsc_ string except lybsc_qt is followed by a bool of the same name
        /// ending in _yc; the two are independent fields, so setting one never updates the other.
        /// </summary>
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
        public byte nl;
        public string scdwid;
        public string scdwmc;
        public DateTime scsj;
        public string scys;
        public string sznl;
        public byte yl;
        public string zabh;
        public string zd;
        public bool zg;
        public string zgdwmc;
        public DateTime zgrq;
        public string zgys;
        public string zgyy;
        public string zhg;
        /// <summary>
        /// The zqyc_ flags are plain bools left false by ModelBase, so an instance with none set
        /// reads the same as one never filled in.
        /// </summary>
        public bool zqyc_45ybzw;
        public bool zqyc_6ybxt;
        public bool zqyc_jnfz;
        public bool zqyc_prkl;
        public bool zqyc_qt;
        public bool zqyc_smyc;
        public bool zqyc_xdt;
        public bool zqyc_yczssm;
        public bool zqyc_zfyds;
        public bool zqyc_ztycyl;
        public byte zt;
    }
}
