/*
 * Exercises the work-order routes of the MES web program end to end through one shared TestApp.
 * Each test seeds rows directly with SQL on the MesMain or MesLevel4 connection, calls one or more
 * HTTP routes as user "tester", then checks both the JSON reply (status, data or msg) and the rows
 * left behind. Exec and Cell are thin helpers over SqlClient. AddWorkOrder builds an order through
 * the program's own add and sign routes, so the tests that need one start from a real order. Each
 * test seeds under its own work-order and serial codes, and most also send a repeat or bad request
 * and assert the refusal message.
 */
using System.Data;
using System.Data.SqlClient;
using System.Linq;
using System.Threading.Tasks;
using Apewer.Source;
using Newtonsoft.Json.Linq;
using WebMes_L8;
using Xunit;

namespace WebMesL8.Tests
{
    /// <summary>Work orders: creating and signing, settings, order data, barcodes, replenishing, IV upload control,
    /// stringer production and closing.</summary>
    public class WorkOrderTests
    {
        /// <summary>
        /// The one TestApp instance from TestApp.Shared, so every client and route here reaches the
        /// same running program and the same databases.
        /// </summary>
        private readonly TestApp _app = TestApp.Shared;

        /// <summary>
        /// Turns each (name, value) tuple into a SqlParameter and fails the test with the driver's
        /// message when Success is false, so a seeding error surfaces at the insert rather than as
        /// a puzzling later assertion.
        /// </summary>
        static void Exec(SqlClient db, string sql, params (string, object)[] values)
        {
            var result = db.Execute(sql, values.Select(v => (IDataParameter)new SqlParameter(v.Item1, v.Item2)).ToArray());
            Assert.True(result.Success, result.Message);
        }

        /// <summary>
        /// Returns a single value as a string, so every check against it compares text such as
        /// "90", "0" or "".
        /// </summary>
        static string Cell(SqlClient db, string sql) => db.Cell(sql);

        /// <summary>
        /// Request body for AddWorkOrder; ProcessGroupId 81 matches the config_process rows the
        /// replenish test seeds, and customer C-A8 is the row AddWorkOrder makes sure exists.
        /// </summary>
        static object WorkOrder(string wo) => new
        {
            WorkOrder = wo, AreaCode = "A1", ProductCode = "P-A8", WorkOrderType = "101", SaleOrder = "", Customer = "C-A8", OrderType = "N",
            UserName = "tester", ProcessGroupId = 81, PlanQty = 100, TargetQty = 100, WarningQty = 90, PlanDate = "2024-03-01T00:00:00", FinishDate = "2024-03-10T00:00:00"
        };

        /// <summary>A work order made and signed through the program's own routes.</summary>
        async Task<JToken> AddWorkOrder(string wo, bool sign)
        {
            // The customer is inserted only when absent, because several tests call AddWorkOrder
            // against one database; its ex_grade_value 'A' is the grade the first test expects on
            // the order.
            using (var db = Config.MesLevel4())
                Exec(db, "insert into customers (cust_id, cust_desc, active_flag, ex_grade_value) select 'C-A8', 'customer A8', 1, 'A' where not exists (select 1 from customers where cust_id = 'C-A8')");
            var client = _app.Client("tester");
            // The add reply is returned unchecked, so a caller can assert either its data (the new
            // order code) or its refusal msg.
            var added = await client.Call("POST", "/api/createWorkOrder/AddWorkOrder", WorkOrder(wo));
            // Signing must answer status 1; the close test relies on this to start from a signed
            // order.
            if (sign) Assert.Equal(1, (int)(await client.Call("POST", "/api/createWorkOrder/SignWorkOrder", new { WorkOrder = wo, UserName = "tester" })).Json["status"]);
            return added.Json;
        }

        [Fact]
        public async Task CreateWorkOrderTakesTheCustomersGradeAndRefusesARepeat()
        {
            Assert.Equal("A8-CWO", (string)(await AddWorkOrder("A8-CWO", true))["data"]);
            var wo = (await _app.Client("tester").Call("GET", "/api/createWorkOrder/getSingleWorkOrder?workOrder=A8-CWO")).Json["data"];
            // The request carries no grade, so goodProductGrade 'A' must come from the customer's
            // ex_grade_value.
            Assert.Equal("A", (string)wo["goodProductGrade"]);
            Assert.Equal(100, (int)wo["plan_qty"]);
            // After add and sign, the stored order status is expected to be O.
            using (var db = Config.MesMain()) Assert.Equal("O", Cell(db, "select wo_status from wo_mfg where workorder = 'A8-CWO'"));

            // sign is false here, so only the add reply is checked, and its msg must be the
            // duplicate-order refusal.
            Assert.Equal("工单已存在，无法新增", (string)(await AddWorkOrder("A8-CWO", false))["msg"]);
        }

        [Fact]
        public async Task MaterialReturnGoesToTheWmsAndTakesTheQuantityOffTheBatch()
        {
            WmsStandIn.Start();
            using (var db = Config.MesMain())
                Exec(db, "insert into batches_OriginBatches (workorder, part_nbr, orig_batch_nbr, uom, originIssue_qty, surplus_qty, used_qty) values ('A8-BACK', 'CELL', 'A8-LOT', 'PCS', 150, 100, 50)");
            string id;
            // The batch's generated id is read back because the return line must name it as
            // OrigId.
            using (var db = Config.MesMain()) id = Cell(db, "select id from batches_OriginBatches where orig_batch_nbr = 'A8-LOT'");
            var back = new { backNum = "A8-BK1", WorkOrder = "A8-BACK", areaCode = "A1", OrigBackList = new[] { new { OrigLot = "A8-LOT", OrigId = id, BackQty = "10", MaterialLot = "M1" } }, ZpBackList = new object[0] };
            var client = _app.Client("tester");
            Assert.Equal(1, (int)(await client.Call("POST", "/api/backMaterial/applyBackMaterial", back)).Json["status"]);
            // surplus_qty is cast to int so the text compared is the whole number 90.
            using (var db = Config.MesMain()) Assert.Equal("90", Cell(db, "select cast(surplus_qty as int) from batches_OriginBatches where orig_batch_nbr = 'A8-LOT'"));
            // Sending the same backNum A8-BK1 a second time must be refused with the message
            // naming that number as already created.
            Assert.Equal("申请单号:【A8-BK1】已建立！", (string)(await client.Call("POST", "/api/backMaterial/applyBackMaterial", back)).Json["msg"]);
        }

        [Fact]
        public async Task WorkOrderSettingStoresGearsAndRefusesOverlaps()
        {
            string option;
            using (var db = Config.MesMain())
            {
                Exec(db, "insert into WoSettingOption (Type, Value, Description) values ('NormalPowerGear', '≤Pmax<', 'A8 option')");
                // max(Id) picks the option row just inserted, whose Id the gear request refers to.
                option = Cell(db, "select max(Id) from WoSettingOption");
            }
            var client = _app.Client("tester");
            // Gear 400 covers the Pmax range Min 400 to Max 405.
            var gear = new { WorkOrder = "A8-SET", Gear = "400", Min = "400", Max = "405", OptionId = int.Parse(option), Type = "NormalPowerGear" };
            Assert.Equal(1, (int)(await client.Call("POST", "/api/woSetting/addSettingList", gear)).Json["status"]);
            // 401 to 404 lies inside 400 to 405 on the same order and type, so it is refused as
            // overlapping; the Single() below confirms nothing extra was stored.
            var overlap = await client.Call("POST", "/api/woSetting/addSettingList", new { gear.WorkOrder, Gear = "401", Min = "401", Max = "404", gear.OptionId, gear.Type });
            Assert.Equal("设置有交叉，无法新增", (string)overlap.Json["msg"]);

            var list = (await client.Call("POST", "/api/woSetting/getSettingList", new { gear.WorkOrder, gear.Type })).Json["data"];
            Assert.Equal("400", (string)list.Single()["Gear"]);
            // The listed row carries the option's Description as well as the gear's own fields.
            Assert.Equal("A8 option", (string)list.Single()["Description"]);
            // Delete takes the row Id and Type; the list that follows must then be empty.
            await client.Call("POST", "/api/woSetting/delSettingList", new { Id = (int)list.Single()["Id"], gear.Type });
            Assert.Empty((await client.Call("POST", "/api/woSetting/getSettingList", new { gear.WorkOrder, gear.Type })).Json["data"]);
        }

        [Fact]
        public async Task ATransferRuleWithABlankCurrentGradeIsUpdatedAndAChangeOrDeleteThatMatchesNoRuleFails()
        {
            using (var db = Config.MesMain())
                Exec(db, "insert into config_transfer_wo (workorder, final_grade, power_grade, current_grade, qc_type, ex_workorder) values ('tw-wo', 'A', 400, '', 'Q', 'tw-old')");
            var client = _app.Client("tester");
            // Same key fields (workorder, final_grade, power_grade 400, blank current_grade,
            // qc_type) with a new ex_workorder; the check below shows the matching row was changed
            // in place.
            await client.Call("POST", "/api/ConfigTransferWO/UpdateData", new { workorder = "tw-wo", final_grade = "A", power_grade = 400, current_grade = "", qc_type = "Q", ex_workorder = "tw-new", lower_power = 1, upper_power = 2 });
            using (var db = Config.MesMain())
                Assert.Equal("tw-new", Cell(db, "select ex_workorder from config_transfer_wo where workorder = 'tw-wo'"));

            // power_grade 405 matches no stored rule for tw-wo, so both the update and the delete
            // report failure.
            var noRule = new { workorder = "tw-wo", final_grade = "A", power_grade = 405, current_grade = "", qc_type = "Q", ex_workorder = "tw-other" };
            Assert.Equal("更新失败", (string)(await client.Call("POST", "/api/ConfigTransferWO/UpdateData", noRule)).Json["msg"]);
            Assert.Equal("删除失败", (string)(await client.Call("POST", "/api/ConfigTransferWO/DelData", noRule)).Json["msg"]);
        }

        [Fact]
        public async Task OrderDataListsTheOrderWithWhatRemainsAndRefusesARepeat()
        {
            // This master_part row supplies the productName shown in the page listing.
            using (var db = Config.MesLevel4()) Exec(db, "insert into master_part (bom_part_nbr, part_type, descriptions) values ('P-A8', 'MODULE', 'module A8')");
            var client = _app.Client("tester");
            var order = new { SaleOrder = "SO-A8", ProductCode = "P-A8", UserName = "tester", TotalNum = 1000, BeginTime = "2024-03-01T00:00:00", EndTime = "2024-04-01T00:00:00", Customer = "C-A8", SaleNum = 1000, PowerGear = "400" };
            // The sale order code comes back in data; the second add with the same SaleOrder is
            // refused.
            Assert.Equal("SO-A8", (string)(await client.Call("POST", "/api/orderData/addOrderData", order)).Json["data"]);
            Assert.Equal("订单号有重复，无法新增", (string)(await client.Call("POST", "/api/orderData/addOrderData", order)).Json["msg"]);

            var page = (await client.Call("POST", "/api/orderData/getOrderDataPage", new { Page = 1, PageSize = 10, SaleOrder = "SO-A8" })).Json["data"];
            // Filtering by SaleOrder yields exactly this one order.
            Assert.Equal(1, (int)page["total"]);
            Assert.Equal("module A8", (string)page["dataList"][0]["productName"]);
            // For a new order remainNum is the full 1000 given as TotalNum and SaleNum.
            Assert.Equal(1000, (int)page["dataList"][0]["remainNum"]);
        }

        [Fact]
        public async Task BarCodeScrapMarksTheSerialAndLogsIt()
        {
            using (var db = Config.MesMain())
                Exec(db, "insert into assembly_status (serial_nbr, workorder, process_code, process_idx, serial_status) values ('A8-SN1', 'A8-BAR', 'P01', 1, 'G')");
            var client = _app.Client("tester");
            Assert.Equal("报废成功", (string)(await client.Call("POST", "/api/barcode/scrap", new { BarCodes = "A8-SN1", UserId = "tester" })).Json["data"]);
            using (var db = Config.MesMain())
            {
                Assert.Equal("S", Cell(db, "select serial_status from assembly_status where serial_nbr = 'A8-SN1'"));
                Assert.Equal("tester", Cell(db, "select op_id from assembly_Scraplog where serial_nbr = 'A8-SN1' and status = 'Scrap'"));
            }
            // An empty BarCodes string is refused with the enter-a-code message.
            Assert.Equal("请输入报废条码！", (string)(await client.Call("POST", "/api/barcode/scrap", new { BarCodes = "", UserId = "tester" })).Json["msg"]);
        }

        [Fact]
        public async Task SerialReturnLogsEachSerialsOwnTraceAndLeavesScrappedOnes()
        {
            using (var db = Config.MesMain())
            {
                // Three serials at M15, step 3: two good and one already scrapped (S).
                Exec(db, "insert into assembly_status (serial_nbr, workorder, process_code, process_idx, serial_status) values ('C8-SR1', 'C8-RET', 'M15', 3, 'G'), ('C8-SR2', 'C8-RET', 'M15', 3, 'G'), ('C8-SR3', 'C8-RET', 'M15', 3, 'S')");
                // Each serial gets its own workstation visit, so the return log can be checked for
                // visits leaking from one serial to another.
                Exec(db, "insert into trace_workstation_visit (serial_nbr, wks_id, visit_type, shift_type) values ('C8-SR1', 'C8-W1', 'P', 1), ('C8-SR2', 'C8-W2', 'P', 1), ('C8-SR3', 'C8-W3', 'P', 1)");
            }
            // BarCodes is a comma-separated list; the call as a whole reports status 1 even though
            // SR3 is scrapped.
            var back = await _app.Client("tester").Call("POST", "/api/barcode/serialnbrreturn", new { BarCodes = "C8-SR1,C8-SR2,C8-SR3", UserId = "tester" });
            Assert.Equal(1, (int)back.Json["status"]);
            using (var db = Config.MesMain())
            {
                // A returned serial is sent back to process P01.
                Assert.Equal("P01", Cell(db, "select process_code from assembly_status where serial_nbr = 'C8-SR2'"));
                // SR2's logged visits must not include SR1's workstation, and the next line checks
                // the reverse, so each log row holds only its own serial's trace.
                Assert.DoesNotContain("C8-W1", Cell(db, "select workstation_visit from assembly_returnlog where serial_nbr = 'C8-SR2'"));
                Assert.DoesNotContain("C8-W2", Cell(db, "select workstation_visit from assembly_returnlog where serial_nbr = 'C8-SR1'"));
                // create_date must be the current time, checked loosely as later than one day ago.
                Assert.True(System.DateTime.Parse(Cell(db, "select create_date from assembly_returnlog where serial_nbr = 'C8-SR1'")) > System.DateTime.Now.AddDays(-1));
                // The scrapped SR3 keeps its visit row, showing the return passed over it.
                Assert.Equal("C8-W3", Cell(db, "select wks_id from trace_workstation_visit where serial_nbr = 'C8-SR3'"));
            }
        }

        [Fact]
        public async Task DeletingTheNameplateAttributeClearsTheWorkOrdersNameplateCode()
        {
            string option;
            using (var db = Config.MesMain())
            {
                // Two attribute options are seeded; the one with Code C8-NPC is the one attached
                // to the order below.
                Exec(db, "insert into WoAttributeOption (Name, Code) values ('C8 colour', 'C8-COL')");
                Exec(db, "insert into WoAttributeOption (Name, Code) values ('铭牌代码', 'C8-NPC')");
                option = Cell(db, "select max(Id) from WoAttributeOption where Code = 'C8-NPC'");
                // Bare wo_mfg row that has no nameplate code yet.
                Exec(db, "insert into wo_mfg (workorder, product_code, customer, plan_qty, sn_qty) values ('C8-NPWO', 'C8-P', 'C8-C', 10, 0)");
            }
            var client = _app.Client("tester");
            var data = new { AttributeId = int.Parse(option), WorkOrder = "C8-NPWO", Code = "NP-7", Description = "nameplate 7", UserName = "tester" };
            // Adding data for the nameplate attribute also copies its Code NP-7 into
            // wo_mfg.Nameplate_Code.
            Assert.Equal(1, (int)(await client.Call("POST", "/api/createWorkOrder/addWoAttributeData", data)).Json["status"]);
            string id;
            using (var db = Config.MesMain())
            {
                Assert.Equal("NP-7", Cell(db, "select Nameplate_Code from wo_mfg where workorder = 'C8-NPWO'"));
                id = Cell(db, "select Id from WoAttributeData where WorkOrder = 'C8-NPWO'");
            }
            // Delete takes a list of attribute-data Ids; removing the nameplate entry must leave
            // Nameplate_Code reading as an empty string instead of NP-7.
            Assert.Equal(1, (int)(await client.Call("POST", "/api/createWorkOrder/deleteWoAttributeData", new { WorkOrder = "C8-NPWO", Ids = new[] { int.Parse(id) } })).Json["status"]);
            using (var db = Config.MesMain()) Assert.Equal("", Cell(db, "select Nameplate_Code from wo_mfg where workorder = 'C8-NPWO'"));
        }

        [Fact]
        public async Task ComponentReplenishPassesTheSerialThroughTheSourcesStation()
        {
            // Order A8-REP uses process group 81, whose steps P01 (1) and M10 (2) are seeded next.
            await AddWorkOrder("A8-REP", false);
            using (var db = Config.MesMain())
            {
                Exec(db, "insert into config_process (process_group_id, process_code, process_idx) values (81, 'P01', 1), (81, 'M10', 2)");
                Exec(db, "insert into config_workstation (wks_id, wks_desc, process_code, active_flag) values ('A8-W10', 'welder', 'M10', 1)");
                // The source serial is already at M10 while the destination is still at P01.
                Exec(db, "insert into assembly_status (serial_nbr, workorder, process_code, process_idx, serial_status) values ('A8-SRC', 'A8-REP', 'M10', 2, 'G'), ('A8-DST', 'A8-REP', 'P01', 1, 'G')");
                // The source's visit at the M10 workstation, under schedule SCH-A8, is what the
                // destination is expected to receive.
                Exec(db, "insert into trace_workstation_visit (serial_nbr, schedule_nbr, wks_id, visit_type, shift_type, Operator) values ('A8-SRC', 'SCH-A8', 'A8-W10', 'P', 1, 'op')");
            }
            var client = _app.Client("tester");
            var request = new { Process = "M10", SerialSource = "A8-SRC", SerialDest = "A8-DST", Deduct = "0" };
            // After replenishing, the destination is at M10 and has its own visit at A8-W10
            // carrying the source's schedule_nbr.
            Assert.Equal("补站成功", (string)(await client.Call("POST", "/api/component/replenish", request)).Json["data"]);
            using (var db = Config.MesMain())
            {
                Assert.Equal("M10", Cell(db, "select process_code from assembly_status where serial_nbr = 'A8-DST'"));
                Assert.Equal("SCH-A8", Cell(db, "select schedule_nbr from trace_workstation_visit where serial_nbr = 'A8-DST' and wks_id = 'A8-W10'"));
            }
            // An unknown source serial is refused with the source-not-found message.
            var unknown = await client.Call("POST", "/api/component/replenish", new { request.Process, SerialSource = "A8-NONE", request.SerialDest, request.Deduct });
            Assert.Equal("找不到源序列号，请检查", (string)unknown.Json["msg"]);
        }

        [Fact]
        public async Task IvUploadControlKeepsOneRowPerGear()
        {
            var client = _app.Client("tester");
            // Saving the same order and gear twice replaces the first row instead of adding a
            // second: Single() finds one row, and its PmaxMin is the later value 401.
            await client.Call("POST", "/api/ivUploadControl/save", new { WorkOrder = "A8-IV", Gear = "400", PmaxMin = 400, PmaxMax = 405 });
            await client.Call("POST", "/api/ivUploadControl/save", new { WorkOrder = "A8-IV", Gear = "400", PmaxMin = 401, PmaxMax = 406 });
            var list = (await client.Call("GET", "/api/ivUploadControl/getList?workOrder=A8-IV")).Json["data"];
            Assert.Equal(401m, (decimal)list.Single()["PmaxMin"]);

            // PmaxMin 410 above PmaxMax 405 is rejected with the lower-above-upper message.
            var wrong = await client.Call("POST", "/api/ivUploadControl/save", new { WorkOrder = "A8-IV", Gear = "405", PmaxMin = 410, PmaxMax = 405 });
            Assert.Equal("Pmax下限不可大于上限，请重新设置", (string)wrong.Json["msg"]);
            // del takes the row Id on the query string of a GET.
            Assert.Equal(1, (int)(await client.Call("GET", "/api/ivUploadControl/del?id=" + (int)list.Single()["Id"])).Json["status"]);
            Assert.Empty((await client.Call("GET", "/api/ivUploadControl/getList?workOrder=A8-IV")).Json["data"]);
        }

        [Fact]
        public async Task StringerProductionListsAndSoftDeletesItsRecords()
        {
            var client = _app.Client("tester");
            // One shift's stringer record for A8-STR.
            var saved = await client.Call("POST", "/api/stringerProduction/save", new
            {
                WorkOrder = "A8-STR", ProductDate = "2024-03-02T08:00:00", Shift = "A", BadStringCount = 2, RepairModuleCount = 1,
                InputPieces = 1440, Capacity = 10, WasteLoss = 0.5, WorkLoss = 0
            });
            Assert.Equal(1, (int)saved.Json["status"]);
            // getList takes no filter, so the test picks out its own row by WorkOrder among any
            // others.
            var row = ((JArray)(await client.Call("GET", "/api/stringerProduction/getList")).Json["data"]).Single(x => (string)x["WorkOrder"] == "A8-STR");
            Assert.Equal(1440, (int)row["InputPieces"]);

            // After the delete the record must no longer appear in getList.
            await client.Call("POST", "/api/stringerProduction/delete?id=" + (int)row["Id"]);
            Assert.DoesNotContain((JArray)(await client.Call("GET", "/api/stringerProduction/getList")).Json["data"], x => (string)x["WorkOrder"] == "A8-STR");
            // An id of 0 gets a refusal msg of its own.
            Assert.Equal("参数无效", (string)(await client.Call("POST", "/api/stringerProduction/delete?id=0")).Json["msg"]);
        }

        [Fact]
        public async Task DeleteMBomGoesOnPastARefusedMaterial()
        {
            using (var db = Config.MesMain())
                Exec(db, "insert into config_bom_mfg (workorder, product_code, bom_part_nbr, is_primary, serial_requirement) values ('A8-MB', 'P-A8', 'A8-GLASS', 0, 1)");
            // The first entry names a part that is not in the order's BOM, the second names the
            // seeded glass part.
            var list = new[] { new { WorkOrder = "A8-MB", ProductCode = "P-A8", BomPartNbr = "A8-NOPE" }, new { WorkOrder = "A8-MB", ProductCode = "P-A8", BomPartNbr = "A8-GLASS" } };
            var deleted = await _app.Client("tester").Call("POST", "/api/createWorkOrder/deleteMBom", new { MBomList = list });
            // The refusal for A8-NOPE comes back in data, yet the loop goes on: A8-GLASS is still
            // deleted, so the order ends with no BOM rows.
            Assert.Equal("【材料编码：A8-NOPE】材料不存在，无法删除", (string)deleted.Json["data"]);
            using (var db = Config.MesMain()) Assert.Equal("0", Cell(db, "select count(*) from config_bom_mfg where workorder = 'A8-MB'"));
        }

        [Fact]
        public async Task WorkorderCloseClosesASignedWorkOrder()
        {
            await AddWorkOrder("A8-CLOSE", true);
            var client = _app.Client("tester");
            // disposeWorkorder takes a list of order codes and the target status, here C for
            // closed.
            Assert.Equal(1, (int)(await client.Call("POST", "/api/workorderClose/disposeWorkorder", new { WorkOrderInfo = new[] { "A8-CLOSE" }, Status = "C" })).Json["status"]);
            var info = (await client.Call("POST", "/api/workorderClose/getWorkorderInfo", new { WorkOrder = "A8-CLOSE" })).Json["data"].Single();
            Assert.Equal("C", (string)info["wo_status"]);
            // cust_desc "customer A8" comes from the customers row that AddWorkOrder made sure
            // exists.
            Assert.Equal("customer A8", (string)info["cust_desc"]);

            var unknown = await client.Call("POST", "/api/workorderClose/getWorkorderInfo", new { WorkOrder = "A8-NONE" });
            // An unknown order code is refused with a message naming that code.
            Assert.Equal("工单号【A8-NONE】不存在", (string)unknown.Json["msg"]);
        }

        [Fact]
        public async Task PackRuleWithAContainerSectionIsSavedTheFirstTime()
        {
            await AddWorkOrder("A8D-PACK", false);
            using (var db = Config.MesMain())
                Exec(db, "insert into rule_CodeSectionConfig (CodingRule_Code, CodeSection_Code, CodeSection_Decs, CodeSection_Seq) values ('A8D-RULE', 'Container', 'per box', 1)");
            // First pallet-rule save for A8D-PACK; it must write a rule_Create_NewWorkorder row
            // for the Container section with container_complete 0.
            var saved = await _app.Client("tester").Call("POST", "/api/createWorkOrder/updatePalletCodeRule", new { WorkOrder = "A8D-PACK", CodeRule = "A8D-RULE" });
            Assert.Equal(1, (int)saved.Json["status"]);
            using (var db = Config.MesMain())
                Assert.Equal("0", Cell(db, "select container_complete from rule_Create_NewWorkorder where workorder = 'A8D-PACK' and SourceGroup_Code = 'Container'"));
        }

        [Fact]
        public async Task SaveMBomWithAnEmptyListKeepsAPartBoundToAStation()
        {
            using (var db = Config.MesMain())
            {
                Exec(db, "insert into config_bom_mfg (workorder, product_code, bom_part_nbr, is_primary, serial_requirement) values ('A8D-MB', 'P-A8', 'A8D-CELL', 0, 1)");
                // BOM part A8D-CELL is also bound to workstation A8D-W through wks_component.
                Exec(db, "insert into wks_component (wks_id, workorder, part_type, part_nbr, lot_nbr, lot_status) values ('A8D-W', 'A8D-MB', 'CELL', 'A8D-CELL', 'A8D-LOT', 1)");
            }
            // An empty BomList asks to drop every part of the order, but the bound part blocks it:
            // the message naming A8D-CELL comes back in data and the BOM row count stays at 1.
            var saved = await _app.Client("tester").Call("POST", "/api/createWorkOrder/saveMBom", new { WorkOrder = "A8D-MB", BomList = new object[0] });
            Assert.Equal("材料:【A8D-CELL】已绑定过站机台，请先解除绑定", (string)saved.Json["data"]);
            using (var db = Config.MesMain()) Assert.Equal("1", Cell(db, "select count(*) from config_bom_mfg where workorder = 'A8D-MB'"));
        }
    }
}
