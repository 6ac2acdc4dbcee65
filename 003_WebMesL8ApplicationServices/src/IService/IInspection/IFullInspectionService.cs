using System.Collections.Generic;
using WebMes_L8.Domain.ViewModel;
using WebMes_L8.Infrastructure.Entity.L8;

namespace WebMes_L8.Application.Services.IService.IInspection
{
    /// <summary>
    /// Full inspection: serial checks, grade setting and release to the next process.
    /// </summary>
    public interface IFullInspectionService
    {
        /// <summary>
        /// 验证自动分等controld已改ReleaseQtime
        /// </summary>
        /// <param name="serialNo"></param>
        /// <returns></returns>
        string CheckQtime(string serialNo,string wksType, string wksId);
        /// <summary>
        /// 获取外观分等标识
        /// </summary>
        /// <param name="serial"></param>
        /// <returns></returns>
        string CheckColor(string serial);
        /// <summary>
        /// 判断是否为小电池片切片(耐压合格标识),已经存在
        /// </summary>
        /// <param name="serial"></param>
        /// <returns></returns>
        string CheckWithstandVoltage(string serial);
        /// <summary>
        /// 电池片归属
        /// </summary>
        /// <param name="serial"></param>
        /// <returns></returns>
        string CheckSM(string serial);
        //验证条码
        string CheckSerial(string v_serial,string v_packtype);
        /// <summary>
        /// Returns the current-check result for the serial.
        /// </summary>
        string CheckCurrent(string serial);

        /// <summary>
        /// Collects the data shown for a serial; GetCellDataToShow does the same for busbar cells.
        /// </summary>
        ShowDataMode GetDataToShow(string serial);
        /// <summary>
        /// 通过FQCRUN-自动判别等级(项目一)
        /// </summary>
        /// <param name="serial_nbr"></param>
        /// <param name="pass_flag"></param>
        /// <param name="process_code"></param>
        /// <returns></returns>
        int UpdatePassFlag(string serial_nbr, string pass_flag,string process_code);

        /// <summary>
        /// 电池片流入下一工序（包含迁移code）
        /// </summary>
        /// <param name="v_serial_nbr"></param>
        /// <param name="v_wks"></param>
        /// <param name="v_ex_grade"></param>
        /// <param name="v_el_grade"></param>
        /// <param name="v_operator"></param>
        /// <returns></returns>
        string ReleaseSer(string v_serial_nbr, string v_wks,string v_ex_grade,string v_el_grade, string v_operator, string v_wks_type);

        /// <summary>
        /// Saves an anti-counterfeit code log and reports success.
        /// </summary>
        bool SaveSecurityCode(wks_SerialSecurityCode_Log model);
        /// <summary>
        /// Looks the code up by serial alone; GetSecurityCodeByCode matches both serial and code.
        /// </summary>
        wks_SerialSecurityCode_Log GetSecurityCode(string serialNo);


        /// <summary>
        /// 获取防伪码信息
        /// </summary>
        /// <param name="serial_nbr"></param>
        /// <returns></returns>
        wks_SerialSecurityCode_Log GetSecurityCodeByCode(string serial_nbr, string securityCode);


        /// <summary>
        /// 获取尺寸等级固定值
        /// </summary>
        /// <returns></returns>
        List<object> GetSerialExteriorGrade(string serial);
        /// <summary>
        /// 获取EL等级固定值
        /// </summary>
        /// <returns></returns>
        List<object> GetSerialELGrade(string serial);

        /// <summary>
        /// 电池片等级设置
        /// </summary>
        /// <param name="serial"></param>
        /// <param name="exterior_grade"></param>
        /// <param name="wks_id"></param>
        string SetExteriorGrade(string serial, string exterior_grade,string wks_id,string Operator);

        /// <summary>
        /// 切换电池片外观等级(通过序列号)
        /// </summary>
        /// <param name="exterior_grade"></param>
        /// <param name="serial"></param>
        /// <returns></returns>
        string ChangeExteriorGrade(string exterior_grade, string serial);

        /// <summary>
        /// 切换电池片EL等级(通过序列号)
        /// </summary>
        /// <param name="el_grade"></param>
        /// <param name="serial"></param>
        /// <returns></returns>
        string ChangeELGrade(string el_grade, string serial);

        //获取电池片的晶棒规则编码
        string GetWorkorderruleCode(string serialNo);
        /// <summary>
        /// 显示CELL数据
        /// </summary>
        /// <param name="serial"></param>
        /// <returns></returns>
        List<object> GetCellInfo(string serial);

        /// <summary>
        /// 判断此片是否初定过了
        /// 1.是否存在于assembly_status表中
        /// 2.获取精整线上此片的电性能数据
        /// </summary>
        /// <param name="model"></param>
        /// <returns></returns>
        string TwiceCheck(InspectionTwiceCheckModel model);

        /// <summary>
        /// Rework version of TwiceCheck with the same model.
        /// </summary>
        string TwiceCheckRework(InspectionTwiceCheckModel model);

        /// <summary>
        /// Writes an info log entry for the serial.
        /// </summary>
        void InfoLog(string sn, string info);

        /// <summary>
        /// 判断辅片anr工单
        /// </summary>
        /// <param name="serialNo"></param>
        /// <returns></returns>
        bool SerialIsPAllet(string serialNo);
        /// <summary>
        /// 保存命名日志
        /// </summary>
        /// <param name="model"></param>
        /// <returns></returns>
        string insertnpcodechecklog(nameplatecodecheck_log model);
        /// <summary>
        /// 显示BUSBAR cell数据
        /// </summary>
        /// <param name="serial"></param>
        /// <returns></returns>
        ShowDataMode GetCellDataToShow(string serial);
    }
}
