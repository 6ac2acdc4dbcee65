using Apewer;
using Apewer.Source;
using SqlSugar;

namespace WebMes_L8.Infrastructure.Entity.L8
{
    /// <summary>
    /// 电池子批不良。
    /// </summary>
    [Caption("电池子批不良")]
    [Table("CellLotNbrDefect", "mes_main", AllProperties = true)]
    [SugarTable("CellLotNbrDefect", "mes_main")]
    public class CellLotNbrDefect : Record
    {
        /// <summary>
        /// 电池片子批号。
        /// </summary>
        [Caption("电池片子批号")]
        public string _lotnbr { get; set; }

        /// <summary>
        /// 机损数量。
        /// </summary>
        [Caption("机损数量")]
        public long _mcn { get; set; }

        /// <summary>
        /// 机损数量。
        /// </summary>
        [Caption("机损数量")]
        public long _ngn { get; set; }

        /// <summary>
        /// 电池片子批号。
        /// </summary>
        [Caption("电池片子批号")]
        public string _user { get; set; }
    }
}
