/*
 * Extends IRepository<df_part_type> with reads (all, single, by list, options by manager type and
 * options for issue), add, update, delete, and uom check and update.
 */
#region using

using System.Collections.Generic;
using WebMes_L8.Infrastructure.Entity.L8;

#endregion using

namespace WebMes_L8.Infrastructure.Interfaces.IMaterial
{
    public interface IPartTypeRepository : IRepository<df_part_type>
    {
        List<df_part_type> GetAll();

        df_part_type GetSingleData(string partType);

        List<df_part_type> GetDataList(List<string> partTypeList);

        int AddData(df_part_type model);

        /// <summary>
        /// Updates the row keyed by the part type string with new desc and uno values.
        /// </summary>
        bool UpdateData(string partType, string desc, string uno);

        bool DelData(string partType);

        List<df_part_type> CheckUom(string uom);

        bool UpdateUom(string uom);

        List<df_part_type> GetDfPartTypeOption(string managerType);

        List<df_part_type> GetOptionForIssue();
    }
}
