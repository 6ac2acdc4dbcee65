CREATE TABLE [dbo].[laminate] (
    [LotNumber] nvarchar(100) NULL,
    [EquipmentCode] nvarchar(100) NULL,
    [Position] nvarchar(100) NULL
)
