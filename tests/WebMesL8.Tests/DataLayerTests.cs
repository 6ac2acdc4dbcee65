/*
 * Checks the part-attribute repository and the unit of work as the program's DI container builds
 * them, each test taking them from a scope of the shared host. Rows are written through the
 * repository, plus one part value inserted straight into the main database, then read back
 * filtered, joined and paged. The transaction test writes through three InTran calls and then
 * reads from a new scope to see which rows remain.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.Extensions.DependencyInjection;
using WebMes_L8.Domain.ViewModel;
using WebMes_L8.Infrastructure.Entity.L8;
using WebMes_L8.Infrastructure.Interfaces.IMaterial;
using WebMes_L8.Infrastructure.unitOfWork;
using Xunit;

namespace WebMesL8.Tests
{
    /// <summary>The data layer through the program's own DI: a repository that the services take, and the unit of work.</summary>
    public class DataLayerTests
    {
        private readonly TestApp _app = TestApp.Shared;

        /// <summary>
        /// Derives the description and name from the type and code; for example, code dl-a2 gets
        /// the name dl-a2-name. Active defaults to 1.
        /// </summary>
        static df_part_attr Attr(string type, string code, byte active = 1) =>
            new df_part_attr { part_type = type, descriptions = type + "-desc", attr_code = code, attr_name = code + "-name", active_flag = active };

        /// <summary>
        /// Reads part dl-p1's dl-glass attributes two rows a page. The repository writes the total
        /// row count into total, and each row is read as a dictionary keyed by column name.
        /// </summary>
        static List<IDictionary<string, object>> IssueAttr(IDfPartAttrRepository repository, int page, ref int total) =>
            repository.GetIssueAttr(new GetIssueAttrModel { PartType = "dl-glass", PartNbr = "dl-p1", Page = page, PageSize = 2 }, ref total).Cast<IDictionary<string, object>>().ToList();

        [Fact]
        public void ARepositoryReadsBackTheRowsItWrote()
        {
            using var scope = _app.Host.Services.CreateScope();
            var repository = scope.ServiceProvider.GetRequiredService<IDfPartAttrRepository>();
            // dl-a4 is inactive and dl-b1 has another type, so neither may show in the filtered or
            // paged results.
            foreach (var attr in new[] { Attr("dl-glass", "dl-a1"), Attr("dl-glass", "dl-a2"), Attr("dl-glass", "dl-a3"), Attr("dl-glass", "dl-a4", 0), Attr("dl-frame", "dl-b1") })
                Assert.True(repository.AddPartAttr(attr));
            // Only dl-a2 gets a value for dl-p1, so the join leaves the value null for dl-a1 and
            // dl-a3.
            using (var db = WebMes_L8.Config.MesMain())
                Assert.True(db.Execute("insert into config_mat_attr (part_nbr, part_type, attr_code, attr_value) values ('dl-p1', 'dl-glass', 'dl-a2', '3.2mm')").Success);

            // Filtered: active attributes of one part type.
            var filtered = repository.GetPartList(new DfPartAttrGet { ActiveFlag = "1", PartType = new[] { "dl-glass" } });
            Assert.Equal(new[] { "dl-a1", "dl-a2", "dl-a3" }, filtered.Select(a => a.attr_code).OrderBy(c => c));
            Assert.Equal("dl-a2-name", filtered.Single(a => a.attr_code == "dl-a2").attr_name);

            // Joined with the part's values and paged: two pages of two hold the three active attributes.
            int total = 0, total2 = 0;
            var first = IssueAttr(repository, 1, ref total);
            var second = IssueAttr(repository, 2, ref total2);
            // The total is 3 even though page 1 holds only 2 rows.
            Assert.Equal(3, total);
            Assert.Equal(2, first.Count);
            Assert.Equal(new[] { "dl-a1", "dl-a2", "dl-a3" }, first.Concat(second).Select(r => (string)r["attr_code"]).OrderBy(c => c));
            var rows = first.Concat(second).ToDictionary(r => (string)r["attr_code"]);
            Assert.Equal("3.2mm", rows["dl-a2"]["attr_value"]);
            Assert.Null(rows["dl-a1"]["attr_value"]);
            Assert.Equal("dl-p1", rows["dl-a1"]["part_nbr"]);
            Assert.Equal("dl-a3-name", rows["dl-a3"]["attr_name"]);
        }

        [Fact]
        public void InTranLeavesNothingBehindWhenTheWorkFails()
        {
            using (var scope = _app.Host.Services.CreateScope())
            {
                var unit = scope.ServiceProvider.GetRequiredService<IUnitOfWork>();
                var repository = scope.ServiceProvider.GetRequiredService<IDfPartAttrRepository>();
                // The added row comes before the throw. InTran lets the exception out, and the row
                // must not survive the rollback.
                Action throws = () => { Assert.True(repository.AddPartAttr(Attr("dl-tran", "dl-t1"))); throw new InvalidOperationException("fails"); };
                Assert.Throws<InvalidOperationException>(() => unit.InTran(throws));
                // A false result also rolls back: the add succeeds, the lambda returns false, and
                // InTran returns that false.
                Assert.False(unit.InTran(() => repository.AddPartAttr(Attr("dl-tran", "dl-t2")) && false));
                Assert.True(unit.InTran(() => repository.AddPartAttr(Attr("dl-tran", "dl-t3"))));
            }
            // A new scope reads the rows after the work, and only dl-t3 remains.
            using (var scope = _app.Host.Services.CreateScope())
            {
                var fresh = scope.ServiceProvider.GetRequiredService<IDfPartAttrRepository>().GetPartList(new DfPartAttrGet { PartType = new[] { "dl-tran" } });
                Assert.Equal(new[] { "dl-t3" }, fresh.Select(a => a.attr_code));
            }
        }
    }
}
