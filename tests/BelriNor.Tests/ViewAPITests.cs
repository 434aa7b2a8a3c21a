using System;
using System.Collections.Generic;
using System.Linq;
using System.IO;
using System.Text.Json;
using Xunit;

namespace BelriNor.Tests
{
    [Collection("stand-in")]
    public class ViewAPITests
    {
        private readonly StandIn _standIn;
        private readonly AnalyticsClient _client;
        private readonly long _workspaceId;
        private readonly IBulkAPI _bulk;
        private readonly long _viewId;
        private readonly IViewAPI _view;

        public ViewAPITests(StandIn standIn)
        {
            _standIn = standIn;
            _client = standIn.Client();
            _workspaceId = standIn.NewWorkspaceId();
            _bulk = _client.GetBulkInstance(1, _workspaceId);
            _viewId = standIn.NewSalesTable(_client, 1, _workspaceId);
            _view = _client.GetViewInstance(1, _workspaceId, _viewId);
        }

        private string ExportCsv(long viewId)
        {
            return StandIn.Read(_bulk.ExportData(viewId, "csv"));
        }

        private string ExportSql(string sqlQuery)
        {
            return StandIn.Read(_bulk.ExportBulkData(_bulk.InitiateBulkExportUsingSQL(sqlQuery, "csv", null)));
        }

        private JsonElement Column(string name)
        {
            return _view.GetTableMetadata().GetProperty("columns").EnumerateArray().Single(c => c.GetProperty("columnName").GetString() == name);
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

        [Fact]
        public void ViewIsRenamedSavedAsAnalysedAndDeleted()
        {
            _view.Rename("Orders", null);
            long copyId = _view.SaveAs("Orders copy", null);
            _view.CreateSimilarViews(copyId, 7, null);
            _view.AutoAnalyse(null);
            _view.RefetchData(null);
            IViewAPI copy = _client.GetViewInstance(1, _workspaceId, copyId);
            string copyRows = ExportCsv(copyId);
            copy.Delete(null);

            Assert.Equal("Item\nPen\nBook\nDesk\n", ExportSql("select Item from Orders"));
            Assert.Equal(StandIn.SalesCsv, copyRows);
            Assert.Equal(new[] { "saveas", "similarviews", "analysis" }, _view.GetViewDependents().EnumerateArray().Select(v => v.GetProperty("type").GetString()));
            Assert.Equal(copyId.ToString(), _view.GetViewDependents()[1].GetProperty("referenceViewId").GetString());
            Assert.Equal("sync", _view.GetLastImportDetails().GetProperty("importType").GetString());
            Assert.Throws<Exception>(() => ExportCsv(copyId));
        }

        [Fact]
        public void FavouriteFlagShowsInTheMetadata()
        {
            _view.AddFavorite();
            bool added = _view.GetTableMetadata().GetProperty("isFavorite").GetBoolean();
            _view.RemoveFavorite();

            Assert.True(added);
            Assert.False(_view.GetTableMetadata().GetProperty("isFavorite").GetBoolean());
        }

        [Fact]
        public void PublishedLinksAreKeptUntilRemoved()
        {
            string privateUrl = _view.CreatePrivateURL(null);
            string keptPrivateUrl = _view.GetPrivateURL(null);
            _view.RemovePrivateAccess();
            string publicUrl = _view.MakeViewPublic(null);
            string keptPublicUrl = _view.MakeViewPublic(null);
            _view.RemovePublicAccess();
            _view.UpdatePublishConfigurations(new Dictionary<string, object> { { "includeToolBar", "false" } });

            Assert.EndsWith("/open-view/" + _viewId, _view.GetViewURL(null));
            Assert.Contains("/open-view/" + _viewId, _view.GetEmbedURL(null));
            Assert.Equal(privateUrl, keptPrivateUrl);
            Assert.Contains("no private link", Assert.Throws<Exception>(() => _view.GetPrivateURL(null)).Message);
            Assert.Equal(publicUrl, keptPublicUrl);
            Assert.NotEqual(publicUrl, _view.MakeViewPublic(null));
            Assert.Equal("false", _view.GetPublishConfigurations().GetProperty("includeToolBar").GetString());
        }

        [Fact]
        public void SharedDetailsAreKeptAndTheOwnerHasAllPermissions()
        {
            _view.UpdateSharedDetails(new Dictionary<string, object> { { "emailIds", new List<string> { "ann@example.com" } } });

            Assert.Equal("ann@example.com", _view.GetTableMetadata().GetProperty("sharedDetails").GetProperty("emailIds")[0].GetString());
            Assert.True(_view.GetMyPermissions().GetProperty("export").GetBoolean());
        }

        [Fact]
        public void ColumnsAreAddedRenamedReorderedHiddenAndLookedUp()
        {
            long otherViewId = long.Parse(_bulk.ImportRawDataInNewTable("Items", "csv", true, "Item\nPen\n", null).GetProperty("viewId").GetString());
            long itemsColumnId = long.Parse(_client.GetViewInstance(1, _workspaceId, otherViewId).GetTableMetadata().GetProperty("columns")[0].GetProperty("columnId").GetString());
            long columnId = _view.AddColumn("Stock", "NUMBER", null);
            _view.RenameColumn(columnId, "Count");
            _view.ReorderColumns(new List<long> { columnId }, null);
            _view.HideColumns(new List<long> { columnId });
            bool hidden = Column("Count").GetProperty("isHidden").GetBoolean();
            _view.ShowColumns(new List<long> { columnId });
            long itemId = long.Parse(Column("Item").GetProperty("columnId").GetString());
            _view.AddLookup(itemId, otherViewId, itemsColumnId, null);
            string lookup = Column("Item").GetProperty("lookup").GetProperty("referenceColumnId").GetString();
            _view.RemoveLookup(itemId, null);
            _view.AutoAnalyseColumn(itemId, null);
            _view.UpdateRow(new Dictionary<string, string> { { "Count", "5" } }, "Item = 'Pen'", null);
            string withCount = ExportCsv(_viewId);
            _view.DeleteColumn(long.Parse(Column("Region").GetProperty("columnId").GetString()), null);

            Assert.Equal(new[] { "Count", "Item", "Price" }, _view.GetTableMetadata().GetProperty("columns").EnumerateArray().Select(c => c.GetProperty("columnName").GetString()));
            Assert.Equal(columnId.ToString(), Column("Count").GetProperty("columnId").GetString());
            Assert.Equal("NUMBER", Column("Count").GetProperty("dataType").GetString());
            Assert.True(hidden);
            Assert.False(Column("Count").GetProperty("isHidden").GetBoolean());
            Assert.Equal(itemsColumnId.ToString(), lookup);
            Assert.Equal(JsonValueKind.Null, Column("Item").GetProperty("lookup").ValueKind);
            Assert.Equal(itemId.ToString(), _view.GetViewDependents()[0].GetProperty("columnId").GetString());
            Assert.Equal("Count,Region,Item,Price\n5,East,Pen,12.5\n,West,Book,300\n,East,Desk,2500\n", withCount);
            Assert.Equal("Count,Item,Price\n5,Pen,12.5\n,Book,300\n,Desk,2500\n", ExportCsv(_viewId));
        }

        [Fact]
        public void UnknownViewAndColumnIdsFail()
        {
            IViewAPI unknown = _client.GetViewInstance(1, _workspaceId, 999999);
            IViewAPI otherWorkspace = _client.GetViewInstance(1, _workspaceId + 1, _viewId);

            Assert.Contains("View 999999 is not in workspace", Assert.Throws<Exception>(() => unknown.GetTableMetadata()).Message);
            Assert.Throws<Exception>(() => otherWorkspace.AddFavorite());
            Assert.Contains("No column with ID 5", Assert.Throws<Exception>(() => _view.RenameColumn(5, "X")).Message);
        }
    }
}
