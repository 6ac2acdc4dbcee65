using System.Collections.Generic;
using WebMes_L8.Domain.ViewModel;
using WebMes_L8.Infrastructure.Entity.L8;

namespace WebMes_L8.Infrastructure.Interfaces.ISystem
{
    /// <summary>
    /// Repository for separator positions on a line, including the default position used for that
    /// line.
    /// </summary>
    public interface ISeparatorPositionsRepository : IRepository<separator_positions>
    {
        /// <summary>
        /// Positions are looked up by line id, which is passed as a string.
        /// </summary>
        List<separator_positions> GetPositionsList(string lineId);

        /// <summary>
        /// 取隔条设置
        /// </summary>
        /// <param name="area"></param>
        /// <param name="lineId"></param>
        /// <returns></returns>
        GetDefaultPositionAndList GetDefaultPositionAndList(string area, string lineId);

        /// <summary>
        /// 更新隔条设置
        /// </summary>
        /// <param name="area"></param>
        /// <param name="line"></param>
        /// <param name="position"></param>
        void UpdateDefaultPosition(string area, string line, string position);
    }
}
