using System;
using System.Linq;
using JDBGeneral;
using JGeneral;
using DataModels;

namespace BusinessLogic
{
    /// <summary>
    /// 儿童基本信息
    /// </summary>
    public class ChildInfoBusiness : bTable<ChildInfoBusiness, ChildRecord>
    {
        public ChildInfoBusiness() : base(DbHelper._ET, "sj_et_xse", "etid") { }
    }

    /// <summary>
    /// 儿童保健基本资料；年龄计算
    /// </summary>
    public class ChildBasicBusiness : bTable<ChildBasicBusiness, ChildBasicInfo>
    {
        public ChildBasicBusiness() : base(DbHelper._ET, "sj_etbj_jbzl", "etid") { }

        /// <summary>
        /// 满周岁数
        /// </summary>
        public static int getTotalYears(DateTime csrq, DateTime rq)
        {
            return getTotalMonths(csrq, rq) / 12;
        }

        /// <summary>
        /// 满月数
        /// </summary>
        public static int getTotalMonths(DateTime csrq, DateTime rq)
        {
            int months = (rq.Year - csrq.Year) * 12 + rq.Month - csrq.Month - (rq.Day < csrq.Day ? 1 : 0);
            return months < 0 ? 0 : months;
        }

        /// <summary>
        /// 天数
        /// </summary>
        public static int getTotalDays(DateTime csrq, DateTime rq)
        {
            return (rq.Date - csrq.Date).Days;
        }

        /// <summary>
        /// 年龄（岁）
        /// </summary>
        public static int getYears(DateTime csrq, DateTime rq)
        {
            return getTotalYears(csrq, rq);
        }

        /// <summary>
        /// 月龄
        /// </summary>
        public static int getMonths(DateTime csrq, DateTime rq)
        {
            return getTotalMonths(csrq, rq);
        }

        /// <summary>
        /// 实足年龄：X岁Y个月Z天
        /// </summary>
        public static string SZNL(DateTime csrq, DateTime rq)
        {
            int months = getTotalMonths(csrq, rq);
            int days = (rq.Date - csrq.Date.AddMonths(months)).Days;
            return (months / 12 > 0 ? months / 12 + "岁" : "") + (months % 12 > 0 ? months % 12 + "个月" : "") + (days > 0 || months == 0 ? days + "天" : "");
        }
    }

    /// <summary>
    /// 儿童基本情况
    /// </summary>
    public class bSjetxsejbqk : bTable<bSjetxsejbqk, ChildBasicCondition>
    {
        public bSjetxsejbqk() : base(DbHelper._ET, "sj_et_xse_jbqk", "etid") { }

        /// <summary>
        /// 按儿童id取基本情况（儿童id在前）
        /// </summary>
        public new static ChildBasicCondition GetModel(string etid, string yhid)
        {
            return bTable<bSjetxsejbqk, ChildBasicCondition>.GetModel(yhid, etid);
        }
    }

    /// <summary>
    /// 儿童健康检查
    /// </summary>
    public class ChildCheckBusiness : bTable<ChildCheckBusiness, HealthCheckup>
    {
        public ChildCheckBusiness() : base(DbHelper._ET, "sj_etbj_jkjc", "tjid") { }
    }

    /// <summary>
    /// 家庭访视
    /// </summary>
    public class FamilyFeedingService : bTable<FamilyFeedingService, HomeVisitRecord>
    {
        public FamilyFeedingService() : base(DbHelper._ET, "sj_et_jtfs", "sjid") { }
    }

    /// <summary>
    /// 视力筛查
    /// </summary>
    public class HearingScreeningService : bTable<HearingScreeningService, ScreeningRecord>
    {
        public HearingScreeningService() : base(DbHelper._ET, "sj_et_slsc", "scid") { }
    }

    /// <summary>
    /// 托幼机构儿童体检
    /// </summary>
    public class ChildExamService : bTable<ChildExamService, sj_jtet_kb_ettj>
    {
        public ChildExamService() : base(DbHelper._ET, "sj_jtet_kb_ettj", "sjid") { }
    }

    /// <summary>
    /// 行政地区
    /// </summary>
    public class RegionBusiness : bTable<RegionBusiness, AdminRegion>
    {
        public RegionBusiness() : base(DbHelper._DM, "dm_xtgl_xzdq", "dqid") { }

        /// <summary>
        /// 多级地区取最后一级的地区编码
        /// </summary>
        public static string GetDqid(string arrdqid)
        {
            return JString.GetDqid(arrdqid);
        }
    }

    /// <summary>
    /// 单位代码
    /// </summary>
    public class bDmxtgldwdm : bTable<bDmxtgldwdm, OrgUnit>
    {
        public bDmxtgldwdm() : base(DbHelper._DM, "dm_xtgl_dwdm", "dwid") { }
    }

    /// <summary>
    /// 单位人员
    /// </summary>
    public class UnitPersonnelBll : bTable<UnitPersonnelBll, StaffDictionary>
    {
        public UnitPersonnelBll() : base(DbHelper._DM, "dm_xtgl_dwdm_ry", "ryid") { }
    }

    /// <summary>
    /// 妇幼保健个人信息
    /// </summary>
    public class bSjfybjgrxx : bTable<bSjfybjgrxx, MaternalPersonInfo>
    {
        public bSjfybjgrxx() : base(DbHelper._FN, "sj_fybj_grxx", "grid") { }
    }

    /// <summary>
    /// 儿童异常筛查案例
    /// </summary>
    public class bSjfnbjycsal : bTable<bSjfnbjycsal, InfantScreeningCase>
    {
        public bSjfnbjycsal() : base(DbHelper._ET, "sj_fnbj_ycs_al", "sjid") { }
    }

    /// <summary>
    /// 照片
    /// </summary>
    public class bSjphotoimg : bTable<bSjphotoimg, sj_photo_img>
    {
        public bSjphotoimg() : base(DbHelper._PH, "sj_photo_img", "dybid") { }

        /// <summary>
        /// 按来源表与来源id取照片
        /// </summary>
        public static sj_photo_img GetModel(string yhid, string dyb, string dybid)
        {
            return Select(yhid, " and dyb=@dyb and dybid=@dybid", DbHelper.Parameter("@dyb", dyb), DbHelper.Parameter("@dybid", dybid)).FirstOrDefault();
        }
    }

    /// <summary>
    /// 档案管理记录（转入转出）
    /// </summary>
    public class bSjetbjdagljl : bTable<bSjetbjdagljl, TransferRecord>
    {
        public bSjetbjdagljl() : base(DbHelper._ET, "sj_etbj_dagljl", "sjid") { }
    }

    /// <summary>
    /// 转出记录
    /// </summary>
    public class bSjetbjzcjl : bTable<bSjetbjzcjl, ChildTransferOutRecord>
    {
        public bSjetbjzcjl() : base(DbHelper._ET, "sj_etbj_zcjl", "zcjlid") { }
    }

    /// <summary>
    /// 高危儿台账
    /// </summary>
    public class bSjetbjgwetz : bTable<bSjetbjgwetz, ChildHighRiskRegistration>
    {
        public bSjetbjgwetz() : base(DbHelper._ET, "sj_etbj_gwetz", "sjid") { }
    }

    /// <summary>
    /// 视力筛查日志
    /// </summary>
    public class bRzsj_et_slsc : bRzTable<bRzsj_et_slsc, ScreeningRecord>
    {
        public bRzsj_et_slsc() : base("sj_et_slsc", "scid") { }

        /// <summary>
        /// 日志插入语句，操作人为人员id
        /// </summary>
        public static string GetSql(string dwid, string ryid, string czfs, string czsm, string czyxm, ScreeningRecord model)
        {
            return RzSql(model, model.yhid, dwid, ryid, czyxm, czfs, czsm);
        }
    }
}
