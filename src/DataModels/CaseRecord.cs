/*
 * Holds one row as public fields matched to columns by name. Strings read a null column as an
 * empty string, and the numeric and date fields become SQL null on write only when they equal
 * their DefaultValue marker.
 */
using System;

namespace DataModels
{
    /// <summary>
    /// 儿童专案（重点人群：营养不良、肥胖、佝偻病、贫血、畸形） sj_etbj_zae
    /// </summary>
    public class CaseRecord : ModelBase
    {
        public string zaid;
        public string yhid;
        public string bxhj;
        public string cjczyid;
        public string cjczyxm;
        public DateTime cjrq;
        public string dwid;
        public string etid;
        public string gxczyxm;
        public DateTime gxrq;
        public DateTime jdrq;
        public string jdys;
        public string jdyyid;
        public string jdyymc;
        public string jqid;
        public DateTime last_modified;
        public string lb;
        public string lbmc;
        public string ly;
        public byte nl;
        public decimal sg;
        public string sznl;
        public bool tb_ysc;
        public string tjid;
        public decimal tz;
        /// <summary>
        /// Checked against DefaultValueForInt16 and, when equal, written as cast(null as smallint).
        /// </summary>
        public short yl;
        public string zabh;
        public string zays;
        public bool zdpd;
        public byte zt;
    }
}
