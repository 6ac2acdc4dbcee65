/*
 * Maps OrderDataDetail in mes_main, the demand lines of a sales order. Each line is tied to an
 * order by SaleOrder and carries a requirement number, sales area and requested quantity.
 */
using Apewer;
using Apewer.Source;
using Source = Apewer.Source;
using SqlSugar;
using System;

namespace WebMes_L8.Infrastructure.Entity.L8
{
    [Source.Table("OrderDataDetail", "mes_main", AllProperties = true)]
    [Caption("订单明细")]
    [SqlSugar.SugarTable("OrderDataDetail", "mes_main")]
    public class OrderDataDetail
    {
        /// <summary>
        /// Marked as an auto-incremented primary key in both the SqlSugar and the Apewer mappings,
        /// so inserts leave its value to the database.
        /// </summary>
        [Caption("ID")]
        [SugarColumn(IsPrimaryKey = true, IsIdentity = true)]
        [Source.Column("Id", default(Source.ColumnType), 191)]
        [Source.PrimaryKey]
        [Source.Incremental]
        public int Id { get; set; }

        [Caption("订单号")]
        public string SaleOrder { get; set; }

        [Caption("唯一ID，订单明细")]
        public string OnlyNumber { get; set; }

        [Caption("订单需求号")]
        public string pro_req_num { get; set; }

        [Caption("创建时间")]
        public DateTime CreateTime { get; set; }

        [Caption("销售区域")]
        public string sales_area { get; set; }

        [Caption("需求数量")]
        public long product_num { get; set; }
    }
}
