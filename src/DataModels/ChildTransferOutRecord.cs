/*
 * Holds one row as public fields that ModelMap maps by name. Text reads null as an empty string,
 * and zcrq, last_modified and zt become SQL null on write only when equal to their DefaultValue
 * marker.
 */
using System;

namespace DataModels
{
    /// <summary>
    /// 儿童转出记录 sj_etbj_zcjl
    /// </summary>
    public class ChildTransferOutRecord : ModelBase
    {
        public string zcjlid;
        public string yhid;
        public string dwid;
        public string dyb;
        public string etid;
        public DateTime last_modified;
        public string zc_arrdqid;
        public string zc_dqfhmc;
        public string zc_dqid;
        public DateTime zcrq;
        public string zcys;
        public string zcysid;
        public string zcyy;
        public byte zt;
    }
}
