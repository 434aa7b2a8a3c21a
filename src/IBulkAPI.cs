using System.IO;
using System.Collections.Generic;
using System.Text.Json;

namespace BelriNor
{
    /// <summary>
    /// Imports and exports of one workspace; see BulkAPI for the settings each method takes.
    /// </summary>
    public interface IBulkAPI
    {
        /// <summary>Imports a file into a new table; the data holds the new viewId and an import summary.</summary>
        JsonElement ImportDataInNewTable(string tableName, string fileType, bool autoIdentify, string filePath, Dictionary<string, object> config);

        /// <summary>Imports a file into an existing table with importType append, truncateadd or updateadd.</summary>
        JsonElement ImportData(long viewId, string importType, string fileType, bool autoIdentify, string filePath, Dictionary<string, object> config);

        /// <summary>Imports raw data given as a string into a new table.</summary>
        JsonElement ImportRawDataInNewTable(string tableName, string fileType, bool autoIdentify, string rawData, Dictionary<string, object> config);

        /// <summary>Imports raw data given as a string into an existing table.</summary>
        JsonElement ImportRawData(long viewId, string importType, string fileType, bool autoIdentify, string rawData, Dictionary<string, object> config);

        /// <summary>Imports a file into a new table as a job and returns the job ID.</summary>
        long ImportBulkDataInNewTable(string tableName, string fileType, bool autoIdentify, string filePath, Dictionary<string, object> config);

        /// <summary>Imports a CSV file into a new table in batches of batchSize records and returns the job ID.</summary>
        long ImportBulkDataInNewTableAsBatches(string tableName, bool autoIdentify, string filePath, int batchSize, Dictionary<string, object> config);

        /// <summary>Imports a CSV file into an existing table in batches of batchSize records and returns the job ID.</summary>
        long ImportBulkDataAsBatches(long viewId, string importType, bool autoIdentify, string filePath, int batchSize, Dictionary<string, object> config);

        /// <summary>Imports a file into an existing table as a job and returns the job ID.</summary>
        long ImportBulkData(long viewId, string importType, string fileType, bool autoIdentify, string filePath, Dictionary<string, object> config);

        /// <summary>Returns the status and import summary of an import job.</summary>
        JsonElement GetImportJobDetails(long jobId);

        /// <summary>Exports a table's data to the file at filePath.</summary>
        void ExportData(long viewId, string responseFormat, string filePath, Dictionary<string, object> config = null);

        /// <summary>Exports a table's data and returns it as a stream.</summary>
        Stream ExportData(long viewId, string responseFormat, Dictionary<string, object> config = null);

        /// <summary>Exports a table's data as a job and returns the job ID.</summary>
        long InitiateBulkExport(long viewId, string responseFormat, Dictionary<string, object> config);

        /// <summary>Exports the result of a SQL query as a job and returns the job ID.</summary>
        long InitiateBulkExportUsingSQL(string sqlQuery, string responseFormat, Dictionary<string, object> config);

        /// <summary>Returns the status of an export job.</summary>
        JsonElement GetExportJobDetails(long jobId);

        /// <summary>Writes the content of an export job to the file at filePath.</summary>
        void ExportBulkData(long jobId, string filePath);

        /// <summary>Returns the content of an export job as a stream.</summary>
        Stream ExportBulkData(long jobId);
    }
}
