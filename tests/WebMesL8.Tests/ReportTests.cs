/*
 * Drives the report, plan, serial card, fragment, attendance, ERP and open-interface endpoints
 * through HTTP clients of the shared test app, and checks each answer against rows the test wrote
 * straight into the MES databases. Each test seeds its own rows with the Exec helper, calls one or
 * more endpoints as a named user and then reads the result back from the JSON reply, an Excel
 * sheet, a zip archive or the Scalar helper. The EL download tests need the FTP stub, which starts
 * once, the first time Ftp.Value is read. Rows use test-specific serials, pallets and codes so
 * that tests sharing one database don't see each other's data.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.SqlClient;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Net.Http;
using System.Threading.Tasks;
using Apewer.Source;
using Newtonsoft.Json.Linq;
using WebMes_L8;
using Xunit;

namespace WebMesL8.Tests
{
    /// <summary>Reports, attendance, the ERP entry points and the open interface.</summary>
    public class ReportTests
    {
        /// <summary>
        /// One app instance serves every test; Client(name) gives a client that calls as that user,
        /// and some tests check that name coming back as create_user.
        /// </summary>
        private readonly TestApp _app = TestApp.Shared;
        /// <summary>
        /// Lazy so the FTP stub starts at most once per test run, when a test first reads Value; a
        /// test that reads images back has to read it before calling the download endpoints.
        /// </summary>
        static readonly Lazy<object> Ftp = new Lazy<object>(() => FtpStub.Start("ftp://127.0.0.1:53307"));

        /// <summary>
        /// Takes an already opened client and disposes it at the end, so each call must pass a
        /// fresh one such as Config.MesMain() and must not use it again afterwards.
        /// </summary>
        static void Exec(SqlClient db, string sql, params (string, object)[] values)
        {
            using (db)
            {
                // Each (name, value) tuple becomes a SqlParameter; the name must match the
                // placeholder used in the SQL, for example "@s".
                var result = db.Execute(sql, values.Select(v => (IDataParameter)new SqlParameter(v.Item1, v.Item2)).ToArray());
                // A failed statement fails the test with the database message rather than leaving
                // the test to fail later on missing data.
                Assert.True(result.Success, result.Message);
            }
        }

        /// <summary>
        /// Returns the first column of the first row as text, or null when the query finds no rows;
        /// the null case lets a test prove a row was removed. Like Exec, it disposes the client it
        /// is given.
        /// </summary>
        static string Scalar(SqlClient db, string sql, string name, string value)
        {
            using (db)
            using (var query = db.Query(sql, new IDataParameter[] { new SqlParameter(name, value) }))
                return query.Rows > 0 ? query.Text(0, 0) : null;
        }

        /// <summary>Two modules with EL and IV records, on a pallet in a container; EL images on the FTP stand-in.</summary>
        static void MakeModules(string a, string b)
        {
            // The report's container_nbr comes through this pallet, which the two assembly_status
            // rows below point to.
            Exec(Config.MesMain(), "insert into pack_pallets (pallet_nbr, pallet_status, container_nbr) values ('RP-PL', 1, 'RP-CT')");
            // Sort holds the process code, so this row gives the FTP address for process HEL that
            // the EL report and downloads use.
            Exec(Config.MesMain(), "insert into ftpsetting (Account, Password, Port, Address, Sort) values ('u', 'p', '21', '127.0.0.1:53307', 'HEL')");
            foreach (var sn in new[] { a, b })
            {
                // The assembly_status row links the serial to pallet RP-PL and so to container
                // RP-CT.
                Exec(Config.MesMain(), "insert into assembly_status (serial_nbr, workorder, product_code, process_code, pallet_nbr, el_grade, final_grade) values (@s, 'RP-WO', 'RP-M', 'N60', 'RP-PL', 'A', 'A')", ("@s", sn));
                // el_path is relative to the FTP root, so RP-SN1 gets the file el/RP-SN1.jpg that
                // the zip test writes into FtpStub.Root.
                Exec(Config.MesLevel2(), "insert into el (serial_nbr, wks_id, wks_visit_date, el_grade, process_code, el_path) values (@s, 'HEL01', '2026-12-03 10:00:00.000', 'A', 'HEL', @p)", ("@s", sn), ("@p", "/el/" + sn + ".jpg"));
                // Both modules get pmax 400.5, so the report test expects exactly two IV rows with
                // that value.
                Exec(Config.MesLevel2(), "insert into iv (serial_nbr, wks_id, wks_visit_date, pmax, voc, isc) values (@s, 'IV01', '2026-12-02 11:00:00.000', 400.5, 49.5, 10.2)", ("@s", sn));
            }
        }

        [Fact]
        public async Task ElAndIvReportFindsTheModulesExportsTheIvSheetAndZipsTheElImages()
        {
            // Reading Value starts the stub; the ToString call only forces that read.
            Ftp.Value.ToString();
            MakeModules("RP-SN1", "RP-SN2");
            Directory.CreateDirectory(Path.Combine(FtpStub.Root, "el"));
            // Only RP-SN1 gets an image file, and the zip check below opens only that entry.
            File.WriteAllText(Path.Combine(FtpStub.Root, "el", "RP-SN1.jpg"), "image of RP-SN1");
            var client = _app.Client("reporter");
            // The same query body goes to the report, the IV sheet and the EL zip; with isList
            // true the serials are read from inputSerials, one per line.
            var query = new { elType = "HEL", elSource = "el", isList = true, inputSerials = "RP-SN1\nRP-SN2", barcodeType = "SERIAL" };

            var report = await client.Call("POST", "/api/report/getELReport", query);
            Assert.Equal(1, (int)report.Json["status"]);
            // The prefix is built from the ftpsetting row of process HEL.
            Assert.Equal("ftp://127.0.0.1:53307", (string)report.Json["data"]["pathPrefix"]);
            var el = report.Json["data"]["eLlist"];
            // Sorted before comparing because the test does not fix the order of the report rows.
            Assert.Equal(new[] { "RP-SN1", "RP-SN2" }, el.Select(x => (string)x["serial_nbr"]).OrderBy(x => x));
            Assert.All(el, x => Assert.Equal("RP-CT", (string)x["container_nbr"]));
            // The IV list holds one row per module, so two rows match the pmax of 400.5 seeded for
            // each.
            Assert.Equal(2, report.Json["data"]["iVlist"].Count(x => (double)x["pmax"] == 400.5));

            // The IV sheet: the sixteen headers, then one row a module.
            var sheet = await client.Call("POST", "/api/report/IVReportDown", query);
            // The sheet arrives as a base64 xlsx in fileContents; it is decoded into memory and
            // opened with EPPlus.
            using (var package = new OfficeOpenXml.ExcelPackage(new MemoryStream(Convert.FromBase64String((string)sheet.Json["data"]["fileContents"]))))
            {
                var cells = package.Workbook.Worksheets.First().Cells;
                Assert.Equal("组件序列号", cells[1, 1].Text);
                // Column 16 holds the last of the sixteen headers, so this checks the header row
                // has its full width.
                Assert.Equal("组件温度", cells[1, 16].Text);
                Assert.Equal(new[] { "RP-SN1", "RP-SN2" }, new[] { cells[2, 1].Text, cells[3, 1].Text }.OrderBy(x => x));
            }

            // The EL images come from the FTP server of the process (FTPSetting), one folder a module.
            var zip = await client.SendAsync(new HttpRequestMessage(HttpMethod.Post, "/api/report/ELReportDown") { Content = new StringContent(JObject.FromObject(query).ToString(), System.Text.Encoding.UTF8, "application/json") });
            using (var archive = new ZipArchive(await zip.Content.ReadAsStreamAsync()))
            using (var image = new StreamReader(archive.GetEntry("download/RP-SN1/RP-SN1.jpg").Open()))
                Assert.Equal("image of RP-SN1", image.ReadToEnd());

            // With no serial list and no date range, the report refuses before querying.
            var empty = await client.Call("POST", "/api/report/getELReport", new { elType = "HEL", barcodeType = "SERIAL" });
            Assert.Equal("请输入查询条件", (string)empty.Json["msg"]);
            // A start time with no end time is refused the same way, so a date search needs both
            // ends.
            var startOnly = await client.Call("POST", "/api/report/getELReport", new { elType = "HEL", barcodeType = "SERIAL", startTime = "2026-12-01" });
            Assert.Equal("请输入查询条件", (string)startOnly.Json["msg"]);
        }

        [Fact]
        public async Task ElDownloadsLeaveOutTheImagesOfAProcessWithNoFtpSetting()
        {
            // FTPSetting holds H37dA only: the H37dB image is left out, the H37dA image is still listed.
            Exec(Config.MesMain(), "insert into ftpsetting (Account, Password, Port, Address, Sort) values ('u', 'p', '21', '127.0.0.1:53307', 'H37dA')");
            // One serial gets an EL row under each of the two processes, each with its own image
            // path, so the reply shows which process was kept.
            foreach (var process in new[] { "H37dA", "H37dB" })
                Exec(Config.MesLevel2(), "insert into el (serial_nbr, wks_id, wks_visit_date, el_grade, process_code, el_path) values ('H37d-SN1', 'H37d-W', '2026-12-03 10:00:00.000', 'A', @p, @e)", ("@p", process), ("@e", "/el/" + process + ".jpg"));
            var client = _app.Client("reporter");
            var query = new { elType = "H37dB", elSource = "el", isList = true, inputSerials = "H37d-SN1", barcodeType = "SERIAL" };

            // The query asks for H37dB, whose process has no ftpsetting row, so the zip comes back
            // with no entries.
            var zip = await client.SendAsync(new HttpRequestMessage(HttpMethod.Post, "/api/report/ELReportDown") { Content = new StringContent(JObject.FromObject(query).ToString(), System.Text.Encoding.UTF8, "application/json") });
            using (var archive = new ZipArchive(await zip.Content.ReadAsStreamAsync()))
                Assert.Empty(archive.Entries);
            // The download-dog list for the same query is also empty, rather than listing an image
            // it has no server for.
            Assert.Empty((await client.Call("POST", "/api/report/ELReportDownByDownloadDog", query)).Json["data"]["data"]);
            // Copies the single-process query but turns elType into an array of both processes.
            var both = await client.Call("POST", "/api/report/ELReportMultipleDownByDownloadDog", new { elType = new[] { "H37dA", "H37dB" }, query.elSource, query.isList, query.inputSerials, query.barcodeType });
            // Only the H37dA image is listed; its url joins an http scheme, the ftpsetting address
            // of H37dA and the stored el_path.
            Assert.Equal("http://127.0.0.1:53307/el/H37dA.jpg", (string)both.Json["data"]["data"].Single()["url"]);
        }

        [Fact]
        public async Task ElReportOverADateRangeListsTheElRowsOfThatRange()
        {
            Exec(Config.MesMain(), "insert into ftpsetting (Account, Password, Port, Address, Sort) values ('u', 'p', '21', '127.0.0.1:53307', 'QEL')");
            // Two rows fall inside the queried range and the third is a month before its start, so
            // only the first two may come back.
            foreach (var (sn, date) in new[] { ("RQ-SN1", "2026-12-03 10:00:00.000"), ("RQ-SN2", "2026-12-14 10:00:00.000"), ("RQ-SN3", "2026-11-01 10:00:00.000") })
                Exec(Config.MesLevel2(), "insert into el (serial_nbr, wks_id, wks_visit_date, el_grade, process_code) values (@s, 'QEL01', @d, 'A', 'QEL')", ("@s", sn), ("@d", date));

            // isList false with empty inputSerials, so the search runs on the startTime to endTime
            // range alone.
            var report = await _app.Client("reporter").Call("POST", "/api/report/getELReport", new { elType = "QEL", elSource = "el", isList = false, inputSerials = "", barcodeType = "SERIAL", startTime = "2026-12-01", endTime = "2026-12-15" });
            Assert.Equal(1, (int)report.Json["status"]);
            Assert.Equal(new[] { "RQ-SN1", "RQ-SN2" }, report.Json["data"]["eLlist"].Select(x => (string)x["serial_nbr"]).OrderBy(x => x));
        }

        [Fact]
        public async Task ElReportFromThePreviousSourceGivesTheTestBeforeTheLastOne()
        {
            Exec(Config.MesMain(), "insert into ftpsetting (Account, Password, Port, Address, Sort) values ('u', 'p', '21', '127.0.0.1:53307', 'RAEL')");
            // Gives the serial an assembly_status row besides its el_hist records.
            Exec(Config.MesMain(), "insert into assembly_status (serial_nbr, workorder, product_code, process_code) values ('RA-SN1', 'RA-WO', 'RP-M', 'N60')");
            // Stored out of date order: the test before the last one (12-04) is the one of 12-03.
            foreach (var day in new[] { "2026-12-04", "2026-12-03", "2026-12-01", "2026-12-02" })
                Exec(Config.MesLevel2(), "insert into el_hist (serial_nbr, wks_id, wks_visit_date, el_grade, process_code, el_path) values ('RA-SN1', 'RAEL01', @d, 'A', 'RAEL', @p)", ("@d", day + " 10:00:00.000"), ("@p", "/el/" + day + ".jpg"));

            // Both the list mode and the non-list mode must pick the same earlier test.
            foreach (var isList in new[] { true, false })
            {
                var report = await _app.Client("reporter").Call("POST", "/api/report/getELReport", new { elType = "RAEL", elSource = "el_previous", isList, inputSerials = "RA-SN1", barcodeType = "SERIAL" });
                // The fourth visit is the latest, so the one just before it is the second row
                // inserted, whose path ends in that day's name.
                Assert.Equal("/el/2026-12-03.jpg", (string)report.Json["data"]["eLlist"].Single()["el_path"]);
            }
        }

        [Fact]
        public async Task DailyPlansAreSavedOverADeactivatedRowOfTheSameDateAndShift()
        {
            // Both rows have active_flag 0 and share the plan date and shift RA-S, one for a
            // production plan and one for a packing plan.
            Exec(Config.MesMain(), "insert into daily_production_qty (PlanDate, WorkOrder, PlanQty, ShiftType, InputType, CreateTime, active_flag) values ('2031-01-05', 'RA-WO0', '10', 'RA-S', 'Investment', '2026-12-01 00:00:00.000', 0), ('2031-01-05', null, '10', 'RA-S', 'Packing', '2026-12-01 00:00:00.000', 0)");
            var client = _app.Client("reporter");
            // The endpoint takes an array of plans; one plan for the same date and shift as the
            // inactive production row is sent.
            Assert.Equal(1, (int)(await client.Call("POST", "/api/fragment/AddOrEditDailyProductionPlanData", new[] { new { PlanDate = "2031-01-05", WorkOrder = "RA-WO1", PowerGrade = "400", PlanQty = "20", Shift = "RA-S" } })).Json["status"]);
            Assert.Equal(1, (int)(await client.Call("POST", "/api/fragment/AddOrEditDailyPackingPlanData", new[] { new { PlanDate = "2031-01-05", PlanQty = "30", Shift = "RA-S" } })).Json["status"]);

            // Single() proves that only one production row comes back for that date and shift, and
            // it holds the newly saved order and quantity.
            var plan = (await client.Call("GET", "/api/fragment/getDailyProductionPlanData?MonthBegin=2031-01-05&MonthEnd=2031-01-05&Shift=RA-S")).Json["data"].Single();
            Assert.Equal("RA-WO1", (string)plan["WorkOrder"]);
            Assert.Equal(20, (int)plan["PlanQty"]);
            // The packing plan is checked the same way: one row with the new quantity 30.
            Assert.Equal(30, (int)(await client.Call("GET", "/api/fragment/getDailyPackingPlanData?MonthBegin=2031-01-05&MonthEnd=2031-01-05&Shift=RA-S")).Json["data"].Single()["PlanQty"]);
        }

        [Fact]
        public async Task SerialCardAndFragmentRecordsAnswerFromTheStoredData()
        {
            // Process code N15 is the module's current process; the card below reports the station
            // for it by name.
            Exec(Config.MesMain(), "insert into assembly_status (serial_nbr, workorder, product_code, process_code, final_grade) values ('RP-CARD', 'RP-WO2', 'RP-M', 'N15', 'A')");
            var client = _app.Client("reporter");
            // The card is an array of rows whose field names are the Chinese column labels.
            var card = await client.Call("POST", "/api/dianziDataQueryNew/dianziDataQuery", new { SerialNum = "RP-CARD" });
            Assert.Equal("RP-WO2", (string)card.Json["data"][0]["工单号"]);
            Assert.Equal("叠层", (string)card.Json["data"][0]["当前站点"]);
            // An empty serial is refused with a message instead of an empty card.
            Assert.Equal("请输入序列号", (string)(await client.Call("POST", "/api/dianziDataQueryNew/dianziDataQuery", new { SerialNum = "" })).Json["msg"]);

            // Losses 3 + 2 + 1 + 4 over 1000 input: rate 0.01, yield 0.99; the target 98 (%) is stored as 0.98.
            var fragment = new { StatisticsDate = "2026-12-01", AreaCode = "RP-A", LineId = "RP-L", ShiftType = 1, MachineLoss = 3, StringLoss = 2, FoldLoss = 1, ArtificialLoss = 4, InputQuantity = 1000, TargetRate = 98 };
            Assert.Equal(1, (int)(await client.Call("POST", "/api/fragment/addData", fragment)).Json["status"]);
            // Filtered by the area and line just used, so Single() finds the row this test added.
            var row = (await client.Call("GET", "/api/fragment/getData?areaCode=RP-A&lineId=RP-L")).Json["data"].Single();
            Assert.Equal(0.01m, (decimal)row["FragmentRate"]);
            Assert.Equal(0.99m, (decimal)row["Yield"]);
            Assert.Equal(0.98m, (decimal)row["TargetRate"]);
            // LineId is left out, and the add is refused with the line-required message.
            var noLine = await client.Call("POST", "/api/fragment/addData", new { StatisticsDate = "2026-12-01", AreaCode = "RP-A", ShiftType = 1 });
            Assert.Equal("产线不能为空，请选择", (string)noLine.Json["msg"]);
        }

        [Fact]
        public async Task AttendanceKeepsDepartmentsAndTodaysEmployees()
        {
            var client = _app.Client("reporter");
            // An empty ParentKey adds a top-level department; the reply carries the new
            // department's key.
            var department = await client.Call("POST", "/api/attendance/addDepartment", new { Name = "RP dept", ParentKey = "" });
            var key = (string)department.Json["key"];
            // Renames the department found by that key.
            await client.Call("POST", "/api/attendance/setDepartment", new { Key = key, Value = "RP dept 2" });
            Assert.Contains((await client.Call("POST", "/api/attendance/allDepartment")).Json, x => (string)x["key"] == key && (string)x["name"] == "RP dept 2");
            // An empty name is refused.
            Assert.Equal("部门名称无效。", (string)(await client.Call("POST", "/api/attendance/addDepartment", new { Name = "" })).Json["msg"]);

            // The shift type 7 that the employee below refers to.
            Exec(Config.MesMain(), "insert into df_shift_type (shift_type, descriptions, active_flag, shift_time, is_nextday) values (7, 'RP day', 1, '08:00', 1)");
            // The department is written directly so the employee can be matched by its Code RPL.
            Exec(Config.MesMain(), "insert into AttendanceDepartment ([Key], Flag, Name, Code) values ('rp-line', 1, 'RP line', 'RPL')");
            var employee = new { Name = "RP worker", ID = "RP-E1", DepartmentCode = "RPL", ShiftType = "7" };
            // The reply resolves DepartmentCode RPL to that department's name.
            Assert.Equal("RP line", (string)(await client.Call("POST", "/api/attendance/addEmployee", employee)).Json["departmentDesc"]);
            // create_user holds the name of the client that added the employee.
            Assert.Contains((await client.Call("POST", "/api/attendance/allEmployee")).Json, x => (string)x["id"] == "RP-E1" && (string)x["create_user"] == "reporter");
            // Adding the same ID again is refused with a message that names it.
            Assert.Equal("工号 RP-E1 已被使用。", (string)(await client.Call("POST", "/api/attendance/addEmployee", employee)).Json["msg"]);
        }

        [Fact]
        public async Task ErpPushesMaterialsOrdersAndWorkOrders()
        {
            var client = _app.Client("erp");
            // The ERP endpoints take form fields rather than JSON; this helper posts them
            // form-encoded and parses the JSON reply.
            async Task<JToken> Form(string path, params (string, string)[] fields) =>
                JToken.Parse(await (await client.PostAsync(path, new FormUrlEncodedContent(fields.Select(f => new KeyValuePair<string, string>(f.Item1, f.Item2))))).Content.ReadAsStringAsync());

            // A material of type MODULE is stored as a product in config_products, and the reply
            // echoes its code.
            Assert.Equal("RP-MOD", (string)(await Form("/api/ERPToMES/addMaterial", ("MaterialCode", "RP-MOD"), ("MaterialDesc", "module"), ("MaterialType", "MODULE")))["data"]);
            Assert.Equal("RP-MOD", Scalar(Config.MesMain(), "select product_code from config_products where product_code = @c", "@c", "RP-MOD"));
            // Order RP-SO allows 100 modules in total for product RP-MOD.
            Assert.Equal(1, (int)(await Form("/api/ERPToMES/addOrderData", ("ProductCode", "RP-MOD"), ("SaleOrder", "RP-SO"), ("UserName", "erp"), ("TotalNum", "100"), ("BeginTime", "2026-01-01"), ("EndTime", "2026-12-31"), ("PowerGear", "400")))["status"]);

            // The first work order takes 60 of the order's 100.
            var first = await Form("/api/ERPToMES/AddWorkOrder", ("WorkOrder", "RP-WO-A"), ("AreaCode", "A1"), ("WorkOrderType", "N"), ("SaleOrder", "RP-SO"), ("PlanQty", "60"));
            Assert.Equal("RP-WO-A", (string)first["data"]);
            // The work order takes its product code from the sales order, since the form gives
            // none.
            Assert.Equal("RP-MOD", Scalar(Config.MesMain(), "select product_code from New_WorkOrder_info where workorder = @w", "@w", "RP-WO-A"));
            // Another 60 would make 120, more than the order's total of 100, so this one is
            // refused.
            var over = await Form("/api/ERPToMES/AddWorkOrder", ("WorkOrder", "RP-WO-B"), ("AreaCode", "A1"), ("WorkOrderType", "N"), ("SaleOrder", "RP-SO"), ("PlanQty", "60"));
            Assert.Equal("数量超过订单总数，无法新增", (string)over["msg"]);

            // Repeating the WorkOrder field sends two orders: RP-WO-A exists and RP-WO-X does not.
            var deleted = await Form("/api/ERPToMES/DelWorkOrder", ("WorkOrder", "RP-WO-A"), ("WorkOrder", "RP-WO-X"));
            Assert.Equal("【工单：【RP-WO-X】】工单不存在，无法删除", (string)deleted["msg"]);
            // Although the reply names the missing order as an error, RP-WO-A has still been
            // deleted.
            Assert.Null(Scalar(Config.MesMain(), "select workorder from New_WorkOrder_info where workorder = @w", "@w", "RP-WO-A"));
        }

        [Fact]
        public async Task OpenInterfaceChangesPalletStatusUnlessOneIsStillPacking()
        {
            // RP-P2 has status 0; the refusal below calls it a pallet still being packed.
            Exec(Config.MesMain(), "insert into pack_pallets (pallet_nbr, pallet_status) values ('RP-P1', 1), ('RP-P2', 0)");
            var client = _app.Client("outside");
            Assert.Equal(1, (int)(await client.Call("POST", "/api/open/changePalletStatus", new { Status = 3, Pallets = new[] { "RP-P1" } })).Json["status"]);
            Assert.Equal("3", Scalar(Config.MesMain(), "select pallet_status from pack_pallets where pallet_nbr = @p", "@p", "RP-P1"));

            // The request contains the packing pallet RP-P2, so it is refused as a whole.
            var packing = await client.Call("POST", "/api/open/changePalletStatus", new { Status = 5, Pallets = new[] { "RP-P1", "RP-P2" } });
            Assert.Equal("存在包装中托盘:【RP-P2】，无法修改状态", (string)packing.Json["msg"]);
            // RP-P1 keeps status 3 from the first call: the refused request changed none of its
            // pallets.
            Assert.Equal("3", Scalar(Config.MesMain(), "select pallet_status from pack_pallets where pallet_nbr = @p", "@p", "RP-P1"));
        }
    }
}
