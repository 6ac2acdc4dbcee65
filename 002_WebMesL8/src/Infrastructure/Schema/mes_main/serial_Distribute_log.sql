CREATE TABLE [dbo].[serial_Distribute_log] (
    [serial_nbr] nvarchar(191) NOT NULL PRIMARY KEY,
    [workorder] nvarchar(max) NULL,
    [request_time] nvarchar(max) NULL,
    [wks_id] nvarchar(max) NULL,
    [api_requset] nvarchar(max) NULL,
    [api_response] nvarchar(max) NULL,
    [vid] nvarchar(max) NULL,
    [last_barcode] nvarchar(max) NULL
)
