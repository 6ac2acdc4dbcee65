/*
 * Loads what a quality-inspection view needs for one serial number: its base record, cell layout,
 * grade options for its customer, and its trace, QC, defect and component lists. The method
 * returns a localized error text and fills the out model, where an empty string means success.
 */
using System;
using Apewer;
using Microsoft.Extensions.Logging;
using WebMes_L8.Application.Services.IService.IInspection;
using WebMes_L8.Domain.ViewModel;
using WebMes_L8.Infrastructure.Interfaces.ISystem;

namespace WebMes_L8.Application.Services.Service.Inspection
{
    public partial class QualityControlService : IQualityControlService
    {
        public string GetQualityDetail(string serialNbr, out QualityControlReturnModel returnModel)
        {
            // Only the catch block sets this; validation failures leave through their own returns.
            var message = "";
            returnModel = new QualityControlReturnModel();

            try
            {
                if(String.IsNullOrEmpty(serialNbr))
                {
                    return Lang.KH2(130749, "请输入序列号");      
                }

                // Lookups use the trimmed, upper-cased form, so " abc " and "ABC" find the same
                // record.
                var serial_no = serialNbr.Trim().ToUpper();
                dynamic serial_info = _assemblyStatusRepository.GetQualityInfo(serial_no);

                if(serial_info == null)
                {
                    return Lang.KH2(130915, "序列号【{0}】基础信息不存在", serial_no);
                }                

                returnModel.SerialInfo = serial_info;
                returnModel.SerialInfo.serialStatus = string.Format("{0},{1}", serial_info.serial_status, serial_info.serial_status_desc);

                // A missing cell quantity falls back to "60"; the value stays a string and is
                // parsed in the count check below.
                returnModel.SerialInfo.cell_qty = String.IsNullOrEmpty(returnModel.SerialInfo.cell_qty?.ToString()) ? "60" : returnModel.SerialInfo.cell_qty.ToString();
                if((int)serial_info.CellRow > 26)
                {
                    return Lang.KH2(130077, "序列号【{0}】电池片行数过多", serial_no);
                }

                var cell_row = (int)serial_info.CellRow;
                var cell_column = (int)serial_info.CellColumn;


                var cell_list = GetCellPic(cell_row, cell_column);

                // Passes if the entry count, half of it or double it equals cell_qty; half uses
                // integer division, so with 120 entries a cell_qty of 60, 120 or 240 is accepted.
                if(cell_list.Count / 2 != int.Parse(serial_info.cell_qty) && cell_list.Count != int.Parse(serial_info.cell_qty) && cell_list.Count * 2 != int.Parse(serial_info.cell_qty)){
                    return Lang.KH2(130916, "序列号【{0}】电池片数量不对", serial_no);
                }

                returnModel.CellList = cell_list;
                returnModel.GradeList = _configFinalGradeRepository.GetGradeOption(serial_info.customer);
                returnModel.TraceList = _traceWorkstationVisitRepository.GetTraceListForQuality(serial_no);
                returnModel.QcList = _qcVisitRepository.GetQcListForQuality(serial_no);
                returnModel.DefectList = _defectRepository.GetDefectListForQuality(serial_no);
                returnModel.MaterialList = _traceComponnetLotRepository.GetComponentList(serial_no);
            }
            catch(Exception ex)
            {
                // Any failure above, including a non-numeric cell_qty in int.Parse, ends here;
                // lists assigned before the failure stay on the model.
                _logger.LogError(ex.Message + "--" + ex.StackTrace);
                message = Lang.KH2(130656, "查询失败");
            }

            return message;
        }
    }
}
