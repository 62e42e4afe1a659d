/*
 * Holds the FoodCode record, a flat set of public fields for one row of food composition data.
 * bDmyyfxswbm binds that record to dm_yyfx_swbm on the DbHelper._ET connection, with swid as key
 * column.
 */
using System;
using JDBGeneral;
using DataModels;

namespace DataModels
{
    /// <summary>
    /// 营养分析食物编码（食物成分表：编号、名称、拼音缩写、大类小类及每百克可食部的能量与各营养素含量） dm_yyfx_swbm
    /// </summary>
    public class FoodCode : ModelBase
    {
        /// <summary>
        /// swid matches the key column that bDmyyfxswbm passes to its base, and yhid follows it as
        /// in the other record classes.
        /// </summary>
        public string swid;
        public string yhid;
        /// <summary>
        /// The ajs_ fields and the other content fields are non-nullable decimals. A value such as
        /// 0.123 is kept exactly, but the type cannot tell an unknown value from zero.
        /// </summary>
        public decimal ajs_bb;
        public decimal ajs_bin;
        public decimal ajs_gan;
        public decimal ajs_gu;
        public decimal ajs_guang;
        public decimal ajs_jie;
        public decimal ajs_jing;
        public decimal ajs_lai;
        public decimal ajs_liang;
        public decimal ajs_luo;
        public decimal ajs_pu;
        public decimal ajs_se;
        public decimal ajs_si;
        public decimal ajs_su;
        public decimal ajs_td;
        public decimal ajs_yl;
        public decimal ajs_zl;
        public decimal ajs_zu;
        /// <summary>
        /// bh, dl, mc, pysx and xl are the only strings besides the two ids, and zt is the only
        /// byte. Every other field is a decimal.
        /// </summary>
        public string bh;
        public decimal dbz;
        public decimal dgc;
        public string dl;
        public decimal gai;
        public decimal hf;
        public decimal hlbs;
        public decimal jia;
        public decimal lin;
        public string mc;
        public decimal mei;
        public decimal meng;
        public decimal na;
        public decimal nks;
        public decimal nl;
        public string pysx;
        public decimal sf;
        public decimal ssxw;
        public decimal tie;
        public decimal tong;
        public decimal tshhw;
        public decimal va;
        public decimal vb1;
        public decimal vb12;
        public decimal vb2;
        public decimal vb6;
        public decimal vc;
        public decimal vd;
        public decimal ve;
        public decimal xi;
        public decimal xin;
        public string xl;
        public decimal ys;
        public decimal zf;
        public decimal zfs;
        public byte zt;
    }
}

namespace BusinessLogic
{
    /// <summary>
    /// 营养分析食物编码
    /// </summary>
    public class bDmyyfxswbm : bTable<bDmyyfxswbm, FoodCode>
    {
        /// <summary>
        /// Adds no members, so lookups, inserts and updates for food codes all come from bTable.
        /// </summary>
        public bDmyyfxswbm() : base(DbHelper._ET, "dm_yyfx_swbm", "swid") { }
    }
}
