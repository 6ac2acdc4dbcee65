using Apewer.Source;
using WebMes_L8.Infrastructure.Entity.L8;

namespace WebMes_L8.Infrastructure.Interfaces.IProduce
{
    /// <summary>
    /// 分容信息表
    /// </summary>
    public interface IDicingRepository : IRepository<DicingInfoInput>
    {
        /// <summary>
        /// 查询分容信息表，允许NULL值
        /// </summary>
        /// <returns></returns>
        DicingInfoInput[] DicingInfoQueryHS(long begin, long end);
    }
}
