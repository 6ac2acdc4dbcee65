using System;
using Apewer;
using Source = Apewer.Source;
using SqlSugar;

namespace WebMes_L8.Infrastructure.Entity.L8
{
    #region 退料申请单
    /// <summary>
    /// 退料申请单
    /// 对应的实体类
    /// </summary>
    [Caption("退料申请单")]
    [Source.Table("MaterialBack", "mes_main", AllProperties = true)]
    [SugarTable("MaterialBack","mes_main")]
    public class MaterialBack
    {
        /// <summary> 申请单号 </summary>
        [Caption("申请单号")]
        [Source.PrimaryKey]
        public String backNum { get; set; }
        /// <summary> 车间 </summary>
        [Caption("车间")]
        public String areaCode { get; set; }
        /// <summary> 工单 </summary>
        [Caption("工单")]
        public String workOrder { get; set; }
        /// <summary> 创建时间 </summary>
        [Caption("创建时间")]
        public String createDate { get; set; }
        /// <summary> 更新时间 </summary>
        [Caption("更新时间")]
        public String lastUpdateTime { get; set; }
        /// <summary> 操作人id </summary>
        [Caption("操作人id")]
        public String userId { get; set; }
        /// <summary> 操作人 </summary>
        [Caption("操作人")]
        public String username { get; set; }
        /// <summary> 仓库审核人 </summary>
        [Caption("仓库审核人")]
        public String warehouseTube { get; set; }
        /// <summary> 状态 1:待审核，2:已入库，3：已驳回</summary>
        [Caption("状态 1:待审核，2:已入库，3：已驳回")]
        public int status { get; set; }
        /// <summary> 类型 1：退库，2：物料转移</summary>
        [Caption("类型 1：退库，2：物料转移")]
        public int type { get; set; }
        /// <summary> 备注</summary>
        [Caption("备注")]
        public String Remark { get; set; }
        /// <summary> 新车间 </summary>
        [Caption("新车间")]
        public String nareaCode { get; set; }
        /// <summary> 新工单 </summary>
        [Caption("新工单")]
        public String nworkOrder { get; set; }
        /// <summary> ERP 业务员的主键 </summary>
        [Caption("ERP 业务员的主键")]
        public String ErpSalesmanKey { get; set; }
        /// <summary> ERP 业务员的显示名称 </summary>
        [Caption("ERP 业务员的显示名称")]
        public String ErpSalesmanCaption { get; set; }
        /// <summary> 退料部门 </summary>
        [Caption("退料部门")]
        public String stockReturnDepartment { get; set; }
        /// <summary> 发料部门 </summary>
        [Caption("发料部门")]
        public String outReturnDepartment { get; set; }
    }

    #endregion

    #region 母批退料记录
    /// <summary>
    /// 母批退料记录
    /// 对应的实体类
    /// </summary>
    [Caption("母批退料记录")]
    [Source.Table("BatchMaterialBack", "mes_main", AllProperties = true)]
    [SugarTable("BatchMaterialBack","mes_main")]
    public class BatchMaterialBack
    {
        /// <summary> ID </summary>
        [Caption("ID")]
        [SugarColumn(IsPrimaryKey = true,IsIdentity = true)]
        [Source.PrimaryKey, Source.Incremental]
        public int Id { get; set; }
        /// <summary> 退料数量 </summary>
        [Caption("退料数量")]
        public String backNum { get; set; }
        /// <summary> 料号 </summary>
        [Caption("料号")]
        public String materialLot { get; set; }
        /// <summary> 母批号 </summary>
        [Caption("母批号")]
        public String origLot { get; set; }
        /// <summary> 母批Id </summary>
        [Caption("母批Id")]
        public String origId { get; set; }
        /// <summary> 退回数量 </summary>
        [Caption("退回数量")]
        public Double backQty { get; set; }
        /// <summary> 操作人 </summary>
        [Caption("操作人")]
        public String userName { get; set; }
        /// <summary> 操作时间 </summary>
        [Caption("操作时间")]
        public String createDate { get; set; }
        /// <summary> 剩余数量 </summary>
        [Caption("剩余数量")]
        public Double remainQty { get; set; }
    }
    #endregion
}
