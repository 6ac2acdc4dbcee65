/*
 * Stores wks_component entities through the generic base Repository, exposing AddSingle and
 * AddSingleBool.
 */
using WebMes_L8.Infrastructure.Entity.L8;
using WebMes_L8.Infrastructure.Interfaces.IManufacture;
using WebMes_L8.Infrastructure.unitOfWork;

namespace WebMes_L8.Infrastructure.Repositories.Manufacture
{
    public class WksComponentRepository : Repository<wks_component>, IWksComponentRepository
    {
        public WksComponentRepository(IUnitOfWork unitOfWork) : base(unitOfWork)
        {
        }
        /// <summary>
        /// Both methods call straight through to the base methods of the same name and return their
        /// results unchanged.
        /// </summary>
        public int AddSingle(wks_component single)
        {
            return base.AddSingle(single);
        }
        public bool AddSingleBool(wks_component single)
        {
            return base.AddSingleBool(single);
        }
    }
}
