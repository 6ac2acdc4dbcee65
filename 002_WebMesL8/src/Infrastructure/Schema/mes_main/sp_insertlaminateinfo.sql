-- 层压扫码：外部单位（api/ServiceCY/InsertLaminateInfoL8）报来组件条码与扫码枪号，记入 mes_level2_iface.dbo.laminate
-- （层压后检验按 LotNumber 读 Position，按 EquipmentCode 关联机台）。扫码枪在网络扫码枪配置（config_netscanner）中按别名登记时，
-- EquipmentCode 取其机台号，否则取扫码枪号本身；Position 为扫码枪号。条码为空时不记录。
CREATE OR ALTER PROCEDURE dbo.sp_insertlaminateinfo
    @v_serial nvarchar(100),
    @v_scannerid nvarchar(100)
AS
BEGIN
    SET NOCOUNT ON;
    IF isnull(@v_serial, '') <> ''
        INSERT INTO mes_level2_iface.dbo.laminate (LotNumber, EquipmentCode, Position)
        VALUES (@v_serial,
                isnull((SELECT TOP 1 wks_id FROM mes_main.dbo.config_netscanner WHERE alias = @v_scannerid AND _flag = 1), @v_scannerid),
                @v_scannerid);
END
