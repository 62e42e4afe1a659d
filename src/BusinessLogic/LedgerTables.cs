/*
 * Declares two child-ledger row models and the table classes that bind them to sj_et_tzsf and
 * sj_et_tzdt on DbHelper._ET. In each model the first field is the key column its table class
 * names (tjid, etid), and yhid comes second.
 */
using System;
using JDBGeneral;
using DataModels;

namespace DataModels
{
    /// <summary>
    /// 儿童台账体检随访记录 sj_et_tzsf
    /// </summary>
    public class ChildFollowUpRecord : ModelBase
    {
        /// <summary>
        /// tjid, not etid, identifies a row here; etid is an ordinary column, unlike in
        /// ChildTrackingDetail, where it is the key column bSjettzdt names.
        /// </summary>
        public string tjid;
        public string yhid;
        public string cjczyxm;
        public DateTime cjrq;
        public string dwid;
        public string etid;
        public string gwys;
        public string gxczyxm;
        public DateTime gxrq;
        public byte nl;
        /// <summary>
        /// The sgtz, sc and tz groups each carry the suffixes _lcpj1, _lcpj2 and _lcpj6, so a new
        /// suffix has to be added to all three groups.
        /// </summary>
        public string sgtz_lcpj1;
        public string sgtz_lcpj2;
        public string sgtz_lcpj6;
        public decimal sc;
        public string sc_lcpj1;
        public string sc_lcpj2;
        public string sc_lcpj6;
        public string sznl;
        public string tgfypj;
        public string tjdwid;
        public string tjdwmc;
        public DateTime tjrq;
        public string tjys;
        public decimal tz;
        public string tz_lcpj1;
        public string tz_lcpj2;
        public string tz_lcpj6;
        public short xss;
        public string xss_pj;
        public int yl;
        public byte zt;
    }

    /// <summary>
    /// 儿童台账动态（本县、外流、失访、幼儿园），每个儿童一行，记最近一次变更 sj_et_tzdt
    /// </summary>
    public class ChildTrackingDetail : ModelBase
    {
        public string etid;
        public string yhid;
        public string dtdm;
        public string dtmc;
        public string dwid;
        public string dz_mx;
        public string last_gxczyxm;
        public DateTime last_modified;
        public DateTime rq;
        public string tzdt;
        public byte zt;
    }
}

namespace BusinessLogic
{
    /// <summary>
    /// 儿童台账体检随访 sj_et_tzsf
    /// </summary>
    public class bSjettzsf : bTable<bSjettzsf, ChildFollowUpRecord>
    {
        public bSjettzsf() : base(DbHelper._ET, "sj_et_tzsf", "tjid") { }
    }

    /// <summary>
    /// 儿童台账动态 sj_et_tzdt（按儿童id有则更新，无则新增）
    /// </summary>
    public class bSjettzdt : bTable<bSjettzdt, ChildTrackingDetail>
    {
        public bSjettzdt() : base(DbHelper._ET, "sj_et_tzdt", "etid") { }
    }
}
