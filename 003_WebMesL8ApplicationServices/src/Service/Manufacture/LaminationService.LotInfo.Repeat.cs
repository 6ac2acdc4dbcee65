/*
 * Checks a scanned material lot against a work order, a station and a process, binds it as the
 * station's active component, and returns the lot's detail rows. GetLotInfo runs a fixed chain of
 * lookups: lot and part data, the material list, existing station bindings, process BOM usage,
 * quantity, MBOM configuration, and an optional EVA shelf-life check. The first failed check sets
 * ErrMsg and returns at once. Once all checks pass, a transaction replaces the station's binding.
 * A final query then fills WoBomlist, and supervision-type orders take a separate query. EscapeSql
 * prepares every caller value that is spliced into the raw SQL.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Transactions;
using Microsoft.AspNetCore.Http;
using Microsoft.Extensions.Logging;
using WebMes_L8.Application.Services.IService.IManufacture;
using WebMes_L8.Application.Services.Service.Base;
using WebMes_L8.Application.Services.Service.Common;
using WebMes_L8.Domain.Dto.Thermal;
using WebMes_L8.Domain.ViewModel;
using WebMes_L8.Infrastructure.Entity.L8;
using WebMes_L8.Infrastructure.Interfaces.IMaterial;
using WebMes_L8.Infrastructure.Interfaces.IPreparation;
using WebMes_L8.Infrastructure.Interfaces.ISystem;
using WebMes_L8.Infrastructure.repository;
using WebMes_L8.Infrastructure.unitOfWork;



namespace WebMes_L8.Application.Services.Service.Manufacture
{
    public partial class LaminationService : ILaminationService
    {
        /// <summary>
        /// The response carries either an ErrMsg or, on success, the lot rows in WoBomlist. Callers
        /// must check ErrMsg, because every rejection returns the same object with WoBomlist left
        /// unset.
        /// </summary>
        public LotInfoResponse GetLotInfo(LotInfoMode model)
        {
            LotInfoResponse response = new LotInfoResponse();

            //获取批次信息
            string sqlout = @"SELECT b.part_type v_part_type,
					              a.part_nbr v_part_nbr,
					              workorder v_lot_wo,
					              lot_qty_remaining v_lot_qty_remaining,
					              serial_requirement v_serial_requirement
                   FROM dbo.pack_material_lot a
                   inner join mes_level4_iface.dbo.master_part b on a.part_nbr=b.bom_part_nbr
                   WHERE a.lot_nbr='" + EscapeSql(model.v_lot_nbr) + "' and a.workorder = '" + EscapeSql(model.v_wo) + "'";
            // The query filters on both lot number and work order, and the inner join on
            // master_part also drops lots whose part has no master entry. Either case yields no
            // rows and a null info.
            var p= _packMaterialLotRepository.GetDataBySql(sqlout);
            var data = new BaseService<LotInfo>().ConvertDynamicToDto(p);
            // Only the first matching row is used, so extra rows for the same lot and work order
            // are ignored.
            LotInfo info = data.FirstOrDefault();
            var postListOut = new List<dynamic>();
            if (info == null)
            {
                response.ErrMsg = Lang.KH2(20882, "未获取到批次基本信息");
                return response;
            }

            // The part type used in the binding checks below comes from this material list (gfi),
            // not from info.v_part_type.
            postListOut = _packMaterialLotRepository.GetMaterial(model.v_wo, new List<string> { model.v_lot_nbr });
            if (!postListOut.Any())
            {
                response.ErrMsg = Lang.KH2(131325,"原材料信息获取失败");
                return response;
            }
            dynamic gfi = postListOut.FirstOrDefault();

            // Under the OBVONO profile a station may hold several lots of one part type, as long
            // as their part numbers differ. Elsewhere only one active lot per part type is
            // allowed.
            if (Config.Profile == ProfileConstant.ProjectNameOBVONO)
            {
                //查询机台已绑定物料
                string sql_component = "select * from mes_main.dbo.wks_component com where com.wks_id = '{0}' and com.workorder = '{1}' and com.lot_status = '1' and part_type ='{2}' and part_nbr = '{3}'";
                // The OBVONO query adds a part_nbr filter. A station can then hold active lots of
                // the same type as long as their part numbers differ.
                sql_component = string.Format(sql_component, EscapeSql(model.v_wks), EscapeSql(model.v_wo), EscapeSql(Convert.ToString(gfi.part_type)), EscapeSql(info.v_part_nbr));
                // The lookup only counts rows with lot_status '1'. An already active binding of
                // this kind is rejected rather than replaced.
                var wksComponentList = _wksComponentRepository.GetBySQL(sql_component);
                if (wksComponentList.Count > 0)
                {
                    response.ErrMsg = "机台已绑定物料" + info.v_part_nbr + "，无需再绑定";
                    return response;
                }
            }
            else
            {
                //查询机台已绑定物料
                string sql_component = "select * from mes_main.dbo.wks_component com where com.wks_id = '{0}' and com.workorder = '{1}' and com.lot_status = '1' and part_type ='{2}'";
                sql_component = string.Format(sql_component, EscapeSql(model.v_wks), EscapeSql(model.v_wo), EscapeSql(Convert.ToString(gfi.part_type)));
                var wksComponentList = _wksComponentRepository.GetBySQL(sql_component);
                if (wksComponentList.Count > 0)
                {
                    response.ErrMsg = Lang.KH2(131326,"机台已绑定同类型的材料，无需再绑定");
                    return response;
                }
            }
            // The work order's in-use material list is narrowed to this process code and the lot's
            // part type. An empty result means this station does not consume the part type.
            List<dynamic> CfgBomMfgList = _workOrderRepository.GetUsingMaterial(model.v_wo).FindAll(S => S.process_code == model.process_code && S.part_type == info.v_part_type);
            if (CfgBomMfgList.Count == 0)
            {
                response.ErrMsg = Lang.KH2(131327,"该站点无需绑定此物料，请检查");
                return response;
            }


            if (string.IsNullOrEmpty(info.v_part_nbr))
            {
                response.ErrMsg = Lang.KH2(20883,"未找到该批次物料, 请检查!!!");
                return response;
            }

            if (info.v_lot_wo != model.v_wo)
            {
                response.ErrMsg = Lang.KH2(20892,"物料工单【{0}】与组件工单【{1}】不符，请检查!!!",info.v_lot_wo,model.v_wo);
                return response;
            }

            // A null remaining quantity or a null requirement also rejects. For example, remaining
            // 5 against a requirement of 6 fails, while 6 against 6 passes, because the test is
            // strictly less-than.
            if (info.v_lot_qty_remaining == null || info.v_serial_requirement == null || info.v_lot_qty_remaining < info.v_serial_requirement)
            {
                response.ErrMsg = Lang.KH2(20884,"物料数量不足，请更换批次!!!");
                return response;
            }

            postListOut = _packMaterialLotRepository.GetMaterial(model.v_wo, new List<string> { model.v_lot_nbr });
            if (!postListOut.Any())
            {
                response.ErrMsg = Lang.KH2(131325,"原材料信息获取失败");
                return response;
            }

            //查询 MBOM工艺BOM配置
            var resultCfgBomMfgList = _cfgBomMfgRepository.GetBomMfgByWo(info.v_lot_wo,info.v_part_nbr, model.process_code);


            // The MBOM lookup is keyed by the lot's own work order, part number and process code.
            // No rows means the part is not configured for this process.
            if (resultCfgBomMfgList.Count == 0)
            {
                response.ErrMsg = Lang.KH2(20885,"物料与MBOM不符，请检查!!!");
                return response;
            }

            // woMfg is loaded here but only checked for null after the binding is saved. A null
            // work order skips the EVA check and still binds the lot before the error is returned.
            wo_mfg woMfg = _workOrderRepository.GetWoListByWorkOrder(model.v_wo).FirstOrDefault();
            if (woMfg != null && woMfg.customer == CommonConstant.CONSTANT_JK)
            {
                // The EVA shelf-life check applies only to CONSTANT_JK customers, and only when
                // the CheckEvaValidPeriod attribute's string value is exactly "1".
                df_instance_attribute checkAttribute = _dfInstanceAttributeRepository.GetAttribute(ConfigConstant.CheckEvaValidPeriod);
                if (checkAttribute != null && checkAttribute.string_value == "1")
                {
                    if (info.v_part_type == "EVA" || info.v_part_type == "EVA2")
                    {
                        //查询EVA有效时间配置
                        var data_time = _configWorkstationAttributeRepository
                            .GetAttributeConfig(model.process_code, ConfigConstant.EvaValidPeriod);
                        // The workstation attribute's int_value is the allowed age in minutes. A
                        // missing attribute or a null value blocks the binding.
                        if (data_time == null || data_time.int_value == null)
                        {
                            response.ErrMsg = Lang.KH2(20886,"未找到EVA有效期时间, 请检查配置!!!");
                            return response;
                        }

                        //查询时间
                        string sql_material = @"SELECT   DATEDIFF(minute, b.create_date,GETDATE()) v_time_span FROM dbo.pack_material_lot b
			                                  WHERE b.lot_nbr='" + EscapeSql(model.v_lot_nbr) + "'";
                        // DATEDIFF counts minutes from the lot's creation to the database server's
                        // current time. The query filters on lot number only, not on work order.
                        var data_material = _packMaterialLotRepository.GetDataBySql(sql_material);
                        TimeMode mode = new BaseService<TimeMode>().ConvertDynamicToDto(data_material).FirstOrDefault();
                        if (mode != null)
                        {
                            // For example, a lot created 90 minutes ago with a 60-minute limit is
                            // rejected, and one at exactly 60 minutes passes, because the test is
                            // strictly greater-than.
                            if (mode.v_time_span > data_time.int_value)
                            {
                                response.ErrMsg = Lang.KH2(20887,"超过EVA有效期，距离分批时间:【{0}】分钟",mode.v_time_span.ToString());
                                return response;
                            }
                        }
                        else
                        {
                            response.ErrMsg = Lang.KH2(20888,"未获取到分批时间");
                            return response;
                        }
                    }
                }
            }

            try
            {
                // The delete and the insert share one transaction, so the station never keeps both
                // an old and a new binding of the same kind.
                _unitOfWork.BeginTran();

                //删除 机台已绑定当前物料类型的组件
                bool isSuccess = false;
                if (Config.Profile == ProfileConstant.ProjectNameOBVONO)
                {
                    // This delete does not filter on lot_status. It removes inactive rows as well
                    // as active ones for the same station, work order and part type, plus the same
                    // part number under OBVONO.
                    isSuccess = _wksComponentRepository.Delete(s => s.wks_id == model.v_wks && s.workorder == model.v_wo && s.part_type == info.v_part_type && s.part_nbr == info.v_part_nbr);
                }
                else
                {
                    isSuccess = _wksComponentRepository.Delete(s => s.wks_id == model.v_wks && s.workorder == model.v_wo && s.part_type == info.v_part_type);
                }


                //保存 wks_component 数据
                wks_component wksComponent = new wks_component();
                wksComponent.wks_id = model.v_wks;
                wksComponent.workorder = model.v_wo;
                wksComponent.part_type = info.v_part_type;
                wksComponent.part_nbr = info.v_part_nbr;
                wksComponent.lot_nbr = model.v_lot_nbr;
                // Status 1 is the value the pre-checks above search for, so this new row blocks a
                // repeat binding of the same kind.
                wksComponent.lot_status = 1;

                bool isSuccess2 = _wksComponentRepository.AddSingleBool(wksComponent);


                // Both the delete flag and the insert flag must be true to commit. Whether a
                // first-time binding commits therefore depends on what Delete returns when no rows
                // match.
                if (isSuccess && isSuccess2)
                    _unitOfWork.CommitTran();
                else
                {
                    _unitOfWork.RollBackTran();
                    response.ErrMsg = Lang.KH2(20889,"绑定机台工单物料批次失败");
                    return response;
                }
            }
            catch (Exception)
            {
                // Any exception in the transaction is rolled back and reported with the same
                // message as a failed flag. The exception itself is discarded.
                _unitOfWork.RollBackTran();
                response.ErrMsg = Lang.KH2(20889,"绑定机台工单物料批次失败");
                return response;
            }


            // This point is reached only after the binding has been committed. A missing work
            // order therefore returns an error while the new binding stays saved.
            if (woMfg == null)
            {
                response.ErrMsg = Lang.KH2(20890,"未获取到工单数据");
                return response;
            }

            //供应商管控
            if (woMfg.Order_Type == CommonConstant.CONSTANT_SUPERVISION)
            {
                //查询批次
                string sql_sc = @"  select  a.part_nbr v_p_part_nbr,
                                               c.descriptions v_p_part_desc,
                                               a.supplier_code v_p_supplier_code,
                                               d.descriptions v_p_supplier
                                     FROM pack_material_lot a,
                                          config_bom_mfg b,
                                          mes_level4_iface.dbo.master_part c,
                                          mes_level4_iface.dbo.master_supplier d
                                    where a.workorder='" + EscapeSql(model.v_wo) + @"'
                                    and a.workorder=b.workorder
                                    and a.part_nbr=b.bom_part_nbr
                                    and b.is_primary='1'
                                    and a.part_nbr=c.bom_part_nbr
                                    and a.supplier_code=d.supplier_code
                                    and c.part_type=(SELECT c.part_type
                                    FROM pack_material_lot a
                                    inner join mes_level4_iface.dbo.master_part c  on a.part_nbr=c.bom_part_nbr
                                    where a.lot_nbr='" + EscapeSql(model.v_lot_nbr) + @"')  and a.part_nbr=(
                                      select b.primary_part
                                      from pack_material_lot a
                                      left join config_bom_mfg b on a.part_nbr=b.bom_part_nbr and a.workorder=b.workorder
                                      where a.workorder='" + EscapeSql(model.v_wo) + "' and a.lot_nbr='" + EscapeSql(model.v_lot_nbr) + "')";
                // The SQL links the lot to its BOM row's primary_part through a scalar subquery.
                // If either scalar subquery matches more than one row, SQL Server raises an error
                // instead of returning data.
                var data1 = _packMaterialLotRepository.GetDataBySql(sql_sc);
                lotGetMode dt1 = new BaseService<lotGetMode>().ConvertDynamicToDto(data1).FirstOrDefault();
                // No row means the primary part has no lot under this work order, or it has no
                // master part or supplier entry.
                if (dt1 == null)
                {
                    response.ErrMsg = Lang.KH2(20891,"主料批次未维护请检查!!!");
                    return response;
                    
                }
                else
                {

                    //查询当前批次
                    string sql1 = @" SELECT a.lot_nbr,a.lot_qty,'" + EscapeSql(dt1.v_p_part_nbr) + @"' part_nbr,c.part_type,
                                        '" + EscapeSql(dt1.v_p_part_desc) + @"' part_desc, '" + EscapeSql(dt1.v_p_supplier_code) + @"' supplier_code,'" + EscapeSql(dt1.v_p_supplier) + @"'  supplier, a.orig_batch_nbr,
                                       a.workorder,a.schedule_nbr,a.uom,a.lot_qty_remaining,a.serial_requirement,
                                       a.create_date,a.operator,d.descriptions part_type_desc, isnull(a.supplier_lot, '') supplier_lot
                                         FROM pack_material_lot a
                                       left join mes_level4_iface.dbo.master_supplier b  on a.supplier_code = b.supplier_code
                                       left join mes_level4_iface.dbo.master_part c  on a.part_nbr = c.bom_part_nbr
                                       left join mes_level4_iface.dbo.df_part_type d on c.part_type = d.part_type
                                       where a.lot_nbr = '" + EscapeSql(model.v_lot_nbr) + "' and a.workorder = '" + EscapeSql(model.v_wo) + "'";
                    // The row filter matches the default query below. Only the part and supplier
                    // columns differ, since they are filled with the primary part's literal
                    // values.
                    var data2 = _packMaterialLotRepository.GetDataBySql(sql1);
                    response.WoBomlist = data2;
                    // This early return skips the default query, so supervision orders never see
                    // the lot's own part or supplier columns.
                    return response;


                }
            }


            //查询批次
            string sql = @" SELECT a.lot_nbr,a.lot_qty,a.part_nbr,c.part_type,
                                             c.descriptions part_desc,a.supplier_code,b.descriptions supplier,a.orig_batch_nbr,
                                             a.workorder,a.schedule_nbr,a.uom,a.lot_qty_remaining,a.serial_requirement,
                                             a.create_date,a.operator,d.descriptions part_type_desc,isnull(a.supplier_lot,'') supplier_lot
                                             FROM pack_material_lot a
                                             left join mes_level4_iface.dbo.master_supplier b  on a.supplier_code=b.supplier_code
                                             left join mes_level4_iface.dbo.master_part c  on a.part_nbr=c.bom_part_nbr
                                             left join mes_level4_iface.dbo.df_part_type d on c.part_type=d.part_type
                                             where a.lot_nbr= '" + EscapeSql(model.v_lot_nbr) + "' and a.workorder = '" + EscapeSql(model.v_wo) + "'";
            // The left joins keep the lot row even when its supplier, part or part type has no
            // master entry. The missing columns then come back null.
            var data3 = _packMaterialLotRepository.GetDataBySql(sql);
            response.WoBomlist = data3;

            return response;

        }

        /// <summary>
        /// Single quotes are doubled so a value stays inside its SQL string literal. For example,
        /// O'B becomes O''B. A null value stays null, and string concatenation then inserts it as
        /// an empty string.
        /// </summary>
        private static string EscapeSql(string value)
        {
            return value?.Replace("'", "''");
        }
    }
}
