using System.Collections.Generic;
using System.Data;
using WebMes_L8.Domain.ViewModel;
using WebMes_L8.Infrastructure.Entity.L8;

namespace WebMes_L8.Infrastructure.Interfaces.IWorkOrder
{
    /// <summary>
    /// Repository for per-serial assembly status: grades, pallet, process step, labelling and work
    /// order binding.
    /// </summary>
    public interface IAssemblyStatusRepository : IRepository<assembly_status>
    {

        List<assembly_status> GetAssemblyStatusByWorkOrder(string workOrder);

        /// <summary>
        /// Returns untyped rows, so callers depend on the column names the query produces.
        /// </summary>
        List<object> GetStatusForSeparator();

        /// <summary>
        /// Checks the status of the serials referred to by the delete model.
        /// </summary>
        List<assembly_status> CheckOption(DeleteSourceModel model);

        List<assembly_status> GetAssemblyStatusBySerialNal(string serialNal);

        /// <summary>
        /// Together with GetFirstBarCode, gives the two ends of a work order's serial range.
        /// </summary>
        List<assembly_status> GetLastBarCode(string workOrder);

        List<assembly_status> GetFirstBarCode(string workOrder);

        List<object> GetAssemblyStatusByPalletNbr(string PalletNbr);

        /// <summary>
        /// Runs the caller's SQL text and maps the result to barcode info.
        /// </summary>
        List<BarCodeInfo> ExecuteSqlGetData(string sql);

        bool Insert(assembly_status data);

        /// <summary>
        /// Returns serials from the first barcode to the last barcode with the given suffix, for
        /// reprinting.
        /// </summary>
        List<assembly_status> Reprint(string firstBarCode, string lastBarCode, string suffix);

        //IMES_MT_G8_PACK的assembly_status新增方法（Begin）
        #region IMES_MT_G8_PACK新增方法

        /// <summary>
        /// 根据SQL语句查询assembly_status的数据
        /// 传过来sql参数   sql = "SELECT DISTINCT serial_nbr FROM assembly_status WHERE pallet_nbr = 'xxx'"
        /// 返回 assembly_status
        /// </summary>
        /// <param name="sqlParam"></param>
        /// <returns></returns>
        List<object> GetAssemblyStatusBySql(string sqlParam);

        #endregion
        //IMES_MT_G8_PACK的assembly_status新增方法（End）

        /// <summary>
        /// 传过来sql参数
        /// sql = "SELECT COUNT(is_use_download) FROM assembly_status WHERE serial_nbr = 'xxx' AND is_use_download = 'xxx'";
        /// 返回个数count
        /// </summary>
        /// <param name="sql"></param>
        /// <returns></returns>
        int GetBarIsUseDownloadBySql(string sql);

        /// <summary>
        /// 传过来sql参数查询是否已下载
        /// sql = "SELECT COUNT(is_have_label) FROM assembly_status WHERE serial_nbr = 'xxx'";
        /// 返回个数count
        /// </summary>
        /// <param name="sql"></param>
        /// <returns></returns>
        int GetBarIsDownloadBySql(string sql);

        /// <summary>
        /// Runs the caller's SQL text to read nameplate grade data.
        /// </summary>
        List<object> GetNPGradeDataBySql(string sqlParam);

        /// <summary>
        /// Takes an array of QR data entries; an empty array gives nothing to look up.
        /// </summary>
        List<object> getqrCode(qrDataList[] model);

        List<object> getqrCodeList();

        /// <summary>
        /// Finds the maximum process index among the serials between the first and last serial of
        /// the work order.
        /// </summary>
        assembly_status GetMaxProcessIdx(string firstSerial, string lastSerial, string workOrder);

        /// <summary>
        /// Finds the serial that comes after the current sequence code within the same work order.
        /// </summary>
        assembly_status GetNextSerialNbrByWaterCode(string currentWaterCode, string workOrder);

        /// <summary>
        /// Like the other range lookups, uses the first and last serial together with the work
        /// order.
        /// </summary>
        List<assembly_status> GetWeldNum(string firstSerial, string lastSerial, string workOrder);

        //传工序号
        List<assembly_status> GetBatchSerial(string firstSerial, string lastSerial, string workOrder, string processIdx);

        /// <summary>
        /// Serials between the first and last serial that are candidates for rolling back a weld
        /// step.
        /// </summary>
        List<assembly_status> GetWeldRollback(string firstSerial, string lastSerial);

        //二级焊接火花检
        bool UpdateForWeld(string processCode, string process_idx, string serialNbr);

        /// <summary>
        /// Takes the process index as an int here but as a string in UpdateForWeld, so callers must
        /// convert it.
        /// </summary>
        bool UpdateForRollback(string processCode, int processIdx, string firstSerial, string lastSerial);

        /// <summary>
        /// Returns the detailed check result for a single serial.
        /// </summary>
        object GetBarCodeCheckDetail(string serialNbr);

        /// <summary>
        /// 获取片源的电池功率分档
        /// </summary>
        /// <param name="palletNbr"></param>
        /// <returns></returns>
        object GetCalPower(string palletNbr);

        /// <summary>
        /// 获取片源的片种
        /// </summary>
        /// <param name="palletNbr"></param>
        /// <returns></returns>
        object GetCellType(string palletNbr);

        /// <summary>
        /// 获取片源的最小值
        /// </summary>
        /// <param name="palletNbr"></param>
        /// <returns></returns>
        object GetPMax(string palletNbr);

        /// <summary>
        /// 将栈板置空
        /// </summary>
        /// <param name="palletNbr"></param>
        /// <returns></returns>
        bool DeletePallet(string palletNbr);

        //更新组件为101
        bool UpdateForBarCodeCheck(string serialNbr);

        /// <summary>
        /// Queue-time check for a serial, based on the work order, area and the previous
        /// workstation type.
        /// </summary>
        object GetQTime(string workOrder, string lastWksType, string serial, string areaCode);

        /// <summary>
        /// Returns the data needed to build a pallet, starting from one serial.
        /// </summary>
        object GetDataForCreatePallet(string serialNbr);

        //条码转工单更新字段：laminationline：EL区域线体-linearea：组件区域EL字段可勿更新
        bool UpdateForPalletTransToWo(string workOrder, List<string> palletList);

        /// <summary>
        /// 点击组件扫描和100出站输入条码 进行判定
        /// </summary>
        /// <param name="serialNbr"></param>
        /// <returns></returns>
        object GetQualityInfo(string serialNbr);

        /// <summary>
        /// 更新EL等级、EX等级、最终分档
        /// 查询assembly_status表预警信息
        /// </summary>
        /// <param name="serialStatus"></param>
        /// <param name="serialNbr"></param>
        /// <returns></returns>
        bool UpdateSerialStatus(string serialStatus, string serialNbr);

        /// <summary>
        /// 记录跳片和预警时 更新数据库
        /// </summary>
        /// <param name="serialStatus"></param>
        /// <param name="serialNbr"></param>
        /// <param name="exGrade"></param>
        /// <param name="elGrade"></param>
        /// <param name="finalGrade"></param>
        /// <returns></returns>
        bool UpdateSerialStatus(string serialStatus, string serialNbr, string exGrade, string elGrade, string finalGrade);

        /// <summary>
        /// 记录跳片和预警时 更新数据库
        /// </summary>
        /// <param name="serialNbr"></param>
        /// <param name="exGrade"></param>
        /// <param name="finalGrade"></param>
        /// <returns></returns>
        bool UpdateSerialStatus(string serialNbr, string exGrade, string finalGrade);

        //批量更新序列号状态
        bool UpdateStatusBatch(List<string> serialNbrList, string status);

        #region 贴标
        /// <summary>
        /// 执行存储过程:更新sealed_carton_label_log与assembly_labellog2
        /// </summary>
        /// <param name="palletNbr"></param>
        /// <returns></returns>
        DataColumn ExecSpMarkLabelZx(string palletNbr);

        /// <summary>
        /// 执行存储过程:更新Jy_label_log与assembly_labellog2
        /// </summary>
        /// <param name="palletNbr"></param>
        /// <returns></returns>
        DataColumn ExecSpMarkLabelJy(string palletNbr);

        /// <summary>
        /// 执行存储过程:更新OEM_label_log与assembly_labellog2
        /// </summary>
        /// <param name="palletNbr"></param>
        /// <returns></returns>
        DataColumn ExecSpMarkLabelOem(string palletNbr);

        /// <summary>
        /// 托盘盒贴标备注
        /// </summary>
        /// <param name="palletNbr"></param>
        /// <param name="remark"></param>
        /// <returns></returns>
        DataColumn ExecSpMarkLabelRemark(string palletNbr, string remark);

        #endregion 贴标


        //立即改工单方法（Begin）

        /// <summary>
        /// 获取该工单指定前缀的最大流水号
        /// </summary>
        /// <param name="workOrder">工单号</param>
        /// <param name="prefix">前缀</param>
        /// <param name="suffix">后缀</param>
        /// <returns>返回最大流水号</returns>
        object GetMaxSerialNbr(string workOrder, string prefix, string suffix);


        /// <summary>
        /// 更新异常工单
        /// </summary>
        /// <param name="targetWorkOrder">通过工单Entity实例化后的目标工单结果</param>
        /// <param name="sn">一个固定值 此处为1</param>
        /// <returns>返回是否更新成功</returns>
        bool UpdateExWorkOrder(wo_mfg targetWorkOrder, string sn);

        /// <summary>
        /// 更新工单方法
        /// </summary>
        /// <param name="WorkOrderImport">通过工单Entity模型传入的参数</param>
        /// <param name="sn">一个固定值 此处为1</param>
        /// <returns>返回是否更新成功</returns>
        bool UpdateWorkOrder(New_WorkOrder_info WorkOrderImport, string sn);

        //立即改工单方法（End）


        //电站信息反馈新增方法（Begin）
        /// <summary>
        ///  WMS调用产品等级查询接口
        /// </summary>
        /// <param name="pack_nbr"></param>
        /// <returns></returns>
        List<object> getAssessStatusInfoToWMS(string[] pack_nbr);
        //电站信息反馈新增方法（End）


        //DLL提供出去的方法（Begin）
        object GetSnCellColor(string sn);

        /// <summary>
        /// Writes the cell color for a weld serial.
        /// </summary>
        bool UpdateColorForWeld(string cellColor, string serialNbr);

        //DLL提供出去的方法（End）


        //电芯使用情况
        List<trace_componnet_lot> GetMaterialMessage(string serials);


        //批量查询分档信息：根据序列号,(a.is_row_lock='Y')
        assembly_status[] Get(string[] serialNbr);

        //条码转工单方法：更新序列号工单关系 code_no and workorder
        void SetWorkorder(string serial_nbr, string workorder);

        #region CUT_SEPARATOR
        //取过站工位组
        List<config_process> GetProcessGroup(string sql);
        #endregion


        //保存条码转工单记录
        string InsertSerialTransWoLog(serial_transwo_log log);

        // 分档包装（NormalPackService.DoGradingPack）
        /// <summary>
        /// 按序列号取组件
        /// </summary>
        List<assembly_status> QueryBlendingList(string[] serials);
        /// <summary>
        /// 组件所属工单的客户在等级关系中配置的最终等级
        /// </summary>
        string[] QueryConfigGrade(string[] serials);
        /// <summary>
        /// 最终等级在 grades 之中（grades 为空时不限）的组件各自的最终等级
        /// </summary>
        string[] QueryByGradeType(string[] serials, string[] grades);
        /// <summary>
        /// EL 等级与外观等级分别为给定值的组件数，一行，列 cnt
        /// </summary>
        List<dynamic> QueryByGrade(string[] serials, string elGrade, string exteriorGrade);
        /// <summary>
        /// 托盘料箱（E_BIN）中未消耗的物料，按 aiid 先进先出
        /// </summary>
        dynamic[] QueryConfigEBinRecord(string palletNbr, string matTypes, string[] grades);
        /// <summary>
        /// 标记料箱物料已消耗
        /// </summary>
        bool SetEBinUsed(int used, long aiid);
        /// <summary>
        /// 组件生码至今的天数
        /// </summary>
        int? GetModuleAge(string serial);
        /// <summary>
        /// 组件各次 IV 测试功率的平均值
        /// </summary>
        decimal? GetAvgPmax(string serial);
        /// <summary>
        /// 写入组件的平均功率与天数
        /// </summary>
        bool UpdateAvgPmaxAndAge(string serial, decimal? avgPmax, int? moduleAge);
        /// <summary>
        /// 记录成品包装条件
        /// </summary>
        bool AddFGPmaxRecord(pack_condition_file record);
    }
}
