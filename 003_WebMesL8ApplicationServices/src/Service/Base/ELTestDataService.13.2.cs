using AutoMapper;
using WebMes_L8.Application.Services.IService.IEL;
using WebMes_L8.Infrastructure.Pages;
using WebMes_L8.Infrastructure.ViewModel;

using System.Linq.Expressions;
using WebMes_L8.Core.SortHelper;
using WebMes_L8.Core.Util;
using Apewer;
using WebMes_L8.Infrastructure.Entity.L8;
using Apewer.Source;
using Microsoft.AspNetCore.Http;
using NPOI.XSSF.UserModel;
using WebMes_L8.Core.Config;
using System.Web;
using WebMes_L8.Application.Services.IService.IWks.IEL;

namespace WebMes_L8.Application.Services.Service.Base
{
    public partial class ELTestDataService : IELTestDataService
    {
    }
}
