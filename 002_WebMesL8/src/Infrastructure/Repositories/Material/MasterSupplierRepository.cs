/*
 * Queries and saves supplier rows in master_supplier: a list filtered by condition text built by
 * the caller, a single insert-or-update, and an unfiltered list of supplier codes, descriptions,
 * active flag and v_flag columns. All work goes through the inherited Db, and the class keeps no
 * state.
 */
using System.Collections.Generic;
using System.Linq;
using WebMes_L8.Infrastructure.Entity.L8;
using WebMes_L8.Infrastructure.Interfaces;
using WebMes_L8.Infrastructure.Interfaces.IMaterial;
using WebMes_L8.Infrastructure.unitOfWork;

namespace WebMes_L8.Infrastructure.Repositories.Material
{
    public class MasterSupplierRepository : Repository<master_supplier>, IMasterSupplierRepository
    {
        public MasterSupplierRepository(IUnitOfWork unitOfWork) : base(unitOfWork)
        {

        }

        /// <summary>
        /// 查询供应商
        /// </summary>
        /// <param name="sqlParam"></param>
        /// <returns></returns>
        public List<master_supplier> GetMasterSupplierList(string sqlParam)
        {
            // sqlParam is appended after WHERE 1=1 and nothing is bound, so the caller must supply
            // complete conditions that begin with AND, e.g. " AND supplier_code = 'S01'".
            string _sql = "select * from  [mes_level4_iface].[dbo].[master_supplier] WHERE 1=1 " + sqlParam;
            return Db.SqlQueryable<master_supplier>(_sql).ToList();
        }

        public bool AddOrEditMasterSupplier(master_supplier request)
        {
            // Saveable inserts or updates the entity and returns the affected row count.
            int rows = Db.Saveable(request).ExecuteCommand();

            // Any positive count means the save went through.
            return rows > 0;
        }

        public List<object> GetAllSupplierList()
        {
            // Unqualified table name, so it resolves in the connection's current database rather
            // than the three-part name above.
            string sql = @"SELECT supplier_code,descriptions,active_flag,v_flag_cell,v_flag_bks,
            v_flag_eva,v_flag_glass,v_flag_hulian,v_flag_huiliu,v_flag_jbox,
            v_flag_glue,v_flag_frame,v_flag_solder,v_flag_abglue,v_flag_frameglue,v_flag_jboxglue,v_flag_isolatingbar
             FROM master_supplier";
            // Rows come back as untyped objects holding only the selected columns.
            return Db.Ado.SqlQuery<object>(sql).ToList();
        }
    }
}
