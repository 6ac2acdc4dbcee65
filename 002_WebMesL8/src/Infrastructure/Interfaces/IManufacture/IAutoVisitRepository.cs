/*
 * Adds to IRepository<AutoVisit> one array query by workstation id bounded by two int ids.
 */
using WebMes_L8.Infrastructure.Entity.MesMain;

namespace WebMes_L8.Infrastructure.Interfaces.IManufacture
{
    public interface IAutoVisitRepository : IRepository<AutoVisit>
    {
        AutoVisit[] QueryById(string wksId, int afterId, int beforeId);
    }
}
