using Apewer;
using Apewer.Web;
using AutoMapper;
using Microsoft.AspNetCore.Http;
using NPOI.HSSF.Util;
using NPOI.SS.UserModel;
using NPOI.XSSF.UserModel;
using System.Data.SqlClient;
using System.Diagnostics.CodeAnalysis;
using System.Linq.Expressions;
using System.Security.AccessControl;
using System.Security.Policy;
using WebMes_L8.Application.Services.IService.IEL;
using WebMes_L8.Application.Services.IService.ISystem;
using WebMes_L8.Domain.ViewModel;
using WebMes_L8.Infrastructure.Entity;
using WebMes_L8.Infrastructure.Entity.L8;
using WebMes_L8.Infrastructure.Interfaces.ISystem;

namespace WebMes_L8.Application.Services.Service.Base
{
    public partial class ELTestDataService : IELTestDataService
    {
    }
}
