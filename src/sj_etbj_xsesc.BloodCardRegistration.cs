/*
 * Saves a new or edited blood card from the request fields, together with the mother's and
 * father's personal records and, when needed, the experimental card, delivery and unqualified-card
 * records; it also soft-deletes a card. Request values are copied into models, mainly by
 * cxkWriteModel. Each insert or update becomes an SQL string in arrTranSql, and the matching log
 * SQL goes into ListRz. The data list runs as one transaction only when no validation step has put
 * a message in strMsg. The log list runs afterwards on a background task. All methods share the
 * instance fields requst, currentOperator, strCode, strMsg and _json, which together form the
 * response.
 */
using DataModels;
using BusinessLogic;
using eroStandComm;
using JDBGeneral;
using JGeneral;
using Newtonsoft.Json;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.Serialization.Json;
using System.Threading.Tasks;
using System.Web;

namespace AppEtbj
{
    public partial class sj_etbj_xsesc : AppInterFace.XsescInterFace
    {
        #region 血卡登记
        /// <summary>
        /// Runs under one try block, so a conversion or lookup exception at any step ends the save
        /// and only its message is returned. Because nothing runs until ExecuteSqlTran, statements
        /// queued before a later validation failure are dropped along with everything else.
        /// </summary>
        public string xkdjSaveCallBack()
        {
            try
            {
                // True means create and false means edit. The choice rests only on whether the
                // request carries a card id.
                bool boolCzType = false;
                string oldLrysid = null;
                // An empty or missing xkid selects the create path. Any value selects the edit
                // path, which loads that card.
                string xid = requst["xkid"];
                //判断新增还是修改
                string etid = requst["etid"];   //儿童ETID
                // dqxklx is read here but not used anywhere below.
                string dqxklx = requst["dqxklx"];
                if (string.IsNullOrEmpty(xid))
                {
                    boolCzType = true;
                }
                // arrTranSql holds the data SQL that commits together. ListRz holds log SQL that
                // runs separately once the commit has succeeded.
                ArrayList arrTranSql = new ArrayList();
                ArrayList ListRz = new ArrayList();
                // Turns the create/edit flag into the operation keyword that the permission check
                // expects for the sj_xsesc_cxk module.
                string strCzLogType = JString.boolToCzfs(boolCzType);
                //[调用权限模块 用户登录检查/权限检查]为以后功能扩展需求，需要所有功能模块添加判断权限方法
                if (bLoginCzy.AppCheckOperator(currentOperator, "sj_xsesc_cxk", strCzLogType, ref this.strCode, ref this.strMsg))
                {
                    sj_xsesc_cxk xkxx = new sj_xsesc_cxk();
                    // The parent records are built before the card because cxkWriteModel copies
                    // their grid ids into the card.
                    MaternalPersonInfo moxx = new MaternalPersonInfo();
                    FatherInfo faxx = new FatherInfo();
                    UnqualifiedRecord bhgxx = new UnqualifiedRecord();
                    //保存母亲个人信息信息
                    MaternalPersonInfo momExitGrid = grxxFybjExsitGrid(requst["mq_sfz_hm"]);
                    if (momExitGrid != null)
                    {
                        moxx = grxxFybjWriteModel(moxx, momExitGrid.grid);
                        arrTranSql.Add(bSjfybjgrxx.UpdateSql(moxx));
                        ListRz.Add(bRzsjfybjgrxx.WrieteRzSql(moxx, currentOperator, "add", "母亲个人信息更新"));
                    }
                    else
                    {
                        // An empty grid tells grxxFybjWriteModel to build a new record, which is
                        // then queued as an insert.
                        moxx = grxxFybjWriteModel(moxx, "");
                        arrTranSql.Add(bSjfybjgrxx.AddSql(moxx));
                        ListRz.Add(bRzsjfybjgrxx.WrieteRzSql(moxx, currentOperator, "add", "母亲个人信息新增"));
                    }
                    //保存父亲个人信息信息
                    FatherInfo faExitGrid = grxxarFybjExsitGrid(requst["fq_sfz_hm"]);
                    if (faExitGrid != null)
                    {
                        // The father model also receives the finished mother model, so the mother
                        // must be resolved first.
                        faxx = grxxarWriteModel(faxx, faExitGrid.grid, moxx);
                        arrTranSql.Add(bSjfybjgrxxar.UpdateSql(faxx));
                        ListRz.Add(bRzsjfybjgrxxar.WrieteRzSql(faxx, currentOperator, "add", "父亲个人信息更新"));
                    }
                    else
                    {
                        faxx = grxxarWriteModel(faxx, "", moxx);
                        arrTranSql.Add(bSjfybjgrxxar.AddSql(faxx));
                        ListRz.Add(bRzsjfybjgrxxar.WrieteRzSql(faxx, currentOperator, "add", "父亲个人信息新增"));
                    }
                    //新建采血卡信息处理
                    if (boolCzType == true)
                    {
                        xkxx = new sj_xsesc_cxk();
                        // The new card id comes from the operator's unit through GetTableid, the
                        // same generator used for child, delivery and unqualified-record ids.
                        xkxx.xkid = JImportData.GetTableid(currentOperator.dwid);
                        xkxx.yhid = currentOperator.yhid;
                        xkxx.dwid = currentOperator.dwid;
                        xkxx.zt = 0;
                        xkxx.last_modified = DateTime.Now;
                        // Without an etid this is a first card for a new child, so a new child id
                        // is generated. With an etid the card attaches to an existing child, which
                        // the check further down requires for non-initial cards.
                        if (string.IsNullOrEmpty(etid))
                        {
                            xkxx.etid = JDBGeneral.JImportData.GetTableid(currentOperator.dwid);
                            xkxx = cxkWriteModel(xkxx, moxx, faxx);
                        }
                        else
                        {
                            xkxx.etid = etid;
                            xkxx = cxkWriteModel(xkxx, moxx, faxx);
                        }
                        //添加实验血卡信息
                        SystemSetting mx = bDmxtglxtsz.GetModel("30101", currentOperator.yhid);
                        if (mx != null)
                        {
                            if (mx.dqz == "True" || mx.dqz == "true")
                            {
                                sj_xsesc_syxk syxk = new sj_xsesc_syxk();
                                // The experimental card, delivery and delivery-detail rows are
                                // queued only when no experimental card already references this
                                // card id, so the same card never gets two.
                                List<sj_xsesc_syxk> syxkList = bSjxsescsyxk.GetModelFilter(currentOperator.yhid, " and xkid='" + (xkxx.xkid ?? string.Empty).Replace("'", "''") + "'");
                                {
                                    if (!(syxkList.Count > 0))
                                    {
                                        //添加血卡递送信息
                                        sj_xsesc_xkds xkds = new sj_xsesc_xkds();
                                        sj_xsesc_xkds_mx xkdsmx = new sj_xsesc_xkds_mx();
                                        xkds.yhid = currentOperator.yhid;
                                        xkds.dsid = JDBGeneral.JImportData.GetTableid(currentOperator.dwid);
                                        xkds.dsrq = System.DateTime.Now;
                                        xkds.dslx = "接收";
                                        xkds.ds_ysid = currentOperator.ryid;
                                        xkds.ds_ys = currentOperator.xm;
                                        xkds.ds_dwid = currentOperator.dwid;
                                        xkds.ds_dwmc = currentOperator.dwmc;
                                        xkds.ds_ys_lxdh = currentOperator.lxdh;
                                        // Each automatic delivery carries exactly one card, which
                                        // matches the single detail row built below.
                                        xkds.ds_xkzs = 1;
                                        // The delivery number uses the same daily scheme as the
                                        // card number in cxkWriteModel: the two-digit year, month
                                        // and day followed by 1 for the day's first number,
                                        // otherwise the largest matching number plus one. For
                                        // example, if the day prefix is P and the largest stored
                                        // value is P7, the next number is P8.
                                        if (string.IsNullOrEmpty(xkds.ds_dsdh))
                                        {
                                            string time = DateTime.Now.ToString("yyyy");
                                            string mouth = DateTime.Now.ToString("MM");
                                            string day = DateTime.Now.ToString("dd");
                                            string num = time.Substring(time.Length - 2, 2) + mouth + day + "1";
                                            object o = JDBGeneral.DbHelper.GetSingle("select max(CAST(ds_dsdh as bigint)) as num from " + DbHelper._FN + ".dbo.sj_xsesc_xkds where ds_dsdh like '" + time.Substring(time.Length - 2, 2) + mouth + day + "%'");
                                            // Convert.ToInt64 gives 0 for a null or DBNull result,
                                            // so a day with no matching numbers falls through to
                                            // the prefix plus 1.
                                            if (Convert.ToInt64(o) > 0)
                                            {
                                                long num1 = Convert.ToInt64(o);
                                                num1++;
                                                num = num1.ToString();
                                                xkds.ds_dsdh = num;
                                            }
                                            else
                                            {
                                                xkds.ds_dsdh = num;
                                            }
                                        }
                                        xkds.js_dwid = currentOperator.dwid;
                                        xkds.js_dwmc = currentOperator.dwmc;
                                        // js = true and js_status "接收" mark the delivery as
                                        // received at the moment it is created.
                                        xkds.js = true;
                                        xkds.js_ys = currentOperator.xm;
                                        xkds.js_ysid = currentOperator.ryid;
                                        xkds.js_sj = DateTime.Now;
                                        xkds.js_status = "接收";
                                        xkds.js_bzsm = null;
                                        xkds.dwid = currentOperator.dwid;
                                        xkds.zt = 0;
                                        xkds.last_modified = DateTime.Now;
                                        xkdsmx.yhid = currentOperator.yhid;
                                        // The detail row links the delivery (dsid) to this card
                                        // (xkid), and these two ids are the only links between the
                                        // three queued rows.
                                        xkdsmx.dsid = xkds.dsid;
                                        xkdsmx.xkid = xkxx.xkid;
                                        xkdsmx.dwid = currentOperator.dwid;
                                        xkdsmx.zt = 0;
                                        xkdsmx.last_modified = DateTime.Now;
                                        // The experimental card takes its number from the card's
                                        // sybh, so cxkWriteModel must already have run.
                                        syxk = addSyxkList(syxk, xkxx.xkid, xkxx.sybh);

                                        // These rows are queued ahead of the card insert, which is
                                        // added only after validation passes, and all of them
                                        // commit in the same transaction.
                                        arrTranSql.Add(bSjxsescsyxk.AddSql(syxk));
                                        arrTranSql.Add(bSjxsescxkds.AddSql(xkds));
                                        arrTranSql.Add(bSjxsescxkdsmx.AddSql(xkdsmx));

                                        ListRz.Add(bRzsjxsescsyxk.WrieteRzSql(syxk, currentOperator, "add", "实验血卡新增"));
                                        ListRz.Add(bRzsjxsescxkds.WrieteRzSql(xkds, currentOperator, "add", "血卡递送新增"));
                                        ListRz.Add(bRzsjxsescxkdsmx.WrieteRzSql(xkdsmx, currentOperator, "add", "血卡递送明细新增"));
                                    }
                                }
                            }
                        }
                    }
                    else//修改采血卡信息处理
                    {
                        // Edit path: the stored card is loaded, and request values then overwrite
                        // its fields.
                        xkxx = bSjxsesccxk.GetModel(currentOperator.yhid, xid);
                        if (xkxx != null)
                        {
                            // The original entry person is saved before cxkWriteModel replaces
                            // lrysid from the request. The ownership check below compares against
                            // this saved value, not the new one.
                            oldLrysid = xkxx.lrysid;
                            xkxx = cxkWriteModel(xkxx, moxx, faxx);
                            xkxx.xkid = xkxx.xkid;
                            xkxx.yhid = currentOperator.yhid;
                            xkxx.etid = xkxx.etid;
                            xkxx.dwid = xkxx.dwid;
                            // zt = 0 marks an active record. cxkDelete sets it to 1, and the
                            // uniqueness queries count only zt = 0 rows.
                            xkxx.zt = 0;
                            xkxx.last_modified = DateTime.Now;
                        }
                        else
                        {
                            strMsg = "没有找到对应的血卡数据";
                        }
                        sj_xsesc_syxk syxkx = new sj_xsesc_syxk();
                        // Finds the experimental card that belongs to this card, if there is one,
                        // so its number can follow an edited sybh.
                        object syIdObj = DbHelper.GetSingle("select top 1 syid from " + DbHelper._FN + ".dbo.sj_xsesc_syxk where xkid='" + (xkxx.xkid ?? string.Empty).Replace("'", "''") + "'  ");
                        if (syIdObj != null)
                        {
                            syxkx = bSjxsescsyxk.GetModel(currentOperator.yhid, syIdObj.ToString());
                            if (syxkx != null)
                            {
                                syxkx.bh = xkxx.sybh;
                                // ph is sybh without its first six characters. For example, sybh
                                // "ABCDEF123" gives ph "123". sybh needs at least six characters
                                // here, or Substring throws and the outer catch returns that
                                // message.
                                syxkx.ph = xkxx.sybh.Substring(6, xkxx.sybh.Length - 6);
                                arrTranSql.Add(bSjxsescsyxk.UpdateSql(syxkx));
                                ListRz.Add(bRzsjxsescsyxk.WrieteRzSql(syxkx, currentOperator, "update", "实验血卡修改"));
                            }
                        }
                    }
                    // Each failed check overwrites strMsg instead of adding to it, so only the
                    // last failing check in this sequence is reported. Any message, including one
                    // set earlier, stops the final commit.
                    if (string.IsNullOrEmpty(xkxx.xm))
                    {
                        strMsg = "儿童姓名不能为空;";
                    }
                    if (string.IsNullOrEmpty(xkxx.xklx))
                    {
                        strMsg = "血卡类型不能为空;";
                    }
                    if (string.IsNullOrEmpty(xkxx.cxdwid))
                    {
                        strMsg = "采血单位不能为空";
                    }
                    if (xkxx.cxsj == DefaultValue.DefaultValueForNullDate)
                    {
                        strMsg = "采血时间不能为空";
                    }
                    if (string.IsNullOrEmpty(xkxx.xbdx))
                    {
                        strMsg = "血斑大小不能为空";
                    }
                    if (boolCzType == true)
                    {
                        // A new card whose type is anything other than "初采" (initial collection)
                        // must name an existing child through etid.
                        if (!string.IsNullOrEmpty(xkxx.xklx) && xkxx.xklx != "初采" && string.IsNullOrEmpty(etid))
                        {
                            strMsg = "复采及重采血卡,请选择对应已采血的儿童进行采血!";
                        }
                    }
                    //防录入人修改教擦录入
                    if (boolCzType == false)
                    {
                        // An edit is allowed only for the person who originally entered the card.
                        // The comparison uses the value saved before the request could change
                        // lrysid.
                        if (currentOperator.ryid != oldLrysid)
                        {
                            strMsg = "非当前操作员录入数据不能更改！";
                        }
                    }
                    else
                    {
                        //老法程血卡编号单一验证
                        object xkbhObj = DbHelper.GetSingle("select top 1 xkid from " + DbHelper._FN + ".dbo.sj_xsesc_cxk where zt=0 and xkbh='" + (xkxx.xkbh ?? string.Empty).Replace("'", "''") + "'");
                        if (xkbhObj != null)
                        {
                            strMsg = "已有相同血卡编号的数据!";
                        }
                        //老法程血卡类型单一验证
                        object xklxObj = DbHelper.GetSingle("select top 1 xklx from " + DbHelper._FN + ".dbo.sj_xsesc_cxk where zt=0 and xklx='" + (xkxx.xklx ?? string.Empty).Replace("'", "''") + "' and etid='" + (xkxx.etid ?? string.Empty).Replace("'", "''") + "'");
                        if (xklxObj != null)
                        {
                            strMsg = "已有当前选中血卡类型数据存在！";
                        }
                    }
                    // A non-empty unqualified reason in the request triggers the unqualified-card
                    // handling. The existing record is looked up by the request's xkid (xid), not
                    // by the id generated for a new card.
                    if (!string.IsNullOrEmpty(requst["bhgyy"]))
                    {
                        // No active unqualified record for this card means one is inserted.
                        // Otherwise the record named by djid is updated.
                        List<UnqualifiedRecord> itembhgxk = bSjxsescbhgxk.GetModelFilter(currentOperator.yhid, " and zt=0 and xkid='" + (xid ?? string.Empty).Replace("'", "''") + "'");
                        if (itembhgxk.Count == 0)
                        {
                            bhgxx = new UnqualifiedRecord();
                            bhgxx.yhid = currentOperator.yhid;
                            bhgxx.djid = JDBGeneral.JImportData.GetTableid(currentOperator.dwid);
                            bhgxx.xkid = xid;
                            bhgxx.etid = requst["etid"];
                            bhgxx.xm = requst["xm"];
                            bhgxx.xb = requst["xb"];
                            bhgxx.csrq = JString.GMTToLocal(requst["csrq"]);
                            // Optional numbers are converted only when present. Text that is not
                            // numeric throws and ends the whole save.
                            if (!string.IsNullOrEmpty(requst["cstz"])) bhgxx.cstz = Convert.ToDecimal(requst["cstz"]);
                            bhgxx.csyz = requst["csyz"];
                            if (!string.IsNullOrEmpty(requst["csyz2"])) bhgxx.csyz2 = Convert.ToInt32(requst["csyz2"]);
                            bhgxx.xklx = requst["cxzt"];
                            bhgxx.cxsj = JString.GMTToLocal(requst["cxrq"]);
                            // A missing field falls back to the operator's unit, but an empty
                            // string stays empty. In that case the name comes from the operator
                            // instead of from a lookup.
                            bhgxx.cxdwid = requst["cxdwid"] == null ? currentOperator.dwid : requst["cxdwid"];
                            if (!string.IsNullOrEmpty(bhgxx.cxdwid))
                            {
                                bhgxx.cxdwmc = bDmxtgldwdm.GetModel(currentOperator.yhid, bhgxx.cxdwid).mc;
                            }
                            else
                            {
                                bhgxx.cxdwmc = currentOperator.dwmc;
                            }
                            // Same rule for the collecting person: the request value if present,
                            // otherwise the operator, with the name resolved only from a non-empty
                            // id.
                            bhgxx.cxysid = requst["cxysid"] == null ? currentOperator.ryid : requst["cxysid"];
                            if (!string.IsNullOrEmpty(bhgxx.cxysid))
                            {
                                bhgxx.cxys = UnitPersonnelBll.GetModel(currentOperator.yhid, bhgxx.cxysid).xm;
                            }
                            else
                            {
                                bhgxx.cxys = currentOperator.xm;
                            }
                            bhgxx.bhgyy = requst["bhgyy"];
                            bhgxx.djrq = JString.GMTToLocal(requst["djrq"]);
                            bhgxx.djdwid = requst["djdwid"] == null ? currentOperator.dwid : requst["djdwid"];
                            if (!string.IsNullOrEmpty(bhgxx.djdwid))
                            {
                                bhgxx.djdwmc = bDmxtgldwdm.GetModel(currentOperator.yhid, bhgxx.djdwid).mc;
                            }
                            else
                            {
                                bhgxx.djdwmc = currentOperator.dwmc;
                            }
                            bhgxx.djysid = requst["djysid"] == null ? currentOperator.ryid : requst["djysid"];
                            if (!string.IsNullOrEmpty(bhgxx.djysid))
                            {
                                bhgxx.djys = UnitPersonnelBll.GetModel(currentOperator.yhid, bhgxx.djysid).xm;
                            }
                            else
                            {
                                bhgxx.djys = currentOperator.xm;
                            }
                            bhgxx.zt = 0;
                            bhgxx.last_modified = DateTime.Now;
                            if (string.IsNullOrEmpty(bhgxx.bhgyy))
                            {
                                strMsg = "不合格原因不能为空!";
                            }
                            // DefaultValueForNullDate is the value an empty or missing date
                            // becomes, so this check is how a missing registration date is
                            // detected.
                            if (bhgxx.djrq == DefaultValue.DefaultValueForNullDate)
                            {
                                strMsg = "登记日期不能为空!";
                            }
                            // The insert is queued only when no message exists so far, and that
                            // includes messages from the card checks above.
                            if (string.IsNullOrEmpty(strMsg))
                            {
                                arrTranSql.Add(bSjxsescbhgxk.AddSql(bhgxx));
                                ListRz.Add(bRzsjxsescbhgxk.WrieteRzSql(bhgxx, currentOperator, "add", "不合格血卡新增"));
                            }
                        }
                        else
                        {
                            // If djid is absent or not found, bhgxx is still the empty instance
                            // created at the top of the method when it reaches the update below.
                            if (!string.IsNullOrEmpty(requst["djid"]))
                            {
                                bhgxx = bSjxsescbhgxk.GetModel(currentOperator.yhid, requst["djid"]);
                                if (bhgxx != null)
                                {
                                    bhgxx.bhgyy = requst["bhgyy"];
                                    bhgxx.clfs = requst["clfs"];
                                    bhgxx.djrq = JString.GMTToLocal(requst["djrq"]);
                                    bhgxx.djdwid = requst["djdwid"] == null ? currentOperator.dwid : requst["djdwid"];
                                    if (!string.IsNullOrEmpty(bhgxx.djdwid))
                                    {
                                        bhgxx.djdwmc = bDmxtgldwdm.GetModel(currentOperator.yhid, bhgxx.djdwid).mc;
                                    }
                                    else
                                    {
                                        bhgxx.djdwmc = currentOperator.dwmc;
                                    }
                                    bhgxx.djysid = requst["djysid"] == null ? currentOperator.ryid : requst["djysid"];
                                    if (!string.IsNullOrEmpty(bhgxx.djysid))
                                    {
                                        bhgxx.djys = UnitPersonnelBll.GetModel(currentOperator.yhid, bhgxx.djysid).xm;
                                    }
                                    else
                                    {
                                        bhgxx.djys = currentOperator.xm;
                                    }
                                    bhgxx.zt = 0;
                                    bhgxx.last_modified = DateTime.Now;
                                }
                            }
                            // The update is queued only when no message exists so far, the same
                            // rule as the insert branch.
                            if (string.IsNullOrEmpty(strMsg))
                            {
                                arrTranSql.Add(bSjxsescbhgxk.UpdateSql(bhgxx));
                                ListRz.Add(bRzsjxsescbhgxk.WrieteRzSql(bhgxx, currentOperator, "edit", "不合格血卡修改"));
                            }
                        }
                    }
                    // Nothing is written unless every check passed. On failure, strCode and strMsg
                    // go back unchanged except for the message.
                    if (string.IsNullOrEmpty(strMsg))
                    {
                        if (boolCzType == true)
                        {
                            // The card itself is queued last, after the parent, experimental-card,
                            // delivery and unqualified-record statements.
                            arrTranSql.Add(bSjxsesccxk.AddSql(xkxx));
                            ListRz.Add(bRzsjxsesccxk.WrieteRzSql(xkxx, currentOperator, "add", "采血卡新增"));
                        }
                        else
                        {
                            arrTranSql.Add(bSjxsesccxk.UpdateSql(xkxx));
                            ListRz.Add(bRzsjxsesccxk.WrieteRzSql(xkxx, currentOperator, "edit", "采血卡修改"));
                        }
                        // All queued data statements commit or fail together. A failure throws
                        // into the outer catch before the success status is set.
                        DbHelper.ExecuteSqlTran(arrTranSql);
                        this.strCode = StatusCode._200; this.strMsg = "数据提交成功";
                        // The saved card, with its generated ids and numbers, is returned as the
                        // data payload.
                        _json.Append(JsonHelper.SerializeObject(xkxx));
                        arrTranSql = new ArrayList();
                        // Log rows are written after the response, on a separate task. A failure
                        // there is only recorded in the exception log and does not change the
                        // result already returned.
                        var t = new Task(() => {
                            try
                            {
                                if (ListRz.Count > 0)
                                {
                                    DbHelper.ExecuteSqlTran(ListRz);
                                }
                            }
                            catch (Exception REx)
                            {
                                bRzexcption.WriteExcption("xkdjSaveCallBack", REx, this.currentOperator);
                            }
                        });
                        t.Start();
                    }
                }
            }
            catch (Exception ex)
            {
                // The exception message becomes the response message. strCode keeps whatever value
                // it had before the exception.
                this.strMsg = JString.ReplaceAll(ex.Message.ToString());
            }

            // TrimEnd removes a trailing comma from the accumulated JSON before it is wrapped in
            // the callback result.
            return JString.CallBackCode(strCode, strMsg, "data", _json.ToString().TrimEnd(',')); ;
        }

        /// <summary>
        /// 采血卡Model字段写入
        /// </summary>
        /// <param name="_cxk">采血卡实体类</param>
        /// <param name="_grxx">母亲个人信息</param>
        /// <param name="_grxxar">父亲个人信息</param>
        /// <returns></returns>
        public sj_xsesc_cxk cxkWriteModel(sj_xsesc_cxk _cxk, MaternalPersonInfo _grxx, FatherInfo _grxxar)
        {
            // Request values overwrite every field this method sets, on both the create and the
            // edit path. The date fields below keep their current value only when the request
            // omits them.
            _cxk.xm = requst["xm"];
            _cxk.xb = requst["xb"];
            _cxk.fmfs = requst["fmfs"];
            // GMTToLocal converts the client's GMT time text to a local DateTime.
            _cxk.csrq = JString.GMTToLocal(requst["csrq"]);
            _cxk.csyz = requst["csyz"];
            if (!string.IsNullOrEmpty(requst["csyz2"])) _cxk.csyz2 = Convert.ToInt32(requst["csyz2"]);
            if (!string.IsNullOrEmpty(requst["cstz"])) _cxk.cstz = Convert.ToDecimal(requst["cstz"]);
            // A region id from the request is resolved to the stored region, and that record's
            // arrdqid, dqid and display name replace the request value. The address detail is
            // saved only when a region is given.
            _cxk.jtzz_arrdqid = requst["jtzz_arrdqid"];  //行政地区ARR地区编号
            if (!string.IsNullOrEmpty(_cxk.jtzz_arrdqid))
            {
                string dqid = RegionBusiness.GetDqid(_cxk.jtzz_arrdqid);
                AdminRegion jtzz_xzdq = RegionBusiness.GetModel(currentOperator.yhid, dqid);
                if (jtzz_xzdq != null)
                {
                    _cxk.jtzz_arrdqid = jtzz_xzdq.arrdqid;
                    _cxk.jtzz_dqid = jtzz_xzdq.dqid;
                    _cxk.jtzz_dqfhmc = jtzz_xzdq.dqfhmc;
                }
                _cxk.jtzz_mx = requst["jtzz_mx"];
            }
            // The parent grid ids link the card to the records saved just before, which is why the
            // parents are written first.
            _cxk.mq_grid = _grxx.grid; //母亲个人档案编号
            _cxk.mq_lxdh = requst["mq_lxdh"];  //母亲联系电话
            _cxk.fq_grid = _grxxar.grid;  //父亲个人档案编号
            _cxk.fq_lxdh = requst["fq_lxdh"];  //父亲联系电话
            _cxk.xklx = requst["xklx"];
            _cxk.xkbh = requst["xkbh"];
            //自增血卡编号
            if (string.IsNullOrEmpty(_cxk.xkbh))
            {

                string time = DateTime.Now.ToString("yyyy");
                string mouth = DateTime.Now.ToString("MM");
                string day = DateTime.Now.ToString("dd");
                string num = time.Substring(time.Length - 2, 2) + mouth + day + "1";
                // The cast to bigint compares the numbers as integers, so a value that grows past
                // nine after the prefix still sorts correctly.
                object o = JDBGeneral.DbHelper.GetSingle("select max(CAST(xkbh as bigint)) as num from " + DbHelper._FN + ".dbo.sj_xsesc_cxk where xkbh like '" + time.Substring(time.Length - 2, 2) + mouth + day + "%'");
                if (Convert.ToInt64(o) > 0)
                {
                    long num1 = Convert.ToInt64(o);
                    num1++;
                    num = num1.ToString();
                    _cxk.xkbh = num;
                }
                else
                {
                    _cxk.xkbh = num;
                }
            }

            _cxk.sybh = requst["sybh"];
            _cxk.scbh = requst["scbh"]; ;
            // Only the exact text "有" gives true. Any other value, or none, gives false. The same
            // pattern with "有" or "是" is used for the other flags below.
            _cxk.mqjk = (requst["mqjk"] == "有" ? 1 : 0) == 1;
            _cxk.czn = (requst["czn"] == "是" ? 1 : 0) == 1;
            _cxk.fylx = requst["fylx"];
            // A missing fee is stored as DefaultValueForDecimal, not left unchanged.
            if (!string.IsNullOrEmpty(requst["fyje"])) _cxk.fyje = Convert.ToDecimal(requst["fyje"]); else _cxk.fyje = DefaultValue.DefaultValueForDecimal;
            // A missing collecting unit falls back to the operator's unit. The name lookup runs
            // only when the resulting id is not empty.
            _cxk.cxdwid = requst["cxdwid"] == null ? currentOperator.dwid : Convert.ToString(requst["cxdwid"]);
            if (!string.IsNullOrEmpty(_cxk.cxdwid))
            {
                _cxk.cxdwmc = bDmxtgldwdm.GetModel(currentOperator.yhid, requst["cxdwid"]).mc;
            }
            else
            {
                _cxk.cxdwmc = currentOperator.dwmc;
            }
            _cxk.cxysid = requst["cxysid"] == null ? currentOperator.ryid : Convert.ToString(requst["cxysid"]);
            if (!string.IsNullOrEmpty(_cxk.cxysid))
            {
                _cxk.cxys = UnitPersonnelBll.GetModel(currentOperator.yhid, requst["cxysid"]).xm;
            }
            else
            {
                _cxk.cxys = currentOperator.xm;
            }
            // A missing collection time keeps the card's current value: the stored one on edit,
            // and on create the model's initial value, which the null-date check later rejects.
            _cxk.cxsj = requst["cxsj"] == null ? _cxk.cxsj : JString.GMTToLocal(requst["cxsj"]);
            // The entry person comes from the request or defaults to the operator. On edit this
            // can change lrysid, but the ownership check still uses the old value.
            _cxk.lrysid = requst["lrysid"] == null ? currentOperator.ryid : Convert.ToString(requst["lrysid"]);
            if (!string.IsNullOrEmpty(_cxk.lrysid))
            {
                _cxk.lrys = UnitPersonnelBll.GetModel(currentOperator.yhid, _cxk.lrysid).xm;
            }
            else
            {
                _cxk.lrys = currentOperator.xm;
            }
            // The entry date is reset to now on every call, including edits.
            _cxk.lrrq = DateTime.Now;
            // Screening values are parsed only when present, and each result text is copied as it
            // is.
            if (!string.IsNullOrEmpty(requst["xbgs"])) _cxk.xbgs = Convert.ToInt32(requst["xbgs"]);
            _cxk.xbdx = requst["xbdx"];
            if (!string.IsNullOrEmpty(requst["pku"])) _cxk.pku = Convert.ToDecimal(requst["pku"]);
            _cxk.pku_jg = requst["pku_jg"];
            if (!string.IsNullOrEmpty(requst["ch"])) _cxk.ch = Convert.ToDecimal(requst["ch"]);
            _cxk.ch_jg = requst["ch_jg"];
            if (!string.IsNullOrEmpty(requst["g6pd"])) _cxk.g6pd = Convert.ToDecimal(requst["g6pd"]);
            _cxk.g6pd_jg = requst["g6pd_jg"];
            if (!string.IsNullOrEmpty(requst["cah"])) _cxk.cah = Convert.ToDecimal(requst["cah"]);
            _cxk.cah_jg = requst["cah_jg"];
            _cxk.jcjl = requst["jcjl"];
            _cxk.jcjl_sj = requst["jcjl_sj"] == null ? _cxk.jcjl_sj : JString.GMTToLocal(requst["jcjl_sj"]);
            _cxk.kyyx = (requst["kyyx"] == "有" ? 1 : 0) == 1;
            _cxk.kyyx_qzsj = requst["kyyx_qzsj"] == null ? _cxk.kyyx_qzsj : JString.GMTToLocal(requst["kyyx_qzsj"]);
            _cxk.zh = (requst["zh"] == "有" ? 1 : 0) == 1;
            _cxk.zh_djsj = requst["zh_djsj"] == null ? _cxk.zh_djsj : JString.GMTToLocal(requst["zh_djsj"]);
            _cxk.zh_dybid = requst["zh_dybid"];
            _cxk.zh_dyb = requst["zh_dyb"];
            _cxk.zh_suc = (requst["zh_suc"] == "是" ? 1 : 0) == 1;
            _cxk.qzyx = (requst["qzyx"] == "是" ? 1 : 0) == 1;
            _cxk.qzyx_qzsj = requst["qzyx_qzsj"] == null ? _cxk.qzyx_qzsj : JString.GMTToLocal(requst["qzyx_qzsj"]);
            return _cxk;
        }
        //筛查编号规则：单位编号+“-”+年度+“-”+四位序号（按单位递增，每年1月1日从0001开始）
        private string GenerateSpecimenCode()
        {
            string et_scbh = string.Empty;
            object o = null;
            DateTime systime = DateTime.Now;
            systime = systime.Date;
            if (systime.ToString("yyyy-MM-dd").Substring(5, 5) != "01-01")
            {
                // Reads the last four characters of the unit's largest active scbh, compared as
                // text.
                o = DbHelper.GetSingle("select right(max(scbh),4) as scbh from " + DbHelper._FN + ".dbo.sj_xsesc_cxk where dwid='" + currentOperator.dwid + "' and zt=0");
            }
            // The "----" comparison sends that value to the 0001 branch instead of through
            // Convert.ToInt32.
            if (o != null && o.ToString() != "----")
            {
                // Example: a tail of "0042" becomes 42, then 43, then "0043", giving
                // unitid-year-0043. A value of 10000 or more keeps all its digits.
                int max=Convert.ToInt32(o);
                string str = string.Empty;
                max++;
                if (max.ToString().Length == 1)
                {
                    str = "000" + max;
                }
                else if (max.ToString().Length == 2)
                {
                    str = "00" + max;
                }
                else if (max.ToString().Length == 3)
                {
                    str = "0" + max;
                }
                else
                {
                    str = max.ToString();
                }
                systime = DateTime.Now;
                et_scbh = currentOperator.dwid + "-" + systime.Year.ToString()+ "-" + str;
            }
            else
            {
                systime = DateTime.Now;
                et_scbh = currentOperator.dwid + "-" + systime.Year.ToString() + "-0001";
            }
            return et_scbh;
        }
        /// <summary>
        /// 采血卡信息删除
        /// </summary>
        public string cxkDelete()
        {
            // Deletion is soft: the card's zt becomes 1 and no row is removed.
            ArrayList arrTranSql = new ArrayList();
            ArrayList ListRz = new ArrayList();
            string xkid = requst["xkid"];
            // An empty xkid returns the not-found message without any permission check.
            if (string.IsNullOrEmpty(xkid))
            {
                strMsg = "没有找到对应的血卡记录";
            }
            else
            {
                if (bLoginCzy.AppCheckOperator(currentOperator, "sj_xsesc_cxk", "delete", ref strCode, ref strMsg))
                {
                    sj_xsesc_cxk gkxx = bSjxsesccxk.GetModel(currentOperator.yhid, requst["xkid"]);
                    if (gkxx != null)
                    {
                        // Only the person who entered the card can delete it.
                        if (gkxx.lrysid != currentOperator.ryid)
                        {
                            strMsg = "非当前操作员录入数据不能删除";
                        }
                        else
                        {
                            // The log SQL is built before zt changes, so the log records the card
                            // as it was before deletion.
                            ListRz.Add(bRzsjxsesccxk.WrieteRzSql(gkxx, currentOperator, "delete ", "采血卡记录删除"));
                            gkxx.zt = 1;
                            gkxx.last_modified = DateTime.Now;
                            arrTranSql.Add(bSjxsesccxk.UpdateSql(gkxx));
                        }
                        if (string.IsNullOrEmpty(strMsg))
                        {
                            DbHelper.ExecuteSqlTran(arrTranSql);
                            this.strCode = StatusCode._200; this.strMsg = "数据删除成功";
                            // As in the save method, log rows are written on a background task
                            // after the update has committed, and failures go only to the
                            // exception log.
                            var t = new Task(() =>
                            {
                                try
                                {
                                    if (ListRz.Count > 0)
                                    {
                                        DbHelper.ExecuteSqlTran(ListRz);
                                    }
                                }
                                catch (Exception REx)
                                {
                                    bRzexcption.WriteExcption("delete", REx, this.currentOperator);
                                }
                            });
                            t.Start();
                        }
                    }
                    else
                    {
                        strMsg = "没有找到对应的血卡记录";
                    }
                }
            }
            return JString.CallBackCode(strCode, strMsg, "data", _json.ToString().TrimEnd(','));
        }
        #endregion
    }
}
