/*
 * Exercises the shop-floor station endpoints, such as welding, lamination, passing stations,
 * virtual ids, RFID tags, dicing, samples, fragment entries, the DH station and nameplate import,
 * by calling them as named users of the shared test app. Most tests first lay out a small line
 * with the Line helper, then call endpoints in the order a module moves along it, for example
 * binding a lot, passing the weld station, then entering lamination, and check both the JSON reply
 * and the rows left in the database through Cell. Exec writes rows to any database through a
 * client factory, while Cell reads only from the main MES database, so other databases are read
 * with three-part table names. The lamination tests need the overlay composer stub, which starts
 * once on first use and records the requests it gets.
 */
using System;
using System.Data;
using System.Data.SqlClient;
using System.IO;
using System.Linq;
using System.Net.Http;
using System.Threading.Tasks;
using Apewer.Source;
using NPOI.XSSF.UserModel;
using WebMes_L8;
using Xunit;

namespace WebMesL8.Tests
{
    /// <summary>Manufacturing stations: welding, lamination, passing stations, RFID, dicing, samples, repair and the DH station.</summary>
    public class StationTests
    {
        /// <summary>
        /// Shared across tests, so each test picks codes and serials with its own prefix to keep
        /// its rows apart.
        /// </summary>
        private readonly TestApp _app = TestApp.Shared;

        /// <summary>
        /// Started at most once, when a lamination test reads Value; the stub keeps the requests it
        /// receives in OverlayComposerStub.Asked.
        /// </summary>
        static readonly Lazy<object> OverlayComposer = new Lazy<object>(() => OverlayComposerStub.Start("http://127.0.0.1:53304"));

        static void Exec(Func<SqlClient> open, string sql, params object[] values)
        {
            using (var db = open())
            {
                // The parameter names come from the index, so the SQL must refer to values as @p0,
                // @p1 and so on in the order they are passed.
                var result = db.Execute(sql, values.Select((v, i) => (IDataParameter)new SqlParameter("@p" + i, v)).ToArray());
                Assert.True(result.Success, result.Message);
            }
        }

        /// <summary>
        /// Always reads from the main MES database; it returns the first column of the first row as
        /// text, or null when nothing matches.
        /// </summary>
        static string Cell(string sql, params object[] values)
        {
            using (var db = Config.MesMain())
            using (var query = db.Query(sql, values.Select((v, i) => (IDataParameter)new SqlParameter("@p" + i, v)).ToArray()))
            {
                // A failing query fails the test with the database message instead of reading as a
                // missing row.
                Assert.True(query.Success, query.Message);
                return query.Rows > 0 ? query.Text(0, 0) : null;
            }
        }

        /// <summary>
        /// A line of one area (code p) with a welding (p-W, M10) and a lamination station (p-L, M15, machine p-ICB), a
        /// process group M10 -> M15 -> M45, an open work order p-WO with serials p-1, p-2, and a cell lot p-LOT
        /// (100 left, 10 a module) that the order's M10 BOM asks for.
        /// </summary>
        static void Line(string p, short group)
        {
            var now = DateTime.Now;
            // weld_auto_consume 'no' is stored on the area the stations and work order belong to.
            Exec(Config.MesMain, "insert into df_areas (area_code, descriptions, active_flag, weld_auto_consume) values (@p0, @p0, 1, 'no')", p);
            Exec(Config.MesMain, "insert into config_workstation (wks_id, wks_desc, process_code, area_code, line_id, active_flag, icb_ecode) values (@p0, 'weld', 'M10', @p1, 'L1', 1, null)", p + "-W", p);
            // Only the lamination station gets an ICB code, p-ICB.
            Exec(Config.MesMain, "insert into config_workstation (wks_id, wks_desc, process_code, area_code, line_id, active_flag, icb_ecode) values (@p0, 'lam', 'M15', @p1, 'L1', 1, @p2)", p + "-L", p, p + "-ICB");
            // The group id has to be unique to each test, so every caller passes its own number.
            Exec(Config.MesMain, "insert into config_process_group (process_group_id, descriptions, process_group_code, active_flag, is_makeup_station) values (@p0, @p1, @p1, 1, 0)", group, p);
            foreach (var (code, idx) in new[] { ("M10", 1), ("M15", 2), ("M45", 3) })
            {
                Exec(Config.MesMain, "insert into config_process (process_group_id, process_code, process_idx) values (@p0, @p1, @p2)", group, code, idx);
                // df_processes is shared by all tests, so a process code is added only if an
                // earlier Line call has not added it yet.
                if (Cell("select process_code from df_processes where process_code = @p0", code) == null)
                    Exec(Config.MesMain, "insert into df_processes (process_code, descriptions, active_flag, process_seq, Seq, is_pic_uploader, lang_id) values (@p0, @p0, 1, @p1, @p1, 0, 0)", code, idx);
            }
            Exec(Config.MesMain, "insert into wo_mfg (workorder, area_code, product_code, wo_status, plan_qty, create_date, Order_Type) values (@p0, @p1, 'P1', 'O', 2, @p2, 'Normal')", p + "-WO", p, now);
            // The same order in the New_WorkOrder_info table, with the date as text and the
            // process group id as a string.
            Exec(Config.MesMain, "insert into New_WorkOrder_info (workorder, area_code, product_code, plan_qty, create_date, Order_Type, ProcessGroupId) values (@p0, @p1, 'P1', 2, @p2, 'Normal', @p3)", p + "-WO", p, now.ToString("yyyy-MM-dd"), group.ToString());
            // Both serials start with process_idx 0 and an empty process_code, so neither has
            // passed a station; the number after the prefix is stored as waterCode.
            foreach (var n in new[] { "1", "2" })
                Exec(Config.MesMain, "insert into assembly_status (serial_nbr, workorder, product_code, serial_status, process_idx, process_code, create_date, last_update, prefix, suffix, waterCode) values (@p0, @p1, 'P1', 'G', 0, '', @p2, @p2, @p3, '', @p4)", p + "-" + n, p + "-WO", now, p + "-", n);
            // The lot holds 100 cells and a module needs 10, so one weld pass takes the remainder
            // to 90.
            Exec(Config.MesMain, "insert into pack_material_lot (lot_nbr, lot_qty, create_date, part_nbr, supplier_code, workorder, lot_qty_remaining, serial_requirement) values (@p0, 100, @p1, @p2, 'S1', @p3, 100, 10)", p + "-LOT", now, p + "-CELL", p + "-WO");
            // The M10 BOM line asks for the lot's part p-CELL, which lets the weld station bind
            // and consume the lot.
            Exec(Config.MesMain, "insert into config_bom_mfg (workorder, product_code, bom_part_nbr, is_primary, primary_part, process_code, serial_requirement, part_type) values (@p0, 'P1', @p1, 1, @p1, 'M10', 10, 'CELL')", p + "-WO", p + "-CELL");
            // The part is known in the Level 4 database as a CELL part.
            Exec(Config.MesLevel4, "insert into master_part (bom_part_nbr, part_type, descriptions, active_flag) values (@p0, 'CELL', 'cell', 1)", p + "-CELL");
        }

        /// <summary>
        /// Builds the weld pass body for one serial at the line's weld station, with today's date
        /// as the class time.
        /// </summary>
        static object Weld(string p, string serial) => new { FirstSerial = serial, WksId = p + "-W", ShiftType = "1", ProcessCode = "M10", ClassTime = DateTime.Today.ToString("yyyy-MM-dd"), OperationInfo = "op" };

        [Fact]
        public async Task WeldStationBindsTheLotThenPassesASerialAndConsumesIt()
        {
            Line("T10W", 1001);
            var client = _app.Client("welder");

            // The lot number is sent in lower case; the reply and wks_component below both carry
            // the stored upper-case number, so the lot is still found.
            var bind = await client.Call("POST", "/api/weld/materialBinding", new { LotNbr = "t10w-lot", WorkOrder = "T10W-WO", WksId = "T10W-W", ProcessCode = "M10", ShiftType = 1 });
            Assert.Equal(1, (int)bind.Json["status"]);
            Assert.Equal("T10W-LOT", (string)bind.Json["data"][0]["lot_nbr"]);
            Assert.Equal("T10W-LOT", Cell("select lot_nbr from wks_component where wks_id = 'T10W-W' and workorder = 'T10W-WO'"));

            var pass = await client.Call("POST", "/api/weld/passWeldSingle", Weld("T10W", "T10W-1"));
            Assert.Equal(1, (int)pass.Json["status"]);
            Assert.Equal("T10W-WO", (string)pass.Json["data"]["workOrder"]);
            Assert.Equal("M10", Cell("select process_code from assembly_status where serial_nbr = 'T10W-1'"));
            // One pass uses the module's 10 cells: 100 - 10 = 90.
            Assert.Equal("90", Cell("select cast(lot_qty_remaining as int) from pack_material_lot where lot_nbr = 'T10W-LOT'"));
            // The pass also records which lot the serial's cells came from.
            Assert.Equal("T10W-LOT", Cell("select lot_nbr from trace_componnet_lot where serial_nbr = 'T10W-1'"));

            // A serial that was never issued is refused by the station check.
            var unknown = await client.Call("POST", "/api/weld/passWeldSingle", Weld("T10W", "T10W-9"));
            Assert.Equal(0, (int)unknown.Json["status"]);
            Assert.Equal("未找到组件数据，请检查!!!", (string)unknown.Json["data"]["message"]);
        }

        [Fact]
        public async Task LaminationAsksTheOverlayComposerForTheVirtualIdAndChecksTheRoute()
        {
            // Reading Value starts the stub; the discard only forces that read.
            _ = OverlayComposer.Value;
            Line("T10L", 1002);
            var client = _app.Client("laminator");
            var lam = new { SerialNo = "T10L-2", WksId = "T10L-L", ProcessCode = "M15", ShiftType = "1", ClassTime = DateTime.Today.ToString("yyyy-MM-dd"), OperationInfo = "op" };

            // The serial has not been welded yet: the virtual id is asked for, and the route check refuses the pass.
            var early = await client.Call("POST", "/api/lamination/serialEnter", lam);
            Assert.Equal(0, (int)early.Json["status"]);
            Assert.Contains("M10", (string)early.Json["msg"]);
            // The stub was still asked for this barcode and station before the refusal; the lock
            // is needed because the stub adds to Asked from its own thread.
            lock (OverlayComposerStub.Asked) Assert.Contains(OverlayComposerStub.Asked, a => (string)a["barcode"] == "T10L-2" && (string)a["wks"] == "T10L-L");

            // An empty WksId is refused before anything else is checked.
            var noStation = await client.Call("POST", "/api/lamination/serialEnter", new { SerialNo = "T10L-2", WksId = "", ProcessCode = "M15" });
            Assert.Equal("未获取到机台号", (string)noStation.Json["msg"]);
        }

        [Fact]
        public async Task PassingStationRecordsTheVisitAndAnswersWithTheStationsLots()
        {
            Line("T10P", 1003);
            var client = _app.Client("passer");
            // Binds the line's lot to the weld station, so the passing station has a lot to list.
            await client.Call("POST", "/api/weld/materialBinding", new { LotNbr = "T10P-LOT", WorkOrder = "T10P-WO", WksId = "T10P-W", ProcessCode = "M10", ShiftType = 1 });

            // The serial is sent with surrounding spaces, yet the visit is stored under the
            // trimmed T10P-1.
            var reply = await client.Call("POST", "/api/passingStation/serialEnter", new { SerialNo = " T10P-1 ", WksId = "T10P-W", ProcessCode = "M10", ShiftType = "1", ClassTime = DateTime.Today.ToString("yyyy-MM-dd"), OperationInfo = "op" });
            Assert.True(1 == (int)reply.Json["status"], reply.Text);
            Assert.Equal("T10P-LOT", (string)reply.Json["data"]["lotList"][0]["lot_nbr"]);
            Assert.Equal("T10P-W", Cell("select wks_id from trace_workstation_visit where serial_nbr = 'T10P-1'"));
            // The serial now stands at process_idx 1, M10's place in the process group.
            Assert.Equal("1", Cell("select process_idx from assembly_status where serial_nbr = 'T10P-1'"));

            // An unknown user name is answered with a not-found message.
            var user = await client.Call("GET", "/api/passingStation/getUser?userName=nobody-t10p");
            Assert.Equal("未查到用户", (string)user.Json["msg"]);
        }

        [Fact]
        public async Task ASupervisionOrdersPassingStationLeavesOutALotWithNoMainMaterialRecord()
        {
            Line("H39c", 1039);
            // The work order is switched to the Supervision type before the pass.
            Exec(Config.MesMain, "update wo_mfg set Order_Type = 'Supervision' where workorder = 'H39c-WO'");
            // The lot is put on the station directly, without the binding call, so there is no
            // main material record for it.
            Exec(Config.MesMain, "insert into wks_component (wks_id, workorder, part_type, part_nbr, lot_nbr, lot_status) values ('H39c-W', 'H39c-WO', 'CELL', 'H39c-CELL', 'H39c-LOT', 1)");

            var reply = await _app.Client("passer").Call("POST", "/api/passingStation/serialEnter", new { SerialNo = "H39c-1", WksId = "H39c-W", ProcessCode = "M10", ShiftType = "1", ClassTime = DateTime.Today.ToString("yyyy-MM-dd"), OperationInfo = "op" });
            Assert.True(1 == (int)reply.Json["status"], reply.Text);
            // The pass itself succeeds, but the lot list leaves that lot out.
            Assert.Empty(reply.Json["data"]["lotList"]);
        }

        [Fact]
        public async Task PassingStationHoldsAModuleThatWaitedLongerThanTheMaximumQueueTime()
        {
            Line("T10M", 1031);
            var client = _app.Client("passer");
            await client.Call("POST", "/api/weld/materialBinding", new { LotNbr = "T10M-LOT", WorkOrder = "T10M-WO", WksId = "T10M-W", ProcessCode = "M10", ShiftType = 1 });
            // The first pass at M10 happens before the time constraint exists, so it is not held.
            var weld = await client.Call("POST", "/api/passingStation/serialEnter", new { SerialNo = "T10M-1", WksId = "T10M-W", ProcessCode = "M10", ShiftType = "1", ClassTime = DateTime.Today.ToString("yyyy-MM-dd"), OperationInfo = "op" });
            Assert.True(1 == (int)weld.Json["status"], weld.Text);
            // Moves the M10 visit two hours back so the next step comes long after it.
            Exec(Config.MesMain, "update trace_workstation_visit set wks_visit_date = @p0 where serial_nbr = 'T10M-1'", DateTime.Now.AddHours(-2).ToString("yyyy-MM-dd HH:mm:ss.fff"));
            // A Q-type constraint for this area after M10 with time_last 60, which the two-hour
            // wait exceeds.
            Exec(Config.MesMain, "insert into cfg_time_cnstrnt_by_wkstype (area_code, wks_type, constraint_type, constraint_time, time_last, active_flag) values ('T10M', 'M10', 'Q', 0, 60, 'Y')");

            // Entering M15 after the over-long wait is refused with the QTime message.
            var late = await client.Call("POST", "/api/passingStation/serialEnter", new { SerialNo = "T10M-1", WksId = "T10M-L", ProcessCode = "M15", ShiftType = "1", ClassTime = DateTime.Today.ToString("yyyy-MM-dd"), OperationInfo = "op" });
            Assert.Equal(0, (int)late.Json["status"]);
            Assert.Contains("QTime超过最长过站时间", (string)late.Json["msg"]);
            // The refusal also puts the module on hold, with serial_status 'H'.
            Assert.Equal("H", Cell("select serial_status from assembly_status where serial_nbr = 'T10M-1'"));
        }

        [Fact]
        public async Task PassNumCountsTheModulesThatPassedTheStationInTheShiftOfThatDay()
        {
            var day = new DateTime(2026, 12, 15);
            // Two visits at 09:00 of the same day with shift 1 and that day as ClassTime.
            foreach (var serial in new[] { "T10N-1", "T10N-2" })
                Exec(Config.MesMain, "insert into trace_workstation_visit (serial_nbr, wks_id, wks_visit_date, shift_type, ClassTime) values (@p0, 'T10N-W', @p1, 1, @p2)", serial, day.AddHours(9), day);
            var reply = await _app.Client("passer").Call("POST", "/api/passingStation/getPassNum", new { WksId = "T10N-W", ShiftType = "1", ClassTime = "2026-12-15" });
            // Both visits match the station, shift and class date, so the count is 2.
            Assert.Equal(2, (int)reply.Json["data"]);
        }

        [Fact]
        public async Task AutoVisitListsTheActiveWeldLaminationAndFramingStationsInOrder()
        {
            // Stations are inserted out of order; T10A-3 is inactive and T10A-4 has process N50.
            Exec(Config.MesMain, "insert into config_workstation (wks_id, process_code, active_flag) values ('T10A-2', 'M45', 1), ('T10A-1', 'M15', 1), ('T10A-3', 'M10', 0), ('T10A-4', 'N50', 1)");
            var reply = await _app.Client("viewer").Call("GET", "/api/AutoVisit/ListWorkstation");
            // Keeps only this test's stations, since other tests add stations too.
            var ids = reply.Json["data"].Select(x => (string)x["wks_id"]).Where(x => x.StartsWith("T10A")).ToArray();
            // Only the two active stations come back, with T10A-1 first even though it was
            // inserted second.
            Assert.Equal(new[] { "T10A-1", "T10A-2" }, ids);
        }

        [Fact]
        public async Task RfidTagCarriesTheModulesPowerAndTypeAndRefusesAnEmptySerial()
        {
            var now = DateTime.Now;
            // The family code has a *** slot for the power.
            Exec(Config.MesMain, "insert into config_products (product_code, family_code, process_group_id) values ('T10R-P', 'FAM-***W', 1)");
            Exec(Config.MesMain, "insert into assembly_status (serial_nbr, workorder, product_code, serial_status, process_idx, power_grade, create_date) values ('T10R-1', 'WO', 'T10R-P', 'G', 0, 450, @p0)", now);
            Exec(Config.MesLevel2, "insert into iv (serial_nbr, wks_visit_date, pmax, voc, isc, vpm, ipm, ff) values ('T10R-1', @p0, 451.2, 49.5, 11.1, 41.3, 10.9, 0.81)", now);

            // month=2 is the number of months added to the module's date for cellDate.
            var reply = await _app.Client("reader").Call("GET", "/api/rfid/getTagInfo?sn=T10R-1&month=2");
            var data = reply.Json["data"];
            // The *** slot is filled with the module's power_grade 450.
            Assert.Equal("FAM-450W", (string)data["product_Type"]);
            Assert.Equal(451.2, (double)data["pmax"], 3);
            // The stored ff of 0.81 is reported as 81.
            Assert.Equal(81.0, (double)data["ff"], 3);
            // now plus the two months asked for, to the second.
            Assert.Equal(now.AddMonths(2).ToString("yyyy-MM-dd HH:mm:ss"), (string)data["cellDate"]);

            // An empty sn is refused.
            var empty = await _app.Client("reader").Call("GET", "/api/rfid/getTagInfo?sn=&month=1");
            Assert.Equal("组件序列号无效。", (string)empty.Json["msg"]);
        }

        [Fact]
        public async Task DicingEntryIsStoredAndItsEditKeepsTheCreationStamp()
        {
            var client = _app.Client("dicer");
            var add = await client.Call("POST", "/api/dicingHS/add", new { input_date = "2026-03-01", wks_id = "T10D", class_type = "A", cell_supplier = "S1", cell_size = "182", production_number = 10 });
            Assert.Equal(1, (int)add.Json["status"]);
            // The record gets a generated _key, which the edit uses to find it.
            var key = Cell("select _key from dicing_info_input where wks_id = 'T10D'");
            // _created is read before the edit so the stamp can be compared afterwards.
            var created = Cell("select _created from dicing_info_input where wks_id = 'T10D'");
            Assert.NotNull(key);

            var edit = await client.Call("POST", "/api/dicingHS/edit", new { key, input_date = "2026-03-02", wks_id = "T10D", class_type = "B", cell_supplier = "S1", cell_size = "210", production_number = 12 });
            Assert.Equal(1, (int)edit.Json["status"]);
            Assert.Equal("B", Cell("select class_type from dicing_info_input where _key = @p0", key));
            // The edit changes class_type from A to B but leaves _created as it was.
            Assert.Equal(created, Cell("select _created from dicing_info_input where _key = @p0", key));

            // An unknown key is refused with a not-found message.
            var missing = await client.Call("POST", "/api/dicingHS/edit", new { key = "no-such-key", input_date = "2026-03-02", wks_id = "T10D" });
            Assert.Equal("查询不到该记录，可能已被删除", (string)missing.Json["msg"]);
        }

        [Fact]
        public async Task SampleInsertStoresTheReferenceModuleAndNeedsAKey()
        {
            var client = _app.Client("sampler");
            var ok = await client.Call("POST", "/api/sample/insert", new { key = "k", sn = "T10S-1", pmax = 400.5, voc = 49.1 });
            Assert.Equal("已保存", (string)ok.Json["data"]);
            // The row is stored with _flag 1 and the pmax that was sent.
            Assert.Equal("400.5", Cell("select pmax from Sample where sn = 'T10S-1' and _flag = 1"));

            var noKey = await client.Call("POST", "/api/sample/insert", new { key = "", sn = "T10S-2" });
            Assert.Equal(0, (int)noKey.Json["status"]);
            // Checked against the raw reply text rather than a single field.
            Assert.Contains("未指定标准件的标识。", noKey.Text);
        }

        [Fact]
        public async Task DhStationStoresTheSecondVisitAndNeedsAreaLineAndVirtualId()
        {
            var client = _app.Client("dh-user");
            var ok = await client.Call("POST", "/api/dh/twodhvisit", new { vid = "T10H-VID", areacode = "A1", line = "L1", result = "OK" });
            Assert.Equal(1, (int)ok.Json["status"]);
            // create_user is the name of the calling client.
            Assert.Equal("dh-user", Cell("select create_user from dhqc_visit where vid = 'T10H-VID'"));

            // Without vid the visit is refused.
            var noVid = await client.Call("POST", "/api/dh/twodhvisit", new { areacode = "A1", line = "L1", result = "OK" });
            Assert.Equal("未获取到虚拟id", (string)noVid.Json["msg"]);
        }
        [Fact]
        public async Task FragmentEntryStoresTheShiftsDefectsWithTheirSums()
        {
            var client = _app.Client("recorder");
            var entry = new { ShiftDate = "2026-04-01", WksId = "T10F", AreaCode = "A1", ShiftType = "1", CellSupplier = "S1", CellSize = "182", CellType = "P", ModSize = "M", CellInput = 1000, PurchaseDefect = 3, MachineDefect = 2, ArtificialDefect = 1, BunchBackDefect = 4, LaminateDefect = 5 };
            Assert.Equal(1, (int)(await client.Call("POST", "/api/fragmentEntry/put", entry)).Json["status"]);
            // WeldBefore = PurchaseDefect 3 + MachineDefect 2 + ArtificialDefect 1 = 6.
            Assert.Equal("6", Cell("select WeldBefore from defect_fragment_import where WksId = 'T10F'"));
            // TotalDefect = 3 + 2 + 1 + 4 + 5 = 15, all five defect counts.
            Assert.Equal("15", Cell("select TotalDefect from defect_fragment_import where WksId = 'T10F'"));

            // A range with no entries is answered with a no-data message.
            var none = await client.Call("POST", "/api/fragmentEntry/get", new { StartDate = "2001-01-01", EndDate = "2001-01-02" });
            Assert.Equal("未查询到数据", (string)none.Json["msg"]);
        }

        [Fact]
        public async Task FragmentEntryOfTheSameShiftAndStationUpdatesTheStoredEntry()
        {
            var client = _app.Client("recorder");
            var entry = new { ShiftDate = "2026-04-02", WksId = "T10FU", AreaCode = "A1", ShiftType = "1", CellSupplier = "S1", CellSize = "182", CellType = "P", ModSize = "M", CellInput = 1000, PurchaseDefect = 3, MachineDefect = 2, ArtificialDefect = 1, BunchBackDefect = 4, LaminateDefect = 5 };
            Assert.Equal(1, (int)(await client.Call("POST", "/api/fragmentEntry/put", entry)).Json["status"]);
            // Same date, station, area, shift and cell fields as before, with new counts.
            var again = await client.Call("POST", "/api/fragmentEntry/put", new { entry.ShiftDate, entry.WksId, entry.AreaCode, entry.ShiftType, entry.CellSupplier, entry.CellSize, entry.CellType, entry.ModSize, CellInput = 900, PurchaseDefect = 1, MachineDefect = 1, ArtificialDefect = 0, BunchBackDefect = 0, LaminateDefect = 0 });
            Assert.Equal(1, (int)again.Json["status"]);
            // Still one row for the station, so the second put changed the stored entry instead of
            // adding one.
            Assert.Equal("1", Cell("select count(*) from defect_fragment_import where WksId = 'T10FU'"));
            // The new total is 1 + 1 + 0 + 0 + 0 = 2.
            Assert.Equal("2", Cell("select TotalDefect from defect_fragment_import where WksId = 'T10FU'"));
        }

        [Fact]
        public async Task VirtualIdConfigurationIsAnsweredPerStationAndNumbersNeedAKnownStation()
        {
            var client = _app.Client("vid-user");
            // The station T10V has no configuration row, yet the query succeeds and echoes it in
            // wkdId.
            var query = await client.Call("POST", "/api/virtualId/query", new { Area = "A1", Line = "L1", WksId = "T10V" });
            Assert.Equal(1, (int)query.Json["status"]);
            Assert.Equal("T10V", (string)query.Json["data"]["wkdId"]);

            // Handing out a number needs the station in config_workstation, so T10V is refused
            // with a message naming it.
            var number = await client.Call("GET", "/api/virtualId/get?wksId=T10V");
            Assert.Equal("机台编号T10V在MES中不存在", (string)number.Json["msg"]);
        }

        [Fact]
        public async Task LaminationGivesTheComposersFailureAsTheIcbMessageNotAsAVirtualId()
        {
            _ = OverlayComposer.Value;
            Line("T10K", 1021);
            var client = _app.Client("laminator");
            // The lot is bound and T10K-1 welded, so the route check at lamination passes.
            await client.Call("POST", "/api/weld/materialBinding", new { LotNbr = "T10K-LOT", WorkOrder = "T10K-WO", WksId = "T10K-W", ProcessCode = "M10", ShiftType = 1 });
            await client.Call("POST", "/api/weld/passWeldSingle", Weld("T10K", "T10K-1"));

            var reply = await client.Call("POST", "/api/lamination/serialEnter", new { SerialNo = "T10K-1", WksId = "T10K-L", ProcessCode = "M15", ShiftType = "1", ClassTime = DateTime.Today.ToString("yyyy-MM-dd"), OperationInfo = "op" });
            // The lamination pass succeeds even though the composer reports a failure.
            Assert.True(1 == (int)reply.Json["status"], reply.Text);
            // The composer's failure for this barcode is passed through as icbMsg, not given as a
            // virtual id.
            Assert.Equal("条码【T10K-1】没有叠片记录", (string)reply.Json["data"]["icbMsg"]);
        }

        [Fact]
        public async Task VirtualIdRangesOfAnOrderMayNotOverlapAndAStationStartsAtItsRangesFirstNumber()
        {
            Exec(Config.MesMain, "insert into config_workstation (wks_id, wks_desc, process_code, active_flag) values ('T10O-A', 'vid', 'M10', 1), ('T10O-B', 'vid', 'M10', 1)");
            // Four serials of one order with waterCode 1 to 4.
            foreach (var n in new[] { "1", "2", "3", "4" })
                Exec(Config.MesMain, "insert into assembly_status (serial_nbr, workorder, serial_status, waterCode, create_date, last_update) values (@p0, 'T10O-WO', 'G', @p1, @p2, @p2)", "T10O-" + n, n, DateTime.Now);
            var client = _app.Client("vid-user");

            Assert.Equal(1, (int)(await client.Call("POST", "/api/virtualId/add", new { WorkOrder = "T10O-WO", StartNumber = "T10O-1", EndNumber = "T10O-2", WkdId = "T10O-A" })).Json["status"]);
            // The second range starts at T10O-2, already in the first station's range, so it is
            // refused with a message naming that range.
            var overlap = await client.Call("POST", "/api/virtualId/add", new { WorkOrder = "T10O-WO", StartNumber = "T10O-2", EndNumber = "T10O-4", WkdId = "T10O-B" });
            Assert.Equal("起始条码已在被使用区间，区间：【T10O-1】~【T10O-2】", (string)overlap.Json["msg"]);
            // A range from T10O-3 to T10O-4 does not overlap and is accepted for station B.
            Assert.Equal(1, (int)(await client.Call("POST", "/api/virtualId/add", new { WorkOrder = "T10O-WO", StartNumber = "T10O-3", EndNumber = "T10O-4", WkdId = "T10O-B" })).Json["status"]);

            var first = await client.Call("GET", "/api/virtualId/get?wksId=T10O-B");
            // Station B's first number is the first serial of its own range.
            Assert.Equal("T10O-3", (string)first.Json["data"]["serialNbr"]);
        }

        [Fact]
        public async Task VirtualIdHandsOutTheNextNumberAfterTheLineWroteTheLastOne()
        {
            Exec(Config.MesMain, "insert into config_workstation (wks_id, wks_desc, process_code, active_flag) values ('T10Q', 'vid', 'M10', 1)");
            // A range from waterCode 1 to 2 for station T10Q, written directly.
            Exec(Config.MesMain, "insert into config_virtualId (_key, _flag, wks_id, workorder, start_water_code, end_water_code, status) values ('T10Q-C', 1, 'T10Q', 'T10Q-WO', '1', '2', 1)");
            foreach (var n in new[] { "1", "2" })
                Exec(Config.MesMain, "insert into assembly_status (serial_nbr, workorder, serial_status, waterCode, create_date, last_update) values (@p0, 'T10Q-WO', 'G', @p1, @p2, @p2)", "T10Q-" + n, n, DateTime.Now);
            var client = _app.Client("vid-user");

            var first = await client.Call("GET", "/api/virtualId/get?wksId=T10Q");
            Assert.Equal("T10Q-1", (string)first.Json["data"]["serialNbr"]);
            // The line writes back the first number by its key with an empty result.
            Assert.Equal(1, (int)(await client.Call("GET", "/api/virtualId/lineWriteBack?key=" + (string)first.Json["data"]["key"] + "&result=")).Json["status"]);
            var second = await client.Call("GET", "/api/virtualId/get?wksId=T10Q");
            // After that write-back the next request gives the second number.
            Assert.Equal("T10Q-2", (string)second.Json["data"]["serialNbr"]);
            await client.Call("GET", "/api/virtualId/lineWriteBack?key=" + (string)second.Json["data"]["key"] + "&result=");
            // Once the second number is written back, the query reports it as the last written.
            Assert.Equal("T10Q-2", (string)(await client.Call("POST", "/api/virtualId/query", new { WksId = "T10Q" })).Json["data"]["lastWriteNumber"]);
        }

        [Fact]
        public async Task ANameplateWorkbookWithOnlyTheLabelSheetIsImported()
        {
            var book = new XSSFWorkbook();
            // Row index 1 is the sheet's second row; the first row is left empty.
            var row = book.CreateSheet("标签形式").CreateRow(1);
            // Column 0 holds the family code with its *** slot and column 4 the power of 450.
            row.CreateCell(0).SetCellValue("H35d-NP-***W");
            row.CreateCell(4).SetCellValue("450");
            var stream = new MemoryStream();
            book.Write(stream, true);
            // The workbook is posted as raw bytes rather than as JSON, so the reply is read as
            // plain text.
            var import = await (await _app.Client("np-user").PostAsync("/api/nameplate/importNameplateCheck", new ByteArrayContent(stream.ToArray()))).Content.ReadAsStringAsync();
            Assert.True(import.Contains("\"status\":1"), import);
            // The *** slot is filled with 450; the three-part table name is needed because Cell
            // reads from the main database.
            Assert.Equal("H35d-NP-450W", Cell("select family_code_power from mes_level2_iface.dbo.nameplate_check where family_code = 'H35d-NP-***W'"));
        }
    }
}
