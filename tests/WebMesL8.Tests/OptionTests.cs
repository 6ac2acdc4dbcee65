/*
 * Tests for option groups call the option endpoints of the shared app as user op-admin and check
 * the results with SQL. The helpers seed option groups and options straight into df_source_group
 * and df_source, and read counts and single cells back. Adding, listing and deleting are covered,
 * together with the forced deletes (IsCheck 1) that clear an option's value on the products, BOMs,
 * part types and product flows that use it. Rows are keyed by the prefixes op-, H35d- and H37a-.
 */
using System.Linq;
using System.Threading.Tasks;
using Newtonsoft.Json.Linq;
using WebMes_L8;
using Xunit;

namespace WebMesL8.Tests
{
    /// <summary>Options: the code lists of the option groups (df_source).</summary>
    public class OptionTests
    {
        /// <summary>
        /// One app instance serves all tests, so groups and options stay in df_source for the rest
        /// of the run.
        /// </summary>
        private readonly TestApp _app = TestApp.Shared;

        /// <summary>
        /// Counts df_source rows by description; the alias n lets Int32 read the column by name
        /// from row 0.
        /// </summary>
        static int Count(string desc)
        {
            using (var db = Config.MesMain())
            using (var query = db.Query("select count(*) n from df_source where source_desc = '" + desc + "'"))
                return query.Int32(0, "n");
        }

        static void Group(string name)
        {
            // The group is inserted only when missing, so every test can call Group("op-colors")
            // without a duplicate.
            using (var db = Config.MesMain())
                db.Execute("insert into df_source_group (source_group_name, source_group_desc, active_flag) select '" + name + "', '" + name + "', 1 where not exists (select 1 from df_source_group where source_group_name = '" + name + "')");
        }

        /// <summary>
        /// Takes an opener so one helper reads from either database; callers pass Config.MesMain or
        /// Config.MesLevel4 as a method group.
        /// </summary>
        static string Cell(System.Func<Apewer.Source.SqlClient> open, string sql)
        {
            using (var db = open())
                return db.Cell(sql);
        }

        /// <summary>
        /// Inserts the option with the value also as its description, then finds its id by value,
        /// so the value must appear in no other df_source row.
        /// </summary>
        static int Option(string group, string value)
        {
            using (var db = Config.MesMain())
                Assert.True(db.Execute("insert into df_source (source_group_name, source_desc, source_value, active_flag) values ('" + group + "', '" + value + "', '" + value + "', 1)").Success);
            return int.Parse(Cell(Config.MesMain, "select source_id from df_source where source_value = '" + value + "'"));
        }

        [Fact]
        public async Task AnOptionAddedToAGroupIsListedUntilItIsDeleted()
        {
            Group("op-colors");
            var client = _app.Client("op-admin");
            var added = await client.Call("POST", "/api/option/AddOptionReturnId", new { GroupName = "op-colors", GroupDesc = "op-colors", SourceDesc = "op-blue", SourceValue = "OB", Flag = 1 });
            Assert.Equal(1, (int)added.Json["status"]);
            // The new id comes back as a string in data, and the listing must show the same id.
            var id = int.Parse((string)added.Json["data"]);

            var listed = (JArray)(await client.Call("POST", "/api/option/GetOption", new { GroupName = "op-colors", Flag = 1 })).Json["data"]["list"];
            var option = Assert.Single(listed, o => (string)o["source_desc"] == "op-blue");
            Assert.Equal(id, (int)option["source_id"]);
            Assert.Equal("OB", (string)option["source_value"]);
            Assert.Contains((JArray)(await client.Call("GET", "/api/option/getOptionByGroup?groupName=op-colors")).Json["data"], o => (string)o["source_desc"] == "op-blue");

            // IsCheck 0 is a plain delete; success returns empty data, and no op-blue row is left.
            var deleted = await client.Call("POST", "/api/option/DelOption", new { Ids = new[] { id }, IsCheck = 0 });
            Assert.Equal("", (string)deleted.Json["data"]);
            Assert.Equal(0, Count("op-blue"));
        }

        [Fact]
        public async Task AnOptionNeedsAKnownGroupAndANewValue()
        {
            Group("op-colors");
            var client = _app.Client("op-admin");
            var unknown = await client.Call("POST", "/api/option/AddOptionReturnId", new { GroupName = "op-nogroup", GroupDesc = "x", SourceDesc = "op-red", SourceValue = "OR", Flag = 1 });
            // An unknown group is refused with a message naming it.
            Assert.Equal("选项数据源组 op-nogroup 不存在。", (string)unknown.Json["msg"]);

            var option = new { GroupName = "op-colors", GroupDesc = "op-colors", SourceDesc = "op-green", SourceValue = "OG", Flag = 1 };
            Assert.Equal(1, (int)(await client.Call("POST", "/api/option/AddOptionReturnId", option)).Json["status"]);
            // The identical option is refused the second time, and df_source still holds one
            // op-green row.
            var again = await client.Call("POST", "/api/option/AddOptionReturnId", option);
            Assert.Equal("数据已存在，无法新增", (string)again.Json["msg"]);
            Assert.Equal(1, Count("op-green"));
        }

        [Fact]
        public async Task TheWorkstationOptionsLeaveOutOnlyTheListedProcesses()
        {
            using (var db = Config.MesMain())
                Assert.True(db.Execute("insert into config_workstation (wks_id, wks_desc, process_code, active_flag) values ('op-EL1', 'EL', 'EL', 1), ('op-QEL1', 'QEL', 'QEL', 1)").Success);
            var options = (JArray)(await _app.Client("op-admin").Call("GET", "/api/option/getWorkStationOption")).Json["data"];
            // Station EL is listed while station QEL is left out.
            Assert.Contains(options, o => (string)o["wks_id"] == "op-EL1");
            Assert.DoesNotContain(options, o => (string)o["wks_id"] == "op-QEL1");
        }

        [Fact]
        public async Task TheStationsBeforeASiteSkipAStationWithNoProcessCode()
        {
            using (var db = Config.MesMain())
                Assert.True(db.Execute("insert into config_workstation (wks_id, wks_desc, process_code, area_code, active_flag) values ('op-P12', 'P12', 'P12', 'op-A9', 1), ('op-none', 'none', '', 'op-A9', 1)").Success);
            // Single() also shows that no other station of area op-A9 is returned, so the station
            // with an empty process_code is skipped.
            var stations = (JArray)(await _app.Client("op-admin").Call("GET", "/api/option/getBeforeWorkStation?siteCode=S12&areaCode=op-A9")).Json["data"];
            Assert.Equal("op-P12", (string)stations.Single()["wks_id"]);
        }

        [Fact]
        public async Task AForcedDeleteClearsTheOptionOnTheProductsThatUseIt()
        {
            // Only used is set on a product; both ids are deleted together.
            int used = Option("crys_type", "H35d-M"), unused = Option("crys_type", "H35d-N");
            using (var db = Config.MesMain())
                Assert.True(db.Execute("insert into config_products (product_code, crys_type_id, crys_type_desc, crys_type_value) values ('H35d-P1', " + used + ", 'H35d-M', 'H35d-M')").Success);
            var deleted = await _app.Client("op-admin").Call("POST", "/api/option/DelOption", new { Ids = new[] { used, unused }, IsCheck = 1 });
            Assert.Equal("", (string)deleted.Json["data"]);
            // The forced delete resets the product's crys_type_id to 0.
            Assert.Equal("0", Cell(Config.MesMain, "select crys_type_id from config_products where product_code = 'H35d-P1'"));
        }

        [Fact]
        public async Task AForcedUnitDeleteClearsTheUnitOnTheMaterialsAndBomsThatUseIt()
        {
            int material = Option("uom", "H35d-KG"), bom = Option("uom", "H35d-PC");
            using (var db = Config.MesLevel4())
                Assert.True(db.Execute("insert into df_part_type (part_type, part_type_uom, active_flag) values ('H35d-T1', 'H35d-KG', 1)").Success);
            using (var db = Config.MesMain())
                Assert.True(db.Execute("insert into config_bom (product_code, bom_part_nbr, uom) values ('H35d-P2', 'H35d-B1', 'H35d-PC')").Success);
            // The type's unit and the BOM's unit are both cleared to "" after the forced unit
            // delete.
            var deleted = await _app.Client("op-admin").Call("POST", "/api/option/DelOptionUom", new { Ids = new[] { material, bom }, IsCheck = 1 });
            Assert.Equal("", (string)deleted.Json["data"]);
            Assert.Equal("", Cell(Config.MesLevel4, "select part_type_uom from df_part_type where part_type = 'H35d-T1'"));
            Assert.Equal("", Cell(Config.MesMain, "select uom from config_bom where product_code = 'H35d-P2'"));
        }

        [Fact]
        public async Task AForcedProcessTypeDeleteClearsItOnTheProductFlowsThatUseIt()
        {
            var id = Option("process_type", "H35d-PT");
            using (var db = Config.MesMain())
                Assert.True(db.Execute("insert into config_product_process (product_code, ProcessTypeId, ProcessTypeName) values ('H35d-P3', " + id + ", 'H35d-PT')").Success);
            var deleted = await _app.Client("op-admin").Call("POST", "/api/option/DelOptionProcessType", new { Ids = new[] { id }, IsCheck = 1 });
            Assert.Equal("", (string)deleted.Json["data"]);
            // The product flow's ProcessTypeId is reset to 0.
            Assert.Equal("0", Cell(Config.MesMain, "select ProcessTypeId from config_product_process where product_code = 'H35d-P3'"));
        }

        [Fact]
        public async Task AForcedLabelDeleteClearsTheLabelOnTheProductsThatUseIt()
        {
            using (var db = Config.MesMain())
            {
                Assert.True(db.Execute("insert into df_familys (family_code, descriptions, active_flag) values ('H37a-F1', 'H37a-F1', 1)").Success);
                Assert.True(db.Execute("insert into config_products (product_code, family_code) values ('H37a-P1', 'H37a-F1')").Success);
            }
            var deleted = await _app.Client("op-admin").Call("POST", "/api/option/deleteDfFamily", new { Codes = new[] { "H37a-F1" }, IsCheck = 1 });
            Assert.Equal("", (string)deleted.Json["data"]);
            // The product's family_code is cleared to "" once its family is deleted.
            Assert.Equal("", Cell(Config.MesMain, "select family_code from config_products where product_code = 'H37a-P1'"));
        }

        [Fact]
        public async Task AWorkOrderAttributeOptionIsRenamedToANewName()
        {
            var client = _app.Client("op-admin");
            // The add returns the new id as a string; it is parsed for the update and reused in
            // the SQL check.
            var id = (string)(await client.Call("POST", "/api/option/addWoAttributeOption", new { Code = "H37a-C1", Name = "H37a-old", UserName = "op-admin" })).Json["data"];
            var renamed = await client.Call("POST", "/api/option/updateWoAttributeOption", new { Id = int.Parse(id), Name = "H37a-new" });
            Assert.Equal(1, (int)renamed.Json["status"]);
            Assert.Equal("H37a-new", Cell(Config.MesMain, "select Name from WoAttributeOption where Id = " + id));
        }
    }
}
