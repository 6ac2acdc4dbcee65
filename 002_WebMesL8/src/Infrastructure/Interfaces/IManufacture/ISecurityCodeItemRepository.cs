/*
 * Adds security code item reads by pool key, a single-item read by pool key plus serial number,
 * and a bind time write that takes a whole security_code_item.
 */
#region using

using System.Collections.Generic;
using WebMes_L8.Infrastructure.Entity.L8;

#endregion using

namespace WebMes_L8.Infrastructure.Interfaces.IManufacture
{
    public interface ISecurityCodeItemRepository : IRepository<security_code_item>
    {
        List<security_code_item> GetSecurityCodeInfo(string pool_key);

        security_code_item GetSerialSecurityCodeInfo(string pool_key, string serial_nbr);

        bool UpdateBindTime(security_code_item data);
    }
}
