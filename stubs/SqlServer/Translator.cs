// Part of the SQL Server stand-in: turns the T-SQL that the library sends into MariaDB's dialect
// (the session runs in sql_mode MSSQL, which takes [brackets] and || for concatenation).
using System.Text;
using System.Text.RegularExpressions;

namespace SqlServerStandIn
{
    public static class Translator
    {
        private const RegexOptions Options = RegexOptions.IgnoreCase | RegexOptions.Singleline;

        public static string Translate(string sql)
        {
            sql = Convert(sql);
            sql = Regex.Replace(sql, @"\bISNULL\s*\(", "IFNULL(", Options);
            sql = Regex.Replace(sql, @"\bGETDATE\s*\(\s*\)", "NOW()", Options);
            // A VARCHAR(n) cast becomes a plain CHAR cast and drops the length, so a value longer
            // than n is not cut to n characters as SQL Server would cut it.
            sql = Regex.Replace(sql, @"\bAS\s+VARCHAR\b(\s*\(\s*\d+\s*\))?", "AS CHAR", Options);
            sql = Regex.Replace(sql, @"(\b(?:Locked|LoggedIn)\s*=|\bTHEN|\bELSE)\s*'(true|false)'", m => m.Groups[1].Value + " " + (m.Groups[2].Value.ToLower() == "true" ? "1" : "0"), Options);
            sql = Concatenation(sql);
            sql = Regex.Replace(sql, @"(?<![`\[])\bMaxValue\b", "`MaxValue`", Options);
            // Only a TOP n at the very start of the statement becomes LIMIT; a TOP in a subquery
            // or written as TOP (n) reaches MariaDB unchanged, though SQL Server accepts both.
            Match top = Regex.Match(sql, @"^\s*SELECT\s+TOP\s+(\d+)\s", Options);
            if (top.Success)
                sql = "SELECT " + sql.Substring(top.Length).TrimEnd().TrimEnd(';') + " LIMIT " + top.Groups[1].Value;
            if (Regex.IsMatch(sql, @"^\s*SELECT\b", Options))
                sql = Regex.Replace(sql, @"(\w+)\s*=\s*(CASE\b.*?\bEND\b)", "$2 AS $1", Options);
            return sql;
        }

        /// <summary>CONVERT(type, date, 101) and convert(varchar, cast(x as money), 1).</summary>
        private static string Convert(string sql)
        {
            var result = new StringBuilder();
            int i = 0;
            while (true)
            {
                Match m = Regex.Match(sql.Substring(i), @"\bCONVERT\s*\(", Options);
                if (!m.Success)
                    break;
                int start = i + m.Index;
                int open = start + m.Length - 1;
                List<string> args = Arguments(sql, open, out int close);
                result.Append(sql, i, start - i);
                // Any style other than 101, or 1 on a CAST to MONEY, is dropped and the value is
                // cast to CHAR as is, unlike SQL Server, which formats by the style code, or by
                // its default style when none is given.
                string style = args.Count == 3 ? args[2].Trim() : "";
                Match money = Regex.Match(args[1], @"^\s*CAST\s*\((.*)\s+AS\s+MONEY\s*\)\s*$", Options);
                if (style == "101")
                    result.Append("DATE_FORMAT(" + Convert(args[1]) + ", '%m/%d/%Y')");
                else if (style == "1" && money.Success)
                    result.Append("FORMAT(" + Convert(money.Groups[1].Value) + ", 2)");
                else
                    result.Append("CAST(" + Convert(args[1]) + " AS CHAR)");
                i = close + 1;
            }
            result.Append(sql, i, sql.Length - i);
            return result.ToString();
        }

        /// <summary>The top-level arguments of the call whose parenthesis opens at <paramref name="open"/>.</summary>
        private static List<string> Arguments(string sql, int open, out int close)
        {
            var args = new List<string>();
            int depth = 0, from = open + 1;
            for (int i = open; i < sql.Length; i++)
            {
                char c = sql[i];
                if (c == '\'')
                    i = sql.IndexOf('\'', i + 1);
                else if (c == '(')
                    depth++;
                else if (c == ',' && depth == 1)
                {
                    args.Add(sql.Substring(from, i - from));
                    from = i + 1;
                }
                else if (c == ')' && --depth == 0)
                {
                    args.Add(sql.Substring(from, i - from));
                    close = i;
                    return args;
                }
            }
            throw new FormatException("Unbalanced parentheses in: " + sql);
        }

        /// <summary>
        /// A + beside a string literal joins strings: MariaDB's || in sql_mode MSSQL. A backslash in a
        /// literal is plain text to SQL Server, so it is doubled for MariaDB.
        /// </summary>
        private static string Concatenation(string sql)
        {
            var result = new StringBuilder();
            for (int i = 0; i < sql.Length; i++)
            {
                char c = sql[i];
                if (c == '\'')
                {
                    int end = i + 1;
                    while (end < sql.Length && (sql[end] != '\'' || (end + 1 < sql.Length && sql[end + 1] == '\'')))
                        end += sql[end] == '\'' ? 2 : 1;
                    result.Append(sql.Substring(i, Math.Min(end + 1, sql.Length) - i).Replace("\\", "\\\\"));
                    i = end;
                    continue;
                }
                if (c == '+')
                {
                    string before = sql.Substring(0, i).TrimEnd();
                    string after = sql.Substring(i + 1).TrimStart();
                    if (before.EndsWith("'") || after.StartsWith("'"))
                    {
                        result.Append("||");
                        continue;
                    }
                }
                result.Append(c);
            }
            return result.ToString();
        }
    }
}
