
namespace WebMes_L8.Infrastructure.Model
{
    /// <summary>
    /// 入库箱托配置模型
    /// </summary>
    public class InsertContainerPalletModel
    {
        /// <summary>
        /// 数据库名称
        /// </summary>
        public string DbName { get; set; }
        /// <summary>
        /// 新增箱
        /// </summary>
        public string Container { get; set; }
        /// <summary>
        /// 新增托
        /// </summary>
        public string Pallet { get; set; }
        /// <summary>
        /// 用户ID
        /// </summary>
        public int UserId { get; set; }
        /// <summary>
        /// 排序号
        /// </summary>
        public int Sort { get; set; }
        /// <summary>
        /// 状态
        /// </summary>
        public string Status { get; set; }
    }
    /// <summary>
    /// 入库批次模型
    /// </summary>
    public class InsertInLogModel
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
        /// 库区id
        /// </summary>
        public int LocationId { get; set; }
        /// <summary>
        /// 条件id
        /// </summary>
        public long ConditionId { get; set; }
        /// <summary>
        /// 托
        /// </summary>
        public string Pallet { get; set; }
        /// <summary>
        /// 状态
        /// </summary>
        public int Status { get; set; }
    }
      /// <summary>
    /// 入库箱子新增模型
    /// </summary>
    public class InsertContainerModel
    {
        /// <summary>
        /// 数据库名称
        /// </summary>
        public string DbName { get; set; }
        /// <summary>
        /// 箱号
        /// </summary>
        public string Container { get; set; }
        /// <summary>
        /// 箱子的状态
        /// </summary>
        public string State { get; set; }
        /// <summary>
        /// 是否启用功率档位
        /// </summary>
        public bool HasPowerGrade { get; set; }
        /// <summary>
        /// 功率档位
        /// </summary>
        public string PowerGrade { get; set; }
        /// <summary>
        /// 是否启用外观档位
        /// </summary>
        public bool HasIGrade { get; set; }
        /// <summary>
        /// 外观档位
        /// </summary>
        public string IGrade { get; set; }
        /// <summary>
        /// 是否启用颜色档位
        /// </summary>
        public bool HasColor { get; set; }
        /// <summary>
        /// 颜色档位
        /// </summary>
        public string Color { get; set; }
        /// <summary>
        /// 是否启用最终档位
        /// </summary>
        public bool HasFinalGrade { get; set; }
        /// <summary>
        /// 最终档位
        /// </summary>
        public string FinalGrade { get; set; }
        /// <summary>
        /// 是否启用电池片数
        /// </summary>
        public bool HasCellQty { get; set; }
        /// <summary>
        /// 电池片数
        /// </summary>
        public string CellQty { get; set; }
        /// <summary>
        /// 是否启用主栅类型
        /// </summary>
        public bool HasBarType { get; set; }
        /// <summary>
        /// 主栅类型
        /// </summary>
        public string BarType { get; set; }
        /// <summary>
        /// 是否启用组件规格
        /// </summary>
        public bool HasModuleSpec { get; set; }
        /// <summary>
        /// 组件规格
        /// </summary>
        public string ModuleSpec { get; set; }
        /// <summary>
        /// 个数
        /// </summary>
        public int Count { get; set; }
        /// <summary>
        /// 创建人
        /// </summary>
        public int CreateUser { get; set; }

    }
      /// <summary>
    /// 新增条件
    /// </summary>
    public class InsertConditionModel
    {
        /// <summary>
        /// 数据库名称
        /// </summary>
        public string DbName { get; set; }
        /// <summary>
        /// 库区ID
        /// </summary>
        public int LocationId { get; set; }
        /// <summary>
        /// 功率档位
        /// </summary>
        public string PowerGrade { get; set; }
        /// <summary>
        /// 颜色档位
        /// </summary>
        public string Color { get; set; }
        /// <summary>
        /// 外观档位
        /// </summary>
        public string IGrade { get; set; }
        /// <summary>
        /// 最终档位
        /// </summary>
        public string FinalGrade { get; set; }
        /// <summary>
        /// 电池片数
        /// </summary>
        public string CellQty { get; set; }
        /// <summary>
        /// 主栅类型
        /// </summary>
        public string BarType { get; set; }
        /// <summary>
        /// 组件规格
        /// </summary>
        public string ModuleSpec { get; set; }
        /// <summary>
        /// 用户ID
        /// </summary>
        public int UserId { get; set; }
    }
}
