/*
 * Reads and changes incoming material batches in batches_OriginBatches and the sub-lots split from
 * them in pack_material_lot, using raw SQL that is mostly joined with master data for display.
 * Paged queries list the batches of a work order and the lots of a batch. The formula and
 * work-order queries feed AGV binding, whose state lives in agv_material_lot_agv and
 * agv_line_workorder. Quantity methods add to, or move amounts between, a batch's issued, surplus
 * and used columns and a lot's total and remaining columns. Most writes return true only when at
 * least one row was affected, but SetMaterialLotSqNo and SetWorkOrderStatus always return true.
 */
using System.Collections.Generic;
using System.Linq;
using WebMes_L8.Infrastructure.Entity.L8;
using WebMes_L8.Infrastructure.Interfaces.IPreparation;
using WebMes_L8.Infrastructure.unitOfWork;
using SqlSugar;
using WebMes_L8.Domain.ViewModel;
using System;
using Apewer;

namespace WebMes_L8.Infrastructure.Repositories.Preparation
{
    public class OriginBatchesRepository: Repository<batches_OriginBatches>, IOriginBatchesRepository
    {
        public OriginBatchesRepository(IUnitOfWork unitOfWork) : base(unitOfWork)
        {
        }

        /// <summary>
        /// Pages the batches of one work order, each with part, supplier and operator names and a
        /// used_qty computed from its lots, and writes the full row count into total for the pager.
        /// </summary>
        public List<dynamic> GetOriginByWo(GetOriginModel model, ref int total)
        {
            string SearchParam;
            // For the two listed profile values the query also returns is_ok, shown as '-' when it
            // is null.
            if (Config.Profile == "衡水英利" || Config.Profile == "测试" )
            {
                SearchParam = "ISNULL(a.is_ok, '-') is_ok,";
            }
            else
            {
                SearchParam = string.Empty;
            }
            string orderParam = string.Empty;
            // Must test the same profiles as above: the extra is_ok column selected there has to
            // appear in the GROUP BY, or SQL Server rejects the grouped query.
            if (Config.Profile == "衡水英利" || Config.Profile == "测试")
            {
                orderParam = ",a.is_ok";
            }
            // used_qty sums the consumed quantity over the batch's lots. Lots of 100 with 40 left
            // and 50 with 50 left give 60 + 0 = 60. With no lots the SUM is null, and ISNULL turns
            // it into 0.
            string sqlParam = @"SELECT a.workorder," + SearchParam + @"
                                    a.part_nbr,
                                    a.orig_batch_nbr,
                                    a.id,
                                    a.part_type part_type,
                                    b.descriptions part_desc,
                                    a.uom,
                                    a.originIssue_qty,
                                    a.surplus_qty,
                                    ISNULL(SUM(c.lot_qty - c.lot_qty_remaining), 0) used_qty,
                                    a.damage_qty,
                                    a.ERP_Flag,
                                    a.remark,
                                    d.nickname,
                                    a.CreateDate,
                                    bom.serial_requirement,
                                    part.descriptions,
                                    a.back_qty,
                                    a.second_supplier_code,
                                    sup2.descriptions as second_supplier_name,
                                    a.supplier_code,
                                    sup.descriptions as supplier_name,
                                    a.gluetype,
                                    a.StockName
                                    FROM mes_main.dbo.batches_OriginBatches a
                                    LEFT JOIN mes_level4_iface.dbo.df_part_type b  ON a.part_type = b.part_type
                                    LEFT JOIN mes_main.dbo.pack_material_lot c  ON a.orig_batch_nbr = c.orig_batch_nbr AND a.workorder = c.workorder
                                    LEFT JOIN mes_auth.dbo.df_user d ON a.operator = d.username
                                    LEFT JOIN mes_main.dbo.wo_mfg wo ON a.workorder = wo.workorder
                                    LEFT JOIN mes_main.dbo.config_bom_mfg bom  on wo.product_code = bom.product_code and a.part_nbr = bom.bom_part_nbr and bom.workorder = a.workorder
                                    LEFT JOIN mes_level4_iface.dbo.master_part part on part.bom_part_nbr = a.part_nbr and part.part_type !='MODULE'
                                    LEFT JOIN mes_level4_iface.dbo.master_supplier sup on sup.supplier_code = a.supplier_code and sup.active_flag = 1
                                    LEFT JOIN mes_level4_iface.dbo.master_supplier sup2 on sup2.supplier_code = a.second_supplier_code and sup2.active_flag = 1
                                    where a.workorder = @WorkOrder";
            // The search term can match part number, batch number or part type anywhere inside the
            // value.
            if (!string.IsNullOrEmpty(model.SearchParam))
            {
                sqlParam += " AND (a.part_nbr LIKE @SearchParam OR a.orig_batch_nbr LIKE @SearchParam OR a.part_type LIKE @SearchParam)";
            }
            // Every selected column that is not aggregated is grouped, so each batch collapses to
            // one row while its lots are summed.
            sqlParam += " GROUP BY a.orig_batch_nbr,a.workorder,a.part_nbr,b.descriptions,a.uom,a.originIssue_qty,a.damage_qty,a.ERP_Flag,a.remark,a.surplus_qty,a.CreateDate,d.nickname,a.part_type,bom.serial_requirement,part.descriptions,a.id,a.back_qty,a.second_supplier_code,a.supplier_code,a.gluetype,a.StockName,sup2.descriptions,sup.descriptions" + orderParam;

            // SearchParam is always bound, wrapped in percent signs, but it is only used when the
            // filter was appended; ToPageList fetches one page and writes the total count into
            // total.
            var list = Db.SqlQueryable<dynamic>(sqlParam)
                .AddParameters(new
                {
                    WorkOrder = model.WorkOrder,
                    SearchParam = $"%{model.SearchParam}%"
                }).ToPageList(model.Page, model.PageSize, ref total);

            return list;
        }

        /// <summary>
        /// Pages the visible lots of one batch, those with the most remaining quantity first and
        /// then the newest.
        /// </summary>
        public List<dynamic> GetChild(GetChildModel model, ref int total)
        {
            // SqlSugar wraps this SQL in a derived table for paging, and SQL Server allows ORDER
            // BY there only together with TOP, hence the very large TOP. The aliases reuse the
            // batch list's names: surplus_qty carries lot_qty and used_qty carries
            // lot_qty_remaining. Filtering on a's columns keeps only lots that match a batch row.
            // Lots with is_show = 1 are hidden, while null counts as shown.
            string sqlParam = @"
                                SELECT top 99999999 a.workorder,
                                a.part_nbr,
                                a.orig_batch_nbr,
                                b.lot_nbr,
                                c.descriptions part_type,
                                a.uom,
                                a.originIssue_qty,
                                b.lot_qty surplus_qty,
                                b.lot_qty_remaining AS used_qty,
                                b.create_date,
                                b.operator,
                                d.nickname,
                                b.damage_qty,
                                a.ERP_Flag,
                                b.mark remark,
                                c.part_type part_desc,
                                b.supplier_code,
                                --sup.descriptions as supplier_name,
                                suplot.descriptions as supplier_name,
                                part.descriptions,
                                b.back_qty,
                                a.id as orgid,
                                b.second_supplier_code,
                                sup2.descriptions as second_supplier_name,
                                b.gluetype
                                FROM mes_main.dbo.pack_material_lot b 
                                left JOIN mes_main.dbo.batches_OriginBatches a ON a.orig_batch_nbr = b.orig_batch_nbr  AND a.workorder = b.workorder and a.part_nbr = b.part_nbr
                                LEFT JOIN mes_level4_iface.dbo.df_part_type c  ON a.part_type = c.part_type
                                LEFT JOIN mes_auth.dbo.df_user d  ON b.operator = d.username
                                LEFT JOIN mes_level4_iface.dbo.master_part part  on part.bom_part_nbr = a.part_nbr and part.part_type !='MODULE'
                                left join mes_level4_iface.dbo.master_supplier suplot on suplot.supplier_code = b.supplier_code
                                LEFT JOIN mes_level4_iface.dbo.master_supplier sup2 on sup2.supplier_code = a.second_supplier_code
                                WHERE a.orig_batch_nbr = @OrigBatchNbr and a.workorder = @WorkOrder and  ISNULL(b.is_show, 0) !=1 order  by b.lot_qty_remaining desc,b.create_date desc";

            var list = Db.SqlQueryable<dynamic>(sqlParam).AddParameters(new
            {
                OrigBatchNbr = model.OrigBatchNbr,
                WorkOrder = model.WorkOrder,
            }).ToPageList(model.Page, model.PageSize, ref total);

            return list;
        }

        /// <summary>
        /// Lists lots for AGV binding, returning only lots that have an area, line, workstation and
        /// part type; the result is not paged.
        /// </summary>
        public List<dynamic> GetMaterialFormulaList(MaterialFormulaModel model, ref int total)
        {
            // Each non-empty field of the model adds one condition, and a null model adds none.
            string strWhere = "";
            if (model != null)
            {
                if (model.AreaCode.NotEmpty())
                {
                    strWhere += " and g.area_code = @AreaCode";
                }
                if (model.LineId.NotEmpty())
                {
                    strWhere += " and c.line_id = @LineId";
                }
                if (model.WksId.NotEmpty())
                {
                    strWhere += @" and b.wks_id = @WksId";
                }
                if (model.WorkOrder.NotEmpty())
                {
                    strWhere += " and a.workorder = @WorkOrder";
                }
                if (model.PartType.NotEmpty())
                {
                    strWhere += " and h.part_type = @PartType";
                }
                if (model.ERPBatch.NotEmpty())
                {
                    // Narrowing to one batch also drops lots already bound to an AGV code, so only
                    // lots that can still be bound remain.
                    strWhere += " and a.orig_batch_nbr = @ERPBatch";
                    strWhere += " and isnull(aa.agv_code,'') = '' ";
                }
            }
            // Status is 1 when the lot has no binding row or its row's status is 1, otherwise 2.
            // Ordering by SqNo, with 99999999 standing in for lots that have none, puts the order
            // set by SetMaterialLotSqNo first and unsequenced lots last.
            string sqlParam = @"
                    select top 99999999 g.descriptions Area, c.descriptions LineType, b.wks_desc WorkStation, b.agv_code AGVCode, a.WorkOrder, a.lot_nbr SubBatch, a.orig_batch_nbr ERPBatch, a.part_nbr PartCode, a.mark PartDescr, 
                    a.supplier_code Supplier, h.part_type PartType, d.UOM, d.originIssue_qty OriginQty, a.lot_qty LotQty, case isnull(aa.Status, 1) when 1 then 1 else 2 end Status, aa.SqNo
                    from pack_material_lot a
                    left join agv_material_lot_agv aa on aa.workorder = a.workorder and aa.lot_nbr = a.lot_nbr
                    left join mes_main.dbo.config_workstation b on a.wks_id = b.wks_id
                    left join mes_main.dbo.df_lines c on b.line_id = c.line_id 
                    inner join batches_OriginBatches d on a.orig_batch_nbr = d.orig_batch_nbr  AND a.workorder = d.workorder
                    inner join mes_main.dbo.New_WorkOrder_info e on e.workorder = a.workorder
                    left join mes_level4_iface.dbo.df_part_type f  ON d.part_type = f.part_type
                    left join mes_main.dbo.df_areas g  ON g.area_code = b.area_code
                    inner join mes_level4_iface.dbo.master_part h on h.bom_part_nbr = a.part_nbr and h.part_type !='MODULE'

                    left join mes_level4_iface.dbo.master_supplier s1 on s1.supplier_code = a.supplier_code and s1.active_flag = 1
                    left join mes_level4_iface.dbo.master_supplier s2 on s2.supplier_code = a.second_supplier_code and s2.active_flag = 1
                    where g.area_code is not null 
                    and c.line_id is not null 
                    and a.wks_id is not null 
                    and a.wks_id is not null 
                    and h.part_type is not null 
                    " + strWhere + @"
                    order by isnull(aa.SqNo, 99999999) ";

            // All six values are bound even when their conditions were not appended; model?.
            // leaves them null when the model is null.
            var list = Db.SqlQueryable<dynamic>(sqlParam).AddParameters(new
            {
                AreaCode = model?.AreaCode,
                LineId = model?.LineId,
                WksId = model?.WksId,
                WorkOrder = model?.WorkOrder,
                PartType = model?.PartType,
                ERPBatch = model?.ERPBatch
            }).ToList();
            return list;
        }

        /// <summary>
        /// Returns each work order header that has at least one batch with lots, with DISTINCT
        /// removing the duplicates the joins produce.
        /// </summary>
        public List<dynamic> GetWorkOrderOptions()
        {
            string sqlParam = @" select  distinct a.*
                        from mes_main.dbo.New_WorkOrder_info a
                        inner join mes_main.dbo.batches_OriginBatches b on a.workorder = b.workorder
                        inner join mes_main.dbo.pack_material_lot c on c.workorder = b.workorder and c.orig_batch_nbr = b.orig_batch_nbr ";

            var list = Db.SqlQueryable<dynamic>(sqlParam).ToList();
            return list;
        }

        /// <summary>
        /// Lists work orders that have batches with lots, paired with every line of the order's
        /// area, so one order appears once per line.
        /// </summary>
        public List<dynamic> GetWorkOrderList(string areaCode, string lineId)
        {
            string strWhere = "";
            if(areaCode.NotEmpty())
            {
                strWhere += " and a.area_code = @areaCode";
            }
            if (lineId.NotEmpty())
            {
                strWhere += " and c.line_id = @lineId";
            }
            // status is 1 when agv_line_workorder links that line and order, otherwise 2;
            // SetWorkOrderStatus switches it.
            string sqlParam = @"
                    select a.area_code areaCode, b.descriptions area, c.line_id lineId, c.descriptions line, a.workOrder, e.descriptions product, case when f.line_id is null then 2 else 1 end status  
                    from mes_main.dbo.New_WorkOrder_info a
                    inner join mes_main.dbo.df_areas b on a.area_code = b.area_code
                    inner join mes_main.dbo.df_lines c on c.area_code = a.area_code
                    inner join mes_main.dbo.config_products d on d.product_code = a.product_code
                    inner join mes_main.dbo.df_familys e on e.descriptions = d.family_code
                    left join mes_main.dbo.agv_line_workorder f on f.line_id = c.line_id and f.WorkOrder = a.WorkOrder
                    where a.workOrder in (
                    select workOrder from mes_main.dbo.batches_OriginBatches 
                    where workorder in (select workOrder from mes_main.dbo.pack_material_lot)) 
                    " + strWhere + @" ";
            var list = Db.SqlQueryable<dynamic>(sqlParam).AddParameters(new { areaCode, lineId }).ToList();
            return list;
        }

        public bool Insert(batches_OriginBatches data)
        {
            return Db.Insertable(data).ExecuteCommand() > 0;
        }

        public bool UpdateNumber(UpdateOriginModel model)
        {
            // Raises the issued and surplus quantities by the same amount: 100 issued and 30
            // surplus with Number 20 become 120 and 50. A negative Number lowers both.
            string sqlParam = @"
                UPDATE [mes_main].[dbo].[batches_OriginBatches]
                SET originIssue_qty = originIssue_qty + @Number,
                    surplus_qty = surplus_qty  + @Number
                WHERE orig_batch_nbr = @OrigBatchNbr
                      AND workorder = @WorkOrder";

            return Db.Ado.ExecuteCommand(sqlParam, new { Number = model.Number, OrigBatchNbr = model.OrigBatchNbr, WorkOrder = model.WorkOrder }) > 0;
        }
        public bool UpdateLotNumber(UpdateOriginModel model)
        {
            // One anonymous object supplies the parameters for both the count and the update.
            var para = new { WorkOrder = model.WorkOrder, OrigBatchNbr = model.OrigBatchNbr, Number = model.Number };
            // Proceeds only when exactly one lot of this batch has the listed source value; zero
            // or several such lots return false without any change.
            if(Db.Ado.SqlQuery<int>("select count(1) from mes_main.dbo.pack_material_lot where workorder = @WorkOrder and orig_batch_nbr = @OrigBatchNbr and source = '上料'", para).FirstOrDefault() == 1)
            {
                // Adds Number to the remaining and total quantities alike, for that one loading
                // lot of the batch and work order.
                string sqlParam = @"UPDATE mes_main.dbo.pack_material_lot 
                SET lot_qty_remaining = lot_qty_remaining + @Number,
                    lot_qty = lot_qty + @Number
                WHERE workorder = @WorkOrder and orig_batch_nbr = @OrigBatchNbr and source = '上料'";

                bool flag = Db.Ado.ExecuteCommand(sqlParam, para) > 0;
                if (!flag)
                {
                    // A failed update is logged with the batch and work order before false is
                    // returned.
                    Logger.Write("母批加量：更新子批数量失败，母批号：" + model.OrigBatchNbr + "，工单：" + model.WorkOrder);
                }
                return flag;
            }
            return false;
        }

        public bool UpdateNumber(string origBatchNbr, decimal number, string workOrder, string partNbr)
        {
            // Moves a quantity from surplus to used: surplus 50 and used 10 with number 5 become
            // 45 and 15.
            string sqlParam = @"
                    UPDATE mes_main.[dbo].[batches_OriginBatches]
                    SET surplus_qty = surplus_qty - @number,
                                used_qty = used_qty + @number
                                WHERE orig_batch_nbr = @origBatchNbr
                                AND workorder = @workOrder
                                AND part_nbr =@partNbr";

            return Db.Ado.ExecuteCommand(sqlParam, new { number, origBatchNbr, workOrder, partNbr }) > 0;
        }

        /// <summary>
        /// 更新组合母批子批数量，改WKS使用
        /// </summary>
        /// <param name="model"></param>
        /// <returns></returns>
        public bool UpdateBatchQty(UpdateBatchLotQty model)
        {
            // Adds updateQty to one lot's remaining and total quantities; a negative value lowers
            // both.
            string sqlParam = @"UPDATE mes_main.dbo.pack_material_lot 
                        SET lot_qty_remaining = (lot_qty_remaining + @updateQty), lot_qty = (lot_qty + @updateQty)
                        WHERE lot_nbr = @lotNbr AND workorder = @workorder";
            return Db.Ado.ExecuteCommand(sqlParam, new { updateQty = model.updateQty, lotNbr = model.lotNbr, workorder = model.workorder }) > 0;
        }

        /// <summary>
        /// 检查RemainingQty是否足够更新，改WKS使用
        /// </summary>
        /// <param name="model"></param>
        /// <returns></returns>
        public bool CheckRemainingQty(UpdateBatchLotQty model)
        {
            // Finds the parent batch through the lot's batch number and uses the first row
            // returned.
            string sqlParam = @"SELECT a.* FROM batches_OriginBatches a 
            LEFT JOIN pack_material_lot b ON a.orig_batch_nbr = b.orig_batch_nbr
            WHERE b.lot_nbr = @lotNbr AND b.workorder = @workorder";

            // Both sides are converted to float before comparing, so the check passes when surplus
            // exactly equals updateQty.
            return Convert.ToSingle(Db.Ado.SqlQuery<batches_OriginBatches>(sqlParam, new { lotNbr = model.lotNbr, workorder = model.workorder }).FirstOrDefault().surplus_qty) >= Convert.ToSingle(model.updateQty);
        }

        /// <summary>
        /// 更新母批剩余数量
        /// </summary>
        /// <param name="model"></param>
        /// <returns></returns>
        public bool UpdateOrgBatchQty(UpdateBatchLotQty model)
        {
            // Mirrors UpdateBatchQty: the updateQty added there to the lot is subtracted here from
            // the parent's surplus, with the parent found by the lot's batch number.
            string sqlParam = @"UPDATE a 
            SET a.surplus_qty = (a.surplus_qty - @updateQty)
            FROM batches_OriginBatches a 
            LEFT JOIN pack_material_lot b ON a.orig_batch_nbr = b.orig_batch_nbr AND a.workorder = b.workorder
            WHERE b.lot_nbr = @lotNbr AND b.workorder = @workorder";
            return Db.Ado.ExecuteCommand(sqlParam, new { updateQty = model.updateQty, lotNbr = model.lotNbr, workorder = model.workorder }) > 0;
        }

        public bool SetMaterialLotBind(MaterialFormulaModel model)
        {
            // The delete and the insert run as one batch, so binding a lot replaces its existing
            // status 1 row instead of adding a second one.
            string sqlParam = @" delete agv_material_lot_agv where lot_nbr = @SubBatch and workorder=@WorkOrder and isnull(status, 0) = 1 ";
            // Work order, batch and workstation are copied from the lot, so nothing is inserted
            // when the lot does not exist.
            sqlParam += @" insert agv_material_lot_agv(workorder, orig_batch_nbr, lot_nbr, wks_id, status, agv_code) 
            select workorder, orig_batch_nbr, lot_nbr, wks_id, '1' status , @AGVCode agv_code from pack_material_lot " + @"
            where workOrder = @WorkOrder and lot_nbr = @SubBatch ";

            // The affected count covers both statements, so a fresh binding of an existing lot
            // still returns true.
            return Db.Ado.ExecuteCommand(sqlParam, new { SubBatch = model.SubBatch, WorkOrder = model.WorkOrder, AGVCode = model.AGVCode }) > 0;
        }

        public bool SetMaterialLotUnBind(MaterialFormulaModel model)
        {
            // Only status 1 rows are removed; the method returns false when the lot had none.
            string sqlParam = @" delete agv_material_lot_agv where lot_nbr = @SubBatch and workorder=@WorkOrder and isnull(status, 0) =1 ";

            return Db.Ado.ExecuteCommand(sqlParam, new { SubBatch = model.SubBatch, WorkOrder = model.WorkOrder }) > 0;
        }

        public bool SetMaterialLotSqNo(List<MaterialFormulaModel> modelList)
        {
            // Numbers follow list order starting at 1, so three models get 1, 2 and 3. The counter
            // is raised before each command, and the bound value is lowered back by one.
            int SqNo = 1;
            string sqlParam = "";
            foreach (var model in modelList)
            {
                sqlParam = @" update agv_material_lot_agv  SET SqNo=@SqNo 
                    where lot_nbr = @SubBatch and workorder=@WorkOrder ";
                SqNo++;
                // Lots without a binding row are left unchanged, and no command result is checked.
                Db.Ado.ExecuteCommand(sqlParam, new { SqNo = (SqNo - 1).ToString(), SubBatch = model.SubBatch, WorkOrder = model.WorkOrder });
            }

            return true;
        }

        public bool SetWorkOrderStatus(MaterialFormulaModel model)
        {
            // Status 2 means the line and order are unlinked, so the delete followed by the insert
            // links them and the list then shows 1. Any other status only deletes, which leaves 2.
            string sqlParam = @"delete agv_line_workorder where line_id = @LineId and WorkOrder = @WorkOrder ";
            if (model.Status == 2)
            {
                sqlParam += "insert agv_line_workorder(line_id, workorder) select @LineId, @WorkOrder";
            }
            Db.Ado.ExecuteCommand(sqlParam, new { LineId = model.LineId, WorkOrder = model.WorkOrder });

            return true;
        }

        /// <summary>
        /// 根据工单及供应商获取母批
        /// </summary>
        /// <param name="workorder"></param>
        /// <param name="materialCode"></param>
        /// <param name="supplierCode"></param>
        /// <returns></returns>
        public List<batches_OriginBatches> GetOriginBySupplier(string workorder, string materialCode, string supplierCode)
        {
            // All three values must match; an empty list means that supplier has no batch for this
            // part and work order.
            string sqlParam = "SELECT * from batches_OriginBatches where workorder = @workorder and part_nbr = @materialCode and supplier_code = @supplierCode";
            return Db.SqlQueryable<batches_OriginBatches>(sqlParam).AddParameters(new { workorder, materialCode, supplierCode }).ToList();
        }
    }
}
