CREATE TABLE [dbo].[pallets_check] (
    [check_nbr] nvarchar(50) NOT NULL PRIMARY KEY,
    [operator] nvarchar(50) NULL,
    [create_date] datetime NULL,
    [check_status] nvarchar(10) NULL DEFAULT 'W'
)
