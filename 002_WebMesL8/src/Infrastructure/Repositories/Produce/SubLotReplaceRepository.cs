/*
 * Swaps the original batch number on packaged material lots and records each swap. GetSubLotList
 * lets a caller check lots against a proposed new batch before changing anything.
 * UpdateOrigBatchByLotNbrs then writes the log rows and performs the update. Both queries join the
 * new batch to each lot by work order and compare part types through master_part.
 */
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
    public class SubLotReplaceRepository : Repository<pack_material_lot>, ISubLotReplaceRepository
    {
        public SubLotReplaceRepository(IUnitOfWork unitOfWork) : base(unitOfWork)
        {
        }

        /// <summary>
        /// 根据 LotNbr 列表批量查询子批退回明细
        /// </summary>
        public List<SubLotReplaceItem> GetSubLotList(List<string> lotNbrs, string newOrigBatchNbr)
        {
            // A null or empty list returns an empty result without querying the database.
            if (lotNbrs == null || lotNbrs.Count == 0)
                return new List<SubLotReplaceItem>();

            // NewBatchExists is 1 only when the new batch has rows for the lot's own work order.
            // NewBatchTypeMatch is 1 only when both part types are non-null and equal. For
            // example, a lot whose work order has no row in the new batch yields 0 and 0.
            string sql = @"
SELECT a.lot_nbr                   AS LotNbr,
       ISNULL(a.orig_batch_nbr, '') AS OrigBatchNbr,
       ISNULL(a.workorder, '')      AS WorkOrder,
       ISNULL(a.part_nbr, '')       AS PartNbr,
       ISNULL(a.supplier_code, '')  AS SupplierCode,
       a.lot_qty_remaining          AS LotQtyRemaining,
       a.create_date                AS CreateDate,
       CASE WHEN ob.orig_batch_nbr IS NULL THEN 0 ELSE 1 END AS NewBatchExists,
       CASE WHEN ob.part_type IS NOT NULL AND mps.part_type IS NOT NULL AND ob.part_type = mps.part_type
            THEN 1 ELSE 0 END AS NewBatchTypeMatch
FROM mes_main.dbo.pack_material_lot a
LEFT JOIN mes_level4_iface.dbo.master_part mps
       ON mps.bom_part_nbr = a.part_nbr
LEFT JOIN (
    SELECT b.orig_batch_nbr, b.workorder, MAX(mpn.part_type) AS part_type
    FROM mes_main.dbo.batches_OriginBatches b
    LEFT JOIN mes_level4_iface.dbo.master_part mpn
           ON mpn.bom_part_nbr = b.part_nbr
    WHERE b.orig_batch_nbr = @newOrigBatchNbr
    GROUP BY b.orig_batch_nbr, b.workorder
) ob
       ON ob.orig_batch_nbr = @newOrigBatchNbr AND ob.workorder = a.workorder
WHERE a.lot_nbr IN (@lotNbrs)";

            return Db.Ado.SqlQuery<SubLotReplaceItem>(sql, new { lotNbrs = lotNbrs, newOrigBatchNbr = newOrigBatchNbr }).ToList();
        }

        /// <summary>
        /// 根据 LotNbr 列表批量更新批次
        /// </summary>
        public int UpdateOrigBatchByLotNbrs(List<string> lotNbrs, string newOrigBatchNbr, string userName)
        {
            // Nothing is logged or updated for a null or empty list.
            if (lotNbrs == null || lotNbrs.Count == 0)
                return 0;

            // Runs before the update so that old_lot_nbr still holds the lot's current
            // orig_batch_nbr. part_type is null when the new batch has no row for the lot's work
            // order.
            string insertLogSql = @"
INSERT INTO mes_main.dbo.box_replace_log (serial_nbr, old_lot_nbr, new_lot_nbr, part_type, create_date, username)
SELECT DISTINCT a.lot_nbr, a.orig_batch_nbr, @newOrigBatchNbr, ob.part_type, GETDATE(), @userName
FROM mes_main.dbo.pack_material_lot a
LEFT JOIN (
    SELECT b.orig_batch_nbr, b.workorder, MAX(mpn.part_type) AS part_type
    FROM mes_main.dbo.batches_OriginBatches b
    LEFT JOIN mes_level4_iface.dbo.master_part mpn
           ON mpn.bom_part_nbr = b.part_nbr
    WHERE b.orig_batch_nbr = @newOrigBatchNbr
    GROUP BY b.orig_batch_nbr, b.workorder
) ob
       ON ob.orig_batch_nbr = @newOrigBatchNbr AND ob.workorder = a.workorder
WHERE a.lot_nbr IN (@lotNbrs)";

            string updateSql = @"
UPDATE a
SET a.orig_batch_nbr = @newOrigBatchNbr
FROM mes_main.dbo.pack_material_lot a
WHERE a.lot_nbr IN (@lotNbrs)";

            // Both statements run inside the unit of work's InTran call, log first and update
            // second.
            return base.UnitOfWork.InTran(() =>
            {
                Db.Ado.ExecuteCommand(insertLogSql, new { lotNbrs = lotNbrs, newOrigBatchNbr = newOrigBatchNbr, userName = userName });
                // The update's affected-row count becomes the method's return value.
                return Db.Ado.ExecuteCommand(updateSql, new { lotNbrs = lotNbrs, newOrigBatchNbr = newOrigBatchNbr });
            });
        }
    }
}
