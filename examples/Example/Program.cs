// Signs in, imports a small CSV into a new table, adds a row through ViewAPI and prints the
// table exported as CSV. The argument is the server address, e.g. http://127.0.0.1:5080.
using System;
using System.Collections.Generic;
using System.IO;
using BelriNor;

string server = args.Length > 0 ? args[0] : "http://127.0.0.1:5080";
var client = new AnalyticsClient("example-client-id", "example-client-secret", "example-refresh-token")
{
    AccountsServerURL = server,
    AnalyticsServerURL = server
};
long orgId = 1, workspaceId = 1;
IBulkAPI bulk = client.GetBulkInstance(orgId, workspaceId);

string csvPath = Path.GetTempFileName();
File.WriteAllText(csvPath, "Region,Item,Price\nEast,Pen,12.5\nWest,Book,300\n");
string tableName = "Sales " + DateTime.Now.ToString("HHmmss");
long viewId = long.Parse(bulk.ImportDataInNewTable(tableName, "csv", true, csvPath, null).GetProperty("viewId").GetString());

IViewAPI view = client.GetViewInstance(orgId, workspaceId, viewId);
view.AddRow(new Dictionary<string, string> { { "Region", "North" }, { "Item", "Lamp" }, { "Price", "40" } }, null);

Console.WriteLine("Table '" + tableName + "' (view " + viewId + "):");
using (var reader = new StreamReader(bulk.ExportData(viewId, "csv")))
{
    Console.Write(reader.ReadToEnd());
}
