/*
 * Stores MaterialBinding entities through the base Repository, adding an Insert that writes one
 * entity through Db.Insertable.
 */
using Apewer;
using WebMes_L8.Infrastructure.Entity.L8;
using WebMes_L8.Infrastructure.Interfaces.IManufacture;
using WebMes_L8.Infrastructure.unitOfWork;

namespace WebMes_L8.Infrastructure.Repositories.Manufacture
{
    public class MaterialBindingRepository : Repository<MaterialBinding>, IMaterialBindingRepository
    {
        public MaterialBindingRepository(IUnitOfWork unitOfWork) : base(unitOfWork)
        {

        }

        public bool Insert(MaterialBinding data)
        {
            // Returns true only when ExecuteCommand reports more than zero affected rows.
            return Db.Insertable(data).ExecuteCommand() > 0;
        }
    }
}
