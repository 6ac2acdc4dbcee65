/*
 * Lists sorting lines from separator_lines, either all of them or those of one area.
 */
using System.Collections.Generic;
using System.Linq;
using WebMes_L8.Infrastructure.Entity.L8;
using WebMes_L8.Infrastructure.Interfaces.ISystem;
using WebMes_L8.Infrastructure.unitOfWork;

namespace WebMes_L8.Infrastructure.Repositories.System
{
    public class SeparatorLineRepository : Repository<separator_lines>, ISeparatorLineRepository
    {
           public SeparatorLineRepository(IUnitOfWork unitOfWork) : base(unitOfWork)
        {

        }

        /// <summary>
        /// A null or empty areaCode returns every line, whatever its area or active flag. Otherwise
        /// only lines whose area_code equals it exactly are returned.
        /// </summary>
        public List<separator_lines> GetSeparatorLineList(string areaCode)
        {
            var list = new List<separator_lines>();
            if (!string.IsNullOrEmpty(areaCode))
            {
                list = Db.Queryable<separator_lines>().Where(it => it.area_code == areaCode).ToList();
            }
            else
            {
                list = Db.Queryable<separator_lines>().ToList();
            }
            return list;
        }
    }
}
