/*
 * Reads and updates nameplate check data across the repository's own table and the
 * nameplate_check_size and nx_parameter tables, sending caller values as named parameters. Lookups
 * bind null strings as empty strings; single-row lookups return null when Query returns null and
 * otherwise take the first row. The two updates build SqlParameter arrays from record fields
 * through Text and run them on a source from NewSource that is disposed after the call. Their
 * WHERE clauses use the same key columns the matching lookups filter by.
 */
using Apewer;
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.SqlClient;
using System.Linq;
using WebMes_L8.Infrastructure.Entity.L8;
using WebMes_L8.Infrastructure.Interfaces.IManufacture;
using WebMes_L8.Infrastructure.unitOfWork;

namespace WebMes_L8.Infrastructure.Repositories.Manufacture
{
    public class NameplateCheckRepository : Repository<nameplate_check>, INameplateCheckRepository
    {
        public NameplateCheckRepository(IUnitOfWork unitOfWork) : base(unitOfWork)
        {

        }

        public nameplate_check[] ListNameplateCheck()
        {
            // Returns every row, whatever its _flag, ordered by createTime.
            string sql = "select * from " + Table + " order by createTime";
            return Query<nameplate_check>(sql);
        }

        public string[] AllSN()
        {
            // Reads family_code from the repository's table qualified with the
            // mes_level2_iface.dbo database and schema, with no _flag filter.
            string sql = "select family_code from mes_level2_iface.dbo." + Table;
            return Column(sql);
        }

        public nameplate_check_size[] ListNameplateCheckSize()
        {
            string sql = "select * from nameplate_check_size order by createTime";
            return Query<nameplate_check_size>(sql);
        }

        public nx_parameter[] ListNxParameter()
        {
            string sql = "select * from nx_parameter order by createTime";
            return Query<nx_parameter>(sql);
        }
        public nx_parameter[] Listnxdata(string family_code_power)
        {
            string sql = "select * from nx_parameter where  Ccode = @ccode";
            // A null family_code_power becomes an empty string, so only rows whose Ccode is empty
            // can match.
            var conditions = new Dictionary<string, object>() { { "@ccode", family_code_power ?? "" } };
            return Query<nx_parameter>(sql, conditions);
        }

        public nameplate_check ListNameplateCheckByFamily(string family, string power, string module_size, string fuse, string weight)
        {
            // All five attributes must match; each @name in the SQL has a matching dictionary key,
            // and nulls are bound as empty strings.
            string sql = "select * from " + Table + " where family_code = @family and stc_power = @power and series_fuse = @fuse and module_size = @module_size and weight = @weight";
            var conditions = new Dictionary<string, object>()
            {
                { "@family", family ?? "" },
                { "@power", power ?? "" },
                { "@fuse", fuse ?? "" },
                { "@module_size", module_size ?? "" },
                { "@weight", weight ?? "" },
            };
            nameplate_check[] result = Query<nameplate_check>(sql, conditions);
            if (result == null) return null;
            // Several rows can match and there is no ORDER BY, so the first row the database
            // returns is used, with null passed as the fallback.
            return result.First(default(nameplate_check));
        }

        public nameplate_check[] ListNameplateCheckByFamilyPower(string family,string module_size, string power)
        {
            // The argument order is family, module_size, power, unlike ListNameplateCheckByFamily;
            // without fuse and weight the result can hold several rows.
            string sql = "select * from " + Table + " where family_code = @family and stc_power = @power and module_size = @module_size";
            var conditions = new Dictionary<string, object>()
            {
                { "@family", family ?? "" },
                { "@power", power ?? "" },
                { "@module_size", module_size ?? "" },
            };
            return Query<nameplate_check>(sql, conditions);
        }

        public nx_parameter ListNameplateCheckSizeByFamily(string family)
        {
            // Same Ccode filter as Listnxdata, reduced to a single row.
            string sql = "select * from nx_parameter where Ccode = @ccode";
            var conditions = new Dictionary<string, object>() { { "@ccode", family ?? "" } };
            nx_parameter[] result = Query<nx_parameter>(sql, conditions);
            if (result == null) return null;
            return result.First(default(nx_parameter));
        }

        public nameplate_check_size ListNameplateCheckSizeByFuse(string family,string module_size,string series_fuse)
        {
            // One size row keyed on family, module size and series fuse.
            string sql = "select * from nameplate_check_size where family_code = @family and module_size = @module_size and series_fuse = @series_fuse";
            var conditions = new Dictionary<string, object>()
            {
                { "@family", family ?? "" },
                { "@module_size", module_size ?? "" },
                { "@series_fuse", series_fuse ?? "" },
            };
            nameplate_check_size[] result = Query<nameplate_check_size>(sql, conditions);
            if (result == null) return null;
            return result.First(default(nameplate_check_size));
        }

        public object UpdateNameplateCheck(nameplate_check record)
        {
            // Overwrites the four stc electrical values on rows matching all five key fields; the
            // embedded line breaks only format the statement text.
            string sql = "update " + Table + " \r\n                    set stc_vmp = @stc_vmp,stc_imp = @stc_imp,stc_voc = @stc_voc,stc_isc = @stc_isc\r\n                    where family_code = @family_code and stc_power = @stc_power and module_size = @module_size and series_fuse = @series_fuse and weight = @weight";
            // Text turns each field into a string, with null becoming empty, so every SqlParameter
            // gets a non-null value.
            var parameters = new IDataParameter[]
            {
                new SqlParameter("@stc_vmp", Text(record.stc_vmp)),
                new SqlParameter("@stc_imp", Text(record.stc_imp)),
                new SqlParameter("@stc_voc", Text(record.stc_voc)),
                new SqlParameter("@stc_isc", Text(record.stc_isc)),
                new SqlParameter("@family_code", Text(record.family_code)),
                new SqlParameter("@stc_power", Text(record.stc_power)),
                new SqlParameter("@module_size", Text(record.module_size)),
                new SqlParameter("@series_fuse", Text(record.series_fuse)),
                new SqlParameter("@weight", Text(record.weight)),
            };
            // Runs on its own source from NewSource, disposed by the using block, and returns the
            // Execute result as object.
            using (var source = NewSource())
            {
                return source.Execute(sql, parameters);
            }
        }
        public object UpdateNameplateCheckSize(nx_parameter record)
        {
            // Updates Acode and Bcode on every nx_parameter row sharing this Ccode.
            string sql = "update nx_parameter\r\n                    set Acode = @acode,Bcode = @bcode\r\n                    where Ccode = @ccode";
            var parameters = new IDataParameter[]
            {
                new SqlParameter("@acode", Text(record.Acode)),
                new SqlParameter("@bcode", Text(record.Bcode)),
                new SqlParameter("@ccode", Text(record.Ccode)),
            };
            using (var source = NewSource())
            {
                return source.Execute(sql, parameters);
            }
        }

        /// <summary>
        /// Convert.ToString already maps a null object to an empty string; the ?? also covers a
        /// value whose ToString yields null.
        /// </summary>
        private static string Text(object value)
        {
            return Convert.ToString(value) ?? "";
        }
    }
}
