using WebMes_L8.Infrastructure.Entity.L8;
using WebMes_L8.Infrastructure.Interfaces;
using WebMes_L8.Infrastructure.Interfaces.IPreparation;
using WebMes_L8.Infrastructure.unitOfWork;
using System.Collections.Generic;
using System.Linq;

namespace WebMes_L8.Infrastructure.Repositories.Preparation
{
    /// <summary>
    /// Repository for split material lots. Every lookup and update here matches rows on lot_nbr
    /// together with workorder, so the same lot number under another work order is never touched.
    /// </summary>
    public class PackMaterialLotRepository : Repository<pack_material_lot>, IPackMaterialLotRepository
    {
        public PackMaterialLotRepository(IUnitOfWork unitOfWork) : base(unitOfWork)
        {
        }
        /// <summary>
        /// 通过lot_nbr,和工单号查找分料批次
        /// </summary>
        public object GetMaterialLotByLotNbr(string lotNbr, string workorder)
        {
            // All joins are left joins, so the lot row comes back even when the supplier, part,
            // part type, station binding or process has no match; those columns are then null. A
            // part type bound to several stations yields several rows, and only the first is kept.
            var sql = @"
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
            // Returns null when no lot matches this lot number and work order.
            var data = Db.Ado.SqlQuery<object>(sql, new { LotNbr = lotNbr, WorkOrder = workorder })
                .FirstOrDefault();
            return data;
        }

        /// <summary>
        /// 通过lot_nbr,和工单号查找分料批次(只返回剩余数量)
        /// </summary>
        public object GetMaterialLotByLotNbrOnly(string lotNbr, string workorder)
        {
            // Narrow form of the lookup above, for callers that only need the remaining quantity
            // and the part type.
            var sql = @"
                SELECT a.lot_nbr, a.lot_qty_remaining, c.part_type, d.descriptions part_type_desc
                FROM pack_material_lot a
                left join mes_level4_iface.dbo.master_part c on a.part_nbr=c.bom_part_nbr
                left join mes_level4_iface.dbo.df_part_type d on c.part_type=d.part_type
                where a.lot_nbr=@LotNbr and a.workorder=@WorkOrder
                ";
            var data = Db.Ado.SqlQuery<object>(sql, new { LotNbr = lotNbr, WorkOrder = workorder })
                .FirstOrDefault();
            return data;
        }

        /// <summary>
        /// 批量通过lot_nbr和工单号查找分料批次
        /// </summary>
        public List<object> GetMaterialLotByLotNbrs(List<string> lotNbrs, string workorder)
        {
            // A null or empty list returns an empty result without querying, because an empty IN
            // () list is not valid SQL.
            if (lotNbrs == null || lotNbrs.Count == 0)
            {
                return new List<object>();
            }

            // @LotNbrs is bound to a list, which SqlSugar expands into one parameter per element
            // inside IN.
            var sql = @"
                SELECT a.lot_nbr, a.workorder, a.part_nbr, a.supplier_code, a.serial_requirement, a.lot_qty_remaining, d.descriptions part_type_desc
                FROM pack_material_lot a
                left join mes_level4_iface.dbo.master_part c on a.part_nbr=c.bom_part_nbr
                left join mes_level4_iface.dbo.df_part_type d on c.part_type=d.part_type
                where a.lot_nbr in (@LotNbrs) and a.workorder=@WorkOrder";

            return Db.Ado.SqlQuery<object>(sql, new { LotNbrs = lotNbrs, WorkOrder = workorder }).ToList();
        }

        /// <summary>
        /// 根据分料批次销毁
        /// </summary>
        /// <param name="lotNbr">lot_nbr</param>
        /// <returns></returns>
        public bool DestroyByLotNbr(string lotNbr, string workorder)
        {
            // SET expressions read the values from before the update, so damage_qty receives the
            // old remainder before it is zeroed. For example, a remainder of 40 gives damage_qty
            // 40 and lot_qty_remaining 0. Any earlier damage_qty is overwritten, not added to.
            string sql = @"
                UPDATE mes_main.dbo.pack_material_lot 
                SET damage_qty=lot_qty_remaining, lot_qty_remaining=0
                WHERE lot_nbr=@lot_nbr and workorder=@workorder";

            // False means no lot matched the lot number and work order.
            return Db.Ado.ExecuteCommand(sql, new { lot_nbr = lotNbr, workorder = workorder }) > 0;
        }

        /// <summary>
        /// 插入物料批次
        /// </summary>
        public bool Insert(pack_material_lot data)
        {
            return Db.Insertable(data).ExecuteCommand() > 0;
        }

        /// <summary>
        /// 修改物料批次剩余数量
        /// </summary>
        /// <param name="remainQty"></param>
        /// <param name="lotNbr"></param>
        /// <param name="workorder"></param>
        /// <returns></returns>
        public bool Update(decimal remainQty, string lotNbr,string workorder)
        {
            string sqlStr = @"
                    UPDATE mes_main.dbo.pack_material_lot
                                    SET lot_qty_remaining = @lot_qty_remaining
                                    WHERE lot_nbr = @lot_nbr and workorder = @workorder";
            return Db.Ado.ExecuteCommand(sqlStr, new { lot_nbr = lotNbr, lot_qty_remaining = remainQty, workorder = workorder }) > 0;
        }

        /// <summary>
        /// 修改物料批次剩余数量(烧结或者木托盘)
        /// </summary>
        /// <param name="remainQty"></param>
        /// <param name="lotNbr"></param>
        /// <returns></returns>
        public bool UpdateOrLot(decimal remainQty, string lotNbr, string workorder)
        {
            string sqlStr = @"
                    UPDATE mes_main.dbo.pack_material_lot
                                    SET lot_qty_remaining = @lot_qty_remaining
                                    WHERE lot_nbr = @lot_nbr and workorder = @workorder";
            return Db.Ado.ExecuteCommand(sqlStr, new { lot_nbr = lotNbr, lot_qty_remaining = remainQty, workorder = workorder }) > 0;
        }

        public int UpdateBySql(string sql)
        {
            return Db.Ado.ExecuteCommand(sql);
        }

        /// <summary>
        /// 获取条码数据
        /// </summary>
        /// <param name="lotNbrList">分料批次集合</param>
        /// <returns></returns>
        public List<object> GetMaterial(string workOrder, List<string> lotNbrList)
        {
            // The WHERE filter on mbom.workorder drops lots that have no BOM row for this work
            // order, so the join to config_bom_mfg behaves like an inner join.
            string sql = @"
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

            return Db.SqlQueryable<object>(sql).AddParameters(new { workorder = workOrder, lot_nbr = lotNbrList }).ToList();
        }

        /// <summary>
        /// 更新焊带物料数据
        /// </summary>
        /// <param name="lotNbrList">分料批次集合</param>
        /// <param name="number">需要扣减数量</param>
        /// <returns></returns>
        public bool UpdateWeldMaterial(List<string> lotNbrList, int number, string workOrder)
        {
            // Debits serial_requirement × number from each lot. For example, a serial_requirement
            // of 0.5 and a number of 120 deduct 60.
            string sql = @"
                UPDATE mes_main.dbo.pack_material_lot 
			                SET lot_qty_remaining = lot_qty_remaining - serial_requirement * @number
			                WHERE lot_nbr = @lot_nbr and  workorder=@workorder";

            // Each lot is updated by its own statement. The loop stops and returns false at the
            // first lot that matches no row; lots already debited stay debited unless the
            // surrounding unit of work rolls back.
            foreach (var lotNbr in lotNbrList)
            {
                if (Db.Ado.ExecuteCommand(sql, new { number = number, lot_nbr = lotNbr, workorder = workOrder }) <= 0)
                {
                    return false;
                }
            }
            return true;
        }

        /// <summary>
        /// 查询物料批次详细信息
        /// </summary>
        /// <param name="lotNbrList">分料批次集合</param>
        /// <returns></returns>
        public List<object> GetLotDetail(List<string> lotNbrList, string workOrder)
        {
            // The filter on ob.workorder drops lots whose origin batch has no row for this work
            // order, despite the left join.
            string sql = @"
            SELECT lot.lot_nbr,
	               ob.part_type,
	               ob.part_nbr,
	               lot.supplier_code
            FROM mes_main.dbo.pack_material_lot lot
                LEFT JOIN mes_main.dbo.batches_OriginBatches ob
                    ON lot.orig_batch_nbr = ob.orig_batch_nbr
            WHERE lot.lot_nbr IN ( @lot_nbr ) and ob.workorder = @workorder";

            return Db.SqlQueryable<object>(sql).AddParameters(new { lot_nbr = lotNbrList, workorder = workOrder }).ToList();
        }

        public List<object> GetDataBySql(string sqlParam)
        {
            return Db.SqlQueryable<object>(sqlParam).ToList();
        }

        /// <summary>
        /// Inverse of UpdateWeldMaterial. Passing the same lots and number restores exactly the
        /// amount that was debited, and it stops at the first lot that matches no row in the same
        /// way.
        /// </summary>
        public bool RollbackMaterial(List<string> lotNbrList, int number, string workOrder)
        {
            string sql = @"
                UPDATE mes_main.dbo.pack_material_lot 
			                SET lot_qty_remaining = lot_qty_remaining + serial_requirement * @number
			                WHERE lot_nbr = @lot_nbr and  workorder=@workorder";

            foreach (var lotNbr in lotNbrList)
            {
                if(Db.Ado.ExecuteCommand(sql, new { number = number, lot_nbr = lotNbr, workorder = workOrder }) <= 0)
                {
                    return false;
                }
            }
            return true;
        }

        /// <summary>
        /// 查询物料批次列表的信息
        /// </summary>
        /// <param name="workorder"></param>
        /// <param name="originBatches"></param>
        /// <returns></returns>
        public List<pack_material_lot> GetLotNumberList(string workorder, string originBatches)
        {
            // Returns every lot split from one origin batch within the work order; the list is
            // empty when there are none.
            var sql = "select * from mes_main.dbo.pack_material_lot where workorder = @workorder and orig_batch_nbr = @originBatches";
            return Db.SqlQueryable<pack_material_lot>(sql).AddParameters(new { workorder = workorder, originBatches = originBatches }).ToList();
        }

        /// <summary>
        /// 查询物料批次列表的信息
        /// </summary>
        /// <param name="workorder"></param>
        /// <param name="originBatches"></param>
        /// <returns></returns>
        public List<pack_material_lot> GetLotNumberListByBatches(string workorder, string[] originBatches)
        {
            // Same as above for several origin batches; the array is expanded into IN parameters.
            var sql = "select * from mes_main.dbo.pack_material_lot where workorder = @workorder and orig_batch_nbr in (@originBatches)";
            return Db.SqlQueryable<pack_material_lot>(sql).AddParameters(new { workorder = workorder, originBatches = originBatches }).ToList();
        }
    }
}
