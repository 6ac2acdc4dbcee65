/*
 * Reads and writes product attribute settings in mes_main: attribute options in
 * config_products_attr, per-product attribute values in config_products_data shown against the
 * 'prd' source groups of df_source_group, and joint-product rows in config_products_joint. Each
 * method runs one statement through the Db client inherited from the Repository base and returns
 * rows, an affected-row count, or whether any row changed. No method calls another, so pairing a
 * joint-product delete with a DelJointPrdLog entry is up to the caller.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using WebMes_L8.Infrastructure.Entity.L8;
using WebMes_L8.Infrastructure.Interfaces.IWorkOrder;
using WebMes_L8.Infrastructure.unitOfWork;

namespace WebMes_L8.Infrastructure.Repositories.WorkOrder
{
	public class ConfigProductsAttrRepository : Repository<config_products_attr>, IConfigProductsAttrRepository
    {
		public ConfigProductsAttrRepository(IUnitOfWork unitOfWork) : base(unitOfWork)
		{
		}

        #region 产品按页选项配置

        public List<config_products_attr> GetPrdAttributeDataList()
        {
            string strSql = "SELECT * FROM mes_main.dbo.config_products_attr ";
            // Returns every option row, with no filter.
            return Db.Ado.SqlQuery<config_products_attr>(strSql).ToList();
        }

        public int AddPrdAttributeData(config_products_attr model)
        {
            // Returns the number of rows inserted.
            return Db.Insertable(model).ExecuteCommand();
        }

        public bool DelPrdAttributeOption(List<int> idsList)
        {
            // The ids are joined with commas into the IN list, so [3, 7] gives "WHERE Id IN
            // (3,7)". Only int text reaches the SQL, and an empty list leaves "IN ()", which SQL
            // Server rejects.
            var ids = string.Join(",", idsList);
            string strSql = "DELETE FROM mes_main.dbo.config_products_attr WHERE Id IN (" + ids + ")";
            // True when at least one row was deleted, so ids that match nothing give false.
            return Db.Ado.ExecuteCommand(strSql) > 0;
        }

        public bool UpdatePrdAttributeOption(int id, string name)
        {
            string strSql = "UPDATE mes_main.dbo.config_products_attr SET Name = @Name WHERE Id = @Id";
            // False when no row has the given Id.
            return Db.Ado.ExecuteCommand(strSql, new { Name = name, Id = id }) > 0;
        }

        #endregion

        #region 产品按页属性配置

        public List<dynamic> GetPrdAttributeData(string product_code)
        {
            // The LEFT JOIN keeps every 'prd' source group even when the product has no value for
            // it. Those rows come back with null Id, ProductCode, attrcode and attrdesc. Code and
            // AttributeId both carry source_group_name.
            string strSql = @"SELECT a.source_group_name as Code,a.source_group_desc as Name,b.Id,a.source_group_name as AttributeId,b.ProductCode,b.Code as attrcode,b.Description as attrdesc FROM mes_main.dbo.df_source_group a
					LEFT JOIN mes_main.dbo.config_products_data b on b.AttributeId  = a.source_group_name and b.ProductCode = @ProductCode
					where a.source_group_type = 'prd'";
            return Db.SqlQueryable<dynamic>(strSql).AddParameters(new { ProductCode = product_code }).ToList();
        }

        public List<dynamic> GetJointPrdData(string product_code)
        {
            string sql = @"SELECT * FROM mes_main.dbo.config_products_joint
                        WHERE product_code = @product_code";
            return Db.SqlQueryable<dynamic>(sql).AddParameters(new { product_code = product_code }).ToList();
        }

        public int AddJointPrdData(config_products_joint jointPrd)
        {
            return Db.Insertable(jointPrd).ExecuteCommand();
        }

        public bool DeleteJointPrdData(string joint_product)
        {
            string strSql = @"DELETE FROM mes_main.dbo.config_products_joint
                    WHERE joint_product = @joint_product ";
            // Removes every row with this joint_product, whatever its product_code.
            return Db.Ado.ExecuteCommand(strSql, new { joint_product = joint_product }) > 0;
        }

        public int DelJointPrdLog(config_products_joint_del_log joint)
        {
            return Db.Insertable(joint).ExecuteCommand();
        }

        public List<config_products_joint> GetJointPrd(string joint_product)
        {
            string strSql = @"SELECT * FROM mes_main.dbo.config_products_joint
                        WHERE joint_product = @joint_product";
            return Db.Ado.SqlQuery<config_products_joint>(strSql, new { joint_product = joint_product }).ToList();
        }

        public int CheckJointPrdData(string joint_product)
        {
            string sql = @"SELECT * FROM mes_main.dbo.config_products_joint
                        WHERE joint_product = @joint_product ";
            // The matching rows are loaded and counted in memory, so 0 means no row has this
            // joint_product.
            return Db.SqlQueryable<dynamic>(sql).AddParameters(new { joint_product = joint_product }).ToList().Count;
        }

        public List<config_products_data> GetPrdAttrDataList(string product_code, string AttrId)
        {
            string strSql = "SELECT * from mes_main.dbo.config_products_data where AttributeId  = @AttributeId and ProductCode = @ProductCode";
            return Db.Ado.SqlQuery<config_products_data>(strSql, new { AttributeId = AttrId, ProductCode = product_code }).ToList();
        }
        
        public int AddPrdAttData(config_products_data model)
        {
            // Any Id the caller set is replaced by a new GUID string before the insert. The
            // caller's model keeps that Id afterwards.
            model.Id = Guid.NewGuid().ToString();
            return Db.Insertable(model).ExecuteCommand();
        }

        public bool UpdatePrdAttrData(string id, string code, string desc)
        {
            string strSql = "UPDATE mes_main.dbo.config_products_data SET Code = @Code,Description = @Description WHERE Id = @Id";
            // True only if a row with this Id was updated.
            return Db.Ado.ExecuteCommand(strSql, new { Code = code, Description = desc, Id = id }) > 0;
        }

        #endregion
    }
}
