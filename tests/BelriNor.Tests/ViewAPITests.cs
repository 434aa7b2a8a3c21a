using System.Collections.Generic;
using System.IO;
using System.Text.Json;
using Xunit;

namespace BelriNor.Tests
{
    [Collection("stand-in")]
    public class ViewAPITests
    {
        private readonly AnalyticsClient _client;
        private readonly IBulkAPI _bulk;
        private readonly long _viewId;
        private readonly IViewAPI _view;

        public ViewAPITests(StandIn standIn)
        {
            _client = standIn.Client();
            long workspaceId = standIn.NewWorkspaceId();
            _bulk = _client.GetBulkInstance(1, workspaceId);
            _viewId = standIn.NewSalesTable(_client, 1, workspaceId);
            _view = _client.GetViewInstance(1, workspaceId, _viewId);
        }

        private string ExportCsv(long viewId)
        {
            using (var reader = new StreamReader(_bulk.ExportData(viewId, "csv")))
            {
                return reader.ReadToEnd();
            }
        }

        [Fact]
        public void RowsAreAddedUpdatedAndDeletedByCriteria()
        {
            JsonElement added = _view.AddRow(new Dictionary<string, string> { { "Region", "North" }, { "Item", "Lamp" }, { "Price", "40" } }, null);
            JsonElement updated = _view.UpdateRow(new Dictionary<string, string> { { "Price", "15" } }, "Item = 'Pen'", null);
            int deleted = _view.DeleteRow("Region = 'East'", null);

            Assert.Equal(40, added.GetProperty("columns").GetProperty("Price").GetInt32());
            Assert.Equal("1", updated.GetProperty("updatedRows").GetString());
            Assert.Equal(2, deleted);
            Assert.Equal("Region,Item,Price\nWest,Book,300\nNorth,Lamp,40\n", ExportCsv(_viewId));
        }
    }
}
