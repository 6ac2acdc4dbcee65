/*
 * Passes a serial number through the M15 lamination station, returning null on success or a
 * localized message from the first check that fails. It resolves the station, checks that the
 * assembly is Good, that its work order is open, and that M15 is its next process; in full-auto
 * mode it can first fill in missing station records. For each part type in the work order's M15
 * BOM it then picks a bound material lot holding enough quantity, and can first merge partial lots
 * into the fullest one. It writes the visit record, then the lot records tied to the visit id,
 * deducts lot quantities and advances the assembly's process index.
 */
using Microsoft.Extensions.Logging;
using NPOI.SS.Formula.Functions;
using System;
using System.Collections.Generic;
using System.Linq;
using WebMes_L8.Application.Services.IService.IManufacture;
using WebMes_L8.Domain.ViewModel;
using WebMes_L8.Infrastructure.Entity.L8;
using WebMes_L8.Infrastructure.Interfaces.IMaterial;
using WebMes_L8.Infrastructure.Interfaces.IPreparation;
using WebMes_L8.Infrastructure.Interfaces.IProduce;
using WebMes_L8.Infrastructure.Interfaces.ISystem;
using WebMes_L8.Infrastructure.Interfaces.IWorkOrder;

namespace WebMes_L8.Application.Services.Service.Manufacture
{
    /// <summary>
    /// 叠层
    /// </summary>
    public partial class LaminationService : ILaminationService
    {
        /// <summary>
        /// 叠层站过站
        /// </summary>
        /// <param name="Sn"></param>
        /// <param name="wks_id"></param>
        /// <returns></returns>
        public string LaminationVisit(string Sn, string wks_id)
        {
            // The lock key is constant, so every lamination visit runs one at a time whatever the
            // serial or station, and two visits cannot both read the same lot quantities before
            // either deducts them.
            return StringLocker.InLock("AutoVisitM15", () =>
            {

                #region Sn不等于空
                if (Sn.IsEmpty())
                {
                    return Lang.KH2(130948, "序列号输入为空");
                }
                #endregion

                #region 查询当前站点信息
                var thisWksId = string.Empty;
                config_workstation thisIcbWks = new config_workstation();
                // In full-auto mode the caller passes a wks_id; otherwise the value is matched
                // against icb_ecode, and either way only M15 stations qualify.
                if (Config.AutoTraceMode)//全自动模式
                {
                    thisIcbWks = _configWorkStationRepository.QuerySingle(s => s.wks_id == wks_id
                && s.process_code == "M15");
                }
                else
                {
                    thisIcbWks = _configWorkStationRepository.QuerySingle(s => s.icb_ecode == wks_id
                   && s.process_code == "M15");
                }
                if (thisIcbWks == null)
                {
                    return Lang.KH2(1, "未获取到【{0}】对应的叠层机台数据", wks_id);
                }
                // All later writes use this resolved wks_id, even when the caller passed an
                // icb_ecode.
                thisWksId = thisIcbWks.wks_id;
                #endregion

                #region 当前站点信息
                var snInfo = _assemblyStatusRepository.QuerySingle(x => x.serial_nbr == Sn);
                if (snInfo == null)
                {
                    return Lang.KH2(130949, "组件序列号未生码，无法过站");
                }
                // Only status "G" may pass; any other status is rejected.
                if (snInfo.serial_status != "G")
                {
                    return Lang.KH2(130103, "组件：【{0}】当前状态不为Good，过站失败", Sn);
                }
                #endregion

                #region 组件下投站点进度
                // process_idx here is M15's position in the work order's process group; the left
                // joins still return a row when the group has no M15 entry.
                string passSql = $@" select a.serial_nbr,b.wo_status,c.workorder,c.ProcessGroupId,d.process_idx from assembly_status a
 left join wo_mfg b on b.workorder =a.workorder
 left join New_WorkOrder_info c on c.workorder =a.workorder
 left join config_process d on d.process_group_id =c.ProcessGroupId and d.process_code = 'M15'
 where a.serial_nbr ='{Sn.Replace("'", "''")}'";
                var passinfo = _assemblyStatusRepository.Query<SerialData>(passSql).FirstOrDefault();
                if (passinfo == null)
                {
                    return Lang.KH2(130949, "组件序列号未生码，无法过站");
                }
                // Only work orders with status "O" may pass.
                if (passinfo.wo_status != "O")
                {
                    return Lang.KH2(130106, "工单号：【{0}】无效或者已关闭，无法过站", snInfo.workorder);
                }
                if (passinfo.workorder.IsEmpty())
                {
                    return Lang.KH2(130107, "工单号：【{0}】无效，无法过站", snInfo.workorder);
                }
                // These active process definitions are only used to name, in error messages, the
                // station where the assembly actually is.
                string Sql = @"select * from mes_main.dbo.df_processes where active_flag = 1";
                List<df_processes> processes = _assemblyStatusRepository.Query<df_processes>(Sql).ToList();
                // The assembly's recorded index must sit exactly one below M15's: with M15 at 5,
                // an assembly at 4 passes, while one at 3 is rejected or supplemented.
                if (snInfo.process_idx + 1 != passinfo.process_idx)
                {
                    var processs = _cfgProcessRepository.QueryList(x => x.process_group_id.ToString() == passinfo.ProcessGroupId);
                    // Finds the process the assembly should visit next, e.g. index 4 when it is at
                    // 3, so the message can name it; process may be null.
                    var process = processs.Find(s => (s.process_idx ?? 0) == snInfo.process_idx + 1);
                    var dPro = processes.Find(s => s.process_code == process?.process_code);
                    string processGroupSql = $@"SELECT a.* FROM dbo.config_process_group a
                            LEFT JOIN mes_main.dbo.New_WorkOrder_info inf on inf.ProcessGroupId = a.process_group_id
                            where inf.workorder = '{snInfo.workorder?.Replace("'", "''")}'";
                    var processGroup = _dfProcessRepository.Query<config_process_group>(processGroupSql).FirstOrDefault();
                    // Missing station records are only filled in under full-auto mode when the
                    // work order's process group has is_makeup_station set to 1; otherwise the
                    // visit fails here.
                    if (Config.AutoTraceMode && processGroup.NotNull() && processGroup.is_makeup_station == 1)//全自动并且编辑了流程组判断是否补全站点信息
                    {
                        //补全站点信息
                        if (_passingStationService.CheckAndSupplyPassStation(snInfo.serial_nbr, snInfo.workorder, snInfo.process_idx.ToString(), "M15", thisWksId, "") != "")
                        {
                            // Logged whenever the supplement call returns a non-empty string.
                            _logger.LogInformation(DateTime.Now.ToString() + "叠层站点补充过站信息:" + passinfo.ToString());
                        }
                        // The row is read again because supplementing may have advanced
                        // process_idx; the same index check is then repeated on the fresh row.
                        var updatedSnInfo = _assemblyStatusRepository.QuerySingle(x => x.serial_nbr == Sn);
                        if (updatedSnInfo.process_idx + 1 != passinfo.process_idx)
                        {
                            return Lang.KH2(1, "组件:【{0}】当前站点在【{1}】不在叠层，过站失败", Sn, dPro?.descriptions);
                        }
                    }
                    else
                    {
                        return Lang.KH2(1, "组件:【{0}】当前站点在【{1}】不在叠层，过站失败", Sn, dPro?.descriptions);
                    }
                }
                #endregion

                #region 判断叠层站点是否包含当前组件料
                // Without any M15 BOM rows for the work order there is nothing to consume, so the
                // visit is refused.
                var boms = _cfgBomMfgRepository.QueryList(x => x.workorder == snInfo.workorder && x.process_code == "M15");
                if (boms == null || !boms.Any())
                {
                    return Lang.KH2(1, "工单:【{0}】未维护叠层站点的物料，请先维护物料后再进行过站", snInfo.workorder);
                }
                #endregion

                #region 判断机台是否绑定物料
                // These are the lots bound to this machine for the work order; they are the only
                // candidates for consumption.
                var compInfos = _workOrderInfoRepository.GetBindList(snInfo.workorder, thisWksId);
                if (compInfos.Count == 0)
                {
                    return Lang.KH2(130958, "机台号:【{0}】未绑定工单:【{1}】的子批号，请绑定物料子批号", thisWksId, snInfo.workorder);
                }
                #endregion

                #region 自动换料

                //按物料分组
                IEnumerable<IGrouping<string, config_bom_mfg>> bomsByPartType = boms.GroupBy(s => s.part_type);
                // complits and strLotNbrs grow together, with one lot chosen per BOM part type.
                List<trace_componnet_lot> complits = new List<trace_componnet_lot>();
                var strLotNbrs = new List<string>();
                foreach (var mbom in bomsByPartType)
                {
                    // When merging is on, partial lots of this part type are folded into its
                    // fullest lot before a lot is chosen.
                    if (Config.MaterialLotAutoMerge)//自动换料+并批
                    {
                        // A partial lot still holds something, but less than one serial's
                        // requirement.
                        var mergeableLots = compInfos.FindAll(s => s.part_type == mbom.Key && s.lot_qty_remaining < s.serial_requirement && s.lot_qty_remaining > 0);
                        // The fullest lot is taken across all lots of the part type, so it may
                        // itself be one of the partial lots.
                        var fullestLot = compInfos.FindAll(x => x.part_type == mbom.Key).OrderByDescending(x => x.lot_qty_remaining).FirstOrDefault();
                        if (mergeableLots.Count() > 0 && !fullestLot.IsDefault())
                        {
                            // mergedQty is a running total: with the fullest lot at 10 and
                            // partials of 2 and 3, the updates set it to 12 and then to 15 while
                            // each partial drops to 0.
                            var mergedQty = fullestLot.lot_qty_remaining;
                            foreach (var cinfo in mergeableLots)
                            {
                                // Merging the fullest lot into itself would zero it, so it is
                                // skipped.
                                if (cinfo.lot_nbr == fullestLot.lot_nbr)
                                {
                                    continue;
                                }
                                var sql = string.Format(@"UPDATE mes_main.dbo.pack_material_lot  
                                            SET lot_qty_remaining = CASE 
                                                WHEN lot_nbr = '{0}' THEN 0
                                                WHEN lot_nbr = '{1}' THEN {2}
                                                ELSE lot_qty_remaining
                                            END
                                            WHERE lot_nbr in ( '{3}', '{4}') AND workorder = '{5}'",
                                                                   cinfo.lot_nbr?.Replace("'", "''"), fullestLot.lot_nbr?.Replace("'", "''"), mergedQty + cinfo.lot_qty_remaining,
                                                                   cinfo.lot_nbr?.Replace("'", "''"), fullestLot.lot_nbr?.Replace("'", "''"), snInfo.workorder?.Replace("'", "''"));
                                // The total only grows when the update touched rows, so later
                                // merges build on what was actually written.
                                if (_packMaterialLotRepository.UpdateBySql(sql) > 0)
                                {
                                    mergedQty += cinfo.lot_qty_remaining;
                                    Apewer.Logger.Write("子批【" + cinfo.lot_nbr + "】、【" + fullestLot.lot_nbr + "】，并批成功");
                                }
                            }
                        }
                        //并批后更新绑定关系
                        compInfos = _workOrderInfoRepository.GetBindList(snInfo.workorder, thisWksId);
                    }
                    // After any merge the bind list has been reloaded, so usable lots reflect the
                    // merged quantities; a usable lot must hold at least one serial's requirement.
                    var usableLots = compInfos.FindAll(s => s.part_type == mbom.Key && s.lot_qty_remaining >= s.serial_requirement && s.lot_qty_remaining > 0);
                    if (usableLots.Count() == 0)
                    {
                        return Lang.KH2(132171, "机台号:【{0}】在工单:【{1}】绑定的物料子批号不足，请换料", thisWksId, snInfo.workorder);
                    }
                    // Among usable lots the most recently created one is consumed.
                    var lot = usableLots.OrderByDescending(s => s.created).FirstOrDefault();
                    trace_componnet_lot compLit = new trace_componnet_lot()
                    {
                        serial_nbr = Sn,
                        wks_id = thisWksId,
                        wks_visit_date = DateTime.Now,
                        part_type = lot.part_type,
                        part_nbr = lot.part_nbr
                    };
                    compLit.lot_nbr = lot.lot_nbr;
                    compLit.supplier_code = lot.supplier_code;

                    strLotNbrs.Add(lot.lot_nbr);
                    complits.Add(compLit);
                }      
                #endregion

                #region 添加物料过站记录
                // The deduction statement is built here but runs only after the visit and lot
                // records are saved; it subtracts serial_requirement once from each chosen lot.
                string updMaterial = @"	UPDATE pack_material_lot  SET lot_qty_remaining=lot_qty_remaining-serial_requirement WHERE lot_nbr IN ('" + string.Join("','", strLotNbrs.Select(s => s?.Replace("'", "''"))) + "')  AND workorder='" + snInfo.workorder?.Replace("'", "''") + @"' ";
                #endregion

                #region 添加过站记录
                trace_workstation_visit twv = new trace_workstation_visit
                {
                    serial_nbr = snInfo.serial_nbr,
                    schedule_nbr = snInfo.workorder,
                    wks_id = thisWksId,
                    wks_visit_date = DateTime.Now,
                    visit_type = "P",
                    shift_type = 1,
                    ProcessCode = "M15",
                    Operator = Config.AutoTraceMode? "auto": "system",
                };
                // The visit's generated id links the component records to it; 0 is treated as a
                // failed insert.
                var visitAiid = _traceWorkstationVisitRepository.AddSingle(twv);
                if (visitAiid == 0)
                {
                    return Lang.KH2(20894, "录入生码过站时间失败");
                }
                foreach (var item in complits)
                {
                    // Each lot record gets the visit id before the batch insert.
                    item.wks_visit_aiid = visitAiid;
                }
                if (!_traceComponnetLotRepository.AddList(complits))
                {
                    return Lang.KH2(20895, "录入物料过站数据失败");
                }
                #endregion

                #region 更新物料过站后数量
                // With DoNotCost set the lot records are still written but quantities are not
                // deducted; the result of the update is not checked.
                if (!Config.DoNotCost)
                {
                    _traceComponnetLotRepository.ExecuteSql(updMaterial);
                }
                #endregion

                #region 更新生码表
                // Sets the assembly's progress to M15's index from the work order's process group,
                // so the next station's check sees it one step further.
                if (!_assemblyStatusRepository.UpdateForWeld("M15", passinfo.process_idx.ToString(), snInfo.serial_nbr))
                {
                    return Lang.KH2(132047, "生码表更新失败！！");
                }
                #endregion

                // Null tells the caller the visit succeeded; every failure returns a message
                // string instead.
                return null;
            });
        }
    }
}
