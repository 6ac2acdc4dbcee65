/*
 * Records defects reported by the stacking-welding machine; each row holds one defect name with
 * its count and ties it to a virtual id, module serial number, machine and position code.
 */
using Apewer;
using Apewer.Source;
using SqlSugar;
using System.ComponentModel.DataAnnotations;


namespace WebMes_L8.Infrastructure.Entity.L8
{
    [Table("dh_defects", "mes_main", AllProperties = true)]
    [SugarTable("dh_defects", "mes_main")]
    [Caption("叠焊机不良", null, null)]
    public class dh_defects
    {

        [Caption("ID", null, null)]
        [PrimaryKey, Incremental]
        [SugarColumn(IsPrimaryKey = true, IsIdentity = true)]
        public int Id { get; set; }

        [Caption("虚拟id", null, null)]
        public string virtual_id { get; set; }

        [Caption("组件序列号", null, null)]
        public string serial_nbr { get; set; }

        [Caption("机台编号", null, null)]
        public string wks_id { get; set; }

        [Caption("片位编号", null, null)]
        public string stringcode { get; set; }

        [Caption("不良名称", null, null)]
        public string defectname { get; set; }

        /// <summary>
        /// defectnum is an int count, while create_date is kept as a string rather than a DateTime.
        /// </summary>
        [Caption("不良数量", null, null)]
        public int defectnum { get; set; }

        [Caption("记录时间", null, null)]
        public string create_date { get; set; }
    }
}
