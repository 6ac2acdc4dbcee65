/*
 * Reads active dicing input records, those with _flag = 1, whose input_date lies between two
 * numeric bounds.
 */
using System.Linq;
using WebMes_L8.Infrastructure.Entity.L8;
using WebMes_L8.Infrastructure.Interfaces.IProduce;
using WebMes_L8.Infrastructure.unitOfWork;

namespace WebMes_L8.Infrastructure.Repositories.Produce
{
    public class DicingRepository : Repository<DicingInfoInput>, IDicingRepository
    {
        public DicingRepository(IUnitOfWork unitOfWork) : base(unitOfWork)
        {
        }

        /// <summary>
        /// BETWEEN includes both bounds. begin and end are longs, so they go into the SQL text as
        /// plain numbers.
        /// </summary>
        public DicingInfoInput[] DicingInfoQueryHS(long begin, long end)
        {
            var sql = string.Format("select * from mes_main.dbo.dicing_info_input where _flag = 1 and input_date between {0} and {1}", begin, end);
            return Query<DicingInfoInput>(sql, false);
        }
    }
}
