/*
 * Maintains process groups in config_process_group: active and flag-filtered lists, insert
 * returning the new identity, lookup by id, edit of flag and description, soft deletion and a
 * makeup-station switch. Reads use dbo.config_process_group in the current database, while updates
 * name mes_main.dbo explicitly. Everything runs through the inherited Db, and the class keeps no
 * state.
 */
using System.Collections.Generic;
using System.Data.SqlClient;
using System.Linq;
using WebMes_L8.Domain.ViewModel;
using WebMes_L8.Infrastructure.Entity.L8;
using WebMes_L8.Infrastructure.Interfaces;
using WebMes_L8.Infrastructure.Interfaces.IMaterial;
using WebMes_L8.Infrastructure.unitOfWork;

namespace WebMes_L8.Infrastructure.Repositories.Material
{
    /// <summary>
    /// 工序实现类
    /// </summary> 
    public class ProcessGroupRepository : Repository<config_process_group>, IProcessGroupRepository
    {
         

        public ProcessGroupRepository(IUnitOfWork unitOfWork) : base(unitOfWork)
        {

        }

        /// <summary>
        /// 获取工序列表 用于显示option
        /// </summary>
        /// <returns></returns>
        public List<config_process_group> GetGroupListForOption()
        {
            // Active groups only, for option lists.
            string sql = @"SELECT * FROM dbo.config_process_group WHERE active_flag = 1";
            return Db.SqlQueryable<config_process_group>(sql).ToList();
        }

        /// <summary>
        /// 获取工序列表
        /// </summary>
        /// <param name="flag"></param>
        /// <returns></returns>
        public List<config_process_group> GetGroupList(int flag)
        {
            // Lists groups whose active_flag equals the argument, e.g. 0 returns the deactivated
            // ones.
            string sql = @"SELECT * FROM dbo.config_process_group WHERE active_flag = @Flag";
            return Db.SqlQueryable<config_process_group>(sql).AddParameters(new
            {
                Flag = flag
            }).ToList();
        }

        /// <summary>
        /// 新增工序
        /// </summary>
        /// <param name="model"></param>
        /// <returns></returns>
        public int AddData(config_process_group model)
        {
            // Returns the identity value generated for the inserted row, not a row count.
            return Db.Insertable(model).ExecuteReturnIdentity();
        }

        /// <summary>
        /// 根据id查询工序
        /// </summary>
        /// <param name="id"></param>
        /// <returns></returns>
        public List<config_process_group> GetGroupListById(int id)
        {
            // The lambda becomes a WHERE on process_group_id; an unknown id gives an empty list.
            return Db.Queryable<config_process_group>().Where(it => it.process_group_id == id).ToList();
        }

        /// <summary>
        /// 修改流程编辑
        /// </summary>
        /// <param name="model"></param>
        /// <returns></returns>
        public bool UpdateProcessGroup(UpdateProcessGroupModel model)
        {
            // Flag and Id are written into the text through interpolation, while the description
            // stays a bound parameter.
            string sql = $"UPDATE mes_main.dbo.config_process_group SET active_flag = {model.Flag}, descriptions = @Desc WHERE process_group_id = {model.Id}";
            // True when the id matched a row.
            return Db.Ado.ExecuteCommand(sql, new { Desc = model.Desc }) > 0;
        }

        /// <summary>
        /// 根据id软删除
        /// </summary>
        /// <param name="id"></param>
        /// <returns></returns>
        public bool UpdateProcessGroupById(int id)
        {
            // Soft delete: the row stays with active_flag 0, so it reappears through
            // GetGroupList(0); the int id is interpolated.
            string sql = $"UPDATE mes_main.dbo.config_process_group SET active_flag = 0 WHERE process_group_id = {id}";
            return Db.Ado.ExecuteCommand(sql) > 0;
        }

        public bool ChangeProcessMakeupStation(ChangeProcessMakeupStationModel model)
        {
            // Both the station value and the id are interpolated into the SQL text.
            string sql = $"UPDATE mes_main.dbo.config_process_group SET is_makeup_station = {model.is_makeup_station} WHERE process_group_id = {model.Id}";
            // True when the group was found and updated.
            return Db.Ado.ExecuteCommand(sql) > 0;
        }
    }
}
