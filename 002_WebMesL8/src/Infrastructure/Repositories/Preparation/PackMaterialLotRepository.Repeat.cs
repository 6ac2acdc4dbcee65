/*
 * Reads and adjusts the sub-lots in pack_material_lot, each identified by lot number together with
 * work order. Lookups join a lot to part, supplier, BOM and station master data. The quantity
 * methods add to, overwrite or scale lot_qty_remaining, and UpdateWeldMaterial and
 * RollbackMaterial are exact opposites for the same lots and count. Two methods run SQL text built
 * by the caller directly.
 */
using System.Collections.Generic;
using System.Linq;
using WebMes_L8.Infrastructure.Entity.L8;
using WebMes_L8.Infrastructure.Interfaces.IPreparation;
using WebMes_L8.Infrastructure.unitOfWork;
using SqlSugar;

namespace WebMes_L8.Infrastructure.Repositories.Preparation
{
    public class PackMaterialLotRepository: Repository<pack_material_lot>,IPackMaterialLotRepository
    {
        public PackMaterialLotRepository(IUnitOfWork unitOfWork) : base(unitOfWork)
        {
        }

        public object GetMaterialLotByLotNbr(string lotNbr, string workorder)
        {
            // The part type leads to its bound station process, so stationDesc is that process's
            // description, or null when no binding exists.
            string sqlParam = @"
                SELECT a.lot_nbr,a.lot_qty,a.part_nbr,c.part_type,
                c.descriptions part_desc,a.supplier_code,b.descriptions supplier,a.orig_batch_nbr,
                a.workorder,a.schedule_nbr,a.uom,a.lot_qty_remaining,a.serial_requirement,
                a.create_date,a.operator,d.descriptions part_type_desc, f.descriptions stationDesc
                FROM pack_material_lot a
                left join mes_level4_iface.dbo.master_supplier b on a.supplier_code=b.supplier_code
                left join mes_level4_iface.dbo.master_part c on a.part_nbr=c.bom_part_nbr
                left join mes_level4_iface.dbo.df_part_type d on c.part_type=d.part_type
				left join mes_level4_iface.dbo.MaterialBindStation e on d.part_type = e.PartTypeCode
				left join mes_main.dbo.df_processes f on e.ProcessCode = f.process_code
                where a.lot_nbr=@LotNbr and a.workorder=@WorkOrder
                ";
            // Returns the first matching row, or null when the lot and work order match nothing.
            return Db.Ado.SqlQuery<dynamic>(sqlParam, new { LotNbr = lotNbr, WorkOrder = workorder }).FirstOrDefault();

        }

        public bool DestroyByLotNbr(string lotNbr, string workorder)
        {
            // SQL Server reads the right-hand sides before any assignment, so damage_qty takes the
            // old remainder. Remaining 30 becomes damage 30 and remaining 0, replacing any earlier
            // damage_qty.
            string sqlParam = @"
                UPDATE mes_main.dbo.pack_material_lot 
                SET damage_qty=lot_qty_remaining, lot_qty_remaining=0
                WHERE lot_nbr=@lot_nbr and workorder=@workorder";
            return Db.Ado.ExecuteCommand(sqlParam,new { lot_nbr = lotNbr, workorder }) >0 ;
        }

        public bool Insert(pack_material_lot data)
        {
          return  Db.Insertable(data).ExecuteCommand() > 0;
        }

        public bool Update(decimal remainQty, string lotNbr, string workorder)
        {
            // Adds a signed amount: remaining 40 with remainQty -15 becomes 25.
            string sqlParam = @"
                    UPDATE mes_main.dbo.pack_material_lot
                                    SET lot_qty_remaining += @lot_qty_remaining
                                    WHERE lot_nbr = @lot_nbr and workorder = @workorder";
            return Db.Ado.ExecuteCommand(sqlParam, new { lot_nbr =lotNbr, lot_qty_remaining=remainQty,workorder }) >0 ; 
        }

        public bool UpdateOrLot(decimal remainQty, string lotNbr, string workorder)
        {
            // Overwrites the remainder with remainQty instead of adding to it.
            string sqlParam = @"
                    UPDATE mes_main.dbo.pack_material_lot
                                    SET lot_qty_remaining = @lot_qty_remaining
                                    WHERE lot_nbr = @lot_nbr and workorder = @workorder";
            return Db.Ado.ExecuteCommand(sqlParam, new { lot_nbr = lotNbr, lot_qty_remaining = remainQty, workorder }) > 0;
        }

        public int UpdateBySql(string sql)
        {
            // Returns the affected row count reported by the command.
            return Db.Ado.ExecuteCommand(sql);
        }

        public List<dynamic> GetMaterial(string workOrder, List<string> lotNbrList)
        {
            // Each lot yields one row per BOM line of its part for this work order. The row shows
            // whether the part is primary and, for a substitute, the primary part and its
            // description. Lots without such a BOM line drop out because the WHERE tests
            // mbom.workorder.
            string sqlParam = @"
                SELECT lot.lot_nbr,
	                   mbom.bom_part_nbr, --替代料
                       part1.descriptions partDesc, --替代料描述
                        part1.part_type,
	                   mbom.is_primary, --是否是主料
	                   mbom.primary_part, --主料
                       part2.descriptions primaryDesc, --主料描述
	                   mbom.part_type_desc, --物料类别
	                   lot.lot_qty_remaining, --剩余数量
	                   lot.uom, --单位
	                   lot.serial_requirement, --单耗
	                   lot.supplier_code, --供应商号
	                   lot.supplier_lot, --供应商批号
	                   ms.descriptions supplier, --供应商描述
	                   lot.orig_batch_nbr, --来料批次
	                   lot.create_date, --分批时间
	                   lot.operator --分批作业员
                FROM  mes_main.dbo.pack_material_lot lot
	                LEFT JOIN mes_main.dbo.config_bom_mfg mbom
	                    ON mbom.bom_part_nbr = lot.part_nbr
                    LEFT JOIN mes_level4_iface.dbo.master_part part1
                        ON part1.bom_part_nbr = mbom.bom_part_nbr
                    LEFT JOIN mes_level4_iface.dbo.master_part part2
                        ON part2.bom_part_nbr = mbom.primary_part
	                LEFT JOIN mes_level4_iface.dbo.master_supplier ms
		                ON lot.supplier_code = ms.supplier_code
                WHERE mbom.workorder = @workorder
	                  AND lot.lot_nbr IN (@lot_nbr) and lot.workorder=@workorder";
            // SqlSugar expands the list parameter into one parameter per element inside IN.
            return Db.SqlQueryable<dynamic>(sqlParam).AddParameters(new { workorder = workOrder, lot_nbr = lotNbrList }).ToList();
        }

        public bool UpdateWeldMaterial(List<string> lotNbrList, int number, string workOrder)
        {
            // Consumes serial_requirement per unit: a requirement of 2 and a number of 3 lower the
            // remainder by 6.
            string sqlParam = @"
                UPDATE mes_main.dbo.pack_material_lot 
			                SET lot_qty_remaining = lot_qty_remaining - serial_requirement * @number
			                WHERE lot_nbr = @lot_nbr and  workorder=@workorder";
            foreach (var lotnbr in lotNbrList)
            {
                var result = Db.Ado.ExecuteCommand(sqlParam, new { number = number, lot_nbr = lotnbr, workorder = workOrder }) > 0;
                // Stops at the first lot that matched no row and returns false; lots processed
                // before it keep their deduction.
                if (!result)
                {
                    return false;
                }
            }
            return true;
        }

        public List<dynamic> GetLotDetail(List<string> lotNbrList, string workOrder)
        {
            // The work order is tested on the batch row, so a lot appears only when a batch with
            // its batch number exists under that work order.
            string sqlParam = @"
            SELECT lot.lot_nbr,
	               ob.part_type,
	               ob.part_nbr,
	               lot.supplier_code
            FROM mes_main.dbo.pack_material_lot lot
                LEFT JOIN mes_main.dbo.batches_OriginBatches ob
                    ON lot.orig_batch_nbr = ob.orig_batch_nbr
            WHERE lot.lot_nbr IN ( @lot_nbr ) and ob.workorder = @workorder";
            return Db.SqlQueryable<dynamic>(sqlParam).AddParameters(new { lot_nbr = lotNbrList, workorder = workOrder }).ToList();
        }

        public List<dynamic> GetDataBySql(string sqlParam)
        {
            return Db.SqlQueryable<dynamic>(sqlParam).ToList();

        }

        public bool RollbackMaterial(List<string> lotNbrList, int number, string workOrder)
        {
            // Adds back exactly what UpdateWeldMaterial deducted for the same lots and number.
            string sqlParam = @"
                UPDATE mes_main.dbo.pack_material_lot 
			                SET lot_qty_remaining = lot_qty_remaining + serial_requirement * @number
			                WHERE lot_nbr = @lot_nbr and  workorder=@workorder";
            foreach (var lotnbr in lotNbrList)
            {
                var result = Db.Ado.ExecuteCommand(sqlParam, new { number = number, lot_nbr = lotnbr, workorder = workOrder }) > 0;
                // As in UpdateWeldMaterial, the first unmatched lot ends the loop with false.
                if (!result)
                {
                    return false;
                }
            }
            return true;
        }

        /// <summary>
        /// 获取子批号集合
        /// </summary>
        /// <param name="workorder"></param>
        /// <param name="originBatches"></param>
        /// <returns></returns>
        public List<pack_material_lot> GetLotNumberList(string workorder, string originBatches)
        {
            // Returns every lot split from one batch of the work order, or an empty list when
            // there are none.
            string sqlParam = @"select * from mes_main.dbo.pack_material_lot where workorder = @workorder and orig_batch_nbr = @originBatches";
            return Db.SqlQueryable<pack_material_lot>(sqlParam).AddParameters(new { workorder, originBatches }).ToList();
        }
    }
}
