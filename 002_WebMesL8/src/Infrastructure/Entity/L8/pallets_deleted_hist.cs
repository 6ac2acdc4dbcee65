namespace WebMes_L8.Infrastructure.Entity.L8
{
    using System;
    using Apewer;
    using Apewer.Source;
    using Microsoft.AspNetCore.Http;
    using SqlSugar;

    /// <summary>
    /// 删托日志（托盘）。
    /// </summary>
    [Caption("删托日志（托盘）")]
    [Table("pallets_deleted_hist", "mes_main", AllProperties = true)]
    [SugarTable("pallets_deleted_hist", "mes_main")]
    public class pallets_deleted_hist
    {

        /// <summary>
        /// ID。
        /// </summary>
        [Caption("ID")]
        [SugarColumn(IsPrimaryKey = true, IsIdentity = true)]
        public Int32 aiid { get; set; }

        /// <summary>
        /// 托盘号。
        /// </summary>
        [Caption("托盘号")]
        public String pallet_nbr { get; set; }

        /// <summary>
        /// 删除时间。
        /// </summary>
        [Caption("删除时间")]
        [SugarColumn(IsPrimaryKey = true)]
        public DateTime del_time { get; set; }

        /// <summary>
        /// 操作人。
        /// </summary>
        [Caption("操作人")]
        public String @operator { get; set; }

        /// <summary>
        /// 机器名。
        /// </summary>
        [Caption("机器名")]
        public String machine_name { get; set; }

        /// <summary>
        /// 机台号。
        /// </summary>
        [Caption("机台号")]
        public String wks_id { get; set; }

        /// <summary>
        /// 审核人。
        /// </summary>
        [Caption("审核人")]
        public String audit_user { get; set; }
    }
}
