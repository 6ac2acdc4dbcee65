/*
 * Deletes a packed pallet, looks up active mark-label settings, and tracks which user holds a
 * workstation. Every public method returns an empty string on success, or a localized or literal
 * message explaining the refusal. DeletePallet runs its checks in order and stops at the first
 * failure. It then writes per-serial history, detaches the serials, removes the pallet and records
 * it as recyclable, all inside one unit-of-work transaction. Workstation occupancy lives in one
 * config_workstation_idle row per wks_id. In that row idle_flag 1 means free and 0 means occupied;
 * GetUsed claims the row, SetWksIduse refreshes it and ReleaseUsed frees it.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net.NetworkInformation;
using Apewer;
using Microsoft.AspNetCore.Http;
using Microsoft.Extensions.Logging;
using WebMes_L8.Application.Services.IService.IManufacture;
using WebMes_L8.Infrastructure.Entity.L8;
using WebMes_L8.Infrastructure.Interfaces;
using WebMes_L8.Infrastructure.Interfaces.IPack;
using WebMes_L8.Infrastructure.Interfaces.ISystem;
using WebMes_L8.Infrastructure.Interfaces.IWorkOrder;
using WebMes_L8.Infrastructure.unitOfWork;

namespace WebMes_L8.Application.Services.Service.Manufacture
{
    /// <summary>
    /// 焊接
    /// </summary>
    public partial class WeldingService : IWeldingService
    {
        /// <summary>
        /// 托盘状态（pack_pallets.pallet_status）
        /// </summary>
        private static class PalletStatusEnum
        {
            /// <summary>
            /// Byte-backed so the members can be cast and compared directly against the byte
            /// pallet_status column.
            /// </summary>
            public enum List : byte
            {
                None = 0,
                /// <summary>
                /// Pacing is the only status from which DeletePallet lets a pallet be deleted.
                /// </summary>
                Pacing = 1,
                Stocktrans = 2,
                Stocktransed = 3,
                Container = 4,
                Deliver = 5
            }
        }

        /// <summary>
        /// 托盘号删除
        /// </summary>
        /// <param name="palletNbr"></param>
        /// <returns></returns>
        public string DeletePallet(string palletNbr, string user, string audituser)
        {
            // Stays empty unless the catch block fills it, so an empty result means the deletion
            // was committed.
            string msg = "";

            var palletData = _packPalletsRepository.QuerySingle(it => it.pallet_nbr == palletNbr);
            // Checks run in order and the first failing one decides the message. For example, a
            // detained pallet gets the detention message even when its status is not Pacing.
            if (palletData == null)
            {
                return Lang.KH2(131394, "获取托盘号信息失败");

            }
            else if (palletData.detention_status == 1)
            {
                return Lang.KH2(130189, "托盘号【{0}】已被扣留，请在【托盘扣留/释放】中释放后再申请入库", palletNbr);

            }
            else if (palletData.pallet_status != (byte)PalletStatusEnum.List.Pacing)
            {
                string reasonMsg = "";
                // Pacing has no case because the enclosing branch excludes it. A status value
                // outside the enum leaves reasonMsg empty, and the refusal is still returned.
                switch (palletData.pallet_status)
                {
                    case (byte)PalletStatusEnum.List.None:
                        reasonMsg = "托盘未封箱，不可删除";
                        break;
                    case (byte)PalletStatusEnum.List.Stocktrans:
                        reasonMsg = "托盘已申请入库，不可删除。";
                        break;
                    case (byte)PalletStatusEnum.List.Stocktransed:
                        reasonMsg = "托盘已入库，不可删除。";
                        break;
                    case (byte)PalletStatusEnum.List.Container:
                        reasonMsg = "托盘已已拼柜，不可删除。";
                        break;
                    case (byte)PalletStatusEnum.List.Deliver:
                        reasonMsg = "托盘已发货, 不可删除。";
                        break;

                }
                return Lang.KH2(131414, "托盘号【{0}】不可删除,【{1}】", palletNbr, reasonMsg);

            }
            else if (_workOrderRepository.QuerySingle(it => it.workorder == palletData.workorder) == null)
            {
                return Lang.KH2(130184, "获取工单【{0}】信息失败", palletData.workorder);

            }
            else if (Config.Profile != "prironia" && !string.IsNullOrEmpty(palletData.container_nbr))
            {
                return Lang.KH2(130176, "托盘已拼柜，柜号为：【{0}】", palletData.container_nbr);

            }

            // Loaded before the transaction, and later used both to write the history rows and as
            // the guard. A pallet with no assembly rows cannot be deleted here.
            var assemblyStatus = _assemblyStatusRepository.QueryList(it => it.pallet_nbr == palletNbr);
            if (!assemblyStatus.Any())
            {
                return Lang.KH2(130181, "根据托盘【{0}】获取序列号信息失败", palletNbr);
            }

            try
            {

                // Decided before BeginTran. The flag later controls whether DravafenService is
                // asked to delete the pallet as well.
                bool isDravafen=false;
                using (var bll = new DravafenService())
                {
                    isDravafen=bll.PalletRequired(palletNbr);
                }
                // From here to CommitTran every write shares one transaction. Each failure rolls
                // back before returning, so no history row survives without the matching pallet
                // deletion.
                _unitOfWork.BeginTran();
                foreach (var item in assemblyStatus)
                {
                    // One history row per serial, copying its grades and work order so the
                    // pallet's contents can still be traced after deletion.
                    var palletsDelHis = new pallets_del_his
                    {
                        pallet_nbr = palletNbr,
                        serial_nbr = item.serial_nbr,
                        power_grade = item.power_grade,
                        current_grade = item.current_grade,
                        final_grade = item.final_grade,
                        workorder = item.workorder,
                        Operator = user,
                        machine_name = "",
                        del_time = DateTime.Now,
                    };
                    if (!_palletsDelHisRepository.AddSingleBool(palletsDelHis))
                    {
                        _unitOfWork.RollBackTran();
                        return Lang.KH2(130164, "序列号【{0}】的删除记录插入失败", item.serial_nbr);
                    }
                }
                // Runs after the history loop because the history is built from the assemblyStatus
                // rows already in memory.
                if (!_assemblyStatusRepository.DeletePallet(palletNbr))
                {
                    _unitOfWork.RollBackTran();
                    return Lang.KH2(130177, "更新托盘【{0}】的生码信息失败", palletNbr);
                }
                if (!_packPalletsRepository.Delete(it => it.pallet_nbr == palletNbr))
                {
                    _unitOfWork.RollBackTran();
                    return Lang.KH2(131421, "托盘【{0}】删除失败", palletNbr);
                }

                // Records the deleted pallet number with in_use "N" and the auditing user,
                // alongside the operator.
                var recyclablePallet = new pallets_recyclable
                {
                    pallet_nbr = palletNbr,
                    del_time = DateTime.Now,
                    Operator = user,
                    machine_name = "",
                    in_use = "N",
                    wks_id="",
                    audit_user=audituser,
                };

                if (!_palletsRecyclableRepository.AddSingleBool(recyclablePallet))
                {
                    _unitOfWork.RollBackTran();
                    return Lang.KH2(130175, "托盘【{0}】插入pallets_recyclable失败", palletNbr);
                }
                //利用service里面的方法调用外部提供的接口
                using (var service=new DravafenService()){
                    // Called only when the earlier flag is true and the service still finds the
                    // pallet. This happens before CommitTran, so an exception here is caught and
                    // rolls back the local deletion.
                    if(isDravafen&&!service.GetPalletByPalletNbr(palletData).IsNull()){
                        Logger.Write("隆基订单-删除托盘信息", palletNbr, "start");
                        service.DeletePallet(palletData);
                        Logger.Write("隆基订单-记录托盘信息", palletNbr, "end");
                    }
                }
               
                _unitOfWork.CommitTran();
            }
            catch (Exception ex)
            {
                // Any exception in the try block rolls back the transaction and yields a generic
                // message instead of propagating.
                _unitOfWork.RollBackTran();
                _logger.LogError(ex, ex.Message + "--" + ex.StackTrace);
                msg = Lang.KH2(130666, "执行异常");
            }

            return msg;
        }

        /// <summary>
        /// 获取印字数据
        /// </summary>
        /// <param name="stationType">工作站类型</param>
        /// <param name="workorder">工单号</param>
        /// <returns></returns>
        public List<config_marklabels> GetMarkLabelOption(string stationType, string workorder)
        {
            // active_flag == 1 is always applied, and a null or empty argument drops its filter.
            // For example, stationType "" with workorder "W1" returns the active labels of W1 for
            // every station type.
            if (!string.IsNullOrEmpty(stationType))
            {
                if (!string.IsNullOrEmpty(workorder))
                {
                    return _configMarkLabelsRepository.QueryList(it => it.active_flag == 1 && it.station_type == stationType && it.workorder == workorder);
                }
                else
                {
                    return _configMarkLabelsRepository.QueryList(it => it.active_flag == 1 && it.station_type == stationType);
                }
            }
            else
            {
                if (!string.IsNullOrEmpty(workorder))
                {
                    return _configMarkLabelsRepository.QueryList(it => it.active_flag == 1 && it.workorder == workorder);
                }
                else
                {
                    return _configMarkLabelsRepository.QueryList(it => it.active_flag == 1);
                }
            }
        }


        #region 机台占用

        /// <summary>
        /// 机台占用
        /// </summary>
        /// <param name="wksId">机台ID</param>
        /// <param name="user">用户名</param>
        /// <param name="ip">用户IP</param>
        /// <returns></returns>
        public string GetUsed(string wksId, string user, string ip)
        {
            // Three outcomes. With no row, one is inserted already occupied (idle_flag 0). With a
            // free row (idle_flag 1), it is updated to occupied. With an occupied row, the claim
            // is refused and the holder is named, even when that holder is the same user.
            var configWorkstationIdle = _configWorkstationIdleRepository.QuerySingle(it => it.wks_id == wksId);
            if (configWorkstationIdle == null)
            {
                // A newly created row sets last_user and username to the claiming user, since
                // there is no previous holder.
                var entity = new config_workstation_idle
                {
                    wks_id = wksId,
                    idle_flag = (byte)0,
                    last_update = DateTime.Now,
                    last_user = user,
                    username = user,
                    ip = ip
                };
                if (_configWorkstationIdleRepository.AddSingleBool(entity))
                {
                    return "";
                }
                else
                {
                    return Lang.KH2(131423, "机台占用新增失败");
                }
            }
            else
            {
                if (configWorkstationIdle.idle_flag == (byte)1)
                {
                    // Built as a fresh entity rather than edited from the loaded row. After
                    // ReleaseUsed has nulled username, last_user here becomes "system".
                    var entity = new config_workstation_idle
                    {
                        wks_id = wksId,
                        idle_flag = 0,
                        last_update = DateTime.Now,
                        last_user = configWorkstationIdle.username ?? "system",
                        username = user,
                        ip = ip
                    };
                    if (_configWorkstationIdleRepository.UpdateSingle(entity))
                    {
                        return "";
                    }
                    else
                    {
                        return Lang.KH2(131424, "机台占用更新失败");
                    }
                }
                else
                {
                    // Reached whenever idle_flag is not 1, which covers 0 and any other stored
                    // value.
                    return Lang.KH2(131425, "机台【{0}】已被用户【{1}】用", wksId, configWorkstationIdle.username);
                }
            }
        }

        /// <summary>
        /// 设置机台占用
        /// </summary>
        /// <param name="wksId">机台ID</param>
        /// <param name="user">用户名</param>
        /// <param name="ip">用户局域网IP</param>
        /// <returns></returns>
        public string SetWksIduse(string wksId, string user, string ip)
        {
            // Matches on workstation, user and IP together. A row held by another user or IP, or a
            // freed row whose username and ip were nulled, is reported as already released.
            var configWorkstationIdle = _configWorkstationIdleRepository.QuerySingle(it => it.wks_id == wksId && it.username == user && it.ip == ip);
            if (configWorkstationIdle != null)
            {
                // Only the timestamp and the occupied flag change; the holder fields keep their
                // loaded values.
                configWorkstationIdle.last_update = DateTime.Now;
                configWorkstationIdle.idle_flag = 0;
                if (_configWorkstationIdleRepository.UpdateSingle(configWorkstationIdle))
                {
                    return "";
                }
                else
                {
                    // Returned as a literal string, not through Lang.KH2 like the other methods'
                    // messages.
                    return "机台更新失败";
                }
            }
            else
            {
                return "当前机台已释放";
            }
        }

        /// <summary>
        /// 机台释放
        /// </summary>
        /// <param name="wksId">机台ID</param>
        /// <returns></returns>
        public string ReleaseUsed(string wksId)
        {
            // A workstation with no row is treated as already free and returns the same empty
            // result as a successful release.
            var configWorkstationIdle = _configWorkstationIdleRepository.QuerySingle(it => it.wks_id == wksId);
            if (configWorkstationIdle != null)
            {
                // Marks the row free, clears username and ip so a later SetWksIduse cannot match,
                // and moves the previous holder into last_user, or "system" if none was recorded.
                var entity = new config_workstation_idle
                {
                    wks_id = wksId,
                    idle_flag = 1,
                    last_update = DateTime.Now,
                    last_user = configWorkstationIdle.username ?? "system",
                    username = null,
                    ip = null
                };
                if (_configWorkstationIdleRepository.UpdateSingle(entity))
                {
                    return "";
                }
                else
                {
                    return Lang.KH2(131428, "机台释放失败");
                }
            }
            else
            {
                return "";
            }
        }

        #endregion 机台占用
    }
}
