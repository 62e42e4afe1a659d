/*
 * Holds the newborn-screening models (blood cards, lab cards, follow-ups, delivery notes and their
 * lines, unqualified cards, newborn registration, father's details) and binds each to its table on
 * DbHelper._FN. Every model starts with the key column its table class names, followed by yhid.
 * Each table class except the newborn registration has a log class below, built on bRzTable with
 * the same table name and key column, so both strings change together if a table or key is
 * renamed.
 */
using System;
using JDBGeneral;
using DataModels;

namespace DataModels
{
    /// <summary>
    /// 丈夫（父亲）个人信息，以 fn_grid 关联妇女（母亲）个人信息 sj_fybj_grxx_ar
    /// </summary>
    public class FatherInfo : ModelBase
    {
        public string grid;
        public string yhid;
        public string bz;
        /// <summary>
        /// csrq and last_modified are non-nullable DateTime fields, so a record built in code
        /// without them holds DateTime.MinValue rather than null.
        /// </summary>
        public DateTime csrq;
        public string fn_grid;
        public string fn_gx;
        public string gj;
        /// <summary>
        /// The hkdz_ and jtzz_ groups share one four-part layout (arrdqid, dqfhmc, dqid, mx), and
        /// sj_xsesc_cxk repeats the jtzz_ set with the same names and types.
        /// </summary>
        public string hkdz_arrdqid;
        public string hkdz_dqfhmc;
        public string hkdz_dqid;
        public string hkdz_mx;
        public string jtzz_arrdqid;
        public string jtzz_dqfhmc;
        public string jtzz_dqid;
        public string jtzz_mx;
        public DateTime last_modified;
        public string mz;
        public string sfz_hm;
        public string sfz_lx;
        public string whcd;
        public string xb;
        public string xm;
        public byte zt;
    }

    /// <summary>
    /// 新生儿疾病筛查采血卡（采血、拒绝采血、延期采血、检测结果、可疑/确诊阳性、召回） sj_xsesc_cxk
    /// </summary>
    public class sj_xsesc_cxk : ModelBase
    {
        /// <summary>
        /// xkid is the key column for bSjxsesccxk and bRzsjxsesccxk; sj_xsesc_syxk, sj_xsesc_sfdj,
        /// sj_xsesc_xkds_mx and UnqualifiedRecord each also carry a string xkid field.
        /// </summary>
        public string xkid;
        public string yhid;
        /// <summary>
        /// cah, ch, g6pd and pku are decimals, each paired with a string *_jg field; sj_xsesc_syxk
        /// declares the same four pairs with the same types, so values can be copied between them
        /// field by field.
        /// </summary>
        public decimal cah;
        public string cah_jg;
        public decimal ch;
        public string ch_jg;
        public DateTime csrq;
        public decimal cstz;
        public string csyz;
        public int csyz2;
        public string cxdwid;
        public string cxdwmc;
        public DateTime cxsj;
        public string cxys;
        public string cxysid;
        /// <summary>
        /// The bool flags czn, jjcx, kyyx, mqjk, qzyx, yqcx and zh_suc default to false, and the
        /// DateTime fields next to them default to DateTime.MinValue. Nothing in the model ties a
        /// flag to its date, so read the flag, not the date.
        /// </summary>
        public bool czn;
        public string dwid;
        public string etid;
        public string fmfs;
        /// <summary>
        /// fq_grid and mq_grid end in grid, the key column that the table classes below pass for
        /// sj_fybj_grxx_ar and sj_fybj_grxx.
        /// </summary>
        public string fq_grid;
        public string fq_lxdh;
        public decimal fyje;
        public string fylx;
        public decimal g6pd;
        public string g6pd_jg;
        public string jcjl;
        public DateTime jcjl_sj;
        /// <summary>
        /// The jjcx_ and yqcx_ groups share djr, djrid, djrq and sm; yqcx_ adds yydwid, yydwmc and
        /// yyrq, so code written for both groups has to allow for those three.
        /// </summary>
        public bool jjcx;
        public string jjcx_djr;
        public string jjcx_djrid;
        public DateTime jjcx_djrq;
        public string jjcx_sm;
        public string jtzz_arrdqid;
        public string jtzz_dqfhmc;
        public string jtzz_dqid;
        public string jtzz_mx;
        public bool kyyx;
        public DateTime kyyx_qzsj;
        public DateTime last_modified;
        public DateTime lrrq;
        public string lrys;
        public string lrysid;
        public string mq_grid;
        public string mq_lxdh;
        public bool mqjk;
        public decimal pku;
        public string pku_jg;
        public bool qzyx;
        public DateTime qzyx_qzsj;
        public string scbh;
        public string sybh;
        public string xb;
        public string xbdx;
        public int xbgs;
        public string xkbh;
        public string xklx;
        public string xm;
        public bool yqcx;
        public string yqcx_djr;
        public string yqcx_djrid;
        public DateTime yqcx_djrq;
        public string yqcx_sm;
        public string yqcx_yydwid;
        public string yqcx_yydwmc;
        public DateTime yqcx_yyrq;
        public bool zh;
        public DateTime zh_djsj;
        public string zh_dyb;
        public string zh_dybid;
        public bool zh_suc;
        public byte zt;
    }

    /// <summary>
    /// 新生儿疾病筛查随访登记（血卡召回随访；阳性儿随访时 xkid 为专案 zaid） sj_xsesc_sfdj
    /// </summary>
    public class sj_xsesc_sfdj : ModelBase
    {
        public string sfid;
        public string yhid;
        public string bzsm;
        public string dwid;
        public DateTime last_modified;
        public string sffs;
        public string sflx;
        public string sfqk;
        /// <summary>
        /// sfrq and yyrq are both non-nullable DateTime fields, so an unset yyrq reads as
        /// DateTime.MinValue.
        /// </summary>
        public DateTime sfrq;
        public string sfsm;
        public string sfys;
        public string sfysid;
        public string sfyy;
        public string sfyyid;
        public string xkid;
        public DateTime yyrq;
        public byte zt;
    }

    /// <summary>
    /// 新生儿疾病筛查实验血卡（批次、检测值与判定、审核） sj_xsesc_syxk
    /// </summary>
    public class sj_xsesc_syxk : ModelBase
    {
        /// <summary>
        /// syid keys this table; its xkid field has the same name and type as the key of
        /// sj_xsesc_cxk, and syyx is a bool that defaults to false.
        /// </summary>
        public string syid;
        public string yhid;
        public string bh;
        public decimal cah;
        public string cah_jg;
        public decimal ch;
        public string ch_jg;
        public string dwid;
        public decimal g6pd;
        public string g6pd_jg;
        public string jcjl;
        public DateTime last_modified;
        /// <summary>
        /// pch is a string, so sorting by it is textual: "10" comes before "9".
        /// </summary>
        public string pch;
        public string ph;
        public decimal pku;
        public string pku_jg;
        public DateTime shsj;
        public string shys;
        public string shysid;
        public bool syyx;
        public string xkid;
        public byte zt;
    }

    /// <summary>
    /// 新生儿疾病筛查血卡递送单（递送、接收、驳回、撤销） sj_xsesc_xkds
    /// </summary>
    public class sj_xsesc_xkds : ModelBase
    {
        public string dsid;
        public string yhid;
        public string bzsm;
        public string ds_dsdh;
        public string ds_dwid;
        public string ds_dwmc;
        public int ds_xkzs;
        public string ds_ys;
        public string ds_ys_lxdh;
        public string ds_ysid;
        public string dslx;
        public DateTime dsrq;
        public string dwid;
        /// <summary>
        /// js is a bool and js_status a separate string. Nothing in the model keeps the two
        /// consistent, so code that changes one has to set the other as well.
        /// </summary>
        public bool js;
        public string js_bzsm;
        public string js_dwid;
        public string js_dwmc;
        public DateTime js_sj;
        public string js_status;
        public string js_ys;
        public string js_ysid;
        public DateTime last_modified;
        public byte zt;
    }

    /// <summary>
    /// 新生儿疾病筛查血卡递送明细（递送单所含血卡，无自身主键，按递送单 dsid 记） sj_xsesc_xkds_mx
    /// </summary>
    public class sj_xsesc_xkds_mx : ModelBase
    {
        /// <summary>
        /// dsid is the key column that both bSjxsescxkdsmx and bRzsjxsescxkdsmx pass, even though
        /// each row also holds an xkid; dsid is also the key of the delivery note table.
        /// </summary>
        public string dsid;
        public string yhid;
        public string dwid;
        public DateTime last_modified;
        public string xkid;
        public byte zt;
    }

    /// <summary>
    /// 产科新生儿登记 sj_ycf_ck_xsedj
    /// </summary>
    public class sj_ycf_ck_xsedj : ModelBase
    {
        /// <summary>
        /// Unlike the other models in this file, this one has no zt and no last_modified field, so
        /// code that sets those on every record has to skip it.
        /// </summary>
        public string etid;
        public string yhid;
        public DateTime cssj;
        public string csyz;
        public int csyz2;
        public decimal tz;
        public string xb;
        public string xm;
    }

    /// <summary>
    /// 不合格血卡登记 sj_xsesc_bhgxk
    /// </summary>
    public class UnqualifiedRecord : ModelBase
    {
        /// <summary>
        /// csrq, cstz, csyz, csyz2, cxdwid, cxdwmc, cxsj, cxys, cxysid, etid, xb, xkid, xklx and xm
        /// have the same names and types as in sj_xsesc_cxk, so a blood card's values line up with
        /// an unqualified record field by field.
        /// </summary>
        public string djid;
        public string yhid;
        public string bhgyy;
        public string clfs;
        public DateTime csrq;
        public decimal cstz;
        public string csyz;
        public int csyz2;
        public string cxdwid;
        public string cxdwmc;
        public DateTime cxsj;
        public string cxys;
        public string cxysid;
        public string djdwid;
        public string djdwmc;
        public DateTime djrq;
        public string djys;
        public string djysid;
        public string etid;
        public DateTime last_modified;
        public string xb;
        public string xkid;
        public string xklx;
        public string xm;
        public byte zt;
    }
}

namespace BusinessLogic
{
    /// <summary>
    /// 丈夫（父亲）个人信息
    /// </summary>
    public class bSjfybjgrxxar : bTable<bSjfybjgrxxar, FatherInfo>
    {
        public bSjfybjgrxxar() : base(DbHelper._FN, "sj_fybj_grxx_ar", "grid") { }
    }

    /// <summary>
    /// 不合格血卡登记
    /// </summary>
    public class bSjxsescbhgxk : bTable<bSjxsescbhgxk, UnqualifiedRecord>
    {
        public bSjxsescbhgxk() : base(DbHelper._FN, "sj_xsesc_bhgxk", "djid") { }
    }

    /// <summary>
    /// 新生儿疾病筛查采血卡
    /// </summary>
    public class bSjxsesccxk : bTable<bSjxsesccxk, sj_xsesc_cxk>
    {
        public bSjxsesccxk() : base(DbHelper._FN, "sj_xsesc_cxk", "xkid") { }
    }

    /// <summary>
    /// 新生儿疾病筛查随访登记
    /// </summary>
    public class bSjxsescsfdj : bTable<bSjxsescsfdj, sj_xsesc_sfdj>
    {
        public bSjxsescsfdj() : base(DbHelper._FN, "sj_xsesc_sfdj", "sfid") { }
    }

    /// <summary>
    /// 新生儿疾病筛查实验血卡
    /// </summary>
    public class bSjxsescsyxk : bTable<bSjxsescsyxk, sj_xsesc_syxk>
    {
        public bSjxsescsyxk() : base(DbHelper._FN, "sj_xsesc_syxk", "syid") { }
    }

    /// <summary>
    /// 血卡递送单
    /// </summary>
    public class bSjxsescxkds : bTable<bSjxsescxkds, sj_xsesc_xkds>
    {
        public bSjxsescxkds() : base(DbHelper._FN, "sj_xsesc_xkds", "dsid") { }
    }

    /// <summary>
    /// 血卡递送明细（只新增；主键列为递送单 dsid）
    /// </summary>
    public class bSjxsescxkdsmx : bTable<bSjxsescxkdsmx, sj_xsesc_xkds_mx>
    {
        public bSjxsescxkdsmx() : base(DbHelper._FN, "sj_xsesc_xkds_mx", "dsid") { }
    }

    /// <summary>
    /// 产科新生儿登记（按儿童id取）
    /// </summary>
    public class bSjycfckxsedj : bTable<bSjycfckxsedj, sj_ycf_ck_xsedj>
    {
        /// <summary>
        /// Keyed on etid, which sj_xsesc_cxk and UnqualifiedRecord hold as an ordinary field.
        /// </summary>
        public bSjycfckxsedj() : base(DbHelper._FN, "sj_ycf_ck_xsedj", "etid") { }
    }

    /// <summary>
    /// 妇女（母亲）个人信息日志
    /// </summary>
    public class bRzsjfybjgrxx : bRzTable<bRzsjfybjgrxx, MaternalPersonInfo>
    {
        /// <summary>
        /// bRzTable constructors take only a table name and a key column, with no DbHelper
        /// connection, so any data source they use is chosen in the base.
        /// </summary>
        public bRzsjfybjgrxx() : base("sj_fybj_grxx", "grid") { }
    }

    /// <summary>
    /// 丈夫（父亲）个人信息日志
    /// </summary>
    public class bRzsjfybjgrxxar : bRzTable<bRzsjfybjgrxxar, FatherInfo>
    {
        public bRzsjfybjgrxxar() : base("sj_fybj_grxx_ar", "grid") { }
    }

    /// <summary>
    /// 不合格血卡登记日志
    /// </summary>
    public class bRzsjxsescbhgxk : bRzTable<bRzsjxsescbhgxk, UnqualifiedRecord>
    {
        public bRzsjxsescbhgxk() : base("sj_xsesc_bhgxk", "djid") { }
    }

    /// <summary>
    /// 采血卡日志
    /// </summary>
    public class bRzsjxsesccxk : bRzTable<bRzsjxsesccxk, sj_xsesc_cxk>
    {
        public bRzsjxsesccxk() : base("sj_xsesc_cxk", "xkid") { }
    }

    /// <summary>
    /// 随访登记日志
    /// </summary>
    public class bRzsjxsescsfdj : bRzTable<bRzsjxsescsfdj, sj_xsesc_sfdj>
    {
        public bRzsjxsescsfdj() : base("sj_xsesc_sfdj", "sfid") { }
    }

    /// <summary>
    /// 实验血卡日志
    /// </summary>
    public class bRzsjxsescsyxk : bRzTable<bRzsjxsescsyxk, sj_xsesc_syxk>
    {
        public bRzsjxsescsyxk() : base("sj_xsesc_syxk", "syid") { }
    }

    /// <summary>
    /// 血卡递送单日志
    /// </summary>
    public class bRzsjxsescxkds : bRzTable<bRzsjxsescxkds, sj_xsesc_xkds>
    {
        public bRzsjxsescxkds() : base("sj_xsesc_xkds", "dsid") { }
    }

    /// <summary>
    /// 血卡递送明细日志（记在递送单 dsid 下）
    /// </summary>
    public class bRzsjxsescxkdsmx : bRzTable<bRzsjxsescxkdsmx, sj_xsesc_xkds_mx>
    {
        /// <summary>
        /// Logged under dsid, the same key string bSjxsescxkdsmx passes, so a rename has to change
        /// both.
        /// </summary>
        public bRzsjxsescxkdsmx() : base("sj_xsesc_xkds_mx", "dsid") { }
    }
}
