using System.Collections.Generic;
using System.Linq;
using WebMes_L8.Infrastructure.Interfaces.IProduce;
using WebMes_L8.Infrastructure.Entity;
using WebMes_L8.Infrastructure.Entity.L8;
using WebMes_L8.Infrastructure.unitOfWork;
using SqlSugar;
using Apewer;
using WebMes_L8.Domain.ViewModel;

namespace WebMes_L8.Infrastructure.Repositories.Produce
{
    public class TraceComponnetLotRepository : Repository<trace_componnet_lot>, ITraceComponnetLotRepository
    {
        public TraceComponnetLotRepository(IUnitOfWork unitOfWork) : base(unitOfWork)
        {
        }

        /// <summary>
        /// Returns every component-lot row recorded for the workstation, in no set order.
        /// </summary>
        public List<trace_componnet_lot> GetCheckDataByWks(string wksId)
        {
            return base.Db.Queryable<trace_componnet_lot>().Where(it => it.wks_id == wksId)
                .ToList();
        }

        /// <summary>
        /// Executes the caller's SQL text verbatim with no parameters and returns the affected row
        /// count.
        /// </summary>
        public int InsetBySql(string sqlParam)
        {
            return base.Db.Ado.ExecuteCommand(sqlParam);
        }

        /// <summary>
        /// Rows come back as untyped objects, so callers must know the column shape of their own
        /// query.
        /// </summary>
        public List<object> GetDataBySql(string sqlParam)
        {
            return base.Db.SqlQueryable<object>(sqlParam).ToList();
        }

        /// <summary>
        /// BETWEEN compares serial numbers as strings and includes both ends. Serials of different
        /// lengths can fall inside or outside the range unexpectedly. Returns false when no row was
        /// deleted.
        /// </summary>
        public bool DeleteForWeldRollback(string firstSerial, string lastSerial)
        {
            string sql = @"
                DELETE FROM mes_main.dbo.trace_componnet_lot
                WHERE serial_nbr
                BETWEEN @v_serial_begin AND @v_serial_end";
            return base.Db.Ado.ExecuteCommand(sql, new { v_serial_begin = firstSerial, v_serial_end = lastSerial }) > 0;
        }

        /// <summary>
        /// At most 2000 rows, oldest visit first. The inner joins drop rows whose workstation or
        /// process is not configured. Rows with the part types HuLian, HuiLiu and Solder are
        /// excluded.
        /// </summary>
        public List<object> GetComponentList(string serialNbr)
        {
            string sql = @"SELECT top(2000)a.serial_nbr,a.wks_id,g.descriptions wks_type,a.wks_visit_date,
isnull(a.lot_nbr,'') lot_nbr,
isnull(b.part_nbr,'') part_nbr,
isnull(b.supplier_code,'') supplier_code,
isnull(b.orig_batch_nbr,'') orig_batch_nbr,
isnull(c.descriptions,'') part_desc,
isnull(d.descriptions,'') supplier_desc,
isnull(e.descriptions,'') part_type_desc,
isnull(e.part_type,'') part_type
FROM mes_main.dbo.trace_componnet_lot a
inner join mes_main.dbo.config_workstation f
	on a.wks_id =f.wks_id
inner join mes_main.dbo.df_processes g
	on f.process_code=g.process_code
left join mes_main.dbo.pack_material_lot b
on a.lot_nbr=b.lot_nbr
left join mes_level4_iface.dbo.master_part c
on c.bom_part_nbr=b.part_nbr
left join mes_level4_iface.dbo.master_supplier d
on d.supplier_code=b.supplier_code
left join mes_level4_iface.dbo.df_part_type e
	on e.part_type=c.part_type
where serial_nbr=@serial_nbr
and a.part_type not in ('HuLian','HuiLiu','Solder')
order by a.wks_visit_date";
            return Db.SqlQueryable<object>(sql).AddParameters(new { serial_nbr = serialNbr }).ToList();
        }
    }
}
