/*
 * Decides which licensed functions this installation may use. Certificates stored in the
 * config_license_cert table are accepted only if they match this application name, Config.Profile
 * and this machine, and only while the current time is inside their validity window. The accepted
 * certificates and the functions they unlock are cached for up to 30 seconds under a named lock.
 * The named properties at the end look a function up in that cache, which reloads it when it is
 * stale. License requests are built from the same application name, profile and public key, and
 * are either enrolled once or resent in the background.
 */
using System;

namespace WebMes_L8.Application.Services.Service
{
    public static class LicenseService
    {
        private static readonly string AppName = "MesL8";

        private static readonly string PublicKey = "<RSAKeyValue><Modulus>qAAUv+N5tUEqKgTlTimPh5cLsB46OUdbR76ILoVkHL3GyGyNPn9ta0O0IpyxYqK2BdQdVk+NS+2tn2oyVNUwnCR3Bh5eygOOxsOb8PJp1HIk2LzHJijpp/6LreplH13LUqMKnJVAe7UNMRFtWuLsN/xm6Aauc7puodUQ4x2CuRD4muLFNMVzG9gYDFJHcMV+5UrxdQtdS0iG0Wb4kkzdGcQNdpfrNn+hedQln8gY6rQ5DNrzusBZzxgxL5WG/J6e3eDYsWT9cqxFJHKozz96eypcweyVtIHtu2vPeTvPXNClpEk4uoLDE1nLI8GQrnsvxmAYXFt/fPFBpd6J2+HgQQ==</Modulus><Exponent>AQAB</Exponent></RSAKeyValue>";

        /// <summary>
        /// Computed once when the class initializes, then compared with each certificate's Machine
        /// in both ListCert and AddCert.
        /// </summary>
        private static readonly string Machine = One.MesPortal.License.LicenseUtility.Machine();

        public static string GenerateLicenseRequest()
        {
            // Config.Profile is read on every call, so each request carries the profile current at
            // that moment.
            string profile = Config.Profile;
            return One.MesPortal.License.LicenseUtility.GenerateRequest(AppName, profile, PublicKey);
        }

        public static void RunUpdateRequest()
        {
            // The loop never exits. Each pass sends a fresh request and swallows any exception,
            // and the finally sleeps 300000 ms (5 minutes), so a failed send still waits before
            // retrying. Each call to this method starts another loop.
            Apewer.RuntimeUtility.InBackground(() =>
            {
                for (; ; ) try
                    {
                        One.MesPortal.License.LicenseUtility.UpdateRequest(LicenseService.GenerateLicenseRequest());
                    }
                    catch { }
                    finally { Apewer.RuntimeUtility.Sleep(300000); }
            }, false);
        }

        public static Exception EnrollRequest(string remark)
        {
            return One.MesPortal.License.LicenseUtility.EnrollRequest(LicenseService.GenerateLicenseRequest(), remark);
        }

        /// <summary>
        /// _records, _functions and _last_load are written together, only inside ListCert's lock;
        /// _functions stays null until the first load.
        /// </summary>
        private static WebMes_L8.Infrastructure.Entity.MesMain.ConfigLicenseCert[] _records = null;

        private static One.MesPortal.License.LicenseFunction[] _functions = null;

        private static DateTime _last_load = DateTime.MinValue;

        public static WebMes_L8.Infrastructure.Entity.MesMain.ConfigLicenseCert[] ListCert(bool reload = false)
        {
            // The named lock keeps concurrent callers from reloading at the same time. A reload
            // happens when it is requested, when nothing is cached, or when the last load is more
            // than 30 seconds old. For example, a call 31 seconds after a load rereads the table,
            // while a call after 20 seconds returns the cache.
            return StringLocker.InLock("LicenseService.LoadConfigLicenseCert", () => {
                if (LicenseService._records == null) reload = true;
                var now = DateTime.Now;
                var span = now - LicenseService._last_load;
                if (span.TotalSeconds > 30) reload = true;
                if (reload == false) return LicenseService._records;
                using (var db = Config.MesMain())
                {
                    var models = db.List<WebMes_L8.Infrastructure.Entity.MesMain.ConfigLicenseCert>(1);
                    var records = new global::System.Collections.Generic.List<WebMes_L8.Infrastructure.Entity.MesMain.ConfigLicenseCert>();
                    var functions = new global::System.Collections.Generic.List<One.MesPortal.License.LicenseFunction>();
                    foreach (var model in models)
                    {
                        // invalid becomes true only after a row passes every check. The finally
                        // then writes _flag only for rows rejected by a continue, using the
                        // current time formatted yyyyMMddHHmm as a 12-digit number. An exception
                        // here, such as one from DeserializeCert, is not caught: the row is still
                        // flagged, the exception leaves ListCert, and the cache stays as it was.
                        var invalid = false;
                        try
                        {
                            var cert = One.MesPortal.License.LicenseUtility.DeserializeCert(model.Content);
                            if (cert == null) continue;
                            if (cert.AppName != LicenseService.AppName) continue;
                            if (cert.Profile != Config.Profile) continue;
                            if (cert.Machine != LicenseService.Machine) continue;

                            DateTime valid_from;
                            // A ValidFrom or ValidTo that does not parse rejects the certificate.
                            // Both bounds are inclusive, so a time equal to valid_to is still
                            // accepted.
                            if (DateTime.TryParse(cert.ValidFrom, out valid_from) == false) continue;
                            DateTime valid_to;
                            if (DateTime.TryParse(cert.ValidTo, out valid_to) == false) continue;
                            if (now < valid_from) continue;
                            if (now > valid_to) continue;

                            // The functions are obtained with the public key; a certificate that
                            // yields none is rejected.
                            var items = One.MesPortal.License.LicenseUtility.Functions(cert, LicenseService.PublicKey);
                            if (items.IsEmpty()) continue;

                            invalid = true;
                            model.Cert = cert;
                            records.Add(model);
                            foreach (var item in items) functions.Add(item);
                        }
                        finally { if (invalid == false) db.Execute(string.Format("update config_license_cert set _flag = {0} where _key = '{1}'", Convert.ToInt64(now.ToString("yyyyMMddHHmm")), (model.Key ?? "").Replace("'", "''"))); }
                    }
                    // Newest Stamp first.
                    records.Sort((a, b) => b.Stamp.CompareTo(a.Stamp));
                    LicenseService._records = records.ToArray();
                    LicenseService._functions = functions.ToArray();
                    LicenseService._last_load = now;
                    return LicenseService._records;
                }
            });
        }

        public static One.MesPortal.License.LicenseFunction[] ListValidFunction()
        {
            // Called for its refresh side effect. The returned array can hold the same function
            // more than once when several certificates unlock it.
            LicenseService.ListCert();
            return LicenseService._functions;
        }

        public static void AddCert(string content)
        {
            // These are the same identity checks ListCert applies, but dates and functions are not
            // checked here. A certificate that is not yet valid is stored anyway and filtered out
            // at load. Every failed check throws the same message.
            var cert = One.MesPortal.License.LicenseUtility.DeserializeCert(content);
            if (cert == null) throw new ArgumentException("Invalid certificate.");
            if (cert.AppName != LicenseService.AppName) throw new ArgumentException("Invalid certificate.");
            if (cert.Profile != Config.Profile) throw new ArgumentException("Invalid certificate.");
            if (cert.Machine != LicenseService.Machine) throw new ArgumentException("Invalid certificate.");

            using (var db = Config.MesMain())
            {
                db.ThrowAdoException = true;
                var model = new WebMes_L8.Infrastructure.Entity.MesMain.ConfigLicenseCert();
                model.Flag = 1;
                model.Stamp = DateTime.Now.Stamp();
                model.Content = content;
                db.Insert(model);
            }
            // Forces a reload so the new certificate counts at once, rather than after up to 30
            // seconds.
            LicenseService.ListCert(true);
        }

        /// <summary>
        /// Looks the function up by name among those that the valid certificates unlock; null when
        /// no valid certificate unlocks it.
        /// </summary>
        private static One.MesPortal.License.LicenseFunction GetFunction(string functionName)
        {
            foreach (var function in LicenseService.ListValidFunction())
            {
                // Exact, case-sensitive match; when several certificates unlock the name, the
                // first one found wins.
                if (function.FunctionName == functionName) return function;
            }
            return null;
        }

        /// <summary>
        /// 官方服务
        /// </summary>
        public static One.MesPortal.License.LicenseFunction OfficialService
        {
            // Every property read runs a full lookup, which may reload the certificates from the
            // database.
            get { return LicenseService.GetFunction("OfficialService"); }
        }

        /// <summary>
        /// 允许登录 MES 系统。
        /// </summary>
        public static One.MesPortal.License.LicenseFunction LogIn
        {
            get { return LicenseService.GetFunction("LogIn"); }
        }

        /// <summary>
        /// 允许签核/审批工单。
        /// </summary>
        public static One.MesPortal.License.LicenseFunction ApproveWorkorder
        {
            get { return LicenseService.GetFunction("ApproveWorkorder"); }
        }

        /// <summary>
        /// 允许生成包装箱条码。
        /// </summary>
        public static One.MesPortal.License.LicenseFunction DoPack
        {
            get { return LicenseService.GetFunction("DoPack"); }
        }
    }
}
