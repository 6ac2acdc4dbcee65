/*
 * Reads and writes stringer production records in the mes_main StringerProduction table through
 * the unit of work's database client. GetLatestList returns one row per work order, product date
 * and shift, and SoftDeleteById marks rows with Flag 2, which hides them from that list.
 */
using System.Collections.Generic;
using WebMes_L8.Infrastructure.Entity.MesMain;
using WebMes_L8.Infrastructure.Interfaces.IWorkOrder;
using WebMes_L8.Infrastructure.unitOfWork;

namespace WebMes_L8.Infrastructure.Repositories.WorkOrder
{
    public class StringerProductionRepository : Repository<StringerProduction>, IStringerProductionRepository
    {
        public StringerProductionRepository(IUnitOfWork unitOfWork) : base(unitOfWork)
        {
        }

        /// <summary>
        /// 查询最新记录（参照 T-SQL 子查询逻辑）
        /// </summary>
        /// <returns></returns>
        public List<object> GetLatestList()
        {
            // MAX(Id) is chosen before the Flag filter, so if a group's newest row is
            // soft-deleted, the whole group is omitted rather than falling back to an older row. A
            // NULL Flag counts as 1 and is kept.
            var sql = @"
SELECT a.Id,
       a.WorkOrder,
       a.ProductDate,
       a.Shift,
       a.BadStringCount,
       a.RepairModuleCount,
       a.InputPieces,
       a.Capacity,
       a.WasteLoss,
       a.WorkLoss,
       a.CreateTime,
       a.CreateUser
FROM mes_main.dbo.StringerProduction a
INNER JOIN (
    SELECT WorkOrder, ProductDate, Shift, MAX(Id) AS MaxId
    FROM mes_main.dbo.StringerProduction
    GROUP BY WorkOrder, ProductDate, Shift
) m ON a.Id = m.MaxId
WHERE ISNULL(a.[Flag], 1) <> 2";
            return Db.SqlQueryable<object>(sql).ToList();
        }

        /// <summary>
        /// 添加记录并返回 Id
        /// </summary>
        public int Add(StringerProduction model)
        {
            int id = Db.Insertable(model).ExecuteReturnIdentity();
            // Writes the generated identity back so the caller's instance matches the stored row.
            model.Id = id;
            return id;
        }

        /// <summary>
        /// 通过 Id 软删除（Flag=2）
        /// </summary>
        public bool SoftDeleteById(int id)
        {
            var sql = $"UPDATE mes_main.dbo.StringerProduction SET [Flag] = 2 WHERE Id = {id}";
            // Returns false only when no row has that Id. An already-deleted row still counts as
            // updated.
            return Db.Ado.ExecuteCommand(sql) > 0;
        }
    }
}
