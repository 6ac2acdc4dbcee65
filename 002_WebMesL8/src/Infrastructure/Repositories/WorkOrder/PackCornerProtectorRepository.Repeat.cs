/*
 * Looks up PackCornerProtector rows by serial number and line using raw SQL with NOLOCK, so reads
 * may see rows that other transactions have not yet committed.
 */
using System.Collections.Generic;
using System.Linq;
using SqlSugar;
using WebMes_L8.Domain.ViewModel;
using WebMes_L8.Infrastructure.Entity.L8;
using WebMes_L8.Infrastructure.Interfaces.IRepository;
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
        /// 检测数据是否已经存在
        /// </summary>
        /// <param name="model"></param>
        /// <returns></returns>
        public int CheckInsertData(SearchPackMainModel model)
        {
            string sql = $@"SELECT * FROM [dbo].[PackCornerProtector] WITH(NOLOCK) 
                      WHERE SerialNum = @SerialNum and Line = @Line";
            // Returns how many rows share this serial number and line, so any count above zero
            // means the pair already exists. Null inputs become empty strings and match only rows
            // stored with empty values.
            var ent = Db.Ado.SqlQuery<PackCornerProtector>(sql, new { SerialNum = model.SerialNum ?? "", Line = model.Line ?? "" }).ToList();
            return ent.Count;
        }

        /// <summary>
        /// 获取某个Line 的列表
        /// </summary>
        /// <param name="line"></param>
        /// <returns></returns>
        public List<PackCornerProtector> GetList(string line)
        {
            string sql = $@"SELECT * FROM [dbo].[PackCornerProtector] WITH(NOLOCK) WHERE Line = @Line";
            // Returns every row of the line, or an empty list when there are none; a null line
            // matches only empty Line values.
            var ent = Db.Ado.SqlQuery<PackCornerProtector>(sql, new { Line = line ?? "" }).ToList();
            return ent;
        }
    }
}
