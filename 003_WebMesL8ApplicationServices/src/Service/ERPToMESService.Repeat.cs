/*
 * Carries planning-system requests into the execution database and reports each outcome as a
 * string: an empty string means success, and any other text is the reason for a refusal or
 * failure. AddProduct and AddMasterPart check the incoming material model, refuse duplicates, and
 * insert master part, authorization, product and product-log rows. AddWorkOrder checks the sales
 * order and its remaining quantity, then writes a work order and a matching log row.
 * DeleteWorkOrder removes each requested work order, with its gear and pack settings, when nothing
 * downstream refers to it yet. The write paths open a transaction on the shared unit of work with
 * BeginTran and end it with CommitTran or RollBackTran, and every caught exception is logged with
 * its message and stack trace.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Newtonsoft.Json;
using WebMes_L8.Application.Services.IService;
using WebMes_L8.Infrastructure.Entity.L8;
using WebMes_L8.Infrastructure.Interfaces.IWorkOrder;
using WebMes_L8.Infrastructure.unitOfWork;
using Microsoft.Extensions.Logging;
using WebMes_L8.Domain.ViewModel;
using WebMes_L8.Infrastructure.Interfaces.IMaterial;
using WebMes_L8.Infrastructure.Interfaces.ISystem;

namespace WebMes_L8.Application.Services.Service
{
    /// <summary>
    /// Keeps no state beyond the injected dependencies, so each call works only from its argument
    /// and the database.
    /// </summary>
    public class ERPToMESService : IERPToMESService
    {
        private readonly ILogger<ERPToMESService> _logger;
        /// <summary>
        /// The write methods wrap their repository inserts and deletes in BeginTran, then
        /// CommitTran or RollBackTran, on this unit of work; DeleteWorkOrder opens one transaction
        /// per work order.
        /// </summary>
        private readonly IUnitOfWork _unitOfWork;
        private readonly IWorkOrderInfoRepository _workOrderInfoRepository;
        private readonly IWorkOrderLogRepository _workOrderLogRepository;
        private readonly IOrderDataRepository _orderDataRepository;
        private readonly IWorkOrderRepository _workOrderRepository;
        private readonly IAssemblyStatusRepository _assemblyStatusRepository;
        private readonly INormalGearRepository _normalGearRepository;
        private readonly ICfgBomMfgRepository _cfgBomMfgRepository;
        private readonly ICfgBomRepository _cfgBomRepository;
        private readonly IWoPackConditionRepository _woPackConditionRepository;
        private readonly IDfSourceRepository _dfSourceRepository;
        private readonly IWoRuleBandRepository _woRuleBandRepository;
        private readonly IRuleCreateNewWorkOrderRepository _ruleCreateNewWorkOrderRepository;
        private readonly ICodeSectionRepository _codeSectionRepository;
        private readonly IWoAttributeDataRepository _woAttributeDataRepository;
        private readonly IWoAttributeOptionRepository _woAttributeOptionRepository;
        private readonly ICfgProductLogRepository _cfgProductLogRepository;
        private readonly ICfgProductRepository _cfgProductRepository;
        private readonly IMasterPartRepository _masterPartRepository;
        private readonly IPartTypeRepository _partTypeRepository;
        private readonly IProductAuthorizedStateRepository _productAuthorizedStateRepository;

        /// <summary>
        /// Stores each injected dependency in its field as given and calls nothing, so construction
        /// has no side effects.
        /// </summary>
        public ERPToMESService(ILogger<ERPToMESService> logger
            , IUnitOfWork unitOfWork
            , IWorkOrderInfoRepository workOrderInfoRepository
            , IWorkOrderLogRepository workOrderLogRepository
            , IOrderDataRepository orderDataRepository
            , IWorkOrderRepository workOrderRepository
            , IAssemblyStatusRepository assemblyStatusRepository
            , INormalGearRepository normalGearRepository
            , ICfgBomMfgRepository cfgBomMfgRepository
            , ICfgBomRepository cfgBomRepository
            , IWoPackConditionRepository woPackConditionRepository
            , IDfSourceRepository dfSourceRepository
            , IWoRuleBandRepository woRuleBandRepository
            , IRuleCreateNewWorkOrderRepository ruleCreateNewWorkOrderRepository
            , IWoAttributeOptionRepository woAttributeOptionRepository
            , ICfgProductRepository cfgProductRepository
            , ICfgProductLogRepository cfgProductLogRepository
            , IMasterPartRepository masterPartRepository
            , IProductAuthorizedStateRepository productAuthorizedStateRepository
            , IPartTypeRepository partTypeRepository
            , ICodeSectionRepository codeSectionRepository
            , IWoAttributeDataRepository woAttributeDataRepository)
        {
            _logger = logger;
            _unitOfWork = unitOfWork;

            _workOrderInfoRepository = workOrderInfoRepository;
            _workOrderLogRepository = workOrderLogRepository;
            _orderDataRepository = orderDataRepository;
            _workOrderRepository = workOrderRepository;
            _assemblyStatusRepository = assemblyStatusRepository;
            _normalGearRepository = normalGearRepository;
            _cfgBomMfgRepository = cfgBomMfgRepository;
            _cfgBomRepository = cfgBomRepository;
            _woPackConditionRepository = woPackConditionRepository;
            _dfSourceRepository = dfSourceRepository;
            _woRuleBandRepository = woRuleBandRepository;
            _ruleCreateNewWorkOrderRepository = ruleCreateNewWorkOrderRepository;
            _codeSectionRepository = codeSectionRepository;
            _woAttributeOptionRepository = woAttributeOptionRepository;
            _woAttributeDataRepository = woAttributeDataRepository;
            _cfgProductRepository = cfgProductRepository;
            _cfgProductLogRepository = cfgProductLogRepository;
            _masterPartRepository = masterPartRepository;
            _productAuthorizedStateRepository = productAuthorizedStateRepository;
            _partTypeRepository = partTypeRepository;
        }

        /// <summary>
        /// 添加产品
        /// </summary>
        /// <param name="model"></param>
        /// <returns></returns>
        public string AddProduct(ERP_MaterialAddModel model)
        {
            // ret stays empty unless the catch block sets it, so reaching the end without an
            // exception reports success.
            string ret = "";
            // Both code and description are required; a null or empty value in either returns
            // before any database call.
            if (string.IsNullOrEmpty(model.MaterialCode) || string.IsNullOrEmpty(model.MaterialDesc))
            {
                return "参数异常";
            }

            try
            {
                //查询产品是否已存在
                var productList = _cfgProductRepository.GetProductList(model.MaterialCode);

                if (productList.Any())
                {
                    return "产品已存在";
                }

                //添加物料信息
                var masterPartList = _masterPartRepository.GetPartListByPartNumProduct(model.MaterialCode);

                if (!masterPartList.Any())
                {
                    // Part type is fixed to MODULE and active_flag to 1 here, while AddMasterPart
                    // takes the type from the model and sets active_flag to 0.
                    var masterPart = new master_part()
                    {
                        bom_part_nbr = model.MaterialCode,
                        part_type = "MODULE",
                        descriptions = model.MaterialDesc,
                        active_flag = 1,
                        CreateTime = DateTime.Now,
                    };

                    // An insert count of zero or less counts as failure. This insert runs before
                    // BeginTran, so it is not part of the transaction that covers the three
                    // inserts below.
                    if (_masterPartRepository.Insert(masterPart) <= 0)
                    {
                        return "产品类型信息插入异常";
                    }
                }


                //添加授权信息
                var pas = new New_ProductAuthorizedState()
                {
                    product_code = model.MaterialCode,
                    family_code = "",
                    Authorized_state = false,
                    CreatData = DateTime.Now,
                    product_desc = model.MaterialDesc,
                    family_desc = ""
                };
                // The log row repeats the product defaults (zero ids, N/A weight and fg code, user
                // mesadmin) and records the add action in PerformActions.
                var cfgLog = new config_products_log()
                {
                    product_code = model.MaterialCode,
                    family_code = "",
                    process_group_id = 0,
                    crys_type_id = 0,
                    busbar_type_id = 0,
                    cell_qty = 0,
                    cell_color_id = 0,
                    mod_spec_id = 0,
                    mod_weight = "N/A",
                    fg_code = "N/A",
                    create_date = DateTime.Now,
                    last_update = DateTime.Now,
                    last_update_user = "mesadmin",
                    process_type = 0,
                    feature_code = 0,

                    PerformActions = "添加",
                };
                // The product is registered with zero ids and empty description and value text for
                // every attribute, and with an empty family code, as in the authorization row.
                var cfgProduct = new config_products()
                {
                    product_code = model.MaterialCode,
                    busbar_type_desc = "",
                    busbar_type_id = 0,
                    busbar_type_value = "",
                    crys_type_id = 0,
                    crys_type_desc = "",
                    crys_type_value = "",
                    mod_spec_id = 0,
                    mod_spec_desc = "",
                    mod_spec_value = "",
                    cell_qty = 0,
                    cell_qty_desc = "",
                    cell_qty_value = "",
                    process_type = 0,
                    process_type_desc = "",
                    process_type_value = "",
                    feature_code = 0,
                    feature_code_desc = "",
                    feature_code_value = "",
                    family_code = "",
                    mod_weight = "N/A",
                    fg_code = "N/A",
                    create_date = DateTime.Now,
                    last_update = DateTime.Now,
                    last_update_user = "mesadmin",
                    cell_color_id = 0,
                    cell_color_desc = "N/A",
                    cell_color_value = "N/A",
                    process_group_id = 0,
                };
                // One transaction covers the authorization, product and log inserts; if any of
                // them fails, all are rolled back and that step's message is returned, so either
                // all three rows exist or none do.
                _unitOfWork.BeginTran();

                if (_productAuthorizedStateRepository.Insert(pas) <= 0)
                {
                    _unitOfWork.RollBackTran();
                    return "产品状态插入异常";
                }
                if(_cfgProductRepository.Insert(cfgProduct) <= 0)
                {
                    _unitOfWork.RollBackTran();
                    return "产品插入异常";
                }
                if (_cfgProductLogRepository.Insert(cfgLog) <= 0)
                {
                    _unitOfWork.RollBackTran();
                    return "产品日志插入异常";
                }
                // After the commit ret is still empty, which tells the caller the product was
                // added.
                _unitOfWork.CommitTran();
            }
            catch (Exception ex)
            {
                _logger.LogError(ex, ex.Message + "--" + ex.StackTrace);
                // Unlike AddMasterPart, the caller gets the raw exception message back, not a
                // fixed text.
                ret = ex.Message;
                _unitOfWork.RollBackTran();
            }

            return ret;
        }

        /// <summary>
        /// A null or empty code returns every product; otherwise only rows whose product_code
        /// matches exactly, which may be an empty list.
        /// </summary>
        public List<config_products> GetProduct(string code)
        {
            if (!string.IsNullOrEmpty(code))
            {
                return _cfgProductRepository.QueryList(s => s.product_code == code);
            }
            return _cfgProductRepository.GetAllList();
        }

        /// <summary>
        /// 添加物料信息
        /// </summary>
        /// <param name="model"></param>
        public string AddMasterPart(ERP_MaterialAddModel model)
        {
            string ret = "";
            // Type, description and code are all required; a missing one returns before any
            // lookup.
            if (string.IsNullOrEmpty(model.MaterialType) || string.IsNullOrEmpty(model.MaterialDesc) ||
               string.IsNullOrEmpty(model.MaterialCode))
            {
                return "参数错误";
            }

            try
            {
                // The material type must already exist as a part type; a null result means it is
                // unknown, and nothing is written.
                var ms = _partTypeRepository.GetSingleData(model.MaterialType);
                if (ms == null)
                {
                    return "物料类别不存在，无法执行该操作";
                }
                // An existing row with the same material code blocks the insert, so codes stay
                // unique through this path.
                var data = _masterPartRepository.GetDataList(model.MaterialCode);

                if (data.Any())
                {
                    return "材料编码已存在，无法执行该操作";
                }

                // New materials start with active_flag 0. Only this single insert is made, so no
                // transaction is opened.
                var con = new master_part()
                {
                    bom_part_nbr = model.MaterialCode,
                    part_type = model.MaterialType,
                    descriptions = model.MaterialDesc,
                    active_flag = 0,
                    CreateTime = DateTime.Now
                };

                if (_masterPartRepository.Insert(con)<=0)
                {
                    return "新增失败";
                }
            }
            catch (Exception ex)
            {
                _logger.LogError(ex, ex.Message + "--" + ex.StackTrace);
                // The caller sees a fixed text instead of the exception message, and there is
                // nothing to roll back because no transaction was started.
                ret = "执行异常";
            }
            return ret;
        }


        /// <summary>
        /// 创建工单
        /// </summary>
        /// <param name="model"></param>
        /// <returns></returns>
        public string AddWorkOrder(AddWorkOrderModel model)
        {
            string ret = "";
            try
            {
                // The transaction opens before the duplicate check, so every read and write below
                // runs inside it.
                _unitOfWork.BeginTran();
                var workOrderInfo =
                    _workOrderInfoRepository.GetWorkOrderInfoByWo(model.WorkOrder);

                // The work order number must be new; any existing info row returns this message.
                if (workOrderInfo.Any())
                {
                    _unitOfWork.RollBackTran();
                    return Lang.KH2(130310, "工单已存在，无法新增");
                }

                // When SaleOrder is the empty string, the lookup and quantity check are skipped,
                // and product_code below takes the ProductCode of this freshly built OrderData.
                var firstOrDefault = new OrderData();
                // Only the exact empty string skips the sales order check; a null SaleOrder still
                // goes to GetOrderDataForCheck.
                if (model.SaleOrder != "")
                {
                    var orderData =
                        _orderDataRepository.GetOrderDataForCheck(model.SaleOrder);

                    if (!orderData.Any())
                    {
                        _unitOfWork.RollBackTran();
                        return Lang.KH2(130302, "订单不存在，无法新增");
                    }

                    // The first matching order row supplies both the product code and the TotalNum
                    // cap.
                    firstOrDefault = orderData.FirstOrDefault();

                    //验证是否超量
                    if (_workOrderInfoRepository.GetTotalCountBySaleOrder(model.SaleOrder) + model.PlanQty > firstOrDefault.TotalNum)
                    {
                        _unitOfWork.RollBackTran();
                        return Lang.KH2(130301, "数量超过订单总数，无法新增");
                    }
                }

                // Plan, target and warning quantity all start at PlanQty. create_date is a
                // formatted string while FinalOperatingTime is a DateTime, and the order starts
                // unauthorized.
                var workOrderModel = new New_WorkOrder_info()
                {
                    workorder = model.WorkOrder,
                    area_code = model.AreaCode,
                    product_code = firstOrDefault.ProductCode,
                    workorder_type = model.WorkOrderType,
                    sale_order = model.SaleOrder,
                    OEMcustomer = "",
                    plan_qty = model.PlanQty,
                    target_qty = model.PlanQty,
                    warnning_qty = model.PlanQty,
                    create_date = DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss"),
                    create_user = "mesadmin",
                    FinalOperatingTime = DateTime.Now,
                    Authorized_state = false,
                };

                // An insert count of zero or less rolls back and returns the failure message.
                if (_workOrderInfoRepository.AddWorkOrderInfo(workOrderModel) <= 0)
                {
                    _unitOfWork.RollBackTran();
                    return Lang.KH2(130311,  "工单新增失败");
                }
                // The log row copies the same values as the info row, so the history entry matches
                // the order as created.
                var workOrderLog = new New_WorkOrder_Log
                {
                    workorder = model.WorkOrder,
                    area_code = model.AreaCode,
                    product_code = firstOrDefault.ProductCode,
                    workorder_type = model.WorkOrderType,
                    sale_order = model.SaleOrder,
                    OEMcustomer = "",
                    plan_qty = model.PlanQty,
                    target_qty = model.PlanQty,
                    warnning_qty = model.PlanQty,
                    create_date = DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss"),
                    create_user = "mesadmin",
                    FinalOperatingTime = DateTime.Now
                };
                if (_workOrderLogRepository.AddWorkOrderLog(workOrderLog) <= 0)
                {
                    _unitOfWork.RollBackTran();
                    return Lang.KH2(130823,"新增日志失败");
                }

                // Both rows are committed together, and ret stays empty to signal success.
                _unitOfWork.CommitTran();


            }
            catch (Exception ex)
            {
                _logger.LogError(ex, ex.Message + "--" + ex.StackTrace);
                // Rolls back whatever part of the info and log inserts had run, then returns a
                // fixed message instead of the exception text.
                _unitOfWork.RollBackTran();
                ret = Lang.KH2(130666, "执行异常");
            }

            return ret;
        }

        /// <summary>
        /// 删除工单
        /// </summary>
        /// <param name="model"></param>
        /// <returns></returns>
        public string DeleteWorkOrder(DeleteWorkOrderModel model)
        {
            // The selection is read into a list once; an empty selection returns before any
            // transaction is opened.
            var workOrders = model.WorkOrder.ToList();
            if (!workOrders.Any())
            {
                return Lang.KH2(131054, "至少选则一个工单");
            }

            // Collects one message per work order that could not be deleted; the others are
            // deleted and add nothing.
            var error = new List<string>();
            // Each work order gets its own transaction, so one failure does not undo deletions
            // already committed for earlier work orders in the list.
            foreach (var wo in workOrders)
            {
                try
                {
                    _unitOfWork.BeginTran();

                    #region 项目验证节点
                    // A work order with no info row is reported and skipped.
                    var workOrderInfo =
                        _workOrderInfoRepository.GetWorkOrderInfoByWo(wo);
                    if (!workOrderInfo.Any())
                    {
                        error.Add(Lang.KH2(130467, "【工单：【{0}】】工单不存在，无法删除",wo));
                        _unitOfWork.RollBackTran();
                        continue;
                    }
                    // Any row returned by GetWoListByWorkOrder blocks deletion of this work order.
                    var wmdata = _workOrderRepository.GetWoListByWorkOrder(wo);
                    if (wmdata.Any())
                    {
                        error.Add(Lang.KH2(130471, "【工单：【{0}】】工单已签核，无法删除",wo));
                        _unitOfWork.RollBackTran();
                        continue;
                    }
                    // Existing assembly statuses also block deletion. All three checks run before
                    // any delete, so a blocked work order loses no data.
                    var assemblyStatuses =
                        _assemblyStatusRepository.GetAssemblyStatusByWorkOrder(wo);
                    if (assemblyStatuses.Any())
                    {
                        error.Add(Lang.KH2(130469, "【工单：【{0}】】工单已生码，无法删除",wo));
                        _unitOfWork.RollBackTran();
                        continue;
                    }
                    // Gear settings are deleted one at a time by their Id.
                    var normalGear = _normalGearRepository.GetNormalGearByWo(wo);

                    if (normalGear.Any())
                    {
                        bool isError = false;

                        // The first failed delete records that setting serialized as JSON and
                        // stops the loop; the rollback below restores any gear rows already
                        // deleted for this work order.
                        foreach (var ng in normalGear)
                        {
                            if (!_normalGearRepository.DeleteNormalGear(ng.Id))
                            {
                                error.Add(Lang.KH2(20817,"【工单：【{0}】】删除设定【{1}】失败",wo,JsonConvert.SerializeObject(ng)));
                                isError = true;
                                break;
                            }
                        }

                        if (isError)
                        {
                            _unitOfWork.RollBackTran();
                            continue;
                        }
                    }

                    //删除包装设定
                    var con = _woPackConditionRepository.GetWoPackCondition(wo);

                    if (con.Any())
                    {
                        if (!_woPackConditionRepository.DelWoPackCondition(wo))
                        {
                            error.Add(Lang.KH2(130304, "【工单:\u00A0\u00A0 【{0}】】删除包装设定失败",wo));
                            _unitOfWork.RollBackTran();
                            continue;
                        }
                    }
                    #endregion

                    // The info row is deleted last, after its dependent settings, and the commit
                    // happens only once every step for this work order has succeeded.
                    if (!_workOrderInfoRepository.DeleteWorkOrderInfo(wo))
                    {
                        _unitOfWork.RollBackTran();
                        error.Add(Lang.KH2(130303, "【工单：【{0}】】删除信息失败",wo));
                        continue;
                    }

                    _unitOfWork.CommitTran();
                }
                catch (Exception ex)
                {
                    // An exception is logged, recorded with the work order number and rolled back,
                    // and the loop goes on with the next work order.
                    _logger.LogError(ex, ex.Message + "--" + ex.StackTrace);
                    error.Add(Lang.KH2(130309, "【工单:\u00A0\u00A0 【{0}】】执行异常",wo));
                    _unitOfWork.RollBackTran();
                }
            }
            // An empty string means every work order was deleted; with two failures the result is
            // the two messages joined by a comma.
            return string.Join(",", error);
        }

    }
}
