using WebMes_L8.Utils;

namespace WebMes_L8.Controllers.Inspection
{
    /// <summary>
    /// 品质PDA
    /// </summary>
    public partial class QualityPDAController : BaseController
    {
    }
}
