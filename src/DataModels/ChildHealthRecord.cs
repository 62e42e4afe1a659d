/*
 * Holds one row as public fields mapped to columns by name, most of them int and decimal numbers
 * beside a few strings, dates and one bool.
 */
using System;

namespace DataModels
{
    /// <summary>
    /// 儿童视力筛查统计报表 sj_etbj_bb_slsc
    /// </summary>
    public class ChildHealthRecord : ModelBase
    {
        public string sjid;
        public string yhid;
        public string bblx;
        public decimal bll6;
        /// <summary>
        /// An int equal to DefaultValueForInt is written as cast(null as int), so that number
        /// itself cannot be stored through Literal.
        /// </summary>
        public int bls6;
        public string cjczyxm;
        public DateTime cjrq;
        public string dl;
        public string dqid;
        public string dwid;
        public int dzjds;
        public int ets06;
        public int ets6;
        public string fwly;
        public string gsdxd;
        public string hklb;
        public string ja;
        /// <summary>
        /// Decimals are written in invariant culture, e.g. 12.5, never 12,5.
        /// </summary>
        public decimal jcl06;
        public decimal jcl6;
        public int jcs06;
        public int jcs6;
        public string nf;
        public string nlms;
        public bool sd;
        public string sd_czyxm;
        public DateTime sdsj;
        public string sjly;
        public DateTime tjsj1;
        public DateTime tjsj2;
        public decimal ycl06;
        public int ycs06;
        public string yf;
        public string yyid;
        public string yymc;
        public string zc;
        public byte zt;
        public decimal zzl06;
        public int zzs06;
    }
}
