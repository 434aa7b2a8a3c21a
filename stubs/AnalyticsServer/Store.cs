// Stand-in for the BelriNor analytics server: the state it keeps in memory. Each workspace has
// one in-memory SQLite database whose tables are named as the workspace's tables; the rest of
// each view's state is kept in plain collections.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Text;
using System.Text.Json;
using Microsoft.AspNetCore.Http;
using Microsoft.Data.Sqlite;

namespace BelriNor.Stubs
{
    public class Column
    {
        public long Id;
        public string Name;
        public string Type;
        public bool Hidden;
        public Dictionary<string, object> Lookup;

        public Dictionary<string, object> Info()
        {
            return new Dictionary<string, object>
            {
                { "columnId", Id.ToString() },
                { "columnName", Name },
                { "dataType", Type },
                { "isHidden", Hidden },
                { "lookup", Lookup }
            };
        }
    }

    public class View
    {
        public long Id;
        public Workspace Workspace;
        public string Name;
        public List<Column> Columns = new List<Column>();
        public Dictionary<string, object> LastImport = new Dictionary<string, object>();
        public bool Favorite;
        public string PrivateUrl;
        public string PublicUrl;
        public Dictionary<string, JsonElement> PublishConfig = new Dictionary<string, JsonElement>();
        public JsonElement? SharedDetails;
        /// <summary>
        /// Views built on this one, and the analyses and similar views asked for.
        /// </summary>
        public List<Dictionary<string, object>> Dependents = new List<Dictionary<string, object>>();
        /// <summary>
        /// Formula columns under "formulacolumns" and aggregate formulas under "aggregateformulas".
        /// </summary>
        public Dictionary<string, List<Dictionary<string, object>>> Formulas = new Dictionary<string, List<Dictionary<string, object>>>
        {
            { "formulacolumns", new List<Dictionary<string, object>>() },
            { "aggregateformulas", new List<Dictionary<string, object>>() }
        };
        /// <summary>
        /// The sort columns, and "ASC" or "DESC"; no columns sort in import order.
        /// </summary>
        public List<Column> SortColumns = new List<Column>();
        public string SortOrder;
        public List<long> Tags = new List<long>();
        public List<Dictionary<string, object>> Alerts = new List<Dictionary<string, object>>();

        public Column Column(string name)
        {
            return Columns.FirstOrDefault(c => c.Name == name) ?? throw new Exception("No column " + name + " in view " + Id);
        }

        /// <summary>
        /// INSERT of the named columns into the view's table, their values @p0, @p1, ...
        /// </summary>
        public string Insert(List<string> names)
        {
            return "INSERT INTO " + Store.Quote(Name) + " (" + string.Join(", ", names.Select(Store.Quote)) + ") VALUES (" + string.Join(", ", names.Select((name, i) => "@p" + i)) + ")";
        }

        /// <summary>
        /// UPDATE of the named columns of the view's table, their values @p0, @p1, ...
        /// </summary>
        public string Update(List<string> names)
        {
            return "UPDATE " + Store.Quote(Name) + " SET " + string.Join(", ", names.Select((name, i) => Store.Quote(name) + " = @p" + i));
        }

        /// <summary>
        /// The ORDER BY list of the view's sort, then import order.
        /// </summary>
        public string OrderBy()
        {
            return string.Concat(SortColumns.Where(Columns.Contains).Select(c => Store.Quote(c.Name) + " " + SortOrder + ", ")) + "rowid";
        }

        public Column Column(long columnId)
        {
            return Columns.FirstOrDefault(c => c.Id == columnId) ?? throw new Exception("No column with ID " + columnId + " in view " + Id);
        }
    }

    public class Job
    {
        public Workspace Workspace;
        public Dictionary<string, object> Details;
        public byte[] Content;
    }

    /// <summary>
    /// One workspace of one org, with its SQLite database.
    /// </summary>
    public class Workspace
    {
        public string Key;
        public SqliteConnection Db;

        /// <summary>
        /// Runs SQL whose values are the parameters @p0, @p1, ... and returns the rows changed.
        /// </summary>
        public int Execute(string sql, IEnumerable<object> args = null)
        {
            return Command(sql, args).ExecuteNonQuery();
        }

        /// <summary>
        /// Runs a query and returns its column names and rows.
        /// </summary>
        public (List<string>, List<object[]>) Query(string sql, IEnumerable<object> args = null)
        {
            using (SqliteDataReader reader = Command(sql, args).ExecuteReader())
            {
                List<string> names = Enumerable.Range(0, reader.FieldCount).Select(reader.GetName).ToList();
                var rows = new List<object[]>();
                while (reader.Read())
                {
                    var row = new object[reader.FieldCount];
                    reader.GetValues(row);
                    rows.Add(row);
                }
                return (names, rows);
            }
        }

        private SqliteCommand Command(string sql, IEnumerable<object> args)
        {
            SqliteCommand command = Db.CreateCommand();
            command.CommandText = sql;
            int i = 0;
            foreach (object arg in args ?? new object[0])
            {
                command.Parameters.AddWithValue("@p" + i++, arg ?? DBNull.Value);
            }
            return command;
        }
    }

    public class Store
    {
        private long _lastId = 1000;
        public readonly HashSet<string> Tokens = new HashSet<string>();
        public readonly Dictionary<string, Workspace> Workspaces = new Dictionary<string, Workspace>();
        public readonly Dictionary<long, View> Views = new Dictionary<long, View>();
        public readonly Dictionary<long, Job> ImportJobs = new Dictionary<long, Job>();
        public readonly Dictionary<long, Job> ExportJobs = new Dictionary<long, Job>();
        public readonly Dictionary<string, List<List<string>>> Batches = new Dictionary<string, List<List<string>>>();

        public long NextId()
        {
            return ++_lastId;
        }

        /// <summary>
        /// The workspace of an org, made empty on first use.
        /// </summary>
        public Workspace Workspace(string orgId, long workspaceId)
        {
            string key = orgId + "/" + workspaceId;
            if (!Workspaces.TryGetValue(key, out Workspace workspace))
            {
                workspace = new Workspace { Key = key, Db = new SqliteConnection("Data Source=:memory:") };
                workspace.Db.Open();
                Workspaces[key] = workspace;
            }
            return workspace;
        }

        /// <summary>
        /// The workspace a request names by its org header and path.
        /// </summary>
        public Workspace Workspace(HttpContext ctx)
        {
            return Workspace(ctx.Request.Headers["ZANALYTICS-ORGID"], StandInServer.Id(ctx, "ws"));
        }

        /// <summary>
        /// A view of the request's workspace; an ID the workspace does not hold fails.
        /// </summary>
        public View View(HttpContext ctx, long viewId)
        {
            Workspace workspace = Workspace(ctx);
            if (!Views.TryGetValue(viewId, out View view) || view.Workspace != workspace)
            {
                throw new Exception("View " + viewId + " is not in workspace " + workspace.Key);
            }
            return view;
        }

        public View View(HttpContext ctx)
        {
            return View(ctx, StandInServer.Id(ctx, "view"));
        }

        /// <summary>
        /// A job of the request's workspace; an ID it does not hold fails.
        /// </summary>
        public Job Job(HttpContext ctx, Dictionary<long, Job> jobs)
        {
            long jobId = StandInServer.Id(ctx, "job");
            if (!jobs.TryGetValue(jobId, out Job job) || job.Workspace != Workspace(ctx))
            {
                throw new Exception("No job with ID " + jobId);
            }
            return job;
        }

        /// <summary>
        /// Creates a table and its view with the given columns.
        /// </summary>
        public View CreateView(Workspace workspace, string name, List<Column> columns)
        {
            workspace.Execute("CREATE TABLE " + Quote(name) + " (" + string.Join(", ", columns.Select(c => Quote(c.Name) + " " + SqlType(c.Type))) + ")");
            var view = new View { Id = NextId(), Workspace = workspace, Name = name, Columns = columns };
            Views[view.Id] = view;
            return view;
        }

        public Column NewColumn(string name, string type)
        {
            return new Column { Id = NextId(), Name = name, Type = type };
        }

        public static string SqlType(string dataType)
        {
            return dataType.Contains("NUMBER") || dataType == "CURRENCY" || dataType == "PERCENT" ? "NUMERIC" : "TEXT";
        }

        /// <summary>
        /// A name quoted as an SQL identifier.
        /// </summary>
        public static string Quote(string name)
        {
            return "\"" + name.Replace("\"", "\"\"") + "\"";
        }

        /// <summary>
        /// Reads CSV text into rows of fields; quoted fields may hold commas, quotes and line breaks.
        /// </summary>
        public static List<List<string>> ParseCsv(string text)
        {
            var rows = new List<List<string>>();
            var row = new List<string>();
            var field = new StringBuilder();
            bool quoted = false;
            for (int i = 0; i < text.Length; i++)
            {
                char c = text[i];
                if (quoted && c == '"' && i + 1 < text.Length && text[i + 1] == '"')
                {
                    field.Append(c);
                    i++;
                }
                else if (c == '"')
                {
                    quoted = !quoted;
                }
                else if (quoted || (c != ',' && c != '\n' && c != '\r'))
                {
                    field.Append(c);
                }
                else if (c != '\r')
                {
                    row.Add(field.ToString());
                    field.Clear();
                    if (c == '\n')
                    {
                        rows.Add(row);
                        row = new List<string>();
                    }
                }
            }
            if (field.Length > 0 || row.Count > 0)
            {
                row.Add(field.ToString());
                rows.Add(row);
            }
            return rows.Where(r => r.Count > 1 || r[0] != "").ToList();
        }

        /// <summary>
        /// Reads a JSON array of objects into a header and rows of fields.
        /// </summary>
        public static List<List<string>> ParseJson(string text)
        {
            List<JsonElement> records = JsonDocument.Parse(text).RootElement.EnumerateArray().ToList();
            List<string> header = records.SelectMany(r => r.EnumerateObject().Select(p => p.Name)).Distinct().ToList();
            var rows = new List<List<string>> { header };
            foreach (JsonElement record in records)
            {
                rows.Add(header.Select(name => record.TryGetProperty(name, out JsonElement value) ? (value.ValueKind == JsonValueKind.String ? value.GetString() : value.ValueKind == JsonValueKind.Null ? "" : value.GetRawText()) : "").ToList());
            }
            return rows;
        }

        /// <summary>
        /// Writes query results as CSV text or as a JSON array of objects.
        /// </summary>
        public static byte[] Format(List<string> names, List<object[]> rows, string responseFormat)
        {
            if (responseFormat == "json")
            {
                return JsonSerializer.SerializeToUtf8Bytes(rows.Select(row => Record(names, row)));
            }
            if (responseFormat != "csv")
            {
                throw new Exception("responseFormat " + responseFormat + " is not served by the stand-in");
            }
            var csv = new StringBuilder();
            foreach (IEnumerable<object> line in rows.Prepend(names.ToArray<object>()))
            {
                csv.Append(string.Join(",", line.Select(CsvField))).Append('\n');
            }
            return Encoding.UTF8.GetBytes(csv.ToString());
        }

        /// <summary>
        /// A row as an object of column names and values.
        /// </summary>
        public static Dictionary<string, object> Record(List<string> names, object[] row)
        {
            return names.Select((name, i) => (name, value: row[i] is DBNull ? null : row[i])).ToDictionary(p => p.name, p => p.value);
        }

        private static string CsvField(object value)
        {
            string text = Convert.ToString(value, CultureInfo.InvariantCulture);
            return text.IndexOfAny(new[] { ',', '"', '\n', '\r' }) < 0 ? text : "\"" + text.Replace("\"", "\"\"") + "\"";
        }
    }
}
