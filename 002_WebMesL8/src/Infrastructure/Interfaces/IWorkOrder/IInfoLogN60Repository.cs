using WebMes_L8.Infrastructure.Entity.L8;

namespace WebMes_L8.Infrastructure.Interfaces.IWorkOrder
{
    /// <summary>
    /// Repository of InfoLogN60 rows.
    /// </summary>
    public interface IInfoLogN60Repository : IRepository<InfoLogN60>
    {
    }
}
