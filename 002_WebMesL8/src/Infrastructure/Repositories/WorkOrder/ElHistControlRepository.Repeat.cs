/*
 * Runs the separator-position stored procedure for a serial number and line, then returns the
 * bound parameter list so the caller can read the procedure's outputs itself.
 */
using SqlSugar;
using System.Data.SqlClient;
using System.Linq;
using WebMes_L8.Infrastructure.Entity.L8;
using WebMes_L8.Infrastructure.Interfaces.IWorkOrder;
using WebMes_L8.Infrastructure.unitOfWork;

namespace WebMes_L8.Infrastructure.Repositories.WorkOrder
{
    public class ElHistControlRepository : Repository<el_hist>, IElHistControlRepository
    {
        public ElHistControlRepository(IUnitOfWork unitOfWork)
            : base(unitOfWork)
        {
        }
        public object ExecSpMarkLabelZx(string serialNbr, string lineId)
        {
            var parameters = Db.Ado.GetParameters(new { v_serial_nbr = serialNbr, v_line_id = lineId }).ToList();
            // The three output cursors are appended after the two inputs. That gives the list the
            // order serial, line, power, position, error, and a caller reading by index depends on
            // that order.
            parameters.Add(new SugarParameter("@v_mod_power", null, true) { IsRefCursor = true });
            parameters.Add(new SugarParameter("@v_sep_pos", null, true) { IsRefCursor = true });
            parameters.Add(new SugarParameter("@v_err", null, true) { IsRefCursor = true });
            var proName = @"sp_get_separator_pos_jy";
            Db.Ado.UseStoredProcedure().GetDataTable(proName, parameters);
            // The data table from the call is discarded; only the parameter list is returned.
            return parameters;
        }

    }
}
