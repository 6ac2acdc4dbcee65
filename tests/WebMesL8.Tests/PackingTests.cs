/*
 * Integration tests drive the packing, grading, container, corner-protector and lot-replacement
 * endpoints over HTTP through the shared TestApp, then read the databases back to check what the
 * server wrote. Each test first seeds rows straight into the main, level-2 or level-4 databases
 * through the small insert helpers, then calls the endpoints with a named client, and finally
 * asserts on both the JSON reply and the stored rows. Seeded keys carry a per-test prefix, and
 * option and group ids are spaced apart, so tests sharing one database don't read each other's
 * rows. The nested PartnerProfile class runs alone because it switches a system-wide profile
 * variable for its run.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.SqlClient;
using System.Linq;
using System.Net.Http;
using System.Threading.Tasks;
using Apewer.Source;
using Newtonsoft.Json.Linq;
using WebMes_L8;
using Xunit;

namespace WebMesL8.Tests
{
    /// <summary>Packing, closets and warehouse transfers: the data each test makes carries its own prefix.</summary>
    public class PackingTests
    {
        /// <summary>
        /// One app instance is shared by every test here; Client(name) is asserted later to act as
        /// that user, because box_replace_log records the username 'replacer'.
        /// </summary>
        private readonly TestApp _app = TestApp.Shared;
        /// <summary>
        /// Fixed timestamp written into every create, visit and plan column, so seeded rows don't
        /// depend on the clock; pallet and certificate numbers are still built from DateTime.Now in
        /// the assertions.
        /// </summary>
        const string Now = "2026-01-05 08:00:00.000";

        static void Ins(SqlClient db, string table, object row)
        {
            var props = row.GetType().GetProperties();
            var sql = $"insert into {table} ({string.Join(", ", props.Select(p => "[" + p.Name + "]"))}) values ({string.Join(", ", props.Select(p => "@" + p.Name))})";
            var result = db.Execute(sql, props.Select(p => (IDataParameter)new SqlParameter("@" + p.Name, p.GetValue(row) ?? DBNull.Value)).ToArray());
            Assert.True(result.Success, result.Message);
        }

        /// <summary>
        /// Runs raw SQL for seeds an anonymous object can't express, such as multi-row inserts,
        /// conditional inserts and updates, and fails the test on any error.
        /// </summary>
        static void Exec(SqlClient db, string sql)
        {
            var result = db.Execute(sql);
            Assert.True(result.Success, result.Message);
        }

        /// <summary>
        /// Used only for one-cell selects such as count(*) or a single column of a single row; the
        /// counts are passed through Convert.ToInt64 before comparison with long literals.
        /// </summary>
        static object Scalar(SqlClient db, string sql) => db.Query(sql).Value();

        /// <summary>A work order of customer cust with power gears 440-460 (450) and current gears 9-10 (I1) under option ids id, id+1.</summary>
        static void WorkOrder(string wo, string cust, string product, int id)
        {
            // Everything except the customer goes into the main database; the customer row lives
            // in the level-4 database. The power gear "450" (440 to 460) is the option under id,
            // and the current gear "I1" (9 to 10) is the option under id+1, tied back to gear 450
            // through ManagerData.
            using (var db = Config.MesMain())
            {
                Ins(db, "wo_mfg", new { workorder = wo, product_code = product, customer = cust, wo_status = "O", plan_qty = 10, target_qty = 10, warnning_qty = 9, sn_qty = 0, pack_qty = 2, create_date = Now, plan_date = Now, seriallength = 0, power_grade_group_id = id });
                Ins(db, "WoSettingOption", new { Id = id, Type = "NormalPowerGear", Value = "≤Pmax<" });
                Ins(db, "WoSettingOption", new { Id = id + 1, Type = "NormalCurrentGear", Value = "≤IPM<" });
                Ins(db, "NormalGear", new { WorkOrder = wo, Gear = "450", Min = 440, Max = 460, OptionId = id, Type = "NormalPowerGear", CreateTime = Now });
                Ins(db, "NormalGear", new { WorkOrder = wo, Gear = "I1", Min = 9, Max = 10, OptionId = id + 1, Type = "NormalCurrentGear", CreateTime = Now, ManagerData = "450" });
            }
            // Because id and id+1 are both taken, callers space their ids (1201, 1211, 1231, 3501)
            // so no two work orders share an option row.
            using (var db = Config.MesLevel4())
                Ins(db, "customers", new { cust_id = cust, cust_desc = cust, active_flag = 1 });
        }

        /// <summary>
        /// Seeds a good module in two places: its status row in the main database and one IV
        /// measurement in the level-2 database. The fixed ipm of 9.5 lies inside the 9 to 10 range
        /// of current gear I1, so any pmax between 440 and 460 lands in gear 450 with current grade
        /// I1. finalGrade defaults to "A", which is what the contract-pack refusal test later
        /// checks is left unchanged.
        /// </summary>
        static void Module(string serial, string wo, string product, decimal pmax, string finalGrade = "A")
        {
            using (var db = Config.MesMain())
                Ins(db, "assembly_status", new { serial_nbr = serial, workorder = wo, ex_workorder = wo, product_code = product, serial_status = "G", final_grade = finalGrade, exterior_grade = "1", el_grade = "1", process_idx = 3, create_date = Now, last_update = Now });
            using (var db = Config.MesLevel2())
                Ins(db, "iv", new { serial_nbr = serial, wks_id = "IV", wks_visit_date = Now, pmax, ipm = 9.5m, vpm = 41.2m, voc = 49.1m, isc = 10.1m });
        }

        /// <summary>
        /// Request body for the normal pack endpoint; AreaCode "NP" becomes the pallet-number
        /// prefix, and PackNum is the pallet capacity, so with the default of 2 the second module
        /// fills the pallet.
        /// </summary>
        static object NormalPack(string serial, int packNum = 2) => new { SerialCode = serial, WksId = "NP-WKS", ClassTime = "2026-01-05", ShiftType = "1", ProcessCode = "P100", TemplateCode = "T1", AreaCode = "NP", PackNum = packNum, PackModel = 1 };

        /// <summary>
        /// Trace: NP-1 (pmax 445) opens a pallet with count 1; NP-2 (pmax 452) shares work order
        /// and gear 450, so it joins the same pallet, which reaches the capacity of 2 and is sealed
        /// with status 1.
        /// </summary>
        [Fact]
        public async Task NormalPackFillsAPalletByWorkOrderAndPowerGradeAndSealsItWhenFull()
        {
            WorkOrder("WO-NP", "C-NP", "P-NP", 1201);
            Module("NP-1", "WO-NP", "P-NP", 445);
            Module("NP-2", "WO-NP", "P-NP", 452);
            var client = _app.Client("packer");

            var first = await client.Call("POST", "/api/pack/normalPack", NormalPack("NP-1"));
            Assert.Equal(1, (int)first.Json["status"]);
            var pallet = (string)first.Json["data"]["palletInfo"]["pallet_nbr"];
            // The expected number joins the area code, the current date as yyMMdd and A0001 for
            // the first pallet; the test computes the date the same way the server is expected to.
            Assert.Equal("NP" + DateTime.Now.ToString("yyMMdd") + "A0001", pallet);
            Assert.Equal(1, (int)first.Json["data"]["palletCount"]);

            var second = await client.Call("POST", "/api/pack/normalPack", NormalPack("NP-2"));
            Assert.Equal(pallet, (string)second.Json["data"]["palletInfo"]["pallet_nbr"]);
            Assert.Equal(1, (int)second.Json["data"]["palletInfo"]["pallet_status"]);
            Assert.Equal($"托盘【{pallet}】已满", (string)second.Json["data"]["msg"]);
            using (var db = Config.MesMain())
            {
                // The second module must hold sequence 2 on that pallet, and each pack must leave
                // one visit row of type 'P' at the station, hence the count of 2.
                Assert.Equal(2L, Convert.ToInt64(Scalar(db, $"select pack_seq from assembly_status where serial_nbr = 'NP-2' and pallet_nbr = '{pallet}'")));
                Assert.Equal(2L, Convert.ToInt64(Scalar(db, "select count(*) from trace_workstation_visit where wks_id = 'NP-WKS' and visit_type = 'P'")));
            }
            var serials = await client.Call("GET", "/api/pack/getSerialByPallet?pallet=" + pallet);
            // Both sides are sorted, so the test doesn't depend on the order the endpoint returns
            // serials in.
            Assert.Equal(new[] { "NP-1", "NP-2" }, serials.Json["data"].Select(x => (string)x["serial_nbr"]).OrderBy(x => x));

            // Packing an already packed module is refused with a message naming its pallet, and an
            // empty serial is refused before any lookup.
            var again = await client.Call("POST", "/api/pack/normalPack", NormalPack("NP-1"));
            Assert.Equal($"组件序列号【NP-1】已包装, 托盘号为:【{pallet}】", (string)again.Json["msg"]);
            var empty = await client.Call("POST", "/api/pack/normalPack", NormalPack(""));
            Assert.Equal("序列号不能为空", (string)empty.Json["msg"]);
        }

        [Fact]
        public async Task GradingPackPutsTheModulesOfOneGradeOnANewPalletUpToTheWorkOrdersTarget()
        {
            // The station's area_code "GP" becomes the pallet prefix. actual_qty is 8 against a
            // target_qty of 10, so the two modules graded here bring the work order exactly to its
            // target. The config_finalgrade row maps exterior and EL grade 1 to final grade "1",
            // which matches the modules' final_grade.
            using (var db = Config.MesMain())
            {
                Ins(db, "config_workstation", new { wks_id = "GP-WKS", wks_desc = "grading", process_code = "P100", area_code = "GP", active_flag = 1 });
                Ins(db, "wo_mfg", new { workorder = "WO-GP", product_code = "P-GP", customer = "C-GP", wo_status = "O", plan_qty = 10, target_qty = 10, actual_qty = 8, warnning_qty = 9, sn_qty = 0, pack_qty = 2, create_date = Now, plan_date = Now, seriallength = 0 });
                Ins(db, "config_finalgrade", new { customer = "C-GP", exterior_grade = "1", el_grade = "1", final_grade = "1" });
            }
            Module("GP-1", "WO-GP", "P-GP", 450.5m, "1");
            Module("GP-2", "WO-GP", "P-GP", 451.5m, "1");
            var client = _app.Client("packer");

            var graded = await client.Call("POST", "/api/pack/doGradingPack", new { WksId = "GP-WKS", SerialNbr = new[] { "GP-1", "GP-2" } });
            Assert.Equal(1, (int)graded.Json["status"]);
            var pallet = (string)graded.Json["data"]["pallet_nbr"];
            // Area code, current date as yyMMdd, then 10001, for the first pallet this station
            // makes.
            Assert.Equal("GP" + DateTime.Now.ToString("yyMMdd") + "10001", pallet);
            using (var db = Config.MesMain())
            {
                // The pallet records grade "1" and a quantity of 2; plt_pmax is asserted to be
                // 450.5, GP-1's pmax, while GP-2 keeps its own 451.5 as avg_pmax.
                var row = db.Query($"select grade, pallet_qty, plt_pmax from pack_pallets where pallet_nbr = '{pallet}'");
                Assert.Equal("1", row.Text(0, "grade"));
                Assert.Equal(2, row.Int32(0, "pallet_qty"));
                Assert.Equal(450.5m, Convert.ToDecimal(row.Value(0, "plt_pmax")));
                Assert.Equal(451.5m, Convert.ToDecimal(Scalar(db, "select avg_pmax from assembly_status where serial_nbr = 'GP-2'")));
                Assert.Equal("1", Scalar(db, $"select current_grade from assembly_status where serial_nbr = 'GP-1' and pallet_nbr = '{pallet}'"));
            }

            // An unknown station is refused by id before any module is touched.
            var unknown = await client.Call("POST", "/api/pack/doGradingPack", new { WksId = "GP-NONE", SerialNbr = new[] { "GP-1" } });
            Assert.Equal("Station number GP-NONE doesn't exist", (string)unknown.Json["msg"]);
        }

        [Fact]
        public async Task GradingPackGivesAnSlpModuleTheStandardGearOrElseTheApprovedGradeThatHoldsItsPower()
        {
            // The product's process_type_value "SLP" selects gear-based grading. The StandardGear
            // S600 covers 590 to 610, and the ApprovedGear S620 covers 615 to 625 and is also
            // named in approve_by of the final-grade rule.
            using (var db = Config.MesMain())
            {
                Ins(db, "config_workstation", new { wks_id = "H37c-GW", wks_desc = "grading", process_code = "P100", area_code = "H37cS", active_flag = 1 });
                Ins(db, "wo_mfg", new { workorder = "H37c-WS", product_code = "H37c-PS", customer = "H37c-CS", wo_status = "O", plan_qty = 10, target_qty = 10, warnning_qty = 9, sn_qty = 0, pack_qty = 2, create_date = Now, plan_date = Now, seriallength = 0 });
                Ins(db, "config_finalgrade", new { customer = "H37c-CS", exterior_grade = "1", el_grade = "1", final_grade = "1", product_code = "H37c-PS", approve_by = "S620" });
                Ins(db, "config_products", new { product_code = "H37c-PS", family_code = "F-H37c", process_type_value = "SLP", create_date = Now, last_update = Now });
                Ins(db, "NormalGear", new { WorkOrder = "H37c-WS", Gear = "S600", Min = 590, Max = 610, Type = "StandardGear", CreateTime = Now });
                Ins(db, "NormalGear", new { WorkOrder = "H37c-WS", Gear = "S620", Min = 615, Max = 625, Type = "ApprovedGear", CreateTime = Now });
            }
            Module("H37c-G1", "H37c-WS", "H37c-PS", 600, "1");
            Module("H37c-G2", "H37c-WS", "H37c-PS", 620, "1");
            var client = _app.Client("packer");

            // Each module is graded in its own call: G1 at 600 falls in S600; G2 at 620 is outside
            // the standard range but inside S620, so it takes the approved grade.
            foreach (var serial in new[] { "H37c-G1", "H37c-G2" })
                Assert.Equal(1, (int)(await client.Call("POST", "/api/pack/doGradingPack", new { WksId = "H37c-GW", SerialNbr = new[] { serial } })).Json["status"]);
            using (var db = Config.MesMain())
            {
                Assert.Equal("S600", Scalar(db, "select final_grade from assembly_status where serial_nbr = 'H37c-G1'"));
                Assert.Equal("S620", Scalar(db, "select final_grade from assembly_status where serial_nbr = 'H37c-G2'"));
            }
        }

        [Fact]
        public async Task GradingPackTakesEachModulesMaterialFromAnEBinThatHoldsEnough()
        {
            // The pack rule sits on station H37c-MW, the one where both modules have a 'P' visit,
            // and requires an E_BIN of type BOX. The work order needs 1 BOX per module. Bin 37001
            // starts with fifo_nbr 5 and is addressed by its attr_valuecode "H37c-EB", which the
            // request passes as PalletNbr.
            using (var db = Config.MesMain())
            {
                Ins(db, "config_workstation", new { wks_id = "H37c-MG", wks_desc = "grading", process_code = "P100", area_code = "H37cM", active_flag = 1 });
                Ins(db, "wo_mfg", new { workorder = "H37c-WM", product_code = "H37c-PM", customer = "H37c-CM", wo_status = "O", plan_qty = 10, target_qty = 10, warnning_qty = 9, sn_qty = 0, pack_qty = 2, create_date = Now, plan_date = Now, seriallength = 0 });
                Ins(db, "config_finalgrade", new { customer = "H37c-CM", exterior_grade = "1", el_grade = "1", final_grade = "1" });
                Ins(db, "config_pack_rule", new { wks_id = "H37c-MW", pack_qty = 2, packrule = "E_BIN BOX" });
                Ins(db, "WoPackCondition", new { WorkOrder = "H37c-WM", PartNeeded = "BOX", Qty = 1 });
                Ins(db, "config_mat_cell_attr", new { lot_nbr = "H37c-LOT", part_nbr = "H37c-PN", attr_code = "E_BIN", attr_value = "BOX", attr_valuecode = "H37c-EB", ebin_id = 37001, fifo_nbr = 5, ebin_used = 0 });
                foreach (var s in new[] { "H37c-M1", "H37c-M2" })
                    Ins(db, "trace_workstation_visit", new { serial_nbr = s, wks_id = "H37c-MW", wks_visit_date = Now, visit_type = "P" });
            }
            Module("H37c-M1", "H37c-WM", "H37c-PM", 451, "1");
            Module("H37c-M2", "H37c-WM", "H37c-PM", 452, "1");

            var graded = await _app.Client("packer").Call("POST", "/api/pack/doGradingPack", new { WksId = "H37c-MG", SerialNbr = new[] { "H37c-M1", "H37c-M2" }, PalletNbr = "H37c-EB" });
            // The raw reply text is the assertion message, so a refusal shows the server's reason.
            Assert.True(1 == (int)graded.Json["status"], graded.Text);
            using (var db = Config.MesMain())
            {
                // Two modules at 1 each: fifo_nbr goes 5 - 2 = 3, ebin_used stays 0, and one log
                // row with usenumber 1 is written per module against the work order and lot.
                var bin = db.Query("select fifo_nbr, ebin_used from config_mat_cell_attr where ebin_id = 37001");
                Assert.Equal(3, bin.Int32(0, "fifo_nbr"));
                Assert.Equal(0, bin.Int32(0, "ebin_used"));
                Assert.Equal(2L, Convert.ToInt64(Scalar(db, "select count(*) from config_mat_cell_attr_log where orderid = 'H37c-WM' and Pata = 'H37c-LOT' and usenumber = 1")));
            }
        }

        [Fact]
        public async Task CheckRefusesEmptyInputAndAPalletWithoutPartnerRecord()
        {
            // Both check endpoints refuse empty input before looking anything up: an empty QR
            // code, and an empty pallet list.
            var client = _app.Client("checker");
            Assert.Equal("二维码信息为空", (string)(await client.Call("POST", "/api/qrcodecheck/getpallet", new { qrCode = "" })).Json["msg"]);
            Assert.Equal("未获取到有效托盘号", (string)(await client.Call("POST", "/api/qrcode/confirmpallet", new { palletNbrs = new string[0] })).Json["msg"]);
            // The shipped profile has no partner (foundry) database, so confirming fails for the named pallet.
            Assert.Equal("托盘：CK-P1检验失败", (string)(await client.Call("POST", "/api/qrcode/confirmpallet", new { palletNbrs = new[] { "CK-P1" } })).Json["msg"]);
        }

        /// <summary>
        /// The fixed-pallet endpoint takes a multipart form rather than JSON, so this sends the
        /// form fields directly. Every call targets pallet FIX-CP with PackCloseNum 2 as the
        /// sealing size. The reply is wrapped like the client's replies; JToken.Parse throws if the
        /// body isn't JSON, which fails the test.
        /// </summary>
        static async Task<Reply> FixedPack(HttpClient client, string serial, string wks)
        {
            var form = new MultipartFormDataContent
            {
                { new StringContent(serial), "serial_nbr" }, { new StringContent(wks), "v_wks" }, { new StringContent("1"), "v_shift_type" },
                { new StringContent("FIX-CP"), "pallet_nbr" }, { new StringContent("2"), "PackCloseNum" }, { new StringContent("day"), "ClassTypeName" },
            };
            var response = await client.PostAsync("/api/fixedPallet/pack", form);
            var text = await response.Content.ReadAsStringAsync();
            return new Reply { Status = response.StatusCode, Text = text, Json = JToken.Parse(text) };
        }

        [Fact]
        public async Task ContractPackGradesTheModulesAndFillsTheNamedPallet()
        {
            // Beyond the basic work order, contract packing needs the work-order info row, the
            // process group 1211 with its pack process, the power group (whose current_var is IPM)
            // and a final-grade rule that maps grades 1/1 to "A".
            WorkOrder("WO-CP", "C-CP", "P-CP", 1211);
            using (var db = Config.MesMain())
            {
                Ins(db, "New_WorkOrder_info", new { workorder = "WO-CP", ProcessGroupId = "1211", plan_qty = 10, target_qty = 10, warnning_qty = 9, FinalOperatingTime = Now });
                Ins(db, "config_process", new { process_group_id = 1211, process_code = "PK12", process_idx = 4 });
                Ins(db, "df_processes", new { process_code = "PK12", descriptions = "Pack 12" });
                Ins(db, "config_power_group", new { power_grade_group_id = 1211, descriptions = "CP", current_var = "IPM" });
                Ins(db, "config_finalgrade", new { customer = "C-CP", exterior_grade = "1", el_grade = "1", final_grade = "A" });
                Ins(db, "config_products", new { product_code = "P-CP", family_code = "F-CP", process_group_id = 1211, create_date = Now, last_update = Now });
            }
            Module("CP-1", "WO-CP", "P-CP", 451);
            Module("CP-2", "WO-CP", "P-CP", 452);
            var client = _app.Client("packer");
            // The pack rule for CP-WKS is created through the API: pallets must share work order
            // and power gear and hold 2 modules.
            Assert.Equal(1, (int)(await client.Call("POST", "/api/config/packrule", new { wks_id = "CP-WKS", check_wo = "Y", check_power = "Y", pack_qty = 2 })).Json["status"]);

            // The first module starts FIX-CP without printing; the second reaches PackCloseNum 2,
            // so isPrint turns true and the pallet is sealed with status 1.
            var first = await FixedPack(client, "CP-1", "CP-WKS");
            Assert.Equal(1, (int)first.Json["status"]);
            Assert.Equal("FIX-CP", (string)first.Json["data"]["packNbr"]);
            Assert.False((bool)first.Json["data"]["isPrint"]);
            var second = await FixedPack(client, "CP-2", "CP-WKS");
            Assert.True((bool)second.Json["data"]["isPrint"]);
            using (var db = Config.MesMain())
            {
                var pallet = db.Query("select pallet_qty, pallet_status, packrule_string from pack_pallets where pallet_nbr = 'FIX-CP'");
                Assert.Equal(2, pallet.Int32(0, "pallet_qty"));
                Assert.Equal(1, pallet.Int32(0, "pallet_status"));
                // The rule string records the values the rule checks: the work order and power
                // gear 450; current grade I1 follows from ipm 9.5.
                Assert.Equal("@工单号:WO-CP@功率档:450", pallet.Text(0, "packrule_string"));
                Assert.Equal("I1", Scalar(db, "select current_grade from assembly_status where serial_nbr = 'CP-2'"));
            }
            var modules = await client.Call("POST", "/api/palletinfo/get?pallet_nbr=FIX-CP");
            // Not sorted, so this asserts that modules come back in packing order.
            Assert.Equal(new[] { "CP-1", "CP-2" }, modules.Json["data"].Select(x => (string)x["serial_nbr"]));

            // CP-9 has no assembly_status row, so it is refused as never having had a serial
            // issued.
            var unknown = await FixedPack(client, "CP-9", "CP-WKS");
            Assert.Equal("序列号：【CP-9】，未生码", (string)unknown.Json["msg"]);
        }

        [Fact]
        public async Task ContractPackRefusesAModuleWhoseGradesHaveNoFinalGrade()
        {
            WorkOrder("WO-CF", "C-CF", "P-CF", 1231);
            using (var db = Config.MesMain())
            {
                // Same setup as the contract-pack test except that no config_finalgrade row exists
                // for customer C-CF.
                Ins(db, "New_WorkOrder_info", new { workorder = "WO-CF", ProcessGroupId = "1231", plan_qty = 10, target_qty = 10, warnning_qty = 9, FinalOperatingTime = Now });
                Ins(db, "config_process", new { process_group_id = 1231, process_code = "PK13", process_idx = 4 });
                Ins(db, "df_processes", new { process_code = "PK13", descriptions = "Pack 13" });
                Ins(db, "config_power_group", new { power_grade_group_id = 1231, descriptions = "CF", current_var = "IPM" });
                Ins(db, "config_products", new { product_code = "P-CF", family_code = "F-CF", process_group_id = 1231, create_date = Now, last_update = Now });
            }
            Module("CF-1", "WO-CF", "P-CF", 451);
            var client = _app.Client("packer");
            Assert.Equal(1, (int)(await client.Call("POST", "/api/config/packrule", new { wks_id = "CF-WKS", check_wo = "Y", check_power = "Y", pack_qty = 2 })).Json["status"]);

            // With no rule to map CF-1's grades to a final grade, packing is refused, and the
            // module keeps the "A" that Module wrote.
            var pack = await FixedPack(client, "CF-1", "CF-WKS");
            Assert.Equal("组件【CF-1】找不到等级关系，请检查配置!!", (string)pack.Json["msg"]);
            using (var db = Config.MesMain())
                Assert.Equal("A", Scalar(db, "select final_grade from assembly_status where serial_nbr = 'CF-1'"));
        }

        [Fact]
        public async Task ClosetInTakesWarehousedPalletsIntoOneContainer()
        {
            // Both pallets start sealed (pallet_status 1), which the warehousing endpoint
            // requires.
            using (var db = Config.MesMain())
                foreach (var p in new[] { "CL-P1", "CL-P2" })
                    Ins(db, "pack_pallets", new { pallet_nbr = p, wks_id = "CL-WKS", pallet_qty = 2, pack_date = Now, product_code = "P-CL", workorder = "WO-CL", power_grade = 450, final_grade = "A", pallet_status = 1 });
            var client = _app.Client("closer");

            foreach (var p in new[] { "CL-P1", "CL-P2" })
                Assert.Equal("入库成功", (string)(await client.Call("POST", "/api/deliver/warehousing", new { PalletNbr = p })).Json["msg"]);
            // Pallets are passed as one newline-separated string; the trailing newline must not
            // add an empty pallet. v_prefix_string is used as the container number as given, and
            // closedNum 2 seals the container with both pallets, moving them to status 3.
            var packed = await client.Call("POST", "/api/containers/pack", new { palletNbr = "CL-P1\nCL-P2\n", ruleString = "power_check", closedNum = 2, shift_type = "1", v_prefix_string = "CT-CL", customerName = "Cust" });
            Assert.Equal(1, (int)packed.Json["status"]);
            Assert.Equal("CT-CL", (string)packed.Json["data"]["container_nbr"]);
            using (var db = Config.MesMain())
            {
                var container = db.Query("select pack_qty, container_status, power_grade from pack_containers where container_nbr = 'CT-CL'");
                Assert.Equal(2, container.Int32(0, "pack_qty"));
                Assert.Equal(1, container.Int32(0, "container_status"));
                Assert.Equal(2L, Convert.ToInt64(Scalar(db, "select count(*) from pack_pallets where container_nbr = 'CT-CL' and pallet_status = 3")));
            }

            // A pallet that has already moved past sealed is refused a second time.
            var again = await client.Call("POST", "/api/deliver/warehousing", new { PalletNbr = "CL-P1" });
            Assert.Equal("托盘当前状态为已入库，只有已封箱托盘才能入库！", (string)again.Json["msg"]);
        }

        [Fact]
        public async Task SearchPackAndCornerInfoCheckTheLineSettingAndTheSerial()
        {
            // One protector setting for line SP-L1 with a MaxCount of 2.
            using (var db = Config.MesMain())
                Ins(db, "PackProtectorSetting", new { Id = 1221, MaxCount = 2, Position = 1, Place = 1, IsPack = 1, Line = "SP-L1" });
            var client = _app.Client("corner");

            // The wrapping endpoint checks in order: a Line parameter is present, the line has a
            // setting, and the serial exists in MES; SP-1 was never seeded, so the third check
            // fails.
            Assert.Equal("参数异常,请传入参数：Line", (string)(await client.Call("POST", "/mes/machine/wrapping", new { SerialNum = "SP-1", Line = "" })).Json["msg"]);
            Assert.Equal("请先设置配置", (string)(await client.Call("POST", "/mes/machine/wrapping", new { SerialNum = "SP-1", Line = "SP-NONE" })).Json["msg"]);
            Assert.Equal("序列号[SP-1]在MES中不存在", (string)(await client.Call("POST", "/mes/machine/wrapping", new { SerialNum = "SP-1", Line = "SP-L1" })).Json["msg"]);

            // The corner endpoint checks the serial first and then the line's setting.
            Assert.Equal("序列号为空，请重新扫描", (string)(await client.Call("POST", "/api/corner/getpackinfocorner", new { SerialNum = "", Line = "SP-L1" })).Json["msg"]);
            Assert.Equal("请先配置线别：【SP-NONE】对应的包护角配置", (string)(await client.Call("POST", "/api/corner/getpackinfocorner", new { SerialNum = "SP-1", Line = "SP-NONE" })).Json["msg"]);
            Assert.Equal(1, (int)(await client.Call("GET", "/api/corner/GetLinesList?areaCode=SP")).Json["status"]);
        }

        [Fact]
        public async Task BoxReplaceMovesTheCellTracesToTheNewLotAndLogsIt()
        {
            using (var db = Config.MesMain())
            {
                // Both modules carry a CELL trace to lot OLD-BR. The new lot NEW-BR belongs to the
                // same part and work order, and master_part in level 4 marks the part as CELL.
                foreach (var s in new[] { "BR-1", "BR-2" })
                {
                    Ins(db, "assembly_status", new { serial_nbr = s, workorder = "WO-BR", serial_status = "G", create_date = Now, last_update = Now });
                    Ins(db, "trace_componnet_lot", new { serial_nbr = s, wks_id = "M10", wks_visit_date = Now, part_type = "CELL", part_nbr = "CP-BR", lot_nbr = "OLD-BR" });
                }
                Ins(db, "pack_material_lot", new { lot_nbr = "NEW-BR", part_nbr = "CP-BR", workorder = "WO-BR" });
            }
            using (var db = Config.MesLevel4())
                Ins(db, "master_part", new { bom_part_nbr = "CP-BR", part_type = "CELL", active_flag = 1 });
            var client = _app.Client("replacer");

            // Serials may be separated by commas or spaces; BR-9 has no row, so it is listed under
            // notFound instead of failing the query.
            var query = await client.Call("POST", "/api/boxReplace/query", new { SerialNbrs = "BR-1,BR-2 BR-9" });
            Assert.Equal(new[] { "OLD-BR", "OLD-BR" }, query.Json["data"]["list"].Select(x => (string)x["lotNbr"]));
            Assert.Equal(new[] { "BR-9" }, query.Json["data"]["notFound"].Select(x => (string)x));

            // Here the separator is a newline. Each of the two traces is moved to NEW-BR and
            // logged with the old lot, the new lot and the calling user.
            var replaced = await client.Call("POST", "/api/boxReplace/replace", new { SerialNbrs = "BR-1\nBR-2", NewLotNbr = "NEW-BR" });
            Assert.Equal(2, (int)replaced.Json["data"]["replaceCount"]);
            using (var db = Config.MesMain())
            {
                Assert.Equal(2L, Convert.ToInt64(Scalar(db, "select count(*) from trace_componnet_lot where part_nbr = 'CP-BR' and lot_nbr = 'NEW-BR'")));
                Assert.Equal(2L, Convert.ToInt64(Scalar(db, "select count(*) from box_replace_log where old_lot_nbr = 'OLD-BR' and new_lot_nbr = 'NEW-BR' and username = 'replacer'")));
            }
            // A lot made only of whitespace counts as empty.
            Assert.Equal("新箱号不能为空", (string)(await client.Call("POST", "/api/boxReplace/replace", new { SerialNbrs = "BR-1", NewLotNbr = " " })).Json["msg"]);
        }

        [Fact]
        public async Task SubLotReplaceMovesTheLotToAnOriginBatchOfTheSameWorkOrderAndType()
        {
            using (var db = Config.MesMain())
            {
                // SL-LOT starts on batch OB-OLD; OB-SL is an origin batch of the same work order
                // and part, so it is a valid target.
                Ins(db, "pack_material_lot", new { lot_nbr = "SL-LOT", part_nbr = "CP-SL", workorder = "WO-SL", orig_batch_nbr = "OB-OLD", lot_qty_remaining = 10 });
                Ins(db, "batches_OriginBatches", new { workorder = "WO-SL", part_nbr = "CP-SL", orig_batch_nbr = "OB-SL" });
            }
            using (var db = Config.MesLevel4())
                Ins(db, "master_part", new { bom_part_nbr = "CP-SL", part_type = "CELL", active_flag = 1 });
            var client = _app.Client("replacer");

            // A lot with no row is reported under notFound.
            var query = await client.Call("POST", "/api/subLotReplace/query", new { LotNbrs = "SL-LOT,SL-NONE" });
            Assert.Equal("OB-OLD", (string)query.Json["data"]["list"][0]["origBatchNbr"]);
            Assert.Equal("SL-NONE", (string)query.Json["data"]["notFound"][0]);

            // A target batch that doesn't exist is refused, and the lot keeps OB-OLD until the
            // valid replace below.
            Assert.Equal("托号不存在", (string)(await client.Call("POST", "/api/subLotReplace/replace", new { LotNbrs = "SL-LOT", NewOrigBatchNbr = "OB-NONE" })).Json["msg"]);
            var replaced = await client.Call("POST", "/api/subLotReplace/replace", new { LotNbrs = "SL-LOT", NewOrigBatchNbr = "OB-SL" });
            Assert.Equal(1, (int)replaced.Json["data"]["replaceCount"]);
            using (var db = Config.MesMain())
                Assert.Equal("OB-SL", Scalar(db, "select orig_batch_nbr from pack_material_lot where lot_nbr = 'SL-LOT'"));
        }

        [Fact]
        public async Task SpellContainerPutsWarehousedPalletsIntoTheNamedContainer()
        {
            using (var db = Config.MesMain())
            {
                // A pack rule for PG001 that checks product only. Both pallets start at status 3,
                // the state the closet test leaves pallets in after warehousing.
                Ins(db, "config_pack_rule", new { wks_id = "PG001", pack_qty = 2, IsWoFrist = 0, check_product = "Y", check_wo = "N", check_power = "N", check_current = "N", check_grade = "N" });
                foreach (var p in new[] { "SC-P1", "SC-P2" })
                    Ins(db, "pack_pallets", new { pallet_nbr = p, wks_id = "SC-WKS", pallet_qty = 2, pack_date = Now, product_code = "P-SC", workorder = "WO-SC", power_grade = 450, final_grade = "A", pallet_status = 3 });
            }
            // Both pallets share product P-SC, so they fit RuleString "product". The container
            // SC-C1 is closed with status 1, and both pallets move to status 4.
            var reply = await _app.Client("speller").Call("POST", "/api/containers/SpellContainer", new { PalletList = "SC-P1\nSC-P2", ContainerNbr = "SC-C1", RuleString = "product", ContainerNum = 2 });
            Assert.True(1 == (int)reply.Json["status"], reply.Text);
            using (var db = Config.MesMain())
            {
                Assert.Equal(1L, Convert.ToInt64(Scalar(db, "select container_status from pack_containers where container_nbr = 'SC-C1'")));
                Assert.Equal(2L, Convert.ToInt64(Scalar(db, "select count(*) from pack_pallets where pallet_nbr in ('SC-P1', 'SC-P2') and pallet_status = 4")));
            }
        }

        [Fact]
        public async Task AModuleOfCustomerJkIsGradedFromItsPowerGroupWhenItReplacesAPackedOne()
        {
            // H35c-O1 is packed on pallet H35c-PL with grade 450/I1; H35c-N1 has the same
            // measurements and no grade yet.
            WorkOrder("H35c-WO", "JK", "H35c-PC", 3501);
            Module("H35c-O1", "H35c-WO", "H35c-PC", 450);
            Module("H35c-N1", "H35c-WO", "H35c-PC", 450);
            using (var db = Config.MesMain())
            {
                Ins(db, "New_WorkOrder_info", new { workorder = "H35c-WO", ProcessGroupId = "3501" });
                Ins(db, "config_process", new { process_group_id = 3501, process_code = "P100", process_idx = 4 });
                // P100 may already exist from another test on the shared database, so it is
                // inserted only when missing.
                Exec(db, "insert into df_processes (process_code, descriptions) select 'P100', 'P100' where not exists (select 1 from df_processes where process_code = 'P100')");
                Ins(db, "config_power_group", new { power_grade_group_id = 3501, descriptions = "JK", current_var = "IPM" });
                // Power group 3501 defines grade 450 as 440 to 460 and its current grade I1 as 9
                // to 10. N1's pmax of 450 and ipm of 9.5 fall in both ranges, so the replacement
                // gets I1.
                Ins(db, "config_power", new { power_grade_group_id = 3501, power_grade = 450, lower_power = 440, upper_power = 460 });
                Ins(db, "config_power_current", new { power_grade_group_id = 3501, power_grade = 450, current_grade = "I1", lower_current = 9, upper_current = 10 });
                Ins(db, "config_finalgrade", new { customer = "JK", exterior_grade = "1", el_grade = "1", final_grade = "A" });
                Ins(db, "pack_pallets", new { pallet_nbr = "H35c-PL", pallet_status = 1 });
                Exec(db, "update assembly_status set pallet_nbr = 'H35c-PL', power_grade = 450, current_grade = 'I1' where serial_nbr = 'H35c-O1'");
                // Both serials need an assembly_basis row for the replace to proceed.
                Exec(db, "insert into assembly_basis (serial_nbr) values ('H35c-O1'), ('H35c-N1')");
            }
            var reply = await _app.Client("packer").Call("POST", "/api/serial/moduleReplace", new { serial_original = "H35c-O1", serial_new = "H35c-N1", configPackRule = "check_power" });
            Assert.True(1 == (int)reply.Json["status"], reply.Text);
            using (var db = Config.MesMain())
                Assert.Equal("I1", Scalar(db, "select current_grade from assembly_status where serial_nbr = 'H35c-N1'"));
        }

        [Fact]
        public async Task ACornerScanOfAnUnknownSerialLeavesNoCornerRecord()
        {
            // Two settings for the same line, at places 1 and 2.
            using (var db = Config.MesMain())
                Exec(db, "insert into PackProtectorSetting (Id, MaxCount, Position, Place, IsPack, Line) values (3501, 3, 0, 1, 1, 'H35c-L'), (3502, 3, 0, 2, 1, 'H35c-L')");
            var client = _app.Client("packer");
            // The scan is run twice, and both times it must fail in the same way; a corner record
            // left by the first scan would make the second answer differently.
            for (var i = 0; i < 2; i++)
                Assert.Equal("序列号【H35c-S404】基本信息获取失败", (string)(await client.Call("POST", "/api/corner/getpackinfocorner", new { SerialNum = "H35c-S404", Line = "H35c-L" })).Json["msg"]);
        }

        /// <summary>Under the partner (foundry) profile, which the test sets for its run: no other test runs alongside.</summary>
        [Collection("PartnerProfile")]
        public class PartnerProfile
        {
            [Fact]
            public async Task ConfirmingTwoPalletsGivesThemConsecutiveCertificateNumbers()
            {
                // WithSysVars sets the profile only while the delegate runs, so every call inside
                // it uses the partner database.
                var app = TestApp.Shared;
                await app.WithSysVars(new Dictionary<string, string> { ["profile"] = "测试_DRAVAFEN" }, async () =>
                {
                    // Initialize must come before DravafenSource is used. The service is disposed
                    // before the HTTP call, so the seeded pallet rows are only read back by the
                    // endpoint.
                    using (var service = new WebMes_L8.Application.Services.Service.DravafenService())
                    {
                        service.Initialize();
                        foreach (var pallet in new[] { "DV-P1", "DV-P2" })
                            Ins(service.DravafenSource, "dravafen_pallet", new { _key = pallet, _flag = 1, box_id_s = pallet, type_code = "DV", base_area = "X" });
                    }
                    var reply = await app.Client("checker").Call("POST", "/api/qrcode/confirmpallet", new { palletNbrs = new[] { "DV-P1", "DV-P2" } });
                    // Certificate numbers are LRDVX, the current date as yyyyMMdd and a four-digit
                    // counter; two pallets confirmed in one call get 0001 and 0002 in request
                    // order.
                    var prefix = "LRDVX" + DateTime.Now.ToString("yyyyMMdd");
                    // Checking for an array first means a refusal reply shows its text instead of
                    // failing inside Select.
                    Assert.True(reply.Json["data"] is JArray, reply.Text);
                    Assert.Equal(new[] { prefix + "0001", prefix + "0002" }, reply.Json["data"].Select(x => (string)x["g_no_s"]).ToArray());
                });
            }
        }
    }

    /// <summary>
    /// xUnit runs no test of this collection in parallel with any other test, so the profile switch
    /// can't leak into them.
    /// </summary>
    [CollectionDefinition("PartnerProfile", DisableParallelization = true)]
    public class PartnerProfileCollection { }
}
