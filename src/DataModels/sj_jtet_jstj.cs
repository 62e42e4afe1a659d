/*
 * Holds one staff health check as public fields. ModelBase starts csrq, last_modified and tjrq at
 * the null-date constant, tgjc_xy1 and tgjc_xy2 at the decimal constant, and nl and zt at the byte
 * constant; every other field is a string that starts null.
 */
using System;

namespace DataModels
{
    /// <summary>
    /// 托幼机构教职工健康体检 sj_jtet_jstj
    /// </summary>
    public class sj_jtet_jstj : ModelBase
    {
        public string sjid;
        public string yhid;
        public string bh;
        public DateTime csrq;
        public string czyid;
        public string czyxm;
        public string dwid;
        public string fzjc_qt;
        public string fzjc_xdt;
        public string fzjc_xp;
        public string gw;
        /// <summary>
        /// The hyjc_ results are free strings, so no format or allowed value is enforced here.
        /// </summary>
        public string hyjc_bazym;
        public string hyjc_dc;
        public string hyjc_hiv;
        public string hyjc_lqj;
        public string hyjc_md;
        public string hyjc_nzj;
        public string hyjc_qt;
        public string hyjc_ybky;
        public string hyzk;
        public string jcjg;
        public string jws;
        public DateTime last_modified;
        public string lk_gp;
        public string lk_qt;
        public string lk_xf;
        public string mz;
        public string nf;
        /// <summary>
        /// nl is a byte, so it holds 0–255, and it is stored separately from csrq; nothing here
        /// derives one from the other.
        /// </summary>
        public byte nl;
        public string sfz_hm;
        public decimal tgjc_xy1;
        public decimal tgjc_xy2;
        public string tjbh;
        public DateTime tjrq;
        public string tjys;
        public string tjyy;
        public string wk_ph;
        public string wk_sz;
        public string wk_wg;
        public string xb;
        public string xm;
        public string yeybm;
        public string yeyid;
        public string yeymc;
        public string ysyj;
        public byte zt;
    }
}
