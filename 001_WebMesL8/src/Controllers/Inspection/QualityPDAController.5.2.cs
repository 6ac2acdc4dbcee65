using MediatR;
using Microsoft.AspNetCore.Mvc;
using WebMes_L8.Application.Common.Caches;
using WebMes_L8.Application.Common.Consts;
using WebMes_L8.Application.Services.IService.IInspection;
using WebMes_L8.Configurations;
using WebMes_L8.Core;
using WebMes_L8.Domain.Dto;
using WebMes_L8.Domain.Request.Basic;
using WebMes_L8.Domain.Request.Inspect;
using WebMes_L8.Domain.ViewModel.Basic;
using WebMes_L8.Domain.ViewModel.Inspect;
using WebMes_L8.Infrastructure.Entity.L5;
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
