/*
 * Extends several partial entity classes with columns that grading-pack code reads and writes, and
 * declares the pack_condition_file record. Properties carry a Caption attribute holding a display
 * name. The few public fields on assembly_status and pack_pallets hold values from joined queries.
 * Most value columns are nullable, so a missing value stays distinct from zero.
 */
using System;
using Apewer;
using Apewer.Source;
using SqlSugar;

namespace WebMes_L8.Infrastructure.Entity.L8
{

    // 分档包装（NormalPackService.DoGradingPack）读写、而实体未声明的列。

    public partial class assembly_status
    {
        // 组件的 IV 值：随组件从 iv 表读出（AssemblyStatusRepository.QueryBlendingList），不存入 assembly_status，
        // 所以是字段而非映射的属性（vpm 等列名与 iv 表相同，联表查询中会有歧义）。
        public decimal? power_original;
        /// <summary>
        /// ampere is float? while the other IV values are decimal?. This matches plt_ampere and the
        /// other pallet-level values on pack_pallets.
        /// </summary>
        public float? ampere;
        public decimal? vpm;
        public decimal? voltage;

        /// <summary>
        /// avg_pmax and module_age are properties, so unlike the IV fields above they take part in
        /// the entity's property mapping.
        /// </summary>
        [Caption("平均功率")]
        public decimal? avg_pmax { get; set; }
        [Caption("组件天数")]
        public int? module_age { get; set; }
    }

    public partial class pack_pallets
    {
        [Caption("基地")]
        public string site { get; set; }
        [Caption("车间")]
        public string area_code { get; set; }
        [Caption("产线")]
        public string prodline_id { get; set; }
        [Caption("工单数量")]
        public int? wo_qty { get; set; }
        /// <summary>
        /// The type short? caps the pallet cell count at 32767.
        /// </summary>
        [Caption("电池片数量")]
        public short? pallet_cel_qty { get; set; }
        // 不存入 pack_pallets：列名与 assembly_status.pack_seq 相同，联表查询中会有歧义。
        public int? pack_seq;
        [Caption("操作员")]
        public string operator_code { get; set; }
        [Caption("产品名称")]
        public string product_name { get; set; }
        [Caption("功率")]
        public decimal? power { get; set; }
        [Caption("功率范围")]
        public string power_range { get; set; }
        /// <summary>
        /// The power bounds are decimal?, while power_range beside them is text.
        /// </summary>
        [Caption("功率下限")]
        public decimal? power_below { get; set; }
        [Caption("功率上限")]
        public decimal? power_upper { get; set; }
        [Caption("托盘描述")]
        public string plt_description { get; set; }
        [Caption("打印次数")]
        public int? print_cnt { get; set; }
        [Caption("老化日期")]
        public DateTime? burn_in_date { get; set; }
        [Caption("等级")]
        public string grade { get; set; }
        [Caption("包装类型")]
        public string pack_type { get; set; }
        [Caption("电池特性")]
        public string cell_char { get; set; }
        /// <summary>
        /// The four double-underscore columns hold creation and edit times and the users behind
        /// them.
        /// </summary>
        [Caption("创建时间")]
        public DateTime? __createdOn { get; set; }
        [Caption("创建人")]
        public string __createdBy { get; set; }
        [Caption("修改时间")]
        public DateTime? __editedOn { get; set; }
        [Caption("修改人")]
        public string __editedBy { get; set; }
        /// <summary>
        /// Pallet-level IV values use the same types as the per-module ones on assembly_status:
        /// float for current, decimal for the rest.
        /// </summary>
        [Caption("托盘电流")]
        public float? plt_ampere { get; set; }
        [Caption("托盘功率")]
        public decimal? plt_pmax { get; set; }
        [Caption("托盘Vpm")]
        public decimal? plt_vpm { get; set; }
        [Caption("托盘Vmp")]
        public decimal? plt_vmp { get; set; }
    }

    public partial class wo_mfg
    {
        [Caption("实际数量")]
        public int? actual_qty { get; set; }
        [Caption("工单状态值")]
        public int? status { get; set; }
        [Caption("基地")]
        public string site { get; set; }
        [Caption("产线")]
        public string prodline_id { get; set; }
        [Caption("操作员")]
        public string operator_id { get; set; }
        [Caption("产品名称")]
        public string product_name { get; set; }
    }

    public partial class WoAttributeData
    {
        [Caption("属性名")]
        public string AttrName { get; set; }
        [Caption("属性类型")]
        public string Type { get; set; }
        [Caption("属性值")]
        public string AttrValue { get; set; }
    }

    public partial class WoPackCondition
    {
        [Caption("所需物料")]
        public string PartNeeded { get; set; }
        /// <summary>
        /// Qty is a plain int that defaults to 0, while condition_id is int? and can be null.
        /// </summary>
        [Caption("物料用量")]
        public int Qty { get; set; }
        [Caption("功率条件")]
        public string power_type { get; set; }
        [Caption("条件ID")]
        public int? condition_id { get; set; }
    }

    public partial class config_mat_cell_attr
    {
        /// <summary>
        /// ebin_id is long?, wider than the int counts beside it.
        /// </summary>
        [Caption("料箱记录ID")]
        public long? ebin_id { get; set; }
        [Caption("先进先出余量")]
        public int? fifo_nbr { get; set; }
        [Caption("已消耗")]
        public int? ebin_used { get; set; }
    }

    public partial class config_mat_cell_attr_log
    {
        [Caption("成品序列号")]
        public string FG_Sn { get; set; }
        [Caption("所需物料")]
        public string PartNeeded { get; set; }
        [Caption("先进先出")]
        public string fifo { get; set; }
        /// <summary>
        /// usenumber and Nbr_On_Sacket are plain ints that default to 0. The other columns here are
        /// nullable or reference types.
        /// </summary>
        [Caption("用量")]
        public int usenumber { get; set; }
        [Caption("工单")]
        public string orderid { get; set; }
        [Caption("批次")]
        public string Pata { get; set; }
        [Caption("RFID料号")]
        public string rfidPn { get; set; }
        [Caption("单位")]
        public string Unit { get; set; }
        [Caption("料盒数量")]
        public int Nbr_On_Sacket { get; set; }
        [Caption("工位")]
        public string stationid { get; set; }
        [Caption("工艺")]
        public string technology { get; set; }
        [Caption("模板")]
        public string template { get; set; }
        [Caption("创建时间")]
        public DateTime? Created { get; set; }
    }

    public partial class customers
    {
        /// <summary>
        /// The same column name, customer_group, also appears on pack_condition_file.
        /// </summary>
        [Caption("客户组")]
        public string customer_group { get; set; }
    }

    public partial class config_finalgrade
    {
        [Caption("产品")]
        public string product_code { get; set; }
        /// <summary>
        /// approve_by is text captioned as an approval grade.
        /// </summary>
        [Caption("批准等级")]
        public string approve_by { get; set; }
    }

    public partial class config_pack_rule
    {
        [Caption("包装规则")]
        public string packrule { get; set; }
        [Caption("工艺")]
        public string technology { get; set; }
        [Caption("模板")]
        public string template { get; set; }
    }

    /// <summary>
    /// 成品包装条件记录
    /// </summary>
    [Caption("成品包装条件记录")]
    [Table("pack_condition_file", "mes_main", AllProperties = true)]
    public class pack_condition_file : Record
    {
        /// <summary>
        /// Unlike the partial classes above, this class is complete in itself. It derives from
        /// Record, and its Table attribute names pack_condition_file in mes_main with AllProperties
        /// = true. Its condition_id is a plain int, unlike the int? condition_id on
        /// WoPackCondition.
        /// </summary>
        [Caption("条件ID")]
        public int condition_id { get; set; }
        [Caption("序列号")]
        public string serial_nbr { get; set; }
        [Caption("工单")]
        public string workorder { get; set; }
        [Caption("客户组")]
        public string customer_group { get; set; }
    }
}
