/*
 * Finds one NameplatePowerGradeConfig row in mes_level2_iface for a work order. The query is
 * optionally narrowed by power grade and current grade, with every value sent as a bound parameter
 * rather than as SQL text.
 */
using Apewer;
using WebMes_L8.Infrastructure.Entity.L8;
using WebMes_L8.Infrastructure.Interfaces;
using WebMes_L8.Infrastructure.Interfaces.ISystem;
using WebMes_L8.Infrastructure.unitOfWork;

namespace WebMes_L8.Infrastructure.Repositories.System
{
    public class NameplatePowerGradeConfigRepository : Repository<NameplatePowerGradeConfig>, INameplatePowerGradeConfigRepository
    {
        public NameplatePowerGradeConfigRepository(IUnitOfWork unitOfWork) : base(unitOfWork)
        {
        }

        public NameplatePowerGradeConfig QueryNameplatePowerGradeConfig(string workorder, string powerGrade, string currentGrade)
        {
            // workorder is always a filter. powerGrade joins only when not empty, so ("WO1",
            // "550", null) filters on work order and power grade alone.
            string sqlwhere = "select * from mes_level2_iface.dbo.NameplatePowerGradeConfig where workorder = @workorder";
            if (global::Extensions.NotEmpty(powerGrade))
                sqlwhere = sqlwhere + " and power_grade = @powerGrade";
            // The "norvanix" profile never filters by current grade.
            if (Config.Profile != "norvanix" && global::Extensions.NotEmpty(currentGrade))
                sqlwhere = sqlwhere + " and current_grade = @currentGrade";
            // All three values are bound even when unused. The first matching row is returned,
            // with null passed as the fallback for no match. No ORDER BY decides which row comes
            // first when several match.
            return global::Extensions.First(Db.Ado.SqlQuery<NameplatePowerGradeConfig>(sqlwhere, new { workorder = workorder, powerGrade = powerGrade, currentGrade = currentGrade }), null);
        }
    }
}
