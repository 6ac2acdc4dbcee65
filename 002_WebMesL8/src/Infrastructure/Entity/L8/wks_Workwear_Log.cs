using Apewer;
using Apewer.Source;
using SqlSugar;
using System;
using System.ComponentModel.DataAnnotations;


namespace WebMes_L8.Infrastructure.Entity.L8
{
    /// <summary>
    /// Traces which fixture barcode went with which module serial number, along with the machine,
    /// the operator and the result.
    /// </summary>
    [Table("wks_Workwear_Log", "mes_main", AllProperties = true)]
    [SugarTable("wks_Workwear_Log", "mes_main")]
    [Caption("工装条码追溯", null, null)]
    public class wks_Workwear_Log
    {
        /// <summary>
        /// The key is declared for both libraries, and the Column attribute gives the int field an
        /// Integer type, so Apewer's column type matches the property.
        /// </summary>
        [Caption("ID", null, null)]
        [SugarColumn(IsPrimaryKey = true, IsIdentity = true)]
        [Column("id", ColumnType.INTEGER, 191)]
        [PrimaryKey]
        [Incremental]
        public int id { get; set; }

        [Caption("组件序列号", null, null)]
        public string serial_nbr { get; set; }

        [Caption("工装条码号", null, null)]
        public string workwear_nbr { get; set; }

        [Caption("时间", null, null)]
        public DateTime create_date { get; set; }

        [Caption("机台号", null, null)]
        public string wks_id { get; set; }

        /// <summary>
        /// The property name has a capital O because lower-case operator is a C# keyword.
        /// </summary>
        [Caption("操作人", null, null)]
        public string Operator { get; set; }

        [Caption("信息", null, null)]
        public string Message { get; set; }

        [Caption("结果", null, null)]
        public string result { get; set; }
    }
}
