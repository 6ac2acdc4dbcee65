/*
 * Drives the line-machine endpoints of the shared TestApp over HTTP and checks both the JSON
 * replies and the rows left in the MesMain and MesLevel2 databases. Each test first seeds its own
 * workstations, defect types, work orders or modules with the imported Module and Exec helpers,
 * then calls one or more endpoints, then reads rows back with Row. Every test uses barcodes and
 * ids with its own prefix (EL-, H37e-), so its rows cannot collide with rows from other tests in
 * the same databases. The nested HelHold class changes a system variable only for the span of its
 * callback.
 */
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using WebMes_L8;
using Xunit;
using static WebMesL8.Tests.InspectionTests;

namespace WebMesL8.Tests
{
    /// <summary>EL and line-machine data: EL results, sorter bins, serial distribution, layout machine, grades, auto visits.</summary>
    public class ELTestDataTests
    {
        /// <summary>
        /// Shared rather than per-test, so database rows persist between tests; that is why each
        /// test's seeded keys are distinct.
        /// </summary>
        private readonly TestApp _app = TestApp.Shared;

        [Fact]
        public async Task ElResultRecordsTheDefectsAndPutsTheModuleToMending()
        {
            Module("EL-LOT-1");
            using (var db = Config.MesMain())
            {
                // Registers the machine named in MachineNo with process code MEL; the dispatch
                // resolves the station from this row.
                Exec(db, "insert into config_workstation (wks_id, wks_desc, process_code, area_code, line_id, active_flag) values ('EL-MEL', 'mid EL', 'MEL', 'IN-A', 'IN-L', 1)");
                Exec(db, "insert into config_defect_type (defect_type_id, defect_type_name, defect_type_desc, defect_group_id, active_flag, need_ChangeCell_flag) values (9201, 'EL-DARK', 'dark', 901, 1, 0)");
            }
            var client = _app.Client();
            // Defect types and positions are grouped by ';': two EL-DARK groups, one with
            // positions A1,A2 and one with B3.
            var ng = new[] { new { BarCode = "EL-LOT-1", DateTime = "2026-01-01 08:00:00", MachineNo = "EL-MEL", Result = "2", Description = "dark", DefectTypes = "EL-DARK;EL-DARK", NgPosition = "A1,A2;B3" } };
            var reply = await client.Call("POST", "/mes/lot/lotDispatch", ng);
            Assert.Equal("虚拟ID:V-EL-LOT-1组件EL-LOT-1过站成功,状态为WAITING", (string)reply.Json["data"]["msg"]);
            using (var db = Config.MesMain())
            {
                // The two groups of the same type collapse into one defect row: positions joined
                // as A1,A2,B3 and a cell count of 2 + 1 = 3, with the module moved to MENDING.
                Assert.Equal(new[] { "9201", "A1,A2,B3", "3", "MENDING" }, Row(db, "select defect_type_id, defect_position, defect_cell_qty, process_code from defects where serial_nbr = 'EL-LOT-1'", "defect_type_id", "defect_position", "defect_cell_qty", "process_code"));
                Assert.Equal("PENDING", Row(db, "select visit_type from qc_visit where serial_nbr = 'EL-LOT-1'", "visit_type")[0]);
            }
            // EL-NONE was never seeded, so the call is answered with the not-generated message in
            // data.msg instead of the transit message.
            var unknown = await client.Call("POST", "/mes/lot/lotDispatch", new[] { new { BarCode = "EL-NONE", MachineNo = "EL-MEL", Result = "2", DefectTypes = "EL-DARK", NgPosition = "A1" } });
            Assert.Equal("序列号:EL-NONE不存在，未生码！", (string)unknown.Json["data"]["msg"]);
        }

        [Fact]
        public async Task AnOkModuleFirstInTheBatchLeavesTheNextModulesDefectsRecorded()
        {
            Module("H37e-OK");
            Module("H37e-NG");
            using (var db = Config.MesMain())
            {
                Exec(db, "insert into config_workstation (wks_id, wks_desc, process_code, area_code, line_id, active_flag) values ('H37e-MEL', 'mid EL', 'MEL', 'IN-A', 'IN-L', 1)");
                Exec(db, "insert into config_defect_type (defect_type_id, defect_type_name, defect_type_desc, defect_group_id, active_flag, need_ChangeCell_flag) values (9371, 'H37e-DARK', 'dark', 901, 1, 0)");
            }
            // An OK module (Result "1", no defects) precedes the failed one so the test can show
            // that the OK entry does not end the batch before the second entry's defects are
            // written.
            var batch = new object[] { new { BarCode = "H37e-OK", MachineNo = "H37e-MEL", Result = "1" },
                new { BarCode = "H37e-NG", DateTime = "2026-01-01 08:00:00", MachineNo = "H37e-MEL", Result = "2", Description = "dark", DefectTypes = "H37e-DARK", NgPosition = "A1" } };
            var reply = await _app.Client().Call("POST", "/mes/lot/lotDispatch", batch);
            // The message joins the virtual ids of both entries with a comma but names only the
            // last module, H37e-NG.
            Assert.Equal("虚拟ID:V-H37e-OK,V-H37e-NG组件H37e-NG过站成功,状态为WAITING", (string)reply.Json["data"]["msg"]);
            using (var db = Config.MesMain())
                Assert.Equal(new[] { "9371", "A1" }, Row(db, "select defect_type_id, defect_position from defects where serial_nbr = 'H37e-NG'", "defect_type_id", "defect_position"));
        }

        [Fact]
        public async Task AStringPassedOkByTheStringerElLeavesAnOkVisit()
        {
            using (var db = Config.MesMain())
            {
                Exec(db, "insert into config_workstation (wks_id, wks_desc, process_code, area_code, line_id, active_flag) values ('H37e-SEL', 'stringer EL', 'SEL', 'IN-A', 'IN-L', 1)");
                // A shift from 00:00 to 23:59, not crossing midnight, whose description is sent as
                // attribute3 so the pass time falls inside it.
                Exec(db, "insert into df_shift_type (descriptions, active_flag, shift_time, end_time, is_nextday) values ('H37e-day', 1, '00:00', '23:59', 0)");
            }
            var reply = await _app.Client().Call("POST", "/mes/el/strandELDefects", new { equipKey = "H37e-SEL", virtulBarcode = "H37e-STR1", passTime = "2026-01-01 08:00:00", aiResult = "OK", attribute3 = "H37e-day" });
            Assert.True((bool)reply.Json["success"], reply.Text);
            // An OK AI result is stored as status "0" on the stringer visit row, keyed by the
            // virtual barcode.
            using (var db = Config.MesMain())
                Assert.Equal(new[] { "H37e-SEL", "0" }, Row(db, "select wks_id, status from Strandel_trace_workstation_visit where strandCode = 'H37e-STR1'", "wks_id", "status"));
        }

        [Fact]
        public async Task NameplateCheckNamesAModuleWhoseProductIsMissing()
        {
            Module("EL-NP-1");
            var reply = await _app.Client().Call("POST", "/api/mes/getNameplateCheck", new { serial_nbr = "EL-NP-1" });
            // The module is seeded without product data, so the check fails with an errmsg that
            // names its barcode.
            Assert.False((bool)reply.Json["data"]["result"]);
            Assert.Equal("条码【EL-NP-1】的产品信息不存在", (string)reply.Json["data"]["errmsg"]);
        }

        [Fact]
        public async Task SerialCodeCheckLogsARequestWithOneSerial()
        {
            Module("EL-3C-1");
            var reply = await _app.Client().Call("POST", "/api/mes/serialCodeCheck", new { wks_id = "IN-N20", result = "OK", serialNbrs = new[] { new { serialNbr = "EL-3C-1" } } });
            Assert.Equal(1, (int)reply.Json["status"]);
            // Only one serial is sent, so the second and third serial columns are stored as empty
            // strings.
            using (var db = Config.MesMain())
                Assert.Equal(new[] { "IN-N20", "", "", "OK" }, Row(db, "select wks_id, second_serial_nbr, third_serial_nbr, result from wks_SerialSecurityCode_Log where serial_nbr = 'EL-3C-1'", "wks_id", "second_serial_nbr", "third_serial_nbr", "result"));
        }

        [Fact]
        public async Task SorterGivesTheBinsOfTheMatchingRules()
        {
            Module("EL-SORT-1");
            using (var db = Config.MesLevel2())
            {
                // EL-L1 has default bin 9; EL-L2 has an empty default, which drives the error case
                // at the end.
                Exec(db, "insert into separator_lines (line_id, line_desc, area_code, active_flag, default_position) values ('EL-L1', 'sorter 1', 'IN-A', 1, '9'), ('EL-L2', 'sorter 2', 'IN-A', 1, '')");
                // The first rule needs status G, EL A, final A and power 450 (bin 3), the second
                // only EL A (bin 5), and the third status G with EL B (bin 7). The test expects
                // the module to match the first two and not the third.
                Exec(db, @"insert into Ruler_SeparatorRuleSetting (workorder, Serial_status, El_Grade, Final_grade, Power_grade, Separator_lines, Separator_positions) values
                    ('IN-WO', 'G', 'A', 'A', '450', 'EL-L1', '3'), ('IN-WO', '', 'A', '', '', 'EL-L1', '5'), ('IN-WO', 'G', 'B', '', '', 'EL-L1', '7')");
            }
            var client = _app.Client();
            var all = await client.Call("POST", "/api/mes/getGradingInfoAll", new { serialNbr = "EL-SORT-1", useLine = "EL-L1", lastPosition = 5, fullPosition = new[] { new { position = "3", quantity = 2, isfull = false } } });
            Assert.Equal(new[] { "3", "5" }, all.Json["data"]["sep_pos_list"].ToObject<string[]>());
            Assert.Equal("3", (string)all.Json["data"]["sep_pos"]);  // after 5 the rotation wraps to 3
            // Bin 3 is reported full (isfull true), so the only other matching bin, 5, is chosen.
            var full = await client.Call("POST", "/api/mes/getGradingInfo", new { serialNbr = "EL-SORT-1", useLine = "EL-L1", fullPosition = new[] { new { position = "3", quantity = 20, isfull = true } } });
            Assert.Equal("5", (string)full.Json["data"]["sep_pos"]);
            // Only the request that returned 5 is read back; its rule string records the work
            // order and grades the match used.
            using (var db = Config.MesLevel2())
                Assert.Equal(new[] { "5", "IN-WO|G|A|A|A|450||" }, Row(db, "select return_value, rule_string from separator_request_log where serial_nbr = 'EL-SORT-1' and return_value = '5'", "return_value", "rule_string"));
            // A line with no rule for the module: its default bin, or an error when it has none.
            var other = await client.Call("POST", "/api/mes/getGradingInfo", new { serialNbr = "EL-SORT-1", useLine = "EL-L2", fullPosition = new object[0] });
            // EL-L2 has no rule and its default_position is empty, so the error text naming the
            // barcode and line comes back in data.err.
            Assert.Equal("条码【EL-SORT-1】在分档机线别【EL-L2】未匹配到分档规则", (string)other.Json["data"]["err"]);
        }

        [Fact]
        public async Task SerialDistributionHandsOutTheNextFreeSerialOfTheWorkOrder()
        {
            using (var db = Config.MesMain())
            {
                Exec(db, "insert into wo_mfg (workorder, wo_status, area_code) values ('EL-WO2', 'O', 'IN-A')");
                // The serials are inserted in the order 0002, 0001; the first call still receives
                // 0001, so handing out follows serial order, not insertion order.
                Exec(db, @"insert into assembly_status (serial_nbr, workorder, serial_status, process_idx, isRepair, create_date, last_update) values
                    ('EL-D-0002', 'EL-WO2', 'G', 0, 0, '2026-01-01 08:00:00.000', '2026-01-01 08:00:00.000'), ('EL-D-0001', 'EL-WO2', 'G', 0, 0, '2026-01-01 08:00:00.000', '2026-01-01 08:00:00.000')");
            }
            var client = _app.Client();
            var first = await client.Call("POST", "/api/mes/SerialDistribute", new { wks_id = "EL-M10", workorder = "EL-WO2", vid = "EL-V1" });
            Assert.Equal("EL-D-0001", (string)first.Json["data"]["serial_nbr"]);
            // The first call stamped EL-V1 on EL-D-0001, so that serial is no longer free and the
            // second call gets EL-D-0002.
            Assert.Equal("EL-D-0002", (string)(await client.Call("POST", "/api/mes/SerialDistribute", new { wks_id = "EL-M10", workorder = "EL-WO2", vid = "EL-V2" })).Json["data"]["serial_nbr"]);
            using (var db = Config.MesMain())
            {
                Assert.Equal(new[] { "EL-WO2", "EL-M10", "EL-V1" }, Row(db, "select workorder, wks_id, vid from serial_Distribute_log where serial_nbr = 'EL-D-0001'", "workorder", "wks_id", "vid"));
                Assert.Equal("EL-V1", Row(db, "select vid from assembly_status where serial_nbr = 'EL-D-0001'", "vid")[0]);
            }
            // Both serials of EL-WO2 now carry a vid, so a third call finds none and answers in
            // data.msg.
            var none = await client.Call("POST", "/api/mes/SerialDistribute", new { wks_id = "EL-M10", workorder = "EL-WO2", vid = "EL-V3" });
            Assert.Equal("工单:【EL-WO2】没有可下发的条码", (string)none.Json["data"]["msg"]);
            // A missing work order is refused at the top-level msg, not inside data.
            Assert.Equal("工单不能为空", (string)(await client.Call("POST", "/api/mes/SerialDistribute", new { wks_id = "EL-M10", vid = "EL-V4" })).Json["msg"]);
        }

        [Fact]
        public async Task LayoutMachineStringIsStoredOnceAndShownForTheModule()
        {
            var client = _app.Client();
            var body = new { WksId = "EL-PBJ", TimeTick = "20260101080000", Barcode = "V-EL-PBJ-1", StringId = "S7,S8" };
            Assert.Equal(1, (int)(await client.Call("POST", "/api/mes/GetPBJString", body)).Json["status"]);
            // The identical body is posted again; it still reports status 1, yet compose_hist must
            // hold a single row, so a repeated report adds no history.
            Assert.Equal(1, (int)(await client.Call("POST", "/api/mes/GetPBJString", body)).Json["status"]);
            using (var db = Config.MesLevel2())
            {
                Assert.Equal(new[] { "EL-PBJ", "20260101080000" }, Row(db, "select device_code, Remark from compose where virtual_id = 'V-EL-PBJ-1'", "device_code", "Remark"));
                Assert.Equal("1", Row(db, "select count(*) n from compose_hist where virtual_id = 'V-EL-PBJ-1'", "n")[0]);
            }
            Module("EL-PBJ-1");
            Assert.Equal("【EL-PBJ 】S,S", (string)(await client.Call("GET", "/api/mes/getStrandInfo?serial_nbr=EL-PBJ-1")).Json["data"]);
            // Without Barcode the call is refused with the top-level msg.
            Assert.Equal("条码不能为空", (string)(await client.Call("POST", "/api/mes/GetPBJString", new { WksId = "EL-PBJ", StringId = "S1" })).Json["msg"]);
        }

        [Fact]
        public async Task PowerGradeComesFromTheIvDataAndTheWorkOrderBands()
        {
            Module("EL-PG-1");
            using (var db = Config.MesLevel2())
                Exec(db, "insert into iv (serial_nbr, wks_id, wks_visit_date, pmax, isc, ipm) values ('EL-PG-1', 'EL-IV', '2026-01-01 08:00:00.000', 455.2, 13.5, 12.9)");
            using (var db = Config.MesMain())
            {
                Exec(db, "insert into WoSettingOption (Id, Value) values (9301, '≤Pmax<'), (9302, '≤ISC<')");
                // Power bands are 450 to 455 and 455 to 460, so Pmax 455.2 falls in gear 455. The
                // current bands are tied to a power gear through ManagerData: for 455 they are I1
                // (13 to 13.5) and I2 (13.5 to 14). Isc 13.5 sits on the boundary and the test
                // expects I2, matching the lower-inclusive '≤ value <' options. I9 belongs to gear
                // 450 and must be ignored.
                Exec(db, @"insert into NormalGear (WorkOrder, Gear, Min, Max, OptionId, Type, ManagerData) values ('IN-WO', '450', 450, 455, 9301, 'NormalPowerGear', ''),
                    ('IN-WO', '455', 455, 460, 9301, 'NormalPowerGear', ''), ('IN-WO', 'I1', 13, 13.5, 9302, 'NormalCurrentGear', '455'), ('IN-WO', 'I2', 13.5, 14, 9302, 'NormalCurrentGear', '455'),
                    ('IN-WO', 'I9', 13, 14, 9302, 'NormalCurrentGear', '450')");
            }
            var reply = await _app.Client().Call("GET", "/api/mes/getPowerGrade?serial_nbr=EL-PG-1");
            Assert.Equal("455", (string)reply.Json["data"]["power_greade"]);
            Assert.Equal("I2", (string)reply.Json["data"]["current_greade"]);
        }

        [Fact]
        public async Task AutoVisitRefusesAMachineTheMesDoesNotKnow()
        {
            var client = _app.Client();
            // An empty wksId is refused before the machine is looked up.
            Assert.Equal("机台号不能为空", (string)(await client.Call("GET", "/api/mes/GetCrossStationAuto?serialNbr=EL-AV-1&wksId=")).Json["msg"]);
            var unknown = await client.Call("GET", "/api/mes/GetCrossStationAuto?serialNbr=EL-AV-1&wksId=EL-NOWKS");
            Assert.Equal("机台号EL-NOWKS在MES中没有维护,请先维护;", (string)unknown.Json["msg"]);
            // The refused call for an unknown machine must leave no entry in the auto-visit log; 0
            // for afterId and beforeId is passed to both bounds.
            var log = await client.Call("GET", "/api/mes/GetAutoVisitLog?wksId=EL-NOWKS&afterId=0&beforeId=0");
            Assert.Empty(log.Json["data"]);
        }

        /// <summary>With holds at the high EL (hel-nohold off), which the test sets for its run: no other test runs alongside.</summary>
        [Collection("PartnerProfile")]
        public class HelHold
        {
            [Fact]
            public async Task AModuleHeldAlreadyFirstInTheBatchLeavesTheNextModuleHeldWithItsDefects()
            {
                // The second argument gives this module status H before the dispatch, so it is
                // already held.
                Module("H37e-HELD", "H");
                Module("H37e-HG");
                using (var db = Config.MesMain())
                {
                    Exec(db, "insert into config_workstation (wks_id, wks_desc, process_code, area_code, line_id, active_flag) values ('H37e-HEL', 'high EL', 'HEL', 'IN-A', 'IN-L', 1)");
                    Exec(db, "insert into config_defect_type (defect_type_id, defect_type_name, defect_type_desc, defect_group_id, active_flag, need_ChangeCell_flag) values (9372, 'H37e-HOT', 'hot', 901, 1, 0)");
                }
                // hel-nohold is set to "no" only while the callback runs, so holds at the high EL
                // apply just to this dispatch.
                await TestApp.Shared.WithSysVars(new Dictionary<string, string> { ["hel-nohold"] = "no" }, async () =>
                {
                    var batch = new[] { "H37e-HELD", "H37e-HG" }.Select(s => new { BarCode = s, DateTime = "2026-01-01 08:00:00", MachineNo = "H37e-HEL", Result = "2", Description = "hot", DefectTypes = "H37e-HOT", NgPosition = "A1" });
                    await TestApp.Shared.Client().Call("POST", "/mes/lot/lotDispatch", batch);
                    // The left join returns the status even without a defect row; the second
                    // module must end up held (H) with its A1 defect recorded, even though the
                    // first module was already held.
                    using (var db = Config.MesMain())
                        Assert.Equal(new[] { "H", "A1" }, Row(db, "select a.serial_status, d.defect_position from assembly_status a left join defects d on d.serial_nbr = a.serial_nbr where a.serial_nbr = 'H37e-HG'", "serial_status", "defect_position"));
                });
            }
        }
    }
}
