/*
 * Extends IRepository<df_familys> with reads by family code, an int-returning insert, option and
 * paged lists, and a delete by family code.
 */
#region using

using System.Collections.Generic;
using WebMes_L8.Domain.ViewModel;
using WebMes_L8.Infrastructure.Entity.L8;

#endregion using

namespace WebMes_L8.Infrastructure.Interfaces.IMaterial
{
    public interface IDfFamilyRepository : IRepository<df_familys>
    {
        List<df_familys> GetFamilyList(string familyCode);

        int Insert(df_familys model);

        List<df_familys> GetDfFamilyOption();

        List<df_familys> GetDfFamilyPageList(GetDfFamilyPageModel model, ref int total);

        bool DeleteDfFamily(string familyCode);
    }
}
