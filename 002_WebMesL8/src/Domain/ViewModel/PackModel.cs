using System;
using System.Collections.Generic;

namespace WebMes_L8.Domain.ViewModel
{
    /// <summary>
    /// 接驳处
    /// </summary>
    public class jointPrdModel
    {
        /// <summary>
        /// 连接品
        /// </summary>
        public string joint_product { get; set; }
        /// <summary>
        /// 功率档位
        /// </summary>
        public string power_grade { get; set; }

        /// <summary>
        /// 最终档位
        /// </summary>
        public string final_grade { get; set; }

        /// <summary>
        /// 产品
        /// </summary>
        public string product_code { get; set; }

        /// <summary>
        /// 操作人
        /// </summary>
        public string creater { get; set; }
    }

    /// <summary>
    /// 规则解析
    /// </summary>
    public class PackRuleGetRequest
    {
        /// <summary>
        /// 原始序列号
        /// </summary>
        public string serial_original { get; set; }
        /// <summary>
        /// 新序列号
        /// </summary>
        public string serial_new { get; set; }
        /// <summary>
        /// 备注
        /// </summary>
        public string comments { get; set; }
        /// <summary>
        /// 机台名称
        /// </summary>
        public string v_machine_name { get; set; }
        /// <summary>
        /// 操作人
        /// </summary>
        public string v_operator { get; set; }
        /// <summary>
        /// 工序代码
        /// </summary>
        public string configPackRule { get; set; }
    }

    /// <summary>
    /// Pallet placement of the original serial number read during relabelling. All values are
    /// strings, so pack_seq and status codes keep the text form they had in the source.
    /// </summary>
    public class OriginalModel
    {
        public string serial_nbr { get; set; }
        public string pack_seq { get; set; }
        public string pallet_nbr { get; set; }
        public string packrule_string { get; set; }
        public string pallet_status { get; set; }
        public string pallet_status_desc { get; set; }
    }
    /// <summary>
    /// State of the new serial number that takes over the original's pallet place. process_idx is a
    /// string here, while other models hold it as a number.
    /// </summary>
    public class NewSerialMode
    {
        public string serial_nbr { get; set; }
        public string product_code { get; set; }
        public string process_idx { get; set; }
        public string serial_status { get; set; }
        public string pallet_nbr { get; set; }
        public string process_group_id { get; set; }
    }
    /// <summary>
    /// Process code with its description, used as an option row.
    /// </summary>
    public class ConfigProcessMode
    {
        public string process_code { get; set; }
        public string descriptions { get; set; }
    }

    /// <summary>
    /// Check results for a serial number. jbox_status and ny_result line up with the junction-box
    /// and NY checks in the packing request.
    /// </summary>
    public class ResultMode
    {
        public string current_var { get; set; }
        public string customer { get; set; }
        public string jbox_status { get; set; }
        public string ny_result { get; set; }
    }


    /// <summary>
    /// Current and surface temperature readings from the electrical test, kept as text.
    /// </summary>
    public class IvMode
    {
        public string v_current { get; set; }
        public string v_surf_temp { get; set; }
    }
    /// <summary>
    /// Final grade row returned by a query.
    /// </summary>
    public class FinalGradeMode
    {
        public string v_final_grade { get; set; }
    }

    /// <summary>
    /// Power, current and EL grades with Pmax for one module, all kept as text.
    /// </summary>
    public class GradeMode
    {
        public string v_power_grade { get; set; }
        public string v_current_grade { get; set; }
        public string v_el_grade { get; set; }
        public string v_pmax { get; set; }
    }

    /// <summary>
    /// Lot of a part bound to a serial number, together with its supplier and type.
    /// </summary>
    public class PartMode
    {
        public string part_nbr { get; set; }
        public string supplier_code { get; set; }
        public string lot_nbr { get; set; }
        public string part_type { get; set; }
    }

    /// <summary>
    /// Pair of pallet numbers named in one apply request.
    /// </summary>
    public class PackPalletApplyin
    {
        public string pallet1 { get; set; }
        public string pallet2 { get; set; }
    }

    /// <summary>
    /// Pallet and work-order attributes copied onto the new serial number during replacement. The
    /// v_ prefix matches the names of the procedure's parameters.
    /// </summary>
    public class ReplaceMode
    {
        public string v_pack_seq { get; set; }
        public string v_pallet_nbr { get; set; }
        public string v_packrule_string { get; set; }
        public string v_product { get; set; }
        public string v_wo { get; set; }
        public string v_power { get; set; }
        public string v_current { get; set; }
        public string v_color { get; set; }
        public string v_grade { get; set; }
        public string v_so { get; set; }
        public string v_glass_supplier { get; set; }
        public string v_glass_thickness { get; set; }
        public string v_frame_thickness { get; set; }
        public string v_jbox_wirelength { get; set; }
    }

    /// <summary>
    /// Paged query of replacement records, filtered by pallet and by original serial.
    /// </summary>
    public class ReplaceRecordRequest : PageRequest
    {
        public string pallet_nbr { get; set; }
        public string org_serial { get; set; }
    }

    //分条包装
    public class ContainResponse
    {
        /// <summary>
        /// Untyped payload handed straight to the caller. Its shape is set by the query that fills
        /// it.
        /// </summary>
        public object packContainers { get; set; }
        public List<object> packPalletsList { get; set; }
    }

    //托盘包装
    /// <summary>
    /// 托盘包装
    /// </summary>
    public class PackPalletModel
    {
        /// <summary>
        /// 序列号
        /// </summary>
        public string SerialCode { get; set; }
        /// <summary>
        /// 是否检查边框
        /// </summary>
        public bool CheckBorder { get; set; }
        /// <summary>
        /// 总装站号
        /// </summary>
        public string AreaCode { get; set; }
        /// <summary>
        /// 边框代码
        /// </summary>
        public string BorderCode { get; set; }

        /// <summary>
        /// 是否检查玻璃
        /// </summary>
        public bool CheckGlasses { get; set; }
        /// <summary>
        /// 玻璃代码
        /// </summary>
        public string GlassesCode { get; set; }

        /// <summary>
        /// 班次
        /// </summary>
        public string ClassTime { get; set; }

        /// <summary>
        /// 机台ID
        /// </summary>
        public string WksId { get; set; }

        /// <summary>
        /// 班次ID
        /// </summary>
        public string ShiftType { get; set; }

        /// <summary>
        /// 工序代码
        /// </summary>
        public string ProcessCode { get; set; }

        /// <summary>
        /// 打印模式 1打印最终标签 2打印还货标签 3不打印标签
        /// </summary>
        public int PackModel { get; set; }

        /// <summary>
        /// 最大数量
        /// </summary>
        public int PackNum { get; set; }

        /// <summary>
        /// 是否重复打印
        /// </summary>
        public bool DoublePrint { get; set; }

        /// <summary>
        /// 打印模板代码
        /// </summary>
        public string TemplateCode { get; set; }

        /// <summary>
        /// 是否需要工单条件
        /// </summary>
        public bool IsWoCondition { get; set; }

        /// <summary>
        /// 托盘是否为订制 true为订制
        /// </summary>
        public bool IsZx { get; set; }

        /// <summary>
        /// 检查接线盒
        /// </summary>
        public bool CheckJBoxStatus { get; set; }
        /// <summary>
        /// 检查NY
        /// </summary>
        public bool CheckNyResult { get; set; }

        /// <summary>
        /// 操作人工号
        /// </summary>
        public string Operators { get; set; }

        /// <summary>
        /// 班次名称
        /// </summary>
        public string ClassTypeName { get; set; }

        /// <summary>
        /// 是否检查组件工艺
        /// </summary>
        public bool CheckProcess { get; set; }

        /// <summary>
        /// 重复打印次数
        /// </summary>
        public int RepeatTime { get; set; } = 1;

    }

    /// <summary>
    /// 供 托盘包装模块 有效性检查 服务内部装填参数使用 
    /// </summary>
    public class PackCheckData
    {
        /// <summary>
        /// 片源
        /// </summary>
        public string pallet_nbr { get; set; }
        /// <summary>
        /// 序列号状态
        /// </summary>
        public string serial_status { get; set; }
        /// <summary>
        /// 封装等级
        /// </summary>
        public string el_grade { get; set; }
        /// <summary>
        /// 本工单号
        /// </summary>
        public string workorder { get; set; }
        /// <summary>
        /// 原工单号
        /// </summary>
        public string ex_workorder { get; set; }
        /// <summary>
        /// 工序代码
        /// </summary>
        public string process_code { get; set; }
        /// <summary>
        /// 工序组ID
        /// </summary>
        public string ProcessGroupId { get; set; }
        /// <summary>
        /// 功率
        /// </summary>
        public double pmax { get; set; }
        /// <summary>
        /// 产品代码
        /// </summary>
        public string product_code { get; set; }
        /// <summary>
        /// 订单客户
        /// </summary>
        public string cust_desc { get; set; }
        /// <summary>
        /// 最终等级
        /// </summary>
        public string final_grade { get; set; }
        /// <summary>
        /// 接线盒检查
        /// </summary>
        public int jbox_control_flag { get; set; }
        /// <summary>
        /// 接线盒状态
        /// </summary>
        public string jbox_status { get; set; }
        /// <summary>
        /// Ny检查
        /// </summary>
        public int ny_control_flag { get; set; }
        /// <summary>
        /// Ny结果
        /// </summary>
        public string ny_result { get; set; }
        /// <summary>
        /// 包装工单号
        /// </summary>
        public string pack_workorder { get; set; }
        /// <summary>
        /// 功率档位
        /// </summary>
        public string power_grade { get; set; }
        /// <summary>
        /// 电流档位
        /// </summary>
        public string current_grade { get; set; }//电流档位
        /// <summary>
        /// 色别
        /// </summary>
        public string Module_Color { get; set; }//色别
        /// <summary>
        /// 订单号
        /// </summary>
        public string sale_order { get; set; }//订单号
        /// <summary>
        /// 电池类型
        /// </summary>
        public string cell_type { get; set; }//电池类型
        /// <summary>
        /// 摸组颜色
        /// </summary>
        public string mod_color { get; set; }//摸组颜色
        /// <summary>
        /// 晶体类型
        /// </summary>
        public string crys_type { get; set; }//晶体类型
        /// <summary>
        /// 电池片数量
        /// </summary>
        public string cell_qty { get; set; }//电池片数量
        /// <summary>
        /// 晶体类型ID
        /// </summary>
        public string crys_type_id { get; set; }//晶体类型ID
        /// <summary>
        /// 目标数量
        /// </summary>
        public long target_qty { get; set; }//目标数量 
        /// <summary>
        /// 警告数量
        /// </summary>
        public long warnning_qty { get; set; }//警告数量
        /// <summary>
        /// 工序描述
        /// </summary>
        public string process_desc { get; set; }//工序描述
        /// <summary>
        /// Nullable result code. Null means no code was set.
        /// </summary>
        public int? Code { get; set; }

        /// <summary>
        /// codebar条码检查引入标识
        /// </summary>
        public int? codelength_control_flag { get; set; }
        /// <summary>
        /// codebar条码长度设置
        /// </summary>
        public int? codelength { get; set; }

        /// <summary>
        /// 防伪码
        /// </summary>
        public string SecurityCode { get; set; }

        /// <summary>
        /// IV状态
        /// </summary>
        public string piv_status { get; set; }

        /// <summary>
        /// SM结果
        /// </summary>
        public string sm_result { get; set; }

    }

    /// <summary>
    /// 分档存储的最大最小值
    /// </summary>
    public class BarrierData
    {
        /// <summary>
        /// 档位
        /// </summary>
        public string Gear { get; set; }

        /// <summary>
        /// 最大值
        /// </summary>
        public double Max { get; set; }

        /// <summary>
        /// 最小值
        /// </summary>
        public double Min { get; set; }
    }

    /// <summary>
    /// 档位及值
    /// </summary>
    public class GradeValue
    {
        /// <summary>
        /// 类型
        /// </summary>
        public string Type { get; set; }
        /// <summary>
        /// 值
        /// </summary>
        public string Value { get; set; }
    }

    /// <summary>
    /// Junction-box type and cable length for a product.
    /// </summary>
    public class Getjbox
    {
        public string jbox_type { get; set; }  //接线盒类型 
        public string frame_length_desc { get; set; } //线长 
    }



    /// <summary>
    /// Result of one packing step. PalletCount is the count on the current pallet and
    /// PalletFullCount the total. Once PalletCount reaches PalletFullCount, the pallet is full.
    /// </summary>
    public class PackReturnModel
    {
        /// <summary>
        /// 托盘信息
        /// </summary>
        public object PalletInfo { get; set; }

        /// <summary>
        /// 当前托盘产量
        /// </summary>
        public int PalletCount { get; set; }
        /// <summary>
        /// 总产量
        /// </summary>
        public int PalletFullCount { get; set; }
        /// <summary>
        /// 序列号信息
        /// </summary>
        public object SerialInfo { get; set; }
        /// <summary>
        /// 工单信息
        /// </summary>
        public object WorkOrderInfo { get; set; }

        /// <summary>
        /// 信息
        /// </summary>
        public string Msg { get; set; }
        /// <summary>
        /// 工序标识
        /// </summary>
        public string MarkLable { get; set; }
    }
}
