using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text.Json;
using Xunit;

namespace BelriNor.Tests
{
    [Collection("stand-in")]
    public class BulkAPITests
    {
        private readonly StandIn _standIn;
        private readonly AnalyticsClient _client;
        private readonly long _workspaceId;
        private readonly IBulkAPI _bulk;

        public BulkAPITests(StandIn standIn)
        {
            _standIn = standIn;
            _client = standIn.Client();
            _workspaceId = standIn.NewWorkspaceId();
            _bulk = _client.GetBulkInstance(1, _workspaceId);
        }

        private string ExportCsv(long viewId, Dictionary<string, object> config = null)
        {
            using (var reader = new StreamReader(_bulk.ExportData(viewId, "csv", config)))
            {
                return reader.ReadToEnd();
            }
        }

        [Fact]
        public void ImportDataInNewTableCreatesTheTableFromCsvAndJson()
        {
            JsonElement csv = _bulk.ImportDataInNewTable("Sales", "csv", true, StandIn.WriteFile(StandIn.SalesCsv), null);
            JsonElement json = _bulk.ImportDataInNewTable("Stock", "json", true, StandIn.WriteFile("[{\"Item\":\"Pen\",\"Count\":4},{\"Item\":\"Ink\",\"Count\":null}]"), null);

            Assert.Equal(3, csv.GetProperty("importSummary").GetProperty("totalRowCount").GetInt32());
            Assert.Equal(3, csv.GetProperty("importSummary").GetProperty("totalColumnCount").GetInt32());
            Assert.Equal(StandIn.SalesCsv, ExportCsv(long.Parse(csv.GetProperty("viewId").GetString())));
            Assert.Equal("Item,Count\nPen,4\nInk,\n", ExportCsv(long.Parse(json.GetProperty("viewId").GetString())));
        }

        [Fact]
        public void ExportDataFiltersAndSelectsColumnsToAFileAndToAStream()
        {
            long viewId = _standIn.NewSalesTable(_client, 1, _workspaceId);
            string path = Path.GetTempFileName();

            _bulk.ExportData(viewId, "json", path, new Dictionary<string, object> { { "criteria", "Price > 200" }, { "selectedColumns", "Item,Price" } });
            string csv = ExportCsv(viewId, new Dictionary<string, object> { { "criteria", "Region = 'East'" } });

            JsonElement rows = JsonDocument.Parse(File.ReadAllText(path)).RootElement;
            Assert.Equal(new[] { "Book", "Desk" }, rows.EnumerateArray().Select(row => row.GetProperty("Item").GetString()));
            Assert.Equal(2500, rows[1].GetProperty("Price").GetInt32());
            Assert.Equal(2, rows[0].EnumerateObject().Count());
            Assert.Equal("Region,Item,Price\nEast,Pen,12.5\nEast,Desk,2500\n", csv);
        }
    }
}
