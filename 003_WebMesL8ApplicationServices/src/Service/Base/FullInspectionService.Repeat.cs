/*
 * Runs lookup checks on a module serial number against several MES databases and reports each
 * outcome as a string. Each public method builds a raw SQL string, passing every text value
 * through SqlText, and runs it through one of the injected repositories. It then maps the dynamic
 * rows to a small DTO with BaseService<T>.ConvertDynamicToDto and reads only the first row.
 * CheckQtime chains up to four queries: the serial's status, its next route step, the time limit
 * for that step, and the last visit. An empty string means no message from the check.
 */
using AutoMapper;
using Microsoft.Extensions.Logging;
using System.Linq;
using WebMes_L8.Application.Services.IService.IInspection;
using WebMes_L8.Core.Utilities.String;
using WebMes_L8.Domain.ViewModel.Base;
using WebMes_L8.Infrastructure.Entity.L8;
using WebMes_L8.Infrastructure.Extensions.Linq;
using WebMes_L8.Infrastructure.Interfaces.ISystem;
using WebMes_L8.Infrastructure.Interfaces.IWorkOrder;
using WebMes_L8.Infrastructure.unitOfWork;
using WebMes_L8.Infrastructure.Interfaces.IProduce;
using WebMes_L8.Core.SnowFlake;
using WebMes_L8.Domain.ViewModel.Manufacture;
using WebMes_L8.Infrastructure.Interfaces.ITrace;
using WebMes_L8.Infrastructure.Interfaces.IMaterial;
using WebMes_L8.Domain.ViewModel;
using WebMes_L8.Infrastructure.Interfaces.IManufacture;
using WebMes_L8.Application.Mapper.L8To19;

namespace WebMes_L8.Application.Services.Service.Base;

public partial class FullInspectionService : IFullInspectionService
{

    private readonly IConfigWorkStationRepository _configWorkStationRepository;
    private readonly IConfigDefectTypeRepository _configDefectTypeRepository;

    private readonly IUnitOfWork _unitOfWork;

    private ILogger<FullInspectionService> _logger;
    private readonly IAssemblyStatusRepository _assemblyStatusRepository;
    private readonly IQcVisitRepository _qcVisitRepository;
    private readonly IDefectRepository _iDefectRepository;
    private readonly ITraceWorkstationVisitRepository _traceWorkstationVisitRepository;
    private readonly ICfgProcessRepository _cfgProcessRepository;
    private readonly IYD9860DataRepository _yD9860DataRepository;
    private readonly IConfigPowerCurrentRepository _configPowerCurrentRepository;
    private readonly ICustomerRepository _customerRepository;
    private readonly IIvRepository _ivRepository;
    private readonly IConfigTransferWORepository _configTransferWORepository;
    private readonly INormalGearRepository _normalGearRepository;
    private readonly IWksSerialSecurityCodeLogRepository _wksSerialSecurityCodeLogRepository;
    private readonly ILogFQCUpdateExteriorGradeRepository _logFQCUpdateExteriorGradeRepository;
    private readonly IWorkOrderRepository _workOrderRepository;
    private readonly IDfProcessRepository _dfProcessRepository;
    private readonly IConfigFinalGradeRepository _configFinalGradeRepository;
    private readonly IWorkOrderInfoRepository _workOrderInfoRepository;
    private readonly IInfoLogN60Repository _infoLogN60Repository;

    /// <summary>
    /// Stores each injected dependency in a field and does nothing else.
    /// </summary>
    public FullInspectionService(ILogger<FullInspectionService> logger, IUnitOfWork unitOfWork, IConfigWorkStationRepository configWorkStationRepository, IConfigDefectTypeRepository configDefectTypeRepository, IAssemblyStatusRepository assemblyStatusRepository, IQcVisitRepository qcVisitRepository, IDefectRepository iDefectRepository, ITraceWorkstationVisitRepository traceWorkstationVisitRepository, ICfgProcessRepository cfgProcessRepository, IYD9860DataRepository yD9860DataRepository, IConfigPowerCurrentRepository configPowerCurrentRepository, ICustomerRepository customerRepository, IIvRepository ivRepository, INormalGearRepository normalGearRepository, IConfigTransferWORepository configTransferWORepository, IWksSerialSecurityCodeLogRepository wksSerialSecurityCodeLogRepository, ILogFQCUpdateExteriorGradeRepository logFQCUpdateExteriorGradeRepository, IWorkOrderRepository workOrderRepository, IDfProcessRepository dfProcessRepository, IConfigFinalGradeRepository configFinalGradeRepository, IWorkOrderInfoRepository workOrderInfoRepository, IInfoLogN60Repository infoLogN60Repository)
    {
        _unitOfWork = unitOfWork;
        _logger = logger;
        _configWorkStationRepository = configWorkStationRepository;
        _configDefectTypeRepository = configDefectTypeRepository;
        _assemblyStatusRepository = assemblyStatusRepository;
        _qcVisitRepository = qcVisitRepository;
        _iDefectRepository = iDefectRepository;
        _traceWorkstationVisitRepository = traceWorkstationVisitRepository;
        _cfgProcessRepository = cfgProcessRepository;
        _yD9860DataRepository = yD9860DataRepository;
        _configPowerCurrentRepository = configPowerCurrentRepository;
        _customerRepository = customerRepository;
        _ivRepository = ivRepository;
        _normalGearRepository = normalGearRepository;
        _configTransferWORepository = configTransferWORepository;
        _wksSerialSecurityCodeLogRepository = wksSerialSecurityCodeLogRepository;
        _logFQCUpdateExteriorGradeRepository = logFQCUpdateExteriorGradeRepository;
        _workOrderRepository = workOrderRepository;
        _dfProcessRepository = dfProcessRepository;
        _configFinalGradeRepository = configFinalGradeRepository;
        _workOrderInfoRepository = workOrderInfoRepository;
        _infoLogN60Repository = infoLogN60Repository;
    }
    /// <summary>
    /// 检查Qtime
    /// </summary>
    /// <param name="serialNo"></param>
    /// <param name="wksType"></param>
    /// <param name="wksId"></param>
    /// <returns></returns>
    public string CheckQtime(string serialNo, string wksType, string wksId)
    {
        // The left joins return a row whenever the serial exists in assembly_status, even when the
        // work order, work order info or customer rows are missing; those columns then come back
        // empty.
        string assemblyres = $@" SELECT  a.workorder v_wo,
                                    a.product_code v_product_code,
                                    a.process_idx v_current_process_idx,
                            	    a.serial_status v_serial_status,
                            	    a.pallet_nbr v_pallet_nbr,
                            	    f.ProcessGroupId v_process_group_id,
                            	    e.freezing_time v_freezing_time,
                            	    d.area_code v_area_code
                            FROM assembly_status a
                            left join wo_mfg d on d.workorder = a.workorder
                            left join New_WorkOrder_info f on f.workorder=d.workorder
                            left join mes_level4_iface.dbo.customers e on d.customer=e.cust_id
                            where a.serial_nbr='{SqlText(serialNo)}'";
        var assemblyStatusRes = _assemblyStatusRepository.GetAssemblyStatusBySql(assemblyres);
        // Only the first mapped row is used; null means the serial has no assembly_status row.
        var assemblyStatus = new BaseService<CkeckDateMode>().ConvertDynamicToDto(assemblyStatusRes).FirstOrDefault();
        if (assemblyStatus == null)
        {
            return Lang.KH2(130876, "组件序列号不存在，请检查!!!");
        }
        // Without a process group there is no route to compare against, so the check reports
        // nothing.
        if (string.IsNullOrEmpty(assemblyStatus.v_process_group_id))
        {
            return "";
        }
        // d is the step after the current one and h is the current step, whose process code
        // becomes v_last_wks_type; g adds the process code of the given workstation. For example,
        // a current index of 3 selects d at index 4 and h at index 3. The index is inserted
        // unquoted as a number.
        string process = $@"SELECT  d.process_code v_next_wks_type,
		                                 e.descriptions v_next_wks_type_desc,
		                                 g.process_code v_visited_wks_type,
		                                 h.process_code v_last_wks_type
	                            FROM config_process d
	                            left join df_processes e on d.process_code=e.process_code
	                            right join dbo.config_workstation g on g.wks_id='{SqlText(wksId)}'
	                            left join config_process h on h.process_group_id = '{SqlText(assemblyStatus.v_process_group_id)}' and  {assemblyStatus.v_current_process_idx} = h.process_idx
	                            where d.process_group_id = '{SqlText(assemblyStatus.v_process_group_id)}' and {assemblyStatus.v_current_process_idx} + 1 = d.process_idx";
        var processRes = _cfgProcessRepository.GetDataBySql(process);
        var processData = new BaseService<ConfigMode>().ConvertDynamicToDto(processRes).FirstOrDefault();
        //检查
        if (processData == null || processData.v_next_wks_type != wksType)
        {
            // Q-time is only checked when the requested workstation type is the route's next step;
            // any other station, or a missing route row, passes with an empty string.
            return "";
        }
        // ISNULL takes the constraint set for this work order and falls back to the area-wide
        // constraint when there is none. Both are matched on the type of the step just completed
        // and on active_flag 'Y'.
        string constraint = $@"select ISNULL(a.constraint_type,b.constraint_type) v_constraint_type, ISNULL(a.constraint_time,b.constraint_time) v_constraint_time
	                                from dbo.assembly_status c
	                                left join cfg_time_cnstrnt_by_wo a on a.workorder='{SqlText(assemblyStatus.v_wo)}' and a.wks_type='{SqlText(processData.v_last_wks_type)}' and a.active_flag='Y'
	                                left join cfg_time_cnstrnt_by_wkstype b on b.area_code='{SqlText(assemblyStatus.v_area_code)}' and b.wks_type='{SqlText(processData.v_last_wks_type)}' and b.active_flag='Y'
	                                where c.serial_nbr='{SqlText(serialNo)}'";
        var constraintRes = _assemblyStatusRepository.GetAssemblyStatusBySql(constraint);
        var constraintData = new BaseService<ConstraintMode>().ConvertDynamicToDto(constraintRes).FirstOrDefault();
        // A constraint applies only when both its type and its time are present; otherwise the
        // serial passes.
        if (constraintData != null && constraintData.v_constraint_time != null && constraintData.v_constraint_type != null)
        {
            // Finds the minutes since the newest visit (highest aiid) to a workstation of the last
            // step's process type. DATEDIFF(minute) counts minute boundaries crossed, so 10:00:59
            // to 10:01:00 counts as 1.
            string traceWorkstation = $@"SELECT top 1  DATEDIFF(minute, a.wks_visit_date,GETDATE()) v_time_span
			                            FROM trace_workstation_visit a
			                            inner join config_workstation b on a.wks_id=b.wks_id and b.process_code='{SqlText(processData.v_last_wks_type)}'
			                            WHERE a.serial_nbr='{SqlText(serialNo)}'  ORDER by aiid DESC";
            var traceWorkstationRes = _traceWorkstationVisitRepository.GetDataBySql(traceWorkstation);
            var traceWorkstationData = new BaseService<TimeMode>().ConvertDynamicToDto(traceWorkstationRes).FirstOrDefault();
            // If the serial never visited such a workstation, no time can be measured and the
            // check passes.
            if (traceWorkstationData != null)
            {
               
                // ">=" is a minimum wait. With a constraint of 30 and a span of 20, the localized
                // message 130983 is returned with "20" as the current minutes.
                if (constraintData.v_constraint_type == ">=")
                {
                    //至少
                    if(traceWorkstationData.v_time_span < constraintData.v_constraint_time)
                    {
                        return Lang.KH2(130983, "组件【{0}】QTime时间不足，当前是【{1}】分钟!!!", serialNo, traceWorkstationData.v_time_span.ToString());
                    }
                }
                // "<=" is a maximum. With a constraint of 120 and a span of 150, message 130984 is
                // returned. Any other constraint type string passes without comparison.
                if (constraintData.v_constraint_type == "<=")
                {
                    //Max不超过
                    if (traceWorkstationData.v_time_span > constraintData.v_constraint_time)
                    {
                        return Lang.KH2(130984, "组件【{0}】QTime超过最长过站时间，当前是【{1}】分钟!!!", serialNo, traceWorkstationData.v_time_span.ToString());
                    }
                }

            }
        }
        // Reached when no constraint applies, no visit is found, or the span is within its limit.
        return "";
    }
    /// <summary>
    /// 获取组件颜色
    /// </summary>
    /// <param name="serial"></param>
    /// <returns></returns>
    public string CheckColor(string serial)
    {
        // Translates the module's color code into its description from the MOD_COLOR group of
        // df_source. The SQL isnull covers a code that has no matching description.
        string sql = $@"SELECT isnull(b.source_desc,'未找到颜色') source_desc
                    FROM [mes_main].[dbo].[assembly_status] a
                    left join mes_main.dbo.df_source b on a.Module_Color = b.source_value and b.source_group_name = 'MOD_COLOR'
                    where a.serial_nbr = '{SqlText(serial)}'";
        var dt = _traceWorkstationVisitRepository.GetDataBySql(sql);
        // This second fallback covers a serial with no assembly_status row, where the query
        // returns no rows at all.
        return  new BaseService<ColorData>().ConvertDynamicToDto(dt).FirstOrDefault()?.source_desc ?? "未找到颜色";
    }
    /// <summary>
    /// 检查耐压测试
    /// </summary>
    /// <param name="serial"></param>
    /// <returns></returns>
    public string CheckWithstandVoltage(string serial)
    {
        // Takes the newest YD9860 test result by create_time.
        string sql = $"select top 1 result from mes_level2_iface.dbo.YD9860_Data where barcode = '{SqlText(serial)}' order by create_time desc";
        var dt = _yD9860DataRepository.GetBySQL(sql);
        // Falls back to PVM_Data, ordered by modify_time, only when YD9860 has no row for the
        // barcode; both queries go through the same repository.
        if(dt.Count == 0)
        {
            sql = $"select top 1 result from mes_level2_iface.dbo.PVM_Data where barcode = '{SqlText(serial)}' order by modify_time desc";
            dt = _yD9860DataRepository.GetBySQL(sql);
        }
        // Returns the result text of the first row, or an empty string when neither table has a
        // row for the serial.
        var res = new BaseService<ResultOnlyMode>().ConvertDynamicToDto(dt)?.FirstOrDefault();
        if (res != null) {
            return res.result;
        }
        return "";
    }
    /// <summary>
    /// 检查SM
    /// </summary>
    /// <param name="serial"></param>
    /// <returns></returns>
    public string CheckSM(string serial)
    {
        // Reads the result of the newest security-code log entry for the serial, by create_date.
        string sql = $"select top 1 result from mes_main.dbo.wks_SerialSecurityCode_Log where serial_nbr = '{SqlText(serial)}' order by create_date desc";
        var dt = _assemblyStatusRepository.GetBySQL(sql);
        var res = new BaseService<ResultOnlyMode>().ConvertDynamicToDto(dt)?.FirstOrDefault();
        // An empty string means no log entry exists for the serial.
        if (res != null)
        {
            return res.result;
        }
        return "";
    }

    /// <summary>
    /// Doubles each single quote so that a value stays inside its '...' SQL literal; for example
    /// O'Neil becomes O''Neil. A null value stays null, and an interpolated null becomes an empty
    /// string, so the query then compares against ''.
    /// </summary>
    private static string SqlText(string value)
    {
        return value?.Replace("'", "''");
    }
}
