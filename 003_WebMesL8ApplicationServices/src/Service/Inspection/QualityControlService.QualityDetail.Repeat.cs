/*
 * Looks up a module by serial and fills the out model, returning an empty string on success or a
 * message from the first failed check. The serial is trimmed and upper-cased, and its dynamic
 * record must pass the row and cell-count checks. Only then are the grade, trace, QC, defect and
 * material lists read through the class's repository fields.
 */
using System;
using System.Collections.Generic;
using WebMes_L8.Application.Services.IService.IInspection;
using WebMes_L8.Domain.ViewModel;
namespace WebMes_L8.Application.Services.Service.Inspection
{
    public partial class QualityControlService : IQualityControlService
    {
        public string GetQualityDetail(string serialNbr, out QualityControlReturnModel returnModel)
        {
            string result = "";
            // Assigned before the try, so the caller always gets a non-null model, even after an
            // early return or an exception.
            returnModel = new QualityControlReturnModel();
            try
            {
                if (string.IsNullOrEmpty(serialNbr))
                {
                    return Domain.Common.Lang.KH2(130749, "请输入序列号");
                }
                serialNbr = serialNbr.Trim().ToUpper();
                dynamic serialInfo = _assemblyStatusRepository.GetQualityInfo(serialNbr);
                if (serialInfo == null)
                {
                    return Domain.Common.Lang.KH2(130915, "序列号【{0}】基础信息不存在", serialNbr);
                }
                returnModel.SerialInfo = serialInfo;
                returnModel.SerialInfo.serialStatus = string.Format("{0},{1}", serialInfo.serial_status, serialInfo.serial_status_desc);
                // An empty quantity defaults to "60"; either way the value becomes a string, so
                // the int.Parse calls below can read it.
                returnModel.SerialInfo.cell_qty = string.IsNullOrEmpty(Convert.ToString(returnModel.SerialInfo.cell_qty)) ? "60" : returnModel.SerialInfo.cell_qty.ToString();
                if ((int)serialInfo.CellRow > 26)
                {
                    return Domain.Common.Lang.KH2(130077, "序列号【{0}】电池片行数过多", serialNbr);
                }
                List<string> cellList = GetCellPic((int)serialInfo.CellRow, (int)serialInfo.CellColumn);
                // Accepts a list that is half, equal to or double the quantity: 60 entries pass
                // for cell_qty 30, 60 or 120. The halving uses integer division, so 61 entries
                // also pass for 30.
                if (cellList.Count / 2 != int.Parse(serialInfo.cell_qty)
                    && cellList.Count != int.Parse(serialInfo.cell_qty)
                    && cellList.Count * 2 != int.Parse(serialInfo.cell_qty))
                {
                    return Domain.Common.Lang.KH2(130916, "序列号【{0}】电池片数量不对", serialNbr);
                }
                returnModel.CellList = cellList;
                returnModel.GradeList = _configFinalGradeRepository.GetGradeOption(returnModel.SerialInfo.customer);
                returnModel.TraceList = _traceWorkstationVisitRepository.GetTraceListForQuality(serialNbr);
                returnModel.QcList = _qcVisitRepository.GetQcListForQuality(serialNbr);
                returnModel.DefectList = _defectRepository.GetDefectListForQuality(serialNbr);
                returnModel.MaterialList = _traceComponnetLotRepository.GetComponentList(serialNbr);
            }
            catch (Exception ex)
            {
                // A non-numeric cell_qty failing int.Parse, or a failing repository call, also
                // ends up here.
                _logger.LogError(ex.Message + "--" + ex.StackTrace);
                result = Domain.Common.Lang.KH2(130656, "查询失败");
            }
            return result;
        }
    }
}
