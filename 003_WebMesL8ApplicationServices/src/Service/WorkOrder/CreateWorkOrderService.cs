/*
 * Serves work order screens. Its list, page and lookup methods pass their arguments to the work
 * order info repository and return the results. AddWorkOrder creates a work order. It validates
 * the request, rejects duplicates and quantities that exceed the sale order, and takes the
 * good-product grade from the customer record. It then builds the next monthly sequence number and
 * writes an info row and a matching log row inside one unit-of-work transaction. Callers read an
 * empty string as success and any other string as the message to show.
 */
using FluentValidation;
using FluentValidation.Results;
using Microsoft.Extensions.Logging;
using System;
using System.Collections.Generic;
using WebMes_L8.Application.Services.IService.IWorkOrder;
using System.Linq;
using WebMes_L8.Domain.ViewModel;
using WebMes_L8.Infrastructure.Entity.L8;
using WebMes_L8.Infrastructure.Interfaces.IMaterial;
using WebMes_L8.Infrastructure.Interfaces.IPreparation;
using WebMes_L8.Infrastructure.Interfaces.IWorkOrder;
using WebMes_L8.Infrastructure.unitOfWork;
using WebMes_L8.Infrastructure.Interfaces.IRecord;
using WebMes_L8.Infrastructure.Interfaces.ISystem;
using WebMes_L8.Domain.Validator;

namespace WebMes_L8.Application.Services.Service.WorkOrder
{
    public partial class CreateWorkOrderService : ICreateWorkOrderService
    {
        private readonly ILogger<CreateWorkOrderService> _logger;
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
        private readonly IRollbackRecordRepository _rollbackRecordRepository;
        private readonly IPackMaterialLotRepository _packMaterialLotRepository;
        private readonly IOriginBatchesRepository _originBatchesRepository;

        /// <summary>
        /// Holds five fixed code section names in a set order; the field is readonly, but the
        /// list's items can still change.
        /// </summary>
        private readonly List<string> _codeSectionList = new List<string>() { "fixed_value", "Water_Code", "DATETIME", "WorkOrderSeq", "NominalPower" };

        public CreateWorkOrderService(
            ILogger<CreateWorkOrderService> logger,
            IUnitOfWork unitOfWork,
            IWorkOrderInfoRepository workOrderInfoRepository,
            IWorkOrderLogRepository workOrderLogRepository,
            IOrderDataRepository orderDataRepository,
            IWorkOrderRepository workOrderRepository,
            IAssemblyStatusRepository assemblyStatusRepository,
            INormalGearRepository normalGearRepository,
            ICfgBomMfgRepository cfgBomMfgRepository,
            ICfgBomRepository cfgBomRepository,
            IWoPackConditionRepository woPackConditionRepository,
            IDfSourceRepository dfSourceRepository,
            IWoRuleBandRepository woRuleBandRepository,
            IRuleCreateNewWorkOrderRepository ruleCreateNewWorkOrderRepository,
            IWoAttributeOptionRepository woAttributeOptionRepository,
            ICodeSectionRepository codeSectionRepository,
            IWoAttributeDataRepository woAttributeDataRepository,
            IRollbackRecordRepository rollbackRecordRepository,
            IPackMaterialLotRepository packMaterialLotRepository,
            IOriginBatchesRepository originBatchesRepository
        )
        {
            // Each assignment matches a parameter by name, so the constructor's parameter order
            // can differ from the field order without mixing up dependencies.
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
            _rollbackRecordRepository = rollbackRecordRepository;
            _packMaterialLotRepository = packMaterialLotRepository;
            _originBatchesRepository = originBatchesRepository;
        }

        /// <summary>
        /// 工单管理--页面列表查询
        /// </summary>
        /// <param name="model"></param>
        /// <returns>工单管理列表</returns>
        public PageItem<object> GetWorkOrderPageList(WorkOrderModel model)
        {
            // Starts at zero; the repository sets it through ref, and it becomes Total while Page
            // and PageSize are copied back from the request.
            int count = 0;
            var dataList = _workOrderInfoRepository.GetWorkOrderList(model, ref count);
            //分页结果
            PageItem<object> pageItem = new PageItem<object>()
            {
                DataList = dataList,
                Page = model.Page,
                PageSize = model.PageSize,
                Total = count
            };
            return pageItem;
        }

        /// <summary>
        /// 工单管理--列表查询
        /// </summary>
        /// <param name="model"></param>
        /// <returns>工单管理列表</returns>
        public List<object> GetWorkOrderList(GetWorkOrderModel model)
        {
            // Calls the overload that takes GetWorkOrderModel and has no count argument, so the
            // caller gets a plain list with no total.
            return _workOrderInfoRepository.GetWorkOrderList(model);
        }

        /// <summary>
        /// 根据工单号查询工单
        /// </summary>
        /// <param name="workOrder">工单号</param>
        /// <returns>工单信息</returns>
        public New_WorkOrder_info GetWorkOrderByWo(string workOrder)
        {
            // The repository returns a sequence; FirstOrDefault returns its first element, or null
            // when no work order has this number, so callers must handle null.
            return _workOrderInfoRepository.GetWorkOrderInfoByWo(workOrder).FirstOrDefault();
        }

        /// <summary>
        /// 判断是否是改制品工单
        /// </summary>
        /// <param name="workOrder">工单号</param>
        /// <returns>改制品sizecode</returns>
        public String IsModifyPrd(string workOrder)
        {
            // Returns the repository's string unchanged, with no check or conversion here.
            return _workOrderInfoRepository.IsModifyPrd(workOrder);
        }

        /// <summary>
        /// 新建工单
        /// </summary>
        /// <param name="model"></param>
        /// <returns>返回结果</returns>
        public string AddWorkOrder(AddWorkOrderModel model)
        {
            //默认处理结果
            string result = "";
            //数据验证
            var validator = new AddWorkOrderModelValidator();
            // The validator runs before any database access, so invalid input never reaches a
            // repository.
            ValidationResult validateResult = validator.Validate(model);
            if (!validateResult.IsValid)
            {
                // Only the first failure's message is returned, even if several rules failed.
                return validateResult.Errors[0].ErrorMessage;
            }

            try
            {
                //基本信息验证
                var workOrderInfo = _workOrderInfoRepository.GetWorkOrderInfoByWo(model.WorkOrder);
                // Any existing row with the same work order number blocks the insert before
                // anything is written.
                if (workOrderInfo.Any())
                {
                    return Lang.KH2(130310, "工单已存在，无法新增");
                }

                // Only an exact empty string skips the sale order checks; a null SaleOrder is not
                // equal to "" and enters this branch.
                if (model.SaleOrder != "")
                {
                    //校验订单
                    List<OrderData> orderDatas = _orderDataRepository.GetOrderDataForCheck(model.SaleOrder);
                    if (!orderDatas.Any())
                    {
                        return Lang.KH2(131990, "订单不存在，无法新增");
                    }
                    // Only the first matching order row supplies TotalNum.
                    var orderData = orderDatas.FirstOrDefault();
                    int orderTotalCount = _workOrderInfoRepository.GetTotalCountBySaleOrder(model.SaleOrder);
                    // Adds the quantity already planned on this sale order to the new plan. With
                    // TotalNum 1000 and 800 already planned, PlanQty 250 gives 1050 and is
                    // rejected, while PlanQty 200 gives exactly 1000 and passes.
                    if (orderTotalCount + model.PlanQty > orderData.TotalNum)
                    {
                        return Lang.KH2(131993, "数量超过订单总数，无法新增");
                    }
                }
                //获取客户等级
                List<customers> customerlist = _workOrderInfoRepository.GetCustomers(model.Customer);
                if (customerlist.Count == 0)
                {
                    // This message is a fixed string and does not go through Lang.KH2 like the
                    // other failures.
                    return "客户等级不存在";
                }

                // The first customer row's ex_grade_value is written into the model, and the info
                // row below then takes its GoodProductGrade from there.
                model.GoodProductGrade = customerlist[0].ex_grade_value;


                // Joins the year and the month with no zero padding, so month 3 adds "3" and month
                // 11 adds "11"; for a four-digit year the key has five or six characters.
                string month = model.PlanDate.Year.ToString() + model.PlanDate.Month.ToString();
                // Read once and reused for both rows, so the info row and the log row get the same
                // workSeqNbr.
                string WorkOrderListByYearMonth2 = _workOrderInfoRepository.GetWorkOrderListByYearMonth2(month);
                // New rows start with Authorized_state false, a text create_date and
                // ProcessGroupId stored as a string. workSeqNbr is the month key, a dash, and the
                // stored count plus one, so a stored value of "7" gives key-8.
                New_WorkOrder_info newWorkOrderInfo = new New_WorkOrder_info()
                {
                    workorder = model.WorkOrder,
                    area_code = model.AreaCode,
                    product_code = model.ProductCode,
                    workorder_type = model.WorkOrderType,
                    sale_order = model.SaleOrder,
                    OEMcustomer = model.OEMCustomer,
                    plan_qty = model.PlanQty,
                    target_qty = model.TargetQty,
                    warnning_qty = model.WarningQty,
                    create_date = DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss"),
                    create_user = model.UserName,
                    FinalOperatingTime = global::System.DateTime.Now,
                    Authorized_state = false,
                    finish_time = model.FinishDate,
                    Order_Type = model.OrderType,
                    plan_date = model.PlanDate,
                    ProcessGroupId = model.ProcessGroupId.ToString(),
                    customer = model.Customer,
                    GoodProductGrade = model.GoodProductGrade,
                    PowerGearRange1 = model.PowerGearRange1,
                    PowerGearRange2 = model.PowerGearRange2,
                    Remark = model.Remark,
                    SerialCodeRule = model.SerialCodeRule, // SerialCodeRule为指定的工艺段码
                    PalletCodeRule = model.PalletCodeRule,  //PalletCodeRule为指定的工艺段码
                    IsFootGuard = model.IsFootGuard,
                    seriallength = model.SerialLength,
                    ERPWork = model.ERPWork,
                    workSeqNbr = month + "-" + (global::Extensions.Int32(WorkOrderListByYearMonth2) + 1).ToString(),
                };
                // The log row copies most fields from the info row but leaves out the grade, power
                // ranges, remark and code rules. Its OEMcustomer takes model.Customer, not
                // model.OEMCustomer. Each row calls DateTime.Now on its own, so their timestamps
                // can differ slightly.
                New_WorkOrder_Log newWorkOrderLog = new New_WorkOrder_Log()
                {
                    workorder = model.WorkOrder,
                    area_code = model.AreaCode,
                    product_code = model.ProductCode,
                    workorder_type = model.WorkOrderType,
                    sale_order = model.SaleOrder,
                    OEMcustomer = model.Customer,
                    plan_qty = model.PlanQty,
                    target_qty = model.TargetQty,
                    warnning_qty = model.WarningQty,
                    create_date = DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss"),
                    create_user = model.UserName,
                    FinalOperatingTime = global::System.DateTime.Now,
                    finish_time = model.FinishDate,
                    Order_Type = model.OrderType,
                    plan_date = model.PlanDate,
                    ProcessGroupId = model.ProcessGroupId.ToString(),
                    IsFootGuard = model.IsFootGuard,
                    SerialLength = model.SerialLength,
                    ERPWork = model.ERPWork,
                    workSeqNbr = month + "-" + (global::Extensions.Int32(WorkOrderListByYearMonth2) + 1).ToString(),
                };
                // Begins the transaction only after all lookups, so just the two inserts share it.
                _unitOfWork.BeginTran();
                // The insert's return value is treated as a row count; zero or less counts as
                // failure and undoes the transaction.
                if (_workOrderInfoRepository.AddWorkOrderInfo(newWorkOrderInfo) <= 0)
                {
                    _unitOfWork.RollBackTran();
                    return Lang.KH2(131994, "工单新增失败");
                }
                // A failed log insert rolls back the info row written just before, so a work order
                // never exists without its log.
                if (_workOrderLogRepository.AddWorkOrderLog(newWorkOrderLog) <= 0)
                {
                    _unitOfWork.RollBackTran();
                    return Lang.KH2(131995, "新增日志失败");
                }

                // Commits only when both inserts have reported at least one row.
                _unitOfWork.CommitTran();

            }
            catch (Exception ex)
            {
                // Also runs when the exception came from a lookup before BeginTran.
                _unitOfWork.RollBackTran();
                // Logs the full exception, while the caller only gets the generic localized text.
                _logger.LogError(ex, ex.Message + "--" + ex.StackTrace);
                result = Lang.KH2(130666, "执行异常");
            }
            // Still the empty string set at the start unless the catch replaced it; early failures
            // return their own messages before reaching this line.
            return result;
        }
    }
}
