CREATE TABLE [dbo].[df_wks_visit_type] (
    [visit_type] nvarchar(50) NOT NULL PRIMARY KEY,
    [visit_type_desc] nvarchar(200) NULL
)
