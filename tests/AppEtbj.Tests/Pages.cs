using System.IO;
using System.Web;
using AppEtbj;
using JDBGeneral;
using Newtonsoft.Json.Linq;

// The tests share one database, and jbzlSave numbers a new child max+1, so classes run one at a time.
[assembly: Xunit.CollectionBehavior(DisableTestParallelization = true)]

namespace AppEtbj.Tests
{
    /// <summary>
    /// Calls a handler page through the start (ActionHandler), as a request to PAGE.ashx?query would.
    /// </summary>
    public static class Pages
    {
        public const string Operator = "czyid=1001&czy_ksid=01";

        static Pages()
        {
            // Reads the test configuration before the first HttpContext is made: after that, Mono's
            // ConfigurationManager looks for the Web.config of a web application, which a test has not.
            System.Runtime.CompilerServices.RuntimeHelpers.RunClassConstructor(typeof(DbHelper).TypeHandle);
        }

        public static string Call(string page, string query)
        {
            System.Threading.Thread.CurrentThread.CurrentCulture = new System.Globalization.CultureInfo("zh-CN");
            var writer = new StringWriter();
            var context = new HttpContext(new HttpRequest(page + ".ashx", "http://127.0.0.1/" + page + ".ashx", query), new HttpResponse(writer));
            new ActionHandler().ProcessRequest(context);
            return writer.ToString();
        }

        public static JObject Json(string page, string query)
        {
            return JObject.Parse(Call(page, query));
        }

        /// <summary>
        /// Calls an action of ChildHealthHandler.ashx as the sample operator.
        /// </summary>
        public static JObject Chh(string query)
        {
            return Json("ChildHealthHandler", Operator + "&" + query);
        }

        /// <summary>
        /// Calls an action as an operator of the sample unit who holds only the browse right, on each table the
        /// sample operator holds rights on (1003), or who holds no right at all (1004), and answers the message.
        /// </summary>
        public static string Msg(bool browse, string page, string query)
        {
            DbHelper.ExecuteSql("insert into dm_xtgl_czy (czyid,yhid,dwid,xm,mc,ryid,lxdh) values ('1003','1','3301001','只读','ro','1003',''),('1004','1','3301001','无权','none','1004','') on conflict do nothing;"
                + " insert into dm_xtgl_czyqx (yhid,czyid,bm,czfs) select distinct '1','1003',bm,'browse' from dm_xtgl_czyqx where czyid='1001' and not exists (select 1 from dm_xtgl_czyqx where czyid='1003')");
            return (string)Json(page, (browse ? "czyid=1003" : "czyid=1004") + "&czy_ksid=01&" + query)["msg"];
        }

        public static string U(string text)
        {
            return HttpUtility.UrlEncode(text);
        }

        public static object Single(string sql)
        {
            return DbHelper.GetSingle(sql);
        }

        /// <summary>
        /// Registers a child through jbzlSave (born csrq, registered jdrq) and answers its code.
        /// </summary>
        public static string SaveChild(string etid, string csrq, string jdrq = null)
        {
            return (string)Json("ChildHealthHandler", Operator + "&action=jbzlSave&etid=" + etid + "&xm=" + HttpUtility.UrlEncode("儿童" + etid)
                + "&xb=1&csrq=" + csrq + (jdrq == null ? "" : "&jdrq=" + jdrq) + "&jkda_bh=jk" + etid + "&hkdz_arrdqid=330100&gsd_arrdqid=330100&gsdwid=3301001")["code"];
        }
    }
}
