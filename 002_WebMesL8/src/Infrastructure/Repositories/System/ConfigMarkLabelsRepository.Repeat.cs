/*
 * Maintains label definitions in config_marklabels keyed by marklabel_id. GetMarkLabelList joins
 * each label to its process description and shows a fixed label for labels bound to all work
 * orders. GetMarkLabelUnique checks an id before AddData, and UpdateMarkLabel and DeleteMarkLabel
 * act on the same id. GetDataBySql runs the SQL text it is given and returns the rows.
 */
using System.Collections.Generic;
using System.Linq;
using SqlSugar;
using WebMes_L8.Domain.ViewModel;
using WebMes_L8.Infrastructure.Entity.L8;
using WebMes_L8.Infrastructure.Interfaces.ISystem;
using WebMes_L8.Infrastructure.unitOfWork;

namespace WebMes_L8.Infrastructure.Repositories.System
{
    public class ConfigMarkLabelsRepository: Repository<config_marklabels>,IConfigMarkLabelsRepository
    {
        public ConfigMarkLabelsRepository(IUnitOfWork unitOfWork) : base(unitOfWork)
        {
        }
        /// <summary>
        /// 获取标示列表
        /// </summary>
        /// <returns></returns>
        public List<object> GetMarkLabelList()
        {
            // station_type is matched to df_processes.process_code, and the LEFT JOIN keeps labels
            // with no process, giving a NULL station_type_desc. A workorder of 'ALL' or NULL is
            // shown as a fixed label, and any other value is shown as itself.
            string str = @"
SELECT marklabel_id,
       marklabel_desc,
       station_type,
       a.active_flag,
       b.descriptions station_type_desc,
       case when a.workorder = 'ALL' or a.workorder is null then '全部'
      else a.workorder end workorder
FROM mes_main.dbo.config_marklabels a WITH (NOLOCK)
    LEFT JOIN mes_main.dbo.df_processes b WITH (NOLOCK)
        ON a.station_type = b.process_code";

            // No parameters. Rows come back as dynamic objects.
            return Db.SqlQueryable<dynamic>(str).ToList();
        }
        /// <summary>
        /// 添加标示
        /// </summary>
        /// <param name="model"></param>
        /// <returns></returns>
        public int AddData(config_marklabels model)
        {
            // Returns the affected-row count of the insert.
            return Db.Insertable<config_marklabels>(model).ExecuteCommand();
        }
        /// <summary>
        /// 唯一检查
        /// </summary>
        /// <param name="markLabelId"></param>
        /// <returns></returns>
        public List<config_marklabels> GetMarkLabelUnique(string markLabelId)
        {
            // A non-empty list means the marklabel_id is already in use.
            return Db.Queryable<config_marklabels>().Where(it => it.marklabel_id == markLabelId).ToList();
        }
        /// <summary>
        /// 编辑标识
        /// </summary>
        /// <param name="model"></param>
        /// <returns></returns>
        public bool UpdateMarkLabel(UpdateMarkLabelModel model)
        {
            // Changes the description and workorder of one label by marklabel_id.
            string str = "UPDATE mes_main.dbo.config_marklabels SET marklabel_desc = @Desc,workorder = @WorkOrder WHERE marklabel_id = @Id";

            // Returns false when no label has model.Id.
            return Db.Ado.ExecuteCommand(str, new { Desc = model.Desc, WorkOrder = model.WorkOrder, Id = model.Id }) > 0;
        }
        /// <summary>
        /// 删除标识
        /// </summary>
        /// <param name="markLabelId"></param>
        /// <returns></returns>
        public bool DeleteMarkLabel(string markLabelId)
        {
            string str = "DELETE FROM mes_main.dbo.config_marklabels WHERE marklabel_id = @marklabel_id";

            // Returns true only when a label with this id was deleted.
            return Db.Ado.ExecuteCommand(str, new { marklabel_id = markLabelId }) > 0;
        }

        /// <summary>
        /// 根据下拉Key获取数据
        /// </summary>
        /// <param name="sqlParam"></param>
        /// <returns></returns>
        public List<object> GetDataBySql(string sqlParam)
        {
            // Executes sqlParam exactly as given, with no parameters bound, and returns its rows
            // as dynamic objects.
            return Db.SqlQueryable<dynamic>(sqlParam).ToList();
        }
    }
}
