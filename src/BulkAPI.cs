using System;
using System.IO;
using System.Collections.Generic;
using System.Text;
using System.Text.Json;

namespace BelriNor
{
    /// <summary>
    /// This class serves you with BulkAPI methods.
    /// </summary>
    public class BulkAPI : IBulkAPI
    {

        private readonly AnalyticsClient _aClient;
        private readonly string _workspaceEndPoint;
        private readonly string _workspaceBulkEndPoint;
        private readonly Dictionary<string, string> _reqHeaders = new Dictionary<string, string>();


        /// <summary>
        /// The org ID header is added once here and the same dictionary goes with every request
        /// from this instance. Requests from one BulkAPI therefore always carry the org ID it was
        /// built with.
        /// </summary>
        internal BulkAPI(AnalyticsClient ac, long orgId, long workspaceId)
        {
            // Plain endpoints are built by appending the workspace ID. For example, workspaceId 42
            // gives "/restapi/v2/workspaces/42".
            _workspaceEndPoint = "/restapi/v2/workspaces/" + workspaceId;
            // Bulk endpoints use the "/restapi/v2/bulk" prefix, so workspaceId 42 gives
            // "/restapi/v2/bulk/workspaces/42". Job-based calls go through this prefix, while
            // direct imports and exports use the plain one.
            _workspaceBulkEndPoint = "/restapi/v2/bulk/workspaces/" + workspaceId;
            _aClient = ac;
            // Add throws on a duplicate key, which is fine here because the header dictionary is
            // fresh for each instance.
            _reqHeaders.Add("ZANALYTICS-ORGID", orgId.ToString());
        }


        /// <summary>
        /// This method is used to import data to a new table in BelriNor. If the import succeeds, the ID of the newly imported view is returned.
        /// </summary>
        /// <param name="tableName">Specify the name of the new table that needs to be created in BelriNor.</param>
        /// <param name="fileType">Specify the type of the file to be imported.
        /// 'json', 'sql', 'csv', 'tsv', or 'xls'.</param>
        /// <param name="autoIdentify">Specify whether the data types of the columns need to be determined automatically.
        /// true or false
        /// Default: false</param>
        /// <param name="filePath">Absolute path of the data-filepath to be imported.</param>
        /// <param name="config">
        /// <list type="bullet">
        /// <item><description><paramref name="config"/>[“onError”]</description>
        /// <listheader><list type="bullet">
        /// <item><description><paramref name="config"/>[“abort”]</description></item>
        /// <item><description><paramref name="config"/>[“setColumnEmpty”]</description></item>
        /// <item><description><paramref name="config"/>[“skipRow”]</description></item>
        /// </list></listheader>
        /// <br/>
        /// <i>This is an optional parameter on the call-setting.
        /// Specify the action to be performed if a data type mismatch is detected in a cell.</i>
        /// <br/>
        /// Default: “setColumnEmpty”
        /// </item>
        /// <item><description><paramref name="config"/>[“delimiter”]</description>
        /// <listheader><list type="bullet">
        /// <item><description><list type="bullet">
        /// <item><description>Character in <paramref name="config"/>[“delimiter”]</description></item>
        /// <item><description>‘decimal’</description></item>
        /// </list></description></item>
        /// </list></listheader>
        /// <br/>
        /// <i>This is an optional parameter on the call-setting.
        /// Specify the character to be used as a delimiter.
        /// Only to be JSON, Excel, configured for CSV, TSV, and SQL file types.</i>
        /// <br/>
        /// Default: Comma (,)
        /// </item>
        /// <item><description><paramref name="config"/>[“dateFormat”]</description>
        /// <listheader><list type="bullet">
        /// <item><description><list type="bullet">
        /// <item><description>Supported date formats</description></item>
        /// </list></description></item>
        /// </list></listheader>
        /// <br/>
        /// <i>This is an optional parameter on the call-setting.
        /// Specify one of the following date formats that are present in the data-filepath to be imported.
        /// There is no change in the date values in the created workbook.</i>
        /// <br/>
        /// Default: "yyyy-MM-dd"
        /// </item>
        /// <item><description><paramref name="config"/>[“charset”]</description>
        /// <listheader><list type="bullet">
        /// <item><description><list type="bullet">
        /// <item><description>Character encoding</description></item>
        /// </list></description></item>
        /// </list></listheader>
        /// <br/>
        /// <i>This is an optional parameter on the call-setting.
        /// Specify the character encoding used for the data-filepath.
        /// Only to be configured for CSV, TSV, and SQL file types.
        /// ISO-8859-1 is also known as Latin-1.</i>
        /// <br/>
        /// Default: 'UTF-8'
        /// </item>
        /// <item><description><paramref name="config"/>[“tableDesign”]</description>
        /// <listheader><list type="bullet">
        /// <item><description><paramref name="config"/>[“advancedAnalytics”]</description>
        /// <listheader><list type="bullet">
        /// <item><description>“true”</description></item>
        /// <item><description>“false”</description></item>
        /// </list></listheader>
        /// </item>
        /// <item><description><paramref name="config"/>[“storageMode”]</description>
        /// <listheader><list type="bullet">
        /// <item><description>‘maximum_compression’</description></item>
        /// <item><description>‘openness’</description></item>
        /// <item><description>‘in_memory_speed’</description></item>
        /// <item><description>‘fair_balance_speed_compression’</description></item>
        /// </list></listheader>
        /// </item>
        /// </list></listheader>
        /// <br/>
        /// <i>This is an optional parameter on the call-setting.
        /// Specify the capabilities to be enabled or disabled for the new table.
        /// Note: If you do not specify any capabilities for the new table, the capabilities of the current view will be taken.</i>
        /// <br/>
        /// Default: None
        /// </item>
        /// <item><description><paramref name="config"/>[“fileName”]</description>
        /// <listheader><list type="bullet">
        /// <item><description><list type="bullet">
        /// <item><description>File name as in Zip file unless multiple CSV and SQL files are imported</description></item>
        /// </list></description></item>
        /// </list></listheader>
        /// <br/>
        /// <i>This is an optional parameter on the call-setting.
        /// Specify the name of the single file that needs to be imported.
        /// Note: Once you specify the fileName, other files in the zip will not be imported.</i>
        /// <br/>
        /// Default: None
        /// </item>
        /// </list>
        /// </param>
        /// <returns>
        /// <param name="viewId">ID of the newly imported view</param>
        /// </returns>
        public JsonElement ImportDataInNewTable(string tableName, string fileType, bool autoIdentify, string filePath, Dictionary<string, object> config)
        {
            // Importing into a new table posts to the workspace-level "/data" endpoint with no
            // view ID, because the table does not exist yet.
            string endPoint = _workspaceEndPoint + "/data";
            // When config is given, the caller's own dictionary is written to rather than a copy.
            // The keys set below stay in it after the call, and they replace any values the caller
            // put under the same names.
            config = (config == null ? new Dictionary<string, object>() : config);
            // This overwrites any "tableName" already in config. If the caller reuses the same
            // dictionary for a later call, this key is still present in it.
            config["tableName"] = tableName;
            config["fileType"] = fileType;
            // bool.ToString() yields "True" or "False" with a capital first letter, and that exact
            // text is what gets sent.
            config["autoIdentify"] = autoIdentify.ToString();

            // A file path is given and raw data is null, so the upload comes from the file.
            dynamic resp = _aClient.SendImportAPIRequest(endPoint, config, _reqHeaders, filePath, null);
            // resp is dynamic, so GetProperty is resolved at run time. A response without a "data"
            // member fails here, not at compile time.
            return resp.GetProperty("data");
        }

        /// <summary>
        /// This method is used to import data to an existing table in BelriNor
        /// </summary>
        /// <param name="viewId">Specify the ID of the existing table in BelriNor</param>
        /// <param name="importType">Specify the type of import.
        /// This method supports only 'truncateadd', 'append', 'updateadd', 'replace' operations</param>
        /// <param name="fileType">Specify the type of the file to be imported.
        /// 'json', 'sql', 'csv', 'tsv', or 'xls'.</param>
        /// <param name="autoIdentify">Specify whether the data types of the columns need to be determined automatically.
        /// true or false
        /// Default: false</param>
        /// <param name="filePath">Absolute path of the data-filepath to be imported.</param>
        /// <param name="config">
        /// <list type="bullet">
        /// <item><description><paramref name="config"/>[“matchingColumns”]</description>
        /// <listheader><list type="bullet">
        /// <item><description>comma seperated values</description></item>
        /// </list></listheader>
        /// <br/>
        /// <i>This is an optional parameter on the call-setting.
        /// Specify column names (from the data-file to be imported) that must match with the column values set as criteria in the rule.
        /// This is an optional parameter only when importType is updateadd.</i>
        /// <br/>
        /// Default: Primary key columns of the table
        /// </item>
        /// <item><description><paramref name="config"/>[“onError”]</description>
        /// <listheader><list type="bullet">
        /// <item><description><paramref name="config"/>[“abort”]</description></item>
        /// <item><description><paramref name="config"/>[“setcolumnempty”]</description></item>
        /// <item><description><paramref name="config"/>[“skiprow”]</description></item>
        /// </list></listheader>
        /// <br/>
        /// <i>This is an optional parameter on the call-setting.
        /// Specify the action to be performed if a data type mismatch is detected in a cell.</i>
        /// <br/>
        /// Default: “setColumnEmpty”
        /// </item>
        /// <item><description><paramref name="config"/>[“delimiter”]</description>
        /// <listheader><list type="bullet">
        /// <item><description><list type="bullet">
        /// <item><description>Character in <paramref name="config"/>[“delimiter”]</description></item>
        /// <item><description>‘decimal’</description></item>
        /// </list></description></item>
        /// </list></listheader>
        /// <br/>
        /// <i>This is an optional parameter on the call-setting.
        /// Specify the character to be used as a delimiter.
        /// Only to be configured for CSV, TSV and SQL file types.</i>
        /// <br/>
        /// Default: Comma (,)
        /// </item>
        /// <item><description><paramref name="config"/>[“dateFormat”]</description>
        /// <listheader><list type="bullet">
        /// <item><description><list type="bullet">
        /// <item><description>Supported date formats</description></item>
        /// </list></description></item>
        /// </list></listheader>
        /// <br/>
        /// <i>This is an optional parameter on the call-setting.
        /// Specify one of the following date formats that are present in the data-filepath to be imported.
        /// There is no change in the date values in the table.</i>
        /// <br/>
        /// Default: "yyyy-MM-dd"
        /// </item>
        /// <item><description><paramref name="config"/>[“charset”]</description>
        /// <listheader><list type="bullet">
        /// <item><description><list type="bullet">
        /// <item><description>Character encoding</description></item>
        /// </list></description></item>
        /// </list></listheader>
        /// <br/>
        /// <i>This is an optional parameter on the call-setting.
        /// Specify the character encoding used for the data-filepath.
        /// Only to be configured for CSV, TSV, and SQL file types.
        /// The Latin-1 encoding is also supported.</i>
        /// <br/>
        /// Default : 'UTF-8'
        /// </item>
        /// <item><description><paramref name="config"/>[“fileName”]</description>
        /// <listheader><list type="bullet">
        /// <item><description><list type="bullet">
        /// <item><description>File name as in Zip file unless multiple CSV and SQL files are imported</description></item>
        /// </list></description></item>
        /// </list></listheader>
        /// <br/>
        /// <i>This is an optional parameter on the call-setting.
        /// Specify the name of the single file that needs to be imported.
        /// Note: Once you specify the fileName, other files in the zip will not be imported.</i>
        /// <br/>
        /// Default: None
        /// </item>
        /// </list>
        /// </param>
        /// 
        public JsonElement ImportData(long viewId, string importType, string fileType, bool autoIdentify, string filePath, Dictionary<string, object> config)
        {
            // Importing into an existing table targets that view's "/data" endpoint under the
            // plain workspace path. The view ID is appended as is; for example, viewId 7 gives
            // ".../views/7/data".
            string endPoint = _workspaceEndPoint + "/views/" + viewId + "/data";
            // A null config becomes an empty dictionary. A non-null config is filled in place, so
            // the caller sees the added keys afterwards.
            config = (config == null ? new Dictionary<string, object>() : config);
            // This overwrites any "importType" the caller placed in config.
            config["importType"] = importType;
            config["fileType"] = fileType;
            // The value is sent as "True" or "False", not as a JSON boolean.
            config["autoIdentify"] = autoIdentify.ToString();

            // This uses the same file upload path as the new-table import; only the endpoint and
            // the import-specific keys differ.
            dynamic resp = _aClient.SendImportAPIRequest(endPoint, config, _reqHeaders, filePath, null);
            // Only the "data" member of the response is returned; the rest of the envelope is
            // dropped.
            return resp.GetProperty("data");
        }

        /// <summary>
        /// This method is used to import data to a new table in BelriNor. If the import succeeds, the ID of the newly imported view is returned.
        /// </summary>
        /// <param name="tableName">Specify the name of the new table that needs to be created in BelriNor.</param>
        /// <param name="fileType">Specify the type of the file to be imported.
        /// 'json', 'sql', 'csv', 'tsv', or 'xls'.</param>
        /// <param name="autoIdentify">Specify whether the data types of the columns need to be determined automatically.
        /// true or false
        /// Default: false</param>
        /// <param name="rawData">Specify the sql/json data to be imported as string</param>
        /// <param name="config">
        /// <list type="bullet">
        /// <item><description><paramref name="config"/>[“onError”]</description>
        /// <listheader><list type="bullet">
        /// <item><description><paramref name="config"/>[“abort”]</description></item>
        /// <item><description><paramref name="config"/>[“setColumnEmpty”]</description></item>
        /// <item><description><paramref name="config"/>[“skipRow”]</description></item>
        /// </list></listheader>
        /// <br/>
        /// <i>This is an optional parameter on the call-setting.
        /// Specify the action to be performed if a data type mismatch is detected in a cell.</i>
        /// <br/>
        /// Default: “setColumnEmpty”
        /// </item>
        /// <item><description><paramref name="config"/>[“dateFormat”]</description>
        /// <listheader><list type="bullet">
        /// <item><description><list type="bullet">
        /// <item><description>Supported date formats</description></item>
        /// </list></description></item>
        /// </list></listheader>
        /// <br/>
        /// <i>This is an optional parameter on the call-setting.
        /// Specify one of the following date formats that are present in the data-filepath to be imported.
        /// There is no change in the date values in the created workbook.</i>
        /// <br/>
        /// Default: "yyyy-MM-dd"
        /// </item>
        /// <item><description><paramref name="config"/>[“tableDesign”]</description>
        /// <listheader><list type="bullet">
        /// <item><description><paramref name="config"/>[“advancedAnalytics”]</description>
        /// <listheader><list type="bullet">
        /// <item><description>“true”</description></item>
        /// <item><description>“false”</description></item>
        /// </list></listheader>
        /// </item>
        /// <item><description><paramref name="config"/>[“storageMode”]</description>
        /// <listheader><list type="bullet">
        /// <item><description>‘maximum_compression’</description></item>
        /// <item><description>‘openness’</description></item>
        /// <item><description>‘in_memory_speed’</description></item>
        /// <item><description>‘fair_balance_speed_compression’</description></item>
        /// </list></listheader>
        /// </item>
        /// </list></listheader>
        /// <br/>
        /// <i>This is an optional parameter on the call-setting.
        /// Specify the capabilities to be enabled or disabled for the new table.
        /// Note: If you do not specify any capabilities for the new table, the capabilities of the current view will be taken.</i>
        /// <br/>
        /// Default: None
        /// </item>
        /// </list>
        /// </param>
        /// <returns>
        /// <param name="viewId">ID of the newly imported view</param>
        /// </returns>
        public JsonElement ImportRawDataInNewTable(string tableName, string fileType, bool autoIdentify, string rawData, Dictionary<string, object> config)
        {
            // Raw-data imports share the new-table endpoint with file imports; only the payload
            // source differs.
            string endPoint = _workspaceEndPoint + "/data";
            // The caller's dictionary is reused and changed when given, the same as in the file
            // variants.
            config = (config == null ? new Dictionary<string, object>() : config);
            config["tableName"] = tableName;
            config["fileType"] = fileType;
            // The value is sent as "True" or "False".
            config["autoIdentify"] = autoIdentify.ToString();

            // The file path is null and the string is passed as the last argument, so the request
            // body comes from rawData rather than from disk.
            dynamic resp = _aClient.SendImportAPIRequest(endPoint, config, _reqHeaders, null, rawData);
            return resp.GetProperty("data");
        }

        /// <summary>
        /// This method is used to import data to an existing table in BelriNor
        /// </summary>
        /// <param name="viewId">Specify the ID of the existing table in BelriNor</param>
        /// <param name="importType">Specify the type of import.
        /// This method supports only 'truncateadd', 'append', 'updateadd' or 'replace' operations</param>
        /// <param name="fileType">Specify the type of the file to be imported.
        /// 'json', 'sql', 'csv', 'tsv', or 'xls'.</param>
        /// <param name="autoIdentify">Specify whether the data types of the columns need to be determined automatically.
        /// true or false
        /// Default: false</param>
        /// <param name="rawData">Specify the sql/json data to be imported as string</param>
        /// <param name="config">
        /// <list type="bullet">
        /// <item><description><paramref name="config"/>[“matchingColumns”]</description>
        /// <listheader><list type="bullet">
        /// <item><description>comma seperated values</description></item>
        /// </list></listheader>
        /// <br/>
        /// <i>This is an optional parameter on the call-setting.
        /// Specify column names (from the data-file to be imported) that must match with the column values set as criteria in the rule.
        /// This is an optional parameter only when importType is updateadd.</i>
        /// <br/>
        /// Default: Primary key columns of the table
        /// </item>
        /// <item><description><paramref name="config"/>[“onError”]</description>
        /// <listheader><list type="bullet">
        /// <item><description><paramref name="config"/>[“abort”]</description></item>
        /// <item><description><paramref name="config"/>[“setcolumnempty”]</description></item>
        /// <item><description><paramref name="config"/>[“skiprow”]</description></item>
        /// </list></listheader>
        /// <br/>
        /// <i>This is an optional parameter on the call-setting.
        /// Specify the action to be performed if a data type mismatch is detected in a cell.</i>
        /// <br/>
        /// Default: “setColumnEmpty”
        /// </item>
        /// <item><description><paramref name="config"/>[“dateFormat”]</description>
        /// <listheader><list type="bullet">
        /// <item><description><list type="bullet">
        /// <item><description>Supported date formats</description></item>
        /// </list></description></item>
        /// </list></listheader>
        /// <br/>
        /// <i>This is an optional parameter on the call-setting.
        /// Specify one of the following date formats that are present in the data-filepath to be imported.
        /// There is no change in the date values in the table.</i>
        /// <br/>
        /// Default: "yyyy-MM-dd"
        /// </item>
        /// </list>
        /// </param>
        /// 
        public JsonElement ImportRawData(long viewId, string importType, string fileType, bool autoIdentify, string rawData, Dictionary<string, object> config)
        {
            // This is the same existing-view endpoint as ImportData; the data comes from a string
            // instead of a file.
            string endPoint = _workspaceEndPoint + "/views/" + viewId + "/data";
            // A non-null config is changed in place.
            config = (config == null ? new Dictionary<string, object>() : config);
            config["importType"] = importType;
            config["fileType"] = fileType;
            // The value is sent as "True" or "False".
            config["autoIdentify"] = autoIdentify.ToString();

            // The file path is null and rawData carries the content.
            dynamic resp = _aClient.SendImportAPIRequest(endPoint, config, _reqHeaders, null, rawData);
            // Only the "data" member of the response is returned.
            return resp.GetProperty("data");
        }

        /// <summary>
        /// This method is used to import bulk data file to a new table in BelriNor and return the import job id to track the progress of the import.
        /// The size of the file to be uploaded can be upto 1 GB per file.
        /// This API call is processed asynchronously. In order to track the progress of the import, use the Get import status API.
        /// The status of the task can be 'IN_PROGRESS', 'ERROR', 'COMPLETED', or 'STARTED'.
        /// </summary>
        /// <param name="tableName">Specify the name of the new table that needs to be created in BelriNor.</param>
        /// <param name="fileType">Specify the type of the file to be imported.
        /// 'json', 'sql', 'csv', 'tsv', or 'xls'.</param>
        /// <param name="autoIdentify">Specify whether the data types of the columns need to be determined automatically.
        /// true or false
        /// Default: false</param>
        /// <param name="filePath">Absolute path of the data-filepath to be imported.</param>
        /// <param name="config">
        /// <list type="bullet">
        /// <item><description><paramref name="config"/>[“onError”]</description>
        /// <listheader><list type="bullet">
        /// <item><description><paramref name="config"/>[“abort”]</description></item>
        /// <item><description><paramref name="config"/>[“setColumnEmpty”]</description></item>
        /// <item><description><paramref name="config"/>[“skipRow”]</description></item>
        /// </list></listheader>
        /// <br/>
        /// <i>This is an optional parameter on the call-setting.
        /// Specify the action to be performed if a data type mismatch is detected in a cell.</i>
        /// <br/>
        /// Default: “setColumnEmpty”
        /// </item>
        /// <item><description><paramref name="config"/>[“delimiter”]</description>
        /// <listheader><list type="bullet">
        /// <item><description><list type="bullet">
        /// <item><description>Character in <paramref name="config"/>[“delimiter”]</description></item>
        /// <item><description>‘decimal’</description></item>
        /// </list></description></item>
        /// </list></listheader>
        /// <br/>
        /// <i>This is an optional parameter on the call-setting.
        /// Specify the character to be used as a delimiter.
        /// Only to be JSON, Excel, configured for CSV, TSV, and SQL file types.</i>
        /// <br/>
        /// Default: Comma (,)
        /// </item>
        /// <item><description><paramref name="config"/>[“dateFormat”]</description>
        /// <listheader><list type="bullet">
        /// <item><description><list type="bullet">
        /// <item><description>Supported date formats</description></item>
        /// </list></description></item>
        /// </list></listheader>
        /// <br/>
        /// <i>This is an optional parameter on the call-setting.
        /// Specify one of the following date formats that are present in the data-filepath to be imported.
        /// There is no change in the date values in the created workbook.</i>
        /// <br/>
        /// Default: "yyyy-MM-dd"
        /// </item>
        /// <item><description><paramref name="config"/>[“charset”]</description>
        /// <listheader><list type="bullet">
        /// <item><description><list type="bullet">
        /// <item><description>Character encoding</description></item>
        /// </list></description></item>
        /// </list></listheader>
        /// <br/>
        /// <i>This is an optional parameter on the call-setting.
        /// Specify the character encoding used for the data-filepath.
        /// Only to be configured for CSV, TSV, and SQL file types.
        /// ISO-8859-1 is also known as Latin-1.</i>
        /// <br/>
        /// Default: 'UTF-8'
        /// </item>
        /// <item><description><paramref name="config"/>[“tableDesign”]</description>
        /// <listheader><list type="bullet">
        /// <item><description><paramref name="config"/>[“advancedAnalytics”]</description>
        /// <listheader><list type="bullet">
        /// <item><description>“true”</description></item>
        /// <item><description>“false”</description></item>
        /// </list></listheader>
        /// </item>
        /// <item><description><paramref name="config"/>[“storageMode”]</description>
        /// <listheader><list type="bullet">
        /// <item><description>‘maximum_compression’</description></item>
        /// <item><description>‘openness’</description></item>
        /// <item><description>‘in_memory_speed’</description></item>
        /// <item><description>‘fair_balance_speed_compression’</description></item>
        /// </list></listheader>
        /// </item>
        /// </list></listheader>
        /// <br/>
        /// <i>This is an optional parameter on the call-setting.
        /// Specify the capabilities to be enabled or disabled for the new table.
        /// Note: If you do not specify any capabilities for the new table, the capabilities of the current view will be taken.</i>
        /// <br/>
        /// Default: None
        /// </item>
        /// <item><description><paramref name="config"/>[“fileName”]</description>
        /// <listheader><list type="bullet">
        /// <item><description><list type="bullet">
        /// <item><description>File name as in Zip file unless multiple CSV and SQL files are imported</description></item>
        /// </list></description></item>
        /// </list></listheader>
        /// <br/>
        /// <i>This is an optional parameter on the call-setting.
        /// Specify the name of the single file that needs to be imported.
        /// Note: Once you specify the fileName, other files in the zip will not be imported.</i>
        /// <br/>
        /// Default: None
        /// </item>
        /// </list>
        /// </param>
        /// <returns>Returns import job id</returns>
        public long ImportBulkDataInNewTable(string tableName, string fileType, bool autoIdentify, string filePath, Dictionary<string, object> config)
        {
            // The bulk prefix makes this an asynchronous job, so the response carries a job ID
            // rather than the import result.
            string endPoint = _workspaceBulkEndPoint + "/data";
            // A non-null config is changed in place, and the keys below stay in the caller's
            // dictionary.
            config = (config == null ? new Dictionary<string, object>() : config);
            config["tableName"] = tableName;
            config["fileType"] = fileType;
            // The value is sent as "True" or "False".
            config["autoIdentify"] = autoIdentify.ToString();

            // The file is sent through the same upload helper as the direct imports; only the
            // endpoint differs.
            dynamic resp = _aClient.SendImportAPIRequest(endPoint, config, _reqHeaders, filePath, null);
            // The job ID is read as a JSON string and then parsed. GetString throws if "jobId" is
            // not a string, and long.Parse throws FormatException if the text is not a whole
            // number or OverflowException if it is outside the long range.
            return long.Parse(resp.GetProperty("data").GetProperty("jobId").GetString());
        }

        /// <summary>
        /// This method is used to start bulk import of data as batches in CSV format to a new table in BelriNor and return the import job id to track the progress of the import.
        /// This import can be terminated anytime by calling the CancelImport API.
        /// Truncate Append option is also supported to import batches to the same job id when accompanied with 'batchdatafirst' parameter.
        /// This API call is processed asynchronously. In order to track the progress of the import, use the Get import status API.
        /// The status of the task can be 'IN_PROGRESS', 'ERROR', 'COMPLETED', or 'STARTED'.
        /// </summary>
        /// <param name="tableName">Specify the name of the new table that needs to be created in BelriNor.</param>
        /// <param name="autoIdentify">Specify whether the data types of the columns need to be determined automatically.
        /// true or false
        /// Default: false</param>
        /// <param name="filePath">Absolute path of the data-filepath to be imported.</param>
        /// <param name="batchSize">Specify the number of records that must be imported per batch. Optimal batch size is 1 MB.</param>
        /// <param name="config">
        /// <list type="bullet">
        /// <item><description><paramref name="config"/>[“onError”]</description>
        /// <listheader><list type="bullet">
        /// <item><description><paramref name="config"/>[“abort”]</description></item>
        /// <item><description><paramref name="config"/>[“setColumnEmpty”]</description></item>
        /// <item><description><paramref name="config"/>[“skipRow”]</description></item>
        /// </list></listheader>
        /// <br/>
        /// <i>This is an optional parameter on the call-setting.
        /// Specify the action to be performed if a data type mismatch is detected in a cell.</i>
        /// <br/>
        /// Default: “setColumnEmpty”
        /// </item>
        /// <item><description><paramref name="config"/>[“delimiter”]</description>
        /// <listheader><list type="bullet">
        /// <item><description><list type="bullet">
        /// <item><description>Character in <paramref name="config"/>[“delimiter”]</description></item>
        /// <item><description>‘decimal’</description></item>
        /// </list></description></item>
        /// </list></listheader>
        /// <br/>
        /// <i>This is an optional parameter on the call-setting.
        /// Specify the character to be used as a delimiter.
        /// Only to be JSON, Excel, configured for CSV, TSV, and SQL file types.</i>
        /// <br/>
        /// Default: Comma (,)
        /// </item>
        /// <item><description><paramref name="config"/>[“dateFormat”]</description>
        /// <listheader><list type="bullet">
        /// <item><description><list type="bullet">
        /// <item><description>Supported date formats</description></item>
        /// </list></description></item>
        /// </list></listheader>
        /// <br/>
        /// <i>This is an optional parameter on the call-setting.
        /// Specify one of the following date formats that are present in the data-filepath to be imported.
        /// There is no change in the date values in the created workbook.</i>
        /// <br/>
        /// Default: "yyyy-MM-dd"
        /// </item>
        /// <item><description><paramref name="config"/>[“charset”]</description>
        /// <listheader><list type="bullet">
        /// <item><description><list type="bullet">
        /// <item><description>Character encoding</description></item>
        /// </list></description></item>
        /// </list></listheader>
        /// <br/>
        /// <i>This is an optional parameter on the call-setting.
        /// Specify the character encoding used for the data-filepath.
        /// Only to be configured for CSV, TSV, and SQL file types.
        /// ISO-8859-1 is also known as Latin-1.</i>
        /// <br/>
        /// Default: 'UTF-8'
        /// </item>
        /// <item><description><paramref name="config"/>[“tableDesign”]</description>
        /// <listheader><list type="bullet">
        /// <item><description><paramref name="config"/>[“advancedAnalytics”]</description>
        /// <listheader><list type="bullet">
        /// <item><description>“true”</description></item>
        /// <item><description>“false”</description></item>
        /// </list></listheader>
        /// </item>
        /// <item><description><paramref name="config"/>[“storageMode”]</description>
        /// <listheader><list type="bullet">
        /// <item><description>‘maximum_compression’</description></item>
        /// <item><description>‘openness’</description></item>
        /// <item><description>‘in_memory_speed’</description></item>
        /// <item><description>‘fair_balance_speed_compression’</description></item>
        /// </list></listheader>
        /// </item>
        /// </list></listheader>
        /// <br/>
        /// <i>This is an optional parameter on the call-setting.
        /// Specify the capabilities to be enabled or disabled for the new table.
        /// Note: If you do not specify any capabilities for the new table, the capabilities of the current view will be taken.</i>
        /// <br/>
        /// Default: None
        /// </item>
        /// <item><description><paramref name="config"/>[“fileName”]</description>
        /// <listheader><list type="bullet">
        /// <item><description><list type="bullet">
        /// <item><description>File name as in Zip file unless multiple CSV and SQL files are imported</description></item>
        /// </list></description></item>
        /// </list></listheader>
        /// <br/>
        /// <i>This is an optional parameter on the call-setting.
        /// Specify the name of the single file that needs to be imported.
        /// Note: Once you specify the fileName, other files in the zip will not be imported.</i>
        /// <br/>
        /// Default: None
        /// </item>
        /// </list>
        /// </param>
        /// <returns>Returns import job id</returns>
        public long ImportBulkDataInNewTableAsBatches(string tableName, bool autoIdentify, string filePath, int batchSize, Dictionary<string, object> config)
        {
            // Batch imports go to the "/data/batch" endpoint and use the separate batch request
            // helper.
            string endPoint = _workspaceBulkEndPoint + "/data/batch";
            // A non-null config is changed in place.
            config = (config == null ? new Dictionary<string, object>() : config);
            config["tableName"] = tableName;
            // No "fileType" key is set here, unlike the non-batch imports. The file type is
            // whatever the caller supplies in config, if anything.
            config["autoIdentify"] = autoIdentify.ToString();

            // batchSize is handed to the batch helper unchanged; nothing here checks it for zero
            // or negative values.
            dynamic resp = _aClient.SendBatchImportAPIRequest(endPoint, config, _reqHeaders, filePath, batchSize);
            // The job ID is parsed from a string, so a non-numeric value throws FormatException.
            return long.Parse(resp.GetProperty("data").GetProperty("jobId").GetString());
        }

        /// <summary>
        /// This method is used to import bulk data as batches in CSV format to an existing table under a workspace. This import can be terminated anytime by calling the Cancel import API. Truncate Append option is also supported to import batches to the same job ID when accompanied with 'batchdatafirst' parameter. The size of the file to be uploaded can be upto 4 GB per file and for Partner users up to 25 GB. This API call is processed asynchronously. In order to track the progress of the import, use the Get import status API. The status of the task can be 'IN_PROGRESS', 'ERROR', 'COMPLETED', or 'STARTED'.
        /// </summary>
        /// <param name="viewId">Specify the ID of the existing table in BelriNor</param>
        /// <param name="importType">Specify the type of import.
        /// This method supports only 'truncateadd', 'append', 'updateadd' or 'replace' operations</param>
        /// <param name="autoIdentify">Specify whether the data types of the columns need to be determined automatically.
        /// true or false
        /// Default: false</param>
        /// <param name="filePath">Absolute path of the data-filepath to be imported.</param>
        /// <param name="batchSize">Specify the number of records that must be imported per batch. Optimal batch size is 1 MB.</param>
        /// <param name="config">
        /// <list type="bullet">
        /// <item><description><paramref name="config"/>[“matchingColumns”]</description>
        /// <listheader><list type="bullet">
        /// <item><description>comma seperated values</description></item>
        /// </list></listheader>
        /// <br/>
        /// <i>This is an optional parameter on the call-setting.
        /// Specify column names (from the data-file to be imported) that must match with the column values set as criteria in the rule.
        /// This is an optional parameter only when importType is updateadd.</i>
        /// <br/>
        /// Default: Primary key columns of the table
        /// </item>
        /// <item><description><paramref name="config"/>[“onError”]</description>
        /// <listheader><list type="bullet">
        /// <item><description><paramref name="config"/>[“abort”]</description></item>
        /// <item><description><paramref name="config"/>[“setColumnEmpty”]</description></item>
        /// <item><description><paramref name="config"/>[“skipRow”]</description></item>
        /// </list></listheader>
        /// <br/>
        /// <i>This is an optional parameter on the call-setting.
        /// Specify the action to be performed if a data type mismatch is detected in a cell.</i>
        /// <br/>
        /// Default: “setColumnEmpty”
        /// </item>
        /// <item><description><paramref name="config"/>[“delimiter”]</description>
        /// <listheader><list type="bullet">
        /// <item><description><list type="bullet">
        /// <item><description>Character in <paramref name="config"/>[“delimiter”]</description></item>
        /// <item><description>‘decimal’</description></item>
        /// </list></description></item>
        /// </list></listheader>
        /// <br/>
        /// <i>This is an optional parameter on the call-setting.
        /// Specify the character to be used as a delimiter.
        /// Only to be JSON, Excel, configured for CSV, TSV, and SQL file types.</i>
        /// <br/>
        /// Default: Comma (,)
        /// </item>
        /// <item><description><paramref name="config"/>[“dateFormat”]</description>
        /// <listheader><list type="bullet">
        /// <item><description><list type="bullet">
        /// <item><description>Supported date formats</description></item>
        /// </list></description></item>
        /// </list></listheader>
        /// <br/>
        /// <i>This is an optional parameter on the call-setting.
        /// Specify one of the following date formats that are present in the data-filepath to be imported.
        /// There is no change in the date values in the created workbook.</i>
        /// <br/>
        /// Default: "yyyy-MM-dd"
        /// </item>
        /// <item><description><paramref name="config"/>[“charset”]</description>
        /// <listheader><list type="bullet">
        /// <item><description><list type="bullet">
        /// <item><description>Character encoding</description></item>
        /// </list></description></item>
        /// </list></listheader>
        /// <br/>
        /// <i>This is an optional parameter on the call-setting.
        /// Specify the character encoding used for the data-filepath.
        /// Only to be configured for CSV, TSV, and SQL file types.
        /// ISO-8859-1 is also known as Latin-1.</i>
        /// <br/>
        /// Default: 'UTF-8'
        /// </item>
        /// <item><description><paramref name="config"/>[“fileName”]</description>
        /// <listheader><list type="bullet">
        /// <item><description><list type="bullet">
        /// <item><description>File name as in Zip file unless multiple CSV and SQL files are imported</description></item>
        /// </list></description></item>
        /// </list></listheader>
        /// <br/>
        /// <i>This is an optional parameter on the call-setting.
        /// Specify the name of the single file that needs to be imported.
        /// Note: Once you specify the fileName, other files in the zip will not be imported.</i>
        /// <br/>
        /// Default: None
        /// </item>
        /// </list>
        /// </param>
        /// <returns>import job id to check the status of import.</returns>
        public long ImportBulkDataAsBatches(long viewId, string importType, bool autoIdentify, string filePath, int batchSize, Dictionary<string, object> config)
        {
            // Batch import into an existing view appends "/data/batch" to that view's path under
            // the bulk prefix. For example, viewId 7 gives ".../views/7/data/batch".
            string endPoint = _workspaceBulkEndPoint + "/views/" + viewId + "/data/batch";
            // A non-null config is changed in place.
            config = (config == null ? new Dictionary<string, object>() : config);
            config["importType"] = importType;
            // No "fileType" key is added, the same as in the new-table batch import.
            config["autoIdentify"] = autoIdentify.ToString();

            // batchSize is passed on without a range check.
            dynamic resp = _aClient.SendBatchImportAPIRequest(endPoint, config, _reqHeaders, filePath, batchSize);
            // The job ID is parsed from a string, so a non-numeric value throws FormatException.
            return long.Parse(resp.GetProperty("data").GetProperty("jobId").GetString());
        }

        /// <summary>
        /// This method can be used to import bulk data file to an existing table in BelriNor and return the import job id to track the progress of the import.
        /// The size of the file to be uploaded can be upto 1 GB per file.
        /// This API call is processed asynchronously. In order to track the progress of the import, use the Get import status API.
        /// The status of the task can be 'IN_PROGRESS', 'ERROR', 'COMPLETED', or 'STARTED'.
        /// </summary>
        /// <param name="viewId">Specify the ID of the existing table in BelriNor</param>
        /// <param name="importType">Specify the type of import.
        /// This method supports only 'truncateadd', 'append', 'updateadd' or 'replace' operations</param>
        /// <param name="fileType">Specify the type of the file to be imported.
        /// 'json', 'sql', 'csv', 'tsv', or 'xls'.</param>
        /// <param name="autoIdentify">Specify whether the data types of the columns need to be determined automatically.
        /// true or false
        /// Default: false</param>
        /// <param name="filePath">Absolute path of the data-filepath to be imported.</param>
        /// <param name="config">
        /// <list type="bullet">
        /// <item><description><paramref name="config"/>[“matchingColumns”]</description>
        /// <listheader><list type="bullet">
        /// <item><description>comma seperated values</description></item>
        /// </list></listheader>
        /// <br/>
        /// <i>This is an optional parameter on the call-setting.
        /// Specify column names (from the data-file to be imported) that must match with the column values set as criteria in the rule.
        /// This is an optional parameter only when importType is updateadd.</i>
        /// <br/>
        /// Default: Primary key columns of the table
        /// </item>
        /// <item><description><paramref name="config"/>[“onError”]</description>
        /// <listheader><list type="bullet">
        /// <item><description><paramref name="config"/>[“abort”]</description></item>
        /// <item><description><paramref name="config"/>[“setcolumnempty”]</description></item>
        /// <item><description><paramref name="config"/>[“skiprow”]</description></item>
        /// </list></listheader>
        /// <br/>
        /// <i>This is an optional parameter on the call-setting.
        /// Specify the action to be performed if a data type mismatch is detected in a cell.</i>
        /// <br/>
        /// Default: “setColumnEmpty”
        /// </item>
        /// <item><description><paramref name="config"/>[“dateFormat”]</description>
        /// <listheader><list type="bullet">
        /// <item><description><list type="bullet">
        /// <item><description>Supported date formats</description></item>
        /// </list></description></item>
        /// </list></listheader>
        /// <br/>
        /// <i>This is an optional parameter on the call-setting.
        /// Specify one of the following date formats that are present in the data-filepath to be imported.
        /// There is no change in the date values in the table.</i>
        /// <br/>
        /// Default: "yyyy-MM-dd"
        /// </item>
        /// </list>
        /// </param>
        /// <returns>Returns import job id</returns>
        public long ImportBulkData(long viewId, string importType, string fileType, bool autoIdentify, string filePath, Dictionary<string, object> config)
        {
            // This is the existing-view endpoint under the bulk prefix, so it returns a job ID
            // instead of the import result.
            string endPoint = _workspaceBulkEndPoint + "/views/" + viewId + "/data";
            // A non-null config is changed in place.
            config = (config == null ? new Dictionary<string, object>() : config);
            config["importType"] = importType;
            config["fileType"] = fileType;
            // The value is sent as "True" or "False".
            config["autoIdentify"] = autoIdentify.ToString();

            // This uses the same upload helper as ImportData; only the prefix differs.
            dynamic resp = _aClient.SendImportAPIRequest(endPoint, config, _reqHeaders, filePath, null);
            // The job ID is parsed from a string, so a non-numeric value throws FormatException.
            return long.Parse(resp.GetProperty("data").GetProperty("jobId").GetString());
        }

        /// <summary>
        /// This method returns the status of a import.
        /// </summary>
        /// <param name="jobId">Specify the import job id returned by import API call</param>
        /// <returns>job status details as a json object</returns>
        public JsonElement GetImportJobDetails(long jobId)
        {
            // Import jobs are looked up under "importjobs", which is separate from the
            // "exportjobs" path used for exports. An import job ID passed to the export lookup
            // targets a different resource.
            string endPoint = _workspaceBulkEndPoint + "/importjobs/" + jobId;
            // The request is a GET with no parameters; only the org header goes with it.
            dynamic resp = _aClient.SendAPIRequest("GET", endPoint, null, _reqHeaders);
            // Only the "data" member of the response is returned.
            return resp.GetProperty("data");
        }


        /// <summary>
        ///  This method exports data from a table in BelriNor and saves the file at the specified path.
        /// </summary>
        /// <param name="viewId">Specify the ID of the existing table in BelriNor.</param>
        /// <param name="responseFormat">Specify the format of the file to be exported.
        /// 'csv', 'tsv', 'json', 'pdf','xls', 'xlsx', 'html' or 'zip'</param>
        /// <param name="filePath">Absolute path of the data-filepath to be exported.</param>
        /// <param name="config">
        /// <list type="bullet">
        /// <item><description><paramref name="config"/>["SQLQuery"]</description>
        /// <listheader><list type="bullet">
        /// <item><description><list type="bullet">
        /// <item><description>Valid SQL query</description></item>
        /// </list></description></item>
        /// </list></listheader>
        /// <br/>
        /// <i>This is an optional parameter on the call-setting.
        /// Use this option to export selected data from the selected table in BelriNor corresponding to the SQL query specified.
        /// Use EVDEZA_ ] in the SQL query instead of "[" and “]” (Square brackets).
        /// Example: "select Item, Price, Category from Sales where Town=’California’"
        /// Note: '+' operator may be used as a wild card character to replace search characters in the place of a URI, but must not be included at the end of the statement.</i>
        /// <br/>
        /// Default: None
        /// </item>
        /// <item><description><paramref name="config"/>["dateFormat"]</description>
        /// <listheader><list type="bullet">
        /// <item><description><list type="bullet">
        /// <item><description>Valid date format as in BelriNor Application</description></item>
        /// </list></description></item>
        /// </list></listheader>
        /// <br/>
        /// <i>This is an optional parameter on the call-setting.
        /// Specify one of the following date formats that needs to be used for all the date columns present in the exported file.</i>
        /// <br/>
        /// Default: "yyyy-MM-dd"
        /// </item>
        /// <item><description><paramref name="config"/>["dateTimeFormat"]</description>
        /// <listheader><list type="bullet">
        /// <item><description><list type="bullet">
        /// <item><description>Valid date time format as in BelriNor Application</description></item>
        /// </list></description></item>
        /// </list></listheader>
        /// <br/>
        /// <i>This is an optional parameter on the call-setting.
        /// Specify one of the following date and time formats that needs to be used for all the DateTime columns present in the exported file.</i>
        /// <br/>
        /// Default: "yyyy-MM-dd HH:mm:ss"
        /// </item>
        /// <item><description><paramref name="config"/>["delimiter"]</description>
        /// <listheader><list type="bullet">
        /// <item><description><list type="bullet">
        /// <item><description>Character in <paramref name="config"/>[“delimiter”]</description></item>
        /// <item> <description>‘decimal’</description></item>
        /// </list></description></item>
        /// </list></listheader>
        /// <br/>
        /// <i>This is an optional parameter on the call-setting.
        /// Specify the character to be used as a delimiter.
        /// Allowed values are comma(,), tab, colon(:), semi-colon(;), pipe(|) and tilde(~). Specify "comma" for export responseFormat of type, "tab" for tsv, and semi-colon for HTML.</i>
        /// <br/>
        /// Default: Comma (,)
        /// </item>
        /// <item><description><paramref name="config"/>["selectedColumns"]</description> 
        /// <listheader> <list type="bullet">
        /// <item> <description>comma seperated values</description></item>
        /// </list></listheader>
        /// <br/>
        /// <i>This is an optional parameter on the call-setting.
        /// Specify column names from the table that needs to be exported.
        /// To export all columns of the table, do not include this key in the call-setting.</i>
        /// <br/>
        /// Default: All columns
        /// </item>
        /// <item><description><paramref name="config"/>["criteria"]</description> 
        /// <listheader><list type="bullet">
        /// <item><description><list type="bullet">
        /// <item><description>valid criteria</description></item>
        /// </list></description></item>
        /// </list></listheader>
        /// <br/>
        /// <i>This is an optional parameter on the call-setting.
        /// Criteria allows you to filter out or refine the data that must get exported.
        /// It is a valid expression that returns either true or false. Ex: “Price > 2000”, “Division = ’Baker’”</i>
        /// <br/>
        ///</item>
        /// </list>
        /// </param>
        public void ExportData(long viewId, string responseFormat, string filePath, Dictionary<string, object> config = null)
        {
            // Export reads from the same "/views/{id}/data" path that the direct import writes to.
            // The difference is the request the client sends.
            string endPoint = _workspaceEndPoint + "/views/" + viewId + "/data";
            // Unlike the import methods, this accepts an omitted config through its default value
            // and builds an empty dictionary for it.
            if (config == null)
            {
                config = new Dictionary<string, object>();
            }
            // This overwrites any "responseFormat" already in the caller's dictionary and leaves
            // the key in it after the call.
            config["responseFormat"] = responseFormat;

            // The file path is given and the last argument is false, so the export is written to
            // disk and nothing is returned.
            _aClient.SendExportAPIRequest(endPoint, config, _reqHeaders, filePath, false);
        }

        /// <summary>
        ///  This method returns a stream of from a table in BelriNor
        /// </summary>
        /// <param name="viewId">Specify the ID of the existing table in BelriNor.</param>
        /// <param name="responseFormat">Specify the format of the file to be exported.
        /// 'csv', 'tsv', 'json', 'pdf','xls', 'xlsx', 'html' or 'zip'</param>
        /// <param name="config">
        /// <list type="bullet">
        /// <item><description><paramref name="config"/>["SQLQuery"]</description>
        /// <listheader><list type="bullet">
        /// <item><description><list type="bullet">
        /// <item><description>Valid SQL query</description></item>
        /// </list></description></item>
        /// </list></listheader>
        /// <br/>
        /// <i>This is an optional parameter on the call-setting.
        /// Use this option to export selected data from the selected table in BelriNor corresponding to the SQL query specified.
        /// Use EVDEZA_ ] in the SQL query instead of "[" and “]” (Square brackets).
        /// Example: "select Item, Price, Category from Sales where Town=’California’"
        /// Note: '+' operator may be used as a wild card character to replace search characters in the place of a URI, but must not be included at the end of the statement.</i>
        /// <br/>
        /// Default: None
        /// </item>
        /// <item><description><paramref name="config"/>["dateFormat"]</description>
        /// <listheader><list type="bullet">
        /// <item><description><list type="bullet">
        /// <item><description>Valid date format as in BelriNor Application</description></item>
        /// </list></description></item>
        /// </list></listheader>
        /// <br/>
        /// <i>This is an optional parameter on the call-setting.
        /// Specify one of the following date formats that needs to be used for all the date columns present in the exported file.</i>
        /// <br/>
        /// Default: "yyyy-MM-dd"
        /// </item>
        /// <item><description><paramref name="config"/>["dateTimeFormat"]</description>
        /// <listheader><list type="bullet">
        /// <item><description><list type="bullet">
        /// <item><description>Valid date time format as in BelriNor Application</description></item>
        /// </list></description></item>
        /// </list></listheader>
        /// <br/>
        /// <i>This is an optional parameter on the call-setting.
        /// Specify one of the following date and time formats that needs to be used for all the DateTime columns present in the exported file.</i>
        /// <br/>
        /// Default: "yyyy-MM-dd HH:mm:ss"
        /// </item>
        /// <item><description><paramref name="config"/>["delimiter"]</description>
        /// <listheader><list type="bullet">
        /// <item><description><list type="bullet">
        /// <item><description>Character in <paramref name="config"/>[“delimiter”]</description></item>
        /// <item> <description>‘decimal’</description></item>
        /// </list></description></item>
        /// </list></listheader>
        /// <br/>
        /// <i>This is an optional parameter on the call-setting.
        /// Specify the character to be used as a delimiter.
        /// Allowed values are comma(,), tab, colon(:), semi-colon(;), pipe(|) and tilde(~). Specify "comma" for export responseFormat of type, "tab" for tsv, and semi-colon for HTML.</i>
        /// <br/>
        /// Default: Comma (,)
        /// </item>
        /// <item><description><paramref name="config"/>["selectedColumns"]</description> 
        /// <listheader> <list type="bullet">
        /// <item> <description>comma seperated values</description></item>
        /// </list></listheader>
        /// <br/>
        /// <i>This is an optional parameter on the call-setting.
        /// Specify column names from the table that needs to be exported.
        /// To export all columns of the table, do not include this key in the call-setting.</i>
        /// <br/>
        /// Default: All columns
        /// </item>
        /// <item><description><paramref name="config"/>["criteria"]</description> 
        /// <listheader><list type="bullet">
        /// <item><description><list type="bullet">
        /// <item><description>valid criteria</description></item>
        /// </list></description></item>
        /// </list></listheader>
        /// <br/>
        /// <i>This is an optional parameter on the call-setting.
        /// Criteria allows you to filter out or refine the data that must get exported.
        /// It is a valid expression that returns either true or false. Ex: “Price > 2000”, “Division = ’Baker’”</i>
        /// <br/>
        /// </item>
        /// </list>
        /// </param>
        /// <returns>stream</returns>
        public Stream ExportData(long viewId, string responseFormat, Dictionary<string, object> config = null)
        {
            // This is the same endpoint as the file-writing overload.
            string endPoint = _workspaceEndPoint + "/views/" + viewId + "/data";
            if (config == null)
            {
                config = new Dictionary<string, object>();
            }
            // This overwrites any "responseFormat" in the caller's dictionary.
            config["responseFormat"] = responseFormat;

            // The file path is null and the last argument is true, so the content comes back as a
            // stream. The caller is responsible for disposing that stream.
            return _aClient.SendExportAPIRequest(endPoint, config, _reqHeaders, null, true);
        }



        /// <summary>
        /// This method exports bulk data from a table in BelriNor as an asynchronous job and returns the job ID to track the progress of the export. a method Get Export Status can be used to check the status and download data.
		/// If the size of the exported data is more than 1000,000 in CSV or JSON format, the exported data will be returned in a zipped folder as 1000,000 records per file for CSV and tsv format & 200,000 records per file for JSON format.
        /// </summary>
        /// <param name="viewId">Specify the ID of the existing table in BelriNor.</param>
        /// <param name="responseFormat">Specify the format of the file to be exported.
        /// 'csv', 'tsv', 'json', 'pdf','xls', 'xlsx', 'html' or 'zip'</param>
        /// <param name="config">
        /// <list type="bullet">
        /// <item><description><paramref name="config"/>["SQLQuery"]</description>
        /// <listheader><list type="bullet">
        /// <item><description><list type="bullet">
        /// <item><description>Valid SQL query</description></item>
        /// </list></description></item>
        /// </list></listheader>
        /// <br/>
        /// <i>This is an optional parameter on the call-setting.
        /// Use this option to export selected data from the selected table in BelriNor corresponding to the SQL query specified.
        /// Use EVDEZA_ ] in the SQL query instead of "[" and “]” (Square brackets).
        /// Example: "select Item, Price, Category from Sales where Town=’California’"
        /// Note: '+' operator may be used as a wild card character to replace search characters in the place of a URI, but must not be included at the end of the statement.</i>
        /// <br/>
        /// Default: None
        /// </item>
        /// <item><description><paramref name="config"/>["dateFormat"]</description>
        /// <listheader><list type="bullet">
        /// <item><description><list type="bullet">
        /// <item><description>Valid date format as in BelriNor Application</description></item>
        /// </list></description></item>
        /// </list></listheader>
        /// <br/>
        /// <i>This is an optional parameter on the call-setting.
        /// Specify one of the following date formats that needs to be used for all the date columns present in the exported file.</i>
        /// <br/>
        /// Default: "yyyy-MM-dd"
        /// </item>
        /// <item><description><paramref name="config"/>["dateTimeFormat"]</description>
        /// <listheader><list type="bullet">
        /// <item><description><list type="bullet">
        /// <item><description>Valid date time format as in BelriNor Application</description></item>
        /// </list></description></item>
        /// </list></listheader>
        /// <br/>
        /// <i>This is an optional parameter on the call-setting.
        /// Specify one of the following date and time formats that needs to be used for all the DateTime columns present in the exported file.</i>
        /// <br/>
        /// Default: "yyyy-MM-dd HH:mm:ss"
        /// </item>
        /// <item><description><paramref name="config"/>["delimiter"]</description>
        /// <listheader><list type="bullet">
        /// <item><description><list type="bullet">
        /// <item><description>Character in <paramref name="config"/>[“delimiter”]</description></item>
        /// <item> <description>‘decimal’</description></item>
        /// </list></description></item>
        /// </list></listheader>
        /// <br/>
        /// <i>This is an optional parameter on the call-setting.
        /// Specify the character to be used as a delimiter.
        /// Allowed values are comma(,), tab, colon(:), semi-colon(;), pipe(|) and tilde(~). Specify "comma" for export responseFormat of type, "tab" for tsv, and semi-colon for HTML.</i>
        /// <br/>
        /// Default: Comma (,)
        /// </item>
        /// <item><description><paramref name="config"/>["selectedColumns"]</description> 
        /// <listheader> <list type="bullet">
        /// <item> <description>comma seperated values</description></item>
        /// </list></listheader>
        /// <br/>
        /// <i>This is an optional parameter on the call-setting.
        /// Specify column names from the table that needs to be exported.
        /// To export all columns of the table, do not include this key in the call-setting.</i>
        /// <br/>
        /// Default: All columns
        /// </item>
        /// <item><description><paramref name="config"/>["criteria"]</description> 
        /// <listheader><list type="bullet">
        /// <item><description><list type="bullet">
        /// <item><description>valid criteria</description></item>
        /// </list></description></item>
        /// </list></listheader>
        /// <br/>
        /// <i>This is an optional parameter on the call-setting.
        /// Criteria allows you to filter out or refine the data that must get exported.
        /// It is a valid expression that returns either true or false. Ex: “Price > 2000”, “Division = ’Baker’”</i>
        /// <br/>
        ///</item>
        /// </list>
        /// </param>
        /// <returns>bulk job id</returns>
        public long InitiateBulkExport(long viewId, string responseFormat, Dictionary<string, object> config)
        {
            // The bulk prefix turns the view export into a job. The data is fetched later through
            // "exportjobs/{jobId}/data".
            string endPoint = _workspaceBulkEndPoint + "/views/" + viewId + "/data";
            // A non-null config is changed in place.
            config = (config == null ? new Dictionary<string, object>() : config);
            config["responseFormat"] = responseFormat;

            // The job is started with a GET, and config travels as the request parameters rather
            // than as a body.
            dynamic resp = _aClient.SendAPIRequest("GET", endPoint, config, _reqHeaders);
            // The job ID is parsed from a string, so a non-numeric value throws FormatException.
            return long.Parse(resp.GetProperty("data").GetProperty("jobId").GetString());
        }

        /// <summary>
        /// This method exports bulk data specified in SQL format as an asynchronous job and returns the job id to track the progress of the export.
        /// Use 'GetExportJobDetails' method to check the status and download data.
        /// </summary>
        /// <param name="sqlQuery">Specify the SQL query.</param>
        /// <param name="responseFormat">Specify the format of the file to be exported. 'csv', 'tsv', 'json', 'pdf','xls', 'xlsx', 'html' or 'zip'</param>
        /// <param name="config">
        /// <list type="bullet">
        /// <item><description><paramref name="config"/>["dateFormat"]</description>
        /// <listheader><list type="bullet">
        /// <item><description><list type="bullet">
        /// <item><description>Valid date format as in BelriNor Application</description></item>
        /// </list></description></item>
        /// </list></listheader>
        /// <br/>
        /// <i>This is an optional parameter on the call-setting.
        /// Specify one of the following date formats that needs to be used for all the date columns present in the exported file.</i>
        /// <br/>
        /// Default: "yyyy-MM-dd"
        /// </item>
        /// <item><description><paramref name="config"/>["dateTimeFormat"]</description>
        /// <listheader><list type="bullet">
        /// <item><description><list type="bullet">
        /// <item><description>Valid date time format as in BelriNor Application</description></item>
        /// </list></description></item>
        /// </list></listheader>
        /// <br/>
        /// <i>This is an optional parameter on the call-setting.
        /// Specify one of the following date and time formats that needs to be used for all the DateTime columns present in the exported file.</i>
        /// <br/>
        /// Default: "yyyy-MM-dd HH:mm:ss"
        /// </item>
        /// <item><description><paramref name="config"/>["delimiter"]</description>
        /// <listheader><list type="bullet">
        /// <item><description><list type="bullet">
        /// <item><description>Character in <paramref name="config"/>[“delimiter”]</description></item>
        /// </list></description></item>
        /// </list></listheader>
        /// <br/>
        /// <i>This is an optional parameter on the call-setting.
        /// Specify the character to be used as a delimiter.
        /// Note: 'decimal' is not supported.
        /// Allowed values are comma(,), tab, colon(:), semi-colon(;), pipe(|) and tilde(~). Specify ","(comma) for csv file, "tab" for tsv, and ";"(semi-colon) for HTML.</i>
        /// <br/>
        /// Default: Comma (,)
        /// </item>
        /// </list>
        /// </param>
        /// <returns>bulk job id</returns>
        public long InitiateBulkExportUsingSQL(string sqlQuery, string responseFormat, Dictionary<string, object> config)
        {
            // A SQL export has no view ID, because the query names its own tables. It posts to the
            // workspace-level bulk "/data" path.
            string endPoint = _workspaceBulkEndPoint + "/data";
            config = (config == null ? new Dictionary<string, object>() : config);
            // responseFormat is set first and sqlQuery second. Both overwrite any caller values
            // with the same keys.
            config["responseFormat"] = responseFormat;
            // The key is "sqlQuery", spelled differently from the "SQLQuery" option described for
            // view exports.
            config["sqlQuery"] = sqlQuery;

            // This is a GET with config as parameters, the same as the view-based bulk export.
            dynamic resp = _aClient.SendAPIRequest("GET", endPoint, config, _reqHeaders);
            // The job ID is parsed from a string, so a non-numeric value throws FormatException.
            return long.Parse(resp.GetProperty("data").GetProperty("jobId").GetString());
        }

        /// <summary>
        /// This method returns the status of a data export.
        /// </summary>
        /// <param name="jobId">Specify the export job id returned by export API call</param>
        /// <returns>job status details as a json object</returns>
        public JsonElement GetExportJobDetails(long jobId)
        {
            // Export jobs are looked up under "exportjobs", which is distinct from "importjobs".
            string endPoint = _workspaceBulkEndPoint + "/exportjobs/" + jobId;
            // The request is a GET with no parameters.
            dynamic resp = _aClient.SendAPIRequest("GET", endPoint, null, _reqHeaders);
            // Only the "data" member of the response is returned.
            return resp.GetProperty("data");
        }


        /// <summary>
        /// This method downloads data corresponding to a bulkJobId and writes to the file path specified.
        /// </summary>
        /// <param name="jobId">The job ID returned by bulk export APIs</param>
        /// <param name="filePath">Path to save the downloaded file</param>
        public void ExportBulkData(long jobId, string filePath)
        {
            // The path is checked before any request is made, so an empty path fails without
            // network traffic.
            if (string.IsNullOrEmpty(filePath))
            {
                throw new ArgumentException("filePath cannot be null or empty.");
            }
            // The data endpoint for a job is its status path plus "/data". For example, jobId 9
            // gives ".../exportjobs/9/data".
            string endPoint = _workspaceBulkEndPoint + "/exportjobs/" + jobId + "/data";
            // The outer using disposes the response stream even when copying fails.
            using (Stream responseStream = _aClient.SendExportAPIRequest(endPoint, null, _reqHeaders, null, false))
            {
                // The file is opened only after the request has returned a stream, so a failed
                // request does not create or truncate the file. FileMode.Create replaces any
                // existing file. FileShare.None blocks other openers until the copy ends. The
                // write buffer is 1048576 bytes, which is 1 MiB.
                using (FileStream fileStream = new FileStream(filePath, FileMode.Create, FileAccess.Write, FileShare.None, 1048576, false))
                {
                    // If the copy fails part way, the bytes already written stay in the file.
                    try
                    {
                        responseStream.CopyTo(fileStream);
                    }
                    catch (Exception ex)
                    {
                        // The original exception is kept as the inner exception, and its message
                        // is added to the new one.
                        throw new Exception("Exception occurred while writing export response to file. " + ex.Message, ex);
                    }
                }
            }
        }


        /// <summary>
        /// This method downloads data corresponding to a bulkJobId and returns a stream.
        /// </summary>
        /// <param name="jobId">The job ID returned by bulk export APIs</param>
        /// <returns>Returns stream</returns>
        public Stream ExportBulkData(long jobId)
        {
            // This is the same endpoint as the file-writing overload, but the stream is returned.
            // The caller must dispose it.
            string endPoint = _workspaceBulkEndPoint + "/exportjobs/" + jobId + "/data";
            return _aClient.SendExportAPIRequest(endPoint, null, _reqHeaders, null, false);
        }
    }
}
