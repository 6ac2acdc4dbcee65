using System.Collections.Generic;
using WebMes_L8.Domain.ViewModel;
using WebMes_L8.Infrastructure.Entity.L8;
using Apewer.Source;

namespace WebMes_L8.Infrastructure.Interfaces.IPreparation
{
    /// <summary>
    /// 物料批次记录表
    /// </summary>
    public interface IPackMaterialLotRepository : IRepository<pack_material_lot>
    {
        /// <summary>
        /// 根据物料批次查询批次数据
        /// </summary>
        /// <param name="lotNbr">物料批次</param>
        /// <param name="workorder">工单</param>
        /// <returns></returns>
        dynamic GetMaterialLotByLotNbr(string lotNbr, string workorder);
         /// <summary>
        /// 根据物料批次查询批次数据
        /// </summary>
        /// <param name="lotNbr">物料批次</param>
        /// <param name="workorder">工单</param>
        /// <returns></returns>
        dynamic GetMaterialLotByLotNbrOnly(string lotNbr, string workorder);
        /// <summary>
        /// 根据物料批次查询批次数据
        /// </summary>
        /// <param name="lotNbrs">物料批次</param>
        /// <param name="workorder">工单</param>
        /// <returns></returns>
        List<dynamic> GetMaterialLotByLotNbrs(List<string> lotNbrs, string workorder);

        /// <summary>
        /// 根据物料批次销毁批次
        /// </summary>
        /// <param name="lotNbr">物料批次</param>
        /// <param name="workorder">工单</param>
        /// <returns></returns>
        bool DestroyByLotNbr(string lotNbr, string workorder);

        /// <summary>
        /// Adds one material lot record and returns whether the insert succeeded.
        /// </summary>
        bool Insert(pack_material_lot data);
        /// <summary>
        /// Sets the remaining quantity of the lot identified by lot number and work order.
        /// </summary>
        bool Update(decimal remainQty, string lotNbr, string workorder);
        /// <summary>
        /// Sets the remaining quantity through a path separate from Update; both are keyed by lot
        /// number and work order.
        /// </summary>
        bool UpdateOrLot(decimal remainQty, string lotNbr, string workorder);

        /// <summary>
        /// 获取物料表列表
        /// </summary>
        /// <param name="workOrder">工单</param>
        /// <param name="lotNbrList">物料批次</param>
        /// <returns></returns>
        List<dynamic> GetMaterial(string workOrder, List<string> lotNbrList);

        /// <summary>
        /// 根据物料批次修改软连壳物料批次
        /// </summary>
        /// <param name="lotNbrList">物料批次</param>
        /// <param name="number">扣除数量</param>
        /// <param name="workOrder">工单</param>
        bool UpdateWeldMaterial(List<string> lotNbrList, int number, string workOrder);

        /// <summary>
        /// 根据物料批次回滚软连壳物料批次
        /// </summary>
        /// <param name="lotNbrList">物料批次</param>
        /// <param name="number">扣除数量</param>
        /// <param name="workOrder">工单</param>
        bool RollbackMaterial(List<string> lotNbrList, int number, string workOrder);

        /// <summary>
        /// 获取批次详情
        /// </summary>
        /// <param name="lotNbrList">物料批次</param>
        /// <param name="workOrder">工单</param>
        /// <returns></returns>
        List<dynamic> GetLotDetail(List<string> lotNbrList, string workOrder);

        /// <summary>
        /// Runs the given SQL text as it is and returns the rows, so callers must build that SQL
        /// with care.
        /// </summary>
        List<dynamic> GetDataBySql(string sqlParam);
        /// <summary>
        /// Runs the given SQL text and returns the count of rows affected.
        /// </summary>
        int UpdateBySql(string sql);

        /// <summary>
        /// 组装查询
        /// </summary>
        /// <returns></returns>
        List<pack_material_lot> GetLotNumberList(string workorder, string originBatches);

        /// <summary>
        /// 新组装查询
        /// </summary>
        /// <returns></returns>
        List<pack_material_lot> GetLotNumberListByBatches(string workorder, string[] originBatches);
    }
}
