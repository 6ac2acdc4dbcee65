using System.Collections.Generic;
using WebMes_L8.Domain.ViewModel;
using WebMes_L8.Infrastructure.Entity.L8;

namespace WebMes_L8.Application.Services.IService.IInspection
{
    /// <summary>
    /// Final quality control: defect codes, special scan actions, and holds and releases one by one
    /// or in batches.
    /// </summary>
    public interface IFQCService
    {
        /// <summary>
        /// Lists the defect types for FQC.
        /// </summary>
        List<object> QueryDefectTypes();
        /// <summary>
        /// 查看是否是特殊扫码
        /// </summary>
        /// <param name="code"></param>
        /// <returns></returns>
        Scan_Code_Special_Action GetActionByCode(string code);

        /// <summary>
        /// Returns the defect type for a code.
        /// </summary>
        config_defect_type GetDefectByCode(string code);

        /// <summary>
        /// FQCHOLD
        /// </summary>
        /// <param name="SerialNO"></param>
        /// <param name="wksId"></param>
        /// <param name="Operator"></param>
        /// <param name="workorder"></param>
        /// <param name="shiftType"></param>
        /// <param name="BadDes"></param>
        /// <param name="final_grade"></param>
        /// <param name="badcode"></param>
        string SaveFQCHold(string SerialNO, string wksId, string Operator, string workorder, byte shiftType, string BadDes, string final_grade, int badcode);

        /// <summary>
        /// 获取栈板信息
        /// </summary>
        /// <param name="serialnbrs"></param>
        /// <returns></returns>
        List<object> getSerialListByNbrs(string serialnbrs);


        /// <summary>
        /// 根据栈板号集合查询序列号
        /// </summary>
        /// <param name="serialnbrs"></param>
        /// <returns></returns>
        List<object> getSerialListByBatchNo(string serialnbrs);
        /// <summary>
        /// FQCHOLD
        /// </summary>
        /// <param name="model"></param>
        /// <param name="user"></param>
        /// <returns></returns>
        string BatchHold(BatchHoldModel model, string user);
        /// <summary>
        /// FQC释放
        /// </summary>
        /// <param name="model"></param>
        /// <param name="user"></param>
        /// <returns></returns>
        string BatchRelease(BatchReleaseModel model, string user);

        /// <summary>
        /// 获取栈板信息
        /// </summary>
        /// <param name="serialnbrs"></param>
        /// <returns></returns>
        List<object> getSerialwksByNbrs(string serialnbrs);
    }
}
