/*
 * Declares bTable bindings for appointment data, each tying a model type to a table and its key
 * column: in _ET for the child and maternal appointment notices and child cases, and in _WX for
 * centre appointments and their group, item and per-relative item details.
 */
using JDBGeneral;
using DataModels;

namespace BusinessLogic
{
    /// <summary>
    /// 儿童保健预约通知
    /// </summary>
    public class bSjetbjyytz : bTable<bSjetbjyytz, AppointmentNotice>
    {
        public bSjetbjyytz() : base(DbHelper._ET, "sj_etbj_yytz", "sjid") { }
    }

    /// <summary>
    /// 妇幼保健预约通知（移动端预约）
    /// </summary>
    public class bSjfybjyytz : bTable<bSjfybjyytz, VaccineAppointmentNotice>
    {
        public bSjfybjyytz() : base(DbHelper._ET, "sj_fybj_yytz", "yyid") { }
    }

    /// <summary>
    /// 儿童专案（重点人群）
    /// </summary>
    public class bSjetbjzae : bTable<bSjetbjzae, CaseRecord>
    {
        public bSjetbjzae() : base(DbHelper._ET, "sj_etbj_zae", "zaid") { }
    }

    /// <summary>
    /// 中心预约
    /// </summary>
    public class bSjuserzxyy : bTable<bSjuserzxyy, sj_user_zxyy>
    {
        /// <summary>
        /// The centre appointment and its group information share the key column yyid, so they pair
        /// by appointment id, while the two item-detail tables are keyed by sjid instead.
        /// </summary>
        public bSjuserzxyy() : base(DbHelper._WX, "sj_user_zxyy", "yyid") { }
    }

    /// <summary>
    /// 中心预约团体信息
    /// </summary>
    public class bSjuserzxyyttxx : bTable<bSjuserzxyyttxx, sj_user_zxyy_ttxx>
    {
        public bSjuserzxyyttxx() : base(DbHelper._WX, "sj_user_zxyy_ttxx", "yyid") { }
    }

    /// <summary>
    /// 中心预约项目明细
    /// </summary>
    public class bSjuserzxyyxmmx : bTable<bSjuserzxyyxmmx, sj_user_zxyy_xmmx>
    {
        public bSjuserzxyyxmmx() : base(DbHelper._WX, "sj_user_zxyy_xmmx", "sjid") { }
    }

    /// <summary>
    /// 中心预约项目明细（亲属个人收费项目）
    /// </summary>
    public class bSjuserzxyyxmmxperson : bTable<bSjuserzxyyxmmxperson, sj_user_zxyy_xmmx_person>
    {
        public bSjuserzxyyxmmxperson() : base(DbHelper._WX, "sj_user_zxyy_xmmx_person", "sjid") { }
    }
}
