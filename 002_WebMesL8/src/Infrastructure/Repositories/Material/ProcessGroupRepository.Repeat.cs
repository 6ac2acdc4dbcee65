/*
 * Reads and updates process groups in config_process_group: option and flag lists, insert
 * returning the new identity, lookup by id, edit of flag and description, deactivation, and a
 * makeup-station switch. Reads use dbo.config_process_group in the connection's current database,
 * while updates name mes_main.dbo explicitly. All work goes through the inherited Db.
 */
using System.Collections.Generic;
using System.Linq;
using WebMes_L8.Domain.ViewModel;
using WebMes_L8.Infrastructure.Entity.L8;
using WebMes_L8.Infrastructure.Interfaces.IMaterial;
using WebMes_L8.Infrastructure.unitOfWork;
namespace WebMes_L8.Infrastructure.Repositories.Material
{
    public class ProcessGroupRepository : Repository<config_process_group>, IProcessGroupRepository
    {
        public ProcessGroupRepository(IUnitOfWork unitOfWork)
            : base(unitOfWork)
        {

        }

        /// <summary>
        /// 获取工序组列表
        /// </summary>
        /// <returns></returns>
        public List<config_process_group> GetGroupListForOption()
        {
            // Active groups only, for selector lists.
            var sql = @"SELECT * FROM dbo.config_process_group WHERE active_flag = 1";
            return Db.SqlQueryable<config_process_group>(sql).ToList();
        }

        /// <summary>
        /// 获取工序组列表
        /// </summary>
        /// <returns></returns>
        public List<config_process_group> GetGroupList(int flag)
        {
            // Any int flag can be requested, e.g. 0 lists the deactivated groups.
            var sql = @"SELECT * FROM dbo.config_process_group WHERE active_flag = @Flag";
            return Db.SqlQueryable<config_process_group>(sql).AddParameters(new { Flag = flag }).ToList();
        }

        /// <summary>
        /// 添加工序组
        /// </summary>
        /// <returns></returns>
        public int AddData(config_process_group model)
        {
            // ExecuteReturnIdentity returns the identity value generated for the new row rather
            // than a row count.
            return Db.Insertable(model).ExecuteReturnIdentity();
        }

        /// <summary>
        /// 根据ID查询工序组列表
        /// </summary>
        /// <returns></returns>
        public List<config_process_group> GetGroupListById(int id)
        {
            // The lambda is translated into a WHERE on process_group_id; the list is empty when
            // the id is unknown.
            return Db.Queryable<config_process_group>()
                .Where(it => it.process_group_id == id)
                .ToList();
        }

        public bool UpdateProcessGroup(UpdateProcessGroupModel model)
        {
            // Flag, description and id are all bound parameters.
            var sql = "UPDATE mes_main.dbo.config_process_group SET active_flag = @Flag, descriptions = @Desc WHERE process_group_id = @Id";
            // True when the id matched a row.
            return Db.Ado.ExecuteCommand(sql, new { Flag = model.Flag, Desc = model.Desc, Id = model.Id }) > 0;
        }

        /// <summary>
        /// 更新状态
        /// </summary>
        /// <param name="id"></param>
        /// <returns></returns>
        public bool UpdateProcessGroupById(int id)
        {
            // The int id is formatted into the text; the row stays and is only marked inactive,
            // and the result is true when it was found.
            var sql = string.Format("UPDATE mes_main.dbo.config_process_group SET active_flag = 0 WHERE process_group_id = {0}", id);
            return Db.Ado.ExecuteCommand(sql) > 0;
        }

        /// <summary>
        /// 切换组装工位
        /// </summary>
        /// <param name="model"></param>
        /// <returns></returns>
        public bool ChangeProcessMakeupStation(ChangeProcessMakeupStationModel model)
        {
            // Both the station value and the id are formatted straight into the SQL text; true
            // when a row with that id was updated.
            var sql = string.Format("UPDATE mes_main.dbo.config_process_group SET is_makeup_station = {0} WHERE process_group_id = {1}", model.is_makeup_station, model.Id);
            return Db.Ado.ExecuteCommand(sql) > 0;
        }
    }
}
