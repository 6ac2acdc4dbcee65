/*
 * Runs the post-lamination inspection station of a module production line. It builds SQL against
 * assembly_status, qc_visit, trace_workstation_visit, defects and the process-route tables, and
 * runs it through the injected repositories. The pass-station methods share one pattern: read the
 * module's current and next route step, then reject or reroute when the station is not that next
 * step. They then build a trace_workstation_visit row plus any qc_visit and defects rows, compose
 * one assembly_status update, and write it all inside _unitOfWork.InTran. Write methods return
 * empty text on success and a message on failure; query methods return rows or DTOs, and caller
 * text placed in SQL passes through SqlText first.
 */
using Apewer;
using AutoMapper;
using AutoMapper.Configuration;
using Microsoft.Extensions.Logging;
using NPOI.HSSF.UserModel;
using NPOI.SS.Formula.Functions;
using NPOI.XSSF.UserModel;
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Net.Http;
using WebMes_L8.Application.Services.IService.IInspection;
using WebMes_L8.Domain.ViewModel;
using WebMes_L8.Infrastructure.Entity.L8;
using WebMes_L8.Infrastructure.Interfaces.Auth;
using WebMes_L8.Infrastructure.Interfaces.IProduce;
using WebMes_L8.Infrastructure.Interfaces.ISystem;
using WebMes_L8.Infrastructure.Interfaces.IWorkOrder;
using WebMes_L8.Infrastructure.unitOfWork;
using WebMes_L8.Application.Services.IService.IMaterial;
using System.Security.Cryptography;
using System.Transactions;
using WebMes_L8.Application.Services.IService.IManufacture;

namespace WebMes_L8.Application.Services.Service.Base
{
    /// <summary>
    /// Holds only injected repositories and services and keeps no per-call state, so each public
    /// method stands alone and can be called in any order.
    /// </summary>
    public class AfterLaminationService : IAfterLaminationService
    {
        private readonly IConfigWorkStationRepository _configWorkStationRepository;
        private readonly IConfigDefectTypeRepository _configDefectTypeRepository;
        private readonly IUnitOfWork _unitOfWork;
        private ILogger<AfterLaminationService> _logger;
        private readonly IAssemblyStatusRepository _assemblyStatusRepository;
        private readonly IQcVisitRepository _qcVisitRepository;
        private readonly IDefectRepository _iDefectRepository;
        private readonly ITraceWorkstationVisitRepository _traceWorkstationVisitRepository;
        private readonly IDfShiftTypeRepository _dfShiftTypeRepository;
        private readonly IProductSettingService _productSettingService;
        private readonly IDfUserRepository _dfUserRepository;
        private readonly IPassingStationService _passingStationService;
        private readonly IDfProcessRepository _dfProcessRepository;

        /// <summary>
        /// Receives every dependency from the container and validates none of them, so a null
        /// argument only shows up as an exception when a method first uses that field.
        /// </summary>
        public AfterLaminationService(ILogger<AfterLaminationService> logger,
            IUnitOfWork unitOfWork,
            IConfigWorkStationRepository configWorkStationRepository,
            IConfigDefectTypeRepository configDefectTypeRepository,
            IAssemblyStatusRepository assemblyStatusRepository,
            IQcVisitRepository qcVisitRepository,
            IDefectRepository iDefectRepository,
            ITraceWorkstationVisitRepository traceWorkstationVisitRepository,
            IDfShiftTypeRepository dfShiftTypeRepository,
            IProductSettingService productSettingService,
            IDfUserRepository dfUserRepository,
            IPassingStationService passingStationService,
            IDfProcessRepository dfProcessRepository)
        {
            _unitOfWork = unitOfWork;
            _logger = logger;
            _configWorkStationRepository = configWorkStationRepository;
            _configDefectTypeRepository = configDefectTypeRepository;
            _assemblyStatusRepository = assemblyStatusRepository;
            _qcVisitRepository = qcVisitRepository;
            _iDefectRepository = iDefectRepository;
            _traceWorkstationVisitRepository = traceWorkstationVisitRepository;
            _dfShiftTypeRepository = dfShiftTypeRepository;
            _productSettingService = productSettingService;
            _dfUserRepository = dfUserRepository;
            _passingStationService = passingStationService;
            _dfProcessRepository = dfProcessRepository;
        }

        /// <summary>
        /// Doubles each single quote so a value can sit inside a single-quoted SQL literal; for
        /// example O'Brien becomes O''Brien. A null value stays null, and string interpolation then
        /// turns it into empty text, so the literal becomes ''.
        /// </summary>
        private static string SqlText(string value)
        {
            return value?.Replace("'", "''");
        }

        /// <summary>
        /// 修改颜色
        /// </summary>
        /// <param name="serialNo"></param>
        /// <param name="color"></param>
        /// <returns></returns>
        public bool ChangeColor(string serialNo, string color)
        {
            // Module_Color and last_update are set together for the one serial, with
            // DateTime.Now.Lucid() supplying the timestamp text. The method returns true only when
            // at least one row changed, so an unknown serial gives false rather than an error.
            var sql = $@" update mes_main.dbo.assembly_status set Module_Color = '{SqlText(color)}',last_update='{DateTime.Now.Lucid()}' where serial_nbr = '{SqlText(serialNo)}'";
            return _assemblyStatusRepository.ExecuteSql(sql) > 0;
        }

        /// <summary>
        /// 加载不良代码
        /// </summary>
        /// <returns></returns>
        public List<object> LoadBadItemShow(String groupName)
        {

            // The left join keeps defect types that have no group row, but the WHERE on
            // defect_group_name then drops them. Only types of the named group come back, active
            // or not: active_flag is returned, not filtered.
            var sql = $@"SELECT a.defect_type_id,a.defect_type_name,a.defect_type_desc,a.defect_group_id,b.defect_group_name,a.active_flag 
                            FROM config_defect_type a
                            left join config_defect_group b
                            on a.defect_group_id = b.defect_group_id
                            where defect_group_name='{SqlText(groupName)}'  ";

            return _configDefectTypeRepository.GetBySQL(sql);
        }

        /// <summary>
        /// 层压后检验组件过站
        /// </summary>
        /// <param name="v_serial_nbr">序列号</param>
        /// <param name="v_wks">机台号</param>
        /// <param name="v_visit_type">1=pass 2=hold</param>
        /// <param name="v_shift_type">班次</param>
        /// <param name="v_operator">操作员</param>
        /// <param name="v_wks_type">工序类型</param>
        /// <param name="exteriorGrade">外观等级</param>
        /// <returns></returns>
        public string SpInspectionVisit(string v_serial_nbr, string v_wks, string v_visit_type, string v_shift_type, string v_operator, string v_wks_type, string ClassTime,string exteriorGrade,string specialType,string ClassTypeName)
        {
            // Reads the module together with its current step (dg/dd, matching process_idx) and
            // its next step (c/df, matching process_idx + 1) in the work order's process group.
            // For example, process_idx 3 yields the step at index 3 as now_process_code and the
            // step at index 4 as v_nxt_process_code. All joins are left joins, so a module at the
            // last step still returns a row, with null next-step columns.
            var sql_condition = $@"	SELECT  c.process_code v_nxt_process_code,
	                               df.descriptions,
				                   dd.process_code now_process_code,
				                   dd.descriptions now_process_des,
			                        a.workorder v_workorder,
			                        a.serial_status v_serial_status,
			                        d.descriptions v_serial_status_desc,
			                        serial_nbr v_serial_query,
                                    a.exterior_grade v_ex_grade,
									a.el_grade
                           FROM dbo.assembly_status a
						   LEFT JOIN mes_main.dbo.New_WorkOrder_info inf on inf.workorder=a.workorder
                           left join dbo.config_products b on a.product_code=b.product_code
	                       left JOIN dbo.df_serial_status d on a.serial_status=d.serial_status
	                       left join dbo.config_process c on inf.ProcessGroupId=c.process_group_id and c.process_idx=a.process_idx+1
                           left join dbo.df_processes df on df.process_code =c.process_code
							 
							left join dbo.config_process dg on inf.ProcessGroupId=dg.process_group_id and dg.process_idx=a.process_idx
                           left join dbo.df_processes dd on dd.process_code =dg.process_code
	                       where a.serial_nbr='{SqlText(v_serial_nbr)}'";
            var dr = _assemblyStatusRepository.Query<GetSerialInfo>(sql_condition).FirstOrDefault();
            // No row means the serial has no assembly_status record at all.
            if (dr == null)
            {
                return Lang.KH2(130836, "未找到当前组件【{0}】信息", v_serial_nbr);
            }
            // v_serial_query is the serial echoed back by the query, so an empty value is also
            // treated as an unknown module.
            if (string.IsNullOrEmpty(dr.v_serial_query))
            {
                return Lang.KH2(131056, "找不到此组件【{0}】", v_serial_nbr);
            }
            // Any status other than G needs an exception to go on. A held module (H) passes when
            // the operator grades it R or when Config.ControlPassH is on; every other case falls
            // into the release check below.
            if (dr != null && dr.v_serial_status != "G")
            {
                if (dr.v_serial_status == "H" && exteriorGrade == "R")
                {

                }
                else if (dr.v_serial_status == "H" && Config.ControlPassH)
                {

                }
                else
                {
                    // Finds the workstation of the module's newest qc_visit row, the one with the
                    // highest aiid. If that workstation belongs to process N40 and Config.Profile
                    // does not contain the excluded text, the module is released to G on the spot
                    // and the pass continues. Otherwise the non-G status blocks the pass and its
                    // description is returned.
                    var sql_pass = $@"SELECT b.* from mes_main.dbo.qc_visit a
                LEFT JOIN mes_main.dbo.config_workstation b ON a.wks_id=b.wks_id 
                WHERE aiid = (SELECT MAX(aiid)  FROM mes_main.dbo.qc_visit WHERE serial_nbr = '{SqlText(v_serial_nbr)}')";

                    if ((_configWorkStationRepository.Query<config_workstation>(sql_pass).FirstOrDefault()).process_code == "N40" && !Config.Profile.Contains("selvetia"))
                    {
                        try
                        {
                            // The release is two separate writes made before the main transaction:
                            // status G first, then an RL qc_visit that keeps the original exterior
                            // and EL grades next to the new exterior grade. Each write is checked,
                            // and a failure returns its own message.
                            string release_sql = $@"UPDATE assembly_status SET serial_status = 'G' WHERE serial_nbr = '{SqlText(v_serial_nbr)}'";
                            if (_assemblyStatusRepository.ExecuteSql(release_sql) < 1)
                            {
                                return Lang.KH2(21333, "层压后检验组件释放异常");
                            }

                            // The RL record uses visit type RL and status G, the same shape
                            // ReleaseSer writes for a manual release.
                            var qclis = new qc_visit();
                            qclis.create_date = DateTime.Now;
                            qclis.original_exterior_grade = dr.v_ex_grade;
                            qclis.exterior_grade = exteriorGrade;
                            qclis.original_el_grade = dr.el_grade;
                            qclis.Mark = "组件释放：AfterLaminationService：651";
                            qclis.MendingOperator = "";
                            qclis.Operator = v_operator;
                            qclis.schedule_nbr = dr.v_workorder;
                            qclis.serial_nbr = v_serial_nbr;
                            qclis.serial_status = "G";
                            qclis.visit_type = "RL";
                            qclis.wks_id = v_wks;
                            var qcli_release = new List<qc_visit>();
                            qcli_release.Add(qclis);
                            if (_qcVisitRepository.InsertQCVisist(qcli_release) < 1)
                            {
                                return Lang.KH2(21334, "组件释放记录更新失败");
                            }
                        }
                        catch (Exception ex)
                        {
                            // Any exception during the release is logged and turned into the same
                            // release-failure message, so the caller gets text instead of an
                            // exception.
                            Logger.Write("AfterLaminationService", ex.Message);
                            return Lang.KH2(21333, "层压后检验组件释放异常");
                        }
                    }
                    else
                    {
                        return Lang.KH2(131057, "当前状态为【{0}】不允许过站!!!", dr.v_serial_status_desc);
                    }
                }
            }
            // stationNotInRoute marks a station whose process type does not appear anywhere in the
            // module's route. Such a visit is still traced, but it must not change process_idx or
            // process_code.
            bool stationNotInRoute = false;
            if (dr.v_nxt_process_code != v_wks_type) //判断是否是下一站点组件，如果不是则提示
            {
                // Reached when the station is not the next step. The query searches the whole
                // process group for v_wks_type: a match means the module is out of order (a step
                // was skipped or repeated); no match means the station lies outside the route.
                var cehck_pass = $@"SELECT  df.* FROM dbo.assembly_status a
                            LEFT JOIN mes_main.dbo.New_WorkOrder_info inf on inf.workorder = a.workorder
                            left join dbo.config_process c on inf.ProcessGroupId = c.process_group_id
                            left join dbo.df_processes df on df.process_code = c.process_code
                            where a.serial_nbr = '{SqlText(v_serial_nbr)}' and c.process_code = '{SqlText(v_wks_type)}'";

                var check_pass = _dfProcessRepository.Query<df_processes>(cehck_pass);
                if (check_pass.Count() > 0)
                {
                    // Reads the work order's process group to learn whether it allows makeup
                    // passes for skipped steps.
                    var sql_work = $@"SELECT a.* FROM dbo.config_process_group a
                            LEFT JOIN mes_main.dbo.New_WorkOrder_info inf on inf.ProcessGroupId = a.process_group_id
                            where inf.workorder = '{dr.v_workorder}'";
                    var model = _dfProcessRepository.Query<config_process_group>(sql_work).FirstOrDefault();
                    // With Config.AutoTraceMode on and is_makeup_station equal to 1,
                    // CheckAndSupplyPassStation is asked to fill the steps between
                    // now_process_code and v_wks_type, and any non-empty result it returns is only
                    // logged. The module is then reread, and the pass goes on only if its next
                    // step now equals v_wks_type; otherwise the message names the step the module
                    // should be at.
                    if (Config.AutoTraceMode && model.NotNull() && model.is_makeup_station == 1)
                    {
                        var res_auto_pass = _passingStationService.CheckAndSupplyPassStation(v_serial_nbr, dr.v_workorder, dr.now_process_code, v_wks_type, v_wks, v_shift_type);
                        if (res_auto_pass != "")
                        {
                            _logger.LogInformation(DateTime.Now.ToString() + check_pass.Select(x => x.descriptions).FirstOrDefault() + "站点补充过站信息:" + res_auto_pass);
                        }
                        var dr_new = _assemblyStatusRepository.Query<GetSerialInfo>(sql_condition).FirstOrDefault();
                        if (dr_new.v_nxt_process_code != v_wks_type)
                        {
                            return Lang.KH2(131058, "此组件不在当前站点，组件【{0}】应当在【{1}】", v_serial_nbr, dr_new.descriptions);
                        }
                    }
                    else
                    {
                        // Without makeup support an out-of-order module is rejected, and the
                        // message names the expected next step from the first lookup.
                        return Lang.KH2(131058, "此组件不在当前站点，组件【{0}】应当在【{1}】", v_serial_nbr, dr.descriptions);
                    }                    
                }
                else
                {
                    stationNotInRoute = true;
                }
            }

            var classModel = _dfShiftTypeRepository.GetClassTime(DateTime.Now, v_shift_type);
            // The trace row is written for every accepted pass, whichever branch runs below, and
            // it carries the caller's v_visit_type unchanged.
            var trace = new trace_workstation_visit();
            trace.serial_nbr = v_serial_nbr;
            trace.schedule_nbr = dr.v_workorder;
            trace.wks_id = v_wks;
            trace.wks_visit_date = DateTime.Now;
            trace.visit_type = v_visit_type;
            // Convert.ToByte throws FormatException for non-numeric text and OverflowException
            // above 255, so v_shift_type must be a small integer string such as "1".
            trace.shift_type = Convert.ToByte(v_shift_type);
            trace.Operator = v_operator;
            // An empty ClassTime falls back to midnight today: Now is formatted with a 00:00:00
            // time and parsed back. Any other value must parse as a date, or Convert.ToDateTime
            // throws.
            trace.ClassTime = ClassTime.IsEmpty() ? Convert.ToDateTime(DateTime.Now.ToString("yyyy-MM-dd 00:00:00")) :   Convert.ToDateTime(ClassTime);
            trace.ProcessCode = v_wks_type;
            trace.ClassTypeName = ClassTypeName;
            var qcli = new List<qc_visit>();
            // new_uni_id gives this pass's qc_visit row a fresh UniqueId, and Mark stores the
            // creation time as text.
            string new_uni_id = Guid.NewGuid().ToString();
           
            // quc is only a draft. It is added to qcli only in the branches that decide a QC
            // record is needed, and those branches also set its serial_status and visit_type.
            var quc = new qc_visit();
            quc.create_date = DateTime.Now;
            quc.original_exterior_grade = dr.v_ex_grade;
            quc.el_grade = dr.el_grade;
            quc.exterior_grade = exteriorGrade;
            quc.Mark = DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss");
            quc.MendingOperator = "";
            quc.Operator = v_operator;
            quc.schedule_nbr = dr.v_workorder;
            quc.serial_nbr = v_serial_nbr;
            quc.wks_id = v_wks;
            quc.UniqueId = new_uni_id;

            // upsql stays empty when nothing about the module itself must change, and the
            // transaction then skips the assembly_status update.
            string upsql = string.Empty;

            // Config.LaminateCheckoutSpecial enables three modes chosen by specialType. Without
            // it, the default rules in the outer else branch apply.
            if (Config.LaminateCheckoutSpecial)
            {
                // SpecialGrade mode: a hold (H) adds an H qc record. Inside the route the module
                // either moves to v_wks_type's step or, when held, only takes status H and stays
                // at its current step. Outside the route, only a hold writes anything to
                // assembly_status.
                if (specialType == "SpecialGrade")
                {
                    if (v_visit_type == "H")
                    {
                        quc.serial_status = "H";
                        quc.visit_type = "H";
                        qcli.Add(quc);
                    }

                    if (!stationNotInRoute)
                    {
                        // The subquery finds the index of v_wks_type in the work order's process
                        // group and stores it with the process code. For example, if v_wks_type
                        // sits at index 5, the module gets process_idx 5 and process_code
                        // v_wks_type; top 1 picks a single row if the code occurs more than once.
                        var process_update = $@" process_idx=( select top 1 c.process_idx   from assembly_status a
                                         left join New_WorkOrder_info b on a.workorder = b.workorder
                                         left join config_process c on c.process_group_id = b.ProcessGroupId and c.process_code = '{SqlText(v_wks_type)}'
                                         where serial_nbr = '{SqlText(v_serial_nbr)}'),process_code ='{SqlText(v_wks_type)}'";
                        if (v_visit_type == "H")
                        {
                            // This replaces the move rather than extending it, so a held module
                            // keeps its current process_idx and process_code.
                            process_update = $@" serial_status = 'H' ";
                        }
                        upsql = $@"update assembly_status set {process_update} where serial_nbr='{SqlText(v_serial_nbr)}'";
                    }
                    else
                    {
                        if (v_visit_type == "H")
                        {
                            upsql = $@"update assembly_status set   serial_status = 'H'  where serial_nbr='{SqlText(v_serial_nbr)}'";
                        }
                    }
                }
                else if (specialType == "SpecialStatus")
                {
                    if (exteriorGrade != dr.v_serial_status)
                    {
                        if (exteriorGrade == "P")
                        {
                            quc.serial_status = "P";
                            quc.visit_type = "PENDING";
                            qcli.Add(quc);
                        }
                        else if (exteriorGrade == "S")
                        {
                            quc.serial_status = "S";
                            quc.visit_type = "S";
                            qcli.Add(quc);
                        }
                        else if (exteriorGrade == "R")
                        {
                            quc.serial_status = "G";
                            quc.visit_type = "R";
                            qcli.Add(quc);
                        }
                    }

                    // Inside the route a non-hold moves the module to v_wks_type's step, while a
                    // hold writes exteriorGrade into serial_status and leaves the step as it is.
                    if (!stationNotInRoute)
                    {
                        var process_update = $@" process_idx=( select top 1 c.process_idx   from assembly_status a
                                         left join New_WorkOrder_info b on a.workorder = b.workorder
                                         left join config_process c on c.process_group_id = b.ProcessGroupId and c.process_code = '{SqlText(v_wks_type)}'
                                         where serial_nbr = '{SqlText(v_serial_nbr)}'),process_code ='{SqlText(v_wks_type)}'";
                        if (v_visit_type == "H")
                        {
                            process_update = $@"serial_status = '{SqlText(exteriorGrade)}' ";
                        }
                        upsql = $@"update assembly_status set {process_update} where serial_nbr='{SqlText(v_serial_nbr)}'";
                    }
                    else
                    {
                        // Outside the route exteriorGrade always becomes the status, even when it
                        // equals the current one; for example P gives serial_status P.
                        upsql = $@"update assembly_status set   serial_status = '{SqlText(exteriorGrade)}'  where serial_nbr='{SqlText(v_serial_nbr)}'";                          

                    }
                }
                else  //全部流程
                {
                    // Any other specialType value follows the same rules as SpecialGrade: a hold
                    // adds an H record and either stops the move or is the only change.
                    if (v_visit_type == "H")
                    {
                        quc.serial_status = "H";
                        quc.visit_type = "H";
                        qcli.Add(quc);
                    }

                    if (!stationNotInRoute)
                    {
                        var process_update = $@" process_idx=( select top 1 c.process_idx   from assembly_status a
                                         left join New_WorkOrder_info b on a.workorder = b.workorder
                                         left join config_process c on c.process_group_id = b.ProcessGroupId and c.process_code = '{SqlText(v_wks_type)}'
                                         where serial_nbr = '{SqlText(v_serial_nbr)}'),process_code ='{SqlText(v_wks_type)}'";
                        if (v_visit_type == "H")
                        {
                            process_update = $@" serial_status = 'H' ";
                        }
                        upsql = $@"update assembly_status set {process_update} where serial_nbr='{SqlText(v_serial_nbr)}'";
                    }
                    else
                    {
                        if (v_visit_type == "H")
                        {
                            upsql = $@"update assembly_status set   serial_status = 'H'  where serial_nbr='{SqlText(v_serial_nbr)}'";
                        }
                    }
                }
            }
            else
            {
                // Default mode: a hold adds an H qc record, and inside the route the update then
                // depends on whether an exterior grade was supplied.
                if (v_visit_type == "H")
                {
                    quc.serial_status = "H";
                    quc.visit_type = "H";
                    qcli.Add(quc);
                }

                if (!stationNotInRoute)
                {
                    var process_update = "";
                    // With a grade, a hold only sets status H and leaves the step unchanged. With
                    // an empty grade the module moves to v_wks_type's step, and a hold appends
                    // status H to the same update, so it is both moved and held. For example,
                    // grade "" with v_visit_type H yields set process_idx=(…),process_code='…',
                    // serial_status = 'H'.
                    if (exteriorGrade != "")
                    {
                        process_update = $@" process_idx=( select top 1 c.process_idx   from assembly_status a
                                         left join New_WorkOrder_info b on a.workorder = b.workorder
                                         left join config_process c on c.process_group_id = b.ProcessGroupId and c.process_code = '{SqlText(v_wks_type)}'
                                         where serial_nbr = '{SqlText(v_serial_nbr)}'),process_code ='{SqlText(v_wks_type)}'";
                        if (v_visit_type == "H")
                        {
                            process_update = $@" serial_status = 'H' ";
                        }
                    }
                    else
                    {
                        process_update = $@" process_idx=( select top 1 c.process_idx   from assembly_status a
                                         left join New_WorkOrder_info b on a.workorder = b.workorder
                                         left join config_process c on c.process_group_id = b.ProcessGroupId and c.process_code = '{SqlText(v_wks_type)}'
                                         where serial_nbr = '{SqlText(v_serial_nbr)}'),process_code ='{SqlText(v_wks_type)}'";
                        if (v_visit_type == "H")
                        {
                            process_update += $", serial_status = 'H' ";
                        }
                    }
                   
                    upsql = $@"update assembly_status set {process_update} where serial_nbr='{SqlText(v_serial_nbr)}'";
                }
                else
                {
                    // Outside the route only a hold changes assembly_status; a plain pass records
                    // just the trace.
                    if (v_visit_type == "H")
                    {
                        upsql = $@"update assembly_status set   serial_status = 'H'  where serial_nbr='{SqlText(v_serial_nbr)}'";
                    }
                }
            }

            // msg is assigned inside the lambda, and each later failure overwrites an earlier one,
            // so the returned text names the last write that failed.
            string msg = string.Empty;
            _unitOfWork.InTran(() =>
            {
                // The writes run in order: trace row, then the QC rows if any, then the
                // assembly_status update. The lambda never throws, so failures are reported only
                // through msg.
                if (_traceWorkstationVisitRepository.AddSingle(trace) < 1)
                {
                    msg = Lang.KH2(132712, "获取序列号【{0}】的过站记录失败", v_serial_nbr);
                }

                if (qcli.Count > 0 && _qcVisitRepository.InQCHVisist(qcli) < 1)
                {
                    msg = Lang.KH2(132713, "新增组件【{0}】待返记录失败", v_serial_nbr);
                }

                if (!string.IsNullOrEmpty(upsql) && _assemblyStatusRepository.ExecuteSql(upsql) < 1)
                {
                    msg = Lang.KH2(132714, "修改组件【{0}】生码信息失败", v_serial_nbr);
                }      
            });

            return msg;

        }


        /// <summary>
        /// 复检组件过站
        /// </summary>
        /// <param name="v_serial_nbr"></param>
        /// <param name="v_operator"></param>
        /// <returns></returns>
        public string FxSpInspectionVisit(string v_serial_nbr, string v_operator)
        {
            // Only the grades and the work order are read. Status and route are not checked, so
            // any existing serial can get a pending record.
            var sql_condition = $@"	SELECT  a.exterior_grade as v_ex_grade ,el_grade as el_grade,workorder as v_workorder
                           FROM dbo.assembly_status a
	                       where a.serial_nbr='{SqlText(v_serial_nbr)}'";
            var dr = _assemblyStatusRepository.Query<GetSerialInfo>(sql_condition).FirstOrDefault();
            if (dr == null)
            {
                return "未找到当前组件[" + v_serial_nbr + "]信息";
            }
            var qcli = new List<qc_visit>();
            string new_uni_id = Guid.NewGuid().ToString();

            // The pending record copies the current exterior grade into both the original and the
            // new grade, and uses the fixed workstation text 叠层 with status P. assembly_status
            // itself is left untouched by this method.
            var quc = new qc_visit();
            quc.create_date = DateTime.Now;
            quc.original_exterior_grade = dr.v_ex_grade;
            quc.el_grade = dr.el_grade;
            quc.exterior_grade = dr.v_ex_grade;
            quc.visit_type = "PENDING";
            quc.Mark = DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss");
            quc.MendingOperator = "";
            quc.Operator = v_operator;
            quc.schedule_nbr = dr.v_workorder;
            quc.serial_nbr = v_serial_nbr;
            quc.wks_id = "叠层";
            quc.UniqueId = new_uni_id;
            quc.serial_status = "P";
            qcli.Add(quc);

            string msg = string.Empty;
            // The transaction holds only the QC insert. qcli always contains exactly one row here,
            // so the Count test always passes and the insert's result decides the message.
            _unitOfWork.InTran(() =>
            {
                if (qcli.Count > 0 && _qcVisitRepository.InQCHVisist(qcli) < 1)
                {
                    msg = "新增组件[" + v_serial_nbr + "]待返记录失败！！";
                }
            });

            return msg;

        }

        /// <summary>
        /// 层压后检验组件过站
        /// </summary>
        /// <param name="v_serial_nbr">序列号</param>
        /// <param name="v_wks">机台号</param>
        /// <param name="v_visit_type">1=pass 2=hold</param>
        /// <param name="v_shift_type">班次</param>
        /// <param name="v_operator">操作员</param>
        /// <param name="v_wks_type">工序类型</param>
        /// <param name="exteriorGrade">外观等级</param>
        /// <returns></returns>
        public string SpInspectionReVisit(string v_serial_nbr, string v_wks, string v_visit_type, string v_shift_type, string v_operator, string v_wks_type, string exteriorGrade, string ClassTypeName , string classTime)
        {
            // Same current/next step lookup as SpInspectionVisit, but no status gate follows, so a
            // module in any status may be revisited.
            var sql_condition = $@"	SELECT  c.process_code v_nxt_process_code,
	                               df.descriptions,
				                   dd.process_code now_process_code,
				                   dd.descriptions now_process_des,
			                        a.workorder v_workorder,
			                        a.serial_status v_serial_status,
			                        d.descriptions v_serial_status_desc,
			                        serial_nbr v_serial_query,
                                    a.exterior_grade v_ex_grade,
									a.el_grade
                           FROM dbo.assembly_status a
						   LEFT JOIN mes_main.dbo.New_WorkOrder_info inf on inf.workorder=a.workorder
                           left join dbo.config_products b on a.product_code=b.product_code
	                       left JOIN dbo.df_serial_status d on a.serial_status=d.serial_status
	                       left join dbo.config_process c on inf.ProcessGroupId=c.process_group_id and c.process_idx=a.process_idx+1
                           left join dbo.df_processes df on df.process_code =c.process_code
							 
							left join dbo.config_process dg on inf.ProcessGroupId=dg.process_group_id and dg.process_idx=a.process_idx
                           left join dbo.df_processes dd on dd.process_code =dg.process_code
	                       where a.serial_nbr='{SqlText(v_serial_nbr)}'";
            var dr = _assemblyStatusRepository.Query<GetSerialInfo>(sql_condition).FirstOrDefault();
            if (dr == null)
            {
                return "未找到当前组件[" + v_serial_nbr + "]信息";
            }
            if (string.IsNullOrEmpty(dr.v_serial_query))
            {
                return "找不到此组件[" + v_serial_nbr + "]!!!";
            }
            bool stationNotInRoute = false;
            // For a revisit, an out-of-order module is rejected only when it is neither held nor
            // being graded R. A held module, or one given grade R, may return to this station from
            // any point in its route.
            if (dr.v_nxt_process_code != v_wks_type) //判断是否是下一站点组件，如果不是则提示
            {
                var cehck_pass = $@"SELECT  df.* FROM dbo.assembly_status a
                            LEFT JOIN mes_main.dbo.New_WorkOrder_info inf on inf.workorder = a.workorder
                            left join dbo.config_process c on inf.ProcessGroupId = c.process_group_id
                            left join dbo.df_processes df on df.process_code = c.process_code
                            where a.serial_nbr = '{SqlText(v_serial_nbr)}' and c.process_code = '{SqlText(v_wks_type)}'";

                if (_assemblyStatusRepository.GetAssemblyStatusBySql(cehck_pass).Count > 0)
                {
                    if (dr.v_serial_status != "H" && exteriorGrade !="R")
                    {
                        return "此组件未过当前站点，组件[" + v_serial_nbr + "]应当在" + dr.descriptions;
                    }
                   
                }else
                {
                    stationNotInRoute = true;
                }

            }

            var classModel = _dfShiftTypeRepository.GetClassTime(DateTime.Now, v_shift_type);
            var trace = new trace_workstation_visit();
            trace.serial_nbr = v_serial_nbr;
            trace.schedule_nbr = dr.v_workorder;
            trace.wks_id = v_wks;
            trace.wks_visit_date = DateTime.Now;
            trace.visit_type = v_visit_type;
            trace.shift_type = Convert.ToByte(v_shift_type);
            trace.Operator = v_operator;
            // classTime follows the same midnight-of-today fallback as in SpInspectionVisit.
            trace.ClassTime = classTime.IsEmpty() ? Convert.ToDateTime(DateTime.Now.ToString("yyyy-MM-dd 00:00:00")) : Convert.ToDateTime(classTime);
            trace.ProcessCode = v_wks_type;
            trace.ClassTypeName = ClassTypeName;
            var qcli = new List<qc_visit>();
            string new_uni_id = Guid.NewGuid().ToString();

            var quc = new qc_visit();
            quc.create_date = DateTime.Now;
            quc.original_exterior_grade = dr.v_ex_grade;
            quc.el_grade = dr.el_grade;
            quc.exterior_grade = exteriorGrade;
            quc.Mark = DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss");
            quc.MendingOperator = "";
            quc.Operator = v_operator;
            quc.schedule_nbr = dr.v_workorder;
            quc.serial_nbr = v_serial_nbr;
            quc.wks_id = v_wks;
            quc.UniqueId = new_uni_id;

            string upsql = string.Empty;

            // Every revisit adds a QC record with visit type R and status G, whatever v_visit_type
            // is.
            quc.serial_status = "G";
            quc.visit_type = "R";
            qcli.Add(quc);

            // lastExGrade equals exteriorGrade, so exterior_grade and final_grade are both written
            // with the same value.
            var lastExGrade = exteriorGrade;

            // Inside the route the module moves to v_wks_type's step, and visit type R also
            // restores status G; grades are written in either case.
            if (!stationNotInRoute)
            {
                var process_update = $@" process_idx=( select top 1 c.process_idx   from assembly_status a
                                         left join New_WorkOrder_info b on a.workorder = b.workorder
                                         left join config_process c on c.process_group_id = b.ProcessGroupId and c.process_code = '{SqlText(v_wks_type)}'
                                         where serial_nbr = '{SqlText(v_serial_nbr)}'),process_code ='{SqlText(v_wks_type)}'";
                if (v_visit_type == "R")
                {
                    process_update += ",serial_status = 'G' ";
                }
                upsql = $@"update assembly_status set {process_update} ,exterior_grade='{SqlText(exteriorGrade)}',final_grade = '{SqlText(lastExGrade)}' where serial_nbr='{SqlText(v_serial_nbr)}'";
            }
            else
            {
                // Outside the route v_visit_type itself becomes serial_status; for example R
                // stores status R, not G, even though the QC record says G.
                upsql = $@"update assembly_status set   serial_status = '{SqlText(v_visit_type)}' ,exterior_grade='{SqlText(exteriorGrade)}',final_grade = '{SqlText(lastExGrade)}'  where serial_nbr='{SqlText(v_serial_nbr)}'";
            }


            string msg = string.Empty;
            // Same ordered writes as SpInspectionVisit (trace, QC rows, status update). The last
            // failing write decides the returned message.
            _unitOfWork.InTran(() =>
            {
                if (_traceWorkstationVisitRepository.AddSingle(trace) < 1)
                {
                    msg = "添加组件[" + v_serial_nbr + "]过站记录失败！！";
                }

                if (qcli.Count > 0 && _qcVisitRepository.InQCHVisist(qcli) < 1)
                {
                    msg = "新增组件[" + v_serial_nbr + "]待返记录失败！！";
                }

                if (!string.IsNullOrEmpty(upsql) && _assemblyStatusRepository.ExecuteSql(upsql) < 1)
                {
                    msg = "修改组件[" + v_serial_nbr + "]生码信息失败！！";
                }
            });

            return msg;

        }

        /// <summary>
        /// 根据序列号获取组件基本信息
        /// </summary>
        /// <param name="v_serial_nbr">序列号</param>
        /// <returns></returns>
        public AssStaticInf GetstaticInfo(string v_serial_nbr)
        {
            // Inner query A joins the module with its work order, customer, product cell layout,
            // color source and cell lot attributes. The lot and attribute joins can yield several
            // rows, so top 1 with order by aiid desc keeps one. A missing layout defaults to '0'
            // and missing lot texts to ''.
            var sql = $@"SELECT A.serial_nbr,A.workorder,A.schedule_nbr,A.product_code,A.serial_status,A.serial_status_desc,A.exterior_grade,A.process_idx
                        ,A.process_code,A.customer,A.pallet_nbr,A.el_grade,A.final_grade,A.cell_qty,A.CellColumn,A.CellRow
                        ,B.mend_status,A.Nameplate_Code,A.power_grade,A.current_grade,A.Mod_Color,A.supplier_code,A.cell_uop,A.cell_eff,A.cell_color,A.vid
                     FROM
                     (
                          SELECT top 1 a.serial_nbr,a.workorder,a.schedule_nbr,a.product_code,a.serial_status,c.descriptions serial_status_desc,
                          a.exterior_grade,a.process_idx,a.process_code, cus.cust_desc customer,a.pallet_nbr,a.el_grade,a.final_grade,f.cell_qty
                          ,isnull(e.[CellColumn],'0') CellColumn,isnull(e.[CellRow],'0') CellRow,d.Nameplate_Code,g.source_desc Mod_Color
                           ,isnull(supplier.descriptions,'') supplier_code,isnull(uop.attr_value,'') cell_uop
                          ,isnull(eff.attr_value,'') cell_eff,isnull(color.attr_value,'') cell_color,a.current_grade,a.power_grade,a.vid
                          FROM mes_main.dbo.assembly_status a
                          left join mes_main.dbo.df_serial_status c on a.serial_status=c.serial_status
                          left join mes_main.dbo.wo_mfg d on d.workorder = a.workorder 
                          left join mes_level4_iface.dbo.customers cus on d.customer = cus.cust_id
                          left join mes_main.dbo.config_products f on f.product_code = d.product_code 
                          left join mes_main.dbo.[config_Cell_qty] e on f.cell_qty=e.cell_qty
                          left join mes_main.dbo.df_source g on g.source_group_name='MOD_COLOR' AND d.mod_color=g.source_value 
                          left join mes_main.dbo.trace_componnet_lot lot  on a.serial_nbr = lot.serial_nbr and lot.part_type = 'CELL'
			              left join mes_level4_iface.dbo.master_supplier supplier on lot.supplier_code = supplier.supplier_code
                          left join mes_main.dbo.config_mat_cell_attr uop on lot.lot_nbr = uop.lot_nbr and uop.attr_code = 'cell_uop'
			              left join mes_main.dbo.config_mat_cell_attr eff on lot.lot_nbr = eff.lot_nbr and eff.attr_code = 'cell_eff'
			              left join mes_main.dbo.config_mat_cell_attr color on lot.lot_nbr = color.lot_nbr and color.attr_code = 'cell_color'
                          left join df_processes j on a.process_code = j.process_code
                          where a.serial_nbr='{SqlText(v_serial_nbr)}'
                          order by aiid desc
                     ) A
                     LEFT JOIN
                     (
                          select top 1 process_code mend_status
                          from mes_main.dbo.defects 
                          where serial_nbr='{SqlText(v_serial_nbr)}' 
                          order by create_date desc 
                     )B  ON 1=1
              ";
            // Returns null when the serial has no assembly_status row, because A is then empty.
            return _assemblyStatusRepository.Query<AssStaticInf>(sql).FirstOrDefault();
        }

        /// <summary>
        /// 获取过站信息基本信息
        /// </summary>
        /// <param name="v_serial_nbr">序列号</param>
        /// <returns></returns>
        public object GetWorkInfo(string v_serial_nbr)
        {
            // Works like GetstaticInfo, but is also joined to every trace_workstation_visit row of
            // the serial, and top 1 by aiid desc keeps one joined row. hjwksid is the wks_id of
            // that row's visit when its workstation belongs to process M10, and '' otherwise.
            var sql = $@"SELECT A.serial_nbr,A.workorder,A.schedule_nbr,A.product_code,A.serial_status,A.serial_status_desc,A.exterior_grade,A.process_idx
                        ,A.process_code,A.wks_id,A.wks_visit_date,A.aiid,A.customer,A.pallet_nbr,A.el_grade,A.final_grade,A.cell_qty,A.CellColumn,A.CellRow
                        ,B.mend_status,A.Nameplate_Code,A.power_grade,A.current_grade,A.Mod_Color,A.hjwksid,A.supplier_code,A.cell_uop,A.cell_eff,A.cell_color
                     FROM
                     (
                          SELECT top 1 a.serial_nbr,a.workorder,a.schedule_nbr,a.product_code,a.serial_status,c.descriptions serial_status_desc,
                          a.exterior_grade,a.process_idx,a.process_code,b.wks_id,b.wks_visit_date,b.aiid,cus.cust_desc customer,a.pallet_nbr,a.el_grade,a.final_grade,f.cell_qty
                          ,isnull(e.[CellColumn],'0') CellColumn,isnull(e.[CellRow],'0') CellRow,d.Nameplate_Code,g.source_desc Mod_Color
                          ,isnull(i.wks_id,'') hjwksid,isnull(supplier.descriptions,'') supplier_code,isnull(uop.attr_value,'') cell_uop
                          ,isnull(eff.attr_value,'') cell_eff,isnull(color.attr_value,'') cell_color,a.current_grade,a.power_grade
                          FROM mes_main.dbo.assembly_status a
                          left join mes_main.dbo.df_serial_status c
                           on a.serial_status=c.serial_status
                          left join mes_main.dbo.wo_mfg d
                          on d.workorder = a.workorder 
                         left join mes_level4_iface.dbo.customers cus on d.customer = cus.cust_id
                          left join mes_main.dbo.config_products f
                          on f.product_code = d.product_code
                          left join mes_main.dbo.trace_workstation_visit b 
                          on a.serial_nbr=b.serial_nbr
                          left join mes_main.dbo.[config_Cell_qty] e
                          on f.cell_qty=e.cell_qty
                          left join mes_main.dbo.df_source g
                          on g.source_group_name='MOD_COLOR' AND d.mod_color=g.source_value
                          
                          left join config_workstation i
                          on b.wks_id = i.wks_id and i.process_code = 'M10'
                          left join mes_main.dbo.trace_componnet_lot lot
			              on a.serial_nbr = lot.serial_nbr and lot.part_type = 'CELL'
			              left join mes_level4_iface.dbo.master_supplier supplier
			              on lot.supplier_code = supplier.supplier_code
                          left join mes_main.dbo.config_mat_cell_attr uop
			              on lot.lot_nbr = uop.lot_nbr and uop.attr_code = 'cell_uop'
			              left join mes_main.dbo.config_mat_cell_attr eff
			              on lot.lot_nbr = eff.lot_nbr and eff.attr_code = 'cell_eff'
			              left join mes_main.dbo.config_mat_cell_attr color
			              on lot.lot_nbr = color.lot_nbr and color.attr_code = 'cell_color'
                          left join df_processes j
                          on a.process_code = j.process_code
                          where a.serial_nbr='{SqlText(v_serial_nbr)}'
                          order by aiid desc
                     ) A
                     LEFT JOIN
                     (
                          select top 1 process_code mend_status
                          from mes_main.dbo.defects 
                          where serial_nbr='{SqlText(v_serial_nbr)}' 
                          order by create_date desc 
                     )B  ON 1=1
              ";
            // Returns the first dynamic row, or null when the serial is unknown.
            return _assemblyStatusRepository.GetBySQL(sql).FirstOrDefault();
        }

        /// <summary>
        /// 序列号过站信息
        /// </summary>
        /// <param name="v_serial_nbr">序列号</param>
        /// <returns></returns>
        public List<object> PassStationInfo(string v_serial_nbr)
        {
            // Lists the serial's trace visits with aiid ascending, capped at 99999 rows. wks_type
            // is the process description of the visited workstation, and visits at an unknown
            // workstation keep null descriptions.
            var sql = $@"SELECT top 99999 a.aiid,a.serial_nbr,a.wks_id,g.descriptions wks_type,b.wks_desc,a.wks_visit_date,a.operator
               FROM mes_main.dbo.trace_workstation_visit a
               left join mes_main.dbo.config_workstation b
               on a.wks_id=b.wks_id
              left join mes_main.dbo.config_workstation f on a.wks_id =f.wks_id
              left join mes_main.dbo.df_processes g on f.process_code=g.process_code
               where serial_nbr='{SqlText(v_serial_nbr)}' order by aiid ";
            return _assemblyStatusRepository.GetBySQL(sql);
        }

        /// <summary>
        /// 序列号不良信息
        /// </summary>
        /// <param name="v_serial_nbr">序列号</param>
        /// <returns></returns>
        public List<object> DefectsInfo(string v_serial_nbr)
        {
            // Returns the newest defect first. wks_desc uses the stored process_code_desc and
            // falls back to the workstation description when that is empty or null.
            // need_ChangeCell_flag defaults to 1 when the defect type has no value or no type row
            // matches.
            var sql = $@" SELECT top 99999 a.aiid,a.serial_nbr,a.wks_id,a.create_date,a.defect_type_id,
            b.defect_type_desc as defect_type_name,b.defect_group_id,c.defect_group_name,
            a.remark,a.defect_position,a.according_std,a.operator,
            ISNULL(b.need_ChangeCell_flag,1) need_ChangeCell_flag,
            case 
            when a.process_code_desc <> '' then a.process_code_desc
            else e.wks_desc 
            end wks_desc
            ,a.process_code
            ,a.defect_cell_qty
            FROM defects a
            left join config_defect_type b
            on a.defect_type_id=b.defect_type_id
            left join config_defect_group c
            on b.defect_group_id=c.defect_group_id
            left join config_workstation e
	            on a.wks_id=e.wks_id
            where a.serial_nbr='{SqlText(v_serial_nbr)}' order by a.create_date desc";
            return _assemblyStatusRepository.GetBySQL(sql);
        }

        /// <summary>
        /// 序列号QC过站信息
        /// </summary>
        /// <param name="v_serial_nbr">序列号</param>
        /// <returns></returns>
        public List<object> QCVisitInfo(string v_serial_nbr)
        {
            // The operator's nickname comes from the auth database's user table and the visit
            // type's description from df_wks_visit_type. Rows come back in no set order.
            var sql = $@"select a.serial_nbr,a.schedule_nbr,a.serial_status,a.create_date,
                                  a.visit_type,a.operator,b.nickname,c.visit_type_desc,a.wks_id,a.exterior_grade
                  from qc_visit a
                  left join mes_auth.dbo.df_user b on a.operator = b.username
                  left join df_wks_visit_type c on a.visit_type=c.visit_type	
                  where a.serial_nbr = '{SqlText(v_serial_nbr)}' ";
            return _assemblyStatusRepository.GetBySQL(sql);
        }

        /// <summary>
        /// 释放组件 & 组件外观修改
        /// </summary>
        /// <param name="v_serial_nbr"></param>
        /// <param name="v_wks"></param>
        /// <param name="v_ex_grade"></param>
        /// <param name="v_operator"></param>
        /// <param name="v_wks_type"></param>
        /// <returns></returns>
        public string ReleaseSer(string v_serial_nbr, string v_wks, string v_ex_grade, string v_operator, string v_wks_type)
        {

            // A module can only be released if at least one hold (H) qc_visit exists for it; the
            // OrderBy has no effect on the count.
            if (_qcVisitRepository.QueryList(s => s.serial_nbr == v_serial_nbr && s.visit_type == "H").OrderBy(S => S.create_date).Count() == 0)
            {
                return Lang.KH2(130837, "未查询到该组件本次释放对应的扣留单号");
            }
            // Reads status, grades and the next route step (process_idx + 1), converted into a
            // SeriaLInfoMode through BaseService.
            var sql_condition = $@"	SELECT  c.process_code v_nxt_process_code,
						            a.workorder v_workorder,
						            a.serial_status v_serial_status,
						            d.descriptions v_serial_status_desc,
                                    a.exterior_grade ,
						            a.el_grade v_el_grade
				         FROM dbo.assembly_status a
				         left join dbo.New_WorkOrder_info b on a.workorder=b.workorder
				         left JOIN dbo.df_serial_status d on a.serial_status=d.serial_status
				         left join dbo.config_process c on b.ProcessGroupId=c.process_group_id and c.process_idx=a.process_idx+1
				         where a.serial_nbr='" + SqlText(v_serial_nbr) + "'";
            var lst = _assemblyStatusRepository.GetAssemblyStatusBySql(sql_condition);
            var dr = new BaseService<SeriaLInfoMode>().ConvertDynamicToDto(lst).FirstOrDefault();
            if (dr == null)
            {
                return Lang.KH2(130838, "未获取到组件的基本信息");
            }
            // The requested exterior grade also becomes final_grade.
            string ExteriorGradefinal_grade = v_ex_grade;
            // Only held (H) or R modules can be released; any other status returns its
            // description.
            if (dr.v_serial_status != "H" && dr.v_serial_status != "R")
            {
                return Lang.KH2(130840, "组件当前状态为：【{0}】", dr.v_serial_status_desc);
            }
            // Prepares an RL qc_visit recording the old and new grades with status G, in the same
            // shape SpInspectionVisit writes for its automatic release.
            var qcli = new qc_visit();
            qcli.create_date = DateTime.Now;
            qcli.original_exterior_grade = dr.exterior_grade;
            qcli.exterior_grade = v_ex_grade;
            qcli.original_el_grade = dr.v_el_grade;
            qcli.Mark = "组件释放：AfterLaminationService：651";
            qcli.MendingOperator = "";
            qcli.Operator = v_operator;
            qcli.schedule_nbr = dr.v_workorder;
            qcli.serial_nbr = v_serial_nbr;
            qcli.serial_status = "G";
            qcli.visit_type = "RL";
            qcli.wks_id = v_wks;
            var qcli_list = new List<qc_visit>();
            qcli_list.Add(qcli);
            string upseria_status = String.Empty;
            // With Config.CyhjAutoRelease on, the RL record is inserted immediately and the update
            // below also sets status G. With it off, no QC record is written and the status stays
            // as it is, so only grades and possibly the step change.
            if (Config.CyhjAutoRelease)
            {
                if (_qcVisitRepository.InsertQCVisist(qcli_list) < 1)
                {
                    return Lang.KH2(130835, "新增扣留记录失败！！");
                }
                upseria_status = "serial_status='G',";
            }
            string sql = string.Empty;

            // R status: the grades are always rewritten. With a non-empty grade the module also
            // moves to v_wks_type's step, and the c.process_idx is not NULL filter leaves it in
            // place when v_wks_type is not on its route. The move runs as its own statement before
            // the grade update, and its row count is not checked.
            if (dr.v_serial_status == "R")
            {
                sql = "UPDATE assembly_status SET " + upseria_status + "final_grade = '" + SqlText(ExteriorGradefinal_grade) + "',exterior_grade = '" + SqlText(v_ex_grade) + "'";
                if (!String.IsNullOrEmpty(v_ex_grade))
                {
                    string proces = $@"UPDATE assembly_status  SET process_idx= c.process_idx, process_code=c.process_code
	                                     from assembly_status a
                                      left join New_WorkOrder_info b on a.workorder = b.workorder
                                      left join config_process c on c.process_group_id = b.ProcessGroupId and c.process_code ='{SqlText(v_wks_type)}' 
                                      where serial_nbr = '{SqlText(v_serial_nbr)}' and c.process_idx is not NULL";

                    _assemblyStatusRepository.ExecuteSql(proces);
                }
           
                sql = sql + " WHERE serial_nbr='" + SqlText(v_serial_nbr) + "'";


            }


            // H status: sql_workflow counts rows for v_wks_type in the module's process group. The
            // left join yields one row even when v_wks_type is absent, so it is the next-step
            // comparison that confirms the station is on the route.
            if (dr.v_serial_status == "H")
            {

                var sql_workflow = $@"SELECT  COUNT(1) v_has_inspection_process
			                FROM dbo.assembly_status a
			                left join dbo.New_WorkOrder_info b on a.workorder=b.workorder
			                left join dbo.config_process c on b.ProcessGroupId=c.process_group_id and c.process_code='{SqlText(v_wks_type)}' WHERE a.serial_nbr='{SqlText(v_serial_nbr)}'";

                var workflow_lst = _assemblyStatusRepository.GetAssemblyStatusBySql(sql_workflow);
                var dr_workflow = new BaseService<GetInspectionProcess>().ConvertDynamicToDto(workflow_lst).FirstOrDefault();
                sql = "	update assembly_status set " + upseria_status + " final_grade = '" + SqlText(ExteriorGradefinal_grade) + "',exterior_grade ='" + SqlText(v_ex_grade) + "'";

                sql = sql + " where serial_nbr='" + SqlText(v_serial_nbr) + "'";



                // The module moves to v_wks_type's step only when that count is 1 and v_wks_type
                // is the module's next step. In every case the grade update below still runs, with
                // the same text apart from whitespace.
                if (dr_workflow.v_has_inspection_process == 1 && dr.v_nxt_process_code == v_wks_type)
                {
                    sql = "	update assembly_status set " + upseria_status + " final_grade = '" + SqlText(ExteriorGradefinal_grade) + "',exterior_grade = '" + SqlText(v_ex_grade) + "'" +
                                    "\r\n\t\t\t\t\t\t\t\t\twhere serial_nbr='" + SqlText(v_serial_nbr) + "'";



                    string proces = $@"UPDATE assembly_status  SET process_idx= c.process_idx, process_code=c.process_code
	                                     from assembly_status a
                                      left join New_WorkOrder_info b on a.workorder = b.workorder
                                      left join config_process c on c.process_group_id = b.ProcessGroupId and c.process_code ='{SqlText(v_wks_type)}' 
                                      where serial_nbr = '{SqlText(v_serial_nbr)}' and c.process_idx is not NULL";

                    _assemblyStatusRepository.ExecuteSql(proces);

                }

            }


            // The grade update must change at least one row. The earlier process move is not part
            // of this check, so an empty message means only that the grade update succeeded.
            if (!string.IsNullOrEmpty(sql) && _assemblyStatusRepository.ExecuteSql(sql) < 1)

            {
                return Lang.KH2(130833, "修改生码信息失败！！");
            }

            return "";

        }

        /// <summary>
        /// 组件档料
        /// </summary>
        /// <param name="defects"></param>
        /// <returns></returns>
        public bool ClickDefect(defects defects)
        {
            // Inserts the defect row as given and returns the repository's boolean result
            // directly.
            return _iDefectRepository.AddSingleBool(defects);
        }

        /// <summary>
        /// 扣留操作
        /// </summary>
        /// <param name="v_serial_nbr"></param>
        /// <param name="v_operator"></param>
        /// <param name="v_workorder"></param>
        /// <param name="v_wks"></param>
        /// <returns></returns>
        public string SerialHold(string v_serial_nbr, string v_operator, string v_workorder, string v_wks)
        {
            // No route or status check is made, so any serial can be put on hold. An H qc_visit is
            // inserted under a fresh UniqueId, and then serial_status is set to H.
            var qu_uni = Guid.NewGuid().ToString();
            var qcli = new qc_visit();
            qcli.create_date = DateTime.Now;
            qcli.exterior_grade = "";
            qcli.Mark = DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss");
            qcli.MendingOperator = "";
            qcli.Operator = v_operator;
            qcli.schedule_nbr = v_workorder;
            qcli.serial_nbr = v_serial_nbr;
            qcli.serial_status = "H";
            qcli.visit_type = "H";
            qcli.wks_id = v_wks;
            qcli.UniqueId = qu_uni;

            var qcli_list = new List<qc_visit>();
            qcli_list.Add(qcli);
            // The two writes are separate calls, each returning its own message when it fails;
            // empty text means both succeeded.
            if (_qcVisitRepository.InQCHVisist(qcli_list) < 1)
            {
                return "新增扣留记录失败！！";
            }

            var sql = $@"UPDATE assembly_status SET serial_status='H' WHERE serial_nbr='{SqlText(v_serial_nbr)}'";
            if (_assemblyStatusRepository.ExecuteSql(sql) < 1)
            {
                return "修改生码信息失败！！";
            }
            return "";
        }


        /// <summary>
        /// 查询该组件是否存在
        /// </summary>
        /// <param name="serialNo"></param>
        /// <returns></returns>
        public bool SerialExists(string serialNo)
        {
            // True when at least one assembly_status row has this serial.
            var sql = $@" select serial_nbr from assembly_status where serial_nbr = '{SqlText(serialNo)}'";
            return _assemblyStatusRepository.GetAssemblyStatusBySql(sql).Count > 0;
        }

        /// <summary>
        /// 查询该组件是否在组盘中
        /// </summary>
        /// <param name="serialNo"></param>
        /// <returns></returns>
        public bool SerialIsPAllet(string serialNo)
        {
            // True only when the module has a pallet number that is neither null nor empty.
            var sql = $@" select serial_nbr from assembly_status where serial_nbr = '{SqlText(serialNo)}'and (pallet_nbr is not null and pallet_nbr != '')";
            return _assemblyStatusRepository.GetAssemblyStatusBySql(sql).Count > 0;
        }

        /// <summary>
        /// 获取层压位置
        /// </summary>
        /// <param name="serial_nbr"></param>
        /// <returns></returns>
        public string GetLaminationPosition(string serial_nbr)
        {
            // An empty serial returns empty text without running a query.
            if (serial_nbr.IsEmpty())
            {
                return "";
            }
            else
            {
                // Reads the first laminate row for the serial from the level-2 interface database;
                // Position is read from the dynamic row.
                var sql = $@"select top 1 * FROM mes_level2_iface.dbo.laminate where LotNumber = '{SqlText(serial_nbr)}'";
                try
                {
                    List<dynamic> data = _assemblyStatusRepository.GetBySQL(sql);
                    if (!data.Any())
                    {
                        return Lang.KH2(130832, "无位置");
                    }
                    else
                    {
                        return data.FirstOrDefault().Position;
                    }
                }
                catch (Exception ex)
                {
                    // Any exception from the first query switches to the LaminatorData table in a
                    // second database. If that query also fails, the error is logged and the
                    // no-position message is returned.
                    sql = $@"select top(1) * FROM [EAPinformation].[dbo].[LaminatorData] where LotNumber = '{SqlText(serial_nbr)}'";
                    try
                    {
                        List<dynamic> data = _assemblyStatusRepository.GetBySQL(sql);
                        if (!data.Any())
                        {
                            return Lang.KH2(130832, "无位置");
                        }
                        else
                        {
                            return data.FirstOrDefault().Position;
                        }
                    }
                    catch (Exception ex1)
                    {
                        Logger.Write("GetLaminationPosition", "从 EAPinformation 查询 " + serial_nbr + " 的层压位置失败。", ex1.Message);
                        return Lang.KH2(130832, "无位置");
                    }
                }
            }
        }

        /// <summary>
        /// Pass for an automated inspection result: result "2" means defects were found and deFects
        /// lists them, while any other value passes without QC or defect rows. v_visit_type H
        /// decides whether the found defects also hold the module.
        /// </summary>
        public string AiSpInspectionVisit(string v_serial_nbr, string v_wks, string v_visit_type, string v_shift_type, string v_operator, string v_wks_type, List<BadDefectsRequestMode> deFects, string result)
        {
            string msg = String.Empty;

            var sql_condition = $@"	SELECT  c.process_code v_nxt_process_code,
	                               df.descriptions,
				                   dd.process_code now_process_code,
				                   dd.descriptions now_process_des,
			                        a.workorder v_workorder,
			                        a.serial_status v_serial_status,
			                        d.descriptions v_serial_status_desc,
			                        serial_nbr v_serial_query,
                                    a.exterior_grade v_ex_grade,
									a.el_grade
                           FROM dbo.assembly_status a
						   LEFT JOIN mes_main.dbo.New_WorkOrder_info inf on inf.workorder=a.workorder
                           left join dbo.config_products b on a.product_code=b.product_code
	                       left JOIN dbo.df_serial_status d on a.serial_status=d.serial_status
	                       left join dbo.config_process c on inf.ProcessGroupId=c.process_group_id and c.process_idx=a.process_idx+1
                           left join dbo.df_processes df on df.process_code =c.process_code
							 
							left join dbo.config_process dg on inf.ProcessGroupId=dg.process_group_id and dg.process_idx=a.process_idx
                           left join dbo.df_processes dd on dd.process_code =dg.process_code
	                       where a.serial_nbr='{SqlText(v_serial_nbr)}'";
            var dr = _assemblyStatusRepository.Query<GetSerialInfo>(sql_condition).FirstOrDefault();
            if (dr == null)
            {
                return Lang.KH2(130836, "未找到当前组件【{0}】信息", v_serial_nbr);
            }
            if (string.IsNullOrEmpty(dr.v_serial_query))
            {
                return Lang.KH2(131056, "找不到此组件【{0}】", v_serial_nbr);
            }
            // Stricter than SpInspectionVisit: only status G passes, or H when Config.ControlPassH
            // is on, and there is no release path.
            if (dr != null && dr.v_serial_status != "G")
            {
                if (dr.v_serial_status == "H" && Config.ControlPassH)
                {

                }
                else
                {
                    return Lang.KH2(131057, "当前状态为【{0}】不允许过站!!!", dr.v_serial_status_desc);
                }
            }
            bool stationNotInRoute = false;
            if (dr.v_nxt_process_code != v_wks_type) //判断是否是下一站点组件，如果不是则提示
            {
                var cehck_pass = $@"SELECT  df.* FROM dbo.assembly_status a
                            LEFT JOIN mes_main.dbo.New_WorkOrder_info inf on inf.workorder = a.workorder
                            left join dbo.config_process c on inf.ProcessGroupId = c.process_group_id
                            left join dbo.df_processes df on df.process_code = c.process_code
                            where a.serial_nbr = '{SqlText(v_serial_nbr)}' and c.process_code = '{SqlText(v_wks_type)}'";

                // Any out-of-order module is rejected, with no makeup pass; a station outside the
                // route is still traced without moving the module.
                if (_assemblyStatusRepository.GetAssemblyStatusBySql(cehck_pass).Count > 0)
                {
                    return Lang.KH2(131058, "此组件不在当前站点，组件【{0}】应当在【{1}】", v_serial_nbr, dr.descriptions);
                }
                else
                {
                    stationNotInRoute = true;
                }

            }

            var classModel = _dfShiftTypeRepository.GetClassTime(DateTime.Now, v_shift_type);
            // All defect types are loaded once so each reported defectTypeCode can be matched by
            // name in memory.
            var defectsType = _configDefectTypeRepository.GetDefectTypeList();
            // The workstation must exist in config_workstation; otherwise the pass stops before
            // anything is written.
            var wksInfo = _configWorkStationRepository.GetWorkStationUnique(v_wks).FirstOrDefault();
            if (wksInfo == null)
            {
                msg = "机台编号" + v_wks + "未在mes中维护请先维护";
                return msg;
            }
            var trace = new trace_workstation_visit();
            trace.serial_nbr = v_serial_nbr;
            trace.schedule_nbr = dr.v_workorder;
            trace.wks_id = v_wks;
            trace.wks_visit_date = DateTime.Now;
            // The trace is always written as visit type P, with midnight today as class time and
            // no class name, whatever the caller sent.
            trace.visit_type = "P";
            trace.shift_type = Convert.ToByte(v_shift_type);
            trace.Operator = v_operator;
            trace.ClassTime = Convert.ToDateTime(DateTime.Now.ToString("yyyy-MM-dd 00:00:00"));
            trace.ProcessCode = v_wks_type;
            trace.ClassTypeName = "";
            var qcli = new List<qc_visit>();
            List<defects> defectli = new List<defects>();

            // For result "2", the hold record and the defects rows share one UniqueId, so they can
            // be matched later.
            if (result == "2")
            {
                string uni_guid = Guid.NewGuid().ToString();
                var holdVisit = new qc_visit();
                holdVisit.create_date = DateTime.Now;
                holdVisit.original_exterior_grade = dr.v_ex_grade;
                holdVisit.el_grade = dr.el_grade;
                holdVisit.exterior_grade = "";
                holdVisit.Mark = DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss");
                holdVisit.MendingOperator = "";
                holdVisit.Operator = v_operator;
                holdVisit.schedule_nbr = dr.v_workorder;
                holdVisit.serial_nbr = v_serial_nbr;
                holdVisit.serial_status = "H";
                holdVisit.visit_type = "H";
                holdVisit.wks_id = v_wks;
                holdVisit.UniqueId = uni_guid;
                qcli.Add(holdVisit);


                // An empty defect list is refused; the hold record is already built, but nothing
                // has been written yet.
                if (deFects.Count == 0)
                {
                    msg = "条码" + v_serial_nbr + "请提交不良信息";
                    return msg;
                }

                foreach (var item in deFects)
                {
                    var defect = new defects();
                    // defectTypeCode is compared with defect_type_name, and the first unknown name
                    // aborts the whole pass with no rows written.
                    var defect_type_id = defectsType.Find(s => s.defect_type_name == item.defectTypeCode)?.defect_type_id;//根据描述获取类型id
                    if (defect_type_id == null)
                    {

                        return "在MES表里未获取到" + item.defectTypeCode + "描述的不良";
                    }
                    else
                    {
                        defect.serial_nbr = v_serial_nbr;
                        defect.wks_id = v_wks;
                        defect.create_date = DateTime.Now;
                        defect.defect_type_id = Convert.ToInt32(defect_type_id);
                        defect.defect_position = item.defectPosition;
                        defect.according_std = "";
                        defect.Operator = v_operator;
                        defect.process_code = "N40";
                        defect.process_code_desc = "层压后检验";
                        // defect_cell_qty counts the comma-separated positions; for example
                        // "A1,A2,B3" gives 3, and empty or null gives 0. Split keeps empty parts,
                        // so "A1," gives 2.
                        defect.defect_cell_qty = string.IsNullOrEmpty(item.defectPosition) ? 0 : item.defectPosition.Split(",").Length;
                        defect.UniqueId = uni_guid;
                        // The Mark text records whether the defect came with a hold (visit type H)
                        // or was only logged.
                        if (v_visit_type != "H")
                        {
                            defect.Mark = "层压检只记录不良问题不扣留";
                        }
                        else
                        {
                            defect.Mark = "层压后检验不良录入:AfterLamination 235";
                        }
                        defect.defect_type = item.defectType ?? "";
                        defect.remark = item.remark ?? "";
                        defectli.Add(defect);
                    }

                }
            }
            string upsql = String.Empty;
            // Inside the route the module always moves to v_wks_type's step, and only a hold with
            // defects adds status H to the same update. Outside the route, only that
            // hold-with-defects case writes anything to assembly_status.
            if (!stationNotInRoute)
            {
                var process_update = "";
                process_update = $@" process_idx=( select top 1 c.process_idx   from assembly_status a
                                         left join New_WorkOrder_info b on a.workorder = b.workorder
                                         left join config_process c on c.process_group_id = b.ProcessGroupId and c.process_code = '{SqlText(v_wks_type)}'
                                         where serial_nbr = '{SqlText(v_serial_nbr)}'),process_code ='{SqlText(v_wks_type)}'";
                if (v_visit_type == "H" && result == "2")
                {
                    process_update += ", serial_status = 'H' ";
                }
                upsql = $@"update assembly_status set {process_update} where serial_nbr='{SqlText(v_serial_nbr)}'";
            }
            else
            {
                if (v_visit_type == "H" && result == "2")
                {
                    upsql = $@"update assembly_status set  serial_status = 'H'  where serial_nbr='{SqlText(v_serial_nbr)}'";
                }
            }


            // Writes the trace first. For result "2" it then writes the hold record (only when
            // visit type is H) and all defects whether or not there is a hold, and the status
            // update comes last. Insert counts must equal the list sizes.
            _unitOfWork.InTran(() =>
            {
                if (_traceWorkstationVisitRepository.AddSingle(trace) < 1)
                {
                    msg = "新增序列号" + v_serial_nbr + "的过站记录失败";
                }
                if (result == "2")
                {
                    if (v_visit_type == "H" && qcli.Count > 0)
                    {
                        var qc_ins = _qcVisitRepository.InQCHVisist(qcli);
                        if (qc_ins < 1 || qcli.Count != qc_ins)
                        {
                            msg = "新增组件" + v_serial_nbr + "扣留记录失败";
                        }
                    }


                    if (defectli.Count > 0)
                    {
                        var def_ins = _iDefectRepository.Insertable(defectli);
                        if (def_ins < 1 || def_ins != defectli.Count)
                        {
                            msg = "新增组件" + v_serial_nbr + "不良记录失败";
                        }
                    }
                }

                if (!string.IsNullOrEmpty(upsql) && _assemblyStatusRepository.ExecuteSql(upsql) < 1)
                {
                    msg = Lang.KH2(132714, "修改组件【{0}】生码信息失败", v_serial_nbr);
                }

                // Any recorded failure is thrown as an exception at the end of the lambda, so a
                // failed write ends the transaction body with an exception instead of only setting
                // msg.
                if (msg != "")
                {
                    throw new Exception(msg);
                }

            });

            return msg;

        }

        /// <summary>
        /// 获取户信息
        /// </summary>
        /// <param name="user"></param>
        /// <returns></returns>
        public df_user getuserdata(string user)
        {
            // Looks up one user record by user name through the user repository.
            return _dfUserRepository.GetUserByName(user);
        }


        /// <summary>
        /// 获取最近的层压后检验不良记录
        /// </summary>
        /// <returns></returns>
        public List<RecentlyDefectsResponse> getRecentlyDefects()
        {
            // Takes the five newest defects recorded at process N40, then numbers them from oldest
            // to newest with row_number, so seq 1 is the oldest of the five. The laminator
            // position and the laminator's workstation come from the level-2 laminate table,
            // matched by serial.
            string sql = @"select row_number() over(order by tt.create_date) as 'seq' ,tt.* from
(select 
top 5 a.serial_nbr,
e.wks_desc,
d.[Position],
CONVERT(VARCHAR(20),a.create_date,120) as create_date,
b.defect_type_desc,
a.defect_position
from defects a 
left join config_defect_type b on a.defect_type_id = b.defect_type_id
left join config_workstation c on a.wks_id = c.wks_id
left join [mes_level2_iface].[dbo].[laminate] d on a.serial_nbr = LotNumber
left join config_workstation e on d.EquipmentCode = e.wks_id
WHERE a.process_code = 'N40'
ORDER BY a.create_date desc) tt ORDER BY tt.create_date ;";
            return _assemblyStatusRepository.Query<RecentlyDefectsResponse>(sql).ToList();
        }


        /// <summary>
        /// AI复判检验组件过站
        /// </summary>
        /// <param name="v_serial_nbr">序列号</param>
        /// <param name="v_wks">机台号</param>
        /// <param name="v_visit_type">1=pass 2=hold</param>
        /// <param name="v_shift_type">班次</param>
        /// <param name="v_operator">操作员</param>
        /// <param name="v_wks_type">工序类型</param>
        /// <param name="deFects">不良信息</param>
        /// <param name="result"></param>
        /// <returns></returns>
        public string AifullSpInspectionVisit(string v_serial_nbr, string v_wks, string v_visit_type, string v_shift_type, string v_operator, string v_wks_type, List<BadDefectsRequestMode> deFects, string result)
        {
            // Same flow as AiSpInspectionVisit but for the full-inspection step, with defects
            // booked under process N60. It adds a release path for one Config.Profile value and a
            // grade downgrade for another.
            string msg = String.Empty;

            var sql_condition = $@"	SELECT  c.process_code v_nxt_process_code,
	                               df.descriptions,
				                   dd.process_code now_process_code,
				                   dd.descriptions now_process_des,
			                        a.workorder v_workorder,
			                        a.serial_status v_serial_status,
			                        d.descriptions v_serial_status_desc,
			                        serial_nbr v_serial_query,
                                    a.exterior_grade v_ex_grade,
									a.el_grade
                           FROM dbo.assembly_status a
						   LEFT JOIN mes_main.dbo.New_WorkOrder_info inf on inf.workorder=a.workorder
                           left join dbo.config_products b on a.product_code=b.product_code
	                       left JOIN dbo.df_serial_status d on a.serial_status=d.serial_status
	                       left join dbo.config_process c on inf.ProcessGroupId=c.process_group_id and c.process_idx=a.process_idx+1
                           left join dbo.df_processes df on df.process_code =c.process_code
							 
							left join dbo.config_process dg on inf.ProcessGroupId=dg.process_group_id and dg.process_idx=a.process_idx
                           left join dbo.df_processes dd on dd.process_code =dg.process_code
	                       where a.serial_nbr='{SqlText(v_serial_nbr)}'";
            var dr = _assemblyStatusRepository.Query<GetSerialInfo>(sql_condition).FirstOrDefault();
            if (dr == null)
            {
                return Lang.KH2(130836, "未找到当前组件【{0}】信息", v_serial_nbr);
            }
            if (string.IsNullOrEmpty(dr.v_serial_query))
            {
                return Lang.KH2(131056, "找不到此组件【{0}】", v_serial_nbr);
            }
            if (dr != null && dr.v_serial_status != "G")
            {
                if (dr.v_serial_status == "H" && Config.ControlPassH)
                {

                }
                else
                {
                    return Lang.KH2(131057, "当前状态为【{0}】不允许过站!!!", dr.v_serial_status_desc);
                }
            }
            bool stationNotInRoute = false;
            if (dr.v_nxt_process_code != v_wks_type) //判断是否是下一站点组件，如果不是则提示
            {
                var cehck_pass = $@"SELECT  df.* FROM dbo.assembly_status a
                            LEFT JOIN mes_main.dbo.New_WorkOrder_info inf on inf.workorder = a.workorder
                            left join dbo.config_process c on inf.ProcessGroupId = c.process_group_id
                            left join dbo.df_processes df on df.process_code = c.process_code
                            where a.serial_nbr = '{SqlText(v_serial_nbr)}' and c.process_code = '{SqlText(v_wks_type)}'";

                if (_assemblyStatusRepository.GetAssemblyStatusBySql(cehck_pass).Count > 0)
                {
                    return Lang.KH2(131058, "此组件不在当前站点，组件【{0}】应当在【{1}】", v_serial_nbr, dr.descriptions);
                }
                else
                {
                    stationNotInRoute = true;
                }

            }

            var classModel = _dfShiftTypeRepository.GetClassTime(DateTime.Now, v_shift_type);
            var defectsType = _configDefectTypeRepository.GetDefectTypeList();
            var wksInfo = _configWorkStationRepository.GetWorkStationUnique(v_wks).FirstOrDefault();
            if (wksInfo == null)
            {
                msg = "机台编号" + v_wks + "未在mes中维护请先维护";
                return msg;
            }
            var trace = new trace_workstation_visit();
            trace.serial_nbr = v_serial_nbr;
            trace.schedule_nbr = dr.v_workorder;
            trace.wks_id = v_wks;
            trace.wks_visit_date = DateTime.Now;
            trace.visit_type = "P";
            trace.shift_type = Convert.ToByte(v_shift_type);
            trace.Operator = v_operator;
            trace.ClassTime = Convert.ToDateTime(DateTime.Now.ToString("yyyy-MM-dd 00:00:00"));
            trace.ProcessCode = v_wks_type;
            trace.ClassTypeName = "";
            var qcli = new List<qc_visit>();
            List<defects> defectli = new List<defects>();

            if (result == "2")
            {
                string uni_guid = Guid.NewGuid().ToString();
                var holdVisit = new qc_visit();
                holdVisit.create_date = DateTime.Now;
                holdVisit.original_exterior_grade = dr.v_ex_grade;
                holdVisit.el_grade = dr.el_grade;
                holdVisit.exterior_grade = "";
                holdVisit.Mark = DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss");
                holdVisit.MendingOperator = "";
                holdVisit.Operator = v_operator;
                holdVisit.schedule_nbr = dr.v_workorder;
                holdVisit.serial_nbr = v_serial_nbr;
                holdVisit.serial_status = "H";
                holdVisit.visit_type = "H";
                holdVisit.wks_id = v_wks;
                holdVisit.UniqueId = uni_guid;
                qcli.Add(holdVisit);


                if (deFects.Count == 0)
                {
                    msg = "条码" + v_serial_nbr + "请提交不良信息";
                    return msg;
                }

                foreach (var item in deFects)
                {
                    var defect = new defects();
                    var defect_type_id = defectsType.Find(s => s.defect_type_name == item.defectTypeCode)?.defect_type_id;//根据描述获取类型id
                    if (defect_type_id == null)
                    {

                        return "在MES表里未获取到" + item.defectTypeCode + "描述的不良";
                    }
                    else
                    {
                        defect.serial_nbr = v_serial_nbr;
                        defect.wks_id = v_wks;
                        defect.create_date = DateTime.Now;
                        defect.defect_type_id = Convert.ToInt32(defect_type_id);
                        // The remark marks defects that were logged without a hold; for a hold the
                        // remark stays unset.
                        if (v_visit_type != "H")
                        {
                            defect.remark = "全检只记录不良问题不扣留";
                        }
                        defect.defect_position = item.defectPosition;
                        defect.according_std = "";
                        defect.Operator = v_operator;
                        defect.process_code = "N60";
                        defect.process_code_desc = "全检";
                        defect.defect_cell_qty = string.IsNullOrEmpty(item.defectPosition) ? 0 : item.defectPosition.Split(",").Length;
                        defect.UniqueId = uni_guid;
                        defect.Mark = "全检不良录入:fullLamination 235";
                        defectli.Add(defect);
                    }

                }
            }
            else if(result == "1"&& Config.Profile== "旭合100" && dr.v_serial_status == "H")
            {
                var oldqcvis = _qcVisitRepository.QueryList(it => it.serial_nbr == v_serial_nbr && it.visit_type == "H");

                if (oldqcvis == null || oldqcvis.Count == 0)
                {
                    return "未查询到该组件（" + v_serial_nbr + "）本次释放对应的扣留动作";
                }

                var olduni = _qcVisitRepository.GetUni(v_serial_nbr);
                var qcrl = new qc_visit()
                {
                    serial_nbr = v_serial_nbr,
                    schedule_nbr = dr.v_workorder,
                    serial_status = dr.v_serial_status,
                    create_date = DateTime.Now,
                    visit_type = "RL",  //手工释放标记
                    Operator = v_operator,
                    wks_id = v_wks,
                    original_exterior_grade = dr.v_ex_grade,
                    exterior_grade = "A",
                    original_el_grade = dr.el_grade,
                    el_grade = "",
                    UniqueId = olduni.uni,
                };
                qcli.Add(qcrl);
            }

            string upsql = String.Empty;
            if (!stationNotInRoute)
            {
                var process_update = "";

                process_update = $@" process_idx=( select top 1 c.process_idx   from assembly_status a
                                         left join New_WorkOrder_info b on a.workorder = b.workorder
                                         left join config_process c on c.process_group_id = b.ProcessGroupId and c.process_code = '{SqlText(v_wks_type)}'
                                         where serial_nbr = '{SqlText(v_serial_nbr)}'),process_code ='{SqlText(v_wks_type)}'";
                // A hold with defects adds status H. For the release profile, a held module passed
                // with result "1" and visit type H also gets status G and grade A in the same
                // update.
                if (v_visit_type == "H" && result == "2")
                {
                    process_update += ", serial_status = 'H' ";
                }

                if (Config.Profile == "旭合100" && dr.v_serial_status == "H" && result == "1" && v_visit_type == "H")
                {
                    process_update += ",serial_status = 'G',ex_grade='A' ";
                }
                upsql = $@"update assembly_status set {process_update} where serial_nbr='{SqlText(v_serial_nbr)}'";
            }
            else
            {
                if (v_visit_type == "H" && result == "2")
                {
                    upsql = $@"update assembly_status set  serial_status = 'H'  where serial_nbr='{SqlText(v_serial_nbr)}'";
                }
                // The two conditions need different result values, so at most one of them sets
                // upsql.
                if (Config.Profile == "旭合100" && dr.v_serial_status == "H" && result == "1" && v_visit_type == "H")
                {
                    upsql = $@"update assembly_status set  serial_status = 'G',ex_grade = 'A'  where serial_nbr='{SqlText(v_serial_nbr)}'";
                }
            }


            // The write order matches AiSpInspectionVisit: trace, hold and defect rows for result
            // "2", then the release record, then the status update. Any failure is thrown at the
            // end.
            _unitOfWork.InTran(() =>
            {
                if (_traceWorkstationVisitRepository.AddSingle(trace) < 1)
                {
                    msg = "新增序列号" + v_serial_nbr + "的过站记录失败";
                }
                if (result == "2")
                {
                    if (v_visit_type == "H" && qcli.Count > 0)
                    {
                        var qc_ins = _qcVisitRepository.InQCHVisist(qcli);
                        if (qc_ins < 1 || qcli.Count != qc_ins)
                        {
                            msg = "新增组件" + v_serial_nbr + "扣留记录失败";
                        }
                    }


                    if (defectli.Count > 0)
                    {
                        var def_ins = _iDefectRepository.Insertable(defectli);
                        if (def_ins < 1 || def_ins != defectli.Count)
                        {
                            msg = "新增组件" + v_serial_nbr + "不良记录失败";
                        }
                    }
                    // Under this profile a module found defective with exterior grade A is lowered
                    // to B. Other grades are left alone, and the row count is not checked.
                    if (Config.Profile == "seg")
                    {
                        var up_grade_sql = @"update assembly_status set exterior_grade = 'B' where serial_nbr = '" + SqlText(v_serial_nbr) + "' and exterior_grade = 'A'";
                        _assemblyStatusRepository.ExecuteSql(up_grade_sql);
                    }
                }
                
                // The release record is written only when visit type is H, matching the condition
                // that sets status G in upsql.
                if(result =="1" && v_visit_type == "H" && qcli.Count >0)
                {
                    var qc_ins = _qcVisitRepository.InQCHVisist(qcli);
                    if (qc_ins < 1 || qcli.Count != qc_ins)
                    {
                        msg = "新增组件" + v_serial_nbr + "释放记录失败";
                    }
                }

                if (!string.IsNullOrEmpty(upsql) && _assemblyStatusRepository.ExecuteSql(upsql) < 1)
                {
                    msg = Lang.KH2(132714, "修改组件【{0}】生码信息失败", v_serial_nbr);
                }

                if (msg != "")
                {
                    throw new Exception(msg);
                }

            });

            return msg;

        }
    }
}
