// Stand-in for the BelriNor analytics server: the routes of BulkAPI, imports and exports.
using System;
using System.IO;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Text.Json;
using Microsoft.AspNetCore.Builder;
using Microsoft.AspNetCore.Http;
using static BelriNor.Stubs.StandInServer;

namespace BelriNor.Stubs
{
    public static class BulkRoutes
    {
        private const string Workspace = "/restapi/v2/workspaces/{ws:long}";

        public static void Map(WebApplication app, Store store)
        {
            app.MapPost(Workspace + "/data", (HttpContext ctx) =>
            {
                return Ok(ImportNew(store, ctx, ReadRows(ctx)));
            });

            app.MapGet(Workspace + "/views/{view:long}/data", (HttpContext ctx) =>
            {
                string responseFormat = Str(Cfg(ctx), "responseFormat");
                return Results.Bytes(Export(store.View(ctx), responseFormat, Cfg(ctx)), responseFormat == "json" ? "application/json" : "text/csv");
            });
        }

        /// <summary>
        /// The rows of the uploaded file or raw data, the first one the header.
        /// </summary>
        private static List<List<string>> ReadRows(HttpContext ctx)
        {
            IFormCollection form = ctx.Request.Form;
            string text = form.Files.Count > 0 ? new StreamReader(form.Files[0].OpenReadStream()).ReadToEnd() : form["DATA"].ToString();
            string fileType = Str(Cfg(ctx), "fileType") ?? "csv";
            if (fileType == "json")
            {
                return Store.ParseJson(text);
            }
            if (fileType != "csv")
            {
                throw new Exception("fileType " + fileType + " is not served by the stand-in");
            }
            return Store.ParseCsv(text);
        }

        /// <summary>
        /// Creates a table named by tableName from the rows and imports them. With autoIdentify,
        /// a column whose values are all numbers is a NUMBER column; the others are PLAIN.
        /// </summary>
        private static Dictionary<string, object> ImportNew(Store store, HttpContext ctx, List<List<string>> rows)
        {
            JsonElement config = Cfg(ctx);
            bool autoIdentify = string.Equals(Str(config, "autoIdentify"), "true", StringComparison.OrdinalIgnoreCase);
            var columns = new List<Column>();
            for (int i = 0; i < rows[0].Count; i++)
            {
                List<string> values = rows.Skip(1).Select(row => i < row.Count ? row[i] : "").Where(value => value != "").ToList();
                bool number = autoIdentify && values.Count > 0 && values.All(value => double.TryParse(value, NumberStyles.Float, CultureInfo.InvariantCulture, out _));
                columns.Add(store.NewColumn(rows[0][i], number ? "NUMBER" : "PLAIN"));
            }
            View view = store.CreateView(store.Workspace(ctx), Str(config, "tableName"), columns);
            Dictionary<string, object> data = Import(view, "append", rows, config);
            data["viewId"] = view.Id.ToString();
            return data;
        }

        /// <summary>
        /// Adds the rows to the view's table: append adds them, truncateadd first deletes the
        /// table's rows, and updateadd updates the rows whose matchingColumns hold the same
        /// values and adds the others. Empty fields are stored as null.
        /// </summary>
        private static Dictionary<string, object> Import(View view, string importType, List<List<string>> rows, JsonElement config)
        {
            List<string> header = rows[0];
            string table = Store.Quote(view.Name);
            string insert = "INSERT INTO " + table + " (" + string.Join(", ", header.Select(Store.Quote)) + ") VALUES (" + string.Join(", ", header.Select((name, i) => "@p" + i)) + ")";
            string update = null;
            string[] matching = null;
            if (importType == "truncateadd")
            {
                view.Workspace.Execute("DELETE FROM " + table, new object[0]);
            }
            else if (importType == "updateadd")
            {
                matching = (Str(config, "matchingColumns") ?? throw new Exception("updateadd needs matchingColumns")).Split(',').Select(name => name.Trim()).ToArray();
                update = "UPDATE " + table + " SET " + string.Join(", ", header.Select((name, i) => Store.Quote(name) + " = @p" + i))
                    + " WHERE " + string.Join(" AND ", matching.Select((name, j) => Store.Quote(name) + " = @p" + (header.Count + j)));
            }
            else if (importType != "append")
            {
                throw new Exception("importType " + importType + " is not served by the stand-in");
            }
            foreach (List<string> row in rows.Skip(1))
            {
                List<object> values = header.Select((name, i) => i < row.Count && row[i] != "" ? row[i] : null).ToList<object>();
                if (update == null || view.Workspace.Execute(update, values.Concat(matching.Select(name => values[header.IndexOf(name)]))) == 0)
                {
                    view.Workspace.Execute(insert, values);
                }
            }
            view.LastImport = new Dictionary<string, object>
            {
                { "importType", importType },
                { "totalColumnCount", header.Count },
                { "totalRowCount", rows.Count - 1 },
                { "successRowCount", rows.Count - 1 },
                { "importTime", DateTime.UtcNow.ToString("yyyy-MM-dd HH:mm:ss") }
            };
            return new Dictionary<string, object> { { "importSummary", view.LastImport } };
        }

        /// <summary>
        /// The view's rows in the given format: its columns, or those named in selectedColumns,
        /// filtered by criteria, in import order.
        /// </summary>
        private static byte[] Export(View view, string responseFormat, JsonElement config)
        {
            string selected = Str(config, "selectedColumns");
            IEnumerable<string> names = selected == null ? view.Columns.Select(c => c.Name) : selected.Split(',').Select(name => view.Column(name.Trim()).Name);
            string sql = "SELECT " + string.Join(", ", names.Select(Store.Quote)) + " FROM " + Store.Quote(view.Name) + Where(config);
            (List<string> columns, List<object[]> rows) = view.Workspace.Query(sql + " ORDER BY rowid", new object[0]);
            return Store.Format(columns, rows, responseFormat);
        }
    }
}
