/*
 * Queries and soft-deletes Sample rows, treating _flag 1 as live and setting _flag to 2 on delete;
 * every read returns only live rows ordered by _created.
 */
using System.Collections.Generic;
using System.Linq;
using WebMes_L8.Infrastructure.Entity.L8;
using WebMes_L8.Infrastructure.Interfaces.IManufacture;
using WebMes_L8.Infrastructure.unitOfWork;

namespace WebMes_L8.Infrastructure.Repositories.Manufacture
{
    /// <summary>
    /// Sample表的数据接口访问
    /// </summary>
    public class SampleRepository : Repository<Sample>, ISampleRepository
    {
        public SampleRepository(IUnitOfWork unitOfWork) : base(unitOfWork)
        {
        }

        public Sample[] Search(string sn)
        {
            // An empty sn yields null rather than an empty array.
            if (sn.IsEmpty()) return null;
            sn = Escape(sn);

            var sql = $@"select * from {Table} where _flag = 1 and sn = '{sn}' order by _created";
            return Query<Sample>(sql);
        }

        public Sample[] Searchkey(string key)
        {
            if (key.IsEmpty()) return null;
            key = Escape(key);

            // Same shape as Search but keyed on _key.
            var sql = $@"select * from {Table} where _flag = 1 and _key = '{key}' order by _created";
            return Query<Sample>(sql);
        }

        public Sample[] List()
        {
            var sql = $"select * from {Table} where _flag = 1 order by _created";
            return Query<Sample>(sql);
        }

        public string[] AllSN()
        {
            var sql = $"select sn from {Table} where _flag = 1";
            // Returns the sn column of live rows only.
            return Column(sql);
        }

        public string Delete(string key)
        {
            if (key.IsEmpty()) return Lang("未指定要删除的记录");
            key = Escape(key);

            // The _flag = 1 condition makes a repeated delete affect no rows, which is reported as
            // a missing record.
            var sql = $"update {Table} set _flag = 2 where _flag = 1 and _key = '{key}'";
            var esu = Execute(sql);
            if (!esu.Success) return esu.Message;
            if (esu.Rows < 1) return Lang("要删除的记录不存在");

            // null signals success; any returned string is an error message.
            return null;
        }
    }
}
