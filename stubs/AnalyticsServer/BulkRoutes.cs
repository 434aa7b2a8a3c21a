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
        private const string WorkspacePath = "/restapi/v2/workspaces/{ws:long}";
        private const string BulkPath = "/restapi/v2/bulk/workspaces/{ws:long}";

        public static void Map(WebApplication app, Store store)
        {
            app.MapPost(WorkspacePath + "/data", (HttpContext ctx) =>
            {
                return Ok(ImportNew(store, ctx, ReadRows(ctx)));
            });

            app.MapPost(WorkspacePath + "/views/{view:long}/data", (HttpContext ctx) =>
            {
                return Ok(Import(store.View(ctx), Str(Cfg(ctx), "importType"), ReadRows(ctx), Cfg(ctx)));
            });

            app.MapGet(WorkspacePath + "/views/{view:long}/data", (HttpContext ctx) =>
            {
                string responseFormat = Str(Cfg(ctx), "responseFormat");
                return Results.Bytes(Export(store.View(ctx), responseFormat, Cfg(ctx)), ContentType(responseFormat));
            });

            app.MapPost(BulkPath + "/data", (HttpContext ctx) =>
            {
                return ImportJob(store, ctx, ImportNew(store, ctx, ReadRows(ctx)));
            });

            app.MapPost(BulkPath + "/views/{view:long}/data", (HttpContext ctx) =>
            {
                return ImportJob(store, ctx, Import(store.View(ctx), Str(Cfg(ctx), "importType"), ReadRows(ctx), Cfg(ctx)));
            });

            app.MapPost(BulkPath + "/data/batch", (HttpContext ctx) =>
            {
                return ImportBatch(store, ctx, rows => ImportNew(store, ctx, rows));
            });

            app.MapPost(BulkPath + "/views/{view:long}/data/batch", (HttpContext ctx) =>
            {
                View view = store.View(ctx);
                return ImportBatch(store, ctx, rows => Import(view, Str(Cfg(ctx), "importType"), rows, Cfg(ctx)));
            });

            app.MapGet(BulkPath + "/importjobs/{job:long}", (HttpContext ctx) =>
            {
                return Ok(store.Job(ctx, store.ImportJobs).Details);
            });

            app.MapGet(BulkPath + "/views/{view:long}/data", (HttpContext ctx) =>
            {
                return ExportJob(store, ctx, Export(store.View(ctx), Str(Cfg(ctx), "responseFormat"), Cfg(ctx)));
            });

            app.MapGet(BulkPath + "/data", (HttpContext ctx) =>
            {
                (List<string> columns, List<object[]> rows) = store.Workspace(ctx).Query(Str(Cfg(ctx), "sqlQuery"));
                return ExportJob(store, ctx, Store.Format(columns, rows, Str(Cfg(ctx), "responseFormat")));
            });

            app.MapGet(BulkPath + "/exportjobs/{job:long}", (HttpContext ctx) =>
            {
                return Ok(store.Job(ctx, store.ExportJobs).Details);
            });

            app.MapGet(BulkPath + "/exportjobs/{job:long}/data", (HttpContext ctx) =>
            {
                Job job = store.Job(ctx, store.ExportJobs);
                return Results.Bytes(job.Content, ContentType((string)job.Details["responseFormat"]));
            });
        }

        private static string ContentType(string responseFormat)
        {
            return responseFormat == "json" ? "application/json" : "text/csv";
        }

        /// <summary>
        /// Keeps a finished import as a job whose details show it, and answers its ID.
        /// </summary>
        private static IResult ImportJob(Store store, HttpContext ctx, Dictionary<string, object> details)
        {
            return KeepJob(store, ctx, store.ImportJobs, details, null);
        }

        /// <summary>
        /// Keeps an export's content as a job, and answers its ID.
        /// </summary>
        private static IResult ExportJob(Store store, HttpContext ctx, byte[] content)
        {
            return KeepJob(store, ctx, store.ExportJobs, new Dictionary<string, object> { { "responseFormat", Str(Cfg(ctx), "responseFormat") } }, content);
        }

        private static IResult KeepJob(Store store, HttpContext ctx, Dictionary<long, Job> jobs, Dictionary<string, object> details, byte[] content)
        {
            long jobId = store.NextId();
            details["jobId"] = jobId.ToString();
            details["jobStatus"] = "JOB COMPLETED";
            jobs[jobId] = new Job { Workspace = store.Workspace(ctx), Details = details, Content = content };
            return Ok(new Dictionary<string, object> { { "jobId", jobId.ToString() } });
        }

        /// <summary>
        /// Adds a batch to the upload its batchKey names; batchKey "start" opens a new upload and
        /// answers its key. On the last batch all the upload's rows are imported as one job.
        /// </summary>
        private static IResult ImportBatch(Store store, HttpContext ctx, Func<List<List<string>>, Dictionary<string, object>> import)
        {
            JsonElement config = Cfg(ctx);
            string batchKey = Str(config, "batchKey");
            List<List<string>> rows = ReadRows(ctx);
            if (batchKey == "start")
            {
                batchKey = store.NextId().ToString();
                store.Batches[batchKey] = rows;
            }
            else
            {
                List<List<string>> upload = store.Batches.GetValueOrDefault(batchKey) ?? throw new Exception("No batch upload with key " + batchKey);
                upload.AddRange(rows.Skip(1));
            }
            if (!Flag(config, "isLastBatch"))
            {
                return Ok(new Dictionary<string, object> { { "batchKey", batchKey } });
            }
            rows = store.Batches[batchKey];
            store.Batches.Remove(batchKey);
            return ImportJob(store, ctx, import(rows));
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
            bool autoIdentify = Flag(config, "autoIdentify");
            var columns = new List<Column>();
            for (int i = 0; i < rows[0].Count; i++)
            {
                List<string> values = rows.Skip(1).Select(row => i < row.Count ? row[i] : "").Where(value => value != "").ToList();
                bool number = autoIdentify && values.Count > 0 && values.All(value => double.TryParse(value, NumberStyles.Float, CultureInfo.InvariantCulture, out _));
                columns.Add(store.NewColumn(rows[0][i], number ? "NUMBER" : "PLAIN"));
            }
            View view = store.CreateView(store.Workspace(ctx), Str(config, "tableName"), columns);
            return Import(view, "append", rows, config);
        }

        /// <summary>
        /// Adds the rows to the view's table: append adds them, truncateadd first deletes the
        /// table's rows, and updateadd updates the rows whose matchingColumns hold the same
        /// values and adds the others. Empty fields are stored as null.
        /// </summary>
        private static Dictionary<string, object> Import(View view, string importType, List<List<string>> rows, JsonElement config)
        {
            List<string> header = rows[0];
            string update = null;
            string[] matching = null;
            if (importType == "truncateadd")
            {
                view.Workspace.Execute("DELETE FROM " + Store.Quote(view.Name));
            }
            else if (importType == "updateadd")
            {
                matching = (Str(config, "matchingColumns") ?? throw new Exception("updateadd needs matchingColumns")).Split(',').Select(name => name.Trim()).ToArray();
                update = view.Update(header) + " WHERE " + string.Join(" AND ", matching.Select((name, j) => Store.Quote(name) + " = @p" + (header.Count + j)));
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
                    view.Workspace.Execute(view.Insert(header), values);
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
            return new Dictionary<string, object> { { "viewId", view.Id.ToString() }, { "importSummary", view.LastImport } };
        }

        /// <summary>
        /// The view's rows in the given format: its columns, or those named in selectedColumns,
        /// filtered by criteria, in the view's sort order.
        /// </summary>
        private static byte[] Export(View view, string responseFormat, JsonElement config)
        {
            string selected = Str(config, "selectedColumns");
            IEnumerable<string> names = selected == null ? view.Columns.Select(c => c.Name) : selected.Split(',').Select(name => view.Column(name.Trim()).Name);
            string sql = "SELECT " + string.Join(", ", names.Select(Store.Quote)) + " FROM " + Store.Quote(view.Name) + Where(config);
            (List<string> columns, List<object[]> rows) = view.Workspace.Query(sql + " ORDER BY " + view.OrderBy());
            return Store.Format(columns, rows, responseFormat);
        }
    }
}
