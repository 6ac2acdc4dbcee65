/*
 * Records a module serial passing the weld (M10) station and consumes the weld materials for it,
 * all under one named lock. It first resolves the weld workstation, either from the stacking
 * machine's virtual_id through compose and machine_map or from a workstation code. It then checks
 * that the serial is Good, that its work order is open and that its next step is M10. For each
 * part type in the work order's M10 BOM it picks one bound lot with enough quantity left. One
 * transaction then writes the visit and lot trace rows, deducts the lots and advances the serial.
 * The method returns null on success and a message string for each failed check.
 */
using Apewer;
using System;
using System.Collections.Generic;
using System.Linq;
using WebMes_L8.Application.Services.IService.IManufacture;
using WebMes_L8.Domain.ViewModel;
using WebMes_L8.Infrastructure.Entity.L8;
using WebMes_L8.Infrastructure.Interfaces.IMaterial;
using WebMes_L8.Infrastructure.Interfaces.IProduce;
using WebMes_L8.Infrastructure.Interfaces.ISystem;
using WebMes_L8.Infrastructure.Interfaces.IWorkOrder;

namespace WebMes_L8.Application.Services.Service.Manufacture
{
    /// <summary>
    /// 叠片过站接口实现
    /// </summary>
    public partial class LaminationService : ILaminationService
    {

        public string WeldVisit(string Sn, string virtual_id, string wks_id_code)
        {
            // The whole sequence, from reading lot quantities in the bind list to deducting them,
            // runs inside InLock under the key "VisitM10", shared by every call to this method.
            return StringLocker.InLock("VisitM10", () =>
            {
                #region 数据验证
                // When weld auto-consume is switched off in Config, the method returns this
                // message before any other check.
                if (Config.WeldAutoConsume == false)
                {
                    return Lang.KH2(21307, "缺少焊接自动扣料配置项");

                }
                if (Sn.IsEmpty())
                {
                    return Lang.KH2(130948, "序列号输入为空");
                }
                // wksid ends up holding the weld workstation id that is used for the bind lookup,
                // the visit row and the lot trace rows.
                string wksid = "";
                string sql;
                WebMes_L8.Infrastructure.Entity.L8.config_workstation wks_info = new WebMes_L8.Infrastructure.Entity.L8.config_workstation();
                WebMes_L8.Infrastructure.Entity.L8.config_workstation wks = null;

                if (wks_id_code.IsEmpty() == true)
                {
                    // Without a workstation code, compose maps virtual_id to the stacking
                    // machine's device_code, and machine_map gives the paired weld workstation in
                    // HJJwks_id; single quotes in virtual_id are doubled before concatenation.
                    sql = " select top 1 m.HJJwks_id from mes_level2_iface.dbo.compose h left join mes_level2_iface.dbo.machine_map m on h.device_code = m.PBJwks_id where h.virtual_id = '" + virtual_id?.Replace("'", "''") + "'";
                    dynamic dt1 = _elRepository.GetBySQL(sql)?.FirstOrDefault();
                    if (dt1 != null)
                    {
                        wksid = dt1.HJJwks_id;
                    }
                    else
                    {
                        return "未获取到排版机机台号信息";
                    }
                    // A matching machine_map row can still carry an empty HJJwks_id, which is
                    // rejected here.
                    if (wksid.IsEmpty() == true)
                    {
                        return Lang.KH2(130955, "焊接机台号输入为空，请在machine_map表中配置排版机和焊接机的绑定关系");
                    }
                    // The mapped id must also exist as an M10 workstation in the configuration.
                    wks_info = _configWorkStationRepository.QuerySingle(x => x.wks_id == wksid && x.process_code == "M10");
                    if (wks_info == null)
                    {
                        return Lang.KH2(132160, "【{0}】焊接机台号无效，无法过站", wksid);
                    }
                }
                else
                {
                    // A supplied code is matched against M10_code, not wks_id; the workstation's
                    // own wks_id is then taken from the match.
                    wks_info = _configWorkStationRepository.QuerySingle(s => s.M10_code == wks_id_code && s.process_code == "M10");
                    if (wks_info == null)
                    {
                        return Lang.KH2(130952, "未获取到【{0}】对应的焊接机数据", wks_id_code);
                    }
                    wksid = wks_info.wks_id;
                }
                #endregion
                #region 数据验证
                var snInfo = _assemblyStatusRepository.QuerySingle(x => x.serial_nbr == Sn);

                if (snInfo == null)
                {
                    return Lang.KH2(130949, "组件序列号未生码，无法过站");
                }
                // Only serial_status "G" may pass; any other status stops the visit.
                if (snInfo.serial_status != "G")
                {
                    return Lang.KH2(130103, "组件：【{0}】当前状态不为Good，过站失败", Sn);
                }

                // The left joins return a row for any existing serial, so a missing work order or
                // M10 process shows up as null fields rather than as no row.
                string wo_Sql = $@" select a.serial_nbr,b.wo_status,c.workorder,c.ProcessGroupId,d.process_idx from assembly_status a
 left join wo_mfg b on b.workorder =a.workorder
 left join New_WorkOrder_info c on c.workorder =a.workorder
 left join config_process d on d.process_group_id =c.ProcessGroupId and d.process_code = 'M10'
 where a.serial_nbr ='{Sn.Replace("'", "''")}'";
                var passinfo = _assemblyStatusRepository.Query<SerialData>(wo_Sql).FirstOrDefault();
                if (passinfo == null)
                {
                    return Lang.KH2(130949, "组件序列号未生码，无法过站");
                }
                // The work order must have wo_status "O"; both this message and the next one show
                // the serial's own workorder.
                if (passinfo.wo_status != "O")
                {
                    return Lang.KH2(130106, "工单号：【{0}】无效或者已关闭，无法过站", snInfo.workorder);
                }
                if (passinfo.workorder.IsEmpty() == true)
                {
                    return Lang.KH2(130107, "工单号：【{0}】无效，无法过站", snInfo.workorder);
                }

                // Active process descriptions are loaded only so the station-mismatch message can
                // name where the serial should be.
                string prsql = "select * from mes_main.dbo.df_processes where active_flag = 1";
                var prlist = this._assemblyStatusRepository.Query<df_processes>(prsql).ToList();
                //无传站
                if (snInfo.process_idx + 1 != passinfo.process_idx)
                {
                    // The serial's next index must equal M10's index in its process group. For
                    // example, a serial at index 3 with M10 at index 5 fails, and the process at
                    // index 4 is looked up so its description appears in the message.
                    var listPro = _cfgProcessRepository.QueryList(x => x.process_group_id.ToString() == passinfo.ProcessGroupId);
                    var process = listPro.Find(s => s.process_idx == snInfo.process_idx + 1);
                    var pro = prlist.Find(s => s.process_code == process?.process_code);
                    return Lang.KH2(132165, "组件:【{0}】当前站点在【{1}】不在焊接，过站失败", Sn, pro?.descriptions);
                }

                #region 判断当前站点是否已配置物料
                // Every distinct part_type in the work order's M10 BOM must later be covered by
                // one bound lot.
                var queryMaterialConfig = _cfgBomMfgRepository.QueryList(x => x.workorder == snInfo.workorder && x.process_code == "M10");
                if (queryMaterialConfig == null || queryMaterialConfig.Count == 0)
                {
                    return Lang.KH2(132167, "工单:【{0}】未维护焊接站点的物料，请先维护物料后再进行过站", snInfo.workorder);
                }
                #endregion
                #region 判断同站点已绑定的物料
                // Lots bound to this weld workstation for the serial's work order.
                var queryWksBindStack = _workOrderInfoRepository.GetBindList(snInfo.workorder, wksid);
                if (queryWksBindStack.Count() == 0)
                {
                    // Under a profile containing "seg", an empty binding falls back to the first
                    // M10 workstation by wks_id on the same area and line. Lots are then drawn
                    // from that workstation, while the visit and trace rows still record wksid.
                    if (Config.Profile.Contains("seg"))
                    {
                        //seg查询当前线别的第一个焊接机台号 直接取焊接机台号对应的物料进行扣料
                        wks = _configWorkStationRepository.QueryList(s => s.area_code == wks_info.area_code && s.line_id == wks_info.line_id && s.process_code == "M10").OrderBy(x => x.wks_id).First();
                        if (wks == null)
                        {
                            return Lang.KH2(130952, "未获取到【{0}】对应的焊接机数据", wks_id_code);
                        }
                        Logger.Write("WeldVisit", "叠层站点-焊接扣料", "机台号" + wksid, "找到同线别第一个机台号" + wks.wks_id + ",开始获取第一个机台号的批次信息。");
                        queryWksBindStack = _workOrderInfoRepository.GetBindList(snInfo.workorder, wks.wks_id);
                        if (queryWksBindStack.Count() == 0)
                        {
                            return Lang.KH2(130958, "机台号:【{0}】未绑定工单:【{1}】的子批号，请绑定物料子批号", wks.wks_id, snInfo.workorder);
                        }
                    }
                    else
                    {
                        return Lang.KH2(130958, "机台号:【{0}】未绑定工单:【{1}】的子批号，请绑定物料子批号", wksid, snInfo.workorder);
                    }
                }

                #endregion

                #region 逐个部品 检查是否有绑定物料
                var lotsByPartType = queryWksBindStack.GroupBy(s => s.part_type);
                var grps = queryMaterialConfig.GroupBy(s => s.part_type);
                // The visit time defaults to the current time and may be replaced below.
                DateTime wks_visit_date = DateTime.Now;
                // Under a profile containing "sytebex", the newest compose row for virtual_id may
                // supply the time in Remark as 14 digits: year(4), month, day, hour, minute and
                // second (2 each). Any parse or range failure is swallowed, so the current time is
                // kept.
                if (Config.Profile.Contains("sytebex"))
                {
                    string Sql2 = $@"SELECT * FROM mes_level2_iface.dbo.compose WHERE virtual_id = '{virtual_id?.Replace("'", "''")}' ORDER BY stamp desc";
                    var dt2 = _assemblyStatusRepository.Query<Compose>(Sql2)?.FirstOrDefault();
                    if (dt2 != null)
                    {
                        string remark = dt2.Remark;//叠片机时间
                        if (remark.NotEmpty())
                        {
                            try
                            {
                                //年月日时分秒
                                int year = int.Parse(remark.Substring(0, 4));
                                int month = int.Parse(remark.Substring(4, 2));
                                int day = int.Parse(remark.Substring(6, 2));
                                int hour = int.Parse(remark.Substring(8, 2));
                                int minute = int.Parse(remark.Substring(10, 2));
                                int second = int.Parse(remark.Substring(12, 2));
                                wks_visit_date = new DateTime(year, month, day, hour, minute, second);
                            }
                            catch (Exception ex)
                            {
                            }

                        }
                    }
                }
                List<trace_componnet_lot> trace_list = new List<trace_componnet_lot>();
                List<string> lotNbrs = new List<string>();
                foreach (var mbom in grps)
                {
                    // A lot qualifies when it has the BOM part type and its remaining quantity is
                    // positive and at least its per-serial requirement. For example, remaining 2
                    // with requirement 1 qualifies, but remaining 0 or remaining 1 with
                    // requirement 2 does not.
                    var wksMaterial = queryWksBindStack.FindAll(s => s.part_type == mbom.Key && s.lot_qty_remaining >= s.serial_requirement && s.lot_qty_remaining > 0);
                    if (wksMaterial.Count() == 0)
                    {
                        // The message names the fallback workstation when the "seg" fallback was
                        // used.
                        return Lang.KH2(132171, "机台号:【{0}】在工单:【{1}】绑定的物料子批号不足，请换料", wks != null ? wks.wks_id : wksid, snInfo.workorder);
                    }

                    // When several lots qualify for one part type, the most recently created one
                    // is used, giving one trace row and one deduction per part type.
                    var wksMaterial1 = wksMaterial.OrderByDescending(s => s.created).FirstOrDefault();
                    trace_componnet_lot trace_lot = new trace_componnet_lot
                    {
                        serial_nbr = Sn,
                        wks_id = wksid,
                        wks_visit_date = wks_visit_date,
                        part_type = wksMaterial1.part_type,
                        part_nbr = wksMaterial1.part_nbr,
                        lot_nbr = wksMaterial1.lot_nbr,
                        supplier_code = wksMaterial1.supplier_code
                    };
                    lotNbrs.Add(wksMaterial1.lot_nbr);
                    trace_list.Add(trace_lot);
                }
                #endregion
                // Each chosen lot is reduced by its own serial_requirement, limited to this work
                // order. The statement is only built here and runs inside the transaction; a lot
                // number listed twice is still deducted once.
                string consumeSql = $@"	
UPDATE pack_material_lot 
SET lot_qty_remaining=lot_qty_remaining-serial_requirement
WHERE lot_nbr IN ('{string.Join("','", lotNbrs.Select(s => s?.Replace("'", "''")))}') 
AND workorder='{snInfo.workorder?.Replace("'", "''")}' ";

                #region 录入数据
                // The visit is a pass ("P") on shift 1 by operator "system", stamped with the time
                // chosen above.
                var trace_visit = new trace_workstation_visit
                {
                    serial_nbr = snInfo.serial_nbr,
                    schedule_nbr = snInfo.workorder,
                    wks_id = wksid,
                    wks_visit_date = wks_visit_date,
                    visit_type = "P",
                    shift_type = 1,
                    ProcessCode = "M10",
                    Operator = "system"
                };
                string result = string.Empty;
                int trace_aiid = 0;
                // The visit row, its component lot rows, the quantity deduction and the serial's
                // step commit or roll back together; the exception is rethrown to the caller.
                _unitOfWork.InTran(() =>
                {
                    // AddSingle returns the new row id; 0 is treated as failure and throws so the
                    // transaction rolls back.
                    trace_aiid = _traceWorkstationVisitRepository.AddSingle(trace_visit);
                    if (trace_aiid == 0)
                    {
                        throw new Exception(Lang.KH2(20894, "录入生码过站时间失败"));
                    }
                    foreach (var item in trace_list)
                    {
                        // Each component lot row is linked to the visit row just inserted.
                        item.wks_visit_aiid = trace_aiid;
                    }
                    var lotsAdded = _traceComponnetLotRepository.AddList(trace_list);
                    if (lotsAdded == false)
                    {
                        throw new Exception(Lang.KH2(20895, "录入物料过站数据失败"));
                    }

                    //扣料
                    _traceComponnetLotRepository.ExecuteSql(consumeSql);

                    // Moves the serial's current step to M10's process_idx, so the next station's
                    // index check sees it as welded.
                    var serialAdvanced = _assemblyStatusRepository.UpdateForWeld("M10", passinfo.process_idx.ToString(), snInfo.serial_nbr);
                    if (serialAdvanced == false)
                    {
                        throw new Exception(Lang.KH2(132047, "生码表更新失败！！"));
                    }
                });
                #endregion

                // Null signals success; every failure path above returns a message string instead.
                return null;
                #endregion
            });
        }




    }
}
