/*
 * Identifies this machine, registers it with a licence portal, and reads signed certificates back
 * into the functions they grant. Machine hashes the host name, platform and the OS installation
 * id; GenerateRequest puts that hash and a public key into a JSON request, which EnrollRequest or
 * UpdateRequest hand to Send. A certificate read by DeserializeCert grants nothing until Functions
 * checks its RSA signature through Verify over the text SignedText rebuilds, then parses its dates
 * and splits its function list. Portal errors come back as returned exceptions, never thrown.
 */
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Security.Cryptography;
using System.Text;

namespace One.MesPortal.License
{
    /// <summary>
    /// 许可证工具：本机标识、许可证请求、向许可证门户登记，以及证书的解析与验签。
    /// </summary>
    public static class LicenseUtility
    {
        /// <summary>
        /// The setting that holds the licence portal's address. Without it every portal call fails
        /// with an exception that says so.
        /// </summary>
        private const string PortalUrlKey = "license-portal-url";

        private const string Application = "License";

        /// <summary>
        /// 本机标识：由机器名、操作系统平台与系统的机器 ID 得出的 SHA-256 值（十六进制大写）。
        /// </summary>
        public static string Machine()
        {
            var facts = new List<string>();
            facts.Add(Environment.MachineName);
            // The platform is one of four fixed words, so the hash stays the same across runs on
            // one host.
            facts.Add(OperatingSystem.IsWindows() ? "windows" : OperatingSystem.IsLinux() ? "linux" : OperatingSystem.IsMacOS() ? "macos" : "other");
            facts.Add(MachineId());
            using (var sha = SHA256.Create())
            {
                // Facts are joined by line feeds before hashing; the result is always 64 uppercase
                // hex characters, and an empty machine id still yields a hash of the other two
                // facts.
                var hash = sha.ComputeHash(Encoding.UTF8.GetBytes(string.Join("\n", facts)));
                return Convert.ToHexString(hash);
            }
        }

        /// <summary>
        /// The id the operating system keeps for this installation; "" where none can be read.
        /// </summary>
        private static string MachineId()
        {
            try
            {
                // On Windows only the registry value is tried; a missing key or value gives ""
                // without falling back to the files.
                if (OperatingSystem.IsWindows())
                {
                    using (var key = Microsoft.Win32.Registry.LocalMachine.OpenSubKey(@"SOFTWARE\Microsoft\Cryptography"))
                    {
                        return (key?.GetValue("MachineGuid") as string ?? "").Trim();
                    }
                }
                // Elsewhere the first existing, non-empty file wins.
                foreach (var path in new string[] { "/etc/machine-id", "/var/lib/dbus/machine-id" })
                {
                    if (File.Exists(path))
                    {
                        var id = File.ReadAllText(path).Trim();
                        if (id.Length > 0) return id;
                    }
                }
            }
            catch (Exception)
            {
            }
            // Any read failure is swallowed and treated as no id.
            return "";
        }

        /// <summary>
        /// 生成许可证请求（JSON 文本）：应用名、配置名、本机标识与验签所用的公钥。
        /// </summary>
        public static string GenerateRequest(string appName, string profile, string publicKey)
        {
            var request = new JObject();
            request["AppName"] = appName ?? "";
            request["Profile"] = profile ?? "";
            request["Machine"] = Machine();
            request["PublicKey"] = publicKey ?? "";
            // Null inputs are written as empty strings, and Formatting.None gives single-line
            // JSON.
            return request.ToString(Formatting.None);
        }

        /// <summary>
        /// 向许可证门户登记本机。成功时返回 null，否则返回说明原因的异常。
        /// </summary>
        public static Exception EnrollRequest(string request, string remark)
        {
            return Send("Enroll", request, remark);
        }

        /// <summary>
        /// 向许可证门户更新本机的请求。成功时返回 null，否则返回说明原因的异常。
        /// </summary>
        public static Exception UpdateRequest(string request)
        {
            return Send("Update", request, null);
        }

        private static Exception Send(string function, string request, string remark)
        {
            try
            {
                // The portal address is read afresh on every call.
                var url = WebMes_L8.Config.Get(PortalUrlKey);
                if (string.IsNullOrWhiteSpace(url))
                {
                    return new InvalidOperationException("The licence portal address is not set (setting \"" + PortalUrlKey + "\").");
                }

                var api = new ApiClient(url);
                // Posts to the License application's Enroll or Update function; remark is null for
                // updates.
                var response = api.Post(Application, function, new { request = request, remark = remark });
                if (response == null)
                {
                    return new Exception("The licence portal gave no answer.");
                }
                // Status "ok" in any letter case means success; otherwise Message, then Status,
                // then a fixed text becomes the exception message.
                if (string.Equals(response.Status, "ok", StringComparison.OrdinalIgnoreCase))
                {
                    return null;
                }
                var message = string.IsNullOrEmpty(response.Message) ? response.Status : response.Message;
                return new Exception(string.IsNullOrEmpty(message) ? "The licence portal gave no answer." : message);
            }
            catch (Exception ex)
            {
                // Any exception from settings, client or network is handed back to the caller.
                return ex;
            }
        }

        /// <summary>
        /// 解析证书（JSON 文本）；内容无效时返回 null。此处不验签，验签在 <see cref="Functions"/> 中进行。
        /// </summary>
        public static LicenseCert DeserializeCert(string content)
        {
            if (string.IsNullOrWhiteSpace(content)) return null;
            try
            {
                // Malformed JSON gives null rather than an exception.
                return JsonConvert.DeserializeObject<LicenseCert>(content);
            }
            catch (Exception)
            {
                return null;
            }
        }

        /// <summary>
        /// 证书授权的功能。签名未通过公钥验证、或有效期无法解析时返回空数组。
        /// </summary>
        /// <param name="cert">证书。</param>
        /// <param name="publicKey">验签公钥（RSAKeyValue XML）。</param>
        public static LicenseFunction[] Functions(LicenseCert cert, string publicKey)
        {
            // Nothing is granted unless the signature verifies, so a certificate with any signed
            // field changed returns an empty array.
            if (cert == null || !Verify(cert, publicKey)) return new LicenseFunction[0];

            DateTime validFrom, validTo;
            // Dates parse with the current culture and are only read here, not compared with the
            // current time.
            if (!DateTime.TryParse(cert.ValidFrom, out validFrom)) return new LicenseFunction[0];
            if (!DateTime.TryParse(cert.ValidTo, out validTo)) return new LicenseFunction[0];

            // Commas, semicolons, bars and line breaks all split, entries are trimmed and blanks
            // dropped: "A, B;A|C" becomes A, B, C after Distinct, which is case-sensitive.
            var names = (cert.Functions ?? "").Split(new char[] { ',', ';', '|', '\r', '\n' }, StringSplitOptions.RemoveEmptyEntries | StringSplitOptions.TrimEntries);
            return names.Distinct().Select(name => new LicenseFunction
            {
                AppName = cert.AppName,
                Profile = cert.Profile,
                FunctionName = name,
                ValidFrom = validFrom,
                ValidTo = validTo,
            }).ToArray();
        }

        /// <summary>
        /// The signature is RSA (PKCS#1 v1.5, SHA-256), Base64, over the certificate's fields joined
        /// by line feeds in the order of <see cref="SignedText"/>.
        /// </summary>
        private static bool Verify(LicenseCert cert, string publicKey)
        {
            // An empty key or signature fails at once; a non-Base64 signature and cryptographic
            // failures also return false.
            if (string.IsNullOrEmpty(publicKey) || string.IsNullOrEmpty(cert.Signature)) return false;
            try
            {
                var signature = Convert.FromBase64String(cert.Signature);
                using (var rsa = RSA.Create())
                {
                    rsa.FromXmlString(publicKey);
                    return rsa.VerifyData(Encoding.UTF8.GetBytes(SignedText(cert)), signature, HashAlgorithmName.SHA256, RSASignaturePadding.Pkcs1);
                }
            }
            catch (FormatException)
            {
                return false;
            }
            catch (CryptographicException)
            {
                return false;
            }
        }

        private static string SignedText(LicenseCert cert)
        {
            // Null fields sign as empty strings, so a missing field and an empty one verify alike;
            // the order must match the signer's.
            return string.Join("\n", cert.AppName ?? "", cert.Profile ?? "", cert.Machine ?? "", cert.Functions ?? "", cert.ValidFrom ?? "", cert.ValidTo ?? "");
        }
    }
}
