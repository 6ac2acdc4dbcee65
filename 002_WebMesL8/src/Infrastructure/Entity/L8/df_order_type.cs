/*
 * Maps df_order_type in mes_main, a lookup of order type codes and their descriptions. SqlSugar
 * keys it by the code string.
 */
using Apewer;
using Apewer.Source;
using Source = Apewer.Source;
using SqlSugar;

namespace WebMes_L8.Infrastructure.Entity.L8
{
    [Source.Table("df_order_type", "mes_main", AllProperties = true)]
    [Caption("订单类型")]
    [SqlSugar.SugarTable("df_order_type", "mes_main")]
    public class df_order_type
    {
        [Caption("订单类型")]
        [SugarColumn(IsPrimaryKey = true)]
        public string order_type { get; set; }

        [Caption("描述")]
        public string descriptions { get; set; }
    }
}
