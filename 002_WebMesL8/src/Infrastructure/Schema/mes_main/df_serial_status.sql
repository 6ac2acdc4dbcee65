CREATE TABLE [dbo].[df_serial_status] (
    [serial_status] nvarchar(50) NOT NULL PRIMARY KEY,
    [descriptions] nvarchar(200) NULL,
    [active_flag] int NULL
)
