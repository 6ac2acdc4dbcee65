using Apewer.Source;
using WebMes_L8.Infrastructure.Entity.L8;

namespace WebMes_L8.Infrastructure.Interfaces.ISystem
{
    /// <summary>
    /// 铭牌电压等级配置表
    /// </summary>
    public interface INameplatePowerGradeConfigRepository : IRepository<NameplatePowerGradeConfig>
    {
        /// <summary>
        /// 根据工单、功率等级、电流等级从配置表中查询
        /// </summary>
        /// <param name="workorder"></param>
        /// <param name="powerGrade"></param>
        /// <param name="currentGrade"></param>
        /// <returns></returns>
        NameplatePowerGradeConfig QueryNameplatePowerGradeConfig(string workorder, string powerGrade, string currentGrade);
    }
}
