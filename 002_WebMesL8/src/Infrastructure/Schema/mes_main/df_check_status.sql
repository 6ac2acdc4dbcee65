CREATE TABLE [dbo].[df_check_status] (
    [check_status] nvarchar(10) NOT NULL PRIMARY KEY,
    [check_status_desc] nvarchar(200) NULL
)
