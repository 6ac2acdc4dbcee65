/*
 * Manages product family rows in mes_main.dbo.df_familys: lookup by code, insert, hard delete, and
 * option and paged lists restricted to active families (active_flag 1).
 */
using System.Collections.Generic;
using System.Linq;
using SqlSugar;
using WebMes_L8.Domain.ViewModel;
using WebMes_L8.Infrastructure.Entity.L8;
using WebMes_L8.Infrastructure.Interfaces;
using WebMes_L8.Infrastructure.Interfaces.IMaterial;
using WebMes_L8.Infrastructure.unitOfWork;

namespace WebMes_L8.Infrastructure.Repositories.Material
{
    public class DfFamilyRepository : Repository<df_familys>, IDfFamilyRepository
    {
        public DfFamilyRepository(IUnitOfWork unitOfWork) : base(unitOfWork)
        {
        }
        public List<df_familys> GetFamilyList(string familyCode)
        {
            string sql = @" SELECT * FROM mes_main.dbo.df_familys WHERE family_code = @familyCode";
            return Db.Ado.SqlQuery<df_familys>(sql, new { familyCode }).ToList();
        }

        public int Insert(df_familys model)
        {
            return Db.Insertable(model).ExecuteCommand();
        }

        public List<df_familys> GetDfFamilyOption()
        {
            // Returns only active families, newest CreateTime first.
            return Db.Queryable<df_familys>().Where(it => it.active_flag == 1).OrderBy(it => it.CreateTime, OrderByType.Desc).ToList();
        }

        public List<df_familys> GetDfFamilyPageList(GetDfFamilyPageModel model, ref int total)
        {
            // The search filter is added only for non-empty input; Contains becomes a LIKE on code
            // or description. total receives the full active match count.
            return Db.Queryable<df_familys>().Where(it => it.active_flag == 1)
                .WhereIF(!string.IsNullOrEmpty(model.SearchData), it => it.family_code.Contains(model.SearchData) || it.descriptions.Contains(model.SearchData))
                .ToPageList(model.Page, model.PageSize, ref total);
        }

        public bool DeleteDfFamily(string familyCode)
        {
            string sql = @"DELETE FROM mes_main.dbo.df_familys WHERE family_code = @familyCode";
            // Removes the row outright rather than clearing active_flag; false when the code
            // matched nothing.
            return Db.Ado.ExecuteCommand(sql, new { familyCode }) > 0;
        }
    }
}
