namespace WebMes_L8.Infrastructure.Model
{
    /// <summary>
    /// Result row passed from the middle table to stock-in. Container defaults to an empty string,
    /// so it is not null unless set to null.
    /// </summary>
    public class ObaMiddleResultModel
    {
        /// <summary>
        /// 中间表转入库表数据是托
        /// </summary>
        public string Pallet { get; set; }
        /// <summary>
        /// 中间表转入库表性质状态，0-OK，1-EL等级外观不良
        /// </summary>
        public int Status { get; set; }
        /// <summary>
        /// 中间表中转入库表状态，ok-正常，detain-扣留
        /// </summary>
        public string DetainReason { get; set; }
        /// <summary>
        /// 箱号
        /// </summary>
        public string Container { get; set; } = "";
    }
    /// <summary>
    /// 取出超外观查询列表模型
    /// </summary>
    public class ObaSearchModel
    {
        /// <summary>
        /// 工厂ID
        /// </summary>
        public int FactoryId { get; set; }
        /// <summary>
        /// 查询数据列表
        /// </summary>
        public string[] SearchDataList { get; set; }
        /// <summary>
        /// 查询类型
        /// </summary>
        public int SearchType { get; set; }
        /// <summary>
        /// 开始时间
        /// </summary>
        public string BeginTime { get; set; }
        /// <summary>
        /// 结束时间
        /// </summary>
        public string EndTime { get; set; }
    }
    /// <summary>
    /// 超外观操作模型
    /// </summary>
    public class ObaOperateModel
    {
        /// <summary>
        /// 工厂ID
        /// </summary>
        public int FactoryId { get; set; }
        /// <summary>
        /// 操作数组
        /// </summary>
        public string[] PalletList { get; set; }
        /// <summary>
        /// 扣留原因
        /// </summary>
        public string DetainReason { get; set; }
    }
    /// <summary>
    /// Row for a detained pallet. PowerGrade is an int here, while the storage condition models
    /// keep PowerGrade as a string, so the value must be converted between them. The grades,
    /// colour, cell quantity and spec copy the pallet's attributes at detain time, and DetainReason
    /// carries the same text as the operate request.
    /// </summary>
    public class InsertDetainPallet
    {
        /// <summary>
        /// 数据库名称
        /// </summary>
        public string DbName { get; set; }
        /// <summary>
        /// 箱子
        /// </summary>
        public string Container { get; set; }
        /// <summary>
        /// 托
        /// </summary>
        public string Pallet { get; set; }
        /// <summary>
        /// 功率档位
        /// </summary>
        public int PowerGrade { get; set; }
        /// <summary>
        /// 电流档位
        /// </summary>
        public string CurrentGrade { get; set; }
        /// <summary>
        /// 最终档位
        /// </summary>
        public string FinalGrade { get; set; }
        /// <summary>
        /// 颜色
        /// </summary>
        public string ModColor { get; set; }
        /// <summary>
        /// 电池片数
        /// </summary>
        public string CellQty { get; set; }
        /// <summary>
        /// 电池片种类
        /// </summary>
        public string CrysType { get; set; }
        /// <summary>
        /// 组件规格
        /// </summary>
        public string ModSpecValue { get; set; }
        /// <summary>
        /// 托盘数量
        /// </summary>
        public int PalletQty { get; set; }
        /// <summary>
        /// 标示取出后是否需要抽检
        /// </summary>
        public string ObaSpotCheck { get; set; }
        /// <summary>
        /// 扣留人
        /// </summary>
        public string Detainer { get; set; }
        /// <summary>
        /// 单号
        /// </summary>
        public string DetainOrder { get; set; }
        /// <summary>
        /// 扣留原因
        /// </summary>
        public string DetainReason { get; set; }
    }
}
