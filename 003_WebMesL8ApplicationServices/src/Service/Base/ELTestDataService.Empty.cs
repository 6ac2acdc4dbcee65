using AutoMapper;
using WebMes_L8.Application.Services.IService.IEL;

using System.Linq.Expressions;
using Apewer;
using WebMes_L8.Infrastructure.Entity.L8;
using Apewer.Source;
using Microsoft.AspNetCore.Http;
using NPOI.XSSF.UserModel;
using System.Web;

namespace WebMes_L8.Application.Services.Service.Base
{
    public partial class ELTestDataService : IELTestDataService
    {
    }
}
