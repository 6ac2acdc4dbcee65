/*
 * Stores and reads per-work-order, per-gear IV limit rows (Pmax, ambient temperature, FF, ISC and
 * VOC ranges) in the IvUploadControl table through the Db client inherited from Repository. Reads
 * use raw SQL or a typed query, and writes go straight to the table.
 */
using System.Collections.Generic;
using System.Linq;
using WebMes_L8.Infrastructure.Entity.MesMain;
using WebMes_L8.Infrastructure.Interfaces;
using WebMes_L8.Infrastructure.Interfaces.IWorkOrder;
using WebMes_L8.Infrastructure.unitOfWork;

namespace WebMes_L8.Infrastructure.Repositories.WorkOrder
{
    public class IvUploadControlRepository : Repository<IvUploadControl>, IIvUploadControlRepository
    {
        public IvUploadControlRepository(IUnitOfWork unitOfWork) : base(unitOfWork)
        {
        }

        public List<object> GetListByWorkOrder(string workOrder)
        {
            string sql = @"
SELECT a.Id,
       a.WorkOrder,
       a.Gear,
       a.PmaxMin,
       a.PmaxMax,
       a.TempEnvMin,
       a.TempEnvMax,
       a.FFMin,
       a.FFMax,
       a.ISCMin,
       a.ISCMax,
       a.VOCMin,
       a.VOCMax
FROM mes_main.dbo.IvUploadControl a
WHERE a.WorkOrder = @WorkOrder";
            return Db.SqlQueryable<object>(sql).AddParameters(new
            {
                WorkOrder = workOrder
            }).ToList();
        }

        public IvUploadControl GetByWorkOrderAndGear(string workOrder, string gear)
        {
            // Both work order and gear must match, and only the first matching row is returned.
            return Db.Queryable<IvUploadControl>().Where(it => it.WorkOrder == workOrder && it.Gear == gear).First();
        }

        public int Add(IvUploadControl model)
        {
            // The database-generated identity is written back onto model so the caller holds the
            // new Id.
            var id = Db.Insertable<IvUploadControl>(model).ExecuteReturnIdentity();
            model.Id = id;
            return id;
        }

        public int Update(IvUploadControl model)
        {
            // Returns the affected row count.
            return Db.Updateable<IvUploadControl>(model).ExecuteCommand();
        }

        public int Delete(int id)
        {
            // Returns the affected row count, 0 when no row has that id.
            return Db.Deleteable<IvUploadControl>().Where(it => it.Id == id).ExecuteCommand();
        }
    }
}
