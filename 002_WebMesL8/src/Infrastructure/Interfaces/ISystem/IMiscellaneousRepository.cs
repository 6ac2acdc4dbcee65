/*
 * Reads a list of df_miscellaneous rows without any filter parameter.
 */
using Apewer.Source;
using System.Collections.Generic;
using WebMes_L8.Domain.ViewModel;
using WebMes_L8.Infrastructure.Entity.L8;

namespace WebMes_L8.Infrastructure.Interfaces.ISystem
{
    /// <summary>
    /// 杂项基础表
    /// </summary>
    public interface IMiscellaneousRepository : IRepository<df_miscellaneous>
    {
        List<df_miscellaneous> GetMiscellaneousList();
    }
}
