/*
 * Holds one row as public fields mapped by name, and null text reads as an empty string.
 */
using System;

namespace DataModels
{
    /// <summary>
    /// 儿童化验检查明细 sj_et_hyjc_mx
    /// </summary>
    public class EtInspectionDetail : ModelBase
    {
        public string sjid;
        public string yhid;
        public DateTime bbh;
        public string ckbz;
        public string dw;
        /// <summary>
        /// The one bool here, written as 1 or 0 and never as null.
        /// </summary>
        public bool dx;
        public string etid;
        public string jcdh;
        public string jcid;
        public string jg;
        public DateTime last_modified;
        public string lbmc;
        public string mc;
        public string pj;
        public string xmdm;
        public string xmid;
        public byte zt;
    }
}
