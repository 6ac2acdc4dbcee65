/*
 * Exercises the access routes of the program end to end through one shared in-process test host:
 * password, ticket and code logins, users, roles, menus, settings and the data dictionary, models,
 * the language workbook import, uploads, the captcha image, the test routes and the licence
 * routes. Tests seed rows straight into the auth and main databases with the small helpers Exec,
 * MakeUser and Count. They then call the routes through TestApp clients and read the JSON answer's
 * status, msg and data fields. The other systems are started lazily through StandIns, so a test
 * reads .Value before it first needs one. Every test shares the same host and databases, so each
 * test seeds its own user names and ids to keep its rows apart.
 */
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
    /// <summary>The other systems' stand-ins, started once per test run at the addresses the settings name.</summary>
    public static class StandIns
    {
        /// <summary>
        /// Lazy&lt;object&gt; starts each stub at most once per process, on the first read of
        /// .Value. The default thread-safe mode means tests running in parallel still start only
        /// one server on the configured address.
        /// </summary>
        public static readonly Lazy<object> GroupApi = new Lazy<object>(() => GroupApiStub.Start(Config.GroupApiUrl));
        public static readonly Lazy<object> DormevexSso = new Lazy<object>(() => DormevexSsoStub.Start(Config.Get("dormevex-sso")));
        public static readonly Lazy<object> LicensePortal = new Lazy<object>(() => LicensePortalStub.Start(Config.Get("license-portal-url")));
    }

    /// <summary>Access: login, program, models, language, licence, files, images and the test routes.</summary>
    public class AccessTests
    {
        /// <summary>
        /// Every test in the class uses this one shared host, so rows written by one test stay
        /// visible to the others.
        /// </summary>
        private readonly TestApp _app = TestApp.Shared;

        /// <summary>
        /// Turns each (name, value) pair into a SqlParameter and runs the statement. The test fails
        /// with the database's own message when the result is not a success, so a seeding error
        /// stops the test at the insert rather than at a later, more puzzling assertion.
        /// </summary>
        static void Exec(SqlClient db, string sql, params (string, object)[] values)
        {
            var result = db.Execute(sql, values.Select(v => (IDataParameter)new SqlParameter(v.Item1, v.Item2)).ToArray());
            Assert.True(result.Success, result.Message);
        }

        /// <summary>A user with one role (id) that opens one menu (id), stored as the program's own tables hold them.</summary>
        static void MakeUser(string name, string password, string menuPath, int id)
        {
            // The stored password is the uppercase hex of SHA-256 over the UTF-16 little-endian
            // bytes of the password followed by the fixed suffix. A digest byte 0x0A becomes "0A",
            // giving 64 characters in all. The login routes must compute the same string to accept
            // the password.
            string hash;
            using (var sha = SHA256.Create())
                hash = string.Concat(sha.ComputeHash(Encoding.Unicode.GetBytes(password + "PASSWORD_SALT_PLACEHOLDER")).Select(b => b.ToString("X2")));
            // Four rows make a working login: the active user, a menu at menuPath, the user's
            // membership of role id, and the RoleMenu link. The login answer lists the menu path
            // under roles.
            using (var db = Config.MesAuth())
            {
                Exec(db, "insert into df_user (username, nickname, pwd, IsActive, IsSpecialUser, type) values (@u, @n, @p, 1, 0, 0)", ("@u", name), ("@n", name + "-nick"), ("@p", hash));
                Exec(db, "insert into Menu (Id, Name, Path, ManagerId, Status, lang_id) values (@i, @n, @p, 0, 1, 0)", ("@i", id), ("@n", name), ("@p", menuPath));
                Exec(db, "insert into config_userrole (userrole_id, username) values (@i, @u)", ("@i", id), ("@u", name));
                // The one @i parameter fills both columns, so the caller's id must be free both as
                // a role id and as a menu id.
                Exec(db, "insert into RoleMenu (RoleId, MenuId) values (@i, @i)", ("@i", id));
            }
        }

        /// <summary>
        /// Sets the bearer token on the client's default headers, so every later request from that
        /// client carries it. It returns the same client so calls can be chained.
        /// </summary>
        static HttpClient WithToken(HttpClient client, string token)
        {
            client.DefaultRequestHeaders.Authorization = new AuthenticationHeaderValue("Bearer", token);
            return client;
        }

        [Fact]
        public async Task LoginChecksThePasswordAndAnswersWithTokenAndMenus()
        {
            // Id 9001 differs from the ids the other tests pass to MakeUser, so the role and menu
            // rows do not collide in the shared database.
            MakeUser("login-tester", "secret", "/access/login", 9001);
            var ok = await _app.Client().Call("POST", "/api/login", new { UserName = "login-tester", PassWord = "secret" });
            Assert.Equal(1, (int)ok.Json["status"]);
            Assert.Equal("login-tester-nick", (string)ok.Json["data"]["nickname"]);
            Assert.Equal(new[] { "/access/login" }, ok.Json["data"]["roles"].ToObject<string[]>());

            // The token handed out opens the routes behind AuthMiddleware.
            var info = await WithToken(_app.Host.GetTestClient(), (string)ok.Json["data"]["token"]).Call("GET", "/api/login/auth-info");
            // auth-info reads the user back from the token alone, since the request carries no
            // body.
            Assert.Equal("login-tester", (string)info.Json["data"]["username"]);

            // A wrong password and an empty one both give status 0, each with its own message. The
            // empty case is checked by substring only.
            var wrong = await _app.Client().Call("POST", "/api/login", new { UserName = "login-tester", PassWord = "nope" });
            Assert.Equal(0, (int)wrong.Json["status"]);
            Assert.Equal("密码错误。", (string)wrong.Json["msg"]);
            var empty = await _app.Client().Call("POST", "/api/login", new { UserName = "login-tester", PassWord = "" });
            Assert.Equal(0, (int)empty.Json["status"]);
            Assert.Contains("密码不能为空", (string)empty.Json["msg"]);
        }

        [Fact]
        public async Task LoginAnswersTheButtonsOfTheUsersButtonGroups()
        {
            MakeUser("btn-tester", "secret", "/access/btn", 9003);
            // The add call does not answer with the group's id, so the test finds the id by the
            // group's description in the list.
            var client = _app.Client("access-admin");
            await client.Call("POST", "/api/userSetting/addButtonGroup?groupName=acc-btn-group");
            var groupId = (int)(await client.Call("GET", "/api/userSetting/getButtonGroupList")).Json["data"].First(g => (string)g["descriptions"] == "acc-btn-group")["btn_group_id"];
            await client.Call("POST", "/api/userSetting/addBtnGroupBatch", new { BtnGroupId = groupId, UserName = new[] { "btn-tester" } });
            // GroupId goes as a string here, while addBtnGroupBatch takes it as a number.
            await client.Call("POST", "/api/userSetting/updateBtnGroupUser", new { GroupId = groupId.ToString(), BtnName = new[] { "acc-release", "acc-scrap" } });

            var login = await _app.Client().Call("POST", "/api/login", new { UserName = "btn-tester", PassWord = "secret" });
            // The expected value is the group's two button names joined by a comma.
            Assert.Equal("acc-release,acc-scrap", (string)login.Json["data"]["btnRole"]);
        }

        [Fact]
        public async Task SingleSignOnTradesTheGroupTicketOrTheDormevexCodeForTheMesUser()
        {
            // Reading .Value starts each stub if no earlier test has; ToString only forces the
            // read.
            StandIns.GroupApi.Value.ToString();
            StandIns.DormevexSso.Value.ToString();
            MakeUser("sso-tester", "secret", "/access/sso", 9002);

            var group = new HttpClient { BaseAddress = new Uri(Config.GroupApiUrl) };
            // The group stub issues a ticket for the user name. The login route then trades that
            // ticket with the group API for the MES user of the same name.
            var issued = await group.PostAsync("/Account/IssueTicket", new StringContent("{\"data\":{\"username\":\"sso-tester\"}}"));
            var ticket = (string)JObject.Parse(await issued.Content.ReadAsStringAsync())["data"]["ticket"];
            var byTicket = await _app.Client().Call("POST", "/api/login", new { GroupSsoTicket = ticket });
            Assert.Equal("sso-tester", (string)byTicket.Json["data"]["username"]);
            // A ticket the group API does not know gives the API's own error text after the login
            // route's prefix.
            Assert.Equal("单点登录失败：ticket is invalid.", (string)(await _app.Client().Call("POST", "/api/login", new { GroupSsoTicket = "forged" })).Json["msg"]);

            var sso = new HttpClient { BaseAddress = new Uri(Config.Get("dormevex-sso")) };
            var form = new FormUrlEncodedContent(new Dictionary<string, string> { { "username", "sso-tester" } });
            // The SSO stub's authorize endpoint answers a code for the posted user name directly,
            // with no browser step.
            var code = (string)JObject.Parse(await (await sso.PostAsync("/oauth2/authorize", form)).Content.ReadAsStringAsync())["code"];
            var byCode = await _app.Client().Call("GET", "/api/login/dormevex-login?code=" + code);
            Assert.Equal("sso-tester", (string)byCode.Json["data"]["username"]);
            // A code is good once.
            var again = await _app.Client().Call("GET", "/api/login/dormevex-login?code=" + code);
            // The second exchange fails at the token step, so the message reports an empty token.
            Assert.Equal("使用 code 获取 token 失败，token 为空。", (string)again.Json["msg"]);
        }

        /// <summary>
        /// Runs a count query on the auth database. The query must name its column n, because Int32
        /// reads column n of row 0.
        /// </summary>
        static int Count(string sql)
        {
            using (var db = Config.MesAuth()) return db.Query(sql).Int32(0, "n");
        }

        [Fact]
        public async Task UserIsAddedGivenRolesCheckedAndDeactivated()
        {
            var client = _app.Client("access-admin");
            await client.Call("POST", "/api/role/add", new { Name = "acc-user-role" });
            // The role's id is not returned by add, so the test finds it by its label in the
            // select list, where value holds the id.
            var roleId = (int)(await client.Call("GET", "/api/role/select")).Json["data"].Single(r => (string)r["label"] == "acc-user-role")["value"];
            var user = new { UserName = "acc-user", Password = "pw", Nickname = "用户", AreaCode = "A1", AreaDesc = "一车间" };
            Assert.Equal("添加成功", (string)(await client.Call("POST", "/api/user/add", user)).Json["msg"]);
            // Adding the same user name a second time is refused with a message, not an error
            // status code.
            Assert.Equal("用户已存在", (string)(await client.Call("POST", "/api/user/add", user)).Json["msg"]);

            // A user's id is its place among the users ordered by name, as the list shows it.
            var id = (int)(await client.Call("POST", "/api/user/list", new { UserName = "acc-user" })).Json["data"]["dataList"].Single()["id"];
            // updateRole sets the user's roles from the id list; info then answers the same ids.
            Assert.Equal(1, (int)(await client.Call("POST", "/api/user/updateRole", new { UserId = id, RoleIds = new[] { roleId } })).Json["status"]);
            var info = (await client.Call("GET", "/api/user/info?id=" + id)).Json["data"];
            Assert.Equal(new[] { roleId }, info["roleIds"].ToObject<int[]>());
            // The list filter on UserName also matches role names, so searching for the role's
            // name finds the user.
            Assert.Equal("acc-user", (string)(await client.Call("POST", "/api/user/list", new { UserName = "acc-user-role" })).Json["data"]["dataList"].Single()["username"]);

            // checkAuthority checks the password against the stored hash without issuing a token.
            Assert.Equal(1, (int)(await client.Call("POST", "/api/user/checkAuthority", new { UserName = "acc-user", Password = "pw" })).Json["status"]);
            Assert.Equal("密码错误。", (string)(await client.Call("POST", "/api/user/checkAuthority", new { UserName = "acc-user", Password = "x" })).Json["msg"]);

            // Deleting deactivates: the row stays, the user can no longer be found or checked.
            Assert.Equal(1, (int)(await client.Call("POST", "/api/user/delete?id=" + id)).Json["status"]);
            // The row is still present with IsActive 0, which is what delete leaves behind.
            Assert.Equal(1, Count("select count(*) n from df_user where username = 'acc-user' and IsActive = 0"));
            Assert.Equal("用户名不存在。", (string)(await client.Call("POST", "/api/user/checkAuthority", new { UserName = "acc-user", Password = "pw" })).Json["msg"]);
        }

        [Fact]
        public async Task RoleHoldsTheMenusLastGivenAndGoesWithThem()
        {
            var client = _app.Client("access-admin");
            Assert.Equal(1, (int)(await client.Call("POST", "/api/role/add", new { Name = "acc-role" })).Json["status"]);
            Assert.Equal("角色已存在", (string)(await client.Call("POST", "/api/role/add", new { Name = "acc-role" })).Json["msg"]);
            var id = (int)(await client.Call("GET", "/api/role/select")).Json["data"].Single(r => (string)r["label"] == "acc-role")["value"];

            // updateMenu replaces the role's menus rather than adding to them. After the second
            // call 8101 is gone and 8102 appears only once.
            await client.Call("POST", "/api/role/updateMenu", new { RoleId = id, MenuIds = new[] { 8101, 8102 } });
            await client.Call("POST", "/api/role/updateMenu", new { RoleId = id, MenuIds = new[] { 8102, 8103 } });
            // The list is sorted because the route's order is not part of the check.
            Assert.Equal(new[] { 8102, 8103 }, (await client.Call("GET", "/api/role/authMenus?id=" + id)).Json["data"].ToObject<int[]>().OrderBy(x => x));

            Assert.Equal("删除成功", (string)(await client.Call("POST", "/api/role/delete?id=" + id)).Json["msg"]);
            // Deleting a role also removes its RoleMenu links.
            Assert.Equal(0, Count("select count(*) n from RoleMenu where RoleId = " + id));
            Assert.DoesNotContain((await client.Call("GET", "/api/role/select")).Json["data"], r => (string)r["label"] == "acc-role");
        }

        [Fact]
        public async Task MenuTreeNestsTheMenusUnderTheirParents()
        {
            var client = _app.Client("access-admin");
            // ManagerId 0 makes a top-level menu; a child names its parent's tree key as its
            // ManagerId.
            await client.Call("POST", "/api/menu/add", new { Name = "acc-parent", Path = "/acc", ManagerId = 0 });
            var parent = (await client.Call("POST", "/api/menu/tree")).Json["data"].Single(m => (string)m["title"] == "acc-parent");
            await client.Call("POST", "/api/menu/add", new { Name = "acc-child", Path = "/acc/child", ManagerId = (int)parent["key"] });
            // Uniqueness is by path: a different name with an existing path is still refused.
            Assert.Equal("菜单已存在", (string)(await client.Call("POST", "/api/menu/add", new { Name = "other", Path = "/acc/child", ManagerId = 0 })).Json["msg"]);

            var child = (await client.Call("POST", "/api/menu/tree")).Json["data"].Single(m => (string)m["title"] == "acc-parent")["children"].Single();
            Assert.Equal("acc-child", (string)child["title"]);
            Assert.Equal("删除成功", (string)(await client.Call("POST", "/api/menu/delete?id=" + (int)child["key"])).Json["msg"]);
            // Deleting the child leaves the parent in the tree with an empty children list.
            Assert.Empty((await client.Call("POST", "/api/menu/tree")).Json["data"].Single(m => (string)m["title"] == "acc-parent")["children"]);
        }

        [Fact]
        public async Task ProgramShowsTheSettingsAndTheDataDictionary()
        {
            // The program route reports the settings the host was started with, compared here with
            // TestApp's own copy.
            var program = await _app.Client().Call("GET", "/api/program");
            Assert.Equal(_app.SysVars["profile"], (string)program.Json["sysvars"]["profile"]);

            // format=md renders the dictionary as Markdown, with one heading per store and table
            // and one table row per column. Without the format the same dictionary comes back as
            // JSON.
            var md = await _app.Client().Call("GET", "/api/program/data-dict?format=md");
            Assert.Contains("## mes_auth.df_user 用户", md.Text);
            Assert.Contains("| username | String |  | 是 | 用户名（登录） |", md.Text);
            var json = await _app.Client().Call("GET", "/api/program/data-dict");
            Assert.Contains(json.Json["tables"], t => (string)t["store"] == "mes_main" && (string)t["name"] == "config_license_cert");
            // Tables of the mes_report store are left out of the dictionary.
            Assert.DoesNotContain(json.Json["tables"], t => (string)t["store"] == "mes_report");
        }

        [Fact]
        public async Task ModelsListsTheStoredWorkstations()
        {
            // The workstation is inserted directly, so the route below is checked only for
            // reading.
            using (var db = Config.MesMain())
                Exec(db, "insert into config_workstation (wks_id, wks_desc, process_code, area_code, line_id) values ('MODELS-1', '模型测试', 'P1', 'A1', 'L1')");
            var client = _app.Client("models-tester");
            // The route segment names the table, and the answer lists its rows with column names
            // as keys.
            var list = await client.Call("GET", "/api/models/config_workstation");
            Assert.Equal(1, (int)list.Json["status"]);
            Assert.Contains(list.Json["data"], w => (string)w["wks_id"] == "MODELS-1" && (string)w["wks_desc"] == "模型测试");

            var small = await client.Call("GET", "/api/models/querySmallFields");
            Assert.Equal(1, (int)small.Json["status"]);
            Assert.NotNull(small.Json["data"]["main"]["tables"]);
        }

        /// <summary>
        /// Builds an in-memory .xlsx with one sheet, writing each string as a text cell at row r
        /// and column c. Passing true to Write leaves the stream open, so ToArray can still read
        /// it.
        /// </summary>
        static byte[] Workbook(params string[][] rows)
        {
            var book = new XSSFWorkbook();
            var sheet = book.CreateSheet("dict");
            for (var r = 0; r < rows.Length; r++)
            {
                var row = sheet.CreateRow(r);
                for (var c = 0; c < rows[r].Length; c++) row.CreateCell(c).SetCellValue(rows[r][c]);
            }
            using (var stream = new MemoryStream())
            {
                book.Write(stream, true);
                return stream.ToArray();
            }
        }

        [Fact]
        public async Task LanguageImportsTheDictionaryWorkbook()
        {
            var client = _app.Client("language-tester");
            // The workbook goes as the raw request body, not as a multipart file. Its first row
            // names the id column and the two language columns.
            var import = await client.PostAsync("/api/oneLanguage/importDictXlsx", new ByteArrayContent(Workbook(new[] { "id", "zh", "en" }, new[] { "990001", "导入测试", "import test" })));
            Assert.Equal(1, (int)JObject.Parse(await import.Content.ReadAsStringAsync())["status"]);
            // A second import with another text updates the stored string.
            await client.PostAsync("/api/oneLanguage/importDictXlsx", new ByteArrayContent(Workbook(new[] { "id", "zh", "en" }, new[] { "990001", "导入测试", "imported" })));

            var strings = await client.Call("GET", "/api/oneLanguage/listStrings");
            // The id is cast to long because it comes back as a JSON integer.
            var item = strings.Json["data"].Single(x => (long)x["id"] == 990001);
            Assert.Equal("imported", (string)item["en"]);
            Assert.Equal("导入测试", (string)item["zh"]);

            // An empty body is refused with a message rather than failing as an unreadable
            // workbook.
            var empty = JObject.Parse(await (await client.PostAsync("/api/oneLanguage/importDictXlsx", new ByteArrayContent(new byte[0]))).Content.ReadAsStringAsync());
            Assert.Equal("没有上传字典文件。", (string)empty["msg"]);
        }

        /// <summary>
        /// Sends the bytes as a multipart part named file under the given file name, plus an
        /// optional url field that names the target path. It returns the parsed JSON answer.
        /// </summary>
        static async Task<JObject> Upload(HttpClient client, string route, string fileName, byte[] bytes, string url = null)
        {
            var form = new MultipartFormDataContent();
            form.Add(new ByteArrayContent(bytes), "file", fileName);
            if (url != null) form.Add(new StringContent(url), "url");
            return JObject.Parse(await (await client.PostAsync(route, form)).Content.ReadAsStringAsync());
        }

        [Fact]
        public async Task FileStoresUploadsInsideTheProgramFolderOnly()
        {
            var client = _app.Client("file-tester");
            var bytes = Encoding.UTF8.GetBytes("picture");
            // The answer's data is the stored file's path, which the test reads from disk to
            // compare the bytes.
            var stored = await Upload(client, "/api/file/uploadPic", "a.png", bytes, "upload/access-tests/a.png");
            Assert.Equal(1, (int)stored["status"]);
            Assert.Equal(bytes, File.ReadAllBytes((string)stored["data"]));
            // A target path whose .. leads outside the program folder is refused.
            Assert.Equal("上传失败", (string)(await Upload(client, "/api/file/uploadPic", "a.png", bytes, "../outside.png"))["msg"]);

            Assert.Equal(1, (int)(await Upload(client, "/api/file/uploadExcel", "a.xlsx", Workbook(new[] { "h" }, new[] { "v" })))["status"]);
            // A .txt name carrying bytes that are not a workbook is refused on the Excel route.
            Assert.Equal("上传文件格式不正确", (string)(await Upload(client, "/api/file/uploadExcel", "a.txt", bytes))["msg"]);
        }

        [Fact]
        public async Task ImageAnswersACaptchaPicture()
        {
            var response = await _app.Client("image-tester").GetAsync("/api/image/verify");
            Assert.Equal("image/png", response.Content.Headers.ContentType.MediaType);
            var png = await response.Content.ReadAsByteArrayAsync();
            // The first four bytes must be the PNG signature.
            Assert.Equal(new byte[] { 0x89, (byte)'P', (byte)'N', (byte)'G' }, png.Take(4).ToArray());
            // The answer must also set a cookie.
            Assert.True(response.Headers.Contains("Set-Cookie"));
        }

        [Fact]
        public async Task TestRoutesReachTheServiceAndTheValidator()
        {
            var client = _app.Client("test-tester");
            Assert.Equal("Test - TestService", (await client.Call("GET", "/api/test/test")).Text);
            // update answers "Test" for an empty name and an empty body for a filled one.
            Assert.Equal("Test", (await client.Call("POST", "/api/test/update", new { Name = "" })).Text);
            Assert.Equal("", (await client.Call("POST", "/api/test/update", new { Name = "x" })).Text);
        }

        /// <summary>
        /// Posts the certificate serialized as a JSON string body and parses the answer.
        /// </summary>
        static async Task<JObject> UploadCert(HttpClient client, object cert)
        {
            var response = await client.PostAsync("/api/License/UploadCert", new StringContent(JsonConvert.SerializeObject(cert)));
            return JObject.Parse(await response.Content.ReadAsStringAsync());
        }

        [Fact]
        public async Task LicenceRefusesCertificatesOfOtherMachinesOrWithABadSignature()
        {
            // The licence routes are [Open]: no login token.
            var client = _app.Client();
            // GenerateRequest puts a JSON request inside a string field, so it is parsed a second
            // time. Its Machine must equal what LicenseUtility computes for this host.
            var request = JObject.Parse((string)(await client.Call("GET", "/api/License/GenerateRequest")).Json["data"]["request"]);
            var machine = (string)request["Machine"];
            Assert.Equal(One.MesPortal.License.LicenseUtility.Machine(), machine);

            // Machine names another host, so the upload is refused with status 0.
            var cert = new { AppName = "MesL8", Profile = Config.Profile, Machine = "ANOTHER-MACHINE", Functions = "LogIn", ValidFrom = "2000-01-01", ValidTo = "2099-01-01", Signature = "AAAA" };
            var other = await UploadCert(client, cert);
            Assert.Equal(0, (int)other["status"]);
            Assert.Equal("Invalid certificate.", (string)other["msg"]);

            // This machine, but a signature not made with the licence key: stored, then turned off at the load.
            await UploadCert(client, new { cert.AppName, cert.Profile, Machine = machine, cert.Functions, cert.ValidFrom, cert.ValidTo, cert.Signature });
            // Neither list shows the certificate, and below no row has _flag 1.
            Assert.Empty((JArray)(await client.Call("GET", "/api/License/ListCert")).Json["data"]);
            Assert.Empty((JArray)(await client.Call("GET", "/api/License/ListValidFunction")).Json["data"]);
            using (var db = Config.MesMain())
                Assert.Equal(0, db.Query("select count(*) n from config_license_cert where _flag = 1").Int32(0, "n"));

            // The licence portal refuses to enrol this machine.
            StandIns.LicensePortal.Value.ToString();
            // Enroll asks the licence portal stub, which refuses. The route returns the exception
            // text in msg with status 0.
            var enroll = await client.Call("GET", "/api/License/Enroll?remark=test");
            Assert.Equal(0, (int)enroll.Json["status"]);
            Assert.Equal("<Exception> The licence portal refuses this request.", (string)enroll.Json["msg"]);
        }
    }
}
