/*
 * Maps a material master row to master_part for both data layers; the caption says finished
 * products carry part_type MODULE. No property has a column attribute, so under SqlSugar the
 * column names follow the property names.
 */
using Apewer;
using Apewer.Source;
using SqlSugar;
using System;

namespace WebMes_L8.Infrastructure.Entity.L8
{
    /// <summary>
    /// 物料信息（产品的物料类别为 MODULE）。
    /// </summary>
    [Caption("物料信息（产品的物料类别为 MODULE）"), Table("master_part", "mes_level4_iface", AllProperties = true),SugarTable("master_part", "mes_level4_iface")]
    public class master_part
    {
        /// <summary>
        /// 料号。
        /// </summary>
        [Caption("料号")]
        public string bom_part_nbr { get; set; }

        /// <summary>
        /// 物料类别。
        /// </summary>
        [Caption("物料类别")]
        public string part_type { get; set; }

        /// <summary>
        /// 描述。
        /// </summary>
        [Caption("描述")]
        public string descriptions { get; set; }

        /// <summary>
        /// 已启用。
        /// </summary>
        [Caption("已启用")]
        public byte active_flag { get; set; }

        /// <summary>
        /// Nullable, so a part with no recorded creation time holds null.
        /// </summary>
        [Caption("创建时间")]
        public DateTime? CreateTime { get; set; }

        /// <summary>
        /// The caption marks this field as deprecated; it is still mapped as a string.
        /// </summary>
        [Caption("（已弃用）效期")]
        public string LotValidDate { get; set; }

    }

}
