CREATE TABLE [dbo].[config_wo_pwrcode] (
    [workorder] nvarchar(50) NOT NULL,
    [lower_power] decimal(10, 2) NULL,
    [upper_power] decimal(10, 2) NULL,
    [product_code_alt] nvarchar(50) NULL
)
