/*
 * Maintains label definitions in config_marklabels keyed by marklabel_id, including their
 * data_type. GetMarkLabelList joins each label to its process description and shows a fixed label
 * for labels bound to all work orders. GetMarkLabelUnique lets a caller check an id before
 * AddData, and UpdateMarkLabel and DeleteMarkLabel act by that id with null strings bound as ''.
 * GetDataBySql runs the SQL text passed to it and returns its rows.
 */
using System.Collections.Generic;
using System.Linq;
using WebMes_L8.Domain.ViewModel;
using WebMes_L8.Infrastructure.Entity.L8;
using WebMes_L8.Infrastructure.Interfaces.ISystem;
using WebMes_L8.Infrastructure.unitOfWork;

namespace WebMes_L8.Infrastructure.Repositories.System
{
    /// <summary>
    /// 配置贴附单标签
    /// </summary>
    public class ConfigMarkLabelsRepository: Repository<config_marklabels>, IConfigMarkLabelsRepository
    {
        /// <summary>
        /// Hands the unit of work to the base Repository, which supplies Db.
        /// </summary>
        public ConfigMarkLabelsRepository(IUnitOfWork unitOfWork) : base(unitOfWork)
        {
        }

        /// <summary>
        /// 配置贴附单标签==查询列表
        /// </summary>
        /// <returns></returns>
        public List<object> GetMarkLabelList()
        {
            // The LEFT JOIN on station_type = process_code keeps labels with no process row,
            // leaving station_type_desc NULL. A workorder of 'ALL' or NULL displays as a fixed
            // label, and any other value displays unchanged.
            var sql = @"
SELECT marklabel_id,
       marklabel_desc,
       station_type,
       a.active_flag,
       a.data_type,
       b.descriptions station_type_desc,
       case when a.workorder = 'ALL' or a.workorder is null then '全部'
      else a.workorder end workorder
FROM mes_main.dbo.config_marklabels a WITH (NOLOCK)
    LEFT JOIN mes_main.dbo.df_processes b WITH (NOLOCK)
        ON a.station_type = b.process_code";

            return Db.SqlQueryable<object>(sql).ToList();
        }


        /// <summary>
        /// 新增
        /// </summary>
        /// <param name="model">marklabel_id,marklabel_desc,station_type,station_type_desc,active_flag,data_type</param>
        /// <returns></returns>
        public int AddData(config_marklabels model)
        {
            // Returns the number of inserted rows.
            return Db.Insertable(model).ExecuteCommand();
        }


        /// <summary>
        /// 查询是否已经存在
        /// </summary>
        /// <param name="markLabelId">markLabelId</param>
        /// <returns></returns>
        public List<config_marklabels> GetMarkLabelUnique(string markLabelId)
        {
            // An empty result means marklabel_id is free.
            return Db.Queryable<config_marklabels>()
                .Where(it => it.marklabel_id == markLabelId).ToList();
        }

        /// <summary>
        /// 根据标签id修改
        /// </summary>
        /// <param name="model">model</param>
        /// <returns></returns>
        public bool UpdateMarkLabel(UpdateMarkLabelModel model)
        {
            // Updates description, workorder and data_type for one marklabel_id.
            var sql = "UPDATE mes_main.dbo.config_marklabels SET marklabel_desc = @desc,workorder = @workOrder,data_type = @dataType WHERE marklabel_id = @id";
            // Desc and WorkOrder bind null as ''. DataType is sent as its ToString() text, and a
            // null Id becomes '', which matches only a label stored with an empty id.
            return Db.Ado.ExecuteCommand(sql, new
            {
                desc = model.Desc ?? string.Empty,
                workOrder = model.WorkOrder ?? string.Empty,
                dataType = model.DataType.ToString(),
                id = model.Id?.ToString() ?? string.Empty
            }) > 0;
        }

        /// <summary>
        /// 删除
        /// </summary>
        /// <param name="markLabelId">id</param>
        /// <returns></returns>
        public bool DeleteMarkLabel(string markLabelId)
        {
            var sql = "DELETE FROM mes_main.dbo.config_marklabels WHERE marklabel_id = @markLabelId";
            // A null id is bound as ''. The method returns true only when a row was deleted.
            return Db.Ado.ExecuteCommand(sql, new { markLabelId = markLabelId ?? string.Empty }) > 0;
        }

        /// <summary>
        /// sql查询
        /// </summary>
        /// <param name="sqlParam">sqlParam</param>
        /// <returns></returns>
        public List<object> GetDataBySql(string sqlParam)
        {
            // Runs sqlParam as given, without parameters, and returns the rows as objects.
            return Db.SqlQueryable<object>(sqlParam).ToList();
        }
    }
}
