/*
 * Drives the inspection endpoints through the shared test app and checks both their JSON replies
 * and the rows they leave in the main database. Each test builds its own modules with Module.
 * Module first triggers the lazy Seeded setup, so that work order IN-WO, process group 901,
 * workstation IN-N20 and defect type IN-CRACK exist before any module row is inserted. Exec and
 * Row run raw SQL and turn any database error into a test failure. Serial numbers carry a prefix
 * of their own in each test. Within a test the calls come in the order the asserted states depend
 * on, such as a hold before a release or before a defect entry.
 */
using System.Data;
using System.Data.SqlClient;
using System.Linq;
using System.Threading.Tasks;
using Apewer.Source;
using WebMes_L8;
using Xunit;

namespace WebMesL8.Tests
{
    /// <summary>Inspection: quality control, FQC, after-lamination, full inspection and the quality PDA.</summary>
    public class InspectionTests
    {
        private readonly TestApp _app = TestApp.Shared;

        /// <summary>
        /// Runs a statement and fails the test with the database's own message when it does not
        /// succeed, so a seeding error shows at the statement that caused it rather than as a wrong
        /// answer later.
        /// </summary>
        internal static void Exec(SqlClient db, string sql)
        {
            var result = db.Execute(sql);
            Assert.True(result.Success, result.Message);
        }

        /// <summary>
        /// Returns the text of the named columns of the first row, in the order given, or null when
        /// the query yields no rows. Tests that expect a row index the result directly; tests that
        /// expect no row assert on the null. For example, Row(db, sql, "process_idx",
        /// "process_code") on a row 2, N20 gives ["2", "N20"].
        /// </summary>
        internal static string[] Row(SqlClient db, string sql, params string[] columns)
        {
            using (var query = db.Query(sql))
            {
                Assert.True(query.Success, query.Message);
                return query.Rows == 0 ? null : columns.Select(c => query.Text(0, c)).ToArray();
            }
        }

        /// <summary>A module of work order IN-WO at its lamination step (process group 901: M15, N20, N55).</summary>
        internal static void Module(string serial, string status = "G")
        {
            // Reading Seeded.Value runs the shared seed the first time any module is built and
            // does nothing afterwards, so the module's work order and process group are in place
            // first.
            _ = Seeded.Value;
            using (var db = Config.MesMain())
            {
                // The module starts at process_idx 1 on step M15, with grades A and power grade
                // 450, and the serial is spliced into the SQL text as given. The default status G
                // is the one doHold accepts, since a module that is already held is refused.
                Exec(db, $@"insert into assembly_status (serial_nbr, workorder, ex_workorder, serial_status, el_grade, exterior_grade, final_grade, power_grade,
                    process_idx, process_code, create_date, last_update, isRepair, vid) values ('{serial}', 'IN-WO', 'IN-WO', '{status}', 'A', 'A', 'A', 450, 1, 'M15',
                    '2026-01-01 08:00:00.000', '2026-01-01 08:00:00.000', 0, 'V-{serial}')");
            }
        }

        /// <summary>
        /// Seeds the records that every IN-WO module relies on. Process group 901 orders steps M15,
        /// N20 and N55 as indices 1 to 3, workstation IN-N20 serves step N20, and defect type 9101
        /// is named IN-CRACK. Lazy runs this body at most once per process, so these inserts are
        /// not repeated as more tests build modules.
        /// </summary>
        static readonly System.Lazy<bool> Seeded = new System.Lazy<bool>(() =>
        {
            // Makes sure the shared test app exists before these inserts run.
            _ = TestApp.Shared;
            using (var db = Config.MesMain())
            {
                Exec(db, "insert into New_WorkOrder_info (workorder, ProcessGroupId) values ('IN-WO', 901)");
                Exec(db, "insert into config_process (process_group_id, process_code, process_idx) values (901, 'M15', 1), (901, 'N20', 2), (901, 'N55', 3)");
                Exec(db, "insert into config_workstation (wks_id, wks_desc, process_code, area_code, line_id, active_flag) values ('IN-N20', 'after lamination', 'N20', 'IN-A', 'IN-L', 1)");
                Exec(db, "insert into config_defect_type (defect_type_id, defect_type_name, defect_type_desc, defect_group_id, active_flag, need_ChangeCell_flag) values (9101, 'IN-CRACK', 'crack', 901, 1, 0)");
            }
            // The value itself is never used; Module reads it only to trigger the seeding.
            return true;
        });

        [Fact]
        public async Task QualityHoldMarksTheModuleHeldOnce()
        {
            Module("IN-HOLD-1");
            var client = _app.Client("qc-lead");
            // The serial is sent in lower case while the seeded row is IN-HOLD-1. The asserts
            // below still find that row held, so the lookup does not depend on letter case.
            var hold = await client.Call("POST", "/api/quality/doHold?serialNbr=in-hold-1");
            Assert.Equal(1, (int)hold.Json["status"]);
            using (var db = Config.MesMain())
            {
                Assert.Equal("H", Row(db, "select serial_status from assembly_status where serial_nbr = 'IN-HOLD-1'", "serial_status")[0]);
                // The hold writes a qc_visit row with visit type H, the client's user name as
                // Operator, wks_id QC and a non-empty UniqueId. The FQC test later matches the
                // defect record against that UniqueId.
                var visit = Row(db, "select visit_type, Operator, wks_id, UniqueId from qc_visit where serial_nbr = 'IN-HOLD-1'", "visit_type", "Operator", "wks_id", "UniqueId");
                Assert.Equal(new[] { "H", "qc-lead", "QC" }, visit.Take(3));
                Assert.NotEmpty(visit[3]);
            }
            // A second hold on the same module is refused because its status is now H rather than
            // G, and an empty serial gets a message of its own.
            Assert.Equal("组件（IN-HOLD-1）状态不是Good，无法扣留", (string)(await client.Call("POST", "/api/quality/doHold?serialNbr=IN-HOLD-1")).Json["msg"]);
            Assert.Equal("请输入序列号", (string)(await client.Call("POST", "/api/quality/doHold?serialNbr=")).Json["msg"]);
        }

        [Fact]
        public async Task QualityReleaseRefusesAPendingModule()
        {
            Module("IN-PEND-1");
            var client = _app.Client("qc-lead");
            Assert.Equal(1, (int)(await client.Call("POST", "/api/quality/doHold?serialNbr=IN-PEND-1")).Json["status"]);
            // doPending moves the held module to status P. The release that follows is refused,
            // and the final query shows the status is still P.
            Assert.Equal(1, (int)(await client.Call("POST", "/api/quality/doPending?serialNbr=IN-PEND-1")).Json["status"]);
            var release = await client.Call("POST", "/api/quality/doRelease", new { SerialNbr = "IN-PEND-1", ExteriorGrade = "B" });
            Assert.Equal("组件（IN-PEND-1）状态是待返，无法释放", (string)release.Json["msg"]);
            using (var db = Config.MesMain())
                Assert.Equal("P", Row(db, "select serial_status from assembly_status where serial_nbr = 'IN-PEND-1'", "serial_status")[0]);
        }

        [Fact]
        public async Task FqcHoldRecordsTheDefectUnderTheHold()
        {
            Module("IN-FQC-1");
            var client = _app.Client("fqc-op");
            Assert.Equal(1, (int)(await client.Call("POST", "/api/quality/doHold?serialNbr=IN-FQC-1")).Json["status"]);
            // serFQCHold needs a quality hold on the module first, so the doHold call above is a
            // precondition of this request succeeding.
            var body = new { serialNo = "IN-FQC-1", wksId = "IN-N55", workorder = "IN-WO", shiftType = "1", BadDes = "IN-CRACK", final_grade = "B" };
            Assert.Equal(1, (int)(await client.Call("POST", "/api/fQC/serFQCHold", body)).Json["status"]);
            using (var db = Config.MesMain())
            {
                // Defect type 9101 is found from the BadDes name IN-CRACK, which is also stored as
                // the remark. The fifth column must equal the UniqueId of the H visit that doHold
                // wrote, which ties the defect to that hold.
                var defect = Row(db, "select defect_type_id, process_code, Operator, remark, UniqueId from defects where serial_nbr = 'IN-FQC-1'", "defect_type_id", "process_code", "Operator", "remark", "UniqueId");
                Assert.Equal(new[] { "9101", "N55", "fqc-op", "IN-CRACK" }, defect.Take(4));
                Assert.Equal(Row(db, "select UniqueId from qc_visit where serial_nbr = 'IN-FQC-1' and visit_type = 'H'", "UniqueId")[0], defect[4]);
            }
            Module("IN-FQC-2");
            var unheld = await client.Call("POST", "/api/fQC/serFQCHold", new { serialNo = "IN-FQC-2", wksId = "IN-N55", workorder = "IN-WO", shiftType = "1", BadDes = "IN-CRACK" });
            Assert.Equal("【序列号（IN-FQC-2）】在 qc_visit中没有扣留记录", (string)unheld.Json["msg"]);
            // IN-FQC-2 has no hold, yet a request without wksId gets the station prompt instead of
            // the missing-hold message, so the station is checked first.
            Assert.Equal("请选择机台号", (string)(await client.Call("POST", "/api/fQC/serFQCHold", new { serialNo = "IN-FQC-2", workorder = "IN-WO", shiftType = "1" })).Json["msg"]);
        }

        [Fact]
        public async Task BatchListShowsEachModuleOnceWithItsLatestDefect()
        {
            Module("IN-BAT-1");
            using (var db = Config.MesMain())
            {
                // IN-BAT-1 is linked to lot IN-LOT through a CELL trace row, and the lot is linked
                // to work order IN-WO.
                Exec(db, "insert into pack_material_lot (lot_nbr, workorder) values ('IN-LOT', 'IN-WO')");
                Exec(db, "insert into trace_componnet_lot (serial_nbr, part_type, part_nbr, lot_nbr) values ('IN-BAT-1', 'CELL', 'IN-PN', 'IN-LOT')");
                // The two defects, at 09:00 and 10:00, make any duplicate rows or the wrong choice
                // of defect visible in the list.
                Exec(db, "insert into defects (serial_nbr, create_date, remark) values ('IN-BAT-1', '2026-01-01 09:00:00.000', 'first'), ('IN-BAT-1', '2026-01-01 10:00:00.000', 'second')");
            }
            var list = await _app.Client("fqc-op").Call("POST", "/api/batchHold/getSerialListByBatchNo?BatchNo=IN-LOT");
            // Exactly one entry comes back, carrying the 10:00 remark "second". The list therefore
            // shows a module once, with its newest defect by create_date.
            Assert.Equal(new[] { "IN-BAT-1|second" }, list.Json["data"].Select(x => (string)x["serial_nbr"] + "|" + (string)x["remark"]));
        }

        [Fact]
        public async Task AfterLaminationPassMovesTheModuleToItsStep()
        {
            Module("IN-AL-1");
            var client = _app.Client("al-op");
            // The module starts at index 1 (M15). A pass at station IN-N20 of step N20 advances it
            // to index 2 with code N20, following process group 901, and writes a P visit under
            // the client's name.
            var request = new { serialNber = "IN-AL-1", wksId = "IN-N20", wksType = "N20", shiftType = "1", ClassTime = "2026-01-01", exteriorGrade = "A", isPass = true };
            Assert.Equal(1, (int)(await client.Call("POST", "/api/afterLamination/serialNbrOK", request)).Json["status"]);
            using (var db = Config.MesMain())
            {
                Assert.Equal(new[] { "2", "N20" }, Row(db, "select process_idx, process_code from assembly_status where serial_nbr = 'IN-AL-1'", "process_idx", "process_code"));
                Assert.Equal(new[] { "IN-N20", "P", "N20", "al-op" }, Row(db, "select wks_id, visit_type, ProcessCode, Operator from trace_workstation_visit where serial_nbr = 'IN-AL-1'", "wks_id", "visit_type", "ProcessCode", "Operator"));
            }
            // Passing again finds the module past N20.
            Assert.Contains("此组件不在当前站点", (string)(await client.Call("POST", "/api/afterLamination/serialNbrOK", request)).Json["msg"]);
            // serialNbrEnter names the unknown serial in its refusal.
            var unknown = await client.Call("POST", "/api/afterLamination/serialNbrEnter", new { serialNber = "IN-NONE", wksId = "IN-N20", wksType = "N20", shiftType = "1", ClassTime = "2026-01-01" });
            Assert.Equal("组件序列号（IN-NONE）不存在。", (string)unknown.Json["msg"]);
        }

        [Fact]
        public async Task FullInspectionReleaseRegradesTheHeldModule()
        {
            Module("IN-FI-1");
            var client = _app.Client("fi-op");
            Assert.Equal(1, (int)(await client.Call("POST", "/api/quality/doHold?serialNbr=IN-FI-1")).Json["status"]);
            // Releasing after a hold sets the status back to G and stores the new grades, exterior
            // B and EL C.
            var release = new { serialNber = "IN-FI-1", wksId = "IN-N55", wksType = "N55", exGrade = "B", elGrade = "C", shiftType = "1", ClassTime = "2026-01-01" };
            Assert.Equal(1, (int)(await client.Call("POST", "/api/fullInspection/serialNbrRelease", release)).Json["status"]);
            using (var db = Config.MesMain())
            {
                Assert.Equal(new[] { "G", "B", "C" }, Row(db, "select serial_status, exterior_grade, el_grade from assembly_status where serial_nbr = 'IN-FI-1'", "serial_status", "exterior_grade", "el_grade"));
                // The RL visit keeps the original A grades beside the new B and C, together with
                // the operator.
                Assert.Equal(new[] { "G", "B", "A", "C", "A", "fi-op" }, Row(db, "select serial_status, exterior_grade, original_exterior_grade, el_grade, original_el_grade, Operator from qc_visit where serial_nbr = 'IN-FI-1' and visit_type = 'RL'",
                    "serial_status", "exterior_grade", "original_exterior_grade", "el_grade", "original_el_grade", "Operator"));
            }
            Module("IN-FI-2");
            var unheld = await client.Call("POST", "/api/fullInspection/serialNbrRelease", new { serialNber = "IN-FI-2", wksId = "IN-N55", wksType = "N55", exGrade = "B", elGrade = "A", shiftType = "1", ClassTime = "2026-01-01" });
            // IN-FI-2 was never held, so it has no hold number to release against and the release
            // is refused.
            Assert.Equal("未查询到该组件本次释放对应的扣留单号", (string)unheld.Json["msg"]);
        }

        [Fact]
        public async Task FullInspectionDefectsAreStoredOnlyWhenEveryModuleOfTheListIsHeld()
        {
            Module("IN-FD-1");
            Module("IN-FD-2");
            var client = _app.Client("fi-op");
            Assert.Equal(1, (int)(await client.Call("POST", "/api/quality/doHold?serialNbr=IN-FD-1")).Json["status"]);
            var held = new { serialNber = "IN-FD-1", wksId = "IN-N55", defectTypeId = "9101", defectPosition = "A1,A2", remark = "" };
            var unheld = new { serialNber = "IN-FD-2", wksId = "IN-N55", defectTypeId = "9101", defectPosition = "A1", remark = "" };
            // defectsIn checks every entry of the list before writing anything. Because IN-FD-2
            // has no hold, nothing is stored, not even for the held IN-FD-1, as the null row below
            // shows.
            Assert.Equal("【序列号（IN-FD-2）】没有在 qc_visit中没有扣留记录", (string)(await client.Call("POST", "/api/fullInspection/defectsIn", new[] { held, unheld })).Json["msg"]);
            using (var db = Config.MesMain())
                Assert.Null(Row(db, "select serial_nbr from defects where serial_nbr = 'IN-FD-1'", "serial_nbr"));
            // Sent alone, IN-FD-1 is stored with process code N60 and defect_cell_qty 2, which
            // matches the two positions in A1,A2.
            Assert.Equal(1, (int)(await client.Call("POST", "/api/fullInspection/defectsIn", new[] { held })).Json["status"]);
            using (var db = Config.MesMain())
                Assert.Equal(new[] { "N60", "2" }, Row(db, "select process_code, defect_cell_qty from defects where serial_nbr = 'IN-FD-1'", "process_code", "defect_cell_qty"));
        }

        [Fact]
        public async Task PdaHoldAnswersSuccessAndStoresTheHold()
        {
            Module("IN-PDA-1");
            var client = _app.Client("pda-op");
            // The PDA hold answers with message "success" rather than status 1. It writes the same
            // H status and QC visit as doHold, with the work order in schedule_nbr.
            var hold = await client.Call("POST", "/api/holds/holds", new { holdInfo = new { module = "IN-PDA-1", workorder = "IN-WO" } });
            Assert.Equal("success", (string)hold.Json["message"]);
            using (var db = Config.MesMain())
            {
                Assert.Equal("H", Row(db, "select serial_status from assembly_status where serial_nbr = 'IN-PDA-1'", "serial_status")[0]);
                Assert.Equal(new[] { "H", "QC", "IN-WO" }, Row(db, "select visit_type, wks_id, schedule_nbr from qc_visit where serial_nbr = 'IN-PDA-1'", "visit_type", "wks_id", "schedule_nbr"));
            }
            var info = await client.Call("POST", "/api/ModuleInfo/ModuleInfo", new { module = "IN-PDA-1" });
            // ModuleInfo reports the held state in the descriptions field of its first element.
            Assert.Equal("扣留", (string)info.Json[0]["descriptions"]);
            // No final grade is configured for the module's grades, so the release is refused.
            var release = await client.Call("POST", "/api/release/release", new { releaseInfo = new { module = "IN-PDA-1", workorder = "IN-WO", exteriorGrade = "B" } });
            Assert.Equal("组件IN-PDA-1未找到最终等级", (string)release.Json["msg"]);
        }

        [Fact]
        public async Task FullInspectionExteriorGradeChangeStoresAndLogsTheGrade()
        {
            Module("IN-EXG-1");
            var client = _app.Client("exg-op");
            // setExteriorGrade changes the grade in assembly_status from A to B and logs the old
            // grade, the new grade and the operator.
            var set = await client.Call("POST", "/api/fullInspection/setExteriorGrade", new { serial = "IN-EXG-1", exterior_grade = "B", wks_id = "IN-N55" });
            Assert.Equal(1, (int)set.Json["status"]);
            using (var db = Config.MesMain())
            {
                Assert.Equal("B", Row(db, "select exterior_grade from assembly_status where serial_nbr = 'IN-EXG-1'", "exterior_grade")[0]);
                Assert.Equal(new[] { "A", "B", "exg-op" }, Row(db, "select old_ex_grade, new_ex_grade, Operator from log_FQC_UpdateExteriorGrade where serial_nbr = 'IN-EXG-1'", "old_ex_grade", "new_ex_grade", "Operator"));
            }
            // An unknown serial gets the failure message instead of status 1.
            Assert.Equal("修改外观等级失败", (string)(await client.Call("POST", "/api/fullInspection/setExteriorGrade", new { serial = "IN-EXG-NONE", exterior_grade = "B", wks_id = "IN-N55" })).Json["msg"]);
        }

        [Fact]
        public async Task QualityDefectInputStoresTheNewGrades()
        {
            Module("IN-DI-1");
            using (var db = Config.MesMain())
            {
                Exec(db, "insert into wo_mfg (workorder, product_code, customer, plan_qty, sn_qty) values ('IN-DI-WO', 'IN-DI-P', 'IN-DI-C', 10, 0)");
                // Moving the module to work order IN-DI-WO makes customer IN-DI-C apply, and that
                // customer's config_finalgrade row maps exterior B and EL C to final grade C.
                Exec(db, "update assembly_status set workorder = 'IN-DI-WO' where serial_nbr = 'IN-DI-1'");
                // Seeds the process whose description the input's ProcessDesc names.
                Exec(db, "insert into df_processes (process_code, descriptions, active_flag) values ('IN-DI', 'IN-DI step', 1)");
                Exec(db, "insert into config_finalgrade (customer, exterior_grade, el_grade, final_grade) values ('IN-DI-C', 'B', 'C', 'C')");
            }
            using (var db = Config.MesLevel2())
                Exec(db, "insert into el (serial_nbr, wks_id, wks_visit_date, el_grade, process_code, el_path) values ('IN-DI-1', 'IN-HEL', '2026-01-01 09:00:00.000', 'A', 'HEL', '')");
            var input = new { list = new[] { new { SN = "IN-DI-1", ProcessDesc = "IN-DI step", DefectName = "crack", ElGrade = "C", ExGrade = "B" } } };
            Assert.Equal("序列号【IN-DI-1】不良数据导入成功", (string)(await _app.Client("di-op").Call("POST", "/api/quality/defectInput", input)).Json["data"][0]);
            using (var db = Config.MesMain())
                Assert.Equal(new[] { "B", "C", "C" }, Row(db, "select exterior_grade, el_grade, final_grade from assembly_status where serial_nbr = 'IN-DI-1'", "exterior_grade", "el_grade", "final_grade"));
        }
    }
}
