/*
 * Binds a work order to a machine for barcode distribution, recording the user and the time as
 * strings.
 */
using Apewer;
using Apewer.Source;
using SqlSugar;
using System.ComponentModel.DataAnnotations;


namespace WebMes_L8.Infrastructure.Entity.L8
{
    /// <summary>
    /// The table name DistributeWksByWo is capitalised differently from the class name, so the
    /// mapping relies on these attributes rather than on the class name.
    /// </summary>
    [Table("DistributeWksByWo", "mes_main", AllProperties = true)]
    [SugarTable("DistributeWksByWo", "mes_main")]
    [Caption("条码下发机台绑定", null, null)]
    public class distributeWksByWo
    {
        [Caption("ID", null, null)]
        [PrimaryKey,Incremental]
        [SugarColumn(IsPrimaryKey = true, IsIdentity = true)]
        public int Id { get; set; }

        [Caption("工单号", null, null)]
        public string workorder { get; set; }

        [Caption("机台号", null, null)]
        public string wks { get; set; }

        [Caption("用户", null, null)]
        public string user { get; set; }

        [Caption("时间", null, null)]
        public string create_date { get; set; }
    }
}
