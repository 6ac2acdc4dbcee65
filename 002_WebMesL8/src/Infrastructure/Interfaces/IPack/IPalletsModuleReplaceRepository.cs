#region using

using System.Collections.Generic;
using WebMes_L8.Infrastructure.Entity.L8;

#endregion using

namespace WebMes_L8.Infrastructure.Interfaces.IPack
{
    /// <summary>
    /// Module replacements recorded on pallets.
    /// </summary>
    public interface IPalletsModuleReplaceRepository : IRepository<pallets_module_replace>
    {
        /// <summary>
        /// Despite its name, the lookup is by pallet number.
        /// </summary>
        List<pallets_module_replace> GetPackPalletByMarkLabel(string pallet_nbr);
    }
}
