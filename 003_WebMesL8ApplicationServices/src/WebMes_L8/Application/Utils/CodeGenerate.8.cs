namespace WebMes_L8.Application.Utils
{
    public partial class CodeGenerate
    {
    }
}
