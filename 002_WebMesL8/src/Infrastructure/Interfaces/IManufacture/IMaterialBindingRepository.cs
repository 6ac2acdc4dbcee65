/*
 * Adds to IRepository<MaterialBinding> one insert that reports its outcome as a bool.
 */
using WebMes_L8.Infrastructure.Entity.L8;

namespace WebMes_L8.Infrastructure.Interfaces.IManufacture
{
    public interface IMaterialBindingRepository : IRepository<MaterialBinding>
    {
        bool Insert(MaterialBinding data);
    }
}
