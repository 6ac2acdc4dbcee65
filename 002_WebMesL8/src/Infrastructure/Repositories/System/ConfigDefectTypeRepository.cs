/*
 * Reads and maintains defect types in config_defect_type and supplies the active process list. One
 * overload of GetDefectTypeList returns a group's types with that group's columns, and the
 * parameterless one returns only active types. GetDefectTypeListAll is a name lookup a caller can
 * use before AddDefectType to avoid a duplicate name. The two updates change a type's description
 * or active flag by id, binding a null description as an empty string.
 */
using System.Collections.Generic;
using System.Linq;
using WebMes_L8.Domain.ViewModel;
using WebMes_L8.Infrastructure.Entity.L8;
using WebMes_L8.Infrastructure.Interfaces.ISystem;
using WebMes_L8.Infrastructure.unitOfWork;
using SqlSugar;

namespace WebMes_L8.Infrastructure.Repositories.System
{
    /// <summary>
    /// 不良代码范围
    /// </summary>
    public class ConfigDefectTypeRepository: Repository<config_defect_type>,IConfigDefectTypeRepository
    {
        /// <summary>
        /// 不良代码范围
        /// </summary>
        /// <param name="unitOfWork"></param>
        public ConfigDefectTypeRepository(IUnitOfWork unitOfWork) : base(unitOfWork)
        {
        }

        /// <summary>
        /// 根据不良代码组别查询
        /// </summary>
        /// <param name="groupId">不良代码组别id</param>
        /// <returns></returns>
        public List<object> GetDefectTypeList(int groupId)
        {
            // The LEFT JOIN leaves the group columns NULL if the group row is missing. The filter
            // uses the type's own defect_group_id, so inactive types are listed as well.
            var sql = @"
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
            // groupId is bound to @GroupId, and the result is a list of objects.
            return Db.SqlQueryable<object>(sql).AddParameters(new {GroupId= groupId}).ToList();
        }


        /// <summary>
        /// 根据名称查询
        /// </summary>
        /// <param name="model">name,defect_type_desc,defect_group_id</param>
        /// <returns></returns>
        public List<object> GetDefectTypeListAll(AddDefectTypeModel model)
        {
            // Only defect_type_name is compared: the group and active_flag are ignored, so a name
            // already used by any type is found.
            var sql = @"
SELECT *
FROM mes_main.dbo.config_defect_type where defect_type_name = @defect_type_name ";
            // Only model.Name is used from the add model.
            return Db.SqlQueryable<object>(sql).AddParameters(new {defect_type_name= model.Name }).ToList();
        }

        /// <summary>
        /// 添加
        /// </summary>
        /// <param name="model">defect_type_name,defect_type_desc,defect_group_id</param>
        /// <returns>id</returns>
        public int AddDefectType(config_defect_type model)
        {
            // Returns the generated identity of the new type.
            return Db.Insertable(model).ExecuteReturnIdentity();
        }


        /// <summary>
        /// 根据传的id修改说明
        /// </summary>
        /// <param name="model">defect_type_desc</param>
        /// <returns></returns>
        public bool UpdateDefectType(UpdateDefectTypeModel model)
        {
            var sql = "UPDATE mes_main.dbo.config_defect_type SET defect_type_desc = @desc WHERE defect_type_id = @id";
            // A null Desc is written as ''. The method returns true only if a type with model.Id
            // changed.
            return Db.Ado.ExecuteCommand(sql, new { desc = model.Desc ?? string.Empty, id = model.Id }) > 0;
        }


        /// <summary>
        /// 根据id修改状态
        /// </summary>
        /// <param name="model">defect_type_id,active_flag</param>
        /// <returns></returns>
        public bool ChangeDefectType(ChangeDefectTypeModel model)
        {
            var sql = "UPDATE mes_main.dbo.config_defect_type SET active_flag = @activeFlag WHERE defect_type_id = @id";
            // Copies model.active_flage into active_flag. An id with no match gives false.
            return Db.Ado.ExecuteCommand(sql, new { activeFlag = model.active_flage, id = model.Id }) > 0;
        }


        /// <summary>
        /// 获取不良类型
        /// </summary>
        /// <returns></returns>
        public List<config_defect_type> GetDefectTypeList()
        {
            // Returns only types whose active_flag is 1.
            return Db.Queryable<config_defect_type>().Where(it => it.active_flag == 1).ToList();
        }

        /// <summary>
        /// 查询工序列表
        /// </summary>
        /// <returns></returns>
        public List<df_processes> GetProcessList()
        {
            // Returns df_processes rows whose active_flag is 1.
            return Db.Queryable<df_processes>().Where(x => x.active_flag == 1).ToList();
        }
    }
}
