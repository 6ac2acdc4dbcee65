/*
 * Stores and queries the component lots recorded against serial numbers at workstations. Besides
 * the per-workstation load, it offers raw SQL execution and querying, a serial-range delete used
 * when welding counts are rolled back, and a per-serial component listing. That listing joins the
 * lot, workstation, process, material, part and supplier tables into untyped rows. The range
 * delete and the component listing bind their values as named parameters, while the raw methods
 * run caller-built text unchanged.
 */
using System.Collections.Generic;
using System.Linq;
using WebMes_L8.Infrastructure.Entity.L8;
using WebMes_L8.Infrastructure.Interfaces.IProduce;
using WebMes_L8.Infrastructure.unitOfWork;

namespace WebMes_L8.Infrastructure.Repositories.Produce
{
    /// <inheritdoc cref="ITraceComponnetLotRepository" />
    public class TraceComponnetLotRepository: Repository<trace_componnet_lot>, ITraceComponnetLotRepository
    {
        public TraceComponnetLotRepository(IUnitOfWork unitOfWork) : base(unitOfWork)
        {
        }
        /// <summary>
        /// Loads every lot row for the workstation, with no ordering or limit. An unmatched id
        /// yields an empty list.
        /// </summary>
        public List<trace_componnet_lot> GetCheckDataByWks(string wksId)
        {
            return Db.Queryable<trace_componnet_lot>().Where(it => it.wks_id == wksId).ToList();
        }

        /// <summary>
        /// 通过sql插入
        /// </summary>
        /// <param name="sqlParam"></param>
        /// <returns></returns>
        public int InsetBySql(string sqlParam) {
            // Returns the affected-row count of whatever statement the text holds.
            return Db.Ado.ExecuteCommand(sqlParam);
        }

        /// <summary>
        /// 通过sql查询
        /// </summary>
        /// <param name="sqlParam"></param>
        /// <returns></returns>
        public List<object> GetDataBySql(string sqlParam) {
            // Rows come back typed only as object, so callers must know which columns their query
            // selects.
            return Db.SqlQueryable<object>(sqlParam).ToList();
        }

        /// <summary>
        /// 删除焊接支数信息
        /// </summary>
        /// <param name="firstSerial"></param>
        /// <param name="lastSerial"></param>
        /// <returns></returns>
        public bool DeleteForWeldRollback(string firstSerial, string lastSerial) {
            // BETWEEN is inclusive at both ends and compares the serials as strings. With
            // equal-length serials such as S0001 to S0005, both ends and the three serials between
            // them are removed. Serials of other lengths are placed by character order, not by
            // numeric value.
            string sqlParam = @"
                DELETE FROM mes_main.dbo.trace_componnet_lot
                WHERE serial_nbr
                BETWEEN @v_serial_begin AND @v_serial_end";
            // Returns true when at least one row was deleted. A begin serial that sorts after the
            // end serial matches nothing and gives false.
            return Db.Ado.ExecuteCommand(sqlParam, new
            {
                v_serial_begin = firstSerial,
                v_serial_end = lastSerial
            }) > 0;
        }

        /// <summary>
        /// 获取指定序列号的部件信息
        /// </summary>
        /// <param name="serialNbr"></param>
        /// <returns></returns>
        public List<object> GetComponentList(string serialNbr) {
            // Caps the result at 2000 rows, ordered by visit date. The inner joins drop lot rows
            // whose workstation or process has no matching row. The left joins keep rows with no
            // matching material lot, part, supplier or part type, and ISNULL turns those missing
            // text columns into empty strings. Lots whose part_type is HuLian, HuiLiu or Solder
            // are left out.
            string sqlParam = @"SELECT top(2000)a.serial_nbr,a.wks_id,g.descriptions wks_type,a.wks_visit_date,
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
            // Binds the serial as @serial_nbr rather than placing it in the text.
            return Db.SqlQueryable<object>(sqlParam).AddParameters(new { serial_nbr = serialNbr }).ToList();
        }
    }
}
