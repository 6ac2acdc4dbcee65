using System.Collections.Generic;
using System.Dynamic;
using WebMes_L8.Domain.ViewModel;
using WebMes_L8.Infrastructure.Entity.L8;

namespace WebMes_L8.Application.Services.IService.IPreparation
{
    /// <summary>
    /// 生产准备服务
    /// </summary>
    public interface ICreateBarCodeService
    {
        /// <summary>
        /// 获取对应的打印对象
        /// </summary>
        /// <returns></returns>
        List<object> GetWorkStationOption();

        /// <summary>
        /// 获取打印条码的分页工单信息
        /// </summary>
        /// <param name="model"></param>
        /// <returns></returns>
        PageItem<object> GetPage(SearchWoForBarCodeModel model);

        /// <summary>
        /// 获取需要打印条码工序
        /// </summary>
        /// <param name="areaCode"></param>
        /// <returns></returns>
        List<object> GetWoForBarCode(string areaCode);

        /// <summary>
        /// 获取工单最后条码
        /// </summary>
        /// <param name="workOrder"></param>
        /// <param name="lastBarCode"></param>
        /// <returns></returns>
        string GetLastBarCode(string workOrder, out string lastBarCode);
        /// <summary>
        /// 获取工单首条码
        /// </summary>
        /// <param name="workOrder"></param>
        /// <returns></returns>
        string GetFirstBarCode(string workOrder);
        /// <summary>
        /// 获取标记笔选择项
        /// </summary>
        /// <returns></returns>
        List<config_marklabels> GetMarkLabelOption();
        /// <summary>
        /// 创建条码
        /// </summary>
        /// <param name="model">条码生成的前端model</param>
        /// <param name="user">操作员</param>
        /// <returns></returns>
        string CreateBarCode(CreateBarCodeModel model, string user, out ReturnPrintModel printText, out List<assembly_status> tableData);


        /// <summary>
        /// 补打小票
        /// </summary>
        /// <param name="model"></param>
        /// <param name="user"></param>
        /// <param name="printText"></param>
        /// <returns></returns>
        string ReprintBarCode(ReprintBarCodeModel model, string user, out ReturnPrintModel printText);

        /// <summary>
        /// Writes power data for the listed serial numbers of the work order.
        /// </summary>
        void DoWritePower(string workOrder, List<string> serials);

        /// <summary>
        /// 获取条码对应的更换小工具记录
        /// </summary>
        List<AssemblyMode> GetAssemblyStatusList(string code);

        //串焊下料刷新调用函数
        int GetBarIsUseDownload(string SerialSource);

        //单玻下料刷新调用函数
        int GetBarIsDownload(string code);

        //组件返修段铭功能调用的序列号信息
        List<SerialTraceInfo> GetWorkstationVisitlist(string process_code, string serial_nbr);

        /// <summary>
        /// MES：SN对应物料等上传到SAP，并对电池片和组件进行“独立”“组件信息禁用接口”
        /// SAP抛物料条码，对手工上料贴码的物料投料锁定出站
        /// 组件信息传SAP，判断是否有人工条码，有，flux段铭补料
        /// 解决组件已调用传SAP数据后，需要做返修，系统记录原有物料不作变更，记录调组件批次条码接口，以保证数据SAP、MES正确。
        /// </summary>
        /// <returns></returns>
        string ComponentReplenish(SPWksAndComponentRequest req, string process, bool deduct);

        /// <summary>
        /// 生成SN码
        /// </summary>
        /// <param name="model"></param>
        /// <returns></returns>
        string CreateMaxWaterCode(CreateBarCodeModel model);

        /// <summary>
        /// 根据开始和结束序列号检查是否数量一致
        /// </summary>
        /// <param name="firstSerial"></param>
        /// <param name="secondSerial"></param>
        /// <returns></returns>
        bool CheckBarcodeNormal(string firstSerial, string secondSerial);

        /// <summary>
        /// 获搬月转线中工单
        /// </summary>
        /// <param name="workOrder"></param>
        /// <returns></returns>
        List<TransMoonTransWoRequest> GetWoCanTransInfo(string workOrder);

        /// <summary>
        /// 获取条码信息 id
        /// </summary>
        /// <param name="model"></param>
        /// <returns></returns>
        List<SnReponseModel> GetAllSNPrintInfo(SnRequestModel model);

        /// <summary>
        /// 单SN禁用
        /// </summary>
        /// <param name="request"></param>
        /// <returns></returns>
        int DisableSN(DisableSNRequest request);

        /// <summary>
        /// 获取禁用错误的SN码
        /// </summary>
        /// <param name="request"></param>
        /// <returns></returns>
        List<string> GetErrorSerials(DisableSNRequest request);

        /// <summary>
        /// SN补发
        /// </summary>
        /// <param name="request"></param>
        /// <returns></returns>
        int ReissueSN(DisableSNRequest request);

        /// <summary>
        /// 获取销售订单明细
        /// </summary>
        /// <param name="saleorder">销售订单</param>
        /// <returns></returns>
        List<OrderDataDetail> GetOrderDataDetail(string saleorder);
    }
}
