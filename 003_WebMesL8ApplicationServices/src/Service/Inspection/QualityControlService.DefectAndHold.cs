/*
 * Serves quality-control requests for a production unit keyed by its serial number, which every
 * method trims and upper-cases before use. Each method returns an empty string on success and a
 * message otherwise, and hands back data through out parameters. DoHold writes an H-type qc_visit
 * row and sets the unit's status to H in one transaction. AddDefect then requires that H status
 * and the newest H-type visit, and stamps the defect with that visit's UniqueId, so a hold must
 * come before any defect. GetQualityZFDetail and ReloadDefect only read, and every exception is
 * logged and turned into a generic failure message.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using FluentValidation;
using Microsoft.Extensions.Logging;
using WebMes_L8.Application.Services.IService.IInspection;
using WebMes_L8.Domain.ViewModel;
using WebMes_L8.Infrastructure.Entity.L8;
using WebMes_L8.Infrastructure.Interfaces.IProduce;
using WebMes_L8.Infrastructure.Interfaces.IWorkOrder;
using WebMes_L8.Infrastructure.unitOfWork;
using WebMes_L8.Domain.Validator;

namespace WebMes_L8.Application.Services.Service.Inspection
{
    public partial class QualityControlService : IQualityControlService
    {
        /// <summary>
        /// Fills returnModel with the unit's status info and its QC visit list. returnModel is
        /// created first, so it is never null, even when a message is returned.
        /// </summary>
        public string GetQualityZFDetail(string serialNbr, out QualityControlReturnModel returnModel)
        {
            var result = "";
            returnModel = new QualityControlReturnModel();
            try
            {
                if (string.IsNullOrEmpty(serialNbr))
                {
                    return Lang.KH2(130749, "请输入序列号");
                }
                // Normalizing here means " ab12 " and "AB12" find the same unit, matching the form
                // DoHold and AddDefect store.
                var serialCode = serialNbr.Trim().ToUpper();
                dynamic serialInfo = _assemblyStatusRepository.GetQualityInfo(serialCode);
                if (serialInfo == null)
                {
                    return Lang.KH2(130915, "序列号【{0}】基础信息不存在", serialCode);
                }

                returnModel.SerialInfo = serialInfo;
                // Joins code and description with a comma, code first, into one display value.
                returnModel.SerialInfo.serialStatus = $"{serialInfo.serial_status},{serialInfo.serial_status_desc}";
                // cell_qty is rewritten from its string form, falling back to "60" when it is
                // missing or its string is empty.
                returnModel.SerialInfo.cell_qty = string.IsNullOrEmpty(returnModel.SerialInfo.cell_qty?.ToString()) ? "60" : returnModel.SerialInfo.cell_qty.ToString();

                returnModel.QcList = _qcVisitRepository.GetZFListForQuality(serialCode);
            }
            catch (Exception ex)
            {
                // Failures are logged with their stack trace, and the caller only sees a generic
                // query-failed message.
                _logger.LogError(ex.Message + "--" + ex.StackTrace);
                result = Lang.KH2(130656, "查询失败");
            }

            return result;
        }

        /// <summary>
        /// list starts empty and stays empty on blank input or on error.
        /// </summary>
        public string ReloadDefect(string serialNbr, out List<object> list)
        {
            var result = "";
            list = new List<object>();
            try
            {
                if (string.IsNullOrEmpty(serialNbr))
                {
                    return "请输入序列号";
                }

                var serialCode = serialNbr.Trim().ToUpper();
                list = _defectRepository.GetDefectListForQuality(serialCode);
            }
            catch (Exception ex)
            {
                _logger.LogError(ex.Message + "--" + ex.StackTrace);
                result = "重新加载失败";
            }

            return result;
        }

        public string AddDefect(AddDefectModel model, string user)
        {
            var result = "";

            // Validation runs before the try block, and only the first error message is returned.
            var validator = new AddDefectModelValidator();
            var validationResult= validator.Validate(model);
            if (!validationResult.IsValid)
            {
                return validationResult.Errors[0].ErrorMessage;
            }
            var serialCode = model.SerialNbr.Trim().ToUpper();
            try
            {
                var serial = _assemblyStatusRepository.QuerySingle(it => it.serial_nbr == serialCode);
                if (serial == null)
                {
                    return Lang.KH2(130087, "组件【{0}】不存在", serialCode);
                }

                // Checks run in order: missing, scrapped (S), not held, then packed. A scrapped
                // unit gets the scrap message rather than the not-held one.
                if (serial.serial_status == "S")
                {
                    return Lang.KH2(130099, "组件【{0}】状态是报废，无法记录不良", serialCode);
                }

                if (serial.serial_status != "H")
                {
                    return Lang.KH2(130099, "组件【{0}】状态为非扣留状态，无法记录不良", serialCode);
                }

                // A non-empty pallet_nbr means the unit is packed, which blocks a defect here just
                // as it blocks a hold in DoHold.
                if (!string.IsNullOrEmpty(serial.pallet_nbr))
                {
                    return Lang.KH2(130092, "组件【{0}】已包装，无法记录不良", serialCode);
                }

                // Ordering by create_date descending with top 1 means a unit held several times
                // links its defect to the latest hold.
                List<dynamic> qcList = _qcVisitRepository.GetBySQL($" select top 1 * from qc_visit where visit_type = 'H' and serial_nbr = '{serialCode.Replace("'", "''")}' order by create_date desc ");
                if (qcList.Count ==0)
                {
                    _unitOfWork.RollBackTran();
                    return Lang.KH2(131179, "查询不到组件【{0}】的扣留品管记录，无法记录不良", serialCode);
                }

                var qcVisitId = "";
                // The visit's UniqueId becomes the defect's UniqueId and ties the defect to that
                // hold. Without it the defect is refused.
                if (string.IsNullOrEmpty(qcList[0].UniqueId))
                {
                    _unitOfWork.RollBackTran();
                    return Lang.KH2(131179, "查询不到组件【{0}】的扣留品管记录ID，无法记录不良", serialCode);
                }
                else
                {
                    qcVisitId = qcList[0].UniqueId;
                }
                // wks_id is fixed to QC and defect_cell_qty to 0. The other fields come from the
                // model and the caller's user name.
                var defect = new defects()
                {
                    serial_nbr = serialCode,
                    wks_id = "QC",
                    create_date = DateTime.Now,
                    defect_type_id = model.DefectTypeId,
                    remark = model.Remark,
                    defect_position = model.Position,
                    according_std = model.Standard,
                    Operator = user,
                    process_code = model.ProcessCode,
                    process_code_desc = model.WksDesc,
                    defect_cell_qty = 0,
                    UniqueId = qcVisitId,
                    Mark = "品质管控记录不良：QualityControl 220",
                };

                // An insert that reports false gives an error message. On success result stays
                // empty.
                if (!_defectRepository.AddSingleBool(defect))
                {
                    return Lang.KH2(130905, "新增异常，请联系管理员");
                }
            }
            catch (Exception ex)
            {
                _logger.LogError(ex.Message + "--" + ex.StackTrace);
                result = Lang.KH2(131046, "新增失败");
            }


            return result;
        }

        public string DoHold(string serialNbr, string user)
        {
            var result = "";
            // Input and status checks run before the transaction begins, so a rejected unit opens
            // no transaction.
            if (string.IsNullOrEmpty(serialNbr))
            {
                return "请输入序列号";
            }
            string serialCode = serialNbr.Trim().ToUpper();
            var serial = _assemblyStatusRepository.QuerySingle(it => it.serial_nbr == serialCode);
            if (serial == null)
            {
                return "组件（" + serialCode + "）不存在";
            }

            // Only status G can be held. A unit already at H is refused, so it cannot be held
            // twice.
            if (serial.serial_status != "G")
            {
                return "组件（" + serialCode + "）状态不是Good，无法扣留";
            }

            if (!string.IsNullOrEmpty(serial.pallet_nbr))
            {
                return "组件（" + serialCode + "）已包装，无法扣留";
            }
            try
            {
                // If either write reports false, the transaction is rolled back, so the visit row
                // and the status change are saved together or not at all.
                _unitOfWork.BeginTran();
                // serial_status records the status before the hold, which is always G at this
                // point. UniqueId is a new GUID that AddDefect later copies onto defects.
                var qcVisit = new qc_visit()
                {
                    serial_nbr = serialCode,
                    schedule_nbr = serial.workorder,
                    serial_status = serial.serial_status,
                    create_date = DateTime.Now,
                    visit_type = "H",
                    Operator = user,
                    wks_id = "QC",
                    UniqueId = Guid.NewGuid().ToString(),
                    Mark = "品质管控扣留：QualityControl 278",
                };
                if (!_qcVisitRepository.AddSingleBool(qcVisit))
                {
                    _unitOfWork.RollBackTran();
                    return "qc新增异常，请联系管理员";
                }

                if (!_assemblyStatusRepository.UpdateSerialStatus("H", serialCode))
                {
                    _unitOfWork.RollBackTran();
                    return "组件状态更新异常，请联系管理员";
                }

                _unitOfWork.CommitTran();
            }
            catch (Exception ex)
            {
                // Exceptions also roll back before logging, and the caller gets a generic
                // hold-failed message.
                _unitOfWork.RollBackTran();
                _logger.LogError(ex.Message + "--" + ex.StackTrace);
                result = "扣留失败";
            }

            return result;
        }
    }
}
