/*
 * Reads and updates mes_main.dbo.pack_containers. One method runs caller-supplied SQL through
 * Db.SqlQueryable; two updates bind the container number as @container, run on a source from
 * NewSource, and throw when execution fails or no row changes, so true means at least one row was
 * updated.
 */
using Apewer;
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.SqlClient;
using System.Linq;
using WebMes_L8.Infrastructure.Entity.L8;
using WebMes_L8.Infrastructure.Interfaces.IManufacture;
using WebMes_L8.Infrastructure.unitOfWork;

namespace WebMes_L8.Infrastructure.Repositories.Manufacture
{
    public class PackContainerRepository : Repository<pack_containers>, IPackContainerRepository
    {
        public PackContainerRepository(IUnitOfWork unitOfWork):base(unitOfWork)
        {

        }

        public List<pack_containers> GetPackContainer(string sql)
        {
            return Db.SqlQueryable<pack_containers>(sql).ToList();
        }

        public bool UpdateContainerStatus(string container)
        {
            if (container.IsEmpty()) throw new ArgumentNullException();
            // Adds one to pack_qty on every row whose container_nbr matches.
            string sql = @"
update mes_main.dbo.pack_containers
set pack_qty = pack_qty + 1
where container_nbr = @container
";
            var parameters = new IDataParameter[] { new SqlParameter("@container", container) };
            using (var source = NewSource())
            {
                var execute = source.Execute(sql, parameters);
                // A failed execution surfaces its Message as the exception text; the using block
                // still disposes the source.
                if (!execute.Success) throw new Exception(execute.Message);
                // No matching container number is reported as an exception naming the container
                // rather than as a false return.
                if (execute.Rows < 1) throw new Exception(Lang._("柜号【{0}】状态更新失败", container));
                return true;
            }
        }

        public bool UpdateContainerStatusEnd(string container, int status)
        {
            if (container.IsEmpty()) throw new ArgumentNullException();
            // status is an int and goes into the SQL text as a number; only the container number
            // is a parameter.
            string sql = $@"
update mes_main.dbo.pack_containers
set container_status = {status}
where container_nbr = @container
";
            var parameters = new IDataParameter[] { new SqlParameter("@container", container) };
            using (var source = NewSource())
            {
                var execute = source.Execute(sql, parameters);
                if (!execute.Success) throw new Exception(execute.Message);
                if (execute.Rows < 1) throw new Exception(Lang._("柜号【{0}】状态更新失败", container));
                return true;
            }
        }

    }
}
