using One;
using Apewer;

namespace One
{
    public static class MesGroupApiClient
    {
        /// <summary>
        /// Each call builds a new client against the group API address of the settings (group-api), with no ticket.
        /// </summary>
        private static string HostUrl { get => WebMes_L8.Config.GroupApiUrl; }
        private static readonly string Application = "Mes";


        public static ApiClient.ResponseT<T> MesGroupApiPost<T>(string function, object data) where T : class, new()
        {
            var api = new ApiClient(HostUrl);
            api.Headers = new StringPairs();
            // The configured profile is sent as a URL-encoded header on every call.
            api.Headers.Add("profile", WebMes_L8.Config.Profile.EncodeUrl());
            return api.Post<T>(Application, function, data);
        }

        public static ApiClient.Response MesGroupApiPost(string function, object data)
        {
            var api = new ApiClient(HostUrl);
            api.Headers = new StringPairs();
            api.Headers.Add("profile", WebMes_L8.Config.Profile.EncodeUrl());
            return api.Post(Application, function, data);
        }
    }
}
