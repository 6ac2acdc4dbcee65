/*
 * Runs the final quality inspection (FQC) steps for modules: it lists the FQC defect types, looks
 * up scan-code actions and defect types, and lists modules by serial number or material lot
 * through raw SQL. It also records a single FQC defect, and holds or releases batches of modules.
 * The hold and release methods read assembly_status first, then write qc_visit, defects and module
 * status inside one unit-of-work transaction, rolling back on the first failure. Every write
 * method returns an empty string on success and a message otherwise, so callers test for emptiness
 * rather than catching exceptions.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Linq.Expressions;
using FluentValidation;
using Microsoft.Extensions.Logging;
using WebMes_L8.Application.Services.IService.IInspection;
using WebMes_L8.Application.Services.IService.IUser;
using WebMes_L8.Domain.Validator;
using WebMes_L8.Domain.ViewModel;
using WebMes_L8.Infrastructure.Entity.L8;
using WebMes_L8.Infrastructure.Interfaces.IProduce;
using WebMes_L8.Infrastructure.Interfaces.ISystem;
using WebMes_L8.Infrastructure.Interfaces.IMaterial;
using WebMes_L8.Infrastructure.Interfaces.IWorkOrder;
using WebMes_L8.Infrastructure.unitOfWork;

namespace WebMes_L8.Application.Services.Service.Base
{
    /// <summary>
    /// Holds no state between calls beyond the injected repositories. The transactional methods
    /// depend on the shared unit of work, so each one must start, commit or roll back its own
    /// transaction before returning.
    /// </summary>
    public class FQCService : IFQCService
    {
        private readonly IConfigWorkStationRepository _configWorkStationRepository;
        private readonly IConfigDefectTypeRepository _configDefectTypeRepository;
        private readonly IUnitOfWork _unitOfWork;
        private ILogger<FQCService> _logger;
        private readonly IAssemblyStatusRepository _assemblyStatusRepository;
        private readonly IQcVisitRepository _qcVisitRepository;
        /// <summary>
        /// Used by SaveFQCHold, while BatchHold writes defects through _defectRepository; both
        /// fields have the same repository type.
        /// </summary>
        private readonly IDefectRepository _iDefectRepository;
        private readonly ITraceWorkstationVisitRepository _traceWorkstationVisitRepository;
        private readonly ICfgProcessRepository _cfgProcessRepository;
        private readonly IYD9860DataRepository _yD9860DataRepository;
        private readonly IConfigPowerCurrentRepository _configPowerCurrentRepository;
        private readonly IConfigDefectGroupRepository _configDefectGroupRepository;
        private readonly IScanCodeSpecialActionRepository _scanCodeSpecialActionRepository;
        private readonly IDefectRepository _defectRepository;
        private readonly IWorkOrderRepository _workOrderRepository;
        private readonly IConfigFinalGradeRepository _configFinalGradeRepository;
        private readonly IDfShiftTypeRepository _dfShiftTypeRepository;
        private readonly IUserSettingService _userSettingService;

        public FQCService(ILogger<FQCService> logger, IUnitOfWork unitOfWork,
            IConfigWorkStationRepository configWorkStationRepository, IConfigDefectTypeRepository configDefectTypeRepository,
            IAssemblyStatusRepository assemblyStatusRepository,
            IQcVisitRepository qcVisitRepository,
            IDefectRepository iDefectRepository,
            ITraceWorkstationVisitRepository traceWorkstationVisitRepository, ICfgProcessRepository cfgProcessRepository,
            IYD9860DataRepository yD9860DataRepository,
            IConfigPowerCurrentRepository configPowerCurrentRepository,
            IConfigDefectGroupRepository configDefectGroupRepository,
            IScanCodeSpecialActionRepository scanCodeSpecialActionRepository,
            IDefectRepository defectRepository, IWorkOrderRepository workOrderRepository,
            IConfigFinalGradeRepository configFinalGradeRepository,
            IDfShiftTypeRepository dfShiftTypeRepository,
            IUserSettingService userSettingService)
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
            _configDefectGroupRepository = configDefectGroupRepository;
            _scanCodeSpecialActionRepository = scanCodeSpecialActionRepository;
            _defectRepository = defectRepository;
            _workOrderRepository = workOrderRepository;
            _configFinalGradeRepository = configFinalGradeRepository;
            _dfShiftTypeRepository = dfShiftTypeRepository;
            _userSettingService = userSettingService;
        }

        /// <summary>
        /// Returns one row for each defect type in the group named 'FQC'. Because of the LEFT JOIN,
        /// a group with no types still returns a single row whose two columns are null.
        /// </summary>
        public List<object> QueryDefectTypes()
        {
            string sql = @"SELECT b.defect_type_id,b.defect_type_desc
                           FROM mes_main.dbo.config_defect_group a
                           LEFT JOIN mes_main.dbo.config_defect_type b ON a.defect_group_id = b.defect_group_id
                           WHERE a.defect_group_name = 'FQC'";

            // All the raw queries in this class go through the defect-group repository's GetBySQL,
            // whatever tables they read.
            return _configDefectGroupRepository.GetBySQL(sql);
        }

        public Scan_Code_Special_Action GetActionByCode(string code)
        {
            // Matches on action_barcode and keeps the first row, so if several actions share a
            // barcode, which one returns depends on the repository's row order; null means the
            // barcode is unknown.
            return _scanCodeSpecialActionRepository.QueryList(s => s.action_barcode == code).FirstOrDefault();
        }

        public config_defect_type GetDefectByCode(string code)
        {
            // The code is compared with defect_type_name, not with the numeric id, and the result
            // is null when no type has that name.
            return _configDefectTypeRepository.QueryList(s => s.defect_type_name == code).FirstOrDefault();
        }

        /// <summary>
        /// Records one FQC defect for a serial that already has a qc_visit record. It returns an
        /// empty string when the defect list is added, and a message when there is no record or the
        /// save fails.
        /// </summary>
        public string SaveFQCHold(string SerialNO, string wksId, string Operator, string workorder, byte shiftType, string BadDes, string final_grade, int badcode)
        {
            DateTime curTime = DateTime.Now;
            // The timestamp text uses '~' separators and goes into the defect's Mark field.
            string timeStr = curTime.ToString("yyyy-MM-dd~hh:mm:ss~fff");

            // The record found here supplies uni, which becomes the defect's UniqueId and ties the
            // defect to that visit.
            var holdUni = _qcVisitRepository.GetUni(SerialNO);

            if (holdUni == null)
            {
                _unitOfWork.RollBackTran();
                return "【序列号（" + SerialNO + "）】在 qc_visit中没有扣留记录";
            }

            _unitOfWork.BeginTran();
            try
            {
                var defectsList = new List<defects>();
                defectsList.Add(new defects()
                {
                    serial_nbr = SerialNO,
                    wks_id = wksId,
                    create_date = DateTime.Now,
                    defect_type_id = badcode,
                    Operator = Operator,
                    process_code = "N55",
                    process_code_desc = "FQC",
                    defect_cell_qty = 0,
                    remark = BadDes,
                    Mark = timeStr,
                    UniqueId = holdUni.uni,
                });
                // ListAdd reports failure as false rather than by throwing, so both paths roll
                // back and return a message.
                if (!_iDefectRepository.ListAdd(defectsList))
                {
                    _unitOfWork.RollBackTran();
                    return "保存失败";
                }
                _unitOfWork.CommitTran();
            }
            catch (Exception e)
            {
                // The exception is not logged; the caller receives only the fixed message.
                _unitOfWork.RollBackTran();
                return "保存失败！！";
            }

            return "";
        }

        /// <summary>
        /// Turns a comma-separated list into the body of a SQL IN list whose outer quotes the
        /// caller supplies. Each item is trimmed of spaces and surrounding single quotes, and any
        /// quote left inside it is doubled. For example, "A1, 'B2'" becomes "A1','B2", which the
        /// query wraps as ('A1','B2'). Null or empty input is returned unchanged.
        /// </summary>
        private static string ToSqlInList(string values)
        {
            if (string.IsNullOrEmpty(values)) return values;
            return string.Join("','", values.Split(',').Select(s => s.Trim().Trim('\'').Replace("'", "''")));
        }

        /// <summary>
        /// Lists modules that are not on a pallet, with their status and process descriptions. The
        /// lot and material columns are filled with constants so that the rows have the same shape
        /// as the batch query's rows.
        /// </summary>
        public List<object> getSerialListByNbrs(string serialnbrs)
        {
            var sql = @"SELECT c.serial_nbr,c.workorder,c.serial_status,isnull(e.descriptions,'') as status,c.exterior_grade,c.el_grade,c.final_grade as final_grade,'' as part_nbr,'' as lot_nbr,'' as supplier_code
            ,0.00 as serial_requirement,'' as uom,isnull(d.descriptions,'') as descriptions
              FROM  mes_main.dbo.assembly_status c
              left join [mes_main].[dbo].[df_processes] d
              on c.process_code = d.process_code
              left join [mes_main].[dbo].[df_serial_status] e
              on e.serial_status = c.serial_status
              where c.pallet_nbr is null and c.serial_nbr in ('" + ToSqlInList(serialnbrs) + @"')";

            // The LEFT JOINs keep a module even when its process or status code has no
            // description, and isnull turns those missing descriptions into empty text.
            return _configDefectGroupRepository.GetBySQL(sql);

        }
        /// <summary>
        /// Runs the same query as getSerialListByNbrs and returns the same columns.
        /// </summary>
        public List<object> getSerialwksByNbrs(string serialnbrs)
        {
            var sql = @"SELECT c.serial_nbr,c.workorder,c.serial_status,isnull(e.descriptions,'') as status,c.exterior_grade,c.el_grade,c.final_grade as final_grade,'' as part_nbr,'' as lot_nbr,'' as supplier_code
            ,0.00 as serial_requirement,'' as uom,isnull(d.descriptions,'') as descriptions
              FROM  mes_main.dbo.assembly_status c
              left join [mes_main].[dbo].[df_processes] d
              on c.process_code = d.process_code
              left join [mes_main].[dbo].[df_serial_status] e
              on e.serial_status = c.serial_status
              where c.pallet_nbr is null and c.serial_nbr in ('" + ToSqlInList(serialnbrs) + @"')";

            return _configDefectGroupRepository.GetBySQL(sql);

        }
        /// <summary>
        /// Lists the modules traced to one material lot. A module's status row is joined only when
        /// its work order matches the work order of the packed lot. The WHERE test on c.pallet_nbr
        /// also drops lot rows that have no matching status row. Only the latest defect of a module
        /// is joined, so each module appears once.
        /// </summary>
        public List<object> getSerialListByBatchNo(string BatchNo)
        {
            var sql = @"SELECT a.serial_nbr,c.workorder,c.serial_status,isnull(e.descriptions,'') as status,c.exterior_grade,c.el_grade,c.final_grade as final_grade,a.part_nbr,a.lot_nbr,a.supplier_code
                        ,isnull(b.serial_requirement,0) as serial_requirement,isnull(b.uom,'') as uom,isnull(d.descriptions,'') as descriptions,f.remark
                          FROM [mes_main].[dbo].[trace_componnet_lot] a
                          left join mes_main.dbo.pack_material_lot b on a.lot_nbr = b.lot_nbr 
                          left join mes_main.dbo.assembly_status c
                          on a.serial_nbr = c.serial_nbr and c.workorder = b.workorder
                          left join [mes_main].[dbo].[df_processes] d
                          on c.process_code = d.process_code
                          left join [mes_main].[dbo].[df_serial_status] e
                          on e.serial_status = c.serial_status
                          LEFT JOIN (SELECT serial_nbr, remark, ROW_NUMBER() OVER (PARTITION BY serial_nbr ORDER BY aiid DESC) as rn FROM mes_main.dbo.defects) f ON f.serial_nbr = c.serial_nbr AND f.rn = 1
                          where c.pallet_nbr is null and a.lot_nbr = '" + BatchNo?.Replace("'", "''") + @"'";

            return _configDefectGroupRepository.GetBySQL(sql);

        }

        /// <summary>
        /// Holds a batch of modules. The model must pass validation, the list must not be empty,
        /// and every module must be Good ("G") and not yet on a pallet. Status changes, qc_visit
        /// rows and defect rows are then written in one transaction.
        /// </summary>
        public string BatchHold(BatchHoldModel model, string user)
        {
            var errMsg = string.Empty;
            var validator = new BatchHoldModelValidator();
            var validationResult = validator.Validate(model);
            if (!validationResult.IsValid)
            {
                // Only the first validation error is returned.
                return validationResult.Errors[0].ErrorMessage;
            }

            if (!model.SerialNbrList.Any())
            {
                return Lang.KH2(130846, "请选择需要扣留的组件");
            }

            // A serial that is missing, packed or not "G" drops out of this result. The count test
            // below then rejects the whole batch. A serial listed twice in the request also makes
            // the counts differ, so the hold is refused.
            var modules = _assemblyStatusRepository.QueryList(it =>
                model.SerialNbrList.Contains(it.serial_nbr) && it.serial_status == "G" &&
                string.IsNullOrEmpty(it.pallet_nbr));
            if (modules.Count != model.SerialNbrList.Count)
            {
                return Lang.KH2(131076, "存在已包或者状态不为Good的组件，无法批次扣留");
            }

            try
            {
                // The transaction starts only after the read-only checks, so those early returns
                // have nothing to roll back.
                _unitOfWork.BeginTran();
                // 批量更改组件状态
                if (!_assemblyStatusRepository.UpdateStatusBatch(model.SerialNbrList, "H"))
                {
                    _unitOfWork.RollBackTran();
                    return Lang.KH2(131077, "组件状态更新失败，请联系管理员");
                }

                // modules was loaded before the bulk update, so each qc_visit row below records the
                // status read earlier ("G"), not "H".
                foreach (var module in modules)
                {
                    // The same GUID goes on the qc_visit row and the defect row, which links the
                    // hold visit to its defect. BatchRelease later reuses it for the release
                    // record.
                    var guid = Guid.NewGuid().ToString();
                    var qcVisit = new qc_visit()
                    {
                        serial_nbr = module.serial_nbr,
                        schedule_nbr = module.workorder,
                        serial_status = module.serial_status,
                        create_date = DateTime.Now,
                        visit_type = "H",
                        Operator = user,
                        wks_id = "BatchHold",
                        UniqueId = guid
                    };
                    if (!_qcVisitRepository.AddSingleBool(qcVisit))
                    {
                        _unitOfWork.RollBackTran();
                        return Lang.KH2(131078, "【序列号（" + module.serial_nbr + "）】qc插入失败，请联系管理员", new [] { module.serial_nbr });
                    }

                    // 写入defect信息
                    var defect = new defects()
                    {
                        serial_nbr = module.serial_nbr,
                        wks_id = "BatchHold",
                        create_date = DateTime.Now,
                        defect_type_id = 555,
                        remark = model.HoldReason,
                        Operator = user,
                        process_code = "BatchHold",
                        process_code_desc = "批次扣留",
                        defect_cell_qty = 0,
                        UniqueId = guid,
                    };
                    if (!_defectRepository.AddSingleBool(defect))
                    {
                        _unitOfWork.RollBackTran();
                        return Lang.KH2(131079, "【序列号（" + module.serial_nbr + "）】defect插入失败，请联系管理员", new [] { module.serial_nbr });
                    }
                }

                // Nothing is committed until every module has both rows written; any single
                // failure rolls back all of them, including the status change.
                _unitOfWork.CommitTran();
            }
            catch (Exception e)
            {
                _unitOfWork.RollBackTran();
                _logger.LogError(e.Message + "--" + e.StackTrace);
                errMsg = Lang.KH2(130854, "批次扣留失败");
            }

            return errMsg;
        }

        /// <summary>
        /// Releases held ("H") or returned ("R") modules that are not on a pallet. For each module
        /// it works out new grades, checks that the user may release the latest hold, writes a
        /// release visit ("RL") and sets the status back to "G", all in one transaction.
        /// </summary>
        public string BatchRelease(BatchReleaseModel model, string user)
        {
            var errMsg = string.Empty;

            if (!model.SerialNbrList.Any())
            {
                return Lang.KH2(131080, "请选择需要释放的组件");
            }

            var modules = _assemblyStatusRepository.QueryList(it =>
                model.SerialNbrList.Contains(it.serial_nbr) &&
                (it.serial_status == "H" || it.serial_status == "R") &&
                string.IsNullOrEmpty(it.pallet_nbr));
            // As in BatchHold, a missing, packed or wrongly-statused module, or a serial listed
            // twice, makes the counts differ and stops the whole batch before the transaction
            // starts.
            if (modules.Count != model.SerialNbrList.Count)
            {
                return Lang.KH2(131081, "存在已包或者状态不为扣留（H）/已返（R）的组件，无法批次释放");
            }

            // The role flag is read once for the releasing user and reused for every module in the
            // loop.
            var isAdmin = _userSettingService.GetuserRole(user);
            _unitOfWork.BeginTran();
            try
            {
                foreach (var item in modules)
                {
                    if (string.IsNullOrEmpty(item.exterior_grade))
                    {
                        _unitOfWork.RollBackTran();
                        return Lang.KH2(131082, "【序列号（" + item.serial_nbr + "）】初始外观等级为空，请联系管理员", new [] { item.serial_nbr });
                    }

                    // An empty ExGrade in the model keeps the module's own exterior grade.
                    var exGrade = string.IsNullOrEmpty(model.ExGrade) ? item.exterior_grade : model.ExGrade;
                    // A module with no EL grade keeps none, even if the model supplies one.
                    // Otherwise the model's EL grade replaces the module's when it is given.
                    var elGrade = string.IsNullOrEmpty(item.el_grade) ? "" : string.IsNullOrEmpty(model.ElGrade) ? item.el_grade : model.ElGrade;
                    // The final grade is the exterior grade unless there is an EL grade. In that
                    // case it comes from the final-grade table for the work order's customer. For
                    // example, a module with exterior "A" and EL "B", released with ElGrade "C"
                    // and no ExGrade, is looked up as (customer, "A", "C").
                    var finalGrade = exGrade;
                    if (!string.IsNullOrEmpty(elGrade))
                    {
                        var woData = _workOrderRepository.QuerySingle(it => it.workorder == item.workorder);
                        if (woData == null)
                        {
                            _unitOfWork.RollBackTran();
                            return Lang.KH2(131083, "组件（" + item.serial_nbr + "）的工单不存在", new[] { item.serial_nbr });
                        }

                        // A missing row for that customer and grade pair stops the release instead
                        // of falling back to the exterior grade.
                        var configFinalgrade = _configFinalGradeRepository.QuerySingle(it => it.customer == woData.customer && it.exterior_grade == exGrade && it.el_grade == elGrade);
                        if (configFinalgrade == null)
                        {
                            _unitOfWork.RollBackTran();
                            return Lang.KH2(131084, "组件（" + item.serial_nbr + "）的最终等级不存在",
                                new[] { item.serial_nbr });
                        }

                        finalGrade = configFinalgrade.final_grade;
                    }


                    // Hold visits are sorted newest first, so the rights check and UniqueId below
                    // use the most recent hold.
                    var qcs = _qcVisitRepository.QueryList(s => s.serial_nbr == item.serial_nbr && s.visit_type == "H").OrderByDescending(s => s.create_date);
                    if (qcs == null || qcs.Count() < 1)
                    {
                        _unitOfWork.RollBackTran();
                        return Lang.KH2(131085, "【序列号（" + item.serial_nbr + "）】没有扣留记录", new [] { item.serial_nbr });
                    }
                    var qc = qcs.FirstOrDefault();
                    // A user whose role flag is false cannot release a hold made by an operator
                    // whose flag is true. Users whose flag is true skip this check.
                    if (!isAdmin)
                    {
                        if (_userSettingService.GetuserRole(qc?.Operator))
                        {
                            _unitOfWork.RollBackTran();
                            return Lang.KH2(131086, "您无法释放序列号（" + item.serial_nbr + "），您需要更高的操作权限", new [] { item.serial_nbr });
                        }
                    }

                    // 插入qc记录
                    var guid = string.IsNullOrEmpty(qc?.UniqueId) ? Guid.NewGuid().ToString() : qc.UniqueId;
                    // An older hold without a UniqueId gets the new GUID written back to it, so
                    // the hold and this release share one id.
                    if (string.IsNullOrEmpty(qc?.UniqueId))
                    {
                        qc.UniqueId = guid;
                        _qcVisitRepository.UpdateSingle(qc);
                    }
                    // The original grades come from the module, while exterior_grade and el_grade
                    // store the model's values as sent, which may be empty. The derived grades go
                    // only to the status update below.
                    var qcInfo = new qc_visit()
                    {
                        serial_nbr = item.serial_nbr,
                        schedule_nbr = item.workorder,
                        serial_status = item.serial_status,
                        create_date = DateTime.Now,
                        original_exterior_grade = item.exterior_grade,
                        exterior_grade = model.ExGrade,
                        original_el_grade = item.el_grade,
                        el_grade = model.ElGrade,
                        visit_type = "RL",
                        Operator = user,
                        wks_id = "BatchHold",
                        UniqueId = guid
                    };
                    // The release visit is written before the status change, so a failed status
                    // update rolls back the visit as well.
                    if (!_qcVisitRepository.AddSingleBool(qcInfo))
                    {
                        _unitOfWork.RollBackTran();
                        return Lang.KH2(131087, "【序列号（" + item.serial_nbr + "）】qc插入失败，请联系管理员", new [] { item.serial_nbr });
                    }

                    // 修改组件状态
                    if (!_assemblyStatusRepository.UpdateSerialStatus("G", item.serial_nbr, exGrade, elGrade, finalGrade))
                    {
                        _unitOfWork.RollBackTran();
                        return Lang.KH2(131088, "组件状态更新异常，请联系管理员");
                    }
                }
                _unitOfWork.CommitTran();
            }
            catch (Exception e)
            {
                // Any exception rolls back every module released so far and is logged with its
                // stack trace before the generic message returns.
                _unitOfWork.RollBackTran();
                _logger.LogError(e.Message + "--" + e.StackTrace);
                errMsg = Lang.KH2(130855, "批次释放失败");
            }

            return errMsg;
        }
    }
}
