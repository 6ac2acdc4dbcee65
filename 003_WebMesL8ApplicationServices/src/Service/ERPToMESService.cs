using Microsoft.Extensions.Logging;
using WebMes_L8.Application.Services.IService;
using WebMes_L8.Infrastructure.Interfaces.IMaterial;
using WebMes_L8.Infrastructure.Interfaces.ISystem;
using WebMes_L8.Infrastructure.Interfaces.IWorkOrder;
using WebMes_L8.Infrastructure.unitOfWork;
using WebMes_L8.Infrastructure.Entity.L8;
using WebMes_L8.Domain.ViewModel;
using System;
using System.Collections.Generic;
using System.Linq;

namespace WebMes_L8.Application.Services.Service
{
    /// <summary>
    /// Receives planning-system data: adds products and materials, and creates or deletes work
    /// orders. Each method returns an empty string on success, otherwise a message saying why it
    /// stopped.
    /// </summary>
    public class ERPToMESService : IERPToMESService
    {
        public ERPToMESService(ILogger<ERPToMESService> logger, IUnitOfWork unitOfWork,
            IWorkOrderInfoRepository workOrderInfoRepository, IWorkOrderLogRepository workOrderLogRepository,
            IOrderDataRepository orderDataRepository, IWorkOrderRepository workOrderRepository,
            IAssemblyStatusRepository assemblyStatusRepository, INormalGearRepository normalGearRepository,
            ICfgBomMfgRepository cfgBomMfgRepository, ICfgBomRepository cfgBomRepository,
            IWoPackConditionRepository woPackConditionRepository, IDfSourceRepository dfSourceRepository,
            IWoRuleBandRepository woRuleBandRepository, IRuleCreateNewWorkOrderRepository ruleCreateNewWorkOrderRepository,
            IWoAttributeOptionRepository woAttributeOptionRepository, ICfgProductRepository cfgProductRepository,
            ICfgProductLogRepository cfgProductLogRepository, IMasterPartRepository masterPartRepository,
            IProductAuthorizedStateRepository productAuthorizedStateRepository, IPartTypeRepository partTypeRepository,
            ICodeSectionRepository codeSectionRepository, IWoAttributeDataRepository woAttributeDataRepository)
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
        private readonly ILogger<ERPToMESService> _logger;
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
        /// 产品型号新增接口
        /// </summary>
        /// <param name="model"></param>
        /// <returns></returns>
        public string AddProduct(ERP_MaterialAddModel model)
        {
            // Stays empty on success, so the caller gets an empty string back only when every
            // insert committed or no insert was needed.
            string msg = "";
            if (string.IsNullOrEmpty(model.MaterialCode) || string.IsNullOrEmpty(model.MaterialDesc))
            {
                return "参数异常";
            }
            try
            {
                // An existing product code ends the call before anything is written, so sending
                // the same product twice inserts nothing.
                var configProducts = _cfgProductRepository.GetProductList(model.MaterialCode);
                if (configProducts.Any())
                {
                    return "产品已存在";
                }
                // The master part is inserted outside the transaction opened below, so it remains
                // even if a later product insert is rolled back.
                var masterParts = _masterPartRepository.GetPartListByPartNumProduct(model.MaterialCode);
                if (!masterParts.Any())
                {
                    //零部件类型中不存在的新增
                    master_part masterPart = new master_part()
                    {
                        bom_part_nbr = model.MaterialCode,
                        part_type = "MODULE",
                        descriptions = model.MaterialDesc,
                        active_flag = 1,
                        CreateTime = DateTime.Now
                    };
                    // A product's own part is stored as type MODULE and active (flag 1), unlike
                    // parts added through AddMasterPart, which start with flag 0.
                    int master = _masterPartRepository.Insert(masterPart);
                    if (master <= 0)
                    {
                        return "产品类型信息插入异常";
                    }
                }
                //产品授权
                New_ProductAuthorizedState authorizedState = new New_ProductAuthorizedState()
                {
                    product_code = model.MaterialCode,
                    family_code = "",
                    Authorized_state = false,
                    CreatData = DateTime.Now,
                    product_desc = model.MaterialDesc,
                    family_desc = ""
                };
                config_products_log logs = new config_products_log()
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
                    PerformActions="添加"
                };
                config_products product = new config_products()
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
                    process_group_id = 0
                };
                // The authorization state, product and product log commit together; a failure in
                // any of them rolls back all three.
                _unitOfWork.BeginTran();
                if (_productAuthorizedStateRepository.Insert(authorizedState) <= 0)
                {
                    _unitOfWork.RollBackTran();
                    return "产品状态插入异常";
                }
                if (_cfgProductRepository.Insert(product) <= 0)
                {
                    _unitOfWork.RollBackTran();
                    return "产品插入异常";
                }
                if (_cfgProductLogRepository.Insert(logs) <= 0)
                {
                    _unitOfWork.RollBackTran();
                    return "产品日志插入异常";
                }
                _unitOfWork.CommitTran();
            }
            catch (Exception e)
            {
                _logger.LogError(e, e.Message + "--" + e.StackTrace);
                msg = e.Message;
                // Rollback also runs when the exception came before BeginTran, for example from
                // the existence checks.
                _unitOfWork.RollBackTran();
            }
            return msg;
        }
        /// <summary>
        /// 产品查询接口
        /// </summary>
        /// <param name="code"></param>
        /// <returns></returns>
        public List<config_products> GetProduct(string code)
        {
            // A null or empty code returns every product instead of filtering.
            if (!string.IsNullOrEmpty(code))
            {
                return _cfgProductRepository.QueryList(s => s.product_code == code);
            }
            return _cfgProductRepository.GetAllList();
        }
        /// <summary>
        /// 材料接口
        /// </summary>
        /// <returns></returns>
        public string AddMasterPart(ERP_MaterialAddModel model)
        {
            string msg = "";
            if (string.IsNullOrEmpty(model.MaterialType) || string.IsNullOrEmpty(model.MaterialDesc) || string.IsNullOrEmpty(model.MaterialCode))
            {
                return "参数错误";
            }
            try
            {
                // The material type must already exist as a part type; no new type is created
                // here.
                var partType = _partTypeRepository.GetSingleData(model.MaterialType);
                if (partType == null)
                {
                    return "物料类别不存在，无法执行该操作";
                }
                var existingParts = _masterPartRepository.GetDataList(model.MaterialCode);
                if (existingParts.Any())
                {
                    return "材料编码已存在，无法执行该操作";
                }
                // Materials are stored with active flag 0 and are not wrapped in a transaction,
                // since this is a single insert.
                master_part masterPart = new master_part()
                {
                    bom_part_nbr = model.MaterialCode,
                    part_type = model.MaterialType,
                    descriptions = model.MaterialDesc,
                    active_flag = 0,
                    CreateTime = DateTime.Now,
                };
                int result = _masterPartRepository.Insert(masterPart);
                if (result <= 0)
                {
                    return "新增失败";
                }
            }
            catch (Exception e)
            {
                _logger.LogError(e, e.Message + "--" + e.StackTrace);
                // The exception text is logged but not returned, so the caller only sees a generic
                // message.
                msg = "执行异常";
            }
            return msg;
        }
        /// <summary>
        /// 工单列表新增
        /// </summary>
        /// <param name="model"></param>
        /// <returns></returns>
        public string AddWorkOrder(AddWorkOrderModel model)
        {
            string msg = "";
            try
            {
                // The transaction opens before the duplicate check, so every early return must
                // roll it back first.
                _unitOfWork.BeginTran();
                var infoByWorkOrder = _workOrderInfoRepository.GetWorkOrderInfoByWo(model.WorkOrder);
                if (infoByWorkOrder.Any())
                {
                    _unitOfWork.RollBackTran();
                    return Lang.KH2(130310L, "工单已存在，无法新增");
                }

                OrderData orderData = new OrderData();
                // Only a non-empty sale order is checked; with an empty one, orderData stays a new
                // OrderData, so the product code comes from its default value.
                if (model.SaleOrder != "")
                {
                    var orderDataList = _orderDataRepository.GetOrderDataForCheck(model.SaleOrder);

                    if (!orderDataList.Any())
                    {
                        _unitOfWork.RollBackTran();
                        return Lang.KH2(130302L, "订单不存在，无法新增");
                    }

                    // The first matching order record supplies the product code and the total
                    // allowed quantity.
                    orderData = orderDataList.FirstOrDefault();
                    // The new plan quantity plus what existing work orders for this sale order
                    // already plan must not exceed the order total. For example, 80 already
                    // planned plus 30 new against a total of 100 is refused, while 20 new is
                    // allowed.
                    if (_workOrderInfoRepository.GetTotalCountBySaleOrder(model.SaleOrder) + model.PlanQty > orderData.TotalNum)
                    {
                        _unitOfWork.RollBackTran();
                        return Lang.KH2(130301L, "数量超过订单总数，无法新增");
                    }

                }
                // Plan, target and warning quantities all start at the plan quantity, and the work
                // order starts unauthorized.
                New_WorkOrder_info workOrderInfo = new New_WorkOrder_info()
                {
                    workorder = model.WorkOrder,
                    area_code = model.AreaCode,
                    product_code = orderData.ProductCode,
                    workorder_type = model.WorkOrderType,
                    sale_order = model.SaleOrder,
                    OEMcustomer = "",
                    plan_qty = model.PlanQty,
                    target_qty = model.PlanQty,
                    warnning_qty = model.PlanQty,
                    create_date = DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss"),
                    create_user = "mesadmin",
                    FinalOperatingTime = DateTime.Now,
                    Authorized_state=false
                };
                int workorderInfo = _workOrderInfoRepository.AddWorkOrderInfo(workOrderInfo);
                if (workorderInfo <= 0)
                {
                    _unitOfWork.RollBackTran();
                    return Lang.KH2(130311L, "工单新增失败");
                }
                // A log row copies the new work order; if it cannot be written, the work order
                // insert is rolled back too.
                New_WorkOrder_Log info = new New_WorkOrder_Log()
                {
                    workorder = model.WorkOrder,
                    area_code = model.AreaCode,
                    product_code = orderData.ProductCode,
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
                int orderLog = _workOrderLogRepository.AddWorkOrderLog(info);
                if (orderLog <= 0)
                {
                    _unitOfWork.RollBackTran();
                    return Lang.KH2(130823L, "新增日志失败");
                }
                _unitOfWork.CommitTran();
            }
            catch (Exception e)
            {
                _logger.LogError(e, e.Message + "--" + e.StackTrace);
                _unitOfWork.RollBackTran();
                msg = Lang.KH2(130666L, "执行异常");
            }
            return msg;
        }
        /// <summary>
        /// 删除工单列表
        /// </summary>
        /// <param name="model"></param>
        /// <returns></returns>
        public string DeleteWorkOrder(DeleteWorkOrderModel model)
        {
            // Each work order runs in its own transaction, so one failure does not undo the others
            // already deleted.
            List<string> workOrder = model.WorkOrder.ToList();

            if (!workOrder.Any())
            {
                // The prompt text is returned as it stands and is looked up under its message key.
                return Lang.KH2(131054L, "至少选则一个工单");
            }
            List<string> msg = new List<string>();
            foreach (var item in workOrder)
            {
                try
                {

                    _unitOfWork.BeginTran();

                    // Checks run in this order: the work order exists, it has no child work orders
                    // (meaning it has been signed off), and no codes have been generated for it.
                    // Only then are its dependent settings deleted.
                    var woList = _workOrderInfoRepository.GetWorkOrderInfoByWo(item);
                    if (!woList.Any())
                    {
                        msg.Add(Lang.KH2(130467L, "【工单：【{0}】】工单不存在，无法删除", item));
                        _unitOfWork.RollBackTran();
                        continue;
                    }
                    //查询工单是否存在子阶
                    var orderList = _workOrderRepository.GetWoListByWorkOrder(item);
                    if (orderList.Any())
                    {
                        msg.Add(Lang.KH2(130471L, "【工单：【{0}】】工单已签核，无法删除", item));
                        _unitOfWork.RollBackTran();
                        continue;
                    }
                    //查询是否已生码
                    var woCountList = _assemblyStatusRepository.GetAssemblyStatusByWorkOrder(item);
                    if (woCountList.Any())
                    {
                        msg.Add(Lang.KH2(130469L, "【工单：【{0}】】工单已生码，无法删除", item));
                        _unitOfWork.RollBackTran();
                        continue;
                    }
                    //删除工单齿轮
                    var normalGearInfo = _normalGearRepository.GetNormalGearByWo(item);
                    if (normalGearInfo.Any())
                    {
                        // The first gear setting that cannot be deleted stops the loop, and the
                        // whole work order's transaction is rolled back.
                        bool deleteFailed = false;
                        //循环删除工单设定信息
                        foreach (var o in normalGearInfo)
                        {
                            if (!_normalGearRepository.DeleteNormalGear(o.Id))
                            {
                                msg.Add(Lang.KH2(20817L, "【工单：【{0}】】删除设定【{1}】失败", item, Newtonsoft.Json.JsonConvert.SerializeObject(o)));
                                deleteFailed = true;
                                break;
                            };
                        }
                        if (deleteFailed)
                        {
                            _unitOfWork.RollBackTran();
                            continue;
                        }
                    }
                    //删除包装设定
                    var woPackConditionInfo = _woPackConditionRepository.GetWoPackCondition(item);
                    if (woPackConditionInfo.Any())
                    {
                        var packDel = _woPackConditionRepository.DelWoPackCondition(item);
                        if (!packDel)
                        {
                            msg.Add(Lang.KH2(130304L, "【工单:\u00A0\u00A0 【{0}】】删除包装设定失败", item));
                            _unitOfWork.RollBackTran();
                            continue;
                        }
                    }
                    //删除工单信息
                    var workOrderInfoDel = _workOrderInfoRepository.DeleteWorkOrderInfo(item);
                    if (!workOrderInfoDel)
                    {
                        _unitOfWork.RollBackTran();
                        msg.Add(Lang.KH2(130303L, "【工单：【{0}】】删除信息失败", item));
                        continue;
                    }
                    _unitOfWork.CommitTran();
                }
                catch (Exception e)
                {
                    _logger.LogError(e, e.Message + "--" + e.StackTrace);
                    msg.Add(Lang.KH2(130309L, "【工单:\u00A0\u00A0 【{0}】】执行异常", item));
                    _unitOfWork.RollBackTran();
                }
            }

            // Messages for failed work orders are joined with commas; an empty result means every
            // work order was deleted.
            return string.Join(",", msg);
        }
    }
}
