/*
 * Keeps the df_familys table of product families. It looks families up by code, inserts and
 * deletes them, and serves active-only lists for options and paged search.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using SqlSugar;
using WebMes_L8.Domain.ViewModel;
using WebMes_L8.Infrastructure.Entity.L8;
using WebMes_L8.Infrastructure.Interfaces.IMaterial;
using WebMes_L8.Infrastructure.unitOfWork;
using Apewer;

namespace WebMes_L8.Infrastructure.Repositories.Material
{
    public class DfFamilyRepository : Repository<df_familys>, IDfFamilyRepository
    {
        public DfFamilyRepository(IUnitOfWork unitOfWork)
           : base(unitOfWork)
        { }

        public List<df_familys> GetFamilyList(string familyCode)
        {
            var strsql = " SELECT * FROM mes_main.dbo.df_familys WHERE family_code = @FamilyCode";
            // FamilyCode binds @FamilyCode; all rows with the code are returned.
            return Db.Ado.SqlQuery<df_familys>(strsql, new { FamilyCode = familyCode }).ToList();
        }

        public int Insert(df_familys model)
        {
            return Db.Insertable(model).ExecuteCommand();
        }

        public List<df_familys> GetDfFamilyOption()
        {
            // Filters to active_flag 1 and sorts by CreateTime descending, so the newest active
            // family comes first.
            var list = Db.Queryable<df_familys>().Where(it => it.active_flag == 1).OrderBy(it => it.CreateTime, OrderByType.Desc)
                .ToList();
            return list;
        }

        public List<df_familys> GetDfFamilyPageList(GetDfFamilyPageModel model, ref int total)
        {
            // An empty SearchData skips the LIKE filter on family_code and descriptions.
            // ToPageList returns one page and sets total to the count across all pages.
            var list = Db.Queryable<df_familys>().Where(it => it.active_flag == 1)
                .WhereIF(!string.IsNullOrEmpty(model.SearchData),
                    it => it.family_code.Contains(model.SearchData) || it.descriptions.Contains(model.SearchData))
                .ToPageList(model.Page, model.PageSize, ref total);
            return list;
        }

        public bool DeleteDfFamily(string familyCode)
        {
            var strsql = "DELETE FROM mes_main.dbo.df_familys WHERE family_code = @FamilyCode";
            // Physically deletes the row, unlike the active_flag test the lists use; false when no
            // family had the code.
            return Db.Ado.ExecuteCommand(strsql, new { FamilyCode = familyCode }) > 0;
        }
    }

}
