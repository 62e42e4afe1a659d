/*
 * Binds card information and maternal base data in the _FN database, and growth standards in the
 * _DM database, to their models. It also adds change-log bindings for the first two, using the
 * same key columns.
 */
using System.Linq;
using JDBGeneral;

namespace BusinessLogic
{
    /// <summary>
    /// 电子健康卡信息
    /// </summary>
    public class bSjfybjkxx : bTable<bSjfybjkxx, DataModels.MaternalCardInfo>
    {
        public bSjfybjkxx() : base(DbHelper._FN, "sj_fybj_kxx", "kxxid") { }

        /// <summary>
        /// 按卡id取本单位的卡
        /// </summary>
        public static DataModels.MaternalCardInfo GetModel(string yhid, string kxxid, string dwid)
        {
            // Adds a dwid match, so a kxxid registered under another unit yields null.
            return Select(yhid, " and kxxid=@kxxid and dwid=@dwid", DbHelper.Parameter("@kxxid", kxxid), DbHelper.Parameter("@dwid", dwid)).FirstOrDefault();
        }
    }

    /// <summary>
    /// 孕产妇基本资料
    /// </summary>
    public class bSjycfjbzl : bTable<bSjycfjbzl, DataModels.sj_ycf_jbzl>
    {
        public bSjycfjbzl() : base(DbHelper._FN, "sj_ycf_jbzl", "ycfid") { }
    }

    /// <summary>
    /// 儿童保健生长标准评价
    /// </summary>
    public class bDmxtgletbjbzpj : bTable<bDmxtgletbjbzpj, DataModels.GrowthStandard>
    {
        public bDmxtgletbjbzpj() : base(DbHelper._DM, "dm_xtgl_etbj_bzpj", "bzid") { }
    }

    /// <summary>
    /// The key given here must be a public field of MaternalCardInfo, because RzSql reads it by
    /// reflection. The same rule holds for ycfid below.
    /// </summary>
    public class bRzsjfybjkxx : bRzTable<bRzsjfybjkxx, DataModels.MaternalCardInfo>
    {
        public bRzsjfybjkxx() : base("sj_fybj_kxx", "kxxid") { }
    }

    public class bRzsjycfjbzl : bRzTable<bRzsjycfjbzl, DataModels.sj_ycf_jbzl>
    {
        public bRzsjycfjbzl() : base("sj_ycf_jbzl", "ycfid") { }
    }
}
