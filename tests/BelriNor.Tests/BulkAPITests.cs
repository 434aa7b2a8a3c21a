/*
 * Runs the bulk client's imports, exports and job lookups end to end, and checks most results by
 * exporting the table back as CSV. Each test builds its tables through the client or through
 * _standIn.NewSalesTable, whose three sales rows (Pen, Book, Desk) the expected strings reuse.
 * Import tests compare the import summary counts and the exported rows. Job tests first start a
 * job, then read its details or data by the returned job ID. The expected strings assume rows come
 * back in the order they were added.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text.Json;
using Xunit;

namespace BelriNor.Tests
{
    public class BulkAPITests : StandInTests
    {
        public BulkAPITests(StandIn standIn) : base(standIn)
        {
        }

        [Fact]
        public void ImportDataInNewTableCreatesTheTableFromCsvAndJson()
        {
            JsonElement csv = _bulk.ImportDataInNewTable("Sales", "csv", true, StandIn.WriteFile(StandIn.SalesCsv), null);
            // The JSON rows have a numeric Count and one null Count. The assertion below expects
            // the null to come back as an empty CSV field and the header to follow the objects'
            // property order.
            JsonElement json = _bulk.ImportDataInNewTable("Stock", "json", true, StandIn.WriteFile("[{\"Item\":\"Pen\",\"Count\":4},{\"Item\":\"Ink\",\"Count\":null}]"), null);

            Assert.Equal(3, csv.GetProperty("importSummary").GetProperty("totalRowCount").GetInt32());
            Assert.Equal(3, csv.GetProperty("importSummary").GetProperty("totalColumnCount").GetInt32());
            // A CSV import, exported again, must give back the very same text. That checks the
            // header, the row order and number formatting such as 12.5 at once.
            Assert.Equal(StandIn.SalesCsv, ExportCsv(long.Parse(csv.GetProperty("viewId").GetString())));
            Assert.Equal("Item,Count\nPen,4\nInk,\n", ExportCsv(long.Parse(json.GetProperty("viewId").GetString())));
        }

        [Fact]
        public void ExportDataFiltersAndSelectsColumnsToAFileAndToAStream()
        {
            long viewId = _standIn.NewSalesTable(_client, 1, _workspaceId);
            string path = Path.GetTempFileName();

            // Price > 200 keeps Book (300) and Desk (2500) and drops Pen (12.5). selectedColumns
            // leaves two properties in each JSON row, which the count check below relies on.
            _bulk.ExportData(viewId, "json", path, new Dictionary<string, object> { { "criteria", "Price > 200" }, { "selectedColumns", "Item,Price" } });
            // Region = 'East' keeps Pen and Desk with all three columns, in table order.
            string csv = ExportCsv(viewId, new Dictionary<string, object> { { "criteria", "Region = 'East'" } });

            JsonElement rows = JsonDocument.Parse(File.ReadAllText(path)).RootElement;
            Assert.Equal(new[] { "Book", "Desk" }, rows.EnumerateArray().Select(row => row.GetProperty("Item").GetString()));
            Assert.Equal(2500, rows[1].GetProperty("Price").GetInt32());
            Assert.Equal(2, rows[0].EnumerateObject().Count());
            Assert.Equal("Region,Item,Price\nEast,Pen,12.5\nEast,Desk,2500\n", csv);
        }

        [Fact]
        public void ImportDataAppendsTruncatesAndUpdatesOrAdds()
        {
            long viewId = _standIn.NewSalesTable(_client, 1, _workspaceId);

            JsonElement appended = _bulk.ImportData(viewId, "append", "csv", true, StandIn.WriteFile("Region,Item,Price\nSouth,Cup,8\n"), null);
            string afterAppend = ExportCsv(viewId);
            // Matching on Item: Pen already exists, so its row is updated in place to North and
            // 13. Lamp matches no row and is added at the end, after the appended Cup.
            _bulk.ImportData(viewId, "updateadd", "csv", true, StandIn.WriteFile("Region,Item,Price\nNorth,Pen,13\nNorth,Lamp,40\n"), new Dictionary<string, object> { { "matchingColumns", "Item" } });
            string afterUpdate = ExportCsv(viewId);
            // truncateadd drops every earlier row, so only the single West,Ink row remains.
            _bulk.ImportData(viewId, "truncateadd", "csv", true, StandIn.WriteFile("Region,Item,Price\nWest,Ink,3\n"), null);

            Assert.Equal(1, appended.GetProperty("importSummary").GetProperty("successRowCount").GetInt32());
            Assert.Equal(StandIn.SalesCsv + "South,Cup,8\n", afterAppend);
            Assert.Equal("Region,Item,Price\nNorth,Pen,13\nWest,Book,300\nEast,Desk,2500\nSouth,Cup,8\nNorth,Lamp,40\n", afterUpdate);
            Assert.Equal("Region,Item,Price\nWest,Ink,3\n", ExportCsv(viewId));
        }

        [Fact]
        public void ImportRawDataCreatesAndAppendsFromAString()
        {
            JsonElement created = _bulk.ImportRawDataInNewTable("Raw", "csv", true, "A,B\n1,x\n", null);
            long viewId = long.Parse(created.GetProperty("viewId").GetString());
            _bulk.ImportRawData(viewId, "append", "json", true, "[{\"A\":2,\"B\":\"y\"}]", null);

            Assert.Equal("A,B\n1,x\n2,y\n", ExportCsv(viewId));
        }

        [Fact]
        public void BulkImportsRunAsJobsWhoseDetailsShowTheirSummary()
        {
            long newJobId = _bulk.ImportBulkDataInNewTable("Sales", "csv", true, StandIn.WriteFile(StandIn.SalesCsv), null);
            JsonElement newJob = _bulk.GetImportJobDetails(newJobId);
            long viewId = long.Parse(newJob.GetProperty("viewId").GetString());
            // The append job is looked up right after it starts, and the assertions expect its
            // details to be complete already, with jobStatus and importSummary.
            JsonElement appendJob = _bulk.GetImportJobDetails(_bulk.ImportBulkData(viewId, "append", "csv", true, StandIn.WriteFile("Region,Item,Price\nSouth,Cup,8\n"), null));

            Assert.Equal("JOB COMPLETED", newJob.GetProperty("jobStatus").GetString());
            Assert.Equal(3, newJob.GetProperty("importSummary").GetProperty("totalRowCount").GetInt32());
            Assert.Equal(1, appendJob.GetProperty("importSummary").GetProperty("totalRowCount").GetInt32());
            Assert.Equal(StandIn.SalesCsv + "South,Cup,8\n", ExportCsv(viewId));
        }

        [Fact]
        public void BatchImportsJoinAllBatchesIntoOneJob()
        {
            string fiveRows = "N,Name\n1,a\n2,b\n3,c\n4,d\n5,e\n";
            // Five data rows sent in batches of two still form one job whose summary counts all
            // five rows. The export below shows the header was kept only once.
            JsonElement job = _bulk.GetImportJobDetails(_bulk.ImportBulkDataInNewTableAsBatches("Batched", true, StandIn.WriteFile(fiveRows), 2, null));
            long viewId = long.Parse(job.GetProperty("viewId").GetString());
            // A batch size of five with one data row sends a single batch, which appends row 6.
            _bulk.ImportBulkDataAsBatches(viewId, "append", true, StandIn.WriteFile("N,Name\n6,f\n"), 5, null);

            Assert.Equal(5, job.GetProperty("importSummary").GetProperty("totalRowCount").GetInt32());
            Assert.Equal(fiveRows + "6,f\n", ExportCsv(viewId));
        }

        [Fact]
        public void BulkExportsRunTheViewOrTheSqlQueryAsJobs()
        {
            long viewId = _standIn.NewSalesTable(_client, 1, _workspaceId);
            long viewJobId = _bulk.InitiateBulkExport(viewId, "csv", new Dictionary<string, object> { { "criteria", "Price < 1000" } });
            // The SQL export is not tied to viewId. It names the Sales table created just above
            // and keeps only the East rows, Pen and Desk.
            long sqlJobId = _bulk.InitiateBulkExportUsingSQL("select Item from Sales where Region = 'East'", "json", null);
            string path = Path.GetTempFileName();

            // With a path, the job's data is written to that file. In the next call, without a
            // path, the data is returned and read with StandIn.Read.
            _bulk.ExportBulkData(viewJobId, path);
            string sqlRows = StandIn.Read(_bulk.ExportBulkData(sqlJobId));

            Assert.Equal("JOB COMPLETED", _bulk.GetExportJobDetails(viewJobId).GetProperty("jobStatus").GetString());
            Assert.Equal("Region,Item,Price\nEast,Pen,12.5\nWest,Book,300\n", File.ReadAllText(path));
            Assert.Equal("[{\"Item\":\"Pen\"},{\"Item\":\"Desk\"}]", sqlRows);
        }

        [Fact]
        public void JobLookupsFailForUnknownIdsAndAnEmptyPathBeforeAnyRequest()
        {
            long importJobId = _bulk.ImportBulkDataInNewTable("Sales", "csv", true, StandIn.WriteFile(StandIn.SalesCsv), null);
            IBulkAPI refused = _standIn.Client("").GetBulkInstance(1, _workspaceId);

            // An import job's ID is not an export job ID, so this lookup fails even though the ID
            // exists.
            Assert.Contains("No job with ID", Assert.Throws<Exception>(() => _bulk.GetExportJobDetails(importJobId)).Message);
            Assert.Contains("No job with ID", Assert.Throws<Exception>(() => _bulk.GetImportJobDetails(999999)).Message);
            // The empty file path is expected to fail with ArgumentException before any request is
            // made, so the client built with Client("") is never asked.
            Assert.Throws<ArgumentException>(() => refused.ExportBulkData(importJobId, ""));
        }
    }
}
