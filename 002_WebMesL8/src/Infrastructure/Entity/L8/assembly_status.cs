using System;
using Apewer;
using Apewer.Source;
using SqlSugar;

namespace WebMes_L8.Infrastructure.Entity.L8
{

    /// <summary>
    /// 组件信息
    /// </summary>
    [Caption("组件信息")]
    [Table("assembly_status", "mes_main", AllProperties = true)]
    [SugarTable("assembly_status", "mes_main")]
    public partial class assembly_status
    {
        /// <summary>
        /// 条码序列号
        /// </summary>
        [Caption("条码序列号")]
        [PrimaryKey]
        [SugarColumn(IsPrimaryKey = true)]
        public string serial_nbr { get; set; }
        /// <summary>
        /// 托盘号
        /// </summary>
        [Caption("托盘号")]
        public string pallet_nbr { get; set; }
        /// <summary>
        /// 工单号
        /// </summary>
        [Caption("工单号")]
        public string workorder { get; set; }
        /// <summary>
        /// 产品代码
        /// </summary>
        [Caption("产品代码")]
        public string product_code { get; set; }
        /// <summary>
        /// 计划号
        /// </summary>
        [Caption("计划号")]
        public string schedule_nbr { get; set; }
        /// <summary>
        /// 组件状态
        /// </summary>
        [Caption("组件状态")]
        public string serial_status { get; set; }
        /// <summary>
        /// 外观等级
        /// </summary>
        [Caption("外观等级")]
        public string exterior_grade { get; set; }
        /// <summary>
        /// EL等级
        /// </summary>
        [Caption("EL等级")]
        public string el_grade { get; set; }
        /// <summary>
        /// 最终等级
        /// </summary>
        [Caption("最终等级")]
        public string final_grade { get; set; }
        /// <summary>
        /// 组件所属流程代码
        /// </summary>
        [Caption("组件所属流程代码")]
        public byte process_idx { get; set; }
        /// <summary>
        /// 组件当前站点代码
        /// </summary>
        [Caption("组件当前站点代码")]
        public string process_code { get; set; }
        /// <summary>
        /// 组件生码时间
        /// </summary>
        [Caption("组件生码时间")]
        public DateTime create_date { get; set; }
        /// <summary>
        /// 组件站点最新更新时间
        /// </summary>
        [Caption("组件站点最新更新时间")]
        public DateTime last_update { get; set; }
        /// <summary>
        /// 组件包装时间
        /// </summary>
        [Caption("组件包装时间")]
        public DateTime? pack_date { get; set; }
        /// <summary>
        /// 组件功率档位
        /// </summary>
        [Caption("组件功率档位")]
        public short? power_grade { get; set; }
        /// <summary>
        /// 组件电流档位
        /// </summary>
        [Caption("组件电流档位")]
        public string current_grade { get; set; }
        /// <summary>
        /// 包装规则
        /// </summary>
        [Caption("包装规则")]
        public string packrule_string { get; set; }
        /// <summary>
        /// 包装顺序
        /// </summary>
        [Caption("包装顺序")]
        public byte? pack_seq { get; set; }
        /// <summary>
        /// 接线盒
        /// </summary>
        [Caption("接线盒")]
        public string jbox_status { get; set; }
        /// <summary>
        /// 耐压
        /// </summary>
        [Caption("耐压")]
        public string ny_result { get; set; }
        /// <summary>
        /// 通过
        /// </summary>
        [Caption("通过")]
        public string pass_flag { get; set; }
        /// <summary>
        /// 组件颜色
        /// </summary>
        [Caption("组件颜色")]
        public string Module_Color { get; set; }
        /// <summary>
        /// 组件颜色
        /// </summary>
        [Caption("组件颜色")]
        public string Battery_Color { get; set; }
        /// <summary>
        /// 新工单
        /// </summary>
        [Caption("新工单")]
        public string ex_workorder { get; set; }
        /// <summary>
        /// 包装工单号
        /// </summary>
        [Caption("包装工单号")]
        public string pack_workorder { get; set; }
        /// <summary>
        /// 条码前缀
        /// </summary>
        [Caption("条码前缀")]
        public string prefix { get; set; }
        /// <summary>
        /// 条码后缀
        /// </summary>
        [Caption("条码后缀")]
        public string suffix { get; set; }
        /// <summary>
        /// 流水号
        /// </summary>
        [Caption("流水号")]
        public string waterCode { get; set; }
        /// <summary>
        /// 虚拟ID-用于焊接设备对接
        /// </summary>
        [Caption("虚拟ID-用于焊接设备对接")]
        public string vid { get; set; }
        /// <summary>
        /// 托盘转工单时间
        /// </summary>
        [Caption("托盘转工单时间")]
        public DateTime pallettranDate { get; set; }
        /// <summary>
        /// 托盘转工单人员
        /// </summary>
        [Caption("托盘转工单人员/summary>")]
        public string username { get; set; }
        /// <summary>
        /// 是否是返修组件 1：是返修组件
        /// </summary>
        [Caption("是否是返修组件 1：是返修组件")]
        public int isRepair { get; set; }
    }
}
