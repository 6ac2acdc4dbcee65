/*
 * Extends the generic button_group repository with group lookups by type and user, by id and by
 * group name, plus adding and deleting by id; the List<object> results have a row shape set by the
 * implementation.
 */
using System.Collections.Generic;
using System.Linq.Expressions;
using WebMes_L8.Infrastructure.Entity.L8;

namespace WebMes_L8.Infrastructure.Interfaces.Auth
{
    public interface IButtonGroupRepository : IRepository<button_group>, IRepository
    {
        List<object> GetButtonGroupList(string type, string userName);
        bool AddButtonGroup(button_group model);
        List<button_group> GetButtonGroupListById(int id);
        bool DeleteButtonGroup(int id);
        List<button_group> GetButtonGroupUnique(string groupName);
        List<object> GetCheckBtn(string userName, string btnName);
    }
}
