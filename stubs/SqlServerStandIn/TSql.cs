// SQL Server stand-in: rewrites the T-SQL that the back end sends into PostgreSQL's SQL.
// Only the forms that a line of the project's code sends are rewritten; functions that T-SQL
// has and PostgreSQL lacks (isnull, getdate, len, ...) are defined in compat.sql instead.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Text.RegularExpressions;

namespace SqlServerStandIn
{
    public static class TSql
    {
        private static readonly Regex Literal = new Regex(@"N?'(?:[^']|'')*'", RegexOptions.Compiled);
        private static readonly Regex Placeholder = new Regex("\u0001(\\d+)\u0001", RegexOptions.Compiled);
        private static readonly RegexOptions I = RegexOptions.IgnoreCase | RegexOptions.Compiled;
        private static readonly Regex DboName = new Regex(@"\b(\w+\.)?dbo\.", I);
        private static readonly Regex Bracket = new Regex(@"\[([^\]\u0001]+)\]", RegexOptions.Compiled);
        private static readonly Regex Top = new Regex(@"\bselect(\s+distinct)?\s+top\s*\(?\s*(\d+)\s*\)?\s", I);
        private static readonly Regex DateUnit = new Regex(@"\b(datediff|dateadd|datepart|datename)\s*\(\s*(\w+)\s*,", I);
        private static readonly Regex CapitalAlias = new Regex(@"\bas\s+([A-Za-z_]\w*)", RegexOptions.Compiled);
        private static readonly Regex NumberWord = new Regex(@"(?<![\w.])(\d+)(?=[A-Za-z_])", RegexOptions.Compiled);
        private static readonly Regex ForXml = new Regex(@"\bfor\s+xml\s+path\s*\(\s*\u0001\d+\u0001\s*\)", I);
        // SQL Server sorts nulls as the lowest values: first when ascending, last when descending.
        private static readonly Regex SortNulls = new Regex(@"\b(asc|desc)\b(?!\s+nulls)", I);
        private static readonly Regex QuotedAlias = new Regex("\\bas\\s+\u0001(\\d+)\u0001", I);
        private static readonly Regex CountCall = new Regex(@"\bcount\s*\(", I);
        private static readonly Regex Exec = new Regex(@"^\s*exec(?:ute)?\s+(\w+)\s*(.*?)\s*;?\s*$", RegexOptions.IgnoreCase | RegexOptions.Singleline | RegexOptions.Compiled);
        // Procedures that give a second result set on SQL Server: the stand-in selects it from the function NAME_2, same arguments.
        private static readonly HashSet<string> SecondResultSet = new HashSet<string>(StringComparer.OrdinalIgnoreCase) { "proc_xsesc_swzx" };
        private static readonly Regex TypeName = new Regex(@"\bas\s+(datetime|smalldatetime|nvarchar|nchar|ntext|bit|tinyint|money|float)\b", I);

        /// <summary>T-SQL text in, PostgreSQL text out; exec proc 'a', 'b' becomes select * from proc('a', 'b').</summary>
        public static string Rewrite(string sql)
        {
            if (string.IsNullOrEmpty(sql)) return sql;
            var literals = new List<string>();
            string s = Literal.Replace(sql, m => { literals.Add(m.Value); return "\u0001" + (literals.Count - 1) + "\u0001"; });
            s = DboName.Replace(s, "");
            s = NumberWord.Replace(s, "$1 ");
            s = Exec.Replace(s, m => "select * from " + m.Groups[1].Value + "(" + m.Groups[2].Value + ")"
                + (SecondResultSet.Contains(m.Groups[1].Value) ? "; select * from " + m.Groups[1].Value + "_2(" + m.Groups[2].Value + ")" : ""));
            s = Bracket.Replace(s, "\"$1\"");
            s = QuotedAlias.Replace(s, m => { string l = literals[int.Parse(m.Groups[1].Value)]; return "as \"" + l.Substring(l.IndexOf('\'') + 1).TrimEnd('\'') + "\""; });
            s = Counts(s);
            s = DateUnit.Replace(s, m => m.Groups[1].Value + "('" + m.Groups[2].Value.ToLowerInvariant() + "',");
            s = Converts(s);
            s = TypeName.Replace(s, m => "as " + PgType(m.Groups[1].Value));
            s = CapitalAlias.Replace(s, m => m.Groups[1].Value.ToLowerInvariant() == m.Groups[1].Value ? m.Value : "as \"" + m.Groups[1].Value + "\"");
            s = SortNulls.Replace(s, m => m.Value + (m.Value.ToLowerInvariant() == "asc" ? " nulls first" : " nulls last"));
            s = Tops(s);
            s = ForXmls(s);
            s = Unions(s);
            return Placeholder.Replace(s, m => literals[int.Parse(m.Groups[1].Value)]);
        }

        /// <summary>select top N ... becomes select ... limit N, at the end of that select.</summary>
        private static string Tops(string s)
        {
            Match m;
            while ((m = Top.Match(s)).Success)
            {
                int end = StatementEnd(s, m.Index + m.Length);
                s = s.Substring(0, end) + " limit " + m.Groups[2].Value + s.Substring(end);
                s = s.Substring(0, m.Index) + "select" + m.Groups[1].Value + " " + s.Substring(m.Index + m.Length);
            }
            return s;
        }

        /// <summary>
        /// In a select a union b union c, PostgreSQL types each column pairwise from the left, so a column
        /// that is a bare null in both of the first two branches becomes text before a later branch types
        /// it. The branches of a plain union (a set) are put in an order where a typed branch comes early.
        /// </summary>
        private static string Unions(string s)
        {
            var parts = Regex.Split(s, @"\s+union\s+(?!all\b)", RegexOptions.IgnoreCase);
            if (parts.Length < 3 || parts.Any(p => Depth(p) != 0) || Regex.IsMatch(parts.Last(), @"\border\s+by\b(?![^(]*\))", RegexOptions.IgnoreCase)) return s;
            var rest = parts.Skip(1).ToList();
            var order = new List<string> { parts[0] };
            var nulls = NullColumns(parts[0]);
            while (rest.Count > 0)
            {
                string next = rest.OrderBy(p => NullColumns(p).Count(nulls.Contains)).First();
                nulls = nulls.Where(NullColumns(next).Contains).ToList();
                order.Add(next);
                rest.Remove(next);
            }
            return string.Join(" union ", order);
        }

        private static List<int> NullColumns(string select)
        {
            var columns = new List<int>();
            int depth = 0, n = 0, start = 0;
            string list = Regex.Match(select, @"^\s*select\s+(.*?)\sfrom\s", RegexOptions.IgnoreCase | RegexOptions.Singleline).Groups[1].Value;
            for (int i = 0; i <= list.Length; i++)
            {
                if (i < list.Length && list[i] == '(') depth++;
                else if (i < list.Length && list[i] == ')') depth--;
                else if (i == list.Length || (list[i] == ',' && depth == 0))
                {
                    if (Regex.IsMatch(list.Substring(start, i - start), @"^\s*null(\s+as\s+\w+)?\s*$", RegexOptions.IgnoreCase)) columns.Add(n);
                    n++;
                    start = i + 1;
                }
            }
            return columns;
        }

        private static int Depth(string s)
        {
            return s.Count(c => c == '(') - s.Count(c => c == ')');
        }

        /// <summary>count(...) is an int in T-SQL: cast(count(...) as int), so that sums and quotients of counts are whole numbers too.</summary>
        private static string Counts(string s)
        {
            var result = new StringBuilder();
            Match m;
            int from = 0;
            while ((m = CountCall.Match(s, from)).Success)
            {
                int depth = 0, i = m.Index + m.Length;
                for (; i < s.Length; i++)
                {
                    if (s[i] == '(') depth++;
                    else if (s[i] == ')') { if (depth == 0) break; depth--; }
                }
                result.Append(s, from, m.Index - from).Append("cast(").Append(s, m.Index, i + 1 - m.Index).Append(" as int)");
                from = i + 1;
            }
            return result.Append(s.Substring(Math.Min(from, s.Length))).ToString();
        }

        /// <summary>(select x from ... for xml path('')) becomes (select string_agg(x, '') from ...).</summary>
        private static string ForXmls(string s)
        {
            Match m;
            while ((m = ForXml.Match(s)).Success)
            {
                int open = m.Index, depth = 0;
                while (open > 0 && (depth > 0 || s[open - 1] != '('))
                {
                    open--;
                    if (s[open] == ')') depth++;
                    else if (s[open] == '(') depth--;
                }
                Match select = Regex.Match(s.Substring(open), @"^\s*select\s+", RegexOptions.IgnoreCase);
                int from = FromOf(s, open + select.Length);
                string value = s.Substring(open + select.Length, from - open - select.Length).Trim();
                s = s.Substring(0, open) + "select string_agg(cast(" + value + " as text), '') " + s.Substring(from, m.Index - from) + s.Substring(m.Index + m.Length);
            }
            return s;
        }

        /// <summary>Where the from of the select list starting at pos stands, at the list's own depth.</summary>
        private static int FromOf(string s, int pos)
        {
            int depth = 0;
            for (int i = pos; i < s.Length; i++)
            {
                if (s[i] == '(') depth++;
                else if (s[i] == ')') depth--;
                else if (depth == 0 && Regex.IsMatch(s.Substring(i), @"^\sfrom\s", RegexOptions.IgnoreCase)) return i;
            }
            return s.Length;
        }

        /// <summary>Where the select that starts before pos ends: its closing bracket, a ';' or the end.</summary>
        private static int StatementEnd(string s, int pos)
        {
            int depth = 0;
            for (int i = pos; i < s.Length; i++)
            {
                char c = s[i];
                if (c == '(') depth++;
                else if (c == ')') { if (depth == 0) return i; depth--; }
                else if (c == ';' && depth == 0) return i;
            }
            return s.Length;
        }

        /// <summary>convert(type, x[, style]) becomes a cast, or to_char for a date written in style 23, 120 or 108.</summary>
        private static string Converts(string s)
        {
            var convert = new Regex(@"\bconvert\s*\(", RegexOptions.IgnoreCase);
            Match m;
            while ((m = convert.Match(s)).Success)
            {
                int open = m.Index + m.Length;
                var args = new List<string>();
                int depth = 0, start = open, i = open;
                for (; i < s.Length; i++)
                {
                    char c = s[i];
                    if (c == '(') depth++;
                    else if (c == ')') { if (depth == 0) break; depth--; }
                    else if (c == ',' && depth == 0) { args.Add(s.Substring(start, i - start)); start = i + 1; }
                }
                args.Add(s.Substring(start, i - start));
                string type = args[0].Trim(), value = args.Count > 1 ? args[1].Trim() : "";
                string style = args.Count > 2 ? args[2].Trim() : "";
                string text;
                if (style.Length > 0 && value.StartsWith("\u0001")) value = "cast(" + value + " as timestamp)";
                if (style == "23") text = "to_char(" + value + ", 'YYYY-MM-DD')";
                else if (style == "120") text = "to_char(" + value + ", 'YYYY-MM-DD HH24:MI:SS')";
                else if (style == "108") text = "to_char(" + value + ", 'HH24:MI:SS')";
                else text = "cast(" + value + " as " + PgType(type) + ")";
                if (style.Length > 0 && type.ToLowerInvariant().Contains("char(") && !type.ToLowerInvariant().Contains("max"))
                {
                    text = "left(" + text + ", " + Regex.Match(type, @"\d+").Value + ")";
                }
                s = s.Substring(0, m.Index) + text + s.Substring(i + 1);
            }
            return s;
        }

        private static string PgType(string type)
        {
            string t = type.Trim().ToLowerInvariant();
            string name = Regex.Match(t, @"^\w+").Value, size = t.Substring(name.Length);
            if (size.Contains("max")) size = "";
            switch (name)
            {
                case "datetime": case "smalldatetime": return "timestamp";
                case "nvarchar": return "varchar" + size;
                case "nchar": return "char" + size;
                case "ntext": return "text";
                case "bit": case "tinyint": return "smallint";
                case "money": return "numeric";
                case "float": return "float8";
                default: return name + size;
            }
        }
    }
}
