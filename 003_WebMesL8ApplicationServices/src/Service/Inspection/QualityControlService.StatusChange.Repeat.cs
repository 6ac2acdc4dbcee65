/*
 * Records quality-control events for a solar module identified by serial number and changes its
 * status. Each method returns an empty string on success or a message on failure. Every method
 * trims and upper-cases the serial, loads the assembly status row and refuses modules that already
 * have a pallet number. Writes run inside a unit-of-work transaction: a qc_visit row is added
 * first, then defects or a status update, and any failed step rolls back before returning. Scrap
 * and release reuse the uni of an earlier hold record as the visit's UniqueId, and restore reuses
 * that of a scrap record, so the events of one case share an id, while GetElPath only reads EL
 * test rows.
 */
using FluentValidation;
using Microsoft.CSharp.RuntimeBinder;
using Microsoft.Extensions.Logging;
using System;
using System.Collections.Generic;
using WebMes_L8.Domain.ViewModel;
using WebMes_L8.Domain.Validator;
using System.Linq;
using System.Linq.Expressions;
using WebMes_L8.Application.Services.IService.IInspection;
using WebMes_L8.Application.Services.IService.IUser;
using WebMes_L8.Domain.BasicClass;
using WebMes_L8.Domain.Factory;
using WebMes_L8.Infrastructure.Entity.L8;
using WebMes_L8.Infrastructure.Interfaces.IProduce;
using WebMes_L8.Infrastructure.Interfaces.ISystem;
using WebMes_L8.Infrastructure.Interfaces.IWorkOrder;
using WebMes_L8.Infrastructure.unitOfWork;

namespace WebMes_L8.Application.Services.Service.Inspection
{
    public partial class QualityControlService : IQualityControlService
    {
        /// <summary>
        /// 装返
        /// </summary>
        /// <param name="model"></param>
        /// <param name="user"></param>
        /// <returns></returns>
        public string DoZF(AddZFModel model, string user)
        {
            // res stays empty unless the catch block sets a failure text, so an empty return means
            // the visit and all defects were committed.
            var res = "";
            var paramss = model.paramss;
            var defectsList = model.defects;
            if (string.IsNullOrEmpty(paramss.serialNber))
                return "请输入序列号";

            // Trimming and upper-casing lets input such as " ab12 " match the stored serial_nbr
            // "AB12".
            string serialCode = paramss.serialNber.Trim().ToUpper();

            var assemblyData = _assemblyStatusRepository.QuerySingle(it => it.serial_nbr == serialCode);
            if (assemblyData == null)
                return "组件（" + serialCode + "）不存在";
            // A non-empty pallet_nbr blocks the record, so packed modules never get a rework
            // entry.
            if (!string.IsNullOrEmpty(assemblyData.pallet_nbr))
                return "组件（" + serialCode + "）已包装，无法记录装返";
            List<defects> defectlist = new List<defects>();
            // The visit copies the module's current serial_status and this method never updates
            // the assembly row. Its new Guid is the key that ties the defect rows below to this
            // visit.
            var visit = new qc_visit
            {
                serial_nbr = serialCode,
                schedule_nbr = assemblyData.workorder,
                serial_status = assemblyData.serial_status,
                create_date = DateTime.Now,
                visit_type = "Record",
                Operator = user,
                wks_id = "ZF",
                UniqueId = Guid.NewGuid().ToString(),
                Mark = paramss.remark
            };
            // The null-conditional makes a null defects list behave like an empty one, so a visit
            // with no defects is still recorded.
            if (defectsList?.Count() > 0)
            {
                foreach (var item in defectsList)
                {
                    // Convert.ToInt32 runs before the try block, so a defectTypeId that cannot be
                    // converted throws out of this method instead of producing the failure text.
                    // The supplier code comes from paramss and is shared by all rows, while
                    // junction box position and process model come from each item.
                    defects data = new defects
                    {
                        serial_nbr = serialCode,
                        wks_id = "ZF",
                        create_date = DateTime.Now,
                        defect_type_id = Convert.ToInt32(item.defectTypeId),
                        remark = "",
                        defect_position = "",
                        according_std = "",
                        Operator = user,
                        process_code = "",
                        process_code_desc = "",
                        defect_cell_qty = 0,
                        UniqueId = visit.UniqueId,
                        jbox_position = item.jboxposition,
                        jbox_supplier = paramss.supplierCode,
                        process_model = item.processmodel,
                    };
                    defectlist.Add(data);
                }
            }
            try
            {
                // Visit and defects share one transaction, so a failed defect insert leaves no
                // visit without its defects.
                _unitOfWork.BeginTran();
                if (!_qcVisitRepository.AddSingleBool(visit))
                {
                    _unitOfWork.RollBackTran();
                    return "装返新增异常，请联系管理员";
                }
                if (defectlist?.Count() > 0)
                {
                    // This exception is caught below, which rolls back the visit. The caller gets
                    // only the generic failure text, and the Lang.KH2 message reaches the log.
                    if (!_defectRepository.AddList(defectlist))
                        throw new Exception(Lang.KH2(130063L, "序列号：【{0}】不良记录写入失败", new string[] { serialCode }));
                }
                _unitOfWork.CommitTran();

            }
            catch (Exception e)
            {
                _unitOfWork.RollBackTran();
                _logger.LogError(e.Message + "--" + e.StackTrace);
                // The caller sees this fixed text, and the exception detail is only logged.
                res = "装返记录失败";
            }

            return res;
        }
        /// <summary>
        /// 待返
        /// </summary>
        /// <param name="serialNbr"></param>
        /// <param name="user"></param>
        /// <returns></returns>
        public string DoPending(string serialNbr, string user)
        {
            // An empty result signals success, the same convention as DoZF.
            var res = "";
            if (string.IsNullOrEmpty(serialNbr))
                return "请输入序列号";

            string serialCode = serialNbr.Trim().ToUpper();

            var assemblyData = _assemblyStatusRepository.QuerySingle(it => it.serial_nbr == serialCode);
            if (assemblyData == null)
                return "组件（" + serialCode + "）不存在";
            // Only status "H" may move to pending; the message identifies that status as held.
            if (assemblyData.serial_status != "H")
                return "组件（" + serialCode + "）状态不是扣留，无法改变状态为待返";
            if (!string.IsNullOrEmpty(assemblyData.pallet_nbr))
                return "组件（" + serialCode + "）已包装，无法改变状态为待返";
            try
            {
                // The transaction starts after all read-only checks, so the early returns above
                // need no rollback.
                _unitOfWork.BeginTran();
             
                //新增qc事件
                var visit = new qc_visit
                {
                    serial_nbr = serialCode,
                    schedule_nbr = assemblyData.workorder,
                    serial_status = assemblyData.serial_status,
                    create_date = DateTime.Now,
                    visit_type = "PENDING",
                    Operator = user,
                    wks_id = "QC",
                    UniqueId = Guid.NewGuid().ToString(),
                    Mark = "品质管控待返：QualityControl 249"
                };
                // The visit records the status before the change, normally "H", and the assembly
                // row is then set to "P". Both writes must succeed or both are rolled back.
                if (!_qcVisitRepository.AddSingleBool(visit))
                {
                    _unitOfWork.RollBackTran();
                    return "qc新增异常，请联系管理员";
                }
                //修改组件状态
                if (!_assemblyStatusRepository.UpdateSerialStatus("P", serialCode))
                {
                    _unitOfWork.RollBackTran();
                    return "组件状态更新异常，请联系管理员";
                }
                _unitOfWork.CommitTran();

            }
            catch (Exception e)
            {
                _unitOfWork.RollBackTran();
                _logger.LogError(e.Message + "--" + e.StackTrace);
                // Any exception in the transaction, including one from the status update, ends
                // here with a rollback and this text.
                res = "改变状态为待返失败";
            }

            return res;
        }
        /// <summary>
        /// 报废
        /// </summary>
        /// <param name="serialNbr"></param>
        /// <param name="user"></param>
        /// <returns></returns>
        public string DoScrap(string serialNbr, string user)
        {
            var res = "";
            if (string.IsNullOrEmpty(serialNbr))
                return "请输入序列号";

            string serialCode = serialNbr.Trim().ToUpper();
            
            // Unlike DoPending, scrapping does not check serial_status here. The hold record
            // looked up below is the gate instead.
            var assemblyData = _assemblyStatusRepository.QuerySingle(it => it.serial_nbr == serialCode);
            if (assemblyData == null)
                return "组件（" + serialCode + "）不存在";
            if (!string.IsNullOrEmpty(assemblyData.pallet_nbr))
                return "组件（" + serialCode + "）已包装，无法报废";
            try
            {
                _unitOfWork.BeginTran();
                //若无扣留动作则不能报废
                var qcVisitData = _qcVisitRepository.GetUni(serialCode);
                if (qcVisitData == null)
                {
                    _unitOfWork.RollBackTran();
                    return "报废组件时未找到对应不良扣留记录";
                }

                //新增qc事件
                var visit = new qc_visit
                {
                    serial_nbr = serialCode,
                    schedule_nbr = assemblyData.workorder,
                    serial_status = assemblyData.serial_status,
                    create_date = DateTime.Now,
                    visit_type = "S",
                    Operator = user,
                    wks_id = "QC",
                    UniqueId = qcVisitData.uni//绑定扣留uni
                };
                // The visit's UniqueId is the hold's uni, which links this scrap to the hold it
                // ends.
                if (!_qcVisitRepository.AddSingleBool(visit))
                {
                    _unitOfWork.RollBackTran();
                    return "qc新增异常，请联系管理员";
                }
                //修改组件状态
                if (!_assemblyStatusRepository.UpdateSerialStatus("S", serialCode))
                {
                    _unitOfWork.RollBackTran();
                    return "组件状态更新异常，请联系管理员";
                }
                // Status "S" is the value DoRelease later refuses to release.
                _unitOfWork.CommitTran();

            }
            catch (Exception e)
            {
                _unitOfWork.RollBackTran();
                _logger.LogError(e.Message + "--" + e.StackTrace);
                res = "报废失败";
            }

            return res;
        }
        /// <summary>
        /// 报废恢复
        /// </summary>
        /// <param name="serialNbr"></param>
        /// <param name="user"></param>
        /// <returns></returns>
        public string DoRestore(string serialNbr, string user)
        {
            var res = "";
            if (string.IsNullOrEmpty(serialNbr))
                return "请输入序列号";

            string serialCode = serialNbr.Trim().ToUpper();

            // Restore does not check serial_status either. It depends only on finding a scrap
            // record through GetUniBF.
            var assemblyData = _assemblyStatusRepository.QuerySingle(it => it.serial_nbr == serialCode);
            if (assemblyData == null)
                return "组件（" + serialCode + "）不存在";
            if (!string.IsNullOrEmpty(assemblyData.pallet_nbr))
                return "组件（" + serialCode + "）已包装，无法恢复";
            try
            {
                _unitOfWork.BeginTran();
                //若无报废动作则不能恢复
                var qcVisitData = _qcVisitRepository.GetUniBF(serialCode);
                if (qcVisitData == null)
                {
                    _unitOfWork.RollBackTran();
                    return "恢复组件时未找到对应的报废记录";
                }

                //新增qc事件
                var visit = new qc_visit
                {
                    serial_nbr = serialCode,
                    schedule_nbr = assemblyData.workorder,
                    serial_status = assemblyData.serial_status,
                    create_date = DateTime.Now,
                    visit_type = "RL",
                    Operator = user,
                    wks_id = "QC",
                    UniqueId = qcVisitData.uni//绑定报废uni
                };
                // After the visit is stored, the status becomes "G", the value DoRelease treats as
                // normal and will not release.
                if (!_qcVisitRepository.AddSingleBool(visit))
                {
                    _unitOfWork.RollBackTran();
                    return "qc新增异常，请联系管理员";
                }
                //修改组件状态
                if (!_assemblyStatusRepository.UpdateSerialStatus("G", serialCode))
                {
                    _unitOfWork.RollBackTran();
                    return "组件状态更新异常，请联系管理员";
                }
                _unitOfWork.CommitTran();

            }
            catch (Exception e)
            {
                _unitOfWork.RollBackTran();
                _logger.LogError(e.Message + "--" + e.StackTrace);
                res = "报废恢复失败";
            }

            return res;
        }
        /// <summary>
        /// 释放
        /// </summary>
        /// <param name="model"></param>
        /// <param name="user"></param>
        /// <returns></returns>
        public string DoRelease(QualityReleaseModel model, string user)
        {
            var res = "";
            // All validator rules run, but only the first error message is returned to the caller.
            QualityReleaseModelValidator validator = new QualityReleaseModelValidator();
            var results = validator.Validate(model);
            if (!results.IsValid)
                return results.Errors[0].ErrorMessage;


            string serialCode = model.SerialNbr.Trim().ToUpper();
            var asData = _assemblyStatusRepository.QuerySingle(it => it.serial_nbr == serialCode);
            if (asData == null)
                return "组件（" + serialCode + "）不存在";
            // Statuses "G", "S" and "P" are rejected, so only modules in other states, such
            // as a hold, reach the release logic.
            if (asData.serial_status == "G")
                return "组件（" + serialCode + "）状态正常，无法释放";
            if (asData.serial_status == "S")
                return "组件（" + serialCode + "）状态是报废，无法释放";
            if (asData.serial_status == "P")
                return "组件（" + serialCode + "）状态是待返，无法释放";
            if (!string.IsNullOrEmpty(asData.pallet_nbr))
                return "组件（" + serialCode + "）已包装，无法释放";
            //判断释放人是否为原扣留人或者有老板权限
            var visitQueryList = _qcVisitRepository.QueryList(it => it.serial_nbr == serialCode && it.visit_type == "H");
            // At least one hold visit ("H") must exist for this serial. The operator of the first
            // one returned is used for the permission check.
            if (visitQueryList == null || visitQueryList.Count == 0)
                return "未查询到该组件（" + serialCode + "）本次释放对应的扣留动作";

            // A release is refused only when GetuserRole is false for the caller and true for that
            // hold's operator. A caller whose check passes may release any hold.
            if (!_userSettingService.GetuserRole(user))
            {
                if (_userSettingService.GetuserRole(visitQueryList.FirstOrDefault()?.Operator))
                    return "您无法执行释放,需要更高的操作权限";
            }
            #region EL修改校验
            //判断是否存在EL分级修改
            var el = _eLRepository.QueryList(x => x.serial_nbr == serialCode && x.process_code == "HEL");
            // An EL grade change is allowed only when HEL test rows exist for the serial.
            if ((el == null || el.Count == 0) && !string.IsNullOrEmpty(model.ElGrade))
                return "组件（" + serialCode + "）未测试后EL，无法修改EL等级";

            //查询工单
            var wmData = _workOrderRepository.QuerySingle(it => it.workorder == asData.workorder);
            if (wmData == null)
                return "组件（" + serialCode + "）的工单不存在";
            //根据外观等级+EL等级匹配最终等级
            var finalGradeData = _configFinalGradeRepository.QuerySingle(it => it.customer == wmData.customer && it.exterior_grade == model.ExteriorGrade && it.el_grade == model.ElGrade);
            //--无EL等级时不修改对应关系
            bool isNoneEL = string.IsNullOrEmpty(model.ElGrade);
            bool isGetJC = finalGradeData != null;
            // A missing mapping is fatal only when an EL grade was supplied. With an empty ElGrade
            // the release continues and finalGrade stays empty.
            if (!isGetJC && !isNoneEL)
                return "组件（" + serialCode + "）的最终等级匹配关系不存在，请前往系统模块-其他设置进行等级关系设置";
            string finalGrade = isGetJC ? finalGradeData.final_grade : "";
            #endregion
            try
            {
                _unitOfWork.BeginTran();
                //若无扣留动作则不能解除
                var qcVisitData = _qcVisitRepository.GetUni(serialCode);
                if (qcVisitData == null)
                {
                    _unitOfWork.RollBackTran();
                    return "品管管控释放时未找到扣留记录，请联系管理员";
                }
                //新增qc事件
                var visit = new qc_visit
                {
                    serial_nbr = serialCode,
                    schedule_nbr = asData.workorder,
                    serial_status = asData.serial_status,
                    create_date = DateTime.Now,
                    visit_type = "RL",
                    Operator = user,
                    wks_id = "QC",
                    original_exterior_grade = asData.exterior_grade,
                    exterior_grade = model.ExteriorGrade,
                    original_el_grade = asData.el_grade,
                    el_grade = model.ElGrade,
                    UniqueId = qcVisitData.uni//绑定扣留uni   
                };
                // The visit stores both the original and the new exterior and EL grades, so the
                // grade change can be traced from the qc_visit row.
                if (!_qcVisitRepository.AddSingleBool(visit))
                {
                    _unitOfWork.RollBackTran();
                    return "品管记录新增异常，请联系管理员";
                }
                // With no EL grade, the three-argument overload is called with the serial and the
                // exterior grade passed twice. Otherwise status "G" is written together with both
                // grades and the mapped final grade. A false result from the chosen call rolls
                // everything back.
                bool isBad = isNoneEL ? !_assemblyStatusRepository.UpdateSerialStatus(serialCode, model.ExteriorGrade, model.ExteriorGrade) : isGetJC ? !_assemblyStatusRepository.UpdateSerialStatus("G", serialCode, model.ExteriorGrade, model.ElGrade, finalGrade) : false;
                if (isBad)
                {
                    _unitOfWork.RollBackTran();
                    return "组件状态更新异常，请联系管理员";
                }
                _unitOfWork.CommitTran();

            }
            catch (Exception e)
            {
                _unitOfWork.RollBackTran();
                _logger.LogError(e.Message + "--" + e.StackTrace);
                // Exceptions from the transaction or the updates roll back the visit and return
                // this generic text.
                res = "释放失败";
            }

            return res;
        }

        /// <summary>
        /// 获得组件图片
        /// </summary>
        /// <param name="serialNbr"></param>
        /// <param name="path"></param>
        /// <returns></returns>
        public string GetElPath(string serialNbr, out string path)
        {
            // The return value carries the message and the out parameter carries the image path.
            // Path is set to "" first, so it has a value on every return.
            var res = "";
            path = "";
            try
            {
                if (string.IsNullOrEmpty(serialNbr))
                    return Lang.KH2(130749L, "请输入序列号", Array.Empty<string>());
                string serialCode = serialNbr.Trim().ToUpper();

                var data = _eLRepository.QueryList(it => it.serial_nbr == serialCode && it.process_code == "HEL");
                // An empty result means the module has no HEL test. If QueryList returned null,
                // Any would throw, and the catch block below would handle it.
                if (!data.Any())
                    return Lang.KH2(130934L, "组件【{0}】没有后EL测试数据", new string[] { serialCode });

                // Sorting by wks_visit_date in descending order picks the latest HEL test. For
                // example, tests at 08:00 and 14:00 yield the 14:00 row's el_path.
                data = data.OrderByDescending(it => it.wks_visit_date).ToList();
                path = data.FirstOrDefault().el_path;
            }
            catch (Exception e)
            {
                _logger.LogError(e.Message + "--" + e.StackTrace);
                // Path stays at the empty value set at the start, because nothing after the
                // assignment on the previous success path can throw.
                res = Lang.KH2(20750L, "获取图片地址失败", Array.Empty<string>());
            }
            return res;
        }


    }
}
