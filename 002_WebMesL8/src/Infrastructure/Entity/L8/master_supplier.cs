using Apewer;
using Apewer.Source;

namespace WebMes_L8.Infrastructure.Entity.L8
{
    /// <summary>
    /// 供应商
    /// </summary>

    [Caption("供应商")]
    [Table("master_supplier", "mes_level4_iface", AllProperties = true)]
    [SqlSugar.SugarTable("master_supplier", "mes_level4_iface")]
    public class master_supplier
    {
        /// <summary>
        /// 供应商编码
        /// </summary>
        [Caption("供应商编码")]
        [SqlSugar.SugarColumn(IsPrimaryKey = true)]
        public string supplier_code { get; set; }

        /// <summary>
        /// 供应商描述
        /// </summary>
        [Caption("供应商描述")]
        public string descriptions { get; set; }

        /// <summary>
        /// 已启用
        /// </summary>
        [Caption("已启用")]
        public byte active_flag { get; set; }

        /// <summary>
        /// 电池片
        /// </summary>
        [Caption("电池片")]
        public byte v_flag_cell { get; set; }

        /// <summary>
        /// 背板
        /// </summary>
        [Caption("背板")]
        public byte v_flag_bks { get; set; }

        /// <summary>
        /// EVA
        /// </summary>
        [Caption("EVA")]
        public byte v_flag_eva { get; set; }

        /// <summary>
        /// 玻璃
        /// </summary>
        [Caption("玻璃")]
        public byte v_flag_glass { get; set; }

        /// <summary>
        /// 互联条
        /// </summary>
        [Caption("互联条")]
        public byte v_flag_hulian { get; set; }

        /// <summary>
        /// 汇流条
        /// </summary>
        [Caption("汇流条")]
        public byte v_flag_huiliu { get; set; }

        /// <summary>
        /// 接线盒
        /// </summary>
        [Caption("接线盒")]
        public byte v_flag_jbox { get; set; }

        /// <summary>
        /// 胶
        /// </summary>
        [Caption("胶")]
        public byte v_flag_glue { get; set; }

        /// <summary>
        /// 边框
        /// </summary>
        [Caption("边框")]
        public byte v_flag_frame { get; set; }

        /// <summary>
        /// 焊料
        /// </summary>
        [Caption("焊料")]
        public byte v_flag_solder { get; set; }

        /// <summary>
        /// AB 胶
        /// </summary>
        [Caption("AB 胶")]
        public byte? v_flag_abglue { get; set; }

        /// <summary>
        /// 边框胶
        /// </summary>
        [Caption("边框胶")]
        public byte? v_flag_frameglue { get; set; }

        /// <summary>
        /// 接线盒胶
        /// </summary>
        [Caption("接线盒胶")]
        public byte? v_flag_jboxglue { get; set; }

        /// <summary>
        /// 隔离条
        /// </summary>
        [Caption("隔离条")]
        public byte? v_flag_isolatingbar { get; set; }

    }
}
