using WebMes_L8.Infrastructure.Entity.L8;

namespace WebMes_L8.Infrastructure.Interfaces.IWorkOrder
{
    /// <summary>
    /// Repository of valid_plant rows.
    /// </summary>
    public interface IValidPlantRepository : IRepository<valid_plant>
    {
    }
}
