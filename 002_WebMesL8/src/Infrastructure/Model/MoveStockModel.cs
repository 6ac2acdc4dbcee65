namespace WebMes_L8.Infrastructure.Model
{
    /// <summary>
    /// 移库模型
    /// </summary>
    public class MoveStockModel
    {
        /// <summary>
        /// 出库ID
        /// </summary>
        public int FromFactoryId { get; set; }
        /// <summary>
        /// 入库ID
        /// </summary>
        public int ToFactoryId { get; set; }
        /// <summary>
        /// 源库区ID
        /// </summary>
        public int FromLocationId { get; set; }
        /// <summary>
        /// 目标库区
        /// </summary>
        public int ToLocationId { get; set; }
        /// <summary>
        /// 操作模型
        /// </summary>
        public string[] SubmitParam { get; set; }
        /// <summary>
        /// 查询条件
        /// </summary>
        public LocationCondition FromCondition { get; set; }
        /// <summary>
        /// 目标条件
        /// </summary>
        public LocationCondition ToCondition { get; set; }
    }
    /// <summary>
    /// 条件模型
    /// </summary>
    public class LocationCondition
    {
        /// <summary>
        /// 条件ID
        /// </summary>
        public long Id { get; set; }
        /// <summary>
        /// The condition fields mirror InsertConditionModel, except that CurrentGrade takes the
        /// place of IGrade.
        /// </summary>
        public string PowerGrade { get; set; }
        /// <summary>
        /// Only this model and InsertDetainPallet carry a current grade.
        /// </summary>
        public string CurrentGrade { get; set; }
        public string Color { get; set; }
        public string FinalGrade { get; set; }
        public string CellQty { get; set; }
        public string BarType { get; set; }
        public string ModuleSpec { get; set; }
    }
    /// <summary>
    /// 入库移库数据模型
    /// </summary>
    public class InsertMoveModel
    {
        /// <summary>
        /// 数据库名称
        /// </summary>
        public string DbName { get; set; }
        /// <summary>
        /// 托
        /// </summary>
        public string Pallet { get; set; }
        /// <summary>
        /// 源库区ID
        /// </summary>
        public int FromLocationId { get; set; }
        /// <summary>
        /// 目标厍区ID
        /// </summary>
        public int ToLocationId { get; set; }
        /// <summary>
        /// 用户ID
        /// </summary>
        public int UserId { get; set; }
        /// <summary>
        /// 日志ID
        /// </summary>
        public long StockInLogId { get; set; }
    }
    /// <summary>
    /// 移库中间批次表状态模型
    /// </summary>
    public class MoveMiddleModel
    {
        /// <summary>
        /// Ids of middle-table batch rows whose state is to be changed together.
        /// </summary>
        public int[] IdList { get; set; }
    }
}
