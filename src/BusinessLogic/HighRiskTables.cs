/*
 * Binds three record types to tables on DbHelper._ET, keyed by sjid, etid and yeyid. Each class
 * adds only a constructor, so all reads and writes go through bTable.
 */
using JDBGeneral;
using DataModels;

namespace BusinessLogic
{
    /// <summary>
    /// 高危儿专案随访记录 sj_etbj_gweza_sfjl
    /// </summary>
    public class bSjetbjgwezasfjl : bTable<bSjetbjgwezasfjl, FollowUpRecord>
    {
        public bSjetbjgwezasfjl() : base(DbHelper._ET, "sj_etbj_gweza_sfjl", "sjid") { }
    }

    /// <summary>
    /// 儿童台账档案 sj_et_tzda（按儿童id取）
    /// </summary>
    public class bSjettzda : bTable<bSjettzda, ChildRegister>
    {
        /// <summary>
        /// The key column here is etid rather than a separate row id, so a key lookup takes that id
        /// directly.
        /// </summary>
        public bSjettzda() : base(DbHelper._ET, "sj_et_tzda", "etid") { }
    }

    /// <summary>
    /// 托幼机构（幼儿园） sj_jtet_yey
    /// </summary>
    public class bSjjtetyey : bTable<bSjjtetyey, sj_jtet_yey>
    {
        public bSjjtetyey() : base(DbHelper._ET, "sj_jtet_yey", "yeyid") { }
    }
}
