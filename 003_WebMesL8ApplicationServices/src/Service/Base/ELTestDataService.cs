/*
 * Looks up EL test and workstation-visit data by building SQL text from the caller's arguments and
 * running it through the EL repository. Each caller value is escaped by doubling its single quotes
 * before it goes into a quoted SQL literal. The constructor stores many injected repositories and
 * services, but the three query methods here read only through _iELRepository. The methods share
 * no state and need no particular call order.
 */
using System.Collections.Generic;
using Microsoft.Extensions.Logging;
using System.Linq;
using WebMes_L8.Infrastructure.unitOfWork;
using WebMes_L8.Infrastructure.Interfaces.ISystem;
using WebMes_L8.Infrastructure.Interfaces.IWorkOrder;
using WebMes_L8.Infrastructure.Interfaces.IProduce;
using WebMes_L8.Application.Services.IService.IEL;
using System.Data;
using WebMes_L8.Application.Services.IService.IInspection;
using WebMes_L8.Application.Services.IService.IProduction;
using WebMes_L8.Infrastructure.Interfaces.IManufacture;

namespace WebMes_L8.Application.Services.Service.Base
{

    public partial class ELTestDataService : IService.IEL.IELTestDataService
    {

        private readonly IConfigWorkStationRepository _configWorkStationRepository;
        private readonly IConfigDefectTypeRepository _configDefectTypeRepository;
        private readonly IUnitOfWork _unitOfWork;
        private readonly IWorkOrderRepository _workOrderRepository;
        private ILogger<ELTestDataService> _logger;
        private readonly IAssemblyStatusRepository _iAssemblyStatusRepository;
        private readonly IQcVisitRepository _qcVisitRepository;
        private readonly IDefectRepository _iDefectRepository;
        private readonly IFTPSettingRepository _fTPSettingRepository;
        private readonly IContractPackService _contractPackService;
        private readonly INameplatePowerGradeConfigRepository _nameplatePowerGradeConfigRepository;
        private readonly IDfShiftTypeRepository _dfShiftTypeRepository;
        private readonly IELRepository _iELRepository;
        private readonly IConfigLaminatBranchingRepository _configLaminatBranching;
        private readonly IStrandELDefectsRepository _strandELDefectsRepository;
        private readonly IStrandelTraceWorkstationVisitRepository _strandelTraceWorkstationVisitRepository;
        private readonly IAreaRepository _areaRepository;
        private readonly IDfLinesRepository _dfLinesRepository;
        private readonly IRulerSeparatorRuleSettingRepository _separatorRuleSettingRepository;
        private readonly IIvRepository _ivRepository;
        private readonly ICustomerRepository _customersRepository;
        private readonly INormalGearRepository _normalGearRepository;
        private readonly IConfigTransferWORepository _configTransferWoRepository;
        private readonly IConfigElGradeMappingRepository _configElGradeMappingRepository;
        private readonly ISeparatorPacklogRepository _separatorPacklogRepository;
        private readonly Infrastructure.Interfaces.IPack.IPackPalletsRepository _packPalletsRepository;
        private readonly ISeparatorRrequestLogRepository _separatorRrequestLogRepository;
        private readonly IWksSerialSecurityCodeLogRepository _wksSerialSecurityCodeLogRepository;
        private readonly IWoAttributeDataRepository _woAttributeDataRepository;
        private readonly IWoAttributeOptionRepository _woAttributeOptionRepository;
        private readonly IRfidBurnLogRepository _rfidBurnLogRepository;
        private readonly INameplateCheckRepository _nameplateCheckRepository;
        private readonly IConfigFinalGradeRepository _configFinalGradeRepository;
        private readonly Infrastructure.Interfaces.Auth.IDfUserRepository _dfUserRepository;
        private readonly IAfterLaminationService _afterLaminationService;
        private readonly IRepairService _repairService;
        private readonly ISecurityCodeItemRepository _securityCodeItemRepository;
        private readonly IAutoVisitRepository _autoVisitRepository;


        /// <summary>
        /// Each injected dependency is copied into its field without null checks, so a null
        /// argument only fails later, when a method uses that field; note that
        /// SecurityCodeItemRepository and autoVisit land in _securityCodeItemRepository and
        /// _autoVisitRepository.
        /// </summary>
        public ELTestDataService(ILogger<ELTestDataService> logger, IUnitOfWork unitOfWork,
            IWorkOrderRepository workOrderRepository, IConfigWorkStationRepository configWorkStationRepository,
            IConfigDefectTypeRepository configDefectTypeRepository, IAssemblyStatusRepository iAssemblyStatusRepository,
            IQcVisitRepository qcVisitRepository, IDefectRepository iDefectRepository,
            IFTPSettingRepository fTPSettingRepository, IContractPackService contractPackService, INameplatePowerGradeConfigRepository nameplatePowerGradeConfigRepository,
            IDfShiftTypeRepository dfShiftTypeRepository, IConfigLaminatBranchingRepository configLaminatBranching, IELRepository iELRepository,
            IStrandELDefectsRepository strandELDefectsRepository, IStrandelTraceWorkstationVisitRepository strandelTraceWorkstationVisitRepository,
            IAreaRepository areaRepository, IDfLinesRepository dfLinesRepository, IRulerSeparatorRuleSettingRepository separatorRuleSettingRepository,
            ICustomerRepository customersRepository, IIvRepository ivRepository, INormalGearRepository normalGearRepository, IConfigTransferWORepository configTransferWoRepository,
            IConfigElGradeMappingRepository configElGradeMappingRepository, Infrastructure.Interfaces.IPack.IPackPalletsRepository packPalletsRepository,
            ISeparatorPacklogRepository separatorPacklogRepository, ISeparatorRrequestLogRepository separatorRrequestLogRepository,
            IWksSerialSecurityCodeLogRepository wksSerialSecurityCodeLogRepository, IWoAttributeOptionRepository woAttributeOptionRepository, 
            IWoAttributeDataRepository woAttributeDataRepository,
            IRfidBurnLogRepository rfidBurnLogRepository, INameplateCheckRepository nameplateCheckRepository,
            IConfigFinalGradeRepository configFinalGradeRepository, Infrastructure.Interfaces.Auth.IDfUserRepository dfUserRepository,
            IAfterLaminationService afterLaminationService,
            IRepairService repairService,
            ISecurityCodeItemRepository SecurityCodeItemRepository,
            IAutoVisitRepository autoVisit
            )
        {

            _unitOfWork = unitOfWork;
            _logger = logger;
            _workOrderRepository = workOrderRepository;
            _configWorkStationRepository = configWorkStationRepository;
            _configDefectTypeRepository = configDefectTypeRepository;
            _iAssemblyStatusRepository = iAssemblyStatusRepository;
            _qcVisitRepository = qcVisitRepository;
            _iDefectRepository = iDefectRepository;
            _fTPSettingRepository = fTPSettingRepository;
            _contractPackService = contractPackService;
            _nameplatePowerGradeConfigRepository = nameplatePowerGradeConfigRepository;
            _dfShiftTypeRepository = dfShiftTypeRepository;
            _configLaminatBranching = configLaminatBranching;
            _iELRepository = iELRepository;
            _strandELDefectsRepository = strandELDefectsRepository;
            _strandelTraceWorkstationVisitRepository = strandelTraceWorkstationVisitRepository;
            _areaRepository = areaRepository;
            _dfLinesRepository = dfLinesRepository;
            _separatorRuleSettingRepository = separatorRuleSettingRepository;
            _customersRepository = customersRepository;
            _ivRepository = ivRepository;
            _normalGearRepository = normalGearRepository;
            _configTransferWoRepository = configTransferWoRepository;
            _configElGradeMappingRepository = configElGradeMappingRepository;
            _packPalletsRepository = packPalletsRepository;
            _separatorPacklogRepository = separatorPacklogRepository;
            _separatorRrequestLogRepository = separatorRrequestLogRepository;
            _wksSerialSecurityCodeLogRepository = wksSerialSecurityCodeLogRepository;
            _woAttributeOptionRepository = woAttributeOptionRepository;
            _woAttributeDataRepository = woAttributeDataRepository;
            _rfidBurnLogRepository = rfidBurnLogRepository;
            _nameplateCheckRepository = nameplateCheckRepository;
            _configFinalGradeRepository = configFinalGradeRepository;
            _dfUserRepository = dfUserRepository;
                

            _afterLaminationService = afterLaminationService;
            _repairService = repairService;
            _securityCodeItemRepository = SecurityCodeItemRepository;
            _autoVisitRepository = autoVisit;

        }

        /// <summary>
        /// Returns the serial numbers of el rows whose wks_visit_date lies between startTime and
        /// endTime, both ends included, and whose process_code equals type. Serials are joined with
        /// newlines, duplicates are kept, and an empty result gives an empty string.
        /// </summary>
        public string GetElSerial(string startTime, string endTime, string type)
        {
            // Doubling quotes turns a value such as O'Neil into O''Neil, so the value stays inside
            // its SQL literal. A null argument becomes an empty literal through ?. and string
            // concatenation, so the filter compares against '' instead of throwing. The dates are
            // sent as text, so the database must be able to convert their format. The missing
            // space before "and" is accepted because it follows a closing quote.
            string sql = @"SELECT  * FROM  mes_level2_iface.[dbo].[el] 
                            where wks_visit_date >='" + startTime?.Replace("'", "''") + "'and wks_visit_date<='"
                            + endTime?.Replace("'", "''") + "' and process_code='" + type?.Replace("'", "''") + "'";

            // Each returned row exposes serial_nbr, which the next step projects.
            var res = _iELRepository.GetDataBySQL(sql);

            // For rows with serials A1, A2 and A1, this returns "A1\nA2\nA1".
            return string.Join("\n", res.Select(s => s.serial_nbr));
        }

        /// <summary>
        /// Works like GetElSerial but matches any of several process codes and removes repeated
        /// serials.
        /// </summary>
        public string GetElSerialMultiple(string startTime, string endTime, string[] type)
        {
            // Each code is escaped, then the codes are joined with ',' between them, so
            // ["N10","N20"] becomes N10','N20. Inside the surrounding quotes this forms in
            // ('N10','N20'). A null element becomes an empty code. An empty array gives in (''). A
            // null array throws from Select.
            var processCodes = string.Join("','", type.Select(t => t?.Replace("'", "''")));
            string sql = @"SELECT  * FROM  mes_level2_iface.[dbo].[el] 
                            where wks_visit_date >='" + startTime?.Replace("'", "''") + "'and wks_visit_date<='"
                            + endTime?.Replace("'", "''") + "' and process_code in ('" + processCodes + "')";

            var res = _iELRepository.GetDataBySQL(sql);

            // Distinct matters here because one serial can match several process codes or visits
            // in the range; for serials A1, A2 and A1 the result is "A1\nA2".
            return string.Join("\n", res.Select(s => s.serial_nbr).Distinct());
        }

        /// <summary>
        /// Expects serials already separated by the three characters ',' (quote, comma, quote), for
        /// example S1','S2. The method returns, for each serial, the visit with the largest aiid
        /// among its visits to workstations whose process_code is N30. Each row holds the serial,
        /// its visit date and the workstation description.
        /// </summary>
        public List<object> GetWksCySerial(string inputserials)
        {
            // Splitting on the ',' delimiter and rejoining with the same delimiter leaves the
            // separators in place, but any stray quote inside a serial is doubled. For example,
            // S1','S'2 becomes S1','S''2. Null input becomes an empty string, which yields in ('')
            // and so no rows.
            var serials = string.Join("','", (inputserials ?? string.Empty)
                .Split(new[] { "','" }, global::System.StringSplitOptions.None)
                .Select(s => s.Replace("'", "''")));
            // The inner query groups N30 visits by serial and keeps max(aiid). Because it filters
            // on b.process_code, that left join keeps only visits with a matching workstation. The
            // outer joins go back to trace_workstation_visit by aiid, to fetch that one visit row,
            // and then to config_workstation for wks_desc. The serial list is inserted twice, once
            // in each where clause.
            string sql = $@"select b.serial_nbr,b.wks_visit_date,c.wks_desc from (select max(aiid) as maxid from mes_main.dbo.trace_workstation_visit a left join mes_main.dbo.config_workstation b on a.wks_id = b.wks_id 
                                                    where b.process_code = 'N30' and a.serial_nbr in ('{serials}') group by a.serial_nbr) a
                                                    left join mes_main.dbo.trace_workstation_visit b
                                                    on a.maxid = b.aiid
                                                    left join mes_main.dbo.config_workstation c
                                                    on c.wks_id = b.wks_id
                                                    where 1=1 and b.serial_nbr in ('{serials}')";
            // The repository returns untyped rows; ToList runs the query right away, so the caller
            // receives a complete list rather than a deferred sequence.
            return _iELRepository.GetBySQL(sql).ToList();
        }

    }
}
