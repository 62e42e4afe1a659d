/*
 * Holds one row in public fields named after their columns. ModelMap fills them by name, giving
 * empty strings for null text and leaving other fields at their initial values.
 */
using System;

namespace DataModels
{
    /// <summary>
    /// 儿童保健基本资料（建档、结案、转出） sj_etbj_jbzl
    /// </summary>
    public class ChildBasicInfo : ModelBase
    {
        public string etid;
        public string yhid;
        public string bjzh;
        public string cjczyid;
        public string cjczyxm;
        public DateTime cjrq;
        /// <summary>
        /// Decimal, so on write it becomes cast(null as decimal(18,4)) only when equal to
        /// DefaultValueForDecimal.
        /// </summary>
        public decimal dnsj_yl;
        public string dwid;
        public string fstjsj_pz;
        public decimal fstjsj_yl;
        public string gxczyxm;
        public DateTime gxrq;
        public bool ja;
        public string jadw;
        public DateTime jarq;
        public string jays;
        public string jayy;
        public bool jd;
        public DateTime jdrq;
        public string jdys;
        public string jdyy;
        public string jdyyid;
        public string kh;
        public string kxxid;
        public DateTime last_modified;
        public byte nl;
        public string scczyxm;
        public DateTime scrq;
        public string sycmr;
        public string sznl;
        /// <summary>
        /// Byte: a column value outside 0 to 255 fails conversion on read.
        /// </summary>
        public byte yl;
        public bool zc;
        public DateTime zcrq;
        public string zcyy;
        public byte zt;
    }
}
