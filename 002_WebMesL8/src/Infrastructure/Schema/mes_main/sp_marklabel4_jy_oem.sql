-- 外箱（唛头）标签数据：托盘 @palletNbr 的标签文本，一行一列（Column1）。托盘不存在时为“托盘【x】不存在”，
-- 未封箱（pallet_status = 0）时为“托盘【x】未封箱”；否则为 OK- 加逗号分隔的字段：
-- 0 二维码、1 批次、2 产品族（留空，由调用方填入），3 托盘号，4 工单，5 产品编码，6 功率档，7 电流档，8 最终等级，
-- 9 数量，10 包装日期，11 组件颜色，12 电池片颜色，13 客户，14 OEM 客户，15 销售订单，16 组件类型，17 电池片类型，
-- 18 接线盒类型，19 备注（@remark），20 物料编码，其后为托盘内组件序列号（按包装顺序）。
-- sp_marklabel4_jy、sp_marklabel4_zx 以空备注调用本过程。
CREATE OR ALTER PROCEDURE dbo.sp_marklabel4_jy_oem
    @palletNbr nvarchar(50),
    @remark nvarchar(200) = '0'
AS
BEGIN
    SET NOCOUNT ON;
    SELECT CASE
        WHEN p.pallet_nbr IS NULL THEN N'托盘【' + isnull(@palletNbr, '') + N'】不存在'
        WHEN p.pallet_status = 0 THEN N'托盘【' + p.pallet_nbr + N'】未封箱'
        ELSE N'OK-,,,' + p.pallet_nbr
            + ',' + isnull(p.workorder, '')
            + ',' + isnull(p.product_code, '')
            + ',' + isnull(convert(nvarchar(10), p.power_grade), '')
            + ',' + isnull(p.current_grade, '')
            + ',' + isnull(p.final_grade, '')
            + ',' + isnull(convert(nvarchar(10), p.pallet_qty), '')
            + ',' + isnull(convert(nvarchar(10), p.pack_date, 23), '')
            + ',' + isnull(p.mod_color, '')
            + ',' + isnull(p.cell_color, '')
            + ',' + isnull(w.customer, '')
            + ',' + isnull(w.OEMcustomer, '')
            + ',' + isnull(w.sale_order, '')
            + ',' + isnull(w.mod_type, '')
            + ',' + isnull(w.cell_type, '')
            + ',' + isnull(p.jbox_type, '')
            + ',' + isnull(@remark, '')
            + ',' + isnull(p.material_code, '')
            + isnull((SELECT ',' + a.serial_nbr FROM mes_main.dbo.assembly_status a WHERE a.pallet_nbr = @palletNbr ORDER BY a.pack_seq FOR XML PATH('')), '')
        END AS Column1
    FROM (SELECT @palletNbr AS pallet_nbr) x
    LEFT JOIN mes_main.dbo.pack_pallets p ON p.pallet_nbr = x.pallet_nbr
    LEFT JOIN mes_main.dbo.wo_mfg w ON w.workorder = p.workorder;
END
