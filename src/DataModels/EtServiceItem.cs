/*
 * Holds one row as public fields matched to columns by name, mixing text, dates, byte and decimal
 * numbers and two bools.
 */
using System;

namespace DataModels
{
    /// <summary>
    /// 儿童保健服务项目 sj_etbj_fwxm
    /// </summary>
    public class EtServiceItem : ModelBase
    {
        public string sjid;
        public string yhid;
        public DateTime bbh;
        public bool bfxm;
        public string cjczyxm;
        public DateTime cjrq;
        public string dm;
        public string dwid;
        public string etid;
        public string fwdwid;
        public string fwdwmc;
        public string fwlb;
        public DateTime fwsj;
        /// <summary>
        /// Written in invariant culture, e.g. 12.5. When equal to DefaultValueForDecimal it becomes
        /// cast(null as decimal(18,4)).
        /// </summary>
        public decimal jf;
        public string jqid;
        public DateTime last_modified;
        public string mc;
        public byte nl;
        public string nldw;
        public string sd;
        public string sdmc;
        public string sjb;
        public string sjbid;
        /// <summary>
        /// Byte: a column value above 255 fails conversion on read.
        /// </summary>
        public byte xh;
        public string xmid;
        public bool zfxm;
        public byte zt;
    }
}
