/*
 * Extends IRepository<df_part_attr> with tree and filtered reads, a single-record get, add and
 * edit, and two paged dynamic queries that report a count through a ref int.
 */
#region using

using System.Collections.Generic;
using WebMes_L8.Domain.ViewModel;
using WebMes_L8.Infrastructure.Entity.L8;

#endregion using

namespace WebMes_L8.Infrastructure.Interfaces.IMaterial
{
    public interface IDfPartAttrRepository : IRepository<df_part_attr>
    {
        List<df_part_attr> GetTreeAll();

        List<df_part_attr> GetPartList(DfPartAttrGet request);

        /// <summary>
        /// This parameterless overload takes no filter, unlike GetPartList(DfPartAttrGet).
        /// </summary>
        List<df_part_attr> GetPartList();
        List<config_mat_attr> GetConfig_Mat_Attrs();

        df_part_attr GetPartAttr(PartGetRequest request);

        bool AddPartAttr(df_part_attr request);

        bool EditPartAttr(df_part_attr request);

        List<dynamic> GetIssueAttr(GetIssueAttrModel model, ref int total);

        List<dynamic> GetChildAttr(GetChildAttrModel model, ref int total);

        List<dynamic> GetAttrForSave(string partNbr, string partType);
    }
}
