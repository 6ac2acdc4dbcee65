/*
 * Looks up and rewrites the lot number recorded for CELL components of given serial numbers.
 * GetCellLotList reports each serial's latest CELL trace row, its work order, and whether the
 * proposed lot fits that work order; UpdateCellLotBySerials then logs the old lots and overwrites
 * them in one transaction. Both return an empty result without querying when no serials are given.
 */
using System.Collections.Generic;
using System.Linq;
using SqlSugar;
using WebMes_L8.Domain.ViewModel;
using WebMes_L8.Infrastructure.Entity.L8;
using WebMes_L8.Infrastructure.Interfaces;
using WebMes_L8.Infrastructure.Interfaces.IProduce;
using WebMes_L8.Infrastructure.unitOfWork;

namespace WebMes_L8.Infrastructure.Repositories.Produce
{
    public class BoxReplaceRepository : Repository<trace_componnet_lot>, IBoxReplaceRepository
    {
        public BoxReplaceRepository(IUnitOfWork unitOfWork) : base(unitOfWork)
        {
        }

        public List<BoxReplaceCellLot> GetCellLotList(List<string> serialNbrs, string newLotNbr)
        {
            if (serialNbrs == null || serialNbrs.Count == 0)
            {
                return new List<BoxReplaceCellLot>();
            }

            // Only the row ranked 1 per serial is kept: the latest wks_visit_date, with the higher
            // aiid breaking ties. WorkOrder is empty when no assembly_status row matches.
            // NewLotExists is 1 only when the new lot is in pack_material_lot for that work order
            // and its part is a CELL in master_part.
            const string sql = @"
SELECT t.SerialNbr,
       t.LotNbr,
       t.PartNbr,
       t.SupplierCode,
       t.WksId,
       t.WksVisitDate,
       ISNULL(s.workorder, '') AS WorkOrder,
       CASE WHEN mp.bom_part_nbr IS NULL THEN 0 ELSE 1 END AS NewLotExists
FROM (
    SELECT a.serial_nbr       AS SerialNbr,
           a.lot_nbr          AS LotNbr,
           a.part_nbr         AS PartNbr,
           a.supplier_code    AS SupplierCode,
           a.wks_id           AS WksId,
           a.wks_visit_date   AS WksVisitDate,
           ROW_NUMBER() OVER (PARTITION BY a.serial_nbr ORDER BY a.wks_visit_date DESC, a.aiid DESC) AS RowIndex
    FROM mes_main.dbo.trace_componnet_lot a
    WHERE a.part_type = 'CELL'
      AND a.serial_nbr IN (@serialNbrs)
) t
LEFT JOIN mes_main.dbo.assembly_status s
       ON s.serial_nbr = t.SerialNbr
LEFT JOIN mes_main.dbo.pack_material_lot p
       ON p.lot_nbr = @newLotNbr AND p.workorder = s.workorder
LEFT JOIN mes_level4_iface.dbo.master_part mp
       ON mp.bom_part_nbr = p.part_nbr AND mp.part_type = 'CELL'
WHERE t.RowIndex = 1";

            return Db.Ado.SqlQuery<BoxReplaceCellLot>(sql, new { serialNbrs, newLotNbr }).ToList();
        }

        public int UpdateCellLotBySerials(List<string> serialNbrs, string newLotNbr, string userName)
        {
            if (serialNbrs == null || serialNbrs.Count == 0)
            {
                return 0;
            }

            const string insertLogSql = @"
INSERT INTO mes_main.dbo.box_replace_log (serial_nbr, old_lot_nbr, new_lot_nbr, part_type, create_date, username)
SELECT DISTINCT a.serial_nbr, a.lot_nbr, @newLotNbr, a.part_type, GETDATE(), @userName
FROM mes_main.dbo.trace_componnet_lot a
WHERE a.part_type = 'CELL'
  AND a.serial_nbr IN (@serialNbrs)";

            const string updateSql = @"
UPDATE a
SET a.lot_nbr = @newLotNbr
FROM mes_main.dbo.trace_componnet_lot a
WHERE a.part_type = 'CELL'
  AND a.serial_nbr IN (@serialNbrs)";

            // The log insert runs first so it captures lot_nbr before the update overwrites it,
            // and the shared transaction keeps either both statements or neither.
            return UnitOfWork.InTran(() =>
            {
                Db.Ado.ExecuteCommand(insertLogSql, new { serialNbrs, newLotNbr, userName });
                // The returned count covers every CELL trace row of each serial, not only the
                // latest row that GetCellLotList shows.
                return Db.Ado.ExecuteCommand(updateSql, new { serialNbrs, newLotNbr });
            });
        }
    }
}
