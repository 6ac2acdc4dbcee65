/*
 * Serves the material issue screens of a production line. It pages work orders, stations, parent
 * batches, sub-batches and attribute rows out of repositories. It also changes them: it creates
 * parent batches, adds quantity to sub-batches, merges, damages, hides and deletes sub-batches,
 * saves or imports attributes, and feeds BOM lines onto stations. Parent batches track issued,
 * surplus, used and damaged quantity, sub-batches track quantity and remaining quantity, and the
 * write methods move amounts between the two. Multi-step writes share the injected unit of work:
 * they open a transaction with BeginTran, finish with CommitTran and call RollBackTran when a
 * write fails or throws. The two import methods instead write through their own MesMain connection
 * with bulk copies, and most write methods return an empty string on success or a message
 * otherwise.
 */
using FluentValidation;
using Microsoft.Extensions.Logging;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using Infrastructure = WebMes_L8.Infrastructure.Entity.L8;
using WebMes_L8.Application.Services.IService.IPreparation;
using WebMes_L8.Domain.Validator;
using WebMes_L8.Domain.ViewModel;
using WebMes_L8.Domain.ViewModel.General;
using WebMes_L8.Infrastructure;
using WebMes_L8.Infrastructure.Entity.L8;
using WebMes_L8.Infrastructure.Interfaces.IManufacture;
using WebMes_L8.Infrastructure.Interfaces.IPreparation;
using WebMes_L8.Infrastructure.Interfaces.IRecord;
using WebMes_L8.Infrastructure.Interfaces.ISystem;
using WebMes_L8.Infrastructure.Interfaces.IWorkOrder;
using WebMes_L8.Infrastructure.unitOfWork;
using Apewer;
using Apewer.Source;
using WebMes_L8.Infrastructure.Interfaces.IMaterial;
using WebMes_L8.Application.Services.IService.Custom;

namespace WebMes_L8.Application.Services.Service.Preparation
{
    /// <summary>
    /// The class keeps no state of its own beyond the injected services, so every call works only
    /// through the repositories and the shared unit of work.
    /// </summary>
    public class MaterialIssueService : IMaterialIssueService
    {
        private readonly ILogger<MaterialIssueService> _logger;
        /// <summary>
        /// The single transaction scope shared by the methods below. A method that calls BeginTran
        /// on it ends it with CommitTran after its last write, or with RollBackTran when a checked
        /// write fails or an exception is caught.
        /// </summary>
        private readonly IUnitOfWork _unitOfWork;
        private readonly IWorkOrderRepository _workOrderRepository;
        private readonly IConfigWorkStationRepository _configWorkStationRepository;
        private readonly IOriginBatchesRepository _originBatchesRepository;
        private readonly IDfPartAttrRepository _dfPartAttrRepository;
        private readonly IMasterPartRepository _masterPartRepository;
        private readonly IPartTypeRepository _partTypeRepository;
        private readonly IDfSourceRepository _dfSourceRepository;
        private readonly IMasterSupplierRepository _masterSupplierRepository;
        private readonly IPackMaterialLotRepository _packMaterialLotRepository;
        private readonly IConfigMatAttrRepository _configMatAttrRepository;
        private readonly IConfigMatAttrLogRepository _configMatAttrLogRepository;
        private readonly IConfigMatCellAttrLogRepository _configMatCellAttrLogRepository;
        private readonly IConfigMatCellAttrRepository _configMatCellAttrRepository;
        private readonly IMergeLotLogRepository _mergeLotLogRepository;
        private readonly IRollbackRecordRepository _rollbackRecordRepository;
        private readonly IWksComponentRepository _wksComponentRepository;
        private readonly IWorkOrderInfoRepository _workOrderInfoRepository;
        /// <summary>
        /// Told about a parent batch after it is created or its quantity changes, with the material
        /// code, batch number and quantity.
        /// </summary>
        private readonly ICustomService _customService;
        /// <summary>
        /// Every dependency is stored exactly as given, with no null check, so a missing service
        /// only shows up when a method first uses it.
        /// </summary>
        public MaterialIssueService(ILogger<MaterialIssueService> logger,
            IUnitOfWork unitOfWork,
            IWorkOrderRepository workOrderRepository,
            IConfigWorkStationRepository configWorkStationRepository,
            IOriginBatchesRepository originBatchesRepository,
            IDfPartAttrRepository dfPartAttrRepository,
            IMasterPartRepository masterPartRepository,
            IPartTypeRepository partTypeRepository,
            IDfSourceRepository dfSourceRepository,
            IMasterSupplierRepository masterSupplierRepository,
            IPackMaterialLotRepository packMaterialLotRepository,
            IConfigMatAttrRepository configMatAttrRepository,
            IConfigMatAttrLogRepository configMatAttrLogRepository,
            IConfigMatCellAttrLogRepository configMatCellAttrLogRepository,
            IConfigMatCellAttrRepository configMatCellAttrRepository,
            IMergeLotLogRepository mergeLotLogRepository,
            IWksComponentRepository wksComponentRepository,
            IRollbackRecordRepository rollbackRecordRepository,
            IWorkOrderInfoRepository workOrderInfoRepository,
            ICustomService customService)
        {
            _logger = logger;
            _unitOfWork = unitOfWork;
            _workOrderRepository = workOrderRepository;
            _configWorkStationRepository = configWorkStationRepository;
            _originBatchesRepository = originBatchesRepository;
            _dfPartAttrRepository = dfPartAttrRepository;
            _masterPartRepository = masterPartRepository;
            _partTypeRepository = partTypeRepository;
            _dfSourceRepository = dfSourceRepository;
            _masterSupplierRepository = masterSupplierRepository;
            _packMaterialLotRepository = packMaterialLotRepository;
            _configMatAttrRepository = configMatAttrRepository;
            _configMatAttrLogRepository = configMatAttrLogRepository;
            _configMatCellAttrLogRepository = configMatCellAttrLogRepository;
            _configMatCellAttrRepository = configMatCellAttrRepository;
            _mergeLotLogRepository = mergeLotLogRepository;
            _rollbackRecordRepository = rollbackRecordRepository;
            _wksComponentRepository = wksComponentRepository;
            _customService = customService;
            _workOrderInfoRepository = workOrderInfoRepository;
        }

        #region 工单 & 上料工站
        /// <summary>
        /// 获取上料工单分页列表
        /// </summary>
        /// <param name="model"></param>
        /// <returns></returns>
        public PageItem<object> GetWoPage(GetWoForIssueModel model)
        {
            // The repository fills count with the total number of matching rows. Page and PageSize
            // are returned exactly as requested.
            var count = 0;
            var data = _workOrderRepository.GetWoForIssue(model, ref count);
            return new PageItem<object>()
            {
                DataList = data,
                Page = model.Page,
                PageSize = model.PageSize,
                Total = count
            };
        }

        public List<object> GetWorkStationOption()
        {
            // Differs from GetWorkStationOptionDc only in the code passed, P02 here and M15 there.
            return _configWorkStationRepository.GetWorkStation("P02");
        }

        /// <summary>
        /// Returns the process list for one area and line exactly as the repository builds it.
        /// Nothing is filtered or checked here.
        /// </summary>
        public List<ProcessModel> GetWorkStationList(string areaCode, string lineId)
        {
            return _configWorkStationRepository.GetWorkStationList(areaCode, lineId);
        }

        /// <summary>
        /// All five filters go to the repository unchanged, including empty or null ones. How a
        /// blank AGV code or work order narrows the result is decided there.
        /// </summary>
        public List<LotNbrModel> GetCallPackMaterialLot(string areaCode, string wksId, string lineId, string agvCode, string workOrder)
        {
            return _configWorkStationRepository.GetCallPackMaterialLot(areaCode, wksId, lineId, agvCode, workOrder);
        }

        /// <summary>
        /// The row id, new status and task id are passed straight through, and the repository's
        /// integer result comes back unchanged. No status range is checked here.
        /// </summary>
        public int UpdateMaterialLotAgvStatus(int id, int status, string taskId)
        {
            return _configWorkStationRepository.UpdateMaterialLotAgvStatus(id, status, taskId);
        }

        public List<object> GetWorkStationOptionDc()
        {
            return _configWorkStationRepository.GetWorkStation("M15");
        }
        #endregion

        #region 母批
        /// <summary>
        /// 获取母批分页列表
        /// </summary>
        /// <param name="model"></param>
        /// <returns></returns>
        public PageItem<object> GetOriginPage(GetOriginModel model)
        {
            var count = 0;
            // Same paging shape as GetWoPage: the rows come back as the return value and the total
            // through the ref count.
            var data = _originBatchesRepository.GetOriginByWo(model, ref count);
            return new PageItem<object>()
            {
                DataList = data,
                Page = model.Page,
                PageSize = model.PageSize,
                Total = count
            };
        }
        #endregion

        #region 属性

        /// <summary>
        /// 获取上料属性分页列表
        /// </summary>
        /// <param name="model"></param>
        /// <returns></returns>
        public PageItem<object> GetIssueAttrPage(GetIssueAttrModel model)
        {
            var count = 0;
            // Issue attribute rows come from the part attribute repository, which fills count in
            // the same way.
            var data = _dfPartAttrRepository.GetIssueAttr(model, ref count);
            return new PageItem<object>()
            {
                DataList = data,
                Page = model.Page,
                PageSize = model.PageSize,
                Total = count
            };
        }

        public PageItem<object> GetChildPage(GetChildModel model)
        {
            var count = 0;
            // Sub-batch rows are paged by the parent batch repository, which also fills count. The
            // model is passed without any check.
            var data = _originBatchesRepository.GetChild(model, ref count);
            return new PageItem<object>()
            {
                DataList = data,
                Page = model.Page,
                PageSize = model.PageSize,
                Total = count
            };
        }

        public PageItem<object> GetMaterialFormulaList(MaterialFormulaModel model)
        {
            var count = 0;
            // Formula rows are paged the same way. The model is not checked before the query.
            var data = _originBatchesRepository.GetMaterialFormulaList(model, ref count);
            return new PageItem<object>()
            {
                DataList = data,
                Page = model.Page,
                PageSize = model.PageSize,
                Total = count
            };
        }

        /// <summary>
        /// The checks run in order and only the first failure is reported. An empty string means
        /// the binding was passed on.
        /// </summary>
        public string SetMaterialLotBind(MaterialFormulaModel model)
        {
            if (model.WorkOrder.IsEmpty())
            {
                return "工单号未获得，不允许绑定！";
            }
            if (model.SubBatch.IsEmpty())
            {
                return "子批号未获得，不允许绑定！";
            }
            if (model.AGVCode.IsEmpty())
            {
                return "AGV编码未获得，不允许绑定！";
            }
            //绑定
            _originBatchesRepository.SetMaterialLotBind(model);
            // Nothing here catches exceptions, so a failure inside the repository call propagates
            // to the caller instead of turning into a message.
            return "";
        }

        /// <summary>
        /// Unlike binding, unbinding does not need an AGV code.
        /// </summary>
        public string SetMaterialLotUnBind(MaterialFormulaModel model)
        {
            if (model.WorkOrder.IsEmpty())
            {
                return "工单号未获得，不允许解绑！";
            }
            if (model.SubBatch.IsEmpty())
            {
                return "子批号未获得，不允许解绑！";
            }
            //解绑
            _originBatchesRepository.SetMaterialLotUnBind(model);
            // As with binding, the repository result is not read and its exceptions are not caught
            // here.
            return "";
        }

        public string SetMaterialLotSqNo(List<MaterialFormulaModel> modelList)
        {
            // A null or empty list is refused before the repository is called.
            if (modelList == null || modelList.Count == 0)
            {
                return "未传入调整顺序数据！";
            }
            //调整顺序
            _originBatchesRepository.SetMaterialLotSqNo(modelList);
            // The list is passed whole, in its given order, and no single item is checked before
            // the repository reorders the rows.
            return "";
        }

        /// <summary>
        /// No validation is done here, and the result is always an empty string.
        /// </summary>
        public string SetWorkOrderStatus(MaterialFormulaModel model)
        {
            //工单状态修改
            _originBatchesRepository.SetWorkOrderStatus(model);
            return "";
        }

        public List<object> GetWorkOrderOptions()
        {
            // The option list is returned exactly as the repository builds it.
            return _originBatchesRepository.GetWorkOrderOptions();
        }
        public List<object> GetWorkOrderList(string areaCode, string lineId)
        {
            // Both filters are passed unchanged. A null area or line is not refused here.
            return _originBatchesRepository.GetWorkOrderList(areaCode, lineId);
        }

        /// <summary>
        /// 获取子批的分页列表
        /// </summary>
        /// <param name="model"></param>
        /// <returns></returns>
        public PageItem<object> GetChildAttrPage(GetChildAttrModel model)
        {
            var count = 0;
            var data = _dfPartAttrRepository.GetChildAttr(model, ref count);
            return new PageItem<object>()
            {
                DataList = data,
                Page = model.Page,
                PageSize = model.PageSize,
                Total = count
            };
        }
        #endregion

        #region 母批子批

        public List<object> GetBomPartNbrOption(string workOrder)
        {
            // BOM material options for one work order, read straight from the master part
            // repository. A null or empty work order is not refused here.
            return _masterPartRepository.GetBomPartNbr(workOrder);
        }
        public List<df_part_type> GetPartTypeOption()
        {
            // Part type options come from a repository query of its own for issuing, returned as
            // entity rows rather than plain objects.
            return _partTypeRepository.GetOptionForIssue();
        }

        public List<object> GetUomOption()
        {
            // Unit options are the source rows stored under the MAT_UOM group name.
            return _dfSourceRepository.GetDfSourceListByGroupName("MAT_UOM");
        }

        /// <summary>
        /// Creates a parent batch by hand. A batch number may repeat across work orders but not
        /// within one. Returns an empty string on success or a message otherwise.
        /// </summary>
        public string CreateOrigin(CreateOriginModel model, string user)
        {
            // Stays empty unless the try block throws. Validation, duplicate and insert failures
            // return their own messages directly.
            var result = "";
            #region 数据验证

            // Only the first validation error is reported.
            var validator = new CreateOriginModelValidator();
            // The rules live in CreateOriginModelValidator. Here only whether it passed, and the
            // first error, matter.
            var validationResult = validator.Validate(model);
            if (!validationResult.IsValid)
            {
                return validationResult.Errors[0].ErrorMessage;
            }
            #endregion
            try
            {
                if (_originBatchesRepository.QueryList(it => it.orig_batch_nbr == model.OrigBatchNbr && it.workorder == model.WorkOrder).Any())
                {
                    return Lang.KH2(132505, "此工单母批号已存在，无法创建");
                }
                // A new parent starts fully unallocated. Example: Number 500 gives issue 500,
                // surplus 500, used 0 and damage 0. "USER" sets hand-entered parents apart from
                // those that AutoFeeding creates.
                var insertEntity = new batches_OriginBatches()
                {
                    workorder = model.WorkOrder,
                    part_nbr = model.PartNbr,
                    orig_batch_nbr = model.OrigBatchNbr,
                    part_type = model.PartType,
                    uom = model.Uom,
                    originIssue_qty = model.Number,
                    surplus_qty = model.Number,
                    used_qty = 0,
                    damage_qty = 0,
                    ERP_Flag = "USER",
                    remark = model.Remark,
                    @operator = user,
                    CreateDate = DateTime.Now,
                    gluetype = model.GlueType,
                    supplier_code = model.SupplierCode
                };
                // A failed insert returns before SyncBatchInfo, so the sync in this method only
                // sees parent batches whose insert reported success.
                if (!_originBatchesRepository.Insert(insertEntity))
                {
                    return Lang.KH2(132507, "数据插入失败");
                }
                //同步母批信息
                _customService.SyncBatchInfo(new BatchSyncModel() { MatCode = model.PartNbr, BatchNumber = model.OrigBatchNbr, Count = model.Number });
            }
            catch (Exception ex)
            {
                // The full exception goes to the log and the caller gets only the general message.
                // An exception from SyncBatchInfo also lands here, even though the insert has
                // already run, because no transaction surrounds the two steps.
                _logger.LogError(ex, ex.Message + "--" + ex.StackTrace);
                result = Lang.KH2(130666, "执行异常");
            }

            return result;
        }

        #region 更新母批单子批数量
        public string UpdateOriginNumber(UpdateOriginModel model)
        {
            // Changes the quantity of an existing parent batch, may carry the change on to its
            // sub-batches, then sends the batch on to the sync service. No transaction is opened,
            // so the repository updates here are not grouped together.
            var result = "";
            #region 数据验证

            var validator = new UpdateOriginModelValidator();
            var validationResult = validator.Validate(model);
            if (!validationResult.IsValid)
            {
                return validationResult.Errors[0].ErrorMessage;
            }
            #endregion
            try
            {
                // temp is the success flag of the parent batch quantity update, and both the lot
                // update and the failure return below depend on it.
                var temp = _originBatchesRepository.UpdateNumber(model);
                // UpdateLotNumber runs only when AutoTraceMode is on and UpdateNumber succeeded.
                // The non-short-circuit & still reads both values.
                if (Config.AutoTraceMode & temp)
                {
                    _originBatchesRepository.UpdateLotNumber(model);
                }
                if (!temp)
                {
                    return Lang.KH2(131903, "更新失败");
                }
                //同步母批信息
                var modelData = _originBatchesRepository.QueryList(it => it.orig_batch_nbr == model.OrigBatchNbr && it.workorder == model.WorkOrder).First();
                // The material code comes from the stored row, while the count sent is the
                // requested Number from the model, not a value read back from the database.
                _customService.SyncBatchInfo(new BatchSyncModel() { MatCode = modelData.part_nbr, BatchNumber = model.OrigBatchNbr, Count = model.Number });
            }
            catch (Exception ex)
            {
                _logger.LogError(ex, ex.Message + "--" + ex.StackTrace);
                result = Lang.KH2(130666, "执行异常");
            }
            return result;
        }

        /// <summary>
        /// Adds quantity to an existing sub-batch and takes it from the parent batch. All three
        /// steps share one transaction, and each failure rolls back before returning.
        /// </summary>
        public string UpdateBatchLotQty(UpdateBatchLotQty model)
        {
            string result = "";
            if (model.workorder.IsEmpty())
            {
                return Lang.KH2(132508, "工单不能为空");
            }
            if (model.lotNbr.IsEmpty())
            {
                return Lang.KH2(132508, "子批不能为空");
            }
            // The quantity only has to parse as a double. A null value fails because
            // null?.ToString() is null.
            if (!double.TryParse(model.updateQty?.ToString(),out var dd))
            {
                return Lang.KH2(132508, "数量格式不正确");
            }

            // All three input checks return before the transaction opens, so none of them needs a
            // rollback.
            _unitOfWork.BeginTran();//开启事务
            try
            {
                //先更新母批剩余量
                if (!_originBatchesRepository.CheckRemainingQty(model))
                {
                    // Nothing has been written yet at this point, but the open transaction is
                    // still rolled back so that it does not stay open after the early return.
                    result = Lang.KH2(21294, "子批加量不能超过母批剩余数量");
                    _unitOfWork.RollBackTran();
                    return result;
                }
                // The parent is updated before the sub-batch. Both must succeed or both are rolled
                // back.
                if (!_originBatchesRepository.UpdateOrgBatchQty(model))
                {
                    result = Lang.KH2(21241, "子批加量失败");
                    _unitOfWork.RollBackTran();
                    return result;
                }
                if (!_originBatchesRepository.UpdateBatchQty(model))
                {
                    result = Lang.KH2(21241, "子批加量失败");
                    _unitOfWork.RollBackTran();
                    return result;
                }
                // The commit is reached only when the remaining quantity check and both quantity
                // updates have succeeded.
                _unitOfWork.CommitTran();
            }
            catch (Exception ex)
            {
                _logger.LogError(ex, $"子批加量失败：{ex.Message}--{ex.StackTrace}");
                // Unlike the other methods, the raw exception message is returned to the caller
                // rather than the general error text.
                result = ex.Message;
                _unitOfWork.RollBackTran();
            }
            return result;
        }
        #endregion
        #endregion
        #region 属性管理
        /// <summary>
        /// Saves changed material attributes, each with a log row holding the old and new values,
        /// in one transaction. Returns an empty string on success.
        /// </summary>
        public string SaveAttr(SaveAttrModel model, string user)
        {
            // If every row in the list is unchanged, the transaction opens and commits with no
            // writes, and the result stays empty.
            var result = "";
            // AttrList is read outside the try block, so a null list throws ArgumentNullException
            // to the caller instead of becoming the general error message.
            if (!model.AttrList.Any())
            {
                return Lang.KH2(131646, "没有任何参数");
            }
            try
            {

                // The transaction begins inside try, so an exception from BeginTran itself also
                // reaches the catch block and its rollback.
                _unitOfWork.BeginTran();
                // Each changed attribute writes its log row first and then its current-value row.
                // An unchanged attribute writes neither.
                foreach (var attr in model.AttrList)
                {
                    //属性没有变化信息则不更新
                    if (attr.OldAttrValue == attr.NewAttrValue && attr.OldAttrValueCode == attr.NewAttrValueCode)
                    {
                        // Example: old value 5 with code A and new value 5 with code A is skipped,
                        // while changing only the code to B still writes both rows.
                        continue;
                    }
                    //插入日志
                    var insertLog = new config_mat_attr_log()
                    {
                        part_nbr = attr.PartNbr,
                        part_type = attr.PartType,
                        lot_nbr = attr.LotNbr,
                        attr_code = attr.AttrCode,
                        attr_value = attr.OldAttrValue,
                        attr_valuecode = attr.OldAttrValueCode,
                        attr_value_new = attr.NewAttrValue,
                        attr_valuecode_new = attr.NewAttrValueCode,
                        userid = user,
                        inserttime = DateTime.Now
                    };
                    // The log keeps the old and new value and code, the user and the time, so each
                    // saved change can be traced.
                    if (!_configMatAttrLogRepository.Insert(insertLog))
                    {
                        _unitOfWork.RollBackTran();
                        // The message carries the serialized log row, so the failing input can be
                        // read from the returned text.
                        result = Lang.KH2(132514, "日志插入失败。【{0}】", JsonConvert.SerializeObject(insertLog));
                        break;
                    }

                    // Existence is checked on material and attribute code only, without part type.
                    // The row is updated if found and inserted otherwise.
                    if (_configMatAttrRepository.QueryList(it => it.part_nbr == attr.PartNbr && it.attr_code == attr.AttrCode).Any())
                    {
                        // Only the new value and code go into the update entity. Which columns
                        // update writes and how it finds the row is decided by the repository.
                        var updateEntity = new config_mat_attr()
                        {
                            part_nbr = attr.PartNbr,
                            attr_code = attr.AttrCode,
                            part_type = attr.PartType,
                            attr_value = attr.NewAttrValue,
                            attr_valuecode = attr.NewAttrValueCode
                        };
                        if (!_configMatAttrRepository.update(updateEntity))
                        {
                            _unitOfWork.RollBackTran();
                            result = Lang.KH2(132515, "数据更新失败。【{0}】", JsonConvert.SerializeObject(updateEntity));
                            break;
                        }
                    }
                    else
                    {
                        // A fresh row is built when the material has no row for this attribute
                        // code yet.
                        var insertEntity = new config_mat_attr()
                        {
                            part_nbr = attr.PartNbr,
                            part_type = attr.PartType,
                            attr_code = attr.AttrCode,
                            attr_value = attr.NewAttrValue,
                            attr_valuecode = attr.NewAttrValueCode
                        };
                        if (!_configMatAttrRepository.Insert(insertEntity))
                        {
                            _unitOfWork.RollBackTran();
                            result = Lang.KH2(130397, "数据新增失败【{0}】", JsonConvert.SerializeObject(insertEntity));
                            break;
                        }
                    }
                }
                _unitOfWork.CommitTran();
            }
            catch (Exception ex)
            {
                _unitOfWork.RollBackTran();
                // The exception and its stack trace are logged before the general message is
                // returned.
                _logger.LogError(ex, ex.Message + "--" + ex.StackTrace);
                result = Lang.KH2(130666, "执行异常");
            }

            return result;
        }

        /// <summary>
        /// Like SaveAttr, except that CELL attributes are kept per sub-batch in the cell tables and
        /// all other types are kept per material.
        /// </summary>
        public string SaveChildAttr(SaveAttrModel model, string user)
        {
            var result = "";
            if (!model.AttrList.Any())
            {
                return Lang.KH2(132506, "没有任何参数");
            }
            try
            {

                // Same transaction and skip rules as SaveAttr. The part type chooses which log and
                // attribute tables a row goes to.
                _unitOfWork.BeginTran();
                foreach (var attr in model.AttrList)
                {
                    //属性没有变化信息则不更新
                    if (attr.OldAttrValue == attr.NewAttrValue && attr.OldAttrValueCode == attr.NewAttrValueCode)
                    {
                        continue;
                    }

                    // CELL rows are keyed by lot number. For other types the lot number only
                    // reaches the log.
                    if (attr.PartType == "CELL")
                    {
                        //插入日志
                        var cellAttrLog = new config_mat_cell_attr_log()
                        {
                            part_nbr = attr.PartNbr,
                            attr_code = attr.AttrCode,
                            lot_nbr = attr.LotNbr,
                            attr_value = attr.OldAttrValue,
                            attr_valuecode = attr.OldAttrValueCode,
                            attr_value_new = attr.NewAttrValue,
                            attr_valuecode_new = attr.NewAttrValueCode,
                            userid = user,
                            inserttime = DateTime.Now
                        };
                        // The cell log row is built without a part type, unlike the material log
                        // row in the other branch.
                        if (!_configMatCellAttrLogRepository.Insert(cellAttrLog))
                        {
                            _unitOfWork.RollBackTran();
                            // The serialized cell log row is put into the message so the failing
                            // input is visible.
                            result = Lang.KH2(130532, "电池日志插入失败。【{0}】", JsonConvert.SerializeObject(cellAttrLog));
                            break;
                        }
                        // The cell row is matched on lot number and attribute code, regardless of
                        // material.
                        if (_configMatCellAttrRepository.QueryList(it => it.lot_nbr == attr.LotNbr && it.attr_code == attr.AttrCode).Any())
                        {
                            //子批号是唯一的
                            var updatecEntity = new config_mat_cell_attr()
                            {
                                lot_nbr = attr.LotNbr,
                                part_nbr = attr.PartNbr,
                                attr_code = attr.AttrCode,
                                attr_value = attr.NewAttrValue,
                                attr_valuecode = attr.NewAttrValueCode
                            };
                            // UpdateSingle gets the lot number, material, code and new values. The
                            // lookup above only chooses between update and insert.
                            if (!_configMatCellAttrRepository.UpdateSingle(updatecEntity))
                            {
                                _unitOfWork.RollBackTran();
                                result = Lang.KH2(131652, "电池数据更新失败【{0}】", JsonConvert.SerializeObject(updatecEntity));
                                break;
                            }
                        }
                        else
                        {
                            // The insert carries the lot number, so each sub-batch ends up with
                            // its own row for each attribute code.
                            var insertcEntity = new config_mat_cell_attr()
                            {
                                part_nbr = attr.PartNbr,
                                lot_nbr = attr.LotNbr,
                                attr_code = attr.AttrCode,
                                attr_value = attr.NewAttrValue,
                                attr_valuecode = attr.NewAttrValueCode
                            };
                            if (!_configMatCellAttrRepository.Insert(insertcEntity))
                            {
                                _unitOfWork.RollBackTran();
                                result = Lang.KH2(131653, "电池数据新增失败【{0}】", JsonConvert.SerializeObject(insertcEntity));
                                break;
                            }
                        }
                    }
                    else
                    {
                        //插入日志
                        var insertLog = new config_mat_attr_log()
                        {
                            part_nbr = attr.PartNbr,
                            part_type = attr.PartType,
                            lot_nbr = attr.LotNbr,
                            attr_code = attr.AttrCode,
                            attr_value = attr.OldAttrValue,
                            attr_valuecode = attr.OldAttrValueCode,
                            attr_value_new = attr.NewAttrValue,
                            attr_valuecode_new = attr.NewAttrValueCode,
                            userid = user,
                            inserttime = DateTime.Now
                        };
                        // For other part types the lot number still goes into the log row, but the
                        // attribute row written below is the one held for the whole material.
                        if (!_configMatAttrLogRepository.Insert(insertLog))
                        {
                            _unitOfWork.RollBackTran();
                            result = Lang.KH2(131647, "日志插入失败【{0}】", JsonConvert.SerializeObject(insertLog));
                            break;
                        }
                        // Existence uses material and attribute code only, the same rule as
                        // SaveAttr, so one row per material and code is kept whichever sub-batch
                        // the change came from.
                        if (_configMatAttrRepository.QueryList(it => it.part_nbr == attr.PartNbr && it.attr_code == attr.AttrCode).Any())
                        {
                            var updateEntity = new config_mat_attr()
                            {
                                part_nbr = attr.PartNbr,
                                attr_code = attr.AttrCode,
                                part_type = attr.PartType,
                                attr_value = attr.NewAttrValue,
                                attr_valuecode = attr.NewAttrValueCode
                            };
                            // This branch calls UpdateSingle where SaveAttr calls update for an
                            // entity of the same shape.
                            if (!_configMatAttrRepository.UpdateSingle(updateEntity))
                            {
                                _unitOfWork.RollBackTran();
                                result = Lang.KH2(131648, "数据更新失败【{0}】", JsonConvert.SerializeObject(updateEntity));
                                break;
                            }
                        }
                        else
                        {
                            var insertEntity = new config_mat_attr()
                            {
                                part_nbr = attr.PartNbr,
                                part_type = attr.PartType,
                                attr_code = attr.AttrCode,
                                attr_value = attr.NewAttrValue,
                                attr_valuecode = attr.NewAttrValueCode
                            };
                            if (!_configMatAttrRepository.Insert(insertEntity))
                            {
                                _unitOfWork.RollBackTran();
                                result = Lang.KH2(131649, "数据新增失败【{0}】", JsonConvert.SerializeObject(insertEntity));
                                break;
                            }
                        }
                    }
                }
                // Reached after the loop finishes or breaks. Each failure inside the loop has
                // already called RollBackTran before breaking.
                _unitOfWork.CommitTran();
            }
            catch (Exception ex)
            {
                // An exception rolls the transaction back before it is logged, and the caller gets
                // only the general message.
                _unitOfWork.RollBackTran();
                _logger.LogError(ex, ex.Message + "--" + ex.StackTrace);
                result = Lang.KH2(130666, "执行异常");
            }

            return result;
        }

        /// <summary>
        /// Bulk import of sub-batch attributes. Only CELL rows are imported and other part types
        /// are left out. Every lot must already exist as a sub-batch. An existing lot and attribute
        /// pair is deleted and written again, not updated.
        /// </summary>
        public string ImportChildAttr(SaveAttrModel model, string user)
        {
            var result = "";
            // Collects one delete statement for each imported lot and attribute pair that already
            // has a row, so they can run as a single text ahead of the inserts.
            StringBuilder deleteSqlStr = new StringBuilder();
            if (!model.AttrList.Any())
            {
                return Lang.KH2(132506, "没有任何参数");
            }
            // Log and attribute rows are only gathered in memory while the rows are checked.
            // Nothing is written until every row has passed.
            var attrloglist = new List<config_mat_cell_attr_log>();
            var attrlist = new List<config_mat_cell_attr>();
            // Builds the body of an IN list. For lots A and B'1 the result is A','B''1, which the
            // surrounding quotes turn into ('A','B''1').
            var lotbrarr = string.Join("','", model.AttrList.Select(s => SqlText(s.LotNbr)));
            // Lists which of the imported lots exist as sub-batches. DISTINCT keeps one row per
            // lot even when a lot appears in many import rows.
            var strlotnbr = $@"select distinct lot_nbr from mes_main.dbo.pack_material_lot where lot_nbr in ('{lotbrarr}')";
            // Loads the current cell attribute rows for all imported lots at once, so each import
            // row can be matched in memory instead of with its own query.
            var  getcurrentcellattrSql = $"select * from mes_main.dbo.config_mat_cell_attr where lot_nbr in ('{lotbrarr}')";
			
			// Both reads run through the cell attribute repository's generic Query, mapped to
			// config_mat_cell_attr here and to pack_material_lot on the next line.
			var currentattrlotlist = _configMatCellAttrRepository.Query<config_mat_cell_attr>(getcurrentcellattrSql).ToList();
			var packmaterialLotnbr = _configMatCellAttrRepository.Query<pack_material_lot>(strlotnbr).ToList();
            // If none of the imported lots exists, the whole import is refused.
            if (packmaterialLotnbr.Count == 0)
            {
                return "子批不存在,请先分批再导入属性";
            };
            // The branch depends on whether any imported lot already has attribute rows. Only this
            // branch can add delete statements.
            if (currentattrlotlist.Count != 0)
                {
                    foreach (var item in model.AttrList)
                    {
                        if (packmaterialLotnbr.Count != 0)
                        {
                            // A single unknown lot returns before any write, because all deletes
                            // and inserts only happen after the loops.
                            if (packmaterialLotnbr.Find(s => s.lot_nbr == item.LotNbr).IsNull())
                            {
                                // Example: lots A and B are imported and only A exists. B produces
                                // this message and the method ends before any delete or insert
                                // runs.
                                return "子批" + item.LotNbr + "不存在,请先分批再导入属性";
                            }
                        }

                        // Rows of any other part type pass the lot check but add nothing to either
                        // list.
                        if (item.PartType == "CELL")
                        {
                            // FirstOrDefault is enough here because the delete it leads to is
                            // keyed on lot and code, not on this one row.
                            var deleteattr = currentattrlotlist.Where(x => x.lot_nbr == item.LotNbr && x.attr_code == item.AttrCode).FirstOrDefault();
                            if (deleteattr != null)
                            {
                                // This deletes every row for the lot and attribute code, not only
                                // the row found in memory, so the reinsert leaves exactly one row.
                                deleteSqlStr.Append($"delete config_mat_cell_attr where lot_nbr = '{SqlText(deleteattr.lot_nbr)}' and attr_code = '{SqlText(deleteattr.attr_code)}';");
                            }
                            // The new row takes the imported value and code for this lot, and the
                            // bulk copy later adds it as a new row.
                            config_mat_cell_attr updateEntitytmp = new config_mat_cell_attr()
                            {
                                part_nbr = item.PartNbr,
                                lot_nbr = item.LotNbr,
                                attr_code = item.AttrCode,
                                attr_value = item.NewAttrValue,
                                attr_valuecode = item.NewAttrValueCode
                            };
                            // The log keeps the old value sent in the import next to the new one,
                            // with the importing user and the time.
                            config_mat_cell_attr_log cellAttrLog = new config_mat_cell_attr_log()
                            {
                                part_nbr = item.PartNbr,
                                attr_code = item.AttrCode,
                                lot_nbr = item.LotNbr,
                                attr_value = item.OldAttrValue,
                                attr_valuecode = item.OldAttrValueCode,
                                attr_value_new = item.NewAttrValue,
                                attr_valuecode_new = item.NewAttrValueCode,
                                userid = user,
                                inserttime = DateTime.Now
                            };
                            attrloglist.Add(cellAttrLog);
                            attrlist.Add(updateEntitytmp);
                        }
                    }
            }
        else
            {
            // With no current attribute rows for any imported lot, nothing needs deleting and
            // every CELL row is simply added.
            foreach (var item in model.AttrList)
                {
                    // Same lot existence check as the other branch. One unknown lot ends the
                    // import before anything is written.
                    if (packmaterialLotnbr.Find(s => s.lot_nbr == item.LotNbr).IsNull())
                    {
                        return "子批" + item.LotNbr + "不存在,请先分批再导入属性";
                    }
                    if (item.PartType == "CELL")
                    {
                        config_mat_cell_attr updateEntity = new config_mat_cell_attr()
                        {
                            part_nbr = item.PartNbr,
                            lot_nbr = item.LotNbr,
                            attr_code = item.AttrCode,
                            attr_value = item.NewAttrValue,
                            attr_valuecode = item.NewAttrValueCode
                        };
                        config_mat_cell_attr_log cellAttrLog = new config_mat_cell_attr_log()
                        {
                            part_nbr = item.PartNbr,
                            attr_code = item.AttrCode,
                            lot_nbr = item.LotNbr,
                            attr_value = item.OldAttrValue,
                            attr_valuecode = item.OldAttrValueCode,
                            attr_value_new = item.NewAttrValue,
                            attr_valuecode_new = item.NewAttrValueCode,
                            userid = user,
                            inserttime = DateTime.Now
                        };
                        attrloglist.Add(cellAttrLog);
                        attrlist.Add(updateEntity);
                    }
                }
            }
            // Runs on its own MesMain connection rather than through the unit of work. The deletes
            // run before the bulk copies so the fresh rows are not removed.
            using (var mesMainSql = Config.MesMain())
            {
                var sqldeleteText = deleteSqlStr.ToString();
                // The delete text and both bulk copies run inside one InTran call on this
                // connection, deletes first.
                One.Extensions.InTran(mesMainSql, () =>
                {
                    if (sqldeleteText.NotEmpty())
                    {
                        mesMainSql.Execute(sqldeleteText);
                    }
                
                    // Log rows are copied before the attribute rows.
                    One.Extensions.BulkCopy(mesMainSql, attrloglist);
                    One.Extensions.BulkCopy(mesMainSql, attrlist);
                });
            }
            // result is never assigned in this method, so every return that reaches this point is
            // an empty string.
            _logger.LogInformation("导入成功");
            return result;
        }

        /// <summary>
        /// Bulk import of material-level attributes. Rows with an unknown material, or an attribute
        /// code not defined for the material's part type, are skipped and their messages are added
        /// to the result. Valid rows are still saved, so a non-empty result does not mean nothing
        /// was written.
        /// </summary>
        public string ImportMaterialAttr(SaveMaterialAttrModel model, string user)
        {
            var result = "";
            // Collects a delete for each material, part type and code row that already exists, so
            // the import replaces those rows rather than updating them.
            StringBuilder deleteSqlStr = new StringBuilder();
            if (!model.AttrList.Any())
            {
                return Lang.KH2(132506, "没有任何参数");
            }
            // Rows to add and their logs are gathered first and written together after the loop.
            var insertattrlist = new List<config_mat_attr>();
            var attrloglist = new List<config_mat_attr_log>();
            // Same quoted IN list as in ImportChildAttr, built here from the material codes.
            var partarr = string.Join("','", model.AttrList.Select(s => SqlText(s.PartNbr)));
            // Only active attribute definitions allow a code to be imported.
            string strsql2 = $"SELECT * FROM [mes_level4_iface].[dbo].[df_part_attr] WHERE active_flag = '1'";
            // The whole config_mat_attr table is loaded once and checked in memory for each row.
            string strsql3 = $"SELECT * FROM [mes_main].[dbo].[config_mat_attr]";
            // Only master parts whose type is neither MODULE nor BOMID are looked up, so a
            // material that exists only under those types is reported as unknown. DISTINCT *
            // removes only rows that are identical in every column.
            string strsql4 = $"select distinct * from mes_level4_iface.dbo.master_part where bom_part_nbr in ('{partarr}') and (part_type !='MODULE' and part_type !='BOMID')";
            // The three reads load everything the checks need before the loop, so no query runs
            // for each import row.
            var dfpaartattr = _dfPartAttrRepository.Query<df_part_attr>(strsql2).ToArray();
            // The current attribute rows are read through the log repository's generic Query and
            // mapped into config_mat_attr.
            var configmatattrlist = _configMatAttrLogRepository.Query<config_mat_attr>(strsql3).ToArray();
            var partsingleall = _dfPartAttrRepository.Query<master_part>(strsql4).ToArray();
            if (partsingleall != null)
            {
                // Each import row is judged on its own. An unknown material or code adds a message
                // and skips that row, and the loop goes on with the next one.
                foreach (var item in model.AttrList)
                {
                    // When a material code matches more than one master row, only the first one
                    // returned is used, and its part type decides the checks below.
                    var partsingale = partsingleall.Where(x => x.bom_part_nbr == item.PartNbr).FirstOrDefault();
                    if (partsingale != null)
                    {
                        // The attribute code must be defined for the part type of the material's
                        // master record, not the part type in the import row.
                        if (dfpaartattr.Where(x => x.part_type == partsingale.part_type && x.attr_code == item.AttrCode).ToList().Count > 0)
                        {
                            // Material number and part type come from the master record, and value
                            // and code come from the import row.
                            config_mat_attr updateEntitytmp = new config_mat_attr()
                            {
                                part_nbr = partsingale.bom_part_nbr,
                                part_type = partsingale.part_type,
                                attr_code = item.AttrCode,
                                attr_value = item.AttrValue,
                                attr_valuecode = item.AttrValueCode
                            };
                            // An existing row is matched on material, part type and code and
                            // deleted before the new row is inserted. Both branches insert the
                            // same entity.
                            if (configmatattrlist.Where(x => x.part_nbr == partsingale.bom_part_nbr && x.attr_code == item.AttrCode&& x.part_type== partsingale.part_type).ToList().Count > 0)
                            {

                                // The delete is keyed on material, part type and code, the same
                                // three fields as the in-memory match above.
                                deleteSqlStr.Append($"delete config_mat_attr where part_nbr = '{SqlText(item.PartNbr)}' and part_type='{SqlText(partsingale.part_type)}' and attr_code = '{SqlText(item.AttrCode)}';");
                                insertattrlist.Add(updateEntitytmp);
                            }
                            else
                            {
                                insertattrlist.Add(updateEntitytmp);
                            }
                            // The import has no previous value, so both the old and new log fields
                            // hold the imported value. lot_nbr is empty because these attributes
                            // belong to the material, not to a sub-batch.
                            config_mat_attr_log insertLog = new config_mat_attr_log()
                            {
                                part_nbr = partsingale.bom_part_nbr,
                                part_type = partsingale.part_type,
                                attr_code = item.AttrCode,
                                attr_value = item.AttrValue,
                                attr_valuecode = item.AttrValueCode,
                                attr_value_new = item.AttrValue,
                                attr_valuecode_new = item.AttrValueCode,
                                userid = user,
                                inserttime = DateTime.Now,
                                lot_nbr = ""
                            };
                            attrloglist.Add(insertLog);
                        }
                        else
                        {
                            // Messages build up one after another, each ending with a semicolon.
                            // For example, one unknown code and one unknown material give two
                            // sentences in one result.
                            result = result + "物料编码:【" + item.PartNbr + "】的物料属性代码:【" + item.AttrCode + "】不存在,请去物料属性管理页面维护;";
                        }
                    }
                    else
                    {
                        // Rows whose material has no master record are skipped with their own
                        // message.
                        result = result + "物料编码:【" + item.PartNbr + "】不存在请先添加物料;";
                    }
                }
                // Runs even when every row was skipped, in which case the bulk copies get empty
                // lists.
                using (var mesMainSql = Config.MesMain())
                {
                    var sqldeleteText = deleteSqlStr.ToString();
                    One.Extensions.InTran(mesMainSql, () =>
                    {
                        if (sqldeleteText.NotEmpty())
                        {
                            // The delete text is logged before it runs, so the exact statements
                            // are on record.
                            _logger.LogInformation("物料属性删除sql:" + sqldeleteText);
                            mesMainSql.Execute(sqldeleteText);
                        }
                        // Attribute rows are copied before their logs, the reverse of the order
                        // used in ImportChildAttr.
                        One.Extensions.BulkCopy(mesMainSql, insertattrlist);
                        One.Extensions.BulkCopy(mesMainSql, attrloglist);
                    });
                }
                _logger.LogInformation("导入成功");
                // The result is empty only when every row was valid. Otherwise it lists the
                // skipped rows while the valid ones are already saved.
                return result;
            }
            else
            {
                return "导入物料编码都不存在请检查导入数据";
            }           

        }

        public List<object> GetAllSupplier()
        {
            // The supplier list is returned exactly as the repository builds it.
            return _masterSupplierRepository.GetAllSupplierList();
        }
        /// <summary>
        /// 分批
        /// </summary>
        /// <param name="item"></param>
        /// <param name="user"></param>
        private void AddPartial(PartialModel item, string user)
        {
            // Unlike the public methods, failures here are thrown as exceptions rather than
            // returned. The method opens no transaction, so writes made before a later throw are
            // undone only if a transaction is open around the call.
            if (item == null)
            {
                throw new ArgumentNullException(nameof(item));
            }

            // The first validation error becomes the exception message.
            var validator = new PartialModelValidator();
            var validationResult = validator.Validate(item);
            if (!validationResult.IsValid)
            {
                throw new Exception(validationResult.Errors[0].ErrorMessage);
            }
            // The number is upper-cased before the duplicate check so that the check and the
            // insert use the same form, for example ab12 becoming AB12.
            item.LotNbr = item.LotNbr.ToUpper();
            #region 分批前检查


            // 检查子批是否存在
            if (_packMaterialLotRepository.QueryList(it => it.lot_nbr == item.LotNbr).Any())
            {
                // Sub-batch numbers are checked across all work orders, so a number already used
                // under any work order is refused.
                throw new Exception(Lang.KH2(132517, "子批号【" + item.LotNbr + "】已存在，无法新增。"));
            }

            // 检查母批是否存在
            var origBatch = _originBatchesRepository.QuerySingle(x => x.workorder == item.WorkOrder && x.orig_batch_nbr == item.ErpPartLot);
            // The parent has to exist under the same work order. The batch number alone is not
            // enough.
            if (origBatch == null)
            {
                throw new Exception("母批【" + item.ErpPartLot + "】不存在。");
            }

            // 检查母批剩余数量是否足够
            if (origBatch.surplus_qty < 0)
            {
                // A negative surplus is refused on its own, before the comparison with the
                // requested quantity.
                throw new Exception("母批【" + item.ErpPartLot + "】余量不足，无法分批。");
            }
            // Example: with surplus 80, a sub-batch of 80 passes and one of 100 is refused.
            if (origBatch.surplus_qty < item.LotQty)
            {
                throw new Exception("母批【" + item.ErpPartLot + "】余量不足，无法分批。");
            }
            #endregion
            // 同步属性
            var attrList = _configMatAttrRepository.QueryList(s => s.part_nbr == item.BomPartNbr && s.part_type == "CELL");
            // Attributes are split into per-sub-batch cell rows and material-level rows by part
            // type.
            var attrCellList = new List<config_mat_cell_attr>();
            // Holds material-level copies for attributes that are not kept per sub-batch.
            var attrNoCellList = new List<config_mat_attr>();
            // Each attribute row of the material is copied, so the sub-batch gets its own rows
            // instead of sharing the material's.
            foreach (var attr in attrList)
            {
                if (attr.part_type == "CELL")
                {
                    // The cell copy is keyed to the new sub-batch number, and its value and code
                    // come from the material row.
                    attrCellList.Add(new config_mat_cell_attr()
                    {
                        lot_nbr = item.LotNbr,
                        part_nbr = attr.part_nbr,
                        attr_code = attr.attr_code,
                        attr_value = attr.attr_value,
                        attr_valuecode = attr.attr_valuecode
                    });
                }
                else
                {
                    attrNoCellList.Add(new config_mat_attr()
                    {
                        part_nbr = attr.part_nbr,
                        attr_code = attr.attr_code,
                        attr_value = attr.attr_value,
                        attr_valuecode = attr.attr_valuecode
                    });
                }
            }
            // Empty lists are skipped, so AddList is only called when there are rows to add.
            if (attrCellList.Count > 0)
            {
                if (!_configMatCellAttrRepository.AddList(attrCellList))
                {
                    throw new Exception(Lang.KH2(132518, "子批【" + item.LotNbr + "】属性同步失败。"));
                }
            }

            if (attrNoCellList.Count > 0)
            {
                if (!_configMatAttrRepository.AddList(attrNoCellList))
                {
                    throw new Exception(Lang.KH2(132518, "子批【" + item.LotNbr + "】属性同步失败。"));
                }
            }

            // 插入子批
            var packMaterialLot = new pack_material_lot()
            {
                lot_nbr = item.LotNbr,
                lot_qty = item.LotQty,
                create_date = DateTime.Now,
                part_nbr = item.BomPartNbr,
                supplier_code = item.SupplierCode,
                supplier_lot = item.SupplierLot,
                orig_batch_nbr = item.ErpPartLot,
                workorder = item.WorkOrder,
                schedule_nbr = "N/A",
                wks_id = item.WksId,
                uom = item.Uom,
                lot_qty_remaining = item.LotQty,
                serial_requirement = item.SerialRequirement,
                @operator = user,
                mark = item.LotMark,
                gluetype = item.GlueType
            };
            // The sub-batch starts with its whole quantity remaining, and its parent, work order
            // and supplier come from the request.
            if (!_packMaterialLotRepository.Insert(packMaterialLot))
            {
                throw new Exception(Lang.KH2(132519, "子批【" + item.LotNbr + "】插入失败。"));
            }

            // 更新母批
            if (!_originBatchesRepository.UpdateNumber(item.ErpPartLot, item.LotQty, item.WorkOrder, item.BomPartNbr))
            {
                // The parent update runs last, after the attribute rows and the sub-batch have
                // been inserted.
                throw new Exception(Lang.KH2(132520, "更新母批【" + item.ErpPartLot + "】失败。"));
            }
        }

        /// <summary>
        /// 合批
        /// </summary>
        /// <param name="model"></param>
        /// <param name="user"></param>
        /// <returns></returns>
        public string Union(UnionModel model, string user)
        {
            // Stays empty unless an exception is caught. Each checked failure returns its own
            // message after rolling back.
            var result = "";
            #region 数据校验
            // The validator runs first. An empty source list is refused before the transaction
            // opens.
            var validator = new UnionModelValidator();
            var validationResult = validator.Validate(model);
            if (!validationResult.IsValid)
            {
                return validationResult.Errors[0].ErrorMessage;
            }
            if (!model.FromBatchList.Any())
            {
                return Lang.KH2(132521, "没有选提供数量的批次号");
            }
            #endregion
            try
            {
                // One transaction covers the log rows, the zeroed sources and the target update,
                // so a merge either completes or leaves every quantity as it was.
                _unitOfWork.BeginTran();

                // The receiving sub-batch has to exist under the same work order as the sources.
                var packMaterialLotToBatch = _packMaterialLotRepository.QuerySingle(it => it.lot_nbr == model.ToBatch && it.workorder == model.WorkOrder);
                if (packMaterialLotToBatch == null)
                {
                    _unitOfWork.RollBackTran();
                    return Lang.KH2(20836, "子批【{0}】不存在", model.ToBatch);
                }

                // Running total, as a decimal, of the quantity moved into the target.
                decimal batchQty = 0;
                foreach (var item in model.FromBatchList)
                {
                    // Each source has to exist under the same work order. The first missing one
                    // rolls back and ends the merge.
                    var packMaterialLot = _packMaterialLotRepository.QuerySingle(it => it.lot_nbr == item && it.workorder == model.WorkOrder);
                    if (packMaterialLot == null)
                    {
                        _unitOfWork.RollBackTran();
                        return Lang.KH2(20836, "子批【{0}】不存在", item);
                    }

                    // Material numbers must match. The message names both sub-batches and both
                    // material numbers, source first.
                    if (packMaterialLotToBatch.part_nbr != packMaterialLot.part_nbr)
                    {
                        _unitOfWork.RollBackTran();
                        return Lang.KH2(132524, "提供数量的子批【{0}】与接受数量的子批【{1}】物料编号不同。【{2}】-【{3}】", item, model.ToBatch, packMaterialLot.part_nbr, packMaterialLotToBatch.part_nbr);
                    }

                    // The log is written before the source is zeroed, so it records the quantity
                    // that was moved.
                    var log = new MergeLot_Log
                    {
                        Username = user,
                        Create_Date = DateTime.Now,
                        Main_Batch = item,
                        Passive_Batch = model.ToBatch,
                        Lot_Qty = packMaterialLot.lot_qty_remaining.ToString(),
                        WorkOrder = model.WorkOrder
                    };
                    // MergeLot_Log stores the moved quantity as text in Lot_Qty, together with the
                    // source, the target, the user and the work order.
                    if (!_mergeLotLogRepository.Insert(log))
                    {
                        _unitOfWork.RollBackTran();
                        return Lang.KH2(132525, "插入日志失败。【{0}】", JsonConvert.SerializeObject(log));
                    }
                    // A null remaining quantity counts as zero. Example: sources with 30 and 20
                    // remaining give batchQty 50, which is passed to Update for the target.
                    batchQty += packMaterialLot.lot_qty_remaining.HasValue ? packMaterialLot.lot_qty_remaining.Value : 0;
                    // This only changes the object in memory. The stored value changes through
                    // UpdateOrLot below.
                    packMaterialLot.lot_qty_remaining = 0;
                    // Each source's remaining quantity is set to 0 inside the loop. A later
                    // failure rolls back these changes together with the earlier ones.
                    if (!_packMaterialLotRepository.UpdateOrLot(0, packMaterialLot.lot_nbr, model.WorkOrder))
                    {
                        _unitOfWork.RollBackTran();
                        return Lang.KH2(132526, "合并批次数量修改失败。【{0}】", JsonConvert.SerializeObject(packMaterialLot));
                    }
                }

                // Runs once after all sources have been zeroed, with the summed quantity and the
                // target's lot and work order.
                if (!_packMaterialLotRepository.Update(batchQty, model.ToBatch, model.WorkOrder))
                {
                    _unitOfWork.RollBackTran();
                    return Lang.KH2(132527, "总量更新失败");
                }
                // The commit is reached only when every log row, every source update and the
                // target update have succeeded.
                _unitOfWork.CommitTran();
            }
            catch (Exception ex)
            {
                _unitOfWork.RollBackTran();
                _logger.LogError(ex, ex.Message + "--" + ex.StackTrace);
                result = Lang.KH2(130666, "执行异常");
            }

            return result;
        }
        #endregion

        #region 损坏、隐藏、删除、绑定

        /// <summary>
        /// 根据子批号获取物料数据
        /// </summary>
        /// <param name="lotNbr"></param>
        public object GetMaterialLotByLotNbr(string lotNbr,string workorder)
        {
            // A missing lot number or work order gives null rather than a message, so callers
            // cannot tell it apart from a lookup that found nothing.
            if (string.IsNullOrEmpty(lotNbr))
            {
                return null;
            }
            if (string.IsNullOrEmpty(workorder))
            {
                return null;
            }
            // The lookup is keyed on both lot number and work order, because the same lot number
            // can appear under different work orders.
            return _packMaterialLotRepository.GetMaterialLotByLotNbr(lotNbr, workorder);
        }

        /// <summary>
        /// 根据子批号损坏
        /// </summary>
        /// <param name="lotNbr"></param>
        /// <param name="user"></param>
        public string DestroyByLotNbr(string lotNbr, string user,string workorder)
        {
            string result = "";
            if (string.IsNullOrEmpty(lotNbr))
            {
                return Lang.KH2(132528, "请选择需要损坏的子批号");
            }
            try
            {
                // The transaction covers the sub-batch change, the parent's damage total and the
                // rollback record together.
                _unitOfWork.BeginTran();

                // A binding row for this lot and work order blocks damage.
                if (_wksComponentRepository.QuerySingle(s => s.lot_nbr == lotNbr && s.workorder == workorder) != null) {
                    return Lang.KH2(130251, "【子批【{0}】】已绑定不能损坏", lotNbr); 
                }

                // The row is read before DestroyByLotNbr changes it. Both the damage amount and
                // the rollback record therefore use the values as they were before.
                var data = _packMaterialLotRepository.QuerySingle(it => it.lot_nbr == lotNbr && it.workorder == workorder);
                // A sub-batch that does not exist under this work order is reported instead of
                // being damaged.
                if (data == null)
                {
                    _unitOfWork.RollBackTran();
                    return Lang.KH2(132529, "【子批【{0}】】数据不存在", lotNbr);
                }
                // The sub-batch change is done by the repository. Its failure rolls back before
                // the parent is touched.
                if (!_packMaterialLotRepository.DestroyByLotNbr(lotNbr, workorder))
                {
                    _unitOfWork.RollBackTran();
                    return Lang.KH2(130252, "【子批【{0}】】损坏失败", lotNbr);
                }
                // Example: 40 remaining on a parent with damage_qty 5 gives 45. No affected row
                // means the parent is missing, and everything is rolled back.
                string sql = $"update [dbo].[batches_OriginBatches]  SET damage_qty=damage_qty+{data.lot_qty_remaining}  WHERE workorder = '{SqlText(data.workorder)}' and orig_batch_nbr = '{SqlText(data.orig_batch_nbr)}'";
                if (_originBatchesRepository.ExecuteSql(sql) < 1)
                {
                    _unitOfWork.RollBackTran();
                    return Lang.KH2(130252, "【子批【{0}】】损坏失败", lotNbr);
                }

                // OperateParam keeps the full row as JSON so the change can be traced and undone.
                var record = new RollbackRecord
                {
                    ProcessId = "",
                    OperateMethod = "api/materialIssue/destroyByLotNbr",
                    OperateUser = user,
                    CreateTime = DateTime.Now,
                    OperateTable = "pack_material_lot",
                    OperateParam = Newtonsoft.Json.JsonConvert.SerializeObject(data),
                    OperateCount = 1
                };
                // If the rollback record cannot be stored, the damage and the parent update are
                // rolled back too, so a damage is never committed without its record.
                if (!_rollbackRecordRepository.AddSingleBool(record))
                {
                    _unitOfWork.RollBackTran();
                    return Lang.KH2(132532, "【子批【{0}】】损坏日志记录失败", lotNbr);
                }
                // Committed only after the sub-batch, the parent and the record have all been
                // written.
                _unitOfWork.CommitTran();
            }
            catch (Exception ex)
            {
                _unitOfWork.RollBackTran();
                _logger.LogError(ex, ex.Message + "--" + ex.StackTrace);
                result = Lang.KH2(130666, "执行异常");
            }
            return result;
        }
        #region 隐藏母批子批

        /// <summary>
        /// Hiding only sets is_show to 1 and runs outside any transaction. No affected row means
        /// the sub-batch was not found under that work order.
        /// </summary>
        public string HideLotNbr(string lotNbr, string user, string workorder)
        {
            string result = "";
            if (string.IsNullOrEmpty(lotNbr))
            {
                return Lang.KH2(132539, "请选择需要隐藏的子批号");
            }
            // A null work order is written as an empty literal, so the update then matches only
            // rows whose work order is empty.
            string strsql = $"update pack_material_lot set is_show = 1  where lot_nbr='{SqlText(lotNbr)}' and workorder='{SqlText(workorder)}'";
            if (_packMaterialLotRepository.ExecuteSql(strsql) < 1)
            {
                return Lang.KH2(130256, "【子批【{0}】】隐藏失败", lotNbr);
            };
            return result;

        }

        #endregion

        /// <summary>
        /// 根据子批号删除物料数据
        /// </summary>
        /// <param name="lotNbr"></param>
        /// <param name="user"></param>
        public string DeleteLotNbr(string lotNbr, string user,string workorder)
        {
            string result = "";
            if (string.IsNullOrEmpty(lotNbr))
            {
                return Lang.KH2(132528, "请选择需要损坏的子批号");
            }
            try
            {
                // One transaction groups the parent's returned quantity, the deletes and the
                // rollback record.
                _unitOfWork.BeginTran();

                // A station binding row for this lot and work order blocks deletion.
                if (_wksComponentRepository.QuerySingle(s => s.lot_nbr == lotNbr && s.workorder == workorder) != null)
                {
                    return Lang.KH2(130251, "子批【{0}】已绑定机台，不能删除。", lotNbr);
                }
                // Bindings created by AutoFeeding live in wks_component_auto, so both binding
                // tables are checked.
                var auotMaterialCount= $@"select count(*) as [count] from wks_component_auto where workorder = '{SqlText(workorder)}' and lot_nbr = '{SqlText(lotNbr)}'";
                // The count query goes through the component repository's GetBySQL, and its first
                // row is read as a dynamic. The count column decides whether the lot is bound.
                dynamic countObj = _wksComponentRepository.GetBySQL(auotMaterialCount).First();
                if (countObj.count > 0) 
                {
                    return Lang.KH2(130251, "子批【{0}】已绑定机台，不能删除。", lotNbr);
                }
                // The row is read before it is deleted, so its quantities and keys are still
                // available for the parent update and the record.
                var data = _packMaterialLotRepository.QuerySingle(it => it.lot_nbr == lotNbr && it.workorder == workorder);
                if (data == null)
                {
                    return Lang.KH2(130254, "子批【{0}】数据不存在", lotNbr);
                }
                // Any consumption blocks deletion. Example: qty 100 with 100 remaining can be
                // deleted, while 99 remaining cannot.
                if (data.lot_qty_remaining < data.lot_qty) {
                    return Lang.KH2(132717, "子批【{0}】已经使用，不能删除。", lotNbr);
                }

                // Example: deleting an unused sub-batch of 100 from a parent with surplus 300
                // leaves the parent at 400.
                string sql = $"UPDATE [dbo].[batches_OriginBatches]  set surplus_qty = surplus_qty+{data.lot_qty_remaining}  where orig_batch_nbr  = '{SqlText(data.orig_batch_nbr)} ' and workorder ='{SqlText(data.workorder)}' and part_nbr = '{SqlText(data.part_nbr)}'";
                // The full remaining quantity goes back to the parent's surplus. After the check
                // above it is at least lot_qty.
                if (_originBatchesRepository.ExecuteSql(sql) < 1)
                {
                    _unitOfWork.RollBackTran();
                    return Lang.KH2(130255, "子批【{0}】向母批返还剩余数量失败", lotNbr);
                }
                // The sub-batch row is removed only after its quantity has gone back to the
                // parent.
                if (!_packMaterialLotRepository.Delete(it => it.lot_nbr == lotNbr && it.workorder == workorder))
                {
                    _unitOfWork.RollBackTran();
                    return Lang.KH2(130249, "【子批【{0}】】删除失败", lotNbr);
                }
                // The return value is not checked because a sub-batch may have no cell attribute
                // rows.
                _configMatCellAttrRepository.Delete(it => it.lot_nbr == lotNbr);

                var record = new RollbackRecord
                {
                    ProcessId = "",
                    OperateMethod = "api/materialIssue/deleteLotNbr",
                    OperateUser = user,
                    CreateTime = DateTime.Now,
                    OperateTable = "pack_material_lot",
                    OperateParam = JsonConvert.SerializeObject(data),
                    OperateCount = 1
                };
                // A failed rollback record undoes the return to the parent and both deletes.
                if (!_rollbackRecordRepository.AddSingleBool(record))
                {
                    _unitOfWork.RollBackTran();
                    return Lang.KH2(130250, "【子批【{0}】】删除日志记录失败", lotNbr);
                }
                _unitOfWork.CommitTran();
            }
            catch (Exception ex)
            {
                _unitOfWork.RollBackTran();
                _logger.LogError(ex, ex.Message + "--" + ex.StackTrace);
                result = Lang.KH2(130666, "执行异常");
            }
            return result;
        }

        /// <summary>
        /// Feeds each selected BOM line onto the line's stations in one transaction and returns an
        /// empty string on success or a message otherwise. A line either tops up the newest
        /// existing parent batch and sub-batch or creates both fresh. Only freshly created
        /// sub-batches get attribute rows and station bindings.
        /// </summary>
        public string AutoFeeding(AutoFeedingModel model, string user)
        {
            // Stays empty unless an exception is caught. Every checked failure returns its own
            // message.
            var result = "";
            if (model.WorkOrder.IsEmpty())
            {
                return Lang.KH2(20808, "工单号不能为空");
            }
            if (model.AreaCode.IsEmpty())
            {
                return Lang.KH2(20515, "车间编码不能为空");
            }
            if (model.LineId.IsEmpty())
            {
                return Lang.KH2(21234, "线别不能为空");
            }
            // BomList is read outside the try block, so a null list throws to the caller instead
            // of becoming a message.
            if (!model.BomList.Any())
            {
                return Lang.KH2(21232, "请至少选择一条上料物料");
            }
            try
            {
                //开启事务
                _unitOfWork.BeginTran();

                //获取当前启用的上料机台
                string[] processCodes = model.BomList.Select(x => x.process_code).Distinct().ToArray();
                //获取需要的工站信息
                var wksList = _configWorkStationRepository.GetWksList(model.AreaCode, model.LineId, processCodes);
                // These statement texts collect the top-up updates across all BOM lines so they
                // can run together after validation.
                string originsql = string.Empty;
                // Collects the sub-batch top-up updates in the same way originsql collects the
                // parent ones.
                string packsql = string.Empty;
                //批次信息批量添加
                var insertOrigin = new List<batches_OriginBatches>();
                //存放按照工艺站点分的子批信息
                var insertLot = new List<autoFeedingLot>();
                //单子批信息批量添加
                var insertLotAttr = new List<config_mat_cell_attr>();
                // One binding row for each new sub-batch and each matching station, filled after
                // the loop.
                var wksComponentAuto = new List<wks_component_auto>();

                // Each BOM line carries its own work order, which is used for every lookup and
                // write in the loop. model.WorkOrder is only checked for being empty.
                foreach (var item in model.BomList)
                {

                    #region 母批迭代
                    // Parent batches are matched on work order, material and supplier together.
                    // Ordering by CreateDate makes Last() the newest one, and that batch receives
                    // the quantity.
                    var originList = _originBatchesRepository.GetOriginBySupplier(item.workorder, item.bom_part_nbr, item.supplier_code).OrderBy(x => x.CreateDate);
                    // Either branch leaves the line with a sub-batch: an existing one topped up,
                    // or new ones queued for insert.
                    if (originList.Count() > 0)
                    {
                        //母批量增加
                        var originSingle = originList.Last();
                        // Issue and used quantities both grow by the fed amount, so surplus stays
                        // the same. Example: number 50 on a parent with issue 200 and used 120
                        // gives 250 and 170. The statements are only collected here and run after
                        // the loop.
                        originsql += $@"UPDATE [mes_main].[dbo].[batches_OriginBatches]
                        SET originIssue_qty = originIssue_qty + {item.number},used_qty = used_qty  + {item.number}
                        WHERE orig_batch_nbr = '{SqlText(originSingle.orig_batch_nbr)}'
                        AND workorder = '{SqlText(item.workorder)}'";

                        // The newest sub-batch of the chosen parent is topped up in place. A new
                        // sub-batch is built only when the parent has none.
                        var insertLotList = _packMaterialLotRepository.GetLotNumberList(item.workorder, originSingle.orig_batch_nbr);
                        // The last sub-batch the repository returns for the chosen parent is the
                        // one topped up.
                        if (insertLotList.Count() > 0)
                        {
                            // Only this one sub-batch receives the fed amount. Other sub-batches
                            // of the same parent are left as they are.
                            var insertLotSingle = insertLotList.Last();
                            // Both quantity and remaining grow by the fed amount. Example: number
                            // 50 on a sub-batch with quantity 100 and 40 remaining gives 150 and
                            // 90.
                            packsql += $@"UPDATE [mes_main].[dbo].[pack_material_lot]
                            SET lot_qty = lot_qty + {item.number},lot_qty_remaining = lot_qty_remaining  + {item.number}
                            WHERE lot_nbr = '{SqlText(insertLotSingle.lot_nbr)}' and orig_batch_nbr = '{SqlText(originSingle.orig_batch_nbr)}'
                            AND workorder = '{SqlText(item.workorder)}'";
                        }
                        else
                        {
                            //子批量增加
                            var insertLotEntity = new pack_material_lot()
                            {
                                lot_nbr = $"{originSingle.orig_batch_nbr}_{DateTime.Now.Stamp(true)}",
                                lot_qty = item.number,
                                create_date = DateTime.Now,
                                part_nbr = item.bom_part_nbr,
                                supplier_code = item.supplier_code,
                                supplier_lot = item.supplier_code,
                                orig_batch_nbr = originSingle.orig_batch_nbr,
                                workorder = item.workorder,
                                schedule_nbr = "N/A",
                                wks_id = "N/A",
                                uom = originSingle.uom,
                                lot_qty_remaining = item.number,
                                serial_requirement = item.serial_requirement,
                                @operator = user,
                                mark = "",
                                gluetype = "",
                                source = "上料"
                            };
                            // The new sub-batch is kept with its line's process code and part
                            // type, which the station step below needs to find matching stations.
                            insertLot.Add(new autoFeedingLot()
                            {
                                process_code = item.process_code,
                                part_type = item.part_type,
                                insertLot = insertLotEntity
                            });

                            #region 属性信息
                            // Only CELL material gets per-sub-batch attribute rows, copied from
                            // the material's issue attributes. Topped-up sub-batches keep the rows
                            // they already have.
                            if (item.part_type == "CELL")
                            {
                                // The material's issue attributes are the values copied onto the
                                // new sub-batch.
                                var cellList = _configMatAttrRepository.GetIssueAttr(item.bom_part_nbr);
                                if (cellList.Count() > 0)
                                {
                                    foreach (var cell in cellList)
                                    {
                                        // Each copy is keyed to the new sub-batch number, so it
                                        // becomes a row of its own in the cell attribute table.
                                        var insertCell = new config_mat_cell_attr()
                                        {
                                            lot_nbr = insertLotEntity.lot_nbr,
                                            part_nbr = item.bom_part_nbr,
                                            attr_code = cell.attr_code,
                                            attr_value = cell.attr_value,
                                            attr_valuecode = cell.attr_valuecode
                                        };
                                        // Queued only. Attribute rows are inserted after their
                                        // sub-batch.
                                        insertLotAttr.Add(insertCell);
                                    }
                                }
                            }
                            #endregion
                        }
                        #endregion
                    }
                    else
                    {
                        //批量添加
                        var insertOriginEntity = new batches_OriginBatches()
                        {
                            workorder = item.workorder,
                            part_nbr = item.bom_part_nbr,
                            orig_batch_nbr = $"{item.bom_part_nbr}_{DateTime.Now.Stamp(true)}",
                            part_type = item.part_type,
                            uom = item.uom,
                            originIssue_qty = item.number,
                            surplus_qty = item.number,
                            used_qty = 0,
                            damage_qty = 0,
                            ERP_Flag = "上料",
                            remark = "",
                            @operator = user,
                            CreateDate = DateTime.Now,
                            gluetype = "",
                            supplier_code = item.supplier_code
                        };
                        // Unlike a top-up, which adds to both issued and used, a fresh parent
                        // records the fed amount as surplus with nothing used.
                        insertOrigin.Add(insertOriginEntity);

                        // The new sub-batch carries the new parent's batch number and unit, and
                        // its full quantity is still remaining.
                        var insertLotEntity = new pack_material_lot()
                        {
                            lot_nbr = $"{insertOriginEntity.orig_batch_nbr}_{DateTime.Now.Stamp(true)}",
                            lot_qty = item.number,
                            create_date = DateTime.Now,
                            part_nbr = item.bom_part_nbr,
                            supplier_code = item.supplier_code,
                            supplier_lot = item.supplier_code,
                            orig_batch_nbr = insertOriginEntity.orig_batch_nbr,
                            workorder = item.workorder,
                            schedule_nbr = "N/A",
                            wks_id = "N/A",
                            uom = insertOriginEntity.uom,
                            lot_qty_remaining = item.number,
                            serial_requirement = item.serial_requirement,
                            @operator = user,
                            mark = "",
                            gluetype = "",
                            source = "上料"
                        };
                        // Queued with its process code and part type for the station step, just
                        // like a new sub-batch under an existing parent.
                        insertLot.Add(new autoFeedingLot()
                        {
                            process_code = item.process_code,
                            part_type = item.part_type,
                            insertLot = insertLotEntity
                        });

                        #region 属性信息
                        // Same CELL rule as under an existing parent: only CELL material gets
                        // copied attribute rows.
                        if (item.part_type == "CELL")
                        {
                            // Attributes are read for the line's material and copied onto the new
                            // sub-batch.
                            var cellList = _configMatAttrRepository.GetIssueAttr(item.bom_part_nbr);
                            if (cellList.Count() > 0)
                            {
                                foreach (var cell in cellList)
                                {
                                    var insertCell = new config_mat_cell_attr()
                                    {
                                        lot_nbr = insertLotEntity.lot_nbr,
                                        part_nbr = item.bom_part_nbr,
                                        attr_code = cell.attr_code,
                                        attr_value = cell.attr_value,
                                        attr_valuecode = cell.attr_valuecode
                                    };
                                    //批量添加
                                    insertLotAttr.Add(insertCell);
                                }
                            }
                        }
                        #endregion
                    }
                }


                #region 获取机台信息
                // Every new sub-batch gets one wks_component_auto row for each station whose
                // process code matches. If one process has no station, the whole feed rolls back
                // before anything is written.
                if (insertLot.Count() > 0)
                {
                    // Example: a new sub-batch for process P1, where the line has stations W1 and
                    // W2 under P1, gets two binding rows.
                    foreach (var insertLotSingle in insertLot)
                    {
                        // Matches on process code only, among the stations already loaded for the
                        // area, line and process codes.
                        var wksListTemp = wksList.Where(x => x.process_code == insertLotSingle.process_code).ToList();
                        //上料机台添加
                        if (wksListTemp.Count() > 0)
                        {
                            wksListTemp.ForEach(x =>
                            {
                                // Each binding row gets a new key, flag 1, the sub-batch's work
                                // order, lot, material and part type, and creation stamps.
                                var wksCompentSingel = new wks_component_auto()
                                {
                                    _key = Apewer.TextUtility.Key(),
                                    _flag = 1L,
                                    wks_id = x.wks_id,
                                    workorder = insertLotSingle.insertLot.workorder,
                                    lot_nbr = insertLotSingle.insertLot.lot_nbr,
                                    part_type = insertLotSingle.part_type,
                                    part_nbr = insertLotSingle.insertLot.part_nbr,
                                    created = DateTime.Now.Stamp(true),
                                    created_lucid = DateTime.Now.Lucid(true, true, true, true)
                                };
                                wksComponentAuto.Add(wksCompentSingel);
                            });
                        }
                        else
                        {
                            // Nothing has been written yet, because all updates and inserts come
                            // after this step, so the rollback only has to close the transaction.
                            _unitOfWork.RollBackTran();
                            return Lang.KH2(132507, "站点{0}没有机台号，请检查！", insertLotSingle.process_code);
                        }
                    }
                }
                #endregion

                //sql批量更新母批与子批数量
                if (originsql.NotEmpty())
                {
                    // The collected UPDATE statements are joined without separators and sent as
                    // one batch. Fewer than one affected row counts as a failure.
                    if (_originBatchesRepository.ExecuteSql(originsql) < 1)
                    {
                        _unitOfWork.RollBackTran();
                        return Lang.KH2(21236, "母批次数据更新失败");
                    }
                }
                if (packsql.NotEmpty())
                {
                    // Same rule as the parent updates: the collected sub-batch updates run as one
                    // batch, and fewer than one affected row counts as a failure.
                    if (_packMaterialLotRepository.ExecuteSql(packsql) < 1)
                    {
                        _unitOfWork.RollBackTran();
                        return Lang.KH2(21237, "子批次数据更新失败");
                    }
                }

                //新添加母批信息
                if (insertOrigin.Count() > 0)
                {
                    // Inserts run in this order: parents, then sub-batches, then attribute rows,
                    // then bindings, so a row's parent batch or sub-batch is written before it.
                    foreach (var item in insertOrigin)
                    {
                        if (!_originBatchesRepository.Insert(item))
                        {
                            _unitOfWork.RollBackTran();
                            return Lang.KH2(132514, "日志插入失败。【{0}】", JsonConvert.SerializeObject(item));
                        }
                    }
                }
                //新添加子批信息
                if (insertLot.Count() > 0)
                {
                    foreach (var item in insertLot)
                    {
                        // Each new sub-batch is inserted from its wrapper. A failure rolls back
                        // the updates and the parents inserted above it.
                        if (!_packMaterialLotRepository.Insert(item.insertLot))
                        {
                            _unitOfWork.RollBackTran();
                            return Lang.KH2(132514, "日志插入失败。【{0}】", JsonConvert.SerializeObject(item.insertLot));
                        }
                    }
                }
                //新添加子批属性信息
                if (insertLotAttr.Count() > 0)
                {
                    foreach (var item in insertLotAttr)
                    {
                        // Attribute rows for new CELL sub-batches are written one by one after the
                        // sub-batches themselves.
                        if (!_configMatCellAttrRepository.Insert(item))
                        {
                            _unitOfWork.RollBackTran();
                            return Lang.KH2(132514, "日志插入失败。【{0}】", JsonConvert.SerializeObject(item));
                        }
                    }
                }
                if (wksComponentAuto.Count() > 0)
                {
                    foreach (var item in wksComponentAuto)
                    {
                        // InsertWksComponent reports failure through a non-empty text instead of a
                        // bool. That text goes into the returned message.
                        var result2 = _workOrderInfoRepository.InsertWksComponent(item);
                        if (result2.NotEmpty())
                        {
                            _unitOfWork.RollBackTran();
                            return Lang.KH2(132514, "日志插入失败。【{0}】", result2);
                        }
                    }
                }
                // Committed only when every update and insert for all BOM lines has succeeded.
                _unitOfWork.CommitTran();
            }
            catch (Exception ex)
            {
                _unitOfWork.RollBackTran();
                _logger.LogError(ex, ex.Message + "--" + ex.StackTrace);
                result = Lang.KH2(130666, "执行异常");
            }
            return result;
        }
        #endregion

        /// <summary>
        /// Doubles single quotes so a value can sit inside a quoted SQL literal without closing it,
        /// for example O'B becoming O''B. A null input gives null, which string interpolation
        /// writes as an empty string.
        /// </summary>
        private static string SqlText(string value)
        {
            return value?.Replace("'", "''");
        }

    }
}
