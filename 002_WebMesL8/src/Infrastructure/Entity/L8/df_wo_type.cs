/*
 * Maps df_wo_type in mes_main, a lookup of work order type codes and their descriptions. SqlSugar
 * keys it by the code string.
 */
using Apewer;
using Apewer.Source;
using Source = Apewer.Source;
using SqlSugar;

namespace WebMes_L8.Infrastructure.Entity.L8
{
    [Source.Table("df_wo_type", "mes_main", AllProperties = true)]
    [Caption("工单类型")]
    [SqlSugar.SugarTable("df_wo_type", "mes_main")]
    public class df_wo_type
    {
        [Caption("工单类型")]
        [SugarColumn(IsPrimaryKey = true)]
        public string workorder_type { get; set; }

        [Caption("描述")]
        public string descriptions { get; set; }
    }
}
