/*
 * Adds to IRepository<assembly_basis> one insert that returns a bool.
 */
using WebMes_L8.Infrastructure.Entity.L8;

namespace WebMes_L8.Infrastructure.Interfaces.IPreparation
{
    public interface IAssemblyBasisRepository : IRepository<assembly_basis>
    {
        bool Insert(assembly_basis data);
    }
}
