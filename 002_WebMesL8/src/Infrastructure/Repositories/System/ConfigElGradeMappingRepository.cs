/*
 * Lists, adds, checks and deletes rows of config_elgrade_mapping, where wks_id together with
 * dir_name identifies a row. GetElGradeMappingUnique returns the rows for a pair, which lets a
 * caller refuse a duplicate before AddData. DeleteElGradeMapping removes by the same pair and
 * binds null values as empty strings.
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
    /// 电性等级映射
    /// </summary>
    public class ConfigElGradeMappingRepository: Repository<config_elgrade_mapping>, IConfigElGradeMappingRepository
    {
        /// <summary>
        /// Hands the unit of work to the base Repository, which supplies Db.
        /// </summary>
        public ConfigElGradeMappingRepository(IUnitOfWork unitOfWork) : base(unitOfWork)
        {
        }

        /// <summary>
        /// 电性等级映射==查询
        /// </summary>
        /// <returns></returns>
        public List<config_elgrade_mapping> GetElGradeMappingList()
        {
            // Returns all mapping rows.
            return Db.Queryable<config_elgrade_mapping>().ToList();
        }


        /// <summary>
        /// 电性等级映射==添加
        /// </summary>
        /// <param name="model">engrade,elgrade_type</param>
        /// <returns></returns>
        public int AddData(config_elgrade_mapping model)
        {
            // Returns the number of inserted rows rather than an identity.
            return Db.Insertable(model).ExecuteCommand();
        }



        /// <summary>
        /// 查询是否已经存在
        /// </summary>
        /// <param name="wksId">机台</param>
        /// <param name="dirName">框号</param>
        /// <returns></returns>
        public List<config_elgrade_mapping> GetElGradeMappingUnique(string wksId, string dirName)
        {
            // An empty list means the wks_id and dir_name pair is free.
            return Db.Queryable<config_elgrade_mapping>()
                .Where(it => it.wks_id == wksId && it.dir_name == dirName).ToList();
        }

        /// <summary>
        /// 删除
        /// </summary>
        /// <param name="model">机台和框号</param>
        /// <returns></returns>
        public bool DeleteElGradeMapping(DelCfgElMappingModel model)
        {
            var sql = "DELETE FROM mes_level2_iface.dbo.config_elgrade_mapping WHERE wks_id = @wksId AND dir_name = @dirName";
            // Null WksId or DirName is sent as '', so only rows stored with empty values could
            // match. The method returns false when nothing was deleted.
            return Db.Ado.ExecuteCommand(sql, new { wksId = model.WksId ?? string.Empty, dirName = model.DirName ?? string.Empty }) > 0;
        }
    }
}
