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
        private const string ViewPath = "/restapi/v2/workspaces/{ws:long}/views/{view:long}";

        public static void Map(WebApplication app, Store store)
        {
            app.MapPost(ViewPath + "/rows", (HttpContext ctx) =>
            {
                View view = store.View(ctx);
                List<JsonProperty> columns = Cfg(ctx).GetProperty("columns").EnumerateObject().ToList();
                view.Workspace.Execute(view.Insert(columns.Select(c => c.Name).ToList()), columns.Select(c => c.Value.GetString()));
                (List<string> names, List<object[]> rows) = view.Workspace.Query("SELECT * FROM " + Store.Quote(view.Name) + " WHERE rowid = last_insert_rowid()");
                return Ok(new Dictionary<string, object> { { "columns", Store.Record(names, rows[0]) } });
            });

            app.MapPut(ViewPath + "/rows", (HttpContext ctx) =>
            {
                View view = store.View(ctx);
                List<JsonProperty> columns = Cfg(ctx).GetProperty("columns").EnumerateObject().ToList();
                int updated = view.Workspace.Execute(view.Update(columns.Select(c => c.Name).ToList()) + Where(Cfg(ctx)), columns.Select(c => c.Value.GetString()));
                return Ok(new Dictionary<string, object> { { "updatedColumns", columns.Select(c => c.Name) }, { "updatedRows", updated.ToString() } });
            });

            app.MapDelete(ViewPath + "/rows", (HttpContext ctx) =>
            {
                View view = store.View(ctx);
                int deleted = view.Workspace.Execute("DELETE FROM " + Store.Quote(view.Name) + Where(Cfg(ctx)));
                return Ok(new Dictionary<string, object> { { "deletedRows", deleted.ToString() } });
            });

            app.MapPut(ViewPath, (HttpContext ctx) =>
            {
                View view = store.View(ctx);
                string name = Str(Cfg(ctx), "viewName");
                view.Workspace.Execute("ALTER TABLE " + Store.Quote(view.Name) + " RENAME TO " + Store.Quote(name));
                view.Name = name;
                return Ok();
            });

            app.MapDelete(ViewPath, (HttpContext ctx) =>
            {
                View view = store.View(ctx);
                view.Workspace.Execute("DROP TABLE " + Store.Quote(view.Name));
                store.Views.Remove(view.Id);
                return Ok();
            });

            app.MapPost(ViewPath + "/saveas", (HttpContext ctx) =>
            {
                View view = store.View(ctx);
                string name = Str(Cfg(ctx), "viewName");
                View copy = store.CreateView(view.Workspace, name, view.Columns.Select(c => store.NewColumn(c.Name, c.Type)).ToList());
                string columns = string.Join(", ", view.Columns.Select(c => Store.Quote(c.Name)));
                view.Workspace.Execute("INSERT INTO " + Store.Quote(name) + " (" + columns + ") SELECT " + columns + " FROM " + Store.Quote(view.Name) + " ORDER BY rowid");
                view.Dependents.Add(new Dictionary<string, object> { { "type", "saveas" }, { "viewId", copy.Id.ToString() }, { "viewName", name } });
                return Ok(new Dictionary<string, object> { { "viewId", copy.Id.ToString() } });
            });

            app.MapPost(ViewPath + "/similarviews", (HttpContext ctx) =>
            {
                View view = store.View(ctx);
                View reference = store.View(ctx, long.Parse(Str(Cfg(ctx), "referenceViewId")));
                view.Dependents.Add(new Dictionary<string, object> { { "type", "similarviews" }, { "referenceViewId", reference.Id.ToString() }, { "folderId", Str(Cfg(ctx), "folderId") } });
                return Ok();
            });

            app.MapPost(ViewPath + "/autoanalyse", (HttpContext ctx) =>
            {
                store.View(ctx).Dependents.Add(new Dictionary<string, object> { { "type", "analysis" } });
                return Ok();
            });

            app.MapPost(ViewPath + "/columns/{column:long}/autoanalyse", (HttpContext ctx) =>
            {
                View view = store.View(ctx);
                Column column = view.Column(Id(ctx, "column"));
                view.Dependents.Add(new Dictionary<string, object> { { "type", "analysis" }, { "columnId", column.Id.ToString() } });
                return Ok();
            });

            app.MapGet(ViewPath + "/dependents", (HttpContext ctx) =>
            {
                return Ok(new Dictionary<string, object> { { "views", store.View(ctx).Dependents } });
            });

            app.MapPost(ViewPath + "/sync", (HttpContext ctx) =>
            {
                store.View(ctx).LastImport = new Dictionary<string, object> { { "importType", "sync" }, { "importStatus", "requested" } };
                return Ok();
            });

            app.MapGet(ViewPath + "/importdetails", (HttpContext ctx) =>
            {
                return Ok(store.View(ctx).LastImport);
            });

            app.MapPost(ViewPath + "/favorite", (HttpContext ctx) =>
            {
                store.View(ctx).Favorite = true;
                return Ok();
            });

            app.MapDelete(ViewPath + "/favorite", (HttpContext ctx) =>
            {
                store.View(ctx).Favorite = false;
                return Ok();
            });

            app.MapGet(ViewPath + "/metadata", (HttpContext ctx) =>
            {
                View view = store.View(ctx);
                return Ok(new Dictionary<string, object>
                {
                    { "viewId", view.Id.ToString() },
                    { "viewName", view.Name },
                    { "viewType", "Table" },
                    { "isFavorite", view.Favorite },
                    { "columns", view.Columns.Select(c => c.Info()) },
                    { "sharedDetails", view.SharedDetails }
                });
            });

            app.MapGet(ViewPath + "/publish", (HttpContext ctx) =>
            {
                return Ok(new Dictionary<string, object> { { "viewUrl", ViewUrl(ctx, store.View(ctx)) } });
            });

            app.MapGet(ViewPath + "/publish/embed", (HttpContext ctx) =>
            {
                return Ok(new Dictionary<string, object> { { "embedUrl", ViewUrl(ctx, store.View(ctx)) + "?embed=true" } });
            });

            app.MapGet(ViewPath + "/publish/privatelink", (HttpContext ctx) =>
            {
                View view = store.View(ctx);
                return Ok(new Dictionary<string, object> { { "privateUrl", view.PrivateUrl ?? throw new Exception("View " + view.Id + " has no private link") } });
            });

            app.MapPost(ViewPath + "/publish/privatelink", (HttpContext ctx) =>
            {
                View view = store.View(ctx);
                view.PrivateUrl = ViewUrl(ctx, view) + "?privatelink=" + Guid.NewGuid().ToString("N");
                return Ok(new Dictionary<string, object> { { "privateUrl", view.PrivateUrl } });
            });

            app.MapDelete(ViewPath + "/publish/privatelink", (HttpContext ctx) =>
            {
                store.View(ctx).PrivateUrl = null;
                return Ok();
            });

            app.MapPost(ViewPath + "/publish/public", (HttpContext ctx) =>
            {
                View view = store.View(ctx);
                view.PublicUrl = view.PublicUrl ?? ViewUrl(ctx, view) + "?public=" + Guid.NewGuid().ToString("N");
                return Ok(new Dictionary<string, object> { { "publicUrl", view.PublicUrl } });
            });

            app.MapDelete(ViewPath + "/publish/public", (HttpContext ctx) =>
            {
                store.View(ctx).PublicUrl = null;
                return Ok();
            });

            app.MapGet(ViewPath + "/publish/config", (HttpContext ctx) =>
            {
                return Ok(store.View(ctx).PublishConfig);
            });

            app.MapPut(ViewPath + "/publish/config", (HttpContext ctx) =>
            {
                View view = store.View(ctx);
                foreach (JsonProperty setting in Cfg(ctx).EnumerateObject())
                {
                    view.PublishConfig[setting.Name] = setting.Value;
                }
                return Ok();
            });

            app.MapPut(ViewPath + "/share", (HttpContext ctx) =>
            {
                store.View(ctx).SharedDetails = Cfg(ctx);
                return Ok();
            });

            app.MapGet(ViewPath + "/share/userpermissions", (HttpContext ctx) =>
            {
                store.View(ctx);
                // Who the caller is only the real service knows; the stand-in answers as to the owner.
                var permissions = new[] { "read", "export", "vud", "addRow", "updateRow", "deleteRow", "deleteAllRows", "import", "share" }.ToDictionary(p => p, p => true);
                return Ok(new Dictionary<string, object> { { "permissions", permissions } });
            });

            app.MapPost(ViewPath + "/columns", (HttpContext ctx) =>
            {
                View view = store.View(ctx);
                Column column = store.NewColumn(Str(Cfg(ctx), "columnName"), Str(Cfg(ctx), "dataType"));
                view.Workspace.Execute("ALTER TABLE " + Store.Quote(view.Name) + " ADD COLUMN " + Store.Quote(column.Name) + " " + Store.SqlType(column.Type));
                view.Columns.Add(column);
                return Ok(new Dictionary<string, object> { { "columnId", column.Id.ToString() } });
            });

            app.MapPut(ViewPath + "/columns/{column:long}", (HttpContext ctx) =>
            {
                View view = store.View(ctx);
                Column column = view.Column(Id(ctx, "column"));
                string name = Str(Cfg(ctx), "columnName");
                view.Workspace.Execute("ALTER TABLE " + Store.Quote(view.Name) + " RENAME COLUMN " + Store.Quote(column.Name) + " TO " + Store.Quote(name));
                column.Name = name;
                return Ok();
            });

            app.MapDelete(ViewPath + "/columns/{column:long}", (HttpContext ctx) =>
            {
                View view = store.View(ctx);
                Column column = view.Column(Id(ctx, "column"));
                view.Workspace.Execute("ALTER TABLE " + Store.Quote(view.Name) + " DROP COLUMN " + Store.Quote(column.Name));
                view.Columns.Remove(column);
                return Ok();
            });

            app.MapPost(ViewPath + "/columns/{column:long}/lookup", (HttpContext ctx) =>
            {
                Column column = store.View(ctx).Column(Id(ctx, "column"));
                View reference = store.View(ctx, long.Parse(Str(Cfg(ctx), "referenceViewId")));
                Column referenceColumn = reference.Column(long.Parse(Str(Cfg(ctx), "referenceColumnId")));
                column.Lookup = new Dictionary<string, object> { { "referenceViewId", reference.Id.ToString() }, { "referenceColumnId", referenceColumn.Id.ToString() } };
                return Ok();
            });

            app.MapDelete(ViewPath + "/columns/{column:long}/lookup", (HttpContext ctx) =>
            {
                store.View(ctx).Column(Id(ctx, "column")).Lookup = null;
                return Ok();
            });

            app.MapPut(ViewPath + "/columns/hide", (HttpContext ctx) =>
            {
                return SetHidden(store, ctx, true);
            });

            app.MapPut(ViewPath + "/columns/show", (HttpContext ctx) =>
            {
                return SetHidden(store, ctx, false);
            });

            app.MapPut(ViewPath + "/columns/reorder", (HttpContext ctx) =>
            {
                View view = store.View(ctx);
                List<Column> first = Ids(Cfg(ctx), "columns").Select(view.Column).ToList();
                view.Columns = first.Concat(view.Columns.Except(first)).ToList();
                return Ok();
            });

            foreach ((string path, string key) in new[] { ("formulacolumns", "formulaColumns"), ("aggregateformulas", "aggregateFormulas") })
            {
                app.MapGet(ViewPath + "/" + path, (HttpContext ctx) =>
                {
                    return Ok(new Dictionary<string, object> { { key, store.View(ctx).Formulas[path] } });
                });

                app.MapPost(ViewPath + "/" + path, (HttpContext ctx) =>
                {
                    string formulaId = store.NextId().ToString();
                    store.View(ctx).Formulas[path].Add(Formula(formulaId, Str(Cfg(ctx), "formulaName"), Str(Cfg(ctx), "expression")));
                    return Ok(new Dictionary<string, object> { { "formulaId", formulaId } });
                });

                app.MapPut(ViewPath + "/" + path + "/{formula:long}", (HttpContext ctx) =>
                {
                    FindFormula(store.View(ctx), path, Id(ctx, "formula"))["expression"] = Str(Cfg(ctx), "expression");
                    return Ok();
                });

                app.MapDelete(ViewPath + "/" + path + "/{formula:long}", (HttpContext ctx) =>
                {
                    View view = store.View(ctx);
                    view.Formulas[path].Remove(FindFormula(view, path, Id(ctx, "formula")));
                    return Ok();
                });
            }

            app.MapPost(ViewPath + "/formulas/copy", (HttpContext ctx) =>
            {
                View view = store.View(ctx);
                string orgId = ctx.Request.Headers["ZANALYTICS-DEST-ORGID"];
                orgId = string.IsNullOrEmpty(orgId) ? ctx.Request.Headers["ZANALYTICS-ORGID"] : orgId;
                Workspace destination = store.Workspace(orgId, long.Parse(Str(Cfg(ctx), "destWorkspaceId")));
                View destView = store.Views.Values.FirstOrDefault(v => v.Workspace == destination && v.Name == view.Name)
                    ?? throw new Exception("Workspace " + destination.Key + " has no table named " + view.Name);
                foreach (JsonElement name in Cfg(ctx).GetProperty("formulaColumnNames").EnumerateArray())
                {
                    Dictionary<string, object> formula = view.Formulas["formulacolumns"].FirstOrDefault(f => (string)f["formulaName"] == name.GetString())
                        ?? throw new Exception("No formula column named " + name.GetString() + " in view " + view.Id);
                    destView.Formulas["formulacolumns"].Add(Formula(store.NextId().ToString(), name.GetString(), (string)formula["expression"]));
                }
                return Ok();
            });

            app.MapGet(ViewPath + "/columns/{column:long}/dependents", (HttpContext ctx) =>
            {
                View view = store.View(ctx);
                Column column = view.Column(Id(ctx, "column"));
                // A formula names a column as "Name", in double quotes.
                var formulas = view.Formulas.Values.SelectMany(f => f).Where(f => ((string)f["expression"]).Contains(Store.Quote(column.Name)));
                var lookups = store.Views.Values.Where(v => v.Workspace == view.Workspace).SelectMany(v => v.Columns.Where(c => c.Lookup != null && (string)c.Lookup["referenceColumnId"] == column.Id.ToString())
                    .Select(c => new Dictionary<string, object> { { "viewId", v.Id.ToString() }, { "columnId", c.Id.ToString() } }));
                return Ok(new Dictionary<string, object> { { "formulas", formulas }, { "lookups", lookups } });
            });

            app.MapPut(ViewPath + "/data/sort", (HttpContext ctx) =>
            {
                View view = store.View(ctx);
                JsonElement config = Cfg(ctx);
                view.SortColumns = Flag(config, "resetSort") ? new List<Column>() : Ids(config, "columns").Select(view.Column).ToList();
                view.SortOrder = Str(config, "sortOrder") == "2" ? "DESC" : "ASC";
                return Ok();
            });

            app.MapGet(ViewPath + "/tags", (HttpContext ctx) =>
            {
                return Ok(new Dictionary<string, object> { { "tags", store.View(ctx).Tags.Select(id => new Dictionary<string, object> { { "tagId", id.ToString() } }) } });
            });

            app.MapPost(ViewPath + "/tags", (HttpContext ctx) =>
            {
                View view = store.View(ctx);
                view.Tags = view.Tags.Union(Ids(Cfg(ctx), "tagIds")).ToList();
                return Ok();
            });

            app.MapDelete(ViewPath + "/tags", (HttpContext ctx) =>
            {
                View view = store.View(ctx);
                view.Tags = Flag(Cfg(ctx), "dissociateAll") ? new List<long>() : view.Tags.Except(Ids(Cfg(ctx), "tagIds")).ToList();
                return Ok();
            });

            app.MapGet(ViewPath + "/alerts", (HttpContext ctx) =>
            {
                return Ok(new Dictionary<string, object> { { "alerts", store.View(ctx).Alerts } });
            });

            app.MapPost(ViewPath + "/alerts", (HttpContext ctx) =>
            {
                View view = store.View(ctx);
                JsonElement config = Cfg(ctx);
                string alertId = store.NextId().ToString();
                view.Alerts.Add(new Dictionary<string, object>
                {
                    { "alertId", alertId },
                    { "alertName", Str(config, "alertName") },
                    { "scheduleDetails", config.GetProperty("scheduleDetails") },
                    { "rules", config.GetProperty("rules") }
                });
                return Ok(new Dictionary<string, object> { { "alertId", alertId } });
            });

            app.MapGet(ViewPath + "/alerts/metadata", (HttpContext ctx) =>
            {
                View view = store.View(ctx);
                return Ok(new Dictionary<string, object> { { "viewId", view.Id.ToString() }, { "viewName", view.Name }, { "columns", view.Columns.Select(c => c.Info()) } });
            });
        }

        private static IResult SetHidden(Store store, HttpContext ctx, bool hidden)
        {
            View view = store.View(ctx);
            foreach (long id in Ids(Cfg(ctx), "columnIds"))
            {
                view.Column(id).Hidden = hidden;
            }
            return Ok();
        }

        private static Dictionary<string, object> Formula(string formulaId, string formulaName, string expression)
        {
            return new Dictionary<string, object> { { "formulaId", formulaId }, { "formulaName", formulaName }, { "expression", expression } };
        }

        private static Dictionary<string, object> FindFormula(View view, string path, long formulaId)
        {
            return view.Formulas[path].FirstOrDefault(f => (string)f["formulaId"] == formulaId.ToString())
                ?? throw new Exception("No formula with ID " + formulaId + " in view " + view.Id);
        }

        private static string ViewUrl(HttpContext ctx, View view)
        {
            return ctx.Request.Scheme + "://" + ctx.Request.Host + "/open-view/" + view.Id;
        }
    }
}
