/*
 * Lists, adds and edits defect groups in config_defect_group. AddDefectGroup inserts through the
 * entity mapping and hands back the generated identity. UpdateDefectGroup and ChangeDefectGroup
 * are raw UPDATEs on defect_group_id that return whether any row changed. A null description is
 * written as an empty string.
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
    /// 不良代码组别
    /// </summary>
    public class ConfigDefectGroupRepository : Repository<config_defect_group>, IConfigDefectGroupRepository
    {
        /// <summary>
        /// Passes the unit of work to the base Repository, which provides Db.
        /// </summary>
        public ConfigDefectGroupRepository(IUnitOfWork unitOfWork) : base(unitOfWork)
        {
        }

        /// <summary>
        /// 获取不良代码组别
        /// </summary>
        /// <returns></returns>
        public List<config_defect_group> GetDefectGroupList()
        {
            // Returns all groups, including inactive ones, unordered.
            return Db.Queryable<config_defect_group>().ToList();
        }

        /// <summary>
        /// 添加
        /// </summary>
        /// <param name="model">组别model</param>
        /// <returns>id</returns>
        public int AddDefectGroup(config_defect_group model)
        {
            // Returns the new row's generated identity.
            return Db.Insertable(model).ExecuteReturnIdentity();
        }

        /// <summary>
        /// 根据传的id修改说明
        /// </summary>
        /// <param name="model">定义model</param>
        /// <returns></returns>
        public bool UpdateDefectGroup(UpdateDefectGroupModel model)
        {
            var sql = "UPDATE mes_main.dbo.config_defect_group SET defect_group_desc = @desc WHERE defect_group_id = @id";
            // A null Desc is stored as '' rather than NULL. The method returns false when no group
            // has model.Id.
            return Db.Ado.ExecuteCommand(sql, new { desc = model.Desc ?? string.Empty, id = model.Id }) > 0;
        }

        /// <summary>
        /// 根据id修改状态
        /// </summary>
        /// <param name="model">defect_type_id,defect_type_name,defect_type_desc,mesgroup_key,defect_group_id,defect_group_name,defect_group_desc,active_flag</param>
        /// <returns></returns>
        public bool ChangeDefectGroup(ChangeDefectTypeModel model)
        {
            var sql = "UPDATE mes_main.dbo.config_defect_group SET active_flag = @activeFlag WHERE defect_group_id = @id";
            // Copies model.active_flage into active_flag for that group id, and returns true only
            // if a row changed.
            return Db.Ado.ExecuteCommand(sql, new { activeFlag = model.active_flage, id = model.Id }) > 0;
        }
    }
}
