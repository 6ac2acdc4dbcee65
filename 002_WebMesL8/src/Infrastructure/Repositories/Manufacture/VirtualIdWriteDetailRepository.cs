/*
 * Reads write-detail rows from mes_main.dbo.virtualId_write_detail, either by config key or by
 * write-time range with an optional number filter, adding the owning config's work order to each
 * time-range row.
 */
using Apewer;
using System.Collections.Generic;
using System.Linq;
using System.Data.SqlClient;
using System.Linq.Expressions;
using WebMes_L8.Infrastructure.Entity.L8;
using WebMes_L8.Infrastructure.Interfaces.IManufacture;
using WebMes_L8.Infrastructure.unitOfWork;

namespace WebMes_L8.Infrastructure.Repositories.Manufacture
{
    public class VirtualIdWriteDetailRepository : Repository<VirtualIdWriteDetail>, IVirtualIdWriteDetailRepository
    {
        public VirtualIdWriteDetailRepository(IUnitOfWork unitOfWork) : base(unitOfWork)
        {

        }

        public VirtualIdWriteDetail[] QueryDetialByConfigKey(string configKey)
        {
            // Returns live rows whose write_results is not 3; a null key is bound as empty.
            string sql = "select * from mes_main.dbo.virtualId_write_detail where _flag = 1 and write_results!=3 and config_key = @configkey";
            var conditions = new Dictionary<string, object>() { { "@configkey", configKey ?? "" } };
            return Query<VirtualIdWriteDetail>(sql, conditions);
        }

        public virtualIddata[] QueryDetialByWriteTime(long begin,long end, string  Number)
        {
            string sql = $@"select a.*,b.workorder from mes_main.dbo.virtualId_write_detail  a
                                 left join config_virtualId b on a.config_key = b._key
                                 where a._flag = 1  and b._flag = 1  ";
            // Only positive bounds apply, e.g. begin 100 and end 0 keeps stamps from 100 upward,
            // and end is exclusive.
            if (begin > 0) { sql += $" and write_stamp >= {begin}"; }
            if (end > 0) { sql += $" and write_stamp < {end}"; }
            var conditions = new Dictionary<string, object>();
            // The % wildcards are added to the bound value, not the SQL, so the number matches as
            // a substring; with no number the dictionary stays empty.
            if (Number.NotEmpty()) { sql+= " and   number like @number "; conditions.Add("@number", "%" + Number + "%"); }
            return Query<virtualIddata>(sql, conditions);
        }
    }
}
