/*
 * Integration tests for materials and preparation call the shared test app over HTTP as user
 * mt-user. They check the JSON replies (status, msg, data) and the rows left in the MES databases,
 * which they seed directly with SQL through Exec. Each test keys its rows with a prefix of its own
 * (bt-, ma-, mx-, H35b- and so on), so tests sharing one app and one database don't read each
 * other's rows. Tests that reach the WMS call WmsStandIn.Start before their first request. The
 * nested classes share the "PartnerProfile" collection, so xUnit does not run them in parallel
 * with each other, because each changes system variables of the shared app through WithSysVars for
 * the span of its body.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Apewer.Source;
using Newtonsoft.Json.Linq;
using WebMes_L8;
using Xunit;

namespace WebMesL8.Tests
{
    /// <summary>The WMS stand-in at the setting url (Config.WmsApiUrl), started once for the tests that reach the WMS.</summary>
    internal static class WmsStandIn
    {
        /// <summary>
        /// Lazy&lt;T&gt; in its default thread-safe mode runs the factory once, even if tests
        /// running in parallel read Value together, so only one WMS server is started per test run
        /// at the url read from the setting.
        /// </summary>
        static readonly Lazy<object> _started = new Lazy<object>(() => WmsStub.Start(Config.Get("url")));

        /// <summary>
        /// Reading Value forces the start on the first call; the object is discarded because only
        /// the side effect matters. Later calls return the cached value without starting again.
        /// </summary>
        public static void Start() => _ = _started.Value;
    }

    /// <summary>Material and preparation: BOM, material attributes, products, bar codes, material issue, storage-in, WMS.</summary>
    public class MaterialTests
    {
        /// <summary>
        /// One app instance serves every test, so rows written by one test stay visible to the
        /// others for the rest of the run.
        /// </summary>
        private readonly TestApp _app = TestApp.Shared;

        /// <summary>
        /// Fails the test with the database's own message when a seeding statement doesn't succeed,
        /// so a bad insert shows up at its source and not as a later, unrelated mismatch.
        /// </summary>
        static void Exec(SqlClient db, string sql)
        {
            var result = db.Execute(sql);
            Assert.True(result.Success, result.Message);
        }

        static string Scalar(SqlClient db, string sql)
        {
            // Returns row 0, column 0 as text and disposes the query afterwards; counts and
            // numbers come back as strings, which is why the callers compare with "0", "1", "90"
            // and so on.
            using (var query = db.Query(sql)) return query.Text(0, 0);
        }

        /// <summary>A pallet of two modules of a product (config_products), in the given status (1: sealed).</summary>
        static void Pallet(string nbr, string product, int status)
        {
            using (var db = Config.MesMain())
            {
                // The product row is inserted only when missing, so several pallets of one
                // product, as in the WMS test that seeds wm-p1 and wm-p2, don't fail on a
                // duplicate.
                Exec(db, $"insert into config_products (product_code, crys_type_id, mod_spec_id, cell_qty) select '{product}', 9001, 9001, 60 where not exists (select 1 from config_products where product_code = '{product}')");
                // Each pallet gets power_grade 400, which the storage-in search later returns as
                // powerGrade "400".
                Exec(db, "insert into pack_pallets (pallet_nbr, wks_id, pallet_qty, pack_date, product_code, workorder, power_grade, final_grade, current_grade, cell_color, mod_color, pallet_status, detention_status, pallet_station) " +
                    $"values ('{nbr}', 'PK1', 2, '2024-01-01 00:00:00.000', '{product}', 'wo', 400, 'A', 'I1', 'Blue', 'Black', {status}, 0, 0)");
            }
        }

        /// <summary>
        /// Covers the part-type tree, materials under a type, the filtered page and Excel export,
        /// and a standard BOM that can't be deleted while it holds a row.
        /// </summary>
        [Fact]
        public async Task MaterialGroupsHoldMaterialsThatTheBomScreensListAndExport()
        {
            var client = _app.Client("mt-user");
            // A group without Desc is refused, and the refusal text is carried in msg.
            Assert.Equal("请输入描述", (string)(await client.Call("POST", "/api/bom/addBomGroupData", new { PartType = "bt-x", Uom = "PCS" })).Json["msg"]);
            await client.Call("POST", "/api/bom/addBomGroupData", new { PartType = "bt-glass", Desc = "玻璃", Uom = "PCS" });
            // ManagerType puts bt-front under bt-glass, so in the tree the bt-glass node holds
            // bt-front as its first child.
            await client.Call("POST", "/api/bom/addBomGroupData", new { PartType = "bt-front", Desc = "前板", Uom = "M2", ManagerType = "bt-glass" });
            var tree = (JArray)(await client.Call("POST", "/api/bom/getBomTree")).Json["data"];
            Assert.Equal("bt-front", (string)tree.Single(t => (string)t["key"] == "bt-glass")["children"][0]["key"]);

            // A successful add returns the new part code as data; a second add with the same code
            // is refused even though its description differs.
            Assert.Equal("bt-g1", (string)(await client.Call("POST", "/api/bom/addBomData", new { PartCode = "bt-g1", Description = "3.2mm", PartType = "bt-front" })).Json["data"]);
            Assert.Equal("数据已存在，无法新增", (string)(await client.Call("POST", "/api/bom/addBomData", new { PartCode = "bt-g1", Description = "x", PartType = "bt-front" })).Json["msg"]);
            // Filtering by bt-front alone yields one row, whose typeName is the description given
            // to the bt-front group.
            var page = (await client.Call("POST", "/api/bom/getBomPage", new { PartTypeList = new[] { "bt-front" }, Page = 1, PageSize = 10 })).Json["data"];
            Assert.Equal("前板", (string)page["dataList"].Single()["typeName"]);

            // Sent with raw PostAsync because the reply is a file and not JSON; the test checks
            // the media type and that the body starts with a fixed four-byte signature.
            var export = await client.PostAsync("/api/bom/exportBomExcel", new System.Net.Http.StringContent("{\"PartTypeList\":[\"bt-front\"]}", System.Text.Encoding.UTF8, "application/json"));
            Assert.Equal("application/octet-stream", export.Content.Headers.ContentType.MediaType);
            Assert.Equal(new byte[] { 0xD0, 0xCF, 0x11, 0xE0 }, (await export.Content.ReadAsByteArrayAsync()).Take(4).ToArray());

            // The BOM row points at material bt-g1, so reading the BOM back shows bt-g1's
            // description "3.2mm".
            await client.Call("POST", "/api/bom/addStandardBom", new { BomPartNbr = "bt-bom", Description = "标准" });
            await client.Call("POST", "/api/bom/addStandardBomData", new { BomId = "bt-bom", BomPartNbr = "bt-g1", PrimaryPart = "bt-g1", IsPrimary = 1, PartType = "bt-front", PartTypeDesc = "前板", SerialRequirement = 1, Uom = "M2" });
            Assert.Equal("3.2mm", (string)(await client.Call("GET", "/api/bom/getStandardBomData?bomId=bt-bom")).Json["data"].Single()["descriptions"]);
            // Because bt-bom now holds a row, deletion is refused, and here the refusal text comes
            // in data, not in msg.
            Assert.Equal("【bt-bom】已被使用，无法删除", (string)(await client.Call("POST", "/api/bom/deleteStandardBom", new { BomPartNbr = new[] { "bt-bom" } })).Json["data"]);
        }

        /// <summary>
        /// Covers the duplicate-supplier check and the binding of a lot to a workstation through
        /// its material's part type.
        /// </summary>
        [Fact]
        public async Task ASupplierIsAddedOnceAndALotIsBoundToTheStationOfItsMaterial()
        {
            var client = _app.Client("mt-user");
            // The first add returns true in data; the same supplier_code is then refused with a
            // message naming it.
            Assert.True((bool)(await client.Call("POST", "/api/mastersupplier/add", new { supplier_code = "ma-s1", descriptions = "Supplier", active_flag = 1 })).Json["data"]);
            Assert.Equal("Code为：ma-s1的数据已经存在，无法重复添加", (string)(await client.Call("POST", "/api/mastersupplier/add", new { supplier_code = "ma-s1", descriptions = "x", active_flag = 1 })).Json["msg"]);

            using (var db = Config.MesLevel4())
            {
                // Binding part type ma-type to process ma-proc is what links lot ma-lot (part
                // ma-p1) to station ma-wks, whose process is ma-proc: lot, part, part type,
                // process, station.
                Exec(db, "insert into master_part (bom_part_nbr, part_type, descriptions, active_flag) values ('ma-p1', 'ma-type', 'part', 1)");
                Exec(db, "insert into MaterialBindStation (PartTypeCode, ProcessCode) values ('ma-type', 'ma-proc')");
            }
            using (var db = Config.MesMain())
            {
                Exec(db, "insert into config_workstation (wks_id, process_code, area_code, line_id, active_flag) values ('ma-wks', 'ma-proc', 'A1', 'L1', 1)");
                Exec(db, "insert into pack_material_lot (lot_nbr, workorder, part_nbr, lot_qty, lot_qty_remaining, serial_requirement, supplier_code) values ('ma-lot', 'ma-wo', 'ma-p1', 10, 10, 1, 'ma-s1')");
            }
            // The first bind returns status 1; repeating the same lot, station and work order is
            // refused.
            Assert.Equal(1, (int)(await client.Call("POST", "/api/material/bind?wks=ma-wks&wo=ma-wo&lot=ma-lot")).Json["status"]);
            Assert.Equal("此子批号已绑定该机台号，无法重复绑定", (string)(await client.Call("POST", "/api/material/bind?wks=ma-wks&wo=ma-wo&lot=ma-lot")).Json["msg"]);
            // The lot list shows the supplier's description instead of its code, and the remaining
            // quantity 10 from the seed.
            var lot = (await client.Call("POST", "/api/material/lotlist?wo=ma-wo&wks=ma-wks")).Json["data"].Single();
            Assert.Equal("Supplier", (string)lot["supplier"]);
            Assert.Equal(10m, (decimal)lot["lotRemain"]);
        }

        /// <summary>
        /// Two part types share the description mx-film; the export names each sheet by
        /// description, and the second sheet of that name gets the suffix "(2)".
        /// </summary>
        [Fact]
        public async Task MaterialTypesWithOneDescriptionAreExportedOnSheetsOfTheirOwn()
        {
            using (var db = Config.MesLevel4())
                Exec(db, "insert into df_part_attr (part_type, descriptions, attr_code, attr_name, active_flag) values ('mx-t1', 'mx-film', 'c1', 'n1', 1), ('mx-t2', 'mx-film', 'c1', 'n1', 1)");
            var export = await _app.Client("mt-user").GetAsync("/api/material/download");
            Assert.Equal(System.Net.HttpStatusCode.OK, export.StatusCode);
            // The body is read with EPPlus. Only sheets starting with "mx-" are compared, because
            // rows of other tests add sheets of their own to the same export.
            using (var package = new OfficeOpenXml.ExcelPackage(await export.Content.ReadAsStreamAsync()))
                Assert.Equal(new[] { "mx-film", "mx-film(2)" }, package.Workbook.Worksheets.Select(w => w.Name).Where(n => n.StartsWith("mx-")).OrderBy(n => n));
        }

        /// <summary>
        /// Covers adding a product, adding a BOM line to it, and refusing the delete once the
        /// product is signed.
        /// </summary>
        [Fact]
        public async Task AProductWithItsBomCanBeDeletedOnlyBeforeItIsSigned()
        {
            var client = _app.Client("mt-user");
            var product = new { ProductCode = "ps-pn", Edition = "A", ProductDesc = "Module", FamilyCode = "F1", OperateTime = "2024-01-01", Operator = "mt-user", BusBarType = 9001, CryType = 9001, ModSpec = 9001, CellQty = 60, ProcessType = 9001, FeatureCode = 9001 };
            // The add returns the product code as data; adding the same product again is refused.
            Assert.Equal("ps-pn", (string)(await client.Call("POST", "/api/product/addProduct", product)).Json["data"]);
            Assert.Equal("产品已存在", (string)(await client.Call("POST", "/api/product/addProduct", product)).Json["msg"]);
            using (var db = Config.MesLevel4())
                Exec(db, "insert into master_part (bom_part_nbr, part_type, descriptions, active_flag) values ('ps-eva', 'EVA', 'film', 1)");
            // The BOM line asks for SerialRequirement 2, and getEBomList returns it as
            // serial_requirement 2.
            await client.Call("POST", "/api/product/addBom", new { ProductCode = "ps-pn", BomPartNbr = "ps-eva", IsPrimary = 1, PrimaryPart = "ps-eva", SerialRequirement = 2, Uom = "M2", PartType = "EVA", PartTypeDesc = "胶膜" });
            Assert.Equal(2m, (decimal)(await client.Call("POST", "/api/product/getEBomList", new { productCode = "ps-pn" })).Json["data"].Single()["serial_requirement"]);

            // After signing with State 1, deletion is refused with a message in data that names
            // the product.
            await client.Call("POST", "/api/product/signProduct", new { ProductCode = new[] { "ps-pn" }, Operator = "mt-user", State = 1 });
            Assert.Equal("【产品：【ps-pn】】已签核的产品无法删除", (string)(await client.Call("POST", "/api/product/deleteProduct", new { ProductCode = new[] { "ps-pn" }, Operator = "mt-user" })).Json["data"]);
        }

        /// <summary>
        /// The reply isn't checked; the outcome is read from config_products, where only the
        /// product without a work order is gone.
        /// </summary>
        [Fact]
        public async Task ABatchDeleteSkipsAProductBoundToAWorkOrderAndDeletesTheRest()
        {
            var client = _app.Client("mt-user");
            foreach (var code in new[] { "pd-bound", "pd-free" })
                await client.Call("POST", "/api/product/addProduct", new { ProductCode = code, Edition = "A", ProductDesc = "Module", FamilyCode = "F1", OperateTime = "2024-01-01", Operator = "mt-user", BusBarType = 9001, CryType = 9001, ModSpec = 9001, CellQty = 60, ProcessType = 9001, FeatureCode = 9001 });
            using (var db = Config.MesMain())
                Exec(db, "insert into New_WorkOrder_info (workorder, product_code) values ('pd-wo', 'pd-bound')");
            await client.Call("POST", "/api/product/deleteProduct", new { ProductCode = new[] { "pd-bound", "pd-free" }, Operator = "mt-user" });
            using (var db = Config.MesMain())
            {
                Assert.Equal("1", Scalar(db, "select count(*) from config_products where product_code = 'pd-bound'"));
                Assert.Equal("0", Scalar(db, "select count(*) from config_products where product_code = 'pd-free'"));
            }
        }

        /// <summary>
        /// Covers bar codes given by the caller (CreateType 3): each takes the customer's grade,
        /// the work order's sn_qty counts them, and a repeated code is refused.
        /// </summary>
        [Fact]
        public async Task GivenBarCodesJoinTheWorkOrderOnceWithTheCustomersGrade()
        {
            var client = _app.Client("mt-user");
            // The customer's ex_grade_value "A" becomes final_grade on each created code; work
            // order cb-wo has plan 10 and sn_qty 0.
            await client.Call("POST", "/api/customers/addoredit", new { cust_id = "cb-c", cust_desc = "Customer", active_flag = 1, ex_grade_id = 1, ex_grade_value = "A" });
            using (var db = Config.MesMain())
                Exec(db, "insert into wo_mfg (workorder, product_code, customer, plan_qty, sn_qty) values ('cb-wo', 'cb-pn', 'cb-c', 10, 0)");
            var model = new { WorkOrder = "cb-wo", ProductCode = "cb-pn", CreateType = 3, BarCodeList = new[] { "cb-sn1", "cb-sn2" }, MarkLabelName = "L1", RepeatTime = 1 };
            var created = (JArray)(await client.Call("POST", "/api/createBarCode/createBarCode", model)).Json["data"]["data"];
            Assert.Equal(new[] { "A", "A" }, created.Select(c => (string)c["final_grade"]));
            // Sending cb-sn2 again is refused with a message naming it, and sn_qty stays 2, so the
            // refused call added nothing.
            Assert.Equal("存在重复码。【cb-sn2】", (string)(await client.Call("POST", "/api/createBarCode/createBarCode", new { model.WorkOrder, model.ProductCode, model.CreateType, BarCodeList = new[] { "cb-sn2" }, model.MarkLabelName, model.RepeatTime })).Json["msg"]);
            using (var db = Config.MesMain())
                Assert.Equal("2", Scalar(db, "select sn_qty from wo_mfg where workorder = 'cb-wo'"));

            // After DisableSN on cb-sn1, the print info for the range cb-sn1 to cb-sn9, sorted by
            // serial, lists cb-sn1 and cb-sn2 with different status texts, cb-sn1 first.
            await client.Call("POST", "/api/createBarCode/DisableSN", new { workorder = "cb-wo", serials = new[] { "cb-sn1" } });
            var printed = (JArray)(await client.Call("POST", "/api/createBarCode/GetAllSNPrintInfo", new { areacode = "A1", workorder = "cb-wo", beginsn = "cb-sn1", endsn = "cb-sn9" })).Json["data"];
            Assert.Equal(new[] { "已下发", "未下发" }, printed.OrderBy(p => (string)p["serial_nbr"]).Select(p => (string)p["status"]));
        }

        /// <summary>
        /// Plan 1 with sn_qty 0 leaves 1 code; asking for 2 codes exceeds that, so the call is
        /// refused.
        /// </summary>
        [Fact]
        public async Task BarCodesBeyondWhatTheWorkOrderHasLeftAreRefusedAndNotKept()
        {
            var client = _app.Client("mt-user");
            await client.Call("POST", "/api/customers/addoredit", new { cust_id = "cq-c", cust_desc = "Customer", active_flag = 1, ex_grade_id = 1, ex_grade_value = "A" });
            using (var db = Config.MesMain())
                Exec(db, "insert into wo_mfg (workorder, product_code, customer, plan_qty, sn_qty) values ('cq-wo', 'cq-pn', 'cq-c', 1, 0)");
            var model = new { WorkOrder = "cq-wo", ProductCode = "cq-pn", CreateType = 3, BarCodeList = new[] { "cq-sn1", "cq-sn2" }, MarkLabelName = "L1", RepeatTime = 1 };
            Assert.Equal("生码数量小于工单剩余数量，请检查生码数量", (string)(await client.Call("POST", "/api/createBarCode/createBarCode", model)).Json["msg"]);
            // No assembly_status row exists for cq-wo, so neither code was kept, not even the
            // first that would have fit.
            using (var db = Config.MesMain())
                Assert.Equal("0", Scalar(db, "select count(*) from assembly_status where workorder = 'cq-wo'"));
        }

        /// <summary>
        /// Covers the mother batch, split into sub-lots, their merge, and automatic feeding that
        /// creates a lot on the matching station.
        /// </summary>
        [Fact]
        public async Task IssuedMaterialIsSplitMergedAndFedToTheLineStations()
        {
            var client = _app.Client("mt-user");
            var origin = new { WorkOrder = "mi-wo", OrigBatchNbr = "mi-ob", PartNbr = "mi-p", PartType = "GLASS", Uom = "PCS", Number = 100 };
            // Creation returns empty data; a second mother batch with the same work order and
            // batch number is refused.
            Assert.Equal("", (string)(await client.Call("POST", "/api/materialIssue/createOrigin", origin)).Json["data"]);
            Assert.Equal("此工单母批号已存在，无法创建", (string)(await client.Call("POST", "/api/materialIssue/createOrigin", origin)).Json["msg"]);
            // The index i names the sub-lots: quantity 30 goes to mi-lot0 and 20 to mi-lot1.
            var parted = await client.Call("POST", "/api/materialIssue/partial", new[] { 30, 20 }.Select((q, i) => new { LotNbr = "mi-lot" + i, LotQty = q, BomPartNbr = "mi-p", SupplierCode = "mi-s", ErpPartLot = "mi-ob", WorkOrder = "mi-wo", WksId = "N/A", Uom = "PCS", SerialRequirement = 1 }));
            Assert.True(1 == (int)parted.Json["status"], parted.Text);
            // Merging mi-lot1 into mi-lot0 leaves mi-lot0 with 30 + 20 = 50 remaining.
            var united = await client.Call("POST", "/api/materialIssue/Union", new { FromBatchList = new[] { "mi-lot1" }, ToBatch = "mi-lot0", WorkOrder = "mi-wo" });
            Assert.True(1 == (int)united.Json["status"], united.Text);
            Assert.Equal(50m, (decimal)(await client.Call("GET", "/api/materialIssue/getMaterialLotByLotNbr?lotNbr=mi-lot0&workorder=mi-wo")).Json["data"]["lot_qty_remaining"]);

            using (var db = Config.MesMain())
                Exec(db, "insert into config_workstation (wks_id, process_code, area_code, line_id, active_flag) values ('mi-wks', 'P02', 'mi-a', 'mi-l', 1)");
            // The BOM line has process P02 in area mi-a, line mi-l, which matches only station
            // mi-wks, and it asks for 8 of mi-eva.
            var feed = new { AreaCode = "mi-a", WorkOrder = "mi-wo", LineId = "mi-l", BomList = new[] { new { workorder = "mi-wo", bom_part_nbr = "mi-eva", part_type = "EVA", number = 8, process_code = "P02", supplier_code = "mi-s", uom = "M2", serial_requirement = 2 } } };
            Assert.Equal("", (string)(await client.Call("POST", "/api/materialIssue/autoFeeding", feed)).Json["data"]);
            using (var db = Config.MesMain())
            {
                // The fed lot's number is created by the server, so it is found by work order,
                // part and quantity 8 before its station is checked.
                var lot = Scalar(db, "select lot_nbr from pack_material_lot where workorder = 'mi-wo' and part_nbr = 'mi-eva' and lot_qty = 8");
                Assert.Equal("mi-wks", Scalar(db, $"select wks_id from wks_component_auto where lot_nbr = '{lot}'"));
            }
        }

        /// <summary>
        /// Two mother batches share number ub-ob but belong to different work orders; adding to
        /// ub-lot must draw only from ub-wo1's.
        /// </summary>
        [Fact]
        public async Task AddingToASubLotTakesOnlyFromTheMotherBatchOfItsWorkOrder()
        {
            using (var db = Config.MesMain())
            {
                Exec(db, "insert into batches_OriginBatches (workorder, part_nbr, orig_batch_nbr, uom, originIssue_qty, surplus_qty, used_qty) values ('ub-wo1', 'ub-p', 'ub-ob', 'PCS', 100, 100, 0), ('ub-wo2', 'ub-p', 'ub-ob', 'PCS', 100, 100, 0)");
                Exec(db, "insert into pack_material_lot (lot_nbr, workorder, part_nbr, orig_batch_nbr, lot_qty, lot_qty_remaining) values ('ub-lot', 'ub-wo1', 'ub-p', 'ub-ob', 10, 10)");
            }
            // updateQty is sent as the string "10".
            var added = await _app.Client("mt-user").Call("POST", "/api/materialIssue/UpdateBatchLotQty", new { workorder = "ub-wo1", lotNbr = "ub-lot", updateQty = "10" });
            Assert.True(1 == (int)added.Json["status"], added.Text);
            using (var db = Config.MesMain())
            {
                // ub-wo1's surplus goes from 100 to 90 while ub-wo2's stays 100; the cast to int
                // keeps decimal places out of the compared text.
                Assert.Equal("90", Scalar(db, "select cast(surplus_qty as int) from batches_OriginBatches where workorder = 'ub-wo1'"));
                Assert.Equal("100", Scalar(db, "select cast(surplus_qty as int) from batches_OriginBatches where workorder = 'ub-wo2'"));
            }
        }

        /// <summary>
        /// One of the two lots, ca-none, doesn't exist, so the whole import is refused, and ca-lot
        /// gets no attribute either.
        /// </summary>
        [Fact]
        public async Task CellAttributesAreImportedOnlyWhenEveryLotExists()
        {
            using (var db = Config.MesMain())
                Exec(db, "insert into pack_material_lot (lot_nbr, workorder, part_nbr) values ('ca-lot', 'ca-wo', 'ca-p')");
            var attrs = new[] { "ca-lot", "ca-none" }.Select(l => new { PartNbr = "ca-p", PartType = "CELL", AttrCode = "ca-eff", LotNbr = l, NewAttrValue = "22.5" });
            var import = await _app.Client("mt-user").Call("POST", "/api/materialIssue/importChildAttr", new { AttrList = attrs });
            Assert.Equal("子批ca-none不存在,请先分批再导入属性", (string)import.Json["msg"]);
            using (var db = Config.MesMain())
                Assert.Equal("0", Scalar(db, "select count(*) from config_mat_cell_attr where lot_nbr = 'ca-lot'"));
        }

        /// <summary>
        /// Part H39b-P has a BOMID row and a glass row in master_part; the attribute is defined
        /// only on type H39b-GLASS, and the stored row must carry that type.
        /// </summary>
        [Fact]
        public async Task MaterialAttributesAreImportedForTheMaterialRowOfAPartThatAlsoHasABomIdRow()
        {
            using (var db = Config.MesLevel4())
            {
                Exec(db, "insert into master_part (bom_part_nbr, part_type, descriptions, active_flag) values ('H39b-P', 'BOMID', 'bom', 1), ('H39b-P', 'H39b-GLASS', 'glass', 1)");
                Exec(db, "insert into df_part_attr (part_type, descriptions, attr_code, attr_name, active_flag) values ('H39b-GLASS', 'glass', 'H39b-T', 'thickness', 1)");
            }
            var import = await _app.Client("mt-user").Call("POST", "/api/materialIssue/importAttr", new { AttrList = new[] { new { PartNbr = "H39b-P", AttrCode = "H39b-T", AttrValue = "3.2", AttrValueCode = "32" } } });
            Assert.True(1 == (int)import.Json["status"], import.Text);
            using (var db = Config.MesMain())
                Assert.Equal("H39b-GLASS", Scalar(db, "select part_type from config_mat_attr where part_nbr = 'H39b-P' and attr_code = 'H39b-T'"));
        }

        /// <summary>
        /// An empty AGVCode is refused with status 0 and a message.
        /// </summary>
        [Fact]
        public async Task AFormulaBindingWithoutAnAgvCodeIsRefused()
        {
            var bind = await _app.Client("mt-user").Call("POST", "/api/materialIssue/setMaterialLotBind", new { WorkOrder = "mf-wo", SubBatch = "mf-lot", AGVCode = "" });
            Assert.Equal(0, (int)bind.Json["status"]);
            Assert.Equal("AGV编码未获得，不允许绑定！", (string)bind.Json["msg"]);
        }

        /// <summary>
        /// Covers the storage-in application for a sealed pallet, its listing in the warehouse, and
        /// bringing it out.
        /// </summary>
        [Fact]
        public async Task ASealedPalletIsAppliedForStorageInTheWmsAndBroughtOutAgain()
        {
            WmsStandIn.Start();
            Pallet("as-p1", "as-pn", 1);
            var client = _app.Client("mt-user");
            var search = new { WorkshopId = "1", Workstation = "as-w", Shift = 1, Type = 1, cbxPower = "1", cbxIpm = "", cbxColor = "", cbxFinalGrade = "", cbxCellQty = "", cbxBarType = "", cbxModuleSpec = "" };
            // An unknown pallet number is refused with a message that names it.
            Assert.Equal("托盘号【as-px】不存在或者不是封箱状态", (string)(await client.Call("POST", "/api/ApplyStorageIn/SearchApplyStorageIn", new { search.WorkshopId, search.Workstation, search.Shift, InputData = "as-px", search.Type, search.cbxPower, search.cbxIpm, search.cbxColor, search.cbxFinalGrade, search.cbxCellQty, search.cbxBarType, search.cbxModuleSpec })).Json["msg"]);
            // The search returns one row for as-p1; its applyId feeds the execute call and later
            // checks, and powerGrade "400" comes from the Pallet seed.
            var found = (await client.Call("POST", "/api/ApplyStorageIn/SearchApplyStorageIn", new { search.WorkshopId, search.Workstation, search.Shift, InputData = "as-p1", search.Type, search.cbxPower, search.cbxIpm, search.cbxColor, search.cbxFinalGrade, search.cbxCellQty, search.cbxBarType, search.cbxModuleSpec })).Json["data"]["data"].Single();
            var applyId = (string)found["applyId"];
            Assert.Equal("400", (string)found["powerGrade"]);

            var execute = new { workshopId = "1", ApplyId = applyId, WorkStation = "as-w", Shift = 1, PalletsList = new[] { "as-p1" }, Power = "400", Ipm = "", Color = "", FinalGrade = "", CellQty = "", BarType = "", ModuleSpec = "", Remark = "as" };
            var executed = await client.Call("POST", "/api/ApplyStorageIn/ExecuteApplyStorageIn", execute); Assert.True(1 == (int)executed.Json["status"], executed.Text);
            // The list's pallet field is named pallect_nbr.
            Assert.Contains((JArray)(await client.Call("POST", "/api/ApplyStorageIn/GetApplyStorageInList", new { applyno = applyId, page = 1, pagesize = 10 })).Json["data"], a => (string)a["pallect_nbr"] == "as-p1");
            Assert.Equal(applyId, (string)(await client.Call("GET", "/api/ReturnWarehouse/WarehouseList?code=as-p1")).Json["data"].Single()["applyId"]);

            // BringOut with type 4 sets the pallet's tapplystoragein status to 2 and removes it
            // from the warehouse list.
            Assert.Equal(1, (int)(await client.Call("POST", "/api/ReturnWarehouse/BringOut", new { pack_pallet = "as-p1", type = 4 })).Json["status"]);
            using (var db = Config.MesMain())
                Assert.Equal("2", Scalar(db, "select status from tapplystoragein where pallet = 'as-p1'"));
            Assert.Empty((JArray)(await client.Call("GET", "/api/ReturnWarehouse/WarehouseList?code=as-p1")).Json["data"]);
        }

        /// <summary>
        /// Covers the ERP stock-in of a sealed pallet through the WMS, refusing an unsealed one,
        /// and withdrawing the stock-in.
        /// </summary>
        [Fact]
        public async Task AnErpStockInThroughTheWmsCanBeWithdrawn()
        {
            WmsStandIn.Start();
            Pallet("wm-p1", "wm-pn", 1);
            Pallet("wm-p2", "wm-pn", 0);
            var client = _app.Client("mt-user");
            Assert.Equal("托盘号【wm-p2】不存在或者不是封箱状态", (string)(await client.Call("POST", "/api/wms/callErpStockIn", new { pallet = "wm-p2", stock = "WH1", location = "L1" })).Json["msg"]);
            // The sealed pallet comes back with pallet_status 3 and the location joined as stock
            // "/" location, "WH1/L1".
            var stocked = (await client.Call("POST", "/api/wms/callErpStockIn", new { pallet = "wm-p1", stock = "WH1", location = "L1", salesman = "Li", type = "1", lotno = "LOT" })).Json["data"].Single();
            Assert.Equal(3, (int)stocked["pallet_status"]);
            Assert.Equal("WH1/L1", (string)stocked["stock_in_location"]);

            // Withdrawing returns pallet_status to 1, and the unapproval log keeps old_status 3
            // for wm-p1.
            Assert.Equal(1, (int)(await client.Call("GET", "/api/wms/changePalletsStatus?pallet_nbr=wm-p1")).Json["status"]);
            Assert.Equal(1, (int)(await client.Call("GET", "/api/wms/getPackPallets?pallet_nbr=wm-p1")).Json["data"].Single()["pallet_status"]);
            var log = (await client.Call("GET", "/api/wms/getUnapprovalLog")).Json["data"].Single(l => (string)l["pallet_nbr"] == "wm-p1");
            Assert.Equal(3, (int)log["old_status"]);
        }

        /// <summary>Under the AGV profile (sylerex), with a group API that answers the cart call with a bare 502; no other test runs alongside.</summary>
        [Collection("PartnerProfile")]
        public class AgvProfile
        {
            /// <summary>
            /// Runs a minimal ASP.NET Core server on port 0, so the OS picks a free port, and it
            /// answers every request with 502 and an empty body.
            /// </summary>
            [Fact]
            public async Task ACartCallThatTheGroupApiRefusesWithoutAMessageIsAFailureAndLeavesTheLot()
            {
                var app = TestApp.Shared;
                var group = Microsoft.AspNetCore.Builder.WebApplication.CreateBuilder().Build();
                group.Urls.Add("http://127.0.0.1:0");
                Microsoft.AspNetCore.Builder.RunExtensions.Run(group, context => { context.Response.StatusCode = 502; return Task.CompletedTask; });
                await group.StartAsync();
                using (var db = Config.MesMain())
                {
                    // Seeds the AGV lot with status 1 and the rows that tie work order, area, line
                    // and station together for callAgv.
                    Exec(db, "insert into agv_material_lot_agv (workorder, lot_nbr, wks_id, status, agv_code) values ('H35b-wo', 'H35b-lot', 'H35b-wks', 1, 'H35b-agv')");
                    Exec(db, "insert into batches_OriginBatches (workorder, orig_batch_nbr) values ('H35b-wo', 'H35b-ob')");
                    Exec(db, "insert into New_WorkOrder_info (workorder, area_code) values ('H35b-wo', 'H35b-a')");
                    Exec(db, "insert into agv_line_workOrder (line_id, workOrder) values ('H35b-l', 'H35b-wo')");
                    Exec(db, "insert into config_workstation (wks_id, area_code, line_id, active_flag) values ('H35b-wks', 'H35b-a', 'H35b-l', 1)");
                }
                try
                {
                    // group.Urls is read only after StartAsync, once the server has bound its
                    // port, and that url is given to the app as the group API.
                    await app.WithSysVars(new Dictionary<string, string> { ["profile"] = "sylerex", ["group-api"] = group.Urls.First() }, async () =>
                    {
                        var call = await app.Client("mt-user").Call("GET", "/api/materialIssue/callAgv?areaCode=H35b-a&wksId=H35b-wks&lineId=H35b-l&agvCode=H35b-agv&workOrder=H35b-wo");
                        // The 502 makes callAgv return status 0, and the lot's status stays 1.
                        Assert.Equal(0, (int)call.Json["status"]);
                        using (var db = Config.MesMain())
                            Assert.Equal("1", Scalar(db, "select status from agv_material_lot_agv where lot_nbr = 'H35b-lot'"));
                    });
                }
                finally
                {
                    // Stopping in finally frees the port even when an assertion fails.
                    await group.StopAsync();
                }
            }
        }

        /// <summary>Under a second WMS profile, which the test sets for its run: no other test runs alongside.</summary>
        [Collection("PartnerProfile")]
        public class SecondProfile
        {
            /// <summary>
            /// Two applications are posted straight to the WMS under profile H35c-p2; each reply's
            /// Data is a JSON string whose applyKey is kept.
            /// </summary>
            [Fact]
            public async Task TheSecondProfileIsAskedForTheSameApplicationOnly()
            {
                WmsStandIn.Start();
                var wms = new One.ApiClient(Config.WmsApiUrl);
                var keys = new[] { "H35c-A1", "H35c-A2" }.Select(a => (string)JObject.Parse((string)wms.Post("WhOpen", "ApplyStorageIn", new { profile = "H35c-p2", applyMode = new { ApplyId = a }, palletApplyMode = new[] { new { Pallet = a + "P", PackNumber = "30" } } }).Data)["applyKey"]).ToArray();
                // The variable is named scecond_profile, as it stands.
                await TestApp.Shared.WithSysVars(new Dictionary<string, string> { ["scecond_profile"] = "H35c-p2" }, async () =>
                {
                    var client = TestApp.Shared.Client("mt-user");
                    var list = (await client.Call("POST", "/api/ApplyStorageIn/GetApplyStorageInList", new { applyno = "H35c-A1", page = 1, pagesize = 10 })).Json["data"];
                    // Asking for H35c-A1 lists only that application, and its key gives the pallet
                    // named by ApplyId + "P".
                    Assert.Equal(new[] { "H35c-A1" }, list.Select(a => (string)a["applyId"]));
                    Assert.Equal("H35c-A1P", (string)(await client.Call("POST", "/api/ApplyStorageIn/GetApplyDetailList", new { applykey = keys[0] })).Json["data"].Single()["pallet_nbr"]);
                });
            }
        }

        /// <summary>With auto-trace-mode on, which the test sets for its run: no other test runs alongside.</summary>
        [Collection("PartnerProfile")]
        public class AutoTrace
        {
            /// <summary>
            /// The mother batch has surplus 60; H37b-feed has source '上料', and H37b-lot has a null
            /// source.
            /// </summary>
            [Fact]
            public async Task AddingToAMotherBatchAddsToItsLoadingSubLotOnly()
            {
                var app = TestApp.Shared;
                using (var db = Config.MesMain())
                {
                    Exec(db, "insert into batches_OriginBatches (workorder, part_nbr, orig_batch_nbr, uom, originIssue_qty, surplus_qty, used_qty) values ('H37b-wo', 'H37b-p', 'H37b-ob', 'PCS', 100, 60, 0)");
                    Exec(db, "insert into pack_material_lot (lot_nbr, workorder, part_nbr, orig_batch_nbr, lot_qty, lot_qty_remaining, source) values ('H37b-feed', 'H37b-wo', 'H37b-p', 'H37b-ob', 10, 10, '上料'), ('H37b-lot', 'H37b-wo', 'H37b-p', 'H37b-ob', 30, 30, null)");
                }
                await app.WithSysVars(new Dictionary<string, string> { ["auto-trace-mode"] = "true" }, async () =>
                {
                    // Adding 5 raises only the lot with source '上料', from 10 to 15, while H37b-lot
                    // stays at 30.
                    var added = await app.Client("mt-user").Call("POST", "/api/materialIssue/UpdateOriginNumber", new { WorkOrder = "H37b-wo", OrigBatchNbr = "H37b-ob", Number = 5 });
                    Assert.True(1 == (int)added.Json["status"], added.Text);
                    using (var db = Config.MesMain())
                    {
                        Assert.Equal("15", Scalar(db, "select cast(lot_qty_remaining as int) from pack_material_lot where lot_nbr = 'H37b-feed'"));
                        Assert.Equal("30", Scalar(db, "select cast(lot_qty_remaining as int) from pack_material_lot where lot_nbr = 'H37b-lot'"));
                    }
                });
            }
        }
    }
}
