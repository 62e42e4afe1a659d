/*
 * Binds order-related tables and views in the _ET database, and two dictionary tables in the _DM
 * database, to their models through bTable. Two classes add a GetModel that narrows the lookup
 * with a second column and returns the first match or null.
 */
using System.Linq;
using JDBGeneral;
using DataModels;

namespace BusinessLogic
{
    /// <summary>
    /// 医嘱记录
    /// </summary>
    public class bSjfybjyzjl : bTable<bSjfybjyzjl, OrderRecord>
    {
        public bSjfybjyzjl() : base(DbHelper._ET, "sj_fybj_yzjl", "yzjlid") { }

        /// <summary>
        /// 就诊中某医嘱代码的医嘱
        /// </summary>
        public static OrderRecord GetModel(string yhid, string jzid, string yzid)
        {
            // The fragment starts with " and", so it is joined onto the yhid filter that Select
            // builds. FirstOrDefault yields null when this visit has no order with that yzid, and
            // only the first row when several match.
            return Select(yhid, " and jzid=@jzid and yzid=@yzid", DbHelper.Parameter("@jzid", jzid), DbHelper.Parameter("@yzid", yzid)).FirstOrDefault();
        }
    }

    /// <summary>
    /// 医嘱影像检查结果
    /// </summary>
    public class bSjfybjyzjlyxjc : bTable<bSjfybjyzjlyxjc, ImagingExamRecord>
    {
        public bSjfybjyzjlyxjc() : base(DbHelper._ET, "sj_fybj_yzjl_yxjc", "yxid") { }
    }

    /// <summary>
    /// 医嘱影像检查图像
    /// </summary>
    public class bSjfybjyzjlyxjcyx : bTable<bSjfybjyzjlyxjcyx, ImagingImageRecord>
    {
        public bSjfybjyzjlyxjcyx() : base(DbHelper._ET, "sj_fybj_yzjl_yxjc_yx", "sjid") { }
    }

    /// <summary>
    /// 医嘱报告单（视图）
    /// </summary>
    public class bVwfybjyzjlbgd : bTable<bVwfybjyzjlbgd, OrderReportView>
    {
        /// <summary>
        /// Keyed by yzid, the same column that bSjfybjyzjl.GetModel filters on together with jzid.
        /// </summary>
        public bVwfybjyzjlbgd() : base(DbHelper._ET, "vw_fybj_yzjl_bgd", "yzid") { }
    }

    /// <summary>
    /// 医嘱化验结果（视图）
    /// </summary>
    public class bVwfybjyzjlhyjg : bTable<bVwfybjyzjlhyjg, LabResultView>
    {
        public bVwfybjyzjlhyjg() : base(DbHelper._ET, "vw_fybj_yzjl_hyjg", "jgid") { }
    }

    /// <summary>
    /// 医嘱代码明细（化验项目）
    /// </summary>
    public class bDmxtglyzdmmx : bTable<bDmxtglyzdmmx, OrderItemDictionary>
    {
        public bDmxtglyzdmmx() : base(DbHelper._DM, "dm_xtgl_yzdm_mx", "mxid") { }
    }

    /// <summary>
    /// 单位部门科室
    /// </summary>
    public class bDmxtgldwdmbmks : bTable<bDmxtgldwdmbmks, DepartmentDictionary>
    {
        public bDmxtgldwdmbmks() : base(DbHelper._DM, "dm_xtgl_dwdm_bmks", "ksid") { }

        /// <summary>
        /// 按科室id取本单位的科室
        /// </summary>
        public static DepartmentDictionary GetModel(string yhid, string ksid, string dwid)
        {
            // Because dwid is required as well, a ksid that exists only under another unit returns
            // null rather than that unit's department.
            return Select(yhid, " and ksid=@ksid and dwid=@dwid", DbHelper.Parameter("@ksid", ksid), DbHelper.Parameter("@dwid", dwid)).FirstOrDefault();
        }
    }
}
