/*
 * Stores and reads per-work-order gear settings in mes_main NormalGear, where Type separates kinds
 * such as 'NormalPowerGear', 'NormalCurrentGear' and 'TempGradeGear'. It also joins them to
 * wo_mfg, config_products and mes_level2_iface NameplatePowerGradeConfig for nameplate power data,
 * and manages nameplate template codes and templates. A current gear belongs to a power gear
 * because its ManagerData holds that power gear's Gear. Each method runs one statement on the
 * inherited Db client. The check, fetch and delete methods filter on the same column sets, so a
 * check or fetch and its matching delete reach the same rows.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using SqlSugar;
using WebMes_L8.Infrastructure.Entity.L8;
using WebMes_L8.Infrastructure.Interfaces.IWorkOrder;
using WebMes_L8.Infrastructure.unitOfWork;

namespace WebMes_L8.Infrastructure.Repositories.WorkOrder
{
    public class NormalGearRepository : Repository<NormalGear>, INormalGearRepository
    {
        public NormalGearRepository(IUnitOfWork unitOfWork) : base(unitOfWork)
        {
        }

        public List<dynamic> GetNormalGearList(string workOrder, string type)
        {
            string sql = @"
SELECT a.Id,
       a.WorkOrder,
       a.Gear,
       a.Max,
       a.Min,
       b.Description
FROM mes_main.dbo.NormalGear a
    LEFT JOIN mes_main.dbo.WoSettingOption b
        ON a.OptionId = b.Id
WHERE a.Type = @Type
      AND a.WorkOrder = @WorkOrder";
            // The LEFT JOIN keeps gears whose OptionId matches no WoSettingOption, and their
            // Description comes back null.
            return Db.SqlQueryable<dynamic>(sql).AddParameters(new { Type = type, WorkOrder = workOrder }).ToList();
        }

        public List<dynamic> GetNormalGearList(string workOrder)
        {
            string sql = @"
SELECT a.Id,
       a.WorkOrder,
       a.Gear,
       a.Max,
       a.Min,
       a.Type,
       a.ManagerData,
       b.Value,a.FixedPackString
FROM mes_main.dbo.NormalGear a
    LEFT JOIN mes_main.dbo.WoSettingOption b
        ON a.OptionId = b.Id
WHERE a.WorkOrder = @WorkOrder";
            // There is no Type filter, so every gear kind of the work order returns, carrying Type
            // and ManagerData for the caller to split power and current gears.
            return Db.SqlQueryable<dynamic>(sql).AddParameters(new { WorkOrder = workOrder }).ToList();
        }

        public List<NormalGear> GetCheckSingle(string workOrder, string type, string gear, string managerData)
        {
            // A non-empty result means a row with the same work order, type, gear and managerData
            // already exists. These are the same four columns the four-argument DeleteNormalGear
            // removes by.
            return Db.Queryable<NormalGear>().Where(it => it.WorkOrder == workOrder && it.Type == type && it.Gear == gear && it.ManagerData == managerData).ToList();
        }

        public List<NormalGear> GetNormalGearById(int id)
        {
            // Returns a list, which is empty for an unknown id.
            return Db.Queryable<NormalGear>().Where(it => it.Id == id).ToList();
        }

        public int AddNormalGear(NormalGear model)
        {
            return Db.Insertable(model).ExecuteCommand();
        }

        public bool DeleteNormalGear(int id)
        {
            // id is an int, so the formatted text is only digits, e.g. 42 gives "WHERE Id = 42".
            string sql = string.Format(@"DELETE FROM mes_main.dbo.NormalGear WHERE Id = {0}", id);
            return Db.Ado.ExecuteCommand(sql) > 0;
        }

        public bool DeleteNormalGear(string workOrder, string gear, string type, string managerData)
        {
            string sql = @"DELETE FROM mes_main.dbo.NormalGear WHERE WorkOrder = @WorkOrder AND Gear = @Gear AND Type = @Type AND ManagerData = @ManagerData";
            // Removes every row matching all four values, and is true if any went.
            return Db.Ado.ExecuteCommand(sql, new { WorkOrder = workOrder, Gear = gear, Type = type, ManagerData = managerData }) > 0;
        }

        public List<NormalGear> GetNormalGearBlow(string workOrder, string managerData, string type)
        {
            // Filters on the same three columns as DeleteNormalGearBlow, so the delete removes the
            // rows this returns at that moment.
            return Db.Queryable<NormalGear>().Where(it => it.ManagerData == managerData && it.Type == type && it.WorkOrder == workOrder).ToList();
        }

        public bool DeleteNormalGearBlow(string workOrder, string managerData, string type)
        {
            string sql = @"DELETE FROM mes_main.dbo.NormalGear WHERE ManagerData = @ManagerData AND Type = @Type AND WorkOrder = @WorkOrder";
            // False when no row matched the three values.
            return Db.Ado.ExecuteCommand(sql, new { ManagerData = managerData, Type = type, WorkOrder = workOrder }) > 0;
        }

        public List<NormalGear> GetNormalGearByWo(string workOrder)
        {
            return Db.Queryable<NormalGear>().Where(it => it.WorkOrder == workOrder).ToList();
        }

        /// <summary>
        /// 功率，分拣等级配置
        /// </summary>
		public List<NormalGear> GetNormalGearForCheck(string workOrder, string type)
		{
			// Only work order and type are checked, so every gear of that type returns whatever
			// its ManagerData.
			return Db.Queryable<NormalGear>().Where(it => it.WorkOrder == workOrder && it.Type == type ).ToList();
        }

        public List<dynamic> GetNormalPlatePowerList(string workOrder)
        {
            // Builds one row per power and current gear pair of the work order. c holds
            // 'NormalPowerGear' rows, d holds the 'NormalCurrentGear' rows whose ManagerData
            // equals that power gear, and e holds NameplatePowerGradeConfig values matched on
            // product, family, work order, power grade and current grade. All joins are LEFT, so a
            // pair without config still appears with null e columns and final_grade set to ''. The
            // WHERE drops everything when the product is absent from config_products. Grouping by
            // every selected column merges identical rows, and several columns carry Chinese
            // aliases that callers must read by those names.
            string sql = @"
SELECT top 100000000 a.product_code ,b.family_code,a.workorder as 工单,c.Gear as 功率等级,d.Gear as 电流等级
                          ,e.[vmp],e.[imp],e.[voc],e.[isc]
                          ,e.[reserved1],e.[reserved2],e.[reserved3],e.[reserved4],e.[reserved5],e.[reserved6],e.[reserved7],e.[reserved8],e.[reserved9],e.[reserved10]
                          ,e.[reserved11],e.[reserved12],e.[reserved13],e.[reserved14],e.[reserved15],e.[reserved16],e.[reserved17],e.[reserved18],e.[reserved19]
                          ,e.[CreatTime] as 创建时间,e.[LastUpdateTime] as 最后更新时间,a.create_date 工单创建时间,ISNULL(e.final_grade,'') as final_grade
                     from
                    mes_main.dbo.wo_mfg a
                    left join mes_main.dbo.config_products b
                    on a.product_code = b.product_code
                    left join [mes_main].[dbo].[NormalGear] c
                    on a.workorder = c.WorkOrder and c.Type = 'NormalPowerGear'
                    left join [mes_main].[dbo].[NormalGear] d
                    on a.workorder = d.WorkOrder and c.Gear = d.ManagerData and d.Type = 'NormalCurrentGear'
                    left join mes_level2_iface.dbo.NameplatePowerGradeConfig e
                    on a.product_code = e.product_code and b.family_code = e.family_code and a.workorder = e.workorder
                    and c.Gear = e.power_grade and d.Gear = e.current_grade 
                    where b.product_code is not null and a.workorder = @WorkOrder
                    group by a.product_code,b.family_code,c.Gear,d.Gear,e.[vmp],e.[imp],e.[voc],e.[isc]
                    ,e.[reserved1],e.[reserved2],e.[reserved3],e.[reserved4],e.[reserved5],e.[reserved6],e.[reserved7],e.[reserved8],e.[reserved9],e.[reserved10],e.[reserved11],e.[reserved12],e.[reserved13],e.[reserved14],e.[reserved15],e.[reserved16],e.[reserved17],e.[reserved18],e.[reserved19],e.[CreatTime],e.[LastUpdateTime],a.workorder,a.create_date,e.final_grade
					ORDER BY a.create_date desc,c.Gear asc";
            // SqlQueryable treats the text as a derived table, and SQL Server accepts ORDER BY
            // there only with TOP, which the large TOP supplies.
            return Db.SqlQueryable<dynamic>(sql).AddParameters(new { WorkOrder = workOrder }).ToList();
        }


        public List<dynamic> GetTempGradeGear(string workOrder)
        {
            // The UNION ALL adds a fixed '其它' row with the same text in temp_id and temp_name, so
            // the list has at least that row even when the work order has no 'TempGradeGear'
            // gears.
            string sql = "select Gear temp_id,Gear temp_name  from [mes_main].[dbo].[NormalGear] where WorkOrder = @WorkOrder and Type = 'TempGradeGear' union all select '其它','其它'";
            return Db.SqlQueryable<dynamic>(sql).AddParameters(new { WorkOrder = workOrder }).ToList();
        }

        public List<dynamic> GetNormalPlateLabel(string workOrder)
        {
            string sql = @"
            SELECT * from mes_main.dbo.wo_mfg where workorder=@WorkOrder";
            // Returns the wo_mfg rows of the work order, the same query as GetWorkOrder.
            return Db.SqlQueryable<dynamic>(sql).AddParameters(new { WorkOrder = workOrder }).ToList();
        }

        public List<dynamic> GetNameplateTemplateCode()
        {
            string strSql = "SELECT * FROM [mes_main].[dbo].[config_nameplate_template_code]";
            // Returns every template code row.
            return Db.SqlQueryable<dynamic>(strSql).ToList();
        }

        public List<dynamic> GetNameplateTemplateByCode(string system_number)
        {
            string strSql = "SELECT * FROM [mes_main].[dbo].[config_nameplate_template_code] where system_number=@system_number";
            return Db.SqlQueryable<dynamic>(strSql).AddParameters(new { system_number = system_number }).ToList();
        }

        public int AddNameplateTemplateCode(config_nameplate_template_code model)
        {
            return Db.Insertable(model).ExecuteCommand();
        }

        public int AddNamePlateModle(List<config_nameplate_template> model)
        {
            // The whole list is inserted in one call, and the result is the number of rows
            // written.
            return Db.Insertable(model).ExecuteCommand();
        }

        public bool DeleteNameplateTemplateCode(string system_number)
        {
            string strSql = "DELETE FROM [mes_main].[dbo].[config_nameplate_template_code] WHERE system_number = @system_number";
            // True if any row with that system_number was removed.
            return Db.Ado.ExecuteCommand(strSql, new { system_number = system_number }) > 0;
        }

        public bool DeleteNamePlateModle(List<object> list)
        {
            // One parameter is created per item, named @aiid0, @aiid1 and so on, with each value
            // converted to string. For example, [5, 9] binds "5" and "9".
            var parameters = list.Select((v, i) => new SugarParameter("@aiid" + i, Convert.ToString(v))).ToList();
            // With no items the list falls back to '', giving aiid in ('') instead of the invalid
            // "in ()".
            var ids = parameters.Count > 0 ? string.Join(",", parameters.Select(p => p.ParameterName)) : "''";
            // With the example above the statement reads "aiid in (@aiid0,@aiid1)".
            string strSql = "DELETE FROM [mes_main].[dbo].[config_nameplate_template] WHERE aiid in (" + ids + ")";
            return Db.Ado.ExecuteCommand(strSql, parameters) > 0;
        }

        public List<dynamic> GetNamePlateModle(string workOrder)
        {
            // Every template row is read, with no work order filter.
            string sql = "SELECT * FROM [mes_main].[dbo].[config_nameplate_template]";
            var data = Db.SqlQueryable<dynamic>(sql).ToList();
            dynamic msg;
            foreach (var item in data)
            {
                msg = item;
                // The requested work order is stamped onto each returned row. This only changes
                // the returned objects, not the database.
                msg.workorder = workOrder;
            }
            return data;
        }

        public string GetNamePlateModleNow(string workOrder)
        {
            // TOP 1 has no ORDER BY, so when the work order has several config rows, which code
            // comes back is not fixed. The LEFT JOIN to config_nameplate_template neither filters
            // rows nor adds columns.
            string sql = @"SELECT TOP 1 a.nameplate_model_code FROM [mes_level2_iface].[dbo].[NameplatePowerGradeConfig] a 
LEFT JOIN mes_main.dbo.config_nameplate_template b ON a.nameplate_model_code = b.system_number WHERE a.workorder = @WorkOrder";
            var data = Db.SqlQueryable<dynamic>(sql).AddParameters(new { WorkOrder = workOrder }).ToList();
            // No row gives string.Empty. A row whose code is NULL gives null.
            if (data.Count == 0) return string.Empty;
            return data[0].nameplate_model_code;
        }
        public List<dynamic> GetWorkOrder(string workOrder)
        {
            string sql = @"
            SELECT * from mes_main.dbo.wo_mfg where workorder=@WorkOrder";
            // Returns the wo_mfg rows of the work order.
            return Db.SqlQueryable<dynamic>(sql).AddParameters(new { WorkOrder = workOrder }).ToList();
        }

    }
}
