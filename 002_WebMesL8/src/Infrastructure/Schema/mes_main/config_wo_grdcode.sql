CREATE TABLE [dbo].[config_wo_grdcode] (
    [workorder] nvarchar(50) NOT NULL,
    [final_grade] nvarchar(20) NOT NULL,
    [product_code_alt] nvarchar(50) NULL
)
