/*
 * Seeds work orders, modules, pallets and separator lines with parameterized SQL, calls the
 * endpoints that run the stored-procedure jobs, and compares their replies and written rows with
 * expected values. Rows go to two databases. Work orders, modules, pallets and corner settings go
 * to the main one; iv power readings, separator lines and laminate scans go to the level-2 one.
 * Each test uses its own prefix (PJP, PJR, PJW, PJO, PJC, PJL) to keep its rows apart. Tests call
 * Modules before Pallet or SeparatorLine, because both key on the p-WO work order and the p-n
 * serials that Modules creates.
 */
using System;
using System.Data;
using System.Data.SqlClient;
using System.Linq;
using System.Net.Http;
using System.Threading.Tasks;
using Apewer.Source;
using WebMes_L8;
using Xunit;

namespace WebMesL8.Tests
{
    /// <summary>The jobs that run the database's stored procedures (Schema/&lt;store&gt;/&lt;proc&gt;.sql): lamination scans, pallet labels, separator positions.</summary>
    public class ProcedureJobsTests
    {
        private readonly TestApp _app = TestApp.Shared;
        /// <summary>
        /// Timestamp for every seeded row. Its date part, 2026-01-05, is the pack date the label
        /// texts expect.
        /// </summary>
        const string Now = "2026-01-05 08:00:00.000";

        static void Exec(Func<SqlClient> open, string sql, params object[] values)
        {
            using (var db = open())
            {
                var result = db.Execute(sql, values.Select((v, i) => (IDataParameter)new SqlParameter("@p" + i, v ?? DBNull.Value)).ToArray());
                Assert.True(result.Success, result.Message);
            }
        }

        /// <summary>
        /// Returns the first column of the first row as text, or null when there are no rows.
        /// Parameters are named by position as in Exec.
        /// </summary>
        static string Cell(Func<SqlClient> open, string sql, params object[] values)
        {
            using (var db = open())
            using (var query = db.Query(sql, values.Select((v, i) => (IDataParameter)new SqlParameter("@p" + i, v)).ToArray()))
            {
                Assert.True(query.Success, query.Message);
                return query.Rows > 0 ? query.Text(0, 0) : null;
            }
        }

        /// <summary>Work order p-WO of customer cust (power gear 440-460 = 450) with a module p-n (iv pmax, final grade g) for each (n, g).</summary>
        static void Modules(string p, string cust, params (string, string)[] modules)
        {
            // Creates the work order with plan quantity 10 and pack quantity 2. The gear row maps
            // power 440 to 460 to gear 450, so each module's pmax of 451 falls into gear 450.
            Exec(Config.MesMain, "insert into wo_mfg (workorder, product_code, customer, sale_order, wo_status, plan_qty, target_qty, warnning_qty, sn_qty, pack_qty, create_date, plan_date, seriallength) values (@p0, 'PJ-PROD', @p1, 'SO-1', 'O', 10, 10, 9, 0, 2, @p2, @p2, 0)", p + "-WO", cust, Now);
            Exec(Config.MesMain, "insert into NormalGear (WorkOrder, Gear, Min, Max, Type, CreateTime) values (@p0, '450', 440, 460, 'NormalPowerGear', @p1)", p + "-WO", Now);
            foreach (var (n, grade) in modules)
            {
                // Each module starts in status G at process_idx 3, with exterior and EL grade '1'.
                // Its iv row in the level-2 database carries pmax 451.
                Exec(Config.MesMain, "insert into assembly_status (serial_nbr, workorder, ex_workorder, product_code, serial_status, final_grade, exterior_grade, el_grade, process_idx, create_date, last_update) values (@p0, @p1, @p1, 'PJ-PROD', 'G', @p2, '1', '1', 3, @p3, @p3)", p + "-" + n, p + "-WO", grade, Now);
                Exec(Config.MesLevel2, "insert into iv (serial_nbr, wks_id, wks_visit_date, pmax, ipm) values (@p0, 'IV', @p1, 451, 9.5)", p + "-" + n, Now);
            }
        }

        /// <summary>Separator line p-L: default position 1, a rule sending grade A modules of p-WO to position 2; corner settings of both positions.</summary>
        static void SeparatorLine(string p, int id)
        {
            // The line's area code is the prefix itself and its default position is 1. The rule
            // row sends final grade A of p-WO to position 2.
            Exec(Config.MesLevel2, "insert into separator_lines (line_id, area_code, active_flag, default_position) values (@p0, @p1, 1, '1')", p + "-L", p);
            Exec(Config.MesLevel2, "insert into Ruler_SeparatorRuleSetting (workorder, Final_grade, Power_grade, Separator_lines, Separator_positions) values (@p0, 'A', N'其它', @p1, '2')", p + "-WO", p + "-L");
            // Creates places 1 and 2 for each of positions 1 and 2, each with MaxCount 2, and sets
            // IsPack only on place 1. Ids count up from id, for example 3101 to 3104 for PJW, so
            // each line needs a distinct starting id.
            foreach (var (pos, place) in new[] { (1, 1), (1, 2), (2, 1), (2, 2) })
                Exec(Config.MesMain, "insert into PackProtectorSetting (Id, MaxCount, Position, Place, IsPack, Line) values (@p0, 2, @p1, @p2, @p3, @p4)", id++, pos, place, place == 1 ? 1 : 0, p + "-L");
        }

        /// <summary>Pallet p-P of p-WO with modules p-1, p-2 (packed in that order), sealed or open.</summary>
        static void Pallet(string p, int status)
        {
            // pallet_status 1 is used as sealed and 0 as open. Power 450, current grade I1, final
            // grade A, colour blue and material M-450 are the values that reappear in the label
            // text.
            Exec(Config.MesMain, "insert into pack_pallets (pallet_nbr, wks_id, pallet_qty, pack_date, product_code, workorder, power_grade, final_grade, current_grade, cell_color, pallet_status, material_code) values (@p0, 'W', 2, @p1, 'PJ-PROD', @p2, 450, 'A', 'I1', 'blue', @p3, 'M-450')", p + "-P", Now, p + "-WO", status);
            // Puts every module of p-WO on the pallet. p-1 gets pack_seq 1 and any other module
            // gets 2.
            Exec(Config.MesMain, "update assembly_status set pallet_nbr = @p0, pack_seq = case serial_nbr when @p1 then 1 else 2 end where workorder = @p2", p + "-P", p + "-1", p + "-WO");
        }

        /// <summary>The plant (PLANT_NAME) that the label jobs ask for; PJ-PLANT where none is set.</summary>
        static string Plant()
        {
            // Reads the configured plant. When none exists it inserts PJ-PLANT, guarded by not
            // exists, then reads the value again, so the caller gets the stored plant whichever
            // path ran.
            var plant = Cell(Config.MesMain, "select string_value from df_instance_attribute where attribute_name = 'PLANT_NAME'");
            if (plant == null) Exec(Config.MesMain, "insert into df_instance_attribute (attribute_name, string_value) select 'PLANT_NAME', 'PJ-PLANT' where not exists (select 1 from df_instance_attribute where attribute_name = 'PLANT_NAME')");
            return Cell(Config.MesMain, "select string_value from df_instance_attribute where attribute_name = 'PLANT_NAME'");
        }

        [Fact]
        public async Task LaminationScanIsRecordedWithTheScannersStationAndPosition()
        {
            // Registers scanner alias PJL-SC1 for station PJL-LAM. A scan under that alias is
            // stored with the station as EquipmentCode and the alias as Position.
            Exec(Config.MesMain, "insert into config_netscanner (_key, _flag, alias, wks_id) values ('pj-scan', 1, 'PJL-SC1', 'PJL-LAM')");
            var client = _app.Client();

            Assert.Equal("OK", (await client.Call("GET", "/api/ServiceCY/InsertLaminateInfoL8?barcode=PJL-1&scanner=PJL-SC1")).Text);
            Assert.Equal("PJL-LAM", Cell(Config.MesLevel2, "select EquipmentCode from laminate where LotNumber = 'PJL-1'"));
            Assert.Equal("PJL-SC1", Cell(Config.MesLevel2, "select Position from laminate where LotNumber = 'PJL-1'"));

            // A scan with no barcode still answers OK, but the count shows that no further
            // laminate row is stored for the station.
            Assert.Equal("OK", (await client.Call("GET", "/api/ServiceCY/InsertLaminateInfoL8?scanner=PJL-SC1")).Text);
            Assert.Equal("0", Cell(Config.MesLevel2, "select count(*) from laminate where EquipmentCode = 'PJL-LAM' and LotNumber <> 'PJL-1'"));
        }

        [Fact]
        public async Task PalletPrintDataIsTheLabelOfTheSealedPallet()
        {
            var plant = Plant();
            // The modules are created with p-2 first, yet the label ends PJP-1,PJP-2, which
            // follows pack_seq and not the order of insertion.
            Modules("PJP", plant, ("2", "A"), ("1", "A"));
            Pallet("PJP", 1);
            var client = _app.Client("labeler");

            var label = await client.Call("POST", "/api/palletInfo/getPrintData?palletNbr=PJP-P");
            Assert.Equal(1, (int)label.Json["status"]);
            // Besides the pallet fields, the label carries the pack date of Now and, in the
            // customer's slot, the plant, because Modules was given the plant as the customer.
            Assert.Equal(",,,PJP-P,PJP-WO,PJ-PROD,450,I1,A,2,2026-01-05,,blue," + plant + ",,SO-1,,,,,M-450,PJP-1,PJP-2", (string)label.Json["data"]["printData"]);

            Exec(Config.MesMain, "update pack_pallets set pallet_status = 0 where pallet_nbr = 'PJP-P'");
            // Once the pallet is reopened, getPrintData refuses it.
            Assert.Equal("此托盘号尚未封箱", (string)(await client.Call("POST", "/api/palletInfo/getPrintData?palletNbr=PJP-P")).Json["msg"]);
        }

        [Fact]
        public async Task PalletReprintGivesTheOemLabelAndRecordsTheReprint()
        {
            Plant();
            Modules("PJR", "PJR-CUST", ("1", "A"), ("2", "A"));
            Pallet("PJR", 1);
            var client = _app.Client("reprinter");

            var reprint = await client.Call("POST", "/api/weld/reprintPallet", new { PalletNbr = "PJR-P", TemplateCode = "T1", ReprintReason = "lost" });
            // reprintPallet returns the label text with customer PJR-CUST in that slot. From SO-1
            // onward its fields differ from getPrintData's.
            Assert.Equal(",,,PJR-P,PJR-WO,PJ-PROD,450,I1,A,2,2026-01-05,,blue,PJR-CUST,,SO-1,,0,M-450,PJR-1,PJR-2", (string)reprint.Json["data"]["printText"]);
            // The reprint is logged under the client's user name and the template code.
            Assert.Equal("reprinter", Cell(Config.MesMain, "select ReprintUser from ReprintRecord where PalletNbr = 'PJR-P' and MarkLabel = 'T1'"));

            Exec(Config.MesMain, "update pack_pallets set pallet_status = 0 where pallet_nbr = 'PJR-P'");
            var open = await client.Call("POST", "/api/weld/reprintPallet", new { PalletNbr = "PJR-P", TemplateCode = "T2", ReprintReason = "lost" });
            // With the pallet open, the reprint gives no text and records nothing for template T2.
            Assert.Null((string)open.Json["data"]["printText"]);
            Assert.Null(Cell(Config.MesMain, "select ReprintUser from ReprintRecord where PalletNbr = 'PJR-P' and MarkLabel = 'T2'"));
        }

        [Fact]
        public async Task WrappingTakesTheSeparatorPositionOfTheModule()
        {
            // PJW-1 is grade B and PJW-2 is grade A. Only grade A matches the rule, so PJW-2 goes
            // to position 2 and PJW-1 to the line's default position 1.
            Modules("PJW", "PJW-CUST", ("1", "B"), ("2", "A"));
            SeparatorLine("PJW", 3101);
            var client = _app.Client();
            object Wrap(string serial, string line = "PJW-L") => new { SerialNum = serial, Line = line };

            Assert.True((bool)(await client.Call("POST", "/mes/machine/wrapping", Wrap("PJW-1"))).Json["data"]);
            Assert.True((bool)(await client.Call("POST", "/mes/machine/wrapping", Wrap("PJW-2"))).Json["data"]);
            Assert.Equal("1", Cell(Config.MesMain, "select Position from PackCornerProtector where SerialNum = 'PJW-1'"));
            Assert.Equal("2", Cell(Config.MesMain, "select Position from PackCornerProtector where SerialNum = 'PJW-2'"));

            // PJW-X has a protector setting but no separator line or rule, so wrapping there is
            // refused with the unmatched-rule message.
            Exec(Config.MesMain, "insert into PackProtectorSetting (Id, MaxCount, Position, Place, IsPack, Line) values (3199, 1, 1, 1, 1, 'PJW-X')");
            var unmatched = await client.Call("POST", "/mes/machine/wrapping", Wrap("PJW-1", "PJW-X"));
            Assert.Equal("条码【PJW-1】在分档机线别【PJW-X】未匹配到分档规则", (string)unmatched.Json["msg"]);
        }

        [Fact]
        public async Task WrappingTheLastPlaceOfAOneModulePositionEmptiesIt()
        {
            Modules("PJO", "PJO-CUST", ("1", "B"));
            Exec(Config.MesLevel2, "insert into separator_lines (line_id, area_code, active_flag, default_position) values ('PJO-L', 'PJO', 1, '1')");
            // Position 1 of PJO-L has a single place with MaxCount 1.
            Exec(Config.MesMain, "insert into PackProtectorSetting (Id, MaxCount, Position, Place, IsPack, Line) values (3301, 1, 1, 1, 1, 'PJO-L')");
            var client = _app.Client();

            var wrap = await client.Call("POST", "/mes/machine/wrapping", new { SerialNum = "PJO-1", Line = "PJO-L" });
            Assert.True((bool)wrap.Json["data"], wrap.Text);
            // Wrapping the only module fills that position, and no rows are left for the line, so
            // the full position is cleared right away.
            Assert.Null(Cell(Config.MesMain, "select SerialNum from PackCornerProtector where Line = 'PJO-L'"));
        }

        [Fact]
        public async Task CornerInfoPlacesTheModuleAtItsSeparatorPosition()
        {
            Modules("PJC", "PJC-CUST", ("1", "A"));
            // Grade A sends PJC-1 to position 2 of line PJC-L.
            SeparatorLine("PJC", 3201);
            var client = _app.Client("corner");

            var info = await client.Call("POST", "/api/corner/getpackinfocorner", new { SerialNum = "PJC-1", Line = "PJC-L" });
            var data = info.Json["data"]["data"][0];
            Assert.Equal(2, (int)data["position"]);
            Assert.Equal(1, (int)data["isPack"]);
            // The answer reports position 2 with isPack 1 and placed flags 0 then 1, and the
            // stored row puts the module at place 1.
            Assert.Equal(new[] { 0, 1 }, data["data"].Select(x => (int)x["placed"]));
            Assert.Equal("1", Cell(Config.MesMain, "select Place from PackCornerProtector where SerialNum = 'PJC-1' and Position = 2"));

            var again = await client.Call("POST", "/api/corner/getpackinfocorner", new { SerialNum = "PJC-1", Line = "PJC-L" });
            // A second request for the same module and line is refused as already wrapped.
            Assert.Equal("组件：【PJC-1】在线别：【PJC-L】中已包过护角", (string)again.Json["msg"]);
        }
    }
}
