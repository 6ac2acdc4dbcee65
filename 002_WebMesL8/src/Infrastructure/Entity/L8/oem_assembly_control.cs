using Apewer;
using Apewer.Source;
using Apewer.Web;
using Microsoft.AspNetCore.Http;
using SqlSugar;
using System;
using System.Security.Cryptography;

namespace WebMes_L8.Infrastructure.Entity.L8
{
    /// <summary>
    /// OEM 组件。
    /// </summary>
    [Caption("OEM 组件")]
    [Table("oem_assembly_control", "mes_main", AllProperties = true)]
    [SugarTable("oem_assembly_control", "mes_main")]
    public class oem_assembly_control
    {
        /// <summary>
        /// ID。PK_oem_assembly_control。
        /// </summary>
        [Caption("ID")]
        [SugarColumn(IsPrimaryKey = true, IsIdentity = true)]
        public Int64 aiid { get; set; }

        /// <summary>
        /// 组件序列号。
        /// </summary>
        [Caption("组件序列号")]
        public String serial_nbr { get; set; }

        /// <summary>
        /// 过站类型。
        /// </summary>
        [Caption("过站类型")]
        public String visit_type { get; set; }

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
        /// 说明。
        /// </summary>
        [Caption("说明")]
        public String commonts { get; set; }

        /// <summary>
        /// 工厂 ID。
        /// </summary>
        [Caption("工厂 ID")]
        public String plant_id { get; set; }

        /// <summary>
        /// 最终等级。
        /// </summary>
        [Caption("最终等级")]
        public String final_grade { get; set; }

        /// <summary>
        /// 不良片位。
        /// </summary>
        [Caption("不良片位")]
        public String defect_location { get; set; }

        /// <summary>
        /// 不良明细。
        /// </summary>
        [Caption("不良明细")]
        public String defect_detail { get; set; }

        /// <summary>
        /// 确认人。
        /// </summary>
        [Caption("确认人")]
        public String confirm_user { get; set; }
    }
}
