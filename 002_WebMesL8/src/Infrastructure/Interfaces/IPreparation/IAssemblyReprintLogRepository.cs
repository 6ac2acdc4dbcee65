/*
 * Adds to IRepository<assembly_Reprintlog> one insert that returns a bool.
 */
using WebMes_L8.Infrastructure.Entity.L8;

namespace WebMes_L8.Infrastructure.Interfaces.IPreparation
{
    public interface IAssemblyReprintLogRepository : IRepository<assembly_Reprintlog>
    {
        bool Insert(assembly_Reprintlog data);
    }
}
