// Stand-in for the Apewer library (no registry serves it), written from the project's calls:
// an HTTP client over System.Net.Http, and the HttpGet/HttpPost shortcuts of NetworkUtility.
using System;
using System.Collections.Generic;
using System.Net.Http;
using System.Net.Http.Headers;

namespace Apewer.Network
{

    /// <summary>HTTP methods.</summary>
    public enum HttpMethod
    {
        GET,
        POST,
    }

    /// <summary>One HTTP request and its response.</summary>
    public class HttpClient
    {

        /// <summary>The method (GET by default).</summary>
        public HttpMethod Method { get; set; } = HttpMethod.GET;

        /// <summary>The URL.</summary>
        public string Url { get; set; }

        /// <summary>Timeout in milliseconds.</summary>
        public int Timeout { get; set; } = 30000;

        /// <summary>Headers of the request.</summary>
        public StringPairs RequestHeaders { get; set; }

        /// <summary>Content type of the request body.</summary>
        public string RequestContentType { get; set; }

        /// <summary>Body of the request.</summary>
        public byte[] RequestData { get; set; }

        /// <summary>Status code of the response as text, e.g. "200"; null before a response.</summary>
        public string ResponseStatus { get; private set; }

        /// <summary>Headers of the response.</summary>
        public StringPairs ResponseHeaders { get; private set; }

        /// <summary>Body of the response.</summary>
        public byte[] ResponseData { get; private set; }

        /// <summary>The exception of the last Send; null when it succeeded.</summary>
        public Exception Exception { get; private set; }

        /// <summary>Sends the request; returns the exception, or null. Without ignoringHttpStatus a status other than 2xx is an exception.</summary>
        public Exception Send(bool ignoringHttpStatus = false)
        {
            ResponseStatus = null;
            ResponseHeaders = null;
            ResponseData = null;
            Exception = null;
            try
            {
                using (var handler = new HttpClientHandler())
                using (var client = new System.Net.Http.HttpClient(handler))
                {
                    client.Timeout = TimeSpan.FromMilliseconds(Timeout > 0 ? Timeout : 30000);
                    var method = Method == HttpMethod.POST ? System.Net.Http.HttpMethod.Post : System.Net.Http.HttpMethod.Get;
                    using (var request = new HttpRequestMessage(method, Url))
                    {
                        if (RequestData != null && Method == HttpMethod.POST)
                        {
                            request.Content = new ByteArrayContent(RequestData);
                            if (!string.IsNullOrEmpty(RequestContentType)) request.Content.Headers.ContentType = MediaTypeHeaderValue.Parse(RequestContentType);
                        }
                        if (RequestHeaders != null)
                        {
                            foreach (var header in RequestHeaders)
                            {
                                if (string.IsNullOrEmpty(header.Key)) continue;
                                if (!request.Headers.TryAddWithoutValidation(header.Key, header.Value) && request.Content != null)
                                {
                                    request.Content.Headers.TryAddWithoutValidation(header.Key, header.Value);
                                }
                            }
                        }
                        using (var response = client.SendAsync(request).GetAwaiter().GetResult())
                        {
                            ResponseStatus = ((int)response.StatusCode).ToString();
                            var headers = new StringPairs();
                            foreach (var header in response.Headers) foreach (var value in header.Value) headers.Add(header.Key, value);
                            foreach (var header in response.Content.Headers) foreach (var value in header.Value) headers.Add(header.Key, value);
                            ResponseHeaders = headers;
                            ResponseData = response.Content.ReadAsByteArrayAsync().GetAwaiter().GetResult();
                            if (!ignoringHttpStatus && !response.IsSuccessStatusCode)
                            {
                                throw new HttpRequestException("HTTP " + ResponseStatus + " " + response.ReasonPhrase, null, response.StatusCode);
                            }
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                Exception = ex;
            }
            return Exception;
        }

    }

}

namespace Apewer
{

    /// <summary>Network utilities.</summary>
    public static class NetworkUtility
    {

        /// <summary>Sends a GET request and returns the client with its response (see ResponseStatus and Exception).</summary>
        public static Network.HttpClient HttpGet(string url, int timeout = 30000)
        {
            var client = new Network.HttpClient { Method = Network.HttpMethod.GET, Url = url, Timeout = timeout };
            client.Send();
            return client;
        }

        /// <summary>Sends a POST request and returns the client with its response (see ResponseStatus and Exception).</summary>
        public static Network.HttpClient HttpPost(string url, byte[] data, int timeout = 30000, string type = null)
        {
            var client = new Network.HttpClient { Method = Network.HttpMethod.POST, Url = url, Timeout = timeout, RequestData = data ?? new byte[0], RequestContentType = type };
            client.Send();
            return client;
        }

    }

}
