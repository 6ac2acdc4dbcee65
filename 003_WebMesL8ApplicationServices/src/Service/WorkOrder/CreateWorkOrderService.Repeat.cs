/*
 * Holds the dependencies for the work-order creation service and exposes four read-only queries
 * over work-order information. The constructor receives a logger, a unit of work and twenty
 * repositories, and keeps each in a readonly field, so every part of this partial class shares the
 * same instances for the life of the service object. The query methods add no logic of their own:
 * each passes its argument to the work-order info repository and returns the result. The paged
 * query also wraps its rows together with the caller's paging values and a total count.
 */
using Microsoft.Extensions.Logging;
using System.Collections.Generic;
using System.Linq;
using WebMes_L8.Application.Services.IService.IWorkOrder;
using WebMes_L8.Domain.ViewModel;
using WebMes_L8.Infrastructure.Entity.L8;
using WebMes_L8.Infrastructure.Interfaces.IWorkOrder;
using WebMes_L8.Infrastructure.Interfaces.ISystem;
using WebMes_L8.Infrastructure.Interfaces.IMaterial;
using WebMes_L8.Infrastructure.unitOfWork;
using WebMes_L8.Infrastructure.Interfaces.IRecord;
using WebMes_L8.Infrastructure.Interfaces.IPreparation;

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
        private readonly IDfSourceGroupRepository _dfSourceGroupRepository;
        private readonly IWoRuleBandRepository _woRuleBandRepository;
        private readonly IRuleCreateNewWorkOrderRepository _ruleCreateNewWorkOrderRepository;
        private readonly ICodeSectionRepository _codeSectionRepository;
        private readonly IWoAttributeDataRepository _woAttributeDataRepository;
        private readonly IWoAttributeOptionRepository _woAttributeOptionRepository;
        private readonly IRollbackRecordRepository _rollbackRecordRepository;
        private readonly IPackMaterialLotRepository _packMaterialLotRepository;
        private readonly IOriginBatchesRepository _originBatchesRepository;

        /// <summary>
        /// A fixed list of five code-section names, built once per service instance. The field is
        /// readonly, so the reference cannot be replaced, but the List itself is mutable and its
        /// entries could still be changed.
        /// </summary>
        private readonly List<string> _codeSectionList = new List<string> { "fixed_value", "Water_Code", "DATETIME", "WorkOrderSeq", "NominalPower" };

        /// <summary>
        /// Each parameter is assigned to its field by name. The parameter order differs slightly
        /// from the field order, which matters only to callers that build the service by hand; a
        /// dependency injection container matches parameters by type.
        /// </summary>
        public CreateWorkOrderService(ILogger<CreateWorkOrderService> logger,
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
            IDfSourceGroupRepository dfSourceGroupRepository,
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
            _dfSourceGroupRepository = dfSourceGroupRepository;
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
        /// Returns one page of work orders together with the paging values from the request and a
        /// total count.
        /// </summary>
        public PageItem<object> GetWorkOrderPageList(WorkOrderModel model)
        {
            // The total starts at zero and is passed by reference, so the page reports whatever
            // value the repository leaves in it; if the repository never assigns it, the result
            // shows zero.
            int total = 0;
            var data = _workOrderInfoRepository.GetWorkOrderList(model, ref total);
            // Page and PageSize are copied from the request, not computed from the rows. For
            // example, a request for page 2 with size 20 reports 2 and 20 even if fewer rows come
            // back.
            return new PageItem<object>()
            {
                DataList = data,
                Page = model.Page,
                PageSize = model.PageSize,
                Total = total
            };
        }

        /// <summary>
        /// Unlike the paged query, this overload returns the repository's rows directly, with no
        /// page wrapper and no total count.
        /// </summary>
        public List<object> GetWorkOrderList(GetWorkOrderModel model)
        {
            return _workOrderInfoRepository.GetWorkOrderList(model);
        }

        public New_WorkOrder_info GetWorkOrderByWo(string workOrder)
        {
            // FirstOrDefault yields null when no record matches the work-order number. If several
            // records match, only the first in the repository's order is returned.
            return _workOrderInfoRepository.GetWorkOrderInfoByWo(workOrder).FirstOrDefault();
        }

        public string IsModifyPrd(string workOrder)
        {
            // The string is returned exactly as the repository produces it, without any
            // interpretation in this layer.
            return _workOrderInfoRepository.IsModifyPrd(workOrder);
        }
    }
}
