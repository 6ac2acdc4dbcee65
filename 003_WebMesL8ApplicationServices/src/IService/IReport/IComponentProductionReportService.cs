using System.Collections.Generic;
using WebMes_L8.Domain.ViewModel;
using WebMes_L8.Infrastructure.Domain.ViewModel;
using WebMes_L8.Infrastructure.Entity.L8;

namespace WebMes_L8.Application.Services.IService.IReport
{
    /// <summary>
    /// Contract for module production reports: EL and IV lookups, OEM controls, daily plans, input
    /// rates, consumption and cell defect records.
    /// </summary>
    public interface IComponentProductionReportService
    {
        /// <summary>
        /// 通过条码获取组件生产工单信息
        /// </summary>
        /// <param name="model"></param>
        /// <param name="result"></param>
        /// <returns></returns>
        string GetMakingProduct(MakingProductModel model,out MakingProductReturnModel result);

        /// <summary>
        /// 通过号码获取EL图片信息
        /// </summary>
        /// <param name="elType"></param>
        /// <param name="elSource"></param>
        /// <param name="isList"></param>
        /// <param name="inputSerials"></param>
        /// <param name="barcodeType"></param>
        /// <param name="isDelegate"></param>
        /// <param name="startTime"></param>
        /// <param name="endTime"></param>
        /// <param name="wksId"></param>
        /// <returns></returns>
        ELData[] GetELInfor(string elType,string elSource,bool isList,string inputSerials,string barcodeType,bool isDelegate, string startTime, string endTime, string wksId);


        /// <summary>
        /// Same as GetELInfor, but accepts several EL types at once; matchPrefix controls whether
        /// the input serials are matched as prefixes.
        /// </summary>
        ELData[] GetELInforMultiple(string[] elType, string elSource, bool isList, string inputSerials, string barcodeType, bool isDelegate, string startTime, string endTime, string wksId, bool matchPrefix);

        /// <summary>
        /// 通过序列码或工单获取IV数据
        /// </summary>
        /// <param name="isList"></param>
        /// <param name="inputSerials"></param>
        /// <param name="barcodeType"></param>
        /// <param name="isDelegate"></param>
        /// <param name="isIVMore"></param>
        /// <param name="startTime"></param>
        /// <param name="endTime"></param>
        /// <returns></returns>
        List<dynamic> GetIVInfo(bool isList, string inputSerials, string barcodeType, bool isDelegate, bool isIVMore, string startTime, string endTime, string elType);


        /// <summary>
        /// Multi-type form of GetIVInfo, taking an array of EL types and the same matchPrefix
        /// switch as GetELInforMultiple.
        /// </summary>
        List<dynamic> GetIVInfoMultiple(bool isList, string inputSerials, string barcodeType, bool isDelegate, bool isIVMore, string startTime, string endTime, string[] elType, bool matchPrefix);

        /// <summary>
        /// 获取所有战略客户明细清单
        /// </summary>
        /// <returns></returns>
        List<object> GetList();

        /// <summary>
        /// 保存战略客户
        /// </summary>
        /// <param name="list"></param>
        /// <returns></returns>
        bool SaveData(List<oem_assembly_control> list);

        /// <summary>
        /// 通过工厂获取OEM组件清单
        /// </summary>
        /// <param name="plant_id"></param>
        /// <returns></returns>
        List<oem_assembly_control> DataList(string plant_id);

        /// <summary>
        /// Records EL image information for an OEM assembly under the given plant and image path,
        /// attributed to UserName.
        /// </summary>
        string AddOEMAssemblyElInfo(string panltId,string elPicPath, string UserName , oem_assembly asm);

        object GetSerialCard(string serialnum);

        /// <summary>
        /// 根据产品序列码查询相关数据串联结果
        /// </summary>
        /// <param name="serialnum"></param>
        /// <returns></returns>
        object GetSerialData(string serialnum);

        ImageRecord[] QueryAllImage(string serial_nbr);

        /// <summary>
        /// Shift times are looked up by the shift type passed as a string.
        /// </summary>
        object GetShiftTime(string shifttype);
        string AddFragmentDataJX(AddFragmentModel model);

        string EditFragmentDataJX(AddFragmentModel model);

        string AddOrEditDailyProductionPlanData(DailyProductionPlanModel model);
        string AddOrEditDailyPackingPlanData(DailyPackingPlanModel model);

        string AddOrEditInputRate(InputRateModel model);

        string AddOrEditInputNumber(InputNumberModel model);

        string AddOrEditConsumption(ConsumptionModel model);

        /// <summary>
        /// Input-rate rows are keyed by work order, so this delete takes only the work order.
        /// </summary>
        string DeleteInputRate(string WorkOrder);

        /// <summary>
        /// Input-number rows are keyed by date and shift together; both are needed to delete one.
        /// </summary>
        string DeleteInputNumber(string datetime, string shift);

        /// <summary>
        /// Consumption rows are keyed by date alone.
        /// </summary>
        string DeleteConsumption(string datetime);

        List<object> GetFragmentData(string areacode,string line);

        List<object> GetDailyProductionPlanData(string MonthBegin, string MonthEnd, string WorkOrder, string PowerGrade, string Shift);

        List<object> GetDailyPackingPlanData(string MonthBegin, string MonthEnd, string Shift);


        List<object> GetInputRate();

        List<object> GetInputNumber();
        List<object> GetConsumption();

  

        /// <summary>
        /// Fragment data is deleted by its integer Id, unlike the plan and rate deletes, which use
        /// business keys.
        /// </summary>
        string DeleteFragmentData(int Id);

        /// <summary>
        /// 获取IV图片
        /// </summary>
        /// <param name="serialnum"></param>
        /// <param name="processcode"></param>
        /// <returns></returns>
        dynamic QueryImageSql(string serialnum,string processcode);



        /// <summary>
        /// Imports IV data described by the model and returns a message string.
        /// </summary>
        string IVInport(IVInportModel model);

        string ComponentVerdict(ComponentVerdictModel model);

        /// <summary>
        /// create_date and endtime bound the search range for component verdicts.
        /// </summary>
        List<searchComponentVerdictList> GetComponentVerdict(string serial_nbr, string grade, string create_date,string endtime);

        /// <summary>
        /// 查询组件终测等级线别结果
        /// </summary>
        /// <param name="model"></param>
        /// <returns></returns>
        List<SetELSiteModel> GetElSiteList(GetELSiteModel model);

        /// <summary>
        /// --查询电池片缺陷详细明细
        /// </summary>
        /// <param name="requst"></param>
        /// <returns></returns>
        List<cell_defect_detail> ListGetCellDefectDetail(CellDefecListResquest requst, string userName);

        /// <summary>
        /// 新增或修改电池片缺陷详细
        /// </summary>
        /// <param name="request"></param>
        /// <param name="userName"></param>
        /// <returns></returns>
        bool AddOrEditCellDefectDetail(CellDefectAddOrEditRequest request, string userName, ref string msg);


        /// <summary>
        ///删除电池片缺陷详细
        /// </summary>
        /// <param name="request"></param>
        /// <param name="userName"></param>
        /// <returns></returns>
        bool DelelteCellDefectDetail(CellDefectDetailDeleteRequest request, ref string msg);
    }
}
