/*
 * Holds one row as public fields mapped by name, nearly all text, so most null columns read as
 * empty strings.
 */
using System;

namespace DataModels
{
    /// <summary>
    /// 体检膳食（喂养）状态 sj_etbj_tj_wyzt
    /// </summary>
    public class ExamStatus : ModelBase
    {
        public string tjid;
        public string yhid;
        public string cai;
        public string cjczyid;
        public string cjczyxm;
        public DateTime cjrq;
        public string dan;
        public string dwid;
        public string dzp;
        public string etid;
        public string gan;
        public string gxczyxm;
        public DateTime gxrq;
        public string jqid;
        public DateTime last_modified;
        public string mr;
        public string nn;
        public string qtsm;
        public string rou;
        public string scczyid;
        public string scczyxm;
        public DateTime scrq;
        public string sctx;
        /// <summary>
        /// Text here, unlike the decimal sg in other models, so it is written as a quoted N'...'
        /// literal, and an empty string is written as N''.
        /// </summary>
        public string sg;
        public string tshhw;
        public string ygy;
        public byte zt;
    }
}
