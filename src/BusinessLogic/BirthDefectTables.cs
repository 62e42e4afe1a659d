/*
 * Binds the four congenital heart disease registration tables in the _ET database to model types
 * through bTable: infant information keyed by yeid, and the diagnosis, screening and follow-up
 * tables keyed by sjid, with ScreeningRecord2 and ScreeningRecord3 serving the last two.
 */
using JDBGeneral;
using DataModels;

namespace BusinessLogic
{
    /// <summary>
    /// 先心病登记婴儿信息 sj_et_xxb_yexx
    /// </summary>
    public class bSjetxxbyexx : bTable<bSjetxxbyexx, InfantRecord>
    {
        public bSjetxxbyexx() : base(DbHelper._ET, "sj_et_xxb_yexx", "yeid") { }
    }

    /// <summary>
    /// 先心病诊断记录 sj_et_xxb_zdjl
    /// </summary>
    public class bSjetxxbzdjl : bTable<bSjetxxbzdjl, DiagnosisRecord>
    {
        public bSjetxxbzdjl() : base(DbHelper._ET, "sj_et_xxb_zdjl", "sjid") { }
    }

    /// <summary>
    /// 先心病筛查记录 sj_et_xxb_scjl
    /// </summary>
    public class bSjetxxbscjl : bTable<bSjetxxbscjl, ScreeningRecord2>
    {
        public bSjetxxbscjl() : base(DbHelper._ET, "sj_et_xxb_scjl", "sjid") { }
    }

    /// <summary>
    /// 先心病随访记录 sj_et_xxb_sfb
    /// </summary>
    public class bSjetxxbsfb : bTable<bSjetxxbsfb, ScreeningRecord3>
    {
        public bSjetxxbsfb() : base(DbHelper._ET, "sj_et_xxb_sfb", "sjid") { }
    }
}
