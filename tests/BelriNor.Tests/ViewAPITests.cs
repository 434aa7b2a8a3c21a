/*
 * Tests IViewAPI against a fresh sales table that the constructor creates in the inherited
 * workspace for every test. Most tests change the view through one handle and then read the effect
 * back through table metadata, CSV exports or dependents lists, not only through return values.
 * The starting table has columns Region, Item and Price, with rows East/Pen/12.5, West/Book/300
 * and East/Desk/2500, and the expected CSV strings below are built from these rows.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.IO;
using System.Text.Json;
using Xunit;

namespace BelriNor.Tests
{
    public class ViewAPITests : StandInTests
    {
        private readonly long _viewId;
        private readonly IViewAPI _view;

        public ViewAPITests(StandIn standIn) : base(standIn)
        {
            _viewId = standIn.NewSalesTable(_client, 1, _workspaceId);
            _view = _client.GetViewInstance(1, _workspaceId, _viewId);
        }

        /// <summary>
        /// Starts a bulk SQL export in CSV format and passes the returned job to ExportBulkData.
        /// StandIn.Read then turns the result into text for exact string comparison.
        /// </summary>
        private string ExportSql(string sqlQuery)
        {
            return StandIn.Read(_bulk.ExportBulkData(_bulk.InitiateBulkExportUsingSQL(sqlQuery, "csv", null)));
        }

        /// <summary>
        /// Re-reads table metadata on every call, so it reflects the latest change. Single throws
        /// if no column, or more than one, has the name.
        /// </summary>
        private JsonElement Column(string name)
        {
            return _view.GetTableMetadata().GetProperty("columns").EnumerateArray().Single(c => c.GetProperty("columnName").GetString() == name);
        }

        [Fact]
        public void RowsAreAddedUpdatedAndDeletedByCriteria()
        {
            JsonElement added = _view.AddRow(new Dictionary<string, string> { { "Region", "North" }, { "Item", "Lamp" }, { "Price", "40" } }, null);
            JsonElement updated = _view.UpdateRow(new Dictionary<string, string> { { "Price", "15" } }, "Item = 'Pen'", null);
            // Region = 'East' matches Pen and Desk, so 2 rows go. Pen's new price of 15 goes with
            // it.
            int deleted = _view.DeleteRow("Region = 'East'", null);

            Assert.Equal(40, added.GetProperty("columns").GetProperty("Price").GetInt32());
            // The count comes back as a string, not a number.
            Assert.Equal("1", updated.GetProperty("updatedRows").GetString());
            Assert.Equal(2, deleted);
            // Only Book survives from the seed rows, and the added Lamp row comes after it.
            Assert.Equal("Region,Item,Price\nWest,Book,300\nNorth,Lamp,40\n", ExportCsv(_viewId));
        }

        [Fact]
        public void ViewIsRenamedSavedAsAnalysedAndDeleted()
        {
            // The SQL export below selects from Orders, which shows that the rename reached the
            // table name.
            _view.Rename("Orders", null);
            long copyId = _view.SaveAs("Orders copy", null);
            _view.CreateSimilarViews(copyId, 7, null);
            _view.AutoAnalyse(null);
            _view.RefetchData(null);
            IViewAPI copy = _client.GetViewInstance(1, _workspaceId, copyId);
            // Read before the copy is deleted; the final assertion expects the same export to fail
            // afterwards.
            string copyRows = ExportCsv(copyId);
            copy.Delete(null);

            Assert.Equal("Item\nPen\nBook\nDesk\n", ExportSql("select Item from Orders"));
            Assert.Equal(StandIn.SalesCsv, copyRows);
            // The dependents come back in the order of the SaveAs, CreateSimilarViews and
            // AutoAnalyse calls above.
            Assert.Equal(new[] { "saveas", "similarviews", "analysis" }, _view.GetViewDependents().EnumerateArray().Select(v => v.GetProperty("type").GetString()));
            // Index 1 is the similarviews entry, which points at the copy passed to
            // CreateSimilarViews.
            Assert.Equal(copyId.ToString(), _view.GetViewDependents()[1].GetProperty("referenceViewId").GetString());
            // The last import is the RefetchData call, recorded with importType sync.
            Assert.Equal("sync", _view.GetLastImportDetails().GetProperty("importType").GetString());
            Assert.Throws<Exception>(() => ExportCsv(copyId));
        }

        [Fact]
        public void FavouriteFlagShowsInTheMetadata()
        {
            _view.AddFavorite();
            // The flag is captured before removal, so both states can be asserted at the end.
            bool added = _view.GetTableMetadata().GetProperty("isFavorite").GetBoolean();
            _view.RemoveFavorite();

            Assert.True(added);
            Assert.False(_view.GetTableMetadata().GetProperty("isFavorite").GetBoolean());
        }

        [Fact]
        public void PublishedLinksAreKeptUntilRemoved()
        {
            string privateUrl = _view.CreatePrivateURL(null);
            // Asking again returns the link already created rather than a new one.
            string keptPrivateUrl = _view.GetPrivateURL(null);
            _view.RemovePrivateAccess();
            string publicUrl = _view.MakeViewPublic(null);
            // A second publish while the view is public returns the same link.
            string keptPublicUrl = _view.MakeViewPublic(null);
            _view.RemovePublicAccess();
            // The value is sent as the string "false", and it is read back as a string as well.
            _view.UpdatePublishConfigurations(new Dictionary<string, object> { { "includeToolBar", "false" } });

            Assert.EndsWith("/open-view/" + _viewId, _view.GetViewURL(null));
            Assert.Contains("/open-view/" + _viewId, _view.GetEmbedURL(null));
            Assert.Equal(privateUrl, keptPrivateUrl);
            // Once private access is removed, asking for the private link fails.
            Assert.Contains("no private link", Assert.Throws<Exception>(() => _view.GetPrivateURL(null)).Message);
            Assert.Equal(publicUrl, keptPublicUrl);
            // After public access is removed, publishing again gives a new link.
            Assert.NotEqual(publicUrl, _view.MakeViewPublic(null));
            Assert.Equal("false", _view.GetPublishConfigurations().GetProperty("includeToolBar").GetString());
        }

        [Fact]
        public void SharedDetailsAreKeptAndTheOwnerHasAllPermissions()
        {
            // The shared email list is stored as given and appears under sharedDetails in the
            // table metadata.
            _view.UpdateSharedDetails(new Dictionary<string, object> { { "emailIds", new List<string> { "ann@example.com" } } });

            Assert.Equal("ann@example.com", _view.GetTableMetadata().GetProperty("sharedDetails").GetProperty("emailIds")[0].GetString());
            Assert.True(_view.GetMyPermissions().GetProperty("export").GetBoolean());
        }

        [Fact]
        public void ColumnsAreAddedRenamedReorderedHiddenAndLookedUp()
        {
            // The viewId comes back as a string and has to be parsed. The Items table is the
            // lookup target used below.
            long otherViewId = long.Parse(_bulk.ImportRawDataInNewTable("Items", "csv", true, "Item\nPen\n", null).GetProperty("viewId").GetString());
            long itemsColumnId = long.Parse(_client.GetViewInstance(1, _workspaceId, otherViewId).GetTableMetadata().GetProperty("columns")[0].GetProperty("columnId").GetString());
            long columnId = _view.AddColumn("Stock", "NUMBER", null);
            _view.RenameColumn(columnId, "Count");
            // Reordering with just this id moves it to the front, as the final column order Count,
            // Item, Price shows.
            _view.ReorderColumns(new List<long> { columnId }, null);
            _view.HideColumns(new List<long> { columnId });
            // Captured before ShowColumns, which clears the flag again.
            bool hidden = Column("Count").GetProperty("isHidden").GetBoolean();
            _view.ShowColumns(new List<long> { columnId });
            long itemId = long.Parse(Column("Item").GetProperty("columnId").GetString());
            _view.AddLookup(itemId, otherViewId, itemsColumnId, null);
            // Captured before RemoveLookup, which sets the lookup back to JSON null.
            string lookup = Column("Item").GetProperty("lookup").GetProperty("referenceColumnId").GetString();
            _view.RemoveLookup(itemId, null);
            _view.AutoAnalyseColumn(itemId, null);
            // The update uses the column's new name, Count. Rows the criteria miss keep an empty
            // value.
            _view.UpdateRow(new Dictionary<string, string> { { "Count", "5" } }, "Item = 'Pen'", null);
            string withCount = ExportCsv(_viewId);
            // withCount is read before this delete, so both exports show the Region column's
            // before and after.
            _view.DeleteColumn(long.Parse(Column("Region").GetProperty("columnId").GetString()), null);

            Assert.Equal(new[] { "Count", "Item", "Price" }, _view.GetTableMetadata().GetProperty("columns").EnumerateArray().Select(c => c.GetProperty("columnName").GetString()));
            Assert.Equal(columnId.ToString(), Column("Count").GetProperty("columnId").GetString());
            Assert.Equal("NUMBER", Column("Count").GetProperty("dataType").GetString());
            Assert.True(hidden);
            Assert.False(Column("Count").GetProperty("isHidden").GetBoolean());
            Assert.Equal(itemsColumnId.ToString(), lookup);
            Assert.Equal(JsonValueKind.Null, Column("Item").GetProperty("lookup").ValueKind);
            // After AutoAnalyseColumn on Item, the first view dependent names that column.
            Assert.Equal(itemId.ToString(), _view.GetViewDependents()[0].GetProperty("columnId").GetString());
            Assert.Equal("Count,Region,Item,Price\n5,East,Pen,12.5\n,West,Book,300\n,East,Desk,2500\n", withCount);
            Assert.Equal("Count,Item,Price\n5,Pen,12.5\n,Book,300\n,Desk,2500\n", ExportCsv(_viewId));
        }

        [Fact]
        public void UnknownViewAndColumnIdsFail()
        {
            // An id with no table in the workspace fails with a not-in-workspace message.
            IViewAPI unknown = _client.GetViewInstance(1, _workspaceId, 999999);
            // A real view id under another workspace id is refused too, so views are bound to
            // their workspace.
            IViewAPI otherWorkspace = _client.GetViewInstance(1, _workspaceId + 1, _viewId);

            Assert.Contains("View 999999 is not in workspace", Assert.Throws<Exception>(() => unknown.GetTableMetadata()).Message);
            Assert.Throws<Exception>(() => otherWorkspace.AddFavorite());
            // Column ids are checked before any rename takes place.
            Assert.Contains("No column with ID 5", Assert.Throws<Exception>(() => _view.RenameColumn(5, "X")).Message);
        }

        [Fact]
        public void FormulaColumnsAreKeptAndCopiedToTheLikeNamedTable()
        {
            // A second sales table in the same workspace, made with 2 as the first argument. The
            // copy call with 2 as its last argument targets it, and it is read back through
            // GetViewInstance(2, ...).
            long destViewId = _standIn.NewSalesTable(_client, 2, _workspaceId);
            // Column names inside formula expressions are wrapped in double quotes.
            long formulaId = _view.AddFormulaColumn("Total", "\"Price\" * 2", null);
            _view.EditFormulaColumn(formulaId, "\"Price\" * 3", null);
            // Only the edited expression, times 3, is expected at the destination, so the copy
            // takes the formula's current state.
            _view.CopyFormulas(new List<string> { "Total" }, _workspaceId, null, 2);
            long sameOrgWorkspaceId = _standIn.NewWorkspaceId();
            long sameOrgViewId = _standIn.NewSalesTable(_client, 1, sameOrgWorkspaceId);
            // With null as the last argument, the copy goes to the table with the same name in the
            // other workspace.
            _view.CopyFormulas(new List<string> { "Total" }, sameOrgWorkspaceId, null, null);
            long removedId = _view.AddFormulaColumn("Spare", "1", null);
            // Spare is added and then deleted, so Single only holds if the deletion took.
            _view.DeleteFormulaColumn(removedId, null);

            JsonElement formula = Assert.Single(_view.GetFormulaColumns().EnumerateArray());
            Assert.Equal(formulaId.ToString(), formula.GetProperty("formulaId").GetString());
            Assert.Equal("\"Price\" * 3", formula.GetProperty("expression").GetString());
            JsonElement copied = Assert.Single(_client.GetViewInstance(2, _workspaceId, destViewId).GetFormulaColumns().EnumerateArray());
            Assert.Equal("Total", copied.GetProperty("formulaName").GetString());
            Assert.Equal("\"Price\" * 3", copied.GetProperty("expression").GetString());
            Assert.Single(_client.GetViewInstance(1, sameOrgWorkspaceId, sameOrgViewId).GetFormulaColumns().EnumerateArray());
        }

        [Fact]
        public void AggregateFormulasAreKeptPerView()
        {
            long formulaId = _view.AddAggregateFormula("Revenue", "sum(\"Price\")", null);
            long removedId = _view.AddAggregateFormula("Spare", "count(*)", null);
            _view.EditAggregateFormula(formulaId, "avg(\"Price\")", null);
            _view.DeleteAggregateFormula(removedId, null);

            JsonElement formula = Assert.Single(_view.GetAggregateFormulas().EnumerateArray());
            Assert.Equal("avg(\"Price\")", formula.GetProperty("expression").GetString());
            // Aggregate formulas are kept apart from formula columns, so none show up in that
            // list.
            Assert.Empty(_view.GetFormulaColumns().EnumerateArray());
        }

        [Fact]
        public void FormulaChangesAndCopiesFailForUnknownIdsAndTables()
        {
            // One formula exists, so the failure below comes from the unknown ID and not from an
            // empty list.
            _view.AddFormulaColumn("Total", "\"Price\" * 2", null);

            Assert.Contains("No formula with ID 5", Assert.Throws<Exception>(() => _view.EditFormulaColumn(5, "1", null)).Message);
            Assert.Throws<Exception>(() => _view.DeleteAggregateFormula(5, null));
            // The destination table is found by the source table's name, so a workspace with no
            // Sales table is refused.
            Assert.Contains("has no table named Sales", Assert.Throws<Exception>(() => _view.CopyFormulas(new List<string> { "Total" }, _workspaceId + 1000, null, null)).Message);
        }

        [Fact]
        public void MetadataShowsTheLastImportAndWhatDependsOnTheView()
        {
            long priceId = long.Parse(Column("Price").GetProperty("columnId").GetString());
            long otherViewId = long.Parse(_bulk.ImportRawDataInNewTable("Prices", "csv", true, "Price\n1\n", null).GetProperty("viewId").GetString());
            IViewAPI other = _client.GetViewInstance(1, _workspaceId, otherViewId);
            // The other table's first column gets a lookup to Price here. That lookup must then
            // appear among Price's column dependents.
            other.AddLookup(long.Parse(other.GetTableMetadata().GetProperty("columns")[0].GetProperty("columnId").GetString()), _viewId, priceId, null);
            long formulaId = _view.AddFormulaColumn("Total", "\"Price\" * 2", null);
            // Label refers to Item, not Price, so only Total is listed under Price's formula
            // dependents.
            _view.AddFormulaColumn("Label", "\"Item\"", null);
            long copyId = _view.SaveAs("Sales copy", null);

            JsonElement dependents = _view.GetColumnDependents(priceId);
            // Three rows came from the initial import of the sales table.
            Assert.Equal(3, _view.GetLastImportDetails().GetProperty("totalRowCount").GetInt32());
            // The lookup from the other table does not appear among view dependents; only the
            // saved copy does.
            Assert.Equal(copyId.ToString(), Assert.Single(_view.GetViewDependents().EnumerateArray()).GetProperty("viewId").GetString());
            Assert.Equal(formulaId.ToString(), Assert.Single(dependents.GetProperty("formulas").EnumerateArray()).GetProperty("formulaId").GetString());
            Assert.Equal(otherViewId.ToString(), Assert.Single(dependents.GetProperty("lookups").EnumerateArray()).GetProperty("viewId").GetString());
        }

        [Fact]
        public void ExportFollowsTheSortUntilItIsReset()
        {
            long priceId = long.Parse(Column("Price").GetProperty("columnId").GetString());
            _view.SortDataByColumns(new List<long> { priceId }, 2, false, null);
            string sorted = ExportCsv(_viewId);
            _view.SortDataByColumns(null, null, true, null);

            // The order is by number: 2500, 300, 12.5. A text order would have put 300 first.
            Assert.Equal("Region,Item,Price\nEast,Desk,2500\nWest,Book,300\nEast,Pen,12.5\n", sorted);
            // Passing null columns with true clears the sort, and the export returns to the seed
            // order.
            Assert.Equal(StandIn.SalesCsv, ExportCsv(_viewId));
        }

        [Fact]
        public void TagsAreAddedAndRemovedByIdOrAll()
        {
            _view.AddTagsToView(new List<long> { 1, 2, 3 }, null);
            // Removing id 2 with false leaves ids 1 and 3 in their original order.
            _view.RemoveTagsFromView(new List<long> { 2 }, false, null);
            string[] kept = _view.GetViewTags().EnumerateArray().Select(t => t.GetProperty("tagId").GetString()).ToArray();
            // Null ids with true removes every tag.
            _view.RemoveTagsFromView(null, true, null);

            Assert.Equal(new[] { "1", "3" }, kept);
            Assert.Empty(_view.GetViewTags().EnumerateArray());
        }

        [Fact]
        public void AlertsAreKeptWithTheColumnsTheirRulesCanName()
        {
            var rules = new List<Dictionary<string, object>> { new Dictionary<string, object> { { "columnName", "Price" }, { "operator", ">" }, { "value", "1000" } } };
            // The alert rule names the Price column, which is one of the columns the alert
            // metadata offers.
            long alertId = _view.CreateAlert("Big sale", new Dictionary<string, object> { { "frequency", "daily" } }, rules, null);

            JsonElement alert = Assert.Single(_view.GetAlertsInView().EnumerateArray());
            Assert.Equal(alertId.ToString(), alert.GetProperty("alertId").GetString());
            Assert.Equal("Price", alert.GetProperty("rules")[0].GetProperty("columnName").GetString());
            // The alert metadata lists the view's columns in table order.
            Assert.Equal(new[] { "Region", "Item", "Price" }, _view.GetViewMetadataForAlert().GetProperty("columns").EnumerateArray().Select(c => c.GetProperty("columnName").GetString()));
        }
    }
}
