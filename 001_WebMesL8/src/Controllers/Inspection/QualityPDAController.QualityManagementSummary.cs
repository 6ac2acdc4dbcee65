using MediatR;
using Microsoft.AspNetCore.Mvc;
using WebMes_L8.Application.Services.IService.IInspection;
using WebMes_L8.Configurations;
using WebMes_L8.Core;
using WebMes_L8.Utils;

namespace WebMes_L8.Controllers.Inspection
{
    /// <summary>
    /// PDA品质管理
    /// </summary>
    public partial class QualityPDAController : BaseController
    {
    }
}
