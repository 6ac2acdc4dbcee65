/*
 * Records a module passing the welding station, process "M10", and binds the material sub-lots it
 * uses. The welding workstation id comes either from the layout machine's mapping, found through
 * virtual_id, or from a supplied code. The serial's status, its work order and its next process
 * step are then checked. For each BOM part type one usable lot bound to that workstation and work
 * order is chosen, and small lots may be merged first. One transaction then updates the serial,
 * adds a visit record and its lot trace rows, and may consume lot quantity.
 */
using global::System;
using global::System.Collections;
using global::System.Collections.Generic;
using global::System.Linq;
using global::System.Net;
using global::System.Threading.Tasks;
using Apewer;
using WebMes_L8.Application.Services.IService.IManufacture;
using WebMes_L8.Core;
using WebMes_L8.Domain.ViewModel;
using WebMes_L8.Infrastructure.Entity.L8;
using WebMes_L8.Infrastructure.Interfaces.IMaterial;
using WebMes_L8.Infrastructure.Interfaces.IPreparation;
using WebMes_L8.Infrastructure.Interfaces.IProduce;
using WebMes_L8.Infrastructure.Interfaces.ISystem;
using WebMes_L8.Infrastructure.Interfaces.IWorkOrder;
using WebMes_L8.Infrastructure.unitOfWork;

namespace WebMes_L8.Application.Services.Service.Manufacture
{
    /// <summary>
    /// 层压数据采集
    /// </summary>
    public partial class LaminationService:ILaminationService
    {
        /// <summary>
        /// 焊接站组件过站，校验机台、工单、站点并绑定物料子批
        /// </summary>
        public string WeldVisitZX (string Sn, string virtual_id, string wks_id_code)
        {
            if (Sn.IsEmpty())
            {
                return Lang.Get("序列号输入为空");
            }
            // The workstation id is resolved by virtual_id when no code is given, otherwise from
            // the code; each path checks that an M10 workstation exists.
            string WksId = string.Empty;
            if (wks_id_code.IsEmpty())
            {
                // The compose row's device_code is matched to machine_map.PBJwks_id and HJJwks_id
                // is read from that row; only the first row counts.
                string weldWksSql = $" select top 1 m.HJJwks_id from mes_level2_iface.dbo.compose h left join mes_level2_iface.dbo.machine_map m on h.device_code = m.PBJwks_id where h.virtual_id = '{EscapeSqlLiteral(virtual_id)}'";

                // A null result and an empty result are both treated as not found.
                dynamic weldWks = _elRepository.GetBySQL(weldWksSql)?.FirstOrDefault();

                if (weldWks!=null)
                {
                    WksId = weldWks.HJJwks_id;

                }
                else
                {
                    return "未获取到排版机机台号信息";
                };                
                if (WksId.IsEmpty())
                {
                    return Lang.Get("焊接机台号输入为空，请在machine_map表中配置排版机和焊接机的绑定关系");
                }
                // The station row is only tested for existence, so an id that is mapped but not
                // set up for M10 is rejected.
                var UnwindingStation = _configWorkStationRepository.QuerySingle(x => x.wks_id == WksId && x.process_code == "M10");
                if (UnwindingStation == null)
                {
                    return Lang.Get("【{0}】焊接机台号无效，无法过站", WksId);
                }
            }
            else 
            {
                // Both branches below overwrite this instance, so it only matters before
                // assignment.
                config_workstation config = new config_workstation();

                // AutoTraceMode sets the column the supplied code is matched on: wks_id when on,
                // M10_code when off.
                if (Config.AutoTraceMode)
                {
                    config = _configWorkStationRepository.QuerySingle(s => s.wks_id == wks_id_code && s.process_code == "M10");

                }
                else
                {
                    config = _configWorkStationRepository.QuerySingle(s => s.M10_code == wks_id_code && s.process_code == "M10");
                }

                if (config == null)
                {
                    return Lang.Get("未获取到【{0}】对应的焊接机数据", wks_id_code);
                }

                WksId = config.wks_id;
            }
            // The serial must already exist in assembly_status and have status "G".
            assembly_status snInfo = _assemblyStatusRepository.QuerySingle(x => x.serial_nbr == Sn);
            if (snInfo == null)
            {
                return Lang.Get("组件序列号未生码，无法过站");
            }

            if (snInfo.serial_status != "G")
            {
                return Lang.Get("组件：【{0}】当前状态不为Good，过站失败", Sn);
            }
            // The left joins return the work order status, the process group, and M10's index
            // within that group; missing rows come back as nulls, and the checks below catch them.
            string sql = $@" select a.serial_nbr,b.wo_status,c.workorder,c.ProcessGroupId,d.process_idx from assembly_status a
 left join wo_mfg b on b.workorder =a.workorder
 left join New_WorkOrder_info c on c.workorder =a.workorder
 left join config_process d on d.process_group_id =c.ProcessGroupId and d.process_code = 'M10'
 where a.serial_nbr ='{EscapeSqlLiteral(Sn)}'";
            SerialData passinfo = _assemblyStatusRepository.Query<SerialData>(sql)?.FirstOrDefault();
            if (passinfo == null)
            {
                return Lang.Get("组件序列号未生码，无法过站");
            }
            // Only status "O" passes; the message shows the work order from snInfo, not from the
            // joined row.
            if (passinfo.wo_status != "O")
            {
                return Lang.Get("工单号：【{0}】无效或者已关闭，无法过站", snInfo.workorder);
            }

            if (passinfo.workorder.IsEmpty())
            {
                return Lang.Get("工单号：【{0}】无效，无法过站", snInfo.workorder);
            }
            // Active process definitions are used only to name the step the serial is waiting at.
            string processSql = "select * from mes_main.dbo.df_processes where active_flag = 1";

            var allprocess = _assemblyStatusRepository.Query<df_processes>(processSql).ToList();
            //第1步需要验证一下工单和机台是否切换窗口了，现在组件电池已经精确到工单了，不需要再考虑机台和工单的关联


            // 验证序列号与工单是否相符
            if (snInfo.process_idx + 1 != passinfo.process_idx)
            {
                // M10 must be the step right after the serial's current one. With process_idx 3
                // and M10 at 4 the visit goes on; if M10 is at 6, the step at index 4 in the group
                // is looked up and its description is reported.
                var process_list = _cfgProcessRepository.QueryList(x => x.process_group_id.ToString() == passinfo.ProcessGroupId);
                var process = process_list.Find(s => s.process_idx == snInfo.process_idx + 1);
                var process_1 = allprocess.Find(s => s.process_code == process?.process_code);
                return Lang.Get("组件:【{0}】当前站点在【{1}】不在焊接，过站失败", Sn,process_1?.descriptions);
            }

            //验证当前工单生产的物料是否与设定的相符
            var cfgBomMfgs = _cfgBomMfgRepository.QueryList(x => x.workorder == snInfo.workorder && x.process_code == "M10");
            // The BOM rows for M10 set which part types need a lot for this serial.
            if (cfgBomMfgs == null || cfgBomMfgs.Count == 0)
            {
                return Lang.Get("工单:【{0}】未维护焊接站点的物料，请先维护物料后再进行过站", snInfo.workorder);
            }

            // These are the lots bound to this workstation for the serial's work order; they
            // supply every part type below.
            var wkslot = _workOrderInfoRepository.GetBindList(snInfo.workorder, WksId);
            if (wkslot.Count == 0)
            {
                return Lang.Get("机台号:【{0}】未绑定工单:【{1}】的子批号，请绑定物料子批号", WksId, snInfo.workorder);
            }


            // Grouping gives one pass, and one chosen lot, for each part type.
            var bomByPartType = cfgBomMfgs.GroupBy(s => s.part_type);


            List<trace_componnet_lot> materialVisit = new List<trace_componnet_lot>();
            var batchnos = new List<string>();
            foreach (var mbom in bomByPartType)
            {
                // 子批合批前判断
                if (Config.MaterialLotAutoMerge)
                {
                    //可以合批的列表 as2
                    var mergeableLots = wkslot.FindAll(s => s.part_type == mbom.Key && s.lot_qty_remaining < s.serial_requirement && s.lot_qty_remaining > 0);
                    //寻找子批号物料
                    var fullestLot = wkslot.FindAll(x => x.part_type == mbom.Key).OrderByDescending(x => x.lot_qty_remaining).FirstOrDefault();
                    //满足条件可以合批、判断是否符合条件
                    //循环批量寻找子批数量足够的
                    if (mergeableLots.Count() > 0 && !fullestLot.IsDefault())
                    {
                        // Each small lot is folded into the one lot with the most remaining
                        // quantity, and that lot is zeroed. The target's new total is added to its
                        // stored quantity in SQL, so each merge builds on the previous one.
                        // With target 10 and small lots of 3 and 4, the first merge writes 13 and
                        // the second writes 17.
                        foreach (var lot1 in mergeableLots)
                        {
                            // The fullest lot can itself fall below the requirement and appear in
                            // the merge list, so it is skipped to avoid merging it into itself.
                            if (lot1.lot_nbr == fullestLot.lot_nbr) continue;
                            var sql1 = $@"UPDATE mes_main.dbo.pack_material_lot  
                                            SET lot_qty_remaining = CASE 
                                                WHEN lot_nbr = '{EscapeSqlLiteral(lot1.lot_nbr)}' THEN 0
                                                WHEN lot_nbr = '{EscapeSqlLiteral(fullestLot.lot_nbr)}' THEN lot_qty_remaining + {lot1.lot_qty_remaining}
                                                ELSE lot_qty_remaining
                                            END
                                            WHERE lot_nbr in ( '{EscapeSqlLiteral(lot1.lot_nbr)}', '{EscapeSqlLiteral(fullestLot.lot_nbr)}') AND workorder = '{EscapeSqlLiteral(snInfo.workorder)}'";
                            // These merges run outside the transaction below, so they stay even if
                            // a later check or step fails; the log entry is written only when rows
                            // change.
                            if (_packMaterialLotRepository.UpdateBySql(sql1) > 0)
                            {
                                Logger.Write("子批【" + lot1.lot_nbr + "】、【" + fullestLot.lot_nbr + "】，并批成功");
                            }
                        }
                    }
                    //完成后，再次调用，找出匹配的
                    wkslot = _workOrderInfoRepository.GetBindList(snInfo.workorder, WksId);
                }
                //开始加载符合条件的子批
                var usableLots = wkslot.FindAll(s => s.part_type == mbom.Key && s.lot_qty_remaining >= s.serial_requirement && s.lot_qty_remaining > 0);
                // After any merge, a part type with no lot holding at least one serial's
                // requirement stops the whole visit.
                if (usableLots.Count() == 0)
                {
                    return Lang.Get("机台号:【{0}】在工单:【{1}】绑定的物料子批号不足，请换料", WksId, snInfo.workorder);
                }
                // Among the usable lots the most recently created one is chosen.
                var wksComponentAuto = usableLots.OrderByDescending(s => s.created).FirstOrDefault();
                //绑定组件批次
                var traceLot = new trace_componnet_lot
                {
                    serial_nbr = Sn,
                    wks_id = WksId,
                    wks_visit_date = DateTime.Now,
                    part_type = wksComponentAuto.part_type,
                    part_nbr = wksComponentAuto.part_nbr,
                    lot_nbr = wksComponentAuto.lot_nbr,
                    supplier_code = wksComponentAuto.supplier_code
                };


                // The chosen lot numbers are collected for the consumption statement, which
                // subtracts serial_requirement from each of them once.
                batchnos.Add(wksComponentAuto.lot_nbr);
                materialVisit.Add(traceLot);
            }

            //物料批号足够支持组件生成、开始绑定组件物料批号
            string consumeSql = $"	UPDATE pack_material_lot " + $" SET lot_qty_remaining=lot_qty_remaining-serial_requirement " + $"WHERE lot_nbr IN ('{string.Join("','", batchnos.Select(lot => EscapeSqlLiteral(lot)))}') " + $" AND workorder='{EscapeSqlLiteral(snInfo.workorder)}' ";


            // The serial is moved to M10's index and code. The byte cast assumes the index fits in
            // a byte.
            snInfo.process_idx = (byte)passinfo.process_idx;
            snInfo.process_code = "M10";
            snInfo.last_update = DateTime.Now;

            //录入生码与物料过站
            var visit = new trace_workstation_visit
            {
                serial_nbr = snInfo.serial_nbr,
                schedule_nbr = snInfo.workorder,
                wks_id = WksId,
                wks_visit_date = DateTime.Now,
                visit_type = "P",
                shift_type = 1,
                ProcessCode = "M10",
                Operator = Config.AutoTraceMode ? "auto" : "system"
            };


            // msg stays empty unless a step inside the transaction fails, so an empty return means
            // success.
            string msg = string.Empty;
            // Each step sets msg and returns false on failure, which skips the steps after it. The
            // order matters because the lot rows need the visit id.
            _unitOfWork.InTran(() =>
            {
                if (!_assemblyStatusRepository.UpdateSingle(snInfo))
                {
                    msg = Lang.Get("生码表更新失败！！");
                    return false;
                }

                // The returned visit id is linked to the lot rows, and zero is taken as a failed
                // insert.
                var visitId = _traceWorkstationVisitRepository.AddSingle(visit);
                if (visitId == 0)
                {
                    msg = Lang.Get("录入生码过站时间失败");
                    return false;
                }
                // Every trace row for this serial points to the same visit record.
                foreach (var item in materialVisit)
                {
                    item.wks_visit_aiid = visitId;
                }
                if (!_traceComponnetLotRepository.AddList(materialVisit))
                {
                    msg = Lang.Get("录入物料过站数据失败");
                    return false;
                }

                // With DoNotCost set, lot quantities are left as they are; otherwise the
                // consumption runs, but its result is not checked.
                if (!Config.DoNotCost)
                {
                    _traceComponnetLotRepository.ExecuteSql(consumeSql);
                }



                return true;
            });
            return msg;
        }

        /// <summary>
        /// SQL 字符串字面量转义
        /// </summary>
        private static string EscapeSqlLiteral(string value)
        {
            // Each single quote is doubled, so "O'Neil" becomes "O''Neil" inside a quoted SQL
            // literal; a null input returns null.
            return value?.Replace("'", "''");
        }

    }
}
