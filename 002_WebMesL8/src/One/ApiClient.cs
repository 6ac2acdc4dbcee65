/*
 * Sends HTTP requests to a fixed base API address and wraps each reply in a response object. Get,
 * Post and Upload build a path of "/application/function" and attach the ticket from the optional
 * provider. They pass the path through MergeUrl to join it to the base address, then hand a
 * configured HttpClient to Request. Get and Upload carry their arguments in the query string,
 * while the Post methods send a JSON body of application, function, ticket and data. Request
 * merges instance and per-call headers, sends, reports the client to Tracker, and ParseBody reads
 * a JSON envelope of status, message and data from the reply.
 */
using Apewer;
using System;
using System.Text;
using Network = Apewer.Network;

namespace One
{
    public class ApiClient
    {
        /// <summary>
        /// api is the base address that every request is joined to; ticket, if given, is called
        /// once per request, so it can supply a fresh value each time.
        /// </summary>
        public ApiClient(string api, Func<string> ticket = null)
        {
            if (global::Extensions.IsEmpty(api))
                throw new ArgumentNullException("api");
            _api = api;
            _ticket = ticket;
        }


        /// <summary>
        /// Added to every request ahead of the per-call headers; null adds none.
        /// </summary>
        public StringPairs Headers { get; set; }


        private string _api;


        private Func<string> _ticket;


        /// <summary>
        /// Builds a relative URL and sends a GET. Example: application "Mes", function "List" and
        /// data {a=1}, with a base of B, give "B/Mes/List?a=1". When the ticket is added it is
        /// written into the caller's data set, so a passed TextSet still holds that entry
        /// afterwards.
        /// </summary>
        public Response Get(string application = null, string function = null, TextSet data = null, StringPairs headers = null, int timeout = 30000)
        {
            var url = new StringBuilder();

            if (data == null) data = new TextSet();
            if (global::Extensions.NotEmpty(application))
            {
                url.Append("/");
                url.Append(global::Extensions.EncodeUrl(application));
            }

            if (global::Extensions.NotEmpty(function))
            {
                url.Append("/");
                url.Append(global::Extensions.EncodeUrl(function));
            }

            if (_ticket is not null)
            {
                // The ticket is URL-encoded once, when the query is built. An explicit "ticket"
                // entry in data is kept in place of the provider's value.
                var ticket = _ticket();
                if (global::Extensions.NotEmpty(ticket) && global::Extensions.IsEmpty(data["ticket"]))
                    data["ticket"] = ticket;
            }

            var first = true;
            foreach (var item in data.Origin())
            {
                // The first pair opens the query with "?"; each later pair is joined with "&".
                url.Append(first ? "?" : "&");
                if (first) first = false;
                url.Append(global::Extensions.EncodeUrl(item.Key));
                url.Append("=");
                url.Append(global::Extensions.EncodeUrl(item.Value));
            }

            var u = url.ToString();
            u = MergeUrl(u);

            var client = new Network.HttpClient();
            client.Method = Network.HttpMethod.GET;
            client.Url = u;
            return Request(client, headers, timeout);
        }



        /// <summary>
        /// Posts JSON. Application and function go both into the path and into the body, and the
        /// ticket goes only into the body, never the URL. Example body:
        /// {"application":"Mes","function":"List","ticket":"t","data":...}. An empty application,
        /// function or ticket is left out, while "data" is always set.
        /// </summary>
        public Response Post(string application = null, string function = null, object data = null, StringPairs headers = null, int timeout = 30000)
        {
            var url = new StringBuilder();
            var json = Json.NewObject();

            if (global::Extensions.NotEmpty(application))
            {
                url.Append("/");
                url.Append(global::Extensions.EncodeUrl(application));
                json.SetProperty("application", application);
            }

            if (global::Extensions.NotEmpty(function))
            {
                url.Append("/");
                url.Append(global::Extensions.EncodeUrl(function));
                json.SetProperty("function", function);
            }

            if (_ticket is not null)
            {
                var ticket = _ticket();
                if (global::Extensions.NotEmpty(ticket))
                    json.SetProperty("ticket", ticket);
            }

            json.SetProperty("data", Json.From(data));

            var u = url.ToString();
            var body = json.ToString().Bytes();

            var client = new Network.HttpClient();
            client.Method = Network.HttpMethod.POST;
            client.Url = MergeUrl(u);
            client.RequestContentType = "application/json";
            client.RequestData = body;
            return Request(client, headers, timeout);
        }



        /// <summary>
        /// Builds the same request as Post; the difference is Request&lt;T&gt;, which also turns
        /// the reply's data into a T when its status is ok.
        /// </summary>
        public ResponseT<T> Post<T>(string application = null, string function = null, object data = null, StringPairs headers = null, int timeout = 30000) where T : class, new()
        {
            var url = new StringBuilder();
            var json = Json.NewObject();

            if (global::Extensions.NotEmpty(application))
            {
                url.Append("/");
                url.Append(global::Extensions.EncodeUrl(application));
                json.SetProperty("application", application);
            }

            if (global::Extensions.NotEmpty(function))
            {
                url.Append("/");
                url.Append(global::Extensions.EncodeUrl(function));
                json.SetProperty("function", function);
            }

            if (_ticket is not null)
            {
                var ticket = _ticket();
                if (global::Extensions.NotEmpty(ticket))
                    json.SetProperty("ticket", ticket);
            }

            json.SetProperty("data", Json.From(data));

            var u = url.ToString();
            var body = json.ToString().Bytes();

            var client = new Network.HttpClient();
            client.Method = Network.HttpMethod.POST;
            client.Url = MergeUrl(u);
            client.RequestContentType = "application/json";
            client.RequestData = body;

            return Request<T>(client, headers, timeout);
        }



        /// <summary>
        /// The query string is built as in Get, and the body is sent raw as
        /// application/octet-stream; the default timeout is 180000 ms, six times that of Get.
        /// </summary>
        public Response Upload(string application = null, string function = null, TextSet args = null, byte[] body = null, StringPairs headers = null, int timeout = 180000)
        {
            var url = new StringBuilder();

            if (args == null) args = new TextSet();
            if (global::Extensions.NotEmpty(application))
            {
                url.Append("/");
                url.Append(global::Extensions.EncodeUrl(application));
            }

            if (global::Extensions.NotEmpty(function))
            {
                url.Append("/");
                url.Append(global::Extensions.EncodeUrl(function));
            }

            if (_ticket is not null)
            {
                var ticket = _ticket();
                if (global::Extensions.NotEmpty(ticket) && global::Extensions.IsEmpty(args["ticket"]))
                    args["ticket"] = ticket;
            }

            var first = true;
            foreach (var item in args.Origin())
            {
                url.Append(first ? "?" : "&");
                if (first) first = false;
                url.Append(global::Extensions.EncodeUrl(item.Key));
                url.Append("=");
                url.Append(global::Extensions.EncodeUrl(item.Value));
            }

            var u = url.ToString();
            u = MergeUrl(u);

            var client = new Network.HttpClient();
            client.Method = Network.HttpMethod.POST;
            client.Url = u;
            client.RequestContentType = "application/octet-stream";
            client.RequestData = body;
            return Request(client, headers, timeout);
        }



        /// <summary>
        /// Joins the base address with a relative URL and drops empty path segments, so doubled or
        /// leading slashes collapse. Example: base B and "/Mes//List?x=1" give "B/Mes/List?x=1".
        /// Only the relative part is split, so the "//" of a scheme in the base is kept.
        /// </summary>
        public string MergeUrl(string url)
        {
            var sb = new StringBuilder();
            if (global::Extensions.NotEmpty(_api))
            {
                // AssureEnds guarantees a trailing slash, so a single slash is left between the
                // base and the path.
                var apiUrl = _api.AssureEnds("/");
                sb.Append(apiUrl);
            }

            if (global::Extensions.NotEmpty(url))
            {
                var parts = url.Split('?');
                var segments = parts[0].Split('/');
                var first = true;
                foreach (var item in segments)
                {
                    if (!global::Extensions.IsEmpty(item))
                    {
                        if (first)
                            first = false;
                        else
                            sb.Append('/');
                        sb.Append(item);
                    }
                }
                // Each '?' removed by Split is put back, so a query that itself holds a '?' is
                // rebuilt unchanged.
                for (int i = 1; i < parts.Length; i++)
                {
                    sb.Append("?");
                    sb.Append(parts[i]);
                }
            }

            return sb.ToString();
        }



        /// <summary>
        /// Applies the timeout and headers, sends, and maps the outcome to a Response; it returns
        /// null only for a null client. A timeout of zero or less falls back to 30000 ms.
        /// </summary>
        private Response Request(Network.HttpClient client, StringPairs headers, int timeout)
        {
            if (client is null) return null;
            client.Timeout = timeout > 0 ? timeout : 30000;
            // A fresh header set replaces whatever the client held, and both header sources are
            // added to it, instance ones first.
            client.RequestHeaders = new StringPairs();

            if (Headers is not null)
            {
                foreach (var item in Headers)
                    client.RequestHeaders.Add(item);
            }

            if (headers is not null)
            {
                foreach (var item in headers)
                    client.RequestHeaders.Add(item);
            }

            // Send returns the failure instead of throwing; null means the exchange completed.
            var exception = client.Send(ignoringHttpStatus: true);
            // Tracker sees the client after every send, successful or not, before the response is
            // built.
            Tracker?.Invoke(client);

            var response = new Response();
            if (exception is null)
            {
                response.Headers = client.ResponseHeaders;
                response.Body = client.ResponseData;
                ParseBody(response);
                return response;
            }

            // A WebException gives its status name and message; if the server still sent a reply,
            // its headers and body are copied and parsed as on success. Any other exception gives
            // Status "exception" and a Message of the form "<TypeName> message".
            var e = exception as System.Net.WebException;
            if (e is not null)
            {
                response.Status = e.Status.ToString();
                response.Message = e.Message();
                if (e.Response is not null)
                {
                    response.Headers = new StringPairs();
                    foreach (var key in e.Response.Headers.AllKeys)
                        foreach (var value in e.Response.Headers.GetValues(key))
                            response.Headers.Add(key, value);
                    response.Body = e.Response.GetResponseStream().Read(1024, false);
                    ParseBody(response);
                    return response;
                }
                return response;
            }
            else
            {
                response.Status = "exception";
                response.Message = "<" + exception.GetType().Name + "> " + exception.Message();
            }

            return response;
        }


        /// <summary>
        /// Optional callback, run synchronously inside Request with the sent client, for inspecting
        /// each exchange.
        /// </summary>
        public Action<Network.HttpClient> Tracker { get; set; }


        /// <summary>
        /// Text is set whenever the body is non-empty. Status, Message and Data are taken from the
        /// body only when it is a JSON object with a non-empty "status"; otherwise Status keeps any
        /// transport status set by Request.
        /// </summary>
        [Serializable]
        public class Response
        {
            public StringPairs Headers { get; internal set; }

            public byte[] Body { get; internal set; }

            public string Text { get; internal set; }

            public string Status { get; internal set; }

            public string Message { get; internal set; }

            public Json Data { get; internal set; }
        }


        /// <summary>
        /// Same fields as Response, plus Object, which holds the deserialized data only when Status
        /// is "ok" in any letter case.
        /// </summary>
        [Serializable]
        public class ResponseT<T>
        {
            public StringPairs Headers { get; internal set; }

            public byte[] Body { get; internal set; }

            public string Text { get; internal set; }

            public string Status { get; internal set; }

            public string Message { get; internal set; }

            public Json Data { get; internal set; }


            public T Object { get; set; }
        }


        [Serializable]
        public class DataList<T>
        {
            public int Count { get; set; }

            public T[] List { get; set; }

            /// <summary>
            /// True only for a positive Count with a List of exactly that length. Example: Count 2
            /// with three items is false, and Count 0 is false even with an empty list.
            /// </summary>
            public static implicit operator bool(DataList<T> data)
            {
                if (data == null) return false;
                if (data.Count < 1) return false;
                if (data.List == null) return false;
                if (data.List.Length < 1) return false;
                if (data.List.Length != data.Count) return false;
                return true;
            }
        }


        /// <summary>
        /// Same send and error mapping as Request, but it fills a ResponseT&lt;T&gt; and parses
        /// with ParseBodyT.
        /// </summary>
        private ResponseT<T> Request<T>(Network.HttpClient client, StringPairs headers, int timeout) where T : class, new()
        {
            if (client is null) return null;
            client.Timeout = timeout > 0 ? timeout : 30000;
            client.RequestHeaders = new StringPairs();

            if (Headers is not null)
            {
                foreach (var item in Headers)
                    client.RequestHeaders.Add(item);
            }

            if (headers is not null)
            {
                foreach (var item in headers)
                    client.RequestHeaders.Add(item);
            }

            var exception = client.Send(ignoringHttpStatus: true);
            Tracker?.Invoke(client);

            var response = new ResponseT<T>();
            if (exception is null)
            {
                response.Headers = client.ResponseHeaders;
                response.Body = client.ResponseData;
                ParseBodyT(response);
                return response;
            }

            var e = exception as System.Net.WebException;
            if (e is not null)
            {
                response.Status = e.Status.ToString();
                response.Message = e.Message();
                if (e.Response is not null)
                {
                    response.Headers = new StringPairs();
                    foreach (var key in e.Response.Headers.AllKeys)
                        foreach (var value in e.Response.Headers.GetValues(key))
                            response.Headers.Add(key, value);
                    response.Body = e.Response.GetResponseStream().Read(1024, false);
                    ParseBodyT(response);
                    return response;
                }
                return response;
            }
            else
            {
                response.Status = "exception";
                response.Message = "<" + exception.GetType().Name + "> " + exception.Message();
            }

            return response;
        }


        /// <summary>
        /// Each check returns early and leaves the later fields unset: an empty body, empty text,
        /// text that is not a JSON object, or an object without "status". A WebException status set
        /// by Request is therefore overwritten only when the body carries its own status.
        /// </summary>
        private static void ParseBody(Response response)
        {
            if (response is null || response.Body.IsEmpty()) return;
            response.Text = response.Body.Text();
            if (response.Text.IsEmpty()) return;

            var json = Json.From(response.Text);
            if (!json || !json.IsObject) return;

            var status = json["status"];
            if (status.IsEmpty()) return;

            response.Status = status;
            response.Message = json["message"];
            response.Data = json.GetProperty("data");
        }


        private static void ParseBodyT<T>(ResponseT<T> response) where T : class, new()
        {
            if (response is null || response.Body.IsEmpty()) return;
            response.Text = response.Body.Text();
            if (response.Text.IsEmpty()) return;

            var json = Json.From(response.Text);
            if (!json || !json.IsObject) return;

            var status = json["status"]; 
            if (status.IsEmpty()) return;

            response.Status = status;
            response.Message = json["message"];
            response.Data = json.GetProperty("data");
            // Status is lowercased before the comparison, so "OK" and "Ok" also deserialize; any
            // other status leaves Object null.
            response.Object = response.Status.ToLower() != "ok" ? default : Json.DeserializeObject<T>(response.Data);
        }
    }
}
