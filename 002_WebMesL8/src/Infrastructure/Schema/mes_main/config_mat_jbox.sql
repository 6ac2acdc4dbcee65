CREATE TABLE [dbo].[config_mat_jbox] (
    [part_nbr] nvarchar(50) NOT NULL PRIMARY KEY,
    [jbox_wirelength_desc] nvarchar(50) NULL
)
