using Apewer.Source;
using SqlSugar;
using System.Collections.Generic;
using System.Linq;
using WebMes_L8.Domain.ViewModel;
using WebMes_L8.Infrastructure.Entity.L8;
using WebMes_L8.Infrastructure.Interfaces.IWorkOrder;
using WebMes_L8.Infrastructure.unitOfWork;

namespace WebMes_L8.Infrastructure.Repositories.WorkOrder
{
    public class PackCornerProtectorRepository : Repository<PackCornerProtector>, IPackCornerProtectorRepository
    {
        public PackCornerProtectorRepository(IUnitOfWork unitOfWork) : base(unitOfWork)
        {
        }

        /// <summary>
        /// Returns how many records already exist for this serial and line; NOLOCK allows
        /// uncommitted rows into the count.
        /// </summary>
        public int CheckInsertData(SearchPackMainModel model)
        {
            var sql = @"SELECT * FROM [dbo].[PackCornerProtector] WITH(NOLOCK) 
                      WHERE SerialNum = @SerialNum and Line = @Line";
            return Db.Ado.SqlQuery<PackCornerProtector>(sql, new { SerialNum = model.SerialNum ?? "", Line = model.Line ?? "" }).ToList().Count;
        }
        public List<PackCornerProtector> GetList(string line)
        {
            var sql = @"SELECT * FROM [dbo].[PackCornerProtector] WITH(NOLOCK) WHERE Line = @line";
            return Db.Ado.SqlQuery<PackCornerProtector>(sql, new { line = line ?? "" }).ToList();
        }

    }
}
