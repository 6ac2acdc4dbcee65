/*
 * Returns raw table rows and schema metadata over HTTP. Three GET endpoints run fixed ordered
 * selects through the injected repository. The small-fields endpoint opens four configured
 * databases and runs the same catalog query against each. It groups user-table columns of two type
 * codes that fall under a length limit and are not 32 or 64 long, returning them as table, column,
 * xtype and length.
 */
using Microsoft.AspNetCore.Mvc;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using WebMes_L8.Infrastructure.Entity.L8;
using WebMes_L8.Infrastructure.Interfaces;
using System;
using Apewer.Source;

namespace WebMes_L8.Controllers
{
    public class ModelsController : BaseController
    {
        private IRepository _repo;

        public ModelsController(IRepository repo)
        {
            _repo = repo;
        }

        /// <summary>
        /// Shared wrapper: the query result is sent as Success, and any exception becomes Failure,
        /// so the list endpoints never throw.
        /// </summary>
        IActionResult Records<T>(string sql) where T : class, new()
        {
            try { return Success(_repo.Query<T>(sql)); }
            catch (global::System.Exception ex) { return Failure(ex); }
        }

        [Route("api/models/config_workstation"), HttpGet]
        public IActionResult ListWorkstation()
        {
            return Records<config_workstation>("select * from config_workstation order by wks_id");
        }

        [Route("api/models/df_areas"), HttpGet]
        public IActionResult df_areas()
        {
            return Records<df_areas>("select * from df_areas order by area_code");
        }

        [Route("api/models/df_lines"), HttpGet]
        public IActionResult df_lines()
        {
            return Records<df_lines>("select * from df_lines order by line_id");
        }

        /// <summary>
        /// Builds table → column → (xtype, length) from the catalog. Both levels are sorted
        /// dictionaries, so output is ordered by table name and then column name regardless of the
        /// SQL ordering.
        /// </summary>
        static SortedDictionary<string, SortedDictionary<string, Tuple<int, int>>> QuerySmallFields(string store, SqlClient source)
        {
            // Only user tables (type 'u') are included. Code 167 must be shorter than 50 and code
            // 231 shorter than 100, and lengths 32 and 64 are excluded, so a 40-length column of
            // code 167 is kept while a 32-length one is dropped.
            var sql = @"
select t.name as [table], c.name as [column], c.xtype, c.length
from sysobjects t
left join syscolumns c on t.id = c.id
where t.type = 'u'
    and c.length not in (32, 64)
    and ((c.xtype = 167 and c.length < 50) or (c.xtype = 231 and c.length < 100))
order by t.name, c.name
";
            var dictionary = new SortedDictionary<string, SortedDictionary<string, Tuple<int, int>>>();
            using var query = source.Query(sql);
            for (int r = 0; r < query.Rows; r++)
            {
                var table = query.Text(r, "table");
                var column = query.Text(r, "column");
                var type = query.Int32(r, "xtype");
                var length = query.Int32(r, "length");
                // The first row seen for a table creates its column map; later rows reuse it.
                if (!dictionary.TryGetValue(table, out var columns))
                {
                    columns = new SortedDictionary<string, Tuple<int, int>>();
                    dictionary.Add(table, columns);
                }
                // If a table/column pair appears twice, the first row's type and length are kept
                // and the duplicate is ignored.
                if (!columns.ContainsKey(column))
                {
                    columns.Add(column, new Tuple<int, int>(type, length));
                }
            }
            return dictionary;
        }

        [Route("api/models/querySmallFields"), HttpGet]
        public IActionResult QuerySmallFields()
        {
            // All four connections stay open until the response object has been fully built with
            // ToArray, then are disposed in reverse order.
            using (var database = Config.MesAuth())
            using (var level2 = Config.MesLevel2())
            using (var level4 = Config.MesLevel4())
            using (var main = Config.MesMain())
            {
                return Success(new
                {
                    auth = new { tables = QuerySmallFields("auth", database).Select(x => new { table = x.Key, columns = x.Value.Select(y => new { column = y.Key, xtype = y.Value.Item1, length = y.Value.Item2 }).ToArray() }).ToArray() },
                    level2 = new { tables = QuerySmallFields("level2", level2).Select(x => new { table = x.Key, columns = x.Value.Select(y => new { column = y.Key, xtype = y.Value.Item1, length = y.Value.Item2 }).ToArray() }).ToArray() },
                    level4 = new { tables = QuerySmallFields("level4", level4).Select(x => new { table = x.Key, columns = x.Value.Select(y => new { column = y.Key, xtype = y.Value.Item1, length = y.Value.Item2 }).ToArray() }).ToArray() },
                    main = new { tables = QuerySmallFields("main", main).Select(x => new { table = x.Key, columns = x.Value.Select(y => new { column = y.Key, xtype = y.Value.Item1, length = y.Value.Item2 }).ToArray() }).ToArray() }
                });
            }
        }
    }
}
