/*
 * Reads and writes product attribute options (config_products_attr), per-product attribute values
 * (config_products_data listed against the 'prd' groups of df_source_group) and joint-product rows
 * (config_products_joint) in mes_main. Each method is one statement on the Db client from the
 * Repository base. Parameters are passed as anonymous objects whose property names become the SQL
 * parameter names, so renaming a local variable means editing the matching @name in the SQL text.
 * The $@ strings contain no interpolation holes, so values reach the database only through those
 * parameters.
 */
using WebMes_L8.Domain.ViewModel;
using WebMes_L8.Infrastructure.Entity.L8;
using WebMes_L8.Infrastructure.Interfaces;
using WebMes_L8.Infrastructure.Interfaces.IWorkOrder;
using WebMes_L8.Infrastructure.unitOfWork;
using System;
using System.Collections.Generic;
using System.Linq;

namespace WebMes_L8.Infrastructure.Repositories.WorkOrder
{
    public class ConfigProductsAttrRepository : Repository<config_products_attr>, IConfigProductsAttrRepository
    {
        public ConfigProductsAttrRepository(IUnitOfWork unitOfWork) : base(unitOfWork)
        {
        }
        public List<config_products_attr> GetPrdAttributeDataList()
        {
            string sqlParam = $@"SELECT * FROM mes_main.dbo.config_products_attr ";
            // Returns all option rows unfiltered.
            return Db.Ado.SqlQuery<config_products_attr>(sqlParam).ToList();
        }
        public int AddPrdAttributeData(config_products_attr model)
        {
            return Db.Insertable(model).ExecuteCommand();
        }
        public bool DelPrdAttributeOption(List<int> idsList)
        {
            // [3, 7] becomes "3,7", giving "WHERE Id IN (3,7)". An empty list gives "IN ()", which
            // SQL Server rejects.
            string idStr = String.Join(",", idsList);
            string sql = "DELETE FROM mes_main.dbo.config_products_attr WHERE Id IN (" + idStr + ")";
            // False when none of the ids matched a row.
            return Db.Ado.ExecuteCommand(sql) > 0;
        }
        public bool UpdatePrdAttributeOption(int id, string name)
        {
            string sql = "UPDATE mes_main.dbo.config_products_attr SET Name = @name WHERE Id = @id";
            // new { name, id } supplies @name and @id. The call is false when no row has that Id.
            return Db.Ado.ExecuteCommand(sql, new { name, id }) > 0;
        }
        public List<object> GetPrdAttributeData(string product_code)
        {
            // Every 'prd' source group appears because of the LEFT JOIN. Groups the product has no
            // value for come back with null Id, ProductCode, attrcode and attrdesc.
            string sqlParam = $@"SELECT a.source_group_name as Code,a.source_group_desc as Name,b.Id,a.source_group_name as AttributeId,b.ProductCode,b.Code as attrcode,b.Description as attrdesc FROM mes_main.dbo.df_source_group a
					LEFT JOIN mes_main.dbo.config_products_data b on b.AttributeId  = a.source_group_name and b.ProductCode = @product_code
					where a.source_group_type = 'prd'";
            return Db.SqlQueryable<object>(sqlParam).AddParameters(new { product_code }).ToList();
        }

        public List<object> GetJointPrdData(string product_code)
        {
            string sqlParam = $@"SELECT * FROM mes_main.dbo.config_products_joint
                        WHERE product_code = @product_code";
            // Returns the joint rows of one product_code as untyped objects.
            return Db.SqlQueryable<object>(sqlParam).AddParameters(new { product_code }).ToList();
        }

        public int AddJointPrdData(config_products_joint jointPrd)
        {
            return Db.Insertable(jointPrd).ExecuteCommand();
        }
        public int UpdateJointPrdData(config_products_joint jointPrd)
        {
            // Matches on product_code, power_grade and final_grade and rewrites joint_product.
            string sqlParam = $@"update mes_main.dbo.config_products_joint
                    set joint_product = @joint_product
                    WHERE product_code = @product_code and power_grade = @power_grade and final_grade = @final_grade";
            // Returns the raw affected count: 0 when nothing matches, and more than 1 if several
            // rows share the three key values.
            return Db.Ado.ExecuteCommand(sqlParam, new { jointPrd.joint_product, jointPrd.product_code, jointPrd.power_grade, jointPrd.final_grade });
        }
        public bool DeleteJointPrdData(string joint_product)
        {
            string sqlParam = $@"DELETE FROM mes_main.dbo.config_products_joint
                    WHERE joint_product = @joint_product ";
            // Deletes every row carrying this joint_product across all products, and returns true
            // if any went.
            return Db.Ado.ExecuteCommand(sqlParam, new { joint_product }) > 0;
        }
        public int DelJointPrdLog(config_products_joint_del_log joint)
        {
            return Db.Insertable(joint).ExecuteCommand();
        }
        public List<config_products_joint> GetJointPrd(string joint_product)
        {
            string sqlParam = $@"SELECT * FROM mes_main.dbo.config_products_joint
                        WHERE joint_product = @joint_product";
            // Returns typed rows, unlike the dynamic lookups.
            return Db.Ado.SqlQuery<config_products_joint>(sqlParam, new { joint_product }).ToList();
        }
        public int CheckJointPrdData(string joint_product)
        {
            string sqlParam = $@"SELECT * FROM mes_main.dbo.config_products_joint
                        WHERE joint_product = @joint_product ";
            // Counts the matching rows after loading them, so 0 means the joint product is not
            // present.
            return Db.SqlQueryable<object>(sqlParam).AddParameters(new { joint_product }).ToList().Count;
        }
        public List<config_products_data> GetPrdAttrDataList(string product_code, string AttrId)
        {
            string sqlParam = $@"SELECT * from mes_main.dbo.config_products_data where AttributeId  = @AttrId and ProductCode = @product_code";
            // AttrId and product_code bind to @AttrId and @product_code by their property names.
            return Db.Ado.SqlQuery<config_products_data>(sqlParam, new { AttrId, product_code }).ToList();
        }
        public int AddPrdAttData(config_products_data model)
        {
            // The caller's Id is overwritten with a new GUID string, and the model keeps that Id
            // after the insert.
            model.Id = Guid.NewGuid().ToString();
            return Db.Insertable(model).ExecuteCommand();
        }
        public bool UpdatePrdAttrData(string id, string code, string desc)
        {
            string sql = "UPDATE mes_main.dbo.config_products_data SET Code = @code,Description = @desc WHERE Id = @id";
            // True only when a row with this Id changed.
            return Db.Ado.ExecuteCommand(sql, new { code, desc, id }) > 0;
        }
    }
}
