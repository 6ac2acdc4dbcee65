/*
 * Handles material issue on the shop floor: it lists work orders, stations and batches, creates
 * and adjusts parent (origin) batches, splits, merges, damages, deletes and hides child lots
 * (pack_material_lot), maintains material and cell attributes, and binds lots to stations for
 * feeding. Most read methods pass the request to a repository and wrap the list in a PageItem
 * whose Total is filled through a ref row count. Writes run either inside _unitOfWork (BeginTran
 * with CommitTran or RollBackTran, or InTran) or, for bulk imports and binding removal, on a
 * separate Config.MesMain() connection. Splitting a lot checks the parent's surplus_qty first, and
 * deleting an unused lot adds its remaining quantity back to that parent. Methods that return a
 * string give "" on success and a message otherwise, while Partial and DeleteLotNbr throw instead.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Linq.Expressions;
using System.Text;
using Apewer;
using Apewer.Source;
using One;
using Microsoft.Extensions.Logging;
using Newtonsoft.Json;
using NPOI.HSSF.UserModel;
using NPOI.SS.UserModel;
using NPOI.XSSF.UserModel;
using WebMes_L8.Application.Services.IService.Custom;
using WebMes_L8.Application.Services.IService.IPreparation;
using WebMes_L8.Domain.Validator;
using WebMes_L8.Domain.ViewModel;
using WebMes_L8.Infrastructure.Entity.L8;
using WebMes_L8.Infrastructure.Interfaces.IManufacture;
using WebMes_L8.Infrastructure.Interfaces.IMaterial;
using WebMes_L8.Infrastructure.Interfaces.IPreparation;
using WebMes_L8.Infrastructure.Interfaces.IRecord;
using WebMes_L8.Infrastructure.Interfaces.ISystem;
using WebMes_L8.Infrastructure.Interfaces.IWorkOrder;
using WebMes_L8.Infrastructure.unitOfWork;

namespace WebMes_L8.Application.Services.Service.Preparation
{
    /// <summary>
    /// Implements IMaterialIssueService over the injected repositories. It keeps no state of its
    /// own between calls apart from those dependencies, so every method reads fresh rows from the
    /// database.
    /// </summary>
    public class MaterialIssueService : IMaterialIssueService
    {
        private readonly ILogger<MaterialIssueService> _logger;
        /// <summary>
        /// Transaction handle used by the write methods. Every path that calls BeginTran ends in
        /// either CommitTran or RollBackTran before it returns, and that includes each early
        /// validation return taken inside the try block.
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
        private readonly ICustomService _customService;

        /// <summary>
        /// Receives every repository and service through dependency injection and stores each one
        /// unchanged. No call is made here, so building the service does not touch the database.
        /// </summary>
        public MaterialIssueService(
            ILogger<MaterialIssueService> logger,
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
            ICustomService customService
        )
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

        public PageItem<object> GetWoPage(GetWoForIssueModel model)
        {
            var rowcount = 0;
            // The repository fills rowcount through ref with the total number of matching rows.
            // Page and PageSize are copied back from the request, so a request for page 2 of size
            // 20 with 57 matches returns at most 20 rows and Total = 57.
            var list = _workOrderRepository.GetWoForIssue(model, ref rowcount);
            return new PageItem<object>()
            {
                DataList = list,
                Page = model.Page,
                PageSize = model.PageSize,
                Total = rowcount
            };
        }

        /// <summary>
        /// 领料页面的工站
        /// </summary>
        /// <returns></returns>
        public List<object> GetWorkStationOption()
        {
            // The station list for this page is filtered by the code "P02" passed to the
            // repository. GetWorkStationOptionDc uses the same call with a different code.
            return _configWorkStationRepository.GetWorkStation("P02");
        }

        public List<ProcessModel> GetWorkStationList(string areaCode, string lineId)
        {
            // Returns the station rows for one area and line, with no filtering done in this
            // class.
            return _configWorkStationRepository.GetWorkStationList(areaCode,  lineId);
        }
        public List<LotNbrModel> GetCallPackMaterialLot(string areaCode, string wksId ,string lineId,string agvCode, string workOrder) {
            // Pure pass-through: the lots that can be called for the given area, station, line,
            // AGV code and work order come straight from the repository.
            return _configWorkStationRepository.GetCallPackMaterialLot(areaCode,wksId, lineId, agvCode, workOrder);
        }

        public int UpdateMaterialLotAgvStatus(int id, int status,string taskId)
        {
            // Returns the repository's integer result unchanged. Callers read it as the outcome of
            // setting the AGV status and task id on the row with this id.
            return _configWorkStationRepository.UpdateMaterialLotAgvStatus(id,status, taskId);
        }

        /// <summary>
        /// 下料页面的工站
        /// </summary>
        /// <returns></returns>
        public List<object> GetWorkStationOptionDc()
        {
            // Same query as GetWorkStationOption, but the code passed to the repository is "M15".
            return _configWorkStationRepository.GetWorkStation("M15");
        }

        /// <summary>
        /// 母批列表
        /// </summary>
        /// <param name="model"></param>
        /// <returns></returns>
        public PageItem<object> GetOriginPage(GetOriginModel model)
        {
            var rowcount = 0;
            // The parent batches are filtered by the work order and the other filters in the
            // model. The total count comes back through rowcount, as in the other paged methods.
            var list = _originBatchesRepository.GetOriginByWo(model, ref rowcount);
            return new PageItem<object>()
            {
                DataList = list,
                Page = model.Page,
                PageSize = model.PageSize,
                Total = rowcount
            };
        }

        /// <summary>
        /// 物料 子批 属性配置
        /// </summary>
        /// <param name="model"></param>
        /// <returns></returns>
        public PageItem<object> GetIssueAttrPage(GetIssueAttrModel model)
        {
            var rowcount = 0;
            // The attribute rows come from the df_part_attr repository and are paged the same way
            // as the batch lists.
            var list = _dfPartAttrRepository.GetIssueAttr(model, ref rowcount);
            return new PageItem<object>()
            {
                DataList = list,
                Page = model.Page,
                PageSize = model.PageSize,
                Total = rowcount
            };
        }

        /// <summary>
        /// 子批列表
        /// </summary>
        /// <param name="model"></param>
        /// <returns></returns>
        public PageItem<object> GetChildPage(GetChildModel model)
        {
            var rowcount = 0;
            // Child lots are read through the origin batches repository, not through the
            // pack_material_lot repository.
            var list = _originBatchesRepository.GetChild(model, ref rowcount);
            return new PageItem<object>()
            {
                DataList = list,
                Page = model.Page,
                PageSize = model.PageSize,
                Total = rowcount
            };
        }

        /// <summary>
        /// 物料配方
        /// </summary>
        /// <param name="model"></param>
        /// <returns></returns>
        public PageItem<object> GetMaterialFormulaList(WebMes_L8.Domain.ViewModel.MaterialFormulaModel model)
        {
            var rowCount = 0;
            // Paged formula rows come from the origin batches repository, and their total is
            // returned through rowCount.
            var list = _originBatchesRepository.GetMaterialFormulaList(model, ref rowCount);
            return new PageItem<object>()
            {
                DataList = list,
                Page = model.Page,
                PageSize = model.PageSize,
                Total = rowCount
            };
        }

        public string SetMaterialLotBind(WebMes_L8.Domain.ViewModel.MaterialFormulaModel model)
        {
            // The checks run in a fixed order: work order, then sub-batch, then AGV code. Only the
            // first empty field is reported. Once all three are present the method always returns
            // "", because the repository call returns nothing that is checked here.
            if (model.WorkOrder.IsEmpty())
                return "工单号未获得，不允许绑定！";
            if (model.SubBatch.IsEmpty())
                return "子批号未获得，不允许绑定！";
            if (model.AGVCode.IsEmpty())
                return "AGV编码未获得，不允许绑定！";
            _originBatchesRepository.SetMaterialLotBind(model);
            return "";
        }

        public string SetMaterialLotUnBind(WebMes_L8.Domain.ViewModel.MaterialFormulaModel model)
        {
            // Unbinding needs only the work order and the sub-batch; the AGV code is not checked.
            if (model.WorkOrder.IsEmpty())
                return "工单号未获得，不允许解绑！";
            if (model.SubBatch.IsEmpty())
                return "子批号未获得，不允许解绑！";
            _originBatchesRepository.SetMaterialLotUnBind(model);
            return "";
        }

        public string SetMaterialLotSqNo(List<WebMes_L8.Domain.ViewModel.MaterialFormulaModel> modelList)
        {
            // A null list and an empty list both stop here with the same message, so the
            // repository always receives at least one entry.
            if (modelList == null || modelList.Count == 0)
                return "未传入调整顺序数据！";

            _originBatchesRepository.SetMaterialLotSqNo(modelList);
            return "";
        }

        public string SetWorkOrderStatus(WebMes_L8.Domain.ViewModel.MaterialFormulaModel model)
        {
            // No field is validated before the call, and the method returns "" whatever the
            // repository does.
            _originBatchesRepository.SetWorkOrderStatus(model);
            return "";
        }


        /// <summary>
        /// 工单列表
        /// </summary>
        /// <returns></returns>
        public List<object> GetWorkOrderOptions()
        {
            // The work order choices come from the origin batches repository, with no area or line
            // filter.
            return _originBatchesRepository.GetWorkOrderOptions();
        }

        public List<object> GetWorkOrderList(string areaCode, string lineId)
        {
            // Same as GetWorkOrderOptions, but limited to one area and line.
            return _originBatchesRepository.GetWorkOrderList(areaCode, lineId);
        }

        /// <summary>
        /// 子批 属性列表
        /// </summary>
        /// <param name="model"></param>
        /// <returns></returns>
        public PageItem<object> GetChildAttrPage(GetChildAttrModel model)
        {
            var rowcount = 0;
            // Child-lot attribute rows are paged through the df_part_attr repository.
            var list = _dfPartAttrRepository.GetChildAttr(model, ref rowcount);
            return new PageItem<object>()
            {
                DataList = list,
                Page = model.Page,
                PageSize = model.PageSize,
                Total = rowcount
            };
        }


        /// <summary>
        /// 物料编码下拉列表
        /// </summary>
        /// <param name="workOrder"></param>
        /// <returns></returns>
        public List<object> GetBomPartNbrOption(string workOrder)
        {
            // Material codes are offered from the BOM of the given work order, so the list changes
            // with the work order chosen.
            return _masterPartRepository.GetBomPartNbr(workOrder);
        }


        public List<df_part_type> GetPartTypeOption()
        {
            // Part types offered here come from a query in the repository meant for the issue
            // page.
            return _partTypeRepository.GetOptionForIssue();
        }

        public List<object> GetUomOption()
        {
            // Units of measure are read from the df_source rows whose group name is "MAT_UOM".
            return _dfSourceRepository.GetDfSourceListByGroupName("MAT_UOM");
        }

        /// <summary>
        /// 新建母批
        /// </summary>
        /// <param name="model"></param>
        /// <param name="user"></param>
        /// <returns></returns>
        public string CreateOrigin(CreateOriginModel model, string user)
        {
            var result = "";
            var validator = new CreateOriginModelValidator();
            // Field rules come from CreateOriginModelValidator. When several rules fail, only the
            // first error message is returned and nothing is written.
            var validateResult = validator.Validate(model);

            if (!validateResult.IsValid)
            {
                return validateResult.Errors[0].ErrorMessage;
            }

            try
            {
                // Duplicates are checked on the pair of batch number and work order. The same
                // batch number can therefore exist once for each work order.
                var checkExist = _originBatchesRepository.QueryList(it =>
                    it.orig_batch_nbr == model.OrigBatchNbr && it.workorder == model.WorkOrder
                );
                if (checkExist.Any())
                {
                    return Lang.KH2(132505, "此工单母批号已存在，无法创建");
                }

                // The new parent starts with originIssue_qty and surplus_qty both set to Number
                // and with zero used and damaged quantities. For example, Number 500 gives issue
                // 500, surplus 500, used 0, damage 0. ERP_Flag "USER" marks rows created from this
                // page.
                var insertOrigin = new batches_OriginBatches()
                {
                    workorder = model.WorkOrder,
                    part_nbr = model.PartNbr,
                    orig_batch_nbr = model.OrigBatchNbr,
                    part_type = model.PartType,
                    uom = model.Uom,
                    originIssue_qty = model.Number,
                    surplus_qty = model.Number,
                    used_qty = decimal.Zero,
                    damage_qty = decimal.Zero,
                    ERP_Flag = "USER",
                    remark = model.Remark,
                    @operator = user,
                    CreateDate = DateTime.Now,
                    gluetype = model.GlueType,
                    supplier_code = model.SupplierCode,
                    base_lot_num = model.BaseLotNum
                };

                // SyncBatchInfo is reached only after Insert returns true. If the insert fails,
                // the method returns its failure message and the batch is not synchronised.
                if (!_originBatchesRepository.Insert(insertOrigin))
                    return Lang.KH2(132507, "数据插入失败");

                // Sends the material code, batch number and starting count to the custom service
                // so it can sync batch information. No transaction is opened in this method.
                _customService.SyncBatchInfo(new BatchSyncModel
                {
                    MatCode = model.PartNbr,
                    BatchNumber = model.OrigBatchNbr,
                    Count = model.Number
                });

            }
            catch (Exception ex)
            {
                // Any exception, including one from the sync call, is logged with its stack trace
                // and reported as the generic execution-error message.
                _logger.LogError(ex, $"{ex.Message }--{ex.StackTrace}");
                result = Lang.KH2(130666, "执行异常");
            }

            return result;
        }

        /// <summary>
        /// 更新母批数量
        /// </summary>
        /// <param name="model"></param>
        /// <returns></returns>
        public string UpdateOriginNumber(UpdateOriginModel model)
        {
            var result = "";
            var validator = new UpdateOriginModelValidator();
            // Uses the same validation pattern as CreateOrigin: the first failed rule is returned
            // and nothing is written.
            var validateResult = validator.Validate(model);

            if (!validateResult.IsValid)
            {
                return validateResult.Errors[0].ErrorMessage;
            }

            try
            {
                // The result of the parent update decides the rest of the method. When
                // Config.AutoTraceMode is on and that update succeeded, UpdateLotNumber is also
                // called with the same model.
                var flag = _originBatchesRepository.UpdateNumber(model);
                if (Config.AutoTraceMode)
                {
                    if (flag)
                        _originBatchesRepository.UpdateLotNumber(model);
                }


                // A failed parent update returns here, so neither the lot update nor the sync runs
                // after a failure.
                if (!flag)
                    return Lang.KH2(131903, "更新失败");

                //同步物料批次信息
                var origBatchInfo = _originBatchesRepository.QueryList(x => x.orig_batch_nbr == model.OrigBatchNbr && x.workorder == model.WorkOrder).First();
                _customService.SyncBatchInfo(new BatchSyncModel
                {
                    MatCode = origBatchInfo.part_nbr,
                    BatchNumber = model.OrigBatchNbr,
                    Count = model.Number
                });
            }
            catch (Exception ex)
            {
                _logger.LogError(ex, $"{ex.Message }--{ex.StackTrace}");
                result = Lang.KH2(130666, "执行异常");
            }
            return result;
        }

        /// <summary>
        /// 更新子批数量
        /// </summary>
        /// <param name="model"></param>
        /// <returns></returns>
        public string UpdateBatchLotQty(UpdateBatchLotQty model)
        {
            var result = "";
            // Both messages use code 132508, so these checks differ only in their default text.
            if (model.workorder.IsEmpty())
                return Lang.KH2(132508, "工单不能为空");
            if (model.lotNbr.IsEmpty())
                return Lang.KH2(132508, "子批不能为空");
            // The quantity is turned into text and parsed as a double only to check that it is a
            // number. A null updateQty gives a null string, which fails to parse and returns the
            // format message.
            if (!double.TryParse(model.updateQty?.ToString(), out _))
                return Lang.KH2(132508, "数量格式不正确");
            // The transaction starts only after the input checks, so those early returns need no
            // rollback.
            _unitOfWork.BeginTran();
            try
            {
                // The order matters: first check that the parent's remaining quantity can cover
                // the addition, then update the parent, then update the lot. A false result at any
                // step rolls back the steps before it, so the parent and the lot change together
                // or not at all.
                if (!_originBatchesRepository.CheckRemainingQty(model))
                {
                    result = Lang.KH2(21294, "子批加量不能超过母批剩余数量");
                    _unitOfWork.RollBackTran();
                    return result;
                }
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
                _unitOfWork.CommitTran();

            }
            catch (Exception ex)
            {
                _logger.LogError(ex, $"子批加量失败：{ex.Message}--{ex.StackTrace}");
                // Unlike the other methods, this catch returns the exception's own message rather
                // than the generic execution-error text.
                result = ex.Message;
                _unitOfWork.RollBackTran();
                return result;
            }

            return result;
        }

        /// <summary>
        /// 保存物料/子批属性
        /// </summary>
        /// <param name="model"></param>
        /// <returns></returns>
        public string SaveAttr(SaveAttrModel model, string user)
        {
            var result = "";
            // An empty attribute list is refused before any transaction is opened.
            if (!model.AttrList.Any())
            {
                return Lang.KH2(131646, "没有任何参数");
            }
            try
            {
                _unitOfWork.BeginTran();
                foreach (var attr in model.AttrList)
                {
                    // Only rows whose value or value code has changed are written. A row where
                    // both old and new match is skipped without a log entry, so saving an
                    // unchanged form writes nothing and commits an empty transaction.
                    if (attr.OldAttrValue != attr.NewAttrValue || attr.OldAttrValueCode != attr.NewAttrValueCode)
                    {
                        // The log row keeps both the old and the new value and code, plus the user
                        // and the time. It is inserted before the attribute row, so an attribute
                        // change never commits without its log entry.
                        var attrLog = new config_mat_attr_log()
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
                        if (!_configMatAttrLogRepository.Insert(attrLog))
                        {
                            _unitOfWork.RollBackTran();
                            return Lang.KH2(132514, "日志插入失败。【{0}】", JsonConvert.SerializeObject(attrLog));
                        }

                        // config_mat_attr is keyed here by part number and attribute code. If a
                        // row exists it is updated, otherwise it is inserted. lot_nbr is written
                        // only to the log, because material attributes belong to the part and not
                        // to one lot.
                        if (_configMatAttrRepository.QueryList(it => it.part_nbr == attr.PartNbr && it.attr_code == attr.AttrCode).Any())
                        {
                            var attrRow = new config_mat_attr()
                            {
                                part_nbr = attr.PartNbr,
                                attr_code = attr.AttrCode,
                                part_type = attr.PartType,
                                attr_value = attr.NewAttrValue,
                                attr_valuecode = attr.NewAttrValueCode
                            };
                            if (!_configMatAttrRepository.update(attrRow))
                            {
                                // Each failure rolls back the whole transaction, including rows
                                // already written for earlier items. The failing row is returned
                                // as JSON inside the message.
                                _unitOfWork.RollBackTran();
                                return Lang.KH2(132515, "数据更新失败。【{0}】", JsonConvert.SerializeObject(attrRow));
                            }
                        }
                        else
                        {
                            var attrRow = new config_mat_attr()
                            {
                                part_nbr = attr.PartNbr,
                                part_type = attr.PartType,
                                attr_code = attr.AttrCode,
                                attr_value = attr.NewAttrValue,
                                attr_valuecode = attr.NewAttrValueCode
                            };
                            if (!_configMatAttrRepository.Insert(attrRow))
                            {
                                _unitOfWork.RollBackTran();
                                return Lang.KH2(130397, "数据新增失败【{0}】", JsonConvert.SerializeObject(attrRow));
                            }
                        }
                    }
                }

                _unitOfWork.CommitTran();
            }
            catch (Exception ex)
            {
                _unitOfWork.RollBackTran();
                _logger.LogError(ex, $"{ex.Message }--{ex.StackTrace}");
                // The catch also rolls back, so an exception anywhere in the loop leaves none of
                // the items saved.
                result = Lang.KH2(130666, "执行异常");
            }

            return result;
        }

        /// <summary>
        /// 保存子批属性
        /// </summary>
        /// <param name="model"></param>
        /// <returns></returns>
        public string SaveChildAttr(SaveAttrModel model, string user)
        {
            var result = "";
            // Same entry check as SaveAttr, but the message uses a different code.
            if (!model.AttrList.Any())
            {
                return Lang.KH2(132506, "没有任何参数");
            }
            try
            {
                _unitOfWork.BeginTran();
                foreach (var attr in model.AttrList)
                {
                    // Uses the same change test as SaveAttr. Unchanged rows are skipped before any
                    // table is chosen.
                    if (attr.OldAttrValue != attr.NewAttrValue || attr.OldAttrValueCode != attr.NewAttrValueCode)
                    {
                        //电池属性和材料属性区分 表也不一样 电池关联子批号 材料耗材关联物料编码
                        if (attr.PartType == "CELL")
                        {
                            // The cell log has no part_type column set, unlike the material log
                            // written in the other branch.
                            var attrLog = new config_mat_cell_attr_log()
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
                            if (!_configMatCellAttrLogRepository.Insert(attrLog))
                            {
                                _unitOfWork.RollBackTran();
                                return Lang.KH2(130532, "电池日志插入失败。【{0}】", JsonConvert.SerializeObject(attrLog));
                            }

                            // Existence is checked on the lot and the attribute code only. A row
                            // for the same lot and code is updated even if the stored part number
                            // differs.
                            if (_configMatCellAttrRepository.QueryList(it => it.lot_nbr == attr.LotNbr && it.attr_code == attr.AttrCode).Any())
                            {
                                var attrRow = new config_mat_cell_attr()
                                {
                                    lot_nbr = attr.LotNbr,
                                    part_nbr = attr.PartNbr,
                                    attr_code = attr.AttrCode,
                                    attr_value = attr.NewAttrValue,
                                    attr_valuecode = attr.NewAttrValueCode
                                };
                                // The cell row is updated through UpdateSingle, using the key
                                // fields set just above.
                                if (!_configMatCellAttrRepository.UpdateSingle(attrRow))
                                {
                                    _unitOfWork.RollBackTran();
                                    return Lang.KH2(131652, "电池数据更新失败【{0}】", JsonConvert.SerializeObject(attrRow));
                                }
                            }
                            else
                            {
                                var attrRow = new config_mat_cell_attr()
                                {
                                    part_nbr = attr.PartNbr,
                                    lot_nbr = attr.LotNbr,
                                    attr_code = attr.AttrCode,
                                    attr_value = attr.NewAttrValue,
                                    attr_valuecode = attr.NewAttrValueCode
                                };
                                if (!_configMatCellAttrRepository.Insert(attrRow))
                                {
                                    _unitOfWork.RollBackTran();
                                    return Lang.KH2(131653, "电池数据新增失败【{0}】", JsonConvert.SerializeObject(attrRow));
                                }
                            }
                        }
                        else
                        {
                            // The non-CELL branch writes exactly what SaveAttr writes, except that
                            // the update goes through UpdateSingle. A change to a consumable's
                            // attribute therefore applies to its part number, not to a single lot.
                            var attrLog = new config_mat_attr_log()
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
                            if (!_configMatAttrLogRepository.Insert(attrLog))
                            {
                                _unitOfWork.RollBackTran();
                                return Lang.KH2(131647, "日志插入失败【{0}】", JsonConvert.SerializeObject(attrLog));
                            }

                            // This is the same part-number and attribute-code lookup as in
                            // SaveAttr, so both methods update the same rows.
                            if (_configMatAttrRepository.QueryList(it => it.part_nbr == attr.PartNbr && it.attr_code == attr.AttrCode).Any())
                            {
                                var attrRow = new config_mat_attr()
                                {
                                    part_nbr = attr.PartNbr,
                                    attr_code = attr.AttrCode,
                                    part_type = attr.PartType,
                                    attr_value = attr.NewAttrValue,
                                    attr_valuecode = attr.NewAttrValueCode
                                };
                                if (!_configMatAttrRepository.UpdateSingle(attrRow))
                                {
                                    _unitOfWork.RollBackTran();
                                    return Lang.KH2(131648, "数据更新失败【{0}】", JsonConvert.SerializeObject(attrRow));
                                }
                            }
                            else
                            {
                                var attrRow = new config_mat_attr()
                                {
                                    part_nbr = attr.PartNbr,
                                    part_type = attr.PartType,
                                    attr_code = attr.AttrCode,
                                    attr_value = attr.NewAttrValue,
                                    attr_valuecode = attr.NewAttrValueCode
                                };
                                if (!_configMatAttrRepository.Insert(attrRow))
                                {
                                    _unitOfWork.RollBackTran();
                                    return Lang.KH2(131649, "数据新增失败【{0}】", JsonConvert.SerializeObject(attrRow));
                                }
                            }
                        }
                    }
                }

                _unitOfWork.CommitTran();
            }
            catch (Exception ex)
            {
                // The rollback covers both branches, so a failure on a cell row also undoes
                // material rows already written in the same call.
                _unitOfWork.RollBackTran();
                _logger.LogError(ex, $"{ex.Message }--{ex.StackTrace}");
                result = Lang.KH2(130666, "执行异常");
            }

            return result;
        }

        public string ImportChildAttr(SaveAttrModel model, string user)
        {
            string result = "";
            StringBuilder sqldelete = new StringBuilder();
            // Nothing is read or written when the list is empty.
            if (!model.AttrList.Any())
            {
                return Lang.KH2(132506, "没有任何参数");
            }

            List<config_mat_cell_attr_log> cellattrloglist = new List<config_mat_cell_attr_log>();
            List<config_mat_cell_attr> cellattrlist = new List<config_mat_cell_attr>();
            // Builds the inner text of a SQL IN list. Lots A1 and B'2 become A1','B''2, which the
            // queries below wrap in ('...'). Each value first goes through SqlValue, so embedded
            // quotes are doubled.
            var lot = string.Join("','", model.AttrList.Select(s => SqlValue(s.LotNbr)));
            string lotsql = $"select distinct lot_nbr from mes_main.dbo.pack_material_lot where lot_nbr in ('{lot}')";
            // All existing cell attributes for the imported lots are loaded in one query. The loop
            // below then matches them in memory instead of querying once per row.
            string cellattr = $"select * from mes_main.dbo.config_mat_cell_attr where lot_nbr in ('{lot}')";
            var cellattrDbList = _configMatCellAttrRepository.Query<config_mat_cell_attr>(cellattr).ToList();
            // Gives the distinct lot numbers that already exist in pack_material_lot. Attributes
            // can only be imported for lots that have already been split off.
            var lotDbList = _configMatCellAttrRepository.Query<pack_material_lot>(lotsql).ToList();
            //如果数据不存在返回错误
            if (lotDbList.Count == 0)
            {
                return "子批不存在,请先分批再导入属性";
            }

            // There are two branches. If some attributes already exist for these lots, matching
            // lot and code pairs get a delete queued before the new row is added. If none exist,
            // rows are only added.
            if (cellattrDbList.Count != 0)
            {
                foreach (var item in model.AttrList)
                {
                    // A missing lot stops the import at the first such row. Nothing is written
                    // yet, because the database writes happen only after both loops finish.
                    if (lotDbList.Count != 0 && lotDbList.Find(s => s.lot_nbr == item.LotNbr).IsNull())
                    {
                        return "子批" + item.LotNbr + "不存在,请先分批再导入属性";
                    }

                    //电池属性和材料属性区分 表也不一样 电池关联子批号 材料耗材关联物料编码
                    if (item.PartType == "CELL")
                    {
                        var cellattrdel = cellattrDbList.FindAll(x => x.lot_nbr == item.LotNbr && x.attr_code == item.AttrCode).FirstOrDefault();
                        if (cellattrdel != null)
                        {
                            // The delete text is appended for each matching pair and run later as
                            // one batch, ahead of the bulk insert. The imported row therefore
                            // replaces the old one instead of sitting beside it.
                            sqldelete.Append($"delete config_mat_cell_attr where lot_nbr = '{SqlValue(cellattrdel.lot_nbr)}' and attr_code = '{SqlValue(cellattrdel.attr_code)}';");
                        }

                        var inserattr = new config_mat_cell_attr()
                        {
                            part_nbr = item.PartNbr,
                            lot_nbr = item.LotNbr,
                            attr_code = item.AttrCode,
                            attr_value = item.NewAttrValue,
                            attr_valuecode = item.NewAttrValueCode
                        };
                        // The log takes the old value and code from the imported row, not from the
                        // database row that is being replaced.
                        var attrLog = new config_mat_cell_attr_log()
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
                        cellattrloglist.Add(attrLog);
                        cellattrlist.Add(inserattr);
                    }
                }
            }
            else
            {
                foreach (var item in model.AttrList)
                {
                    // This branch runs when no attributes exist yet. It does the same lot check
                    // and builds the same rows, but without queued deletes.
                    if (lotDbList.Find(s => s.lot_nbr == item.LotNbr).IsNull())
                    {
                        return "子批" + item.LotNbr + "不存在,请先分批再导入属性";
                    }

                    //电池属性和材料属性区分 表也不一样 电池关联子批号 材料耗材关联物料编码
                    if (item.PartType == "CELL")
                    {
                        var insertattr = new config_mat_cell_attr()
                        {
                            part_nbr = item.PartNbr,
                            lot_nbr = item.LotNbr,
                            attr_code = item.AttrCode,
                            attr_value = item.NewAttrValue,
                            attr_valuecode = item.NewAttrValueCode
                        };
                        var attrLog = new config_mat_cell_attr_log()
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
                        cellattrloglist.Add(attrLog);
                        cellattrlist.Add(insertattr);
                    }
                }
            }

            // The writes run on their own Config.MesMain() connection, not through _unitOfWork.
            // The deletes, the bulk copy of log rows and the bulk copy of attribute rows are
            // grouped in one mesMain.InTran call, deletes first.
            using (var mesMain = Config.MesMain())
            {
                var sqldeleteText = sqldelete.ToString();
                mesMain.InTran(() =>
                {
                    // An empty delete text is skipped, which is always the case when the second
                    // branch ran.
                    if (sqldeleteText.NotEmpty())
                    {
                        mesMain.Execute(sqldeleteText);
                    }

                    mesMain.BulkCopy<config_mat_cell_attr_log>(cellattrloglist);
                    mesMain.BulkCopy<config_mat_cell_attr>(cellattrlist);
                });
            }

            _logger.LogInformation("导入成功");
            // Returns result, which stays empty on every path that reaches this point.
            return result;
        }

        public string ImportMaterialAttr(SaveMaterialAttrModel model, string user)
        {
            string result = "";
            StringBuilder sqldelete = new StringBuilder();
            if (!model.AttrList.Any())
            {
                return Lang.KH2(132506, "没有任何参数");
            }

            List<config_mat_attr> insertattrlist = new List<config_mat_attr>();
            List<config_mat_attr_log> attrloglist = new List<config_mat_attr_log>();
            // Builds a quoted IN list of part numbers in the same way ImportChildAttr builds its
            // list of lot numbers.
            var partNbrs = string.Join("','", model.AttrList.Select(s => SqlValue(s.PartNbr)));
            // Every active attribute definition (active_flag '1') is loaded. Whether an attribute
            // code is allowed for a part type is then checked in memory.
            string part_attr_sql = "SELECT * FROM [mes_level4_iface].[dbo].[df_part_attr] WHERE active_flag = '1'";
            // The whole config_mat_attr table is read, without a filter, and searched in memory
            // for existing rows.
            string config_attr_sql = "SELECT * FROM [mes_main].[dbo].[config_mat_attr]";
            // Only master parts whose BOM part number is among the imported ones are loaded. The
            // part types MODULE and BOMID are left out, so imported rows for such parts are
            // reported as not found.
            string partmasterSql = $"select distinct * from mes_level4_iface.dbo.master_part where bom_part_nbr in ('{partNbrs}') and (part_type !='MODULE' and part_type !='BOMID')";
            //查询所有属性
            var partattrList = _dfPartAttrRepository.Query<df_part_attr>(part_attr_sql);
            //查询导入属性
            var configattrList = _configMatAttrLogRepository.Query<config_mat_attr>(config_attr_sql);
            //查询导入零件
            var partlist = _dfPartAttrRepository.Query<master_part>(partmasterSql);
            // The part list is only checked against null. An empty result still goes through the
            // loop, where each row collects a "not found" message.
            if (partlist != null)
            {
                foreach (var item in model.AttrList)
                {
                    // When several master rows share a BOM part number, the first one decides the
                    // part type used for the attribute row.
                    var partsingale = partlist.Where(x => x.bom_part_nbr == item.PartNbr).FirstOrDefault();
                    if (partsingale != null)
                    {
                        //零件类型对应属性
                        if (partattrList.Where(x => x.part_type == partsingale.part_type && x.attr_code == item.AttrCode).ToList().Count > 0)
                        {
                            var inserattr = new config_mat_attr()
                            {
                                part_nbr = partsingale.bom_part_nbr,
                                part_type = partsingale.part_type,
                                attr_code = item.AttrCode,
                                attr_value = item.AttrValue,
                                attr_valuecode = item.AttrValueCode
                            };
                            //匹配的导入属性
                            if (configattrList.Where(x => x.part_nbr == partsingale.bom_part_nbr && x.attr_code == item.AttrCode && x.part_type == partsingale.part_type).ToList().Count > 0)
                            {
                                // The delete uses the imported PartNbr, while the new row uses the
                                // master part's bom_part_nbr. The two are equal because of the
                                // match above.
                                sqldelete.Append($"delete config_mat_attr where part_nbr = '{SqlValue(item.PartNbr)}' and part_type='{SqlValue(partsingale.part_type)}' and attr_code = '{SqlValue(item.AttrCode)}';");
                                insertattrlist.Add(inserattr);
                            }
                            else
                            {
                                insertattrlist.Add(inserattr);
                            }

                            // Old and new value in this log row are both the imported value, and
                            // lot_nbr is empty, because material attributes are not tied to a lot.
                            var attrLog = new config_mat_attr_log()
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
                            attrloglist.Add(attrLog);
                        }
                        else
                        {
                            // Rejected rows add text to result and are skipped, while the other
                            // rows are still imported. For example, with three rows and one
                            // unknown code, two rows are written and the returned text holds one
                            // message.
                            result = result + $"物料编码:【{item.PartNbr}】的物料属性代码:【{item.AttrCode}】不存在,请去物料属性管理页面维护;";
                        }
                    }
                    else
                    {
                        result = result + $"物料编码:【{item.PartNbr}】不存在请先添加物料;";
                    }
                }
                // Whatever was collected is written even if result already holds messages. A
                // non-empty return value can therefore come back after a partly successful import.
                using (var mesMain = Config.MesMain())
                {
                    var sqldeleteText = sqldelete.ToString();
                    mesMain.InTran(() =>
                    {
                        if (sqldeleteText.NotEmpty())
                        {
                            // The batch of delete statements is logged in full before it runs.
                            _logger.LogInformation($"物料属性删除sql:{sqldeleteText}");
                            mesMain.Execute(sqldeleteText);
                        }

                        mesMain.BulkCopy<config_mat_attr>(insertattrlist);
                        mesMain.BulkCopy<config_mat_attr_log>(attrloglist);
                    });
                }

                _logger.LogInformation("导入成功");
                return result;
            }
            else
            {
                // Returned when the master part query gives null. Nothing is written in that case.
                return "导入物料编码都不存在请检查导入数据";
            }
        }

        /// <summary>
        /// 获取供应商列表
        /// </summary>
        /// <returns></returns>
        public List<object> GetAllSupplier()
        {
            // Returns the supplier list straight from the repository.
            return _masterSupplierRepository.GetAllSupplierList();
        }

        public void Partial(PartialModel[] items, string user)
        {
            // A null array is refused up front. An empty array runs an empty transaction.
            if (items == null)
            {
                throw new ArgumentNullException(nameof(items));
            }
            // All items run inside one _unitOfWork.InTran call. AddPartial reports problems by
            // throwing, and a throw ends the loop at that item, so later items are not processed.
            _unitOfWork.InTran(() =>
            {
                foreach (var item in items)
                {
                    AddPartial(item, user);
                }
            });
        }
        /// <summary>
        /// 子批分批
        /// </summary>
        /// <param name="item"></param>
        /// <param name="user"></param>
        /// <returns></returns>
        public void Partial(PartialModel item, string user)
        {
            // Runs a single split inside its own _unitOfWork.InTran call.
            _unitOfWork.InTran(() =>
            {
                AddPartial(item, user);
            });
        }
        /// <summary>
        /// 子批分批方法
        /// </summary>
        /// <param name="item"></param>
        /// <param name="user"></param>
        /// <exception cref="ArgumentNullException"></exception>
        /// <exception cref="Exception"></exception>
        private void AddPartial(PartialModel item, string user)
        {
            // Errors are signalled only by exceptions, never by return values. This lets both
            // Partial overloads stop at the first failure.
            if (item == null)
            {
                throw new ArgumentNullException(nameof(item));
            }
            var validator = new PartialModelValidator();
            var validateResult = validator.Validate(item);

            if (!validateResult.IsValid)
            {
                throw new Exception(validateResult.Errors[0].ErrorMessage);
            }
            // The lot number is upper-cased before the duplicate check and the insert, so "ab1"
            // and "AB1" count as the same lot.
            item.LotNbr = item.LotNbr.ToUpper();   //转换大写
            //检查信息是否重复
            var checkLotExist = _packMaterialLotRepository.QueryList(it => it.lot_nbr == item.LotNbr);
            if (checkLotExist.Any())
            {
                throw new Exception(Lang.KH2(132517, $"子批号【{item.LotNbr}】已存在，无法新增。"));
            }
            //检查信息是否存在
            var batchInfo = _originBatchesRepository.QuerySingle(x => x.workorder == item.WorkOrder && x.orig_batch_nbr == item.ErpPartLot);
            if (batchInfo == null)
            {
                throw new Exception($"母批【{item.ErpPartLot}】不存在。");
            }
            //检查库存是否足够
            if (batchInfo.surplus_qty < decimal.Zero)
            {
                throw new Exception($"母批【{item.ErpPartLot}】余量不足，无法分批。");
            }
            if (batchInfo.surplus_qty < item.LotQty)
            {
                throw new Exception($"母批【{item.ErpPartLot}】余量不足，无法分批。");
            }
            //查询属性表并复制给子批
            var checkAttr = _configMatAttrRepository.QueryList(s => s.part_nbr == item.BomPartNbr && s.part_type == "CELL");
            List<config_mat_cell_attr> insertCellAttr = new List<config_mat_cell_attr>();
            List<config_mat_attr> insertAttr = new List<config_mat_attr>();
            foreach (var attr in checkAttr)
            {
                if (attr.part_type == "CELL")
                {
                    insertCellAttr.Add(new config_mat_cell_attr()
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
                    insertAttr.Add(new config_mat_attr()
                    {
                        part_nbr = attr.part_nbr,
                        attr_code = attr.attr_code,
                        attr_value = attr.attr_value,
                        attr_valuecode = attr.attr_valuecode
                    });
                }

            }
            // The attribute rows are added before the lot itself. A failure here throws before the
            // lot row is inserted.
            if (insertCellAttr.Count > 0)
            {
                if (!_configMatCellAttrRepository.AddList(insertCellAttr))
                {
                    throw new Exception(Lang.KH2(132518, $"子批【{item.LotNbr}】属性同步失败。"));
                }
            }
            if (insertAttr.Count > 0)
            {
                if (!_configMatAttrRepository.AddList(insertAttr))
                {
                    throw new Exception(Lang.KH2(132518, $"子批【{item.LotNbr}】属性同步失败。"));
                }
            }
            //创建子批
            var insertItem = new pack_material_lot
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
                gluetype = item.GlueType // 胶水型号 
            };
            if (!_packMaterialLotRepository.Insert(insertItem))
            {
                throw new Exception(Lang.KH2(132519, $"子批【{item.LotNbr}】插入失败。"));
            }
            //母批剩余
            if (!_originBatchesRepository.UpdateNumber(item.ErpPartLot, item.LotQty, item.WorkOrder, item.BomPartNbr))
            {
                throw new Exception(Lang.KH2(132520, $"更新母批【{item.ErpPartLot}】失败。"));
            }
        }

        /// <summary>
        /// 子批合并
        /// </summary>
        /// <param name="model"></param>
        /// <param name="user"></param>
        /// <returns></returns>
        public string Union(UnionModel model, string user)
        {
            var result = "";
            var validator = new UnionModelValidator();
            var validateResult = validator.Validate(model);

            // Uses the same validation pattern as CreateOrigin: the first failed rule is returned
            // and nothing is written.
            if (!validateResult.IsValid)
            {
                return validateResult.Errors[0].ErrorMessage;
            }

            // At least one donor lot is required.
            if (!model.FromBatchList.Any())
            {
                return Lang.KH2(132521, "没有选提供数量的批次号");
            }

            try
            {
                _unitOfWork.BeginTran();
                // The receiving lot must exist under the same work order as the donors. The
                // receiver's quantity is read here, before any donor is changed.
                var toBatch = _packMaterialLotRepository.QuerySingle(it =>
                    it.lot_nbr == model.ToBatch && it.workorder == model.WorkOrder
                );
                if (toBatch == null)
                {
                    _unitOfWork.RollBackTran();
                    return Lang.KH2(20836, "子批【{0}】不存在", model.ToBatch);
                }

                // Sums the remaining quantities of the donors. For donors with 30 and null
                // remaining, totalQty becomes 30, because a null counts as zero.
                decimal totalQty = 0;
                foreach (string fromBatch in model.FromBatchList)
                {
                    // Each donor must exist under the same work order and carry the same part
                    // number as the receiver. A mismatch rolls back everything done for earlier
                    // donors.
                    var fromBatchInfo = _packMaterialLotRepository.QuerySingle(it =>
                        it.lot_nbr == fromBatch && it.workorder == model.WorkOrder
                    );
                    if (fromBatchInfo == null)
                    {
                        _unitOfWork.RollBackTran();
                        return Lang.KH2(20836, "子批【{0}】不存在", fromBatch);
                    }

                    if (toBatch.part_nbr != fromBatchInfo.part_nbr)
                    {
                        _unitOfWork.RollBackTran();
                        return Lang.KH2(132524, "提供数量的子批【{0}】与接受数量的子批【{1}】物料编号不同。【{2}】-【{3}】"
                            , fromBatch, model.ToBatch, fromBatchInfo.part_nbr, toBatch.part_nbr);
                    }

                    //日志
                    var logInfo = new MergeLot_Log()
                    {
                        Username = user,
                        Create_Date = DateTime.Now,
                        Main_Batch = fromBatch,
                        Passive_Batch = model.ToBatch,
                        Lot_Qty = fromBatchInfo.lot_qty_remaining.ToString(),
                        WorkOrder = model.WorkOrder
                    };
                    if (!_mergeLotLogRepository.Insert(logInfo))
                    {
                        _unitOfWork.RollBackTran();
                        return Lang.KH2(132525, "插入日志失败。【{0}】", JsonConvert.SerializeObject(logInfo));
                    }

                    totalQty += fromBatchInfo.lot_qty_remaining.HasValue ? fromBatchInfo.lot_qty_remaining.Value : 0;

                    // The in-memory donor is also set to zero, so a failure message below shows
                    // the donor with zero remaining.
                    fromBatchInfo.lot_qty_remaining = 0;
                    // Each donor's remaining quantity is set to zero in the database through
                    // UpdateOrLot as soon as it has been logged.
                    if (!_packMaterialLotRepository.UpdateOrLot(decimal.Zero, fromBatchInfo.lot_nbr, model.WorkOrder))
                    {
                        _unitOfWork.RollBackTran();
                        return Lang.KH2(132526, "合并批次数量修改失败。【{0}】", JsonConvert.SerializeObject(fromBatchInfo));
                    }
                }

                // totalQty is the sum taken from the donors; Update sets the remaining quantity, so
                // the receiver's own remaining quantity is added to it.
                if (!_packMaterialLotRepository.Update(totalQty + (toBatch.lot_qty_remaining ?? 0), model.ToBatch, model.WorkOrder))
                {
                    // For example, donors with 30 and 20 and a receiver with 10 end with the
                    // donors at 0 and the receiver at 60.
                    _unitOfWork.RollBackTran();
                    return Lang.KH2(132527, "总量更新失败");
                }

                _unitOfWork.CommitTran();
            }
            catch (Exception ex)
            {
                // An exception rolls back all donor changes and logs, so the merge happens
                // completely or not at all.
                _unitOfWork.RollBackTran();
                _logger.LogError(ex, $"{ex.Message }--{ex.StackTrace}");
                result = Lang.KH2(130666, "执行异常");
            }

            return result;
        }

        /// <summary>
        /// 通过子批号获取子批信息   
        /// </summary>
        /// <returns></returns>
        public object GetMaterialLotByLotNbr(string lotNbr, string workorder)
        {
            // Returns null when either key is missing, without calling the repository.
            if (string.IsNullOrEmpty(lotNbr))
            {
                return null;
            } 
            if (string.IsNullOrEmpty(workorder))
            {
                return null;
            }
            return _packMaterialLotRepository.GetMaterialLotByLotNbr(lotNbr,workorder);
        }
        /// <summary>
        /// 子批损坏
        /// </summary>
        /// <param name="lotNbr"></param>
        /// <param name="user"></param>
        /// <returns></returns>
        public string DestroyByLotNbr(string lotNbr, string user,string workorder)
        {
            var result = "";

            // Only the lot number is checked here. The work order is passed on as given to every
            // lookup below.
            if (string.IsNullOrEmpty(lotNbr))
            {
                return Lang.KH2(132528, "请选择需要损坏的子批号");
            }

            try
            {
                // Each refusal below rolls back before returning, so no partial damage is
                // recorded.
                _unitOfWork.BeginTran();
                //如果绑定机台 则提示
                if (_wksComponentRepository.QuerySingle(s => s.lot_nbr == lotNbr && s.workorder == workorder) != null)
                {
                    _unitOfWork.RollBackTran();
                    return Lang.KH2(130251, "【子批【{0}】】已绑定不能损坏", lotNbr);
                }

                // The lot row is read before it is destroyed. Its remaining quantity and parent
                // batch are needed for the parent update, and its serialised form goes into the
                // log.
                var materialLot = _packMaterialLotRepository.QuerySingle(it => it.lot_nbr == lotNbr && it.workorder == workorder);
                if (materialLot == null)
                {
                    _unitOfWork.RollBackTran();
                    return Lang.KH2(132529, "【子批【{0}】】数据不存在", lotNbr);
                }
                if (!_packMaterialLotRepository.DestroyByLotNbr(lotNbr, workorder))
                {
                    _unitOfWork.RollBackTran();
                    return Lang.KH2(130252, "【子批【{0}】】损坏失败", lotNbr);

                }
                // Adds the lot's remaining quantity to damage_qty of its parent under the same
                // work order. For example, 12 remaining on a parent with damage_qty 3 gives 15.
                // The text values are passed through SqlValue, while the quantity is inserted as a
                // number.
                string updateSQL = string.Format("update [dbo].[batches_OriginBatches]  SET damage_qty=damage_qty+{0}  WHERE workorder = '{1}' and orig_batch_nbr = '{2}'", materialLot.lot_qty_remaining, SqlValue(materialLot.workorder), SqlValue(materialLot.orig_batch_nbr));
                var updateRow = _originBatchesRepository.ExecuteSql(updateSQL);

                // No matching parent row counts as a failure, which rolls back the destroy above.
                if (updateRow < 1)
                {
                    _unitOfWork.RollBackTran();
                    return Lang.KH2(130252, "【子批【{0}】】损坏失败", lotNbr);
                }

                //添加损坏日志
                var insertIntoLog = _rollbackRecordRepository.AddSingleBool(new RollbackRecord()
                {
                    ProcessId = "",
                    OperateMethod = "api/materialIssue/destroyByLotNbr",
                    OperateUser = user,
                    CreateTime = DateTime.Now,
                    OperateTable = "pack_material_lot",
                    OperateParam = JsonConvert.SerializeObject(materialLot),
                    OperateCount = 1
                });
                if (!insertIntoLog)
                {
                    _unitOfWork.RollBackTran();
                    return Lang.KH2(132532, "【子批【{0}】】损坏日志记录失败", lotNbr);
                }
                _unitOfWork.CommitTran();
            }
            catch (Exception ex)
            {
                _unitOfWork.RollBackTran();
                _logger.LogError(ex, $"{ex.Message }--{ex.StackTrace}");
                result = Lang.KH2(130666, "执行异常");
            }

            return result;
        }
        /// <summary>
        /// 子批删除
        /// </summary>
        /// <param name="lotNbr"></param>
        /// <param name="user"></param>
        /// <returns></returns>
        public void DeleteLotNbr(string lotNbr, string user, string workorder)
        {

            // An empty lot number throws ArgumentNullException carrying the localized text as its
            // message.
            if (string.IsNullOrEmpty(lotNbr))
            {
                string msg = Lang.KH2(132533, "请选择需要删除的子批号");
                throw new ArgumentNullException(nameof(lotNbr), msg);
            }

            // Every check and write runs inside one _unitOfWork.InTran call. Each refusal throws,
            // which ends that call.
            _unitOfWork.InTran(() =>
            {
                //如果绑定机台 则提示
                if (_wksComponentRepository.QuerySingle(s => s.lot_nbr == lotNbr && s.workorder == workorder) != null)
                {
                    throw new Exception(Lang.KH2(130251, "子批【{0}】已绑定机台，不能删除。", lotNbr));
                }
                //查下是否有关联绑定环节  有的话不能删除
                string sql = $"select count(*) as [count] from wks_component_auto where workorder = '{SqlValue(workorder)}' and lot_nbr = '{SqlValue(lotNbr)}'";
                var result = _wksComponentRepository.GetBySQL(sql);
                // The single row from the count query is read dynamically through its count
                // column.
                if (((dynamic)result.First()).count > 0)
                {
                    throw new Exception(Lang.KH2(130251, "子批【{0}】已绑定机台，不能删除。", lotNbr));

                }
                var materialLot = _packMaterialLotRepository.QuerySingle(it => it.lot_nbr == lotNbr && it.workorder == workorder);
                if (materialLot == null)
                {
                    throw new Exception(Lang.KH2(130254, "子批【{0}】数据不存在", lotNbr));
                }
                //子批已使用不能删
                if (materialLot.lot_qty_remaining < materialLot.lot_qty)
                {
                    throw new Exception(Lang.KH2(132717, "子批【{0}】已经使用，不能删除。", lotNbr));
                }

                // The lot's remaining quantity goes back to surplus_qty of the parent that matches
                // on batch, work order and part. A parent with surplus 100 gets 150 back from a
                // lot with 50 remaining.
                var sql2 = $"UPDATE [dbo].[batches_OriginBatches]  set surplus_qty = surplus_qty+{materialLot.lot_qty_remaining}  where orig_batch_nbr  = '{SqlValue(materialLot.orig_batch_nbr)}' and workorder ='{SqlValue(materialLot.workorder)}' and part_nbr = '{SqlValue(materialLot.part_nbr)}'";
                var updateRow = _originBatchesRepository.ExecuteSql(sql2);

                if (updateRow < 1)
                {
                    throw new Exception(Lang.KH2(130255, "子批【{0}】向母批返还剩余数量失败", lotNbr));
                }

                // The lot row is deleted only after its quantity has been returned to the parent.
                if (!_packMaterialLotRepository.Delete(it => it.lot_nbr == lotNbr && it.workorder == workorder))
                {
                    throw new Exception(Lang.KH2(130249, "【子批【{0}】】删除失败", lotNbr));
                }

                // Cell attributes are deleted by lot number alone, and the result of this call is
                // not checked.
                _configMatCellAttrRepository.Delete(it => it.lot_nbr == lotNbr);

                //添加删除日志
                var insertIntoLog = _rollbackRecordRepository.AddSingleBool(new RollbackRecord()
                {
                    ProcessId = "",
                    OperateMethod = "api/materialIssue/deleteLotNbr",
                    OperateUser = user,
                    CreateTime = DateTime.Now,
                    OperateTable = "pack_material_lot",
                    OperateParam = JsonConvert.SerializeObject(materialLot),
                    OperateCount = 1
                });
                if (!insertIntoLog)
                {
                    throw new Exception(Lang.KH2(130250, "【子批【{0}】】删除日志记录失败", lotNbr));
                }
            });
        }

        /// <summary>
        /// 子批隐藏
        /// </summary>
        /// <param name="lotNbr"></param>
        /// <param name="user"></param>
        /// <returns></returns>
        public string HideLotNbr(string lotNbr, string user, string workorder)
        {
            var result = "";

            // Only the lot number is required; the work order goes into the SQL as given.
            if (string.IsNullOrEmpty(lotNbr))
            {
                return Lang.KH2(132539, "请选择需要隐藏的子批号");
            }

            //隐藏子批号
            string sql = $@"update pack_material_lot set is_show = 1  where lot_nbr='{SqlValue(lotNbr)}' and workorder='{SqlValue(workorder)}'";
            int affectedRows = _packMaterialLotRepository.ExecuteSql(sql);
            // No row updated means no lot matched the lot and work order pair, which is reported
            // as a failure.
            if (affectedRows < 1)
            {
                return Lang.KH2(130256, "【子批【{0}】】隐藏失败", lotNbr);
            }
            return result;
        }

        public string AutoFeeding(AutoFeedingModel model, string user)
        {
            var result = "";
            // The four checks run in order and only the first failure is returned.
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
            if (!model.BomList.Any())
            {
                return Lang.KH2(21232, "请至少选择一条上料物料");
            }
            try
            {
                //开启事务
                _unitOfWork.BeginTran();

                //获取当前启用的上料机台
                string[] processCodes = model.BomList.Select(x => x.process_code).Distinct();
                //获取需要的工站信息
                var wksList = _configWorkStationRepository.GetWksList(model.AreaCode, model.LineId, processCodes);
                string originsql = string.Empty;
                string packsql = string.Empty;
                //批次信息批量添加
                var insertOrigin = new List<batches_OriginBatches>();
                //存放按照工艺站点分的子批信息
                var insertLot = new List<autoFeedingLot>();
                //单子批信息批量添加
                var insertLotAttr = new List<config_mat_cell_attr>();
                // Collects the binding rows between new lots and stations, built after the loop.
                var wksComponentAuto = new List<wks_component_auto>();

                foreach (var item in model.BomList)
                {

                    #region 母批迭代
                    // Looks up existing parents for this work order, part and supplier, oldest
                    // first. The newest parent (Last) takes the fed quantity.
                    var originList = _originBatchesRepository.GetOriginBySupplier(item.workorder, item.bom_part_nbr, item.supplier_code).OrderBy(x => x.CreateDate);
                    if (originList.Count() > 0)
                    {
                        //母批量增加
                        var originSingle = originList.Last();
                        // Adds the fed number to both originIssue_qty and used_qty, so surplus_qty
                        // stays the same. For example, number 5 on issue 100 and used 40 gives 105
                        // and 45. The statements are collected in originsql and run together
                        // later.
                        originsql += $@"UPDATE [mes_main].[dbo].[batches_OriginBatches]
                        SET originIssue_qty = originIssue_qty + {item.number},used_qty = used_qty  + {item.number}
                        WHERE orig_batch_nbr = '{SqlValue(originSingle.orig_batch_nbr)}'
                        AND workorder = '{SqlValue(item.workorder)}'";

                        // When the parent already has lots, only the last one listed is topped up
                        // by the same number, on both lot_qty and lot_qty_remaining. No new lot or
                        // binding is created in that case.
                        var insertLotList = _packMaterialLotRepository.GetLotNumberList(item.workorder, originSingle.orig_batch_nbr);
                        if (insertLotList.Count() > 0)
                        {
                            var insertLotSingle = insertLotList.Last();
                            packsql += $@"UPDATE [mes_main].[dbo].[pack_material_lot]
                            SET lot_qty = lot_qty + {item.number},lot_qty_remaining = lot_qty_remaining  + {item.number}
                            WHERE lot_nbr = '{SqlValue(insertLotSingle.lot_nbr)}' and orig_batch_nbr = '{SqlValue(originSingle.orig_batch_nbr)}'
                            AND workorder = '{SqlValue(item.workorder)}'";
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
                            // The new lot is wrapped with its process code and part type so that
                            // the station binding step can find its stations later.
                            insertLot.Add(new autoFeedingLot()
                            {
                                process_code = item.process_code,
                                part_type = item.part_type,
                                insertLot = insertLotEntity
                            });

                            #region 属性信息
                            // For CELL parts, the attributes from GetIssueAttr for the BOM part
                            // are copied onto the new lot by lot number, the same way AddPartial
                            // does.
                            if (item.part_type == "CELL")
                            {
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
                        insertOrigin.Add(insertOriginEntity);

                        // The lot's name builds on the new parent's name. It takes a second
                        // timestamp, so it becomes part_timestamp_timestamp.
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
                        insertLot.Add(new autoFeedingLot()
                        {
                            process_code = item.process_code,
                            part_type = item.part_type,
                            insertLot = insertLotEntity
                        });

                        #region 属性信息
                        if (item.part_type == "CELL")
                        {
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
                // Each new lot is bound to every station of its process. Three new lots of a
                // process with two stations give six binding rows. A process with no station rolls
                // back the whole call and returns before anything is written.
                if (insertLot.Count() > 0)
                {
                    foreach (var insertLotSingle in insertLot)
                    {
                        var wksListTemp = wksList.Where(x => x.process_code == insertLotSingle.process_code).ToList();
                        //上料机台添加
                        if (wksListTemp.Count() > 0)
                        {
                            wksListTemp.ForEach(x =>
                            {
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
                            _unitOfWork.RollBackTran();
                            return Lang.KH2(132507, "站点{0}没有机台号，请检查！", insertLotSingle.process_code);
                        }
                    }
                }
                #endregion

                //sql批量更新母批与子批数量
                if (originsql.NotEmpty())
                {
                    if (_originBatchesRepository.ExecuteSql(originsql) < 1)
                    {
                        _unitOfWork.RollBackTran();
                        return Lang.KH2(21236, "母批次数据更新失败");
                    }
                }
                if (packsql.NotEmpty())
                {
                    // The queued lot top-ups are checked the same way, with their own message.
                    if (_packMaterialLotRepository.ExecuteSql(packsql) < 1)
                    {
                        _unitOfWork.RollBackTran();
                        return Lang.KH2(21237, "子批次数据更新失败");
                    }
                }

                //新添加母批信息
                if (insertOrigin.Count() > 0)
                {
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
                        // InsertWksComponent reports failure as a non-empty string, which is
                        // included in the returned message.
                        var result2 = _workOrderInfoRepository.InsertWksComponent(item);
                        if (result2.NotEmpty())
                        {
                            _unitOfWork.RollBackTran();
                            return Lang.KH2(132514, "日志插入失败。【{0}】", result2);
                        }
                    }
                }
                // The commit is reached only after every update and insert has succeeded.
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

        //  历史领料数据中 未回库的做逆操作
        public string ReturnMaterial(AutoFeedingModel model, string user)
        {
            var result = "";
            // The same first three checks as AutoFeeding, plus a batch number. BomList is not used
            // by this method.
            if (model.WorkOrder.IsEmpty()) return Lang.KH2(20808, "工单号不能为空");
            if (model.AreaCode.IsEmpty()) return Lang.KH2(20515, "车间编码不能为空");
            if (model.LineId.IsEmpty()) return Lang.KH2(21234, "线别不能为空");
            if (model.Batch.IsEmpty()) return Lang.KH2(41048, "批次号不能为空");
            try
            {
                // Lists the lots that belong to this work order and parent batch. With no lots
                // there is nothing to unbind, so the method returns a message.
                var batchInfo = _packMaterialLotRepository.GetLotNumberList(model.WorkOrder, model.Batch);
                if (batchInfo.Count == 0)
                {
                    return Lang.KH2(41049, "工单【{0}】、批次【{1}】不存在明细信息", model.WorkOrder, model.Batch);
                }
                //  批次号，只能在一个线体内
                string sql = $@"
                        delete a
                        from mes_main.dbo.wks_component_auto a
                        left join mes_main.dbo.config_workstation b on a.wks_id = b.wks_id
                        where b.area_code = '{SqlValue(model.AreaCode)}' and b.line_id = '{SqlValue(model.LineId)}' and a.lot_nbr in ('{batchInfo.Select(x => SqlValue(x.lot_nbr)).Join("','")}') and a.workorder = '{SqlValue(model.WorkOrder)}'";

                // The delete uses its own MesMain connection and commits on its own; the unit of
                // work only reads. Zero deleted rows counts as a failure.
                using (var mesMain = Config.MesMain())
                {
                    var result2 = mesMain.Execute(sql);
                    // When Execute reports failure, its message is returned as it is.
                    if (!result2.Success) return result2.Message;
                    if (result2.Rows < 1)
                    {
                        return Lang.KH2(41050, "工单【{0}】、批号【{0}】。解绑失败", model.WorkOrder, model.Batch);
                    }
                }
            }
            catch (Exception ex)
            {
                _unitOfWork.RollBackTran();
                _logger.LogError(ex, $"{ex.Message }--{ex.StackTrace}");
                result = Lang.KH2(130666, "执行异常");
            }

            return result;
        }

        /// <summary>
        /// 上料: the forward of ReturnMaterial. The sub-batches of the work order's batch are bound (wks_component_auto)
        /// to the line's stations of the processes that BomList names, as AutoFeeding binds the sub-batches it creates.
        /// Returns an empty string on success, else the message.
        /// </summary>
        public string LoadingMaterial(AutoFeedingModel model, string user)
        {
            // Uses the same checks as ReturnMaterial, plus at least one BOM row, since the rows
            // choose which processes are bound.
            if (model.WorkOrder.IsEmpty()) return Lang.KH2(20808, "工单号不能为空");
            if (model.AreaCode.IsEmpty()) return Lang.KH2(20515, "车间编码不能为空");
            if (model.LineId.IsEmpty()) return Lang.KH2(21234, "线别不能为空");
            if (model.Batch.IsEmpty()) return Lang.KH2(41048, "批次号不能为空");
            if (model.BomList == null || !model.BomList.Any()) return Lang.KH2(21232, "请至少选择一条上料物料");
            // Binds existing lots of the batch and creates none, unlike AutoFeeding. An unknown
            // work order and batch pair returns before any station lookup.
            var batchInfo = _packMaterialLotRepository.GetLotNumberList(model.WorkOrder, model.Batch);
            if (batchInfo.Count == 0)
            {
                return Lang.KH2(41049, "工单【{0}】、批次【{1}】不存在明细信息", model.WorkOrder, model.Batch);
            }
            // One query fetches the stations of every process named in BomList.
            var wksList = _configWorkStationRepository.GetWksList(model.AreaCode, model.LineId, model.BomList.Select(x => x.process_code).Distinct().ToArray());
            // Every process must have at least one station on this line. The check runs before the
            // transaction, so a missing station returns with nothing written.
            foreach (var item in model.BomList)
            {
                if (!wksList.Any(x => x.process_code == item.process_code))
                {
                    return Lang.KH2(132507, "站点{0}没有机台号，请检查！", item.process_code);
                }
            }
            // InTran returns the inner "" on success. A binding insert that fails throws, which
            // ends the call at that point.
            return _unitOfWork.InTran(() =>
            {
                foreach (var item in model.BomList)
                {
                    // Writes one binding for each BOM row, station of its process and lot. With
                    // two BOM rows whose processes have two and one stations, and three lots, that
                    // makes (2 + 1) × 3 = 9 rows.
                    foreach (var wks in wksList.Where(x => x.process_code == item.process_code))
                    {
                        foreach (var lot in batchInfo)
                        {
                            // The part type comes from the BOM row, while the work order and part
                            // number come from the lot itself.
                            var result2 = _workOrderInfoRepository.InsertWksComponent(new wks_component_auto()
                            {
                                _key = Apewer.TextUtility.Key(),
                                _flag = 1L,
                                wks_id = wks.wks_id,
                                workorder = lot.workorder,
                                lot_nbr = lot.lot_nbr,
                                part_type = item.part_type,
                                part_nbr = lot.part_nbr,
                                created = DateTime.Now.Stamp(true),
                                created_lucid = DateTime.Now.Lucid(true, true, true, true)
                            });
                            if (result2.NotEmpty())
                            {
                                throw new Exception(Lang.KH2(132514, "日志插入失败。【{0}】", result2));
                            }
                        }
                    }
                }
                return "";
            });
        }

        /// <summary>
        /// SQL 字符串字面量转义
        /// </summary>
        private static string SqlValue(string value)
        {
            // Doubles every single quote so the value can sit inside a quoted SQL literal, for
            // example AB'1 becomes AB''1. A null value returns null. Every text value placed into
            // hand-built SQL in this class goes through here, while numbers are inserted directly.
            return value?.Replace("'", "''");
        }
    }
}
