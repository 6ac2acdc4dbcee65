using System;
using Apewer;
using Source = Apewer.Source;
using SqlSugar;

namespace WebMes_L8.Infrastructure.Entity.L8
{
    #region 材料审批
    /// <summary>
    /// 材料审批
    /// 对应的实体类
    /// </summary>
    [Caption("材料审批")]
    [Source.Table("MaterialCheck", "mes_main", AllProperties = true)]
    [SugarTable("MaterialCheck","mes_main")]
    public class MaterialCheck
    {
        /// <summary> 单据号 </summary>
        [Caption("单据号")]
        [Source.PrimaryKey]
        public string backNum { get; set; }

        /// <summary> 盘点时间，用于区分月份，单月份只能盘点一次 </summary>
        [Caption("盘点时间，用于区分月份，单月份只能盘点一次")]
        public String checkTime { get; set; }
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
        /// <summary> 状态 1:待审核，2:已驳回，3：已入库</summary>
        [Caption("状态 1:待审核，2:已驳回，3：已入库")]
        public int status { get; set; }
        /// <summary> 类型 1：退库，2：物料转移 </summary>
        [Caption("类型 1：退库，2：物料转移")]
        public int type { get; set; }
        /// <summary> 备注 </summary>
        [Caption("备注")]
        public String Remark { get; set; }
        /// <summary> 退料部门 </summary>
        [Caption("退料部门")]
        public String stockReturnDepartment { get; set; }
        /// <summary> 发料部门 </summary>
        [Caption("发料部门")]
        public String outReturnDepartment { get; set; }
    }

    #endregion

    #region 月末盘点明细（记录月末母批次结余数量）
    /// <summary>
    /// 月末盘点明细（记录月末母批次结余数量）
    /// 对应的实体类
    /// </summary>
    [Caption("月末盘点明细（记录月末母批次结余数量）")]
    [Source.Table("BatchMaterialCheck", "mes_main", AllProperties = true)]
    [SugarTable("BatchMaterialCheck","mes_main")]
    public class BatchMaterialCheck
    {
        /// <summary> ID </summary>
        [Caption("ID")]
        [SugarColumn(IsPrimaryKey = true, IsIdentity = true)]
        [Source.PrimaryKey, Source.Incremental]
        public int Id { get; set; }
        /// <summary> 退料单号 </summary>
        [Caption("退料单号")]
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
        /// <summary> unit </summary>
        [Caption("unit")]
        public String unit { get; set; }
    }
    #endregion
}
