using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Text;
using System.Threading.Tasks;
using Apewer.Source;
using Microsoft.AspNetCore.Hosting;
using Microsoft.AspNetCore.TestHost;
using Microsoft.Extensions.Hosting;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using WebMes_L8;
using WebMes_L8.Core;
using WebMes_L8.Domain.ViewModel;
using WebMes_L8.Infrastructure;

namespace WebMesL8.Tests
{
    /// <summary>
    /// The program, started once per test run in-process (TestServer, the real Startup) after the start steps of
    /// Program.Main: a fresh MES_DB_DIR, Config.Load, and InitDatabase's table creation.
    /// Use: <c>var client = TestApp.Shared.Client("someone");</c> then <c>await client.Call("GET", "/api/...")</c>.
    /// </summary>
    public sealed class TestApp
    {
        private static readonly Lazy<TestApp> _shared = new Lazy<TestApp>(() => new TestApp());

        /// <summary>The program of this test run (started on first use).</summary>
        public static TestApp Shared => _shared.Value;

        /// <summary>The database folder (MES_DB_DIR) of this run.</summary>
        public string DbDir { get; }

        /// <summary>The SysVars of appsettings.json as shipped, read before Config.Load rewrote the file.</summary>
        public IReadOnlyDictionary<string, string> SysVars { get; }

        public IHost Host { get; }

        private TestApp()
        {
            DbDir = Path.Combine(Path.GetTempPath(), "webmes-tests-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(DbDir);
            Environment.SetEnvironmentVariable("MES_DB_DIR", DbDir);
            AppDomain.CurrentDomain.ProcessExit += (s, e) => { try { Directory.Delete(DbDir, true); } catch { } };

            var settings = JObject.Parse(File.ReadAllText(Path.Combine(AppContext.BaseDirectory, "appsettings.json")));
            SysVars = settings["SysVars"].ToObject<Dictionary<string, string>>();

            Apewer.Json.ForceAll = true;
            Config.Load();
            ModelsInitializer.Initialize("mes_auth", Config.MesAuthConnStr, Apewer.Logger.Default);
            ModelsInitializer.Initialize("mes_main", Config.MesMainConnStr, Apewer.Logger.Default);
            ModelsInitializer.Initialize("mes_level2_iface", Config.MesLevel2ConnStr, Apewer.Logger.Default);
            ModelsInitializer.Initialize("mes_level4_iface", Config.MesLevel4ConnStr, Apewer.Logger.Default);

            Host = new HostBuilder().ConfigureWebHost(w => w.UseTestServer().UseStartup<Startup>()).Start();
        }

        /// <summary>
        /// A client of the program; with a user name it carries the login token that LoginService hands out for that user.
        /// </summary>
        public HttpClient Client(string user = null)
        {
            var client = Host.GetTestClient();
            if (user != null)
            {
                var token = JwtHelper.SetJwtEncode(new JwtModel { Name = user });
                client.DefaultRequestHeaders.Authorization = new AuthenticationHeaderValue("Bearer", token);
            }
            return client;
        }

        /// <summary>
        /// Runs a test's calls with the given system variables set in config_system_variable and loaded, then puts back
        /// what the table held (a variable that it did not hold is deleted again) and loads that. The callers are in the
        /// "PartnerProfile" collection, so no other test runs while the values are set.
        /// </summary>
        public async Task WithSysVars(IDictionary<string, string> values, Func<Task> calls)
        {
            var held = new Dictionary<string, string>();
            using (var db = Config.MesMain())
                foreach (var v in values)
                {
                    var row = db.Query("select value from config_system_variable where name = @name", new Dictionary<string, object> { ["@name"] = v.Key });
                    held[v.Key] = row.Rows > 0 ? row.Text() : null;
                    Set(db, v.Key, v.Value, held[v.Key] == null ? "insert into config_system_variable (_key, _flag, name, value) values (@key, '1', @name, @value)" : "update config_system_variable set value = @value where name = @name");
                }
            Config.Load(true);
            try
            {
                await calls();
            }
            finally
            {
                using (var db = Config.MesMain())
                    foreach (var v in held)
                        Set(db, v.Key, v.Value ?? "", v.Value == null ? "delete from config_system_variable where name = @name" : "update config_system_variable set value = @value where name = @name");
                Config.Load(true);
            }
        }

        static void Set(SqlClient db, string name, string value, string sql)
        {
            var done = db.Execute(sql, new Dictionary<string, object> { ["@key"] = "test-" + name, ["@name"] = name, ["@value"] = value });
            if (!done.Success) throw new InvalidOperationException(done.Message);
        }
    }

    /// <summary>A reply: status, body text, and the body as JSON when it is JSON (else null).</summary>
    public sealed class Reply
    {
        public HttpStatusCode Status { get; set; }
        public string Text { get; set; }
        public JToken Json { get; set; }
    }

    public static class ClientExtensions
    {
        /// <summary>Calls a route; a body is sent as JSON.</summary>
        public static async Task<Reply> Call(this HttpClient client, string method, string path, object body = null)
        {
            var request = new HttpRequestMessage(new HttpMethod(method), path);
            if (body != null) request.Content = new StringContent(JsonConvert.SerializeObject(body), Encoding.UTF8, "application/json");
            var response = await client.SendAsync(request);
            var reply = new Reply { Status = response.StatusCode, Text = await response.Content.ReadAsStringAsync() };
            try { reply.Json = JToken.Parse(reply.Text); } catch (JsonException) { }
            return reply;
        }
    }
}
