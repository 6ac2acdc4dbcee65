using Apewer.Source;
using System.Collections.Generic;
using WebMes_L8.Infrastructure.Entity.L8;
using WebMes_L8.Domain.ViewModel;

namespace WebMes_L8.Infrastructure.Interfaces.IProduce
{
    /// <summary>
    /// 工位过站信息表
    /// </summary>
    public interface ITraceWorkstationVisitRepository : IRepository<trace_workstation_visit>
    {
        /// <summary>
        ///  根据 工位ID获取 工位过站信息表
        /// </summary>
        /// <param name="wksId"></param>
        /// <returns></returns>
        List<trace_workstation_visit> GetCheckDataByWks(string wksId);
        /// <summary>
        /// Runs the given SQL text as it is and returns the rows, so callers must build that SQL
        /// with care.
        /// </summary>
        List<dynamic> GetDataBySql(string sqlParam);
        /// <summary>
        /// Saves one station visit record and returns an int result.
        /// </summary>
        int SaveTraceWorkstationVisit(trace_workstation_visit trace);
        /// <summary>
        /// 根据起止序列号删除过站信息（焊接回滚）
        /// </summary>
        /// <param name="firstSerial"></param>
        /// <param name="lastSerial"></param>
        /// <returns></returns>
        bool DeleteForWeldRollback(string firstSerial, string lastSerial);
        /// <summary>
        /// Gets the time span for a serial number measured from its last visit to the given station
        /// type.
        /// </summary>
        dynamic GetTimeSpan(string lastWksType, string serial);
        /// <summary>
        /// MES产量报表梳理
        /// </summary>
        /// <param name="model"></param>
        /// <returns></returns>
        List<MakingProductDetailModel> GetMakingProductReportDetail(MakingProductModel model);
        /// <summary>
        /// 组装产量
        /// </summary>
        /// <param name="model"></param>
        /// <returns></returns>
        List<MakingProductDetailModel> GetIvReportDetail(MakingProductModel model);
        /// <summary>
        /// 化成产量
        /// </summary>
        /// <param name="model"></param>
        /// <returns></returns>
        List<MakingProductDetailModel> GetElReportDetail(MakingProductModel model);
        /// <summary>
        /// 包装产量
        /// </summary>
        /// <param name="model"></param>
        /// <returns></returns>
        List<MakingProductDetailModel> GetPackReportDetail(MakingProductModel model);

        /// <summary>
        /// Returns the station visit history of one serial number, used when querying quality data.
        /// </summary>
        List<dynamic> GetTraceListForQuality(string serialNbr);
    }
}
