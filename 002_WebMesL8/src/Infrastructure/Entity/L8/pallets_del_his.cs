namespace WebMes_L8.Infrastructure.Entity.L8
{
    using System;
    using Apewer;
    using Apewer.Source;
    using Microsoft.AspNetCore.Http;
    using SqlSugar;

    /// <summary>
    /// 删托日志（组件）。
    /// </summary>
    [Caption("删托日志（组件）")]
    [Table("pallets_del_his", "mes_main", AllProperties = true)]
    [SugarTable("pallets_del_his", "mes_main")]
    public class pallets_del_his
    {
        /// <summary>
        /// 托盘号。
        /// </summary>
        [Caption("托盘号")]
        public String pallet_nbr { get; set; }

        /// <summary>
        /// 组件序列号。
        /// </summary>
        [Caption("组件序列号")]
        public String serial_nbr { get; set; }

        /// <summary>
        /// 功率等级。
        /// </summary>
        [Caption("功率等级")]
        public Int16? power_grade { get; set; }

        /// <summary>
        /// 电流等级。
        /// </summary>
        [Caption("电流等级")]
        public String current_grade { get; set; }

        /// <summary>
        /// 最终等级。
        /// </summary>
        [Caption("最终等级")]
        public String final_grade { get; set; }

        /// <summary>
        /// 工单号。
        /// </summary>
        [Caption("工单号")]
        public String workorder { get; set; }

        /// <summary>
        /// 操作人。
        /// </summary>
        [Caption("操作人")]
        public String Operator { get; set; }

        /// <summary>
        /// 机器名。
        /// </summary>
        [Caption("机器名")]
        public String machine_name { get; set; }

        /// <summary>
        /// 时间。
        /// </summary>
        [Caption("时间")]
        public DateTime del_time { get; set; }

        /// <summary>
        /// ID。
        /// </summary>
        [Caption("ID")]
        [SugarColumn(IsPrimaryKey = true, IsIdentity = true)]
        public Int32 id { get; set; }
    }
}
