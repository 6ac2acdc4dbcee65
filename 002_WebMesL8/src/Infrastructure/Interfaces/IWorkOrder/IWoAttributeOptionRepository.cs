/*
 * Repository contract for WoAttributeOption: a search filtered by code, name and isrule, lookup
 * and bulk delete by id list, an insert returning an int, and rename by id.
 */
using System.Collections.Generic;
using WebMes_L8.Infrastructure.Entity.L8;

namespace WebMes_L8.Infrastructure.Interfaces.IWorkOrder
{
    public interface IWoAttributeOptionRepository : IRepository<WoAttributeOption>
    {
        List<WoAttributeOption> GetAttributeOptionList(string code, string name, string isrule);

        List<WoAttributeOption> GetAttributeOptionList(List<int> idsList);

        int AddAttributeOption(WoAttributeOption model);

        bool DelAttributeOption(List<int> idsList);

        bool UpdateAttributeOption(int id, string name);

    }
}
