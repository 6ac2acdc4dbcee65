CREATE TABLE [dbo].[config_power_group] (
    [power_grade_group_id] int NOT NULL PRIMARY KEY,
    [descriptions] nvarchar(200) NULL
)
