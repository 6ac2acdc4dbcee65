/*
 * Extends IRepository<master_part> with part reads by part number, part type or part code, paged
 * and download lists built from one BomSearchModel, and updates and deletes keyed by part code.
 */
#region using

using System.Collections.Generic;
using WebMes_L8.Domain.ViewModel;
using WebMes_L8.Infrastructure.Entity.L8;

#endregion using

namespace WebMes_L8.Infrastructure.Interfaces.IMaterial
{
    public interface IMasterPartRepository : IRepository<master_part>
    {
        List<master_part> GetPartListByPartNum(string bomPartNum);

        List<master_part> GetPartListByPartNumProduct(string bomPartNum);

        List<master_part> GetPartList(string partType);

        List<master_part> GetMasterPartPageList(GetMasterPartPageModel model, ref int total);

        int Insert(master_part model);

        /// <summary>
        /// Overloads GetPartList(string) to take a list of part types instead of a single one.
        /// </summary>
        List<master_part> GetPartList(List<string> partTypeList);

        List<dynamic> GetPartPageList(BomSearchModel model, ref int total);

        /// <summary>
        /// Takes the same BomSearchModel as GetPartPageList but has no ref total parameter.
        /// </summary>
        List<dynamic> GetDownloadList(BomSearchModel model);

        List<master_part> GetDataList(string partCode);

        List<master_part> GetDataList(List<string> partCodeList);

        bool UpdateData(string partCode, string description, int isuse);

        bool DeleteData(string partCode);
        bool DeleteBOMIDData(string partCode);

        /// <summary>
        /// Takes one int flag for a whole list of bom part numbers in a single call.
        /// </summary>
        bool UpdateActiveFlag(List<string> bomPartList, int activeFlag);

        List<dynamic> GetBomPartNbr(string workOrder);
    }
}
