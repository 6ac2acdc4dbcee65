/*
 * Builds one SQL Server query string that returns a single wide row tracing an assembly by its
 * serial number. The row holds its work order, status and grades, the lots and suppliers of each
 * consumed material, the latest visit to each process station, EL and IV test results, and
 * concatenated defect lists. QuerySqlLJ is a pure static string builder: it opens no connection
 * and runs nothing, so the caller must execute the returned text and read the columns by their
 * Chinese aliases. The serial number is escaped once and then spliced into every subquery, so each
 * subquery only reads that serial's rows.
 */
using System;
using System.Linq;
using Apewer;
using Microsoft.AspNetCore.Http;
using OfficeOpenXml;
using OfficeOpenXml.Style;
using RestSharp;
using WebMes_L8.Application;
using WebMes_L8.Application.Services.IService.IReport;
using WebMes_L8.Core;
using System.Linq.Expressions;
using NPOI.HPSF;
using NPOI.XWPF.UserModel;
using NPOI.HSSF.UserModel;
using NPOI.HSSF.Record;
using System.Security.Cryptography;

namespace WebMes_L8.Application.Services.Service.Report
{
    /// <summary>
    /// 组件生产报表服务
    /// </summary>
    public partial class ComponentProductionReportService : IComponentProductionReportService
    {
        /// <summary>
        /// 组件生产追溯查询语句
        /// </summary>
        /// <param name="serialnum">组件编号</param>
        /// <returns></returns>

        public static string QuerySqlLJ(string serialnum)
        {
            // Doubles each apostrophe so the value stays inside the single-quoted SQL literals it
            // is pasted into; for example AB'1 becomes AB''1, which SQL reads back as AB'1. A null
            // input stays null, and C# concatenation turns it into nothing between the quotes.
            serialnum = serialnum?.Replace("'", "''");
            // Derived table A groups assembly_status with its lookups and picks 当前站点: 包装 when a
            // pallet exists, otherwise it uses the highest two-character suffix of process_code,
            // compared as text. With codes M10, M15 and N30 the highest suffix is 30, giving 层压.
            // An unlisted suffix yields NULL. Most joined subqueries take TOP 1 ordered by
            // wks_visit_date desc, keeping only the latest lot or visit. LEFT JOIN keeps the row
            // with NULLs when none exists. The defect columns join each matching row as [value];
            // through FOR XML PATH(''), and return NULL when there are none. 叠反换片数量 counts commas
            // plus one, so 3,7,12 gives 3.
            return @"SELECT A.[组件编号],A.当前站点,A.[车间编号],A.[工单类型],A.[工单号],A.[客户名称],A.当前状态,A.产品类型,A.外观等级,A.EL等级,A.最终等级,A.产品规格,A.虚拟ID,
C.[片源批号],C.[片源厂商],E.[电池规格],C.[分选操作人员],A.[片源用量],B.[单片功率], H.[电池种类],I.[电池片效率],C.片源颜色,
G.[焊接时间],G.[焊接机台编号],G.[焊接机台名称], G.[焊接操作人员],G.[焊接操作班次],G.焊接人员编号,
AA.[助焊剂厂商],AA.[助焊剂批号],AA.助焊剂规格,AA.助焊剂料号,
AB.[互联条厂商],AB.[互联条规格],AB.互联条批号,
J.[叠层时间],J.[叠层机台编号],J.叠层机台名称,J.叠层人员编号,J.[叠层操作人员],J.[叠层操作班次],
DF.叠反操作人员,DF.叠反操作时间,DF.叠反换片数量,DF.叠反不良片位,
K.[高透EVA规格],K.[高透EVA批号],K.高透EVA厂商,
KK.[POE规格],KK.[POE批号],KK.POE厂商,
L.[玻璃厂商],L.[玻璃规格],L.[玻璃批号],
GL2.[玻璃背板料号],GL2.[玻璃背板厂商],GL2.[玻璃背板规格],GL2.[玻璃背板批号],
M.[汇流条厂商],M.[汇流条规格],M.[汇流条批号],
N.[EVA厂商],N.[普通EVA规格],N.[普通EVA批号],
N3.[白膜EVA厂商],N3.[白膜EVA料号],N3.[白膜EVA规格],N3.[白膜EVA批号],
AC.[背板厂商],AC.[背板规格],AC.[背板批号],
GLT.[隔离条料号],GLT.[隔离条厂商],GLT.[隔离条规格],GLT.[隔离条批号],
O.[前EL测试时间] as 前EL测试时间,O.[前EL机台编号] as 前EL机台编号,O.[前EL测试结果] as 前EL测试结果,O.[前EL机台名称] as 前EL机台名称,O.[前EL操作人员] as 前EL操作人员,
--MEL.[中EL测试时间],MEL.[中EL机台编号],MEL.[中EL测试结果],MEL.[中EL机台名称],MEL.[中EL操作人员],
P.[层压时间],P.层压机台名称,P.[层压机台编号],p.层压人员编号,P.[层压操作人员],P.[层压操作班次],
Q.[层压后检验时间],Q.层压后检验人员编号,Q.[层压后检验操作人员],Q.[层压后检验操作班次],Q.层压后检验机台编号,Q.层压后检验机台名称,Q.层压后检验测试结果,
R.[装框时间],R.装框机台名称,R.[装框机台编号],R.装框人员编号,R.[装框操作人员],R.[装框操作班次],
QX.清洗时间,QX.清洗机台编号,QX.清洗操作人员,QX.清洗操作班次,
S.[线盒厂商],S.[线盒规格],S.[线盒批号],T.[线盒胶厂商],T.[线盒胶批号],
ABJ.AB胶厂商,ABJ.AB胶批号,ABJ.AB胶规格,
AJ.A胶厂商,AJ.A胶批号,AJ.A胶规格,
BJ.B胶厂商,BJ.B胶批号,BJ.B胶规格,
GJ.胶厂商,GJ.胶批号,GJ.胶料号,GJ.胶规格,
W.[接线盒拍照时间],U.[型材厂商],U.[型材规格],U.[型材批号],V.[型材胶厂商],V.[型材胶批号],V.[型材胶规格],U2.[短型材厂商],U2.[短型材规格],U2.[短型材批号],
Z.[IV机台编号],Z.IV机台名称,Z.[测试功率],Z.[标称功率],Z.[测试时间],Z.[测试电流],
X.[后EL测试时间],X.后EL机台名称,X.[后EL机台编号],X.[后EL测试结果],X.[后EL操作人员],
CYHEL.[层压后EL测试时间],CYHEL.[层压后EL机台编号],CYHEL.[层压后EL机台名称],CYHEL.[层压后EL操作人员],CYHEL.[层压后EL测试结果],CYHEL.[层压后EL操作班次],
Y.[全检时间],Y.全检机台名称,Y.[全检机台编号],Y.全检人员编号,Y.[全检操作人员],
A.pallet_nbr 托盘号,A.wks_desc 包装机台编号,A.pack_date 包装时间,AD.包装操作人员,
--(select att.attr_valuecode as name from mes_main.[dbo].config_mat_cell_attr att
--left join  mes_level4_iface.[dbo].df_part_attr a on part_type='CELL' and a.attr_code=att.attr_code
--where lot_nbr=C.片源批号 and part_nbr=C.part_nbr and a.attr_name='电池效率') as '电池效率',
--(select att.attr_valuecode as name from mes_main.[dbo].config_mat_cell_attr att
--left join  mes_level4_iface.[dbo].df_part_attr a on part_type='CELL' and a.attr_code=att.attr_code
--where lot_nbr=C.片源批号 and part_nbr=C.part_nbr and a.attr_name='电池颜色') as '片源颜色',
-- HEL 不良
(SELECT STUFF((SELECT  '[' + a.defect_type_desc + '];' 
FROM(select  def.defect_position,t.defect_type_desc from [mes_main].[dbo].defects def
	left join [mes_main].[dbo].config_defect_type t on t.defect_type_id=def.defect_type_id
	left join [mes_main].[dbo].config_workstation w on w.wks_id=def.wks_id
	 where t.defect_type_id is not null and  serial_nbr='" + serialnum + @"' and w.process_code='HEL') a  FOR  XML PATH('')  ), 1,0, '')) AS 'HEL不良项',
	(SELECT STUFF((SELECT  '[' + a.defect_position + '];' 
FROM(select  def.defect_position,t.defect_type_desc from [mes_main].[dbo].defects def
	left join [mes_main].[dbo].config_defect_type t on t.defect_type_id=def.defect_type_id
	left join [mes_main].[dbo].config_workstation w on w.wks_id=def.wks_id
	 where t.defect_type_id is not null and  serial_nbr= '" + serialnum + @"' and w.process_code='HEL') a  FOR  XML PATH('')  ), 1,0, '')) AS 'HEL不良位置',
-- CYHEL 不良
(SELECT STUFF((SELECT  '[' + a.defect_type_desc + '];' 
FROM(select  def.defect_position,t.defect_type_desc from [mes_main].[dbo].defects def
	left join [mes_main].[dbo].config_defect_type t on t.defect_type_id=def.defect_type_id
	left join [mes_main].[dbo].config_workstation w on w.wks_id=def.wks_id
	 where t.defect_type_id is not null and  serial_nbr='" + serialnum + @"' and w.process_code='CYHEL') a  FOR  XML PATH('')  ), 1,0, '')) AS 'CYHEL不良项',
	(SELECT STUFF((SELECT  '[' + a.defect_position + '];' 
FROM(select  def.defect_position,t.defect_type_desc from [mes_main].[dbo].defects def
	left join [mes_main].[dbo].config_defect_type t on t.defect_type_id=def.defect_type_id
	left join [mes_main].[dbo].config_workstation w on w.wks_id=def.wks_id
	 where t.defect_type_id is not null and  serial_nbr= '" + serialnum + @"' and w.process_code='CYHEL') a  FOR  XML PATH('')  ), 1,0, '')) AS 'CYHEL不良位置',
--QEL 不良
(SELECT STUFF((SELECT  '[' + a.defect_type_desc + '];' 
FROM(select  def.defect_position,t.defect_type_desc from [mes_main].[dbo].defects def
	left join [mes_main].[dbo].config_defect_type t on t.defect_type_id=def.defect_type_id
	left join [mes_main].[dbo].config_workstation w on w.wks_id=def.wks_id
	 where t.defect_type_id is not null and  serial_nbr='" + serialnum + @"' and w.process_code = 'QEL' ) a  FOR  XML PATH('')  ), 1,0, '')) AS 'MEL不良项',
	(SELECT STUFF((SELECT  '[' + a.defect_position + '];' 
FROM(select  def.defect_position,t.defect_type_desc from [mes_main].[dbo].defects def
	left join [mes_main].[dbo].config_defect_type t on t.defect_type_id=def.defect_type_id
	left join [mes_main].[dbo].config_workstation w on w.wks_id=def.wks_id
	 where t.defect_type_id is not null and  serial_nbr='" + serialnum + @"' and  w.process_code = 'QEL' ) a  FOR  XML PATH('')  ), 1,0, '')) AS 'MEL不良位置',
	--QEL 不良
--(SELECT STUFF((SELECT  '[' + a.defect_type_desc + '];' 
--FROM(select  def.defect_position,t.defect_type_desc from [mes_main].[dbo].defects def
--	left join [mes_main].[dbo].config_defect_type t on t.defect_type_id=def.defect_type_id
--	left join [mes_main].[dbo].config_workstation w on w.wks_id=def.wks_id
--	 where t.defect_type_id is not null and  serial_nbr='" + serialnum + @"' and w.process_code = 'MEL' ) a  FOR  XML PATH('')  ), 1,0, '')) AS 'MEL不良项',
--	(SELECT STUFF((SELECT  '[' + a.defect_position + '];' 
--FROM(select  def.defect_position,t.defect_type_desc from [mes_main].[dbo].defects def
--	left join [mes_main].[dbo].config_defect_type t on t.defect_type_id=def.defect_type_id 
--	left join [mes_main].[dbo].config_workstation w on w.wks_id=def.wks_id
--	where t.defect_type_id is not null and  serial_nbr='" + serialnum + @"' and  w.process_code = 'MEL' ) a  FOR  XML PATH('')  ), 1,0, '')) AS 'MEL不良位置',
--层压后检验不良
(SELECT STUFF((SELECT  '[' + a.defect_type_desc + '];' 
FROM(select  def.defect_position,t.defect_type_desc from [mes_main].[dbo].defects def
	left join [mes_main].[dbo].config_defect_type t on t.defect_type_id=def.defect_type_id where t.defect_type_id is not null and  serial_nbr='" + serialnum + @"' and def.process_code = 'N40' ) a  FOR  XML PATH('')  ), 1,0, '')) AS '层压后检验不良项',
	(SELECT STUFF((SELECT  '[' + a.defect_position + '];' 
FROM(select  def.defect_position,t.defect_type_desc from [mes_main].[dbo].defects def
	left join [mes_main].[dbo].config_defect_type t on t.defect_type_id=def.defect_type_id where t.defect_type_id is not null and  serial_nbr='" + serialnum + @"' and  def.process_code = 'N40' ) a  FOR  XML PATH('')  ), 1,0, '')) AS '层压后检验不良位置',
--全检
(SELECT STUFF((SELECT  '[' + a.defect_type_desc + '];' 
FROM(select  def.defect_position,t.defect_type_desc from [mes_main].[dbo].defects def
	left join [mes_main].[dbo].config_defect_type t on t.defect_type_id=def.defect_type_id where t.defect_type_id is not null and  serial_nbr='" + serialnum + @"' and def.process_code = 'N60' ) a  FOR  XML PATH('')  ), 1,0, '')) AS '全检不良项',
	(SELECT STUFF((SELECT  '[' + a.defect_position + '];' 
FROM(select  def.defect_position,t.defect_type_desc from [mes_main].[dbo].defects def
	left join [mes_main].[dbo].config_defect_type t on t.defect_type_id=def.defect_type_id where t.defect_type_id is not null and  serial_nbr='" + serialnum + @"' and  def.process_code = 'N60' ) a  FOR  XML PATH('')  ), 1,0, '')) AS '全检不良位置',
	(SELECT STUFF((SELECT  '[' + a.remark + '];'
FROM(select  def.remark from [mes_main].[dbo].defects def where  serial_nbr='" + serialnum + @"' and def.process_code = 'N60' ) a  FOR  XML PATH('')  ), 1,0, '')) AS '全检不良备注',
--清洗
(SELECT STUFF((SELECT  '[' + a.defect_type_desc + '];'
FROM(select  def.defect_position,t.defect_type_desc from [mes_main].[dbo].defects def
	left join [mes_main].[dbo].config_defect_type t on t.defect_type_id=def.defect_type_id where t.defect_type_id is not null and  serial_nbr='" + serialnum + @"' and def.process_code = 'N50' ) a  FOR  XML PATH('')  ), 1,0, '')) AS '清洗不良项',
	(SELECT STUFF((SELECT  '[' + a.defect_position + '];'
FROM(select  def.defect_position,t.defect_type_desc from [mes_main].[dbo].defects def
	left join [mes_main].[dbo].config_defect_type t on t.defect_type_id=def.defect_type_id where t.defect_type_id is not null and  serial_nbr='" + serialnum + @"' and  def.process_code = 'N50' ) a  FOR  XML PATH('')  ), 1,0, '')) AS '清洗不良位置',
	(SELECT STUFF((SELECT  '[' + a.remark + '];'
FROM(select  def.remark from [mes_main].[dbo].defects def where  serial_nbr='" + serialnum + @"' and def.process_code = 'N50' ) a  FOR  XML PATH('')  ), 1,0, '')) AS '清洗不良备注',
--批次扣留
(SELECT STUFF((SELECT  '[' + a.remark + '];' 
FROM(select  def.remark from [mes_main].[dbo].defects def where  serial_nbr='" + serialnum + @"' and def.process_code = 'BatchHold' ) a  FOR  XML PATH('')  ), 1,0, '')) AS '批次扣留备注',
(select  top 1 create_date from [mes_main].[dbo].defects def where serial_nbr='" + serialnum + @"' and def.process_code = 'BatchHold' order by create_date desc ) AS '批次扣留时间',
(select  top 1 operator from [mes_main].[dbo].defects def where serial_nbr='" + serialnum + @"' and def.process_code = 'BatchHold' order by create_date desc) AS '批次扣留操作人',
F.片源规格
FROM
(
 SELECT 
case
when a.pallet_nbr IS not null then '包装'
when max(right(a.process_code,2)) = '10' then '焊接'
when max(right(a.process_code,2)) = '15' then '叠层'
when max(right(a.process_code,2)) = '30' then '层压'
when max(right(a.process_code,2)) = '40' then '层压后检验'
when max(right(a.process_code,2)) = '45' then '装框'
when max(right(a.process_code,2)) = '50' then '清洗'
when max(right(a.process_code,2)) = '55' then 'FQC'
when max(right(a.process_code,2)) = '60' then '全检'
end 当前站点,
a.serial_nbr 组件编号,c.descriptions 车间编号,a.workorder 工单号,cu.cust_desc 客户名称,d.descriptions 工单类型,bom.serial_requirement 片源用量,f.descriptions 当前状态,a.vid 虚拟ID,
 a.product_code 产品类型, a.exterior_grade 外观等级,a.el_grade EL等级,a.final_grade 最终等级,e.[mod_spec_desc] 产品规格,wks.wks_desc,CONVERT(varchar(100),a.pack_date, 120) pack_date,a.pallet_nbr
 FROM mes_main.dbo.assembly_status a
 LEFT JOIN mes_main.dbo.wo_mfg b 
ON a.workorder=b.workorder
 left join [mes_main].[dbo].[config_bom] bom 
on b.product_code =bom.product_code and bom.part_type='CELL'
left join [mes_level4_iface].[dbo].[customers] cu 
on cu.cust_id=b.customer
 LEFT JOIN mes_main.dbo.df_areas c 
ON b.area_code=c.area_code
 LEFT JOIN mes_main.dbo.df_wo_type d 
ON b.workorder_type=d.workorder_type
left join [mes_main].[dbo].[config_products] e 
on a.product_code = e.product_code
left join [mes_main].[dbo].[df_serial_status] f 
on a.serial_status = f.serial_status
left join mes_main.dbo.pack_pallets p 
on p.pallet_nbr = a.pallet_nbr
left join mes_main.dbo.config_workstation wks 
on p.wks_id = wks.wks_id
group by a.pallet_nbr,a.serial_nbr,c.descriptions,a.workorder,cu.cust_desc,b.customer,d.descriptions,bom.serial_requirement,f.descriptions,
 a.product_code, a.exterior_grade,a.el_grade,a.final_grade,e.[mod_spec_desc],p.pallet_nbr,wks.wks_desc,a.pack_date,a.vid
 )A
LEFT JOIN
(
	SELECT top 1 a.serial_nbr 组件编号,b.lot_nbr 片源批号,s.descriptions 片源厂商,c.attr_value 片源颜色,b.operator 分选人员编号,wo.nickname 分选操作人员,a.part_nbr 
	FROM mes_main.dbo.trace_componnet_lot a
	LEFT JOIN mes_main.dbo.pack_material_lot b ON a.part_nbr=b.part_nbr AND a.lot_nbr=b.lot_nbr
	left join [mes_auth].[dbo].[df_user] wo on wo.username=b.operator
	LEFT JOIN [mes_main].[dbo].[config_mat_cell_attr] c ON  b.lot_nbr=c.lot_nbr AND c.attr_code='cell_color'
	LEFT JOIN mes_level4_iface.dbo.master_supplier s on a.supplier_code = s.supplier_code
	WHERE a.part_type='CELL' AND a.serial_nbr='" + serialnum + @"'
	ORDER BY a.wks_visit_date desc
)C
ON A.[组件编号]=C.[组件编号]
LEFT JOIN
(
	SELECT top 1 a.serial_nbr 组件编号,c.attr_value 电池规格
	FROM mes_main.dbo.trace_componnet_lot a
	LEFT JOIN mes_main.dbo.pack_material_lot b ON a.part_nbr=b.part_nbr AND a.lot_nbr=b.lot_nbr
	LEFT JOIN [mes_main].[dbo].[config_mat_cell_attr]  c ON  b.lot_nbr=c.lot_nbr AND c.attr_code='cell_size'
	WHERE a.part_type='CELL' AND a.serial_nbr='" + serialnum + @"'
	ORDER BY a.wks_visit_date desc
)E
ON A.[组件编号]=E.[组件编号]
LEFT JOIN
(
	SELECT top 1 a.serial_nbr 组件编号, c.attr_value 片源规格
	FROM mes_main.dbo.trace_componnet_lot a
	LEFT JOIN mes_main.dbo.pack_material_lot b ON a.part_nbr=b.part_nbr AND a.lot_nbr=b.lot_nbr
	LEFT JOIN mes_main.dbo.config_mat_attr c ON  b.part_nbr=c.part_nbr AND c.attr_code='cell_busbar'
	WHERE a.part_type='CELL' AND a.serial_nbr='" + serialnum + @"'
	ORDER BY a.wks_visit_date desc
)F
ON A.[组件编号]=F.[组件编号]
LEFT JOIN
(
	SELECT top 1 a.serial_nbr 组件编号, c.attr_value 单片功率
	FROM mes_main.dbo.trace_componnet_lot a
	LEFT JOIN mes_main.dbo.pack_material_lot b ON a.part_nbr=b.part_nbr AND a.lot_nbr=b.lot_nbr
	LEFT JOIN [mes_main].[dbo].[config_mat_cell_attr]  c ON  b.lot_nbr=c.lot_nbr AND c.attr_code='cell_uop'
	WHERE a.part_type='CELL' AND a.serial_nbr='" + serialnum + @"'
	ORDER BY a.wks_visit_date desc
)B
ON A.[组件编号]=B.[组件编号]
LEFT JOIN
(
	--晶体结构
	SELECT top 1 a.serial_nbr 组件编号, c.attr_value 电池种类
	FROM mes_main.dbo.trace_componnet_lot a
	LEFT JOIN mes_main.dbo.pack_material_lot b ON a.part_nbr=b.part_nbr AND a.lot_nbr=b.lot_nbr
	LEFT JOIN mes_main.dbo.config_mat_attr c ON  b.part_nbr=c.part_nbr AND c.attr_code='crys_type'
	WHERE a.part_type='CELL' AND a.serial_nbr='" + serialnum + @"'
	ORDER BY a.wks_visit_date desc
)H
ON A.[组件编号]=H.[组件编号]
LEFT JOIN
(
	SELECT top 1 a.serial_nbr 组件编号, c.attr_value 电池片效率
	FROM mes_main.dbo.trace_componnet_lot a
	LEFT JOIN mes_main.dbo.pack_material_lot b ON a.part_nbr=b.part_nbr AND a.lot_nbr=b.lot_nbr
	LEFT JOIN [mes_main].[dbo].[config_mat_cell_attr]  c ON  b.lot_nbr=c.lot_nbr AND c.attr_code='cell_eff'
	WHERE a.part_type='CELL' AND a.serial_nbr='" + serialnum + @"'
	ORDER BY a.wks_visit_date desc
)I
ON A.[组件编号]=I.[组件编号]
--焊接站点
LEFT JOIN
(
	SELECT top 1 a.serial_nbr 组件编号,CONVERT(varchar(100),a.wks_visit_date, 120) 焊接时间,b.wks_id 焊接机台编号,b.wks_desc 焊接机台名称,a.operator 焊接人员编号,wo.nickname 焊接操作人员,c.descriptions 焊接操作班次
	FROM mes_main.dbo.trace_workstation_visit a
	left join [mes_auth].[dbo].[df_user] wo on a.operator=wo.username
	left join mes_main.dbo.assembly_status ass on ass.serial_nbr=a.serial_nbr
	left join [mes_main].[dbo].[wo_mfg] wof on wof.workorder=ass.workorder
	LEFT JOIN mes_main.dbo.config_workstation b ON a.wks_id=b.wks_id
	LEFT JOIN mes_main.dbo.df_shift_type c ON a.shift_type=c.shift_type
	WHERE  b.process_code='M10' AND a.serial_nbr='" + serialnum + @"'
	ORDER BY a.wks_visit_date desc
)G
ON A.[组件编号]=G.[组件编号]
--叠层站点
LEFT JOIN 
(
	SELECT top 1 a.serial_nbr 组件编号,CONVERT(varchar(100),a.wks_visit_date, 120) 叠层时间,b.wks_id 叠层机台编号,b.wks_desc 叠层机台名称,a.operator 叠层人员编号,wo.nickname 叠层操作人员,c.descriptions 叠层操作班次
	FROM mes_main.dbo.trace_workstation_visit a
	left join [mes_auth].[dbo].[df_user] wo on a.operator=wo.username
	LEFT JOIN mes_main.dbo.config_workstation b ON a.wks_id=b.wks_id
	LEFT JOIN mes_main.dbo.df_shift_type c ON a.shift_type=c.shift_type
	WHERE b.process_code='M15' AND a.serial_nbr='" + serialnum + @"'
	ORDER BY a.wks_visit_date desc
)J
ON A.[组件编号]=J.[组件编号]
LEFT JOIN 
(
	SELECT top 1 a.serial_nbr 组件编号,b.part_nbr 高透EVA料号,s.descriptions 高透EVA厂商, c.attr_value 高透EVA规格,a.lot_nbr 高透EVA批号
	FROM mes_main.dbo.trace_componnet_lot a
	LEFT JOIN mes_main.dbo.pack_material_lot b ON a.part_nbr=b.part_nbr AND a.lot_nbr=b.lot_nbr
	LEFT JOIN mes_main.dbo.config_mat_attr c ON  b.part_nbr=c.part_nbr AND c.attr_code='eva_length'
	LEFT JOIN mes_level4_iface.dbo.master_supplier s on a.supplier_code = s.supplier_code
	WHERE a.part_type='EVA5' AND a.serial_nbr='" + serialnum + @"'
	ORDER BY a.wks_visit_date desc
)K
ON A.[组件编号]=K.[组件编号]
LEFT JOIN 
(
	SELECT top 1 a.serial_nbr 组件编号,b.part_nbr POE料号,s.descriptions POE厂商, c.attr_value POE规格,a.lot_nbr POE批号
	FROM mes_main.dbo.trace_componnet_lot a
	LEFT JOIN mes_main.dbo.pack_material_lot b ON a.part_nbr=b.part_nbr AND a.lot_nbr=b.lot_nbr
	LEFT JOIN mes_main.dbo.config_mat_attr c ON  b.part_nbr=c.part_nbr AND c.attr_code='eva_length'
	LEFT JOIN mes_level4_iface.dbo.master_supplier s on a.supplier_code = s.supplier_code
	WHERE a.part_type='EVA2' AND a.serial_nbr='" + serialnum + @"'
	ORDER BY a.wks_visit_date desc
)KK
ON A.[组件编号]=KK.[组件编号]
LEFT JOIN 
(
	SELECT top 1 a.serial_nbr 组件编号, b.part_nbr 玻璃料号,s.descriptions 玻璃厂商,c.attr_value 玻璃规格,a.lot_nbr 玻璃批号
	FROM mes_main.dbo.trace_componnet_lot a
	LEFT JOIN mes_main.dbo.pack_material_lot b ON a.part_nbr=b.part_nbr AND a.lot_nbr=b.lot_nbr
	LEFT JOIN mes_main.dbo.config_mat_attr c ON  b.part_nbr=c.part_nbr AND c.attr_code='glass_size'
	LEFT JOIN mes_level4_iface.dbo.master_supplier s on a.supplier_code = s.supplier_code
	WHERE a.part_type='GLASS1' AND a.serial_nbr='" + serialnum + @"'
	ORDER BY a.wks_visit_date desc
)L
ON A.[组件编号]=L.[组件编号]
LEFT JOIN 
(
	SELECT top 1 a.serial_nbr 组件编号, b.part_nbr 正面玻璃料号,s.descriptions 正面玻璃厂商,c.attr_value 正面玻璃规格,a.lot_nbr 正面玻璃批号
	FROM mes_main.dbo.trace_componnet_lot a
	LEFT JOIN mes_main.dbo.pack_material_lot b ON a.part_nbr=b.part_nbr AND a.lot_nbr=b.lot_nbr
	LEFT JOIN mes_main.dbo.config_mat_attr c ON  b.part_nbr=c.part_nbr AND c.attr_code='glass_size'
	LEFT JOIN mes_level4_iface.dbo.master_supplier s on a.supplier_code = s.supplier_code
	WHERE a.part_type='GLASS1' AND a.serial_nbr='" + serialnum + @"'
	ORDER BY a.wks_visit_date desc
)ZM
ON A.[组件编号]=ZM.[组件编号]
LEFT JOIN 
(
	SELECT top 1 a.serial_nbr 组件编号, b.part_nbr 汇流条料号,s.descriptions 汇流条厂商,c.attr_value 汇流条规格,a.lot_nbr 汇流条批号
	FROM mes_main.dbo.trace_componnet_lot a
	LEFT JOIN mes_main.dbo.pack_material_lot b ON a.part_nbr=b.part_nbr AND a.lot_nbr=b.lot_nbr
	LEFT JOIN mes_main.dbo.config_mat_attr c ON  b.part_nbr=c.part_nbr AND c.attr_code='huiliu_type'
	LEFT JOIN mes_level4_iface.dbo.master_supplier s on a.supplier_code = s.supplier_code
	WHERE a.part_type='HUILIU' AND a.serial_nbr='" + serialnum + @"'
	ORDER BY a.wks_visit_date desc
)M
ON A.[组件编号]=M.[组件编号]
LEFT JOIN 
(
	SELECT top 1 a.serial_nbr 组件编号,b.part_nbr 普通EVA料号, s.descriptions EVA厂商,c.attr_value 普通EVA规格,a.lot_nbr 普通EVA批号
	FROM mes_main.dbo.trace_componnet_lot a
	LEFT JOIN mes_main.dbo.pack_material_lot b ON a.part_nbr=b.part_nbr AND a.lot_nbr=b.lot_nbr
	LEFT JOIN mes_main.dbo.config_mat_attr c ON  b.part_nbr=c.part_nbr AND c.attr_code='eva_length'
	LEFT JOIN mes_level4_iface.dbo.master_supplier s on a.supplier_code = s.supplier_code
	WHERE a.part_type='EVA3'  AND a.serial_nbr='" + serialnum + @"'
	ORDER BY a.wks_visit_date desc
)N
ON A.[组件编号]=N.[组件编号]
LEFT JOIN 
(
	SELECT top 1 a.serial_nbr 组件编号,b.part_nbr 白膜EVA料号, s.descriptions 白膜EVA厂商,c.attr_value 白膜EVA规格,a.lot_nbr 白膜EVA批号
	FROM mes_main.dbo.trace_componnet_lot a
	LEFT JOIN mes_main.dbo.pack_material_lot b ON a.part_nbr=b.part_nbr AND a.lot_nbr=b.lot_nbr
	LEFT JOIN mes_main.dbo.config_mat_attr c ON  b.part_nbr=c.part_nbr AND c.attr_code='eva_length'
	LEFT JOIN mes_level4_iface.dbo.master_supplier s on a.supplier_code = s.supplier_code
	WHERE a.part_type='EVA3'  AND a.serial_nbr='" + serialnum + @"'
	ORDER BY a.wks_visit_date desc
)N3
ON A.[组件编号]=N3.[组件编号]
--层压前EL站点
LEFT JOIN
(
	SELECT top 1 a.serial_nbr 组件编号,CONVERT(varchar(100),a.wks_visit_date, 120) 前EL测试时间,a.wks_id 前EL机台编号,b.wks_desc 前EL机台名称,wo.nickname 前EL操作人员,a.el_grade 前EL测试结果,c.descriptions 前EL操作班次
	FROM mes_level2_iface.dbo.el a
	left join mes_main.dbo.config_workstation b on a.wks_id=b.wks_id
	left join [mes_auth].[dbo].[df_user] wo on a.operator=wo.username
	LEFT JOIN mes_main.dbo.df_shift_type c ON wo.shift_code=c.shift_type
	WHERE b.process_code='QEL' AND a.serial_nbr='" + serialnum + @"'
	ORDER BY a.wks_visit_date desc
)O
ON A.[组件编号]=O.[组件编号]
--层压后EL站点
LEFT JOIN
(
    SELECT top 1 a.serial_nbr 组件编号,CONVERT(varchar(100),a.wks_visit_date, 120) 层压后EL测试时间,a.wks_id 层压后EL机台编号,b.wks_desc 层压后EL机台名称,wo.nickname 层压后EL操作人员,a.el_grade 层压后EL测试结果,c.descriptions 层压后EL操作班次
	FROM mes_level2_iface.dbo.el a
	left join mes_main.dbo.config_workstation b on a.wks_id=b.wks_id
	left join [mes_auth].[dbo].[df_user] wo on a.operator=wo.username
	LEFT JOIN mes_main.dbo.df_shift_type c ON wo.shift_code=c.shift_type
	WHERE b.process_code='CYHEL' AND a.serial_nbr='" + serialnum + @"'
	ORDER BY a.wks_visit_date desc
)CYHEL
ON A.[组件编号]=CYHEL.[组件编号]
--层压中EL站点
LEFT JOIN
(
	SELECT top 1 a.serial_nbr 组件编号,CONVERT(varchar(100),a.wks_visit_date, 120) 中EL测试时间,a.wks_id 中EL机台编号,b.wks_desc 中EL机台名称,wo.nickname 中EL操作人员,a.el_grade 中EL测试结果,c.descriptions 中EL操作班次
	FROM mes_level2_iface.dbo.el a
	left join mes_main.dbo.config_workstation b on a.wks_id=b.wks_id
	left join [mes_auth].[dbo].[df_user] wo on a.operator=wo.username
	LEFT JOIN mes_main.dbo.df_shift_type c ON wo.shift_code=c.shift_type
	WHERE b.process_code='MEL' AND a.serial_nbr='" + serialnum + @"'
	ORDER BY a.wks_visit_date desc
)MEL
ON A.[组件编号]=MEL.[组件编号]
--层压站点
LEFT JOIN 
(
	SELECT top 1 a.serial_nbr 组件编号,CONVERT(varchar(100),a.wks_visit_date, 120) 层压时间,a.wks_id 层压机台编号,b.wks_desc 层压机台名称,a.operator 层压人员编号,wo.nickname 层压操作人员,c.descriptions 层压操作班次
	FROM mes_main.dbo.trace_workstation_visit a
	LEFT JOIN mes_main.dbo.config_workstation b ON a.wks_id=b.wks_id
	left join [mes_auth].[dbo].[df_user] wo on a.operator=wo.username
	LEFT JOIN mes_main.dbo.df_shift_type c ON a.shift_type=c.shift_type
	WHERE b.process_code='N30'  AND a.serial_nbr='" + serialnum + @"'
	ORDER BY a.wks_visit_date desc
)P
ON A.[组件编号]=P.[组件编号]
--层压后检验
LEFT JOIN 
(
	SELECT top 1 a.serial_nbr 组件编号,CONVERT(varchar(100),a.wks_visit_date, 120) 层压后检验时间,a.operator 层压后检验人员编号,wo.nickname 层压后检验操作人员,c.descriptions 层压后检验操作班次,a.wks_id 层压后检验机台编号,b.wks_desc 层压后检验机台名称,qc.exterior_grade 层压后检验测试结果
	FROM mes_main.dbo.trace_workstation_visit a
	LEFT JOIN mes_main.dbo.config_workstation b ON a.wks_id=b.wks_id
	left join [mes_auth].[dbo].[df_user] wo on a.operator=wo.username
	LEFT JOIN mes_main.dbo.df_shift_type c ON a.shift_type=c.shift_type
	left join mes_main.dbo.qc_visit qc on a.serial_nbr = qc.serial_nbr and a.wks_id = qc.wks_id AND qc.visit_type = 'RL'
	WHERE b.process_code='N40'  AND a.serial_nbr='" + serialnum + @"'
	ORDER BY a.wks_visit_date desc
)Q
ON A.[组件编号]=Q.[组件编号]
--装框
LEFT JOIN 
(
	SELECT top 1 a.serial_nbr 组件编号,CONVERT(varchar(100),a.wks_visit_date, 120) 装框时间,a.wks_id 装框机台编号,b.wks_desc 装框机台名称,a.operator 装框人员编号,wo.nickname 装框操作人员,c.descriptions 装框操作班次
	FROM mes_main.dbo.trace_workstation_visit a
	LEFT JOIN mes_main.dbo.config_workstation b ON a.wks_id=b.wks_id
  left join [mes_auth].[dbo].[df_user] wo on a.operator=wo.username
	LEFT JOIN mes_main.dbo.df_shift_type c ON a.shift_type=c.shift_type
	WHERE b.process_code='M45' AND a.serial_nbr='" + serialnum + @"'
	ORDER BY a.wks_visit_date desc
)R 
ON A.[组件编号]=R.[组件编号]
--清洗
LEFT JOIN 
(
	SELECT  top 1 a.serial_nbr 组件编号,CONVERT(varchar(100),a.wks_visit_date, 120) 清洗时间,a.wks_id 清洗机台编号,b.wks_desc 清洗机台名称,a.operator 清洗人员编号,wo.nickname 清洗操作人员,c.descriptions 清洗操作班次
	FROM mes_main.dbo.trace_workstation_visit a
	LEFT JOIN mes_main.dbo.config_workstation b ON a.wks_id=b.wks_id
	left join [mes_auth].[dbo].[df_user] wo on a.operator=wo.username
	LEFT JOIN mes_main.dbo.df_shift_type c ON a.shift_type=c.shift_type
	WHERE b.process_code='N50' AND a.serial_nbr='" + serialnum + @"'
	ORDER BY a.wks_visit_date desc
)QX
ON A.[组件编号]=QX.[组件编号]
LEFT JOIN 
(
	SELECT top 1 a.serial_nbr 组件编号, s.descriptions 线盒厂商,a.lot_nbr 线盒批号,c.attr_value 线盒规格
	FROM mes_main.dbo.trace_componnet_lot a
	LEFT JOIN mes_main.dbo.pack_material_lot b ON a.part_nbr=b.part_nbr AND a.lot_nbr=b.lot_nbr
	LEFT JOIN mes_main.dbo.config_mat_attr c ON  b.part_nbr=c.part_nbr AND c.attr_code='jbox_type'
	LEFT JOIN mes_level4_iface.dbo.master_supplier s on a.supplier_code = s.supplier_code
	WHERE a.part_type='JBOX' AND a.serial_nbr='" + serialnum + @"'
	ORDER BY a.wks_visit_date desc
)S
ON A.[组件编号]=S.[组件编号]
LEFT JOIN 
(
	SELECT top 1 a.serial_nbr 组件编号, s.descriptions 线盒胶厂商,a.lot_nbr 线盒胶批号,c.attr_value 线盒胶规格
	FROM mes_main.dbo.trace_componnet_lot a
	LEFT JOIN mes_main.dbo.pack_material_lot b ON a.part_nbr=b.part_nbr AND a.lot_nbr=b.lot_nbr
	LEFT JOIN mes_main.dbo.config_mat_attr c ON  b.part_nbr=c.part_nbr AND c.attr_code='JBOXGLUE_type'
	LEFT JOIN mes_level4_iface.dbo.master_supplier s on a.supplier_code = s.supplier_code
	WHERE a.part_type='JBOXGLUE' AND a.serial_nbr='" + serialnum + @"'
	ORDER BY a.wks_visit_date desc
)T
ON A.[组件编号]=T.[组件编号]
LEFT JOIN 
(
	SELECT top 1 a.serial_nbr 组件编号,s.descriptions AB胶厂商,a.lot_nbr AB胶批号,c.attr_value AB胶规格
	FROM mes_main.dbo.trace_componnet_lot a
	LEFT JOIN mes_main.dbo.pack_material_lot b ON a.part_nbr=b.part_nbr AND a.lot_nbr=b.lot_nbr
	LEFT JOIN mes_main.dbo.config_mat_attr c ON  b.part_nbr=c.part_nbr AND c.attr_code='ABGLUE_type'
	LEFT JOIN mes_level4_iface.dbo.master_supplier s on a.supplier_code = s.supplier_code
	WHERE a.part_type='ABGLUE' AND a.serial_nbr='" + serialnum + @"'
	ORDER BY a.wks_visit_date desc
)ABJ
ON A.[组件编号]=ABJ.[组件编号]
LEFT JOIN 
(
	SELECT top 1 a.serial_nbr 组件编号,s.descriptions A胶厂商,a.lot_nbr A胶批号,c.attr_value A胶规格
	FROM mes_main.dbo.trace_componnet_lot a
	LEFT JOIN mes_main.dbo.pack_material_lot b ON a.part_nbr=b.part_nbr AND a.lot_nbr=b.lot_nbr
	LEFT JOIN mes_main.dbo.config_mat_attr c ON  b.part_nbr=c.part_nbr AND c.attr_code='Ajiao-type'
	LEFT JOIN mes_level4_iface.dbo.master_supplier s on a.supplier_code = s.supplier_code
	WHERE a.part_type='AGLUE' AND a.serial_nbr='" + serialnum + @"'
	ORDER BY a.wks_visit_date desc
)AJ
ON A.[组件编号]=AJ.[组件编号]
LEFT JOIN 
(
	SELECT top 1 a.serial_nbr 组件编号,s.descriptions B胶厂商,a.lot_nbr B胶批号,c.attr_value B胶规格
	FROM mes_main.dbo.trace_componnet_lot a
	LEFT JOIN mes_main.dbo.pack_material_lot b ON a.part_nbr=b.part_nbr AND a.lot_nbr=b.lot_nbr
	LEFT JOIN mes_main.dbo.config_mat_attr c ON  b.part_nbr=c.part_nbr AND c.attr_code='Bjiao-type'
	LEFT JOIN mes_level4_iface.dbo.master_supplier s on a.supplier_code = s.supplier_code
	WHERE a.part_type='BGLUE' AND a.serial_nbr='" + serialnum + @"'
	ORDER BY a.wks_visit_date desc
)BJ
ON A.[组件编号]=BJ.[组件编号]
LEFT JOIN 
(
	SELECT top 1 a.serial_nbr 组件编号, s.descriptions 胶厂商,a.lot_nbr 胶批号,b.part_nbr 胶料号,c.attr_value 胶规格
	FROM mes_main.dbo.trace_componnet_lot a
	LEFT JOIN mes_main.dbo.pack_material_lot b ON a.part_nbr=b.part_nbr AND a.lot_nbr=b.lot_nbr
	LEFT JOIN mes_main.dbo.config_mat_attr c ON  b.part_nbr=c.part_nbr AND c.attr_code='GLUE_type'
	LEFT JOIN mes_level4_iface.dbo.master_supplier s on a.supplier_code = s.supplier_code
	WHERE a.part_type='GLUE' AND a.serial_nbr='" + serialnum + @"'
	ORDER BY a.wks_visit_date desc
)GJ
ON A.[组件编号]=GJ.[组件编号]
LEFT JOIN 
(
	SELECT top 1 a.serial_nbr 组件编号, s.descriptions 型材厂商,a.lot_nbr 型材批号,c.attr_value 型材规格
	FROM mes_main.dbo.trace_componnet_lot a
	LEFT JOIN mes_main.dbo.pack_material_lot b ON a.part_nbr=b.part_nbr AND a.lot_nbr=b.lot_nbr
	LEFT JOIN mes_main.dbo.config_mat_attr c ON  b.part_nbr=c.part_nbr AND c.attr_code='frame_length'
	LEFT JOIN mes_level4_iface.dbo.master_supplier s on a.supplier_code = s.supplier_code
	WHERE a.part_type='LFRAME' AND a.serial_nbr='" + serialnum + @"'
	ORDER BY a.wks_visit_date desc
)U
ON A.[组件编号]=U.[组件编号]
LEFT JOIN 
(
	SELECT top 1 a.serial_nbr 组件编号, s.descriptions 短型材厂商,a.lot_nbr 短型材批号,c.attr_value 短型材规格
	FROM mes_main.dbo.trace_componnet_lot a
	LEFT JOIN mes_main.dbo.pack_material_lot b ON a.part_nbr=b.part_nbr AND a.lot_nbr=b.lot_nbr
	LEFT JOIN mes_main.dbo.config_mat_attr c ON  b.part_nbr=c.part_nbr AND c.attr_code='frame_length'
	LEFT JOIN mes_level4_iface.dbo.master_supplier s on a.supplier_code = s.supplier_code
	WHERE a.part_type='SFRAME' AND a.serial_nbr='" + serialnum + @"'
	ORDER BY a.wks_visit_date desc
)U2
ON A.[组件编号]=U2.[组件编号]
LEFT JOIN 
(
	SELECT top 1 a.serial_nbr 组件编号,b.part_nbr 型材胶料号, s.descriptions 型材胶厂商,a.lot_nbr 型材胶批号,c.attr_value 型材胶规格
	FROM mes_main.dbo.trace_componnet_lot a
	LEFT JOIN mes_main.dbo.pack_material_lot b ON a.part_nbr=b.part_nbr AND a.lot_nbr=b.lot_nbr
	LEFT JOIN mes_main.dbo.config_mat_attr c ON  b.part_nbr=c.part_nbr AND c.attr_code='FRAMEGLUE_type'
	LEFT JOIN mes_level4_iface.dbo.master_supplier s on a.supplier_code = s.supplier_code
	WHERE a.part_type='FRAMEGLUE' AND a.serial_nbr='" + serialnum + @"'
	ORDER BY a.wks_visit_date desc
)V
ON A.[组件编号]=V.[组件编号]
LEFT JOIN
(   select * from
	(SELECT  a.serial_nbr 组件编号, CONVERT(varchar(100),a.wks_visit_date, 120) 接线盒拍照时间,
    ROW_NUMBER() OVER (PARTITION BY a.serial_nbr ORDER BY a.wks_visit_date desc) AS rowNum
	FROM mes_level2_iface.dbo.el a
	WHERE a.process_code='JXH' and a.serial_nbr='" + serialnum + @"')kk
     WHere kk.rowNum = 1 
	--ORDER BY a.wks_visit_date DESC
)W
ON A.[组件编号]=W.[组件编号]
LEFT JOIN
(
	SELECT top 1 a.serial_nbr 组件编号,CONVERT(varchar(100),a.wks_visit_date, 120) 后EL测试时间,a.wks_id 后EL机台编号,b.wks_desc 后EL机台名称,a.el_grade 后EL测试结果,wo.nickname 后EL操作人员,c.descriptions 后EL操作班次
	FROM mes_level2_iface.dbo.el a
	LEFT JOIN mes_main.dbo.config_workstation b ON a.wks_id=b.wks_id
	left join [mes_auth].[dbo].[df_user] wo on a.operator=wo.username
	LEFT JOIN mes_main.dbo.df_shift_type c ON wo.shift_code=c.shift_type
	WHERE b.process_code='HEL' and a.serial_nbr='" + serialnum + @"'
	ORDER BY a.wks_visit_date desc
)X
ON A.[组件编号]=X.[组件编号]
--全检
LEFT JOIN 
(
	SELECT  top 1 a.serial_nbr 组件编号,CONVERT(varchar(100),a.wks_visit_date, 120) 全检时间,a.wks_id 全检机台编号,b.wks_desc 全检机台名称,a.operator 全检人员编号,wo.nickname 全检操作人员,c.descriptions 全检操作班次
	FROM mes_main.dbo.trace_workstation_visit a
	LEFT JOIN mes_main.dbo.config_workstation b ON a.wks_id=b.wks_id
	left join [mes_auth].[dbo].[df_user] wo on a.operator=wo.username
	LEFT JOIN mes_main.dbo.df_shift_type c ON a.shift_type=c.shift_type
	WHERE b.process_code='N60' AND a.serial_nbr='" + serialnum + @"'
	ORDER BY a.wks_visit_date desc
)Y
ON A.[组件编号]=Y.[组件编号]
--IV
LEFT JOIN
(
	SELECT top 1 a.serial_nbr 组件编号, 0 标称功率,c.pmax 测试功率,CONVERT(varchar(100),c.wks_visit_date, 120) 测试时间,c.ipm 测试电流,c.wks_id IV机台编号,wk.wks_desc IV机台名称
	FROM mes_main.dbo.assembly_status a
	LEFT JOIN mes_main.dbo.wo_mfg b ON a.workorder=b.workorder
	LEFT JOIN mes_level2_iface.dbo.iv c ON a.serial_nbr=c.serial_nbr
	LEFT JOIN mes_main.dbo.config_workstation wk ON c.wks_id=wk.wks_id
	WHERE a.serial_nbr='" + serialnum + @"'
	ORDER BY c.wks_visit_date desc
	
)Z
ON A.[组件编号]=Z.[组件编号]
LEFT JOIN 
(
	SELECT  top 1 a.serial_nbr 组件编号,b.part_nbr 助焊剂料号, s.descriptions 助焊剂厂商,a.lot_nbr 助焊剂批号,c.attr_value 助焊剂规格
	FROM mes_main.dbo.trace_componnet_lot a
	LEFT JOIN mes_main.dbo.pack_material_lot b ON a.part_nbr=b.part_nbr AND a.lot_nbr=b.lot_nbr
	LEFT JOIN mes_main.dbo.config_mat_attr c ON  b.part_nbr=c.part_nbr AND c.attr_code='Solder_type'
	LEFT JOIN mes_level4_iface.dbo.master_supplier s on a.supplier_code = s.supplier_code
	WHERE a.part_type='Solder'  AND a.serial_nbr='" + serialnum + @"'
)AA
ON A.[组件编号]=AA.[组件编号]
LEFT JOIN 
(
	SELECT top 1 a.serial_nbr 组件编号,b.part_nbr 互联条料号,b.lot_nbr 互联条批号,s.descriptions 互联条厂商,c.attr_value 互联条规格
	FROM mes_main.dbo.trace_componnet_lot a
	LEFT JOIN mes_main.dbo.pack_material_lot b ON a.part_nbr=b.part_nbr AND a.lot_nbr=b.lot_nbr
	LEFT JOIN mes_main.dbo.config_mat_attr c ON  b.part_nbr=c.part_nbr AND c.attr_code='hulian_type'
	LEFT JOIN mes_level4_iface.dbo.master_supplier s on a.supplier_code = s.supplier_code
	WHERE a.part_type='HULIAN'  AND a.serial_nbr='" + serialnum + @"'
	ORDER BY a.wks_visit_date desc
)AB
ON A.[组件编号]=AB.[组件编号]
LEFT JOIN 
(
	SELECT top 1 a.serial_nbr 组件编号,b.part_nbr 背板料号, s.descriptions 背板厂商,c.attr_value 背板规格,a.lot_nbr 背板批号
	FROM mes_main.dbo.trace_componnet_lot a
	LEFT JOIN mes_main.dbo.pack_material_lot b ON a.part_nbr=b.part_nbr AND a.lot_nbr=b.lot_nbr
	LEFT JOIN mes_main.dbo.config_mat_attr c ON  b.part_nbr=c.part_nbr AND c.attr_code='bks_length'
	LEFT JOIN mes_level4_iface.dbo.master_supplier s on a.supplier_code = s.supplier_code
	WHERE a.part_type='BKSHEET'  AND a.serial_nbr='" + serialnum + @"'
	ORDER BY a.wks_visit_date desc
)AC
ON A.[组件编号]=AC.[组件编号]
LEFT JOIN 
(
	SELECT top 1 a.serial_nbr 组件编号,b.part_nbr 隔离条料号, s.descriptions 隔离条厂商,c.attr_value 隔离条规格,a.lot_nbr 隔离条批号
	FROM mes_main.dbo.trace_componnet_lot a
	LEFT JOIN mes_main.dbo.pack_material_lot b ON a.part_nbr=b.part_nbr AND a.lot_nbr=b.lot_nbr
	LEFT JOIN mes_main.dbo.config_mat_attr c ON  b.part_nbr=c.part_nbr AND c.attr_code='IsolatingBar_type'
	LEFT JOIN mes_level4_iface.dbo.master_supplier s on a.supplier_code = s.supplier_code
	WHERE a.part_type='IsolatingBar'  AND a.serial_nbr='" + serialnum + @"'
	ORDER BY a.wks_visit_date desc
)GLT
ON A.[组件编号]=GLT.[组件编号]
LEFT JOIN 
(
	SELECT top 1 a.serial_nbr 组件编号,b.part_nbr 玻璃背板料号, s.descriptions 玻璃背板厂商,c.attr_value 玻璃背板规格,a.lot_nbr 玻璃背板批号
	FROM mes_main.dbo.trace_componnet_lot a
	LEFT JOIN mes_main.dbo.pack_material_lot b ON a.part_nbr=b.part_nbr AND a.lot_nbr=b.lot_nbr
	LEFT JOIN mes_main.dbo.config_mat_attr c ON  b.part_nbr=c.part_nbr AND c.attr_code='glass_size'
	LEFT JOIN mes_level4_iface.dbo.master_supplier s on a.supplier_code = s.supplier_code
	WHERE a.part_type='GLASS2'  AND a.serial_nbr='" + serialnum + @"'
	ORDER BY a.wks_visit_date desc
)GL2
ON A.[组件编号]=GL2.[组件编号]

LEFT JOIN (
	SELECT top 1 a.serial_nbr 组件编号,a.operator 包装人员编号,wo.nickname 包装操作人员,c.descriptions 包装操作班次,b.wks_id 包装机台编号,b.wks_desc 包装机台名称,CONVERT(varchar(100),a.wks_visit_date, 120) 包装操作时间
	FROM mes_main.dbo.trace_workstation_visit a
	LEFT JOIN mes_main.dbo.config_workstation b ON a.wks_id=b.wks_id
	left join [mes_auth].[dbo].[df_user] wo on a.operator=wo.username
	LEFT JOIN mes_main.dbo.df_shift_type c ON a.shift_type=c.shift_type
	WHERE (b.process_code IN ('P100','P101'))  AND a.serial_nbr='" + serialnum + @"' ORDER BY a.wks_visit_date desc
)AD
ON A.[组件编号]=AD.[组件编号]
LEFT JOIN (
	SELECT top 1 ss.*,
	len(ss.叠反不良片位)-len(replace(ss.叠反不良片位,',',''))+1  as 叠反换片数量
	 from(
			SELECT DISTINCT a.serial_nbr 组件编号,a.operator 叠反人员编号,wo.nickname 叠反操作人员,
				b.wks_id 叠反机台编号,b.wks_desc 叠反机台名称, CONVERT(varchar(100),a.create_date, 120) 叠反操作时间,
				STUFF((select ',' + dd.defect_position from mes_main.dbo.defects dd where dd.UniqueId = a.UniqueId for xml path('')), 1, 1, '') AS 叠反不良片位
				FROM mes_main.dbo.qc_visit a
				LEFT JOIN mes_main.dbo.config_workstation b ON a.wks_id=b.wks_id
				left join mes_auth.dbo.df_user wo on a.operator=wo.username
				inner join ( --可能存在visit_type='M'的qc但并不是叠返所以inner join 
				SELECT DISTINCT  def.serial_nbr,def.defect_position ,def.UniqueId
					from mes_main.dbo.defects def
					left join [mes_main].[dbo].config_workstation w on w.wks_id=def.wks_id
					where w.process_code='QEL' AND def.process_code = 'MENDED'  and def.serial_nbr='" + serialnum + @"'
				) dd on dd.UniqueId = a.UniqueId
				WHERE a.visit_type='M' AND a.changeNumber is not null  AND a.serial_nbr='" + serialnum + @"' 
		) ss
) DF on DF.组件编号 = A.组件编号
where 1=1 and A.[组件编号]='" + serialnum + "'";
        }

    }
}
