CREATE TABLE [dbo].[config_mat_frame] (
    [part_nbr] nvarchar(50) NOT NULL PRIMARY KEY,
    [frame_thickness_desc] nvarchar(50) NULL,
    [frame_length_desc] nvarchar(50) NULL
)
