// Stand-in for the BelriNor analytics server: the routes of ViewAPI.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.Json;
using Microsoft.AspNetCore.Builder;
using Microsoft.AspNetCore.Http;
using static BelriNor.Stubs.StandInServer;

namespace BelriNor.Stubs
{
    public static class ViewRoutes
    {
        private const string View = "/restapi/v2/workspaces/{ws:long}/views/{view:long}";

        public static void Map(WebApplication app, Store store)
        {
            app.MapPost(View + "/rows", (HttpContext ctx) =>
            {
                View view = store.View(ctx);
                List<JsonProperty> columns = Cfg(ctx).GetProperty("columns").EnumerateObject().ToList();
                view.Workspace.Execute("INSERT INTO " + Store.Quote(view.Name) + " (" + string.Join(", ", columns.Select(c => Store.Quote(c.Name)))
                    + ") VALUES (" + string.Join(", ", columns.Select((c, i) => "@p" + i)) + ")", columns.Select(c => c.Value.GetString()));
                (List<string> names, List<object[]> rows) = view.Workspace.Query("SELECT * FROM " + Store.Quote(view.Name) + " WHERE rowid = last_insert_rowid()", new object[0]);
                return Ok(new Dictionary<string, object> { { "columns", Store.Record(names, rows[0]) } });
            });

            app.MapPut(View + "/rows", (HttpContext ctx) =>
            {
                View view = store.View(ctx);
                List<JsonProperty> columns = Cfg(ctx).GetProperty("columns").EnumerateObject().ToList();
                int updated = view.Workspace.Execute("UPDATE " + Store.Quote(view.Name) + " SET " + string.Join(", ", columns.Select((c, i) => Store.Quote(c.Name) + " = @p" + i))
                    + Where(Cfg(ctx)), columns.Select(c => c.Value.GetString()));
                return Ok(new Dictionary<string, object> { { "updatedColumns", columns.Select(c => c.Name) }, { "updatedRows", updated.ToString() } });
            });

            app.MapDelete(View + "/rows", (HttpContext ctx) =>
            {
                View view = store.View(ctx);
                int deleted = view.Workspace.Execute("DELETE FROM " + Store.Quote(view.Name) + Where(Cfg(ctx)), new object[0]);
                return Ok(new Dictionary<string, object> { { "deletedRows", deleted.ToString() } });
            });
        }
    }
}
