using WebMes_L8.Infrastructure.Entity.L8;

namespace WebMes_L8.Infrastructure.Interfaces.IPack
{
    /// <summary>
    /// Repository of closetIn_pallets_replace rows.
    /// </summary>
    public interface IClosetInPalletsReplaceRepository : IRepository<closetIn_pallets_replace>
    {
    }
}
