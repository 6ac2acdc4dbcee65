/*
 * Keeps a per-wks_id history of warehousing apply rules and reads the newest one back. Saving a
 * rule always adds a new rule_apply_warehousing row and never changes an old one. Reading picks
 * the row with the highest id for that wks_id, so the rule most recently saved by UpdateApplyRule
 * is the one GetApplyRule returns.
 */
using Microsoft.Extensions.Logging;
using Newtonsoft.Json;
using System;
using System.Linq;
using WebMes_L8.Application.Services.IService.IEL;
using WebMes_L8.Infrastructure.Entity.L8;
using WebMes_L8.Infrastructure.Interfaces.IPack;
using WebMes_L8.Infrastructure.Interfaces.IWorkOrder;
using WebMes_L8.Infrastructure.unitOfWork;
namespace WebMes_L8.Application.Services.Service.Base
{
    public partial class ApplyStoreService : IApplyStoreService
    {
        private readonly IRuleApplyWarehousingRepository _ruleApplyWarehousingRepository;
        private readonly IUnitOfWork _unitOfWork;
        private ILogger<ApplyStoreService> _logger;
        private readonly IPackPalletsRepository _packPalletsRepository;
        private readonly ItapplyStorageinRepository _tapplyStorageinRepository;
        private readonly ItrawruleapplyidRepository _itrawruleapplyidRepository;
        private readonly IAssemblyStatusRepository _assemblyStatusRepository;
        private readonly IWorkOrderRepository _workOrderRepository;
        public ApplyStoreService(
            ILogger<ApplyStoreService> logger,
            IRuleApplyWarehousingRepository ruleApplyWarehousingRepository,
            IPackPalletsRepository packPalletsRepository,
            ItapplyStorageinRepository tapplyStorageinRepository,
            ItrawruleapplyidRepository itrawruleapplyidRepository,
            IAssemblyStatusRepository assemblyStatusRepository,
            IUnitOfWork unitOfWork,
            IWorkOrderRepository workOrderRepository
            )
        {
            this._unitOfWork = unitOfWork;
            this._ruleApplyWarehousingRepository = ruleApplyWarehousingRepository;
            this._packPalletsRepository = packPalletsRepository;
            this._tapplyStorageinRepository = tapplyStorageinRepository;
            this._itrawruleapplyidRepository = itrawruleapplyidRepository;
            this._assemblyStatusRepository = assemblyStatusRepository;

            this._logger = logger;
            this._workOrderRepository = workOrderRepository;
        }

        //这个方法就是为了获取上一次氛围编号的类型
        public string GetApplyRule(string wksId)
        {
            // Sorting by id descending puts the newest row for wksId first; FirstOrDefault gives
            // null when no row matches.
            var result = _ruleApplyWarehousingRepository.QueryList(s => s.wks_id == wksId)
                .OrderByDescending(x => x.id)
                .FirstOrDefault();
            // With no matching row, the null-conditional makes the method return null instead of
            // throwing.
            return result?.rules;
        }

        /// <summary>
        /// This adds a new row rather than editing one, so older rules stay stored; GetApplyRule
        /// then reads the row with the highest id.
        /// </summary>
        public bool UpdateApplyRule(string wksId, string rulerequest, string username)
        {
            rule_apply_warehousing rule = new rule_apply_warehousing
            {
                wks_id = wksId,
                rules = rulerequest,
                username = username,
                create_date = DateTime.Now
            };
            // The caller gets the success flag that AddSingleBool reports.
            return _ruleApplyWarehousingRepository.AddSingleBool(rule);
        }
    }
}
