/*
 * Records a second quality judgement or a rework decision for a serial number, and also provides
 * small helpers for an info log, a pallet check and a nameplate check log. TwiceCheck and
 * TwiceCheckRework run the same read-only checks first. Those checks cover the validator, the
 * defect list, the serial, its work order, status "G", the workstation, its process, the
 * final-grade mapping and the known defect types. The first failed check returns its message
 * before any write happens. The writes then run inside one _unitOfWork transaction and are linked
 * by a shared GUID. An empty string means success, and any other string is the error shown to the
 * caller.
 */
using Apewer;
using FluentValidation;
using System;
using System.Collections.Generic;
using System.Linq;
using WebMes_L8.Application.Services.IService.IInspection;
using WebMes_L8.Domain.Validator;
using WebMes_L8.Domain.ViewModel;
using WebMes_L8.Infrastructure.Entity.L8;
using WebMes_L8.Infrastructure.Interfaces.IMaterial;
using WebMes_L8.Infrastructure.Interfaces.IProduce;
using WebMes_L8.Infrastructure.Interfaces.ISystem;
using WebMes_L8.Infrastructure.Interfaces.IWorkOrder;
using WebMes_L8.Infrastructure.unitOfWork;

namespace WebMes_L8.Application.Services.Service.Base
{
    public partial class FullInspectionService : IFullInspectionService
    {
        /// <summary>
        /// 复判
        /// </summary>
        public string TwiceCheck(InspectionTwiceCheckModel model)
        {
            // Only the first validation error is returned, so a caller with several problems sees
            // them one at a time.
            var validator = new TwiceCheckModelValidator();
            var validatorResult = validator.Validate(model);
            if (!validatorResult.IsValid)
            {
                return validatorResult.Errors[0].ErrorMessage;
            }
            //检查不良信息
            if (model.DefectDetail.Count == 0)
            {
                return Lang.KH2(130858L, "未检测到不良信息，无法进行复判");
            }
            var serialInfo = _assemblyStatusRepository.QuerySingle(x => x.serial_nbr == model.SerialNbr);
            if (serialInfo == null)
            {
                return Lang.KH2(130055L, "序列号：【{0}】不存在，请检查是否生码", model.SerialNbr);
            }
            //获取工单信息
            var woInfo = _workOrderRepository.QuerySingle(x => x.workorder == serialInfo.workorder);
            if (woInfo == null)
            {
                return Lang.KH2(130059L, "序列号：【{0}】对应的工单不存在，请检查是否生码", model.SerialNbr);
            }
            // A second judgement needs the serial to be in status "G", which the message calls
            // Good. So the qc_visit record written below always stores "G" as the status before
            // the change.
            if (serialInfo.serial_status != "G")
            {
                return Lang.KH2(130865L, "序列号：【{0}】状态不为Good，无法进行复判", model.SerialNbr);
            }

            var wksInfo = _configWorkStationRepository.QuerySingle(x => x.wks_id == model.WksId);
            if (wksInfo == null)
            {
                return Lang.KH2(130058L, "机台号：【{0}】不存在，请检查机台是否异常", model.WksId);
            }
            //获取站点信息
            var processInfo = _dfProcessRepository.QuerySingle(x => x.process_code == wksInfo.process_code);
            if (processInfo == null)
            {
                return Lang.KH2(130054L, "机台号：【{0}】对应的站点不存在，请检查机台号是否异常", model.WksId);
            }
            //最终等级匹配
            config_finalgrade finalGradeInfo = new config_finalgrade();
            if (!string.IsNullOrEmpty(serialInfo.el_grade) && !string.IsNullOrEmpty(model.ExGrade))
            {
                // The mapping is keyed by the work order's customer, the serial's current EL grade
                // and the requested exterior grade. For example, customer C with EL "A" and
                // exterior "B" must have a configured row, or the request fails here.
                finalGradeInfo = _configFinalGradeRepository.QuerySingle(x => x.customer == woInfo.customer && x.el_grade == serialInfo.el_grade && x.exterior_grade == model.ExGrade);
                if (finalGradeInfo == null)
                {
                    return Lang.KH2(130053L, "序列号：【{0}】最终等级匹配失败，请配置等级关系", model.SerialNbr);
                }
            }

            //不良检查
            List<DefectsDetail> defectsDetails = new List<DefectsDetail>();
            // Unknown defect type ids are dropped silently rather than rejected. Submitting ids 5
            // and 999, where only 5 is configured, records just defect 5.
            foreach (var item in model.DefectDetail)
            {
                var defect = _configDefectTypeRepository.QuerySingle(x => x.defect_type_id == Convert.ToInt32(item.DefectTypeId));
                if (defect != null)
                {
                    defectsDetails.Add(item);
                }
            }
            if (defectsDetails.Count == 0)
            {
                return Lang.KH2(131128L, "不良ID不存在，请检查录入的不良是否配置");
            }

            //写入品管
            _unitOfWork.BeginTran();
            try
            {
                // This one GUID is stamped on every qc_visit and defects row of this request, so
                // the rows written by one call can be grouped together.
                var guid = Guid.NewGuid().ToString();
                qc_visit qcModel = new qc_visit()
                {
                    serial_nbr = model.SerialNbr,
                    schedule_nbr = serialInfo.workorder,
                    serial_status = serialInfo.serial_status,
                    create_date = DateTime.Now,
                    visit_type = "H",
                    Operator = model.UserName,
                    wks_id = model.WksId,
                    UniqueId = guid
                };
                // Each insert failure is turned into an exception so that the catch block rolls
                // back the rows already written, instead of leaving some of them behind.
                var result = _qcVisitRepository.AddSingleBool(qcModel);
                if (!result)
                {
                    throw new Exception(Lang.KH2(130051L, "序列号：【{0}】品管记录写入失败", model.SerialNbr));
                }
                // With a new exterior grade, the serial keeps status "G" and an extra "RL" record
                // stores the old and new grades. Without one, the serial's status is switched to
                // "H" instead.
                if (!string.IsNullOrEmpty(model.ExGrade))
                {
                    //写入复判后外观等级
                    qc_visit exterModel = new qc_visit()
                    {
                        serial_nbr = model.SerialNbr,
                        schedule_nbr = serialInfo.workorder,
                        serial_status = "H",
                        create_date = DateTime.Now,
                        visit_type = "RL",
                        Operator = model.UserName,
                        wks_id = model.WksId,
                        UniqueId = guid,
                        original_exterior_grade = serialInfo.exterior_grade,
                        exterior_grade = model.ExGrade,
                        original_el_grade = serialInfo.el_grade,
                        el_grade = _assemblyStatusRepository.GetAssemblyStatusBySerialNal(model.SerialNbr).FirstOrDefault().el_grade
                    };
                    result = _qcVisitRepository.AddSingleBool(exterModel);
                    if (!result)
                    {
                        throw new Exception(Lang.KH2(130051L, "序列号：【{0}】品管记录写入失败", model.SerialNbr));
                    }
                    serialInfo.exterior_grade = model.ExGrade;
                }
                else
                {
                    serialInfo.serial_status = "H";
                }

                //插入不良
                foreach (var item in defectsDetails)
                {
                    var defect = new defects()
                    {
                        serial_nbr = model.SerialNbr,
                        wks_id = model.WksId,
                        create_date = DateTime.Now,
                        defect_type_id = Convert.ToInt32(item.DefectTypeId),
                        defect_position = item.DefectPosition,
                        defect_cell_qty = item.DefectPosition.IsNull() ? 0 : item.DefectPosition.Split(',').Count(),
                        remark = item.Remark,
                        Operator = model.UserName,
                        process_code = wksInfo.process_code,
                        process_code_desc = processInfo.descriptions,
                        UniqueId = guid
                    };
                    result = _iDefectRepository.AddSingleBool(defect);
                    if (!result)
                    {
                        throw new Exception(Lang.KH2(130051L, "序列号：【{0}】品管记录写入失败", model.SerialNbr));
                    }
                }
                // Without an EL grade, the final grade is simply the exterior grade sent by the
                // caller, which may be empty. With an EL grade, the matched mapping's final grade
                // is used only when one was found and is non-empty. Otherwise the old final grade
                // is kept.
                if (string.IsNullOrEmpty(serialInfo.el_grade))
                {
                    serialInfo.final_grade = model.ExGrade;
                }
                else if (!string.IsNullOrEmpty(finalGradeInfo?.final_grade))
                {
                    serialInfo.final_grade = finalGradeInfo?.final_grade;
                }
                // This single update saves every change made to serialInfo above, including
                // status, exterior grade and final grade. A false result rolls back the whole
                // request.
                var assemblyResult = _assemblyStatusRepository.UpdateSingle(serialInfo);
                if (!assemblyResult)
                {
                    throw new Exception(Lang.KH2(130052L, "序列号：【{0}】最终等级更新失败", model.SerialNbr));
                }
                _unitOfWork.CommitTran();
                return "";
            }
            catch (Exception ex)
            {
                // Any exception, including ones raised by the repositories, is rolled back, logged
                // under "TwiceCheck" and returned as the message, so callers never see it thrown.
                _unitOfWork.RollBackTran();
                Logger.Write("TwiceCheck", ex.Message);
                return ex.Message;
            }
        }

        /// <summary>
        /// 返修
        /// </summary>
        public string TwiceCheckRework(InspectionTwiceCheckModel model)
        {
            // The checks up to the defect type lookup match TwiceCheck, except for the message ids
            // used when the defect list is empty or has only unknown types.
            var validator = new TwiceCheckModelValidator();
            var validatorResult = validator.Validate(model);
            if (!validatorResult.IsValid)
            {
                return validatorResult.Errors[0].ErrorMessage;
            }
            //检查不良信息
            if (model.DefectDetail.Count == 0)
            {
                return Lang.KH2(131129L, "未检测到不良信息，无法进行返工");
            }
            var serialInfo = _assemblyStatusRepository.QuerySingle(x => x.serial_nbr == model.SerialNbr);
            if (serialInfo == null)
            {
                return Lang.KH2(130055L, "序列号：【{0}】不存在，请检查是否生码", model.SerialNbr);
            }
            //获取工单信息
            var woInfo = _workOrderRepository.QuerySingle(x => x.workorder == serialInfo.workorder);
            if (woInfo == null)
            {
                return Lang.KH2(130059L, "序列号：【{0}】对应的工单不存在，请检查是否生码", model.SerialNbr);
            }
            if (serialInfo.serial_status != "G")
            {
                return Lang.KH2(130057L, "序列号：【{0}】状态不为Good，无法进行返工", model.SerialNbr);
            }

            var wksInfo = _configWorkStationRepository.QuerySingle(x => x.wks_id == model.WksId);
            if (wksInfo == null)
            {
                return Lang.KH2(130058L, "机台号：【{0}】不存在，请检查机台是否异常", model.WksId);
            }
            //获取站点信息
            var processInfo = _dfProcessRepository.QuerySingle(x => x.process_code == wksInfo.process_code);
            if (processInfo == null)
            {
                return Lang.KH2(130054L, "机台号：【{0}】对应的站点不存在，请检查机台号是否异常", model.WksId);
            }
            //最终等级匹配
            config_finalgrade finalGradeInfo = new config_finalgrade();
            if (!string.IsNullOrEmpty(serialInfo.el_grade) && !string.IsNullOrEmpty(model.ExGrade))
            {
                finalGradeInfo = _configFinalGradeRepository.QuerySingle(x => x.customer == woInfo.customer && x.el_grade == serialInfo.el_grade && x.exterior_grade == model.ExGrade);
                if (finalGradeInfo == null)
                {
                    return Lang.KH2(130053L, "序列号：【{0}】最终等级匹配失败，请配置等级关系", model.SerialNbr);
                }
            }

            //不良检查
            List<DefectsDetail> defectsDetails = new List<DefectsDetail>();
            foreach (var item in model.DefectDetail)
            {
                var defect = _configDefectTypeRepository.QuerySingle(x => x.defect_type_id == Convert.ToInt32(item.DefectTypeId));
                if (defect != null)
                {
                    defectsDetails.Add(item);
                }
            }
            if (defectsDetails.Count == 0)
            {
                return Lang.KH2(130866L, "不良ID不存在，请检查录入的不良是否配置");
            }
            //检查组件返工
            if (serialInfo.process_code == "N50")
            {
                var workOrderInfoModel = _workOrderInfoRepository.QuerySingle(x => x.workorder == serialInfo.workorder);
                string processGroupId = workOrderInfoModel.ProcessGroupId;

                // The id is compared as a string because the work order info stores ProcessGroupId
                // as text while process_group_id is converted with ToString.
                var n50 = _cfgProcessRepository.QuerySingle(x => x.process_group_id.ToString() == processGroupId && x.process_code == "N50");
                if (n50 == null || n50.process_idx == null)
                {
                    return Lang.KH2(130860L, "组件流程获取失败，返工失败");
                }
            }

            //写入品管
            _unitOfWork.BeginTran();
            try
            {
                var guid = Guid.NewGuid().ToString();
                // Two visit records are written. The "PENDING" one stores the serial's current
                // status "G", and the "RW" one stores status "P" together with the original and
                // requested exterior grades.
                qc_visit qcPendingModel = new qc_visit()
                {
                    serial_nbr = model.SerialNbr,
                    schedule_nbr = serialInfo.workorder,
                    serial_status = serialInfo.serial_status,
                    create_date = DateTime.Now,
                    visit_type = "PENDING",
                    Operator = model.UserName,
                    wks_id = model.WksId,
                    UniqueId = guid
                };
                var result = _qcVisitRepository.AddSingleBool(qcPendingModel);
                if (!result)
                {
                    // This first failure message is built by string concatenation, while the later
                    // ones go through Lang.KH2.
                    throw new Exception("序列号：" + model.SerialNbr + " 品管记录写入失败");
                }
                qc_visit qcModel = new qc_visit()
                {
                    serial_nbr = model.SerialNbr,
                    schedule_nbr = serialInfo.workorder,
                    serial_status = "P",
                    create_date = DateTime.Now,
                    visit_type = "RW",
                    Operator = model.UserName,
                    wks_id = model.WksId,
                    UniqueId = guid,
                    original_exterior_grade = serialInfo.exterior_grade,
                    exterior_grade = model.ExGrade,
                    el_grade = serialInfo.el_grade
                };
                result = _qcVisitRepository.AddSingleBool(qcModel);
                if (!result)
                {
                    throw new Exception(Lang.KH2(130051L, "序列号：{model.SerialNbr} 品管记录写入失败", model.SerialNbr));
                }
                //插入不良
                foreach (var item in defectsDetails)
                {
                    // The defect rows are built exactly as in TwiceCheck, including the
                    // comma-based cell count and the shared GUID.
                    var defect = new defects()
                    {
                        serial_nbr = model.SerialNbr,
                        wks_id = model.WksId,
                        create_date = DateTime.Now,
                        defect_type_id = Convert.ToInt32(item.DefectTypeId),
                        defect_position = item.DefectPosition,
                        defect_cell_qty = item.DefectPosition.IsNull() ? 0 : item.DefectPosition.Split(',').Count(),
                        remark = item.Remark,
                        Operator = model.UserName,
                        process_code = wksInfo.process_code,
                        process_code_desc = processInfo.descriptions,
                        UniqueId = guid
                    };
                    result = _iDefectRepository.AddSingleBool(defect);
                    if (!result)
                    {
                        throw new Exception(Lang.KH2(130051L, "序列号：{model.SerialNbr} 品管记录写入失败", model.SerialNbr));
                    }
                }

                // Unlike TwiceCheck, the assembly status row is updated only when a new exterior
                // grade is given, and its serial_status is never changed here. Without a grade,
                // the rework only adds qc_visit and defects rows.
                if (!string.IsNullOrEmpty(model.ExGrade))
                {
                    serialInfo.exterior_grade = model.ExGrade;
                    if (string.IsNullOrEmpty(serialInfo.el_grade))
                    {
                        // The final grade follows the same rule as in TwiceCheck. It uses the
                        // exterior grade when there is no EL grade, and otherwise the matched
                        // mapping's non-empty final grade.
                        serialInfo.final_grade = model.ExGrade;
                    }
                    else if (!string.IsNullOrEmpty(finalGradeInfo?.final_grade))
                    {
                        serialInfo.final_grade = finalGradeInfo?.final_grade;
                    }
                    var assemblyResult = _assemblyStatusRepository.UpdateSingle(serialInfo);
                    if (!assemblyResult)
                    {
                        throw new Exception(Lang.KH2(130052L, "序列号：【{0}】最终等级更新失败", model.SerialNbr));
                    }
                }
                _unitOfWork.CommitTran();
                return "";
            }
            catch (Exception ex)
            {
                // Failures are rolled back and logged under "TwiceCheckRework". The message is
                // then returned to the caller instead of being thrown.
                _unitOfWork.RollBackTran();
                Logger.Write("TwiceCheckRework", ex.Message);
                return ex.Message;
            }
        }

        /// <summary>
        /// Inserts or overwrites one InfoLogN60 row per serial number, keyed by sn, with no
        /// transaction and no return value. A call with an empty sn, empty info or an unknown
        /// serial is ignored silently.
        /// </summary>
        public void InfoLog(string sn, string info)
        {
            if (sn.IsEmpty())
            {
                return;
            }
            if (info.IsEmpty())
            {
                return;
            }
            if (_assemblyStatusRepository.QuerySingle(x => x.serial_nbr == sn) == null)
            {
                return;
            }
            // Only the most recent info is kept. A second call for the same serial replaces the
            // text and refreshes lastUpdateTime instead of adding a row.
            var res = _infoLogN60Repository.QuerySingle(x => x.sn == sn);
            if (res == null)
            {
                var infoLog = new InfoLogN60()
                {
                    sn = sn,
                    info = info,
                    lastUpdateTime = DateTime.Now
                };
                _infoLogN60Repository.AddSingle(infoLog);
                return;
            }
            res.info = info;
            res.lastUpdateTime = DateTime.Now;
            _infoLogN60Repository.UpdateSingle(res);
        }

        /// <summary>
        /// Returns true only when the serial exists and its pallet_nbr is non-null. An unknown
        /// serial and an unpalleted serial both give false.
        /// </summary>
        public bool SerialIsPAllet(string serialNo)
        {
            var serialInfo = _assemblyStatusRepository.QuerySingle(x => x.serial_nbr == serialNo);

            return serialInfo != null && serialInfo.pallet_nbr != null;
        }

        /// <summary>
        /// Passes the nameplate check log straight to the assembly status repository's Insert with
        /// false as its second argument, and returns that call's string result unchanged.
        /// </summary>
        public string insertnpcodechecklog(nameplatecodecheck_log model)
        {
            return _assemblyStatusRepository.Insert(model, false);
        }
    }
}
