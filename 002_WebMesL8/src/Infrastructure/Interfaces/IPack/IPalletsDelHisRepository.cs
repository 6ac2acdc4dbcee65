using WebMes_L8.Infrastructure.Entity.L8;

namespace WebMes_L8.Infrastructure.Interfaces.IPack
{
    /// <summary>
    /// Repository of pallets_del_his rows.
    /// </summary>
    public interface IPalletsDelHisRepository : IRepository<pallets_del_his>
    {
    }
}
