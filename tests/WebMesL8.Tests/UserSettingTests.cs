/*
 * Exercises the user-setting and schedule routes through the shared in-process program, checking
 * the replies and, for passwords and menu groups, the stored rows in the auth database. Users are
 * created with addUser and then placed in button groups, menu groups or shift teams by later
 * calls, so each test builds in order the chain of links it checks. Rows persist across the run,
 * which is why the names carry an us- prefix.
 */
using System.Linq;
using System.Threading.Tasks;
using Newtonsoft.Json.Linq;
using WebMes_L8;
using Xunit;

namespace WebMesL8.Tests
{
    /// <summary>User settings: users, their passwords and button groups, and the shift teams.</summary>
    public class UserSettingTests
    {
        private readonly TestApp _app = TestApp.Shared;

        /// <summary>
        /// Returns a user's stored pwd from df_user in the auth database, so a test can compare the
        /// value before and after a change.
        /// </summary>
        static string StoredPassword(string user)
        {
            using (var db = Config.MesAuth())
            using (var query = db.Query("select pwd from df_user where username = '" + user + "'"))
                return query.Text(0, "pwd");
        }

        [Fact]
        public async Task AUserInAButtonGroupPassesTheButtonCheckWithItsPassword()
        {
            var client = _app.Client("us-admin");
            var added = await client.Call("POST", "/api/userSetting/addUser", new { UserName = "us-worker", Password = "p4ss", Nickname = "Worker", AreaCode = "A7", AreaDesc = "Area 7" });
            Assert.Equal(1, (int)added.Json["status"]);
            // The stored value is 64 characters long, so the four-character password is not kept
            // as it was typed.
            Assert.Equal(64, StoredPassword("us-worker").Length);

            // The group name goes in the query string, and the group's id is then found in the
            // list by its description.
            Assert.Equal(1, (int)(await client.Call("POST", "/api/userSetting/addButtonGroup?groupName=us-group")).Json["status"]);
            var groups = (await client.Call("GET", "/api/userSetting/getButtonGroupList")).Json["data"];
            var groupId = (int)groups.First(g => (string)g["descriptions"] == "us-group")["btn_group_id"];
            // Puts the user in the group and then grants the group the us-release button;
            // checkUser relies on both links.
            await client.Call("POST", "/api/userSetting/addBtnGroupBatch", new { BtnGroupId = groupId, UserName = new[] { "us-worker" } });
            await client.Call("POST", "/api/userSetting/updateBtnGroupUser", new { GroupId = groupId.ToString(), BtnName = new[] { "us-release" } });

            // checkUser passes only when the password, the group membership and the button all
            // match; each call below breaks one of them.
            var granted = await client.Call("POST", "/api/userSetting/checkUser", new { user = "us-worker", password = "p4ss", btnName = "us-release" });
            Assert.Equal(1, (int)granted.Json["status"]);
            var otherButton = await client.Call("POST", "/api/userSetting/checkUser", new { user = "us-worker", password = "p4ss", btnName = "us-scrap" });
            Assert.Equal("没有权限", (string)otherButton.Json["msg"]);
            var wrongPassword = await client.Call("POST", "/api/userSetting/checkUser", new { user = "us-worker", password = "nope", btnName = "us-release" });
            Assert.Equal("密码错误", (string)wrongPassword.Json["msg"]);
            // A password sent in the query string instead of the body is not read, so the check
            // fails as a wrong password.
            var queryPassword = await client.Call("POST", "/api/userSetting/checkUser?password=p4ss", new { user = "us-worker", btnName = "us-release" });
            Assert.Equal("密码错误", (string)queryPassword.Json["msg"]);
        }

        [Fact]
        public async Task AWrongOldPasswordLeavesThePasswordAsItWas()
        {
            var client = _app.Client("us-admin");
            await client.Call("POST", "/api/userSetting/addUser", new { UserName = "us-changer", Password = "first", Nickname = "Changer", AreaCode = "A7", AreaDesc = "Area 7" });
            var before = StoredPassword("us-changer");

            // A wrong old password must be refused with its message and must leave the stored
            // value as it was.
            var refused = await client.Call("POST", "/api/userSetting/changePassword", new { UserName = "us-changer", OldPassword = "guess", NewPassword = "second" });
            Assert.Equal("旧密码输入错误", (string)refused.Json["msg"]);
            Assert.Equal(before, StoredPassword("us-changer"));

            var changed = await client.Call("POST", "/api/userSetting/changePassword", new { UserName = "us-changer", OldPassword = "first", NewPassword = "second" });
            Assert.Equal(1, (int)changed.Json["status"]);
            Assert.NotEqual(before, StoredPassword("us-changer"));
        }

        [Fact]
        public async Task ASubmenuPickedFromTheClientMenuTreeIsBoundAsThatSubmenu()
        {
            var client = _app.Client("us-admin");
            using (var db = Config.MesAuth())
            {
                // The parent row names itself as child_menu and has has_child set, and the child
                // row hangs under it.
                Assert.True(db.Execute("insert into df_menu (parent_menu, child_menu, child_menu_desc, active_flag, has_child) values ('us-P', 'us-P', 'us parent', 1, 1)").Success);
                Assert.True(db.Execute("insert into df_menu (parent_menu, child_menu, child_menu_desc, active_flag, has_child) values ('us-P', 'us-C', 'us child', 1, 0)").Success);
            }
            await client.Call("POST", "/api/userSetting/addMenuGroup?menuGroupName=us-menus");
            // The menu group's id is read from df_menurole by its name.
            int groupId;
            using (var db = Config.MesAuth())
            using (var query = db.Query("select menurole_id from df_menurole where rolename = 'us-menus'"))
                groupId = query.Int32(0, "menurole_id");
            var tree = (await client.Call("GET", "/api/userSetting/getClientMenuTree")).Json["data"];
            // Single also asserts that the parent has exactly one child in the tree, and that
            // child's key is what updateClientMenu takes.
            var key = (string)tree.First(m => (string)m["title"] == "us parent")["children"].Single()["key"];

            // The body is a bare array of tree keys; the binding read back must resolve the key to
            // the us-P parent and the us-C child.
            Assert.Equal(1, (int)(await client.Call("POST", "/api/userSetting/updateClientMenu?groupId=" + groupId, new[] { key })).Json["status"]);
            var bound = Assert.Single((JArray)(await client.Call("GET", "/api/userSetting/getClientMenuByGroupName?groupId=" + groupId)).Json["data"]);
            Assert.Equal("us-P", (string)bound["parent_menu"]);
            Assert.Equal("us-C", (string)bound["child_menu"]);
        }

        [Fact]
        public async Task ATeamGetsItsMembersByShiftProcessAndLine()
        {
            // Logged in as us-lead, so loadgroup finds the team created below under that user
            // name.
            var client = _app.Client("us-lead");
            await client.Call("POST", "/api/userSetting/addUser", new { UserName = "us-member", Password = "x", Nickname = "Member", AreaCode = "A7", AreaDesc = "Area 7" });
            using (var db = Config.MesMain())
            {
                Assert.True(db.Execute("insert into df_shift_type (descriptions, active_flag, shift_time, end_time, is_nextday) values ('us-day', 1, '08:00', '20:00', 0)").Success);
                Assert.True(db.Execute("insert into df_lines (line_id, descriptions, area_code, active_flag) values ('us-L1', 'us-line', 'A7', 1)").Success);
                Assert.True(db.Execute("insert into df_processes (process_code, descriptions, active_flag) values ('us-P', 'us-process', 1)").Success);
            }

            var group = await client.Call("POST", "/api/schedule/addgroup?areaCode=A7&shiftCode=1&scheduleTime=2026-12-01%2008:00:00&scheduleEndTime=2026-12-01%2020:00:00");
            Assert.Equal("", (string)group.Json["data"]);
            // Without areaCode the same call returns status 0, so the area is required.
            Assert.Equal(0, (int)(await client.Call("POST", "/api/schedule/addgroup?shiftCode=1&scheduleTime=2026-12-01%2008:00:00&scheduleEndTime=2026-12-01%2020:00:00")).Json["status"]);
            var key = (string)(await client.Call("GET", "/api/schedule/loadgroup")).Json["data"].First(g => (string)g["userName"] == "us-lead")["groupKey"];
            Assert.False(string.IsNullOrEmpty(key));

            // Members are added by the descriptions of their shift, process and line, and
            // loaddetail returns the matching line_id and process_code.
            var detail = await client.Call("POST", "/api/schedule/adddetail", new { GroupKey = key, UserName = "us-member", ShiftDesc = "us-day", ProcessDesc = "us-process", LineDesc = "us-line" });
            Assert.Equal(1, (int)detail.Json["status"]);
            // A user name with no df_user row is refused with a message that names that user.
            var unknown = await client.Call("POST", "/api/schedule/adddetail", new { GroupKey = key, UserName = "us-nobody", ShiftDesc = "us-day", ProcessDesc = "us-process", LineDesc = "us-line" });
            Assert.Equal("未查询到用户【us-nobody】的记录，新增失败", (string)unknown.Json["msg"]);

            var members = (JArray)(await client.Call("GET", "/api/schedule/loaddetail?GroupKey=" + key)).Json["data"];
            // Only us-member is in the team, because the refused add wrote nothing.
            var member = Assert.Single(members);
            Assert.Equal("us-member", (string)member["userName"]);
            Assert.Equal("us-L1", (string)member["lineId"]);
            Assert.Equal("us-P", (string)member["processCode"]);
        }
    }
}
