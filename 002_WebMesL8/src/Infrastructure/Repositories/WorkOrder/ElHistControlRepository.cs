using SqlSugar;
using System.Linq;
using WebMes_L8.Infrastructure.Entity.L8;
using WebMes_L8.Infrastructure.Interfaces;
using WebMes_L8.Infrastructure.Interfaces.IWorkOrder;
using WebMes_L8.Infrastructure.unitOfWork;

namespace WebMes_L8.Infrastructure.Repositories.WorkOrder
{
    public class ElHistControlRepository : Repository<el_hist>, IElHistControlRepository
    {
        public ElHistControlRepository(IUnitOfWork unitOfWork) : base(unitOfWork)
        {
        }

        public dynamic ExecSpMarkLabelZx(string serialNbr, string lineId)
        {
            // The procedure name is unqualified here, so the connection's default database must
            // contain it. The whole parameter list is returned and the caller reads the three
            // ref-cursor outputs from it.
            var p = Db.Ado.GetParameters(new { v_serialnbr = serialNbr, linectrl_id = lineId }).ToList();
            var pOut1 = new SugarParameter("@v_mod_power", null, true) { IsRefCursor = true };
            p.Add(pOut1);
            var pOut2 = new SugarParameter("@v_sep_pos", null, true) { IsRefCursor = true };
            p.Add(pOut2);
            var pOut3 = new SugarParameter("@v_err", null, true) { IsRefCursor = true };
            p.Add(pOut3);

            string sqlStr = "sp_get_separator_pos_jy";
            Db.Ado.UseStoredProcedure().GetDataTable(sqlStr, p);
            return p;
        }
    }
}
