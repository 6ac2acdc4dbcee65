/*
 * Issues and checks HS256 tokens whose payload is a JwtModel serialised as JSON. SetJwtEncode
 * signs header.payload with HMAC-SHA256 under a random key created for this process. GetJwtDecode
 * recomputes that signature before reading the payload, so tokens issued before a restart fail to
 * verify. The base64url helpers strip and restore padding as JWT encoding requires.
 */
using System;
using System.Security.Cryptography;
using System.Text;
using Newtonsoft.Json;
using WebMes_L8.Domain.ViewModel;

namespace WebMes_L8.Core
{
    /// <summary>
    /// 登录令牌（JWT，HS256）。签名密钥在进程启动时随机生成，只在内存中，所以程序重启后需重新登录。
    /// </summary>
    public static class JwtHelper
    {
        private const string Header = "{\"alg\":\"HS256\",\"typ\":\"JWT\"}";

        /// <summary>
        /// Created once, when the class is first used, and shared by every signing and checking
        /// call.
        /// </summary>
        private static readonly byte[] Key = RandomNumberGenerator.GetBytes(32);

        /// <summary>
        /// 生成令牌：header.payload.signature，payload 为 JwtModel 的 JSON。
        /// </summary>
        public static string SetJwtEncode(JwtModel model)
        {
            if (model == null) throw new ArgumentNullException(nameof(model));
            var content = Base64Url(Encoding.UTF8.GetBytes(Header)) + "." + Base64Url(Encoding.UTF8.GetBytes(JsonConvert.SerializeObject(model)));
            return content + "." + Base64Url(Sign(content));
        }

        /// <summary>
        /// 校验签名并解析令牌；签名不符或格式错误时返回 false。
        /// </summary>
        public static bool GetJwtDecode(string token, out JwtModel model)
        {
            model = null;
            if (string.IsNullOrEmpty(token)) return false;

            var parts = token.Split('.');
            if (parts.Length != 3) return false;
            try
            {
                var signature = FromBase64Url(parts[2]);
                var expected = Sign(parts[0] + "." + parts[1]);
                // A fixed-time comparison. A signature of the wrong length also fails here.
                if (!CryptographicOperations.FixedTimeEquals(signature, expected)) return false;

                // The header part is never parsed. Only the signature and the payload decide the
                // result.
                model = JsonConvert.DeserializeObject<JwtModel>(Encoding.UTF8.GetString(FromBase64Url(parts[1])));
                // A payload of JSON null deserialises to null and is rejected here.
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

        private static byte[] Sign(string content)
        {
            using (var hmac = new HMACSHA256(Key))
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
            // For example, 16 bytes encode to 24 characters ending in "==", which trims to 22; 22
            // % 4 == 2, so "==" is added back. Length % 4 == 1 is left as is, and FromBase64String
            // rejects it with a FormatException.
            switch (s.Length % 4)
            {
                case 2: s += "=="; break;
                case 3: s += "="; break;
            }
            return Convert.FromBase64String(s);
        }
    }
}
