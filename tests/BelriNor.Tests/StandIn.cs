using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text.Json;
using System.Threading;
using BelriNor.Stubs;
using Microsoft.AspNetCore.Builder;
using Xunit;

namespace BelriNor.Tests
{
    /// <summary>
    /// Starts the stand-in server in-process on 127.0.0.1 at a free port, once for all tests.
    /// </summary>
    public class StandIn : IDisposable
    {
        private readonly WebApplication _app;
        private long _lastWorkspaceId;
        public readonly string Url;

        public StandIn()
        {
            _app = StandInServer.Build(new[] { "--urls", "http://127.0.0.1:0" });
            _app.StartAsync().Wait();
            Url = _app.Urls.First();
        }

        /// <summary>
        /// A client signed in with the given refresh token, pointed at the stand-in.
        /// </summary>
        public AnalyticsClient Client(string refreshToken = "refresh-token")
        {
            return new AnalyticsClient("client-id", "client-secret", refreshToken) { AccountsServerURL = Url, AnalyticsServerURL = Url };
        }

        /// <summary>
        /// A workspace ID no other test uses.
        /// </summary>
        public long NewWorkspaceId()
        {
            return Interlocked.Increment(ref _lastWorkspaceId);
        }

        public const string SalesCsv = "Region,Item,Price\nEast,Pen,12.5\nWest,Book,300\nEast,Desk,2500\n";

        /// <summary>
        /// Imports SalesCsv as the table Sales of a new workspace and returns its view ID.
        /// </summary>
        public long NewSalesTable(AnalyticsClient client, long orgId, long workspaceId)
        {
            JsonElement data = client.GetBulkInstance(orgId, workspaceId).ImportDataInNewTable("Sales", "csv", true, WriteFile(SalesCsv), null);
            return long.Parse(data.GetProperty("viewId").GetString());
        }

        public static string Read(Stream stream)
        {
            using (var reader = new StreamReader(stream))
            {
                return reader.ReadToEnd();
            }
        }

        public static string WriteFile(string content)
        {
            string path = Path.GetTempFileName();
            File.WriteAllText(path, content);
            return path;
        }

        public void Dispose()
        {
            _app.StopAsync().Wait();
        }
    }

    /// <summary>
    /// Tests that drive a fresh workspace of org 1 through a signed-in client.
    /// </summary>
    [Collection("stand-in")]
    public abstract class StandInTests
    {
        protected readonly StandIn _standIn;
        protected readonly AnalyticsClient _client;
        protected readonly long _workspaceId;
        protected readonly IBulkAPI _bulk;

        protected StandInTests(StandIn standIn)
        {
            _standIn = standIn;
            _client = standIn.Client();
            _workspaceId = standIn.NewWorkspaceId();
            _bulk = _client.GetBulkInstance(1, _workspaceId);
        }

        protected string ExportCsv(long viewId, Dictionary<string, object> config = null)
        {
            return StandIn.Read(_bulk.ExportData(viewId, "csv", config));
        }
    }

    [CollectionDefinition("stand-in")]
    public class StandInCollection : ICollectionFixture<StandIn>
    {
    }
}
