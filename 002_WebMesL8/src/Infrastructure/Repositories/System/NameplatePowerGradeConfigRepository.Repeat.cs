using System.Linq;
using WebMes_L8.Infrastructure.Entity.L8;
using WebMes_L8.Infrastructure.Interfaces.ISystem;
using WebMes_L8.Infrastructure.unitOfWork;
using WebMes_L8.Infrastructure.Interfaces;

namespace WebMes_L8.Infrastructure.Repositories.System
{
    public class NameplatePowerGradeConfigRepository : Repository<NameplatePowerGradeConfig>, INameplatePowerGradeConfigRepository
    {
        public NameplatePowerGradeConfigRepository(IUnitOfWork unitOfWork) : base(unitOfWork)
        {
        }

        /// <summary>
        /// 查询铭牌显示配置 
        /// </summary>
        /// <param name="workorder"></param>
        /// <param name="powerGrade">江东光能输出功率级别为必查，其它客户不传参</param>
        /// <param name="currentGrade">除江东光能，其它客户为必查，江东光能不传参</param>
        /// <returns></returns>
        public NameplatePowerGradeConfig QueryNameplatePowerGradeConfig(string workorder, string powerGrade,string currentGrade)
        {
            // Single quotes are doubled before each value is placed inside a quoted literal.
            string sql = $"select * from mes_level2_iface.dbo.NameplatePowerGradeConfig where workorder = '{workorder?.Replace("'", "''")}'";
            // The power_grade filter is added only when powerGrade is not empty.
            if (powerGrade.NotEmpty())
                sql += $" and power_grade = '{powerGrade.Replace("'", "''")}'";
            // Under the "norvanix" profile, currentGrade is ignored even when supplied. Elsewhere
            // it filters only when it is not empty.
            if (Config.Profile != "norvanix" && currentGrade.NotEmpty())
                sql += $" and current_grade = '{currentGrade.Replace("'", "''")}'";
            // Returns the first matching row, or null when none matches.
            return Query<NameplatePowerGradeConfig>(sql, true).FirstOrDefault();
        }
    }
}
