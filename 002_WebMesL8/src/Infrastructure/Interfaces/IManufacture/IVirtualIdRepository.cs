/*
 * Adds virtual id config queries by work order, workstation or both, write detail reads, and a
 * print request query keyed by area, line, workstation and an after value.
 */
using WebMes_L8.Infrastructure.Entity.L8;

namespace WebMes_L8.Infrastructure.Interfaces.IManufacture
{
    public interface IVirtualIdRepository : IRepository<ConfigVirtualId>
    {
        ConfigVirtualId[] QueryConfigByWorkOrder(string workOrder);
        ConfigVirtualId QueryConfigSingle(string wksId, string workOrder);
        ConfigVirtualId[] AllConfigs();
        ConfigVirtualId[] QueryConfig(string wksId);
        /// <summary>
        /// Omitted arguments become 0, 0 and Sort.Descend, so QueryWriteDetailByWksId(id) is the
        /// same call as QueryWriteDetailByWksId(id, 0, 0, Sort.Descend).
        /// </summary>
        VirtualIdWriteDetail[] QueryWriteDetailByWksId(string wksId, long begin = 0, long end = 0, Sort sort = Sort.Descend);
        VirtualIdPrintRequest[] DispatchPrint(string areaCode, string lineId, string wksId, long after);
    }
}
