/*
 * Reads the automatic lamination records kept per workstation and per serial number. One query
 * returns all rows for a workstation. The other picks the single record with the highest aiid for
 * a serial.
 */
using System.Collections.Generic;
using System.Linq;
using SqlSugar;
using WebMes_L8.Infrastructure.Entity.L8;
using WebMes_L8.Infrastructure.Interfaces.IProduce;
using WebMes_L8.Infrastructure.unitOfWork;

namespace WebMes_L8.Infrastructure.Repositories.Produce
{
    /// <inheritdoc cref="ITraceWorkstationLaminateAutoRepository" />
    public class TraceWorkstationLaminateAutoRepository: Repository<trace_workstation_laminate_auto>, ITraceWorkstationLaminateAutoRepository
    {
        public TraceWorkstationLaminateAutoRepository(IUnitOfWork unitOfWork) : base(unitOfWork)
        {
        }
        /// <summary>
        /// Loads every lamination row for the workstation, unordered. A workstation with no rows
        /// gives an empty list.
        /// </summary>
        public List<trace_workstation_laminate_auto> GetCheckDataByWks(string wksId)
        {
            return Db.Queryable<trace_workstation_laminate_auto>().Where(it => it.wks_id == wksId).ToList();
        }
        
        public trace_workstation_laminate_auto GetCheckDataBySer(string SerialNo)
        {
            // Sorts by aiid descending so the highest aiid comes first. All matching rows are
            // fetched before FirstOrDefault keeps one, and a serial with no rows yields null.
            return Db.Queryable<trace_workstation_laminate_auto>().Where(it => it.serial_nbr == SerialNo).OrderBy(s => s.aiid, OrderByType.Desc).ToList().FirstOrDefault();
        }
    }
}
