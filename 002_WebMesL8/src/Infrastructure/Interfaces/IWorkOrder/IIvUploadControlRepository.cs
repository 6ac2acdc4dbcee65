/*
 * Repository contract for IvUploadControl records, read per work order or by work order and gear,
 * with add, update and delete that return an int.
 */
using System.Collections.Generic;
using WebMes_L8.Infrastructure.Entity.MesMain;

namespace WebMes_L8.Infrastructure.Interfaces.IWorkOrder
{
    public interface IIvUploadControlRepository : IRepository<IvUploadControl>
    {
        List<object> GetListByWorkOrder(string workOrder);
        IvUploadControl GetByWorkOrderAndGear(string workOrder, string gear);

        int Add(IvUploadControl model);
        int Update(IvUploadControl model);
        int Delete(int id);
    }
}
