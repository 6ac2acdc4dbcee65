/*
 * Lists, adds and edits defect groups in config_defect_group. The insert goes through the entity
 * mapping and returns the new identity. The description and active-flag changes are raw UPDATEs
 * keyed by defect_group_id that report whether any row changed.
 */
using System.Collections.Generic;
using System.Linq;
using WebMes_L8.Infrastructure.Entity.L8;
using WebMes_L8.Infrastructure.Interfaces.ISystem;
using WebMes_L8.Infrastructure.unitOfWork;
using WebMes_L8.Domain.ViewModel;

namespace WebMes_L8.Infrastructure.Repositories.System
{
    public class ConfigDefectGroupRepository: Repository<config_defect_group>,IConfigDefectGroupRepository
    {
        public ConfigDefectGroupRepository(IUnitOfWork unitOfWork) : base(unitOfWork)
        {
        }
        /// <summary>
        /// 获取缺陷列表
        /// </summary>
        /// <returns></returns>
        public List<config_defect_group> GetDefectGroupList()
        {
            // Returns every group, active or not, with no filter or ordering.
            return Db.Queryable<config_defect_group>().ToList();
        }
        /// <summary>
        /// 添加缺陷组
        /// </summary>
        /// <param name="model"></param>
        /// <returns></returns>
        public int AddDefectGroup(config_defect_group model)
        {
            // Returns the identity value generated for the new row instead of an affected-row
            // count.
            return Db.Insertable<config_defect_group>(model).ExecuteReturnIdentity();
        }
        /// <summary>
        /// 编辑缺陷组描述
        /// </summary>
        /// <param name="model"></param>
        /// <returns></returns>
        public bool UpdateDefectGroup(UpdateDefectGroupModel model)
        {
            string str = @"UPDATE mes_main.dbo.config_defect_group SET defect_group_desc = @Desc WHERE defect_group_id = @Id";
            // Returns true only when a group with model.Id existed and its description was
            // updated.
            return Db.Ado.ExecuteCommand(str, new { Desc = model.Desc, Id = model.Id }) > 0;
        }
        /// <summary>
        /// 启用关闭缺陷组
        /// </summary>
        /// <param name="model"></param>
        /// <returns></returns>
        public bool ChangeDefectGroup(ChangeDefectTypeModel model)
        {
            string str = @"UPDATE mes_main.dbo.config_defect_group SET active_flag = @ActiveFlag WHERE defect_group_id = @Id";
            // Writes model.active_flage into active_flag as given. An unknown id returns false.
            return Db.Ado.ExecuteCommand(str, new { ActiveFlag = model.active_flage, Id = model.Id }) > 0;
        }
    }
}
