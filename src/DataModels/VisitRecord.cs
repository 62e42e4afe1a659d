/*
 * Holds one visit row as public fields. ModelBase sets only jzrq, last_modified and zt at
 * creation; the bools wxcf and wxyz start false, and every other field is a string that starts
 * null.
 */
using System;

namespace DataModels
{
    /// <summary>
    /// 就诊记录 sj_fybj_jzjl
    /// </summary>
    public class VisitRecord : ModelBase
    {
        public string jzid;
        public string yhid;
        public string bssm;
        public string cbzd;
        public string daid;
        public string dwid;
        public string dyb;
        public string dybid;
        public string ghid;
        public string grid;
        public string jzdh;
        public string jzkh;
        public string jzksid;
        public string jzksmc;
        public string jzlb;
        public DateTime jzrq;
        /// <summary>
        /// jzys and jzysid, like jzyy and jzyyid, are separate fields, so changing one does not
        /// update its partner.
        /// </summary>
        public string jzys;
        public string jzysid;
        public string jzyy;
        public string jzyyid;
        public DateTime last_modified;
        public string mkid;
        public string patientid;
        public string process;
        public bool wxcf;
        public bool wxyz;
        public string zdjl;
        public string zdksid;
        public string zdysid;
        public string zssm;
        public byte zt;
    }
}
