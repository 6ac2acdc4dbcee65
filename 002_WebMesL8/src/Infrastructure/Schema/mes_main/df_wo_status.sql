CREATE TABLE [dbo].[df_wo_status] (
    [wo_status] nvarchar(50) NOT NULL PRIMARY KEY,
    [descriptions] nvarchar(200) NULL,
    [active_flag] int NULL
)
