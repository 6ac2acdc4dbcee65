/*
 * Looks up DefectFragmentImport records using the values carried in a
 * DefectFragmentImportRequestModel.
 */
using Apewer.Source;
using WebMes_L8.Domain.ViewModel;
using WebMes_L8.Infrastructure.Entity.L8;

namespace WebMes_L8.Infrastructure.Interfaces.IProduce
{
    /// <summary>
    /// IsExist only reports presence, while QuerySingleByModel returns one record from the same
    /// request model.
    /// </summary>
    public interface IDefectFragmentImportRepository : IRepository<DefectFragmentImport>
    {
        /// <summary>
        /// 根据工位、缺陷、缺陷细分查询记录是否存在
        /// </summary>
        /// <returns></returns>
        bool IsExist(DefectFragmentImportRequestModel model);
        /// <summary>
        /// 通过ERP_SerialNbr和workstation_id查询一条记录
        /// </summary>
        /// <param name="model"></param>
        /// <returns></returns>
        DefectFragmentImport QuerySingleByModel(DefectFragmentImportRequestModel model);
    }
}
