using Apewer;
using Apewer.Source;
using System;

namespace WebMes_L8.Infrastructure.Entity.L8
{
    /// <summary>
    /// 材料绑定站点
    /// </summary>

    [Caption("材料绑定站点")]
    [Table("MaterialBindStation", "mes_level4_iface", AllProperties = true)]
    [SqlSugar.SugarTable("MaterialBindStation", "mes_level4_iface")]
    public class MaterialBindStation
    {
        /// <summary>
        /// ID
        /// </summary>
        [Caption("ID")]
        [PrimaryKey]
        [Incremental]
        [SqlSugar.SugarColumn(IsPrimaryKey = true, IsIdentity = true)]
        public int Id { get; set; }

        /// <summary>
        /// 站点编码（从mes_main的df_processes获取）
        /// </summary>
        [Caption("站点编码（从mes_main的df_processes获取）")]
        public string ProcessCode { get; set; }

        /// <summary>
        /// 材料类别编码（从mes_level4_iface.dbo.df_part_type获取值）
        /// </summary>
        [Caption("材料类别编码（从mes_level4_iface.dbo.df_part_type获取值）")]
        public string PartTypeCode { get; set; }

        /// <summary>
        /// 创建时间
        /// </summary>
        [Caption("创建时间")]
        public DateTime CreateTime { get; set; }

        /// <summary>
        /// 创建人
        /// </summary>
        [Caption("创建人")]
        public string CreateUser { get; set; }

    }
}
