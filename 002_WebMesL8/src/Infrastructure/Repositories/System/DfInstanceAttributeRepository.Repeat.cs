/*
 * Looks up a single instance attribute by name and returns its first matching row.
 */
using System.Linq;
using WebMes_L8.Infrastructure.Entity.L8;
using WebMes_L8.Infrastructure.Interfaces.ISystem;
using WebMes_L8.Infrastructure.unitOfWork;

namespace WebMes_L8.Infrastructure.Repositories.System
{
    /// <summary>数据实例属性Repo</summary>
    public class DfInstanceAttributeRepository : Repository<df_instance_attribute>, IDfInstanceAttributeRepository
    {
        /// <summary>构造</summary>
        public DfInstanceAttributeRepository(IUnitOfWork unitOfWork) : base(unitOfWork)
        {
        }


        /// <summary>查询属性值</summary>
        public df_instance_attribute GetAttribute(string attribute_name)
        {
            // FirstOrDefault returns the first attribute with this name, or null when none exists.
            var list = Db.Queryable<df_instance_attribute>().Where(it => it.attribute_name == attribute_name).ToList();

            if (list is null) return null;
            else return list.FirstOrDefault();
        }
    }
}
