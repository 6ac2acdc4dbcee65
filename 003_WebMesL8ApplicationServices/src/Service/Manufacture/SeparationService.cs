/*
 * Validates a sorting request and then handles either one module serial or a first-to-last range
 * of serials. Separation checks the request and the station, then routes to SeparationSingle or
 * SeparationBatch. Both paths repeat the same lookups and apply the same route rule: the station
 * must be exactly one step past the module's current process index. All writes for a call share
 * one unit-of-work transaction that is opened, committed or rolled back inside the called method.
 * Every entry returns an empty string on success and a message on failure, and the out data is
 * always a new SeparationReturnModel.
 */
using FluentValidation.Results;
using Microsoft.Extensions.Logging;
using System;
using System.Collections.Generic;
using System.Linq;
using WebMes_L8.Application.Services.IService.IManufacture;
using WebMes_L8.Application.Services.IService.IMaterial;
using WebMes_L8.Domain.Validator;
using WebMes_L8.Domain.ViewModel;
using WebMes_L8.Infrastructure.Entity.L8;
using WebMes_L8.Infrastructure.Interfaces.IMaterial;
using WebMes_L8.Infrastructure.Interfaces.IProduce;
using WebMes_L8.Infrastructure.Interfaces.ISystem;
using WebMes_L8.Infrastructure.Interfaces.IWorkOrder;
using WebMes_L8.Infrastructure.unitOfWork;

namespace WebMes_L8.Application.Services.Service.Manufacture
{
    public class SeparationService : ISeparationService
    {
        private readonly ILogger<SeparationService> _logger;
        /// <summary>
        /// The transaction owner. Each path calls BeginTran before its first write and must reach
        /// either CommitTran or RollBackTran before returning.
        /// </summary>
        private readonly IUnitOfWork _unitOfWork;
        private readonly IDfProcessRepository _dfProcessRepository;
        private readonly IAssemblyStatusRepository _assemblyStatusRepository;
        private readonly IWorkOrderRepository _workOrderRepository;
        private readonly IWorkOrderInfoRepository _workOrderInfoRepository;
        private readonly ICfgProcessRepository _cfgProcessRepository;
        private readonly ITraceWorkstationVisitRepository _traceWorkstationVisitRepository;
        private readonly ICfgProductRepository _cfgProductRepository;
        private readonly IDfShiftTypeRepository _dfShiftTypeRepository;
        private readonly IProductSettingService _productSettingService;
        /// <summary>
        /// All collaborators come in through the constructor and are only stored here. The service
        /// keeps no per-call state of its own, so each call's results travel only through the
        /// return message and the out data.
        /// </summary>
        public SeparationService(ILogger<SeparationService> logger, IUnitOfWork unitOfWork,
            IDfProcessRepository dfProcessRepository,
            IAssemblyStatusRepository assemblyStatusRepository,
            IWorkOrderRepository workOrderRepository,
            IWorkOrderInfoRepository workOrderInfoRepository,
            ICfgProcessRepository cfgProcessRepository,
            ITraceWorkstationVisitRepository traceWorkstationVisitRepository,
            IDfShiftTypeRepository dfShiftTypeRepository,
            ICfgProductRepository cfgProductRepository,
            IProductSettingService productSettingService)
        {
            _logger = logger;
            _unitOfWork = unitOfWork;
            _dfProcessRepository = dfProcessRepository;
            _assemblyStatusRepository = assemblyStatusRepository;
            _workOrderRepository = workOrderRepository;
            _workOrderInfoRepository = workOrderInfoRepository;
            _cfgProcessRepository = cfgProcessRepository;
            _traceWorkstationVisitRepository = traceWorkstationVisitRepository;
            _dfShiftTypeRepository = dfShiftTypeRepository;
            _cfgProductRepository = cfgProductRepository;
            _productSettingService = productSettingService;
        }
        /// <summary>
        /// 分选
        /// </summary>
        /// <param name="model"></param>
        /// <param name="data"></param>
        /// <returns></returns>
        public string Separation(SeparationModel model, string user, out SeparationReturnModel data)
        {
            // The out parameter is assigned first, so validation and station failures still hand
            // the caller an empty model rather than an unassigned one.
            data = new SeparationReturnModel();
            ValidationResult results = new SeparationModelValidator().Validate(model);
            if (!results.IsValid)
            {
                // Only the first validation error is reported, even when several rules fail.
                return results.Errors[0].ErrorMessage;
            }

            // The station must exist with active_flag 1. If no such row exists, processing stops
            // before any serial is looked up.
            var pro = _dfProcessRepository.QueryList(it => it.process_code == model.ProcessCode && it.active_flag == 1);
            if (!pro.Any())
            {
                return Lang.KH2(131281, "站点不存在", Array.Empty<string>());
            }

            // An empty LastSerial turns the request into a single-module request. For example,
            // FirstSerial "A" with no LastSerial becomes A..A and goes to SeparationSingle.
            if (string.IsNullOrEmpty(model.LastSerial))
            {
                model.LastSerial = model.FirstSerial;
            }

            if (model.FirstSerial == model.LastSerial)
            {
                return this.SeparationSingle(model, user, out data);
            }
            else
            {
                return this.SeparationBatch(model, user, out data);
            }

        }
        /// <summary>
        /// The lookups are chained: status row, work order, product, work-order info, process
        /// group, then this station within the group. Each step depends on the one before it, so
        /// the first missing record ends the call with its message and nothing is written.
        /// </summary>
        private string SeparationSingle(SeparationModel model, string user, out SeparationReturnModel data)
        {
            string msg = "";
            data = new SeparationReturnModel();

            assembly_status asData = _assemblyStatusRepository.QuerySingle(it => it.serial_nbr == model.FirstSerial);
            if (asData == null)
            {
                return Lang.KH2(130142, "序列号【{0}】不存在", new[] { model.FirstSerial });
            }
            // Status G always passes. Status H passes only when Config.ControlPassH is true. Any
            // other status is rejected, and its code is echoed in the message.
            if (asData.serial_status != "G")
            {
                if (asData.serial_status != "H" || !Config.ControlPassH)
                {
                    return Lang.KH2(132201, "组件当前状态为: 【{0}】, 不允许过站！", new[] { asData.serial_status });
                }

            }

            wo_mfg woData = _workOrderRepository.QuerySingle(it => it.workorder == asData.workorder);
            if (woData == null)
            {
                return Lang.KH2(130139, "工单【{0}】不存在", new[] { asData.workorder });
            }

            config_products productInfoData = _cfgProductRepository.QuerySingle(it => it.product_code == woData.product_code);
            if (productInfoData == null)
            {
                return Lang.KH2(132203, "产品【{0}】不存在", new[] { asData.product_code });
            }
            New_WorkOrder_info woInfoData = _workOrderInfoRepository.QuerySingle(it => it.workorder == asData.workorder);
            if (woInfoData == null)
            {
                return Lang.KH2(132220, "工单【{0}】信息不存在", new[] { asData.workorder });
            }

            // process_group_id is converted to text because the work-order info stores
            // ProcessGroupId as a string.
            List<config_process> processes = _cfgProcessRepository.QueryList(it => it.process_group_id.ToString() == woInfoData.ProcessGroupId);
            if (!processes.Any())
            {
                return Lang.KH2(130178, "未找到流程组【{0}】的数据", new[] { woInfoData.ProcessGroupId });
            }

            config_process fProcessData = processes.Find(x => x.process_code == model.ProcessCode);//当前站的序号
            if (fProcessData == null)
            {
                return Lang.KH2(130143, "未找到流程【{0}】的数据", new[] { model.ProcessCode });
            }
            // This is the route rule. A module whose process_idx is 4 can only pass a station
            // whose index in its group is 5. A repeat scan after a successful pass fails here if
            // the update has advanced the stored index.
            if (asData.process_idx + 1 != fProcessData.process_idx.Value)
            {
                return Lang.KH2(130146, "组件【{0}】当前不是分选站点", new[] { model.FirstSerial });
            }
            try
            {
                _unitOfWork.BeginTran();


                // The shift's class time is taken from the current clock and the requested shift
                // type, and it is stored on the visit row.
                DateTime ClassTime = _dfShiftTypeRepository.GetClassTime(DateTime.Now, model.ShiftType);

                trace_workstation_visit visitData = new trace_workstation_visit()
                {
                    serial_nbr = model.FirstSerial, //  序列号
                    schedule_nbr = asData.workorder,    // 工单号
                    wks_id = model.WksId, // 工位ID
                    wks_visit_date = DateTime.Now,    //操作时间
                    visit_type = "P", //访问类型(P.过站, L:离站)
                    shift_type = Convert.ToByte(model.ShiftType),     // 班次
                    Operator = user,    // 操作人
                    other_user = model.Operators,  // 共同操作人
                    ClassTime = ClassTime,
                    ProcessCode = model.ProcessCode,
                    ClassTypeName = model.ClassTypeName,
                };
                // The visit insert comes before the status update. If either one fails,
                // RollBackTran undoes both, so a module never keeps a visit without its status
                // change or the reverse.
                if (!_traceWorkstationVisitRepository.AddSingleBool(visitData))
                {
                    _unitOfWork.RollBackTran();
                    return Lang.KH2(130145, "组件【{0}】过站记录插入失败", new[] { model.FirstSerial });
                }

                // UpdateForWeld is given this station's code and its index as text for the one
                // serial.
                if (!_assemblyStatusRepository.UpdateForWeld(model.ProcessCode, fProcessData.process_idx.ToString(), model.FirstSerial))
                {
                    _unitOfWork.RollBackTran();
                    return Lang.KH2(131296, "站点更新失败", Array.Empty<string>());
                }

                //处理返回as
                List<trace_workstation_visit> visitDatas = _traceWorkstationVisitRepository.QueryList(it => it.ClassTime == Convert.ToDateTime(model.ClassTime) && it.wks_id == model.WksId);
                List<object> visitList = new List<object>();
                visitDatas.ForEach(x =>
                {
                    visitList.Add(x);
                });
                data.HistoryList = visitList;
                data.TotalNumber = visitList.Count;
                data.LastSerial = model.FirstSerial;
                data.TemplateCode = model.TemplateCode;
                // The padding is 47 commas plus the comma in the template, so the serial lands
                // after 48 empty fields. This matches the batch layout when 48 serials fill every
                // slot.
                string occupy = string.Empty.PadLeft(47, ',');
                data.PrintText = $"{occupy},{model.FirstSerial},{model.RepeatTime},1";
                data.WorkOrder = asData.workorder;
                data.ProductCode = woData.product_code;
                data.ProcessType = productInfoData.process_type_value;
                data.ModSpec = productInfoData.mod_spec_value;
                data.CellQty = woData.cell_qty;
                data.CryType = woData.crys_type;



                _unitOfWork.CommitTran();
            }
            catch (Exception ex)
            {

                // Any exception, including one from the history query or CommitTran, rolls back
                // and is logged with its stack trace. The caller then receives only the generic
                // failure message.
                _unitOfWork.RollBackTran();
                _logger.LogError(ex, ex.Message + "--" + ex.StackTrace);
                msg = Lang.KH2(20871, "单块过站执行异常", Array.Empty<string>());
            }
            return msg;
        }
        /// <summary>
        /// Both ends of the range must exist and belong to the same work order. That work order is
        /// then the only one used for lookups, the index query and the serial fetch.
        /// </summary>
        private string SeparationBatch(SeparationModel model, string user, out SeparationReturnModel data)
        {
            string msg = "";
            data = new SeparationReturnModel();

            assembly_status FAsData = _assemblyStatusRepository.QuerySingle(it => it.serial_nbr == model.FirstSerial);
            if (FAsData == null)
            {
                return Lang.KH2(131282, "序列号【{0}】不存在", new[] { model.FirstSerial });
            }
            assembly_status LAsData = _assemblyStatusRepository.QuerySingle(it => it.serial_nbr == model.LastSerial);
            if (LAsData == null)
            {
                return Lang.KH2(131282, "序列号【{0}】不存在", new[] { model.LastSerial });
            }
            if (FAsData.workorder != LAsData.workorder)
            {
                return Lang.KH2(130141, "工单不一致", Array.Empty<string>());
            }

            wo_mfg woData = _workOrderRepository.QuerySingle(it => it.workorder == FAsData.workorder);
            if (woData == null)
            {
                return Lang.KH2(132430, "工单【{0}】不存在", new[] { FAsData.workorder });
            }
            config_products productInfoData = _cfgProductRepository.QuerySingle(it => it.product_code == woData.product_code);
            if (productInfoData == null)
            {
                return Lang.KH2(132203, "产品【{0}】不存在", new[] { FAsData.product_code });
            }
            New_WorkOrder_info woInfoData = _workOrderInfoRepository.QuerySingle(it => it.workorder == FAsData.workorder);
            if (woInfoData == null)
            {
                return Lang.KH2(130140, "工单【{0}】信息不存在", new[] { FAsData.workorder });
            }

            // The record returned by GetMaxProcessIdx for the range supplies the single
            // process_idx. Both the route check and the serial fetch below depend on it.
            assembly_status processData = _assemblyStatusRepository.GetMaxProcessIdx(model.FirstSerial, model.LastSerial, FAsData.workorder);
            if (processData == null)
            {
                return Lang.KH2(130991, "当前站点获取失败", Array.Empty<string>());
            }

            List<config_process> processes = _cfgProcessRepository.QueryList(it => it.process_group_id.ToString() == woInfoData.ProcessGroupId);
            if (!processes.Any())
            {
                return Lang.KH2(130178, "未找到流程组【{0}】的数据", new[] { woInfoData.ProcessGroupId });
            }

            config_process fProcessData = processes.Find(x => x.process_code == model.ProcessCode);//当前站的序号
            if (fProcessData == null)
            {
                return Lang.KH2(130143, "未找到流程【{0}】的数据", new[] { model.ProcessCode });
            }
            // The route rule is applied once, to that shared index, rather than to each serial.
            if (processData.process_idx + 1 != fProcessData.process_idx.Value)
            {
                return Lang.KH2(130146, "组件【{0}】当前不是分选站点", new[] { model.FirstSerial });
            }


            // GetBatchSerial selects the range's serials within the work order at the shared
            // index. An empty result is an error, and more than 200 serials is rejected before any
            // write.
            List<assembly_status> asList = _assemblyStatusRepository.GetBatchSerial(model.FirstSerial, model.LastSerial, FAsData.workorder, processData.process_idx.ToString());
            if (!asList.Any())
            {
                return Lang.KH2(130995, "获取序列号失败", Array.Empty<string>());
            }
            if (asList.Count > 200)
            {
                return Lang.KH2(131302, "批量过站数量不能超过200", Array.Empty<string>());
            }
            try
            {
                _unitOfWork.BeginTran();
                // The whole range is written in one transaction. The first failed insert or update
                // rolls back every module already handled in this loop and returns at once.
                foreach (var item in asList)
                {
                    // Class time is recomputed from the clock for each module rather than once for
                    // the batch.
                    DateTime ClassTime = _dfShiftTypeRepository.GetClassTime(DateTime.Now, model.ShiftType);

                    trace_workstation_visit visitData = new trace_workstation_visit()
                    {
                        serial_nbr = item.serial_nbr, //序列号
                        schedule_nbr = FAsData.workorder,    // 工单号
                        wks_id = model.WksId, // 工位ID
                        wks_visit_date = DateTime.Now,    //操作时间
                        visit_type = "P", //访问类型
                        shift_type = Convert.ToByte(model.ShiftType),     // 班次
                        Operator = user,    // 操作人
                        other_user = model.Operators,  // 共同操作人 
                        ClassTime = ClassTime,
                        ProcessCode = model.ProcessCode,
                        ClassTypeName = model.ClassTypeName,

                    };
                    if (!_traceWorkstationVisitRepository.AddSingleBool(visitData))
                    {
                        _unitOfWork.RollBackTran();
                        // Unlike the other failures, this message is built inline with the serial
                        // number.
                        return "组件（" + item.serial_nbr + "）过站记录插入失败";
                    }

                    if (!_assemblyStatusRepository.UpdateForWeld(model.ProcessCode, fProcessData.process_idx.ToString(), item.serial_nbr))
                    {
                        _unitOfWork.RollBackTran();
                        return Lang.KH2(131296, "站点更新失败", Array.Empty<string>());
                    }

                }
                //处理返回as
                List<trace_workstation_visit> visitDatas = _traceWorkstationVisitRepository.QueryList(it => it.ClassTime == Convert.ToDateTime(model.ClassTime) && it.wks_id == model.WksId);
                List<object> visitList = new List<object>();
                visitDatas.ForEach(x =>
                {
                    visitList.Add(x);
                });
                data.HistoryList = visitList;
                data.TotalNumber = visitList.Count;
                // LastSerial is filled with the first serial of the range, the same as in the
                // single path.
                data.LastSerial = model.FirstSerial;
                data.TemplateCode = model.TemplateCode;

                var snList = asList.Select(it => it.serial_nbr).ToList();

                string serialStr = string.Join(",", snList);
                // With 48 or fewer serials, the list is right-aligned into the same field layout
                // as a single label. With 3 serials, 45 padding commas plus the template comma
                // give 46 empty fields before them. With more than 48 serials, no padding is
                // added.
                if (snList.Count > 48)
                {
                    data.PrintText = $"{serialStr},{model.RepeatTime},1";
                }
                else
                {
                    string occupy = string.Empty.PadLeft(48 - snList.Count, ',');
                    data.PrintText = $"{occupy},{serialStr},{model.RepeatTime},1";
                }

                data.WorkOrder = FAsData.workorder;
                data.ProductCode = woData.product_code;
                data.ProcessType = productInfoData.process_type_value;
                data.ModSpec = productInfoData.mod_spec_value;
                data.CellQty = woData.cell_qty;
                data.CryType = woData.crys_type;

                // The commit comes after the out data is filled, so a failed commit still ends in
                // the catch below with the batch failure message.
                _unitOfWork.CommitTran();
            }
            catch (Exception ex)
            {
                _unitOfWork.RollBackTran();
                _logger.LogError(ex, ex.Message + "--" + ex.StackTrace);
                msg = Lang.KH2(20872, "批量过站执行异常", Array.Empty<string>());
            }
            return msg;
        }
    }
}
