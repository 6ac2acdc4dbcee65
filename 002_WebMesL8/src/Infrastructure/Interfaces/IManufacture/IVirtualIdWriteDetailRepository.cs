/*
 * Adds write detail reads by config key and by a long begin/end range plus a number; the range
 * query returns virtualIddata rather than VirtualIdWriteDetail.
 */
#region using

using WebMes_L8.Infrastructure.Entity.L8;

#endregion using

namespace WebMes_L8.Infrastructure.Interfaces.IManufacture
{
    public interface IVirtualIdWriteDetailRepository : IRepository<VirtualIdWriteDetail>
    {
        VirtualIdWriteDetail[] QueryDetialByConfigKey(string configKey);
        virtualIddata[] QueryDetialByWriteTime(long begin, long end, string Number);
    }
}
