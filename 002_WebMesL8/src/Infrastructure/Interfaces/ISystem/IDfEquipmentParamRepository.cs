/*
 * Maintains equipment parameter settings keyed by equipment id and parameter name: listing,
 * insert, lookup, update and delete.
 */
using Apewer.Source;
using System.Collections.Generic;
using WebMes_L8.Domain.ViewModel;
using WebMes_L8.Infrastructure.Entity.L8;

namespace WebMes_L8.Infrastructure.Interfaces.ISystem
{
    /// <summary>
    /// 过站参数配置
    /// </summary>
    public interface IDfEquipmentParamRepository : IRepository<df_eqp_paraconfig>
    {
        /// <summary>
        /// 获取过站参数配置
        /// </summary>
        /// <returns></returns>
        List<df_eqp_paraconfig> GetEquipmentParamList();
        int AddData(df_eqp_paraconfig model);

        /// <summary>
        /// Returns a list for the key pair, so several rows may match.
        /// </summary>
        List<df_eqp_paraconfig> GetEquipmentParamUnique(string eqpId, string paramName);
        /// <summary>
        /// 修改参数配置
        /// </summary>
        /// <param name="model"></param>
        /// <returns></returns>
        bool UpdateEquipmentParam(UpdateEquipmentParamModel model);

        /// <summary>
        /// Deletes by the same key pair used for lookup, rather than by a model.
        /// </summary>
        bool DeleteEquipmentParam(string eqpId, string paramName);
    }
}
