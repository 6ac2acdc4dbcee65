using System.Collections.Generic;
using WebMes_L8.Domain.ViewModel;
using WebMes_L8.Infrastructure.Entity.L8;

namespace WebMes_L8.Application.Services.IService.IEL
{
   /// <summary>
   /// Packing at a workstation: checks cells, applies pack rules, and creates, prints and closes
   /// pallets.
   /// </summary>
   public interface IContractPackService
    {
        /// <summary>
        /// 获取工作台所有未完成栈板
        /// </summary>
        /// <returns></returns>
        List<pack_pallets> GetAllUnfinished(string wks_id);

        /// <summary>
        /// 获取铭牌信息
        /// </summary>
        /// <param name="v_serial"></param>
        /// <returns></returns>
        GetNameplateModel GetNameplate(string v_serial);


        /// <summary>
        /// 校验电池片序列号状态
        /// </summary>
        CheckMode<string> CheckSerialInfo(string v_serial, string v_wks);
        //返修一下
        CheckMode<string> CheckSerialInfoRd(string v_serial, string v_wks);

        /// <summary>
        /// Returns static serial info read after an update.
        /// </summary>
        List<object> GetStaticAfterUpdate(string v_serial);

        //获取标贴
        List<object> GetMarkeLabelByWorkOrder(string serial_nbr);

        /// <summary>
        /// 此方法运行于条码扫描后，根据序列号查询包装规则
        /// </summary>
        /// <param name="v_serial"></param>
        /// <returns></returns>
        CheckMode<AssemblyInfo> CheckPackRule(string v_serial, string v_wks, string pallet_flag);
        //是否生成新的包装条码，在采集CELL码后根据最新的规则字符串来判断   v_serial/序列号，v_wks/工位号，v_wksname/工序号
        //新格式：值 字段意义 成组数量-第几组数量-数量类型(10010020-1-2)
        //数量类型：1已成功、排除NG、2已扫描数量、3成功未排除NG、4存在条码、5未扫描
        string IsNeedCreatePlate(string packrulestring, string wks_id, string workorder, string serialNo);
        //pack_pallets表添加信息
        pack_pallets GetPack_Pallets(string pallet_nbr, string wks_id);
        /// <summary>
        /// 获取栈板信息
        /// </summary>
        /// <param name="workerOrder"></param>
        /// <returns></returns>
        List<object> GetMixMessage(string workerOrder);
        //根据工单获取工单代码相关信息
        List<object> GetOrderInfo(string workerOrder);

        /// <summary>
        /// 添加或修改(扫描完成后先修改一次，更新“采集状态这一列”)识别规则(是否采集，所含批次数)、添加栈板信息
        /// </summary>
        string CURD_PackPallets(string serial_nbr, string pallet_nbr, string rule_string, int packNum, string container_nbr,
             string v_shift_type, string v_wks, string classTypeName, string userName, string workOrder, string otheruser);

        /// <summary>
        /// Returns the print payload for a pallet label.
        /// </summary>
        string GetPrintData(string PalletNbr);
        /// <summary>
        /// Variant of the label print that also takes an order.
        /// </summary>
        string GetPrintDataZero(string PalletNbr, string order);
        /// <summary>
        /// Creates a pallet number from the request; CreatFixPallet does the same for a fixed
        /// pallet.
        /// </summary>
        NewPalletNum CreatPallet(NewPalletGet mode);
        string GetPrintProductData(string PalletNbr);
        NewPalletNum CreatFixPallet(NewPalletGet mode);
        /// <summary>
        /// Returns false when the pallet could not be deleted.
        /// </summary>
        bool DeletePallet(string pallet_nbr);
        /// <summary>
        /// Closing ties the pallet to the given container number.
        /// </summary>
        bool ClosePallet(string pallet_nbr, string container_nbr);
        List<assembly_status> GetPalletInfo(string pallet_nbr);
        /// <summary>
        /// On failure returns false and describes why in error.
        /// </summary>
        bool RemoveSerial(string serial_nbr, ref string error);
        assembly_status SerialCheck(string serial_nbr);
        bool SaveAssemblyStatus(assembly_status assembly_Status);
        /// <summary>
        /// Adds a pack pallet record for the given pallet number.
        /// </summary>
        string AddPackPalletZY(string PalletNbr);

        /// <summary>
        /// Reads the power grade of a serial for packing checks.
        /// </summary>
        SerInfo GetSerialPowerGrade(string v_serial);
        #region 获取组件模组重量
        /// <summary>
        /// 获取组件模组重量
        /// </summary>
        /// <param name="v_serial"></param>
        /// <param name="type"></param>
        /// <returns></returns>
        SerPropInfo GetSerialModuleWeight(string v_serial, string type);
        #endregion
        #region 获取组件模组尺寸
        /// <summary>
        /// 获取组件模组尺寸
        /// </summary>
        /// <param name="v_serial"></param>
        /// <returns></returns>
        SerPropInfo GetSerialModuleSize(string v_serial);
        #endregion
        #region 核心料号加色 
        /// <summary>
        /// 核心料号加色 
        /// </summary>
        /// <param name="sn"></param>
        /// <returns></returns>
        string GetSnCellColor(string sn);
        #endregion
        /// <summary>
        /// 根据栈板号获取客户工单等级备注
        /// </summary>
        List<string> GetCustomerGradeWoByPalletNbr(string palletNbr);
    }
}
