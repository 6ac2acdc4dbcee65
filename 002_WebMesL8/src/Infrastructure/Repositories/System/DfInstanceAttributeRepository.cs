/*
 * Returns the first df_instance_attribute row whose name matches.
 */
using System.Linq;
using WebMes_L8.Infrastructure.Entity.L8;
using WebMes_L8.Infrastructure.Interfaces.ISystem;
using WebMes_L8.Infrastructure.unitOfWork;

namespace WebMes_L8.Infrastructure.Repositories.System
{
    public class DfInstanceAttributeRepository : Repository<df_instance_attribute>, IDfInstanceAttributeRepository
    {
        public DfInstanceAttributeRepository(IUnitOfWork unitOfWork) : base(unitOfWork)
        {

        }

        public df_instance_attribute GetAttribute(string attribute_name)
        {
            var attributeList = Db.Queryable<df_instance_attribute>().Where(it => it.attribute_name == attribute_name).ToList();
            if (attributeList == null)
            {
                return null;
            }
            // Gives null when no attribute has the name; when several share it, the first row is
            // returned.
            return attributeList.FirstOrDefault();
        }
    }
}
