using System.Collections.Generic;
using System.Linq;
using WebMes_L8.Infrastructure.Entity.L8;
using WebMes_L8.Infrastructure.Interfaces;
using WebMes_L8.Infrastructure.Interfaces.ISystem;
using WebMes_L8.Infrastructure.unitOfWork;

namespace WebMes_L8.Infrastructure.Repositories.System
{
   public class SeparatorLineRepository:Repository<separator_lines>, ISeparatorLineRepository
    {
        public SeparatorLineRepository(IUnitOfWork unitOfWork) : base(unitOfWork)
        {
        }

        /// <summary>
        /// A null or empty areaCode returns every line across all areas, not an empty list.
        /// </summary>
        public List<separator_lines> GetSeparatorLineList(string areaCode)
        {
            var linesList = new List<separator_lines>();
            if (!string.IsNullOrEmpty(areaCode))
            {
                linesList = Db.Queryable<separator_lines>().Where(it => it.area_code == areaCode).ToList();
            }
            else
            {
                linesList = Db.Queryable<separator_lines>().ToList();
            }

            return linesList;
        }
    }
}
