/*
 * Holds one row as public fields that ModelMap matches to columns by name, mixing text, bool
 * flags, dates and byte, int and decimal numbers. Text reads a null column as an empty string, and
 * bools are always written as 1 or 0.
 */
using System;

namespace DataModels
{
    /// <summary>
    /// 新生儿基本情况（父母、孕期、出生、疾病筛查） sj_et_xse_jbqk
    /// </summary>
    public class ChildBasicCondition : ModelBase
    {
        public string etid;
        public string yhid;
        public string bz;
        public string csqx;
        public string fq_dw;
        public string fq_gj;
        public string fq_jb;
        public string fq_mz;
        /// <summary>
        /// Written with invariant culture, so 1.72 stays 1.72. A value equal to
        /// DefaultValueForDecimal is written as null.
        /// </summary>
        public decimal fq_sg;
        public string fq_whcd;
        public string fq_zy;
        public bool jbsc_bbtnz;
        public bool jbsc_jd;
        public bool jbsc_qtdxb;
        public string jbsc_qtdxb_mc;
        public bool jbsc_wjx;
        public bool jbsc_yx;
        public DateTime last_modified;
        public string mq_dw;
        public string mq_gj;
        public string mq_hkdz_arrdqid;
        public string mq_hkdz_dqfhmc;
        public string mq_hkdz_dqid;
        public string mq_jb;
        public string mq_mz;
        public decimal mq_sg;
        public string mq_whcd;
        public string mq_zy;
        public string sycmr;
        public DateTime sycmr_xzsj;
        public string tlsc;
        public bool xsesw;
        public bool xsesw_7t;
        /// <summary>
        /// A stored value above 255 makes ModelMap.ToModel throw OverflowException for this byte
        /// field.
        /// </summary>
        public byte xsesw_sj_f;
        public byte xsesw_sj_s;
        public string xsesw_swdd;
        public string xsesw_swddfl;
        public DateTime xsesw_swsj;
        public string xsesw_yy;
        public string yq_hb;
        public string yq_jqjh;
        public string yq_jzycs;
        public int yq_nl;
        public string yq_rsfy;
        public string yq_xtxjb;
        public string yq_yy;
        public string zg_sw_djczyxm;
        public string zg_sw_djdwmc;
        public byte zt;
    }
}
