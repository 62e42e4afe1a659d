/*
 * Declares the models of child development questionnaires and binds each to a table in the _ET
 * database through bTable. They cover a sleep-habit questionnaire, the answer rows shared by
 * several questionnaires, the question dictionary, a sensory-integration assessment and its score
 * norms. Answer rows point to their questionnaire through pcid and to their question through
 * smxgwtid, the key of QuestionItem. Both header models are keyed by a field named pcid. The
 * answer-row binding adds a lookup that requires both the answer id and its pcid.
 */
using System;
using System.Linq;
using JDBGeneral;
using DataModels;

namespace DataModels
{
    /// <summary>
    /// 儿童睡眠习惯问卷（睡眠问卷主表：测评时点、平日/周末/平均睡眠时间、得分、评价） sj_etzqfz_smws_smxgwj
    /// </summary>
    public class Questionnaire : ModelBase
    {
        /// <summary>
        /// Key of the sleep questionnaire; QuestionnaireDetail rows carry this value in their own
        /// pcid field.
        /// </summary>
        public string pcid;
        public string yhid;
        public DateTime bbh;
        public string bjzt;
        public string bzbb;
        public string cjczyxm;
        public DateTime cjrq;
        public int df;
        public bool dtwb;
        public string dwid;
        public string etid;
        public string jcdwid;
        public string jcdwmc;
        public string jcys;
        public string jcysid;
        public DateTime last_modified;
        public byte nl;
        public DateTime pcsj;
        public string pj;
        public string qt;
        public string scczyid;
        public string scczyxm;
        public DateTime scrq;
        /// <summary>
        /// These are three pairs of byte fields, ps, zm and pj, each with an _s and an _f part. As
        /// bytes, every value lies between 0 and 255.
        /// </summary>
        public byte smsj_pj_f;
        public byte smsj_pj_s;
        public byte smsj_ps_f;
        public byte smsj_ps_s;
        public byte smsj_zm_f;
        public byte smsj_zm_s;
        public string sznl;
        public string xinqi;
        public int yl;
        public string yszd;
        public DateTime yyrq;
        public byte zt;
    }

    /// <summary>
    /// 问卷答题明细（睡眠问卷、感觉统合问卷、行为评定问卷共用，按 pcid 归属） sj_etzqfz_smws_smxgwjmx
    /// </summary>
    public class QuestionnaireDetail : ModelBase
    {
        public string mxid;
        public string yhid;
        public string cz_czyid;
        public DateTime czsj;
        /// <summary>
        /// df and qz_z are bytes, so one answer's score is limited to 0 to 255, while df on the
        /// header models is an int.
        /// </summary>
        public byte df;
        public DateTime last_modified;
        public string lbdm;
        public string pcid;
        public string qz_mc;
        public byte qz_z;
        public string smxgwtid;
        public string wt;
        public int xh;
        public byte zt;
    }

    /// <summary>
    /// 问卷题目代码（题目、五个备选答案及各自得分、适用月龄） dm_etzqfz_smxgwt
    /// </summary>
    public class QuestionItem : ModelBase
    {
        public string smxgwtid;
        public string yhid;
        public string bzbb;
        /// <summary>
        /// da1 to da5 pair by number with df_da1 to df_da5, so the score for the third option is in
        /// df_da3.
        /// </summary>
        public string da1;
        public string da2;
        public string da3;
        public string da4;
        public string da5;
        public byte df_da1;
        public byte df_da2;
        public byte df_da3;
        public byte df_da4;
        public byte df_da5;
        public string lbdm;
        public string lbmc;
        public string wt;
        public int xh;
        /// <summary>
        /// yl1 and yl2 form an int pair, while Questionnaire and GroupRecord carry a single int yl.
        /// </summary>
        public int yl1;
        public int yl2;
        public string zldm;
        public string zlmc;
    }

    /// <summary>
    /// 儿童感觉统合能力评定（各分量表原始分、标准分与评价） sj_etzqfz_gjth
    /// </summary>
    public class GroupRecord : ModelBase
    {
        public string pcid;
        public string yhid;
        public DateTime bbh;
        public string bjzt;
        /// <summary>
        /// Each subscale (btg, cjfy, dlet, qtgl, xxnl) has an int _ysf and an int _bzf plus a pj_
        /// string. zf has the two scores but no pj_ field.
        /// </summary>
        public int btg_bzf;
        public int btg_ysf;
        public string bzbb;
        public string cjczyxm;
        public int cjfy_bzf;
        public int cjfy_ysf;
        public DateTime cjrq;
        public int dlet_bzf;
        public int dlet_ysf;
        public bool dtwb;
        public string dwid;
        public string etid;
        public string jcdwid;
        public string jcdwmc;
        public string jcys;
        public string jcysid;
        public DateTime last_modified;
        public byte nl;
        public DateTime pcsj;
        public string pj_btg;
        public string pj_cjfy;
        public string pj_dlet;
        public string pj_qtgl;
        public string pj_xxnl;
        public string qt;
        public int qtgl_bzf;
        public int qtgl_ysf;
        public string scczyid;
        public string scczyxm;
        public DateTime scrq;
        public string sznl;
        public string xinqi;
        public int xxnl_bzf;
        public int xxnl_ysf;
        public int yl;
        public string yszd;
        public DateTime yyrq;
        public int zf_bzf;
        public int zf_ysf;
        public byte zt;
    }

    /// <summary>
    /// 感觉统合原始分与标准分对照常模（按月龄段） dm_etzqfz_gjthcm
    /// </summary>
    public class dm_etzqfz_gjthcm : ModelBase
    {
        /// <summary>
        /// A single bzf column is paired with _ysf columns for btg, cjfy, qtgl and xxnl only.
        /// Unlike GroupRecord, this model has no dlet_ysf or zf_ysf.
        /// </summary>
        public string cmid;
        public string yhid;
        public int btg_ysf;
        public int bzf;
        public int cjfy_ysf;
        public int qtgl_ysf;
        public int xxnl_ysf;
    }
}

namespace BusinessLogic
{
    /// <summary>
    /// 儿童睡眠习惯问卷
    /// </summary>
    public class bSjetzqfzsmwssmxgwj : bTable<bSjetzqfzsmwssmxgwj, Questionnaire>
    {
        public bSjetzqfzsmwssmxgwj() : base(DbHelper._ET, "sj_etzqfz_smws_smxgwj", "pcid") { }
    }

    /// <summary>
    /// 问卷答题明细
    /// </summary>
    public class bSjetzqfzsmwssmxgwjmx : bTable<bSjetzqfzsmwssmxgwjmx, QuestionnaireDetail>
    {
        public bSjetzqfzsmwssmxgwjmx() : base(DbHelper._ET, "sj_etzqfz_smws_smxgwjmx", "mxid") { }

        /// <summary>
        /// 按明细id与所属问卷 pcid 取一条
        /// </summary>
        public static QuestionnaireDetail GetModel(string yhid, string mxid, string pcid)
        {
            // Requiring pcid as well means an mxid filed under a different questionnaire returns
            // null. FirstOrDefault also returns null when nothing matches.
            return Select(yhid, " and mxid=@mxid and pcid=@pcid", DbHelper.Parameter("@mxid", mxid), DbHelper.Parameter("@pcid", pcid)).FirstOrDefault();
        }
    }

    /// <summary>
    /// 问卷题目代码
    /// </summary>
    public class bDmetzqfzsmxgwt : bTable<bDmetzqfzsmxgwt, QuestionItem>
    {
        public bDmetzqfzsmxgwt() : base(DbHelper._ET, "dm_etzqfz_smxgwt", "smxgwtid") { }
    }

    /// <summary>
    /// 儿童感觉统合能力评定
    /// </summary>
    public class bSjetzqfzgjth : bTable<bSjetzqfzgjth, GroupRecord>
    {
        /// <summary>
        /// Keyed by pcid like the sleep questionnaire, but stored in its own table.
        /// </summary>
        public bSjetzqfzgjth() : base(DbHelper._ET, "sj_etzqfz_gjth", "pcid") { }
    }

    /// <summary>
    /// 感觉统合标准分常模
    /// </summary>
    public class bDmetzqfzgjthcm : bTable<bDmetzqfzgjthcm, dm_etzqfz_gjthcm>
    {
        public bDmetzqfzgjthcm() : base(DbHelper._ET, "dm_etzqfz_gjthcm", "cmid") { }
    }
}
