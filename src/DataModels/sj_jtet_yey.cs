/*
 * Holds one institution profile as public fields. ModelBase's constructor sets the decimal bjsmj
 * and every byte and int count to DefaultValue constants, and gxrq and last_modified to the
 * null-date constant. It leaves the bools and strings at false and null.
 */
using System;

namespace DataModels
{
    /// <summary>
    /// 托幼机构（幼儿园） sj_jtet_yey
    /// </summary>
    public class sj_jtet_yey : ModelBase
    {
        public string yeyid;
        public string yhid;
        public byte bans;
        public decimal bjsmj;
        public bool bjssbqq;
        public byte bjys_jz;
        public byte bjys_zz;
        public string bm;
        public string cjczyid;
        public string cjczyxm;
        public string cjfl;
        public string dwid;
        public string frdb;
        public string gsd_arrdqid;
        public string gsd_dqfhmc;
        public string gsd_dqid;
        public string gsdwid_wsfwzx;
        public string gsdwid_zxxx;
        public string gszxxx;
        public string gxczyxm;
        public DateTime gxrq;
        public string jb;
        public string jbqk_lb;
        public string ksbj;
        public DateTime last_modified;
        public string lxdh;
        public string lxr;
        public string mc;
        public string mc_jc;
        public string nf;
        public byte pjnl;
        public string pybm;
        /// <summary>
        /// The rs_ counts mix int fields (rs_bjy, rs_sgz) with byte fields, and the byte ones
        /// cannot exceed 255.
        /// </summary>
        public int rs_bjy;
        public byte rs_byy;
        public byte rs_csy;
        public byte rs_js;
        public byte rs_qt;
        public int rs_sgz;
        public byte rs_whcd_bk;
        public byte rs_whcd_cz;
        public byte rs_whcd_dz;
        public byte rs_whcd_gz;
        public byte rs_yz;
        public byte rs_zgzs;
        public string sj;
        public int sqtb;
        public bool ty;
        public bool wsbjhgdw;
        public byte wsbjtzs;
        public bool wsbjzdjq;
        public string xdz_arrdqid;
        public string xdz_dqfhmc;
        public string xdz_dqid;
        public string xz;
        public bool yygl_dlss;
        public bool yygl_ssdcfx;
        public byte zt;
        /// <summary>
        /// The zyet_ ints are independent stored values; this class computes none of them.
        /// </summary>
        public int zyet_02;
        public int zyet_23;
        public int zyet_34;
        public int zyet_45;
        public int zyet_56;
        public int zyet_6;
        public int zyet_zs;
        public string zzjgdm;
    }
}
