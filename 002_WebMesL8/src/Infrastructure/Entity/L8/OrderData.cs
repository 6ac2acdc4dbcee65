/*
 * Maps the OrderData table in mes_main, with one row per sales order holding its product, planned,
 * online, offline and inbound quantities, and its power gear range. The database generates Id. The
 * Type, HeadquartersKey and factory fields record whether the order was created locally or issued
 * by headquarters.
 */
using Apewer;
using Apewer.Source;
using Source = Apewer.Source;
using SqlSugar;
using System;

namespace WebMes_L8.Infrastructure.Entity.L8
{
    [Source.Table("OrderData", "mes_main", AllProperties = true)]
    [Caption("订单")]
    [SqlSugar.SugarTable("OrderData", "mes_main")]
    public class OrderData
    {
        /// <summary>
        /// An identity key, so SqlSugar leaves its value to the database on insert.
        /// </summary>
        [Caption("ID")]
        [SugarColumn(IsPrimaryKey = true, IsIdentity = true)]
        public int Id { get; set; }

        [Caption("订单号")]
        public string SaleOrder { get; set; }

        [Caption("产品编码")]
        public string ProductCode { get; set; }

        [Caption("订单总数")]
        public int TotalNum { get; set; }

        [Caption("创建时间")]
        public DateTime CreateTime { get; set; }

        [Caption("开始时间")]
        public DateTime BeginTime { get; set; }

        [Caption("结束时间")]
        public DateTime EndTime { get; set; }

        [Caption("创建人")]
        public string CreateUser { get; set; }

        [Caption("客户")]
        public string Customer { get; set; }

        [Caption("下线数量")]
        public int OfflineNum { get; set; }

        [Caption("上线数量")]
        public int OnlineNum { get; set; }

        /// <summary>
        /// The only 64-bit counter in the class; the other quantities are int.
        /// </summary>
        [Caption("入库数量")]
        public Int64 InboundNum { get; set; }

        [Caption("订单预计需要生产数量")]
        public int SaleNum { get; set; }

        [Caption("合格组件的功率档")]
        public string PowerGear { get; set; }

        [Caption("功率范围")]
        public string PowerGearRange1 { get; set; }

        [Caption("功率范围")]
        public string PowerGearRange2 { get; set; }

        /// <summary>
        /// Defaults to 0, so a new instance counts as a locally created order unless a caller sets
        /// it to 1.
        /// </summary>
        [Caption("0:自增订单，1:总部下发订单")]
        public int Type { set; get; } = 0;

        [Caption("总部订单Key")]
        public string HeadquartersKey { set; get; }

        [Caption("订单归属profile(同总部配置)")]
        public string FactoryProfile { set; get; }

        [Caption("订单归属基地名称（同总部配置）")]
        public string FactoryAlias { set; get; }
    }
}
