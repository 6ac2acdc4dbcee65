/*
 * Reads and maintains defect types in config_defect_type and also serves active process rows.
 * GetDefectTypeList(groupId) returns the types of one group joined to that group's details.
 * GetDefectTypeListAll finds types with a given name so a caller can tell whether the name is
 * taken before AddDefectType. The updates change a type's description or active flag by id. The
 * parameterless GetDefectTypeList and GetProcessList return only rows whose active_flag is 1.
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
    public class ConfigDefectTypeRepository: Repository<config_defect_type>,IConfigDefectTypeRepository
    {
        public ConfigDefectTypeRepository(IUnitOfWork unitOfWork) : base(unitOfWork)
        {
        }
        /// <summary>
        /// 获取缺陷类型
        /// </summary>
        /// <param name="groupId"></param>
        /// <returns></returns>
        public List<object> GetDefectTypeList(int groupId)
        {
            // The LEFT JOIN keeps a type whose group row is missing, leaving the group columns
            // NULL. The WHERE filters on the type's own defect_group_id, so both active and
            // inactive types of the group are returned.
            string str = @"
SELECT a.defect_type_id,
       a.defect_type_name,
       a.defect_type_desc,
       a.mesgroup_key,
       b.defect_group_id,
       b.defect_group_name,
       b.defect_group_desc,
       a.active_flag
FROM mes_main.dbo.config_defect_type a
    LEFT JOIN mes_main.dbo.config_defect_group b
        ON b.defect_group_id = a.defect_group_id
WHERE a.defect_group_id = @GroupId";

            // groupId is bound to @GroupId, and rows come back as dynamic objects.
            return Db.SqlQueryable<dynamic>(str).AddParameters(new {
                GroupId = groupId
                }).ToList();
        }
        /// <summary>
        /// 检查缺陷类型名是否存在
        /// </summary>
        /// <param name="model"></param>
        /// <returns></returns>
        public List<object> GetDefectTypeListAll(AddDefectTypeModel model)
        {
            // Matches on defect_type_name only, across all groups and regardless of active_flag,
            // so a name used in any group counts as existing.
            string str = @"
SELECT *
FROM mes_main.dbo.config_defect_type where defect_type_name = @defect_type_name ";

            return Db.SqlQueryable<dynamic>(str).AddParameters(new
            {
                defect_type_name = model.Name
            }).ToList();
        }
        /// <summary>
        /// 添加缺陷类型
        /// </summary>
        /// <param name="model"></param>
        /// <returns></returns>
        public int AddDefectType(config_defect_type model)
        {
            // Returns the identity generated for the inserted type.
            return Db.Insertable<config_defect_type>(model).ExecuteReturnIdentity();
        }
        /// <summary>
        /// 编辑缺陷类型描述
        /// </summary>
        /// <param name="model"></param>
        /// <returns></returns>
        public bool UpdateDefectType(UpdateDefectTypeModel model)
        {
            string str = @"UPDATE mes_main.dbo.config_defect_type SET defect_type_desc = @Desc WHERE defect_type_id = @Id";
            // Returns true only when a type with model.Id had its description updated.
            return Db.Ado.ExecuteCommand(str, new { Desc = model.Desc, Id = model.Id }) > 0;
        }
        /// <summary>
        /// 启用关闭缺陷类型
        /// </summary>
        /// <param name="model"></param>
        /// <returns></returns>
        public bool ChangeDefectType(ChangeDefectTypeModel model)
        {
            string str = @"UPDATE mes_main.dbo.config_defect_type SET active_flag = @ActiveFlag WHERE defect_type_id = @Id";
            // Sets active_flag to model.active_flage for that id, and returns false when no type
            // matches.
            return Db.Ado.ExecuteCommand(str, new { ActiveFlag = model.active_flage, Id = model.Id }) > 0;
        }
        /// <summary>
        /// 获取缺陷类型列表
        /// </summary>
        /// <returns></returns>
        public List<config_defect_type> GetDefectTypeList()
        {
            // Returns only types with active_flag 1, unlike the groupId overload, which returns
            // both states.
            return Db.Queryable<config_defect_type>().Where(it=>it.active_flag == 1).ToList();
        }
        /// <summary>
        /// 获取工序列表
        /// </summary>
        /// <returns></returns>
        public List<df_processes> GetProcessList()
        {
            // Returns df_processes rows with active_flag 1. They come from this repository even
            // though they are not defect types.
            return Db.Queryable<df_processes>().Where(x=>x.active_flag==1).ToList();
        }
    }
}
