using Apewer.Source;
using System.Collections.Generic;
using WebMes_L8.Domain.ViewModel;
using WebMes_L8.Infrastructure.Entity.L8;

namespace WebMes_L8.Infrastructure.Interfaces.ISystem
{
    /// <summary>
    /// 字典表
    /// </summary>
    public interface IDfSourceRepository : IRepository<df_source>
    {
        /// <summary>
        /// 获取字典数据信息
        /// </summary>
        /// <returns></returns>
        List<df_source> GetDfSourceOption();
        /// <summary>
        /// 根据分组名称查询字典数据
        /// </summary>
        /// <param name="model"></param>
        /// <returns></returns>
        List<df_source> GetSourceList(GetSourceModel model);
        /// <summary>
        /// 根据分组名称查询字典数据(导出专供)
        /// </summary>
        /// <param name="model"></param>
        /// <returns></returns>
        List<dynamic> GetSourceListBySql(GetSourceModel model);
        /// <summary>
        /// Adds one source entry; GetSourceListBySourceVal can check for a duplicate first.
        /// </summary>
        int AddSource(df_source model);

        /// <summary>
        /// 根据分组名称和分组值查询值是否存在
        /// </summary>
        /// <param name="model"></param>
        /// <returns></returns>
        int GetSourceListBySourceVal(df_source model);

        /// <summary>
        /// 根据ID批量删除参数
        /// </summary>
        /// <param name="ids"></param>
        /// <returns></returns>
        bool DelOption(int[] ids);
        /// <summary>
        /// 根据Id批量查询出分组参数
        /// </summary>
        /// <param name="idList"></param>
        /// <returns></returns>
        List<string> GetDataByIdList(List<int> idList);
        /// <summary>
        /// 根据分组名称删除参数
        /// </summary>
        /// <param name="name"></param>
        /// <returns></returns>
        bool DelOption(string name);
        /// <summary>
        /// Returns the entries of the named group.
        /// </summary>
        List<df_source> GetSourceOption(string groupName);
        /// <summary>
        /// 获取字典
        /// </summary>
        /// <returns></returns>
        List<df_source> GetSourceOption();
        /// <summary>
        /// 字典数据列表分页
        /// </summary>
        /// <param name="model"></param>
        /// <param name="total"></param>
        /// <returns></returns>
        List<df_source> GetSourcePageList(GetSourcePageModel model, ref int total);
        /// <summary>
        /// 根据id查询
        /// </summary>
        /// <param name="id"></param>
        /// <returns></returns>
        List<df_source> GetSourceById(int id);
        /// <summary>
        /// 修改字典是否可见
        /// </summary>
        /// <param name="model"></param>
        /// <returns></returns>
        bool UpdateSourceFlag(UpdateSourceModel model);
        /// <summary>
        /// Returns the entries of the named group as dynamic rows.
        /// </summary>
        List<dynamic> GetDfSourceListByGroupName(string groupName);

        /// <summary>
        /// Returns the color entries the separator uses.
        /// </summary>
        List<df_source> GetColorForSeparator();
        /// <summary>
        /// Returns the color entries used for cells.
        /// </summary>
        List<df_source> GetColorForCell();
        /// <summary>
        /// Reads entries that match the given group name and value, so a caller can see if one
        /// already exists.
        /// </summary>
        List<df_source> GetOptionIdUnique(string sourceDesc,string sourceValue,string groupname);
        /// <summary>
        /// Returns true if an entry with this description, value and group already exists.
        /// </summary>
        bool CheckOptionExist(string sourceDesc, string sourceValue, string groupName);
        /// <summary>
        /// 根据描述/值和分组名查询字典数据
        /// </summary>
        /// <param name="sourceDesc"></param>
        /// <param name="sourceValue"></param>
        /// <param name="groupName"></param>
        /// <returns></returns>
        df_source GetOptionByValueAndDesc(string sourceDesc, string sourceValue,string groupName);
        /// <summary>
        /// 获取二层隔离计划加音EL品质
        /// </summary>
        /// <returns></returns>
        List<SetELSiteModel> ListGetElSiteList(GetELSiteModel model);
        /// <summary>
        /// 根据分组名称获取字典分组
        /// </summary>
        /// <param name="sourceGroupName"></param>
        /// <returns></returns>
        df_source_group GetOptionGroupByName(string sourceGroupName);
    }
}
