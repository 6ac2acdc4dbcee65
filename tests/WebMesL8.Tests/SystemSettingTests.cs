/*
 * Drives the system-setting routes through one shared in-process program and checks their effects
 * both in the replies and directly in the MES databases. Each test seeds the rows it needs through
 * Config.MesMain or Config.MesLevel2, calls the routes as ss-admin, and then reads the tables
 * back. The tests cover workstations and their attributes, net scanners, final grades, separator
 * rules, work-order time limits, source options and equipment parameters. Rows persist between
 * tests in the shared database, and the tests' keys carry ss-, H37a- or H39a- prefixes that keep
 * their rows apart.
 */
using System.Linq;
using System.Threading.Tasks;
using Newtonsoft.Json.Linq;
using WebMes_L8;
using Xunit;

namespace WebMesL8.Tests
{
    /// <summary>System settings: workstations with their attributes, and the network scanners.</summary>
    public class SystemSettingTests
    {
        /// <summary>
        /// One program and one database serve every test of the run, so rows written here stay
        /// visible to later tests.
        /// </summary>
        private readonly TestApp _app = TestApp.Shared;

        /// <summary>
        /// Reads one workstation attribute straight from config_wks_attribute in the Level2
        /// database and returns null when no row matches, so a missing attribute can be told apart
        /// from a stored one.
        /// </summary>
        static string Attribute(string wks, string name)
        {
            using (var db = Config.MesLevel2())
            using (var query = db.Query("select parm_value_string from config_wks_attribute where wks_id = '" + wks + "' and parm_name = '" + name + "'"))
                return query.Rows == 0 ? null : query.Text(0, "parm_value_string");
        }

        [Fact]
        public async Task AWorkstationIsListedWithItsLineAndGetsTheAttributesOfItsProcess()
        {
            using (var db = Config.MesMain())
            {
                Assert.True(db.Execute("insert into df_areas (area_code, descriptions) values ('ss-A', 'ss-area')").Success);
                Assert.True(db.Execute("insert into df_lines (line_id, descriptions, area_code, active_flag) values ('ss-L', 'ss-line', 'ss-A', 1)").Success);
                // Inserts process IV only if it is absent, so this step succeeds whether or not an
                // IV row is already in the shared database.
                Assert.True(db.Execute("insert into df_processes (process_code, descriptions, active_flag) select 'IV', 'IV', 1 where not exists (select 1 from df_processes where process_code = 'IV')").Success);
            }
            var client = _app.Client("ss-admin");
            var added = await client.Call("POST", "/api/sysSetting/addWorkStation", new { WksId = "ss-IV1", WksDesc = "IV tester", ProcessCode = "IV", AreaCode = "ss-A", LineCode = "ss-L" });
            Assert.Equal(1, (int)added.Json["status"]);

            // The query string filters by area, line and process, and with the seeded rows exactly
            // one station must come back.
            var listed = (JArray)(await client.Call("POST", "/api/sysSetting/getWorkStationList?areaCode=ss-A&lineId=ss-L&processCode=IV")).Json["data"];
            var station = Assert.Single(listed);
            Assert.Equal("ss-IV1", (string)station["wks_id"]);
            // lineCode carries the line's description rather than its line_id, and area_desc
            // carries the area's description, so the reply resolves both codes.
            Assert.Equal("ss-line", (string)station["lineCode"]);
            Assert.Equal("ss-area", (string)station["area_desc"]);

            // Adding a station of process IV seeds a MAXPMAX attribute of 445 but no WKS_TYPE
            // attribute.
            Assert.Equal("445", Attribute("ss-IV1", "MAXPMAX"));
            Assert.Null(Attribute("ss-IV1", "WKS_TYPE"));
            // The reply is not checked here; the update is confirmed by reading the stored
            // attribute back.
            await client.Call("POST", "/api/sysSetting/updateStationAttribute", new { WksId = "ss-IV1", ParmName = "MAXPMAX", ParmValue = "450" });
            Assert.Equal("450", Attribute("ss-IV1", "MAXPMAX"));

            var el = await client.Call("POST", "/api/sysSetting/addWorkStation", new { WksId = "ss-EL1", WksDesc = "EL", ProcessCode = "MEL", AreaCode = "ss-A", LineCode = "ss-L" });
            Assert.Equal(1, (int)el.Json["status"]);
            // A MEL station instead gets a WKS_TYPE attribute that holds its process code.
            Assert.Equal("MEL", Attribute("ss-EL1", "WKS_TYPE"));
        }

        [Fact]
        public async Task AWorkstationIdIsAddedOnlyOnce()
        {
            var client = _app.Client("ss-admin");
            // Area ss-B is never seeded, yet the first add is still expected to succeed.
            var model = new { WksId = "ss-twice", WksDesc = "first", ProcessCode = "M10", AreaCode = "ss-B", LineCode = "ss-L" };
            Assert.Equal(1, (int)(await client.Call("POST", "/api/sysSetting/addWorkStation", model)).Json["status"]);
            // The second add reuses the WksId with a different description; it must be refused
            // with the duplicate message.
            var again = await client.Call("POST", "/api/sysSetting/addWorkStation", new { model.WksId, WksDesc = "second", model.ProcessCode, model.AreaCode, model.LineCode });
            Assert.Equal("数据已存在", (string)again.Json["msg"]);
            using (var db = Config.MesMain())
            using (var query = db.Query("select wks_desc from config_workstation where wks_id = 'ss-twice'"))
            {
                // Exactly one row, still holding the first description, shows that the refused add
                // wrote nothing.
                Assert.Equal(1, query.Rows);
                Assert.Equal("first", query.Text(0, "wks_desc"));
            }
        }

        [Fact]
        public async Task ANetScannerIsAddedConfiguredAndReleased()
        {
            var client = _app.Client("ss-admin");
            // A GET on addNetScanner creates a scanner and returns its generated key, which every
            // later call in this test uses.
            var key = (string)(await client.Call("GET", "/api/sysSetting/addNetScanner")).Json["data"]["key"];
            Assert.False(string.IsNullOrEmpty(key));

            var updated = await client.Call("POST", "/api/sysSetting/updateNetScanner", new { Key = key, wks_id = "ss-IV1", address = "127.0.0.1", port = 9004 });
            Assert.Equal(1, (int)updated.Json["status"]);
            var stored = (await client.Call("GET", "/api/sysSetting/getNetScanner?key=" + key)).Json["data"];
            Assert.Equal("127.0.0.1", (string)stored["address"]);
            Assert.Equal(9004, (int)stored["port"]);
            Assert.Contains((JArray)(await client.Call("GET", "/api/sysSetting/listNetScanner")).Json["data"], s => (string)s["key"] == key);

            // Deleting the scanner removes it from the list, yet getNetScanner still returns it
            // with flag 2, so the row is marked rather than removed.
            Assert.Equal(1, (int)(await client.Call("GET", "/api/sysSetting/deleteNetScanner?key=" + key)).Json["status"]);
            Assert.DoesNotContain((JArray)(await client.Call("GET", "/api/sysSetting/listNetScanner")).Json["data"], s => (string)s["key"] == key);
            Assert.Equal(2, (int)(await client.Call("GET", "/api/sysSetting/getNetScanner?key=" + key)).Json["data"]["flag"]);
            // A key with no row at all gets the not-found message instead of data.
            Assert.Equal("记录不存在", (string)(await client.Call("GET", "/api/sysSetting/getNetScanner?key=ss-unknown")).Json["msg"]);
        }

        [Fact]
        public async Task AFinalGradeIsDeleted()
        {
            var client = _app.Client("ss-admin");
            var grade = new { Customer = "ss-cust", ExGrade = "A", ElGrade = "B", FinalGrade = "A" };
            Assert.Equal(1, (int)(await client.Call("POST", "/api/sysSetting/addFinalGrade", grade)).Json["status"]);
            // Delete takes the same fields as add, and afterwards the customer must have no rows
            // left.
            Assert.Equal(1, (int)(await client.Call("POST", "/api/sysSetting/deleteFinalGrade", grade)).Json["status"]);
            using (var db = Config.MesMain())
            using (var query = db.Query("select count(*) n from config_finalgrade where customer = 'ss-cust'"))
                Assert.Equal(0, query.Int32(0, "n"));
        }

        [Fact]
        public async Task ARuleWithAnUnknownDefectGroupLeavesTheNextRulesOfTheBatchStored()
        {
            var client = _app.Client("ss-admin");
            // Builds one rule of the batch; only the position, power grade and defect groups vary
            // between rules.
            object Rule(string position, string power, params string[] groups) => new { WorkOrder = "ss-RWO", SerialStatus = "OK", ElGrade = "A", ExteriorGrade = "A", FinalGrade = "A", ModuleColor = "C1", PowerGrade = power, CurrentGrade = "I1", WorkAreas = "ss-RA", SeparatorLines = "ss-RL", SeparatorPositions = position, BatteryColor = "B", TempGear = "T", MoreCodeCheck = "0", Nameplatedetection = "0", Energydetection = "0", Colordetection = "0", NyResult = "OK", DefectGroup = groups, ElDefectType = new int[0] };
            // The rule at position 1 names a defect group that no row defines, and the rule at
            // position 2 names none.
            var batch = new { workOrder = "ss-RWO", areaCode = "ss-RA", lineId = "ss-RL", Data = new[] { Rule("1", "P1", "ss-no-group"), Rule("2", "P2") } };
            var reply = await client.Call("POST", "/api/sysSetting/addSeparatorRuleSettingMultiple", batch);
            // The reply's data reports the failed rule by its position instead of failing the
            // whole call.
            Assert.Equal("【位置：【1】】数据新增异常", (string)reply.Json["data"]);
            // The rule at position 2, which follows the failed one, must still be stored in the
            // Level2 table.
            using (var db = Config.MesLevel2())
            using (var query = db.Query("select count(*) n from Ruler_SeparatorRuleSetting where workorder = 'ss-RWO' and Separator_positions = '2'"))
                Assert.Equal(1, query.Int32(0, "n"));
        }

        [Fact]
        public async Task AWorkOrderTimeLimitIsAddedAndListedByItsStationType()
        {
            using (var db = Config.MesMain())
            {
                // Seeds the work order and the ssQ process that the time limit refers to.
                Assert.True(db.Execute("insert into wo_mfg (workorder, area_code, product_code, wo_status, plan_qty) values ('ss-QWO', 'ss-Q', 'P1', 'O', 1)").Success);
                Assert.True(db.Execute("insert into df_processes (process_code, descriptions, active_flag) values ('ssQ', 'ss-q step', 1)").Success);
            }
            var client = _app.Client("ss-admin");
            var added = await client.Call("POST", "/api/sysSetting/addWoController", new { AreaCode = "ss-Q", WksCode = "ssQ", WorkerOrder = "ss-QWO", Relation = ">", Time = 2, Uom = "1", IsOk = "1" });
            // Passing the reply text as the message shows the server's answer whenever the status
            // is not 1.
            Assert.True(1 == (int)added.Json["status"], added.Text);
            var listed = (JArray)(await client.Call("POST", "/api/sysSetting/getWoControllerList", new { AreaCode = "ss-Q", WksCode = "ssQ" })).Json["data"];
            Assert.Equal("ss-QWO", (string)Assert.Single(listed)["workorder"]);
        }

        [Fact]
        public async Task TheSourceListIsSearchedByTheOptionDescriptionOrValue()
        {
            using (var db = Config.MesMain())
                Assert.True(db.Execute("insert into df_source (source_group_name, source_group_desc, source_desc, source_value, active_flag) values ('H37a-G', 'H37a-group', 'H37a-blue', 'H37a-B', 1), ('H37a-G', 'H37a-group', 'H37a-red', 'H37a-R', 1)").Success);
            var client = _app.Client("ss-admin");
            // SourceDesc matches an option's description here, so only the blue row comes back.
            var byDesc = (JArray)(await client.Call("POST", "/api/sysSetting/getSourceList", new { GroupName = "H37a-G", SourceDesc = "H37a-blue", Flag = 1 })).Json["data"];
            Assert.Equal("H37a-B", (string)Assert.Single(byDesc)["source_value"]);
            // The same field also matches an option's value: H37a-R returns the red row.
            var byValue = (JArray)(await client.Call("POST", "/api/sysSetting/getSourceList", new { GroupName = "H37a-G", SourceDesc = "H37a-R", Flag = 1 })).Json["data"];
            Assert.Equal("H37a-red", (string)Assert.Single(byValue)["source_desc"]);
        }

        [Fact]
        public async Task AnEquipmentParameterUpdateChangesThatParameterOnly()
        {
            var client = _app.Client("ss-admin");
            await client.Call("POST", "/api/sysSetting/addEquipmentParam", new { EqpId = "H39a-E", ParaName = "temp", StandardValues = "100", CurrentValues = "99" });
            await client.Call("POST", "/api/sysSetting/addEquipmentParam", new { EqpId = "H39a-E", ParaName = "press", StandardValues = "5", CurrentValues = "4" });
            // Only temp is updated; press, stored under the same EqpId, must keep its values.
            var updated = await client.Call("POST", "/api/sysSetting/updateEquipmentParam", new { EqpId = "H39a-E", ParaName = "temp", StandardValues = "120", CurrentValues = "118" });
            Assert.Equal(1, (int)updated.Json["status"]);
            // Rows of this equipment are keyed by paraName, with the standard and current values
            // joined by a slash, so temp maps to 120/118. ToDictionary throws on a repeated name,
            // so a duplicate temp row would also fail the test.
            var listed = ((JArray)(await client.Call("GET", "/api/sysSetting/getEquipmentParamList")).Json["data"]).Where(r => (string)r["eqpID"] == "H39a-E").ToDictionary(r => (string)r["paraName"], r => (string)r["standardValues"] + "/" + (string)r["currentValues"]);
            Assert.Equal("120/118", listed["temp"]);
            Assert.Equal("5/4", listed["press"]);
        }
    }
}
