using System.Collections.Generic;

namespace WebMes_L8.Domain.ViewModel
{
    /// <summary>
    /// 请求点检服务器的请求参数
    /// </summary>
    public class DianziModel
    {
        /// <summary>
        /// 序列号
        /// </summary>
        public string SerialNum { get; set; }
        /// <summary>
        /// 图片所在路径
        /// </summary>
        public string Path { get; set; }
        /// <summary>
        /// 工序号
        /// </summary>
        public string ProcessCode { get; set; }
    }
    /// <summary>
    /// 人工滴加统计中set请求的参数
    /// </summary>
    public class AddFragmentModel
    {
        /// <summary>
        /// 统计日期
        /// </summary>
        public string StatisticsDate { get; set; }
        /// <summary>
        /// 区域编号
        /// </summary>
        public string AreaCode { get; set; }
        /// <summary>
        /// 线别
        /// </summary>
        public string LineId { get; set; }
        /// <summary>
        /// 班次
        /// </summary>
        public int ShiftType { get; set; }
        /// <summary>
        /// 材料损耗
        /// </summary>
        public double MaterialLoss { get; set; }
        /// <summary>
        /// 机械性损耗
        /// </summary>
        public double MachineLoss { get; set; }
        /// <summary>
        /// 串焊损坏
        /// </summary>
        public double StringLoss { get; set; }
        /// <summary>
        /// 制程工序叠合工序产能
        /// </summary>
        public double LaminatedCapacity { get; set; }
        /// <summary>
        /// 电池片计件法
        /// </summary>
        public double CellCost { get; set; }
        /// <summary>
        /// 丝印叠合损耗
        /// </summary>
        public double FoldLoss { get; set; }
        /// <summary>
        /// 碎片率
        /// </summary>
        public decimal FragmentRate { get; set; }
        /// <summary>
        /// 目标碎片率
        /// </summary>
        public decimal TargetRate { get; set; }
        /// <summary>
        /// 拣选数量
        /// </summary>
        public double PickingQuantity { get; set; }
        /// <summary>
        /// 投入数量
        /// </summary>
        public double InputQuantity { get; set; }
        /// <summary>
        /// 良率
        /// </summary>
        public decimal Yield { get; set; }
        /// <summary>
        /// 人工损耗
        /// </summary>
        public double ArtificialLoss { get; set; }

        /// <summary>
        /// Id picks the row to update. Zero is the int default when no Id is sent.
        /// </summary>
        public int Id { get; set; }
    }
    /// <summary>
    /// 计划产量set请求数据的定义
    /// </summary>
    public class DailyProductionPlanModel
    {
        /// <summary>
        /// 表格id
        /// </summary>
        public int Id { get; set; }
        /// <summary>
        /// 计划日期
        /// </summary>
        public string PlanDate { get; set; }
        /// <summary>
        /// 工单
        /// </summary>
        public string WorkOrder { get; set; }
        /// <summary>
        /// 功率档位
        /// </summary>
        public string PowerGrade { get; set; }
        /// <summary>
        /// 计划数量
        /// </summary>
        public string PlanQty { get; set; }
        /// <summary>
        /// 班次
        /// </summary>
        public string Shift { get; set; }
    }
    /// <summary>
    /// 日生产能耗的请求数据的定义
    /// </summary>
    public class DailyPackingPlanModel
    {
        /// <summary>
        /// 计划日期
        /// </summary>
        public string PlanDate { get; set; }
        /// <summary>
        /// 计划产量
        /// </summary>
        public string PlanQty { get; set; }
        /// <summary>
        /// 班次
        /// </summary>
        public string Shift { get; set; }
    }

    /// <summary>
    /// PlanDate and PlanQty are strings, so any date or number check happens where the model is
    /// consumed.
    /// </summary>
    public class DailyEnergyConsumeModel
    {
        /// <summary>
        /// 计划时间
        /// </summary>
        public string PlanDate { get; set; }
        /// <summary>
        /// 计划产量
        /// </summary>
        public string PlanQty { get; set; }
    }

    /// <summary>
    /// The rate fields are strings, so their format is whatever the client sends.
    /// </summary>
    public class InputRateModel
    {
        /// <summary>
        /// 工单
        /// </summary>
        public string WorkOrder { get; set; }
        /// <summary>
        /// 叠层A级率
        /// </summary>
        public string ARate { get; set; }
        /// <summary>
        /// 叠层碎片率
        /// </summary>
        public string Fragement { get; set; }
        /// <summary>
        /// 返工一次叠层合格率
        /// </summary>
        public string OnceRate { get; set; }
        /// <summary>
        /// 叠层组件返工率
        /// </summary>
        public string StackingBack { get; set; }
        /// <summary>
        /// 串焊组件返工率
        /// </summary>
        public string StringBack { get; set; }
    }

    /// <summary>
    /// Headcounts are carried as strings for each date and shift.
    /// </summary>
    public class InputNumberModel
    {
        /// <summary>
        /// 统计日期
        /// </summary>
        public string StatisticsDate { get; set; }
        /// <summary>
        /// 班次
        /// </summary>
        public string Shift { get; set; }
        /// <summary>
        /// 上班人数
        /// </summary>
        public string OnDuty { get; set; }
        /// <summary>
        /// 出勤人数
        /// </summary>
        public string OutDuty { get; set; }
    }

    /// <summary>
    /// Consumption figures are strings, one per statistics date.
    /// </summary>
    public class ConsumptionModel
    {
        /// <summary>
        /// 统计日期
        /// </summary>
        public string StatisticsDate { get; set; }
        /// <summary>
        /// 单位组件目标耗
        /// </summary>
        public string SglTgtCsm { get; set; }
        /// <summary>
        /// 单位组件实际耗
        /// </summary>
        public string SglActCsm { get; set; }
        /// <summary>
        /// 生产实际总耗电
        /// </summary>
        public string ActCsm { get; set; }
        /// <summary>
        /// 单位下线耗
        /// </summary>
        public string NoLdCsm { get; set; }
        /// <summary>
        /// 生产设备耗
        /// </summary>
        public string PrdDevCsm { get; set; }
        /// <summary>
        /// 公用设备耗
        /// </summary>
        public string PubDevCsm { get; set; }
        /// <summary>
        /// 叠焊设备能耗
        /// </summary>
        public string WkCsm { get; set; }
        /// <summary>
        /// 天然气
        /// </summary>
        public string Gas { get; set; }
    }
    /// <summary>
    /// 请求电子看板接口，保存
    /// </summary>
    public class ELdownloaddogModel
    {
        /// <summary>
        /// 图片路径
        /// </summary>
        public string url { get; set; }
        /// <summary>
        /// 图片数量
        /// </summary>
        public long size { get; set; }
        /// <summary>
        /// 保存地址
        /// </summary>
        public string path { get; set; }
    }
    /// <summary>
    /// EL修复数据请求体
    /// </summary>
    public class RepairElModel
    {
        /// <summary>
        /// EL信息列表
        /// </summary>
        public List<ELInfos> ELlist { get; set; }
        /// <summary>
        /// Prefix joined with each ELInfos.Url to form the stored path.
        /// </summary>
        public string pathPrefix { get; set; }
    }

    /// <summary>
    /// Adds a formatted time string and a relative URL to the inherited EL record.
    /// </summary>
    public class ELInfos: ELData
    {
        /// <summary>
        /// 时间转化
        /// </summary>
        public string Times { get; set; }

        /// <summary>
        /// 存储的相对路径
        /// </summary>
        public string Url { get; set; }
    }

    /// <summary>
    /// 获取对应产品线下的序列编码漏项
    /// </summary>
    public class CellDefecListResquest
    {
        /// <summary>
        /// 车间
        /// </summary>
        public string AreaCode { get; set; }
        /// <summary>
        /// 时间
        /// </summary>
        public string Time { get; set; }
    }
    /// <summary>
    /// 编辑添加数据
    /// </summary>
    public class CellDefectAddOrEditRequest:WebMes_L8.Infrastructure.Entity.L8.cell_defect_detail
    {
    }
    /// <summary>
    /// 单个删除
    /// </summary>
    public class CellDefectDetailDeleteRequest
    {
        /// <summary>
        /// id
        /// </summary>
        public int Id { get; set; }
    }

    /// <summary>
    /// Base for response models such as SerInfo and SerPropInfo that must carry an error message
    /// next to their data.
    /// </summary>
    public class Error
    {
        public string ErrorMsg { get; set; }
    }
}
