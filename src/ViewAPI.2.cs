/*
 * Wraps the REST endpoints of a single view. Each method appends a path suffix to one base path,
 * fills a string-to-string parameter dictionary and sends it with one HTTP verb through the shared
 * AnalyticsClient. The organization header and base path are fixed in the constructor and never
 * change, so an instance serves exactly one view. Lists and nested dictionaries are turned into
 * JSON text with JToken.FromObject before they go into the parameters, so every parameter value
 * sent is a string. Methods that return something parse the response's data member again from its
 * text and pick one named member out of it; the other methods ignore the response.
 */
using Newtonsoft.Json.Linq;
using System.Collections.Generic;

namespace BelriNor
{
    /// <summary>
    /// This class creates an object for ViewAPI. An instance of this class contains methods to do the following:
    /// 1) CRUD operations on row level in a view.
    /// 2) Create/delete a view.
    /// 3) Publish a view.
    /// etc.,
    /// Difference between a table and a view is that the view does not support data import operations. You can use the table(s) used to create the view to make data import.
    /// </summary>    
    /// <seealso cref="IViewAPI"/>
    public class ViewAPI : IViewAPI
    {
        /// <summary>
        /// Every request goes through this client. Each method calls its SendAPIRequest with a
        /// verb, a path, a parameter dictionary or null, and headers, then reads the data member of
        /// what comes back.
        /// </summary>
        private readonly AnalyticsClient _aClient;
        private readonly long _viewId;
        /// <summary>
        /// Base path for all requests of this instance. Each method appends a suffix such as /rows
        /// or /columns/{id}; Rename and Delete use it bare.
        /// </summary>
        private readonly string _viewEndPoint;
        /// <summary>
        /// Holds just the ZANALYTICS-ORGID entry after construction and is sent with every request.
        /// CopyFormulas sends a copy with one more entry instead of changing this one.
        /// </summary>
        private readonly Dictionary<string, string> _reqHeaders = new Dictionary<string, string>();

        /// <summary>
        /// Constructs the ViewAPI class.
        /// </summary>
        /// <param name="ac">Instance of the AnalyticsClient class resulted by successful authentication.</param>
        /// <param name="orgId">Organization ID.</param>
        /// <param name="workspaceId">Workspace ID.</param>
        /// <param name="viewId">View ID.</param>

        internal ViewAPI(AnalyticsClient ac, long orgId, long workspaceId, long viewId)
        {
            _aClient = ac;
            _viewId = viewId;
            // Workspace 12 and view 34 give /restapi/v2/workspaces/12/views/34; string
            // concatenation writes the numbers in decimal.
            _viewEndPoint = "/restapi/v2/workspaces/" + workspaceId + "/views/" + viewId;
            // Add would throw on a second ZANALYTICS-ORGID key, but the dictionary is new for each
            // instance and the constructor is the only place that adds to it.
            _reqHeaders.Add("ZANALYTICS-ORGID", orgId.ToString());
        }

        /// <inheritdoc />
        public JObject AddRow(Dictionary<string, string> columnValues, Dictionary<string, string> config)
        {
            var apiUrl = _viewEndPoint + "/rows";
            // A null config becomes an empty dictionary. A non-null one is the caller's own
            // object, so the columns key written next stays in it after the call and replaces any
            // columns entry it already held.
            config = config == null ? new Dictionary<string, string>() : config;
            // The row values travel as one JSON object text under columns. For example, a
            // dictionary with Region set to East becomes an object with a single Region member.
            config["columns"] = JToken.FromObject(columnValues).ToString();
            var response = _aClient.SendAPIRequest("POST", apiUrl, config, _reqHeaders);
            // The data member is turned back into text and parsed as a JObject, so it must be a
            // JSON object or JObject.Parse throws.
            return JObject.Parse(response["data"].ToString());
        }

        /// <inheritdoc />
        public JObject UpdateRow(Dictionary<string, string> columnValues, string criteria, Dictionary<string, string> config)
        {
            var apiUrl = _viewEndPoint + "/rows";
            config = config == null ? new Dictionary<string, string>() : config;
            // With null criteria no criteria key is written, but a criteria entry already present
            // in the caller's config is still sent.
            if (criteria != null)
            {
                config["criteria"] = criteria;
            }
            config["columns"] = JToken.FromObject(columnValues).ToString();
            // PUT on the same /rows path that AddRow posts to; only the verb separates the update
            // from the insert.
            var response = _aClient.SendAPIRequest("PUT", apiUrl, config, _reqHeaders);
            return JObject.Parse(response["data"].ToString());
        }

        /// <inheritdoc />
        public int DeleteRow(string criteria, Dictionary<string, string> config)
        {
            var apiUrl = _viewEndPoint + "/rows";
            config = config == null ? new Dictionary<string, string>() : config;
            if (criteria != null)
            {
                config["criteria"] = criteria;
            }
            var response = _aClient.SendAPIRequest("DELETE", apiUrl, config, _reqHeaders);
            // deletedRows is read from the data object and parsed as an int, so a value of 3
            // returns 3. If the member is absent, GetValue returns null and the ToString call
            // throws; text outside the int range makes int.Parse throw an OverflowException.
            return int.Parse(JObject.Parse(response["data"].ToString()).GetValue("deletedRows").ToString());
        }

        /// <inheritdoc />
        public void Rename(string newViewName, Dictionary<string, string> config)
        {
            config = config == null ? new Dictionary<string, string>() : config;
            // Overwrites any viewName already in config, so the newViewName argument always wins.
            config["viewName"] = newViewName;
            // The PUT goes to the bare view path with no suffix, and the response is not read.
            _aClient.SendAPIRequest("PUT", _viewEndPoint, config, _reqHeaders);
        }

        /// <inheritdoc />
        public void Delete(Dictionary<string, string> config)
        {
            // config is passed on unchanged, null included, the same way AddFavorite passes null.
            _aClient.SendAPIRequest("DELETE", _viewEndPoint, config, _reqHeaders);
        }

        /// <inheritdoc />
        public long SaveAs(string newViewName, Dictionary<string, string> config)
        {
            var apiUrl = _viewEndPoint + "/saveas";
            config = config == null ? new Dictionary<string, string>() : config;
            config["viewName"] = newViewName;
            var response = _aClient.SendAPIRequest("POST", apiUrl, config, _reqHeaders);
            // viewId in the data object identifies the view created by the copy and is parsed as a
            // long.
            return long.Parse(JObject.Parse(response["data"].ToString()).GetValue("viewId").ToString());
        }

        /// <inheritdoc />
        public void CreateSimilarViews(long refViewId, long folderId, Dictionary<string, string> config)
        {
            var apiUrl = _viewEndPoint + "/similarviews";
            config = config == null ? new Dictionary<string, string>() : config;
            // Both identifiers are sent as decimal text, so 501 becomes "501", and they overwrite
            // same-named keys already in config.
            config["referenceViewId"] = refViewId.ToString();
            config["folderId"] = folderId.ToString();
            _aClient.SendAPIRequest("POST", apiUrl, config, _reqHeaders);
        }

        /// <inheritdoc />
        public void AutoAnalyse(Dictionary<string, string> config)
        {
            var apiUrl = _viewEndPoint + "/autoanalyse";
            _aClient.SendAPIRequest("POST", apiUrl, config, _reqHeaders);
        }

        /// <inheritdoc />
        public void AddFavorite()
        {
            var apiUrl = _viewEndPoint + "/favorite";
            _aClient.SendAPIRequest("POST", apiUrl, null, _reqHeaders);
        }

        /// <inheritdoc />
        public void RemoveFavorite()
        {
            var apiUrl = _viewEndPoint + "/favorite";
            // Same /favorite path as AddFavorite, with DELETE instead of POST; no parameters are
            // sent.
            _aClient.SendAPIRequest("DELETE", apiUrl, null, _reqHeaders);
        }

        /// <inheritdoc />
        public string GetViewURL(Dictionary<string, string> config)
        {
            var apiUrl = _viewEndPoint + "/publish";
            var response = _aClient.SendAPIRequest("GET", apiUrl, config, _reqHeaders);
            // Only the viewUrl member is returned; the rest of the data object is dropped.
            return JObject.Parse(response["data"].ToString()).GetValue("viewUrl").ToString();
        }

        /// <inheritdoc />
        public string GetEmbedURL(Dictionary<string, string> config)
        {
            var apiUrl = _viewEndPoint + "/publish/embed";
            var response = _aClient.SendAPIRequest("GET", apiUrl, config, _reqHeaders);
            return JObject.Parse(response["data"].ToString()).GetValue("embedUrl").ToString();
        }

        /// <inheritdoc />
        public string GetPrivateURL(Dictionary<string, string> config)
        {
            // GetPrivateURL, CreatePrivateURL and RemovePrivateAccess share this path and differ
            // only in verb: GET, POST and DELETE.
            var apiUrl = _viewEndPoint + "/publish/privatelink";
            var response = _aClient.SendAPIRequest("GET", apiUrl, config, _reqHeaders);
            return JObject.Parse(response["data"].ToString()).GetValue("privateUrl").ToString();
        }

        /// <inheritdoc />
        public string CreatePrivateURL(Dictionary<string, string> config)
        {
            var apiUrl = _viewEndPoint + "/publish/privatelink";
            var response = _aClient.SendAPIRequest("POST", apiUrl, config, _reqHeaders);
            // Reads the same privateUrl member that GetPrivateURL reads, here from the POST
            // response.
            return JObject.Parse(response["data"].ToString()).GetValue("privateUrl").ToString();
        }

        /// <inheritdoc />
        public void RemovePrivateAccess()
        {
            var apiUrl = _viewEndPoint + "/publish/privatelink";
            _aClient.SendAPIRequest("DELETE", apiUrl, null, _reqHeaders);
        }

        /// <inheritdoc />
        public string MakeViewPublic(Dictionary<string, string> config)
        {
            var apiUrl = _viewEndPoint + "/publish/public";
            // The GET publish calls pass config through as given, but this method sends an empty
            // dictionary when config is null.
            config = config == null ? new Dictionary<string, string>() : config;
            var response = _aClient.SendAPIRequest("POST", apiUrl, config, _reqHeaders);
            return JObject.Parse(response["data"].ToString()).GetValue("publicUrl").ToString();
        }

        /// <inheritdoc />
        public void RemovePublicAccess()
        {
            var apiUrl = _viewEndPoint + "/publish/public";
            // DELETE on the path that MakeViewPublic posts to; no parameters are sent.
            _aClient.SendAPIRequest("DELETE", apiUrl, null, _reqHeaders);
        }

        /// <inheritdoc />
        public JObject GetPublishConfigurations()
        {
            var apiUrl = _viewEndPoint + "/publish/config";
            var response = _aClient.SendAPIRequest("GET", apiUrl, null, _reqHeaders);
            return JObject.Parse(response["data"].ToString());
        }

        /// <inheritdoc />
        public void UpdatePublishConfigurations(Dictionary<string, string> config)
        {
            var apiUrl = _viewEndPoint + "/publish/config";
            config = config == null ? new Dictionary<string, string>() : config;
            _aClient.SendAPIRequest("PUT", apiUrl, config, _reqHeaders);
        }

        /// <inheritdoc />
        public JObject GetMyPermissions()
        {
            var apiUrl = _viewEndPoint + "/share/userpermissions";
            var response = _aClient.SendAPIRequest("GET", apiUrl, null, _reqHeaders);
            // The data object is parsed, its permissions member taken and parsed again as a
            // JObject. A missing permissions member gives null from the indexer, and the ToString
            // call then throws.
            return JObject.Parse(JObject.Parse(response["data"].ToString())["permissions"].ToString());
        }

        /// <inheritdoc />
        public long AddColumn(string columnName, string dataType, Dictionary<string, string> config)
        {
            var apiUrl = _viewEndPoint + "/columns";
            config = config == null ? new Dictionary<string, string>() : config;
            config["columnName"] = columnName;
            // columnName and dataType overwrite same-named keys in the caller's config.
            config["dataType"] = dataType;
            var response = _aClient.SendAPIRequest("POST", apiUrl, config, _reqHeaders);
            // The new column's columnId is parsed as a long, so it must be digit text that fits in
            // 64 bits.
            return long.Parse(JObject.Parse(response["data"].ToString()).GetValue("columnId").ToString());
        }

        /// <inheritdoc />
        public void RenameColumn(long columnId, string columnName)
        {
            var apiUrl = _viewEndPoint + "/columns/" + columnId;
            // A fresh dictionary is built here, so RenameColumn sends columnName and nothing else.
            var config = new Dictionary<string, string>();
            config["columnName"] = columnName;
            _aClient.SendAPIRequest("PUT", apiUrl, config, _reqHeaders);
        }

        /// <inheritdoc />
        public void DeleteColumn(long columnId, Dictionary<string, string> config)
        {
            // The column identifier is part of the path, so column 9 gives .../columns/9; config
            // goes through unchanged.
            var apiUrl = _viewEndPoint + "/columns/" + columnId;
            _aClient.SendAPIRequest("DELETE", apiUrl, config, _reqHeaders);
        }

        /// <inheritdoc />
        public void AddLookup(long columnId, long refViewId, long refColumnId, Dictionary<string, string> config)
        {
            // The path names the column that gets the lookup, and the parameters name refColumnId
            // in refViewId, both as decimal text.
            var apiUrl = _viewEndPoint + "/columns/" + columnId + "/lookup";
            config = config == null ? new Dictionary<string, string>() : config;
            config["referenceViewId"] = refViewId.ToString();
            config["referenceColumnId"] = refColumnId.ToString();
            _aClient.SendAPIRequest("POST", apiUrl, config, _reqHeaders);
        }

        /// <inheritdoc />
        public void RemoveLookup(long columnId, Dictionary<string, string> config)
        {
            var apiUrl = _viewEndPoint + "/columns/" + columnId + "/lookup";
            _aClient.SendAPIRequest("DELETE", apiUrl, config, _reqHeaders);
        }

        /// <inheritdoc />
        public void HideColumns(List<long> columnIds)
        {
            var apiUrl = _viewEndPoint + "/columns/hide";
            var config = new Dictionary<string, string>();
            // The identifiers go as one JSON array text under columnIds, so 3 and 5 become an
            // array of those two numbers. ShowColumns builds the same parameter for its own path.
            config["columnIds"] = JToken.FromObject(columnIds).ToString();
            _aClient.SendAPIRequest("PUT", apiUrl, config, _reqHeaders);
        }

        /// <inheritdoc />
        public void ShowColumns(List<long> columnIds)
        {
            var apiUrl = _viewEndPoint + "/columns/show";
            var config = new Dictionary<string, string>();
            config["columnIds"] = JToken.FromObject(columnIds).ToString();
            _aClient.SendAPIRequest("PUT", apiUrl, config, _reqHeaders);
        }

        /// <inheritdoc />
        public void AutoAnalyseColumn(long columnId, Dictionary<string, string> config)
        {
            var apiUrl = _viewEndPoint + "/columns/" + columnId + "/autoanalyse";
            _aClient.SendAPIRequest("POST", apiUrl, config, _reqHeaders);
        }

        /// <inheritdoc />
        public void CopyFormulas(List<string> formulaNames, long destWorkspaceId, Dictionary<string, string> config, long? destOrgId)
        {
            var apiUrl = _viewEndPoint + "/formulas/copy";
            config = config == null ? new Dictionary<string, string>() : config;
            // formulaColumnNames holds a JSON array of the names in list order; destWorkspaceId
            // holds the workspace number as text.
            config["formulaColumnNames"] = JToken.FromObject(formulaNames).ToString();
            config["destWorkspaceId"] = destWorkspaceId.ToString();
            // The header is only set when destOrgId has a value, and on a copy of the shared
            // headers, so it goes with this request alone.
            var headers = new Dictionary<string, string>(_reqHeaders);
            if (destOrgId.HasValue) 
            {
                // ToString on the nullable gives the plain number, so 42 becomes "42".
                headers["ZANALYTICS-DEST-ORGID"] = destOrgId.ToString();
            }
            // The copied headers are sent instead of _reqHeaders, so the shared dictionary keeps
            // only the organization entry.
            _aClient.SendAPIRequest("POST", apiUrl, config, headers);
        }

        /// <inheritdoc />
        public void RefetchData(Dictionary<string, string> config)
        {
            var apiUrl = _viewEndPoint + "/sync";
            // POST to /sync with config passed through unchanged; nothing is returned.
            _aClient.SendAPIRequest("POST", apiUrl, config, _reqHeaders);
        }

        /// <inheritdoc />
        public JObject GetLastImportDetails()
        {
            var apiUrl = _viewEndPoint + "/importdetails";
            var response = _aClient.SendAPIRequest("GET", apiUrl, null, _reqHeaders);
            return JObject.Parse(response["data"].ToString());
        }

        /// <inheritdoc />
        public JArray GetFormulaColumns()
        {
            var apiUrl = _viewEndPoint + "/formulacolumns";
            var response = _aClient.SendAPIRequest("GET", apiUrl, null, _reqHeaders);
            // formulaColumns must be a JSON array, since its text is parsed with JArray.Parse.
            return JArray.Parse(JObject.Parse(response["data"].ToString())["formulaColumns"].ToString());
        }

        /// <inheritdoc />
        public long AddFormulaColumn(string formulaName, string expression, Dictionary<string, string> config)
        {
            var apiUrl = _viewEndPoint + "/formulacolumns";
            config = config == null ? new Dictionary<string, string>() : config;
            config["formulaName"] = formulaName;
            config["expression"] = expression;
            var response = _aClient.SendAPIRequest("POST", apiUrl, config, _reqHeaders);
            // formulaId of the new formula column is parsed as a long; AddAggregateFormula reads
            // the same member name from its own endpoint.
            return long.Parse(JObject.Parse(response["data"].ToString()).GetValue("formulaId").ToString());
        }

        /// <inheritdoc />
        public void EditFormulaColumn(long formulaId, string expression, Dictionary<string, string> config)
        {
            var apiUrl = _viewEndPoint + "/formulacolumns/" + formulaId;
            config = config == null ? new Dictionary<string, string>() : config;
            config["expression"] = expression;
            _aClient.SendAPIRequest("PUT", apiUrl, config, _reqHeaders);
        }

        /// <inheritdoc />
        public void DeleteFormulaColumn(long formulaId, Dictionary<string, string> config)
        {
            var apiUrl = _viewEndPoint + "/formulacolumns/" + formulaId;
            // Null config is replaced even though nothing is added to it, so this request always
            // carries a dictionary.
            config = config == null ? new Dictionary<string, string>() : config;
            _aClient.SendAPIRequest("DELETE", apiUrl, config, _reqHeaders);
        }

        /// <inheritdoc />
        public JArray GetAggregateFormulas()
        {
            var apiUrl = _viewEndPoint + "/aggregateformulas";
            var response = _aClient.SendAPIRequest("GET", apiUrl, null, _reqHeaders);
            // aggregateFormulas must be a JSON array for JArray.Parse to accept it.
            return JArray.Parse(JObject.Parse(response["data"].ToString())["aggregateFormulas"].ToString());
        }

        /// <inheritdoc />
        public long AddAggregateFormula(string formulaName, string expression, Dictionary<string, string> config)
        {
            var apiUrl = _viewEndPoint + "/aggregateformulas";
            config = config == null ? new Dictionary<string, string>() : config;
            config["formulaName"] = formulaName;
            config["expression"] = expression;
            var response = _aClient.SendAPIRequest("POST", apiUrl, config, _reqHeaders);
            return long.Parse(JObject.Parse(response["data"].ToString()).GetValue("formulaId").ToString());
        }

        /// <inheritdoc />
        public void EditAggregateFormula(long formulaId, string expression, Dictionary<string, string> config)
        {
            var apiUrl = _viewEndPoint + "/aggregateformulas/" + formulaId;
            config = config == null ? new Dictionary<string, string>() : config;
            config["expression"] = expression;
            _aClient.SendAPIRequest("PUT", apiUrl, config, _reqHeaders);
        }

        /// <inheritdoc />
        public void DeleteAggregateFormula(long formulaId, Dictionary<string, string> config)
        {
            var apiUrl = _viewEndPoint + "/aggregateformulas/" + formulaId;
            config = config == null ? new Dictionary<string, string>() : config;
            _aClient.SendAPIRequest("DELETE", apiUrl, config, _reqHeaders);
        }

        /// <inheritdoc />
        public JObject GetViewDependents()
        {
            var apiUrl = _viewEndPoint + "/dependents";
            var response = _aClient.SendAPIRequest("GET", apiUrl, null, _reqHeaders);
            // Only the views member is returned, and it must be a JSON object for JObject.Parse.
            return JObject.Parse(JObject.Parse(response["data"].ToString())["views"].ToString());
        }

        /// <inheritdoc />
        public JObject GetColumnDependents(long columnId)
        {
            var apiUrl = _viewEndPoint + "/columns/" + columnId + "/dependents";
            var response = _aClient.SendAPIRequest("GET", apiUrl, null, _reqHeaders);
            // For a column, the whole data object is returned, not one member of it.
            return JObject.Parse(response["data"].ToString());
        }

        /// <inheritdoc />
        public void UpdateSharedDetails(Dictionary<string, string> config)
        {
            var apiUrl = _viewEndPoint + "/share";
            config = config == null ? new Dictionary<string, string>() : config;
            _aClient.SendAPIRequest("PUT", apiUrl, config, _reqHeaders);
        }

        /// <inheritdoc />
        public JObject GetTableMetadata()
        {
            var apiUrl = _viewEndPoint + "/metadata";
            var response = _aClient.SendAPIRequest("GET", apiUrl, null, _reqHeaders);
            return JObject.Parse(response["data"].ToString());
        }

        /// <inheritdoc />
        public void ReorderColumns(List<long> columnIds, Dictionary<string, string> config)
        {
            var apiUrl = _viewEndPoint + "/columns/reorder";
            config = config == null ? new Dictionary<string, string>() : config;
            // Column identifiers go in list order as JSON array text under columns, overwriting
            // any columns entry in config.
            config["columns"] = JToken.FromObject(columnIds).ToString();
            _aClient.SendAPIRequest("PUT", apiUrl, config, _reqHeaders);
        }

        /// <inheritdoc />
        public void SortDataByColumns(List<long> columns, int? sortOrder, bool resetSort, Dictionary<string, string> config)
        {
            var apiUrl = _viewEndPoint + "/data/sort";
            config = config == null ? new Dictionary<string, string>() : config;
            // With resetSort true only resetSort is sent, and sortOrder and columns are ignored.
            // Otherwise both are written and resetSort is left out.
            if (resetSort)
            {
                config["resetSort"] = "true";
            }
            else
            {
                // sortOrder is written as its text; columns follow as JSON array text in list
                // order.
                config["sortOrder"] = sortOrder.ToString();
                config["columns"] = JToken.FromObject(columns).ToString();
            }
            _aClient.SendAPIRequest("PUT", apiUrl, config, _reqHeaders);
        }

        /// <inheritdoc />
        public JArray GetViewTags()
        {
            var apiUrl = _viewEndPoint + "/tags";
            var response = _aClient.SendAPIRequest("GET", apiUrl, null, _reqHeaders);
            // tags must be a JSON array, since JArray.Parse reads its text.
            return JArray.Parse(JObject.Parse(response["data"].ToString())["tags"].ToString());
        }

        /// <inheritdoc />
        public void AddTagsToView(List<long> tagIds, Dictionary<string, string> config)
        {
            var apiUrl = _viewEndPoint + "/tags";
            config = config == null ? new Dictionary<string, string>() : config;
            config["tagIds"] = JToken.FromObject(tagIds).ToString();
            _aClient.SendAPIRequest("POST", apiUrl, config, _reqHeaders);
        }

        /// <inheritdoc />
        public void RemoveTagsFromView(List<long> tagIds, bool dissociateAll, Dictionary<string, string> config)
        {
            var apiUrl = _viewEndPoint + "/tags";
            config = config == null ? new Dictionary<string, string>() : config;
            // dissociateAll true sends only dissociateAll and ignores tagIds; false sends tagIds
            // as JSON array text instead.
            if (dissociateAll)
            {
                config["dissociateAll"] = "true";
            }
            else
            {
                config["tagIds"] = JToken.FromObject(tagIds).ToString();

            }
            _aClient.SendAPIRequest("DELETE", apiUrl, config, _reqHeaders);
        }

        /// <inheritdoc />
        public JArray GetAlertsInView()
        {
            var apiUrl = _viewEndPoint + "/alerts";
            var response = _aClient.SendAPIRequest("GET", apiUrl, null, _reqHeaders);
            return JArray.Parse(JObject.Parse(response["data"].ToString())["alerts"].ToString());
        }

        /// <inheritdoc />
        public long CreateAlert(string alertName, Dictionary<string, object> scheduleDetails, List<Dictionary<string, object>> rules, Dictionary<string, string> config)
        {
            var apiUrl = _viewEndPoint + "/alerts";
            config = config == null ? new Dictionary<string, string>() : config;
            config["alertName"] = alertName;
            // scheduleDetails becomes JSON object text and rules a JSON array of objects, with
            // each nested dictionary serialized by JToken.FromObject.
            config["scheduleDetails"] = JToken.FromObject(scheduleDetails).ToString();
            config["rules"] = JToken.FromObject(rules).ToString();
            var response = _aClient.SendAPIRequest("POST", apiUrl, config, _reqHeaders);
            // alertId of the new alert is parsed as a long.
            return long.Parse(JObject.Parse(response["data"].ToString()).GetValue("alertId").ToString());
        }

        /// <inheritdoc />
        public JObject GetViewMetadataForAlert()
        {
            var apiUrl = _viewEndPoint + "/alerts/metadata";
            var response = _aClient.SendAPIRequest("GET", apiUrl, null, _reqHeaders);
            // The whole data object is returned.
            return JObject.Parse(response["data"].ToString());
        }
    }
}
