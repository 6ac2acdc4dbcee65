using Apewer;
using Apewer.Source;
using Apewer.Web;
using Microsoft.AspNetCore.Http;
using SqlSugar;
using System;

namespace WebMes_L8.Infrastructure.Entity.L8
{
    /// <summary>
    /// FQC 外观等级。
    /// </summary>
    [Caption("FQC 外观等级")]
    [Table("log_FQC_UpdateExteriorGrade", "mes_main", AllProperties = true)]
    [SugarTable("log_FQC_UpdateExteriorGrade", "mes_main")]
    public class log_FQC_UpdateExteriorGrade
    {
        /// <summary>
        /// ID。PK_log_FQC_UpdateExteriorGrade。
        /// </summary>
        [Caption("ID")]
        [SugarColumn(IsIdentity = true)]
        public Int32 id { get; set; }

        /// <summary>
        /// 组件序列号。
        /// </summary>
        [Caption("组件序列号")]
        public String serial_nbr { get; set; }

        /// <summary>
        /// 旧外观等级。
        /// </summary>
        [Caption("旧外观等级")]
        public String old_ex_grade { get; set; }

        /// <summary>
        /// 新外观等级。
        /// </summary>
        [Caption("新外观等级")]
        public String new_ex_grade { get; set; }

        /// <summary>
        /// 时间。
        /// </summary>
        [Caption("时间")]
        public DateTime create_date { get; set; }

        /// <summary>
        /// 机台号。
        /// </summary>
        [Caption("机台号")]
        public String wks_id { get; set; }

        /// <summary>
        /// 操作人。
        /// </summary>
        [Caption("操作人")]
        public String Operator { get; set; }
    }
}
