/*
 * Records one pallet-stacking operation in mes_main: the two pallets involved (pallet1 and
 * pallet2), the workshop area, the operator and shift, and the outcome. The outcome is stored as
 * result_status (1 for success, 0 for failure) together with result_message. wks_id is present,
 * but its caption marks it as not used for now. The class inherits Record and exposes
 * Created/Updated stamps with readable string views.
 */
using Apewer;
using Apewer.Source;
using SqlSugar;
using System;

namespace WebMes_L8.Infrastructure.Entity.L8
{
    /// <summary>
    /// The same table name is declared for both the Apewer.Source and the SqlSugar mapping, so the
    /// two must be changed together.
    /// </summary>
    [Table("stack_pallet_record", "mes_main", AllProperties = true)]
    [SugarTable("stack_pallet_record", "mes_main")]
    [Caption("叠托")]
    public class StackPalletRecord : Record, IRecordStamp, IRecord
    {
        public StackPalletRecord()
        {
            // Every new instance starts with the inherited Flag at 1.
            Flag = 1;
        }

        [Caption("创建时间")]
        [Column("_created", ColumnType.Number191)]
        public long Created { get; set; }

        /// <summary>
        /// Rebuilt from Created on each read; it has no setter.
        /// </summary>
        public string CreatedLucid { get => Created.DateTime().Lucid(); }

        [Caption("修改时间")]
        [Column("_updated", ColumnType.Number191)]
        public long Updated { get; set; }

        /// <summary>
        /// Rebuilt from Updated on each read, in the same format as CreatedLucid.
        /// </summary>
        public string UpdatedLucid { get => Updated.DateTime().Lucid(); }

        /// <summary>
        /// 自动生成戳。
        /// </summary>
        public long GenerateStamp() => DateTime.Now.Stamp();

        /// <summary>
        /// 托盘1
        /// </summary>
        [Caption("托盘1")]
        public string pallet1 { get; set; }

        /// <summary>
        /// 托盘2
        /// </summary>
        [Caption("托盘2")]
        public string pallet2 { get; set; }

        /// <summary>
        /// 车间代码
        /// </summary>
        [Caption("车间代码")]
        public string area_code { get; set; }

        /// <summary>
        /// 机台号（暂不用）
        /// </summary>
        [Caption("机台号（暂不用）")]
        public string wks_id { get; set; }

        /// <summary>
        /// 操作员code
        /// </summary>
        [Caption("username")]
        public string operator_code { get; set; }

        /// <summary>
        /// 操作员name
        /// </summary>
        [Caption("usernick")]
        public string operator_name { get; set; }

        /// <summary>
        /// 班组code
        /// </summary>
        [Caption("班组代码")]
        public string shift_code { get; set; }

        /// <summary>
        /// 班组name
        /// </summary>
        [Caption("班组名称")]
        public string shift_desc { get; set; }

        /// <summary>
        /// 班次
        /// </summary>
        [Caption("班次名称")]
        public string class_name { get; set; }

        /// <summary>
        /// 成功1或失败0
        /// </summary>
        [Caption("是否成执行,成功1，失败0")]
        public int result_status { get; set; }

        /// <summary>
        /// 备注
        /// </summary>
        [Caption("执行结果")]
        public string result_message { get; set; }
    }
}
