using System;
using System.Collections.Generic;
using WebMes_L8.Application.Services.IService.IInspection;
using WebMes_L8.Infrastructure.unitOfWork;
using Microsoft.Extensions.Logging;
using WebMes_L8.Infrastructure.Interfaces.IWorkOrder;
using WebMes_L8.Infrastructure.Interfaces.ISystem;
using WebMes_L8.Infrastructure.Interfaces.IProduce;
using ICSharpCode.SharpZipLib.Zip;
using Newtonsoft.Json;
using WebMes_L8.Application.Services.IService.IUser;
using WebMes_L8.Application.Services.IService.ISystem;

namespace WebMes_L8.Application.Services.Service.Inspection
{
    public partial class QualityControlService : IQualityControlService
    {
        private readonly IUnitOfWork _unitOfWork;
        private readonly ILogger<QualityControlService> _logger;
        private readonly IAssemblyStatusRepository _assemblyStatusRepository;
        private readonly IConfigFinalGradeRepository _configFinalGradeRepository;
        private readonly ITraceWorkstationVisitRepository _traceWorkstationVisitRepository;
        private readonly ITraceComponnetLotRepository _traceComponnetLotRepository;
        private readonly IQcVisitRepository _qcVisitRepository;
        private readonly IDefectRepository _defectRepository;
        private readonly IWorkOrderRepository _workOrderRepository;
        private readonly IELRepository _eLRepository;
        private readonly ISeqCtrlChecknbrRepository _sccRepository;
        private readonly IConfigDefectTypeRepository _configDefectTypeRepository;
        private readonly IConfigWorkStationRepository _configWorkStationRepository;
        private readonly IDfProcessRepository _dfProcessRepository;
        private readonly IConfigCellQty _configCellQty;
        public readonly IUserSettingService _userSettingService;

        public QualityControlService(
            IUnitOfWork unitOfWork,
            ILogger<QualityControlService> logger,
            IAssemblyStatusRepository assemblyStatusRepository,
            IConfigFinalGradeRepository configFinalGradeRepository,
            ITraceWorkstationVisitRepository traceWorkstationVisitRepository,
            ITraceComponnetLotRepository traceComponnetLotRepository,
            IQcVisitRepository qcVisitRepository,
            IDefectRepository defectRepository,
            IWorkOrderRepository workOrderRepository,
            IELRepository eLRepository,
            IConfigDefectTypeRepository configDefectTypeRepository,
            ISeqCtrlChecknbrRepository sccRepository,
            IConfigWorkStationRepository configWorkStationRepository,
            IDfProcessRepository dfProcessRepository,
            IConfigCellQty configCellQty,
            IUserSettingService userSettingService)
        {
            _unitOfWork = unitOfWork;
            _logger = logger;
            _assemblyStatusRepository = assemblyStatusRepository;
            _configFinalGradeRepository = configFinalGradeRepository;
            _traceWorkstationVisitRepository = traceWorkstationVisitRepository;
            _traceComponnetLotRepository = traceComponnetLotRepository;
            _qcVisitRepository = qcVisitRepository;
            _defectRepository = defectRepository;
            _workOrderRepository = workOrderRepository;
            _eLRepository = eLRepository;
            _sccRepository = sccRepository;
            _configDefectTypeRepository = configDefectTypeRepository;
            _configWorkStationRepository = configWorkStationRepository;
            _dfProcessRepository = dfProcessRepository;
            _configCellQty = configCellQty;
            _userSettingService = userSettingService;
        }
        #region GetCellColumn
        public List<object> GetCellColumn(string serial)
        {
            string safeSerial = serial?.Replace("'", "''");
            string sql = @"SELECT A.cell_qty,A.CellColumn,A.CellRow
                   FROM
                   (
                   SELECT top 1 a.serial_nbr,a.workorder,a.schedule_nbr,a.product_code,a.serial_status,c.descriptions serial_status_desc,
                   a.exterior_grade,a.process_idx,a.process_code,b.wks_id,b.wks_visit_date,b.aiid,d.customer,a.pallet_nbr,a.el_grade,a.final_grade,f.cell_qty
                   ,isnull(e.[CellColumn],'0') CellColumn,isnull(e.[CellRow],'0') CellRow,d.Nameplate_Code,g.source_desc Mod_Color
                   FROM mes_main.dbo.assembly_status a
                   inner join mes_main.dbo.df_serial_status c on a.serial_status=c.serial_status
                   inner join mes_main.dbo.wo_mfg d on d.workorder = a.workorder 
                   left join mes_main.dbo.config_products f on f.product_code = d.product_code
                   left join mes_main.dbo.trace_workstation_visit b  on a.serial_nbr=b.serial_nbr
                   left join mes_main.dbo.[config_Cell_qty] e on f.cell_qty=e.cell_qty
                   left join mes_main.dbo.df_source g on g.source_group_name='MOD_COLOR' AND d.mod_color=g.source_value
                   where a.serial_nbr='" + safeSerial + "' order by aiid desc ) A";
            return _assemblyStatusRepository.GetAssemblyStatusBySql(sql);
        }
        #endregion
    }
}
