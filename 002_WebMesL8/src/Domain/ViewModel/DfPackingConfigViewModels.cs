namespace WebMes_L8.Domain.ViewModel
{
    /// <summary>
    /// 新增产品族
    /// </summary>
    public class AddDfFamilyModel
    {
        /// <summary>
        /// 产品族
        /// </summary>
        public string FamilyCode { get; set; }
        /// <summary>
        /// 产品族名称
        /// </summary>
        public string Description { get; set; }
        /// <summary>
        /// 创建人
        /// </summary>
        public string UserName { get; set; }
    }

    /// <summary>
    /// 新增工单属性选项
    /// </summary>
    public class AddWoAttributeOptionModel
    {
        /// <summary>
        /// Display name of the work-order attribute option.
        /// </summary>
        public string Name { get; set; }
        /// <summary>
        /// 代码
        /// </summary>
        public string Code { get; set; }
        /// <summary>
        /// 创建人
        /// </summary>
        public string UserName { get; set; }
    }

    /// <summary>
    /// 产品属性数据模型
    /// </summary>
    public class AddPrdAttributeDataModel
    {
        /// <summary>
        /// 数据Id
        /// </summary>
        public string Id { get; set; }
        /// <summary>
        /// 名称
        /// </summary>
        public string Description { get; set; }

        /// <summary>
        /// 属性编码
        /// </summary>
        public string Code { get; set; }

        /// <summary>
        /// 产品代码
        /// </summary>
        public string ProductCode { get; set; }
        /// <summary>
        /// 属性表ID
        /// </summary>
        public string AttributeId { get; set; }
        /// <summary>
        /// 创建人
        /// </summary>
        public string UserName { get; set; }
    }

    /// <summary>
    /// Rule attribute whose values come from the query text held in sql. The type field tells kinds
    /// of rule attribute apart.
    /// </summary>
    public class AddRuleAttributeOptionModel
    {
        /// <summary>
        /// 属性名称
        /// </summary>
        public string name { get; set; }
        /// <summary>
        /// 属性编码
        /// </summary>
        public string code { get; set; }
        /// <summary>
        /// 查询Sql语句
        /// </summary>
        public string sql { get; set; }
        /// <summary>
        /// 类型
        /// </summary>
        public int type { get; set; }
    }
    
    /// <summary>
    /// 编辑工单属性选项
    /// </summary>
    public class OperateWoAttributeOptionModel
    {
        /// <summary>
        /// Id of the option to edit. Only Name can be changed through this model.
        /// </summary>
        public int Id { get; set; }
        /// <summary>
        /// 代码
        /// </summary>
        public string Name { get; set; }
    }
    
    /// <summary>
    /// 删除工单属性选项
    /// </summary>
    public class DeleteWoAttributeOptionModel
    {
        /// <summary>
        /// Ids of the options to delete in one request.
        /// </summary>
        public int[] Ids { get; set; }
    }
}
