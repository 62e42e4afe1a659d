/*
 * Builds case records from a child health checkup and serves two appointment endpoints for the
 * mobile client. WriteGwysModel scans the checkup's jbsj, tgfypj and xss_pj text for fixed
 * keywords. It then either reuses an open sj_etbj_gweza record or fills a new HighRiskCase, and
 * adds one HighRiskCaseFactor per factor not yet recorded. WriteModel(list, checkup) groups the
 * same keywords into categories and calls WriteModel(lb, zays, checkup), which loads the open
 * sj_etbj_zae row for that category or creates one numbered by getZabh and getCHN. yytzInit
 * returns a saved appointment for a dyb/dybid pair or a default one, and yytzSaveCallBack inserts
 * or updates an AppointmentNotice; both report through the shared strCode, strMsg and _json
 * fields.
 */
namespace AppEtbj
{
    #region << 命名空间引用 >>

    using System;
    using System.Collections;
    using System.Collections.Generic;
    using System.Web;

    using BusinessLogic;
    using DataModels;

    using Newtonsoft.Json;
    using Newtonsoft.Json.Linq;

    using JGeneral;
    using JDBGeneral;
    using System.Data;

    #endregion

    /// <summary>
    /// 儿童健康检查
    /// </summary>
    public partial class ChildHealthHandler
    {

        #region << 共用方法 >>

        #region << 挂危因素登记 >>

        /// <summary>
        /// 挂危因素登记
        /// </summary>
        /// <param name="list">挂危因素表</param>
        private HighRiskCase WriteGwysModel(List<HighRiskCaseFactor> list, HealthCheckup _jkjc, out bool gwedaExist)
        {
            // Stays blank both when no factor matches and when an open record already exists, so
            // callers tell these apart by gwedaExist and by the list, not by the model.
            HighRiskCase model = new HighRiskCase();
            gwedaExist = false;
            // Cleared first so factors from an earlier call never leak into this checkup's list.
            list.Clear();
            // Matched names are joined with commas in the order of the checks below, e.g. tgfypj
            // containing 低体重 plus jbsj containing 肥胖 gives "低体重,肥胖," before trimming.
            string gwys = string.Empty;

            #region 危险因素拼接

            // 营养不良: 基本情况 or 体格发育评价
            if (_jkjc.jbsj.Contains("营养不良") || _jkjc.tgfypj.Contains("营养不良"))
            {
                gwys += "营养不良,";
            }

            // 低体重: 体格发育评价
            if (_jkjc.tgfypj.Contains("低体重"))
            {
                gwys += "低体重,";
            }

            // 生长迟缓: 体格发育评价
            if (_jkjc.tgfypj.Contains("生长迟缓"))
            {
                gwys += "生长迟缓,";
            }

            // 消瘦: 体格发育评价
            if (_jkjc.tgfypj.Contains("消瘦"))
            {
                gwys += "消瘦,";
            }

            // 肥胖: 基本情况 or 体格发育评价
            if (_jkjc.jbsj.Contains("肥胖") || _jkjc.tgfypj.Contains("肥胖"))
            {
                gwys += "肥胖,";
            }

            // 佝偻病
            if (_jkjc.jbsj.Contains("佝偻病"))
            {
                gwys += "佝偻病,";
            }

            // 贫血
            if (_jkjc.jbsj.Contains("贫血"))
            {
                // Unlike the other checks, anaemia contributes the xss_pj text itself, so the
                // factor name is whatever that field holds.
                gwys += _jkjc.xss_pj + ",";
            }

            // 先天畸形
            if (_jkjc.jbsj.Contains("先天畸形"))
            {
                gwys += "先天畸形,";
            }

            // 心血管疾病
            if (_jkjc.jbsj.Contains("心血管疾病"))
            {
                gwys += "心血管疾病,";
            }

            // Removing the trailing comma keeps Split below from producing an empty last entry.
            gwys = gwys.TrimEnd(',');

            #endregion

            if (!string.IsNullOrEmpty(gwys))
            {
                string gwzaId = string.Empty;
                // Only an open record (zt=0, ja=0) counts; if several exist, whichever row top 1
                // returns is reused.
                object o = DbHelper.GetSingle("select top 1 gwezaid from " + DbHelper._ET + ".dbo.sj_etbj_gweza where etid='" + EscapeSqlText(_jkjc.etid) + "' and zt=0 and ja=0");
                if (o != null)
                {
                    gwedaExist = true;
                    gwzaId = o.ToString();
                }

                #region 高危档案主表赋值

                // A new record is filled only when none is open, stamped with the current
                // operator's unit, name and level, and its new id becomes gwzaId so every factor
                // links to it.
                if (!gwedaExist)
                {
                    model.yhid = currentOperator.yhid;
                    model.gwezaid = JImportData.GetTableid(currentOperator.dwid);
                    model.etid = _jkjc.etid;
                    model.zabh = string.Empty;
                    model.ly = "健康体检";
                    model.jdrq = _jkjc.rq;
                    model.nl = _jkjc.nl;
                    model.yl = _jkjc.yl;
                    model.sznl = _jkjc.sznl;
                    model.zdpd = true;
                    model.gwlb = "I类";
                    model.dyb = "sj_etbj_jkjc";
                    model.dybid = _jkjc.tjid;
                    model.jddwid = currentOperator.dwid;
                    model.jddwmc = currentOperator.dwmc;
                    model.jdys = currentOperator.xm;
                    model.zhg = "存在";
                    model.zg = false;
                    model.ja = false;
                    model.dqgljb = currentOperator.czyjb;
                    model.dqgljgid = currentOperator.dwid;
                    model.dqgljgmc = currentOperator.dwmc;
                    model.old_gljb = currentOperator.czyjb;
                    model.old_gljgid = currentOperator.dwid;
                    model.glys = currentOperator.xm;
                    model.zt = 0;
                    model.dwid = currentOperator.dwid;
                    model.cjrq = DateTime.Now;
                    model.cjczyxm = currentOperator.xm;
                    model.last_modified = DateTime.Now;

                    model.wyfs = _jkjc.wyfs;

                    gwzaId = model.gwezaid;
                }

                #endregion

                #region 高危因素

                // dbyslb stays empty for a new record, so every factor is added; for an existing
                // one it holds the factors already on file, prefixed with a full-width comma.
                string dbyslb = string.Empty;
                // Factor sequence numbers start at 1 on a new record.
                byte fxcs = 1;
                if (gwedaExist == true)
                {
                    // 已存在的高危因素
                    object gwysid = JDBGeneral.DbHelper.GetSingle("select " + DbHelper._ET + ".dbo.[etbj_getgwys_exists]('" + EscapeSqlText(_jkjc.etid) + "')");
                    if (gwysid != null)
                    {
                        dbyslb = "，" + gwysid.ToString();
                    }

                    // 发现次数
                    o = DbHelper.GetSingle("select MAX(xh) from " + DbHelper._ET + ".dbo.sj_etbj_gweza_gwys where gwezaid='" + gwzaId + "' and zt=0");
                    if (o != null)
                    {
                        fxcs = Convert.ToByte(o);
                        fxcs++;
                    }
                }

                // 高危因素赋值
                string[] gwysArray = gwys.Split(',');
                if (gwysArray != null && gwysArray.Length > 0)
                {
                    for (int i = 0; i < gwysArray.Length; i++)
                    {
                        // The test looks for a full-width comma followed by the name, so a factor
                        // already on file is skipped and only new ones are appended.
                        if (!dbyslb.Contains("，" + gwysArray[i]))
                        {
                            // xh = fxcs++ assigns and then increments, so factors added in one
                            // call get consecutive numbers, e.g. 4 and 5.
                            var gwzaGwysModel = new HighRiskCaseFactor()
                            {
                                yhid = this.currentOperator.yhid,
                                sjid = JDBGeneral.JImportData.GetTableid(this.currentOperator.dwid),
                                gwezaid = gwzaId,
                                xh = fxcs++,
                                yslb = "I类",
                                gwys = gwysArray[i],
                                fxsj = _jkjc.rq,
                                fxdwid = _jkjc.jcdwid,
                                fxdwmc = _jkjc.jcdwmc,
                                fxys = _jkjc.jcys,
                                ly = "健康体检",
                                dyb = "sj_etbj_jkjc",
                                dybid = _jkjc.tjid,
                                ja = false,
                                zhg = "存在",
                                zt = 0,
                                dwid = this.currentOperator.dwid,
                                last_modified = DateTime.Now
                            };
                            list.Add(gwzaGwysModel);
                        }
                    }
                }

                #endregion
            }

            return model;
        }

        #endregion

        #region << 11 重点人群登记 针对重点人群（包括尿素贫血儿、肥胖儿、佝偻病儿、先天性畸形）>>

        /// <summary>
        /// 重点人群登记
        /// </summary>
        /// <param name="list">重点人群表</param>
        private void WriteModel(List<CaseRecord> list, HealthCheckup _jkjc)
        {
            // Cleared so the list holds only the records built for this checkup.
            list.Clear();
            // The four growth findings share one yybl record, joined with "；" and keeping the
            // trailing separator, e.g. 营养不良 and 消瘦 give "营养不良；消瘦；".
            string zays = string.Empty;
            CaseRecord model = new CaseRecord();

            // 营养不良: 基本情况 or 体格发育评价
            if (_jkjc.jbsj.Contains("营养不良") || _jkjc.tgfypj.Contains("营养不良"))
            {
                zays += "营养不良；";
            }

            // 低体重: 体格发育评价
            if (_jkjc.tgfypj.Contains("低体重"))
            {
                zays += "低体重；";
            }

            // 生长迟缓: 体格发育评价
            if (_jkjc.tgfypj.Contains("生长迟缓"))
            {
                zays += "生长迟缓；";
            }

            // 消瘦: 体格发育评价
            if (_jkjc.tgfypj.Contains("消瘦"))
            {
                zays += "消瘦；";
            }

            // Each later category overwrites zays rather than appending, so every record carries
            // only its own finding.
            if (!string.IsNullOrEmpty(zays))
            {
                model = WriteModel("yybl", zays, _jkjc);
                if (model != null)
                {
                    list.Add(model);
                }
            }

            // 肥胖: 基本情况 or 体格发育评价
            if (_jkjc.jbsj.Contains("肥胖") || _jkjc.tgfypj.Contains("肥胖"))
            {
                zays = "肥胖";
                model = WriteModel("fpe", zays, _jkjc);
                if (model != null)
                {
                    list.Add(model);
                }
            }

            // 佝偻病
            if (_jkjc.jbsj.Contains("佝偻病"))
            {
                zays = "佝偻病";
                model = WriteModel("glb", zays, _jkjc);
                if (model != null)
                {
                    list.Add(model);
                }
            }

            // 贫血
            if (_jkjc.xss_pj.Contains("贫血"))
            {
                zays = _jkjc.xss_pj;
                model = WriteModel("px", zays, _jkjc);
                if (model != null)
                {
                    list.Add(model);
                }
            }

            // 先天畸形
            if (_jkjc.jbsj.Contains("先天畸形"))
            {
                // When both 先天畸形 and 心血管疾病 are present they go into one jxe record; the check
                // below excludes that case, so at most one jxe record is built per call.
                zays = "先天畸形";
                if (_jkjc.jbsj.Contains("心血管疾病"))
                {
                    zays += "；心血管疾病";
                }
                model = WriteModel("jxe", zays, _jkjc);
                if (model != null)
                {
                    list.Add(model);
                }
            }

            // 心血管疾病
            if (_jkjc.jbsj.Contains("心血管疾病") && !_jkjc.jbsj.Contains("先天畸形"))
            {
                zays = "心血管疾病";
                model = WriteModel("jxe", zays, _jkjc);
                if (model != null)
                {
                    list.Add(model);
                }
            }
        }

        /// <summary>
        /// Returns null only when lb or zays is empty; otherwise it either refreshes the open
        /// record for this child and category or builds a new one, and in both cases writes the
        /// finding, height and weight.
        /// </summary>
        private CaseRecord WriteModel(string lb, string zays, HealthCheckup jkjc)
        {
            CaseRecord model = null;
            if (!string.IsNullOrEmpty(lb) && !string.IsNullOrEmpty(zays))
            {
                // An open record here must have zt=0, ja=0 and zg=0; the category code selects
                // which of the child's records is reused.
                object o = DbHelper.GetSingle("select top 1 zaid from " + DbHelper._ET + ".dbo.sj_etbj_zae where etid='" + EscapeSqlText(jkjc.etid) + "' and lb='" + lb + "' and zt=0 and ja=0 and zg=0");
                if (o != null)
                {
                    // An existing record keeps its creation data; only the update stamp, jqid and
                    // tb_ysc are reset.
                    model = BusinessLogic.bSjetbjzae.GetModel(this.currentOperator.yhid, o.ToString());
                    model.gxczyxm = currentOperator.xm;
                    model.gxrq = DateTime.Now;
                    model.last_modified = DateTime.Now;
                    model.jqid = jkjc.jqid;
                    model.tb_ysc = false;
                }
                else
                {
                    model = new CaseRecord();
                    // The child record supplies only bxhj, which is "是" when hjfl is "户籍" and "否"
                    // otherwise.
                    ChildRecord xse = ChildInfoBusiness.GetModel(this.currentOperator.yhid, jkjc.etid);
                    model.zaid = JDBGeneral.JImportData.GetTableid(this.currentOperator.dwid);
                    model.yhid = currentOperator.yhid;
                    model.etid = jkjc.etid;
                    // The number prefix is the first character of the category's Chinese name,
                    // e.g. "fpe" gives "肥".
                    model.zabh = getZabh(JDBGeneral.DbHelper._ET + ".dbo.sj_etbj_zae", getCHN(lb, true));
                    model.ly = "健康体检";
                    model.bxhj = xse.hjfl == "户籍" ? "是" : "否";
                    model.jdrq = DateTime.Now;
                    model.nl = jkjc.nl;
                    // yl is narrowed to short by an explicit cast.
                    model.yl = (short)jkjc.yl;
                    model.sznl = jkjc.sznl;
                    model.zdpd = true;
                    model.tjid = jkjc.tjid;
                    model.jdyyid = jkjc.jcdwid;
                    model.jdyymc = jkjc.jcdwmc;
                    model.jdys = jkjc.jcys;
                    model.lb = lb;
                    model.lbmc = getCHN(lb, false);
                    model.zt = 0;
                    model.dwid = currentOperator.dwid;
                    model.last_modified = DateTime.Now;
                    model.cjczyid = currentOperator.czyid;
                    model.cjczyxm = currentOperator.xm;
                    model.cjrq = DateTime.Now;
                }

                #region 儿童生长发育问题

                // Applied to both reused and new records, so the latest checkup's findings and
                // measurements replace the stored ones.
                model.zays = zays;
                model.sg = jkjc.sc;
                model.tz = jkjc.tz;

                #endregion
            }
            return model;
        }

        /// <summary>
        /// 获取重点人群编号
        /// </summary>
        /// <param name="tablename"></param>
        /// <param name="lb"></param>
        /// <returns></returns>
        private string getZabh(string tablename, string lb)
        {
            object o = null;
            string zabh = string.Empty;
            // Numbers have the form prefix + operator unit id + current year + four digits; the
            // highest existing number sharing that stem is fetched.
            o = JDBGeneral.DbHelper.GetSingle("select max(zabh) from " + tablename + " where zabh like '" + lb + currentOperator.dwid + Convert.ToString(System.DateTime.Now.Year) + "%'");
            if (o != null)
            {
                // The last four characters are parsed and incremented, e.g. a maximum ending
                // "0041" yields "0042"; past 9999 PadLeft does not truncate, so the sequence grows
                // to five digits.
                string _OldCode = Convert.ToString(o).Substring(Convert.ToString(o).Length - 4, 4);
                int _OldId = Convert.ToInt32(_OldCode);
                string _NewCode = string.Empty;
                _OldId++;
                _NewCode = _OldId.ToString().PadLeft(4, '0');
                zabh = lb + currentOperator.dwid + Convert.ToString(System.DateTime.Now.Year) + _NewCode;
            }
            else
            {
                // With no number yet for this stem and year, the sequence starts at "0001".
                zabh = lb + currentOperator.dwid + Convert.ToString(System.DateTime.Now.Year) + "0001";
            }
            return zabh;
        }

        /// <summary>
        /// Maps a category code to its Chinese name; an unknown code is passed through unchanged,
        /// and shorted keeps only the first character.
        /// </summary>
        private string getCHN(string lb, bool shorted)
        {
            string zabh = "";
            switch (lb)
            {
                case "yybl":
                    zabh = "营养不良";
                    break;
                case "fpe":
                    zabh = "肥胖儿";
                    break;
                case "glb":
                    zabh = "佝偻病";
                    break;
                case "px":
                    zabh = "贫血儿";
                    break;
                case "jxe":
                    zabh = "畸形儿";
                    break;
                default:
                    zabh = lb;
                    break;
            }
            if (shorted)
            {
                zabh = zabh.Substring(0, 1);
            }
            return zabh;
        }

        #endregion

        #endregion

        /**********************************************
         * 方法名称：yytzInit
         * 方法功能：移动端预约页面 - ajax初始化预约信息
         * 参数说明：requst["dyb"]- 表
                     requst["dybid"]- 定义表的id,
                     requst["yyfl"] - 传入过来的yyfl的值,
                     requst["yyrq"]- 传入过来的预约日期
        * 返回结果：json字符串，包含状态码，提示信息，及数据值
        * **********************************************/
        public string yytzInit()
        {
            string dyb = requst["dyb"];
            string dybid = requst["dybid"];
            string daid = requst["daid"];
            string etid = requst["etid"];
            string yyfl = requst["yyfl"];
            string yyrq = requst["yyrq"];

            try
            {
                // A saved appointment for this dyb/dybid pair takes priority; it is serialised as
                // the response object, and its active list items, joined to active dm_xtgl_yzdm
                // rows by yzid and dwid, become dataSource.
                List<VaccineAppointmentNotice> dc = BusinessLogic.bSjfybjyytz.GetModelFilter(currentOperator.yhid, " and dyb='" + EscapeSqlText(dyb) + "' and dybid='" + EscapeSqlText(dybid) + "'");
                JObject smodel = new JObject();
                JArray ja = new JArray();
                DataTable dt = new DataTable();
                if (dc.Count > 0)
                {
                    smodel = JObject.Parse(JsonHelper.SerializeObject(dc[0]));
                    dt = DbHelper.Query("select yyqd.sjid as [key],yyqd.bzsm,yzdm.* from " + DbHelper._ET + ".dbo.sj_fybj_yytz_yyqd yyqd inner join " + DbHelper._DM + ".dbo.dm_xtgl_yzdm yzdm on yyqd.yzid = yzdm.yzid and yyqd.dwid = yzdm.dwid where yyqd.zt = 0 and yzdm.zt = 0 and yyqd.yyid = '" + dc[0].yyid + "'").Tables[0];
                    if (dt.Rows.Count > 0)
                    {
                        ja = JArray.Parse(JsonHelper.SerializeObject(dt));
                    }
                }
                else
                {
                    // _day is never changed below, so the default response always sends day as 0.
                    int _day = 0;
                    String _yznl = string.Empty;
                    String _yz = "";
                    String _nl = string.Empty;
                    int _yl = 0;
                    string ryq = null;
                    // Convert.ToDateTime returns DateTime.MinValue for a null string and throws on
                    // unparseable text, which the catch turns into the message.
                    DateTime _yyrq = Convert.ToDateTime(yyrq);
                    // Only sj_etbj_jkjc gets age-based defaults; any other dyb returns an empty
                    // dataSource and empty interval fields.
                    if (dyb == "sj_etbj_jkjc")
                    {
                        HealthCheckup jkjc = BusinessLogic.ChildCheckBusiness.GetModel(currentOperator.yhid, dybid);//检查对象-儿童健康检查
                        VisitRecord jzjl = BusinessLogic.bSjfybjjzjl.GetModel(currentOperator.yhid, dybid);

                        if (jkjc != null)
                        {
                            // yyrq_jgts takes the result of the "day" call, while _nl from the
                            // "yl" call feeds both yyrq_sd_value and the proc_pub_yysdqd lookup;
                            // when the checkup is not found both stay empty.
                            JString.GetYzNlYl("day", jkjc.rq, _yyrq, ref _yznl, ref _yl, ref ryq);
                            _yz = _yznl;
                            JString.GetYzNlYl("yl", jkjc.rq, _yyrq, ref _nl, ref _yl, ref ryq);
                        }
                        smodel.Add("yyrq_sd_value", _nl);

                        dt = DbHelper.Query("exec " + DbHelper._ET + ".dbo.proc_pub_yysdqd '" + EscapeSqlText(yyfl) + "','" + currentOperator.dwid + "','" + _nl + "','月'").Tables[0];
                        if (dt.Rows.Count > 0)
                        {
                            ja = JArray.Parse(JsonHelper.SerializeObject(dt));
                        }
                    }
                    dt.Dispose();

                    smodel.Add("yyrq", _yyrq);
                    smodel.Add("yyrq_sj", "AM");
                    string[] array = new string[] { "0", "1", "2", "3", "4", "5", "6" };
                    // The weekday number indexes a table of the same digits, so Sunday gives "0"
                    // and e.g. Wednesday gives "3".
                    string _week = array[Convert.ToInt32(((int)_yyrq.DayOfWeek).ToString("d"))].ToString();
                    smodel.Add("yyrq_xqi", _week);
                    smodel.Add("yyrq_jgts", _yz);
                    smodel.Add("day", _day);

                    smodel.Add("wxts", "按时进行儿童健康检查");
                    smodel.Add("xxtx", true);
                    smodel.Add("dyb", dyb);
                    smodel.Add("dybid", dybid);
                }

                // These keys are added on both paths; etid falls back to daid when the request's
                // etid is empty.
                smodel.Add("dataSource", ja);
                smodel.Add("tjid", dybid);
                smodel.Add("etid", String.IsNullOrEmpty(etid) ? daid : etid);

                _json.Append(JsonHelper.SerializeObject(smodel));
                // strCode is set only on success; on an exception it keeps whatever value it
                // already held.
                strCode = StatusCode._200;
                strMsg = "数据初始化完成";
            }
            catch (Exception ex)
            {
                strMsg = JString.ReplaceAll(ex.Message.ToString());
            }

            // Trailing commas are stripped from _json before the payload is wrapped with the
            // status code and message.
            return JString.CallBackCode(strCode, strMsg, "data", _json.ToString().TrimEnd(','));
        }

        /**********************************************
        * 方法名称：yytzSaveCallBack
        * 方法功能：移动端预约页面 - ajax保存预约信息
        * 参数说明：requst["dyb"]- 表
                    requst["dybid"]- 定义表的id,
                    requst["yyfl"] - 传入过来的yyfl的值,
                    requst["yyrq"]- 传入过来的预约日期
        * 返回结果：json字符串，包含状态码，提示信息，及数据值
        * **********************************************/
        public string yytzSaveCallBack()
        {
            string dyb = Convert.ToString(requst["dyb"]);
            string dybid = Convert.ToString(requst["dybid"]);
            string yyfl = Convert.ToString(requst["yyfl"]);
            string etid = Convert.ToString(requst["etid"]);

            try
            {
                ArrayList ListDb = new ArrayList();
                ArrayList ListRz = new ArrayList();
                AppointmentNotice model = new AppointmentNotice();
                ChildRecord modxse = new ChildRecord();
                Boolean isAdd = false;
                // The "add" permission gates both insert and update; when the check fails the
                // model is left unfilled, and the save below runs only while strMsg is still
                // empty.
                if (BusinessLogic.bLoginCzy.AppCheckOperator(currentOperator, "sj_etbj_yytz", "add", ref strCode, ref strMsg))
                {
                    // Among several appointments for the same dyb, dybid and child, the one with
                    // the latest yyrq is updated.
                    List<AppointmentNotice> dc = BusinessLogic.bSjetbjyytz.GetModelFilter(currentOperator.yhid, " and dyb='" + EscapeSqlText(dyb) + "' and dybid='" + EscapeSqlText(dybid) + "' and etid='" + EscapeSqlText(etid) + "' order by yyrq desc");
                    if (dc.Count > 0)
                    {
                        model = dc[0];
                    }
                    else
                    {
                        model = new AppointmentNotice();
                        model.yhid = currentOperator.yhid; model.sjid = JImportData.GetTableid(currentOperator.dwid);
                        model.etid = etid; model.dwid = currentOperator.dwid;
                        model.cjrq = System.DateTime.Now;
                        model.cjczyxm = currentOperator.xm;
                        model.cjczyid = currentOperator.ryid;
                        model.zt = 0; isAdd = true;
                    }

                    // A field keeps its stored value only when its request key is absent; for text
                    // fields an empty string overwrites, e.g. gbyy="" clears it, while dates and
                    // booleans also treat empty as absent.
                    model.lb = requst["lb"] == null ? model.lb : Convert.ToString(requst["lb"]);
                    model.lbmc = requst["lbmc"] == null ? model.lbmc : Convert.ToString(requst["lbmc"]);
                    model.dyb = requst["dyb"] == null ? model.dyb : Convert.ToString(requst["dyb"]);
                    model.dybid = requst["dybid"] == null ? model.dybid : Convert.ToString(requst["dybid"]);
                    model.jcrq = String.IsNullOrEmpty(requst["jcrq"]) ? model.jcrq : JString.GMTToLocal(requst["jcrq"]);
                    model.jcdwid = requst["jcdwid"] == null ? model.jcdwid : Convert.ToString(requst["jcdwid"]);
                    model.jcdwmc = requst["jcdwmc"] == null ? model.jcdwmc : Convert.ToString(requst["jcdwmc"]);
                    model.jcys = requst["jcys"] == null ? model.jcys : Convert.ToString(requst["jcys"]);
                    model.yyrq = String.IsNullOrEmpty(requst["yyrq"]) ? model.yyrq : JString.GMTToLocal(requst["yyrq"]);
                    model.yyrq_xqi = requst["yyrq_xqi"] == null ? model.yyrq_xqi : Convert.ToString(requst["yyrq_xqi"]);
                    model.yyfz = requst["yyfz"] == null ? model.yyfz : Convert.ToString(requst["yyfz"]);
                    model.yydwid = requst["yydwid"] == null ? model.yydwid : Convert.ToString(requst["yydwid"]);
                    model.yydwmc = requst["yydwmc"] == null ? model.yydwmc : Convert.ToString(requst["yydwmc"]);
                    model.yyys = requst["yyys"] == null ? model.yyys : Convert.ToString(requst["yyys"]);
                    // Convert.ToBoolean accepts only "true" or "false" in any case; other text
                    // such as "1" throws and ends the save with that message.
                    model.yd = String.IsNullOrEmpty(requst["yd"]) ? model.yd : Convert.ToBoolean(requst["yd"]);
                    model.yd_yyqn = String.IsNullOrEmpty(requst["yd_yyqn"]) ? model.yd_yyqn : Convert.ToBoolean(requst["yd_yyqn"]);
                    model.yd_ddsj = String.IsNullOrEmpty(requst["yd_ddsj"]) ? model.yd_ddsj : JString.GMTToLocal(requst["yd_ddsj"]);
                    model.yd_dwid = requst["yd_dwid"] == null ? model.yd_dwid : Convert.ToString(requst["yd_dwid"]);
                    model.yd_dwmc = requst["yd_dwmc"] == null ? model.yd_dwmc : Convert.ToString(requst["yd_dwmc"]);
                    model.yd_yydw = String.IsNullOrEmpty(requst["yd_yydw"]) ? model.yd_yydw : Convert.ToBoolean(requst["yd_yydw"]);
                    model.yd_dyb = requst["yd_dyb"] == null ? model.yd_dyb : Convert.ToString(requst["yd_dyb"]);
                    model.yd_dybid = requst["yd_dybid"] == null ? model.yd_dybid : Convert.ToString(requst["yd_dybid"]);
                    model.gb = String.IsNullOrEmpty(requst["gb"]) ? model.gb : Convert.ToBoolean(requst["gb"]);
                    model.gbrq = String.IsNullOrEmpty(requst["gbrq"]) ? model.gbrq : JString.GMTToLocal(requst["gbrq"]);
                    model.gbyy = requst["gbyy"] == null ? model.gbyy : Convert.ToString(requst["gbyy"]);
                    model.gbr = requst["gbr"] == null ? model.gbr : Convert.ToString(requst["gbr"]);

                    // The child's name and phone are copied onto the appointment when the child
                    // record is found, overriding the stored values.
                    modxse = BusinessLogic.ChildInfoBusiness.GetModel(currentOperator.yhid, etid);
                    if (modxse != null)
                    {
                        model.xm = modxse.xm;
                        model.lxdh = modxse.lxdh;
                    }
                    model.tzlr = requst["tzlr"] == null ? model.tzlr : Convert.ToString(requst["tzlr"]);
                    model.sctx = requst["sctx"] == null ? model.sctx : Convert.ToString(requst["sctx"]);
                    model.sy_xz = String.IsNullOrEmpty(requst["sy_xz"]) ? model.sy_xz : Convert.ToBoolean(requst["sy_xz"]);
                    model.dxtz_yy = String.IsNullOrEmpty(requst["dxtz_yy"]) ? model.dxtz_yy : Convert.ToBoolean(requst["dxtz_yy"]);
                    model.dxtz_bjzs = String.IsNullOrEmpty(requst["dxtz_bjzs"]) ? model.dxtz_bjzs : Convert.ToBoolean(requst["dxtz_bjzs"]);
                }

                if (String.IsNullOrEmpty(strMsg))
                {
                    // isAdd decides between insert and update; the single statement runs through
                    // ExecuteSqlTran.
                    if (isAdd)
                    {
                        ListDb.Add(BusinessLogic.bSjetbjyytz.AddSql(model));
                    }
                    else
                    {
                        ListDb.Add(BusinessLogic.bSjetbjyytz.UpdateSql(model));
                    }

                    DbHelper.ExecuteSqlTran(ListDb);
                    strCode = StatusCode._200; strMsg = "预约提交成功";

                    // The ListRz batch runs on a background task after the reply is formed, so its
                    // errors go only to WriteExcption and never reach the caller.
                    var task = new System.Threading.Tasks.Task(() =>
                    {
                        try
                        {
                            DbHelper.ExecuteSqlTran((ArrayList)ListRz);
                        }
                        catch (Exception e)
                        {
                            BusinessLogic.bRzexcption.WriteExcption("yytzSaveCallBack", e, currentOperator);
                        }
                    });
                    task.Start();
                }
            }
            catch (Exception ex)
            {
                // Any exception during loading, conversion or saving becomes the returned message,
                // with strCode left unchanged.
                strMsg = JString.ReplaceAll(ex.Message.ToString());
            }

            String jsonCallBack = JString.CallBackCode(strCode, strMsg, "data", _json.ToString().TrimEnd(','));
            return jsonCallBack;
        }
    }
}
