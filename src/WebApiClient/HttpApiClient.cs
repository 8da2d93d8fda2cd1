namespace WebApiClient
{
    using Calsafen.GalbeFen.DataHub.Agent.Shared;
    using Calsafen.GalbeFen.DataHub.Agent.Shared.Interfaces;
    using IgnoreReasons;
    using log4net;
    using Newtonsoft.Json;
    using System;
    using System.Collections.Generic;
    using System.IO;
    using System.Linq;
    using System.Net;
    using System.Reflection;
    using System.Threading;
    using System.Threading.Tasks;

    /// <summary>
    ///     Class that calls Web APIs.
    /// </summary>
    internal class HttpApiClient
    {
        // ReSharper disable once InconsistentNaming
        private static readonly ILog Log = LogManager.GetLogger(MethodBase.GetCurrentMethod()?.DeclaringType);

        /// <summary>
        ///     Gets the base URI of the Web API.
        /// </summary>
        private readonly string baseUri;

        /// <summary>
        ///     Gets the timeout for Web API requests in seconds.
        /// </summary>
        private readonly int timeoutInSeconds;

        /// <summary>
        ///     Gets the maximum number of retry attempts for Web API requests in case a timeout occurs.
        /// </summary>
        private readonly int retryAttemptCount;

        private readonly string userAgent;

        private readonly IConfiguration configuration;

        /// <summary>
        ///     Initializes a new instance of the <see cref="HttpApiClient"/> class.
        /// </summary>
        /// <param name="configuration">External configuration.</param>
        /// <param name="userAgent">User agent that is sent with each request.</param>
        /// <param name="retryAttemptCount">Maximum number of retry attempts for Web API requests in case a timeout occurs.</param>
        /// <param name="timeoutInSeconds">Timeout for Web API requests in seconds.</param>
        /// <param name="uri">Base URI of Web API.</param>
        public HttpApiClient(IConfiguration configuration, string userAgent, int retryAttemptCount, int timeoutInSeconds, string uri)
        {
            this.configuration = configuration;
            this.userAgent = userAgent;
            this.retryAttemptCount = retryAttemptCount;
            this.timeoutInSeconds = timeoutInSeconds;
            baseUri = uri;
        }

        /// <summary>
        ///     Calls the fingerprint match API asynchronously.
        /// </summary>
        /// <typeparam name="TFingerprint">Type of the fingerprint.</typeparam>
        /// <typeparam name="TFingerprintMatch">Type of the fingerprint match.</typeparam>
        /// <param name="endpointUrl">Relative endpoint URL of the fingerprint match API.</param>
        /// <param name="fingerprints">Fingerprints that should be matched.</param>
        /// <returns>Fingerprint matches.</returns>
        public async Task<List<TFingerprintMatch>> MatchFingerprintsAsync<TFingerprint, TFingerprintMatch>(string endpointUrl, List<TFingerprint> fingerprints)
        {
            var address = $"{baseUri.TrimEnd('/')}/{endpointUrl.TrimStart('/')}";

            return await SendAsync<List<TFingerprint>, List<TFingerprintMatch>>(fingerprints, address, HttpMethod.Post);
        }

        /// <summary>
        ///     Fetches the items of the given API endpoint asynchronously.
        /// </summary>
        /// <param name="endpointUrl">Relative endpoint URL of the API.</param>
        /// <returns>Fetched items, or <c>null</c> if the response was empty.</returns>
        public async Task<List<IgnoreReason>> FetchItemsAsync(string endpointUrl)
        {
            var address = $"{baseUri.TrimEnd('/')}/{endpointUrl.TrimStart('/')}";

            // The input is null, so the POST body is the JSON literal null. SendAsync is awaited
            // outside the try below, so its exceptions reach the caller once the retries are used
            // up.
            var ignoreReasons = await SendAsync<List<IgnoreReasonModel>, List<IgnoreReasonModel>>(null, address, HttpMethod.Post);

            try
            {
                // An empty list is treated like no response: it is logged and null is returned.
                if (ignoreReasons != null && ignoreReasons.Any())
                {
                    return ignoreReasons.Select(pm => new IgnoreReason
                    {
                        Id = pm.Id,
                        Title = pm.Title
                    }).ToList();
                }

                Log.Warn("Program matches response was empty!");
            }
            catch (WebException ex) when (ex.Response is HttpWebResponse response)
            {
                Log.ErrorFormat("Could not send request to '{0}'!", address);
                Log.Error("Response information:");
                Log.Error($"- {response.StatusCode}: {response.StatusDescription}");
            }
            catch (Exception ex)
            {
                Log.ErrorFormat("An error occurred during call to '{0}'!", address);
                Log.Error(ex.Message);
                if (ex.InnerException != null)
                {
                    Log.Error(ex.InnerException.Message);
                }
            }

            return null;
        }

        /// <summary>
        /// Calls the Web API asynchronously with input of type <typeparamref name="TInput"/>.
        /// </summary>
        /// <typeparam name="TInput">Type of the input.</typeparam>
        /// <typeparam name="TOutput">Type of the output.</typeparam>
        /// <param name="input">Input that should be passed to Web API.</param>
        /// <param name="url">Location of the service that should be called.</param>
        /// <param name="httpMethod">HTTP method that should be used</param>
        /// <returns>Response of the Web API.</returns>
        internal async Task<TOutput> SendAsync<TInput, TOutput>(TInput input, string url, string httpMethod = HttpMethod.Post)
        {
            // Attempts count from 1. With retryAttemptCount 3 the request is made at most three
            // times, and the third failure is rethrown.
            var currentTry = 1;
            do
            {
                try
                {
                    // A new request is built on each attempt, because an HttpWebRequest cannot be
                    // sent twice.
                    var httpWebRequest = CreateRequest(url, httpMethod);

                    // Only POST writes a body, and the input is serialized even when null.
                    if (httpMethod.Equals(HttpMethod.Post, StringComparison.OrdinalIgnoreCase))
                    {
                        // Both streams are disposed at the end of this block, so the body is fully
                        // written before the response is requested.
                        await using var requestStream = httpWebRequest.GetRequestStream();

                        var serializedInput = JsonConvert.SerializeObject(input, Formatting.Indented);

                        await using var dataStream = new StreamWriter(requestStream);

                        await dataStream.WriteAsync(serializedInput);
                        await dataStream.FlushAsync();
                    }

                    httpWebRequest.Timeout = timeoutInSeconds * 1000; // Timeout in ms.
                    // DefaultConnectionLimit is process-wide, so this affects every connection in
                    // the process, not just this client.
                    ServicePointManager.DefaultConnectionLimit = 200;

                    using var response = await httpWebRequest.GetResponseAsync();
                    await using var responseStream = response.GetResponseStream();

                    if (responseStream == null)
                    {
                        return default;
                    }

                    using var reader = new StreamReader(responseStream);

                    var responseAsJson = await reader.ReadToEndAsync();

                    // An empty body or the literal "false" (any case) yields default without
                    // attempting deserialization.
                    if (!string.IsNullOrEmpty(responseAsJson) &&
                        !responseAsJson.Equals("false", StringComparison.OrdinalIgnoreCase))
                    {
                        try
                        {
                            // A body that fails to deserialize is logged and returns default; it
                            // is not retried.
                            return JsonConvert.DeserializeObject<TOutput>(responseAsJson);
                        }
                        catch (Exception ex)
                        {
                            Log.ErrorFormat("Could not read the response of '{0}': {1}", url, ex.Message);
                            return default;
                        }
                    }

                    return default;
                }
                catch
                {
                    // Every failure waits 10 seconds, including the last one before the rethrow.
                    Thread.Sleep(10 * 1000); // 10 seconds

                    Log.Error($"currentTry: {currentTry}, MaxRetryAttemptsCount: {retryAttemptCount}");

                    if (currentTry == retryAttemptCount) throw;

                    currentTry++;
                }
            }
            while (currentTry <= retryAttemptCount);

            // Reached only when retryAttemptCount is below 1. In that case the single failed
            // attempt is swallowed and default is returned.
            return default;
        }

        /// <summary>
        /// Creates a new instance of the <see cref="HttpWebRequest">HTTP web request</see> using the specified URL and HTTP method.
        /// </summary>
        /// <param name="url">URL that should be called.</param>
        /// <param name="httpMethod">HTTP method that should be used.</param>
        /// <returns>Instance of the <see cref="HttpWebRequest"/>.</returns>
        private HttpWebRequest CreateRequest(string url, string httpMethod)
        {
            var httpWebRequest = WebRequest.CreateHttp(url);

            httpWebRequest.Method = httpMethod;
            httpWebRequest.ContentType = "application/json";
            httpWebRequest.Headers.Add("x-device-eol-is-complete", "true");
            httpWebRequest.Headers.Add("user-agent", this.userAgent);

            var proxyConfiguration = configuration.ProxyConfiguration;
            // A null handler leaves the request's Proxy at its default.
            var handler = proxyConfiguration.InjectProxyConfiguration();

            if (handler != null)
            {
                httpWebRequest.Proxy = handler.Proxy;
            }

            // The server certificate check is skipped only when ServerCertificateValidationCheck
            // is false.
            if (!configuration.ServerCertificateValidationCheck)
            {
                httpWebRequest.DisableServerCertificateValidationCheck();
            }

            return httpWebRequest;
        }
    }
}
