CREATE TABLE [dbo].[df_pallet_status] (
    [pallet_status] nvarchar(50) NOT NULL PRIMARY KEY,
    [pallet_status_desc] nvarchar(200) NULL
)
