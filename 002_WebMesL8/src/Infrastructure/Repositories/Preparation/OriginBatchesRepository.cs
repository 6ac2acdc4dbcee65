using System;
using System.Collections.Generic;
using System.Linq;
using WebMes_L8.Domain.ViewModel;
using WebMes_L8.Infrastructure.Entity.L8;
using WebMes_L8.Infrastructure.Interfaces.IPreparation;
using WebMes_L8.Infrastructure.Repositories.Preparation;
using WebMes_L8.Infrastructure.unitOfWork;
namespace WebMes_L8.Infrastructure.Repositories.Preparation
{
    public class OriginBatchesRepository : Repository<batches_OriginBatches>, IOriginBatchesRepository
    {
        public OriginBatchesRepository(IUnitOfWork unitOfWork) : base(unitOfWork)
        {

        }

        /// <summary>
        /// Pages the original batches of one work order. used_qty is summed over the joined
        /// sub-lots as lot_qty minus lot_qty_remaining. For example, sub-lots of 100 with 30 left
        /// and 50 with 50 left give 70 used; a batch with no sub-lots shows 0.
        /// </summary>
        public List<object> GetOriginByWo(GetOriginModel model, ref int total)
        {
            var isOkField = string.Empty;
            var isOkGroupField = string.Empty;
            // The is_ok column is selected only under these two profiles. The same column must
            // also be added to GROUP BY, or SQL Server rejects the non-aggregated column.
            if (Config.Profile == "衡水英利" || Config.Profile == "测试")
            {
                isOkField = "ISNULL(a.is_ok, '-') is_ok,";
                isOkGroupField = ",a.is_ok";
            }

            string query = @"SELECT a.workorder," + isOkField + @"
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
                                    a.StockName,
                                    a.base_lot_num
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

            // The search term is wrapped in % on both sides, so it matches anywhere in the part
            // number, batch number or part type.
            if (!string.IsNullOrEmpty(model.SearchParam))
            {
                query += " AND (a.part_nbr LIKE @SearchParam OR a.orig_batch_nbr LIKE @SearchParam OR a.part_type LIKE @SearchParam)";
            }
            // Every non-aggregated column in the select list has to appear here. Any column added
            // to the select must be added to this list as well.
            query += @" GROUP BY a.orig_batch_nbr,a.workorder,a.part_nbr,b.descriptions,a.uom,a.originIssue_qty,a.damage_qty,a.ERP_Flag,a.remark,a.surplus_qty,a.CreateDate,d.nickname,a.part_type,bom.serial_requirement,part.descriptions,a.id,a.back_qty,a.second_supplier_code,a.supplier_code,a.gluetype,a.StockName,a.base_lot_num,sup2.descriptions,sup.descriptions" + isOkGroupField;

            return Db.SqlQueryable<object>(query).AddParameters(new
            {
                WorkOrder = model.WorkOrder,
                SearchParam = "%" + model.SearchParam + "%"
            }).ToPageList(model.Page, model.PageSize, ref total);
        }

        /// <summary>
        /// Pages the sub-lots of one original batch. Lots flagged is_show = 1 are hidden, and the
        /// ones with the most quantity remaining are listed first. TOP is needed because SQL Server
        /// allows ORDER BY inside the wrapped paging query only when TOP is present.
        /// </summary>
        public List<object> GetChild(GetChildModel model, ref int total)
        {
            string query = @"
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

            return Db.SqlQueryable<object>(query).AddParameters(new
            {
                OrigBatchNbr = model.OrigBatchNbr,
                WorkOrder = model.WorkOrder
            }).ToPageList(model.Page, model.PageSize, ref total);
        }

        /// <summary>
        /// Lists sub-lots together with their AGV binding and sequence for the material formula
        /// screen. Each filter is appended only when its value is non-empty. A null model returns
        /// every sub-lot that has an area, a line, a workstation and a part type.
        /// </summary>
        public List<object> GetMaterialFormulaList(MaterialFormulaModel model, ref int total)
        {
            string where = "";
            var parameters = new List<SqlSugar.SugarParameter>();
            if (model != null)
            {
                if (model.AreaCode.NotEmpty())
                {
                    where += " and g.area_code = @AreaCode";
                    parameters.Add(new SqlSugar.SugarParameter("@AreaCode", model.AreaCode));
                }
                if (model.LineId.NotEmpty())
                {
                    where += " and c.line_id = @LineId";
                    parameters.Add(new SqlSugar.SugarParameter("@LineId", model.LineId));
                }
                if (model.WksId.NotEmpty())
                {
                    where += " and b.wks_id = @WksId";
                    parameters.Add(new SqlSugar.SugarParameter("@WksId", model.WksId));
                }
                if (model.WorkOrder.NotEmpty())
                {
                    where += " and a.workorder = @WorkOrder";
                    parameters.Add(new SqlSugar.SugarParameter("@WorkOrder", model.WorkOrder));
                }
                if (model.PartType.NotEmpty())
                {
                    where += " and h.part_type = @PartType";
                    parameters.Add(new SqlSugar.SugarParameter("@PartType", model.PartType));
                }
                // Filtering by ERP batch also keeps only the sub-lots that are not yet bound to an
                // AGV.
                if (model.ERPBatch.NotEmpty())
                {
                    where += " and a.orig_batch_nbr = @ERPBatch";
                    parameters.Add(new SqlSugar.SugarParameter("@ERPBatch", model.ERPBatch));
                    where += " and isnull(aa.agv_code,'') = '' ";
                }
            }

            // A sub-lot with no agv_material_lot_agv row reports Status 1, and any other stored
            // status reports 2. Lots with no sequence number sort after every numbered lot.
            string sql_str = @"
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
                    " + where + @"
                    order by isnull(aa.SqNo, 99999999) ";
            return Db.SqlQueryable<object>(sql_str).AddParameters(parameters).ToList();
        }
        /// <summary>
        /// Returns the distinct work orders that have at least one original batch with at least one
        /// sub-lot.
        /// </summary>
        public List<object> GetWorkOrderOptions()
        {
            string sql = @" select  distinct a.*
                        from mes_main.dbo.New_WorkOrder_info a
                        inner join mes_main.dbo.batches_OriginBatches b on a.workorder = b.workorder
                        inner join mes_main.dbo.pack_material_lot c on c.workorder = b.workorder and c.orig_batch_nbr = b.orig_batch_nbr ";

            return Db.SqlQueryable<object>(sql).ToList();
        }

        /// <summary>
        /// Lists work orders that have sub-lots, paired with the lines of their area. status is 1
        /// when the line and work order pair exists in agv_line_workorder and 2 otherwise.
        /// </summary>
        public List<object> GetWorkOrderList(string areaCode, string lineId)
        {
            string where = "";
            if (areaCode.NotEmpty()) where += " and a.area_code = @AreaCode";
            if (lineId.NotEmpty()) where += " and c.line_id = @LineId";

            string sql = @"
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
                    " + where + " ";

            return Db.SqlQueryable<object>(sql).AddParameters(new
            {
                AreaCode = areaCode,
                LineId = lineId
            }).ToList();
        }

        public bool Insert(batches_OriginBatches data)
        {
            return Db.Insertable(data).ExecuteCommand() > 0;
        }

        /// <summary>
        /// Raises issued and surplus quantity by the same amount, so a negative Number lowers both.
        /// Returns false when no batch matches the work order and batch number.
        /// </summary>
        public bool UpdateNumber(UpdateOriginModel model)
        {

            string query = @"
                UPDATE [mes_main].[dbo].[batches_OriginBatches]
                SET originIssue_qty = originIssue_qty + @Number,
                    surplus_qty = surplus_qty  + @Number
                WHERE orig_batch_nbr = @OrigBatchNbr
                      AND workorder = @WorkOrder";

            return Db.Ado.ExecuteCommand(query, new
            {
                Number = model.Number,
                OrigBatchNbr = model.OrigBatchNbr,
                WorkOrder = model.WorkOrder
            }) > 0;
        }

        /// <summary>
        /// Applies the same quantity change to the sub-lot, but only when exactly one sub-lot with
        /// source 上料 exists for the batch. Zero or several such sub-lots leave the data unchanged
        /// and return false.
        /// </summary>
        public bool UpdateLotNumber(UpdateOriginModel model)
        {
            object param = new
            {
                WorkOrder = model.WorkOrder,
                OrigBatchNbr = model.OrigBatchNbr,
                Number = model.Number
            };

            // 检查母批户是否存在
            int OrginExits = Db.Ado.SqlQuery<int>("select count(1) from mes_main.dbo.pack_material_lot where workorder = @WorkOrder and orig_batch_nbr = @OrigBatchNbr and source = '上料'", param).FirstOrDefault();
            if (OrginExits == 1)
            {
                // Only that one loading sub-lot changes; sub-lots of other sources keep their
                // quantities.
                string query = @"UPDATE mes_main.dbo.pack_material_lot 
                SET lot_qty_remaining = lot_qty_remaining + @Number,
                    lot_qty = lot_qty + @Number
                WHERE workorder = @WorkOrder and orig_batch_nbr = @OrigBatchNbr and source = '上料'";

                var result = Db.Ado.ExecuteCommand(query, param) > 0;
                if (!result)
                {
                    Apewer.Logger.Write("母批加量：更新子批数量失败，母批号：" + model.OrigBatchNbr + "，工单：" + model.WorkOrder);
                }

                return result;
            }

            return false;
        }

        /// <summary>
        /// Moves the quantity from surplus to used, so the sum of the two stays the same. Part
        /// number is part of the match, so a batch with a different part number is left alone.
        /// </summary>
        public bool UpdateNumber(string origBatchNbr, decimal number, string workOrder, string partNbr)
        {
            string query = @"
                    UPDATE mes_main.[dbo].[batches_OriginBatches]
                    SET surplus_qty = surplus_qty - @Number,
                                used_qty = used_qty + @Number
                                WHERE orig_batch_nbr = @OrigBatchNbr
                                AND workorder = @WorkOrder
                                AND part_nbr = @PartNbr";

            return Db.Ado.ExecuteCommand(query, new
            {
                Number = number,
                OrigBatchNbr = origBatchNbr,
                WorkOrder = workOrder,
                PartNbr = partNbr
            }) > 0;
        }

        /// <summary>
        /// Changes a sub-lot's total and remaining quantity by the same signed amount.
        /// </summary>
        public bool UpdateBatchQty(UpdateBatchLotQty model) {
            string query = @"UPDATE mes_main.dbo.pack_material_lot 
                        SET lot_qty_remaining = (lot_qty_remaining + @UpdateQty), lot_qty = (lot_qty + @UpdateQty)
                        WHERE lot_nbr = @LotNbr AND workorder = @WorkOrder";

            return Db.Ado.ExecuteCommand(query, new
            {
                UpdateQty = model.updateQty,
                LotNbr = model.lotNbr,
                WorkOrder = model.workorder
            }) > 0;
        }

        /// <summary>
        /// True only when the parent batch's surplus covers the requested amount. For example, a
        /// surplus of 20 allows an increase of 20 but refuses 21. The comparison is done in single
        /// precision.
        /// </summary>
        public bool CheckRemainingQty(UpdateBatchLotQty model) {
            string query = @"SELECT a.* FROM batches_OriginBatches a 
            LEFT JOIN pack_material_lot b ON a.orig_batch_nbr = b.orig_batch_nbr
            WHERE b.lot_nbr = @LotNbr AND a.workorder = @WorkOrder";

            batches_OriginBatches batch = Db.Ado.SqlQuery<batches_OriginBatches>(query, new
            {
                LotNbr = model.lotNbr,
                WorkOrder = model.workorder
            }).FirstOrDefault();
            if (batch != null && Convert.ToSingle(batch.surplus_qty) >= Convert.ToSingle(model.updateQty))
            {
                return true;
            }

            return false;
        }

        /// <summary>
        /// Takes the amount from the surplus of the original batch that owns the given sub-lot. It
        /// is meant to be called after CheckRemainingQty has passed.
        /// </summary>
        public bool UpdateOrgBatchQty(UpdateBatchLotQty model) {
            string query = @"UPDATE a 
            SET a.surplus_qty = (a.surplus_qty - @UpdateQty)
            FROM batches_OriginBatches a 
            LEFT JOIN pack_material_lot b ON a.orig_batch_nbr = b.orig_batch_nbr AND a.workorder = b.workorder
            WHERE b.lot_nbr = @LotNbr AND b.workorder = @WorkOrder";
            return Db.Ado.ExecuteCommand(query, new
            {
                UpdateQty = model.updateQty,
                LotNbr = model.lotNbr,
                WorkOrder = model.workorder
            }) > 0;

        }

        /// <summary>
        /// Both statements run in one command. Any existing status-1 binding of the sub-lot is
        /// removed first, so rebinding replaces the AGV instead of adding a second row. The result
        /// reflects the combined affected row count.
        /// </summary>
        public bool SetMaterialLotBind(MaterialFormulaModel model)
        {
            string del_str = " delete agv_material_lot_agv where lot_nbr = @SubBatch and workorder=@WorkOrder and isnull(status, 0) = 1 ";
            string ins_str = @" insert agv_material_lot_agv(workorder, orig_batch_nbr, lot_nbr, wks_id, status, agv_code) 
            select workorder, orig_batch_nbr, lot_nbr, wks_id, '1' status , @AGVCode agv_code from pack_material_lot 
            where workOrder = @WorkOrder and lot_nbr = @SubBatch ";

            del_str += ins_str;

            return Db.Ado.ExecuteCommand(del_str, new
            {
                SubBatch = model.SubBatch,
                WorkOrder = model.WorkOrder,
                AGVCode = model.AGVCode
            }) > 0;
        }

        /// <summary>
        /// Only bindings with status 1 are removed. Rows with any other status stay, and the method
        /// then returns false.
        /// </summary>
        public bool SetMaterialLotUnBind(MaterialFormulaModel model)
        {
            string del_str = " delete agv_material_lot_agv where lot_nbr = @SubBatch and workorder=@WorkOrder and isnull(status, 0) =1 ";
            return Db.Ado.ExecuteCommand(del_str, new
            {
                SubBatch = model.SubBatch,
                WorkOrder = model.WorkOrder
            }) > 0;
        }

        /// <summary>
        /// Numbers the bindings 1, 2, 3… in list order, so the caller's order becomes the AGV
        /// sequence. Each update runs on its own, and the method reports true whatever the row
        /// counts were.
        /// </summary>
        public bool SetMaterialLotSqNo(List<MaterialFormulaModel> modelList)
        {
            int i = 1;
            string sql = "";

            foreach (var model in modelList)
            {
                sql = @" update agv_material_lot_agv  SET SqNo=@SqNo 
                    where lot_nbr = @SubBatch and workorder=@WorkOrder ";
                object param = new { SqNo = i, SubBatch = model.SubBatch, WorkOrder = model.WorkOrder };
                i++;
                //execute sql
                Db.Ado.ExecuteCommand(sql, param);
            }
            return true;
        }

        /// <summary>
        /// Status 2 deletes and then re-inserts the line and work order link, so exactly one link
        /// remains. Any other status only deletes it. The method always returns true.
        /// </summary>
        public bool SetWorkOrderStatus(MaterialFormulaModel model)
        {
            string del_str = "delete agv_line_workorder where line_id = @LineId and WorkOrder = @WorkOrder ";
            if (model.Status == 2)
            {
                del_str += "insert agv_line_workorder(line_id, workorder) select @LineId, @WorkOrder";
            }
            Db.Ado.ExecuteCommand(del_str, new
            {
                LineId = model.LineId,
                WorkOrder = model.WorkOrder
            });
            return true;
        }


        public List<batches_OriginBatches> GetOriginBySupplier(string workorder, string materialCode, string supplierCode)
        {
            var query = "SELECT * from batches_OriginBatches where workorder = @WorkOrder and part_nbr = @MaterialCode and supplier_code = @SupplierCode";
            return Db.SqlQueryable<batches_OriginBatches>(query).AddParameters(new
            {
                WorkOrder = workorder,
                MaterialCode = materialCode,
                SupplierCode = supplierCode
            }).ToList();
        }

        public List<batches_OriginBatches> GetOriginByMaterial(string workorder, string materialCode)
        {
            // Only batches whose ERP_Flag is 上料 are returned.
            var query = "SELECT * from batches_OriginBatches where workorder = @WorkOrder and part_nbr = @MaterialCode and ERP_Flag = '上料'";
            return Db.SqlQueryable<batches_OriginBatches>(query).AddParameters(new
            {
                WorkOrder = workorder,
                MaterialCode = materialCode
            }).ToList();
        }

        public List<dynamic> GetOriginByMaterialDynamic(string workorder, string materialCode)
        {
            var query = "SELECT * from batches_OriginBatches where workorder = @WorkOrder and part_nbr = @MaterialCode and ERP_Flag = '上料'";
            return Db.SqlQueryable<dynamic>(query).AddParameters(new
            {
                WorkOrder = workorder,
                MaterialCode = materialCode
            }).ToList();
        }

        public List<batches_OriginBatches> GetOriginBatchByBatch(string workorder, string batch)
        {
            var query = "SELECT * from batches_OriginBatches where workorder = @WorkOrder and orig_batch_nbr = @Batch";
            return Db.SqlQueryable<batches_OriginBatches>(query).AddParameters(new
            {
                WorkOrder = workorder,
                Batch = batch
            }).ToList();
        }

    }
}
