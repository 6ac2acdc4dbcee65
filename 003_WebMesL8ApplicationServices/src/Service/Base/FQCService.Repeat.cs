/*
 * Reads the defect types of the 'FQC' group and special scan actions, lists serials that have no
 * pallet number (selected by serial list or by component lot), and writes hold and release
 * records. Writes run inside the transaction of the shared unit of work. BatchHold sets each
 * serial to H and adds a qc_visit row and a defects row that share one new GUID. BatchRelease
 * later finds the newest H visit, reuses its GUID on an RL visit and sets the status back to G
 * with recomputed grades. SaveFQCHold adds one defect row tied to the id that the qc_visit
 * repository returns for the serial. Write methods return an empty string on success or a message
 * on failure, and failures inside a transaction roll it back before returning.
 */
using FluentValidation.Results;
using Microsoft.Extensions.Logging;
using System;
using System.Collections.Generic;
using System.Linq;
using WebMes_L8.Application.Services.IService.IInspection;
using WebMes_L8.Application.Services.IService.IUser;
using WebMes_L8.Domain.ViewModel;
using WebMes_L8.Domain.Validator;
using WebMes_L8.Infrastructure.Entity.L8;
using WebMes_L8.Infrastructure.Interfaces.IMaterial;
using WebMes_L8.Infrastructure.Interfaces.IPacking;
using WebMes_L8.Infrastructure.Interfaces.IProduce;
using WebMes_L8.Infrastructure.Interfaces.IWorkOrder;
using WebMes_L8.Infrastructure.Interfaces.ISystem;
using WebMes_L8.Infrastructure.unitOfWork;
using WebMes_L8.Utils;

namespace WebMes_L8.Application.Services.Service.Base
{
    /// <summary>
    /// All methods are synchronous and share the injected repositories; the write methods use
    /// _unitOfWork so that the inserts and updates of one call are committed or rolled back
    /// together.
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
        /// _iDefectRepository and _defectRepository are both IDefectRepository; SaveFQCHold writes
        /// through the first and BatchHold through the second.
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
        /// <summary>
        /// 构造函数
        /// </summary>
        public FQCService(
       ILogger<FQCService> logger,
       IUnitOfWork unitOfWork,
       IConfigWorkStationRepository configWorkStationRepository,
       IConfigDefectTypeRepository configDefectTypeRepository,
       IAssemblyStatusRepository assemblyStatusRepository,
       IQcVisitRepository qcVisitRepository,
       IDefectRepository iDefectRepository,
       ITraceWorkstationVisitRepository traceWorkstationVisitRepository,
       ICfgProcessRepository cfgProcessRepository,
       IYD9860DataRepository yD9860DataRepository,
       IConfigPowerCurrentRepository configPowerCurrentRepository,
       IConfigDefectGroupRepository configDefectGroupRepository,
       IScanCodeSpecialActionRepository scanCodeSpecialActionRepository,
       IDefectRepository defectRepository,
       IWorkOrderRepository workOrderRepository,
       IConfigFinalGradeRepository configFinalGradeRepository,
       IDfShiftTypeRepository dfShiftTypeRepository,
       IUserSettingService userSettingService
       )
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
        /// Returns the id and description of each defect type in the defect group named 'FQC';
        /// because of the LEFT JOIN, a matching group with no types still yields one row whose two
        /// columns are null.
        /// </summary>
        public List<object> QueryDefectTypes()
        {
            string sql = @"SELECT b.defect_type_id,b.defect_type_desc
                           FROM mes_main.dbo.config_defect_group a
                           LEFT JOIN mes_main.dbo.config_defect_type b ON a.defect_group_id = b.defect_group_id
                           WHERE a.defect_group_name = 'FQC'";
            var listData = _configDefectGroupRepository.GetBySQL(sql);

            return listData;
        }

        /// <summary>
        /// Looks up a special scan action by its barcode and returns the first match, or null when
        /// no row has that barcode; with several matches the pick follows the order QueryList
        /// returns.
        /// </summary>
        public Scan_Code_Special_Action GetActionByCode(string code)
        {
            Scan_Code_Special_Action await_bz = _scanCodeSpecialActionRepository.QueryList(s => s.action_barcode == code).FirstOrDefault();

            return await_bz;
        }

        /// <summary>
        /// Same lookup for defect types, matched on defect_type_name rather than on the id,
        /// returning null when none matches.
        /// </summary>
        public config_defect_type GetDefectByCode(string code)
        {
            config_defect_type await_by = _configDefectTypeRepository.QueryList(s => s.defect_type_name == code).FirstOrDefault();

            return await_by;
        }

        /// <summary>
        /// QC --- 扣留更新
        /// </summary>
        /// <param name="SerialNO"></param>
        /// <param name="Operator"></param>
        /// <param name="final_grade"></param>
        public string SaveFQCHold(string SerialNO, string wksId, string Operator,string workorder, byte shiftType, string BadDes, string final_grade, int badcode)
        {
            // Adds one FQC defect row for a serial that already has an id in qc_visit, returning
            // an empty string on success or an error message.
            var operatTime = DateTime.Now;
            // Mark uses hh, the 12-hour clock, so a save at 14:05:09.123 gets the time part
            // 02:05:09 followed by ~123, the same as one made at 02:05:09.123.
            var Mark = operatTime.ToString("yyyy-MM-dd~hh:mm:ss~fff");
            // GetUni supplies the uni value copied into the defect's UniqueId; a null result ends
            // the call with a message and nothing written.
            var uniques = _qcVisitRepository.GetUni(SerialNO);
            if (uniques == null)
            {
                _unitOfWork.RollBackTran();
                return $"【序列号（{SerialNO}）】在 qc_visit中没有扣留记录";
            }

            _unitOfWork.BeginTran();
            try
            {
                // Only one defect is built: process code N55 and description FQC are fixed,
                // defect_type_id comes from badcode, and the operator's text BadDes goes to
                // remark.
                List<defects> defectsList = new List<defects>(); //不良记录

                defectsList.Add(new defects { 
                    serial_nbr = SerialNO, 
                    wks_id = wksId, 
                    create_date = DateTime.Now, 
                    defect_type_id = badcode,
                    Operator = Operator, 
                    process_code = "N55", 
                    process_code_desc = "FQC", 
                    defect_cell_qty = 0, 
                    remark = BadDes, 
                    Mark = Mark,
                    UniqueId = uniques.uni, 
                });
                // A false result from ListAdd rolls back and returns one failure text, while an
                // exception takes the catch path with a different text.
                if (!_iDefectRepository.ListAdd(defectsList))
                {
                    _unitOfWork.RollBackTran();
                    return "保存失败";
                }
                _unitOfWork.CommitTran();
            }
            catch (Exception)
            {
                _unitOfWork.RollBackTran();
                return "保存失败！！";
            }

            return "";
        }

        /// <summary>
        /// serialnbrs is expected in the form S1','S2, without outer quotes, because the query
        /// wraps it in ('...'); only assembly_status rows with a null pallet_nbr are returned.
        /// </summary>
        public List<object> getSerialListByNbrs(string serialnbrs)
        {
            // The derived table numbers each serial's defects by aiid descending and keeps rn = 1,
            // so only the defect with the highest aiid supplies the remark, and serials with no
            // defect get an empty remark through isnull. Part, lot and supplier are blank
            // constants and serial_requirement is 0.00, which gives the same column set that
            // getSerialListByBatchNo fills from trace data.
            string sql = @"SELECT c.serial_nbr,c.workorder,c.serial_status,isnull(e.descriptions,'') as status,c.exterior_grade,c.el_grade,c.final_grade as final_grade,'' as part_nbr,'' as lot_nbr,'' as supplier_code
            ,0.00 as serial_requirement,'' as uom,isnull(d.descriptions,'') as descriptions
            ,isnull(f.remark, '') as remark
              FROM  mes_main.dbo.assembly_status c
              left join [mes_main].[dbo].[df_processes] d
              on c.process_code = d.process_code
              left join [mes_main].[dbo].[df_serial_status] e
              on e.serial_status = c.serial_status
              left join (SELECT serial_nbr, remark, ROW_NUMBER() OVER (PARTITION BY serial_nbr ORDER BY aiid DESC) as rn FROM [mes_main].[dbo].[defects]) f
              on c.serial_nbr = f.serial_nbr AND f.rn = 1
              where c.pallet_nbr is null and c.serial_nbr in ('"+ EscapeSqlList(serialnbrs) + @"')";
            var listData = _configDefectGroupRepository.GetBySQL(sql);

            return listData;
        }

        /// <summary>
        /// Same as getSerialListByNbrs without the defects join and remark column, so each matching
        /// unpacked serial appears once with status and process descriptions only.
        /// </summary>
        public List<object> getSerialwksByNbrs(string serialnbrs)
        {
            string sql = @"SELECT c.serial_nbr,c.workorder,c.serial_status,isnull(e.descriptions,'') as status,c.exterior_grade,c.el_grade,c.final_grade as final_grade,'' as part_nbr,'' as lot_nbr,'' as supplier_code
            ,0.00 as serial_requirement,'' as uom,isnull(d.descriptions,'') as descriptions
              FROM  mes_main.dbo.assembly_status c
              left join [mes_main].[dbo].[df_processes] d
              on c.process_code = d.process_code
              left join [mes_main].[dbo].[df_serial_status] e
              on e.serial_status = c.serial_status
              where c.pallet_nbr is null and c.serial_nbr in ('" + EscapeSqlList(serialnbrs) + @"')";
            var listData = _configDefectGroupRepository.GetBySQL(sql);

            return listData;
        }

        /// <summary>
        /// Lists the serials built with components from one material lot through
        /// trace_componnet_lot, adding the lot's requirement and unit from pack_material_lot and
        /// the remark of the latest defect.
        /// </summary>
        public List<object> getSerialListByBatchNo(string BatchNo)
        {
            // assembly_status is joined on both the serial and the pack lot's workorder, and the
            // pallet_nbr IS NULL test sits in WHERE on that outer-joined table, so trace rows with
            // no matching assembly_status row also pass and come back with null status columns.
            // Here remark is not wrapped in isnull and may be null. Quotes in BatchNo are doubled,
            // and a null BatchNo concatenates as empty, so the query then looks for lot_nbr = ''.
            string sql = @"SELECT a.serial_nbr,c.workorder,c.serial_status,isnull(e.descriptions,'') as status,c.exterior_grade,c.el_grade,c.final_grade as final_grade,a.part_nbr,a.lot_nbr,a.supplier_code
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
                          where c.pallet_nbr is null and a.lot_nbr = '" + BatchNo?.Replace("'", "''") + "'";
            var listData = _configDefectGroupRepository.GetBySQL(sql);

            return listData;
        }

        /// <summary>
        /// Splits the pre-joined list on the ',' separator, doubles each single quote inside every
        /// item, and joins the items again, so S1','O'K becomes S1','O''K. Null returns null, which
        /// the callers' concatenation turns into an empty string, giving IN ('').
        /// </summary>
        private static string EscapeSqlList(string values)
        {
            if (values == null)
            {
                return null;
            }
            return string.Join("','", values.Split(new[] { "','" }, StringSplitOptions.None).Select(v => v.Replace("'", "''")));
        }


        /// <summary>
        /// Puts a set of good, unpacked serials on hold in one transaction and records for each a
        /// qc_visit row of type H and a defects row that share a new GUID.
        /// </summary>
        public string BatchHold(BatchHoldModel model, string user)
        {
            string error = "";
            // Validation and the empty-list check run before any transaction begins, so their
            // early returns need no rollback; only the first validator error is reported.
            ValidationResult validator = new BatchHoldModelValidator().Validate(model);
            if (!validator.IsValid)
            {
                return validator.Errors[0].ErrorMessage;
            }
            if (!model.SerialNbrList.Any())
            {
                return Lang.KH2(130846, "请选择需要扣留的组件");
            }

            // Each requested serial must have status G and an empty pallet_nbr, and the check
            // compares counts only: with three serials requested and one already on a pallet, two
            // rows come back and the whole batch is refused.
            List<assembly_status> serialList = _assemblyStatusRepository.QueryList(it => model.SerialNbrList.Contains(it.serial_nbr) && it.serial_status == "G" && string.IsNullOrEmpty(it.pallet_nbr));
            if (serialList.Count != model.SerialNbrList.Count)
            {
                return Lang.KH2(131076, "存在已包或者状态不为Good的组件，无法批次扣留");
            }
            try
            {
                _unitOfWork.BeginTran();
                // The status of the whole list is switched to H in one call before any visit or
                // defect row is written, and a later failure rolls this update back with the rest.
                if (!_assemblyStatusRepository.UpdateStatusBatch(model.SerialNbrList, "H"))
                {
                    _unitOfWork.RollBackTran();
                    return Lang.KH2(131077, "组件状态更新失败，请联系管理员");
                }
                foreach (var item in serialList)
                {
                    //保存uni，因为之后qc_visit需要引用
                    var uni = System.Guid.NewGuid().ToString();
                    // item holds the row as read by the query above, which required G, so the H
                    // visit records the status the serial had when it was held.
                    qc_visit qc = new qc_visit()
                    {
                        serial_nbr = item.serial_nbr,
                        schedule_nbr = item.workorder,
                        serial_status = item.serial_status,
                        create_date = DateTime.Now,
                        visit_type = "H",
                        Operator = user,
                        wks_id = "BatchHold",
                        UniqueId = uni
                    };
                    if (!_qcVisitRepository.AddSingleBool(qc))
                    {
                        _unitOfWork.RollBackTran();
                        return Lang.KH2(131078, $"【序列号（{item.serial_nbr}）】qc插入失败，请联系管理员", item.serial_nbr);
                    }
                    // defect_type_id 555 and process code BatchHold are fixed for batch holds, the
                    // hold reason goes to remark, and UniqueId reuses uni so that the defect
                    // matches the H visit.
                    defects df = new defects
                    {
                        serial_nbr = item.serial_nbr,
                        wks_id = "BatchHold",
                        create_date = DateTime.Now,
                        defect_type_id = 555,
                        remark = model.HoldReason,
                        Operator = user,
                        process_code = "BatchHold",
                        process_code_desc = "批次扣留",
                        defect_cell_qty = 0,
                        UniqueId = uni
                    };
                    if (!_defectRepository.AddSingleBool(df))
                    {
                        _unitOfWork.RollBackTran();
                        return Lang.KH2(131079, $"【序列号（{item.serial_nbr}）】defect插入失败，请联系管理员", item.serial_nbr);
                    }
                }

                // The commit happens once after the loop, so a failure on any serial leaves no
                // status change, visit or defect from this call.
                _unitOfWork.CommitTran();
            }
            catch (Exception ex)
            {
                // Exceptions are logged with their message and stack trace and turned into a
                // generic failure text instead of propagating.
                _unitOfWork.RollBackTran();
                _logger.LogError(ex.Message + "--" + ex.StackTrace);
                error = Lang.KH2(130854, "批次扣留失败");
            }
            return error;
        }


        /// <summary>
        /// Returns held (H) or R serials that are unpacked to G in one transaction, recomputing
        /// grades, checking who may release each hold, and adding an RL visit tied to the hold's
        /// GUID.
        /// </summary>
        public string BatchRelease(BatchReleaseModel model, string user)
        {
            string error = "";
            // An empty list is refused before any query or transaction.
            if (!model.SerialNbrList.Any())
            {
                return Lang.KH2(131080, "请选择需要释放的组件");
            }

            // Uses the same count comparison as BatchHold, but accepts serials in H or R.
            List<assembly_status> serialList = _assemblyStatusRepository.QueryList(it => model.SerialNbrList.Contains(it.serial_nbr) && (it.serial_status == "H" || it.serial_status == "R") && string.IsNullOrEmpty(it.pallet_nbr));
            if (serialList.Count != model.SerialNbrList.Count)
            {
                return Lang.KH2(131081, "存在已包或者状态不为扣留（H）/已返（R）的组件，无法批次释放");
            }
            // The caller's role is read once; when GetuserRole returns true for the caller, the
            // per-serial check on the hold's operator is skipped.
            bool isSuper = _userSettingService.GetuserRole(user);

            _unitOfWork.BeginTran();
            try
            {
                foreach (var item in serialList)
                {
                    // An empty stored exterior grade stops the whole batch, since it is the
                    // fallback for exGrade and is kept as original_exterior_grade.
                    if (string.IsNullOrEmpty(item.exterior_grade))
                    {
                        _unitOfWork.RollBackTran();
                        return Lang.KH2(131082, $"【序列号（{item.serial_nbr}）】初始外观等级为空，请联系管理员", item.serial_nbr);
                    }
                    // exGrade is the model's value when given, else the stored one; elGrade stays
                    // empty when the serial has no stored el_grade, whatever the model says, and
                    // otherwise prefers the model's value. For example, stored A and B with an
                    // empty model ExGrade and a model ElGrade of C give exGrade A and elGrade C.
                    string exGrade = string.IsNullOrEmpty(model.ExGrade) ? item.exterior_grade : model.ExGrade;
                    string elGrade = string.IsNullOrEmpty(item.el_grade) ? "" : (string.IsNullOrEmpty(model.ElGrade) ? item.el_grade : model.ElGrade);
                    // Without an el grade the final grade is the exterior grade; with one it comes
                    // from config_final_grade for the work order's customer and that pair (A and C
                    // in the example), and a missing work order or mapping stops the batch.
                    string finalGrade = exGrade;
                    if (!string.IsNullOrEmpty(elGrade))
                    {
                        wo_mfg woData = _workOrderRepository.QuerySingle(it => it.workorder == item.workorder);
                        if (woData == null)
                        {
                            _unitOfWork.RollBackTran();
                            return Lang.KH2(131083, $"组件（{item.serial_nbr}）的工单不存在", item.serial_nbr);
                        }
                        var finalGradeData = _configFinalGradeRepository.QuerySingle(it => it.customer == woData.customer && it.exterior_grade == exGrade && it.el_grade == elGrade);
                        if (finalGradeData == null)
                        {
                            _unitOfWork.RollBackTran();
                            return Lang.KH2(131084, $"组件（{item.serial_nbr}）的最终等级不存在", item.serial_nbr);
                        }
                        finalGrade= finalGradeData.final_grade;
                    }
                    
                    // The newest H visit by create_date is the hold being released, and a serial
                    // without one stops the batch.
                    var visitInfo = _qcVisitRepository.QueryList(s => s.serial_nbr == item.serial_nbr && s.visit_type == "H").OrderByDescending(s => s.create_date).FirstOrDefault();
                    if (visitInfo == null)
                    {
                        _unitOfWork.RollBackTran();
                        return Lang.KH2(131085, $"【序列号（{item.serial_nbr}）】没有扣留记录", item.serial_nbr);
                    }
                    // A caller for whom GetuserRole returns false cannot release a hold whose
                    // operator gets true from it; holds made by other operators pass.
                    if (!isSuper)
                    {
                        if(_userSettingService.GetuserRole(visitInfo?.Operator))
                        {
                            _unitOfWork.RollBackTran();
                            return Lang.KH2(131086, $"您无法释放序列号（{item.serial_nbr}），您需要更高的操作权限", item.serial_nbr);
                        }
                    }                    
                    //如果为空则证明为旧数据，那么为其添加uni,更新到qc_visit,方便之后的插入，else则用之前的
                    string uni = visitInfo?.UniqueId;
                    if (string.IsNullOrEmpty(uni))
                    {
                        uni = Guid.NewGuid().ToString();
                        visitInfo.UniqueId = uni;
                        _qcVisitRepository.UpdateSingle(visitInfo);
                    }
                    //插入RL记录
                    qc_visit qc = new qc_visit()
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
                        UniqueId = uni
                    };
                    // The RL visit keeps the stored grades as originals and the model's raw
                    // ExGrade and ElGrade, which may be empty, while assembly_status receives the
                    // derived grades.
                    if (!_qcVisitRepository.AddSingleBool(qc))
                    {
                        _unitOfWork.RollBackTran();
                        return Lang.KH2(131087, $"【序列号（{item.serial_nbr}）】qc插入失败，请联系管理员", item.serial_nbr);
                    }
                    //更新addembly_status
                    if (!_assemblyStatusRepository.UpdateSerialStatus("G", item.serial_nbr, exGrade, elGrade, finalGrade))
                    {
                        // UpdateSerialStatus sets G together with the derived exGrade, elGrade and
                        // finalGrade, and a false result aborts the whole batch.
                        _unitOfWork.RollBackTran();
                        return Lang.KH2(131088, "组件状态更新异常，请联系管理员");
                    }
                }
                // As in BatchHold, a single commit after the loop makes the batch all-or-nothing;
                // early returns inside the try roll back on their own, and exceptions are logged
                // and mapped to a generic message.
                _unitOfWork.CommitTran();
            }
            catch (Exception ex)
            {
                _unitOfWork.RollBackTran();
                _logger.LogError(ex.Message + "--" + ex.StackTrace);
                error = Lang.KH2(130855, "批次释放失败");
            }
            return error;
        }

    }
}
