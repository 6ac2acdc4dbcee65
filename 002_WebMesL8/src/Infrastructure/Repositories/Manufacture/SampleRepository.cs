/*
 * Queries and soft-deletes Sample rows, treating _flag 1 as live and setting _flag to 2 on delete;
 * reads return live rows ordered by _created, with values passed through the Escape extension and
 * quoted.
 */
using Apewer;
using System.Collections.Generic;
using System.Linq;
using WebMes_L8.Infrastructure.Entity.L8;
using WebMes_L8.Infrastructure.Interfaces.IManufacture;
using WebMes_L8.Infrastructure.unitOfWork;

namespace WebMes_L8.Infrastructure.Repositories.Manufacture
{
    public class SampleRepository : Repository<Sample>, ISampleRepository
    {
        public SampleRepository(IUnitOfWork unitOfWork) : base(unitOfWork)
        {

        }

        public Sample[] Search(string sn)
        {
            // Empty input returns null, not an empty array.
            if (sn.IsEmpty()) { return null; }
            sn = sn.Escape();
            string sql = $"select * from {Table} where _flag = 1 and sn = '{sn}' order by _created";
            return Query<Sample>(sql);
        }

        public Sample[] Searchkey(string key)
        {
            if (key.IsEmpty()) { return null; }
            key = key.Escape();
            string sql = $"select * from {Table} where _flag = 1 and _key = '{key}' order by _created";
            return Query<Sample>(sql);
        }


        public Sample[] List()
        {
            string sql = $"select * from {Table} where _flag = 1 order by _created";
            return Query<Sample>(sql);
        }

        public string[] AllSN()
        {
            string sql = $"select sn from {Table} where _flag = 1";
            return Column(sql);
        }

        public string Delete(string key)
        {
            if (key.IsEmpty()) return Lang.标("未指定要删除的记录");
            key = key.Escape();
            // Only live rows are updated, so deleting an already deleted key affects zero rows and
            // returns the not-found message.
            string sql = $"update {Table} set _flag = 2 where _flag = 1 and _key = '{key}'";
            var execute = Execute(sql);
            // Failures come back as the execution message instead of an exception.
            if (!execute.Success) return execute.Message;
            if (execute.Rows < 1) return Lang.标("要删除的记录不存在");
            // null means at least one row was soft-deleted.
            return null;
        }
    }
}
