/*
 * Adds an insert and an update for config_mat_attr records, both returning bool, and a list read
 * by bom part number.
 */
using System.Collections.Generic;
using WebMes_L8.Infrastructure.Entity.L8;

namespace WebMes_L8.Infrastructure.Interfaces.IPreparation
{
    public interface IConfigMatAttrRepository : IRepository<config_mat_attr>
    {
        bool Insert(config_mat_attr data);

        bool update(config_mat_attr data);

        List<config_mat_attr> GetIssueAttr(string bom_part_nbr);
    }
}
