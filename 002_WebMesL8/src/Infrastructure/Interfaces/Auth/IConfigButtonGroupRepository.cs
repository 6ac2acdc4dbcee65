/*
 * Reads, deletes and adds config_button_group rows, with reads and deletes keyed by a group id
 * passed as a string rather than an int.
 */
using System.Collections.Generic;
using System.Linq.Expressions;
using WebMes_L8.Infrastructure.Entity.L8;

namespace WebMes_L8.Infrastructure.Interfaces.Auth
{
    public interface IConfigButtonGroupRepository : IRepository<config_button_group>, IRepository
    {
        List<config_button_group> GetConfigButtonGroupList(string groupId);
        bool DeleteConfigButtonGroupByGroupId(string groupId);
        bool AddConfigButtonGroup(config_button_group model);
    }
}
