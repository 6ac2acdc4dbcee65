/*
 * Records a repair of a string (串返修) for one serial number by writing a quality-control visit row
 * and a defect row under process R13. The serial, the workstation and the R13 process are each
 * looked up first, and any missing one returns a localized message before anything is written.
 * Both rows are then inserted in one transaction and share one generated id. The method returns an
 * empty string on success and a message string on every failure, so callers must check for text
 * rather than catch exceptions.
 */
using System;
using WebMes_L8.Domain.ViewModel;
using WebMes_L8.Application.Services.IService.IInspection;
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
        /// 串返修：在R13工序记录品管数据与不良数据
        /// </summary>
        /// <param name="model"></param>
        /// <returns></returns>
        public string insertStringRepair(StringRepairModel model)
        {
            // The serial's work order and current status are copied into the visit row, so this
            // lookup must succeed before the insert.
            var assemblyStatus = _assemblyStatusRepository.QuerySingle(x => x.serial_nbr == model.SerialNbr);
            if (assemblyStatus == null) {
                return Lang.KH2(131682, "序列号：【{0}】不存在，请检查是否生码", model.SerialNbr);  
            }

            var station = _configWorkStationRepository.QuerySingle(x => x.wks_id == model.WksId);
            if (station==null)
            {
                return Lang.KH2(131683,"机台号：【{0}】不存在，请检查机台是否异常", model.WksId);
            }
            // Only the description of this process is used, to fill process_code_desc on the
            // defect row.
            var process = _dfProcessRepository.QuerySingle(x => x.process_code == "R13");
            if (process==null)
            {
                return Lang.KH2(130889,"不良站点:串返修.不存在，请检查站点是否维护正确");
            }
            // The transaction starts after all lookups, so a validation failure returns without
            // opening one.
            _unitOfWork.BeginTran();
            try
            {
                // The same id goes on both rows, which ties the visit to its defect.
                var uid = Guid.NewGuid().ToString();
                // Convert.ToInt32 throws on a non-numeric RepairQty or DefectTypeId, and that
                // exception lands in the catch below, which rolls back and returns its message.
                var qcVisitInfo = new qc_visit()
                {
                    serial_nbr = model.SerialNbr,
                    schedule_nbr = assemblyStatus.workorder,
                    serial_status = assemblyStatus.serial_status,
                    create_date = DateTime.Now,
                    visit_type = "MS",
                    wks_id = model.WksId,
                    Operator = model.UserName,
                    MendingOperator = model.Menders,
                    changeNumber = Convert.ToInt32(model.RepairQty),
                    UniqueId = uid
                };
                if (!_qcVisitRepository.AddSingleBool(qcVisitInfo))
                {
                    throw new Exception(Lang.KH2(130051,"序列号：【{0}】品管记录写入失败", model.SerialNbr));
                }
                var defectInfo = new defects()
                {
                    serial_nbr = model.SerialNbr,
                    create_date = DateTime.Now,
                    defect_type_id = Convert.ToInt32(model.DefectTypeId),
                    wks_id = model.WksId,
                    remark = "串返修",
                    Operator = model.UserName,
                    process_code = "R13",
                    defect_cell_qty = Convert.ToInt32(model.RepairQty),
                    process_code_desc = process.descriptions,
                    UniqueId = uid
                };
                // Throwing here rolls back the visit row already added, so neither row is kept
                // alone.
                if (!_defectRepository.AddSingleBool(defectInfo))
                {
                    throw new Exception(Lang.KH2(130063,"序列号：【{0}】不良记录写入失败", model.SerialNbr));
                }
                _unitOfWork.CommitTran();
                // An empty string signals success.
                return "";
            }
            catch (Exception error)
            {
                _unitOfWork.RollBackTran();
                Apewer.Logger.Write("InsertBunchDefects", error.Message);
                return error.Message;
            }
        }
    }
}
