/*
 * Holds one infant registration row as public fields with no logic. At creation, ModelBase sets
 * its DateTime fields, the decimal tz and the bytes yz2 and zt to DefaultValue constants; strings
 * start null and the two bools start false.
 */
using System;

namespace DataModels
{
    /// <summary>
    /// 先心病登记婴儿信息 sj_et_xxb_yexx
    /// </summary>
    public class InfantRecord : ModelBase
    {
        public string yeid;
        public string yhid;
        public string cjczyxm;
        public DateTime cjrq;
        public bool cqcsxxbqz;
        public DateTime csrq;
        public string djdwid;
        public string djdwmc;
        public DateTime djsj;
        public string djys;
        public string dwid;
        public string etid;
        public string gxczyxm;
        public DateTime gxrq;
        public string jtzz_arrdqid;
        public string jtzz_dqfhmc;
        public string jtzz_dqid;
        public string jtzz_mx;
        public DateTime last_modified;
        /// <summary>
        /// Three contact slots are flat numbered fields, lxr1 to lxr3, each with a _dh partner
        /// rather than a collection, so a fourth contact needs new fields.
        /// </summary>
        public string lxr1;
        public string lxr1_dh;
        public string lxr2;
        public string lxr2_dh;
        public string lxr3;
        public string lxr3_dh;
        public bool qszqtys;
        public string scczyid;
        public string scczyxm;
        public DateTime scrq;
        public string sznl;
        public string tsqk;
        public decimal tz;
        public string xm;
        public byte yz2;
        public byte zt;
        public string zyh;
    }
}
