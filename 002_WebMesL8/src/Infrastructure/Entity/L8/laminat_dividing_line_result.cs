/*
 * Stores the outcome of laminator line splitting for each barcode: the work order, area, assigned
 * line code, result text and time.
 */
using Apewer;
using Apewer.Source;
using SqlSugar;
using System;
using System.ComponentModel.DataAnnotations;


namespace WebMes_L8.Infrastructure.Entity.L8
{
    [Table("laminat_dividing_line_result", "mes_main", AllProperties = true)]
    [SugarTable("laminat_dividing_line_result", "mes_main")]
    [Caption("层压分线结果", null, null)]
    public class laminat_dividing_line_result
    {
        /// <summary>
        /// barcode is the SqlSugar primary key, so under that mapping there is one result row per
        /// barcode.
        /// </summary>
        [SugarColumn(IsPrimaryKey = true)]
        [Caption("条码", null, null)]
        public string barcode { get; set; }
        [Caption("工单号", null, null)]
        public string workorder { get; set; }
        [Caption("车间编码", null, null)]
        public string areacode { get; set; }
        [Caption("线别编码", null, null)]
        public string linecode { get; set; }
        [Caption("结果", null, null)]
        public string result { get; set; }
        [Caption("时间", null, null)]
        public DateTime createtime { get; set; }
    }
}
