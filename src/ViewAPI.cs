/*
 * Wraps the REST endpoints of a single view and reads responses with System.Text.Json. Each method
 * appends a suffix to one base path fixed at construction, fills a string-to-object parameter
 * dictionary and sends it with one HTTP verb and the organization header through the shared
 * AnalyticsClient. Lists, dictionaries, numbers and booleans are stored in the parameters as they
 * are, so their encoding is left to SendAPIRequest. Methods with a result walk the response with
 * GetProperty, starting at data, and either return the element or parse one string member of it.
 */
using System.Collections.Generic;
using System.Text.Json;

namespace BelriNor
{
    public class ViewAPI : IViewAPI
    {
        /// <summary>
        /// Every request of this class goes through its SendAPIRequest. What it returns is read
        /// with GetProperty, so it must expose a data property.
        /// </summary>
        private readonly AnalyticsClient _aClient;
        private readonly long _viewId;
        /// <summary>
        /// Base path for this view. Methods add /rows, /columns/{id}, /publish and similar
        /// suffixes; Rename and Delete use it bare.
        /// </summary>
        private readonly string _viewEndPoint;
        /// <summary>
        /// Carries only ZANALYTICS-ORGID and goes with every request except CopyFormulas, which
        /// sends an extended copy.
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
            // Workspace 12 and view 34 give /restapi/v2/workspaces/12/views/34.
            _viewEndPoint = "/restapi/v2/workspaces/" + workspaceId + "/views/" + viewId;
            // The organization number is stored as decimal text, since header values are strings.
            _reqHeaders.Add("ZANALYTICS-ORGID", orgId.ToString());
        }

        /// <inheritdoc />
        public JsonElement AddRow(Dictionary<string, string> columnValues, Dictionary<string, object> config)
        {
            string apiUrl = _viewEndPoint + "/rows";
            // A non-null config is the caller's dictionary and keeps the columns entry after the
            // call; null becomes a new empty one.
            config = config == null ? new Dictionary<string, object>() : config;
            // columnValues is stored as the dictionary object itself, not as JSON text.
            config["columns"] = columnValues;
            var response = _aClient.SendAPIRequest("POST", apiUrl, config, _reqHeaders);
            // GetProperty throws KeyNotFoundException when data is missing. Otherwise the element
            // is returned as is, whatever JSON kind the server sent.
            return response.GetProperty("data");
        }

        /// <inheritdoc />
        public JsonElement UpdateRow(Dictionary<string, string> columnValues, string criteria, Dictionary<string, object> config)
        {
            string apiUrl = _viewEndPoint + "/rows";
            config = config == null ? new Dictionary<string, object>() : config;
            if (criteria != null)
            {
                // Null criteria writes nothing, but a criteria entry already in config is still
                // sent.
                config["criteria"] = criteria;
            }
            config["columns"] = columnValues ;
            var response = _aClient.SendAPIRequest("PUT", apiUrl, config, _reqHeaders);
            return response.GetProperty("data");
        }

        /// <inheritdoc />
        public int DeleteRow(string criteria, Dictionary<string, object> config)
        {
            string apiUrl = _viewEndPoint + "/rows";
            config = config == null ? new Dictionary<string, object>() : config;
            if (criteria != null)
            {
                config["criteria"] = criteria;
            }
            var response = _aClient.SendAPIRequest("DELETE", apiUrl, config, _reqHeaders);
            // GetString accepts only a JSON string or null, so deletedRows must arrive as quoted
            // digits: "3" returns 3. A JSON number makes GetString throw
            // InvalidOperationException.
            return int.Parse(response.GetProperty("data").GetProperty("deletedRows").GetString());
        }

        /// <inheritdoc />
        public void Rename(string newViewName, Dictionary<string, object> config)
        {
            config = config == null ? new Dictionary<string, object>() : config;
            config["viewName"] = newViewName;
            // PUT to the bare view path; the response is not read.
            _aClient.SendAPIRequest("PUT", _viewEndPoint, config, _reqHeaders);
        }

        /// <inheritdoc />
        public void Delete(Dictionary<string, object> config)
        {
            // config goes through as given, null included, the same way AddFavorite passes null.
            _aClient.SendAPIRequest("DELETE", _viewEndPoint, config, _reqHeaders);
        }

        /// <inheritdoc />
        public long SaveAs(string newViewName, Dictionary<string, object> config)
        {
            string apiUrl = _viewEndPoint + "/saveas";
            config = config == null ? new Dictionary<string, object>() : config;
            config["viewName"] = newViewName; 
            var response = _aClient.SendAPIRequest("POST", apiUrl, config, _reqHeaders);
            // viewId of the new view is read as a string and parsed as a long, so the same
            // quoted-digits rule as in DeleteRow applies.
            return long.Parse(response.GetProperty("data").GetProperty("viewId").GetString());
        }

        /// <inheritdoc />
        public void CreateSimilarViews(long refViewId, long folderId, Dictionary<string, object> config)
        {
            string apiUrl = _viewEndPoint + "/similarviews";
            config = config == null ? new Dictionary<string, object>() : config;
            // Both identifiers are stored as boxed longs, not as text, and overwrite same-named
            // entries.
            config["referenceViewId"] = refViewId;
            config["folderId"] = folderId;
            _aClient.SendAPIRequest("POST", apiUrl, config, _reqHeaders);
        }

        /// <inheritdoc />
        public void AutoAnalyse(Dictionary<string, object> config)
        {
            string apiUrl = _viewEndPoint + "/autoanalyse";
            _aClient.SendAPIRequest("POST", apiUrl, config, _reqHeaders);
        }

        /// <inheritdoc />
        public void AddFavorite()
        {
            string apiUrl = _viewEndPoint + "/favorite";
            _aClient.SendAPIRequest("POST", apiUrl, null, _reqHeaders);
        }

        /// <inheritdoc />
        public void RemoveFavorite()
        {
            string apiUrl = _viewEndPoint + "/favorite";
            // Same path as AddFavorite, with DELETE instead of POST; no parameters are sent.
            _aClient.SendAPIRequest("DELETE", apiUrl, null, _reqHeaders);
        }

        /// <inheritdoc />
        public string GetViewURL(Dictionary<string, object> config)
        {
            string apiUrl = _viewEndPoint + "/publish";
            var response = _aClient.SendAPIRequest("GET", apiUrl, config, _reqHeaders);
            // Only the viewUrl string is returned. GetString gives null if the member is JSON null
            // and throws if it is any other non-string kind.
            return response.GetProperty("data").GetProperty("viewUrl").GetString();
        }

        /// <inheritdoc />
        public string GetEmbedURL(Dictionary<string, object> config)
        {
            string apiUrl = _viewEndPoint + "/publish/embed";
            var response = _aClient.SendAPIRequest("GET", apiUrl, config, _reqHeaders);
            return response.GetProperty("data").GetProperty("embedUrl").GetString();
        }

        /// <inheritdoc />
        public string GetPrivateURL(Dictionary<string, object> config)
        {
            // GetPrivateURL, CreatePrivateURL and RemovePrivateAccess share this path and differ
            // only in verb.
            string apiUrl = _viewEndPoint + "/publish/privatelink";
            var response = _aClient.SendAPIRequest("GET", apiUrl, config, _reqHeaders);
            return response.GetProperty("data").GetProperty("privateUrl").GetString();
        }

        /// <inheritdoc />
        public string CreatePrivateURL(Dictionary<string, object> config)
        {
            string apiUrl = _viewEndPoint + "/publish/privatelink";
            var response = _aClient.SendAPIRequest("POST", apiUrl, config, _reqHeaders);
            return response.GetProperty("data").GetProperty("privateUrl").GetString();
        }

        /// <inheritdoc />
        public void RemovePrivateAccess()
        {
            string apiUrl = _viewEndPoint + "/publish/privatelink";
            _aClient.SendAPIRequest("DELETE", apiUrl, null, _reqHeaders);
        }

        /// <inheritdoc />
        public string MakeViewPublic(Dictionary<string, object> config)
        {
            string apiUrl = _viewEndPoint + "/publish/public";
            // Null config becomes an empty dictionary here, while the GET publish calls pass
            // config through as given.
            config = config == null ? new Dictionary<string, object>() : config;
            var response = _aClient.SendAPIRequest("POST", apiUrl, config, _reqHeaders);
            return response.GetProperty("data").GetProperty("publicUrl").GetString();
        }

        /// <inheritdoc />
        public void RemovePublicAccess()
        {
            string apiUrl = _viewEndPoint + "/publish/public";
            _aClient.SendAPIRequest("DELETE", apiUrl, null, _reqHeaders);
        }

        /// <inheritdoc />
        public JsonElement GetPublishConfigurations()
        {
            string apiUrl = _viewEndPoint + "/publish/config";
            var response = _aClient.SendAPIRequest("GET", apiUrl, null, _reqHeaders);
            return response.GetProperty("data");
        }

        /// <inheritdoc />
        public void UpdatePublishConfigurations(Dictionary<string, object> config)
        {
            string apiUrl = _viewEndPoint + "/publish/config";
            config = config == null ? new Dictionary<string, object>() : config;
            _aClient.SendAPIRequest("PUT", apiUrl, config, _reqHeaders);
        }

        /// <inheritdoc />
        public JsonElement GetMyPermissions()
        {
            string apiUrl = _viewEndPoint + "/share/userpermissions";
            var response = _aClient.SendAPIRequest("GET", apiUrl, null, _reqHeaders);
            // Returns the permissions member of data; each GetProperty throws KeyNotFoundException
            // if its property is missing.
            return response.GetProperty("data").GetProperty("permissions");
        }

        /// <inheritdoc />
        public long AddColumn(string columnName, string dataType, Dictionary<string, object> config)
        {
            string apiUrl = _viewEndPoint + "/columns";
            config = config == null ? new Dictionary<string, object>() : config;
            config["columnName"] = columnName;
            config["dataType"] = dataType;
            var response = _aClient.SendAPIRequest("POST", apiUrl, config, _reqHeaders);
            // columnId must be a JSON string of digits that fits a long, because GetString runs
            // before long.Parse.
            return long.Parse(response.GetProperty("data").GetProperty("columnId").GetString());
        }

        /// <inheritdoc />
        public void RenameColumn(long columnId, string columnName)
        {
            string apiUrl = _viewEndPoint + "/columns/" + columnId;
            // A new dictionary is built, so only columnName is sent.
            var config = new Dictionary<string, object>();
            config["columnName"] = columnName;
            _aClient.SendAPIRequest("PUT", apiUrl, config, _reqHeaders);
        }

        /// <inheritdoc />
        public void DeleteColumn(long columnId, Dictionary<string, object> config)
        {
            string apiUrl = _viewEndPoint + "/columns/" + columnId;
            _aClient.SendAPIRequest("DELETE", apiUrl, config, _reqHeaders);
        }

        /// <inheritdoc />
        public void AddLookup(long columnId, long refViewId, long refColumnId, Dictionary<string, object> config)
        {
            string apiUrl = _viewEndPoint + "/columns/" + columnId + "/lookup";
            config = config == null ? new Dictionary<string, object>() : config;
            // The identifiers are stored as boxed longs under referenceViewId and
            // referenceColumnId, overwriting same-named entries.
            config["referenceViewId"] = refViewId;
            config["referenceColumnId"] = refColumnId;
            _aClient.SendAPIRequest("POST", apiUrl, config, _reqHeaders);
        }

        /// <inheritdoc />
        public void RemoveLookup(long columnId, Dictionary<string, object> config)
        {
            string apiUrl = _viewEndPoint + "/columns/" + columnId + "/lookup";
            _aClient.SendAPIRequest("DELETE", apiUrl, config, _reqHeaders);
        }

        /// <inheritdoc />
        public void HideColumns(List<long> columnIds)
        {
            string apiUrl = _viewEndPoint + "/columns/hide";
            var config = new Dictionary<string, object>();
            // The list object itself is stored; ShowColumns does the same for /columns/show.
            config["columnIds"] = columnIds;
            _aClient.SendAPIRequest("PUT", apiUrl, config, _reqHeaders);
        }

        /// <inheritdoc />
        public void ShowColumns(List<long> columnIds)
        {
            string apiUrl = _viewEndPoint + "/columns/show";
            var config = new Dictionary<string, object>();
            config["columnIds"] = columnIds;
            _aClient.SendAPIRequest("PUT", apiUrl, config, _reqHeaders);
        }

        /// <inheritdoc />
        public void AutoAnalyseColumn(long columnId, Dictionary<string, object> config)
        {
            string apiUrl = _viewEndPoint + "/columns/" + columnId + "/autoanalyse";
            _aClient.SendAPIRequest("POST", apiUrl, config, _reqHeaders);
        }

        /// <inheritdoc />
        public void CopyFormulas(List<string> formulaNames, long destWorkspaceId, Dictionary<string, object> config, long? destOrgId)
        {
            string apiUrl = _viewEndPoint + "/formulas/copy";
            config = config == null ? new Dictionary<string, object>() : config;
            // The name list and the workspace number are stored as objects, not as text.
            config["formulaColumnNames"] = formulaNames;
            config["destWorkspaceId"] = destWorkspaceId;
            // The header is only set when destOrgId has a value, and on a copy of the shared
            // headers, so it goes with this request alone.
            var headers = new Dictionary<string, string>(_reqHeaders);
            if (destOrgId.HasValue) 
            {
                // Only the copied header dictionary gets the destination organization, as decimal
                // text, so 42 becomes "42".
                headers["ZANALYTICS-DEST-ORGID"] = destOrgId.ToString();
            }
            _aClient.SendAPIRequest("POST", apiUrl, config, headers);
        }

        /// <inheritdoc />
        public void RefetchData(Dictionary<string, object> config)
        {
            string apiUrl = _viewEndPoint + "/sync";
            _aClient.SendAPIRequest("POST", apiUrl, config, _reqHeaders);
        }

        /// <inheritdoc />
        public JsonElement GetLastImportDetails()
        {
            string apiUrl = _viewEndPoint + "/importdetails";
            var response = _aClient.SendAPIRequest("GET", apiUrl, null, _reqHeaders);
            return response.GetProperty("data");
        }

        /// <inheritdoc />
        public JsonElement GetFormulaColumns()
        {
            string apiUrl = _viewEndPoint + "/formulacolumns";
            var response = _aClient.SendAPIRequest("GET", apiUrl, null, _reqHeaders);
            // formulaColumns is returned as an element; nothing here checks that it is an array.
            return response.GetProperty("data").GetProperty("formulaColumns");
        }

        /// <inheritdoc />
        public long AddFormulaColumn(string formulaName, string expression, Dictionary<string, object> config)
        {
            string apiUrl = _viewEndPoint + "/formulacolumns";
            config = config == null ? new Dictionary<string, object>() : config;
            config["formulaName"] = formulaName;
            config["expression"] = expression;
            var response = _aClient.SendAPIRequest("POST", apiUrl, config, _reqHeaders);
            // formulaId, like the other identifiers read here, must arrive as a JSON string
            // because GetString is used.
            return long.Parse(response.GetProperty("data").GetProperty("formulaId").GetString());
        }

        /// <inheritdoc />
        public void EditFormulaColumn(long formulaId, string expression, Dictionary<string, object> config)
        {
            string apiUrl = _viewEndPoint + "/formulacolumns/" + formulaId;
            config = config == null ? new Dictionary<string, object>() : config;
            config["expression"] = expression;
            _aClient.SendAPIRequest("PUT", apiUrl, config, _reqHeaders);
        }

        /// <inheritdoc />
        public void DeleteFormulaColumn(long formulaId, Dictionary<string, object> config)
        {
            string apiUrl = _viewEndPoint + "/formulacolumns/" + formulaId;
            // Null config is replaced though nothing is added, so a dictionary is always sent.
            config = config == null ? new Dictionary<string, object>() : config;
            _aClient.SendAPIRequest("DELETE", apiUrl, config, _reqHeaders);
        }

        /// <inheritdoc />
        public JsonElement GetAggregateFormulas()
        {
            string apiUrl = _viewEndPoint + "/aggregateformulas";
            var response = _aClient.SendAPIRequest("GET", apiUrl, null, _reqHeaders);
            return response.GetProperty("data").GetProperty("aggregateFormulas");
        }

        /// <inheritdoc />
        public long AddAggregateFormula(string formulaName, string expression, Dictionary<string, object> config)
        {
            string apiUrl = _viewEndPoint + "/aggregateformulas";
            config = config == null ? new Dictionary<string, object>() : config;
            config["formulaName"] = formulaName;
            config["expression"] = expression;
            var response = _aClient.SendAPIRequest("POST", apiUrl, config, _reqHeaders);
            return long.Parse(response.GetProperty("data").GetProperty("formulaId").GetString());
        }

        /// <inheritdoc />
        public void EditAggregateFormula(long formulaId, string expression, Dictionary<string, object> config)
        {
            string apiUrl = _viewEndPoint + "/aggregateformulas/" + formulaId;
            config = config == null ? new Dictionary<string, object>() : config;
            config["expression"] = expression;
            _aClient.SendAPIRequest("PUT", apiUrl, config, _reqHeaders);
        }

        /// <inheritdoc />
        public void DeleteAggregateFormula(long formulaId, Dictionary<string, object> config)
        {
            string apiUrl = _viewEndPoint + "/aggregateformulas/" + formulaId;
            config = config == null ? new Dictionary<string, object>() : config;
            _aClient.SendAPIRequest("DELETE", apiUrl, config, _reqHeaders);
        }

        /// <inheritdoc />
        public JsonElement GetViewDependents()
        {
            string apiUrl = _viewEndPoint + "/dependents";
            var response = _aClient.SendAPIRequest("GET", apiUrl, null, _reqHeaders);
            // Returns the views member of data, not the whole data object.
            return response.GetProperty("data").GetProperty("views");
        }

        /// <inheritdoc />
        public JsonElement GetColumnDependents(long columnId)
        {
            string apiUrl = _viewEndPoint + "/columns/" + columnId + "/dependents";
            var response = _aClient.SendAPIRequest("GET", apiUrl, null, _reqHeaders);
            // The whole data element is returned.
            return response.GetProperty("data");
        }

        /// <inheritdoc />
        public void UpdateSharedDetails(Dictionary<string, object> config)
        {
            string apiUrl = _viewEndPoint + "/share";
            config = config == null ? new Dictionary<string, object>() : config;
            _aClient.SendAPIRequest("PUT", apiUrl, config, _reqHeaders);
        }

        /// <inheritdoc />
        public JsonElement GetTableMetadata()
        {
            string apiUrl = _viewEndPoint + "/metadata";
            var response = _aClient.SendAPIRequest("GET", apiUrl, null, _reqHeaders);
            return response.GetProperty("data");
        }

        /// <inheritdoc />
        public void ReorderColumns(List<long> columnIds, Dictionary<string, object> config)
        {
            string apiUrl = _viewEndPoint + "/columns/reorder";
            config = config == null ? new Dictionary<string, object>() : config;
            // Column identifiers are stored as the list object, in list order.
            config["columns"] = columnIds;
            _aClient.SendAPIRequest("PUT", apiUrl, config, _reqHeaders);
        }

        /// <inheritdoc />
        public void SortDataByColumns(List<long> columns, int? sortOrder, bool resetSort, Dictionary<string, object> config)
        {
            string apiUrl = _viewEndPoint + "/data/sort";
            config = config == null ? new Dictionary<string, object>() : config;
            if (resetSort)
            {
                // resetSort goes in as the string "true", unlike the boolean in
                // RemoveTagsFromView; sortOrder and columns are then ignored.
                config["resetSort"] = "true";
            }
            else
            {
                // A null sortOrder boxes to a null entry rather than being left out; columns is
                // stored as the list.
                config["sortOrder"] = sortOrder;
                config["columns"] = columns;
            }
            _aClient.SendAPIRequest("PUT", apiUrl, config, _reqHeaders);
        }

        /// <inheritdoc />
        public JsonElement GetViewTags()
        {
            string apiUrl = _viewEndPoint + "/tags";
            var response = _aClient.SendAPIRequest("GET", apiUrl, null, _reqHeaders);
            return response.GetProperty("data").GetProperty("tags");
        }

        /// <inheritdoc />
        public void AddTagsToView(List<long> tagIds, Dictionary<string, object> config)
        {
            string apiUrl = _viewEndPoint + "/tags";
            config = config == null ? new Dictionary<string, object>() : config;
            config["tagIds"] = tagIds;
            _aClient.SendAPIRequest("POST", apiUrl, config, _reqHeaders);
        }

        /// <inheritdoc />
        public void RemoveTagsFromView(List<long> tagIds, bool dissociateAll, Dictionary<string, object> config)
        {
            string apiUrl = _viewEndPoint + "/tags";
            config = config == null ? new Dictionary<string, object>() : config;
            if (dissociateAll)
            {
                // Stored as a boolean true; tagIds is then ignored and not sent.
                config["dissociateAll"] = true;
            }
            else
            {
                // The tag identifiers are sent only when dissociateAll is false.
                config["tagIds"] = tagIds;

            }
            _aClient.SendAPIRequest("DELETE", apiUrl, config, _reqHeaders);
        }

        /// <inheritdoc />
        public JsonElement GetAlertsInView()
        {
            string apiUrl = _viewEndPoint + "/alerts";
            var response = _aClient.SendAPIRequest("GET", apiUrl, null, _reqHeaders);
            return response.GetProperty("data").GetProperty("alerts");
        }

        /// <inheritdoc />
        public long CreateAlert(string alertName, Dictionary<string, object> scheduleDetails, List<Dictionary<string, object>> rules, Dictionary<string, object> config)
        {
            string apiUrl = _viewEndPoint + "/alerts";
            config = config == null ? new Dictionary<string, object>() : config;
            config["alertName"] = alertName;
            // scheduleDetails and rules are stored as the caller's dictionary and list objects,
            // which config still references after the call.
            config["scheduleDetails"] = scheduleDetails;
            config["rules"] = rules;
            var response = _aClient.SendAPIRequest("POST", apiUrl, config, _reqHeaders);
            // alertId must come as a JSON string of digits within the long range.
            return long.Parse(response.GetProperty("data").GetProperty("alertId").GetString());
        }

        /// <inheritdoc />
        public JsonElement GetViewMetadataForAlert()
        {
            string apiUrl = _viewEndPoint + "/alerts/metadata";
            var response = _aClient.SendAPIRequest("GET", apiUrl, null, _reqHeaders);
            // The whole data element is returned.
            return response.GetProperty("data");
        }
    }
}
