/*
 * Two request-bound classes read doctor's order records from sj_fybj_yzjl, always scoped by the
 * operator's yhid. OrderRecordService turns a JSON array into order models, reusing the stored row
 * for the visit or starting a new one, and lists a visit's active orders. ParentVisitSurveyReport
 * lists a person's orders from visits at other units.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Web;
using BusinessLogic;
using DataModels;
using JDBGeneral;
using Newtonsoft.Json.Linq;

namespace AppYcf
{
    /// <summary>
    /// 医嘱记录
    /// </summary>
    public class OrderRecordService
    {
        private loginCzy Czy;
        private HttpRequest requst;

        public OrderRecordService(HttpRequest res, object _Czy)
        {
            requst = res;
            Czy = (loginCzy)_Czy;
        }

        /// <summary>
        /// 医嘱保存：list 为医嘱的 json 数组（yzid 为医嘱代码），本次就诊已有的医嘱更新、没有的新建；listRz 得到更新前的医嘱
        /// </summary>
        public List<OrderRecord> yzjlSave(string jzid, string jzdh, string list, string yz_zxsj, ref List<OrderRecord> listRz)
        {
            List<OrderRecord> models = new List<OrderRecord>();
            foreach (JObject item in JArray.Parse(list))
            {
                string yzid = (string)item["yzid"];
                // Each item is matched to a stored order by user, visit and yzid; a match is
                // updated in place, and a miss gets a new id from JImportData.GetTableid for the
                // operator's unit.
                OrderRecord model = bSjfybjyzjl.GetModel(Czy.yhid, jzid, yzid);
                if (model != null)
                {
                    // The pre-update state comes from a second lookup rather than from model,
                    // which is changed below.
                    listRz.Add(bSjfybjyzjl.GetModel(Czy.yhid, jzid, yzid));
                }
                else
                {
                    model = new OrderRecord { yzjlid = JImportData.GetTableid(Czy.dwid), yhid = Czy.yhid, jzid = jzid, yzid = yzid };
                }
                // xh and process keep their old values when the item omits them; zt is reset to 0
                // and last_modified is set to now on every item.
                model.xh = (int?)item["xh"] ?? model.xh;
                model.process = (string)item["process"] ?? model.process;
                model.zt = 0;
                model.last_modified = DateTime.Now;
                models.Add(model);
            }
            return models;
        }

        /// <summary>
        /// 医嘱检查：就诊（字段 zd 等于 zdz）下的医嘱记录，放在 yzjc 中
        /// </summary>
        public static JObject yzBgdObj(loginCzy czy, MaternalPersonInfo grxx, VisitRecord jzjl, string zd, string zdz, string jzkh)
        {
            // zd is inserted into the SQL text as a column name, so it must be a column of
            // sj_fybj_yzjl; only rows with zt=0 are returned.
            DataTable dt = DbHelper.Query("select * from " + DbHelper._ET + ".dbo.sj_fybj_yzjl where yhid=@yhid and " + zd + "=@zdz and zt=0",
                DbHelper.Parameter("@yhid", czy.yhid), DbHelper.Parameter("@zdz", zdz)).Tables[0];
            return new JObject { { "yzjc", JArray.FromObject(dt) } };
        }
    }

    /// <summary>
    /// 外院检查报告
    /// </summary>
    public class ParentVisitSurveyReport
    {
        private loginCzy Czy;
        private HttpRequest requst;

        public ParentVisitSurveyReport(HttpRequest res, object _Czy)
        {
            requst = res;
            Czy = (loginCzy)_Czy;
        }

        /// <summary>
        /// 本人在其他单位就诊时的医嘱记录，放在 list 中
        /// </summary>
        public JObject wybgdObj(MaternalPersonInfo grxx, VisitRecord jzjl, string jzid, string jzkh)
        {
            // The person id comes from grxx, else from jzjl; orders are joined to their visits and
            // kept only where the visit's unit differs from the operator's.
            DataTable dt = DbHelper.Query("select yzjl.* from " + DbHelper._ET + ".dbo.sj_fybj_yzjl yzjl inner join " + DbHelper._ET + ".dbo.sj_fybj_jzjl jzjl on jzjl.jzid=yzjl.jzid"
                + " where yzjl.yhid=@yhid and jzjl.grid=@grid and jzjl.dwid<>@dwid and yzjl.zt=0",
                DbHelper.Parameter("@yhid", Czy.yhid), DbHelper.Parameter("@grid", grxx != null ? grxx.grid : jzjl != null ? jzjl.grid : null), DbHelper.Parameter("@dwid", Czy.dwid)).Tables[0];
            return new JObject { { "list", JArray.FromObject(dt) } };
        }
    }
}
