/*
 * Reads and saves customer rows through SqlSugar queryables, covering active options, paged
 * search, id lookup, a raw query on the level-4 customers table, and insert-or-update.
 */
using Apewer.Source;
using Microsoft.AspNetCore.Http;
using SqlSugar;
using System;
using System.Collections.Generic;
using System.Linq;
using WebMes_L8.Domain.ViewModel;
using WebMes_L8.Infrastructure.Entity.L8;
using WebMes_L8.Infrastructure.Interfaces.ISystem;
using WebMes_L8.Infrastructure.unitOfWork;

namespace WebMes_L8.Infrastructure.Repositories.System
{
    public class CustomerRepository : Repository<customers>, ICustomerRepository
    {
        public CustomerRepository(IUnitOfWork unitOfWork) : base(unitOfWork)
        {
        }

        public List<customers> GetCustomerOption()
        {
            return Db.Queryable<customers>().Where(it => it.active_flag == 1).ToList();
        }

        public List<customers> GetCustomerPageList(GetCustomerPage model,ref int total)
        {
            // SearchData, when non-empty, matches inside either the id or the description; total
            // gets the count before paging.
            return Db.Queryable<customers>().Where(it => it.active_flag == 1)
                .WhereIF(!string.IsNullOrEmpty(model.SearchData), it => it.cust_id.Contains(model.SearchData) || it.cust_desc.Contains(model.SearchData))
                .ToPageList(model.Page, model.PageSize, ref total);
        }

        public List<customers> GetOptionCheck(string sourceValue)
        {
            // Ignores active_flag, so inactive customers with the id are returned as well.
            return Db.Queryable<customers>().Where(it => it.cust_id == sourceValue).ToList();
        }

        public List<customers> GetCustomerList(string sqlParam)
        {
            string sql = "select * from  [mes_level4_iface].[dbo].[customers] WHERE 1=1 " + sqlParam;
            return Db.SqlQueryable<customers>(sql).ToList();
        }

        public bool AddOrEditCustomer(customers request)
        {
            // Saveable chooses insert or update by whether the key exists; true when at least one
            // row is affected.
            return Db.Saveable(request).ExecuteCommand() > 0;
        }
    }
}
