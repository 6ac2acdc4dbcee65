using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Text;
using System.Threading.Tasks;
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
