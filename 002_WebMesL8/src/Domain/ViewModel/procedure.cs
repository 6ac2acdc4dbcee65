using System.Collections.Generic;

namespace WebMes_L8.Domain.ViewModel
{
    /// <summary>
    /// 过程封装模型
    /// </summary>
    public class CkeckDateMode
    {
        /// <summary>
        /// 工单
        /// </summary>
        public string v_wo { get; set; }
        /// <summary>
        /// 产品代码
        /// </summary>
        public string v_product_code { get; set; }
        /// <summary>
        /// 当前工序顺序
        /// </summary>
        public string v_current_process_idx { get; set; }

        /// <summary>
        /// 序列号状态 1未检测 2在线 3停线 4缺陷
        /// </summary>
        public string v_serial_status { get; set; }
        /// <summary>
        /// 序列号托盘
        /// </summary>
        public string v_pallet_nbr { get; set; }
        /// <summary>
        /// 工序组ID
        /// </summary>
        public string v_process_group_id { get; set; }
        /// <summary>
        /// 冷冻时间
        /// </summary>
        public string v_freezing_time { get; set; }

        /// <summary>
        /// 总装机台
        /// </summary>
        public string v_area_code { get; set; }
        /// <summary>
        /// JIT工序特殊处理
        /// </summary>
        public string source_desc { get; set; }
    }

    /// <summary>
    /// 产品配置信息
    /// </summary>
    public class ConfigMode
    {
        /// <summary>
        /// Next, visited and last station types for the serial's route, as the procedure returns
        /// them.
        /// </summary>
        public string v_next_wks_type { get; set; }

        public string v_next_wks_type_desc { get; set; }


        public string v_visited_wks_type { get; set; }


        public string v_last_wks_type { get; set; }


        /// <summary>
        /// Description of the current process and code of the process before it.
        /// </summary>
        public string now_process_desc { get; set; }

        public string front_process { get; set; }


    }

    /// <summary>
    /// 过站
    /// </summary>
    public class ProcessMode
    {
        /// <summary>
        /// Nullable because the lookup may find no process step.
        /// </summary>
        public int? process_idx { get; set; }
    }

    /// <summary>
    /// 限制时间获取
    /// </summary>
    public class ConstraintMode
    {
        /// <summary>
        /// Time constraint between processes. v_time_last is the time elapsed so far, compared with
        /// v_constraint_time. Either value is null when no constraint row exists.
        /// </summary>
        public string v_constraint_type { get; set; }
        public int? v_constraint_time { get; set; }
        public int? v_time_last { get; set; }
    }

    /// <summary>
    /// 冷冻时间增加
    /// </summary>
    public class TimeMode
    {
        /// <summary>
        /// Freezing time to add. Null means none was returned.
        /// </summary>
        public int? v_time_span { get; set; }
    }

    public class LotInfoMode
    {
        /// <summary>
        /// Station and process that look up the lot.
        /// </summary>
        public string v_wks { get; set; }

        public string process_code { get; set; }
        /// <summary>
        /// 工单
        /// </summary>
        public string v_wo { get; set; }

        /// <summary>
        /// Material lot number to look up for the work order.
        /// </summary>
        public string v_lot_nbr { get; set; }


        /// <summary>
        /// 班次类型 1早班 2中班 3晚班
        /// </summary>
        public int shift_type { get; set; } = 1;

    }

    /// <summary>
    /// 查询班次产出
    /// </summary>
    public class PassNumMode
    {
        /// <summary>
        /// 机台
        /// </summary>
        public string WksId { get; set; }
        /// <summary>
        /// 班次类型
        /// </summary>
        public string ShiftType { get; set; }
        /// <summary>
        /// 班表时间
        /// </summary>
        public string ClassTime { get; set; }
    }

    /// <summary>
    /// 物料实体
    /// </summary>
    public class LotInfo
    {
        /// <summary>
        /// 物料类型
        /// </summary>
        public string v_part_type { get; set; }
        /// <summary>
        /// 物料代码
        /// </summary>
        public string v_part_nbr { get; set; }

        /// <summary>
        /// 物料批次工单
        /// </summary>
        public string v_lot_wo { get; set; }

        /// <summary>
        /// 剩余物料数量
        /// </summary>
        public decimal? v_lot_qty_remaining { get; set; }

        /// <summary>
        /// 物料消耗数量
        /// </summary>
        public decimal? v_serial_requirement { get; set; }
    }

    /// <summary>
    /// 批量工单查询返回对象
    /// </summary>
    public class LotInfoResponse
    {
        /// <summary>
        /// 错误信息
        /// </summary>

        public string ErrMsg { get; set; }
        /// <summary>
        /// 工单号
        /// </summary>

        public string WorkOrder { get; set; }
        /// <summary>
        /// 物料批次
        /// </summary>

        public List<object> WoBomlist { get; set; }

        /// <summary>
        /// 物料列表
        /// </summary>
        public List<object> LotList { get; set; }

        /// <summary>
        /// 剩余批次记录
        /// </summary>
        public List<object> RecordList { get; set; }
        /// <summary>
        /// 机台产量
        /// </summary>
        public int PassNum  { get; set; }

        /// <summary>
        /// 电池背板
        /// </summary>
        public List<object> EqpList { get; set; }

        /// <summary>
        /// 产品信息
        /// </summary>
        public object ProductInfo { get; set; }

        /// <summary>
        /// 打印模板代码
        /// </summary>
        public string TemplateCode { get; set; }

        /// <summary>
        /// 打印内容
        /// </summary>
        public string PrintText { get; set; }

        /// <summary>
        /// 婚庆次数警告
        /// </summary>
        public string WeddingMsg { get; set; }

        /// <summary>
        /// 过IV时间警告
        /// </summary>
        public string IcbMsg { get; set; }
        /// <summary>
        /// 工单过站时间
        /// </summary>
        public string passTime { get; set; }

        /// <summary>
        /// 信息提示
        /// </summary>
        public string m15Msg { get; set; } = "";


    }

    /// <summary>
    /// Part and supplier details of a lot, as the procedure returns them.
    /// </summary>
    public class lotGetMode
    {
        /// <summary>
        /// 物料代码
        /// </summary>
        public string v_p_part_nbr { get; set; }
        /// <summary>
        /// 物料描述
        /// </summary>
        public string v_p_part_desc { get; set; }
        /// <summary>
        /// 供应商代码
        /// </summary>
        public string v_p_supplier_code { get; set; }
        /// <summary>
        /// 供应商描述
        /// </summary>
        public string v_p_supplier { get; set; }
    }

    /// <summary>
    /// Power and current grades printed on the label.
    /// </summary>
    public class PrintBarce
    {
        /// <summary>
        /// 功率档位
        /// </summary>
        public string power_grade { get; set; }
        /// <summary>
        /// 电流档位
        /// </summary>
        public string current_grade { get; set; }
    }

    /// <summary>
    /// Colour value taken from the option source_desc.
    /// </summary>
    public class ColorData
    {
        /// <summary>
        /// 色彩
        /// </summary>
        public string source_desc { get; set; }
    }

    /// <summary>
    /// 物料数量不足的实体类
    /// </summary>
    public class LotNoEnough
    {
        /// <summary>
        /// 物料批次
        /// </summary>
        public string lot_nbr { get; set; }
        /// <summary>
        /// 物料类型
        /// </summary>
        public string part_type { get; set; }
        /// <summary>
        /// 物料编号
        /// </summary>
        public string part_nbr { get; set; }
        /// <summary>
        /// 工单号
        /// </summary>
        public string workorder { get; set; }
    }

    /// <summary>
    /// Work-order BOM row as displayed. Every field is a string, even the quantities, so any
    /// arithmetic must parse them first.
    /// </summary>
    public class BomListDto
    {
        /// <summary>
        /// 工单号
        /// </summary>
        public string workorder { get; set; }
        /// <summary>
        /// 材料编号
        /// </summary>
        public string bom_part_nbr { get; set; }
        /// <summary>
        /// 材料描述
        /// </summary>
        public string part_desc { get; set; }
        /// <summary>
        /// 是否主要材料
        /// </summary>
        public string is_primary { get; set; }
        /// <summary>
        /// 主要材料
        /// </summary>
        public string primary_part { get; set; }
        /// <summary>
        /// 材料要求的数量
        /// </summary>
        public string serial_requirement { get; set; }
        /// <summary>
        /// 计量单位
        /// </summary>
        public string uom { get; set; }
        /// <summary>
        /// 物料类型工序ID
        /// </summary>
        public string process_code { get; set; }
        /// <summary>
        /// 物料类型
        /// </summary>
        public string part_type { get; set; }
        /// <summary>
        /// 物料类型名称
        /// </summary>
        public string part_type_desc { get; set; }
        /// <summary>
        /// 绑定代码
        /// </summary>
        public string real_nbr { get; set; }
        /// <summary>
        /// 来自工单批次
        /// </summary>
        public string orig_batch_nbr { get; set; }
        /// <summary>
        /// 绑定批次
        /// </summary>
        public string LH { get; set; }
        /// <summary>
        /// 体积
        /// </summary>
        public string PartialVolume { get; set; }
        /// <summary>
        /// 剩余批次
        /// </summary>
        public string balance { get; set; }
        /// <summary>
        /// 剩余物料数量
        /// </summary>
        public string lot_qty { get; set; }
        /// <summary>
        /// 来自工单批次
        /// </summary>
        public string llfx { get; set; }
    }

    /// <summary>
    /// Lot row as displayed. Its quantities are strings, so an empty value has to be handled before
    /// parsing.
    /// </summary>
    public class LotListDto
    {
        /// <summary>
        /// 物料批次
        /// </summary>
        public string lot_nbr { get; set; }
        /// <summary>
        /// 物料数量
        /// </summary>
        public string lot_qty { get; set; }
        /// <summary>
        /// 物料代码
        /// </summary>
        public string part_nbr { get; set; }
        /// <summary>
        /// 物料类型
        /// </summary>
        public string part_type { get; set; }
        /// <summary>
        /// 物料名称
        /// </summary>
        public string part_desc { get; set; }
        /// <summary>
        /// 供应商代码
        /// </summary>
        public string supplier_code { get; set; }
        /// <summary>
        /// 供应商名称
        /// </summary>
        public string supplier { get; set; }
        /// <summary>
        /// 所属工单
        /// </summary>
        public string orig_batch_nbr { get; set; }
        /// <summary>
        /// 工单号
        /// </summary>
        public string workorder { get; set; }
        /// <summary>
        /// 排程
        /// </summary>
        public string schedule_nbr { get; set; }
        /// <summary>
        /// 计量单位
        /// </summary>
        public string uom { get; set; }
        /// <summary>
        /// 剩余数量
        /// </summary>
        public string lot_qty_remaining { get; set; }
        /// <summary>
        /// 使用经理
        /// </summary>
        public string serial_requirement { get; set; }
        /// <summary>
        /// 批次物料创建时间
        /// </summary>
        public string create_date { get; set; }
        /// <summary>
        /// 操作人
        /// </summary>
        public string @operator { get; set; }
        /// <summary>
        /// 物料类型名称
        /// </summary>
        public string part_type_desc { get; set; }
        /// <summary>
        /// 物料来自批次
        /// </summary>
        public string supplier_lot { get; set; }
    }

    /// <summary>
    /// Filters the visit log by area, line, station and lot.
    /// </summary>
    public class visitlogRequet
    {
        public string area_code { get; set; }
        public string line_id { get; set; }
        public string wks_id { get; set; }
        public string lotNo { get; set; }
    }

    /// <summary>
    /// 序列号经过信息
    /// </summary>
    public class SerialData
    {
        /// <summary>
        /// 序列号
        /// </summary>
        public string serial_nbr { get; set; }
        /// <summary>
        /// 工单状态
        /// </summary>
        public string wo_status { get; set; }

        /// <summary>
        /// 工单
        /// </summary>
        public string workorder { get; set; }

        /// <summary>
        /// 工序
        /// </summary>
        public int process_idx { get; set; }

        /// <summary>
        /// 工序组
        /// </summary>
        public string ProcessGroupId { get; set; }

    }

    /// <summary>
    /// 序列号工艺查询结果 数据库子类
    /// </summary>
    public class SerialProcessDto
    {
        /// <summary>
        /// 序列号
        /// </summary>
        public string RawCode { get; set; }
        /// <summary>
        /// 工单
        /// </summary>
        public string WorkOrder { get; set; }


        /// <summary>
        /// A工序
        /// </summary>
        public string AProcessCode { get; set; }
        /// <summary>
        /// A工序组
        /// </summary>
        public int AProcessIdx { get; set; }


        /// <summary>
        /// A工序组
        /// </summary>
        public string ProcessGroupId { get; set; }
        /// <summary>
        /// P工序
        /// </summary>
        public string PProcessCode { get; set; }


        /// <summary>
        /// P工序组
        /// </summary>
        public int PProcessIdx { get; set; }
    }

    //判断来的组件是不是电池片的子类
    public class lotdataresponse
    {
        /// <summary>
        /// 判断是不是组件
        /// </summary>
        public bool iscomponent { get; set; }
        /// <summary>
        /// 错误信息
        /// </summary>
        public string ErrMsg { get; set; }
    }

    /// <summary>
    /// Engineering BOM row for a product. IsPrimary uses 0 for yes and 1 for no, the reverse of a
    /// usual flag.
    /// </summary>
    public class EBomModel
    {
        /// <summary>
        /// 产品代码
        /// </summary>
        public string ProductCode { get; set; }
        /// <summary>
        /// 物料编码 
        /// </summary>
        public string BomPartNbr { get; set; }
        /// <summary>
        /// 是否主物料 0是 1不是
        /// </summary>
        public int IsPrimary { get; set; }
        /// <summary>
        ///上层物料编码
        /// </summary>
        public string PrimaryPart { get; set; }
        /// <summary>
        /// 关键物料使用量
        /// </summary>
        public decimal SerialRequirement { get; set; }
        /// <summary>
        /// 关键物料转移进度比例
        /// </summary>
        public decimal LostRatio { get; set; }
        /// <summary>
        /// 计量单位
        /// </summary>
        public string Uom { get; set; }
        /// <summary>
        /// 物料类型
        /// </summary>
        public string PartType { get; set; }
        /// <summary>
        /// 物料类型描述
        /// </summary>
        public string PartTypeDesc { get; set; }
        /// <summary>
        /// 胶粉类型
        /// </summary>
        public string gluetype { get; set; }
    }


    /// <summary>
    /// Batch of engineering BOM rows to add in one request.
    /// </summary>
    public class AddEBomLotModel
    {
        /// <summary>
        /// EBOM物料清单
        /// </summary>
        public EBomModel[] EBomList { get; set; }
    }
    
}
