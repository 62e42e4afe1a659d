/*
 * Holds one row as public fields mapped by name, with many byte fields beside text, dates, one int
 * and two bools. Text reads a null column as an empty string, and other types keep their initial
 * value on null.
 */
using System;

namespace DataModels
{
    /// <summary>
    /// 儿童睡眠问卷（简明婴儿睡眠问卷） sj_etzqfz_smws_jmyyewj
    /// </summary>
    public class EtAppointment : ModelBase
    {
        public string pcid;
        public string yhid;
        public DateTime bbh;
        public string bjzt;
        public string bzbb;
        public string cjczyxm;
        public DateTime cjrq;
        public string dwid;
        public string etid;
        public string glsm;
        public string jcdwid;
        public string jcdwmc;
        public string jcys;
        public string jcysid;
        public DateTime last_modified;
        public byte nl;
        public string pcjg;
        public DateTime pcsj;
        public bool pcwb;
        public string pj;
        public string qt;
        /// <summary>
        /// Byte fields like this one throw OverflowException on read above 255. They are written as
        /// cast(null as tinyint) when equal to DefaultValueForByte.
        /// </summary>
        public byte rshfsj_f;
        public byte rshfsj_s;
        public string rskl;
        public byte rssj_f;
        public byte rssj_s;
        public string scczyid;
        public string scczyxm;
        public DateTime scrq;
        public string smdd;
        public string smdd_qt;
        public byte smsj_f_bt;
        public byte smsj_f_ws;
        public byte smsj_s_bt;
        public byte smsj_s_ws;
        public string smzs;
        public byte smzsj;
        public string sznl;
        public string xinqi;
        /// <summary>
        /// Int here, unlike the byte nl above, so it uses DefaultValueForInt as its marker.
        /// </summary>
        public int yl;
        public string yszd;
        public byte yxcs;
        public bool yxsj_bzd;
        public byte yxsj_f;
        public byte yxsj_s;
        public DateTime yyrq;
        public byte zt;
    }
}
