using System;
using System.Collections;
using System.Collections.Generic;
using System.Web;
using System.Threading.Tasks;
using JGeneral;
using JDBGeneral;
using eroStandComm;
namespace AppEtbj
{
    //新生儿遗传及代谢病初筛
    public partial class sj_etbj_xsesc : AppInterFace.XsescInterFace
    {
        public  string AuditTestCards()
        {
            DataModels.sj_xsesc_syxk bhItem = new DataModels.sj_xsesc_syxk();
            DataModels.sj_xsesc_cxk xkItem = new DataModels.sj_xsesc_cxk();
            try
            {
                // Nothing runs unless the operator holds the "audition" right on sj_xsesc_syxk.
                // Otherwise the method falls through and returns whatever strCode and strMsg the
                // permission check set.
                if (BusinessLogic.bLoginCzy.AppCheckOperator(currentOperator, "sj_xsesc_syxk", "audition", ref strCode, ref strMsg))
                {
                    DataModels.sj_xsesc_syxk bModelFull = new DataModels.sj_xsesc_syxk();

                    // "data" is a JSON array of card rows. "lx" picks the action: "sjsh" approves
                    // and any other value withdraws approval.
                    var strData = requst["data"];
                    var action = requst["lx"];

                    ArrayList sqlist = new ArrayList();

                    // Each row carries two keys. ScreeningId locates the lab record (syxk) and
                    // EnrollmentId locates the collection card (cxk). Both are loaded fresh from
                    // the database for every row, so values cached in the client are not trusted.
                    List<BloodCardRecord> sgList = JGeneral.JsonHelper.DeserializeJsonToList<BloodCardRecord>(strData);
                    // Each row is committed in its own transaction at the end of this loop body.
                    // If a later row throws, for example when Convert.ToDecimal gets non-numeric
                    // text, the rows already processed stay committed. The outer catch then
                    // replaces the message for the whole batch.
                    foreach (BloodCardRecord hjItem in sgList)
                    {
                        ArrayList ListRz = new ArrayList();
                        bhItem = BusinessLogic.bSjxsescsyxk.GetModel(currentOperator.yhid, hjItem.ScreeningId);
                        xkItem = BusinessLogic.bSjxsesccxk.GetModel(currentOperator.yhid, hjItem.EnrollmentId);
                        // Any value other than "sjsh" is treated as withdrawal, including an empty
                        // or missing "lx".
                        if (action == "sjsh")
                        {//数据审核
                            // Approval is skipped when the row's status is "已审核", the status
                            // that withdrawal, further down, requires.
                            if (hjItem.ReviewStatus != "已审核")
                            {
                                // A row needs at least a CH or a PKU judgement before it can be
                                // approved. G6PD and CAH alone do not count as "tested".
                                if (string.IsNullOrEmpty(hjItem.ChJudgement) && string.IsNullOrEmpty(hjItem.PkuJudgement))
                                {
                                    // Messages build up across the whole batch. One row's
                                    // rejection therefore suppresses the generic success text for
                                    // every later row too.
                                    strMsg += xkItem.xm + "未实验数据不能审核!";
                                }
                                else if (bhItem != null)
                                {
                                    // Approval stamps the time and the approving operator on the
                                    // lab record. Withdrawal clears these same three fields.
                                    bhItem.shsj = DateTime.Now;
                                    bhItem.shys = currentOperator.xm;
                                    bhItem.shysid = currentOperator.ryid;
                                    sqlist.Add(BusinessLogic.bSjxsescsyxk.InsertUpdateSqlForValue(bhItem));
                                    ListRz.Add(BusinessLogic.bRzsjxsescsyxk.WrieteRzSql(bhItem, currentOperator, ActionType.sjsh.ToString(), "实验血卡数据审核"));
                                    // Exact comparison with "阳性". A judgement such as "可疑阳性" is
                                    // not equal to it, so such a card still gets the negative
                                    // reset here. It also matches the Contains test below, so both
                                    // blocks can run for the same row.
                                    if (bhItem.g6pd_jg != "阳性" && bhItem.pku_jg != "阳性" && bhItem.ch_jg != "阳性" && bhItem.cah_jg != "阳性")
                                    {
                                        //不进行叫回

                                        xkItem = BusinessLogic.bSjxsesccxk.GetModel(currentOperator.yhid, hjItem.EnrollmentId);
                                        // Negative path: the card receives the results and all
                                        // three flags (suspect, confirmed, recall) are cleared
                                        // with their dates. Re-approving a card that was positive
                                        // before therefore wipes its earlier positive state.
                                        if (xkItem != null)
                                        {
                                            //重新获取选项卡
                                            if (!string.IsNullOrEmpty(hjItem.G6pdResult))
                                                xkItem.g6pd = Convert.ToDecimal(hjItem.G6pdResult);
                                            xkItem.g6pd_jg = hjItem.G6pdJudgement;
                                            if (!string.IsNullOrEmpty(hjItem.PkuResult))
                                                xkItem.pku = Convert.ToDecimal(hjItem.PkuResult);
                                            xkItem.pku_jg = hjItem.PkuJudgement;
                                            if (!string.IsNullOrEmpty(hjItem.ChResult))
                                                xkItem.ch = Convert.ToDecimal(hjItem.ChResult);
                                            xkItem.ch_jg = hjItem.ChJudgement;
                                            if (!string.IsNullOrEmpty(hjItem.CahResult))
                                                xkItem.cah = Convert.ToDecimal(hjItem.CahResult);
                                            xkItem.cah_jg = hjItem.CahJudgement;
                                            xkItem.jcjl = hjItem.DetectionLevel;
                                            xkItem.jcjl_sj = DateTime.Now;
                                            xkItem.kyyx = false;
                                            xkItem.kyyx_qzsj = DefaultValue.DefaultValueForNullDate;
                                            xkItem.qzyx = false;
                                            xkItem.qzyx_qzsj = DefaultValue.DefaultValueForNullDate;
                                            xkItem.zh = false;
                                            xkItem.zh_djsj = DefaultValue.DefaultValueForNullDate;
                                            sqlist.Add(BusinessLogic.bSjxsesccxk.InsertUpdateSqlForValue(xkItem));
                                            ListRz.Add(BusinessLogic.bRzsjxsesccxk.WrieteRzSql(xkItem, currentOperator, "update", "采血卡数据更新"));
                                        }
                                    }
                                    // Substring test, so any judgement containing "阳性" counts,
                                    // suspect ones included. This block is independent of the one
                                    // above, not an else branch.
                                    if (bhItem.g6pd_jg.Contains("阳性") || bhItem.pku_jg.Contains("阳性") || bhItem.ch_jg.Contains("阳性") || bhItem.cah_jg.Contains("阳性"))
                                    {
                                        // syyx is set only on the in-memory lab record. Its update
                                        // SQL was already queued above, so this value is not part
                                        // of that statement.
                                        bhItem.syyx = true;

                                        // bOxkList holds every collection card for this child. One
                                        // card means a first screen; more than one means a recall
                                        // card already exists.
                                        List<DataModels.sj_xsesc_cxk> bOxkList = BusinessLogic.bSjxsesccxk.GetModelFilter(currentOperator.yhid, "and etid='" + EscapeSqlLiteral(hjItem.ChildId) + "'");
                                        // hyList holds every lab record for this card. One record
                                        // means a first test; two mean a retest has already been
                                        // recorded.
                                        List<DataModels.sj_xsesc_syxk> hyList = BusinessLogic.bSjxsescsyxk.GetModelFilter(currentOperator.yhid, "and xkid='" + EscapeSqlLiteral(hjItem.EnrollmentId) + "'");
                                        //取参数控制 是否确诊阳性自动进入阳性召回
                                        var SysCsDef = BusinessLogic.bDmxtglxtsz.GetModel("30102", currentOperator.yhid);

                                        // Setting 30102 chooses the path. "True"/"true" flags the
                                        // card automatically as suspect (first card) or confirmed
                                        // (later card). Anything else, or a missing setting, takes
                                        // the manual path, which adds a retest record first. Only
                                        // these two spellings count as on.
                                        if (SysCsDef != null && (SysCsDef.dqz == "True" || SysCsDef.dqz == "true"))
                                        {
                                                //无召回
                                                if (bOxkList.Count == 1)
                                                {
                                                    // Automatic path, first card, first test: the card
                                                    // becomes suspect positive. Other counts, such as
                                                    // two lab records on a first card, change nothing
                                                    // here.
                                                    if (hyList.Count == 1)
                                                    {
                                                        //更新主表
                                                        xkItem = BusinessLogic.bSjxsesccxk.GetModel(currentOperator.yhid, hjItem.EnrollmentId);
                                                        if (xkItem != null)
                                                        {
                                                            //重新获取选项卡
                                                            if (!string.IsNullOrEmpty(hjItem.G6pdResult))
                                                                xkItem.g6pd = Convert.ToDecimal(hjItem.G6pdResult);
                                                            xkItem.g6pd_jg = hjItem.G6pdJudgement;
                                                            if (!string.IsNullOrEmpty(hjItem.PkuResult))
                                                                xkItem.pku = Convert.ToDecimal(hjItem.PkuResult);
                                                            xkItem.pku_jg = hjItem.PkuJudgement;
                                                            if (!string.IsNullOrEmpty(hjItem.ChResult))
                                                                xkItem.ch = Convert.ToDecimal(hjItem.ChResult);
                                                            xkItem.ch_jg = hjItem.ChJudgement;
                                                            if (!string.IsNullOrEmpty(hjItem.CahResult))
                                                                xkItem.cah = Convert.ToDecimal(hjItem.CahResult);
                                                            xkItem.cah_jg = hjItem.CahJudgement;
                                                            xkItem.jcjl = hjItem.DetectionLevel;
                                                            xkItem.jcjl_sj = DateTime.Now;
                                                            xkItem.kyyx = true;
                                                            xkItem.kyyx_qzsj = DateTime.Now;
                                                            sqlist.Add(BusinessLogic.bSjxsesccxk.InsertUpdateSqlForValue(xkItem));
                                                            ListRz.Add(BusinessLogic.bRzsjxsesccxk.WrieteRzSql(xkItem, currentOperator, "update", "采血卡数据更新"));

                                                            // The notice is queued into sqlist, so it commits or
                                                            // rolls back together with the card update.
                                                            if (xkItem.kyyx)
                                                            {
                                                                //***************
                                                                //阳性通知
                                                                //***************
                                                                //获取通知内容，关联账号
                                                                List<DataModels.StaffDictionary> dlItem = BusinessLogic.UnitPersonnelBll.GetModelFilter(currentOperator.yhid, "and ryid='" + EscapeSqlLiteral(currentOperator.ryid) + "'");
                                                                if (dlItem.Count > 0)
                                                                {
                                                                    BusinessLogic.bSjfybjtzxx.tzxxSave(currentOperator, "msg", "sj_xsesc_cxk", xkItem.xkid, xkItem.xm + "为可疑阳性儿,请通知召回复采", "血卡实验结果为可疑阳性需要召回重采", dlItem, sqlist, ListRz);
                                                                }
                                                                //不进行叫回
                                                            }
                                                        }
                                                        //***************
                                                        #region 阳性儿专案（可疑）
                                                        //取参数控制 是否需要阳性儿专案
                                                        var bSysCsDef = BusinessLogic.bDmxtglxtsz.GetModel("30103", currentOperator.yhid);
                                                        // Setting 30103 decides whether a suspect positive
                                                        // also opens a positive-case file. When the setting
                                                        // is missing, no file is created.
                                                        if (bSysCsDef != null)
                                                        {
                                                            if (bSysCsDef.dqz == "True" || bSysCsDef.dqz == "true")
                                                            {
                                                                //生成 阳性儿专案
                                                                if (xkItem.kyyx)
                                                                {
                                                                    //生成 在案
                                                                    DataModels.sj_xsesc_yxeza zaItem = new DataModels.sj_xsesc_yxeza();
                                                                    zaItem.yhid = currentOperator.yhid;
                                                                    // The case id comes from the operator's unit, so ids
                                                                    // are allocated per unit.
                                                                    zaItem.zaid = JDBGeneral.JImportData.GetTableid(currentOperator.dwid);
                                                                    zaItem.etid = xkItem.etid;
                                                                    zaItem.xm = xkItem.xm;
                                                                    zaItem.xb = xkItem.xb;
                                                                    zaItem.fq_lxdh = xkItem.fq_lxdh;
                                                                    zaItem.mq_lxdh = xkItem.mq_lxdh;
                                                                    zaItem.csrq = xkItem.csrq;
                                                                    zaItem.csyz = xkItem.csyz;
                                                                    zaItem.csyz2 = xkItem.csyz2;
                                                                    zaItem.cstz = xkItem.cstz;
                                                                    // The case file's archive number (dabh) is taken
                                                                    // from the card's sybh.
                                                                    zaItem.dabh = xkItem.sybh;
                                                                    zaItem.jtzz_arrdqid = xkItem.jtzz_arrdqid;
                                                                    zaItem.jtzz_dqid = xkItem.jtzz_dqid;
                                                                    zaItem.jtzz_dqfhmc = xkItem.jtzz_dqfhmc;
                                                                    zaItem.jtzz_mx = xkItem.jtzz_mx;
                                                                    zaItem.mq_grid = xkItem.mq_grid;
                                                                    zaItem.fq_grid = xkItem.fq_grid;
                                                                    zaItem.cxdwid = xkItem.cxdwid;
                                                                    zaItem.cxdwmc = xkItem.cxdwmc;
                                                                    zaItem.cxys = xkItem.cxys;
                                                                    zaItem.cxysid = xkItem.cxysid;
                                                                    zaItem.cxsj = xkItem.cxsj;
                                                                    zaItem.pku = xkItem.pku;
                                                                    zaItem.pku_jg = xkItem.pku_jg;
                                                                    zaItem.ch = xkItem.ch;
                                                                    zaItem.ch_jg = xkItem.ch_jg;
                                                                    zaItem.g6pd = xkItem.g6pd;
                                                                    zaItem.g6pd_jg = xkItem.g6pd_jg;
                                                                    zaItem.cah = xkItem.cah;
                                                                    zaItem.cah_jg = xkItem.cah_jg;
                                                                    // This fixed level marks the file as opened from a
                                                                    // first-screen suspect result, unlike the "确诊阳性"
                                                                    // files below.
                                                                    zaItem.jcjl = "初筛阳性";
                                                                    zaItem.jcjl_sj = xkItem.jcjl_sj;
                                                                    zaItem.jdyyid = currentOperator.dwid;
                                                                    zaItem.jdyy = currentOperator.dwmc;
                                                                    zaItem.jdrq = DateTime.Now;
                                                                    zaItem.jdysid = currentOperator.ryid;
                                                                    zaItem.jdys = currentOperator.xm;
                                                                    // New files start open (ja false) and with normal
                                                                    // status. Withdrawal looks for exactly this state
                                                                    // (ja=0, zt=0) when it removes a file.
                                                                    zaItem.ja = false;
                                                                    zaItem.dwid = currentOperator.dwid;
                                                                    zaItem.zt = (Byte)OperationState.Normal;
                                                                    zaItem.last_modified = System.DateTime.Now;
                                                                    sqlist.Add(BusinessLogic.bSjxsescyxeza.AddSql(zaItem));
                                                                }
                                                            }

                                                        }
                                                        #endregion
                                                    }
                                                }
                                                else if (bOxkList.Count > 1)
                                                {
                                                    // Automatic path, repeat card: a positive here is
                                                    // recorded as confirmed. This happens only while the
                                                    // card has exactly one lab record.
                                                    if (hyList.Count == 1)
                                                    {
                                                        //更新主表
                                                        xkItem = BusinessLogic.bSjxsesccxk.GetModel(currentOperator.yhid, hjItem.EnrollmentId);
                                                        if (xkItem != null)
                                                        {
                                                            //重新获取选项卡
                                                            if (!string.IsNullOrEmpty(hjItem.G6pdResult))
                                                                xkItem.g6pd = Convert.ToDecimal(hjItem.G6pdResult);
                                                            xkItem.g6pd_jg = hjItem.G6pdJudgement;
                                                            if (!string.IsNullOrEmpty(hjItem.PkuResult))
                                                                xkItem.pku = Convert.ToDecimal(hjItem.PkuResult);
                                                            xkItem.pku_jg = hjItem.PkuJudgement;
                                                            if (!string.IsNullOrEmpty(hjItem.ChResult))
                                                                xkItem.ch = Convert.ToDecimal(hjItem.ChResult);
                                                            xkItem.ch_jg = hjItem.ChJudgement;
                                                            if (!string.IsNullOrEmpty(hjItem.CahResult))
                                                                xkItem.cah = Convert.ToDecimal(hjItem.CahResult);
                                                            xkItem.cah_jg = hjItem.CahJudgement;
                                                            xkItem.jcjl = hjItem.DetectionLevel;
                                                            xkItem.jcjl_sj = DateTime.Now;
                                                            // A repeat card never keeps the suspect flag. The
                                                            // suspect date is left as stored, because the
                                                            // guarded reset on the next line only runs when the
                                                            // flag is true.
                                                            xkItem.kyyx = false;//同一案多份采血卡 重复审核之后不会产生可疑阳性状态，阳性儿专案不会更新。
                                                            if (xkItem.kyyx)
                                                                xkItem.kyyx_qzsj = eroStandComm.DefaultValue.DefaultValueForNullDate;
                                                            xkItem.qzyx = true;
                                                            xkItem.qzyx_qzsj = DateTime.Now;
                                                            sqlist.Add(BusinessLogic.bSjxsesccxk.InsertUpdateSqlForValue(xkItem));
                                                            ListRz.Add(BusinessLogic.bRzsjxsesccxk.WrieteRzSql(xkItem, currentOperator, "update", "采血卡数据更新"));

                                                            if (xkItem.qzyx)
                                                            {
                                                                //***************
                                                                //阳性通知
                                                                //***************
                                                                //获取通知内容，关联账号
                                                                List<DataModels.StaffDictionary> dlItem = BusinessLogic.UnitPersonnelBll.GetModelFilter(currentOperator.yhid, "and ryid='" + EscapeSqlLiteral(currentOperator.ryid) + "'");
                                                                if (dlItem.Count > 0)
                                                                {
                                                                    BusinessLogic.bSjfybjtzxx.tzxxSave(currentOperator, "msg", "sj_xsesc_cxk", xkItem.xkid, xkItem.xm + "确诊阳性", "血卡实验结果确诊阳性", dlItem, sqlist, ListRz);
                                                                }
                                                                //不进行叫回

                                                                #region 阳性儿专案（确认阳性）
                                                                //生成 阳性儿专案
                                                                //生成 在案
                                                                DataModels.sj_xsesc_yxeza zaItem = new DataModels.sj_xsesc_yxeza();
                                                                zaItem.yhid = currentOperator.yhid;
                                                                zaItem.zaid = JDBGeneral.JImportData.GetTableid(currentOperator.dwid);
                                                                zaItem.etid = xkItem.etid;
                                                                zaItem.xm = xkItem.xm;
                                                                zaItem.fq_lxdh = xkItem.fq_lxdh;
                                                                zaItem.mq_lxdh = xkItem.mq_lxdh;
                                                                zaItem.xb = xkItem.xb;
                                                                zaItem.csrq = xkItem.csrq;
                                                                zaItem.csyz = xkItem.csyz;
                                                                zaItem.csyz2 = xkItem.csyz2;
                                                                zaItem.cstz = xkItem.cstz;
                                                                zaItem.dabh = xkItem.sybh;
                                                                zaItem.jtzz_arrdqid = xkItem.jtzz_arrdqid;
                                                                zaItem.jtzz_dqid = xkItem.jtzz_dqid;
                                                                zaItem.jtzz_dqfhmc = xkItem.jtzz_dqfhmc;
                                                                zaItem.jtzz_mx = xkItem.jtzz_mx;
                                                                zaItem.mq_grid = xkItem.mq_grid;
                                                                zaItem.fq_grid = xkItem.fq_grid;
                                                                zaItem.cxdwid = xkItem.cxdwid;
                                                                zaItem.cxdwmc = xkItem.cxdwmc;
                                                                zaItem.cxys = xkItem.cxys;
                                                                zaItem.cxysid = xkItem.cxysid;
                                                                zaItem.cxsj = xkItem.cxsj;
                                                                zaItem.pku = xkItem.pku;
                                                                zaItem.pku_jg = xkItem.pku_jg;
                                                                zaItem.ch = xkItem.ch;
                                                                zaItem.ch_jg = xkItem.ch_jg;
                                                                zaItem.g6pd = xkItem.g6pd;
                                                                zaItem.g6pd_jg = xkItem.g6pd_jg;
                                                                zaItem.cah = xkItem.cah;
                                                                zaItem.cah_jg = xkItem.cah_jg;
                                                                zaItem.jcjl = "确诊阳性";
                                                                zaItem.jcjl_sj = xkItem.jcjl_sj;
                                                                zaItem.jdyyid = currentOperator.dwid;
                                                                zaItem.jdyy = currentOperator.dwmc;
                                                                zaItem.jdrq = DateTime.Now;
                                                                zaItem.jdysid = currentOperator.ryid;
                                                                zaItem.jdys = currentOperator.xm;
                                                                zaItem.ja = false;
                                                                zaItem.dwid = currentOperator.dwid;
                                                                zaItem.zt = (Byte)OperationState.Normal;
                                                                zaItem.last_modified = System.DateTime.Now;
                                                                sqlist.Add(BusinessLogic.bSjxsescyxeza.AddSql(zaItem));

                                                                #endregion
                                                            }
                                                        }
                                                    }
                                                }
                                        }
                                        else //手动创建召回记录
                                        {
                                                // Manual path, first card. With one lab record, a
                                                // new lab record is queued for the retest. The card
                                                // itself is not updated at this stage.
                                                if (bOxkList.Count == 1)
                                                {

                                                    if (hyList.Count == 1)
                                                    {
                                                        // addSyxkList builds the new lab record from bhItem.
                                                        // This reads xkItem.sybh, which depends on the card
                                                        // lookup above having found a card.
                                                        bModelFull = addSyxkList(bhItem, hjItem.EnrollmentId, xkItem.sybh);

                                                        sqlist.Add(BusinessLogic.bSjxsescsyxk.AddSql(bModelFull));
                                                        ListRz.Add(BusinessLogic.bRzsjxsescsyxk.WrieteRzSql(bModelFull, currentOperator, ActionType.add.ToString(), "实验血卡新增"));

                                                    }
                                                    else if (hyList.Count == 2)
                                                    {
                                                        //更新主表
                                                        xkItem = BusinessLogic.bSjxsesccxk.GetModel(currentOperator.yhid, hjItem.EnrollmentId);
                                                        if (xkItem != null)
                                                        {
                                                            //重新获取选项卡
                                                            if (!string.IsNullOrEmpty(hjItem.G6pdResult))
                                                                xkItem.g6pd = Convert.ToDecimal(hjItem.G6pdResult);
                                                            xkItem.g6pd_jg = hjItem.G6pdJudgement;
                                                            if (!string.IsNullOrEmpty(hjItem.PkuResult))
                                                                xkItem.pku = Convert.ToDecimal(hjItem.PkuResult);
                                                            xkItem.pku_jg = hjItem.PkuJudgement;
                                                            if (!string.IsNullOrEmpty(hjItem.ChResult))
                                                                xkItem.ch = Convert.ToDecimal(hjItem.ChResult);
                                                            xkItem.ch_jg = hjItem.ChJudgement;
                                                            if (!string.IsNullOrEmpty(hjItem.CahResult))
                                                                xkItem.cah = Convert.ToDecimal(hjItem.CahResult);
                                                            xkItem.cah_jg = hjItem.CahJudgement;
                                                            xkItem.jcjl = hjItem.DetectionLevel;
                                                            xkItem.jcjl_sj = DateTime.Now;
                                                            xkItem.kyyx = true;
                                                            xkItem.kyyx_qzsj = DateTime.Now;
                                                            sqlist.Add(BusinessLogic.bSjxsesccxk.InsertUpdateSqlForValue(xkItem));
                                                            ListRz.Add(BusinessLogic.bRzsjxsesccxk.WrieteRzSql(xkItem, currentOperator, "update", "采血卡数据更新"));

                                                            if (xkItem.kyyx)
                                                            {
                                                                //***************
                                                                //阳性通知
                                                                //***************
                                                                //获取通知内容，关联账号
                                                                List<DataModels.StaffDictionary> dlItem = BusinessLogic.UnitPersonnelBll.GetModelFilter(currentOperator.yhid, "and ryid='" + EscapeSqlLiteral(currentOperator.ryid) + "'");
                                                                if (dlItem.Count > 0)
                                                                {
                                                                    BusinessLogic.bSjfybjtzxx.tzxxSave(currentOperator, "msg", "sj_xsesc_cxk", xkItem.xkid, xkItem.xm + "为可疑阳性儿,请通知召回复采", "血卡实验结果为可疑阳性需要召回重采", dlItem, sqlist, ListRz);
                                                                }
                                                                //不进行叫回
                                                            }


                                                        }



                                                    }

                                                }
                                                else if (bOxkList.Count > 1)
                                                {
                                                    // Manual path, repeat card, first lab record: a
                                                    // retest record is queued. Unlike the first-card
                                                    // case, it is built from the empty bModelFull rather
                                                    // than from bhItem.
                                                    if (hyList.Count == 1)
                                                    {
                                                        bModelFull = addSyxkList(bModelFull, hjItem.EnrollmentId, xkItem.sybh);

                                                        sqlist.Add(BusinessLogic.bSjxsescsyxk.AddSql(bModelFull));
                                                        ListRz.Add(BusinessLogic.bRzsjxsescsyxk.WrieteRzSql(bModelFull, currentOperator, ActionType.add.ToString(), "实验血卡新增"));

                                                    }
                                                    else if (hyList.Count == 2)
                                                    {

                                                        //更新主表
                                                        xkItem = BusinessLogic.bSjxsesccxk.GetModel(currentOperator.yhid, hjItem.EnrollmentId);
                                                        if (xkItem != null)
                                                        {
                                                            //重新获取选项卡
                                                            if (!string.IsNullOrEmpty(hjItem.G6pdResult))
                                                                xkItem.g6pd = Convert.ToDecimal(hjItem.G6pdResult);
                                                            xkItem.g6pd_jg = hjItem.G6pdJudgement;
                                                            if (!string.IsNullOrEmpty(hjItem.PkuResult))
                                                                xkItem.pku = Convert.ToDecimal(hjItem.PkuResult);
                                                            xkItem.pku_jg = hjItem.PkuJudgement;
                                                            if (!string.IsNullOrEmpty(hjItem.ChResult))
                                                                xkItem.ch = Convert.ToDecimal(hjItem.ChResult);
                                                            xkItem.ch_jg = hjItem.ChJudgement;
                                                            if (!string.IsNullOrEmpty(hjItem.CahResult))
                                                                xkItem.cah = Convert.ToDecimal(hjItem.CahResult);
                                                            xkItem.cah_jg = hjItem.CahJudgement;
                                                            xkItem.jcjl = hjItem.DetectionLevel;
                                                            xkItem.jcjl_sj = DateTime.Now;
                                                            xkItem.kyyx = false;
                                                            if (xkItem.kyyx)
                                                                xkItem.kyyx_qzsj = eroStandComm.DefaultValue.DefaultValueForNullDate;
                                                            xkItem.qzyx = true;
                                                            xkItem.qzyx_qzsj = DateTime.Now;
                                                            sqlist.Add(BusinessLogic.bSjxsesccxk.InsertUpdateSqlForValue(xkItem));
                                                            ListRz.Add(BusinessLogic.bRzsjxsesccxk.WrieteRzSql(xkItem, currentOperator, "update", "采血卡数据更新"));

                                                            if (xkItem.qzyx)
                                                            {
                                                                //***************
                                                                //阳性通知
                                                                //***************
                                                                //获取通知内容，关联账号
                                                                List<DataModels.StaffDictionary> dlItem = BusinessLogic.UnitPersonnelBll.GetModelFilter(currentOperator.yhid, "and ryid='" + EscapeSqlLiteral(currentOperator.ryid) + "'");
                                                                if (dlItem.Count > 0)
                                                                {
                                                                    BusinessLogic.bSjfybjtzxx.tzxxSave(currentOperator, "msg", "sj_xsesc_cxk", xkItem.xkid, xkItem.xm + "确诊阳性", "血卡实验结果确诊阳性", dlItem, sqlist, ListRz);
                                                                }
                                                                //不进行叫回
                                                                #region 阳性儿专案（确认阳性）
                                                                //生成 阳性儿专案
                                                                //生成 在案
                                                                DataModels.sj_xsesc_yxeza zaItem = new DataModels.sj_xsesc_yxeza();
                                                                zaItem.yhid = currentOperator.yhid;
                                                                zaItem.zaid = JDBGeneral.JImportData.GetTableid(currentOperator.dwid);
                                                                zaItem.etid = xkItem.etid;
                                                                zaItem.xm = xkItem.xm;
                                                                zaItem.xb = xkItem.xb;
                                                                zaItem.fq_lxdh = xkItem.fq_lxdh;
                                                                zaItem.mq_lxdh = xkItem.mq_lxdh;
                                                                zaItem.csrq = xkItem.csrq;
                                                                zaItem.csyz = xkItem.csyz;
                                                                zaItem.csyz2 = xkItem.csyz2;
                                                                zaItem.cstz = xkItem.cstz;
                                                                zaItem.dabh = xkItem.sybh;
                                                                zaItem.jtzz_arrdqid = xkItem.jtzz_arrdqid;
                                                                zaItem.jtzz_dqid = xkItem.jtzz_dqid;
                                                                zaItem.jtzz_dqfhmc = xkItem.jtzz_dqfhmc;
                                                                zaItem.jtzz_mx = xkItem.jtzz_mx;
                                                                zaItem.mq_grid = xkItem.mq_grid;
                                                                zaItem.fq_grid = xkItem.fq_grid;
                                                                zaItem.cxdwid = xkItem.cxdwid;
                                                                zaItem.cxdwmc = xkItem.cxdwmc;
                                                                zaItem.cxys = xkItem.cxys;
                                                                zaItem.cxysid = xkItem.cxysid;
                                                                zaItem.cxsj = xkItem.cxsj;
                                                                zaItem.pku = xkItem.pku;
                                                                zaItem.pku_jg = xkItem.pku_jg;
                                                                zaItem.ch = xkItem.ch;
                                                                zaItem.ch_jg = xkItem.ch_jg;
                                                                zaItem.g6pd = xkItem.g6pd;
                                                                zaItem.g6pd_jg = xkItem.g6pd_jg;
                                                                zaItem.cah = xkItem.cah;
                                                                zaItem.cah_jg = xkItem.cah_jg;
                                                                zaItem.jcjl = "确诊阳性";
                                                                zaItem.jcjl_sj = xkItem.jcjl_sj;
                                                                zaItem.jdyyid = currentOperator.dwid;
                                                                zaItem.jdyy = currentOperator.dwmc;
                                                                zaItem.jdrq = DateTime.Now;
                                                                zaItem.jdysid = currentOperator.ryid;
                                                                zaItem.jdys = currentOperator.xm;
                                                                zaItem.ja = false;
                                                                zaItem.dwid = currentOperator.dwid;
                                                                zaItem.zt = (Byte)OperationState.Normal;
                                                                zaItem.last_modified = System.DateTime.Now;
                                                                sqlist.Add(BusinessLogic.bSjxsescyxeza.AddSql(zaItem));

                                                                #endregion
                                                            }


                                                        }

                                                    }
                                                }
                                        }
                                    }

                                }

                            }
                            else
                            { strMsg += xkItem.xm + "已审核数据不能审核!"; }
                        }
                        else
                        {
                            // Only rows reported as "已审核" can be withdrawn. Any other status adds
                            // the "未实验" message.
                            if (hjItem.ReviewStatus == "已审核")
                            {
                                if (bhItem != null)
                                {
                                    // Withdrawal clears the approval stamp. The null-date default
                                    // is written instead of a null value.
                                    bhItem.shsj = DefaultValue.DefaultValueForNullDate;
                                    bhItem.shys = null;
                                    bhItem.shysid = null;
                                    bhItem.last_modified = System.DateTime.Now;
                                    sqlist.Add(BusinessLogic.bSjxsescsyxk.InsertUpdateSqlForValue(bhItem));
                                    ListRz.Add(BusinessLogic.bRzsjxsescsyxk.WrieteRzSql(bhItem, currentOperator, ActionType.qxsh.ToString(), "实验血卡数据取消审核"));

                                    //更新主表
                                    xkItem = BusinessLogic.bSjxsesccxk.GetModel(currentOperator.yhid, hjItem.EnrollmentId);
                                    if (xkItem != null)
                                    {

                                        //重新获取选项卡
                                        xkItem.g6pd = DefaultValue.DefaultValueForDecimal;
                                        xkItem.g6pd_jg = hjItem.G6pdJudgement;
                                        xkItem.pku = DefaultValue.DefaultValueForDecimal;
                                        xkItem.pku_jg = null;
                                        xkItem.ch = DefaultValue.DefaultValueForDecimal;
                                        xkItem.ch_jg = null;
                                        xkItem.cah = DefaultValue.DefaultValueForDecimal;
                                        xkItem.cah_jg = null;
                                        xkItem.jcjl = null;
                                        xkItem.jcjl_sj = DefaultValue.DefaultValueForNullDate;
                                        xkItem.kyyx = false;
                                        xkItem.kyyx_qzsj = DefaultValue.DefaultValueForNullDate;
                                        xkItem.qzyx = false;
                                        xkItem.qzyx_qzsj = DefaultValue.DefaultValueForNullDate;
                                        xkItem.zh = false;
                                        xkItem.zh_djsj = DefaultValue.DefaultValueForNullDate;
                                        sqlist.Add(BusinessLogic.bSjxsesccxk.InsertUpdateSqlForValue(xkItem));
                                        ListRz.Add(BusinessLogic.bRzsjxsesccxk.WrieteRzSql(xkItem, currentOperator, "update", "采血卡数据更新"));

                                    }

                                    // This reads the lab record's own judgements, which withdrawal
                                    // leaves in place. A card that was approved as positive
                                    // therefore still takes this branch.
                                    if (bhItem.g6pd_jg.Contains("阳性") || bhItem.pku_jg.Contains("阳性") || bhItem.ch_jg.Contains("阳性") || bhItem.cah_jg.Contains("阳性"))
                                    {
                                        // As on approval, syyx is changed only after the lab
                                        // record's update SQL was queued.
                                        bhItem.syyx = false;

                                        //进行结果状态处理
                                        //删除阳性儿专案
                                        DataModels.sj_xsesc_yxeza ckZaItem = new DataModels.sj_xsesc_yxeza();
                                        // Only the first open, active case file for the child is
                                        // picked up. If the child has several open files, the
                                        // others stay in place. The table is named through
                                        // DbHelper._FN and the child id is quoted with
                                        // EscapeSqlLiteral.
                                        object oZaid = DbHelper.GetSingle("select top 1 zaid from " + DbHelper._FN + ".dbo.sj_xsesc_yxeza where zt=0 and ja=0 and etid='" + EscapeSqlLiteral(xkItem.etid) + "'");
                                        if (oZaid != null)
                                        {
                                            ckZaItem = BusinessLogic.bSjxsescyxeza.GetModel(currentOperator.yhid, oZaid.ToString());
                                            if (ckZaItem != null)
                                            {
                                                // The file is marked deleted through its status, not
                                                // removed. This keeps it visible to the log entry
                                                // written next.
                                                ckZaItem.zt = (Byte)OperationState.Del;
                                                sqlist.Add(BusinessLogic.bSjxsescyxeza.UpdateSql(ckZaItem));
                                                ListRz.Add(BusinessLogic.bRzsjxsescyxeza.WrieteRzSql(ckZaItem, currentOperator, ActionType.qxsh.ToString(), "取消审核删除阳性儿专案"));
                                            }
                                        }
                                    }
                                }

                            }
                            else { strMsg += xkItem.xm + "未实验数据不能审核!"; }

                        }

                        // The row commits even when strMsg already holds a rejection. The success
                        // text is used only if no row so far has produced a message.
                        string resultMsg = strMsg;
                        if (string.IsNullOrEmpty(resultMsg))
                        {
                            resultMsg = "数据审核成功!";
                        }
                        // Every queued statement for this row (lab record, card, notice, case
                        // file) runs in a single transaction. If nothing was queued, the call is
                        // made with an empty list.
                        DbHelper.ExecuteSqlTran(sqlist);
                        strMsg = resultMsg;
                        strCode = JGeneral.StatusCode._200;
                        // The list is cleared so the next row commits only its own statements.
                        sqlist = new ArrayList();
                        // Log writes run after the commit on a separate task, so a failed log
                        // write cannot undo the data change. Its errors are recorded under
                        // "syxkShCallBack" and are not returned to the caller.
                        Task logTask = new Task(() =>
                        {
                            try
                            {
                                if (ListRz.Count > 0)
                                {
                                    DbHelper.ExecuteSqlTran(ListRz);
                                }
                            }
                            catch (Exception logEx)
                            {
                                BusinessLogic.bRzexcption.WriteExcption("syxkShCallBack", logEx, currentOperator);
                            }
                        });
                        logTask.Start();
                    }
                }

            }
            catch (Exception ex)
            {
                //友好化异常报错信息
                strMsg = JGeneral.JString.ReplaceAll(ex.Message.ToString());
            }
            // The response always carries strCode, strMsg and the current _json content under the
            // key "data".
            return JString.CallBackCode(strCode, strMsg, "data", _json.ToString());
        }

    }
}
