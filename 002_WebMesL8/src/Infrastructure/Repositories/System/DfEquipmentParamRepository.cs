/*
 * Reads, inserts, updates and deletes equipment parameter configuration rows through the Db client
 * inherited from the unit-of-work-based repository. Reads and inserts use SqlSugar's query
 * builders, while update and delete run parameterized SQL against a fixed database and table,
 * matching rows on EqpID and ParaName.
 */
using SqlSugar;
using System.Collections.Generic;
using System.Linq;
using WebMes_L8.Domain.ViewModel;
using WebMes_L8.Infrastructure.Entity.L8;
using WebMes_L8.Infrastructure.Interfaces.ISystem;
using WebMes_L8.Infrastructure.unitOfWork;

namespace WebMes_L8.Infrastructure.Repositories.System
{
    public class DfEquipmentParamRepository : Repository<df_eqp_paraconfig>, IDfEquipmentParamRepository
    {
        public DfEquipmentParamRepository(IUnitOfWork unitOfWork) : base(unitOfWork)
        {

        }
        public List<df_eqp_paraconfig> GetEquipmentParamList()
        {
            return Db.Queryable<df_eqp_paraconfig>().ToList();
        }

        /// <summary>
        /// Returns the affected-row count and makes no check for an existing EqpID and ParaName
        /// pair.
        /// </summary>
        public int AddData(df_eqp_paraconfig model)
        {
            return Db.Insertable(model).ExecuteCommand();
        }

        /// <summary>
        /// An empty list means no match, and several entries mean the pair is stored more than
        /// once.
        /// </summary>
        public List<df_eqp_paraconfig> GetEquipmentParamUnique(string eqpId,string paramName)
        {
            return Db.Queryable<df_eqp_paraconfig>().Where(it => it.EqpID == eqpId && it.ParaName == paramName).ToList();
        }

        /// <summary>
        /// Changes only StandardValues and CurrentValues, and gives false when no row matches the
        /// pair.
        /// </summary>
        public bool UpdateEquipmentParam(UpdateEquipmentParamModel model)
        {
            string sql = @"UPDATE [mes_main].[dbo].[df_eqp_paraconfig] SET StandardValues = @StandardValues, CurrentValues = @CurrentValues WHERE EqpID = @EqpId AND ParaName = @ParaName";
            return Db.Ado.ExecuteCommand(sql, new
            {
                StandardValues = model.StandardValues,
                CurrentValues = model.CurrentValues,
                EqpId = model.EqpId,
                ParaName = model.ParaName
            }) > 0;
        }

        /// <summary>
        /// Removes every row with the pair and is true if at least one was deleted.
        /// </summary>
        public bool DeleteEquipmentParam(string eqpId, string paramName)
        {
            string sql = @"DELETE FROM [mes_main].[dbo].[df_eqp_paraconfig] WHERE EqpID = @EqpId AND ParaName = @ParaName";
            return Db.Ado.ExecuteCommand(sql, new { EqpId = eqpId, ParaName = paramName }) > 0;
        }
    }
}
