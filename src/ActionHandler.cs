/*
 * Routes each request by file name: the class in AppEtbj named after the requested path is found,
 * the public string method named by action is invoked, and its text is written as UTF-8 JSON.
 */
using System;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text;
using System.Web;
using JGeneral;

namespace AppEtbj
{
    /// <summary>
    /// 处理页入口：按 .ashx 文件名找到处理类，以 (Request, null) 创建，调用 action 指定的公共方法
    /// </summary>
    public class ActionHandler : IHttpHandler
    {
        public bool IsReusable
        {
            get { return true; }
        }

        public void ProcessRequest(HttpContext context)
        {
            HttpRequest requst = context.Request;
            context.Response.ContentType = "application/json";
            context.Response.ContentEncoding = Encoding.UTF8;
            Type type = Type.GetType("AppEtbj." + Path.GetFileNameWithoutExtension(requst.Path));
            string action = requst["action"];
            // Only public instance methods that return string and are declared on that type itself
            // qualify; an unknown type or an unmatched action gives a 400 reply.
            MethodInfo method = type == null ? null : type.GetMethods(BindingFlags.Public | BindingFlags.Instance)
                .FirstOrDefault(m => m.Name == action && m.ReturnType == typeof(string) && m.DeclaringType == type);
            if (method == null)
            {
                context.Response.Write(JString.CallBackCode(StatusCode._400, "无效的操作：" + action, "data", ""));
                return;
            }
            object[] args;
            try
            {
                // Parameters are filled from request values of the same name using
                // invariant-culture conversion; a format or cast failure gives a 400 reply
                // carrying the message.
                args = method.GetParameters()
                    .Select(p => Convert.ChangeType(requst[p.Name], p.ParameterType, CultureInfo.InvariantCulture)).ToArray();
            }
            catch (Exception ex) when (ex is FormatException || ex is InvalidCastException)
            {
                context.Response.Write(JString.CallBackCode(StatusCode._400, "参数错误：" + JString.ReplaceAll(ex.Message), "data", ""));
                return;
            }
            // The class needs a constructor that takes the request and an object; null is passed
            // as the second argument.
            object handler = Activator.CreateInstance(type, requst, null);
            context.Response.Write((string)method.Invoke(handler, args));
        }
    }
}
