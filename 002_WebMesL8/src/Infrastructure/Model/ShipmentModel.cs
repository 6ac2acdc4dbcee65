using System.Collections.Generic;

namespace WebMes_L8.Infrastructure.Model
{
    /// <summary>
    /// 发货新增数据模型
    /// </summary>
    public class ShipmentModel
    {
        /// <summary>
        /// 工厂ID
        /// </summary>
        public int FactoryId { get; set; }
        /// <summary>
        /// 箱号
        /// </summary>
        public string Container { get; set; }
        /// <summary>
        /// 客户
        /// </summary>
        public string CustomerNo { get; set; }
        /// <summary>
        /// 发货人
        /// </summary>
        public string ShipmentUser { get; set; }
        /// <summary>
        /// 司机电话
        /// </summary>
        public string DriverPhone { get; set; }
        /// <summary>
        /// 收货人
        /// </summary>
        public string Driver { get; set; }
        /// <summary>
        /// 物流公司
        /// </summary>
        public string MaterialCompany { get; set; }
        /// <summary>
        /// 驾驶证号
        /// </summary>
        public string DriveNo { get; set; }
        /// <summary>
        /// 驾照类型
        /// </summary>
        public string DriverType { get; set; }
        /// <summary>
        /// 车牌号
        /// </summary>
        public string PlateNo { get; set; }
        /// <summary>
        /// 提货单号
        /// </summary>
        public string BillLading { get; set; }

        /// <summary>
        /// 报关单号
        /// </summary>
        public string ShipmentCarton { get; set; }

        /// <summary>
        /// 发货托号
        /// </summary>
        public string Pallet { get; set; } = "";
    }
    /// <summary>
    /// 返回结果数据模型
    /// </summary>
    public class ResultModel
    {
        /// <summary>
        /// 查询结果集
        /// </summary>
        public List<object> Data { get; set; } = new List<object>();
        /// <summary>
        /// 提示信息
        /// </summary>
        public string Message { get; set; } = "";
        /// <summary>
        /// 查询条件
        /// </summary>
        public object Condition { get; set; }
        /// <summary>
        /// 信息
        /// </summary>
        public string Info { get; set; } = "";
    }
        /// <summary>
    /// 出库失败批次新增数据模型
    /// </summary>
    public class InsertOutLogModel
    {
        /// <summary>
        /// 数据库名称
        /// </summary>
        public string DbName { get; set; }
        /// <summary>
        /// 用户ID
        /// </summary>
        public int UserId { get; set; }
        /// <summary>
        /// 托号
        /// </summary>
        public string Pallet { get; set; }
        /// <summary>
        /// 入库日志ID
        /// </summary>
        public long StockInLogId { get; set; }
        /// <summary>
        /// 库区ID
        /// </summary>
        public int StorageLocationId { get; set; }
        /// <summary>
        /// 出库类型
        /// </summary>
        public int StockOutType { get; set; }
    }
    
}
