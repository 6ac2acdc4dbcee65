using WebMes_L8.Infrastructure.Entity.L8;

namespace WebMes_L8.Infrastructure.Interfaces.IWorkOrder
{
    /// <summary>
    /// Repository of Serial_Baseinfo_Model rows.
    /// </summary>
    public interface ISerialBaseinfoModelRepository : IRepository<Serial_Baseinfo_Model>
    {
    }
}
