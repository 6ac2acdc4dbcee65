using Apewer;
using Apewer.Source;
using SqlSugar;

namespace WebMes_L8.Infrastructure.Entity.L8
{
    /// <summary>
    /// 扫码动作。
    /// </summary>
    [Caption("扫码动作")]
    [Table("Scan_Code_Special_Action", "mes_main", AllProperties = true)]
    [SugarTable("Scan_Code_Special_Action", "mes_main")]
    public class Scan_Code_Special_Action
    {
        /// <summary>
        /// 条码。
        /// </summary>
        [Caption("条码")]
        [SugarColumn(IsPrimaryKey = true)]
        public string action_barcode { get; set; }

        /// <summary>
        /// 动作。
        /// </summary>
        [Caption("动作")]
        [SugarColumn(IsPrimaryKey = true)]
        public string action_desc { get; set; }

        /// <summary>
        /// 备注。
        /// </summary>
        [Caption("备注")]
        public string mark { get; set; }

    }
}
