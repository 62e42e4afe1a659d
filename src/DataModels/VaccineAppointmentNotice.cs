/*
 * Holds one appointment notice as public fields. ModelBase starts day at
 * DefaultValue.DefaultValueForInt, yyrq and last_modified at the null-date constant and zt at the
 * byte constant; the other yyrq_ fields are strings and start null.
 */
using System;

namespace DataModels
{
    /// <summary>
    /// 妇幼保健预约通知（移动端预约） sj_fybj_yytz
    /// </summary>
    public class VaccineAppointmentNotice : ModelBase
    {
        public string yyid;
        public string yhid;
        public string daid;
        public int day;
        public string dwid;
        public string dyb;
        public string dybid;
        public DateTime last_modified;
        public string wxts;
        public bool xxtx;
        public string yyfl;
        public DateTime yyrq;
        public string yyrq_jgts;
        public string yyrq_sd_value;
        public string yyrq_sj;
        public string yyrq_xqi;
        public byte zt;
    }
}
