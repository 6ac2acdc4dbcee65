/*
 * Maps ZPMaterialBack in mes_main, with one row per material return from a sub-lot. Each row holds
 * the material, the sub-lot, the parent lot id, the returned quantity, the remaining quantity, the
 * operator and a text time.
 */
using Apewer;
using Apewer.Source;
using Source = Apewer.Source;
using SqlSugar;

namespace WebMes_L8.Infrastructure.Entity.L8
{
    [Source.Table("ZPMaterialBack", "mes_main", AllProperties = true)]
    [Caption("子批退料表")]
    [SqlSugar.SugarTable("ZPMaterialBack", "mes_main")]
    public class ZPMaterialBack
    {
        /// <summary>
        /// Key generated by the database in both mappings.
        /// </summary>
        [Caption("ID")]
        [SugarColumn(IsPrimaryKey = true, IsIdentity = true)]
        [Source.PrimaryKey]
        [Source.Incremental]
        public int Id { get; set; }

        [Caption("料号")]
        public string materialLot { get; set; }

        [Caption("子批号")]
        public string lotNbr { get; set; }

        [Caption("母批id")]
        public string origId { get; set; }

        /// <summary>
        /// Held as text, unlike the double fields backQty and remainQty, so this class stores it as
        /// a string rather than a number.
        /// </summary>
        [Caption("退料数量")]
        public string backNum { get; set; }

        [Caption("退回数量")]
        public double backQty { get; set; }

        [Caption("操作人")]
        public string userName { get; set; }

        [Caption("操作时间")]
        public string createDate { get; set; }

        [Caption("剩余数量")]
        public double remainQty { get; set; }
    }
}
