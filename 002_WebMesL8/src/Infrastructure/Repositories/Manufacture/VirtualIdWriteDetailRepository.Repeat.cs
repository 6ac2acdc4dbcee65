/*
 * Reads write-detail rows from mes_main.dbo.virtualId_write_detail, either by config key or by
 * write-time range with an optional number match, adding the owning config's work order.
 */
using System.Linq;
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
            // Returns live rows for one config key whose write_results is not 2.
            string sql = "select * from mes_main.dbo.virtualId_write_detail where _flag = 1 and write_results!=2 and config_key = '" + Escape(configKey) + "'";
            return Query<VirtualIdWriteDetail>(sql);
        }

        public virtualIddata[] QueryDetialByWriteTime(long begin, long end, string Number)
        {
            string sql = $@"select a.*,b.workorder from mes_main.dbo.virtualId_write_detail  a
                                 left join config_virtualId b on a.config_key = b._key
                                 where a._flag = 1  and b._flag = 1  ";
            // Zero or negative bounds are skipped; set bounds form a half-open range on
            // write_stamp.
            if (begin > 0) sql += $" and write_stamp >= {begin}";
            if (end > 0) sql += $" and write_stamp < {end}";
            // Number is a substring match: escaped, then wrapped in % on both sides.
            if (Number.NotEmpty()) sql += " and   number like '%" + Escape(Number) + "%' ";
            return Query<virtualIddata>(sql);
        }
    }
}
