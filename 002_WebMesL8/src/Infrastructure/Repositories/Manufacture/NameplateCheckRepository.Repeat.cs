/*
 * Reads and updates nameplate check data across the repository's own table and the
 * nameplate_check_size and nx_parameter tables, building every statement as text with caller
 * values passed through Escape and quoted. Lookups return whole arrays or the first match, null
 * when there is none. The two update methods key their WHERE clauses on the same columns the
 * matching single-row lookups filter by.
 */
using System;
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

        /// <summary>
        /// Converts any value with Convert.ToString before Escape, so the update methods can quote
        /// fields that are not strings.
        /// </summary>
        private string SqlText(object value)
        {
            return Escape(Convert.ToString(value));
        }

        public nameplate_check[] ListNameplateCheck()
        {
            var sql = $"select * from {Table} order by createTime";
            return Query<nameplate_check>(sql);
        }

        public String[] AllSN()
        {
            // Only rows with _flag 1 contribute a family_code; the single selected column comes
            // back as a string array.
            var sql = $"select family_code from {Table} where _flag = 1";
            return Column(sql);
        }

        public nameplate_check_size[] ListNameplateCheckSize()
        {
            var sql = $"select * from nameplate_check_size order by createTime";
            return Query<nameplate_check_size>(sql);
        }
        public nx_parameter[] ListNxParameter()
        {
            var sql = $"select * from nx_parameter order by createTime";
            return Query<nx_parameter>(sql);
        }
        //判断family code 是否在铭牌检测
        public nx_parameter[] Listnxdata(string family_code_power)
        {
            // Matches nx_parameter rows on Ccode, the same key that ListNameplateCheckSizeByFamily
            // and UpdateNameplateCheckSize use.
            var sql = "select * from nx_parameter where  Ccode = '" + Escape(family_code_power) + "'";
            return Query<nx_parameter>(sql);
        }

        public nameplate_check ListNameplateCheckByFamily(string family, string power, string module_size, string fuse,string weight)
        {
            // All five attributes must match exactly; when several rows do, the first one returned
            // is used, as no ordering is applied.
            var sql = $"select * from {Table} where family_code = '{Escape(family)}' and stc_power = '{Escape(power)}' and series_fuse = '{Escape(fuse)}' and module_size = '{Escape(module_size)}' and weight='{Escape(weight)}'";
            var data = Query<nameplate_check>(sql);
            return data == null ? null : data.FirstOrDefault();
        }

        public nameplate_check[] ListNameplateCheckByFamilyPower(string family, string module_size, string power)
        {
            // Same filter as ListNameplateCheckByFamily minus fuse and weight, so several rows may
            // come back; note the argument order is family, module_size, power.
            var sql = $"select * from {Table} where family_code = '{Escape(family)}' and stc_power = '{Escape(power)}' and module_size = '{Escape(module_size)}'";
            return Query<nameplate_check>(sql);
        }
        public nx_parameter ListNameplateCheckSizeByFamily(string family)
        {
            var sql = $"select * from nx_parameter where Ccode = '{Escape(family)}'";
            var data = Query<nx_parameter>(sql);
            // Returns the first nx_parameter with this Ccode, or null when the query yields
            // nothing.
            return data == null ? null : data.FirstOrDefault();
        }
        public nameplate_check_size ListNameplateCheckSizeByFuse(string family, string module_size,string series_fuse)
        {
            // Looks up one size row by family, module size and series fuse, returning the first
            // match or null.
            var sql = $"select * from nameplate_check_size where family_code = '{Escape(family)}' and module_size = '{Escape(module_size)}' and series_fuse='{Escape(series_fuse)}'";
            var data = Query<nameplate_check_size>(sql);
            return data == null ? null : data.FirstOrDefault();

        }
        public object UpdateNameplateCheck(nameplate_check record)
        {
            // Overwrites only the four stc electrical values, on rows matching all five key
            // fields; the Execute result is returned as object.
            var sql = $@"update {Table} 
                    set stc_vmp = '{SqlText(record.stc_vmp)}',stc_imp = '{SqlText(record.stc_imp)}',stc_voc = '{SqlText(record.stc_voc)}',stc_isc = '{SqlText(record.stc_isc)}'
                    where family_code = '{SqlText(record.family_code)}' and stc_power = '{SqlText(record.stc_power)}' and module_size = '{SqlText(record.module_size)}'and series_fuse = '{SqlText(record.series_fuse)}' and weight='{SqlText(record.weight)}'";
            return Execute(sql);
        }
        public object UpdateNameplateCheckSize(nx_parameter record)
        {
            // Changes Acode and Bcode on every nx_parameter row that shares this Ccode.
            var sql = $@"update nx_parameter
                    set Acode = '{SqlText(record.Acode)}',Bcode='{SqlText(record.Bcode)}'
                    where Ccode = '{SqlText(record.Ccode)}'";
            return Execute(sql);
        }
    }
}
