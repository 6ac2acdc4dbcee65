/*
 * Repository contract for separator_lines, adding one query that lists lines for an area code.
 */
using System.Collections.Generic;
using WebMes_L8.Infrastructure.Entity.L8;

namespace WebMes_L8.Infrastructure.Interfaces.ISystem
{
    public interface ISeparatorLineRepository : IRepository<separator_lines>
    {
        List<separator_lines> GetSeparatorLineList(string areaCode);
    }
}
