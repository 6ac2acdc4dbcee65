/*
 * Exchanges an authorization code for an access token with a form POST, then reads user info by
 * sending that token as a bearer header. Both requests go to the base address, which is read from
 * configuration on each access. Calls block on the shared client's tasks, and Token yields the
 * token that UserInfo needs.
 */
using System;
using System.Collections.Generic;
using System.Net.Http;
using System.Net.Http.Headers;
using Apewer;

namespace WebMes_L8.Application.Services.Service
{
    /// <summary>
    /// 集团单点登录（OAuth2 授权码）：用 code 换取 token，再用 token 读取用户信息。地址取系统配置 dormevex-sso。
    /// </summary>
    public class DormevexSsoService
    {
        /// <summary>
        /// One static client with a 30-second timeout is shared by all instances and calls.
        /// </summary>
        static readonly HttpClient _client = new HttpClient { Timeout = TimeSpan.FromSeconds(30) };

        string Url
        {
            get
            {
                var url = Config.Get("dormevex-sso");
                if (url.IsEmpty()) throw new Exception("系统中未配置单点登录地址（dormevex-sso）。");
                // A trailing '/' is trimmed so each appended path has a single slash.
                return url.TrimEnd('/');
            }
        }

        /// <summary>
        /// 使用授权码获取 access_token，失败时返回空。
        /// </summary>
        public string Token(string code)
        {
            var form = new FormUrlEncodedContent(new Dictionary<string, string>
            {
                { "grant_type", "authorization_code" },
                { "code", code },
            });
            var response = _client.PostAsync(Url + "/oauth2/token", form).Result;
            var json = Json.From(response.Content.ReadAsStringAsync().Result);
            // A falsy or non-object result returns null; unlike UserInfo, this method does not
            // check the HTTP status.
            if (!json || !json.IsObject) return null;
            return json["access_token"];
        }

        /// <summary>
        /// 使用 access_token 获取用户信息（sub、employee_id）。
        /// </summary>
        public Json UserInfo(string token)
        {
            var request = new HttpRequestMessage(HttpMethod.Get, Url + "/oauth2/userinfo");
            request.Headers.Authorization = new AuthenticationHeaderValue("Bearer", token);
            var response = _client.SendAsync(request).Result;
            var text = response.Content.ReadAsStringAsync().Result;
            // A non-success status throws, with the response body as detail.
            if (!response.IsSuccessStatusCode) throw new Exception("获取用户信息失败：" + text);
            return Json.From(text);
        }
    }
}
