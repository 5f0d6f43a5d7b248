// SQL Server 及其客户端 System.Data.SqlClient 的替身：把本项目 SQL 中 SQLite 不接受的 T-SQL 写法在执行前改写。
// 只处理项目用到的几种写法，不是通用的 T-SQL 翻译器。
// 另把恰为当前区域短日期或常规日期时间格式（"d"、"G"）的引号字面量改成 'yyyy-MM-dd HH:mm:ss'：SQL Server 会把它转成 datetime，SQLite 则原样保存。
using System.Globalization;
using System.Text;
using System.Text.RegularExpressions;

namespace System.Data.SqlClient
{
    internal static class TSql
    {
        private const RegexOptions Options = RegexOptions.IgnoreCase | RegexOptions.Singleline;

        internal sealed class CursorBatch
        {
            public string Variable;
            public string Select;
            public string Check;
            public string Insert;
        }

        // declare @v ...;declare c cursor for <select>;open c;fetch next from c into @v;
        // while @@fetch_status=0 begin if not exists(<check>) <insert>;fetch next from c into @v;end;close c;deallocate c;
        private static readonly Regex Cursor = new Regex(
            @"^\s*declare\s+(@\w+)\s+as\s+\w+\s*;\s*declare\s+(\w+)\s+cursor\s+for\s+(.*?)\s*;\s*open\s+\2\s*;\s*" +
            @"fetch\s+next\s+from\s+\2\s+into\s+\1\s*;\s*while\s+@@fetch_status\s*=\s*0\s+begin\s+" +
            @"if\s+not\s+exists\s*\((.*)\)\s*(insert\s+.*?)\s*;\s*fetch\s+next\s+from\s+\2\s+into\s+\1\s*;\s*end\s*;\s*" +
            @"close\s+\2\s*;\s*deallocate\s+\2\s*;?\s*$", Options);

        internal static CursorBatch ParseCursorBatch(string sql)
        {
            Match m = Cursor.Match(sql);
            if (!m.Success)
            {
                return null;
            }
            CursorBatch batch = new CursorBatch();
            batch.Variable = m.Groups[1].Value;
            batch.Select = m.Groups[3].Value;
            batch.Check = m.Groups[4].Value;
            batch.Insert = m.Groups[5].Value;
            return batch;
        }

        internal static string Adapt(string sql)
        {
            sql = Regex.Replace(sql, @"'((?:[^']|'')*)'", DateLiteral);
            sql = Regex.Replace(sql, @"\bdbo\.", "", Options);
            // SQL Server's ISNULL converts its result to the type of the first argument; SQLite's
            // ifnull does no such conversion.
            sql = Regex.Replace(sql, @"\bisnull\s*\(", "ifnull(", Options);
            // SQL Server accepts any expression and style in CONVERT. Only a bare or dotted column
            // name with style 20 is rewritten here, and other forms reach SQLite unchanged.
            sql = Regex.Replace(sql, @"\bconvert\s*\(\s*varchar\s*\(\s*(\d+)\s*\)\s*,\s*([\w.]+)\s*,\s*20\s*\)",
                "substr(strftime('%Y-%m-%d %H:%M:%S',$2),1,$1)", Options);
            sql = Top(sql);
            return Aliases(sql);
        }

        private static string DateLiteral(Match m)
        {
            DateTime date;
            if (!DateTime.TryParseExact(m.Groups[1].Value, new string[] { "d", "G" }, CultureInfo.CurrentCulture, DateTimeStyles.None, out date))
            {
                return m.Value;
            }
            return "'" + date.ToString("yyyy-MM-dd HH:mm:ss", CultureInfo.InvariantCulture) + "'";
        }

        // select top N ...  =>  select ... limit N（limit 放在该 select 所在括号或语句的末尾）
        private static string Top(string sql)
        {
            // SQL Server also accepts TOP (n) and TOP n PERCENT. Only a plain digit count is
            // turned into limit, so those forms pass through as written.
            MatchCollection matches = Regex.Matches(sql, @"\bselect\s+top\s+(\d+)\s+", Options);
            for (int i = matches.Count - 1; i >= 0; i--)
            {
                Match m = matches[i];
                int end = ScopeEnd(sql, m.Index);
                sql = sql.Substring(0, end) + " limit " + m.Groups[1].Value + sql.Substring(end);
                sql = sql.Substring(0, m.Index) + "select " + sql.Substring(m.Index + m.Length);
            }
            return sql;
        }

        private static int ScopeEnd(string sql, int start)
        {
            int depth = 0;
            for (int i = start; i < sql.Length; i++)
            {
                char c = sql[i];
                if (c == '\'')
                {
                    i = sql.IndexOf('\'', i + 1);
                    if (i < 0) return sql.Length;
                }
                else if (c == '(') depth++;
                else if (c == ')')
                {
                    if (depth == 0) return i;
                    depth--;
                }
                else if (c == ';' && depth == 0) return i;
            }
            return sql.Length;
        }

        // select 列表中的 alias=expr  =>  expr as alias
        private static readonly Regex AliasItem = new Regex(@"^(\s*)([A-Za-z_]\w*)\s*=\s*(.+?)(\s*)$", Options);

        private static readonly Regex FromAt = new Regex(@"\G\s+from\b", Options);

        private static string Aliases(string sql)
        {
            MatchCollection selects = Regex.Matches(sql, @"\bselect\b", Options);
            for (int s = selects.Count - 1; s >= 0; s--)
            {
                int start = selects[s].Index + selects[s].Length;
                if (InLiteral(sql, start)) continue;
                StringBuilder list = new StringBuilder();
                int depth = 0, itemStart = start, i = start;
                for (; i < sql.Length; i++)
                {
                    char c = sql[i];
                    if (c == '\'')
                    {
                        int close = sql.IndexOf('\'', i + 1);
                        i = close < 0 ? sql.Length - 1 : close;
                    }
                    else if (c == '(') depth++;
                    else if (c == ')')
                    {
                        if (depth == 0) break;
                        depth--;
                    }
                    else if (depth == 0 && (c == ';' || (c == ',')
                        || (char.IsWhiteSpace(c) && FromAt.Match(sql, i).Success)))
                    {
                        if (c != ',') break;
                        list.Append(AliasItem.Replace(sql.Substring(itemStart, i - itemStart), "$1$3 as $2$4")).Append(',');
                        itemStart = i + 1;
                    }
                }
                list.Append(AliasItem.Replace(sql.Substring(itemStart, i - itemStart), "$1$3 as $2$4"));
                sql = sql.Substring(0, start) + list + sql.Substring(i);
            }
            return sql;
        }

        private static bool InLiteral(string sql, int position)
        {
            int quotes = 0;
            for (int i = 0; i < position; i++)
            {
                if (sql[i] == '\'') quotes++;
            }
            return quotes % 2 == 1;
        }
    }
}
