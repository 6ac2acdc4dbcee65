/*
 * Checks a scanned material lot against a work order and station before it is bound. It reads lot,
 * work-order, BOM and binding rows through the injected repositories and through raw SQL built
 * with EscapeSqlValue. Both public methods run a chain of checks and return at the first failure
 * with ErrMsg set, so callers detect failure by a non-empty ErrMsg rather than by an exception.
 * GetLotDataByLot only reports whether the station already holds an active binding of the lot's
 * part type. GetAutoLotInfo also writes a wks_component_auto row and returns the lot's detail
 * rows.
 */
using System;
using System.Collections.Generic;
using System.Dynamic;
using System.Linq;
using WebMes_L8.Application.Services.IService.IManufacture;
using WebMes_L8.Application.Services.Service.Base;
using WebMes_L8.Domain.Dto.Common;
using WebMes_L8.Domain.Dto.Setting;
using WebMes_L8.Domain.ViewModel;
using WebMes_L8.Infrastructure.Entity.L8;
using WebMes_L8.Infrastructure.Interfaces;
using WebMes_L8.Infrastructure.Interfaces.IMaterial;
using WebMes_L8.Infrastructure.Interfaces.IPreparation;
using WebMes_L8.Infrastructure.Interfaces.IManufacture;
using WebMes_L8.Infrastructure.Interfaces.IWorkOrder;

namespace WebMes_L8.Application.Services.Service.Manufacture
{
    public partial class LaminationService : ILaminationService
    {
        /// <summary>
        /// Runs the checks in this order: a lot row exists for this lot and work order, material
        /// rows exist, and the work order uses this part type at process_code. Then the part number
        /// must be set, the work orders must match, the quantity must suffice and the part must be
        /// in the MBOM for the process. On success ErrMsg stays unset, and iscomponent tells
        /// whether the station already holds an active component of the same part type.
        /// </summary>
        public lotdataresponse GetLotDataByLot(LotInfoMode model)
        {
            var response = new lotdataresponse();
            // The query filters on both lot_nbr and workorder, so a lot registered under another
            // work order yields no row and fails the null check below.
            var materialSql = $@"SELECT b.part_type v_part_type,
					              a.part_nbr v_part_nbr,
					              workorder v_lot_wo,
					              lot_qty_remaining v_lot_qty_remaining,
					              serial_requirement v_serial_requirement
                   FROM dbo.pack_material_lot a
                   inner join mes_level4_iface.dbo.master_part b on a.part_nbr=b.bom_part_nbr
                   WHERE a.lot_nbr='{EscapeSqlValue(model.v_lot_nbr)}' and a.workorder = '{EscapeSqlValue(model.v_wo)}'";
            var Pack_A_Lots = _packMaterialLotRepository.GetDataBySql(materialSql);
            var arrList = Pack_A_Lots as List<dynamic>;
            var baseList = new BaseService<LotInfo>().ConvertDynamicToDto(arrList);
            // Only the first converted row is used; with no ORDER BY, the database decides which
            // matching row comes first.
            var baseinfo = baseList.FirstOrDefault();
            var item1 = new List<dynamic>();

            if (baseinfo == null)
            {
                response.ErrMsg = Lang.KH2(20882L, "未获取到批次基本信息");
                return response;
            }
            // Reads material rows for the same work order and this single lot; an empty result
            // stops here before any usage or BOM check.
            item1 = _packMaterialLotRepository.GetMaterial(model.v_wo, new List<string> { model.v_lot_nbr });
            if (!item1.Any())
            {
                response.ErrMsg = Lang.KH2(131325L, "原材料信息获取失败");
                return response;
            }
            // Needs at least one material in use on this work order whose process_code equals the
            // request's and whose part type equals the lot's; none means the station does not
            // consume this part.
            if (_workOrderRepository.GetUsingMaterial(model.v_wo).FindAll(S => S.process_code == model.process_code && S.part_type == baseinfo.v_part_type).Count == 0)
            {
                response.ErrMsg = Lang.KH2(131327L, "该站点无需绑定此物料，请检查");
                return response;
            }

            if (string.IsNullOrEmpty(baseinfo.v_part_nbr))
            {
                response.ErrMsg = Lang.KH2(20883L, "未找到该批次物料, 请检查!!!");
                return response;
            }

            if (baseinfo.v_lot_wo != model.v_wo)
            {
                response.ErrMsg = Lang.KH2(20892L, "物料工单【{0}】与组件工单【{1}】不符，请检查!!!", baseinfo.v_lot_wo, model.v_wo);
                return response;
            }

            // A null on either side fails, and equality passes: remaining 6 against a requirement
            // of 6 continues, while remaining 5 against 6 returns the shortage message.
            if (baseinfo.v_lot_qty_remaining == null || baseinfo.v_serial_requirement == null || baseinfo.v_lot_qty_remaining < baseinfo.v_serial_requirement)
            {
                response.ErrMsg = Lang.KH2(20884L, "物料数量不足，请更换批次!!!");
                return response;
            }

            //检查物料属性是否与MBOM一致
            item1 = _packMaterialLotRepository.GetMaterial(model.v_wo, new List<string> { model.v_lot_nbr });

            if (!item1.Any())
            {
                response.ErrMsg = Lang.KH2(131325L, "原材料信息获取失败");
                return response;
            }

            // The BOM lookup pairs the work order and part number taken from the lot row with the
            // process_code from the request.
            if (_cfgBomMfgRepository.GetBomMfgByWo(baseinfo.v_lot_wo, baseinfo.v_part_nbr, model.process_code).Count == 0)
            {
                response.ErrMsg = Lang.KH2(20885L, "物料与MBOM不符，请检查!!!");
                return response;
            }

            #region  拦站法

            var list = item1.FirstOrDefault();
            // lot_status '1' limits the match to bindings with that status at this station and
            // work order, and the part type comes from the first GetMaterial row, not from
            // baseinfo.
            var CheckBindSql = $"select * from mes_main.dbo.wks_component com where com.wks_id = '{EscapeSqlValue(model.v_wks)}' and com.workorder = '{EscapeSqlValue(model.v_wo)}' and com.lot_status = '1' and part_type ='{EscapeSqlValue(list.part_type)}'";
            if (((List<dynamic>)_wksComponentRepository.GetBySQL(CheckBindSql)).Count > 0)
            {
                // Finding a binding is not an error; the response still succeeds, only with
                // iscomponent set for the caller to act on.
                response.iscomponent = true;
            }
            return response;
            #endregion
        }

        /// <summary>
        /// Follows the same check chain as GetLotDataByLot with three differences. The lot query
        /// ignores the work order, an existing wks_component_auto row for this station, work order,
        /// part type and lot ends in an error, and the usage check matches process_code only, not
        /// part type. After the checks it inserts the binding and fills WoBomlist with the lot's
        /// detail rows.
        /// </summary>
        public LotInfoResponse GetAutoLotInfo(LotInfoMode model)
        {
            var response = new LotInfoResponse();
            // Only lot_nbr filters here, so a lot from another work order still returns a row; the
            // v_lot_wo comparison further down is what turns that case into an error.
            var materialSql = $@"SELECT b.part_type v_part_type,a.part_nbr v_part_nbr,workorder v_lot_wo,lot_qty_remaining v_lot_qty_remaining, serial_requirement v_serial_requirement
                           FROM dbo.pack_material_lot a
                           inner join mes_level4_iface.dbo.master_part b on a.part_nbr=b.bom_part_nbr
                           WHERE a.lot_nbr='{EscapeSqlValue(model.v_lot_nbr)}'";
            var Pack_A_Lots = _packMaterialLotRepository.GetDataBySql(materialSql);
            var arrList = Pack_A_Lots as List<dynamic>;
            var baseList = new BaseService<LotInfo>().ConvertDynamicToDto(arrList);
            var baseinfo = baseList.FirstOrDefault();
            var item1 = new List<dynamic>();

            if (baseinfo == null)
            {
                response.ErrMsg = $"未获取到批次基本信息";
                return response;
            }
            item1 = _packMaterialLotRepository.GetMaterial(model.v_wo, new List<string> { model.v_lot_nbr });
            if (!item1.Any())
            {
                response.ErrMsg = $"原材料信息获取失败";
                return response;
            }
            var list = item1.FirstOrDefault();
            // The lot number is part of this key, so the same part type bound from a different lot
            // does not block a new binding.
            string CheckSql = $"select * from mes_main.dbo.wks_component_auto com where com.wks_id = '{EscapeSqlValue(model.v_wks)}' and com.workorder = '{EscapeSqlValue(model.v_wo)}' and part_type ='{EscapeSqlValue(list.part_type)}' and lot_nbr ='{EscapeSqlValue(model.v_lot_nbr)}'";
            if (((List<dynamic>)_wksComponentRepository.GetBySQL(CheckSql)).Count > 0)
            {
                response.ErrMsg = $"机台已绑定子批次，无需再绑定";
                return response;
            }
            if (_workOrderRepository.GetUsingMaterial(model.v_wo).FindAll(S => S.process_code == model.process_code).Count == 0)
            {
                response.ErrMsg = $"该站点无需绑定此物料，请检查";
                return response;
            }

            if (string.IsNullOrEmpty(baseinfo.v_part_nbr))
            {
                response.ErrMsg = $"未找到该批次物料, 请检查!!!";
                return response;
            }

            if (baseinfo.v_lot_wo != model.v_wo)
            {
                response.ErrMsg = $"物料工单[{baseinfo.v_lot_wo}]与组件工单[{model.v_wo}]不符，请检查!!!";
                return response;
            }

            if (baseinfo.v_lot_qty_remaining == null || baseinfo.v_serial_requirement == null || baseinfo.v_lot_qty_remaining < baseinfo.v_serial_requirement)
            {
                response.ErrMsg = $"物料数量不足，请更换批次!!!";
                return response;
            }

            // 检查物料属性是否与MBOM一致
            item1 = _packMaterialLotRepository.GetMaterial(model.v_wo, new List<string> { model.v_lot_nbr });

            if (!item1.Any())
            {
                response.ErrMsg = $"原材料信息获取失败";
                return response;
            }

            if (_cfgBomMfgRepository.GetBomMfgByWo(baseinfo.v_lot_wo, baseinfo.v_part_nbr, model.process_code).Count == 0)
            {
                response.ErrMsg = $"物料与MBOM不符，请检查!!!";
                return response;
            }

            // woInfo is fetched before the insert but is checked for null only after it.
            var woInfo = _workOrderRepository.GetWoListByWorkOrder(model.v_wo).FirstOrDefault();//工单单号'
            var modelAuto = new wks_component_auto();
            modelAuto.wks_id = model.v_wks;
            modelAuto.workorder = model.v_wo;
            modelAuto.part_type = baseinfo.v_part_type;
            modelAuto.part_nbr = baseinfo.v_part_nbr;
            modelAuto.lot_nbr = model.v_lot_nbr;
            // The binding is written before woInfo is checked. A work order that
            // GetWoListByWorkOrder does not return therefore still leaves this row inserted, while
            // the response carries an error.
            _workOrderInfoRepository.InsertWksComponent(modelAuto);

            if (woInfo == null)
            {
                response.ErrMsg = "未获取到工单数据";
                return response;
            }
            // For Supervision orders the returned row describes the scanned lot, but with the
            // primary material's part and supplier shown in place of its own.
            if (woInfo.Order_Type == "Supervision")
            {
                //按照物料维护的主物料进行查找
                string sql1 = $@"  select  a.part_nbr v_p_part_nbr,
                                               c.descriptions v_p_part_desc,
                                               a.supplier_code v_p_supplier_code,
                                               d.descriptions v_p_supplier
                                     FROM pack_material_lot a,
                                          config_bom_mfg b,
                                          mes_level4_iface.dbo.master_part c,
                                          mes_level4_iface.dbo.master_supplier d
                                    where a.workorder='{EscapeSqlValue(model.v_wo)}'
                                    and a.workorder=b.workorder
                                    and a.part_nbr=b.bom_part_nbr
                                    and b.is_primary='1'
                                    and a.part_nbr=c.bom_part_nbr
                                    and a.supplier_code=d.supplier_code
                                    and c.part_type=(SELECT c.part_type
                                    FROM pack_material_lot a
                                    inner join mes_level4_iface.dbo.master_part c  on a.part_nbr=c.bom_part_nbr
                                    where a.lot_nbr='{EscapeSqlValue(model.v_lot_nbr)}')  and a.part_nbr=(
                                      select b.primary_part
                                      from pack_material_lot a
                                      left join config_bom_mfg b on a.part_nbr=b.bom_part_nbr and a.workorder=b.workorder
                                      where a.workorder='{EscapeSqlValue(model.v_wo)}' and a.lot_nbr='{EscapeSqlValue(model.v_lot_nbr)}')";
                // sql1 keeps lot rows of this work order whose part is marked is_primary in
                // config_bom_mfg, has the scanned lot's part type, and equals the primary_part
                // recorded for the scanned lot's BOM entry. Both subqueries sit on the right of
                // '=', so in SQL Server each must yield at most one row or the query fails.
                var Pack_A_Lots1 = _packMaterialLotRepository.GetDataBySql(sql1);
                var arrList1 = Pack_A_Lots1 as List<dynamic>;
                var baseList1 = new BaseService<lotGetMode>().ConvertDynamicToDto(arrList1);
                var baselotGet = baseList1.FirstOrDefault();
                // No row means no primary material lot matches, so the method returns before
                // reading any detail rows; the binding has already been inserted above.
                if (baselotGet == null)
                {
                    response.ErrMsg = $"主料批次未维护请检查!!!";
                    return response;
                }
                //处理返回'
                string sql2 = $@" SELECT a.lot_nbr,a.lot_qty,'{EscapeSqlValue(baselotGet.v_p_part_nbr)}' part_nbr,c.part_type,
                                        '{EscapeSqlValue(baselotGet.v_p_part_desc)}' part_desc, '{EscapeSqlValue(baselotGet.v_p_supplier_code)}' supplier_code,'{EscapeSqlValue(baselotGet.v_p_supplier)}'  supplier, a.orig_batch_nbr,
                                       a.workorder,a.schedule_nbr,a.uom,a.lot_qty_remaining,a.serial_requirement,
                                       a.create_date,a.operator,d.descriptions part_type_desc, isnull(a.supplier_lot, '') supplier_lot
                                         FROM pack_material_lot a
                                       inner join mes_level4_iface.dbo.master_supplier b  on a.supplier_code = b.supplier_code
                                       inner join mes_level4_iface.dbo.master_part c  on a.part_nbr = c.bom_part_nbr
                                       inner join mes_level4_iface.dbo.df_part_type d on c.part_type = d.part_type
                                       where a.lot_nbr = '{EscapeSqlValue(model.v_lot_nbr)}'";
                // sql2 reads the scanned lot's own quantities, dates and batch fields, while
                // part_nbr, part_desc, supplier_code and supplier are literals copied from
                // baselotGet and escaped like any other input. The inner joins drop the lot if its
                // supplier, part or part type has no master row.
                var Pack_A_Lots2 = _packMaterialLotRepository.GetDataBySql(sql2);
                response.WoBomlist = Pack_A_Lots2 as List<dynamic>;

                return response;
            }
            // Takes every column from the lot's own part and supplier. Because of the inner joins,
            // a lot without master supplier, part or part type rows yields an empty WoBomlist
            // while ErrMsg stays unset.
            string sql = $@" SELECT a.lot_nbr,a.lot_qty,a.part_nbr,c.part_type,
                                             c.descriptions part_desc,a.supplier_code,b.descriptions supplier,a.orig_batch_nbr,
                                             a.workorder,a.schedule_nbr,a.uom,a.lot_qty_remaining,a.serial_requirement,
                                             a.create_date,a.operator,d.descriptions part_type_desc,isnull(a.supplier_lot,'') supplier_lot
                                             FROM pack_material_lot a
                                             inner join mes_level4_iface.dbo.master_supplier b  on a.supplier_code=b.supplier_code
                                             inner join mes_level4_iface.dbo.master_part c  on a.part_nbr=c.bom_part_nbr
                                             inner join mes_level4_iface.dbo.df_part_type d on c.part_type=d.part_type
                                             where a.lot_nbr= '{EscapeSqlValue(model.v_lot_nbr)}'";
            var Pack_Lots = _packMaterialLotRepository.GetDataBySql(sql);
            response.WoBomlist = Pack_Lots as List<dynamic>;

            return response;
        }
        private int IsWksComponent(string workorder, string wks_id)
        {
            // Counts wks_component rows for the station and work order regardless of lot_status or
            // part type.
            var QtyList = _wksComponentRepository.QueryList(s => s.wks_id == wks_id && s.workorder == workorder);
            return QtyList.Count;
        }

        private static string EscapeSqlValue(object value)
        {
            // Doubles each single quote so the value cannot end the surrounding quoted literal:
            // A'1 becomes A''1. Convert.ToString turns a null object into an empty string, so a
            // null value is spliced in as ''.
            return Convert.ToString(value).Replace("'", "''");
        }
    }
}
