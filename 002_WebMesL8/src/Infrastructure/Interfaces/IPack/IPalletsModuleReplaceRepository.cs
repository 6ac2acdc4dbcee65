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
        /// Looks up the replacements by the serial number that was replaced.
        /// </summary>
        List<pallets_module_replace> GetReplacementsByOrigSerial(string org_serial);
    }
}
