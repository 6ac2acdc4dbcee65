using System;
using Apewer;
using Apewer.Source;
using SqlSugar;

namespace WebMes_L8.Infrastructure.Entity.L8
{
    /// <summary>
    /// OEM 组件明细。
    /// </summary>
    [Caption("OEM 组件明细")]
    [Table("oem_assembly_2", "mes_main", AllProperties = true)]
    [SugarTable("oem_assembly_2", "mes_main")]
    public class oem_assembly_2
    {
        /// <summary>
        /// ID。
        /// </summary>
        [Caption("ID")]
        [SugarColumn(IsPrimaryKey = true, IsIdentity = true)]
        public Int64 aiid { get; set; }

        /// <summary>
        /// 工厂。
        /// </summary>
        [Caption("工厂")]
        public String plant_id { get; set; }

        /// <summary>
        /// 机器名。
        /// </summary>
        [Caption("机器名")]
        public String machine_name { get; set; }

        /// <summary>
        /// 操作人。
        /// </summary>
        [Caption("操作人")]
        public String create_user { get; set; }

        /// <summary>
        /// 时间。
        /// </summary>
        [Caption("时间")]
        public DateTime create_date { get; set; }

        /// <summary>
        /// UUID。
        /// </summary>
        [Caption("UUID")]
        public String uuid { get; set; }

        /// <summary>
        /// 组件序列号。
        /// </summary>
        [Caption("组件序列号")]
        public String serial_nbr { get; set; }

        /// <summary>
        /// 托盘号。
        /// </summary>
        [Caption("托盘号")]
        public String pallet_nbr { get; set; }

        /// <summary>
        /// 工单号。
        /// </summary>
        [Caption("工单号")]
        public String workorder { get; set; }

        /// <summary>
        /// 产品编码。
        /// </summary>
        [Caption("产品编码")]
        public String product_code { get; set; }

        /// <summary>
        /// 计划号。
        /// </summary>
        [Caption("计划号")]
        public String schedule_nbr { get; set; }

        /// <summary>
        /// 组件状态。
        /// </summary>
        [Caption("组件状态")]
        public String serial_status { get; set; }

        /// <summary>
        /// 外观等级。
        /// </summary>
        [Caption("外观等级")]
        public String exterior_grade { get; set; }

        /// <summary>
        /// EL 等级。
        /// </summary>
        [Caption("EL 等级")]
        public String el_grade { get; set; }

        /// <summary>
        /// 最终等级。
        /// </summary>
        [Caption("最终等级")]
        public String final_grade { get; set; }

        /// <summary>
        /// 功率等级。
        /// </summary>
        [Caption("功率等级")]
        public Int16 power_grade { get; set; }

        /// <summary>
        /// 电流等级。
        /// </summary>
        [Caption("电流等级")]
        public String current_grade { get; set; }

        /// <summary>
        /// Pmax。
        /// </summary>
        [Caption("Pmax")]
        public decimal pmax { get; set; }

        /// <summary>
        /// VOC。
        /// </summary>
        [Caption("VOC")]
        public decimal voc { get; set; }

        /// <summary>
        /// ISC。
        /// </summary>
        [Caption("ISC")]
        public decimal isc { get; set; }

        /// <summary>
        /// FF。
        /// </summary>
        [Caption("FF")]
        public decimal ff { get; set; }

        /// <summary>
        /// VPM。
        /// </summary>
        [Caption("VPM")]
        public decimal vpm { get; set; }

        /// <summary>
        /// IPM。
        /// </summary>
        [Caption("IPM")]
        public decimal ipm { get; set; }

        /// <summary>
        /// 环境温度。
        /// </summary>
        [Caption("环境温度")]
        public decimal? env_temp { get; set; }

        /// <summary>
        /// 组件温度。
        /// </summary>
        [Caption("组件温度")]
        public decimal? surf_temp { get; set; }

        /// <summary>
        /// RS。
        /// </summary>
        [Caption("RS")]
        public Single? rs { get; set; }

        /// <summary>
        /// RSH。
        /// </summary>
        [Caption("RSH")]
        public Single? rsh { get; set; }

        /// <summary>
        /// EFF。
        /// </summary>
        [Caption("EFF")]
        public Single? eff { get; set; }

    }
}
