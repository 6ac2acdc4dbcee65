using System.Linq;
using WebMes_L8.Infrastructure.Entity.L8;
using WebMes_L8.Infrastructure.Interfaces;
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
        /// Both bounds are inclusive, so rows dated exactly at begin or end are returned; only rows
        /// with _flag = 1 count.
        /// </summary>
        public DicingInfoInput[] DicingInfoQueryHS(long begin, long end)
        {
            // The bounds are formatted straight into the text rather than bound as parameters.
            var sql = $@"select * from mes_main.dbo.dicing_info_input where _flag = 1 and input_date between {begin} and {end}";
            return Query<DicingInfoInput>(sql);
        }
    }
}
