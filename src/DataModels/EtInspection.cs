/*
 * Holds one row as public fields matched to columns by name. Text reads null as an empty string,
 * and dates and zt become SQL null on write only when equal to their marker.
 */
using System;

namespace DataModels
{
    /// <summary>
    /// 儿童化验检查记录 sj_et_hyjc
    /// </summary>
    public class EtInspection : ModelBase
    {
        public string jcid;
        public string yhid;
        /// <summary>
        /// DateTime, so it is written as a cast of invariant text to datetime with milliseconds
        /// kept.
        /// </summary>
        public DateTime bbh;
        public string cjczyxm;
        public DateTime cjrq;
        public DateTime cysj;
        public string dwid;
        public string dyb;
        public string dybid;
        public string etid;
        public string gxczyxm;
        public DateTime gxrq;
        public DateTime hysj;
        public string hyys;
        public string jcdh;
        public string jcdwid;
        public string jcdwmc;
        public string jcsd;
        public DateTime last_modified;
        public string mbdm;
        public string mzh;
        public DateTime shsj;
        public string shys;
        public string sjxm;
        public string sjys;
        public byte zt;
    }
}
