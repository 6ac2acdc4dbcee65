/*
 * Maintains mark label settings: listing, insert, lookup by id, update, delete by id, and a query
 * from SQL text.
 */
using Apewer.Source;
using System.Collections.Generic;
using WebMes_L8.Infrastructure.Entity.L8;
using WebMes_L8.Domain.ViewModel;

namespace WebMes_L8.Infrastructure.Interfaces.ISystem
{
    /// <summary>
    /// 标识标志表
    /// </summary>
    public interface IConfigMarkLabelsRepository : IRepository<config_marklabels>
    {
        /// <summary>
        /// 获取标机标志
        /// </summary>
        /// <returns></returns>
        List<dynamic> GetMarkLabelList();
        int AddData(config_marklabels model);
        /// <summary>
        /// Returns a list for one id, so more than one row may match.
        /// </summary>
        List<config_marklabels> GetMarkLabelUnique(string markLabelId);
        bool UpdateMarkLabel(UpdateMarkLabelModel model);
        /// <summary>
        /// Deletes by id directly, without a view model.
        /// </summary>
        bool DeleteMarkLabel(string markLabelId);
        List<dynamic> GetDataBySql(string sqlParam);
    }
}
