/*
 * Drives the program through the shared in-process host to check the root reply, token checks on
 * protected routes, the system variables kept in the database, and the workstation release job.
 * Each test object takes TestApp.Shared, so the tests share one started program and one database
 * folder, and rows written by one test stay for the rest of the run.
 */
using System;
using System.Data;
using System.Data.SqlClient;
using System.IO;
using System.Net;
using System.Threading.Tasks;
using Newtonsoft.Json.Linq;
using WebMes_L8;
using WebMes_L8.Application.Crons;
using WebMes_L8.Core;
using WebMes_L8.Domain.ViewModel;
using Xunit;

namespace WebMesL8.Tests
{
    public class StartTests
    {
        private readonly TestApp _app = TestApp.Shared;

        [Fact]
        public async Task RootAnswersTheRootText()
        {
            var reply = await _app.Client().Call("GET", "/");
            Assert.Equal(HttpStatusCode.OK, reply.Status);
            Assert.Equal("Example-MES", reply.Text);
        }

        [Fact]
        public async Task AuthRefusesProtectedRoutesWithoutAValidToken()
        {
            const string route = "/api/userSetting/autoCheckBtnAuth";
            var anonymous = await _app.Client().Call("GET", route);
            Assert.Equal(HttpStatusCode.Unauthorized, anonymous.Status);
            Assert.Equal("noAuth", (string)anonymous.Json["message"]);

            // A token whose signature was not made with the key is refused too.
            var token = JwtHelper.SetJwtEncode(new JwtModel { Name = "tester" });
            var forged = _app.Client();
            // Keeps the header and payload up to the last dot and swaps the signature, so "h.p.s"
            // becomes "h.p.AAAA", a well-formed token whose signature does not match.
            forged.DefaultRequestHeaders.Add("Authorization", "Bearer " + token.Substring(0, token.LastIndexOf('.') + 1) + "AAAA");
            Assert.Equal(HttpStatusCode.Unauthorized, (await forged.Call("GET", route)).Status);

            // A client made with a user name carries a token signed with the key; only "not
            // refused" is checked, because the route's own reply is not the point here.
            Assert.NotEqual(HttpStatusCode.Unauthorized, (await _app.Client("tester").Call("GET", route)).Status);
            // "/api/program" is one of Config.IgnoreUrls: no token needed.
            Assert.NotEqual(HttpStatusCode.Unauthorized, (await _app.Client().Call("GET", "/api/program")).Status);
        }

        [Fact]
        public void ConfigLoadMergesAppSettingsIntoTheTable()
        {
            Assert.NotEmpty(_app.SysVars);
            using (var db = Config.MesMain())
            using (var query = db.Query("select name, value from config_system_variable where _flag = 1"))
            {
                Assert.True(query.Success, query.Message);
                var stored = new System.Collections.Generic.Dictionary<string, string>();
                // Builds a name-to-value map of the active rows; if a name appears twice, the
                // later row wins.
                for (var i = 0; i < query.Rows; i++) stored[query.Text(i, "name")] = query.Text(i, "value");
                foreach (var pair in _app.SysVars)
                {
                    // Every variable shipped in the file must be both stored in the table and
                    // returned by Config.Get.
                    Assert.Equal(pair.Value, stored[pair.Key]);
                    Assert.Equal(pair.Value, Config.Get(pair.Key));
                }
            }
            // The settings now live in the table: the file beside the program keeps the database address only.
            var file = JObject.Parse(File.ReadAllText(Path.Combine(AppContext.BaseDirectory, "appsettings.json")));
            Assert.Null(file["SysVars"]);
            Assert.Equal("127.0.0.1", (string)file["MesDatabase"]);
        }

        [Fact]
        public void ReleaseWorkstationFreesOnlyStationsIdleForMoreThan30Seconds()
        {
            using (var db = Config.MesMain())
            {
                var insert = "insert into config_workstation_idle (wks_id, idle_flag, last_update, last_user) values (@wks, 0, @time, 'op')";
                // Forty-five seconds ago is past the 30 second limit, while the row below at five
                // seconds is within it.
                Assert.True(db.Execute(insert, new IDataParameter[] { new SqlParameter("@wks", "RW-OLD"), new SqlParameter("@time", DateTime.Now.AddSeconds(-45)) }).Success);
                Assert.True(db.Execute(insert, new IDataParameter[] { new SqlParameter("@wks", "RW-NEW"), new SqlParameter("@time", DateTime.Now.AddSeconds(-5)) }).Success);
            }

            ReleaseWorkstation.Run();

            using (var db = Config.MesMain())
            using (var query = db.Query("select wks_id, idle_flag, last_user from config_workstation_idle where wks_id like 'RW-%' order by wks_id"))
            {
                Assert.True(query.Success, query.Message);
                // Exactly two rows means the job changed the existing rows rather than adding or
                // deleting any with this prefix.
                Assert.Equal(2, query.Rows);
                // Sorting by wks_id puts "RW-NEW" before "RW-OLD", so row 0 is the recent station
                // and row 1 the one freed by the job.
                Assert.Equal("RW-NEW", query.Text(0, "wks_id"));
                Assert.Equal("0", query.Text(0, "idle_flag"));
                Assert.Equal("op", query.Text(0, "last_user"));
                Assert.Equal("1", query.Text(1, "idle_flag"));
                Assert.Equal("system", query.Text(1, "last_user"));
            }
        }
    }
}
