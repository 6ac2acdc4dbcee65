using System;
using System.Collections.Generic;

namespace WebMes_L8.Domain.ViewModel
{
    /// <summary>
    /// 返工、报废传入参数
    /// </summary>
    public class DisableSNRequest
    {
        /// <summary>
        /// 工单
        /// </summary>
        public string workorder { get; set; }

        /// <summary>
        /// 组件序列号
        /// </summary>
        public List<string> serials { get; set; }
    }


    /// <summary>
    /// 补料提交数据参数
    /// </summary>
    public class ReplenishRequest
    {
        /// <summary>
        /// 提交补料的序列号
        /// </summary>
        public string SerialSource { get; set; }
        /// <summary>
        /// 目标补料序列号
        /// </summary>
        public string SerialDest { get; set; }
        /// <summary>
        /// 补料目标序列号的工序
        /// </summary>
        public string Process { get; set; }
        /// <summary>
        /// 物料消减代码
        /// </summary>
        public string Deduct { get; set; }
    }


    /// <summary>
    /// 物料组装
    /// </summary>
    public class AssemblyMode
    {
        /// <summary>
        /// 序列
        /// </summary>
        public string serial_nbr { get; set; }
        /// <summary>
        /// 制造单
        /// </summary>
        public string workorder { get; set; }
        /// <summary>
        /// 序列
        /// </summary>
        public int? serial_process_idx { get; set; }
        /// <summary>
        /// 工序
        /// </summary>
        public string process_code { get; set; }
        /// <summary>
        /// 制造单
        /// </summary>
        public int? wo_process_idx { get; set; }
    }

    /// <summary>
    /// 序列号组件追溯信息
    /// </summary>
    public class SerialTraceInfo
    {
        /// <summary>
        /// 生产计划
        /// </summary>
        public string schedule_nbr { get; set; }
        /// <summary>
        /// 班次
        /// </summary>
        public int? shift_type { get; set; }
        /// <summary>
        /// 操作员
        /// </summary>
        public string operators { get; set; }
        /// <summary>
        /// 工站
        /// </summary>
        public string wks_id { get; set; }
        /// <summary>
        /// 组件信息
        /// </summary>
        public string part_type { get; set; }
        /// <summary>
        /// 组件
        /// </summary>
        public string part_nbr { get; set; }
        /// <summary>
        /// 供应商
        /// </summary>
        public string supplier_code { get; set; }
        /// <summary>
        /// 供应商批次
        /// </summary>
        public string lot_nbr { get; set; }
    }


    /// <summary>
    /// 获取工单ID，产品状态（SP/TB），物料消减，客户接收
    /// </summary>
    public class SPWksAndComponentRequest
    {

        /// <summary>
        /// 序列号
        /// </summary>
        public string v_serial { get; set; }
        /// <summary>
        /// 工单
        /// </summary>
        public string v_schedule { get; set; }
        /// <summary>
        /// 工位号
        /// </summary>
        public string v_wks { get; set; }
        /// <summary>
        /// 工序代码
        /// </summary>
        public string v_process_code { get; set; }
        /// <summary>
        /// 序列号状态  填写writeFinde
        /// </summary>
        public string v_ser_status { get; set; }

        /// <summary>
        /// 班次
        /// </summary>
        public string v_shift_type { get; set; }
        /// <summary>
        /// 操作员
        /// </summary>
        public string v_operator { get; set; }
        /// <summary>
        /// 插入追溯信息数据
        /// </summary>
        public List<SerialTraceInfo> info { get; set; }
 
        /// <summary>
        /// Sits apart from v_operator. Both are sent, and nothing in this model ties one to the
        /// other.
        /// </summary>
        public string username { get; set; }
    }

    /// <summary>
    /// 生成序列号，获取序列号，校验创建，更新数量
    /// </summary>
    public class TransMoonTransWoRequest
    {
        /// <summary>
        /// 工单
        /// </summary>
        public string workorder { get; set; }
        /// <summary>
        /// 类型  原料表增加一个storage_type的方法确认这个方法 一个批次有多少数量 最后还要再走一遍公用的upsert_material_batch方法
        /// </summary>
        public string type { get; set; }

        /// <summary>
        /// 生成数量
        /// </summary>
        public int? number { get; set; }
    }
    /// <summary>
    /// 批次
    /// </summary>
    [Serializable]
    public class BatchSyncModel
    {
        /// <summary>
        /// 物料代码
        /// </summary>

        public string MatCode { get; set; }

        /// <summary>
        /// 批次
        /// </summary>
        public string BatchNumber { get; set; }

        /// <summary>
        /// 数量
        /// </summary>
        public decimal Count { get; set; }


    }
    /// <summary>
    /// 原料同步
    /// </summary>
     [Serializable]
    public class MaterialSyncModel
    {
        /// <summary>
        /// 物料代码
        /// </summary>
        public string MatCode { get; set; }

        /// <summary>
        /// 描述
        /// </summary>
        public string MatDesc { get; set; }

        /// <summary>
        /// 单位
        /// </summary>
        public string Unit { get; set; }
    }

    /// <summary>
    /// 供应商同步模型
    /// </summary>
    [Serializable]
    public class SupplierSyncModel
    {
        /// <summary>
        /// 供应商代码
        /// </summary>
        public string SupplierCode { get; set; }

        /// <summary>
        /// 描述
        /// </summary>
        public string SupplierDesc { get; set; }
    }
    /// <summary>
    /// AGV调用模型
    /// </summary>
    [Serializable]
    public class AgvCallModel
    {
        /// <summary>
        /// 线体
        /// </summary>
        public string Line { get; set; }
        /// <summary>
        /// 工站
        /// </summary>
        public string WksId { get; set; }
        /// <summary>
        /// AGV设备编码
        /// </summary>
        public string AgvCode { get; set; }
        /// <summary>
        /// 子批次信息
        /// </summary>
        public string SubBatchNumber { get; set; }

        /// <summary>
        /// 讯号（ACT/LACK）
        /// </summary>
        public string Signal { get; set; } = "LACK";
    }
}
