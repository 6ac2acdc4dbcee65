/*
 * Starts a long recursive query on a background task and polls api/program/cpu every 100 ms, for
 * up to 100 tries, until that exact statement text is listed. It then ends the statement through
 * api/program/kill. The trailing SQL comment makes the text unique, and the session id taken from
 * the listing drives the kill. The background task must then finish within ten seconds with an
 * interrupted error.
 */
using System;
using System.Linq;
using System.Net;
using System.Threading.Tasks;
using Newtonsoft.Json.Linq;
using WebMes_L8;
using Xunit;

namespace WebMesL8.Tests
{
    /// <summary>Program: the statements that run now (api/program/cpu) and ending one of them (api/program/kill).</summary>
    public class ProgramTests
    {
        private readonly TestApp _app = TestApp.Shared;

        [Fact]
        public async Task CpuListsARunningStatementAndKillEndsIt()
        {
            const string sql = "with n(i) as (select 1 union all select i + 1 from n where i < 2000000000) select count(*) as c from n -- cpu-kill";
            var running = Task.Run(() =>
            {
                using (var db = Config.MesMain())
                using (var query = db.Query(sql))
                    return query.Success ? "finished" : query.Message;
            });

            JObject statement = null;
            for (var i = 0; i < 100 && statement == null; i++)
            {
                await Task.Delay(100);
                var cpu = await _app.Client("tester").Call("GET", "/api/program/cpu");
                Assert.Equal(HttpStatusCode.OK, cpu.Status);
                statement = cpu.Json["data"]["array"].Children<JObject>()
                    .FirstOrDefault(x => ((string)x.GetValue("text", StringComparison.OrdinalIgnoreCase)) == sql);
            }
            Assert.NotNull(statement);
            Assert.Equal("mes_main", (string)statement.GetValue("database", StringComparison.OrdinalIgnoreCase));
            var sid = (long)statement.GetValue("sessionId", StringComparison.OrdinalIgnoreCase);

            // A client without a user name gets 401, and the kill that follows is made by the
            // named client.
            Assert.Equal(HttpStatusCode.Unauthorized, (await _app.Client().Call("GET", "/api/program/kill?sid=" + sid)).Status);
            var kill = await _app.Client("tester").Call("GET", "/api/program/kill?sid=" + sid);
            Assert.Equal(1, (int)kill.Json["status"]);
            Assert.Same(running, await Task.WhenAny(running, Task.Delay(10000)));
            Assert.Contains("interrupted", await running);
        }
    }
}
