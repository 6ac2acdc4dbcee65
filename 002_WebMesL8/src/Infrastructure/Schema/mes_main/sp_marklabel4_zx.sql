-- 外箱（唛头）标签数据：托盘 @PalletNbr 的标签文本，与 sp_marklabel4_jy_oem 同一格式（备注为空）。
CREATE OR ALTER PROCEDURE dbo.sp_marklabel4_zx
    @PalletNbr nvarchar(50)
AS
BEGIN
    SET NOCOUNT ON;
    EXEC dbo.sp_marklabel4_jy_oem @palletNbr = @PalletNbr, @remark = '';
END
