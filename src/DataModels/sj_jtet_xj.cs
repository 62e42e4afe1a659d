/*
 * Holds one enrollment row as public fields. ModelBase starts bbh, cjrq, last_modified, rbsj, rysj
 * and zcsj at the null-date constant and nl and zt at the byte constant; zc starts false.
 */
using System;

namespace DataModels
{
    /// <summary>
    /// 幼儿园儿童学籍 sj_jtet_xj
    /// </summary>
    public class sj_jtet_xj : ModelBase
    {
        public string xjid;
        public string yhid;
        public DateTime bbh;
        public string bjid;
        public string bjxh;
        public string cjczyxm;
        public DateTime cjrq;
        public string dwid;
        public string etid;
        public string jhr;
        public string jhr_gx;
        public string jhr_lxdh;
        public string jj;
        public DateTime last_modified;
        public string nf;
        public byte nl;
        public string rblx;
        public DateTime rbsj;
        public string rylx;
        public DateTime rysj;
        public string xb;
        public string xm;
        public string xq;
        /// <summary>
        /// zc is independent of zcczyxm, zcsj and zcyy, which must each be filled separately.
        /// </summary>
        public bool zc;
        public string zcczyxm;
        public DateTime zcsj;
        public string zcyy;
        public byte zt;
    }
}
