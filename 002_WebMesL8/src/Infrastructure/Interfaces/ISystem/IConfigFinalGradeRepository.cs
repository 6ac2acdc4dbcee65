/*
 * Maintains final inspection grades: listing, insert, lookup, update, delete, per-customer
 * options, rows for a work order, and a product's approved grade.
 */
using Apewer.Source;
using System.Collections.Generic;
using WebMes_L8.Domain.ViewModel;
using WebMes_L8.Infrastructure.Entity.L8;

namespace WebMes_L8.Infrastructure.Interfaces.ISystem
{
    /// <summary>
    /// 终检等级表接口
    /// </summary>
    public interface IConfigFinalGradeRepository : IRepository<config_finalgrade>
    {
        /// <summary>
        /// 获取终检等级
        /// </summary>
        /// <returns></returns>
        List<dynamic> GetFinalGradeList();
        int AddData(config_finalgrade model);

        /// <summary>
        /// Returns a list for customer, exGrade and elGrade, so several rows may match.
        /// </summary>
        List<config_finalgrade> GetCheckUnique(string customer, string exGrade, string elGrade);
        /// <summary>
        /// The update takes AddFinalGradeModel, the add model, rather than a separate update model.
        /// </summary>
        bool UpdateFinalGrade(AddFinalGradeModel model);
        List<config_finalgrade> GetElForSeparator(string workOrder, string type);
        bool DeleteFinalGrade(DeleteGradeModel model);
        List<dynamic> GetGradeOption(string customer);

        /// <summary>
        /// 产品已批准的最终等级
        /// </summary>
        config_finalgrade CheckApproveBy(string productCode);
    }
}
