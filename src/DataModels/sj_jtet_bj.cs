/*
 * Holds one row as public fields. ModelBase starts cjrq, kbsj and tysj at the null-date constant
 * and zt at the byte constant, and ty starts false, so tysj stays at that constant until set
 * alongside ty.
 */
using System;

namespace DataModels
{
    /// <summary>
    /// 幼儿园班级 sj_jtet_bj
    /// </summary>
    public class sj_jtet_bj : ModelBase
    {
        public string bjid;
        public string yhid;
        public string bh;
        public string bm;
        public string cjczyxm;
        public DateTime cjrq;
        public string dwid;
        public string jj;
        public DateTime kbsj;
        public string lb;
        public string mc;
        public string nf;
        public bool ty;
        public DateTime tysj;
        public string tyyy;
        public string xq;
        public string yeyid;
        public byte zt;
    }
}
