using System.IO;
using System.Web;
using AppEtbj;
using JDBGeneral;
using Newtonsoft.Json.Linq;

namespace AppEtbj.Tests
{
    /// <summary>
    /// Calls a handler page through the start (ActionHandler), as a request to PAGE.ashx?query would.
    /// </summary>
    public static class Pages
    {
        public const string Operator = "czyid=1001&czy_ksid=01";

        public static string Call(string page, string query)
        {
            var writer = new StringWriter();
            var context = new HttpContext(new HttpRequest(page + ".ashx", "http://127.0.0.1/" + page + ".ashx", query), new HttpResponse(writer));
            new ActionHandler().ProcessRequest(context);
            return writer.ToString();
        }

        public static JObject Json(string page, string query)
        {
            return JObject.Parse(Call(page, query));
        }

        public static object Single(string sql)
        {
            return DbHelper.GetSingle(sql);
        }
    }
}
