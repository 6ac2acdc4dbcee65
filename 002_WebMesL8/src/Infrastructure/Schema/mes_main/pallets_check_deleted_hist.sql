CREATE TABLE [dbo].[pallets_check_deleted_hist] (
    [pallet_nbr] nvarchar(50) NULL,
    [del_time] datetime NULL,
    [operator] nvarchar(50) NULL,
    [machine_name] nvarchar(100) NULL,
    [comments] nvarchar(200) NULL,
    [check_nbr] nvarchar(50) NULL
)
