/*
 * Carries one row of the table named in its summary as public fields that ModelMap reads and
 * writes by field name. Strings read a null column as an empty string. The DateTime and byte
 * fields keep their initial value on null and are written as null only when equal to their
 * DefaultValue marker.
 */
using System;

namespace DataModels
{
    /// <summary>
    /// 儿童保健预约通知 sj_etbj_yytz
    /// </summary>
    public class AppointmentNotice : ModelBase
    {
        public string sjid;
        /// <summary>
        /// bTable.Select filters every read on this column.
        /// </summary>
        public string yhid;
        public string cjczyid;
        public string cjczyxm;
        public DateTime cjrq;
        public string dwid;
        /// <summary>
        /// Written as 1 or 0 and never as null.
        /// </summary>
        public bool dxtz_bjzs;
        public bool dxtz_yy;
        public string dyb;
        public string dybid;
        public string etid;
        public bool gb;
        public string gbr;
        public DateTime gbrq;
        public string gbyy;
        public string jcdwid;
        public string jcdwmc;
        public DateTime jcrq;
        public string jcys;
        public DateTime last_modified;
        public string lb;
        public string lbmc;
        public string lxdh;
        public string scczyid;
        public string scczyxm;
        public DateTime scrq;
        public string sctx;
        public bool sy_xz;
        public string tzlr;
        public string xm;
        public bool yd;
        public DateTime yd_ddsj;
        public string yd_dwid;
        public string yd_dwmc;
        public string yd_dyb;
        public string yd_dybid;
        public bool yd_yydw;
        public bool yd_yyqn;
        public string yydwid;
        public string yydwmc;
        public string yyfz;
        public DateTime yyrq;
        public string yyrq_xqi;
        public string yyys;
        public byte zt;
    }
}
