namespace WebMes_L8.Infrastructure.Model
{
    /// <summary>
    /// Search request for return to stock. Type selects how SearchParam is read.
    /// </summary>
    public class ReturnStockSearchModel
    {
        /// <summary>
        /// 工厂ID
        ///</summary>
        public int FactoryId { get; set; }
        /// <summary>
        /// 库区ID
        /// </summary>
        public int LocationId { get; set; }
        /// <summary>
        /// 查询方式
        /// </summary>
        public int Type { get; set; }
        /// <summary>
        /// 查询参数
        /// </summary>
        public string SearchParam { get; set; }
    }

    /// <summary>
    /// Batch return request. Every pallet in PalletList belongs to FactoryId.
    /// </summary>
    public class ReturnOperateModel
    {
        /// <summary>
        /// 工厂ID
        ///</summary>
        public int FactoryId { get; set; }

        /// <summary>
        /// 操作数组
        ///</summary>
        public string[] PalletList { get; set; }
    }

    /// <summary>
    /// Log row for one returned pallet. StockInLogId is a long, matching the stock-in log id used
    /// by the out and move models.
    /// </summary>
    public class InsertTurnStockLog
    {
        /// <summary>
        /// 数据库名字
        /// </summary>
        public string DbName { get; set; }

        /// <summary>
        /// 托号
        ///</summary>
        public string Pallet { get; set; }

        /// <summary>
        /// 用户ID
        ///</summary>
        public int UserId { get; set; }

        /// <summary>
        /// 入库日志ID
        ///</summary>
        public long StockInLogId { get; set; }

        /// <summary>
        /// 库区ID
        ///</summary>
        public int StorageLocationId { get; set; }
    }
}
