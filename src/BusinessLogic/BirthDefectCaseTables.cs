/*
 * Binds three congenital heart disease tables in the _ET database, each keyed by sjid, to their
 * models: the basic data, the consent form and the related-factor survey.
 */
using JDBGeneral;
using DataModels;

namespace BusinessLogic
{
    /// <summary>
    /// 先天性心脏病基本资料
    /// </summary>
    public class bSjetxxbjbzl : bTable<bSjetxxbjbzl, sj_et_xxb_jbzl>
    {
        public bSjetxxbjbzl() : base(DbHelper._ET, "sj_et_xxb_jbzl", "sjid") { }
    }

    /// <summary>
    /// 先天性心脏病知情书（停药随访）
    /// </summary>
    public class bSjetxxbzqs : bTable<bSjetxxbzqs, sj_et_xxb_zqs>
    {
        public bSjetxxbzqs() : base(DbHelper._ET, "sj_et_xxb_zqs", "sjid") { }
    }

    /// <summary>
    /// 先天性心脏病患病相关因素调查
    /// </summary>
    public class bSjetxxbhgxdc : bTable<bSjetxxbhgxdc, HgxSurvey>
    {
        public bSjetxxbhgxdc() : base(DbHelper._ET, "sj_et_xxb_hgxdc", "sjid") { }
    }
}
