/*
 * Reads and updates mes_main.dbo.pack_containers rows. One method runs caller-supplied SQL through
 * Db.SqlQueryable; two updates run on a source from NewSource and throw when execution fails or
 * touches no row, so a true return always means at least one row changed.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Apewer;
using Apewer.Source;
using WebMes_L8.Infrastructure.Entity.L8;
using WebMes_L8.Infrastructure.Interfaces.IManufacture;
using WebMes_L8.Infrastructure.unitOfWork;

namespace WebMes_L8.Infrastructure.Repositories.Manufacture
{
    public class PackContainerRepository : Repository<pack_containers>, IPackContainerRepository
    {
        public PackContainerRepository(IUnitOfWork unitOfWork) : base(unitOfWork)
        {
        }

        /// <summary>
        /// The SQL text runs exactly as given and its rows are mapped to pack_containers.
        /// </summary>
        public List<pack_containers> GetPackContainer(string sql)
        {
            return Db.SqlQueryable<pack_containers>(sql).ToList();
        }

        /// <summary>
        /// 更新柜信息状态
        /// </summary>
        /// <param name="container"></param>
        /// <returns></returns>
        public bool UpdateContainerStatus(string container) {
            { if (container.IsEmpty()) throw new ArgumentNullException(); }

            // Adds one to pack_qty on rows whose pallet_nbr equals the escaped argument; if
            // several rows match, each is incremented.
            string sql = $@"
update mes_main.dbo.pack_containers
set pack_qty = pack_qty + 1
where pallet_nbr = '{Escape(container)}'
";
            using (IDbClient client = NewSource())
            {
                IExecute cmd = client.Execute(sql);
                if (!cmd.Success) throw new Exception(cmd.Message);
                // Zero affected rows means no row had this pallet number, reported as an exception
                // naming the argument rather than as false.
                if (cmd.Rows < 1) throw new Exception(Lang("柜号【{0}】状态更新失败", container));

                return true;
            }

        }

        /// <summary>
        /// 更新柜结束状态
        /// </summary>
        /// <param name="container"></param>
        /// <param name="status"></param>
        /// <returns></returns>
        public bool UpdateContainerStatusEnd(string container,int status)
        {
            { if (container.IsEmpty()) throw new ArgumentNullException(); }

            // status is an int, so it is formatted into the SQL as a number; rows are matched on
            // container_nbr.
            string sql = $@"
update mes_main.dbo.pack_containers
set container_status = {status}
where container_nbr = '{Escape(container)}'
";
            using (IDbClient client = NewSource())
            {
                IExecute cmd = client.Execute(sql);
                if (!cmd.Success) throw new Exception(cmd.Message);
                if (cmd.Rows < 1) throw new Exception(Lang("柜号【{0}】状态更新失败", container));

                return true;
            }

        }

    }
}
