namespace WebMes_L8.Domain.ViewModel
{
    /// <summary>
    /// BOM新增模型
    /// </summary>
    public class AddBomIdModel
    {
        /// <summary>
        /// BomPartNbr代码
        /// </summary>
        public string BomPartNbr { get; set; }
        /// <summary>
        /// BomPartNbrDES
        /// </summary>
        public string Description { get; set; }
    }

    /// <summary>
    /// 批量删除BOM模型
    /// </summary>
    public class DeleteBomIdModel
    {
        /// <summary>
        /// BomPartNbr代码
        /// </summary>
        public string[] BomPartNbr { get; set; }
    }

    /// <summary>
    /// BOM明细子类
    /// </summary>
    public class AddBomIdDetailModel
    {
        /// <summary>
        /// BomPartNbr
        /// </summary>
        public string BomId { get; set; }
        // 工单制程BOM
        public string BomPartNbr { get; set; }
        /// <summary>
        /// 上层物料
        /// </summary>
        public string PrimaryPart { get; set; }
        /// <summary>
        /// 是否单阶
        /// </summary>
        public int IsPrimary { get; set; }
        /// <summary>
        /// 物料类型代码
        /// </summary>
        public string PartType { get; set; }
        /// <summary>
        /// 物料名称
        /// </summary>
        public string PartTypeDesc { get; set; }
        /// <summary>
        /// 用量
        /// </summary>
        public decimal SerialRequirement { get; set; }
        /// <summary>
        /// 单位
        /// </summary>
        public string Uom { get; set; }
        /// <summary>
        /// 单阶耗损
        /// </summary>
        public decimal LostRatio { get; set; }
        /// <summary>
        /// 胶粉类型
        /// </summary>
        public string GlueType { get; set; }

        /// <summary>
        /// Supplier code for this detail line. Unlike the other fields it carries no description.
        /// </summary>
        public string Supplier { get; set; }
    }

    /// <summary>
    /// BOM导入模型
    /// </summary>
    public class ImportBomIdDetailModel
    {
        /// <summary>
        /// Import payload. Each element is added as one detail row, and an empty array adds
        /// nothing.
        /// </summary>
        public AddBomIdDetailModel[] BomIdDetail { get; set; }
    }

    /// <summary>
    /// 批量删除BOM明细
    /// </summary>
    public class DeleteBomIdDetailModel
    {
        /// <summary>
        /// BomId
        /// </summary>
        public string BomId { get; set; }
        /// <summary>
        /// 详细信息
        /// </summary>
        public DeleteBomIdDetail[] Detail { get; set; }
    }
    /// <summary>
    /// 详情
    /// </summary>
    public class DeleteBomIdDetail
    {
        /// <summary>
        /// BomPartNbrID
        /// </summary>
        public string BomPartNbr { get; set; }

        /// <summary>
        /// A detail row is found by BomPartNbr together with PrimaryPart, so the same part under
        /// two parents gives two rows.
        /// </summary>
        public string PrimaryPart { get; set; }
    }

    //新增BOM
    public class BomLotAddModel
    {
        /// <summary>
        /// Batch of part master records to add in one request.
        /// </summary>
        public BomModel[] BomList { get; set; }

    }

    /// <summary>
    /// Part master record. IsUse defaults to 1 (in use), so a record posted without that field is
    /// stored as active.
    /// </summary>
    public class BomModel
    {
        //物料代码
        public string PartCode { get; set; }
        //物料描述
        public string Description { get; set; }
        //物料类型代码
        public string PartType { get; set; }
        //是否有效
        public int IsUse { get; set; } = 1;
    }

}
