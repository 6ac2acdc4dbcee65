CREATE TABLE [dbo].[config_mat_glass] (
    [part_nbr] nvarchar(50) NOT NULL PRIMARY KEY,
    [glass_thickness_desc] nvarchar(50) NULL
)
