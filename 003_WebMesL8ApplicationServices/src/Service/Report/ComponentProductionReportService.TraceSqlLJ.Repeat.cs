/*
 * Builds the text of one SQL Server query that gathers a single traceability row for one serial
 * number. The row holds work order and grade data, the latest visit at each process station, the
 * most recent lot of each traced material, EL and IV test results, defect lists and batch-hold
 * details. The code only returns a string and touches no database, so the caller must run it and
 * read the columns by their aliases. The serial number is the only input; it is escaped once and
 * then spliced into every subquery.
 */
using System;
using System.Linq;
using WebMes_L8.Application.Services.IService.IReport;

namespace WebMes_L8.Application.Services.Service.Report
{
    public partial class ComponentProductionReportService: IComponentProductionReportService
    {

    /// <summary>
    /// Returns the complete query text for one serial number. Each LEFT JOIN subquery uses "top 1
    /// ... ORDER BY wks_visit_date desc" (W uses ROW_NUMBER with rowNum = 1 instead) to keep only
    /// the newest row for one station process_code or material part_type. A station or material
    /// with no data leaves its columns NULL and does not drop the row. The outer SELECT names
    /// columns by the aliases set inside the subqueries, so renaming an alias in one place means
    /// renaming it in the other.
    /// </summary>
    public static string QuerySqlLJ(string serialnum)
    {
      // Doubles each single quote so the value stays inside the quoted SQL literals it is spliced
      // into. For example, AB'C becomes AB''C, which SQL Server reads back as AB'C. Because every
      // later use reads this same variable, escaping once here covers all of them. A null argument
      // passes through the null-conditional operator without throwing.
      serialnum = serialnum?.Replace("'", "''");
      // Every fragment ends in \r\n, and this matters for lines starting with "--": a SQL line
      // comment runs to the end of its physical line, so dropping a line break would comment out
      // the next fragment too. The defect columns use FOR XML PATH('') to join matches as "[x];".
      // Two defects P and Q give "[P];[Q];", and with no match the result is NULL.
      // STUFF(...,1,0,'') inserts nothing. In DF, the swap count is the comma count plus one: for
      // "3,7,12", 6 - 4 + 1 = 3. The current-station CASE checks pallet_nbr first, then the
      // largest last two characters of process_code. Dates use CONVERT style 120, which gives text
      // such as yyyy-mm-dd hh:mi:ss.
      return
      "SELECT A.[组件编号],A.当前站点,A.[车间编号],A.[工单类型],A.[工单号],A.[客户名称],A.当前状态,A.产品类型,A.外观等级,A.EL等级,A.最终等级,A.产品规格,A.虚拟ID,\r\n" +
"C.[片源批号],C.[片源厂商],E.[电池规格],C.[分选操作人员],A.[片源用量],B.[单片功率], H.[电池种类],I.[电池片效率],C.片源颜色,\r\n" +
"G.[焊接时间],G.[焊接机台编号],G.[焊接机台名称], G.[焊接操作人员],G.[焊接操作班次],G.焊接人员编号,\r\n" +
"AA.[助焊剂厂商],AA.[助焊剂批号],AA.助焊剂规格,AA.助焊剂料号,\r\n" +
"AB.[互联条厂商],AB.[互联条规格],AB.互联条批号,\r\n" +
"J.[叠层时间],J.[叠层机台编号],J.叠层机台名称,J.叠层人员编号,J.[叠层操作人员],J.[叠层操作班次],\r\n" +
"DF.叠反操作人员,DF.叠反操作时间,DF.叠反换片数量,DF.叠反不良片位,\r\n" +
"K.[高透EVA规格],K.[高透EVA批号],K.高透EVA厂商,\r\n" +
"KK.[POE规格],KK.[POE批号],KK.POE厂商,\r\n" +
"L.[玻璃厂商],L.[玻璃规格],L.[玻璃批号],\r\n" +
"GL2.[玻璃背板料号],GL2.[玻璃背板厂商],GL2.[玻璃背板规格],GL2.[玻璃背板批号],\r\n" +
"M.[汇流条厂商],M.[汇流条规格],M.[汇流条批号],\r\n" +
"N.[EVA厂商],N.[普通EVA规格],N.[普通EVA批号],\r\n" +
"N3.[白膜EVA厂商],N3.[白膜EVA料号],N3.[白膜EVA规格],N3.[白膜EVA批号],\r\n" +
"AC.[背板厂商],AC.[背板规格],AC.[背板批号],\r\n" +
"GLT.[隔离条料号],GLT.[隔离条厂商],GLT.[隔离条规格],GLT.[隔离条批号],\r\n" +
"O.[前EL测试时间] as 前EL测试时间,O.[前EL机台编号] as 前EL机台编号,O.[前EL测试结果] as 前EL测试结果,O.[前EL机台名称] as 前EL机台名称,O.[前EL操作人员] as 前EL操作人员,\r\n" +
"--MEL.[中EL测试时间],MEL.[中EL机台编号],MEL.[中EL测试结果],MEL.[中EL机台名称],MEL.[中EL操作人员],\r\n" +
"P.[层压时间],P.层压机台名称,P.[层压机台编号],p.层压人员编号,P.[层压操作人员],P.[层压操作班次],\r\n" +
"Q.[层压后检验时间],Q.层压后检验人员编号,Q.[层压后检验操作人员],Q.[层压后检验操作班次],Q.层压后检验机台编号,Q.层压后检验机台名称,Q.层压后检验测试结果,\r\n" +
"R.[装框时间],R.装框机台名称,R.[装框机台编号],R.装框人员编号,R.[装框操作人员],R.[装框操作班次],\r\n" +
"QX.清洗时间,QX.清洗机台编号,QX.清洗操作人员,QX.清洗操作班次,\r\n" +
"S.[线盒厂商],S.[线盒规格],S.[线盒批号],T.[线盒胶厂商],T.[线盒胶批号],\r\n" +
"ABJ.AB胶厂商,ABJ.AB胶批号,ABJ.AB胶规格,\r\n" +
"AJ.A胶厂商,AJ.A胶批号,AJ.A胶规格,\r\n" +
"BJ.B胶厂商,BJ.B胶批号,BJ.B胶规格,\r\n" +
"GJ.胶厂商,GJ.胶批号,GJ.胶料号,GJ.胶规格,\r\n" +
"W.[接线盒拍照时间],U.[型材厂商],U.[型材规格],U.[型材批号],V.[型材胶厂商],V.[型材胶批号],V.[型材胶规格],U2.[短型材厂商],U2.[短型材规格],U2.[短型材批号],\r\n" +
"Z.[IV机台编号],Z.IV机台名称,Z.[测试功率],Z.[标称功率],Z.[测试时间],Z.[测试电流],\r\n" +
"X.[后EL测试时间],X.后EL机台名称,X.[后EL机台编号],X.[后EL测试结果],X.[后EL操作人员],\r\n" +
"CYHEL.[层压后EL测试时间],CYHEL.[层压后EL机台编号],CYHEL.[层压后EL机台名称],CYHEL.[层压后EL操作人员],CYHEL.[层压后EL测试结果],CYHEL.[层压后EL操作班次],\r\n" +
"Y.[全检时间],Y.全检机台名称,Y.[全检机台编号],Y.全检人员编号,Y.[全检操作人员],\r\n" +
"A.pallet_nbr 托盘号,A.wks_desc 包装机台编号,A.pack_date 包装时间,AD.包装操作人员,\r\n" +

"--(select att.attr_valuecode as name from mes_main.[dbo].config_mat_cell_attr att\r\n" +
"--left join  mes_level4_iface.[dbo].df_part_attr a on part_type='CELL' and a.attr_code=att.attr_code\r\n" +
"--where lot_nbr=C.片源批号 and part_nbr=C.part_nbr and a.attr_name='电池效率') as '电池效率',\r\n" +
"--(select att.attr_valuecode as name from mes_main.[dbo].config_mat_cell_attr att\r\n" +
"--left join  mes_level4_iface.[dbo].df_part_attr a on part_type='CELL' and a.attr_code=att.attr_code\r\n" +
"--where lot_nbr=C.片源批号 and part_nbr=C.part_nbr and a.attr_name='电池颜色') as '片源颜色',\r\n" +
"-- HEL 不良\r\n" +
"(SELECT STUFF((SELECT  '[' + a.defect_type_desc + '];' \r\n" +
"FROM(select  def.defect_position,t.defect_type_desc from [mes_main].[dbo].defects def\r\n" +
"\tleft join [mes_main].[dbo].config_defect_type t on t.defect_type_id=def.defect_type_id\r\n" +
"\tleft join [mes_main].[dbo].config_workstation w on w.wks_id=def.wks_id\r\n" +
"\t where t.defect_type_id is not null and  serial_nbr='" + serialnum + "' and w.process_code='HEL') a  FOR  XML PATH('')  ), 1,0, '')) AS 'HEL不良项',\r\n" +
"\t(SELECT STUFF((SELECT  '[' + a.defect_position + '];' \r\n" +
"FROM(select  def.defect_position,t.defect_type_desc from [mes_main].[dbo].defects def\r\n" +
"\tleft join [mes_main].[dbo].config_defect_type t on t.defect_type_id=def.defect_type_id\r\n" +
"\tleft join [mes_main].[dbo].config_workstation w on w.wks_id=def.wks_id\r\n" +
"\t where t.defect_type_id is not null and  serial_nbr= '" + serialnum + "' and w.process_code='HEL') a  FOR  XML PATH('')  ), 1,0, '')) AS 'HEL不良位置',\r\n" +


"-- CYHEL 不良\r\n" +
"(SELECT STUFF((SELECT  '[' + a.defect_type_desc + '];' \r\n" +
"FROM(select  def.defect_position,t.defect_type_desc from [mes_main].[dbo].defects def\r\n" +
"\tleft join [mes_main].[dbo].config_defect_type t on t.defect_type_id=def.defect_type_id\r\n" +
"\tleft join [mes_main].[dbo].config_workstation w on w.wks_id=def.wks_id\r\n" +
"\t where t.defect_type_id is not null and  serial_nbr='" + serialnum + "' and w.process_code='CYHEL') a  FOR  XML PATH('')  ), 1,0, '')) AS 'CYHEL不良项',\r\n" +
"\t(SELECT STUFF((SELECT  '[' + a.defect_position + '];' \r\n" +
"FROM(select  def.defect_position,t.defect_type_desc from [mes_main].[dbo].defects def\r\n" +
"\tleft join [mes_main].[dbo].config_defect_type t on t.defect_type_id=def.defect_type_id\r\n" +
"\tleft join [mes_main].[dbo].config_workstation w on w.wks_id=def.wks_id\r\n" +
"\t where t.defect_type_id is not null and  serial_nbr= '" + serialnum + "' and w.process_code='CYHEL') a  FOR  XML PATH('')  ), 1,0, '')) AS 'CYHEL不良位置',\r\n" +


"--QEL 不良\r\n" +
"(SELECT STUFF((SELECT  '[' + a.defect_type_desc + '];' \r\n" +
"FROM(select  def.defect_position,t.defect_type_desc from [mes_main].[dbo].defects def\r\n" +
"\tleft join [mes_main].[dbo].config_defect_type t on t.defect_type_id=def.defect_type_id\r\n" +
"\tleft join [mes_main].[dbo].config_workstation w on w.wks_id=def.wks_id\r\n" +
"\t where t.defect_type_id is not null and  serial_nbr='" + serialnum + "' and w.process_code = 'QEL' ) a  FOR  XML PATH('')  ), 1,0, '')) AS 'MEL不良项',\r\n" +
"\t(SELECT STUFF((SELECT  '[' + a.defect_position + '];' \r\n" +
"FROM(select  def.defect_position,t.defect_type_desc from [mes_main].[dbo].defects def\r\n" +
"\tleft join [mes_main].[dbo].config_defect_type t on t.defect_type_id=def.defect_type_id\r\n" +
"\tleft join [mes_main].[dbo].config_workstation w on w.wks_id=def.wks_id\r\n" +
"\t where t.defect_type_id is not null and  serial_nbr='" + serialnum + "' and  w.process_code = 'QEL' ) a  FOR  XML PATH('')  ), 1,0, '')) AS 'MEL不良位置',\r\n" +
"\t--QEL 不良\r\n" +
"--(SELECT STUFF((SELECT  '[' + a.defect_type_desc + '];' \r\n" +
"--FROM(select  def.defect_position,t.defect_type_desc from [mes_main].[dbo].defects def\r\n" +
"--\tleft join [mes_main].[dbo].config_defect_type t on t.defect_type_id=def.defect_type_id\r\n" +
"--\tleft join [mes_main].[dbo].config_workstation w on w.wks_id=def.wks_id\r\n" +
"--\t where t.defect_type_id is not null and  serial_nbr='" + serialnum + "' and w.process_code = 'MEL' ) a  FOR  XML PATH('')  ), 1,0, '')) AS 'MEL不良项',\r\n" +
"--\t(SELECT STUFF((SELECT  '[' + a.defect_position + '];' \r\n" +
"--FROM(select  def.defect_position,t.defect_type_desc from [mes_main].[dbo].defects def\r\n" +
"--\tleft join [mes_main].[dbo].config_defect_type t on t.defect_type_id=def.defect_type_id \r\n" +
"--\tleft join [mes_main].[dbo].config_workstation w on w.wks_id=def.wks_id\r\n" +
"--\twhere t.defect_type_id is not null and  serial_nbr='" + serialnum + "' and  w.process_code = 'MEL' ) a  FOR  XML PATH('')  ), 1,0, '')) AS 'MEL不良位置',\r\n" +
"--层压后检验不良\r\n" +
"(SELECT STUFF((SELECT  '[' + a.defect_type_desc + '];' \r\n" +
"FROM(select  def.defect_position,t.defect_type_desc from [mes_main].[dbo].defects def\r\n" +
"\tleft join [mes_main].[dbo].config_defect_type t on t.defect_type_id=def.defect_type_id where t.defect_type_id is not null and  serial_nbr='" + serialnum + "' and def.process_code = 'N40' ) a  FOR  XML PATH('')  ), 1,0, '')) AS '层压后检验不良项',\r\n" +
"\t(SELECT STUFF((SELECT  '[' + a.defect_position + '];' \r\n" +
"FROM(select  def.defect_position,t.defect_type_desc from [mes_main].[dbo].defects def\r\n" +
"\tleft join [mes_main].[dbo].config_defect_type t on t.defect_type_id=def.defect_type_id where t.defect_type_id is not null and  serial_nbr='" + serialnum + "' and  def.process_code = 'N40' ) a  FOR  XML PATH('')  ), 1,0, '')) AS '层压后检验不良位置',\r\n" +
"--全检\r\n" +
"(SELECT STUFF((SELECT  '[' + a.defect_type_desc + '];' \r\n" +
"FROM(select  def.defect_position,t.defect_type_desc from [mes_main].[dbo].defects def\r\n" +
"\tleft join [mes_main].[dbo].config_defect_type t on t.defect_type_id=def.defect_type_id where t.defect_type_id is not null and  serial_nbr='" + serialnum + "' and def.process_code = 'N60' ) a  FOR  XML PATH('')  ), 1,0, '')) AS '全检不良项',\r\n" +
"\t(SELECT STUFF((SELECT  '[' + a.defect_position + '];' \r\n" +
"FROM(select  def.defect_position,t.defect_type_desc from [mes_main].[dbo].defects def\r\n" +
"\tleft join [mes_main].[dbo].config_defect_type t on t.defect_type_id=def.defect_type_id where t.defect_type_id is not null and  serial_nbr='" + serialnum + "' and  def.process_code = 'N60' ) a  FOR  XML PATH('')  ), 1,0, '')) AS '全检不良位置',\r\n" +
"--批次扣留\r\n" +
"(SELECT STUFF((SELECT  '[' + a.remark + '];' \r\n" +
"FROM(select  def.remark from [mes_main].[dbo].defects def where  serial_nbr='" + serialnum + "' and def.process_code = 'BatchHold' ) a  FOR  XML PATH('')  ), 1,0, '')) AS '批次扣留备注',\r\n" +

"(select  top 1 create_date from [mes_main].[dbo].defects def where serial_nbr='" + serialnum + "' and def.process_code = 'BatchHold' order by create_date desc ) AS '批次扣留时间',\r\n" +
"(select  top 1 operator from [mes_main].[dbo].defects def where serial_nbr='" + serialnum + "' and def.process_code = 'BatchHold' order by create_date desc) AS '批次扣留操作人',\r\n" +
"F.片源规格\r\n" +
"FROM\r\n" +
"(\r\n" +
" SELECT \r\n" +
"case\r\n" +
"when a.pallet_nbr IS not null then '包装'\r\n" +
"when max(right(a.process_code,2)) = '10' then '焊接'\r\n" +
"when max(right(a.process_code,2)) = '15' then '叠层'\r\n" +
"when max(right(a.process_code,2)) = '30' then '层压'\r\n" +
"when max(right(a.process_code,2)) = '40' then '层压后检验'\r\n" +
"when max(right(a.process_code,2)) = '45' then '装框'\r\n" +
"when max(right(a.process_code,2)) = '50' then '清洗'\r\n" +
"when max(right(a.process_code,2)) = '55' then 'FQC'\r\n" +
"when max(right(a.process_code,2)) = '60' then '全检'\r\n" +
"end 当前站点,\r\n" +
"a.serial_nbr 组件编号,c.descriptions 车间编号,a.workorder 工单号,cu.cust_desc 客户名称,d.descriptions 工单类型,bom.serial_requirement 片源用量,f.descriptions 当前状态,a.vid 虚拟ID,\r\n" +
" a.product_code 产品类型, a.exterior_grade 外观等级,a.el_grade EL等级,a.final_grade 最终等级,e.[mod_spec_desc] 产品规格,wks.wks_desc,CONVERT(varchar(100),a.pack_date, 120) pack_date,a.pallet_nbr\r\n" +
" FROM mes_main.dbo.assembly_status a\r\n" +
" LEFT JOIN mes_main.dbo.wo_mfg b \r\n" +
"ON a.workorder=b.workorder\r\n" +
" left join [mes_main].[dbo].[config_bom] bom \r\n" +
"on b.product_code =bom.product_code and bom.part_type='CELL'\r\n" +
"left join [mes_level4_iface].[dbo].[customers] cu \r\n" +
"on cu.cust_id=b.customer\r\n" +
" LEFT JOIN mes_main.dbo.df_areas c \r\n" +
"ON b.area_code=c.area_code\r\n" +
" LEFT JOIN mes_main.dbo.df_wo_type d \r\n" +
"ON b.workorder_type=d.workorder_type\r\n" +
"left join [mes_main].[dbo].[config_products] e \r\n" +
"on a.product_code = e.product_code\r\n" +
"left join [mes_main].[dbo].[df_serial_status] f \r\n" +
"on a.serial_status = f.serial_status\r\n" +
"left join mes_main.dbo.pack_pallets p \r\n" +
"on p.pallet_nbr = a.pallet_nbr\r\n" +
"left join mes_main.dbo.config_workstation wks \r\n" +
"on p.wks_id = wks.wks_id\r\n" +
"group by a.pallet_nbr,a.serial_nbr,c.descriptions,a.workorder,cu.cust_desc,b.customer,d.descriptions,bom.serial_requirement,f.descriptions,\r\n" +
" a.product_code, a.exterior_grade,a.el_grade,a.final_grade,e.[mod_spec_desc],p.pallet_nbr,wks.wks_desc,a.pack_date,a.vid\r\n" +
" )A\r\n" +
"LEFT JOIN\r\n" +
"(\r\n" +
"\tSELECT top 1 a.serial_nbr 组件编号,b.lot_nbr 片源批号,s.descriptions 片源厂商,c.attr_value 片源颜色,b.operator 分选人员编号,wo.nickname 分选操作人员,a.part_nbr \r\n" +
"\tFROM mes_main.dbo.trace_componnet_lot a\r\n" +
"\tLEFT JOIN mes_main.dbo.pack_material_lot b ON a.part_nbr=b.part_nbr AND a.lot_nbr=b.lot_nbr\r\n" +
"\tleft join [mes_auth].[dbo].[df_user] wo on wo.username=b.operator\r\n" +
"\tLEFT JOIN [mes_main].[dbo].[config_mat_cell_attr] c ON  b.lot_nbr=c.lot_nbr AND c.attr_code='cell_color'\r\n" +
"\tLEFT JOIN mes_level4_iface.dbo.master_supplier s on a.supplier_code = s.supplier_code\r\n" +
"\tWHERE a.part_type='CELL' AND a.serial_nbr='" + serialnum + "'\r\n" +
"\tORDER BY a.wks_visit_date desc\r\n" +
")C\r\n" +
"ON A.[组件编号]=C.[组件编号]\r\n" +
"LEFT JOIN\r\n" +
"(\r\n" +
"\tSELECT top 1 a.serial_nbr 组件编号,c.attr_value 电池规格\r\n" +
"\tFROM mes_main.dbo.trace_componnet_lot a\r\n" +
"\tLEFT JOIN mes_main.dbo.pack_material_lot b ON a.part_nbr=b.part_nbr AND a.lot_nbr=b.lot_nbr\r\n" +
"\tLEFT JOIN [mes_main].[dbo].[config_mat_cell_attr]  c ON  b.lot_nbr=c.lot_nbr AND c.attr_code='cell_size'\r\n" +
"\tWHERE a.part_type='CELL' AND a.serial_nbr='" + serialnum + "'\r\n" +
"\tORDER BY a.wks_visit_date desc\r\n" +
")E\r\n" +
"ON A.[组件编号]=E.[组件编号]\r\n" +
"LEFT JOIN\r\n" +
"(\r\n" +
"\tSELECT top 1 a.serial_nbr 组件编号, c.attr_value 片源规格\r\n" +
"\tFROM mes_main.dbo.trace_componnet_lot a\r\n" +
"\tLEFT JOIN mes_main.dbo.pack_material_lot b ON a.part_nbr=b.part_nbr AND a.lot_nbr=b.lot_nbr\r\n" +
"\tLEFT JOIN mes_main.dbo.config_mat_attr c ON  b.part_nbr=c.part_nbr AND c.attr_code='cell_busbar'\r\n" +
"\tWHERE a.part_type='CELL' AND a.serial_nbr='" + serialnum + "'\r\n" +
"\tORDER BY a.wks_visit_date desc\r\n" +
")F\r\n" +
"ON A.[组件编号]=F.[组件编号]\r\n" +
"LEFT JOIN\r\n" +
"(\r\n" +
"\tSELECT top 1 a.serial_nbr 组件编号, c.attr_value 单片功率\r\n" +
"\tFROM mes_main.dbo.trace_componnet_lot a\r\n" +
"\tLEFT JOIN mes_main.dbo.pack_material_lot b ON a.part_nbr=b.part_nbr AND a.lot_nbr=b.lot_nbr\r\n" +
"\tLEFT JOIN [mes_main].[dbo].[config_mat_cell_attr]  c ON  b.lot_nbr=c.lot_nbr AND c.attr_code='cell_uop'\r\n" +
"\tWHERE a.part_type='CELL' AND a.serial_nbr='" + serialnum + "'\r\n" +
"\tORDER BY a.wks_visit_date desc\r\n" +
")B\r\n" +
"ON A.[组件编号]=B.[组件编号]\r\n" +
"LEFT JOIN\r\n" +
"(\r\n" +
"\t--晶体结构\r\n" +
"\tSELECT top 1 a.serial_nbr 组件编号, c.attr_value 电池种类\r\n" +
"\tFROM mes_main.dbo.trace_componnet_lot a\r\n" +
"\tLEFT JOIN mes_main.dbo.pack_material_lot b ON a.part_nbr=b.part_nbr AND a.lot_nbr=b.lot_nbr\r\n" +
"\tLEFT JOIN mes_main.dbo.config_mat_attr c ON  b.part_nbr=c.part_nbr AND c.attr_code='crys_type'\r\n" +
"\tWHERE a.part_type='CELL' AND a.serial_nbr='" + serialnum + "'\r\n" +
"\tORDER BY a.wks_visit_date desc\r\n" +
")H\r\n" +
"ON A.[组件编号]=H.[组件编号]\r\n" +
"LEFT JOIN\r\n" +
"(\r\n" +
"\tSELECT top 1 a.serial_nbr 组件编号, c.attr_value 电池片效率\r\n" +
"\tFROM mes_main.dbo.trace_componnet_lot a\r\n" +
"\tLEFT JOIN mes_main.dbo.pack_material_lot b ON a.part_nbr=b.part_nbr AND a.lot_nbr=b.lot_nbr\r\n" +
"\tLEFT JOIN [mes_main].[dbo].[config_mat_cell_attr]  c ON  b.lot_nbr=c.lot_nbr AND c.attr_code='cell_eff'\r\n" +
"\tWHERE a.part_type='CELL' AND a.serial_nbr='" + serialnum + "'\r\n" +
"\tORDER BY a.wks_visit_date desc\r\n" +
")I\r\n" +
"ON A.[组件编号]=I.[组件编号]\r\n" +
"--焊接站点\r\n" +
"LEFT JOIN\r\n" +
"(\r\n" +
"\tSELECT top 1 a.serial_nbr 组件编号,CONVERT(varchar(100),a.wks_visit_date, 120) 焊接时间,b.wks_id 焊接机台编号,b.wks_desc 焊接机台名称,a.operator 焊接人员编号,wo.nickname 焊接操作人员,c.descriptions 焊接操作班次\r\n" +
"\tFROM mes_main.dbo.trace_workstation_visit a\r\n" +
"\tleft join [mes_auth].[dbo].[df_user] wo on a.operator=wo.username\r\n" +
"\tleft join mes_main.dbo.assembly_status ass on ass.serial_nbr=a.serial_nbr\r\n" +
"\tleft join [mes_main].[dbo].[wo_mfg] wof on wof.workorder=ass.workorder\r\n" +
"\tLEFT JOIN mes_main.dbo.config_workstation b ON a.wks_id=b.wks_id\r\n" +
"\tLEFT JOIN mes_main.dbo.df_shift_type c ON a.shift_type=c.shift_type\r\n" +
"\tWHERE  b.process_code='M10' AND a.serial_nbr='" + serialnum + "'\r\n" +
"\tORDER BY a.wks_visit_date desc\r\n" +
")G\r\n" +
"ON A.[组件编号]=G.[组件编号]\r\n" +
"--叠层站点\r\n" +
"LEFT JOIN \r\n" +
"(\r\n" +
"\tSELECT top 1 a.serial_nbr 组件编号,CONVERT(varchar(100),a.wks_visit_date, 120) 叠层时间,b.wks_id 叠层机台编号,b.wks_desc 叠层机台名称,a.operator 叠层人员编号,wo.nickname 叠层操作人员,c.descriptions 叠层操作班次\r\n" +
"\tFROM mes_main.dbo.trace_workstation_visit a\r\n" +
"\tleft join [mes_auth].[dbo].[df_user] wo on a.operator=wo.username\r\n" +
"\tLEFT JOIN mes_main.dbo.config_workstation b ON a.wks_id=b.wks_id\r\n" +
"\tLEFT JOIN mes_main.dbo.df_shift_type c ON a.shift_type=c.shift_type\r\n" +
"\tWHERE b.process_code='M15' AND a.serial_nbr='" + serialnum + "'\r\n" +
"\tORDER BY a.wks_visit_date desc\r\n" +
")J\r\n" +
"ON A.[组件编号]=J.[组件编号]\r\n" +
"LEFT JOIN \r\n" +
"(\r\n" +
"\tSELECT top 1 a.serial_nbr 组件编号,b.part_nbr 高透EVA料号,s.descriptions 高透EVA厂商, c.attr_value 高透EVA规格,a.lot_nbr 高透EVA批号\r\n" +
"\tFROM mes_main.dbo.trace_componnet_lot a\r\n" +
"\tLEFT JOIN mes_main.dbo.pack_material_lot b ON a.part_nbr=b.part_nbr AND a.lot_nbr=b.lot_nbr\r\n" +
"\tLEFT JOIN mes_main.dbo.config_mat_attr c ON  b.part_nbr=c.part_nbr AND c.attr_code='eva_length'\r\n" +
"\tLEFT JOIN mes_level4_iface.dbo.master_supplier s on a.supplier_code = s.supplier_code\r\n" +
"\tWHERE a.part_type='EVA5' AND a.serial_nbr='" + serialnum + "'\r\n" +
"\tORDER BY a.wks_visit_date desc\r\n" +
")K\r\n" +
"ON A.[组件编号]=K.[组件编号]\r\n" +
"LEFT JOIN \r\n" +
"(\r\n" +
"\tSELECT top 1 a.serial_nbr 组件编号,b.part_nbr POE料号,s.descriptions POE厂商, c.attr_value POE规格,a.lot_nbr POE批号\r\n" +
"\tFROM mes_main.dbo.trace_componnet_lot a\r\n" +
"\tLEFT JOIN mes_main.dbo.pack_material_lot b ON a.part_nbr=b.part_nbr AND a.lot_nbr=b.lot_nbr\r\n" +
"\tLEFT JOIN mes_main.dbo.config_mat_attr c ON  b.part_nbr=c.part_nbr AND c.attr_code='eva_length'\r\n" +
"\tLEFT JOIN mes_level4_iface.dbo.master_supplier s on a.supplier_code = s.supplier_code\r\n" +
"\tWHERE a.part_type='EVA2' AND a.serial_nbr='" + serialnum + "'\r\n" +
"\tORDER BY a.wks_visit_date desc\r\n" +
")KK\r\n" +
"ON A.[组件编号]=KK.[组件编号]\r\n" +
"LEFT JOIN \r\n" +
"(\r\n" +
"\tSELECT top 1 a.serial_nbr 组件编号, b.part_nbr 玻璃料号,s.descriptions 玻璃厂商,c.attr_value 玻璃规格,a.lot_nbr 玻璃批号\r\n" +
"\tFROM mes_main.dbo.trace_componnet_lot a\r\n" +
"\tLEFT JOIN mes_main.dbo.pack_material_lot b ON a.part_nbr=b.part_nbr AND a.lot_nbr=b.lot_nbr\r\n" +
"\tLEFT JOIN mes_main.dbo.config_mat_attr c ON  b.part_nbr=c.part_nbr AND c.attr_code='glass_size'\r\n" +
"\tLEFT JOIN mes_level4_iface.dbo.master_supplier s on a.supplier_code = s.supplier_code\r\n" +
"\tWHERE a.part_type='GLASS1' AND a.serial_nbr='" + serialnum + "'\r\n" +
"\tORDER BY a.wks_visit_date desc\r\n" +
")L\r\n" +
"ON A.[组件编号]=L.[组件编号]\r\n" +
"LEFT JOIN \r\n" +
"(\r\n" +
"\tSELECT top 1 a.serial_nbr 组件编号, b.part_nbr 正面玻璃料号,s.descriptions 正面玻璃厂商,c.attr_value 正面玻璃规格,a.lot_nbr 正面玻璃批号\r\n" +
"\tFROM mes_main.dbo.trace_componnet_lot a\r\n" +
"\tLEFT JOIN mes_main.dbo.pack_material_lot b ON a.part_nbr=b.part_nbr AND a.lot_nbr=b.lot_nbr\r\n" +
"\tLEFT JOIN mes_main.dbo.config_mat_attr c ON  b.part_nbr=c.part_nbr AND c.attr_code='glass_size'\r\n" +
"\tLEFT JOIN mes_level4_iface.dbo.master_supplier s on a.supplier_code = s.supplier_code\r\n" +
"\tWHERE a.part_type='GLASS1' AND a.serial_nbr='" + serialnum + "'\r\n" +
"\tORDER BY a.wks_visit_date desc\r\n" +
")ZM\r\n" +
"ON A.[组件编号]=ZM.[组件编号]\r\n" +
"LEFT JOIN \r\n" +
"(\r\n" +
"\tSELECT top 1 a.serial_nbr 组件编号, b.part_nbr 汇流条料号,s.descriptions 汇流条厂商,c.attr_value 汇流条规格,a.lot_nbr 汇流条批号\r\n" +
"\tFROM mes_main.dbo.trace_componnet_lot a\r\n" +
"\tLEFT JOIN mes_main.dbo.pack_material_lot b ON a.part_nbr=b.part_nbr AND a.lot_nbr=b.lot_nbr\r\n" +
"\tLEFT JOIN mes_main.dbo.config_mat_attr c ON  b.part_nbr=c.part_nbr AND c.attr_code='huiliu_type'\r\n" +
"\tLEFT JOIN mes_level4_iface.dbo.master_supplier s on a.supplier_code = s.supplier_code\r\n" +
"\tWHERE a.part_type='HUILIU' AND a.serial_nbr='" + serialnum + "'\r\n" +
"\tORDER BY a.wks_visit_date desc\r\n" +
")M\r\n" +
"ON A.[组件编号]=M.[组件编号]\r\n" +
"LEFT JOIN \r\n" +
"(\r\n" +
"\tSELECT top 1 a.serial_nbr 组件编号,b.part_nbr 普通EVA料号, s.descriptions EVA厂商,c.attr_value 普通EVA规格,a.lot_nbr 普通EVA批号\r\n" +
"\tFROM mes_main.dbo.trace_componnet_lot a\r\n" +
"\tLEFT JOIN mes_main.dbo.pack_material_lot b ON a.part_nbr=b.part_nbr AND a.lot_nbr=b.lot_nbr\r\n" +
"\tLEFT JOIN mes_main.dbo.config_mat_attr c ON  b.part_nbr=c.part_nbr AND c.attr_code='eva_length'\r\n" +
"\tLEFT JOIN mes_level4_iface.dbo.master_supplier s on a.supplier_code = s.supplier_code\r\n" +
"\tWHERE a.part_type='EVA3'  AND a.serial_nbr='" + serialnum + "'\r\n" +
"\tORDER BY a.wks_visit_date desc\r\n" +
")N\r\n" +
"ON A.[组件编号]=N.[组件编号]\r\n" +
"LEFT JOIN \r\n" +
"(\r\n" +
"\tSELECT top 1 a.serial_nbr 组件编号,b.part_nbr 白膜EVA料号, s.descriptions 白膜EVA厂商,c.attr_value 白膜EVA规格,a.lot_nbr 白膜EVA批号\r\n" +
"\tFROM mes_main.dbo.trace_componnet_lot a\r\n" +
"\tLEFT JOIN mes_main.dbo.pack_material_lot b ON a.part_nbr=b.part_nbr AND a.lot_nbr=b.lot_nbr\r\n" +
"\tLEFT JOIN mes_main.dbo.config_mat_attr c ON  b.part_nbr=c.part_nbr AND c.attr_code='eva_length'\r\n" +
"\tLEFT JOIN mes_level4_iface.dbo.master_supplier s on a.supplier_code = s.supplier_code\r\n" +
"\tWHERE a.part_type='EVA3'  AND a.serial_nbr='" + serialnum + "'\r\n" +
"\tORDER BY a.wks_visit_date desc\r\n" +
")N3\r\n" +
"ON A.[组件编号]=N3.[组件编号]\r\n" +
"--层压前EL站点\r\n" +
"LEFT JOIN\r\n" +
"(\r\n" +
"\tSELECT top 1 a.serial_nbr 组件编号,CONVERT(varchar(100),a.wks_visit_date, 120) 前EL测试时间,a.wks_id 前EL机台编号,b.wks_desc 前EL机台名称,wo.nickname 前EL操作人员,a.el_grade 前EL测试结果,c.descriptions 前EL操作班次\r\n" +
"\tFROM mes_level2_iface.dbo.el a\r\n" +
"\tleft join mes_main.dbo.config_workstation b on a.wks_id=b.wks_id\r\n" +
"\tleft join [mes_auth].[dbo].[df_user] wo on a.operator=wo.username\r\n" +
"\tLEFT JOIN mes_main.dbo.df_shift_type c ON wo.shift_code=c.shift_type\r\n" +
"\tWHERE b.process_code='QEL' AND a.serial_nbr='" + serialnum + "'\r\n" +
"\tORDER BY a.wks_visit_date desc\r\n" +
")O\r\n" +
"ON A.[组件编号]=O.[组件编号]\r\n" +
"--层压后EL站点\r\n" +
"LEFT JOIN\r\n" +
"(\r\n" +
"    SELECT top 1 a.serial_nbr 组件编号,CONVERT(varchar(100),a.wks_visit_date, 120) 层压后EL测试时间,a.wks_id 层压后EL机台编号,b.wks_desc 层压后EL机台名称,wo.nickname 层压后EL操作人员,a.el_grade 层压后EL测试结果,c.descriptions 层压后EL操作班次\r\n" +
"\tFROM mes_level2_iface.dbo.el a\r\n" +
"\tleft join mes_main.dbo.config_workstation b on a.wks_id=b.wks_id\r\n" +
"\tleft join [mes_auth].[dbo].[df_user] wo on a.operator=wo.username\r\n" +
"\tLEFT JOIN mes_main.dbo.df_shift_type c ON wo.shift_code=c.shift_type\r\n" +
"\tWHERE b.process_code='CYHEL' AND a.serial_nbr='" + serialnum + "'\r\n" +
"\tORDER BY a.wks_visit_date desc\r\n" +
")CYHEL\r\n" +
"ON A.[组件编号]=CYHEL.[组件编号]\r\n" +
"--层压中EL站点\r\n" +
"LEFT JOIN\r\n" +
"(\r\n" +
"\tSELECT top 1 a.serial_nbr 组件编号,CONVERT(varchar(100),a.wks_visit_date, 120) 中EL测试时间,a.wks_id 中EL机台编号,b.wks_desc 中EL机台名称,wo.nickname 中EL操作人员,a.el_grade 中EL测试结果,c.descriptions 中EL操作班次\r\n" +
"\tFROM mes_level2_iface.dbo.el a\r\n" +
"\tleft join mes_main.dbo.config_workstation b on a.wks_id=b.wks_id\r\n" +
"\tleft join [mes_auth].[dbo].[df_user] wo on a.operator=wo.username\r\n" +
"\tLEFT JOIN mes_main.dbo.df_shift_type c ON wo.shift_code=c.shift_type\r\n" +
"\tWHERE b.process_code='MEL' AND a.serial_nbr='" + serialnum + "'\r\n" +
"\tORDER BY a.wks_visit_date desc\r\n" +
")MEL\r\n" +
"ON A.[组件编号]=MEL.[组件编号]\r\n" +
"--层压站点\r\n" +
"LEFT JOIN \r\n" +
"(\r\n" +
"\tSELECT top 1 a.serial_nbr 组件编号,CONVERT(varchar(100),a.wks_visit_date, 120) 层压时间,a.wks_id 层压机台编号,b.wks_desc 层压机台名称,a.operator 层压人员编号,wo.nickname 层压操作人员,c.descriptions 层压操作班次\r\n" +
"\tFROM mes_main.dbo.trace_workstation_visit a\r\n" +
"\tLEFT JOIN mes_main.dbo.config_workstation b ON a.wks_id=b.wks_id\r\n" +
"\tleft join [mes_auth].[dbo].[df_user] wo on a.operator=wo.username\r\n" +
"\tLEFT JOIN mes_main.dbo.df_shift_type c ON a.shift_type=c.shift_type\r\n" +
"\tWHERE b.process_code='N30'  AND a.serial_nbr='" + serialnum + "'\r\n" +
"\tORDER BY a.wks_visit_date desc\r\n" +
")P\r\n" +
"ON A.[组件编号]=P.[组件编号]\r\n" +
"--层压后检验\r\n" +
"LEFT JOIN \r\n" +
"(\r\n" +
"\tSELECT top 1 a.serial_nbr 组件编号,CONVERT(varchar(100),a.wks_visit_date, 120) 层压后检验时间,a.operator 层压后检验人员编号,wo.nickname 层压后检验操作人员,c.descriptions 层压后检验操作班次,a.wks_id 层压后检验机台编号,b.wks_desc 层压后检验机台名称,qc.exterior_grade 层压后检验测试结果\r\n" +
"\tFROM mes_main.dbo.trace_workstation_visit a\r\n" +
"\tLEFT JOIN mes_main.dbo.config_workstation b ON a.wks_id=b.wks_id\r\n" +
"\tleft join [mes_auth].[dbo].[df_user] wo on a.operator=wo.username\r\n" +
"\tLEFT JOIN mes_main.dbo.df_shift_type c ON a.shift_type=c.shift_type\r\n" +
"\tleft join mes_main.dbo.qc_visit qc on a.serial_nbr = qc.serial_nbr and a.wks_id = qc.wks_id AND qc.visit_type = 'RL'\r\n" +
"\tWHERE b.process_code='N40'  AND a.serial_nbr='" + serialnum + "'\r\n" +
"\tORDER BY a.wks_visit_date desc\r\n" +
")Q\r\n" +
"ON A.[组件编号]=Q.[组件编号]\r\n" +
"--装框\r\n" +
"LEFT JOIN \r\n" +
"(\r\n" +
"\tSELECT top 1 a.serial_nbr 组件编号,CONVERT(varchar(100),a.wks_visit_date, 120) 装框时间,a.wks_id 装框机台编号,b.wks_desc 装框机台名称,a.operator 装框人员编号,wo.nickname 装框操作人员,c.descriptions 装框操作班次\r\n" +
"\tFROM mes_main.dbo.trace_workstation_visit a\r\n" +
"\tLEFT JOIN mes_main.dbo.config_workstation b ON a.wks_id=b.wks_id\r\n" +
"  left join [mes_auth].[dbo].[df_user] wo on a.operator=wo.username\r\n" +
"\tLEFT JOIN mes_main.dbo.df_shift_type c ON a.shift_type=c.shift_type\r\n" +
"\tWHERE b.process_code='M45' AND a.serial_nbr='" + serialnum + "'\r\n" +
"\tORDER BY a.wks_visit_date desc\r\n" +
")R \r\n" +
"ON A.[组件编号]=R.[组件编号]\r\n" +
"--清洗\r\n" +
"LEFT JOIN \r\n" +
"(\r\n" +
"\tSELECT  top 1 a.serial_nbr 组件编号,CONVERT(varchar(100),a.wks_visit_date, 120) 清洗时间,a.wks_id 清洗机台编号,b.wks_desc 清洗机台名称,a.operator 清洗人员编号,wo.nickname 清洗操作人员,c.descriptions 清洗操作班次\r\n" +
"\tFROM mes_main.dbo.trace_workstation_visit a\r\n" +
"\tLEFT JOIN mes_main.dbo.config_workstation b ON a.wks_id=b.wks_id\r\n" +
"\tleft join [mes_auth].[dbo].[df_user] wo on a.operator=wo.username\r\n" +
"\tLEFT JOIN mes_main.dbo.df_shift_type c ON a.shift_type=c.shift_type\r\n" +
"\tWHERE b.process_code='N50' AND a.serial_nbr='" + serialnum + "'\r\n" +
"\tORDER BY a.wks_visit_date desc\r\n" +
")QX\r\n" +
"ON A.[组件编号]=QX.[组件编号]\r\n" +
"LEFT JOIN \r\n" +
"(\r\n" +
"\tSELECT top 1 a.serial_nbr 组件编号, s.descriptions 线盒厂商,a.lot_nbr 线盒批号,c.attr_value 线盒规格\r\n" +
"\tFROM mes_main.dbo.trace_componnet_lot a\r\n" +
"\tLEFT JOIN mes_main.dbo.pack_material_lot b ON a.part_nbr=b.part_nbr AND a.lot_nbr=b.lot_nbr\r\n" +
"\tLEFT JOIN mes_main.dbo.config_mat_attr c ON  b.part_nbr=c.part_nbr AND c.attr_code='jbox_type'\r\n" +
"\tLEFT JOIN mes_level4_iface.dbo.master_supplier s on a.supplier_code = s.supplier_code\r\n" +
"\tWHERE a.part_type='JBOX' AND a.serial_nbr='" + serialnum + "'\r\n" +
"\tORDER BY a.wks_visit_date desc\r\n" +
")S\r\n" +
"ON A.[组件编号]=S.[组件编号]\r\n" +
"LEFT JOIN \r\n" +
"(\r\n" +
"\tSELECT top 1 a.serial_nbr 组件编号, s.descriptions 线盒胶厂商,a.lot_nbr 线盒胶批号,c.attr_value 线盒胶规格\r\n" +
"\tFROM mes_main.dbo.trace_componnet_lot a\r\n" +
"\tLEFT JOIN mes_main.dbo.pack_material_lot b ON a.part_nbr=b.part_nbr AND a.lot_nbr=b.lot_nbr\r\n" +
"\tLEFT JOIN mes_main.dbo.config_mat_attr c ON  b.part_nbr=c.part_nbr AND c.attr_code='JBOXGLUE_type'\r\n" +
"\tLEFT JOIN mes_level4_iface.dbo.master_supplier s on a.supplier_code = s.supplier_code\r\n" +
"\tWHERE a.part_type='JBOXGLUE' AND a.serial_nbr='" + serialnum + "'\r\n" +
"\tORDER BY a.wks_visit_date desc\r\n" +
")T\r\n" +
"ON A.[组件编号]=T.[组件编号]\r\n" +
"LEFT JOIN \r\n" +
"(\r\n" +
"\tSELECT top 1 a.serial_nbr 组件编号,s.descriptions AB胶厂商,a.lot_nbr AB胶批号,c.attr_value AB胶规格\r\n" +
"\tFROM mes_main.dbo.trace_componnet_lot a\r\n" +
"\tLEFT JOIN mes_main.dbo.pack_material_lot b ON a.part_nbr=b.part_nbr AND a.lot_nbr=b.lot_nbr\r\n" +
"\tLEFT JOIN mes_main.dbo.config_mat_attr c ON  b.part_nbr=c.part_nbr AND c.attr_code='ABGLUE_type'\r\n" +
"\tLEFT JOIN mes_level4_iface.dbo.master_supplier s on a.supplier_code = s.supplier_code\r\n" +
"\tWHERE a.part_type='ABGLUE' AND a.serial_nbr='" + serialnum + "'\r\n" +
"\tORDER BY a.wks_visit_date desc\r\n" +
")ABJ\r\n" +
"ON A.[组件编号]=ABJ.[组件编号]\r\n" +
"LEFT JOIN \r\n" +
"(\r\n" +
"\tSELECT top 1 a.serial_nbr 组件编号,s.descriptions A胶厂商,a.lot_nbr A胶批号,c.attr_value A胶规格\r\n" +
"\tFROM mes_main.dbo.trace_componnet_lot a\r\n" +
"\tLEFT JOIN mes_main.dbo.pack_material_lot b ON a.part_nbr=b.part_nbr AND a.lot_nbr=b.lot_nbr\r\n" +
"\tLEFT JOIN mes_main.dbo.config_mat_attr c ON  b.part_nbr=c.part_nbr AND c.attr_code='Ajiao-type'\r\n" +
"\tLEFT JOIN mes_level4_iface.dbo.master_supplier s on a.supplier_code = s.supplier_code\r\n" +
"\tWHERE a.part_type='AGLUE' AND a.serial_nbr='" + serialnum + "'\r\n" +
"\tORDER BY a.wks_visit_date desc\r\n" +
")AJ\r\n" +
"ON A.[组件编号]=AJ.[组件编号]\r\n" +
"LEFT JOIN \r\n" +
"(\r\n" +
"\tSELECT top 1 a.serial_nbr 组件编号,s.descriptions B胶厂商,a.lot_nbr B胶批号,c.attr_value B胶规格\r\n" +
"\tFROM mes_main.dbo.trace_componnet_lot a\r\n" +
"\tLEFT JOIN mes_main.dbo.pack_material_lot b ON a.part_nbr=b.part_nbr AND a.lot_nbr=b.lot_nbr\r\n" +
"\tLEFT JOIN mes_main.dbo.config_mat_attr c ON  b.part_nbr=c.part_nbr AND c.attr_code='Bjiao-type'\r\n" +
"\tLEFT JOIN mes_level4_iface.dbo.master_supplier s on a.supplier_code = s.supplier_code\r\n" +
"\tWHERE a.part_type='BGLUE' AND a.serial_nbr='" + serialnum + "'\r\n" +
"\tORDER BY a.wks_visit_date desc\r\n" +
")BJ\r\n" +
"ON A.[组件编号]=BJ.[组件编号]\r\n" +
"LEFT JOIN \r\n" +
"(\r\n" +
"\tSELECT top 1 a.serial_nbr 组件编号, s.descriptions 胶厂商,a.lot_nbr 胶批号,b.part_nbr 胶料号,c.attr_value 胶规格\r\n" +
"\tFROM mes_main.dbo.trace_componnet_lot a\r\n" +
"\tLEFT JOIN mes_main.dbo.pack_material_lot b ON a.part_nbr=b.part_nbr AND a.lot_nbr=b.lot_nbr\r\n" +
"\tLEFT JOIN mes_main.dbo.config_mat_attr c ON  b.part_nbr=c.part_nbr AND c.attr_code='GLUE_type'\r\n" +
"\tLEFT JOIN mes_level4_iface.dbo.master_supplier s on a.supplier_code = s.supplier_code\r\n" +
"\tWHERE a.part_type='GLUE' AND a.serial_nbr='" + serialnum + "'\r\n" +
"\tORDER BY a.wks_visit_date desc\r\n" +
")GJ\r\n" +
"ON A.[组件编号]=GJ.[组件编号]\r\n" +
"LEFT JOIN \r\n" +
"(\r\n" +
"\tSELECT top 1 a.serial_nbr 组件编号, s.descriptions 型材厂商,a.lot_nbr 型材批号,c.attr_value 型材规格\r\n" +
"\tFROM mes_main.dbo.trace_componnet_lot a\r\n" +
"\tLEFT JOIN mes_main.dbo.pack_material_lot b ON a.part_nbr=b.part_nbr AND a.lot_nbr=b.lot_nbr\r\n" +
"\tLEFT JOIN mes_main.dbo.config_mat_attr c ON  b.part_nbr=c.part_nbr AND c.attr_code='frame_length'\r\n" +
"\tLEFT JOIN mes_level4_iface.dbo.master_supplier s on a.supplier_code = s.supplier_code\r\n" +
"\tWHERE a.part_type='LFRAME' AND a.serial_nbr='" + serialnum + "'\r\n" +
"\tORDER BY a.wks_visit_date desc\r\n" +
")U\r\n" +
"ON A.[组件编号]=U.[组件编号]\r\n" +
"LEFT JOIN \r\n" +
"(\r\n" +
"\tSELECT top 1 a.serial_nbr 组件编号, s.descriptions 短型材厂商,a.lot_nbr 短型材批号,c.attr_value 短型材规格\r\n" +
"\tFROM mes_main.dbo.trace_componnet_lot a\r\n" +
"\tLEFT JOIN mes_main.dbo.pack_material_lot b ON a.part_nbr=b.part_nbr AND a.lot_nbr=b.lot_nbr\r\n" +
"\tLEFT JOIN mes_main.dbo.config_mat_attr c ON  b.part_nbr=c.part_nbr AND c.attr_code='frame_length'\r\n" +
"\tLEFT JOIN mes_level4_iface.dbo.master_supplier s on a.supplier_code = s.supplier_code\r\n" +
"\tWHERE a.part_type='SFRAME' AND a.serial_nbr='" + serialnum + "'\r\n" +
"\tORDER BY a.wks_visit_date desc\r\n" +
")U2\r\n" +
"ON A.[组件编号]=U2.[组件编号]\r\n" +
"LEFT JOIN \r\n" +
"(\r\n" +
"\tSELECT top 1 a.serial_nbr 组件编号,b.part_nbr 型材胶料号, s.descriptions 型材胶厂商,a.lot_nbr 型材胶批号,c.attr_value 型材胶规格\r\n" +
"\tFROM mes_main.dbo.trace_componnet_lot a\r\n" +
"\tLEFT JOIN mes_main.dbo.pack_material_lot b ON a.part_nbr=b.part_nbr AND a.lot_nbr=b.lot_nbr\r\n" +
"\tLEFT JOIN mes_main.dbo.config_mat_attr c ON  b.part_nbr=c.part_nbr AND c.attr_code='FRAMEGLUE_type'\r\n" +
"\tLEFT JOIN mes_level4_iface.dbo.master_supplier s on a.supplier_code = s.supplier_code\r\n" +
"\tWHERE a.part_type='FRAMEGLUE' AND a.serial_nbr='" + serialnum + "'\r\n" +
"\tORDER BY a.wks_visit_date desc\r\n" +
")V\r\n" +
"ON A.[组件编号]=V.[组件编号]\r\n" +

"LEFT JOIN\r\n" +
"(   select * from\r\n" +
"\t(SELECT  a.serial_nbr 组件编号, CONVERT(varchar(100),a.wks_visit_date, 120) 接线盒拍照时间,\r\n" +
"    ROW_NUMBER() OVER (PARTITION BY a.serial_nbr ORDER BY a.wks_visit_date desc) AS rowNum\r\n" +
"\tFROM mes_level2_iface.dbo.el a\r\n" +
"\tWHERE a.process_code='JXH' and a.serial_nbr='" + serialnum + "')kk\r\n" +
"     WHere kk.rowNum = 1 \r\n" +
"\t--ORDER BY a.wks_visit_date DESC\r\n" +
")W\r\n" +
"ON A.[组件编号]=W.[组件编号]\r\n" +
"LEFT JOIN\r\n" +
"(\r\n" +
"\tSELECT top 1 a.serial_nbr 组件编号,CONVERT(varchar(100),a.wks_visit_date, 120) 后EL测试时间,a.wks_id 后EL机台编号,b.wks_desc 后EL机台名称,a.el_grade 后EL测试结果,wo.nickname 后EL操作人员,c.descriptions 后EL操作班次\r\n" +
"\tFROM mes_level2_iface.dbo.el a\r\n" +
"\tLEFT JOIN mes_main.dbo.config_workstation b ON a.wks_id=b.wks_id\r\n" +
"\tleft join [mes_auth].[dbo].[df_user] wo on a.operator=wo.username\r\n" +
"\tLEFT JOIN mes_main.dbo.df_shift_type c ON wo.shift_code=c.shift_type\r\n" +
"\tWHERE b.process_code='HEL' and a.serial_nbr='" + serialnum + "'\r\n" +
"\tORDER BY a.wks_visit_date desc\r\n" +
")X\r\n" +
"ON A.[组件编号]=X.[组件编号]\r\n" +
"--全检\r\n" +
"LEFT JOIN \r\n" +
"(\r\n" +
"\tSELECT  top 1 a.serial_nbr 组件编号,CONVERT(varchar(100),a.wks_visit_date, 120) 全检时间,a.wks_id 全检机台编号,b.wks_desc 全检机台名称,a.operator 全检人员编号,wo.nickname 全检操作人员,c.descriptions 全检操作班次\r\n" +
"\tFROM mes_main.dbo.trace_workstation_visit a\r\n" +
"\tLEFT JOIN mes_main.dbo.config_workstation b ON a.wks_id=b.wks_id\r\n" +
"\tleft join [mes_auth].[dbo].[df_user] wo on a.operator=wo.username\r\n" +
"\tLEFT JOIN mes_main.dbo.df_shift_type c ON a.shift_type=c.shift_type\r\n" +
"\tWHERE b.process_code='N60' AND a.serial_nbr='" + serialnum + "'\r\n" +
"\tORDER BY a.wks_visit_date desc\r\n" +
")Y\r\n" +
"ON A.[组件编号]=Y.[组件编号]\r\n" +
"--IV\r\n" +
"LEFT JOIN\r\n" +
"(\r\n" +
"\tSELECT top 1 a.serial_nbr 组件编号, 0 标称功率,c.pmax 测试功率,CONVERT(varchar(100),c.wks_visit_date, 120) 测试时间,c.ipm 测试电流,c.wks_id IV机台编号,wk.wks_desc IV机台名称\r\n" +
"\tFROM mes_main.dbo.assembly_status a\r\n" +
"\tLEFT JOIN mes_main.dbo.wo_mfg b ON a.workorder=b.workorder\r\n" +
"\tLEFT JOIN mes_level2_iface.dbo.iv c ON a.serial_nbr=c.serial_nbr\r\n" +
"\tLEFT JOIN mes_main.dbo.config_workstation wk ON c.wks_id=wk.wks_id\r\n" +
"\tWHERE a.serial_nbr='" + serialnum + "'\r\n" +
"\tORDER BY c.wks_visit_date desc\r\n" +
"\t\r\n" +
")Z\r\n" +
"ON A.[组件编号]=Z.[组件编号]\r\n" +
"LEFT JOIN \r\n" +
"(\r\n" +
"\tSELECT  top 1 a.serial_nbr 组件编号,b.part_nbr 助焊剂料号, s.descriptions 助焊剂厂商,a.lot_nbr 助焊剂批号,c.attr_value 助焊剂规格\r\n" +
"\tFROM mes_main.dbo.trace_componnet_lot a\r\n" +
"\tLEFT JOIN mes_main.dbo.pack_material_lot b ON a.part_nbr=b.part_nbr AND a.lot_nbr=b.lot_nbr\r\n" +
"\tLEFT JOIN mes_main.dbo.config_mat_attr c ON  b.part_nbr=c.part_nbr AND c.attr_code='Solder_type'\r\n" +
"\tLEFT JOIN mes_level4_iface.dbo.master_supplier s on a.supplier_code = s.supplier_code\r\n" +
"\tWHERE a.part_type='Solder'  AND a.serial_nbr='" + serialnum + "'\r\n" +
")AA\r\n" +
"ON A.[组件编号]=AA.[组件编号]\r\n" +
"LEFT JOIN \r\n" +
"(\r\n" +
"\tSELECT top 1 a.serial_nbr 组件编号,b.part_nbr 互联条料号,b.lot_nbr 互联条批号,s.descriptions 互联条厂商,c.attr_value 互联条规格\r\n" +
"\tFROM mes_main.dbo.trace_componnet_lot a\r\n" +
"\tLEFT JOIN mes_main.dbo.pack_material_lot b ON a.part_nbr=b.part_nbr AND a.lot_nbr=b.lot_nbr\r\n" +
"\tLEFT JOIN mes_main.dbo.config_mat_attr c ON  b.part_nbr=c.part_nbr AND c.attr_code='hulian_type'\r\n" +
"\tLEFT JOIN mes_level4_iface.dbo.master_supplier s on a.supplier_code = s.supplier_code\r\n" +
"\tWHERE a.part_type='HULIAN'  AND a.serial_nbr='" + serialnum + "'\r\n" +
"\tORDER BY a.wks_visit_date desc\r\n" +
")AB\r\n" +
"ON A.[组件编号]=AB.[组件编号]\r\n" +
"LEFT JOIN \r\n" +
"(\r\n" +
"\tSELECT top 1 a.serial_nbr 组件编号,b.part_nbr 背板料号, s.descriptions 背板厂商,c.attr_value 背板规格,a.lot_nbr 背板批号\r\n" +
"\tFROM mes_main.dbo.trace_componnet_lot a\r\n" +
"\tLEFT JOIN mes_main.dbo.pack_material_lot b ON a.part_nbr=b.part_nbr AND a.lot_nbr=b.lot_nbr\r\n" +
"\tLEFT JOIN mes_main.dbo.config_mat_attr c ON  b.part_nbr=c.part_nbr AND c.attr_code='bks_length'\r\n" +
"\tLEFT JOIN mes_level4_iface.dbo.master_supplier s on a.supplier_code = s.supplier_code\r\n" +
"\tWHERE a.part_type='BKSHEET'  AND a.serial_nbr='" + serialnum + "'\r\n" +
"\tORDER BY a.wks_visit_date desc\r\n" +
")AC\r\n" +
"ON A.[组件编号]=AC.[组件编号]\r\n" +
"LEFT JOIN \r\n" +
"(\r\n" +
"\tSELECT top 1 a.serial_nbr 组件编号,b.part_nbr 隔离条料号, s.descriptions 隔离条厂商,c.attr_value 隔离条规格,a.lot_nbr 隔离条批号\r\n" +
"\tFROM mes_main.dbo.trace_componnet_lot a\r\n" +
"\tLEFT JOIN mes_main.dbo.pack_material_lot b ON a.part_nbr=b.part_nbr AND a.lot_nbr=b.lot_nbr\r\n" +
"\tLEFT JOIN mes_main.dbo.config_mat_attr c ON  b.part_nbr=c.part_nbr AND c.attr_code='IsolatingBar_type'\r\n" +
"\tLEFT JOIN mes_level4_iface.dbo.master_supplier s on a.supplier_code = s.supplier_code\r\n" +
"\tWHERE a.part_type='IsolatingBar'  AND a.serial_nbr='" + serialnum + "'\r\n" +
"\tORDER BY a.wks_visit_date desc\r\n" +
")GLT\r\n" +
"ON A.[组件编号]=GLT.[组件编号]\r\n" +
"LEFT JOIN \r\n" +
"(\r\n" +
"\tSELECT top 1 a.serial_nbr 组件编号,b.part_nbr 玻璃背板料号, s.descriptions 玻璃背板厂商,c.attr_value 玻璃背板规格,a.lot_nbr 玻璃背板批号\r\n" +
"\tFROM mes_main.dbo.trace_componnet_lot a\r\n" +
"\tLEFT JOIN mes_main.dbo.pack_material_lot b ON a.part_nbr=b.part_nbr AND a.lot_nbr=b.lot_nbr\r\n" +
"\tLEFT JOIN mes_main.dbo.config_mat_attr c ON  b.part_nbr=c.part_nbr AND c.attr_code='glass_size'\r\n" +
"\tLEFT JOIN mes_level4_iface.dbo.master_supplier s on a.supplier_code = s.supplier_code\r\n" +
"\tWHERE a.part_type='GLASS2'  AND a.serial_nbr='" + serialnum + "'\r\n" +
"\tORDER BY a.wks_visit_date desc\r\n" +
")GL2\r\n" +
"ON A.[组件编号]=GL2.[组件编号]\r\n" +
"\r\n" +
"LEFT JOIN (\r\n" +
"\tSELECT top 1 a.serial_nbr 组件编号,a.operator 包装人员编号,wo.nickname 包装操作人员,c.descriptions 包装操作班次,b.wks_id 包装机台编号,b.wks_desc 包装机台名称,CONVERT(varchar(100),a.wks_visit_date, 120) 包装操作时间\r\n" +
"\tFROM mes_main.dbo.trace_workstation_visit a\r\n" +
"\tLEFT JOIN mes_main.dbo.config_workstation b ON a.wks_id=b.wks_id\r\n" +
"\tleft join [mes_auth].[dbo].[df_user] wo on a.operator=wo.username\r\n" +
"\tLEFT JOIN mes_main.dbo.df_shift_type c ON a.shift_type=c.shift_type\r\n" +
"\tWHERE b.process_code='P100'  AND a.serial_nbr='" + serialnum + "' ORDER BY a.wks_visit_date desc\r\n" +
")AD\r\n" +
"ON A.[组件编号]=AD.[组件编号]\r\n" +
"LEFT JOIN (\r\n" +
"\tSELECT top 1 ss.*,\r\n" +
"\tlen(ss.叠反不良片位)-len(replace(ss.叠反不良片位,',',''))+1  as 叠反换片数量\r\n" +
"\t from(\r\n" +
"\t\t\tSELECT DISTINCT a.serial_nbr 组件编号,a.operator 叠反人员编号,wo.nickname 叠反操作人员,\r\n" +
"\t\t\t\tb.wks_id 叠反机台编号,b.wks_desc 叠反机台名称, CONVERT(varchar(100),a.create_date, 120) 叠反操作时间,\r\n" +
"\t\t\t\tSTUFF((select ',' + dd.defect_position from mes_main.dbo.defects dd where dd.UniqueId = a.UniqueId for xml path('')), 1, 1, '') AS 叠反不良片位\r\n" +
"\t\t\t\tFROM mes_main.dbo.qc_visit a\r\n" +
"\t\t\t\tLEFT JOIN mes_main.dbo.config_workstation b ON a.wks_id=b.wks_id\r\n" +
"\t\t\t\tleft join mes_auth.dbo.df_user wo on a.operator=wo.username\r\n" +
"\t\t\t\tinner join ( --可能存在visit_type='M'的qc但并不是叠返所以inner join \r\n" +
"\t\t\t\tSELECT DISTINCT  def.serial_nbr,def.defect_position ,def.UniqueId\r\n" +
"\t\t\t\t\tfrom mes_main.dbo.defects def\r\n" +
"\t\t\t\t\tleft join [mes_main].[dbo].config_workstation w on w.wks_id=def.wks_id\r\n" +
"\t\t\t\t\twhere w.process_code='QEL' AND def.process_code = 'MENDED'  and def.serial_nbr='" + serialnum + "'\r\n" +
"\t\t\t\t) dd on dd.UniqueId = a.UniqueId\r\n" +
"\t\t\t\tWHERE a.visit_type='M' AND a.changeNumber is not null  AND a.serial_nbr='" + serialnum + "' \r\n" +
"\t\t) ss\r\n" +
") DF on DF.组件编号 = A.组件编号\r\n" +
"where 1=1 and A.[组件编号]='" + serialnum + "'";
    
    }


  }
}
