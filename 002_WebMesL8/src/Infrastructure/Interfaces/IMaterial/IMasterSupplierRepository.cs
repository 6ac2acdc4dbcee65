/*
 * Adds a supplier list read that takes query text, a combined add-or-edit write, and an untyped
 * list of all suppliers.
 */
#region using

using System.Collections.Generic;
using WebMes_L8.Infrastructure.Entity.L8;

#endregion using

namespace WebMes_L8.Infrastructure.Interfaces.IMaterial
{
    public interface IMasterSupplierRepository : IRepository<master_supplier>
    {
        List<master_supplier> GetMasterSupplierList(string sql);

        bool AddOrEditMasterSupplier(master_supplier request);

        List<dynamic> GetAllSupplierList();
    }
}
