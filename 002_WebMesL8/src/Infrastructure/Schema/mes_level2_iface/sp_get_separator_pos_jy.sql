-- 分档位置：组件 @v_serialnbr 在分档机线别 @linectrl_id 上的档位。取该组件工单、该线别的分档规则（Ruler_SeparatorRuleSetting，
-- 按 id）中第一条各项与组件相符者（规则项为空、NULL 或“其它”时视为相符）的档位，没有时取线别的默认档位
-- （separator_lines.default_position）；组件不存在时无档位。@v_mod_power：组件功率档；@v_err：组件不存在或无档位时的提示，否则为空。
CREATE OR ALTER PROCEDURE dbo.sp_get_separator_pos_jy
    @v_serialnbr nvarchar(50),
    @linectrl_id nvarchar(50),
    @v_mod_power nvarchar(50) OUTPUT,
    @v_sep_pos nvarchar(50) OUTPUT,
    @v_err nvarchar(500) OUTPUT
AS
BEGIN
    SET NOCOUNT ON;
    SET @v_mod_power = (SELECT convert(nvarchar(50), power_grade) FROM mes_main.dbo.assembly_status WHERE serial_nbr = @v_serialnbr);
    SET @v_sep_pos = coalesce(
        (SELECT Separator_positions FROM mes_level2_iface.dbo.Ruler_SeparatorRuleSetting
         WHERE id = (SELECT min(r.id)
                     FROM mes_level2_iface.dbo.Ruler_SeparatorRuleSetting r
                     JOIN mes_main.dbo.assembly_status a ON a.serial_nbr = @v_serialnbr
                     WHERE r.workorder = a.workorder AND r.Separator_lines = @linectrl_id
                       AND isnull(r.Separator_positions, '') <> ''
                       AND (isnull(r.Serial_status, '') IN ('', N'其它') OR r.Serial_status = a.serial_status)
                       AND (isnull(r.El_Grade, '') IN ('', N'其它') OR r.El_Grade = a.el_grade)
                       AND (isnull(r.Exterior_grade, '') IN ('', N'其它') OR r.Exterior_grade = a.exterior_grade)
                       AND (isnull(r.Final_grade, '') IN ('', N'其它') OR r.Final_grade = a.final_grade)
                       AND (isnull(r.Power_grade, '') IN ('', N'其它') OR r.Power_grade = convert(nvarchar(50), a.power_grade))
                       AND (isnull(r.Current_grade, '') IN ('', N'其它') OR r.Current_grade = a.current_grade)
                       AND (isnull(r.Module_Color, '') IN ('', N'其它') OR r.Module_Color = a.Module_Color))),
        (SELECT nullif(default_position, '') FROM mes_level2_iface.dbo.separator_lines
         WHERE line_id = @linectrl_id AND EXISTS (SELECT 1 FROM mes_main.dbo.assembly_status WHERE serial_nbr = @v_serialnbr)));
    SET @v_err = CASE
        WHEN NOT EXISTS (SELECT 1 FROM mes_main.dbo.assembly_status WHERE serial_nbr = @v_serialnbr)
            THEN N'条码【' + isnull(@v_serialnbr, '') + N'】在MES中不存在'
        WHEN @v_sep_pos IS NULL
            THEN N'条码【' + @v_serialnbr + N'】在分档机线别【' + isnull(@linectrl_id, '') + N'】未匹配到分档规则'
        ELSE '' END;
END
