CREATE TABLE [dbo].[config_power_group] (
    [power_grade_group_id] smallint NOT NULL PRIMARY KEY,
    [descriptions] nvarchar(100) NULL,
    [current_var] nvarchar(20) NULL
)
