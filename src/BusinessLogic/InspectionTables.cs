/*
 * Binds five record types to tables on DbHelper._ET. A template table is keyed by mbid, a check
 * record by jcid, and its detail rows by sjid; a service item table is keyed by sjid and a
 * questionnaire table by pcid. Each class supplies only the table name and key column to bTable.
 */
using JDBGeneral;
using DataModels;

namespace BusinessLogic
{
    /// <summary>
    /// 单项检查（化验检查）模板
    /// </summary>
    public class bDmethyjcmb : bTable<bDmethyjcmb, CheckTemplate>
    {
        public bDmethyjcmb() : base(DbHelper._ET, "dm_et_hyjc_mb", "mbid") { }
    }

    /// <summary>
    /// 儿童化验检查记录
    /// </summary>
    public class bSjethyjc : bTable<bSjethyjc, EtInspection>
    {
        public bSjethyjc() : base(DbHelper._ET, "sj_et_hyjc", "jcid") { }
    }

    /// <summary>
    /// 儿童化验检查明细
    /// </summary>
    public class bSjethyjcmx : bTable<bSjethyjcmx, EtInspectionDetail>
    {
        public bSjethyjcmx() : base(DbHelper._ET, "sj_et_hyjc_mx", "sjid") { }
    }

    /// <summary>
    /// 儿童保健服务项目
    /// </summary>
    public class bSjetbjfwxm : bTable<bSjetbjfwxm, EtServiceItem>
    {
        public bSjetbjfwxm() : base(DbHelper._ET, "sj_etbj_fwxm", "sjid") { }
    }

    /// <summary>
    /// 儿童睡眠问卷（简明婴儿睡眠问卷）
    /// </summary>
    public class bSjetzqfzsmwsjmyyewj : bTable<bSjetzqfzsmwsjmyyewj, EtAppointment>
    {
        /// <summary>
        /// Keyed by pcid, the same key column as the other screening main tables.
        /// </summary>
        public bSjetzqfzsmwsjmyyewj() : base(DbHelper._ET, "sj_etzqfz_smws_jmyyewj", "pcid") { }
    }
}
