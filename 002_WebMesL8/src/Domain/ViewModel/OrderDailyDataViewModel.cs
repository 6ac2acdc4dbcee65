/*
 * Declares add, update and delete payloads for order data rows. An update targets one row by Id,
 * and a delete takes an array of ids.
 */
using System;

namespace WebMes_L8.Domain.ViewModel
{
    public class AddOrderDataModel
    {
        public string ProductCode { get; set; }

        public string SaleOrder { get; set; }

        public string UserName { get; set; }

        public int TotalNum { get; set; }

        /// <summary>
        /// A DateTime that is never set holds DateTime.MinValue, not null.
        /// </summary>
        public DateTime BeginTime { get; set; }

        public DateTime EndTime { get; set; }

        /// <summary>
        /// InboundNum is a long, while TotalNum and SaleNum are ints.
        /// </summary>
        public long InboundNum { get; set; }

        public string Customer { get; set; }

        public int SaleNum { get; set; }

        public string PowerGear { get; set; }

        public string PowerGearRange1 { get; set; }

        public string PowerGearRange2 { get; set; }

    }

    public class UpdateOrderDataModel
    {
        public int Id { get; set; }

        public int TotalNum { get; set; }

        public long InboundNum { get; set; }

        public int SaleNum { get; set; }

        public string PowerGear { get; set; }

        public string PowerGearRange1 { get; set; }

        public string PowerGearRange2 { get; set; }

        public string Customer { get; set; }

        public DateTime BeginTime { get; set; }

        public DateTime EndTime { get; set; }

    }

    public class DeleteOrderDataModel
    {
        /// <summary>
        /// Id is an array, so one request can name several rows.
        /// </summary>
        public int[] Id { get; set; }
    }
}
