/*
 * Binds three record types to tables on DbHelper._ET: the case table keyed by zaid, its follow-up
 * table keyed by fzid, and a report table keyed by sjid. Each class adds only a constructor.
 */
using JDBGeneral;
using DataModels;

namespace BusinessLogic
{
    /// <summary>
    /// 高危儿专案（早产/高危儿筛查专案）
    /// </summary>
    public class bSjetbjzagwe : bTable<bSjetbjzagwe, HighRiskCase2>
    {
        public bSjetbjzagwe() : base(DbHelper._ET, "sj_etbj_za_gwe", "zaid") { }
    }

    /// <summary>
    /// 高危儿专案复诊
    /// </summary>
    public class bSjetbjzagwefz : bTable<bSjetbjzagwefz, FollowUpRecord2>
    {
        public bSjetbjzagwefz() : base(DbHelper._ET, "sj_etbj_za_gwefz", "fzid") { }
    }

    /// <summary>
    /// 高危儿管理统计报表
    /// </summary>
    public class bSjetbjbbgweza : bTable<bSjetbjbbgweza, HealthReportRecord>
    {
        public bSjetbjbbgweza() : base(DbHelper._ET, "sj_etbj_bb_gweza", "sjid") { }
    }
}
