/*
 * Maintains EC grade mapping rows: lists them, inserts, looks up by workstation id and directory
 * name, and deletes through a view model.
 */
using Apewer.Source;
using System.Collections.Generic;
using WebMes_L8.Domain.ViewModel;
using WebMes_L8.Infrastructure.Entity.L8;

namespace WebMes_L8.Infrastructure.Interfaces.ISystem
{
    /// <summary>
    /// ec等级系数化表
    /// </summary>
    public interface IConfigElGradeMappingRepository : IRepository<config_elgrade_mapping>
    { 
        /// <summary>
        /// 获取ec等级
        /// </summary>
        /// <returns></returns>
        List<config_elgrade_mapping> GetElGradeMappingList();
        int AddData(config_elgrade_mapping model);

        /// <summary>
        /// Returns a list for the key pair, so several rows may match.
        /// </summary>
        List<config_elgrade_mapping> GetElGradeMappingUnique(string wksId, string dirName);
        bool DeleteElGradeMapping(DelCfgElMappingModel model);
    } 
}
