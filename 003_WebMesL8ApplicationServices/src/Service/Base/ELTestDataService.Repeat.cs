/*
 * Holds the constructor that stores every repository and service the rest of ELTestDataService
 * works with, plus two read-only lookups that run raw SQL through _iELRepository. GetElSerial
 * reads EL rows in a visit-date window for one process code and returns their serial numbers as
 * newline-separated text. GetWksCySerial takes a comma-separated serial list and returns, for each
 * serial, its latest visit at an N30-process workstation with that workstation's description. Both
 * queries are built by string interpolation, so every caller value first goes through
 * EscapeSqlValue or EscapeSqlInList, which double single quotes so a value cannot close its SQL
 * string literal.
 */
using Microsoft.Extensions.Logging;
using System;
using System.Collections.Generic;
using System.Linq;
using WebMes_L8.Application.Dtos;
using WebMes_L8.Application.Services.IService.IEL;
using WebMes_L8.Infrastructure.Entity.L8;
using WebMes_L8.Infrastructure.Entity.L8.SYSTEM;
using WebMes_L8.Infrastructure.Enums;
using WebMes_L8.Infrastructure.Interfaces.IMaintenance;
using WebMes_L8.Infrastructure.Interfaces.IProduce;
using WebMes_L8.Infrastructure.Interfaces.ISystem;
using WebMes_L8.Infrastructure.Interfaces.IWorkOrder;
using static WebMes_L8.Application.Dtos.EL.ELInputGrade好坏和cell尺寸DTO;
using WebMes_L8.Application.Dtos.EL;
using WebMes_L8.Infrastructure.Entity.L8.Working;
using WebMes_L8.Application.Dtos.EL.Sorting.Result;
using WebMes_L8.Infrastructure.Interfaces.IPack;
using WebMes_L8.Common.WebServices;
using WebMes_L8.Application.Services.IService.IInspection;
using WebMes_L8.Infrastructure.Interfaces.Auth;
using WebMes_L8.Application.Dtos.Inspection.AfterLaminationInspection;
using WebMes_L8.Infrastructure.Entity.L8.Working.SYSTEM;
using WebMes_L8.Infrastructure.Interfaces.IManufacture;
using System.ComponentModel.Design;
using WebMes_L8.Application.Dtos.IV;
using WebMes_L8.Application.Dtos.Pack;
using WebMes_L8.Core.Common;
using WebMes_L8.Application.Services.IService.IProduction;
using WebMes_L8.Application.Dtos.EL.StrandEL;
using WebMes_L8.Infrastructure.Entity.L8.Working.MASTER_DATA;
using WebMes_L8.Infrastructure.Entity.L8.Tracevisit;
using WebMes_L8.Application.Dtos.CellMaterial;
using Dm.util;
using WebMes_L8.Application.Dtos.EL.Rework;
using WebMes_L8.Infrastructure;
using WebMes_L8.Infrastructure.unitOfWork;

namespace WebMes_L8.Application.Services.Service.Base
{
    public partial class ELTestDataService : IELTestDataService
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
        private readonly IPackPalletsRepository _packPalletsRepository;
        private readonly ISeparatorRrequestLogRepository _separatorRrequestLogRepository;
        private readonly IWksSerialSecurityCodeLogRepository _wksSerialSecurityCodeLogRepository;
        private readonly IWoAttributeDataRepository _woAttributeDataRepository;
        private readonly IWoAttributeOptionRepository _woAttributeOptionRepository;
        private readonly IRfidBurnLogRepository _rfidBurnLogRepository;
        private readonly INameplateCheckRepository _nameplateCheckRepository;
        private readonly IConfigFinalGradeRepository _configFinalGradeRepository;
        private readonly IDfUserRepository _dfUserRepository;
        private readonly IAfterLaminationService _afterLaminationService;
        private readonly IRepairService _repairService;
        private readonly ISecurityCodeItemRepository _securityCodeItemRepository;
        private readonly IAutoVisitRepository _autoVisitRepository;

        /// <summary>
        /// Each parameter is copied into the field of matching name, not matching position, since
        /// parameter order differs from field order. No argument is null-checked here, so a missing
        /// dependency only fails when a method first uses that field.
        /// </summary>
        public ELTestDataService(ILogger<ELTestDataService> logger
            , IUnitOfWork unitOfWork
            , IWorkOrderRepository workOrderRepository
           , IConfigWorkStationRepository configWorkStationRepository
           , IConfigDefectTypeRepository configDefectTypeRepository
            , IAssemblyStatusRepository iAssemblyStatusRepository
            , IQcVisitRepository qcVisitRepository
           , IDefectRepository iDefectRepository
           , IFTPSettingRepository fTPSettingRepository
           , IContractPackService contractPackService
           , INameplatePowerGradeConfigRepository nameplatePowerGradeConfigRepository
            , IDfShiftTypeRepository dfShiftTypeRepository
            , IConfigLaminatBranchingRepository configLaminatBranching
            , IELRepository iELRepository
            , IStrandELDefectsRepository strandELDefectsRepository
            , IStrandelTraceWorkstationVisitRepository strandelTraceWorkstationVisitRepository
            , IAreaRepository areaRepository
            , IDfLinesRepository dfLinesRepository
            , IRulerSeparatorRuleSettingRepository separatorRuleSettingRepository
            , ICustomerRepository customersRepository
            , IIvRepository ivRepository
            , INormalGearRepository normalGearRepository
            , IConfigTransferWORepository configTransferWoRepository
            , IConfigElGradeMappingRepository configElGradeMappingRepository
            , IPackPalletsRepository packPalletsRepository
            , ISeparatorPacklogRepository separatorPacklogRepository
            , ISeparatorRrequestLogRepository separatorRrequestLogRepository
            , IWksSerialSecurityCodeLogRepository wksSerialSecurityCodeLogRepository
            , IWoAttributeOptionRepository woAttributeOptionRepository
            , IWoAttributeDataRepository woAttributeDataRepository
            , IRfidBurnLogRepository rfidBurnLogRepository
            , INameplateCheckRepository nameplateCheckRepository
            , IConfigFinalGradeRepository configFinalGradeRepository
            , IDfUserRepository dfUserRepository
            , IAfterLaminationService afterLaminationService
            , IRepairService repairService
            , ISecurityCodeItemRepository SecurityCodeItemRepository
             , IAutoVisitRepository autoVisit)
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
            // The PascalCase parameter still feeds _securityCodeItemRepository, and on the next
            // line autoVisit feeds _autoVisitRepository despite the shorter name.
            _securityCodeItemRepository = SecurityCodeItemRepository;
            _autoVisitRepository = autoVisit;
        }

        /// <summary>
        /// Both time bounds are inclusive and are passed into the SQL text as given, so their
        /// format must suit comparison against wks_visit_date. No matching rows gives an empty
        /// string; duplicate serials are kept, one per row.
        /// </summary>
        public string GetElSerial(string startTime, string endTime, string type)
        {
            // Each value is escaped separately. A null value escapes to null, which interpolates
            // as an empty string, so that condition compares against ''.
            string sql = $@"SELECT  * FROM  mes_level2_iface.[dbo].[el] 
                            where wks_visit_date >='{EscapeSqlValue(startTime)}'and wks_visit_date<='{EscapeSqlValue(endTime)}' and process_code='{EscapeSqlValue(type)}'";
            var data = _iELRepository.GetDataBySQL(sql);
            // Rows map one-to-one to lines; a null serial_nbr becomes an empty line, and no
            // separator trails the last serial.
            return string.Join("\n", data.Select(s => s.serial_nbr));
        }

        /// <summary>
        /// inputserials is a comma-separated list, optionally with each item quoted; rows come back
        /// as untyped objects carrying serial_nbr, wks_visit_date and wks_desc.
        /// </summary>
        public List<object> GetWksCySerial(string inputserials)
        {
            // The list is escaped once and reused in both IN clauses, so both filters always see
            // the same serials.
            string serialList = EscapeSqlInList(inputserials);
            // The inner query groups visits per serial at workstations whose process_code is N30
            // and keeps the highest aiid; the outer joins fetch that visit row and its
            // workstation. Example: a serial with N30 visits aiid 10 and 25 yields only the row
            // for 25. Because the inner WHERE tests b.process_code, the left join behaves as an
            // inner join, and serials with no N30 visit produce no row at all.
            string sql = $@"select b.serial_nbr,b.wks_visit_date,c.wks_desc from (select max(aiid) as maxid from mes_main.dbo.trace_workstation_visit a left join mes_main.dbo.config_workstation b on a.wks_id = b.wks_id 
                                                    where b.process_code = 'N30' and a.serial_nbr in ('{serialList}') group by a.serial_nbr) a
                                                    left join mes_main.dbo.trace_workstation_visit b
                                                    on a.maxid = b.aiid
                                                    left join mes_main.dbo.config_workstation c
                                                    on c.wks_id = b.wks_id
                                                    where 1=1 and b.serial_nbr in ('{serialList}')";
            // ToList runs the query now, so the result no longer depends on the repository after
            // return.
            return _iELRepository.GetBySQL(sql).ToList();
        }

        /// <summary>
        /// Doubling each single quote is how SQL Server reads a quote inside a string literal: a'b
        /// becomes a''b and is read back as a'b. Null returns null rather than an empty string.
        /// </summary>
        private static string EscapeSqlValue(string value)
        {
            return value?.Replace("'", "''");
        }

        /// <summary>
        /// Returns the items joined by ',' with no outer quotes, because the calling SQL wraps the
        /// result in ('...'). Example: " A1, 'B2' ,C'3" splits to three items, trims to A1, B2 and
        /// C'3, escapes C'3 to C''3, and joins to A1','B2','C''3, giving IN ('A1','B2','C''3').
        /// </summary>
        private static string EscapeSqlInList(string values)
        {
            // Null becomes an empty string so Split still returns one empty item; the query then
            // tests IN (''), matching no real serial. A trailing comma likewise adds an empty
            // item.
            var items = (values ?? string.Empty)
                .Split(',')
                .Select(v => v.Trim().Trim('\'').Replace("'", "''"));
            // Whitespace is trimmed before quotes, so a quoted item with spaces around it loses
            // both; Trim removes every leading and trailing quote, and only quotes inside an item
            // survive to be doubled.
            return string.Join("','", items);
        }
    }
}
