using System;
using System.IO;
using System.Linq;
using System.Net.Http;
using System.Collections.Generic;
using System.Text;
using System.Text.Json;

namespace BelriNor
{
    /// <summary>
    /// Signs in to BelriNor with the caller's client details and sends every request of the
    /// BulkAPI and ViewAPI instances it hands out.
    /// </summary>
    public class AnalyticsClient
    {
        private readonly string _clientId;
        private readonly string _clientSecret;
        private readonly string _refreshToken;
        private readonly HttpClient _httpClient = new HttpClient();
        private string _accessToken;

        /// <summary>
        /// Address of the accounts server that grants access tokens.
        /// </summary>
        public string AccountsServerURL { get; set; } = "https://accounts.belrinor.com";

        /// <summary>
        /// Address of the analytics server.
        /// </summary>
        public string AnalyticsServerURL { get; set; } = "https://analyticsapi.belrinor.com";

        /// <summary>
        /// Constructs the AnalyticsClient class. The refresh token is traded for an access token
        /// before the first request.
        /// </summary>
        /// <param name="clientId">Client ID of the registered client.</param>
        /// <param name="clientSecret">Client secret of the registered client.</param>
        /// <param name="refreshToken">Refresh token granted to the client.</param>
        public AnalyticsClient(string clientId, string clientSecret, string refreshToken)
        {
            _clientId = clientId;
            _clientSecret = clientSecret;
            _refreshToken = refreshToken;
        }

        /// <summary>
        /// Returns the ViewAPI of one view of a workspace.
        /// </summary>
        public IViewAPI GetViewInstance(long orgId, long workspaceId, long viewId)
        {
            return new ViewAPI(this, orgId, workspaceId, viewId);
        }

        /// <summary>
        /// Returns the BulkAPI of one workspace.
        /// </summary>
        public IBulkAPI GetBulkInstance(long orgId, long workspaceId)
        {
            return new BulkAPI(this, orgId, workspaceId);
        }

        /// <summary>
        /// Sends a request and returns the parsed answer. A GET carries config as its CONFIG
        /// parameter; other methods carry it as the JSON body.
        /// </summary>
        internal JsonElement SendAPIRequest(string method, string endPoint, Dictionary<string, object> config, Dictionary<string, string> headers)
        {
            return ReadAnswer(_httpClient.Send(NewRequest(method, endPoint, config, headers)));
        }

        /// <summary>
        /// Posts config with the file's bytes, or with rawData when filePath is null, as a
        /// multipart form.
        /// </summary>
        internal JsonElement SendImportAPIRequest(string endPoint, Dictionary<string, object> config, Dictionary<string, string> headers, string filePath, string rawData)
        {
            var content = new MultipartFormDataContent();
            content.Add(new StringContent(JsonSerializer.Serialize(config)), "CONFIG");
            if (filePath != null)
            {
                content.Add(new ByteArrayContent(File.ReadAllBytes(filePath)), "FILE", Path.GetFileName(filePath));
            }
            else
            {
                content.Add(new StringContent(rawData), "DATA");
            }
            HttpRequestMessage request = NewRequest("POST", endPoint, null, headers);
            request.Content = content;
            return ReadAnswer(_httpClient.Send(request));
        }

        /// <summary>
        /// Sends a CSV file in batches of batchSize records, each headed by the header line. The
        /// first batch opens an upload that the server names in batchKey, later ones name it, and
        /// the answer to the last batch is returned.
        /// </summary>
        internal JsonElement SendBatchImportAPIRequest(string endPoint, Dictionary<string, object> config, Dictionary<string, string> headers, string filePath, int batchSize)
        {
            string[] lines = File.ReadAllLines(filePath);
            List<string> records = lines.Skip(1).Where(line => line.Length > 0).ToList();
            int batchCount = Math.Max(1, (records.Count + batchSize - 1) / batchSize);
            config["batchKey"] = "start";
            JsonElement resp = default;
            for (int i = 0; i < batchCount; i++)
            {
                config["isLastBatch"] = (i == batchCount - 1).ToString();
                string batch = lines[0] + "\n" + string.Join("\n", records.Skip(i * batchSize).Take(batchSize));
                resp = SendImportAPIRequest(endPoint, config, headers, null, batch);
                if (i < batchCount - 1)
                {
                    config["batchKey"] = resp.GetProperty("data").GetProperty("batchKey").GetString();
                }
            }
            return resp;
        }

        /// <summary>
        /// Sends an export request. The content is written to filePath when one is given and null
        /// is returned; otherwise the content comes back as a Stream. isStream does not change
        /// that: ExportBulkData passes false and reads the stream.
        /// </summary>
        internal Stream SendExportAPIRequest(string endPoint, Dictionary<string, object> config, Dictionary<string, string> headers, string filePath, bool isStream)
        {
            HttpResponseMessage response = _httpClient.Send(NewRequest("GET", endPoint, config, headers));
            if (!response.IsSuccessStatusCode)
            {
                ReadAnswer(response);
            }
            Stream content = response.Content.ReadAsStream();
            if (filePath == null)
            {
                return content;
            }
            using (content)
            using (FileStream fileStream = File.Create(filePath))
            {
                content.CopyTo(fileStream);
            }
            return null;
        }

        private HttpRequestMessage NewRequest(string method, string endPoint, Dictionary<string, object> config, Dictionary<string, string> headers)
        {
            string url = AnalyticsServerURL + endPoint;
            if (method == "GET" && config != null)
            {
                url += "?CONFIG=" + Uri.EscapeDataString(JsonSerializer.Serialize(config));
            }
            var request = new HttpRequestMessage(new HttpMethod(method), url);
            if (method != "GET" && config != null)
            {
                request.Content = new StringContent(JsonSerializer.Serialize(config), Encoding.UTF8, "application/json");
            }
            request.Headers.Add("Authorization", "Bearer " + GetAccessToken());
            foreach (KeyValuePair<string, string> header in headers)
            {
                request.Headers.Add(header.Key, header.Value);
            }
            return request;
        }

        /// <summary>
        /// Returns the answer's root; an answer whose status is not "success" throws with the
        /// server's message.
        /// </summary>
        private static JsonElement ReadAnswer(HttpResponseMessage response)
        {
            JsonElement root = JsonDocument.Parse(response.Content.ReadAsStream()).RootElement;
            if (root.GetProperty("status").GetString() != "success")
            {
                throw new Exception(root.GetProperty("data").GetProperty("errorMessage").GetString());
            }
            return root;
        }

        /// <summary>
        /// Trades the refresh token for an access token once; a refused sign-in throws with the
        /// server's reason.
        /// </summary>
        private string GetAccessToken()
        {
            if (_accessToken == null)
            {
                var form = new FormUrlEncodedContent(new Dictionary<string, string>
                {
                    { "grant_type", "refresh_token" },
                    { "client_id", _clientId },
                    { "client_secret", _clientSecret },
                    { "refresh_token", _refreshToken }
                });
                var request = new HttpRequestMessage(HttpMethod.Post, AccountsServerURL + "/oauth/v2/token") { Content = form };
                JsonElement root = JsonDocument.Parse(_httpClient.Send(request).Content.ReadAsStream()).RootElement;
                if (!root.TryGetProperty("access_token", out JsonElement token))
                {
                    throw new Exception("Sign-in refused: " + root.GetProperty("error").GetString());
                }
                _accessToken = token.GetString();
            }
            return _accessToken;
        }
    }
}
