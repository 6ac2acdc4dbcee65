/*
 * Quality-control actions on one serial-numbered assembly: showing its status with its QC visit
 * history, reloading its defects, putting a good assembly on hold, and recording a defect against
 * a held one. Every method trims and upper-cases the serial. Each returns an empty string on
 * success or a message on failure, and hands any data back through out parameters. Holding and
 * defect recording are linked: DoHold writes a qc_visit of type "H" with a new GUID and sets the
 * status to "H". AddDefect then requires status "H" and copies that visit's UniqueId onto the
 * defect row.
 */
using System;
using System.Collections.Generic;
using Apewer;
using FluentValidation;
using WebMes_L8.Application.Services.IService.IInspection;
using WebMes_L8.Domain.ViewModel;
using WebMes_L8.Domain.Validator;
using WebMes_L8.Infrastructure.Entity.L8;
using WebMes_L8.Infrastructure.Interfaces.IProduce;
using WebMes_L8.Infrastructure.Interfaces.IWorkOrder;
using WebMes_L8.Infrastructure.unitOfWork;
using Microsoft.Extensions.Logging;

namespace WebMes_L8.Application.Services.Service.Inspection
{
    public partial class QualityControlService : IQualityControlService
    {
        /// <summary>
        /// The returned model is created up front, so callers get a non-null object even when a
        /// message is returned; after an exception, SerialInfo may already be set while QcList is
        /// not.
        /// </summary>
        public string GetQualityZFDetail(string serialNbr, out QualityControlReturnModel returnModel)
        {
            var result = "";
            returnModel = new QualityControlReturnModel();
            try
            {
                if (string.IsNullOrEmpty(serialNbr))
                {
                    return Lang.Language(130749, "请输入序列号");
                }

                // For example, " ab12 " becomes "AB12", which is the form every lookup below uses.
                var serialCode = serialNbr.Trim().ToUpper();
                var serialInfo = _assemblyStatusRepository.GetQualityInfo(serialCode);
                if (serialInfo == null)
                {
                    return Lang.Language(130915, "序列号【{0}】基础信息不存在", serialCode);
                }

                returnModel.SerialInfo = serialInfo;

                // Joins the status code and its description with a comma, such as the code "H"
                // followed by ",", then the description text.
                returnModel.SerialInfo.serialStatus = $"{serialInfo.serial_status},{serialInfo.serial_status_desc}";
                // When cell_qty is null or its text is empty it defaults to "60"; otherwise it is
                // replaced by its own string form.
                returnModel.SerialInfo.cell_qty = !string.IsNullOrEmpty(returnModel.SerialInfo.cell_qty?.ToString())
                    ? returnModel.SerialInfo.cell_qty.ToString()
                    : "60";

                returnModel.QcList = _qcVisitRepository.GetZFListForQuality(serialCode);
            }
            catch (Exception e)
            {
                _logger.LogError(e.Message + "--" + e.StackTrace);
                result = Lang.Language(130656, "查询失败");
            }

            return result;
        }

        public string ReloadDefect(string serialNbr, out List<dynamic> list)
        {
            var result = "";
            list = new List<dynamic>();
            try
            {
                if (string.IsNullOrEmpty(serialNbr))
                {
                    return "请输入序列号";
                }

                var serialCode = serialNbr.Trim().ToUpper();

                // The explicit cast only succeeds if the repository result really is a
                // List<dynamic>; otherwise it throws, and the catch returns the reload failure
                // message with an empty list.
                list = (List<dynamic>)_defectRepository.GetDefectListForQuality(serialCode);
            }
            catch (Exception e)
            {
                _logger.LogError(e.Message + "--" + e.StackTrace);
                result = "重新加载失败";
            }

            return result;
        }

        public string AddDefect(AddDefectModel model, string user)
        {
            var result = "";
            // Validation runs outside the try, and only the first validation error is returned.
            var validation = new AddDefectModelValidator().Validate(model);
            if (!validation.IsValid)
            {
                return validation.Errors[0].ErrorMessage;
            }

            var serialCode = model.SerialNbr.Trim().ToUpper();//组件号

            try
            {
                var serialInfo = _assemblyStatusRepository.QuerySingle(it=>it.serial_nbr ==serialCode);
                if (serialInfo == null)
                {
                    return Lang.Language(130087, "组件【{0}】不存在", serialCode);
                }

                // The scrapped check comes before the general hold check, so a scrapped assembly
                // gets its own message rather than the non-hold one.
                if (serialInfo.serial_status == "S")
                {
                    return Lang.Language(130099, "组件【{0}】状态是报废，无法记录不良", serialCode);
                }

                if (serialInfo.serial_status != "H")
                {
                    return Lang.Language(130099, "组件【{0}】状态为非扣留状态，无法记录不良", serialCode);
                }

                // A non-empty pallet_nbr means the assembly is packed, so no defect may be added.
                if (!string.IsNullOrEmpty(serialInfo.pallet_nbr))
                {
                    return Lang.Language(130092, "组件【{0}】已包装，无法记录不良", serialCode);
                }

                //查询品质管控数据
                var qcData = _qcVisitRepository.GetBySQL($" select top 1 * from qc_visit where visit_type = 'H' and serial_nbr = '{serialCode.Replace("'", "''")}' order by create_date desc ");
                // Only the newest hold visit, ordered by create_date descending, is looked at; the
                // serial's single quotes were doubled so it stays inside the SQL string literal.
                if (qcData.Count == 0)
                {
                    _unitOfWork.RollBackTran();
                    return Lang.Language(131179, "查询不到组件【{0}】的扣留品管记录，无法记录不良", serialCode);
                }

                // A null or empty UniqueId on that visit counts as missing, because the defect
                // must carry the hold's UniqueId to be tied to it.
                var uniqueId = "";
                if (!string.IsNullOrEmpty(qcData[0].UniqueId))
                {
                    uniqueId = qcData[0].UniqueId;
                }
                else
                {
                    _unitOfWork.RollBackTran();
                    return Lang.Language(131179, "查询不到组件【{0}】的扣留品管记录ID，无法记录不良", serialCode);
                }

                //记录不良
                var defect = new defects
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
                    UniqueId = uniqueId,
                    Mark = "品质管控记录不良：QualityControl 220"
                };
                // The defect is stored with wks_id "QC" and a defect_cell_qty of 0; a false result
                // from the insert returns the contact-administrator message.
                if (!_defectRepository.AddSingleBool(defect))
                {
                    return Lang.Language(130905, "新增异常，请联系管理员");
                }
            }
            catch (Exception e)
            {
                _logger.LogError(e.Message + "--" + e.StackTrace);
                result = Lang.Language(131046, "新增失败");
            }

            return result;
        }
        /// <summary>
        /// The checks for existence, status "G" and not packed run before the transaction starts,
        /// so a rejected serial opens no transaction.
        /// </summary>
        public string DoHold(string serialNbr, string user)
        {
            var result = "";

            if (string.IsNullOrEmpty(serialNbr))
            {
                return "请输入序列号";
            }

            var serialCode = serialNbr.Trim().ToUpper();

            var assemblyStatus = _assemblyStatusRepository.QuerySingle(it => it.serial_nbr == serialCode);
            if (assemblyStatus == null)
            {
                return "组件（" + serialCode + "）不存在";
            }

            if (assemblyStatus.serial_status != "G")
            {
                return "组件（" + serialCode + "）状态不是Good，无法扣留";
            }

            if (!string.IsNullOrEmpty(assemblyStatus.pallet_nbr))
            {
                return "组件（" + serialCode + "）已包装，无法扣留";
            }

            try
            {
                // The visit insert and the status update share one transaction, so a failure in
                // either leaves neither a hold record without a status change nor the reverse.
                _unitOfWork.BeginTran();

                // serial_status records the status from before the hold ("G"); the new GUID in
                // UniqueId is the value AddDefect later looks up.
                var qcVisit = new qc_visit
                {
                    serial_nbr = serialCode,
                    schedule_nbr = assemblyStatus.workorder,
                    serial_status = assemblyStatus.serial_status,
                    create_date = DateTime.Now,
                    visit_type = "H",
                    Operator = user,
                    wks_id = "QC",
                    UniqueId = Guid.NewGuid().ToString(),
                    Mark = "品质管控扣留：QualityControl 278"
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
                // Any exception after BeginTran rolls back both writes before the failure message
                // is returned.
                _unitOfWork.RollBackTran();
                _logger.LogError(ex.Message + "--" + ex.StackTrace);
                result = "扣留失败";
            }

            return result;
        }
    }
}
