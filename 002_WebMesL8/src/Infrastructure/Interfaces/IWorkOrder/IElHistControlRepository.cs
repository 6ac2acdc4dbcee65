using WebMes_L8.Infrastructure.Entity.L8;

namespace WebMes_L8.Infrastructure.Interfaces.IWorkOrder
{
    /// <summary>
    /// Repository for EL history records.
    /// </summary>
    public interface IElHistControlRepository : IRepository<el_hist>
    {
        /// <summary>
        /// 获取EL等级
        /// </summary>
        /// <param name="Serialnbr"></param>
        /// <param name="lineId"></param>
        /// <returns></returns>
        object ExecSpMarkLabelZx(string Serialnbr, string lineId);

    }
}
