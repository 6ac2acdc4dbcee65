using System.Collections.Generic;
using System.Dynamic;
using System.Linq.Expressions;
using WebMes_L8.Domain.ViewModel;
using WebMes_L8.Infrastructure.Entity.L8;

namespace WebMes_L8.Application.Services.IService.IInspection
{
    /// <summary>
    /// Post-lamination inspection: grading, defect entry, holds and releasing cells to the next
    /// station.
    /// </summary>
    public interface IAfterLaminationService
    {
        /// <summary>
        /// 标记颜色
        /// </summary>
        /// <param name="serialNo"></param>
        /// <param name="color"></param>
        /// <returns></returns>
        bool ChangeColor(string serialNo, string color);

        /// <summary>
        /// Returns the defect items of the group for display.
        /// </summary>
        List<object> LoadBadItemShow(string groupName);

        /// <summary>
        ///外观分等
        /// </summary>
        /// <param name="v_serial_nbr"></param>
        /// <param name="v_wks"></param>
        /// <param name="v_visit_type"></param>
        /// <param name="v_shift_type"></param>
        /// <param name="v_operator"></param>
        /// <param name="v_wks_type"></param>
        /// <param name="ClassTime"></param>
        /// <param name="exteriorGrade">电池片等级</param>
        /// <param name="specialType">订单特殊等级</param>
        /// <returns></returns>
        string SpInspectionVisit(string v_serial_nbr, string v_wks, string v_visit_type, string v_shift_type, string v_operator, string v_wks_type, string ClassTime
            ,string exteriorGrade, string specialType, string ClassTypeName);

        /// <summary>
        /// 非工单匹配选片
        /// </summary>
        /// <param name="v_serial_nbr"></param>
        /// <param name="v_operator"></param>
        /// <returns></returns>
        string FxSpInspectionVisit(string v_serial_nbr, string v_operator);

        /// <summary>
        /// 外观分等复判
        /// </summary>
        /// <param name="v_serial_nbr"></param>
        /// <param name="v_wks"></param>
        /// <param name="v_visit_type"></param>
        /// <param name="v_shift_type"></param>
        /// <param name="v_operator"></param>
        /// <param name="v_wks_type"></param>
        /// <param name="exteriorGrade">电池片等级</param>
        /// <param name="ClassTypeName">班别</param>
        /// <param name="ClassTime">生产日期</param>
        /// <returns></returns>
        string SpInspectionReVisit(string v_serial_nbr, string v_wks, string v_visit_type, string v_shift_type, string v_operator, string v_wks_type, string exteriorGrade, string ClassTypeName, string ClassTime);

        /// <summary>
        /// Returns work information for the serial.
        /// </summary>
        object GetWorkInfo(string v_serial_nbr);

        #region getexsouwaninf 获取静态信息 做工单校验
        /// <summary>
        /// getexsouwaninf 获取静态信息 做工单校验
        /// </summary>
        /// <param name="v_serial_nbr"></param>
        /// <returns></returns>
        AssStaticInf GetstaticInfo(string v_serial_nbr);
        #endregion
        /// <summary>
        /// Returns the lamination position of the serial.
        /// </summary>
        string GetLaminationPosition(string v_serial_nbr);

        /// <summary>
        /// Pass-station, defect and QC-visit history for one serial.
        /// </summary>
        List<object> PassStationInfo(string v_serial_nbr);
        List<object> DefectsInfo(string v_serial_nbr);
        List<object> QCVisitInfo(string v_serial_nbr);
        /// <summary>
        /// 电池片流入下一站
        /// </summary>
        /// <param name="v_serial_nbr"></param>
        /// <param name="v_wks"></param>
        /// <param name="v_ex_grade">电池片等级</param>
        /// <param name="v_operator"></param>
        /// <param name="v_wks_type">工作站类型</param>
        /// <returns></returns>
        string ReleaseSer(string v_serial_nbr, string v_wks,string v_ex_grade, string v_operator,string v_wks_type);

        /// <summary>
        /// Records one defect click; returns whether it was saved.
        /// </summary>
        bool ClickDefect(defects defects);

        /// <summary>
        /// Puts the serial on hold under the given work order and workstation.
        /// </summary>
        string SerialHold(string v_serial_nbr, string v_operator, string v_workorder, string v_wks);

            /// <summary>
            /// 判断序列号存在
            /// </summary>
            /// <returns></returns>
        bool SerialExists(string serialNo);
        /// <summary>
        /// 判断辅片anr工单
        /// </summary>
        /// <param name="serialNo"></param>
        /// <returns></returns>
        bool SerialIsPAllet(string serialNo);

        /// <summary>
        /// AI grading entry that takes a defect list and a result string; the full variant below
        /// has the same signature.
        /// </summary>
        string AiSpInspectionVisit(string v_serial_nbr, string v_wks, string v_visit_type, string v_shift_type, string v_operator, string v_wks_type, List<BadDefectsRequestMode> defects, string result);

        /// <summary>
        /// 根据工号查询当前工单是否可以上班
        /// </summary>
        /// <returns></returns>
        df_user getuserdata(string user);

        /// <summary>
        /// 缺陷最近录入缺陷五条数据
        /// </summary>
        /// <returns></returns>
        List<RecentlyDefectsResponse> getRecentlyDefects();

        /// <summary>
        /// Full-inspection counterpart of AiSpInspectionVisit.
        /// </summary>
        string AifullSpInspectionVisit(string v_serial_nbr, string v_wks, string v_visit_type, string v_shift_type, string v_operator, string v_wks_type, List<BadDefectsRequestMode> defects, string result);
    }
}
