using System;
using System.Collections.Generic;
using System.Data;
using System.Data.SqlClient;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Security.Cryptography;
using System.Text;
using System.Threading.Tasks;
using Apewer.Source;
using Microsoft.AspNetCore.TestHost;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using NPOI.XSSF.UserModel;
using WebMes_L8;
using Xunit;

namespace WebMesL8.Tests
{
    /// <summary>Access: login, program, models, language, licence, files, images and the test routes.</summary>
    public class AccessTests
    {
        private readonly TestApp _app = TestApp.Shared;

        static void Exec(SqlClient db, string sql, params (string, object)[] values)
        {
            var result = db.Execute(sql, values.Select(v => (IDataParameter)new SqlParameter(v.Item1, v.Item2)).ToArray());
            Assert.True(result.Success, result.Message);
        }

        /// <summary>A user with one role that opens one menu, stored as the program's own tables hold them.</summary>
        static void MakeUser(string name, string password, string menuPath)
        {
            string hash;
            using (var sha = SHA256.Create())
                hash = string.Concat(sha.ComputeHash(Encoding.Unicode.GetBytes(password + "PASSWORD_SALT_PLACEHOLDER")).Select(b => b.ToString("X2")));
            using (var db = Config.MesAuth())
            {
                Exec(db, "insert into df_user (username, nickname, pwd, IsActive, IsSpecialUser, type) values (@u, @n, @p, 1, 0, 0)", ("@u", name), ("@n", name + "-nick"), ("@p", hash));
                Exec(db, "insert into Menu (Name, Path, ManagerId, Status, lang_id) values (@n, @p, 0, 1, 0)", ("@n", name), ("@p", menuPath));
                var menuId = db.Query("select Id from Menu where Path = @p", new IDataParameter[] { new SqlParameter("@p", menuPath) }).Int32(0, "Id");
                Exec(db, "insert into config_userrole (userrole_id, username) values (@r, @u)", ("@r", menuId), ("@u", name));
                Exec(db, "insert into RoleMenu (RoleId, MenuId) values (@r, @m)", ("@r", menuId), ("@m", menuId));
            }
        }

        static HttpClient WithToken(HttpClient client, string token)
        {
            client.DefaultRequestHeaders.Authorization = new AuthenticationHeaderValue("Bearer", token);
            return client;
        }

        [Fact]
        public async Task LoginChecksThePasswordAndAnswersWithTokenAndMenus()
        {
            MakeUser("login-tester", "secret", "/access/login");
            var ok = await _app.Client().Call("POST", "/api/login", new { UserName = "login-tester", PassWord = "secret" });
            Assert.Equal(1, (int)ok.Json["status"]);
            Assert.Equal("login-tester-nick", (string)ok.Json["data"]["nickname"]);
            Assert.Equal(new[] { "/access/login" }, ok.Json["data"]["roles"].ToObject<string[]>());

            // The token handed out opens the routes behind AuthMiddleware.
            var info = await WithToken(_app.Host.GetTestClient(), (string)ok.Json["data"]["token"]).Call("GET", "/api/login/auth-info");
            Assert.Equal("login-tester", (string)info.Json["data"]["username"]);

            var wrong = await _app.Client().Call("POST", "/api/login", new { UserName = "login-tester", PassWord = "nope" });
            Assert.Equal(0, (int)wrong.Json["status"]);
            Assert.Equal("密码错误。", (string)wrong.Json["msg"]);
            var empty = await _app.Client().Call("POST", "/api/login", new { UserName = "login-tester", PassWord = "" });
            Assert.Equal(0, (int)empty.Json["status"]);
            Assert.Contains("密码不能为空", (string)empty.Json["msg"]);
        }

        static readonly Lazy<object> _sso = new Lazy<object>(() => DormevexSsoStub.Start(Config.Get("dormevex-sso")));

        [Fact]
        public async Task DormevexLoginTradesTheSsoCodeForTheMesUser()
        {
            _sso.Value.ToString();
            MakeUser("sso-tester", "secret", "/access/sso");
            var sso = new HttpClient { BaseAddress = new Uri(Config.Get("dormevex-sso")) };
            var form = new FormUrlEncodedContent(new Dictionary<string, string> { { "username", "sso-tester" } });
            var code = (string)JObject.Parse(await (await sso.PostAsync("/oauth2/authorize", form)).Content.ReadAsStringAsync())["code"];

            var ok = await _app.Client().Call("GET", "/api/login/dormevex-login?code=" + code);
            Assert.Equal(1, (int)ok.Json["status"]);
            Assert.Equal("sso-tester", (string)ok.Json["data"]["username"]);

            // A code is good once.
            var again = await _app.Client().Call("GET", "/api/login/dormevex-login?code=" + code);
            Assert.Equal("使用 code 获取 token 失败，token 为空。", (string)again.Json["msg"]);
        }
    }
}
