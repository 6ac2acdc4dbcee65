using System.Collections.Generic;
using System.Linq;
using WebMes_L8.Infrastructure.Interfaces.IProduce;
using WebMes_L8.Infrastructure.Entity;
using WebMes_L8.Infrastructure.Entity.L8;
using WebMes_L8.Infrastructure.unitOfWork;
using SqlSugar;

namespace WebMes_L8.Infrastructure.Repositories.Produce
{
    public class TraceWorkstationLaminateAutoRepository : Repository<trace_workstation_laminate_auto>, ITraceWorkstationLaminateAutoRepository
    {
        public TraceWorkstationLaminateAutoRepository(IUnitOfWork unitOfWork) : base(unitOfWork)
        {
        }

        /// <summary>
        /// Returns every lamination row for the workstation, in no set order.
        /// </summary>
        public List<trace_workstation_laminate_auto> GetCheckDataByWks(string wksId)
        {
            return base.Db.Queryable<trace_workstation_laminate_auto>().Where(it => it.wks_id == wksId)
                .ToList();
        }

        /// <summary>
        /// When a serial has several lamination records, the one with the highest aiid is returned.
        /// Returns null if there are none.
        /// </summary>
        public trace_workstation_laminate_auto GetCheckDataBySer(string SerialNo)
        {
            // ToList loads every row for the serial before FirstOrDefault picks the first, instead
            // of limiting the query to one row.
            return base.Db.Queryable<trace_workstation_laminate_auto>().Where(it => it.serial_nbr == SerialNo).OrderBy(s => s.aiid, OrderByType.Desc).ToList().FirstOrDefault();
        }
    }
}
