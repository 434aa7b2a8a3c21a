// Stand-in for the BelriNor analytics server and its token service: the web app, its request
// log, sign-in and the helpers the routes share. It serves only the routes the library calls.
using System;
using System.IO;
using System.Collections.Generic;
using System.Linq;
using System.Text.Json;
using System.Threading;
using System.Threading.Tasks;
using Microsoft.AspNetCore.Builder;
using Microsoft.AspNetCore.Http;
using Microsoft.Extensions.Logging;

namespace BelriNor.Stubs
{
    /// <summary>
    /// Builds the stand-in web app over one in-memory Store.
    /// </summary>
    public static class StandInServer
    {
        public static WebApplication Build(string[] args)
        {
            WebApplicationBuilder builder = WebApplication.CreateBuilder(args);
            builder.Logging.SetMinimumLevel(LogLevel.Warning);
            builder.Logging.AddFilter("Microsoft.Hosting.Lifetime", LogLevel.Information);
            WebApplication app = builder.Build();
            var store = new Store();
            // One request at a time, so the state needs no further locking.
            var gate = new SemaphoreSlim(1);

            app.Use(async (ctx, next) =>
            {
                await gate.WaitAsync();
                try
                {
                    string config = ctx.Request.Query["CONFIG"];
                    if (ctx.Request.HasFormContentType)
                    {
                        config = (await ctx.Request.ReadFormAsync())["CONFIG"];
                    }
                    else if (config == null)
                    {
                        config = await new StreamReader(ctx.Request.Body).ReadToEndAsync();
                    }
                    Console.WriteLine(ctx.Request.Method + " " + ctx.Request.Path + " " + config);
                    ctx.Items["CONFIG"] = JsonDocument.Parse(string.IsNullOrEmpty(config) ? "{}" : config).RootElement;
                    string auth = ctx.Request.Headers.Authorization;
                    if (!ctx.Request.Path.StartsWithSegments("/oauth") && (auth == null || !store.Tokens.Contains(auth.Replace("Bearer ", ""))))
                    {
                        await Failure(ctx, 401, "Invalid access token");
                        return;
                    }
                    await next();
                }
                catch (Exception ex)
                {
                    await Failure(ctx, 400, ex.Message);
                }
                finally
                {
                    gate.Release();
                }
            });

            app.MapPost("/oauth/v2/token", async (HttpContext ctx) =>
            {
                string refreshToken = (await ctx.Request.ReadFormAsync())["refresh_token"];
                if (string.IsNullOrEmpty(refreshToken))
                {
                    return Results.Json(new Dictionary<string, object> { { "error", "invalid refresh_token" } }, statusCode: 400);
                }
                string token = Guid.NewGuid().ToString("N");
                store.Tokens.Add(token);
                return Results.Json(new Dictionary<string, object> { { "access_token", token }, { "token_type", "Bearer" } });
            });

            BulkRoutes.Map(app, store);
            ViewRoutes.Map(app, store);
            return app;
        }

        /// <summary>
        /// A success answer carrying data.
        /// </summary>
        internal static IResult Ok(object data)
        {
            return Results.Json(new Dictionary<string, object> { { "status", "success" }, { "data", data } });
        }

        internal static IResult Ok()
        {
            return Ok(new Dictionary<string, object>());
        }

        private static Task Failure(HttpContext ctx, int statusCode, string message)
        {
            ctx.Response.StatusCode = statusCode;
            var error = new Dictionary<string, object> { { "errorCode", 8000 + statusCode }, { "errorMessage", message } };
            return ctx.Response.WriteAsJsonAsync(new Dictionary<string, object> { { "status", "failure" }, { "data", error } });
        }

        /// <summary>
        /// The request's config: its CONFIG parameter or form field, or its JSON body.
        /// </summary>
        internal static JsonElement Cfg(HttpContext ctx)
        {
            return (JsonElement)ctx.Items["CONFIG"];
        }

        /// <summary>
        /// A config value as text (numbers and booleans as written), or null when absent.
        /// </summary>
        internal static string Str(JsonElement config, string key)
        {
            if (!config.TryGetProperty(key, out JsonElement value) || value.ValueKind == JsonValueKind.Null)
            {
                return null;
            }
            return value.ValueKind == JsonValueKind.String ? value.GetString() : value.GetRawText();
        }

        /// <summary>
        /// Whether a config value is true, as a boolean or as the text "true" or "True".
        /// </summary>
        internal static bool Flag(JsonElement config, string key)
        {
            return string.Equals(Str(config, key), "true", StringComparison.OrdinalIgnoreCase);
        }

        /// <summary>
        /// A config value that is an array of IDs.
        /// </summary>
        internal static IEnumerable<long> Ids(JsonElement config, string key)
        {
            return config.GetProperty(key).EnumerateArray().Select(id => id.GetInt64());
        }

        /// <summary>
        /// The WHERE clause of the config's criteria, run as given; none without criteria.
        /// </summary>
        internal static string Where(JsonElement config)
        {
            string criteria = Str(config, "criteria");
            return criteria == null ? "" : " WHERE " + criteria;
        }

        /// <summary>
        /// A numeric route value, such as the view or job ID.
        /// </summary>
        internal static long Id(HttpContext ctx, string name)
        {
            return long.Parse((string)ctx.Request.RouteValues[name]);
        }
    }
}
