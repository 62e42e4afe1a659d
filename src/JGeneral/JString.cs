/*
 * Hand-built JSON and small text helpers shared by the handlers. CallBackCode wraps a ready JSON
 * fragment in the response envelope, and the grid methods turn a page DataTable plus a total into
 * {"total":..,"rows":..}, with dates formatted by GridSettings. The other members parse browser
 * dates, shorten region codes, compute ages, map Chinese characters to initial letters, make
 * random digit strings and save base64 images under the application's upload folder.
 */
using System;
using System.Data;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text;
using System.Text.RegularExpressions;
using System.Web;
using Newtonsoft.Json;

namespace JGeneral
{
    /// <summary>
    /// 返回状态码
    /// </summary>
    public static class StatusCode
    {
        public const string _200 = "200";
        public const string _400 = "400";
    }

    /// <summary>
    /// 字符串、日期、JSON 公共方法
    /// </summary>
    public static class JString
    {
        /// <summary>
        /// Every DataTable serialized with these settings writes DateTime values as yyyy-MM-dd
        /// HH:mm:ss instead of the default ISO form.
        /// </summary>
        private static readonly JsonSerializerSettings GridSettings = new JsonSerializerSettings { DateFormatString = "yyyy-MM-dd HH:mm:ss" };
        /// <summary>
        /// One shared Random; GetRandom locks it because Random is not safe for concurrent calls.
        /// </summary>
        private static readonly Random Rnd = new Random();

        /// <summary>
        /// 返回给浏览器的 json：{"code":..,"msg":..,"数据名":数据}，数据是已成形的 json 文本
        /// </summary>
        public static string CallBackCode(this string code, string msg, string name, string data)
        {
            // code, msg and name are escaped as JSON strings, but data is inserted raw and must
            // already be valid JSON; blank data becomes "". Example: ("200","ok","rows","[1]")
            // gives {"code":"200","msg":"ok","rows":[1]}.
            return "{\"code\":" + JsonConvert.ToString(code ?? "") + ",\"msg\":" + JsonConvert.ToString(msg ?? "") + ","
                + JsonConvert.ToString(name) + ":" + (string.IsNullOrWhiteSpace(data) ? "\"\"" : data) + "}";
        }

        /// <summary>
        /// 去掉会破坏手写 json 的字符（回车、换行、制表符、双引号、反斜杠）
        /// </summary>
        public static string ReplaceAll(this string text)
        {
            if (text == null) return string.Empty;
            // Example: a"b\c becomes a“b/c. No replacement inserts a character that a later one
            // removes, so the order does not matter.
            return text.Replace("\r", "").Replace("\n", "").Replace("\t", "").Replace("\"", "“").Replace("\\", "/");
        }

        /// <summary>
        /// 前台传来的日期（GMT 格式、ISO 格式或普通日期）转为本地时间，空为 DefaultValueForNullDate
        /// </summary>
        public static DateTime GMTToLocal(this string text)
        {
            // Drops a trailing part in parentheses, such as the zone name that browser Date
            // strings end with. Null, empty, or only that part yields the sentinel date.
            string s = Regex.Replace(text ?? "", @"\s*\(.*\)\s*$", "").Trim();
            if (s.Length == 0) return eroStandComm.DefaultValue.DefaultValueForNullDate;
            // Matches the browser form "Www Mmm d yyyy H:mm:ss GMT+hhmm". The offset is rebuilt as
            // +hh:mm so the zzz specifier can read it, and the instant is then converted to server
            // local time.
            Match gmt = Regex.Match(s, @"^\w{3} (\w{3} \d{1,2} \d{4} \d{1,2}:\d{2}:\d{2}) GMT([+-]\d{2})(\d{2})$");
            if (gmt.Success)
            {
                return DateTimeOffset.ParseExact(gmt.Groups[1].Value + " " + gmt.Groups[2].Value + ":" + gmt.Groups[3].Value,
                    "MMM d yyyy H:mm:ss zzz", CultureInfo.InvariantCulture).LocalDateTime;
            }
            // Any other text goes to DateTime.Parse with the invariant culture, which throws
            // FormatException when it cannot read the text. Text carrying Z or an offset is
            // converted to local time.
            return DateTime.Parse(s, CultureInfo.InvariantCulture);
        }

        /// <summary>
        /// 分页数据集转表格 json：{"total":总数,"rows":[..]}，总数在第二个表（JGetDataSet）
        /// </summary>
        public static string DataSetToDataGrid(this DataSet ds)
        {
            DataTable rows = ds.Tables[0];
            // The total is the sum of the first column over every row of the second table, which
            // is the count(*) of JGetDataSet. With only one table, it is that table's row count.
            long total = ds.Tables.Count > 1 ? ds.Tables[1].Rows.Cast<DataRow>().Sum(r => Convert.ToInt64(r[0])) : rows.Rows.Count;
            return Grid(total, rows);
        }

        public static string DataTableToDataGrid(DataTable dt)
        {
            return Grid(dt.Rows.Count, dt);
        }

        public static string DataTableToDataGrid(DataTable dt, int start, int count)
        {
            // Clone copies only the schema. start is a zero-based row index, so start 20 and count
            // 10 give rows 21 to 30, while total stays the full row count.
            DataTable page = dt.Clone();
            foreach (DataRow row in dt.Rows.Cast<DataRow>().Skip(start).Take(count)) page.ImportRow(row);
            return Grid(dt.Rows.Count, page);
        }

        private static string Grid(long total, DataTable rows)
        {
            return "{\"total\":" + total + ",\"rows\":" + JsonConvert.SerializeObject(rows, GridSettings) + "}";
        }

        /// <summary>
        /// 表的各行转 json 对象，以逗号相连（不带 []）
        /// </summary>
        public static string DataTableToJson(DataTable dt)
        {
            // Strips the array brackets so callers can join objects with others; an empty table
            // gives an empty string.
            return JsonConvert.SerializeObject(dt, GridSettings).TrimStart('[').TrimEnd(']');
        }

        /// <summary>
        /// 一个 json 属性，带结尾逗号："名":"值",；值为空时用 defaultValue
        /// </summary>
        public static string ModelToJson(string name, string value, string defaultValue)
        {
            // Example: ("sex", "", "0") gives "sex":"0",. When several of these are joined, the
            // last comma must be removed to get valid JSON.
            return JsonConvert.ToString(name) + ":" + JsonConvert.ToString(string.IsNullOrEmpty(value) ? defaultValue : value) + ",";
        }

        /// <summary>
        /// 地区编码去掉结尾的空级（省2、市4、县6、乡9、村12位），用于 like 前缀
        /// </summary>
        public static string ShorDqid(this string dqid)
        {
            string s = (dqid ?? "").Trim();
            while (true)
            {
                // Removes zero levels from the end until a level is non-zero or the length is none
                // of 12, 9, 6 or 4. Example: 370100000000 becomes 370100000, then 370100, then
                // 3701, which stops because it ends in 01.
                if ((s.Length == 12 || s.Length == 9) && s.EndsWith("000")) s = s.Substring(0, s.Length - 3);
                else if ((s.Length == 6 || s.Length == 4) && s.EndsWith("00")) s = s.Substring(0, s.Length - 2);
                else return s;
            }
        }

        /// <summary>
        /// 多级地区（逗号分隔）取最后一级的地区编码
        /// </summary>
        public static string GetDqid(string arrdqid)
        {
            // Example: "37, 3701,370102," gives 370102. Blank items are skipped, and when no item
            // is left the result is an empty string.
            return (arrdqid ?? "").Split(',').Select(x => x.Trim()).LastOrDefault(x => x.Length > 0) ?? "";
        }

        /// <summary>
        /// 两个日期之间的年龄：nl 为"X岁Y个月Z天"，yl 为月龄，day 为天数；num 得到天数或月数，text 得到满月龄文字
        /// </summary>
        public static void GetYzNlYl(string lx, DateTime start, DateTime end, ref string value, ref int num, ref string text)
        {
            // Counts whole months, one fewer when end's day of month is before start's; a negative
            // span is clamped to 0.
            int months = (end.Year - start.Year) * 12 + end.Month - start.Month - (end.Day < start.Day ? 1 : 0);
            if (months < 0) months = 0;
            // Days left after adding the whole months. AddMonths clamps to the last day of the
            // month, for example from day 31 into a 30-day month.
            int days = (end.Date - start.Date.AddMonths(months)).Days;
            // Example: start month 3 day 15 and end month 5 day 10 of the next year give 13
            // months, so text is 1岁1个月, and days is 25, counted from month 4 day 15.
            text = months / 12 > 0 ? months / 12 + "岁" + (months % 12 > 0 ? months % 12 + "个月" : "") : months + "个月";
            // lx chooses the output. "day" puts total days in num and value, "yl" puts months in
            // both, and any other value puts total days in num and the full age text in value.
            if (lx == "day")
            {
                num = (end.Date - start.Date).Days;
                value = num.ToString();
            }
            else if (lx == "yl")
            {
                num = months;
                value = months.ToString();
            }
            else
            {
                num = (end.Date - start.Date).Days;
                // In the example above, value is 1岁1个月25天. Zero parts are left out, so a same-day
                // span gives an empty string.
                value = (months / 12 > 0 ? months / 12 + "岁" : "") + (months % 12 > 0 ? months % 12 + "个月" : "") + (days > 0 ? days + "天" : "");
            }
        }

        /// <summary>
        /// 汉字拼音首字母（大写），其余字符原样
        /// </summary>
        public static string GetChineseSpell(string text)
        {
            StringBuilder sb = new StringBuilder();
            foreach (char c in text ?? "") sb.Append(SpellOf(c));
            return sb.ToString();
        }

        private static readonly int[] SpellCodes = { 45217, 45253, 45761, 46318, 46826, 47010, 47297, 47614, 48119, 49062, 49324, 49896, 50371, 50614, 50622, 50906, 51387, 51446, 52218, 52698, 52980, 53689, 54481, 55290 };
        private const string SpellLetters = "ABCDEFGHJKLMNOPQRSTWXYZ";

        private static string SpellOf(char c)
        {
            // ASCII characters are only upper-cased.
            if (c < 0x80) return c.ToString().ToUpperInvariant();
            byte[] gb = Encoding.GetEncoding("gb2312").GetBytes(c.ToString());
            // Characters that do not encode to two bytes, including those that gb2312 lacks, are
            // returned unchanged.
            if (gb.Length < 2) return c.ToString();
            int code = gb[0] * 256 + gb[1];
            for (int i = 0; i < SpellLetters.Length; i++)
            {
                // SpellCodes is ascending and has one more entry than SpellLetters, so a code in
                // [SpellCodes[i], SpellCodes[i+1]) gives letter i. A code outside every range
                // keeps the character.
                if (code >= SpellCodes[i] && code < SpellCodes[i + 1]) return SpellLetters[i].ToString();
            }
            return c.ToString();
        }

        /// <summary>
        /// 随机数字串
        /// </summary>
        public static string GetRandom(int length)
        {
            StringBuilder sb = new StringBuilder();
            lock (Rnd)
            {
                // Each position is an independent digit from 0 to 9, leading zeros included; a
                // length of 0 or less gives an empty string.
                for (int i = 0; i < length; i++) sb.Append(Rnd.Next(10));
            }
            return sb.ToString();
        }

        /// <summary>
        /// base64 图片存为 upload/类别/id.jpg，返回其 http 地址
        /// </summary>
        public static string Base64toHttpUrl(HttpRequest request, string base64, string id, string lb)
        {
            // Removes a data-URL header up to the first comma, leaving raw base64.
            // Convert.FromBase64String throws FormatException on invalid text.
            string data = Regex.Replace(base64 ?? "", @"^data:[^,]*,", "");
            string folder = Path.Combine(request.PhysicalApplicationPath, "upload", lb);
            Directory.CreateDirectory(folder);
            // The file always gets a .jpg extension, whatever the image type, and an existing file
            // with the same id is overwritten.
            File.WriteAllBytes(Path.Combine(folder, id + ".jpg"), Convert.FromBase64String(data));
            // The URL is scheme, host and port, then the application path without its trailing
            // slash. At the site root this gives the host followed by /upload/lb/id.jpg.
            return request.Url.GetLeftPart(UriPartial.Authority) + request.ApplicationPath.TrimEnd('/') + "/upload/" + lb + "/" + id + ".jpg";
        }

        /// <summary>
        /// 新增为 add，否则为 edit（权限操作方式）
        /// </summary>
        public static string boolToCzfs(bool add)
        {
            // These strings equal the names ActionType.add and ActionType.edit.
            return add ? "add" : "edit";
        }

        public static bool ObjectIsNullOrEmpty(this object value)
        {
            // True for null, for DBNull, and for any value whose ToString is empty or whitespace.
            return value == null || value is DBNull || string.IsNullOrWhiteSpace(value.ToString());
        }
    }

    /// <summary>
    /// json 序列化
    /// </summary>
    public static class JsonHelper
    {
        public static string SerializeObject(object value)
        {
            return JsonConvert.SerializeObject(value);
        }

        public static System.Collections.Generic.List<T> DeserializeJsonToList<T>(string json)
        {
            return JsonConvert.DeserializeObject<System.Collections.Generic.List<T>>(json);
        }
    }
}
