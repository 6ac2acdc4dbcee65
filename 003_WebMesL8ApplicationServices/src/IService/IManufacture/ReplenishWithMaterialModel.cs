using System;
using System.Collections.Generic;

namespace WebMes_L8.Application.Services.IService.IManufacture
{
    /// <summary>
    /// 物料查询条件模型
    /// </summary>
    public class MaterialLotQueryModel
    {
        /// <summary>
        /// 单个批次号
        /// </summary>
        public string lot_nbr { get; set; }

        /// <summary>
        /// 批次号列表
        /// </summary>
        public List<string> lot_nbrs { get; set; }

        /// <summary>
        /// 工单
        /// </summary>
        public string workorder { get; set; }
    }

    /// <summary>
    /// 物料补料请求模型
    /// </summary>
    public class ReplenishWithMaterialRequest
    {
        /// <summary>
        /// 电池片序列号列表
        /// </summary>
        public List<string> Serials { get; set; }

        /// <summary>
        /// 工作站ID
        /// </summary>
        public string WksId { get; set; }

        /// <summary>
        /// 工序编码
        /// </summary>
        public string Process { get; set; }

        /// <summary>
        /// 扣料标志：0未扣料、1已扣料、2无需扣料
        /// </summary>
        public string Deduct { get; set; }

        /// <summary>
        /// 操作人
        /// </summary>
        public string Operator { get; set; }

        /// <summary>
        /// 生产日期
        /// </summary>
        public DateTime? ClassTime { get; set; }

        /// <summary>
        /// 工单号，必填
        /// </summary>
        public string WorkOrder { get; set; }
        /// <summary>
        /// 材料列表
        /// </summary>
        public List<MaterialLotItem> Materials { get; set; }
    }
    /// <summary>
    /// 补料材料项
    /// </summary>
    public class MaterialLotItem
    {
        /// <summary>
        /// 物料批次号
        /// </summary>
        public string lot_nbr { get; set; }
    }

    /// <summary>
    /// 物料补料响应模型
    /// </summary>
    public class ReplenishWithMaterialResponse
    {
        /// <summary>
        /// 成功数量
        /// </summary>
        public int SuccessCount { get; set; }

        /// <summary>
        /// 失败数量
        /// </summary>
        public int FailCount { get; set; }

        /// <summary>
        /// 失败详情列表
        /// </summary>
        public List<ReplenishFailItem> FailList { get; set; }
    }

    /// <summary>
    /// 补料失败详情
    /// </summary>
    public class ReplenishFailItem
    {
        /// <summary>
        /// 电池片序列号
        /// </summary>
        public string SerialNo { get; set; }

        /// <summary>
        /// 失败原因
        /// </summary>
        public string Message { get; set; }
    }
}
