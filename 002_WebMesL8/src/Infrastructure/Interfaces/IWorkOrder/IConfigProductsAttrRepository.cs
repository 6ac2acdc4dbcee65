using System.Collections.Generic;
using WebMes_L8.Infrastructure.Entity.L8;

namespace WebMes_L8.Infrastructure.Interfaces.IWorkOrder
{
    /// <summary>
    /// Repository for product attributes, per-product attribute values and joint product mappings.
    /// </summary>
    public interface IConfigProductsAttrRepository : IRepository<config_products_attr>
    {
        /// <summary>
        /// 获取产品属性列表
        /// </summary>
        /// <returns>产品属性列表</returns>
        List<config_products_attr> GetPrdAttributeDataList();
        /// <summary>
        /// Adds a product attribute definition; values for a product are added separately with
        /// AddPrdAttData.
        /// </summary>
        int AddPrdAttributeData(config_products_attr model);


        /// <summary>
        /// 更新产品属性
        /// </summary>
        /// <param name="id">属性ID</param>
        /// <param name="name">属性名称</param>
        /// <returns></returns>
        bool UpdatePrdAttributeOption(int id, string name);

        /// <summary>
        /// 删除产品属性
        /// </summary>
        /// <param name="idsList">删除的属性ID列表</param>
        /// <returns></returns>
        bool DelPrdAttributeOption(List<int> idsList);

        /// <summary>
        /// 获取对应料号属性值
        /// </summary>
        /// <param name="product_code">料号</param>
        /// <returns></returns>
        List<object> GetPrdAttributeData(string product_code);

        /// <summary>
        /// 根据料号获取连接表
        /// </summary>
        /// <param name="product_code">料号</param>
        /// <returns></returns>
        List<object> GetJointPrdData(string product_code);

        /// <summary>
        /// 查询是否已经存在对应的连料料号
        /// </summary>
        /// <param name="joint_product">连料料号</param>
        /// <returns></returns>
        int CheckJointPrdData(string joint_product);

        /// <summary>
        /// 插入连料料号
        /// </summary>
        /// <param name="model">连料料号实体类</param>
        /// <returns></returns>
        int AddJointPrdData(config_products_joint model);

        /// <summary>
        /// 更新连料料号对应表数据
        /// </summary>
        /// <param name="model">连料料号实体类</param>
        /// <returns></returns>
        int UpdateJointPrdData(config_products_joint model);

        /// <summary>
        /// 删除连料料号
        /// </summary>
        /// <param name="joint_product">连料料号</param>
        /// <returns></returns>
        bool DeleteJointPrdData(string joint_product);

        /// <summary>
        ///  插入连料料号删除的日志
        /// </summary>
        /// <param name="joint">删除的连料料号实体类</param>
        /// <returns></returns>
        int DelJointPrdLog(config_products_joint_del_log joint);

        /// <summary>
        /// 获取连料料号对应的料号列表
        /// </summary>
        /// <param name="joint_product">连料料号</param>
        /// <returns></returns>
        List<config_products_joint> GetJointPrd(string joint_product);

        /// <summary>
        /// 添加料号属性值
        /// </summary>
        /// <param name="model"></param>
        /// <returns></returns>
        int AddPrdAttData(config_products_data model);

        /// <summary>
        /// 更新对应料号属性的数据
        /// </summary>
        /// <param name="id">属性值Id</param>
        /// <param name="code">属性值code</param>
        /// <param name="desc">属性值titel</param>
        /// <returns></returns>
        bool UpdatePrdAttrData(string id, string code, string desc);


        /// <summary>
        /// 根据料号属性Id 和 attrDataId 获取产品属性值
        /// </summary>
        /// <param name="product_code">料号</param>
        /// <param name="AttrId">属性Id</param>
        /// <returns></returns>
        List<config_products_data> GetPrdAttrDataList(string product_code, string AttrId);

    }
}
