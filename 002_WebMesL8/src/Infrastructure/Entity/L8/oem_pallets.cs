using Apewer;
using Apewer.Source;
using Apewer.Web;
using Microsoft.AspNetCore.Http;
using SqlSugar;
using System;

namespace WebMes_L8.Infrastructure.Entity.L8
{
    /// <summary>
    /// OEM 托盘。
    /// </summary>
    [Caption("OEM 托盘")]
    [Table("oem_pallets", "mes_main", AllProperties = true)]
    [SugarTable("oem_pallets", "mes_main")]
    public class oem_pallets
    {
        /// <summary>
        /// 托盘号。PK_oem_pallets。
        /// </summary>
        [Caption("托盘号")]
        [SugarColumn(IsPrimaryKey = true)]
        public String pallet_nbr { get; set; }

        /// <summary>
        /// 组件块数。
        /// </summary>
        [Caption("组件块数")]
        public Byte pallet_qty { get; set; }

        /// <summary>
        /// 工厂 ID。
        /// </summary>
        [Caption("工厂 ID")]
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
        /// 更新时间。
        /// </summary>
        [Caption("更新时间")]
        public DateTime last_update { get; set; }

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
        /// 报检单号。
        /// </summary>
        [Caption("报检单号")]
        public String check_nbr { get; set; }

        /// <summary>
        /// 柜号。
        /// </summary>
        [Caption("柜号")]
        public String container_nbr { get; set; }

    }
}
