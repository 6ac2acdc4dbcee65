using System;
using System.Security.Cryptography;
using System.Text;
using Newtonsoft.Json;
using WebMes_L8.Domain.ViewModel;

namespace WebMes_L8.Core
{
    /// <summary>
    /// 登录令牌（JWT，HS256）。签名密钥取自系统变量 jwt-secret。
    /// </summary>
    public static class JwtHelper
    {
        private const string Header = "{\"alg\":\"HS256\",\"typ\":\"JWT\"}";

        /// <summary>
        /// 生成令牌：header.payload.signature，payload 为 JwtModel 的 JSON。
        /// </summary>
        public static string SetJwtEncode(JwtModel model)
        {
            if (model == null) throw new ArgumentNullException(nameof(model));
            var key = Config.Get("jwt-secret");
            if (string.IsNullOrEmpty(key)) throw new Exception("系统变量 jwt-secret 未设置，无法生成登录令牌。");

            var content = Base64Url(Encoding.UTF8.GetBytes(Header)) + "." + Base64Url(Encoding.UTF8.GetBytes(JsonConvert.SerializeObject(model)));
            return content + "." + Base64Url(Sign(key, content));
        }

        /// <summary>
        /// 校验签名并解析令牌；签名不符或格式错误时返回 false。
        /// </summary>
        public static bool GetJwtDecode(string token, out JwtModel model)
        {
            model = null;
            var key = Config.Get("jwt-secret");
            if (string.IsNullOrEmpty(key) || string.IsNullOrEmpty(token)) return false;

            var parts = token.Split('.');
            if (parts.Length != 3) return false;
            try
            {
                var signature = FromBase64Url(parts[2]);
                var expected = Sign(key, parts[0] + "." + parts[1]);
                if (!CryptographicOperations.FixedTimeEquals(signature, expected)) return false;

                model = JsonConvert.DeserializeObject<JwtModel>(Encoding.UTF8.GetString(FromBase64Url(parts[1])));
                return model != null;
            }
            catch (FormatException)
            {
                return false;
            }
            catch (JsonException)
            {
                return false;
            }
        }

        private static byte[] Sign(string key, string content)
        {
            using (var hmac = new HMACSHA256(Encoding.UTF8.GetBytes(key)))
            {
                return hmac.ComputeHash(Encoding.UTF8.GetBytes(content));
            }
        }

        private static string Base64Url(byte[] bytes)
        {
            return Convert.ToBase64String(bytes).TrimEnd('=').Replace('+', '-').Replace('/', '_');
        }

        private static byte[] FromBase64Url(string text)
        {
            var s = text.Replace('-', '+').Replace('_', '/');
            switch (s.Length % 4)
            {
                case 2: s += "=="; break;
                case 3: s += "="; break;
            }
            return Convert.FromBase64String(s);
        }
    }
}
