/*
 * Declares five data holders. loginCzy does not derive from ModelBase, so a new instance has czyjb
 * 0 and null strings. MaternalCardInfo, sj_ycf_jbzl, GrowthStandard and SystemSetting do derive
 * from it, so their DateTime, decimal and byte fields start at DefaultValue constants.
 */
using System;

namespace DataModels
{
    /// <summary>
    /// 登录操作员（dm_xtgl_czy 及其单位、地区、科室）
    /// </summary>
    public class loginCzy
    {
        public string czyid;
        public string yhid;
        public string dwid;
        public string dwmc;
        public string xm;
        public string mc;
        public string ryid;
        public string lxdh;
        public int czyjb;
        public string czyjbmc;
        public string dqid;
        public string dqid_xq;
        public string dqfhmc;
        public string ksid;
        public string ksmc;
    }

    /// <summary>
    /// 电子健康卡信息 sj_fybj_kxx
    /// </summary>
    public class MaternalCardInfo : ModelBase
    {
        public string kxxid;
        public string yhid;
        public string grid;
        public string patientid;
        public string rylb;
        public string klx;
        public string kh;
        public string fkdwid;
        public string fkdwmc;
        /// <summary>
        /// fkrq and last_modified start at DefaultValue.DefaultValueForNullDate; zxk starts false.
        /// </summary>
        public DateTime fkrq;
        public string fkr;
        public bool zxk;
        public string zxyy;
        public byte zt;
        public string dwid;
        public DateTime last_modified;
    }

    /// <summary>
    /// 孕产妇基本资料 sj_ycf_jbzl
    /// </summary>
    public class sj_ycf_jbzl : ModelBase
    {
        public string ycfid;
        public string yhid;
        public string jdyyid;
        public string kh;
        public DateTime last_modified;
    }

    /// <summary>
    /// 生长标准评价 dm_xtgl_etbj_bzpj
    /// </summary>
    public class GrowthStandard : ModelBase
    {
        /// <summary>
        /// Five decimals declared from d_y_2 through average to u_y_2; ModelBase sets all five to
        /// DefaultValue.DefaultValueForDecimal, and nothing here checks their order.
        /// </summary>
        public decimal d_y_2;
        public decimal d_y_1;
        public decimal average;
        public decimal u_y_1;
        public decimal u_y_2;
    }

    /// <summary>
    /// 系统设置 dm_xtgl_xtsz
    /// </summary>
    public class SystemSetting : ModelBase
    {
        /// <summary>
        /// SystemSetting has only strings, so ModelBase's constructor finds nothing to set.
        /// </summary>
        public string csdm;
        public string yhid;
        public string dqz;
    }
}
