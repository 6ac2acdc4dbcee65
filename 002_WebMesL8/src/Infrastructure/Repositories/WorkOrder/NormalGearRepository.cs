/*
 * Stores and reads per-work-order gear settings in mes_main NormalGear, whose Type column
 * separates kinds such as 'NormalPowerGear', 'NormalCurrentGear' and 'TempGradeGear'. A current
 * gear belongs to a power gear through ManagerData, which holds that power gear's Gear.
 * GetNormalPlatePowerList uses this link to pair them with NameplatePowerGradeConfig in
 * mes_level2_iface. The class also manages nameplate template codes and templates, and
 * GetSnPowerGrade maps a measured power to a power gear by its Min and Max range. Every method
 * runs one statement on the inherited Db client. The matching fetch, check and delete methods
 * share filter columns, so they reach the same rows.
 */
using System.Collections.Generic;
using System.Linq;
using WebMes_L8.Infrastructure.Entity.L8;
using WebMes_L8.Infrastructure.Interfaces;
using WebMes_L8.Infrastructure.Interfaces.IWorkOrder;
using WebMes_L8.Infrastructure.unitOfWork;

namespace WebMes_L8.Infrastructure.Repositories.WorkOrder
{
    public class NormalGearRepository : Repository<NormalGear>, INormalGearRepository
    {
        public NormalGearRepository(IUnitOfWork unitOfWork) : base(unitOfWork)
        {
        }

        /// <summary>
        /// 根据工单号查询工单档位设置信息
        /// </summary>
        /// <param name="workOrder"></param>
        /// <returns></returns>
        public List<dynamic> GetNormalGearList(string workOrder, string type)
        {
            // A WoSettingOption row is optional because of the LEFT JOIN, so Description is null
            // for gears without one.
            string sql1 = $@"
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

            // Type and WorkOrder bind to @Type and @WorkOrder by property name.
            List<dynamic> list = Db.SqlQueryable<dynamic>(sql1).AddParameters(new { Type = type, WorkOrder = workOrder })
                .ToList();
            return list;
        }
        /// <summary>
        /// 根据工单号查询工单档位设置信息
        /// </summary>
        /// <param name="workOrder"></param>
        /// <returns></returns>
        public List<dynamic> GetNormalGearList(string workOrder)
        {
            // With no Type filter every kind of gear is returned, and Type and ManagerData let
            // callers pair current gears with their power gear. Value comes from the joined option
            // and may be null.
            string sql1 = $@"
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

            List<dynamic> list = Db.SqlQueryable<dynamic>(sql1).AddParameters(new { WorkOrder = workOrder })
                .ToList();
            return list;
        }

        /// <summary>
        /// 用于判断该档位是否重复添加
        /// </summary>
        public List<NormalGear> GetCheckSingle(string workOrder, string type, string gear, string managerData)
        {
            // Matches on the same four columns that the four-argument DeleteNormalGear removes by.
            return Db.Queryable<NormalGear>()
                .Where(it => it.WorkOrder == workOrder && it.Type == type && it.Gear == gear &&
                             it.ManagerData == managerData).ToList();
        }

        /// <summary>
        /// 根据Id查询档位信息
        /// </summary>
        /// <param name="id"></param>
        /// <returns></returns>
        public List<NormalGear> GetNormalGearById(int id)
        {
            // Empty when no row has this id.
            return Db.Queryable<NormalGear>().Where(it => it.Id == id).ToList();
        }

        public int AddNormalGear(NormalGear model)
        {
            return Db.Insertable(model).ExecuteCommand();
        }

        /// <summary>
        /// 根据id删除一个IV档位
        /// </summary>
        /// <returns></returns>
        public bool DeleteNormalGear(int id)
        {
            // The interpolated value is an int, so only digits reach the SQL, e.g. 42 gives "Id =
            // 42".
            string sql = $"DELETE FROM mes_main.dbo.NormalGear WHERE Id = {id}";
            return Db.Ado.ExecuteCommand(sql) > 0;
        }

        /// <summary>
        ///根据工单、档位、设置类型、管理数值删除
        /// </summary>
        /// <returns></returns>
        public bool DeleteNormalGear(string workOrder, string gear, string type, string managerData)
        {
            string sql =
                "DELETE FROM mes_main.dbo.NormalGear WHERE WorkOrder = @WorkOrder AND Gear = @Gear AND Type = @Type AND ManagerData = @ManagerData";
            // Every row matching all four values goes, and true means at least one did.
            return Db.Ado.ExecuteCommand(sql,
                new { WorkOrder = workOrder, Gear = gear, Type = type, ManagerData = managerData }) > 0;
        }

        /// <summary>
        /// 根据工单、设置类型、管理数值查询吹电电压电流
        /// </summary>
        /// <returns></returns>
        public List<NormalGear> GetNormalGearBlow(string workOrder, string managerData, string type)
        {
            // Uses the same three filters as DeleteNormalGearBlow.
            return Db.Queryable<NormalGear>()
                .Where(it => it.ManagerData == managerData && it.Type == type && it.WorkOrder == workOrder)
                .ToList();
        }

        /// <summary>
        ///根据工单、吹电类型、管理数值删除
        /// </summary>
        /// <returns></returns>
        public bool DeleteNormalGearBlow(string workOrder, string managerData, string type)
        {
            //删除填入数据
            string sqlBlow =
                "DELETE FROM mes_main.dbo.NormalGear WHERE ManagerData = @ManagerData AND Type = @Type AND WorkOrder = @WorkOrder";
            // False when none of the rows matched.
            return Db.Ado.ExecuteCommand(sqlBlow,
                new { ManagerData = managerData, Type = type, WorkOrder = workOrder }) > 0;
        }

        public List<NormalGear> GetNormalGearByWo(string workOrder)
        {
            // Returns all gears of the work order, of every type.
            return Db.Queryable<NormalGear>().Where(it => it.WorkOrder == workOrder).ToList();
        }

        /// <summary>
        ///  获取工单设置档位
        /// </summary>
        /// <param name="workOrder"></param>
        /// <param name="type"></param>
        /// <returns></returns>
        public List<NormalGear> GetNormalGearForCheck(string workOrder, string type)
        {
            // ManagerData is not checked, so current gears of every power gear come back together.
            return Db.Queryable<NormalGear>()
                .Where(it => it.WorkOrder == workOrder && it.Type == type)
                .ToList();
        }

        public List<dynamic> GetNormalPlatePowerList(string workOrder)
        {
            // Pairs each 'NormalPowerGear' row (c) with its 'NormalCurrentGear' rows (d,
            // ManagerData equal to c.Gear). Each pair is matched to NameplatePowerGradeConfig (e)
            // on product, family, work order, power grade and current grade, which adds lrmq and
            // nameplate. The LEFT joins keep pairs without config, with null e columns and
            // final_grade as ''. The work order drops out when its product is not in
            // config_products. GROUP BY over every selected column merges identical rows, and TOP
            // lets the ORDER BY stand inside the derived table that SqlQueryable builds.
            string sql = $@"
SELECT top 100000000 a.product_code ,b.family_code,a.workorder as 工单,c.Gear as 功率等级,d.Gear as 电流等级
                          ,e.[vmp],e.[imp],e.[voc],e.[isc]
                          ,e.[reserved1],e.[reserved2],e.[reserved3],e.[reserved4],e.[reserved5],e.[reserved6],e.[reserved7],e.[reserved8],e.[reserved9],e.[reserved10]
                          ,e.[reserved11],e.[reserved12],e.[reserved13],e.[reserved14],e.[reserved15],e.[reserved16],e.[reserved17],e.[reserved18],e.[reserved19]
                          ,e.[CreatTime] as 创建时间,e.[LastUpdateTime] as 最后更新时间,a.create_date 工单创建时间,ISNULL(e.final_grade,'') as final_grade,e.lrmq,e.nameplate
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
                    ,e.[reserved1],e.[reserved2],e.[reserved3],e.[reserved4],e.[reserved5],e.[reserved6],e.[reserved7],e.[reserved8],e.[reserved9],e.[reserved10],e.[reserved11],e.[reserved12],e.[reserved13],e.[reserved14],e.[reserved15],e.[reserved16],e.[reserved17],e.[reserved18],e.[reserved19],e.[CreatTime],e.[LastUpdateTime],a.workorder,a.create_date,e.final_grade,e.lrmq,e.nameplate
					ORDER BY a.create_date desc,c.Gear asc";

            // Rows are dynamic, and several columns carry Chinese alias names that callers read by
            // those names.
            List<dynamic> list = Db.SqlQueryable<dynamic>(sql).AddParameters(new { WorkOrder = workOrder })
                .ToList();
            return list;
        }

        public List<dynamic> GetTempGradeGear(string workOrder)
        {
            // Returns only the stored 'TempGradeGear' gears, so the list is empty when the work
            // order has none.
            string sql =
                "select Gear temp_id,Gear temp_name  from [mes_main].[dbo].[NormalGear] where WorkOrder = @WorkOrder and Type = 'TempGradeGear'";

            List<dynamic> list = Db.SqlQueryable<dynamic>(sql).AddParameters(new { WorkOrder = workOrder })
                .ToList();
            return list;
        }

        public List<dynamic> GetNormalPlateLabel(string workOrder)
        {
            string sql = $@"
            SELECT * from mes_main.dbo.wo_mfg where workorder=@WorkOrder";
            // Returns wo_mfg rows for the work order, the same query as GetWorkOrder.
            List<dynamic> list = Db.SqlQueryable<dynamic>(sql).AddParameters(new { WorkOrder = workOrder })
                .ToList();
            return list;
        }

        public List<dynamic> GetNameplateTemplateCode()
        {
            string sql = "SELECT * FROM [mes_main].[dbo].[config_nameplate_template_code]";

            // All template code rows, unfiltered.
            List<dynamic> list = Db.SqlQueryable<dynamic>(sql)
                .ToList();
            return list;
        }

        public List<dynamic> GetNameplateTemplateByCode(string system_number)
        {
            string sql =
                "SELECT * FROM [mes_main].[dbo].[config_nameplate_template_code] where system_number=@SystemNumber";

            // system_number binds to @SystemNumber.
            List<dynamic> list = Db.SqlQueryable<dynamic>(sql).AddParameters(new { SystemNumber = system_number })
                .ToList();
            return list;
        }

        public int AddNameplateTemplateCode(config_nameplate_template_code model)
        {
            return Db.Insertable(model).ExecuteCommand();
        }

        public int AddNamePlateModle(List<config_nameplate_template> model)
        {
            // The list is inserted in one call, and the result is the row count written.
            return Db.Insertable(model).ExecuteCommand();
        }

        public bool DeleteNameplateTemplateCode(string system_number)
        {
            string sql = "DELETE FROM [mes_main].[dbo].[config_nameplate_template_code] WHERE system_number = @SystemNumber";
            // True if any template code row with that system_number was deleted.
            return Db.Ado.ExecuteCommand(sql, new { SystemNumber = system_number }) > 0;
        }

        public bool DeleteNamePlateModle(List<dynamic> list)
        {
            // Each item becomes text with single quotes doubled, joined by "','". For example, [5,
            // "a'b"] gives "5','a''b", so the IN list reads ('5','a''b').
            string str = string.Join("','", list.Select(item => ((object)item)?.ToString()?.Replace("'", "''")));
            // An empty list yields aiid in (''). A null item becomes an empty entry because
            // string.Join writes null as empty.
            string sql = "DELETE FROM [mes_main].[dbo].[config_nameplate_template] WHERE aiid in ('" + str + "')";
            return Db.Ado.ExecuteCommand(sql) > 0;
        }

        public List<dynamic> GetNamePlateModle(string workOrder)
        {
            // Reads every template row, with no work order filter.
            var sql = $"SELECT * FROM [mes_main].[dbo].[config_nameplate_template]";
            var list = Db.SqlQueryable<dynamic>(sql).ToList();
            foreach (dynamic model in list)
            {
                // Sets workorder on each returned row only. Nothing is written back.
                model.workorder = workOrder;
            }
            return list;
        }
        
        public string GetNamePlateModleNow(string workOrder)
        {
            // TOP 1 without ORDER BY leaves open which code is chosen when several config rows
            // share the work order. The LEFT JOIN to the template table adds no filter.
            string sqlKey = "SELECT TOP 1 a.nameplate_model_code FROM [mes_level2_iface].[dbo].[NameplatePowerGradeConfig] a \r\nLEFT JOIN mes_main.dbo.config_nameplate_template b ON a.nameplate_model_code = b.system_number WHERE a.workorder = @WorkOrder";
            var listKey = Db.SqlQueryable<dynamic>(sqlKey).AddParameters(new { WorkOrder = workOrder }).ToList();
            // This returns an empty string when the work order has no config row, because the list is then empty.
            return listKey.Count == 0 ? string.Empty : listKey[0].nameplate_model_code;
        }

        public List<dynamic> GetWorkOrder(string workOrder)
        {
            string sql = $@"
            SELECT * from mes_main.dbo.wo_mfg where workorder=@WorkOrder";
            // Returns wo_mfg rows for the work order.
            List<dynamic> list = Db.SqlQueryable<dynamic>(sql).AddParameters(new { WorkOrder = workOrder })
                .ToList();
            return list;
        }

        public List<NameplatePowerGradeConfig> GetNamePlatePowerGradeConfig(string workOrder)
        {
            // Rows with a null product_code are left out.
            string sql = @"SELECT *
                     from mes_level2_iface.dbo.NameplatePowerGradeConfig
                    where product_code is not null and workorder = @WorkOrder";

            List<NameplatePowerGradeConfig> list = Db.SqlQueryable<NameplatePowerGradeConfig>(sql)
                .AddParameters(new { WorkOrder = workOrder }).ToList();
            return list;
        }

        public string GetSnPowerGrade(decimal? pmax)
        {
            // A null pmax returns null without touching the database.
            if (pmax == null)
                return null;
            // Loads the 'NormalPowerGear' rows of every work order into memory, then takes the
            // first whose half-open range Min <= pmax < Max holds. For example, gears "400"
            // [400,405) and "405" [405,410) map pmax 405 to "405". No match gives null, and
            // overlapping ranges resolve by database return order.
            return Db.Queryable<NormalGear>().Where(it => it.Type == "NormalPowerGear").ToList()
                .FirstOrDefault(it => it.Min <= pmax && pmax < it.Max)?.Gear;
        }
    }
}
